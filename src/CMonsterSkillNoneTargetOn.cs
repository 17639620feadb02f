/*
 * Start and Update are empty, so this skill matters only where other code checks whether the unit
 * has it. It remains until something destroys it.
 */
using UnityEngine;

public class CMonsterSkillNoneTargetOn : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillNoneTargetOn()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		return;
	}


	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		return;
	}
}
