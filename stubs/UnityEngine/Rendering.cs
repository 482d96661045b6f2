// Stand-in for the Unity engine: renderers, meshes, materials, shaders, textures, GUI elements and gizmos (state only, no picture).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		// This renderer's own copy of its shared material, made on first use (a clone of the object makes its own).
		public Material material
		{
			get
			{
				if (sharedMaterial != null && sharedMaterial.owner != this)
				{
					Material m = new Material(sharedMaterial);
					m.name = sharedMaterial.name + " (Instance)";
					m.owner = this;
					sharedMaterial = m;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				if (value != null && value.owner == null)
					value.owner = this;
			}
		}

		// The box the object occupies in the world: a unit box under its transform.
		public Bounds bounds { get { return Bounds.OfLocalBox(transform, LocalCenter, LocalSize); } }

		protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		protected virtual Vector3 LocalSize { get { return Vector3.one; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

		protected override Vector3 LocalCenter { get { return localBounds.center; } }
		protected override Vector3 LocalSize { get { return localBounds.size; } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// This filter's own copy of its shared mesh, made on first use (as Renderer.material).
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh.owner != this)
				{
					Mesh m = new Mesh();
					m.name = sharedMesh.name + " Instance";
					m.uv = (Vector2[])sharedMesh.uv.Clone();
					m.owner = this;
					sharedMesh = m;
				}
				return sharedMesh;
			}
		}
	}

	public class Mesh : Object
	{
		public Vector2[] uv = new Vector2[0];
		internal MeshFilter owner;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		// One shader object per name, as Unity's are assets.
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		// The renderer whose own instance this is.
		internal Renderer owner;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get
			{
				Texture t;
				return m_Textures.TryGetValue("_MainTex", out t) ? t : null;
			}
			set { m_Textures["_MainTex"] = value; }
		}

		public Vector2 mainTextureOffset
		{
			get
			{
				Vector2 v;
				return m_Offsets.TryGetValue("_MainTex", out v) ? v : new Vector2(0, 0);
			}
			set { SetTextureOffset("_MainTex", value); }
		}

		// Properties that were set, and the colour and main texture every shader here has.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || m_Colors.ContainsKey(propertyName)
				|| m_Floats.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c))
				return c;
			return propertyName == "_Color" ? Color.white : Color.clear;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			m_Offsets[propertyName] = offset;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_Scales[propertyName] = scale;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
			bytes = System.Text.Encoding.UTF8.GetBytes(text);
		}

		public TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
			text = System.Text.Encoding.UTF8.GetString(bytes);
		}

		public string text { get; private set; }
		public byte[] bytes { get; private set; }
	}

	// Drawn at transform.position (fractions of the screen) offset by pixelInset (pixels), widened by localScale (fractions).
	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			float x = p.x * Screen.width - w / 2 + pixelInset.x, y = p.y * Screen.height - h / 2 + pixelInset.y;
			w += pixelInset.width;
			h += pixelInset.height;
			return screenPosition.x >= x && screenPosition.x < x + w && screenPosition.y >= y && screenPosition.y < y + h;
		}
	}

	public class GUIText : Behaviour
	{
		public Vector2 pixelOffset;
	}

	// Editor drawing aids; there is no picture, so drawing does nothing.
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
