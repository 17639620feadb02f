/*
 * Shows the pre-battle arena screen: the player's PVP team on one side and an opponent on the
 * other, plus a ticket count, a refresh button and an auto-start checkbox. Start builds or reuses
 * the popup, wires its buttons, copies the global PVP team into m_pTeamInfo and then calls
 * ResetDisplay. ResetDisplay first makes sure an opponent exists, either a real enemy or a
 * generated bot, and only then draws both teams. The bot is built from the player's own PVP team:
 * grades and mastery are split across five slots, and attack, defence and HP are scaled from the
 * player's characters. Starting a match runs a chain of checks in EH_btn_GoPlay before it asks the
 * web manager to retime the server. A pending auto-start is cancelled by a touch, the checkbox,
 * refresh or the start handler.
 */
using System;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;
using SimpleJSON;

public class CChildPvpReadyUI : CChildUI
{
	/// <summary>
	/// Team drawn on the player's side and sent with the start requests. Start fills it from the
	/// global PVP team before ResetDisplay reads it; EH_btn_GoPlay checks its character count and
	/// ResponseGoArena sends it.
	/// </summary>
	cTeamInfo m_pTeamInfo = new cTeamInfo();
	/// <summary>
	/// Scratch holder for the player's stored PVP team while DisplayTeamMatch swaps m_pTeamInfo in
	/// to recompute stats.
	/// </summary>
	cTeamInfo m_pTempTeamInfo = new cTeamInfo();

  	/// <summary>
  	/// Suffix added to every UI name looked up on m_CUI, so the names match the popup registered
  	/// under this index.
  	/// </summary>
  	string m_strIndex = "pvp_ready";

    /// <summary>
    /// Item index whose count is shown as the ticket total and compared against the refresh cost.
    /// </summary>
    int  m_iTicket = 899993;
    /// <summary>
    /// Set on the first run of CheckChallengeAutoPlay, so the auto-start is tried at most once per
    /// instance.
    /// </summary>
    bool m_bCheckChallengeAutoPlay;

    void OnDestroy()
    {
        // Drops a still-pending delayed auto-start so it cannot run after this component is gone.
        CancelInvoke("CheckChallengeAutoPlay");
    }

    void Awake()
    {
        
    }
	
	/// <summary>
	/// The order matters: the popup must exist before any button is wired, and m_pTeamInfo must be
	/// copied before ResetDisplay draws it. The delayed auto-start is scheduled last, after the
	/// display is ready.
	/// </summary>
	public void Start()
	{
        CMapControl mapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        int iMapIndex = 1070001;
        stMapInfo map = mapCtrl.GetMapInfo(iMapIndex);
        // The map's own iIndex, not the lookup key, is what the start button carries;
        // EH_btn_GoPlay looks the map up again from it.
        int iChallengeMap = map.iIndex;

        m_strIndex = "pvp_ready";

		// A popup already registered under this suffix is reused and only given this child ID
		// again; otherwise the prefab is instantiated and registered as a new popup.
		if (m_CUI.GetUI("demong_dungeon_PvP_detail(Clone)" + m_strIndex) == null)
        {
            GameObject prefab = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_dungeon_PvP_detail"));
            m_CUI.AddDynamicUI(prefab.transform, "Anchor", m_strIndex);
            m_CUI.AddPopupUI(prefab.name, CChildUI.EChildID.pvpReady);
        }
        else
        {
            m_CUI.SetPopupChildID("demong_dungeon_PvP_detail(Clone)" + m_strIndex, CChildUI.EChildID.pvpReady);
        }

        // Close goes to m_CUI's RemovePopupUI, while start, refresh and the checkbox go to
        // handlers on this component.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_pvp", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_pvp", m_strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_PvP_start", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_PvP_start", m_strIndex), "EH_btn_GoPlay", UIButtonMessage.Trigger.OnClick);
        // Stores the map index as click data; EH_btn_GoPlay returns early when this data is
        // missing.
        m_CUI.SetUIData(m_CUI.SbString("Btt_PvP_start", m_strIndex), iChallengeMap, UIButtonMessage.Trigger.OnClick);

		m_pTeamInfo.Copy(CSingleton<CGlobalUI>.Instance.pPVPTeamInfo);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("checkbox_auto", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("checkbox_auto", m_strIndex), "EH_btn_CheckAuto", UIButtonMessage.Trigger.OnClick);
        COptionControl optionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The initial checkbox state comes from the saved auto-arena option; EH_btn_CheckAuto
        // writes it back.
        m_CUI.SetUICheckbox(m_CUI.SbString("checkbox_auto", m_strIndex), optionCtrl.bAutoArena, false);

        ResetDisplay();
        ResetDisplayTicket();
        // Auto-start runs one second later and only if bAutoFire is on; a touch within that second
        // cancels it through Update.
        Invoke("CheckChallengeAutoPlay", 1.0f);
	}

    void CheckChallengeAutoPlay()
    {
        if (m_bCheckChallengeAutoPlay)
            return;
        m_bCheckChallengeAutoPlay = true;
        // Needs both the auto-fire mode and a start button that still exists, since that button's
        // click data carries the map index.
        if (CSingleton<CClient>.Instance.pGameMode.bAutoFire &&
            m_CUI.GetUI(m_CUI.SbString("Btt_PvP_start", m_strIndex)) != null)
        {
            // Calls the click handler directly with the button's GameObject, so it passes through
            // the same checks as a manual press.
            EH_btn_GoPlay(m_CUI.GetUI(m_CUI.SbString("Btt_PvP_start", m_strIndex)).gameObject);
        }
    }

