// Stand-in for the Unity engine (UnityEngine), written for this project; it is NOT the real library.
// Logging, time, attributes, rendering data, prefs, layers, 2D point picking, camera, input,
// resources, JSON and audio, with only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	// Both go to standard error, so the host's standard output stays its own.
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public Material sharedMaterial;

		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	// Kept in memory for the life of the process.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static bool HasKey(string key) => ints.ContainsKey(key);

		public static void Save() { }
		public static void DeleteAll() { ints.Clear(); }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int bits) { LayerMask m; m.value = bits; return m; }

		// The project's layer settings: 15 Grid, 16 Tutorial.
		public static int NameToLayer(string layerName) => layerName switch { "Default" => 0, "Grid" => 15, "Tutorial" => 16, _ => -1 };

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		internal abstract bool OverlapsPoint(Vector2 point);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		public Vector2 offset;

		// World bounds: the transform's position (plus offset) +/- size * lossyScale / 2, borders included.
		internal override bool OverlapsPoint(Vector2 point)
		{
			Vector3 s = transform.lossyScale;
			Vector3 p = transform.position;
			float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
			return Math.Abs(point.x - cx) <= Math.Abs(size.x * s.x) / 2f && Math.Abs(point.y - cy) <= Math.Abs(size.y * s.y) / 2f;
		}
	}

	public struct RaycastHit2D
	{
		Collider2D hitCollider;

		internal RaycastHit2D(Collider2D c) { hitCollider = c; }
		public Collider2D collider => hitCollider;
		public Transform transform => hitCollider is null ? null : hitCollider.transform;
		public static implicit operator bool(RaycastHit2D hit) => hit.hitCollider != null;
	}

	public static class Physics2D
	{
		// Only the point test is supported: a zero direction. A non-zero direction returns an empty
		// hit. The distance is not used.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			if (direction != Vector2.zero)
				return new RaycastHit2D(null);
			return new RaycastHit2D(PointTest(origin, layerMask));
		}

		// The first enabled collider containing the point, on an object active in the hierarchy whose
		// layer is in the mask. Objects are searched oldest-created first.
		internal static Collider2D PointTest(Vector2 point, int layerMask)
		{
			foreach (GameObject g in PlayerLoop.objects)
			{
				if (g.destroyed || (layerMask & (1 << g.layer)) == 0 || !g.activeInHierarchy)
					continue;
				foreach (Component c in g.components)
				{
					if (c is Collider2D col && col.enabled && col.OverlapsPoint(point))
						return col;
				}
			}
			return null;
		}
	}

	public class Camera : Behaviour
	{
		static Camera current;

		// The first enabled camera made; one ("Main Camera") is made when there is none.
		public static Camera main
		{
			get
			{
				if (!current || !current.enabled)
					current = PlayerLoop.objects.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled) ?? new GameObject("Main Camera").AddComponent<Camera>();
				return current;
			}
		}

		// Screen units are world units.
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		internal static void ResetMain() { current = null; }
	}

	// The host sets the pointer with SetMouse; Step turns the held state into per-step edges.
	public static class Input
	{
		static bool held, stepHeld, down, up;

		public static Vector3 mousePosition { get; private set; }

		public static void SetMouse(Vector3 position, bool held)
		{
			mousePosition = position;
			Input.held = held;
		}

		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && stepHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;

		internal static void BeginFrame()
		{
			down = held && !stepHeld;
			up = !held && stepHeld;
			stepHeld = held;
		}

		internal static void Reset()
		{
			held = stepHeld = down = up = false;
			mousePosition = Vector3.zero;
		}
	}

	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text) { content = text; }
		public string text => content;
	}

	public static class Resources
	{
		// Text assets only: Resources/<path>.json (or .txt) beside the program; null when missing.
		public static T Load<T>(string path) where T : Object
		{
			if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
				return null;
			foreach (string ext in new[] { ".json", ".txt" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
			}
			return null;
		}
	}

	// System.Text.Json with fields and case-sensitive names. Like the engine, FromJson leaves no
	// null strings, lists, arrays or [Serializable] class fields (missing ones come back empty).
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
		static readonly JsonSerializerOptions pretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public static T FromJson<T>(string json)
		{
			T result = JsonSerializer.Deserialize<T>(json, options);
			FillNulls(result, 0);
			return result;
		}

		public static string ToJson(object obj, bool prettyPrint = false) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);

		static void FillNulls(object o, int depth)
		{
			if (o == null || depth > 10)
				return;
			if (o is IList list)
			{
				foreach (object e in list)
					FillNulls(e, depth + 1);
				return;
			}
			if (!Copier.IsUserSerializable(o.GetType()) && depth > 0)
				return;
			for (Type t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Copier.IsSerialized(f))
						continue;
					object v = f.GetValue(o);
					Type ft = f.FieldType;
					if (v == null)
					{
						if (ft == typeof(string))
							v = "";
						else if (ft.IsArray && ft.GetArrayRank() == 1)
							v = Array.CreateInstance(ft.GetElementType(), 0);
						else if (Copier.IsList(ft) || Copier.IsUserSerializable(ft))
							v = Copier.New(ft);
						if (v != null)
							f.SetValue(o, v);
					}
					if (v is IList || (v != null && Copier.IsUserSerializable(v.GetType())))
						FillNulls(v, depth + 1);
				}
			}
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		// Every clip played, oldest first (not copied by Instantiate).
		[NonSerialized]
		public List<AudioClip> played = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip) { played.Add(clip); }
	}
}
