/*
 * Drives the course editor screen. It wires the undo and redo buttons and the command history
 * callbacks, refreshes the save, play and order buttons and the ordered, saved and timed icons
 * after each change, and handles save, play, delete-all and return. Saved state is tracked by
 * flagging the command that was current at the last successful save, so undoing or redoing away
 * from it turns the saved icon invalid. Static methods enter and leave obstacle order mode through
 * the single instance set in Awake, and commands call them during undo and redo.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class EditorMain : MonoBehaviour
{
  /// <summary>
  /// Set in Awake. The static order mode methods reach the scene objects through it, so they need
  /// this component to exist.
  /// </summary>
  private static EditorMain instance;

  public PopupManager popupManager;
  public EditorObjectsList editorObjectsList;
  public EditorCameraHandler CamHandler;

  public InputListenersBehaviour listenersBehaviour;
  public ObjectListTools objListTools;
  public SceneObjectsTools editorTool;

  public GameObject switchToVerticalButton;
  public GameObject switchToNormalButton;

  public LayerMask cameraMovePlaneLayer;

  public Button saveButton;

  public Button playButton;
  public Button orderButton;

  public Button UndoButton;
  public Button RedoButton;

  public Sprite invalidStateSprite;
  public Sprite validStateSprite;

  public Image isOrderedStateImage;
  public Image isSavedStateImage;
  public Image isTimedStateImage;

  public string popupMessageSaveErrorLocaID;
  public string popupMessageDeleteAllLocaID;
  public string popupMessageConfirmReturnLocaID;

  public TutorialStep editorTutorial;
  public TutorialStep orderTutorial;
  public TutorialStep timeTutorial;

  /// <summary>
  /// The command that was current at the last save. saveCommandIndex is the history index it had,
  /// and -1 when no save is tracked.
  /// </summary>
  private static Command validSaveCommand = null;
  private int saveCommandIndex = -1;

  void Awake()
  {
    instance = this;

    // The callbacks are assigned, not added, so any earlier subscriber is replaced; OnDestroy
    // clears them again.
    EditorCommands.OnCommandAddedCallback = UpdateUndoRedoButtons;
    EditorCommands.OnUndoCommandCallback = UpdateUndoRedoButtons;
    EditorCommands.OnRedoCommandCallback = UpdateUndoRedoButtons;
    EditorCommands.OnBeforeCommandAddedCallback = BeforeCommandAddedCallback;
  }

  void OnDestroy()
  {
    EditorCommands.OnCommandAddedCallback = null;
    EditorCommands.OnUndoCommandCallback = null;
    EditorCommands.OnRedoCommandCallback = null;
    EditorCommands.OnBeforeCommandAddedCallback = null;
  }

  void Start()
  {
    this.CamHandler.SetMaxDistance();

    // Passing true runs the exit setup even though order mode was never entered, so the camera,
    // buttons and list start in normal mode.
    ExitObstacleOrderMode(true);

    PlayerSpawn playerSpawn = BasicSceneLogic.ObstacleRoot.GetComponentInChildren<PlayerSpawn>();
    if (playerSpawn != null)
      playerSpawn.marker.SetActive(true);

    // Every obstacle already under the root is switched to editor mode and initialized.
    foreach (Obstacle o in BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<Obstacle>())
    {
      o.mode = EditorObjectAsset.Mode.editor;
      o.Initialize();
    }

    this.SetUndoRedoEvents();

    this.UndoButton.interactable = EditorCommands.CanUndo;
    this.RedoButton.interactable = EditorCommands.CanRedo;

    UpdateStates();

    BasicSceneLogic.OnReturnCallback = this.OnReturn;

    TutorialManager.SetTutorial(editorTutorial);
  }

  void Update()
  {
    if (Input.GetKeyUp(KeyCode.Escape))
      OnReturn();
  }

  public void OnReturn()
  {
    MessagePopup returnMsg;

    // A second return request while this editor's warning is open confirms it directly, so
    // pressing Escape twice leaves. The popup's caller id is this object's hash code.
    if (popupManager.GetPopupWindow<MessagePopup>(out returnMsg))
    {
      if (returnMsg.IsOpen && returnMsg.CallerId == this.GetHashCode())
      {
        OnReturnConfirmCallback(1);
      }
      else
      {
        returnMsg = popupManager.OpenPopupWindow("MessagePopup") as MessagePopup;
        returnMsg.SetData("WARNING", LocaManager.GetString(this.popupMessageConfirmReturnLocaID), true);
        returnMsg.SetCallerId(this.GetHashCode());
        returnMsg.SetCallback(OnReturnConfirmCallback);
      }
    }
  }

  private void OnReturnConfirmCallback(int result)
  {
    if (result == 1)
    {
      BasicSceneLogic.SetCourseSelectionMode();
      ResetValidSaveCommand();
    }
  }

  private void SetUndoRedoEvents()
  {
    this.UndoButton.onClick.RemoveAllListeners();
    this.UndoButton.onClick.AddListener(EditorCommands.Undo);
    this.RedoButton.onClick.RemoveAllListeners();
    this.RedoButton.onClick.AddListener(EditorCommands.Redo);
  }

  private void BeforeCommandAddedCallback()
  {
    // A new command made while the saved state is undone drops the redo branch that held it, so
    // the saved marker is cleared.
    if (EditorCommands.CurrentCommandIndex > saveCommandIndex)
    {
      // Example: after a save at index 0, one undo makes the index 1, which is above 0, so the
      // next new command clears the marker.
      ResetValidSaveCommand();
    }
  }

  private void UpdateUndoRedoButtons()
  {
    this.UndoButton.interactable = EditorCommands.CanUndo;
    this.RedoButton.interactable = EditorCommands.CanRedo;
    UpdateStates();
  }

  void UpdateStates()
  {
    // One less than SceneObjectsCount is used as the obstacle count; play and order need it to be
    // at least one.
    int obstacleCount = BasicSceneLogic.SceneObjectsCount - 1;
    bool playerSpawnExists = editorTool.HasPlayerSpawn();

    // SAVE
    saveButton.interactable = playerSpawnExists;

    // PLAY
    playButton.interactable = playerSpawnExists && obstacleCount > 0;

    // ORDER
    orderButton.interactable = playerSpawnExists && obstacleCount > 0;

    // The order tutorial is requested whenever ordering is possible. The time tutorial is
    // requested once play is possible outside order mode while the order tutorial is closed.
    if (orderButton.interactable)
      TutorialManager.SetTutorial(this.orderTutorial);

    if (!orderTutorial.IsOpen && playButton.interactable && !editorTool.IsOrderingObstacles)
      TutorialManager.SetTutorial(this.timeTutorial);

    // Ordered when the last ordered index reaches the obstacle count: with 4 scene objects,
    // obstacleCount is 3 and LastOrderedObstacleIndex must be 3.
    isOrderedStateImage.sprite = playerSpawnExists && obstacleCount > 0 && editorTool.LastOrderedObstacleIndex == obstacleCount ? validStateSprite : invalidStateSprite;

    Command currentCommand = EditorCommands.GetCurrentCommand();

    // With no current command, the history is either empty or fully undone, and the state counts
    // as saved only if course data exists and no save marker is held. Otherwise the current
    // command's flag decides.
    if (currentCommand == null)
      isSavedStateImage.sprite = BasicSceneLogic.CurrentCourseData != null && validSaveCommand == null ? validStateSprite : invalidStateSprite;
    else
      isSavedStateImage.sprite = currentCommand.IsValidSaveState ? validStateSprite : invalidStateSprite;

    // Timed needs a target above -1 and, when a command is current, also that the current state is
    // the saved one.
    if (BasicSceneLogic.CurrentCourseData != null)
    {
      if (currentCommand == null)
        isTimedStateImage.sprite = BasicSceneLogic.CurrentCourseData.CompletionTimeTarget > -1 ? validStateSprite : invalidStateSprite;
      else      
        isTimedStateImage.sprite = (currentCommand.IsValidSaveState && BasicSceneLogic.CurrentCourseData.CompletionTimeTarget > -1) ? validStateSprite : invalidStateSprite;
    }
    else
    {
      isTimedStateImage.sprite = invalidStateSprite;
    }
  }

  /// <summary>
  /// Clears the flag on the marked command so it stops reporting a saved state.
  /// </summary>
  private void ResetValidSaveCommand()
  {
    if (validSaveCommand != null)
    {
      validSaveCommand.IsValidSaveState = false;
      validSaveCommand = null;
    }

    saveCommandIndex = -1;
  }

  #region BUTTON METHODS
  public void OnSaveClicked()
  {
    this.listenersBehaviour.CancelLocker(this.objListTools);
    this.listenersBehaviour.CancelLocker(this.editorTool);
    popupManager.OpenPopupWindow("SaveNamePrompt");
  }

  public void OnPlayClicked()
  {
    this.listenersBehaviour.CancelLocker(this.objListTools);
    this.listenersBehaviour.CancelLocker(this.editorTool);

    ExitObstacleOrderMode();

    // Play needs a saved file name. Without one the save prompt opens, and play starts only after
    // it reports a successful save.
    if (string.IsNullOrEmpty(GamePlayData.SavedUserFileName))
    {
      SaveNamePrompt p = popupManager.OpenPopupWindow("SaveNamePrompt") as SaveNamePrompt;
      p.SetSuccessfulSaveCallback(InternalPlayScene);
    }
    else
    {
      InternalPlayScene();
    }
  }

  private void InternalPlayScene()
  {
    this.listenersBehaviour.CancelLocker(this.objListTools);
    this.listenersBehaviour.CancelLocker(this.editorTool);
    GamePlayData.IsEditorTesting = true;
    StartCoroutine(this.DelayedPlayableMode());
  }

  /// <summary>
  /// Waits one frame before switching to playable mode.
  /// </summary>
  IEnumerator DelayedPlayableMode()
  {
    yield return null;
    BasicSceneLogic.SetPlayableMode();
  }

  /// <summary>
  /// Marks the command current at save time. The previous marked command loses its flag first, so
  /// it no longer reports as saved.
  /// </summary>
  private void SetValidSaveCommand()
  {
    if (validSaveCommand != null)
      validSaveCommand.IsValidSaveState = false;

    this.saveCommandIndex = EditorCommands.CurrentCommandIndex;
    validSaveCommand = EditorCommands.GetCurrentCommand();

    if (validSaveCommand != null)
      validSaveCommand.IsValidSaveState = true;

    UpdateStates();
  }

  public CourseData.SaveResult SaveScene(string fileName)
  {
    instance.listenersBehaviour.CancelLocker(instance.objListTools);

    // A time of -1 is passed here, together with the current last ordered index.
    CourseData.SaveResult result = BasicSceneLogic.SaveNewCourse(fileName, -1, this.editorTool.LastOrderedObstacleIndex);

    if (result != CourseData.SaveResult.SUCCESS)
    {
      MessagePopup errorResult = this.popupManager.OpenPopupWindow("MessagePopup") as MessagePopup;
      // The error text is looked up by "EDITORSAVERESULT_" plus the SaveResult name, such as
      // EDITORSAVERESULT_FILEERROR.
      errorResult.SetData("ERROR", string.Format(LocaManager.GetString(this.popupMessageSaveErrorLocaID), fileName, LocaManager.GetString("EDITORSAVERESULT_" + result.ToString())), false);
    }
    else
    {
      this.SetValidSaveCommand();
    }

    return result;
  }

  public void OnDeleteAllClicked()
  {
    MessagePopup confirmMsg = this.popupManager.OpenPopupWindow("MessagePopup") as MessagePopup;
    confirmMsg.SetData("WARNING", LocaManager.GetString(this.popupMessageDeleteAllLocaID), true);
    confirmMsg.SetCallback(DeleteAllConfirmCallback);
  }

  private void DeleteAllConfirmCallback(int result)
  {
    if (result == 1)
    {
      ExitObstacleOrderMode();
      this.listenersBehaviour.CancelLocker(this.objListTools);
      this.listenersBehaviour.CancelLocker(this.editorTool);
      this.editorTool.DeleteAll();
    }   
  }

  public void OnSwitchToObstacleOrderModeClicked()
  {
    EditorMain.SwitchToObstacleOrderMode();
  }

  public void OnExitFromObstacleOrderModeClicked()
  {
    EditorMain.ExitObstacleOrderMode();
  }

  /// <summary>
  /// Does nothing if ordering is already on. Otherwise it cancels the list tool's input lock,
  /// disables that tool and closes the object list before turning on ordering.
  /// </summary>
  public static void SwitchToObstacleOrderMode()
  {
    if (instance.editorTool.IsOrderingObstacles == false)
    {
      instance.CamHandler.SetVerticalView(true, true);
      instance.switchToNormalButton.SetActive(true);
      instance.switchToVerticalButton.SetActive(false);

      instance.listenersBehaviour.CancelLocker(instance.objListTools);
      instance.objListTools.enabled = false;

      instance.editorObjectsList.Close();
      
      SceneObjectsTools.SetObstacleOrderingMode(true);
    }
  }

  /// <summary>
  /// Runs only while ordering unless isFirstStart is set; in that case false is also passed as the
  /// second camera argument.
  /// </summary>
  public static void ExitObstacleOrderMode(bool isFirstStart = false)
  {
    if (instance.editorTool.IsOrderingObstacles == true || isFirstStart)
    {
      instance.CamHandler.SetVerticalView(false, !isFirstStart);

      instance.objListTools.enabled = true;
      instance.editorObjectsList.Open();
      instance.switchToNormalButton.SetActive(false);
      instance.switchToVerticalButton.SetActive(true);

      SceneObjectsTools.SetObstacleOrderingMode(false);

      if (instance.playButton.interactable)
        TutorialManager.SetTutorial(instance.timeTutorial);
    }
  }

  #endregion
}
