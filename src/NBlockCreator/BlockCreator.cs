/*
 * Places blocks on the building this component sits on. CreateBlock first applies tutorial
 * placement limits read from PlayerPrefs. It then instantiates the block prefab for the type id
 * and overwrites its stats from the game data item table. The placement is rejected if every
 * target cell already holds a block of the same type or the block does not fit. Otherwise the
 * visualization prefab is added and linked, and the building is asked to place the block, with
 * both objects destroyed on any failure. DestroyBlock and GetDimensions are thin helpers over the
 * building and the prefab list.
 */
using UnityEngine;
using System.Collections.Generic;
using NUtilities;
using NGridBlocks;
using NGridBuilding;
using NEventSystem;

namespace NBlockCreator
{
	internal class BlockCreator : MonoBehaviour
	{
		/// <summary>
		/// Indexed by block type id; the EBlockType overload casts the enum to int for the lookup,
		/// so list order follows the enum.
		/// </summary>
		[SerializeField] private List<BlockCreationPrefabs> prefabs;
		
		public GridBlock CreateBlock(int x, int y, int blockTypeId, bool validate)
        {
            // Until the tutorial build is marked done, certain stored step values allow only one
            // cell and type, and any other request returns null before anything is created. Step
            // values not named below, such as 0, 1, 4 or 5, add no restriction.
            if (PlayerPrefs.GetInt("TutorialBuildDone", 0) != 1)
            {
                if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 2)
                {
                    if (x != 6 || y != 8 || blockTypeId != 1)
                        return null;
                }
                // Steps 2 and 3 share the same rule: cell (6, 8) with type id 1.
                if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 3)
                {
                    if (x != 6 || y != 8 || blockTypeId != 1)
                        return null;
                }
                else if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 6)
                {
                    if (x != 2 || y != 3 || blockTypeId != 5)
                        return null;
                }
                else if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 8)
                {
                    if (x != 0 || y != 1 || blockTypeId != 2)
                        return null;
                }
                else if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 11)
                {
                    // At step 11, type id 3 is accepted in any of the four cells with x 0 to 1 and
                    // y 11 to 12.
                    if (((x == 0 && y == 11) || (x == 0 && y == 12) || (x == 1 && y == 11) || (x == 1 && y == 12)) && blockTypeId == 3)
                    {
                        //If building a weapon, allow true
                    }
                    else
                        return null;
                }
                else if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) >= 13)
                {
                    // From step 13 on, type id 0 is accepted anywhere in the 4 by 4 area with x 0
                    // to 3 and y 7 to 10.
                    if (((x == 0 && y == 10) || (x == 0 && y == 9) || (x == 0 && y == 8) || (x == 0 && y == 7) || (x == 1 && y == 10) || (x == 1 && y == 9) || (x == 1 && y == 8) || (x == 1 && y == 7) || (x == 2 && y == 10) || (x == 2 && y == 9) || (x == 2 && y == 8) || (x == 2 && y == 7) || (x == 3 && y == 10) || (x == 3 && y == 9) || (x == 3 && y == 8) || (x == 3 && y == 7)) && blockTypeId == 0)
                    {
                        //If building shield, allow true
                    }
                    else
                        return null;
                }

            }
			
			GridBuilding building = GetComponent<GridBuilding>();
			
			if (!building)
			{
				return null;
			}
			
			// Guards the index into prefabs; an unknown type id creates nothing.
			if (prefabs == null || blockTypeId < 0 || blockTypeId >= prefabs.Count)
			{
				return null;
			}
			
			GameObject block = NGUITools.AddChild(gameObject, prefabs[blockTypeId].BlockPrefab);

            // Server stats are copied onto the fresh instance before any placement check, and a
            // rejected block is destroyed along with them.
            UpdateBlockToServerStats((EBlockType)blockTypeId, block);
			block.transform.localScale = Vector3.one;
			
			GridBlock blockData = block.GetComponent<GridBlock>();
			EventSystem eventSystem = block.GetComponent<EventSystem>();

			// The event system's local id is the block id plus 1000, so block 7 gets 1007.
			eventSystem.LocalId = blockData.BlockId + 1000;

			Util.Assert(blockData, string.Empty);
			Util.Assert(blockData.Dimensions.X > 0, string.Empty);
			Util.Assert(blockData.Dimensions.Y > 0, string.Empty);

			// Scans every cell the new block would cover, so a 2 by 1 block at (3, 4) checks (3,
			// 4) and (4, 4). If all of them already hold blocks of the same type, the request does
			// nothing and the temporary instance is destroyed.
			bool sameBlock = true;
			
			for (int i = x; i < x + blockData.Dimensions.X; i++)
			{
				for (int j = y; j < y + blockData.Dimensions.Y; j++)
				{
					int id = building.GetBlockId(i, j);
					
					if (id < 0)
					{
						sameBlock = false;
						break;
					}
					
					GridBlock checkBlock = GridBlock.GetBlock(id);
					
					if (checkBlock == null || blockData.BlockType != checkBlock.BlockType)
					{
						sameBlock = false;
						break;
					}
				}
			}

			if (sameBlock)
			{
				DestroyObject(block);
				return null;
			}

			// Fit is checked before the visualization exists, so a misfit costs only the block
			// instance.
			if (!building.DoesFit(blockData, x, y))
			{
				DestroyObject(block);
				return null;
			}
			
			GameObject blockVisualization = NGUITools.AddChild(gameObject, prefabs[blockTypeId].BlockVisualizationPrefab);

			NDamageState.DamageState state = blockVisualization.GetComponent<NDamageState.DamageState>();
			if( state ) {
				// Gives the visualization's damage state the block's event system.
				state.Events = eventSystem;
			}

			block.transform.parent = gameObject.transform;
			blockVisualization.transform.parent = gameObject.transform;
			blockVisualization.transform.localScale = Vector3.one;
		
			NSharedVisualization.SharedVisualization blockVis = block.GetComponent<NSharedVisualization.SharedVisualization>();

			if (blockVis)
			{
				blockVis.Visualization = blockVisualization.transform;
			}

			// Components on the block that define SetVisualization receive the new visualization;
			// blocks without one are unaffected.
			block.SendMessage("SetVisualization", blockVisualization, SendMessageOptions.DontRequireReceiver);			
			// validate is passed on to the building. Any status other than SUCCESS removes both
			// objects, and an exceeded total block limit also shows a popup when the build screen
			// is open.
			EBlockPlaceStatus status = building.PlaceBlock(blockData, x, y, validate);
			
			if (status != EBlockPlaceStatus.SUCCESS)
			{
				if(status == EBlockPlaceStatus.EXCEEDS_TOTAL_BLOCK_LIMIT && NBuildScreenUI.BuildScreenUI.Instance != null)
                {
					NBuildScreenUI.BuildScreenUI.Instance.InfoPopup("Point limit exceeded");
                }
				DestroyObject (blockVisualization);
				DestroyObject (block);
				
				return null;
			}

            if (blockVis)
            {
                // The visualization is only moved into place and shown after a successful
                // placement.
                blockVis.UpdateTransform();
            }
			blockVisualization.SetActive(true);
			return blockData;
		}


        //This function takes the block created, gets the server data about cost, range, firing angle etc... and 
        // sets these vaules so all calculations work and the blocks hold the correct valued
        private void UpdateBlockToServerStats(EBlockType type, GameObject block)
        {
            // Without loaded game data the prefab's own stats are kept.
            if (GameDataManager.Instance() == null || GameDataManager.Instance().placeableItemsDictionary == null)
                return;
            // Looks up the item record keyed by the placeable item mapped from the block type.
            ItemModel theItem = GameDataManager.Instance().placeableItemsDictionary[GameDataManager.BlockTypeToPlaceableItems(type)];

            //general grid block settings
            if (block.GetComponent<NGridBlocks.GridBlock>())
            {
                NGridBlocks.GridBlock thisBlock = block.GetComponent<NGridBlocks.GridBlock>();
                thisBlock.Cost = (int)theItem.buildCost;

            }

            if (block.GetComponent<NBlockHealth.BlockHealth>())
            {
                NBlockHealth.BlockHealth thisBlock = block.GetComponent<NBlockHealth.BlockHealth>();
                thisBlock.health = theItem.hp;
            }

            if (block.GetComponent<NBlockDamage.BlockDamage>())
            {
                NBlockDamage.BlockDamage thisBlock = block.GetComponent<NBlockDamage.BlockDamage>();
                thisBlock.MagicalDamage = theItem.magicDamage;
                thisBlock.PhysicalDamage = theItem.physicalDamage;
            }

            if (block.GetComponent<NBlockCharge.BlockCharge>())
            {
                NBlockCharge.BlockCharge thisBlock = block.GetComponent<NBlockCharge.BlockCharge>();
                thisBlock.InitialChargeTime = theItem.initialChargeTime;
                thisBlock.BaseRechargeTime = theItem.rechargeTime;
            }

            //heal
            if (block.GetComponent<NBlockHeal.BlockHeal>())
            {
                NBlockHeal.BlockHeal thisBlock = block.GetComponent<NBlockHeal.BlockHeal>();
                thisBlock.healingPerSecond = theItem.healAmount;
                thisBlock.duration = theItem.effectDuration;
            }

            //shield
            if (block.GetComponent<NBlockShield.BlockShield>())
            {
                NBlockShield.BlockShield thisBlock = block.GetComponent<NBlockShield.BlockShield>();
                thisBlock.duration = theItem.effectDuration;
            }

            //slow
            if (block.GetComponent<NBlockSlowTime.BlockSlowTime>())
            {
                NBlockSlowTime.BlockSlowTime thisBlock = block.GetComponent<NBlockSlowTime.BlockSlowTime>();
                thisBlock.duration = theItem.effectDuration;
            }

            if (block.GetComponent<NProjectileShooter.ProjectileShooter>())
            {
                NProjectileShooter.ProjectileShooter thisBlock = block.GetComponent<NProjectileShooter.ProjectileShooter>();
                thisBlock.Aoe = (NProjectileShooter.EAoe)theItem.aoe;
            }

            //angles
            if (block.GetComponent<NAimingAngle.AimingAngle>())
            {
                // Bounds are set before Angle so SetAngle clamps against the new range; the block
                // starts aimed at its minimum angle.
                NAimingAngle.AimingAngle thisBlock = block.GetComponent<NAimingAngle.AimingAngle>();
                thisBlock.MinAngle = theItem.firingAngleMin;
                thisBlock.MaxAngle = theItem.firingAngleMax;
                thisBlock.Angle = theItem.firingAngleMin;

            }

            //launch speed
            if (block.GetComponent<NAimingLaunchSpeed.AimingLaunchSpeed>())
            {
                NAimingLaunchSpeed.AimingLaunchSpeed thisBlock = block.GetComponent<NAimingLaunchSpeed.AimingLaunchSpeed>();
                thisBlock.MinLaunchSpeed = theItem.firingSpeedMin;
                thisBlock.MaxLaunchSpeed = theItem.firingSpeedMax;
                // As with the angle, bounds come first so the starting speed, the minimum, is
                // clamped against them.
                thisBlock.LaunchSpeed = theItem.firingSpeedMin;
            }
        }

		/// <summary>
		/// Typed overload: the enum value is used directly as the prefab list index.
		/// </summary>
		public GridBlock CreateBlock(int x, int y, EBlockType blockType, bool validate)
		{
			return CreateBlock(x, y, (int) blockType, validate);
		}
		
		public void DestroyBlock(int x, int y)
		{
			// A disabled creator ignores removal requests, while CreateBlock has no such check.
			if (!enabled)
			{
				return;
			}
			
			GridBuilding building = GetComponent<GridBuilding>();
			
			if (!building)
			{
				return;
			}
			
			building.RemoveBlock(x, y);
		}

		public IntVector2 GetDimensions(int blockTypeId)
		{
			// Reads the footprint from the prefab without instantiating it.
			GridBlock block = prefabs[blockTypeId].BlockPrefab.GetComponent<GridBlock>();
			
			if (block)
			{
				return block.Dimensions;
			}

			return null;
		}
	}
}
