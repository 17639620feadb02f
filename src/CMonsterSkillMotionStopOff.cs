/*
 * Ends the motion-stop effect in one step. Start destroys any active motionStopOn skill, strips
 * every motionStopOn index from the unit's backup and reserve skill lists, then destroys itself.
 * Afterwards neither list still holds such an entry.
 */
using UnityEngine;

public class CMonsterSkillMotionStopOff : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillMotionStopOff()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		CMonsterSkill pSkill	= m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.motionStopOn);
		if( pSkill != null )
		{
			pSkill.OnDestroy();
		}
		CCardControl pCardControl	= (CCardControl)CClient.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
		for( int i = 0; i < m_pUnit.pMonsterInfo.lstMonsterSkillBackup.Count; i++ )
		{
			int iIndex	= m_pUnit.pMonsterInfo.lstMonsterSkillBackup[i];
			if( pCardControl.GetMonsterSkill(iIndex).eType ==stMonsterSkill.e_Type.motionStopOn )
			{
				m_pUnit.pMonsterInfo.lstMonsterSkillBackup.RemoveAt(i);
				// Stepping i back after RemoveAt keeps the element that shifts into slot i from
				// being skipped. For example, matches at indices 0 and 1 are both removed.
				i--;
			}
		}

		for( int i = 0; i < m_pUnit.pMonsterInfo.lstReserveMonsterSkill.Count; i++ )
		{
			int iIndex	= m_pUnit.pMonsterInfo.lstReserveMonsterSkill[i];
			if( pCardControl.GetMonsterSkill(iIndex).eType ==stMonsterSkill.e_Type.motionStopOn )
			{
				m_pUnit.pMonsterInfo.lstReserveMonsterSkill.RemoveAt(i);
				i--;
			}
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
