/// <summary>Table row of a costume (skin).</summary>
public class stSkinInfo
{
	public int iIndex;
	public int iCodeName;
	public string strModel;
	public int iSkinIndex;
	public int iCharacterIndex;
	public string strIcon;
}
