/// <summary>Table row of an etc item (item table).</summary>
public class stEtcInfo
{
	public int iIndex;
	public string strName;
	public int iCodeName;
	public string strIcon;
	public string strIcon2;
	public int iSellPrice;
	public string strOption;
	public int iCodeOption;
	public string strExplain;
	public int iCodeExplain;
	public e_SubType eSubType;
	public int iItemPackage;
	public int iLinkGroup;
	public byte btEtcType;
	public float fEtcValue;
	public int iEtcTime;
	public byte btGrade;
	public bool bServer;

	/// <summary>
	/// Kinds an etc item can have; none is the default for rows without one, and max comes after
	/// the last kind, so its value is the count of kinds.
	/// </summary>
	public enum e_SubType
	{
		none = 0,
		potion,
		inven_gacha,
		shop_gacha,
		item_package,
		max,
	}
}
