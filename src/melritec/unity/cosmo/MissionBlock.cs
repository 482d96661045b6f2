/*
 * Holds references to one mission entry's UI widgets and its three reward values, for other code
 * to fill and read.
 */
using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{
	public class MissionBlock : MonoBehaviour
	{
		public GameObject icon;
		public UITexture missionClose;
		public UITexture star;
		public UILabel mission;
		public UILabel black;
		public UILabel number;
		public UILabel x;
		public GameObject activeIcon;
		public UIButtonClick passiveIcon;
		public int[] reward = new int[3];
	}
}
