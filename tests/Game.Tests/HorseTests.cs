/*
 * Drives the horse selection screen through simulated touches and button clicks on a scene built
 * in code, then checks the carousel, focus, store, rename, care and idle behaviour. BuildScene
 * wires every component the way a scene would, keeping objects inactive until their fields are set
 * so Awake sees them filled, and it ends with selection mode entered. Input goes through Drag,
 * which presses, moves and lifts touch 0 with one frame per point. Tap is a one-point Drag, and
 * Swipe is a drag by a share of the screen width. Carousel and Index read the selection state back
 * into compact values for the asserts.
 */
using System.Linq;
using System.Reflection;
using Store;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class HorseTests : EngineTest
{
	/// <summary>
	/// Set by BuildScene and read by the tests and helpers; each test builds its own scene, since
	/// the base constructor resets the engine for every instance.
	/// </summary>
	HorseSelection selection;
	HorseCare care;
	HorseData[] horses;
	TreatCare treat;
	StrokeCare stroke;
	Button[] careButtons;
	Button left, right, renameButton;
	MessagePopup message;
	HorseNameChangePopup namePopup;
	IngameStoreUI storeUi;

	[Fact]
	public void ArrowsAndSwipesStepThroughTheHorsesClampedWithArrowsLocksAndNamesFollowing()
	{
		BuildScene();
		left.onClick.Invoke();
		// Left at index 0 changes nothing: index 0, label Bay, left window closed and button
		// disabled, right window open and button enabled, no lock.
		Assert.Equal("0 Bay False False True True False", Carousel());
		right.onClick.Invoke();
		// Grey carries store id horse_b, which is not owned, so the lock shows; in the middle both
		// arrows are open.
		Assert.Equal("1 Grey True True True True True", Carousel());
		// The last allowed horse stays Bay while a locked horse is only being shown.
		Assert.Equal(horses[0], selection.LastSelectedAllowedHorse);
		// Two more rights clamp at the last horse; Pinto's horse_c is listed as owned in
		// BuildScene, so there is no lock, and the right arrow closes.
		right.onClick.Invoke();
		right.onClick.Invoke();
		Assert.Equal("2 Pinto True True False False False", Carousel());

		// A rightward finger move of 0.2 screen widths does not step, while 0.3 steps back from 2
		// to 1, so for this screen the threshold lies between the two.
		Swipe(0.2f);
		Assert.Equal(2, Index());
		Swipe(0.3f);
		Assert.Equal(1, Index());
		// Two more 0.3 swipes reach 0 and then clamp there, giving the same state as the first
		// assert.
		Swipe(0.3f);
		Swipe(0.3f);
		Assert.Equal("0 Bay False False True True False", Carousel());
		// A tap just after a swipe is no second swipe.
		Vector2 c = Centre();
		// The finger moves left by 30 px and then by a further 0.3 screen widths, stepping forward
		// from Bay to Grey.
		Drag(c, c - new Vector2(30, 0), c - new Vector2(30 + 0.3f * Screen.width, 0));
		// (10, 10) lies away from the horse, so this tap must neither focus nor step, and the
		// index stays 1.
		Tap(new Vector2(10, 10));
		Assert.Equal(1, Index());
	}

	[Fact]
	public void ATapOnTheHorseInViewFocusesItAndASecondTapOrBackUnfocusesIt()
	{
		BuildScene();
		// Tapping the horse in view focuses it: the camera takes the zoomed-in options instance
		// itself, the care buttons open and the course buttons close.
		Tap(Centre());
		Assert.True(selection.HasHorseFocused);
		Assert.Same(horses[0].selectionZoomedInCamOptions.CamOptions, selection.SceneCamera.CamSettings);
		Assert.True(care.careButtons.IsOpen);
		Assert.False(selection.courseButtonsGroup.IsOpen);

		// A second tap on the same horse reverses all four.
		Tap(Centre());
		Assert.False(selection.HasHorseFocused);
		Assert.Same(horses[0].selectionZoomedOutCamOptions.CamOptions, selection.SceneCamera.CamSettings);
		Assert.False(care.careButtons.IsOpen);
		Assert.True(selection.courseButtonsGroup.IsOpen);

		// Focus again, then leave through the return button, the other way out of focus.
		Tap(Centre());
		selection.mainLogic.OnReturnButtonClicked();
		Assert.False(selection.HasHorseFocused);
	}

	/// <summary>
	/// Cases: a 10 px move and a 200 px move from the horse's centre, and a still press 600 px to
	/// its side; none of them focuses, and none steps the carousel.
	/// </summary>
	[Theory]
	[InlineData(0, 10)]
	[InlineData(0, 200)]
	[InlineData(600, 0)]
	public void APressThatMovesOrMissesTheHorseIsNoTap(float pressOffset, float move)
	{
		BuildScene();
		Vector2 press = Centre() + new Vector2(pressOffset, 0);
		Drag(press, press + new Vector2(move / 2, 0), press + new Vector2(move, 0));
		Assert.False(selection.HasHorseFocused);
		Assert.Equal(0, Index());
		// A clean tap right afterwards shows that the earlier press left no state behind.
		Tap(Centre());
		Assert.True(selection.HasHorseFocused);
	}

	[Fact]
	public void ATappedLockedHorseOpensTheStoreAtItsItemAndBuyingItUnlocksItAtOnce()
	{
		BuildScene();
		// Step to the locked Grey horse and let one frame pass before tapping it.
		right.onClick.Invoke();
		Frame();
		Tap(Centre());
		Assert.False(selection.HasHorseFocused);
		// The store opens instead of focus, with the coin buy button set to the tapped horse's
		// item.
		Assert.Equal(IngameStoreUI.StoreState.Showing, IngameStoreUI.state);
		Assert.Equal("horse_b", storeUi.buttonCoins.id);

		// 50 coins is exactly the coin price given to horse_b in BuildScene.
		IngameStore.AddCoins(50);
		storeUi.buttonCoins.button.onClick.Invoke();
		// The lock goes away at once, without stepping away and back.
		Assert.Equal("1 Grey True True True True False", Carousel());
		selection.mainLogic.OnReturnButtonClicked();
		Tap(Centre());
		Assert.True(selection.HasHorseFocused);
		Assert.Equal(horses[1], selection.LastSelectedAllowedHorse);
	}

	[Fact]
	public void TheFirstRenameIsFreeALaterOneNeedsARewardedVideoAndTheLabelShowsTheName()
	{
		BuildScene();
		// The first rename goes straight through the popup.
		Rename("Star");
		Assert.Equal("Star", horses[0].HorseName);
		// Stepping away and back reads the label again from the horse's stored name.
		selection.SelectRight();
		selection.SelectLeft();
		Assert.Equal("Star", selection.horseNameText.text);

		// A second request with no video available shows the RENAME_OFF text, which the registered
		// loca maps to Off.
		renameButton.onClick.Invoke();
		Assert.Equal("Off", message.messageText.text);
		message.buttonOk.onClick.Invoke();

		// With a video available and a reward set for its placement, the prompt comes first, and
		// the name popup stays closed until the video has been shown.
		IronSourceAgent.SetRewardedVideoAvailable(true);
		IronSourceAgent.SetPlacementReward("DefaultRewardedVideo", "Change Name", 1);
		renameButton.onClick.Invoke();
		Assert.Equal("Video?", message.messageText.text);
		Assert.False(namePopup.IsOpen);
		message.buttonOk.onClick.Invoke();
		Assert.Single(IronSourceAgent.ShownRewardedVideos);
		namePopup.horseNameInputField.text = "Moon";
		namePopup.OnButtonClicked(0);
		Assert.Equal("Moon", horses[0].HorseName);
		Assert.Equal("Moon", selection.horseNameText.text);
	}

	/// <summary>
	/// Horse0 is the name Horse() writes into the private field, so case 0 confirms an unchanged
	/// name, and case 1 presses the other popup button with a new name. Neither marks the name as
	/// changed or logs horseRenamed.
	/// </summary>
	[Theory]
	[InlineData(0, "Horse0")]
	[InlineData(1, "Star")]
	public void ARenameWithTheSameNameOrCancelledIsNotSaved(int button, string name)
	{
		BuildScene();
		Rename(name, button);
		Assert.False(horses[0].HasNameChanged);
		Assert.DoesNotContain(Analytics.Events, e => e.Name == "horseRenamed");
	}

	[Fact]
	public void StrokingTheFocusedHorseFillsTheBarThenEndsTheCareAndSendsTheStrokeEvent()
	{
		BuildScene();
		Tap(Centre());
		// Button 1 is the stroke care, the second entry of careItems.
		careButtons[1].onClick.Invoke();
		Assert.True(care.IsCaring);
		Assert.False(care.careButtons.IsOpen);
		Frame();
		Vector2 c = Centre();
		// 200 px of the 300 px strokeCompleteDistance, all over the horse, give a bar of 200 / 300
		// = 2/3.
		Drag(c, c + new Vector2(100, 0), c + new Vector2(200, 0));
		Assert.Equal(2 / 3f, stroke.completionScrollRect.size, 3);
		// 100 more px reach 300 and finish the care.
		Drag(c, c + new Vector2(100, 0));
		Assert.False(care.IsCaring);
		Assert.False(stroke.completionScrollRect.gameObject.activeSelf);
		Assert.True(care.careButtons.IsOpen);
		Assert.Contains(Analytics.Events, e => e.Name == "horseStroke");
	}

	[Fact]
	public void OnlyMovesOverTheHorseCountAsStrokingAndLeavingFocusStopsTheCare()
	{
		BuildScene();
		Tap(Centre());
		careButtons[1].onClick.Invoke();
		Frame();
		Vector2 c = Centre();
		// Only the first 100 px run over the horse; the legs to the corner, across the top and
		// back onto the horse add nothing, so the bar reads 100 / 300 = 1/3.
		Drag(c, c + new Vector2(100, 0), new Vector2(10, 10), new Vector2(1900, 10), c + new Vector2(100, 0));
		Assert.Equal(1 / 3f, stroke.completionScrollRect.size, 3);
		// Returning while a finger is still down must end the care, so the later 250 px move is
		// not counted and no stroke event is sent.
		Input.PressTouch(0, c);
		Frame();
		selection.mainLogic.OnReturnButtonClicked();
		Input.MoveTouch(0, c + new Vector2(250, 0));
		Frame();
		Assert.False(care.IsCaring);
		Assert.False(stroke.enabled);
		Assert.DoesNotContain(Analytics.Events, e => e.Name == "horseStroke");
	}

	[Fact]
	public void TheTreatStartsInCareIdleFollowsTheFingerAndIsEatenNearTheMouth()
	{
		BuildScene();
		Tap(Centre());
		// Before the animator plays CareIdle, this click starts no care.
		careButtons[0].onClick.Invoke();
		Assert.False(care.IsCaring);
		HorseData horse = horses[0];
		Animator animator = horse.GetComponent<Animator>();
		animator.Play("CareIdle");
		careButtons[0].onClick.Invoke();
		Assert.True(care.IsCaring);
		// Half a second of frames lets the neck turn, so its rotation differs from identity.
		Run(0.5f);
		Assert.NotEqual(Quaternion.identity, horse.horseCareAnimator.neckTransform1.rotation);

		Vector3 apple = Camera.main.WorldToScreenPoint(treat.appleTreat.transform.position);
		Vector3 mouth = Camera.main.WorldToScreenPoint(horse.mouthTransform.position);
		// Pressing on the apple's screen point grabs it; a 100 px move then carries its screen x
		// along, to within one decimal.
		Input.PressTouch(0, apple);
		Frame();
		Input.MoveTouch(0, apple + Vector3.right * 100);
		Frame();
		Assert.Equal(apple.x + 100, Camera.main.WorldToScreenPoint(treat.appleTreat.transform.position).x, 1);
		Assert.False(animator.GetBool(Animator.StringToHash("EatTreat")));
		// Reaching the mouth's screen point sets EatTreat.
		Input.MoveTouch(0, mouth);
		Frame();
		Assert.True(animator.GetBool(Animator.StringToHash("EatTreat")));
		Input.LiftTouch(0);
		Frame();
		// The care ends, the apple hides and horseFed is logged only after OnTreatEat arrives,
		// which the test sends itself.
		horse.gameObject.SendMessage("OnTreatEat");
		Frame();
		Assert.False(care.IsCaring);
		Assert.False(treat.appleTreat.activeSelf);
		Assert.Contains(Analytics.Events, e => e.Name == "horseFed");
	}

	[Fact]
	public void AHorseInPlainIdleTriggersTheLongestWaitingDueExtraIdleAndASelectedOneAllowsNone()
	{
		BuildScene();
		// Horse() gives two intervals of 1 s, the second offset by 0.5 s.
		Animator animator = horses[0].GetComponent<Animator>();
		int type = Animator.StringToHash("ExtraIdleType");
		// After 2 s both are due, but nothing triggers while the horse is outside the Idle state.
		Run(2);
		Assert.False(animator.ConsumeTrigger("PlayExtraIdle"));
		animator.Play("Idle");
		Frame();
		// In Idle, one trigger fires per frame: first type 1, then type 0, then none.
		Assert.True(animator.ConsumeTrigger("PlayExtraIdle"));
		Assert.Equal(1, animator.GetInteger(type));
		Frame();
		Assert.True(animator.ConsumeTrigger("PlayExtraIdle"));
		Assert.Equal(0, animator.GetInteger(type));
		Frame();
		Assert.False(animator.ConsumeTrigger("PlayExtraIdle"));

		Assert.True(animator.GetBool(Animator.StringToHash("AllowExtraIdle")));
		// Focusing the horse clears AllowExtraIdle.
		Tap(Centre());
		Assert.False(animator.GetBool(Animator.StringToHash("AllowExtraIdle")));
	}

	/// <summary>Index, name label, left window/button, right window/button, lock.</summary>
	string Carousel()
	{
		// Booleans print as True or False, so the middle, locked horse reads "1 Grey True True
		// True True True".
		return string.Join(" ", Index(), selection.horseNameText.text, selection.selectLeftWindow.IsOpen, left.interactable, selection.selectRightWindow.IsOpen, right.interactable, selection.lockedIndicator.activeSelf);
	}

	int Index()
	{
		// Gives -1 if the selected horse is not in the array.
		return System.Array.IndexOf(horses, selection.CurrentSelectedHorse);
	}

	void Rename(string name, int button = 0)
	{
		// Opens the popup through the rename button, so it follows the same free-or-video path as
		// a user; button 0 confirms.
		renameButton.onClick.Invoke();
		namePopup.horseNameInputField.text = name;
		namePopup.OnButtonClicked(button);
	}

	/// <summary>A drag by a share of the screen width (positive: the finger moves right).</summary>
	void Swipe(float share)
	{
		// The drag first moves 30 px in the swipe's direction and then a further share of the
		// screen width; for example, 0.3 on a 1000 px wide screen ends 330 px from the centre.
		Vector2 c = Centre();
		Vector2 locked = c + new Vector2(Mathf.Sign(share) * 30, 0);
		Drag(c, locked, locked + new Vector2(share * Screen.width, 0));
		// Two seconds of frames let the carousel settle before the next check.
		Run(2);
	}

	void BuildScene()
	{
		// Holds only the ids these tests read; the German locale points to the same asset, so
		// either locale shows these texts.
		Resources.Register("xml/loca_en", new TextAsset("<loca><text id=\"Default.RACE_0\">Bay</text><text id=\"Default.RACE_1\">Grey</text><text id=\"Default.RACE_2\">Pinto</text><text id=\"Default.RENAME_AD\">Video?</text><text id=\"Default.RENAME_OFF\">Off</text></loca>"));
		Resources.Register("xml/loca_de", Resources.Load("xml/loca_en"));
		new GameObject("Loca").AddComponent<LocaManager>();
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		PlayerCamera sceneCamera = cam.AddComponent<PlayerCamera>();

		// horse_c counts as owned before the store wakes, which is why Pinto shows no lock.
		FakeBilling.Owned.Add("horse_c");
		GameObject store = Inactive("Store");
		// Items are set while the store is inactive, so they are in place when it wakes.
		store.AddComponent<IngameStore>().items = new[] { new IapItem { id = "horse_b", coins = 50 }, new IapItem { id = "horse_c", coins = 50 } };
		store.SetActive(true);
		BuildStoreUi();
		GameObject ads = Inactive("Ads");
		ads.AddComponent<RewardedAds>().mainAudio = new AudioMixerGroup(new AudioMixer());
		ads.SetActive(true);

		GameObject popups = Inactive("Popups");
		PopupManager manager = popups.AddComponent<PopupManager>();
		message = Inactive("Message", popups.transform).AddComponent<MessagePopup>();
		message.popupIdentifier = "MessagePopup";
		// One Text serves the header and both button labels; the tests read only messageText.
		message.headerText = message.buttonOkText = message.buttonCancelText = UI<Text>(message.transform);
		message.messageText = UI<Text>(message.transform);
		message.buttonOk = UI<Button>(message.transform);
		message.buttonCancel = UI<Button>(message.transform);
		// Only OK gets a listener, and the rename flow presses nothing else on the message.
		message.buttonOk.onClick.AddListener(message.OkClicked);
		namePopup = Inactive("Name", popups.transform).AddComponent<HorseNameChangePopup>();
		namePopup.popupIdentifier = "HorseNameChangePopup";
		namePopup.horseNameInputField = UI<InputField>(namePopup.transform);
		popups.SetActive(true);

		// Index 0 has no store id and so is free; horse_b is locked, and horse_c is owned.
		horses = new[] { Horse(0, ""), Horse(1, "horse_b"), Horse(2, "horse_c") };

		// The selection components are wired while this root is inactive, and they wake together
		// when it is activated at the end.
		GameObject root = Inactive("Selection");
		selection = root.AddComponent<HorseSelection>();
		HorseSelectionSwipe swipe = root.AddComponent<HorseSelectionSwipe>();
		care = root.AddComponent<HorseCare>();
		InputListenersBehaviour input = root.AddComponent<InputListenersBehaviour>();
		treat = Child("Treat", root.transform).AddComponent<TreatCare>();
		treat.appleTreat = Child("Apple", treat.transform);
		// The apple gets a collider so a press can hit it.
		treat.appleTreat.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
		treat.particlesParent = Child("Particles", treat.transform);
		treat.appleParticles = new[] { treat.particlesParent.AddComponent<ParticleSystem>() };
		treat.teasingAppleSound = treat.gameObject.AddComponent<AudioSource>();
		treat.appleEatSound = treat.gameObject.AddComponent<AudioSource>();
		treat.treatMinDistanceFromCamera = 2;
		treat.treatEatDepth = 0.05f;
		treat.treatSpawnPosition = new Vector3(0.5f, 0.2f);
		stroke = Child("Stroke", root.transform).AddComponent<StrokeCare>();
		stroke.strokeParticlesParent = Child("Particles", stroke.transform);
		stroke.completionScrollRect = UI<Scrollbar>(stroke.transform);
		stroke.strokeSound = stroke.gameObject.AddComponent<AudioSource>();
		stroke.strokeReactionSound = stroke.gameObject.AddComponent<AudioSource>();
		// 300 px of strokes fill the bar, and the stroke asserts count against this distance.
		stroke.strokeCompleteDistance = 300;

		care.careButtons = Child("CareButtons", root.transform).AddComponent<HorseCareButtons>();
		careButtons = new[] { UI<Button>(care.careButtons.transform), UI<Button>(care.careButtons.transform) };
		care.careButtons.buttons = careButtons;
		care.careButtons.buttonWindows = careButtons.Select(b => b.gameObject.AddComponent<UIWindow>()).ToArray();
		// Button indices match the careItems order: 0 is the treat, 1 the stroke.
		careButtons[0].onClick.AddListener(() => care.OnCareButtonClicked(0));
		careButtons[1].onClick.AddListener(() => care.OnCareButtonClicked(1));
		care.horseSelection = selection;
		care.careItems = new HorseCare.HorseCareItem[] { treat, stroke };

		SelectionScreenLogic logic = Inactive("Logic").AddComponent<SelectionScreenLogic>();
		logic.shopButton = Window("Shop", root.transform);
		logic.coinCounter = Window("Coins", root.transform);
		logic.worldmapWindow = Inactive("Map", root.transform).AddComponent<PopupWindow>();
		logic.decorationShopWindow = Inactive("Deco", root.transform).AddComponent<DecoShop>();
		logic.pManager = manager;
		logic.horseSelection = selection;

		selection.header = Window("Header", root.transform);
		selection.courseButtonsGroup = Window("Courses", root.transform);
		selection.selectLeftWindow = Window("Left", root.transform);
		selection.selectRightWindow = Window("Right", root.transform);
		left = selection.selectLeftWindow.gameObject.AddComponent<Button>();
		left.onClick.AddListener(selection.SelectLeft);
		right = selection.selectRightWindow.gameObject.AddComponent<Button>();
		right.onClick.AddListener(selection.SelectRight);
		selection.lockedIndicator = Child("Locked", root.transform);
		renameButton = UI<Button>(root.transform);
		renameButton.onClick.AddListener(selection.RequestNameChange);
		selection.changeNameButton = renameButton.gameObject;
		selection.userCoursesButton = UI<Button>(root.transform);
		selection.systemCoursesButton = UI<Button>(root.transform);
		selection.mainLogic = logic;
		selection.horseCare = care;
		selection.horseCareTutorialStep = Inactive("CareTutorial", root.transform).AddComponent<TutorialStep>();
		selection.pManager = manager;
		selection.swipeSensor = swipe;
		selection.Horses = horses;
		selection.SceneCamera = sceneCamera;
		selection.horseNameText = UI<Text>(root.transform);
		selection.nameChangeMessageLocaID = "RENAME_AD";
		selection.nameChangeFeatureUnavailable = "RENAME_OFF";
		swipe.horseSelection = selection;
		input.listeners = new InputListener[] { selection, swipe, treat, stroke };
		// A frame passes before selection mode is entered and another after it, so the first input
		// meets a settled screen.
		root.SetActive(true);
		Frame();
		selection.EnterSelectionMode(true);
		Frame();
	}

	void BuildStoreUi()
	{
		// Built inactive like the scene; a single Text backs four labels, and the entry prefab
		// stays inactive.
		GameObject go = Inactive("StoreUI");
		storeUi = go.AddComponent<IngameStoreUI>();
		storeUi.animator = go.AddComponent<Animator>();
		storeUi.window = Child("Window", go.transform);
		storeUi.listParent = storeUi.window.transform;
		storeUi.numNewItemsText = storeUi.coinsText = storeUi.titleText = storeUi.descriptionText = UI<Text>(go.transform);
		storeUi.screenshotImage = UI<Image>(go.transform);
		storeUi.offerTimer = Child("Timer", go.transform);
		IngameStoreEntry entry = Inactive("Entry").AddComponent<IngameStoreEntry>();
		entry.picture = entry.gameObject.AddComponent<Image>();
		entry.button = entry.gameObject.AddComponent<Button>();
		entry.description = UI<Text>(entry.transform);
		entry.timer = Child("Timer", entry.transform);
		entry.bought = Child("Bought", entry.transform);
		storeUi.entryPrefab = entry;
		storeUi.buttonMoney = BuyButton(go.transform, false);
		// The coin button is the one the store test reads and presses.
		storeUi.buttonCoins = BuyButton(go.transform, true);
		go.SetActive(true);
	}

	IngameStoreButton BuyButton(Transform parent, bool coins)
	{
		IngameStoreButton b = Child("Buy", parent).AddComponent<IngameStoreButton>();
		b.button = b.gameObject.AddComponent<Button>();
		b.text = UI<Text>(b.transform);
		b.coinButton = coins;
		// Each buy button hands itself to OnBuyClicked.
		b.button.onClick.AddListener(() => storeUi.OnBuyClicked(b));
		return b;
	}

	static HorseData Horse(int index, string storeID)
	{
		GameObject go = Inactive("Horse" + index);
		// Horses stand 20 units apart on x (0, 20, 40), and the 6 by 4 by 2 box is what taps and
		// strokes hit.
		go.transform.position = new Vector3(index * 20, 0, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(6, 4, 2);
		go.AddComponent<Animator>();
		HorseCareAnimatorController animator = go.AddComponent<HorseCareAnimatorController>();
		animator.additionalIdleIntervals = new[] { new HorseCareAnimatorController.IdleAnimationInterval { interval = 1 }, new HorseCareAnimatorController.IdleAnimationInterval { interval = 1, startOffset = 0.5f } };
		animator.neckTransform0 = Child("Neck0", go.transform).transform;
		animator.neckTransform1 = Child("Neck1", go.transform).transform;
		animator.lookAtWeightAdaptationSpeed = 5;
		HorseData data = go.AddComponent<HorseData>();
		data.horseCareAnimator = animator;
		data.mouthTransform = Child("Mouth", go.transform).transform;
		// The mouth sits away from the body's origin, so the treat is moved to a point other than
		// the tap centre.
		data.mouthTransform.localPosition = new Vector3(2.5f, 1, -1.2f);
		// Three views at fixed distances of 8, 12 and 7 (minimum equal to maximum); the focus test
		// compares these instances by reference.
		data.selectionZoomedInCamOptions = View(go, 8);
		data.selectionZoomedOutCamOptions = View(go, 12);
		data.strokeCareCamOptions = View(go, 7);
		data.raceNameLocaID = "RACE_" + index;
		data.storeID = storeID;
		// horseName is private, so reflection sets it to the object's name, such as Horse0, which
		// the rename test treats as the unchanged name.
		typeof(HorseData).GetField("horseName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, go.name);
		go.SetActive(true);
		return data;
	}

	static CameraOptions View(GameObject horse, float distance)
	{
		CameraOptions options = horse.AddComponent<CameraOptions>();
		options.CamOptions = new CamOptions { Target = horse.transform, MinDistance = distance, MaxDistance = distance, CameraAnimationCurve = new AnimationCurve(), FieldOfViewCurve = new AnimationCurve() };
		return options;
	}

	static UIWindow Window(string name, Transform parent)
	{
		return Inactive(name, parent).AddComponent<UIWindow>();
	}

	static T UI<T>(Transform parent) where T : Component
	{
		// The child is named after the component type, for example Text.
		return Child(typeof(T).Name, parent).AddComponent<T>();
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	Vector2 Centre()
	{
		// The screen point of the current horse's origin, where taps and strokes start.
		return Camera.main.WorldToScreenPoint(selection.CurrentSelectedHorse.transform.position);
	}

	static void Frame()
	{
		// One step of 1/60 s, the same frame length Run uses.
		EngineLoop.Frame(1f / 60f);
	}

	static void Tap(Vector2 position)
	{
		Drag(position);
	}

	/// <summary>
	/// Each point takes its own frame: a press on the first, one move for each further point, then
	/// a lift, so a single point makes a tap over two frames.
	/// </summary>
	static void Drag(params Vector2[] path)
	{
		Input.PressTouch(0, path[0]);
		Frame();
		foreach (Vector2 p in path.Skip(1))
		{
			Input.MoveTouch(0, p);
			Frame();
		}
		Input.LiftTouch(0);
		Frame();
	}
}
