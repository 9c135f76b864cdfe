/*
 * Displays one crafting resource's icon and the player's current quantity, and briefly reveals the
 * resource's name label when tapped.
 */
using UnityEngine;

public class CraftingResourceController : MonoBehaviour
{
	public CraftingResources itemType;

	public UILabel debegResourceNameLabel;

	public UILabel userInventoryAmountLabel;

	public UISprite iconSprite;

	public void SetItem(CraftingResources n, ResourceModel model)
	{
		itemType = n;
		debegResourceNameLabel.text = n.ToString();
		userInventoryAmountLabel.text = NNetworkAccount.NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(n).ToString();
		iconSprite.spriteName = model.imageSpriteName;
	}

	/// <summary>
	/// Each tap cancels the pending fade, fades the name in over 0.2 seconds and restarts the
	/// 2-second countdown, so repeated taps keep it visible.
	/// </summary>
	private void OnClick()
	{
		CancelInvoke("FadeOut");
		TweenAlpha.Begin(debegResourceNameLabel.gameObject, 0.2f, 1f);
		Invoke("FadeOut", 2f);
	}

	private void FadeOut()
	{
		TweenAlpha.Begin(debegResourceNameLabel.gameObject, 0.15f, 0f);
	}
}
