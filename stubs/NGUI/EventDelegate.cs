// Stand-in for NGUI's EventDelegate: a method of a script named by its name, with its parameters,
// called when a control (toggle, button, tween) fires.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class EventDelegate
{
	/// <summary>An argument: an object, or a member of it (or a component beside it) named by field.</summary>
	[Serializable]
	public class Parameter
	{
		public Object obj;
		public string field;

		public Parameter() { }
		public Parameter(Object obj, string field) { this.obj = obj; this.field = field; }

		public object value
		{
			get
			{
				if (obj == null || string.IsNullOrEmpty(this.field)) return obj;
				Type t = obj.GetType();
				PropertyInfo p = t.GetProperty(this.field);
				if (p != null) return p.GetValue(obj);
				FieldInfo f = t.GetField(this.field);
				if (f != null) return f.GetValue(obj);
				GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
				Component c = go != null ? go.GetComponent(this.field) : null;
				return c != null ? (object)c : obj;
			}
		}
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		MethodInfo m = Method;
		mParameters = new Parameter[m != null ? m.GetParameters().Length : 0];
		for (int i = 0; i < mParameters.Length; i++) mParameters[i] = new Parameter();
	}

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }
	public Parameter[] parameters { get { return mParameters; } }
	public bool isValid { get { return mTarget != null && !string.IsNullOrEmpty(mMethodName); } }

	MethodInfo Method
	{
		get
		{
			if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
			for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m != null) return m;
			}
			return null;
		}
	}

	/// <summary>Calls the method with the parameters' values; false when there is nothing to call.</summary>
	public bool Execute()
	{
		MethodInfo m = Method;
		if (m == null) return false;
		ParameterInfo[] ps = m.GetParameters();
		var args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
			args[i] = mParameters != null && i < mParameters.Length && mParameters[i] != null ? mParameters[i].value : null;
		try { m.Invoke(mTarget, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	/// <summary>
	/// Every delegate in the list runs on each call, since this stub has no one-shot delegates;
	/// NGUI removes a delegate marked oneShot from the list after its first call.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) if (d != null) d.Execute();
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
		return false;
	}
}
