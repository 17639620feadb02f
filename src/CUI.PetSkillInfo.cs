/*
 * Fills one indexed row of a pet passive-skill panel: every widget name is a fixed prefix plus
 * strIndex, and each call rewrites that row's widgets from the pet, the skill table row and the
 * user's currency. The pet's level decides whether the current menu tier is unlocked, and
 * GetGradeAllSkillPower gives the skill level rLv, which drives the description text, the level
 * labels, the upgrade cost and the stat rows. The cost type from sPetInfo chooses which balance is
 * compared with the cost and which icon is shown. The row is reset first, so later steps only
 * switch on the parts that apply.
 */
using System;
using UnityEngine;

// CUI Class
public partial class CUI : MonoBehaviour
{
/// <summary>
/// strSkill must parse as an int, because int.Parse throws otherwise. A null pPet is allowed and is
/// shown as a locked row with skill level 0. The menu tier is read from CGlobalUI rather than
/// passed in, so the row reflects whichever skill menu is currently selected.
/// </summary>
public void SetPetSkillInfomation(string strIndex, string strSkill,
        stPetInfo sPetInfo, CPet pPet)
{
    // Controller.
    CPetControl ctrPet =
        (CPetControl)CSingleton<CClient>.Instance.Control(
                CControl.EControlID.CI_PET_CONTROL);
    CLanguageControl ctrLang =
        (CLanguageControl)CSingleton<CClient>.Instance.Control(
                CControl.EControlID.CI_LANG_CONTROL);
    CSkillControl ctrSkill =
        (CSkillControl)CSingleton<CClient>.Instance.Control(
                CControl.EControlID.CI_SKILL_CONTROL);

    CUserInfo rInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    // Converts the selected menu into a 1-based tier number. It is compared with the pet's level
    // below and is turned back to 0-based for GetGradeAllSkillPower.
    byte menu = (byte)(CSingleton<CGlobalUI>.Instance.eSkillMenu + 1);

    stSkillPassive sSkill = ctrSkill.GetSkillPassive(int.Parse(strSkill));

    bool enough = false;

    // Initialize.
    ActiveUI("skill_stat_set02" + strIndex, false);
    // Together with the line above, this hides the second and third stat rows. They are shown
    // again at the end only when the skill has iCodeOption2 or iCodeOption3, so a reused row index
    // does not keep rows from a previous skill.
    ActiveUI("skill_stat_set03" + strIndex, false);

    // Start
    ActiveUI("active_skill_fx" + strIndex, false);

    ActiveUI("skill_select" + strIndex, false);

    // A tier unlocks every 10 pet levels. For example, level 25 gives 25/10+1 = 3, so menus 1 to 3
    // are unlocked and menu 4 shows the lock.
    enough = (pPet != null && (int)((pPet.iLevel / 10) + 1) >= menu);
    ActiveUI("Lock_skill" + strIndex, !enough);
    ActiveUI("txt_skill_lock_num" + strIndex, !enough);
    // The lock text's [value] placeholder becomes the tier number, so the player sees which tier
    // is required.
    EditUILabelText("txt_skill_lock_num" + strIndex,
            ctrLang.GetText(20000244).Replace(
                "[value]", menu.ToString()));

    EditUISprite("active_skill" + strIndex, sSkill.strIcon);
    EditUILabelText("txt_skill_detail_type" + strIndex, 20001557);
    ActiveUI("txt_skill_detail_num2" + strIndex, false);

    int rLv = 0;
    // With no pet, rLv stays 0. Labels then read Lv.0, and costs are looked up for level 0.
    if (pPet != null)
        rLv = pPet.GetGradeAllSkillPower(menu - 1);

    EditUILabelText("txt_skill_lv" + strIndex, "Lv." + InsertComma(rLv.ToString()));
    EditUILabelText("txt_skill_level_now_" + strIndex, "Lv." + InsertComma(rLv.ToString()));
    // This next-level label is hidden at max further down and written again only when below max.
    EditUILabelText("txt_skill_level_next_" + strIndex, "Lv." + InsertComma((rLv + 1).ToString()));
    EditUILabelText("txt_skill_detail_name" + strIndex, sSkill.iCodeName);
    // The detail text is first set from the raw comment code. The branches below overwrite it with
    // filled-in placeholders, but a team-party skill without iCodeOption2 keeps this version.
    EditUILabelText("txt_skill_detail_num" + strIndex, sSkill.iCodeComment);

    // Check Next Level
    int iMax = 10;
    // The level cap is fixed at 10 here, so bMax is true once rLv reaches 10. It hides every
    // next-level value and the upgrade button.
    bool bMax = iMax > 0 && rLv >= iMax;

    // For these skills each value grows linearly with level. For example, fBaseValue 1.5 at rLv 3
    // gives [value1] from 4.5 and [value2] from 6.0. The same pattern applies to the increase and
    // mastery pairs in [value3]..[value6].
    if (sSkill.iCodeOption2 > 0) // mm, dm, ca
    {
        if (!bMax)
        {
#region Storm temp
            string k1 = ctrLang.GetText(sSkill.iCodeComment);

            k1 = k1.Replace("[value1]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fBaseValue*rLv,2)
                    .ToString()));
            k1 = k1.Replace("[value2]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fBaseValue*(rLv+1),2)
                    .ToString()));
            k1 = k1.Replace("[value3]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fIncreaseValue*rLv,2)
                    .ToString()));
            k1 = k1.Replace("[value4]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fIncreaseValue*(rLv+1),2)
                    .ToString()));
            k1 = k1.Replace("[value5]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fIncreaseValueMastery*rLv,2)
                    .ToString()));
            k1 = k1.Replace("[value6]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fIncreaseValueMastery*(rLv+1),2)
                    .ToString()));
            EditUILabelText("txt_skill_detail_num" + strIndex, k1);
