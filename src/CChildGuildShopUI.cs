using UnityEngine;

/// <summary>Guild shop panel.</summary>
public class CChildGuildShopUI : CChildUI
{
	/// <summary>Redraws the shop lists; bResetPosition also scrolls them back to the first item.</summary>
	public void ResetDisplay(bool bResetPosition)
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
		{
			if (bResetPosition)
				pGrids[i].m_iScrollStart = 0;
			pGrids[i].UpdateAllCellData();
		}
	}
}
