// Stand-in for the LeanTween tweening library, written for this project; it is NOT the real library.
// Tweens are advanced by UnityEngine.PlayerLoop.Step through LeanTween.Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType
{
	notUsed,
	linear,
	easeOutSine,
}

public class LTDescr
{
	internal enum Kind { Move, Scale, Alpha, Call }

	static int lastId;

	public readonly int id = ++lastId;
	internal GameObject target;
	internal bool hasTarget;
	internal Kind kind;
	internal Vector3 from, to;
	internal float time, passed;
	internal Action onComplete;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal bool pingPong, reverse, started, dead, world;
	internal int repeat, legs;
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }

	// There and back; forever unless setRepeat(n) gives n round trips.
	public LTDescr setLoopPingPong() { pingPong = true; return this; }

	// n plays (n round trips with ping-pong); a negative n loops forever.
	public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }

	public LTDescr setLoopOnce()
	{
		pingPong = false;
		repeat = 1;
		return this;
	}

	// Number of one-way legs to play; 0 = forever.
	internal int TotalLegs => repeat < 0 ? 0 : pingPong ? repeat * 2 : Math.Max(repeat, 1);

	internal Vector3 Read()
	{
		switch (kind)
		{
			case Kind.Move: return world ? target.transform.position : target.transform.localPosition;
			case Kind.Scale: return target.transform.localScale;
			case Kind.Alpha:
				SpriteRenderer sr = target.GetComponent<SpriteRenderer>();
				return new Vector3(sr == null ? 0f : sr.color.a, 0f, 0f);
			default: return Vector3.zero;
		}
	}

	// ratio in 0..1 along the current leg.
	internal void Apply(float ratio)
	{
		if (kind == Kind.Call)
			return;
		float e = ease == LeanTweenType.easeOutSine ? Mathf.Sin(ratio * Mathf.PI / 2f) : ratio;
		Vector3 a = reverse ? to : from, b = reverse ? from : to;
		Vector3 v = a + (b - a) * e;
		if (ratio >= 1f)
			v = b;
		if (kind == Kind.Move && world)
			target.transform.position = v;
		else if (kind == Kind.Move)
			target.transform.localPosition = v;
		else if (kind == Kind.Scale)
			target.transform.localScale = v;
		else
		{
			SpriteRenderer sr = target.GetComponent<SpriteRenderer>();
			if (sr != null)
				sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, v.x);
		}
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	// Live tweens (delayed calls included).
	public static int tweensRunning => tweens.Count(t => !t.dead && (!t.hasTarget || t.target));

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) => Add(gameObject, true, LTDescr.Kind.Move, to, time);
	public static LTDescr move(GameObject gameObject, Vector3 to, float time) { LTDescr t = moveLocal(gameObject, to, time); t.world = true; return t; }
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(gameObject, true, LTDescr.Kind.Scale, to, time);

	// The alpha of the object's SpriteRenderer colour.
	public static LTDescr alpha(GameObject gameObject, float to, float time) => Add(gameObject, true, LTDescr.Kind.Alpha, new Vector3(to, 0f, 0f), time);
	public static LTDescr delayedCall(float delayTime, Action callback) => Add(null, false, LTDescr.Kind.Call, Vector3.zero, delayTime).setOnComplete(callback);
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) => Add(gameObject, true, LTDescr.Kind.Call, Vector3.zero, delayTime).setOnComplete(callback);

	static LTDescr Add(GameObject target, bool hasTarget, LTDescr.Kind kind, Vector3 to, float time)
	{
		LTDescr t = new LTDescr { target = target, hasTarget = hasTarget, kind = kind, to = to, time = time };
		tweens.Add(t);
		return t;
	}

	// Every tween on the object, delayed calls included; no onComplete.
	public static void cancel(GameObject gameObject) { Kill(t => gameObject is not null && ReferenceEquals(t.target, gameObject)); }

	// The tween with that id (ids are unique); no onComplete.
	public static void cancel(GameObject gameObject, int id) { Kill(t => t.id == id); }

	static void Kill(Predicate<LTDescr> match)
	{
		foreach (LTDescr t in tweens)
			t.dead |= match(t);
		tweens.RemoveAll(t => t.dead);
	}

	// Called by PlayerLoop.Step. The start value is read on a tween's first update; tweens created
	// during this call (in an onComplete) are first updated by the next call.
	public static void Update(float dt)
	{
		foreach (LTDescr t in tweens.ToArray())
		{
			if (t.dead)
				continue;
			if (t.hasTarget && !t.target)
			{
				t.dead = true;
				continue;
			}
			if (!t.started)
			{
				t.started = true;
				t.from = t.Read();
			}
			t.passed += dt;
			bool finished = t.time <= 0f;
			while (!finished && t.passed + PlayerLoop.Eps >= t.time)
			{
				t.legs++;
				if (t.TotalLegs > 0 && t.legs >= t.TotalLegs)
					finished = true;
				else
				{
					t.passed = Math.Max(0f, t.passed - t.time);
					if (t.pingPong)
						t.reverse = !t.reverse;
				}
			}
			if (finished)
			{
				t.Apply(1f);
				t.dead = true;
				if (t.onComplete != null)
					t.onComplete();
			}
			else
				t.Apply(t.passed / t.time);
		}
		tweens.RemoveAll(t => t.dead);
	}

	public static void Reset() { tweens.Clear(); }
}
