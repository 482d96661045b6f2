// The start's construction helpers: plain objects, buttons, labels, prefabs and blank placeholder art.
using System;
using UnityEngine;
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.UI;

namespace CosmoBattles.Host
{
	public static class Build
	{
		// A plain object, child of parent when given, at the parent's origin with local scale one (as the inspector holds it).
		public static GameObject Obj(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
			}
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}

		// A new child object holding one component.
		public static T Add<T>(string name, GameObject parent) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		// A button: UIButtonClick with its param, a UITexture (with its own material) for its picture and a BoxCollider for taps.
		public static UIButtonClick Button(string name, GameObject parent, int param = 0)
		{
			GameObject go = Obj(name, parent);
			UITexture t = go.AddComponent<UITexture>();
			t.material = Mat(name);
			go.AddComponent<BoxCollider>();
			UIButtonClick b = go.AddComponent<UIButtonClick>();
			b.param = param;
			return b;
		}

		public static UILabel Label(string name, GameObject parent, string text = "")
		{
			UILabel l = Add<UILabel>(name, parent);
			l.material = Mat(name);
			l.text = text;
			return l;
		}

		public static UITexture Texture(string name, GameObject parent)
		{
			UITexture t = Add<UITexture>(name, parent);
			t.material = Mat(name);
			t.mainTexture = Tex(name);
			return t;
		}

		// A template built without its scripts waking (Player.BeginPrefab/EndPrefab).
		public static GameObject Prefab(Func<GameObject> build)
		{
			Player.BeginPrefab();
			GameObject root = build();
			Player.EndPrefab(root);
			return root;
		}

		// Blank placeholder art and sound, each with a name.
		public static Texture2D Tex(string name)
		{
			Texture2D t = new Texture2D(1, 1);
			t.name = name;
			return t;
		}

		public static Material Mat(string name)
		{
			Material m = new Material(Shader.Find("Diffuse"));
			m.name = name;
			return m;
		}

		public static AudioClip Clip(string name, float length)
		{
			return new AudioClip(name, length);
		}

		public static AnimationClip Anim(string name, float length)
		{
			return new AnimationClip(name, length);
		}
	}
}
