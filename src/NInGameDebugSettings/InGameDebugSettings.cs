/*
 * Applies debug values typed into six UI inputs to both the player and the enemy building. These
 * are the recharge times of archer, catapult, mystic shield and core blocks, and the minimum and
 * maximum aiming angles of catapult blocks. UpdateRecharges handles each input on its own, so an
 * empty or unparsable entry leaves that one setting unchanged while the others still apply. Each
 * helper fetches the blocks of one type from a building and writes the value to the matching
 * component on each block.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NInGameDebugSettings
{
	public class InGameDebugSettings : MonoBehaviour
	{
		[SerializeField]
		private UIInput archerRecharge;
		[SerializeField]
		private UIInput catapultRecharge;
		[SerializeField]
		private UIInput shieldRecharge;
		[SerializeField]
		private UIInput coreRecharge;
		[SerializeField]
		private UIInput catapultMinAngle;
		[SerializeField]
		private UIInput catapultMaxAngle;
		
		/// <summary>
		/// Blocks without a BlockCharge component are skipped.
		/// </summary>
		void UpdateRecharge(NGridBuilding.GridBuilding building, NGridBlocks.EBlockType blockType, float newRecharge)
		{
			List<NGridBlocks.GridBlock> blocks = building.GetBlocksByType(blockType);
			
			for(int i = 0; i < blocks.Count; ++i)
			{
				NBlockCharge.BlockCharge charge = blocks[i].GetComponent<NBlockCharge.BlockCharge>();
				if(charge)
				{
					charge.BaseRechargeTime = newRecharge;
				}
			}
		}
		
		/// <summary>
		/// Blocks without an AimingAngle component are skipped; UpdateMaxAngle below does the same
		/// for the maximum.
		/// </summary>
		void UpdateMinAngle(NGridBuilding.GridBuilding building, NGridBlocks.EBlockType blockType, float newMinAngle)
		{
			List<NGridBlocks.GridBlock> blocks = building.GetBlocksByType(blockType);
			
			for(int i = 0; i < blocks.Count; ++i)
			{
				NAimingAngle.AimingAngle angle = blocks[i].GetComponent<NAimingAngle.AimingAngle>();
				if(angle)
				{
					angle.MinAngle = newMinAngle;
				}
			}
		}

		void UpdateMaxAngle(NGridBuilding.GridBuilding building, NGridBlocks.EBlockType blockType, float newMaxAngle)
		{
			List<NGridBlocks.GridBlock> blocks = building.GetBlocksByType(blockType);
			
			for(int i = 0; i < blocks.Count; ++i)
			{
				NAimingAngle.AimingAngle angle = blocks[i].GetComponent<NAimingAngle.AimingAngle>();
				if(angle)
				{
					angle.MaxAngle = newMaxAngle;
				}
			}
		}
		
		/// <summary>
		/// Each string is parsed before the first helper call, so a bad value throws before either
		/// building changes. FormatException and OverflowException are caught and ignored, which
		/// leaves that setting as it was.
		/// </summary>
		public void UpdateRecharges()
		{
			if(archerRecharge.value != string.Empty)
			{
				try{
					// The same text is parsed again for the enemy building, so both buildings
					// receive the same number.
					UpdateRecharge(NGridBuilding.GridBuilding.PlayerBuilding, NGridBlocks.EBlockType.ARCHER, System.Single.Parse(archerRecharge.value));
					UpdateRecharge(NGridBuilding.GridBuilding.EnemyBuilding, NGridBlocks.EBlockType.ARCHER, System.Single.Parse(archerRecharge.value));
				}
				catch(System.FormatException)
				{
				}
				catch(System.OverflowException)
				{
				};				
			}
			
			if(catapultRecharge.value != string.Empty)
			{
				try{
					UpdateRecharge(NGridBuilding.GridBuilding.PlayerBuilding, NGridBlocks.EBlockType.CATAPULT, System.Single.Parse(catapultRecharge.value));
					UpdateRecharge(NGridBuilding.GridBuilding.EnemyBuilding, NGridBlocks.EBlockType.CATAPULT, System.Single.Parse(catapultRecharge.value));
				}
				catch(System.FormatException)
				{
				}
				catch(System.OverflowException)
				{
				};				
			}
			
			if(shieldRecharge.value != string.Empty)
			{
				try{
					UpdateRecharge(NGridBuilding.GridBuilding.PlayerBuilding, NGridBlocks.EBlockType.MYSTIC_SHIELD, System.Single.Parse(shieldRecharge.value));
					UpdateRecharge(NGridBuilding.GridBuilding.EnemyBuilding, NGridBlocks.EBlockType.MYSTIC_SHIELD, System.Single.Parse(shieldRecharge.value));
				}
				catch(System.FormatException)
				{
				}
				catch(System.OverflowException)
				{
				};				
			}
			
			if(coreRecharge.value != string.Empty)
			{
				try{
					UpdateRecharge(NGridBuilding.GridBuilding.PlayerBuilding, NGridBlocks.EBlockType.CORE, System.Single.Parse(coreRecharge.value));
					UpdateRecharge(NGridBuilding.GridBuilding.EnemyBuilding, NGridBlocks.EBlockType.CORE, System.Single.Parse(coreRecharge.value));
				}
				catch(System.FormatException)
				{
				}
				catch(System.OverflowException)
				{
				};				
			}
			
			// Only catapult blocks receive angle settings.
			if(catapultMinAngle.value != string.Empty)
			{
				try{
					UpdateMinAngle(NGridBuilding.GridBuilding.PlayerBuilding, NGridBlocks.EBlockType.CATAPULT, System.Single.Parse(catapultMinAngle.value));
					UpdateMinAngle(NGridBuilding.GridBuilding.EnemyBuilding, NGridBlocks.EBlockType.CATAPULT, System.Single.Parse(catapultMinAngle.value));
				}
				catch(System.FormatException)
				{
				}
				catch(System.OverflowException)
				{
				};				
			}
			
			if(catapultMaxAngle.value != string.Empty)
			{
				try{
					UpdateMaxAngle(NGridBuilding.GridBuilding.PlayerBuilding, NGridBlocks.EBlockType.CATAPULT, System.Single.Parse(catapultMaxAngle.value));
					UpdateMaxAngle(NGridBuilding.GridBuilding.EnemyBuilding, NGridBlocks.EBlockType.CATAPULT, System.Single.Parse(catapultMaxAngle.value));
				}
				catch(System.FormatException)
				{
				}
				catch(System.OverflowException)
				{
				};				
			}
		}
	}
}
