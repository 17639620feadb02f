/*
 * Holds the client-side per-user state that CUserInfo keeps for shop-tab events (comeback growth
 * missions, the dice board, hourly accident tabs), mail, friends, friend summons, training, pets,
 * reset records and guild recommendations. Event progress lives in cShopTab entries inside
 * pShopSaveInfo.dicShopTab, and their price, item index and item count fields are reused as
 * counters. Several methods refresh a shop child UI after changing those counters. Server time
 * from CWebManager drives daily keys, mail expiry and hour windows. The dice methods only update
 * anything after SetDiceEvent has created the event's tab list and board tab.
 */
using System;
using System.Collections.Generic;

using ScottGarland;

public partial class CUserInfo
{
    /// <summary>
    /// Applies iCount progress of kind btType to each unfinished comeback growth mission in
    /// shop-tab list 5. It then redraws the comeback growth child UI if at least one mission became
    /// complete.
    /// </summary>
    public void setComebackGrowupEventResult(byte btType, int iCount)
    {
        CDailyControl pControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        // The indexer throws if key 5 was never added, so the later null check only covers a
        // stored null list.
        List<cShopTab> lstShopTab = pShopSaveInfo.dicShopTab[5];
        cShopTab cTemp = null;

        bool bDisplay = false;

        if (lstShopTab == null) return;
        for(int i = 0; i < lstShopTab.Count; i++)
        {
            cTemp = lstShopTab[i];
            if (cTemp == null) continue;

            //일반 보상, 성장 미션
            if (cTemp.iItemIndex == 0 && cTemp.iItemCount == 0)
            {
                // A tab with item index and count both 0 is a mission not yet completed. Its slot
                // selects the mission definition from the daily control, and its iPrice is used as
                // the progress counter.
                stComebackGrowupEvent stEvent = pControl.getCombackGrowupEvent(cTemp.btSlot);
                if (stEvent.btDataType == btType)
                {
                    // Progress is added only while still below the target and is not clamped. For
                    // example, a target of 10 with progress 8 and iCount 5 gives 13.
                    if (stEvent.btDataCount > cTemp.iPrice)
                        cTemp.iPrice += iCount;


                    // Setting iItemIndex to 1 marks the mission done, so the outer check skips
                    // this tab on every later call.
                    if (cTemp.iPrice >= stEvent.btDataCount)
                    {
                        cTemp.iItemIndex = 1;

                        bDisplay = true;
                    }
                }
            }
        }

        // The cast assumes the child registered under eventComebackGrowup is a
        // CChildEventComebackGrowupUI.
        if (bDisplay)
        {
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

            CChildUI pChildUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventComebackGrowup);
            if (pChildUI != null) ((CChildEventComebackGrowupUI)pChildUI).ResetDisplay();
        }
    }

    /// <summary>
    /// Returns the dice board tab, which is the first non-null tab in slot 0 of the event's list.
    /// Returns null for non-dice events, when the list is missing or when it has no slot-0 tab.
    /// </summary>
    public cShopTab GetDiceResultShopTab(cEvent pEvent)
    {
        if (pEvent.eType != cEvent.e_Type.dice) return null;

        if (!pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex)) return null;

        List<cShopTab> lstShopTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        cShopTab cTemp = null;

        if (lstShopTab != null)
        {
            for (int i = 0; i < lstShopTab.Count; i++)
            {
                cTemp = lstShopTab[i];
                if (cTemp == null) continue;

                if (cTemp.btSlot == 0)
                {
                    return cTemp;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Prepares the dice event's tab list for the current server day. It adds one daily mission tab
    /// per type-0 event item if none is dated today yet, and creates the slot-0 board tab if it is
    /// missing. The board tab's fields hold lap count (iPrice), board position (iItemIndex) and
    /// non-question move count (iItemCount).
    /// </summary>
    public void SetDiceEvent(cEvent pEvent)
    {
        if (pEvent.eType != cEvent.e_Type.dice) return;

        if (!pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
            pShopSaveInfo.dicShopTab.Add(pEvent.iItemIndex, new List<cShopTab>()); 

        // The server date becomes a yyyyMMdd integer. Daily mission tabs store it in iPrice, and
        // SetDiceEventResult compares against it.
        DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        int iDate = int.Parse(dtServerTime.ToString("yyyyMMdd"));

        // 변경 가능 플래그
        bool bCheck = false;

        //리스트
        List<cShopTab> lstShopTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        cShopTab cTemp = null;

        //이벤트 수정 / 이벤트 종료 UTC 시간 변경
        if (pEvent.iIndex == 18 && lstShopTab != null)
        {
            // Only for event index 18: any tab whose iPrice equals the fixed constant is rewritten
            // to lStartTime integer-divided by 1,000,000, which drops lStartTime's last six
            // digits.
            for(int i = 0; i < lstShopTab.Count; i++)
            {
                cTemp = lstShopTab[i];
                if (cTemp == null) continue;

                if(cTemp.iPrice == 20190715) cTemp.iPrice = (int)(pEvent.lStartTime / 1000000);
            }
        }

        // Any tab priced at today's date means today's missions already exist. This keeps repeated
        // calls on the same day from adding duplicates.
        if (lstShopTab != null)
        {
            for (int i = 0; i < lstShopTab.Count; i++)
            {
                cTemp = lstShopTab[i];
                if (cTemp == null) continue;

                if (cTemp.iPrice == iDate)
                {
                    bCheck = true;
                    break;
                }
            }
        }
        
        // Tabs from earlier days are left in the list. Each new mission tab takes its slot from
        // the event item's iIndex and starts with zero completions and zero progress.
        if(!bCheck)
        {
            for(int i = 0; i < pEvent.lstEventItem.Count; i++)
            {
                if (pEvent.lstEventItem[i].btType != 0) continue;

                cTemp = new cShopTab(pEvent.iItemIndex);
                cTemp.btSlot = (byte)pEvent.lstEventItem[i].iIndex;
                cTemp.iPrice = iDate;
                cTemp.iItemIndex = 0;
                cTemp.iItemCount = 0;

                // This adds through the dictionary, but it is the same list lstShopTab refers to,
                // so the slot-0 scan below sees the new tabs.
                pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Add(cTemp);
            }
        }

        //리셋 타입 체크
        //매일 달라지는 시스템
        bCheck = false;
        if (lstShopTab != null)
        {
            for (int i = 0; i < lstShopTab.Count; i++)
            {
                cTemp = lstShopTab[i];
                if (cTemp == null) continue;

                if(cTemp.btSlot == 0)
                {
                    bCheck = true;
                    break;
                }
            }
        }

        // A new board tab starts at position 0 on lap 0. The dice record is cleared so it matches
        // the fresh position.
        if(!bCheck)
        {
            cTemp = new cShopTab(pEvent.iItemIndex);
            cTemp.btSlot = 0;
            cTemp.iPrice = 0;
            cTemp.iItemIndex = 0;
            cTemp.iItemCount = 0;

            pShopSaveInfo.dicShopTab[pEvent.iItemIndex].Add(cTemp);

            lstDiceRecord.Clear();
        }

    }

    /// <summary>
    /// Advances the dice board tab by iCount squares and records the new position in lstDiceRecord.
    /// Moves made with bQuestion set are not counted in iItemCount.
    /// </summary>
    public void SetDiceEventGoResult(int iCount, bool bQuestion, cEvent pEvent)
    {
        if (pEvent == null) return;
        if (pEvent.eType != cEvent.e_Type.dice) return;

        if (!pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex)) return;

        List<cShopTab> lstShopTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        cShopTab cTemp = null;

        if (lstShopTab != null)
        {
            for (int i = 0; i < lstShopTab.Count; i++)
            {
                cTemp = lstShopTab[i];
                if (cTemp == null) continue;

                // Only the first slot-0 tab is changed, because of the break below.
                if (cTemp.btSlot == 0)
                {
                    //quest
                    if (!bQuestion)
                        cTemp.iItemCount++;

                    //dice
                    cTemp.iItemIndex += iCount;

                    // The position is recorded before the wrap check, so a lap-ending position is
                    // added and then cleared along with the rest.
                    lstDiceRecord.Add(cTemp.iItemIndex);

                    //내용 초기화
                    if (cTemp.iItemIndex > 21)
                    {
                        //리스트 초기화
                        cTemp.iItemIndex = 0;
                        // Passing square 21 wraps to position 0 and adds a lap. For example,
                        // position 19 plus a roll of 4 gives 23, which is greater than 21, so the
                        // tab becomes position 0, lap +1. Landing exactly on 21 does not wrap.
                        cTemp.iPrice++;

                        lstDiceRecord.Clear();
                    }
                    break;
                }  
            }
        }
    }

    /// <summary>
    /// Adds iCount progress to today's dice mission tab for the activity named by strType. Each
    /// time the progress requirement is met, one completion is recorded, up to the item's
    /// iMaxCount, and leftover progress is carried into the next completion.
    /// </summary>
    public void SetDiceEventResult(string strType, int iCount)
    {
        CItemControl pControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pControl.GetCurrentEvent(cEvent.e_Type.dice);
        if (pEvent == null) return;

        if (!pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex)) return;

        // An unrecognized strType leaves btSlot at 0, so progress goes to whichever of today's
        // tabs has slot 0.
        byte btSlot = 0;
        switch (strType)
        {
            case "return":    btSlot = 1; break;
            case "dungeon":   btSlot = 2; break;
            case "hellgate":  btSlot = 3; break;
            case "arena":     btSlot = 4; break;
            case "chaos":     btSlot = 5; break;
            case "friend":    btSlot = 6; break;
        }

        DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        int iDate = int.Parse(dtServerTime.ToString("yyyyMMdd"));

        List<cShopTab> lstShopTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
        cShopTab cTemp = null;

        bool bDisplay = false;

        if (lstShopTab != null)
        {
            for (int i = 0; i < lstShopTab.Count; i++)
            {
                cTemp = lstShopTab[i];
                if (cTemp == null) continue;

                // Only tabs dated today count. Mission tabs from earlier days keep their values
                // but are never advanced.
                if (cTemp.iPrice == iDate)
                {
                    cEvent.cEventItem cItem = pEvent.GetEventItem(cTemp.btSlot);
                    if (cItem == null) continue;

                    if (cTemp.btSlot == btSlot)
                    {
                        // Once completions reach iMaxCount, further progress is ignored and the UI
                        // is not refreshed.
                        if(cTemp.iItemIndex < cItem.iMaxCount)
                        {
                            cTemp.iItemCount += iCount;

                            if(cTemp.iItemCount >= cItem.iItemCount)
                            {
                                ++cTemp.iItemIndex;
                                if(cTemp.iItemIndex < cItem.iMaxCount)
                                {
                                    // Leftover progress is re-applied through a recursive call,
                                    // which re-reads the event and date. For example, with a
                                    // requirement of 3, progress 2 and iCount 5: the total 7
                                    // completes one, carries 4; that completes another, carries 1;
                                    // the final call stores 1 and refreshes the UI.
                                    int iResult = cTemp.iItemCount - cItem.iItemCount;
                                    cTemp.iItemCount = 0;

                                    if (iResult > 0)
                                    {
                                        // The caller returns right after the recursive call, so
                                        // only the deepest call decides whether the dice UI is
                                        // redrawn.
                                        SetDiceEventResult(strType, iResult);
                                        return;
                                    }
                                }
                                else cTemp.iItemCount = cItem.iItemCount;
                            }

                            // Reached when the requirement was not met or the last completion was
                            // just reached. In the last case iItemCount is pinned to the
                            // requirement.
                            bDisplay = true;
                        }
                    }
                }
            }
        }

        // The cast assumes the eventDice child is a CChildEventDiceUI.
        if(bDisplay)
        {
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

            CChildUI pChildUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventDice);
            if (pChildUI != null) ((CChildEventDiceUI)pChildUI).ResetDisplay();
        }
    }

    /// <summary>
    /// Maps the server hour to an accident tab key: 10–12 gives 10, 13–15 gives 11, 16–18 gives 12,
    /// and 19–22 gives 13. It creates the list and its first tab when missing and caches that first
    /// tab. For example, 14:30 selects key 11.
    /// </summary>
    public cShopTab GetAccidentEvent(DateTime dtServerDate)
    {
        if (dtServerDate.Hour >= 10 && dtServerDate.Hour < 13)
        {
            if (pShopSaveInfo.dicShopTab.ContainsKey(10) == false)
                pShopSaveInfo.dicShopTab.Add(10, new List<cShopTab>());

            if (pShopSaveInfo.dicShopTab[10].Count == 0)
                pShopSaveInfo.dicShopTab[10].Add(new cShopTab(10));

            m_pAccidentShopTab = pShopSaveInfo.dicShopTab[10][0];
        }
        else if (dtServerDate.Hour >= 13 && dtServerDate.Hour < 16)
        {
            if (pShopSaveInfo.dicShopTab.ContainsKey(11) == false)
                pShopSaveInfo.dicShopTab.Add(11, new List<cShopTab>());

            if (pShopSaveInfo.dicShopTab[11].Count == 0)
                pShopSaveInfo.dicShopTab[11].Add(new cShopTab(11));

            m_pAccidentShopTab = pShopSaveInfo.dicShopTab[11][0];
        }
        else if (dtServerDate.Hour >= 16 && dtServerDate.Hour < 19)
        {
            if (pShopSaveInfo.dicShopTab.ContainsKey(12) == false)
                pShopSaveInfo.dicShopTab.Add(12, new List<cShopTab>());

            if (pShopSaveInfo.dicShopTab[12].Count == 0)
                pShopSaveInfo.dicShopTab[12].Add(new cShopTab(12));

            m_pAccidentShopTab = pShopSaveInfo.dicShopTab[12][0];
        }
        else if (dtServerDate.Hour >= 19 && dtServerDate.Hour < 23)
        {
            if (pShopSaveInfo.dicShopTab.ContainsKey(13) == false)
                pShopSaveInfo.dicShopTab.Add(13, new List<cShopTab>());

            if (pShopSaveInfo.dicShopTab[13].Count == 0)
                pShopSaveInfo.dicShopTab[13].Add(new cShopTab(13));

            m_pAccidentShopTab = pShopSaveInfo.dicShopTab[13][0];
        }
        // From 23:00 to 09:59 no branch runs, so the tab cached by an earlier call is returned. It
        // is null if none was ever set.
        return m_pAccidentShopTab;
    }

    /// <summary>
    /// Returns the tab cached by the last in-window GetAccidentEvent call without checking the
    /// time.
    /// </summary>
    public cShopTab GetCurrentAccidentEvent()
    {
        return m_pAccidentShopTab;
    }

    /// <summary>
    /// Linear membership test on the purchased index list. Duplicates in the list do not change the
    /// result.
    /// </summary>
    public bool CheckBuyItem(int iIndex)
    {
        for (int i = 0; i < lstBuyItem.Count; i++)
        {
            if (lstBuyItem[i] == iIndex) return true;
        }

        return false;
    }

    /// <summary>
    /// Sums levels of all non-null characters. The result is 0 for an empty list.
    /// </summary>
    public int GetTotalLevel()
    {
        int iValue = 0;

        CCharacter cChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            cChar = lstCharacter[i];
            if (cChar == null) continue;

            iValue += cChar.iLevel;
        }

        return iValue;
    }

    /// <summary>
    /// The result is 0 when there are no characters or every level is 0 or below.
    /// </summary>
    public int GetHighLevel()
    {
        int iValue = 0;

        CCharacter cChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            cChar = lstCharacter[i];
            if (cChar == null) continue;

            if (iValue < cChar.iLevel) iValue = cChar.iLevel;
        }

        return iValue;
    }

    /// <summary>
    /// Returns the character index of the first character with the highest positive level. Because
    /// the comparison is strict, ties keep the earlier character, and 0 is returned if no level
    /// exceeds 0.
    /// </summary>
    public int GetHighLevelCharacter()
    {
        int iIndex = 0, iCompare = 0;

        CCharacter cChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            cChar = lstCharacter[i];
            if (cChar == null) continue;

            if (iCompare < cChar.iLevel)
            {
                iCompare = cChar.iLevel;
                iIndex = cChar.iCharacterIndex;
            }
        }

        return iIndex;
    }

    /// <summary>
    /// Same selection as GetHighLevelCharacter but by biCalcPower. The first character with the
    /// largest positive power wins, and 0 is returned if none is above 0.
    /// </summary>
    public int GetHighPowerCharacter()
    {
        int iIndex = 0;
        BigInteger biCompare = (BigInteger)0;

        CCharacter cChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            cChar = lstCharacter[i];
            if (cChar == null) continue;

            if (biCompare < cChar.biCalcPower)
            {
                biCompare = cChar.biCalcPower;
                iIndex = cChar.iCharacterIndex;
            }
        }

        return iIndex;
    }

    /// <summary>
    /// Advances iCoreIndexKey until it finds an index that the item control maps to no item type
    /// (e_Type.max) and that the user does not hold. The counter is always incremented at least
    /// once and never goes back, so returned indexes keep growing.
    /// </summary>
    public int CreateCoreIndex()
    {
        bool bLoop = true;

        while (bLoop)
        {
            ++iCoreIndexKey;

            CItemControl pControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            if (pControl.GetItemType(iCoreIndexKey) == CItem.e_Type.max && GetItem(iCoreIndexKey) == null)
                bLoop = false;
        }

        return iCoreIndexKey;
    }
    #region 우편함
    /// <summary>
    /// Marks every mail past its end date as checked and removes mail more than 86400 seconds (one
    /// day) past it. It then returns the live m_lstMail itself, not a copy.
    /// </summary>
    public List<stMailInfo> GetMailList()
    {
        DateTime dtDBServerTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        for (int i = 0; i < m_lstMail.Count; i++)
        {
            bool bRemove = false;

            // bServerTime2 selects which clock the mail's end date is compared against:
            // GetServerTime2 or GetRealServerTime.
            if (m_lstMail[i].bServerTime2)
            {
                TimeSpan cSpan = dtServerTime - m_lstMail[i].dtEndDate;
                if(cSpan.TotalSeconds > 0)
                {
                    m_lstMail[i].bCheck = true;

                    if (cSpan.TotalSeconds > 86400)
                        bRemove = true;
                }
            }
            else
            {
                TimeSpan cSpan = dtDBServerTime - m_lstMail[i].dtEndDate;
                if (cSpan.TotalSeconds > 0)
                {
                    m_lstMail[i].bCheck = true;

                    if (cSpan.TotalSeconds > 86400)
                        bRemove = true;
                }
            }

            // Stepping i back after RemoveAt makes the next iteration look at the element that
            // shifted into this position.
            if (bRemove)
            {
                m_lstMail.RemoveAt(i);
                --i;
            }
        }

        return m_lstMail;
    }
    
    /// <summary>
    /// Assigns the next local running index before storing. Unlike SendMail, this does no duplicate
    /// check.
    /// </summary>
    public void AddMail(stMailInfo sMail)
    {
        sMail.iIndex = ++m_iMailIndex;
        m_lstMail.Add(sMail);
    }

    /// <summary>
    /// Returns true when no stored mail has this date key and date type, meaning the key is still
    /// free. It returns false as soon as one match exists.
    /// </summary>
    public bool CheckMailSameDate(int iDateKey, byte btDateType = 0)
    {
        for (int i = 0; i < m_lstMail.Count; i++)
        {
            if(m_lstMail[i].iDateKey == iDateKey && m_lstMail[i].btDateType == btDateType)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Builds and stores a mail unless it duplicates an existing one. It returns false without
    /// adding anything on a duplicate.
    /// </summary>
    public bool SendMail(long lMailSeq, string strTitle, int iItemIndex, BigInteger iItemCount, DateTime dtEndDate, int iCodeMessage = 0, byte btItemType = 0, bool bServerTime2 = false, int iDateKey = 0, byte btDateType = 0)
    {
        // The sequence check only applies to positive sequences, so any number of mails with
        // sequence 0 can coexist.
        if(lMailSeq > 0)
        {
            for (int i = 0; i < m_lstMail.Count; i++)
            {
                if(m_lstMail[i].lMailSeq == lMailSeq)
                {
                    return false;
                }
            }
        }

        // Mails keyed by date are deduplicated on the pair of date key and date type, the same
        // test CheckMailSameDate uses.
        if (iDateKey > 0)
        {
            for (int i = 0; i < m_lstMail.Count; i++)
            {
                if (m_lstMail[i].iDateKey == iDateKey && m_lstMail[i].btDateType == btDateType)
                {
                    return false;
                }
            }
        }

        stMailInfo sMail = new stMailInfo();

        sMail.iIndex = ++m_iMailIndex;
        sMail.lMailSeq = lMailSeq;
        sMail.strTitle = strTitle;
        sMail.iTitle = iCodeMessage;
        sMail.dtEndDate = dtEndDate;
        sMail.iItemIndex = iItemIndex;
        sMail.iItemCount = iItemCount;
        sMail.btItemType = btItemType;
        sMail.bCheck = false;
        sMail.bReceive = false;
        sMail.bServerTime2 = bServerTime2;
        sMail.iDateKey = iDateKey;
        sMail.btDateType = btDateType;

        //울트라팩, 휴면 지원 보상 시간 10일 증가
        if (sMail.iItemIndex == 410001 || sMail.iItemIndex == 440002 || sMail.iItemIndex == 440003)
        {
            // The end date is pushed back only while the ultra pack boost time is above 0 when the
            // mail is created.
            if (GetBoostTime(stLiveItem.e_LiveType.ultra_pack) > 0)
            {
                sMail.dtEndDate = sMail.dtEndDate.AddDays(10);
            }
        }

        m_lstMail.Add(sMail);

        return true;
    }

    /// <summary>
    /// Shared result buffer: every GetMail call clears and refills it, so a list returned earlier
    /// changes on the next call.
    /// </summary>
    List<stMailInfo> m_lstMailTemp = new List<stMailInfo>();
    /// <summary>
    /// With bRestCount, only unreceived mail whose end date is still in the future is returned.
    /// Without it, received mail whose receive date is under a day (86400 seconds) old on the
    /// ServerTime2 clock is also included.
    /// </summary>
    public List<stMailInfo> GetMail(bool bRestCount = false)
    {
        m_lstMailTemp.Clear();

        DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        DateTime dtServerTime2 = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        for (int i = 0; i < m_lstMail.Count; i++)
        {
            int iCompare = 0;

            if (m_lstMail[i].bServerTime2)
                iCompare = DateTime.Compare(m_lstMail[i].dtEndDate, dtServerTime2);
            else
                iCompare = DateTime.Compare(m_lstMail[i].dtEndDate, dtServerTime);

            // A DateTime.Compare result above 0 means the end date is later than the chosen
            // current time, so the mail has not expired.
            if (bRestCount)
            {
                if (m_lstMail[i].bReceive == false && iCompare > 0)
                    m_lstMailTemp.Add(m_lstMail[i]);
            }
            else
            {
                TimeSpan cSpan = dtServerTime2 - m_lstMail[i].dtReceiveDate;
                if (
                    (m_lstMail[i].bReceive == false && iCompare > 0) ||
                    (m_lstMail[i].bReceive == true && cSpan.TotalSeconds < 86400)
                    )
                    m_lstMailTemp.Add(m_lstMail[i]);
            }
        }

        return m_lstMailTemp;
    }

    /// <summary>
    /// True if any mail is both unreceived and unchecked. Expired mail that GetMailList has flagged
    /// as checked no longer counts.
    /// </summary>
    public bool CheckNewMail()
    {
        bool bValue = false;

        for (int i = 0; i < m_lstMail.Count; i++)
        {
            if (m_lstMail[i].bReceive == false && m_lstMail[i].bCheck == false)
            {
                bValue = true;
                break;
            }
        }

        return bValue;
    }

    #endregion

    /// <summary>
    /// Same rule as GetHighPowerCharacter, but null entries are not skipped.
    /// </summary>
    public int GetTopPowerCharacter()
    {
        BigInteger biValue = (BigInteger)0;
        int iCharacterIndex = 0;

        for (int i = 0; i < lstCharacter.Count; i++)
        {
            if (biValue < lstCharacter[i].biCalcPower)
            {
                biValue = lstCharacter[i].biCalcPower;
                iCharacterIndex = lstCharacter[i].iCharacterIndex;
            }
        }
        return iCharacterIndex;
    }

    /// <summary>
    /// Decides whether an emblem's condition is now met. An emblem already held, meaning its item
    /// count is above 0, always returns false, so each emblem can be granted only once.
    /// </summary>
    public bool CheckEmblem(cEmblem pEmblem)
    {
        int iCount = GetItemCount(pEmblem.iIndex);
        //1회성이기때문에 업적 획득 완료
        if (iCount > 0) return false;

        switch(pEmblem.eType)
        {
            case cEmblem.e_Type.stage:
                if (pEmblem.lCount <= iTotalMaxStage) return true;
                break;

            case cEmblem.e_Type.dungeon_grade:
                // The map control is looked up under the CI_START_INIT id and cast to CMapControl.
                CMapControl pControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
                List<stMapInfo> lstMapInfo = pControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.dungeon, stMapInfo.e_Type.day_of_week);

                // Starting at true means that if no day-of-week dungeon map has the required
                // difficulty, the condition counts as met.
                bool bCheck = true;

                for (int i = 0; i < lstMapInfo.Count; i++)
                {
                    stMapInfo map = lstMapInfo[i];

                    if ((int)map.eDifficult == pEmblem.lCount)
                    {
                        bCheck = pControl.CheckStageClear(map.iIndex);
                        if (!bCheck) break;
                    }
                        
                }
                // This returns directly, so unlike the other cases it can return false from inside
                // the switch.
                return bCheck;

            case cEmblem.e_Type._return:
                if (pEmblem.lCount <= iReturnCount) return true;
                break;

            case cEmblem.e_Type.tears:
                // BigInteger.ToInt64 throws if the total no longer fits in a long.
                if (pEmblem.lCount <= BigInteger.ToInt64(biTotalReturn)) return true;
                break;

            case cEmblem.e_Type.character:
                bool bCharacterCheck = CheckGradeCount((byte)pEmblem.lCount, pEmblem.iSubCount);

                if (bCharacterCheck)
                    return true;

                break;

            case cEmblem.e_Type.mastery:
                bool bMasteryCheck = CheckMasteryCount((byte)pEmblem.lCount, pEmblem.iSubCount);

                if (bMasteryCheck)
                    return true;

                break;

            case cEmblem.e_Type.day:
                // dPlayTime is cast to long before the multiply, which drops fractional seconds.
                // It is then scaled by 10,000,000 because TimeSpan ticks are 100 ns. For example,
                // 172800 seconds gives exactly 2 days.
                long lPlayTime = (long)CSingleton<CGlobalUI>.Instance.dPlayTime * 10000000;
                TimeSpan cTimeSpan = new TimeSpan(lPlayTime);
                if (cTimeSpan.TotalDays >= pEmblem.lCount) return true;
                break;

            case cEmblem.e_Type.relric:
                // Relic progress is the summed stack count of all relic items, not the number of
                // distinct relics.
                List<CItem> lstItem = GetItemList(CItem.e_Type.relic);
                int iRelric = 0;
                for (int i = 0; i < lstItem.Count; i++)
                {
                    CItem cItem = lstItem[i];

                    if (cItem == null) continue;

                    iRelric += cItem.iItemCount;
                }

                if (iRelric >= pEmblem.lCount) return true;
                break;

        }

        return false;
    }

    #region 구매 완료 정보 리스트
    /// <summary>
    /// Item indexes already bought. CheckBuyItem reads this list.
    /// </summary>
    System.Collections.Generic.List<int> m_lstBuyItem = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.List<int> lstBuyItem
    {
        get { return m_lstBuyItem; }
        set { m_lstBuyItem = value; }
    }
    #endregion

    #region 이벤트 리스트
    System.Collections.Generic.List<stLoginEvent> m_lstLoginEvent = new System.Collections.Generic.List<stLoginEvent>();
    public System.Collections.Generic.List<stLoginEvent> lstLoginEvent
    {
        get { return m_lstLoginEvent; }
        set { m_lstLoginEvent = value; }
    }

    System.Collections.Generic.List<stEventEntry> m_lstEventEntry = new System.Collections.Generic.List<stEventEntry>();
    public System.Collections.Generic.List<stEventEntry> lstEventEntry
    {
        get { return m_lstEventEntry; }
        set { m_lstEventEntry = value; }
    }

    System.Collections.Generic.Dictionary<int, stEventReward> m_dicEventReward = new System.Collections.Generic.Dictionary<int, stEventReward>();
    public System.Collections.Generic.Dictionary<int, stEventReward> dicEventReward
    {
        get { return m_dicEventReward; }
        set { m_dicEventReward = value; }
    }

    System.Collections.Generic.List<stEventInfo> m_lstEventInfo = new System.Collections.Generic.List<stEventInfo>();
    public System.Collections.Generic.List<stEventInfo> lstEventInfo
    {
        get { return m_lstEventInfo; }
        set { m_lstEventInfo = value; }
    }

    System.Collections.Generic.List<stDailyReward> m_lstDailyReward = new System.Collections.Generic.List<stDailyReward>();
    public System.Collections.Generic.List<stDailyReward> lstDailyReward
    {
        get { return m_lstDailyReward; }
        set { m_lstDailyReward = value; }
    }
    #endregion

    #region 라이브 아이템 리스트
    System.Collections.Generic.List<stLiveItem> m_lstLiveItem = new System.Collections.Generic.List<stLiveItem>();
    public System.Collections.Generic.List<stLiveItem> lstLiveItem
    {
        get { return m_lstLiveItem; }
        set { m_lstLiveItem = value; }
    }
    #endregion

    #region 퀘스트 리스트
    System.Collections.Generic.Dictionary<CQuestControl.e_Action, System.Collections.Generic.Dictionary<int, stQuestProcess>> m_dicQuestComplete = new System.Collections.Generic.Dictionary<CQuestControl.e_Action, System.Collections.Generic.Dictionary<int, stQuestProcess>>();
    public System.Collections.Generic.Dictionary<CQuestControl.e_Action, System.Collections.Generic.Dictionary<int, stQuestProcess>> dicQuestComplete
    {
        get { return m_dicQuestComplete; }
        set { m_dicQuestComplete = value; }
    }

    System.Collections.Generic.Dictionary<CQuestControl.e_Action, System.Collections.Generic.Dictionary<int, stQuestProcess>> m_dicQuestProcess = new System.Collections.Generic.Dictionary<CQuestControl.e_Action, System.Collections.Generic.Dictionary<int, stQuestProcess>>();
    public System.Collections.Generic.Dictionary<CQuestControl.e_Action, System.Collections.Generic.Dictionary<int, stQuestProcess>> dicQuestProcess
    {
        get { return m_dicQuestProcess; }
        set { m_dicQuestProcess = value; }
    }

    /// <summary>
    /// Saved copy of quest progress. SetBackUpQuestProcess refills it in place.
    /// </summary>
    System.Collections.Generic.List<stQuestProcess> m_lstBackUpQuestProcess = new System.Collections.Generic.List<stQuestProcess>();
    public System.Collections.Generic.List<stQuestProcess> lstBackUpQuestProcess
    {
        get { return m_lstBackUpQuestProcess; }
        set { m_lstBackUpQuestProcess = value; }
    }

    /// <summary>
    /// Clears and refills the existing list instead of assigning a new one, so references taken
    /// earlier through lstBackUpQuestProcess see the new contents.
    /// </summary>
    public void SetBackUpQuestProcess(List<stQuestProcess> lstGetBackUpQuestProcess)
    {
        m_lstBackUpQuestProcess.Clear();
        m_lstBackUpQuestProcess.AddRange(lstGetBackUpQuestProcess);
    }

    #endregion

    #region 친구 리스트

    /// <summary>
    /// Friends and recommended users are kept in separate lists, each searched linearly by
    /// lUserSeq.
    /// </summary>
    System.Collections.Generic.List<cFriend> m_lstFriend = new System.Collections.Generic.List<cFriend>();
    System.Collections.Generic.List<cFriend> m_lstRecommend = new System.Collections.Generic.List<cFriend>();
    
    /// <summary>
    /// True if a connected friend shown in the arena view has unread chat, or if any entry is of
    /// type response. The loop stops at the first entry that meets either condition.
    /// </summary>
    public bool CheckFriendNewMark()
    {
        for (int i = 0; i < m_lstFriend.Count; i++)
        {
            if (m_lstFriend[i].eType == cFriend.e_Type.friend && m_lstFriend[i].bConnectFlag == true
                && m_lstFriend[i].eShow == cFriend.e_Show.arena && m_lstFriend[i].iNewChat > 0)
            {
                return true;
            }
            else if (m_lstFriend[i].eType == cFriend.e_Type.response)
                return true;
        }

        return false;
    }

    public int GetFriendTypeCount(cFriend.e_Type eType)
    {
        int iValue = 0;

        for (int i = 0; i < m_lstFriend.Count; i++)
        {
            if (m_lstFriend[i].eType == eType)
                ++iValue;
        }

        return iValue;
    }

    /// <summary>
    /// Returns the most recently appended friend, which is the last one added by AddFriend, or null
    /// when the list is empty.
    /// </summary>
    public cFriend GetLastFriend()
    {
        if (m_lstFriend.Count > 0) return m_lstFriend[m_lstFriend.Count - 1];
        else return null;
    }

    /// <summary>
    /// By default any existing entry with the same lUserSeq is removed first, so the new object
    /// replaces it at the end of the list.
    /// </summary>
    public void AddFriend(cFriend pFriend, bool bCheckRemove = true)
    {
        if (bCheckRemove) RemoveFriend(pFriend.lUserSeq);

        m_lstFriend.Add(pFriend);
    }
    
    /// <summary>
    /// A user sequence of 0 is treated as no user and returns null without searching.
    /// </summary>
    public cFriend GetFriend(long lUserSeq)
    {
        if (lUserSeq == 0) return null;

        for (int i = 0; i < m_lstFriend.Count; i++)
        {
            if (m_lstFriend[i].lUserSeq == lUserSeq) return m_lstFriend[i];
        }

        return null;
    }

    /// <summary>
    /// Only the first matching entry is removed. Its bConnectFlag is cleared first, so code still
    /// holding that object sees it as disconnected.
    /// </summary>
    public void RemoveFriend(long lUserSeq)
    {
        for (int i = 0; i < m_lstFriend.Count; i++)
        {
            if (m_lstFriend[i].lUserSeq == lUserSeq)
            {
                m_lstFriend[i].bConnectFlag = false;

                m_lstFriend.RemoveAt(i);
                break;
            }
        }
    }

    public void ClearFriend()
    {
        m_lstFriend.Clear();
    }

    /// <summary>
    /// Same replace-then-append rule as AddFriend, applied to the recommendation list.
    /// </summary>
    public void AddRecommend(cFriend pFriend, bool bCheckRemove = true)
    {
        if (bCheckRemove) RemoveRecommend(pFriend.lUserSeq);

        m_lstRecommend.Add(pFriend);
    }

    /// <summary>
    /// Unlike GetFriend, there is no guard for sequence 0.
    /// </summary>
    public cFriend GetRecommend(long lUserSeq)
    {
        for (int i = 0; i < m_lstRecommend.Count; i++)
        {
            if (m_lstRecommend[i].lUserSeq == lUserSeq) return m_lstRecommend[i];
        }

        return null;
    }

    public void RemoveRecommend(long lUserSeq)
    {
        for (int i = 0; i < m_lstRecommend.Count; i++)
        {
            if (m_lstRecommend[i].lUserSeq == lUserSeq)
            {
                m_lstRecommend[i].bConnectFlag = false;

                m_lstRecommend.RemoveAt(i);
                break;
            }
        }
    }

    public void ClearRecommend()
    {
        m_lstRecommend.Clear();
    }

    public System.Collections.Generic.List<cFriend> lstFriend
    {
        get { return m_lstFriend; }
        set { m_lstFriend = value; }
    }

    public System.Collections.Generic.List<cFriend> lstRecommend
    {
        get { return m_lstRecommend; }
        set { m_lstRecommend = value; }
    }
    #endregion

    #region 친구 소환수 사용 로그
    /// <summary>
    /// Maps a friend's user sequence to the time their summon was last used, stored as a
    /// yyyyMMddHHmmss long.
    /// </summary>
    System.Collections.Generic.Dictionary<long, long> m_dicFriendSummonUse = new System.Collections.Generic.Dictionary<long, long>();
    public System.Collections.Generic.Dictionary<long, long> dicFriendSummonUse
    {
        get { return m_dicFriendSummonUse; }
        set { m_dicFriendSummonUse = value; }
    }
    System.Collections.Generic.Dictionary<long, cPVPChar> m_dicFriendSummonInfo = new System.Collections.Generic.Dictionary<long, cPVPChar>();
    public System.Collections.Generic.Dictionary<long, cPVPChar> dicFriendSummonInfo
    {
        get { return m_dicFriendSummonInfo; }
        set { m_dicFriendSummonInfo = value; }
    }

    /// <summary>
    /// Stores the current ServerTime2 as a yyyyMMddHHmmss number, overwriting any earlier use by
    /// the same friend.
    /// </summary>
    public void SetFriendSummonUse(long lUserSeq)
    {
        DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        long lCompare = long.Parse(dtServerTime.ToString("yyyyMMddHHmmss"));

        if (m_dicFriendSummonUse.ContainsKey(lUserSeq))
        {
            m_dicFriendSummonUse[lUserSeq] = lCompare;
        }
        else m_dicFriendSummonUse.Add(lUserSeq, lCompare);
    }

    /// <summary>
    /// Returns 1 if the friend's stored summon time falls on the same calendar day as dtServerTime,
    /// otherwise 0. It returns 0 when no use was ever recorded.
    /// </summary>
    public long GetFriendSummonUse(long lUserSeq, System.DateTime dtServerTime)
    {
        if (m_dicFriendSummonUse.ContainsKey(lUserSeq))
        {
            System.DateTime dtSummon = dtServerTime;
            try
            {
                // If the stored number does not parse, dtSummon keeps dtServerTime, so the result
                // is 1.
                dtSummon = System.DateTime.ParseExact(m_dicFriendSummonUse[lUserSeq].ToString(), "yyyyMMddHHmmss", null);
            }
            catch { }

            if (dtSummon.Year != dtServerTime.Year || dtSummon.Month != dtServerTime.Month || dtSummon.Day != dtServerTime.Day)
            {
                return 0;
            }

            return 1;
        }

        return 0;
    }
    /// <summary>
    /// Gives each summon a rank equal to how many other summons have a smaller attack+defence+max
    /// HP total. The weakest gets 0 and equal totals share a rank. The comparison is quadratic in
    /// the number of summons.
    /// </summary>
    public void SortCalcPowerFriendSummon()
    {
        foreach (long iKey in m_dicFriendSummonInfo.Keys)
        {
            byte iSort = 0;

            foreach (long iKey2 in m_dicFriendSummonInfo.Keys)
            {
                if (m_dicFriendSummonInfo[iKey2].biAttack + m_dicFriendSummonInfo[iKey2].biDefence + m_dicFriendSummonInfo[iKey2].biMaxHP <
                    m_dicFriendSummonInfo[iKey].biAttack + m_dicFriendSummonInfo[iKey].biDefence + m_dicFriendSummonInfo[iKey].biMaxHP)
                {
                    iSort++;
                }
            }
            // The rank is stored in a byte, so counts beyond 255 would wrap.
            m_dicFriendSummonInfo[iKey].btSortCalcPower = iSort;
        }
    }

    public cPVPChar GetFriendSummonInfo(long lUserSeq)
    {
        if (m_dicFriendSummonInfo.ContainsKey(lUserSeq))
        {
            return m_dicFriendSummonInfo[lUserSeq];
        }

        return null;
    }
    #endregion

    #region 훈련소
    System.Collections.Generic.List<cTrainingHunter> m_lstTrainingHunter = new System.Collections.Generic.List<cTrainingHunter>();
    public System.Collections.Generic.List<cTrainingHunter> lstTrainingHunter
    {
        get { return m_lstTrainingHunter; }
        set { m_lstTrainingHunter = value; }
    }

    /// <summary>
    /// Returns the first hunter in the given slot, or null if none.
    /// </summary>
    public cTrainingHunter GetTrainingHunterSlot(int iSlot)
    {
        for (int i = 0; i < m_lstTrainingHunter.Count; i++)
        {
            if (m_lstTrainingHunter[i].iSlot == iSlot) return m_lstTrainingHunter[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first hunter training the given character, or null if none.
    /// </summary>
    public cTrainingHunter GetTrainingHunterCharacter(int iCharacterIndex)
    {
        for (int i = 0; i < m_lstTrainingHunter.Count; i++)
        {
            if (m_lstTrainingHunter[i].iCharacterIndex == iCharacterIndex) return m_lstTrainingHunter[i];
        }

        return null;
    }

    public void ClearTrainingHunter()
    {
        m_lstTrainingHunter.Clear();
    }

    public void AddTrainingHunter(cTrainingHunter pTrainingHunter)
    {
        m_lstTrainingHunter.Add(pTrainingHunter);
    }

    /// <summary>
    /// Removes only the first hunter found in the slot.
    /// </summary>
    public void RemoveTrainingHunterSlot(int iSlot)
    {
        for (int i = 0; i < m_lstTrainingHunter.Count; i++)
        {
            if (m_lstTrainingHunter[i].iSlot == iSlot)
            {
                m_lstTrainingHunter.RemoveAt(i);
                break;
            }
        }
    }

    System.Collections.Generic.List<cTrainingItem> m_lstTrainingItem = new System.Collections.Generic.List<cTrainingItem>();
    public System.Collections.Generic.List<cTrainingItem> lstTrainingItem
    {
        get { return m_lstTrainingItem; }
        set { m_lstTrainingItem = value; }
    }

    public void ClearTrainingItem()
    {
        m_lstTrainingItem.Clear();
    }

    public cTrainingItem GetTrainingItem(int iItemIndex)
    {
        for (int i = 0; i < m_lstTrainingItem.Count; i++)
        {
            if (m_lstTrainingItem[i].iItemIndex == iItemIndex) return m_lstTrainingItem[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first matching entry's count, or 0 when the item is absent.
    /// </summary>
    public BigInteger GetTrainingItemCount(int iItemIndex)
    {
        for (int i = 0; i < m_lstTrainingItem.Count; i++)
        {
            if (m_lstTrainingItem[i].iItemIndex == iItemIndex) return m_lstTrainingItem[i].biItemCount;
        }

        return (BigInteger)0;
    }

    /// <summary>
    /// Removes every entry with this item index. Stepping i back keeps shifted elements from being
    /// skipped.
    /// </summary>
    public void RemoveTrainingItem(int iItemIndex)
    {
        for (int i = 0; i < m_lstTrainingItem.Count; i++)
        {
            if (m_lstTrainingItem[i].iItemIndex == iItemIndex)
            {
                m_lstTrainingItem.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// Merges into the first entry with the same index through AddItemCount, or appends a new entry
    /// when there is none. This keeps one entry per index when only this method adds to the list.
    /// </summary>
    public void AddTrainingItem(int iItemIndex, BigInteger biItemCount)
    {
        bool bCheck = false;

        for (int i = 0; i < m_lstTrainingItem.Count; i++)
        {
            if (m_lstTrainingItem[i].iItemIndex == iItemIndex)
            {
                m_lstTrainingItem[i].AddItemCount(biItemCount);
                bCheck = true;
                break;
            }
        }

        if (!bCheck)
        {
            cTrainingItem pItem = new cTrainingItem();
            pItem.iItemIndex = iItemIndex;
            pItem.SetItemCount(biItemCount);

            m_lstTrainingItem.Add(pItem);
        }
    }

    #endregion

    #region 펫
    System.Collections.Generic.List<int> m_lstUseGoldPet = new System.Collections.Generic.List<int>();

    private CUnit m_Pet = null;
    public CUnit UserPet
    {
        get { return m_Pet; }
        set { m_Pet = value; }
    }
    #endregion
    #region 마고 지존 기록

    System.Collections.Generic.List<cMagoResetRecord> m_lstMagoResetRecord = new System.Collections.Generic.List<cMagoResetRecord>();
    /// <summary>
    /// Trims the oldest record only when more than 10 are held before adding, so the list settles
    /// at 11 entries.
    /// </summary>
    public void AddMagoResetRecord(cMagoResetRecord pMagoResetRecord)
    {
        if (m_lstMagoResetRecord.Count > 10)
            m_lstMagoResetRecord.RemoveAt(0);

        m_lstMagoResetRecord.Add(pMagoResetRecord);
    }

    public System.Collections.Generic.List<cMagoResetRecord> lstMagoResetRecord
    {
        get { return m_lstMagoResetRecord; }
        set { m_lstMagoResetRecord = value; }
    }
    #endregion

    #region 길드 정보 추가
    cGuild m_pGuild = null;
    public cGuild pGuild
    {
        get { return m_pGuild; }
        set { m_pGuild = value; }
    }

    List<cGuild> m_lstGuildRecommend = new List<cGuild>();
    public List<cGuild> lstGuildRecommend
    {
        get { return m_lstGuildRecommend; }
        set { m_lstGuildRecommend = value; }
    }

    /// <summary>
    /// Same replace-then-append rule as friends, keyed by lGuildSeq.
    /// </summary>
    public void AddGuildRecommend(cGuild pGuild, bool bCheckRemove = true)
    {
        if (bCheckRemove) RemoveGuildRecommend(pGuild.lGuildSeq);

        m_lstGuildRecommend.Add(pGuild);
    }

    public cGuild GetGuildRecommend(long lGuildSeq)
    {
        for (int i = 0; i < m_lstGuildRecommend.Count; i++)
        {
            if (m_lstGuildRecommend[i].lGuildSeq == lGuildSeq) return m_lstGuildRecommend[i];
        }

        return null;
    }

    /// <summary>
    /// Removes only the first guild with this sequence.
    /// </summary>
    public void RemoveGuildRecommend(long lGuildSeq)
    {
        for (int i = 0; i < m_lstGuildRecommend.Count; i++)
        {
            if (m_lstGuildRecommend[i].lGuildSeq == lGuildSeq)
            {
                m_lstGuildRecommend.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Removes every recommendation of the given type and leaves other types in place. Stepping i
    /// back keeps shifted elements from being skipped.
    /// </summary>
    public void ClearGuildRecommend(cGuild.e_RecommendType eRecommendType)
    {
        for (int i = 0; i < m_lstGuildRecommend.Count; i++)
        {
            if (m_lstGuildRecommend[i].eRecommendType == eRecommendType)
            {
                m_lstGuildRecommend.RemoveAt(i);
                --i;
            }
        }
    }
    #endregion
}
