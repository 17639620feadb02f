/*
 * Performs a "return" (a run reset) for the gameplay UI and reports it to the server.
 * ResponseReserveReturn works out return points from the stage reached and a chain of percentage
 * bonuses. It pays rewards, then resets stage, gold, character levels and stats, and refreshes
 * menus, messages and achievements. It shares state with the CUserInfo of the current user and
 * with the CGlobalUI singleton. Many values must be read before the resets that follow wipe them.
 * Near the end it calls RequestUserRecord, which builds a text summary of the account and team and
 * posts it to CDefine.ACCOUNT_URL with ResponseUserRecord as the callback.
 */
using ScottGarland;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CGamePlayUI : CUI
{
    /// <summary>
    /// Runs one return; bReserveReturn selects the reserved stage instead of the current max stage,
    /// and eReturn selects normal or cash mode, which changes the event name, doubles the points
    /// and charges cash.
    /// </summary>
    public void ResponseReserveReturn(bool bReserveReturn, CChildReturnUI.e_return eReturn)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Read before iNowMaxStage is set to 0 further down; this is the stage every reward
        // formula below is priced at.
        int iReturnStage = pUserInfo.iNowMaxStage;
        if (bReserveReturn)
        {
            // The reserved stage stored in CGlobalUI overrides the max stage;
            // CGlobalUI.iReserveReturn is cleared to 0 later in this method.
            iReturnStage = CSingleton<CGlobalUI>.Instance.iReserveReturn;
        }
        if (eReturn == CChildReturnUI.e_return.normal)
        {
            pUserInfo.setGrowupEventResult("normalreturn", 1);
        }
        else if (eReturn == CChildReturnUI.e_return.cash)
        {
            pUserInfo.setGrowupEventResult("rubyreturn", 1);
        }
        // Captured before the ResetStatsPoint call on the next line, so the bonus uses the value
        // held before that reset.
        float optionStats = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);
        pUserInfo.ResetStatsPoint(false, true, e_TeamType.none, false, false);
        // iReturnCount is still the pre-return count here, so this branch runs only on the first
        // return and points the UI at the skill submenu.
        if (pUserInfo.iReturnCount == 0)
        {
            CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = "use_skill";
            CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = 0;
            CSingleton<CGlobalUI>.Instance.eSkillMenu = CChildCharacterUI.e_SkillMenu.select_0;
            CSingleton<CGlobalUI>.Instance.eAzitSkillMenu = CChildCharacterUI.e_SkillMenu.select_0;
        }
        DateTime realTime = CSingletonMono<CWebManager>.newInstance.GetRealTime();
        // The "yyyyMMddHHmmss" format yields a 14-digit number whose numeric order matches time
        // order, so later returns get larger keys.
        pUserInfo.lReturnDateKey = long.Parse(realTime.ToString("yyyyMMddHHmmss"));
        // Every slot of lReturnStageGoKey gets the same key as lReturnDateKey.
        for (int i = 0; i < pUserInfo.lReturnStageGoKey.Length; i++)
        {
            pUserInfo.lReturnStageGoKey[i] = pUserInfo.lReturnDateKey;
        }
        pUserInfo.iReturnCount++;
        pUserInfo.QuestProcess(CQuestControl.e_Action.returnCount, 1, 0, 0, 0, 0, 0, 0, 0, 0, false);
        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUnitControl cUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        BigInteger formulaValue = cUnitControl.GetFormulaValue(e_FormulaType.stageReturnPoint, iReturnStage, null);
        // Adds a percentage bonus: the stat is scaled by 100, run through ToHalfAdjust, multiplied
        // in and divided by 10000 with integer division. Example with a whole result: points 1000
        // and stat 12.5 give 1250, so 1000*1250/10000 = 125 is added, for 1125.
        formulaValue += formulaValue * (BigInteger)((int)CDefine.ToHalfAdjust((double)(pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100f), 0.0)) / (BigInteger)10000;
        int itemCount = pUserInfo.GetItemCount(410004);
        int skinCount = pUserInfo.GetSkinCount();
        // The second bonus applies only if there is at least one item 410004, at least one skin,
        // or a positive pet option stat; it compounds on the already boosted value.
        if (itemCount > 0 || skinCount > 0 || optionStats > 0f)
        {
            stEtcInfo etcInfo = cItemControl.GetEtcInfo(410004);
            // Each skin adds 1 to the rate. Example: 2 items with fEtcValue 5, 1 skin and
            // optionStats 0 give a rate of 11, so 1100/10000 adds 11%.
            float fBonusRate = (float)itemCount * etcInfo.fEtcValue + (float)skinCount + optionStats;
            formulaValue += formulaValue * (BigInteger)((int)CDefine.ToHalfAdjust((double)(fBonusRate * 100f), 0.0)) / (BigInteger)10000;
        }
        float fBoost = pUserInfo.GetBoost(stLiveItem.e_LiveType.tearsup, false);
        fBoost += pUserInfo.GetBoost(stLiveItem.e_LiveType.ultra_pack, false);
        if (fBoost > 0f)
        {
            // Boost uses /100 rather than /10000, so a boost of 1 scales to 100 and adds 100% of
            // the current points, doubling them.
            formulaValue += formulaValue * (BigInteger)((int)CDefine.ToHalfAdjust((double)(fBoost * 100f), 2.0)) / (BigInteger)100;
        }
        if (eReturn == CChildReturnUI.e_return.cash)
        {
            // Doubling happens after all bonuses; the cash cost comes from its own formula at the
            // same stage and is subtracted through AddCash with a negated value.
            formulaValue *= 2;
            BigInteger biRubyCost = cUnitControl.GetFormulaValue(e_FormulaType.stageReturn2xRuby, iReturnStage, null);
            pUserInfo.AddCash(-BigInteger.ToInt32(biRubyCost));
        }
        // The reserve state is cleared on every return, reserved or not, and the reserve icon is
        // hidden.
        CSingleton<CGlobalUI>.Instance.b2xReturn = false;
        CSingleton<CGlobalUI>.Instance.iReserveReturn = 0;
        base.ActiveUI("Icon_return_reserve", false, false);
        if (bReserveReturn)
        {
            // A reserved return removes one item 899978.
            pUserInfo.AddItem(899978, -1);
        }
        // The reward count grows by 1 per 50 stages past 30. Stage 330 gives 2+300/50=8. C#
        // integer division truncates toward zero, so any stage from 1 to 79 gives 2. Stage 1000
        // gives 21, capped to 20 on the next lines.
        int iRewardCount = 2 + (iReturnStage - 30) / 50;
        if (iRewardCount > 20)
        {
            iRewardCount = 20;
        }
        Dictionary<int, int> dicReward = new Dictionary<int, int>();
        dicReward.Add(420001, iRewardCount);
        pUserInfo.AddDicItem(dicReward);
        // The stage skip defaults to 0 and is stored on pUserInfo even when the skip option does
        // not apply.
        int iStageGo = 0;
        pUserInfo.iReturnStageGo = iStageGo;
        if (pUserInfo.bReturnStageGo && pUserInfo.GetOptionStats(CItem.e_OptionType.returnStageGo) > 0f)
        {
            // Multiplies before dividing so small percentages still count. Stage 500 with a stat
            // of 10 gives 500*1000/10000 = 50 stages skipped, so iNowStage becomes 51.
            iStageGo = iReturnStage * (int)CDefine.ToHalfAdjust((double)(pUserInfo.GetOptionStats(CItem.e_OptionType.returnStageGo) * 100f), 0.0) / 10000;
            pUserInfo.iReturnStageGo = iStageGo;
            CSingleton<CGlobalUI>.Instance.iReturnStageGo = iStageGo;
        }
        pUserInfo.iNowStage = 1 + iStageGo;
        CMapManager cMapManager = (CMapManager)base.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        cMapManager.bTopPassUI = false;
        // Gold, max stage and the stage-item counter are zeroed here; the azit refund and skip
        // gold further down are added after this reset.
        pUserInfo.SetGold(0);
        pUserInfo.iNowMaxStage = 0;
        pUserInfo.iReceiveStageItem = 0;
        // Moves the map back by its current stage offset, then forward by the skip, so it lands on
        // stage 1 + iStageGo to match iNowStage.
        int iStageOffset = cMapManager.GetStage() - 1;
        cMapManager.NextRotationRound(-iStageOffset + iStageGo, 1f, true);
        // Points are credited only after every multiplier, and the same amount is added to the
        // lifetime total that the tears achievement reads.
        pUserInfo.AddReturn(formulaValue);
        pUserInfo.biTotalReturn += formulaValue;
        // The old rank is kept so the guild entry, analytics and chat update fire only when
        // SetHunterRank raises the rank.
        short sHunterRank = pUserInfo.sHunterRank;
        pUserInfo.SetHunterRank();
        if (sHunterRank < pUserInfo.sHunterRank)
        {
            if (pUserInfo.pGuild != null)
            {
                // Updates this user's own entry in the cached guild member list, if it is present,
                // to the new rank.
                cFriend friend = pUserInfo.pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
                if (friend != null)
                {
                    friend.sHunterRank = pUserInfo.sHunterRank;
                }
            }
            CSingleton<CClient>.Instance.TrackEvent("Level", "HunterRank", string.Empty, string.Empty, (int)pUserInfo.sHunterRank);
            ChatServer.CChatClient chatClient = (ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
            chatClient.SendC_CS_FRIEND_HUNTER_RANK();
        }
        CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        // iReturnCount is now post-increment, so 1 means the first return: the azit character is
        // created if missing and its unit spawned.
        if (pUserInfo.iReturnCount == 1)
        {
            if (!pUserInfo.CheckCharacter((int)stCharacterInfo.e_Character.azit))
            {
                pUserInfo.NewCharacter((int)stCharacterInfo.e_Character.azit, false, 1.5f);
                CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
                if (character != null)
                {
                    cUnitManager.CreateUser(CSingleton<CClient>.Instance.pUser.lUserSeq, character, Vector3.zero, default(Vector3), 1f, false);
                    cUnitManager.ActivePassiveSkill();
                }
            }
        }
        else
        {
            CCharacter character = pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
            if (character != null)
            {
                // The level is read here, before the loop further down sets every character to
                // level 1.
                int iAzitLevel = character.iLevel;
                BigInteger biRefundGold = 0;
                // Sums the upgrade cost of each level step the azit passed. Level 4 sums the
                // formula for levels 1, 2 and 3; level 1 or 0 sums nothing.
                for (int i = 1; i < iAzitLevel; i++)
                {
                    biRefundGold += cUnitControl.GetFormulaValue(e_FormulaType.azitNeedUpgradeGold, i, null);
                }
                // Half the sum becomes the gold balance. This SetGold runs before skip gold is
                // added through AddGold, so the skip gold is not overwritten.
                pUserInfo.SetGold(biRefundGold /= 2);
            }
        }
        if (pUserInfo.iReturnCount == 1)
        {
            CSingleton<CClient>.Instance.AdjustTrackEvent("flow_03_return_first");
        }
        else if (pUserInfo.iReturnCount == 2)
        {
            CSingleton<CClient>.Instance.AdjustTrackEvent("flow_04_return_second");
        }
        else if (pUserInfo.iReturnCount == 3)
        {
            CSingleton<CClient>.Instance.AdjustTrackEvent("flow_06_return_third");
        }
        // This event fires on every return, in addition to the first, second and third milestone
        // events above.
        CSingleton<CClient>.Instance.AdjustTrackEvent("repeat_return");
        BigInteger biSkipGold = 0;
        // Gold for each skipped stage is paid as offline gold, so skipping does not lose the gold
        // of stages 1..iStageGo.
        for (int j = 1; j <= iStageGo; j++)
        {
            // Uses the offline gold per stage for each stage from 1 to iStageGo; with no skip the
            // loop does not run and no message is shown.
            biSkipGold += cMapManager.OffLineGold(j);
        }
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        string strMessage = string.Empty;
        if (biSkipGold > 0)
        {
            strMessage = cLanguageControl.GetText(20001322);
            // The language text has [value] and [condition] placeholders; the value is formatted
            // through InsertAlphabet.
            strMessage = strMessage.Replace("[value]", base.InsertAlphabet(biSkipGold.ToString()));
            stEtcInfo etcInfo2 = cItemControl.GetEtcInfo(899998);
            strMessage = strMessage.Replace("[condition]", cLanguageControl.GetText(etcInfo2.iCodeName));
            cSystemMessageControl.Add(E_SYS_MESSAGE.dropitem, 2f, strMessage, 1.5f);
            CSingleton<CClient>.Instance.pUser.pUserInfo.AddGold(biSkipGold);
            CSingleton<CClient>.Instance.pUser.pUserInfo.biTotalGold += biSkipGold;
        }
        for (int k = 0; k < pUserInfo.lstCharacter.Count; k++)
        {
            CCharacter cCharacter = pUserInfo.lstCharacter[k];
            if (cCharacter != null)
            {
                // Null entries in lstCharacter are skipped.
                cCharacter.SetLevel(1);
            }
        }
        // Second stat reset, now with the first flag true, run after levels drop to 1.
        pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
        CUnit unit = cUnitManager.GetUnit(stCharacterInfo.e_Character.azit);
        if (unit != null)
        {
            // Only when an azit unit exists on the field is its azit1 player skill reset.
            CPlayerSkill_AzitGold cPlayerSkill_AzitGold = (CPlayerSkill_AzitGold)unit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.azit1);
            cPlayerSkill_AzitGold.ResetAzit();
        }
        cItemControl.CheckEmblemList(cEmblem.e_Type._return, cEmblem.e_SubType.none);
        cItemControl.CheckEmblemList(cEmblem.e_Type.tears, cEmblem.e_SubType.none);
        // Marks the save as a return save and writes it after all state changes above, so the file
        // holds the post-return state.
        CSingleton<CFileControl>.Instance.SetSaveToReturn();
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
        // Sends OnPress false to every listed button that is currently held, so none of them stays
        // in a pressed state across the reset.
        for (int l = 0; l < CDefine.strListPressButton.Length; l++)
        {
            if (base.GetUIButtonPressed(CDefine.strListPressButton[l]))
            {
                Component component = base.GetUI(CDefine.strListPressButton[l]);
                if (component != null)
                {
                    UICamera.Notify(component.gameObject, "OnPress", false);
                }
            }
        }
        CItemManager cItemManager = (CItemManager)base.Manager(CManager.EManagerID.MI_ITEM_MANAGER);
        // Shows the item reward message, then the points message, using the same template as the
        // skip-gold message.
        cItemManager.DicItemSystemMessage(dicReward, 1.5f);
        strMessage = cLanguageControl.GetText(20001322);
        strMessage = strMessage.Replace("[value]", base.InsertAlphabet(formulaValue.ToString()));
        stEtcInfo etcInfo3 = cItemControl.GetEtcInfo(899994);
        strMessage = strMessage.Replace("[condition]", cLanguageControl.GetText(etcInfo3.iCodeName));
        cSystemMessageControl.Add(E_SYS_MESSAGE.dropitem, 2f, strMessage, 1.5f);
        // Menu unlocks follow the return count: city and level-up after 1 return, training also
        // needs more than 5 characters, dungeon after 2 and arena after 3.
        base.ActiveUI("Btt_city", pUserInfo.iReturnCount > 0, false);
        base.ActiveUI("Btt_training_set", pUserInfo.iReturnCount > 0 && pUserInfo.GetCharacterCount() > 5, false);
        // The guild button is greyed below hunter rank 3 rather than hidden.
        if (pUserInfo.sHunterRank >= 3)
        {
            base.RevertOriginalColor("Btt_guild_set", true);
        }
        else
        {
            base.SetColor("Btt_guild_set", Color.gray, true);
        }
        base.ActiveUI("btt_lvup_set5", pUserInfo.iReturnCount > 0, false);
        base.ActiveUI("Btt_dungeon", pUserInfo.iReturnCount > 1, false);
        base.ActiveUI("Btt_arena", pUserInfo.iReturnCount > 2, false);
        base.ActiveUI("image_tear_touch_back", false, false);
        base.AddImpactUI("Icon_game_tears", 0.0f, 0.5f, true, false, false);
        SetJoystick(false);
        // The team info child may be absent; when present its display and play time are refreshed.
        CChildUI childUI = base.GetChildUI(CChildUI.EChildID.teamInfo);
        if (childUI != null)
        {
            ((CChildTeamInfoUI)childUI).ResetDisplay();
            ((CChildTeamInfoUI)childUI).UpdatePlayTime(true);
        }
        PossibleUpgradeSkillUI();
        CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        cSoundControl.Play("fx_Get_item");
        cSoundControl.Play("fx_ui_button3");
        CSingleton<CGlobalUI>.Instance.SetMainUI(this);
        // For the google login type, the hunter-rank achievement ID is looked up for the new rank
        // and reported as complete when one exists.
        if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google)
        {
            CAchieveControl cAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
            string achieveID = cAchieveControl.GetAchieveID(stAchieve.e_Type.hunterRank, (byte)pUserInfo.iCharacterIndex, (int)pUserInfo.sHunterRank);
            if (!string.IsNullOrEmpty(achieveID))
            {
                CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
                CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = true;
                CSingleton<CClient>.Instance.SocialReportProgress(achieveID, 100.0);
            }
        }
        // Same pattern for the tears achievement, keyed by the lifetime total converted to Int64.
        if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google)
        {
            CAchieveControl cAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
            string achieveID = cAchieveControl.GetAchieveID(stAchieve.e_Type.tears, (byte)pUserInfo.iCharacterIndex, BigInteger.ToInt64(pUserInfo.biTotalReturn));
            if (!string.IsNullOrEmpty(achieveID))
            {
                CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
                CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = true;
                CSingleton<CClient>.Instance.SocialReportProgress(achieveID, 100.0);
            }
        }
        // Sent after the count and rewards are updated, so the record holds post-return values;
        // iReturnStage is the stage paid for, not the now-zero max stage.
        this.RequestUserRecord(pUserInfo, formulaValue, iReturnStage, bReserveReturn, eReturn);
        // Reports a stage result of 0 to the stage ranking after the return.
        CSingletonMono<StageRankManager>.newInstance.SendStageResult(COptionControl.e_RankType.stage, 0, 1L);
        string strPopupSuffix = "_return";
        // Popup names are the prefab clone name plus a suffix; both the return popup and the team
        // info popup are closed.
        base.RemovePopupUI("demong_return_set(Clone)" + strPopupSuffix, true);
        strPopupSuffix = "_teamInfo";
        base.RemovePopupUI("demong_team_set(Clone)" + strPopupSuffix, true);
        CSingletonMono<GuildManager>.newInstance.RequestGuildSpirit("SpiritStageReturn", true, 1);
        pUserInfo.SetQuestEventResult("return", 1);
        pUserInfo.SetDiceEventResult("return", 1);
        // Reserved returns get an extra centered message after everything else is done.
        if (bReserveReturn)
        {
            CSystemMessageControl cSystemMessageControl2 = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            cSystemMessageControl2.Add(E_SYS_MESSAGE.centerItem, 3f, cLanguageControl.GetText(32202298), 1f);
        }
    }

    /// <summary>
    /// Builds one text line describing the account and posts it with cmd "userrecord". iNowMaxStage
    /// receives the stage that was paid for, not the field of the same name.
    /// </summary>
    private void RequestUserRecord(CUserInfo pUserInfo, BigInteger biStageReturnPoint, int iNowMaxStage, bool bReserveReturn, CChildReturnUI.e_return eReturn)
    {
        // dPlayTime is whole seconds after the cast, times 10,000,000 ticks per second. Example:
        // 93784 seconds is 1 day 2:03:04.
        long lTicks = (long)CSingleton<CGlobalUI>.Instance.dPlayTime * 10000000L;
        TimeSpan timeSpan = new TimeSpan(lTicks);
        // Hours, minutes and seconds are zero-padded to two digits by prefixing "0" when the
        // string has one character.
        string strHours = timeSpan.Hours.ToString();
        if (strHours.Length == 1)
        {
            strHours = "0" + strHours;
        }
        string strMinutes = timeSpan.Minutes.ToString();
        if (strMinutes.Length == 1)
        {
            strMinutes = "0" + strMinutes;
        }
        string strSeconds = timeSpan.Seconds.ToString();
        if (strSeconds.Length == 1)
        {
            strSeconds = "0" + strSeconds;
        }
        string strPlayTime = string.Empty;
        // Chooses the widest form needed: 93784 s gives "1d 02:03:04", 7384 s gives "02:03:04",
        // and 184 s gives "03:04".
        if (timeSpan.Days != 0)
        {
            strPlayTime = base.SbString(new object[]
            {
                timeSpan.Days,
                "d ",
                strHours,
                ":",
                strMinutes,
                ":",
                strSeconds
            });
        }
        else if (timeSpan.Hours != 0)
        {
            strPlayTime = base.SbString(new object[]
            {
                strHours,
                ":",
                strMinutes,
                ":",
                strSeconds
            });
        }
        else
        {
            strPlayTime = base.SbString(new object[]
            {
                strMinutes,
                ":",
                strSeconds
            });
        }
        List<CItem> itemList = pUserInfo.GetItemList(CItem.e_Type.relic);
        int iRelicCount = 0;
        // Relic count sums stack sizes (iItemCount), not the number of relic entries; null entries
        // are skipped.
        for (int i = 0; i < itemList.Count; i++)
        {
            CItem cItem = itemList[i];
            if (cItem != null)
            {
                iRelicCount += cItem.iItemCount;
            }
        }
        int itemCount = pUserInfo.GetItemCount(410003);
        int itemCount2 = pUserInfo.GetItemCount(410004);
        int itemCount3 = pUserInfo.GetItemCount(410005);
        int itemCount4 = pUserInfo.GetItemCount(410006);
        int itemCount5 = pUserInfo.GetItemCount(410007);
        int itemCount6 = pUserInfo.GetItemCount(410008);
        int itemCount7 = pUserInfo.GetItemCount(899978);
        int skinCount = pUserInfo.GetSkinCount();
        cTeamInfo team = pUserInfo.GetTeam(0);
        int iAdMovieCount = pUserInfo.QuestProcessCount(CQuestControl.e_QuestType.achievement, CQuestControl.e_Action.admovie);
        // The line starts with local time, the return mode as a byte and a reserve/manual label;
        // the manual label also carries the count of item 899978.
        string strRecord = string.Concat(new object[]
        {
            DateTime.Now.ToString(),
            " : ",
            (byte)eReturn,
            " : ",
            bReserveReturn ? "예약" : "수동 : " + itemCount7,
            " : 스토어:",
            CDefine.STORETYPE.ToString(),
            "버전:",
            ResourceSwitcher.GetCurrentVersionCode(),
            "횟수:",
            pUserInfo.iReturnCount,
            " 루비:",
            pUserInfo.GetCash(),
            " 눈물:",
            biStageReturnPoint,
            " 스테이지:",
            iNowMaxStage,
            " 캐릭터:",
            pUserInfo.GetCharacterCount(),
            " 유물:",
            iRelicCount,
            " 광고:",
            iAdMovieCount,
            " 시간:",
            strPlayTime
        });
        // Appends the counts of the six items and the skin count read above.
        strRecord = string.Concat(new object[]
        {
            strRecord,
            " 던티:",
            itemCount,
            " 마출:",
            itemCount2,
            " 오스:",
            itemCount3,
            " 분폭:",
            itemCount4,
            " 경공:",
            itemCount5,
            " 귀석:",
            itemCount6,
            " 스킨:",
            skinCount
        });
        // b numbers only the characters that are written, so indexes stay consecutive even when
        // other characters are skipped.
        byte b = 0;
        foreach (CCharacter cCharacter in pUserInfo.lstCharacter)
        {
            // A character is written if it is in team 0 or is the azit character.
            if (team.CheckTeam(cCharacter.iCharacterIndex) || cCharacter.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
            {
                // ResponseReserveReturn calls SetLevel(1) on every character before this runs, so
                // the level written here is iPrevLevel rather than iLevel.
                strRecord = string.Concat(new object[]
                {
                    strRecord,
                    ", ",
                    cCharacter.sCharacterInfo.eCharacter,
                    " 성급",
                    b,
                    ":",
                    cCharacter.btGrade,
                    " 숙련A",
                    b,
                    ":",
                    cCharacter.btMastery,
                    " 숙련B",
                    b,
                    ":",
                    cCharacter.btMasterRank,
                    " 레벨",
                    b,
                    ":",
                    cCharacter.iPrevLevel,
                    " 스킬",
                    b,
                    ":",
                    cCharacter.GetAllSkillPower(),
                    " 무기",
                    b,
                    ":",
                    cCharacter.GetEquipLevel(CItem.e_ItemPart.weapon),
                    " 방어구",
                    b,
                    ":",
                    cCharacter.GetEquipLevel(CItem.e_ItemPart.armor),
                    " 장갑",
                    b,
                    ":",
                    cCharacter.GetEquipLevel(CItem.e_ItemPart.glove),
                    " 신발",
                    b,
                    ":",
                    cCharacter.GetEquipLevel(CItem.e_ItemPart.shoes)
                });
                b += 1;
            }
        }
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("cmd", "userrecord");
        wWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        wWWForm.AddField("record", strRecord);
        // The post runs as a coroutine on the CWebManager instance; this method returns at once
        // and the reply goes to ResponseUserRecord.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, new Action<string>(this.ResponseUserRecord), false, 110000, 0f));
    }

    /// <summary>
    /// Callback for the record post; the response text is not read.
    /// </summary>
    private void ResponseUserRecord(string data)
    {
    }

    /// <summary>
    /// Plain read/write pass-through to m_bSendGameCompleteLoading, with no checks or side effects.
    /// </summary>
    public bool bSendGameCompleteLoading
    {
        get
        {
            return this.m_bSendGameCompleteLoading;
        }
        set
        {
            this.m_bSendGameCompleteLoading = value;
        }
    }

    private enum e_GoogleMenu
    {
        achieve,
        leaderboard
    }
}
