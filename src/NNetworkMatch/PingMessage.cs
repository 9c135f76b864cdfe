/*
 * Serializable event message that carries a sender's username and, optionally, public and local IP
 * addresses and a room name. The caller chooses the event type. Title and rank are exposed as
 * read-only properties alongside the other values.
 */
using System;
using NEventSystem;


namespace NNetworkMatch
{
	[Serializable]
	public class PingMessage : EventMessage
	{
		private string username;
		private int rank;
		private string title;
		private string ipaddress;
		private string ipaddresslocal;
		private string punsRoomName;

		/// <summary>
		/// Optional arguments default to null, and a null argument leaves its field unset, so the
		/// matching getter returns null. For example, new PingMessage(type, "a") has null IPAddress
		/// and IPAddressLocal.
		/// </summary>
		public PingMessage(EEventType eventType, string username, string myIp = null, string localIp = null, string punsRoom = null) : base((int) eventType)
		{	
			this.username = username;

			if (myIp != null) {ipaddress = myIp;}
			if (localIp != null) {ipaddresslocal = localIp;}
			if (punsRoomName == null) {punsRoomName = punsRoom;}
		}

		public string IPAddress
		{
			get{return ipaddress;}
		}

		public string PunsRoomName
		{
			get{return punsRoomName;}
		}

		public string IPAddressLocal
		{
			get{return ipaddresslocal;}
		}

		public string Username
		{
			get{return username;}
		}
		
		public string Title
		{
			get{return title;}
		}
		
		public int Rank
		{
			get{return rank;}
		}
		
	}
}
