/*
 * Runs the in-game shop as a persistent singleton that is both the Unity IAP listener and the
 * keeper of ownership, coins and offer visibility. Awake loads saved ownership and coins from
 * PlayerPrefs, registers every configured item as a non-consumable Google Play product and starts
 * Unity IAP. When initialization finishes, store data flows through
 * OnQueryInventorySucceededEvent, and purchases flow through ProcessPurchase and OnPurchase, or
 * through BuyPerCoins for coin payments. Each of these paths ends the same way: CountNewItems
 * recomputes item states, UpdateBundles rebuilds the IngameStoreUI list, and Save writes the
 * result. The static busy flag is set while a store purchase is pending, and OnBuy and Restore
 * refuse to start while it is set.
 */
using Stores.Core;
using Stores.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

namespace Store {
	public class IngameStore : MonoBehaviour, IStoreListener {

		/// <summary>
		/// Both are assigned only in OnInitialized and stay null until Unity IAP has reported
		/// success.
		/// </summary>
		private static IStoreController storeController;
		private static IExtensionProvider storeExtensionProvider;

		/// <summary>
		/// Key for the current save format, which begins with the coin count followed by id;amount
		/// pairs.
		/// </summary>
		public const string savekeyNew = "ItemStoreNew";
		/// <summary>
		/// Key for the older save format, which holds only id;amount pairs and no coin count; it is
		/// read but never written.
		/// </summary>
		public const string savekey = "ItemStore";
		/// <summary>
		/// Holds the first-start timestamp as "yyyy-MM-dd HH:mm:ss"; DateTime.MinValue is stored
		/// until StartSpecialOfferTimer replaces it.
		/// </summary>
		public const string savekeyFirstStart = "FirstStart";

		public IapItem[] items;
		public IapEditorPlatform editorPlatform = IapEditorPlatform.google;

		[TextArea(13, 10)]
		public string googleBillingFree;
		[TextArea(13, 10)]
		public string googleBillingFull;

		private static IngameStoreLockFocusDelegate lockCallback;
		private static IngameStoreVisibilityDelegate storeVisibilityCallback;
		private static LocaDelegate locaCallback;

		public static Action<string> UnlockContentCallback = delegate(string id) { return; };

		public static bool busy { get; protected set; }
		public static bool initialized { get; protected set; }
		public static int coins { get; protected set; }
		public static int numItemsAvailable { get; protected set; }
		public static bool fullVersion { get; protected set; }

		/// <summary>
		/// Reference point for timed offers; elapsed time is DateTime.Now minus this value.
		/// </summary>
		private DateTime timeFirstStart;

		/// <summary>
		/// The single live store; Awake destroys any later copy, and every static method reads
		/// items through it.
		/// </summary>
		private static IngameStore instance;

		public static Action<string, string, float> PurchaseCallback = delegate(string id, string isoCurrency, float amount) { return; };

		#region Unity Core

		/// <summary>
		/// Enforces the singleton, loads saved state before any product is registered, and then
		/// hands the builder to Unity IAP.
		/// </summary>
		private void Awake() {
			Debug.Log("IngameStore: Awake");

			fullVersion = false;

			if (instance != null) {
				Destroy(gameObject);
				return;
			}

			instance = this;

			// Assigning through the LocaCallback property, not only the field, fills empty item
			// titles and descriptions from their loca ids right away.
			locaCallback = LocaManager.GetString;
			if (locaCallback != null) {
				LocaCallback = locaCallback;
			}
			DontDestroyOnLoad(gameObject);

			Load();

			StandardPurchasingModule module = StandardPurchasingModule.Instance();
			module.useFakeStoreUIMode = FakeStoreUIMode.Default;
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(googleBillingFree);

			for (int i = 0; i < items.Length; i++) {
				string key = items[i].id;
				string store = "GooglePlay";
				string sku = items[i].skuGoogle;

				// Each item is registered under its own id, mapped to its Google Play SKU, so
				// Unity IAP later reports the item id as definition.id.
				builder.AddProduct(key, ProductType.NonConsumable, new IDs() { { sku, store } });
				Debug.Log("IngameStore: add product: " + store + " - " + key + " - " + sku);
			}

			UnityPurchasing.Initialize(this, builder);
			// Set as soon as initialization is requested, before OnInitialized or
			// OnInitializeFailed has been called.
			initialized = true;
		}

