/*
 * Shows the XiaoPiece ticket tab in the shared total event panel, with the player's count of item
 * 450006 against a goal of 3000 and a reward button enabled once that goal is met. InitScroll and
 * EH_btn_Reward both copy the current count into every tab of shop section 7. Claiming spends 3000
 * tickets, mails item 301082 with a 30-day expiry, marks the tab and saves.
 */
using System;
using ScottGarland;
using UnityEngine;

public class CChildEventXiaoPieceUI : CChildUI
{
    /// <summary>
    /// Lets the first Update re-run CommonEventUI once after Start; later frames return at once.
    /// </summary>
    bool m_bUpdate = false;

    void OnDestroy()
    {
    }
    
    void Awake()
    {
    }
    
    /// <summary>
    /// Same panel handling as the other event tabs: reuse or create the total panel, switch the
    /// saved event tab to xiaopiece, then draw it synchronously.
    /// </summary>
    void Start()
    {
        string strIndex = "_total";

        if (m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
        {
            var pObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(pObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(pObject.name, CChildUI.EChildID.eventXiaoPiece);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventXiaoPiece);
        }
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.xiaopiece;
        CSingleton<CFileControl>.Instance.SaveAccount();

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null)
        {
            pGamePlayUI.UpdateEventItem(true);
        }

        InitScroll();
    }

    public override bool Escape()
    {
        return false;
    }

    void Update()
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

    void InitScroll()
    {
        string strIndex = "_total";

        // Stops when the tab's set object is absent from the panel.
        if (m_CUI.GetUI(m_CUI.SbString("event_set_xiaopiece", strIndex)) == null)
        {
            return;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_event_time_limit_xiaopiece", strIndex), pLangControl.GetText(32202069)); //남은 시간
        m_CUI.EditUILabelText(m_CUI.SbString("txt_event_ticket_num_xiaopiece", strIndex), pUserInfo.GetItemCount(450006) + " / 3000");

        cShopSaveInfo cShop = pUserInfo.pShopSaveInfo;
        System.Collections.Generic.List<cShopTab> listTab = null;
        cShopTab cTable = null;
        if (cShop.dicShopTab.ContainsKey(7) == true)
        {
            listTab = cShop.dicShopTab[7];
        }

        if (listTab != null)
        {
            for (int i = 0; i < listTab.Count; i++)
            {
                // cTable ends up as the list's last entry, and only that entry decides the button;
                // a null there leaves the button disabled.
                cTable = listTab[i];
                if (cTable == null)
                {
                    continue;
                }
                cTable.iItemCount = pUserInfo.GetItemCount(450006);
            }
        }



        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_event_ticket_xiaopiece", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_event_ticket_xiaopiece", strIndex), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);

        // Enabled at 3000 or more: 2999 disables, 3000 enables.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_event_ticket_xiaopiece", strIndex), cTable != null && !(cTable.iItemCount < 3000), false);
    }

    /// <summary>
    /// Repeats the sync so the check uses the live ticket count, not the one read when InitScroll
    /// last ran.
    /// </summary>
    void EH_btn_Reward()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        cShopSaveInfo cShop = pUserInfo.pShopSaveInfo;
        DateTime pNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        System.Collections.Generic.List<cShopTab> listTab = null;
        cShopTab cTable = null;
        if (cShop.dicShopTab.ContainsKey(7) == true)
        {
            listTab = cShop.dicShopTab[7];
        }

        if (listTab != null)
        {
            for (int i = 0; i < listTab.Count; i++)
            {
                cTable = listTab[i];
                if (cTable == null)
                {
                    continue;
                }
                cTable.iItemCount = pUserInfo.GetItemCount(450006);
            }
        }

        if (cTable == null || cTable.iItemCount < 3000)
        {
            return;
        }
        
        // iItemIndex 2 marks the tab claimed; tickets are removed before mailing, and ResetDisplay
        // then redraws with the reduced count, which disables the button unless 6000 or more were
        // held.
        cTable.iItemIndex = 2;
        pUserInfo.RemoveItem(450006, 3000);
        pUserInfo.SendMail(0, "", 301082, (BigInteger)(1), pNow.AddDays(30), 32202080, 0, true, 301082, 8);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSystemMessageControl pControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        pControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLangControl.GetText(32202080), "\n", pLangControl.GetText(20001628), "\n", pLangControl.GetText(20001629)));

        ResetDisplay();
        // Saved after the refresh so the spent tickets and the mail persist.
        CSingleton<CFileControl>.Instance.SaveFile(false);
    }
}
