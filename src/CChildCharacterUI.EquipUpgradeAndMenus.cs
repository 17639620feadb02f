/*
 * Drives the character screen: it fills the stat labels, places pet and character models under the
 * "Btt_comment" node, and chooses which skin is drawn and animated. It also builds the equipment
 * upgrade grid, runs upgrades and smelts, and switches between menu tabs. The methods share state
 * through fields: m_iCharacter and m_iPet pick the subject, m_dicSelectSkin picks the skin, and
 * m_DicUnit and m_DicPet hold the loaded models. An upgrade runs in this order: the grid's button
 * calls EH_btn_equip_upgrade, then equip_upgrade, then DispUpgradeEffect, whose named coroutine
 * removes the effect 2.5 seconds later. Each tab handler sets m_eDisplayUI and the tab sprites,
 * then calls swap_character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CChildCharacterUI : CChildUI
{
    /// <summary>
    /// Fills the stat panel from one of two sources. For an owned character (pHaveCharacter not
    /// null) it reads that instance's pPlayerInfo and option stats. Otherwise it asks
    /// CCharacterControl for the stats of character sCharacterInfo.iIndex, using the current user's
    /// info.
    /// </summary>
    void disp_characterinfo(stCharacterInfo sCharacterInfo, CCharacter pHaveCharacter)
    {
        // Hidden on every call, in both branches.
        m_CUI.ActiveUI("Btt_skinoption", false);

        if (pHaveCharacter != null)
        {
            // Runs before any value is read, so every label shows figures taken after this reset.
            pHaveCharacter.ResetStatsPoint(false);

            // Whole-number stats go through InsertAlphabet with 2. Percentage stats below are
            // instead rounded to 2 places by ToHalfAdjust, comma-formatted, and given a "%"
            // suffix.
            m_CUI.EditUILabelText("playHP", m_CUI.InsertAlphabet(pHaveCharacter.pPlayerInfo.biMaxHP.ToString(), 2));
            m_CUI.EditUILabelText("playAtt", m_CUI.InsertAlphabet(pHaveCharacter.pPlayerInfo.biDispAttack.ToString(), 2));
            m_CUI.EditUILabelText("playDef", m_CUI.InsertAlphabet(pHaveCharacter.pPlayerInfo.biDeffence.ToString(), 2));
            // Critical rate is the base rate plus the base scaled by lastCriticalPercentIncrease
            // as a percentage. Example: base 20 and last increase 50 give 20 + 20 × 0.5 = 30,
            // shown as "30%".
            m_CUI.EditUILabelText("playCri", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pHaveCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease) + pHaveCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease) * (pHaveCharacter.GetOptionStats(CItem.e_OptionType.lastCriticalPercentIncrease) * 0.01f), 2).ToString()), "%"));
            m_CUI.EditUILabelText("playparry", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pHaveCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease), 2).ToString()), "%"));

            // The label keys are layout names, not the stat shown: "playHP_up" gets attack speed,
            // "playAtt_up" gets move speed, and the two piercing labels get defence penetrate and
            // defence mastery.
            m_CUI.EditUILabelText("playHP_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pHaveCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease), 2).ToString()), "%"));
            m_CUI.EditUILabelText("playAtt_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pHaveCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease), 2).ToString()), "%"));
            m_CUI.EditUILabelText("att_piercing_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pHaveCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease), 2).ToString()), "%"));
            m_CUI.EditUILabelText("def_piercing_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pHaveCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease), 2).ToString()), "%"));
        }
        else
        {
            // Unowned branch: the flat stats come from GetStats with the arguments 1 and 1. The
            // percentage stats come from GetStats2.
            CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            m_CUI.EditUILabelText("playHP", m_CUI.InsertAlphabet(pCharacterControl.GetStats(pUserInfo, sCharacterInfo.iIndex, 1, 1, CItem.e_OptionType.hpIncrease).ToString(), 2));
            m_CUI.EditUILabelText("playAtt", m_CUI.InsertAlphabet(pCharacterControl.GetStats(pUserInfo, sCharacterInfo.iIndex, 1, 1, CItem.e_OptionType.attackIncrease).ToString(), 2));
            m_CUI.EditUILabelText("playDef", m_CUI.InsertAlphabet(pCharacterControl.GetStats(pUserInfo, sCharacterInfo.iIndex, 1, 1, CItem.e_OptionType.defenceIncrease).ToString(), 2));
            // Unlike the owned branch, this critical value is shown as GetStats2 returns it. It is
            // not scaled by lastCriticalPercentIncrease.
            m_CUI.EditUILabelText("playCri", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex, CItem.e_OptionType.criticalPercentIncrease), 2).ToString()), "%"));
            m_CUI.EditUILabelText("playparry", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex, CItem.e_OptionType.criticalAttackIncrease), 2).ToString()), "%"));

            m_CUI.EditUILabelText("playHP_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex, CItem.e_OptionType.attackSpeedIncrease), 2).ToString()), "%"));
            m_CUI.EditUILabelText("playAtt_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex, CItem.e_OptionType.moveSpeedIncrease), 2).ToString()), "%"));
            m_CUI.EditUILabelText("att_piercing_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex, CItem.e_OptionType.defencePenetrateIncrease), 2).ToString()), "%"));
            m_CUI.EditUILabelText("def_piercing_up", m_CUI.SbString(m_CUI.InsertComma(CDefine.ToHalfAdjust(pCharacterControl.GetStats2(pUserInfo, sCharacterInfo.iIndex, CItem.e_OptionType.defenceMasteryIncrease), 2).ToString()), "%"));
        }
    }

    /// <summary>
    /// Coroutine that waits fDelay seconds and then builds the model for the selected pet at scale
    /// 130. It stores the model in m_DicPet under the pet's index and parents it to "Btt_comment"
    /// at m_v3SelectPosition.
    /// </summary>
    public IEnumerator LoadPet(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // Read after the wait, so the pet shown is whichever was selected when the delay ended,
        // not when the coroutine started.
        int _iPet = m_iPet;
        CPetControl pPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        stPetInfo sPetInfo = pPetControl.GetPetInfo(_iPet);

        CUnit pUnit = CGlobalUI.MakeUserPet(m_CUI, CSingleton<CClient>.Instance.pUser, Vector3.zero, sPetInfo.sModel, _iPet, 130f);

        // The true argument includes inactive children, so every object under the model is
        // switched on, even parts the prefab ships disabled.
        Component[] thisComponents = pUnit.pVisual.pGameObject.GetComponentsInChildren<Component>(true);
        for (int i = 0; i < thisComponents.Length; i++)
        {
            thisComponents[i].gameObject.SetActive(true);
        }
        
        // Assigning by index replaces any earlier entry for this pet.
        m_DicPet[_iPet] = pUnit;
        m_CUI.SetLayer("", 8, true, m_DicPet[_iPet].pVisual.pGameObject);
        // The parent is set before localPosition, so m_v3SelectPosition is taken relative to the
        // "Btt_comment" node.
        m_DicPet[_iPet].pVisual.pTransform.parent = m_CUI.GetUI("Btt_comment").gameObject.transform;
        m_DicPet[_iPet].pVisual.pTransform.localPosition = m_v3SelectPosition;

        // Reuses the model's CLockPosition if it has one, otherwise adds one. It then calls setPet
        // before Reset, in that order.
        CLockPosition pLockPosition = (CLockPosition)pUnit.pVisual.pGameObject.GetComponent(typeof(CLockPosition));
        
        if (pLockPosition == null)
            pLockPosition = (CLockPosition)pUnit.pVisual.pGameObject.AddComponent(typeof(CLockPosition));

        pLockPosition.setPet();
        pLockPosition.Reset();

        CGlobalUI.RenderPart(m_CUI, m_DicPet[_iPet]);

        // Final scale is 130 times the pet's fScale. Example: an fScale of 0.8 gives 104.
        m_CUI.SetLocalScale(m_DicPet[_iPet].pVisual.pGameObject.name, 130f * sPetInfo.fScale, m_DicPet[_iPet].pVisual.pGameObject);

        m_CUI.EH_btn_popup_empty_cha();
        // Clears the pet layer flag once the model is placed.
        m_bPetLayerUpdate = false;
    }

    /// <summary>
    /// Coroutine that waits fDelay seconds, then builds the model for the selected character in its
    /// selected skin. m_DicUnit[m_iCharacter] and m_dicSelectSkin[m_iCharacter] must already exist,
    /// because both are indexed without a check.
    /// </summary>
    public IEnumerator LoadCharacter(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        int _iCharacter = m_iCharacter;
        // Both indices are read after the wait, so a selection change during the delay decides
        // which model is made.
        int _iSkin = m_dicSelectSkin[m_iCharacter];

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(_iCharacter);

        CUnit pUnit = CGlobalUI.MakeUserUnit(m_CUI, CSingleton<CClient>.Instance.pUser, Vector3.zero, sCharacterInfo.dicSkin[_iSkin].strModel, _iCharacter, 130f);

        // After this block and the assignment below, the entry for the skin holds the new unit,
        // whether or not it existed before.
        if (!m_DicUnit[_iCharacter].ContainsKey(_iSkin))
        {
            m_DicUnit[_iCharacter].Add(_iSkin, pUnit);
        }
        m_DicUnit[_iCharacter][_iSkin] = pUnit;
        m_DicUnit[_iCharacter][_iSkin].pVisual.pTransform.parent = m_CUI.GetUI("Btt_comment").gameObject.transform;
        m_DicUnit[_iCharacter][_iSkin].pVisual.pTransform.localPosition = m_v3SelectPosition;
        // Scale is 130 times the character's fScale. Example: an fScale of 1.2 gives 156.
        m_CUI.SetLocalScale(m_DicUnit[_iCharacter][_iSkin].pVisual.pGameObject.name, 130f * sCharacterInfo.fScale, m_DicUnit[_iCharacter][_iSkin].pVisual.pGameObject);

        m_CUI.EH_btn_popup_empty_cha();
        m_bLayerUpdate = false;
    }

    /// <summary>
    /// Shows one skin of a character and hides the rest. The chosen skin is drawn through
    /// RenderPart, and every other loaded skin has its renderers disabled. If _iSkin is not among
    /// the loaded keys, all skins end up hidden. An unknown character returns with no change.
    /// </summary>
    void swap_skin(int _iCharacter, int _iSkin)
    {
        if (!m_DicUnit.ContainsKey(_iCharacter))
        {
            return;
        }

        foreach (int iKey in m_DicUnit[_iCharacter].Keys)
        {
            if (iKey == _iSkin)
            {
                CGlobalUI.RenderPart(m_CUI, m_DicUnit[_iCharacter][iKey]);
            }
            else
            {
                m_CUI.RendererEnableUI("", false, m_DicUnit[_iCharacter][iKey].pVisual.pGameObject);
            }
        }
    }

    /// <summary>
    /// Per-call motion update for the selected pet. It needs an entry for m_iPet whenever m_DicPet
    /// is not empty.
    /// </summary>
    void UpdateLobbyPetMotion()
    {
        if (m_DicPet.Count == 0)
        {
            return;
        }

        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

        int idleState = -1;
        float subState = 0;
        CAnimatorController.e_State curState = CAnimatorController.e_State.Select;

        // idleState comes back as -1 when CVisualControl has no new lobby motion on this call.
        pVisualControl.UpdateLobbyMotion(ref idleState, ref subState);

        if (idleState != -1)
        {
            // The pet always gets the Idle state here, whatever value idleState holds. Only
            // subState is copied from the returned values.
            m_DicPet[m_iPet].SetAnimState((int)CAnimatorController.e_State.Idle, true);
            m_DicPet[m_iPet].SetAnimSubState(subState);
        }

        // While a substate is playing, if the animator has just moved into Select since the last
        // call, the substate is reset to 0 so it does not carry into the select pose.
        if (m_DicPet[m_iPet].GetAnimSubState() != 0)
        {
            curState = m_DicPet[m_iPet].GetAnimState();
            if (m_ePrevState != curState)
            {
                if (curState == CAnimatorController.e_State.Select)
                {
                    m_DicPet[m_iPet].SetAnimSubState(0);
                }
            }
        }

        // When no substate was playing, curState stays Select, so the next call compares against
        // Select. UpdateLobbyMotion writes this same field.
        m_ePrevState = curState;
    }

    /// <summary>
    /// Same motion update for the character models, run across every loaded skin of m_iCharacter.
    /// It needs m_DicUnit[m_iCharacter] to exist when the dictionary is not empty.
    /// </summary>
    void UpdateLobbyMotion()
    {
        if (m_DicUnit.Count == 0)
        {
            return;
        }

        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

        int idleState = -1;
        float subState = 0;
        CAnimatorController.e_State curState = CAnimatorController.e_State.Select;

        pVisualControl.UpdateLobbyMotion(ref idleState, ref subState);

        // Only the selected skin takes the returned motion and the Select substate reset. Every
        // other skin is held in HideIdle with substate 0.
        foreach (int iSkin in m_DicUnit[m_iCharacter].Keys)
        {
            if (m_dicSelectSkin[m_iCharacter] == iSkin)
            {
                if (idleState != -1)
                {
                    // Unlike the pet path, the character takes the actual idleState value returned
                    // by UpdateLobbyMotion.
                    m_DicUnit[m_iCharacter][iSkin].SetAnimState(idleState, true);
                    m_DicUnit[m_iCharacter][iSkin].SetAnimSubState(subState);
                }

                if (m_DicUnit[m_iCharacter][iSkin].GetAnimSubState() != 0)
                {
                    curState = m_DicUnit[m_iCharacter][iSkin].GetAnimState();
                    if (m_ePrevState != curState)
                    {
                        if (curState == CAnimatorController.e_State.Select)
                        {
                            m_DicUnit[m_iCharacter][iSkin].SetAnimSubState(0);
                        }
                    }
                }
            }
            else
            {
                m_DicUnit[m_iCharacter][iSkin].SetAnimState((int)CAnimatorController.e_State.HideIdle, true);
                m_DicUnit[m_iCharacter][iSkin].SetAnimSubState(0);
            }
        }

        m_ePrevState = curState;
    }

    /// <summary>
    /// Builds or refreshes the equipment grid for m_iCharacter. It places one element_equip per
    /// item, three per row in element_equip_slot rows, and wires each element's press, release and
    /// upgrade buttons.
    /// </summary>
    private void PopupEquipDetail()
    {
        // part stays empty, so every element name is just a prefix followed by the item index.
        string part = "";

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // Loaded once and instantiated per missing element below.
        GameObject prefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_equip");
        GameObject obj = null;

        int equipIndex = 0;
        int slotIndex = 0;
        int columnIndex = 0;

        List<stEquipInfo> sequipCharInfo = pItemControl.GetCharEquipList(m_iCharacter);

        // m_iMaxEquipCount only grows. It remembers the most items ever shown, so clones left over
        // from a character with more equipment can be hidden in the loop.
        if (m_iMaxEquipCount < sequipCharInfo.Count)
            m_iMaxEquipCount = sequipCharInfo.Count;

        for (int idx = 0; idx < m_iMaxEquipCount; ++idx)
        {
            string s_idx = idx.ToString();
            stEquipInfo s_equipinfo = null;

            if (idx < sequipCharInfo.Count)
            {
                s_equipinfo = sequipCharInfo[idx];
            }
            else
            {
                // Surplus clones are deactivated, not destroyed, and are switched back on with
                // ActiveUI when a later list needs them.
                if (m_CUI.GetUI(m_CUI.SbString("element_equip(Clone)", s_idx)) != null)
                    m_CUI.ActiveUI(m_CUI.SbString("element_equip(Clone)", s_idx), false);

                continue;
            }

            // A new row starts every third item. Example: with 5 items, indices 0 to 2 go in row 1
            // at columns 0 to 2, and indices 3 and 4 go in row 2 at columns 0 and 1.
            if (equipIndex % 3 == 0)
            {
                slotIndex++;
                columnIndex = 0;
                // A row is created only when missing, so reopening the grid reuses rows made
                // earlier.
                if (m_CUI.GetUI(m_CUI.SbString("element_equip_slot(Clone)", slotIndex)) == null)
                {
                    GameObject slot_prefab = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/element_equip_slot"));
                    m_CUI.AddDynamicUI(slot_prefab.transform, m_CUI.SbString("UI_equipment_upgrade_grid"), m_CUI.SbString(slotIndex));
                }
            }
            equipIndex++;
            columnIndex++;

            if (m_CUI.GetUI(m_CUI.SbString("element_equip(Clone)", s_idx)) == null)
            {
                obj = (GameObject)Object.Instantiate(prefab);

                // The element's parent name is built from "equip_slot", the zero-based column
                // (columnIndex - 1) and the row number.
                m_CUI.AddDynamicUI(obj.transform, m_CUI.SbString("equip_slot", columnIndex - 1, slotIndex), s_idx.ToString());
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("element_equip(Clone)", s_idx), true);
            }

            // The press and release handlers live on m_CUI. Press carries the character index as
            // data and the item part as data2, so the detail popup knows which item to show.
            m_CUI.EditButtonLinkScript(m_CUI.SbString(part, "background_EquipSlot", s_idx), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString(part, "background_EquipSlot", s_idx), "EH_btn_PressEquipDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString(part, "background_EquipSlot", s_idx), m_iCharacter, UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData2(m_CUI.SbString(part, "background_EquipSlot", s_idx), s_equipinfo.eItemPart, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString(part, "background_EquipSlot", s_idx), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString(part, "background_EquipSlot", s_idx), "EH_btn_ReleaseEquipDetail", UIButtonMessage.Trigger.OnRelease);

            // 장비.
            m_CUI.SetEquipInfomation(part, s_idx, m_iCharacter, s_equipinfo.eItemPart);
            // The upgrade button carries the item part and the upgrade tab that is active at build
            // time. EH_btn_equip_upgrade reads these values back when the button is clicked.
            m_CUI.EditButtonLinkScript(m_CUI.SbString(part, "Btt_upgrade_item", s_idx), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString(part, "Btt_upgrade_item", s_idx), "EH_btn_equip_upgrade", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString(part, "Btt_upgrade_item", s_idx), s_equipinfo.eItemPart, UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData2(m_CUI.SbString(part, "Btt_upgrade_item", s_idx), CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab, UIButtonMessage.Trigger.OnClick);
        } // for..

        // Forces the scroll panel back inside its bounds and repositions the grid at once, so rows
        // added or hidden this call are laid out before RefreshNewMark runs.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("UI_equipment_upgrade_Panel", 0));
        m_CUI.SetUIGridRepositionNow("UI_equipment_upgrade_grid");

        RefreshNewMark(true);
    }

    void EH_btn_equip_upgrade(object data)
    {
        // Ignores clicks on buttons with no stored part. The tab read next is not checked.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CItem.e_ItemPart eItemPart = (CItem.e_ItemPart)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CGlobalUI.e_EquipUpgradeTab eEquipUpgradeTab = (CGlobalUI.e_EquipUpgradeTab)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        
        equip_upgrade(eItemPart, eEquipUpgradeTab);
    }

    /// <summary>
    /// Applies one level of upgrade or smelt to a part of m_iCharacter's equipment, depending on
    /// the tab. It returns true only when the level was applied and materials were spent. A missing
    /// upgrade record, a level already at maximum or too few materials return false with no change,
    /// the last two after a centred two-second message.
    /// </summary>
    private bool equip_upgrade(CItem.e_ItemPart eItemPart, CGlobalUI.e_EquipUpgradeTab eEquipUpgradeTab)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CCharacter.cItemUpgrade pCharacter = pUserInfo.GetItemUpgrade(m_iCharacter, eItemPart);
        if (pCharacter == null)
            return false;

        bool bIsMax = false;
        // Both tabs compare against the same sMaxLevel, but upgrade checks sLevel and smelt checks
        // sSmeltLevel. Example: with sMaxLevel 10 and sLevel 10, the upgrade tab reports
        // lastUpgrade while smelting can still go ahead.
        if (eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade)
            bIsMax = (pCharacter.sEquipInfo.sMaxLevel <= pCharacter.sLevel);
        else
            bIsMax = (pCharacter.sEquipInfo.sMaxLevel <= pCharacter.sSmeltLevel);

        // 마지막 장비인지.
        if (bIsMax)
        {
            CSystemMessageControl pSMControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            pSMControl.Add(E_SYS_MESSAGE.centerItem, 2f, pLangControl.GetText((int)CLanguageControl.eText.lastUpgrade), 0f);

            return false;
        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stEquipInfo sEquipInfo = pItemControl.GetEquipInfo(m_iCharacter, eItemPart);

        // 재료 수량이 모자른지
        bool bIsNoItem = false;
        int iCost = 0;
        if (eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade)
        {
           // The cost is taken for the current level, before it is raised. Example: if the cost at
           // level 3 is 5 and the user holds 4 of iMaterialUpgrade, bIsNoItem is true.
           iCost = (int)pItemControl.GetMaterialCost(sEquipInfo.strCountUpgrade, pCharacter.sLevel);
            bIsNoItem = (pUserInfo.GetItemCount(sEquipInfo.iMaterialUpgrade) < iCost); 
        }
        else
        {
            iCost = (int)pItemControl.GetMaterialCost(sEquipInfo.strCountSmelt, pCharacter.sSmeltLevel);
            bIsNoItem = (pUserInfo.GetItemCount(sEquipInfo.iMaterialSmelt) < iCost); 
        }

        // 강화 아이템이 없으면..
        if (bIsNoItem)
        {
            CSystemMessageControl pSMControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            pSMControl.Add(E_SYS_MESSAGE.centerItem, 2f, pLangControl.GetText((int)CLanguageControl.eText.lessMaterial), 0f);

            return false;
        }

        // 장비 레벨업
        if (eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade)
        {
            // The level is raised before the material is spent. iCost was already fixed above, so
            // this order does not change the amount charged.
            pUserInfo.SetItemUpgrade(m_iCharacter, pCharacter.iIndex);
            pUserInfo.UseItem(sEquipInfo.iMaterialUpgrade, iCost);
        }
        else
        {
            pUserInfo.SetItemSmelt(m_iCharacter, pCharacter.iIndex);
            pUserInfo.UseItem(sEquipInfo.iMaterialSmelt, iCost);
        }

        // 효과음
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        // UI 정보 갱신
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        //트레킹추가 - 캐릭터별 장비강화(n-캐릭터n-강화타입)
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(m_iCharacter);
        // Logs an "EquipUp" event with the character's eCharacter name and the part name, with a
        // count of 1.
        CSingleton<CClient>.Instance.TrackEvent("EquipUp", sCharacterInfo.eCharacter.ToString(), eItemPart.ToString() , string.Empty, 1);

        // 강화 성공 UI 연출.
        m_CUI.RemoveActiveUI(m_CUI.SbString("hunter_rank_lv_image", "_detail"));
        // Success animation: the rank image is cleared, then activated and tweened. The last call
        // deactivates it after the tween's duration, so it plays once and hides.
        m_CUI.SetTweenerEnable(m_CUI.SbString("item_info_slot", "_detail"), true, false);

        m_CUI.ActiveUI(m_CUI.SbString("hunter_rank_lv_image", "_detail"), true);
        m_CUI.SetTweenerEnable(m_CUI.SbString("hunter_rank_lv_image", "_detail"), true, false);
        m_CUI.ActiveUI(m_CUI.SbString("hunter_rank_lv_image", "_detail"), false, false, m_CUI.GetTweenTime(m_CUI.SbString("hunter_rank_lv_image", "_detail")));

        // 트리거 체크..
        CQuestControl.e_Action eActionType = CQuestControl.e_Action.levelupWeapon;

        // The quest action comes from the record's own eItemT_Part, not the eItemPart argument.
        // Parts other than these four keep the levelupWeapon default.
        switch (pCharacter.sEquipInfo.eItemT_Part)
        {
            case CItem.e_ItemPart.weapon: eActionType = CQuestControl.e_Action.levelupWeapon; break;
            case CItem.e_ItemPart.armor: eActionType = CQuestControl.e_Action.levelupArmor; break;
            case CItem.e_ItemPart.glove: eActionType = CQuestControl.e_Action.levelupGlove; break;
            case CItem.e_ItemPart.shoes: eActionType = CQuestControl.e_Action.levelupShoes; break;
        }

        // Quest progress is counted only for upgrades; a smelt advances no quest. Each upgrade
        // counts once toward the part-specific action and once toward levelupEquip.
        if (eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade)
        {
            // 무기/방어구/장갑/신발 레벨업
            pUserInfo.QuestProcess(eActionType, 1, 0, m_iCharacter);
            // 장비 레벨업
            pUserInfo.QuestProcess(CQuestControl.e_Action.levelupEquip, 1, 0, m_iCharacter);       
        }

        // 정보 갱신
        swap_character(CItem.e_ItemPart.weapon);
        // Runs after swap_character has refreshed the screen, so the effect prefab is added on top
        // of the refreshed UI.
        DispUpgradeEffect(eItemPart, eEquipUpgradeTab);

        return true;
    }
    
    /// <summary>
    /// Started by name in DispUpgradeEffect, which lets that method cancel a pending removal with
    /// StopCoroutine by name.
    /// </summary>
    public IEnumerator DestroyEquipment_up_set(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        
        RemoveEquipment_up_set();
    }

    void RemoveEquipment_up_set()
    {
        m_CUI.RemoveDynamicUI("Equipment_up_set(Clone)");
    }

    private void DispUpgradeEffect(CItem.e_ItemPart eItemPart, CGlobalUI.e_EquipUpgradeTab eEquipUpgradeTab)
    {
        // Cancels the timer from an earlier upgrade so it cannot remove this new effect before its
        // own 2.5 seconds are up.
        StopCoroutine("DestroyEquipment_up_set");

        // Only one effect instance exists at a time. Any remaining one is removed before the new
        // prefab is added under "Anchor".
        if (m_CUI.GetUI("Equipment_up_set(Clone)") != null)
            m_CUI.RemoveDynamicUI("Equipment_up_set(Clone)");

        GameObject prefab = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/FX/Equipment_up_set"));

        m_CUI.AddDynamicUI(prefab.transform, "Anchor");

        m_CUI.SetDispUpgradeEffect(m_iCharacter, eItemPart, eEquipUpgradeTab);

        // The end button lets the player close the effect before the timer does.
        m_CUI.EditButtonLinkScript("Btt_Equipment_end", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_Equipment_end", "close_equipemnt_effect", UIButtonMessage.Trigger.OnClick);

        StartCoroutine("DestroyEquipment_up_set", 2.5f);  // 일정시간 후 없앰.
    }

    void close_equipemnt_effect()
    {
        m_CUI.RemoveDynamicUI("Equipment_up_set(Clone)");
    }

    // Main 돌아가기
    void EH_btn_UI_GoMain()
    {
        m_CUI.EH_btn_GoMain();
    }

    // Press UI Pop-up close
    void Close_PressUI()
    {
        // Removes the four detail popups. The tab handlers call this only when switching to a
        // different tab, so pressing the current tab again leaves them open.
        m_CUI.RemovePopupUI("popup_element_equip_info(Clone)EquipDetail");
        m_CUI.RemovePopupUI("popup_element_skill_info(Clone)SkillDetail");
        m_CUI.RemovePopupUI("popup_inven_item_info(Clone)");
        m_CUI.RemovePopupUI("popup_stats_info(Clone)");
    }

    // 스탯 탭
    void EH_btn_UI_Status(object data)
    {
        // The status tab clears the submenu name, while the other tabs set their own.
        CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = "";

        if (m_eDisplayUI != e_DisplayUI.characterinfo)
        {
            Close_PressUI();
        }
        // Set after the comparison above, so the check always sees the previous tab.
        m_eDisplayUI = e_DisplayUI.characterinfo;

        m_CUI.ActiveUI("sprite_select_menu_info", true);
        m_CUI.ActiveUI("sprite_select_menu_upgrade", false);
        m_CUI.ActiveUI("sprite_select_menu_skill", false);
        m_CUI.ActiveUI("sprite_select_menu_formation", false);
        m_CUI.ActiveUI("sprite_select_menu_mastery", false);
        m_CUI.ActiveUI("sprite_select_menu_costume", false);
 
        swap_character(CItem.e_ItemPart.weapon);
    }

    // 인벤토리 탭
    void EH_btn_UI_Inventory(object data)
    {
        if (m_eDisplayUI != e_DisplayUI.inventory)
        {
            Close_PressUI();
        }
        m_eDisplayUI = e_DisplayUI.inventory;

        m_CUI.ActiveUI("sprite_select_menu_info", false);
        // Under the inventory tab, the highlighted sprite is "sprite_select_menu_upgrade". This
        // handler leaves m_strGoSubMenu unchanged.
        m_CUI.ActiveUI("sprite_select_menu_upgrade", true);
        m_CUI.ActiveUI("sprite_select_menu_skill", false);
        m_CUI.ActiveUI("sprite_select_menu_formation", false);
        m_CUI.ActiveUI("sprite_select_menu_mastery", false);
        m_CUI.ActiveUI("sprite_select_menu_costume", false);
        swap_character(CItem.e_ItemPart.weapon);
    }

    // 강화 탭
    void EH_btn_UI_Upgrade(object data)
    {
        CItem.e_ItemPart ePart = CItem.e_ItemPart.none;
        if (data != null && m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
        {
            ePart = (CItem.e_ItemPart)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        }
        // Every entry into this tab sets the submenu to "use_part_weapon", whatever part the
        // button carried.
        CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = "use_part_weapon";

        if (m_eDisplayUI != e_DisplayUI.upgrade)
        {
            Close_PressUI();
        }
        m_eDisplayUI = e_DisplayUI.upgrade;

        m_CUI.ActiveUI("sprite_select_menu_info", false);
        m_CUI.ActiveUI("sprite_select_menu_upgrade", true);
        m_CUI.ActiveUI("sprite_select_menu_skill", false);
        m_CUI.ActiveUI("sprite_select_menu_formation", false);
        m_CUI.ActiveUI("sprite_select_menu_mastery", false);
        m_CUI.ActiveUI("sprite_select_menu_costume", false);
        swap_character(CItem.e_ItemPart.weapon);
    }

    void EH_btn_UI_Upgrade_menu(object data)
    {
        // Switches between the upgrade and smelt tabs. It does nothing when the button has no data
        // or the tab is already active.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CGlobalUI.e_EquipUpgradeTab eTab = (CGlobalUI.e_EquipUpgradeTab)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if (CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab == eTab)
            return;

        // The grid stores this tab on each upgrade button when it is built, so clicks use the tab
        // that was active when the grid was last built.
        CSingleton<CGlobalUI>.Instance.eEquipUpgradeTab = eTab;
        
        swap_character(CItem.e_ItemPart.weapon);
    }

    // 스킬 탭
    void EH_btn_UI_Skill(object data)
    {
        CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = "use_skill";

        if (m_eDisplayUI != e_DisplayUI.skill)
        {
            Close_PressUI();
        }
        m_eDisplayUI = e_DisplayUI.skill;

        m_CUI.ActiveUI("sprite_select_menu_info", false);
        m_CUI.ActiveUI("sprite_select_menu_upgrade", false);
        m_CUI.ActiveUI("sprite_select_menu_skill", true);
        m_CUI.ActiveUI("sprite_select_menu_formation", false);
        m_CUI.ActiveUI("sprite_select_menu_mastery", false);
        m_CUI.ActiveUI("sprite_select_menu_costume", false);
        swap_character(CItem.e_ItemPart.weapon);
    }

    // 마스터리 탭
    void EH_btn_UI_Mastery(object data)
    {
        // Same pattern as the other tabs: set the submenu, close popups only on a real tab change,
        // then light only the mastery sprite.
        CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = "use_mastery";
        if (m_eDisplayUI != e_DisplayUI.mastery)
        {
            Close_PressUI();
        }
        m_eDisplayUI = e_DisplayUI.mastery;

        m_CUI.ActiveUI("sprite_select_menu_info", false);
        m_CUI.ActiveUI("sprite_select_menu_upgrade", false);
        m_CUI.ActiveUI("sprite_select_menu_skill", false);
        m_CUI.ActiveUI("sprite_select_menu_formation", false);
        m_CUI.ActiveUI("sprite_select_menu_mastery", true);
        m_CUI.ActiveUI("sprite_select_menu_costume", false);
        swap_character(CItem.e_ItemPart.weapon);
    }

    void EH_btn_UI_Costume(object data)
    {
        // Costume tab: same sequence, with "use_costume" and the costume sprite.
        CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = "use_costume";
        if (m_eDisplayUI != e_DisplayUI.costume)
        {
            Close_PressUI();
        }
        m_eDisplayUI = e_DisplayUI.costume;

        m_CUI.ActiveUI("sprite_select_menu_info", false);
        m_CUI.ActiveUI("sprite_select_menu_upgrade", false);
        m_CUI.ActiveUI("sprite_select_menu_skill", false);
        m_CUI.ActiveUI("sprite_select_menu_formation", false);
        m_CUI.ActiveUI("sprite_select_menu_mastery", false);
        m_CUI.ActiveUI("sprite_select_menu_costume", true);
        swap_character(CItem.e_ItemPart.weapon);
    }

    /// <summary>
    /// Hides all twelve panels of the character screen, so a caller can then switch on only the
    /// panels it needs.
    /// </summary>
    void Close_All_UI()
    {
        m_CUI.ActiveUI("UI_character_buy", false);
        m_CUI.ActiveUI("Btt_char_detail", false);
        m_CUI.ActiveUI("UI_equipment", false);
        m_CUI.ActiveUI("UI_character_info", false);
        m_CUI.ActiveUI("UI_pet_info", false);
        m_CUI.ActiveUI("UI_Inventory", false);
        m_CUI.ActiveUI("UI_upgrade_left", false);
        m_CUI.ActiveUI("UI_upgrade_right", false);
        m_CUI.ActiveUI("UI_overdrive_right", false);
        m_CUI.ActiveUI("UI_Skill", false);
        m_CUI.ActiveUI("UI_costume", false);
        m_CUI.ActiveUI("UI_mastery", false);
    }
}
