/*
 * Waits for the unit to enter the skill's start animation and then to leave it. At that point it
 * removes the unit's backGroundBlackOn skill and then itself, once. Start turns the animation name
 * into a state. An empty name gives None, which skips both waits, so the removal happens on the
 * second Update.
 */
using UnityEngine;

public class CMonsterSkillBackGroundBlackOff : CMonsterSkill
{
	CAnimatorController.e_State m_eStartState;
	bool m_bAnimStart;
	bool m_bFireSkill;

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillBackGroundBlackOff()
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
			// Until the unit reaches the start state, the skill animation is requested again every
			// frame.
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
			if( eState != m_eStartState || m_eStartState == CAnimatorController.e_State.None ) // NONE이면 타임 0일때 스킬 발동
			{
				// The flag keeps the removal to a single pass even if Update is called again
				// afterward.
				if( m_bFireSkill == false )
				{
					m_bFireSkill					= true;
					// 이벤트에 준한 스킬 제거
					CMonsterSkill pSkill	= m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.backGroundBlackOn);
					if( pSkill != null )
					{
						pSkill.OnDestroy();
					}

					OnDestroy();
				}
			}
		}
		
	}

}
