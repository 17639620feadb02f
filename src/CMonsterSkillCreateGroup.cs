/*
 * Spawns the configured group at the unit's current position as soon as Start runs. If no
 * animation is named, the skill then destroys itself at once. Otherwise it requests the skill
 * animation each frame until the unit enters that state, and destroys itself when the unit leaves
 * it. There is no None shortcut here, so the wait depends on the unit actually entering the
 * looked-up state.
 */
using UnityEngine;

public class CMonsterSkillCreateGroup : CMonsterSkill
{
	CAnimatorController.e_State	m_eStartState;				// 시작 에니메이션
	bool										m_bAnimStart;						// 시작 구분

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillCreateGroup()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		CMapManager pMapManager	= (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		pMapManager.ImmediatelyCreateGroup(m_sMonsterSkill.strGroup, m_pUnit, m_pUnit.pMove.vPosition);

		if( string.IsNullOrEmpty(m_sMonsterSkill.strAnimation) == true )
		{
			OnDestroy();
			// Returning here stops an empty name from going on to an animation lookup.
			return;
		}

		CVisualControl pVisualControl				= (CVisualControl)CClient.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		m_eStartState												= pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		if( m_bAnimStart == false )
		{
			CAnimatorController.e_State eState	=  m_pUnit.GetAnimState();
			// While the unit has not yet entered the state, the animation request repeats every
			// frame.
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
			CAnimatorController.e_State eState	=  m_pUnit.GetAnimState();
			if( eState != m_eStartState )
			{
				OnDestroy();
			}
		}
		
	}

}
