using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One touch in one frame: its finger id, its screen position, the UI graphics under it (topmost
/// first) and the scene colliders along the camera ray through it (unsorted, not nearest first).
/// </summary>
public class InputData
{
    public int InputID { get; private set; }
    public Vector3 ScreenPosition { get; private set; }
    public List<RaycastResult> UiHits { get; private set; }
    public RaycastHit[] SceneHits { get; private set; }

    public bool IsOnUI
    {
        get { return UiHits.Count > 0; }
    }

    public InputData(int inputID, Vector3 screenPosition, List<RaycastResult> uiHits, RaycastHit[] sceneHits)
    {
        InputID = inputID;
        ScreenPosition = screenPosition;
        UiHits = uiHits;
        SceneHits = sceneHits;
    }
}
