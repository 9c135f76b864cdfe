/*
 * Stores product entries under a short key, with lookup either by that key or by the item's full
 * store Id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelraNex;

namespace TelraNex{
	public class Inventory{
		private Dictionary<string, InventoryItem> _inventory = new Dictionary<string, InventoryItem>();

		public Inventory(){
		}
		
		public void Add(string key,InventoryItem item){
			try{
				// A duplicate key throws inside Dictionary.Add and is only logged, so the first
				// item stays.
				_inventory.Add(key,item);
			}catch(Exception ex){
				Debug.Log(ex.ToString());
			}
		}
		
		public void Remove(string key){
			try{
				_inventory.Remove(key);
			}catch(Exception ex){
				Debug.Log(ex.ToString());
			}
		}
		
		public InventoryItem Lookup(string key,string itemId=""){
			// Linear scan that returns the first entry whose key or Id matches.
			foreach(var kv in _inventory){
				if(kv.Key == key || kv.Value.Id == itemId){				
					return kv.Value;
				}
			}
			return null;	
		}
		
		public int Count(){
			return _inventory.Count;
		}
		
		public Dictionary<string, InventoryItem> AllProducts(){
			// Returns the live dictionary, not a copy.
			return _inventory;	
		}
	}
	
	public class InventoryItem{
		
		public string Id;
		public string title;
		public string description;
		public string price;

		public int purchaseableAmount;
		
		public object RawProductData {get; set;}
		
		public GeneralInventoryCategory category{get;set;}
		
		public object RawMetadata {get; set;}
		
		public InventoryItem(){
			
		}
		
		public bool MeetsAmountCriteria(int amount){
			Debug.Log("DRR---->"+purchaseableAmount);
			// For example, an amount of 5 meets a request of 3 or 5 but not 6.
			if(purchaseableAmount >= amount){
				return true;
			}
			return false;
		}
	}
}
