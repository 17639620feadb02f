using System.Collections.Generic;

/// <summary>One row of a stage ranking: the player (or guild), the ranked value and its team.</summary>
public class stStageRank
{
	public int iRank;
	public long lUserSeq;
	public string strNick = string.Empty;
	public string strCountry = string.Empty;
	public int iEmblem;
	public long lValue;
	public byte btDifficult;
	public long lGuildSeq;
	public string strName = string.Empty;
	public string strGuildMark = "00";
	public List<int> lstCharacter = new List<int>();
}
