/*
 * Tags a block with its EBlockType and offers static lookups by type: a display name and whether
 * the type can merge. Start lifts the UISprite depth of a core block to 1.
 */
using UnityEngine;

namespace NGridBlocks
{
	public class BlockType : MonoBehaviour
	{
		[SerializeField] private EBlockType blockType;





		public EBlockType TypeBlock
		{
			get
			{
				return blockType;
			}
		}


		/// <summary>
		/// Any type without a case gets "Unknown".
		/// </summary>
		public static string GetBlockTypeName(EBlockType blockType)
		{
			switch(blockType)
			{
			case(EBlockType.WOOD):
				return "Wood";
				
			case(EBlockType.CATAPULT):
				return "Catapult";
				
			case(EBlockType.CORE):
				return "Magic Core";
				
			case(EBlockType.BRICK):
				return "Brick";
				
			case(EBlockType.ARCHER):
				return "Archer";
				
			case(EBlockType.MYSTIC_SHIELD):
				return "Mystic Shield";
				
			case(EBlockType.NULL_MAGIC):
				return "Null Magic";
				
			case(EBlockType.SLOW_TIME):
				return "Slow Time";
				
			case(EBlockType.STONE):
				return "Stone";
				
			case(EBlockType.LEAD):
				return "Lead";
				
			case(EBlockType.IRON):
				return "Iron";
				
			case(EBlockType.LIGHTNING_STORM):
				return "Lightning Storm";
			
			case(EBlockType.COPPER):
				return "Copper";
				
			case(EBlockType.BRASS):
				return "Brass";
				
			case(EBlockType.BRONZE):
				return "Bronze";
				
			case(EBlockType.BALLISTA):
				return "Ballista";

			case(EBlockType.SILVER):
				return "Silver";
				
			case(EBlockType.GOLD):
				return "Gold";

			default:
				return "Unknown";
			}
		}
		
		/// <summary>
		/// Only the ten material types return true; every other type, including CATAPULT, CORE and
		/// MYSTIC_SHIELD, falls to false.
		/// </summary>
		public static bool CanMerge(EBlockType blockType)
		{
			switch(blockType)
			{
				// common
			case(EBlockType.WOOD):
				return true;
				
			case(EBlockType.BRICK):
				return true;

			case(EBlockType.STONE):
				return true;
				
			case(EBlockType.LEAD):
				return true;
				
			case(EBlockType.IRON):
				return true;
				
			case(EBlockType.COPPER):
				return true;
				
			case(EBlockType.BRASS):
				return true;
				
			case(EBlockType.BRONZE):
				return true;

			case(EBlockType.SILVER):
				return true;
				
			case(EBlockType.GOLD):
				return true;
				
			default:
				return false;
			}
		}


		void Start()
		{
			if(blockType == EBlockType.CORE)
			{
				// A CORE block needs a UISprite on the same object.
				GetComponent<UISprite>().depth = 1;
			}
		}


	}
}
