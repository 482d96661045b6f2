// Stand-in for the Unity engine: Resources.Load, serving what the start registered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		public static void Register(string path, Object obj)
		{
			registered[path] = obj;
		}

		public static Object Load(string path)
		{
			return registered.TryGetValue(path, out Object obj) && obj != null ? obj : null;
		}

		public static Object Load(string path, Type type)
		{
			Object obj = Load(path);
			return type.IsInstanceOfType(obj) ? obj : null;
		}
	}
}
