using UnityEngine;
using NListeningComponent;
using NUtilities;
using NEventSystem;
using NGridInput;
using NGridBlocks;
using NGridBuilding;

namespace NBlockInput
{
	/// <summary>
	/// This can be added to an object with an NGridInput to be able to listen to when a NGridBlock is
	/// clicked, firing a GridBlockClickedMessage with those block components.
	/// </summary>
	class BlockInput : ListeningComponent
	{
		[SerializeField]
		private bool rightClickOnly = false;

		/// <summary>
		/// Calls the block click handler for blocks clicked.
		/// </summary>
		/// <param name="message"></param>
		private void OnGridPress(object sender, EventMessage message)
		{
			// -2 is NGUI's touch id for the right mouse button, so in right-click-only mode all
			// other touches are ignored.
			if (rightClickOnly && UICamera.currentTouchID != -2) {
				return;
			}
			GridPressMessage gridPressMessage = (GridPressMessage) message;
			// Only the press-down fires block messages; the release is ignored.
			if (!gridPressMessage.IsPressed)
			{
				return;
			}
			GridBuilding gridBuilding = GetComponent<GridBuilding>();
			if (!gridBuilding)
			{
				return;
			}
			// The selection bounds are inclusive, so every cell in the selected rectangle is
			// checked. A block that covers several cells gets one message per cell.
			for (int i = gridPressMessage.Selection.Start.X; i <= gridPressMessage.Selection.Stop.X; ++i)
			{
				for (int j = gridPressMessage.Selection.Start.Y; j <= gridPressMessage.Selection.Stop.Y; ++j)
				{
					GridBlock block = gridBuilding.GetBlock(i, j);
					if (block)
					{
						// First, send the message to this component's event system, which in turn sends the
						// message to all it's listeners.
						EventSystem ownerEventSystem = GetComponent<EventSystem>();
						if (ownerEventSystem)
						{
							ownerEventSystem.Fire(gameObject, new BlockPressMessage(block));
						}
						// Next, send the message from the block's event system, which then again sends the
						// message to all it's listeners.
						EventSystem blockEventSystem = block.GetComponent<EventSystem>();
						if (blockEventSystem)
						{
							blockEventSystem.Fire(gameObject, new BlockPressMessage(block));
						}
						// Finally, send the message globally -- don't try to fire this message from any object 
						// besides this GameObject.  Otherwise, the message will be received multiple times.
						EventSystem.GlobalFire(gameObject, new BlockPressMessage(block));
					}
				}
			}
		}

		/// <summary>
		/// Listens for when a grid is touched, and if so fires messages for the blocks that were touched.
		/// </summary>
		protected override void Listen()
		{
			Util.LogDebug(ELogTag.BLOCK_INPUT_HANDLER, "Block input listen");
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem)
			{
				eventSystem.Listen((int)EEventType.GRID_PRESS, OnGridPress);
			}
		}

		/// <summary>
		/// Stops listening for when a grid is touched, and if so fires messages for the blocks that were touched.
		/// </summary>
		protected override void StopListening()
		{
			Util.LogDebug(ELogTag.BLOCK_INPUT_HANDLER, "Block input stop listening");
			EventSystem eventSystem = GetComponent<EventSystem>();
			if (eventSystem)
			{
				eventSystem.StopListening((int)EEventType.GRID_PRESS, OnGridPress);
			}
		}
	}
}
