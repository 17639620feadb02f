using UnityEngine;

/// <summary>The scroll view around a UIReuseGrid: keeps its scroll position and moves the grid's window of items.</summary>
public class UIReuseScrollView : MonoBehaviour
{
	public UIPanel panel = null;
	public UIProgressBar verticalScrollBar = null;
	public Vector3 lastPos = Vector3.zero;
	public Bounds bounds = new Bounds();

	private UIReuseGrid Grid()
	{
		return (UIReuseGrid)GetComponentInChildren(typeof(UIReuseGrid));
	}

	/// <summary>Moves the content to the given position and scrolls the grid's items to match.</summary>
	public void MoveAbsoluteUser(Vector3 v3Pos)
	{
		lastPos = v3Pos;
		UIReuseGrid pGrid = Grid();
		if (pGrid != null && pGrid.m_cellHeight > 0f)
		{
			pGrid.m_iScrollStart = Mathf.Max(0, Mathf.FloorToInt(v3Pos.y / pGrid.m_cellHeight) * Mathf.Max(1, pGrid.m_Column));
			pGrid.UpdateAllCellData();
		}
	}

	/// <summary>Follows the vertical scroll bar: value 0 shows the first items, 1 the last.</summary>
	public void UpdateScrollbars(bool bRecalculateBounds)
	{
		UIReuseGrid pGrid = Grid();
		if (pGrid == null || verticalScrollBar == null)
			return;
		int iRows = Mathf.CeilToInt((float)pGrid.MaxCellData / Mathf.Max(1, pGrid.m_Column));
		int iVisibleRows = Mathf.CeilToInt((float)pGrid.GetCellCount() / Mathf.Max(1, pGrid.m_Column));
		int iStartRow = Mathf.RoundToInt(Mathf.Max(0, iRows - iVisibleRows) * Mathf.Clamp01(verticalScrollBar.value));
		lastPos = new Vector3(lastPos.x, iStartRow * pGrid.m_cellHeight, lastPos.z);
		pGrid.m_iScrollStart = iStartRow * Mathf.Max(1, pGrid.m_Column);
		pGrid.UpdateAllCellData();
	}

	public void RestrictWithinBounds(bool bInstant)
	{
		RestrictWithinBoundsForce();
	}

	/// <summary>Keeps the scroll position inside the list.</summary>
	public void RestrictWithinBoundsForce()
	{
		UIReuseGrid pGrid = Grid();
		if (pGrid == null)
			return;
		if (lastPos.y < 0f)
			lastPos.y = 0f;
		pGrid.UpdateAllCellData();
	}
}
