/*
 * Static front for an options UI that opens a privacy policy page. SetState has effect only after
 * Init succeeds, and Init needs the constructor to have set instance. Init keeps the object across
 * scenes, stores the click callback and initialises the UI. ShowPolicy opens the page chosen by
 * locale, then runs the callback if one was given.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour
{
	private static string urlPolicyDE = "http://www.publisher.example/de/datenschutz/";
	private static string urlPolicy = "http://www.publisher.example/en/privacy-policy/";

	public OptionsMenuUI ui;

	public enum State { hide, start, full }
	public enum PlatformID { undef, ios, google, amazon, opera, samsung, windows, windowsPhone };
	public delegate void StandardDelegate();

	public static bool initialized { get; protected set; }

	private static OptionsMenu instance;
	private static StandardDelegate onButtonClickCallback;

	/// <summary>
	/// Sets the static instance at construction; until then Init logs an error and returns false.
	/// </summary>
	public OptionsMenu()
	{
		instance = this;
	}

	public static bool Init(StandardDelegate _onButtonClickCallback)
	{
		if (instance == null)
		{
			Debug.LogError("Config - Init(): not instantiated!");
			return false;
		}

		DontDestroyOnLoad(instance.gameObject);

		instance.gameObject.SetActive(true);
		onButtonClickCallback = _onButtonClickCallback;

		Debug.Log("Config - Init()!");

		if (instance.ui != null)
		{
			instance.ui.Init();
		}

		initialized = true;

		return true;
	}

	public static void SetState(State _state)
	{
		if (!initialized)
		{
			Debug.LogWarning("Config: SetState() - Config not initialized!");
			return;
		}

		Debug.LogWarning("Config: SetState - " + _state);
		// Forwards the state to OptionsMenuUI, which slides its start button in or out.
		instance.ui.SetState(_state);		
	}

	public static void ShowPolicy()
	{
		// Any locale containing "de", such as "de" or "de-at", opens the German policy page. Every
		// other locale, or none, opens the English one.
		Application.OpenURL(LocaManager.activeLocale != null && LocaManager.activeLocale.Contains("de") ? urlPolicyDE : urlPolicy);

		if (onButtonClickCallback != null)
		{
			onButtonClickCallback();
		}
	}
}
