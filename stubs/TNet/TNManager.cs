// Stands in for Tasharen Network (TNet): the client's calls. No TNet game server runs on this
// machine (the peer's server would be the other player's device), so a connect attempt fails and
// is reported to the scripts as TNet reports it; the addresses come from this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

public static class TNManager
{
	public static readonly TNet.GameClient client = new TNet.GameClient();

	public static bool isConnected { get { return client.isConnected; } }
	public static List<TNet.Player> players { get { return client.players; } }

	public static void Connect(string address)
	{
		EngineHost.Post(() => Broadcast("OnNetworkConnect", false, "No TNet server answers at " + address));
	}

	public static void Disconnect()
	{
		if (!client.isConnected) return;
		client.isConnected = false;
		client.players.Clear();
		EngineHost.Post(() => Broadcast("OnNetworkDisconnect"));
	}

	public static void SetPacketHandler(TNet.Packet packet, TNet.OnPacket handler) { client.packetHandlers[(byte)packet] = handler; }
	public static BinaryWriter BeginSend(TNet.Packet packet) { return client.BeginSend(packet); }
	public static void EndSend() { client.EndSend(); }

	/// <summary>Calls the method of that name, with these arguments, on every script, as TNet does.</summary>
	static void Broadcast(string method, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
			for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m == null || m.GetParameters().Length != args.Length) continue;
				m.Invoke(mb, args);
				break;
			}
	}
}

namespace TNet
{
	public enum Packet : byte
	{
		RequestClients = 54,
		Broadcast = 60
	}

	public delegate void OnPacket(Packet response, BinaryReader reader, IPEndPoint source);

	public class Player
	{
		public int id;
		public string name;
	}

	public class Buffer
	{
	}

	public class DataNode
	{
	}

	public class GameClient
	{
		public readonly Dictionary<byte, OnPacket> packetHandlers = new Dictionary<byte, OnPacket>();
		internal readonly List<Player> players = new List<Player>();

		public bool isConnected { get; internal set; }

		public BinaryWriter BeginSend(Packet packet)
		{
			var writer = new BinaryWriter(new MemoryStream());
			writer.Write((byte)packet);
			return writer;
		}

		/// <summary>Without a connection the packet goes nowhere, as in TNet.</summary>
		public void EndSend()
		{
		}
	}

	public static class Tools
	{
		static IPAddress local;

		/// <summary>This machine's address on its network (loopback when it has none).</summary>
		public static IPAddress localAddress { get { if (local == null) ResolveIPs(); return local; } }
		/// <summary>No outside service is asked, so the external address is the local one.</summary>
		public static IPAddress externalAddress { get { return localAddress; } }

		public static void ResolveIPs()
		{
			local = NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				.SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
				.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback;
		}
	}
}
