using UnityEngine;

/// <summary>
/// Care menu of the focused horse. Its buttons start one care item on the horse HorseSelection has
/// in view; the item ends the care itself when done, and Reset stops it early.
/// </summary>
public class HorseCare : MonoBehaviour
{
	/// <summary>
	/// One care mini-game. It follows a single finger: the base press handlers return true only for
	/// the press this item claimed, and previousPosition starts at that press.
	/// </summary>
	public abstract class HorseCareItem : InputListener
	{
		[HideInInspector]
		public HorseCare horseCare;

		protected Vector3 previousPosition;

		private int currentInputID = -1;

		public abstract bool Enable(HorseData horse);

		public abstract void Disable();

		public override bool OnPressDown(InputData input)
		{
			// Presses on the UI are left to it; a second finger is ignored until the first is lifted.
			if (currentInputID < 0 && !input.IsOnUI)
			{
				currentInputID = input.InputID;
				previousPosition = input.ScreenPosition;
				return true;
			}
			return false;
		}

		public override bool OnPressed(InputData input)
		{
			return input.InputID == currentInputID;
		}

		public override bool OnReleased(InputData input)
		{
			if (input.InputID == currentInputID)
			{
				currentInputID = -1;
				return true;
			}
			return false;
		}

		public override void CancelInput()
		{
			currentInputID = -1;
		}

		/// <summary>
		/// Nearest collider under the pointer; it counts only when it belongs to the horse in care.
		/// </summary>
		protected bool GetHorseHit(InputData input, out RaycastHit hitInfo)
		{
			return Physics.Raycast(Camera.main.ScreenPointToRay(input.ScreenPosition), out hitInfo) && hitInfo.collider.GetComponentInParent<HorseData>() == horseCare.horseSelection.CurrentSelectedHorse;
		}

		protected void OnHorseCareEnded()
		{
			horseCare.EndCare();
		}
	}

	public HorseSelection horseSelection;

	public HorseCareButtons careButtons;

	/// <summary>
	/// The care buttons pass their index into this array.
	/// </summary>
	public HorseCareItem[] careItems;

	private HorseCareItem currentItem;

	public bool IsCaring
	{
		get
		{
			return currentItem != null;
		}
	}

	private void Awake()
	{
		// No care runs until a button starts one.
		foreach (HorseCareItem careItem in careItems)
		{
			careItem.horseCare = this;
			careItem.Disable();
		}
	}

	public void OpenHorseCareMenu()
	{
		careButtons.ShowButtons();
	}

	public void CloseHorseCareMenu()
	{
		careButtons.HideButtons();
	}

	/// <summary>
	/// Care button handler. The buttons hide while the care runs; an item that cannot start (the
	/// treat outside the care idle) leaves them as they are.
	/// </summary>
	public void OnCareButtonClicked(int itemIndex)
	{
		Reset();
		if (careItems[itemIndex].Enable(horseSelection.CurrentSelectedHorse))
		{
			currentItem = careItems[itemIndex];
			careButtons.HideButtons();
		}
	}

	/// <summary>
	/// Stops the running care item, if any, dropping its press; the menu and camera are left to the
	/// caller.
	/// </summary>
	public void Reset()
	{
		if (currentItem != null)
		{
			currentItem.CancelInput();
			currentItem.Disable();
			currentItem = null;
		}
	}

	/// <summary>
	/// A finished care goes back to the care buttons.
	/// </summary>
	private void EndCare()
	{
		Reset();
		careButtons.ShowButtons();
	}
}
