/*
 * Deactivates its own game object as soon as the configured global event fires. The handler is
 * registered and removed through the ListeningComponent Listen and StopListening overrides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NListeningComponent;
using NEventSystem;
using NUtilities;

namespace NDeactivateOnEvent
{
	public class DeactivateOnEvent : ListeningComponent
	{
		#region Members
		/// <summary>
		/// The event type.
		/// </summary>
		[SerializeField]
		private EEventType eventType;
		/// <summary>
		/// The seconds delay.
		/// </summary>
		[SerializeField]
		private float secondsDelay;
		#endregion
		
		#region Event Delegates
		private void Deactivate(object sender, EventMessage message)
		{
			this.gameObject.SetActive(false);
		}
		#endregion
		
		#region Coroutines
		/// <summary>
		/// Coroutine that waits secondsDelay seconds of scaled game time and then deactivates the
		/// object. It runs only if started with StartCoroutine.
		/// </summary>
		private IEnumerator WaitDeactivate()
		{
			yield return new WaitForSeconds(this.secondsDelay);
			this.gameObject.SetActive(false);
		}
		#endregion
		
		#region ListeningComponent
		/// <summary>
		/// Subscribes to the event type held at this moment. If eventType changes before
		/// StopListening, the removal targets a different type.
		/// </summary>
		protected override void Listen()
		{
			EventSystem.GlobalListen(this.eventType, this.Deactivate);
		}
		
		protected override void StopListening()
		{
			EventSystem.GlobalStopListening(this.eventType, this.Deactivate);
		}
		#endregion
	}
}
