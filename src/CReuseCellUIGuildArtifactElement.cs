/*
 * Fills one reusable list cell for a guild relic item and wires its equip checkbox and level-up
 * button to CChildGuildRelicUI. The member's guild grade gates both controls: below elite, the
 * checkbox collider is off and level-up stays disabled. Level-up also needs the shared relic
 * experience count in CGlobalUI to cover the item's need, and the relic must not be at its cap.
 */
using UnityEngine;

public class CReuseCellUIGuildArtifactElement : UIReuseScrollViewCell
{

    public override void UpdateData(IReuseCellData CellData)
    {
        bool bMaxType = true;
        CReuseCellData CellData1 = CellData as CReuseCellData;
        if (null == CellData1)
            return;

        m_CellData = CellData1;
        CItem data = (CItem)CellData1.data;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild pGuild = pUserInfo.pGuild;
        if (null == pGuild)
            return;

        CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSkillControl skillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

        cGuild.cSkill ECSkillInfo = null;

        // The relic-effect skill is looked up only when the guild has a skill set; otherwise it
        // stays null and the scaling below is skipped.
        if (pGuild.pGSkill != null)
        {
            ECSkillInfo = pGuild.pGSkill.GetGuildSkill(cGuildSkillInfo.e_Type.skill_guildreliceffect);
        }

        CUI csUI = langControl.pUI;

        csUI.EditUISprite(csUI.SbString("guild_artifact_element_image", GetIndex()), data.sRelicInfo.strIcon, null);
        csUI.EditUILabelText(csUI.SbString("guild_artifact_element_name", GetIndex()), data.sRelicInfo.iCodeName);
        csUI.EditUILabelText(csUI.SbString("guild_artifact_element_level", GetIndex()), csUI.SbString("Lv.", csUI.InsertComma(data.iItemCount.ToString())));

        csUI.SetColor(csUI.SbString("guild_artifact_element_level", GetIndex()), advanceControl.GetMasteryColor(data.RelricGrade()));
        csUI.SetColor(csUI.SbString("guild_artifact_element_rarity", GetIndex()), advanceControl.GetMasteryColor(data.RelricGrade()));

        csUI.EditUILabelText(csUI.SbString("guild_artifact_element_count", GetIndex()), langControl.GetText(30060001).Replace("[value]", csUI.InsertComma(data.iItemCount.ToString())));

        csUI.EditUILabelText(csUI.SbString("label_upgrade_skill_num", GetIndex()), csUI.SbString(csUI.InsertComma(data.biGuildRelicNeedExp.ToString())));


        // bMaxType is fixed at true, so the cap counts as reached only when the relic has a
        // positive cap and RelricMax() reports true.
        bool bMax = (data.sRelicInfo.iMaxCount > 0 && data.RelricMax() == bMaxType);
        csUI.ActiveUI(csUI.SbString("Label_equip_artifact_max", GetIndex()), bMax);

        // A user missing from the guild's member list keeps the normal grade and gets the
        // non-elite limits.
        cFriend.e_GuildGrade eGrade = cFriend.e_GuildGrade.normal;
        cFriend cFri = pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
        if (cFri != null)
        {
            eGrade = cFri.eGuildGrade;
        }

        // The collider line after this one relies on the enum order: members graded below elite
        // cannot tap the checkbox.
        csUI.SetUICheckbox(csUI.SbString("checkbox_artifact_equip", GetIndex()), data.bTempEquipGuildRelic, false);
        (csUI.GetUI(csUI.SbString("checkbox_artifact_equip", GetIndex())).GetComponent<BoxCollider>() as Collider).enabled = (eGrade < cFriend.e_GuildGrade.elite ? false : true);

        csUI.EditButtonLinkScript(csUI.SbString("Btt_levelup_guild_artifact", GetIndex()), CSingletonMono<CChildGuildRelicUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_levelup_guild_artifact", GetIndex()), "EH_btn_GuildRelic_levelup");
        csUI.SetUIData(csUI.SbString("Btt_levelup_guild_artifact", GetIndex()), data.iItemIndex);

        // E.g. a shared count of 500 against a need of 800 keeps the button disabled even for
        // elite members.
        csUI.SetUIButtonEnabled(csUI.SbString("Btt_levelup_guild_artifact", GetIndex()),
            (CSingleton<CGlobalUI>.Instance.iGuildRelicExpCount >= data.biGuildRelicNeedExp) && (bMax == false) && !(eGrade < cFriend.e_GuildGrade.elite));
        csUI.ActiveUI(csUI.SbString("set_btt_upgrade_skill", GetIndex()), (bMax == false));

        csUI.EditButtonLinkScript(csUI.SbString("checkbox_artifact_equip", GetIndex()), CSingletonMono<CChildGuildRelicUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("checkbox_artifact_equip", GetIndex()), "EH_btn_CheckEquipGuildrelic");
        // The checkbox carries the cell index as its first data and the item as its second.
        csUI.SetUIData(csUI.SbString("checkbox_artifact_equip", GetIndex()), GetIndex());
        csUI.SetUIData2(csUI.SbString("checkbox_artifact_equip", GetIndex()), data);

        float fTempValue = data.sRelicInfo.fOptionValue1;


        if (data.bEquipGuildRelic == false && null != ECSkillInfo)
        {
            cGuildSkillLevelInfo skillLevelInfo = skillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.skill_guildreliceffect, ECSkillInfo.iLevel);
            // The option value is scaled by the skill level's iValue1 as a percent, e.g. 2.0 at
            // 150 becomes 3.0.
            fTempValue = ((fTempValue * skillLevelInfo.iValue1) / 100.0f);
        }



        // Two relic indices put RelricLevelStats() into [value1]; all others use the rounded
        // option value times the item count.
        if (data.sRelicInfo.iIndex == 900042 || data.sRelicInfo.iIndex == 900046)
        {
            string msg = langControl.GetText(data.sRelicInfo.iCodeStats);
            msg = msg.Replace("[value1]", csUI.InsertComma(data.RelricLevelStats().ToString()));
            csUI.EditUILabelText(csUI.SbString("guild_artifact_element_sale", GetIndex()), msg);
        }
        else
        {
            string msg = langControl.GetText(data.sRelicInfo.iCodeStats);
            // E.g. an option value rounding to 1.5 with a count of 4 gives 6.
            msg = msg.Replace("[value1]", csUI.InsertComma((CDefine.ToHalfAdjust(data.sRelicInfo.fOptionValue1, 2) * data.iItemCount).ToString()));

            // Text from the first "->" on is dropped, e.g. "ATK +6 -> +8" keeps "ATK +6 ".
            if (msg.Contains("->"))
            {
                msg = msg.Substring(0, msg.IndexOf("->"));
            }

            csUI.EditUILabelText(csUI.SbString("guild_artifact_element_sale", GetIndex()), msg);
        }


    }
}
