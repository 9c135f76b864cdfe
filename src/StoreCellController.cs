/*
 * One row of the store grid. SetCellData fills the labels, picks the background and icon from the
 * row's position, and keeps the item and manager so the buy button can forward a purchase.
 */
using UnityEngine;
using TelraNex;


public class StoreCellController : MonoBehaviour {
	
	public UISprite itemSprite;
	public UILabel itemTitleLabel;
	public UILabel itemMarketingLabel;
	public UILabel priceLabel;
	
	FFIAPManager controller;
	
	InventoryItem itemData;
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	public void SetCellData(string spriteName, string t, string m, string price, InventoryItem iD, FFIAPManager c, int order)
	{
		// Even rows (0, 2, 4) switch to the alternate background; odd rows keep the prefab's
		// sprite.
		if (order % 2 == 0)
			gameObject.GetComponent<UISprite>().spriteName = "Store_Item_Row_02";
		itemData = iD;
		controller = c;
		itemSprite.spriteName = GetSpriteName(order);
		itemTitleLabel.text = t;
		itemMarketingLabel.text = string.Empty;
		priceLabel.text = price;
	}
	
	/// <summary>
	/// Positions 0 to 4 map to five icons, and any other position reuses the first. For example,
	/// order 2 gives "CurrencyIcon_02".
	/// </summary>
	string GetSpriteName(int o)
	{
		switch (o)
		{
			case 0:
				return "CurrencyIcon_01";
			case 1:
				return "CurrencyIcon_03";
			case 2:
				return "CurrencyIcon_02";
			case 3:
				return "CurrencyIcon_04";
			case 4:
				return "CurrencyIcon_05";
			default:
				return "CurrencyIcon_01";
		}
	}
	
	public void BuyButtonPressed()
	{
		Debug.LogError("Purcahse iOS HACK ONLY");
		// A value of 0 shows a localized store-disabled dialog whose single Ok button does
		// nothing. Any other value forwards the item to the manager, which ignores it while a
		// purchase is already processing.
		if (GameDataManager.Instance().iAPStoreEnabled == 0)
		{
			NativeDialogs.Instance.ShowMessageBox(LocalizationController.Instance().LocalizedString("LOC_KEY_StoreDisabledTitle"),LocalizationController.Instance().LocalizedString("LOC_KEY_StoreDisabled"),new string[]{"Ok"},false,(string button) =>{return ;});
		}
		else
			controller.IAPPurchaseRequestHandler(itemData);
	}
}
