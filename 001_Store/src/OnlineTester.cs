/*
 * Polls Application.internetReachability every frame and exposes the result as the static online
 * flag, kept across scene loads by DontDestroyOnLoad. Registered callbacks receive the new state
 * only on changes found in Update. The first check in Start updates the flag without calling them.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnlineTester : MonoBehaviour
{
    public static bool          online { get; protected set; }

    public bool                 editorOnline;

	private static OnlineTester instance;
    private List<OnlineStateChangeDelegate> callbacks;

	private void Awake()
	{
		instance = this;
	}

    private void Start()
    {
        callbacks = new List<OnlineStateChangeDelegate>();

		DontDestroyOnLoad(gameObject);

        CheckOnline(false);
    }

    private void Update()
    {
        CheckOnline(true);
    }

    /// <summary>
    /// Requires Start to have run, since Start creates the callback list.
    /// </summary>
    public static void AddCallback(OnlineStateChangeDelegate _callback)
    {
        instance.callbacks.Add(_callback);
    }

    public static void RemoveCallback(OnlineStateChangeDelegate _callback)
    {
        instance.callbacks.Remove(_callback);
    }

    private void CheckOnline(bool _callbacks)
    {
        bool lastState = online;
		online = Application.internetReachability != NetworkReachability.NotReachable;
		
        if (lastState != online)
        {
			Debug.Log (online ? "OnlineTester: now online" : "OnlineTester: now offline");

            if (_callbacks)
            {
                for (int i = 0; i < callbacks.Count; i++)
                {
                    callbacks[i](online);
                }
            }			
        }
    }
}
