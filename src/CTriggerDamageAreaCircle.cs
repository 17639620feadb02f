/*
 * Deals area damage around a point for the attacking unit whose index the trigger holds. Start
 * hits once straight away, and Update repeats the same pass every m_fAttackDelay seconds until the
 * trigger ends. Each pass walks every unit in the unit manager and keeps those the attacker may
 * attack. A target is accepted when its position, or one of its non-weapon collision parts, lies
 * within m_fRange of the center, and is then sent to CUnitManager.DamageProcess. m_bFirstAttack
 * and m_lstExcludDamageUnit carry over between passes, so earlier passes change what later ones
 * do.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;

//공격 범위에 들어온 유닛 피격
public class CTriggerDamageAreaCircle : CTrigger
{
    Vector3 m_v3Position = new Vector3();   //위치
    int m_iSkillindex = 0;                  //스킬 인덱스
    float m_fUpdateTime = 0f;               //업데이트 시간
    float m_fRange = 0f;                    //범위
    /// <summary>
    /// When true, the circle follows the attacker, and each target can be damaged only once for the
    /// trigger's lifetime, tracked by unit index in m_lstExcludDamageUnit.
    /// </summary>
    bool m_bExcludDamageUnit = false;       //중복 피격 여부
    /// <summary>
    /// Passed to DamageProcess as the first-attack flag. It starts true and is cleared after the
    /// first damaged target, so later targets and later passes send false unless the skill checks
    /// below raise it again.
    /// </summary>
    bool m_bFirstAttack = true;             //최초 공격
    float m_fAttackDelay = 0.5f;            //딜레이
    List<int> m_lstExcludDamageUnit = new List<int>();

    //===========================================================
    // <T>원형 범위 피격 생성자.</T>
    //===========================================================
    public CTriggerDamageAreaCircle(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Position, int iSkillIndex, float fRange, float fAttackDelay = 0.5f, bool bExcludDamageUnit = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3Position = v3Position;
        m_iSkillindex = iSkillIndex;
        m_fRange = fRange;
        m_fAttackDelay = fAttackDelay;
        m_bExcludDamageUnit = bExcludDamageUnit;
    }

    //===========================================================
    // <T>트리거 시작시 처리.</T>
    //===========================================================
    public override void Start()
    {
        Damage();
    }

    //===========================================================
    // <T>트리거 종료시 처리.</T>
    //===========================================================
    public override void OnDestroy()
    {
    }

    //===========================================================
    // <T>트리거 업데이트 처리.</T>
    //===========================================================
    public override void Update()
    {
        m_fUpdateTime += Time.deltaTime;
        if (m_fUpdateTime < m_fAttackDelay)
        {
            return;
        }
        // The timer restarts from zero instead of subtracting the delay, so any overshoot is
        // dropped. With a 0.5 s delay and 0.2 s frames, hits land at 0.6 s, 1.2 s and so on.
        m_fUpdateTime = 0f;

        Damage();
    }

    //===========================================================
    // <T>데미지 처리.</T>
    //===========================================================
    void Damage()
    {
        CUIManager UIMgr = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CSoundManager SoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
        CSkillControl SkillCtrl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        // iIndex is the attacking unit; if it no longer exists, the pass does nothing.
        CUnit Unit = UnitMgr.GetUnit(iIndex);
        if (null == Unit)
        {
            return;
        }

        CUnit Other = null;
        for (int i = 0; i < UnitMgr.lstUnit.Count; ++i)
        {
            Other = UnitMgr.lstUnit[i];
            if (false == UnitMgr.AttackAble(Unit, Other))
            {
                continue;
            }

            bool bDamageAble = false;

            Vector3 v3HitPos = Other.GetHitPos();

            //중복피격 유무
            if (m_bExcludDamageUnit)
            {
                // The center moves to the attacker's current position, so in this mode the
                // constructor's position is replaced on the first pass that finds an attackable
                // unit.
                m_v3Position = Unit.pMove.vPosition;
            }

            //거리 체크
            if (CDefine.GetDistance2D(m_v3Position, Other.pMove.vPosition) <= m_fRange)
            {
                bDamageAble = true;
            }

            if (false == bDamageAble)
            {
                // A target whose position is out of range can still be hit through a non-weapon
                // collision part that lies within the range or within that part's own GetSize
                // distance. The first such part wins and supplies the hit position.
                CCollisionProcess CollisionProcess = null;
                for (int j = 0; j < Other.lstCollisionProcess.Count; ++j)
                {
                    CollisionProcess = Other.lstCollisionProcess[j];
                    if (null != CollisionProcess && CCollisionProcess.e_CollisionPart.WEAPON != CollisionProcess.COLLISION_PART)
                    {
                        if (CDefine.GetDistance2D(m_v3Position, CollisionProcess.transform.position) <= m_fRange ||
                            CDefine.GetDistance2D(m_v3Position, CollisionProcess.transform.position) <= CollisionProcess.GetSize())
                        {
                            bDamageAble = true;
                            v3HitPos = CollisionProcess.GetComponent<Collider>().ClosestPointOnBounds(CollisionProcess.transform.position);
                            // The hit point is lifted to at least half the target's height above
                            // its move position. For example, a target at y 0 with height 2 is hit
                            // no lower than y 1.
                            if (v3HitPos.y < Other.pMove.vPosition.y + (Other.GetHeight() * 0.5f))
                            {
                                v3HitPos.y = Other.pMove.vPosition.y + (Other.GetHeight() * 0.5f);
                            }
                            break;
                        }
                    }
                }
            }

            // Attackability is checked again here, and body collision must also be enabled, even
            // when the target was reached through another part.
            if (bDamageAble && UnitMgr.AttackAble(Unit, Other) && Other.IsEnableCollision(CCollisionProcess.e_CollisionPart.BODY))
            {
                bool bDamageSuccess = true;
                if (m_bExcludDamageUnit)
                {
                    // In exclusive mode the first hit records the unit index and later passes skip
                    // that unit. Without this mode the list stays empty.
                    if (!m_lstExcludDamageUnit.Exists(delegate(int value) { return (Other.iIndex == value); }))
                    {
                        m_lstExcludDamageUnit.Add(Other.iIndex);
                    }
                    else
                    {
                        bDamageSuccess = false;
                    }
                }

                if(!bDamageSuccess)
                {
                    continue;
                }

                Vector3 v3Heigt = Vector3.zero;
                // Non-user attackers keep missile index 0. The explosion below is shown only when
                // the looked-up missile info has a nonzero index.
                int iMissileIndex = 0;

                //유저인경우.
                if (Unit.eUnitType == CUnit.e_UnitType.user)
                {
                    stSkillInfo sSkillInfo = SkillCtrl.GetSkillInfo(m_iSkillindex);
                    stSkillLevel sSkillLevel = Unit.pCharacter.GetSkillLevel(m_iSkillindex);
                    iMissileIndex = sSkillLevel.iMissileIndex;

                    // For these skill types the first-attack flag is raised again before every
                    // damaged target, so each of them is sent as a first attack.
                    if (sSkillInfo.eType == stSkillInfo.e_Type.huma3_ElectricRun)
                    {
                        m_bFirstAttack = true;
                    }
                    else if (sSkillInfo.eType == stSkillInfo.e_Type.jin3_GerHap || sSkillInfo.eType == stSkillInfo.e_Type.jin6_Baldo)
                    {
                        m_bFirstAttack = true;
                    }
                }

                CUnitManager.e_DamageResult eDamageResult = UnitMgr.DamageProcess(Unit, Other, v3HitPos+v3Heigt, BigInteger.Zero, m_bFirstAttack, CCollisionProcess.e_CollisionPart.BODY, 0, 0, iMissileIndex, m_iSkillindex, 1f);
                if ((CUnitManager.e_DamageResult.ok == eDamageResult) ||
                    (CUnitManager.e_DamageResult.shield == eDamageResult))
                {
                    CMissileManager MissileMgr = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                    stMissileInfo sMissileInfo = MissileMgr.GetMissileInfo(iMissileIndex);
                    if (0 != sMissileInfo.iIndex)
                    {
                        UIMgr.AddDamageFX(sMissileInfo.strExplosionFile, v3HitPos + v3Heigt, sMissileInfo.fExplosionScale,
                                            sMissileInfo.fExplosionTime);
                        SoundManager.Play(sMissileInfo.strExplosionSound);
                    }
                }

                m_bFirstAttack = false;
            }
        }
    }
}
