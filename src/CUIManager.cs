/*
 * Drives the in-battle HUD. Init finds a single CGamePlayUI, and almost every method then builds,
 * shows, positions or hides widgets through it by string names. Those names are composed with
 * SbString from a base name plus an index suffix such as "|12", "boss" or a slot number. Pooled
 * visuals come from the visual manager's AddNotUseVisual and go back through SetUseVisual(false),
 * either directly or via a CTriggerSetUseVisual timer. Update runs, in order, the damage-widget,
 * condition-progress, buff and icon passes, then the event-state step that throttles skill gauges.
 * Shared state includes m_lstDamageUI, m_lstBuffUI, m_lstIconItem, the m_lstMaxHP tier table and
 * the m_dicViewBigInteger cache that skips unchanged label writes.
 */
using LitJson;
using ScottGarland;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System;

public class CUIManager : CManager
{
    /// <summary>
    /// Incremented on every AddBossHP call, including calls where the bar already exists.
    /// UpdateBossHP calls AddBossHP each time, so the count grows per update rather than per boss.
    /// </summary>
    private int m_iBossCount = 0;                       // 보스 HP 체크
    /// <summary>
    /// Unit index of the boss that UpdateBossHP showed last. HideBossHP hides the bar only while
    /// this still matches the index it was given, so a hide scheduled for one boss is ignored after
    /// another boss has updated the bar.
    /// </summary>
    private int m_iBossHPIndex = -1;
    /// <summary>
    /// Returned as-is by GetGoldProgress.
    /// </summary>
    private int m_iGoldProgress = 1;                    // 골드 던전 진행도
    private int m_iPrevGoldProgress = 1;
    /// <summary>
    /// Index into m_lstMaxHP of the tier the gold bar currently shows. UpdateGoldHP recomputes it
    /// from total team damage on every call.
    /// </summary>
    private int m_iGoldSlot = 0;
    /// <summary>
    /// Holds the tier that m_iGoldSlot had before its last change. UpdateGoldHP uses it to colour
    /// the back bar and to decide whether that bar is drawn full.
    /// </summary>
    private int m_iPrevGoldSlot = 0;
    private int m_iDangerMarkCount = 0;
    /// <summary>
    /// Running counter for the "|n" suffix given to each newly attached pooled widget. It is
    /// incremented for every entry added to m_lstDamageUI, even when a reused visual keeps the
    /// suffix it got earlier, so suffixes never repeat within a session.
    /// </summary>
    private int m_iDamageUICount = 0;                   // 인게임 UI Index
    /// <summary>
    /// In-tier damage progress (tier max minus remaining HP) from the previous UpdateGoldHP call.
    /// It is the start point of the front-fill animation and is compared against the new progress
    /// to decide whether to animate.
    /// </summary>
    private ScottGarland.BigInteger m_biGoldPrevHP = 0; // 골드던전 이전 체크
    private int presscounter = 0;
    /// <summary>
    /// Unscaled time before which UpdateSkillGageUI does nothing unless forced. Each refresh pushes
    /// it 0.1 s ahead.
    /// </summary>
    private float m_fSkillGageUpdateTime = 0f;

    //for lv 제한
    private bool bLimitAzit;
    /// <summary>
    /// Same latch as bLimitAzit, for Btt_levelup_all_set in rotation maps.
    /// </summary>
    private bool bLimitHunter;


    /// <summary>
    /// Assigned in Init through FindObjectOfType, or replaced by the pGamePlayUI setter. Nearly
    /// every method here dereferences it without a null check.
    /// </summary>
    private CGamePlayUI m_pGamePlayUI;                  // 인게임 UI
    /// <summary>
    /// Parent object for most effects: damage FX, head FX, stun stars, pickup FX and hit effects.
    /// </summary>
    private GameObject m_goModelMissile;
    /// <summary>
    /// Parent object for the ground shadows made by CreateAttachShadow.
    /// </summary>
    private GameObject m_goDynamicShadow;
    /// <summary>
    /// Parent object used only for the "Prefabs/FX/Fx_warning" effect in AddDamageFX.
    /// </summary>
    private GameObject m_goDynamicWarning;

    /// <summary>
    /// Live floating widgets: damage numbers, HP bars, text, item drops and 3D text. UpdateDamageUI
    /// removes each entry 1.4 s after its fTime and returns its visual to the pool.
    /// </summary>
    private List<cGameText> m_lstDamageUI = new List<cGameText>();
    /// <summary>
    /// Conditions taken from the map manager's GetProgress. SetBattleTargetTextList and
    /// ClearBattleTargetTextList replace the list. In guild_coop and guild_newraid maps,
    /// UpdateConditionProgress reloads it whenever it is empty.
    /// </summary>
    private List<CMapCondition> m_lstMapConditionProgress = new List<CMapCondition>();

    /// <summary>
    /// One cGameBuff per unit, matched by unit iIndex. It holds that unit's buff icons and its
    /// panel visual.
    /// </summary>
    private List<cGameBuff> m_lstBuffUI = new List<cGameBuff>();                     // 버프 리스트

    /// <summary>
    /// HP tier table for the gold bar. Init seeds it only on guild_coop maps: 100000000, then each
    /// entry is the previous times 1025 / 1000 with integer truncation. That gives 102500000, then
    /// 105062500. UpdateGoldHP appends entries when damage outgrows the table.
    /// </summary>
    private List<ScottGarland.BigInteger> m_lstMaxHP = new List<ScottGarland.BigInteger>();

    /// <summary>
    /// Guild raid members, each mapped to the units they own. CalcDealGuildRaid fills it once,
    /// while it is empty. Its enumeration order sets the row order in the deal popup and the HP-bar
    /// slot index.
    /// </summary>
    private Dictionary<cFriend, List<CUnit>> m_dicDealGuildRaid = new Dictionary<cFriend, List<CUnit>>();

    #region 추가요소

    // 전투 획득 UI
    private int m_iIconItem = 0;
    /// <summary>
    /// Pickup icons that fly toward a target UI element. They expire 1.4 s after creation in
    /// UpdateIconItem.
    /// </summary>
    private List<cIconItem> m_lstIconItem = new List<cIconItem>();

    /// <summary>
    /// Incremented on every EH_btn_PopupDeal call and shown in that popup's txt_dungeon_time label.
    /// </summary>
    int m_iDealCount = 0;

    /// <summary>
    /// Last value written per key, consulted by DiffViewBigInteger. SetSkillGage uses team UI slot
    /// numbers as keys, and SetAzitTimeGold uses 6 and 7. A UI slot equal to 6 or 7 would therefore
    /// share a cache entry with the azit labels.
    /// </summary>
    private Dictionary<byte, ScottGarland.BigInteger> m_dicViewBigInteger = new Dictionary<byte, ScottGarland.BigInteger>();

    #endregion


