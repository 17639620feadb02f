using UnityEngine;

/// <summary>Special event panel.</summary>
public class CChildSpecialEventUI : CChildUI
{
	public void Start()
	{
		DisplayEvent();
	}

	/// <summary>Redraws the event lists.</summary>
	public void DisplayEvent()
	{
		UIReuseGrid[] pGrids = GetComponentsInChildren<UIReuseGrid>(true);
		for (int i = 0; i < pGrids.Length; i++)
			pGrids[i].UpdateAllCellData();
	}

	/// <summary>After a purchase the event is shown again with its new counts.</summary>
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
		DisplayEvent();
	}
}
