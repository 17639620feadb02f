/// <summary>Table row of a comic episode: the stage it opens at and its page name per language.</summary>
public class cComic
{
	public int iIndex;
	public int iStage;
	public string KOR;
	public string ENG;
	public string JPN;
	public string CHI;
	public string TAI;
	public string THA;
}
