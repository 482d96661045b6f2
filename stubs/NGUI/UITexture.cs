// Stand-in for NGUI: UITexture, a widget drawing one texture through its material.
using UnityEngine;
using melritec.unity.NGUI.UI.Components;

namespace melritec.unity.NGUI.Use
{
	public class UITexture : UIWidget
	{
		public Texture texture;

		// The texture is the material's main texture when there is a material (as NGUI does).
		public Texture mainTexture
		{
			get { return material != null ? material.mainTexture : texture; }
			set
			{
				texture = value;
				if (material != null)
					material.mainTexture = value;
			}
		}
	}
}
