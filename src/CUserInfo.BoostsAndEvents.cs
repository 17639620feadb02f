/*
 * Tracks the player's timed boost items, event lookups, per-event entry counts and event progress,
 * plus the notice chat lines. Most event state lives in pShopSaveInfo.dicShopTab as lists of
 * cShopTab. Some keys are event item indices; others are fixed numbers (2, 3, 4, 5, 6, 7, 8 and
 * 999999) with their own Set method here. A Set method must create a list before the matching
 * result method can update it, and the result methods return early or index directly when the key
 * is missing. m_lstLiveItem is shared by the boost queries, but only IsLiveItem prunes expired
 * entries and may reset stats.
 */
using LitJson;
using ScottGarland;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 플레이어의 자체 데이터를 포함하고 있는 구조체.<br />
/// Unit에서 자체 데이터로 모두 옮겨졌지만 CDataFramework 구조가 하나의 캐릭터 사용을 전제로 설계되었기 때문에 아직은 이렇게 관리함.<br />
/// 공통되는 데이터는 다른 컨트롤에서 관리함.
/// </summary>
public partial class CUserInfo
{
    /// <summary>
    /// 수명아이템 사용중인가
    /// </summary>
    public bool IsLiveItem(bool bInGame = false)
    {
        // bExpire notes that at least one removed item asked for a stat reset; bUse notes that at
        // least one item is still running.
        bool bExpire = false;
        bool bUse = false;
        for (int i = 0; i < this.m_lstLiveItem.Count; i++)
        {
            // A LimitTime of zero or more counts as active; a negative value means the item has
            // expired and is dropped from the list.
            if (m_lstLiveItem[i].LimitTime(bInGame) >= 0)
            {
                bUse = true;
            }
            else
            {
                if (m_lstLiveItem[i].NeedResetStats())
                {
                    bExpire = true;
                }
                // Decrementing i after RemoveAt makes the loop revisit the slot the next element
                // shifted into. For [A expired, B active], A is removed at 0, i goes to -1 and
                // then back to 0, so B is still checked.
                m_lstLiveItem.RemoveAt(i);
                i--;
            }
        }

        // The reset runs at most once per call, however many expired items needed it.
        if (bExpire)
        {
            cTeamInfo pTeam = GetTeam(0);
            if (pTeam != null)
            {
                // Team 0 of a pve, pve2 or pve3 type resets with the second flag true and team
                // type none; any other team type is passed through with that flag false.
                if (pTeam.eTeamType == e_TeamType.pve ||
                    pTeam.eTeamType == e_TeamType.pve2 ||
                    pTeam.eTeamType == e_TeamType.pve3)
                {
                    ResetStatsPoint(true, true, e_TeamType.none, false, false);
                }
                else
                {
                    ResetStatsPoint(true, false, pTeam.eTeamType, false, false);
                }
            }
        }

        // Callers should expect the list to shrink: this query also prunes expired items, while
        // the GetBoost overloads below leave them in place.
        return bUse;
    }

    /// <summary>
    /// 부스트중인 아이템이 있는지 체크
    /// </summary>
    public bool GetBoost(bool bInGame = false)
    {
        // Returns on the first active item. Expired entries are neither removed nor used to
        // trigger a stat reset here.
        for (int i = 0; i < this.m_lstLiveItem.Count; i++)
        {
            if (m_lstLiveItem[i].LimitTime(bInGame) >= 0)
                return true;
        }
        return false;
    }

    public float GetBoost(stLiveItem.e_LiveType eLiveType, bool bInGame = false)
    {
        // When several active items share the type, the loop overwrites rather than sums, so the
        // last one in list order wins. The result is 0 when none match.
        float fBoost = 0;
        for (int i = 0; i < this.m_lstLiveItem.Count; i++)
        {
            if (m_lstLiveItem[i].eLiveType == eLiveType)
            {
                if (m_lstLiveItem[i].LimitTime(bInGame) >= 0)
                    fBoost = m_lstLiveItem[i].fItemValue;
            }
        }
        return fBoost;
    }

    public int GetBoostTime(stLiveItem.e_LiveType eLiveType, bool bInGame = false)
    {
        // Same rule as the value lookup: the seconds of the last active item of that type, or 0
        // when none is active.
        int iBoostTime = 0;
        for (int i = 0; i < this.m_lstLiveItem.Count; i++)
        {
            if (m_lstLiveItem[i].eLiveType == eLiveType)
            {
                if (m_lstLiveItem[i].LimitTime(bInGame) >= 0)
                    iBoostTime = m_lstLiveItem[i].iSecond;
            }
        }
        return iBoostTime;
    }

