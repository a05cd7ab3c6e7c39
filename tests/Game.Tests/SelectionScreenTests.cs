/*
 * Drives the selection screen end to end in the test engine. Boot sets up the lasting boot objects
 * (localisation, store, scene loader) and registers the screen's scene, BuildScreen wires a full
 * SelectionScreen hierarchy by hand, and Launch grants storage first and runs both. Tests then
 * call the screen's handlers, press Escape through Back, and read window states, lock images,
 * popup texts and the engine's recorded calls. Tests that call PlayerPrefs.Save before Restart
 * check what survives a new launch. The last tests cover UIWindow fades, PopupManager and
 * TutorialManager on their own.
 */
using System.Reflection;
using CrossPromo;
using DeadMosquito.AndroidGoodies;
using Store;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SelectionScreenTests : EngineTest
{
	/// <summary>
	/// Set by BuildScreen on each build, so after a reload of the scene they point at the newest
	/// instances.
	/// </summary>
	SelectionScreenLogic logic;
	MessagePopup message;
	PopupWindow news;
	Settings settings;
	WorldMapWindow map;
	DecoShop deco;
	HorseSelection horses;
	IngameStoreUI storeUI;

	/// <summary>
	/// The active flag is set before parenting. SetParent with false keeps the object's local
	/// position, rotation and scale. A null parent leaves the object at scene root, as the tutorial
	/// tests use.
	/// </summary>
	static GameObject Obj(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		go.transform.SetParent(parent, false);
		return go;
	}

	static T Make<T>(string name, Transform parent, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	/// <summary>
	/// Writes a public or non-public instance field by name, for fields the components don't
	/// expose. A misspelt name makes GetField return null, and the SetValue call then throws.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>
	/// Steps are created inactive, so none shows until a test or the screen opens it.
	/// </summary>
	static TutorialStep Step(string name, Transform parent)
	{
		return Make<TutorialStep>(name, parent, false);
	}

	/// <summary>
	/// Both curves are flat: a field of view of 60 across 0 to 1, and 0.1 across 0 to 180. So the
	/// camera gets the same values whatever it feeds in.
	/// </summary>
	static CameraOptions View(string name, Transform parent)
	{
		CameraOptions view = Make<CameraOptions>(name, parent);
		view.CamOptions = new CamOptions { Target = view.transform, FieldOfViewCurve = AnimationCurve.Linear(0, 60, 1, 60), CameraAnimationCurve = AnimationCurve.Linear(0, 0.1f, 180, 0.1f) };
		return view;
	}

	// The boot scene's lasting objects: loca (any locale), store, scene loader.
	void Boot(string savedStore = "0;")
	{
		// The same loca is registered for en and de, so these texts resolve whichever of the two
		// locales the machine reports. LOCKED carries a {0} slot, which the screen fills with 1 in
		// the user-courses test.
		TextAsset loca = new TextAsset("<loca><text id=\"Default.LOCKED\">Finish {0} course first</text><text id=\"Default.QUIT\">Quit?</text>"
			+ "<text id=\"Default.ASK\">Allow storage?</text><text id=\"Default.WARN\">No storage</text><text id=\"Default.MAP_USER\">Own courses</text></loca>");
		Resources.Register("xml/loca_en", loca);
		Resources.Register("xml/loca_de", loca);
		// The saved store string is passed in so tests can start with purchases. The default "0;"
		// leaves Rome and Oslo locked.
		PlayerPrefs.SetString(IngameStore.savekeyNew, savedStore);
		// Built inactive and switched on after the store items are set, so the components start
		// with their data in place.
		GameObject boot = Inactive("Boot");
		boot.AddComponent<LocaManager>();
		boot.AddComponent<IngameStore>().items = new[] { new IapItem { id = "rome", coins = 100 }, new IapItem { id = "oslo", coins = 100 } };
		boot.AddComponent<SceneLoader>();
		boot.SetActive(true);
		// One frame lets the boot objects start before the screen scene exists.
		Run(1 / 60f);
		// With BuildScreen registered at index 1, SceneManager.LoadScene("SelectionScreen")
		// rebuilds the whole screen, which the reload tests rely on.
		SceneManager.RegisterScene("SelectionScreen", 1, BuildScreen);
	}

	void BuildScreen()
	{
		// The root stays inactive until the last line of this method, so no component starts with
		// a reference still unset.
		Transform root = Inactive("SelectionScreen").transform;
		Transform steps = Obj("Tutorials", root).transform;
		logic = root.gameObject.AddComponent<SelectionScreenLogic>();
		PlayerCamera camera = Obj("Camera", root).AddComponent<Camera>().gameObject.AddComponent<PlayerCamera>();
		camera.CamRaycastCheck = false;

		// Every popup sits under this manager and carries a popupIdentifier. The tests open and
		// close popups by that string.
		PopupManager popups = Make<PopupManager>("Popups", root);
		message = Make<MessagePopup>("Message", popups.transform, false);
		message.popupIdentifier = "MessagePopup";
		message.headerText = Make<Text>("Header", message.transform);
		message.messageText = Make<Text>("Text", message.transform);
		message.buttonOk = Make<Button>("Ok", message.transform);
		message.buttonCancel = Make<Button>("Cancel", message.transform);
		message.buttonOkText = Make<Text>("OkText", message.buttonOk.transform);
		message.buttonCancelText = Make<Text>("CancelText", message.buttonCancel.transform);
		message.defaultOkLocaId = "OK";
		message.defaultCancelLocaId = "CANCEL";
		news = Make<PopupWindow>("News", popups.transform, false);
		news.popupIdentifier = "NewsPopup";
		settings = Make<Settings>("Settings", popups.transform, false);
		settings.popupIdentifier = "Settings";
		// Each mixer is checked later for its fxvolume or musicvolume value, after a restart.
		settings.soundsMixer = new AudioMixerGroup(new AudioMixer());
		settings.musicMixer = new AudioMixerGroup(new AudioMixer());
		settings.tutorialButtonImage = Make<Image>("Tutorial", settings.transform);
		settings.soundButtonImage = Make<Image>("Sound", settings.transform);
		settings.musicButtonImage = Make<Image>("Music", settings.transform);
		// One shared Sprite serves all three on states and another serves all three off states.
		// Assert.Same can therefore tell only on from off.
		settings.tutorialOnSprite = settings.soundOnSprite = settings.musicOnSprite = new Sprite();
		settings.tutorialOffSprite = settings.soundOffSprite = settings.musicOffSprite = new Sprite();
		settings.buttonsGroup = Obj("Buttons", settings.transform);
		settings.AGBButton = Obj("Privacy", settings.transform);
		settings.creditsButton = Obj("Credits", settings.transform);
		settings.textParent = Obj("CreditsText", settings.transform, false);
		settings.version = Make<Text>("Version", settings.transform);
		map = Make<WorldMapWindow>("Map", popups.transform, false);
		map.popupIdentifier = "WorldMapWindow";
		map.headerText = Make<Text>("Header", map.transform);
		// MAP_SYS has no loca entry; MAP_USER resolves to "Own courses", which the user-courses
		// test reads back.
		map.headerSystemCoursesLocaID = "MAP_SYS";
		map.headerUserCoursesLocaID = "MAP_USER";
		map.systemCoursesIcon = Obj("SystemIcon", map.transform);
		map.userCoursesIcon = Obj("UserIcon", map.transform);
		map.systemCoursesTutorial = Step("MapSystem", steps);
		map.userCoursesTutorial = Step("MapUser", steps);
		map.onReturnTutorial = Step("MapReturn", steps);

		deco = Make<DecoShop>("DecoShop", root);
		// Each private DecoShop step field gets its own inactive step, named "Deco" plus the field
		// name.
		foreach (string field in new[] { "tutorial", "decoShopTutorialStep", "resetToDefaultTutorialStep", "onReturnTutorial" })
		{
			Set(deco, field, Step("Deco" + field, steps));
		}
		Set(deco, "blocker", Obj("Blocker", root));
		Set(deco, "categoriesParent", Obj("Categories", root));
		ScrollRect scroll = Make<ScrollRect>("Scroll", deco.transform);
		Set(deco, "categoriesScrollRect", scroll);
		Set(deco, "categoriesScrollRectTransform", scroll.transform);
		Set(deco, "categoriesContent", Obj("Content", scroll.transform).AddComponent<RectTransform>());

		GameObject selection = Obj("HorseSelection", root);
		horses = selection.AddComponent<HorseSelection>();
		HorseSelectionSwipe swipe = selection.AddComponent<HorseSelectionSwipe>();
		HorseCare care = selection.AddComponent<HorseCare>();
		InputListenersBehaviour input = selection.AddComponent<InputListenersBehaviour>();
		// The swipe and the selection take input through this behaviour. The screen keeps it
		// disabled while the start logo shows.
		input.listeners = new InputListener[] { horses, swipe };
		care.horseSelection = horses;
		care.careButtons = Make<HorseCareButtons>("CareButtons", root);
		// Empty arrays give the care component nothing to show.
		care.careButtons.buttons = new Button[0];
		care.careButtons.buttonWindows = new UIWindow[0];
		care.careItems = new HorseCare.HorseCareItem[0];
		swipe.horseSelection = horses;
		swipe.playerCamera = camera;
		GameObject horse = Obj("Horse", selection.transform);
		horse.AddComponent<Animator>();
		HorseCareAnimatorController animator = horse.AddComponent<HorseCareAnimatorController>();
		animator.additionalIdleIntervals = new HorseCareAnimatorController.IdleAnimationInterval[0];
		HorseData data = horse.AddComponent<HorseData>();
		data.horseCareAnimator = animator;
		data.selectionZoomedInCamOptions = View("In", horse.transform);
		data.selectionZoomedOutCamOptions = View("Out", horse.transform);
		data.raceNameLocaID = "HORSE";
		// "Star" is what GamePlayData.SelectedHorseName must report after a course is loaded.
		Set(data, "horseName", "Star");
		// This single material, named "Coat", ends up as GamePlayData.horseMaterials[0].
		Set(horse.AddComponent<HorseCustomization>(), "hMaterials", new[] { new HorseCustomization.HorseMaterial { material = new Material("Coat"), renderObjectsNames = new string[0] } });
		horses.Horses = new[] { data };
		horses.SceneCamera = camera;
		horses.horseCare = care;
		horses.swipeSensor = swipe;
		horses.mainLogic = logic;
		horses.horseNameText = Make<Text>("Name", root);
		horses.horseCareTutorialStep = Step("HorseCare", steps);
		horses.header = Make<UIWindow>("Header", root);
		horses.courseButtonsGroup = Make<UIWindow>("CourseButtons", root);
		horses.selectLeftWindow = Make<UIWindow>("Left", root);
		horses.selectRightWindow = Make<UIWindow>("Right", root);
		horses.selectLeftWindow.gameObject.AddComponent<Button>();
		horses.selectRightWindow.gameObject.AddComponent<Button>();
		horses.lockedIndicator = Obj("Locked", root);
		horses.changeNameButton = Obj("Rename", root);
		horses.userCoursesButton = Make<Button>("UserCourses", root);
		horses.systemCoursesButton = Make<Button>("SystemCourses", root);

		storeUI = Make<IngameStoreUI>("StoreUI", root);
		storeUI.animator = storeUI.gameObject.AddComponent<Animator>();
		storeUI.window = Obj("Window", storeUI.transform);
		storeUI.startButton = Obj("StartButton", root);
		storeUI.numNewItemsText = Make<Text>("New", root);
		storeUI.coinsText = Make<Text>("Coins", root);
		storeUI.listParent = storeUI.window.transform;
		// The entry template lives outside the screen root and is also registered under
		// Test/StoreEntry.
		IngameStoreEntry entry = new GameObject("Entry").AddComponent<IngameStoreEntry>();
		entry.picture = entry.gameObject.AddComponent<Image>();
		entry.description = Make<Text>("Title", entry.transform);
		entry.timer = Obj("Timer", entry.transform);
		entry.bought = Obj("Bought", entry.transform);
		entry.button = entry.gameObject.AddComponent<Button>();
		Resources.Register("Test/StoreEntry", entry.gameObject);
		storeUI.entryPrefab = entry;
		storeUI.titleText = Make<Text>("Title", storeUI.window.transform);
		storeUI.descriptionText = Make<Text>("Description", storeUI.window.transform);
		storeUI.screenshotImage = Make<Image>("Screenshot", storeUI.window.transform);
		storeUI.offerTimer = Obj("Offer", storeUI.window.transform);
		storeUI.offerTimeText = Make<Text>("OfferTime", storeUI.window.transform);
		storeUI.buttonMoney = Make<IngameStoreButton>("BuyMoney", storeUI.window.transform);
		storeUI.buttonCoins = Make<IngameStoreButton>("BuyCoins", storeUI.window.transform);
		foreach (IngameStoreButton buy in new[] { storeUI.buttonMoney, storeUI.buttonCoins })
		{
			buy.button = buy.gameObject.AddComponent<Button>();
			buy.text = Make<Text>("Price", buy.transform);
		}
		// Only the coins button is flagged. After LoadLocation("Oslo") it must carry the id
		// "oslo", and buying with it unlocks Oslo.
		storeUI.buttonCoins.coinButton = true;

		logic.inputBehaviour = input;
		logic.sceneCamera = camera;
		logic.storeCameraOptions = View("StoreView", root);
		logic.horseSelection = horses;
		logic.horseCare = care;
		logic.pManager = popups;
		logic.worldmapWindow = map;
		logic.decorationShopWindow = deco;
		logic.startGameWindow = Make<UIWindow>("StartGame", root);
		logic.logoWindow = Make<UIWindow>("Logo", root, false);
		logic.startLogoWindow = Make<UIWindow>("StartLogo", root, false);
		logic.coinCounter = Make<UIWindow>("CoinCounter", root);
		logic.optionsButton = Make<UIWindow>("Options", root);
		logic.shopButton = Make<UIWindow>("Shop", root);
		logic.backButton = Make<UIWindow>("Back", root);
		// The order is Paris, Rome, Oslo, and Locks() reports in the same order. Paris is the
		// tutorial location and has no store id. Rome and Oslo use the ids of the IapItems set up
		// in Boot.
		logic.countries = new[] { Country("Paris", "", true, map.transform), Country("Rome", "rome", false, map.transform), Country("Oslo", "oslo", false, map.transform) };
		logic.introMusicSource = Make<AudioSource>("Intro", root);
		logic.atmoSoundSource = Make<AudioSource>("Atmo", root);
		logic.beginTutorial = Step("Begin", steps);
		logic.horseSelectionTutorialBegin = Step("HorseBegin", steps);
		logic.userCoursesTutorialStep = Step("UserCourses", steps);
		// Of these ids only QUIT, LOCKED, ASK and WARN have loca texts, and those texts are what
		// the tests compare.
		logic.exitGameConfirmLocaId = "QUIT";
		logic.exitGameAbortLocaId = "NO";
		logic.exitGameAcceptLocaId = "YES";
		logic.userCoursesLockedLocaID = "LOCKED";
		logic.givePermissionLocaID = "ASK";
		logic.grantPermissionLocaID = "GRANT";
		logic.permissionWarningLocaID = "WARN";
		root.gameObject.SetActive(true);
	}

	static SelectionScreenLogic.CountrySelection Country(string name, string iap, bool tutorial, Transform parent)
	{
		// The lock and new-marker images are parented to the map.
		return new SelectionScreenLogic.CountrySelection { name = name, countryIapID = iap, tutorialLocation = tutorial, lockedCountryImage = Make<Image>(name + "Lock", parent), newImage = Make<Image>(name + "New", parent) };
	}

	// The screen with the storage permissions already granted.
	void Launch(string savedStore = "0;")
	{
		// Both permissions are granted before the screen starts, so the storage prompt is skipped.
		// The permission tests call Boot and BuildScreen without this step to see the prompt.
		AGPermissions.SetPermissionGranted(AGPermissions.READ_EXTERNAL_STORAGE, true);
		AGPermissions.SetPermissionGranted(AGPermissions.WRITE_EXTERNAL_STORAGE, true);
		Boot(savedStore);
		BuildScreen();
		Run(0.5f);
	}

	void Back()
	{
		// Releasing Escape is the back press. The 0.3 seconds that follow run before the asserts
		// read window state.
		Input.ReleaseKey(KeyCode.Escape);
		Run(0.3f);
	}

	bool[] Locks()
	{
		// True means the country's lock image is shown.
		return System.Array.ConvertAll(logic.countries, c => c.lockedCountryImage.enabled);
	}

	[Fact]
	public void FirstStartShowsTheStartLogoThenTheBeginTutorialAndPlayEntersHorseModeWithNewsOncePerVersion()
	{
		// The asserts are timed from the end of Launch. At 0.5 s the start logo is up and input is
		// off. The begin tutorial is still closed at 1.9 s and open by 2.1 s.
		Launch();
		Assert.True(logic.startLogoWindow.IsOpen);
		Assert.False(logic.inputBehaviour.enabled);
		Run(1.4f);
		Assert.False(logic.beginTutorial.IsOpen);
		Run(0.2f);
		Assert.True(logic.beginTutorial.IsOpen);

		// Play switches to horse mode: input on, coin counter and back button shown, logo closed,
		// and the horse tutorial and news popup opened.
		logic.OnPlayButtonClicked();
		Run(0.3f);
		Assert.True(logic.inputBehaviour.enabled);
		Assert.True(logic.coinCounter.IsOpen);
		Assert.True(logic.backButton.IsOpen);
		Assert.False(logic.startLogoWindow.IsOpen);
		Assert.True(horses.courseButtonsGroup.IsOpen);
		Assert.True(logic.horseSelectionTutorialBegin.IsOpen);
		Assert.True(news.IsOpen);

		// Unity writes the preferences when the app quits.
		PlayerPrefs.Save();
		Restart();
		// After a saved restart the news popup stays closed, so it shows only once for this
		// version.
		Launch();
		logic.OnPlayButtonClicked();
		Assert.False(news.IsOpen);
	}

	[Fact]
	public void ALaterStartOpensTheWorldMapAtOnceInHorseMode()
	{
		Launch();
		logic.OnPlayButtonClicked();
		// The second load of the screen comes after Play has been pressed once. It must open the
		// world map straight away at full alpha, within two frames.
		SceneManager.LoadScene("SelectionScreen");
		Run(2 / 60f);
		Assert.True(map.IsOpen);
		Assert.Equal(1f, map.GetComponent<CanvasGroup>().alpha);
		Assert.False(logic.startGameWindow.IsOpen);
		Assert.True(logic.backButton.IsOpen);
		Assert.False(news.IsOpen);
	}

	[Fact]
	public void BackClosesStoreMapSettingsCrossPromoDecoShopAndFocusedHorseInThatOrderThenLeavesHorseModeAndAsksToQuit()
	{
		Launch();
		logic.OnPlayButtonClicked();
		// Play opened the news popup; it is closed first so it doesn't take the first back press.
		news.ClosePopup(true);
		horses.ChangeSelection(0, true, true);
		logic.OnDecorationShopClicked();
		// Cross promotion is initialised so that its UI state can be set to Showing.
		CrossPromo.CrossPromo.Init(new Options());
		CrossPromoUI.SetState(CrossPromo.State.Showing);
		logic.pManager.OpenPopupWindow("Settings");
		logic.OnSystemCoursesClicked();
		logic.OnStoreButtonClicked();
		Run(0.3f);

		// Each Back closes one layer. The store goes first, and the map stays open.
		Back();
		Assert.Equal(IngameStoreUI.StoreState.Hidden, IngameStoreUI.state);
		Assert.True(map.IsOpen);
		// The map is closed through its return button here, not through Back.
		logic.OnReturnButtonClicked();
		Assert.False(map.IsOpen);
		Assert.True(settings.IsOpen);
		Back();
		Assert.False(settings.IsOpen);
		// A showing cross promotion drops to Loading on Back.
		Back();
		Assert.Equal(CrossPromo.State.Loading, CrossPromoUI.GetState());
		Assert.True(deco.IsOpen);
		Back();
		Assert.False(deco.IsOpen);
		Assert.True(horses.HasHorseFocused);
		Back();
		Assert.False(horses.HasHorseFocused);
		Assert.True(logic.backButton.IsOpen);
		// With nothing else open, Back leaves horse mode: the back button closes and the start
		// game window opens.
		Back();
		Assert.False(logic.backButton.IsOpen);
		Assert.True(logic.startGameWindow.IsOpen);
		Assert.False(message.IsOpen);

		// The next Back only asks to quit. Confirming that dialog with one more Back quits once.
		Back();
		Assert.True(message.IsOpen);
		Assert.Equal("Quit?", message.messageText.text);
		Assert.Equal(0, Application.QuitCount);
		Back();
		Assert.Equal(1, Application.QuitCount);
	}

	[Theory]
	[InlineData(true, true, null)]
	[InlineData(false, true, "Allow storage?")]
	[InlineData(false, false, "No storage")]
	public void GrantingTheStoragePromptRequestsThePermissionsAndADenialAsksAgainOrWarns(bool grants, bool rationale, string next)
	{
		AGPermissions.UserGrants = grants;
		AGPermissions.ShowsRationale = rationale;
		Boot();
		BuildScreen();
		Run(0.3f);
		Assert.Equal("Allow storage?", message.messageText.text);

		// OK on the prompt must send exactly one permission request.
		message.OkClicked();
		Run(0.3f);
		Assert.Single(AGPermissions.Requests);
		Assert.Equal(grants, AGPermissions.IsPermissionGranted(AGPermissions.WRITE_EXTERNAL_STORAGE));
		Assert.Equal(next != null, message.IsOpen);
		// When no message follows, the popup still holds the first prompt text.
		Assert.Equal(next ?? "Allow storage?", message.messageText.text);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ThePermissionWarningQuitsAndOpensTheAppSettingsOnlyWhenAsked(bool openSettings)
	{
		Boot();
		BuildScreen();
		Run(0.3f);
		// Cancel on the storage prompt goes straight to the warning.
		message.CancelClicked();
		Run(0.3f);
		Assert.Equal("No storage", message.messageText.text);

		if (openSettings)
		{
			message.OkClicked();
		}
		else
		{
			message.CancelClicked();
		}
		// Either answer to the warning quits; only OK also opens the app's detail settings.
		Assert.Equal(1, Application.QuitCount);
		Assert.Equal(openSettings ? 1 : 0, AGSettings.OpenedApplicationDetails.Count);
	}

	[Fact]
	public void LocationLocksFollowPurchasesAndTheWorldMapTutorial()
	{
		// With Rome saved as bought, only Oslo starts locked.
		Launch("500;rome;1;");
		Assert.Equal(new[] { false, false, true }, Locks());
		logic.OnPlayButtonClicked();
		logic.OnSystemCoursesClicked();
		Run(0.3f);
		// While the world map's system tutorial runs, Rome is locked as well as Oslo. Loading it
		// then doesn't open the store.
		Assert.True(map.systemCoursesTutorial.IsOpen && map.systemCoursesIcon.activeSelf);
		Assert.Equal(new[] { false, true, true }, Locks());
		logic.LoadLocation("Rome");
		Assert.Equal(IngameStoreUI.StoreState.Hidden, IngameStoreUI.state);

		// Once that tutorial is completed, the bought Rome opens again. Loading the locked Oslo
		// opens the store for it, and a coin purchase unlocks it.
		map.systemCoursesTutorial.SetCompleted();
		Back();
		logic.OnSystemCoursesClicked();
		Run(0.3f);
		Assert.Equal(new[] { false, false, true }, Locks());
		logic.LoadLocation("Oslo");
		Assert.Equal(IngameStoreUI.StoreState.Showing, IngameStoreUI.state);
		Assert.Equal("oslo", storeUI.buttonCoins.id);
		storeUI.OnBuyClicked(storeUI.buttonCoins);
		Assert.Equal(new[] { false, false, false }, Locks());
	}

	[Theory]
	[InlineData("Paris")]
	[InlineData("Rome")]
	public void LoadLocationFillsTheGamePlayDataLoadsTheCourseSceneAndStartsItsSession(string location)
	{
		int loads = 0;
		// The course scene for the location is registered at index 2, and its loads are counted.
		SceneManager.RegisterScene("Course_" + location, 2, () => loads++);
		Launch("0;rome;1;");
		logic.OnPlayButtonClicked();
		logic.LoadLocation(location);
		Run(1 / 60f);
		Assert.Equal(1, loads);
		Assert.True(GamePlayData.IsCourseSelection);
		Assert.Equal(location, GamePlayData.SelectedLocationName);
		Assert.Equal("Course_" + location, GamePlayData.SelectedLocationSceneName);
		Assert.Equal("Star", GamePlayData.SelectedHorseName);
		Assert.Equal("Coat", GamePlayData.horseMaterials[0].material.name);
		// Stopping the location session sends an analytics event whose location field names the
		// loaded course.
		TrackingEvents.StopLocationSession();
		Assert.Equal(location, UnityEngine.Analytics.Analytics.Events[^1].Data["location"]);

		// Back on the screen, the location just visited has lost its new marker, and the other
		// keeps its marker.
		SceneManager.LoadScene("SelectionScreen");
		Run(1 / 60f);
		Assert.Equal(location != "Rome", logic.countries[1].newImage.enabled);
		Assert.Equal(location != "Paris", logic.countries[0].newImage.enabled);
	}

	[Fact]
	public void UserCoursesShowTheLockMessageUntilACourseIsDoneThenTheMapShowsThemAndClosingShowsAReadyInterstitial()
	{
		Launch();
		logic.OnPlayButtonClicked();
		logic.OnEditorCoursesClicked();
		// With no course finished, user courses show the lock message with 1 in its slot, and the
		// map stays closed.
		Assert.Equal("Finish 1 course first", message.messageText.text);
		Assert.False(map.IsOpen);

		// A saved unlock count of 1 opens user courses on the next launch.
		PlayerPrefs.SetInt("unlockedCount", 1);
		PlayerPrefs.Save();
		Restart();
		Launch();
		logic.OnPlayButtonClicked();
		logic.OnEditorCoursesClicked();
		Run(0.3f);
		Assert.Equal("Own courses", map.headerText.text);
		Assert.True(map.userCoursesIcon.activeSelf && !map.systemCoursesIcon.activeSelf);
		Assert.True(map.userCoursesTutorial.IsOpen);
		// In the user-courses view Rome and Oslo show as locked, while Paris stays open.
		Assert.Equal(new[] { false, true, true }, Locks());

		// With an interstitial ready, closing the map opens its return tutorial and shows the
		// default interstitial once.
		IronSourceAgent.SetInterstitialAvailable(true);
		IronSource.Agent.loadInterstitial();
		Back();
		Assert.True(map.onReturnTutorial.IsOpen);
		Assert.Equal(new[] { "DefaultInterstitial" }, IronSourceAgent.ShownInterstitials);
	}

	[Fact]
	public void SettingsTogglesFlipTheirFlagSpriteAndVolumeSurviveARestartAndTutorialsOffClosesTheStep()
	{
		Launch();
		// An open settings popup doesn't stop the begin tutorial from appearing by 2.1 s.
		logic.pManager.OpenPopupWindow("Settings");
		Run(1.6f);
		Assert.True(logic.beginTutorial.IsOpen);
		settings.OnSoundButtonClicked();
		settings.OnMusicButtonClicked();
		// Turning tutorials off closes the step that is showing.
		settings.OnTutorialButtonClicked();
		Assert.False(logic.beginTutorial.IsOpen);
		Assert.Same(settings.soundOffSprite, settings.soundButtonImage.sprite);
		Back();

		// After the restart all three flags stay off. The tutorial never appears, and both mixers
		// sit at -80 until sound is switched back on, which sets 0.
		Restart();
		Launch();
		Run(2f);
		Assert.False(logic.beginTutorial.IsOpen);
		Assert.Same(settings.musicOffSprite, settings.musicButtonImage.sprite);
		Assert.Same(settings.tutorialOffSprite, settings.tutorialButtonImage.sprite);
		float sound, music;
		settings.soundsMixer.audioMixer.GetFloat("fxvolume", out sound);
		settings.musicMixer.audioMixer.GetFloat("musicvolume", out music);
		Assert.Equal(-80f, sound);
		Assert.Equal(-80f, music);
		settings.OnSoundButtonClicked();
		settings.soundsMixer.audioMixer.GetFloat("fxvolume", out sound);
		Assert.Equal(0f, sound);
	}

	[Theory]
	[InlineData("de-at", "http://www.studio.example/de/unternehmen/datenschutz/")]
	[InlineData("fr", "http://www.studio.example/en/company/privacy-policy/")]
	public void SettingsOpenTheMailAndPrivacyPagesAndCreditsSwapTheButtonsForTheText(string locale, string privacyPage)
	{
		Launch();
		// The de-at locale gets the German privacy page, and fr falls back to the English one. The
		// mail link is opened first.
		LocaManager.SetLocale(locale);
		settings.OnEmailButtonClicked();
		settings.OnAGBButtonClicked();
		Assert.StartsWith("mailto:", Application.OpenedUrls[0]);
		Assert.Equal(privacyPage, Application.OpenedUrls[1]);

		// Credits hide the button group, the privacy button and the credits button and show the
		// text; closing the credits reverses all four.
		settings.OnCreditsButtonClicked();
		Assert.True(settings.textParent.activeSelf);
		Assert.False(settings.buttonsGroup.activeSelf || settings.AGBButton.activeSelf || settings.creditsButton.activeSelf);
		settings.CloseCreditsButtonClicked();
		Assert.False(settings.textParent.activeSelf);
		Assert.True(settings.buttonsGroup.activeSelf && settings.AGBButton.activeSelf && settings.creditsButton.activeSelf);
	}

	[Fact]
	public void FocusingTheHorseCompletesTheCareTutorialForGoodAndUnfocusingChainsToItsNextStep()
	{
		Launch();
		logic.OnPlayButtonClicked();
		TutorialStep care = horses.horseCareTutorialStep;
		// The care step is chained to the map's return step so the test can see the chaining.
		care.nextTutorialStep = map.onReturnTutorial;
		Assert.True(TutorialManager.SetTutorial(care));
		// Focusing the horse completes the care step. The Back that unfocuses it opens the next
		// step.
		horses.ChangeSelection(0, true, true);
		Assert.False(care.IsOpen);
		Back();
		Assert.True(map.onReturnTutorial.IsOpen);
		TutorialManager.CloseTutorial();
		Assert.False(map.onReturnTutorial.IsOpen);

		Restart();
		Launch();
		// After a restart the care step is refused, so its completion was saved.
		Assert.False(TutorialManager.SetTutorial(horses.horseCareTutorialStep));
	}

	/// <summary>
	/// Appends B, O and C as the window's begun, opened and closed hooks run, so a test can check
	/// their order.
	/// </summary>
	class HookedWindow : UIWindow
	{
		public string hooks = "";

		protected override void OnBegun()
		{
			hooks += "B";
		}

		protected override void OnOpened()
		{
			hooks += "O";
		}

		protected override void OnClosed()
		{
			hooks += "C";
		}
	}

	[Fact]
	public void AWindowFadesOpenAndClosedCallingItsHooksInOrderOrSwitchesAtOnceWhenForced()
	{
		HookedWindow window = Inactive("Window").AddComponent<HookedWindow>();
		// An unforced open activates the object and blocks raycasts at once. OnBegun runs within
		// 0.2 s, and OnOpened runs by 0.3 s at full alpha.
		window.Open(false);
		CanvasGroup group = window.GetComponent<CanvasGroup>();
		Assert.True(window.IsOpen && window.gameObject.activeSelf && group.blocksRaycasts);
		Run(0.2f);
		Assert.Equal("B", window.hooks);
		Run(0.1f);
		Assert.Equal("BO", window.hooks);
		Assert.Equal(1f, group.alpha);
		// Closing drops IsOpen and raycast blocking at once; OnClosed and alpha 0 follow within
		// 0.3 s.
		window.Close(false);
		Assert.False(window.IsOpen || group.blocksRaycasts);
		Run(0.3f);
		Assert.Equal("BOC", window.hooks);
		Assert.Equal(0f, group.alpha);

		// A forced open and close run all three hooks at once. The Init call after them adds no
		// hook call, leaves the window closed and adds no second CanvasGroup.
		window.Open(true);
		window.Close(true);
		window.Init();
		Assert.Equal("BOCBOC", window.hooks);
		Assert.False(window.IsOpen);
		Assert.Single(window.GetComponents<CanvasGroup>());
	}

	[Fact]
	public void PopupManagerOpensByIdPassesButtonResultsToTheCallbackClosesByIdAndFindsByType()
	{
		Launch();
		int result = -1;
		// The popup is fetched by its identifier, and its callback gets 1 for OK, 0 for Cancel and
		// the button index for news.
		MessagePopup popup = logic.pManager.OpenPopupWindow(r => result = r, "MessagePopup") as MessagePopup;
		Assert.Same(message, popup);
		// Arguments: header and text ids, cancel shown, OK id, cancel id. QUIT resolves through
		// the loca. The other ids have no entry and show as given. The empty OK id falls back to
		// defaultOkLocaId.
		popup.SetData("QUIT", "Text", true, "", "No");
		Assert.Equal(new[] { "Quit?", "Text", "OK", "No" }, new[] { popup.headerText.text, popup.messageText.text, popup.buttonOkText.text, popup.buttonCancelText.text });
		Assert.True(popup.buttonCancel.gameObject.activeSelf);
		popup.OkClicked();
		Assert.Equal(1, result);
		Assert.False(popup.IsOpen);

		logic.pManager.OpenPopupWindow("MessagePopup");
		popup.SetCallback(r => result = r);
		// The two-argument form hides the cancel button.
		popup.SetData("Plain", "Text");
		Assert.Equal("Plain", popup.headerText.text);
		Assert.False(popup.buttonCancel.gameObject.activeSelf);
		popup.CancelClicked();
		Assert.Equal(0, result);

		logic.pManager.OpenPopupWindow(r => result = r, "NewsPopup");
		news.OnButtonClicked(2);
		Assert.Equal(2, result);
		Assert.False(news.IsOpen);
		logic.pManager.OpenPopupWindow("Settings");
		logic.pManager.ClosePopupWindow("Settings");
		Assert.False(settings.IsOpen);
		WorldMapWindow found;
		// GetPopupWindow finds the map by its type, even though the map is closed.
		Assert.True(logic.pManager.GetPopupWindow(out found));
		Assert.Same(map, found);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void SetTutorialShowsAStepInPlaceOfTheCurrentOneUnlessItIsDoneDisabledOffOrNull(int refusal)
	{
		TutorialStep current = Step("Current", null);
		TutorialStep step = Step("Step", null);
		TutorialManager.SetTutorial(current);
		step.isEnabled = refusal != 2;
		if (refusal == 1)
		{
			step.SetCompleted();
		}
		if (refusal == 3)
		{
			PlayerPrefs.SetInt("tutorialActive", 0);
		}
		Assert.Equal(refusal == 0, TutorialManager.SetTutorial(refusal == 4 ? null : step));
		Assert.Equal(refusal == 0, step.IsOpen);
		Assert.Equal(refusal != 0, current.IsOpen);
	}
}
