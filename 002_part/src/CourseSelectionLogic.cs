/*
 * Builds the course selection list for the chosen location. Built-in courses come from text
 * resources ordered by a numeric file name prefix and are unlocked one by one. User courses come
 * from a per-location folder under persistent data, ordered by creation time, and are all
 * playable. The list is scrolled to the last played course, and each sheet's launch, edit and
 * delete requests are handled here. Loading a course writes the choice into the shared
 * GamePlayData and switches the scene mode.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CourseSelectionLogic : MonoBehaviour
{
	public PlayerCamera mainCamera;
	public PopupManager popupManager;
	public TutorialStep editorTutorialStep;

	public ScrollRect coursesList;

	public Text locationText;
	public Transform coursesRoot;
	public CourseInfo courseSheetPrefab;

	public GameObject newCourseButton;

	public Image locationImage;

	[Serializable]
	public struct LocationSprite
	{
		public string locationName;
		public Sprite locationSprite;
	}

	public LocationSprite[] locationSprites;

	public string fileDeleteConfirmationLocaId;
	public string fileDeleteErrorLocaId;

	/// <summary>
	/// Sheet awaiting delete confirmation; set by DeleteCourse and read in the popup callback.
	/// </summary>
	private CourseInfo courseToDelete;

	public RectTransform courseListContentRect = null;
	public HorizontalLayoutGroup courseListLayoutGroup = null;

	private void Awake()
	{
		if(!string.IsNullOrEmpty(GamePlayData.SelectedLocationName))
		{
			for (int i = 0; i < locationSprites.Length; i++)
			{
				LocationSprite locationSprite = locationSprites[i];
				// Location names match case-insensitively; if several entries match, the last
				// one's sprite is used.
				if(locationSprite.locationName.Equals(GamePlayData.SelectedLocationName, System.StringComparison.OrdinalIgnoreCase))
				{
					locationImage.sprite = locationSprite.locationSprite;
				}
			}
		}

		locationText.text = GamePlayData.SelectedLocationName;

		if (GamePlayData.IsUserCourse)
		{
			LoadUserCourses();
		}
		else
		{
			newCourseButton.SetActive(false);
			LoadSystemCourses();
		}

		// Lets the shared scene logic return to the selection screen from here.
		BasicSceneLogic.OnReturnCallback = LoadSelectionScreen;
	}

	private void Start()
	{
		mainCamera.UpdateFromController(false, false, 0, 0, 0);
		mainCamera.SetControlOptions(BasicSceneLogic.CourseSelectionCameraAnimation.cameraTarget);

		var firstChild = coursesList.GetComponentInChildren<CourseInfo>();
		if(firstChild != null)
		{
			TutorialManager.SetTutorial(firstChild.firstCourseTutorial);
		}

		string courseSelectionKey = GamePlayData.SelectedLocationName;
		if (GamePlayData.IsUserCourse)
		{
			// User course positions are stored under the location name plus "_editor", matching
			// the key LoadCourse writes.
			courseSelectionKey += "_editor";
			TutorialManager.SetTutorial(editorTutorialStep);
			StartCoroutine(SetListIndex(GameData.GetLatPlayedCourseIndex(courseSelectionKey)));
		}
		else
		{
			// Built-in lists scroll to the entry before the stored index; the coroutine clamps the
			// result to 0.
			StartCoroutine(SetListIndex(GameData.GetLatPlayedCourseIndex(courseSelectionKey) - 1));
		}
	}

	IEnumerator SetListIndex(int index)
	{
		// Waits one frame so the sheets created in Awake have been laid out before their rects are
		// read.
		yield return null;
		index = Mathf.Clamp(index, 0, courseListContentRect.childCount - 1);

		var currentRectChild = courseListContentRect.transform.GetChild(index).GetComponent<RectTransform>();
		float containerWidth = courseListContentRect.rect.width;
		// Centre of the target sheet divided by the scrollable width. Example: content 2000,
		// viewport 800, sheet at x 600 with width 200 gives 700 / 1200 ≈ 0.58.
		float currentPercentage = (currentRectChild.localPosition.x + currentRectChild.rect.width / 2) / (containerWidth - coursesList.viewport.rect.width);

		coursesList.horizontalNormalizedPosition = currentPercentage;
		yield break;
	}

	private void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			LoadSelectionScreen();
		}
	}


	private void LoadSystemCourses()
	{
		string folder = "Courses/" + GamePlayData.SelectedLocationName + "/";
		TextAsset[] listcourseFiles = Resources.LoadAll<TextAsset>(folder);

		bool isPlayable = false;
		int numOfAssets = 0;


		CourseInfo[] tempSort = new CourseInfo[listcourseFiles.Length];

		for(int i = 0; i < listcourseFiles.Length; i++)
		{
			TextAsset file = listcourseFiles[i];
			// File names are expected as "<index>_<name>"; for example, "3_Forest" goes into slot
			// 3.
			int underscoreIndex = file.name.IndexOf('_');
			string indexString = file.name.Substring(0, underscoreIndex);
			int index;
			if (int.TryParse(indexString, out index))
			{
				// On a duplicate index, the first file keeps the slot and the duplicate is only
				// logged.
				if(tempSort[index] == null)
				{
					CourseInfo courseInfo = Instantiate(courseSheetPrefab);
					tempSort[index] = courseInfo;
					courseInfo.name = file.name;
				}
				else
				{
					Debug.LogError(string.Format("Courses with same index found at index: {0}", index));
				}

			}
			else
			{
				Debug.LogError(string.Format("Course {0} has invalid index {1}", file.name, indexString));
			}
		}

		// Parents and initialises the sheets in index order. A sheet is unlocked only when the
		// previous course's record has at least 2 stars; the first is always playable.
		for(int i = 0; i < tempSort.Length; i++)
		{
			var courseInfo = tempSort[i];
			courseInfo.transform.SetParent(coursesRoot, false);
			courseInfo.Initialize(this, folder, courseInfo.name);
			if ( numOfAssets < courseInfo.AssetCount )
			{
				numOfAssets = courseInfo.AssetCount;
			}

			if ( i > 0)
			{
				isPlayable = tempSort[i - 1].RecordStarCount > 1;
				courseInfo.SetPlayable(isPlayable);
			}
			else
			{
				courseInfo.SetPlayable(true);
			}
		}

		// Done in a separate pass because the largest asset count is only known after every sheet
		// has been initialised.
		foreach (var courseInfo in tempSort)
		{
			courseInfo.SetDifficultyBar(numOfAssets);
		}
	}

	/// <summary>
	/// Orders files oldest first by creation time.
	/// </summary>
	static int CompareFileDates(FileInfo f1, FileInfo f2)
	{
		if(f1.CreationTime < f2.CreationTime)
		{
			return -1;
		}
		else if(f1.CreationTime > f2.CreationTime)
		{
			return 1;
		}

		return 0;
	}

	private void LoadUserCourses()
	{
		string rootFolder = Application.persistentDataPath + "/" + GamePlayData.SelectedLocationName + "/";
		var directoryInfo = new DirectoryInfo(rootFolder);

		if(directoryInfo.Exists)
		{
			var courseFiles = new List<FileInfo>(directoryInfo.GetFiles());
			courseFiles.Sort(CompareFileDates);

			for(int i = 0; i < courseFiles.Count; i++)
			{
				var file = courseFiles[i];
				var courseInfo = Instantiate(courseSheetPrefab, coursesRoot, false);
				courseInfo.name = file.Name;
				courseInfo.Initialize(this, rootFolder, file.Name);
				courseInfo.SetPlayable(true);
			}
		}
		else
		{
			// A missing folder is created so later saves have a place to go; the list stays empty.
			DirectoryInfo info = Directory.CreateDirectory(rootFolder);

			if(!info.Exists)
			{
				Debug.LogError("could not create directory");
			}
		}
	}

	private void OnDeletePopupButtonResult(int result)
	{
		const int OkButton = 1;

		bool hasFileErrors = false;

		// Only the OK button (1) deletes; any other result leaves the file and sheet untouched.
		if (result == OkButton && courseToDelete != null)
		{
			try
			{
				if(File.Exists(courseToDelete.FilePath))
				{
					File.Delete(courseToDelete.FilePath);
				}
			}
			catch(Exception e)
			{
				var messagePopup = popupManager.OpenPopupWindow(null, "MessagePopup") as MessagePopup;
				messagePopup.SetData("ERROR", LocaManager.GetString(fileDeleteErrorLocaId) + e.Message, true);
				hasFileErrors = true;
			}

			if(!hasFileErrors)
			{
				GameData.DeleteCourseStats(courseToDelete.FilePath);

				courseToDelete.transform.SetParent(null);
				// DestroyImmediate, not Destroy, so the removed sheet is gone before the remaining
				// sheets are collected and renumbered below.
				DestroyImmediate(courseToDelete.gameObject);

				CourseInfo[] courseInfos = coursesRoot.GetComponentsInChildren<CourseInfo>();
				foreach (var info in courseInfos)
				{
					info.UpdateCourseIndex();
				}
			}
		}
	}

	/// <summary>
	/// Writes the selection into the shared GamePlayData before switching mode. The sibling index
	/// is stored as the last played course: always under the "_editor" key when editing, and for
	/// play only when the course is a user course.
	/// </summary>
	private void LoadCourse(CourseInfo courseInfo, bool isEditor)
	{
		GamePlayData.SelectedCourseFilePath = courseInfo.FilePath;
		GamePlayData.IsEditor = isEditor;
		GamePlayData.IsCourseSelection = false;
		GamePlayData.CourseIndex = courseInfo.transform.GetSiblingIndex();

		if(isEditor)
		{
			GameData.SetLastPlayedCourseIndex(GamePlayData.SelectedLocationName + "_editor",courseInfo.transform.GetSiblingIndex());

			GamePlayData.SavedUserFileName = Path.GetFileNameWithoutExtension(courseInfo.FilePath);
			BasicSceneLogic.SetEditorMode();
		}
		else
		{
			GameData.SetLastPlayedCourseIndex(GamePlayData.SelectedLocationName + (GamePlayData.IsUserCourse ? "_editor" : string.Empty), courseInfo.transform.GetSiblingIndex());

			BasicSceneLogic.SetPlayableMode();
		}
	}

	public void LaunchCourse(CourseInfo courseInfo)
	{
		LoadCourse(courseInfo, false);
	}

	public void EditCourse(CourseInfo courseInfo)
	{
		LoadCourse(courseInfo, true);
	}

	public void DeleteCourse(CourseInfo courseInfo)
	{
		courseToDelete = courseInfo;

		var confirmDelete = popupManager.OpenPopupWindow(OnDeletePopupButtonResult, "MessagePopup", false) as MessagePopup;
		confirmDelete.SetData("WARNING", LocaManager.GetString(fileDeleteConfirmationLocaId), true);
	}

	public void LoadSelectionScreen()
	{
		SceneLoader.Instance.LoadScene("SelectionScreen");
	}

	/// <summary>
	/// Starts the editor on a new course by clearing the selected path and saved name.
	/// </summary>
	public void LoadEditor()
	{
		editorTutorialStep.SetCompleted();
		GamePlayData.SelectedCourseFilePath = string.Empty;
		GamePlayData.SavedUserFileName = string.Empty;
		GamePlayData.IsEditor = true;

		BasicSceneLogic.SetEditorMode();

		TrackingEvents.StartEditorSession();
	}
}
