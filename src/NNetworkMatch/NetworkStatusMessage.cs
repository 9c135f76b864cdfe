/*
 * Event message of type NETWORK_STATUS that carries a status string, set once at construction and
 * exposed read-only.
 */
using NEventSystem;


namespace NNetworkMatch
{
	class NetworkStatusMessage : EventMessage
	{
		private string networkStatus;

		public NetworkStatusMessage (string status) : base((int) EEventType.NETWORK_STATUS)
		{
			networkStatus = status;
		}

		public string NetworkStatus{
			get{return networkStatus;}
		}
	}
}
