using UnityEngine;

/// <summary>
/// Owns the popups below it, found when it wakes, and opens, closes and finds them by id or type.
/// </summary>
public class PopupManager : MonoBehaviour
{
	public static PopupManager Instance { get; private set; }

	private PopupWindow[] popups;

	void Awake()
	{
		Instance = this;

		// Inactive popups are included; each is initialised here, so settings popups apply their
		// saved state before they are first opened.
		popups = GetComponentsInChildren<PopupWindow>(true);

		foreach (var popup in popups)
		{
			popup.Init();
		}
	}

	public PopupWindow OpenPopupWindow(string popupId)
	{
		return OpenPopupWindow(null, popupId);
	}

	/// <summary>
	/// Replaces the popup's callback and caller id, so nothing of a previous opener is kept, and
	/// returns the popup for the caller to fill in.
	/// </summary>
	public PopupWindow OpenPopupWindow(PopupWindow.PopupCallback callback, string popupId, bool forced = false)
	{
		PopupWindow popup = FindPopup(popupId);

		if (popup != null)
		{
			popup.SetCallback(callback);
			popup.SetCallerId(0);
			popup.Open(forced);
			popup.OpenPopup();
		}
		return popup;
	}

	public void ClosePopupWindow(string popupId)
	{
		PopupWindow popup = FindPopup(popupId);

		if (popup != null)
		{
			popup.ClosePopup(false);
		}
	}

	/// <summary>
	/// Finds the popup of that type whether it is open or not.
	/// </summary>
	public bool GetPopupWindow<T>(out T window) where T : PopupWindow
	{
		foreach (var popup in popups)
		{
			window = popup as T;

			if (window != null)
			{
				return true;
			}
		}
		window = null;
		return false;
	}

	PopupWindow FindPopup(string popupId)
	{
		foreach (var popup in popups)
		{
			if (popup.PopupIdentifier == popupId)
			{
				return popup;
			}
		}
		Debug.LogError("No popup with id " + popupId + " under " + name);
		return null;
	}
}
