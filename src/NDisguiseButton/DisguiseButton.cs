/*
 * Sends its configured disguise index and its sprite name to CorePopup as the core disguise
 * choice, logs the sprite name as an analytics event, and shows build tutorial 10 while the build
 * tutorial is unfinished.
 */
using UnityEngine;
using System.Collections.Generic;
using NBuildScreenUI;

namespace NDisguiseButton {
	public class DisguiseButton : MonoBehaviour {

		[SerializeField]
		private int disguiseIndex;

		[SerializeField]
		private CorePopup corePopup;

		public void Press() {
			corePopup.SelectDisguise( disguiseIndex, GetComponent<UISprite>().spriteName );

			Dictionary<string, string> flurryParams = new Dictionary<string, string>(  );
			flurryParams.Add( "Block", GetComponent<UISprite>().spriteName );
			FlurryAnalytics.Instance().LogEvent( "Core_Disguise_Block", flurryParams, false );
			
			if(PlayerPrefs.GetInt("TutorialBuildDone",0) != 1){
				TutorialManager.Instance.ShowTutorial(10, "build");
			}
		}
	}
}
