/*
 * Shows one of several damage sprites for a block, chosen from the health fraction in each
 * UPDATE_HEALTH event of the assigned EventSystem.
 */
using System.Collections.Generic;
using NUtilities;
using NEventSystem;
using NBlockHealth;
using UnityEngine;

namespace NDamageState {
	public class DamageState : NListeningComponent.ListeningComponent {
		[SerializeField] private List<UISprite> damageStates;

		private EventSystem events;
		/// <summary>
		/// Index of the sprite taken to be visible; only that one is hidden on the next state
		/// change.
		/// </summary>
		private int currentState = 2;

		public EventSystem Events
		{
			set {
				// Unsubscribing before the swap moves the subscription from the old source to the
				// new one.
				StopListening();
				events = value;
				Listen();
			}
		}

		public UISprite Pristine
		{
			get 
			{
				return damageStates[damageStates.Count - 1];
			}
		}

		private void OnUpdateHealth(object sender, EventMessage message) {
			HealthUpdateMessage m = (HealthUpdateMessage)message;
			GameObject senderGo = (GameObject)sender;
			BlockHealth health = senderGo.GetComponent<BlockHealth>();
			if (health) {
				// Example: a health fraction of 0.5 with three sprites gives 0.5*3-0.5 = 1, so
				// state 1; the result is clamped to 0..2.
				int nextState = Util.Clamp(Mathf.RoundToInt(m.Health / health.MaxHealth * damageStates.Count - 0.5f), 0, 2);
				if (currentState != nextState) {
					damageStates[currentState].gameObject.SetActive(false);
					damageStates[nextState].gameObject.SetActive(true);
					currentState = nextState;
				}
			}

			// Every update also resizes each sprite to this object's widget, even when the sender
			// has no BlockHealth.
			for (int i = 0; i < damageStates.Count; ++i) {
				UISprite sprite = damageStates[i];
				UIWidget widget = sprite.GetComponent<UIWidget>();
				UIWidget thisWidget = GetComponent<UIWidget>();
				widget.width = thisWidget.width;
				widget.height = thisWidget.height;
			}
		}

		private void Update()
		{

		}

		protected override void Listen() {
			if (events) {
				events.Listen(EEventType.UPDATE_HEALTH, OnUpdateHealth);
			}
		}

		protected override void StopListening() {
			if (events) {
				events.StopListening(EEventType.UPDATE_HEALTH, OnUpdateHealth);
			}
		}
	}
}
