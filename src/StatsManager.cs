/*
 * Fills a stats panel for one placeable item from the game data dictionary and shows it; closing
 * notifies the CraftingManager that was passed to Init and then hides the panel. Init must run
 * before ClosePressed, because the manager is stored there. Numeric stats use Mathf.RoundToInt,
 * which rounds halves to even, so 2.5 shows as 2 and 3.5 as 4.
 */
using UnityEngine;

public class StatsManager : MonoBehaviour {
	CraftingManager cManager;
	public UILabel titleLabel;
	public UILabel hitPointsLabel;
	public UILabel costLabel;
	public UILabel sizeLabel;
	public UILabel physicalDamageLabel;
	public UILabel magicDamageLabel;
	public UILabel durationLabel;
	public UILabel towerLimitLabel;
	public UILabel chargeTimeLabel;
	public UILabel rechargeTimeLabel;
	
	public void Init(PlaceableItems pi, CraftingManager cm)
	{
		cManager = cm;
		// The dictionary indexer throws if pi has no entry.
		ItemModel model = GameDataManager.Instance().placeableItemsDictionary[pi];
		//name
		titleLabel.text = DetermineName(model, pi) + " stats";
		hitPointsLabel.text = Mathf.RoundToInt(model.hp).ToString();
		costLabel.text = Mathf.RoundToInt(model.buildCost).ToString();
		sizeLabel.text = GetSize(model);
		physicalDamageLabel.text = Mathf.RoundToInt(model.physicalDamage).ToString();
		magicDamageLabel.text = Mathf.RoundToInt(model.magicDamage).ToString();
		durationLabel.text = Mathf.RoundToInt(model.effectDuration).ToString();
		towerLimitLabel.text = model.placementLimit.ToString();
		chargeTimeLabel.text = Mathf.RoundToInt(model.initialChargeTime).ToString();		
		rechargeTimeLabel.text = Mathf.RoundToInt(model.rechargeTime).ToString();
		
		gameObject.SetActive(true);
	}
	
	public void ClosePressed()
	{
		cManager.StatsClosed();
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ClosePressed();
		}
	}
	
	/// <summary>
	/// Four spell selections get spaced display names; every other selection uses the model's
	/// itemName.
	/// </summary>
	string DetermineName(ItemModel model, PlaceableItems currentSelection)
	{
		if (currentSelection == PlaceableItems.DragonsFire)
			return "Dragons Fire";
		else if (currentSelection == PlaceableItems.LightningStorm)
			return "Lightning Storm";
		else if (currentSelection == PlaceableItems.NullMagic)
			return "Null Magic";
		else if (currentSelection == PlaceableItems.SlowTime)
			return "Slow Time";
		return model.itemName;
	}
	
	/// <summary>
	/// Size comes from a case-sensitive category match: a weapon named exactly "DragonsFire" is
	/// 4x2, other weapons are 2x2, and an unknown category gives an empty string.
	/// </summary>
	string GetSize(ItemModel it)
	{
		switch (it.category)
		{
			case "building":
				return "1x1";
			case "enhancement":
				return "1x1";
			case "support":
				return "2x2";				
			case "weapon":
				if (it.itemName == "DragonsFire")
					return "4x2";
				return "2x2";
		}
		return string.Empty;
	}
}
