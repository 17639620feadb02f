/*
 * Grants periodic gold to the player and drives the per-hunter training rewards. Update advances a
 * timer and pays out through UpGold whenever the timer reaches GetCoolTime. It also mirrors the
 * timer into pPlayerInfo so Start can resume it, then runs UpdateTraining. GetGold computes the
 * payout and caches it in m_biGetGold; UpdateTraining, GetTrainingTotalGold and IsTrainingGoldFull
 * reuse that cache, which is only recomputed while it is zero or when asked. Training hunters run
 * their own timers and add rolled items to the user, with gold capped by a storage limit.
 */
using UnityEngine;

/// <summary>
/// 개인 스킬 중 아지트 골드 획득 스킬.
/// </summary>
public class CPlayerSkill_AzitGold : CPlayerSkill
{
    /// <summary>
    /// Seconds accumulated toward the next payout. Restored from and written back to
    /// pPlayerInfo.fAzitGoldCoolTime.
    /// </summary>
    private float                                       m_fTime;
    /// <summary>
    /// Last computed payout, shared by UpGold, UpdateTraining and the training capacity checks.
    /// </summary>
    private ScottGarland.BigInteger                     m_biGetGold                                                                     = 0;
    
    public CPlayerSkill_AzitGold()
    {
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public override void    Start()
    {
        // Resumes the timer where the previous instance left it, so progress toward the payout
        // survives the skill being recreated.
        m_fTime                                                                         = m_pUnit.pPlayerInfo.fAzitGoldCoolTime;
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
        m_fTime                                                                         += Time.deltaTime;

        // The timer is reset to zero rather than reduced by the cool time, so any overshoot past
        // the cool time in that frame is dropped.
        if (GetCoolTime() <= m_fTime)
        {
            UpGold();

            m_fTime                                                                     = 0f;
        }

        // 초기화에서 기본 캐릭터에 의한 값이 바뀌므로 저장
        m_pUnit.pPlayerInfo.fAzitGoldCoolTime                                           = m_fTime;

        // Runs after the payout, so on payout frames the training rewards see the freshly cached
        // gold value.
        UpdateTraining();
    }

    /// <summary>
    /// 아지트 골드 획득 스킬에 의한 골드 획득량 반환.
    /// </summary>
    public ScottGarland.BigInteger   GetGold(bool bCalc = true)
    {
        // With bCalc false, a positive cached value is returned as is. A zero cache forces a full
        // calculation, which also fills the cache.
        if (bCalc == false && 0 < m_biGetGold)
            return m_biGetGold;

        CMapManager pMapManager                                                         = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

        CCardControl pCardControl                                                       = (CCardControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CARD_CONTROL);

        // 카드 효과 : 스테이지 클리어 보상 +n% (카드 + 유니크아이템)
        ScottGarland.BigInteger	 biGetGold                                                                = pMapManager.GetStageGold(m_pUnit, pCardControl.GetCardInfo(1));

        // 기본증가 = 기본값
        ScottGarland.BigInteger    biValue                                                                  = (int)CDefine.ToHalfAdjust(m_sSkillInfo.fBaseValue, 0);

        // 개인 스텟 : 자동 보상 효과 상승 +n%
        biValue                                                                        += (int)CDefine.ToHalfAdjust(m_pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.timeGoldUp), 0);

        // 단계별 증가 = 계정레벨(누적 최장 스테이지) / 1000    
        int	iValue                                                                      = CSingleton<CClient>.Instance.pUser.pUserInfo.iTotalMaxStage;
        
        // Integer division makes this a step multiplier. iTotalMaxStage 2500 gives 1 + 2 = 3, and
        // anything below 1000 leaves the value unchanged.
        biValue                                                                        *= 1 + iValue / 1000;

        // 스테이지 클리어 보상 (+누적 스테이지/6)
        biValue                                                                        += biGetGold / 6;

        // 계산된 자동 골드 획득 %증가 : 개인 스텟 + 코스튬 옵션
        biValue                                                                        += (biValue * (int)CDefine.ToHalfAdjust(m_pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.timeGoldIncrease) * 100f, 0) / 10000);

