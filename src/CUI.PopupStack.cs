/*
 * Maintains a stack of popup panels in m_lstPopupUI, where list order is display order and the
 * last entry is the topmost popup. Openers instantiate a prefab and register it with AddDynamicUI,
 * using the current stack count as a name suffix, then push it with AddPopupUI. AddPopupUI sets
 * each new popup's z to -300 per level and raises its panel depths by ten per level, saving the
 * original depths so later removals and swaps can recompute them. Popups leave through
 * RemovePopupUI, either from the top, which also runs follow-up actions, or by name, which
 * re-layers the entries above. ExistProcessEscape maps an escape press onto this stack, and
 * CheckBuySpecial with CheckBuySpecialPopup records a special purchase and shows its reward popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UI
/// </summary>
public partial class CUI : MonoBehaviour
{
    /// <summary>
    /// 에너지 충전으로 이동.
    /// </summary>
    public void OpenNeedLifePopup()
    {
        GameObject pTemp = null;
        string strIndex = string.Empty;

        // Both branches load the same prefab, so the scene name does not change the result.
        switch (m_strThisScene)
        {
            case "MainMap":
                pTemp = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_life_Panel"));
                break;
            default:
                pTemp = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_life_Panel"));
                break;
        }

        // The suffix is the stack count before the push, so it equals the index the new entry will
        // get; with two popups open it is "2", and the button names below carry the same suffix.
        strIndex = PopupUICount().ToString();

        //동적 UI 추가.
        AddDynamicUI(pTemp.transform, "Anchor", strIndex);
        //팝업 UI에 넣기.
        AddPopupUI(pTemp.name, CChildUI.EChildID.none);

        EditButtonLinkScript("Btt_buy_life_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_buy_life_ok" + strIndex, "EH_btn_GoShopLife", UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_need_life_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
        // Cancel is linked to RemovePopupUI by name, so the press closes a popup through the stack
        // and does not destroy the object directly.
        EditButtonLinkFunction("Btt_need_life_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
    }

    /// <summary>
    /// 장비, 코어, 아이템정보, 장비결과
    /// </summary>
    public float OpenPopup_equipment_levelup()
    {
        // Any earlier copy is removed first. The name is matched as a substring, so a copy pushed
        // with any index suffix is found; this keeps only one level-up popup on the stack.
        RemovePopupUI("popup_equipment_levelup(Clone)", true);

        // Stopping the pending timed removal keeps an older coroutine from closing the popup that
        // is about to be created before its own tween ends.
        StopCoroutine("DestroyCopytxtLvUp");

        GameObject pTemp = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_equipment_levelup"));

        string strIndex = PopupUICount().ToString();

        //동적 UI 추가.
        AddDynamicUI(pTemp.transform, "Anchor", strIndex);
        //팝업 UI에 넣기.
        AddPopupUI("popup_equipment_levelup(Clone)" + strIndex, CChildUI.EChildID.none);

        // The tween duration of the new popup sets both the auto-close delay and the return value,
        // so the caller can time its own follow-up to the same length.
        float fTime = GetTweenTime("popup_equipment_levelup(Clone)" + strIndex);
        StartCoroutine("DestroyCopytxtLvUp", fTime);

        return fTime;
    }

    /// <summary>
    /// Shop, Event에서 강화실패, 오버레벨, 강화불가 상품 선택 시 나오도록.
    /// 승급실패, 승급 완료로 이름 변경해도됨.
    /// </summary>
    protected float OpenPopup_equipment_levelupfail()
    {
        // Same pattern as the level-up popup. "popup_equipment_levelup(Clone)" is not a substring
        // of this popup's name, so neither method removes the other's popup.
        RemovePopupUI("popup_equipment_levelup_fail(Clone)", true);

        StopCoroutine("DestroyCopytxtLvUpfail");

        GameObject pTemp = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_equipment_levelup_fail"));

        string strIndex = PopupUICount().ToString();

        //동적 UI 추가.
        AddDynamicUI(pTemp.transform, "Anchor", strIndex);
        //팝업 UI에 넣기.
        AddPopupUI("popup_equipment_levelup_fail(Clone)" + strIndex, CChildUI.EChildID.none);

        float fTime = GetTweenTime("popup_equipment_levelup_fail(Clone)" + strIndex);
        StartCoroutine("DestroyCopytxtLvUpfail", fTime);

        return fTime;
    }

    /// <summary>
    /// Started by name so that StopCoroutine("DestroyCopytxtLvUp") can cancel it; it closes
    /// whichever level-up popup is on the stack once the delay has passed.
    /// </summary>
    IEnumerator DestroyCopytxtLvUp(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        RemovePopupUI("popup_equipment_levelup(Clone)", true);

        yield break;
    }

    IEnumerator DestroyCopytxtLvUpfail(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        RemovePopupUI("popup_equipment_levelup_fail(Clone)", true);

        yield break;
    }

    /// <summary>
    /// Removes by name after the delay; the name is matched as a substring and child UI is
    /// destroyed by default.
    /// </summary>
    public IEnumerator DelayRemovePopupUI(float fDelay, string strPopup)
    {
        yield return new WaitForSeconds(fDelay);
        RemovePopupUI(strPopup);
        yield break;
    }

    public IEnumerator DelayActiveEffect(float fDelay, string strEffect, bool bActive)
    {
        yield return new WaitForSeconds(fDelay);
        ActiveUI(strEffect, bActive);
        yield break;
    }

    public IEnumerator DelayRemoveEffect(float fDelay, GameObject obj)
    {
        yield return new WaitForSeconds(fDelay);
        Destroy(obj);
        yield break;
    }

    /// <summary>
    /// 팝업UI 자식 ID를 설정한다.
    /// </summary>
    /// <param name="strUI"></param>
    public void SetPopupChildID(string strUI, CChildUI.EChildID eChildID = CChildUI.EChildID.none)
    {
        // Nothing changes unless the UI object exists. Unlike AddPopupUI, the old child UI is not
        // destroyed here; only the recorded ID is replaced.
        Component cComponent = GetUI(strUI);
        if (cComponent == null)
        {
            return;
        }

        cPopupUI cTemp = GetPopupUI(strUI);
        if (cTemp != null)
        {
            cTemp.eChildID = eChildID;
        }
    }

    /// <summary>
    /// 팝업UI에 추가한다.
    /// </summary>
    /// <param name="strUI"></param>
    public void AddPopupUI(string strUI, CChildUI.EChildID eChildID = CChildUI.EChildID.none)
    {
        // A name with no registered UI object is ignored, so a popup has to be added with
        // AddDynamicUI before it can be pushed.
        Component cComponent = GetUI(strUI);
        if (cComponent == null)
        {
            return;
        }

        cPopupUI cTemp = GetPopupUI(strUI);
        if (cTemp != null)
        {
            // Re-adding a popup that is already on the stack keeps its z and depth and position in
            // the list; only its child UI is swapped, and the previous child is destroyed first.
            DestroyChildUI(cTemp.eChildID);
            cTemp.eChildID = eChildID;
        }
        else
        {
            // New entries record their stack position at creation.
            cTemp = new cPopupUI(strUI, eChildID, m_lstPopupUI.Count);

            // SetActive를 해도 현재 위치를 갖고 있기때문에 z값을 변경해서 위치시킨다.
            CDefine.v3Temp = cComponent.transform.localPosition;
            // The z step is -300 per level. With two popups already open the new one gets z = -300
            // * 3 = -900.
            CDefine.v3Temp.z = -300 * (m_lstPopupUI.Count + 1);
            cComponent.transform.localPosition = CDefine.v3Temp;

            // 팝업 UI의 Depth를 더해준다.
            UIPanel[] uiPanelArray = cComponent.GetComponentsInChildren<UIPanel>(true);
            if (uiPanelArray != null && 0 < uiPanelArray.Length)
            {
                for (int i = 0; i < uiPanelArray.Length; ++i)
                {
                    // Depths are keyed by panel name, so when two panels share a name only the
                    // first one's original depth is kept, and both are later reset to that value.
                    if (!cTemp.dicDepth.ContainsKey(uiPanelArray[i].name))
                    {
                        cTemp.dicDepth.Add(uiPanelArray[i].name, uiPanelArray[i].depth);
                    }
                       
                    // Depth rises by ten per level, so the third popup (count 2) gets +30 on every
                    // panel, including inactive ones, because GetComponentsInChildren is called
                    // with true.
                    uiPanelArray[i].depth += (m_lstPopupUI.Count + 1) * 10;
                }
            }

            // The entry is appended last, which makes it the top of the stack for RemovePopupUI()
            // and GetLastPopupUIName.
            m_lstPopupUI.Add(cTemp);
        }
    }

    /// <summary>
    /// 팝업UI에 남은 것이 있는지 확인한다.
    /// </summary>
    public bool RestPopupUI()
    {
        return 0 < m_lstPopupUI.Count;
    }

    public int PopupUICount()
    {
        return m_lstPopupUI.Count;
    }

    /// <summary>
    /// Returns the 1-based position of the first entry with this child ID, or 0 when none has it,
    /// so 0 can be read as "not open".
    /// </summary>
    public int PopupChildUISequence(CChildUI.EChildID eChildID)
    {
        cPopupUI cTemp = null;
        for (int i = 0; i < m_lstPopupUI.Count; ++i)
        {
            cTemp = m_lstPopupUI[i];
            if (cTemp != null &&
                cTemp.eChildID == eChildID)
            {
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// 두 팝업 중 어는 것이 나중에 출력되었는지 반환한다.
    /// </summary>
    public string PopupUICompareLast(string str1, string str2)
    {
        // Both indices start at -1 to mean "not found". The loop keeps overwriting them, so each
        // ends on the last matching entry.
        cPopupUI cTemp = null;
        int iIndex1 = -1;
        int iIndex2 = -1;
        for (int i = 0; i < m_lstPopupUI.Count; ++i)
        {
            cTemp = m_lstPopupUI[i];
            if (cTemp != null)
            {
                // Because of else-if, an entry whose name contains both strings counts only for
                // str1.
                if (cTemp.strName.Contains(str1))
                {
                    iIndex1 = i;
                }
                else if (cTemp.strName.Contains(str2))
                {
                    iIndex2 = i;
                }
            }
        }
        if (iIndex1 != -1 && iIndex2 != -1)
        {
            // A higher index means the popup was pushed later and sits above the other; for
            // example, indices 3 and 1 return str1.
            return iIndex1 > iIndex2 ? str1 : str2;
        }
        else if (iIndex1 != -1)
        {
            return str1;
        }
        else if (iIndex2 != -1)
        {
            return str2;
        }

        return string.Empty;
    }

    /// <summary>
    /// 마지막에 있는 팝업 UI의 이름을 가져온다.
    /// </summary>
    public string GetLastPopupUIName()
    {
        // Returns the topmost popup's full registered name, suffix included, or an empty string
        // when the stack is empty.
        if (0 < m_lstPopupUI.Count)
        {
            return m_lstPopupUI[m_lstPopupUI.Count - 1].strName;
        }

        return string.Empty;
    }

    /// <summary>
    /// 팝업UI 가져온다.
    /// </summary>
    public cPopupUI GetPopupUI(string strName)
    {
        for (int i = 0; i < m_lstPopupUI.Count; ++i)
        {
            // Matching uses Contains, so callers can pass a name without its index suffix; the
            // first, lowest match wins when several entries contain the string.
            if (m_lstPopupUI[i].strName.Contains(strName))
            {
                return m_lstPopupUI[i];
            }
        }

        return null;
    }

    /// <summary>
    /// 팝업UI 가져온다.
    /// </summary>
    public cPopupUI GetPopupUI(CChildUI.EChildID eChildID)
    {
        for (int i = 0; i < m_lstPopupUI.Count; ++i)
        {
            // Returns the lowest entry with this child ID, or null.
            if (m_lstPopupUI[i].eChildID == eChildID)
            {
                return m_lstPopupUI[i];
            }
        }

        return null;
    }

    /// <summary>
    /// 팝업UI에 해당 UI가 있는지 체크한다.
    /// </summary>
    public bool IsExistPopUIName(string strName)
    {
        for (int i = 0; i < m_lstPopupUI.Count; ++i)
        {
            if (m_lstPopupUI[i].strName.Contains(strName))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 팝업UI에서 맨 뒤에 있는 것 제거한다.
    /// </summary>
    public void RemovePopupUI()
    {
        // An empty stack is a no-op. Otherwise the top entry's ID and name are read before
        // RemoveAt, because the follow-up actions below need them after the entry is gone.
        if (0 < m_lstPopupUI.Count)
        {
            CChildUI.EChildID eRemoveChildID = m_lstPopupUI[m_lstPopupUI.Count - 1].eChildID;
            string strRemoveUI = m_lstPopupUI[m_lstPopupUI.Count - 1].strName;

            DestroyChildUI(eRemoveChildID);
            ActiveUI(strRemoveUI, false);
            // Nothing sits above the top entry, so unlike the by-name overload no other popup
            // needs its depth recomputed.
            RemoveDynamicUI(strRemoveUI,true);
            m_lstPopupUI.RemoveAt(m_lstPopupUI.Count - 1);
            // Unscaled time is recorded so the moment of removal is measured apart from
            // Time.timeScale.
            m_fRemovePopupUITime = Time.unscaledTime;
        
            // These follow-up actions run only when a popup leaves through this overload; removal
            // by name skips them.
            switch (eRemoveChildID)
            {
                case CChildUI.EChildID.result:
                    if (m_strThisScene == CDefine.strSceneGamePlay) //에너지 충전으로 넘어왔을 때 myhome으로 넘어가지 않도록.
                        EH_btn_PlayGoMain();
                    break;
                case CChildUI.EChildID.sleep:
                    COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                    // Closing the sleep popup reapplies the stored sound and effect settings.
                    pOptionControl.SetSound();
                    pOptionControl.SetFX();
                    break;
                case CChildUI.EChildID.eventItem:
                case CChildUI.EChildID.eventAccident:
                case CChildUI.EChildID.eventComeback:
                case CChildUI.EChildID.eventNewbie:
                case CChildUI.EChildID.eventBuy:
                    // The gameplay UI singleton may not exist in every scene, so the event item
                    // refresh happens only when it is found.
                    CGamePlayUI cGamePlayUI = CSingletonMono< CGamePlayUI >.Instance;
                    if(cGamePlayUI != null)
                        cGamePlayUI.UpdateEventItem();
                    break;
                default:
                    break;
            }

            // The names below are compared for exact equality, unlike the substring matching used
            // elsewhere, so they must include the exact "(Clone)" and suffix text.
            if (strRemoveUI == "core_mix_set(Clone)" )
            {
                // Pending gacha invokes are cancelled first, so the immediate call below does not
                // overlap a scheduled one.
                CancelInvoke("GachaEffectInvoke");
                CancelInvoke("GachaEffectEnd");

                if (m_lstGachaIndex.Count > 1) //연속뽑기 4회 이상일 때 or 2회 이상일때(None-Filter)일 때.
                    GachaEffectInvoke();

            }
            else if(strRemoveUI == "popup_costume_panel(Clone)_costume")
            {
                CChildUI pChildUI = GetChildUI(CChildUI.EChildID.character);
                if(pChildUI != null)
                    (pChildUI as CChildCharacterUI).RestoreSkin();
            }
            else if (strRemoveUI == "popup_mail_receive_panel(Clone)_invenGacha")
            {
                CChildUI pChildUI = GetChildUI(CChildUI.EChildID.shopEquip);
                if (pChildUI != null)
                    (pChildUI as CChildShopEquipUI).CallMileageItem();
            }
            else if (strRemoveUI == CDefine.DEMONG_SHOP_SET + "(Clone)")
            {
                CGamePlayUI cTemp = CSingletonMono<CGamePlayUI>.Instance;
                if (cTemp != null)
                    cTemp.PossibleUpgradeItemUI();
            }
            else if (strRemoveUI == "popup_guild_shop_set(Clone)_shop")
            {
                CGamePlayUI cTemp = CSingletonMono<CGamePlayUI>.Instance;
                if (cTemp != null)
                    cTemp.PossibleUpgradeItemUI();
            }
            else if (strRemoveUI == "popup_daily_panel(Clone)_daily" && GetUI("demong_option_set(Clone)") == null)
            {
                CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
                Dictionary<CGlobalUI.e_EventTab, stTotalEvent> dicEventList = pDailyControl.GetTotalEventList();
                List<CGlobalUI.e_EventTab> lstNewMark = pDailyControl.GetEventNewMark(dicEventList);

                for (int i = 0; i < lstNewMark.Count; ++i)
                {
                    if (lstNewMark[i] == CGlobalUI.e_EventTab.comeback || lstNewMark[i] == CGlobalUI.e_EventTab.newbie)
                    {
                        if(lstNewMark[i] == CGlobalUI.e_EventTab.comeback)
                            CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.comeback;
                        else if (lstNewMark[i] == CGlobalUI.e_EventTab.newbie)
                            CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.newbie;

                        EH_btn_GoEvent();
                        break;
                    }
                }
            }
        }       
    }

    /// <summary>
    /// Coroutine form of removal by name: the popup is removed only after the delay, and if it has
    /// already gone by then, nothing happens.
    /// </summary>
    public IEnumerator RemovePopupUI(float fDelay, string strUI, bool bDestroyChildUI = true)
    {
        yield return new WaitForSeconds(fDelay);

        RemovePopupUI(strUI, bDestroyChildUI);
    }

    /// <summary>
    /// 팝업UI에서 해당 UI를 제거한다.
    /// </summary>
    public void RemovePopupUI(string strUI, bool bDestroyChildUI = true)
    {
        if (0 < m_lstPopupUI.Count)
        {
            // The first entry whose name contains strUI is removed, which need not be the top one.
            cPopupUI cRemovePopupUI = GetPopupUI(strUI);
            if (cRemovePopupUI != null)
            {
                if (bDestroyChildUI)
                {
                    DestroyChildUI(cRemovePopupUI.eChildID);
                }
                ActiveUI(cRemovePopupUI.strName, false);
                RemoveDynamicUI(cRemovePopupUI.strName, true);
                // The index is taken before Remove, because the entries above shift down one place
                // and the loop below starts there.
                int iRemoveIndex = m_lstPopupUI.IndexOf(cRemovePopupUI);
                m_lstPopupUI.Remove(cRemovePopupUI);
                m_fRemovePopupUITime = Time.unscaledTime;

                // Re-layering starts at the removed entry's current index, so popups that shifted
                // down get offsets recomputed from their original depths.
                // Example: removing the entry at index 1 re-bases index 1 as (1+1)*10 = 20.
                for (int i = iRemoveIndex; i < m_lstPopupUI.Count; ++i)
                {
                    cPopupUI cTemp = m_lstPopupUI[i];
                    Component cComponent = GetUI(cTemp.strName);
                    if (cComponent != null)
                    {
                        UIPanel[] uiPanelArray = cComponent.GetComponentsInChildren<UIPanel>(true);
                        if (uiPanelArray != null && 0 < uiPanelArray.Length)
                        {
                            for (int j = 0; j < uiPanelArray.Length; ++j)
                            {
                                if (cTemp.dicDepth.ContainsKey(uiPanelArray[j].name))
                                {
                                    // Depth is reset to the saved original before the new offset
                                    // is added, so repeated re-layering does not pile up offsets.
                                    // Panels with no saved depth keep their current value and
                                    // still get the offset added.
                                    uiPanelArray[j].depth = cTemp.dicDepth[uiPanelArray[j].name];
                                }

                                uiPanelArray[j].depth += (i + 1) * 10;
                            }
                        }
                    }
                }
            }   
        }
    }

    public void SetTopPopupUI()
    {
    }

    /// <summary>
    /// 팝업 UI 전후 순서를 바꾼다. strFront를 앞에 두도록, strBack을 뒤에 두도록.
    /// </summary>
    public void SetChangePopupUI(string strFront, string strBack)
    {
        cPopupUI cFront = null;
        cPopupUI cBack = null;

        int iIndexF = 0;
        int iIndexB = 0;

        // The loop does not stop early, so each of cFront and cBack ends on the last entry whose
        // name contains its string.
        for (int i = 0; i < m_lstPopupUI.Count; ++i)
        {
            if (m_lstPopupUI[i].strName.Contains(strFront))
            {
                cFront = m_lstPopupUI[i];
                iIndexF = i;
            }

            if (m_lstPopupUI[i].strName.Contains(strBack))
            {
                cBack = m_lstPopupUI[i];
                iIndexB = i;
            }
        }

        if (cFront == null || cBack == null)
            return;

        // When the front popup already sits after the back one nothing changes. When both strings
        // match the same entry, the swap below leaves the list as it was.
        if (iIndexF > iIndexB)
            return;

        // Trace for [A, B, C] with front A and back C: after RemoveAt(0) and Insert(0, C) the list
        // is [C, B, C], and after RemoveAt(2) and Insert(2, A) it is [C, B, A].
        m_lstPopupUI.RemoveAt(iIndexF);
        m_lstPopupUI.Insert(iIndexF, cBack);
        m_lstPopupUI.RemoveAt(iIndexB);
        m_lstPopupUI.Insert(iIndexB, cFront);

        Component cComponent = GetUI(cFront.strName);
        if (cComponent != null)
        {
            UIPanel[] uiPanelArray = cComponent.GetComponentsInChildren<UIPanel>(true);
            if (uiPanelArray != null && 0 < uiPanelArray.Length)
            {
                for (int j = 0; j < uiPanelArray.Length; ++j)
                {
                    if (cFront.dicDepth.ContainsKey(uiPanelArray[j].name))
                    {
                        uiPanelArray[j].depth = cFront.dicDepth[uiPanelArray[j].name];
                    }

                    // The front popup takes the back popup's old level; in the trace above A gets
                    // +30.
                    uiPanelArray[j].depth += (iIndexB + 1) * 10;
                }
            }
        }

        cComponent = GetUI(cBack.strName);
        if (cComponent != null)
        {
            UIPanel[] uiPanelArray = cComponent.GetComponentsInChildren<UIPanel>(true);
            if (uiPanelArray != null && 0 < uiPanelArray.Length)
            {
                for (int j = 0; j < uiPanelArray.Length; ++j)
                {
                    if (cBack.dicDepth.ContainsKey(uiPanelArray[j].name))
                    {
                        uiPanelArray[j].depth = cBack.dicDepth[uiPanelArray[j].name];
                    }

                    // The back popup takes the front popup's old level, so C gets +10. Only panel
                    // depths are recomputed here, and the z values set in AddPopupUI are left as
                    // they were.
                    uiPanelArray[j].depth += (iIndexF + 1) * 10;
                }
            }
        }
    }

    /// <summary>
    /// ESC 처리가 남아있는지 확인한다.
    /// </summary>
    public bool ExistProcessEscape()
    {
        // 서버 통신 중이기 때문에 나가지 못하도록
        if (IsExistPopUIName("pvp_wait_panel(Clone)"))
        {
            // The checks run in order and each returns true, so any of these popups handles the
            // escape even when it is not the topmost one.
            return true;
        }

        if(IsExistPopUIName("popup_set_ok_no(Clone)"))
        {
            // These buttons are looked up with the fixed suffix 9999, not a stack index.
            int iSuffix = 9999;
            if (GetButtonLinkFunction("Btt_popup_set_ok_no_no" + iSuffix, UIButtonMessage.Trigger.OnClick) != "RemovePopupUI")
            {
                // If the no-button is linked to anything other than RemovePopupUI, escape acts
                // like pressing that button: its linked function is sent to its linked script with
                // the button object as the argument. If it is linked to RemovePopupUI, control
                // falls through to the later checks.
                GetButtonLinkScript("Btt_popup_set_ok_no_no" + iSuffix, UIButtonMessage.Trigger.OnClick).SendMessage(GetButtonLinkFunction("Btt_popup_set_ok_no_no" + iSuffix, UIButtonMessage.Trigger.OnClick), GetUI("Btt_popup_set_ok_no_no" + iSuffix).gameObject, SendMessageOptions.DontRequireReceiver);

                return true;
            }
        }

        if (IsExistPopUIName("popup_set_ok(Clone)"))
        {
            int iSuffix = 9999;
            if (GetButtonLinkFunction("Btt_popup_set_ok" + iSuffix, UIButtonMessage.Trigger.OnClick) != "RemovePopupUI")
            {
                GetButtonLinkScript("Btt_popup_set_ok" + iSuffix, UIButtonMessage.Trigger.OnClick).SendMessage(GetButtonLinkFunction("Btt_popup_set_ok" + iSuffix, UIButtonMessage.Trigger.OnClick), GetUI("Btt_popup_set_ok" + iSuffix).gameObject, SendMessageOptions.DontRequireReceiver);

                return true;
            }
        }

        if (IsExistPopUIName("popup_set_ok_error(Clone)"))
        {
            int iSuffix = 99995555;
            if (GetButtonLinkFunction("popup_set_ok_error" + iSuffix, UIButtonMessage.Trigger.OnClick) != "RemovePopupUI")
            {
                GetButtonLinkScript("Btt_popup_set_ok" + iSuffix, UIButtonMessage.Trigger.OnClick).SendMessage(GetButtonLinkFunction("Btt_popup_set_ok" + iSuffix, UIButtonMessage.Trigger.OnClick), GetUI("Btt_popup_set_ok" + iSuffix).gameObject, SendMessageOptions.DontRequireReceiver);

                return true;
            }
        }

        // These two popups end escape handling without being closed.
        if (IsExistPopUIName("popup_set_empty(Clone)")) //팝업 UI 중 사라지면 안되는 팝업.
        {
            return true;
        }

        if (IsExistPopUIName("popup_review_ok(Clone)")) 
        {
            return true;
        }

        // If no special popup applies, escape closes the topmost popup; false means there was
        // nothing on the stack to handle.
        if (RestPopupUI())
        {
            RemovePopupUI();
            return true;
        }

        return false;
    }

    public void CheckBuySpecial(object data)
    {
        // data is the clicked button object. Without shop price data attached, the method returns
        // before closing anything.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stShopPrice sShopPrice = (stShopPrice)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // The top popup is closed before the index check, so an index that is not eligible still
        // closes it.
        RemovePopupUI();

        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // Only first-buy events and the two special indices 700 and 701 go on to record the
        // purchase and show the reward.
        if (!pDailyControl.dicFirstBuyEvent.ContainsKey(sShopPrice.iIndex) && sShopPrice.iIndex != 700 && sShopPrice.iIndex != 701)
            return;

        stFirstBuyEvent sEvent = new stFirstBuyEvent();

        // 한정 이벤트일 경우.
        if (sShopPrice.iIndex == 700)
        {
            sEvent = pDailyControl.GetLimitedEvent();
            int iLimited = pDailyControl.GetLimitedKey(); //14or15or16

            if (!CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.ContainsKey(700))
            {
                CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.Add(700, iLimited);
            }
            else
            {
                // Add or overwrite, so buying again updates the stored value instead of throwing
                // on a duplicate key.
                CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage[700] = iLimited;
            }
        }
        else if (sShopPrice.iIndex == 701) // 기부 패키지일 경우.
        {
            sEvent = pDailyControl.GetDonateEvent(701);
            // The donate package is stored with 0 rather than a key or a day.
            int iLimited = 0;

            if (!CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.ContainsKey(701))
            {
                CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.Add(701, iLimited);
            }
            else
            {
                CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage[701] = iLimited;
            }
        }
        else
        {
            sEvent = pDailyControl.dicFirstBuyEvent[sShopPrice.iIndex];

            DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            // The server date is stored as an eight-digit year-month-day integer, for example
            // "yyyyMMdd" text parsed to an int.
            int iToday = int.Parse(dtNow.ToString("yyyyMMdd"));

            if (!CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.ContainsKey(sEvent.iIndex))
            {
                CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage.Add(sEvent.iIndex, iToday);
            }
            else
            {
                CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.dicSpecialPackage[sEvent.iIndex] = iToday;
            }
        }

        float fGachaTime = 0;

        if (m_lstGachaIndex.Count > 0) //연속뽑기 4회 이상일 때 or 2회 이상일 때(None-Filter).
        {
            // With queued gacha results, the reward popup waits 1.5 seconds while the gacha effect
            // plays; otherwise it opens at once.
            fGachaTime = 1.5f;
            GachaEffectInvoke();
        }

        StartCoroutine(CheckBuySpecialPopup(fGachaTime, sEvent));
    }

    public IEnumerator CheckBuySpecialPopup(float fDelay, stFirstBuyEvent sEvent)
    {
        yield return new WaitForSeconds(fDelay);

        // GachaEffectEnd runs even when no effect was started, since the coroutine always calls it
        // after the delay.
        GachaEffectEnd();

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // The fixed suffix "_event" allows only one reward popup at a time; the GetUI check below
        // reuses an open one, and the labels and slots are rewritten either way.
        string strIndex = "_event";
        string strUI = "popup_first_reward_panel";

        if (sEvent.iIndex == 701)
        {
            strUI = "popup_donate_reward_panel";
        }
        
        if (GetUI(strUI + "(Clone)" + strIndex) == null)
        {
            GameObject pTemp = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strUI)) as GameObject;

            //동적 UI 추가.
            AddDynamicUI(pTemp.transform, "Anchor", strIndex);
            //팝업 UI에 넣기.
            AddPopupUI(pTemp.name, CChildUI.EChildID.none);
        }

        //완료 버튼.
        EditButtonLinkScript("btn_first_event_reward"+ strIndex, this, UIButtonMessage.Trigger.OnClick);
        // The finish button closes the popup through the stack rather than destroying it.
        EditButtonLinkFunction("btn_first_event_reward" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        //설명 텍스트.
        EditUILabelText("first_event_element_title" + strIndex, sEvent.iCodeName);
        EditUILabelText("first_event_element_txt002" + strIndex, sEvent.iRubyCount.ToString());
        EditUILabelText("btn_first_event_txt_reward" + strIndex, 10003004);

        for (int i = 1; i < 7; ++i)
        {
            // Slots 1 to 6 map to rewards 0 to 5. With three rewards, slots 1 to 3 are filled and
            // slots 4 to 6 are hidden; rewards past the sixth are not shown.
            if (sEvent.lstReward.Count < i)
            {
                ActiveUI("first_event_reward" + i + strIndex, false);
            }
            else
            {
                ActiveUI("first_event_reward"+ i + strIndex, true);

                CItem cTemp = sEvent.lstReward[i - 1];

                CItem.e_Type eType = pItemControl.GetItemType(cTemp.iItemIndex);
                // Exactly one type sprite is shown per slot, the one matching the item type; a
                // type outside these six shows none of them and sets no icon or rarity color.
                ActiveUI("slot_sprite_rune"+i+strIndex, eType == CItem.e_Type.rune);
                ActiveUI("slot_sprite_material"+i + strIndex, eType == CItem.e_Type.material);
                ActiveUI("slot_sprite_etc"+i + strIndex, eType == CItem.e_Type.etc);
                ActiveUI("slot_sprite_part"+i + strIndex, eType == CItem.e_Type.part);
                ActiveUI("slot_sprite_relic"+i + strIndex, eType == CItem.e_Type.relic);
                ActiveUI("slot_sprite_cha"+i + strIndex, eType == CItem.e_Type.character);

                switch (eType)
                {
                    case CItem.e_Type.rune:
                        stRuneInfo stRune = pItemControl.GetRuneInfo(cTemp.iItemIndex);
                        EditUISprite("slot_sprite_rune"+i + strIndex, stRune.strIcon);
                        SetColor("first_event_reward_rarity"+i + strIndex, pAdvanceControl.GetMasteryColor((byte)stRune.eGrade));
                        break;
                    case CItem.e_Type.material:
                        stMaterialInfo stMaterial = pItemControl.GetMaterialInfo(cTemp.iItemIndex);
                        EditUISprite("slot_sprite_material"+i + strIndex, stMaterial.strIcon);
                        SetColor("first_event_reward_rarity" + i + strIndex, pAdvanceControl.GetMasteryColor(stMaterial.btGrade));
                        break;
                    case CItem.e_Type.etc:
                        stEtcInfo stEtc = pItemControl.GetEtcInfo(cTemp.iItemIndex);
                        EditUISprite("slot_sprite_etc"+i + strIndex, stEtc.strIcon);
                        SetColor("first_event_reward_rarity" + i + strIndex, pAdvanceControl.GetMasteryColor(stEtc.btGrade));
                        break;
                    case CItem.e_Type.part:
                        stPartInfo stPart = pItemControl.GetPartInfo(cTemp.iItemIndex);
                        EditUISprite("slot_sprite_part"+i + strIndex, stPart.strIcon);
                        SetColor("first_event_reward_rarity" + i + strIndex, pAdvanceControl.GetMasteryColor(stPart.btGrade));
                        break;
                    case CItem.e_Type.relic:
                        stRelicInfo stRelic = pItemControl.GetRelicInfo(cTemp.iItemIndex);
                        EditUISprite("slot_sprite_relic"+i + strIndex, stRelic.strIcon);
                        SetColor("first_event_reward_rarity" + i + strIndex, pAdvanceControl.GetMasteryColor(stRelic.btGrade));
                        break;
                    case CItem.e_Type.character:
                        stItemChaInfo stCha = pItemControl.GetItemChaInfo(cTemp.iItemIndex);
                        EditUISprite("slot_sprite_cha"+i + strIndex, stCha.strIcon);
                        SetColor("first_event_reward_rarity" + i + strIndex, pAdvanceControl.GetMasteryColor(stCha.btGrade));
                        break;
                    default:
                        break;
                }

                // The count label appears only for stacks larger than one, with thousands commas
                // added.
                if (1 < cTemp.iItemCount)
                {
                    ActiveUI("first_event_reward_count"+i + strIndex, true);
                    EditUILabelText("first_event_reward_count"+i + strIndex, InsertComma(cTemp.iItemCount.ToString()));
                }
                else
                {
                    ActiveUI("first_event_reward_count"+i + strIndex, false);
                }

                // 아이템에 대한 정보를 확인할 수 있도록 버튼 추가.
                EditButtonLinkScript("first_event_reward"+i + strIndex, this, UIButtonMessage.Trigger.OnPress);
                // Press and release are linked separately and the item index is stored on the
                // press trigger, so the detail view can open on press and close on release.
                EditButtonLinkFunction("first_event_reward"+i + strIndex, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                SetUIData("first_event_reward"+i + strIndex, cTemp.iItemIndex, UIButtonMessage.Trigger.OnPress);
                EditButtonLinkScript("first_event_reward" + i + strIndex, this, UIButtonMessage.Trigger.OnRelease);
                EditButtonLinkFunction("first_event_reward"+i + strIndex, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            }
        }

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(this);

        // The purchase records written to dicSpecialPackage above are saved to file after the
        // popup is built.
        CSingleton<CFileControl>.Instance.SaveFile(false);

        CChildUI pChildUI = GetChildUI(CChildUI.EChildID.eventSpecial);
         // The special event child UI, when open, redraws its event list to reflect the recorded
         // purchase.
         if (pChildUI != null)
             (pChildUI as CChildSpecialEventUI).DisplayEvent();
    }

}
