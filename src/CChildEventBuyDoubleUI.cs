/*
 * Shows the buy-double event page inside the shared total event panel and lets the player buy
 * either of its two shop items. Start finds or creates the panel, tags it with this child's ID,
 * records the buy_double tab, saves the account and then calls InitScroll. InitScroll reads the
 * event from the item control and fills the title text, the banner and up to two price slots, then
 * links each slot's buy button to EH_btn_Buy. EH_btn_Buy sends the stored shop index to diamond,
 * third-party or store billing. BuyAfterProcess redraws through ResetDisplay before showing a
 * confirmation popup.
 */
using System;
using ScottGarland;
using UnityEngine;

public class CChildEventBuyDoubleUI : CChildUI
{
    /// <summary>
    /// Set on the first Update so that CommonEventUI runs once more there, after Start has already
    /// called it. It is never cleared.
    /// </summary>
    private bool m_bUpdate;

    private void OnDestroy()
    {
    }

    private void Awake()
    {
    }

    private void Start()
    {
        // The shared panel is registered under the prefab clone name plus this suffix, so the
        // lookup finds it when another event child has already opened it.
        string strIndex = "_total";
        if (m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
        {
            // Reached only when no panel exists yet. The prefab is instantiated, attached under
            // Anchor with the suffix, and registered as a popup owned by eventBuyDouble.
            GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.eventBuyDouble);
        }
        else
        {
            // Reusing an existing panel only changes its owning child ID, so whatever it already
            // shows stays until InitScroll overwrites it.
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventBuyDouble);
        }
        // The tab must be set before InitScroll, because its empty-event branch removes the panel
        // only while this tab is current.
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.buy_double;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
        CGamePlayUI instance = CSingletonMono<CGamePlayUI>.Instance;
        if (instance != null)
        {
            instance.UpdateEventItem(true);
        }
        InitScroll();
    }

    /// <summary>
    /// Returns false on every call, whatever the panel state.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

    private void Update()
    {
        if (m_bUpdate)
        {
            return;
        }
        m_bUpdate = true;
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
    }

    /// <summary>
    /// Public entry point for redrawing. BuyAfterProcess calls it after a purchase so the bought
    /// flags and buttons are read again.
    /// </summary>
    public void ResetDisplay()
    {
        InitScroll();
    }

    private void InitScroll()
    {
        CItemControl cItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent eventBuyDouble = cItemControl.GetEventBuyDouble();
        // With no active event the page has nothing to show. The panel is closed if this tab is
        // current; otherwise it is left to whichever event child owns it.
        if (eventBuyDouble == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.buy_double)
            {
                m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }
        string prefix = "_total";
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Server time is the fallback if the stored start value does not parse with the
        // yyyyMMddHHmmss pattern. The empty catch keeps the page drawing instead of throwing.
        DateTime dtStart = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        try
        {
            dtStart = DateTime.ParseExact(eventBuyDouble.lStartTime.ToString(), "yyyyMMddHHmmss", null);
        }
        catch
        {
        }
        // Same fallback for the end. If both parses fail, start and end are two readings of server
        // time, so the day span placed in [value3] is close to zero.
        DateTime dtEnd = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        try
        {
            dtEnd = DateTime.ParseExact(eventBuyDouble.lEndTime.ToString(), "yyyyMMddHHmmss", null);
        }
        catch
        {
        }
        CLanguageControl cLanguageControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strText = cLanguageControl.GetText(32202087);
        // A template with the two placeholders side by side gets a zero-padded month and day
        // joined with a slash, so month 3 and day 7 become 03/07. Otherwise each placeholder gets
        // the unpadded number, 3 and 7.
        if (strText.Contains("[value1][value2]"))
        {
            string strMonth = dtStart.Month.ToString();
            string strDay = dtStart.Day.ToString();
            if (strMonth.Length == 1)
            {
                strMonth = "0" + strMonth;
            }
            if (strDay.Length == 1)
            {
                strDay = "0" + strDay;
            }
            strText = strText.Replace("[value1][value2]", m_CUI.SbString(strMonth, "/", strDay));
        }
        else
        {
            strText = strText.Replace("[value1]", dtStart.Month.ToString());
            strText = strText.Replace("[value2]", dtStart.Day.ToString());
        }
        // [value3] receives the event length in days: the fractional TotalDays of end minus start,
        // passed through CDefine.ToHalfAdjust with 1.0.
        TimeSpan timeSpan = dtEnd - dtStart;
        strText = strText.Replace("[value3]", CDefine.ToHalfAdjust(timeSpan.TotalDays, 1.0).ToString());
        m_CUI.EditUILabelText(m_CUI.SbString("buy_double_name", prefix), strText);
        COptionControl cOptionControl = (COptionControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // Both banner sprites are hidden first, so on a reused panel only the one chosen below
        // ends up visible.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_event_banner01_double", prefix), false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_event_banner02_double", prefix), false);
        string strBanner = "sprite_event_banner01_double";
        // An event index of 76 or higher uses the second banner sprite; 75 and below use the
        // first.
        if (eventBuyDouble.iIndex > 75)
        {
            strBanner = "sprite_event_banner02_double";
        }
        m_CUI.ActiveUI(m_CUI.SbString(strBanner, prefix), true);
        // Korean and Japanese settings each pick their own banner image field. Every other
        // language uses the _en field.
        if (cOptionControl.eLang == COptionControl.E_LANG.LANG_KOR)
        {
            m_CUI.EditUISprite(m_CUI.SbString(strBanner, prefix), eventBuyDouble.strBannerUI_1, null);
        }
        else if (cOptionControl.eLang == COptionControl.E_LANG.LANG_JAP)
        {
            m_CUI.EditUISprite(m_CUI.SbString(strBanner, prefix), eventBuyDouble.strBannerUI_1_jp, null);
        }
        else
        {
            m_CUI.EditUISprite(m_CUI.SbString(strBanner, prefix), eventBuyDouble.strBannerUI_1_en, null);
        }
        CShopControl cShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopPrice cash = cShopControl.GetShopCash(eventBuyDouble.iShopItem);
        // Slot 0 is set up only when the shop lookup returns a positive index. Otherwise its
        // widgets keep whatever they held before.
        if (cash.iIndex > 0)
        {
            // The set widget gets press and release handlers on m_CUI that show and hide detail
            // for this shop index. The buy button calls this class's EH_btn_Buy with the same
            // index as its click data.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("buy_double_set_0", prefix), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("buy_double_set_0", prefix), "EH_btn_PressLimitDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("buy_double_set_0", prefix), cash.iIndex, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("buy_double_set_0", prefix), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("buy_double_set_0", prefix), "EH_btn_ReleaseLimitDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("btn_item_buy_double_element_0", prefix), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("btn_item_buy_double_element_0", prefix), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("btn_item_buy_double_element_0", prefix), cash.iIndex, UIButtonMessage.Trigger.OnClick);
            string m_strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
            // Each pattern is matched case-sensitively. A country string containing ko, kr, KO or
            // KR gets the Korean price fields, but one containing only Ko or kR does not.
            if (m_strCountry.Contains("ko") || m_strCountry.Contains("kr") || m_strCountry.Contains("KO") || m_strCountry.Contains("KR"))
            {
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_USD_0", prefix), cash.strPriceCodeKor);
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_cash_0", prefix), cash.strPriceMoneyKor);
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_USD_0", prefix), cash.strPriceCode);
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_cash_0", prefix), cash.strPriceMoney);
            }
            // A purchase counts only when the one-time dictionary holds this index with a value
            // above zero. A missing key or a 0 leaves the button enabled, the prices shown and the
            // complete mark hidden.
            bool bBought = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(cash.iIndex) && pUserInfo.dicBuyPackageOnlyOneItem[cash.iIndex] > 0L;
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("btn_item_buy_double_element_0", prefix), !bBought);
            m_CUI.ActiveUI(m_CUI.SbString("item_buy_double_element_USD_0", prefix), !bBought);
            m_CUI.ActiveUI(m_CUI.SbString("item_buy_double_element_cash_0", prefix), !bBought);
            m_CUI.ActiveUI(m_CUI.SbString("item_buy_double_element_complete_0", prefix), bBought);
        }
        // Slot 1 repeats the slot 0 setup for the second shop item and reuses the same cash
        // variable.
        cash = cShopControl.GetShopCash(eventBuyDouble.iShopItem2);
        if (cash.iIndex > 0)
        {
            m_CUI.EditButtonLinkScript(m_CUI.SbString("buy_double_set_1", prefix), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("buy_double_set_1", prefix), "EH_btn_PressLimitDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("buy_double_set_1", prefix), cash.iIndex, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("buy_double_set_1", prefix), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("buy_double_set_1", prefix), "EH_btn_ReleaseLimitDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("btn_item_buy_double_element_1", prefix), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("btn_item_buy_double_element_1", prefix), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("btn_item_buy_double_element_1", prefix), cash.iIndex, UIButtonMessage.Trigger.OnClick);
            string m_strCountry2 = CSingleton<CGlobalUI>.Instance.m_strCountry;
            if (m_strCountry2.Contains("ko") || m_strCountry2.Contains("kr") || m_strCountry2.Contains("KO") || m_strCountry2.Contains("KR"))
            {
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_USD_1", prefix), cash.strPriceCodeKor);
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_cash_1", prefix), cash.strPriceMoneyKor);
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_USD_1", prefix), cash.strPriceCode);
                m_CUI.EditUILabelText(m_CUI.SbString("item_buy_double_element_cash_1", prefix), cash.strPriceMoney);
            }
            bool bBought = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(cash.iIndex) && pUserInfo.dicBuyPackageOnlyOneItem[cash.iIndex] > 0L;
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("btn_item_buy_double_element_1", prefix), !bBought);
            m_CUI.ActiveUI(m_CUI.SbString("item_buy_double_element_USD_1", prefix), !bBought);
            m_CUI.ActiveUI(m_CUI.SbString("item_buy_double_element_cash_1", prefix), !bBought);
            m_CUI.ActiveUI(m_CUI.SbString("item_buy_double_element_complete_1", prefix), bBought);
        }
        cShopControl.UpdateShopBanner(true);
        cShopControl.GetShopBanner(0);
    }

    private void EH_btn_Buy(object data)
    {
        // Clicks on a widget that has no click data are ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        // Debounces per button name on unscaled time. After a press at 5.00 s, a click at 5.08 s
        // is dropped and one at 5.11 s is accepted, even while the game is paused or slowed.
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(
                ((GameObject)data).name) + 0.1f)
        {
            return;
        }
        // The timestamp is stored before the shop lookup, so even a click that fails below
        // restarts the 0.1 s window.
        m_CUI.SetUserPressedTime(((GameObject)data).name);
        int iShopIndex = (int) m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CShopControl cShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopPrice cash = cShopControl.GetShopCash(iShopIndex);
        // An index of 0 means the lookup found no price entry, so no purchase starts.
        if (cash.iIndex == 0)
        {
            return;
        }
        // Diamond items go through m_CUI's diamond purchase and return early, which skips the
        // debug logs and the card effect.
        if (cash.bDiamondItem)
        {
            m_CUI.EH_btn_Buy_Diamond(cash);
            return;
        }
        CDefine.DebugLog("sShopPrice.iIndex : " + cash.iIndex);
        CDefine.DebugLog("sShopPrice.strSkuCode : " + cash.strSkuCode);
        // With third-party billing on, the purchase is handed to EH_btn_GoKCoin. Otherwise the
        // store purchase starts with a new Guid for each attempt.
        if (CSingleton<CGlobalUI>.Instance.bBillingThird)
        {
            m_CUI.EH_btn_GoKCoin(cash);
        }
        else
        {
            BillingManager.Instance.Purchase(cash.iIndex, cash.strSkuCode, Guid.NewGuid());
        }
        // The click effect plays for either real-money route, right after the purchase is started.
        CSingleton<CGlobalUI>.Instance.AddSelectCardEffect(m_CUI, data, null);
    }

    /// <summary>
    /// The page is redrawn first so a bought slot shows as complete. An OK popup then shows text
    /// 10006043 and the item name, and confirming it invokes RemovePopupUI on m_CUI by name.
    /// </summary>
    public void BuyAfterProcess(stShopPrice sShopPrice)
    {
        ResetDisplay();
        CLanguageControl cLanguageControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string message = m_CUI.SbString(cLanguageControl.GetText(10006043), "\n\n", cLanguageControl.GetText(sShopPrice.iCodeName));
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(message, 0, "RemovePopupUI", m_CUI);
    }
}
