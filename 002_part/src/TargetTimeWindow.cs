/*
 * Asks the player for a target time for the course that was just run. An entry counts only if it
 * is at least the stopwatch time rounded up to a whole number, and the course is saved with it.
 * The status icon and the confirm button follow every edit of the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetTimeWindow : UIWindow
{
    [SerializeField]
    public ObstacleCourse course;
    [SerializeField]
    public Button confirmButton;
    [SerializeField]
    public Text timeLimitMessageText;

    [SerializeField]
    public string timeLimitMessageLocaId = "TIME_LIMIT_MESSAGE";

    [SerializeField]
    public Sprite correctStatusSprite;
    [SerializeField]
    public Sprite incorrectStatusSprite;
    [SerializeField]
    public Image enteredTimeStatusImage;

    private int baseTargetTime = -1;
    /// <summary>
    /// Reset to -2 on each begin, so with a non-negative elapsed time confirm stays disabled until
    /// a valid number is entered.
    /// </summary>
    private int enteredTime = -2;

    protected override void OnBegun()
    {
        base.OnBegun();
        enteredTime = -2;
        // CeilToInt rounds up, so 12.3 becomes 13 and 13 is the smallest accepted entry.
        baseTargetTime = Mathf.CeilToInt(course.stopwatch.ElapsedTime);
        string timeLimitMessage = LocaManager.GetString(timeLimitMessageLocaId);
        timeLimitMessageText.text = string.Format(timeLimitMessage, baseTargetTime);
        UpdateStatus();
    }

    private void UpdateStatus()
    {
        bool isTimeValid = (enteredTime >= baseTargetTime);
        enteredTimeStatusImage.sprite = (isTimeValid) ? correctStatusSprite : incorrectStatusSprite;
        confirmButton.interactable = isTimeValid;
    }

    public void OnFieldChanged(string newValue)
    {
        // On unparsable text TryParse sets 0, so an empty field against a target of 13 is invalid.
        int.TryParse(newValue, out enteredTime);
        UpdateStatus();
    }

    public void OnCofirmEnteredTime()
    {
        // Saves with the entered time and keeps the course's current obstacle order index.
        BasicSceneLogic.SaveCurrentCourse(enteredTime, BasicSceneLogic.CurrentCourseData.LastOrderedObstacleIndex);
        TrackingEvents.EndEditorSession(BasicSceneLogic.CurrentCourseData, GamePlayData.SelectedLocationName);
    }
}
