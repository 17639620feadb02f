/*
 * Draws one reward row for the map currently selected in CGlobalUI from a stDropSet. It decides
 * whether the drop's condition is met by comparing it with the user's total points for that map
 * type, or with the boss's damage percentage for time maps. It then uses GetDungeonReward, keyed
 * by a type string and the drop index, to tell whether the reward is already claimed, and sets the
 * claim button, clear marks and check marks to match. The claim button is linked to the PvP match
 * UI on PvP maps and to the challenge ready UI on other maps. Up to four item icons come from the
 * item control's dicDropStage entry, and m_lstItem is refilled on every update.
 */
using UnityEngine;
using System.Collections.Generic;

public class CReuseCellUIPVPReward : UIReuseScrollViewCell
{
    /// <summary>
    /// Holds the item ids shown for the current drop set; it is cleared and refilled on every
    /// update.
    /// </summary>
    List<int> m_lstItem = new List<int>();

    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData Data = CellData as CReuseCellData;
        if (null == Data) return;
        m_CellData = Data;
        // iIndex is both the key into dicDropStage and the claim record id, and iCondition is the
        // threshold this row tests.
        stDropSet pDropInfo = Data.data as stDropSet;

        CItemControl pCIDC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        CUI pUI = pCIDC.pUI;
        CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        stMapInfo pMapInfo = pMapControl.GetMapInfo(CSingleton<CGlobalUI>.Instance.iSelectMap);
        // The object that receives EH_btn_reward_one when the claim button is clicked.
        MonoBehaviour pMonoReward = CSingletonMono<CChildChallengeReadyUI>.Instance;
        if (pMapInfo.eType == stMapInfo.e_Type.pvp)
            pMonoReward = CSingletonMono<CChildPvpMatchUI>.Instance;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Only challenge, illusion, boss and time maps set the title; other types, PvP included,
        // leave the label as it was.
        if (stMapInfo.e_Type.challenge == pMapInfo.eType
            || stMapInfo.e_Type.illusion == pMapInfo.eType
            || stMapInfo.e_Type.boss == pMapInfo.eType)
            pUI.EditUILabelText(pUI.SbString("pvp_reward_name", GetIndex()), 20001343);
        else if (stMapInfo.e_Type.time == pMapInfo.eType)
            pUI.EditUILabelText(pUI.SbString("pvp_reward_name", GetIndex()), 20001554);

        // The condition is written plainly first. On time maps it is rewritten with "%" appended
        // (50 becomes "50%"), since that condition is compared with a percentage below.
        pUI.EditUILabelText(pUI.SbString("pvp_reward_explain", GetIndex()), pUI.SbString(pUI.InsertComma(pDropInfo.iCondition.ToString())));
        if (pMapInfo.eType == stMapInfo.e_Type.time)
            pUI.EditUILabelText(pUI.SbString("pvp_reward_explain", GetIndex()), pUI.SbString(pUI.InsertComma(pDropInfo.iCondition.ToString()), "%"));

