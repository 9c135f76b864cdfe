// Stand-in for the Unity engine: calls a script's method by name, as SendMessage, Invoke and the
// lifecycle do (any visibility; a method that returns IEnumerator runs as a coroutine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type t, string name)
		{
			MethodInfo[] found;
			if (!cache.TryGetValue((t, name), out found))
			{
				var list = new List<MethodInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
					list.AddRange(b.GetMethods(All | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
				cache[(t, name)] = found = list.ToArray();
			}
			return found;
		}

		public static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

		/// <summary>Invokes the method; returns its result (or null when there is none).</summary>
		public static object Invoke(object target, string name, object arg, bool hasArg)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			MethodInfo m = null;
			if (hasArg) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
			if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null && !hasArg) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].IsOptional);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { hasArg ? arg : m.GetParameters()[0].DefaultValue };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { EngineHost.Report(e.InnerException); return null; }
		}

		/// <summary>Calls a message; starts it as a coroutine if it returns IEnumerator. True if a method was found.</summary>
		public static bool Call(object target, string name, object arg, bool hasArg)
		{
			if (!Has(target, name)) return false;
			object r = Invoke(target, name, arg, hasArg);
			if (r is IEnumerator e && target is MonoBehaviour mb) EngineHost.StartCoroutine(mb, e, name);
			return true;
		}
	}
}
