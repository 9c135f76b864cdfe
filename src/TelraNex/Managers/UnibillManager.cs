/*
 * Connects the inventory to Unibill. Start optionally downloads external product data, then
 * StartManager subscribes to Unibill's events and initialises it. When the biller is ready, each
 * store item becomes an InventoryItem under a short key. Purchase, cancel, failure and
 * failed-restore events look that key up again and pass the item to the matching callback on
 * GarlarelInAppLib, and Purchase starts a buy from a short key or a full store Id.
 */
using UnityEngine;
using TelraNex.Managers;
using TelraNex.Parsers;
using TelraNex;
using System.Linq;
using System;
using Unibill;

namespace TelraNex.Managers{
	public class UnibillManager : GarlarelInAppManager{
		
		LitJsonParser parser;
		
		// Use this for initialization
		void Start () {
			// With a URL set, the manager starts only after the download: the text reaches
			// StartManager, and a failed download calls StartupFailed.
			if(!string.IsNullOrEmpty(GarlarelInAppLib.Instance.externalDataUrl)){
				LoadExternalData("productMetadata",this.StartManager,this.StartupFailed);
			}else{
				StartManager();
			}
		}
		
		public void StartupFailed(string loadedData){
			Debug.LogError("Unibill manager startup failed");
			Debug.LogError(loadedData.ToString());
		}
		
	
		public void StartManager(string loadedData=null){
			if(!string.IsNullOrEmpty(loadedData)){
				parser = new LitJsonParser(loadedData);
			}
			// Handlers are added on each call, so calling StartManager twice would run each
			// handler twice per event.
			Unibiller.onBillerReady += onInitialised; 
        	Unibiller.onPurchaseCompleteEvent += onPurchaseComplete;
			Unibiller.onPurchaseCancelled += onPurchaseCanceled;
			Unibiller.onPurchaseFailed += onPurchaseFailed;
			Unibiller.onTransactionsRestored += onRestoreTransactionsFailed;
			Debug.Log("StartUniBillSystem");
        	Unibiller.Initialise(null);	
		}
		
		private void onRestoreTransactionsFailed(bool passed){
			// Only a failed restore reaches the registered callback.
			if(!passed){
				Debug.Log("Failed onRestoreTransactions");
				var restorefail = GarlarelInAppLib.Instance.GetRestoreFailureMethod();
				restorefail.Invoke();
			}	
		}
		
		public void RestoreTransactions(){
			Unibiller.restoreTransactions();		
		}
		
		public string[] PullReceiptForProduct(PurchasableItem prod){
			return null;	
		}
		
		private void onPurchaseCanceled(PurchasableItem item){
			// Removes the filter prefix, then keeps the first dot-separated segment, so with
			// prefix "com.example." the Id "com.example.gems.small" gives the key "gems".
			var keyRaw = item.Id.Replace(GarlarelInAppLib.Instance.ProductFilterString,string.Empty);
			var splitter = keyRaw.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
			var key = splitter[0];
			// Null when the key was never indexed; the callback then receives null.
			var product = GarlarelInAppLib.Instance.productInventory.Lookup(key);
			Debug.Log("Canceled purchase for:"+item.localizedTitle);
			var failure = GarlarelInAppLib.Instance.GetPurchaseCancelMethod();
			failure.Invoke(product);
		}
		
		private void onPurchaseFailed (PurchasableItem item)
        {
			Debug.Log("Failed purchase for:"+item.localizedTitle);
			var keyRaw = item.Id.Replace(GarlarelInAppLib.Instance.ProductFilterString,string.Empty);
			var splitter = keyRaw.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
			var key = splitter[0];
			var product = GarlarelInAppLib.Instance.productInventory.Lookup(key);
			Debug.Log("Canceled purchase for:"+item.localizedTitle);
			var failure = GarlarelInAppLib.Instance.GetPurchaseFailureMethod();
			failure.Invoke(product);
        }

        private GeneralInventoryCategory AttemptDeriveCategory(string id){
			Debug.Log("ID:"+id);
			var keys = GarlarelInAppLib.Instance.externalDataImportKeys;
			// The id is lowercased but the keys are not, so a key matches only if written in lower
			// case. The appended "s" lets a singular id match a plural key, such as "gem" against
			// "gems", and Enum.Parse throws when a matching key has no enum member.
			var searchId = id.ToLower();
			foreach(var key in keys){
				if(searchId.Contains(key) || (searchId+"s").Contains(key)){
					return (GeneralInventoryCategory)Enum.Parse(typeof(GeneralInventoryCategory),key.ToLower(),true);
				}
			}
			return GeneralInventoryCategory.None;
		}
		
