/*
 * Builds a horizontal strip of save-slot objects under this transform: an autosave slot, numbered
 * tower slots and one trailing locked slot. Whenever the centering component finishes, the
 * BuildingLoader of the centered slot becomes selectedLoader, which Save, Load and QuickBuild then
 * act on. Network operations are chained through callbacks. QuickBuild runs AddCurrencey, then
 * DeductResources, then AddBlocks, then DoneQuickBuy. Save runs OnSaveDone, and Unlock runs
 * AddTowerSaveSlot and then PostSaveSlotPurchase. selectedLoader is used throughout these
 * callbacks, so it must still point at the same slot when each callback runs.
 */
using UnityEngine;
using System.Collections.Generic;
using NNetworkAccount;
using NBuildingLoader;
using NUtilities;

namespace NBuildScreen {
	public class SaveSlotList : MonoBehaviour {
		[SerializeField]
		private LoadConfirmation loadConfirmation;
		public LoadConfirmation LoadConfirmation { get { return loadConfirmation; } }
		[SerializeField]
		private UIButton saveButton;

		[SerializeField]
		private GameObject unlockPopup;
		[SerializeField]
		private UILabel purchaseSlotText;

		public string saveSlotPrefab = "Prefabs/Tower/UnlockedSaveSlots";
		public string lockedSlotPrefab = "Prefabs/Tower/LockedSaveSlots";
		public UICenterOnChild centerOnChild;

		private BuildingLoader selectedLoader;
		/// <summary>
		/// This holds the next slot index to create plus one. It starts at 1 so the first refresh
		/// finds nothing to remove and begins building at index 0.
		/// </summary>
		private int saveSlotInstanceCount = 1;

		private List<GameObject> saveSlotList;
		
		/// <summary>
		/// This is the centering component's onFinished callback. A centered slot with no active
		/// BuildingLoader, such as the locked slot, clears the selection and hides the save button.
		/// </summary>
		void OnSaveSlotSelect() {
			Util.Log( "OnSaveSlotSelect" );
			selectedLoader = centerOnChild.centeredObject.transform.GetComponentInChildren<BuildingLoader>();
			
			if( selectedLoader == null || !selectedLoader.gameObject.activeSelf ) {
				Util.Log( "save button off" );
				selectedLoader = null;
				saveButton.gameObject.SetActive( false );
			}
			else {

				Util.Log( "save button on" );
				centerOnChild.centeredObject.GetComponent<SaveSlot>().isCentered = true;
				saveButton.gameObject.SetActive( true );
			}
		}

		// Use this for initialization
		void Start () {
			saveSlotList = new List<GameObject>();
			centerOnChild = GetComponent<UICenterOnChild>();
			centerOnChild.onFinished = OnSaveSlotSelect;
			
			if( centerOnChild.centeredObject != null ) {
				
				selectedLoader = centerOnChild.centeredObject.transform.GetComponentInChildren<BuildingLoader>();
				centerOnChild.centeredObject.GetComponent<SaveSlot>().isCentered = true;
			}

			// Toggling the centering component off and on re-runs its enable logic after the slots
			// have been created under this transform.
			RefreshSaveSlots();
			centerOnChild.enabled = false;
			centerOnChild.enabled = true;
		}

