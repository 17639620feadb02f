/*
 * Sets the attack target to player and resets the follow target index to 0, then ends itself on
 * the first Update.
 */
using UnityEngine;

// 플레이어 유닛을 타겟으로 바꾼다.
public class CMonsterSkillAttackPlayer : CMonsterSkill
{
	public CMonsterSkillAttackPlayer()
		: base()
	{
	}

	public override void Start()
	{
		m_pUnit.pMonsterInfo.eAttackTarget = CMonsterInfo.e_AttackTarget.player;
		m_pUnit.pMonsterInfo.iFollowTargetIndex = 0;
	}

	public override void Update()
	{
		OnDestroy();
	}
}
