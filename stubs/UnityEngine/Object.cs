// Stand-in for the Unity engine (UnityEngine), written for this project; it is NOT the real library.
// Objects, GameObjects, components, transforms and Instantiate's deep copy, with only the members
// the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in the engine.
		internal static bool IsNull(Object o) => o is null || o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		/// <summary>
		/// Uses the type name without its namespace, whereas the engine prints the full name, as in
		/// Cube (UnityEngine.GameObject).
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";

		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.destroyed = false;
			return o;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Copier.Copy(original, false, Vector3.zero);
		/// <summary>
		/// The rotation argument is ignored: Copy gives the copy the original's world Euler angles,
		/// whereas the engine applies the passed rotation.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copier.Copy(original, true, position);
		public static Object Instantiate(Object original) => Copier.Copy(original, false, Vector3.zero);
		public static void Destroy(Object obj, float t = 0f) { PlayerLoop.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;
		readonly Transform ownTransform;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			PlayerLoop.objects.Add(this);
		}

		public Transform transform => ownTransform;
		public bool activeSelf => active;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t is not null; t = t.parentT)
				{
					if (!t.owner.active)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			if (value && PlayerLoop.playing)
				PlayerLoop.AwakeTree(this);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if (PlayerLoop.playing)
				PlayerLoop.RunAwake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found)
					return found;
			}
			return default(T);
		}

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		// Self first, then each parent up to the root.
		public T GetComponentInParent<T>()
		{
			// Inactive objects are searched too, while the engine's GetComponentInParent skips
			// inactive objects by default.
			T found = GetComponent<T>();
			if (found == null && ownTransform.parentT is not null)
				found = ownTransform.parentT.owner.GetComponentInParent<T>();
			return found;
		}

		// Self first, then children depth-first; only objects active in the hierarchy are searched.
		public T GetComponentInChildren<T>()
		{
			T found = activeInHierarchy ? GetComponent<T>() : default(T);
			for (int i = 0; found == null && activeInHierarchy && i < ownTransform.children.Count; i++)
				found = ownTransform.children[i].owner.GetComponentInChildren<T>();
			return found;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner is null ? null : owner.transform;

		public override string name
		{
			get { return owner is null ? base.name : owner.name; }
			set { if (owner is null) base.name = value; else owner.name = value; }
		}

		public T GetComponent<T>() => owner.GetComponent<T>();
		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field: setting it runs no OnEnable or OnDisable, unlike the engine's enabled
		/// property, which calls them on MonoBehaviours.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this); }
	}

	// Rotation is stored as Euler angles only; it never moves points.
	public sealed class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get; set; }

		public Transform parent { get => parentT; set => SetParent(value, true); }

		public int childCount => children.Count;

		// Throws ArgumentOutOfRangeException when out of range, as the engine throws.
		public Transform GetChild(int index) => children[index];

		public Vector3 position
		{
			get { return parentT is null ? localPosition : parentT.position + Mul(parentT.lossyScale, localPosition); }
			set { localPosition = parentT is null ? value : Div(value - parentT.position, parentT.lossyScale, localPosition); }
		}

		public Vector3 lossyScale => parentT is null ? localScale : Mul(parentT.lossyScale, localScale);

		public Vector3 eulerAngles
		{
			// World angles are the parent's and local Euler angles added per axis. The engine
			// composes rotations instead, which gives the same result only when they turn about
			// one axis.
			get { return parentT is null ? localEulerAngles : parentT.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parentT is null ? value : value - parentT.eulerAngles; }
		}

		// With worldPositionStays the world position, world scale and world angles are kept.
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			for (Transform a = p; a is not null; a = a.parentT)
			{
				if (ReferenceEquals(a, this))
				{
					Debug.LogError("SetParent: a transform cannot be parented under itself.");
					return;
				}
			}
			Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
			if (parentT is not null)
				parentT.children.Remove(this);
			parentT = p;
			if (p is not null)
				p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				localScale = p is null ? scale : Div(scale, p.lossyScale, localScale);
				eulerAngles = euler;
			}
			if (PlayerLoop.playing)
				PlayerLoop.AwakeTree(owner);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		// Component-wise a / b; where b is 0 the fallback component is kept.
		static Vector3 Div(Vector3 a, Vector3 b, Vector3 fallback) => new Vector3(b.x != 0 ? a.x / b.x : fallback.x, b.y != 0 ? a.y / b.y : fallback.y, b.z != 0 ? a.z / b.z : fallback.z);
	}

	// Instantiate: copies a GameObject tree and the serialized fields of its components, re-pointing
	// references into the copied tree at the copies.
	static class Copier
	{
		const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Copy(Object original, bool place, Vector3 position)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject;
			if (root is null && original is Component comp)
				root = comp.gameObject;
			if (root is null)
				return original.ShallowCopy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(root, null, map);
			copy.transform.localPosition = place ? position : root.transform.position;
			copy.transform.localEulerAngles = root.transform.eulerAngles;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, c.GetType(), map, 0);
					if (c is Behaviour b)
						((Behaviour)pair.Value).enabled = b.enabled;
				}
			}
			if (PlayerLoop.playing)
				PlayerLoop.AwakeTree(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			// The copy keeps the original's name, whereas the engine appends (Clone) to the name
			// of the root it instantiates.
			GameObject g = new GameObject(src.name);
			g.layer = src.layer;
			g.active = src.active;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localScale = src.transform.localScale;
			g.transform.localEulerAngles = src.transform.localEulerAngles;
			if (parent is not null)
			{
				g.transform.parentT = parent;
				parent.children.Add(g.transform);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				CopyTree(child.owner, g.transform, map);
			return g;
		}

		static bool IsStandInBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

		// Public fields not marked [NonSerialized], and non-public ones marked [SerializeField].
		internal static bool IsSerialized(FieldInfo f) => !f.IsInitOnly && !f.IsLiteral
			&& (f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), false));

		// Plain classes marked [System.Serializable] outside the framework (not delegates, not Objects).
		internal static bool IsUserSerializable(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

		internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		internal static object New(Type t) => t.GetConstructor(FieldFlags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && !IsStandInBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(FieldFlags))
				{
					if (IsSerialized(f) && TryMap(f.GetValue(src), map, depth, out object v))
						f.SetValue(dst, v);
				}
			}
		}

		// False: a type that is not copied (the field keeps the new instance's initializer value).
		static bool TryMap(object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			// A null string, list, array or [Serializable] class field is copied as null, whereas
			// the engine's serializer gives the copy an empty value instead.
			if (v == null || v is string || v.GetType().IsValueType)
				return true;
			if (v is Object o)
			{
				if (map.TryGetValue(o, out Object mapped))
					result = mapped;
				return true;
			}
			Type t = v.GetType();
			if (depth > 10)
				return false;
			if (v is Array a && t.GetArrayRank() == 1)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					na.SetValue(MapElement(a.GetValue(i), map, depth), i);
				result = na;
				return true;
			}
			if (IsList(t))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					nl.Add(MapElement(e, map, depth));
				result = nl;
				return true;
			}
			if (IsUserSerializable(t))
			{
				object n = New(t);
				CopyFields(v, n, t, map, depth + 1);
				result = n;
				return true;
			}
			return false;
		}

		static object MapElement(object e, Dictionary<Object, Object> map, int depth) => TryMap(e, map, depth + 1, out object r) ? r : e;
	}
}
