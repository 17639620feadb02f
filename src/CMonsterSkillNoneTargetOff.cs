/*
 * Start destroys only this skill, and Update does nothing. Unlike the other off skills here, it
 * does not look up or destroy a matching on skill.
 */
using UnityEngine;

public class CMonsterSkillNoneTargetOff : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillNoneTargetOff()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		OnDestroy();
	}


	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		return;
	}
}
