using UnityEngine;
using melritec.unity.NGUI.Tweening;

namespace melritec.unity.cosmo
{
	// Icon of a bonus shown over the unit that got it (BonusManager.bonusIcons).
	// Its widgets (UISprite/UITexture/UILabel on it or its children) fade out with it.
	public class BonusInfo : MonoBehaviour
	{
		// Bonus this icon stands for
		public BonusInfoParam Type;
		// Seconds the icon takes to fade out
		public float fadeTime = 0.5f;

		// Fade the icon out and remove it
		public void Fadeout()
		{
			TweenAlpha.Begin(gameObject, fadeTime, 0f);
			// Destroy after the same fadeTime, so the object goes just as its alpha reaches 0.
			Destroy(gameObject, fadeTime);
		}
	}
}
