/*
 * Shows or hides a set of buttons together with their UIWindows, using isOpen to ignore repeated
 * calls in the same direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseCareButtons : MonoBehaviour
{
    public Button[] buttons;
    public UIWindow[] buttonWindows;

    private bool isOpen = false;
    public bool IsOpen { get { return isOpen; } }

    public void ShowButtons(bool force = false)
    {
        if(!isOpen)
        {
            isOpen = true;

            // first enable just to allow the buttons windows
            // to set themselves in the open position
            foreach (var button in buttons)
            {
                button.interactable = true;
            }

            foreach (var uiWindow in buttonWindows)
            {
                uiWindow.Open(force);
            }
        }
    }

    public void HideButtons(bool force = false)
    {
        if (isOpen)
        {
            isOpen = false;

            foreach (var button in buttons)
            {
                // Buttons stop taking input before their windows close; force is passed unchanged
                // to each window.
                button.interactable = false;
            }

            foreach (var uiWindow in buttonWindows)
            {
                uiWindow.Close(force);
            }
        }
    }
}
