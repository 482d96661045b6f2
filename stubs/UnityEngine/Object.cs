// Stand-in for the Unity engine: UnityEngine.Object (Unity's fake null, Instantiate, Destroy, FindObjectsOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Every engine object derives from this class; destroyed makes an object compare equal to
	/// null, and Instantiate deep-copies a GameObject tree through a reference map so that links
	/// inside the tree point at the copies.
	/// </summary>
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		// Unity's null: a destroyed object equals null and is false as a bool.
		static bool Same(Object a, Object b)
		{
			bool aNull = (object)a == null, bNull = (object)b == null;
			if (aNull || bNull)
				return (aNull || a.destroyed) && (bNull || b.destroyed);
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return !Same(o, null); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return Same(this, other as Object);
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj != null)
				Player.Doom(obj, t);
		}

		public static void DestroyObject(Object obj, float t = 0f)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Player.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Active scene objects only: no prefabs, nothing inactive or destroyed.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Player.objects)
			{
				if (!go.InScene)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		// Instantiate: copies the GameObject tree with all its components, then remaps references into the tree.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			GameObject clone = CloneTree(source, map, pairs);
			for (int i = 0; i < pairs.Count; i += 2)
				CopyFields(pairs[i], pairs[i + 1], map);
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = position ?? source.transform.position;
			clone.transform.localRotation = rotation ?? source.transform.rotation;
			if (clone.InScene)
				Player.Wake(clone);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> pairs)
		{
			var clone = new GameObject(source.name);
			clone.selfActive = source.selfActive;
			clone.tag = source.tag;
			map[source] = clone;
			Transform from = source.transform, to = clone.transform;
			map[from] = to;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component copy = clone.Attach((Component)Activator.CreateInstance(c.GetType(), true));
				if (c is Behaviour b)
					((Behaviour)copy).on = b.on;
				map[c] = copy;
				pairs.Add(c);
				pairs.Add(copy);
			}
			foreach (Transform child in from.children)
				CloneTree(child.gameObject, map, pairs).transform.Attach(to);
			return clone;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// Every instance field of the class chain below the engine's own classes; delegates (events) are not copied.
		static List<FieldInfo> Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out List<FieldInfo> list))
				return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
						list.Add(f);
			fieldCache[type] = list;
			return list;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			// Private and non-serialized fields are copied too and dictionaries are cloned, unlike
			// Unity, whose Instantiate carries over only serialized fields and leaves the others
			// as the new object's constructor set them.
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Map(f.GetValue(from), map));
		}

		// A value as the clone sees it: tree members become their counterparts; arrays, lists, dictionaries,
		// [Serializable] classes and the engine's own helper classes are copied; anything else is shared.
		static object Map(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value is Delegate)
				return value;
			Type t = value.GetType();
			if (t.IsValueType)
				return value;
			if (map.TryGetValue(value, out object mapped))
				return mapped;
			if (value is Object || value is YieldInstruction)
				return value;
			if (value is Array array && t.GetArrayRank() == 1)
			{
				var copy = (Array)array.Clone();
				map[value] = copy;
				if (!t.GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(Map(array.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				object copy = Activator.CreateInstance(t);
				map[value] = copy;
				if (value is IDictionary dict)
					foreach (DictionaryEntry e in dict)
						((IDictionary)copy)[Map(e.Key, map)] = Map(e.Value, map);
				else
					foreach (object e in (IList)value)
						((IList)copy).Add(Map(e, map));
				return copy;
			}
			if (t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
