/*
 * Drives the location and horse selection screen, switching through SetStartMode between a start
 * mode (title, logo, options, intro camera) and a selection mode (horse picking, input, coin
 * counter, back button). It also runs the Android storage permission loop and resolves the Escape
 * or back key against whichever layer is open. It keeps the location lock and new badges in step
 * with store purchases and tutorial mode, and writes the chosen horse and location into
 * GamePlayData before loading the course scene. The static first-start flags outlive scene
 * reloads, so only the first visit in a run shows the title and start logo.
 */
using CrossPromo;
using DeadMosquito.AndroidGoodies;
using Store;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectionScreenLogic : MonoBehaviour
{
	/// <summary>
	/// One selectable location; an empty countryIapID makes it free, and tutorialLocation marks the
	/// locations still reachable in tutorial mode.
	/// </summary>
	[Serializable]
	public struct CountrySelection
	{
		public string name;

		public string countryIapID;

		public Button countryBtn;

		public Image lockedCountryImage;

		public Image newImage;

		public bool tutorialLocation;
	}

	public InputListenersBehaviour inputBehaviour;

	public PlayerCamera sceneCamera;

	public CameraOptions storeCameraOptions;

	public HorseSelection horseSelection;

	public HorseCare horseCare;

	public PopupManager pManager;

	public PopupWindow worldmapWindow;

	public DecoShop decorationShopWindow;

	public Settings settingsPopup;

	public UIWindow startGameWindow;

	public UIWindow logoWindow;

	public UIWindow startLogoWindow;

	public UIWindow coinCounter;

	public UIWindow optionsButton;

	public UIWindow shopButton;

	public UIWindow backButton;

	public CountrySelection[] countries;

	public AudioSource introMusicSource;

	public AudioSource atmoSoundSource;

	public TutorialStep beginTutorial;

	public TutorialStep horseSelectionTutorialBegin;

	public TutorialStep userCoursesTutorialStep;

	private bool isStartMode;

	/// <summary>
	/// With the default of 1, user courses unlock once one system course is unlocked; this is
	/// checked only in Awake.
	/// </summary>
	public int userCoursesUnlockedSystemCoursesCount = 1;

	public string exitGameConfirmLocaId;

	public string exitGameAbortLocaId;

	public string exitGameAcceptLocaId;

	public string userCoursesLockedLocaID;

	public string givePermissionLocaID;

	public string grantPermissionLocaID;

	public string permissionWarningLocaID;

	/// <summary>
	/// Static, so it survives scene reloads; the first Start clears it, so returning to this scene
	/// skips the title.
	/// </summary>
	private static bool isFirstStart = true;

	/// <summary>
	/// Static; chooses startLogoWindow over logoWindow, and is cleared on the first switch to
	/// selection mode or when this object is destroyed.
	/// </summary>
	private static bool wasFirstStart = true;

	private static readonly string[] permissions = new string[2] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" };

	private bool userCoursesUnlocked;

	/// <summary>
	/// Pending delayed tutorial; stopped on every mode switch so a stale tutorial cannot appear in
	/// the wrong mode.
	/// </summary>
	private Coroutine DelayedTutorialRoutine;

	private const int horseAvailabilityVersion = 1;

	private const string permissionsPlayerPrefsKey = "hasExternalReadPermission";

	private const string latestHorseAvailabilityVersion = "horseAvailabilityVersion";

	private bool tutorialMode;

	/// <summary>
	/// Set by the permission warning popup and read in OnApplicationQuit, because the settings page
	/// is opened as the app quits.
	/// </summary>
	private bool openSettingsOnClose;

	private void OnDestroy()
	{
		wasFirstStart = false;
		// PurchaseCallback is reached through the type, so unsubscribing keeps it from invoking
		// this destroyed screen.
		IngameStore.PurchaseCallback -= UpdateLocationPurchaseStatus;
	}

	private void Awake()
	{
		IngameStore.PurchaseCallback += UpdateLocationPurchaseStatus;
		// An empty purchase ID matches no IAP ID, so this call only refreshes the lock and new
		// badges from the stored purchase state.
		UpdateLocationPurchaseStatus(string.Empty, string.Empty, 0f);
		userCoursesUnlocked = GameData.GetTotalUnlockedCourses() >= userCoursesUnlockedSystemCoursesCount;
		userCoursesTutorialStep.isEnabled = userCoursesUnlocked;
	}

	private void Start()
	{
		decorationShopWindow.Close(true);
		// If either storage permission is missing, the request popup opens before the rest of the
		// screen is set up.
		if (!AGPermissions.IsPermissionGranted("android.permission.READ_EXTERNAL_STORAGE") || !AGPermissions.IsPermissionGranted("android.permission.WRITE_EXTERNAL_STORAGE"))
		{
			PermissionRequestMessage();
		}
		if (isFirstStart)
		{
			startLogoWindow.gameObject.SetActive(true);
			// Runs while isFirstStart is still true, and SetStartMode passes that value on to the
			// start window, coin counter, camera and horse selection.
			SetStartMode(true, true);
			isFirstStart = false;
		}
		else
		{
			startGameWindow.Close(true);
			SetStartMode(false, true);
		}
		decorationShopWindow.InitDecoShop();
		shopButton.Open(true);
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			ReturnLogic();
		}
	}

	private void PermissionRequestMessage()
	{
		MessagePopup messagePopup = pManager.OpenPopupWindow("MessagePopup") as MessagePopup;
		messagePopup.SetData(string.Empty, LocaManager.GetString(givePermissionLocaID), true, LocaManager.GetString(grantPermissionLocaID), string.Empty);
		messagePopup.SetCallback(OnPermissionRequestCallback);
	}

	private void PermissionWarningMessage()
	{
		MessagePopup messagePopup = pManager.OpenPopupWindow("MessagePopup") as MessagePopup;
		messagePopup.SetData(string.Empty, LocaManager.GetString(permissionWarningLocaID), true, LocaManager.GetString("PERMISSION_SETTINGS"), string.Empty);
		messagePopup.SetCallback(OnPermissionWarningCallback);
	}

	private void TryGrantPermissions()
	{
		// Gathers the missing permissions only to decide whether to ask; the request itself passes
		// both permissions.
		List<string> missingPermissions = new List<string>();
		for (int i = 0; i < permissions.Length; i++)
		{
			if (!AGPermissions.IsPermissionGranted(permissions[i]))
			{
				missingPermissions.Add(permissions[i]);
			}
		}
		if (missingPermissions.Count == 0)
		{
			Debug.LogWarning("this shouldn't happen");
			return;
		}
		AGPermissions.RequestPermissions(permissions, delegate(AGPermissions.PermissionRequestResult[] results)
		{
			bool anyDenied = false;
			bool permanentlyDenied = false;
			foreach (AGPermissions.PermissionRequestResult permissionRequestResult in results)
			{
				if (permissionRequestResult.Status == AGPermissions.PermissionStatus.Denied)
				{
					anyDenied = true;
					// A denial without the rationale flag counts as permanent. Any permanent
					// denial leads to the settings warning, other denials ask again, and a full
					// grant ends the loop.
					if (!permissionRequestResult.ShouldShowRequestPermissionRationale)
					{
						permanentlyDenied = true;
					}
				}
			}
			if (anyDenied)
			{
				if (permanentlyDenied)
				{
					PermissionWarningMessage();
				}
				else
				{
					PermissionRequestMessage();
				}
			}
		});
	}

	private void OnPermissionRequestCallback(int callbackResult)
	{
		// Result 1 retries the request, 0 shows the warning, and any other result does nothing.
		if (callbackResult == 1)
		{
			TryGrantPermissions();
		}
		if (callbackResult == 0)
		{
			PermissionWarningMessage();
		}
	}

	private void OnPermissionWarningCallback(int result)
	{
		if (result == 1)
		{
			openSettingsOnClose = true;
		}
		// Quits whatever the result; with result 1, the app settings page opens during the quit.
		Application.Quit();
	}

	private void OnApplicationQuit()
	{
		if (openSettingsOnClose)
		{
			AGSettings.OpenApplicationDetailsSettings("com.renvefen.ShowJumping");
		}
	}

	/// <summary>
	/// Matches the PurchaseCallback signature; purchasedID is also treated as owned.
	/// </summary>
	private void UpdateLocationPurchaseStatus(string purchasedID, string currency, float amount)
	{
		if (IngameStore.initialized)
		{
			for (int i = 0; i < countries.Length; i++)
			{
				if (!string.IsNullOrEmpty(countries[i].countryIapID))
				{
					if ((bool)countries[i].lockedCountryImage)
					{
						// Outside tutorial mode, a paid location is locked unless it is owned or
						// was just purchased. In tutorial mode the lock follows tutorialLocation:
						// for example, tutorialLocation false gives false != true, so the location
						// is locked.
						countries[i].lockedCountryImage.enabled = ((!tutorialMode) ? (!IngameStore.IsPurchased(countries[i].countryIapID) && !purchasedID.Equals(countries[i].countryIapID)) : (countries[i].tutorialLocation != tutorialMode));
					}
				}
				else if ((bool)countries[i].lockedCountryImage)
				{
					// Free locations show no lock, except non-tutorial ones while in tutorial
					// mode.
					countries[i].lockedCountryImage.enabled = ((!tutorialMode) ? false : (countries[i].tutorialLocation != tutorialMode));
				}
				if (countries[i].newImage != null)
				{
					// The new badge stays until LoadLocation stores the opened_<name> key.
					countries[i].newImage.enabled = !PlayerPrefs.HasKey("opened_" + countries[i].name);
				}
			}
			return;
		}
		// When the store is not initialized, the same rules apply without the purchasedID
		// shortcut.
		for (int j = 0; j < countries.Length; j++)
		{
			if (!string.IsNullOrEmpty(countries[j].countryIapID))
			{
				if ((bool)countries[j].lockedCountryImage)
				{
					countries[j].lockedCountryImage.enabled = ((!tutorialMode) ? (!IngameStore.IsPurchased(countries[j].countryIapID)) : (countries[j].tutorialLocation != tutorialMode));
				}
			}
			else if ((bool)countries[j].lockedCountryImage)
			{
				countries[j].lockedCountryImage.enabled = ((!tutorialMode) ? false : (countries[j].tutorialLocation != tutorialMode));
			}
			if (countries[j].newImage != null)
			{
				countries[j].newImage.enabled = !PlayerPrefs.HasKey("opened_" + countries[j].name);
			}
		}
	}

	/// <summary>
	/// Closes only the top layer per press, in this order: store, world map, settings, cross promo,
	/// deco shop, focused horse. With none of them open, it asks to exit in start mode or returns
	/// to start mode.
	/// </summary>
	private void ReturnLogic()
	{
		if (IngameStoreUI.state == IngameStoreUI.StoreState.Showing)
		{
			shopButton.Open(false);
			IngameStoreUI.Close();
			SetCoinCounter(false);
			if (isStartMode)
			{
				backButton.Close(false);
			}
			return;
		}
		if (worldmapWindow.IsOpen)
		{
			pManager.ClosePopupWindow(worldmapWindow.PopupIdentifier);
			return;
		}
		Settings popupWindow;
		if (pManager.GetPopupWindow(out popupWindow) && popupWindow.IsOpen)
		{
			popupWindow.ClosePopup(false);
			return;
		}
		if (CrossPromoUI.IsInit() && CrossPromoUI.GetState() == CrossPromo.State.Showing)
		{
			CrossPromoUI.SetState(CrossPromo.State.Loading);
			return;
		}
		if (decorationShopWindow.IsOpen)
		{
			decorationShopWindow.Close(false);
			shopButton.Open(false);
			return;
		}
		if (horseSelection.HasHorseFocused)
		{
			horseSelection.ChangeSelection(0, false, true);
			return;
		}
		if (isStartMode)
		{
			MessagePopup messagePopup;
			if (pManager.GetPopupWindow(out messagePopup))
			{
				// A second back press while this screen's own confirm popup is open quits at once;
				// the popup is tagged with this object's hash code.
				if (messagePopup.IsOpen && messagePopup.CallerId == GetHashCode())
				{
					Application.Quit();
					return;
				}
				messagePopup = (pManager.OpenPopupWindow(OnConfirmExitGame, "MessagePopup", false) as MessagePopup);
				messagePopup.SetData(string.Empty, LocaManager.GetString(exitGameConfirmLocaId), true, LocaManager.GetString(exitGameAcceptLocaId), LocaManager.GetString(exitGameAbortLocaId));
				messagePopup.SetCallerId(GetHashCode());
			}
		}
		else
		{
			SetStartMode(true, false);
		}
	}

	public void OnConfirmExitGame(int result)
	{
		if (result == 1)
		{
			Debug.Log("quitting game");
			Application.Quit();
		}
	}

	public void OnStoreButtonClicked()
	{
		IngameStoreUI.Show();
		TrackingEvents.ShopOpenedEvent();
		shopButton.Close(false);
		if (isStartMode)
		{
			backButton.Open(false);
		}
		SetCoinCounter(true);
	}

	/// <summary>
	/// Hides the counter only in start mode, because selection mode keeps it visible.
	/// </summary>
	private void SetCoinCounter(bool value)
	{
		if (value)
		{
			coinCounter.Open(false);
		}
		else if (isStartMode)
		{
			coinCounter.Close(false);
		}
	}

	public void OnDecorationShopClicked()
	{
		decorationShopWindow.Open(false);
		shopButton.Close(false);
	}

	public void OnReturnButtonClicked()
	{
		ReturnLogic();
	}

	public void OnPlayButtonClicked()
	{
		SetStartMode(false, false);
	}

	private IEnumerator DelayedTutorialStart(TutorialStep step, float delay)
	{
		// Uses a realtime wait, so a zero timeScale does not hold the tutorial back.
		yield return new WaitForSecondsRealtime(delay);
		TutorialManager.SetTutorial(step);
	}

	/// <summary>
	/// calledFromStart marks the call made from Start; that call starts the begin tutorial after 2
	/// s and, on later visits, opens the world map directly.
	/// </summary>
	public void SetStartMode(bool startModeValue, bool calledFromStart = false)
	{
		isStartMode = startModeValue;
		// Intro music and ambience start once and keep playing across mode switches.
		if (!introMusicSource.isPlaying)
		{
			introMusicSource.Play();
			atmoSoundSource.Play();
		}
		if (DelayedTutorialRoutine != null)
		{
			StopCoroutine(DelayedTutorialRoutine);
			DelayedTutorialRoutine = null;
		}
		if (startModeValue)
		{
			TutorialManager.CloseTutorial();
			if (calledFromStart)
			{
				DelayedTutorialRoutine = StartCoroutine(DelayedTutorialStart(beginTutorial, 2f));
			}
			backButton.Close(calledFromStart);
			inputBehaviour.CancelAllInput();
			inputBehaviour.enabled = false;
			sceneCamera.UpdateFromController(false, false, 0f, 0f, 0f, !isFirstStart);
			sceneCamera.SetControlOptions(storeCameraOptions, null);
			CrossPromo.CrossPromo.SetState(CrossPromo.State.Loading);
			startGameWindow.Open(isFirstStart);
			coinCounter.Close(isFirstStart);
			optionsButton.Open(false);
			// The start logo is used until the first entry into selection mode clears
			// wasFirstStart.
			if (wasFirstStart)
			{
				startLogoWindow.Open(false);
			}
			else
			{
				logoWindow.Open(false);
			}
			horseSelection.ExitSelectionMode(isFirstStart);
			return;
		}
		// Selection mode enables input, shows the coin counter and back button, and hides the
		// options button and start window.
		inputBehaviour.enabled = true;
		startGameWindow.Close(false);
		coinCounter.Open(false);
		optionsButton.Close(false);
		horseSelection.EnterSelectionMode(calledFromStart);
		TutorialManager.SetTutorial(horseSelectionTutorialBegin);
		backButton.Open(calledFromStart);
		if (wasFirstStart)
		{
			startLogoWindow.Close(false);
			// Shows the news popup once per stored version; raise horseAvailabilityVersion to show it
			// again.
			if (PlayerPrefs.GetInt(latestHorseAvailabilityVersion, 0) < horseAvailabilityVersion)
			{
				pManager.OpenPopupWindow("NewsPopup");
				PlayerPrefs.SetInt(latestHorseAvailabilityVersion, horseAvailabilityVersion);
			}
		}
		else
		{
			logoWindow.Close(false);
			// Coming back to this scene with calledFromStart opens the world map straight away.
			if (calledFromStart)
			{
				pManager.OpenPopupWindow(null, "WorldMapWindow", true);
			}
		}
		CrossPromo.CrossPromo.SetState(CrossPromo.State.Hidden);
		IngameStoreUI.ShowStartButton(false);
		// From here on, start mode shows logoWindow instead of the start logo.
		wasFirstStart = false;
	}

	public void LoadLocation(string locationID)
	{
		// flag means the location may be played and text holds its IAP ID; a name not found in
		// countries keeps flag true and still loads Course_<name>.
		bool flag = true;
		string text = string.Empty;
		for (int i = 0; i < countries.Length; i++)
		{
			if (string.Compare(countries[i].name, locationID) == 0)
			{
				// In tutorial mode, a non-tutorial location is ignored.
				if (tutorialMode && !countries[i].tutorialLocation)
				{
					return;
				}
				if (string.IsNullOrEmpty(countries[i].countryIapID))
				{
					flag = true;
				}
				else
				{
					text = countries[i].countryIapID;
					flag = IngameStore.IsPurchased(text);
				}
				if (countries[i].newImage != null)
				{
					PlayerPrefs.SetInt("opened_" + countries[i].name, 1);
				}
				break;
			}
		}
		if (!string.IsNullOrEmpty(text) || flag)
		{
			if (flag)
			{
				// Must come first, because it sets the scene name that LoadScene reads.
				CollectData(locationID);
				GamePlayData.IsCourseSelection = true;
				SceneLoader.Instance.LoadScene(GamePlayData.SelectedLocationSceneName);
				TrackingEvents.StartLocationSession(locationID);
			}
			else
			{
				// For an unowned paid location, opens the store focused on its product.
				OnStoreButtonClicked();
				IngameStoreUI.SetSelection(text, true);
			}
		}
	}

	public void OnEditorCoursesClicked()
	{
		if (userCoursesUnlocked)
		{
			GamePlayData.IsUserCourse = true;
			pManager.OpenPopupWindow("WorldMapWindow");
			horseCare.CloseHorseCareMenu();
			return;
		}
		MessagePopup messagePopup = pManager.OpenPopupWindow("MessagePopup") as MessagePopup;
		// The locked message gets the required system course count as its format argument.
		messagePopup.SetData(string.Empty, string.Format(LocaManager.GetString(userCoursesLockedLocaID), userCoursesUnlockedSystemCoursesCount), false, string.Empty, string.Empty);
	}

	public void OnSystemCoursesClicked()
	{
		GamePlayData.IsUserCourse = false;
		pManager.OpenPopupWindow("WorldMapWindow");
		horseCare.CloseHorseCareMenu();
	}

	private void CollectData(string locationID)
	{
		// Takes the materials and name of the last allowed horse; scene names follow
		// Course_<locationID>.
		GamePlayData.horseMaterials = horseSelection.LastSelectedAllowedHorse.GetComponent<HorseCustomization>().GetMaterials();
		GamePlayData.SelectedLocationName = locationID;
		GamePlayData.SelectedLocationSceneName = "Course_" + locationID;
		GamePlayData.SelectedHorseName = horseSelection.LastSelectedAllowedHorse.HorseName;
	}

	public void OnlyTutorialBtn(bool tutorial)
	{
		tutorialMode = tutorial;
		// Re-applies the lock images for the new tutorial mode.
		UpdateLocationPurchaseStatus(string.Empty, string.Empty, 0f);
	}
}
