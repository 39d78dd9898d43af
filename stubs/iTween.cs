// Stand-in for the iTween tween kit; not the real iTween: tweens run frame by frame on the engine stand-in, with few easings.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInExpo, easeOutExpo, spring }
	public enum LoopType { none, pingPong }
	enum Kind { Move, MoveBy, Scale, Punch }

	Kind kind;
	Hashtable args;
	bool isLocal, started, stopped;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	Vector3 from, to, lastPunch, lastSet;

	public static Hashtable Hash (params object[] args)
	{
		Hashtable h = new Hashtable();
		// A trailing key with no value is dropped silently, whereas the real iTween logs an error
		// and returns null for an odd count of arguments.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo (GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void MoveBy (GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
	public static void ScaleTo (GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void PunchScale (GameObject target, Hashtable args) { Launch(target, Kind.Punch, args); }
	public static void PunchScale (GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }

	// Jumps to the given position now and moves back to where the object was.
	public static void MoveFrom (GameObject target, Hashtable args)
	{
		bool local = args.ContainsKey("islocal") && (bool)args["islocal"];
		Vector3 home = local ? target.transform.localPosition : target.transform.position;
		Vector3 start = Resolve(args, "position", home);
		if (local) target.transform.localPosition = start; else target.transform.position = start;
		Hashtable back = new Hashtable(args);
		back.Remove("x"); back.Remove("y"); back.Remove("z");
		back["position"] = home;
		Launch(target, Kind.Move, back);
	}

	public static void Stop (GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) { t.stopped = true; Destroy(t); }
	}

	/// <summary>
	/// These three only log a line; the real iTween adds a texture over the view and tweens its
	/// opacity.
	/// </summary>
	public static void CameraFadeAdd (Texture2D texture, int depth) { Debug.Log("iTween: camera fade layer added"); }
	public static void CameraFadeFrom (float amount, float time) { Debug.Log("iTween: camera fades in from " + amount + " over " + time + "s"); }
	public static void CameraFadeTo (float amount, float time) { Debug.Log("iTween: camera fades out to " + amount + " over " + time + "s"); }

	static void Launch (GameObject target, Kind kind, Hashtable args)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		if (args.ContainsKey("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.ContainsKey("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.ContainsKey("islocal")) t.isLocal = (bool)args["islocal"];
		if (args.ContainsKey("easetype")) t.ease = (EaseType)args["easetype"];
		if (args.ContainsKey("looptype")) t.loop = (LoopType)args["looptype"];
	}

	// A Vector3 under key, then single axes "x", "y", "z" over it.
	static Vector3 Resolve (Hashtable args, string key, Vector3 v)
	{
		if (args[key] is Vector3) v = (Vector3)args[key];
		if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set { if (isLocal) transform.localPosition = value; else transform.position = value; }
	}

	// A new tween replaces a running one of the same kind on the object.
	void Begin ()
	{
		foreach (iTween t in GetComponents<iTween>())
			if (t != this && t.started && !t.stopped && (t.kind == kind || (t.kind <= Kind.MoveBy && kind <= Kind.MoveBy))) { t.stopped = true; Destroy(t); }
		if (kind == Kind.Scale) { from = transform.localScale; to = Resolve(args, "scale", from); }
		else if (kind == Kind.Punch) { from = lastSet = transform.localScale; to = Resolve(args, "amount", Vector3.zero); }
		else { from = Position; to = kind == Kind.Move ? Resolve(args, "position", from) : from + Resolve(args, "amount", Vector3.zero); }
	}

	void Update ()
	{
		if (stopped) return;
		if (!started)
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay) return;
			started = true;
			elapsed = 0f;
			Begin();
		}
		elapsed += Time.deltaTime;
		float t = time > 0f ? elapsed / time : 1f;
		bool done = false;
		if (loop == LoopType.none) { if (t >= 1f) { t = 1f; done = true; } }
		else { t %= 2f; if (t > 1f) t = 2f - t; }
		Apply(t);
		if (done) { stopped = true; Destroy(this); }
	}

	void Apply (float t)
	{
		if (kind == Kind.Punch)
		{
			// A shake that fades out and ends at the original scale.
			// Another tween's change of the scale moves the base the shake runs around.
			if (transform.localScale != lastSet) from = transform.localScale - lastPunch;
			lastPunch = to * ((float)Math.Sin(t * Math.PI * 4) * (1f - t));
			lastSet = transform.localScale = from + lastPunch;
			return;
		}
		Vector3 v = from + (to - from) * Ease(t);
		if (kind == Kind.Scale) transform.localScale = v; else Position = v;
	}

	float Ease (float t)
	{
		switch (ease)
		{
			case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.spring: return (float)((Math.Sin(t * Math.PI * (0.2 + 2.5 * t * t * t)) * Math.Pow(1 - t, 2.2) + t) * (1 + 1.2 * (1 - t)));
			default: return t;
		}
	}
}
