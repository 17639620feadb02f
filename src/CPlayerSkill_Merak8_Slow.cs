/*
 * Plays the Skill7 animation and, once it is running, places a delayed circular damage area at the
 * caster's own position with a matching ground effect. The skill removes itself only after the
 * animation has ended and the area's delay has passed. Update uses two flags: wait for the
 * animation, act once, then watch for the end.
 */
using UnityEngine;

public class CPlayerSkill_Merak8_Slow : CPlayerSkill
{
    /// <summary>
    /// Stays zero until the attack is made, which keeps the skill alive before that point.
    /// </summary>
    private float                           m_fDestroyTime;
    private bool                            m_bMotion, m_bAttack;
    private CAnimatorController.e_State    m_eState;
    private Vector3                         m_v3Position;

    public CPlayerSkill_Merak8_Slow()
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
                // Requested every frame until the animator reports Skill7.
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

                // The facing target is fSearchDistance straight ahead unless the nearest enemy is
                // within fSearchDistance plus fPlusRange. This only turns the caster and does not
                // move the damage area.
                Vector3             v3Position          = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);

                if (pUnit != null)
                {
                    float           fDistance           = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);

                    if (fDistance < (m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange))
                    {
                        v3Position                      = pUnit.pMove.vPosition;
                    }
                }
                v3Position.y                            = 0;

                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Position, true);
                m_pUnit.pMove.v2UIPosition              = Vector2.zero;

                // Attack must run first, since it stores the position the trigger below is centred
                // on.
                Attack();

                m_fDestroyTime                          = Time.time + m_sSkillLevel.fAttackDelay;

                CTriggerManager     pTriggerManager     = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                // The area lands fAttackDelay seconds later with radius fAttackDistance, the same
                // radius and delay given to the effect in Attack.
                pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + m_sSkillLevel.fAttackDelay, 0f, m_pUnit.iIndex, m_v3Position, m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance));
            }

            CAnimatorController.e_State     eState2     = m_pUnit.GetAnimState();

            // Both conditions are needed: a finished animation alone does not end the skill until
            // Time.time passes m_fDestroyTime.
            if (eState2 != m_eState)
            {
                if (m_fDestroyTime != 0 && m_fDestroyTime < Time.time)
                {
                    OnDestroy();
                }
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

    private void    Attack()
    {
        // Records the caster's position at cast time, so later movement does not shift the area.
        m_v3Position            = m_pUnit.pMove.vPosition;

        CUIManager      pUIManager      = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, m_pUnit.pMove.vPosition, m_sSkillLevel.fAttackDistance, m_sSkillLevel.fAttackDelay, false);
    }
}
