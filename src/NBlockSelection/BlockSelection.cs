/*
 * Drives one selectable block-type entry: labels for how many more blocks of the type can be
 * placed, how much owned stock remains, and the type's stats from GameDataManager. Assigning
 * Building runs Init, which fills the labels from the building's limit and the account's stock.
 * After that, global PLACE_BLOCK and REMOVE_BLOCK events rerun OnBlockCountChange, which subtracts
 * the placed count. A limit or craftedCount of -1 means unlimited and is shown as the infinity
 * symbol. Select turns the UIToggle on and runs its onChange delegates.
 */
using UnityEngine;
using NEventSystem;
using NBlockSkin;
using NGridBlocks;
using NNetworkAccount;
using NGridBuilding;

namespace NBlockSelection
{
	public class BlockSelection : NListeningComponent.ListeningComponent 
	{
		[SerializeField] private EBlockType blockType;

		[SerializeField] private UILabel blockNameLabel;
		[SerializeField] private UILabel blockCanPlaceLabel;
		[SerializeField] private UILabel blockCraftedLabel;
		[SerializeField] private UILabel healthLabel;
		[SerializeField] private UILabel damageLabel;
		[SerializeField] private UILabel coolDownLabel;
		[SerializeField] private UILabel buildCostLabel;

		[SerializeField] private GameObject grayedOut;
		[SerializeField] private GameObject background;

		private UIToggle thisToggle;
		/// <summary>
		/// Remaining owned stock of this type, or -1 when the item is not craftable or game data is
		/// missing; -1 is treated as unlimited.
		/// </summary>
		public int craftedCount = 0;
		private GridBuilding building;

		public GridBuilding Building
		{
			get
			{
				return building;
			}
			
			set
			{
				building = value;
				// Setting the building refreshes every label at once, so Building must be set
				// before the labels mean anything.
				Init();
			}
		}

		void Start()
		{
			base.Start();

			thisToggle = gameObject.GetComponent<UIToggle>();
			
			// These four types start selected; this runs after thisToggle is cached, because
			// Select writes to it.
			if(blockType == EBlockType.WOOD || 
			   blockType == EBlockType.CORE || 
			   blockType == EBlockType.CATAPULT || 
			   blockType == EBlockType.MYSTIC_SHIELD) 
			{
				Select();
			}
		}

		void OnEnable()
		{
			base.OnEnable();

			// On re-enable, a toggle left on is selected again, firing onChange once more, but
			// only while stock remains or is unlimited.
			if(thisToggle != null && thisToggle.value)
			{
				if(craftedCount > 0 || craftedCount == -1)
				{
					Select();
				}
			}
		}

		private void Select()
		{
			thisToggle.value = true;
			
			if(EventDelegate.IsValid(thisToggle.onChange))
			{
				EventDelegate.Execute(thisToggle.onChange);
			}
		}

		public void ForceCount()
		{
			// Runs the count update by hand with the building's own object as sender; the handler
			// never reads the message, so null is accepted.
			OnBlockCountChange(building.gameObject,null);
		}

		private void OnBlockCountChange(object sender, EventMessage message)
		{
			GameObject senderObj = (GameObject) sender;
			// The building comes from the sender rather than the field, so an event from any
			// building updates this entry.
			GridBuilding building = senderObj.GetComponent<GridBuilding>();

			

			if(building && blockCanPlaceLabel && blockCraftedLabel)
			{
				int count = building.GetBlockCount(blockType);
				int limit = building.GetBlockLimit(blockType);
				PlaceableItems pi = GameDataManager.BlockTypeToPlaceableItems(blockType);

				if(GameDataManager.Instance() == null || GameDataManager.Instance().placeableItemsDictionary == null)
				{
					craftedCount = -1;
				}
				else
				{
					craftedCount = GameDataManager.Instance().placeableItemsDictionary[pi].isCraftable ? NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(pi):-1;
				}

				if (limit == -1)
				{
					char infinity = '\u221E';
					blockCanPlaceLabel.text = string.Format("{0}",infinity);
				}
				else
				{
					// Example: limit 5 with 2 placed shows 3.
					blockCanPlaceLabel.text = string.Format("{0}",limit - count);
				}


				// Infinity is shown only when -1 comes from missing data or a non-craftable item;
				// otherwise stock minus placed is shown, e.g. stock 4 with 2 placed shows 2.
				if(craftedCount == -1 && (GameDataManager.Instance() == null || GameDataManager.Instance().placeableItemsDictionary == null || !GameDataManager.Instance().placeableItemsDictionary[pi].isCraftable))
				{
					
					char infinity = '\u221E';


					blockCraftedLabel.text = string.Format("{0}",infinity);
				}
				else
				{
					blockCraftedLabel.text = string.Format("{0}",craftedCount - count);
				}

	

				// Once a limit or the stock is used up, the toggle is cleared. An unlimited -1
				// is never treated as used up.
				if((limit != -1 && count >= limit) || (craftedCount != -1 && count >= craftedCount))
				{
					GetComponent<UIToggle>().value = false;
				}
			}
		}


