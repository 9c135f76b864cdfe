// Stand-in for iTween (the tweening plug-in): a tween is a component on the moved object that
// moves it over its time on the frame loop, after its delay, eased, and then sends its
// oncomplete message to its oncompletetarget (the object itself unless given).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInExpo, easeOutExpo, easeInBack, easeOutBack }

	enum Kind { Move, PunchScale }

	Kind kind;
	Hashtable args;
	float time, delay, elapsed;
	EaseType ease;
	bool isLocal;
	Vector3 from, to;
	bool started;

	/// <summary>The arguments from name and value pairs; names are not case-sensitive.</summary>
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return table;
	}

	/// <summary>Moves the object to "position" (local with "islocal") over "time" seconds.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args, EaseType.easeOutExpo);
	}

	/// <summary>Shakes the scale by the amount and settles back over the time.</summary>
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.PunchScale, Hash("amount", amount, "time", time), EaseType.linear);
	}

	/// <summary>Stops every tween on the object (a move where it is).</summary>
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Halt();
	}

	/// <summary>Ends this tween; a punch puts the scale back first.</summary>
	void Halt()
	{
		if (kind == Kind.PunchScale && started) transform.localScale = from;
		enabled = false;
		Destroy(this);
	}

	static void Launch(GameObject target, Kind kind, Hashtable args, EaseType defaultEase)
	{
		if (target == null) return;
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind && old.enabled) old.Halt();
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		t.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		t.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		t.ease = defaultEase;
		object e = args["easetype"];
		if (e is EaseType) t.ease = (EaseType)e;
		else if (e != null) Enum.TryParse(e.ToString(), out t.ease);
	}

	void Begin()
	{
		started = true;
		if (kind == Kind.Move)
		{
			from = isLocal ? transform.localPosition : transform.position;
			to = args.ContainsKey("position") ? (Vector3)args["position"] : from;
		}
		else from = transform.localScale;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started) Begin();
		float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(t);
		if (t < 1f) return;
		enabled = false;
		Destroy(this);
		object name = args["oncomplete"];
		if (name != null)
		{
			GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
			receiver.SendMessage(name.ToString(), args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	void Apply(float t)
	{
		if (kind == Kind.Move)
		{
			Vector3 p = from + (to - from) * Ease(t);
			if (isLocal) transform.localPosition = p; else transform.position = p;
		}
		else
		{
			Vector3 amount = (Vector3)args["amount"];
			float punch = t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 6f) * (1f - t);
			transform.localScale = from + amount * punch;
		}
	}

	float Ease(float t)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
			default: return t;
		}
	}
}
