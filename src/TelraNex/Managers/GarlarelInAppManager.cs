/*
 * Base for store managers. LoadExternalData fetches the configured URL in a coroutine, handing any
 * error to the failure callback and the response text to the success callback. FulfillPurchase
 * passes a bought item to the fulfillment callback registered on GarlarelInAppLib.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraNex;
using Unibill;
using System;


namespace TelraNex.Managers{
	
	public class GarlarelInAppManager : MonoBehaviour{
		
		private Action<string> loadSuccessCb;
		private Action<string> loadFailCb;
		
		public void LoadExternalData(string storageKey,Action<string> successCallback, Action<string> failureCallback){
			// Callbacks live in fields, so a second call before the first download ends replaces
			// them for both.
			loadSuccessCb = successCallback;
			loadFailCb = failureCallback;
			StartCoroutine(loadData());
		}
		
		public void FulfillPurchase(InventoryItem item){
			var fulfillment = GarlarelInAppLib.Instance.GetFulFillmentMethod();
			fulfillment.Invoke(item);
		}
		
		private IEnumerator loadData(){
			WWW request = new WWW(GarlarelInAppLib.Instance.externalDataUrl);
			yield return request;
			if (request.error != null){
				loadFailCb.Invoke(request.error);
			}
			 loadSuccessCb.Invoke(request.text);
		}
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
		
		}
	}
	
	


}
