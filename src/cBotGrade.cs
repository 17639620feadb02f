using UnityEngine;

/// <summary>
/// Plain data record holding the grade of each of ten bots, plus a sum and the map type it applies
/// to.
/// </summary>
public class cBotGrade {
	public byte btSum;
	public stMapInfo.e_Type eType;
	public byte btBot1; // 캐릭1 등급
	public byte btBot2; // 캐릭2 등급
	public byte btBot3; // 캐릭3 등급
	public byte btBot4; // 캐릭4 등급
	public byte btBot5; // 캐릭5 등급
	public byte btBot6; // 캐릭6 등급
	public byte btBot7; // 캐릭7 등급
	public byte btBot8; // 캐릭8 등급
	public byte btBot9; // 캐릭9 등급
	public byte btBot10; // 캐릭10 등급
	
}
