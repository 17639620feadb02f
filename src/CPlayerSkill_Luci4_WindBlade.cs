/*
 * Casts a single missile to the unit's left or right. Update requests animation 44 until the unit
 * reports Skill4. On one frame it then plays the attack sound, picks a side from the nearest enemy
 * or the facing, turns the unit and schedules the missile. The skill ends through OnDestroy once
 * the animation leaves Skill4 or the unit rolls.
 */
using UnityEngine;

public class CPlayerSkill_Luci4_WindBlade : CPlayerSkill
{
    bool m_bMotion;		// 모션 실행 중인지	
    bool m_bAttack;		// 공격 중인지

	#region Init

	public override void Start()
	{
		m_bMotion = false;
		m_bAttack = false;
	}
    
	public override void OnDestroy ()
	{
        CommonOnDestroy();
	}

	#endregion



	#region Update
	public override void Update()
	{
		// 구르기 중이면
		if( m_pUnit.pUnitInfo.bRoll )
		{
			OnDestroy();
			return; 
		}

		if( m_bMotion == false )
		{
			CAnimatorController.e_State motion = m_pUnit.GetAnimState();
			if( motion == CAnimatorController.e_State.Skill4 )
			{
				m_bMotion = true;
			}
			else
				m_pUnit.SetAnimState( 44, false );  
		}
		else 
		{
			if( m_bAttack == false )
			{
				m_bAttack = true;

				CSoundManager SndMgr = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				SndMgr.PlayMotionSound( m_pUnit.sCharacterInfo.iIndex, "공격1", false);

				// 유닛을 원하는 방향으로 돌린다.
				CUnitManager UntMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				CUnit pUnit = UntMgr.SearchToNearestEnemy(m_pUnit, false);

				// The default point is fSearchDistance ahead. The nearest enemy replaces it when
				// closer than fSearchDistance plus fPlusRange.
				Vector3 v3MyPos = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;
				if( pUnit != null )
				{
					float UnitDist = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
					if (UnitDist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
					{
						v3MyPos = pUnit.pMove.vPosition;
					}
				}

				// Only the side matters: the final point is fAttackDistance along +x or -x from
				// the unit, so an enemy up and to the right still gives a purely rightward shot.
				// Equal x counts as right.
				if (m_pUnit.pMove.vPosition.x <= v3MyPos.x)
				{
					v3MyPos = m_pUnit.pMove.vPosition + new Vector3(m_sSkillLevel.fAttackDistance, 0, 0);
				}
				else
				{
					v3MyPos = m_pUnit.pMove.vPosition + new Vector3(-m_sSkillLevel.fAttackDistance, 0, 0);
				}

				v3MyPos.y = 0;
				m_pUnit.SetTargetRotation( m_pUnit.pMove.vPosition, v3MyPos );
				m_pUnit.pMove.v2UIPosition = Vector2.zero;

				CMissileManager MisMgr = (CMissileManager)Manager( CManager.EManagerID.MI_MISSILE_MANAGER );
				stMissileInfo info = MisMgr.GetMissileInfo( m_sSkillLevel.iMissileIndex );
				// Returning leaves m_bAttack set, so the missile is not retried; the end check
				// still runs on later frames.
				if( info.iIndex == 0 )
					return;

				// Launch time is fMotionDelay / fAnimSpeed from now, for example 0.4 / 0.8 = 0.5
				// s.
				MisMgr.CreateMissile( m_pUnit, null, 
									  v3MyPos,
									  info.iIndex, info.strLaunchSound, 
									  m_sSkillInfo.iIndex,Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed);
			}

			CAnimatorController.e_State motion = m_pUnit.GetAnimState();
			if( m_bAttack && motion != CAnimatorController.e_State.Skill4 )
			{
				OnDestroy(); 
			}
		}		
	}
	#endregion

	#region Special Override
	public override bool Shoot(Ray ray)
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
		if( m_pOtherUnit == null )
			return;
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
	{
		if( m_pOtherUnit == null )
			return;
	} 
	#endregion 
}
