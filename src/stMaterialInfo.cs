/// <summary>Table row of a material item (item table).</summary>
public class stMaterialInfo
{
	public int iIndex;
	public int iCodeName;
	public int iCodeName2;
	public int iCodeOption;
	public int iCodeExplain;
	public string strIcon;
	public byte btGroup;
	public byte btGrade;
	public int btSmelt;
	public int iCharacterIndex;
	public int iSellPrice;
}
