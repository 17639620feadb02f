// Stand-in for NGUI's UIInput, UIProgressBar, UISlider and UIToggle: values are kept; changes and
// submits run the onChange / onSubmit delegates as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			UIInput prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			Notify();
		}
	}

	void Notify()
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}

	// NGUI reports the starting value once when the bar starts.
	protected void Start() { Notify(); }
}

public class UISlider : UIProgressBar { }

public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	// Toggles of one group (other than 0) are radio buttons: turning one on turns the others off.
	public int group = 0;
	bool mValue = false;

	public bool value { get { return mValue; } set { Set(value, true); } }

	// Sets the state even when it is already the same, and reports it.
	public bool valueForce { get { return mValue; } set { Set(value, false); } }

	// A click turns the box over, as NGUI's does (a grouped box only on); the game's radio rows then clear the others.
	void OnClick() { if (group == 0 || !value) value = !value; }

	void Set(bool state, bool onlyOnChange)
	{
		if (onlyOnChange && mValue == state) return;
		mValue = state;
		if (state && group != 0)
			foreach (UIToggle pOther in FindObjectsOfType<UIToggle>())
				if (pOther != this && pOther.group == group)
					pOther.value = false;
		EventDelegate.Execute(onChange);
	}
}
