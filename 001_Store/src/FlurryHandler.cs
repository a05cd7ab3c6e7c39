/*
 * Tracks an analytics session and accumulates per-session counters. Awake sets flurryActive to
 * false, and every logging entry point returns early unless both flurryActive and sessionActive
 * are true, so in that state the calls at most write diagnostics. Pausing ends the session and
 * resuming starts it again. Ending builds a "Close" event from the counters converted to strings.
 * ParseParameters and ParseIntParameters flatten a dictionary into pipe-terminated key and value
 * strings held on the instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryHandler : MonoBehaviour {
	
	[HideInInspector]
	public static FlurryHandler instance;
	public static string key;

	public string apiKey;
	public string apiKeyFree;
	public string apiKeyAndroidGoogle;
	public string apiKeyAndroidGoogleFree;
	public string apiKeyAndroidAmazon;
	public string apiKeyAndroidAmazon2;
	public string apiKeyAndroidAmazonFree;

	private bool flurryActive;

	private string tmpKeys;
	private string tmpObjects;
	private bool sessionActive;
	private AndroidJavaClass cls_FlurryAgent;
	/// <summary>
	/// Per-session counters keyed by name, filled by AddSessionEvent and reported when the session
	/// ends.
	/// </summary>
	private Dictionary<string, int> dict = new Dictionary<string, int>();

	public void Awake()
	{	
		instance = this;
		flurryActive = false;
		Debug.Log ("Flurry Awake: disabled by define!");
		StartSession();
	}

	void OnApplicationPause(bool _pause)
	{		
		if (!_pause)
		{
			StartSession();
		}
		else
		{
			EndSession();
		}
	}

	void StartSession()
	{
		if (!flurryActive)
		{
			Debug.Log ("Flurry StartSession: flurryActive = false");
			return;
		}

		Debug.Log ("Flurryhandler.StartSession");

		sessionActive = true;
	}
	
	void OnDestroy()
	{
		EndSession();		
	}
	
	void EndSession()
	{
		if (!flurryActive || !sessionActive)
		{			
			Debug.Log ("Flurry EndSession: flurryActive: " + flurryActive + " sessionActive: " + sessionActive);
			return;
		}

		Debug.Log ("Flurry EndSession: flurryActive = false");

		sessionActive = false;

		// Counters are converted to strings because LogEvent takes only string parameters.
		Dictionary<string, string> dicString = new Dictionary<string, string>();
		foreach (KeyValuePair<string, int> kvp in dict)
		{
			dicString.Add(kvp.Key, kvp.Value.ToString());
		}
		LogEvent("Close", dicString);
	}

	/// <summary>
	/// Adds _num to the stored counter for _name, or replaces it when _overwriteNum is set; a name
	/// not yet stored starts from 0. Example: with 3 stored and _num 2, the result is 5 when adding
	/// and 2 when overwriting.
	/// </summary>
	public static void AddSessionEvent(string _name, int _num, bool _overwriteNum)
	{
		// Static entry points dereference instance, so they require Awake to have run.
		if (!instance.flurryActive || !instance.sessionActive)
		{
			return;
		}

		int oldValue = 0;

		// The old entry is removed first because Dictionary.Add throws on an existing key.
		if (instance.dict.TryGetValue(_name, out oldValue))
		{
			instance.dict.Remove(_name);
		}

		instance.dict.Add(_name, _overwriteNum ? _num : oldValue + _num); 
	}
	
	public static void LogEvent(string _eventName)
	{
		if (!instance.flurryActive || !instance.sessionActive)
		{
			return;
		}
	}
	
	public static void LogEvent(string _eventName, string _key, string _value)
	{
		if (!instance.flurryActive || !instance.sessionActive)
		{
			Debug.Log ("Flurry LogEvent: flurryActive: " + instance.flurryActive + " sessionActive: " + instance.sessionActive);
			return;
		}
	}
	
	public static void LogEvent(string _eventName, Dictionary<string, string> _params)
	{
		if (!instance.flurryActive || !instance.sessionActive)
		{
			return;
		}
	}
	
	public static void StartTimedEvent(string _eventName)
	{
		if (!instance.flurryActive || !instance.sessionActive)
		{
			return;
		}
	}
	
	public void StartTimedEvent(string _eventName, string _key, string _value)
	{
		if (!instance.flurryActive || !instance.sessionActive)
		{
			return;
		}
	}
	
	public static void StartTimedEvent(string _eventName, Dictionary<string, string> _params)
	{
		if (!instance.flurryActive || !instance.sessionActive)
		{
			return;
		}
	}
	
	public static void EndTimedEvent(string _eventName)
	{
		if (!instance.flurryActive || !instance.sessionActive)
		{
			return;
		}
	}
	
	/// <summary>
	/// For {"a":"1", "b":"2"} this yields tmpKeys "a|b|" and tmpObjects "1|2|"; every entry, the
	/// last included, ends with a pipe. Both fields are overwritten on each call.
	/// </summary>
	private static void ParseParameters(Dictionary<string, string> _params)
	{
		instance.tmpKeys = string.Empty;
		instance.tmpObjects = string.Empty;
		
		foreach (KeyValuePair<string, string> kvp in _params)
		{
			instance.tmpKeys += kvp.Key + "|";
			instance.tmpObjects += kvp.Value + "|";
		}
	}
	
	/// <summary>
	/// Same flattening as ParseParameters, with the int values turned into text by string
	/// concatenation.
	/// </summary>
	private static void ParseIntParameters(Dictionary<string, int> _params)
	{
		instance.tmpKeys = string.Empty;
		instance.tmpObjects = string.Empty;
		
		foreach (KeyValuePair<string, int> kvp in _params)
		{
			instance.tmpKeys += kvp.Key + "|";
			instance.tmpObjects += kvp.Value + "|";
		}
	}
}
