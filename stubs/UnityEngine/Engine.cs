// Plain stand-in for the Unity engine's player loop: the scene, the lifecycle calls by reflection
// (Awake, Start, Update, coroutines, LateUpdate, OnGUI, deferred Destroy), Instantiate, and the
// few hooks a host program and the outside stand-ins need (main-thread posts, host mapping).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly HashSet<string> reported = new HashSet<string>();
		static readonly Dictionary<string, string> hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static int outstanding;
		static bool running;

		/// <summary>Lines a device or service would have shown (also printed).</summary>
		public static readonly List<string> Said = new List<string>();
		/// <summary>Exceptions thrown by the game's code, each printed once to stderr.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested;

		/// <summary>Clears the scene, time, input and queues, and reads the settings (hosts, screen) and PlayerPrefs again, as a new launch.</summary>
		public static void Reset()
		{
			objects.Clear(); coroutines.Clear(); toDestroy.Clear(); later.Clear(); Said.Clear(); Errors.Clear(); reported.Clear();
			while (posted.TryDequeue(out _)) { }
			running = false; QuitRequested = false;
			Time.Reset();
			Input.Clear();
			Social.Reset();
			// The seed is set to 0 at every launch, while Unity's generator starts from a
			// different seed at each launch.
			Random.seed = 0;
			// The device's screen, "640x1136" say; 640x960 by default.
			string[] screen = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "640x960").Split('x');
			Screen.SetResolution(int.Parse(screen[0]), int.Parse(screen[1]), true);
			hosts.Clear();
			string map = Environment.GetEnvironmentVariable("GAME_HOSTS");
			if (!string.IsNullOrEmpty(map))
				foreach (string pair in map.Split(',', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0) MapHost(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim());
				}
			PlayerPrefs.Load();
		}

		/// <summary>The scene's objects, in creation order (templates left out).</summary>
		public static IEnumerable<GameObject> Objects { get { return objects.FindAll(go => !go.prefab && !go.destroyed); } }
		public static int Outstanding { get { return Volatile.Read(ref outstanding); } }
		public static bool HasPendingWork { get { return Outstanding > 0 || !posted.IsEmpty || later.Count > 0; } }

		public static void MapHost(string host, string baseUrl) { hosts[host] = baseUrl.TrimEnd('/'); }

		/// <summary>Sends a named host to the base URL the GAME_HOSTS setting gives it; other URLs stay as they are.</summary>
		public static string MapUrl(string url)
		{
			int start = url.IndexOf("://");
			if (start < 0) return url;
			int end = url.IndexOfAny(new[] { '/', '?' }, start + 3);
			if (end < 0) end = url.Length;
			string authority = url.Substring(start + 3, end - start - 3);
			string host = authority.Split(':')[0];
			string target;
			return hosts.TryGetValue(host, out target) ? target + url.Substring(end) : url;
		}

		public static void Say(string text)
		{
			lock (Said) Said.Add(text);
			Console.WriteLine(text);
		}

		public static void Post(Action action) { posted.Enqueue(action); }

		public static void Later(int frames, Action action) { later.Add(new KeyValuePair<int, Action>(Time.frameCount + Math.Max(1, frames), action)); }

		/// <summary>Runs work off the main thread and hands its result to done on the main thread at a later frame.</summary>
		public static void RunAsync<T>(Func<T> work, Action<T> done)
		{
			Interlocked.Increment(ref outstanding);
			Task.Run(() =>
			{
				T result = default(T);
				try { result = work(); } catch (Exception e) { Report(e); }
				posted.Enqueue(() => { Interlocked.Decrement(ref outstanding); done(result); });
			});
		}

		/// <summary>Marks a tree as a template outside the scene: it never runs and Find does not see it.</summary>
		public static void MakePrefab(GameObject go)
		{
			go.prefab = true;
			foreach (Transform c in go.transform.children) MakePrefab(c.gameObject);
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		static bool Live(GameObject go) { return !go.prefab && !go.destroyed && go.activeInHierarchy; }

		internal static void Added(Component c)
		{
			if (running && c is MonoBehaviour b && Live(c.gameObject)) Awake(b);
		}

		internal static void Activated(GameObject go)
		{
			if (!running || go.prefab) return;
			foreach (MonoBehaviour b in Behaviours(go)) if (Live(b.gameObject)) Awake(b);
		}

		static IEnumerable<MonoBehaviour> Behaviours(GameObject root)
		{
			foreach (Component c in root.components.ToArray()) if (c is MonoBehaviour b) yield return b;
			foreach (Transform t in root.transform.children.ToArray())
				foreach (MonoBehaviour b in Behaviours(t.gameObject)) yield return b;
		}

		static void Awake(MonoBehaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			Invoke(b, "Awake");
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (Live(go))
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour b && b.enabled && !b.destroyed) list.Add(b);
			return list;
		}

		/// <summary>One frame: posted work, Awake/Start, Update, coroutines, LateUpdate, OnGUI, then deferred destroys.</summary>
		public static void Frame()
		{
			Action a;
			while (posted.TryDequeue(out a)) Run(a);
			foreach (KeyValuePair<int, Action> due in later.FindAll(p => p.Key <= Time.frameCount))
			{
				later.Remove(due);
				Run(due.Value);
			}
			if (!running)
			{
				running = true;
				// Awake goes only to enabled scripts here because Live() leaves out disabled ones,
				// while Unity calls Awake on a disabled script of an active object too and holds
				// back only Start and Update.
				foreach (MonoBehaviour b in Live()) Awake(b);
			}
			foreach (MonoBehaviour b in Live())
				if (b.awoken && !b.started && Live(b.gameObject) && !b.destroyed) { b.started = true; Invoke(b, "Start"); }
			// Only Awake, Start, Update, LateUpdate and OnGUI run in a frame, with OnGUI called
			// once, while Unity also sends OnEnable, FixedUpdate and more, and calls OnGUI once
			// per GUI event, often several times a frame.
			List<MonoBehaviour> live = Live();
			foreach (MonoBehaviour b in live) if (b.started && !b.destroyed && Live(b.gameObject)) Invoke(b, "Update");
			StepCoroutines();
			foreach (MonoBehaviour b in live) if (b.started && !b.destroyed && Live(b.gameObject)) Invoke(b, "LateUpdate");
			foreach (MonoBehaviour b in live) if (b.started && !b.destroyed && Live(b.gameObject)) Invoke(b, "OnGUI");
			DestroyPending();
			Time.Advance();
			Input.Clear();
		}

		static void Run(Action a)
		{
			try { a(); } catch (Exception e) { Report(e); }
		}

		/// <summary>Sends OnApplicationPause(pause) to every live script, as the player does when the app goes to the background.</summary>
		public static void Pause(bool pause)
		{
			foreach (MonoBehaviour b in Live())
			{
				MethodInfo m = FindMethod(b.GetType(), "OnApplicationPause");
				if (m != null) Call(b, m, new object[] { pause });
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		static void Invoke(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m != null && m.GetParameters().Length == 0) Call(b, m, null);
		}

		internal static void Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(target, args);
				// A Start or message handler written as a coroutine runs as one.
				if (r is IEnumerator e && target is MonoBehaviour b) StartCoroutine(b, e);
			}
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
		}

		internal static void Report(Exception e)
		{
			lock (Errors) Errors.Add(e);
			string key = e.GetType().Name + e.Message + e.StackTrace;
			lock (reported) if (!reported.Add(key)) return;
			Console.Error.WriteLine("[exception] " + e);
		}

		internal static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				int slash = name.IndexOf('/');
				GameObject root = Find(name.Substring(0, slash));
				Transform t = root == null ? null : root.transform.FindChild(name.Substring(slash + 1));
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			foreach (GameObject go in objects)
				if (go.name == name && Live(go)) return go;
			return null;
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed || obj.pendingDestroy) return;
			obj.pendingDestroy = true;
			toDestroy.Add(obj);
		}

		static void DestroyPending()
		{
			while (toDestroy.Count > 0)
			{
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in batch)
				{
					if (o is GameObject go) DestroyTree(go, true);
					else if (o is Component c)
					{
						c.destroyed = true;
						c.gameObject.components.Remove(c);
						if (c is MonoBehaviour b) OnDestroy(b);
					}
				}
			}
		}

		static void DestroyTree(GameObject go, bool root)
		{
			if (go.destroyed) return;
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject, false);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b) OnDestroy(b);
				c.destroyed = true;
			}
			go.destroyed = true;
			if (root) go.transform.SetParentKeepLocal(null);
			objects.Remove(go);
			coroutines.RemoveAll(co => ReferenceEquals(co.owner.gameObject, go));
		}

		static void OnDestroy(MonoBehaviour b)
		{
			if (b.awoken) Invoke(b, "OnDestroy");
		}

		/// <summary>
		/// This starts the coroutine even when the owner's object is inactive, while Unity refuses
		/// and logs an error that the game object is inactive.
		/// </summary>
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.frame = Time.frameCount;
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
				co.waiting = co.routine.Current;
				if (co.waiting is WaitForSeconds w) w.until = Time.time + w.seconds;
			}
			catch (Exception e) { co.done = true; Report(e); }
		}

		static void StepCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				// A coroutine on an inactive object is skipped and resumes when the object is
				// activated again, while Unity stops such coroutines for good when the object is
				// deactivated.
				if (co.done || co.frame == Time.frameCount || co.owner.destroyed || !Live(co.owner.gameObject)) continue;
				object w = co.waiting;
				bool ready = w is WaitForSeconds s ? Time.time >= s.until
					: w is WWW www ? www.isDone
					: w is Coroutine inner ? inner.done
					: true;
				if (ready) Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		/// <summary>Unity's Instantiate: a deep clone of the object's tree; references inside the tree point at the clones.</summary>
		internal static Object Clone(Object original)
		{
			GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
			// Only a GameObject or Component can be cloned here, while Unity's Instantiate also
			// copies other objects such as a Material or ScriptableObject.
			if (source == null) throw new ArgumentException("Instantiate: not a GameObject or Component");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			copy.transform.localRotation = source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			if (running)
				foreach (MonoBehaviour b in Behaviours(copy)) if (Live(b.gameObject)) Awake(b);
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.self = source.self;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.Attach(go);
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
			{
				if (child.destroyed) continue;
				CloneTree(child.gameObject, map).transform.SetParentKeepLocal(go.transform);
			}
			return go;
		}

		// Game scripts keep what Unity serializes (public fields); the stand-in libraries keep all their state.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			// Field attributes are ignored here, so a public field of a plain class is shared by
			// reference. Unity also copies private fields marked SerializeField, leaves out public
			// ones marked NonSerialized, and gives each clone its own copy of a Serializable class
			// field.
			bool own = from.GetType().Assembly.GetName().Name == "Assembly-CSharp";
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly) continue;
					if (own && !f.IsPublic) continue;
					object v = f.GetValue(from);
					if (v is Object || v is IList || f.FieldType.IsValueType || v is string || own)
						f.SetValue(to, Remap(v, map));
				}
			if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object target;
			if (v is Object o) return map.TryGetValue(o, out target) ? target : o;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return v;
		}
	}
}
