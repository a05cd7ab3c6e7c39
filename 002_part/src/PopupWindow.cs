using UnityEngine;

/// <summary>
/// Modal window that the PopupManager opens by its id. Its buttons report a result code to the one
/// callback it was given.
/// </summary>
public class PopupWindow : UIWindow
{
	public delegate void PopupCallback(int result);

	public string popupIdentifier;

	private PopupCallback callback;

	public string PopupIdentifier
	{
		get { return popupIdentifier; }
	}

	/// <summary>
	/// Hash of the object that opened the popup, 0 until the opener sets it; reset on each open.
	/// </summary>
	public int CallerId { get; private set; }

	public void SetCallback(PopupCallback popupCallback)
	{
		callback = popupCallback;
	}

	public void SetCallerId(int id)
	{
		CallerId = id;
	}

	/// <summary>
	/// Run by the PopupManager once the popup is opening; it moves the popup in front of the others,
	/// so a popup opened from another one lies on top of it.
	/// </summary>
	public virtual void OpenPopup()
	{
		transform.SetAsLastSibling();
	}

	public void ClosePopup(bool forced)
	{
		Close(forced);
	}

	/// <summary>
	/// Button handler for popups without their own: closes the popup, then reports the button's
	/// index, 0 for the first (confirm) button.
	/// </summary>
	public void OnButtonClicked(int buttonIndex)
	{
		ClosePopup(false);
		CallbackTrigger(buttonIndex);
	}

	protected void CallbackTrigger(int result)
	{
		if (callback != null)
		{
			callback(result);
		}
	}
}
