/*
 * Configures the CrossPromo library and relays its focus requests. Init picks the google config,
 * takes texts from LocaManager and fonts from FontManager, so both must be ready first, and calls
 * CrossPromo.Init only when a matching config was found. When the library asks for focus,
 * OnRequestLock stores its callback and switches to the full state. OnGetFocus then fires the HUD
 * lock delegate and that stored callback, and OnReleaseLock returns to the start state.
 */
using UnityEngine;
using CrossPromo;

public class CrossPromoWrapper : MonoBehaviour
{
	public delegate void OnLockedDelegateCrossPromo();
	public delegate void OnLockedDelegateHUD(bool _locked);

	public string nameSaveFile = "crosspromo.sav";

	[System.Serializable]
	public class PlatformConfig
	{
		public CrossPromo.PlatformID platform;
		public bool full;
		public string id;
		public bool parental;
	}

	public PlatformConfig[] configs;
	public string urlFacebookBrowser;
	public string urlFacebookApp;

	public int canvasOrderFront = 2;
	public int canvasOrderBack;
	public static OnLockedDelegateHUD onLockedHUD;
	
	private CrossPromo.StandardDelegate onLockedCrossPromo;
	private static CrossPromoWrapper instance;
	
	/// <summary>
	/// The constructor sets the static instance, so the last constructed component is the one held.
	/// </summary>
	public CrossPromoWrapper()
	{
		instance = this;
	}
	
	public void Init()
	{
		Debug.Log ("CrossPromoWrapper: Init()");
		
		bool configComplete = false;
		
		Options options = new Options();
		
		options.platform = CrossPromo.PlatformID.google;		
		
		// Takes the first config whose platform is google and whose full flag is false. If none
		// matches, configComplete stays false and Init only logs an error.
		for (int i = 0; i < configs.Length; i++)
		{
			if (configs[i].platform != options.platform)
			{
				continue;
			}
			
			if (configs[i].full)
			{
				continue;
			}
			
			options.id = configs[i].id;
			options.parentalMode = configs[i].parental;
			configComplete = true;
			break;
		}
		
		options.textStartButton = LocaManager.GetString("BUTTON_NEWS");
		options.textTitleBanner = LocaManager.GetString("NEWS_HEADER");
		options.textParentPopup = LocaManager.GetString("PARENTAL_INFO");
		options.textParentButton = LocaManager.GetString("PARENTAL_CONFIRM");
		
		options.fontStartButton = FontManager.fontBold;
		options.fontStartButtonCounter = FontManager.fontCounter;
		options.fontParentPopup = FontManager.fontStd;
		options.fontParentButton = FontManager.fontStd;
		options.fontTitleBanner = FontManager.fontBold;
		options.fontParentCounter = FontManager.fontCounter;
					
		options.fadeMode = false;
		options.refreshInterval = 300;
		
		// Falls back to "en" when LocaManager has no active locale or an empty one.
		if (string.IsNullOrEmpty(LocaManager.activeLocale))
		{
			options.language = "en";
		}
		else
		{
			options.language = LocaManager.activeLocale;
		}
		
		options.setCanvasOrder = true;
		options.canvasOrderFull = canvasOrderFront;
		options.canvasOrderStandard = canvasOrderBack;
		
		options.requestFocusCallback = OnRequestLock;
		options.releaseFocusCallback = OnReleaseLock;
		
		options.urlFacebookBrowser = urlFacebookBrowser;
		options.urlFacebookApp = urlFacebookApp;
		options.pathSaveFile = InternalPath.GetPath(nameSaveFile);
		
		if (configComplete)
		{
			CrossPromo.CrossPromo.Init(options);
		}
		else
		{
			Debug.LogError ("CrossPromoWrapper: no suitable config found for " + options.platform);
		}
	}
	
	public void OnRequestLock(CrossPromo.StandardDelegate _callback)
	{
		onLockedCrossPromo = _callback;
		CrossPromo.CrossPromo.SetState(State.full);
	}
	
	public void OnGetFocus()
	{
		// Both delegates are invoked directly, so each must be assigned before this runs;
		// onLockedHUD is static and set outside this class.
		onLockedHUD(true);		
		onLockedCrossPromo();
	}
	
	public void OnReleaseLock()
	{
		CrossPromo.CrossPromo.SetState(State.start);
	}
	
	public static void Show(bool _show)
	{
		Debug.Log("CrossPromoWrapper: Show " + _show);
		CrossPromo.CrossPromo.SetState(_show ?  State.start : State.hide);
	}
}
