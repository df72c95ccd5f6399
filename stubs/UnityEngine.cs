// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): not the
// engine, only the members the game's scripts call, run headless on virtual time. The host builds each scene in code,
// then calls Engine.Frame(dt) once a frame. Nothing is drawn and no sound is played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum KeyCode { Escape }

	/// <summary>
	/// The host's side: scenes registered by index, one frame per call.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
		internal static bool building;
		internal static int frame;
		static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static int? pendingScene;

		public static IEnumerable<GameObject> Roots => objects.Where(x => x.transform.parent == null && !x.isPrefab && x);

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		internal static void RequestScene(int index) { pendingScene = index; }

		/// <summary>
		/// Destroys the current scene, builds the one registered under index, then wakes its objects.
		/// </summary>
		public static void LoadScene(int index)
		{
			foreach (GameObject go in objects.ToList())
				go.Kill();
			objects.Clear(); behaviours.Clear(); routines.Clear(); destroys.Clear();
			building = true;
			try { scenes[index](); }
			finally { building = false; }
			foreach (MonoBehaviour b in behaviours.ToList())
				b.Wake();
		}

		/// <summary>
		/// One frame of dt seconds: Start, FixedUpdate, Update, coroutines, then destroys and a pending scene load.
		/// </summary>
		public static void Frame(float dt)
		{
			frame++;
			Time.deltaTime = dt;
			Time.now += dt;
			foreach (MonoBehaviour b in behaviours.ToList())
				if (b.Alive && !b.started)
				{
					b.started = true;
					b.Send("Start");
				}
			// FixedUpdate runs exactly once per frame with the frame's deltaTime here, whereas
			// Unity runs it on its own fixed step, zero or more times a frame.
			foreach (string message in new[] { "FixedUpdate", "Update" })
				foreach (MonoBehaviour b in behaviours.ToList())
					if (b.Alive && b.started)
						b.Send(message);
			foreach (Routine r in routines.ToList())
				if (!r.owner.Alive)
					routines.Remove(r);
				else if (r.frame < frame && Time.time >= r.until - 1e-4f)
					r.Step();
			foreach (var d in destroys.ToList())
				if (Time.time >= d.time - 1e-4f)
				{
					destroys.Remove(d);
					d.obj.Kill();
				}
			Input.keys.Clear();
			if (pendingScene != null)
			{
				int index = pendingScene.Value;
				pendingScene = null;
				LoadScene(index);
			}
		}

		internal static void Call(object target, MethodInfo method, params object[] args)
		{
			try { method.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}

		internal static MethodInfo Find(Type type, string name)
		{
			for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
					return m;
			}
			return null;
		}
	}

	internal class Routine
	{
		public MonoBehaviour owner;
		public IEnumerator body;
		public float until;
		public int frame;

		public void Step()
		{
			bool more;
			try { more = body.MoveNext(); }
			catch (Exception e) { Debug.LogError(e); more = false; }
			Engine.routines.Remove(this);
			if (!more)
				return;
			frame = Engine.frame;
			until = body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			Engine.routines.Add(this);
		}
	}

	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal virtual void Kill() { destroyed = true; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object o) { return o == null ? this == null : ReferenceEquals(this, o); }

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object obj, float delay = 0)
		{
			if ((object)obj != null)
				Engine.destroys.Add((obj, Time.time + delay));
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			source.Clone(null, map);
			foreach (var pair in map)
				if (pair.Value is Component c && !(c is Transform))
					c.CopyFields((Component)pair.Key, map);
			foreach (Object o in map.Values)
				if (o is MonoBehaviour b)
					b.Wake();
			return (T)map[original];
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
	}

	public class GameObject : Object
	{
		private bool active = true;
		internal bool isPrefab;
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = AddComponent<RectTransform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only Awake is sent on activation; OnEnable and OnDisable are never sent here, unlike
		/// Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
			if (value && activeInHierarchy)
				foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>())
					b.Wake();
		}

		/// <summary>
		/// Marks this object and its children as a template: no messages, not shown, copied by Instantiate.
		/// </summary>
		public GameObject MakePrefab()
		{
			foreach (Transform t in transform.All())
				t.gameObject.isPrefab = true;
			return this;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		/// <summary>
		/// Inactive children are included here, whereas Unity's overload without arguments skips
		/// them.
		/// </summary>
		public T[] GetComponentsInChildren<T>() { return transform.All().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray(); }

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b)
			{
				Engine.behaviours.Add(b);
				if (!Engine.building && !isPrefab)
					b.Wake();
			}
			return c;
		}

		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = Engine.Find(b.GetType(), methodName);
				if (m != null)
					Engine.Call(b, m);
			}
		}

		internal override void Kill()
		{
			if (destroyed)
				return;
			foreach (Transform child in transform.children.ToList())
				child.gameObject.Kill();
			foreach (Component c in components.ToList())
				c.Kill();
			transform.SetParent(null);
			Engine.objects.Remove(this);
			base.Kill();
		}

		internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(name) { active = active };
			map[this] = copy;
			copy.components.Clear();
			foreach (Component c in components)
			{
				Component n = c is Transform ? copy.transform : copy.AddComponentQuiet(c.GetType());
				map[c] = n;
				if (n is Transform t)
					t.CopyFrom((Transform)c);
				copy.components.Add(n);
			}
			copy.transform.gameObject = copy;
			if (parent != null)
				copy.transform.SetParentLocal(parent);
			foreach (Transform child in transform.children)
				child.gameObject.Clone(copy.transform, map);
			return copy;
		}

		private Component AddComponentQuiet(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			if (c is MonoBehaviour b)
				Engine.behaviours.Add(b);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		internal override void Kill()
		{
			gameObject.components.Remove(this);
			base.Kill();
		}

		/// <summary>
		/// Copies what Unity serializes: public fields, with references into the copied hierarchy re-pointed.
		/// </summary>
		internal void CopyFields(Component source, Dictionary<Object, Object> map)
		{
			// Private fields marked SerializeField are not copied here. Delegate fields are copied
			// with their targets re-pointed, whereas Unity does not serialize delegates and so
			// does not carry them over.
			for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly)
						f.SetValue(this, CopyValue(f.GetValue(source), map));
		}

		internal static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object n) ? n : o;
				case Delegate d:
					return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object t && map.ContainsKey(t)
						? Delegate.CreateDelegate(x.GetType(), map[t], x.Method) : x).ToArray());
				case Array a:
					Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
						array.SetValue(CopyValue(a.GetValue(i), map), i);
					return array;
				case IList list when value.GetType().IsGenericType:
					IList copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
						copy.Add(CopyValue(item, map));
					return copy;
			}
			Type type = value.GetType();
			if (!type.IsSerializable || type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
				return value;
			object clone = Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				f.SetValue(clone, CopyValue(f.GetValue(value), map));
			return clone;
		}
	}

	public class Behaviour : Component { }

	public class Coroutine { }

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal bool Alive => !destroyed && !gameObject.isPrefab && gameObject.activeInHierarchy;

		internal void Wake()
		{
			if (awoken || !Alive)
				return;
			awoken = true;
			Send("Awake");
		}

		internal void Send(string message)
		{
			MethodInfo m = Engine.Find(GetType(), message);
			if (m != null)
				Engine.Call(this, m);
		}

		/// <summary>
		/// As in Unity, an object that is not active in the hierarchy starts nothing: an error is logged.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			new Routine { owner = this, body = routine, frame = -1 }.Step();
			return new Coroutine();
		}

		public void StopAllCoroutines() { Engine.routines.RemoveAll(r => r.owner == this); }

		internal override void Kill()
		{
			if (awoken)
				Send("OnDestroy");
			Engine.behaviours.Remove(this);
			base.Kill();
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Transform parent => parentTransform;
		public int childCount => children.Count;
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public Vector3 position
		{
			// The parent's rotation is ignored: the offset is only scaled, while Unity also
			// rotates it.
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set
			{
				if (parentTransform == null)
				{
					localPosition = value;
					return;
				}
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		/// <summary>
		/// This is only the local rotation; Unity composes it with every parent's rotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			SetParentLocal(newParent);
			position = world;
		}

		internal void SetParentLocal(Transform newParent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
		}

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Only direct children match, by exact name; Unity also accepts a slash-separated path to
		/// deeper children.
		/// </summary>
		public Transform Find(string n) { return children.FirstOrDefault(c => c.name == n); }

		public Transform FindChild(string n) { return Find(n); }

		public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal IEnumerable<Transform> All() { return new[] { this }.Concat(children.SelectMany(c => c.All())); }

		internal void CopyFrom(Transform t)
		{
			localPosition = t.localPosition;
			localScale = t.localScale;
			localRotation = t.localRotation;
			if (this is RectTransform r)
				r.sizeDelta = ((RectTransform)t).sizeDelta;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Gives the first active camera found, whereas Unity gives the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => Engine.objects.Where(x => x.activeInHierarchy && !x.isPrefab).Select(x => x.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		/// <summary>
		/// Screen and world coordinates are the same here.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		/// <summary>
		/// For the host: the key counts as pressed down during the next frame.
		/// </summary>
		public static void Press(KeyCode key) { keys.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
	}

	public static class Time
	{
		internal static double now;
		public static float time => (float)now;
		public static float deltaTime { get; internal set; }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }

		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }

		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Mathf
	{
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Clamp(int v, int min, int max) { return Math.Max(min, Math.Min(max, v)); }
		public static float Clamp(float v, float min, float max) { return Math.Max(min, Math.Min(max, v)); }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("ERROR: " + message); }
	}

	public static class Application
	{
		public static void LoadLevel(int index) { Engine.RequestScene(index); }
		/// <summary>
		/// Prints the address instead of opening it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	/// <summary>
	/// Kept in a plain file of key=value lines, written at each change.
	/// </summary>
	public static class PlayerPrefs
	{
		public static string path = "PlayerPrefs.txt";
		static string loaded;
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static Dictionary<string, string> Values
		{
			get
			{
				if (loaded != path)
				{
					loaded = path;
					values = File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) && int.TryParse(values[key], out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>
		/// Reads a text file from the Resources folder beside the program; the path has no extension, as in Unity.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			// Only text files load: any T other than TextAsset gives null here, while Unity loads
			// other asset types too.
			return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
		}
	}

	public class ScriptableObject : Object { }

	public class Sprite : Object { }

	public class AudioClip : Object { }

	/// <summary>
	/// Silent: no sound device. It keeps what it plays, so the host can show it.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		public AudioClip lastPlayed { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop, since no clip has a length here; in Unity it turns
		/// false when a clip that does not loop ends.
		/// </summary>
		public void Play() { isPlaying = true; lastPlayed = clip; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip one) { lastPlayed = one; }
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public string lastTrigger;

		public void SetTrigger(string trigger) { lastTrigger = trigger; }
		public void SetBool(string key, bool value) { bools[key] = value; }
		public bool GetBool(string key) { return bools.TryGetValue(key, out bool v) && v; }
	}

	public class Rigidbody2D : Component
	{
		/// <summary>
		/// Kinematic by default here, unlike Unity, where a new body is dynamic; velocity is stored
		/// but never moves the transform.
		/// </summary>
		public bool isKinematic = true;
		public Vector2 velocity;

		/// <summary>
		/// A force acting over one physics step of 0.02 s on a mass of 1.
		/// </summary>
		public void AddForce(Vector2 force) { velocity += force * 0.02f; }
	}

	public static class Gizmos
	{
		public static Color color;
	}

	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so nothing adds the required component, unlike Unity's
		/// AddComponent.
		/// </summary>
		public RequireComponent(Type type) { }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		/// <summary>
		/// Listeners added at run time sit in a public field here, so Instantiate copies them;
		/// Unity does not copy listeners added at run time.
		/// </summary>
		public List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction call in calls.ToList()) call(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		/// <summary>
		/// Sprites have no pixel size here, so the image keeps its size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class Text : Graphic
	{
		public string text;
	}

	public class Button : Behaviour
	{
		/// <summary>
		/// Nothing here raises onClick, since there is no pointer input; the host must invoke it,
		/// where in Unity a click does.
		/// </summary>
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}
}
