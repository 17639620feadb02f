/// <summary>One game server of the server list.</summary>
public class stServerInfo
{
	public int iIndex;
	public int iNameCode;
	public string strName;
	public string strAddress;
	public string strCountry;
	public string strSaveFile;
	public string strSaveFileRetail;
	public byte btOrder;
	public byte btDefault;
	public bool bActive;
}
