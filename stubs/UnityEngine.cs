// Stand-in for the Unity engine, a host these machines lack: only the members the game's scripts
// call, plus Engine, a plain frame loop that runs them under dotnet. There is no physics, renderer
// or sound device; the host delivers triggers and keys through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class SerializeField : Attribute {}

	public class AddComponentMenu : Attribute {
		public AddComponentMenu (string menuName) {}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString () => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public struct Quaternion {
		public static Quaternion identity => new Quaternion();
	}

	public static class Mathf {
		public static int CeilToInt (float f) => (int)Math.Ceiling(f);
		public static int FloorToInt (float f) => (int)Math.Floor(f);
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static int Range (int min, int max) => random.Next(min, max);
		public static float Range (float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Time {
		public static float timeScale = 1;
		public static float deltaTime => Engine.step * timeScale;
	}

	public enum KeyCode { Escape }

	public static class Input {
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static bool GetKeyDown (KeyCode key) => down.Contains(key);
	}

	public static class Application {
		public static int loadedLevel;
		// Stand-in only: what was asked of the host, which acts on it after the current command.
		public static bool levelRequested, quitRequested;
		public static void LoadLevel (int level) { loadedLevel = level; levelRequested = true; Engine.Clear(); }
		public static void Quit () => quitRequested = true;
		public static void OpenURL (string url) => Console.WriteLine("open " + url);
	}

	/// <summary>Integers kept as KEY=VALUE lines in a file, so they outlive the run.</summary>
	public static class PlayerPrefs {
		public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

		static Dictionary<string, int> Load () => !File.Exists(path) ? new Dictionary<string, int>()
			: File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));

		public static int GetInt (string key, int defaultValue = 0) => Load().TryGetValue(key, out int value) ? value : defaultValue;

		/// <summary>
		/// Each call rewrites the whole file at once. Unity keeps changes in memory until
		/// PlayerPrefs.Save or a normal quit.
		/// </summary>
		public static void SetInt (string key, int value) {
			Dictionary<string, int> prefs = Load();
			prefs[key] = value;
			File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll () => File.Delete(path);
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Object {
		public string name;

		/// <summary>Copies a GameObject with its components; references to the original's own components point at the copy's.</summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original, copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
			copy.components = source.components.Select(c => c.Copy()).ToList();
			foreach (Component c in copy.components) {
				c.gameObject = copy;
				for (Type t = c.GetType(); t != null; t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(Engine.members | BindingFlags.DeclaredOnly)) {
						int i = source.components.IndexOf(f.GetValue(c) as Component);
						if (i >= 0) f.SetValue(c, copy.components[i]);
					}
				}
			}
			copy.transform.position = position;
			copy.SetActive(source.activeSelf);
			return copy;
		}
	}

	public class AudioClip : Object {}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component>();

		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform => GetComponent<Transform>();
		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		/// <summary>
		/// Here this only flips the flag, and no OnEnable or OnDisable runs, whereas Unity calls
		/// them on the object's scripts.
		/// </summary>
		public void SetActive (bool value) => activeSelf = value;
		public T GetComponent<T> () => components.OfType<T>().FirstOrDefault();
		public T AddComponent<T> () where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>Calls the method of that name, private ones too, on every script here; a number is converted to the parameter's type.</summary>
		public void SendMessage (string methodName, object value = null) => Send(methodName, value, true);

		internal void Send (string methodName, object value, bool requireReceiver) {
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
				MethodInfo m = Engine.Method(b, methodName);
				if (m == null) continue;
				received = true;
				Type p = m.GetParameters().FirstOrDefault()?.ParameterType;
				m.Invoke(b, p == null ? null : new[] { value is IConvertible && !p.IsInstanceOfType(value) ? Convert.ChangeType(value, p) : value });
			}
			if (!received && requireReceiver) Console.WriteLine("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public bool enabled = true;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T> () => gameObject.GetComponent<T>();
		internal virtual Component Copy () => (Component)MemberwiseClone();
	}

	public class Transform : Component {
		/// <summary>
		/// position and localPosition are separate fields here and parent changes neither, unlike
		/// Unity, where each is derived from the other through the parent.
		/// </summary>
		public Vector3 position, localPosition, localScale = new Vector3(1, 1, 1);
		public Transform parent;
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationZ = 64 }

	public class Rigidbody : Component {
		public RigidbodyConstraints constraints;
	}

	public class Animator : Component {
		Dictionary<string, bool> flags = new Dictionary<string, bool>();
		/// <summary>
		/// Any name is stored and read back here, unlike Unity, where only parameters defined in
		/// the Animator's controller exist and other names only log a warning.
		/// </summary>
		public void SetBool (string name, bool value) => flags[name] = value;
		public bool GetBool (string name) => flags.TryGetValue(name, out bool value) && value;

		internal override Component Copy () {
			Animator copy = (Animator)base.Copy();
			copy.flags = new Dictionary<string, bool>(flags);
			return copy;
		}
	}

	/// <summary>No renderer here: viewport points are plain offsets from the camera's position.</summary>
	public class Camera : Component {
		public static Camera main => Engine.objects.Where(o => o.activeSelf && o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
		public Vector3 WorldToViewportPoint (Vector3 point) => point - transform.position;
		public Vector3 ViewportToWorldPoint (Vector3 point) => point + transform.position;
	}

	public class AudioSource : Component {
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position) => Console.WriteLine("sound " + clip.name);
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public void Invoke (string methodName, float time) => InvokeRepeating(methodName, time, -1);
		/// <summary>A repeatRate below zero runs the method once.</summary>
		public void InvokeRepeating (string methodName, float time, float repeatRate) => Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, due = Engine.now + time, repeat = repeatRate });
		public void CancelInvoke (string methodName) => Engine.timers.RemoveAll(t => t.owner == this && t.method == methodName);
		/// <summary>
		/// A yield of anything other than WaitForSeconds sets a zero wait. Resumed from inside
		/// Run's timer pass, the routine then continues in that same pass, where Unity would wait
		/// for the next frame.
		/// </summary>
		public void StartCoroutine (string methodName) => Engine.Resume(new Engine.Timer { owner = this, routine = (IEnumerator)Engine.Call(this, methodName, true) });
	}

	/// <summary>
	/// Stand-in only: the scene's objects and the frame loop Unity would run over them. A frame is
	/// 0.02 s: Start for scripts that have not started, FixedUpdate while timeScale > 0, Update, then
	/// game time advances and every Invoke, InvokeRepeating turn and coroutine wait now due runs.
	/// </summary>
	public static class Engine {
		public const float step = 0.02f;
		internal const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		public static List<GameObject> objects = new List<GameObject>();
		internal static List<Timer> timers = new List<Timer>();
		internal static double now;
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		internal class Timer {
			public MonoBehaviour owner;
			public string method;
			public IEnumerator routine;
			public double due;
			public float repeat;
		}

		public static void Clear () {
			objects = new List<GameObject>();
			timers.Clear();
		}

		/// <summary>The key is down for the next frame only.</summary>
		public static void PressKey (KeyCode key) => pressed.Add(key);

		/// <summary>OnTriggerEnter or OnTriggerExit reaches both objects, each given the other's collider.</summary>
		public static void Trigger (GameObject a, GameObject b, bool enter) {
			string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
			a.Send(message, b.collider, false);
			b.Send(message, a.collider, false);
		}

		public static void StartNew () {
			foreach (MonoBehaviour b in Live().Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start", false);
			}
		}

		public static void Run (float seconds) {
			for (int frame = (int)Math.Round(seconds / step); frame > 0; frame--) {
				StartNew();
				Input.down = pressed;
				pressed = new HashSet<KeyCode>();
				if (Time.timeScale > 0) {
					foreach (MonoBehaviour b in Live()) Call(b, "FixedUpdate", false);
				}
				foreach (MonoBehaviour b in Live()) Call(b, "Update", false);
				Input.down = new HashSet<KeyCode>();
				now += step * Time.timeScale;
				for (Timer t; (t = timers.Where(x => x.due <= now).OrderBy(x => x.due).FirstOrDefault()) != null; ) {
					if (t.routine != null || t.repeat < 0) timers.Remove(t);
					else t.due += t.repeat;
					if (t.routine != null) Resume(t);
					else Call(t.owner, t.method, true);
				}
			}
		}

		static List<MonoBehaviour> Live () => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

		internal static void Resume (Timer t) {
			if (t.routine.MoveNext()) {
				t.due = now + ((t.routine.Current as WaitForSeconds)?.seconds ?? 0);
				timers.Add(t);
			}
		}

		/// <summary>Finds a method by name on the script's class or the classes it derives from, private ones too.</summary>
		internal static MethodInfo Method (MonoBehaviour b, string name) {
			for (Type t = b.GetType(); t != null; t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, members | BindingFlags.DeclaredOnly);
				if (m != null) return m;
			}
			return null;
		}

		internal static object Call (MonoBehaviour b, string name, bool logMissing) {
			MethodInfo m = Method(b, name);
			if (m == null && logMissing) Console.WriteLine("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called.");
			return m?.Invoke(b, null);
		}
	}
}
