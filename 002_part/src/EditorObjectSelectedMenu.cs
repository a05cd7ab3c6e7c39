/*
 * Context menu for a selected scene object, offering move, rotate, delete and deselect. SetTarget
 * opens it for an object or closes it for null. The move and rotate buttons are tinted to show
 * which scene tool is active. Each button first cancels the input locks of both the scene tools
 * and the object list tools, then acts.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorObjectSelectedMenu : UIWindow
{
  public InputListenersBehaviour listenerHandler;
  public SceneObjectsTools sceneTools;
  public ObjectListTools objectsListTools;
  public Image MoveButton;
  public Image RotateButton;
  public float selectionTransitionTime;
  public Color selectedColor;
  public Color normalColor;

  private void Awake()
  {
    this.Init();
  }

  /// <summary>
  /// Tints the buttons from the current tool, then opens only if the menu is not open yet, so a
  /// repeated selection just refreshes the tint.
  /// </summary>
  private void OpenMenu()
  {
    switch (this.sceneTools.CurrentActiveTool)
    {
      case SceneObjectsTools.ToolType.None:
        // The third argument makes the fade ignore time scale, so it runs even with Time.timeScale
        // at 0.
        this.MoveButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
        this.RotateButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
        break;
      case SceneObjectsTools.ToolType.Rotation:
        this.MoveButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
        this.RotateButton.CrossFadeColor(this.selectedColor, this.selectionTransitionTime, true, true);
        break;
      case SceneObjectsTools.ToolType.Translation:
        this.MoveButton.CrossFadeColor(this.selectedColor, this.selectionTransitionTime, true, true);
        this.RotateButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
        break;
    }

    // The GameObject is activated on every call, even when the menu is already open.
    this.gameObject.SetActive(true);

    if (this.IsOpen == false)
    {
      this.BeginOpen();
      this.internalOpen();
    }
  }

  private void CloseMenu()
  {
    this.BeginClose();
    this.internalClose();
  }

  public void SetTarget(SceneEditorObject obj)
  {
    // Both tints fade to normal as the menu closes.
    if (obj == null)
    {
      this.MoveButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
      this.RotateButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);

      this.CloseMenu();
    }
    else
    {
      this.OpenMenu();
    }
  }

  public void OnMoveClicked()
  {
    this.listenerHandler.CancelLocker(this.sceneTools);
    this.listenerHandler.CancelLocker(this.objectsListTools);

    // Pressing the active tool's button turns tools off. Pressing it while another tool is active
    // selects this tool and fades the other button to normal.
    if (this.sceneTools.CurrentActiveTool == SceneObjectsTools.ToolType.Translation)
    {
      this.sceneTools.SetTool(SceneObjectsTools.ToolType.None);
      this.MoveButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
    }
    else
    {

      this.sceneTools.SetTool(SceneObjectsTools.ToolType.Translation);
      this.MoveButton.CrossFadeColor(this.selectedColor, this.selectionTransitionTime, true, true);
      this.RotateButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
    }
  }

  public void OnRotateClicked()
  {
    this.listenerHandler.CancelLocker(this.sceneTools);
    this.listenerHandler.CancelLocker(this.objectsListTools);

    // Rotation toggles the same way as the move button.
    if (this.sceneTools.CurrentActiveTool == SceneObjectsTools.ToolType.Rotation)
    {
      this.sceneTools.SetTool(SceneObjectsTools.ToolType.None);
      this.RotateButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
    }
    else
    {
      this.sceneTools.SetTool(SceneObjectsTools.ToolType.Rotation);
      this.RotateButton.CrossFadeColor(this.selectedColor, this.selectionTransitionTime, true, true);
      this.MoveButton.CrossFadeColor(this.normalColor, this.selectionTransitionTime, true, true);
    }
  }

  public void OnDeleteClicked()
  {
    this.listenerHandler.CancelLocker(this.sceneTools);
    this.listenerHandler.CancelLocker(this.objectsListTools);
    this.sceneTools.DeleteCurrentSelected();
  }

  public void OnDeselectClicked()
  {
    this.listenerHandler.CancelLocker(this.sceneTools);
    this.listenerHandler.CancelLocker(this.objectsListTools);
    this.sceneTools.DeselectCurrentSelected();
  }
}
