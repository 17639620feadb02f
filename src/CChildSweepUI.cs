/*
 * Runs and displays "sweeps" of a map, meaning instant repeated clears that grant rewards without
 * playing the map. The caller chooses the map and the single/multi mode with SetData; Start then
 * builds the popup and immediately runs SweepOK once. SweepOK works out how many runs the player's
 * energy, try counts or event bonuses allow, applies each run's rewards, costs and clear records
 * to the user and map state, and then hands the merged rewards to InitScrollRewardItem to draw.
 * ResetDisplay refreshes the counters and rewires the two OK buttons, whose bool data tells
 * EH_btn_Sweep whether to run once or as many times as allowed. Update refreshes the energy
 * countdown once per second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildSweepUI : CChildUI
{
    /// <summary>
    /// Unscaled time at which UpdatePlayTime may next refresh the labels; each refresh sets it one
    /// second ahead, which throttles the per-frame Update calls.
    /// </summary>
    private float m_fUpdatePlayTime = 0f;

    /// <summary>
    /// Map index passed to CMapControl.GetMapInfo by SweepOK and ResetDisplay; SetData must set it
    /// before Start runs, because Start immediately sweeps this map.
    /// </summary>
    private int m_iIndex;
    /// <summary>
    /// When false, SweepOK forces the run count to 1; when true, it runs every sweep the current
    /// resources allow. SetData sets it first, and EH_btn_Sweep later overwrites it from the
    /// pressed button's data.
    /// </summary>
    private bool m_bMulti;

    public CChildSweepUI()
    {
        
    }
    /// <summary>
    /// When the popup is destroyed, notifies the shared CGamePlayUI (if one still exists) with
    /// PossibleUpgradeItemUI(0f). The null check covers the case where the gameplay UI is torn down
    /// first.
    /// </summary>
    void OnDestroy()
    {
        CGamePlayUI ui = CGamePlayUI.Instance;

        if (ui != null)
            ui.PossibleUpgradeItemUI(0f);
    }

    void Awake()
    {
        
    }

	/// <summary>
	/// Builds the popup and sweeps at once. Every UI name here and below gets the "_sweep" suffix
	/// through SbString, so the names must match the suffix given to AddDynamicUI.
	/// </summary>
	public void Start()
	{
        string strIndex = "_sweep";

        // The panel prefab is instantiated and registered only if a clone with this suffix is not
        // already present, so reopening does not stack duplicate panels.
        if (this.m_CUI.GetUI("popup_dungeon_sweep_panel(Clone)" + strIndex) == null)
        {
            GameObject ScrollMenu = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_dungeon_sweep_panel"));
            this.m_CUI.AddDynamicUI(ScrollMenu.transform, "Anchor", strIndex);
            this.m_CUI.AddPopupUI(ScrollMenu.name, EChildID.sweep);
        }

        // The close and upgrade buttons are routed to handlers on m_CUI, not on this component.
        // The link script is set before the function name for each trigger.
        this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString("Btt_close", strIndex), this.m_CUI, UIButtonMessage.Trigger.OnClick);
        this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString("Btt_dungeon_point_upgrade", strIndex), this.m_CUI, UIButtonMessage.Trigger.OnClick);
        this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString("Btt_dungeon_point_upgrade", strIndex), "EH_btn_GoChargeTicketUI", UIButtonMessage.Trigger.OnClick);

        // The forced refresh fills the energy labels immediately instead of waiting for the
        // one-second throttle. SweepOK then performs the first sweep with the mode given to
        // SetData and ends by calling ResetDisplay.
        UpdatePlayTime(true);
        SweepOK();
	}

    public override bool Escape()
    {
        return false;
    }

    /// <summary>
    /// Called every frame; UpdatePlayTime's own timestamp check limits the real work to about once
    /// per second.
    /// </summary>
    void Update()
    {
        UpdatePlayTime();
    }

    /// <summary>
    /// Refreshes the energy countdown, the current/max energy label and the multi-count label. It
    /// skips all label writes unless the countdown label is active, so on popups for other map
    /// types it only advances the timer.
    /// </summary>
    public void UpdatePlayTime(bool bForce = false)
    {
        if (this.m_fUpdatePlayTime < Time.unscaledTime || bForce == true)
        {
            this.m_fUpdatePlayTime = Time.unscaledTime + 1f;

            CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            string strIndex = "_sweep";

            if (this.m_CUI.GetActiveUI(m_CUI.SbString("ui_dungeon_point_time", strIndex)) == true)
            {
                // Maximum energy is a base of 10 plus the user's count of item 410003. SweepOK and
                // ResetDisplay use the same formula, so all three must change together.
                int iMax = 10 + pInfo.GetItemCount(410003);

                // At or above max, the countdown is replaced by "(FULL)". Below max, time is
                // measured from lLifeDateKey, which SweepOK stamps in the same yyyyMMddHHmmss
                // format.
                if (pInfo.iLife < iMax)
                {
                    System.DateTime api = CWebManager.newInstance.GetRealTime();

                    System.DateTime dtLifeDate = api;

                    // If the stored key does not parse, dtLifeDate stays equal to api, so ts is zero
                    // and the countdown shows a full "30:00" rather than throwing.
                    try { dtLifeDate = System.DateTime.ParseExact(pInfo.lLifeDateKey.ToString(), "yyyyMMddHHmmss", null); }
                    catch { }

                    // ts is the time since the stored stamp, measured against the time from
                    // CWebManager.GetRealTime rather than the device clock.
                    System.TimeSpan ts = api - dtLifeDate;

                    // The countdown runs over 1800 seconds. If FloorPoint drops the fraction, 125
                    // seconds elapsed gives (1800-125)/60 = 27.9 → "27" and 1675 % 60 = 55 → "55",
                    // shown as "27:55".
                    string strMinutes = CDefine.FloorPoint((float)((1800d - ts.TotalSeconds) / 60d), 0f).ToString();
                    string strSeconds = CDefine.FloorPoint((float)((1800d - ts.TotalSeconds) % 60d), 0f).ToString();

                    // Single-digit seconds are zero-padded so that, for example, 5 shows as "05"
                    // and the label keeps the m:ss shape.
                    if (strSeconds.Length == 1)
                        strSeconds = "0" + strSeconds;

                    this.m_CUI.EditUILabelText(m_CUI.SbString("ui_dungeon_point_time", strIndex), m_CUI.SbString(strMinutes, ":", strSeconds));
                }
                else
                {
                    this.m_CUI.EditUILabelText(m_CUI.SbString("ui_dungeon_point_time", strIndex), "(FULL)");
                }

                // The multi-sweep count label is set to the current energy here, matching the
                // day_of_week run count that ResetDisplay computes.
                this.m_CUI.EditUILabelText(m_CUI.SbString("ui_dungeon_point_num", strIndex), m_CUI.SbString(pInfo.iLife, "/", iMax));
                this.m_CUI.EditUILabelText(m_CUI.SbString("txt_count_multi", strIndex), m_CUI.SbString("x", pInfo.iLife.ToString()));
            }
        }
    }

    /// <summary>
    /// OK-button handler. It is wired by ResetDisplay with a bool as button data: false for Btt_ok
    /// (one run) and true for Btt_ok_multi (all allowed runs).
    /// </summary>
    private void EH_btn_Sweep(object data)
    {
        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Sweeping requires a positive entry for key 810 in dicBuyPackageDayItem. Without it, a
        // centered system message is shown for 2 seconds and nothing else happens.
        bool isBuyGoldPackage = pInfo.dicBuyPackageDayItem.ContainsKey(810) && pInfo.dicBuyPackageDayItem[810] > 0;

        if (!isBuyGoldPackage)
        {
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            // The message is built from text 30100025 with its "[value]" placeholder replaced by
            // text 32100625. The "[]", "#c" and "#z" tokens and double spaces are then removed
            // before display.
            string strMsg = pLang.GetText(30100025).Replace("[value]", pLang.GetText(32100625));
            strMsg = strMsg.Replace("[]", string.Empty);
            strMsg = strMsg.Replace("#c", string.Empty);
            strMsg = strMsg.Replace("#z", string.Empty);
            strMsg = strMsg.Replace("  ", string.Empty);

            CSystemMessageControl pSys = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

            pSys.Add(E_SYS_MESSAGE.centerItem, 2f, strMsg, 0);

            return;
        }

        // Buttons with no OnClick data registered are ignored; this check must come before the
        // cast below, which would fail on a null value.
        if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        // Debounces the button: a click within 0.1 seconds of the last recorded press is dropped.
        // The press time is recorded only for clicks that pass.
        if (Time.unscaledTime <= this.m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
            return;

        this.m_CUI.SetUserPressedTime(((GameObject)data).name);

        // The button's data becomes the new mode, so a multi press after a single one switches
        // SweepOK to all allowed runs.
        bool bMulti = (bool)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        m_bMulti = bMulti;

        string strIndex = "_sweep";

        // Starts the sweep-set tweener before the sweep runs and refreshes the labels.
        this.m_CUI.SetTweenerEnable(this.m_CUI.SbString("guild_dungeon_sweep_set", strIndex), true);

        SweepOK();
    }

    /// <summary>
    /// Performs the sweep and updates user state. It computes the run count, then for each run
    /// merges drops into dicItemGain, pays the run's cost and records the clear. It then applies
    /// any boost, grants the items, fires quest, dice and guild-spirit events, shows the result and
    /// refreshes the display. The success sound plays even when an early return later skips the
    /// sweep.
    /// </summary>
    private void SweepOK()
    {
        CSoundControl pSound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);

        pSound.Play("fx_ui_success");

        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iLoopCount = 0;

        CMapControl pMap = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CDailyControl pDaily = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        stMapInfo pMapInfo = pMap.GetMapInfo(m_iIndex);

        // Run budgets differ by map type. day_of_week uses current energy; time and guild_raid use
        // remaining tries plus a bonus. The method returns early when nothing is available. Other
        // map types set no budget, so iLoopCount stays 0: a multi sweep then runs no loop, while a
        // single sweep still runs once.
        if (pMapInfo.eType == stMapInfo.e_Type.day_of_week)
        {
            // Hard-or-above difficulty reports one growth-event result before the budget check, so
            // it is counted even when the sweep then returns with no energy.
            if (pMapInfo.eDifficult >= CGlobalUI.E_DIFFICULT.hard)
                pInfo.setGrowupEventResult("dungeonclearhard", 1);

            iLoopCount = pInfo.iLife;
            if (iLoopCount == 0)
                return;
        }
        else if (pMapInfo.eType == stMapInfo.e_Type.time)
        {
            if (pMapInfo.eDifficult >= CGlobalUI.E_DIFFICULT.hard)
                pInfo.setGrowupEventResult("hellgateclearhard", 1);

            int iPositionStone = pInfo.GetItemCount(410010);

            // Remaining time-map runs equal the count of item 410010 plus the map's daily tries,
            // minus the tries already used today. For example, 2 items + 3 tries − 1 used = 4
            // runs.
            iLoopCount = iPositionStone + pMapInfo.btTryCount - pMap.GetDayTypeTryCount(pMapInfo.eType);
            if (iLoopCount <= 0)
                return;
        }
        else if (pMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            CItem pRune = pInfo.GetItem(950010);

            // For guild_raid maps at difficulty 2 or more in zone 4, if the user has no item
            // 950010, an unlock request is sent through GuildManager before sweeping.
            if (pMapInfo.eType == stMapInfo.e_Type.guild_raid && (int)pMapInfo.eDifficult >= 2 && pMapInfo.usZoneNo == 4 && pRune == null)
                CSingletonMono<GuildManager>.newInstance.RequestGuildRelicUnlock(950010, 5);

            // The guild raid bonus is the daily special event value for this map type, floored to
            // an int and added to the daily tries like the time-map item count above.
            int iGuildPoint = Mathf.FloorToInt(pDaily.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)pMapInfo.eType));

            iLoopCount = iGuildPoint + pMapInfo.btTryCount - pMap.GetDayTypeTryCount(pMapInfo.eType);
            if (iLoopCount <= 0)
                return;
        }

        // Single mode always runs exactly once. The early returns above have already ensured at
        // least one run is available for the three budgeted types.
        if (m_bMulti == false)
            iLoopCount = 1;

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        float fBoost = 0f;

        // Only day_of_week sweeps read the dropup boost. A boost of 0 leaves counts unchanged in
        // the grant step below.
        if (pMapInfo.eType == stMapInfo.e_Type.day_of_week)
            fBoost = pInfo.GetBoost(stLiveItem.e_LiveType.dropup);

        // Accumulates item index → total count across all runs, so the reward list shows one entry
        // per item rather than one per run.
        Dictionary<int, int> dicItemGain = new Dictionary<int, int>();

        for (int i = 0; i < iLoopCount; ++i)
        {
            // Time maps draw from drop sets keyed by the type name plus the map number, and grant
            // every set not already recorded as claimed.
            if (pMapInfo.eType == stMapInfo.e_Type.time)
            {
                string strType = pMapInfo.eType.ToString();

                if (pMapInfo.eType == stMapInfo.e_Type.time)
                    strType += pMapInfo.usMapNo.ToString();

                List<stDropSet> lstDrop = pItemControl.GetDungeonDropSet(strType);

                // Drop sets are ordered with the comparer from CChildPvpMatchUI, so sets are
                // visited in that reward order.
                lstDrop.Sort(CChildPvpMatchUI.SortByOrderDescReward);

                for (int j = 0; j < lstDrop.Count; j++)
                {
                    stDropSet pSet = lstDrop[j];

                    // Sets already claimed are skipped. After the first run the claimed set is
                    // emptied at the end of each run, so later runs claim every set again.
                    if (pInfo.GetDungeonReward(strType, pSet.iIndex) == true)
                        continue;

                    // The claim is recorded before the items are added. This keeps a set from
                    // being counted twice within one run.
                    pInfo.SaveDungeonReward(strType, pSet.iIndex);

                    Dictionary<int, int> dicItem = pItemControl.GetStageItem(pSet.iIndex);

                    foreach (int a in dicItem.Keys)
                    {
                        if (dicItemGain.ContainsKey(a) == true)
                            dicItemGain[a] += dicItem[a];
                        else
                            dicItemGain.Add(a, dicItem[a]);
                    }
                }
            }
            else
            {
                int usMap = pMapInfo.iIndex;

                // Other map types roll one stage-item dictionary per run from the map index and
                // type, and add it into the totals.
                Dictionary<int, int> dicItem = pItemControl.GetStageItem(usMap, pMapInfo.eType);

                if (dicItem.Count > 0)
                {
                    foreach (int a in dicItem.Keys)
                    {
                        if (dicItemGain.ContainsKey(a) == true)
                            dicItemGain[a] += dicItem[a];
                        else
                            dicItemGain.Add(a, dicItem[a]);
                    }
                }

                dicItem.Clear();
                dicItem = null;

                // When GetAppearDubhe is true on a day_of_week map, GetCountDubhePiece more of
                // item 450014 are added per run. The key is created with 0 first so the += works.
                if (pMapInfo.eType == stMapInfo.e_Type.day_of_week && pItemControl.GetAppearDubhe())
                {
                    int iCount = pItemControl.GetCountDubhePiece();

                    if (iCount > 0)
                    {
                        if (dicItemGain.ContainsKey(450014) == false)
                            dicItemGain.Add(450014, 0);

                        dicItemGain[450014] += iCount;
                    }
                }
            }

            if (pMapInfo.eType == stMapInfo.e_Type.day_of_week)
            {
                int iMaxLife = 10 + pInfo.GetItemCount(410003);

                // Stamps the energy regeneration start only when energy is at or above max now and
                // this run's change takes it below max. For example, max 12, energy 12, lose 0,
                // win 1 gives 11 < 12, so the stamp is set. A stamp taken while already below max
                // would reset an ongoing countdown.
                if (iMaxLife <= pInfo.iLife && (pInfo.iLife + pMapInfo.btLoseEnergy - pMapInfo.btWinEnergy) < iMaxLife)
                {
                    System.DateTime nowTime = CWebManager.newInstance.GetRealTime();
                    pInfo.lLifeDateKey = long.Parse(nowTime.ToString("yyyyMMddHHmmss"));
                }

                // Each day_of_week run changes energy by btLoseEnergy minus btWinEnergy. The two
                // AddLife calls apply that change after the regeneration check above.
                pInfo.AddLife(pMapInfo.btLoseEnergy);
                pInfo.AddLife(-pMapInfo.btWinEnergy);
            }
            else if (pMapInfo.eType == stMapInfo.e_Type.time)
            {
                string strType = pMapInfo.eType.ToString();

                if (pMapInfo.eType == stMapInfo.e_Type.time)
                    strType += pMapInfo.usMapNo.ToString();

                // usMapNo is 1-based here; the list is indexed at usMapNo − 1, so it must be at
                // least 1 and no larger than the list length.
                cDungeonSaveInfo DungeonSaveInfo = pInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1];

                DungeonSaveInfo.iTodayRound++;

                DungeonSaveInfo.lstChar.Clear();
                DungeonSaveInfo.lstMon.Clear();

                // Empties this map's claimed drop sets, which is what lets the next run's drop
                // loop grant every set again.
                pInfo.dicDungeonReward[strType].Clear();
            }

            // The clear record starts from the stored counters for this map index when one exists,
            // otherwise from zero, then adds one clear.
            stClearMapInfo pClear = new stClearMapInfo();

            pClear.iMapIndex = pMapInfo.iIndex;
            pClear.bMapClear = true;
            pClear.dateTime = System.DateTime.Now;

            if (pMap.dicClearMapInfo.ContainsKey(pMapInfo.iIndex) == true)
            {
                pClear.iClearCount = pMap.dicClearMapInfo[pMapInfo.iIndex].iClearCount;
                pClear.iDayTryCount = pMap.dicClearMapInfo[pMapInfo.iIndex].iDayTryCount;
                pClear.iDayRewardPartCount = pMap.dicClearMapInfo[pMapInfo.iIndex].iDayRewardPartCount;
            }

            ++pClear.iClearCount;

            // The daily try counter advances only on maps with a nonzero daily try limit.
            if (pMapInfo.btTryCount != 0)
                ++pClear.iDayTryCount;

            // Both GetMileaseItem calls receive the accumulating dictionary and run once per run,
            // after the clear has been recorded.
            pMap.SetClearMap(pClear);

            pMapInfo.GetMileaseItem(dicItemGain, 3, 0, pInfo);
            pMapInfo.GetMileaseItem(dicItemGain, 3, 1, pInfo);
        }

        // After all time-map runs, the saved monsters are cleared again, the hell gate time is
        // refreshed from the server-time stamp, and a stage result is sent. The time dungeon and
        // challenge-ready screens are then redrawn if they are open.
        if (pMapInfo.eType == stMapInfo.e_Type.time)
        {
            cDungeonSaveInfo DungeonSaveInfo = pInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1];

            DungeonSaveInfo.lstMon.Clear();

            //Data refresh

            CGamePlayUI pGamePlay = CGamePlayUI.Instance;

            System.DateTime api = CWebManager.newInstance.GetServerTime2();

            // Same yyyyMMddHHmmss stamp format as lLifeDateKey, stored as a long.
            long lTime = long.Parse(api.ToString("yyyyMMddHHmmss"));

            CSingletonMono<CWebManager>.newInstance.RefreshHellGateTime(lTime, pGamePlay);

            CSingletonMono<StageRankManager>.newInstance.SendStageResult(COptionControl.e_RankType.hell_gate_damage, 0, 1);

            CChildUI pChild = m_CUI.GetChildUI(EChildID.timeDungeon);

            if (pChild != null)
                ((CChildTimeDungeonUI)pChild).ResetDisplay();

            pChild = m_CUI.GetChildUI(EChildID.challengeReady);

            if (pChild != null)
                ((CChildChallengeReadyUI)pChild).ResetDisplay();
        }

        // Holds the final (boosted) counts that are granted and displayed. It is always created,
        // so an empty sweep still clears the reward grid.
        Dictionary<int, int> dicItemMileaseGet = new Dictionary<int, int>();

        if (dicItemGain.Count > 0)
        {
            foreach (int a in dicItemGain.Keys)
            {
                int iCount = dicItemGain[a];

                // The boost is scaled by 100, passed through CDefine.ToHalfAdjust and cast to int,
                // then applied with integer division. For example, if that yields 150, a count of
                // 7 becomes 7 * 150 / 100 = 10.
                if (fBoost > 0f)
                    iCount = iCount * (int)CDefine.ToHalfAdjust(fBoost * 100f, 2) / 100;

                dicItemMileaseGet.Add(a, iCount);
            }

            foreach (int a in dicItemMileaseGet.Keys)
            {
                pInfo.AddItem(a, dicItemMileaseGet[a]);

                // Besides the local grant, time-map rewards are also sent through AddServerItem.
                // Every item, whatever the map type, also advances getItem quests by its count.
                if(pMapInfo.eType == stMapInfo.e_Type.time)
                    AddServerItem(a, dicItemMileaseGet[a]);

                pInfo.QuestProcess(CQuestControl.e_Action.getItem, dicItemMileaseGet[a], 0, a, 0, 0, 0, 0, 0);
            }
        }

        // The reward grid is drawn after the coroutine's first yield, so it is not updated within
        // this call.
        StartCoroutine(InitScrollRewardItem(0f, dicItemMileaseGet));

        string strSpirit = string.Empty;

        // The day_of_week and time types also report the run count to a dice event. Any type with
        // a spirit name reports the run count to GuildManager.
        switch (pMapInfo.eType)
        {
            case stMapInfo.e_Type.day_of_week:
                strSpirit = "SpiritDungeon";

                pInfo.SetDiceEventResult("dungeon", iLoopCount);
                break;
            case stMapInfo.e_Type.pvp:
                strSpirit = "SpiritArena";
                break;
            case stMapInfo.e_Type.time:
                strSpirit = "SpiritHellGate";

                pInfo.SetDiceEventResult("hellgate", iLoopCount);
                break;
            case stMapInfo.e_Type.chaos:
                strSpirit = "SpiritChaos";
                break;
            case stMapInfo.e_Type.guild_raid:
                strSpirit = "SpiritGuildRaid";
                break;
        }

        if (string.IsNullOrEmpty(strSpirit) == false)
            CSingletonMono<GuildManager>.newInstance.RequestGuildSpirit(strSpirit, true, iLoopCount);

        // Reports the run count against missionSpecial quests with the map type as a parameter.
        // This happens even when the count is 0.
        pInfo.QuestProcess(CQuestControl.e_Action.missionSpecial, iLoopCount, (byte)pMapInfo.eType, 0, 0, 0, 0, 0, 0);

        string strIndex = "_sweep";

        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        // The result title combines text 10000253, the run count and text 10010741 inside
        // parentheses.
        this.m_CUI.EditUILabelText(m_CUI.SbString("txt_result_name", strIndex), m_CUI.SbString(pLang.GetText(10000253), " (", iLoopCount, pLang.GetText(10010741), ")"));

        // Guild raid sweeps save the file immediately and redraw the guild raid and guild screens
        // if they are open.
        if (pMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            CSingleton<CFileControl>.Instance.SaveFile(false, false);

            CChildUI pChild = m_CUI.GetChildUI(EChildID.guildRaid);

            if (pChild != null)
                ((CChildGuildRaidUI)pChild).ResetDisplay();

            pChild = m_CUI.GetChildUI(EChildID.guild);

            if (pChild != null)
                ((CChildGuildUI)pChild).ResetDisplay();
        }

        // Re-runs ResetDisplay so the counters and OK-button enabled states reflect what remains
        // after this sweep.
        ResetDisplay();
    }

    /// <summary>
    /// Draws one reward slot per item in dicItem, reusing existing slots by position. Slots are
    /// named "sweep_reward_element(Clone)" plus "_sweep" plus the position, matching the suffix
    /// passed to AddDynamicUI.
    /// </summary>
    private IEnumerator InitScrollRewardItem(float fDelay, Dictionary<int, int> dicItem)
    {
        yield return new WaitForSeconds(fDelay);

        string m_strIndex = "_sweep";

        int iChildCount = this.m_CUI.GetUIGridChildCount(m_CUI.SbString("result_reward_grid", m_strIndex));

        // Removes slots left over from a longer previous list. For example, 5 existing slots and 3
        // items removes positions 3 and 4 and keeps 0–2 for reuse.
        for (int i = dicItem.Count; i < iChildCount; ++i)
            this.m_CUI.RemoveDynamicUI(m_CUI.SbString("sweep_reward_element(Clone)", m_strIndex, i), true);

        // If the grid itself is missing, nothing is drawn and the scroll/reposition steps at the
        // end are skipped too.
        if (this.m_CUI.GetUI(m_CUI.SbString("result_reward_grid", m_strIndex)) == null)
            yield break;

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/sweep_reward_element");

        GameObject newColume = null;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        List<int> rLst = new List<int>();

        rLst.AddRange(dicItem.Keys);

        // Slots are filled in rarity order from the item control, not in dictionary order.
        rLst.Sort(pItemControl.RaritySort);

        for (int i = 0; i < rLst.Count; ++i)
        {
            int iItemIndex = rLst[i];

            // A slot is instantiated only when no slot exists at this position, so repeated sweeps
            // rewrite existing slots in place.
            if (this.m_CUI.GetUI(m_CUI.SbString("sweep_reward_element(Clone)", m_strIndex, i)) == null)
            {
                newColume = (GameObject)GameObject.Instantiate(go);
                this.m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("result_reward_grid", m_strIndex), m_CUI.SbString(m_strIndex, i));
            }

            CItem.e_Type pType = pItemControl.GetItemType(iItemIndex);

            // Exactly one type sprite is switched on to match the item type; the grade sprite is
            // shown only for runes. A group item matches none, so all stay off until its own case
            // below.
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, i), pType == CItem.e_Type.rune, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pType == CItem.e_Type.rune, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pType == CItem.e_Type.material, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pType == CItem.e_Type.etc, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pType == CItem.e_Type.part, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pType == CItem.e_Type.relic, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pType == CItem.e_Type.character, false);

            // The smelt image set is hidden by default; only smelted materials turn it back on.
            m_CUI.ActiveUI(m_CUI.SbString("smelt_image_set", m_strIndex, i), false, false);

            // The count label is "x " followed by the count with separators inserted by
            // InsertComma.
            m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_item_slot", m_strIndex, i), m_CUI.SbString("x ", m_CUI.InsertComma(dicItem[iItemIndex].ToString())));

            // Press and release on the slot open and close item details through handlers on m_CUI.
            // Both triggers carry the item index as data.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, i), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, i), iItemIndex, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, i), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, i), iItemIndex, UIButtonMessage.Trigger.OnRelease);

            switch (pType)
            {
                case CItem.e_Type.rune:
                    {
                        stRuneInfo pInfo = pItemControl.GetRuneInfo(iItemIndex);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor((byte)pInfo.eGrade), false);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, i), m_CUI.SbString("rarity_", (byte)pInfo.eGrade));
                    }
                    break;
                case CItem.e_Type.material:
                    {
                        stMaterialInfo pInfo = pItemControl.GetMaterialInfo(iItemIndex);

                        m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_name", m_strIndex, i), m_CUI.SbString(pLangControl.GetText(pInfo.iCodeName), " ", pLangControl.GetText(pInfo.iCodeName2)));

                        // A material with btSmelt 0 shows its own icon. With btSmelt 1 it shows
                        // the smelt set, built from a "soulstone" sprite chosen by btGroup plus
                        // the item icon.
                        m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.btSmelt == 0);
                        m_CUI.ActiveUI(m_CUI.SbString("smelt_image_set", m_strIndex, i), pInfo.btSmelt == 1);

                        if (pInfo.btSmelt == 0)
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.strIcon);
                        }
                        else
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("smelt_image_stone_detail", m_strIndex, i), m_CUI.SbString("soulstone", pInfo.btGroup));
                            m_CUI.EditUISprite(m_CUI.SbString("smelt_image_equip_detail", m_strIndex, i), pInfo.strIcon);
                        }

                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.etc:
                    {
                        stEtcInfo pInfo = pItemControl.GetEtcInfo(iItemIndex);

                        m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_name", m_strIndex, i), pInfo.iCodeName);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.part:
                    {
                        stPartInfo pInfo = pItemControl.GetPartInfo(iItemIndex);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.relic:
                    {
                        stRelicInfo pInfo = pItemControl.GetRelicInfo(iItemIndex);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.character:
                    {
                        stItemChaInfo pInfo = pItemControl.GetItemChaInfo(iItemIndex);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.group:
                    {
                        stGroupInfo pInfo = pItemControl.GetGroupInfo(iItemIndex);

                        // A group item's icon may belong to any slot atlas. The first sprite slot
                        // (rune, material, etc, part, relic, character) whose atlas contains the
                        // icon is shown and set; if none does, no type sprite is shown.
                        if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pInfo.strIcon);
                        }
                    }
                    break;
            }
        }

        // After all slots are set, the scroll view is clamped within bounds and the grid
        // repositioned so reused and new slots line up.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(this.m_CUI.SbString("result_reward_panel", m_strIndex), 0f));

        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("result_reward_grid", m_strIndex));
    }

    /// <summary>
    /// Appends one reward slot after the existing ones and draws it the same way as
    /// InitScrollRewardItem. A non-positive index or count adds nothing, but the scroll view is
    /// still clamped and the grid repositioned.
    /// </summary>
    public void AddGuildSpiritItem(int iItemIndex, int iItemCount)
    {
        string m_strIndex = "_sweep";

        int nNum = this.m_CUI.GetUIGridChildCount(m_CUI.SbString("result_reward_grid", m_strIndex));

        if (this.m_CUI.GetUI(m_CUI.SbString("result_reward_grid", m_strIndex)) == null)
            return;

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/UI/sweep_reward_element");

        GameObject newColume = null;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // The new slot's position is the grid's current child count. For example, with 3 slots
        // shown, the new one is named with position 3 and appears last.
        if(iItemIndex > 0 && iItemCount > 0)
        {
            int iItemIndex_ = iItemIndex;

            int i = nNum;

            if (this.m_CUI.GetUI(m_CUI.SbString("sweep_reward_element(Clone)", m_strIndex, i)) == null)
            {
                newColume = (GameObject)GameObject.Instantiate(go);
                this.m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("result_reward_grid", m_strIndex), m_CUI.SbString(m_strIndex, i));
            }

            CItem.e_Type pType = pItemControl.GetItemType(iItemIndex_);

            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, i), pType == CItem.e_Type.rune, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pType == CItem.e_Type.rune, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pType == CItem.e_Type.material, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pType == CItem.e_Type.etc, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pType == CItem.e_Type.part, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pType == CItem.e_Type.relic, false);
            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pType == CItem.e_Type.character, false);

            m_CUI.ActiveUI(m_CUI.SbString("smelt_image_set", m_strIndex, i), false, false);

            m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_item_slot", m_strIndex, i), m_CUI.SbString("x ", m_CUI.InsertComma(iItemCount.ToString())));

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, i), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, i), iItemIndex_, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_item", m_strIndex, i), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_item", m_strIndex, i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_reward_item", m_strIndex, i), iItemIndex_, UIButtonMessage.Trigger.OnRelease);

            switch (pType)
            {
                case CItem.e_Type.rune:
                    {
                        stRuneInfo pInfo = pItemControl.GetRuneInfo(iItemIndex_);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor((byte)pInfo.eGrade), false);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_grade", m_strIndex, i), m_CUI.SbString("rarity_", (byte)pInfo.eGrade));
                    }
                    break;
                case CItem.e_Type.material:
                    {
                        stMaterialInfo pInfo = pItemControl.GetMaterialInfo(iItemIndex_);

                        m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_name", m_strIndex, i), m_CUI.SbString(pLangControl.GetText(pInfo.iCodeName), " ", pLangControl.GetText(pInfo.iCodeName2)));

                        m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.btSmelt == 0);
                        m_CUI.ActiveUI(m_CUI.SbString("smelt_image_set", m_strIndex, i), pInfo.btSmelt == 1);

                        if (pInfo.btSmelt == 0)
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.strIcon);
                        }
                        else
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("smelt_image_stone_detail", m_strIndex, i), m_CUI.SbString("soulstone", pInfo.btGroup));
                            m_CUI.EditUISprite(m_CUI.SbString("smelt_image_equip_detail", m_strIndex, i), pInfo.strIcon);
                        }

                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.etc:
                    {
                        stEtcInfo pInfo = pItemControl.GetEtcInfo(iItemIndex_);

                        m_CUI.EditUILabelText(m_CUI.SbString("txt_result_reward_name", m_strIndex, i), pInfo.iCodeName);
                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.part:
                    {
                        stPartInfo pInfo = pItemControl.GetPartInfo(iItemIndex_);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.relic:
                    {
                        stRelicInfo pInfo = pItemControl.GetRelicInfo(iItemIndex_);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.character:
                    {
                        stItemChaInfo pInfo = pItemControl.GetItemChaInfo(iItemIndex_);

                        m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pInfo.strIcon);
                        m_CUI.SetColor(m_CUI.SbString("reward_item_slot_sprite_rarity", m_strIndex, i), pAdvanceControl.GetMasteryColor(pInfo.btGrade), false);
                    }
                    break;
                case CItem.e_Type.group:
                    {
                        stGroupInfo pInfo = pItemControl.GetGroupInfo(iItemIndex_);

                        if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_rune", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_material", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_etc", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_part", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_relic", m_strIndex, i), pInfo.strIcon);
                        }
                        else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pInfo.strIcon) != null)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), true);
                            m_CUI.EditUISprite(m_CUI.SbString("reward_item_slot_sprite_char", m_strIndex, i), pInfo.strIcon);
                        }
                    }
                    break;
            }

            ++i;
        }

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(this.m_CUI.SbString("result_reward_panel", m_strIndex), 0f));

        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("result_reward_grid", m_strIndex));
    }

    /// <summary>
    /// Refreshes the map title, the remaining-run counter for the map's type and the OK buttons. It
    /// uses the same run-count formulas as SweepOK but without subtracting anything.
    /// </summary>
    public void ResetDisplay()
    {
        string strIndex = "_sweep";

        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iLoopCount = 0;

        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        CMapControl pMap = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CDailyControl pDaily = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        stMapInfo pMapInfo = pMap.GetMapInfo(m_iIndex);

        // The title is "name (area)"; when the area text is empty, the name alone is shown so no
        // empty parentheses appear.
        string strName = this.m_CUI.SbString(pLang.GetText(pMapInfo.iCodeName), " (", pLang.GetText(pMapInfo.iCodeArea), ")");

        if (string.IsNullOrEmpty(pLang.GetText(pMapInfo.iCodeArea)) == true)
            strName = pLang.GetText(pMapInfo.iCodeName);

        this.m_CUI.EditUILabelText(m_CUI.SbString("txt_result_map_num", strIndex), strName);

        // The day_of_week counter shows current/max energy using the same max formula as
        // UpdatePlayTime.
        if (pMapInfo.eType == stMapInfo.e_Type.day_of_week)
        {
            iLoopCount = pInfo.iLife;

            int iMax = 10 + pInfo.GetItemCount(410003);

            this.m_CUI.EditUILabelText(m_CUI.SbString("ui_dungeon_point_num", strIndex), m_CUI.SbString(pInfo.iLife, "/", iMax));
        }
        else if (pMapInfo.eType == stMapInfo.e_Type.time)
        {
            int iPositionStone = pInfo.GetItemCount(410010);

            // Time and guild raid counters show remaining/total. For example, 2 bonus items, 3
            // daily tries and 1 used shows "4/5".
            iLoopCount = iPositionStone + pMapInfo.btTryCount - pMap.GetDayTypeTryCount(pMapInfo.eType);

            this.m_CUI.EditUILabelText(m_CUI.SbString("ui_hell_gate_point_num", strIndex), m_CUI.SbString(iLoopCount, "/", pMapInfo.btTryCount + iPositionStone));
        }
        else if (pMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            int iGuildPoint = Mathf.FloorToInt(pDaily.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)pMapInfo.eType));

            iLoopCount = iGuildPoint + pMapInfo.btTryCount - pMap.GetDayTypeTryCount(pMapInfo.eType);

            this.m_CUI.EditUILabelText(m_CUI.SbString("ui_guild_raid_point_num", strIndex), m_CUI.SbString(iLoopCount, "/", pMapInfo.btTryCount + iGuildPoint));
        }

        // Only the counter set matching the map type is visible. Other map types show none of the
        // three.
        this.m_CUI.ActiveUI(m_CUI.SbString("dungeon_point_set", strIndex), pMapInfo.eType == stMapInfo.e_Type.day_of_week);
        this.m_CUI.ActiveUI(m_CUI.SbString("hell_gate_point_set", strIndex), pMapInfo.eType == stMapInfo.e_Type.time);
        this.m_CUI.ActiveUI(m_CUI.SbString("guild_raid_point_set", strIndex), pMapInfo.eType == stMapInfo.e_Type.guild_raid);

        // Both OK buttons are disabled when no run is available. Both are linked to this
        // component's EH_btn_Sweep, not to m_CUI.
        this.m_CUI.SetUIButtonEnabled(this.m_CUI.SbString("Btt_ok", strIndex), iLoopCount > 0, false);
        this.m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
        this.m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_ok", strIndex), "EH_btn_Sweep", UIButtonMessage.Trigger.OnClick);
        // The bool data set here is what EH_btn_Sweep reads as the mode: false for single and true
        // for multi.
        this.m_CUI.SetUIData(m_CUI.SbString("Btt_ok", strIndex), false, UIButtonMessage.Trigger.OnClick);

        this.m_CUI.SetUIButtonEnabled(this.m_CUI.SbString("Btt_ok_multi", strIndex), iLoopCount > 0, false);
        this.m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_ok_multi", strIndex), this, UIButtonMessage.Trigger.OnClick);
        this.m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_ok_multi", strIndex), "EH_btn_Sweep", UIButtonMessage.Trigger.OnClick);
        this.m_CUI.SetUIData(m_CUI.SbString("Btt_ok_multi", strIndex), true, UIButtonMessage.Trigger.OnClick);

        // The multi button's label shows how many runs a multi sweep would perform.
        this.m_CUI.EditUILabelText(m_CUI.SbString("txt_count_multi", strIndex), m_CUI.SbString("x", iLoopCount.ToString()));
    }

    /// <summary>
    /// Must be called before Start, since Start sweeps map iIndex in this mode right away. Later
    /// presses on the OK buttons overwrite the mode.
    /// </summary>
    public void SetData(int iIndex, bool bMulti)
    {
        m_iIndex = iIndex;
        m_bMulti = bMulti;
    }
}
