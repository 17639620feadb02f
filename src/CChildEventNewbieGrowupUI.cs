using UnityEngine;

/// <summary>Newbie growth event panel.</summary>
public class CChildEventNewbieGrowupUI : CChildUI
{
	/// <summary>Redraws the lists of this panel from their data.</summary>
	public void ResetDisplay()
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
			pGrids[i].UpdateAllCellData();
	}
}
