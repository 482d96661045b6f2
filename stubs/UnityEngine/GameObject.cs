// Stand-in for the Unity engine: GameObject (components, active state, lookups by name/tag, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each object adds itself to Player.objects and gets its Transform as the first component when
	/// built; InScene decides whether Find, tag lookups and SendMessage see it.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, template, keep;
		readonly Transform tr;
		/// <summary>
		/// Any string is taken as a tag, and FindGameObjectsWithTag gives an empty array for one
		/// never defined, unlike Unity, which throws for a tag missing from the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			template = Player.prefabDepth > 0;
			Player.objects.Add(this);
			tr = (Transform)AddComponent(typeof(Transform));
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parent)
					if (!t.gameObject.selfActive)
						return false;
				return true;
			}
		}

		// Live in the scene: not a prefab template, not destroyed, active in the hierarchy.
		internal bool InScene { get { return !template && !destroyed && activeInHierarchy; } }

		// Unity 3's property: reads activeSelf, writes SetActive.
		public bool active
		{
			get { return selfActive; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (value == selfActive)
				return;
			bool was = InScene;
			selfActive = value;
			Player.ActivityChanged(this, was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			if (c is Behaviour b && InScene)
				Player.Wake(b);
			return c;
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (c is Behaviour b)
				Player.behaviours.Add(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			Collect(this, list, false, true);
			return list.ToArray();
		}

		// Itself first, then its children depth first; active objects only.
		public T GetComponentInChildren<T>()
		{
			var list = new List<T>();
			if (activeInHierarchy)
				Collect(this, list, false, false);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy)
				Collect(this, list, includeInactive, false);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool inactive, bool selfOnly)
		{
			foreach (Component c in go.components)
				if (c is T t)
					list.Add(t);
			if (!selfOnly)
				foreach (Transform child in go.tr.children)
					if (inactive || child.gameObject.selfActive)
						Collect(child.gameObject, list, inactive, false);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		// Calls the method on every behaviour of an active object (disabled ones too), as Unity does.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!InScene)
				return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is Behaviour b && !b.destroyed)
					received |= Player.Send(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in Player.objects)
			{
				if (go.name != first || !go.InScene || rooted && go.tr.parent != null)
					continue;
				if (slash < 0)
					return go;
				Transform t = go.tr.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.InScene)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Player.objects.FindAll(go => go.tag == tag && go.InScene).ToArray();
		}
	}
}
