using System.Collections.Generic;

/// <summary>Table row of a rune (item table); lstRuneOption holds its typeN/valueN options.</summary>
public class stRuneInfo
{
	public int iIndex;
	public string strName;
	public int iCodeName;
	public CItem.e_ItemPart ePart;
	public CItem.e_Grade eGrade;
	public string strIcon;
	public int iSellPrice;
	public int iCodeOption;
	public string strExplain;
	public int iCodeExplain;
	public float fUpgradeState;
	public int iLevelExp;
	public int iUseExp;
	public int iUpgradePrice;
	public int iMixPrice;
	public List<stRuneOption> lstRuneOption = new List<stRuneOption>();
}
