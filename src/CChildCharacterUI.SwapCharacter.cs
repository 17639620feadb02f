/*
 * Redraws the hero detail screen for the hero whose index is in m_iCharacter, or hands off to
 * swap_pet when the pet info type is active. swap_character pulls static hero data, the owned
 * CCharacter (null when the hero is not owned) and the selected skin, then rebinds buttons, labels
 * and sprites and fills the panel for the current m_eDisplayUI tab. The tab last drawn and whether
 * an owned hero was last drawn are kept in m_eSwapCharacter and m_bPrevHaveCharacter, so panels
 * are closed and reopened only when one of them changes. The two skill-menu click handlers store
 * the chosen star tier in the global CGlobalUI state, show a message when that tier is at or above
 * the current limit, and then call the matching swap method to redraw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CChildCharacterUI : CChildUI {
    /// <summary>
    /// eSelectPart is not read in this body. m_dicSelectSkin must already hold an entry for this
    /// hero's index, because it is indexed directly further down and a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    void swap_character(CItem.e_ItemPart eSelectPart = CItem.e_ItemPart.weapon) {
        // Pet mode is drawn entirely by swap_pet, so none of the hero bindings below run.
        if (eNowInfoType == e_InfoType.pet) {
            swap_pet();
            return;
        }

        m_CUI.ActiveUI("Btt_Mastery_point_num_set", true, false);
        m_CUI.ActiveUI("Btt_Pet_point_num_set", false, false);

        // Controls are fetched from the client by ID and cast to their concrete types; a wrong ID
        // would throw InvalidCastException here.
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        // The checkbox states come from the saved sort options, so they survive reopening the
        // screen.
        m_CUI.SetUICheckbox("checkbox_have", pOptionControl.bSortCharHave);
        m_CUI.SetUICheckbox("checkbox_power", pOptionControl.bSortCharPower);

        m_CUI.EditUILabelText("Label_Info", pLanguageControl.GetText(10000013));
        m_CUI.ActiveUI("sort_set_have", true, false);
        m_CUI.ActiveUI("sort_set_power", true, false);

        m_CUI.EditUILabelText("txt_sort_have", pLanguageControl.GetText(10000026));
        m_CUI.EditUILabelText("txt_sort_power", pLanguageControl.GetText(10000055));

        // Both sort checkboxes go to the same handler, EH_btn_CheckSortChar; the e_SortChar value
        // stored as UI data tells the handler which box was clicked.
        m_CUI.EditButtonLinkScript("checkbox_have", this);
        m_CUI.EditButtonLinkFunction("checkbox_have", "EH_btn_CheckSortChar");
        m_CUI.SetUIData("checkbox_have", COptionControl.e_SortChar.have);

        m_CUI.EditButtonLinkScript("checkbox_power", this);
        m_CUI.EditButtonLinkFunction("checkbox_power", "EH_btn_CheckSortChar");
        m_CUI.SetUIData("checkbox_power", COptionControl.e_SortChar.power);


        m_CUI.ActiveUI("pet_Equip_button_set", false, false);

        // The leader checkmark shows only when the user's leader index equals the hero being
        // shown.
        m_CUI.ActiveUI("checkmark_leader_set", CSingleton<CClient>.Instance.pUser.pUserInfo.iLeaderIndex == m_iCharacter);         // 현재 선택된 리더가 이 캐릭터인지 체크

        // The global selected-hero index is set before any panel is drawn, so code reading
        // CGlobalUI sees the current hero.
        CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = m_iCharacter;
        CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo pCharInfo = pCharControl.GetCharacterInfo(m_iCharacter);

        // StopCoroutine with a string stops only coroutines started with the string overload,
        // which is how LoadCharacter is started just below.
        StopCoroutine("LoadCharacter");
        // The model is reloaded only when a model entry exists for this hero but lacks the
        // selected skin. In that case the empty-character popup is shown while LoadCharacter runs.
        // If there is no entry for the hero at all, or the skin is already loaded, the code only
        // clears m_bLayerUpdate.
        if (m_DicUnit.ContainsKey(pCharInfo.iIndex) == true && m_DicUnit[pCharInfo.iIndex].ContainsKey(m_dicSelectSkin[pCharInfo.iIndex]) == false)
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmptyCha(string.Empty, m_CUI);
            StartCoroutine("LoadCharacter", 0f);
        }
        else
        {
            m_bLayerUpdate = false;
        }

        // pCharInfo is static data that exists for every hero; pCharacter is the user's owned
        // instance and is null for heroes not owned, which drives most of the branches below.
        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter);

        // The previous tab is saved before the current one is recorded. All panels are closed, and
        // the hidden-map detail popup is removed, only when the tab changed or the last drawn hero
        // was not owned. Otherwise open panels are left in place.
        m_ePrevSwapCharacter = m_eSwapCharacter;
        m_eSwapCharacter = m_eDisplayUI;
        if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter) {
            Close_All_UI();
            if (m_CUI.GetUI("popup_hidden_map_detail_panel(Clone)_map") != null) {
                m_CUI.RemovePopupUI("popup_hidden_map_detail_panel(Clone)", true);
            }
        }


        // 영웅 버프
        m_CUI.EditButtonLinkScript("Btt_hunter_buff", this);
        m_CUI.EditButtonLinkFunction("Btt_hunter_buff", "EH_btn_goTeamBuff");

        // 보유 영웅이 없다면
        m_CUI.ActiveUI("txt_have_no_hero", pCharacter == null);
        m_CUI.ActiveUI("Btt_buy_hero", pCharacter == null);

        m_CUI.ActiveUI("Btt_mago_reset", pCharacter != null);
        bIsHave = pCharacter != null;


        m_CUI.ActiveUI("leader_set_button", bIsHave);
        // 영웅 마법초기화
        if (pCharacter != null) {
            m_CUI.EditButtonLinkScript("Btt_mago_reset", this);
            m_CUI.EditButtonLinkFunction("Btt_mago_reset", "EH_btn_mago_reset");
        }

        m_CUI.ActiveUI("Btt_mago_reset", false);

        // The no-hero label and play-time set are switched only on the character info tab;
        // UpdatePlayTime runs on every tab.
        if (m_eDisplayUI == e_DisplayUI.characterinfo) {
            m_CUI.ActiveUI("label_have_no_hero", pCharacter == null);
            m_CUI.ActiveUI("set_party_playtime", pCharacter != null);
        }
        UpdatePlayTime(true);

        m_CUI.ActiveUI("character_uitype", true);
        // The role sprite name is "job_mark0" followed by the numeric eTankDeal value; for
        // example, a value of 1 gives "job_mark01".
        m_CUI.EditUISprite("character_uitype", "job_mark0" + (byte)pCharInfo.eTankDeal);

        // The gender shown depends on the selected skin. When Gender2 reports true for this hero
        // and skin, eGender2 is used instead of eGender.
        stCharacterInfo.e_Gender eGender = pCharInfo.eGender;
        if (stCharacterInfo.Gender2(pCharInfo.eCharacter, m_dicSelectSkin[pCharInfo.iIndex])) {
            eGender = pCharInfo.eGender2;
        }
        m_CUI.ActiveUI("character_sex", true);
        m_CUI.ActiveUI("character_sex_back", true);
        m_CUI.ActiveUI("txt_hero_type", true);
        // The gender sprite uses the same prefix with the gender value offset by 4; for example, a
        // gender value of 1 gives "job_mark05".
        m_CUI.EditUISprite("character_sex", "job_mark0" + (byte)(eGender + 4));
        m_CUI.EditUILabelText("txt_hero_type", pCharInfo.iCodeTankDeal);

        // The same button gets two separate bindings on m_CUI, one for OnPress and one for
        // OnRelease, each with its own copy of the hero index as data.
        m_CUI.EditButtonLinkScript("Btt_char_ui_type", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("Btt_char_ui_type", "EH_btn_PressCharType");
        m_CUI.SetUIData("Btt_char_ui_type", pCharInfo.iIndex, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("Btt_char_ui_type", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("Btt_char_ui_type", "EH_btn_ReleaseCharType");
        m_CUI.SetUIData("Btt_char_ui_type", pCharInfo.iIndex, UIButtonMessage.Trigger.OnRelease);
        // The displayed name comes from the selected skin's entry, not from the base hero data.
        stSkin pSkin = pCharControl.GetSkinInfo(pCharInfo.iIndex, m_dicSelectSkin[pCharInfo.iIndex]);
        m_CUI.EditUILabelText("txt_character", pSkin.iNameCode);

        if (pCharacter != null) {
            // Stat points are reset on the owned hero before its level and grade are written to
            // the labels.
            pCharacter.ResetStatsPoint(false, true, true, e_TeamType.none);
            m_CUI.EditUILabelText("txt_level", m_CUI.SbString("Lv.", m_CUI.InsertComma(pCharacter.iLevel.ToString())));
            m_CUI.EditUILabelText("txt_stars_num", m_CUI.InsertComma(pCharacter.btGrade.ToString()));

            StartCoroutine(InitScrollCharSlot(0));

        } else {
            m_CUI.ActiveUI("UI_character_buy", true);
            m_CUI.ActiveUI("Btt_char_detail", true);
            // The flag is cleared here, before the tab switch below, so the switch's reopen
            // condition is true for a not-owned hero.
            m_bPrevHaveCharacter = pCharacter != null;
            // A hero that is not owned is shown at fixed level 1 and grade 1.
            m_CUI.EditUILabelText("txt_level", "Lv.1");
            m_CUI.EditUILabelText("txt_stars_num", "1");

            StartCoroutine(InitScrollCharSlot(0));


            // 영웅 구매 - 구매버튼 초기화
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_hero"), this);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_hero"), "EH_btn_BuyCharacter");

            // The shop's character price list is searched for the first entry whose iBonus equals
            // this hero's index. That entry becomes the buy button's data and its cash price fills
            // the price label. If no entry matches, bFind stays false and the buy button is
            // hidden.
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            List<stShopPrice> pListPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.character);
            bool bFind = false;
            for (int i = 0; i < pListPrice.Count; ++i) {
                if (pListPrice[i].iBonus == pCharInfo.iIndex) {
                    bFind = true;
                    m_CUI.SetUIData(m_CUI.SbString("Btt_buy_hero"), pListPrice[i]);
                    m_CUI.EditUILabelText(m_CUI.SbString("ruby_Btt_buy_hero_num"), m_CUI.InsertComma(pListPrice[i].iPriceCash.ToString()));
                    break;
                }
            }

            m_CUI.ActiveUI("Btt_buy_hero", bFind);
        }

        // These new marks are cleared here and recomputed by RefreshNewMark at the end of the
        // method.
        m_CUI.ActiveUI("new_mark_inven_rune", false, false);
        m_CUI.ActiveUI("new_mark_inven_material", false, false);
        m_CUI.ActiveUI("new_mark_inven_etc", false, false);

        // The equipment set is visible only on the character info tab.
        m_CUI.ActiveUI("UI_Equipment_set", m_eDisplayUI == e_DisplayUI.characterinfo);

        switch (m_eDisplayUI) {
            case e_DisplayUI.characterinfo:
                // On each tab, the tab's panel is reactivated only under the same condition that
                // closed all UI above.
                if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter) m_CUI.ActiveUI("UI_character_info", true);
                
                m_CUI.ActiveUI("label_char_Levelup", false);
                // The user's stats are recomputed before disp_characterinfo, so the panel and the
                // team-buff numbers below read fresh values.
                CSingleton<CClient>.Instance.pUser.pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
                disp_characterinfo(pCharInfo, pCharacter);

                // The grade and mastery totals each have the hero count subtracted, then the three
                // terms are weighted and clamped at zero. For example, 6 heroes with grade total
                // 10 and mastery total 8 give (6-4)*5 + 4*3 + 2*3 = 28. With only 2 heroes at
                // grade 1 and mastery 1, the result is -10, which is clamped to 0.
                int checkCharacterCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacterCount();
                int nCharGradeSum = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTotalCharacterGrade() - checkCharacterCount;                                //영웅 별 레벨의 합
                int nCharMasterySum = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTotalCharacterMastery() - checkCharacterCount;                             //영웅 숙련도의 합
                int nCalcValue = (checkCharacterCount - 4) * 5 + nCharGradeSum * 3 + nCharMasterySum * 3;

                if (nCalcValue < 0)
                {
                    nCalcValue = 0;
                }

                // The option stat is passed through CDefine.ToHalfAdjust with 2 before use, so
                // both team-buff labels show the same adjusted value.
                float nValue = CSingleton<CClient>.Instance.pUser.pUserInfo.GetOptionStats(CItem.e_OptionType.multiCharCountAttackIncrease);

                nValue = (float)CDefine.ToHalfAdjust((double)(nValue), 2);

                m_CUI.EditUILabelText("team_buff_man_num", checkCharacterCount.ToString());                         // 현재 팀에 등록되어 있는 영웅의 수
                // Text 30070009 has its parentheses stripped and [value] filled. Then " (", text
                // 30100030, " +" and the difference nValue - nCalcValue are appended, followed by
                // ")". For example, nValue 40 and nCalcValue 28 end in " +12)".
                m_CUI.EditUILabelText("team_buff_num02", m_CUI.SbString(pLanguageControl.GetText(30070009).Replace("(", string.Empty).Replace(")", string.Empty).Replace("[value]", m_CUI.InsertComma(nValue.ToString())), " (", pLanguageControl.GetText(30100030) ,
                    " +", m_CUI.InsertComma(((float)CDefine.ToHalfAdjust(nValue - nCalcValue, 2)).ToString()), ")"));
                m_CUI.EditUILabelText("team_buff_num", m_CUI.SbString(pLanguageControl.GetText(30070010).Replace("[value]", m_CUI.InsertComma(nValue.ToString()))));
                
                #region 공격력 공격력 증가
                // Each of the eight stat buttons follows the same pattern. On press, it sends the
                // hero index and, as second data, the option type to EH_btn_PressCharStats. On
                // release it calls EH_btn_ReleaseCharStats, and no data is set for the release
                // trigger.
                m_CUI.EditButtonLinkScript("Btt_stats_att", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_att", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_att", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_att", CItem.e_OptionType.attackIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_att", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_att", "EH_btn_ReleaseCharStats");
                #endregion

                #region 방어력 증가
                m_CUI.EditButtonLinkScript("Btt_stats_def", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_def", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_def", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_def", CItem.e_OptionType.defenceIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_def", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_def", "EH_btn_ReleaseCharStats");
                #endregion

                #region 체력 증가
                m_CUI.EditButtonLinkScript("Btt_stats_hp", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_hp", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_hp", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_hp", CItem.e_OptionType.hpIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_hp", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_hp", "EH_btn_ReleaseCharStats");
                #endregion

                #region 치명타 확률 증가
                m_CUI.EditButtonLinkScript("Btt_stats_cri_per", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_cri_per", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_cri_per", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_cri_per", CItem.e_OptionType.criticalPercentIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_cri_per", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_cri_per", "EH_btn_ReleaseCharStats");
                #endregion

                #region 치명타 공격력 증가
                m_CUI.EditButtonLinkScript("Btt_stats_cri_att", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_cri_att", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_cri_att", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_cri_att", CItem.e_OptionType.criticalAttackIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_cri_att", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_cri_att", "EH_btn_ReleaseCharStats");
                #endregion

                #region 공격 속도 증가
                m_CUI.EditButtonLinkScript("Btt_stats_att_speed", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_att_speed", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_att_speed", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_att_speed", CItem.e_OptionType.attackSpeedIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_att_speed", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_att_speed", "EH_btn_ReleaseCharStats");
                #endregion

                #region 이동 속도 증가
                m_CUI.EditButtonLinkScript("Btt_stats_move_speed", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_move_speed", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_move_speed", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_move_speed", CItem.e_OptionType.moveSpeedIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_move_speed", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_move_speed", "EH_btn_ReleaseCharStats");
                #endregion

                #region 공격 관통력 증가
                m_CUI.EditButtonLinkScript("Btt_stats_att_piercing", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_att_piercing", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_att_piercing", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_att_piercing", CItem.e_OptionType.defencePenetrateIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_att_piercing", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_att_piercing", "EH_btn_ReleaseCharStats");
                #endregion

                #region 방어 관통력 증가
                m_CUI.EditButtonLinkScript("Btt_stats_def_piercing", m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction("Btt_stats_def_piercing", "EH_btn_PressCharStats");
                m_CUI.SetUIData("Btt_stats_def_piercing", m_iCharacter, UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData2("Btt_stats_def_piercing", CItem.e_OptionType.defenceMasteryIncrease, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript("Btt_stats_def_piercing", m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction("Btt_stats_def_piercing", "EH_btn_ReleaseCharStats");
                #endregion
                break;
            case e_DisplayUI.upgrade:
                if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter) m_CUI.ActiveUI("UI_equipment", true);

                // Which sub-panel and menu highlight are visible follows the global
                // eEquipUpgradeTab, so the tab choice carries across heroes.
                m_CUI.ActiveUI("UI_equipment_upgrade", CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade);
                m_CUI.ActiveUI("sprite_equip_menu_upgrade", CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade);

                m_CUI.ActiveUI("UI_equipment_smelt", CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.smelt);
                m_CUI.ActiveUI("sprite_equip_menu_smelt", CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.smelt);

                // Both menu buttons share one handler, EH_btn_UI_Upgrade_menu, and are told apart
                // by the e_EquipUpgradeTab stored as their data.
                m_CUI.EditButtonLinkScript("Btt_equip_menu_upgrade", this);
                m_CUI.EditButtonLinkFunction("Btt_equip_menu_upgrade", "EH_btn_UI_Upgrade_menu");
                m_CUI.SetUIData("Btt_equip_menu_upgrade", CGlobalUI.e_EquipUpgradeTab.upgrade);
                m_CUI.EditButtonLinkScript("Btt_equip_menu_smelt", this);
                m_CUI.EditButtonLinkFunction("Btt_equip_menu_smelt", "EH_btn_UI_Upgrade_menu");
                m_CUI.SetUIData("Btt_equip_menu_smelt", CGlobalUI.e_EquipUpgradeTab.smelt);
                PopupEquipDetail();
                break;

            case e_DisplayUI.skill:
                if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter) m_CUI.ActiveUI("UI_Skill", true);
                m_CUI.ActiveUI("Btt_skill_star_6", true);
                // The loop covers select_0 through select_6 inclusive. Star backgrounds with an
                // index below the hero's grade keep their original color and the rest are grayed.
                // For example, grade 4 leaves stars 0–3 colored and grays 4–6, and a hero that is
                // not owned grays all seven.
                for (e_SkillMenu i = e_SkillMenu.select_0; i <= e_SkillMenu.select_6; ++i) {
                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_skill_star_", (byte)i), this, UIButtonMessage.Trigger.OnClick);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_skill_star_", (byte)i), "EH_btn_select_skill_menu", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData(m_CUI.SbString("Btt_skill_star_", (byte)i), i, UIButtonMessage.Trigger.OnClick);
                    if (pCharacter != null && (byte)i < pCharacter.btGrade)
                        m_CUI.RevertOriginalColor(m_CUI.SbString("skill_star_back", (byte)i));
                    else
                        m_CUI.SetColor(m_CUI.SbString("skill_star_back", (byte)i), Color.gray);

                    // Only the star matching the global eSkillMenu shows its selection line.
                    m_CUI.ActiveUI(m_CUI.SbString("skill_star_select_line", (byte)i), i == CSingleton<CGlobalUI>.Instance.eSkillMenu);
                }
                disp_skill();
                break;

            case e_DisplayUI.mastery:
                if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter) m_CUI.ActiveUI("UI_mastery", true);
                disp_mastery();
                break;

            case e_DisplayUI.costume:
                if (m_ePrevSwapCharacter != m_eSwapCharacter || !m_bPrevHaveCharacter) m_CUI.ActiveUI("UI_costume", true);
                // The costume handler is called directly with null data to fill the costume panel.
                EH_btn_costume(null);
                break;
        }



        // m_bPrevHaveCharacter is updated only after the switch, so the reopen checks above
        // compare against the previous swap.
        common_equipment_ui();
        m_bPrevHaveCharacter = pCharacter != null;

        RefreshNewMark(true);

        CTutorialControl m_pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
        // The tutorial check runs as a coroutine keyed by the UI root's name, and the account is
        // saved on every swap.
        StartCoroutine(m_pTutorialControl.CheckTutorialEvent(0, m_CUI.m_goUIRoot.name));

        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    /// <summary>
    /// data is the clicked GameObject; its name is the key for the tier stored when the button was
    /// bound. A null lookup returns early, before the unboxing cast.
    /// </summary>
    void EH_btn_select_petskill_menu(object data) {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        e_SkillMenu eskillmenu = (e_SkillMenu)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        // The equality check runs before the clamp, so a tier above select_5 still passes when
        // select_5 is already selected, and it is then clamped to select_5.
        if (CSingleton<CGlobalUI>.Instance.eSkillMenu == eskillmenu) return;
        if (eskillmenu > e_SkillMenu.select_5)
        {
            eskillmenu = e_SkillMenu.select_5;
            CSingleton<CGlobalUI>.Instance.eSkillMenu = e_SkillMenu.select_5;
        }
            
        CSingleton<CGlobalUI>.Instance.eSkillMenu = eskillmenu;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CPet pPet = pUserInfo.GetPet(m_iPet);
        if(pPet != null)
        {
            // The limit is (pet level / 10) + 1 with integer division. A level 25 pet gives 3, so
            // selecting tier 3 or higher shows the message and tier 2 does not. The message
            // template gets the tier, the fixed number 10 and the tier plus one. The selection is
            // kept and swap_pet redraws in either case.
            byte nValue = (byte)eskillmenu;            // 별의 수
            if((pPet.iLevel / 10) + 1 <= nValue)       // 별의 수가 (펫 레벨 / 10) + 1 이상이면 레벨이 낮은 경우
            {
                CSystemMessageControl _sysMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl _lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                string text = m_CUI.SbString(_lang.GetText(30100036).Replace("[value1]", nValue.ToString()).Replace("[value2]", 10.ToString())
                                        .Replace("[value3]", (nValue + 1).ToString()));
                _sysMessage.Add(E_SYS_MESSAGE.topright, 2f, text);
            }
        }

        swap_pet();
    }

    /// <summary>
    /// This handler does the same as the pet version but has no clamp, and the limit is the hero's
    /// btGrade. For example, grade 3 triggers the message for tier 3 and above, with the fixed
    /// number 40 in the template. A hero that is not owned gets no message, and swap_character
    /// redraws either way.
    /// </summary>
    void EH_btn_select_skill_menu(object data) {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        e_SkillMenu eskillmenu = (e_SkillMenu)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if (CSingleton<CGlobalUI>.Instance.eSkillMenu == eskillmenu) return;
        CSingleton<CGlobalUI>.Instance.eSkillMenu = eskillmenu;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CCharacter pCharacter = pUserInfo.GetCharacter(m_iCharacter);
        if(pCharacter != null) {
            byte nValue = (byte)eskillmenu;
            if(pCharacter.btGrade <= nValue) {
                CSystemMessageControl _sysMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl _lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                string text = m_CUI.SbString(_lang.GetText(30100036).Replace("[value1]", nValue.ToString()).Replace("[value2]", 40.ToString())
                                        .Replace("[value3]", (nValue + 1).ToString()));
                _sysMessage.Add(E_SYS_MESSAGE.topright, 2f, text);
            }
        }

        swap_character();
    }


}
