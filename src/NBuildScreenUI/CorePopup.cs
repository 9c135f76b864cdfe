/*
 * Handles choosing a disguise for the core block. On a global core-placed event, the sender is
 * stored as the core block and the first child panel is shown. SelectDisguise, called by a
 * disguise button, writes the chosen index and name onto that block's BlockDisguise component and
 * hides the panel again. SelectDisguise therefore depends on a core-placed event having arrived
 * first, because coreBlock is only set there.
 */
using UnityEngine;
using NBlockDisguise;
using NDisguiseButton;
using NListeningComponent;
using NEventSystem;
using NUtilities;

namespace NBuildScreenUI {
	public class CorePopup : ListeningComponent {

		[SerializeField]
		private GameObject imageList;

		private int disguiseIndex;
		private GameObject coreBlock;

		protected override void Listen() {
			Util.Log( "Listening for core placement" );
			EventSystem.GlobalListen( EEventType.CORE_PLACED, OnCorePlaced );
		}

		protected override void StopListening() {
			EventSystem.GlobalStopListening( EEventType.CORE_PLACED, OnCorePlaced );
		}

		public void OnCorePlaced( object sender, EventMessage message ) {
			Util.Log("OnCorePlaced");
			coreBlock = (GameObject)sender;

			gameObject.transform.GetChild(0).gameObject.SetActive(true);
		}

		public void SelectDisguise( int disguiseIndex, string disguiseName ) {
			this.disguiseIndex = disguiseIndex;
			coreBlock.GetComponent<BlockDisguise>().DisguiseIndex = disguiseIndex;
			coreBlock.GetComponent<BlockDisguise>().DisguiseName = disguiseName;

			Util.Log( "Set disguise index to {0} and diguise name to {1}", disguiseIndex, disguiseName );
										
			gameObject.transform.GetChild(0).gameObject.SetActive(false);
		}
	}
}