		// Unity IAP implementation
		public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions) {
			Debug.Log("IngameStore: OnInitialized - " + _controller.products.all.Length + " items found!");

			storeController = _controller;
			storeExtensionProvider = _extensions;

			// Maps each product to a state: a receipt means purchased, otherwise
			// availableToPurchase means available, otherwise undef.
			SkuDetails[] details = new SkuDetails[storeController.products.all.Length];
			for (int i = 0; i < details.Length; i++) {
				IapState state = IapState.undef;
				if (storeController.products.all[i].receipt != null) {
					state = IapState.purchased;
				} else if (storeController.products.all[i].availableToPurchase) {
					state = IapState.available;
				}
				details[i] = new SkuDetails(storeController.products.all[i].definition.id, storeController.products.all[i].metadata.localizedTitle, storeController.products.all[i].metadata.localizedDescription, storeController.products.all[i].metadata.localizedPriceString, storeController.products.all[i].metadata.localizedPrice, storeController.products.all[i].metadata.isoCurrencyCode, state);
			}

			OnQueryInventorySucceededEvent(details);
		}

		// Unity IAP implementation
		public void OnInitializeFailed(InitializationFailureReason error) {
			switch (error) {
				case InitializationFailureReason.AppNotKnown:
					Debug.LogError("IngameStore: OnInitializeFailed (Is your App correctly uploaded on the relevant publisher console?)");
					break;
				case InitializationFailureReason.PurchasingUnavailable:
					Debug.Log("IngameStore: OnInitializeFailed (Billing disabled!)");
					break;
				case InitializationFailureReason.NoProductsAvailable:
					Debug.Log("IngameStore: OnInitializeFailed (No products available for purchase!)");
					break;
				default:
					Debug.Log("IngameStore: OnInitializeFailed (unknown error)");
					break;
			}
			busy = false;
		}

		/// <summary>
		/// Empty Unity message; removing it has no effect on behaviour.
		/// </summary>
		private void Update() {

		}

		private void OnDeferred(Product item) {
			Debug.Log("IngameStore: OnDeferred: " + item.definition.id);
		}

		/// <summary>
		/// A successful restore rereads all products and reapplies them as a fresh inventory query.
		/// </summary>
		private void OnTransactionsRestored(bool success) {
			Debug.Log("IngameStore: OnTransactionsRestored " + success);
			if (success) {
				OnQueryInventorySucceededEvent(GenerateDetails(storeController.products));
			} else {
				busy = false;
			}
		}

		#endregion

		#region Interface

		public static IngameStoreVisibilityDelegate StoreVisibilityCallback {
			get {
				return storeVisibilityCallback;
			}
			set {
				storeVisibilityCallback = value;
			}
		}

		public static IngameStoreLockFocusDelegate LockCallback {
			get {
				return lockCallback;
			}
			set {
				lockCallback = value;
			}
		}

		/// <summary>
		/// The setter fills only title and description fields that are still empty and have a loca
		/// id; text already supplied by the store is kept.
		/// </summary>
		public static LocaDelegate LocaCallback {
			get {
				return locaCallback;
			}
			set {
				locaCallback = value;
				if (instance == null) {
					return;
				}
				for (int i = 0; i < instance.items.Length; i++) {
					if (!string.IsNullOrEmpty(instance.items[i].locaIdTitle) && string.IsNullOrEmpty(instance.items[i].title)) {
						instance.items[i].title = locaCallback(instance.items[i].locaIdTitle);
					}
					if (!string.IsNullOrEmpty(instance.items[i].locaIdDescription) && string.IsNullOrEmpty(instance.items[i].description)) {
						instance.items[i].description = locaCallback(instance.items[i].locaIdDescription);
					}
				}
			}
		}

