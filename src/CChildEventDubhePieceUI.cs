/*
 * Shows the Dubhe piece event page inside the shared total event popup and lets the player
 * exchange 3000 of item 450014 for a mailed reward. Start attaches or reuses the popup, records
 * the event tab, refreshes the common event UI and then fills the page through InitScroll; Update
 * repeats the common event refresh once. InitScroll and EH_btn_Reward both copy the held count of
 * item 450014 into every entry of shop tab 8, and the last non-null entry decides whether the
 * reward button is enabled and whether a claim goes through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class CChildEventDubhePieceUI : CChildUI
{
    /// <summary>
    /// Set on the first Update, so CommonEventUI runs from Update only once per instance.
    /// </summary>
    private bool m_bUpdate = false;

    public CChildEventDubhePieceUI()
    {
    }
    void OnDestroy()
    {
    }
    void Awake()
    {
    }
    void Start()
    {
        string totalUICotainer = "_total";

        // The shared popup is created only when no panel with the "_total" suffix exists;
        // otherwise the existing panel is switched to this page's child ID, so event pages reuse
        // one panel.
        if(m_CUI.GetUI("popup_total_event_Panel(Clone)" + totalUICotainer)==null)
        {
            GameObject popupTotalEventUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(popupTotalEventUI.transform, "Anchor", totalUICotainer);
            m_CUI.AddPopupUI(popupTotalEventUI.name, CChildUI.EChildID.eventDubhePiece);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + totalUICotainer, CChildUI.EChildID.eventDubhePiece);
        }

        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.dubhepiece;
        CSingleton<CFileControl>.Instance.SaveAccount();

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        CGamePlayUI gamePlayUI = CSingletonMono<CGamePlayUI>.Instance;

        if (gamePlayUI != null)
        {
            gamePlayUI.UpdateEventItem(true);
        }

        InitScroll();
    }
    public override bool Escape()
    {
        return false;
    }
    void Update()
    {
        if (m_bUpdate == true)
            return;
        m_bUpdate = true;

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
    }

    public void ResetDisplay()
    {
        InitScroll();
    }

    private void InitScroll()
    {
        string totalUICotainer = "_total";

        // Nothing is filled in when this page's container is not present in the popup.
        if (m_CUI.GetUI(m_CUI.SbString("event_set_dubhepiece", totalUICotainer)) == null)
            return;

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_event_time_limit_dubhepiece", totalUICotainer), langControl.GetText(32202371));

        m_CUI.EditUILabelText(m_CUI.SbString("txt_event_ticket_num_dubhepiece", totalUICotainer), userInfo.GetItemCount(450014) + " / 3000");
        cShopSaveInfo shop = userInfo.pShopSaveInfo;

        List<cShopTab> list = null;
        cShopTab group = null;
        if (shop.dicShopTab.ContainsKey(8))
        {
            list = shop.dicShopTab[(int)(8)];
        }

        // Every non-null entry gets the current held count; after the loop group is the last
        // non-null entry, or null if tab 8 is missing or holds only nulls.
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                group = list[i];
                if (group == null) continue;

                group.iItemCount = userInfo.GetItemCount(450014);
            }
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_event_ticket_dubhepiece", totalUICotainer), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_event_ticket_dubhepiece", totalUICotainer), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
        // Enabled only when that entry holds at least 3000, e.g. 2999 leaves it disabled and 3000
        // enables it; the click is routed to EH_btn_Reward on this object.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_event_ticket_dubhepiece", totalUICotainer), !(group == null || group.iItemCount < 3000), false);
    }

    private void EH_btn_Reward()
    {
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo shop = userInfo.pShopSaveInfo;
        DateTime currDT = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        List<cShopTab> list = null;
        cShopTab group = null;
        if (shop.dicShopTab.ContainsKey(8))
        {
            list = shop.dicShopTab[(int)(8)];
        }

        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                group = list[i];
                if (group == null) continue;

                group.iItemCount = userInfo.GetItemCount(450014);
            }
        }

        // The count is checked again at click time, so a click with fewer than 3000 held does
        // nothing.
        if (group == null || group.iItemCount < 3000) return;

        // The entry is marked, 3000 of item 450014 are taken and the reward is mailed with an
        // expiry 30 days after the server time read above.
        group.iItemIndex = 2;
        userInfo.RemoveItem(450014, 3000);

        userInfo.SendMail(0, string.Empty, 301113, 1, currDT.AddDays(30), 32202370, 0, true, 301113, 8);

        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSystemMessageControl systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

        systemMessageControl.Add(E_SYS_MESSAGE.centerItem, (float)2, (m_CUI.SbString(langControl.GetText(32202370), "\n", langControl.GetText(20001628), "\n", langControl.GetText(20001629))), 0f);

        // The redraw turns the button off after the spend, and SaveFile then stores the changed
        // inventory.
        ResetDisplay();
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }
};
