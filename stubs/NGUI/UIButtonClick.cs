// Stand-in for NGUI: UIButtonClick, melritec's button that raises its callbacks on a click.
using UnityEngine;

namespace melritec.unity.NGUI.Use
{
	public class UIButtonClick : MonoBehaviour
	{
		public delegate void MouseUpClickHeadler();

		public event MouseUpClickHeadler OnMouseUpClick;

		public int param;
		// param of the last clicked button
		public static int difficultyLevel;
		// set when a click went to the UI; the map input reads and resets it
		public static bool GUIClicked;

		// the scale a press animates the button toward; zero while no press is under way (clicks here are instant)
		Vector3 m_DestScale;

		public Vector3 GetM_DestScale()
		{
			return m_DestScale;
		}

		public void AddCallback(MouseUpClickHeadler callback)
		{
			OnMouseUpClick += callback;
		}

		// NGUI message: UICamera sends OnClick to the object whose collider got the released tap.
		void OnClick()
		{
			if (!enabled || !ActiveInHierarchy())
				return;
			GUIClicked = true;
			difficultyLevel = param;
			if (OnMouseUpClick != null)
				OnMouseUpClick();
		}

		bool ActiveInHierarchy()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (!t.gameObject.activeSelf)
					return false;
			return true;
		}
	}
}
