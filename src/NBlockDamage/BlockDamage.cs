/*
 * Holds a block's physical and magical damage, with Damage as their sum, and scales either one by
 * a per-hit-location factor from damageSpread.
 */
using UnityEngine;
using NEventSystem;
using NGridBlocks;

namespace NBlockDamage
{
	public class BlockDamage : MonoBehaviour
	{
		[SerializeField]
		private float physicalDamage;
		
		[SerializeField]
		private float magicalDamage;
		
		[SerializeField]
		private float[] damageSpread;

		public float PhysicalDamage
		{
			get
			{
				return physicalDamage;
			}
			
			set
			{
				physicalDamage = value;
			}
		}

		public float MagicalDamage
		{
			get
			{
				return magicalDamage;
			}
			
			set
			{
				magicalDamage = value;
			}
		}

		public float Damage
		{
			get
			{
				return physicalDamage + magicalDamage;
			}
		}

		public float GetPhysicalDamage(int hitLocation)
		{
			// Locations past the end of damageSpread use the unscaled damage. With spread {1,
			// 0.5}, location 1 halves the damage and location 5 returns the full value.
			if (damageSpread.Length > hitLocation)
			{
				return physicalDamage * damageSpread[hitLocation];
			}

			return physicalDamage;
		}

		public float GetMagicalDamage(int hitLocation)
		{
			if (damageSpread.Length > hitLocation)
			{
				return magicalDamage * damageSpread[hitLocation];
			}

			return magicalDamage;
		}
	}
}
