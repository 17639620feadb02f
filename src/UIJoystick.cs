using UnityEngine;

/// <summary>The on-screen move stick: position is the stick's offset (-1..1 on each axis), tapCount the touches on it.</summary>
public class UIJoystick : MonoBehaviour
{
	public Vector2 position = Vector2.zero;
	public int tapCount = 0;
	public bool centerOnPress = true;
	public float fadeOutAlpha = 0.2f;
	public float fadeOutDelay = 1f;

	void OnPress(bool bPressed)
	{
		tapCount = bPressed ? tapCount + 1 : 0;
		if (bPressed == false)
			position = Vector2.zero;
	}
}