#endregion
        }
        else
        {
#region Strom temp
            string k1 = ctrLang.GetText(sSkill.iCodeComment);

            k1 = k1.Replace("[value1]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fBaseValue*rLv,2)
                    .ToString()));
            k1 = k1.Replace("[value3]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fIncreaseValue*rLv,2)
                    .ToString()));
            k1 = k1.Replace("[value5]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fIncreaseValueMastery*rLv,2)
                    .ToString()));

            // At max only the current values are filled. The next-value segments are removed only
            // when the text contains exactly " -> [valueN]%", so any other spacing leaves the
            // placeholder visible.
            k1 = k1.Replace(" -> [value2]%", string.Empty);
            k1 = k1.Replace(" -> [value4]%", string.Empty);
            k1 = k1.Replace(" -> [value6]%", string.Empty);

            EditUILabelText("txt_skill_detail_num" + strIndex, k1);
#endregion
        }
    }
    else if (sSkill.eParty != stSkillPassive.e_Party.team
            && sSkill.iCodeOption2 == 0)
    {   // dd, stamina
        // This branch runs only for non-team skills whose iCodeOption2 is exactly 0. Current and
        // next values are fBaseValue plus GetIncrease at rLv-1 and at rLv, so at rLv 0 the current
        // value asks for level -1.
        if (!bMax)
        {
#region storm temp
            string k1 = ctrLang.GetText(sSkill.iCodeComment);

            k1 = k1.Replace("[value1]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fBaseValue
                    + sSkill.GetIncrease(
                        stCharacterInfo.e_Character.lucy, rLv-1),2)
                    .ToString()));
            k1 = k1.Replace("[value2]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fBaseValue
                    + sSkill.GetIncrease(
                        stCharacterInfo.e_Character.lucy, rLv),2)
                    .ToString()));
            EditUILabelText("txt_skill_detail_num" + strIndex, k1);
