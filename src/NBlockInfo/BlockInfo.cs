/*
 * Shows the health record of the most recently pressed grid block in a label. A global BLOCK_PRESS
 * handler stores the pressed block and reveals the first child object. Update then redraws the
 * label every frame, so the text follows health changes. Nothing is written while no block is set
 * or the block has no BlockHealth.
 */
using NEventSystem;
using NListeningComponent;
using NBlockHealth;
using NBlockInput;
using NGridBlocks;
using UnityEngine;

namespace NBlockInfo {
	public class BlockInfo : ListeningComponent 
	{
		[SerializeField] private UILabel healthRecord;

		private GridBlock block;

		public GridBlock Block
		{
			get
			{
				return block;
			}
			set 
			{
				block = value;
			}
		}

		private void Display() {
			if (block != null) {
				BlockHealth health = block.GetComponent<BlockHealth>();
				if (health != null) {
					healthRecord.text = health.GetHealthRecordString();
				}
			}
		}
		
		private void OnBlockPress(object sender, EventMessage message) {
			// Presses are ignored unless the current touch ID is -2.
			if (UICamera.currentTouchID != -2) {
				return;
			}
			gameObject.transform.GetChild(0).gameObject.SetActive(true);
			BlockPressMessage blockPress = (BlockPressMessage) message;
			block = blockPress.Block;
			Display();
		}

		private void Update()
		{
			Display();
		}

		protected override void Listen() {
			EventSystem.GlobalListen(EEventType.BLOCK_PRESS, OnBlockPress);
		}
		
		protected override void StopListening() {
			EventSystem.GlobalStopListening(EEventType.BLOCK_PRESS, OnBlockPress);
		}
	}
}
