/*
 * Loads the localisation table for the best available locale and serves strings from it by id.
 * Awake takes the system locale (the editor uses editorLocale instead), normalises it to lowercase
 * with dashes and loads it through SetLocale. It then hands the used character set and the "FONT"
 * entry to FontManager. Ids without a dot are looked up under "Default.", and %BREAK% in a result
 * becomes a newline.
 */
using UnityEngine;

public class LocaManager : MonoBehaviour
{
	public static string baseFileName = "xml/loca_";
	
	public static bool IsInit { get { return instance != null; } }
	public static string systemLocale { get; protected set; }
	public static string activeLocale { get; protected set; }

	public string editorLocale = "en";

	private static LocaManager instance;
	private static BrinozaTools.ILocaManager locaMgr;

	public static void InitForEditor()
	{
		instance.Awake ();
	}

	public void Awake()
	{	
		instance = this;

		locaMgr = BrinozaTools.ILocaManager.Instance();

		systemLocale = SystemLocaleWrapper.GetPreferredLocale();

		if (Application.isEditor)
		{
			SetLocale(editorLocale);
		}
		else if (string.IsNullOrEmpty(systemLocale))
		{
			SetLocale(string.Empty);
		}
		else
		{
			// Example: "de_AT" becomes "de-at", which GetFallbackLanguage can split at the dash.
			systemLocale = systemLocale.Replace('_', '-');
			systemLocale = systemLocale.ToLower();
			SetLocale(systemLocale);
		}

		string fontId;

		if (!TryGetString("FONT", out fontId))
		{
			// When the table has no FONT entry, the literal "FONT" is used as the font id.
			fontId = "FONT";
		}

		FontManager.SetLocaChars(locaMgr.GetUsedCharacterSet(), fontId);
	}
	
	public static bool TryGetString(string _id, out string localizedString)
	{
		localizedString = null;
		
		if (IsInit)
		{
			if (_id == null || _id == string.Empty)
			{
				return false;
			}
			
			if (_id.IndexOf('.') == -1)
			{
				_id = "Default." + _id;
			}
			
			localizedString = locaMgr[_id];
			
			if (localizedString == null)
			{
				return false;
			}
			
			localizedString = localizedString.Replace("%BREAK%", "\n");
			
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Unlike TryGetString, a missing entry yields a visible "UNKNOWN_LOCA_" placeholder with the
	/// full id, and null comes back before Awake has run.
	/// </summary>
	public static string GetString(string _id)
	{
		if (IsInit)
		{
			if (_id == null || _id == string.Empty)
			{
				Debug.LogError("empty loca id");
				return "ERROR";
			}
			
			if (_id.IndexOf('.') == -1)
			{
				_id = "Default." + _id;
			}
			
			string str = locaMgr[_id];
			
			if (str == null)
			{		
				return "UNKNOWN_LOCA_" + _id;
			}

			str = str.Replace("%BREAK%", "\n");
			
			return str;
		}
		else
		{
			return null;
		}
	}
	
	public static bool Exists(string _id)
	{
		if (_id.IndexOf('.') == -1)
		{
			_id = "Default." + _id;
		}
		
		return locaMgr[_id] != null;
	}
	
	public static void SetLocale(string _locale)
	{		
		activeLocale = _locale;
		
		TextAsset asset = null;

		// Tries each locale in the fallback chain until a resource loads. Example: "de-at" tries
		// "de-at", then "de", then "en"; "en" has no fallback, which ends the loop and leaves
		// activeLocale null.
		do
		{
			asset = Resources.Load(baseFileName + activeLocale) as TextAsset;

			if (asset != null)
			{
				locaMgr.LoadFromText(asset.bytes);
				print("SetLocale: " + activeLocale + " (requested locale was: " + _locale + ")");
				return;
			}

			activeLocale = GetFallbackLanguage(activeLocale);
		}
		while (!string.IsNullOrEmpty(activeLocale));

		print("SetLocale: " + _locale + " not found!");
	}

	private static string GetFallbackLanguage(string _language)
	{
		if (string.IsNullOrEmpty(_language) || string.Equals(_language, "en"))
		{
			return null;
		}
		
		int separatorPos = _language.IndexOf('-');
		string retVal = string.Empty;
		
		if (separatorPos < 0)
		{
			retVal = "en";
		}		
		else
		{
			retVal = _language.Substring(0, separatorPos);
		}
		
		Debug.Log ("LocaManager: GetFallbackLanguage(" + _language + "): " + retVal);
		
		return retVal;
	}
}
