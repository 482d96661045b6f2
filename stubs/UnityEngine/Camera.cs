// Stand-in for the Unity engine: Camera, a perspective or orthographic projection from its transform.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public bool orthographic;
		public float orthographicSize = 5;
		// Viewport rectangle on the screen, in fractions of it.
		public Rect rect = new Rect(0, 0, 1, 1);

		public float fov
		{
			get { return fieldOfView; }
			set { fieldOfView = value; }
		}

		public float aspect { get { return pixelRect.width / pixelRect.height; } }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		// The first enabled camera tagged MainCamera on an active object, else the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled)
						continue;
					if (c.gameObject.tag == "MainCamera")
						return c;
					if (first == null)
						first = c;
				}
				return first;
			}
		}

		public static Camera mainCamera { get { return main; } }

		// Copies the settings and the transform's position and rotation, as Unity does.
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		// Half height and half width of the view at distance 1 (perspective) or in world units (orthographic).
		void HalfSize(out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			halfW = halfH * aspect;
		}

		// Viewport point (0..1, z = distance along the view direction) to world.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hw, hh;
			HalfSize(out hw, out hh);
			float sx = (v.x * 2 - 1) * hw, sy = (v.y * 2 - 1) * hh;
			if (!orthographic)
			{
				sx *= v.z;
				sy *= v.z;
			}
			return transform.position + transform.rotation * new Vector3(sx, sy, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hw, hh;
			HalfSize(out hw, out hh);
			float sx = c.x / hw, sy = c.y / hh;
			if (!orthographic)
			{
				sx /= c.z;
				sy /= c.z;
			}
			return new Vector3((sx + 1) / 2, (sy + 1) / 2, c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Rect pr = pixelRect;
			return ViewportToWorldPoint(new Vector3((s.x - pr.x) / pr.width, (s.y - pr.y) / pr.height, s.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Rect pr = pixelRect;
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
		}

		// Ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}
	}
}