		private void onInitialised (UnibillState result)
        {
            switch (result) {
			    case UnibillState.SUCCESS:
			    case UnibillState.SUCCESS_WITH_ERRORS:
			        Debug.Log("Unibill started");
			                
			        PurchasableItem[] purchasableItems = Unibiller.AllPurchasableItems;
					var pCount = purchasableItems.Length;
					Debug.Log("Unibill PurchasableItem");
			        for (int i=0;i<pCount;i++){
						var purchaseItemKey = purchasableItems[i].Id.Replace(GarlarelInAppLib.Instance.ProductFilterString,string.Empty);
						var splitter = purchaseItemKey.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
						purchaseItemKey = splitter[0];
			        	try{
							// An item already in the inventory is updated in place; Add below then
							// hits a duplicate key, which Inventory only logs, so the updated
							// object stays stored.
							var productData = GarlarelInAppLib.Instance.productInventory.Lookup(purchaseItemKey);
							
							if(productData == null){
								productData = new InventoryItem();
							}
							
							productData.Id = purchasableItems[i].Id;
							productData.title = purchasableItems[i].name;
							
							try{
								// Descriptions may carry "amount|text": "100|Bag of gems" gives
								// purchaseableAmount 100 and description "Bag of gems". A
								// non-numeric amount keeps the whole string and leaves the amount
								// unchanged, and text after a second bar is dropped.
								var descSplit = purchasableItems[i].description.Split('|');
								if(descSplit.Length > 1){
									productData.purchaseableAmount = Int32.Parse(descSplit[0]);
									productData.description = descSplit[1];
								}else{
									productData.description = purchasableItems[i].description;
								}
							}catch{
								productData.description = purchasableItems[i].description;
							}
							
							
							productData.price = purchasableItems[i].localizedPriceString;
                            // A null localized price gets a placeholder only in the editor; the
                            // fallback path below does so on every platform.
                            if (productData.price == null && Application.isEditor)
                            {
                                productData.price = "$989.99";
                            }
							
							// Kept so Purchase can hand the original PurchasableItem back to
							// Unibill.
							productData.RawProductData = purchasableItems[i];
							
							Debug.Log("ID Name: "+purchaseItemKey);
							GarlarelInAppLib.Instance.productInventory.Add(purchaseItemKey,productData);
						}catch(System.Exception){
						
							// Fallback when indexing throws: builds a fresh item with the same
							// fields and adds it under the same key.
							var productData2 = new InventoryItem();
							productData2.Id = purchasableItems[i].Id;
							productData2.title = purchasableItems[i].name;
							
							try{
								var descSplit = purchasableItems[i].description.Split('|');
								if(descSplit.Length > 1){
									productData2.purchaseableAmount = Int32.Parse(descSplit[0]);
									productData2.description = descSplit[1];
								}else{
									productData2.description = purchasableItems[i].description;
								}
							}catch{
								productData2.description = purchasableItems[i].description;
							}
							
							productData2.price = purchasableItems[i].localizedPriceString;
                            if (productData2.price == null)
                                {
                                productData2.price = "$989.99";
                            }
							productData2.RawProductData = purchasableItems[i];
							GarlarelInAppLib.Instance.productInventory.Add(purchaseItemKey,productData2);
							
						}
			        	
			        }
					Debug.Log("Indexed "+GarlarelInAppLib.Instance.productInventory.Count()+" products");
					var allProds = GarlarelInAppLib.Instance.productInventory.AllProducts();
					foreach(var prod in allProds){
						Debug.Log(prod.Value.Id);
					}
			        break;
			    case UnibillState.CRITICAL_ERROR:
			        Debug.Log("Unibill failed to start, please see error log");
			        break;
			}     
        }
			
        private void onPurchaseComplete (PurchaseEvent evt){
			
			Debug.Log(evt.PurchasedItem.Id);
			Debug.Log("Purchase success");
			
			Debug.Log(evt.Receipt);
			
			// Same prefix removal and first segment as onInitialised, used to find the indexed
			// item for fulfillment.
			var purchaseInfo = evt.PurchasedItem.Id.Replace(GarlarelInAppLib.Instance.ProductFilterString,string.Empty).Split('.');
			
			var product = GarlarelInAppLib.Instance.productInventory.Lookup(purchaseInfo[0]);
			
			FulfillPurchase(product);		
        }
		
		public void Purchase(string key){
			// Passing the key as both arguments lets callers use either the short inventory key or
			// the full store Id.
			var productData = GarlarelInAppLib.Instance.productInventory.Lookup(key, key);
			Debug.Log(productData);
			PurchasableItem purchaseProduct = (PurchasableItem)productData.RawProductData;
			Debug.Log("Purchase");
			Debug.Log(productData);
			Debug.Log(purchaseProduct);
			// Unibill receives the full store Id from the stored PurchasableItem, not the short
			// key.
			Unibiller.initiatePurchase(purchaseProduct.Id,string.Empty);
		}
		// Update is called once per frame
		void Update () {
		
		}
	}

}
