/*
 * Shows the buy-one event page inside the same shared total event panel, with localized banners, a
 * price, up to five reward slots and one buy button. Start finds or creates the panel, tags it for
 * eventBuy, records the buy tab, saves the account and calls InitScroll. InitScroll picks a layout
 * from the reward count and fills it from the shop price entry. EH_btn_Buy starts the purchase
 * from the stored shop index. BuyAfterProcess clears leftover _first elements, redraws, updates
 * the cash label and reports the result.
 */
using System;
using ScottGarland;
using UnityEngine;

public class CChildEventBuyUI : CChildUI
{
    /// <summary>
    /// Set on the first Update so CommonEventUI runs there once after Start. It is never cleared.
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
        // Uses the same suffix and prefab as the other event children, so they all share one panel
        // instance.
        string strIndex = "_total";
        if (m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
        {
            GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.eventBuy);
        }
        else
        {
            // When the panel already exists, only its owning child ID changes to eventBuy.
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventBuy);
        }
        // Set before InitScroll, because its empty-event branch checks this tab.
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.buy;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
        CGamePlayUI instance = CSingletonMono<CGamePlayUI>.Instance;
        if (instance != null)
        {
            instance.UpdateEventItem(true);
        }
        InitScroll();
    }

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

    public void ResetDisplay()
    {
        InitScroll();
    }

    private void InitScroll()
    {
        CItemControl cItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent eventBuyOne = cItemControl.GetEventBuyOne();
        // With no buy-one event, the panel is closed only if the buy tab is current.
        if (eventBuyOne == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.buy)
            {
                m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }
        string prefix = "_total";
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        COptionControl cOptionControl = (COptionControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // Both banner sprites are filled from language-specific fields. The _en fields cover every
        // language other than Korean and Japanese.
        if (cOptionControl.eLang == COptionControl.E_LANG.LANG_KOR)
        {
            m_CUI.EditUISprite(m_CUI.SbString("sprite_event_banner01", prefix), eventBuyOne.strBannerUI_1, null);
            m_CUI.EditUISprite(m_CUI.SbString("sprite_event_banner02", prefix), eventBuyOne.strBannerUI_2, null);
        }
        else if (cOptionControl.eLang == COptionControl.E_LANG.LANG_JAP)
        {
            m_CUI.EditUISprite(m_CUI.SbString("sprite_event_banner01", prefix), eventBuyOne.strBannerUI_1_jp, null);
            m_CUI.EditUISprite(m_CUI.SbString("sprite_event_banner02", prefix), eventBuyOne.strBannerUI_2_jp, null);
        }
        else
        {
            m_CUI.EditUISprite(m_CUI.SbString("sprite_event_banner01", prefix), eventBuyOne.strBannerUI_1_en, null);
            m_CUI.EditUISprite(m_CUI.SbString("sprite_event_banner02", prefix), eventBuyOne.strBannerUI_2_en, null);
        }
        // The bought check is keyed by the event's shop item and is applied before the price
        // lookup. So the start button is disabled even when the lookup below returns 0 and the
        // method exits early.
        bool bBought = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(eventBuyOne.iShopItem) && pUserInfo.dicBuyPackageOnlyOneItem[eventBuyOne.iShopItem] > 0L;
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("btn_start_event_element", prefix), !bBought);
        CShopControl cShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopPrice cash = cShopControl.GetShopCash(eventBuyOne.iShopItem);
        if (cash.iIndex == 0)
        {
            return;
        }
        // A null list or fewer than five rewards selects first_event, and five or more selects
        // start_event. So 3 rewards give first_event and 5 give start_event. The layout name
        // prefixes the widget names set up below.
        string strLayout = "first_event";
        if (cash.lstItem != null && cash.lstItem.Count >= 5)
        {
            strLayout = "start_event";
        }
        string m_strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
        // Korean price fields are chosen by the same case-sensitive ko, kr, KO, KR substring test
        // used on the double page.
        if (m_strCountry.Contains("ko") || m_strCountry.Contains("kr") || m_strCountry.Contains("KO") || m_strCountry.Contains("KR"))
        {
            m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_element_USD", prefix), cash.strPriceCodeKor);
            m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_element_cash", prefix), cash.strPriceMoneyKor);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_element_USD", prefix), cash.strPriceCode);
            m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_element_cash", prefix), cash.strPriceMoney);
        }
        // Always walks five slots. With 3 rewards, slots 1 to 3 are filled and slots 4 and 5 are
        // hidden.
        for (int i = 0; i < 5; i++)
        {
            int iSlot = i + 1;
            if (iSlot > cash.lstItem.Count)
            {
                m_CUI.ActiveUI(m_CUI.SbString(strLayout, "_reward", iSlot, prefix), false);
            }
            else
            {
                int iItemIndex = cash.lstItem[i].iItemIndex;
                BigInteger iItemCount = cash.lstItem[i].iItemCount;
                // Press and release on a reward slot show and hide item detail through m_CUI,
                // keyed by the item index stored as press data.
                m_CUI.EditButtonLinkScript(m_CUI.SbString(strLayout, "_reward", iSlot, prefix), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString(strLayout, "_reward", iSlot, prefix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData(m_CUI.SbString(strLayout, "_reward", iSlot, prefix), iItemIndex, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkScript(m_CUI.SbString(strLayout, "_reward", iSlot, prefix), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString(strLayout, "_reward", iSlot, prefix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                // Only etc and group items get an icon, name and count. Any other type keeps the
                // button links but leaves those widgets as they were.
                switch (cItemControl.GetItemType(iItemIndex))
                {
                    case CItem.e_Type.etc:
                    {
                        stEtcInfo etcInfo = cItemControl.GetEtcInfo(iItemIndex);
                        // The icon and overlay widget names use only the slot number and suffix,
                        // not the layout name, so both layouts write to the same icon widgets.
                        m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_etc", iSlot, prefix), etcInfo.strIcon, null);
                        m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_reward_name", iSlot, prefix), etcInfo.iCodeName);
                        // The count is shown as x followed by the number with commas from
                        // m_CUI.InsertComma.
                        m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_reward_count", iSlot, prefix), m_CUI.SbString("x ", m_CUI.InsertComma(iItemCount.ToString())));
                        // The overlay set is shown only when strIcon2 has a value, and its sprite
                        // is set only in that case.
                        m_CUI.ActiveUI(m_CUI.SbString("etc_equip_parts_set", iSlot, prefix), !string.IsNullOrEmpty(etcInfo.strIcon2));
                        if (!string.IsNullOrEmpty(etcInfo.strIcon2))
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("etc_equip_parts", iSlot, prefix), etcInfo.strIcon2, null);
                        }
                        break;
                    }
                    case CItem.e_Type.group:
                    {
                        stGroupInfo groupInfo = cItemControl.GetGroupInfo(iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_etc", iSlot, prefix), groupInfo.strIcon, null);
                        m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_reward_name", iSlot, prefix), groupInfo.iCodeName);
                        m_CUI.EditUILabelText(m_CUI.SbString(strLayout, "_reward_count", iSlot, prefix), m_CUI.SbString("x ", m_CUI.InsertComma(iItemCount.ToString())));
                        m_CUI.ActiveUI(m_CUI.SbString("etc_equip_parts_set", iSlot, prefix), !string.IsNullOrEmpty(groupInfo.strIcon2));
                        if (!string.IsNullOrEmpty(groupInfo.strIcon2))
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("etc_equip_parts", iSlot, prefix), groupInfo.strIcon2, null);
                        }
                        break;
                    }
                }
            }
        }
        // The chosen layout's buy button sends this class's EH_btn_Buy the shop index as click
        // data.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("btn_", strLayout, "_element", prefix), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btn_", strLayout, "_element", prefix), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("btn_", strLayout, "_element", prefix), cash.iIndex, UIButtonMessage.Trigger.OnClick);
        cShopControl.UpdateShopBanner(true);
        // The image of the shop banner at index 0 is set on the back banner sprite.
        stShopBanner shopBanner = cShopControl.GetShopBanner(0);
        m_CUI.EditUISprite(m_CUI.SbString("sprite_back_banner_0", prefix), shopBanner.strUI, null);
    }

    private void EH_btn_Buy(object data)
    {
        // Same flow as the double page's EH_btn_Buy. Clicks without click data are ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        // Ignores a second click on the same button within 0.1 s of unscaled time, for example at
        // 2.00 s and then 2.05 s.
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(
                ((GameObject)data).name) + 0.1f)
        {
            return;
        }
        // Stamped before the lookup is checked, so a failed lookup also restarts the window.
        m_CUI.SetUserPressedTime(((GameObject)data).name);
        int iShopIndex = (int) m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CShopControl cShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopPrice cash = cShopControl.GetShopCash(iShopIndex);
        if (cash.iIndex == 0)
        {
            return;
        }
        // Diamond items return after the diamond purchase, without the click effect.
        if (cash.bDiamondItem)
        {
            m_CUI.EH_btn_Buy_Diamond(cash);
            return;
        }
        CDefine.DebugLog("sShopPrice.iIndex : " + cash.iIndex);
        CDefine.DebugLog("sShopPrice.strSkuCode : " + cash.strSkuCode);
        // Third-party billing goes to EH_btn_GoKCoin. Otherwise the store purchase gets a fresh
        // Guid.
        if (CSingleton<CGlobalUI>.Instance.bBillingThird)
        {
            m_CUI.EH_btn_GoKCoin(cash);
        }
        else
        {
            BillingManager.Instance.Purchase(cash.iIndex, cash.strSkuCode, Guid.NewGuid());
        }
        CSingleton<CGlobalUI>.Instance.AddSelectCardEffect(m_CUI, data, null);
    }

    public void BuyAfterProcess(stShopPrice sShopPrice)
    {
        string prefix = "_first";
        // Removes any first, start or package event element created with the _first suffix before
        // redrawing through ResetDisplay.
        m_CUI.RemovePopupUI(m_CUI.SbString("first_event_element(Clone)", prefix), true);
        m_CUI.RemovePopupUI(m_CUI.SbString("start_event_element(Clone)", prefix), true);
        m_CUI.RemovePopupUI(m_CUI.SbString("package_event_element(Clone)", prefix), true);
        ResetDisplay();
        // The cash label is refreshed from the user info after the purchase, with commas inserted.
        m_CUI.EditUILabelText("txt_ruby_image002", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash().ToString()));
        CLanguageControl cLanguageControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // The popup joins four language texts: 10006043, the item name, 20001628 and 20001629. The
        // first two are followed by blank lines, the third by a single newline.
        string message = m_CUI.SbString(cLanguageControl.GetText(10006043), "\n\n", cLanguageControl.GetText(sShopPrice.iCodeName), "\n\n", cLanguageControl.GetText(20001628), "\n", cLanguageControl.GetText(20001629));
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(message, 0, "RemovePopupUI", m_CUI);
    }
}
