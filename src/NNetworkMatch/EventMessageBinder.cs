using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NEventSystem;

namespace NNetworkMatch
{
	/// <summary>
	/// Lets BinaryFormatter build only what this game's event messages hold: the game's own
	/// types, primitives, strings, their arrays and lists. Bytes from another player that name any
	/// other type are refused before an object is made.
	/// </summary>
	public class EventMessageBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !Allowed(type))
			{
				throw new SerializationException("Type not allowed in an event message: " + typeName);
			}
			return type;
		}

		static bool Allowed(Type type)
		{
			if (type.IsArray)
			{
				return Allowed(type.GetElementType());
			}
			if (type.IsGenericType)
			{
				return type.GetGenericTypeDefinition() == typeof(List<>) && Allowed(type.GetGenericArguments()[0]);
			}
			return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(EventMessage).Assembly;
		}
	}
}
