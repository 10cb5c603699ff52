// Stand-in for iTween (the tweening library): tweens run on the game clock and interpolate linearly whatever the
// ease type; onupdate (each frame, then exactly "to") and oncomplete go by SendMessage to the tweened object.
// Keys read: scale, position, from, to, time, delay, onupdate, oncomplete, looptype pingPong, audioclip, pitch.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInSine, easeOutSine, easeInOutSine, easeOutCubic, easeInOutCirc, easeOutBounce, easeOutElastic, easeInOutElastic }

	public enum LoopType { none, pingPong }

	enum Kind { Value, Scale, Move, Stab }

	class Tween
	{
		internal Kind kind;
		internal Hashtable args;
		internal float delay, time, elapsed;
		internal bool running, fixedEnds;
		internal Vector3 from, to;
	}

	readonly List<Tween> tweens = new List<Tween>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Add(target, Kind.Value, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Add(target, Kind.Scale, args);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Add(target, Kind.Move, args);
	}

	// Jumps to "scale" at once and grows back to the present scale.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Tween t = Add(target, Kind.Scale, args);
		if (args.Contains("scale")) Fix(t, target, (Vector3)args["scale"]);
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		// Real iTween's PunchScale shakes around the present scale; this stub jumps to scale plus
		// amount and shrinks back linearly.
		Fix(Add(target, Kind.Scale, Hash("time", time)), target, target.transform.localScale + amount);
	}

	public static void Stab(GameObject target, AudioClip audioclip, float delay)
	{
		Stab(target, Hash("audioclip", audioclip, "delay", delay));
	}

	public static void Stab(GameObject target, Hashtable args)
	{
		Add(target, Kind.Stab, args);
	}

	static Tween Add(GameObject target, Kind kind, Hashtable args)
	{
		iTween host = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
		Tween t = new Tween();
		t.kind = kind;
		t.args = args;
		t.delay = Number(args, "delay", 0f);
		t.time = Number(args, "time", 1f);
		// Real iTween stops a tween of the same type started earlier on the object; here every
		// tween stays in the list, and each frame the last running one sets the transform.
		host.tweens.Add(t);
		return t;
	}

	static void Fix(Tween t, GameObject target, Vector3 start)
	{
		t.fixedEnds = true;
		t.to = target.transform.localScale;
		t.from = start;
		target.transform.localScale = start;
	}

	static float Number(Hashtable args, string key, float defaultValue)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : defaultValue;
	}

	void Update()
	{
		foreach (Tween t in tweens.ToArray())
		{
			t.elapsed += Time.deltaTime;
			if (t.elapsed < t.delay) continue;
			if (!t.running) Begin(t);
			float progress = t.time <= 0f ? 1f : Mathf.Clamp01((t.elapsed - t.delay) / t.time);
			Vector3 now = progress >= 1f ? t.to : Vector3.LerpUnclamped(t.from, t.to, progress);
			if (t.kind == Kind.Scale) transform.localScale = now;
			else if (t.kind == Kind.Move) transform.position = now;
			else if (t.kind == Kind.Value && t.args.Contains("onupdate")) gameObject.SendMessage((string)t.args["onupdate"], now.x);
			if (progress < 1f) continue;
			if (Equals(t.args["looptype"], LoopType.pingPong))
			{
				Vector3 end = t.to;
				t.to = t.from;
				t.from = end;
				t.elapsed = t.delay;
				continue;
			}
			tweens.Remove(t);
			if (t.args.Contains("oncomplete")) gameObject.SendMessage((string)t.args["oncomplete"]);
		}
	}

	void Begin(Tween t)
	{
		t.running = true;
		if (t.fixedEnds) return;
		if (t.kind == Kind.Value)
		{
			t.from = new Vector3(Number(t.args, "from", 0f), 0f, 0f);
			t.to = new Vector3(Number(t.args, "to", 0f), 0f, 0f);
		}
		else if (t.kind == Kind.Scale)
		{
			t.from = transform.localScale;
			t.to = t.args.Contains("scale") ? (Vector3)t.args["scale"] : t.from;
		}
		else if (t.kind == Kind.Move)
		{
			t.from = transform.position;
			t.to = t.args.Contains("position") ? (Vector3)t.args["position"] : t.from;
		}
		else
		{
			AudioSource source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
			source.pitch = Number(t.args, "pitch", 1f);
			source.PlayOneShot(t.args["audioclip"] as AudioClip);
		}
	}
}
