using UnityEngine;

/// <summary>PvP match panel.</summary>
public class CChildPvpMatchUI : CChildUI
{
	/// <summary>Redraws the ticket counts shown on the panel.</summary>
	public void ResetDisplayTicket()
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
			pGrids[i].UpdateAllCellData();
	}

	/// <summary>Drop sets with the higher index (the better reward) first.</summary>
	public static int SortByOrderDescReward(stDropSet a, stDropSet b)
	{
		return b.iIndex.CompareTo(a.iIndex);
	}
}
