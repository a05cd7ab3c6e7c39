/*
 * Drives one course sheet in the selection list. Initialize loads the course file and the player's
 * stats for it, then fills times, error points, record stars and the difficulty badge. Launch,
 * edit and delete are forwarded to the owning CourseSelectionLogic, with popups for locked
 * courses, a missing target time, or editing a course that has been played. The owner decides lock
 * state through SetPlayable and scales the difficulty bar against the largest asset count in the
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

public class CourseInfo : MonoBehaviour
{
	public GameObject[] disabledOnLockObjects;

	public Button launchButton;
	public Button deleteButton;
	public Button editButton;

	public Text recordTimeText;
	public Text completionTimeText;
	public Text completionTimeTargetText;

	public Text errorPointsText;
	public Text recordErrorPointsText;
	public Text indexText;
	public Text debugFilePathText;
	public Image[] stars;
	public Image courseLockedImage;

	public Image courseBadgeImage;
	public Sprite courseBadgeA;
	public Sprite courseBadgeTutorial;
	public Sprite courseBadgeE;
	public Sprite CourseBadgeGp;
	public Sprite CourseBadgeL;
	public Sprite CourseBadgeM;
	public Sprite CourseBadgeS;

	public Scrollbar difficultyScrollBar;
	public string missingTargetTimeInfoLocaId;
	public string warningEditPlayedCourseLocaId;
	public string lockedCourseLocaId;

	private CourseSelectionLogic courseSelectionLogic;
	public bool IsPlayable { get; private set; }

	private float completionTime;
	private float recordTime;
	private int recordStarCount;
	private int starCount;
	public int StarCount => starCount;
	public int RecordStarCount => recordStarCount;

	private int recordErrorPoints;
	private int errorPoints;

	public float CompletionTime => completionTime;
	/// <summary>
	/// -1 when the course data has no asset array.
	/// </summary>
	public int AssetCount => courseData.CourseAssets == null ? -1 : courseData.CourseAssets.Length;

	public string FilePath { get; private set; }

	public TutorialStep firstCourseTutorial;

	public void Initialize(CourseSelectionLogic owner, string folderPath, string fileName)
	{
		// Plain concatenation, so folderPath must end with a separator; both callers pass one with
		// a trailing slash.
		FilePath = folderPath + fileName;
		courseData = new CourseData(FilePath);
		if(courseData.LoadRawData())
		{
			// The target time is only shown when the raw data loaded and the target is positive.
			if(courseData.CompletionTimeTarget > 0 )
			{
				completionTimeTargetText.text = courseData.CompletionTimeTarget.ToString("F3");
			}
		}

		courseSelectionLogic = owner;

		GameData.GetCourseUserStats(FilePath, out completionTime, out recordTime, out starCount, out recordStarCount, out recordErrorPoints, out errorPoints);
		// Clamped to 0–3 because the value indexes the stars image array below.
		recordStarCount = Mathf.Clamp(recordStarCount, 0, 3);

		deleteButton.gameObject.SetActive(GamePlayData.IsUserCourse);
		editButton.gameObject.SetActive(GamePlayData.IsUserCourse);

		// A negative completion time means the course has not been completed, so the field is
		// hidden.
		if(completionTime < 0 )
		{
			completionTimeText.gameObject.SetActive(false);
		}
		else
		{
			completionTimeText.text = completionTime.ToString("F3");
		}

		// Without a record time, error points and record error points are hidden too.
		if(recordTime < 0 )
		{
			recordTimeText.gameObject.SetActive(false);
			errorPointsText.gameObject.SetActive(false);
			recordErrorPointsText.gameObject.SetActive(false);
		}
		else
		{
			recordTimeText.text = recordTime.ToString("F3");
			errorPointsText.text = errorPoints.ToString();
			recordErrorPointsText.text = recordErrorPoints.ToString();
		}

		for (int i = 0; i < recordStarCount; i++)
		{
			stars[i].enabled = true;
		}

		for (int i = recordStarCount; i < stars.Length; i++)
		{
			stars[i].enabled = false;
		}

		// User courses carry no difficulty badge.
		if(GamePlayData.IsUserCourse)
		{
			courseBadgeImage.gameObject.SetActive(false);
		}
		else
		{
			SetDifficultySprite(courseData.DifficultyCode);
		}

		UpdateCourseIndex();
	}

	public void SetDifficultyBar(int referenceAssetCount)
	{
		// Normalised so the course with the most assets fills the bar, for example 11 assets
		// against a reference of 21 gives 10 / 20 = 0.5. With a reference of 1 the bar is empty.
		difficultyScrollBar.size = (float)(AssetCount - 1) / Mathf.Max(referenceAssetCount - 1, 1);
	}

	public void UpdateCourseIndex()
	{
		indexText.text = transform.GetSiblingIndex().ToString();
	}

	public void OnLaunch()
	{
		if(IsPlayable)
		{
			// A negative target time blocks launching and shows an error instead.
			if(courseData.CompletionTimeTarget < 0 )
			{
				MessagePopup messagePopup = courseSelectionLogic.popupManager.OpenPopupWindow("MessagePopup") as MessagePopup;
				messagePopup.SetData("ERROR", LocaManager.GetString(missingTargetTimeInfoLocaId));
				return;
			}

			firstCourseTutorial.SetCompleted();

			TutorialManager.CloseTutorial();
			GamePlayData.IsEditorTesting = false;
			courseSelectionLogic.LaunchCourse(this);
		}
		else
		{
			MessagePopup messagePopup = courseSelectionLogic.popupManager.OpenPopupWindow("MessagePopup") as MessagePopup;
			messagePopup.SetData(string.Empty, LocaManager.GetString(lockedCourseLocaId));
			return;
		}
	}

	public void OnEdit()
	{
		// Editing a course that already has a completion time asks for confirmation first, because
		// OnEditWarningCallback deletes its stats on OK.
		if(completionTime > Mathf.Epsilon)
		{
			messagePopup = courseSelectionLogic.popupManager.OpenPopupWindow("MessagePopup") as MessagePopup;
			messagePopup.SetCallback(OnEditWarningCallback);
			messagePopup.SetData("WARNING", LocaManager.GetString(warningEditPlayedCourseLocaId), true);
			return;
		}

		courseSelectionLogic.EditCourse(this);
	}

	public void SetDifficultySprite(string difficultyBadgeID)
	{
		Sprite sprite = null;
		// Codes not listed here leave the badge sprite null.
		switch(difficultyBadgeID)
		{
			case "A":
				sprite = courseBadgeA;
				break;
			case "E":
				sprite = courseBadgeE;
				break;
			case "Gp":
				sprite = CourseBadgeGp;
				break;
			case "L":
				sprite = CourseBadgeL;
				break;
			case "M":
				sprite = CourseBadgeM;
				break;
			case "S":
				sprite = CourseBadgeS;
				break;
			case "tutorial":
				sprite = courseBadgeTutorial;
				break;
		}

		courseBadgeImage.sprite = sprite;
	}

	/// <summary>
	/// MessagePopup reports 1 from OkClicked and 0 from CancelClicked. Stats are reset and the
	/// editor opened only on OK.
	/// </summary>
	void OnEditWarningCallback(int result)
	{
		const int cancelButton = 0;
		const int okButton = 1;

		if(result == cancelButton)
		{
			courseSelectionLogic.popupManager.ClosePopupWindow(messagePopup.PopupIdentifier);
		}

		if(result == okButton)
		{
			GameData.DeleteCourseStats(FilePath);
			courseSelectionLogic.EditCourse(this);
		}
	}

	public void OnDelete()
	{
		courseSelectionLogic.DeleteCourse(this);
	}

	private CourseData courseData;
	private MessagePopup messagePopup;

	/// <summary>
	/// Locked sheets show the lock image and deactivate every object in disabledOnLockObjects;
	/// unlocking reverses both.
	/// </summary>
	public void SetPlayable(bool value)
	{
		IsPlayable = value;

		courseLockedImage.enabled = !value;

		for (int i = 0; i < disabledOnLockObjects.Length; i++)
		{
			disabledOnLockObjects[i].SetActive(value);
		}
	}
}
