/*
 * Start and Update both do nothing, so this skill has an effect only if other code checks whether
 * the unit holds it. It stays until something else destroys it.
 */
using UnityEngine;

public class CMonsterSkillMapSkillImmune : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillMapSkillImmune()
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
