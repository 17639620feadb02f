/*
 * A one-shot skill. Start destroys the unit's normalAttackImmune skill if it has one, then
 * destroys itself, leaving Update with nothing to do.
 */
using UnityEngine;

public class CMonsterSkillNormalAttackImmuneOff : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillNormalAttackImmuneOff()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		CMonsterSkill pSkill	= m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.normalAttackImmune);
		// Null means no immunity is active, and only the self-removal happens.
		if( pSkill != null )
		{
			pSkill.OnDestroy();
		}

		OnDestroy();
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
	}

}
