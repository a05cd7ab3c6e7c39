/*
 * These tests run a touch-driven course editor end to end, with every scene object built in code.
 * Build sets the static GamePlayData selection, registers prefabs and an item list under resource
 * paths, fills BasicSceneLogic's private fields by reflection, then activates it and runs 0.1
 * seconds so the editor is spawned. The gesture helpers turn world points into screen points
 * through the main camera and feed touch press, move and lift events, advancing one 60 Hz frame
 * per event. Assertions read the obstacle root's children in sibling order, SceneObjectsTools
 * state, button interactability, status icons and course files written under dataPath/Paris.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EditorTests : EngineTest
{
	/// <summary>
	/// Screen points inside the two list entries. Build puts each entry's 200 by 150 image at x 150
	/// and these y values, so pressing here grabs the spawn or the fence entry.
	/// </summary>
	static readonly Vector2 SpawnItem = new Vector2(150, 900), FenceItem = new Vector2(150, 700);
	/// <summary>
	/// Assigned by Build and used by the play test to press the scene's return button.
	/// </summary>
	BasicSceneLogic scene;

	/// <summary>
	/// Looked up on every access, so it follows the editor as it is respawned or torn down, and
	/// reads as null once the editor is gone.
	/// </summary>
	static EditorMain Main { get { return Object.FindObjectOfType<EditorMain>(); } }
	static SceneObjectsTools Tools { get { return Main.editorTool; } }
	/// <summary>
	/// Placed objects are children of this root, and their sibling order is what the tests read as
	/// the run order.
	/// </summary>
	static Transform Root { get { return BasicSceneLogic.ObstacleRoot.transform; } }

	[Fact]
	public void DraggingAnItemOutOfTheListPlacesItUnderTheFingerAndTheSpawnOnceAndFirst()
	{
		Build();
		// The finger is not lifted, so the new item stays held and can be moved before it is
		// dropped.
		Drag(0, FenceItem, At(new Vector3(2, 0, 3)), 6, false);
		Near(new Vector3(2, 0, 3), Root.GetChild(0).position);
		Move(0, At(new Vector3(-3, 0, 5)));
		Near(new Vector3(-3, 0, 5), Root.GetChild(0).position);
		// Dropping the held item back over the list discards it: the root stays empty and no undo
		// step is recorded.
		Move(0, FenceItem);
		Lift(0);
		Assert.Equal(0, Root.childCount);
		Assert.False(Main.UndoButton.interactable);

		Place(FenceItem, new Vector3(0, 0, 4));
		// Grabbed off its centre, the fence keeps its offset to the finger; a new item does not.
		Drag(0, At(new Vector3(0.8f, 0, 4)), At(new Vector3(2.8f, 0, 3)));
		// Grabbed 0.8 right of centre and moved by (2, 0, -1), the fence centre lands at (2, 0, 3)
		// rather than under the finger.
		Near(new Vector3(2, 0, 3), Root.GetChild(0).position);
		// The spawn is placed after the fence but becomes child 0 and the last ordered index, 0.
		Place(SpawnItem, new Vector3(0, 0, -8));
		Assert.True(Main.UndoButton.interactable);
		Assert.NotNull(Root.GetChild(0).GetComponentInChildren<PlayerSpawn>());
		Near(new Vector3(0, 0, -8), Root.GetChild(0).position);
		Assert.Equal(0, Tools.LastOrderedObstacleIndex);
		Place(SpawnItem, new Vector3(5, 0, -8));
		// Dropping a second spawn still leaves two children, so the scene holds a single spawn.
		Assert.Equal(2, Root.childCount);
		Click(Main.UndoButton);
		Frame();
		// After undoing that drop, placing the spawn again puts it at the new point, still as
		// child 0.
		Place(SpawnItem, new Vector3(5, 0, -8));
		Near(new Vector3(5, 0, -8), Root.GetChild(0).position);
	}

	[Fact]
	public void TappingSelectsTheMoveAndRotateToolsMakeOneUndoStepPerDragAndDeleteAllAsksFirst()
	{
		Build();
		Place(FenceItem, Vector3.zero);
		EditorObjectSelectedMenu menu = Tools.toolsUI;
		// Placing an item leaves the menu open, so it is closed here to show that the tap alone
		// reopens it.
		menu.OnDeselectClicked();
		Assert.False(menu.IsOpen);
		// Tap is a press and lift at one screen point with no move steps.
		Tap(Vector3.zero);
		SceneEditorObject fence = Tools.CurrentSelected;
		Assert.True(menu.IsOpen);
		Assert.True(fence.MarkerManager.MovementMarker.gameObject.activeSelf);
		Drag(0, At(Vector3.zero), At(new Vector3(4, 0, 2)));
		Near(new Vector3(4, 0, 2), fence.transform.position);

		menu.OnRotateClicked();
		Turn(fence.transform.position);
		// The finger sweeps from atan(10 / 30) to 100 degrees around the fence on the screen.
		Assert.Equal(260 + Mathf.Atan2(10, 30) * Mathf.Rad2Deg, fence.transform.eulerAngles.y, 1);
		// The first undo removes the whole rotation drag and the second the whole move drag, so
		// each drag is one step.
		Click(Main.UndoButton);
		Assert.Equal(0, fence.transform.eulerAngles.y, 3);
		Click(Main.UndoButton);
		Near(Vector3.zero, fence.transform.position);

		menu.OnDeleteClicked();
		Assert.Equal(0, Root.childCount);
		Click(Main.UndoButton);
		// Delete all only opens a confirmation; the fence stays until OK is pressed.
		Main.OnDeleteAllClicked();
		Assert.Equal(1, Root.childCount);
		Click(Popup().buttonOk);
		Assert.Equal(0, Root.childCount);
	}

	[Fact]
	public void UndoAndRedoReplayEveryStepExactlyAndANewStepDropsTheRedoBranch()
	{
		Build();
		// Each snapshot holds the ordered index and every object's asset name and pose, taken
		// after every user step.
		List<string> states = new List<string> { State() };
		Place(SpawnItem, new Vector3(0, 0, -10));
		states.Add(State());
		Place(FenceItem, new Vector3(0, 0, -4));
		states.Add(State());
		Drag(0, At(new Vector3(0, 0, -4)), At(new Vector3(3, 0, -2)));
		states.Add(State());
		Place(FenceItem, new Vector3(-4, 0, 2));
		states.Add(State());
		Place(FenceItem, new Vector3(4, 0, 6));
		states.Add(State());
		Tools.toolsUI.OnRotateClicked();
		Turn(new Vector3(4, 0, 6));
		states.Add(State());
		Tools.toolsUI.OnDeleteClicked();
		states.Add(State());
		Click(Main.orderButton);
		// Half a second lets the camera reach the top view before the taps are turned into screen
		// points.
		Run(0.5f);
		// Taps at height 1 hit the placed objects' boxes, which span y 0 to 2. The third tap
		// repeats the first fence and is recorded as its own step.
		foreach (Vector3 tapped in new[] { new Vector3(-4, 1, 2), new Vector3(3, 1, -2), new Vector3(-4, 1, 2) })
		{
			Tap(tapped);
			states.Add(State());
		}
		Main.OnDeleteAllClicked();
		Click(Popup().buttonOk);
		states.Add(State());

		// Undo starts from the second-to-last snapshot, and each undo must restore the previous
		// snapshot exactly.
		for (int i = states.Count - 2; i >= 0; i--)
		{
			Click(Main.UndoButton);
			Assert.Equal(states[i], State());
		}
		Assert.False(Main.UndoButton.interactable);
		// Redo must then replay every step forward until nothing is left to redo.
		for (int i = 1; i < states.Count; i++)
		{
			Click(Main.RedoButton);
			Assert.Equal(states[i], State());
		}
		Assert.False(Main.RedoButton.interactable);
		// After one undo, a new placement drops the redo step that undo had left.
		Click(Main.UndoButton);
		Place(FenceItem, new Vector3(0, 0, 8));
		Assert.False(Main.RedoButton.interactable);
	}

	[Fact]
	public void OrderModeShowsTheTopViewAndTapsBuildTheRunOrderWithItsLineAndNumbers()
	{
		Build();
		Place(SpawnItem, new Vector3(0, 0, -12));
		Place(FenceItem, new Vector3(0, 0, -6));
		Place(FenceItem, new Vector3(0, 0, 6));
		Click(Main.orderButton);
		Run(0.5f);
		// The ordering view's pivot has a 90 degree pitch, so the camera looks straight down.
		Near(Vector3.down, Camera.main.transform.forward);
		// Ordering moves the tapped fence to child 1, so its sibling index matches its number "1".
		// The line gets a second point at that fence.
		Tap(new Vector3(0, 1, 6));
		Assert.Equal("1", Marker(1).orderNumberMarkerText.text);
		LineRenderer line = Tools.obstacleOrderLine;
		Assert.Equal(2, line.positionCount);
		Near(new Vector3(0, 0, 6), line.GetPosition(1));
		// The second ordered fence adds a third line point and becomes child 2 with number "2".
		Tap(new Vector3(0, 1, -6));
		Assert.Equal(3, line.positionCount);
		Click(Main.UndoButton);
		Assert.Equal(2, line.positionCount);
		Click(Main.RedoButton);
		Assert.Equal("2", Marker(2).orderNumberMarkerText.text);
		// The marker colour eases to the order colour; its alpha, the default's 0 here, is left to the fader.
		Run(0.5f);
		Assert.Equal(0f, Marker(2).SelectedMarkerSpriteRenderer.color.a);

		// Leaving order mode hides the order line and reopens the item list window once the 1.5
		// second transition has run.
		Main.OnExitFromObstacleOrderModeClicked();
		Run(1.5f);
		Assert.False(line.gameObject.activeSelf);
		Assert.True(Main.editorObjectsList.animationWindowComponent.IsOpen);
	}

	[Fact]
	public void TheSpawnStaysFirstAndOrderedWhileRemovedObstaclesLeaveTheOrder()
	{
		Build();
		Place(FenceItem, new Vector3(-5, 0, 0));
		Place(FenceItem, new Vector3(5, 0, 0));
		// The spawn is placed last but is moved to child 0.
		Place(SpawnItem, new Vector3(0, 0, -10));
		Assert.NotNull(Root.GetChild(0).GetComponentInChildren<PlayerSpawn>());
		Click(Main.orderButton);
		Run(0.5f);
		// Tapping the spawn leaves the ordered index at 0, since the spawn is already first.
		Tap(new Vector3(0, 1, -10));
		Assert.Equal(0, Tools.LastOrderedObstacleIndex);
		Tap(new Vector3(5, 1, 0));
		Tap(new Vector3(-5, 1, 0));
		Assert.Equal(2, Tools.LastOrderedObstacleIndex);
		// Tapping the obstacle ordered second again removes it from the order: the index falls
		// from 2 to 1 and the fence at x -5 moves up to child 1.
		Tap(new Vector3(5, 1, 0));
		Assert.Equal(1, Tools.LastOrderedObstacleIndex);
		Near(new Vector3(-5, 0, 0), Root.GetChild(1).position);

		Main.OnExitFromObstacleOrderModeClicked();
		Run(0.5f);
		Tap(new Vector3(-5, 1, 0));
		// Deleting the one ordered obstacle lowers the index to 0; the undo below restores both
		// the index and the fence's sibling place.
		Tools.toolsUI.OnDeleteClicked();
		Assert.Equal(0, Tools.LastOrderedObstacleIndex);
		Click(Main.UndoButton);
		Assert.Equal(1, Tools.LastOrderedObstacleIndex);
		Near(new Vector3(-5, 0, 0), Root.GetChild(1).position);
	}

	[Fact]
	public void SaveNeedsASpawnPlayAndOrderAlsoAnObstacleAndTheIconsFollowTheScene()
	{
		Build();
		Assert.False(Main.saveButton.interactable);
		// A spawn alone allows saving, while play and order also need an obstacle.
		Place(SpawnItem, new Vector3(0, 0, -8));
		Assert.True(Main.saveButton.interactable);
		Assert.False(Main.playButton.interactable || Main.orderButton.interactable);
		Place(FenceItem, Vector3.zero);
		Assert.True(Main.playButton.interactable && Main.orderButton.interactable);
		// Valid compares the icon's sprite with the editor's valid sprite.
		Assert.False(Valid(Main.isSavedStateImage));
		Click(Main.saveButton);
		Save("Icons");
		Assert.True(Valid(Main.isSavedStateImage));
		Assert.False(Valid(Main.isOrderedStateImage));
		Click(Main.orderButton);
		Run(0.5f);
		// Ordering an obstacle changes the course, so the ordered icon turns valid and the saved
		// icon turns invalid.
		Tap(new Vector3(0, 1, 0));
		Assert.True(Valid(Main.isOrderedStateImage));
		Assert.False(Valid(Main.isSavedStateImage));
		// Undo back to the saved state marks the course as saved again.
		Click(Main.UndoButton);
		Assert.True(Valid(Main.isSavedStateImage));
	}

	[Fact]
	public void SaveAsksForANameAndWritesTheCourseIntoTheLocationFolder()
	{
		Build();
		Place(SpawnItem, new Vector3(0, 0, -8));
		Place(FenceItem, new Vector3(2, 0, 0));
		Click(Main.saveButton);
		// The save button opens this name prompt.
		SaveNamePrompt prompt = Object.FindObjectOfType<SaveNamePrompt>();
		Assert.False(prompt.saveButton.interactable);
		// The text is set and then cleared so the change listener runs on an empty name, which
		// must leave saving disabled.
		prompt.saveNameInputField.text = "MyRun";
		prompt.saveNameInputField.text = "";
		Assert.False(prompt.saveButton.interactable);
		Save("MyRun");
		Assert.False(prompt.IsOpen);
		CourseData course = Load("MyRun");
		// The spawn is written first, under the name of its prefab, which Prefab takes from the
		// last part of its path.
		Assert.Equal("PlayerSpawn", course.CourseAssets[0].ObstacleAssetName);
		Near(new Vector3(2, 0, 0), course.CourseAssets[1].Position);
		Click(Main.saveButton);
		// Saving again under the same name offers an overwrite instead of writing at once.
		Click(prompt.saveButton);
		Assert.Equal("Overwrite", Popup().buttonOkText.text);
	}

	[Fact]
	public void SaveIsRefusedWithTheMatchingMessageWithoutASpawnOrWithOverlaps()
	{
		Build();
		Place(FenceItem, Vector3.zero);
		// The save button is not interactable without a spawn, and Click would fail on it, so the
		// handler is called directly.
		Main.OnSaveClicked();
		Save("NoSpawn");
		Assert.Equal("The course NoSpawn could not be saved: The course has no start point.", Popup().messageText.text);
		Click(Popup().buttonOk);
		Place(SpawnItem, new Vector3(0, 0, -8));
		// The fence overlap areas are 4 wide, so fences 1 apart overlap. The 0.1 seconds let the
		// trigger contacts register, after which the sensor's red renderer shows.
		Place(FenceItem, new Vector3(1, 0, 0));
		Run(0.1f);
		Assert.True(Root.GetChild(1).GetComponent<SceneEditorObject>().overlapSensor.myRenderer.enabled);
		Save("Overlaps");
		Assert.Equal("The course Overlaps could not be saved: Some obstacles overlap.", Popup().messageText.text);
		// A refused save writes no file.
		Assert.False(File.Exists(Path.Combine(dataPath, "Paris", "Overlaps")));
	}

	[Fact]
	public void PlaySavesFirstRidesWithoutCountdownThenTakesATargetTimeOfAtLeastTheRide()
	{
		Build();
		Place(SpawnItem, new Vector3(0, 0, -12));
		Place(FenceItem, new Vector3(0, 0, -4));
		Click(Main.playButton);
		// Play saves first, so the name prompt is answered here.
		Save("Ride");
		// The 1.2 seconds are shorter than the 3 second countdown, so an enabled player shows the
		// ride started without it.
		Run(1.2f);
		MainLogic logic = Object.FindObjectOfType<MainLogic>();
		Assert.True(logic.Player.enabled);
		logic.GameController.ExternalMove();
		TargetTimeWindow window = (TargetTimeWindow)logic.targetTimeWindow;
		// The loop waits at most 100 steps of 0.1 seconds for the target time window.
		for (int i = 0; i < 100 && !window.IsOpen; i++)
		{
			Run(0.1f);
		}
		MessagePopup overtime;
		logic.courseManager.popupManager.GetPopupWindow(out overtime);
		Assert.False(overtime.IsOpen);
		// The minimum is the ride time rounded up: a ride of 4.2 seconds gives 5.
		int ridden = Mathf.CeilToInt(logic.stopWatch.ElapsedTime);
		Assert.Equal("Set a time limit of at least " + ridden + " seconds.", window.timeLimitMessageText.text);
		InputField field = window.GetComponentInChildren<InputField>();
		// One second below the ride time keeps confirm disabled.
		field.text = (ridden - 1).ToString();
		Assert.False(window.confirmButton.interactable);
		field.text = ridden.ToString();
		Click(window.confirmButton);
		Assert.Equal(ridden, Load("Ride").CompletionTimeTarget);

		// An item list without a start point entry still opens the editor on a course with one.
		Prefab("ItemsLists/Paris", go => Item<UiEditorObject>(go.transform, Resources.Load<GameObject>("Assets/Fence"), FenceItem.y));
		List<string> exceptions = new List<string>();
		// Exceptions logged while the editor reopens are collected so the test can require none.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
		scene.OnReturnButtonClicked();
		Frame();
		// The reopened course already has a target time, so the timed icon shows valid.
		Assert.True(Valid(Main.isTimedStateImage));
		Assert.Empty(exceptions);
		Click(Main.saveButton);
		Assert.Equal("Save", Popup().buttonOkText.text);
		Click(Popup().buttonOk);
		Click(Popup().buttonOk);
		// After saving through both confirmations the file's target time reads -1.
		Assert.Equal(-1, Load("Ride").CompletionTimeTarget);
		// Returning with objects in the scene asks first; OK removes the editor and its placed
		// objects.
		scene.OnReturnButtonClicked();
		Assert.Equal(2, Root.childCount);
		Click(Popup().buttonOk);
		Assert.True(Main == null);
		Assert.Equal(0, Root.childCount);
	}

	[Fact]
	public void TheCameraPansWithInertiaWithinItsExtentZoomsWithTwoFingersAndTurnsInSteps()
	{
		Build();
		Transform pivot = Main.CamHandler.cameraOptionsParent.transform;
		// Dragging down by 100 pixels with the finger held moves the pivot to positive z.
		Drag(0, new Vector2(1000, 500), new Vector2(1000, 400), 5, false);
		float held = pivot.position.z;
		Assert.True(held > 0);
		Lift(0);
		Run(0.5f);
		// With friction 3 the pan keeps going after the finger lifts.
		Assert.True(pivot.position.z > held);
		Drag(0, new Vector2(1000, 800), new Vector2(1000, 0), 8);
		Run(1f);
		// A long fast drag stops at z 20, the movement extent.
		Assert.Equal(20, pivot.position.z, 3);

		// Finger 0 holds still while finger 1 moves away, widening the gap from 100 to 400 pixels;
		// the zoom settles at the minimum distance of 5.
		Input.PressTouch(0, new Vector2(800, 500));
		Drag(1, new Vector2(900, 500), new Vector2(1200, 500), 10);
		Lift(0);
		Run(0.5f);
		Assert.Equal(5, Main.CamHandler.playerCamera.CurrentTargetDistance, 2);
		Main.CamHandler.Rotate(false);
		// One turn step from the starting yaw of 0 gives 315.
		Assert.Equal(315, pivot.eulerAngles.y, 3);
	}

	void Build()
	{
		// The editor opens on a new course in the Paris location: the empty path means no course
		// file is loaded.
		GamePlayData.SelectedLocationName = "Paris";
		GamePlayData.IsEditor = true;
		GamePlayData.SelectedCourseFilePath = "";
		// Course selection makes the location's user folder.
		Directory.CreateDirectory(Path.Combine(dataPath, "Paris"));
		// Layer 9, used by the overlap sensors, collides only with itself, so sensors react only
		// to one another.
		for (int i = 0; i < 32; i++)
		{
			Physics.IgnoreLayerCollision(9, i, i != 9);
		}
		new GameObject("Loca").AddComponent<LocaManager>();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		GameObject ground = new GameObject("Ground");
		ground.layer = 31;
		// The ground is a 200 by 200 box whose top face lies at y 0, where items are placed.
		Box(ground, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));

		GameObject fence = Prefab("Assets/Fence", go =>
		{
			Obstacle o = go.AddComponent<Obstacle>();
			o.arrow = Child("Arrow", go.transform);
			// The fence's overlap area starts disabled, like the spawn's below.
			o.editorOverlapArea = Box(go, new Vector3(0, 1, 0), new Vector3(4, 2, 1));
			o.editorOverlapArea.enabled = false;
			GameObject front = Child("Front", go.transform);
			front.layer = 10;
			Box(front, new Vector3(0, 1.5f, 0), new Vector3(3, 3, 0.2f)).isTrigger = true;
		});
		GameObject horse = Prefab("Test/Horse", go =>
		{
			go.AddComponent<Rigidbody>().isKinematic = true;
			go.AddComponent<Animator>();
			go.AddComponent<HorseAnimator>();
			PlayerController player = go.AddComponent<PlayerController>();
			player.cameraOptions = View(go, 0);
			ObstacleLookAhead look = Add<ObstacleLookAhead>(go.transform, "LookAhead");
			look.obstacleArrow = Child("Arrow", look.transform);
			ObstacleSensor sensor = Add<ObstacleSensor>(go.transform, "Sensor");
			Box(sensor.gameObject, new Vector3(0, 1, 0), new Vector3(0.5f, 0.5f, 0.5f)).isTrigger = true;
		});
		GameObject spawn = Prefab("Assets/PlayerSpawn", go =>
		{
			PlayerSpawn s = go.AddComponent<PlayerSpawn>();
			// The spawn uses the horse prefab built just above as its player.
			s.playerPrefab = horse.GetComponent<PlayerController>();
			s.marker = Child("Marker", go.transform);
			s.editorOverlapArea = Box(go, new Vector3(0, 1, 0), new Vector3(1, 2, 3));
			s.editorOverlapArea.enabled = false;
		});
		SceneEditorObject template = Prefab("Test/SceneObject", go =>
		{
			// Layer 8 is the editor's scene object layer, so taps on this box select the object.
			go.layer = 8;
			Box(go, new Vector3(0, 1, 0), new Vector3(3, 2, 2));
			SceneEditorObject o = go.AddComponent<SceneEditorObject>();
			o.goalObject = Child("Goal", go.transform);
			o.goalObject.SetActive(false);
			OverlapSensor sensor = o.overlapSensor = Add<OverlapSensor>(go.transform, "Sensor");
			sensor.gameObject.layer = 9;
			sensor.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			sensor.sensorCollider = Box(sensor.gameObject, Vector3.zero, Vector3.one);
			sensor.sensorCollider.isTrigger = true;
			sensor.holder = o;
			sensor.myRenderer = Add<MeshRenderer>(sensor.transform, "Red");
			sensor.visualObject = sensor.myRenderer.gameObject;
			SelectionMarker m = o.MarkerManager = Add<SelectionMarker>(go.transform, "Marker");
			m.SelectedMarkerSpriteRenderer = Add<SpriteRenderer>(m.transform, "Sprite");
			// Five faders are made, and their order fixes which one becomes each marker.
			RendererFader[] f = new RendererFader[5];
			for (int i = 0; i < 5; i++)
			{
				f[i] = Add<RendererFader>(m.transform, "Fader");
				f[i].myRenderer = f[i].gameObject.AddComponent<MeshRenderer>();
			}
			m.SelectedMarkerFader = f[0];
			m.MovementMarker = f[1];
			m.RotationMarker = f[2];
			m.orderNumberMarker = f[3];
			m.directionMarker = f[4];
			m.orderNumberMarkerText = f[3].gameObject.AddComponent<TextMesh>();
		}).GetComponent<SceneEditorObject>();
		// The list puts the spawn entry at SpawnItem's height and the fence entry at FenceItem's
		// height.
		Prefab("ItemsLists/Paris", go =>
		{
			SpawnUIEditorObject s = Item<SpawnUIEditorObject>(go.transform, spawn, SpawnItem.y);
			s.spawnTutorial = Add<TutorialStep>(go.transform, "SpawnTutorial");
			Item<UiEditorObject>(go.transform, fence, FenceItem.y);
		});

		// The scene starts inactive so that every field is set before its components run.
		GameObject sceneObject = Inactive("Scene");
		scene = sceneObject.AddComponent<BasicSceneLogic>();
		sceneObject.AddComponent<EditorCommands>();
		// These fields are not public, so they are set by reflection through Set.
		Set(scene, "obstacleRoot", new GameObject("Obstacles"));
		Set(scene, "tutorialManager", Child("Tutorials", sceneObject.transform));
		Set(scene, "coinCounter", Add<UIWindow>(sceneObject.transform, "Coins"));
		Set(scene, "extraUI", Child("ExtraUI", sceneObject.transform));
		Set(scene, "extraUIEditor", Child("ExtraUIEditor", sceneObject.transform));
		Set(scene, "publicCheeringAnimator", sceneObject.AddComponent<Animator>());
		foreach (string sound in new[] { "courseSelectionMusic", "atmoSound", "editorAtmoSound", "cheerSound1", "cheerSound2" })
		{
			Set(scene, sound, Add<AudioSource>(sceneObject.transform, sound));
		}
		scene.editor = Prefab("Test/Editor", go => BuildEditor(go.transform, template));
		scene.playable = Prefab("Test/Playable", BuildPlayable);
		scene.courses = Prefab("Test/Courses", go => { });
		// Activating the scene and running 0.1 seconds brings up the editor the tests drive.
		sceneObject.SetActive(true);
		Run(0.1f);
	}

	static void BuildEditor(Transform root, SceneEditorObject template)
	{
		GameObject pivot = Child("Pivot", root);
		EditorCameraHandler camHandler = Add<EditorCameraHandler>(root, "Camera");
		camHandler.gameObject.tag = "MainCamera";
		camHandler.gameObject.AddComponent<Camera>();
		camHandler.playerCamera = camHandler.gameObject.AddComponent<PlayerCamera>();
		camHandler.playerCamera.CamRaycastCheck = false;
		camHandler.cameraOptionsParent = pivot;
		// The normal view looks down at 60 degrees and the ordering view straight down at 90.
		camHandler.normalCamOptions = View(Child("Normal", pivot.transform), 60);
		camHandler.orderingCamOptions = View(Child("Top", pivot.transform), 90);
		camHandler.CameraMovementExtent = new Vector3(20, 0, 20);
		camHandler.moveSpeed = 0.001f;
		camHandler.zoomSpeed = 0.0001f;
		camHandler.friction = 3;

		GameObject tools = Child("Tools", root);
		InputListenersBehaviour input = tools.AddComponent<InputListenersBehaviour>();
		ObjectListTools listTools = tools.AddComponent<ObjectListTools>();
		SceneObjectsTools sceneTools = tools.AddComponent<SceneObjectsTools>();
		SceneCameraTool cameraTool = tools.AddComponent<SceneCameraTool>();
		cameraTool.CamHandler = camHandler;
		// The touch listeners are the list tools, the scene tools and the camera tool, in that
		// order.
		input.listeners = new InputListener[] { listTools, sceneTools, cameraTool };

		EditorObjectsList list = tools.AddComponent<EditorObjectsList>();
		list.animationWindowComponent = Add<UIWindow>(root, "ListWindow");
		// The scroll area is a 300 by 1080 column centred at (150, 540), so both item points lie
		// inside it.
		EditorListScrollRekt scroll = Ui<EditorListScrollRekt>(list.animationWindowComponent.transform, 150, 540, 300, 1080);
		scroll.gameObject.AddComponent<Image>();
		scroll.content = (RectTransform)Ui<VerticalLayoutGroup>(scroll.transform, 0, 0).transform;
		list.listParent = scroll.content;
		listTools.sceneTools = sceneTools;
		listTools.parentScrollRect = scroll;

		EditorObjectSelectedMenu menu = Add<EditorObjectSelectedMenu>(root, "Menu");
		menu.gameObject.SetActive(false);
		// The menu and the scene tools share the one input listener behaviour.
		menu.listenerHandler = sceneTools.listenerHandler = input;
		menu.sceneTools = sceneTools;
		menu.objectsListTools = listTools;
		menu.MoveButton = Ui<Image>(menu.transform);
		menu.RotateButton = Ui<Image>(menu.transform);
		sceneTools.toolsUI = menu;
		sceneTools.objectsList = list;
		sceneTools.sceneObjectsLayer = 8;
		sceneTools.sceneObjectTemplate = template;
		sceneTools.obstacleOrderLine = Add<LineRenderer>(root, "Line");

		EditorMain main = tools.AddComponent<EditorMain>();
		main.editorObjectsList = list;
		main.CamHandler = camHandler;
		main.listenersBehaviour = input;
		main.objListTools = listTools;
		main.editorTool = sceneTools;
		main.switchToNormalButton = Child("ToNormal", root);
		main.switchToVerticalButton = Child("ToVertical", root);
		main.saveButton = NewButton(root, main.OnSaveClicked);
		main.playButton = NewButton(root, main.OnPlayClicked);
		main.orderButton = NewButton(root, main.OnSwitchToObstacleOrderModeClicked);
		main.UndoButton = NewButton(root, null);
		main.RedoButton = NewButton(root, null);
		main.validStateSprite = new Sprite();
		main.invalidStateSprite = new Sprite();
		main.isOrderedStateImage = Ui<Image>(root);
		main.isSavedStateImage = Ui<Image>(root);
		main.isTimedStateImage = Ui<Image>(root);
		main.popupMessageSaveErrorLocaID = "EDITOR_SAVE_ERROR";
		// One localisation id serves both the delete all and the return confirmations.
		main.popupMessageDeleteAllLocaID = main.popupMessageConfirmReturnLocaID = "WARNING";
		main.orderTutorial = Add<TutorialStep>(root, "OrderTutorial");

		main.popupManager = Add<PopupManager>(root, "Popups");
		Message(main.popupManager.transform);
		// The save name prompt is inactive until save opens it.
		SaveNamePrompt prompt = Add<SaveNamePrompt>(main.popupManager.transform, "SaveName");
		prompt.gameObject.SetActive(false);
		prompt.popupIdentifier = "SaveNamePrompt";
		prompt.warningOverwriteSaveGameLocaId = "WARNING";
		prompt.mainLogic = main;
		prompt.pManager = main.popupManager;
		prompt.saveButton = NewButton(prompt.transform, prompt.OnSaveClicked);
		prompt.saveNameInputField = Add<InputField>(prompt.transform, "Name");
		prompt.saveNameInputField.onValueChanged.AddListener(prompt.OnSaveNameChanged);
	}

	static void BuildPlayable(GameObject root)
	{
		GameObject go = Child("Logic", root.transform);
		MainLogic main = go.AddComponent<MainLogic>();
		// The course manager and the main logic refer to each other and share one stopwatch.
		ObstacleCourse course = main.courseManager = go.AddComponent<ObstacleCourse>();
		course.mainLogic = main;
		course.stopwatch = main.stopWatch = go.AddComponent<Stopwatch>();
		CourseErrors errors = course.courseErrors = go.AddComponent<CourseErrors>();
		errors.errorsCounter = Ui<Text>(root.transform);
		main.GameController = go.AddComponent<Controller>();
		main.GameController.TurnSensorCurve = new AnimationCurve(new Keyframe(0, 0));
		main.FollowCamera = Add<PlayerCamera>(root.transform, "Camera");
		main.FollowCamera.gameObject.tag = "MainCamera";
		main.FollowCamera.gameObject.AddComponent<Camera>();
		main.FollowCamera.CamRaycastCheck = false;
		main.countdowner = Add<UICountdown>(root.transform, "Countdown");
		main.countdowner.gameObject.SetActive(false);
		// A countdown of 3 seconds is set, which the play test's 1.2 seconds stay below.
		main.countDownSeconds = 3;
		JumpIndicator indicator = Add<JumpIndicator>(root.transform, "JumpIndicator");
		indicator.marker = Child("Marker", indicator.transform);
		indicator.marker.AddComponent<MeshRenderer>().sharedMaterial = new Material("Marker");
		course.popupManager = Add<PopupManager>(root.transform, "Popups");
		Message(course.popupManager.transform);
		main.startButton = Child("Start", root.transform);
		// Both window lists share one empty array.
		main.windows = main.courseEndWindows = new UIWindow[0];
		main.courseTutorials = new MainLogic.CourseTutorial[0];
		TargetTimeWindow target = Add<TargetTimeWindow>(root.transform, "TargetTime");
		main.targetTimeWindow = target;
		target.course = course;
		target.timeLimitMessageText = Ui<Text>(target.transform);
		target.enteredTimeStatusImage = Ui<Image>(target.transform);
		target.confirmButton = NewButton(target.transform, target.OnCofirmEnteredTime);
		// The time field's change listener updates the window, which enables or disables the
		// confirm button.
		Add<InputField>(target.transform, "Time").onValueChanged.AddListener(target.OnFieldChanged);
	}

	static void Message(Transform popups)
	{
		// A message popup starts inactive and is looked up through its popup manager.
		MessagePopup message = Add<MessagePopup>(popups, "Message");
		message.gameObject.SetActive(false);
		message.popupIdentifier = "MessagePopup";
		message.headerText = Ui<Text>(message.transform);
		message.messageText = Ui<Text>(message.transform);
		message.buttonOkText = Ui<Text>(message.transform);
		message.buttonCancelText = Ui<Text>(message.transform);
		message.buttonOk = NewButton(message.transform, message.OkClicked);
		message.buttonCancel = NewButton(message.transform, message.CancelClicked);
	}

	static CameraOptions View(GameObject target, float pitch)
	{
		// The pitch sets the view's downward angle; each view allows distances from 5 to 30.
		target.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
		CameraOptions options = target.AddComponent<CameraOptions>();
		options.CamOptions = new CamOptions { Target = target.transform, MinDistance = 5, MaxDistance = 30, CameraAnimationCurve = new AnimationCurve(new Keyframe(0, 0.01f)), FieldOfViewCurve = new AnimationCurve(new Keyframe(0, 60)) };
		return options;
	}

	static T Item<T>(Transform list, GameObject asset, float y) where T : UiEditorObject
	{
		// Each item is a 200 by 150 image placed at x 150 and the given height, holding the
		// asset's EditorObjectAsset.
		T item = Ui<Image>(list, 150, y, 200, 150).gameObject.AddComponent<T>();
		item.MyAsset = asset.GetComponent<EditorObjectAsset>();
		item.frameSelectImage = Ui<Image>(item.transform);
		item.frameSelectImage.gameObject.SetActive(false);
		return item;
	}

	/// <summary>
	/// The object is built while inactive, registered under the path and then activated, so its
	/// components start with their fields already set.
	/// </summary>
	static GameObject Prefab(string path, System.Action<GameObject> build)
	{
		GameObject go = Inactive(Path.GetFileName(path));
		build(go);
		Resources.Register(path, go);
		go.SetActive(true);
		return go;
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	static T Add<T>(Transform parent, string name) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// Unless a position is given, the element is a 10 by 10 rect at (-500, -500), away from the
	/// list points.
	/// </summary>
	static T Ui<T>(Transform parent, float x = -500, float y = -500, float width = 10, float height = 10) where T : Component
	{
		T c = Add<T>(parent, typeof(T).Name);
		((RectTransform)c.transform).sizeDelta = new Vector2(width, height);
		c.transform.position = new Vector3(x, y, 0);
		return c;
	}

	static Button NewButton(Transform parent, UnityAction onClick)
	{
		Button button = Add<Button>(parent, "Button");
		button.onClick.AddListener(onClick);
		return button;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return box;
	}

	static void Set(object target, string field, object value)
	{
		// GetField returns null for a name it does not find, so a misspelt field fails here with a
		// null reference.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static SelectionMarker Marker(int index)
	{
		// Reads the selection marker of the placed object at the given sibling index.
		return Root.GetChild(index).GetComponent<SceneEditorObject>().MarkerManager;
	}

	static bool Valid(Image icon)
	{
		return icon.sprite == Main.validStateSprite;
	}

	static MessagePopup Popup()
	{
		MessagePopup popup;
		// Reads the popup manager's message popup; open or closed is checked by the caller.
		Main.popupManager.GetPopupWindow(out popup);
		return popup;
	}

	static void Save(string name)
	{
		SaveNamePrompt prompt = Object.FindObjectOfType<SaveNamePrompt>();
		// Setting the text runs the name change listener before save is clicked.
		prompt.saveNameInputField.text = name;
		Click(prompt.saveButton);
	}

	CourseData Load(string name)
	{
		// Marking the course as a user course before loading makes the loader read it from its
		// full path under dataPath.
		GamePlayData.IsUserCourse = true;
		CourseData course = new CourseData(Path.Combine(dataPath, "Paris", name));
		course.LoadRawData();
		return course;
	}

	/// <summary>The placed objects in sibling order with their poses, and the ordered count.</summary>
	static string State()
	{
		// For example, an ordered index of 0 followed by one entry per child with asset name,
		// position and euler angles.
		string state = Tools.LastOrderedObstacleIndex.ToString();
		foreach (Transform child in Root)
		{
			state += " " + child.GetComponent<SceneEditorObject>().MyAsset.name + child.position + child.eulerAngles;
		}
		return state;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Positions agree when they are less than 0.05 apart; the message shows both values.
		Assert.True((expected - actual).magnitude < 0.05f, expected + " != " + actual);
	}

	static Vector2 At(Vector3 world)
	{
		// Needs the main camera, so it only works once Build has created the editor camera.
		return Camera.main.WorldToScreenPoint(world);
	}

	static void Click(Button button)
	{
		// A disabled button fails the test instead of being clicked.
		Assert.True(button.interactable);
		button.onClick.Invoke();
	}

	static void Frame()
	{
		EngineLoop.Frame(1f / 60f);
	}

	static void Drag(int finger, Vector2 from, Vector2 to, int steps = 6, bool lift = true)
	{
		Input.PressTouch(finger, from);
		Frame();
		// Points are evenly spaced: with 6 steps each move covers a sixth of the way, the last
		// ending at the target. With 0 steps there is no move.
		for (int i = 1; i <= steps; i++)
		{
			Move(finger, from + (to - from) * (i / (float)steps));
		}
		if (lift)
		{
			Lift(finger);
		}
	}

	static void Move(int finger, Vector2 to)
	{
		Input.MoveTouch(finger, to);
		Frame();
	}

	static void Lift(int finger)
	{
		Input.LiftTouch(finger);
		Frame();
	}

	static void Tap(Vector3 world)
	{
		// With no move steps and the same start and end, this is a press and a lift at one spot.
		Drag(0, At(world), At(world), 0);
	}

	static void Place(Vector2 item, Vector3 world)
	{
		// Three moves take the held list item from the list to the world point.
		Drag(0, item, At(world), 3);
	}

	static void Turn(Vector3 world)
	{
		Vector2 center = At(world);
		// The press starts 30 right and 10 up of the object, an angle of atan(10 / 30), about 18.4
		// degrees.
		Input.PressTouch(0, center + new Vector2(30, 10));
		Frame();
		for (int i = 1; i <= 8; i++)
		{
			// Angles run from 30 to 100 degrees in steps of 10, at a radius of 40 pixels from the
			// object.
			float angle = (20 + i * 10) * Mathf.Deg2Rad;
			Move(0, center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * 40);
		}
		Lift(0);
	}
}
