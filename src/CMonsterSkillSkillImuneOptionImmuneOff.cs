/*
 * A one-shot skill. Start destroys the unit's skillImuneOptionImmune skill if present, then
 * removes itself, so Update is never given any work.
 */
using UnityEngine;

public class CMonsterSkillSkillImuneOptionImmuneOff : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillSkillImuneOptionImmuneOff()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		CMonsterSkill pSkill	= m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillImuneOptionImmune);
		// When the unit has no such skill, the lookup returns null and only the self-removal runs.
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
