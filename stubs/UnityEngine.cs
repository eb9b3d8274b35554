// Plain stand-in for the Unity 4 engine: only the members the scripts call, and Engine, the frame
// step that the example drives in the engine's place. The camera looks straight down, one screen
// point one world unit (screen x is world x, screen y is world z).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Distance(Vector3 a, Vector3 b) { Vector3 d = a - b; return (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			float d = Distance(current, target);
			return d <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / d);
		}
	}

	/// <summary>A rotation kept as the direction it looks along.</summary>
	public struct Quaternion
	{
		public Vector3 forward;
		public static Quaternion LookRotation(Vector3 forward) => new Quaternion { forward = forward };
		/// <summary>
		/// Unity's Slerp turns along the sphere and clamps t, but this one blends the two look
		/// directions in a straight line and snaps to b only at t 1 or more.
		/// </summary>
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => t >= 1 ? b : LookRotation(a.forward + (b.forward - a.forward) * t);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color green => new Color(0, 1, 0);
	}

	public static class Mathf
	{
		public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
		public static int Max(int a, int b) => System.Math.Max(a, b);
	}

	public static class Random
	{
		private static System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time
	{
		public static float time;
		/// <summary>
		/// Fixed at 0.02 s a frame; in Unity deltaTime is measured each frame.
		/// </summary>
		public static float deltaTime = 0.02f;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool buttonDown;
		public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
	}

	public struct Ray { public Vector3 origin; }
	public struct RaycastHit { public Collider collider; }
	public struct LayerMask
	{
		public int value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public class Camera
	{
		public static Camera main = new Camera();
		/// <summary>
		/// Fixed top-down mapping whatever the camera; Unity builds the ray from the camera's
		/// position and projection.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = new Vector3(position.x, 1000, position.y) };
	}

	public static class Physics
	{
		/// <summary>Hits the nearest enabled SphereCollider on a layer of the mask whose centre is within its radius of the point.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, LayerMask mask)
		{
			// Unity casts along the ray's direction, up to distance, against every collider type;
			// this one ignores distance and tests only SphereColliders by flat x-z distance.
			hit = new RaycastHit { collider = Engine.Spheres().Where(s => (mask.value >> s.gameObject.layer & 1) == 1 && Flat(s, ray) <= s.radius).OrderBy(s => Flat(s, ray)).FirstOrDefault() };
			return hit.collider != null;
		}

		private static float Flat(SphereCollider s, Ray ray) => Vector3.Distance(new Vector3(s.transform.position.x, 0, s.transform.position.z), new Vector3(ray.origin.x, 0, ray.origin.z));
	}

	public class Object
	{
		public string name;
		internal bool dying, gone;

		/// <summary>False once destroyed, which happens at the end of the frame Destroy was called in.</summary>
		public static implicit operator bool(Object o) => o != null && !o.gone;

		/// <summary>
		/// Copies the whole hierarchy with its components; fields that referred inside the original
		/// refer to the copy's own parts. The copy is returned active.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			foreach (GameObject g in Engine.Tree((GameObject)original).ToList())
			{
				GameObject copy = (GameObject)g.MemberwiseClone();
				map[g] = copy;
				copy.components = g.components.Select(c => (Component)(map[c] = (Object)c.MemberwiseClone())).ToList();
				Engine.objects.Add(copy);
			}
			foreach (Object o in map.Values)
			{
				for (System.Type t = o.GetType(); t != null; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						object value = f.GetValue(o);
						if (value is Object x && map.ContainsKey(x))
						{
							f.SetValue(o, map[x]);
						}
						else if (value is Object[] array)
						{
							Object[] copy = (Object[])array.Clone();
							for (int i = 0; i < copy.Length; i++)
							{
								if (copy[i] != null && map.ContainsKey(copy[i])) copy[i] = map[copy[i]];
							}
							f.SetValue(o, copy);
						}
					}
				}
			}
			GameObject root = (GameObject)map[original];
			root.transform.parent = null;
			root.transform.position = position;
			root.transform.rotation = rotation;
			// Unity gives the copy the original's active state; here the copy's root is set
			// active, so inactive prefabs come out live.
			root.active = true;
			return root;
		}

		public static void Destroy(Object obj)
		{
			foreach (GameObject g in Engine.Tree((GameObject)obj)) g.dying = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool awake, started;

		/// <summary>Calls the named method, private ones too, with the argument where it takes one.</summary>
		internal void Call(string method, object argument = null)
		{
			for (System.Type t = GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m != null)
				{
					m.Invoke(this, m.GetParameters().Length == 1 ? new[] { argument } : null);
					return;
				}
			}
		}
	}

	public class Transform : Component
	{
		public Transform parent;
		private Vector3 localPosition;
		public Quaternion rotation;
		public Vector3 localScale;
		public Vector3 localEulerAngles;

		public Vector3 position
		{
			// Adds only the parent's position; Unity also applies the parent's rotation and scale.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public IEnumerator<Transform> GetEnumerator() => Engine.objects.Where(o => o.transform.parent == this).Select(o => o.transform).ToList().GetEnumerator();
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public bool active = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		internal bool Live => active && !dying && (transform.parent == null || transform.parent.gameObject.Live);

		public void SetActive(bool value) { active = value; }
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public void SendMessage(string methodName, object value)
		{
			// A method that no behaviour has is skipped silently; Unity's default SendMessage logs
			// an error when no receiver is found.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class SphereCollider : Collider
	{
		public float radius;
	}

	public class Material : Object
	{
	}

	/// <summary>Kept in one text file, a line a key; Load points them at the file and reads it.</summary>
	public static class PlayerPrefs
	{
		private static string path;
		private static Dictionary<string, int> keys;

		public static void Load(string file)
		{
			path = file;
			keys = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
		}

		public static bool HasKey(string key) => keys.ContainsKey(key);
		public static int GetInt(string key, int defaultValue) => keys.TryGetValue(key, out int value) ? value : defaultValue;
		public static void SetInt(string key, int value) { keys[key] = value; }
		public static void DeleteAll() { keys.Clear(); }
		public static void Save() { File.WriteAllLines(path, keys.Select(k => k.Key + "=" + k.Value)); }
	}

	/// <summary>
	/// The engine's part: the scene's objects and one frame of 0.02 s. Awake on every new
	/// behaviour, then Start, then Update, on active objects; then the trigger messages between
	/// SphereColliders that overlap; then the destroyed objects go.
	/// </summary>
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void Clear()
		{
			objects.Clear();
			touching.Clear();
			Time.time = 0;
		}

		internal static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (Transform child in g.transform)
			{
				foreach (GameObject d in Tree(child.gameObject)) yield return d;
			}
		}

		internal static List<SphereCollider> Spheres() => objects.Where(o => o.Live).Select(o => o.GetComponent<SphereCollider>()).Where(s => s && s.enabled).ToList();

		public static void Step()
		{
			List<MonoBehaviour> all = objects.Where(o => o.Live).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in all.Where(b => !b.awake)) { b.awake = true; b.Call("Awake"); }
			foreach (MonoBehaviour b in all.Where(b => !b.started)) { b.started = true; b.Call("Start"); }
			foreach (MonoBehaviour b in all.Where(b => b.gameObject.Live)) b.Call("Update");

			List<SphereCollider> spheres = Spheres();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (SphereCollider a in spheres)
			{
				foreach (SphereCollider b in spheres)
				{
					// Unity sends trigger messages only where a collider is a trigger and a
					// Rigidbody is involved; here any two overlapping spheres get them.
					if (a != b && Vector3.Distance(a.transform.position, b.transform.position) <= a.radius + b.radius)
					{
						now.Add((a, b));
						a.gameObject.SendMessage(touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", b);
					}
				}
			}
			foreach ((Collider a, Collider b) in touching.Except(now)) a.gameObject.SendMessage("OnTriggerExit", b);
			touching = now;

			foreach (GameObject g in objects.Where(o => o.dying).ToList())
			{
				g.gone = true;
				objects.Remove(g);
			}
			Time.time += Time.deltaTime;
			Input.buttonDown = false;
		}
	}
}
