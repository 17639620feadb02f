/*
 * Builds the guild war ready popup and fills it with the player's team and the current enemy's
 * team. Start creates or reuses the popup panel and wires its close and start buttons. It then
 * enables the start button only while the war is running, time is left and the player has attempts
 * left. It stores the enemy from GuildManager in m_pEnemyFriend before drawing both sides, because
 * DisplayEnemyMatch, EH_btn_GoPlay and ResponseGoGuildWar all read that field. A start click
 * repeats the eligibility checks and then asks CWebManager to resync server time for the guild
 * war.
 */
using System;
using UnityEngine;

public class CChildGuildWarReadyUI : CChildUI
{
    /// <summary>
    /// Enemy player set in Start; while null the enemy panel stays unfilled, the already-won check
    /// in EH_btn_GoPlay is skipped and ResponseGoGuildWar sends nothing.
    /// </summary>
    private cFriend m_pEnemyFriend;

    private void OnDestroy()
    {
    }

    private void Awake()
    {
    }

    private void Start()
    {
        CMapControl control = (CMapControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        int mapid = 1070000;
        // The looked-up iIndex, not the raw id, is what gets stored on the start button, and
        // EH_btn_GoPlay looks it up again and stops when it is 0.
        stMapInfo mapInfo = control.GetMapInfo(mapid);
        int mapIndex = mapInfo.iIndex;
        // Every widget name below ends in this suffix, so it must match the suffix given to
        // AddDynamicUI or the lookups miss this panel's widgets.
        string suffix = "_ready";
        // Reopening reuses the existing clone and only re-registers its child ID, so a second
        // panel is never instantiated on top of the first.
        if (m_CUI.GetUI("popup_guild_war_ready_panel(Clone)" + suffix) == null)
        {
            GameObject go = (GameObject) UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_guild_war_ready_panel"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", suffix);
            m_CUI.AddPopupUI(go.name, CChildUI.EChildID.guildWarReady);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_guild_war_ready_panel(Clone)" + suffix, CChildUI.EChildID.guildWarReady);
        }
        // Each button gets its target object first and then the method name to call on it: close
        // goes to m_CUI.RemovePopupUI, start goes to this.EH_btn_GoPlay.
        m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_close_pvp", suffix }), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_close_pvp", suffix }), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_PvP_start", suffix }), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_PvP_start", suffix }), "EH_btn_GoPlay", UIButtonMessage.Trigger.OnClick);
        // The map index rides on the button as click data; the handler reads it back and ignores
        // the click when it is null.
        m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_PvP_start", suffix }), mapIndex, UIButtonMessage.Trigger.OnClick);
        // Disabled up front so every early return below leaves the start button off.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString(new object[] { "Btt_PvP_start", suffix }), false, false);
        CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild guild = user.pGuild;
        if (guild == null)
        {
            return;
        }
        cGuild.cGWar gwar = guild.pGWar;
        if (gwar == null)
        {
            return;
        }
        cGuild.cTeamGWar teamGWar = gwar.GetTeamGWar(guild.lGuildSeq, CSingleton<CClient>.Instance.pUser.lUserSeq);
        if (teamGWar == null)
        {
            return;
        }
        // Two attempts minus one per ranking entry recorded for this user, e.g. one entry leaves 1
        // and three entries give -1, clamped to 0 below.
        int restCount = 2;
        for (int i = 0; i < teamGWar.lstRankGWar.Count; i++)
        {
            cGuild.cRankGWar rGWar = teamGWar.lstRankGWar[i];
            if ((rGWar != null) && (rGWar.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq))
            {
                restCount--;
            }
        }
        if (restCount < 0)
        {
            restCount = 0;
        }
        DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        // Positive while the war's day deadline is still ahead of the server clock.
        TimeSpan tsStart = gwar.dtTimeDayWar - serverTime;
        // Enabled only when all three hold: process is war, an attempt remains and the deadline
        // has not passed.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString(new object[] { "Btt_PvP_start", suffix }), (gwar.eProcess == cGuild.cGWar.e_Process.war) && ((restCount > 0) && (tsStart.TotalSeconds > 0.0)), false);
        CLanguageControl lang = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_pvp_rest_count", suffix }), m_CUI.SbString(new object[] { lang.GetText(20000059), " : ", restCount }));
        // Must be assigned before DisplayEnemyMatch, which reads only this field.
        this.m_pEnemyFriend = CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend();
        this.DisplayTeamMatch();
        this.DisplayEnemyMatch();
    }

    public override bool Escape()
    {
        return false;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Fills the five enemy slots from the stored enemy's war data, where dicCharacter keys 0 to 4
    /// map to widgets numbered 1 to 5.
    /// </summary>
    private void DisplayEnemyMatch()
    {
        cFriend Enemy = this.m_pEnemyFriend;
        if (Enemy == null)
        {
            return;
        }
        string suffix = "_ready";
        CAdvanceControl advanceCon = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl characterCon = (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        for (byte i = 0; i < 5; i = (byte) (i + 1))
        {
            // Moves each slot onto a placeholder chosen by formation and slot, e.g. formation 2
            // and i = 0 read "enemy_pos_2_1_ready", so the layout follows the enemy's formation.
            m_CUI.SetLocalPosition(m_CUI.SbString(new object[] { "formation_enemy_slot", i + 1, suffix }), m_CUI.GetLocalPosition(m_CUI.SbString(new object[] { "enemy_pos_", (byte) Enemy.pWar.eTeamFormation, "_", i + 1, suffix }), false), null);
            cPVPChar ePlayer = null;
            if (Enemy.pWar.dicCharacter.ContainsKey(i))
            {
                ePlayer = Enemy.pWar.dicCharacter[i];
            }
            // 0x63 marks an empty slot; these defaults stay when dicCharacter has no entry for
            // this position.
            int noCharIndex = 0x63;
            int noSkinIndex = 0;
            byte noGrade = 1;
            byte noMastery = 1;
            byte masteryRank = 0;
            if (ePlayer != null)
            {
                noCharIndex = Enemy.pWar.dicCharacter[i].iCharacterIndex;
                noSkinIndex = Enemy.pWar.dicCharacter[i].iSkinIndex;
                noGrade = Enemy.pWar.dicCharacter[i].btGrade;
                noMastery = Enemy.pWar.dicCharacter[i].btMastery;
                masteryRank = Enemy.pWar.dicCharacter[i].btMasterRank;
            }
            if (noCharIndex != 0x63)
            {
                stCharacterInfo charInfo = characterCon.GetCharacterInfo(noCharIndex);
                // A nonzero skin index shows the skin's icon, otherwise the base character's icon.
                if (noSkinIndex != 0)
                {
                    stSkin skin = characterCon.GetSkinInfo(noCharIndex, noSkinIndex);
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "slot_enemy_image", i + 1, suffix }), skin.strIcon, null);
                }
                else
                {
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "slot_enemy_image", i + 1, suffix }), charInfo.strIcon, null);
                }
                m_CUI.ActiveUI(m_CUI.SbString(new object[] { "enemy_slot", i + 1, suffix }), true, false);
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_slot_enemy_Lv", i + 1, suffix }), charInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_slot_enemy_star", i + 1, suffix }), m_CUI.InsertComma(noGrade.ToString()));
                m_CUI.SetColor(m_CUI.SbString(new object[] { "slot_enemy_mastery", i + 1, suffix }), advanceCon.GetMasteryColor(noMastery), false);
                // The "+rank" text is always written but only shown when the rank is above 0.
                m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_slot_enemy_mastery", i + 1, suffix }), masteryRank > 0, false);
                m_CUI.SetColor(m_CUI.SbString(new object[] { "txt_slot_enemy_mastery", i + 1, suffix }), advanceCon.GetMasteryColor(noMastery), false);
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_slot_enemy_mastery", i + 1, suffix }), m_CUI.SbString(new object[] { "+", masteryRank }));
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString(new object[] { "enemy_slot", i + 1, suffix }), false, false);
            }
        }
        // Team power is formatted with InsertAlphabet, and that same string picks the label color
        // through the string overload of GetMasteryColor.
        string sTeamPower = m_CUI.InsertAlphabet(Enemy.pWar.biTeamPower.ToString(), 0, true);
        m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_enemy_power_num", suffix }), sTeamPower);
        m_CUI.SetColor(m_CUI.SbString(new object[] { "txt_enemy_power_num", suffix }), advanceCon.GetMasteryColor(sTeamPower), false);
        // An empty nickname or the literal text "null" falls back to "player" plus the user
        // sequence number.
        if (string.IsNullOrEmpty(Enemy.strNick) || (Enemy.strNick == "null"))
        {
            m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_enemy_name", suffix }), "player" + Enemy.lUserSeq);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_enemy_name", suffix }), Enemy.strNick);
        }
        CItemControl itemCon = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEmblem emblem = itemCon.GetEmblem(Enemy.iEmblem);
        m_CUI.EditUISprite(m_CUI.SbString(new object[] { "enemy_formation_emblem", suffix }), emblem.strIcon, null);
        m_CUI.EditUISprite(m_CUI.SbString(new object[] { "enemy_formation_class", suffix }), CDefine.GetArenaRank((byte) Enemy.pWar.eArenaRank), null);
    }

    /// <summary>
    /// Mirrors DisplayEnemyMatch for the player's own entry in the guild. Name, emblem and arena
    /// rank come from the local user info rather than the friend record. It returns without drawing
    /// when there is no guild, guild war or own entry.
    /// </summary>
    private void DisplayTeamMatch()
    {
        CUserInfo user = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild guild = user.pGuild;
        if (guild == null)
        {
            return;
        }
        cGuild.cGWar gwar = guild.pGWar;
        if (gwar == null)
        {
            return;
        }
        cFriend Myself = guild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
        if (Myself == null)
        {
            return;
        }
        string suffix = "_ready";
        CAdvanceControl advanceCon = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl characterCon = (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        for (byte i = 0; i < 5; i = (byte) (i + 1))
        {
            m_CUI.SetLocalPosition(m_CUI.SbString(new object[] { "formation_team_slot", i + 1, suffix }), m_CUI.GetLocalPosition(m_CUI.SbString(new object[] { "team_pos_", (byte) Myself.pWar.eTeamFormation, "_", i + 1, suffix }), false), null);
            cPVPChar ePlayer = null;
            if (Myself.pWar.dicCharacter.ContainsKey(i))
            {
                ePlayer = Myself.pWar.dicCharacter[i];
            }
            int noCharIndex = 0x63;
            int noSkinIndex = 0;
            byte noGrade = 1;
            byte noMastery = 1;
            byte masteryRank = 0;
            if (ePlayer != null)
            {
                noCharIndex = Myself.pWar.dicCharacter[i].iCharacterIndex;
                noSkinIndex = Myself.pWar.dicCharacter[i].iSkinIndex;
                noGrade = Myself.pWar.dicCharacter[i].btGrade;
                noMastery = Myself.pWar.dicCharacter[i].btMastery;
                masteryRank = Myself.pWar.dicCharacter[i].btMasterRank;
            }
            CCharacter myChr = null;
            // For the local user's own characters, the skin shown is the one currently set on the
            // owned character, not the one stored in the war data.
            if ((Myself.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq) && (noCharIndex != 0x63))
            {
                myChr = user.GetCharacter(noCharIndex, 0);
                if (myChr != null)
                {
                    noSkinIndex = myChr.iSkin;
                }
            }
            if (noCharIndex != 0x63)
            {
                stCharacterInfo charInfo = characterCon.GetCharacterInfo(noCharIndex);
                if (noSkinIndex != 0)
                {
                    stSkin skin = characterCon.GetSkinInfo(noCharIndex, noSkinIndex);
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "slot_image", i + 1, suffix }), skin.strIcon, null);
                }
                else
                {
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "slot_image", i + 1, suffix }), charInfo.strIcon, null);
                }
                m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_slot", i + 1, suffix }), true, false);
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_slot_Lv", i + 1, suffix }), charInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_slot_star", i + 1, suffix }), m_CUI.InsertComma(noGrade.ToString()));
                m_CUI.SetColor(m_CUI.SbString(new object[] { "slot_image_mastery", i + 1, suffix }), advanceCon.GetMasteryColor(noMastery), false);
                m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_slot_mastery", i + 1, suffix }), masteryRank > 0, false);
                m_CUI.SetColor(m_CUI.SbString(new object[] { "txt_slot_mastery", i + 1, suffix }), advanceCon.GetMasteryColor(noMastery), false);
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_slot_mastery", i + 1, suffix }), m_CUI.SbString(new object[] { "+", masteryRank }));
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_slot", i + 1, suffix }), false, false);
            }
        }
        string sTeamPower = m_CUI.InsertAlphabet(Myself.pWar.biTeamPower.ToString(), 0, true);
        m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_team_power_num", suffix }), sTeamPower);
        m_CUI.SetColor(m_CUI.SbString(new object[] { "txt_team_power_num", suffix }), advanceCon.GetMasteryColor(sTeamPower), false);
        if (string.IsNullOrEmpty(user.strName) || (user.strName == "null"))
        {
            m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_team_name", suffix }), "player" + CSingleton<CClient>.Instance.pUser.lUserSeq);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_team_name", suffix }), user.strName);
        }
        CItemControl itemCon = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEmblem emblem = itemCon.GetEmblem(user.iEmblem);
        m_CUI.EditUISprite(m_CUI.SbString(new object[] { "team_formation_emblem", suffix }), emblem.strIcon, null);
        // With bNewArena set, the rank comes from the user's current arena rank; otherwise it
        // comes from the war record.
        m_CUI.EditUISprite(m_CUI.SbString(new object[] { "team_formation_class", suffix }), user.bNewArena ? CDefine.GetArenaRank((byte) user.GetArenaRank()) : CDefine.GetArenaRank((byte) Myself.pWar.eArenaRank), null);
    }

    /// <summary>
    /// data is the clicked button's GameObject; its name keys both the stored map index and the
    /// last press time.
    /// </summary>
    private void EH_btn_GoPlay(object data)
    {
        if (m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick) != null)
        {
            // Debounce of 0.1 s on unscaled time, e.g. last press at 5.00 ignores a click at 5.08
            // and accepts one at 5.11.
            if (Time.unscaledTime <= (m_CUI.GetUserPressedTime(((GameObject) data).name) + 0.1f))
            {
                return;
            }
            // Stamped before the checks, so a click rejected below still restarts the debounce
            // window.
            m_CUI.SetUserPressedTime(((GameObject) data).name);
            int mapIndex = (int) m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick);
            CMapControl control = (CMapControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            stMapInfo mapInfo = control.GetMapInfo(mapIndex);
            if (mapInfo.iIndex == 0)
            {
                return;
            }
            CDailyControl dailyControl = (CDailyControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
            // Extra tries from a special event for this map type, floored to a whole number.
            int plusTryCount = Mathf.FloorToInt(dailyControl.GetSpecialEventValue(e_EventSpecial.mappluscount, (byte) mapInfo.eType));
            CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            // Hard maps compare against that map's own daily count, other types against the daily
            // count for the type. For other types a total of 0 skips the limit. E.g. btTryCount 3
            // plus 1 extra gives 4, so a day count of 4 blocks.
            if (((mapInfo.eType == stMapInfo.e_Type.hard) && ((plusTryCount + mapInfo.btTryCount) <= control.GetDayTryCount(mapInfo.iIndex))) || (((mapInfo.eType != stMapInfo.e_Type.hard) && (((plusTryCount + mapInfo.btTryCount) != 0) && ((plusTryCount + mapInfo.btTryCount) <= control.GetDayTypeTryCount(mapInfo.eType))))))
            {
                CSystemMessageControl sysMsg = (CSystemMessageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl lang = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                sysMsg.Add(E_SYS_MESSAGE.centerItem, 2f, lang.GetText(20000812), 0f);
                return;
            }
            cGuild guild = userInfo.pGuild;
            if (guild == null)
            {
                return;
            }
            cGuild.cGWar gwar = guild.pGWar;
            if (gwar == null)
            {
                return;
            }
            cGuild.cTeamGWar teamGWar = gwar.GetTeamGWar(guild.lGuildSeq, CSingleton<CClient>.Instance.pUser.lUserSeq);
            if (teamGWar == null)
            {
                return;
            }
            bool isCountWin = false;
            // Same attempt count as Start, plus a check whether any recorded match against the
            // current enemy was a win.
            int restCount = 2;
            for (int i = 0; i < teamGWar.lstRankGWar.Count; i++)
            {
                cGuild.cRankGWar rGWar = teamGWar.lstRankGWar[i];
                if ((rGWar != null) && (rGWar.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq))
                {
                    restCount--;
                    if (((this.m_pEnemyFriend != null) && (rGWar.lEnemySeq == this.m_pEnemyFriend.lUserSeq)) && rGWar.bPvpWin)
                    {
                        isCountWin = true;
                    }
                }
            }
            if (restCount < 0)
            {
                restCount = 0;
            }
            if (restCount <= 0)
            {
                CSystemMessageControl sysMsg = (CSystemMessageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl lang = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                sysMsg.Add(E_SYS_MESSAGE.centerItem, 2f, lang.GetText(32100377), 0f);
                return;
            }
            // Having already beaten this enemy blocks another attempt, even with attempts left.
            if (isCountWin)
            {
                CSystemMessageControl sysMsg = (CSystemMessageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl lang = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                sysMsg.Add(E_SYS_MESSAGE.centerItem, 2f, lang.GetText(32100378), 0f);
                return;
            }
            // A guild war map needs at least one character placed in the guild war team.
            if ((mapInfo.eType == stMapInfo.e_Type.guild_war) && (userInfo.GetTeamCharacterCount(e_TeamType.guild_war) == 0))
            {
                CSystemMessageControl sysMsg = (CSystemMessageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl lang = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                sysMsg.Add(E_SYS_MESSAGE.centerItem, 2f, lang.GetText(20000504), 0f);
                return;
            }
            // Passing every check only triggers the server time resync; no start request is sent
            // from this handler.
            CSingletonMono<CWebManager>.newInstance.ReTimeServerForGuildWar();
        }
    }

    /// <summary>
    /// Sends the guild war start request with GuildManager's own ResponseGuildWarStart as callback,
    /// and only when an enemy was found in Start.
    /// </summary>
    public void ResponseGoGuildWar()
    {
        if (this.m_pEnemyFriend != null)
        {
            CSingletonMono<GuildManager>.newInstance.RequestGuildWarStart(false, new Action<string>(CSingletonMono<GuildManager>.newInstance.ResponseGuildWarStart));
        }
    }
}
