// The start's construction helpers: plain objects, buttons, labels, prefabs and blank placeholder art.
using System;
using System.Collections.Generic;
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

		// The scene's main camera (tag MainCamera) at pos.
		public static Camera MainCamera(string name, GameObject parent, Vector3 pos)
		{
			Camera cam = Add<Camera>(name, parent);
			cam.gameObject.tag = "MainCamera";
			cam.transform.position = pos;
			return cam;
		}

		// A mesh child with its own material.
		public static MeshRenderer Mesh(string name, GameObject parent)
		{
			MeshRenderer r = Add<MeshRenderer>(name, parent);
			r.gameObject.AddComponent<MeshFilter>();
			r.sharedMaterial = Mat(name);
			return r;
		}

		// An Animation with its clips (name, length pairs; the first is the default) and, when named, a mesh child.
		public static void Anim(GameObject go, string mesh, params object[] clips)
		{
			Animation a = go.AddComponent<Animation>();
			for (int i = 0; i < clips.Length; i += 2)
				a.AddClip(new AnimationClip((string)clips[i], (float)clips[i + 1]), (string)clips[i]);
			a.clip = a[(string)clips[0]].clip;
			if (mesh != null)
				Mesh(mesh, go);
		}

		// A template built without its scripts waking (Player.BeginPrefab/EndPrefab).
		public static GameObject Prefab(Func<GameObject> build)
		{
			Player.BeginPrefab();
			GameObject root = build();
			Player.EndPrefab(root);
			return root;
		}

		static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

		// A template built once; again after Player.Reset destroyed it.
		public static GameObject Cached(string key, Func<GameObject> build)
		{
			GameObject go;
			if (!cache.TryGetValue(key, out go) || go == null)
				cache[key] = go = Prefab(build);
			return go;
		}

		// A cached template: an object of that name with one component.
		public static GameObject Cached<T>(string name) where T : Component
		{
			return Cached(name, () => Add<T>(name, null).gameObject);
		}

		// A cached template that is only a placeholder picture.
		public static GameObject Picture(string name)
		{
			return Cached(name, () => Texture(name, null).gameObject);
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
	}
}
