/*
 * Tracks progress through an obstacle course. BuildCourse collects the obstacles under the
 * obstacle root in hierarchy order, numbers them and marks the first as the next jump. TryJump,
 * called by sensors, advances only when the jumped obstacle is the expected one, moves the arrow
 * and indicator along, and ends the course after the last obstacle. LateUpdate ends the run once
 * the stopwatch passes twice the course's target time. The end routines pick a star rating, save
 * stats and open the end windows through MainLogic.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ObstacleCourse : MonoBehaviour 
{
	public const int groundLayer = 31;
	public static ObstacleCourse Instance
	{
		get; private set;
	}
	public PlayerSpawn playerSpawn
	{
		get; private set;
	}

	public MainLogic mainLogic;
	public CourseErrors courseErrors;

	public PopupManager popupManager;

	private MessagePopup messagePopup;
	public string overtimeGameOverLocaId;
	public string sorryLocaId;

	private bool outOfTime;

	public Stopwatch stopwatch;

	private Obstacle[] obstacles;
	public float endCourseDelay = 2f;
	/// <summary>
	/// Index of the next obstacle to jump: 0 at the start and obstacles.Length after the last jump.
	/// LastObstacle and NextObstacle return null outside the valid range.
	/// </summary>
	private int nextObstacleIndex;

	public Obstacle LastObstacle
	{
		get 
		{
			if (nextObstacleIndex >= 1 && nextObstacleIndex <= obstacles.Length)
			{
				return obstacles[nextObstacleIndex - 1];
			}

			return null;
		}
	}

	public Obstacle NextObstacle
	{
		get
		{
			if (nextObstacleIndex >= 0 && nextObstacleIndex < obstacles.Length)
			{
				return obstacles[nextObstacleIndex];
			}

			return null;
		}
	}

	void Awake()
	{
		ObstacleCourse.Instance = this;
	}

	void OnDestroy()
	{
		ObstacleCourse.Instance = null;
	}
	
	void LateUpdate()
	{
		// With a target of 40 seconds the run fails after 80. outOfTime latches, so the popup
		// opens only once.
		float timeLimit = BasicSceneLogic.CurrentCourseData.CompletionTimeTarget * 2;
		
		//Detect negative scenarios
		if (!GamePlayData.IsEditorTesting && !outOfTime && stopwatch.ElapsedTime > timeLimit)
		{
			outOfTime = true;
			stopwatch.StopTime();
			mainLogic.Player.SetControlOverride(-1,0, false);
			
			messagePopup = popupManager.OpenPopupWindow("MessagePopup") as MessagePopup;
			messagePopup.SetCallback(MessagePopupCallback);
			
			messagePopup.SetData(LocaManager.GetString(sorryLocaId), LocaManager.GetString(overtimeGameOverLocaId), false, string.Empty, string.Empty);
		}
	}
	
	public void BuildCourse()
	{
		playerSpawn = BasicSceneLogic.ObstacleRoot.GetComponentInChildren<PlayerSpawn>();
		if (playerSpawn == null)
		{
			Debug.LogError("spawn not found");
		}
		else
		{
			playerSpawn.marker.SetActive(false);
		}

		obstacles = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<Obstacle>();
		
		for (int i = 0; i < obstacles.Length; i++)
		{
			Obstacle obstacle = obstacles[i];
			
			obstacle.mode = EditorObjectAsset.Mode.playable;
			obstacle.Initialize();
			obstacle.jumpOrder = i;
			obstacle.HideUserInterface();
			
			SceneEditorObject sceneObject = obstacle.GetComponentInParent<SceneEditorObject>();
			// Only the last obstacle shows its goal object.
			sceneObject.goalObject.SetActive(i == obstacles.Length - 1);
		}
		
		if (NextObstacle != null)
		{
			JumpIndicator.Show();
			NextObstacle.ShowUserInterface();
		}
	}
	
	public void TryJump(Obstacle jumpedObstacle)
	{
		Obstacle facedObstacle = NextObstacle;
		Obstacle nextObstacle = nextObstacleIndex >= 0 && nextObstacleIndex + 1 < obstacles.Length ? obstacles[nextObstacleIndex + 1] : null;
		
		// Out-of-order jumps and repeat triggers of an obstacle already passed do nothing, because
		// only the current next obstacle's jumpOrder matches.
		if (facedObstacle != null &&
		    jumpedObstacle.jumpOrder == facedObstacle.jumpOrder)
		{
			if (jumpedObstacle.jumpOrder == obstacles.Length - 1)
			{
				stopwatch.StopTime();
				mainLogic.Player.SetControlOverride(0,0,false);
				
				StartCoroutine(OpenEndCoursePopupRoutine());
			}
			
			facedObstacle.HideUserInterface();
			
			if (nextObstacle != null)
			{
				JumpIndicator.Show();
				
				nextObstacle.ShowUserInterface();
			}
			else
			{
				SceneEditorObject sceneObject = facedObstacle.GetComponentInParent<SceneEditorObject>();
				sceneObject.goalObject.SetActive(false);
				
				JumpIndicator.Hide();
			}
			
			// The index advances last, so facedObstacle and nextObstacle above still refer to the
			// obstacles as they stood before this jump.
			nextObstacleIndex++;
			
		}
	}

	/// <summary>
	/// Any popup result leads back to course selection.
	/// </summary>
	void MessagePopupCallback(int result)
	{
		mainLogic.SwitchToCourseSelectionScreen(0f);
	}

	System.Collections.IEnumerator OpenEndCoursePopupRoutine()
	{
		yield return new WaitForSecondsRealtime(0.5f);
		mainLogic.Player.SetControlOverride(-1,0f,false);

		yield return new WaitForSecondsRealtime(endCourseDelay);

		if (GamePlayData.IsEditorTesting)
		{
			StartCoroutine(OpenEndWindow(0));
		}
		else
		{
			// Three stars with no errors; two when dropped pieces are under half of the course's
			// assets minus one; otherwise one. With 10 assets, 4 drops gives 4/9 = 0.44 and two
			// stars, while 5 drops gives 0.56 and one star.
			int starResult = 1;
			if (courseErrors.TotalErrors == 0)
			{
				starResult = 3;
			}
			else if ((float)courseErrors.ObstaclePiecesDropped / (BasicSceneLogic.CurrentCourseData.CourseAssets.Length - 1) < 0.5f)
			{
				starResult = 2;
			}
			
			BasicSceneLogic.SetPublicCheering(starResult);
			mainLogic.Player.RunCourseEndAnimation();
			
			TrackingEvents.CourseFinishedEvent(GamePlayData.SelectedLocationName, GamePlayData.IsUserCourse, GamePlayData.CourseIndex, starResult, mainLogic.Player.BrakeInputs);
			
			StartCoroutine(OpenEndWindow(starResult));
		}

	}

	System.Collections.IEnumerator OpenEndWindow(int starResult)
	{
		// A mouse click skips the wait for the course-end animation.
		while (mainLogic.Player.IsAnimatingCourseEnd && !Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		if (GamePlayData.IsEditorTesting)
		{
			mainLogic.SetGameEndWindows(true, true);
		}
		else
		{
			// Stats are saved only outside editor testing.
			GameData.SetCourseUserStats(GamePlayData.SelectedCourseFilePath, stopwatch.ElapsedTime, starResult, (int)courseErrors.TotalErrors, false);
			
			mainLogic.SetGameEndWindows(true, false);
		}

		mainLogic.SetGameWindows(false);
	}
}
