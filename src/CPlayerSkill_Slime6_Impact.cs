/*
 * Runs a slime leap-and-impact skill over several frames. Update first keeps asking for the Skill6
 * animation until the unit is in it. On the next such frame it does a one-time setup: it picks a
 * landing point, saves the start position, and queues a move, missile spawns, camera shakes,
 * vibration and a shader flash with the trigger manager. For the two impact types it then grows
 * the unit's visual for one missile delay. When the animation leaves Skill6, those types are moved
 * back to the start, and the skill ends 0.1 s later. OnDestroy restores the scales.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;

public class CPlayerSkill_Slime6_Impact : CPlayerSkill
{
    /// <summary>
    /// Becomes true once GetAnimState reports Skill6, which moves Update from requesting the
    /// animation to running the attack.
    /// </summary>
    bool m_bMotion = false;
    /// <summary>
    /// Latches the one-time setup block in Update; it is set before any early return, so the setup
    /// never runs twice.
    /// </summary>
    bool m_bAttack = false;
    /// <summary>
    /// Setup time plus 0.1 s. Missile, shake, vibration and flash timings are offset from it, and
    /// the scale growth is measured from it.
    /// </summary>
    float m_fAttackTime = 0;
    /// <summary>
    /// Position at setup time, used by the impact types for the move back when the animation ends.
    /// </summary>
    Vector3 m_v3StartPosition = Vector3.zero;
    /// <summary>
    /// Landing point. It keeps its previous value (zero on the first cast) when no enemy is found,
    /// or when a PVP enemy is out of range.
    /// </summary>
    Vector3 m_v3TargetPosition = Vector3.zero;
    /// <summary>
    /// Zero means the end has not been scheduled yet. Otherwise it holds the time after which
    /// Update calls OnDestroy.
    /// </summary>
    float m_fEndTime = 0;
    /// <summary>
    /// Indexes of units that have already received the gang2 hit option, so each unit gets it at
    /// most once per cast.
    /// </summary>
    List<int> m_lstTargetIndex = new List<int>();
    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
    }

    public override void OnDestroy()
    {
        // Only these two types enlarge the visual in Update, so only they reset it: the body to
        // its base v3Scale, and the shadow and mark to 1.
        if (m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong6_Impact ||
            m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong_angry2)
        {
            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            pVisualManager.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale);
            if (m_pUnit.pObjectShadowVisual != null)
                pVisualManager.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, 1f);

            if (m_pUnit.pObject3v3MarkVisual != null)
                pVisualManager.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, 1f);
        }
        CommonOnDestroy();
    }

    public override void Update()
    {
        // A roll cancels the skill at once; going through OnDestroy also undoes any enlargement in
        // progress.
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }
        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == CAnimatorController.e_State.Skill6)
            {
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState(CAnimatorController.e_State.Skill6);
            }
        }
        else
        {
            if (!m_bAttack)
            {
                m_bAttack = true;
                CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격1");

                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit pTargetUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                if (pTargetUnit != null)
                {
                    CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                    // In PVP the unit aims straight at the nearest enemy, but only when it is
                    // within fSearchDistance plus the player's fPlusRange.
                    if (pMapManager.sMapInfo.IsPVP())
                    {
                        float fDist = Vector3.Distance(m_pUnit.pMove.vPosition, pTargetUnit.pMove.vPosition);
                        if (fDist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
                        {
                            m_v3TargetPosition = pTargetUnit.pMove.vPosition;
                        }
                    }
                    else
                    {
                        // Outside PVP it counts attackable units within radius 1 at the enemy and
                        // at +1 and +2 along x, to find the most crowded spot.
                        int iAttackCount = pUnitManager.AttackAbleCount(pTargetUnit.pMove.vPosition, 1f, m_pUnit, true, true);
                        int iAttackCount2 = pUnitManager.AttackAbleCount(pTargetUnit.pMove.vPosition + new Vector3(1f, 0f, 0f), 1f, m_pUnit, true, true);
                        int iAttackCount3 = pUnitManager.AttackAbleCount(pTargetUnit.pMove.vPosition + new Vector3(2f, 0f, 0f), 1f, m_pUnit, true, true);
                        int iMax = iAttackCount;
                        if (iMax < iAttackCount2) iMax = iAttackCount2;
                        if (iMax < iAttackCount3) iMax = iAttackCount3;

                        // Ties go to the earliest sample. The landing is one step beyond the
                        // winning sample unless the count is exactly 1. For example, counts 2,3,3
                        // give max 3 from the +1 sample and land at +2; counts 1,1,1 land on the
                        // enemy; counts 2,2,1 land at +1.
                        if (iMax == iAttackCount)
                        {
                            if (iMax == 1)
                                m_v3TargetPosition = pTargetUnit.pMove.vPosition;
                            else
                                m_v3TargetPosition = pTargetUnit.pMove.vPosition + new Vector3(1f, 0f, 0f);
                        }
                        else if (iMax == iAttackCount2)
                        {
                            m_v3TargetPosition = pTargetUnit.pMove.vPosition + new Vector3(2f, 0f, 0f);
                        }
                        else if (iMax == iAttackCount3)
                        {
                            m_v3TargetPosition = pTargetUnit.pMove.vPosition + new Vector3(3f, 0f, 0f);
                        }

                        // Clamps the landing point to the map's right place whenever it reaches or
                        // passes that x.
                        if (pMapManager.GetRightPlace().x <= m_v3TargetPosition.x)
                        {
                            m_v3TargetPosition = pMapManager.GetRightPlace();
                        }
                    }
                }
                m_v3TargetPosition.y = 0f;
                // Saved here, before the move trigger is queued, so the return move goes back to
                // where the leap began.
                m_v3StartPosition = m_pUnit.pMove.vPosition;

                CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                if (m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong6_Impact ||
                    m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong_angry2)
                {
                    float r = 1.5f; //반바름
                    // An angle is derived from the unit-to-landing direction with CalDegree. The
                    // destination is offset by r from the landing point along that angle, so the
                    // unit stops 1.5 units from it rather than on it.
                    CDefine.fTemp = 360 - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, m_v3TargetPosition.x, m_v3TargetPosition.z);
                    CDefine.v3Temp = Vector3.zero;
                    CDefine.v3Temp.x = r * Mathf.Cos(CDefine.fTemp * CUnit.DEG2RAD) + m_v3TargetPosition.x;
                    CDefine.v3Temp.z = -r * Mathf.Sin(CDefine.fTemp * CUnit.DEG2RAD) + m_v3TargetPosition.z;

                    // Moves the unit there over 0.1 s. The shared CDefine scratch vector is read
                    // immediately by the constructor call.
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.1f, m_pUnit.iIndex, CDefine.v3Temp, true, 0f));
                }

                m_fAttackTime = Time.time + 0.1f;
                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissile = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                // A missile index of 0 means the lookup found nothing. This frame stops here, and
                // because m_bAttack is already set, later frames skip the missiles and the flash.
                if (sMissile.iIndex == 0) return;
                // One round per btMissileCount. Shake and vibration are spaced by fMissileDelay.
                // For example, with a delay of 0.2, shakes fire at attack time +0.2, +0.4 and
                // +0.6, each vibration 0.1 s before its shake.
                for (int i = 0; i < m_sSkillLevel.btMissileCount; i++) 
                {
                    if (m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong6_Impact ||
                    m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong_angry2)
                    {
                        // Impact types spawn the missile at the unit itself, having leapt next to
                        // the target. Other types spawn it at the landing point in world position
                        // and add a damage FX there on every iteration.
                        pTriggerManager.CreateTrigger(new CTriggerCreateMissile(m_fAttackTime, 0f, m_pUnit.iIndex, 0, m_pUnit.pMove.vPosition, sMissile.iIndex, sMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time + (i + 1) * m_sSkillLevel.fMissileDelay, string.Empty, Vector3.zero, Vector3.zero, CUnit.e_UnitType.user));
                    }
                    else
                    {
                        pTriggerManager.CreateTrigger(new CTriggerCreateMissile(m_fAttackTime, 0f, m_pUnit.iIndex, 0, m_v3TargetPosition, sMissile.iIndex, sMissile.strLaunchSound, m_sSkillInfo.iIndex, Time.time + (i + 1) * m_sSkillLevel.fMissileDelay, "world_position", Vector3.zero, Vector3.zero, CUnit.e_UnitType.user));
                        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                        pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, m_v3TargetPosition, m_sSkillLevel.fAttackDistance, 1f);
                    }
                    pTriggerManager.CreateTrigger(new CTriggerShakeCamera(m_fAttackTime + (i + 1) * m_sSkillLevel.fMissileDelay, 0f, 0.3f, 20f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));
                    // Only the device of the local player's own unit vibrates.
                    if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                    {
                        pTriggerManager.CreateTrigger(new CTriggerVibrate(m_fAttackTime + (i + 1) * m_sSkillLevel.fMissileDelay - 0.1f, 0f, 20));
                    }

                }


                // A yellow emission and outline flash starts at the attack time and lasts two
                // missile delays.
                pTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(m_fAttackTime, m_sSkillLevel.fMissileDelay * 2, m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.yellow, "_OutlineColor", Color.yellow));
            }




            if (m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong6_Impact ||
            m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong_angry2)
            {
                // Runs each frame until one missile delay after the attack time. The growth is
                // elapsed time times fEffectScale, capped at fEffectScale. For example,
                // fEffectScale 2 at 0.3 s gives +0.6. The elapsed time is negative for the first
                // 0.1 s after setup. The body grows from its base x scale; the shadow and mark
                // grow from 1.
                if (m_bAttack && Time.time <= m_fAttackTime + m_sSkillLevel.fMissileDelay)
                {
                    float fScale = (Time.time - m_fAttackTime) * m_sSkillLevel.fEffectScale;
                    if (m_sSkillLevel.fEffectScale < fScale) fScale = m_sSkillLevel.fEffectScale;

                    CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    pVisualManager.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale.x + fScale);
                    if (m_pUnit.pObjectShadowVisual != null)
                        pVisualManager.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, 1f + fScale);

                    if (m_pUnit.pObject3v3MarkVisual != null)
                        pVisualManager.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, 1f + fScale);
                }
            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // The m_fEndTime check makes this fire only on the first frame the animation is no
            // longer Skill6.
            if (eState != CAnimatorController.e_State.Skill6 && m_fEndTime == 0f)
            {
                if (m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong6_Impact ||
                    m_sSkillInfo.eType == stSkillInfo.e_Type.slimemong_angry2)
                {
                    //마이감 동작이 끝날 때 제자리로 보내준다
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.1f, m_pUnit.iIndex, m_v3StartPosition, true, 0f));
                }
                // The 0.1 s matches the return move's duration before the skill is destroyed.
                m_fEndTime = Time.time + 0.1f;
            }

            if (m_fEndTime != 0 && m_fEndTime < Time.time)
            {
                OnDestroy();
            }
        }
    }

    /// <summary>
    /// This skill never reacts to Shoot input; it always reports false.
    /// </summary>
    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null) return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
        if (m_pOtherUnit == null) return;

        
        // Only the gang2 type applies a hit option. It uses the first entry of lstOption and
        // lstOptionTime, so both lists must be non-empty for that type.
        if (m_sSkillInfo.eType == stSkillInfo.e_Type.gang2 &&
            !m_lstTargetIndex.Exists(delegate (int value) {
                return m_pOtherUnit.iIndex == value;
            }))
        {
            m_lstTargetIndex.Add(m_pOtherUnit.iIndex);

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            pTriggerManager.CreateTrigger(new CTriggerSkillHitAfterOption(Time.time, 0f, m_pOtherUnit.iIndex, m_pUnit.iIndex, m_sSkillLevel.lstOption[0], m_sSkillLevel.lstOptionTime[0], m_pUnit.pMove.vPosition, 0f, m_sSkillInfo.iIndex, 0f));
        }
    }
    
}
