/*
 * Stores a block's skin ID number; Init has an empty body.
 */
using UnityEngine;


namespace NBlockSkin
{
	public class BlockSkin : MonoBehaviour {

		public int skinID = 0;
		
		public void Init () {
		}

	}
}