#endregion
        }
        else
        {
#region storm temp
            string k1 = ctrLang.GetText(sSkill.iCodeComment);
            k1 = k1.Replace("[value1]",
                    InsertComma(
                    CDefine.ToHalfAdjust(sSkill.fBaseValue
                    + sSkill.GetIncrease(
                        stCharacterInfo.e_Character.lucy, rLv-1),2)
                    .ToString()));
            // At max the text is cut at the first "->", keeping everything before it, including
            // any trailing space, so the next-level part disappears.
            if (k1.Contains("->"))
            {
                k1 = k1.Substring(0, k1.IndexOf("->"));
            }
            EditUILabelText("txt_skill_detail_num" + strIndex, k1);
#endregion
        }
    }

    // The pet's buy type decides the currency for the skill upgrade.
    CPetControl.e_PetCostType eType = sPetInfo.iBuytype;

    // The default balance is biReturn, capped at long.MaxValue before parsing so long.Parse cannot
    // overflow. Cost types not handled in the switch keep this balance and the bEnough below.
    long iCash = rInfo.biReturn > long.MaxValue ? long.MaxValue : long.Parse(rInfo.biReturn.ToString());
    long rNeed = ctrSkill.GetSkillCost(sSkill.strLinkCost, rLv);
    // Upgrading needs three things: an unlocked tier, a level below 10, and enough of the chosen
    // currency for GetSkillCost at the current level.
    bool bEnough = enough && rLv < iMax && rInfo.biReturn >= rNeed;

    string k2 = "cash02";
    // Each case swaps in the matching balance, the icon sprite and the affordability check. The
    // item cases count held items by their item ids, and ruby uses GetCash.
    switch (eType)
    {
        case CPetControl.e_PetCostType.guildmedal:
            iCash = rInfo.GetItemCount(899988);
            k2 = "decoration_small";
            bEnough = enough && rLv < iMax && !(rInfo.GetItemCount(899988) < rNeed);
            break;
        case CPetControl.e_PetCostType.honorstone:
            iCash = rInfo.GetItemCount(899992);
            k2 = "material_image00";
            bEnough = enough && rLv < iMax && !(rInfo.GetItemCount(899992) < rNeed);
            break;
        case CPetControl.e_PetCostType.magomarble:
            iCash = rInfo.GetItemCount(899993);
            k2 = "material_image300";
            bEnough = enough && rLv < iMax && !(rInfo.GetItemCount(899993) < rNeed);
            break;
        case CPetControl.e_PetCostType.magotear:
            // magotear keeps the biReturn balance and check from above. Only the icon differs, and
            // the cost label format differs later.
            k2 = "material_image103";
            bEnough = enough && rLv < iMax && rInfo.biReturn >= rNeed;
            break;
        case CPetControl.e_PetCostType.ruby:
            iCash = rInfo.GetCash();
            k2 = "cash02";
            bEnough = enough && rLv < iMax && !(rInfo.GetCash() < rNeed);
            break;
    }

    EditUISprite("image_select_skill" + strIndex, k2);

    // The button is disabled for locked rows, maxed skills, or when the balance is short.
    SetUIButtonEnabled("Btt_upgrade_skill" + strIndex,
            bEnough, false);

    // magotear costs go through InsertAlphabet, and all other cost types are comma-grouped.
    if (eType == CPetControl.e_PetCostType.magotear)
    {
        EditUILabelText("label_upgrade_skill_num" + strIndex,
                InsertAlphabet(rNeed.ToString(),0,false));
    }
    else
    {
        EditUILabelText("label_upgrade_skill_num" + strIndex,
                InsertComma(rNeed.ToString()));
    }

    // The red colour compares only balance with cost. A locked or maxed row can still show a red
    // cost even though the button state is decided by bEnough.
    if (iCash < rNeed)
        SetColor("label_upgrade_skill_num" + strIndex, Color.red, false);
    else
        RevertOriginalColor("label_upgrade_skill_num" + strIndex, false);

    // At max, the upgrade controls, the next-level label and its arrow are hidden, and the max
    // text is shown instead.
    ActiveUI("set_btt_upgrade_skill" + strIndex, !bMax, false);
    ActiveUI("txt_upgrade_skill_max" + strIndex, bMax, false);
    ActiveUI("txt_skill_level_next_" + strIndex, !bMax, false);
    ActiveUI("skill_level_arrow_" + strIndex, !bMax, false);
    if (!bMax)
    {
        EditUILabelText("txt_skill_level_next_" + strIndex,
                "Lv." + InsertComma((rLv+1).ToString()));
    }

    // Option
    ActiveUI("skill_stat_set" + strIndex, enough && sSkill.iCodeOption != 0, false);
    // Level info appears for any unlocked row, but the stat block also needs a nonzero
    // iCodeOption, and the block below runs only under that same condition.
    ActiveUI("skill_level_info" + strIndex, enough, false);
    if (enough && sSkill.iCodeOption != 0)
    {
        ActiveUI("txt_skill_stat_next" + strIndex, !bMax, false);
        ActiveUI("skill_atat_arrow" + strIndex, !bMax, false);
        EditUILabelText("txt_skill_stat" + strIndex, sSkill.iCodeOption);

        // The first stat row uses fBaseValue times the level, the same figure as [value1] and
        // [value2] in the description.
        if (sSkill.iCodeOption2 > 0)   // mm, dm
        {
            EditUILabelText("txt_skill_stat_now" + strIndex,
                    InsertComma(
                        CDefine.ToHalfAdjust(sSkill.fBaseValue * rLv, 2).ToString()) + "%");

            if (!bMax)
            {
                EditUILabelText("txt_skill_stat_next" + strIndex,
                        InsertComma(
                            CDefine.ToHalfAdjust(sSkill.fBaseValue * (rLv + 1), 2).ToString()) + "%");
            }
        }
        else if (pPet != null)  // dd, stamina
        {
            string rPer = "%";
            // For this option type the unit suffix is replaced by language text 10010730 instead
            // of a percent sign.
            if (sSkill.eOptionType == CItem.e_OptionType.timeGoldTimeDecreaseUp)
                rPer = ctrLang.GetText(10010730);

            // Only team, innerTeam and none skills get a current value here. A party skill leaves
            // the previous txt_skill_stat_now text unchanged.
            if (sSkill.eParty == stSkillPassive.e_Party.team
                    || sSkill.eParty == stSkillPassive.e_Party.innerTeam
                    || sSkill.eParty == stSkillPassive.e_Party.none)
            {
                EditUILabelText("txt_skill_stat_now" + strIndex,
                        InsertComma(
                            CDefine.ToHalfAdjust(sSkill.fBaseValue
                                + sSkill.GetIncrease(
                                    stCharacterInfo.e_Character.lucy, rLv - 1), 2).ToString())
                        + rPer);
            }


            if (!bMax)
            {
                // For party, team, innerTeam and none skills, ResetStatsPoint(true, true) is
                // called both before and after the next value is written.
                if (sSkill.eParty == stSkillPassive.e_Party.party ||
                        sSkill.eParty == stSkillPassive.e_Party.team ||
                        sSkill.eParty == stSkillPassive.e_Party.innerTeam ||
                        sSkill.eParty == stSkillPassive.e_Party.none)
                    rInfo.ResetStatsPoint(true, true);

                rPer = "%";
                if (sSkill.eOptionType == CItem.e_OptionType.timeGoldTimeDecreaseUp)
                    rPer = ctrLang.GetText(10010730);

                if (sSkill.eParty == stSkillPassive.e_Party.team
                        || sSkill.eParty == stSkillPassive.e_Party.innerTeam
                        || sSkill.eParty == stSkillPassive.e_Party.none)
                {
                    // The next value uses GetIncrease at rLv, one level above the current value
                    // written earlier.
                    EditUILabelText("txt_skill_stat_next" + strIndex,
                            InsertComma(
                                CDefine.ToHalfAdjust(sSkill.fBaseValue
                                    + sSkill.GetIncrease(
                                        stCharacterInfo.e_Character.lucy, rLv), 2).ToString())
                            + rPer);
                }

                if (sSkill.eParty == stSkillPassive.e_Party.party ||
                        sSkill.eParty == stSkillPassive.e_Party.team ||
                        sSkill.eParty == stSkillPassive.e_Party.innerTeam ||
                        sSkill.eParty == stSkillPassive.e_Party.none)
                    rInfo.ResetStatsPoint(true, true);
            }
        }
        else
        {
            string rPer = "%";
            if (sSkill.eOptionType == CItem.e_OptionType.timeGoldTimeDecreaseUp)
                rPer = ctrLang.GetText(10010730);
        }

        // The second stat row shows fIncreaseValue times the level, matching [value3] and [value4]
        // in the description.
        if (sSkill.iCodeOption2 > 0)
        {
            ActiveUI("skill_stat_set02" + strIndex, true, false);
            ActiveUI("txt_skill_stat_next02" + strIndex, !bMax, false);
            ActiveUI("skill_atat_arrow02" + strIndex, !bMax, false);
            EditUILabelText("txt_skill_stat02" + strIndex, sSkill.iCodeOption2);

            if (sSkill.iCodeOption2 > 0)   // mm, dm
            {
                EditUILabelText("txt_skill_stat_now02" + strIndex,
                        InsertComma(
                            CDefine.ToHalfAdjust(sSkill.fIncreaseValue * rLv, 2).ToString()) + "%");

                if (!bMax)
                {
                    EditUILabelText("txt_skill_stat_next02" + strIndex,
                            InsertComma(
                                CDefine.ToHalfAdjust(sSkill.fIncreaseValue * (rLv + 1), 2).ToString()) + "%");
                }
            }
        }

        // The third stat row shows fIncreaseValueMastery times the level, matching [value5] and
        // [value6]. Its next value is hidden at max like the others.
        if (sSkill.iCodeOption3 > 0)
        {
            ActiveUI("skill_stat_set03" + strIndex, true, false);
            ActiveUI("txt_skill_stat_next03" + strIndex, !bMax, false);
            ActiveUI("skill_atat_arrow03" + strIndex, !bMax, false);
            EditUILabelText("txt_skill_stat03" + strIndex, sSkill.iCodeOption3);

            EditUILabelText("txt_skill_stat_now03" + strIndex,
                    InsertComma(
                        CDefine.ToHalfAdjust(sSkill.fIncreaseValueMastery * rLv, 2).ToString()) + "%");

            if (!bMax)
            {
                EditUILabelText("txt_skill_stat_next03" + strIndex,
                        InsertComma(
                            CDefine.ToHalfAdjust(sSkill.fIncreaseValueMastery * (rLv + 1), 2).ToString()) + "%");
            }
        }
    }
}
}
