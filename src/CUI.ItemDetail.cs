/*
 * Builds, fills, places and removes hover-style detail popups that inventory and skill buttons
 * open when pressed. Each press handler reads its payload from the data stored under the pressed
 * button's name with the OnPress trigger. It creates the popup from a prefab only if one is not
 * already registered under its group suffix, then rewrites the popup's widgets on every press, so
 * one popup instance is reused and refreshed. Widget names are the prefab's names with the group
 * suffix appended ("ItemDetail" or "SkillDetail"), and every lookup below relies on that. Each
 * release handler removes the popup by name.
 */
using System;
using UnityEngine;
public partial class CUI : MonoBehaviour
{
    // m_strPressItemDetailButtonName (declared in CUI.cs) holds the name of the button that opened the
    // item popup; written on every press, whether or not a new popup is created.

    public void EH_btn_PressItemDetail(System.Object data)
    {
        // The pressed GameObject's name is the key for all three data slots. Slot 1 must be set or
        // nothing happens; slots 2 and 3 are optional and default to 0.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        // The boxed slot value is unboxed straight to int, so slot 1 must hold an int for this
        // handler. Here it is the item index used for every table lookup below.
        int iIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        // Slot 2 holds the index of an equipped item. Only the rune branch reads it, and 0 there
        // means no equipped item.
        int iIndex2 = 0;
        if (GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) != null)
            iIndex2 = (int)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        // Slot 3 holds a count. Only the day-pack text in the etc branch reads it.
        int iCount = 0;
        if (GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) != null)
            iCount = (int)GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        m_strPressItemDetailButtonName = ((GameObject)data).name;

        // The suffix tells this popup's widgets apart from same-named widgets elsewhere, so every
        // widget name below must carry it.
        string strGroupName = "ItemDetail";

        // Creation and placement run only for the first press. Later presses skip straight to
        // refilling the existing popup's content, and its position stays where it is.
        if (GetUI("popup_inven_item_info(Clone)" + strGroupName) == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_inven_item_info"));

            // The popup is attached under "Anchor" with the group suffix, and that is what makes
            // the suffixed names below resolvable.
            AddDynamicUI(go.transform, "Anchor", strGroupName);

            AddPopupUI(go.name, CChildUI.EChildID.none);

            // The popup first takes the pressed button's global position and is then shifted in
            // local space.
            Vector3 v3Pos = GetGlobalPosition(((GameObject)data).name);
            SetGlobalPosition(go.name, v3Pos);

            // The size used for lifting and clamping is that of the "Inven_item_info_num_back"
            // child, not of the whole prefab.
            Vector2 v2ChildSize = GetUIWidgetSize("Inven_item_info_num_back" + strGroupName);
            v3Pos = GetLocalPosition(go.name);
            // This lifts the popup by half the child's height plus half the height of the first
            // UISprite under the pressed button. For example, a 300-high child and an 80-high
            // button sprite lift it by 150 + 40 = 190.
            v3Pos.y += (v2ChildSize.y * 0.5f) + (((UISprite)((GameObject)data).transform.GetComponentInChildren(typeof(UISprite))).localSize.y * 0.5f);
            SetLocalPosition(go.name, v3Pos);

            // Horizontal clamp: if either half-width edge would cross the screen half-width, x is
            // pulled back by 0.65 of the width rather than 0.5, leaving a margin. For example,
            // with half-width 640 and width 400, x = -500 puts the left edge at -700 < -640, so x
            // becomes -640 + 260 = -380 and the left edge ends at -580.
            v3Pos = GetLocalPosition(go.name);
            if (v3Pos.x - (v2ChildSize.x * 0.5f) < -CDefine.v2ResolutionHalf.x)
            {
                v3Pos.x = -CDefine.v2ResolutionHalf.x + (v2ChildSize.x * 0.65f);
            }
            else if (v3Pos.x + (v2ChildSize.x * 0.5f) > CDefine.v2ResolutionHalf.x)
            {
                v3Pos.x = CDefine.v2ResolutionHalf.x - (v2ChildSize.x * 0.65f);
            }

            // Vertical clamp uses exactly half the height, so a clamped popup's edge sits right on
            // the screen border. Only one side is corrected, so a child taller than the screen is
            // not fully fitted.
            if (v3Pos.y - (v2ChildSize.y * 0.5f) < -CDefine.v2ResolutionHalf.y)
            {
                v3Pos.y = -CDefine.v2ResolutionHalf.y + (v2ChildSize.y * 0.5f);
            }
            else if (v3Pos.y + (v2ChildSize.y * 0.5f) > CDefine.v2ResolutionHalf.y)
            {
                v3Pos.y = CDefine.v2ResolutionHalf.y - (v2ChildSize.y * 0.5f);
            }

            // The same fixed depth is used by the skill popups.
            v3Pos.z = -2000f;
            SetLocalPosition(go.name, v3Pos);
        }

        CItem item = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(iIndex);

        // This count feeds only the "x" count label at the end.
        int iItemCount = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(iIndex);

        CItemControl itemCtrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl advanceCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // The type comes from the item control's tables by index. The switch and the group
        // visibility below depend on it alone.
        CItem.e_Type eType = itemCtrl.GetItemType(iIndex);

        // Exactly one content group is switched on per type. Index 899979 is the single etc item
        // that gets its own group, and character and skin share group_char. A group-type item
        // turns on none of these groups.
        ActiveUI("group_rune" + strGroupName, eType == CItem.e_Type.rune);
        ActiveUI("group_material" + strGroupName, eType == CItem.e_Type.material);
        ActiveUI("group_etc" + strGroupName, (eType == CItem.e_Type.etc) && (iIndex != 899979));
        ActiveUI("group_etc_guild_relic" + strGroupName, (eType == CItem.e_Type.etc) && (iIndex == 899979));
        ActiveUI("group_part" + strGroupName, eType == CItem.e_Type.part);
        ActiveUI("group_relic" + strGroupName, eType == CItem.e_Type.relic);
        ActiveUI("group_char" + strGroupName, (eType == CItem.e_Type.character) || (eType == CItem.e_Type.skin));
        ActiveUI("group_pet" + strGroupName, eType == CItem.e_Type.pet);
        ActiveUI("group_emblem" + strGroupName, eType == CItem.e_Type.emblem);

        // These are reset on every press because the popup is reused. Only the rune branch can
        // turn the upgrade label back on, and only a smelted material turns the smelt set back on.
        ActiveUI("Inven_item_info_upgrade" + strGroupName, false);
        // Only the rune and relic branches fill the stat label.
        ActiveUI("txt_Inven_item_stat" + strGroupName, (eType == CItem.e_Type.rune) || (eType == CItem.e_Type.relic));
        ActiveUI("smelt_image_set" + strGroupName, false);

        switch (eType)
        {
            case CItem.e_Type.rune:
                {
                    // Most branches follow the same pattern: icon, name, type and explanation from
                    // text codes, then a comma-formatted sell price. The sell button is enabled
                    // only for a nonzero price, and the alternative gold text shows only when the
                    // price is 0.
                    stRuneInfo runeInfo = itemCtrl.GetRuneInfo(iIndex);
                    EditUISprite("Inven_item_image_rune" + strGroupName, runeInfo.strIcon);
                    // The grade byte picks the sprite name, e.g. grade 3 gives "rarity_3". The
                    // same byte also selects the rarity slot colour.
                    EditUISprite("Inven_item_info_grade" + strGroupName, "rarity_" + (byte)runeInfo.eGrade);
                    EditUILabelText("txt_Inven_item_name" + strGroupName, runeInfo.iCodeName);
                    EditUILabelText("txt_Inven_item_type" + strGroupName, runeInfo.iCodeOption);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, runeInfo.iCodeExplain);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(runeInfo.iSellPrice.ToString()));
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (runeInfo.iSellPrice != 0), false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, runeInfo.iSellPrice == 0);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor((byte)runeInfo.eGrade));

                    // The stat label first shows the base rune from the table, with no item
                    // instance.
                    EditUILabelText("txt_Inven_item_stat" + strGroupName, strRuneOption(null,runeInfo));

                    // When an equipped item is given and found, the stat label is overwritten
                    // using that item's own rune info. An upgrade level above 0 is then shown as
                    // "+level", e.g. level 2 gives "+2".
                    if (iIndex2 != 0)
                    {
                        CItem itemEquiped = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItem(iIndex2);

                        if (itemEquiped != null)
                        {
                            EditUILabelText("txt_Inven_item_stat" + strGroupName, strRuneOption(itemEquiped, itemEquiped.sRuneInfo));

                            if (itemEquiped.btRuneLevel > 0)
                            {
                                ActiveUI("Inven_item_info_upgrade" + strGroupName, true);
                                EditUILabelText("Inven_item_info_upgrade" + strGroupName, "+" + itemEquiped.btRuneLevel);
                            }
                        }
                    }
                }
                break;

            case CItem.e_Type.material:
                {
                    stMaterialInfo matInfo = itemCtrl.GetMaterialInfo(iIndex);
                    // btSmelt 0 shows the plain image and 1 shows the smelt set. Any other value
                    // shows neither, though the else branch still sets the smelt sprites.
                    ActiveUI("Inven_item_image_material" + strGroupName, matInfo.btSmelt == 0);
                    ActiveUI("smelt_image_set" + strGroupName, matInfo.btSmelt == 1);

                    if (matInfo.btSmelt == 0)
                    {
                        EditUISprite("Inven_item_image_material" + strGroupName, matInfo.strIcon);
                    }
                    else
                    {
                        // The stone sprite name is "soulstone" followed by the group byte, e.g.
                        // group 2 gives "soulstone2". The smelted item's icon is drawn beside it.
                        EditUISprite("smelt_image_stone_detail" + strGroupName, "soulstone" + matInfo.btGroup);
                        EditUISprite("smelt_image_equip_detail" + strGroupName, matInfo.strIcon);
                    }
                    CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    // The name is built from two localized text codes joined by a single space.
                    EditUILabelText("txt_Inven_item_name" + strGroupName, langCtrl.GetText(matInfo.iCodeName) + " " + langCtrl.GetText(matInfo.iCodeName2));
                    EditUILabelText("txt_Inven_item_type" + strGroupName, matInfo.iCodeOption);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, matInfo.iCodeExplain);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(matInfo.iSellPrice.ToString()));
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (matInfo.iSellPrice != 0), false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, matInfo.iSellPrice == 0);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor(matInfo.btGrade));
                }
                break;

            case CItem.e_Type.etc:
                {
                    stEtcInfo etcInfo = itemCtrl.GetEtcInfo(iIndex);
                    EditUISprite("Inven_item_image_etc" + strGroupName, etcInfo.strIcon);
                    EditUILabelText("txt_Inven_item_name" + strGroupName, etcInfo.iCodeName);
                    EditUILabelText("txt_Inven_item_type" + strGroupName, etcInfo.iCodeOption);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, etcInfo.iCodeExplain);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(etcInfo.iSellPrice.ToString()));
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (etcInfo.iSellPrice != 0), false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, etcInfo.iSellPrice == 0);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor(etcInfo.btGrade));

                    // The extra parts image is shown only when a second icon exists and the item
                    // is not index 899979. The sprite itself is still assigned whenever the icon
                    // is present.
                    ActiveUI("etc_equip_parts_set" + strGroupName, !string.IsNullOrEmpty(etcInfo.strIcon2) && (iIndex != 899979));
                    if (!string.IsNullOrEmpty(etcInfo.strIcon2))
                    {
                        EditUISprite("etc_equip_parts" + strGroupName, etcInfo.strIcon2);
                    }

                    // For potions the explanation label is rewritten with "[value]" replaced by
                    // the item's value passed through CDefine.ToHalfAdjust with 2.
                    if (etcInfo.eSubType == stEtcInfo.e_SubType.potion)
                    {
                        CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                        EditUILabelText("txt_Inven_item_info" + strGroupName, langCtrl.GetText(etcInfo.iCodeExplain).Replace("[value]", CDefine.ToHalfAdjust(etcInfo.fEtcValue, 2).ToString()));
                    }
                    
                    // Day packs rewrite the explanation again, after any potion rewrite. Every
                    // "30" and then every "7" in the text becomes the slot-3 count, e.g. "30 days"
                    // with count 15 becomes "15 days".
                    if (CDefine.IsDayPack(iIndex))
                    {
                        CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                        EditUILabelText("txt_Inven_item_info" + strGroupName, langCtrl.GetText(etcInfo.iCodeExplain).Replace("30", iCount.ToString()).Replace("7", iCount.ToString()));

                        // A pack_mix prefab is instantiated under the etc image each time a day
                        // pack is shown. Its child "pack_set_" + index + suffix is then activated,
                        // e.g. index 123 gives "pack_set_123ItemDetail".
                        GameObject goPackMix = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/pack_mix"));
                        AddDynamicUI(goPackMix.transform, "Inven_item_image_etc" + strGroupName, strGroupName);
                        ActiveUI("pack_set_"+iIndex+strGroupName, true, true);
                    }
                }
                break;

            case CItem.e_Type.part:
                {
                    stPartInfo partInfo = itemCtrl.GetPartInfo(iIndex);
                    EditUISprite("Inven_item_image_part" + strGroupName, partInfo.strIcon);
                    EditUILabelText("txt_Inven_item_name" + strGroupName, partInfo.iCodeName);
                    EditUILabelText("txt_Inven_item_type" + strGroupName, partInfo.iCodeOption);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, partInfo.iCodeExplain);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(partInfo.iSellPrice.ToString()));
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (partInfo.iSellPrice != 0), false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, partInfo.iSellPrice == 0);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor(partInfo.btGrade));
                }
                break;

            case CItem.e_Type.relic:
                {
                    stRelicInfo relicInfo = itemCtrl.GetRelicInfo(iIndex);
                    EditUISprite("Inven_item_image_relic" + strGroupName, relicInfo.strIcon);
                    EditUILabelText("txt_Inven_item_name" + strGroupName, relicInfo.iCodeName);
                    EditUILabelText("txt_Inven_item_type" + strGroupName, relicInfo.iCodeOption);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, relicInfo.iCodeExplain);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(relicInfo.iSellPrice.ToString()));
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (relicInfo.iSellPrice != 0), false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, relicInfo.iSellPrice == 0);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor(relicInfo.btGrade));
                    EditUILabelText("txt_Inven_item_stat" + strGroupName, strRelricOption(relicInfo));
                }
                break;

            case CItem.e_Type.pet:
                {
                    // Unlike the other priced branches, this one sets no rarity colour. The slot
                    // keeps the colour from the prefab or from the previous item shown in the
                    // reused popup.
                    stItemPetInfo petInfo = itemCtrl.GetItemPetInfo(iIndex);
                    EditUISprite("Inven_item_image_pet" + strGroupName, petInfo.strIcon);
                    EditUILabelText("txt_Inven_item_name" + strGroupName, petInfo.iCodeName);

                    Debug.Log("code option : " + petInfo.iCodeOption);

                    EditUILabelText("txt_Inven_item_type" + strGroupName, petInfo.iCodeOption);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, petInfo.iCodeExplain);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(petInfo.iSellPrice.ToString()));
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (petInfo.iSellPrice != 0), false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, petInfo.iSellPrice == 0);
                }
                break;

            case CItem.e_Type.character:
                {
                    stItemChaInfo charInfo = itemCtrl.GetItemChaInfo(iIndex);
                    EditUISprite("Inven_item_image_char" + strGroupName, charInfo.strIcon);
                    EditUILabelText("txt_Inven_item_name" + strGroupName, charInfo.iCodeName);
                    EditUILabelText("txt_Inven_item_type" + strGroupName, charInfo.iCodeOption);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, charInfo.iCodeExplain);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(charInfo.iSellPrice.ToString()));
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (charInfo.iSellPrice != 0), false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, charInfo.iSellPrice == 0);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor(charInfo.btGrade));
                }
                break;

            case CItem.e_Type.skin:
                {
                    // Skins get fixed text and price rather than table values. The type label uses
                    // code 30600001, the explanation is hidden, the price reads "0", the sell
                    // button is disabled, and the rarity colour uses grade 8.
                    stSkinInfo skinInfo = itemCtrl.GetSkinInfo(iIndex);
                    EditUISprite("Inven_item_image_char" + strGroupName, skinInfo.strIcon);

                    // For index 301040 only, the name switches to code 31900015 while a
                    // CChildEventItemUI instance exists.
                    if (iIndex == 301040)
                    {
                        if (CSingletonMono<CChildEventItemUI>.Instance != null)
                        {
                            EditUILabelText("txt_Inven_item_name" + strGroupName, 31900015);
                        }
                        else
                        {
                            EditUILabelText("txt_Inven_item_name" + strGroupName, skinInfo.iCodeName);
                        }
                    }
                    else
                    {
                        EditUILabelText("txt_Inven_item_name" + strGroupName, skinInfo.iCodeName);
                    }
                    EditUILabelText("txt_Inven_item_type" + strGroupName, 30600001);
                    ActiveUI("txt_Inven_item_info" + strGroupName, false);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, "0");
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, false, false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, true);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor((byte)8));
                }
                break;

            case CItem.e_Type.emblem:
                {
                    cEmblem emblem = itemCtrl.GetEmblem(iIndex);
                    CLanguageControl langCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                    // The name placeholder depends on the emblem type. For relric and stage
                    // emblems "[value]" gets the sub-count, and for all other types "[value1]"
                    // gets the raw count without comma formatting.
                    string strName = langCtrl.GetText(emblem.iCodeName);
                    if ((emblem.eType == cEmblem.e_Type.relric) || (emblem.eType == cEmblem.e_Type.stage))
                    {
                        if (strName.Contains("[value]"))
                            strName = strName.Replace("[value]", emblem.iSubCount.ToString());
                    }
                    else if (strName.Contains("[value1]"))
                    {
                        strName = strName.Replace("[value1]", emblem.lCount.ToString());
                    }

                    // Caption rules: relric and stage emblems fill "[value]" with the count.
                    // Mastery emblems fill "[value]" with text 32100235 for indices 200710 and
                    // 200711, or otherwise with the emblem's localized name, and then fill
                    // "[value2]" with the sub-count. All other types fill "[value]" with the
                    // localized name, or, only if no "[value]" exists, fill "[value1]" with the
                    // comma-formatted count.
                    string strCaption = langCtrl.GetText(emblem.iCodeCaption);
                    if ((emblem.eType == cEmblem.e_Type.relric) || (emblem.eType == cEmblem.e_Type.stage))
                    {
                        if (strCaption.Contains("[value]"))
                            strCaption = strCaption.Replace("[value]", emblem.lCount.ToString());
                    }
                    else if (emblem.eType == cEmblem.e_Type.mastery)
                    {
                        if ((emblem.iIndex == 200710) || (emblem.iIndex == 200711))
                        {
                            if (strCaption.Contains("[value]"))
                                strCaption = strCaption.Replace("[value]", langCtrl.GetText(32100235));
                        }
                        else if (strCaption.Contains("[value]"))
                        {
                            // This inserts the unsubstituted localized name, not the strName built
                            // above.
                            strCaption = strCaption.Replace("[value]", langCtrl.GetText(emblem.iCodeName));
                        }

                        if (strCaption.Contains("[value2]"))
                            strCaption = strCaption.Replace("[value2]", emblem.iSubCount.ToString());
                    }
                    else if (strCaption.Contains("[value]"))
                    {
                        strCaption = strCaption.Replace("[value]", langCtrl.GetText(emblem.iCodeName));
                    }
                    else if (strCaption.Contains("[value1]"))
                    {
                        strCaption = strCaption.Replace("[value1]", InsertComma(emblem.lCount.ToString()));
                    }

                    EditUISprite("Inven_item_image_emblem" + strGroupName, emblem.strIcon);
                    EditUILabelText("txt_Inven_item_name" + strGroupName, strName);
                    // Emblems, like skins, show a fixed type code, price "0", a disabled sell
                    // button and the grade-8 colour.
                    EditUILabelText("txt_Inven_item_type" + strGroupName, 30501100);
                    EditUILabelText("txt_Inven_item_info" + strGroupName, strCaption);
                    EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, "0");
                    SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, false, false);
                    ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, true);

                    SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor((byte)8));
                }
                break;

            case CItem.e_Type.group:

                // This case has no braces, so groupMaterial is scoped to the whole switch. It is
                // the only branch that sets the colour before filling the text.
                stGroupInfo groupMaterial = itemCtrl.GetGroupInfo(iIndex);

                SetColor("Inven_item_info_slot_rarity" + strGroupName, advanceCtrl.GetMasteryColor(groupMaterial.btGrade));

                // The group icon may live in any of six image widgets' atlases. They are tried in
                // a fixed order (rune, material, etc, part, relic, char), and the first atlas
                // containing the sprite gets it. If none matches, no image is activated or
                // changed.
                if (GetUISpriteDataAtlas("Inven_item_image_rune" + strGroupName, groupMaterial.strIcon) != null)
                {
                    ActiveUI("Inven_item_image_rune" + strGroupName, true);
                    EditUISprite("Inven_item_image_rune" + strGroupName, groupMaterial.strIcon);
                }
                else if (GetUISpriteDataAtlas("Inven_item_image_material" + strGroupName, groupMaterial.strIcon) != null)
                {
                    ActiveUI("Inven_item_image_material" + strGroupName, true);
                    EditUISprite("Inven_item_image_material" + strGroupName, groupMaterial.strIcon);
                }
                else if (GetUISpriteDataAtlas("Inven_item_image_etc" + strGroupName, groupMaterial.strIcon) != null)
                {
                    ActiveUI("Inven_item_image_etc" + strGroupName, true);
                    EditUISprite("Inven_item_image_etc" + strGroupName, groupMaterial.strIcon);
                }
                else if (GetUISpriteDataAtlas("Inven_item_image_part" + strGroupName, groupMaterial.strIcon) != null)
                {
                    ActiveUI("Inven_item_image_part" + strGroupName, true);
                    EditUISprite("Inven_item_image_part" + strGroupName, groupMaterial.strIcon);
                }
                else if (GetUISpriteDataAtlas("Inven_item_image_relic" + strGroupName, groupMaterial.strIcon) != null)
                {
                    ActiveUI("Inven_item_image_relic" + strGroupName, true);
                    EditUISprite("Inven_item_image_relic" + strGroupName, groupMaterial.strIcon);
                }
                else if (GetUISpriteDataAtlas("Inven_item_image_char" + strGroupName, groupMaterial.strIcon) != null)
                {
                    ActiveUI("Inven_item_image_char" + strGroupName, true);
                    EditUISprite("Inven_item_image_char" + strGroupName, groupMaterial.strIcon);
                }
                EditUILabelText("txt_Inven_item_name" + strGroupName, groupMaterial.iCodeName);
                EditUILabelText("txt_Inven_item_type" + strGroupName, groupMaterial.iCodeOption);
                EditUILabelText("txt_Inven_item_info" + strGroupName, groupMaterial.iCodeExplain);
                EditUILabelText("txt_Inven_item_info_gold_num" + strGroupName, InsertComma(groupMaterial.iSellPrice.ToString()));
                SetUIButtonEnabled("Btt_inven_item_info_sell" + strGroupName, (groupMaterial.iSellPrice != 0), false);
                ActiveUI("txt_Inven_item_info_gold_txt" + strGroupName, groupMaterial.iSellPrice == 0);

                // Unlike the etc branch, this shows the parts image whenever a second icon exists,
                // with no index exception.
                ActiveUI("etc_equip_parts_set" + strGroupName, !string.IsNullOrEmpty(groupMaterial.strIcon2));
                if (!string.IsNullOrEmpty(groupMaterial.strIcon2))
                {
                    EditUISprite("etc_equip_parts" + strGroupName, groupMaterial.strIcon2);
                }
                break;
        }

        // The count label is hidden for etc items, for a count of 0, and for the listed indices
        // and day packs. Otherwise it reads "x" plus the comma-formatted count, e.g. "x12".
        if ((eType == CItem.e_Type.etc) || (iItemCount == 0))
        {
            ActiveUI("Inven_item_info_count" + strGroupName, false);
        }
        else if ((iIndex == 410001) || (iIndex == 470001) || (iIndex == 470005) || (iIndex == 470003) || (iIndex == 470002) || CDefine.IsDayPack(iIndex))
        {
            ActiveUI("Inven_item_info_count" + strGroupName, false);
        }
        else
        {
            ActiveUI("Inven_item_info_count" + strGroupName, true);
            EditUILabelText("Inven_item_info_count" + strGroupName, "x" + InsertComma(iItemCount.ToString()));
        }
    }

    public void EH_btn_ReleaseItemDetail(System.Object data)
    {
        // This passes the clone name without the ItemDetail suffix that the press handler uses in
        // its lookup, whereas both skill release handlers pass the suffixed name.
        RemovePopupUI("popup_inven_item_info(Clone)", true);
    }

    /// <summary>
    /// The payload types differ from the item handler: slot 1 must be a string, slot 2 an
    /// stCharacterInfo and slot 3 a CCharacter, all cast directly. Only slot 1 is checked for null.
    /// </summary>
    public void EH_btn_PressSkillDetail(System.Object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        string iIndex = (string)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        stCharacterInfo info = (stCharacterInfo)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        CCharacter chr = (CCharacter)GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        string strGroupName = "SkillDetail";

        // The character and pet skill handlers share this popup name and suffix, so whichever is
        // pressed first creates the one instance and the other refills it.
        if (GetUI("popup_element_skill_info(Clone)" + strGroupName) == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_element_skill_info"));

            AddDynamicUI(go.transform, "Anchor", strGroupName);

            AddPopupUI(go.name, CChildUI.EChildID.none);

            // The button's global position is applied as the popup's local position, with z forced
            // to -2000 and no edge clamping or lift, unlike the item popup.
            Vector3 v3Pos = GetGlobalPosition(((GameObject)data).name);
            v3Pos.z = -2000f;
            SetLocalPosition(go.name, v3Pos);
        }

        // All filling is handed to SetSkillInfomation, and it runs on every press, including when
        // the popup already existed.
        SetSkillInfomation(strGroupName, iIndex, info, chr);
    }

    public void EH_btn_ReleaseSkillDetail(System.Object data)
    {
        RemovePopupUI("popup_element_skill_info(Clone)SkillDetail", true);
    }

    /// <summary>
    /// This mirrors the character skill handler, but slot 2 must be an stPetInfo and slot 3 a CPet.
    /// </summary>
    public void EH_btn_PressPetSkillDetail(System.Object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        string iIndex = (string)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        stPetInfo info = (stPetInfo)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        CPet pet = (CPet)GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        string strGroupName = "SkillDetail";

        if (GetUI("popup_element_skill_info(Clone)" + strGroupName) == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_element_skill_info"));

            AddDynamicUI(go.transform, "Anchor", strGroupName);

            AddPopupUI(go.name, CChildUI.EChildID.none);

            Vector3 v3Pos = GetGlobalPosition(((GameObject)data).name);
            v3Pos.z = -2000f;
            SetLocalPosition(go.name, v3Pos);
        }

        // Filling goes to SetPetSkillInfomation instead, with the same shared popup and suffix.
        SetPetSkillInfomation(strGroupName, iIndex, info, pet);
    }

    public void EH_btn_ReleasePetSkillDetail(System.Object data)
    {
        // This removes the shared skill popup, so it also closes one opened by the character skill
        // handler.
        RemovePopupUI("popup_element_skill_info(Clone)SkillDetail", true);
    }
}
