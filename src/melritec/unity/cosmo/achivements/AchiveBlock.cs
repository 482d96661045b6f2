/*
 * Holds the widgets of one achievement entry and fades them as a group. Fade runs an iTween value
 * tween that calls ChangeValues by name on each update, and ChangeValues copies the value into the
 * alpha of nine widgets.
 */
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.UI;
using melritec.unity.iTweens;
using UnityEngine;

namespace melritec.unity.cosmo.achivements
{
	public class AchiveBlock : MonoBehaviour
	{
		public UITexture mainIcon;
		public UITexture icon;
		public UITexture progressBar;
		public UILabel achiveName;
		public UILabel desc;
		public UILabel progressPercent;
		public UILabel open;
		public UITexture openIcon;
		public int index;
		public UITexture body;
		public UITexture progressBarBG;
		
		public void ChangeValues(float a)
		{
			mainIcon.alpha = a;
			achiveName.alpha = a;
			desc.alpha = a;
			open.alpha = a;
			openIcon.alpha = a;
			progressPercent.alpha = a;
			progressBar.alpha = a;
			body.alpha = a;
			progressBarBG.alpha = a;
		}
		
		/// <summary>
		/// vFrom and vTo are alpha values, so 0 to 1 fades in and 1 to 0 fades out, over speed
		/// seconds.
		/// </summary>
		public void Fade(int vFrom, int vTo, float speed)
		{
			iTween.ValueTo(gameObject, iTween.Hash("from",vFrom, "to",vTo, "time",speed,
			 "onUpdate", "ChangeValues"));
		}
		
		void Start ()
		{
		}
	}
}
