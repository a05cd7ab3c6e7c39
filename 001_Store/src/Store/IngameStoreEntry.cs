/*
 * Displays one row of the store list, including its icon, name, timer and bought marker. It also
 * keeps a single highlighted selection shared by all rows through a static reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Store {
	public class IngameStoreEntry : MonoBehaviour {

		[HideInInspector]
		public string id;
		public Image picture;
		public Text description;
		public GameObject timer;
		public GameObject bought;
		public Button button;
		public Sprite spriteNormal;
		public Sprite spriteHighlight;

		private static IngameStoreEntry selected;

		private void Start() {

		}
			
		private void Update() {

		}

		public void Init(string _id, Sprite _icon, string _name, bool _bought, bool _timer) {
			id = _id;
			picture.sprite = _icon;
			description.text = _name;
			// The timer is shown only on items that are not yet bought.
			timer.SetActive(_timer && !_bought);
			bought.SetActive(_bought);
		}

		public void OnClick() {
			Select();
			IngameStoreUI.SetSelection(id, false);
		}

		/// <summary>
		/// Resets the previously selected row to the normal sprite before highlighting this one, so
		/// only one row is highlighted at a time.
		/// </summary>
		public void Select() {
			if (selected != null) {
				selected.button.image.sprite = spriteNormal;
			}
			selected = this;
			button.image.sprite = spriteHighlight;
		}
	}
}
