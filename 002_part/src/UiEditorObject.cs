/*
 * List entry for an editor asset. A frame image shows selection, and a lock flag dims the entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEditorObject : EditorObject
{
    public Image backgroungImage;
    public Image assetDecoImage;

    public Image assetTypeImage;
    public Image frameSelectImage;
    public bool IsLocked
    {
        get;
        private set;
    }
    bool selectedInScene;

    public SceneEditorObject sceneObjectTemplate;

    public virtual void SetSelected(bool value)
    {
        frameSelectImage.gameObject.SetActive(value);
        selectedInScene = value;
    }

    /// <summary>
    /// The frame stays visible while the object is selected in the scene, even after the drag
    /// highlight is turned off.
    /// </summary>
    public void SetSelectedDrag(bool value)
    {
        frameSelectImage.gameObject.SetActive(value || selectedInScene);
    }

    public virtual void OnAssetPlaced()
    {

    }
    /// <summary>
    /// A locked entry drops to half alpha when a CanvasGroup is present; IsLocked is set either
    /// way.
    /// </summary>
    public void SetLocked(bool value)
    {
        IsLocked = value;
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = value ? 0.5f : 1f;
        }
    }
}
