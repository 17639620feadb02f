/*
 * Plain data row holding tank, dealer, percent and formation values per index and map type.
 */
using UnityEngine;

public class cBotMix {

	public byte btIndex;
	public stMapInfo.e_Type eType;
	public byte btTank;
	public byte btDealer;
	public byte btPercent;
	public e_TeamFormation eTeamFormation;
	
}
