// Stand-in for the Unity engine: PlayerPrefs, a typed key/value store kept in a text file (path from COSMOBATTLES_PREFS).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string file;

		// Loaded on first use; every change is written through.
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					Load();
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			// Unity keeps set and deleted keys in memory and writes them to disk only on Save or
			// at quit, but this stub rewrites the whole file on every removal and, through Set, on
			// every change.
			if (Values.Remove(key))
				Save();
		}

		public static void Save()
		{
			var text = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(file, text.ToString());
		}

		// Drops the in-memory copy: the next use reads the file again (a restart, for tests).
		public static void Reload()
		{
			values = null;
		}

		// Application.persistentDataPath: a folder next to the prefs file.
		internal static string DataFolder()
		{
			if (values == null)
				Load();
			string full = Path.GetFullPath(file);
			string dir = Path.Combine(Path.GetDirectoryName(full), Path.GetFileNameWithoutExtension(full) + "-data");
			Directory.CreateDirectory(dir);
			return dir;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		static void Load()
		{
			file = Environment.GetEnvironmentVariable("COSMOBATTLES_PREFS");
			if (string.IsNullOrEmpty(file))
				file = "cosmobattles-prefs.txt";
			values = new Dictionary<string, object>();
			if (!File.Exists(file))
				return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				if (parts[0] == "i")
					values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (parts[0] == "f")
					values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else
					values[key] = value;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
