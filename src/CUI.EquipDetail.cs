/*
 * Builds and fills an equipment detail popup for one character's equipment part. It shows the
 * current and next value for the active upgrade or smelt tab, the material progress, and the
 * option, grade and type labels. EH_btn_PressEquipDetail reads the character index and part stored
 * on the pressed button, creates the popup only if it is absent, and then passes those values to
 * SetEquipInfomation. SetEquipInfomation edits widgets whose names are built from a left prefix, a
 * base name and a right suffix, and it takes the tab from the CGlobalUI singleton. To preview
 * next-level values it raises the live upgrade record, recalculates stats and then lowers it
 * again, so that order must be kept. EH_btn_ReleaseEquipDetail removes the popup by its composed
 * name, and SetDispUpgradeEffect fills a separate set of effect widgets for a tab passed in by the
 * caller.
 */
using UnityEngine;
using ScottGarland;

public partial class CUI : MonoBehaviour
{
    //--------------------------------------------------------------------------------------
    //
    //						장비(무기, 갑옷)의 장비 세부사항
    //
    //--------------------------------------------------------------------------------------
    public void EH_btn_PressEquipDetail(object data)
    {
        // Press handler: the character index and part come from data registered for the pressed
        // object under OnPress. The guard returns early when the first datum is missing, because
        // the int unboxing on the next line would throw on null. The part datum from GetUIData2 is
        // cast without such a check.
        if (null == this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress))
            return;
        int iCharacter = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        CItem.e_ItemPart ePart = (CItem.e_ItemPart)this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        // This suffix is appended to every widget name, and the clone name it forms matches the
        // literal that EH_btn_ReleaseEquipDetail removes. The two strings must stay in step, or
        // the popup can no longer be closed.
        string strRightIndex = "EquipDetail";
        // The popup is created only when no instance with the suffixed clone name exists. A
        // repeated press reuses the open popup and only refreshes its contents, so the position
        // set below is applied on creation only.
        if (null == this.GetUI(SbString("popup_element_equip_info(Clone)", strRightIndex)))
        {
            // Unity's Instantiate appends "(Clone)" to the prefab name, which is why the lookup
            // above and the removal name include it.
            GameObject sObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_element_equip_info"));

            this.AddDynamicUI(sObject.transform, "Anchor", strRightIndex);

            this.AddPopupUI(sObject.name);

            // The popup is placed at the pressed button's global position, but z is replaced by a
            // fixed -2000 instead of the button's own depth.
            Vector3 position = this.GetGlobalPosition(((GameObject)data).name);
            position.z = -2000.0f;
            this.SetLocalPosition(sObject.name, position);
        }
        // An empty left prefix means every widget name in the refresh is the base name followed by
        // "EquipDetail".
        this.SetEquipInfomation(string.Empty, strRightIndex, iCharacter, ePart);
    }
    //=====================================
    // 버튼 처리 함수
    //					    장비세부사항 닫기
    //=====================================
    public void EH_btn_ReleaseEquipDetail(object data)
    {
        // The name must equal the clone name plus the suffix used when the popup was created.
        this.RemovePopupUI("popup_element_equip_info(Clone)EquipDetail", true);
    }
    //--------------------------------------------------------------------------------------
    //	캐릭터 인포메이션 
    //	장비를 강화,연마 했을 경우 캐릭터 인포메이션에 있는 스텟을 갱신한다.
    //--------------------------------------------------------------------------------------
    public void SetEquipInfomation(string strLeftIndex, string strRightIndex, int iCharacter, CItem.e_ItemPart ePart)
    {
        // The character, item and language controls and the user info are read from the CClient
        // singleton on each call. Nothing is cached, so every refresh sees current levels and item
        // counts.
        CCharacterControl pCCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl pCItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pCUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // pCCharacter may be null, and the code below handles that: stats then come from the
        // character control, and the upgrade button stays disabled.
        CCharacter pCCharacter = pCUserInfo.GetCharacter(iCharacter, 0);
        stCharacterInfo pCharacterInfo = pCCharacterControl.GetCharacterInfo(iCharacter);
        stEquipInfo pEquipInfo = pCItemControl.GetEquipInfo(iCharacter, ePart);

        EditUISprite(SbString(strLeftIndex, "image_equip_detail_", strRightIndex), pEquipInfo.strIcon);
        EditUISprite(SbString(strLeftIndex, "smelt_image_equip_detail_", strRightIndex), pEquipInfo.strIcon);
        // The soul stone sprite name is "soulstone" joined with the numeric byte value of
        // eItemT_Part. A new part type therefore needs a sprite with the matching number.
        EditUISprite(SbString(strLeftIndex, "smelt_image_stone_detail_", strRightIndex), SbString("soulstone", (byte)pEquipInfo.eItemT_Part));

        #region 현재 상태
        // Both levels default to 1 when no upgrade record exists. Smelt is always displayed as
        // sSmeltLevel - 1, so the default shows "+0", and a stored smelt level of 4 shows "+3".
        short sLevel = 1;
        short sSmeltLevel = 1;
        CCharacter.cItemUpgrade pItemUpgrade = pCUserInfo.GetItemUpgrade(iCharacter, ePart);
        if(null != pItemUpgrade)
        {
            sLevel = pItemUpgrade.sLevel;
            sSmeltLevel = pItemUpgrade.sSmeltLevel;
        }

        EditUILabelText(SbString(strLeftIndex, "txt_equip_detail_", strRightIndex), SbString("Lv.", InsertComma(sLevel.ToString())));
        EditUILabelText(SbString(strLeftIndex, "txt_equip_smelt_detail_", strRightIndex), SbString("+", InsertComma((sSmeltLevel - 1).ToString())));
        EditUILabelText(SbString(strLeftIndex, "txt_equip_name_", strRightIndex), pEquipInfo.iCodeName);
        // Current stats come from the character object when one exists. Otherwise they are
        // computed by the character control with the part passed as none and a final argument of
        // 0.
        BigInteger biStats01 = 0;
        BigInteger biStats02 = 0;
        if(null != pCCharacter)
        {
            biStats01 = pCCharacter.pPlayerInfo.GetStats(pEquipInfo.eOptionType1);
            biStats02 = pCCharacter.pPlayerInfo.GetStats(pEquipInfo.eOptionType2);
        }
        else
        {
            biStats01 = pCCharacterControl.GetStats(pCUserInfo, iCharacter, 1, sLevel, pEquipInfo.eOptionType1, 0, 0, CItem.e_ItemPart.none, 0);
            biStats02 = pCCharacterControl.GetStats(pCUserInfo, iCharacter, 1, sLevel, pEquipInfo.eOptionType2, 0, 0, CItem.e_ItemPart.none, 0);
        }

        // Although named as materials, these are the option percentages, read from the strValue
        // fields at the current level. The upgrade tab uses sLevel, and any other tab value uses
        // the smelt fields with sSmeltLevel.
        float fMaterial01 = 0;
        float fMaterial02 = 0;
        if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
        {
            fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade1, sLevel);
            fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade2, sLevel);
        }
        else
        {
            fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt1, sSmeltLevel);
            fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt2, sSmeltLevel);
        }

        // The first percentage is rounded to 0 digits and followed by "%". The stat value is
        // formatted by InsertAlphabet with argument 2.
        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats_now_", strRightIndex), SbString(InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats2_now_", strRightIndex), InsertAlphabet(biStats01.ToString(), 2, false));
        // The second option row is filled only when eOptionType2 is set. Gloves and shoes show the
        // second percentage to 2 digits and do not write the txt_equip_stats2_02 label, while
        // other parts round to 0 digits and also show the second stat.
        if (CItem.e_OptionType.none != pEquipInfo.eOptionType2)
        {
            if (CItem.e_ItemPart.glove == ePart || CItem.e_ItemPart.shoes == ePart)
            {
                EditUILabelText(SbString(strLeftIndex, "txt_equip_stats02_now_", strRightIndex), SbString(InsertComma((fMaterial02).ToHalfAdjust(2).ToString()), "%"));
            }
            else
            {
                EditUILabelText(SbString(strLeftIndex, "txt_equip_stats02_now_", strRightIndex), SbString(InsertComma((fMaterial02).ToHalfAdjust(0).ToString()), "%"));
                EditUILabelText(SbString(strLeftIndex, "txt_equip_stats2_02_now_", strRightIndex), InsertAlphabet(biStats02.ToString(), 2, false));
            }
        }

        // This level label repeats the header format of the active tab: "Lv." plus the level for
        // upgrade, "+" plus the smelt level minus one otherwise.
        if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
            EditUILabelText(SbString(strLeftIndex, "txt_equip_level_now_", strRightIndex), SbString("Lv.", InsertComma(sLevel.ToString())));
        else
            EditUILabelText(SbString(strLeftIndex, "txt_equip_level_now_", strRightIndex), SbString("+", InsertComma((sSmeltLevel - 1).ToString())));
        #endregion

        #region 변경 상태
        // A cap applies only when sMaxLevel is positive, and a value of 0 or less means no cap.
        // Both tabs compare against the same sMaxLevel. For example, with sMaxLevel 10, a smelt
        // level of 10 (displayed "+9") already counts as max.
        bool isMax = false;
        if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
        {
            isMax = (0 < pEquipInfo.sMaxLevel && sLevel >= pEquipInfo.sMaxLevel);
        }
        else
        {
            isMax = (0 < pEquipInfo.sMaxLevel && sSmeltLevel >= pEquipInfo.sMaxLevel);
        }

        ActiveUI(SbString(strLeftIndex, "equip_stats_arrow_", strRightIndex), !isMax);
        ActiveUI(SbString(strLeftIndex, "txt_equip_stats_next_", strRightIndex), !isMax);
        ActiveUI(SbString(strLeftIndex, "txt_equip_stats2_next_", strRightIndex), !isMax);
        ActiveUI(SbString(strLeftIndex, "equip_level_arrow_", strRightIndex), !isMax);
        ActiveUI(SbString(strLeftIndex, "txt_equip_level_next_", strRightIndex), !isMax);
        ActiveUI(SbString(strLeftIndex, "equip_stats02_arrow_", strRightIndex), !isMax);
        ActiveUI(SbString(strLeftIndex, "txt_equip_stats02_next_", strRightIndex), !isMax);

        // The needed count is read from the tab's strCount field at the current level, and the
        // float result is truncated by the int cast. The owned count is the user's stock of that
        // tab's material item.
        int iNeedCount = 0;
        int iMaterialValue = 0;

        if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
        {
            iNeedCount = (int)pCItemControl.GetMaterialCost(pEquipInfo.strCountUpgrade, sLevel);
            iMaterialValue = pCUserInfo.GetItemCount(pEquipInfo.iMaterialUpgrade);
        }
        else
        {
            iNeedCount = (int)pCItemControl.GetMaterialCost(pEquipInfo.strCountSmelt, sSmeltLevel);
            iMaterialValue = pCUserInfo.GetItemCount(pEquipInfo.iMaterialSmelt);
        }

        if (false == isMax)
        {
            // The live-record preview runs only when both the character and its upgrade record
            // exist, because the stats are read back from the character after the record is
            // changed.
            if (null != pCCharacter && null != pItemUpgrade)
            {
                if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
                {
                    // Preview by mutation: the level is raised on the live upgrade record so the
                    // character's stat recalculation yields next-level values, then lowered again
                    // below. Any early return or exception between here and the matching
                    // AddUpgrade(-1)/AddSmelt(-1) leaves the record one level too high.
                    // pItemUpgrade is known to exist here, since this branch is taken only when
                    // the record is present.
                    pItemUpgrade.AddUpgrade(1);
                }
                else
                {
                    // The smelt tab raises the smelt level instead, under the same rule that it
                    // must be lowered again before the method continues.
                    pItemUpgrade.AddSmelt(1);
                }
                // The recalculation must come after the raise, so that the GetStats calls below
                // return next-level values rather than cached current ones.
                pCCharacter.ResetStatsPoint();

                biStats01 = pCCharacter.pPlayerInfo.GetStats(pEquipInfo.eOptionType1);
                biStats02 = pCCharacter.pPlayerInfo.GetStats(pEquipInfo.eOptionType2);

                fMaterial01 = 0;
                fMaterial02 = 0;
                if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
                {
                    // pItemUpgrade.sLevel is the raised value here, so the percentages are read
                    // for the next level.
                    fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade1, pItemUpgrade.sLevel);
                    fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade2, pItemUpgrade.sLevel);
                }
                else
                {
                    fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt1, pItemUpgrade.sSmeltLevel);
                    fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt2, pItemUpgrade.sSmeltLevel);
                }

                EditUILabelText(SbString(strLeftIndex, "txt_equip_stats_next_", strRightIndex), SbString(InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
                EditUILabelText(SbString(strLeftIndex, "txt_equip_stats2_next_", strRightIndex), InsertAlphabet(biStats01.ToString(), 2, false));
                if (CItem.e_OptionType.none != pEquipInfo.eOptionType2)
                {
                    if (CItem.e_ItemPart.glove == ePart || CItem.e_ItemPart.shoes == ePart)
                    {
                        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats02_next_", strRightIndex), SbString(InsertComma((fMaterial02).ToHalfAdjust(2).ToString()), "%"));
                    }
                    else
                    {
                        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats02_next_", strRightIndex), SbString(InsertComma((fMaterial02).ToHalfAdjust(0).ToString()), "%"));
                        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats2_02_next_", strRightIndex), InsertAlphabet(biStats02.ToString(), 2, false));
                    }
                }

                if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
                {
                    // The next-level label must be written before AddUpgrade(-1). Lowering the
                    // record first would make "next" display the current level.
                    EditUILabelText(SbString(strLeftIndex, "txt_equip_level_next_", strRightIndex), SbString("Lv.", InsertComma(pItemUpgrade.sLevel.ToString())));
                    pItemUpgrade.AddUpgrade(-1);
                }
                else
                {
                    // The raised smelt level is shown minus one, so a record at 4 is raised to 5
                    // and displayed as "+4".
                    EditUILabelText(SbString(strLeftIndex, "txt_equip_level_next_", strRightIndex), SbString("+", InsertComma((pItemUpgrade.sSmeltLevel - 1).ToString())));
                    pItemUpgrade.AddSmelt(-1);
                }
                // The second ResetStatsPoint recomputes stats from the restored level, so the
                // character does not keep the preview values.
                pCCharacter.ResetStatsPoint();
            }
            else
            {
                // With no character object or no upgrade record, the record cannot be used for the preview, so both
                // local counters are bumped and the stats are computed directly. Both move
                // together, but only the one matching the active tab affects the labels.
                ++sLevel;
                ++sSmeltLevel;
                // Unlike the current-value fallback, the next-value computation passes the real
                // part and a final byte of 1 for the upgrade tab or 2 otherwise.
                biStats01 = pCCharacterControl.GetStats(pCUserInfo, iCharacter, 1, sLevel, pEquipInfo.eOptionType1, 0, 0, pEquipInfo.eItemPart, (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab) ? (byte)1 : (byte)2);
                biStats02 = pCCharacterControl.GetStats(pCUserInfo, iCharacter, 1, sLevel, pEquipInfo.eOptionType2, 0, 0, pEquipInfo.eItemPart, (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab) ? (byte)1 : (byte)2);

                if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
                {
                    fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade1, sLevel);
                    fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade2, sLevel);
                }
                else
                {
                    fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt1, sSmeltLevel);
                    fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt2, sSmeltLevel);
                }

                EditUILabelText(SbString(strLeftIndex, "txt_equip_stats_next_", strRightIndex), SbString(InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
                EditUILabelText(SbString(strLeftIndex, "txt_equip_stats2_next_", strRightIndex), InsertAlphabet(biStats01.ToString(), 2, false));
                if (CItem.e_OptionType.none != pEquipInfo.eOptionType2)
                {
                    if (CItem.e_ItemPart.glove == ePart || CItem.e_ItemPart.shoes == ePart)
                    {
                        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats02_next_", strRightIndex), SbString(InsertComma((fMaterial02).ToHalfAdjust(2).ToString()), "%"));
                    }
                    else
                    {
                        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats02_next_", strRightIndex), SbString(InsertComma((fMaterial02).ToHalfAdjust(0).ToString()), "%"));
                        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats2_02_next_", strRightIndex), InsertAlphabet(biStats02.ToString(), 2, false));
                    }
                }

                if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
                {
                    EditUILabelText(SbString(strLeftIndex, "txt_equip_level_next_", strRightIndex), SbString("Lv.", InsertComma(sLevel.ToString())));
                }
                else
                {
                    EditUILabelText(SbString(strLeftIndex, "txt_equip_level_next_", strRightIndex), SbString("+", InsertComma((sSmeltLevel - 1).ToString())));
                }
            }
        }
        else
        {
            // At max nothing more is needed, so the count reads as "owned / 0". The upgrade button
            // is still disabled by isMax.
            iNeedCount = 0;
        }
        #endregion
        // The label reads "owned / needed". For example, with 7 owned and 10 needed it reads "7 /
        // 10" and turns red below, because 7 < 10. Both fill bars are set from the same CalPercent
        // result, whichever tab is active.
        EditUILabelText(SbString(strLeftIndex, "txt_equip_material_count_", strRightIndex), SbString(iMaterialValue, " / ", iNeedCount));
        EditUISpriteFillAmount(SbString(strLeftIndex, "equip_material_bar_", strRightIndex), CDefine.CalPercent(iNeedCount, iMaterialValue));
        EditUISpriteFillAmount(SbString(strLeftIndex, "smelt_equip_material_bar_", strRightIndex), CDefine.CalPercent(iNeedCount, iMaterialValue));
        // The title and part labels use numeric language codes per tab. A tab value that is
        // neither upgrade nor smelt leaves both labels as they were.
        if (CGlobalUI.e_EquipUpgradeTab.upgrade == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
        {
            EditUILabelText(SbString(strLeftIndex, "label_equip_upgrade_", strRightIndex), 10000518);
            EditUILabelText(SbString(strLeftIndex, "txt_equip_parts_", strRightIndex), 10000054);
        }
        else if(CGlobalUI.e_EquipUpgradeTab.smelt == CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab)
        {
            EditUILabelText(SbString(strLeftIndex, "label_equip_upgrade_", strRightIndex),  32100303);
            EditUILabelText(SbString(strLeftIndex, "txt_equip_parts_", strRightIndex), 32100304);
        }


        // The upgrade and smelt backgrounds are mutually exclusive. If the tab is neither value,
        // both are hidden.
        ActiveUI(SbString(strLeftIndex, "Background_item_upgrade", strRightIndex), CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade);
        ActiveUI(SbString(strLeftIndex, "Background_item_smelt", strRightIndex), CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.smelt);
        
        // The upgrade button is enabled only when the level is below the cap, enough material is
        // owned and a character object exists. Without pCCharacter it stays disabled even with
        // materials in hand.
        bool ck = false == isMax && iMaterialValue >= iNeedCount && null != pCCharacter;
        SetUIButtonEnabled(SbString(strLeftIndex, "Btt_upgrade_item", strRightIndex), ck);

        // Red marks a shortfall. RevertOriginalColor restores the label's color once the count is
        // sufficient, so a previous red does not persist after a refresh.
        if (iMaterialValue < iNeedCount)
        {
            SetColor(SbString(strLeftIndex, "txt_equip_material_count_", strRightIndex), Color.red);
        }
        else
        {
            RevertOriginalColor(SbString(strLeftIndex, "txt_equip_material_count_", strRightIndex));
        }

        // At max, the upgrade title is swapped for the max label.
        ActiveUI(SbString(strLeftIndex, "label_equip_upgrade_", strRightIndex), !isMax);
        ActiveUI(SbString(strLeftIndex, "txt_equip_upgrade_max_", strRightIndex), isMax);
        ActiveUI(SbString(strLeftIndex, "equip_set", strRightIndex), CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade);
        ActiveUI(SbString(strLeftIndex, "smelt_set", strRightIndex), CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.smelt);
        // The header level label is shown only on the upgrade tab; the smelt header label is never
        // hidden here.
        ActiveUI(SbString(strLeftIndex, "txt_equip_detail_", strRightIndex), CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade);

        // The whole second-option block is hidden when there is no second option.
        ActiveUI(SbString(strLeftIndex, "option_set", strRightIndex), !(CItem.e_OptionType.none == pEquipInfo.eOptionType2));
		// The second stat value is hidden for no option and for the two defence options, matching
		// the gloves and shoes rows above that do not write it.
		ActiveUI(SbString(strLeftIndex, "txt_equip_stats2_02_now_", strRightIndex), CItem.e_OptionType.none != pEquipInfo.eOptionType2 && CItem.e_OptionType.defencePenetrateIncrease != pEquipInfo.eOptionType2 && CItem.e_OptionType.defenceMasteryIncrease != pEquipInfo.eOptionType2);
        ActiveUI(SbString(strLeftIndex, "txt_equip_stats2_02_next_", strRightIndex), CItem.e_OptionType.none != pEquipInfo.eOptionType2 && CItem.e_OptionType.defencePenetrateIncrease != pEquipInfo.eOptionType2 && CItem.e_OptionType.defenceMasteryIncrease != pEquipInfo.eOptionType2);

		// Option names and marks are set for both option types even when the second is none, so
		// what the none case returns depends on these lookups.
		EditUILabelText(SbString(strLeftIndex, "txt_equip_stats_name_", strRightIndex), stEquipInfo.GetLanCodeOption(pEquipInfo.eOptionType1));
        EditUILabelText(SbString(strLeftIndex, "txt_equip_stats02_name_", strRightIndex), stEquipInfo.GetLanCodeOption(pEquipInfo.eOptionType2));
        EditUISprite(SbString(strLeftIndex, "image_equip_stats_name_", strRightIndex), stEquipInfo.GetEquipMarkOption(pEquipInfo.eOptionType1));
        EditUISprite(SbString(strLeftIndex, "image_equip_stats02_name_", strRightIndex), stEquipInfo.GetEquipMarkOption(pEquipInfo.eOptionType2));

        CAdvanceControl pCAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        // The grade drives the color of both the rarity image and the grade text, through the
        // advance control's mastery color for btGrade.
        SetColor(SbString(strLeftIndex, "rarity_equip_info_image_", strRightIndex), pCAdvanceControl.GetMasteryColor(pEquipInfo.btGrade));
        EditUILabelText(SbString(strLeftIndex, "txt_equip_grade_", strRightIndex), stEquipInfo.GetLanCodeGrade(pEquipInfo.btGrade));
        SetColor(SbString(strLeftIndex, "txt_equip_grade_", strRightIndex), pCAdvanceControl.GetMasteryColor(pEquipInfo.btGrade));

        CLanguageControl pCLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // The kind label and type image use eItemT_Part, not the eItemPart used elsewhere in this
        // method.
        EditUILabelText(SbString(strLeftIndex, "txt_equip_kind_", strRightIndex), stEquipInfo.GetLangCodePart(pEquipInfo.eItemT_Part));
        EditUISprite(SbString(strLeftIndex, "image_equip_type_", strRightIndex), stEquipInfo.GetEquipMarkType(pEquipInfo.eItemT_Part));
    }
    //--------------------------------------------------------------------------------------
    // 강화, 연마 이펙 UI를 보여준다.
    //--------------------------------------------------------------------------------------
    public void SetDispUpgradeEffect(int iCharacter, CItem.e_ItemPart eItemPart, CGlobalUI.e_EquipUpgradeTab eEquipUpgradeTab, string strIndex = "")
    {
        // Fills the "Equipment_up" widgets, named with strIndex as suffix (empty by default), for
        // the tab given as a parameter rather than the global tab. pItemUpgrade, and pCCharacter
        // for the four named parts, are dereferenced without checks, so both must exist when this
        // is called.
        CItemControl pCItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CLanguageControl pCLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo pCUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CCharacter pCCharacter = pCUserInfo.GetCharacter(iCharacter, 0);
        CCharacter.cItemUpgrade pItemUpgrade = pCUserInfo.GetItemUpgrade(iCharacter, eItemPart);
        stEquipInfo pEquipInfo = pCItemControl.GetEquipInfo(iCharacter, eItemPart);

        EditUISprite(SbString("Equipment_up_image", strIndex), pEquipInfo.strIcon);

        CItem.e_OptionType eEquipOptionType = CItem.e_OptionType.none;
        // Each of the four parts maps to its own GradeValueUp option. Any other part leaves none,
        // and the default branch below does not use it.
        switch (pEquipInfo.eItemPart)
        {
            case CItem.e_ItemPart.weapon: eEquipOptionType = CItem.e_OptionType.weaponGradeValueUp; break;
            case CItem.e_ItemPart.armor: eEquipOptionType = CItem.e_OptionType.armorGradeValueUp; break;
            case CItem.e_ItemPart.glove: eEquipOptionType = CItem.e_OptionType.gloveGradeValueUp; break;
            case CItem.e_ItemPart.shoes: eEquipOptionType = CItem.e_OptionType.shoesGradeValueUp; break;
        }
        float fMaterial01 = 0;
        float fMaterial02 = 0;
        // Unlike the detail popup, these are values at the record's current level, with no +1
        // preview. The upgrade tab reads sLevel and any other tab reads sSmeltLevel.
        if (CGlobalUI.e_EquipUpgradeTab.upgrade == eEquipUpgradeTab)
        {
            fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade1, pItemUpgrade.sLevel);
            fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueUpgrade2, pItemUpgrade.sLevel);
        }
        else
        {
            fMaterial01 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt1, pItemUpgrade.sSmeltLevel);
            fMaterial02 = pCItemControl.GetMaterialCost(pEquipInfo.strValueSmelt2, pItemUpgrade.sSmeltLevel);
        }

        // The upgrade and smelt text pairs are toggled by the passed tab. A tab value that is
        // neither hides all four.
        ActiveUI(SbString("txt_Equipment_up", strIndex), CGlobalUI.e_EquipUpgradeTab.upgrade == eEquipUpgradeTab);
        ActiveUI(SbString("txt_Equipment_up02", strIndex), CGlobalUI.e_EquipUpgradeTab.upgrade == eEquipUpgradeTab);
        ActiveUI(SbString("txt_Equipment_smelt", strIndex), CGlobalUI.e_EquipUpgradeTab.smelt == eEquipUpgradeTab);
        ActiveUI(SbString("txt_Equipment_smelt02", strIndex), CGlobalUI.e_EquipUpgradeTab.smelt == eEquipUpgradeTab);
        // On the upgrade tab, the character's GradeValueUp option stat for the part is added to
        // the first percentage before rounding. For example, 12 plus 3 is shown as 15%. The smelt
        // tab shows the percentage alone.
        switch (pEquipInfo.eItemPart)
        {
            case CItem.e_ItemPart.weapon:
                if (CGlobalUI.e_EquipUpgradeTab.upgrade == eEquipUpgradeTab)
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000081), " ", InsertComma((fMaterial01 + pCCharacter.GetOptionStats(eEquipOptionType, true)).ToHalfAdjust(0).ToString()), "%"));
                }
                else
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000081), " ", InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
                }
                // Weapon and armor have a single line, so the second status line is hidden.
                ActiveUI(SbString("txt_Equipment_up_status_num02", strIndex), false);
                break;
            case CItem.e_ItemPart.armor:
                if (CGlobalUI.e_EquipUpgradeTab.upgrade == eEquipUpgradeTab)
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000082), " ", InsertComma((fMaterial01 + pCCharacter.GetOptionStats(eEquipOptionType, true)).ToHalfAdjust(0).ToString()), "%"));
                }
                else
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000082), " ", InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
                }
                ActiveUI(SbString("txt_Equipment_up_status_num02", strIndex), false);
                break;
            case CItem.e_ItemPart.glove:
                if (CGlobalUI.e_EquipUpgradeTab.upgrade == eEquipUpgradeTab)
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000080), " ", InsertComma((fMaterial01 + pCCharacter.GetOptionStats(eEquipOptionType, true)).ToHalfAdjust(0).ToString()), "%"));
                    // Gloves show the character's defence penetrate value on the second line,
                    // rounded to 2 digits, and it is the same on both tabs.
                    EditUILabelText(SbString("txt_Equipment_up_status_num02", strIndex), SbString(pCLanguageControl.GetText(10000086), " ", InsertComma(pCCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease, true).ToHalfAdjust(2).ToString()), "%"));
                }
                else
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000080), " ", InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
                    EditUILabelText(SbString("txt_Equipment_up_status_num02", strIndex), SbString(pCLanguageControl.GetText(10000086), " ", InsertComma(pCCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease, true).ToHalfAdjust(2).ToString()), "%"));
                }
                break;
            case CItem.e_ItemPart.shoes:
                if (CGlobalUI.e_EquipUpgradeTab.upgrade == eEquipUpgradeTab)
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000080), " ", InsertComma((fMaterial01 + pCCharacter.GetOptionStats(eEquipOptionType, true)).ToHalfAdjust(0).ToString()), "%"));
                    // Shoes show the defence mastery value on the second line at 2 digits, with
                    // the same text on both tabs.
                    EditUILabelText(SbString("txt_Equipment_up_status_num02", strIndex), SbString(pCLanguageControl.GetText(10000087), " ", InsertComma(pCCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease, true).ToHalfAdjust(2).ToString()), "%"));
                }
                else
                {
                    EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(10000080), " ", InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
                    EditUILabelText(SbString("txt_Equipment_up_status_num02", strIndex), SbString(pCLanguageControl.GetText(10000087), " ", InsertComma(pCCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease, true).ToHalfAdjust(2).ToString()), "%"));
                }
                break;
            default:
                // Other parts label both lines from the item's own two option types. They show
                // fMaterial01 and fMaterial02 rounded to 0 digits, with no character stat added.
                EditUILabelText(SbString("txt_Equipment_up_status_num01", strIndex), SbString(pCLanguageControl.GetText(stEquipInfo.GetLanCodeOptionIncrease(pEquipInfo.eOptionType1)), " ", InsertComma((fMaterial01).ToHalfAdjust(0).ToString()), "%"));
                EditUILabelText(SbString("txt_Equipment_up_status_num02", strIndex), SbString(pCLanguageControl.GetText(stEquipInfo.GetLanCodeOptionIncrease(pEquipInfo.eOptionType2)), " ", InsertComma((fMaterial02).ToHalfAdjust(0).ToString()), "%"));
                break;
        }
    }
}
