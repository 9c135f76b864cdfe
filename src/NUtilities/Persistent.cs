/*
 * Marks its GameObject to survive scene loads once Start runs.
 */
using UnityEngine;

namespace NUtilities
{
	class Persistent : MonoBehaviour {
		public void Start()
	    {
	        DontDestroyOnLoad(gameObject);
	    }
	}
}