		/// <summary>
		/// This builds the slots incrementally. If the list already holds a slot at index count-1,
		/// which is the trailing locked slot from the last refresh, that slot is destroyed. The
		/// counter then steps back one, and the loop creates slots up to and including index
		/// currentSaveSlots.Count. On the first call with 3 slots, it creates indices 0 to 3:
		/// Autosave, Tower 1, Tower 2 and Locked, at x = -440, 0, 440 and 880. After a purchase
		/// with 4 slots, it removes index 3 and adds Tower 3 at index 3 and Locked at index 4.
		/// </summary>
		private void RefreshSaveSlots() {
			int numSaveSlots = NetworkAccount.Instance.GetNumTowerSaveSlots();
			List<string> currentSaveSlots = NetworkAccount.Instance.GetCurrentTowerSaveSlots( numSaveSlots );

			if( saveSlotList.Count >= saveSlotInstanceCount ) {
				DestroyObject( saveSlotList[saveSlotInstanceCount - 1] );
				saveSlotList.RemoveAt( saveSlotInstanceCount - 1 );
			}

			saveSlotInstanceCount--;
			while( saveSlotInstanceCount < currentSaveSlots.Count + 1 ) {
				GameObject newSaveSlot;
				// Only the last index uses the locked prefab; every earlier index, including the
				// autosave at 0, uses the unlocked prefab.
				if( saveSlotInstanceCount == currentSaveSlots.Count ) {
					newSaveSlot = (GameObject)Instantiate( Resources.Load( lockedSlotPrefab ) );
				}
				else {
					newSaveSlot = (GameObject)Instantiate( Resources.Load( saveSlotPrefab ) );
				}

				saveSlotList.Add( newSaveSlot );

				newSaveSlot.transform.parent = transform;

				newSaveSlot.transform.localPosition = new Vector3( -440 + saveSlotInstanceCount * 440, 0, 0 );
				newSaveSlot.transform.localScale = new Vector3( 1, 1, 1 );

				SaveSlot saveSlot = newSaveSlot.GetComponent<SaveSlot>();
				saveSlot.SaveSlotList = this;

				if( saveSlotInstanceCount == 0 ) {
					if( saveSlot.GetComponentInChildren<UILabel>() ) {
						saveSlot.GetComponentInChildren<UILabel>().text = "Autosave";
					}
				}
				else if( saveSlotInstanceCount == currentSaveSlots.Count ) {
					if( saveSlot.GetComponentInChildren<UILabel>() ) {
						saveSlot.GetComponentInChildren<UILabel>().text = "Locked";
					}
				}
				else {
					if( saveSlot.GetComponentInChildren<UILabel>() ) {
						saveSlot.GetComponentInChildren<UILabel>().text = string.Format( "Tower {0}", saveSlotInstanceCount );
					}
				}

				BuildingLoader loader = saveSlot.GetComponentInChildren<BuildingLoader>();
				if( loader ) {
					// Each loader's TowerSaveSlot matches its position in the strip, and slot 0 is
					// the autosave.
					loader.TowerSaveSlot = saveSlotInstanceCount;
				}

				saveSlotInstanceCount++;
			}

			for( int i = 0; i < saveSlotList.Count; i++ ) {
				saveSlotList[i].GetComponent<SaveSlot>().TurnOffOverlays();
			}
		}

		private void PostSaveSlotPurchase() {
			RefreshSaveSlots();

			// After a purchase, the second-to-last entry is the slot just unlocked, because the
			// locked slot always sits last.
			if( saveSlotList.Count >= 2 ) {
				centerOnChild.CenterOn( saveSlotList[saveSlotList.Count - 2].transform );
			}
		}

		private void OnSaveDone() {
			selectedLoader.Load( selectedLoader.GetComponent<NGridBuilding.GridBuilding>(), true );
		}

		/// <summary>
		/// When the progressive step is positive, the cost grows with slots already owned, as
		/// (owned - 1) × step + base. For example, 3 owned slots, a step of 50 and a base of 100
		/// give 2 × 50 + 100 = 200. Otherwise the flat base cost applies.
		/// </summary>
		private int GetSaveSlotCost() {
			if( GameDataManager.Instance().saveSlotProgressive > 0 ) {
				int numSaveSlots = NetworkAccount.Instance.GetNumTowerSaveSlots();
				int nextSaveSlot = numSaveSlots - 1;
				return ( nextSaveSlot * GameDataManager.Instance().saveSlotProgressive ) + GameDataManager.Instance().saveSlotUnlockBase;
			}
			else {
				return GameDataManager.Instance().saveSlotUnlockBase;
			}
		}

		/// <summary>
		/// An explicit loader takes priority over the selection. Loading happens only when
		/// craftingCost is not -2 and missingBlocks is present and empty. The two-levels-up parent
		/// is then hidden.
		/// </summary>
		public void Load( BuildingLoader loader = null ) {
			Util.Log( "SaveSlotList Load" );
			if( loader == null ) {
				loader = selectedLoader;
			}
			if( loader != null && loader.craftingCost != -2 && loader.missingBlocks != null && loader.missingBlocks.Count == 0 ) {
				loader.Load( NGridBuilding.GridBuilding.PlayerBuilding );
				gameObject.transform.parent.parent.gameObject.SetActive( false );
			}
		}

