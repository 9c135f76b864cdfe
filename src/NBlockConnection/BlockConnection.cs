/*
 * Serialized flag recording whether the block is connected; the property reads and writes it.
 */
using UnityEngine;

namespace NBlockConnection
{
	public class BlockConnection : MonoBehaviour
	{
		[SerializeField]
		private bool isConnected;
		
		public bool IsConnected {
			get {
				
				return isConnected;
			}
			set {
				isConnected = value;
			}
		}

	}
}
