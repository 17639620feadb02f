// Stand-in for NGUI's UIButtonMessage: on its trigger it sends functionName to target (or to its own
// GameObject) with the clicked GameObject, as NGUI does. The host delivers OnClick/OnPress/... through SendMessage.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		// A disabled button takes no input, so its messages are not sent (NGUI turns its collider off).
		UIButton button = GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return;
		if (target == null) target = gameObject;

		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