		public void SelectNo() {
			
		}

		/// <summary>
		/// The crafting cost must be zero or more and no greater than the current balance. The
		/// currency deduction then starts the chain that takes crafting resources, grants the
		/// missing blocks and finally loads the tower.
		/// </summary>
		public void QuickBuild() {
			if( selectedLoader && selectedLoader.craftingCost >= 0 && selectedLoader.craftingCost <= NetworkAccount.Instance.GetCurrenceyBalance() ) {
				
				Dictionary<string, string> flurryParams = new Dictionary<string, string>( );
				flurryParams.Add( "Cost", selectedLoader.craftingCost.ToString() );
				FlurryAnalytics.Instance().LogEvent( "Purchased_Missing_Blocks", flurryParams, false );
				NetworkAccount.Instance.AddCurrencey( -selectedLoader.craftingCost, DeductResources );
			}
		}

		private void DeductResources() {
			NetworkAccount.Instance.ReduceCraftingResourceBluk( selectedLoader.craftingResourceNeeded, AddBlocks );
		}

		private void AddBlocks() {
			// This converts the missing-block counts, keyed by block type, into placeable-item
			// counts, so that each missing type is granted in the quantity the loader recorded.
			Dictionary<PlaceableItems, int> placeableItems = new Dictionary<PlaceableItems, int>();

			foreach( NGridBlocks.EBlockType blockType in selectedLoader.missingBlocks.Keys ) {
				placeableItems.Add( GameDataManager.BlockTypeToPlaceableItems( blockType ), selectedLoader.missingBlocks[blockType] );
			}

			NetworkAccount.Instance.AddPlaceableItemBluk( placeableItems, DoneQuickBuy );
		}

		private void DoneQuickBuy() {
			selectedLoader.Load( NGridBuilding.GridBuilding.PlayerBuilding );
			gameObject.transform.parent.parent.gameObject.SetActive( false );

			//Hack for now.  Loading the tank and then reloading it seems to fix the missing blocks not being there when it loads the first time
			selectedLoader.Load( selectedLoader.GetComponent<NGridBuilding.GridBuilding>(), true );
			// The refresh rebuilds the trailing locked slot and resets the overlays after the
			// purchase.
			RefreshSaveSlots();
		}

		public void Save() {
			if( selectedLoader != null ) {
				
				FlurryAnalytics.Instance().LogEvent( "Saved_Tower" );
				// The save writes the player's building into the selected slot number; once the
				// save completes, OnSaveDone reloads that slot's own preview building.
				NetworkAccount.Instance.SaveTower( NGridBuilding.GridBuilding.PlayerBuilding, selectedLoader.TowerSaveSlot, OnSaveDone );
			}
		}

		public void UnlockPopup() {
			if( purchaseSlotText ) {
				int slotCost = GetSaveSlotCost();
				purchaseSlotText.text = string.Format( "Purchase a save slot for {0} crystals?", slotCost );
			}

			unlockPopup.SetActive( true );
		}

		public void Unlock() {
			Util.Log( "SaveSlotList unlocking a save slot" );
			int slotCost = GetSaveSlotCost();

			// The same cost is shown by UnlockPopup and charged here. If the balance is short, the
			// store opens instead and nothing is deducted.
			if( NetworkAccount.Instance.GetCurrenceyBalance() >= slotCost ) {
				
				Dictionary<string, string> flurryParams = new Dictionary<string, string>( );
				flurryParams.Add( "Cost", slotCost.ToString() );
				FlurryAnalytics.Instance().LogEvent( "Purchased_Tower_Slot", flurryParams, false );

				// The currency is deducted before the slot is requested, and the strip is rebuilt
				// only in the slot callback.
				NetworkAccount.Instance.AddCurrencey( -slotCost );
				NetworkAccount.Instance.AddTowerSaveSlot( PostSaveSlotPurchase );
			}
			else {
				Util.Log( "Not enough currency to unlock save slot" );
				FFIAPManager.Instance.ShowStore();
			}
		}
	}
}
