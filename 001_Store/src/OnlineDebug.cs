/*
 * Collects log messages into a pair of buffers and posts them to a remote url as WWW form
 * requests. Awake sends a reset for the project. Log, LogWarning and LogError append to the active
 * buffer and also write to the Unity console. Update sends at most one batch per second: once the
 * counter runs out, one frame arms send and a later frame posts the active buffer and swaps
 * buffers.
 */
using UnityEngine;

public class OnlineDebug : MonoBehaviour {

    public string url;
    public string project;
    public static OnlineDebug instance;

    public static string[] messages = new string[2];
	
	private static bool activated = false;
    private static int actBuffer = 0;
    private static bool send = false;
    private static float counter;

	/// <summary>
	/// The constructor clears both buffers and sets instance; Awake only sets it when it is still
	/// null.
	/// </summary>
	public OnlineDebug()
	{
        instance = this;
        messages[0] = string.Empty;
        messages[1] = string.Empty;
	}
			
	void Awake() {
        activated = true;
        
        if (instance == null)
        {
            instance = this;
        }
        
        WWWForm form = new WWWForm();
        form.AddField("project", instance.project);
        form.AddField("action", "reset");
        WWW w = new WWW(instance.url, form);

        counter = 1;
	}

    void Update()
    {
        counter -= Time.deltaTime;
        
        if (activated && counter < 0)
        {
            if (send && !string.IsNullOrEmpty(messages[actBuffer]))
            {
                WWWForm form = new WWWForm();
                form.AddField("project", instance.project);
                form.AddField("action", "message");
                form.AddField("value", messages[actBuffer]);
                // Buffers are swapped before the request so new messages go to the other buffer;
                // the buffer just sent is cleared afterwards.
                actBuffer = actBuffer == 0 ? 1 : 0;
                WWW w = new WWW(instance.url, form);
                messages[actBuffer == 0 ? 1 : 0] = string.Empty;

                counter = 1;

                send = false;
            }
            else
            {
                send = true;
            }
        }
    }
    
    public static void Log(string _msg)
    {
        if (activated)
        {
            messages[actBuffer] += _msg + "\n";
        }
        
        Debug.Log(_msg);
    }
    
    public static void LogWarning(string _msg)
    {
        if (activated)
        {
            messages[actBuffer] += _msg + "\n";
        }
        
        Debug.LogWarning(_msg);
    }

    public static void LogError(string _msg)
    {
        if (activated)
        {
            messages[actBuffer] += _msg + "\n";
        }
        
        Debug.LogError(_msg);
    }
}