		/// <summary>
		/// Returns true when a purchase has started or a coin purchase has completed. It returns
		/// false while busy, for an item that is already owned, for an unknown id, or when coins
		/// are short. A store purchase leaves busy set until ProcessPurchase or OnPurchaseFailed
		/// clears it.
		/// </summary>
		public static bool OnBuy(string _id, bool _payWithCoins) {
			Debug.Log("IngameStore: OnBuy " + _id + " - " + _payWithCoins);
			if (busy) {
				Debug.LogError("IngameStore: still busy on buy!");
				return false;
			}

			string sku = string.Empty;
			for (int i = 0; i < instance.items.Length; i++) {
				if (string.Equals(instance.items[i].id, _id)) {
					sku = instance.items[i].skuWindows;
					if (instance.items[i].amount > 0) {
						Debug.LogError("IngameStore: item \"" + _id + "\" allready bought!");
						return false;
					}

					if (_payWithCoins) {
						// The coin path finishes synchronously, so busy is never set here.
						return instance.BuyPerCoins(instance.items[i]);
					} else {
						storeController.InitiatePurchase(_id);
						busy = true;
						return true;
					}
				}
			}

			Debug.LogError("IngameStore: item \"" + _id + "\" not found!");
			return false;
		}

		/// <summary>
		/// Sets and immediately clears busy, so a call only logs and has no other effect.
		/// </summary>
		public static void Restore() {
			Debug.Log("IngameStore: Restore");
			if (busy) {
				Debug.LogError("IngameStore: still busy, skipped Restore()");
				return;
			}
			busy = true;

			busy = false;
		}

