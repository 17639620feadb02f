/*
 * Drives the in-play screen in three ways. Each frame it turns input into attack, level-up, team,
 * fury and monster-click handler calls. Once, it builds the base UI for the current map type. It
 * also answers the Google Play menu buttons and screenshot results. SetUIBaseSet instantiates one
 * prefab, chosen by map type, under "Anchor". It then binds named buttons to handler methods,
 * fills in enemy details for PVP-style maps and shows or hides buttons based on the player's
 * progress in CUserInfo. ResetHellGateCount, ResetBaseEmblem and SetGuildMark refresh single parts
 * of that UI from the same user data, and SetUIBaseSet calls two of them directly. Each button
 * binding is two calls, first the target script and then the handler method named by string, so a
 * renamed handler needs its string changed too.
 */
using System;
using UnityEngine;
using System.Linq;

public partial class CGamePlayUI : CUI
{
    /// <summary>
    /// Runs the per-frame input checks, but only when the event state is playing and a unit manager
    /// with a user unit exists. Each action fires from the on-screen button or, for some, a
    /// physical joystick button. Input.GetKey stays true on every frame a key is held, so a held
    /// joystick button calls its handler again each frame.
    /// </summary>
    void UpdateAttackButton()
    {
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        // Returns when the next state is already set to boss appear, so no attack, level-up or
        // click handler fires while that change is pending.
        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (pUnitManager == null)
            return;

        if (pUnitManager.GetUserUnit() == null)
            return;

        // Attack is checked for every joypad type. All the checks below run only for the five
        // joypad types listed in the next condition.
        if (GetUIButtonPressed("Joystick_attack0") || Input.GetKey("joystick button 0"))
        {
            EH_btn_OnPress_Attack0();
        }

        // Level-up sets 0, 1 and 2 also map to joystick buttons 2, 3 and 1, in that order. Sets 3,
        // 4 and 5 respond only to their on-screen buttons.
        if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter || CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press || CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.movingShot || CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.warmingUp || CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal)
        {
            if (GetUIButtonPressed("btt_lvup_set0") || Input.GetKey("joystick button 2"))
            {
                Component button_lvup_set0 = GetUI("btt_lvup_set0");
                if (button_lvup_set0 != null)
                    EH_btn_OnPressLevelUp(button_lvup_set0.gameObject);

            }
            if (GetUIButtonPressed("btt_lvup_set1") || Input.GetKey("joystick button 3"))
            {
                Component button_lvup_set1 = GetUI("btt_lvup_set1");
                if (button_lvup_set1 != null)
                    EH_btn_OnPressLevelUp(button_lvup_set1.gameObject);

            }
            if (GetUIButtonPressed("btt_lvup_set2") || Input.GetKey("joystick button 1"))
            {
                Component button_lvup_set2 = GetUI("btt_lvup_set2");
                if (button_lvup_set2 != null)
                    EH_btn_OnPressLevelUp(button_lvup_set2.gameObject);

            }
            if (GetUIButtonPressed("btt_lvup_set3"))
            {
                Component button_lvup_set3 = GetUI("btt_lvup_set3");
                if (button_lvup_set3 != null)
                    EH_btn_OnPressLevelUp(button_lvup_set3.gameObject);

            }
            if (GetUIButtonPressed("btt_lvup_set4"))
            {
                Component button_lvup_set4 = GetUI("btt_lvup_set4");
                if (button_lvup_set4 != null)
                    EH_btn_OnPressLevelUp(button_lvup_set4.gameObject);

            }
            // one_press lets the azit skill button act only when set 5 did not reach its handler
            // this frame. That covers both set 5 not being pressed and its UI lookup returning
            // null. So the two buttons never both fire in one frame.
            bool one_press = false;
            if (GetUIButtonPressed("btt_lvup_set5"))
            {
                Component button_lvup_set5 = GetUI("btt_lvup_set5");
                if (button_lvup_set5 != null)
                {
                    EH_btn_OnPressLevelUp(button_lvup_set5.gameObject);
                    one_press = true;
                }
            }
            if (!one_press && GetUIButtonPressed("btt_lvup_set5_azit"))
            {
                Component button_lvup_set5_azit = GetUI("btt_lvup_set5_azit");
                if (button_lvup_set5_azit != null)
                    EH_btn_Azit_skill(button_lvup_set5_azit.gameObject);

            }
            if (GetUIButtonPressed("Btt_levelup_all_set"))
            {
                Component button_lvup_set5 = GetUI("Btt_levelup_all_set");
                if (button_lvup_set5 != null)
                    EH_btn_OnPressTeam(button_lvup_set5.gameObject);

            }
            if (GetUIButtonPressed("Btt_fury_all_set"))
            {
                Component button_lvup_set5 = GetUI("Btt_fury_all_set");
                if (button_lvup_set5 != null)
                    EH_btn_OnPressFury(button_lvup_set5.gameObject);

            }

            // Handles the clickable monster buttons named "Btt_click_monster" plus each entry of
            // m_lstTouchUI. When the user owns package item 806 with a count above zero,
            // bUseCoupon is true and every listed monster button counts as pressed on every frame.
            if (m_lstTouchUI.Count > 0)
            {
                CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
                COptionControl optionControl2 = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                // bUseCoupon checks ContainsKey before indexing, so a user without entry 806 just
                // gets false, with no exception.
                bool bUseCoupon = pUserInfo.dicBuyPackageDayItem.ContainsKey(806) && pUserInfo.dicBuyPackageDayItem[806] > 0;
                for (int i = 0; i < m_lstTouchUI.Count; ++i)
                {
                    if (GetUIButtonPressed("Btt_click_monster" + m_lstTouchUI[i]) || bUseCoupon)
                    {
                        // The button's OnPress data is read as a float time. A real press always
                        // goes through. A press that comes only from the coupon is skipped while
                        // cool_time + 1 >= Time.unscaledTime. For example, with a stored 10.0 the
                        // click is skipped at 10.5 and fires at 11.2. A button with no OnPress
                        // data has no such check.
                        if (GetUIData2("Btt_click_monster" + m_lstTouchUI[i], UIButtonMessage.Trigger.OnPress) != null)
                        {
                            float cool_time = (float)GetUIData2("Btt_click_monster" + m_lstTouchUI[i], UIButtonMessage.Trigger.OnPress);
                            if (!GetUIButtonPressed("Btt_click_monster" + m_lstTouchUI[i]) && bUseCoupon)
                            {
                                if (cool_time + 1 >= Time.unscaledTime)
                                {
                                    continue;
                                }
                            }
                        }
                        Component button_lvup_set5 = GetUI("Btt_click_monster" + m_lstTouchUI[i]);
                        if (button_lvup_set5 != null)
                            EH_btn_ClickMonster(button_lvup_set5.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the guild sprite. A player in a guild gets "guild_mark_" joined with the guild's
    /// strMarkFront; a player without a guild gets the generic "guild_icon". SetUIBaseSet repeats
    /// the same choice inline.
    /// </summary>
    public void SetGuildMark()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (pUserInfo.pGuild != null)
            EditUISprite("Background_guild_set", SbString("guild_mark_", pUserInfo.pGuild.strMarkFront));
        else
            EditUISprite("Background_guild_set", SbString("guild_icon"));
    }

    /// <summary>
    /// Builds the play screen once for the current map. The type checks run in order: rotation,
    /// time and guild_raid each get their own prefab. Any other non-PVP type gets the dungeon
    /// prefab. Only the remaining PVP types reach the enemy-info branch, which uses the chaos
    /// prefab for chaos and the pvp prefab for the rest.
    /// </summary>
    public void SetUIBaseSet()
    {
        CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        if (mapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
        {
            string strPrefabFile = "Prefabs/UI/play_base_set";
            GameObject pResource = (GameObject)Instantiate(ResourceSwitcher.Load(strPrefabFile));
            pResource.SetActive(true);
            AddDynamicUI(pResource.transform, "Anchor");
            // Only the rotation map hides the cheat button; the other prefabs leave it as loaded.
            ActiveUI("Btt_main_cheat", false);
        }
        else if (mapManager.sMapInfo.eType == stMapInfo.e_Type.time)
        {
            string strPrefabFile = "Prefabs/UI/play_hellgate_base_set";
            GameObject pResource = (GameObject)Instantiate(ResourceSwitcher.Load(strPrefabFile));
            pResource.SetActive(true);
            AddDynamicUI(pResource.transform, "Anchor");
        }
        else if (mapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            string strPrefabFile = "Prefabs/UI/play_guild_raid_base_set";
            GameObject pResource = (GameObject)Instantiate(ResourceSwitcher.Load(strPrefabFile));
            pResource.SetActive(true);
            AddDynamicUI(pResource.transform, "Anchor");
        }
        else if (!mapManager.sMapInfo.IsPVP())
        {
            string strPrefabFile = "Prefabs/UI/play_dungeon_base_set";
            GameObject pResource = (GameObject)Instantiate(ResourceSwitcher.Load(strPrefabFile));
            pResource.SetActive(true);
            AddDynamicUI(pResource.transform, "Anchor");

            // The dungeon prefab holds two sub-panels. day_of_week shows the dungeon panel and
            // guild_coop shows the coop panel. Any other non-PVP type hides both.
            ActiveUI("ui_dungeon_set", mapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week);
            ActiveUI("ui_coop_set", mapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop);

            // Both ticket upgrade buttons are bound on every dungeon-type map, even when their
            // panel was just hidden.
            EditButtonLinkScript(SbString("Btt_dungeon_point_upgrade"), this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction(SbString("Btt_dungeon_point_upgrade"), "EH_btn_GoChargeTicketUI", UIButtonMessage.Trigger.OnClick);

            EditButtonLinkScript(SbString("Btt_coop_point_upgrade"), this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction(SbString("Btt_coop_point_upgrade"), "EH_btn_GoGuildCoopTicketUI", UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            if (mapManager.sMapInfo.eType == stMapInfo.e_Type.chaos)
            {
                string strPrefabFile = "Prefabs/UI/play_chaos_base_set";
                GameObject pResource = (GameObject)Instantiate(ResourceSwitcher.Load(strPrefabFile));
                pResource.SetActive(true);
                AddDynamicUI(pResource.transform, "Anchor");
            }
            else
            {
                string strPrefabFile = "Prefabs/UI/play_pvp_base_set";
                GameObject pResource = (GameObject)Instantiate(ResourceSwitcher.Load(strPrefabFile));
                pResource.SetActive(true);
                AddDynamicUI(pResource.transform, "Anchor");
            }

            CUserControl userControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
            // The team type defaults to pvp. Only chaos and guild_war maps switch it, and it
            // decides which enemy record and team are read below.
            e_TeamType eTeam = e_TeamType.pvp;
            if (mapManager.sMapInfo.eType == stMapInfo.e_Type.chaos) eTeam = e_TeamType.chaos;
            else if (mapManager.sMapInfo.eType == stMapInfo.e_Type.guild_war) eTeam = e_TeamType.guild_war;

            // The enemy is looked up first by the game mode's 3v3 user sequence. For pvp and
            // chaos, when that finds no user, it falls back to the enemy sequence stored in the
            // player's own PVP or chaos info. Guild war has no fallback.
            CUser pEnemy = null;
            if (eTeam == e_TeamType.pvp)
            {
                pEnemy = userControl.GetUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
                if (pEnemy == null)
                    pEnemy = userControl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);
            }
            else if (eTeam == e_TeamType.chaos)
            {
                pEnemy = userControl.GetUser(CSingleton<CClient>.Instance.pGameMode.lChaos3v3UserSeq);
                if (pEnemy == null)
                    pEnemy = userControl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq);
            }
            else
            {
                pEnemy = userControl.GetUser(CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq);
            }
            // The enemy point label is always filled from the player's chaos info, whatever the
            // team type.
            EditUILabelText(SbString("txt_enemy_chaos_point_pvp"), InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iEnemyPoint.ToString()));

            cTeamInfo pEnemyTeam_OO = pEnemy.pUserInfo.GetTeam(eTeam);
            // Team power comes from the enemy's team for this team type and is formatted with
            // InsertAlphabet. For guild war it is replaced by the war record's biTeamPower
            // whenever GuildManager returns an enemy friend entry.
            string strEnemyTeamPower = InsertAlphabet(pEnemyTeam_OO.CalcTeamPower(pEnemy.pUserInfo).ToString(), 0, true);

            if (eTeam == e_TeamType.guild_war && CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend() != null)
            {
                cFriend pEnemyData = CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend();
                if (pEnemyData != null)
                {
                    strEnemyTeamPower = InsertAlphabet(pEnemyData.pWar.biTeamPower.ToString(), 0, true);
                }
            }

            EditUILabelText(SbString("txt_enemy_power_num_pvp"), strEnemyTeamPower);
            CAdvanceControl pAdvance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
            // The power label's color is derived from the formatted power string, so it is set
            // after the final string is known.
            SetColor(SbString("txt_enemy_power_num_pvp"), pAdvance.GetMasteryColor(strEnemyTeamPower));
            // An empty name, or the literal text "null", is shown as "player" followed by the user
            // sequence. For example, sequence 123 shows as "player123".
            if (string.IsNullOrEmpty(pEnemy.pUserInfo.strName) || pEnemy.pUserInfo.strName == "null")
                EditUILabelText(SbString("txt_enemy_name_pvp"), "player" + pEnemy.lUserSeq);
            else
                EditUILabelText(SbString("txt_enemy_name_pvp"), pEnemy.pUserInfo.strName);

            CItemControl pItem = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            cEmblem pUserEmblem = pItem.GetEmblem(pEnemy.pUserInfo.iEmblem);
            EditUISprite(SbString("image_name02_emblem_pvp"), pUserEmblem.strIcon);
            // Whether the local player (not the enemy) has bNewArena decides the class sprite.
            // With it set, the sprite comes from the enemy's arena rank cast to a byte; otherwise
            // it is the enemy team's grade image.
            EditUISprite(SbString("image_name02_class_pvp"), CSingleton<CClient>.Instance.pUser.pUserInfo.bNewArena ? CDefine.GetArenaRank((byte)pEnemy.pUserInfo.eArenaRank) : pEnemyTeam_OO.GetTeamGradeImage(pEnemy.pUserInfo));
        }
        // From here on the setup is shared by every map type and acts on whatever prefab was added
        // above.
        ActiveUI("finish_attack_set", false);

        EditButtonLinkScript("Btt_exit", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_exit", "EH_btn_Pause", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_stop", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_stop", "EH_btn_Stop", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_search", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_search", "EH_btn_Search", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_screenshot", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_screenshot", "EH_btn_ScreenShot", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_chat", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_chat", "EH_btn_Chat", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("gamespeed_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("gamespeed_set", "EH_btn_CheckGameSpeed", UIButtonMessage.Trigger.OnClick);

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        // SetCenterStageSet is started as a coroutine, so its work can continue over later frames
        // after this method returns.
        StartCoroutine(pUIManager.SetCenterStageSet(0.0f, 1));

        // Registers this screen with the global UI as its main UI.
        CSingleton<CGlobalUI>.Instance.SetMainUI(this);

        //팝업 메뉴
        EditButtonLinkScript("Btt_show_googleplay_menu", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_show_googleplay_menu", "EH_btn_ShowAchievementsUI", UIButtonMessage.Trigger.OnClick);

        // The Google Play background is always shown and the Game Center one always hidden.
        ActiveUI("bg_googleplay", true);
        ActiveUI("bg_gamecenter", false);

        EditButtonLinkScript("Btt_shop_gold", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_shop_gold", "EH_btn_GoShop", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_package_shop_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_package_shop_set", "EH_btn_GoShopPackage", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_free_shop_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_free_shop_set", "requestAdpopcorn", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_quest", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_quest", "EH_btn_GoMissionMark", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_mail_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_mail_set", "EH_btn_GoMail", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_option", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_option", "EH_btn_GoOption", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_tears", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_tears", "EH_btn_GoReturn", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_gold", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_gold", "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_ruby", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_ruby", "EH_btn_GoBuyCash", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_select_character", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_select_character", "EH_btn_GoCharacter", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_dungeon", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_dungeon", "EH_btn_GoDungeonUI", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_Chat_close", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_Chat_close", "EH_btn_ChatWindow", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Tab_Chat_Guild", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Tab_Chat_Guild", "EH_btn_ChatTab", UIButtonMessage.Trigger.OnClick);
        // Both chat tabs share EH_btn_ChatTab. Each one carries its own e_chatTab value as OnClick
        // data, which is how a single handler can tell the tabs apart.
        SetUIData("Tab_Chat_Guild", CGlobalUI.e_chatTab.guild, UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Tab_Chat_notice", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Tab_Chat_notice", "EH_btn_ChatTab", UIButtonMessage.Trigger.OnClick);
        SetUIData("Tab_Chat_notice", CGlobalUI.e_chatTab.notice, UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_select_hellgate", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_select_hellgate", "EH_btn_GoTimeDungeon", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_city", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_city", "EH_btn_GoAzit", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_team_name_back", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_team_name_back", "EH_btn_GoTeamInfo", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_formation_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_formation_set", "EH_btn_GoFormation", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_trophy_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_trophy_set", "EH_btn_GoStageRankUI", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_sleepmode", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_sleepmode", "EH_btn_GoSleepUI", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_arena", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_arena", "EH_btn_GoPvp", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_chaos", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_chaos", "EH_btn_GoChaos", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_euip_upgrade_set", this, UIButtonMessage.Trigger.OnClick);
        // The equipment and skill upgrade buttons open the same character screen as
        // Btt_select_character.
        EditButtonLinkFunction("Btt_euip_upgrade_set", "EH_btn_GoCharacter", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_skill_upgrade_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_skill_upgrade_set", "EH_btn_GoCharacter", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_equip_gacha_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_equip_gacha_set", "EH_btn_GoEquipBox", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_equip_gacha02_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_equip_gacha02_set", "EH_btn_GoEquipBox", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_event_item_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_event_item_set", "EH_btn_GoEvent", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_friend_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_friend_set", "EH_btn_GoFriend", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_collection", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_collection", "EH_btn_GoCollection", UIButtonMessage.Trigger.OnClick);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        EditButtonLinkScript("Btt_guild_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_guild_set", "EH_btn_GoGuild", UIButtonMessage.Trigger.OnClick);
        // Same guild sprite choice as SetGuildMark.
        if (pUserInfo.pGuild != null)
            EditUISprite("Background_guild_set", SbString("guild_mark_", pUserInfo.pGuild.strMarkFront));
        else
            EditUISprite("Background_guild_set", SbString("guild_icon"));

        EditButtonLinkScript("Btt_manga_item_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_manga_item_set", "EH_btn_GoComic", UIButtonMessage.Trigger.OnClick);
        // The manga button is bound but then hidden, so it acts only if something later shows it.
        ActiveUI("Btt_manga_item_set", false);

        EditButtonLinkScript("Btt_training_set", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_training_set", "EH_btn_GoTraining", UIButtonMessage.Trigger.OnClick);

        // Feature buttons unlock by progress. iReturnCount > 0 shows city and level-up set 5;
        // training also needs more than 5 characters; > 1 adds dungeon and > 2 adds arena.
        // Hellgate needs a total max stage of 500 and chaos needs 1000. For example, iReturnCount
        // 2 with stage 600 shows city, set 5, dungeon and hellgate but not arena or chaos.
        ActiveUI("Btt_city", pUserInfo.iReturnCount > 0);
        ActiveUI("Btt_training_set", pUserInfo.iReturnCount > 0 && pUserInfo.GetCharacterCount() > 5);

        // Below hunter rank 3 the guild button is only grayed out. It stays bound to
        // EH_btn_GoGuild.
        if (pUserInfo.sHunterRank >= 3)
            RevertOriginalColor("Btt_guild_set");
        else
            SetColor("Btt_guild_set", Color.gray);

        ActiveUI("btt_lvup_set5", pUserInfo.iReturnCount > 0);
        ActiveUI("Btt_dungeon", pUserInfo.iReturnCount > 1);
        ActiveUI("Btt_arena", pUserInfo.iReturnCount > 2);
        ActiveUI("Btt_select_hellgate", pUserInfo.iTotalMaxStage >= 500);
        ActiveUI("Btt_chaos", pUserInfo.iTotalMaxStage >= 1000);

        SetNoticeInput();
        SetChatWindow();

        // The city reward panel starts fully transparent with its tween disabled.
        SetAlpha("ui_city_get_set", 0);
        SetTweenerEnable("ui_city_get_set", false, true);

        CTutorialControl tutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
        tutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_tutorial_0);

        UpdateComment(true);
        ResetHellGateCount();

        UpdateEventItem(true);

        // Item, skill and gacha hints and the base emblem are refreshed only on rotation maps.
        if (mapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
        {
            ResetBaseEmblem();
            PossibleUpgradeItemUI();
            PossibleUpgradeSkillUI();
            PossibleGachaUI();

            DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        }

        // Shows the remaining tries as remaining/total. Only time maps add the count of item
        // 410010. For example, on a time map with btTryCount 3, 2 items and 1 try used, the label
        // reads "4/5". On a guild raid map with the same numbers it reads "2/3".
        if (mapManager.sMapInfo.eType == stMapInfo.e_Type.time || mapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            int itemCnt = 0;
            if (mapManager.sMapInfo.eType == stMapInfo.e_Type.time)
                itemCnt += pUserInfo.GetItemCount(410010);

            EditUILabelText(SbString("ui_hellgate_point_num"), SbString(itemCnt + mapManager.sMapInfo.btTryCount - mapControl.GetDayTypeTryCount(mapManager.sMapInfo.eType), "/", mapManager.sMapInfo.btTryCount + itemCnt));
        }
    }

    /// <summary>
    /// Caches the chat window's UITextList in textNoticeList. If no "ChatArea_window" exists, the
    /// field keeps its previous value.
    /// </summary>
    public void SetNoticeInput()
    {
        if (GetUI("ChatArea_window") != null)
        {
            textNoticeList = GetUI("ChatArea_window").GetComponent<UITextList>();
        }
    }

    /// <summary>
    /// Refreshes the hellgate counter from the fixed map 1080001, whatever map is current. It uses
    /// the same formula as the time-map label in SetUIBaseSet: item 410010 count plus btTryCount
    /// minus today's tries, over btTryCount plus items.
    /// </summary>
    public void ResetHellGateCount()
    {
        CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int itemCnt = pUserInfo.GetItemCount(410010);
        stMapInfo sMapInfo = mapControl.GetMapInfo(1080001);
        int iTryCnt = itemCnt + sMapInfo.btTryCount - mapControl.GetDayTypeTryCount(sMapInfo.eType);
        EditUILabelText(SbString("Label_time_hellgate"), SbString(iTryCnt, "/", sMapInfo.btTryCount + itemCnt));

        // Both boss effect tweens run while tries remain. Each one is switched only when its
        // current state differs from iTryCnt > 0.
        if (GetTweenerEnable("image_select_Boss_fx_main") != (iTryCnt > 0))
            SetTweenerEnable("image_select_Boss_fx_main", iTryCnt > 0, false);

        if (GetTweenerEnable("image_select_Boss_fx_main02") != (iTryCnt > 0))
            SetTweenerEnable("image_select_Boss_fx_main02", iTryCnt > 0, false);
    }

    /// <summary>
    /// Shows the player's emblem icon. When GetEmblem returns null, the sprite is left unchanged.
    /// </summary>
    public void ResetBaseEmblem()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CItemControl pItem = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEmblem pUserEmblem = pItem.GetEmblem(pUserInfo.iEmblem);

        if (pUserEmblem != null)
            EditUISprite("image_rank_emblem", pUserEmblem.strIcon);
    }

    /// <summary>
    /// Stops when the Google Play login call returns false. Otherwise it clears the pending Google
    /// alarm and saves the account, but only when that alarm was set.
    /// </summary>
    public void EH_btn_ShowGoogleMenu()
    {
        if (!CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.showGoogleMenu))
        {
            return;
        }

        if (CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle)
        {
            CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = false;
            CSingleton<CFileControl>.Instance.SaveAccount();
        }

        // Unity appends "(Clone)" to instantiated object names, so this lookup finds a popup made
        // by an earlier call, and the prefab is created and registered as a popup only once.
        if (GetUI("demong_googleplay_set(Clone)") == null)
        {
            GameObject pResource = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_googleplay_set"));
            AddDynamicUI(pResource.transform, "Anchor");
            AddPopupUI(pResource.name, CChildUI.EChildID.none);
        }

        // The close, achievements and leaderboard bindings are reapplied on every call, whether
        // the popup is new or reused.
        EditButtonLinkScript("Btt_googleplay_close", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_googleplay_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_google_ShowAchievementsUI", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_google_ShowAchievementsUI", "EH_btn_ShowAchievementsUI", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_google_ShowLeaderboardUI", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_google_ShowLeaderboardUI", "EH_btn_ShowLeaderboardUI", UIButtonMessage.Trigger.OnClick);

        ActiveUI("image_none_achive", false);
        ActiveUI("image_none_leader", false);
        ActiveUI("image_google_achive", true);
        ActiveUI("image_google_leader", true);

        // The new-marks follow the global alarm flags for achievements and leaderboard.
        ActiveUI("new_mark_Achievements", CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve);
        ActiveUI("new_mark_Leaderboard", CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard);
    }

    /// <summary>
    /// After a successful login check it shows an empty popup with text 10006045 and records
    /// achieve in m_eGoogleMenu. It then requests a network-state check tagged "Main". The menu
    /// value is set before that request, so whatever handles its result can see which view was
    /// asked for.
    /// </summary>
    public void EH_btn_ShowAchievementsUI()
    {
        if (!CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.showAchievement))
            return;

        CLanguageControl language = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(language.GetText(10006045), this);
        m_eGoogleMenu = e_GoogleMenu.achieve;

        AndroidManager.Instance.requestCheckNetworkState("Main");
    }

    /// <summary>
    /// Same steps as EH_btn_ShowAchievementsUI, but it records leaderboard as the requested view.
    /// </summary>
    public void EH_btn_ShowLeaderboardUI()
    {
        if (!CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.showLeaderboard))
            return;

        CLanguageControl language = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(language.GetText(10006045), this);
        m_eGoogleMenu = e_GoogleMenu.leaderboard;

        AndroidManager.Instance.requestCheckNetworkState("Main");
    }

    /// <summary>
    /// Handles the screenshot result message by first closing the empty popup. An empty or null
    /// message stops there. A message containing "Fail" (case-sensitive) shows an OK popup, with
    /// text 10010758 when it also contains "facebook" and 10010759 otherwise. Any other message
    /// only closes the popup.
    /// </summary>
    void onRequestScreenShot(string strMessage)
    {
        EH_btn_popup_empty();
        if (string.IsNullOrEmpty(strMessage))
            return;
        if (strMessage.Contains("Fail"))
        {
            CLanguageControl language = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            if (strMessage.Contains("facebook"))
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(language.GetText(10010758), 0, "RemovePopupUI", language.pUI);
            else
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(language.GetText(10010759), 0, "RemovePopupUI", language.pUI);
        }
    }
}
