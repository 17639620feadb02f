using UnityEngine;

/// <summary>Training (hunters and items) panel.</summary>
public class CChildTrainingUI : CChildUI
{
	/// <summary>Redraws every training list.</summary>
	public void ResetDisplayAll()
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
			pGrids[i].UpdateAllCellData();
	}

	/// <summary>Redraws the training item cells.</summary>
	public void ResetDisplayItem()
	{
		UIReuseScrollViewCell[] pCells = GetComponentsInChildren<UIReuseScrollViewCell>(true);
		for (int i = 0; i < pCells.Length; i++)
		{
			if (pCells[i] is CReuseCellUITrainingItemElement && pCells[i].m_CellData != null)
				pCells[i].UpdateData();
		}
	}
}
