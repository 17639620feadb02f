using UnityEngine;

/// <summary>The on-screen move stick: position is the stick's offset (-1..1 on each axis, set by drags), tapCount the touches on it.</summary>
public class UIJoystick : MonoBehaviour
{
	public Vector2 position = Vector2.zero;
	public int tapCount = 0;
	public bool centerOnPress = true;
	public float fadeOutAlpha = 0.2f;
	public float fadeOutDelay = 1f;

	// The stick's reach on screen, in pixels: a drag that far pushes it to its rim.
	const float RADIUS = 40f;

	// A touch moved on the stick (NGUI's UICamera sends the move since the last one): the stick goes with it, never past its rim.
	void OnDrag(Vector2 v2Delta)
	{
		position += v2Delta / RADIUS;
		if (position.magnitude > 1f)
			position = position.normalized;
	}

	void OnPress(bool bPressed)
	{
		tapCount = bPressed ? tapCount + 1 : 0;
		if (bPressed == false)
			position = Vector2.zero;
	}
}
