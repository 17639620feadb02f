// Stand-in for NGUI's UIPanel, UIScrollView, SpringPanel, UIDragScrollView, UIDragObject and UIGrid:
// nothing is drawn or clipped; positions and sizes the game sets are kept; UIGrid lists its real children.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth = 0;
	public float width = 0f;
	public float height = 0f;

	public Vector2 GetViewSize() { return new Vector2(width, height); }

	// Nothing is clipped here, so every point is inside the panel.
	public bool IsVisible(Vector3 worldPos) { return true; }
}

public class UIScrollView : MonoBehaviour
{
	public Vector3 lastPos = Vector3.zero;

	public void MoveAbsoluteUser(Vector3 absolute) { lastPos = absolute; }

	public void RestrictWithinBoundsForce() { }
}

public class SpringPanel : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour { }

public class UIDragObject : MonoBehaviour { }

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	public bool repositionNow = false;
	public bool mSortReserve = false;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	public int GetChildCount() { return GetChildList().Count; }

	// Nothing is laid out on screen here.
	public void Reposition() { repositionNow = false; }

	void Update() { if (repositionNow) Reposition(); }
}
