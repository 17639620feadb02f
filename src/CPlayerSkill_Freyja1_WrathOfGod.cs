/*
 * A player skill that plays its attack animation, aims once, then fires a burst of missiles along
 * one fixed ray. Update steps through the m_bMotion, m_bAttack and m_bShoot flags: it waits for
 * the animator to enter the skill state, then turns toward the nearest in-range enemy or straight
 * ahead, then fires on timers. When a missile hits, DamageAfterProcess deals area damage around
 * the struck unit and keeps the skill alive. HitAfterProcess applies one of two options, chosen by
 * a roll made once in Start. Update destroys the skill if the unit rolls, or once the animation
 * has left the skill state and the end time has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;

public class CPlayerSkill_Freyja1_WrathOfGod : CPlayerSkill
{
    private bool                    m_bMotion;				// 모션
    private bool                    m_bAttack;				// 공격
    private bool                    m_bShoot;				// 발사
    private byte                    m_btMissileCount;		// 미사일 카운트
    private float                   m_fPercent;             // 데미지 발사 확률
    private CAnimatorController.e_State m_eState;           // 애니매이션 상태
	
    private Ray                     m_ray;					// 충돌체크 레이
    private float                   m_fFireTime;			// 발사 시간
    private float                   m_fEndTime;				// 종료 시간
    
    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_bShoot = false;
		
        m_fFireTime = 0;
        // Rolled once per cast. HitAfterProcess compares it with the first option value, so every
        // hit of one cast takes the same branch.
        m_fPercent = CSingleton<CRandomTable>.Instance.GetRandom(48, 0, 100);
        m_eState = CAnimatorController.e_State.Skill1;
        // Any level above zero switches to the second animation state and also enables the delayed
        // critical attack in HitAfterProcess.
        if( 0 < m_sSkillLevel.btLevel )
            m_eState = CAnimatorController.e_State.S_Second1;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        // 구르기 상태
        if( m_pUnit.pUnitInfo.bRoll )
        {
            OnDestroy();
            return;
        }

        // 애니매이션 동기화
        CAnimatorController.e_State eState = m_pUnit.GetAnimState();

        // Until the animator reports the skill state, the state is requested again each frame and
        // the method returns, so nothing aims or fires before the motion starts.
        if( !m_bMotion )
        {
            if( eState == m_eState )
                m_bMotion = true;
            else
            {
                m_pUnit.SetAnimState((int)m_eState);
                return;
            }
        }
        else if( !m_bAttack )
        {
            // Set before the missile check so the aiming block runs only once per cast, even when
            // it returns early.
            m_bAttack = true;

            // 미사일 인스턴스 없으면 종료
            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
            if( pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex).iIndex == 0 )
                return;

            // 가장 가까운 적 검사
            // 적이 없으면 바라보는 곳으로 회전한다.
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pSearchUnit = pUnitManager.SearchToNearestEnemy(m_pUnit);
            // Default aim point is fSearchDistance ahead of the facing direction, used when no
            // enemy is close enough.
            Vector3 vMyPoint = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
            if( pSearchUnit != null )
            {
                float fDist = Vector3.Distance(m_pUnit.pMove.vPosition, pSearchUnit.pMove.vPosition);
                // An enemy is targeted only within search distance plus the player's bonus range.
                // For example, with 10 + 2, an enemy at 11 is aimed at, but one at 13 is not.
                if( fDist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange )
                {
                    vMyPoint = pSearchUnit.pMove.vPosition;
                }
            }


            // 바라보는 방향으로 회전
            vMyPoint.y = 0;
            CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();
            // Rotation is skipped while a roll is playing or queued next.
            if( eState != CAnimatorController.e_State.Roll && eNextState != CAnimatorController.e_State.Roll )
            {
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, vMyPoint);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;
            }
            

            // 발급위치, 방향
            Vector3 vStart = m_pUnit.pMove.vPosition;
            // Both points share a height of 0.5, so the ray direction stays horizontal.
            vMyPoint.y = vStart.y = 0.5f;	// 발사체 원점보다 내려간다
			
            // 발사체 생성
            Vector3 vDir = (vMyPoint - vStart).normalized;
            m_ray = new Ray(vStart, vDir);
			
			
            // The motion delay is scaled by animation speed. For example, a delay of 0.6 at speed
            // 1.5 fires 0.4 seconds later.
            m_fFireTime = Time.time + (m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed);
            m_fEndTime = m_fFireTime + 1.0f;		// 발사 완료 후 1초 후 종료
        }
		
        // 발사
        if( m_bAttack && !m_bShoot && m_fFireTime < Time.time )
        {
            m_bShoot = true;
            ShootNormalMissile(m_ray);
            m_btMissileCount++;
			
            // 발사체 연사확인
            if( m_sSkillLevel.btMissileCount > m_btMissileCount )
            {
                m_fFireTime = Time.time + (m_sSkillLevel.fMissileDelay / m_sSkillLevel.fAnimSpeed);
                m_bShoot = false;
            }
        }
        
        // 종료
        if( eState != m_eState && (0 < m_fEndTime) && m_fEndTime < Time.time )
            OnDestroy();
    }

    public override bool Shoot(Ray ray)
    {
        // Returns false. Missiles are fired through ShootNormalMissile in Update instead.
        return false;
    }

    public override void DamageAfterProcess()
    {
        if( null == m_pOtherUnit )
            return;

        // 다음 딜 체크시간 설정 (0.1초씩 연달아 체크)
        m_fEndTime = Time.time + 0.1f;

        // 지정한 크기만큼 광역 데미지를 입힘

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pEnemyUnit = null;
        List<CUnit> lstHitUnit = new List<CUnit>();
        for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
        {
            pEnemyUnit = pUnitManager.lstUnit[i];

            // 적 찾기
            if (m_pOtherUnit.iIndex == pEnemyUnit.iIndex || false == pUnitManager.AttackAble(m_pUnit, pEnemyUnit))
                continue;

            // 충돌 범위 안에 들어 왔으면 체크
            float fDist = CDefine.GetDistance2D(m_pOtherUnit.pMove.vPosition, pEnemyUnit.pMove.vPosition);
            // Uses a strict 2D distance from the struck unit, so a unit exactly at fAttackDistance
            // is not hit.
            if (fDist < m_sSkillLevel.fAttackDistance)
                lstHitUnit.Add(pEnemyUnit);
        }

        // 인스턴스
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);

        for (int i = 0 ; i < lstHitUnit.Count ; i++ )
        {
            // Damages each collected unit at its hit position with a zero base value, the body
            // part and a multiplier of 1.0.
            CUnitManager.e_DamageResult eRtn = pUnitManager.DamageProcess(m_pUnit, lstHitUnit[i]
                , lstHitUnit[i].GetHitPos(), new BigInteger(0), false
                , CCollisionProcess.e_CollisionPart.BODY
                , 0, 0, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex
                , 1.0f, CSingleton<CInput>.Instance.eAutoFire
                , stMissileInfo.e_damageType.NONE);
            // The explosion effect and sound play only when the result is ok or lastHit, and only
            // if the missile info exists.
            if( eRtn == CUnitManager.e_DamageResult.ok || eRtn == CUnitManager.e_DamageResult.lastHit )
            {
                // 미사일 인스턴스
                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo info = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                if (info.iIndex != 0)
                {
                    // 폭발 이펙트 생성(데미지용)
                    pUIManager.AddDamageFX(info.strExplosionFile, lstHitUnit[i].GetHitPos(), info.fExplosionScale, info.fExplosionTime);
                    // 폭발 사운드
                    pSoundManager.Play(info.strExplosionSound);
                }
            }
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
        if( null == m_pOtherUnit )
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        // 특수 능력 부여 확률
        float fCriticalPercent = 0;
        // The first option value serves as a percent threshold for the roll made in Start.
        float fValue = (float)m_sSkillLevel.lstOptionValue[0];
        if ( 0 < m_sSkillLevel.btLevel )
            fCriticalPercent = 0.5f;

        // With a roll of 30, a first option value of 40 applies the first option, while a value of
        // 25 applies the second.
        if( m_fPercent < fValue )
        {
            // 특수 능력 부여
            pUnitManager.SkillHitAfterOption(m_pOtherUnit, 0, m_sSkillLevel.lstOption[0], m_sSkillLevel.lstOptionTime[0], v3Point, m_sSkillLevel.lstOptionValue[0], m_sSkillInfo.iIndex, 0 );

            // 크리티컬 확률이 있다면 지연 크리티컬 공격 생성
            if ( 0 < fCriticalPercent )
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                BigInteger iDamage = pUnitManager.CalcDamage(m_pUnit, m_pOtherUnit, new BigInteger(0), CUnitManager.e_CriticalType.none, fCriticalPercent, m_sSkillLevel.iMissileIndex, m_sSkillInfo.iIndex);
                // Damage is computed now with a 0.5 critical percent and dealt by a trigger after
                // the first option's duration.
                pTriggerManager.CreateTrigger(new CTriggerAfterDamage(Time.time + m_sSkillLevel.lstOptionTime[0], 0, m_pUnit.iIndex, m_pOtherUnit.iIndex, m_sSkillLevel.iMissileIndex, iDamage));
            }
        }
        else
        {
            // 두 번째 특수 능력 부여
            pUnitManager.SkillHitAfterOption(m_pOtherUnit, 0, m_sSkillLevel.lstOption[1], m_sSkillLevel.lstOptionTime[1], v3Point, m_sSkillLevel.lstOptionValue[1], m_sSkillInfo.iIndex, 0 );
        }
    }
}
