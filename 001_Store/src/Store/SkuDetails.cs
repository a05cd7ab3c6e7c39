/*
 * Data holder for one store product: id, title, description, price as text and decimal, currency
 * and IapState.
 */
namespace Stores.Core {
	public class SkuDetails {

		public string id;
		public string title;
		public string description;
		public string price;
		public decimal priceValue;
		public string currency;
		public IapState state;

		/// <summary>
		/// Copies each argument into its field unchanged.
		/// </summary>
		public SkuDetails(string _id, string _title, string _description, string _price, decimal _priceValue, string _currency, IapState _state) {
			id = _id;
			title = _title;
			description = _description;
			price = _price;
			priceValue = _priceValue;
			currency = _currency;
			state = _state;
		}
	}
}
