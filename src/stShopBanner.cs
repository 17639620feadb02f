/// <summary>Table row of a shop banner: the UI it shows and the function it calls, per language.</summary>
public class stShopBanner
{
	public int iIndex;
	public string strUI;
	public string strFuntion;
	public COptionControl.E_LANG eLang;
}
