// Stand-in for NGUI: UITweener and the tweens src uses (TweenPosition, TweenAlpha), run in game time.
using System;
using UnityEngine;
using melritec.unity.NGUI.UI.Components;

namespace melritec.unity.NGUI.Tweening
{
	public abstract class UITweener : MonoBehaviour
	{
		public delegate void OnFinished(UITweener tween);

		public OnFinished onFinished;
		public float delay = 0f;
		public float duration = 1f;

		float mElapsed;

		// After delay, moves the factor from 0 to 1 over duration; at 1 calls onFinished and disables itself.
		protected void Update()
		{
			mElapsed += Time.deltaTime;
			if (mElapsed < delay)
				return;
			float factor = duration > 0f ? Math.Min((mElapsed - delay) / duration, 1f) : 1f;
			OnUpdate(factor, factor >= 1f);
			if (factor < 1f)
				return;
			if (onFinished != null)
				onFinished(this);
			enabled = false;
		}

		protected abstract void OnUpdate(float factor, bool isFinished);

		// Adds or reuses a tween of type T on go and plays it from the start (as NGUI's UITweener.Begin).
		public static T Begin<T>(GameObject go, float duration) where T : UITweener
		{
			T comp = go.GetComponent<T>();
			if (comp == null)
				comp = go.AddComponent<T>();
			comp.mElapsed = 0f;
			comp.duration = duration;
			comp.onFinished = null;
			comp.enabled = true;
			return comp;
		}
	}

	public class TweenPosition : UITweener
	{
		public Vector3 from;
		public Vector3 to;

		protected override void OnUpdate(float factor, bool isFinished)
		{
			transform.localPosition = from * (1f - factor) + to * factor;
		}
	}

	public class TweenAlpha : UITweener
	{
		public float from = 1f;
		public float to = 1f;

		// alpha of the widgets on the object and its children
		public float alpha
		{
			get { return GetComponentInChildren<UIWidget>().alpha; }
			set
			{
				foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
					w.alpha = value;
			}
		}

		protected override void OnUpdate(float factor, bool isFinished)
		{
			alpha = from * (1f - factor) + to * factor;
		}

		// Fades the widgets on go from their current alpha to alpha over duration.
		public static TweenAlpha Begin(GameObject go, float duration, float alpha)
		{
			TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
			comp.from = comp.alpha;
			comp.to = alpha;
			if (duration <= 0f)
			{
				comp.OnUpdate(1f, true);
				comp.enabled = false;
			}
			return comp;
		}
	}
}
