/*
 * Runs the gameplay screen frame by frame. Update builds a loading panel on the first frame. It
 * then waits for the map scene and then the game-main managers to finish loading, and only after
 * both does it tick the client, the UI and a set of updaters each frame. Most updaters store their
 * next run time in Time.unscaledTime, so they keep a fixed real-time pace at any game speed.
 * UpdatePlayTime picks the game-speed tier and countdown from boost, package and ad timers, and
 * fills the ticket and recharge labels for the current map type. Pausing without the offline panel
 * open saves the file and sets a flag that ProcessOffline later spends once to advance rotation
 * stages.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CGamePlayUI : CUI
{
    /// <summary>
    /// The day-item packages (ids of dicBuyPackageDayItem) that speed the game up.
    /// </summary>
    public static class e_BuyPackageType
    {
        /// <summary>
        /// UpdatePlayTime reads these same ids as literal keys of dicBuyPackageDayItem, in the
        /// order 803, 802, 809, so changing a value here does not change that lookup.
        /// </summary>
        public const int SpeedX2 = 802;
        public const int SpeedX3 = 803;
        public const int SpeedX5 = 809;
    }

    /// <summary>
    /// Fetches the scene's CSingletonMono instance on every access; nothing is cached in this
    /// class.
    /// </summary>
    public static CGamePlayUI Instance
    {
        get { return CSingletonMono<CGamePlayUI>.Instance; }
    }

    /// <summary>
    /// Holds the anchor children that HideAll turned off, so ActiveAll re-enables only those and
    /// leaves panels that were already hidden alone.
    /// </summary>
    List<GameObject> m_lstHideAll = new List<GameObject>();

    /// <summary>
    /// Hides every shown panel under the UI anchor (a boss entrance shows the field alone);
    /// ActiveAll shows them again.
    /// </summary>
    public void HideAll()
    {
        // HideAll and ActiveAll must alternate. A second HideAll clears this list, and the panels
        // hidden by the first call are now inactive and get skipped, so they would not be
        // restored.
        m_lstHideAll.Clear();
        // With no anchor the list stays empty and a later ActiveAll does nothing.
        Component pAnchor = GetUI("Anchor");
        if (pAnchor == null)
            return;

        Transform pTransform = pAnchor.transform;
        for (int i = 0; i < pTransform.childCount; ++i)
        {
            GameObject goChild = pTransform.GetChild(i).gameObject;
            // activeSelf reads only the child's own flag, so a child switched on under an inactive
            // parent would still be recorded and hidden.
            if (goChild.activeSelf == false)
                continue;
            goChild.SetActive(false);
            m_lstHideAll.Add(goChild);
        }
    }

    public void ActiveAll()
    {
        // Destroyed objects compare equal to null in Unity, so panels removed since HideAll are
        // skipped instead of throwing.
        for (int i = 0; i < m_lstHideAll.Count; ++i)
        {
            if (m_lstHideAll[i] != null)
                m_lstHideAll[i].SetActive(true);
        }
        m_lstHideAll.Clear();
    }

    /// <summary>
    /// Set to true by OnApplicationPause when the game pauses with no offline panel open;
    /// InGameCalcOff reads it and resets it, so the offline stage calculation runs at most once per
    /// pause.
    /// </summary>
    bool m_bOnApplicationPause = false;

    /// <summary>
    /// Next unscaled time at which UpdateEventCounter may raise the event-drop flag again; starting
    /// at 0 lets the first check pass at once.
    /// </summary>
    float m_fEventTimer = 0;
    //eventMenu
    private Dictionary<CGlobalUI.e_EventTab, stTotalEvent> m_dicTotalEventList;
    /// <summary>
    /// Next unscaled time at which UpdateHellGateTime recalculates, one real second after its last
    /// run.
    /// </summary>
    float m_fUpdateHellGateTime = 0.0f;
    /// <summary>
    /// Next unscaled time for the event list refresh in UpdateEventItem (60 s apart). Starting at 0
    /// makes the first call fill m_dicTotalEventList before the new-mark block reads it.
    /// </summary>
    float m_fUpdateEventItem = 0.0f;
    /// <summary>
    /// Next unscaled time for the one-second new-mark refresh in UpdateEventItem.
    /// </summary>
    float m_fUpdateEventNewMarkItem = 0.0f;

    float m_fNewMarkUpdateTime = 0;
    Coroutine m_crtEquipUp;
    float m_fPressClickMonster = 0;
    int m_iAutoFireMonsterIndex = 0;
    float m_fUpdateMainFlowTime = 0;
    float m_fDailyTime = 0;
    long m_lDateKey = 0;
    bool m_bDeerPress_Button = false;
    bool m_bAutoAzitLevelUp = false;
    bool m_bAutoTeamLevelUp = false;
    float m_UpdateCommentTime = 0;
    bool m_bSendGameCompleteLoading = false;
    public UITextList textNoticeList;
    float m_fContinueTime = 0;
    CGamePlayUI.e_GoogleMenu m_eGoogleMenu;
    /// <summary>
    /// Speed tier shown on the previous UpdatePlayTime tick (3, 2 or 1). A drop from a higher tier
    /// resets Time.timeScale and posts an end message. It starts at 1, so the first tick never
    /// posts one.
    /// </summary>
    float m_fPrevGameSpeed = 1f;
    List<int> m_lstTouchUI = new List<int>();
    Vector3 m_v3AutoTarget = Vector3.zero;
    Dictionary<byte, float> m_dicPressSkillTime = new Dictionary<byte, float>();

    void OnDestroy()
    {
        baseOnDestroy();
    }

    /// <summary>
    /// Latched the first frame EventState passes PLAY, so the Tapjoy content and the mail request
    /// run at most once per instance.
    /// </summary>
    bool m_bTapjoyMain1 = false;


    /// <summary>
    /// Builds the 2D and 3D UI before hooking the platform callbacks, so the handlers find their
    /// widgets.
    /// </summary>
    void Awake()
    {
        InitUI();
        Init3DUI();

        // These are plain assignments, so they replace whatever handlers were registered before
        // rather than adding to them.
        AndroidManager.Instance.onCheckNetworkStateMainEvent = onCheckNetworkStateMain;
        AndroidManager.Instance.onRequestScreenShotEvent = onRequestScreenShot;

        CSingletonMono<LoginManager>.newInstance.m_bCloudLoadOK = false;
    }

    public void onTelephoneState(string strApp)
    {
        if (strApp.Contains("ring"))
        {
        }
    }

    public bool GetOnApplicationPause() { return m_bOnApplicationPause; }
    /// <summary>
    /// Resuming with no offline panel open re-syncs time for the offline calculation, while
    /// resuming with it open runs both time re-syncs. Pausing does work only when the offline panel
    /// is absent.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        base.OnApplicationPause(pauseStatus);

        CChildUI childUI = GetChildUI(CChildUI.EChildID.offline);
        if (childUI == null)
        {
            if (pauseStatus)
            {
                CSingleton<CFileControl>.Instance.SaveFile(false, false);
                // Only the pause branch sets this flag; resuming leaves it true until
                // InGameCalcOff spends it.
                m_bOnApplicationPause = pauseStatus;
            }
            else
            {
                CSingletonMono<CWebManager>.newInstance.ReTimeServerForOffLine();
            }
        }
        else
        {
            if (pauseStatus == false)
            {
                CSingletonMono<CWebManager>.newInstance.ReTimeServer();
                CSingletonMono<CWebManager>.newInstance.ReTimeServer2();
            }
        }

        //404에러 등으로 Press상태인 버튼의 해제가 불가능 할때를 대비하여, 강제로 해제 시키도록 한다.
        for (int i = 0; i < CDefine.strListPressButton.Length; ++i)
        {
            // UICamera.Notify sends OnPress(false) to the button object, so its release handlers
            // run as if the finger had lifted.
            if (GetUIButtonPressed(CDefine.strListPressButton[i]))
            {
                Component buttonUI = GetUI(CDefine.strListPressButton[i]);
                if (buttonUI != null)
                {
                    UICamera.Notify(buttonUI.gameObject, "OnPress", false);
                }
            }
        }
    }

    /// <summary>
    /// Public entry for the offline stage catch-up; it does nothing unless a pause was recorded.
    /// </summary>
    public void ProcessOffline()
    {
        InGameCalcOff();
    }

    void Start()
    {
        // Turns background music back on through the sound control when the play scene starts.
        CSoundControl soundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        soundControl.m_bBGMOff = false;
    }

    //---------------------------------------------------------------------------//
    //							   < 인게임 UI 업데이트 함수 >							//
    //---------------------------------------------------------------------------//


    bool m_bLoading = false;
    bool m_bInitialize = false;
    bool m_bInitialize2 = false;
    /// <summary>
    /// Runs in stages. The first frame builds the loading panel. Later frames return early until
    /// the scene, and then the game-main managers, report complete. Only after both does the
    /// per-frame work below run.
    /// </summary>
    void Update()
    {
        if (!m_bLoading)
        {
            m_bLoading = true;

            CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            stMapInfo mapInfo = mapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
            // PvP-type maps get the PvP loading panel, switched to the chaos panel for chaos maps,
            // and show both teams. Other maps get the plain panel with a hint line.
            if (mapInfo.IsPVP() == false)
            {
                GameObject goLoading = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/Loading_Panel")) as GameObject;
                AddDynamicUI(goLoading.transform, "Anchor", string.Empty);

                // The bar and text are set to full at once, so the panel reads as complete while
                // the remaining steps finish.
                EditUISpriteFillAmount("loading_bar_Foreground", 1.0f);
                EditUILabelText("Loading_set_txt_loading", "Loading...100");
                EditUILabelText("Loading_set_txt_hint", "[Tip] " + CSingleton<CGlobalUI>.Instance.strLoadingText);
            }
            else
            {
                string strResourceName = "Loading_PvP_Panel";
                if (mapInfo.eType == stMapInfo.e_Type.chaos)
                    strResourceName = "Loading_chaos_Panel";
                GameObject goLoading = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strResourceName)) as GameObject;
                AddDynamicUI(goLoading.transform, "Anchor", string.Empty);

                EditUISpriteFillAmount("loading_bar_Foreground", 1.0f);
                EditUILabelText("Loading_set_txt_loading", "Loading...100");

                DisplayTeamMatch();
                DisplayEnemyMatch();
            }

        }

        // The low-FPS label shows for this frame only and the flag is reset, so it stays visible
        // only while something keeps setting it between frames.
        ActiveUI("Loading_set_txt_break", CSingleton<CGlobalUI>.Instance.bLowFPSLoading, false);
        CSingleton<CGlobalUI>.Instance.bLowFPSLoading = false;

        if (m_bInitialize == false)
        {
            CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            // Waits for the gameplay scene of the selected round; each frame that returns here
            // skips everything else in Update.
            if (mapControl.IsGamePlaySceneLoadComplete(CSingleton<CClient>.Instance.pGameMode.iSelectRound) == false)
                return;
            m_bInitialize = true;

            stMapInfo stMap = mapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

            m_strThisScene = CDefine.strSceneGamePlay;

            CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_PLAY;
            CSingleton<CClient>.Instance.Init();

            // A map with a non-zero energy cost deducts it once, on entry, and saves.
            byte btLoseEnergy = stMap.btLoseEnergy;
            if (btLoseEnergy > 0)
            {
                CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

                // Max life is 10 plus the count of item 410003; the ticket labels in
                // UpdatePlayTime use the same formula.
                int iMaxLife = 10 + userInfo.GetItemCount(410003);

                // The recharge clock restarts only when the cost moves life from at or above max
                // to below it. For example, max 10 and life 10 with cost 3 gives 7 < 10, so the
                // clock restarts. With life 13 and cost 1, life becomes 12, still at or above 10,
                // so it does not. If life was already below max, the running timer is kept.
                if (iMaxLife <= userInfo.iLife && userInfo.iLife - btLoseEnergy < iMaxLife)
                {
                    System.DateTime now = CSingletonMono<CWebManager>.newInstance.GetRealTime();
                    // Stored as a yyyyMMddHHmmss number so UpdatePlayTime can parse it back with
                    // the same format.
                    userInfo.lLifeDateKey = long.Parse(now.ToString("yyyyMMddHHmmss"));
                }

                userInfo.AddLife(-stMap.btLoseEnergy);
                CSingleton<CFileControl>.Instance.SaveFile(false, false);
            }
            AndroidManager.Instance.onTelephoneStateEvent = onTelephoneState;
            mapControl.LoadBG(mapControl.GetSceneNameAtRound(CSingleton<CClient>.Instance.pGameMode.iSelectRound));
        }

        CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        // Stage two runs once, after the game-main managers have loaded.
        if (m_bInitialize && !m_bInitialize2)
        {
            CGameMain gameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
            if (gameMain == null)
                return;

            if (gameMain.IsManagerLoadComplete() == false)
                return;

            m_bInitialize2 = true;

            CNoticeControl noticeControl = (CNoticeControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NOTICE_CONTROL);
            noticeControl.init();

            CSingleton<CClient>.Instance.TrackEvent("Stage", "Entrance", mapManager.sMapInfo.iIndex.ToString(), string.Empty);

            // Forced so the speed and ticket labels fill at once instead of waiting for the
            // one-second throttle.
            UpdatePlayTime(true);
            CSingleton<CGlobalUI>.Instance.ClearBuyPackageDayItemKeyBackup();
        }

        // Everything from here runs every frame, but only after both loading stages are done.
        CSingleton<CClient>.Instance.Update();
        UpdateUI();

        UpdateContinueTimeUI();

        CSingleton<CGlobalUI>.Instance.UseItemUpdate(this, false);
        // Time items are refreshed with a force flag every frame, but only on rotation maps.
        if (mapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
            CSingleton<CGlobalUI>.Instance.TimeItemUpdate(this, true);

        // Unity reports the Android back key as Escape, so this catches both.
        if (Input.GetKeyDown(KeyCode.Escape))
            EscProcess();

        UpdateAttackButton();
        UpdateComment(false);

        if (CSingleton<CInput>.Instance.Touch)
            tutorial_touch();

        UpdateTouchUI();

        UpdateEventItem(false);
        UpdatePlayTime(false);
        RefreshNewMark(false);

        UpdateEventCounter();
        CheckDailyEventReward();

        // Compares the enum ordinals, so any event state after PLAY counts.
        if ((int)CSingleton<CState>.Instance.EventState > (int)CState.EVENT_STATE.PLAY)
        {
            if (!m_bTapjoyMain1)
            {
                m_bTapjoyMain1 = true;
                if (mapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
                {
                    CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Main1);
                    CSingletonMono<PvpRankManager>.newInstance.RequestMailInfo();
                }
            }

            UpdateMainFlow();
        }
    }
    
    /// <summary>
    /// While a drop event exists, raises m_bEventDropOn at most once per interval, and the interval
    /// shortens as the game speeds up. At timeScale 2 it fires every 8 real seconds, at 1.2 every
    /// 10, and at 1 or below every 12. This method only sets the flag, never clears it.
    /// </summary>
    void UpdateEventCounter()
    {
        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        if ( itemControl.GetCurrentDropEvent() != null && m_fEventTimer < Time.unscaledTime)
        {
            if (Time.timeScale > 1.5f)
                m_fEventTimer = Time.unscaledTime + 8f;
            else if (Time.timeScale > 1f)
                m_fEventTimer = Time.unscaledTime + 10f;
            else
                m_fEventTimer = Time.unscaledTime + 12f;

            CSingleton<CGlobalUI>.Instance.m_bEventDropOn = true;
        }
    }

    void EH_btn_ChatTab(object data)
    {
        // The click data stored on the button is the chat tab; buttons without OnClick data are
        // ignored.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CGlobalUI.e_chatTab eTabTmp = (CGlobalUI.e_chatTab)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CSingleton<CGlobalUI>.Instance.eChatTab = eTabTmp;

        SetChatWindow();
        // Saves the account after each change so the chosen tab is written out.
        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    /// <summary>
    /// Sets every chat widget's visibility from three inputs: the open flag, the selected tab, and
    /// whether the user has a guild. Widgets that depend on the guild tab stay hidden when there is
    /// no guild, and the no-guild label shows instead.
    /// </summary>
    void SetChatWindow()
    {
        bool bTrue = true;

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        ActiveUI("Tab_Chat_Guild", CSingleton<CGlobalUI>.Instance.bChatWindowOpen == bTrue, false);
        ActiveUI("Tab_Chat_notice", CSingleton<CGlobalUI>.Instance.bChatWindowOpen == bTrue, false);
        ActiveUI("Guild_Chat_Window", CSingleton<CGlobalUI>.Instance.bChatWindowOpen && CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.guild, false);
        ActiveUI("Notice_Window", CSingleton<CGlobalUI>.Instance.bChatWindowOpen && CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.notice, false);
        ActiveUI("txt_No_Guild", CSingleton<CGlobalUI>.Instance.bChatWindowOpen && userInfo.pGuild == null && CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.guild, false);

        ActiveUI("Background_tab_notice_select", CSingleton<CGlobalUI>.Instance.bChatWindowOpen && CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.notice, false);
        ActiveUI("Background_tab_Guild_select", CSingleton<CGlobalUI>.Instance.bChatWindowOpen && CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.guild, false);

        ActiveUI("ChatInput_window", CSingleton<CGlobalUI>.Instance.bChatWindowOpen && CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.guild && userInfo.pGuild != null, false);

        // Showing the guild chat resets iNewChat to 0, so the unread count clears once the tab is
        // actually visible.
        if (CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.guild && userInfo.pGuild != null && CSingleton<CGlobalUI>.Instance.bChatWindowOpen)
        {
            userInfo.pGuild.ShowGuildChat();
            userInfo.pGuild.iNewChat = 0;
        }

        if (CSingleton<CGlobalUI>.Instance.eChatTab == CGlobalUI.e_chatTab.notice && CSingleton<CGlobalUI>.Instance.bChatWindowOpen)
        {
            userInfo.ShowNoticeList();
        }

        // With Korean selected the warning label is shown and the guild chat label is made 20
        // shorter; other languages hide the warning and use 220.
        if (GetActiveUI("Guild_Chat_Window"))
        {
            COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            ActiveUI("Label_warning", optionControl.eLang == COptionControl.E_LANG.LANG_KOR, false);
            if (optionControl.eLang == COptionControl.E_LANG.LANG_KOR)
                SetUIWidgetSize("Label_guild_chat", new Vector2(510, 200));
            else//EUR
                SetUIWidgetSize("Label_guild_chat", new Vector2(510, 220));
        }
    }

    void EH_btn_ChatWindow(object data)
    {
        // Toggles the shared open flag, rebuilds the widgets and saves, like the tab handler.
        CSingleton<CGlobalUI>.Instance.bChatWindowOpen = !CSingleton<CGlobalUI>.Instance.bChatWindowOpen;
        SetChatWindow();
        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    void EH_btn_TimeItemArrow(object data)
    {
        // Flips the arrow state and forces a time-item refresh so the change shows right away.
        CSingleton<CGlobalUI>.Instance.bTimeItemArrow = !CSingleton<CGlobalUI>.Instance.bTimeItemArrow;
        CSingleton<CGlobalUI>.Instance.TimeItemUpdate(this, true);
        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    /// <summary>
    /// Runs two throttles: the event list is refetched every 60 real seconds and the new marks
    /// every second, and bForce bypasses both. An empty list hides the event button and closes the
    /// total event popup.
    /// </summary>
    public void UpdateEventItem(bool bForce = false)
    {
        bool bTrue = true;

        CDailyControl dailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        if (m_fUpdateEventItem < Time.unscaledTime || bForce)
        {
            m_fUpdateEventItem = Time.unscaledTime + 60f;

            m_dicTotalEventList = dailyControl.GetTotalEventList();
            ActiveUI("Btt_event_item_set", m_dicTotalEventList.Count > 0, false);

            if (m_dicTotalEventList.Count == 0)
                RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
        }

        if (m_fUpdateEventNewMarkItem < Time.unscaledTime || bForce)
        {
            m_fUpdateEventNewMarkItem = Time.unscaledTime + 1.0f;

            List<CGlobalUI.e_EventTab> newList = dailyControl.GetEventNewMark(m_dicTotalEventList);
            // The mark is toggled only while its parent is active, so a hidden menu is left as it
            // is.
            if (GetParentActiveUI("new_mark_event"))
                ActiveUI("new_mark_event", newList.Count > 0, false);

            // Widgets inside the total event popup carry the "_total" suffix, so they are told
            // apart from same-named widgets elsewhere.
            string parentUI = "_total";
            if (GetUI("popup_total_event_Panel(Clone)" + parentUI) != null)
            {
                foreach (CGlobalUI.e_EventTab eventTab in m_dicTotalEventList.Keys)
                {
                    // Builds the tab mark name from the enum name. For a tab named X the widget is
                    // "new_mark_event_tab_X_total", and it is lit when X is in the new-mark list.
                    string strTabName = "_" + eventTab.ToString();

                    if (GetParentActiveUI("new_mark_event_tab" + strTabName + parentUI))
                        ActiveUI("new_mark_event_tab" + strTabName + parentUI, newList.Exists(value => { return eventTab == value; }) == bTrue, false);
                }
            }
        }
    }

    /// <summary>
    /// Recalculates the hell gate time at most once per real second.
    /// </summary>
    void UpdateHellGateTime()
    {
        if (m_fUpdateHellGateTime < Time.unscaledTime)
        {
            m_fUpdateHellGateTime = Time.unscaledTime + 1f;

            CEventControl eventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
            eventControl.CalcHellGateTime(false, false);
        }
    }

    /// <summary>
    /// Spends the pause flag at once, so one pause leads to at most one catch-up. Stages are only
    /// advanced on rotation maps and when bCalcOfflineStage is set.
    /// </summary>
    void InGameCalcOff()
    {
        if (!m_bOnApplicationPause)
        {
            return;
        }
        m_bOnApplicationPause = false;

        if (CSingleton<CGlobalUI>.Instance.bCalcOfflineStage == true)
        {
            CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

            if (mapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
            {
                CSimulationManager SimManager = (CSimulationManager)Manager(CManager.EManagerID.MI_SIMULATION_MANAGER);

                CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

                // A stage of 0 is raised to 1 before simulating, so the simulation always starts
                // from a real stage.
                if (userInfo.iNowStage == 0)
                {
                    userInfo.iNowStage = 1;
                }
                int iMaxStage = userInfo.iNowStage;
                // Simulates from the current stage and returns the stage reached. For example,
                // from 40 a result of 45 advances 5 rounds; a result at or below 40 changes
                // nothing.
                iMaxStage = SimManager.CalcOffLineStage(iMaxStage);

                if (userInfo.iNowStage < iMaxStage)
                {
                    mapManager.NextRotationRound(iMaxStage - userInfo.iNowStage, 0, false);
                }
            }
        }
    }

    float m_fUpdatePlayTime = 0;
    /// <summary>
    /// Runs at most once per real second unless forced. It picks a speed tier from five timers,
    /// updates icons and Time.timeScale on tier drops, and writes the countdown and ticket labels.
    /// </summary>
    public void UpdatePlayTime(bool bForce = false)
    {
        if (m_fUpdatePlayTime < Time.unscaledTime || bForce)
        {
            m_fUpdatePlayTime = Time.unscaledTime + 1f;

            CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            // Only ad timer 3 is clamped at zero before ad timer 5 is added to it.
            int iLimitAdTime3 = userInfo.LimitAdTime3();
            if (iLimitAdTime3 < 0)
                iLimitAdTime3 = 0;
            // A running ultra pack boost takes priority; only when it is exactly 0 are ad timers 3
            // and 5 used. Any positive value here means the top tier.
            int iGameSpeedTime = userInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack, false);
            if (iGameSpeedTime == 0)
                iGameSpeedTime = iLimitAdTime3 + userInfo.LimitAdTime5();

            int iGameSpeedTime2 = 0;
            int iGameSpeedTime3 = 0;
            int iGameSpeedTime4 = 0;
            int iGameSpeedTime5 = 0;
            // The package and lower ad timers are read only when the top tier has no time.
            if (iGameSpeedTime <= 0)
            {
                // The package value is its end time as a yyyyMMddHHmmss number, and the remaining
                // seconds are that end minus server time. If parsing fails, parsedTime stays at
                // now, so the remaining time is 0 and the next check runs.
                if (userInfo.dicBuyPackageDayItem.ContainsKey(803) && userInfo.dicBuyPackageDayItem[803] > 0)
                {
                    //있으면.  카운트 출력
                    System.DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                    System.DateTime parsedTime = nowTime;
                    try
                    {
                        parsedTime = System.DateTime.ParseExact(userInfo.dicBuyPackageDayItem[803].ToString(), "yyyyMMddHHmmss", null);
                    }
                    catch { }

                    // Negative once the package has expired, which lets the next candidate be
                    // tried.
                    iGameSpeedTime2 = (int)(parsedTime - nowTime).TotalSeconds;
                }

                // The 802 package is looked at only when the 803 check left iGameSpeedTime2 at
                // zero or below.
                if (iGameSpeedTime2 <= 0 && userInfo.dicBuyPackageDayItem.ContainsKey(802) && userInfo.dicBuyPackageDayItem[802] > 0)
                {
                    //있으면.  카운트 출력
                    System.DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                    System.DateTime parsedTime = nowTime;
                    try
                    {
                        parsedTime = System.DateTime.ParseExact(userInfo.dicBuyPackageDayItem[802].ToString(), "yyyyMMddHHmmss", null);
                    }
                    catch { }

                    iGameSpeedTime3 = (int)(parsedTime - nowTime).TotalSeconds;
                }

                // The 809 package is looked at only when iGameSpeedTime3 is zero or below.
                if (iGameSpeedTime3 <= 0 && userInfo.dicBuyPackageDayItem.ContainsKey(809) && userInfo.dicBuyPackageDayItem[809] > 0)
                {
                    //있으면.  카운트 출력
                    System.DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                    System.DateTime parsedTime = nowTime;
                    try
                    {
                        parsedTime = System.DateTime.ParseExact(userInfo.dicBuyPackageDayItem[809].ToString(), "yyyyMMddHHmmss", null);
                    }
                    catch { }

                    iGameSpeedTime4 = (int)(parsedTime - nowTime).TotalSeconds;
                }

                // Ad timers 2 and 4 are the last fallback, with timer 2 clamped at zero like timer
                // 3 above.
                if (iGameSpeedTime4 <= 0)
                {
                    int iLimitAdTime2 = userInfo.LimitAdTime2();
                    if (iLimitAdTime2 < 0)
                        iLimitAdTime2 = 0;
                    iGameSpeedTime5 = iLimitAdTime2 + userInfo.LimitAdTime4();
                }
            }

            // The countdown uses the first positive of the five timers in order. For example, with
            // no ultra time and 120 s left on the 803 package it shows 2:00.
            int iGameSpeedTimeResult = iGameSpeedTime;
            if (iGameSpeedTimeResult <= 0)
                iGameSpeedTimeResult = iGameSpeedTime2;
            if (iGameSpeedTimeResult <= 0)
                iGameSpeedTimeResult = iGameSpeedTime3;
            if (iGameSpeedTimeResult <= 0)
                iGameSpeedTimeResult = iGameSpeedTime4;
            if (iGameSpeedTimeResult <= 0)
                iGameSpeedTimeResult = iGameSpeedTime5;

            COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            // Icons and timeScale follow the boosts only when the game-speed option is on; with it
            // off the x1 icon shows and timeScale is not touched here.
            if (optionControl.bGameSpeed)
            {
                if (iGameSpeedTime > 0)
                {
                    ActiveUI("Icon_gamespeedx1", false, false);
                    ActiveUI("Icon_gamespeedx2", false, false);
                    ActiveUI("Icon_gamespeedx3", true, false);
                    m_fPrevGameSpeed = 3;
                }
                else if (iGameSpeedTime2 > 0 || iGameSpeedTime3 > 0 || iGameSpeedTime4 > 0 || iGameSpeedTime5 > 0)
                {
                    ActiveUI("Icon_gamespeedx1", false, false);
                    ActiveUI("Icon_gamespeedx2", true, false);
                    ActiveUI("Icon_gamespeedx3", false, false);

                    // Falling from tier 3 to 2 resets timeScale to the option speed, posts an end
                    // message and restarts an open mail panel.
                    if (m_fPrevGameSpeed > 2.0f)
                    {
                        Time.timeScale = optionControl.GetGameSpeed();
                        CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                        systemMessageControl.BuffTimeEndMessage(30008003);

                        CChildUI childUIMail = GetChildUI(CChildUI.EChildID.mail);
                        if (childUIMail != null)
                        {
                            ((CChildMailUI)childUIMail).Start();
                        }
                    }
                    m_fPrevGameSpeed = 2;
                }
                else
                {
                    ActiveUI("Icon_gamespeedx1", true, false);
                    ActiveUI("Icon_gamespeedx2", false, false);
                    ActiveUI("Icon_gamespeedx3", false, false);

                    // Falling from tier 3 to 1 does the same as the drop to tier 2. Falling from
                    // tier 2 to 1 resets timeScale with a different end message and leaves mail
                    // alone.
                    if (m_fPrevGameSpeed > 2.0f)
                    {
                        Time.timeScale = optionControl.GetGameSpeed();
                        CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                        systemMessageControl.BuffTimeEndMessage(30008003);

                        CChildUI childUIMail = GetChildUI(CChildUI.EChildID.mail);
                        if (childUIMail != null)
                        {
                            ((CChildMailUI)childUIMail).Start();
                        }
                    }
                    else if (m_fPrevGameSpeed > 1.0f)
                    {
                        Time.timeScale = optionControl.GetGameSpeed();
                        CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                        systemMessageControl.BuffTimeEndMessage(30008002);
                    }

                    m_fPrevGameSpeed = 1;
                }
            }
            else
            {
                ActiveUI("Icon_gamespeedx1", true, false);
                ActiveUI("Icon_gamespeedx2", false, false);
                ActiveUI("Icon_gamespeedx3", false, false);
            }

            // The countdown group is toggled only while its parent is active, but its text is
            // still updated whenever time remains.
            if (GetParentActiveUI("gamespeed_time_set"))
                ActiveUI("gamespeed_time_set", iGameSpeedTimeResult > 0, false);
            if (iGameSpeedTimeResult > 0)
            {
                // An hour or more is formatted by GetLimitDate and gets a wider background (60
                // instead of 40).
                if (iGameSpeedTimeResult >= 3600)
                {
                    EditUILabelText("txt_gamespeed_time", GetLimitDate(iGameSpeedTimeResult));
                    SetUIWidgetSize("time_num_back", new Vector2(60f, 22f));
                }
                else
                {
                    // Below an hour the time shows as minutes and zero-padded seconds, so 125 s
                    // becomes "2:05".
                    string strMinString = (iGameSpeedTimeResult / 60).ToString();
                    string strSecString = (iGameSpeedTimeResult % 60).ToString();
                    if (strSecString.Length == 1)
                        strSecString = "0" + strSecString;
                    EditUILabelText("txt_gamespeed_time", strMinString + ":" + strSecString);
                    SetUIWidgetSize("time_num_back", new Vector2(40f, 22f));
                }
            }

            CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            // Which counters are written depends on the map type. Rotation maps show all three
            // ticket counts; the other types fill only their own counter and recharge timer, and
            // only while that label is visible.
            if (mapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
            {
                int iMaxLife = 10 + userInfo.GetItemCount(410003);
                EditUILabelText("txt_dungeon_ticket_num", userInfo.iLife + "/" + iMaxLife);
                EditUILabelText("txt_arena_ticket_num", userInfo.pPVPInfo.iPvpCount + "/" + userInfo.pPVPInfo.iPvpMaxCount);
                EditUILabelText("txt_chaos_ticket_num", userInfo.pChaosInfo.iPvpCount + "/" + userInfo.pChaosInfo.iPvpMaxCount);
            }
            else if (mapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week)
            {
                string strResult = string.Empty;

                // While the result panel is open, its copies of the labels (named with "_result")
                // are updated instead.
                CChildUI childUIResult = GetChildUI(CChildUI.EChildID.result);
                if (childUIResult != null)
                {
                    strResult = "_result";
                }

                if (GetActiveUI("ui_dungeon_point_time" + strResult))
                {
                    int iMaxLife = 10 + userInfo.GetItemCount(410003);
                    // Below max life, shows what is left of a 30-minute recharge counted from
                    // lLifeDateKey. For example, 100 s elapsed leaves 1700 s, which splits into
                    // 28.33 minutes and 20 seconds before FloorPoint. A key that fails to parse
                    // counts as zero elapsed, which is the full 1800 s.
                    if (userInfo.iLife < iMaxLife)
                    {
                        System.DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetRealTime();
                        System.DateTime parsedTime = nowTime;
                        try
                        {
                            parsedTime = System.DateTime.ParseExact(userInfo.lLifeDateKey.ToString(), "yyyyMMddHHmmss", null);
                        }
                        catch { }

                        System.TimeSpan span = nowTime - parsedTime;
                        string strMinString = CDefine.FloorPoint((float)((30 * 60 - span.TotalSeconds) / 60), 0).ToString();
                        string strSecString = CDefine.FloorPoint((float)((30 * 60 - span.TotalSeconds) % 60), 0).ToString();
                        if (strSecString.Length == 1)
                            strSecString = "0" + strSecString;
                        EditUILabelText("ui_dungeon_point_time" + strResult, strMinString + ":" + strSecString);
                    }
                    else
                    {
                        EditUILabelText("ui_dungeon_point_time" + strResult, "(FULL)");
                    }
                    EditUILabelText("ui_dungeon_point_num" + strResult, userInfo.iLife + "/" + iMaxLife);
                }
            }
            else if (mapManager.sMapInfo.eType == stMapInfo.e_Type.pvp)
            {
                string strResult = string.Empty;

                CChildUI childUIResult = GetChildUI(CChildUI.EChildID.result);
                if (childUIResult != null)
                {
                    strResult = "_result";
                }

                if (GetActiveUI("ui_pvp_point_time" + strResult))
                {
                    if (userInfo.pPVPInfo.iPvpCount < userInfo.pPVPInfo.iPvpMaxCount)
                    {
                        // Uses the same 30-minute countdown as dungeon life, but measured against
                        // server time and lPvpCountDateKey.
                        System.DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                        System.DateTime parsedTime = nowTime;
                        try
                        {
                            parsedTime = System.DateTime.ParseExact(userInfo.pPVPInfo.lPvpCountDateKey.ToString(), "yyyyMMddHHmmss", null);
                        }
                        catch { }

                        System.TimeSpan span = nowTime - parsedTime;
                        string strMinString = CDefine.FloorPoint((float)((30 * 60 - span.TotalSeconds) / 60), 0).ToString();
                        string strSecString = CDefine.FloorPoint((float)((30 * 60 - span.TotalSeconds) % 60), 0).ToString();
                        if (strSecString.Length == 1)
                            strSecString = "0" + strSecString;
                        EditUILabelText("ui_pvp_point_time" + strResult, strMinString + ":" + strSecString);
                    }
                    else
                    {
                        EditUILabelText("ui_pvp_point_time" + strResult, "(FULL)");
                    }
                    EditUILabelText("ui_pvp_point_num" + strResult, userInfo.pPVPInfo.iPvpCount + "/" + userInfo.pPVPInfo.iPvpMaxCount);
                }
            }
            else if (mapManager.sMapInfo.eType == stMapInfo.e_Type.chaos)
            {
                string strResult = string.Empty;

                CChildUI childUIResult = GetChildUI(CChildUI.EChildID.result);
                if (childUIResult != null)
                {
                    strResult = "_result";
                }

                if (GetActiveUI("ui_chaos_point_time" + strResult))
                {
                    if (userInfo.pChaosInfo.iPvpCount < userInfo.pChaosInfo.iPvpMaxCount)
                    {
                        // Same countdown as PvP, using the chaos counters and date key.
                        System.DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                        System.DateTime parsedTime = nowTime;
                        try
                        {
                            parsedTime = System.DateTime.ParseExact(userInfo.pChaosInfo.lPvpCountDateKey.ToString(), "yyyyMMddHHmmss", null);
                        }
                        catch { }

                        System.TimeSpan span = nowTime - parsedTime;
                        string strMinString = CDefine.FloorPoint((float)((30 * 60 - span.TotalSeconds) / 60), 0).ToString();
                        string strSecString = CDefine.FloorPoint((float)((30 * 60 - span.TotalSeconds) % 60), 0).ToString();
                        if (strSecString.Length == 1)
                            strSecString = "0" + strSecString;
                        EditUILabelText("ui_chaos_point_time" + strResult, strMinString + ":" + strSecString);
                    }
                    else
                    {
                        EditUILabelText("ui_chaos_point_time" + strResult, "(FULL)");
                    }
                    EditUILabelText("ui_chaos_point_num" + strResult, userInfo.pChaosInfo.iPvpCount + "/" + userInfo.pChaosInfo.iPvpMaxCount);
                }
            }
            else if (mapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
            {
                string strResult = string.Empty;

                CChildUI childUIResult = GetChildUI(CChildUI.EChildID.result);
                if (childUIResult != null)
                {
                    strResult = "_result";
                }

                if (GetActiveUI("ui_coop_point_time" + strResult))
                {
                    // Needs both a guild and its coop data; without either the coop labels are
                    // left unchanged.
                    cGuild guild = userInfo.pGuild;
                    if (guild != null)
                    {
                        cGuild.cGCoop coop = guild.pGCoop;
                        if (coop != null)
                        {
                            if (coop.iPvpCount < coop.iPvpMaxCount)
                            {
                                System.DateTime nowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                                System.DateTime parsedTime = nowTime;
                                try
                                {
                                    parsedTime = System.DateTime.ParseExact(coop.lPvpCountDateKey.ToString(), "yyyyMMddHHmmss", null);
                                }
                                catch { }

                                System.TimeSpan span = nowTime - parsedTime;
                                // Remaining = iChargeTime − elapsed seconds, cut to whole seconds
                                // and turned into ticks at 10,000,000 per second. For example,
                                // 7200 with 65 s elapsed leaves 7135 s, which shows as 1:58:55.
                                span = new System.TimeSpan((long)(coop.iChargeTime - span.TotalSeconds) * (long)(1e+7));

                                string strMiniuteString = span.Hours.ToString();
                                string strMinString = span.Minutes.ToString();
                                if (strMinString.Length == 1)
                                    strMinString = "0" + strMinString;
                                string strSecString = span.Seconds.ToString();
                                if (strSecString.Length == 1)
                                    strSecString = "0" + strSecString;
                                EditUILabelText("ui_coop_point_time" + strResult, strMiniuteString + ":" + strMinString + ":" + strSecString);
                            }
                            else
                            {
                                EditUILabelText("ui_coop_point_time" + strResult, "(FULL)");
                            }
                            // The coop count is refreshed whether or not its recharge is full.
                            EditUILabelText("ui_coop_point_num" + strResult, coop.iPvpCount + "/" + coop.iPvpMaxCount);
                        }
                    }
                }
            }
        }
    }
}
