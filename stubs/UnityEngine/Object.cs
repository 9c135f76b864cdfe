// Stand-in for the Unity engine: the base of every engine object. A destroyed object compares
// equal to null; Destroy takes effect at the end of the frame; Instantiate clones a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Object keeps a static id counter and a destroyed flag that the == operator and the bool
	/// conversion read; Instantiate copies a GameObject tree while recording a map from each
	/// original to its clone, then copies serialized fields so that references inside the tree
	/// point at the copies.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) && !Alive(b)) return ReferenceEquals(a, b) || ReferenceEquals(a, null) || ReferenceEquals(b, null);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float t)
		{
			if (!Alive(o)) return;
			if (t > 0) EngineHost.After(t, () => Destroy(o));
			else EngineHost.QueueDestroy(o);
		}
		public static void DestroyImmediate(Object o) { if (Alive(o)) o.DestroyNow(); }
		/// <summary>
		/// allowAssets is ignored here; in Unity it permits destroying assets.
		/// </summary>
		public static void DestroyImmediate(Object o, bool allowAssets) { DestroyImmediate(o); }
		public static void DestroyObject(Object o) { Destroy(o); }
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// As in Unity, only a root object is kept; a child goes with its root (a projectile pool
			// kept under a block goes with its tower).
			if (go != null && go.transform.parent == null) go.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type t)
		{
			var list = new List<Object>();
			foreach (GameObject go in EngineHost.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components) if (t.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Clone(original, null);
			Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

		static Object Clone(Object original, Transform parent)
		{
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			// An original outside any GameObject is copied with MemberwiseClone here, so every
			// field is copied and its lists and arrays stay shared, while Unity copies only
			// serialized fields and gives the copy its own collections.
			if (srcGo == null) return original.MemberwiseCloneObject();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = EngineHost.Deferred(() => CloneTree(srcGo, map, parent));
			copy.name = srcGo.name + "(Clone)";
			return original is GameObject ? copy : (Object)map[original];
		}

		internal Object MemberwiseCloneObject() { var o = (Object)MemberwiseClone(); typeof(Object).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, ++nextId); return o; }

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, Transform parent)
		{
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObjects(src, map, pairs, parent);
			foreach (var p in pairs) Serialization.CopyFields(p.Key, p.Value, map);
			return root;
		}

		static GameObject CloneObjects(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, Transform parent)
		{
			var go = new GameObject(src.name, false);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfValue = src.activeSelf;
			map[src] = go; map[src.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component nc = go.CreateComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabled;
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in src.transform.children.ToList())
				CloneObjects(child.gameObject, map, pairs, go.transform);
			go.EnterScene();
			return go;
		}
	}

	/// <summary>Copies the fields that Unity serializes (public or [SerializeField]), pointing
	/// references into the cloned hierarchy at the clones.</summary>
	static class Serialization
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		public static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(All))
				{
					if (!Serialized(f)) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map));
				}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			Type t = f.FieldType;
			if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
			return !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			// A null field of a plain serializable class stays null in the copy here; Unity's
			// serializer gives such a field a fresh instance.
			if (v == null) return null;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			Type t = v.GetType();
			if (v is Object || t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && t.IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object o in l) n.Add(Copy(o, map));
				return n;
			}
			if (t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object n = Activator.CreateInstance(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
					if (!f.IsInitOnly) f.SetValue(n, Copy(f.GetValue(v), map));
				return n;
			}
			return v;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
	[AttributeUsage(AttributeTargets.Method)] public class RPC : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int l) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string n) { } }
}