    /// <summary>
    /// Only forwards the manager id and update interval to CManager.
    /// </summary>
    public CUIManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
    }

    /// <summary>
    /// Empty, so the widget lists and pooled visuals held here are not released by this manager.
    /// </summary>
    public override void OnDestroy()
    {
    }

    /// <summary>
    /// Must run before the other UI methods, because it resolves m_pGamePlayUI and the three effect
    /// parents by scene name. It then ensures the dynamicUIPanel container exists, and on
    /// guild_coop maps it precomputes the gold HP tier table.
    /// </summary>
    public override void Init()
    {
        // 인게임 UI
        m_pGamePlayUI = (CGamePlayUI)UnityEngine.Object.FindObjectOfType(typeof(CGamePlayUI));
        m_goModelMissile = GameObject.Find("ModelMissile");
        m_goDynamicShadow = GameObject.Find("dynamicUIShadow");
        m_goDynamicWarning = GameObject.Find("dynamicUIWarning");

        // dynamicUIPanel is the parent for the 2D floating widgets, the buff panels, the icons and
        // Fx_blood. It is created with a UIPanel component only when the UI does not already have
        // it.
        if (!m_pGamePlayUI.GetUI("dynamicUIPanel"))
        {
            GameObject pGameObject = new GameObject("dynamicUIPanel");
            pGameObject.AddComponent(typeof(UIPanel));
            m_pGamePlayUI.AddDynamicUI(pGameObject.transform, "Anchor", string.Empty);
            m_pGamePlayUI.SetLayer(pGameObject.name, 8, true);
        }

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
        {
            m_lstMaxHP.Add(new ScottGarland.BigInteger("100000000"));
            // The seed plus 3000 appended entries gives 3001 tiers, indices 0 to 3000.
            for(int i = 0; i < 3000; i++)
            {
                // Integer multiply then divide, so each tier grows by 2.5% with the fraction
                // dropped.
                m_lstMaxHP.Add(m_lstMaxHP[m_lstMaxHP.Count - 1] * 1025 / 1000);
            }
        }
    }

    /// <summary>
    /// Yields one frame, then reports completion to CGameMain, which counts loaded managers.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        yield return null;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update()
    {
        #region Damaga UI

        // Expires, activates and repositions floating widgets every frame.
        UpdateDamageUI();

        #endregion

        #region Condition 진행 상황

        // Rewrites condition counters and timers every frame; unchanged text is skipped inside.
        UpdateConditionProgress();

        #endregion

        #region Buff UI

        UpdateBuffUI();

        #endregion

        #region item UI

        UpdateIconItem();

        #endregion

        // State-driven UI runs only while the current event state equals the pending next state,
        // so no per-state work happens on a frame where a transition is still pending.
        if (CSingleton<CState>.Instance.EventState == CSingleton<CState>.Instance.NextEventState)
        {
            UpdateEventState();
        }

        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_PLAYING:
                {
                }
                break;
            case CState.E_EVENT_STATES.ESTATE_RESULT:
                {
                }
                break;
            case CState.E_EVENT_STATES.ESTATE_END_GAME:
                {
                }
                break;
        }
    }

    #region Event State

    /// <summary>
    /// 전체 UI 제어
    /// </summary>
    private void UpdateEventState()
    {
        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_INIT:
                {
                }
                break;
            case CState.E_EVENT_STATES.ESTATE_INTRO:
                {
                    CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

                    (m_pGamePlayUI as CGamePlayUI).StartCoroutine(StartGameSpeed(0f));
                    // Day-of-week, time and guild_raid maps pass 5f as the first fade argument and
                    // guild_coop passes 2f. Other map types get no intro fade.
                    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week ||
                       pMapManager.sMapInfo.eType == stMapInfo.e_Type.time ||
                       pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
                    {
                        m_pGamePlayUI.AddFadeUI("txt_dungeon_exp", 5f, 1f, false);
                    }
                    else if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
                    {
                        m_pGamePlayUI.AddFadeUI("txt_dungeon_exp", 2f, 1f, false);
                    }
                }
                break;
            case CState.E_EVENT_STATES.ESTATE_PLAYING:
                {
                    UpdateSkillGageUI();  // 스킬 UI의 게이지 노출 및 변화
                }
                break;
        }
    }

    /// <summary>
    /// (지정된 Action => Condition)의 진행상황 List를 스테이지 상황판에 기록.
    /// 다수의 Condition들이 병렬로 기록되어야하므로 Coroutine 활용.
    /// </summary>
    public IEnumerator SetBattleTargetTextList(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if (pMapManager.sMapInfo.IsPVP())
        {
            yield break;
        }

        GameObject pAdd = null;

        // Row suffixes start at 1 and advance only for rows actually shown.
        // UpdateConditionProgress counts the same way, so its label indices must stay in step with
        // this loop.
        int iCount = 1;
        // Replaces the cached list that UpdateConditionProgress iterates every frame.
        m_lstMapConditionProgress = pMapManager.GetProgress();
        
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.infinity)
        {
            // Moves txt_round_now to x = 350, keeping its y and z, through the shared
            // CDefine.v3Temp4 scratch vector.
            CDefine.v3Temp4 = m_pGamePlayUI.GetLocalPosition("txt_round_now");
            CDefine.v3Temp4.x = 350f;
            m_pGamePlayUI.SetLocalPosition("txt_round_now", CDefine.v3Temp4);

            if (m_pGamePlayUI.GetUI("Time_limit_set(Clone)" + iCount.ToString()) == null)
            {
                pAdd = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/Time_limit_set"));
                m_pGamePlayUI.AddDynamicUI(pAdd.transform, "Anchor", iCount.ToString());

                // Rows stack downward by label height plus 3. With a 20-unit label, row 1 sits at
                // y = -23 and row 2 at y = -46.
                float fHeight = m_pGamePlayUI.GetUILabelHeight(m_pGamePlayUI.SbString("txt_time_limit", iCount)) + 3f;
                m_pGamePlayUI.SetLocalPosition(pAdd.name, new Vector3(0f, iCount * -fHeight, 0f));
            }

            m_pGamePlayUI.ActiveUI("Time_limit_set(Clone)" + iCount.ToString(), true);

            // The text code depends on whether the map has any action BGM entries.
            if (pMapManager.GetActionBGM() != null && 0 < pMapManager.GetActionBGM().Count )
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_time_limit", iCount), 10000254);
            }
            else
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_time_limit", iCount), 10005001);
            }
        }
        else
        {
            foreach (CMapCondition pMapCondition in m_lstMapConditionProgress)
            {
                if (pMapCondition.iRound != pMapManager.GetRound())
                {
                    continue;
                }
                if (pMapCondition.iSort != pMapManager.GetSort())
                {
                    continue;
                }

                // Scans the condition's play actions for a lose action. Missing actions are
                // skipped, and the first lose found ends the scan.
                CMapAction.e_Action eAction = CMapAction.e_Action.none;

                for (int i = 0; i < pMapCondition.lstPlayAction.Count; i++)
                {
                    CMapAction pMapAction = pMapManager.GetMapAction(pMapCondition.lstPlayAction[i]);
                    if (pMapAction == null)
                    {
                        continue;
                    }

                    if (pMapAction.eAction == CMapAction.e_Action.lose)
                    {
                        eAction = pMapAction.eAction;
                        break;
                    }
                }

                if (m_pGamePlayUI.GetUI("Time_limit_set(Clone)" + iCount.ToString()) == null)
                {
                    pAdd = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/Time_limit_set"));
                    m_pGamePlayUI.AddDynamicUI(pAdd.transform, "Anchor", iCount.ToString());

                    float fHeight = m_pGamePlayUI.GetUILabelHeight(m_pGamePlayUI.SbString("txt_time_limit", iCount)) + 3f;
                    m_pGamePlayUI.SetLocalPosition(pAdd.name, new Vector3(0f, iCount * -fHeight, 0f));
                }

                m_pGamePlayUI.ActiveUI("Time_limit_set(Clone)" + iCount.ToString(), true);
                // The row text is the condition's progress text code; the counter beside it is
                // filled in by UpdateConditionProgress.
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_time_limit", iCount), pMapCondition.iCodeProgress);

                // Conditions that lead to a lose action are drawn in red.
                if (eAction == CMapAction.e_Action.lose)
                {
                    m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("txt_time_limit", iCount), Color.red);
                }
                switch (pMapCondition.eCondition)
                {
                    // Place and actionComplete conditions have no counter, so their time_limit
                    // child is hidden. UpdateConditionProgress turns their text green once
                    // bProcess is set.
                    case CMapCondition.e_Condition.place:
                    case CMapCondition.e_Condition.actionComplete:
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("time_limit", iCount), false);
                        break;
                }
                iCount++;
            }
        }
    }

    /// <summary>
    /// (지정된 Action => Condition)를 상황판에서 제거.
    /// 다수의 Condition들이 병렬로 제거되어야하므로 Coroutine 활용.
    /// </summary>
    public IEnumerator ClearBattleTargetTextList(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        int iCount = 1;
        // Refetches the list, so N follows the map manager's current list rather than the rows
        // that were built.
        m_lstMapConditionProgress = pMapManager.GetProgress();

        foreach (CMapCondition pMapCondition in m_lstMapConditionProgress)
        {
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.infinity)
            {
            
            }
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("Time_limit_set(Clone)", iCount), false);
            iCount++;
        }

        m_pGamePlayUI.ActiveUI("round_limit_set(Clone)", false);
    }

    #endregion

    #region Boss Monster HP BAR

    /// <summary>
    /// 보스 몬스터 체력바 UI 추가
    /// </summary>
    public void AddBossHP(CUnit pUnit)
    {
        string strIndex = "boss";

		string strFolder = "play_bossHP";

		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

		if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
		{
			strFolder = "play_hellgatebossHP";
		}

		if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
		{
			strFolder = "play_guildraidbossHP";
		}

		// Existence check by composed name, so repeated calls do not instantiate duplicates.
		if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString(strFolder, "(Clone)", strIndex)) == null)
        {
            int iCodeName = pUnit.sCardInfo.iCodeName;

            GameObject pAdd = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strFolder));
            m_pGamePlayUI.AddDynamicUI(pAdd.transform, "Anchor", strIndex);

            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), iCodeName);
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), 1f);
        }

        ++m_iBossCount;
    }

    /// <summary>
    /// 보스 몬스터 체력바 변경
    /// </summary>
    public void UpdateBossHP(CUnit pUnit, ScottGarland.BigInteger biOriginHP)
    {
        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return;
        }

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        if(pUnitManager.m_bPreLoadDamageProcess == true)
        {
            return;
        }

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold ||
            pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp ||
            pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion ||
            pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
        {
            return;
        }

        // Guarantees the bar exists before any of the named widgets below are edited.
        AddBossHP(pUnit);

        string strIndex = "boss";

		string strFolder = "play_bossHP";

		if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
		{
			strFolder = "play_hellgatebossHP";
		}

		if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
		{
			strFolder = "play_guildraidbossHP";
		}

		ScottGarland.BigInteger biHP = pUnit.pUnitInfo.biHP;

        if (0 < biHP && biHP < 100)
        {
            biHP = 100;
        }

        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strFolder, "(Clone)", strIndex), true, true);

        // Heroes with card index 0 show their owner's user name. Every other unit shows its card
        // code name.
        if (pUnit.eUnitType == CDefine.ekUnittype_Hero)
        {
            if (pUnit.sCardInfo.iIndex != 0)
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), pUnit.sCardInfo.iCodeName);
            }
            else
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), pUnit.pUser.pUserInfo.strName);
            }
        }
        else
        {
            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), pUnit.sCardInfo.iCodeName);
        }

        // Front fill is CDefine.CalPercent of max HP and current HP, read straight from the unit.
        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), CDefine.CalPercent(pUnit.pUnitInfo.biMaxHP, pUnit.pUnitInfo.biHP));

        // Pass 0 as biOriginHP to skip the back-bar animation.
        if (biOriginHP != 0)
        {
            m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill_back", strIndex), 0f, 1f, CDefine.CalPercent(pUnit.pUnitInfo.biMaxHP, biOriginHP), CDefine.CalPercent(pUnit.pUnitInfo.biMaxHP, pUnit.pUnitInfo.biHP));
        }

        // Deleting the pending fade before re-adding it restarts the 3-s countdown on every hit,
        // so the bar stays up while the boss keeps taking damage.
        m_pGamePlayUI.DeleteFadeUI(m_pGamePlayUI.SbString(strFolder, "(Clone)", "boss"));
        m_pGamePlayUI.AddFadeUI(m_pGamePlayUI.SbString(strFolder, "(Clone)", "boss"), 3f, 1f, false);
        m_iBossHPIndex = pUnit.iIndex;
    }

    /// <summary>
    /// Waits fDelay, then hides the play_bossHP variant only if no other boss has updated the bar
    /// since.
    /// </summary>
    public IEnumerator HideBossHP(float fDelay, int iIndex)
    {
        yield return new WaitForSeconds(fDelay);

        if (m_iBossHPIndex == iIndex)
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("play_bossHP(Clone)", "boss"), false);
        }
    }


    #endregion

    #region Gold Dungeon HP BAR

    /// <summary>
    /// 골드 던전 체력바 추가
    /// </summary>
    public void AddGoldHP(CUnit pUnit)
    {
        string strIndex = "gold";

        if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString("play_bossGold(Clone)", strIndex)) == null)
        {
            GameObject pAdd = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/play_bossGold"));
            m_pGamePlayUI.AddDynamicUI(pAdd.transform, "Anchor", strIndex);

            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), string.Empty);
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), 1f);
        }
    }

    public int GetGoldProgress()
    {
        return m_iGoldProgress;
    }

    /// <summary>
    /// 골드 던전 체력바 변경
    /// </summary>
    public void UpdateGoldHP(CUnit pUnit, CUnit pAttack = null)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // Skipped during the unit manager's preload damage pass.
        if(pUnitManager.m_bPreLoadDamageProcess == true)
        {
            return;
        }

        AddGoldHP(pUnit);

        string strIndex = "gold";

        if (!m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("play_bossGold(Clone)", strIndex)))
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("play_bossGold(Clone)", strIndex), true);
        }

        ScottGarland.BigInteger biFinalDamage = 0;

        cTeamInfo pViewTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        CUnit pViewUnit = null;
        foreach(byte btPos in pViewTeamInfo.dicTeamCharacter.Keys)
        {
            pViewUnit = pUnitManager.GetUnit(pViewTeamInfo.GetUnitIndex(btPos), false);
            if(pViewUnit == null)
            {
                continue;
            }
            biFinalDamage += pViewUnit.pPlayerInfo.biTotalAttackDamage;
        }

        ScottGarland.BigInteger biTotalMaxHP = 0;
        ScottGarland.BigInteger biSlotMaxHP = 0;
        ScottGarland.BigInteger biRestHP = 0;
        int GoldMultiSlot = 0;

        // Sums tiers until the sum exceeds the damage. If the crossing happens at the last tier,
        // or never happens, one tier is appended and the scan restarts, so at least one tier
        // always lies beyond the chosen one. The table must not be empty, since Init seeds it only
        // on guild_coop maps; with an empty list the append reads index -1.
        while (true)
        {
            biTotalMaxHP = 0;
            for(int i = 0; i < m_lstMaxHP.Count; i++)
            {
                biTotalMaxHP += m_lstMaxHP[i];
                GoldMultiSlot = i;
                
                // Strictly greater, so damage exactly equal to a running sum falls into the next
                // tier.
                if(biTotalMaxHP > biFinalDamage)
                {
                    break;
                }
            }

            if (GoldMultiSlot >= m_lstMaxHP.Count -1 )
            {
                m_lstMaxHP.Add(m_lstMaxHP[m_lstMaxHP.Count - 1] * 1025 / 1000);
            }
            else
            {
                break;
            }
        }

        // The previous tier is recorded only when the tier actually changes.
        if (m_iGoldSlot != GoldMultiSlot)
        {
            m_iPrevGoldSlot = m_iGoldSlot;
            m_iGoldSlot = GoldMultiSlot;
        }

        biRestHP = biTotalMaxHP - biFinalDamage;
        biSlotMaxHP = m_lstMaxHP[m_iGoldSlot];

        CAdvanceControl pLangAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // Colour cycles through nine mastery colours: tier 0 uses 2, tier 8 uses 10, tier 9 wraps
        // back to 2.
        Color currentCharacterColor = pLangAdvanceControl.GetMasteryColor((byte)((m_iGoldSlot % 9) + 2));
        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), currentCharacterColor);

        // Once a change has left a tier above 0, the back bar takes that older tier's colour.
        // Otherwise it keeps the current colour. Its alpha is halved in both cases.
        if (m_iPrevGoldSlot > 0)
        {
            currentCharacterColor = pLangAdvanceControl.GetMasteryColor((byte)((m_iPrevGoldSlot % 9) + 2));
        }
        currentCharacterColor.a = 0.5f;
        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("hp_bar_fill_back", strIndex), currentCharacterColor);

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("uilabel_name", strIndex), m_pGamePlayUI.SbString(pLangControl.GetText(pUnit.sCardInfo.iCodeName)));

        biRestHP = biTotalMaxHP - biFinalDamage;

        // After leaving a tier above 0, the back bar is drawn full. While m_iPrevGoldSlot is 0, it
        // copies the in-tier progress ratio instead.
        if (m_iPrevGoldSlot > 0)
        {
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill_back", strIndex), 1f);
        }
        else
        {
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill_back", strIndex), CDefine.CalPercent(biSlotMaxHP, biSlotMaxHP - biRestHP));
        }

        // Shows in-tier progress over tier max, both formatted through InsertAlphabet.
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_target", strIndex), m_pGamePlayUI.SbString(m_pGamePlayUI.SbString(m_pGamePlayUI.InsertAlphabet((biSlotMaxHP - biRestHP).ToString(), 2, false)), " / ", m_pGamePlayUI.SbString(m_pGamePlayUI.InsertAlphabet(biSlotMaxHP.ToString(), 2, false))));
        // Point label is total damage divided by 100 with truncation; 150000000 shows as 1,500,000
        // after InsertComma.
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_point", strIndex), m_pGamePlayUI.InsertComma((biFinalDamage / 100).ToString()));
        // Multiplier label is the tier index prefixed with "x", so tier 0 reads x0.
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_multi", strIndex), m_pGamePlayUI.SbString("x", m_pGamePlayUI.InsertComma(m_iGoldSlot.ToString())));

        // The front fill is animated only when in-tier progress rose since the last call. The
        // start point is the previous progress measured against the current tier's max.
        if (m_biGoldPrevHP < (biSlotMaxHP - biRestHP))
        {
            m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("hp_bar_fill", strIndex), 0f, 1f, CDefine.CalPercent(biSlotMaxHP, m_biGoldPrevHP), CDefine.CalPercent(biSlotMaxHP, biSlotMaxHP - biRestHP));
        }

        m_biGoldPrevHP = (biSlotMaxHP - biRestHP);
    }

    #endregion

    #region Picabullet UI

    /// <summary>
    /// Deactivates the FX_set UI object.
    /// </summary>
    public void OffAllParticle()
    {
        m_pGamePlayUI.ActiveUI("FX_set", false, false);
    }

    /// <summary>
    /// Keeps one bullet widget per user, keyed by the user's seq. It shows the num_ sprite for the
    /// charge count, lights the on-sprite only when the count is nonzero, and pins the widget 45
    /// left and 50 up from the unit's head in screen space.
    /// </summary>
    public void UpdatePicaBullet(CUnit pUnit)
    {
        string strIndex = pUnit.pUser.lUserSeq.ToString();

        if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString("pica_bullet(Clone)", strIndex)) == null)
        {
            GameObject pAdd = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/pica_bullet"));
            m_pGamePlayUI.AddDynamicUI(pAdd.transform, "Anchor", strIndex);
        }

        m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("pica_number", strIndex), m_pGamePlayUI.SbString("num_", pUnit.pPlayerInfo.btChargeCount));
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("pica_sprite_on", strIndex), pUnit.pPlayerInfo.btChargeCount != 0, false);

        // Default anchor is the unit's move position. The head socket wins when present. Failing
        // that, height is added above the move position. When pUnitInfo is null the default is
        // kept.
        Vector3 v3TargetPosition = pUnit.pMove.vPosition;

        if(pUnit != null)
        {
            if(pUnit.pUnitInfo == null)
            {
            }
            else if(pUnit.pVisual != null &&
            pUnit.pVisual.dicBipSocket != null &&
            pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
            {
                v3TargetPosition = pUnit.pVisual.dicBipSocket["Bip01 Head"].position;
            }
            else if(pUnit.pMove != null)
            {
                v3TargetPosition = pUnit.pMove.vPosition + new Vector3(0f, pUnit.GetHeight(), 0f);
            }
        }

        CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
        // Convert3Dto2D writes into the shared CDefine.v3Temp, which is then offset and applied
        // immediately, before anything else can reuse it.
        pCameraManager.Convert3Dto2D(v3TargetPosition, ref CDefine.v3Temp);

        CDefine.v3Temp.x -= 45f;
        CDefine.v3Temp.y += 50f;

        m_pGamePlayUI.SetLocalPosition(m_pGamePlayUI.SbString("pica_bullet(Clone)", strIndex), CDefine.v3Temp);
    }

    #endregion

    #region Visual Func.

    /// <summary>
    /// A scale of 0 means no shadow, and null is returned without taking a pooled visual. Otherwise
    /// the shadow is scaled flat (x and z by the factor, y = 1), parented under the shadow root and
    /// parked at v3NotVisiblePos until UpdatePositionToShadow moves it. Its UISprite is stored on
    /// the unit's visual or, if no unit is given, on the missile's.
    /// </summary>
    public CVisual CreateAttachShadow(CUnit pUnit, CMissile pMissile, string strPrefab, float fShadowScale=1f)
    {
        if(fShadowScale == 0f)
        {
            return null;
        }
        CVisualManager pStartInitManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pShadow = pStartInitManager.AddNotUseVisual(strPrefab);

        CDefine.v3Temp.x = CDefine.v3Temp.z = fShadowScale;
        CDefine.v3Temp.y = 1f;
        pStartInitManager.SetScale(pShadow.sVisualIndex, CDefine.v3Temp);

        pShadow.pTransform.parent = m_goDynamicShadow.transform;
        pShadow.pTransform.position = CDefine.v3NotVisiblePos;

        // Each recognised prefab fills a different sprite slot. Black shadow and the
        // arrow/goblin/boss shadows use alpha 1, and the 3v3 mark uses alpha 0.785. Any other
        // prefab is returned without being registered on an owner.
        if(strPrefab == "Prefabs/FX/FX_blackshadow")
        {
            if (pUnit != null)
            {
                pUnit.pVisual.uiSpriteShadow = (UISprite)pShadow.pGameObject.GetComponentInChildren(typeof(UISprite));
                pUnit.pVisual.uiSpriteShadow.alpha = 1f;
            }
            else if (pMissile != null)
            {
                pMissile.pVisual.uiSpriteShadow = (UISprite)pShadow.pGameObject.GetComponentInChildren(typeof(UISprite));
                pMissile.pVisual.uiSpriteShadow.alpha = 1f;
            }
        }
        else if(strPrefab == "Prefabs/FX/FX_arrowshadow"
            || strPrefab == "Prefabs/FX/FX_goblin_shadow"
            || strPrefab == "Prefabs/FX/FX_boss_shadow")
        {
            if (pUnit != null)
            {
                pUnit.pVisual.uiSpriteArrow = (UISprite)pShadow.pGameObject.GetComponentInChildren(typeof(UISprite));
                pUnit.pVisual.uiSpriteArrow.alpha = 1f;
            }
            else if (pMissile != null)
            {
                pMissile.pVisual.uiSpriteArrow = (UISprite)pShadow.pGameObject.GetComponentInChildren(typeof(UISprite));
                pMissile.pVisual.uiSpriteArrow.alpha = 1f;
            }
        }
        else if(strPrefab == "Prefabs/FX/FX_3v3shadow")
        {
            if (pUnit != null)
            {
                pUnit.pVisual.uiSprite3v3Mark = (UISprite)pShadow.pGameObject.GetComponentInChildren(typeof(UISprite));
                pUnit.pVisual.uiSprite3v3Mark.alpha = 0.785f;
            }
            else if (pMissile != null)
            {
                pMissile.pVisual.uiSprite3v3Mark = (UISprite)pShadow.pGameObject.GetComponentInChildren(typeof(UISprite));
                pMissile.pVisual.uiSprite3v3Mark.alpha = 0.785f;
            }
        }
        return pShadow;
    }

    /// <summary>
    /// Places the shadow at the given position, with y snapped to the nearest NavMesh point within
    /// 100 units. If no NavMesh point is found, the given y stays. pParentVisual is only
    /// null-checked here.
    /// </summary>
    public void UpdatePositionToShadow(CVisual pShadow, CVisual pParentVisual, 
        Vector3 v3Position)
    {
        if (pShadow == null || pShadow.pTransform == null)
        {
            return;
        }

        if(pParentVisual == null)
        {
            return;
        }

        Vector3 v3Pos = v3Position;
        // SamplePosition writes into the shared static CDefine.pNavMeshHit.
        if(NavMesh.SamplePosition(v3Pos, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas))
        {
            v3Pos.y = CDefine.pNavMeshHit.position.y;
        }
        pShadow.pTransform.position = v3Pos;
    }

    /// <summary>
    /// Same as the overload above, but follows the parent visual's transform position and also
    /// requires that transform to be non-null.
    /// </summary>
    public void UpdatePositionToShadow(CVisual pShadow, CVisual pParentVisual)
    {
        if (pShadow == null || pShadow.pTransform == null)
        {
            return;
        }

        if (pParentVisual == null || pParentVisual.pTransform == null)
        {
            return;
        }

        Vector3 v3Pos = pParentVisual.pTransform.position;
        if (NavMesh.SamplePosition(v3Pos, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas))
        {
            v3Pos.y = CDefine.pNavMeshHit.position.y;
        }
        pShadow.pTransform.position = v3Pos;
    }

    /// <summary>
    /// 위험 표시
    /// </summary>
    public CVisual CreateAttachDangerMark(CUnit pUnit, CMissile pMissile = null)
    {
        return null;
    }

    /// <summary>
    /// 위험 표시 위치갱신
    /// </summary>
    public void UpdatePositionToDangerMark(CVisual pDangerMark, CMove pMove, CVisual pParentVisual, CUnit pUnit = null, CMissile pMissile = null)
    {
    }

    #endregion

    #region 2D Visual by AddEffect

    /// <summary>
    /// Queues a floating damage number, unless the text option is off or the sleep child UI is
    /// open. A pooled visual is attached under dynamicUIPanel and hidden, its pending fade is
    /// cancelled, and an entry is added. UpdateDamageUI shows it on its next pass, writes the
    /// number and keeps it at v3Pos.
    /// </summary>
    public void AddDamage2DUI(string strUI, CUnit pUnit, Vector3 v3Pos, BigInteger biDamage, cGameText.e_Type eType = cGameText.e_Type.none, bool bFury = false, bool bPostProcess = false)
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        if (pOptionControl.eText == COptionControl.E_TEXT.TEXT_OFF)
        {
            return;
        }

        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

        GameObject pVisualObj = pVisual.pGameObject;
        string strIndex = string.Empty;
        // Only a visual that has never been attached lacks "|", so it gets a fresh suffix. A
        // reused pooled object keeps its earlier suffix.
        if (!pVisualObj.name.Contains("|"))
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUIPanel", strIndex);
        }

        // The suffix is recovered from the object name in either case: a name ending in "|12"
        // yields "|12", which later prefixes child names such as UISprite_num.
        int iIndex = pVisualObj.name.IndexOf("|");
        strIndex = pVisualObj.name.Substring(iIndex, pVisualObj.name.Length - iIndex);
        m_pGamePlayUI.ActiveUI(pVisualObj.name, false);
        m_pGamePlayUI.DeleteFadeUI(pVisualObj.name);

        cGameText pDamageUI = new cGameText();
        pDamageUI.fTime = Time.time;
        pDamageUI.pVisual = pVisual;
        pDamageUI.pUnit = pUnit;
        pDamageUI.v3Position = v3Pos;
        pDamageUI.biDamage = biDamage;
        pDamageUI.eType = eType;
        pDamageUI.strIndex = strIndex;
        pDamageUI.bFury = bFury;

        m_lstDamageUI.Add(pDamageUI);
        ++m_iDamageUICount;
        
        // With bPostProcess, the visual is attached and then returned to the pool, and the entry
        // is dropped, so nothing is shown.
        if(bPostProcess)
        {
            pDamageUI.fTime = Time.time - 5f;
            pVisualManager.SetUseVisual(pDamageUI.pVisual.sVisualIndex, false);
            m_lstDamageUI.RemoveAt(m_lstDamageUI.Count - 1);
        }
    }

    /// <summary>
    /// Expires the first floating entry that belongs to the unit, whatever its type. Its fTime
    /// becomes 0, so the next UpdateDamageUI pass removes it once Time.time exceeds 1.4 s.
    /// </summary>
    public void TimeOverHpBar2DUI(CUnit pUnit)
    {
        if(m_lstDamageUI.Count > 0 && pUnit != null)
        {
            for (int i = 0; i < m_lstDamageUI.Count; i++)
            {
                if (m_lstDamageUI[i].pUnit == null)
                {
                    continue;
                }

                if (m_lstDamageUI[i].pUnit.iIndex == pUnit.iIndex)
                {
                    cGameText pGameText = m_lstDamageUI[i];
                    pGameText.fTime = 0f;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 스테이지 클리어 아이템 획득 표시 UI 추가
    /// </summary>
    public void AddItem2DUI(string strUI, CUnit pUnit = null, int iItemIndex = 0, string strSprite = "")
    {
        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

        GameObject pVisualObj = pVisual.pGameObject;
        string strIndex = string.Empty;
        if (!pVisualObj.name.Contains("|"))
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUIPanel", strIndex);
        }

        int iIndex = pVisualObj.name.IndexOf("|");
        strIndex = pVisualObj.name.Substring(iIndex, pVisualObj.name.Length - iIndex);

        cGameText pDamageUI = new cGameText();
        pDamageUI.fTime = Time.time;
        pDamageUI.pVisual = pVisual;
        pDamageUI.pUnit = pUnit;
        pDamageUI.eType = cGameText.e_Type.damage;
        pDamageUI.biHP = 0;
        pDamageUI.biMaxHP = 0;

        {
            UILabel pUILabel = null;
            for (int i = 0; i < pVisual.lstUILabel.Count; i++)
            {
                pUILabel = pVisual.lstUILabel[i];
                if (pUILabel == null)
                {
                    continue;
                }
                pUILabel.text = strSprite;
            }
        }

        // pUnit may be null here, so it is checked before any dereference.
        if (pUnit != null && pUnit.pVisual != null && pUnit.pVisual.dicBipSocket != null && pUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
        {
            pDamageUI.v3Position = pUnit.pVisual.dicBipSocket["Bip01"].position;
            pDamageUI.v3Position.y += 1.5f;

            CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
            pCameraManager.Convert3Dto2D(pDamageUI.v3Position, ref CDefine.v3Temp);
            CDefine.v3Temp.y -= 70f;
            m_pGamePlayUI.SetLocalPosition(pDamageUI.pVisual.pGameObject.name, CDefine.v3Temp);

        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CItem.e_Type eType = pItemControl.GetItemType(iItemIndex);

        // Exactly one of the five slot sprites is active, the one matching the item type. Other
        // item types leave all five hidden and set no icon.
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_rune", strIndex), eType == CItem.e_Type.rune, false);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_material", strIndex), eType == CItem.e_Type.material, false);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_etc", strIndex), eType == CItem.e_Type.etc, false);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_part", strIndex), eType == CItem.e_Type.part, false);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("slot_sprite_relic", strIndex), eType == CItem.e_Type.relic, false);
        switch (eType)
        {
            case CItem.e_Type.rune: stRuneInfo sRune = pItemControl.GetRuneInfo(iItemIndex); m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_rune", strIndex), sRune.strIcon); break;
            case CItem.e_Type.material: stMaterialInfo sMaterial = pItemControl.GetMaterialInfo(iItemIndex); m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_material", strIndex), sMaterial.strIcon); break;
            case CItem.e_Type.etc: stEtcInfo sEtc = pItemControl.GetEtcInfo(iItemIndex); m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_etc", strIndex), sEtc.strIcon); break;
            case CItem.e_Type.part: stPartInfo sPart = pItemControl.GetPartInfo(iItemIndex); m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_part", strIndex), sPart.strIcon); break;
            case CItem.e_Type.relic: stRelicInfo sRelic = pItemControl.GetRelicInfo(iItemIndex); m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("slot_sprite_relic", strIndex), sRelic.strIcon); break;
        }

        pDamageUI.strIndex = strIndex;

        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt2D", strIndex), strSprite);

        m_lstDamageUI.Add(pDamageUI);
        ++m_iDamageUICount;
    }

    /// <summary>
    /// Adds an HP bar, a text or an effect widget and returns its visual. It returns null while the
    /// sleep child UI is open, and also when an existing HP bar is reused. For hpbar, an entry with
    /// the same unit and the same prefab path is refreshed instead: its timer restarts, its HP
    /// values update and bActive clears, so UpdateDamageUI rewrites the fill. Each refresh
    /// therefore extends the bar's life by 1.4 s.
    /// </summary>
    public CVisual AddText2DUI(string strUI, BigInteger biHP, BigInteger biMaxHP, CUnit pUnit = null, cGameText.e_Type eType = cGameText.e_Type.none, string strSprite = "game_over", bool bPostProcess = false, Vector3 v3Position = default(Vector3))
    {
        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return null;
        }

        if (eType == cGameText.e_Type.hpbar)
        {
            if (m_lstDamageUI.Count > 0 && pUnit != null)
            {
                for (int i = 0; i < m_lstDamageUI.Count; i++)
                {
                    if (m_lstDamageUI[i].pUnit == null)
                    {
                        continue;
                    }

                    if (m_lstDamageUI[i].pUnit.iIndex == pUnit.iIndex &&
                        m_lstDamageUI[i].pVisual.strPath == strUI)
                    {
                        cGameText pGameText = m_lstDamageUI[i];
                        pGameText.fTime = Time.time;
                        pGameText.biHP = biHP;
                        pGameText.biMaxHP = biMaxHP;
                        pGameText.bActive = false;

                        return null;
                    }
                }
            }
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

        GameObject pVisualObj = pVisual.pGameObject;
        string strIndex = string.Empty;
        if (!pVisualObj.name.Contains("|"))
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUIPanel", strIndex);
        }

        int iIndex = pVisualObj.name.IndexOf("|");
        strIndex = pVisualObj.name.Substring(iIndex, pVisualObj.name.Length - iIndex);

        cGameText pDamageUI = new cGameText();
        pDamageUI.fTime = Time.time;
        pDamageUI.pVisual = pVisual;
        pDamageUI.pUnit = pUnit;
        pDamageUI.eType = eType;
        pDamageUI.biHP = biHP;
        pDamageUI.biMaxHP = biMaxHP;

        // HP bars start hidden and are shown by UpdateDamageUI. Text is placed 70 below the Bip01
        // screen point. Effects are placed at the given world position converted to screen space.
        if (eType == cGameText.e_Type.hpbar)
        {
            m_pGamePlayUI.ActiveUI(pVisualObj.name, false);
        }
        else if (eType == cGameText.e_Type.text)
        {
            if (pVisual.lstUILabel != null)
            {
                UILabel pUILabel = null;
                for (int i = 0; i < pVisual.lstUILabel.Count; i++)
                {
                    pUILabel = pVisual.lstUILabel[i];
                    if (pUILabel == null)
                    {
                        continue;
                    }
                    pUILabel.text = strSprite;
                }
            }

            if (pUnit != null && pUnit.pVisual != null && pUnit.pVisual.dicBipSocket != null && pUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
            {
                pDamageUI.v3Position = pUnit.pVisual.dicBipSocket["Bip01"].position;

                CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                pCameraManager.Convert3Dto2D(pDamageUI.v3Position, ref CDefine.v3Temp);
                CDefine.v3Temp.y -= 70f;
                m_pGamePlayUI.SetLocalPosition(pDamageUI.pVisual.pGameObject.name, CDefine.v3Temp);

            }
        }
        else if(eType == cGameText.e_Type.effect)
        {
            pDamageUI.v3Position = v3Position;

            CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
            pCameraManager.Convert3Dto2D(pDamageUI.v3Position, ref CDefine.v3Temp);
            m_pGamePlayUI.SetLocalPosition(pDamageUI.pVisual.pGameObject.name, CDefine.v3Temp);
        }

        pDamageUI.strIndex = strIndex;

        // The UISprite_txt2D label gets strSprite for every type; the default is "game_over".
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt2D", strIndex), strSprite);

        m_lstDamageUI.Add(pDamageUI);
        ++m_iDamageUICount;

        // As in AddDamage2DUI, the entry is dropped and the visual pooled again. The returned
        // visual is then already back in the pool.
        if (bPostProcess)
        {
            pDamageUI.fTime = Time.time - 5f;
            pVisualManager.SetUseVisual(pDamageUI.pVisual.sVisualIndex, false);
            m_lstDamageUI.RemoveAt(m_lstDamageUI.Count - 1);
        }

        return pVisual;
    }

    /// <summary>
    /// Spawns a pooled effect at a world position and schedules its return to the pool. It returns
    /// null for a null or empty path, while the sleep child UI is open, or when the pool yields
    /// nothing.
    /// </summary>
    public CVisual AddDamageFX(string strFX, Vector3 v3Position, float fScale = 0f, float _fDurationTime = 0f, bool bReplay = false, bool bNoCameraRotation = false)
    {
        if (string.IsNullOrEmpty(strFX))
        {
            return null;
        }

        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return null;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strFX, false, v3Position, default(Quaternion), false);

        if (pVisual != null)
        {
            pVisualManager.SetPosition(pVisual.sVisualIndex, v3Position);

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            // Lifetime falls back from the explicit duration to the particle duration, then to 2
            // s. The pool-return trigger fires at Time.time plus that value.
            float fDuration = _fDurationTime;
            if (fDuration == 0f)
            {
                fDuration = pVisualManager.GetParticleDurationTime(pVisual.sVisualIndex);
            }

            if (fDuration == 0f)
            {
                fDuration = 2f;
            }

            // A scale of 0 means 1 for the transform, but SetParticleScale still receives the raw
            // fScale, including 0.
            if (fScale == 0f)
            {
                pVisualManager.SetScale(pVisual.sVisualIndex, 1f);
            }
            else
            {
                pVisualManager.SetScale(pVisual.sVisualIndex, fScale);
            }
            pVisualManager.SetParticleScale(pVisual.sVisualIndex, fScale);

            COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            if (pOptionControl.eGraphic == COptionControl.E_GRAPHIC.GRAPHIC_LOW)
            {
                pVisualManager.SetLowGraphicParticle(pVisual.sVisualIndex);
            }

            pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fDuration, 0, pVisual.sVisualIndex, false));

            // Fx_warning goes under the warning root by exact path match. Everything else goes
            // under ModelMissile.
            if (strFX == "Prefabs/FX/Fx_warning")
            {
                pVisual.pTransform.parent = m_goDynamicWarning.transform;
            }
            else
            {
                pVisual.pTransform.parent = m_goModelMissile.transform;
            }

            if (!bNoCameraRotation)
            {
                // The camera-facing component is added only once per pooled object and stays on it
                // across reuse.
                if (pVisual.pRotationToCamera == null)
                {
                    pVisual.pRotationToCamera = (CRotationToCamera)pVisual.pGameObject.AddComponent(typeof(CRotationToCamera));

                    CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                    pVisual.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
                }
            }

            // The coin effect plays its animation and a trigger stops it 0.9 s later.
            if (strFX == "Prefabs/FX/obj_Coin_02")
            {
                pVisualManager.AnimationPlay(pVisual.sVisualIndex, "obj_Coin_02");
                pTriggerManager.CreateTrigger(new CTriggerAnimationStop(Time.time + 0.9f, 0f, 0, "obj_Coin_02", pVisual.sVisualIndex));
            }

            // With a nonzero scale, these three path families are flattened: x and z take fScale
            // and y is 1. This replaces the uniform scale set above.
            if (fScale != 0)
            {
                if (strFX.Contains("Prefabs/FX/Fx_warning") ||
                    strFX.Contains("Prefabs/Missile/net_02") ||
                    strFX.Contains("Prefabs/Missile/Cyclone_red1"))
                {
                    CDefine.v3Temp.x = CDefine.v3Temp.z = fScale;
                    CDefine.v3Temp.y = 1f;
                    pVisualManager.SetScale(pVisual.sVisualIndex, CDefine.v3Temp);
                }
            }
        }

        return pVisual;
    }

    /// <summary>
    /// Shows a short text just above the unit's head (height plus 0.5) under dynamicUISprite on
    /// layer 0, facing the camera. It shows the text and then issues a deactivate call carrying
    /// 0.4f. The entry has type none, so UpdateDamageUI only marks it active and removes it after
    /// 1.4 s.
    /// </summary>
    public void Count3DText(string strUI, CUnit pUnit, string strUISprite)
    {
        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return;
        }

        // Reads pUnit.pMove directly, so pUnit and its move component must exist.
        Vector3 v3Position = pUnit.pMove.vPosition;
        v3Position.y += pUnit.GetHeight() + 0.5f;

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

        GameObject pVisualObj = pVisual.pGameObject;
        string strIndex = string.Empty;
        if (!pVisualObj.name.Contains("|"))
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUISprite", strIndex);
        }

        int iIndex = pVisualObj.name.IndexOf("|");
        strIndex = pVisualObj.name.Substring(iIndex, pVisualObj.name.Length - iIndex);
        m_pGamePlayUI.SetLayer(pVisualObj.name, 0, true);
        m_pGamePlayUI.SetLayer(m_pGamePlayUI.SbString("UISprite_txt", strIndex), 0, true);
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt", strIndex), strUISprite);
        m_pGamePlayUI.SetLocalPosition(pVisualObj.name, v3Position);

        m_pGamePlayUI.ActiveUI(pVisualObj.name, true);
        m_pGamePlayUI.ActiveUI(pVisualObj.name, false, false, 0.4f);
        m_pGamePlayUI.SetTweenerEnable(pVisualObj.name, true);

        if (pVisual.pRotationToCamera == null)
        {
            pVisual.pRotationToCamera = (CRotationToCamera)pVisual.pGameObject.AddComponent(typeof(CRotationToCamera));

            CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
            pVisual.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
        }

        cGameText pDamageUI = new cGameText();
        pDamageUI.fTime = Time.time;
        pDamageUI.pVisual = pVisual;
        pDamageUI.strIndex = strIndex;

        m_lstDamageUI.Add(pDamageUI);
        ++m_iDamageUICount;
    }

    /// <summary>
    /// Like Count3DText, but gated by the text option as well as the sleep UI. It places the text
    /// at a world position, tints it with color, adds a 1-s moving animation at scale 0.5, and
    /// issues the deactivate call with 1.0f.
    /// </summary>
    public void Add3DText(string strUI, Vector3 v3Position, string strUISprite, Color color, bool bReplay = false)
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        if (pOptionControl.eText == COptionControl.E_TEXT.TEXT_OFF)
        {
            return;
        }

        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

        GameObject pVisualObj = pVisual.pGameObject;
        string strIndex = string.Empty;
        if (!pVisualObj.name.Contains("|"))
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUISprite", strIndex);
        }

        int iIndex = pVisualObj.name.IndexOf("|");
        strIndex = pVisualObj.name.Substring(iIndex, pVisualObj.name.Length - iIndex);
        m_pGamePlayUI.SetLayer(pVisualObj.name, 0, true);
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_txt", strIndex), strUISprite);
        m_pGamePlayUI.SetLocalPosition(pVisualObj.name, v3Position);

        CUI.E_MOVING_UI_POSITION ePositionType = CUI.E_MOVING_UI_POSITION.E_TOP_CENTER;
        float fScale = 0.5f;

        m_pGamePlayUI.AddMovingUI(pVisualObj.name, 0, 1f, ePositionType, fScale, false, true, true);
        m_pGamePlayUI.ActiveUI(pVisualObj.name, true);
        m_pGamePlayUI.ActiveUI(pVisualObj.name, false, false, 1.0f);
        m_pGamePlayUI.SetTweenerEnable(pVisualObj.name, true);
        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("UISprite_txt", strIndex), color);

        if (pVisual.pRotationToCamera == null)
        {
            pVisual.pRotationToCamera = (CRotationToCamera)pVisual.pGameObject.AddComponent(typeof(CRotationToCamera));

            CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
            pVisual.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
        }

        cGameText pDamageUI = new cGameText();
        pDamageUI.fTime = Time.time;
        pDamageUI.pVisual = pVisual;
        pDamageUI.strIndex = strIndex;

        m_lstDamageUI.Add(pDamageUI);
        ++m_iDamageUICount;
    }

    /// <summary>
    /// Places a damage-number set at a world position on layer 0 with a moving animation and leaves
    /// it inactive. Its entry has type none, so UpdateDamageUI activates it on the next pass and
    /// removes it 1.4 s later.
    /// </summary>
    public void AddDamageText(Vector3 v3Position, int iDamage)
    {
        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/UI/UISprite_damage_set");

        GameObject pVisualObj = pVisual.pGameObject;
        string strIndex = string.Empty;
        if (!pVisualObj.name.Contains("|"))
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iDamageUICount);
            m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUISprite", strIndex);
        }

        int iIndex = pVisualObj.name.IndexOf("|");
        strIndex = pVisualObj.name.Substring(iIndex, pVisualObj.name.Length - iIndex);
        m_pGamePlayUI.SetLayer(pVisualObj.name, 0, true);
        m_pGamePlayUI.SetLocalPosition(pVisualObj.name, v3Position);

        CUI.E_MOVING_UI_POSITION ePositionType = CUI.E_MOVING_UI_POSITION.E_TOP_CENTER;
        float fScale = 0.5f;

        m_pGamePlayUI.AddMovingUI(pVisualObj.name, 0, 1f, ePositionType, fScale, false, true, true);
        m_pGamePlayUI.ActiveUI(pVisualObj.name, false);

        if (pVisual.pRotationToCamera == null)
        {
            pVisual.pRotationToCamera = (CRotationToCamera)pVisual.pGameObject.AddComponent(typeof(CRotationToCamera));

            CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
            pVisual.pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
        }

        cGameText pDamageUI = new cGameText();
        pDamageUI.fTime = Time.time;
        pDamageUI.pVisual = pVisual;
        pDamageUI.strIndex = strIndex;

        m_lstDamageUI.Add(pDamageUI);
        ++m_iDamageUICount;
    }

    /// <summary>
    /// 아이템을 먹는 시각적인 효과
    /// </summary>
    public void AddGetItemFx(string strUI, Vector3 v3Position, float fTime)
    {
        if (m_pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep) != null)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

        if (pVisual != null)
        {
            pVisual.pTransform.parent = m_goModelMissile.transform;

            pVisualManager.SetPosition(pVisual.sVisualIndex, v3Position);

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0, pVisual.sVisualIndex, false));
        }
    }

    /// <summary>
    /// Attaches a pooled effect that follows a bone of the unit; heroes always use "Bip01 Head". If
    /// the unit already has a child with this path, only its timer is re-armed, and only when
    /// fRemoveTime is nonzero. Returns the new visual index, or 0 both when reusing and when the
    /// pool yields nothing.
    /// </summary>
    public short AddHeadFx(CUnit pUnit, string strUI, string strBip = "", float fScale = 1f, bool bCalPos = true, bool bAnim = true, float fRemoveTime = 0f)
    {
        if (pUnit.eUnitType == CDefine.ekUnittype_Hero)
        {
            strBip = "Bip01 Head";
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        short sIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, strUI);
        if (sIndex != 0)
        {
            // Re-arming removes the pending pool-return trigger, re-adds the child, reactivates it
            // and schedules a fresh return, so the effect lives fRemoveTime from now rather than
            // from its first start.
            if (fRemoveTime != 0f)
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.RemoveTrigger(sIndex, typeof(CTriggerSetUseVisual));

                pVisualManager.AddChild(pUnit.sVisualIndex, sIndex);
                pVisualManager.SetUseVisual(sIndex, true);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fRemoveTime, 0, sIndex, false));
            }
        }
        else
        {
            CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);
            if (pVisual != null)
            {
                // Parked out of view until CStunStartPosition moves it onto the bone.
                pVisual.pTransform.localPosition = CDefine.v3NotVisiblePos;

                if (pVisual.pStunStartPosition == null)
                {
                    pVisual.pStunStartPosition = (CStunStartPosition)pVisual.pGameObject.AddComponent(typeof(CStunStartPosition));
                }

                pVisualManager.SetScale(pVisual.sVisualIndex, fScale);
                pVisualManager.SetParticleScale(pVisual.sVisualIndex, fScale);

                pVisual.pStunStartPosition.SetParentUnit(pUnit, strBip, bCalPos);
                pVisualManager.AddChild(pUnit.sVisualIndex, pVisual.sVisualIndex);

                pVisual.pTransform.parent = m_goModelMissile.transform;
                pVisual.pTransform.localRotation = Quaternion.identity;

                if (bAnim)
                {
                    pVisualManager.AnimationSpeed(pVisual.sVisualIndex, "Turn", 1f);
                }

                // With fRemoveTime 0 there is no pool-return trigger, so the effect stays until
                // something else releases it.
                if (fRemoveTime != 0f)
                {
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fRemoveTime, 0, pVisual.sVisualIndex, false));
                }

                return pVisual.sVisualIndex;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same attach and re-arm pattern as AddHeadFx, for stun stars. A new star's removal is always
    /// scheduled at Time.time plus fTime, and the animation speed is fSpeed.
    /// </summary>
    public void AddStunStar(CUnit pUnit, string strUI, Vector3 v3Position, float fTime, string strBip = "", float fSpeed = 1f)
    {
        if (pUnit.eUnitType == CDefine.ekUnittype_Hero)
        {
            strBip = "Bip01 Head";
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        short sIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, strUI);
        if (sIndex != 0)
        {
            if (fTime != 0f)
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.RemoveTrigger(sIndex, typeof(CTriggerSetUseVisual));

                pVisualManager.AddChild(pUnit.sVisualIndex, sIndex);
                pVisualManager.SetUseVisual(sIndex, true);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0, sIndex, false));
            }
        }
        else
        {
            CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);
            if (pVisual != null)
            {
                pVisual.pTransform.localPosition = CDefine.v3NotVisiblePos;
                pVisual.pTransform.localScale = pVisual.v3Scale;

                // Stars grow with tall units: height 6 scales the prefab scale by 2, while units 3
                // or shorter keep the prefab scale.
                if(pUnit.GetHeight() / 3f > 1f)
                {
                    pVisual.pTransform.localScale *= pUnit.GetHeight() / 3f;
                }

                if (pVisual.pStunStartPosition == null)
                {
                    pVisual.pStunStartPosition = (CStunStartPosition)pVisual.pGameObject.AddComponent(typeof(CStunStartPosition));
                }

                pVisual.pStunStartPosition.SetParentUnit(pUnit, strBip, true);
                pVisualManager.AddChild(pUnit.sVisualIndex, pVisual.sVisualIndex);

                pVisual.pTransform.parent = m_goModelMissile.transform;

                pVisualManager.AnimationSpeed(pVisual.sVisualIndex, "Turn", fSpeed);

                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0, pVisual.sVisualIndex, false));
            }
        }
    }

    /// <summary>
    /// Same re-arm pattern for a tentacle effect placed at the unit's feet and scaled by the unit's
    /// height.
    /// </summary>
    public void AddTentacle(string strUI, CUnit pUnit, float fTime)
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        short sIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, strUI);
        if (sIndex != 0)
        {
            if (fTime != 0f)
            {
                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.RemoveTrigger(sIndex, typeof(CTriggerSetUseVisual));

                pVisualManager.AddChild(pUnit.sVisualIndex, sIndex);
                pVisualManager.SetUseVisual(sIndex, true);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0, sIndex, false));
            }
        }
        else
        {
            CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);
            if (pVisual != null)
            {
                float fDistance = pUnit.GetHeight();
                pVisualManager.SetPosition(pVisual.sVisualIndex, pUnit.pMove.vPosition);
                pVisualManager.SetScale(pVisual.sVisualIndex, fDistance);

                pVisualManager.AnimationPlay(pVisual.sVisualIndex, "Tentacle_up");
                // Queues enough idle loops for the duration, at five per second. fTime 2 queues
                // 10, and fTime 1.1 queues 6, because the float bound 5.5 admits i = 5.
                for(int i = 0; i < fTime * 5f;i++)
                    pVisualManager.AnimationPlayQueued(pVisual.sVisualIndex, "Tentacle_idle");
                pVisualManager.AddChild(pUnit.sVisualIndex, pVisual.sVisualIndex);

                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0, pVisual.sVisualIndex, false));
            }
        }
    }

    /// <summary>
    /// Waits fDelay, then runs the synchronous overload.
    /// </summary>
    public IEnumerator Add2DInGameUI(float fDelay, string strParent, string strUI, UITweener.Style uiStyle, float fActiveTime = 0f, bool bPostProcess=false)
    {
        yield return new WaitForSeconds(fDelay);
        Add2DInGameUI(strParent, strUI, uiStyle, fActiveTime, bPostProcess);
    }

    /// <summary>
    /// Shows a UI prefab found by its file name plus "(Clone)"; "Prefabs/UI/Fx_blood" becomes
    /// Fx_blood(Clone). The prefab is instantiated under strParent only once. bPostProcess matters
    /// only on that first creation, when it hides the new object and returns. Otherwise the object
    /// is toggled off and on to restart it, its tween style is set, and a timed hide follows when
    /// fActiveTime is positive.
    /// </summary>
    public void Add2DInGameUI(string strParent, string strUI, UITweener.Style uiStyle = UITweener.Style.Once, float fActiveTime = 0f, bool bPostProcess = false)
    {
        string[] strUITemp = strUI.Split('/');
        string strUIName = strUITemp[strUITemp.Length - 1];
        if (m_pGamePlayUI.GetUI(m_pGamePlayUI.SbString(strUIName, "(Clone)")) == null)
        {
            GameObject pAdd = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load(strUI));
            m_pGamePlayUI.AddDynamicUI(pAdd.transform, strParent, string.Empty);
            if(bPostProcess)
            {
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strUIName, "(Clone)"), false);
                return;
            }
        }

        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strUIName, "(Clone)"), false);
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strUIName, "(Clone)"), true);
        m_pGamePlayUI.SetTweenerStyle(m_pGamePlayUI.SbString(strUIName, "(Clone)"), uiStyle);

        if (fActiveTime > 0f)
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString(strUIName, "(Clone)"), false, false, fActiveTime);
        }
        m_pGamePlayUI.SetTweenerEnable(m_pGamePlayUI.SbString(strUIName, "(Clone)"), true, true);

        // The multi-pass banner shows how many stages were skipped: stage 15 after previous stage
        // 10 gives 15 - 11 = 4 in place of [value1].
        if (strUI == "Prefabs/FX/stage_multi_pass_set")
        {
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
            string strSet = pLanguageControl.GetText(30600004).Replace("[value1]", (pMapManager.GetStage() - (pMapManager.GetPrevStage() + 1)).ToString());
            m_pGamePlayUI.EditUILabelText("stage_multi_pass_txt", strSet);
            m_pGamePlayUI.EditUILabelText("stage_multi_pass_txt02", strSet);
        }
    }

    /// <summary>
    /// Removes the named clone, but only while it is active.
    /// </summary>
    public void Remove2DInGameUI(string strUI)
    {
        if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString(strUI, "(Clone)")))
        {
            m_pGamePlayUI.RemoveDynamicUI(m_pGamePlayUI.SbString(strUI, "(Clone)"), true);
        }
    }

    /// <summary>
    /// Returns every floating widget to the pool, hides any that are still active, and empties the
    /// list.
    /// </summary>
    public void ClearDamageUI()
    {
        cGameText pDamageUI;

        for (int i = 0; i < m_lstDamageUI.Count; i++)
        {
            pDamageUI = m_lstDamageUI[i];

            CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
            pVisualManager.SetUseVisual(pDamageUI.pVisual.sVisualIndex, false);
            if (m_pGamePlayUI.GetActiveUI(pDamageUI.pVisual.pGameObject.name))
            {
                m_pGamePlayUI.ActiveUI(pDamageUI.pVisual.pGameObject.name, false);
            }
        }

        m_lstDamageUI.Clear();
    }

    /// <summary>
    /// Starts a fade on matching floating widgets, each only once, since bFade blocks a second
    /// fade. Removal still happens through the 1.4-s expiry in UpdateDamageUI.
    /// </summary>
    public void FadeOutDamageUI(string strUI, CUnit pUnit = null, cGameText.e_Type eType = cGameText.e_Type.none, float fDelay = 0f, float fFadeTime = 1f)
    {
        cGameText pDamageUI;

        for (int i = 0; i < m_lstDamageUI.Count; i++)
        {
            pDamageUI = m_lstDamageUI[i];

            if (pDamageUI == null || pDamageUI.pVisual == null ||
                pDamageUI.pVisual.pGameObject == null)
            {
                continue;
            }

            bool bCheck = true;
            // 유닛체크
            if (pDamageUI.pUnit != null && pUnit != null)
            {
                if (pDamageUI.pUnit.iIndex != pUnit.iIndex)
                {
                    bCheck = false;
                }
            }

            // 타입체크
            if (bCheck)
            {
                if (pDamageUI.eType == eType &&
                    !pDamageUI.bFade)
                {
                    // && binds tighter than ||, so this reads (path given and equal) or (path
                    // empty). An empty strUI matches every path.
                    if (!string.IsNullOrEmpty(strUI) && pDamageUI.pVisual.strPath == strUI ||
                       string.IsNullOrEmpty(strUI))
                    {
                        // 페이드 아웃
                        pDamageUI.bFade = true;
                        m_pGamePlayUI.AddFadeUI(pDamageUI.pVisual.pGameObject.name, fDelay, fFadeTime, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 인게임 UI 업데이트
    /// </summary>
    private void UpdateDamageUI()
    {
        cGameText pDamage;

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

        for (int i = 0; i < m_lstDamageUI.Count; i++)
        {
            pDamage = m_lstDamageUI[i];

            if (pDamage == null || pDamage.pVisual == null ||
                pDamage.pVisual.pGameObject == null)
            {
                // Removing at i and stepping i back keeps the loop from skipping the entry that
                // shifts into slot i.
                m_lstDamageUI.RemoveAt(i);
                i--;
                continue;
            }

            // 시간제한
            if (pDamage.fTime + 1.4f < Time.time)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
                pVisualManager.SetUseVisual(pDamage.pVisual.sVisualIndex, false);

                if (m_pGamePlayUI.GetActiveUI(pDamage.pVisual.pGameObject.name))
                {
                    m_pGamePlayUI.ActiveUI(pDamage.pVisual.pGameObject.name, false);
                }

                m_lstDamageUI.RemoveAt(i);
                i--;
            }
            else
            {
                if (!pDamage.bActive)
                {
                    pDamage.bActive = true;

                    if (!m_pGamePlayUI.GetActiveUI(pDamage.pVisual.pGameObject.name))
                    {
                        m_pGamePlayUI.ActiveUI(pDamage.pVisual.pGameObject.name, true, true);

                        // The fury tint applies only when this pass itself activated the object,
                        // so an object that was already active keeps its colour.
                        if (pDamage.bFury && pDamage.eType == cGameText.e_Type.damage)
                        {
                            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("UISprite_num", pDamage.strIndex), Color.red);
                        }
                    }

                    if (pDamage.eType == cGameText.e_Type.damage)
                    {
                        // Damage entries write the formatted number, reset the update_damage child
                        // to its origin and start its upward move. The move starts only on the
                        // activation pass.
                        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("UISprite_num", pDamage.strIndex), m_pGamePlayUI.InsertAlphabet(pDamage.biDamage.ToString(), 2, false));
                        m_pGamePlayUI.SetLocalPosition(m_pGamePlayUI.SbString("update_damage", pDamage.strIndex), Vector3.zero);
                        m_pGamePlayUI.AddMovingUI(m_pGamePlayUI.SbString("update_damage", pDamage.strIndex), 0.2f, 0.5f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, 30f, false, true, true);
                        m_pGamePlayUI.SetTweenerEnable(pDamage.pVisual.pGameObject.name, true);
                    }
                    else if (pDamage.eType == cGameText.e_Type.hpbar)
                    {
                        // HP fill is written only on an activation pass. AddText2DUI clears
                        // bActive when it refreshes an HP bar, so new HP values are drawn.
                        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("sprite_play_monsterHP", pDamage.strIndex), CDefine.CalPercent(pDamage.biMaxHP, pDamage.biHP));
                    }
                }

                if (pDamage.eType == cGameText.e_Type.hpbar)
                {
                    if (pDamage.pUnit != null && pDamage.pUnit.pUnitInfo != null)
                    {
                        // HP bars follow the head socket, or fall back to move position plus
                        // height, and are offset 63 right and 70 up in screen space.
                        if (pDamage.pUnit.pVisual != null && pDamage.pUnit.pVisual.dicBipSocket != null && pDamage.pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
                        {
                            pDamage.v3Position = pDamage.pUnit.pVisual.dicBipSocket["Bip01 Head"].position;
                        }
                        else if (pDamage.pUnit.pMove != null)
                        {
                            pDamage.v3Position = pDamage.pUnit.pMove.vPosition + new Vector3(0f, pDamage.pUnit.GetHeight(), 0f);
                        }
                    }

                    CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                    pCameraManager.Convert3Dto2D(pDamage.v3Position, ref CDefine.v3Temp);
                    CDefine.v3Temp.x += 63f;
                    CDefine.v3Temp.y += 70f;
                    m_pGamePlayUI.SetLocalPosition(pDamage.pVisual.pGameObject.name, CDefine.v3Temp);
                }
                else if (pDamage.eType == cGameText.e_Type.damage)
                {
                    CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                    pCameraManager.Convert3Dto2D(pDamage.v3Position, ref CDefine.v3Temp);
                    m_pGamePlayUI.SetLocalPosition(pDamage.pVisual.pGameObject.name, CDefine.v3Temp);
                }
                else if (pDamage.eType == cGameText.e_Type.text)
                {
                    if (pDamage.pUnit != null && pDamage.pUnit.pUnitInfo != null)
                    {
                        // Text follows Bip01 when the socket dictionary has it and keeps its last
                        // position otherwise. The move-position fallback applies only when the
                        // visual or its dictionary is null.
                        if (pDamage.pUnit.pVisual != null && pDamage.pUnit.pVisual.dicBipSocket != null)
                        {
                            if (pDamage.pUnit.pVisual.dicBipSocket.ContainsKey("Bip01"))
                            {
                                pDamage.v3Position = pDamage.pUnit.pVisual.dicBipSocket["Bip01"].position;
                            }
                        }
                        else if (pDamage.pUnit.pMove != null)
                        {
                            pDamage.v3Position = pDamage.pUnit.pMove.vPosition + new Vector3(0f, pDamage.pUnit.GetHeight(), 0f);
                        }
                    }

                    CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                    pCameraManager.Convert3Dto2D(pDamage.v3Position, ref CDefine.v3Temp);
                    CDefine.v3Temp.y -= 56f;
                    CDefine.v3Temp.z = 0f;

                    // Eases toward the target rather than snapping: t = deltaTime * 3, about 0.05
                    // at 60 fps, so it closes roughly 5% of the gap per frame.
                    Vector3 v3Lerp = Vector3.Slerp(pDamage.pVisual.pTransform.localPosition, CDefine.v3Temp, Time.deltaTime * 3f);
                    m_pGamePlayUI.SetLocalPosition(pDamage.pVisual.pGameObject.name, v3Lerp);
                }
                else if (pDamage.eType == cGameText.e_Type.effect)
                {
                    // 필요에 따라 위치 갱신해준다. 지금은 없다.
                }
            }
        }
    }

    /// <summary>
    /// Writes the counter text to a row's time_limit label only when it differs from what is shown.
    /// It pulses the label only after the first second of game time, so the initial fill-in does
    /// not pulse. The lose and non-lose branches perform the same steps.
    /// </summary>
    private void SetKillCountUI(CMapAction.e_Action eAction, int iUIIndex, string strCount)
    {
        if (eAction == CMapAction.e_Action.lose)
        {
            if (m_pGamePlayUI.GetUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex)) != strCount)
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex), strCount);

                CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                if (pGameMain.GameTime() > 1f)
                {
                    m_pGamePlayUI.AddImpactUI(m_pGamePlayUI.SbString("time_limit", iUIIndex), 0f, 0.5f, true, false, false);
                }
            }
        }
        else
        {
            if (m_pGamePlayUI.GetUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex)) != strCount)
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("time_limit", iUIIndex), strCount);

                CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                if (pGameMain.GameTime() > 1f)
                {
                    m_pGamePlayUI.AddImpactUI(m_pGamePlayUI.SbString("time_limit", iUIIndex), 0f, 0.5f, true, false, false);
                }
            }
        }
    }
    /// <summary>
    /// 5개의 Condition 중에 최대 필요 출력인 5개가 필요하므로 매 프레임 체크.
    /// </summary>
    private void UpdateConditionProgress()
    {
        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
        {
            // These map types load the condition list here when it is empty, instead of waiting
            // for SetBattleTargetTextList.
            if(m_lstMapConditionProgress.Count == 0)
            {
                m_lstMapConditionProgress = pMapManager.GetProgress();
            }
        }
        int iCount = 1;

        foreach (CMapCondition pMapCondition in m_lstMapConditionProgress)
        {
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.infinity)
            {
                if (pMapCondition.eCondition == CMapCondition.e_Condition.infinity)
                {
                    CMapConInfinityDestroy pDestroy = (CMapConInfinityDestroy)pMapCondition;
                    int iNowCount = pDestroy.GetNowInfinityMonsterCount();
                    if (pDestroy.GetMaxInfinityMonsterCount() < iNowCount)
                    {
                        iNowCount = pDestroy.GetMaxInfinityMonsterCount();
                    }
                    string strCount = m_pGamePlayUI.SbString(iNowCount, " / ", pDestroy.GetMaxInfinityMonsterCount());
                    SetKillCountUI(CMapAction.e_Action.infinityWaveInvoke, iCount, strCount);
                    break;
                }
            }
            else
            {
                if (pMapCondition.iRound != pMapManager.GetRound())
                {
                    continue;
                }

                if (pMapCondition.iSort != pMapManager.GetSort())
                {
                    continue;
                }

                CMapAction.e_Action eAction = CMapAction.e_Action.none;

                for (int i = 0; i < pMapCondition.lstPlayAction.Count; i++)
                {
                    CMapAction pMapAction = pMapManager.GetMapAction(pMapCondition.lstPlayAction[i]);
                    if (pMapAction == null)
                    {
                        continue;
                    }

                    if (pMapAction.eAction == CMapAction.e_Action.lose)
                    {
                        eAction = pMapAction.eAction;
                        break;
                    }
                }

                switch (pMapCondition.eCondition)
                {
                    case CMapCondition.e_Condition.destroy:
                        {
                            CMapConDestroy pDestroy = (CMapConDestroy)pMapCondition;

                            CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                            int iNowCount = pDestroy.KillCount(pGameMain);
                            if (pDestroy.iCount < iNowCount)
                            {
                                iNowCount = pDestroy.iCount;
                            }

                            string strCount = m_pGamePlayUI.SbString(iNowCount, " / ", pDestroy.iCount);
                            SetKillCountUI(eAction, iCount, strCount);
                        }
                        break;
                    case CMapCondition.e_Condition.survival:
                        {
                            CMapConSurvival pSurvival = (CMapConSurvival)pMapCondition;

                            CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                            int iNowCount = pSurvival.KillCount(pGameMain);
                            if (pSurvival.iCount < iNowCount)
                            {
                                iNowCount = pSurvival.iCount;
                            }

                            string strCount = m_pGamePlayUI.SbString(iNowCount, " / ", pSurvival.iCount);
                            SetKillCountUI(eAction, iCount, strCount);
                        }
                        break;
                    case CMapCondition.e_Condition.gatherItem:
                        {
                            CMapConGatherItem pGatherItem = (CMapConGatherItem)pMapCondition;

                            CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                            int iNowCount = pGatherItem.GatherCount(pGameMain);
                            if (pGatherItem.iCount < iNowCount)
                            {
                                iNowCount = pGatherItem.iCount;
                            }

                            string strCount = m_pGamePlayUI.SbString(iNowCount, " / ", pGatherItem.iCount);
                            SetKillCountUI(eAction, iCount, strCount);
                        }
                        break;
                    case CMapCondition.e_Condition.time:
                        {
                            CMapConTime pTime = (CMapConTime)pMapCondition;

                            // A time of 0 leaves the limit label untouched.
                            if (pTime.fTime != 0f)
                            {
                                CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                                // Remaining time is the limit minus elapsed game time. ".0" is
                                // appended when the formatted value has no decimal point, so 20 is
                                // shown as 20.0.
                                float fWasteTime = pTime.fTime - pGameMain.GameTime();
                                string strWasteTime = CDefine.ToRoundDown(fWasteTime, 1).ToString();
                                if (!strWasteTime.Contains("."))
                                {
                                    strWasteTime += ".0";
                                }

                                m_pGamePlayUI.ActiveUI("txt_coop_limit_time", true);
                                CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                                string strViewSet = m_pGamePlayUI.SbString(pLangControl.GetText(10009344), " : [", strWasteTime, "]");
                                // The label is rewritten only when its text changes.
                                if (m_pGamePlayUI.GetUILabelText("txt_coop_limit_time") != strViewSet)
                                {
                                    m_pGamePlayUI.EditUILabelText("txt_coop_limit_time", strViewSet);
                                }
                            }
                        }
                        break;
                    case CMapCondition.e_Condition.place:
                    case CMapCondition.e_Condition.actionComplete:
                        {
                            // Progress-less conditions turn their row green once completed. The
                            // colour is compared first to avoid redundant writes.
                            if (pMapCondition.bProcess)
                            {
                                if (m_pGamePlayUI.GetColor(m_pGamePlayUI.SbString("txt_time_limit", iCount)) != Color.green)
                                {
                                    m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("txt_time_limit", iCount), Color.green);
                                }
                            }
                        }
                        break;
                    case CMapCondition.e_Condition.remove:
                        {
                            CMapConRemove pRemove = (CMapConRemove)pMapCondition;

                            CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                            int iNowCount = pRemove.RemoveCount(pGameMain);
                            if (pRemove.iCount < iNowCount)
                            {
                                iNowCount = pRemove.iCount;
                            }

                            string strCount = m_pGamePlayUI.SbString(iNowCount, " / ", pRemove.iCount);
                            SetKillCountUI(eAction, iCount, strCount);
                        }
                        break;

                    case CMapCondition.e_Condition.point:
                        {
                            CMapConPoint pPoint = (CMapConPoint)pMapCondition;

                            CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
                            int iNowCount = pPoint.KillPoint(pGameMain);
                            if (pPoint.iPoint < iNowCount)
                            {
                                iNowCount = pPoint.iPoint;
                            }

                            string strCount = m_pGamePlayUI.SbString(iNowCount, " / ", pPoint.iPoint);
                            SetKillCountUI(eAction, iCount, strCount);
                        }
                        break;
                }
                // Only conditions that pass the round and sort filter advance the row index,
                // matching the rows that were built.
                iCount++;
            }
        }
    }

    /// <summary>
    /// Uses the current HP as origin as well, so the back-bar animation runs from current to
    /// current.
    /// </summary>
    public void UpdateHPBarLabel(CUnit pUnit)
    {
        UpdateHPBarLabel(pUnit, pUnit.pUnitInfo.biHP);
    }

    /// <summary>
    /// Updates a party HP row. It returns when the unit, its user or its unit info is null, or for
    /// hero units of illusion friends. Own units and same-team division units use unprefixed names,
    /// and all others use "enemy_". The row is the UI slot of the team position holding the unit's
    /// character, falling back to position 0 when none matches.
    /// </summary>
    public void UpdateHPBarLabel(CUnit pUnit, ScottGarland.BigInteger biOriginHP)
    {
        if (pUnit == null || pUnit.pUser == null || pUnit.pUnitInfo == null)
        {
            return;
        }

        if (pUnit.eUnitType == CDefine.ekUnittype_Hero)
        {
            if (pUnit.pUser.eFriendType == CUser.e_FriendType.illusion)
            {
                return;
            }
        }

        string strFolder = string.Empty;

        byte btTeamPos = 0;
        byte btUISlot = 0;
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        cTeamInfo pTeamInfo = null;

        if (pUnit.pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
        {
            strFolder = string.Empty;
            pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        }
        // 디비전은 팀 rule을 검사해야 한다.
        else if (pUnit.pUser.eFriendType == CUser.e_FriendType.division)
        {
            if (pUnit.pUser.pUserInfo.btPVPTeam == CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam)
            {
                strFolder = string.Empty;
            }
            else
            {
                strFolder = "enemy_";
            }

            // Division units read the team of their parent unit, which must exist.
            CUnit pParent = pUnitManager.GetUnit(pUnit.iParentIndex);
            pTeamInfo = pParent.pUser.pUserInfo.GetTeam(0);
        }
        else
        {
            strFolder = "enemy_";
            pTeamInfo = pUnit.pUser.pUserInfo.GetTeam(0);
        }

        foreach (byte pos in pTeamInfo.dicTeamCharacter.Keys)
        {
            if (pUnit.sCharacterInfo.iIndex == pTeamInfo.dicTeamCharacter[pos].iCharacterIndex)
            {
                btTeamPos = pos;
                break;
            }
        }

        btUISlot = pTeamInfo.GetUISlot(btTeamPos);

        ScottGarland.BigInteger biHP = 0;
        ScottGarland.BigInteger biMaxHP = 0;
        biHP = pUnit.pPlayerInfo.biHP;
        biMaxHP = pUnit.pPlayerInfo.biMaxHP;

        // A positive HP below 100 is shown as 100, so a unit at 37 HP reads 100/max and is not
        // drawn as empty. Zero stays zero.
        if (0 < biHP && biHP < 100)
        {
            biHP = 100;
        }

        float fPercent = CDefine.CalPercent(biMaxHP, biHP);

        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString(strFolder, "uilabel_hp", btUISlot), m_pGamePlayUI.SbString(biHP, "/", biMaxHP));
        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString(strFolder, "hp_bar_fill", btUISlot), fPercent);

        UpdatePotion(pUnit, fPercent); // 물약

        // At 0 HP, the back-fill animation is cancelled, the back bar is emptied and the portrait
        // is greyed. Any HP above 0 sets the portrait back to white.
        if (biHP <= 0)
        {
            m_pGamePlayUI.DeleteUISpriteFillAmount(m_pGamePlayUI.SbString(strFolder, "hp_bar_fill_back", btUISlot));
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString(strFolder, "hp_bar_fill_back", btUISlot), 0f);
            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString(strFolder, "hp_bar_sprite", btUISlot), Color.gray);
        }
        else
        {
            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString(strFolder, "hp_bar_sprite", btUISlot), Color.white);
        }

        if (biOriginHP != 0)
        {
            m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString(strFolder, "hp_bar_fill_back", btUISlot), 0f, 1f, CDefine.CalPercent(biMaxHP, biOriginHP), CDefine.CalPercent(biMaxHP, biHP));
        }

        m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString(strFolder, "hp_bar_sprite", btUISlot), pUnit.sSkin.strIcon);
    }

    /// <summary>
    /// Acts only for units with iSkin above 0 and no potion used yet. The potion button is then
    /// enabled while HP is below full.
    /// </summary>
    public void UpdatePotion(CUnit pUnit, float fPercent)
    {
        if (pUnit.pCharacter.iSkin > 0 && pUnit.pPlayerInfo.btUsePotionCount == 0)
        {
            m_pGamePlayUI.SetUIButtonEnabled("btt_potion", fPercent < 1f);
        }
    }

    /// <summary>
    /// Stops the unit's motion sound of that name, pulses Fx_blood for 1 s, and sizes it from a
    /// base of 810 by 460. On screens wider than 16:9 the width grows by 2.5 times the camera's
    /// screen rate, and on taller screens the height grows instead. Exactly 16:9 keeps the base.
    /// </summary>
    public void UpdateFXBlood(CUnit pOther)
    {
        CSoundManager pSoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
        pSoundManager.StopMotionSound(pOther.sCharacterInfo.iIndex, "사망직전");

        Add2DInGameUI("dynamicUIPanel", "Prefabs/UI/Fx_blood", UITweener.Style.PingPong, 1f);
        CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);

        CDefine.v2Temp.x = 810f;
        CDefine.v2Temp.y = 460f;
        float deviceWidth = Screen.width / 16.0f;
        float deviceHeight = Screen.height / 9.0f;
        if (deviceWidth > deviceHeight)
        {
            CDefine.v2Temp.x = 810f + (pCameraManager.GetCalcScreenRate() * 2.5f);
        }
        else if (deviceWidth < deviceHeight)
        {
            CDefine.v2Temp.y = 460f + (pCameraManager.GetCalcScreenRate() * 2.5f);
        }

        pGamePlayUI.SetUIWidgetSize("Fx_blood", CDefine.v2Temp);
    }

    #endregion

    #region 스킬게이지 갱신

    /// <summary>
    /// Refreshes the team's skill and level-up buttons at most once every 0.1 unscaled seconds,
    /// unless bForce is set. Card units (card index not 0) are skipped. Each member's level-up cost
    /// is summed through SetSkillGage, and its fury gauge is drawn. On rotation maps the azit unit
    /// and the auto level-up buttons are then driven from gold and package flags. On other maps,
    /// the fury highlight follows whether any living member is ready.
    /// </summary>
    public void UpdateSkillGageUI(CUnit pUnit = null, bool bForce = false)
    {
        bool bTrue = true;
        // Example: a refresh at unscaled time 5.00 blocks further refreshes until after 5.10.
        if (m_fSkillGageUpdateTime < Time.unscaledTime || bForce == true)
        {
            m_fSkillGageUpdateTime = Time.unscaledTime + 0.1f;
            CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
            CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
            int iCount = 0;
            BigInteger biTotalUpgradeGold = 0;
            bool bFkArea = false;

            CMapManager pManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

            int iMinHunterLv = int.MaxValue;

            CUserInfo pMyUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cTeamInfo pMyTeamInfo = pMyUserInfo.GetTeam((byte)0);
            foreach (byte btTeamPos in pMyTeamInfo.dicTeamCharacter.Keys)
            {
                ++iCount;
                pUnit = pUnitManager.GetUnit(pMyTeamInfo.GetUnitIndex(btTeamPos));
                if (pUnit == null)
                {
                    continue;
                }
                if (pUnit.sCardInfo.iIndex != 0)
                {
                    continue;
                }
                // Rotation maps track the lowest level among team members, which is compared with
                // the user's hunter level limit below.
                if(pMapManager != null && pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
                {
                    if(pUnit.pCharacter != null)
                    {
                        if (iMinHunterLv > pUnit.pCharacter.iLevel)
                        {
                            iMinHunterLv = pUnit.pCharacter.iLevel;
                        }
                    }
                }

                biTotalUpgradeGold += SetSkillGage(btTeamPos, pUnit);

                CPlayerInfo.cEquipSkill pSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
                if (pSkillInfo != null)
                {
                    byte btSlot = pMyTeamInfo.GetUISlot(btTeamPos);

                    if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("btt_skill_set", btSlot)))
                    {
                        // The icon bar fills inversely to the gauge, so a full gauge leaves the
                        // bar empty.
                        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("ui_btt_icon_bar", btSlot), 1f - CDefine.CalPercent(pSkillInfo.fMaxSkillGage, pSkillInfo.fSkillGage));

                        if(pUnit.pUnitInfo.bDied)
                        {
                            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("ui_btt_skill_icon", btSlot), Color.gray);
                        }
                        else
                        {
                            m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("ui_btt_skill_icon", btSlot), Color.white);
                        }

                        // Ready means the gauge has reached its max and the unit does not already
                        // hold that player skill. Only living ready units set bFkArea. The touch
                        // effect starts only when the skill is not reserved and the effect is not
                        // already showing.
                        if (pSkillInfo.fMaxSkillGage <= pSkillInfo.fSkillGage && pUnit.pPlayerInfo.GetHavePlayerSkill(pSkillInfo.iIndex) == null)
                        {
                            if(!pUnit.pUnitInfo.bDied)
                            {
                                bFkArea = true;
                            }

                            if (!pSkillInfo.bReserve && !m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("fx_touch_normal_", btSlot)))
                            {
                                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("fx_touch_normal_", btSlot), true);
                                m_pGamePlayUI.SetTweenerEnable(m_pGamePlayUI.SbString("bust_touch", btSlot), true);
                            }
                        }
                        else
                        {
                            if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("fx_touch_normal_", btSlot)))
                            {
                                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("fx_touch_normal_", btSlot), false);
                            }
                        }
                    }
                }
            }

            bool bBuyAutoWeekly = false;
            bool bBuyAutoHunter = false;

            bool bLimitAutoWeekly = false;
            bool bLimitAutoHunter = false;

            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
            {
                // 로테이션 자동있는지
                COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                // Auto level-up for the team requires package 804 with a positive count and pack
                // check 8041. It is allowed when the hunter level limit is 0 or above the lowest
                // team level.
                if (pMyUserInfo.dicBuyPackageDayItem.ContainsKey(804) && pMyUserInfo.dicBuyPackageDayItem[804] > 0 && pOptionControl.GetPackCheck(8041))
                {
                    if (pMyUserInfo.iHunterlvLimit > iMinHunterLv || pMyUserInfo.iHunterlvLimit == 0)
                    {
                        bLimitAutoHunter = true;
                    }
                }

                // Auto level-up for the azit requires the same package with pack check 8040. It is
                // allowed when the azit level limit is 0 or above the azit unit's level.
                if (pMyUserInfo.dicBuyPackageDayItem.ContainsKey(804) && pMyUserInfo.dicBuyPackageDayItem[804] > 0 && pOptionControl.GetPackCheck(8040))
                {
                    pUnit = pUnitManager.GetUnit(stCharacterInfo.e_Character.azit);
                    if (pUnit != null && pUnit.pCharacter != null)
                    {
                        if (pMyUserInfo.iAzitlvLimit > pUnit.pCharacter.iLevel || pMyUserInfo.iAzitlvLimit == 0)
                        {
                            bLimitAutoWeekly = true;
                        }
                    }
                }

                bBuyAutoWeekly = pMyUserInfo.dicBuyPackageDayItem.ContainsKey(804) && pMyUserInfo.dicBuyPackageDayItem[804] > 0 && pOptionControl.GetPackCheck(8040) && bLimitAutoWeekly == bTrue;
                bBuyAutoHunter = pMyUserInfo.dicBuyPackageDayItem.ContainsKey(804) && pMyUserInfo.dicBuyPackageDayItem[804] > 0 && pOptionControl.GetPackCheck(8041) && bLimitAutoHunter == bTrue;
            }
            
            pUnit = pUnitManager.GetUnit(stCharacterInfo.e_Character.azit);
            if (pUnit != null)
            {
                // The azit unit is drawn as slot 5 and also refreshes its timed-gold labels.
                BigInteger biAzitUpdateGold = SetSkillGage(5, pUnit);
                SetAzitTimeGold(pUnit);
                // While auto-buy is on and gold covers the azit cost, the button is held pressed
                // and its level-up handler runs on every refresh. When gold runs short, the press
                // is released once.
                if(bBuyAutoWeekly)
                {
                    if (biAzitUpdateGold <= pMyUserInfo.biGold)
                    {
                        bLimitAzit = true;
                        Component pBtn = m_pGamePlayUI.GetUIButton("btt_lvup_set5");
                        if (pBtn != null)
                        {
                            if (!m_pGamePlayUI.GetUIButtonPressed("btt_lvup_set5"))
                            {
                                UICamera.Notify(pBtn.gameObject, "OnPress", true);
                            }

                            m_pGamePlayUI.SetAutoAzitLevelUp(true);
                            m_pGamePlayUI.EH_btn_OnPressLevelUp(pBtn.gameObject);
                        }
                    }
                    else
                    {
                        bLimitAzit = false;
                        if (m_pGamePlayUI.GetUIButtonPressed("btt_lvup_set5"))
                        {
                            Component pBtn = m_pGamePlayUI.GetUI("btt_lvup_set5");
                            if (pBtn != null)
                            {
                                UICamera.Notify(pBtn.gameObject, "OnPress", false);
                            }
                        }
                    }
                }
                else
                {
                    // When auto-buy turns off, the latch ensures a press made by auto-buy is
                    // released once.
                    if (bLimitAzit)
                    {
                        bLimitAzit = false;
                        if (m_pGamePlayUI.GetUIButtonPressed("btt_lvup_set5"))
                        {
                            Component pBtn = m_pGamePlayUI.GetUI("btt_lvup_set5");
                            if (pBtn != null)
                            {
                                UICamera.Notify(pBtn.gameObject, "OnPress", false);
                            }
                        }
                    }
                }
            }

            // Runs after every SetSkillGage call of this pass. Those calls compare biPrevGold with
            // biGold to decide whether to redraw the cost bars.
            pMyUserInfo.SetPrevGold();
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
            {
                // The level-all button is shown (scale one) only when gold covers the summed cost
                // of the team, and otherwise hidden (scale zero). The scale is written only when
                // it changes.
                if (biTotalUpgradeGold <= pMyUserInfo.biGold)
                {
                    if (m_pGamePlayUI.GetLocalScale("Btt_levelup_all_set") != Vector3.one)
                    {
                        pGamePlayUI.SetLocalScale("Btt_levelup_all_set", Vector3.one);
                    }
                }
                else
                {
                    if (m_pGamePlayUI.GetLocalScale("Btt_levelup_all_set") != Vector3.zero)
                    {
                        pGamePlayUI.SetLocalScale("Btt_levelup_all_set", Vector3.zero);
                    }
                }

                // Same hold-and-release logic as the azit button, applied to Btt_levelup_all_set
                // with the summed team cost.
                if (bBuyAutoHunter)
                {
                    if (biTotalUpgradeGold <= pMyUserInfo.biGold)
                    {
                        bLimitHunter = true;
                        Component pBtn = m_pGamePlayUI.GetUIButton("Btt_levelup_all_set");
                        if (pBtn != null)
                        {
                            if (!m_pGamePlayUI.GetUIButtonPressed("Btt_levelup_all_set"))
                            {
                                UICamera.Notify(pBtn.gameObject, "OnPress", true);
                            }

                            m_pGamePlayUI.SetAutoTeamLevelUp(true);
                            m_pGamePlayUI.EH_btn_OnPressTeam(pBtn.gameObject);
                        }
                    }
                    else
                    {
                        bLimitHunter = false;
                        if (m_pGamePlayUI.GetUIButtonPressed("Btt_levelup_all_set"))
                        {
                            Component pBtn = m_pGamePlayUI.GetUI("Btt_levelup_all_set");
                            if (pBtn != null)
                            {
                                UICamera.Notify(pBtn.gameObject, "OnPress", false);
                            }
                        }
                    }
                }
                else
                {
                    if (bLimitHunter)
                    {
                        bLimitHunter = false;
                        if (m_pGamePlayUI.GetUIButtonPressed("Btt_levelup_all_set"))
                        {
                            Component pBtn = m_pGamePlayUI.GetUI("Btt_levelup_all_set");
                            if (pBtn != null)
                            {
                                UICamera.Notify(pBtn.gameObject, "OnPress", false);
                            }
                        }
                    }
                }
            }
            else
            {
                // The fury highlight tween runs while at least one living member has a ready fury
                // skill, and is toggled only on change.
                if (bFkArea)
                {
                    if (!m_pGamePlayUI.GetTweenerEnable("fury_all_set_back02"))
                    {
                        m_pGamePlayUI.SetTweenerEnable("fury_all_set_back02", true);
                    }
                }
                else
                {
                    if (m_pGamePlayUI.GetTweenerEnable("fury_all_set_back02"))
                    {
                        m_pGamePlayUI.SetTweenerEnable("fury_all_set_back02", false);
                    }
                }
            }
        }
    }

    #region 아지트 시간단위 골드
    /// <summary>
    /// Writes the azit gold labels from its azit1 skill. Without that skill the values are 0 gain,
    /// 1-s cooldown, 0 elapsed and 0 gold. An empty strIndex targets the in-battle HUD, where the
    /// gain and gold labels are rewritten only when the values change (cache keys 7 and 6). Any
    /// other suffix always writes and uses the language template for the exp line.
    /// </summary>
    public void SetAzitTimeGold(CUnit pUnit, string strIndex = "")
    {
        ScottGarland.BigInteger biValue = 0;
        float fCoolTime = 1f;
        float fTime = 0f;
        ScottGarland.BigInteger biGold = 0;

        CPlayerSkill_AzitGold pSkill = (CPlayerSkill_AzitGold)pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.azit1);
        if (pSkill != null)
        {
            biValue = pUnit.pUnitInfo.biAttack;
            fCoolTime = pSkill.GetCoolTime();
            fTime = pSkill.GetTime();
            biGold = pSkill.GetGold(true);
        }

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        // 30060004	[value]초간 $15 지급
        if (strIndex == string.Empty)
        {
            if(DiffViewBigInteger(7, biValue))
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_azit_kill_gain_num", strIndex), m_pGamePlayUI.SbString("+", m_pGamePlayUI.InsertAlphabet(biValue.ToString(), 0, false)));
            }
        }
        else
        {
            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_azit_banker_exp", strIndex), pLangControl.GetText(30060004).Replace("[value]", m_pGamePlayUI.InsertAlphabet(biValue.ToString(), 0, false)));
        }

        // 30030002	터치 주기 (간격 : [value1]초
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_Lvup_time_gold", strIndex), pLangControl.GetText(30030002).Replace("[value1]", CDefine.ToHalfAdjust(fCoolTime, 1).ToString()));

        // The cooldown bar fill is CalPercent of the cooldown and the skill's current time.
        m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("ui_Lvup_time_gold_bar", strIndex), CDefine.CalPercent(fCoolTime, fTime));

        if ((strIndex == string.Empty && DiffViewBigInteger(6, biGold)) ||
            strIndex != string.Empty)
        {
            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_Lvup_time_gold_num", strIndex), m_pGamePlayUI.InsertAlphabet(biGold.ToString(), 0, false));
        }
    }

    #endregion

    /// <summary>
    /// Draws one team button (grade, mastery colour, master rank, level) and returns the level-up
    /// gold cost. Outside rotation maps, the level shows 1 and the method returns 0 before any cost
    /// work. btSlot is a team position and is mapped to a UI slot first. That UI slot is also the
    /// cache key for the cost label.
    /// </summary>
    public BigInteger SetSkillGage(byte btSlot, CUnit pUnit, string strIndex = "")
    {
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        CUserInfo pMyUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cTeamInfo pTeamInfo = pMyUserInfo.GetTeam(0);
        byte btUISlot = pTeamInfo.GetUISlot(btSlot);

        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("ui_btt_star_num", btUISlot, strIndex), pUnit.pCharacter.btGrade.ToString());
        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("ui_btt_icon_mastery", btUISlot, strIndex), pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery));
        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("ui_btt_mastery_num", btUISlot, strIndex), pUnit.pCharacter.btMasterRank > 0);
        m_pGamePlayUI.SetColor(m_pGamePlayUI.SbString("ui_btt_mastery_num", btUISlot, strIndex), pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery));
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("ui_btt_mastery_num", btUISlot, strIndex), m_pGamePlayUI.SbString("+", pUnit.pCharacter.btMasterRank));
        int iLevel = 1;
        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if (pMapManager != null && pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
        {
            iLevel = pUnit.pCharacter.iLevel;
        }
        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("ui_btt_Lv_num", btUISlot, strIndex), m_pGamePlayUI.SbString("Lv.", m_pGamePlayUI.InsertComma(iLevel.ToString())));

        // 일반 전투에서는 실행하지 않는다.
        if (pMapManager != null && pMapManager.sMapInfo.eType != stMapInfo.e_Type.rotation)
        {
            return 0;
        }

        ScottGarland.BigInteger biLevelUpGold = 0;

        if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
        {
            // The azit unit uses its own upgrade formula. Other units use the character formula
            // and then two reductions.
            biLevelUpGold = pUnitControl.GetFormulaValue(e_FormulaType.azitNeedUpgradeGold, iLevel);
        }
        else
        {
            biLevelUpGold = pUnitControl.GetFormulaValue(e_FormulaType.characterLevelUpGold, iLevel);
            // The flat reduction is rounded and cast to int before being subtracted.
            biLevelUpGold -= (int)CDefine.ToHalfAdjust(pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.characterLevelUpCostDecreaseUp, true), 0f);

            // The percentage reduction diminishes: p becomes p / (p + 100). With p = 50 the rate
            // is 0.333, rounded to 33%, so a cost of 1000 becomes 1000 - 330 = 670. p = 0 leaves
            // the cost unchanged.
            float fPercent = pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.characterLevelUpCostDecreaseIncrease, true);
            float fIncRate = fPercent / (fPercent + 100f);

            biLevelUpGold -= biLevelUpGold * (int)CDefine.ToHalfAdjust(fIncRate * 100f, 0f) / 100;

            // Costs are floored at 1 gold.
            if (biLevelUpGold <= 1)
            {
                biLevelUpGold = 1;
            }
        }

        // A non-empty suffix always redraws. The HUD redraws the cost label only when
        // DiffViewBigInteger reports a change.
        bool bChanged = (strIndex == string.Empty && DiffViewBigInteger(btUISlot, biLevelUpGold)) ||
            strIndex != string.Empty;

        if (bChanged)
        {
            m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("ui_btt_Lvup_gold_num", btUISlot, strIndex), m_pGamePlayUI.InsertAlphabet(biLevelUpGold.ToString(), 0, false));
        }

        // The affordability bar and the select toggle are redrawn when the cost changed or when
        // gold changed since the last SetPrevGold. The toggle shows when gold covers the cost.
        if (bChanged || pMyUserInfo.biPrevGold != pMyUserInfo.biGold)
        {
            m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("ui_btt_Lvup_bar", btUISlot, strIndex), CDefine.CalPercent(biLevelUpGold, pMyUserInfo.biGold));

            if (biLevelUpGold <= pMyUserInfo.biGold)
            {
                if (!m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btUISlot, strIndex)))
                {
                    m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btUISlot, strIndex), true, false);
                }
            }
            else
            {
                if (m_pGamePlayUI.GetActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btUISlot, strIndex)))
                {
                    m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("select_toggle_set", btUISlot, strIndex), false, false);
                }
            }
        }

        return biLevelUpGold;
    }

    /// <summary>
    /// Spawns a pooled hit effect at a local position under ModelMissile and pools it again after
    /// its particle duration.
    /// </summary>
    public void ShootEffect(Vector3 v3Position)
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/Hit_wind_001");
        pVisual.pTransform.parent = m_goModelMissile.transform;
        pVisualManager.SetLocalPosition(pVisual.sVisualIndex, v3Position);

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + pVisualManager.GetParticleDurationTime(pVisual.sVisualIndex), 0f, pVisual.sVisualIndex, false));
    }

    /// <summary>
    /// Shows the finish-attack banner, but only for units owned by the local user. The banner is
    /// removed and re-activated so its tween restarts. It shows the skin icon, or the character
    /// icon when the skin icon is empty, plus level, grade stars and mastery. It then switches
    /// between the skill and normal sets, and hides itself after the banner's tween time.
    /// </summary>
    public void FinishAttack(int iIndex, string strText, bool bSkill)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit == null)
        {
            return;
        }

        if (pUnit.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq)
        {
            return;
        }

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        m_pGamePlayUI.RemoveActiveUI("finish_attack");
        m_pGamePlayUI.ActiveUI("finish_attack", true);
        m_pGamePlayUI.SetTweenerEnable("finish_attack_set", true, true);

        if (!string.IsNullOrEmpty(pUnit.sSkin.strIcon))
        {
            m_pGamePlayUI.EditUISprite("finish_image01", pUnit.sSkin.strIcon);
        }
        else
        {
            m_pGamePlayUI.EditUISprite("finish_image01", pUnit.sCharacterInfo.strIcon);
        }

        m_pGamePlayUI.EditUILabelText("txt_finish_Lv01", m_pGamePlayUI.SbString("Lv.", m_pGamePlayUI.InsertComma(pUnit.pCharacter.iLevel.ToString())));

        // Stars 1 to 7 are shown up to the grade, so grade 3 lights stars 1 to 3.
        for (byte i = 1; i < 8; ++i)
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("finish_star01_0", i), pUnit.pCharacter.btGrade >= i, false);
        }

        m_pGamePlayUI.SetColor("finish_rarity_line_01", pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery));

        if (pUnit.pCharacter.btMasterRank > 0)
        {
            m_pGamePlayUI.ActiveUI("finish_txt_rarity01", true);
            m_pGamePlayUI.EditUILabelText("finish_txt_rarity01", m_pGamePlayUI.SbString("+", pUnit.pCharacter.btMasterRank));
            m_pGamePlayUI.SetColor("finish_txt_rarity01", pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery));
        }
        else
        {
            m_pGamePlayUI.ActiveUI("finish_txt_rarity01", false);
        }

        m_pGamePlayUI.EditUILabelText("text_box_bonus_num", strText);

        if (bSkill)
        {
            m_pGamePlayUI.EditUILabelText("text_SPower", strText);
        }
        else
        {
            m_pGamePlayUI.EditUILabelText("text_box_bonus_num", strText);
        }

        m_pGamePlayUI.ActiveUI("finish_attack", false, false, m_pGamePlayUI.GetTweenTime("finish_attack"));
        m_pGamePlayUI.ActiveUI("finish_set", !bSkill);
        m_pGamePlayUI.ActiveUI("Spower_set", bSkill);
    }

    #region 화면에 스테이지 표시

    /// <summary>
    /// 화면 중앙에 다음 스테이지 정보를 표시
    /// </summary>
    public IEnumerator SetCenterStageSet(float fDelay, int iStage)
    {
        yield return new WaitForSeconds(fDelay);

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if (pMapManager.sMapInfo.IsPVP())
        {
            yield break;
        }

        m_pGamePlayUI.AddImpactUI("txt_stage_number", 0f, 0.1f, 0.3f, 0, false, false);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
        {
            m_pGamePlayUI.EditUILabelText("txt_stage_number", m_pGamePlayUI.SbString(pLangControl.GetText(30040003), " ", m_pGamePlayUI.InsertComma(iStage.ToString())));
        }
        else
        {
            stMapInfo sMapInfo = pMapManager.sMapInfo;
            string strMapName = m_pGamePlayUI.SbString(pLangControl.GetText(sMapInfo.iCodeName), " (", pLangControl.GetText(sMapInfo.iCodeArea), ")");
            if (string.IsNullOrEmpty(pLangControl.GetText(sMapInfo.iCodeArea)))
            {
                strMapName = pLangControl.GetText(sMapInfo.iCodeName);
            }
            m_pGamePlayUI.EditUILabelText("txt_stage_number", strMapName);
        }

        // One of ten stage icons is lit, cycling by stage: stage 23 lights icon 2. Stage 0 gives
        // -1 under C# remainder, so no icon is lit.
        int iStageIcon = (iStage - 1) % 10;
        for (int i = 0; i < 10; i++)
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("Icon_stage_battle_", i), i == iStageIcon);
            if (i == iStageIcon)
                m_pGamePlayUI.AddImpactUI(m_pGamePlayUI.SbString("Icon_stage_battle_", i), 0f, 0.1f, 0.3f, 0, false, false);
        }
    }

    /// <summary>
    /// Wave 텍스트를 화면 중앙에 다음 스테이지 정보를 1.0초간 표시
    /// </summary>
    public IEnumerator SetCenterTextSet(float fDelay, string strText)
    {
        yield return new WaitForSeconds(fDelay);

        if (m_pGamePlayUI.GetUI("center_text_set(Clone)") == null)
        {
            GameObject pAdd = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/center_text_set"));
            m_pGamePlayUI.AddDynamicUI(pAdd.transform, "Anchor", string.Empty);
        }

        m_pGamePlayUI.ActiveUI("center_text_set(Clone)", true);
        m_pGamePlayUI.AddImpactUI("center_text_set(Clone)", 0f, 0.1f, 0.3f, 0, false, false);
        m_pGamePlayUI.EditUILabelText("text_center", strText);
        m_pGamePlayUI.ActiveUI("center_text_set(Clone)", false, false, 1.0f);
    }

    public IEnumerator SetCenterRoundSet(float fDelay, int iRound)
    {
        yield return new WaitForSeconds(fDelay);
        // 인피니티 라운드 아직없음.
    }

    #endregion

    /// <summary>
    /// Applies the option's game speed to Time.timeScale. WaitForSeconds counts scaled time, so a
    /// nonzero delay does not elapse while timeScale is 0.
    /// </summary>
    public IEnumerator StartGameSpeed(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        Time.timeScale = pOptionControl.GetGameSpeed();
    }

    #region  버프 UI

    /// <summary>
    /// Adds or replaces one buff icon for a unit. An existing entry with the same skill index is
    /// removed and the new one appended, which moves it to the last display position. A unit with
    /// no entry gets a new cGameBuff and a pooled skill_buff_set visual. fTime is compared with
    /// Time.time in UpdateBuffUI, so callers pass an absolute expiry time, not a duration.
    /// </summary>
    public void AddBuffUnit(CUnit pUnit, int iSkillIndex, string strIcon, float fTime, float fValue = 0f, string strText = "")
    {
        cGameBuff.stBuff stNew = new cGameBuff.stBuff();
        stNew.iSkillIndex = iSkillIndex;
        stNew.strBuff = strIcon;
        stNew.fTime = fTime;
        stNew.fValue = fValue;
        stNew.strText = strText;

        bool bHave = false;
        for (int i = 0; i < m_lstBuffUI.Count; i++)
        {
            if (m_lstBuffUI[i].pUnit.iIndex == pUnit.iIndex)
            {
                for (int j = 0; j < m_lstBuffUI[i].lstBuff.Count; j++)
                {
                    if (m_lstBuffUI[i].lstBuff[j].iSkillIndex == iSkillIndex)
                    {
                        // 기존 스킬 있으면 제거하고 새로 추가
                        m_lstBuffUI[i].lstBuff.RemoveAt(j);
                        break;
                    }
                }

                m_lstBuffUI[i].lstBuff.Add(stNew);
                bHave = true;
                break;
            }
        }

        if (!bHave)
        {
            cGameBuff stBuff = new cGameBuff();
            stBuff.pUnit = pUnit;
            stBuff.lstBuff.Add(stNew);
            m_lstBuffUI.Add(stBuff);

            string strUI = "Prefabs/UI/skill_buff_set";
            CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
            CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

            GameObject pVisualObj = pVisual.pGameObject;
            string strIndex = string.Empty;
            if (!pVisualObj.name.Contains("|"))
            {
                // The suffix is the visual's pool index rather than a counter. The buff_Panel|,
                // buff and text_buff names built in the update and remove methods use the same
                // index.
                strIndex = m_pGamePlayUI.SbString("|", pVisual.sVisualIndex);
                m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUIPanel", strIndex);
            }

            stBuff.pVisual = pVisual;
        }
    }

    /// <summary>
    /// Removes every buff of that skill from the unit. A unit left with no buffs has its panel
    /// hidden, its visual pooled and its entry dropped.
    /// </summary>
    public void RemoveBuffUnit(CUnit pUnit, int iSkillIndex)
    {
        if (m_lstBuffUI.Count == 0)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        for (int i = 0; i < m_lstBuffUI.Count; i++)
        {
            if (m_lstBuffUI[i].pUnit.iIndex == pUnit.iIndex)
            {
                for (int j = 0; j < m_lstBuffUI[i].lstBuff.Count; j++)
                {
                    if (m_lstBuffUI[i].lstBuff[j].iSkillIndex == iSkillIndex)
                    {
                        m_lstBuffUI[i].lstBuff.RemoveAt(j);
                        j--;
                    }
                }

                if (m_lstBuffUI[i].lstBuff.Count == 0)
                {
                    m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff_Panel|", m_lstBuffUI[i].pVisual.sVisualIndex), false);
                    pVisualManager.SetUseVisual(m_lstBuffUI[i].pVisual.sVisualIndex, false);
                    m_lstBuffUI.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Returns fValue of the unit's first buff with that skill index, or 0 when absent. A buff
    /// whose value is 0 cannot be told apart from no buff.
    /// </summary>
    public float HaveBuffUnit(CUnit pUnit, int iSkillIndex)
    {
        if (m_lstBuffUI.Count == 0)
        {
            return 0f;
        }

        for (int i = 0; i < m_lstBuffUI.Count; i++)
        {
            if (m_lstBuffUI[i].pUnit.iIndex == pUnit.iIndex)
            {
                for (int j = 0; j < m_lstBuffUI[i].lstBuff.Count; j++)
                {
                    if (m_lstBuffUI[i].lstBuff[j].iSkillIndex == iSkillIndex)
                    {
                        return m_lstBuffUI[i].lstBuff[j].fValue;
                    }
                }
            }
        }

        return 0f;
    }

    /// <summary>
    /// Each frame, drops the buffs of dead or destroyed units, then positions each panel 60 screen
    /// units above the unit's head and draws up to five live icons. Expired buffs are removed on
    /// the way, and an emptied panel is released.
    /// </summary>
    private void UpdateBuffUI()
    {
        if (m_lstBuffUI.Count == 0)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        for (int i = 0; i < m_lstBuffUI.Count; i++)
        {
            if (m_lstBuffUI[i].pUnit.pUnitInfo.bDied || m_lstBuffUI[i].pUnit.bDestroy)
            {
                m_lstBuffUI[i].lstBuff.Clear();
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff_Panel|", m_lstBuffUI[i].pVisual.sVisualIndex), false);
                pVisualManager.SetUseVisual(m_lstBuffUI[i].pVisual.sVisualIndex, false);
                m_lstBuffUI.RemoveAt(i);
                i--;
            }
            else
            {
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff_Panel|", m_lstBuffUI[i].pVisual.sVisualIndex), true);

                m_lstBuffUI[i].UpdatePosition();
                CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                pCameraManager.Convert3Dto2D(m_lstBuffUI[i].v3Position, ref CDefine.v3Temp);
                CDefine.v3Temp.y += 60f;

                m_pGamePlayUI.SetLocalPosition(m_lstBuffUI[i].pVisual.pGameObject.name, CDefine.v3Temp);

                // k counts live buffs; only the first five fill the slots buff1 to buff5.
                int k = 0;

                for (int j = 0; j < m_lstBuffUI[i].lstBuff.Count; j++)
                {
                    if (m_lstBuffUI[i].lstBuff[j].fTime > Time.time)
                    {
                        ++k;

                        if(k > 5)
                        {
                            continue;
                        }

                        m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("buff", k, "|", m_lstBuffUI[i].pVisual.sVisualIndex), m_lstBuffUI[i].lstBuff[j].strBuff);
                        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("text_buff", k, "|", m_lstBuffUI[i].pVisual.sVisualIndex), m_lstBuffUI[i].lstBuff[j].strText);
                    }
                    else
                    {
                        m_lstBuffUI[i].lstBuff.RemoveAt(j);
                        j--;
                    }
                }

                if(m_lstBuffUI[i].lstBuff.Count == 0)
                {
                    m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff_Panel|", m_lstBuffUI[i].pVisual.sVisualIndex), false);
                    pVisualManager.SetUseVisual(m_lstBuffUI[i].pVisual.sVisualIndex, false);
                    m_lstBuffUI.RemoveAt(i);
                    i--;
                }
                else
                {
                    // Slots are shown up to k. Three live buffs show slots 1 to 3. Seven live
                    // buffs still show all five, and the extra two are not drawn.
                    for(byte j = 1; j < 6; j++)
                    {
                        m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("buff", j, "|", m_lstBuffUI[i].pVisual.sVisualIndex), k >= j, false);
                    }
                }
            }
        }
    }
    #endregion

    #region Get Icon

    /// <summary>
    /// Each frame, drops broken icon entries and expires icons 1.4 s after creation. Live icons are
    /// activated on their first pass and eased toward the target UI element's position, at t =
    /// deltaTime * 3 per frame.
    /// </summary>
    private void UpdateIconItem()
    {
        cIconItem pIcon;

        for (int i = 0; i < m_lstIconItem.Count; i++)
        {
            pIcon = m_lstIconItem[i];

            if (pIcon == null || pIcon.pVisual == null ||
                pIcon.pVisual.pGameObject == null)
            {
                m_lstIconItem.RemoveAt(i);
                i--;
                continue;
            }

            // 시간제한
            if (pIcon.fTime + 1.4f < Time.time)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
                pVisualManager.SetUseVisual(pIcon.pVisual.sVisualIndex, false);

                if (m_pGamePlayUI.GetActiveUI(pIcon.pVisual.pGameObject.name))
                {
                    m_pGamePlayUI.ActiveUI(pIcon.pVisual.pGameObject.name, false);
                }

                m_lstIconItem.RemoveAt(i);
                i--;
                continue;
            }
            else
            {
                if(!pIcon.bActive)
                {
                    pIcon.bActive = true;

                    if (!m_pGamePlayUI.GetActiveUI(pIcon.pVisual.pGameObject.name))
                    {
                        m_pGamePlayUI.ActiveUI(pIcon.pVisual.pGameObject.name, true);
                    }
                }

                // The target's position is read from the named UI element every frame, so the icon
                // follows it if it moves.
                pIcon.v3Position = m_pGamePlayUI.GetLocalPosition(pIcon.strTargetUI, true);
                CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);
                pCameraManager.Convert3Dto2D(pIcon.v3Position, ref CDefine.v3Temp);

                Vector3 v3Lerp = Vector3.Slerp(pIcon.pVisual.pTransform.localPosition, CDefine.v3Temp, Time.deltaTime * 3f);
                m_pGamePlayUI.SetLocalPosition(pIcon.pVisual.pGameObject.name, v3Lerp);
            }
        }
    }

    /// <summary>
    /// 아이템 아이콘 추가
    /// </summary>
    public void AddIconItem(string strUI, string strTargetUI, Vector3 v3Pos, int iItemIndex, int iItemCount)
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CVisual pVisual = pVisualManager.AddNotUseVisual(strUI);

        GameObject pVisualObj = pVisual.pGameObject;
        string strIndex = string.Empty;
        if (!pVisualObj.name.Contains("|"))
        {
            strIndex = m_pGamePlayUI.SbString("|", m_iIconItem);
            m_pGamePlayUI.AddDynamicUI(pVisualObj.transform, "dynamicUIPanel", strIndex);
        }

        int iIndex = pVisualObj.name.IndexOf("|");
        strIndex = pVisualObj.name.Substring(iIndex, pVisualObj.name.Length - iIndex);
        m_pGamePlayUI.ActiveUI(pVisualObj.name, false);

        cIconItem dxItemIcon = new cIconItem();
        dxItemIcon.strTargetUI = strTargetUI;
        dxItemIcon.fTime = Time.time;
        dxItemIcon.pVisual = pVisual;
        dxItemIcon.v3Position = v3Pos;
        dxItemIcon.iItemIndex = iItemIndex;
        dxItemIcon.iItemCount = iItemCount;

        m_lstIconItem.Add(dxItemIcon);
        ++m_iIconItem;
    }

    #endregion

    /// <summary>
    /// Fills the damage popup for the team at index iNowSelectMap, rows 1 to 10 for team positions
    /// 0 to 9. Bars are scaled against the top attack and top received damage among non-card units.
    /// "_result" animates both bars from 0 and plays a sound. Any other suffix eases the attack bar
    /// from its current fill over 0.1 and shows the attack count. Empty positions, card units and
    /// missing characters hide their row.
    /// </summary>
    public void EH_btn_PopupDeal(int iNowSelectMap, string strIndex = "")
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cTeamInfo pViewTeamInfo = pUserInfo.GetTeam(iNowSelectMap);

        ScottGarland.BigInteger biTopAttackDamage = 0;
        ScottGarland.BigInteger biTopReceiveDamage = 0;

        foreach (byte pos in pViewTeamInfo.dicTeamCharacter.Keys)
        {
            CUnit pUnit = pUnitManager.GetUnit(pViewTeamInfo.GetUnitIndex(pos));
            if (pUnit != null)
            {
                if (pUnit.sCardInfo.iIndex != 0)
                {
                    continue;
                }
                if (biTopAttackDamage < pUnit.pPlayerInfo.biTotalAttackDamage)
                {
                    biTopAttackDamage = pUnit.pPlayerInfo.biTotalAttackDamage;
                }

                if (biTopReceiveDamage < pUnit.pPlayerInfo.biTotalReceiveDamage)
                {
                    biTopReceiveDamage = pUnit.pPlayerInfo.biTotalReceiveDamage;
                }
            }
        }

        for (byte i = 0; i < 10; i++)
        {
            if (pViewTeamInfo.dicTeamCharacter.ContainsKey(i))
            {
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("character_deal", (i + 1), strIndex), true);
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("sprite_deal_emblem_image", (i + 1), strIndex), false);
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("sprite_deal_char_image", (i + 1), strIndex), true);

                CUnit pUnit = pUnitManager.GetUnit(pViewTeamInfo.GetUnitIndex(i));
                CCharacter pCharacter = pUserInfo.GetCharacter(pViewTeamInfo.dicTeamCharacter[i].iCharacterIndex);

                if (pUnit != null && pUnit.sCardInfo.iIndex == 0 && pCharacter != null && pCharacter.sCharacterInfo != null)
                {
                    m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("sprite_deal_char_image", (i + 1), strIndex), pCharacter.sSkin.strIcon);
                    m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_name", (i + 1), strIndex), pCharacter.sSkin.iNameCode);
                    if (strIndex == "_result")
                    {
                        float fPer = CDefine.CalPercent(biTopAttackDamage, pUnit.pPlayerInfo.biTotalAttackDamage);
                        m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_deal_exp_bar", (i + 1), strIndex), 0, 1, 0f, fPer);
                        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_num", (i + 1), strIndex), m_pGamePlayUI.InsertAlphabet(pUnit.pPlayerInfo.biTotalAttackDamage.ToString(), 2, false));

                        fPer = CDefine.CalPercent(biTopReceiveDamage, pUnit.pPlayerInfo.biTotalReceiveDamage);
                        m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_dam_exp_bar", (i + 1), strIndex), 0, 1, 0f, fPer);
                        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_dam_num", (i + 1), strIndex), m_pGamePlayUI.InsertAlphabet(pUnit.pPlayerInfo.biTotalReceiveDamage.ToString(), 2, false));
                    }
                    else
                    {
                        float fPer = CDefine.CalPercent(biTopAttackDamage, pUnit.pPlayerInfo.biTotalAttackDamage);

                        m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_deal_exp_bar", (i + 1), strIndex), 0, 0.1f, m_pGamePlayUI.GetUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_deal_exp_bar", (i + 1), strIndex)), fPer);
                        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_num", (i + 1), strIndex), m_pGamePlayUI.InsertAlphabet(pUnit.pPlayerInfo.biTotalAttackDamage.ToString(), 2, false));
                        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_count", (i + 1), strIndex), m_pGamePlayUI.InsertComma(pUnit.pPlayerInfo.iAttackCount.ToString()));
                    }
                }
                else
                {
                    m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("character_deal", (i + 1), strIndex), false);
                }
            }
            else
            {
                m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("character_deal", (i + 1), strIndex), false);
            }
        }

        // The counter counts calls to this method, not seconds.
        ++m_iDealCount;

        m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_dungeon_time", strIndex), m_pGamePlayUI.InsertComma(m_iDealCount.ToString()));
        if (strIndex == "_result")
        {
            CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            pSoundControl.Play("fx_UI_progress");
        }
    }

    /// <summary>
    /// Builds the guild-raid member-to-units map once. Nothing happens while the map is non-empty,
    /// and nothing is built without raid units or a guild. Members come from the user's raid seq
    /// list, are ordered by CChildGuildRaidUI.SortByOrder, and each receives the units whose seq
    /// equals the member seq modulo 1000000000. If no member resolves, the map stays empty and the
    /// build is retried on the next call.
    /// </summary>
    private void CalcDealGuildRaid()
    {
        if(m_dicDealGuildRaid.Count == 0)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
            System.Collections.Generic.List<CUnit> lstGuildRaidUnit = pUnitManager.GetGuildRaidUnit();
            if(lstGuildRaidUnit.Count == 0)
            {
                return;
            }

            CUserInfo pMyUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cGuild pMyGuild = pMyUserInfo.pGuild;
            if(pMyGuild == null)
            {
                return;
            }

            System.Collections.Generic.List<cFriend> lstFriend = new List<cFriend>();

            for (int iSeq = 0; iSeq < pMyUserInfo.lstGuildRaidUserSeq.Count; iSeq++)
            {
                cFriend pFriend = pMyGuild.GetFriend(pMyUserInfo.lstGuildRaidUserSeq[iSeq]);

                if (pFriend != null)
                {
                    lstFriend.Add(pFriend);
                }
            }

            lstFriend.Sort(CChildGuildRaidUI.SortByOrder);

            for (int i = 0; i < lstFriend.Count; i++)
            {
                cFriend pFriend = lstFriend[i];

                if (pFriend != null)
                {
                    if (!m_dicDealGuildRaid.ContainsKey(pFriend))
                    {
                        m_dicDealGuildRaid.Add(pFriend, new List<CUnit>());
                    }
                }
            }

            CUnit pUnit = null;
            for (int i = 0; i < lstGuildRaidUnit.Count; i++)
            {
                pUnit = lstGuildRaidUnit[i];

                if (pUnit == null)
                {
                    continue;
                }

                foreach (cFriend pFriend in m_dicDealGuildRaid.Keys)
                {
                    if (pFriend != null)
                    {
                        // Example: member seq 3000000123 reduces to 123, which matches units whose
                        // lUserSeq is 123.
                        long lUserSeq = pFriend.lUserSeq % 1000000000L;
                        if (pUnit.lUserSeq == lUserSeq)
                        {
                            m_dicDealGuildRaid[pFriend].Add(pUnit);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the damage popup with one row per raid member, in map order. The totals are sums over
    /// that member's non-card units, and bars are scaled against the highest member totals. A
    /// member with an empty or literal "null" nick is labelled "player" plus the seq. Rows from the
    /// member count up to 10 are hidden, and "_result" plays a sound.
    /// </summary>
    public void EH_btn_PopupDealGuildRaid(string strIndex = "")
    {
        CalcDealGuildRaid();

        ScottGarland.BigInteger biTopAttackDamage = 0;
        ScottGarland.BigInteger biTopReceiveDamage = 0;

        foreach (cFriend pFriend in m_dicDealGuildRaid.Keys)
        {
            ScottGarland.BigInteger biAttackDamage = 0;
            ScottGarland.BigInteger biReceiveDamage = 0;

            for (int j = 0; j < m_dicDealGuildRaid[pFriend].Count; j++)
            {
                CUnit pUnit = m_dicDealGuildRaid[pFriend][j];
                if (pUnit != null)
                {
                    if (pUnit.sCardInfo.iIndex != 0)
                    {
                        continue;
                    }
                    biAttackDamage += pUnit.pPlayerInfo.biTotalAttackDamage;
                    biReceiveDamage += pUnit.pPlayerInfo.biTotalReceiveDamage;
                }
            }

            if (biTopAttackDamage < biAttackDamage)
            {
                biTopAttackDamage = biAttackDamage;
            }

            if (biTopReceiveDamage < biReceiveDamage)
            {
                biTopReceiveDamage = biReceiveDamage;
            }
        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        byte btDisplayCount = 0;
        foreach (cFriend pFriend in m_dicDealGuildRaid.Keys)
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("character_deal", (btDisplayCount + 1), strIndex), true);
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("sprite_deal_emblem_image", (btDisplayCount + 1), strIndex), true);
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("sprite_deal_char_image", (btDisplayCount + 1), strIndex), false);

            cEmblem pEmblemInfo = pItemControl.GetEmblem(pFriend.iEmblem);
            m_pGamePlayUI.EditUISprite(m_pGamePlayUI.SbString("sprite_deal_emblem_image", (btDisplayCount + 1), strIndex), pEmblemInfo.strIcon);
            if (string.IsNullOrEmpty(pFriend.strNick) || pFriend.strNick == "null")
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_name", (btDisplayCount + 1), strIndex), "player" + pFriend.lUserSeq);
            }
            else
            {
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_name", (btDisplayCount + 1), strIndex), pFriend.strNick);
            }

            ScottGarland.BigInteger biAttackDamage = 0;
            ScottGarland.BigInteger biReceiveDamage = 0;

            for (int j = 0; j < m_dicDealGuildRaid[pFriend].Count; j++)
            {
                CUnit pUnit = m_dicDealGuildRaid[pFriend][j];
                if (pUnit != null)
                {
                    if (pUnit.sCardInfo.iIndex != 0)
                    {
                        continue;
                    }
                    biAttackDamage += pUnit.pPlayerInfo.biTotalAttackDamage;
                    biReceiveDamage += pUnit.pPlayerInfo.biTotalReceiveDamage;
                }
            }

            if (strIndex == "_result")
            {
                float fPer = CDefine.CalPercent(biTopAttackDamage, biAttackDamage);
                m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_deal_exp_bar", (btDisplayCount + 1), strIndex), 0, 1, 0f, fPer);
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_num", (btDisplayCount + 1), strIndex), m_pGamePlayUI.InsertAlphabet(biAttackDamage.ToString(), 2, false));

                fPer = CDefine.CalPercent(biTopReceiveDamage, biReceiveDamage);
                m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_dam_exp_bar", (btDisplayCount + 1), strIndex), 0, 1, 0f, fPer);
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_dam_num", (btDisplayCount + 1), strIndex), m_pGamePlayUI.InsertAlphabet(biReceiveDamage.ToString(), 2, false));
            }
            else
            {
                float fPer = CDefine.CalPercent(biTopAttackDamage, biAttackDamage);

                m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_deal_exp_bar", (btDisplayCount + 1), strIndex), 0, 0.1f, m_pGamePlayUI.GetUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_deal_exp_bar", (btDisplayCount + 1), strIndex)), fPer);
                m_pGamePlayUI.EditUILabelText(m_pGamePlayUI.SbString("txt_deal_num", (btDisplayCount + 1), strIndex), m_pGamePlayUI.InsertAlphabet(biAttackDamage.ToString(), 2, false));
            }

            ++btDisplayCount;
        }

        for (byte i = btDisplayCount; i < 10; i++)
        {
            m_pGamePlayUI.ActiveUI(m_pGamePlayUI.SbString("character_deal", (i + 1), strIndex), false);
        }

        if (strIndex == "_result")
        {
            CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            pSoundControl.Play("fx_UI_progress");
        }
    }

    /// <summary>
    /// Updates the combined HP bar of the raid member who owns pOther. The row is that member's
    /// position in map order, plus one. HP and max HP are summed over the member's non-card units.
    /// The back bar animates from the summed HP with pOther at biOriginHP down to the current sum.
    /// </summary>
    public void UpdateGuildRaidHPBarLabel(CUnit pOther, ScottGarland.BigInteger biOriginHP)
    {
        CalcDealGuildRaid();

        byte btGuildRaidUserSlot = 0;

        foreach (cFriend pFriend in m_dicDealGuildRaid.Keys)
        {
            if (pFriend.lUserSeq % 1000000000L == pOther.lUserSeq)
            {
                ScottGarland.BigInteger biMaxHP = 0;
                ScottGarland.BigInteger biHP = 0;
                ScottGarland.BigInteger biOriginSumHP = 0;

                for (int j = 0; j < m_dicDealGuildRaid[pFriend].Count; j++)
                {
                    CUnit pUnit = m_dicDealGuildRaid[pFriend][j];
                    if (pUnit != null)
                    {
                        if (pUnit.sCardInfo.iIndex != 0)
                        {
                            continue;
                        }

                        biMaxHP += pUnit.pUnitInfo.biMaxHP;
                        biHP += pUnit.pUnitInfo.biHP;
                        if (pUnit.iIndex == pOther.iIndex)
                        {
                            biOriginSumHP += biOriginHP;
                        }
                        else
                        {
                            biOriginSumHP += pUnit.pUnitInfo.biHP;
                        }
                    }
                }

                // As in UpdateHPBarLabel, a positive total below 100 is shown as 100.
                if (0 < biHP && biHP < 100)
                {
                    biHP = 100;
                }

                float fPercent = CDefine.CalPercent(biMaxHP, biHP);

                m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_hp_bar", (btGuildRaidUserSlot + 1)), fPercent);

                if (biHP <= 0)
                {
                    m_pGamePlayUI.DeleteUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_hp_bar_fill_back", (btGuildRaidUserSlot + 1)));
                    m_pGamePlayUI.EditUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_hp_bar_fill_back", (btGuildRaidUserSlot + 1)), 0f);
                }

                if (biOriginHP != 0)
                {
                    m_pGamePlayUI.AddUISpriteFillAmount(m_pGamePlayUI.SbString("uisprite_hp_bar_fill_back", (btGuildRaidUserSlot + 1)), 0f, 1f, CDefine.CalPercent(biMaxHP, biOriginSumHP), CDefine.CalPercent(biMaxHP, biHP));
                }

                break;
            }
            ++btGuildRaidUserSlot;
        }
    }

    /// <summary>
    /// Reports whether a cached label value changed, and stores the new value. The first call for a
    /// key stores 0, not biValue, and reports true. So a nonzero value also reports true on its
    /// second call, and from then on only real changes do.
    /// </summary>
    private bool DiffViewBigInteger(byte btSlot, BigInteger biValue)
    {
        if (!m_dicViewBigInteger.ContainsKey(btSlot))
        {
            m_dicViewBigInteger.Add(btSlot, 0);
            return true;
        }

        if(m_dicViewBigInteger[btSlot] != biValue)
        {
            m_dicViewBigInteger[btSlot] = biValue;
            return true;
        }

        return false;
    }

    #endregion

    #region 접근자

    /// <summary>
    /// The setter replaces the UI that every method here draws into.
    /// </summary>
    public CGamePlayUI pGamePlayUI
    {
        get { return m_pGamePlayUI; }
        set { m_pGamePlayUI = value; }
    }

    /// <summary>
    /// Exposes the shadow root that CreateAttachShadow parents shadows under.
    /// </summary>
    public GameObject goDynamicShadow
    {
        get { return m_goDynamicShadow; }
    }

    #endregion

    /// <summary>
    /// One floating widget tracked in m_lstDamageUI. UpdateDamageUI uses eType to choose how it is
    /// drawn and followed, and fTime to expire it.
    /// </summary>
    public class cGameText
    {
        public enum e_Type
        {
            none,               // 없음
            hpbar,              // 체력바
            damage,             // 데미지
            text,               // 텍스트
            effect              // 이펙트
        }

        public CVisual pVisual;                             // 시각적 요소
        /// <summary>
        /// Start time for the 1.4-s expiry. Setting it to 0 or an earlier time makes the next pass
        /// remove the entry.
        /// </summary>
        public float fTime;                                 // 시간 제한
        public e_Type eType;                                // 텍스트 타입
        public CUnit pUnit;                                 // 해당 유닛
        /// <summary>
        /// World position that is converted to screen space; for hpbar and text it is refreshed
        /// from the unit each frame.
        /// </summary>
        public Vector3 v3Position;                          // 갱신된 위치
        public ScottGarland.BigInteger biDamage;            // 데미지
        /// <summary>
        /// Set on the first UpdateDamageUI pass, after the widget has been shown and drawn.
        /// Clearing it forces another draw.
        /// </summary>
        public bool bActive;                                // 엑티브
        /// <summary>
        /// Name suffix including the leading "|", appended to child widget names.
        /// </summary>
        public string strIndex;                             // 사용하는 인덱스
        public ScottGarland.BigInteger biHP;                // 사용하는 HP
        public ScottGarland.BigInteger biMaxHP;             // 최대 HP
        /// <summary>
        /// Set by FadeOutDamageUI so that a widget starts fading only once.
        /// </summary>
        public bool bFade;                                  // 페이드
        /// <summary>
        /// Turns a damage number red when it is activated.
        /// </summary>
        public bool bFury;
    }

    /// <summary>
    /// Buff icons and panel for one unit, positioned over its head by UpdateBuffUI.
    /// </summary>
    public class cGameBuff
    {
        public struct stBuff
        {
            public int iSkillIndex;                         // 스킬 인덱스
            /// <summary>
            /// Compared with Time.time, so it holds the absolute time at which the buff expires.
            /// </summary>
            public float fTime;                             // 남은 시간
            public string strBuff;                          // 스킬 아이콘
            /// <summary>
            /// Shown in the text_buff label under the icon.
            /// </summary>
            public string strText;                          // 효과값
            /// <summary>
            /// Returned by HaveBuffUnit.
            /// </summary>
            public float fValue;                            // 효과값
        }

        public CVisual pVisual;                             // 시각적 요소
        public CUnit pUnit;                                 // 해당 유닛
        public Vector3 v3Position;                          // 갱신된 위치
        public List<stBuff> lstBuff = new List<stBuff>();        // 버프 리스트

        /// <summary>
        /// Uses the head socket when present and the unit's hit position otherwise. With no unit,
        /// visual or socket dictionary, the last position is kept.
        /// </summary>
        public void UpdatePosition()
        {
            if (pUnit == null)
            {
                return;
            }

            if (pUnit.pVisual == null)
            {
                return;
            }

            if (pUnit.pVisual.dicBipSocket == null)
            {
                return;
            }

            if (pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
            {
                v3Position = pUnit.pVisual.dicBipSocket["Bip01 Head"].position;
            }
            else
            {
                v3Position = pUnit.GetHitPos();
            }
        }
    }

    /// <summary>
    /// One pickup icon flying toward a UI element, tracked in m_lstIconItem.
    /// </summary>
    public class cIconItem
    {
        public CVisual pVisual;                             // 시각적 요소
        /// <summary>
        /// Name of the UI element whose position the icon eases toward each frame.
        /// </summary>
        public string strTargetUI;                          // 타겟을 찾는 index
        public int iItemIndex;                              // 아이템 번호
        public int iItemCount;                              // 개수
        /// <summary>
        /// Creation time; the icon is removed 1.4 s later.
        /// </summary>
        public float fTime;                                 // 시간 제한
        public Vector3 v3Position;                          // 갱신된 위치
        /// <summary>
        /// Set once the icon has been shown on its first update pass.
        /// </summary>
        public bool bActive;                                // 엑티브
    }
}
