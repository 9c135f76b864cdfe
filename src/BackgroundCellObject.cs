/*
 * Runs one purchasable background row: it shows either the price and Buy button or the
 * Equip/Unequip controls, spends currency to buy, and marks a background as equipped. Ownership is
 * kept in PlayerPrefs under "BG_Owned_" plus the row index, and the equipped choice is the asset
 * bundle name under "BG_Equipped", so one stored name decides which row shows as equipped. Init
 * must run before any button handler, since it sets the index, cost and owning selector.
 */
using UnityEngine;
using NNetworkAccount;

public class BackgroundCellObject : MonoBehaviour 
{
	private BackgroundSelector controller;
	private int ID;
	/// <summary>
	/// Price in currency units; Init overwrites it, and BackgroundSelector passes 10, so the label
	/// reads "10".
	/// </summary>
	private int costToOwn = 100;
	
	public UILabel costLabel;
	public GameObject costSprite;
	public GameObject equipped;
	public UILabel titleLabel;
	public UISprite bgPreview;
	public GameObject buyButton;
	public GameObject equipButton;
	public GameObject unequipButton;
	
	public void Init(BackgroundSelector cont, int index, int cost = 100)
	{
		costToOwn = cost;
		ID = index;
		controller = cont;
		titleLabel.text = AssetBundlingConstants.assetBundleNames[ID];
		
		// An owned row hides Buy and shows Equip or Unequip depending on whether its bundle name
		// matches the stored equipped name; an unowned row shows only Buy and the price.
		if(PlayerPrefs.GetInt("BG_Owned_"+ ID, 0) == 1)
		{	
			buyButton.SetActive(false);
			if(PlayerPrefs.GetString("BG_Equipped", string.Empty).Equals(AssetBundlingConstants.assetBundleNames[ID]))
			{
				equipped.SetActive(true);
				equipButton.SetActive(false);
				unequipButton.SetActive(true);
			}
			else
			{
				equipped.SetActive(false);
				equipButton.SetActive(true);
				unequipButton.SetActive(false);
			}
			costLabel.text = string.Empty;  
			costSprite.SetActive(false);
		}
		else
		{
			buyButton.SetActive(true);
			equipButton.SetActive(false);
			unequipButton.SetActive(false);
			costLabel.text = string.Empty + costToOwn;
			costSprite.SetActive(true);
		}
	}
	
	public void Refresh()
	{
		if(PlayerPrefs.GetInt("BG_Owned_"+ ID, 0) == 1)
		{	
			buyButton.SetActive(false);
			if(PlayerPrefs.GetString("BG_Equipped", string.Empty).Equals(AssetBundlingConstants.assetBundleNames[ID]))
			{
				equipped.SetActive(true);
				equipButton.SetActive(false);
				unequipButton.SetActive(true);
			}
			else
			{
				equipped.SetActive(false);
				equipButton.SetActive(true);
				unequipButton.SetActive(false);
			}
			costLabel.text = string.Empty;
			costSprite.SetActive(false);
		}
		else
		{
			buyButton.SetActive(true);
			equipButton.SetActive(false);
			unequipButton.SetActive(false);
			costLabel.text = string.Empty + costToOwn;	
			costSprite.SetActive(true);
		}	
	}
	
	public void BuyPressed()
	{
		// With too little balance nothing happens; otherwise the cost is passed as a negative
		// amount and Confirmed is handed over as the callback.
		if(NetworkAccount.Instance.GetCurrenceyBalance() >= costToOwn)
		{			
			NetworkAccount.Instance.AddCurrencey(-costToOwn, Confirmed);
		}
	}
	
	/// <summary>
	/// Records ownership, switches the row to its Equip state, and writes the balance read after
	/// the deduction into the selector's shared label.
	/// </summary>
	private void Confirmed()
	{
		PlayerPrefs.SetInt("BG_Owned_"+ ID, 1);
		buyButton.SetActive(false);
		equipButton.SetActive(true);
		iTween.PunchScale(equipButton, new Vector3(0.2f,0.2f,0.2f), 1);
		costLabel.text = string.Empty;
		costSprite.SetActive(false);
		controller.currencyLabel.text = ""+ NetworkAccount.Instance.GetCurrenceyBalance() + "" + string.Empty;
	}
	
	public void EquipPressed()
	{
		if(PlayerPrefs.GetInt("BG_Owned_" + ID, 0) != 1) 
			return;
		PlayerPrefs.SetString("BG_Equipped", AssetBundlingConstants.assetBundleNames[ID]);
		// Every sibling under the same parent is refreshed so the previously equipped row switches
		// back; each child is expected to carry this component.
		foreach(Transform child in transform.parent)
		{
			child.GetComponent<BackgroundCellObject>().Refresh();
		}
	}
	
	public void UnequipPressed()
	{
		if(!PlayerPrefs.GetString("BG_Equipped", string.Empty).Equals(AssetBundlingConstants.assetBundleNames[ID])) 
			return;
		PlayerPrefs.SetString("BG_Equipped", string.Empty);
		foreach(Transform child in transform.parent)
		{
			child.GetComponent<BackgroundCellObject>().Refresh();
		}
	}
	
	public void PreviewPressed()
	{
		// Clearing first keeps the previously previewed background from lingering when the lookup
		// below fails.
		controller.previewTexture.mainTexture = null;
		ApplyTexture();
		controller.previewPanel.SetActive(true);
	}
	
	private void ApplyTexture()
	{
		if (AssetBundleManager.Instance.AssetsDownloaded && AssetBundleManager.Instance.assets.ContainsKey(AssetBundlingConstants.assetBundleNames[ID])) {
			Texture tex = (Texture)AssetBundleManager.Instance.assets[AssetBundlingConstants.assetBundleNames[ID]];
			if (tex != null) {
				controller.previewTexture.mainTexture = tex;
				controller.previewTexture.MarkAsChanged();
			} else {
				Debug.LogError("No Texture asset found with name "+ AssetBundlingConstants.assetBundleNames[ID]);
			}
		} else {
			Debug.LogError("No asset found with name "+AssetBundlingConstants.assetBundleNames[ID]);
		}
	}
}
