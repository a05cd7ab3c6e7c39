/*
 * Switches the scene among playable, editor and course-selection modes. Each switch destroys the
 * current mode prefab instance, creates a new one, and turns audio sources and UI roots on or off.
 * Awake picks the first mode from GamePlayData flags, and it loads the selected course first
 * unless course selection is active. Loaded obstacles become children of obstacleRoot, and the
 * save methods and counters read them back from there. Every static member goes through the
 * instance field, which Awake sets, so none of them work before Awake has run.
 */
using UnityEngine;

public class BasicSceneLogic : MonoBehaviour
{
	public enum PlayMode
	{
		None,
		Playable,
		Editor,
		CourseSelection
	}

	public delegate void ReturnButtonDelegate();

	/// <summary>
	/// Called by OnReturnButtonClicked. While it is null, the return button does nothing.
	/// </summary>
	public static BasicSceneLogic.ReturnButtonDelegate OnReturnCallback;

	/// <summary>
	/// Assigned in Awake and read by every static member of this class.
	/// </summary>
	private static BasicSceneLogic instance;

	[SerializeField]
	private GameObject obstacleRoot;

	[SerializeField]
	private CameraAnimation preStartCameraAnimation;

	[SerializeField]
	private CameraAnimation courseSelectionCameraAnimation;

	[SerializeField]
	private ParticleSystem hoofParticles;

	[SerializeField]
	private Animator publicCheeringAnimator;

	[SerializeField]
	private GameObject extraUI;

	[SerializeField]
	private GameObject extraUIEditor;

	[SerializeField]
	private GameObject tutorialManager;

	[SerializeField]
	private UIWindow coinCounter;

	[SerializeField]
	private GameObject coinImage;

	[SerializeField]
	private AudioSource courseSelectionMusic;

	[SerializeField]
	private AudioSource atmoSound;

	[SerializeField]
	private AudioSource editorAtmoSound;

	[SerializeField]
	private AudioSource cheerSound1;

	[SerializeField]
	private AudioSource cheerSound2;

	public GameObject playable;

	public GameObject editor;

	public GameObject courses;

	public AssetsDictionary assetDataMap;

	public SceneEditorObject SceneObjectTemplate;

	public string fallBackCourse = "Courses/Paris/EParcours1";

	/// <summary>
	/// The playable, editor or courses prefab clone for the current mode. DestroyCurrent removes it
	/// before a new one is made.
	/// </summary>
	private GameObject currentInstantiated;

	private CourseData currentCourseData;

	/// <summary>
	/// True once obstacles for currentCourseData exist under obstacleRoot, or after SaveNewCourse.
	/// Mode setters reload the course only when this is false, so switching between editor and play
	/// keeps unsaved edits instead of rereading the file.
	/// </summary>
	private bool hasCourse;

	/// <summary>
	/// DestroyCurrent puts tutorialManager back under this parent. If it had been moved under the
	/// mode instance, it would otherwise be destroyed along with that instance.
	/// </summary>
	private Transform tutorialManagerOriginalParent;

	public static int SceneObjectsCount
	{
		get
		{
			// Counts direct children only, so each placed obstacle counts once however many child
			// objects it has.
			return instance.obstacleRoot.transform.childCount;
		}
	}

	public static GameObject ObstacleRoot
	{
		get
		{
			return instance.obstacleRoot;
		}
	}

	public static GameObject CoinImage
	{
		get
		{
			return instance.coinImage;
		}
	}

	public static CameraAnimation PreStartCameraAnimation
	{
		get
		{
			return instance.preStartCameraAnimation;
		}
	}

	public static CameraAnimation CourseSelectionCameraAnimation
	{
		get
		{
			return instance.courseSelectionCameraAnimation;
		}
	}

	public static ParticleSystem SceneSpecificHoofParticles
	{
		get
		{
			return instance.hoofParticles;
		}
	}

	public static CourseData CurrentCourseData
	{
		get
		{
			return instance.currentCourseData;
		}
	}

	private void Awake()
	{
		// Captured before any mode setter runs, because each setter calls DestroyCurrent, which
		// reparents to this value.
		tutorialManagerOriginalParent = tutorialManager.transform.parent;
		// Must be set before the mode setters below, since they are static and reach every field
		// through instance.
		instance = this;
		if (GamePlayData.IsCourseSelection)
		{
			SetCourseSelectionMode();
			return;
		}
		LoadCourse();
		if (GamePlayData.IsEditor)
		{
			SetEditorMode();
		}
		else
		{
			SetPlayableMode();
		}
	}

