/*
 * Fills one skill slot of the skill screen from either an active skill (key starting with 'a') or
 * a passive skill. Every UI element name gets the strIndex suffix, so one method can serve several
 * slots. It reads the client's character, language and skill controls and compares the character's
 * grade with the selected skill menu to decide whether the slot is open. It then writes the icon,
 * level, upgrade cost, affordability and max-level state. Detail text comes from language
 * templates whose [valueN] placeholders are filled with rounded numbers, and up to three stat rows
 * show current and next-level values. For several passives the next value comes from raising the
 * skill level on the character, recomputing stats, reading them and then restoring the level, so
 * those calls must stay paired.
 */
using System;
using UnityEngine;
using ScottGarland;

public partial class CUI : MonoBehaviour
{
    /// <summary>
    /// strSkill is either "a" plus an active skill index or a bare passive skill index, and it
    /// decides which of the two large branches runs. pCharacter may be null; the code then falls
    /// back to values computed from sCharacterInfo through the character control, and the slot
    /// always counts as not open.
    /// </summary>
    public void SetSkillInfomation(string strIndex, string strSkill, stCharacterInfo sCharacterInfo, CCharacter pCharacter)
    {
        // Each control is looked up from the CClient singleton on every call and cast to its
        // concrete type, so a control registered under a different ID would fail at the cast.
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Required grade for the selected skill menu is the menu value plus one. For example, menu
        // value 0 needs grade 1 and menu value 2 needs grade 3. The same number is put into the
        // lock text through the [value] placeholder.
        byte btGrade = (byte)(CSingleton<CGlobalUI>.Instance.eSkillMenu + 1);

        // The second and third stat rows are hidden first, because only some branches below switch
        // them back on. Without this, a slot reused for another skill would keep rows left over
        // from the previous skill.
        ActiveUI("skill_stat_set02" + strIndex, false, false);
        ActiveUI("skill_stat_set03" + strIndex, false, false);

        EditUISprite("image_select_skill" + strIndex, "material_image103", null);
        // Only the first character is tested, so an empty strSkill throws here before either
        // branch runs.
        if(strSkill[0].Equals('a'))
        {
            // Substring(1, Length - 1) drops the leading 'a' and parses the rest. For example,
            // "a12" looks up active skill 12. Text that is not a number makes int.Parse throw.
            stSkillInfo sInfo = pSkillControl.GetSkillInfo(int.Parse(strSkill.Substring(1, strSkill.Length - 1)));

            // The selection effect and the select frame are turned off for every refresh, whatever
            // skill is shown.
            ActiveUI("active_skill_fx" + strIndex, false, false);
            ActiveUI("skill_select"+strIndex, false, false);

            // Set Locked
            bool isLocked = pCharacter != null && pCharacter.btGrade >= btGrade;
            
            // isLocked is true when a character is present and its btGrade reaches the required
            // grade, which means the lock icon and lock text are shown only while it is false.
            // Every block guarded by isLocked below can therefore rely on pCharacter being
            // non-null.
            ActiveUI("Lock_skill" + strIndex, !isLocked, false);
            ActiveUI("txt_skill_lock_num" + strIndex, !isLocked, false);
            EditUILabelText("txt_skill_lock_num" + strIndex, pLanguageControl.GetText(20000244).Replace("[value]",btGrade.ToString()));

            EditUISprite("active_skill" + strIndex, sInfo.strIcon, null);
            EditUILabelText("txt_skill_detail_type" + strIndex, sInfo.iTypeCode);
            // The secondary detail line is shown only for skills invoked as skillafter, and never
            // for the sparta3 type.
            ActiveUI("txt_skill_detail_num2" + strIndex, sInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter && sInfo.eType != stSkillInfo.e_Type.sparta3, false);

            // Defaults used when no character is given: level 0, mastery 1, master rank 0, no
            // weapon bonus. With these, cost and max level are looked up as for a fresh skill.
            byte btMastery = 1;
            byte btMasterRank = 0;
            int iLevel = 0;
            BigInteger biAttack = 0;
            float weapon = 0.0f;
           
            if(pCharacter != null)
            {
                // The level comes from the character's active skill power for this index. The
                // weapon value is the character's skillAttackIncrease option, and it is later
                // added into the attack percentage.
                iLevel = pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, sInfo.iIndex);
                biAttack = pCharacter.pPlayerInfo.biAttack;
                btMastery = pCharacter.btMastery;
                btMasterRank = pCharacter.btMasterRank;
                weapon = pCharacter.GetOptionStats(CItem.e_OptionType.skillAttackIncrease,true);
            }
            else
            {
                // Without a character, the base attack is computed from the user info and the
                // character index through the character control, and the weapon bonus stays 0.
                biAttack = pCharacterControl.GetStats(pUserInfo, sCharacterInfo.iIndex , 1, 1, CItem.e_OptionType.attackIncrease, 0.0f, 0.0f, CItem.e_ItemPart.none, 0);
            }

            // The same level text goes to both the slot header and the "now" side of the level
            // comparison.
            EditUILabelText("txt_skill_lv" + strIndex, "Lv." + InsertComma(iLevel.ToString()));
            EditUILabelText("txt_skill_level_now_" + strIndex, "Lv." + InsertComma(iLevel.ToString()));

            // The name and the raw skill text code are set first. The invoke-type branches below
            // may overwrite the detail label with a filled template.
            EditUILabelText("txt_skill_detail_name" + strIndex, sInfo.iNameCode);
            EditUILabelText("txt_skill_detail_num" + strIndex, sInfo.iSkillCode);

            // The attackpercent, hitpercent and attackMotion types fill [value1] with the invoke
            // percent increase at the current level, rounded through CDefine.ToHalfAdjust with 2
            // as its digits argument. These types add no base value here.
            if (sInfo.eInvokeType == stSkillInfo.e_InvokeType.attackpercent ||
                sInfo.eInvokeType == stSkillInfo.e_InvokeType.hitpercent ||
                sInfo.eInvokeType == stSkillInfo.e_InvokeType.attackMotion)
            {
                
                string strText = pLanguageControl.GetText(sInfo.iSkillCode);
                strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.GetInvokePercentIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()));
                EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                // The ashe7 and dami7 types also fill [value2] from the first entry of lstLevel,
                // rounded with 0 digits. If lstLevel is empty, the label keeps the text already
                // written with [value2] unreplaced.
                if (sInfo.eType == stSkillInfo.e_Type.ashe7 || sInfo.eType == stSkillInfo.e_Type.dami7)
                {
                    if (sInfo.lstLevel.Count > 0)
                    {
                        stSkillLevel sLevel = sInfo.lstLevel[0];
                        strText = strText.Replace("[value2]", InsertComma(CDefine.ToHalfAdjust(sLevel.fAttackAddDamage, 0).ToString()));
                        EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                    }
                }
            }
            else if (sInfo.eInvokeType == stSkillInfo.e_InvokeType.stageStart ||
                sInfo.eInvokeType == stSkillInfo.e_InvokeType.dieTeam ||
                sInfo.eInvokeType == stSkillInfo.e_InvokeType.die ||
                sInfo.eInvokeType == stSkillInfo.e_InvokeType.allattack)
            {
                // The stageStart, dieTeam, die and allattack types show the base value plus the
                // level increase in [value]. For example, fBaseValue 5 with an increase of 2.5
                // gives "7.5".
                string strText = pLanguageControl.GetText(sInfo.iSkillCode);
                strText = strText.Replace("[value]",InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter,iLevel),2).ToString()));
                EditUILabelText("txt_skill_detail_num" + strIndex, strText);
            }
            else if (sInfo.eType == stSkillInfo.e_Type.sparta3)
            {
                // For sparta3 only the increase, without fBaseValue, goes into [value1].
                string strText = pLanguageControl.GetText(sInfo.iSkillCode);
                strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()));
                EditUILabelText("txt_skill_detail_num" + strIndex, strText);
            }

            // The upgrade cost is read from the skill's cost link at the current level, and the
            // level cap from the mastery entry for the character's mastery and rank. The cap is
            // indexed by the raw menu value, not by btGrade.
            Int64 i64Cost = pSkillControl.GetSkillCost(sInfo.strLinkCost, iLevel);
            stMastery sMastery = pSkillControl.GetMasteryInfo(btMastery, btMasterRank);
            int iMaxLevel = sMastery.GetSkillMax((byte)CSingleton<CGlobalUI>.Instance.eSkillMenu);
            
            // The upgrade button is enabled only when the slot is open, the level is below the cap
            // and biReturn covers the cost. For example, level 4, cap 10, cost 500 and biReturn
            // 600 enable it; a cap of 0 always leaves it disabled.
            bool isCash = isLocked && iLevel < iMaxLevel && pUserInfo.biReturn >= i64Cost;
            SetUIButtonEnabled("Btt_upgrade_skill" + strIndex, isCash, false);

            // The cost label is always written. It turns red when biReturn is below the cost and
            // otherwise returns to its original colour, so a slot reused after a failed check does
            // not stay red.
            EditUILabelText("label_upgrade_skill_num" + strIndex, InsertAlphabet(i64Cost.ToString(), 0,false));

            if(pUserInfo.biReturn < i64Cost)
            {
                SetColor("label_upgrade_skill_num" + strIndex, Color.red, false);
            }
            else
            {
                RevertOriginalColor("label_upgrade_skill_num" + strIndex, false);
            }

            // isNext means the cap has been reached. A cap of 0 never counts as reached, so the
            // upgrade set stays visible, although the button above is disabled.
            bool isNext = iMaxLevel > 0 && iLevel >= iMaxLevel;
            // At the cap, the upgrade button set, the next-level text and the arrow are hidden and
            // the max text is shown instead; otherwise the reverse.
            ActiveUI("set_btt_upgrade_skill" + strIndex, !isNext, false);
            ActiveUI("txt_upgrade_skill_max" + strIndex, isNext, false);
            ActiveUI("txt_skill_level_next_" + strIndex, !isNext, false);
            ActiveUI("skill_level_arrow_" + strIndex, !isNext, false);

            if (!isNext)
            {
                EditUILabelText("txt_skill_level_next_" + strIndex, "Lv." + InsertComma((iLevel + 1).ToString()));
            }

            // The stat row and the level info are shown only for an open slot, and all stat values
            // below are computed only then.
            ActiveUI("skill_stat_set" + strIndex, isLocked, false);
            ActiveUI("skill_level_info" + strIndex, isLocked, false);

            if(isLocked)
            {
                ActiveUI("txt_skill_stat_next" + strIndex, !isNext, false);
                ActiveUI("skill_atat_arrow"+strIndex, !isNext, false);
                // The first row's caption comes from iCodeOption. The following branches choose
                // how its current and next values are formatted, by invoke type and option code.
                EditUILabelText("txt_skill_stat" + strIndex, sInfo.iCodeOption);

                // For the cooltime, skillafter, stageStart, dieTeam, die and allattack types, the
                // current value uses iLevel and the next value uses iLevel + 1.
                if(sInfo.eInvokeType == stSkillInfo.e_InvokeType.cooltime ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.stageStart ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.dieTeam ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.die ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.allattack)
                {
                    // The whole condition holds only when the invoke type is skillafter and
                    // iCodeOption is 20000406. The value is then shown as base plus increase
                    // followed by the text of code 10010730.
                    if((((sInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter ||
                        sInfo.eInvokeType == stSkillInfo.e_InvokeType.die) && 
                        sInfo.iCodeOption == 20000406) && 
                        sInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter) && 
                        sInfo.iCodeOption != 20000050)
                    {
                        EditUILabelText("txt_skill_stat_now" + strIndex, CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString() + pLanguageControl.GetText(10010730));
                        if (!isNext)
                        {
                            EditUILabelText("txt_skill_stat_next" + strIndex, CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel + 1), 2).ToString() + pLanguageControl.GetText(10010730));
                        }
                    }
                    else if (((((sInfo.eInvokeType == stSkillInfo.e_InvokeType.stageStart ||
                        sInfo.eInvokeType == stSkillInfo.e_InvokeType.dieTeam) ||
                        sInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter) &&
                        sInfo.iCodeOption == 10000005) ||
                        (sInfo.eInvokeType == stSkillInfo.e_InvokeType.allattack && sInfo.iCodeOption == 10000006)) ||
                        (sInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter && sInfo.iCodeOption == 20000050))
                    {
                        EditUILabelText("txt_skill_stat_now" + strIndex, CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString() + "%");
                        if (!isNext)
                        {
                            EditUILabelText("txt_skill_stat_next" + strIndex, CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel + 1), 2).ToString() + "%");
                        }
                    }
                    else
                    {
                        // Any other case shows an attack amount. The summed percentage is
                        // multiplied by 100, rounded to an integer, multiplied with the attack and
                        // divided by 10000, so two decimals survive before the integer division
                        // truncates. For example, attack 1000 and a sum of 150.25 give 15025, then
                        // 15025000 / 10000 = 1502.
                        BigInteger biPer = biAttack * (int)CDefine.ToHalfAdjust((weapon + sInfo.fWeaponPer + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel)) * 100, 0) / 10000;
                        EditUILabelText("txt_skill_stat_now" + strIndex, InsertAlphabet(biPer.ToString(), 2, false));
                        if (!isNext)
                        {
                            // The same formula with the level increase taken at iLevel + 1. It is
                            // written only while the cap is not reached.
                            BigInteger biPerfect = biAttack * (int)CDefine.ToHalfAdjust((weapon + sInfo.fWeaponPer + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel + 1)) * 100, 0) / 10000;
                            EditUILabelText("txt_skill_stat_next" + strIndex, InsertAlphabet(biPerfect.ToString(), 2, false));
                        }
                    }
                }
                else if(sInfo.eInvokeType == stSkillInfo.e_InvokeType.attackpercent ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.hitpercent ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.attackMotion)
                {
                    // The fighter7 type shows the attack amount in the first row, like the
                    // fallback case above, and puts its invoke chance into the detail text.
                    if(sInfo.eType == stSkillInfo.e_Type.fighter7)
                    {
                        BigInteger biPer = biAttack * (int)CDefine.ToHalfAdjust((weapon + sInfo.fWeaponPer + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel)) * 100, 0) / 10000;
                        EditUILabelText("txt_skill_stat_now" + strIndex, InsertAlphabet(biPer.ToString(), 2, false));
                        if (!isNext)
                        {
                            BigInteger biPerfect = biAttack * (int)CDefine.ToHalfAdjust((weapon + sInfo.fWeaponPer + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel + 1)) * 100, 0) / 10000;
                            EditUILabelText("txt_skill_stat_next" + strIndex, InsertAlphabet(biPerfect.ToString(), 2, false));
                        }
                                                    
                        string strText = pLanguageControl.GetText(sInfo.iSkillCode);
                        // [value1] is fInvokePercent plus the invoke percent increase at iLevel -
                        // 1, so the text matches the current level of the other rows in this
                        // group.
                        strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fInvokePercent + sInfo.GetInvokePercentIncrease(sCharacterInfo.eCharacter, iLevel-1), 2).ToString()));
                        EditUILabelText("txt_skill_detail_num" + strIndex, strText);

                        // A positive iCodeOption2 turns on the second row with its own caption,
                        // its own next arrow and its own next text.
                        if (sInfo.iCodeOption2 > 0)
                        {
                            ActiveUI("skill_stat_set02" + strIndex, true, false);
                            ActiveUI("txt_skill_stat_next02" + strIndex, !isNext, false);
                            ActiveUI("skill_atat_arrow02" + strIndex, !isNext, false);
                            EditUILabelText("txt_skill_stat02" + strIndex, sInfo.iCodeOption2);

                            // The second row reads the character's stored level data for this
                            // skill. It adds the level increase to fAttackInterval and shows the
                            // result as a percent.
                            stSkillLevel aLevel = pCharacter.GetSkillLevel(sInfo.iIndex);
                            EditUILabelText("txt_skill_stat_now02" + strIndex, InsertComma(CDefine.ToHalfAdjust(aLevel.fAttackInterval + aLevel.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1),2).ToString()) + "%");
                            if(!isNext)
                            {
                                EditUILabelText("txt_skill_stat_next02" + strIndex, InsertComma(CDefine.ToHalfAdjust(aLevel.fAttackInterval + aLevel.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()) + "%");
                            }
                        }
                    }
                    else
                    {
                        // The remaining types in this group show the invoke chance itself as the
                        // first row, as a percent.
                        EditUILabelText("txt_skill_stat_now" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fInvokePercent + sInfo.GetInvokePercentIncrease(sCharacterInfo.eCharacter, iLevel-1), 2).ToString()) + "%");
                        if (!isNext)
                        {
                            EditUILabelText("txt_skill_stat_next" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fInvokePercent + sInfo.GetInvokePercentIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()) + "%");
                        }

                        // The detail template is filled again with the same current-level value as
                        // the first row, so both places show the same number.
                        string strText = pLanguageControl.GetText(sInfo.iSkillCode);
                        strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fInvokePercent + sInfo.GetInvokePercentIncrease(sCharacterInfo.eCharacter, iLevel-1), 2).ToString()));
                        EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                        // As in the earlier detail branch, ashe7 and dami7 also fill [value2] from
                        // the first lstLevel entry. Nothing is replaced if that list is empty.
                        if (sInfo.eType == stSkillInfo.e_Type.ashe7 || sInfo.eType == stSkillInfo.e_Type.dami7)
                        {
                            if (sInfo.lstLevel.Count > 0)
                            {
                                stSkillLevel sLevel = sInfo.lstLevel[0];
                                strText = strText.Replace("[value2]", InsertComma(CDefine.ToHalfAdjust(sLevel.fAttackAddDamage, 0).ToString()));
                                EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                            }
                        }
                    }
                }
                else if(sInfo.eInvokeType == stSkillInfo.e_InvokeType.fury ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.hitStateTime ||
                    sInfo.eInvokeType == stSkillInfo.e_InvokeType.stune)
                {
                    EditUILabelText("txt_skill_stat_now" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1), 2).ToString()) + "%");
                    if (!isNext)
                    {
                        EditUILabelText("txt_skill_stat_next" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()) + "%");
                    }

                    // The second row is shown whenever iCodeOption2 is positive, but its values
                    // are written only for fury and hitStateTime. For stune only the caption is
                    // set here.
                    if (sInfo.iCodeOption2 > 0)
                    {
                        ActiveUI("skill_stat_set02" + strIndex, true, false);
                        ActiveUI("txt_skill_stat_next02" + strIndex, !isNext, false);
                        ActiveUI("skill_atat_arrow02" + strIndex, !isNext, false);
                        EditUILabelText("txt_skill_stat02" + strIndex, sInfo.iCodeOption2);

                        if (sInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
                        {
                            // For fury the second row shows only the increase from the character's
                            // stored level data, without a base value.
                            stSkillLevel aLevel = pCharacter.GetSkillLevel(sInfo.iIndex);
                            EditUILabelText("txt_skill_stat_now02" + strIndex, InsertComma(CDefine.ToHalfAdjust(aLevel.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1), 2).ToString()) + "%");
                            if (!isNext)
                            {
                                EditUILabelText("txt_skill_stat_next02" + strIndex, InsertComma(CDefine.ToHalfAdjust(aLevel.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()) + "%");
                            }
                        }
                        else if(sInfo.eInvokeType == stSkillInfo.e_InvokeType.hitStateTime)
                        {
                            // For hitStateTime the second row repeats the first row's formula.
                            EditUILabelText("txt_skill_stat_now02" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1), 2).ToString()) + "%");
                            if (!isNext)
                            {
                                EditUILabelText("txt_skill_stat_next02" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel),2).ToString())+"%");
                            }
                        }                              
                    }
                }
            }
        }
        else
        {
            // Passive keys have no prefix and are parsed whole. For example, "12" looks up passive
            // skill 12.
            stSkillPassive sInfo = pSkillControl.GetSkillPassive(int.Parse(strSkill));

            ActiveUI("active_skill_fx" + strIndex, false, false);
            ActiveUI("skill_select" + strIndex, false, false);

            // Set Locked
            bool isLocked = pCharacter != null && pCharacter.btGrade >= btGrade;

            ActiveUI("Lock_skill" + strIndex, !isLocked, false);
            ActiveUI("txt_skill_lock_num" + strIndex, !isLocked, false);
            EditUILabelText("txt_skill_lock_num" + strIndex, pLanguageControl.GetText(20000244).Replace("[value]", btGrade.ToString()));

            EditUISprite("active_skill" + strIndex, sInfo.strIcon, null);
            // All passives use the fixed type text code 20001557 and never show the secondary
            // detail line.
            EditUILabelText("txt_skill_detail_type" + strIndex, 20001557);
            ActiveUI("txt_skill_detail_num2" + strIndex, false, false);

            byte btMastery = 1;
            byte btMasterRank = 0;
            int iLevel = 0;

            if (pCharacter != null)
            {
                // The level comes from the character's passive skill power for this index. Mastery
                // and rank default to 1 and 0 without a character.
                iLevel = pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sInfo.iIndex);
                btMastery = pCharacter.btMastery;
                btMasterRank = pCharacter.btMasterRank;
            }

            EditUILabelText("txt_skill_lv" + strIndex, "Lv." + InsertComma(iLevel.ToString()));

            EditUILabelText("txt_skill_level_now_" + strIndex, "Lv." + InsertComma(iLevel.ToString()));
            // The next-level text is written here unconditionally and written again further down.
            // It is hidden there when the cap is reached.
            EditUILabelText("txt_skill_level_next_" + strIndex, "Lv." + InsertComma((iLevel+1).ToString()));
            EditUILabelText("txt_skill_detail_name" + strIndex, sInfo.iCodeName);
            EditUILabelText("txt_skill_detail_num" + strIndex, sInfo.iCodeComment);
            // The cap is looked up exactly as for active skills. isNext and the cost check below
            // depend on it.
            stMastery sMastery = pSkillControl.GetMasteryInfo(btMastery, btMasterRank);
            int iMaxLevel = sMastery.GetSkillMax((byte)CSingleton<CGlobalUI>.Instance.eSkillMenu);
            bool isNext = iMaxLevel > 0 && iLevel >= iMaxLevel;
            // A positive iCodeOption2 fills a multi-value template. For hpdefenceIncrease,
            // [value1] and [value2] hold base plus increase at iLevel - 1 and iLevel.
            if (sInfo.iCodeOption2 > 0)
            {
                if (!isNext)
                {
                    if(sInfo.eOptionType == CItem.e_OptionType.hpdefenceIncrease)
                    {
                        string strText = pLanguageControl.GetText(sInfo.iCodeComment);
                        strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel-1), 2).ToString()));
                        strText = strText.Replace("[value2]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()));
                        EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                    }
                    else
                    {
                        // Other passives scale linearly with the level: [value1]/[value2] use
                        // fBaseValue, [value3]/[value4] fIncreaseValue and [value5]/[value6]
                        // fIncreaseValueMastery, each at iLevel and iLevel + 1. For example,
                        // fBaseValue 0.5 at level 4 gives 2 and 2.5.
                        string strText = pLanguageControl.GetText(sInfo.iCodeComment);
                        strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue * iLevel, 2).ToString()));
                        strText = strText.Replace("[value2]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue * (iLevel + 1), 2).ToString()));
                        strText = strText.Replace("[value3]", InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValue * iLevel, 2).ToString()));
                        strText = strText.Replace("[value4]", InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValue * (iLevel + 1), 2).ToString()));
                        strText = strText.Replace("[value5]", InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValueMastery * iLevel, 2).ToString()));
                        strText = strText.Replace("[value6]", InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValueMastery * (iLevel + 1), 2).ToString()));
                        EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                    }
                }
                else
                {
                    // At the cap, only current values are filled in. Each literal " -> [valueN]%"
                    // segment is cut from the template, so the text shows no next value. A
                    // template written differently would keep its placeholder.
                    if (sInfo.eOptionType == CItem.e_OptionType.hpdefenceIncrease)
                    {
                        string strText = pLanguageControl.GetText(sInfo.iCodeComment);
                        strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1), 2).ToString()));
                        strText = strText.Replace(" -> [value2]%", "");
                        EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                    }
                    else
                    {
                        string strText = pLanguageControl.GetText(sInfo.iCodeComment);
                        strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue * iLevel, 2).ToString()));
                        strText = strText.Replace("[value3]", InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValue * iLevel, 2).ToString()));
                        strText = strText.Replace("[value5]", InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValueMastery * iLevel, 2).ToString()));
                        strText = strText.Replace(" -> [value2]%","");
                        strText = strText.Replace(" -> [value4]%", "");
                        strText = strText.Replace(" -> [value6]%", "");
                        EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                    }
                }
            }
            else if(sInfo.eParty != stSkillPassive.e_Party.team && sInfo.iCodeOption2 == 0)
            {
                if (!isNext)
                {
                    string strText = pLanguageControl.GetText(sInfo.iCodeComment);
                    strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1), 2).ToString()));
                    strText = strText.Replace("[value2]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()));
                    EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                }
                else
                {
                    // At the cap, the template is cut before its first "->", so only the current
                    // value remains. Templates without that marker are shown whole.
                    string strText = pLanguageControl.GetText(sInfo.iCodeComment);
                    strText = strText.Replace("[value1]", InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1), 2).ToString()));
                    if(strText.Contains("->"))
                    {
                        strText = strText.Substring(0, strText.IndexOf("->"));
                    }
                    EditUILabelText("txt_skill_detail_num" + strIndex, strText);
                }
            }

            // Same cost, colour and affordability logic as for active skills, using the passive's
            // own cost link.
            Int64 i64Cost = pSkillControl.GetSkillCost(sInfo.strLinkCost, iLevel);
            bool isCash = isLocked && iLevel < iMaxLevel && pUserInfo.biReturn >= i64Cost;
            SetUIButtonEnabled("Btt_upgrade_skill" + strIndex, isCash, false);

            EditUILabelText("label_upgrade_skill_num" + strIndex, InsertAlphabet(i64Cost.ToString(),0,false));

            if (pUserInfo.biReturn < i64Cost)
            {
                SetColor("label_upgrade_skill_num" + strIndex, Color.red, false);
            }
            else
            {
                RevertOriginalColor("label_upgrade_skill_num" + strIndex, false);
            }

            ActiveUI("set_btt_upgrade_skill" + strIndex, !isNext, false);
            ActiveUI("txt_upgrade_skill_max" + strIndex, isNext, false);
            ActiveUI("txt_skill_level_next_" + strIndex, !isNext, false);
            ActiveUI("skill_level_arrow_" + strIndex, !isNext, false);

            if (!isNext)
            {
                EditUILabelText("txt_skill_level_next_" + strIndex, "Lv." + InsertComma((iLevel + 1).ToString()));
            }

            // Unlike active skills, the stat row also needs a non-zero iCodeOption, so passives
            // without a first option show only the level info.
            ActiveUI("skill_stat_set" + strIndex, isLocked && sInfo.iCodeOption != 0, false);
            ActiveUI("skill_level_info" + strIndex, isLocked, false);

            if(isLocked && sInfo.iCodeOption != 0)
            {
                ActiveUI("txt_skill_stat_next" + strIndex, !isNext, false);
                ActiveUI("skill_atat_arrow"+strIndex, !isNext, false);
                EditUILabelText("txt_skill_stat" + strIndex, sInfo.iCodeOption);
                
                // A positive iCodeOption2 shows the first row either as an absolute HP stat
                // (hpdefenceIncrease) or as fBaseValue times the level.
                if (sInfo.iCodeOption2 > 0)
                {
                    if (sInfo.eOptionType == CItem.e_OptionType.hpdefenceIncrease)
                    {
                        // The current HP value is read from the character's player info, formatted
                        // through InsertAlphabet with 2.
                        BigInteger biHp = pCharacter.pPlayerInfo.GetStats(CItem.e_OptionType.hpIncrease);
                        EditUILabelText("txt_skill_stat_now" + strIndex, InsertAlphabet(biHp.ToString(),2,false));

                        if (!isNext)
                        {
                            // To preview the next level, the skill power is raised by one and
                            // stats are recomputed. Party, team and innerTeam passives are
                            // recomputed through the user info, other passives only on this
                            // character. The new HP is read, then the level is restored and stats
                            // are recomputed again. Skipping the restore would leave the character
                            // at the previewed level.
                            pCharacter.SetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sInfo.iIndex, iLevel + 1);
                            if (sInfo.eParty == stSkillPassive.e_Party.party ||
                                sInfo.eParty == stSkillPassive.e_Party.team ||
                                sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                            {
                                pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
                            }
                            else
                            {
                                pCharacter.ResetStatsPoint(false, true, true, e_TeamType.none);
                            }
                            biHp = pCharacter.pPlayerInfo.GetStats(CItem.e_OptionType.hpIncrease);
                            EditUILabelText("txt_skill_stat_next" + strIndex, InsertAlphabet(biHp.ToString(), 2, false));
                            pCharacter.SetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sInfo.iIndex, iLevel);

                            if (sInfo.eParty == stSkillPassive.e_Party.party ||
                               sInfo.eParty == stSkillPassive.e_Party.team ||
                               sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                            {
                                pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
                            }
                            else
                            {
                                pCharacter.ResetStatsPoint(false, true, true, e_TeamType.none);
                            }
                        }
                    }
                    else
                    {
                        // The linear case: fBaseValue times the level as a percent. For example,
                        // 0.5 at level 4 shows 2%, and 2.5% for the next level.
                        EditUILabelText("txt_skill_stat_now" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue * iLevel,2).ToString()) + "%");
                        if (!isNext)
                        {
                            EditUILabelText("txt_skill_stat_next" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue * (iLevel + 1), 2).ToString()) + "%");
                        }
                    }
                }
                else
                {
                    // For these six option types the row shows an absolute stat total through
                    // InsertAlphabet. All other option types show a rounded percentage.
                    bool isStats =  (sInfo.eOptionType == CItem.e_OptionType.attackIncrease ||
                                     sInfo.eOptionType == CItem.e_OptionType.defenceIncrease ||
                                     sInfo.eOptionType == CItem.e_OptionType.hpIncrease ||
                                     sInfo.eOptionType == CItem.e_OptionType.attackTraining ||
                                     sInfo.eOptionType == CItem.e_OptionType.defenceTraining ||
                                     sInfo.eOptionType == CItem.e_OptionType.hpTraining);

                    if (pCharacter != null)
                    {
                        if(isStats)
                        {
                            BigInteger stats = pCharacter.pPlayerInfo.GetStats(sInfo.eOptionType);
                            EditUILabelText("txt_skill_stat_now" + strIndex, InsertAlphabet(stats.ToString(),2,false));
                        }
                        else
                        {
                            // Only timeGoldTimeDecreaseUp uses the text of code 10010730 as suffix
                            // instead of "%".
                            string strPer = "%";
                            if(sInfo.eOptionType == CItem.e_OptionType.timeGoldTimeDecreaseUp)
                            {
                                strPer = pLanguageControl.GetText(10010730);
                            }

                            // Team, innerTeam and weaponarmorGardeValueUp passives are computed
                            // from the skill data at iLevel - 1. The rest read the character's
                            // live option total from GetOptionStats.
                            if (sInfo.eParty == stSkillPassive.e_Party.team ||
                                sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                            {
                                EditUILabelText("txt_skill_stat_now" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel-1), 2).ToString()) + strPer);
                            }
                            else if (sInfo.eOptionType == CItem.e_OptionType.weaponarmorGardeValueUp)
                            {
                                EditUILabelText("txt_skill_stat_now" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel - 1), 2).ToString()) + strPer);
                            }
                            else
                            {
                                EditUILabelText("txt_skill_stat_now" + strIndex, InsertComma(CDefine.ToHalfAdjust(pCharacter.GetOptionStats(sInfo.eOptionType, true), 2).ToString()) + strPer);
                            }
                        }

                        // The next value uses the same raise, recompute, read, restore and
                        // recompute sequence as the HP preview. It works for the stat totals and
                        // for the live option totals alike, because both are read after the
                        // recompute.
                        if (!isNext)
                        {
                            pCharacter.SetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sInfo.iIndex, iLevel + 1);
                            if (sInfo.eParty == stSkillPassive.e_Party.party ||
                                sInfo.eParty == stSkillPassive.e_Party.team ||
                                sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                            {
                                pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
                            }
                            else
                            {
                                pCharacter.ResetStatsPoint(false, true, true, e_TeamType.none);
                            }

                            if (isStats)
                            {
                                BigInteger stats = pCharacter.pPlayerInfo.GetStats(sInfo.eOptionType);
                                EditUILabelText("txt_skill_stat_next" + strIndex, InsertAlphabet(stats.ToString(),2,false));
                            }
                            else
                            {
                                string strPer = "%";
                                if (sInfo.eOptionType == CItem.e_OptionType.timeGoldTimeDecreaseUp)
                                {
                                    strPer = pLanguageControl.GetText(10010730);
                                }

                                if (sInfo.eParty == stSkillPassive.e_Party.team ||
                                    sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                                {
                                    // Team, innerTeam and weaponarmorGardeValueUp use the skill
                                    // data at iLevel here, one step above their current value.
                                    EditUILabelText("txt_skill_stat_next" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()) + strPer);
                                }
                                else if (sInfo.eOptionType == CItem.e_OptionType.weaponarmorGardeValueUp)
                                {
                                    EditUILabelText("txt_skill_stat_next" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fBaseValue + sInfo.GetIncrease(sCharacterInfo.eCharacter, iLevel), 2).ToString()) + strPer);
                                }
                                else
                                {
                                    EditUILabelText("txt_skill_stat_next" + strIndex, InsertComma(CDefine.ToHalfAdjust(pCharacter.GetOptionStats(sInfo.eOptionType, true), 2).ToString()) + strPer);
                                }                                  
                            }
                            // The level must be restored and stats recomputed after the read, or
                            // the character keeps the previewed power.
                            pCharacter.SetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sInfo.iIndex, iLevel);

                            if (sInfo.eParty == stSkillPassive.e_Party.party ||
                               sInfo.eParty == stSkillPassive.e_Party.team ||
                               sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                            {
                                pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
                            }
                            else
                            {
                                pCharacter.ResetStatsPoint(false, true, true, e_TeamType.none);
                            }
                        }
                    }
                    else 
                    {
                        if(isStats)
                        {
                            BigInteger stats = pCharacterControl.GetStats(pUserInfo, sCharacterInfo.iIndex, 1, 1, sInfo.eOptionType, 0.0f, 0.0f, CItem.e_ItemPart.none, 0);
                            EditUILabelText("txt_skill_stat_now" + strIndex, InsertAlphabet(stats.ToString(),2, false));

                            stats = pCharacterControl.GetStats(pUserInfo, sCharacterInfo.iIndex, 1, 1, sInfo.eOptionType, 0.0f, sInfo.fBaseValue, CItem.e_ItemPart.none, 0);
                            EditUILabelText("txt_skill_stat_next" + strIndex, InsertAlphabet(stats.ToString(),2, false));
                        }
                        else
                        {
                            string strPer = "%";
                            if (sInfo.eOptionType == CItem.e_OptionType.timeGoldTimeDecreaseUp)
                            {
                                strPer = pLanguageControl.GetText(10010730);
                            }

                            EditUILabelText("txt_skill_stat_now" + strIndex, InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex,sInfo.eOptionType, 0.0f), 2).ToString()) + strPer);
                            EditUILabelText("txt_skill_stat_next" + strIndex, InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex, sInfo.eOptionType, sInfo.fBaseValue), 2).ToString()) + strPer);
                        }
                    }
                }

                // The second row appears only with a positive iCodeOption2. For hpdefenceIncrease
                // it shows the defence stat, previewed with the same raise-and-restore sequence;
                // otherwise it shows fIncreaseValue times the level.
                if(sInfo.iCodeOption2 > 0)
                {
                    ActiveUI("skill_stat_set02" + strIndex, true, false);
                    ActiveUI("txt_skill_stat_next02" + strIndex, !isNext, false);
                    ActiveUI("skill_atat_arrow02" + strIndex, !isNext, false);
                    EditUILabelText("txt_skill_stat02" + strIndex, sInfo.iCodeOption2);

                    if(sInfo.eOptionType == CItem.e_OptionType.hpdefenceIncrease)
                    {
                        BigInteger biDefence = pCharacter.pPlayerInfo.GetStats(CItem.e_OptionType.defenceIncrease);
                        EditUILabelText("txt_skill_stat_now02" + strIndex, InsertAlphabet(biDefence.ToString(),2,false));

                        if (!isNext)
                        {
                            // Raising and restoring again here is separate from the HP preview
                            // above. Each stat read needs the level at iLevel + 1 when it is
                            // taken.
                            pCharacter.SetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sInfo.iIndex, iLevel + 1);
                            if (sInfo.eParty == stSkillPassive.e_Party.party ||
                               sInfo.eParty == stSkillPassive.e_Party.team ||
                               sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                            {
                                pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
                            }
                            else
                            {
                                pCharacter.ResetStatsPoint(false, true, true, e_TeamType.none);
                            }
                            biDefence = pCharacter.pPlayerInfo.GetStats(CItem.e_OptionType.defenceIncrease);
                            EditUILabelText("txt_skill_stat_next02" + strIndex, InsertAlphabet(biDefence.ToString(), 2, false));
                            pCharacter.SetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sInfo.iIndex, iLevel);

                            if (sInfo.eParty == stSkillPassive.e_Party.party ||
                               sInfo.eParty == stSkillPassive.e_Party.team ||
                               sInfo.eParty == stSkillPassive.e_Party.innerTeam)
                            {
                                pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
                            }
                            else
                            {
                                pCharacter.ResetStatsPoint(false, true, true, e_TeamType.none);
                            }
                        }
                    }
                    else
                    {
                        // The linear second row: fIncreaseValue times the level as a percent. For
                        // example, 1.5 at level 2 shows 3%, and 4.5% for the next level.
                        EditUILabelText("txt_skill_stat_now02" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValue * iLevel,2).ToString()) + "%");
                        if (!isNext)
                        {
                            EditUILabelText("txt_skill_stat_next02" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValue * (iLevel + 1),2).ToString()) +"%");
                        }
                    }
                }

                // The third row appears only with a positive iCodeOption3. It shows
                // fIncreaseValueMastery times the current and the next level as percentages.
                if(sInfo.iCodeOption3 > 0)
                {
                    ActiveUI("skill_stat_set03" + strIndex, true, false);
                    ActiveUI("txt_skill_stat_next03" + strIndex, !isNext, false);
                    ActiveUI("skill_atat_arrow03" + strIndex, !isNext, false);
                    EditUILabelText("txt_skill_stat03" + strIndex, sInfo.iCodeOption3);
                    EditUILabelText("txt_skill_stat_now03" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValueMastery * iLevel, 2).ToString()) + "%");
                    if (!isNext)
                    {
                        EditUILabelText("txt_skill_stat_next03" + strIndex, InsertComma(CDefine.ToHalfAdjust(sInfo.fIncreaseValueMastery * (iLevel + 1), 2).ToString()) + "%");
                    }
                }
                
            }
        }
    }
}
