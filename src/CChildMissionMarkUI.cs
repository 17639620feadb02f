using UnityEngine;

/// <summary>Mission (quest) list panel.</summary>
public class CChildMissionMarkUI : CChildUI
{
	/// <summary>Redraws the lists of this panel from their data.</summary>
	public void ResetDisplay()
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
			pGrids[i].UpdateAllCellData();
	}
}
