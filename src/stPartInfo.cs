/// <summary>Table row of an equipment part item (item table).</summary>
public class stPartInfo
{
	public int iIndex;
	public string strName;
	public int iCodeName;
	public string strIcon;
	public int iSellPrice;
	public string strOption;
	public int iCodeOption;
	public string strExplain;
	public int iCodeExplain;
	public int iCharacterIndex;
	public byte btGrade;
}
