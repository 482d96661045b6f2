// Stand-in for NGUI: UILabel, a text widget.
using System;
using UnityEngine;
using melritec.unity.NGUI.UI.Components;

namespace melritec.unity.NGUI.UI
{
	public class UILabel : UIWidget
	{
		public enum Effect
		{
			None,
			Shadow,
			Outline,
		}

		public string text = "";
		public Effect effectStyle = Effect.None;
		public Vector2 effectDistance = new Vector2(1f, 1f);

		// Printed size in font-size units: no font metrics here, so a glyph is taken as half as wide as tall.
		public Vector2 relativeSize
		{
			get
			{
				string[] lines = (text ?? "").Split('\n');
				int longest = 0;
				foreach (string line in lines)
					longest = Math.Max(longest, line.Length);
				return new Vector2(longest * 0.5f, lines.Length);
			}
		}
	}
}
