/*
 * Drives whole rides through a horse-jumping course scene that is assembled in code, and checks
 * the countdown, obstacle order, error points, overtime, stars, coin payout and the scene the game
 * returns to. Each test calls BuildScene first, which wires the location scene, its playable
 * prefab, the obstacle and horse prefabs and the course data, and caches main, course and
 * endWindow. After that the test steps time with Run, starts the game and either rides with Ride,
 * which feeds move and jump input frame by frame, or skips the riding with Finish. Cheer and
 * Current read private scene state through reflection so that the outcome can be asserted.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Store;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class RideTests : EngineTest
{
	/// <summary>
	/// Set by each BuildScene call, together with the three fields below; every test must call
	/// BuildScene before it uses them.
	/// </summary>
	BasicSceneLogic scene;
	MainLogic main;
	ObstacleCourse course;
	CourseEndWindow endWindow;

	[Fact]
	public void ACleanRideCountsDownJumpsBothObstaclesInOrderAndPaysItsThreeStarsCoinByCoin()
	{
		// Target time 30, with a spawn at z 0, a fence at z 12 and water at z 32.
		BuildScene(null, false, 30, "Spawn", 0, "Fence", 12, "Water", 32);
		Run(0.1f);
		Obstacle[] obstacles = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<Obstacle>();
		SceneEditorObject[] sceneObjects = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<SceneEditorObject>();
		// Before the start, only the first obstacle in jump order shows its arrow.
		Assert.True(obstacles[0].arrow.activeSelf);
		Assert.False(obstacles[1].arrow.activeSelf);
		// Only the third scene object, the water as the last obstacle, shows the goal marker.
		Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(sceneObjects, o => o.goalObject.activeSelf));

		// A horse left in the scene makes way for a new one at the spawn.
		GameObject left = Object.Instantiate(Resources.Load<GameObject>("Test/Horse"));
		main.StartGame();
		PlayerController player = main.Player;
		Assert.NotSame(left, player.gameObject);
		// Move input given during the countdown must not move the horse: at 2.5 s the text reads
		// "2" and z and the stopwatch are still 0.
		main.GameController.ExternalMove();
		Run(2.5f);
		Assert.Equal("2", main.countdowner.countdownText.text);
		Assert.Equal(0f, player.transform.position.z);
		Assert.Equal(0f, main.stopWatch.ElapsedTime);
		// By 4.1 s the countdown of 3 seconds has ended, the start sound has played once and the
		// held move input now carries the horse forward.
		Run(1.6f);
		Assert.False(main.countdowner.gameObject.activeSelf);
		Assert.Equal(1, main.gameStartSound.PlayCount);
		Assert.True(player.transform.position.z > 0);

		// Both take-offs lie in the green range. The predicate checks that at some frame the
		// second obstacle became the next one and the arrow moved over to it.
		Ride(new float?[] { 0.85f, 0.5f }, () => course.NextObstacle == obstacles[1] && obstacles[1].arrow.activeSelf && !obstacles[0].arrow.activeSelf);
		float time = main.stopWatch.ElapsedTime;
		Assert.Null(course.NextObstacle);
		Assert.False(sceneObjects[2].goalObject.activeSelf);
		Assert.Equal(0f, player.CurrentSpeed);
		// Two more seconds must leave the stopwatch at the finish time, so it stopped at the last
		// obstacle.
		Run(2);
		Assert.Equal(time, main.stopWatch.ElapsedTime);
		Assert.Equal(time.ToString("F3"), endWindow.completionTimeText.text);
		Assert.Equal(time.ToString("F3"), endWindow.recordTimeText.text);
		Assert.Equal("0", endWindow.errorPointsText.text);
		Assert.All(endWindow.starsAnimation.stars, star => Assert.True(star.activeSelf));
		// Three stars from a clean ride; the test expects the user course to pay one coin per
		// star, so 3.
		Assert.Equal(3, Cheer());
		Assert.Equal("3", endWindow.coinsText.text);

		endWindow.OnConfirmClicked();
		// Samples the coin total once per frame for 40 frames after confirming. The distinct
		// values must come out as exactly 0, 1, 2, 3 in order, so the coins are credited one at a
		// time and not in a single step.
		int[] credited = new int[40];
		for (int i = 0; i < credited.Length; i++)
		{
			Run(1f / 60f);
			credited[i] = IngameStore.coins;
		}
		Assert.Equal(new[] { 0, 1, 2, 3 }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Distinct(credited)));
		Run(1);
		// Unity's Instantiate appends "(Clone)" to the copy's name, so this names the courses
		// screen instance.
		Assert.Equal("Courses(Clone)", Current());
	}

	[Fact]
	public void ARideThatKnocksABarDownWithALateJumpRidesThroughTheWaterAndCannotJumpAFenceFromBehindCostsFourPointsEachAndOneStar()
	{
		// The Vector2 places a third fence at z 48 with a turn of 180, so the horse meets it from
		// behind.
		BuildScene(null, false, 30, "Spawn", 0, "Fence", 12, "Water", 32, "Fence", new Vector2(48, 180));
		Run(0.1f);
		main.StartGame();
		Run(4.1f);
		Transform bar = BasicSceneLogic.ObstacleRoot.GetComponentInChildren<ObstaclePiece>().transform;
		// Take-off 1.15 lies past the closest point and shows red. The water's null means no jump
		// input there, and 0.5 is given at the turned fence. The predicate must hold once, with
		// the bar below 0.5 while no error has been counted yet, so the bar falls before it is
		// scored.
		Ride(new float?[] { 1.15f, null, 0.5f }, () => bar.position.y < 0.5f && main.courseManager.courseErrors.TotalErrors == 0);

		// The test expects three dropped-piece errors at 4 points each, giving "12" and one star.
		Assert.Equal(3, main.courseManager.courseErrors.ObstaclePiecesDropped);
		Assert.Equal("12", main.courseManager.courseErrors.errorsCounter.text);
		Run(2);
		Assert.Equal("12", endWindow.errorPointsText.text);
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(endWindow.starsAnimation.stars, star => star.activeSelf));
		Assert.Equal(1, Cheer());
		Assert.Equal("1", endWindow.coinsText.text);

		scene.OnReturnButtonClicked();
		Run(0.1f);
		Assert.Equal("Courses(Clone)", Current());
		Assert.Equal(1, IngameStore.coins);
	}

	[Fact]
	public void AnEditorTestRideStartsWithoutCountdownScoresNoOvertimeSavesNoStatsAndReturnsToTheEditor()
	{
		// Editor test run, with a target time of only 2 s.
		BuildScene(null, true, 2, "Spawn", 0, "Fence", 12, "Water", 32);
		Run(1.1f);
		Assert.True(main.Player.enabled);
		Assert.False(main.countdowner.gameObject.activeSelf);
		Assert.Equal(0, main.gameStartSound.PlayCount);
		Ride(new float?[] { 0.5f, 0.5f });
		// The ride takes over 4 s, twice the target, yet the counter stays "0" and no end window
		// or saved completion time follows.
		Assert.True(main.stopWatch.ElapsedTime > 4);
		Assert.Equal("0", course.courseErrors.errorsCounter.text);
		Assert.False(endWindow.IsOpen);
		Assert.False(PlayerPrefs.HasKey(GamePlayData.SelectedCourseFilePath + "completionTime"));
		// The cheer integer reads -1 when no end-of-course result was shown.
		Assert.Equal(-1, Cheer());
		scene.OnReturnButtonClicked();
		Assert.Equal("Editor(Clone)", Current());
	}

	[Fact]
	public void AHorseFacingAnObstacleOutsideACourseSeesItWithoutAnError()
	{
		List<string> exceptions = new List<string>();
		// Collects every exception logged while the look-ahead runs, so an error thrown inside
		// Unity callbacks still fails the test.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
		ObstaclePrefab("Fence", false);
		Obstacle fence = Object.Instantiate(Resources.Load<GameObject>("Test/Fence")).GetComponent<Obstacle>();
		fence.transform.position = new Vector3(0, 0, 5);
		PlayerController horse = Object.Instantiate(HorsePrefab());
		// With the controller disabled, only the look-ahead works on the fence 5 units ahead,
		// which lies outside any course.
		horse.enabled = false;
		ObstacleLookAhead lookAhead = horse.GetComponentInChildren<ObstacleLookAhead>();
		Run(0.1f);
		Assert.Same(fence, lookAhead.FacingObstacle);
		Assert.Empty(exceptions);
	}

	[Theory]
	[InlineData(0, 3)]
	[InlineData(1, 2)]
	[InlineData(2, 1)]
	public void StarsAreThreeWithoutErrorsTwoWhenFewerThanHalfTheObstaclesDroppedAPieceElseOne(int dropped, int stars)
	{
		// Three fences. The parameters in the theory's data trace out the rule in its name: 0
		// dropped gives 3 stars, 1 of 3 (under half) gives 2, and 2 of 3 gives 1.
		BuildScene(null, false, 30, "Spawn", 0, "Fence", 12, "Fence", 32, "Fence", 40);
		Finish(dropped);
		Assert.Equal(stars, System.Array.FindAll(endWindow.starsAnimation.stars, star => star.activeSelf).Length);
		Assert.Equal(stars, Cheer());
		// The star count is stored in PlayerPrefs under the course file path plus "starCount".
		Assert.Equal(stars, PlayerPrefs.GetInt(GamePlayData.SelectedCourseFilePath + "starCount"));
	}

	[Fact]
	public void EveryStartedSecondOverTheTargetCostsAPointAndTwiceTheTargetEndsTheRunWithTheGameOverPopup()
	{
		// Target time 2, so overtime starts soon after the countdown.
		BuildScene(null, false, 2, "Spawn", 0, "Fence", 12, "Water", 32);
		Run(0.1f);
		main.StartGame();
		Run(4.1f);
		string[] points = new string[4];
		// Samples the error counter once per second after the start. The points must read 0, 1, 2,
		// 3, and by the last sample the popup is open with the stopwatch stopped below 4.1 s.
		for (int i = 0; i < points.Length; i++)
		{
			Run(1);
			points[i] = course.courseErrors.errorsCounter.text;
		}
		Assert.Equal(new[] { "0", "1", "2", "3" }, points);
		MessagePopup popup = Object.FindObjectOfType<MessagePopup>();
		Assert.True(popup.IsOpen);
		Assert.True(main.stopWatch.ElapsedTime < 4.1f);
		// After game over, move input must no longer move the horse.
		main.GameController.ExternalMove();
		Run(1);
		Assert.Equal(0f, main.Player.CurrentSpeed);
		popup.OkClicked();
		Run(0.1f);
		Assert.Equal("Courses(Clone)", Current());
	}

	[Theory]
	[InlineData("course_hard_1", 30)]
	[InlineData("course_expert_1", 0)]
	public void BuiltInCoursesPayStarsTimesTheRewardOfTheirDifficultyCode(string file, int coins)
	{
		// The built-in file name carries its difficulty code. The test expects "hard" at 3 stars
		// times 10 to give 30, and "expert" to give 0 because no reward pair has that code.
		BuildScene(file, false, 30, "Spawn", 0, "Fence", 12, "Fence", 32);
		IronSourceAgent.SetRewardedVideoAvailable(true);
		Finish(0);
		Assert.Equal(coins.ToString(), endWindow.coinsText.text);
		Assert.Equal(coins > 0, endWindow.coinsObject.activeSelf);
		// With no coins, the coin display and the doubling button stay hidden even though a video
		// is available.
		Assert.Equal(coins > 0, endWindow.doublePointsButton.activeSelf);
		endWindow.OnConfirmClicked();
		Run(3);
		Assert.Equal(coins, IngameStore.coins);
		Assert.Equal("Courses(Clone)", Current());
	}

	[Fact]
	public void TheDoubleCoinsButtonNeedsAVideoAndANetworkAndItsRewardDoublesTheCoinsOnce()
	{
		BuildScene(null, false, 30, "Spawn", 0, "Fence", 12, "Water", 32);
		IronSourceAgent.SetPlacementReward("DoublingRewardedVideo", "Doubling_Coins", 1);
		Finish(0);
		// The button needs both an available rewarded video and some internet reachability; each
		// of the two steps below adds one of these.
		Assert.False(endWindow.doublePointsButton.activeSelf);
		IronSourceAgent.SetRewardedVideoAvailable(true);
		Application.internetReachability = NetworkReachability.NotReachable;
		Run(0.1f);
		Assert.False(endWindow.doublePointsButton.activeSelf);
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Run(0.1f);
		Assert.True(endWindow.doublePointsButton.activeSelf);
		endWindow.OnDoubleCoinButtonClicked();
		Run(1);
		// A second click after the reward must show no second video, so the doubling happens once:
		// 3 coins become 6.
		endWindow.OnDoubleCoinButtonClicked();
		Run(1);
		Assert.Single(IronSourceAgent.ShownRewardedVideos);
		Assert.False(endWindow.doublePointsButton.activeSelf);
		Assert.Equal("6", endWindow.coinsText.text);
		endWindow.OnConfirmClicked();
		Run(3);
		Assert.Equal(6, IngameStore.coins);
	}

	/// <summary>
	/// Starts the run, lets the course count the dropped pieces and passes every obstacle as the
	/// sensor reports it; a click during the course-end animation opens the end window.
	/// </summary>
	void Finish(int dropped)
	{
		// Waits past the 3-second countdown so the ride is running before errors are added.
		Run(0.1f);
		main.StartGame();
		Run(4.1f);
		for (int i = 0; i < dropped; i++)
		{
			CourseErrors.AddObstaclePieceError();
		}
		// Passes each obstacle in hierarchy order straight through TryJump, without riding to it.
		foreach (Obstacle obstacle in BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<Obstacle>())
		{
			course.TryJump(obstacle);
		}
		// The end window must stay closed until a touch comes during the course-end animation; the
		// 2 s after lifting let the window's animations finish.
		Run(3);
		Assert.False(endWindow.IsOpen);
		Input.PressTouch(0, Vector2.zero);
		Run(0.1f);
		Assert.True(endWindow.IsOpen);
		Input.LiftTouch(0);
		Run(2);
	}

	/// <summary>
	/// Holds the move input and gives the jump input at each obstacle where the jump indicator shows
	/// the take-off point at that obstacle's share of the jump distances (0 furthest, 1 closest;
	/// null: no jump) once, until an end window opens; seen is checked each frame and must hold once.
	/// </summary>
	void Ride(float?[] takeOffs, System.Func<bool> seen = null)
	{
		// Uses the player spawned for this run, not the prefab.
		PlayerController player = main.Player;
		ObstacleLookAhead lookAhead = player.GetComponentInChildren<ObstacleLookAhead>();
		bool wasSeen = seen == null;
		Obstacle pressedAt = null;
		main.GameController.ExternalMove();
		// Stops after 20 s of 60 fps frames, or earlier when the end window or the overtime window
		// opens.
		for (int frame = 0; frame < 60 * 20 && !endWindow.IsOpen && !main.targetTimeWindow.IsOpen; frame++)
		{
			// The indicator follows an obstacle from the step after the look-ahead first faces it.
			Obstacle facedBefore = lookAhead.FacingObstacle;
			Run(1f / 60f);
			// OR-assignment keeps wasSeen true once the predicate has held on any frame.
			wasSeen |= seen != null && seen();
			// Takes the take-off share by the next obstacle's jumpOrder, so takeOffs needs one
			// entry per obstacle in jump order; it is null after the last obstacle.
			float? takeOff = course.NextObstacle != null ? takeOffs[course.NextObstacle.jumpOrder] : null;
			// Jumps only while landed, only when the look-ahead faced the next obstacle both
			// before and after the step, so the indicator already follows it, and only once per
			// obstacle through pressedAt.
			if (takeOff != null && player.HAnimator.IsLanded && facedBefore != null && facedBefore == course.NextObstacle && lookAhead.FacingObstacle == facedBefore && JumpIndicator.Value >= takeOff && pressedAt != facedBefore)
			{
				pressedAt = course.NextObstacle;
				Color shown = Object.FindObjectOfType<JumpIndicator>().marker.GetComponent<Renderer>().sharedMaterial.color;
				// Checks the marker colour by its green channel alone, which in Unity is 1 for
				// green, 0.92 for yellow and 0 for red, so the three ranges stay apart: 0.5
				// expects green and 1.15 red.
				Assert.Equal((takeOff < 0 ? Color.yellow : takeOff <= 1 ? Color.green : Color.red).g, shown.g);
				main.GameController.ExternalJump(true);
			}
		}
		Assert.True(wasSeen);
	}

	/// <summary>
	/// Reads the "cheer" integer of the scene's private cheering Animator, which holds the star
	/// count or -1.
	/// </summary>
	int Cheer()
	{
		return ((Animator)Get(scene, "publicCheeringAnimator")).GetInteger(Animator.StringToHash("cheer"));
	}

	/// <summary>
	/// Names the object the scene last instantiated, for example "Courses(Clone)" or
	/// "Editor(Clone)".
	/// </summary>
	string Current()
	{
		return ((GameObject)Get(scene, "currentInstantiated")).name;
	}

	// Scene building: the objects the location scene, its playable prefab and the assets hold.

	static object Get(object target, string field)
	{
		// Reads a private instance field by reflection; a wrong name makes GetField return null
		// and the call throw.
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static T Add<T>(string name, Component parent) where T : Component
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the new object's local transform at its defaults under the parent.
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>Gives each empty serialized field of the plain kinds an object of its own under the component.</summary>
	static T Fill<T>(T component) where T : Component
	{
		// Only public or [SerializeField] fields that are still null and whose type is one of the
		// seven listed kinds get filled. A GameObject field gets the new object itself; the other
		// kinds get a component of that type added to it.
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			System.Type type = field.FieldType;
			if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null && System.Array.IndexOf(new[] { typeof(GameObject), typeof(Text), typeof(Image), typeof(Button), typeof(AudioSource), typeof(Animator), typeof(ParticleSystem) }, type) >= 0)
			{
				GameObject go = new GameObject(field.Name);
				go.transform.SetParent(component.transform, false);
				field.SetValue(component, type == typeof(GameObject) ? go : (object)go.AddComponent(type));
			}
		}
		return component;
	}

	static T Prefab<T>(string path, GameObject root) where T : Component
	{
		// Registers the root under the path first, then activates it and returns the requested
		// component.
		Resources.Register(path, root);
		root.SetActive(true);
		return root.GetComponent<T>();
	}

	static BoxCollider Box(string name, Component parent, Vector3 center, Vector3 size, int layer = 0, bool trigger = false)
	{
		// With the default layer 0 and trigger false, the box is a plain solid collider.
		BoxCollider box = Add<BoxCollider>(name, parent);
		box.center = center;
		box.size = size;
		box.gameObject.layer = layer;
		box.isTrigger = trigger;
		return box;
	}

	static CameraOptions CameraTarget(string name, Component parent)
	{
		CameraOptions options = Add<CameraOptions>(name, parent);
		// The camera target follows its own transform. The animation curve runs 0 to 1 over 0 to
		// 180, and the field of view stays fixed at 60.
		options.CamOptions = new CamOptions { Target = options.transform, CameraAnimationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(180, 1)), FieldOfViewCurve = new AnimationCurve(new Keyframe(0, 60)) };
		return options;
	}

	static PlayerController HorsePrefab()
	{
		GameObject horse = Inactive("Horse");
		// A 1 by 2 by 2.4 body centred 1 up, so it stands on y 0, on the layer the collision
		// behaviour uses.
		Box("Body", horse.transform, Vector3.up, new Vector3(1, 2, 2.4f), PlayerCollisionBehaviour.PlayerCollisionLayer);
		// Kinematic, so physics does not push the horse.
		horse.AddComponent<Rigidbody>().isKinematic = true;
		horse.AddComponent<Animator>();
		Fill(horse.AddComponent<HorseAnimator>());
		PlayerController player = horse.AddComponent<PlayerController>();
		player.cameraOptions = CameraTarget("Camera", horse.transform);
		player.acceleration = 8;
		player.jumpClearance = 2.5f;
		horse.AddComponent<PlayerCollisionBehaviour>().pController = player;
		ObstacleLookAhead lookAhead = Fill(Add<ObstacleLookAhead>("LookAhead", horse.transform));
		// A layer mask holding just the obstacle layer, so the look-ahead sees the obstacles'
		// Front boxes.
		lookAhead.ObstacleLayer = 1 << Obstacle.obstacleLayer;
		lookAhead.playerController = player;
		// A small trigger box at body height that carries the obstacle sensor.
		Box("Sensor", horse.transform, Vector3.up, Vector3.one * 0.5f, 0, true).gameObject.AddComponent<ObstacleSensor>();
		Add<AudioSource>("Foot", horse.transform).gameObject.AddComponent<HorseFootEffects>();
		return Prefab<PlayerController>("Test/Horse", horse);
	}

	/// <summary>A bar resting on two posts, or a pool of water, just behind the front the look-ahead sees.</summary>
	static void ObstaclePrefab(string name, bool water)
	{
		GameObject root = Inactive(name);
		Obstacle obstacle = Fill(root.AddComponent<Obstacle>());
		// Take-off distances run from 2 (closest) to 6 (furthest). Animation index 2 is used for
		// water and 1 for fences.
		obstacle.jumpData = new JumpData { closestJumpDistance = 2, furthestJumpDistance = 6, preJumpAutoSpeed = 6, jumpAnimationData = new JumpAnimationData { JumpAnimationIndex = water ? 2 : 1 } };
		// A 6-high trigger wall only 0.2 deep at the obstacle origin, on the obstacle layer.
		Box("Front", root.transform, Vector3.up * 3, new Vector3(3, 6, 0.2f), Obstacle.obstacleLayer, true);
		if (water)
		{
			// The pool is centred 1.1 behind the front and 2 deep, so it spans z 0.1 to 2.1.
			Box("Pool", root.transform, new Vector3(0, 0, 1.1f), new Vector3(3, 0.1f, 2), 0, true).gameObject.AddComponent<ObstacleWater>();
		}
		else
		{
			// The bar is centred at height 1 and 0.1 thick, so its underside lies at 0.95.
			Box("Bar", root.transform, Vector3.up, new Vector3(3, 0.1f, 0.1f), ObstaclePiece.Layer).gameObject.AddComponent<ObstaclePiece>();
			foreach (float x in new[] { -1.45f, 1.45f })
			{
				// The posts stand at x plus and minus 1.45, each 0.95 high with its centre at
				// 0.475, so their tops meet the bar's underside at 0.95.
				Box("Post", root.transform, new Vector3(x, 0.475f, 0), new Vector3(0.1f, 0.95f, 0.1f));
			}
		}
		Prefab<Obstacle>("Test/" + name, root);
	}

	static SceneEditorObject SceneObjectTemplate()
	{
		GameObject root = Inactive("SceneObject");
		SceneEditorObject sceneObject = root.AddComponent<SceneEditorObject>();
		// The goal marker starts inactive on every scene object.
		sceneObject.goalObject = Inactive("Goal", root.transform);
		SelectionMarker marker = sceneObject.MarkerManager = Add<SelectionMarker>("Marker", root.transform);
		marker.SelectedMarkerSpriteRenderer = marker.gameObject.AddComponent<SpriteRenderer>();
		foreach (string fader in new[] { "SelectedMarkerFader", "MovementMarker", "RotationMarker", "orderNumberMarker", "directionMarker" })
		{
			RendererFader component = Add<RendererFader>(fader, marker);
			component.myRenderer = component.gameObject.AddComponent<MeshRenderer>();
			// Sets a public field of SelectionMarker that has this exact name; a name with no
			// matching public field makes GetField return null and this call throw.
			typeof(SelectionMarker).GetField(fader).SetValue(marker, component);
		}
		return Prefab<SceneEditorObject>("Test/SceneObject", root);
	}

	static UIScaleAnimation ScaleAnimation(Component parent)
	{
		return Add<RectTransform>("Scale", parent).gameObject.AddComponent<UIScaleAnimation>();
	}

	static GameObject Playable()
	{
		GameObject root = Inactive("Playable");
		MainLogic logic = Fill(Add<MainLogic>("Logic", root.transform));
		// The same ObstacleCourse is both the logic's course manager and the owner of the
		// stopwatch, the errors, the popups and the target time window below.
		ObstacleCourse obstacleCourse = logic.courseManager = logic.gameObject.AddComponent<ObstacleCourse>();
		obstacleCourse.mainLogic = logic;
		obstacleCourse.sorryLocaId = "SORRY";
		obstacleCourse.overtimeGameOverLocaId = "OVERTIME";
		obstacleCourse.stopwatch = logic.stopWatch = Add<Stopwatch>("Stopwatch", root.transform);
		CourseErrors errors = obstacleCourse.courseErrors = Fill(Add<CourseErrors>("Errors", root.transform));
		errors.obstacleCourse = obstacleCourse;
		errors.stopWatch = logic.stopWatch;
		logic.GameController = Add<Controller>("Controller", root.transform);
		// A linear turn curve from -1 to 1.
		logic.GameController.TurnSensorCurve = new AnimationCurve(new Keyframe(-1, -1), new Keyframe(1, 1));
		logic.FollowCamera = Add<Camera>("Camera", root.transform).gameObject.AddComponent<PlayerCamera>();
		logic.FollowCamera.CamRaycastCheck = false;
		logic.countdowner = Fill(Inactive("Countdown", root.transform).AddComponent<UICountdown>());
		// Three seconds, the countdown the first test steps through.
		logic.countDownSeconds = 3;
		JumpIndicator indicator = Add<JumpIndicator>("JumpIndicator", root.transform);
		indicator.identityScale = 1;
		indicator.marker = Add<MeshRenderer>("Marker", indicator).gameObject;
		// The tests read this material's colour to tell which range the jump indicator shows.
		indicator.marker.GetComponent<MeshRenderer>().sharedMaterial = new Material("Marker");
		obstacleCourse.popupManager = Add<PopupManager>("Popups", root.transform);
		MessagePopup message = Fill(Inactive("MessagePopup", obstacleCourse.popupManager.transform).AddComponent<MessagePopup>());
		message.popupIdentifier = "MessagePopup";
		logic.courseTutorials = new MainLogic.CourseTutorial[0];
		// A single game UI window.
		logic.windows = new[] { Add<UIWindow>("GameUI", root.transform) };
		TargetTimeWindow targetTime = Fill(Add<TargetTimeWindow>("TargetTime", root.transform));
		targetTime.course = obstacleCourse;
		logic.targetTimeWindow = targetTime;

		CourseEndWindow end = Fill(Add<CourseEndWindow>("CourseEnd", root.transform));
		end.mainLogic = logic;
		end.buttons = new Button[0];
		GameObject coin = Inactive("Coin");
		end.animatedCoinPrefab = Fill(coin.AddComponent<AnimatedCoin>());
		end.animatedCoinPrefab.animationTarget = coin.AddComponent<RectTransform>();
		end.animatedCoinPrefab.canvasGroup = coin.AddComponent<CanvasGroup>();
		end.animatedCoinPrefab.graphicObjects = new GameObject[0];
		Prefab<AnimatedCoin>("Test/Coin", coin);
		end.animatedCoinsParent = end.transform;
		end.starsAnimation = Add<StarsAnimation>("Stars", end);
		// Three star objects, whose active states the tests count.
		end.starsAnimation.stars = new[] { new GameObject("Star1"), new GameObject("Star2"), new GameObject("Star3") };
		// Only "easy" pays 5 and "hard" pays 10 per star; any other difficulty code pays nothing.
		end.difficultyRewards = new[]
		{
			new CourseEndWindow.DifficultyCoinRewardPair { difficultyCode = "easy", baseCoinAward = 5 },
			new CourseEndWindow.DifficultyCoinRewardPair { difficultyCode = "hard", baseCoinAward = 10 },
		};
		end.coinTextScaleAnimation = ScaleAnimation(end);
		logic.courseEndWindows = new UIWindow[] { end };
		return Prefab<Transform>("Test/Playable", root).gameObject;
	}

	/// <summary>The course as CourseData reads it: per object its asset name and its place on the z axis, or its place and turn as a Vector2.</summary>
	static byte[] CourseBytes(int targetTime, object[] objects)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		// Header: the object count, which is half the array length since each object takes a name
		// and a place, then the target time.
		writer.Write(objects.Length / 2);
		writer.Write(targetTime);
		for (int i = 0; i < objects.Length; i += 2)
		{
			writer.Write((string)objects[i]);
			// A bare number is the z place with no turn; a Vector2 gives the place in x and the
			// turn in y.
			Vector2 place = objects[i + 1] is Vector2 turned ? turned : new Vector2(System.Convert.ToSingle(objects[i + 1]), 0);
			// Six floats per object, with the place third and the turn fifth; the rest are 0. For
			// example, "Fence" at z 12 writes 0, 0, 12, 0, 0, 0.
			foreach (float value in new[] { 0f, 0f, place.x, 0f, place.y, 0f })
			{
				writer.Write(value);
			}
		}
		return stream.ToArray();
	}

	/// <summary>Builds the location scene on a user course, or on the built-in course of that name, of these objects.</summary>
	void BuildScene(string builtInCourse, bool editorTesting, int targetTime, params object[] objects)
	{
		Inactive("LocaManager").AddComponent<LocaManager>().gameObject.SetActive(true);
		GameObject store = Inactive("Store");
		store.AddComponent<IngameStore>().items = new IapItem[0];
		store.SetActive(true);
		GameObject ads = Inactive("Ads");
		ads.AddComponent<RewardedAds>().mainAudio = new AudioMixerGroup(new AudioMixer());
		ads.SetActive(true);
		// A 400 by 400 slab, 1 thick and centred 0.5 down, so its top is the plane y 0, on the
		// ground layer.
		Box("Ground", new GameObject().transform, Vector3.down * 0.5f, new Vector3(400, 1, 400), ObstacleCourse.groundLayer);

		PlayerSpawn spawn = Fill(Inactive("Spawn").AddComponent<PlayerSpawn>());
		spawn.playerPrefab = HorsePrefab();
		Prefab<PlayerSpawn>("Test/Spawn", spawn.gameObject);
		ObstaclePrefab("Fence", false);
		ObstaclePrefab("Water", true);
		AssetsDictionary assets = new AssetsDictionary();
		// Maps each asset name in the course data to its registered prefab path.
		assets.assetsNames = System.Array.ConvertAll(new[] { "Spawn", "Fence", "Water" }, name => new AssetsDictionary.AssetPath(name, "Test/" + name));
		Resources.Register("Test/Assets", assets);

		byte[] data = CourseBytes(targetTime, objects);
		GamePlayData.IsEditorTesting = editorTesting;
		GamePlayData.IsUserCourse = builtInCourse == null;
		GamePlayData.SelectedLocationName = "Paris";
		if (builtInCourse == null)
		{
			// User courses are written as a file under dataPath and read back from the same path.
			GamePlayData.SelectedCourseFilePath = Path.Combine(dataPath, "Ride_easy_1");
			File.WriteAllBytes(GamePlayData.SelectedCourseFilePath, data);
		}
		else
		{
			// Built-in courses are text assets; the stand-in makes them from text, so these bytes stay ASCII.
			GamePlayData.SelectedCourseFilePath = "Courses/Paris/" + builtInCourse;
			Resources.Register(GamePlayData.SelectedCourseFilePath, new TextAsset(System.Text.Encoding.UTF8.GetString(data)));
		}

		GameObject root = Inactive("Scene");
		scene = root.AddComponent<BasicSceneLogic>();
		CameraAnimation preStart = Add<CameraAnimation>("PreStart", root.transform);
		preStart.end0 = preStart.end1 = preStart.transform;
		preStart.cameraTarget = CameraTarget("PreStartTarget", root.transform);
		// Private fields of BasicSceneLogic, set by name through reflection.
		typeof(BasicSceneLogic).GetField("preStartCameraAnimation", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, preStart);
		CoinCounter counter = Fill(Add<CoinCounter>("CoinCounter", root.transform));
		counter.sizeAnimation = ScaleAnimation(counter);
		typeof(BasicSceneLogic).GetField("coinCounter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, counter);
		scene.playable = Playable();
		scene.editor = Prefab<Transform>("Test/Editor", Inactive("Editor")).gameObject;
		scene.courses = Prefab<Transform>("Test/Courses", Inactive("Courses")).gameObject;
		scene.assetDataMap = assets;
		scene.SceneObjectTemplate = SceneObjectTemplate();
		// Gives any remaining plain fields of the scene an object before activation.
		Fill(scene);
		root.SetActive(true);

		// The playable's MainLogic only exists once the scene is active, so these lookups must
		// come after activation.
		main = Object.FindObjectOfType<MainLogic>();
		course = main.courseManager;
		endWindow = (CourseEndWindow)main.courseEndWindows[0];
	}
}
