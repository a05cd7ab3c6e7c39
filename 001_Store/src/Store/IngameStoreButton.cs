/*
 * Shows the price or coin cost of one store item on a button and, every frame, disables it with a
 * busy or offline message while IngameStore is busy or, for non-coin buttons, while the device is
 * offline.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Store {
	public class IngameStoreButton : MonoBehaviour {

		public Text text;
		public Button button;
		public bool coinButton;

		[HideInInspector]
		public string id;

		private string price;
		private int coins;

		private void Awake() {

		}

		private void OnDestroy() {

		}

		private void Update() {
			if (IngameStore.busy) {
				button.interactable = false;
				text.text = IngameStoreUI.GetBusyString();
			} else if (!OnlineTester.online && !coinButton) {
				button.interactable = false;
				text.text = IngameStoreUI.GetOfflineString();
			} else {
				button.interactable = true;
				text.text = price;
			}
		}

		public void SetData(string _id, string _price, int _coins) {
			id = _id;
			coins = _coins;
			// A coin button shows the coin cost and is hidden entirely when that cost is 0.
			price = coinButton ? _coins.ToString() : _price;
			text.text = price;
			gameObject.SetActive(!coinButton || coins > 0);
		}
	}
}
