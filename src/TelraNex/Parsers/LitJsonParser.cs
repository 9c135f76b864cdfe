/*
 * Parses a JSON string with LitJson and loads entries from chosen top-level arrays into the shared
 * product inventory on GarlarelInAppLib.Instance. The constructor indexes right after parsing, so
 * externalDataImportKeys must be set first; null or empty input leaves Data null and skips
 * indexing.
 */
using UnityEngine;
using LitJson;
using TelraNex;
using System;

namespace TelraNex.Parsers{
	public class LitJsonParser{
		
		public JsonData Data;
		
		public LitJsonParser(string input){
			
			if(!string.IsNullOrEmpty(input)){
				Data = JsonMapper.ToObject(input);			
				IndexMetaData();
			}
		}
		
		/// <summary>
		/// With no key, returns the whole tree; a lookup that throws is logged and yields null.
		/// </summary>
		public JsonData GetParseData(string key = null){
			if(!string.IsNullOrEmpty(key)){
				try{
					return Data[key];
				}catch(Exception ex){
					Debug.Log("Key not found: "+key);
					Debug.LogError(ex.ToString());
					return null;
				}
			}
			return Data;
		}
		
		/// <summary>
		/// Matches the key, or the key plus "s", against enum names ignoring case, so "weapon"
		/// matches a member named Weapons; no match gives None.
		/// </summary>
		private GeneralInventoryCategory determineCategory(string key){
			var altKey = key+"s";
			foreach(GeneralInventoryCategory e in Enum.GetValues(typeof(GeneralInventoryCategory))){
				var lower = e.ToString().ToLower();
				if(lower == key.ToLower() || lower == altKey.ToLower()){
					return (GeneralInventoryCategory)Enum.Parse(typeof(GeneralInventoryCategory),lower,true);
				}
			}
			return GeneralInventoryCategory.None;
		}
		
		public void IndexMetaData(){
			if(GarlarelInAppLib.Instance.productInventory == null){
				GarlarelInAppLib.Instance.productInventory = new Inventory();
			}
			var defaultCategory = GeneralInventoryCategory.None;
			var importKeys = GarlarelInAppLib.Instance.externalDataImportKeys;  
			foreach(var key in importKeys){
				try{	
					var category = Data[key];
					
					// A throw inside one key's loop is caught below, so items already added remain
					// and the next key still runs.
					for(int i=0, count=category.Count; i<count;i++){
						var item = new InventoryItem();
						item.Id = (string)category[i]["id"];
						item.title = (string)category[i]["name"];
						item.category = determineCategory(key);
						item.RawMetadata = category[i];
						// If the quantity cast throws, a warning is logged and purchaseableAmount
						// keeps its value from construction.
						try{
							item.purchaseableAmount = (int)category[i]["quantity"];
						}catch(Exception){
							Debug.LogWarning("product: "+(string)category[i]["id"]);
						}
						
						
						GarlarelInAppLib.Instance.productInventory.Add((string)category[i]["id"],item);
					}
					Debug.Log("COUNT::"+GarlarelInAppLib.Instance.productInventory.Count().ToString());
				}catch(Exception ex){
					Debug.LogError(ex.ToString());
				}
				
			}
		}
	}
}
