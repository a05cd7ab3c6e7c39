/*
 * Turns one horizontal drag at a time into a swipe that changes the selected horse in
 * HorseSelection. While no horse is focused, the first press is tracked, and after it passes a
 * dead zone the drag slides the current horse's zoomed-out camera offset sideways. On release the
 * drag, as a fraction of screen width, is added to any leftover offset, and Swiped fires once the
 * total passes a threshold. Between drags, Update eases the leftover back to zero.
 */
using UnityEngine;

public class HorseSelectionSwipe : InputListener
{
    public HorseSelection horseSelection;
    public PlayerCamera playerCamera;

    public float lockStartDistance = 25f;
    public float swipeFireScreenRelativeDistance = 0.25f;
    public float maxOffsetMovement = 3f;
    public float offsetGravity = 3f;


    /// <summary>
    /// -1 means no drag is tracked; only one input ID is followed at a time.
    /// </summary>
    private int currentValidInputID = -1;
    private Vector3 startScreenPosition = Vector3.zero;

    private bool locked;
    private HorseData currentTarget;
    /// <summary>
    /// Offset left over after a release, in screen widths; it adds to the next drag and decays in
    /// Update.
    /// </summary>
    private float currentRelativeDeltaMove;

    public delegate void OnSwipe(bool swipeDirection);
    public event OnSwipe Swiped;


    void Update()
    {
        if (currentValidInputID < 0 && currentTarget != null)
        {
            // The step scales with the remaining offset plus 0.01, so it slows near zero yet still
            // arrives; with 0.2 left, gravity 3 and a 0.016 s frame, it moves about 0.01.
            currentRelativeDeltaMove = Mathf.MoveTowards(currentRelativeDeltaMove, 0, Time.deltaTime * offsetGravity * (Mathf.Abs(currentRelativeDeltaMove) + 0.01f));
            MoveCameraTargetOffset(currentRelativeDeltaMove);
        }
    }

    void MoveCameraTargetOffset(float relativeDeltaMove)
    {
        // With maxOffsetMovement 3, a value of 0.1 shifts the camera target 0.3 units along the
        // camera's right axis.
        currentTarget.selectionZoomedOutCamOptions.CamOptions.PositionOffset = Camera.main.transform.right * (maxOffsetMovement * relativeDeltaMove);
    }

    public override bool OnPressDown(InputData input)
    {
        if (horseSelection.HasHorseFocused || input.IsOnUI)
        {
            return false;
        }

        // Later presses are ignored while one is tracked.
        if (currentValidInputID < 0)
        {
            currentValidInputID = input.InputID;
            startScreenPosition = input.ScreenPosition;
            currentTarget = horseSelection.CurrentSelectedHorse;
        }
        return false;
    }

    public override bool OnPressed(InputData input)
    {
        if(input.InputID == currentValidInputID)
        {
            // Positive when the finger moves left.
            float movementDistance = startScreenPosition.x - input.ScreenPosition.x;
            if(!locked)
            {
                if(Mathf.Abs(movementDistance) > lockStartDistance)
                {
                    locked = true;
                    // Restarting from the lock point keeps the dead zone out of the swipe
                    // distance.
                    startScreenPosition = input.ScreenPosition;                
                    return true;
                }
                return false;
            }
            else
            {
                MoveCameraTargetOffset(movementDistance/Screen.width + currentRelativeDeltaMove);
                return true;
            }
        }

        return false;
    }

    public override bool OnReleased(InputData input)
    {
        if (input.InputID == currentValidInputID)
        {
            currentValidInputID = -1;
            locked = false;
            currentTarget.selectionZoomedOutCamOptions.CamOptions.PositionOffset = Vector3.zero;
            // On a 1000 px wide screen, a release at x=300 after a start at 600 adds 0.3; past the
            // 0.25 default this fires Swiped(false), the next horse. A release that never locked
            // still adds its movement from the press point.
            currentRelativeDeltaMove = (startScreenPosition.x - input.ScreenPosition.x) / Screen.width + currentRelativeDeltaMove;
            if(Mathf.Abs(currentRelativeDeltaMove) > swipeFireScreenRelativeDistance)
            {
                if(Swiped != null)
                {
                    Swiped(currentRelativeDeltaMove < 0);
                }
                // Spent on this swipe, so a following tap does not fire another.
                currentRelativeDeltaMove = 0;
            }
            return true;
        }
        return false;
    }

    public override void CancelInput()
    {
        // The leftover offset is kept, so Update still eases the camera back.
        currentValidInputID = -1;
        locked = false;
    }
}
