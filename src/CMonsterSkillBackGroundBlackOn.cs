/*
 * Uses the same two-phase wait as the matching off skill: it requests the skill animation until
 * the unit enters the start state, then acts once when the unit leaves it. The action switches the
 * map background to the "Mobile/BlackScale" shader. The skill never destroys itself, so it stays
 * active until something else, such as the off skill, destroys it.
 */
using UnityEngine;

public class CMonsterSkillBackGroundBlackOn : CMonsterSkill
{
	CAnimatorController.e_State m_eStartState;
	bool m_bAnimStart;
	bool m_bFireSkill;

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillBackGroundBlackOn()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		// 시작 상태 에니메이션 읽기
		CVisualControl pVisualControl	= (CVisualControl)CClient.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		if( string.IsNullOrEmpty(m_sMonsterSkill.strAnimation) == true )
		{
			m_eStartState	= CAnimatorController.e_State.None;
		}
		else
		{
			m_eStartState	= pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
		}
	}


	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		if( m_bAnimStart == false )
		{
			CAnimatorController.e_State eState	=  m_pUnit.GetAnimState();
			if( eState == m_eStartState || m_eStartState == CAnimatorController.e_State.None )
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
			// With no animation configured the state is None, so the shader switch happens on the
			// second Update.
			if( eState != m_eStartState || m_eStartState == CAnimatorController.e_State.None ) // NONE이면 타임 0일때 스킬 발동
			{
				if( m_bFireSkill == false )
				{
					// This skill keeps getting Update calls after the switch, so the flag limits
					// the shader call to one.
					m_bFireSkill					= true;
					CMapManager pMapManager	= (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
					pMapManager.BackGroundShaderBlack("Mobile/BlackScale");
				}
			}
		}
		
	}

}
