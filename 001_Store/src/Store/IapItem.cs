using Stores.Core;
using System;
using UnityEngine;

namespace Store {
	[Serializable]
	public class IapItem {

		public string id = string.Empty;
		public string skuGoogle = string.Empty;
		public string skuWindows = string.Empty;
		public IapType type;
		public string locaIdTitle = string.Empty;
		public string locaIdDescription = string.Empty;
		public string title = string.Empty;
		public string description = string.Empty;
		public Sprite icon;
		public Sprite screenshot;
		public int coins;
		public string[] bundleContent;
		public bool hideIfContentBought;

		// The offer window in hours after the offer timer started; no duration means no time limit.
		public float offerStartHours;
		public float offerDurationHours;

		[HideInInspector]
		public string price = string.Empty;
		[HideInInspector]
		public decimal priceValue;
		[HideInInspector]
		public string currency = string.Empty;
		[HideInInspector]
		public int amount;
		// An item can be bought until the store finds it bought or hides it.
		[HideInInspector]
		public IapState state = IapState.available;
		[HideInInspector]
		public bool notified;

		public string GetSku() {
			return string.IsNullOrEmpty(skuGoogle) ? id : skuGoogle;
		}

		public bool HasIdOrSku(string _idOrSku) {
			return id.Equals(_idOrSku) || skuGoogle.Equals(_idOrSku);
		}

		public bool Contains(string _id) {
			return bundleContent != null && Array.IndexOf(bundleContent, _id) >= 0;
		}

		// MaxValue: no time limit. MinValue: the window has not begun or is over.
		public TimeSpan GetTimeLeft(TimeSpan _sinceFirstStart) {
			if (offerDurationHours <= 0f) {
				return TimeSpan.MaxValue;
			}
			TimeSpan start = TimeSpan.FromHours(offerStartHours);
			TimeSpan left = start + TimeSpan.FromHours(offerDurationHours) - _sinceFirstStart;
			if (_sinceFirstStart < start || left <= TimeSpan.Zero) {
				return TimeSpan.MinValue;
			}
			return left;
		}

		// Bundles first, then the cheaper item; the id keeps the order fixed.
		public static int Compare(IapItem _a, IapItem _b) {
			if (_a.type != _b.type) {
				return _b.type.CompareTo(_a.type);
			}
			if (_a.priceValue != _b.priceValue) {
				return _a.priceValue.CompareTo(_b.priceValue);
			}
			return string.CompareOrdinal(_a.id, _b.id);
		}
	}
}