    void EH_btn_CheckAuto(object data)
    {
        COptionControl optionCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The checkbox value becomes the saved option straight away, and the account is saved so
        // the choice is kept.
        optionCtrl.bAutoArena = m_CUI.GetUICheckbox(m_CUI.SbString("checkbox_auto", m_strIndex));

        CSingleton<CFileControl>.Instance.SaveAccount();
        // Touching the checkbox counts as user input, so any pending auto-start is dropped.
        CancelInvoke("CheckChallengeAutoPlay");
    }

    public void ResetDisplay()
    {
        // Create3v3 must run first: it sets or clears the enemy and bot sequence numbers that
        // DisplayEnemyMatch looks up.
        Create3v3();

        DisplayTeamMatch();
        DisplayEnemyMatch();
    }

	public void ResetDisplayTicket()
	{
		string strIndex = "pvp_ready";

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Current ticket count; it drives both the label and whether a refresh is affordable.
        int iRemainTicket = pUser.GetItemCount(m_iTicket);

		m_CUI.EditUILabelText(m_CUI.SbString("txt_marble_image005", strIndex), m_CUI.InsertComma(iRemainTicket.ToString()));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("marble_image007", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("marble_image007", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("marble_image007", strIndex), m_iTicket, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("marble_image007", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("marble_image007", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("marble_image007", strIndex), m_iTicket, UIButtonMessage.Trigger.OnRelease);

        int iRefreshCoin = 10;  // pvp refresh coin = 10개

        // A btRefresh of 0 makes this refresh free; EH_btn_RefreshPVP repeats the same rule, and
        // the two must agree.
        if (pUser.pPVPInfo.btRefresh == 0)
            iRefreshCoin = 0;

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_refresh_pvp", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_refresh_pvp", strIndex), "EH_btn_RefreshPVP", UIButtonMessage.Trigger.OnClick);
        // Enabled when the cost fits the count: with 3 tickets and a paid refresh, 10 <= 3 fails
        // and the button is disabled; a free refresh gives 0 <= 3 and stays enabled.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_refresh_pvp", strIndex),  iRefreshCoin <= iRemainTicket);

        // Exactly one of the price group and the free label is shown, picked by the same btRefresh
        // test.
        m_CUI.ActiveUI(m_CUI.SbString("set_refresh_ruby_pvp", strIndex), !(pUser.pPVPInfo.btRefresh == 0));
        m_CUI.ActiveUI(m_CUI.SbString("label_refresh_pvp_free", strIndex), pUser.pPVPInfo.btRefresh == 0);
	}

    void EH_btn_RefreshPVP(object data)
    {
        CancelInvoke("CheckChallengeAutoPlay");
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iRemainTicket = pUser.GetItemCount(m_iTicket);
        int iRefreshCoin = 10;  // pvp refresh coin = 10개

        if (pUser.pPVPInfo.btRefresh == 0)
            iRefreshCoin = 0;

        // The cost is checked again here; if tickets are short, nothing is sent and no popup
        // appears.
        if (iRefreshCoin <= iRemainTicket)
        {
            // pvprefresh
            WWWForm form = new WWWForm();
            form.AddField("cmd", "pvprefresh");
            form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponsePvpRefresh));
            // An empty popup is shown while the request runs; ResponsePvpRefresh closes it first
            // thing.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
        }
    }

    void ResponsePvpRefresh(string data)
    {
        m_CUI.EH_btn_popup_empty();

        // The response is walked as nested arrays, and each inner object overwrites the four
        // values, so only the last object counts. An empty response leaves iResultCode at 0 and
        // takes the failure branch.
        JSONNode J = SimpleJSON.JSON.Parse(data);
        int iResultCode = 0;
        byte btRefresh = 0;
        int iItemIndex = 0;
        int iItemCount = 0;
        for (int i = 0; i < J.Count; i++)
        {
            for (int j = 0; j < J[i].Count; j++)
            {
                iResultCode = int.Parse(J[i][j]["iResultCode"]);
                btRefresh = byte.Parse(J[i][j]["btRefresh"]);
                iItemIndex = int.Parse(J[i][j]["iItemIndex"]);
                iItemCount = int.Parse(J[i][j]["iItemCount"]);
            }
        }
        // Only a result code of 1 is success; any other code shows a message popup and changes
        // nothing.
        if (iResultCode == 1)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.btRefresh = btRefresh;
            // The server's refresh state and new ticket count are applied before
            // ResetDisplayTicket, so the label and button reflect them.
            CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iItemIndex, iItemCount);

            ResetDisplayTicket();

            //새로운 대진표를 받는다.
            CUserControl userCtrl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
            // Both the real enemy and the bot are removed and their sequence numbers zeroed, so
            // the next opponent must come from the fresh PVP info request, and the reuse check in
            // Create3v3BotUser has no bot left to keep.
            userCtrl.RemoveUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);
            userCtrl.RemoveUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

            CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq = 0;
            CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = 0;
            CSingletonMono<PvpRankManager>.newInstance.RequestPvpInfo(30005);

            CSoundControl soundCtrl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            soundCtrl.Play("fx_Get_item");
        }
        else
        {
            CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(langCtrl.GetText(10006028), null, "RemovePopupUI", m_CUI);
        }
    }

	/// <summary>
	/// Draws the player's side from m_pTeamInfo rather than from the stored PVP team, then computes
	/// power with a temporary team swap.
	/// </summary>
	void DisplayTeamMatch()
	{
        CAdvanceControl advanceCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl characterCtrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Five slots, keyed 0 to 4 in dicTeamCharacter but numbered 1 to 5 in the UI names.
        for (byte i = 0; i < 5; i++)
        {
            // Each slot is moved to the anchor for the current formation and slot number, so
            // changing the formation only changes which anchors are read.
            m_CUI.SetLocalPosition(m_CUI.SbString("formation_team_slot", (i + 1), m_strIndex), m_CUI.GetLocalPosition(m_CUI.SbString("team_pos_", (byte)m_pTeamInfo.eTeamFormation, "_", (i + 1), m_strIndex)));

            // A slot is hidden when it has no entry or when the user no longer owns that character
            // index.
            if (m_pTeamInfo.dicTeamCharacter.ContainsKey(i))
            {
                CCharacter Main = pUser.GetCharacter(m_pTeamInfo.dicTeamCharacter[i].iCharacterIndex);
                if (Main != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_slot", (i + 1), m_strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("slot_image", (i + 1), m_strIndex), Main.sSkin.strIcon);
                    stSkin sSkin = characterCtrl.GetSkinInfo(Main.iCharacterIndex, Main.iSkin);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_Lv", (i + 1), m_strIndex), Main.sCharacterInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_star", (i + 1), m_strIndex), m_CUI.InsertComma(Main.btGrade.ToString()));

                    m_CUI.SetColor(m_CUI.SbString("slot_image_mastery", (i + 1), m_strIndex), advanceCtrl.GetMasteryColor(Main.btMastery));
                    // The rank label shows only for a master rank above 0; for example, rank 3
                    // shows as +3 in the mastery colour.
                    m_CUI.ActiveUI(m_CUI.SbString("txt_slot_mastery", (i + 1), m_strIndex), (Main.btMasterRank > 0));
                    m_CUI.SetColor(m_CUI.SbString("txt_slot_mastery", (i + 1), m_strIndex), advanceCtrl.GetMasteryColor(Main.btMastery));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_mastery", (i + 1), m_strIndex), m_CUI.SbString("+", Main.btMasterRank));
                }
                else
                {
                    m_CUI.ActiveUI(m_CUI.SbString("team_slot", (i + 1), m_strIndex), false);
                }
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("team_slot", (i + 1), m_strIndex), false);
            }
        }

        cTeamInfo pMyTeam = pUser.GetTeam(e_TeamType.pvp);

        // Swaps m_pTeamInfo into the user's PVP team so ResetStatsPoint runs with the displayed
        // team in place, then puts the stored team back.
        m_pTempTeamInfo.Copy(pMyTeam);
        pMyTeam.Copy(m_pTeamInfo);
        pUser.ResetStatsPoint(false, false, e_TeamType.pvp, false, false);
        pMyTeam.Copy(m_pTempTeamInfo);

        // Team power is turned into text through InsertAlphabet, and the same text picks the label
        // colour.
        string strPower = m_CUI.InsertAlphabet(m_pTeamInfo.CalcTeamPower(pUser).ToString(), 0, true);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_team_power_num", m_strIndex), strPower);
        m_CUI.SetColor(m_CUI.SbString("txt_team_power_num", m_strIndex), advanceCtrl.GetMasteryColor(strPower));

        // An empty name or the literal text null falls back to player followed by the user
        // sequence number.
        if (string.IsNullOrEmpty(pUser.strName) || pUser.strName == "null")
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_team_name", m_strIndex), "player" + CSingleton<CClient>.Instance.pUser.lUserSeq);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_team_name", m_strIndex), pUser.strName);
        }

        CItemControl itemCtrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEmblem sEmblem = itemCtrl.GetEmblem(pUser.iEmblem);
        m_CUI.EditUISprite(m_CUI.SbString("team_formation_emblem", m_strIndex), sEmblem.strIcon);

        // With bNewArena the class icon comes from the arena rank; otherwise it comes from the
        // team's grade image.
        m_CUI.EditUISprite(m_CUI.SbString("team_formation_class", m_strIndex), pUser.bNewArena ?
            CDefine.GetArenaRank((byte)pUser.GetArenaRank()) :
            m_pTeamInfo.GetTeamGradeImage(pUser));

        m_CUI.ActiveUI(m_CUI.SbString("team_formation_league", m_strIndex), pUser.bNewArena);
        m_CUI.EditUISprite(m_CUI.SbString("team_formation_league", m_strIndex), pUser.GetLeagueMark());

        // Recomputes stats with no team type, the same call Create3v3BotUser ends with.
        pUser.ResetStatsPoint(true, true, e_TeamType.none, false, false);
    }

	/// <summary>
	/// Mirrors DisplayTeamMatch for the opponent, but reads the opponent's stored PVP team.
	/// </summary>
	void DisplayEnemyMatch()
	{
        CAdvanceControl advanceCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl characterCtrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        CUserControl userCtrl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
        // The bot sequence is tried first; the real enemy sequence is used only when no user is
        // found under it.
        CUser pEnemy = userCtrl.GetUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

        if (pEnemy == null)
            pEnemy = userCtrl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);

		// Expects Create3v3, run just before, to have left a registered user under one of the two
		// sequence numbers.
		cTeamInfo pTeamInfo = pEnemy.pUserInfo.GetTeam(e_TeamType.pvp);

        for (byte i = 0; i < 5; i++)
        {
            // Anchors are read from the opponent's own formation, so the two sides can use
            // different layouts.
            m_CUI.SetLocalPosition(m_CUI.SbString("formation_enemy_slot", (i + 1), m_strIndex), m_CUI.GetLocalPosition(m_CUI.SbString("enemy_pos_", (byte)pTeamInfo.eTeamFormation, "_", (i + 1), m_strIndex)));

            if (pTeamInfo.dicTeamCharacter.ContainsKey(i))
            {
                CCharacter Main = pEnemy.pUserInfo.GetCharacter(pTeamInfo.dicTeamCharacter[i].iCharacterIndex);
                if (Main != null)
                {
                    m_CUI.ActiveUI(m_CUI.SbString("enemy_slot", (i + 1), m_strIndex), true);
                    m_CUI.EditUISprite(m_CUI.SbString("slot_enemy_image", (i + 1), m_strIndex), Main.sSkin.strIcon);

                    stSkin sSkin = characterCtrl.GetSkinInfo(Main.iCharacterIndex, Main.iSkin);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_enemy_Lv", (i + 1), m_strIndex), Main.sCharacterInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_enemy_star", (i + 1), m_strIndex), m_CUI.InsertComma(Main.btGrade.ToString()));

                    m_CUI.SetColor(m_CUI.SbString("slot_enemy_mastery", (i + 1), m_strIndex), advanceCtrl.GetMasteryColor(Main.btMastery));
                    m_CUI.ActiveUI(m_CUI.SbString("txt_slot_enemy_mastery", (i + 1), m_strIndex), (Main.btMasterRank > 0));
                    m_CUI.SetColor(m_CUI.SbString("txt_slot_enemy_mastery", (i + 1), m_strIndex), advanceCtrl.GetMasteryColor(Main.btMastery));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_enemy_mastery", (i + 1), m_strIndex), m_CUI.SbString("+", Main.btMasterRank));
                }
                else
                {
                    m_CUI.ActiveUI(m_CUI.SbString("enemy_slot", (i + 1), m_strIndex), false);
                }
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("enemy_slot", (i + 1), m_strIndex), false);
            }
		}

        // Power is computed against the opponent's own user info.
        string strPower = m_CUI.InsertAlphabet(pTeamInfo.CalcTeamPower(pEnemy.pUserInfo).ToString(), 0, true);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_enemy_power_num", m_strIndex), strPower);
        m_CUI.SetColor(m_CUI.SbString("txt_enemy_power_num", m_strIndex), advanceCtrl.GetMasteryColor(strPower));

        if (string.IsNullOrEmpty(pEnemy.pUserInfo.strName) || pEnemy.pUserInfo.strName == "null")
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_enemy_name", m_strIndex), "player" + pEnemy.lUserSeq);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_enemy_name", m_strIndex), pEnemy.pUserInfo.strName);
        }
        
        CItemControl itemCtrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEmblem sEmblem = itemCtrl.GetEmblem(pEnemy.pUserInfo.iEmblem);
        m_CUI.EditUISprite(m_CUI.SbString("enemy_formation_emblem", m_strIndex), sEmblem.strIcon);

        // The choice between arena rank and grade image follows the local player's bNewArena flag,
        // not the opponent's.
        m_CUI.EditUISprite(m_CUI.SbString("enemy_formation_class", m_strIndex),
            CSingleton<CClient>.Instance.pUser.pUserInfo.bNewArena ? 
            CDefine.GetArenaRank((byte)pEnemy.pUserInfo.eArenaRank) :
            pTeamInfo.GetTeamGradeImage(pEnemy.pUserInfo));
	}

	public override bool Escape()
	{
        return false;
	}

    /// <summary>
    /// Any touch cancels the pending auto-start, so a player who interacts in the first second
    /// keeps control.
    /// </summary>
    void Update()
    {
        if (CSingleton<CInput>.Instance.Touch)
        {
            CancelInvoke("CheckChallengeAutoPlay");
        }
    }
	/// <summary>
	/// Runs its checks in order, and each one can return early: click data, double press, weekly
	/// season time, daily tries, empty team, life and PVP count. Only when all of them pass does it
	/// ask the web manager to retime the server.
	/// </summary>
	void EH_btn_GoPlay(System.Object data)
    {
        CancelInvoke("CheckChallengeAutoPlay");
        // Without click data there is no map index to read later.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) 
            return;
        
        // 연속 클릭 방지
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
            return;
        
        // The press time is stored only after the check passes; for example, a press at 10.00 s
        // blocks another until after 10.10 s.
        m_CUI.SetUserPressedTime(((GameObject)data).name);
        
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // The remaining time is dtResetDate plus seven days, minus server time. Play goes on only
        // when whole days or hours remain: with 30 minutes left both are 0 and the message is
        // shown, and a past date gives negative parts and is also refused.
        DateTime serverTime = pUser.pPVPInfo.dtResetDate;
        serverTime = serverTime.AddDays(7.0f);
        TimeSpan timeGap = serverTime - CSingletonMono<CWebManager>.newInstance.GetServerTime();

        if (timeGap.Days > 0 || timeGap.Hours > 0)
        {
        }
        else
        {
            CSystemMessageControl msg = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            msg.Add(E_SYS_MESSAGE.centerItem, 2.0f, langCtrl.GetText(32100403));
            return;
        }

        int iMapIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CMapControl mapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        // The map is looked up again from the button data; an iIndex of 0 means no map was found,
        // and the press is ignored.
        stMapInfo map = mapCtrl.GetMapInfo(iMapIndex);

        if (map.iIndex == 0)
            return;

        CDailyControl dailyCtrl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // Event bonus tries are added to the map's base try count. Hard maps compare against that
        // map's own daily count; other types compare against the count for the whole type, and a
        // total of 0 means no limit. For example, base 5 plus bonus 1 with 6 tries used is
        // refused.
        int iSpecialMapCount = Mathf.FloorToInt(dailyCtrl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte)map.eType));
        if ((map.eType == stMapInfo.e_Type.hard && iSpecialMapCount + map.btTryCount <= mapCtrl.GetDayTryCount(map.iIndex)) ||
            (map.eType != stMapInfo.e_Type.hard && iSpecialMapCount + map.btTryCount != 0 && iSpecialMapCount + map.btTryCount <= mapCtrl.GetDayTypeTryCount(map.eType)))
        {
            // 메시지
            CSystemMessageControl msg = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            msg.Add(E_SYS_MESSAGE.centerItem, 2.0f, langCtrl.GetText(20000812));
            return;
        }

        // A PVP map needs at least one character in the displayed team.
        if (map.IsPVP() && m_pTeamInfo.CharacterCount() == 0)
        {
            // 메시지
            CSystemMessageControl msg = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            msg.Add(E_SYS_MESSAGE.centerItem, 2.0f, langCtrl.GetText(20000504));
            return;
        }

        // Too little life opens the ticket charging UI; a PVP map with no PVP count left opens the
        // PVP ticket UI instead.
        if (map.btWinEnergy > pUser.iLife)	// 라이프 체크
        {
            m_CUI.EH_btn_GoChargeTicketUI();
            return;
        }
        else if (map.eType == stMapInfo.e_Type.pvp && CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iPvpCount <= 0)
        {
            m_CUI.EH_btn_GoPVPTicketUI();
            return;
        }

        // All checks have passed; nothing in this method starts the battle itself.
        CSingletonMono<CWebManager>.newInstance.ReTimeServerForArena();
	}

    /// <summary>
    /// Sends the displayed team's characters and then the start request, passing PvpRankManager's
    /// handler for the reply.
    /// </summary>
    public void ResponseGoArena()
    {
        CSingleton<CClient>.Instance.pUser.pUserInfo.RequestPvpChar(m_pTeamInfo);
        CSingletonMono<PvpRankManager>.newInstance.RequestPvpStart(m_pTeamInfo, false, CSingletonMono<PvpRankManager>.newInstance.ResponsePvpStart);
    }

    static CUser m_pBotUser = null;

    /// <summary>
    /// Decides whether the current opponent can stay. A new bot is made when the stored keys
    /// differ, when fewer than five bots have been counted, when the real enemy is missing or has
    /// no PVP team, or when GetMatchEnemy returns true; otherwise the real enemy stays.
    /// </summary>
    void Create3v3()
    {
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The player is side 0; a generated bot is given side 1.
        pUser.btPVPTeam = 0;
        
        if (pUser.pPVPInfo.iEnemyPvpKey != 0 && pUser.pPVPInfo.iPvpKey != pUser.pPVPInfo.iEnemyPvpKey)
        {
            // enemy seq를 pvp에 보내지 못하고 새로고침 당한경우
            // pvpKey가 다르다면 끊어주고 새로운 유저와 계산해줄수 있다.
            Create3v3BotUser();
        }
        else if (pUser.pPVPInfo.btBotCount < 5)
        {
            Create3v3BotUser();
        }
        else
        {
            CUserControl userCtrl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
            CUser pEnemy = userCtrl.GetUser(pUser.pPVPInfo.lEnemySeq);

            if (pEnemy == null || pEnemy.pUserInfo == null || pEnemy.pUserInfo.lstCharacter == null ||
                pEnemy.pUserInfo.lstCharacter.Count == 0 || pEnemy.pUserInfo.GetTeam(e_TeamType.pvp).CharacterCount() == 0)
            {
                Create3v3BotUser();
            }
            else
            {
                if (CSingletonMono<PvpRankManager>.newInstance.GetMatchEnemy(pUser.pPVPInfo.lEnemySeq))
                {
                    Create3v3BotUser();
                }
            }
        }
    }
    
    /// <summary>
    /// Clears the real enemy, then either keeps an existing bot or builds a new one with five
    /// characters derived from the player's PVP team, and saves the file.
    /// </summary>
    void Create3v3BotUser()
    {
        CUserControl userCtrl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
        userCtrl.RemoveUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);
        // The real enemy is cleared even when the bot below is kept.
        CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq = 0;

        // If a bot with characters already exists under the stored seq, it is kept as is. Only the
        // real enemy is cleared, so reopening the screen does not reroll the bot.
        CUser pBotUser = userCtrl.GetUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
        if (pBotUser != null && pBotUser.pUserInfo.lstCharacter.Count > 0)
            return;

        userCtrl.RemoveUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
        CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = 0;
        
        pBotUser = new CUser();
        pBotUser.lUserSeq = long.MaxValue - 1; // 9223372036854775806
        // Copying iPvpKey into iEnemyPvpKey makes the two keys equal, so the first branch of
        // Create3v3 does not fire on the next open.
        CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iEnemyPvpKey = CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iPvpKey;
        CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq = pBotUser.lUserSeq;
        pBotUser.eFriendType = CUser.e_FriendType.play;
        // The bot is registered under its sequence number before its user info is filled in; later
        // code reaches it through that sequence number.
        userCtrl.AddUser(pBotUser);

        pBotUser.pUserInfo = new CUserInfo();
        pBotUser.pUserInfo.strName = CSingleton<Table.CTableForbiddenNames>.Instance.GetPVPName();
        pBotUser.pUserInfo.sHunterRank = CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
        pBotUser.pUserInfo.btPVPTeam = 1;
        CUnitControl unitCtrl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        // The bot mix gives the formation and how many of the five picks are tanks.
        cBotMix pBotMix = unitCtrl.GetBoxMix(stMapInfo.e_Type.pvp);

        byte btTank = 0;
        byte btDealer = 0;

        List<int> lstPage = new List<int>();
        for (byte i = 0; i < 5; i++)
        {
            byte btCurrentTank = 0;

            // The first btTank picks draw from tanks and the rest from dealers; for example, a mix
            // with two tanks gives tank, tank, dealer, dealer, dealer.
            if (btTank < pBotMix.btTank)
            {
                btCurrentTank = 0;
            }
            else
            {
                btCurrentTank = 1;
            }

            int iCurrentBotIndex = GetCurrentBotIndex(btCurrentTank);
            // Redraws until the index is not already picked, so the five bot characters are
            // distinct.
            while (lstPage.Exists(value => value == iCurrentBotIndex))
            {
                iCurrentBotIndex = GetCurrentBotIndex(btCurrentTank);
            }

            lstPage.Add(iCurrentBotIndex);

            if (btCurrentTank == 0)
                btTank++;
            else
                btDealer++;
        }

        //Sort
        lstPage.Sort(SortByOrder);

        cPVPInfo pPvpInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo;
        byte btBotLevel = pPvpInfo.btBotLevel;
        // The bot level is capped at 4 before the bot stats are looked up.
        if(btBotLevel >= 4)
        {
            btBotLevel = 4; // MAX
        }
        
        CSkillControl skillCtrl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvp);
        // Stats are computed for the PVP team so that the pPlayerInfo values read below belong to
        // it; the reset with no team type at the end undoes this.
        CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(false, false, e_TeamType.pvp, false, false);
        byte btSumGrade = 0;
        int iSumMastery = 0;
        // Sums grade and mastery index over the player's PVP characters and skips missing ones;
        // these sums are later split across the five bot characters.
        foreach (byte btPos in pTeamInfo.dicTeamCharacter.Keys)
        {
            int iCharacterIndex = pTeamInfo.dicTeamCharacter[btPos].iCharacterIndex;
            CCharacter pMyCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);
            if (pMyCharacter == null)
                continue;

            btSumGrade += pMyCharacter.btGrade;
            stMastery sMastery = skillCtrl.GetMasteryInfo(pMyCharacter.btMastery, pMyCharacter.btMasterRank);
            iSumMastery += sMastery.iIndex;
        }

        // Grade and mastery lookups use the sums, and the stat multipliers use the capped bot
        // level.
        cBotGrade pBotGrade = unitCtrl.GetBotGrade(btSumGrade, stMapInfo.e_Type.pvp);
        cBotMastery pBotMastery = unitCtrl.GetBotMastery(iSumMastery, stMapInfo.e_Type.pvp);
        cBotStats pBotStats = unitCtrl.GetBotStats(btBotLevel, stMapInfo.e_Type.pvp);

        // Marks which of the five grade positions are already taken; Create3v3BotCharacter fills
        // one position per character.
        bool[] bGradeSlot = new bool[5];
        
        byte btFirstPos = 0;
        // Takes the first key that the dictionary enumerates. The stat-source cursor starts and
        // wraps here. With an empty team this stays 0, and no bot characters are built.
        foreach (byte btPos in pTeamInfo.dicTeamCharacter.Keys)
        {
            btFirstPos = btPos;
            break;
        }

        // Cursor over the player's team positions; the bot's i-th character copies stats from the
        // player's character found here.
        byte btCurTeamPos = btFirstPos;
        cTeamInfo pBotTeamInfo = pBotUser.pUserInfo.GetTeam(e_TeamType.pvp);
        pBotTeamInfo.Reset();
        pBotTeamInfo.eTeamFormation = pBotMix.eTeamFormation;

        // One random offset is shared by all five bot characters: 90 of the 100 draws give a value
        // from -0.07 to 0, and the other 10 give a value from 0 to 0.07.
        int iSample = UnityEngine.Random.Range(0, 100);
        float fNumber = 0.0f;
        if (iSample < 90)
        {
            fNumber = UnityEngine.Random.Range(-0.07f, 0);
        }
        else
        {
            fNumber = UnityEngine.Random.Range(0f, 0.07f);
        }

        // Scale factor by player character count: 1 gives 50, 3 gives 250 and 5 gives 450. Divided
        // by 500 below, that is 0.1, 0.5 and 0.9 of the player's stat.
        int iSumNumber = (pTeamInfo.dicTeamCharacter.Count * 100) - 50;
        // With an empty player team, no bot characters are made.
        for (byte i = 0; i < 5 && pTeamInfo.dicTeamCharacter.Count > 0; i++)
        {
            CCharacter sMe = null;
            int iCharacterIndex = pTeamInfo.GetCharacterIndex(btCurTeamPos);
            // While the index read at the cursor is 99, the cursor advances; at 5 it wraps to
            // btFirstPos, not to 0.
            while (iCharacterIndex == 99)
            {
                iCharacterIndex = pTeamInfo.GetCharacterIndex(btCurTeamPos);
                btCurTeamPos++;
                if (btCurTeamPos == 5)
                    btCurTeamPos = btFirstPos;
            }
            btCurTeamPos++;
            if (btCurTeamPos == 5)
                btCurTeamPos = btFirstPos;
            sMe = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);
            // Bot slot i gets the i-th sorted pick.
            pBotTeamInfo.AddTeamCharacter(new cTeamCharacter(i, lstPage[i], 0));

            // Division happens before multiplication on BigInteger, so the remainder is dropped
            // first: attack 10,999 with three characters gives 21 * 250 = 5,250.
            BigInteger biUserAttack = sMe.pPlayerInfo.biAttack / new BigInteger(500) * iSumNumber;
            BigInteger biUserDefence = sMe.pPlayerInfo.biDeffence / new BigInteger(500) * iSumNumber;
            BigInteger biUserMaxHP = sMe.pPlayerInfo.biMaxHP / new BigInteger(500) * iSumNumber;
            Create3v3BotCharacter(ref bGradeSlot, btSumGrade, iSumMastery, pBotStats, biUserAttack, biUserDefence, biUserMaxHP, pBotUser, sMe, lstPage[i], fNumber);
        }
        // The rank is taken from the bot's characters once all of them have been added.
        pBotUser.pUserInfo.eArenaRank = CalcBotArenaRank(pBotUser);

        // Clears the PVP-team stats set at the start of this method.
        CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
        m_pBotUser = pBotUser;

        // Saves the file after the bot and both keys are set.
        CSingleton<CFileControl>.Instance.SaveFile(false);
    }
    
    /// <summary>
    /// Adds the grades of up to the first five characters and maps the sum to a rank. For example,
    /// grades 4, 4, 3, 3, 3 sum to 17, which is at least 16 but below 21 and gives A; a sum below 6
    /// gives D.
    /// </summary>
    e_ArenaRank CalcBotArenaRank(CUser pUser)
    {
        int iSum = 0;
        for (int i = 0; i < 5; i++)
        {
            if (i < pUser.pUserInfo.lstCharacter.Count)
                iSum += pUser.pUserInfo.lstCharacter[i].btGrade;
        }

        if (iSum >= 26)
            return e_ArenaRank.SS;
        else if (iSum >= 21)
            return e_ArenaRank.S;
        else if (iSum >= 16)
            return e_ArenaRank.A;
        else if (iSum >= 11)
            return e_ArenaRank.B;
        else if (iSum >= 6)
            return e_ArenaRank.C;

        return e_ArenaRank.D;
    }
    
    /// <summary>
    /// Comparison for lstPage: returns 1,000,000 times (eTankDeal of a minus eTankDeal of b), so
    /// picks are ordered by ascending eTankDeal value, and equal types compare as 0.
    /// </summary>
    public static int SortByOrder(int a, int b)
    {
        int A = 0;
        int B = 0;

        CCharacterControl pCtrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo charA = pCtrl.GetCharacterInfo(a);
        stCharacterInfo charB = pCtrl.GetCharacterInfo(b);

        A = 1000000 * (5 - (int)charA.eTankDeal);
        B = 1000000 * (5 - (int)charB.eTankDeal);
        return B - A;
    }
    
    /// <summary>
    /// Picks a character index from the tank set when btTank is 0 and from the dealer set
    /// otherwise. A saved random value is mapped through CRandomTable, then taken modulo the set
    /// size to choose an enumeration position: with 7 entries and 23, the third key is returned. If
    /// no position matches, 0 is returned.
    /// </summary>
    int GetCurrentBotIndex(byte btTank)
    {
        CCharacterControl pCtrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        cShopSaveInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        int iValue = pInfo.GetRandom(100);
        int iRandom = CSingleton<CRandomTable>.Instance.GetRandomNumber(iValue);
        
        Dictionary<int, stCharacterInfo> dicInfo = null;

        if (btTank == 0)
        {
            dicInfo = pCtrl.dicTankCharacter;
        }
        else
        {
            dicInfo = pCtrl.dicDealerCharacter;
        }

        int iPage = iRandom % dicInfo.Count;

        int iRet = 0;
       
        int iCount = 0;
        foreach (int key in dicInfo.Keys)
        {
            if (iPage == iCount)
            {
                iRet = key;
                break;
            }
            iCount++;
        }

        return iRet;
    }
    /// <summary>
    /// Builds one bot character: a share of the grade and mastery sums, attack, defence and HP
    /// scaled from the player's character, bot rates multiplied by that character's option stats,
    /// and skills up to a grade-based count.
    /// </summary>
    void Create3v3BotCharacter(ref bool[] bGradeSlot
        , byte btSumGrade
        , int iSumMastery
        , cBotStats pBotStats
        , BigInteger biUserAttack
        , BigInteger biUserDefence
        , BigInteger biUserMaxHP
        , CUser pUser
        , CCharacter pMainCharacter
        , int iCharacterIndex
        , float fRandValue)
    {
        CSkillControl skillCtrl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CCharacterControl pCharCtrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = pCharCtrl.GetCharacterInfo(iCharacterIndex);

        //캐릭터 정보
        CCharacter pCharacter = new CCharacter();
        pCharacter.iCharacterIndex = iCharacterIndex;

        byte btPos = (byte)UnityEngine.Random.Range(0, 5);

        // Draws a free position from 0 to 4; bGradeSlot is shared across all five calls, so each
        // call takes a different position.
        for (; bGradeSlot[btPos] == true; btPos = (byte)UnityEngine.Random.Range(0, 5))
        {
        }

        bGradeSlot[btPos] = true;
        byte btNum = 5;
        // Grade is the even share of the sum, with the remainder going to the lowest positions: a
        // sum of 17 gives 3 each plus one for positions 0 and 1, so 4, 4, 3, 3, 3. A share of 0 is
        // raised to 1 and gets no remainder.
        byte btGrade = (byte)(btSumGrade / btNum);

        if (btGrade == 0)
        {
            btGrade = 1;
        }
        else if (btSumGrade % btNum > btPos)
        {
            btGrade++;
        }

        // Mastery is split the same way and is also raised to at least 1.
        int iMastery = iSumMastery / btNum;
        if (iMastery == 0)
        {
            iMastery = 1;
        }
        else if (iSumMastery % btNum > btPos)
        {
            iMastery++;
        }

        pCharacter.btGrade = btGrade;

        // The mastery index is turned back into a mastery and a master rank.
        stMastery sMastery = skillCtrl.GetMasteryInfo(iMastery);
        pCharacter.btMastery = sMastery.btMastery;
        pCharacter.btMasterRank = sMastery.btMasterRank;
        pCharacter.pPlayerInfo.bBot = true;

        // The multiplier is the bot stat plus the random offset, taken as a percentage and rounded
        // by ToHalfAdjust: 0.8 with -0.03 gives 77, so the bot gets 77/100 of the scaled user
        // attack.
        pCharacter.pPlayerInfo.biBotAttack = biUserAttack * (int) CDefine.ToHalfAdjust( (pBotStats.fAttack + fRandValue) * 100, 0 ) / 100;
        pCharacter.pPlayerInfo.biBotDefence = biUserDefence * (int) CDefine.ToHalfAdjust( (pBotStats.fDefence + fRandValue) * 100, 0 ) / 100;
        pCharacter.pPlayerInfo.biBotMaxHP = biUserMaxHP * (int) CDefine.ToHalfAdjust( (pBotStats.fHP + fRandValue) * 100, 0 ) / 100;
          
        // These four rates are the bot stat multiplied by the source character's matching option
        // stat, rounded to whole numbers.
        pCharacter.pPlayerInfo.iBotCriticalPercent = (int) CDefine.ToHalfAdjust(pBotStats.fCriticalPercent * 
                                                     pMainCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease),0);

        pCharacter.pPlayerInfo.iBotCriticalAttack = (int) CDefine.ToHalfAdjust(pBotStats.fCriticalAttack * 
                                                    pMainCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease),0);

        pCharacter.pPlayerInfo.iBotAttackSpeed = (int) CDefine.ToHalfAdjust( pBotStats.fAttackSpeed * 
                                                pMainCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease),0);

        pCharacter.pPlayerInfo.iBotMoveSpeed = (int) CDefine.ToHalfAdjust( pBotStats.fMoveSpeed * 
                                        pMainCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease),0);

        pCharacter.pPlayerInfo.iBotDefencePenetrate = 0;
        pCharacter.pPlayerInfo.iBotDefenceMastery = 0;

        // Entries starting with 'a' become active skills, numbered by the text after the 'a'; the
        // entry at position 20 becomes passive and is parsed whole. The slot is the position plus
        // one.
        for (byte i = 0; i < sCharacterInfo.lstSkill.Count; i++)
        {
            if (sCharacterInfo.lstSkill[i][0] == 'a' || i == 20)
            {
                CCharacter.cSkillInfo sSkillInfo = new CCharacter.cSkillInfo();
                if (sCharacterInfo.lstSkill[i][0] == 'a')
                {
                    sSkillInfo.eActive = CCharacter.cSkillInfo.e_Active.active;
                    sSkillInfo.iIndex = int.Parse(sCharacterInfo.lstSkill[i].Substring(1, sCharacterInfo.lstSkill[i].Length - 1));
                }
                else
                {
                    sSkillInfo.eActive = CCharacter.cSkillInfo.e_Active.passive;
                    sSkillInfo.iIndex = int.Parse(sCharacterInfo.lstSkill[i]);
                } 

                sSkillInfo.btSlot = (byte)(i + 1);
                int iMainPower = pMainCharacter.GetSkillPowerAtSlot(sSkillInfo.btSlot);
                // Skill power copies the source character's power at that slot, with 1 as the
                // floor when it has none.
                sSkillInfo.SetSkillPower((iMainPower > 0)? iMainPower : 1);
                pCharacter.SetSkill(sSkillInfo);

                // Caps the skill count by grade: grade 1 gives 2, 2 gives 3, 3 to 5 give 4, 6
                // gives 5 and 7 gives 6. Other grades take every matching entry.
                if (pCharacter.btGrade == 1 && pCharacter.lstSkillInfo.Count == 2)
                {
                    break;
                }
                else if (pCharacter.btGrade == 2 && pCharacter.lstSkillInfo.Count == 3)
                {
                    break;
                }
                else if ((pCharacter.btGrade == 3 || pCharacter.btGrade == 4 || pCharacter.btGrade == 5) && pCharacter.lstSkillInfo.Count == 4)
                {
                    break;
                }
                else if (pCharacter.btGrade == 6 && pCharacter.lstSkillInfo.Count == 5)
                {
                    break;
                }
                else if (pCharacter.btGrade == 7 && pCharacter.lstSkillInfo.Count == 6)
                {
                    break;
                }
            }
        }

        // The finished character goes to the bot's own user info, which CalcBotArenaRank reads
        // afterwards.
        pUser.pUserInfo.AddCharacter(pCharacter);
    }
}
