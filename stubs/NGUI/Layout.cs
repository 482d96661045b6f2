// Stand-in for NGUI: layout components (UIPanel, UIAnchor, UIFont, UIViewport, UIRoot); they only hold their settings.
using UnityEngine;

namespace melritec.unity.NGUI.UI
{
	public class UIPanel : MonoBehaviour
	{
	}

	public class UIAnchor : MonoBehaviour
	{
		public Vector2 relativeOffset;
	}

	public class UIFont : MonoBehaviour
	{
		UIFont mReplacement;

		// A font replaced by itself has no replacement (as NGUI does).
		public UIFont replacement
		{
			get { return mReplacement; }
			set { mReplacement = value == this ? null : value; }
		}
	}

	public class UIViewport : MonoBehaviour
	{
		public float fullSize = 1f;
	}
}

namespace melritec.unity.NGUI.Use
{
	public class UIRoot : MonoBehaviour
	{
		public bool automatic = true;
		public int manualHeight = 800;
		public int minimumHeight = 320;
	}
}