		/// <summary>
		/// Ownership here means amount &gt; 0; ids come back in items order.
		/// </summary>
		public static List<string> GetPurchasedIAPs() {
			List<string> list = new List<string>();
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items[i].amount > 0) {
					list.Add(instance.items[i].id);
				}
			}
			return list;
		}

		public static bool IsPurchased(string _id) {
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items[i].id.Equals(_id)) {
					return instance.items[i].amount > 0;
				}
			}
			return false;
		}

		public static IapItem GetItem(string _id) {
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items[i].id.Equals(_id)) {
					return instance.items[i];
				}
			}
			Debug.LogError("IapItem " + _id + " not found!");
			return null;
		}

		/// <summary>
		/// Purchased products mark their item, and its bundle content, as owned through an exact id
		/// match. Available products copy the store's title, description and price into the first
		/// item whose id or SKU matches. Afterwards, states are recounted, the list is rebuilt and
		/// the result is saved.
		/// </summary>
		public void OnQueryInventorySucceededEvent(SkuDetails[] _products) {
			string s = "IngameStore: OnQueryInventorySucceededEvent:\n";
			for (int i = 0; i < _products.Length; i++) {
				s += "item: " + _products[i].id + " " + items[i].title + " " + items[i].price + " " + items[i].priceValue + "\n";
			}
			Debug.Log(s);

			for (int skuID = 0; skuID < _products.Length; skuID++) {
				if (_products[skuID].state == IapState.purchased) {
					for (int itemID = 0; itemID < items.Length; itemID++) {
						if (items[itemID].id.Equals(_products[skuID].id)) {
							SetBought(items[itemID]);
						}
					}
				} else if (_products[skuID].state == IapState.available) {
					for (int itemID = 0; itemID < items.Length; itemID++) {
						if (items[itemID].HasIdOrSku(_products[skuID].id)) {
							// Text from the first '(' onward is cut off, so "Coins (App)" becomes
							// "Coins ". Empty store text leaves the localized text in place.
							if (!string.IsNullOrEmpty(_products[skuID].title)) {
								if (_products[skuID].title.IndexOf('(') >= 0) {
									items[itemID].title = _products[skuID].title.Substring(0, _products[skuID].title.IndexOf('('));
								} else {
									items[itemID].title = _products[skuID].title;
								}
							}
							if (!string.IsNullOrEmpty(_products[skuID].description)) {
								items[itemID].description = _products[skuID].description;
							}
							items[itemID].priceValue = _products[skuID].priceValue;
							items[itemID].currency = _products[skuID].currency;
							items[itemID].price = _products[skuID].price;
							Debug.Log("IngameStore: item found: " + _products[skuID].id + " " + items[itemID].title + " " + items[itemID].price + " " + items[itemID].priceValue);
							break;
						}
					}
				}
			}

			busy = false;
			CountNewItems(true);
			UpdateBundles(string.Empty, false);
			Save();
		}

		public void OnQueryInventoryFailedEvent(string _error) {
			Debug.Log("IngameStore: OnQueryInventoryFailedEvent " + _error);
			busy = false;
		}

		public void OnRestoreSucceededEvent() {
			Debug.Log("IngameStore: OnRestoreSucceededEvent()");
			busy = false;
			UpdateBundles(string.Empty, false);
			Save();
		}

		/// <summary>
		/// Returning Complete tells Unity IAP that the transaction is finished, so it will not be
		/// delivered again on the next start.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e) {
			Debug.Log("IngameStore: Purchase OK: " + _e.purchasedProduct.definition.id);
			Debug.Log("IngameStore: Receipt: " + _e.purchasedProduct.receipt);
			OnPurchase(_e.purchasedProduct.definition.id);

			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// Matches the item by id or by Google Play SKU and marks it owned. It reports the sku,
		/// currency and price through PurchaseCallback and unlocks its bundle content. Bundle
		/// entries that match no item go to SpecialIapHandler and UnlockContentCallback instead. It
		/// then refreshes counts, the list and notifications, saves, and clears busy.
		/// </summary>
		public void OnPurchase(string _id) {
			Debug.Log("IngameStore: OnPurchase: " + _id);

			bool found = false;
			int index = 0;
			for (int itemID = 0; itemID < items.Length; itemID++) {
				found = items[itemID].id.Equals(_id);
				if (!found) {
					found = items[itemID].skuGoogle.Equals(_id);
				}
				if (found) {
					index = itemID;
					items[itemID].amount = 1;
					TrackPurchaseAdjust(items[itemID], false);
					PurchaseCallback(items[itemID].GetSku(), items[itemID].currency, (float)items[itemID].priceValue);
					if (items[itemID].bundleContent != null && items[itemID].bundleContent.Length > 0) {
						for (int i = 0; i < items[itemID].bundleContent.Length; i++) {
							if (!SetAmount(items[itemID].bundleContent[i], 1)) {
								SpecialIapHandler.SetIap(items[itemID].bundleContent[i]);
								UnlockContentCallback(items[itemID].bundleContent[i]);
							}
						}
					}
					break;
				}
			}
			CountNewItems(true);

			UpdateBundles(items[index].id, true);
			NotifyIAPs(false);

			Save();
			busy = false;
		}

		public void OnPurchaseFailed(Product _item, PurchaseFailureReason _r) {
			Debug.Log("IngameStore.OnPurchaseFailed: " + _item.definition.id + " - " + _r);
			busy = false;
		}

		/// <summary>
		/// Sends UnlockContentCallback once for each owned item and marks it notified. Passing true
		/// sends the callback again for items that were already notified.
		/// </summary>
		public static void NotifyIAPs(bool _all) {
			if (instance == null) {
				return;
			}

			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items[i].notified && !_all) {
					continue;
				}
				if (instance.items[i].amount < 1) {
					continue;
				}
				if (UnlockContentCallback != null) {
					UnlockContentCallback(instance.items[i].id);
				}
				instance.items[i].notified = true;
			}
		}

		#endregion

		#region Save/Load

		/// <summary>
		/// Amounts are reset to 0 and then rebuilt from both save keys. Coins take the larger of
		/// the current value and the new-format value; the old format contributes 0. Offer and UI
		/// state is recomputed, but the badge is not updated.
		/// </summary>
		private void Load() {
			if (PlayerPrefs.HasKey(savekeyFirstStart)) {
				timeFirstStart = DateTime.ParseExact(PlayerPrefs.GetString(savekeyFirstStart), "yyyy-MM-dd HH:mm:ss", null);
			} else {
				// A missing key means the offer timer has not started; MinValue marks that until
				// StartSpecialOfferTimer runs.
				timeFirstStart = DateTime.MinValue;
				PlayerPrefs.SetString(savekeyFirstStart, timeFirstStart.ToString("yyyy-MM-dd HH:mm:ss"));
			}

			for (int i = 0; i < items.Length; i++) {
				items[i].amount = 0;
			}

			if (PlayerPrefs.HasKey(savekeyNew)) {
				coins = Mathf.Max(coins, ParseSaveData(PlayerPrefs.GetString(savekeyNew), 1));
			}
			if (PlayerPrefs.HasKey(savekey)) {
				coins = Mathf.Max(coins, ParseSaveData(PlayerPrefs.GetString(savekey), 0));
			}

			CountNewItems(false);
			IngameStoreUI.UpdateCoins();
		}

		/// <summary>
		/// Reads id;amount pairs starting at _offset. For "120;sword;1;" with offset 1, the split
		/// gives four parts: it reads "sword" with amount 1, stops at the trailing empty part and
		/// returns 120. With offset 0 it returns 0.
		/// </summary>
		private int ParseSaveData(string _data, int _offset) {
			Debug.Log("IngameStore - Load (offset " + _offset + "):" + _data);

			string[] tmpArray = _data.Split(new char[] { ';' });
			// The loop bound only caps the number of pairs; the length check ends it at the last
			// complete pair.
			for (int i = 0; i < 9999; i++) {
				if (tmpArray.Length <= i * 2 + _offset + 1) {
					break;
				}
				string key = tmpArray[i * 2 + _offset];
				int lvl = int.Parse(tmpArray[i * 2 + _offset + 1]);

				SetAmount(key, lvl);
				Debug.Log("IngameStore Saved Purchase: '" + key + "(" + lvl + ")");
			}
			return _offset > 0 ? int.Parse(tmpArray[0]) : 0;
		}

		/// <summary>
		/// Writes "coins;id;amount;" for owned items only, so the trailing ';' produces the empty
		/// last part that ParseSaveData skips.
		/// </summary>
		private void Save() {
			string s = coins + ";";

			for (int i = 0; i < items.Length; i++) {
				if (items[i].amount > 0) {
					s += items[i].id + ";" + items[i].amount + ";";
				}
			}

			PlayerPrefs.SetString(savekeyNew, s);
			PlayerPrefs.Save();
		}

		#endregion

		#region Items

		/// <summary>
		/// Standard items are purchased when owned and otherwise counted as new. Other types
		/// (offers) are hidden when owned or when GetTimeLeft is at or below MinValue. They are
		/// also hidden when they contain an owned standard item and hideIfContentBought is set.
		/// Finally, they are hidden when the owned standard items they contain are worth more than
		/// the offer. Remaining available offers are counted.
		/// </summary>
		private int CountNewItems(bool _updateDisplay) {
			numItemsAvailable = 0;
			for (int i = 0; i < items.Length; i++) {
				if (items[i].type != IapType.standard) {
					continue;
				}
				if (items[i].amount > 0) {
					items[i].state = IapState.purchased;
				} else {
					numItemsAvailable++;
				}
			}

			for (int offerID = 0; offerID < instance.items.Length; offerID++) {
				if (items[offerID].type == IapType.standard) {
					continue;
				}
				if (items[offerID].amount > 0 || items[offerID].GetTimeLeft(DateTime.Now - instance.timeFirstStart) <= TimeSpan.MinValue) {
					items[offerID].state = IapState.hidden;
				} else {
					instance.items[offerID].state = IapState.available;
					decimal bundlevalue = 0;
					for (int itemID = 0; itemID < items.Length; itemID++) {
						if (items[itemID].type != IapType.standard) {
							continue;
						}
						if (instance.items[itemID].state == IapState.purchased && items[offerID].Contains(instance.items[itemID].id)) {
							if (instance.items[offerID].hideIfContentBought) {
								instance.items[offerID].state = IapState.hidden;
								break;
							} else {
								bundlevalue += instance.items[itemID].priceValue;
							}
						}
					}
					// For example, an offer priced 4.99 that contains two owned items at 2.99 each
					// (5.98) is hidden.
					if (instance.items[offerID].state != IapState.hidden && bundlevalue > instance.items[offerID].priceValue) {
						instance.items[offerID].state = IapState.hidden;
					}
					if (instance.items[offerID].state == IapState.available) {
						numItemsAvailable++;
					}
				}
			}

			if (_updateDisplay) {
				IngameStoreUI.SetNumNewItems(numItemsAvailable);
			}

			return numItemsAvailable;
		}

		/// <summary>
		/// With no sort id, or right after a purchase, it lists visible items sorted by
		/// IapItem.Compare, available entries first and purchased entries after. With a sort id,
		/// unowned visible items are grouped: the item itself first, then items containing it, then
		/// the rest, and owned items go last. A timer flag is passed only when the time left lies
		/// strictly between MinValue and MaxValue.
		/// </summary>
		public static bool UpdateBundles(string _sortID, bool _freshBought) {
			IapItem offerMaxTime = null;

			Debug.Log("IngameStore: UpdateBundles");
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items[i].type == IapType.bundle && instance.items[i].state == IapState.available) {
					TimeSpan timeleft = instance.items[i].GetTimeLeft(DateTime.Now - instance.timeFirstStart);
					if (timeleft > TimeSpan.MinValue && timeleft < TimeSpan.MaxValue) {
						if (instance.items[i].id.Equals(_sortID)) {
							offerMaxTime = instance.items[i];
						}
					}
				}
			}

			IngameStoreUI.ClearList();
			// In this branch only items in the available or purchased state are added; the undef
			// state is skipped.
			if (string.IsNullOrEmpty(_sortID) || _freshBought) {
				List<IapItem> displayStore = new List<IapItem>();
				for (int i = 0; i < instance.items.Length; i++) {
					if (instance.items[i].state == IapState.hidden) {
						continue;
					}
					displayStore.Add(instance.items[i]);
				}
				displayStore.Sort(IapItem.Compare);

				TimeSpan sessiontime = DateTime.Now - instance.timeFirstStart;
				string notPurchasedID = string.Empty;
				for (int i = 0; i < displayStore.Count; i++) {
					if (displayStore[i].state == IapState.available) {
						TimeSpan time = displayStore[i].GetTimeLeft(sessiontime);
						IngameStoreUI.AddEntry(displayStore[i].id, displayStore[i].icon, displayStore[i].title, displayStore[i].amount > 0, time > TimeSpan.MinValue && time < TimeSpan.MaxValue);
						if (string.IsNullOrEmpty(notPurchasedID) && displayStore[i].amount <= 0) {
							notPurchasedID = displayStore[i].id;
						}
					}
				}

				for (int i = 0; i < displayStore.Count; i++) {
					if (displayStore[i].state == IapState.purchased) {
						IngameStoreUI.AddEntry(displayStore[i].id, displayStore[i].icon, displayStore[i].title, displayStore[i].amount > 0, false);
					}
				}

				// Selection falls back to the first unowned available entry, and otherwise to the
				// first sorted entry.
				if (_freshBought) {
					IngameStoreUI.OnPurchase();
				} else if (string.IsNullOrEmpty(notPurchasedID)) {
					IngameStoreUI.SetSelection(displayStore[0].id, true);
				} else {
					IngameStoreUI.SetSelection(notPurchasedID, true);
				}
			} else {
				List<IapItem> displayFirst = new List<IapItem>();
				List<IapItem> displaySecond = new List<IapItem>();
				List<IapItem> displayThird = new List<IapItem>();
				List<IapItem> displayPurchased = new List<IapItem>();

				for (int i = 0; i < instance.items.Length; i++) {
					if (instance.items[i].state == IapState.hidden) {
						continue;
					}
					if (instance.items[i].amount > 0) {
						displayPurchased.Add(instance.items[i]);
					} else if (instance.items[i].id.Equals(_sortID)) {
						displayFirst.Add(instance.items[i]);
					} else if (instance.items[i].Contains(_sortID)) {
						displaySecond.Add(instance.items[i]);
					} else {
						displayThird.Add(instance.items[i]);
					}
				}
				displayFirst.Sort(IapItem.Compare);
				displaySecond.Sort(IapItem.Compare);
				displayThird.Sort(IapItem.Compare);

				TimeSpan sessiontime = DateTime.Now - instance.timeFirstStart;
				for (int i = 0; i < displayFirst.Count; i++) {
					TimeSpan time = displayFirst[i].GetTimeLeft(sessiontime);
					IngameStoreUI.AddEntry(displayFirst[i].id, displayFirst[i].icon, displayFirst[i].title, displayFirst[i].amount > 0, time > TimeSpan.MinValue && time < TimeSpan.MaxValue);
				}
				for (int i = 0; i < displaySecond.Count; i++) {
					TimeSpan time = displaySecond[i].GetTimeLeft(sessiontime);
					IngameStoreUI.AddEntry(displaySecond[i].id, displaySecond[i].icon, displaySecond[i].title, displaySecond[i].amount > 0, time > TimeSpan.MinValue && time < TimeSpan.MaxValue);
				}
				for (int i = 0; i < displayThird.Count; i++) {
					TimeSpan time = displayThird[i].GetTimeLeft(sessiontime);
					IngameStoreUI.AddEntry(displayThird[i].id, displayThird[i].icon, displayThird[i].title, displayThird[i].amount > 0, time > TimeSpan.MinValue && time < TimeSpan.MaxValue);
				}

				for (int i = 0; i < displayPurchased.Count; i++) {
					IngameStoreUI.AddEntry(displayPurchased[i].id, displayPurchased[i].icon, displayPurchased[i].title, displayPurchased[i].amount > 0, false);
				}

				if (_freshBought) {
					IngameStoreUI.OnPurchase();
				} else {
					IngameStoreUI.SetSelection(_sortID, true);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false without changes if the balance is below the item's coin price. Otherwise
		/// it marks the item and its bundle content owned and deducts coins through AddCoins with a
		/// negative value. It then refreshes state and saves.
		/// </summary>
		private bool BuyPerCoins(IapItem _item) {
			if (coins < _item.coins) {
				return false;
			}

			_item.amount = 1;
			PurchaseCallback(_item.GetSku(), string.Empty, _item.coins);
			if (_item.bundleContent != null && _item.bundleContent.Length > 0) {
				for (int i = 0; i < _item.bundleContent.Length; i++) {
					if (!SetAmount(_item.bundleContent[i], 1)) {
						SpecialIapHandler.SetIap(_item.bundleContent[i]);
						UnlockContentCallback(_item.bundleContent[i]);
					}
				}
			}
			TrackPurchaseAdjust(_item, true);

			AddCoins(-_item.coins);
			CountNewItems(true);
			UpdateBundles(_item.id, true);
			NotifyIAPs(false);
			Save();
			busy = false;
			return true;
		}

		/// <summary>
		/// Sets the amount on every item whose id or Google Play SKU equals _id; the return value
		/// is false when none match, so callers can route the id to SpecialIapHandler.
		/// </summary>
		private bool SetAmount(string _id, int _amount) {
			bool found = false;
			for (int itemID = 0; itemID < items.Length; itemID++) {
				bool same = _id.Equals(items[itemID].id);
				if (!same) {
					same = _id.Equals(items[itemID].skuGoogle);
				}
				if (same) {
					items[itemID].amount = _amount;
					found = true;
				}
			}
			return found;
		}
		#endregion

		#region Animation

		public void OnFadeOut() {

		}

		public void OnFadeIn() {
			IngameStoreUI.DeactivateAnimator();
		}

		#endregion

		#region Coins

		/// <summary>
		/// A negative value larger than the balance is refused. For example, with coins 5 and value
		/// -7, -5 &gt; -7 is true, so nothing changes and the result is false. Every accepted
		/// change raises coinsChanged, updates the UI and saves.
		/// </summary>
		public static bool AddCoins(int _value) {
			if (_value < 0 && -coins > _value) {
				return false;
			}
			coins += _value;
			if (coins < 0) {
				coins = 0;
			}
			if (coinsChanged != null) {
				coinsChanged(coins);
			}
			IngameStoreUI.UpdateCoins();
			instance.Save();
			return true;
		}

		/// <summary>
		/// Subtracts _value; a positive value above the balance is refused, and a negative value
		/// adds coins.
		/// </summary>
		public static bool RemoveCoins(int _value) {
			if (_value > 0 && coins - _value < 0) {
				return false;
			}
			coins -= _value;
			if (coins < 0) {
				coins = 0;
			}
			if (coinsChanged != null) {
				coinsChanged(coins);
			}
			IngameStoreUI.UpdateCoins();
			instance.Save();
			return true;
		}

		#endregion

		#region Google Billing 3 Helper

		/// <summary>
		/// Builds SkuDetails from storeController.products with the same receipt and availability
		/// mapping used in OnInitialized.
		/// </summary>
		public static SkuDetails[] GenerateDetails(ProductCollection _products) {
			SkuDetails[] details = new SkuDetails[_products.all.Length];
			for (int i = 0; i < details.Length; i++) {
				IapState state = IapState.undef;
				if (storeController.products.all[i].receipt != null) {
					state = IapState.purchased;
				} else if (storeController.products.all[i].availableToPurchase) {
					state = IapState.available;
				}
				details[i] = new SkuDetails(storeController.products.all[i].definition.id, storeController.products.all[i].metadata.localizedTitle, storeController.products.all[i].metadata.localizedDescription, storeController.products.all[i].metadata.localizedPriceString, storeController.products.all[i].metadata.localizedPrice, storeController.products.all[i].metadata.isoCurrencyCode, state);
			}
			return details;
		}

		#endregion

		private void TrackPurchaseAdjust(IapItem _item, bool _payedWithCoins) {
		}

		#region Offers

		/// <summary>
		/// Returns the time left on the first non-hidden item with a running timer, or MinValue
		/// when no such item exists or no store exists.
		/// </summary>
		public static TimeSpan GetSpecialOfferTime() {
			if (instance == null) {
				return TimeSpan.MinValue;
			}
			TimeSpan timesincestartup = DateTime.Now - instance.timeFirstStart;
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items[i].state == IapState.hidden) {
					continue;
				}
				TimeSpan time = instance.items[i].GetTimeLeft(timesincestartup);
				if (time > TimeSpan.MinValue && time < TimeSpan.MaxValue) {
					return time;
				}
			}

			return TimeSpan.MinValue;
		}

		public static TimeSpan GetSpecialOfferTime(string _id) {
			if (instance == null) {
				return TimeSpan.MinValue;
			}

			for (int i = 0; i < instance.items.Length; i++) {
				if (!_id.Equals(instance.items[i].id)) {
					continue;
				}
				if (instance.items[i].state == IapState.hidden) {
					return TimeSpan.MinValue;
				}

				TimeSpan timesincestartup = DateTime.Now - instance.timeFirstStart;
				return instance.items[i].GetTimeLeft(timesincestartup);
			}

			Debug.LogError("IngameStore - GetSpecialOfferTime() unknown id: " + _id);
			return TimeSpan.MinValue;
		}

		/// <summary>
		/// The ref arguments are written only when the id is found; on false they keep their
		/// values.
		/// </summary>
		public static bool GetIapInfos(string _id, ref Sprite _screenshot, ref string _price, ref int _coins, ref string _description, ref TimeSpan _time, ref int _amount) {
			for (int i = 0; i < instance.items.Length; i++) {
				if (!_id.Equals(instance.items[i].id)) {
					continue;
				}
				_screenshot = instance.items[i].screenshot;
				_price = instance.items[i].price;
				_coins = instance.items[i].coins;
				_description = instance.items[i].description;
				_amount = instance.items[i].amount;
				_time = GetSpecialOfferTime(_id);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts the offer clock only once; later calls just recount items and refresh the
		/// new-item badge.
		/// </summary>
		public static void StartSpecialOfferTimer() {
			if (instance.timeFirstStart == DateTime.MinValue) {
				instance.timeFirstStart = DateTime.Now;
				PlayerPrefs.SetString(savekeyFirstStart, instance.timeFirstStart.ToString("yyyy-MM-dd HH:mm:ss"));
				PlayerPrefs.Save();
			}
			instance.CountNewItems(true);
		}

		#endregion

		/// <summary>
		/// Marks the item and every bundle entry with a matching id as owned, and passes unmatched
		/// entries to SpecialIapHandler. It then hides available offers that contain this item and
		/// have hideIfContentBought set.
		/// </summary>
		private static void SetBought(IapItem _item) {
			_item.amount = 1;
			if (_item.bundleContent != null && _item.bundleContent.Length > 0) {
				for (int i = 0; i < _item.bundleContent.Length; i++) {
					bool found = false;
					for (int itemID = 0; itemID < instance.items.Length; itemID++) {
						if (instance.items[itemID].id.Equals(_item.bundleContent[i])) {
							instance.items[itemID].amount = 1;
							found = true;
						}
					}
					if (!found) {
						SpecialIapHandler.SetIap(_item.bundleContent[i]);
					}
				}
			}
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items[i].hideIfContentBought && instance.items[i].state == IapState.available) {
					if (instance.items[i].bundleContent != null && instance.items[i].bundleContent.Length > 0 && instance.items[i].Contains(_item.id)) {
						instance.items[i].state = IapState.hidden;
					}
				}
			}
		}

		public delegate void CoinChangedDelegate(int newCoinCount);

		public static event CoinChangedDelegate coinsChanged;
	}
}
