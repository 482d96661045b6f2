using System.Collections.Generic;
using System.IO;
using UnityEngine;
using melritec.unity.NGUI.UI;

namespace melritec.unity.cosmo
{
	// The game's texts, and the names of the pictures with text on them, in the player's language.
	// Texts come from Assets/Resources/Localization.txt, embedded in the program as the resource "Localization.txt":
	// a first line "key<TAB>english<TAB>russian" naming the columns by Languages, then one line per key ("#" = comment).
	// "\n" in a text is a line break. An empty cell falls back to english, a missing key to the key itself.
	public static class LocalizationManager
	{
		// The order is the order of the language buttons in the options window (Music).
		public enum Languages
		{
			/// <summary>
			/// These values are stored as ints in PlayerPrefs and used as indexes into texts, so
			/// reordering them changes a saved choice.
			/// </summary>
			russian,
			english,
			zh,
		}

		public static Languages defaultLanguage = Languages.english;

		private static Dictionary<string, string>[] texts;
		private static Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		// The chosen language (a Languages value), kept in PlayerPrefs "currentLanguage".
		public static int CurrentLanguage
		{
			get { return PlayerPrefs.GetInt("currentLanguage", (int)defaultLanguage); }
			// Any int is accepted here, but it must be a Languages value because GetText uses it
			// as an index into texts.
			set { PlayerPrefs.SetInt("currentLanguage", value); }
		}

		private static Languages CurrentLang
		{
			get { return (Languages)CurrentLanguage; }
		}

		public static string GetText(string key)
		{
			// Loading happens once. If the resource is missing, texts stays allocated but empty,
			// so every key returns itself and loading is not retried.
			if (texts == null)
				Load();
			string text;
			if (texts[(int)CurrentLang].TryGetValue(key, out text))
				return text;
			if (texts[(int)Languages.english].TryGetValue(key, out text))
				return text;
			return key;
		}

		// The picture of that name in the current language ("<key>_<language>"). There is no art:
		// it is a blank placeholder texture with that name, the same object on every call.
		public static Texture GetTexture(string key)
		{
			// The enum name is used as the suffix, so "logo" in russian becomes "logo_russian".
			string name = key + "_" + CurrentLang;
			Texture tex;
			if (!textures.TryGetValue(name, out tex))
			{
				// One texture is cached per name and never released, so switching language creates
				// another one.
				tex = new Texture2D(1, 1);
				tex.name = name;
				textures[name] = tex;
			}
			return tex;
		}

		// The atlas sprite of that prefix in the current language, e.g. "Title - Pause_p_english".
		public static void GetSprite(UISprite target, string prefix)
		{
			// No separator is added here, unlike GetTexture, so the prefix must end with its own
			// "_".
			target.spriteName = prefix + CurrentLang;
		}

		private static void Load()
		{
			// There is one dictionary per enum value; indexing by (int)Languages relies on the
			// values being 0, 1, 2 in order.
			texts = new Dictionary<string, string>[System.Enum.GetValues(typeof(Languages)).Length];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = new Dictionary<string, string>();

			Stream stream = typeof(LocalizationManager).Assembly.GetManifestResourceStream("Localization.txt");
			if (stream == null)
			{
				Log.error("LocalizationManager: resource Localization.txt not found");
				return;
			}
			using (StreamReader reader = new StreamReader(stream))
			{
				// Column 0 is the key, and the other header cells must be exact, case-sensitive
				// Languages names, or Enum.Parse throws.
				string[] columns = reader.ReadLine().Split('\t');
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					string[] cells = line.Split('\t');
					// Cells beyond the header are ignored. A short row leaves the missing
					// languages to the english fallback.
					for (int c = 1; c < cells.Length && c < columns.Length; c++)
					{
						if (cells[c].Length == 0)
							continue;
						Languages lang = (Languages)System.Enum.Parse(typeof(Languages), columns[c]);
						// If a key appears again further down the file, the later value overwrites
						// the earlier one.
						texts[(int)lang][cells[0]] = cells[c].Replace("\\n", "\n");
					}
				}
			}
		}
	}
}
