/*
 * Builds the course selection scene of the Paris location by hand, setting BasicSceneLogic's
 * private fields by reflection and registering its prefabs under Resources paths. It then presses
 * sheet, popup and new-course buttons and checks the shown sheets, which prefab the scene
 * instantiated, the stats GameData holds and the course files on disk. SaveCourse writes user
 * courses through CourseData.Save, dating each file a minute after the one before so the list
 * order is fixed. BuildScene ends by calling Shown. Shown must be called again after every mode
 * change, because the fields it fills point at the list instance of that moment.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class CourseSelectionTests : EngineTest
{
	/// <summary>
	/// Resource paths of the first two system courses, which GameData also uses as the keys of
	/// their stats.
	/// </summary>
	const string Tutorial = "Courses/Paris/0_tutorial_Parcours1", Second = "Courses/Paris/1_E_Parcours2";

	/// <summary>
	/// Lets Set and Get reach public and private instance fields by name. With these flags GetField
	/// finds private fields only where the runtime type declares them, not in base classes. It
	/// returns null for an unknown name, so SetValue or GetValue then throws
	/// NullReferenceException.
	/// </summary>
	const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// Filled by BuildScene and refreshed by Shown. They point at the list instance shown last and
	/// go stale once the scene switches mode.
	/// </summary>
	BasicSceneLogic scene;
	MessagePopup message;
	RectTransform content;
	Button newCourseButton;
	CourseInfo[] sheets;

	/// <summary>What the scene shows: the course list, the playable or the editor.</summary>
	string Shows => Get<GameObject>(scene, "currentInstantiated").name;

	[Fact]
	public void SystemCoursesAreListedInOrderWithStatsAndUnlockAfterTwoStarsOnTheOneBefore()
	{
		// Tutorial gets two runs, and the first (30.5 s, two stars, one error) stays the record
		// because the second has more errors. The sheet therefore shows the last run's 41.250 and
		// 3 errors beside the record's 30.500 and 1 error. It lights two stars from the record
		// stars, not the last run's one. Second gets one star, so the third course stays locked.
		GameData.SetCourseUserStats(Tutorial, 30.5f, 2, 1);
		GameData.SetCourseUserStats(Tutorial, 41.25f, 1, 3);
		GameData.SetCourseUserStats(Second, 50f, 1, 4);

		BuildScene(false);

		// Sheets follow the resource order of the courses, numbered from 1, and times are shown
		// with three decimals.
		Assert.Equal(new[] { "0_tutorial_Parcours1", "1_E_Parcours2", "2_A_Parcours3" }, sheets.Select(s => s.name));
		Assert.Equal(new[] { "1", "2", "3" }, sheets.Select(s => s.indexText.text));
		Assert.Equal(new[] { "Tutorial", "E", "A" }, sheets.Select(s => s.courseBadgeImage.sprite.name));
		Assert.Equal(new[] { "20.000", "30.000", "35.000" }, sheets.Select(s => s.completionTimeTargetText.text));
		Assert.Equal(new[] { 2f / 3f, 1f, 1f }, sheets.Select(s => s.difficultyScrollBar.size));
		Assert.Equal(new[] { "41.250", "30.500", "3", "1" }, new[] { sheets[0].completionTimeText.text, sheets[0].recordTimeText.text, sheets[0].errorPointsText.text, sheets[0].recordErrorPointsText.text });
		Assert.Equal(new[] { true, true, false }, sheets[0].stars.Select(s => s.enabled));
		// The third course has no stats, so its time and record texts are hidden.
		Assert.False(sheets[2].completionTimeText.gameObject.activeSelf || sheets[2].recordTimeText.gameObject.activeSelf);
		// The second course opens because Tutorial's record stars are two. The third stays shut
		// behind the second course's single star.
		Assert.Equal(new[] { true, true, false }, sheets.Select(s => s.IsPlayable));
		Assert.Equal(new[] { false, false, true }, sheets.Select(s => s.courseLockedImage.enabled));
		// Besides the lock, the stats object is hidden on the locked sheet, and the new-course
		// button is hidden in system mode.
		Assert.False(sheets[2].disabledOnLockObjects[0].activeSelf || newCourseButton.gameObject.activeSelf);

		// Pressing launch on the locked sheet opens the popup and leaves the list instance in
		// place.
		sheets[2].launchButton.onClick.Invoke();

		Assert.True(message.IsOpen);
		Assert.Equal("This course opens once the course before has two stars.", message.messageText.text);
		Assert.Equal("Courses(Clone)", Shows);
	}

	[Fact]
	public void LaunchingAPlayableCourseLoadsItsObstaclesInPlayMode()
	{
		BuildScene(false);

		// Launching sheet 0 swaps the list for the playable prefab's instance and loads Tutorial's
		// obstacles under the obstacle root in file order. The third of them, the second Vertical,
		// sits at z 35.
		sheets[0].launchButton.onClick.Invoke();

		Assert.Equal("Playable(Clone)", Shows);
		Transform root = BasicSceneLogic.ObstacleRoot.transform;
		Assert.Equal(new[] { "PlayerSpawn", "Vertical", "Vertical" }, root.Cast<Transform>().Select(t => t.GetComponent<SceneEditorObject>().LoadedAsset.name));
		Assert.Equal(new Vector3(0, 0, 35), root.GetChild(2).localPosition);
	}

	[Fact]
	public void TheListCentresTheLastPlayedCourseEvenAfterAUserCourseWasPlayed()
	{
		// Two stars on Tutorial and three on Second unlock the third course, which is launched
		// first. After Restart a user course is saved and launched. After a second Restart the
		// system list is built again and must centre the third sheet, not the user one.
		GameData.SetCourseUserStats(Tutorial, 30f, 2, 0);
		GameData.SetCourseUserStats(Second, 30f, 3, 0);
		BuildScene(false);
		sheets[2].launchButton.onClick.Invoke();
		Restart();
		SaveCourse(Paris("Mine"), 20);
		BuildScene(true);
		sheets[0].launchButton.onClick.Invoke();
		Restart();
		BuildScene(false);

		// No layout group runs here, so Layout places the 300-wide sheets at x 0, 300 and 600, and
		// Run gives the list 0.1 s before the check. With the pivot on the left edge, a sheet's
		// centre is its x plus 150, which is 750 for the third.
		Layout();
		Run(0.1f);

		// The played sheet's centre is at the viewport's.
		Assert.Equal(content.parent.position.x, sheets[2].transform.position.x + 150, 3);
	}

	[Fact]
	public void UserCoursesFolderIsMadeOnFirstVisitCoursesListOldestFirstAndUntimedOnesDoNotLaunch()
	{
		// The first visit in user mode creates the Paris folder under dataPath with nothing saved,
		// and shows an empty list with the new-course button.
		BuildScene(true);
		Assert.True(Directory.Exists(Paris("")));
		Assert.Empty(sheets);
		Assert.True(newCourseButton.gameObject.activeSelf);

		// Zebra is saved before Apple and so gets the older creation time, and the list follows
		// that order, not the names. Apple's target time of -1 counts as no target time.
		SaveCourse(Paris("Zebra"), 25, ("Oxer", new Vector3(0, 0, 20), 0));
		SaveCourse(Paris("Apple"), -1, ("Vertical", new Vector3(0, 0, 15), 0));
		// Switching back to selection mode instantiates a fresh list, so Shown must run before the
		// sheets are read again.
		BasicSceneLogic.SetCourseSelectionMode();
		Shown();

		Assert.Equal(new[] { "Zebra", "Apple" }, sheets.Select(s => s.name));
		Assert.Equal(new[] { "1", "2" }, sheets.Select(s => s.indexText.text));
		// Every user sheet offers delete and edit, carries no badge and reports playable, even
		// Apple without a target time. The missing target is caught only when launch is pressed.
		Assert.All(sheets, s => Assert.True(s.IsPlayable && s.deleteButton.gameObject.activeSelf && s.editButton.gameObject.activeSelf && !s.courseBadgeImage.gameObject.activeSelf));
		Assert.Equal("25.000", sheets[0].completionTimeTargetText.text);

		sheets[1].launchButton.onClick.Invoke();

		Assert.Equal("This course has no target time yet. Set one in the editor.", message.messageText.text);
		// The launch is refused: the popup is open, the list is still shown and no scene object
		// was placed.
		Assert.True(message.IsOpen && Shows == "Courses(Clone)" && BasicSceneLogic.SceneObjectsCount == 0);
	}

	[Fact]
	public void DeleteAsksThenRemovesTheFileAndItsStatsAndRenumbersTheSheets()
	{
		// Both files have target 20 and only the spawn. First is saved earlier, so it becomes
		// sheet 0.
		string first = Paris("First"), second = Paris("Second");
		SaveCourse(first, 20);
		SaveCourse(second, 20);
		BuildScene(true);
		// A user course's stats are keyed by the sheet's FilePath, so the key is read from the
		// sheet rather than built again.
		string key = sheets[0].FilePath;
		GameData.SetCourseUserStats(key, 12f, 3, 0);

		sheets[0].deleteButton.onClick.Invoke();
		Assert.Equal("Do you want to delete this course?", message.messageText.text);
		// Cancel on the confirmation leaves the file in place. Only the second press, followed by
		// OK, deletes it.
		message.buttonCancel.onClick.Invoke();
		Assert.True(File.Exists(first));

		sheets[0].deleteButton.onClick.Invoke();
		message.buttonOk.onClick.Invoke();

		Assert.False(File.Exists(first));
		Assert.True(File.Exists(second));
		// Deleting also clears all six stats, which GameData then reports as -1.
		AssertStats(key, -1, -1, -1, -1, -1, -1);
		// The list was rebuilt after the delete, so the sheets are read again before checking the
		// renumbering.
		Shown();
		Assert.Equal("Second", Assert.Single(sheets).name);
		Assert.Equal("1", sheets[0].indexText.text);
	}

	[Fact]
	public void EditOfAPlayedCourseWarnsThenResetsItsStatsAndOpensTheEditor()
	{
		// Fresh has no stats, so editing it opens the editor without asking. Played gets stats
		// below, so editing it warns first, and Cancel keeps the list.
		SaveCourse(Paris("Fresh"), 20);
		SaveCourse(Paris("Played"), 20, ("Oxer", new Vector3(0, 0, 20), 0));
		BuildScene(true);
		string played = sheets[1].FilePath;
		GameData.SetCourseUserStats(played, 12f, 3, 0);

		sheets[0].editButton.onClick.Invoke();
		Assert.False(message.IsOpen);
		Assert.Equal("Editor(Clone)", Shows);

		BasicSceneLogic.SetCourseSelectionMode();
		Shown();
		sheets[1].editButton.onClick.Invoke();
		Assert.Equal("Changing this course resets its times and stars.", message.messageText.text);
		message.buttonCancel.onClick.Invoke();
		Assert.Equal("Courses(Clone)", Shows);

		sheets[1].editButton.onClick.Invoke();
		// After OK the editor opens on Played. Its file name is kept and both its scene objects,
		// the spawn and the Oxer, are placed, while its time and star stats are back at -1.
		message.buttonOk.onClick.Invoke();

		Assert.Equal("Editor(Clone)", Shows);
		Assert.Equal("Played", GamePlayData.SavedUserFileName);
		Assert.Equal(2, BasicSceneLogic.SceneObjectsCount);
		GameData.GetCourseUserStats(played, out float time, out float record, out int stars, out int recordStars, out _, out _);
		Assert.Equal(new[] { -1f, -1f, -1f, -1f }, new[] { time, record, stars, recordStars });
	}

	[Fact]
	public void NewCourseButtonOpensAnEmptyEditor()
	{
		// A selected course path is set first so that the new-course button can be seen to clear
		// it.
		GamePlayData.SelectedCourseFilePath = Tutorial;
		BuildScene(true);

		newCourseButton.onClick.Invoke();

		Assert.Equal("Editor(Clone)", Shows);
		Assert.True(GamePlayData.IsEditor);
		Assert.Equal(string.Empty, GamePlayData.SelectedCourseFilePath);
		Assert.Null(BasicSceneLogic.CurrentCourseData);
		Assert.Equal(0, BasicSceneLogic.SceneObjectsCount);
	}

	[Fact]
	public void CourseDataReadsBackWhatItWroteAndCopesWithShortAndBrokenFiles()
	{
		string path = Paris("Round");
		// Saved with one obstacle, so Save got 1 as its last argument and LastOrderedObstacleIndex
		// reads back 1. The Oxer's yaw of 45 comes back as Rotation.y.
		CourseData data = SaveCourse(path, 42, ("Oxer", new Vector3(-3.5f, 0.25f, 18), 45));
		// The loads below run with the user-course flag set.
		GamePlayData.IsUserCourse = true;

		Assert.True(data.LoadRawData());
		Assert.Equal(42, data.CompletionTimeTarget);
		Assert.Equal(1, data.LastOrderedObstacleIndex);
		Assert.Equal(new[] { "PlayerSpawn", "Oxer" }, data.CourseAssets.Select(a => a.ObstacleAssetName));
		Assert.Equal(new Vector3(-3.5f, 0.25f, 18), data.CourseAssets[1].Position);
		Assert.Equal(45f, data.CourseAssets[1].Rotation.y, 3);

		// Cutting the last four bytes still loads, with LastOrderedObstacleIndex falling back to
		// -1. Cutting the file down to 20 bytes makes LoadRawData return false.
		byte[] bytes = File.ReadAllBytes(path);
		File.WriteAllBytes(path, bytes.Take(bytes.Length - 4).ToArray());
		Assert.True(data.LoadRawData());
		Assert.Equal(-1, data.LastOrderedObstacleIndex);
		File.WriteAllBytes(path, bytes.Take(20).ToArray());
		Assert.False(data.LoadRawData());

		// TryGetAssetCount takes a system course path with false and a user file path with true.
		// The count includes the spawn, so the one-obstacle file gives 2.
		Assert.True(CourseData.TryGetAssetCount("Courses/Paris/2_A_Parcours3", false, out int count));
		Assert.Equal(4, count);
		Assert.True(CourseData.TryGetAssetCount(path, true, out count));
		Assert.Equal(2, count);
	}

	[Fact]
	public void GameDataKeepsLastAndRecordByItsRulesAndCountsUnlockedCoursesOnce()
	{
		// The record time follows errors first. 60 s with 2 errors replaces 50 s with 3; 70 s with
		// the same 2 errors does not replace 60 s; 40 s with 2 does. 10 s with 5 errors leaves 40
		// s as the record. Record stars keep the highest count seen, and record errors are those
		// of the record run.
		GameData.SetCourseUserStats(Tutorial, 50f, 2, 3);
		GameData.SetCourseUserStats(Tutorial, 60f, 1, 2);
		AssertStats(Tutorial, 60f, 60f, 1, 2, 2, 2);
		GameData.SetCourseUserStats(Tutorial, 70f, 3, 2);
		AssertStats(Tutorial, 70f, 60f, 3, 3, 2, 2);
		GameData.SetCourseUserStats(Tutorial, 40f, 1, 2);
		AssertStats(Tutorial, 40f, 40f, 1, 3, 2, 2);
		GameData.SetCourseUserStats(Tutorial, 10f, 1, 5);
		AssertStats(Tutorial, 10f, 40f, 1, 3, 2, 5);
		// Four runs of Tutorial still count as one unlocked course.
		Assert.Equal(1, GameData.GetTotalUnlockedCourses());

		// A run with no stars leaves the count unchanged.
		GameData.SetCourseUserStats(Second, 35f, 0, 1);
		Assert.Equal(1, GameData.GetTotalUnlockedCourses());
		GameData.SetCourseUserStats(Second, 30f, 1, 1);
		GameData.SetCourseUserStats("user", 30f, 3, 0, true);
		Assert.Equal(2, GameData.GetTotalUnlockedCourses());
	}

	/// <summary>
	/// The expected values follow the out order of GetCourseUserStats: last time, record time,
	/// stars, record stars, record errors, last errors.
	/// </summary>
	private static void AssertStats(string course, float time, float record, int stars, int recordStars, int recordErrors, int errors)
	{
		GameData.GetCourseUserStats(course, out float t, out float r, out int s, out int rs, out int re, out int e);
		Assert.Equal((time, record, stars, recordStars, recordErrors, errors), (t, r, s, rs, re, e));
	}

	/// <summary>Saves as the editor does: each asset in its wrapper, the spawn first.</summary>
	private static int savedCourses;

	/// <summary>
	/// Obstacles registers the prefabs, and a PlayerSpawn at the origin is put ahead of the given
	/// obstacles. Each asset is wrapped in a SceneEditorObject with an OverlapSensor and loaded
	/// from Obstacles/. Save then gets the target time and the obstacle count, which reads back as
	/// the last ordered obstacle index. IsEditor is on only while the course is built and saved.
	/// </summary>
	private static CourseData SaveCourse(string path, int targetTime, params (string asset, Vector3 position, float yaw)[] obstacles)
	{
		Obstacles();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		GamePlayData.IsEditor = true;
		GameObject root = new GameObject("Root");
		foreach (var o in obstacles.Prepend(("PlayerSpawn", Vector3.zero, 0)))
		{
			SceneEditorObject placed = Add<SceneEditorObject>("SceneObject", root.transform);
			placed.overlapSensor = Add<OverlapSensor>("Overlap", placed.transform);
			placed.transform.localPosition = o.position;
			placed.transform.localRotation = Quaternion.Euler(0, o.yaw, 0);
			placed.MyAsset = Resources.Load<EditorObjectAsset>("Obstacles/" + o.asset);
			placed.LoadAsset();
		}
		CourseData course = new CourseData(path);
		Assert.Equal(CourseData.SaveResult.SUCCESS, course.Save(root, targetTime, obstacles.Length));
		// Files saved within one clock tick share a creation time; the list orders by it.
		File.SetCreationTime(path, System.DateTime.Now.AddMinutes(savedCourses++ - 100));
		Object.DestroyImmediate(root);
		GamePlayData.IsEditor = false;
		return course;
	}

	private string Paris(string course)
	{
		// Paris("") names the location folder itself, which is how the first-visit check finds the
		// folder.
		return Path.Combine(dataPath, "Paris", course);
	}

	private void BuildScene(bool userCourses)
	{
		// These flags choose which list the scene builds: Paris, system or user courses, in
		// selection mode.
		GamePlayData.SelectedLocationName = "Paris";
		GamePlayData.IsUserCourse = userCourses;
		GamePlayData.IsCourseSelection = true;
		new GameObject("LocaManager").AddComponent<LocaManager>();

		GameObject popups = Inactive("Popups");
		// The popup's texts are private fields set by name. OK and Cancel are bound to its
		// handlers so they can be pressed through onClick.
		message = Inactive("MessagePopup", popups.transform).AddComponent<MessagePopup>();
		message.popupIdentifier = "MessagePopup";
		foreach (string text in new[] { "headerText", "messageText", "buttonOkText", "buttonCancelText" })
		{
			Set(message, text, Add<Text>(text, message.transform));
		}
		message.buttonOk = Click("Ok", message.transform, message.OkClicked);
		message.buttonCancel = Click("Cancel", message.transform, message.CancelClicked);
		PopupManager popupManager = popups.AddComponent<PopupManager>();
		popups.SetActive(true);

		GameObject cameraObject = new GameObject("Camera");
		cameraObject.AddComponent<Camera>();
		// The list's mainCamera is this PlayerCamera, with its raycast check turned off.
		PlayerCamera playerCamera = cameraObject.AddComponent<PlayerCamera>();
		playerCamera.CamRaycastCheck = false;
		CameraAnimation orbit = Add<CameraAnimation>("Orbit", null);
		orbit.end0 = orbit.end1 = new GameObject("End").transform;
		orbit.cameraTarget = Add<CameraOptions>("OrbitTarget", null);
		// Both curves are flat, keeping the camera curve at 1 and the field of view at 60 for the
		// whole animation.
		orbit.cameraTarget.CamOptions = new CamOptions { Target = orbit.cameraTarget.transform, CameraAnimationCurve = AnimationCurve.Linear(0, 1, 1, 1), FieldOfViewCurve = AnimationCurve.Linear(0, 60, 1, 60) };

		GameObject sceneObject = Inactive("Scene");
		scene = sceneObject.AddComponent<BasicSceneLogic>();
		// Private scene fields are set by name, and a misspelt name throws rather than being
		// skipped.
		Set(scene, "obstacleRoot", new GameObject("ObstacleRoot"));
		Set(scene, "courseSelectionCameraAnimation", orbit);
		Set(scene, "publicCheeringAnimator", Add<Animator>("Public", null));
		Set(scene, "coinCounter", Add<UIWindow>("Coins", null));
		foreach (string field in new[] { "extraUI", "extraUIEditor", "tutorialManager" })
		{
			Set(scene, field, new GameObject(field));
		}
		foreach (string sound in new[] { "courseSelectionMusic", "atmoSound", "editorAtmoSound", "cheerSound1", "cheerSound2" })
		{
			Set(scene, sound, Add<AudioSource>(sound, null));
		}
		// Playable and editor are empty prefabs. Only their instance names, Playable(Clone) and
		// Editor(Clone), are checked through Shows.
		scene.playable = Prefab(Inactive("Playable"));
		scene.editor = Prefab(Inactive("Editor"));
		scene.courses = CoursesPrefab(playerCamera, popupManager);
		scene.SceneObjectTemplate = Template();
		scene.assetDataMap = new AssetsDictionary { assetsNames = Obstacles() };
		Resources.Register("Test/EditorAssets", scene.assetDataMap);
		// The scene object is switched on only after every field is set, and Shown then reads the
		// list it created.
		sceneObject.SetActive(true);
		Shown();
	}

	/// <summary>The list the scene shows now.</summary>
	private void Shown()
	{
		// Call this only while the list is shown, since it takes CourseSelectionLogic from the
		// current instance.
		CourseSelectionLogic logic = Get<GameObject>(scene, "currentInstantiated").GetComponent<CourseSelectionLogic>();
		content = (RectTransform)logic.coursesRoot;
		newCourseButton = logic.newCourseButton.GetComponent<Button>();
		// A snapshot: after sheets are added, removed or rebuilt, Shown has to run again.
		sheets = content.GetComponentsInChildren<CourseInfo>();
	}

	private GameObject CoursesPrefab(PlayerCamera playerCamera, PopupManager popupManager)
	{
		// The list prefab is a ScrollRect with a 600 x 400 viewport. Its HorizontalLayoutGroup is
		// at once the list content, coursesRoot and the content rect.
		GameObject root = Inactive("Courses");
		CourseSelectionLogic logic = root.AddComponent<CourseSelectionLogic>();
		logic.mainCamera = playerCamera;
		logic.popupManager = popupManager;
		logic.editorTutorialStep = Inactive("EditorTutorial", root.transform).AddComponent<TutorialStep>();
		logic.locationText = Add<Text>("Location", root.transform);
		logic.locationSprites = new CourseSelectionLogic.LocationSprite[0];
		ScrollRect list = Add<ScrollRect>("List", root.transform);
		list.viewport.sizeDelta = new Vector2(600, 400);
		logic.coursesList = list;
		logic.courseListLayoutGroup = Add<HorizontalLayoutGroup>("Content", list.transform);
		logic.coursesRoot = logic.courseListContentRect = list.content = (RectTransform)logic.courseListLayoutGroup.transform;
		// The new-course button sits among the sheets but has no CourseInfo, so it never appears
		// in sheets.
		logic.newCourseButton = Click("NewCourse", logic.coursesRoot, logic.LoadEditor).gameObject;
		logic.fileDeleteConfirmationLocaId = "COURSE_DELETE_CONFIRM";
		logic.fileDeleteErrorLocaId = "COURSE_DELETE_ERROR";

		// The sheet template is 300 x 400 with its pivot on the left edge, which Layout and the
		// centring check rely on.
		CourseInfo sheet = Inactive("Sheet").AddComponent<CourseInfo>();
		Transform t = sheet.gameObject.AddComponent<Image>().transform;
		((RectTransform)t).sizeDelta = new Vector2(300, 400);
		((RectTransform)t).pivot = new Vector2(0, 0.5f);
		foreach (string text in new[] { "recordTimeText", "completionTimeText", "completionTimeTargetText", "errorPointsText", "recordErrorPointsText", "indexText" })
		{
			Set(sheet, text, Add<Text>(text, t));
		}
		sheet.launchButton = Click("Launch", t, sheet.OnLaunch);
		sheet.deleteButton = Click("Delete", t, sheet.OnDelete);
		sheet.editButton = Click("Edit", t, sheet.OnEdit);
		// Three star images, read in order to see how many are lit.
		sheet.stars = new[] { 1, 2, 3 }.Select(star => Add<Image>("Star" + star, t)).ToArray();
		sheet.courseLockedImage = Add<Image>("Lock", t);
		sheet.courseBadgeImage = Add<Image>("Badge", t);
		foreach (string badge in new[] { "A", "E", "Tutorial" })
		{
			// Each badge sprite is named for its badge, so a sheet's badge can be read from
			// sprite.name.
			Set(sheet, "courseBadge" + badge, new Sprite { name = badge });
		}
		sheet.difficultyScrollBar = Add<Scrollbar>("Difficulty", t);
		// The only object that hides on a locked sheet.
		sheet.disabledOnLockObjects = new[] { Add<Image>("Stats", t).gameObject };
		sheet.firstCourseTutorial = Inactive("FirstCourseTutorial", t).AddComponent<TutorialStep>();
		sheet.missingTargetTimeInfoLocaId = "COURSE_TARGET_TIME_MISSING";
		sheet.warningEditPlayedCourseLocaId = "COURSE_EDIT_WARNING";
		sheet.lockedCourseLocaId = "COURSE_LOCKED";
		logic.courseSheetPrefab = Prefab(sheet.gameObject).GetComponent<CourseInfo>();
		// Registered as Test/Courses, so the shown list instance is named Courses(Clone).
		return Prefab(root);
	}

	/// <summary>The editor's wrapper of a placed asset: selection marker and goal.</summary>
	private static SceneEditorObject Template()
	{
		SceneEditorObject template = Inactive("SceneObject").AddComponent<SceneEditorObject>();
		template.goalObject = Inactive("Goal", template.transform);
		SelectionMarker marker = Add<SelectionMarker>("Marker", template.transform);
		marker.SelectedMarkerSpriteRenderer = marker.gameObject.AddComponent<SpriteRenderer>();
		// Each marker fader is a private SelectionMarker field set by its own name, and each gets
		// a MeshRenderer to fade.
		foreach (string fader in new[] { "SelectedMarkerFader", "MovementMarker", "RotationMarker", "orderNumberMarker", "directionMarker" })
		{
			RendererFader f = Add<RendererFader>(fader, marker.transform);
			f.myRenderer = f.gameObject.AddComponent<MeshRenderer>();
			Set(marker, fader, f);
		}
		template.MarkerManager = marker;
		return Prefab(template.gameObject).GetComponent<SceneEditorObject>();
	}

	/// <summary>The obstacle prefabs the host registers, and their entries in the assets dictionary.</summary>
	private static AssetsDictionary.AssetPath[] Obstacles()
	{
		// Each call builds new prefab objects and registers them again under Obstacles/ plus the
		// name. The spawn gets a PlayerSpawn with its marker, and the others an Obstacle with its
		// arrow.
		return new[] { "PlayerSpawn", "Vertical", "Oxer" }.Select(name =>
		{
			GameObject go = Inactive(name);
			GameObject part = Inactive("Marker", go.transform);
			if (name == "PlayerSpawn")
			{
				go.AddComponent<PlayerSpawn>().marker = part;
			}
			else
			{
				go.AddComponent<Obstacle>().arrow = part;
			}
			Prefab(go, "Obstacles/");
			return new AssetsDictionary.AssetPath(name, "Obstacles/" + name);
		}).ToArray();
	}

	/// <summary>Lays the shown sheets out side by side, as the list's layout group does in the engine.</summary>
	private void Layout()
	{
		Shown();
		content.pivot = new Vector2(0, 0.5f);
		// The content is 300 wide per sheet, so three sheets give 900, and sheet i goes to x
		// 300·i.
		content.sizeDelta = new Vector2(300 * sheets.Length, 400);
		for (int i = 0; i < sheets.Length; i++)
		{
			sheets[i].transform.localPosition = new Vector3(300 * i, 0, 0);
		}
	}

	/// <summary>
	/// By default prefabs go under Test/ plus the object's name, which is also what their instances
	/// are named after.
	/// </summary>
	private static GameObject Prefab(GameObject go, string folder = "Test/")
	{
		Resources.Register(folder + go.name, go);
		go.SetActive(true);
		return go;
	}

	private static T Add<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	private static Button Click(string name, Transform parent, UnityAction onClick)
	{
		// The button sits on an object that also carries an Image.
		Button button = Add<Image>(name, parent).gameObject.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	private static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, AnyField).SetValue(target, value);
	}

	private static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, AnyField).GetValue(target);
	}
}
