// The game's tower loader: fills a GridBuilding from a saved tower slot (or the starter tower) and
// prices the blocks that the player's stock is missing for it.
using UnityEngine;
using System;
using System.Collections.Generic;
using NGridBlocks;
using NGridBuilding;
using NNetworkAccount;
using NUtilities;

namespace NBuildingLoader
{
	public class BuildingLoader : MonoBehaviour
	{
		// The tower a new player starts with, in GridBuilding.ToString form.
		[SerializeField]
		private string starterTower;

		// The account's tower slot this loader reads; 0 is the autosave.
		public int TowerSaveSlot;

		// Crystals for the missing blocks: -2 when the tower cannot be loaded, -1 when the player
		// lacks the resources to craft them.
		public int craftingCost = -2;
		public Dictionary<EBlockType, int> missingBlocks;
		public Dictionary<CraftingResources, int> craftingResourceNeeded;

		private bool isLoaded;
		// A load asked for before the building's Start made its grid waits for the next Update.
		private Action pendingLoad;

		public bool IsLoaded
		{
			get
			{
				return isLoaded;
			}
		}

		/// <summary>
		/// Until something loads it, the loader shows its own slot in its own building (the save
		/// slot previews); disabling it stops that.
		/// </summary>
		void Update()
		{
			if(pendingLoad != null && GetComponent<GridBuilding>().Blocks != null)
			{
				Action load = pendingLoad;
				pendingLoad = null;
				load();
			}
			if(!isLoaded && NetworkAccount.Instance != null && GetComponent<GridBuilding>())
			{
				Load(GetComponent<GridBuilding>());
			}
		}

		public void Load(GridBuilding building, bool validate = false, bool loadStarter = false)
		{
			isLoaded = true;
			if(building.Blocks == null)
			{
				pendingLoad = () => Load(building, validate, loadStarter);
				return;
			}
			string tower = loadStarter ? starterTower : NetworkAccount.Instance.GetCurrentTowerSaveSlots(TowerSaveSlot + 1)[TowerSaveSlot];
			missingBlocks = new Dictionary<EBlockType, int>();
			craftingResourceNeeded = new Dictionary<CraftingResources, int>();
			craftingCost = 0;
			try
			{
				if(string.IsNullOrEmpty(tower))
				{
					building.Clear();
				}
				else
				{
					building.FromString(tower, validate);
				}
				PlayerPrefs.SetString("TowerSaveSlot" + TowerSaveSlot, tower ?? string.Empty);
				if(GameDataManager.Instance() != null && GameDataManager.Instance().placeableItemsDictionary != null)
				{
					missingBlocks = building.ValidateBlocksForBuild();
					craftingCost = Price();
				}
			}
			catch(Exception e)
			{
				Util.Log("Tower {0} does not load: {1}", TowerSaveSlot, e.Message);
				craftingCost = -2;
			}
		}

		/// <summary>
		/// The missing blocks are crafted at once: their recipes' resources go into
		/// craftingResourceNeeded, and the crafting time is paid in crystals at the fast complete
		/// price.
		/// </summary>
		private int Price()
		{
			GameDataManager data = GameDataManager.Instance();
			float minutes = 0;
			foreach(KeyValuePair<EBlockType, int> missing in missingBlocks)
			{
				ItemModel model = data.placeableItemsDictionary[GameDataManager.BlockTypeToPlaceableItems(missing.Key)];
				int crafts = Mathf.CeilToInt((float)missing.Value / Mathf.Max(1, model.craftingQuantity));
				minutes += crafts * model.craftingDuration;
				foreach(KeyValuePair<CraftingResources, int> need in model.craftingRequirements)
				{
					int have;
					craftingResourceNeeded.TryGetValue(need.Key, out have);
					craftingResourceNeeded[need.Key] = have + crafts * need.Value;
				}
			}
			foreach(KeyValuePair<CraftingResources, int> need in craftingResourceNeeded)
			{
				if(NetworkAccount.Instance.GetCurrentQtyOfCraftingResource(need.Key) < need.Value)
				{
					return -1;
				}
			}
			return Mathf.CeilToInt(minutes / 60f * data.fastCompleteCostPerHour);
		}
	}
}
