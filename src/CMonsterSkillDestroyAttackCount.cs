/*
 * A one-shot skill. Start destroys whichever of the unit's normal, skill and all attack-count
 * skills it currently holds, then destroys itself, so Update has no work. A lookup returns null
 * when the unit lacks that count skill, and that case is skipped.
 */
using UnityEngine;

public class CMonsterSkillDestroyAttackCount : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillDestroyAttackCount()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		CMonsterSkill pSkill	= m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.normalAttackCount);
		if( pSkill != null )
		{
			pSkill.OnDestroy();
		}

		pSkill	= m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillAttackCount);
		if( pSkill != null )
		{
			pSkill.OnDestroy();
		}

		pSkill	= m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.allAttackCount);
		if( pSkill != null )
		{
			pSkill.OnDestroy();
		}

		// Self-removal runs whether or not any count skill was found.
		OnDestroy();
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
	}
}
