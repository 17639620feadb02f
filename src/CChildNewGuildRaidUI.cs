/*
 * Builds or reuses the new guild raid popup, links its close and navigation buttons to m_CUI, and
 * tidies the guild_newraid team before drawing the chosen boss. The boss comes from
 * CGlobalUI.iSelectMap and its remaining HP from m_biNewRaidMonsterRestHP, both set by the boss
 * list, which calls Start again to refresh an open panel. The play button is linked to this
 * component and carries the map index as its data. EH_btn_GoPlay checks the map and the team again
 * before saving the selection and requesting the scene load.
 */
using UnityEngine;

/// <summary>
/// New guild raid panel: the boss chosen in the boss list with the HP it has left, the ways to the
/// boss list, the raid team, the ranking and the rewards, and the start of the fight.
/// </summary>
public class CChildNewGuildRaidUI : CChildUI
{
    public void Start()
    {
        string strEnd = "_guildnewraid";

        // When the popup already exists it is registered again under the guildNewRaid id, so a
        // repeated Start redraws the same instance.
        if (m_CUI.GetUI(m_CUI.SbString("popup_guild_newraid_panel(Clone)", strEnd)) == null)
        {
            GameObject pUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_newraid_panel"));
            m_CUI.AddDynamicUI(pUI.transform, "Anchor", strEnd);
            m_CUI.AddPopupUI(pUI.name, EChildID.guildNewRaid);
        }
        else
            m_CUI.SetPopupChildID("popup_guild_newraid_panel(Clone)" + strEnd, EChildID.guildNewRaid);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strEnd), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        // The two arrays pair by index: each button name gets the handler at the same position, so
        // both must change together.
        string[] strButton = { "Btt_boss_guild_newraid", "Btt_team_guild_newraid", "Btt_rank_guild_newraid", "Btt_reward_guild_newraid" };
        string[] strFunc = { "EH_btn_GoGuildNewRaidBoss", "EH_btn_Select_Team", "EH_btn_GoGuildRaidRank", "EH_btn_GoGuildNewRaidReward" };
        for (int i = 0; i < strButton.Length; i++)
        {
            m_CUI.EditButtonLinkScript(m_CUI.SbString(strButton[i], strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString(strButton[i], strEnd), strFunc[i], UIButtonMessage.Trigger.OnClick);
        }

        // As the team panel does: heroes the player no longer owns leave the raid team; an empty team gets the four defaults.
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cTeamInfo pTeam = pUser.GetTeam(e_TeamType.guild_newraid);
        // Slots 0 to 4 are checked by key, and a slot is removed when its hero index no longer
        // resolves to an owned character.
        for (byte i = 0; i < 5; i++)
        {
            if (pTeam.dicTeamCharacter.ContainsKey(i) && pUser.GetCharacter(pTeam.dicTeamCharacter[i].iCharacterIndex) == null)
                pTeam.RemoveTeamSlot(i);
        }
        // The defaults go in only when the cleanup left no hero at all, so a partly emptied team
        // is kept as it is.
        if (pTeam.CharacterCount() == 0)
        {
            pTeam.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
            pTeam.AddTeamCharacter(new cTeamCharacter(1, 3, 0));
            pTeam.AddTeamCharacter(new cTeamCharacter(2, 1, 0));
            pTeam.AddTeamCharacter(new cTeamCharacter(3, 5, 0));
        }

        // The boss chosen in the boss list (CGlobalUI.iSelectMap); play stays off until one is chosen.
        CGlobalUI pGlobal = CSingleton<CGlobalUI>.Instance;
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo sMapInfo = pMapControl.GetMapInfo(pGlobal.iSelectMap);
        // A selected map of another type, e.g. none chosen yet, hides the boss labels and disables
        // play, but the button is still linked and gets that index.
        bool bBoss = sMapInfo.eType == stMapInfo.e_Type.guild_newraid;
        m_CUI.ActiveUI(m_CUI.SbString("label_boss_name", strEnd), bBoss);
        m_CUI.ActiveUI(m_CUI.SbString("label_newraid_boss_hp_num", strEnd), bBoss);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_play_guild_newraid", strEnd), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_play_guild_newraid", strEnd), "EH_btn_GoPlay", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_play_guild_newraid", strEnd), sMapInfo.iIndex, UIButtonMessage.Trigger.OnClick);
        // Play also needs a guild; EH_btn_GoPlay checks both conditions again when it is clicked.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_play_guild_newraid", strEnd), bBoss && pUser.pGuild != null);
        if (bBoss == false)
            return;

        CNewRaidControl pNewRaidControl = (CNewRaidControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NEWRAID_CONTROL);
        stNewRaidInfo pRaidInfo = pNewRaidControl.getNewRaidInfo(sMapInfo.iIndex);
        m_CUI.EditUILabelText(m_CUI.SbString("label_boss_name", strEnd), sMapInfo.iCodeName);
        // Remaining and full HP go through the same InsertAlphabet formatting and show as "rest /
        // full".
        m_CUI.EditUILabelText(m_CUI.SbString("label_newraid_boss_hp_num", strEnd), m_CUI.SbString(m_CUI.InsertAlphabet(pGlobal.m_biNewRaidMonsterRestHP.ToString(), 2, false),
            " / ", m_CUI.InsertAlphabet(pRaidInfo.biFullHP.ToString(), 2, false)));
    }

    public override bool Escape()
    {
        return false;
    }

    /// <summary>Into the chosen boss's map (as the co-op panel's play), with the new raid team.</summary>
    void EH_btn_GoPlay(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        // The data stored by Start is an int map index, so it is unboxed here.
        int iMapIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo tMapInfo = pMapControl.GetMapInfo(iMapIndex);
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // These are checked again here, apart from the button's enabled state, so a stale index or
        // a lost guild starts nothing.
        if (tMapInfo.eType != stMapInfo.e_Type.guild_newraid || pUser.pGuild == null)
            return;

        // An empty raid team shows a centre system message for two seconds and stops before any
        // state changes.
        if (pUser.GetTeamCharacterCount(e_TeamType.guild_newraid) == 0)
        {
            CSystemMessageControl pSystemMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessage.Add(E_SYS_MESSAGE.centerItem, 2f, pLang.GetText(20000504), 0f);
            return;
        }

        // All state is set before the scene request: the start time, the last map, the same index
        // in both CGlobalUI and the game mode, which the result panel reads, and a cleared hunt
        // record.
        CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
        pUser.SetLastSelectMap(tMapInfo);
        CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = iMapIndex;
        CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        m_CUI.requestNetworkStateLoadScene();

        // The account is saved after the scene request, so the selection made above is stored with
        // it.
        CSingleton<CFileControl>.Instance.SaveAccount();
    }
}
