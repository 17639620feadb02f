/*
 * Applies a timed fury buff. Start adds attack, defence, attack speed and an optional skill attack
 * bonus to the character and resets the equipped skill gauge; OnDestroy subtracts the same stored
 * amounts and restores the visual scale. On its first call, Update enlarges the unit and starts a
 * red shader effect. It fires a one-off burst one second later that refills charge gauges, and
 * destroys the skill when the duration ends. The stat fields hold both what was added and what is
 * later removed, so they must not change between Start and OnDestroy.
 */
using UnityEngine;

public class CPlayerSkill_FuryExplosion : CPlayerSkill
{
    private bool                            m_bMotion;
    private float                           m_fEndTime;
    private float                           m_fDamage;
    private float                           m_fDefence;
    private float                           m_fAttackSpeed;
    private float                           m_fChargeCoolTime;
    /// <summary>
    /// Extra skill attack bonus. It is added only if it is positive when Start runs, because Start
    /// reads, scales and adds it once.
    /// </summary>
    private float                           m_fOptionStats                                                                  = 0f;

    public CPlayerSkill_FuryExplosion()
    {
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public override void    Start()
    {
        // Damage comes from skill info and defence from the level's fAttackInterval. Each adds an
        // increase based on the character's active skill power.
        m_fDamage                                                                               = m_sSkillInfo.fBaseValue + m_sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex));
        m_fDefence                                                                              = m_sSkillLevel.fAttackInterval + m_sSkillLevel.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex));
        m_fAttackSpeed                                                                          = m_sSkillLevel.fAttackAddDamage;

        CMapManager pMapManager																= (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

        // In PVP maps every bonus is cut to 30%, and these scaled values are what OnDestroy later
        // subtracts.
        if (pMapManager.sMapInfo.IsPVP())
        {
            m_fDamage                                                                              *= 0.3f;
            m_fDefence                                                                              *= 0.3f;
            m_fAttackSpeed                                                                          *= 0.3f;
            m_fOptionStats                                                                          *= 0.3f;
        }

        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastAttackIncrease, m_fDamage);
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastDefenceIncrease, m_fDefence);
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.attackSpeedIncrease, m_fAttackSpeed);

        if (m_fOptionStats > 0f)
        {
            m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.skillAttackIncrease, m_fOptionStats);
        }

        CSoundManager			pSoundManager																			= (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);

        string strSound                                                                                 = m_pUnit.sCharacterInfo.strFurySound;

        if (stCharacterInfo.Gender2(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.iSkin) == true)
        {
            strSound                                                                                    = m_pUnit.sCharacterInfo.strFurySound2;
        }

        pSoundManager.Play(strSound, false);

        // Clearing the gauge and the reservation, and setting the slot to byte.MaxValue, leaves no
        // skill slot selected.
        m_pEquipSkill.fSkillGage        = 0f;
        m_pEquipSkill.bReserve          = false;

        m_pUnit.pPlayerInfo.btUseSkillSlot      = byte.MaxValue;

        // 화염검사의 광분은 전달 받는 데미지 10%감소 스킬 추가이기 때문에 별도로 처리
        if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter)
        {
            // 스킬을 실행하면 전달 받는 데미지가 10%감소
            m_pUnit.pPlayerInfo.CalcPercentChargeSkill(m_pUnit, stSkillInfo.e_InvokeType.hitStateTime, 1f);
        }
    }

    /// <summary>
    /// 소멸.
    ///  - 함수 내부에서 CSkillManager의 RemovePlayerSkill()을 호출하지 마세요
    ///   : Update() 함수 실행 중 리스트에서 요소를 제거하는것은 위험합니다.
    /// </summary>
    public override void    OnDestroy()
    {
        // Exact negatives of the Start amounts, so the character returns to its pre-buff stats.
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastAttackIncrease, -m_fDamage);
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastDefenceIncrease, -m_fDefence);
        m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.attackSpeedIncrease, -m_fAttackSpeed);

        if (m_fOptionStats > 0f)
        {
            m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.skillAttackIncrease, -m_fOptionStats);
        }
        
        CommonOnDestroy();

        // Scale is left untouched while the unit has a slimemong6_Impact skill, which matches the
        // check in Update that skipped enlarging it.
        if (m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong6_Impact) == null)
        {
            CVisualManager              pVisualManager          = (CVisualManager)Manager(EManagerID.MI_START_INIT);

            // The body returns to its base v3Scale, while the shadow and 3v3 mark return to 1.
            pVisualManager.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale);

            if (m_pUnit.pObjectShadowVisual != null)
            {
                pVisualManager.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, 1f);
            }

            if (m_pUnit.pObject3v3MarkVisual != null)
            {
                pVisualManager.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, 1f);
            }
        }
    }

    /// <summary>
    /// 최신화.
    /// </summary>
    public override void    Update()
    {
        if (m_bMotion == false)
        {
            // 1회 진입시점
            m_bMotion               = true;

            if (m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong6_Impact) == null)
            {
                CVisualManager              pVisualManager              = (CVisualManager)Manager(EManagerID.MI_START_INIT);

                // The body is scaled from its base scale, while the shadow and mark are set to
                // fEffectScale directly.
                pVisualManager.SetScale(m_pUnit.sVisualIndex, m_pUnit.pVisual.v3Scale * m_sSkillLevel.fEffectScale);

                if (m_pUnit.pObjectShadowVisual != null)
                {
                    pVisualManager.SetScale(m_pUnit.pObjectShadowVisual.sVisualIndex, m_sSkillLevel.fEffectScale);
                }

                if (m_pUnit.pObject3v3MarkVisual != null)
                {
                    pVisualManager.SetScale(m_pUnit.pObject3v3MarkVisual.sVisualIndex, m_sSkillLevel.fEffectScale);
                }
            }

            // ex) 90 -> 90초 (만렙 기준 72초)
            float                   fTime                       = m_sSkillLevel.fAttackDelay;
            int	                    iPassCount 					= m_pUnit.pUser.pUserInfo.GetItemCount(410006);
            
            // Each held item 410006 lengthens the buff by its fEtcValue. A delay of 72 with 2
            // items at 5 gives 82 seconds.
            if (iPassCount > 0)
            {
                CItemControl                pItemControl                = (CItemControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ITEM_CONTROL);
                stEtcInfo                   pEtcInfo                    = pItemControl.GetEtcInfo(410006);

                float                       fPercent                    = iPassCount * pEtcInfo.fEtcValue;

                fTime = m_sSkillLevel.fAttackDelay + fPercent;
            }                    

            CTriggerManager         pTriggerManager             = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            pTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.red, "_OutlineColor", Color.red));

            // Both times use zero as an inactive marker, which is checked before comparing with
            // Time.time.
            m_fEndTime              = Time.time + fTime;
            // The burst fires on the first Update that comes more than one second after the start.
            m_fChargeCoolTime       = Time.time + 1f;
        }
        else
        {
            if (m_fChargeCoolTime != 0f && m_fChargeCoolTime < Time.time)
            {
                // 충전쿨타임
                m_fChargeCoolTime       = 0f;

                // The burst sound and effect come from skill info 57 and its first level entry.
                CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SKILL_CONTROL);
                stSkillInfo pSkillInfo = pSkillControl.GetSkillInfo(57);

                CSoundManager           pSoundManager           = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                pSoundManager.Play(pSkillInfo.strStartSound, pSkillInfo.fStartSoundDelay);

                CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

                // 광분 폭발 FX 재생
                pUIManager.AddHeadFx(m_pUnit, pSkillInfo.lstLevel[0].strEffect1, string.Empty, 1f, true, false, pSkillInfo.lstLevel[0].fAttackDelay);

                // 충전 경험치 쿨타임 설정
                m_pUnit.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.cooltime);

                // 다미일 경우
                if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.dami)
                {
                    // For dami, the dami1 skill is destroyed if present, and the stageStart gauge
                    // is also filled.
                    CPlayerSkill            pPlayerSkillInfo                = m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.dami1);

                    if (pPlayerSkillInfo != null)
                        pPlayerSkillInfo.OnDestroy();

                    m_pUnit.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.stageStart);
                }
            }

            // This runs after the burst branch, so the burst and the end of the buff can happen in
            // the same frame.
            if (m_fEndTime != 0f && m_fEndTime < Time.time)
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
        return                              false;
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

    /// <summary>
    /// Start reads this value to add the skill attack bonus, and OnDestroy reads it to remove that
    /// bonus. Set it before Start and leave it unchanged afterwards.
    /// </summary>
    public void     SetOptionStats(float fValue)
    {
        m_fOptionStats                              = fValue;
    }

    public float    GetOptionStats()
    {
        return      m_fOptionStats;
    }
}