	private void OnDestroy()
	{
		// Drops the course data reference when the scene object goes away.
		currentCourseData = null;
		TrackingEvents.StopLocationSession();
	}

	/// <summary>
	/// An empty or null path leaves no course and hasCourse false, so later mode switches try to
	/// load again. Each ObstacleData becomes a clone of SceneObjectTemplate under obstacleRoot,
	/// placed by local position and Euler angles, which then loads the asset looked up by name in
	/// assetDataMap.
	/// </summary>
	private void LoadCourse()
	{
		if (string.IsNullOrEmpty(GamePlayData.SelectedCourseFilePath))
		{
			currentCourseData = null;
			hasCourse = false;
			return;
		}
		currentCourseData = new CourseData(GamePlayData.SelectedCourseFilePath);
		currentCourseData.LoadRawData();
		for (int i = 0; i < currentCourseData.CourseAssets.Length; i++)
		{
			ObstacleData obstacleData = currentCourseData.CourseAssets[i];
			EditorObjectAsset asset = assetDataMap.GetAsset(obstacleData.ObstacleAssetName);
			SceneEditorObject sceneEditorObject = Object.Instantiate(SceneObjectTemplate, ObstacleRoot.transform);
			// Replaces the "(Clone)" suffix Unity appends, so clones keep the template's name.
			sceneEditorObject.name = SceneObjectTemplate.name;
			sceneEditorObject.transform.localPosition = obstacleData.Position;
			sceneEditorObject.transform.localRotation = Quaternion.Euler(obstacleData.Rotation);
			sceneEditorObject.MyAsset = asset;
			sceneEditorObject.LoadAsset();
		}
		hasCourse = true;
	}

	private void DestroyCourse()
	{
		// Clears the editor command history together with the objects.
		EditorCommands.ClearCommands();
		// Always takes child 0 and uses DestroyImmediate. Destroy is deferred to the end of the
		// frame, so childCount would never drop and the loop would not end.
		while (obstacleRoot.transform.childCount > 0)
		{
			Transform child = obstacleRoot.transform.GetChild(0);
			Object.DestroyImmediate(child.gameObject);
		}
		hasCourse = false;
	}

	public void OnReturnButtonClicked()
	{
		if (OnReturnCallback != null)
		{
			OnReturnCallback();
		}
	}

	/// <summary>
	/// Saves obstacleRoot through currentCourseData. With no course loaded, it returns FILEERROR
	/// and writes nothing.
	/// </summary>
	public static CourseData.SaveResult SaveCurrentCourse(int completionTimeTarget, int lastOrderedObstacleIndex)
	{
		if (instance.currentCourseData != null)
		{
			return instance.currentCourseData.Save(ObstacleRoot.gameObject, completionTimeTarget, lastOrderedObstacleIndex);
		}
		return CourseData.SaveResult.FILEERROR;
	}

	/// <summary>
	/// Re-saves using the target time and last ordered index already held by the course data. This
	/// needs a loaded course, because those properties are read before the overload's null check.
	/// </summary>
	public static CourseData.SaveResult SaveCurrentCourse()
	{
		return SaveCurrentCourse(CurrentCourseData.CompletionTimeTarget, CurrentCourseData.LastOrderedObstacleIndex);
	}

	/// <summary>
	/// The path is persistentDataPath/location/name; for example, location "Paris" and name
	/// "MyCourse" give ".../Paris/MyCourse". GamePlayData is updated so later LoadCourse and
	/// SaveCurrentCourse calls use the new file. hasCourse is set because the obstacles already
	/// exist in the scene.
	/// </summary>
	public static CourseData.SaveResult SaveNewCourse(string name, int targetTime, int lastOrderedObstacle)
	{
		string filePath = string.Format("{0}/{1}/{2}", Application.persistentDataPath, GamePlayData.SelectedLocationName, name);
		GamePlayData.SelectedCourseFilePath = filePath;
		GamePlayData.SavedUserFileName = name;
		instance.currentCourseData = new CourseData(filePath);
		instance.hasCourse = true;
		return instance.currentCourseData.Save(instance.obstacleRoot, targetTime, lastOrderedObstacle);
	}

