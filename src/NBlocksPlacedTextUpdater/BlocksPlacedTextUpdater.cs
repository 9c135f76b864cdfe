/*
 * Keeps a label showing a building's block cost against its block limit, such as "12/40", by
 * handling global place-block and remove-block events. Listen and StopListening add and remove the
 * same handler for both event types. The label is fetched lazily on the first event, and senders
 * without a GridBuilding are ignored.
 */
using UnityEngine;
using NGridBlocks;
using NGridBuilding;
using NListeningComponent;
using NEventSystem;

namespace NBlocksPlacedTextUpdater {
	public class BlocksPlacedTextUpdater : ListeningComponent {

		UILabel label;
		
		void OnBlockCountChange( object sender, EventMessage message ) {
			GameObject building = (GameObject)sender;
			
			GridBuilding grid = building.GetComponent<GridBuilding>();
			if( grid ) {

				int numBlocks = grid.GetBlocksCost();
				
				int blockLimit = grid.TotalBlockLimit;
				// A limit of zero or less on the building counts as unset, so the game-wide
				// standard limit is shown instead; a limit of 0 with 12 blocks shows "12/<standard
				// limit>".
				if( blockLimit <= 0 ) {
					blockLimit = GameDataManager.Instance().standardBuildingLimit;
				}

				if( label == null ) {
					label = GetComponent<UILabel>();
				}

				if( label ) {

					label.text = string.Format( "{0}/{1}", numBlocks, blockLimit );
				}
			}
		}
		
		protected override void Listen() {
			EventSystem.GlobalListen( EEventType.PLACE_BLOCK, OnBlockCountChange );
			EventSystem.GlobalListen( EEventType.REMOVE_BLOCK, OnBlockCountChange );
		}
		
		protected override void StopListening() {
			EventSystem.GlobalStopListening( EEventType.PLACE_BLOCK, OnBlockCountChange );
			EventSystem.GlobalStopListening( EEventType.REMOVE_BLOCK, OnBlockCountChange );
		}
	}
}
