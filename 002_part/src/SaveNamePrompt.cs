/*
 * Prompt for naming and saving the edited course. The save button stays disabled until a non-empty
 * name is typed, and that name is remembered for saving. Saving over the currently loaded course's
 * file name, or reopening a course that has a target time, first asks for confirmation through a
 * MessagePopup. A successful save closes the prompt and fires a one-shot callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveNamePrompt : PopupWindow
{
	public EditorMain mainLogic;

    public PopupManager pManager;
    public Button saveButton;
    public InputField saveNameInputField;

    private string userFileName;
	private OnSaveMethod successfulSaveCallback;

	public string overwriteButtonLocaId = "overwrite";
	public string saveButtonLocaId = "save";
	public string warningOverwriteSaveGameLocaId;

    void Awake()
    {
        saveButton.interactable = false;
    }

	public override void OpenPopup()
	{
		base.OpenPopup();

        saveNameInputField.text = GamePlayData.SavedUserFileName;

		// When the loaded course has a target time (above -1), a warning opens straight away, and
		// OK there runs the normal save path.
		if(BasicSceneLogic.CurrentCourseData != null)
		{
			if(BasicSceneLogic.CurrentCourseData.CompletionTimeTarget > -1)
			{
				var messagePop = PopupManager.Instance.OpenPopupWindow("MessagePopup") as MessagePopup;
				messagePop.SetData("WARNING", LocaManager.GetString(warningOverwriteSaveGameLocaId), true, LocaManager.GetString(saveButtonLocaId), string.Empty);
				messagePop.SetCallback(OnOverWriteCompletiontimeCallback);
			}
		}
	}

	void OnOverWriteCompletiontimeCallback(int result)
	{
		if(result == 1)
		{
			OnSaveClicked();
		}
	}

	void OnOverwriteDialogCallback(int result)
	{
		if(result == 1)
		{
			Save();
		}
	}

    public void OnSaveNameChanged(string changed)
    {
        bool fileNameValid = IsFileNameValid(changed);

        if(fileNameValid)
        {
            saveButton.interactable = true;
        }
        else
        {
            saveButton.interactable = false;
        }
    }

    public void OnSaveClicked()
    {
        // The name matches the loaded course's file, so an overwrite confirmation is asked first.
        if(BasicSceneLogic.CurrentCourseData != null && (BasicSceneLogic.CurrentCourseData.FileName == userFileName))
        {
            var messagePop = PopupManager.Instance.OpenPopupWindow("MessagePopup") as MessagePopup;
			messagePop.SetData("WARNING", LocaManager.GetString(warningOverwriteSaveGameLocaId), true, LocaManager.GetString(overwriteButtonLocaId), string.Empty);
			messagePop.SetCallback(OnOverwriteDialogCallback);
        }
        else
        {
            Save();
        }
    }

	public void SetSuccessfulSaveCallback(OnSaveMethod saveCallback)
	{
		successfulSaveCallback = saveCallback;
	}

    private void Save()
    {
        var errorCode = mainLogic.SaveScene(userFileName);

        // On any result but success the prompt stays open.
        if(errorCode == CourseData.SaveResult.SUCCESS)
        {
            pManager.ClosePopupWindow(PopupIdentifier);

			if(successfulSaveCallback != null)
			{
				// The callback is cleared after one call, so it fires for a single successful
				// save.
				successfulSaveCallback();
				successfulSaveCallback = null;
			}
        }
    }

    private bool IsFileNameValid(string fileName)
    {
        if(string.IsNullOrEmpty(fileName))
        {
            return false;
        }

        // Stores the name as a side effect, so Save uses the last non-empty name typed.
        userFileName = fileName;

        return true;
    }

	public delegate void OnSaveMethod();
}
