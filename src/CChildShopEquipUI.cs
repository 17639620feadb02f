/*
 * Drives the equipment-summon tab of the shop: Start loads or reuses the shop prefab, fills the
 * static help texts and calls ResetDisplay, which refreshes the counters and then runs the
 * InitScroll coroutine to bind the buy buttons and fill the reward grid. A button click goes to
 * EH_btn_Gacha, which picks one of several routes: a direct summon, the equip-box child UI, or the
 * purchase popup built by EH_btn_BuyExChange, whose OK button leads to EH_btn_BuyExchangeOK.
 * GoGacha does the actual draws, charges the user, converts accumulated item 431007 into drop-set
 * rewards, saves, redraws and posts a record to the server. Rewards from that conversion are kept
 * in m_dicMileageItem until CallMileageItem shows them and clears the dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ScottGarland;

public class CChildShopEquipUI : CChildUI
{
    /// <summary>
    /// Running total, per item index, of rewards granted by the 431007 conversion loop in GoGacha;
    /// it grows across several GoGacha calls and is only emptied by CallMileageItem, so it is null
    /// until the first conversion happens.
    /// </summary>
    Dictionary<int, int> m_dicMileageItem;

    public CChildShopEquipUI()
    {
    }

    private void OnDestroy()
    {
    }    

    private void Awake(){}


    /// <summary>
    /// Refreshes the counter labels and progress bar, then restarts InitScroll so the buttons and
    /// grid match the user's current item counts; GoGacha calls this after every summon.
    /// </summary>
    public void ResetDisplay()
    {
        CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;

        //티켓 정보
        List<stGachaItem> lstGachaItem = pItemControl.GetGachaItemListAtParent(431006);
        int iTicketCount = pUserInfo.GetItemCount(431007);
        // The threshold shown to the user is the iMileage of the first gacha entry under parent
        // 431006, or 0 when that list is null or empty; GoGacha derives the conversion threshold
        // the same way.
        int iMileageMax = (lstGachaItem != null && lstGachaItem.Count > 0) ? lstGachaItem[0].iMileage : 0;

        m_CUI.EditUILabelText("txt_shop_equip_count", m_CUI.SbString(iTicketCount , " / " , iMileageMax));
        m_CUI.EditUISpriteFillAmount("shop_equip_bar", CDefine.CalPercent(iMileageMax, iTicketCount));
        // InsertComma is applied to the string form, so a count of 12345 is shown as "x12,345".
        m_CUI.EditUILabelText("txt_equip_ticket_count", m_CUI.SbString("x", m_CUI.InsertComma(pUserInfo.GetItemCount(431006).ToString())));


        //각 슬롯
        StartCoroutine(InitScroll(0));
    }

    // Use this for initialization
    void Start()
    {
        // The prefab is only instantiated when no "(Clone)" of it exists yet; on a second visit
        // the existing object is reused and merely re-bound to the shopEquip child ID.
        if (m_CUI.GetUI(CDefine.DEMONG_SHOP_SET+"(Clone)") == null)
        {
            GameObject pObjAdUIRes = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
            m_CUI.AddDynamicUI(pObjAdUIRes.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(pObjAdUIRes.name, CChildUI.EChildID.shopEquip);

            if(!CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store))
            {                
            }

            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            pShopControl.UpdateShopBanner(true);
        }
        else
        {
            m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", CChildUI.EChildID.shopEquip);
        }

        // The tab is recorded and the account saved before CommonShopUI runs, so the shared shop
        // UI reads the equip tab as current.
        CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.equip;
        CSingleton<CFileControl>.Instance.SaveAccount();

        CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);

        CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        stEtcInfo pItemInfo = pItemControl.GetEtcInfo(431006);
        // The "[value]" placeholder becomes "fEtcValue~iEtcTime" of item 431006, which is the same
        // range GoGacha uses for the number of draws per summon; with fEtcValue 3 and iEtcTime 5
        // the text reads "3~5".
        m_CUI.EditUILabelText("equip_help", pLangControl.GetText(32201442).Replace("[value]", m_CUI.SbString(pItemInfo.fEtcValue, "~", pItemInfo.iEtcTime)));

        stDropSet sDropItem = pItemControl.GetDropSet(431005);
        // Only the first entry of drop set 431005 is used for the min~max text; GoGacha's
        // conversion loop draws from the same 431005 id via GetStageItem.
        m_CUI.EditUILabelText("equip_nothing", pLangControl.GetText(32201445).Replace("[value1]", pLangControl.GetText(sDropItem.iNameCode)).Replace("[value2]", m_CUI.SbString(sDropItem.lstDropItemSet[0].iDropMin, "~", sDropItem.lstDropItemSet[0].iDropMax)));

        m_CUI.SetColor("rarity_equip_reward", pAdvControl.GetMasteryColor((byte)pItemInfo.btGrade));

        // The reward button needs both a press and a release binding, each carrying 431004, so the
        // item detail opens while held and closes when released; these handlers live on m_CUI, not
        // on this component.
        m_CUI.EditButtonLinkScript("btt_equip_reward", m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction("btt_equip_reward", "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData("btt_equip_reward", 431004, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript("btt_equip_reward", m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction("btt_equip_reward", "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData("btt_equip_reward", 431004, UIButtonMessage.Trigger.OnRelease);

        // Called last so the counters and the coroutine see the tab and labels set up above.
        ResetDisplay();
    }

    /// <summary>
    /// Returns false unconditionally for this screen.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Binds the four buy buttons, decides which of them are visible and rebuilds the reuse grid
    /// from the gacha list of 431006; fDelay is passed in by the caller, and ResetDisplay passes 0.
    /// </summary>
    IEnumerator InitScroll(float fDelay)
    {
        bool z = true;

        // Even with a delay of 0, WaitForSeconds still suspends the coroutine before the rest
        // runs.
        yield return new WaitForSeconds(fDelay);

        String strUIGrid = "shop_equip_set_grid"; 
        String strElement = "element_equip_help";

        // Stops quietly when the grid object is not present, which also skips the button bindings
        // below.
        if (m_CUI.GetUI(strUIGrid) == null)
            yield break;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        // Shop entries 803 and 804 back the two cash buttons and 805 backs the ticket button;
        // their price and count fields feed the labels and the button data below.
        stShopItem sShopCashOne = pShopControl.GetShopItemInfo(803);
        stShopItem sShopCashTen = pShopControl.GetShopItemInfo(804);
        stShopItem sShopCashTicket = pShopControl.GetShopItemInfo(805);
        m_CUI.EditUILabelText("equip_cash01", m_CUI.InsertComma(sShopCashOne.iPriceCash.ToString()));
        m_CUI.EditUILabelText("equip_cash02", m_CUI.InsertComma(sShopCashTen.iPriceCash.ToString()));

        m_CUI.EditUILabelText("txt_equip_spc01", m_CUI.SbString(sShopCashOne.iItemCount, " ", pLangControl.GetText(20000699)));
        m_CUI.EditUILabelText("txt_equip_spc02", m_CUI.SbString(sShopCashTen.iItemCount, " ", pLangControl.GetText(20000611)));

        m_CUI.EditButtonLinkScript("Btt_equip_cash01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_equip_cash01", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_equip_cash01", sShopCashOne, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_equip_cash02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_equip_cash02", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_equip_cash02", sShopCashTen, UIButtonMessage.Trigger.OnClick);

        // The free button carries the same shop entry as the single cash button, so a free summon
        // goes through the cash branch of EH_btn_Gacha and GoGacha.
        m_CUI.EditButtonLinkScript("Btt_equip_cash_free", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_equip_cash_free", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_equip_cash_free", sShopCashOne, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_equip_cash_ticket", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_equip_cash_ticket", "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_equip_cash_ticket", sShopCashTicket, UIButtonMessage.Trigger.OnClick);


        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iTicketCount = pUserInfo.GetItemCount(431006);
        // Exactly one group of buttons is shown: free when IsSummonFree is true; otherwise the
        // ticket button when the user holds at least one 431006; otherwise both cash buttons. For
        // example, not free with 2 items shows only the ticket button.
        m_CUI.ActiveUI("Btt_equip_cash_free", pUserInfo.IsSummonFree("equip") == z, false);
        m_CUI.ActiveUI("Btt_equip_cash_ticket", !pUserInfo.IsSummonFree("equip") && (iTicketCount > 0), false);
        m_CUI.ActiveUI("Btt_equip_cash01", !pUserInfo.IsSummonFree("equip") && !(iTicketCount > 0), false);
        m_CUI.ActiveUI("Btt_equip_cash02", !pUserInfo.IsSummonFree("equip") && !(iTicketCount > 0), false);


        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        List<stGachaItem> lstGachaItem = pItemControl.GetGachaItemListAtParent(431006);

        // The cell count is read before clearing so the loop knows how many physical cells the
        // grid owns; data entries are added for every gacha item, but cell objects are only
        // created for indices below that count.
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        m_CUI.UIReuseGridClearItem(strUIGrid, false);
        for (int i = 0; i < lstGachaItem.Count; i++)
        {
            stGachaItem item = lstGachaItem[i];
            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, item));

            // A cell is created only when its "(Clone)" with that index does not exist yet, so
            // repeated refreshes do not add duplicate cells; items beyond the cell count are shown
            // by reusing existing cells.
            if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString(strElement + "(Clone)", i)) == null)
            {
                UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
                m_CUI.AddDynamicUI(pCell, strUIGrid, i.ToString());
                pCell.SetIndex(i.ToString());
            }
        }

        // Pushes the newly added data into the visible cells after all items are registered.
        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);

        yield break;
    }

    /// <summary>
    /// Click handler for all four buy buttons; the clicked GameObject's name is used to fetch the
    /// shop entry stored on it by InitScroll, and it does nothing when no data is stored.
    /// </summary>
    void EH_btn_Gacha(object data)
    {
        string strName = ((GameObject)data).name;
        if (m_CUI.GetUIData(strName, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stShopItem sShopItem = (stShopItem)m_CUI.GetUIData(strName, UIButtonMessage.Trigger.OnClick);

        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

        // Gold-priced entries are only blocked when gold is short and no free gold summon applies;
        // otherwise they go straight to GoGacha.
        if ((e_PriceType)sShopItem.ePriceType == e_PriceType.gold)
        {
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.biGold < sShopItem.iPriceGold)
            {
                int iTimeCompareGold = DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, CSingletonMono<CWebManager>.newInstance.GetServerTime2());
                // A short-gold summon is still allowed when free gold summons remain, the free
                // time has been reached (compare result not positive) and the entry gives a single
                // item; for example, btFreeGachaGold 1, time passed and iItemCount 1 lets it
                // through without gold.
                if (pShopSaveInfo.btFreeGachaGold == 0 || iTimeCompareGold > 0 || sShopItem.iItemCount > 1)
                {
                    m_CUI.OpenNeedGoldPopup();
                    return;
                }
            }
            GoGacha(sShopItem);
        }
        else if (sShopItem.ePriceType == e_PriceType.cash)
        {
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            int iTicketCount = pUserInfo.GetItemCount(431006);

            // Cash-priced entries follow the same precedence as the button visibility in
            // InitScroll: free first, then tickets, then the paid purchase popup.
            if (pUserInfo.IsSummonFree("equip"))
            {
                GoGacha(sShopItem);
            }
            else if (!pUserInfo.IsSummonFree("equip") && iTicketCount > 0)
            {
                // The equip-box child UI is created on first use and otherwise reused; when
                // reused, Start is called again after SetData so it redraws with shop entry 805.
                CChildUI pEquipBoxUI = m_CUI.GetChildUI(CChildUI.EChildID.equipBox);
                if (pEquipBoxUI == null)
                {
                    m_CUI.AddChildUI(CChildUI.EChildID.equipBox);
                    pEquipBoxUI = m_CUI.GetChildUI(CChildUI.EChildID.equipBox);
                    if (pEquipBoxUI != null)
                        ((CChildEquipBoxUI)pEquipBoxUI).SetData(805, "gacha");
                }
                else
                {
                    ((CChildEquipBoxUI)pEquipBoxUI).SetData(805, "gacha");
                    ((CChildEquipBoxUI)pEquipBoxUI).Start();
                }
            }
            else
            {
                // Opens the paid confirmation popup instead of charging directly; the charge
                // happens only after EH_btn_BuyExchangeOK checks cash.
                EH_btn_BuyExChange(sShopItem);
            }
        }
    }

    /// <summary>
    /// Builds or reuses the purchase confirmation popup for a cash shop entry: price, owned cash,
    /// item icon and texts by item type, and OK and close buttons. The "_item" suffix is appended
    /// to every widget name so the popup's names stay separate from other instances.
    /// </summary>
    void EH_btn_BuyExChange(stShopItem sShopItem)
    {
        CAdvanceControl pAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strPosfix = "_item";

        // The popup is instantiated once with the suffix and then reused; every later call only
        // rewrites its contents.
        if (m_CUI.GetUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strPosfix)) == null)
        {
            GameObject obj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
            m_CUI.AddDynamicUI(obj.transform, "Anchor", strPosfix);
            m_CUI.AddPopupUI(obj.name, EChildID.none);
        }

        // Only the shop index is stored on the OK button, and EH_btn_BuyExchangeOK looks the entry
        // up again from it.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strPosfix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strPosfix), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strPosfix), sShopItem.iIndex, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strPosfix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strPosfix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        int iPriceCash = sShopItem.iPriceCash;
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strPosfix), m_CUI.InsertComma(iPriceCash.ToString()));

        m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", strPosfix), false);

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CItem.e_Type iType = pItemControl.GetItemType(sShopItem.iItemIndex);
        int iItemIndex = sShopItem.iItemIndex;
        // The slot flags are set by type before the switch, so only one slot sprite stays visible;
        // for the group type none of these match, and the group case below turns one back on.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strPosfix), iType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strPosfix), iType == CItem.e_Type.material);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strPosfix), iType == CItem.e_Type.etc);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strPosfix), iType == CItem.e_Type.part);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strPosfix), iType == CItem.e_Type.relic);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strPosfix), iType == CItem.e_Type.character);
        // The grade sprite is shown only for runes, and the base-status text only for runes and
        // relics; both are filled in the matching cases of the switch.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strPosfix), iType == CItem.e_Type.rune);
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strPosfix), iType == CItem.e_Type.rune || iType == CItem.e_Type.relic);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strPosfix), m_CUI.SbString("x", sShopItem.iItemCount));
        m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strPosfix), "cash02");
        m_CUI.EditUISprite(m_CUI.SbString("own_image_gold", strPosfix), "cash02");
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        m_CUI.EditUILabelText(m_CUI.SbString("own_txt_cost_buy_item_num", strPosfix), m_CUI.InsertComma(pUserInfo.GetCash().ToString()));

        m_CUI.ActiveUI(m_CUI.SbString("txt_item_level", strPosfix), false);


        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strPosfix), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strPosfix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strPosfix), iItemIndex, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strPosfix), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strPosfix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strPosfix), iItemIndex, UIButtonMessage.Trigger.OnRelease);

        // Each case reads the type-specific info record and writes its icon, texts and rarity
        // color into the popup; a type without a case leaves the labels as they were from the
        // previous use.
        switch (iType)
        {
            case CItem.e_Type.rune:
                {
                    stRuneInfo sInfo = pItemControl.GetRuneInfo(iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strPosfix), sInfo.strIcon);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strPosfix), m_CUI.SbString("rarity_", (byte)sInfo.eGrade));
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strPosfix), sInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strPosfix), sInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strPosfix), sInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strPosfix), m_CUI.strRuneOption(null, sInfo));
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strPosfix), pAdvControl.GetMasteryColor((byte)sInfo.eGrade));
                }
                break;
            case CItem.e_Type.material:
                {
                    stMaterialInfo sInfo = pItemControl.GetMaterialInfo(iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strPosfix), sInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strPosfix), sInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strPosfix), sInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strPosfix), sInfo.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strPosfix), pAdvControl.GetMasteryColor(sInfo.btGrade));
                }
                break;
            case CItem.e_Type.etc:
                {
                    stEtcInfo sInfo = pItemControl.GetEtcInfo(iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strPosfix), sInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strPosfix), sInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strPosfix), sInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strPosfix), sInfo.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strPosfix), pAdvControl.GetMasteryColor(sInfo.btGrade));
                }
                break;
            case CItem.e_Type.part:
                {
                    stPartInfo sInfo = pItemControl.GetPartInfo(iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strPosfix), sInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strPosfix), sInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strPosfix), sInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strPosfix), sInfo.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strPosfix), pAdvControl.GetMasteryColor(sInfo.btGrade));
                }
                break;
            case CItem.e_Type.relic:
                {
                    stRelicInfo sInfo = pItemControl.GetRelicInfo(iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strPosfix), sInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strPosfix), sInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strPosfix), sInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strPosfix), sInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strPosfix), m_CUI.strRelricOption(sInfo));
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strPosfix), pAdvControl.GetMasteryColor(sInfo.btGrade));
                }
                break;
            case CItem.e_Type.character:
                {
                    stItemChaInfo sInfo = pItemControl.GetItemChaInfo(iItemIndex);
                    m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strPosfix), sInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strPosfix), sInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strPosfix), sInfo.iCodeOption);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strPosfix), sInfo.iCodeExplain);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strPosfix), pAdvControl.GetMasteryColor(sInfo.btGrade));
                }
                break;
            // Group items have no own slot type, so the icon is placed in the first slot sprite
            // whose atlas contains it, checked in the order rune, material, etc, part, relic,
            // character; if none match, no slot is shown.
            case CItem.e_Type.group:
                {
                    stGroupInfo sInfo = pItemControl.GetGroupInfo(iItemIndex);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strPosfix), pAdvControl.GetMasteryColor(sInfo.btGrade));

                    if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", strPosfix), sInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strPosfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strPosfix), sInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", strPosfix), sInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strPosfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strPosfix), sInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", strPosfix), sInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strPosfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strPosfix), sInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", strPosfix), sInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strPosfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strPosfix), sInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", strPosfix), sInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strPosfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strPosfix), sInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", strPosfix), sInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strPosfix), true);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strPosfix), sInfo.strIcon);
                    }

                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strPosfix), sInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strPosfix), sInfo.iCodeExplain);
                    // For groups the iCodeOption text goes into the base-status label rather than
                    // the type label.
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strPosfix), sInfo.iCodeOption);
                }
                break;
        }
    }

    /// <summary>
    /// OK handler of the purchase popup: re-reads the shop entry from the stored index, checks cash
    /// and then summons.
    /// </summary>
    void EH_btn_BuyExchangeOK(object data)
    {
        string strName = ((GameObject)data).name;
        if (m_CUI.GetUIData(strName, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int iShopIndex = (int)m_CUI.GetUIData(strName, UIButtonMessage.Trigger.OnClick);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem sShopItem = pShopControl.GetShopItemInfo(iShopIndex);

        // An entry looked up with index 0 ends the handler without a summon.
        if (sShopItem.iIndex == 0)
            return;

        int iPriceCash = sShopItem.iPriceCash;
        // When cash is short, the popup is removed before the need-cash popup opens, so the two
        // are not shown together.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() < iPriceCash)
        {
            string strPosfix = "_item";
            m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strPosfix));

            m_CUI.OpenNeedCashPopup();
            return;
        }

        GoGacha(sShopItem);
    }

    /// <summary>
    /// Runs the summon: draws items for each pull, charges gold, cash, a free summon or 431006
    /// items, grants the items, converts excess 431007 into drop-set rewards, starts the reward
    /// effects, saves, refreshes and posts a record. A positive _iCount replaces the entry's item
    /// count as the number of pulls and, for cash entries that are not free, selects the route that
    /// removes _iCount of 431006 instead of cash.
    /// </summary>
    public void GoGacha(stShopItem sShopItem, int _iCount = 0)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
        // Starts from the stored per-currency counter, which is advanced once per pull and written
        // back below, wrapped to 0..9.
        byte btGacha = 0;

        if ((e_PriceType)sShopItem.ePriceType == e_PriceType.gold)
            btGacha = pShopSaveInfo.btGachaGoldCount;
        else if (sShopItem.ePriceType == e_PriceType.cash)
            btGacha = pShopSaveInfo.btGachaRubyCount;

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        CItem.e_Type iItemType = pItemControl.GetItemType(sShopItem.iItemIndex);
        // The entry's item is read as an etc record; its fEtcValue..iEtcTime range sets the draws
        // per pull and its iIndex selects the percent table.
        stEtcInfo pItemInfo = pItemControl.GetEtcInfo(sShopItem.iItemIndex);


        Dictionary<int, int> dicItemGroupData = null;
        int iUseMileage = 0;

        int iShopIndex = sShopItem.iIndex;
        int iGachaCount = sShopItem.iItemCount;
        if (_iCount > 0)
            iGachaCount = _iCount;

        for (int i = 0; i < iGachaCount; i++)
        {
            // Counter wraps at 10: a value of 9 becomes 10 and then 0.
            btGacha++;
            btGacha %= 10;

            // Each seed comes from pShopSaveInfo.GetRandom for this shop index, so the results
            // depend on the saved random state, not on a fresh generator.
            int iSeed = pShopSaveInfo.GetRandom(iShopIndex);
            // The draw count per pull is uniform in fEtcValue..iEtcTime: with 3 and 5 the modulus
            // is 3, giving 0..2, and adding 3 gives 3..5 draws.
            int iItemRange = CSingleton<CRandomTable>.Instance.GetRandomNumber(iSeed) % (pItemInfo.iEtcTime - (int)pItemInfo.fEtcValue + 1);
            iItemRange += (int)pItemInfo.fEtcValue;

            for (int j = 0; j < iItemRange; j++)
            {
                int iSeed2 = pShopSaveInfo.GetRandom(iShopIndex);
                stGachaItem sInfo = pItemControl.GetEtcPercentItem(pItemInfo.iIndex, iSeed2);

                // An entry with item index 0 ends the draws of the current pull early; later pulls
                // still run.
                if (sInfo.iItemIndex == 0)
                    break;

                // Every drawn entry adds its iMileage, which later becomes item 431007 when the
                // route pays with cash or 431006.
                iUseMileage += sInfo.iMileage;

                iItemType = pItemControl.GetItemType(sInfo.iItemIndex);
                // Group items are expanded through GetGroupItem, which receives the running
                // dictionary and whose result replaces it; other items are summed by index, so two
                // draws of the same item with counts 1 and 2 give one key with 3.
                if (iItemType == CItem.e_Type.group)
                {
                    dicItemGroupData = pItemControl.GetGroupItem(dicItemGroupData, sInfo.iItemIndex, sInfo.iItemIndex, sInfo.iItemCount, false);
                }
                else
                {
                    if (dicItemGroupData == null)
                        dicItemGroupData = new Dictionary<int, int>();

                    if (!dicItemGroupData.ContainsKey(sInfo.iItemIndex))
                        dicItemGroupData.Add(sInfo.iItemIndex, 0);

                    dicItemGroupData[sInfo.iItemIndex] += sInfo.iItemCount;
                }
            }
        }

        // Guarantees a dictionary for the code below even when no draw produced anything.
        if (dicItemGroupData == null)
            dicItemGroupData = new Dictionary<int, int>();

        pUserInfo.setGrowupEventResult("gachaarmor", iGachaCount);

        // Gold route: either spends one free gold summon or deducts the gold price and reports it
        // to the quest system.
        if ((e_PriceType)sShopItem.ePriceType == e_PriceType.gold)
        {
            m_CUI.m_btGachaType = 0;
            m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;

            pShopSaveInfo.btGachaGoldCount = btGacha;
            int iTimeCompareGold = DateTime.Compare(pShopSaveInfo.dtFreeGachaGold, CSingletonMono<CWebManager>.newInstance.GetServerTime2());
            // A free gold summon applies only to single-item entries when free summons remain and
            // the stored time is not in the future.
            if (pShopSaveInfo.btFreeGachaGold > 0 && sShopItem.iItemCount == 1 && iTimeCompareGold <= 0)
            {
                pShopSaveInfo.btFreeGachaGold--;
                DateTime dtCurrent = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                if (pShopSaveInfo.btFreeGachaGold > 0)
                {
                    // While free summons remain, the next one unlocks 10 minutes after this one.
                    pShopSaveInfo.dtFreeGachaGold = dtCurrent.AddMinutes(10);
                }
                else
                {
                    // After the last free summon the date of the next day is formatted as yyyyMMdd
                    // and parsed back, which drops the time of day, so the next free summon
                    // unlocks at midnight at the start of the next day.
                    int iDateGold = int.Parse(dtCurrent.AddDays(1).ToString("yyyyMMdd"));
                    pShopSaveInfo.dtFreeGachaGold = DateTime.ParseExact(iDateGold.ToString(), "yyyyMMdd", null);
                }
            }
            else
            {
                pUserInfo.AddGold(-System.Convert.ToInt32(sShopItem.iPriceGold));
                pUserInfo.QuestProcess(CQuestControl.e_Action.useGold, sShopItem.iPriceGold);
            }
        }


        byte btChannel = 0;

        int iAddRewardItemPrice = 0;
        int iAddRewardItem = 0;


        CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        // Cash route; btChannel records which payment was used and is sent with the server record:
        // 0 for free, 1 for 431006 items, 2 for cash. Gold entries keep 0.
        if (sShopItem.ePriceType == e_PriceType.cash)
        {
            m_CUI.m_btGachaType = 1;
            m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;

            pShopSaveInfo.btGachaRubyCount = btGacha;

            if (pUserInfo.IsSummonFree("equip"))
            {
                pUserInfo.SummonFree("equip");
                // The shared shop UI is refreshed right after the free summon is used, because its
                // state has changed.
                CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);
                btChannel = 0;
            }
            else if (_iCount > 0)
            {
                pUserInfo.RemoveItem(431006, _iCount);
                btChannel = 1;
            }
            else
            {
                // Paid route: the cash price is deducted, reported to the quest system, and the
                // price is kept for the server record.
                pUserInfo.AddCash(-System.Convert.ToInt32(sShopItem.iPriceCash));
                pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, sShopItem.iPriceCash);

                EH_btn_BuyExChange(sShopItem);
                btChannel = 2;
                iAddRewardItemPrice = sShopItem.iPriceCash;
            }
        }

        // The reward total counts every drawn item before the 431007 mileage entry is added below.
        foreach (int iKey in dicItemGroupData.Keys)
            iAddRewardItem += dicItemGroupData[iKey];


        // With channel 0 (free summon or any gold entry) no mileage is granted and none is
        // reported.
        if (btChannel == 0)
            iUseMileage = 0;

        // Mileage is only added as 431007 when the drawn items do not already contain that key.
        if (iUseMileage > 0 && !dicItemGroupData.ContainsKey(431007))
            dicItemGroupData.Add(431007, iUseMileage);

        // Rewards are copied into BigInteger values for the reward display and credited to the
        // user one key at a time.
        Dictionary<int, BigInteger> shopItemRewards = new Dictionary<int, BigInteger>();
        foreach (int iKey in dicItemGroupData.Keys)
        {
            if (!shopItemRewards.ContainsKey(iKey))
                shopItemRewards.Add(iKey, (BigInteger)0);

            shopItemRewards[iKey] += (BigInteger)dicItemGroupData[iKey];
            pUserInfo.AddItem(iKey, (BigInteger)dicItemGroupData[iKey]);
        }

        int iMileageCallCount = 0;
        int iAddMileageItem = 0;
        Dictionary<int, int> dicAddMileageItem = new Dictionary<int, int>();


        // The conversion threshold is the iMileage of the first gacha entry of 431006, or 0 when
        // the list is null or empty, matching ResetDisplay.
        List<stGachaItem> lstGachaItem = pItemControl.GetGachaItemListAtParent(431006);
        int iTicketMileageMax = (lstGachaItem != null && lstGachaItem.Count > 0) ? lstGachaItem[0].iMileage : 0;
        // Converts while the count of 431007 is strictly above the threshold: with threshold 100
        // and 250 held, two rounds remove 200 and leave 50; holding exactly 100 converts nothing.
        while (pUserInfo.GetItemCount(431007) > iTicketMileageMax)
        {
            iMileageCallCount++;
            pUserInfo.RemoveItem(431007, iTicketMileageMax);

            // Each round draws one set of rewards from 431005; the result is added to the deferred
            // display total and to this call's batch.
            Dictionary<int, int> dicMileageItemData = pItemControl.GetStageItem(431005, stMapInfo.e_Type.none);

            if (m_dicMileageItem == null)
                m_dicMileageItem = new Dictionary<int, int>();
            foreach (int iKey in dicMileageItemData.Keys)
            {
                if (!m_dicMileageItem.ContainsKey(iKey))
                    m_dicMileageItem.Add(iKey, 0);

                m_dicMileageItem[iKey] += dicMileageItemData[iKey];
                iAddMileageItem += dicMileageItemData[iKey];

                if (!dicAddMileageItem.ContainsKey(iKey))
                    dicAddMileageItem.Add(iKey, 0);
                dicAddMileageItem[iKey] += dicMileageItemData[iKey];
            }
        }

        // The converted rewards are credited to the user at once in one batch, even though their
        // display waits for CallMileageItem.
        if (dicAddMileageItem.Count > 0)
            pUserInfo.AddDicItem(dicAddMileageItem);


        // Queues one effect entry for the summoned shop item before starting the summon effect.
        m_CUI.m_lstGachaIndex.Add(sShopItem.iItemIndex);
        m_CUI.m_lstGachaCount.Add(1);
        m_CUI.GachaEffectInvoke();

        // The reward grid coroutine is started on m_CUI, so it keeps running with m_CUI rather
        // than with this component; it is skipped when nothing was drawn.
        if (dicItemGroupData.Count > 0)
            m_CUI.StartCoroutine(InitScrollinvenGacha(1, shopItemRewards));

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        // Saved before the display refresh and the server record, so local state is stored even if
        // the request does not complete.
        CSingleton<CFileControl>.Instance.SaveFile();

        ResetDisplay();

        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopItem.iIndex.ToString());

        //패킷
        WWWForm pForm = new WWWForm();
        // The record is built after all changes, so aftercash and aftermileage carry the values
        // after payment and conversion.
        pForm.AddField("cmd", "shopequiprecord");
        pForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        pForm.AddField("type", btChannel);
        pForm.AddField("itemcount", iGachaCount);
        pForm.AddField("rewarditemcount", iAddRewardItem);
        pForm.AddField("price", iAddRewardItemPrice);
        pForm.AddField("aftercash", pUserInfo.GetCash());
        pForm.AddField("getmileage", iUseMileage);
        pForm.AddField("aftermileage", pUserInfo.GetItemCount(431007));
        pForm.AddField("rewardmileage", iMileageCallCount);
        pForm.AddField("rewardmileageitemcount", iAddMileageItem);

        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pForm.data, ResponseShopEquipRecord));
    }

    void ResponseShopEquipRecord(string data)
    {
    }

    /// <summary>
    /// Shows the rewards collected by the 431007 conversions of earlier GoGacha calls as one 431005
    /// summon effect, then clears them so each batch is shown once; it returns early when nothing
    /// has been collected.
    /// </summary>
    public void CallMileageItem()
    {
        if (m_dicMileageItem == null)
            return;

        if (m_dicMileageItem.Count == 0)
            return;

        // A single effect entry for 431005 stands for all pending conversions, however many rounds
        // produced them.
        m_CUI.m_lstGachaIndex.Add(431005);
        m_CUI.m_lstGachaCount.Add(1);

        m_CUI.GachaEffectInvoke();

        if (m_dicMileageItem.Count > 0)
        {
            Dictionary<int, BigInteger> shopItemRewards = new Dictionary<int, BigInteger>();
            foreach (int iKey in m_dicMileageItem.Keys)
            {
                if (!shopItemRewards.ContainsKey(iKey))
                    shopItemRewards.Add(iKey, 0);

                shopItemRewards[iKey] += (BigInteger)m_dicMileageItem[iKey];
            }

            m_CUI.StartCoroutine(InitScrollinvenGacha(1, shopItemRewards));
            
            // Cleared only after the coroutine has received its own copy in shopItemRewards, so
            // clearing does not empty what is being displayed.
            m_dicMileageItem.Clear();
        }
    }
}
