using UnityEngine;

/// <summary>
/// Plain data record holding a mastery value for each of ten bots, plus a sum and the map type it
/// applies to.
/// </summary>
public class cBotMastery {

	public int iSum;
	public stMapInfo.e_Type eType;
	public int iBot1; // 캐릭1
	public int iBot2; // 캐릭2
	public int iBot3; // 캐릭3
	public int iBot4; // 캐릭4
	public int iBot5; // 캐릭5
	public int iBot6; // 캐릭6
	public int iBot7; // 캐릭7
	public int iBot8; // 캐릭8
	public int iBot9; // 캐릭9
	public int iBot10; // 캐릭10
	
}
