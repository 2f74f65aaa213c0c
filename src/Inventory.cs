/*
 * Holds two string-keyed maps, SKU details and purchases; both start null.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inventory {
	public Inventory(){
		
	}
    public Dictionary<string, SkuDetails> skuMap { get; set; }
    public Dictionary<string, Purchase> purchaseMap { get; set; }
}
