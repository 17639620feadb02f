/*
 * Holds one item-group row from the item table; lstItem is created empty with each row, so a
 * loader can add to it without a null check.
 */
using System.Collections.Generic;

/// <summary>Table row of an item group (item table).</summary>
public class stGroupInfo
{
	public int iIndex;
	public string strName;
	public int iCodeName;
	public string strIcon;
	public string strIcon2;
	public string strOption;
	public int iCodeOption;
	public string strExplain;
	public int iCodeExplain;
	public byte btGrade;
	public byte btSmelt;
	public int iSellPrice;
	public List<int> lstItem = new List<int>();
}
