/*
 * Builds and refreshes the normal (daily) event page of the shared total-event popup, and mails a
 * day's reward when its claim button is pressed. Start creates or reuses the popup, records the
 * normal tab as current, saves it and runs InitScroll. InitScroll pairs each entry of the daily
 * control's normal event list with its claim state from shop tab list 4, matched on btDaily. It
 * lays the entries out in rows of seven, creating rows and items only when missing and rebinding
 * labels and buttons on every pass. EH_btn_Reward checks that state again, marks it claimed, mails
 * the reward, saves and redraws through ResetDisplay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// Child page for the normal event tab. It drives its widgets by name through m_CUI, with the
/// "_total" suffix on every name.
/// </summary>
public class CChildEventNormalUI : CChildUI {

    //=========================================================================
    // Variable
    //=========================================================================
    bool                        m_bUpdate;     // 업데이트

    //=========================================================================
    // Init Function
    //=========================================================================
    //-------------------------------------------------------------------------
    void        OnDestroy()
    {

    }

    //-------------------------------------------------------------------------
    void Awake()
    {

    } // Awake()

    // 처음 생성
    //-------------------------------------------------------------------------
    void Start()
    {
        // The suffix is appended to Unity's clone names and passed to AddDynamicUI, so the name
        // lookups below find this popup's clones.
        string strIndex = "_total";

        // The newbie page shares this popup. The popup is created and registered only if absent;
        // otherwise it is handed to this page.
        if (m_CUI.GetUI(string.Concat("popup_total_event_Panel(Clone)", strIndex)) == null)
        {
            GameObject go = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(go.name, EChildID.eventNormal);
        }
        else
        {
            m_CUI.SetPopupChildID(string.Concat("popup_total_event_Panel(Clone)", strIndex), EChildID.eventNormal);
        }
        

        // Marks the normal tab as current and saves the account before CommonEventUI receives that
        // tab.
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.normal;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;

        // The event-item refresh on the gameplay UI is skipped when no instance exists.
        if (pGamePlayUI != null)
        {
            pGamePlayUI.UpdateEventItem(true);
        }
        StartCoroutine(InitScroll(0f));

    } // Start()

    //-------------------------------------------------------------------------
    public override bool Escape()
    {
        // Always returns false, doing nothing on escape.
        return false;
    }

    //=========================================================================
    // Event Function
    //=========================================================================
    //-------------------------------------------------------------------------
    void        Update() {

        // Calls CommonEventUI once more, on the first Update only; the flag blocks every later
        // frame.
        if (m_bUpdate == true)
            return;
        m_bUpdate = true;

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

    } // Update()

    //-------------------------------------------------------------------------
    public void ResetDisplay()
    {
        // Reruns the slot build, which rebinds existing items rather than recreating them.
        StartCoroutine(InitScroll(0f));
    }

    //-------------------------------------------------------------------------
    IEnumerator InitScroll(float fDelay)
    {
        // Waits fDelay seconds before touching the grid.
        yield return new WaitForSeconds(fDelay);
        string strIndex = "_total";

        // The coroutine ends at once if the normal grid widget is not present.
        if(m_CUI.GetUI(m_CUI.SbString("event_set_normal_item_grid",strIndex)) == null)
        {
            yield break;
        }

        GameObject pPrefab      = (GameObject)ResourceSwitcher.Load("Prefabs/UI/event_item");
        GameObject newColumn    = null;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CDailyControl   pDailyControl   = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        CItemControl    pItemControl    = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        List<cShopTab> pTabArr = null;

        // Claim states for daily slots are kept in shop tab list 4. With no such key, every slot
        // has no check mark and no claim button.
        if(pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(4))
        {
            pTabArr = pUserInfo.pShopSaveInfo.dicShopTab[4];
        }

        // 현재 보여지는 최대 개수
        int iTotalCount     = 0;
        // The column count runs 1 to 7 within a row, and the row number starts at 1.
        int iColumnCount    = 0;
        int iRecordCount    = 0;

        // 이벤트 컨테이너에 있는 데이터
        for (byte btContainer = 1; btContainer <= pDailyControl.lstNormalEvent.Count; btContainer++)
        {
            // The item number btContainer is the list position plus one and names all of that
            // item's widgets.
            stNormalEvent pNormalEvent = pDailyControl.lstNormalEvent[btContainer - 1];

            // 슬롯
            cShopTab pEventTab = null;
            cShopTab pEventTabTemp = null;

            if(pTabArr != null)
            {
                // The slot's state is the first non-null tab entry whose btSlot equals the event's
                // btDaily.
                for (int iSlot = 0; iSlot < pTabArr.Count; iSlot++)
                {
                    pEventTabTemp = pTabArr[iSlot];

                    if(pEventTabTemp == null)
                    {
                        continue;
                    }

                    if (pNormalEvent.btDaily == pEventTabTemp.btSlot)
                    {
                        pEventTab = pEventTabTemp;
                        break;
                    }
                }
            }

            // 횟수가 7개임 7개를 넘기 전에 미리 생성하기
            if (iTotalCount % 7 == 0)
            {
                // Rows begin at iTotalCount 0, 7, 14 and so on, so the 15th event opens row 3 in
                // column 1.
                iRecordCount++;
                iColumnCount = 0;

                // Each row widget is made only if missing and is added under the grid with the row
                // number in its name.
                if (m_CUI.GetUI(m_CUI.SbString("event_weekly_check_slot(Clone)", iRecordCount, strIndex)) == null)
                {
                    GameObject pPrefabColumn = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/event_weekly_check_slot"));
                    m_CUI.AddDynamicUI(pPrefabColumn.transform, m_CUI.SbString("event_set_normal_item_grid", strIndex), m_CUI.SbString(iRecordCount, strIndex));
                }
            }

            iTotalCount++;
            iColumnCount++;

            // 해당 Ui가 없으면 생성 있으면 생성 하지 말기
            if (m_CUI.GetUI(m_CUI.SbString("event_item(Clone)", btContainer, strIndex)) == null)
            {
                // Created once per item in the weekly_slot cell for column iColumnCount-1 and the
                // current row. A redraw leaves an existing item's icon as it is.
                newColumn = (GameObject)Instantiate(pPrefab);

                // 탭에 있는 칸수 2계층으로 생성한 이유는 매 7칸마다 부모 설정이 다르기 때문이다.
                m_CUI.AddDynamicUI(newColumn.transform, m_CUI.SbString("weekly_slot",
                    iColumnCount - 1, iRecordCount, strIndex), m_CUI.SbString(btContainer, strIndex));

                // 이벤트 엘리먼트 이미지 설정
                switch (pItemControl.GetItemType(pNormalEvent.iItemIndex))
                {
                    // The icon sprite is taken from the info record of the item's type; any type
                    // without a case keeps the prefab's sprite.
                    case CItem.e_Type.rune:
                        {
                            stRuneInfo pRuneInfo = pItemControl.GetRuneInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pRuneInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.material:
                        {
                            stMaterialInfo pMaterialInfo = pItemControl.GetMaterialInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pMaterialInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.etc:
                        {
                            stEtcInfo pEtcInfo = pItemControl.GetEtcInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pEtcInfo.strIcon);

                            // A day pack gets the pack_mix overlay with its set node for this item
                            // index switched on, scaled to 0.65. This page shows no day label.
                            if (CDefine.IsDayPack(pNormalEvent.iItemIndex))
                            {
                                GameObject pPrefabPack = (GameObject)Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/pack_mix"));
                                m_CUI.AddDynamicUI(pPrefabPack.transform, m_CUI.SbString("event_item_element", btContainer, strIndex), m_CUI.SbString(btContainer, strIndex));
                                m_CUI.ActiveUI(m_CUI.SbString("pack_set_", pNormalEvent.iItemIndex.ToString(), btContainer, strIndex), true, true);
                                m_CUI.EditScale(m_CUI.SbString("pack_mix(Clone)", btContainer, strIndex), 0.65f);
                            }

                            break;
                        }

                    case CItem.e_Type.part:
                        {
                            stPartInfo pPartInfo = pItemControl.GetPartInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pPartInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.relic:
                        {
                            stRelicInfo pRelicInfo = pItemControl.GetRelicInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pRelicInfo.strIcon);
                            break;
                        }

                    case CItem.e_Type.character:
                        {
                            stItemChaInfo pItemChaInfo = pItemControl.GetItemChaInfo(pNormalEvent.iItemIndex);
                            m_CUI.EditUISprite(m_CUI.SbString("event_item_element", btContainer, strIndex), pItemChaInfo.strIcon);
                            break;
                        }
                }
            }

            // 엘리먼트 버튼에 = 아이템 상세보기 할 아이콘
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_element", btContainer, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_element", btContainer, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_element", btContainer, strIndex), pNormalEvent.iItemIndex, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_element", btContainer, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_element", btContainer, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_element", btContainer, strIndex), pNormalEvent.iItemIndex, UIButtonMessage.Trigger.OnRelease);

            // 스프라이트 이미지
            m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_name", btContainer, strIndex), pNormalEvent.btDaily.ToString());
            // The check mark shows only when the matching tab entry is in state 2.
            m_CUI.ActiveUI(m_CUI.SbString("event_item_element_check", btContainer, strIndex), pEventTab != null && pEventTab.iItemIndex == 2, false);

            // 스프라이트 수량 
            // 0 은 아무것도 없음 1은 받을수 있음 2는 굿!
            int iItemCount = pNormalEvent.iItemCount;
            // A day pack always shows "x 1"; other items show their raw count without comma
            // formatting.
            if(CDefine.IsDayPack(pNormalEvent.iItemIndex))
            {
                iItemCount = 1;
            }

            m_CUI.EditUILabelText(m_CUI.SbString("event_item_element_num", btContainer, strIndex), m_CUI.SbString("x ")
                + iItemCount);

            // Claim button shows only in state 1; its click calls this page's EH_btn_Reward, with
            // the event record stored as the click data.
            m_CUI.ActiveUI(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), pEventTab != null && pEventTab.iItemIndex == 1, true);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_item_ok", btContainer, strIndex), pNormalEvent, UIButtonMessage.Trigger.OnClick);
        }

        // Clamps the scroll view and repositions the grid once every slot has been placed.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("event_set_normal_item_Panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("event_set_normal_item_grid", strIndex), true);
    } // InitScroll()

    //-------------------------------------------------------------------------
    void EH_btn_Reward(object data)
    {
        // The clicked button's name keys the event record that InitScroll stored. A button without
        // a record does nothing.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stNormalEvent stNormalEvent = (stNormalEvent)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The expiry of each mail is server time plus 30 days.
        System.DateTime pSytemTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        List<cShopTab> pTabArr = null;

        // The slot state is found again in the live save, so a button left showing after a claim
        // cannot pay twice.
        if(pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(4))
        {
            pTabArr = pUserInfo.pShopSaveInfo.dicShopTab[4];
        }

        cShopTab pEventTab = null;

        if(pTabArr != null)
        {
            cShopTab pEventTabTemp = null;
            for (int i = 0; i < pTabArr.Count; i++)
            {
                pEventTabTemp = pTabArr[i];

                if(pEventTabTemp == null)
                {
                    continue;
                }

                if (stNormalEvent.btDaily == pEventTabTemp.btSlot)
                {
                    pEventTab = pEventTabTemp;
                    break;
                }
            }
        }

        // 이벤트 데이터가 있으면
        if (pEventTab != null && pEventTab.iItemIndex == 1)
        {
            // Setting state 2 before mailing means a repeated click no longer passes the state-1
            // test.
            pEventTab.iItemIndex = 2;

            // Item 410001 goes out as one mail per unit, passing iPrice+i after true. For example,
            // iPrice 5 and count 3 give 5, 6 and 7. Other items are one mail of the full count,
            // passing iPrice.
            if(stNormalEvent.iItemIndex == 410001)
            {
                for (int i = 0; i < stNormalEvent.iItemCount; i++)
                {
                    pUserInfo.SendMail(
                        0,
                        string.Empty,
                        stNormalEvent.iItemIndex,
                        1,
                        pSytemTime.AddDays(30),
                        10010547,
                        0,
                        true,
                        pEventTab.iPrice + i,
                        (byte)EMailType.daily);
                }
            }
            else
            {
                // 우편으로 30일안에 내게 아이템 저장.
                pUserInfo.SendMail(
                    0,
                    string.Empty,
                    stNormalEvent.iItemIndex,
                    stNormalEvent.iItemCount,
                    pSytemTime.AddDays(30),
                    10010547,
                    0,
                    true,
                    pEventTab.iPrice,
                    (byte)EMailType.daily);
            }
            

            CLanguageControl    pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSystemMessageControl pSysMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            // Shows a 2-second message that starts with text 10010547, the same number given to
            // SendMail.
            pSysMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLanguageControl.GetText(10010547), "\n",
                                                                            pLanguageControl.GetText(20001628), "\n",
                                                                            pLanguageControl.GetText(20001629)));


            // Saves the file once the claim state has changed.
            CSingleton<CFileControl>.Instance.SaveFile(false);

            // Clears any pending gacha invoke, then starts one with this reward's item index and
            // count.
            m_CUI.ClearGachaInvoke();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0f, stNormalEvent.iItemIndex, stNormalEvent.iItemCount, 1, 0));
            // Redraws the list so the claimed day shows its check mark and hides its claim button.
            ResetDisplay();
        }
    } // EH_btn_Reward()

} // CChildEventNormalUI()
