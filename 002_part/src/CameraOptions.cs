using UnityEngine;

public class CameraOptions : MonoBehaviour
{
    public bool CheckOptions;

    public CamOptions CamOptions;

    private void OnValidate() //validate options live
    {
        //for debug purposes
        if (CheckOptions)
        {
            if (CamOptions.ValidateOptions()) //everything is fine
            {
                Debug.Log(string.Format("Camera settings for {0} are set correctly", this.gameObject.name));
            }
            else //there were errors, options were corrected, awaiting target for functionality
            {
                Debug.LogWarning(string.Format("Camera settings for {0} have been corrected, please check your settings", this.gameObject.name));
            }
            // Clearing the flag makes the inspector toggle a one-shot button: each tick runs the
            // check once.
            CheckOptions = false;
        }
    }
}
