// Stand-in for the Unity engine (UnityEngine), written for this project; it is NOT the real library.
// PlayerLoop is not engine API: it is the host's handle on the frame loop (scene list, Awake/Start/
// Update, mouse events, coroutines, LeanTween and delayed destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float resumeAt;
		internal Coroutine waitFor;
		internal bool done;
		internal int frame;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class PlayerLoop
	{
		// Tolerance for float clocks (WaitForSeconds and delayed destroys).
		internal const float Eps = 1e-5f;

		// True once Step has run: from then on Awake is called as soon as a component appears.
		public static bool playing;
		// Live GameObjects, oldest first.
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool inStep;
		static int frame;
		static GameObject pressed;

		public static void Step(float deltaTime)
		{
			playing = true;
			inStep = true;
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.BeginFrame();
			try
			{
				foreach (MonoBehaviour m in Behaviours())
					RunAwake(m);
				foreach (MonoBehaviour m in Behaviours())
				{
					if (m.awoken && !m.started && m.enabled && Live(m))
					{
						m.started = true;
						if (Call(m, "Start") is IEnumerator routine)
							StartCoroutine(m, routine);
					}
				}
				foreach (MonoBehaviour m in Behaviours())
				{
					if (m.started && m.enabled && Live(m))
						Call(m, "Update");
				}
				MouseEvents();
				// Tweens run in the update phase, before the coroutines resume.
				LeanTween.Update(deltaTime);
				foreach (Coroutine co in coroutines.ToArray())
				{
					if (co.done || co.frame >= frame)
						continue;
					if (!Live(co.owner))
						co.done = true;
					else if (co.waitFor != null ? co.waitFor.done : Time.time + Eps >= co.resumeAt)
						Advance(co);
				}
				coroutines.RemoveAll(co => co.done);
				foreach (KeyValuePair<Object, float> d in destroys.ToArray())
				{
					if (d.Value <= Time.time + Eps)
					{
						destroys.Remove(d);
						DestroyNow(d.Key);
					}
				}
			}
			finally
			{
				inStep = false;
			}
		}

		// Empties the scene and every clock, queue and input state (PlayerPrefs is kept).
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				Kill(g);
			objects.Clear();
			coroutines.Clear();
			destroys.Clear();
			LeanTween.Reset();
			Time.time = 0f;
			Time.deltaTime = 0f;
			Input.Reset();
			Camera.ResetMain();
			pressed = null;
			playing = false;
			inStep = false;
			frame = 0;
		}

		// A snapshot: objects made while it is walked wait for the next step.
		static List<MonoBehaviour> Behaviours() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		static bool Live(MonoBehaviour m) => !m.destroyed && m.owner.activeInHierarchy;

		// Finds a parameterless instance method by name, any visibility, on the type or a base.
		static object Call(MonoBehaviour m, string name)
		{
			Type type = m.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo mi))
			{
				for (Type t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(type, name)] = mi;
			}
			return mi == null ? null : mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static void RunAwake(Component c)
		{
			if (c is MonoBehaviour m && !m.awoken && Live(m))
			{
				m.awoken = true;
				Call(m, "Awake");
			}
		}

		internal static void AwakeTree(GameObject g)
		{
			if (Object.IsNull(g) || !g.activeInHierarchy)
				return;
			foreach (Component c in g.components.ToArray())
				RunAwake(c);
			foreach (Transform child in g.transform.children.ToArray())
				AwakeTree(child.gameObject);
		}

		static void MouseEvents()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Collider2D hit = Physics2D.PointTest(Input.mousePosition, ~0);
				pressed = hit is null ? null : hit.gameObject;
				Send(pressed, "OnMouseDown");
			}
			if (Input.GetMouseButtonUp(0))
			{
				GameObject g = pressed;
				pressed = null;
				Send(g, "OnMouseUp");
			}
		}

		static void Send(GameObject g, string message)
		{
			if (Object.IsNull(g))
				return;
			foreach (Component c in g.components.ToArray())
			{
				if (c is MonoBehaviour m && m.enabled && !m.destroyed)
					Call(m, message);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine)
		{
			if (routine == null)
				throw new ArgumentNullException(nameof(routine));
			if (!Live(m))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = m;
			co.frame = frame;
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour m)
		{
			foreach (Coroutine co in coroutines)
			{
				if (ReferenceEquals(co.owner, m))
					co.done = true;
			}
		}

		// Runs the coroutine to its next yield: null = next frame, WaitForSeconds = a later time,
		// a Coroutine = when that one ends, an IEnumerator = run it first.
		static void Advance(Coroutine co)
		{
			co.frame = frame;
			try
			{
				while (co.stack.Count > 0)
				{
					IEnumerator e = co.stack.Peek();
					if (!e.MoveNext())
					{
						co.stack.Pop();
						continue;
					}
					object y = e.Current;
					if (y is IEnumerator nested)
					{
						co.stack.Push(nested);
						continue;
					}
					co.waitFor = y as Coroutine;
					co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
					return;
				}
				co.done = true;
			}
			catch
			{
				co.done = true;
				throw;
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (Object.IsNull(obj))
				return;
			if (t <= 0f && !inStep)
				DestroyNow(obj);
			else
				destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(t, 0f)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			if (obj is GameObject g)
			{
				Transform t = g.transform;
				if (t.parentT is not null)
				{
					t.parentT.children.Remove(t);
					t.parentT = null;
				}
				Kill(g);
				objects.RemoveAll(o => o.destroyed);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c.owner is not null)
					c.owner.components.Remove(c);
				c.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			foreach (Transform child in g.transform.children)
				Kill(child.owner);
			foreach (Component c in g.components)
				c.destroyed = true;
			g.destroyed = true;
		}
	}
}
