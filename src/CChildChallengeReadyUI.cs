using UnityEngine;

/// <summary>Challenge (PvP reward) ready panel.</summary>
public class CChildChallengeReadyUI : CChildUI
{
	/// <summary>Redraws the lists of this panel from their data.</summary>
	public void ResetDisplay()
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
			pGrids[i].UpdateAllCellData();
	}
}
