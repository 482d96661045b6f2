// Stand-in for NGUI: UISlider (a 0..1 value with a change callback) and UIButtonSound (the click-sound volume).
using UnityEngine;

namespace melritec.unity.NGUI.Interaction
{
	public class UISlider : MonoBehaviour
	{
		public delegate void OnValueChange(float val);

		public OnValueChange onValueChange;
		public Transform foreground;
		public Transform thumb;
		public float rawValue = 1f;

		// Setting clamps to 0..1 and, on a change, raises onValueChange with the new value (as NGUI does).
		public float sliderValue
		{
			get { return rawValue; }
			set
			{
				float v = value < 0.001f ? 0f : (value > 1f ? 1f : value);
				if (v == rawValue)
					return;
				rawValue = v;
				if (onValueChange != null)
					onValueChange(v);
			}
		}
	}

	public class UIButtonSound : MonoBehaviour
	{
		public static float volumeAll = 1f;
	}
}
