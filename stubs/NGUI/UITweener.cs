// Stand-in for NGUI's UITweener and TweenScale: the tween runs on the engine's Update over `duration`
// seconds after `delay`, in its style (Once / Loop / PingPong); a Once tween stops at its end and calls onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	protected virtual void Start() { Update(); }

	protected void Update()
	{
		// NGUI's default: tweens ignore the time scale.
		float delta = Time.unscaledDeltaTime;
		float time = Time.unscaledTime;

		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		// NGUI passes the factor through the tween's method and animationCurve before applying it;
		// here it is used as is, so every tween runs linearly.
		mFactor += (duration == 0f) ? 1f : amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor, true);
			enabled = false;
			if (current == null)
			{
				current = this;
				// Only onFinished runs here; NGUI also sends callWhenFinished to eventReceiver.
				EventDelegate.Execute(onFinished);
				current = null;
			}
		}
		else OnUpdate(mFactor, false);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = (amountPerDelta < 0f) ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}
