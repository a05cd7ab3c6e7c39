/*
 * Turns touches on the scene, away from UI, into camera pan and pinch zoom. The first such pointer
 * becomes the move pointer and the next becomes the zoom pointer. With one pointer, OnPressed pans
 * by its screen movement once that exceeds a pixel threshold. With two, OnPressed only records
 * positions and LateUpdate zooms by the change in distance between them. Releasing the move
 * pointer during a pinch promotes the zoom pointer, so the remaining finger keeps panning.
 */
using UnityEngine;

public class SceneCameraTool : InputListener
{
    /// <summary>
    /// Static, so it is computed once when the class is first used and does not follow later
    /// resolution changes.
    /// </summary>
    private static readonly float screenDiagonal = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
    public EditorCameraHandler CamHandler;
    public float cameraMoveThreshold = 25;
    public float cameraZoomThreshold = 5;

    private bool zooming;
    private bool isHandling;
    private Vector3 delta;
    private Vector3 prevMoveScreenPosition;
    private Vector3 prevZoomScreenPosition;
    private float startZoomDistance;
    private Plane targetPlane;
    /// <summary>
    /// -1 means no pointer holds that role.
    /// </summary>
    private int validZoomID = -1;
    private int validMoveID = -1;

    private void LateUpdate()
    {
        if (validMoveID > -1 && validZoomID > -1)
        {
            // Pixel distance between the two pointers this frame.
            float currentZoomMagnitude = (prevMoveScreenPosition - prevZoomScreenPosition).magnitude;
            float diff = startZoomDistance - currentZoomMagnitude;

            if (!zooming)
            {
                // Zoom starts only after the distance changes by more than cameraZoomThreshold,
                // and that first step is zeroed so the camera does not jump.
                if (Mathf.Abs(diff) > cameraZoomThreshold)
                {
                    diff = 0f;
                    zooming = true;
                }
                else
                    return;
            }
            // Stored each frame so diff is the change since the last frame; fingers going from 300
            // to 290 pixels apart give diff 10, scaled by screenDiagonal.
            startZoomDistance = currentZoomMagnitude;
            CamHandler.Zoom(diff * screenDiagonal);
        }
    }

    public override bool OnPressDown(InputData input)
    {
        if (input.IsOnUI == false)
        {
            if (validMoveID < 0)
            {
                validMoveID = input.InputID;
                prevMoveScreenPosition = input.ScreenPosition;
                return false;
            }
            else
            {
                // Any later pointer takes the zoom role, replacing an earlier zoom pointer.
                validZoomID = input.InputID;
                prevZoomScreenPosition = input.ScreenPosition;
                startZoomDistance = (prevMoveScreenPosition - prevZoomScreenPosition).magnitude;
                return false;
            }
        }

        return false;
    }

    public override bool OnPressed(InputData input)
    {
        if (validMoveID > -1 && validZoomID > -1)
        {
            if (input.InputID == validMoveID)
            {
                prevMoveScreenPosition = input.ScreenPosition;
                return true;
            }
            else if (input.InputID == validZoomID)
            {
                prevZoomScreenPosition = input.ScreenPosition;
                return true;
            }
        }
        else
        {
            if (input.InputID == validMoveID)
            {
                delta = prevMoveScreenPosition - input.ScreenPosition;
                if (!isHandling)
                {
                    // Panning starts only after the finger moves past the threshold in pixels; the
                    // first step is set to zero so the camera does not jump.
                    if (delta.magnitude > cameraMoveThreshold)
                    {
                        delta.x = 0;
                        delta.y = 0;
                        delta.z = 0;
                        isHandling = true;
                    }
                    else
                    {
                        CamHandler.Move(Vector3.zero);
                        return false;
                    }
                }
                prevMoveScreenPosition = input.ScreenPosition;
                // Vertical screen motion is moved onto Z and Y cleared, so the pan stays on the
                // horizontal plane; the result is scaled by Screen.height.
                delta.z = delta.y;
                delta.y = 0;
                CamHandler.Move(delta * Screen.height);
                return true;
            }
        }

        return false;
    }

    public override bool OnReleased(InputData input)
    {
        if (input.InputID == validZoomID)
        {
            validZoomID = -1;
            zooming = false;
            CamHandler.Zoom(0);
            return true;
        }
        else if (input.InputID == validMoveID)
        {
            if (validZoomID > -1)
            {
                // The zoom pointer becomes the move pointer, starting from its last recorded
                // position.
                validMoveID = validZoomID;
                validZoomID = -1;
                prevMoveScreenPosition = prevZoomScreenPosition;
                zooming = false;
                CamHandler.Zoom(0);
                return false;
            }
            else
            {
                // isHandling is cleared so the next pan must pass the threshold again.
                validMoveID = -1;
                isHandling = false;
                return true;
            }
        }
        return false;
    }

    public override void CancelInput()
    {
        validZoomID = -1;
        validMoveID = -1;
        isHandling = false;
        zooming = false;
    }
}
