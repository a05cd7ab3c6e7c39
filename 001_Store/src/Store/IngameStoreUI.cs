/*
 * Screen side of the in-game store: one instance, stored in Awake, sits behind static methods that
 * IngameStore calls, and each method does nothing while no instance exists. It keeps the list
 * entries it created, the selected item id and the shown/hidden state. SetSelection fills the
 * detail panel from IngameStore.GetIapInfos. While the store shows, Update refreshes the offer
 * countdown every frame. Buy clicks go back to IngameStore.OnBuy with the button's id and whether
 * it was the coin button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Store {
	public class IngameStoreUI : MonoBehaviour {

		public enum StoreState {
			Hidden,
			Showing
		}

		private const string locaIdBusy = "STORE_BUSY";
		private const string locaIdOffline = "STORE_OFFLINE";

		public GameObject window;
		public Animator animator;
		public GameObject startButton;
		public Text numNewItemsText;
		public Text coinsText;

		public Transform listParent;
		public IngameStoreEntry entryPrefab;

		public Text titleText;
		public Text descriptionText;
		public Image screenshotImage;
		public GameObject offerTimer;
		public Text offerTimeText;
		public IngameStoreButton buttonMoney;
		public IngameStoreButton buttonCoins;

		/// <summary>
		/// Static, so it can be read with no instance; Awake and Close set Hidden, Show sets
		/// Showing.
		/// </summary>
		public static StoreState state { get; protected set; }

		/// <summary>
		/// The last IngameStoreUI to run Awake.
		/// </summary>
		private static IngameStoreUI instance;
		private List<IngameStoreEntry> entries = new List<IngameStoreEntry>();
		/// <summary>
		/// Empty until SetSelection sets it; ShowDetails and Update use it.
		/// </summary>
		private string selectedId = string.Empty;

		#region Unity Core

		private void Awake() {
			instance = this;
			state = StoreState.Hidden;
			window.SetActive(false);

			// The store may have woken first; then its coins and list are taken over here.
			UpdateCoins();
			if (IngameStore.initialized) {
				SetNumNewItems(IngameStore.numItemsAvailable);
				IngameStore.UpdateBundles(string.Empty, false);
			}
		}

		private void Update() {
			// offerTimer is only active after SetOfferTime found a running window, so no countdown
			// ticks for items without one.
			if (state == StoreState.Showing && offerTimer.activeSelf) {
				SetOfferTime(IngameStore.GetSpecialOfferTime(selectedId));
			}
		}

		#endregion

		#region Interface

		// Enabling the animator plays its fade-in from the start; the clip's end event reaches
		// IngameStore.OnFadeIn. The first show starts the offer window; each show recounts the items
		// and lists them anew.
		public static void Show() {
			if (instance == null) {
				return;
			}
			state = StoreState.Showing;
			instance.window.SetActive(true);
			instance.animator.enabled = true;
			IngameStore.StartSpecialOfferTimer();
			IngameStore.UpdateBundles(string.Empty, false);
		}

		public static void Close() {
			if (instance == null) {
				return;
			}
			state = StoreState.Hidden;
			instance.animator.enabled = false;
			instance.window.SetActive(false);
		}

		public static void ShowStartButton(bool _show) {
			if (instance == null) {
				return;
			}
			instance.startButton.SetActive(_show);
		}

		// _selectEntry also highlights the item's list entry; a clicked entry has done that itself.
		public static void SetSelection(string _id, bool _selectEntry) {
			if (instance == null) {
				return;
			}
			instance.selectedId = _id;
			if (_selectEntry) {
				// Every entry with a matching id gets Select, not only the first.
				for (int i = 0; i < instance.entries.Count; i++) {
					if (instance.entries[i].id.Equals(_id)) {
						instance.entries[i].Select();
					}
				}
			}
			// The panel is refreshed even when no entry is highlighted.
			instance.ShowDetails();
		}

		public static void ClearList() {
			if (instance == null) {
				return;
			}
			// Destroy takes effect at the end of the frame, so the list is emptied at once to keep
			// later calls off the old entries.
			for (int i = 0; i < instance.entries.Count; i++) {
				Destroy(instance.entries[i].gameObject);
			}
			instance.entries.Clear();
		}

		public static void AddEntry(string _id, Sprite _icon, string _title, bool _bought, bool _timer) {
			if (instance == null) {
				return;
			}
			// Each new entry goes under listParent, so entries appear in the order AddEntry is
			// called.
			IngameStoreEntry entry = Instantiate(instance.entryPrefab, instance.listParent);
			entry.Init(_id, _icon, _title, _bought, _timer);
			instance.entries.Add(entry);
		}

		// The list was rebuilt after a purchase: the bought item stays selected and shows as bought.
		public static void OnPurchase() {
			if (instance == null) {
				return;
			}
			SetSelection(instance.selectedId, true);
		}

		public static void SetNumNewItems(int _count) {
			if (instance == null) {
				return;
			}
			instance.numNewItemsText.text = _count.ToString();
			// The badge hides at zero: 3 shows "3", 0 hides it.
			instance.numNewItemsText.gameObject.SetActive(_count > 0);
		}

		public static void UpdateCoins() {
			if (instance == null) {
				return;
			}
			instance.coinsText.text = IngameStore.coins.ToString();
		}

		public static void DeactivateAnimator() {
			if (instance == null) {
				return;
			}
			instance.animator.enabled = false;
		}

		/// <summary>
		/// The wording comes from whatever text lookup IngameStore.LocaCallback holds.
		/// </summary>
		public static string GetBusyString() {
			return IngameStore.LocaCallback(locaIdBusy);
		}

		public static string GetOfflineString() {
			return IngameStore.LocaCallback(locaIdOffline);
		}

		// The click handler of both buy buttons.
		public void OnBuyClicked(IngameStoreButton _button) {
			IngameStore.OnBuy(_button.id, _button.coinButton);
		}

		#endregion

		private void ShowDetails() {
			Sprite screenshot = null;
			string price = string.Empty;
			int coins = 0;
			string description = string.Empty;
			TimeSpan time = TimeSpan.MinValue;
			int amount = 0;
			// A false result leaves the panel untouched, so the previous item's details stay
			// shown.
			if (!IngameStore.GetIapInfos(selectedId, ref screenshot, ref price, ref coins, ref description, ref time, ref amount)) {
				return;
			}

			// The title is not among GetIapInfos' outputs, so it is read from the item itself.
			titleText.text = IngameStore.GetItem(selectedId).title;
			descriptionText.text = description;
			screenshotImage.sprite = screenshot;
			SetOfferTime(time);

			// Both buttons get the same data; OnBuyClicked tells them apart by coinButton.
			buttonMoney.SetData(selectedId, price, coins);
			buttonCoins.SetData(selectedId, price, coins);
			// With an amount above 0, neither buy button is offered.
			if (amount > 0) {
				buttonMoney.gameObject.SetActive(false);
				buttonCoins.gameObject.SetActive(false);
			}
		}

		private void SetOfferTime(TimeSpan _time) {
			// MinValue and MaxValue are GetTimeLeft's markers for a window not running and for no
			// time limit, and both hide the timer.
			bool running = _time > TimeSpan.MinValue && _time < TimeSpan.MaxValue;
			offerTimer.SetActive(running);
			if (running) {
				// Hours are total hours and can pass 24: 27 h 5 min 9 s shows 27:05:09.
				offerTimeText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)_time.TotalHours, _time.Minutes, _time.Seconds);
			}
		}
	}
}
