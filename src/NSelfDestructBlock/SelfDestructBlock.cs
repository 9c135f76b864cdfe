namespace NSelfDestructBlock {
	using NListeningComponent;
	using NEventSystem;// Handle EEventType.DESTROY_BLOCK events.
	using UnityEngine;
	
	// This is a block that self destructs when the attached block is destroyed.
	public class SelfDestructBlock : ListeningComponent {
		// Handle a block destroy event.
		public void OnBlockDestroy(System.Object sender, EventMessage message) {
			// A block with no parent sends nothing.
			if (transform.parent)
			{
				// Send the self destruct event
				EventSystem parentSystem = this.transform.parent.gameObject.GetComponent<EventSystem>();
				EventSystem ownSystem = this.transform.gameObject.GetComponent<EventSystem>();
				// Events are sent only when the parent has an event system; the block's own event
				// system is then used without a null check.
				if (parentSystem) {
					// Send that we are self-destructing.
					parentSystem.Fire(this.gameObject, EEventType.SELF_DESTRUCT);
					ownSystem.Fire(this.gameObject, EEventType.SELF_DESTRUCT);
					// Be nice, tell our parent we destroyed ourself just in case something is interested.
					// NOTE: We need to send two in preparation for a bug fix around listening to self and global messages.
					parentSystem.Fire(this.gameObject, EEventType.DESTROY_BLOCK);
					ownSystem.Fire(this.gameObject, EEventType.DESTROY_BLOCK);
				}
			}
		}
		
		// Listen for events.
		protected override void Listen() {
			EventSystem eventSystem = this.GetComponent<EventSystem>();
			if (eventSystem) {
				// Fires on this block's own DESTROY_BLOCK; the DESTROY_BLOCK sent back to this
				// block below reaches this same handler again.
				eventSystem.Listen(EEventType.DESTROY_BLOCK, OnBlockDestroy);
			}
		}
		
		// Stop listening.
		protected override void StopListening() {
			EventSystem eventSystem = this.GetComponent<EventSystem>();
			if (eventSystem) {
				eventSystem.StopListening(EEventType.DESTROY_BLOCK, new ListenerDelegate(OnBlockDestroy));
			}
		}
	}
}
