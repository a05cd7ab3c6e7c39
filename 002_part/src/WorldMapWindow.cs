/*
 * World map popup whose header text and icons follow whether GamePlayData marks the selection as
 * user courses or system courses. On opening it starts the matching tutorial and tells the scene's
 * SelectionScreenLogic whether a tutorial step was set. On closing it returns to onReturnTutorial
 * and shows an interstitial ad if one has loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMapWindow : PopupWindow
{
    [SerializeField]
    public Text headerText;
    [SerializeField]
    public string headerSystemCoursesLocaID;
    [SerializeField]
    public string headerUserCoursesLocaID;

    [SerializeField]
    public GameObject systemCoursesIcon;
    [SerializeField]
    public GameObject userCoursesIcon;

    [SerializeField]
    public TutorialStep systemCoursesTutorial;
    [SerializeField]
    public TutorialStep userCoursesTutorial;
    [SerializeField]
    public TutorialStep onReturnTutorial;

    public SelectionScreenLogic screenlogic;

	public void Awake()
	{
        // Looks up the scene's SelectionScreenLogic once; OnOpened tolerates a null result.
        screenlogic = GameObject.FindObjectOfType<SelectionScreenLogic>();
    }

	protected override void OnBegun()
    {
        base.OnBegun();
        // The header and the two icons are set in OnBegun, so they reflect GamePlayData as it is
        // when the window begins, not when it opens.
        headerText.text = LocaManager.GetString(GamePlayData.IsUserCourse ? headerUserCoursesLocaID : headerSystemCoursesLocaID);
        systemCoursesIcon.SetActive(!GamePlayData.IsUserCourse);
        userCoursesIcon.SetActive(GamePlayData.IsUserCourse);
    }

	protected override void OnOpened()
    {
        base.OnOpened();
        bool hasTutorialStep;
        if (GamePlayData.IsUserCourse)
        {
            hasTutorialStep = TutorialManager.SetTutorial(userCoursesTutorial);
        }
        else
        {
            hasTutorialStep = TutorialManager.SetTutorial(systemCoursesTutorial);
        }

        // The return value of SetTutorial decides whether the selection screen shows only its
        // tutorial button.
        if(screenlogic != null)
            screenlogic.OnlyTutorialBtn(hasTutorialStep);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        TutorialManager.SetTutorial(onReturnTutorial);
        
		// Only an ad that is already loaded is shown; otherwise a warning is logged and the window
		// closes without an ad.
		if (IronSource.Agent.isInterstitialReady()) {
				IronSource.Agent.showInterstitial ("DefaultInterstitial");
		} else {
			Debug.LogWarning("No interstitial was loaded!");
		}
    }
}