	/// <summary>
	/// Counts every active SceneEditorObject under obstacleRoot, nested ones included, whose asset
	/// name equals the given asset's name.
	/// </summary>
	public static int GetSceneCount(EditorObjectAsset asset)
	{
		SceneEditorObject[] componentsInChildren = ObstacleRoot.GetComponentsInChildren<SceneEditorObject>();
		int count = 0;
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			SceneEditorObject sceneEditorObject = componentsInChildren[i];
			if (sceneEditorObject.MyAsset.name.CompareTo(asset.name) == 0)
			{
				count++;
			}
		}
		return count;
	}

	public static void StopMusic()
	{
		instance.courseSelectionMusic.Stop();
	}

	public static void SetPlayableMode()
	{
		// -1 plays no cheer sound and resets the animator's "cheer" value.
		SetPublicCheering(-1);
		if (!instance.hasCourse)
		{
			instance.LoadCourse();
		}
		if (instance.editorAtmoSound.isPlaying)
		{
			instance.editorAtmoSound.Stop();
		}
		if (!instance.atmoSound.isPlaying)
		{
			instance.atmoSound.Play();
		}
		if (!instance.courseSelectionMusic.isPlaying)
		{
			instance.courseSelectionMusic.Play();
		}
		SceneEditorObject[] componentsInChildren = ObstacleRoot.GetComponentsInChildren<SceneEditorObject>();
		foreach (SceneEditorObject sceneEditorObject in componentsInChildren)
		{
			// Clears marker selection so it does not carry over from the editor into play.
			sceneEditorObject.MarkerManager.SetSelected(false, false);
		}
		DestroyCurrent();
		instance.currentInstantiated = Object.Instantiate(instance.playable);
		instance.extraUI.SetActive(true);
		// The coin counter is hidden during editor test runs and shown otherwise.
		if (GamePlayData.IsEditorTesting)
		{
			instance.coinCounter.Close(true);
		}
		else
		{
			instance.coinCounter.Open(true);
		}
		instance.extraUIEditor.SetActive(false);
	}

	public static void SetEditorMode()
	{
		SetPublicCheering(-1);
		if (instance.courseSelectionMusic.isPlaying)
		{
			instance.courseSelectionMusic.Stop();
		}
		// The editor ambience starts only if the normal ambience was playing. Entering from
		// silence leaves both ambience sources off.
		if (instance.atmoSound.isPlaying)
		{
			instance.atmoSound.Stop();
			instance.editorAtmoSound.Play();
		}
		DestroyCurrent();
		if (!instance.hasCourse)
		{
			instance.LoadCourse();
		}
		instance.currentInstantiated = Object.Instantiate(instance.editor);
		instance.extraUI.SetActive(false);
		instance.extraUIEditor.SetActive(true);
	}

	public static void SetCourseSelectionMode()
	{
		SetPublicCheering(-1);
		if (instance.editorAtmoSound.isPlaying)
		{
			instance.editorAtmoSound.Stop();
		}
		if (!instance.atmoSound.isPlaying)
		{
			instance.atmoSound.Play();
		}
		if (!instance.courseSelectionMusic.isPlaying)
		{
			instance.courseSelectionMusic.Play();
		}
		DestroyCurrent();
		// Removes all obstacles and sets hasCourse false, so the next playable or editor switch
		// rebuilds the course from its file.
		instance.DestroyCourse();
		instance.currentInstantiated = Object.Instantiate(instance.courses);
		instance.extraUI.SetActive(true);
		instance.extraUIEditor.SetActive(false);
	}

	/// <summary>
	/// -1 plays nothing, 0 to 2 play cheerSound1, and 3 or more play cheerSound2; for example, 4
	/// plays cheerSound2. In every case the value is written to the animator's "cheer" integer when
	/// the animator exists.
	/// </summary>
	public static void SetPublicCheering(int cheer)
	{
		if (cheer > -1)
		{
			if (cheer < 3)
			{
				instance.cheerSound1.Play();
			}
			else
			{
				instance.cheerSound2.Play();
			}
		}
		if (instance.publicCheeringAnimator == null)
		{
			Debug.LogError("public cheer animator not present in scene specific settings");
		}
		else
		{
			instance.publicCheeringAnimator.SetInteger("cheer", cheer);
		}
	}

	private static void DestroyCurrent()
	{
		instance.tutorialManager.transform.SetParent(instance.tutorialManagerOriginalParent);
		if (instance.currentInstantiated != null)
		{
			// DestroyImmediate removes the old instance before the caller instantiates the next
			// one in the same call.
			Object.DestroyImmediate(instance.currentInstantiated);
		}
	}
}
