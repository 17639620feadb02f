/// <summary>Table row of a pet item (item table).</summary>
public class stItemPetInfo
{
	public int iIndex;
	public int iCodeName;
	public string strIcon;
	public int iCodeExplain;
	public int iPetIndex;
	public int iCodeOption;
	public int iSellPrice;
}
