/*
 * Fills one row of the crafting item list from an ItemModel: name, sprite, yield, placement limit,
 * owned quantity and a single combat stat. SetToItem must run before OnClick does anything,
 * because it supplies the CraftingManager. A click then highlights the row, hands the item to the
 * manager for the main view, logs an analytics event and may advance the tutorial. Tutorial
 * markers are kept only on the three named items while the craft tutorial is unfinished.
 */
using UnityEngine;

public class PlaceableItemController : MonoBehaviour {
	public PlaceableItems itemType;
	
	public UILabel nameLabel;
	public UILabel craftYeildAmountLabel;
	public UILabel canBePlacedLabel;
	public UILabel userInventoryAmountLabel;
	public UISprite itemSprite;
	public string category;
	
	public GameObject backgroundA;
	public GameObject backgroundB;
	
	public GameObject health;
	public UILabel healthLabel;
	
	public GameObject cooldown;
	public UILabel cooldownLabel;
	
	public GameObject damage;
	public UILabel damageLabel;
	
	public GameObject heal;
	public UILabel healLabel;
	
	public GameObject defence;
	public UILabel defenceLabel;
	
	public GameObject highlight;
	
	CraftingManager cManger;

	/// <summary>
	/// After this call exactly one of the two backgrounds is active.
	/// </summary>
	public void SetBackgroundA(bool val)
	{
		if (val)
		{
			backgroundA.SetActive(true);
			backgroundB.SetActive(false);
		}
		else
		{
			backgroundA.SetActive(false);
			backgroundB.SetActive(true);
		}
	}
	
	/// <summary>
	/// cm defaults to null, which leaves the row unclickable, since OnClick checks cManger.
	/// </summary>
	public void SetToItem(ItemModel model, PlaceableItems i, bool useBackgroundA = false, CraftingManager cm = null)
	{
		cManger = cm;
		SetBackgroundA(useBackgroundA);
		itemType = i;
		category = model.category;
		nameLabel.text = DetermineName(model);
		if (itemSprite != null)
		itemSprite.spriteName = model.itemName;
		
		craftYeildAmountLabel.text = model.craftingQuantity.ToString();
		canBePlacedLabel.text = model.placementLimit.ToString();
		userInventoryAmountLabel.text = NNetworkAccount.NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(i).ToString();
		
		healthLabel.text = model.hp.ToString();
		if (model.rechargeTime > 0f)
		{
			cooldown.SetActive(true);
			// The "#.#" format drops a trailing zero, e.g. 2.5 shows "2.5" and 0.5 shows ".5".
			cooldownLabel.text =  model.rechargeTime.ToString("#.#");
		}
		else
			cooldown.SetActive(false);
		
		// Only the first matching stat is shown: shields win over heals, and heals over damage.
		// With none of them, all three stay hidden.
		if (model.shields)
		{
			defence.SetActive(true);
			defenceLabel.text = string.Empty;
			damage.SetActive(false);
			heal.SetActive(false);
		}
		else if (model.heals)
		{
			defence.SetActive(false);
			damage.SetActive(false);
			heal.SetActive(true);
			healLabel.text = model.healAmount.ToString();
		}
		else if (model.damageAmount > 0f)
		{
			defence.SetActive(false);
			heal.SetActive(false);
			damage.SetActive(true);
			damageLabel.text = model.damageAmount.ToString();
		}
		else
		{
			defence.SetActive(false);
			heal.SetActive(false);
			damage.SetActive(false);
		}
		
		// Tutorial stuff
		if (PlayerPrefs.GetInt("TutorialCraftStepDone", 0) !=  1)
		{
			// The comparison uses the display name from DetermineName, so it matches the spaced
			// "Slow Time". Copper keeps its TutorialPointObject with whatever type it already has.
			if (nameLabel.text == "Copper" || nameLabel.text == "Ballista" || nameLabel.text == "Slow Time")
			{
					if(nameLabel.text == "Ballista"){
							gameObject.GetComponent<TutorialPointObject>().thisType = TutorialPointObject.ObjectType.BallistaObject;}
					else if (nameLabel.text == "Slow Time")
						gameObject.GetComponent<TutorialPointObject>().thisType = TutorialPointObject.ObjectType.SlowTimeObject;
			}
			else
				Destroy(gameObject.GetComponent<TutorialPointObject>());
		}
		else
				Destroy(gameObject.GetComponent<TutorialPointObject>());
				

	}
	
	/// <summary>
	/// Four enum values get spaced display names; every other value uses the model's itemName
	/// unchanged.
	/// </summary>
	string DetermineName(ItemModel model)
	{
		if (itemType == PlaceableItems.DragonsFire)
			return "Dragons Fire";
		else if (itemType == PlaceableItems.LightningStorm)
			return "Lightning Storm";
		else if (itemType == PlaceableItems.NullMagic)
			return "Null Magic";
		else if (itemType == PlaceableItems.SlowTime)
			return "Slow Time";
		return model.itemName;
	}
	
	void OnClick()
	{
		if (cManger != null)
		{
			highlight.SetActive(true);
			cManger.SetMainItemView(itemType, highlight);
			
			FlurryAnalytics.Instance().LogEvent("Crafting_" + itemType.ToString() + "_Selected");
			
			// A tutorial step advances only when both the stored step and the clicked item's name
			// match.
			if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 1 && nameLabel.text == "Copper")
				TutorialManager.Instance.Done();
			else if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 6 && nameLabel.text == "Ballista")
				TutorialManager.Instance.ShowTutorial(25, "craft");
			else if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 12 && nameLabel.text == "Slow Time")
				TutorialManager.Instance.Done();
		}
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
}
