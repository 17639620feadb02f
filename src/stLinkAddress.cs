/// <summary>Table row of an outside link (language table, link).</summary>
public class stLinkAddress
{
	public int iIndex;
	public byte btType;
	public string strCode;
	public string strIcon;
	public string strAddress;
}
