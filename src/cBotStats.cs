/*
 * Plain data row of per-level, per-map-type bot combat values: attack, defence, HP, critical and
 * speed figures.
 */
using UnityEngine;

public class cBotStats {

	public byte btLevel;
	public stMapInfo.e_Type eType;
	public float fAttack;
	public float fDefence;
	public float fHP;
	public float fCriticalPercent;
	public float fCriticalAttack;
	public float fAttackSpeed;
	public float fMoveSpeed;
	
}
