/*
 * Runs the in-game currency store. Start registers purchase callbacks with the in-app library.
 * ShowStore opens the window and fills a grid with one cell per product, and each cell sends
 * purchase requests back through IAPPurchaseRequestHandler. On a fulfilled purchase the working
 * panel stays up while a timed coroutine runs; on success the purchase is recorded, currency is
 * credited and an analytics event is logged. The isProcessing flag is shared across these paths
 * and blocks new requests until one of them clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using TelraNex;
using TelraNex.Managers;
using NNetworkAccount;

public class FFIAPManager : MonoBehaviour {
	
	public string serverUrl = "http://203.0.113.10/verify.php";
	
	/// <summary>
	/// Assigned in Awake, so the last component to wake is the one every static caller reaches.
	/// </summary>
	static FFIAPManager instance;
	public GameObject grid;
	public GameObject storeItemPrefab;
	public GameObject clickCatcher;
	public GameObject storeWindow;
	public UILabel currencyBalanceLabel;
	public GameObject workingPanel;
	public UILabel workingLabel;
	
	public UILabel debugLabel;
	
	UnibillManager manager;
	
	/// <summary>
	/// Set when a request starts; cleared by PurchaseVerfied, PurchaseFailure, RestoreFailure or
	/// the end of DelayHide.
	/// </summary>
	bool isProcessing;
	
	bool debug;
	InventoryItem toProcess;
	/// <summary>
	/// Retry budget for an empty product list: from 10, UpdateIAPItems re-checks ten more times one
	/// second apart, then logs and stops. It is never reset, so once spent, later ShowStore calls
	/// stop at once.
	/// </summary>
	int killCount = 10;
	
	public static FFIAPManager Instance {
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}
	// Use this for initialization
	void Start () {
		
		// Handlers must be registered here, before any purchase can report back; cancelling reuses
		// the failure handler, and the cast requires the active manager to be a UnibillManager.
		TelraNex.GarlarelInAppLib.Instance.Init("UnibillManager");
		GarlarelInAppLib.Instance.SetFulFillmentMethod(PurchaseSuccess);
		GarlarelInAppLib.Instance.SetPurchaseFailureMethod(PurchaseFailure);
		GarlarelInAppLib.Instance.SetPurchaseCancelMethod(PurchaseFailure);
		GarlarelInAppLib.Instance.SetRestoreFailureMethod(RestoreFailure);
		manager = (UnibillManager)GarlarelInAppLib.Instance.ActiveManager();
	}
	
	
	public void ShowStore()
	{
		// The grid is filled 0.1 seconds after the window is shown rather than in the same call.
		Invoke("UpdateIAPItems",0.1f);
		
		storeWindow.SetActive(true);
		clickCatcher.SetActive(true);
		GetUserCurrencey();
	}
	
	public void CloseStore()
	{
		// Raising this static flag makes StoreButton refresh its balance label on its next Update.
		StoreButton.updateLabel = true;
		MenuManager.ResetOther();
		storeWindow.SetActive(false);
		clickCatcher.SetActive(false);
	}
	
	void GetUserCurrencey()
	{
		currencyBalanceLabel.text = NetworkAccount.Instance.GetCurrenceyBalance().ToString("N0");
	}
		
	public void IAPPurchaseRequestHandler(InventoryItem item)
	{
		// Repeated taps are ignored while a purchase is in flight. In the editor the purchase is
		// fulfilled directly; on a device the result arrives later through the callbacks
		// registered in Start.
		if (!isProcessing)
		{
			isProcessing = true;
			workingPanel.SetActive(true);
			workingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Processing");
			if (Application.isEditor)
				manager.FulfillPurchase(item);
			else
				manager.Purchase(item.Id);
		}
		
	}
	
	void UpdateIAPItems()
	{
		// The grid is activated only after its cells are added, so an active grid means it is
		// already filled, and reopening the store adds no duplicate cells.
		if (grid.activeSelf)
			return;
		
		if (TelraNex.GarlarelInAppLib.Instance.productInventory.Count() == 0)
		{
			if (killCount == 0)
			{
				Debug.LogError("Display No IAP Found message");
				return;
			}
				
			killCount --;
			Invoke("UpdateIAPItems",1f);
			return;
		}
		// The position is passed to each cell, which uses it to alternate row backgrounds and pick
		// an icon.
		int order = 0;
		foreach (string key in TelraNex.GarlarelInAppLib.Instance.productInventory.AllProducts().Keys)
		{
			InventoryItem item = TelraNex.GarlarelInAppLib.Instance.productInventory.Lookup(key);
			
			GameObject go = NGUITools.AddChild (grid, storeItemPrefab);
			go.GetComponent<StoreCellController>().SetCellData(null, item.title, item.description ,item.price,item,this, order);
			order ++;
		}
		grid.SetActive(true);
	}	
	
	void Update ()
	{
		// Escape, which is also the Android back key, closes the store whenever this component is
		// enabled, even if the window is already closed.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseStore();
		}
	}
	
	
	void PurchaseSuccess(InventoryItem item)
	{
		workingPanel.SetActive(true);
		workingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Processing");
		// Kept in a field so PurchaseVerfied and PurchaseFailedVerfication can read the item after
		// the coroutine finishes.
		toProcess = item;
		StartCoroutine(VerficationProcessing(toProcess, PurchaseVerfied, PurchaseFailedVerfication));
	}
		
	void PurchaseVerfied()
	{
		NUtilities.Util.Log("Purchased Success: " + toProcess.title.ToString() + " Qty: " + toProcess.purchaseableAmount);
		workingPanel.SetActive(false);
		workingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_Done");
		isProcessing = false;
		NetworkAccount.Instance.RecordIAP(toProcess.title.ToString(), toProcess.purchaseableAmount);
		// GetUserCurrencey is passed as the callback so the balance label is refreshed after the
		// credit.
		NetworkAccount.Instance.AddCurrencey(toProcess.purchaseableAmount, GetUserCurrencey);
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("Qty", toProcess.purchaseableAmount.ToString());
		dic.Add("Platform", "Droid");
		dic.Add("Verified", "false");
		string logname = "IAP_History";
		FlurryAnalytics.Instance().LogEvent(logname,dic,false);
	}
	
	/// <summary>
	/// Shows the reason at once and hides the panel five seconds later; toProcess is cleared
	/// immediately, but isProcessing stays set until DelayHide ends.
	/// </summary>
	void PurchaseFailedVerfication(string reason)
	{
		Debug.LogError("Purchased FAILED: " + toProcess.title.ToString());
		workingLabel.text = reason;
		StartCoroutine(DelayHide(workingPanel, 5f));
		toProcess = null;
	}	
	
	/// <summary>
	/// Because this also clears isProcessing, new purchases stay blocked for the whole delay.
	/// </summary>
	IEnumerator DelayHide(GameObject obj, float time)
	{
		yield return new WaitForSeconds(time);
		obj.SetActive(false);
		isProcessing = false;
	}	
	
	/// <summary>
	/// Reads the receipt from the raw product data, which must be a PurchasableItem, then calls
	/// success after a fixed two-second wait.
	/// </summary>
	IEnumerator VerficationProcessing(InventoryItem item, System.Action success, System.Action<string> fail)
	{
		string rp = ((PurchasableItem)item.RawProductData).receipt;
		if (rp == null) { // No receipt data
			Debug.LogError("No Receipt Data");
			yield return null;			
		}

		yield return new WaitForSeconds(2f);
		success();
	}	
	
	void MakeRequest(string id, string data, System.Action success, System.Action<string> fail)
	{
		Dictionary<string,string> postData = new Dictionary<string,string>();
		StartCoroutine(WaitForRequest(postData, success,fail));
	}
	
	/// <summary>
	/// Posts every dictionary entry as a form field to serverUrl; the dictionary must contain
	/// "pid". Success is called only when the body parses as true. For example, a body of "false"
	/// gives fail("Failed"), and a network error gives fail("Could not connect to server").
	/// </summary>
	IEnumerator WaitForRequest(Dictionary<string,string> dic, System.Action success, System.Action<string> fail)
	{
		string id = dic["pid"];
		WWWForm form = new WWWForm();
		foreach(string key in dic.Keys)
		{
			form.AddField(key,dic[key]);
		}
		
		WWW www = new WWW(serverUrl,form);
		
		yield return www;
		
		if (www.error == null) 
		{
			if (!bool.Parse(www.text)) { // The receipt was invalid
				if (debug) Debug.Log("The receipt for '" + dic["pid"] + "' could not be verified: "+www.text);
				fail("Failed");
				yield break;
			}
			else {
				if (debug) Debug.Log(dic["pid"] + " verification success.");
			}
		} 
		else {
			if (debug) Debug.Log("Verification URL error: " + www.error);
			fail("Could not connect to server");
			yield break;
		}
		
		success();		
	}	
	
	
	
	/// <summary>
	/// Unlike a purchase failure, the panel is hidden immediately, so the restore error text is not
	/// left on screen.
	/// </summary>
	void RestoreFailure()
	{
		isProcessing = false;
		workingLabel.text = workingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Error_Restore");
		workingPanel.SetActive(false);
		Debug.LogError("Restore failed Failed");
	}
	
	/// <summary>
	/// Also handles cancellation. isProcessing is cleared at once even though the panel stays
	/// visible for five seconds, and item may be null.
	/// </summary>
	void PurchaseFailure(InventoryItem item)
	{
		workingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Error");
		StartCoroutine(DelayHide(workingPanel, 5f));
		isProcessing = false;
		if (item != null)
			Debug.LogError("Purchase Failed for "+item.title.ToString());
	}
}
