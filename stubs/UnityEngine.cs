// Stand-in for the Unity engine (not rebuilt): the members the scripts call, and Host, the engine's part (frames, clicks).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }
		public static implicit operator bool(Object o) => o != null && !o.destroyed;
		public static void Destroy(Object obj, float seconds = 0f) => Host.destroys.Add((obj, Time.time + seconds));
		public static GameObject Instantiate(GameObject original, Transform parent) => Host.Copy(original, parent);
		/// <summary>
		/// The rotation argument is ignored here, while Unity applies it to the copy's transform.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
		{
			var copy = Host.Copy(original, parent);
			copy.transform.position = position;
			return copy;
		}
		public static T[] FindObjectsOfType<T>() => Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		internal Object Copy() => (Object)MemberwiseClone();
		public override string ToString() => name;
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => this && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Host.objects.Add(this);
		}

		public void SetActive(bool value)
		{
			var was = activeInHierarchy;
			activeSelf = value;
			if (was != activeInHierarchy)
				Host.Activate(this, !was);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			foreach (RequireComponent r in typeof(T).GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(r.type.IsInstanceOfType))
					Add((Component)Activator.CreateInstance(r.type));
			return (T)Add(new T());
		}

		Component Add(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy && c is Behaviour b)
				b.Activate(true);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => (includeInactive || activeInHierarchy ? components.OfType<T>() : new T[0]).Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
		/// <summary>
		/// Matches the name only, among active objects, while Unity's GameObject.Find also accepts
		/// a slash-separated path.
		/// </summary>
		public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

		internal void Send(string message)
		{
			for (var t = GetType(); t != typeof(Component); t = t.BaseType)
			{
				var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					m.Invoke(this, null);
					return;
				}
			}
		}
	}

	public class Behaviour : Component
	{
		bool on = true;
		internal bool awoken, started;

		public bool enabled
		{
			get => on;
			set
			{
				var changed = on != value;
				on = value;
				if (changed && gameObject.activeInHierarchy)
					Send(value ? "OnEnable" : "OnDisable");
			}
		}

		internal void Activate(bool active)
		{
			if (active && !awoken)
			{
				awoken = true;
				Send("Awake");
			}
			if (on)
				Send(active ? "OnEnable" : "OnDisable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public object StartCoroutine(IEnumerator routine) => Host.StartCoroutine(routine, this);
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();
		Transform mParent;
		public Vector3 localPosition, localScale;
		public Transform parent { get => mParent; set => SetParent(value); }
		public int childCount => children.Count;
		/// <summary>
		/// Only adds offsets, ignoring the parents' rotation and scale that Unity's position
		/// includes.
		/// </summary>
		public Vector3 position { get => parent ? parent.position + localPosition : localPosition; set => localPosition = parent ? value - parent.position : value; }

		public void SetParent(Transform p)
		{
			var was = gameObject.activeInHierarchy;
			mParent?.children.Remove(this);
			mParent = p;
			p?.children.Add(this);
			if (was != gameObject.activeInHierarchy)
				Host.Activate(gameObject, !was);
		}

		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Looks only at direct children by exact name, while Unity's Transform.Find also follows a
		/// slash-separated path to deeper children.
		/// </summary>
		public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
		/// <summary>
		/// Throws on a root transform, whose parent is null, while Unity gives its index among the
		/// scene's roots.
		/// </summary>
		public int GetSiblingIndex() => parent.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			parent.children.Remove(this);
			parent.children.Insert(index, this);
		}
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform { }
	public class Sprite : Object { }
	public class Renderer : Component { public string sortingLayerName; }
	public class SpriteRenderer : Renderer { public Sprite sprite; }
	public class Collider2D : Behaviour { }

	public class Animator : Behaviour
	{
		string state = "Idle";
		int setIn;
		/// <summary>
		/// SetTrigger switches the state at once and it falls back to Idle at a later frame's Step,
		/// while in Unity a trigger is a parameter that transitions consume and the clips decide
		/// how long a state lasts.
		/// </summary>
		public void SetTrigger(string name)
		{
			state = name;
			setIn = Host.frame;
		}
		internal void Step()
		{
			if (setIn < Host.frame)
				state = "Idle";
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state };
	}

	// Each state is tagged with its own name; the resting state is "Idle".
	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) => state == name;
		public bool IsTag(string tag) => state == tag;
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3();
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString() => $"({x}, {y}, {z})";
	}

	/// <summary>
	/// Gives all zeros, while Unity's identity is (0, 0, 0, 1).
	/// </summary>
	public struct Quaternion { public static Quaternion identity => new Quaternion(); }

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame { }

	public enum SystemLanguage { English, French, German, Russian, Spanish }
	public enum KeyCode { LeftShift, RightShift }
	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class RequireComponent : Attribute
	{
		internal Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}
	/// <summary>
	/// A writable folder under the working directory, while Unity's persistentDataPath is a
	/// read-only property with a per-platform location.
	/// </summary>
	public static class Application { public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent"); }
	public static class Input { public static bool GetKey(KeyCode key) => Host.Keys.Contains(key); }

	// The engine's part, done by the host program: the scene's objects, frames, clicks and held keys.
	public static class Host
	{
		class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public float wake;
			public int yieldedAt;
			public bool endOfFrame;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
		static List<Routine> routines = new List<Routine>();
		internal static int frame;
		static int phase;
		public static HashSet<KeyCode> Keys = new HashSet<KeyCode>();

		public static void Reset()
		{
			objects.Clear();
			destroys.Clear();
			routines.Clear();
			Keys.Clear();
			Time.time = frame = phase = 0;
			MEC.Timing.paused = false;
		}

		// One frame: Start, Update, coroutines, Animators, end-of-frame coroutines, then due Destroys.
		public static void Frame(float deltaTime = 0.1f)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			phase = ++frame * 2;
			var behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();
			foreach (var b in behaviours.Where(b => !b.started))
			{
				b.started = true;
				b.Send("Start");
			}
			foreach (var b in behaviours)
				b.Send("Update");
			Resume(false);
			foreach (var a in Object.FindObjectsOfType<Animator>().Where(a => a.enabled))
				a.Step();
			phase++;
			Resume(true);
			foreach (var d in destroys.Where(d => d.time <= Time.time).ToList())
			{
				destroys.Remove(d);
				Kill(d.obj);
			}
		}

		public static void Wait(float seconds)
		{
			for (var end = Time.time + seconds - 0.001f; Time.time < end;)
				Frame();
		}

		public static void Click(GameObject target)
		{
			if (target.activeInHierarchy && target.GetComponent<Collider2D>() is Collider2D c && c.enabled)
				foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
					b.Send("OnMouseUpAsButton");
		}

		internal static object StartCoroutine(IEnumerator routine, MonoBehaviour owner)
		{
			var r = new Routine { owner = owner };
			r.stack.Push(routine);
			if (Advance(r))
				routines.Add(r);
			return r;
		}

		static void Resume(bool endOfFrame)
		{
			foreach (var r in routines.ToList())
			{
				if (r.owner != null && !r.owner.gameObject.activeInHierarchy)
					routines.Remove(r);
				else if (r.endOfFrame == endOfFrame && r.yieldedAt < phase && Time.time >= r.wake && !Advance(r))
					routines.Remove(r);
			}
		}

		static bool Advance(Routine r)
		{
			while (r.stack.Count > 0)
			{
				var e = r.stack.Peek();
				if (!e.MoveNext())
				{
					r.stack.Pop();
					continue;
				}
				if (e.Current is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				r.yieldedAt = phase;
				r.endOfFrame = e.Current is WaitForEndOfFrame;
				r.wake = e.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
				return true;
			}
			return false;
		}

		internal static void Activate(GameObject g, bool active)
		{
			foreach (var b in g.components.OfType<Behaviour>().ToList())
				b.Activate(active);
			foreach (var c in g.transform.children.ToList())
				if (c.gameObject.activeSelf)
					Activate(c.gameObject, active);
		}

		static void Kill(Object obj)
		{
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy)
					Activate(g, false);
				foreach (var t in g.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				g.transform.SetParent(null);
			}
			else if (obj is Component c)
				c.gameObject.components.Remove(c);
			obj.destroyed = true;
		}

		// Copies the hierarchy with its components; fields that point into the original point into the copy.
		internal static GameObject Copy(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			var copy = Clone(original, map);
			foreach (var c in map.Values.OfType<Component>())
				for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object v && map.TryGetValue(v, out var m))
							f.SetValue(c, m);
			copy.name += "(Clone)";
			copy.transform.SetParent(parent);
			copy.SetActive(original.activeSelf);
			return copy;
		}

		static GameObject Clone(GameObject o, Dictionary<Object, Object> map)
		{
			var g = new GameObject(o.name) { activeSelf = false };
			g.transform.localPosition = o.transform.localPosition;
			g.transform.localScale = o.transform.localScale;
			map[o] = g;
			map[o.transform] = g.transform;
			foreach (var c in o.components.Skip(1))
			{
				var copy = (Component)c.Copy();
				if (copy is Behaviour b)
					b.awoken = b.started = false;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in o.transform.children)
			{
				var c = Clone(child.gameObject, map);
				c.transform.SetParent(g.transform);
				c.activeSelf = child.gameObject.activeSelf;
			}
			return g;
		}
	}
}
