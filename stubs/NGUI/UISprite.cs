// Stand-in for NGUI: UISprite, a widget showing one sprite of an atlas by name.
using melritec.unity.NGUI.UI.Components;

namespace melritec.unity.NGUI.UI
{
	public class UISprite : UIWidget
	{
		public string spriteName;
	}
}
