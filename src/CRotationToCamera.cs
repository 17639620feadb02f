using UnityEngine;

/// <summary>Keeps a billboard (shadow, name plate) turned toward lookingCamera.</summary>
public class CRotationToCamera : MonoBehaviour
{
	public Camera lookingCamera = null;

	void LateUpdate()
	{
		if (lookingCamera != null)
			transform.rotation = lookingCamera.transform.rotation;
	}
}
