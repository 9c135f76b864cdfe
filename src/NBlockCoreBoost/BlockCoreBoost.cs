/*
 * Exposes a read-only, serialized boost amount.
 */
using UnityEngine;

namespace NBlockCoreBoost
{
	public class BlockCoreBoost : MonoBehaviour
	{
		[SerializeField]
		private int boostAmount;

		public int BoostAmount
		{
			get
			{
				return boostAmount;
			}
		}
	}
}
