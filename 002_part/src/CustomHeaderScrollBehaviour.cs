/*
 * Keeps a header RectTransform at another RectTransform's anchored position, clamped on each axis
 * between minPosition and maxPosition, whenever OnFollowScrollMoved is called.
 */
using UnityEngine;

public class CustomHeaderScrollBehaviour : MonoBehaviour {

    public Vector3 minPosition;
    public Vector3 maxPosition;
    public RectTransform followTransform;

    private RectTransform myRectTransform;

    void Awake()
    {
        myRectTransform = GetComponent<RectTransform>();
    }

    public void OnFollowScrollMoved()
    {
        // Does nothing if either transform is missing.
        if(myRectTransform != null && followTransform != null)
        {
            Vector3 lockPos = followTransform.anchoredPosition;
            lockPos.Set(Mathf.Clamp(lockPos.x, minPosition.x, maxPosition.x),
                        Mathf.Clamp(lockPos.y, minPosition.y, maxPosition.y),
                        Mathf.Clamp(lockPos.z, minPosition.z, maxPosition.z));

            myRectTransform.anchoredPosition = lockPos;
        }
    }
}
