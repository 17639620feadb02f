/// <summary>Table row of a talk line (tutorial table, talk); a value, so an unset step reads as empty (COpeningUI).</summary>
public struct stTalk
{
	public int iIndex;
	public e_Action eAction;
	public int iActionNo;
	public string strName;
	public string strText;
	public int iCharacter;
	public int iNameCode;
	public int iTextCode;
	public string strPos;
	public string strBGAtlas;
	public string strBGSprite;
	public string strTalkBox;
	public float fDelay;

	public enum e_Action
	{
		none = 0,
		talk,
	}
}
