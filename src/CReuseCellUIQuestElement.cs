/*
 * Fills one quest row from the stQuest stored in the cell. It shows the icon, a name and
 * description with placeholders filled in, and the level. It then reads the user's progress record
 * for that quest to show a clamped progress count and bar, a claim button or check mark, and up to
 * three reward icons. The quest type and reward list come from the quest control's copy of the
 * quest looked up by index. If no progress record exists, the method stops once the level is
 * written.
 */
using UnityEngine;
public class CReuseCellUIQuestElement : UIReuseScrollViewCell
{
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData Data = CellData as CReuseCellData;
        if (null == Data) return;
        // Any data that isn't a CReuseCellData returns before anything is drawn.
        m_CellData = Data;
        stQuest stQueest = Data.data as stQuest;
        CAdvanceControl pCAdvControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        CLanguageControl pCLC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CQuestControl pCQC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL) as CQuestControl;
        CItemControl pCIDC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        CUI pUI = pCIDC.pUI;

        pUI.EditUISprite(pUI.SbString("Quest_image", GetIndex()), stQueest.strIcon);

        // If the name text holds "[condition]", the target count is filled in, so "Win
        // [condition]" with a count of 5 becomes "Win 5". If it holds "[value1]", the name text of
        // character iConditionClear1 is filled in instead. Otherwise the label is set straight
        // from the text code.
        if (pCLC.GetText(stQueest.iCodeName).Contains("[condition]"))
            pUI.EditUILabelText(pUI.SbString("Quest_name", GetIndex()), pCLC.GetText(stQueest.iCodeName).Replace("[condition]", stQueest.iConditionCount.ToString()));
        else if (pCLC.GetText(stQueest.iCodeName).Contains("[value1]"))
        {
            CCharacterControl pCTC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
            stCharacterInfo pCharacterInfo = pCTC.GetCharacterInfo(stQueest.iConditionClear1);
            pUI.EditUILabelText(pUI.SbString("Quest_name", GetIndex()), pCLC.GetText(stQueest.iCodeName).Replace("[value1]", pCLC.GetText(pCharacterInfo.iCodeName)));
        }
        else
            pUI.EditUILabelText(pUI.SbString("Quest_name", GetIndex()), stQueest.iCodeName);

        // This block writes Quest_explain; in the "[condition]" case the target count is filled
        // into the description text.
        if (pCLC.GetText(stQueest.iCodeName).Contains("[condition]"))
            pUI.EditUILabelText(pUI.SbString("Quest_explain", GetIndex()), pCLC.GetText(stQueest.iCodeExplain1).Replace("[condition]", stQueest.iConditionCount.ToString()));
        else if (pCLC.GetText(stQueest.iCodeName).Contains("[value1]") && pCLC.GetText(stQueest.iCodeExplain1).Contains("[value2]"))
        {
            CCharacterControl pCTC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
            stCharacterInfo pCharacterInfo = pCTC.GetCharacterInfo(stQueest.iConditionClear1);
            pUI.EditUILabelText(pUI.SbString("Quest_explain", GetIndex()), pCLC.GetText(stQueest.iCodeExplain1).Replace("[value1]", pCLC.GetText(pCharacterInfo.iCodeName)).Replace("[value2]", pUI.InsertComma(stQueest.iConditionCount.ToString())));
        }
        else
            pUI.EditUILabelText(pUI.SbString("Quest_explain", GetIndex()), stQueest.iCodeExplain1);

        // The level is shown with a "Lv." prefix, for example "Lv.12".
        pUI.EditUILabelText(pUI.SbString("Quest_level", GetIndex()), pUI.SbString("Lv.", pUI.InsertComma(stQueest.iLevel.ToString())));

        // The progress record is looked up by quest index. With no record, the method returns and
        // the progress, claim and reward widgets keep whatever they showed before.
        stQuestProcess stProcessInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(stQueest.iIndex);
        if (null == stProcessInfo) return;

        // eQuestType and lstReward come from the quest control's copy, while the target count
        // comes from the cell's stQuest.
        stQuest stQuestInfo = pCQC.GetQuestInfo(stQueest.iIndex);
        int iTargetCount = stQueest.iConditionCount;
        int iProcessCount = stProcessInfo.iProcess;

        // Progress is clamped to the target, so 12 of 10 shows "10 / 10" and the bar stops at
        // full.
        if (iProcessCount > iTargetCount)
            iProcessCount = iTargetCount;

        // Quests of the unvisible type hide the number set. The label beneath it is still written
        // either way.
        pUI.ActiveUI(pUI.SbString("Quest_num_set", GetIndex()), CQuestControl.e_QuestType.unvisible != stQuestInfo.eQuestType);
        pUI.EditUILabelText(pUI.SbString("Quest_num_01", GetIndex()), pUI.SbString(pUI.InsertComma(iProcessCount.ToString()), " / ", pUI.InsertComma(iTargetCount.ToString())));
        // CalPercent takes the target and then the progress, and its result drives the fill amount
        // of the bar sprite.
        float fPer = CDefine.CalPercent(iTargetCount, iProcessCount);
        pUI.EditUISpriteFillAmount(pUI.SbString("sprite_play_monsterHP", GetIndex()), fPer);

        // A cleared quest that is not yet rewarded enables the button, which sends stProcessInfo
        // to RequestQuestItem on the mission mark UI. A cleared and rewarded quest shows the clear
        // and check marks.
        if (stProcessInfo.bClear)
        {
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), false);
            if (false == stProcessInfo.bReward)
            {
                pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), true);
                pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
                pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);
                pUI.EditButtonLinkScript(pUI.SbString("Btt_get_ok", GetIndex()), CSingletonMono<CChildMissionMarkUI>.Instance, UIButtonMessage.Trigger.OnClick);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_get_ok", GetIndex()), "RequestQuestItem", UIButtonMessage.Trigger.OnClick);
                pUI.SetUIData(pUI.SbString("Btt_get_ok", GetIndex()), stProcessInfo, UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), false);
                pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), true);
                pUI.ActiveUI(pUI.SbString("Check", GetIndex()), true);
            }
        }
        else
        {
            // An unfinished quest shows only the not-clear mark and disables the button.
            pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);
            pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), false);
            pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), true);
        }

        // Three fixed reward groups; groups past the reward count are hidden.
        for (int seuse_cnt = 0; seuse_cnt < 3; ++seuse_cnt)
        {
            if (seuse_cnt < stQuestInfo.lstReward.Count)
            {
                pUI.ActiveUI(pUI.SbString("ItemGroup0", seuse_cnt + 1, GetIndex()), true);
                CItem.e_Type eItemType = pCIDC.GetItemType(stQuestInfo.lstReward[seuse_cnt].iRewardIndex);

                // Of the twelve image widgets, only the one whose position matches the item type's
                // numeric value stays active.
                for (byte j = 0; j < 12; ++j)
                    pUI.ActiveUI(pUI.SbString("reward0", seuse_cnt + 1, "_image_", j, GetIndex()), j == (byte)eItemType);

                pUI.ActiveUI(pUI.SbString("reward0", seuse_cnt + 1, "_grade", GetIndex()), eItemType == CItem.e_Type.rune);
                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), pUI, UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                pUI.SetUIData(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), stQuestInfo.lstReward[seuse_cnt].iRewardIndex, UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), pUI, UIButtonMessage.Trigger.OnRelease);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                pUI.SetUIData(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), stQuestInfo.lstReward[seuse_cnt].iRewardIndex, UIButtonMessage.Trigger.OnRelease);

                // Types without a case, group included, set no icon and no rarity color.
                switch (eItemType)
                {
                    case CItem.e_Type.rune:
                        stRuneInfo stRune = pCIDC.GetRuneInfo(stQuestInfo.lstReward[seuse_cnt].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_0", GetIndex()), stRune.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pCAdvControl.GetMasteryColor((byte)stRune.eGrade), false);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_grade", GetIndex()), pUI.SbString("rarity_", (byte)stRune.eGrade));
                        break;
                    case CItem.e_Type.material:
                        stMaterialInfo stMaterial = pCIDC.GetMaterialInfo(stQuestInfo.lstReward[seuse_cnt].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_1", GetIndex()), stMaterial.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pCAdvControl.GetMasteryColor(stMaterial.btGrade), false);
                        break;
                    case CItem.e_Type.etc:
                        stEtcInfo stEtc = pCIDC.GetEtcInfo(stQuestInfo.lstReward[seuse_cnt].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_2", GetIndex()), stEtc.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pCAdvControl.GetMasteryColor(stEtc.btGrade), false);
                        break;
                    case CItem.e_Type.part:
                        stPartInfo stPart = pCIDC.GetPartInfo(stQuestInfo.lstReward[seuse_cnt].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_3", GetIndex()), stPart.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pCAdvControl.GetMasteryColor(stPart.btGrade), false);
                        break;
                    case CItem.e_Type.relic:
                        stRelicInfo stRelic = pCIDC.GetRelicInfo(stQuestInfo.lstReward[seuse_cnt].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_4", GetIndex()), stRelic.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pCAdvControl.GetMasteryColor(stRelic.btGrade), false);
                        break;
                    case CItem.e_Type.character:
                        stItemChaInfo stItemCha = pCIDC.GetItemChaInfo(stQuestInfo.lstReward[seuse_cnt].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_5", GetIndex()), stItemCha.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pCAdvControl.GetMasteryColor(stItemCha.btGrade), false);
                        break;
                    default:
                        break;
                }

                // The reward count is shown comma formatted, and the shared count caption is
                // written again for each reward that is shown.
                pUI.EditUILabelText(pUI.SbString("reward0", seuse_cnt + 1, "_num", GetIndex()), pUI.InsertComma(stQuestInfo.lstReward[seuse_cnt].iRewardCount.ToString()));
                pUI.EditUILabelText(pUI.SbString("txt_reward_num", GetIndex()), 20000503);
            }
            else
                pUI.ActiveUI(pUI.SbString("ItemGroup0", seuse_cnt + 1, GetIndex()), false);

        }
    }

}