        // 스테이지 클리어 보상 (x5)
        biValue                                                                        += (biGetGold * 5);

        // Worked example: base 10 plus timeGoldUp 5 gives 15. Stage 2500 multiplies that by 3 to
        // 45, and stage gold 600 adds 100 for 145. timeGoldIncrease 10 becomes 1000/10000 and adds
        // 14 after truncation, giving 159. Stage gold times 5 adds 3000, so 3159 is cached. The
        // percent step runs before the final stage-gold term, so that term is never boosted.
        m_biGetGold                                                                     = biValue;

        return	biValue;
    }

    /// <summary>
    /// 아지트 골드 추가처리.
    /// </summary>
    private void    UpGold()
    {
        CUIManager      pUIManager      = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        m_biGetGold = GetGold();

        CUserInfo       pUserInfo       = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // The label animates from the balance before AddGold to the balance after it, so this call
        // must read biGold before the gold is added.
        pUIManager.pGamePlayUI.AddEditUILabelTextNumberBigInteger("gold_game_count", 0f, 0.1f, pUserInfo.biGold, pUserInfo.biGold + m_biGetGold);

        pUserInfo.AddGold(m_biGetGold);

        // 스테이지 클리어 보상 기록  #004088 토벌전을 진행할 때마다 통계가 업데이트되지 않음
        pUserInfo.biTotalGold                                                          += m_biGetGold;

        pUIManager.pGamePlayUI.SetTweenerEnable("ui_city_get_set", true);
    }

    /// <summary>
    /// 아지트 초기화.
    /// </summary>
    public void     ResetAzit()
    {
        // Pays one interval immediately, regardless of elapsed time, and restarts the timer.
        UpGold();

        m_fTime                                                             = 0;
    }

    /// <summary>
    /// 탄 생성, isLocal=true 로컬에서 호출하고 생성되는 탄.
    ///  - 메인화면에서만 호출됩니다, 데미지 처리를 하지 말고 처리를 구분할 때 이 함수를 이용합니다.
    /// </summary>
    public override bool    Shoot(Ray ray)
    {
        return  false;
    }

    /// <summary>
    /// 공격 후처리 프로세스.
    /// </summary>
    public override void    DamageAfterProcess()
    {
    }

    /// <summary>
    /// 피격 후처리 프로세스.
    /// </summary>
    public override void    HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
    }

    /// <summary>
    /// 쿨타임
    /// </summary>
    public float   GetCoolTime()
    {
        // The reduction is rounded to one decimal, so cool time 10 with a 2.34 option gives 7.7
        // seconds. The result is then clamped to at least 1 second.
        float	fCoolTime	= m_sSkillInfo.fCoolTime - (float)CDefine.ToHalfAdjust(m_pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.timeGoldTimeDecreaseUp), 1);		// 자동 골드 획득 주기 감소
            
        if (fCoolTime < 1f)	fCoolTime	= 1f;
        
        return  fCoolTime;
    }

    public float GetTime()
    {
        return  m_fTime;
    }

    /// <summary>
    /// 견습 헌터 보상 최신화
    /// </summary>
    private void    UpdateTraining()
    {
        // Uses the cached payout. On frames without a payout, it is only recalculated while the
        // cache is still zero.
        ScottGarland.BigInteger             biGold              = GetGold(false);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SHOP_CONTROL);
        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SKILL_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo shopSaveInfo = pUserInfo.pShopSaveInfo;
        // Gacha list index used for every training roll.
        byte btShopListIndex = 1;
        cTrainingHunter pGameUserTraining;

        for (int i = 0; i < pUserInfo.lstTrainingHunter.Count; i++)
        {
            pGameUserTraining = pUserInfo.lstTrainingHunter[i];

            if (pGameUserTraining == null)
                continue;

            CCharacter pCharacter = pUserInfo.GetCharacter(pGameUserTraining.iCharacterIndex);

            if (pCharacter == null)
                continue;


            // Training info is looked up lazily from grade, mastery and master rank, then stored
            // on the hunter. Hunters with no matching info are skipped on every frame.
            if (pGameUserTraining.pTrainingInfo == null)
                pGameUserTraining.pTrainingInfo = pSkillControl.GetTrainingInfo(pCharacter.btGrade, pCharacter.btMastery, pCharacter.btMasterRank);

            if (pGameUserTraining.pTrainingInfo == null)
                continue;

            // The hunter's gold is a percentage of the payout, keeping two decimals. fGoldPercent
            // 12.345 truncates to 1234, so 10000 gold gives 1234.
            pGameUserTraining.biGetGold = biGold * (int)(pGameUserTraining.pTrainingInfo.fGoldPercent * 100f) / 10000;

            pGameUserTraining.fTime += Time.deltaTime;

            // Each hunter has its own timer. At its threshold, one gacha roll is made and the
            // timer resets to zero, dropping any overshoot.
            if (pGameUserTraining.pTrainingInfo.fTime <= pGameUserTraining.fTime)
            {
                int                 iRand               = shopSaveInfo.GetRandom(899998);

                stGachaItem          gachaItem          = pShopControl.GetGachaItem(btShopListIndex, iRand);

                ScottGarland.BigInteger              biItemCount         = gachaItem.iItemCount;

                // Item 899998 takes the hunter's gold share instead of the gacha count.
                if (gachaItem.iItemIndex == 899998)         // 골드 (255s)
                {
                    biItemCount = pGameUserTraining.biGetGold;
                }
                else if (gachaItem.iItemIndex == 899994)    // 눈물 (90s)
                {
                    CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(EControlID.CI_UNIT_CONTROL);

                    // #004193 [자체] 등급 증가 미적용 버그 수정
                    ScottGarland.BigInteger              biStageBirthPoint   = pUnitControl.GetFormulaValue(e_FormulaType.stageReturnPoint, pUserInfo.iTotalMaxStage);
                    // Percent options here are applied as value times 100 over 10000, so an option
                    // of 2.5 adds 2.5%.
                    biStageBirthPoint   += biStageBirthPoint * (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100f, 0) / 10000;

                    // 스테이지 눈물 증가 - 환생 티켓, 환생 테마별 떠다니는 데이터
                    int iPassCount = pUserInfo.GetItemCount(410004);
                    int iSkinCount = pUserInfo.GetSkinCount();
                    float fOption = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);

                    // The extra percent is item 410004's count times its fEtcValue, plus the skin
                    // count, plus the pet option. For example, 2 items at 1.5, 3 skins and option
                    // 0.5 give 6.5%.
                    if (iPassCount > 0 || iSkinCount > 0 || 0 < fOption)
                    {
                        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ITEM_CONTROL);

                        stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(410004);

                        float fPercent = iPassCount * pEtcInfo.fEtcValue + iSkinCount + fOption;

                        biStageBirthPoint += biStageBirthPoint * (int)CDefine.ToHalfAdjust(fPercent * 100f, 0) / 10000;
                    }
                    // The point total is then scaled by the hunter's fTearPercent, keeping two
                    // decimals and truncating.
                    biItemCount = biStageBirthPoint * (int)(pGameUserTraining.pTrainingInfo.fTearPercent * 100f) / 10000;

                    // 반짝거리는 코기 (+알바눈물 일정 퍼센트 추가 증가, 알바 슬롯 하나당 알바눈물 일정 퍼센트 추가 증가)
                    float fAlbaTearUp = pUserInfo.GetOptionStats(CItem.e_OptionType.albaTearUp);

                    // Each training expansion beyond the first adds one percent point, so
                    // albaTearUp 0.5 with btMaxTrainingExpand 3 gives 2.5%.
                    if ((0 < fAlbaTearUp) || (1 < pUserInfo.btMaxTrainingExpand))
                        biItemCount     += biItemCount * (int)CDefine.ToHalfAdjust((fAlbaTearUp + (pUserInfo.btMaxTrainingExpand - 1)) * 100f, 0) / 10000;
                }
                else if (gachaItem.iItemIndex == 899999)    // 루비 (0.2s)
                {
                    // 알바 고블린 루비 추가 획득(효과 값 만큼 퍼센트 확률로 얻게 됨)
                    float fPercentUp = pUserInfo.GetOptionStats(CItem.e_OptionType.albaRubyUp);

                    // The bonus is only rolled when the option is positive. Its upper bound
                    // argument is the floored option plus one.
                    if (0f < fPercentUp)
                    {
                        // 기본 값 + 추가 값 (0~ +n)
                        biItemCount                                                             += CSingleton<CRandomTable>.Instance.GetRandom(111, 1, Mathf.FloorToInt(fPercentUp) + 1);
                    }
                }

                if (gachaItem.iItemIndex == 899998)
                {
                    ScottGarland.BigInteger          biTotalGold = GetTrainingTotalGold();

                    // #003537 알바 골드 보상 획득 방식 개선
                    ScottGarland.BigInteger          biCurGold = pUserInfo.GetTrainingItemCount(899998);

                    // Gold is only added while storage has room, and it is clipped to the
                    // remainder. Capacity 1500, stored 1200 and a roll of 500 add 300. A full
                    // store adds nothing, but the hunter's timer still resets.
                    if (biCurGold < biTotalGold)
                    {
                        if (biTotalGold < (biCurGold + biItemCount))
                        {
                            biItemCount = biTotalGold - biCurGold;
                        }

                        pUserInfo.AddTrainingItem(gachaItem.iItemIndex, biItemCount);
                    }
                }
                else
                    pUserInfo.AddTrainingItem(gachaItem.iItemIndex, biItemCount);


                pGameUserTraining.fTime = 0f;

                CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
                CUI pUI = pUIManager.pGamePlayUI;

                CChildUI pChild = pUI.GetChildUI(CChildUI.EChildID.training);
                // The UI refresh, slot highlight and sound only happen when the training child UI
                // exists; the reward is granted either way.
                if (pChild != null)
                {
                    CChildTrainingUI pChildTrainingUI = (CChildTrainingUI)pChild;

                    pChildTrainingUI.ResetDisplayItem();

                    string strReuseGrid = "_training";
                    string strParam = pUI.SbString("select_training_hunter_grid", strReuseGrid);
                    // Finds the grid cell bound to this hunter so the highlight targets its slot.
                    string strIndex = pUI.UIReuseGridGetIndexReuseCellData(strParam, pGameUserTraining);

                    pUI.AddImpactUI(pUI.SbString("training_hunter_slot_set", strIndex), 0f, 0.5f);
                    pUI.AddImpactUI(pUI.SbString("txt_training_hunter_slot_gold", strIndex), 0f, 0.5f);

                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("fx_Get_item");                    
                }
            }
        }
    }

    /// <summary>
    /// 알바 골드 자루가 가득 찼는지 확인
    /// </summary>
    public bool IsTrainingGoldFull()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        ScottGarland.BigInteger biTotalGold = GetTrainingTotalGold();

        ScottGarland.BigInteger biCurGold = pUserInfo.GetTrainingItemCount(899998);

        // Storage counts as full once stored gold reaches or passes capacity.
        return biTotalGold <= biCurGold;
    }

    /// <summary>
    /// Capacity is the cached payout times the expansion count times 150/100, multiplied before
    /// dividing. 1000 gold with 2 expansions gives 3000.
    /// </summary>
    public ScottGarland.BigInteger GetTrainingTotalGold()
    {
        CUserInfo pUserInfo                                 = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // 골드 획득량 x 알바 확장 수의 150%가 알바 자루에 담김
        return GetGold(false) * (int)pUserInfo.btMaxTrainingExpand * 150 / 100;
    }
}
