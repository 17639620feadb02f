// Stand-in for NGUI's UICamera and NGUITools: the camera that takes the UI's touches, Notify (SendMessage to an
// active object) and DestroyChildren.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;

	void Awake()
	{
		if (currentCamera == null) currentCamera = GetComponent<Camera>();
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

public static class NGUITools
{
	public static void DestroyChildren(this Transform t)
	{
		while (t.childCount != 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}
}
