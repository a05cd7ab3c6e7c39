/*
 * Runs one play session of an obstacle course. Start builds the course and shows the user's best
 * time, StartGame spawns a fresh player and opens the game windows, and CountdownRoutine then
 * enables the player and starts the stopwatch. The course component stays disabled from Start
 * until StartGame, so its timeout check does not run before play. Windows for playing and for the
 * course end are opened or closed in groups. Leaving returns to the editor when testing from it,
 * and to course selection otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MainLogic : MonoBehaviour 
{
	[System.Serializable]
	public class CourseTutorial
	{
		public TutorialStep tutorialStep;
		public string course;
	}

	public PlayerController Player
	{
		get; private set;
	}

	public Controller GameController;
	public PlayerCamera FollowCamera;
	public Stopwatch stopWatch;

	public ObstacleCourse courseManager;

	public AudioSource gameStartSound;

	public float secondsBeforeGameStart = 1;
	public int countDownSeconds = 1;

	public UICountdown countdowner;

	public GameObject startButton;
	public UIWindow[] windows;
	public UIWindow[] courseEndWindows;
	public UIWindow targetTimeWindow;
	public Text courseRecordText;

	public CourseTutorial[] courseTutorials;

	void Start()
	{
		courseManager.BuildCourse();
		courseManager.enabled = false;

		int t;
		float f;
		float record;
		int stars;
	    // Only the float record is used; all three int outputs land in the same throwaway t.
	    GameData.GetCourseUserStats(BasicSceneLogic.CurrentCourseData.FilePath, out f, out record, out stars, out t, out t, out t);
		// A record of 0 or less leaves the text at its default; otherwise a record of 12.3456
		// shows as 12.346.
		if (record > 0)
		{
			courseRecordText.text = record.ToString("F3");
		}
		
		// Force-closes the game windows and both end-window sets, target-time and course-end, so
		// the scene starts with none of them open.
		SetGameWindows(false, true);
		SetGameEndWindows(false, false, true);
		SetGameEndWindows(false, true, true);

		if (GamePlayData.IsEditorTesting)
		{
			StartGame();
		}
		else
		{
			FollowCamera.UpdateFromController(false, false, 0f, 0f, 0f, false);
			FollowCamera.SetControlOptions(BasicSceneLogic.PreStartCameraAnimation.cameraTarget, null);
		}


        // Lets BasicSceneLogic send its return action down the same path as Escape.
        BasicSceneLogic.OnReturnCallback = OnReturn;
	}

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnReturn();
        }
    }
	
	public void SetGameEndWindows(bool value, bool isEditor)
	{
		SetGameEndWindows(value, isEditor, false);
	}

	public void SetGameWindows(bool value)
	{
		SetGameWindows(value, false);
	}

	/// <summary>
	/// editor selects the single target-time window used when testing from the editor; otherwise
	/// every course-end window is opened or closed together. force is passed unchanged to each
	/// window.
	/// </summary>
	public void SetGameEndWindows(bool value, bool editor, bool force)
	{
		if (editor)
		{
			if (value)
			{
				targetTimeWindow.Open(force);
			}
			else
			{
				targetTimeWindow.Close(force);
			}
		}
		else
		{
			if (value)
			{
				for (int i = 0; i < courseEndWindows.Length; i++)
				{
					courseEndWindows[i].Open(force);
				}
			}
			else
			{
				for (int i = 0; i < courseEndWindows.Length; i++)
				{
					courseEndWindows[i].Close(force);
				}
			}
		}

	}

	public void SetGameWindows(bool value, bool force)
	{
		if (value)
		{
			for (int i = 0; i < windows.Length; i++)
			{
				windows[i].Open(force);
			}
		}
		else
		{
			for (int i = 0; i < windows.Length; i++)
			{
				windows[i].Close(force);
			}
		}
	}

	public void StartGame()
	{
		TutorialStep tutorialToPlay = null;
		// The first entry whose course matches the selected course path wins. With no match,
		// tutorialToPlay stays null and CountdownRoutine uses a timed delay instead.
		for (int i = 0; i < courseTutorials.Length; i++)
		{
			if (courseTutorials[i].course == GamePlayData.SelectedCourseFilePath)
			{
				tutorialToPlay = courseTutorials[i].tutorialStep;
				TutorialManager.SetTutorial(tutorialToPlay);
				break;
			}
		}

		BasicSceneLogic.StopMusic();
		startButton.SetActive(false);
        SetGameWindows(true);

		Player = GameObject.FindObjectOfType<PlayerController>();
		
		// Any player already in the scene is removed, so a new one is spawned at the course's
		// spawn point.
		if (Player != null)
		{
			FollowCamera.SetControlOptions(null, null);
			// Destroy is deferred to the end of the frame, so Player is cleared for the spawn
			// branch below.
			GameObject.Destroy(Player.gameObject);
			Player = null;
		}
			
		if (Player == null && courseManager.playerSpawn != null)
		{
			Player = courseManager.playerSpawn.SpawnPlayer(this.transform.parent);
		}
		
		if (Player != null)
		{
			Player.Initialize(GameController, BasicSceneLogic.SceneSpecificHoofParticles);
			// The player stays disabled until the countdown finishes.
			Player.enabled = false;

			HorseCustomization hc = Player.GetComponent<HorseCustomization>();
			if (hc != null)
			{
				hc.ApplyMaterials(GamePlayData.horseMaterials);
			}

			FollowCamera.UpdateFromController(false, false, 0f, 0f, 0f, true);
			FollowCamera.SetControlOptions(Player.CamOptions, null);
		}
		else
		{
			Debug.LogError("PlayerController is missing");
		}
		
		// Without a countdowner the player is enabled at once, and the stopwatch is not started
		// here.
		if (countdowner != null)
		{
			StartCoroutine(CountdownRoutine(tutorialToPlay));
		}
		else
		{
			Player.enabled = true;
		}
		
		courseManager.enabled = true;
	}

	private void BatchObstacles()
	{
		MeshFilter[] meshes = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<MeshFilter>(true);

		Dictionary<string, List<GameObject>> combineGroups = new Dictionary<string, List<GameObject>>();

		for (int i = 0; i < meshes.Length; i++)
		{
			if (meshes[i].gameObject.layer == ObstaclePiece.Layer)
			{
				continue;
			}

			MeshRenderer mr = meshes[i].GetComponent<MeshRenderer>();

			List<GameObject> meshGroup;
			if (combineGroups.TryGetValue(mr.sharedMaterial.name, out meshGroup))
			{
				meshGroup.Add(meshes[i].gameObject);
			}
			else
			{
				meshGroup = new List<GameObject>(1);
				meshGroup.Add(meshes[i].gameObject);

				combineGroups.Add(mr.sharedMaterial.name, meshGroup);
			}
		}

		List<GameObject> leftOvers = new List<GameObject>();

		foreach (string key in combineGroups.Keys)
		{
			List<GameObject> group = combineGroups[key];

			if (group.Count < 2)
			{
				leftOvers.AddRange(group);
				continue;
			}

			GameObject combink = new GameObject(key);
			combink.transform.SetParent(BasicSceneLogic.ObstacleRoot.transform);
			combink.transform.localPosition = Vector3.zero;
			combink.transform.localRotation = Quaternion.identity;

			StaticBatchingUtility.Combine(group.ToArray(), combink);
		}

		if (leftOvers.Count > 1)
		{
			GameObject combinkLonely = new GameObject("sadLonelyFuckers");
			combinkLonely.transform.SetParent(BasicSceneLogic.ObstacleRoot.transform);
			combinkLonely.transform.localPosition = Vector3.zero;
			combinkLonely.transform.localRotation = Quaternion.identity;

			StaticBatchingUtility.Combine(leftOvers.ToArray(), combinkLonely);
		}
		

	}
	
	/// <summary>
	/// Waits while the tutorial is open and not completed, or, when there is no tutorial, waits
	/// secondsBeforeGameStart of real time. Editor testing then skips the countdown and the start
	/// sound. Realtime waits keep running when Time.timeScale is 0.
	/// </summary>
	IEnumerator CountdownRoutine(TutorialStep tutorialToPlay)
	{
		if (tutorialToPlay != null)
		{
			while (tutorialToPlay.IsOpen && !tutorialToPlay.IsCompleted)
			{
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSecondsRealtime(secondsBeforeGameStart);	
		}
		
		if (!GamePlayData.IsEditorTesting)
		{
			countdowner.gameObject.SetActive(true);
			countdowner.StartCountdown(countDownSeconds);
			
			while (!countdowner.countdownFinished)
			{
				yield return null;
			}
			
			gameStartSound.Play();		
		}

		Player.enabled = true;
		stopWatch.StartTime();
	}

	IEnumerator DelayedReset(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		
		BasicSceneLogic.SetPlayableMode();
	}

	IEnumerator DelayedCourseSelection(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		
		BasicSceneLogic.SetCourseSelectionMode();
	}

	/// <summary>
	/// Closes any tutorial first, then switches to playable mode after delay seconds of real time.
	/// </summary>
	public void ResetCourse(float delay)
	{
		TutorialManager.CloseTutorial();

		StartCoroutine(DelayedReset(delay));
	}

	public void OnReturn()
	{
		if (GamePlayData.IsEditorTesting)
		{
			SwitchToEditor();
		}
		else
		{
			SwitchToCourseSelectionScreen(0f);
		}
	}

	public void SwitchToEditor()
	{
		BasicSceneLogic.SetEditorMode();
	}

	/// <summary>
	/// Loads the separate SelectionScreen scene through SceneLoader. SwitchToCourseSelectionScreen,
	/// by contrast, only changes the BasicSceneLogic mode after a delay.
	/// </summary>
	public void SwitchToSelectionScreen(float delay)
	{
        SceneLoader.Instance.LoadScene("SelectionScreen", delay);
	}

	public void SwitchToCourseSelectionScreen(float delay)
	{
		StartCoroutine(DelayedCourseSelection(delay));
	}
}
