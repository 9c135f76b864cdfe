/*
 * Lists the items lost in battle and offers to restore them for a crystal cost, both read from
 * GameDataManager whenever the panel is enabled. Resurrect chains three callbacks: deduct the
 * cost, add the resurrected items in bulk, then update user data, close and load the "Build"
 * scene; with too little balance it opens the store instead. Close clears the shared lost and
 * resurrect collections and zeroes the cost.
 */
using UnityEngine;
using System.Collections.Generic;
using NNetworkAccount;

public class ItemLostPanel : MonoBehaviour {
	
	public GameObject itemPrefab;
	public UIScrollView scrollView;
	public UIGrid grid;
	public UILabel crystalCount;
	
	private int crystalCost;
	
	void OnEnable()
	{
		Init(GameDataManager.Instance().lostItemsInBattle);
	}
	
	public void Init(Dictionary<string, int> types)
	{
		foreach (Transform child in grid.transform) 
		{	
			Destroy(child.gameObject);
		}
		grid.repositionNow = true;
		scrollView.ResetPosition();
		
		crystalCost = GameDataManager.Instance().costForResurrect;
		
		crystalCount.text = string.Empty + crystalCost;
		
		string[] keys;
		int[] values;
		
		// A Dictionary enumerates Keys and Values in matching order, so index i pairs a type with
		// its count; an empty dictionary yields no rows.
		keys =  new string[types.Count];
		values =  new int[types.Count];
		
		if(types.Count >= 1)
		{
			types.Keys.CopyTo(keys, 0);
			types.Values.CopyTo(values, 0);
		}
		
		for(int i = 0; i < types.Count; i ++)
		{
			GameObject entry = (GameObject)Instantiate(itemPrefab);
			entry.transform.parent = grid.transform;
			entry.transform.localPosition = Vector3.zero;
			entry.transform.localScale = Vector3.one;
			
			entry.GetComponent<ItemLostObject>().Init(keys[i], values[i]);
			
			grid.repositionNow = true;
		}
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}
	
	public void Resurrect()
	{
		if(NetworkAccount.Instance.GetCurrenceyBalance() >= crystalCost){
			NetworkAccount.Instance.AddCurrencey(-crystalCost, UpdateCurrency);
		}else{
			FFIAPManager.Instance.ShowStore();
		}
	}
	
	private void UpdateCurrency()
	{
		NetworkAccount.Instance.AddPlaceableItemBluk(GameDataManager.Instance().itemsToResurrect, UpdateUserData);
	}
	
	private void UpdateUserData()
	{
		// Close runs before the scene load, so the shared battle data is already cleared when the
		// next scene starts.
		NetworkAccount.Instance.UpdateUserData(null);
		Close();
		NSceneLoader.SceneLoader.Instance.LoadScene("Build");
	}
	
	public void Close()
	{
		if(GameDataManager.Instance().lostItemsInBattle != null)
		{
			GameDataManager.Instance().lostItemsInBattle.Clear();
		}
		if(GameDataManager.Instance().itemsToResurrect != null)
		{
			GameDataManager.Instance().itemsToResurrect.Clear();
		}
		GameDataManager.Instance().costForResurrect = 0;
		gameObject.SetActive(false);
	}
}
