/*
 * Lets the user drag an item out of the palette into the scene. OnPressDown claims a press on an
 * unlocked palette entry. OnPressed creates a scene object once the pointer leaves the list's
 * scroll area, unless the list has already scrolled past its threshold, and hands the drag to the
 * translation tool. If the pointer comes back over the list, OnPressed deletes that object again.
 * OnReleased records a placed object through EditorCommands, and CancelInput discards an
 * unfinished drag. currentPressed, currentPressedID and wasOnUI carry the drag state between these
 * calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ObjectListTools : InputListener
{
    public string ojectLimitReachedLocaId;
    public SceneObjectsTools sceneTools;
    public EditorListScrollRekt parentScrollRect;
    private SceneEditorObject instantiatedSceneObject;
    private UiEditorObject currentPressed;
    /// <summary>
    /// Identifies the pointer that owns the drag; reset to -1 after a release or cancel.
    /// </summary>
    private int currentPressedID;
    /// <summary>
    /// True while the dragging pointer counts as over the list; each change of this flag creates or
    /// deletes the dragged scene object.
    /// </summary>
    private bool wasOnUI;

    public override bool OnPressDown(InputData input)
    {
        if (enabled && input.IsOnUI)
        {
            // Only one drag runs at a time; presses from other pointers are ignored while one is
            // held.
            if (currentPressed == null)
            {
                UiEditorObject uiObj = GetUIhit(input);
                if (uiObj != null && uiObj.IsLocked == false)
                {
                    currentPressed = uiObj;
                    currentPressedID = input.InputID;
                    wasOnUI = true;
                    uiObj.SetSelectedDrag(true);
                    return true;
                }
            }
        }
        return false;
    }

    public override bool OnPressed(InputData input)
    {
        if (enabled && currentPressed != null && input.InputID == currentPressedID)
        {
            if (IsOnScrollRect(input))
            {
                // Back over the list after leaving it: scrolling is re-enabled and the object is
                // deleted, so releasing over the list places nothing.
                if (wasOnUI == false)
                {
                    parentScrollRect.enabled = true;
                    if (instantiatedSceneObject != null)
                    {
                        SceneObjectsTools.DeleteSceneObj(instantiatedSceneObject, false);
                        instantiatedSceneObject = null;
                    }
                    wasOnUI = true;
                }
            }
            else if(parentScrollRect.ScrolledOverThreshold == false)
            {
                if(wasOnUI)
                {
                    // First move off the list: scrolling is disabled so the drag does not move the
                    // list, the object is created at the origin, and the translation tool is
                    // forced to select it with this pointer.
                    parentScrollRect.enabled = false;
                    instantiatedSceneObject = SceneObjectsTools.CreateSceneObject(currentPressed.MyAsset, Vector3.zero, Quaternion.identity, -1, false, false);
                    sceneTools.SetTool(SceneObjectsTools.ToolType.Translation);
                    sceneTools.ForceSelectSceneObj(instantiatedSceneObject, input);
                    wasOnUI = false;
                }
                if(instantiatedSceneObject != null)
                {
                    // Each move outside the list is forwarded to the scene tool, which positions
                    // the object.
                    sceneTools.OverrideOnPress(input);
                }
            }
        }
        return false;
    }

    public override bool OnReleased(InputData input)
    {
        if (input.InputID == currentPressedID && enabled)
        {
            if (instantiatedSceneObject != null)
            {
                // A placement is recorded only when a scene object exists, that is when the
                // pointer was released outside the list.
                currentPressed.OnAssetPlaced();
                EditorCommands.AddCommand(new CreateDeleteCommand(instantiatedSceneObject.gameObject, currentPressed.MyAsset, false, false));
                sceneTools.ResetForceSelection();
            }
            if (currentPressed != null)
            {
                currentPressed.SetSelectedDrag(false);
                currentPressed = null;
            }
            // Reset wherever the release happened, so the next drag starts with the list
            // scrollable.
            parentScrollRect.enabled = true;
            instantiatedSceneObject = null;
            currentPressedID = -1;
            return true;
        }
        return false;
    }

    public override void CancelInput()
    {
        // Unlike a release, a cancel deletes the dragged object, so nothing is placed.
        if (instantiatedSceneObject != null)
        {
            SceneObjectsTools.DeleteSceneObj(instantiatedSceneObject, false);
            instantiatedSceneObject = null;
        }
        if (currentPressed != null)
        {
            currentPressed.SetSelectedDrag(false);
            currentPressed = null;
        }
        currentPressedID = -1;
        parentScrollRect.enabled = true;
    }

    bool HasPlayerSpawnInScene()
    {
        SceneEditorObject[] activeObjects = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<SceneEditorObject>();
        for (int i = 0; i < activeObjects.Length; i++)
        {
            if (activeObjects[i].MyAsset is PlayerSpawn)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first UiEditorObject found on a hit or its parents, in UiHits order, or null.
    /// </summary>
    UiEditorObject GetUIhit(InputData input)
    {
        UiEditorObject toPick;
        foreach (RaycastResult hit in input.UiHits)
        {
            toPick = hit.gameObject.GetComponentInParent<UiEditorObject>();
            if (toPick != null)
                return toPick;
        }
        return null;
    }

    /// <summary>
    /// True only when a hit belongs to parentScrollRect itself, not to any other ScrollRect.
    /// </summary>
    private bool IsOnScrollRect(InputData input)
    {
        foreach (RaycastResult hit in input.UiHits)
        {
            ScrollRect hitScroll = hit.gameObject.GetComponentInParent<ScrollRect>();
            if (hitScroll == parentScrollRect)
                return true;
        }
        return false;
    }
}
