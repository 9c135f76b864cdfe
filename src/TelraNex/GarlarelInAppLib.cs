/*
 * Keeps one persistent instance that owns the in-app purchase setup: configuration values, the
 * product inventory, the manager components, and the callbacks for fulfillment, failure,
 * cancellation and failed restores. Init copies the static GarlarelConfig values onto the
 * instance, then creates one child object per manager name and adds the component of that name.
 * isReady becomes true when that pass completes. Managers reach back through Instance for the URL,
 * filter string, inventory and callbacks, so the callbacks must be set before any store event
 * arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelraNex;
using TelraNex.Managers;
using TelraNex.Config;

namespace TelraNex
{	
public class GarlarelInAppLib:MonoBehaviour
	{
		public bool isReady = false;
		
		public string externalDataUrl = "http://localhost/mhcdn_test/inappdata.txt";

		public List<string> availableManagers = new List<string>();
		
		public List<string> externalDataImportKeys = new List<string>();
		
		public Dictionary<string, GeneralInventoryCategory> ProductCategoryMap = new Dictionary<string, GeneralInventoryCategory>();

		//Also used for filtering valid product keys.
		public string ProductFilterString = "com.welsatra.";
		
		public Inventory productInventory = new Inventory();
		
		GameObject activeManager;
		
		private static GarlarelInAppLib instance;
		
		private Dictionary<string, GarlarelInAppManager> _managers = new Dictionary< string, GarlarelInAppManager>();
		
		private Action<InventoryItem> fullfillmentMethod;
		
		private Action<InventoryItem> purchaseFailureMethod;
		
		private Action restoreFailureMethod;
		
		private Action<InventoryItem> purchaseCancelMethod;
		
		public static GarlarelInAppLib Instance{
			get{
				// Adding the component runs its Awake at once, which registers it as instance and
				// keeps its object across scene loads.
				if(instance == null){
					Debug.LogWarning("No GarlarelInAppLib exists! Creating new one.");
					var instanceContainer = new GameObject("GarlarelInAppLib");
					
					instance = instanceContainer.AddComponent<GarlarelInAppLib>();
				}
				return instance;
			}
		}
	
	      
		void Awake(){
			
			if(instance == null){
				instance = this;
				DontDestroyOnLoad(this.gameObject);
			}else if(instance != this){
				Debug.LogWarning("A GarlarelInAppLib already exists! Destroying new one.");
				// Removes only this component; its GameObject stays in the scene.
				Destroy(this);
			}
		}
		
		private bool loadManagers(string activeManagerId){
			Debug.Log("GarlarelInAppLib: Loading managers");
			try{
				int _created = 0;
				// Each name is tried on its own, so a failed or duplicate name is logged and the
				// rest still load; the method returns true even when none are created.
				foreach(var manager in availableManagers){
					try{
						var obj = NGUITools.AddChild(this.gameObject,new GameObject(manager));
						if(manager == activeManagerId){
							// Set from the name match before the component is added, so it points
							// at the object even if adding the component fails.
							activeManager = obj;
						}
						var _manager = (GarlarelInAppManager)obj.AddComponent(manager);
						if(_manager){
							_managers.Add(manager,_manager);
							_created++;
						}
					}catch(Exception ex){
						Debug.Log("Failed to create manager: "+manager);
						Debug.Log(ex.ToString());
					}
				}
				Debug.Log("GarlarelInAppLib: loaded "+_created.ToString()+" of "+availableManagers.Count+" managers");
				return true;
			}catch(Exception ex){
				Debug.Log(ex.ToString());
			}
			return false;
		}
		
		private bool loadConfig(){
			try{
				// The lists and dictionary are assigned by reference, so the instance and
				// GarlarelConfig share the same collections afterwards, and inspector values are
				// replaced.
				this.externalDataUrl = GarlarelConfig.externalDataUrl;
        		this.availableManagers = GarlarelConfig.availableManagers;
				this.externalDataImportKeys = GarlarelConfig.externalDataImportKeys;
				this.ProductCategoryMap = GarlarelConfig.ProductCategoryMap;
				this.ProductFilterString = GarlarelConfig.ProductFilterString;
				return true;
			}catch(Exception ex){
				Debug.Log(ex.ToString());
			}
			return false;
		}
		
		public void Init(string activeManagerId){
			Debug.Log("Starting TelraNex");
			if(!loadConfig()){
				Debug.Log("GarlarelInAppLib: failed to load configuration, aborting application start.");
				return;
			}
			if(loadManagers(activeManagerId)){
					isReady = true;
			}else{
				Debug.LogError("TelraNex Failed to start correctly!");
			}
		}
		
		public GarlarelInAppManager ActiveManager(){
			return activeManager.GetComponent<GarlarelInAppManager>();	
		}
		
		public void SetActiveManager(string key){
			// Looks up any active object with that name in the scene.
			activeManager = GameObject.Find(key);
		}
		
		public void SetFulFillmentMethod(Action<InventoryItem> func){
			fullfillmentMethod = func;
		}
		
		public Action<InventoryItem> GetFulFillmentMethod(){
			return fullfillmentMethod;
		}
		
		public void SetPurchaseFailureMethod(Action<InventoryItem> func){
			purchaseFailureMethod = func;
		}
		
		public Action<InventoryItem> GetPurchaseFailureMethod(){
			return purchaseFailureMethod;
		}
		
		public void SetPurchaseCancelMethod(Action<InventoryItem> func){
			purchaseCancelMethod = func;
		}
		
		public Action<InventoryItem> GetPurchaseCancelMethod(){
			return purchaseCancelMethod;
		}
		
		public void SetRestoreFailureMethod(Action func){
			restoreFailureMethod = func;
		}
		
		public Action GetRestoreFailureMethod(){
			return restoreFailureMethod;
		}
	}
}
