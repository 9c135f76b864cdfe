/*
 * Shows network status text in a UILabel on the same object. Listen registers OnNetworkStatus for
 * global NETWORK_STATUS events, StopListening removes it, and each event's NetworkStatus string
 * replaces the label text.
 */
using UnityEngine;
using NEventSystem;
using NListeningComponent;
using NNetworkMatch;

namespace NNetworkStatusUpdater
{
	public class NetworkStatusUpdater : ListeningComponent
	{
		private void OnNetworkStatus (object sender, EventMessage message)
		{
			UILabel label = GetComponent<UILabel>();

			// Without a UILabel the event is ignored.
			if (label) {
				NetworkStatusMessage networkMessage = message as NetworkStatusMessage;

				label.text = networkMessage.NetworkStatus;
			}
		}

		protected override void Listen ()
		{
			EventSystem.GlobalListen
			(
				EEventType.NETWORK_STATUS,
				OnNetworkStatus
			);
		}

		protected override void StopListening ()
		{
			EventSystem.GlobalStopListening
			(
				EEventType.NETWORK_STATUS,
				OnNetworkStatus
			);
		}
	}
}
