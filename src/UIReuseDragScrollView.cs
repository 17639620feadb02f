using UnityEngine;

/// <summary>Marks a cell widget whose drags scroll the UIReuseScrollView above it.</summary>
public class UIReuseDragScrollView : MonoBehaviour
{
	public UIReuseScrollView scrollView = null;
}
