/*
 * In Start, fires the skill's missile at the nearest enemy if one with unit info exists, and kills
 * the monster itself unless it has already died; Update only ends the skill.
 */
using UnityEngine;
using ScottGarland;

public class CMonsterSkillExplosion : CMonsterSkill
{
	public CMonsterSkillExplosion()
		: base()
	{
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

		CUnit pFirstTarget = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
		if (null != pFirstTarget && null != pFirstTarget.pUnitInfo)
		{
			LaunchMissile(pFirstTarget.pMove.vPosition);
		}

		// 자신을 제거한다.
		if (false == m_pUnit.pUnitInfo.bDied)
			pUnitManager.DieProcess(null, m_pUnit, 0, false);
	}

	public override void Update()
	{
		OnDestroy();
	}
}
