/*
 * Plain holder for one store product's details: ids, type, price text, currency code, price
 * amount, title and description.
 */
using UnityEngine;

public class SkuDetails {
	public SkuDetails(){
		
	}
	public string itemType { get; set; }
	public string productId { get; set; }
	public string type { get; set; }
	public string price { get; set; }
	public string priceCurrencyCode { get; set; }
	public decimal priceAmountMicros { get; set; }
	public string title { get; set; }
	public string description { get; set; }
}
