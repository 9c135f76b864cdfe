// Stands in for Photon PUN's script base classes, PhotonView (RPCs) and the stats window.
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnJoinedLobby()
		{
		}
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	public int viewID;

	/// <summary>Sends the call to the room; All (and MasterClient, on the master) runs it here at once.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom)
		{
			Debug.LogError("RPC " + methodName + " was called while not in a room");
			return;
		}
		PhotonServer.Sent.Add(new PhotonServer.Message { Sender = PhotonServer.local, Rpc = methodName, Content = parameters });
		if (target == PhotonTargets.All || target == PhotonTargets.MasterClient && PhotonServer.local.isMasterClient)
			PhotonServer.Execute(this, methodName, parameters);
	}
}

public class PhotonStream
{
}

public class PhotonMessageInfo
{
}

public class PhotonStatsGui : UnityEngine.MonoBehaviour
{
	static PhotonStatsGui shown;

	public bool showStats;

	public static PhotonStatsGui instance
	{
		get
		{
			if (shown == null) shown = new GameObject("PhotonStatsGui").AddComponent<PhotonStatsGui>();
			return shown;
		}
	}
}
