/*
 * Offers static packet conversion methods that ignore any packet: serializing yields an empty byte
 * array, and deserializing yields a fresh drag-drop event message.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using NEventSystem;

namespace NNetworkMatch
{
	public class NetUtils
	{
		public static Byte[] SerializePacketToByteArray()
		{
			return new Byte[0];
		}

		public static EventMessage DeserializePacketToObject()
		{
			return new EventMessage(EEventType.DRAG_DROP);
		}
	}
}
