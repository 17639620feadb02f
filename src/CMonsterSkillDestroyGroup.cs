/*
 * Mirrors the group-creation skill. Start removes the configured group at the unit's position
 * right away, then the skill ends at once if no animation is named. Otherwise it requests the
 * animation each frame until the unit enters that state, and ends when the unit leaves it.
 */
using UnityEngine;

public class CMonsterSkillDestroyGroup : CMonsterSkill
{
	CAnimatorController.e_State m_eStartState;
	bool m_bAnimStart;

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillDestroyGroup()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		CMapManager pMapManager	= (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		pMapManager.ImmediatelyDestroyGroup(m_sMonsterSkill.strGroup, m_pUnit, m_pUnit.pMove.vPosition);

		if( string.IsNullOrEmpty(m_sMonsterSkill.strAnimation) == true )
		{
			OnDestroy();
			return;
		}

		CVisualControl pVisualControl	= (CVisualControl)CClient.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		m_eStartState	= pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		// m_bAnimStart separates the two phases. It stays false until the state is first seen, so
		// an animation that never starts keeps the skill alive and requesting.
		if( m_bAnimStart == false )
		{
			CAnimatorController.e_State eState	=  m_pUnit.GetAnimState();
			if( eState == m_eStartState )
			{
				m_bAnimStart	= true;
			}
			else
			{
				SetSkillAnimation();
			}
		}
		else
		{
			CAnimatorController.e_State eState	= m_pUnit.GetAnimState();
			if( eState != m_eStartState )
			{
				OnDestroy();
			}
		}
		
	}
}
