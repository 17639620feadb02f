/// <summary>One arena comment as the chaos match reply lists it.</summary>
public class stPvpComment
{
	public long lIndex;
	public long lUserSeq;
	public string strNick;
	public string strComment;
}