    /// <summary>
    /// 부스트 수명 아이템 정보 얻기
    /// </summary>
    /// <param name="bInGame"></param>
    /// <returns>부스트 수명 아이템 정보</returns>
    public stLiveItem GetBoostLiveItem(stLiveItem.e_LiveType eLiveType, bool bInGame = false)
    {
        // Unlike the value and time lookups, this returns the first active match in list order,
        // and null when none is active.
        for (int i = 0; i < this.m_lstLiveItem.Count; i++)
        {
            if (m_lstLiveItem[i].eLiveType == eLiveType)
            {
                if (m_lstLiveItem[i].LimitTime(bInGame) >= 0)
                    return m_lstLiveItem[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 현재 일차에 해당하는 보상 얻기
    /// </summary>
    /// <param name="btCount"></param>
    /// <returns>현재 일차의 보상 목록</returns>
    public List<stDailyReward> GetDailyReward(byte btCount)
    {
        // Builds a new list on every call holding every entry whose btCount equals the requested
        // day. The list is empty when nothing matches.
        List<stDailyReward> lstDailyReward = new List<stDailyReward>();
        for (int i = 0; i < this.lstDailyReward.Count; i++)
        {
            if (this.lstDailyReward[i].btCount == btCount)
                lstDailyReward.Add(this.lstDailyReward[i]);
        }
        return lstDailyReward;
    }

    /// <summary>
    /// 이벤트진행
    /// </summary>
    public bool bCheckEvent()
    {
        // The count check reads m_lstEventInfo, while the loop below reads lstEventInfo.
        if (this.m_lstEventInfo.Count == 0)
            return false;

        bool isEvent = false;
        // dtNow is today's local midnight, built by formatting the date and parsing it back. An
        // event ending at 10:00 today still counts as running; one ending exactly at midnight
        // today does not.
        DateTime dtNow = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");
        for (int i = 0; i < this.lstEventInfo.Count; i++)
        {
            if (DateTime.Compare(this.lstEventInfo[i].dtEndDate, dtNow) > 0)
            {
                isEvent = true;
                break;
            }
        }
        return isEvent;
    }

    /// <summary>
    /// 보상지급부터 끝까지의 이벤트정보 얻기
    /// </summary>
    /// <returns>진행 중인 이벤트의 이벤트정보</returns>
    public stEventInfo GetEventInfo()
    {
        // m_sTempEventInfo is the fallback returned whenever no running event is found.
        if (this.m_lstEventInfo.Count == 0)
            return m_sTempEventInfo;

        DateTime dtNow = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");
        // When several events are still running, list order decides which one is returned.
        for (int i = 0; i < this.lstEventInfo.Count; i++)
        {
            if (DateTime.Compare(this.lstEventInfo[i].dtEndDate, dtNow) > 0)
                return this.lstEventInfo[i];
        }
        return m_sTempEventInfo;
    }

    /// <summary>
    /// 해당 이벤트의 이벤트정보 얻기
    /// </summary>
    /// <param name="iEventIndex"></param>
    /// <returns>이벤트정보</returns>
    public stEventInfo GetEventInfo(int iEventIndex)
    {
        if (this.m_lstEventInfo.Count == 0)
            return m_sTempEventInfo;

        // Matches on iIndex only, without checking the end date.
        for (int i = 0; i < this.lstEventInfo.Count; i++)
        {
            if (this.lstEventInfo[i].iIndex == iEventIndex)
                return this.lstEventInfo[i];
        }
        return m_sTempEventInfo;
    }

    /// <summary>
    /// 이벤트 보상 정보 얻기
    /// </summary>
    /// <param name="iEventIndex"></param>
    /// <returns>이벤트 보상 정보</returns>
    public List<stEventReward> GetEventReward(int iEventIndex)
    {
        List<stEventReward> lstInfo = new List<stEventReward>();

        // Scans every entry of dicEventReward, keyed by item index, so the result follows the
        // dictionary's enumeration order.
        foreach (int iItemIndex in dicEventReward.Keys)
        {
            if (dicEventReward[iItemIndex].iEventIndex == iEventIndex)
                lstInfo.Add(dicEventReward[iItemIndex]);
        }
        return lstInfo;
    }


    /// <summary>
    /// 이벤트 진행 합계 얻기
    /// </summary>
    /// <returns>이벤트 진행 합계</returns>
    public int GetEntryCount(int iEventIndex, int iItemIndex)
    {
        int iCount = 0;

        // Scans from the end and takes the last matching entry. SetEntryCount keeps one entry per
        // event and item pair, so normally only one can match; the result is 0 when none does.
        for (int i = m_lstEventEntry.Count - 1; i >= 0; i--)
        {
            if (m_lstEventEntry[i].iEventIndex == iEventIndex && m_lstEventEntry[i].iItemIndex == iItemIndex)
            {
                iCount = m_lstEventEntry[i].iEntryCount;
                break;
            }
        }
        return iCount;
    }

    /// <summary>
    /// 이벤트 진행 합계 등록
    /// </summary>
    public void SetEntryCount(int iEventIndex, int iItemIndex)
    {
        // The increment below changes the stored entry in place, so no write-back to the list is
        // needed.
        bool isSet = false;
        for (int i = 0; i < this.m_lstEventEntry.Count; i++)
        {
            if (this.m_lstEventEntry[i].iEventIndex == iEventIndex &&
                this.m_lstEventEntry[i].iItemIndex == iItemIndex)
            {

                this.m_lstEventEntry[i].iEntryCount++;
                isSet = true;
                break;
            }
        }

        if (!isSet)
        {
            stEventEntry sEventEntry = new stEventEntry();
            sEventEntry.iEventIndex = iEventIndex;
            sEventEntry.iItemIndex = iItemIndex;
            sEventEntry.iEntryCount = 1;
            // A new event and item pair starts at a count of 1, so the first call already records
            // one entry.
            lstEventEntry.Add(sEventEntry);
        }
    }

    #region 이벤트 관련(주간, 요일별보상, 공략, 퀘스트, 성장, 월드컵)
    /// <summary>
    /// Builds the week event's tab list only once: if the event's item index already has a list,
    /// saved progress is left untouched.
    /// </summary>
    public void SetWeekEvent(cEvent pEvent)
    {
        if (pEvent.eType != cEvent.e_Type.week)
        {
            return;
        }

        if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
        {
            return;
        }

        pShopSaveInfo.dicShopTab.Add(pEvent.iItemIndex, new List<cShopTab>());
        pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Clear();

        for (int i = 0; i < pEvent.lstEventItem.Count; i++)
        {
            cEvent.cEventItem pEventItem = pEvent.lstEventItem[i];
            if (pEventItem == null)
            {
                continue;
            }

            // Only event items with btType 0 or 1 get a tab, and that btType is copied into
            // iItemCount.
            if (pEventItem.btType > 1)
            {
                continue;
            }

            cShopTab pShopTab = new cShopTab(pEvent.iItemIndex);
            // The slot is the item's iIndex cast to byte, so an index above 255 wraps around.
            pShopTab.btSlot = (byte)pEventItem.iIndex;
            pShopTab.iItemCount = pEventItem.btType;
            pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Add(pShopTab);
        }
    }

    /// <summary>
    /// Same once-only setup as the week event, but every non-null item gets a tab regardless of its
    /// btType.
    /// </summary>
    public void SetLoginSevenEvent(cEvent pEvent)
    {
        if (pEvent.eType != cEvent.e_Type.loginseven)
        {
            return;
        }

        if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
        {
            return;
        }

        pShopSaveInfo.dicShopTab.Add(pEvent.iItemIndex, new List<cShopTab>());
        pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Clear();

        for (int i = 0; i < pEvent.lstEventItem.Count; i++)
        {
            cEvent.cEventItem pEventItem = pEvent.lstEventItem[i];
            if (pEventItem == null)
            {
                continue;
            }

            cShopTab pShopTab = new cShopTab(pEvent.iItemIndex);
            pShopTab.btSlot = (byte)pEventItem.iIndex;
            pShopTab.iItemCount = pEventItem.btType;
            pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Add(pShopTab);
        }
    }

    /// <summary>
    /// Same once-only setup for skin events: one tab per non-null item, with btType stored in
    /// iItemCount.
    /// </summary>
    public void SetSkinEvent(cEvent pEvent)
    {
        if (pEvent.eType != cEvent.e_Type.skin)
        {
            return;
        }

        if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
        {
            return;
        }

        pShopSaveInfo.dicShopTab.Add(pEvent.iItemIndex, new List<cShopTab>());
        pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Clear();

        for (int i = 0; i < pEvent.lstEventItem.Count; i++)
        {
            cEvent.cEventItem pEventItem = pEvent.lstEventItem[i];
            if (pEventItem == null)
            {
                continue;
            }

            cShopTab pShopTab = new cShopTab(pEvent.iItemIndex);
            pShopTab.btSlot = (byte)pEventItem.iIndex;
            pShopTab.iItemCount = pEventItem.btType;
            pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Add(pShopTab);
        }
    }

    /// <summary>
    /// 튜토리얼에서 튜토리얼 완료시 Result버튼을 통해서 ResetAllData 안타니 별품 미지급
    /// </summary>
    public void CheckLostItem()
    {
        if (GetItemCount(200902) > 0) // 약속의 징표 보유중
        {
            return;
        }

        // 징표는 없는데 3개 다 구매 함 -> 유실 된 것임
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        // Needs event 5 and its tab list to exist; if either is missing the check ends without
        // granting anything.
        cEvent pEvent = pItemControl.GetEvent(5); // 뉴비 이벤트 정보
        if (pEvent == null)
        {
            return;
        }

        if (!pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
        {
            return;
        }

        // A tab with a nonzero iPrice counts as one purchase. Three or more purchases without the
        // item in the inventory leads to granting one copy and starting the UI coroutine that
        // shows it.
        int iBuyCount = 0;
        for (int i = 0; i < pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Count; i++ )
        {
            cShopTab pTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex][i];
            if (pTab == null || pTab.iPrice == 0)
            {
                continue;
            }

            iBuyCount++;
        }if (iBuyCount >= 3)
        {
            AddItem(200902, 1);
            pItemControl.pUI.StartCoroutine(pItemControl.pUI.DailyGachaInvoke(1.5f, 200902, 1, 0, 0f));
        }
    }

    /// <summary>
    /// 지역의 유물을 얻은 상태이나 인벤에 존재하지는 않으면 메일 지급
    /// </summary>
    public void CheckLostRelric()
    {
        // Every copy of item 400010 is taken out of the inventory and re-sent as a single mail of
        // the same count, which expires seven days after the server time. With none held, nothing
        // happens.
        int iCount = GetItemCount(400010);
        if (iCount == 0)
            return;

        RemoveItem(400010, iCount);

        // 메일 지급
        DateTime dtNowTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        DateTime dtEndTime = dtNowTime.AddDays(7);
        SendMail(0, string.Empty, 400010, iCount, dtEndTime, 32100520, 0, false, 0, 0);
    }

    /// <summary>
    /// 공지사항 리스트에 추가
    /// </summary>
    /// <param name="btType">Type</param>
    /// <param name="strColor">Color</param>
    /// <param name="strNick">Nick</param>
    /// <param name="strChat">Chat</param>
    /// <param name="dtDate">Date</param>
    public void AddNoticeChat(byte btType, string strColor, string strNick, string strChat, DateTime dtDate)
    {
        // Hour and minute are zero-padded to two digits, so 9:05 becomes "09:05".
        string strHour = dtDate.Hour.ToString();
        if (strHour.Length == 1)
            strHour = "0" + strHour;

        string strMinute = dtDate.Minute.ToString();
        if (strMinute.Length == 1)
            strMinute = "0" + strMinute;

        string strTime = strHour + ":" + strMinute;

        CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        string strText = string.Empty;

        // The head is a bracketed hex colour prefix. Any colour name not listed keeps the grey
        // default.
        string strHead = "[AAAAAA]";
        switch (strColor)
        {
            case "RED":
                strHead = "[FF0000]";
                break;
            case "GREEN":
                strHead = "[00FF00]";
                break;
            case "BLUE":
                strHead = "[0000FF]";
                break;
            case "YELLOW":
                strHead = "[FFFF00]";
                break;
            case "GREY":
                strHead = "[AAAAAA]";
                break;
        }


        // Type 0 puts the chat text into template 32202352 at [value1]. Types 1 to 7 and type 8
        // treat strChat as a text id, so int.Parse throws if it is not numeric. Types 1 to 7 put
        // the nick into [value1] and append the time. Type 8 shows the nick in brackets before the
        // text. Any other type shows the raw chat, e.g. type 9, "GREEN", nick A, chat hi at 14:07
        // gives "[00FF00][A] hi(14:07)".
        if (btType == 0)
        {
            strText = strHead + pLanguage.GetText(32202352).Replace("[value1]", strChat);
        }
        else if (btType >= 1 && btType <= 7)
        {
            strText = strHead
                + pLanguage.GetText(int.Parse(strChat)).Replace("[value1]", strNick)
                + "(" + strTime + ")";
        }
        else if (btType == 8)
        {
            strText = strHead
                + "[" + strNick + "] "
                + pLanguage.GetText(int.Parse(strChat))
                + "(" + strTime + ")";
        }
        else
        {
            strText = strHead
                + "[" + strNick + "] "
                + strChat + "(" + strTime + ")";
        }

        // Lines are only stored here; ShowNoticeList pushes them to the on-screen list.
        lstNoticeChat.Add(strText);
    }

    /// <summary>
    /// 공지사항 텍스트 출력
    /// </summary>
    public void ShowNoticeList()
    {
        // Clearing first keeps repeated calls from showing the stored lines twice, since every
        // stored line is added again below.
        ClearNoticeList();
        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null)
        {
            if (pGamePlayUI.textNoticeList == null)
            {
                // If the text list is not set yet, SetNoticeInput is asked to provide it. The
                // reference is then checked again, because it may still be null.
                pGamePlayUI.SetNoticeInput();
            }

            // Lines are added only while the list object is active in the hierarchy; otherwise
            // they stay in lstNoticeChat for a later call.
            if (pGamePlayUI.textNoticeList != null && pGamePlayUI.textNoticeList.gameObject.activeInHierarchy)
            {
                for (int i = 0; i < lstNoticeChat.Count; i++)
                {
                    pGamePlayUI.textNoticeList.Add(lstNoticeChat[i]);
                }
            }
        }
    }

    /// <summary>
    /// 공지사항 텍스트 초기화
    /// </summary>
    public void ClearNoticeList()
    {
        // Clears the on-screen list under the same null and active-in-hierarchy checks that
        // ShowNoticeList uses.
        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null
            && pGamePlayUI.textNoticeList != null
            && pGamePlayUI.textNoticeList.gameObject.activeInHierarchy)
        {
            pGamePlayUI.textNoticeList.Clear();
        }
    }

    /// <summary>
    /// Removes every reserve pair whose client iIndex is above 1, stepping i back after each
    /// removal so no element is skipped.
    /// </summary>
    public void CheckUserReserveClear()
    {
        bool bSave = false;
        for (int i = 0; i < this.m_lstUserReservePair.Count; i++)
        {
            if (this.m_lstUserReservePair[i].client.iIndex > 1)
            {
                bSave = true;
                this.m_lstUserReservePair.RemoveAt(i);
                i--;
            }
        }

        // The file is saved only when at least one pair was removed.
        if (bSave == true)
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

    /// <summary>
    /// 튜토리얼에서 메일을 회수해가서 마음에 안드리니 미수령시 다시 메일을 환급
    /// </summary>
    public void CheckMailRecover()
    {
        // Key 999999 works as a run-once marker: once it exists, later calls return here at once.
        if (pShopSaveInfo.dicShopTab.ContainsKey(999999))
        {
            return;
        }

        List<cShopTab> lstTab = new List<cShopTab>();
        // lstTab is the same list object stored in the dictionary, so the marker tab added to
        // lstTab at the end shows up under key 999999.
        pShopSaveInfo.dicShopTab.Add(999999, lstTab);
        pShopSaveInfo.dicShopTab[999999].Clear();

        List<cShopTab> lstCharge = null;
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        List<stMailInfo> lstMailInfo = GetMailList();
        // The newbie list (key 3) takes precedence over the comeback list (key 2); at most one of
        // the two is processed.
        if (pShopSaveInfo.dicShopTab.ContainsKey(3))
        {
            lstCharge = pShopSaveInfo.dicShopTab[3];

            for (int i = 1; i <= pDailyControl.lstNewbieEvent.Count; i++)
            {
                stNewbieEvent nEvent = pDailyControl.lstNewbieEvent[i - 1];
                // Only entries granting item 410001 are used. Slots strictly between the entry's
                // start and start plus count are affected; with btIndex 2 and count 3, slots 3 and
                // 4 are touched, but not 2 or 5.
                if (lstCharge != null && nEvent.iItemIndex == 410001)
                {
                    int iCount = nEvent.iItemCount;
                    for (int j = 0; j < lstCharge.Count; j++)
                    {
                        // Within that range, a tab whose iItemIndex is 2 is switched to 1.
                        if (lstCharge[j].btSlot > nEvent.btIndex && lstCharge[j].btSlot < (nEvent.btIndex + iCount))
                        {
                            if (lstCharge[j].iItemIndex == 2)
                            {
                                // 보상획득 완료로 처리
                                lstCharge[j].iItemIndex = 1;
                            }
                        }
                    }
                }
            }
        }
        else if (pShopSaveInfo.dicShopTab.ContainsKey(2))
        {
            lstCharge = pShopSaveInfo.dicShopTab[2];

            for (int i = 1; i <= pDailyControl.lstComebackEvent.Count; i++)
            {
                stComebackEvent iEvent = pDailyControl.lstComebackEvent[i - 1];
                if (lstCharge != null && iEvent.iItemIndex == 410001)
                {
                    int iCount = iEvent.iItemCount;
                    for (int j = 0; j < lstCharge.Count; j++)
                    {
                        // Same range rule, but the comeback entry's btDaily is the starting slot.
                        if (lstCharge[j].btSlot > iEvent.btDaily && lstCharge[j].btSlot < (iEvent.btDaily + iCount))
                        {
                            if (lstCharge[j].iItemIndex == 2)
                            {
                                // 보상획득 완료로 처리
                                lstCharge[j].iItemIndex = 1;
                            }
                        }
                    }
                }
            }
        }

        // The marker tab with iItemIndex 2 is written before saving, so the recovery will not run
        // again after a reload.
        lstTab.Add(new cShopTab());
        lstTab[0].iItemIndex = 2; // 미수령 수령 완료
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

    /// <summary>
    /// 지난 이벤트 정보를 삭제
    /// </summary>
    public void ClearOldEventData(bool bForce = false)
    {
        // Walks every event from the item control, picks up package shop ids, and removes saved
        // data for the events selected by comparing digit positions of time numbers.
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        Dictionary<int, cEvent> dicEvent = pItemControl.GetAllEvent();

        DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        long lNowTime = long.Parse(dtNow.ToString("yyyyMMddHHmmss"));
        // In the yyyyMMddHHmmss string, characters 4 and 5 are the month and characters 4 to 7 are
        // month and day. Month 3, day 15 gives lCheckHour 300000000 and lHour 315000000.
        long lCheckHour = long.Parse(dtNow.ToString("yyyyMMddHHmmss").Substring(4, 2)) * 100000000;
        long lHour = long.Parse(dtNow.ToString("yyyyMMddHHmmss").Substring(4, 4)) * 1000000;
        long lRemaindTime = 0;
        foreach (int iItemIndex in dicEvent.Keys)
        {
            cEvent pEvent = dicEvent[iItemIndex];

            if (lRemaindTime == 0)
            {
                // lRemaindTime comes from the first event enumerated: the first four digits of its
                // lStartTime, scaled by 10^10. Subtracting it from a 14-digit start time leaves
                // only the digits after those four.
                lRemaindTime = long.Parse(pEvent.lStartTime.ToString().Substring(0, 4)) * 10000000000;
            }

            // lStartHour takes characters 4 and 5 of the event's start time, scaled by 10^8 so it
            // lines up with lCheckHour.
            long lStartHour = long.Parse(pEvent.lStartTime.ToString().Substring(4, 2)) * 100000000;

            if (pEvent.iShopItem > 0 && pEvent.iShopItem2 > 0)
            {
                long lProgressTime = pEvent.lStartTime - lRemaindTime;
                // When the trimmed start time is not past lHour, this event's package ids are
                // written to the global UI. A later event in enumeration order that also passes
                // overwrites them.
                if (lProgressTime <= lHour)
                {
                    CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_ULTRA_2 = pEvent.iShopItem;
                    CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_SUPER_2 = pEvent.iShopItem2;
                }
            }

            // An event is cleared when its month digits are one past the current ones, when the
            // current digits are 12 and its digits are 01, or, with bForce, when the digits are
            // equal.
            if (lStartHour == lCheckHour + 100000000 || 
                (lCheckHour == 1200000000 && lStartHour == 100000000) || 
                (bForce && lCheckHour == lStartHour))
            {
                CItem.e_Type eType = pItemControl.GetItemType(pEvent.iItemIndex);
                // An etc type item is deleted from the inventory; for any other type, the event's
                // shop tab list is dropped instead.
                if (eType == CItem.e_Type.etc)
                {
                    DeleteItem(pEvent.iItemIndex);
                }
                else
                {
                    pShopSaveInfo.dicShopTab.Remove(pEvent.iItemIndex);
                }

                //2개짜리 패키지는 1개씩만 구매해야 정상루트로 받을 수 있으니 구매 정보 삭제
                if (pEvent.iShopItem > 0 && pEvent.iShopItem2 > 0)
                {
                    dicBuyPackageOnlyOneItem.Remove(pEvent.iShopItem);
                    dicBuyPackageOnlyOneItem.Remove(pEvent.iShopItem2);
                }

                //캐쉬 2배 이벤트 지난 것 제거
                if (pEvent.eType == cEvent.e_Type.cashdouble)
                {
                    // Only the first entry with this event's index is removed, since the loop
                    // breaks after one removal.
                    for (int i = 0; i < lstEventEntry.Count; i++)
                    {
                        if (lstEventEntry[i].iEventIndex == pEvent.iIndex)
                        {
                            lstEventEntry.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the world cup list once, with exactly 16 empty tabs numbered 1 to 16; the event's
    /// own item list is not consulted.
    /// </summary>
    public void SetWorldCupEvent(cEvent pEvent)
    {
        if (pEvent.eType != cEvent.e_Type.worldcup)
        {
            return;
        }

        if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
        {
            return;
        }

        pShopSaveInfo.dicShopTab.Add(pEvent.iItemIndex, new List<cShopTab>());
        pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Clear();

        for (int nSlotIndex = 0; nSlotIndex < 16; nSlotIndex++)
        {
            cShopTab pShopTab = new cShopTab(pEvent.iItemIndex);
            pShopTab.btSlot = (byte)(nSlotIndex + 1);
            pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Add(pShopTab);
        }
    }

    /// <summary>
    /// The comeback setup runs only while none of keys 3, 4 and 2 exists, which keeps it exclusive
    /// with the newbie and normal setups.
    /// </summary>
    public void SetComebackEvent()
    {
        if (pShopSaveInfo.dicShopTab.ContainsKey(3))
        {
            return;
        }

        if (pShopSaveInfo.dicShopTab.ContainsKey(4))
        {
            return;
        }

        if (!pShopSaveInfo.dicShopTab.ContainsKey(2))
        {
            pShopSaveInfo.dicShopTab.Add(2, new List<cShopTab>());
        }
        else
        {
            return;
        }
        pShopSaveInfo.dicShopTab[2].Clear();

        CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        // The base rebirth point is the stageReturnPoint formula evaluated at iNowMaxStage.
        BigInteger iRebirthPoint = pUnitControl.GetFormulaValue(e_FormulaType.stageReturnPoint, this.iNowMaxStage, null);

        //재련 부스트
        iRebirthPoint += (iRebirthPoint * (int)CDefine.ToHalfAdjust(GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100, 0)) / 10000;

        //[유물] 재회포인트 증가
        int iRelicCount = GetItemCount(410004);

        //코스튬 장착 수
        int iSkinCount = GetSkinCount();

        float fPetBoost = GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);

        if (iRelicCount > 0 || iSkinCount > 0 || fPetBoost > 0)
        {
            CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(410004);
            // The relic term is held count times the relic's fEtcValue, plus the skin count, plus
            // the pet boost. It is applied as a percentage the same way, so 2 relics at 5, 3 skins
            // and no pet boost add 13%.
            float fRelic = iRelicCount * sEtcInfo.fEtcValue;
            fRelic += iSkinCount;
            fRelic += fPetBoost;
            iRebirthPoint += (iRebirthPoint * (int)CDefine.ToHalfAdjust(fRelic * 100, 0)) / 10000;
        }

        float iBoostTearsUp = GetBoost(stLiveItem.e_LiveType.tearsup);
        iBoostTearsUp += GetBoost(stLiveItem.e_LiveType.ultra_pack);
        if (iBoostTearsUp > 0)
        {
            // This boost is applied as a fraction, not as a percentage: ×100 and then /100. A
            // combined boost of 0.5 on 1000 points adds 1000 × 50 / 100 = 500.
            iRebirthPoint += iRebirthPoint * (int)CDefine.ToHalfAdjust(iBoostTearsUp * 100, 2) / 100;
        }

        // Friend points are 30% of the final rebirth point, rounded down by integer division, so
        // 1000 gives 300.
        BigInteger iFriendPoint = iRebirthPoint * 3 / 10;

        DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        // The key 2 list is freshly created and cleared above, so the [i] indexing matches the tab
        // just added. Each tab copies the entry's btDaily into btSlot and its btType into
        // iItemCount.
        for (int i = 0; i < pDailyControl.lstComebackEvent.Count; i++)
        {
            this.pShopSaveInfo.dicShopTab[2].Add(new cShopTab(2));
            this.pShopSaveInfo.dicShopTab[2][i].btSlot = pDailyControl.lstComebackEvent[i].btDaily;
            this.pShopSaveInfo.dicShopTab[2][i].iPrice = 0;
            this.pShopSaveInfo.dicShopTab[2][i].iItemCount = pDailyControl.lstComebackEvent[i].btType;
        }


        //귀환 성장 이벤트
        if (!pShopSaveInfo.dicShopTab.ContainsKey(5))
        {
            pShopSaveInfo.dicShopTab.Add(5, new List<cShopTab>());
        }

        int iMailTimeDay = 0;
        for (int i = 0; i < pDailyControl.lstCombackGrowupEvent.Count; i++)
        {
            DateTime dt = dtNow.AddDays(i);
            int iCopyDt = int.Parse(dt.ToString("yyyyMMdd")) * 10;

            cShopTab pTab = new cShopTab(5);
            pTab.btSlot = pDailyControl.lstCombackGrowupEvent[i].btIndex;
            pTab.iPrice = 0;
            pTab.iItemCount = pDailyControl.lstCombackGrowupEvent[i].btType;
            this.pShopSaveInfo.dicShopTab[5].Add(pTab);

            // iMailTimeDay is set from tomorrow on every pass, so after a non-empty loop it holds
            // tomorrow's yyyyMMdd × 10, and it stays 0 when the list is empty.
            dt = dtNow.AddDays(1);
            iMailTimeDay = int.Parse(dt.ToString("yyyyMMdd")) * 10;
        }

        // The friend points go out as a mail of item 899994 that expires 30 days after the server
        // time.
        SendMail(0, string.Empty, 899994, iFriendPoint, dtNow.AddDays(30), 32100202, 0, true, iMailTimeDay, 2);
    }

    /// <summary>
    /// The newbie setup runs only while none of keys 3, 4 and 2 exists. It creates key 3 for daily
    /// rewards and key 6 for growth goals.
    /// </summary>
    public void SetNewbieEvent()
    {
        if (pShopSaveInfo.dicShopTab.ContainsKey(3))
        {
            return;
        }
        else if (pShopSaveInfo.dicShopTab.ContainsKey(4))
        {
            return;
        }
        else if (pShopSaveInfo.dicShopTab.ContainsKey(2))
        {
            return;
        }

        this.pShopSaveInfo.dicShopTab.Add(3, new List<cShopTab>());
        this.pShopSaveInfo.dicShopTab[3].Clear();

        DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        for (int i = 0; i < pDailyControl.lstNewbieEvent.Count; i++)
        {
            this.pShopSaveInfo.dicShopTab[3].Add(new cShopTab(3));
            this.pShopSaveInfo.dicShopTab[3][i].btSlot = pDailyControl.lstNewbieEvent[i].btIndex;
            this.pShopSaveInfo.dicShopTab[3][i].iPrice = 0;
            this.pShopSaveInfo.dicShopTab[3][i].iItemCount = pDailyControl.lstNewbieEvent[i].btType;
        }

        // Dictionary.Add throws if key 6 already exists, because only keys 3, 4 and 2 were checked
        // above.
        pShopSaveInfo.dicShopTab.Add(6, new List<cShopTab>());
        pShopSaveInfo.dicShopTab[6].Clear();


        for (int i = 0; i < pDailyControl.lstNewbieGrowupEvent.Count; i++)
        {
            DateTime dt = dtNow.AddDays(i);
            int iCopyDt = int.Parse(dt.ToString("yyyyMMdd")) * 100;

            this.pShopSaveInfo.dicShopTab[6].Add(new cShopTab(6));
            this.pShopSaveInfo.dicShopTab[6][i].btSlot = pDailyControl.lstNewbieGrowupEvent[i].btIndex;
            this.pShopSaveInfo.dicShopTab[6][i].iPrice = 0;
            this.pShopSaveInfo.dicShopTab[6][i].iItemCount = pDailyControl.lstNewbieGrowupEvent[i].btType;
        }
    }

    /// <summary>
    /// Creates the normal daily list under key 4 only when neither the newbie key 3 nor the
    /// comeback key 2 is present, and only once.
    /// </summary>
    public void SetNormalEvent()
    {
        if (pShopSaveInfo.dicShopTab.ContainsKey(3))
        {
            return;
        }
        else if (pShopSaveInfo.dicShopTab.ContainsKey(2))
        {
            return;
        }

        if (!pShopSaveInfo.dicShopTab.ContainsKey(4))
        {
            pShopSaveInfo.dicShopTab.Add(4, new List<cShopTab>());
        }
        else
        {
            return;
        }
        pShopSaveInfo.dicShopTab[4].Clear();

        DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        // Each normal entry becomes one tab, with btDaily as the slot, btType in iItemCount and
        // iPrice starting at 0.
        for (int i = 0; i < pDailyControl.lstNormalEvent.Count; i++)
        {
            pShopSaveInfo.dicShopTab[4].Add(new cShopTab(4));
            pShopSaveInfo.dicShopTab[4][i].btSlot = pDailyControl.lstNormalEvent[i].btDaily;
            pShopSaveInfo.dicShopTab[4][i].iPrice = 0;
            pShopSaveInfo.dicShopTab[4][i].iItemCount = pDailyControl.lstNormalEvent[i].btType;
        }
    }

    /// <summary>
    /// 시장 시작 시 이벤트 타입 추가
    /// </summary>
    public void SetXiaoPieceEvent()
    {
        // Key 7 is created once, with one empty tab, and only when sHunterRank is above 10.
        if (pShopSaveInfo.dicShopTab.ContainsKey(7))
        {
            return;
        }
        else if (CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank <= 10)
        {
            return;
        }

        pShopSaveInfo.dicShopTab.Add(7, new List<cShopTab>());
        pShopSaveInfo.dicShopTab[7].Clear();

        cShopTab pTab = new cShopTab(7);
        pShopSaveInfo.dicShopTab[7].Add(pTab);
    }

    /// <summary>
    /// 시장 시작 시 이벤트 타입 추가
    /// </summary>
    public void SetDubhePieceEvent()
    {
        // Key 8 follows the same pattern, but needs sHunterRank above 20.
        if (pShopSaveInfo.dicShopTab.ContainsKey(8))
        {
            return;
        }
        else if (CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank <= 20)
        {
            return;
        }

        pShopSaveInfo.dicShopTab.Add(8, new List<cShopTab>());
        pShopSaveInfo.dicShopTab[8].Clear();

        cShopTab pTab = new cShopTab(8);
        pShopSaveInfo.dicShopTab[8].Add(pTab);
    }

    /// <summary>
    ///  데일리 퀘스트 이벤트 셋팅
    /// </summary>
    /// <param name="pEvent"></param>
    public void SetQuestEvent(cEvent pEvent)
    {
        if (pEvent.eType != cEvent.e_Type.quest)
        {
            return;
        }

        // Unlike the other setups, an existing list is kept, and a new day's tabs are appended to
        // it.
        if (!pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
        {
            pShopSaveInfo.dicShopTab.Add(pEvent.iItemIndex, new List<cShopTab>());
        }

        DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        // iPrice holds the yyyyMMdd date a tab was made for, which is how today's set is told
        // apart from earlier days.
        int iDtNow = int.Parse(dtNow.ToString("yyyyMMdd"));
        bool bBool = false;
        List<cShopTab> lstTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        cShopTab pTab = null;
        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; i++)
            {
                pTab = lstTab[i];
                if (pTab == null)
                {
                    continue;
                }

                if (pTab.iPrice == iDtNow)
                {
                    bBool = true;
                    break;
                }
            }
        }


        if (!bBool)
        {
            // With no tab dated today, one tab per event item is added with a zero count and
            // iItemIndex 0. Tabs from earlier days stay in the list.
            for (int i = 0; i < pEvent.lstEventItem.Count; i++)
            {
                pTab = new cShopTab(pEvent.iItemIndex);
                pTab.btSlot = (byte)pEvent.lstEventItem[i].iIndex;
                pTab.iPrice = iDtNow;
                pTab.iItemIndex = 0;
                pTab.iItemCount = 0;
                pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Add(pTab);
            }
        }
    }

    /// <summary>
    ///  데일리 퀘스트 이벤트 결과
    /// </summary>
    /// <param name="strType"></param>
    /// <param name="iCount"></param>
    public void SetQuestEventResult(string strType, int iCount)
    {
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pItemControl.GetCurrentEvent(cEvent.e_Type.quest);

        if (pEvent == null)
        {
            return;
        }

        if (!pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
        {
            return;
        }

        // Any strType not listed leaves btSlot at 0.
        byte btSlot = 0;
        switch (strType)
        {
            case "friend":
                btSlot = 1;
                break;

            case "return":
                btSlot = 2;
                break;

            case "ruby":
                btSlot = 3;
                break;

            case "goblin":
                btSlot = 4;
                break;
        }

        DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        int iDtNow = int.Parse(dtNow.ToString("yyyyMMdd"));

        List<cShopTab> lstTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        cShopTab pTab = null;
        bool bUpdate = false;
        if (lstTab != null)
        {
            //정해진 순서에 따라 진행해야 완료될 수 있도록 플래그 추가
            bool bValid = true;

            for (int i = 0; i < lstTab.Count; i++)
            {
                pTab = lstTab[i];
                if (pTab == null)
                {
                    continue;
                }

                // Only tabs dated today take part; older days' tabs are skipped.
                if (pTab.iPrice == iDtNow)
                {
                    cEvent.cEventItem pEventItem = pEvent.GetEventItem(pTab.btSlot);
                    if (pEventItem == null)
                    {
                        continue;
                    }



                    if (pTab.btSlot == btSlot && pTab.iItemIndex == 0)
                    {
                        // Progress is clamped at iMaxCount, and iItemIndex 1 marks the goal
                        // complete. With max 5, a count of 3 plus 4 is stored as 5.
                        pTab.iItemCount += iCount;
                        if (pTab.iItemCount >= pEventItem.iMaxCount)
                        {
                            pTab.iItemCount = pEventItem.iMaxCount;
                            pTab.iItemIndex = 1;
                        }
                        bUpdate = true;
                    }

                    if (pEventItem.btType == 0 && pTab.iItemIndex == 0)
                    {
                        //미달성 조건 때문에 순서따라 진행해야 함 
                        bValid = false;
                    }
                    else if (pEventItem.btType == 1 && pTab.iItemIndex == 0 && bValid)
                    {
                        // A btType 1 item advances on any call, whatever btSlot is, as long as no
                        // open btType 0 item came before it.
                        pTab.iItemCount += iCount;
                        if (pTab.iItemCount >= pEventItem.iMaxCount)
                        {
                            pTab.iItemCount = pEventItem.iMaxCount;
                            pTab.iItemIndex = 1;
                        }
                        bUpdate = true;
                    }
                }
            }
        }


        // The quest screen is refreshed only if some tab changed and the child UI is found.
        if (bUpdate)
        {
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            CChildUI pChildUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventQuest);
            if (pChildUI != null)
            {
                ((CChildEventQuestUI)pChildUI).ResetDisplay();
            }
        }
    }
    #endregion

    #region 이벤트 -> 성장 이벤트
    /// <summary>
    ///  데일리 게임 성장 이벤트 결과
    /// </summary>
    /// <param name="strType"></param>
    /// <param name="iCount"></param>
    public void setGrowupEventResult(string strType, int iCount)
    {
        // Maps each action name to a numeric code from 1 to 17; any other name leaves the code at
        // 0.
        byte btType = 0;
        switch (strType)
        {
            case "normalreturn":
                btType = 1;
                break;

            case "rubyreturn":
                btType = 2;
                break;
                
            case "dungeonclearhard":
                btType = 3;
                break;

            case "hellgateclearhard":
                btType = 4;
                break;

            case "arenawin":
                btType = 5;
                break;

            case "chaoswin":
                btType = 6;
                break;

            case "azitgrade":
                btType = 7;
                break;

            case "hunterskillup":
                btType = 8;
                break;

            case "huntermastery":
                btType = 9;
                break;

            case "summonfriend":
                btType = 10;
                break;

            case "signupgruild":
                btType = 11;
                break;

            case "playcoop":
                btType = 12;
                break;

            case "guildskilldonate":
                btType = 13;
                break;

            case "playguildraid":
                btType = 14;
                break;

            case "viewad":
                btType = 15;
                break;

            case "gachaarmor":
                btType = 16;
                break;

            case "gacharelic":
                btType = 17;
                break;
        }

        // The comeback growth list (key 5) is preferred over the newbie one (key 6). With neither
        // key present, nothing happens.
        if (pShopSaveInfo.dicShopTab.ContainsKey(5))
        {
            this.setComebackGrowupEventResult(btType, iCount);
        }
        else if (pShopSaveInfo.dicShopTab.ContainsKey(6))
        {
            this.setNewbieGrowupEventResult(btType, iCount);
        }
    }

    public void setNewbieGrowupEventResult(byte btType, int iCount)
    {
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        // The indexer requires key 6 to exist; setGrowupEventResult checks this before calling.
        List<cShopTab> lstTab = pShopSaveInfo.dicShopTab[6];
        cShopTab pTab = null;
        bool bUpdate = false;

        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; i++)
            {
                pTab = lstTab[i];
                if (pTab == null)
                {
                    continue;
                }

                // A tab is updated only while iItemIndex and iItemCount are both 0. Here iPrice
                // holds the progress count.
                if (pTab.iItemIndex == 0 && pTab.iItemCount == 0)
                {
                    stNewbieGrowupEvent sEvent = pDailyControl.getNewbieGrowupEvent(pTab.btSlot);
                    // A btIndex above 0 shows that a growth entry was found for this slot, and
                    // only entries whose data type matches the action advance.
                    if (sEvent.btIndex > 0 && sEvent.btDataType == btType)
                    {
                        // Progress is added only while below the target and is not clamped. With a
                        // target of 3, progress 2 and iCount 5 gives 7, and the tab is marked
                        // complete.
                        if (sEvent.btDataCount > pTab.iPrice)
                        {
                            pTab.iPrice += iCount;
                        }

                        if (pTab.iPrice >= sEvent.btDataCount)
                        {
                            bUpdate = true;
                            pTab.iItemIndex = 1;
                        }
                    }
                }
            }
        }

        if (bUpdate)
        {
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            CChildUI pChildUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventNewbieGrowup);
            if (pChildUI != null)
            {
                ((CChildEventNewbieGrowupUI)pChildUI).ResetDisplay();
            }
        }
    }
    #endregion
}
