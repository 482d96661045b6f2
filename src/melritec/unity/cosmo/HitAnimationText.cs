using UnityEngine;
using melritec.unity.iTweens;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Tweening;

namespace melritec.unity.cosmo
{
	// Text popping up over an object ("-50", a bonus name): rises, fades and goes away.
	// Expects child 0 with a UILabel (its colour is set by the caller).
	public class HitAnimationText : MonoBehaviour
	{
		// Seconds the text is shown
		public float lifeTime = 1f;
		// How far it rises meanwhile
		public float rise = 1f;

		public void SetObject(Vector3 pos, string text)
		{
			transform.position = pos;
			transform.GetChild(0).GetComponent<UILabel>().text = text;
			iTween.MoveTo(gameObject, pos + Vector3.up * rise, lifeTime);
			TweenAlpha.Begin(transform.GetChild(0).gameObject, lifeTime, 0f);
			// The destroy delay equals both tween durations, so the object goes away as the text
			// finishes rising and fading.
			Destroy(gameObject, lifeTime);
		}
	}
}
