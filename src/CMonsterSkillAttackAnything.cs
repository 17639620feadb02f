/*
 * Sets the monster's attack target to anything and resets its follow target index to 0, then ends
 * itself on the first Update.
 */
using UnityEngine;

public class CMonsterSkillAttackAnything : CMonsterSkill
{
	public CMonsterSkillAttackAnything()
		: base()
	{
	}

	public override void Start()
	{
		m_pUnit.pMonsterInfo.eAttackTarget = CMonsterInfo.e_AttackTarget.anything;
		m_pUnit.pMonsterInfo.iFollowTargetIndex = 0;
	}

	public override void Update()
	{
		OnDestroy();
	}
}
