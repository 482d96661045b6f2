// Stand-in for NGUI: UIWidget, the base of every drawn widget (colour, alpha, material).
using UnityEngine;

namespace melritec.unity.NGUI.UI.Components
{
	public class UIWidget : MonoBehaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		public Material material;

		// NGUI keeps the widget's alpha in its colour
		public float alpha
		{
			get { return color.a; }
			set { color.a = value; }
		}

		// Sprites take their atlas pixel size here; there is no atlas, so the widget keeps its scale.
		public virtual void MakePixelPerfect()
		{
		}
	}
}
