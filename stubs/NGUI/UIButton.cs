// Stand-in for NGUI's UIWidgetContainer, UIButtonColor and UIButton (with the game's pressed-state fields):
// keeps the values the game sets; a disabled button ignores presses and shows disabledColor.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
	public GameObject tweenTarget;
	public Color disabledColor = Color.grey;
	protected Color mDefaultColor;
	protected bool mInitDone = false;

	protected UIWidget TargetWidget()
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		return go.GetComponent<UIWidget>();
	}

	protected void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = TargetWidget();
		mDefaultColor = w != null ? w.color : Color.white;
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	public void UpdateColor(bool instant)
	{
		Init();
		UIWidget w = TargetWidget();
		if (w != null) w.color = isEnabled ? mDefaultColor : disabledColor;
	}
}

public class UIButton : UIButtonColor
{
	public bool bPressed = false;
	public float fPressedTime = 0f;
	public float fUnscaledPressedTime = 0f;
	bool mIsEnabled = true;

	/// <summary>
	/// NGUI keeps this by switching the button's collider on or off; here a flag holds it, and the
	/// colour changes at once, without a tween.
	/// </summary>
	public override bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled == value) return;
			mIsEnabled = value;
			UpdateColor(true);
		}
	}

	void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		bPressed = isPressed;
		if (isPressed)
		{
			fPressedTime = Time.time;
			fUnscaledPressedTime = Time.unscaledTime;
		}
	}
}
