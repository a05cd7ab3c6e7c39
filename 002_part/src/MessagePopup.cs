/*
 * Generic header, message and OK/Cancel popup. SetData treats the header as a localisation id when
 * one exists and otherwise shows it as is, while the message text is used unchanged. Button labels
 * default to the localised default ids, or the raw ids if lookup fails, unless explicit strings
 * are passed. Each button closes the popup through the parent PopupManager and then triggers the
 * callback, with 1 for OK and 0 for Cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : PopupWindow
{
	public Text headerText;
	public Text messageText;

	public Button buttonOk;
	public Button buttonCancel;

	public Text buttonOkText;
	public Text buttonCancelText;

	public string defaultOkLocaId;
	public string defaultCancelLocaId;

	private PopupManager popupManager;

	public override void Init()
	{
		base.Init();

		// Found in the parents, so the popup must sit under a PopupManager for the buttons to
		// close it.
		popupManager = GetComponentInParent<PopupManager>();
	}

	public void SetData(string header, string message, bool isDoubleButtons = false, string okButtonString = "", string cancelButtonString = "")
	{
		string locaText;

		if(LocaManager.TryGetString(header, out locaText))
		{
			headerText.text = locaText;
		}
		else
		{
			headerText.text = header;
		}

		messageText.text = message;

		if(string.IsNullOrEmpty(okButtonString))
		{
			if(LocaManager.TryGetString(defaultOkLocaId, out locaText))
			{
				buttonOkText.text = locaText;
			}
			else
			{
				buttonOkText.text = defaultOkLocaId;
			}
		}
		else
		{
			buttonOkText.text = okButtonString;
		}

		if(string.IsNullOrEmpty(cancelButtonString))
		{
			if(LocaManager.TryGetString(defaultCancelLocaId, out locaText))
			{
				buttonCancelText.text = locaText;
			}
			else
			{
				buttonCancelText.text = defaultCancelLocaId;
			}
		}
		else
		{
			buttonCancelText.text = cancelButtonString;
		}

		// The cancel button is shown only for two-button popups.
		if (isDoubleButtons)
		{
			buttonCancel.gameObject.SetActive(true);
		}
		else
		{
			buttonCancel.gameObject.SetActive(false);
		}
	}

	public void OkClicked()
	{
		popupManager.ClosePopupWindow(PopupIdentifier);
		CallbackTrigger(1);
	}

	public void CancelClicked()
	{
		popupManager.ClosePopupWindow(PopupIdentifier);
		CallbackTrigger(0);
	}
}
