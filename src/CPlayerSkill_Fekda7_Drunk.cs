/*
 * Plays the Skill7 animation on the unit and, once it is running, fires a volley of missiles
 * toward the nearest enemy in range. The skill removes itself when the animation ends. Update is a
 * small state machine: m_bMotion waits for the animator to report Skill7, and m_bAttack makes the
 * volley fire once. Start resets both flags and sets the target state before the first Update.
 */
using UnityEngine;

public class CPlayerSkill_Fekda7_Drunk : CPlayerSkill
{
    /// <summary>
    /// m_bMotion turns true when the animator reports m_eState; m_bAttack turns true on the frame
    /// the volley is created.
    /// </summary>
    private bool                            m_bMotion, m_bAttack;
    private CAnimatorController.e_State    m_eState;
    private Vector3                         m_v3Position;

    public CPlayerSkill_Fekda7_Drunk()
    {
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public override void    Start()
    {
        m_bMotion               = false;
        m_bAttack               = false;
        m_eState                = CAnimatorController.e_State.Skill7;
    }

    /// <summary>
    /// 소멸.
    ///  - 함수 내부에서 CSkillManager의 RemovePlayerSkill()을 호출하지 마세요
    ///   : Update() 함수 실행 중 리스트에서 요소를 제거하는것은 위험합니다.
    /// </summary>
    public override void    OnDestroy()
    {
        CommonOnDestroy();
    }

    /// <summary>
    /// 최신화.
    /// </summary>
    public override void    Update()
    {
        if (m_bMotion == false)
        {
            CAnimatorController.e_State     eState      = m_pUnit.GetAnimState();

            if (eState == m_eState)
            {
                m_bMotion       = true;
            }
            else
            {
                // The state is requested every frame until the animator reports it, so missiles
                // never fire before the animation starts.
                m_pUnit.SetAnimState((int)m_eState);
            }
        }
        else
        {
            if (m_bAttack == false)
            {
                m_bAttack                       = true;

                CUnitManager        pUnitManager        = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit               pUnit               = pUnitManager.SearchToNearestEnemy(m_pUnit);

                // The default aim point is fSearchDistance straight ahead. It is replaced by the
                // enemy's position only when that enemy is closer than fSearchDistance plus the
                // player's fPlusRange.
                Vector3             v3Position          = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);

                if (pUnit != null)
                {
                    float           fDistance           = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);

                    if (fDistance < (m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange))
                    {
                        v3Position                      = pUnit.pMove.vPosition;
                    }
                }
                // Flattening y keeps the rotation on the ground plane.
                v3Position.y                            = 0;

                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Position, true);
                m_pUnit.pMove.v2UIPosition              = Vector2.zero;

                CMissileManager                     pMissileManager                 = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo                       sMissileInfo                    = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                string                              strStartBipPosition             = sMissileInfo.strStartBipPosition;
                float                               fFirstDelayTime                 = sMissileInfo.fFirstDelayTime;
                Vector3                             v3CreatePosition                = sMissileInfo.v3StartPosition;
                string                              strSound                        = sMissileInfo.strLaunchSound;

                // Missile i launches at fFirstDelayTime plus i times fDiffDelayTime. A first delay
                // of 0.2 and a step of 0.1 with three attacks give 0.2, 0.3 and 0.4 seconds.
                for (byte i = 0; i < m_sSkillLevel.btAttackCount; i++)
                {
                    float       fDelayTime      = fFirstDelayTime + (i * sMissileInfo.fDiffDelayTime);
                    Vector3     v3Interval      = sMissileInfo.CalcInterval(i);

                    pMissileManager.CreateMissile(m_pUnit, null, m_pUnit.pMove.vPosition, m_sSkillLevel.iMissileIndex, strSound, m_sSkillInfo.iIndex, Time.time + fDelayTime, strStartBipPosition, v3CreatePosition, Vector3.zero, CUnit.e_UnitType.user, v3Interval, false);
                    // Only the first missile carries the launch sound, so a volley plays it once.
                    strSound        = string.Empty;
                }
            }

            CAnimatorController.e_State     eState2     = m_pUnit.GetAnimState();

            // This check also runs on the firing frame. Once the animation leaves Skill7, the
            // skill is destroyed.
            if (eState2 != m_eState)
            {
                OnDestroy();
            }
        }
    }

    /// <summary>
    /// 탄 생성, isLocal=true 로컬에서 호출하고 생성되는 탄.
    ///  - 메인화면에서만 호출됩니다, 데미지 처리를 하지 말고 처리를 구분할 때 이 함수를 이용합니다.
    /// </summary>
    public override bool    Shoot(Ray ray)
    {
        return          false;
    }

    /// <summary>
    /// 공격 후처리 프로세스.
    /// </summary>
    public override void    DamageAfterProcess()
    {
        // 객체가 없어지면 리턴 FALSE

        if (m_pOtherUnit == null)
            return;
    }

    /// <summary>
    /// 피격 후처리 프로세스.
    /// </summary>
    public override void    HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
        // 객체가 없어지면 리턴 FALSE

        if (m_pOtherUnit == null)
            return;
    }
}
