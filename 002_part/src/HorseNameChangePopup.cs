/*
 * Popup that holds an input field for a horse name.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseNameChangePopup : PopupWindow
{
    public InputField horseNameInputField;
}