		private void Init()
		{
			// Unlike OnBlockCountChange, Init shows the raw limit and stock without subtracting
			// blocks already placed.
			int limit = building.GetBlockLimit(blockType);
		
	
			if (limit == -1)
			{
				char infinity = '\u221E';
				blockCanPlaceLabel.text = string.Format("{0}",infinity);
			}
			else
			{
				blockCanPlaceLabel.text = string.Format("{0}",limit);
			}
			
			PlaceableItems pi = GameDataManager.BlockTypeToPlaceableItems(blockType);
			
			if(GameDataManager.Instance() != null && GameDataManager.Instance().placeableItemsDictionary != null)
			{
				craftedCount = GameDataManager.Instance().placeableItemsDictionary[pi].isCraftable ? NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(pi):-1;
			}
			else
			{
				craftedCount = -1;
			}
			
			if(craftedCount == -1)
			{
				char infinity = '\u221E';
				blockCraftedLabel.text = string.Format("{0}",infinity.ToString());
			}
			else
			{
				blockCraftedLabel.text = string.Format("{0}",craftedCount);
			}

			// Each stat label is optional and is filled only when game data is loaded.
			if(healthLabel != null && GameDataManager.Instance() != null && GameDataManager.Instance().placeableItemsDictionary != null)
			{
				healthLabel.text = GameDataManager.Instance().placeableItemsDictionary[pi].hp.ToString("#");
			}

			if(damageLabel != null && GameDataManager.Instance() != null && GameDataManager.Instance().placeableItemsDictionary != null)
			{
				damageLabel.text = GameDataManager.Instance().placeableItemsDictionary[pi].damageAmount.ToString("#.#");
			}
			
			if(coolDownLabel != null && GameDataManager.Instance() != null && GameDataManager.Instance().placeableItemsDictionary != null)
			{
				coolDownLabel.text = GameDataManager.Instance().placeableItemsDictionary[pi].rechargeTime.ToString("#");
			}
			
			if(buildCostLabel != null && GameDataManager.Instance() != null && GameDataManager.Instance().placeableItemsDictionary != null)
			{
				
				buildCostLabel.text = GameDataManager.Instance().placeableItemsDictionary[pi].buildCost.ToString("#");
			}
			
			// The custom format "#" prints nothing for zero, so an empty cost label falls back to
			// "0".
			if(buildCostLabel != null && string.IsNullOrEmpty(buildCostLabel.text))
			{
				buildCostLabel.text = "0";
			}

			// Input through the BoxCollider stays off while the saved tutorial build step is below
			// 17.
			if(PlayerPrefs.GetInt("TutorialBuildStepFinished",0) < 17)
			{
				GetComponent<BoxCollider>().enabled = false;
			}
			
			// Entries lacking either the background or the grayedOut object skip the availability
			// styling.
			if(background == null || grayedOut == null)
			{
				return;
			}
			
			// Zero stock shows the grayed-out overlay; any other value, including -1, restores
			// full label alpha and the background.
			if(craftedCount == 0)
			{
				
				grayedOut.SetActive(true);
				
			}
			else
			{
				blockNameLabel.alpha = 1;
				background.SetActive(true);
				grayedOut.SetActive(false);
			}
			
		}


		protected override void Listen()
		{
			EventSystem.GlobalListen(EEventType.PLACE_BLOCK, OnBlockCountChange);
			EventSystem.GlobalListen(EEventType.REMOVE_BLOCK, OnBlockCountChange);
		}
		
		protected override void StopListening()
		{
			EventSystem.GlobalStopListening(EEventType.PLACE_BLOCK, OnBlockCountChange);
			EventSystem.GlobalStopListening(EEventType.REMOVE_BLOCK, OnBlockCountChange);
		}
	}
}
