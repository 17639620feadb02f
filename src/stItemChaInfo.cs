/// <summary>Table row of a character item (item table).</summary>
public class stItemChaInfo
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
	public int iCharacterPart;
	public byte btGrade;
}
