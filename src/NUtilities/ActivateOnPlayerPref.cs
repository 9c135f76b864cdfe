/*
 * On Start, keeps the object active if the PlayerPrefs key exists, or if it is missing and
 * deactivateOnPlayerPref is set, and deactivates it otherwise.
 */
using UnityEngine;

namespace NUtilities {
	internal class ActivateOnPlayerPref : MonoBehaviour {
		
		[SerializeField]
		string playerPref;
		
		[SerializeField]
		bool deactivateOnPlayerPref;
		
		void Start() {
	        if((PlayerPrefs.HasKey(playerPref) && !deactivateOnPlayerPref) ||
	           (!PlayerPrefs.HasKey(playerPref) && deactivateOnPlayerPref)) {
	            gameObject.SetActive(true);
	        } else {
	            gameObject.SetActive(false);
	        }
		}
	}
}
