// Stand-in for the Unity engine: the Unity player's loop (scenes, frames, messages, coroutines, destruction, prefabs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives a simulated player loop. Frame advances time, starts new behaviours and sends
	/// FixedUpdate, Update and LateUpdate by reflection. It also resumes coroutines in their phases
	/// and fires due Invoke calls. At the end of the frame it destroys queued objects, then loads
	/// any pending scene. The behaviours' live, started, awoken, destroyed and epoch flags are
	/// shared state, and raising a behaviour's epoch makes Resume drop that behaviour's coroutines.
	/// </summary>
	public static class Player
	{
		public static bool quit;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static int prefabDepth, frame;
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> later = new List<KeyValuePair<float, Object>>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string pending;
		static bool purge;

		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due, repeat;
			public bool done;
		}

		// ---- scenes ----

		public static void RegisterScene(string name, Action build)
		{
			int i = scenes.FindIndex(s => s.Key == name);
			if (i < 0)
				scenes.Add(new KeyValuePair<string, Action>(name, build));
			else
				scenes[i] = new KeyValuePair<string, Action>(name, build);
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < scenes.Count ? scenes[index].Key : "#" + index;
		}

		public static void LoadScene(string name)
		{
			if (scenes.FindIndex(s => s.Key == name) < 0)
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else
				pending = name;
		}

		// Destroys the scene's objects (not DontDestroyOnLoad ones, not prefabs) and runs the builder now.
		public static void LoadSceneNow(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				LoadScene(name);
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.template && !go.keep && go.transform.parent == null)
					DestroyNow(go);
			Flush();
			Application.loadedLevel = index;
			Application.loadedLevelName = name;
			scenes[index].Value();
		}

		// ---- frames ----

		public static void Frame()
		{
			frame++;
			Time.Advance();
			Behaviour[] all = behaviours.ToArray();
			foreach (Behaviour b in all)
				if (b.live && !b.started && !b.destroyed)
				{
					b.started = true;
					MethodInfo m = Method(b.GetType(), "Start", 0);
					if (m != null && Call(b, m, null) is IEnumerator routine && b is MonoBehaviour mb)
						StartCoroutine(mb, routine, null);
				}
			// FixedUpdate is sent exactly once per frame here, unlike Unity, which may run it zero
			// or several times in one frame depending on the fixed timestep.
			Each(all, "FixedUpdate");
			Resume(typeof(WaitForFixedUpdate));
			Each(all, "Update");
			Resume(null);
			foreach (Invocation i in invokes.ToArray())
				if (!i.done && Time.time >= i.due)
				{
					if (i.owner == null)
					{
						i.done = true;
						continue;
					}
					i.done = i.repeat <= 0;
					i.due += i.repeat;
					MethodInfo m = Method(i.owner.GetType(), i.method, 0);
					if (m != null)
						Call(i.owner, m, null);
					else
						Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				}
			Each(all, "LateUpdate");
			Resume(typeof(WaitForEndOfFrame));
			for (int i = later.Count - 1; i >= 0; i--)
				if (later[i].Key <= Time.time)
				{
					doomed.Add(later[i].Value);
					later.RemoveAt(i);
				}
			Flush();
			routines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.done);
			if (pending != null)
			{
				string scene = pending;
				pending = null;
				LoadSceneNow(scene);
			}
			Input.EndFrame();
		}

		// Frames until that much game time has passed (at least one); with timeScale 0, that much unscaled time.
		public static void Run(float seconds)
		{
			double start = Time.now, startReal = Time.real;
			do
				Frame();
			while (!quit && Time.now - start < seconds - 1e-4 && !(Time.timeScale <= 0 && Time.real - startReal >= seconds - 1e-4));
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		// Destroys everything (DontDestroyOnLoad objects and prefabs too) and clears time and input; scenes stay registered.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null)
					DestroyNow(go);
			Flush();
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			invokes.Clear();
			later.Clear();
			pending = null;
			quit = false;
			prefabDepth = frame = 0;
			Application.loadedLevel = -1;
			Application.loadedLevelName = "";
			Time.Reset();
			Input.Reset();
			Random.seed = 12345;
		}

		// ---- prefabs ----

		// Moves the tree out of the scene into the template store: no messages, invisible to Find.
		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.Attach(null);
			Template(go);
			return go;
		}

		public static void BeginPrefab()
		{
			prefabDepth++;
		}

		public static GameObject EndPrefab(GameObject root)
		{
			prefabDepth--;
			return MakePrefab(root);
		}

		static void Template(GameObject go)
		{
			go.template = true;
			foreach (Component c in go.components)
				if (c is Behaviour b)
				{
					b.live = false;
					b.epoch++;
				}
			foreach (Transform child in go.transform.children)
				Template(child.gameObject);
		}

		// ---- messages ----

		// The most derived method of that name with at most maxArgs parameters, any access level.
		internal static MethodInfo Method(Type type, string name, int maxArgs)
		{
			if (methods.TryGetValue((type, name, maxArgs), out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= maxArgs)
					{
						found = m;
						break;
					}
			methods[(type, name, maxArgs)] = found;
			return found;
		}

		// Exceptions are logged with their stack trace and do not stop the loop, as in Unity.
		internal static object Call(Object target, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void Message(Behaviour b, string name)
		{
			MethodInfo m = Method(b.GetType(), name, 0);
			if (m != null)
				Call(b, m, null);
		}

		internal static bool Send(Behaviour b, string name, object value)
		{
			MethodInfo m = Method(b.GetType(), name, 1);
			if (m != null)
				Call(b, m, value);
			return m != null;
		}

		static void Each(Behaviour[] all, string name)
		{
			foreach (Behaviour b in all)
				if (b.live && b.started && !b.destroyed)
					Message(b, name);
		}

		// ---- activity ----

		internal static void ActivityChanged(GameObject go, bool was)
		{
			bool now = go.InScene;
			if (now && !was)
				Wake(go);
			else if (was && !now)
				Sleep(go);
		}

		// The object just became active in the scene: Awake (first time) and OnEnable, children too.
		internal static void Wake(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b && go.InScene)
					Wake(b);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.selfActive && child.gameObject.InScene)
					Wake(child.gameObject);
		}

		internal static void Wake(Behaviour b)
		{
			if (!b.awoken && !b.destroyed)
			{
				b.awoken = true;
				Message(b, "Awake");
			}
			if (b.on && !b.live && !b.destroyed && b.go.InScene)
			{
				b.live = true;
				Message(b, "OnEnable");
			}
		}

		// The object just left the active scene: OnDisable, its coroutines stop; children too.
		internal static void Sleep(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b)
				{
					b.epoch++;
					if (b.live)
					{
						b.live = false;
						Message(b, "OnDisable");
					}
				}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.selfActive)
					Sleep(child.gameObject);
		}

		// ---- destruction ----

		internal static void Doom(Object obj, float delay)
		{
			if (delay > 0)
				later.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
			else
				doomed.Add(obj);
		}

		static void Flush()
		{
			for (int i = 0; i < doomed.Count; i++)
				DestroyNow(doomed[i]);
			doomed.Clear();
			if (purge)
			{
				purge = false;
				objects.RemoveAll(go => go.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			purge = true;
			if (obj is GameObject go)
			{
				if (go.InScene)
					Sleep(go);
				Kill(go);
				go.transform.Attach(null);
			}
			else if (obj is Behaviour b)
			{
				b.epoch++;
				if (b.live)
				{
					b.live = false;
					Message(b, "OnDisable");
				}
				if (b.awoken)
					Message(b, "OnDestroy");
				b.destroyed = true;
				b.go.components.Remove(b);
			}
			else if (obj is Component c)
			{
				if (c is Transform)
					return;
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		static void Kill(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b)
				{
					b.epoch++;
					if (b.awoken && !b.destroyed)
						Message(b, "OnDestroy");
				}
			foreach (Transform child in go.transform.children.ToArray())
				Kill(child.gameObject);
			foreach (Component c in go.components)
				c.destroyed = true;
			go.destroyed = true;
		}

		// ---- coroutines ----

		// Runs the routine at once up to its first yield, as Unity does.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null)
				return null;
			if (owner.destroyed || !owner.go.InScene)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, method = method, epoch = owner.epoch };
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				// Coroutines waiting for this one go on at once.
				c.done = true;
				foreach (Coroutine waiting in routines.ToArray())
					if (waiting.wait == c && !waiting.done && !waiting.owner.destroyed && waiting.owner.epoch == waiting.epoch)
						Step(waiting);
				return;
			}
			object y = c.routine.Current;
			c.frame = frame;
			if (y is IEnumerator nested)
				y = StartCoroutine(c.owner, nested, null);
			if (y is WaitForSeconds w)
				c.until = Time.now + w.seconds;
			c.wait = y;
		}

		// phase: null = after Update (yield null, WaitForSeconds, a Coroutine), or WaitForFixedUpdate / WaitForEndOfFrame.
		static void Resume(Type phase)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done)
					continue;
				if (c.owner.destroyed || c.owner.epoch != c.epoch)
				{
					c.done = true;
					continue;
				}
				object w = c.wait;
				bool ready;
				if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
					ready = w.GetType() == phase && (frame > c.frame || phase == typeof(WaitForEndOfFrame));
				else if (phase != null)
					ready = false;
				else if (w is Coroutine other)
					ready = other.done || other.owner.epoch != other.epoch || other.owner.destroyed;
				else
					ready = frame > c.frame && !(w is WaitForSeconds && Time.now < c.until - 1e-6);
				if (ready)
					Step(c);
			}
		}
	}
}