        // HP ends as the boss's damage percentage on time maps and stays 0 on every other map
        // type. died is the boss's bDied flag.
        int HP = 0;
        bool died = false;
        // Time map records are indexed by usMapNo - 1, so map 1 reads entry 0. Only the first
        // boss-grade monster counts, because the loop breaks on it.
        if (pMapInfo.eType == stMapInfo.e_Type.time && pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1].lstMon.Count != 0)
        {
            for (int i = 0; i < pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1].lstMon.Count; ++i)
            {
                var temp1 = pCardControl.GetCardInfo(pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1].lstMon[i].iIndex);
                if (temp1.eGrade == stCardInfo.e_Grade.boss)
                {
                    // The value is (1 - CalPercent(biMaxHP, biHP)) * 100, rounded by ToHalfAdjust
                    // to zero decimals and cast to int. If CalPercent returns 0.3, HP becomes 70.
                    HP = (int)CDefine.ToHalfAdjust((1f - CDefine.CalPercent(pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1].lstMon[i].biMaxHP, pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1].lstMon[i].biHP)) * 100f , 0);
                    died = pUserInfo.lstDungeonTimeInfo[pMapInfo.usMapNo - 1].lstMon[i].bDied;
                    break;
                }
            }
        }
        // The enum name is the claim key, and time maps add their map number so each time dungeon
        // keeps its own record; map 3 gives "time3".
        string strType = pMapInfo.eType.ToString();
        if (pMapInfo.eType == stMapInfo.e_Type.time)
            strType += pMapInfo.usMapNo.ToString();

        CAdvanceControl pAdv = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
        // For challenge, illusion, boss and PvP maps, the condition is met when the matching user
        // total is at least iCondition. For time maps, a condition of exactly 100 needs the boss
        // to have died, and any other value needs HP >= iCondition; iCondition 50 with HP 70
        // passes.
        if ((stMapInfo.e_Type.challenge == pMapInfo.eType && pDropInfo.iCondition <= pUserInfo.iTotalPointChallenge) ||
            (stMapInfo.e_Type.illusion == pMapInfo.eType && pDropInfo.iCondition <= pUserInfo.iTotalPointIllusion) ||
            (stMapInfo.e_Type.boss == pMapInfo.eType && pDropInfo.iCondition <= pUserInfo.iTotalPointBoss) ||
            (stMapInfo.e_Type.pvp == pMapInfo.eType && pDropInfo.iCondition <= pUserInfo.pPVPInfo.iPoint) ||
            (stMapInfo.e_Type.time == pMapInfo.eType && pDropInfo.iCondition != 100 && pDropInfo.iCondition <= HP) ||
            (stMapInfo.e_Type.time == pMapInfo.eType && pDropInfo.iCondition == 100 && died)) {
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), false);
            // When the reward is met but not yet claimed, the button is enabled and clicking it
            // sends iIndex to the chosen handler. When it is already claimed, the button is
            // disabled and the clear and check marks are shown.
            if (!pUserInfo.GetDungeonReward(strType, pDropInfo.iIndex))
            {
                pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), true);
                pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
                pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);
                pUI.EditButtonLinkScript(pUI.SbString("Btt_get_ok", GetIndex()), pMonoReward, UIButtonMessage.Trigger.OnClick);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_get_ok", GetIndex()), "EH_btn_reward_one", UIButtonMessage.Trigger.OnClick);
                pUI.SetUIData(pUI.SbString("Btt_get_ok", GetIndex()), pDropInfo.iIndex, UIButtonMessage.Trigger.OnClick);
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
            // When the condition is not met, only the not-clear mark stays visible and the button
            // is disabled.
            pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);
            pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), false);
            pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), true);
        }

        m_lstItem.Clear();
        m_lstItem.AddRange(pCIDC.dicDropStage[pDropInfo.iIndex].GetViewDropSet());

        // Four fixed item groups. Groups past the list length are hidden, and items beyond the
        // fourth are never shown.
        for (int seuse_cnt = 0; seuse_cnt < 4; ++seuse_cnt)
        {
            if (seuse_cnt < m_lstItem.Count)
            {
                pUI.ActiveUI(pUI.SbString("ItemGroup0", seuse_cnt + 1, GetIndex()), true);
                CItem.e_Type eItemType = pCIDC.GetItemType(m_lstItem[seuse_cnt]);

                // Each group has twelve image widgets, and only the one whose position equals the
                // item type's numeric value stays active.
                for (byte j = 0; j < 12; ++j)
                    pUI.ActiveUI(pUI.SbString("reward0", seuse_cnt + 1, "_image_", j, GetIndex()), j == (byte)eItemType);

                // The grade sprite is shown for runes only.
                pUI.ActiveUI(pUI.SbString("reward0", seuse_cnt + 1, "_grade", GetIndex()), eItemType == CItem.e_Type.rune);
                // Press and release open and close the item detail through pUI, passing the item
                // id.
                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), pUI, UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                pUI.SetUIData(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), m_lstItem[seuse_cnt], UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), pUI, UIButtonMessage.Trigger.OnRelease);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                pUI.SetUIData(pUI.SbString("Btt_reward0", seuse_cnt + 1, "_element", GetIndex()), m_lstItem[seuse_cnt], UIButtonMessage.Trigger.OnRelease);

                switch (eItemType)
                {
                    // Each typed case sets the icon on its own image_N widget and colors the
                    // rarity frame with GetMasteryColor applied to the item's grade.
                    case CItem.e_Type.rune:
                        stRuneInfo stRune = pCIDC.GetRuneInfo(m_lstItem[seuse_cnt]);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_0", GetIndex()), stRune.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pAdv.GetMasteryColor((byte)stRune.eGrade), false);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_grade", GetIndex()), pUI.SbString("rarity_", (byte)stRune.eGrade));
                        break;
                    case CItem.e_Type.material:
                        stMaterialInfo stMaterial = pCIDC.GetMaterialInfo(m_lstItem[seuse_cnt]);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_1", GetIndex()), stMaterial.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pAdv.GetMasteryColor(stMaterial.btGrade), false);
                        break;
                    case CItem.e_Type.etc:
                        stEtcInfo stEtc = pCIDC.GetEtcInfo(m_lstItem[seuse_cnt]);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_2", GetIndex()), stEtc.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pAdv.GetMasteryColor(stEtc.btGrade), false);
                        break;
                    case CItem.e_Type.part:
                        stPartInfo stPart = pCIDC.GetPartInfo(m_lstItem[seuse_cnt]);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_3", GetIndex()), stPart.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pAdv.GetMasteryColor(stPart.btGrade), false);
                        break;
                    case CItem.e_Type.relic:
                        stRelicInfo stRelic = pCIDC.GetRelicInfo(m_lstItem[seuse_cnt]);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_4", GetIndex()), stRelic.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pAdv.GetMasteryColor(stRelic.btGrade), false);
                        break;
                    case CItem.e_Type.character:
                        stItemChaInfo stItemCha = pCIDC.GetItemChaInfo(m_lstItem[seuse_cnt]);
                        pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_5", GetIndex()), stItemCha.strIcon);
                        pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pAdv.GetMasteryColor(stItemCha.btGrade), false);
                        break;
                    // Group icons can sit in any atlas. Every one of the twelve images whose atlas
                    // holds the sprite (GetUISpriteDataAtlas not null) is activated and set, in
                    // addition to the image already turned on by type.
                    case CItem.e_Type.group:
                        {
                            stGroupInfo stGroup = pCIDC.GetGroupInfo(m_lstItem[seuse_cnt]);
                            pUI.SetColor(pUI.SbString("reward0", seuse_cnt + 1, "_rarity", GetIndex()), pAdv.GetMasteryColor(stGroup.btGrade), false);

                            for (byte j = 0; j < 12; ++j)
                            {
                                if (null != pUI.GetUISpriteDataAtlas(pUI.SbString("reward0", seuse_cnt + 1, "_image_", j, GetIndex()), stGroup.strIcon))
                                {
                                    pUI.ActiveUI(pUI.SbString("reward0", seuse_cnt + 1, "_image_", j, GetIndex()), true);
                                    pUI.EditUISprite(pUI.SbString("reward0", seuse_cnt + 1, "_image_", j, GetIndex()), stGroup.strIcon);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                // The count comes from lstDropItemSet at the same position, so each count pairs
                // with an item by position.
                pUI.EditUILabelText(pUI.SbString("reward0", seuse_cnt + 1, "_num", GetIndex()), pUI.InsertComma(pCIDC.dicDropStage[pDropInfo.iIndex].lstDropItemSet[seuse_cnt].iDropMax.ToString()));
                pUI.EditUILabelText(pUI.SbString("txt_reward_num", GetIndex()), 20000503);
            }
            else
                pUI.ActiveUI(pUI.SbString("ItemGroup0", seuse_cnt + 1, GetIndex()), false);
        }
    }
}
