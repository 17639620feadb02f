/*
 * Queues short on-screen system messages by display category, drives them each frame, and counts
 * down to a scheduled server check or version event. Add builds a CSystemMessage stamped with the
 * running index, the owning UI and the current unscaled time, then files it in its category's
 * group. Update walks categories 0 to 8 and lets InitMessage show, advance and finally destroy
 * each entry. SetServerCheckTime arms the countdown, which Update turns into periodic reminder
 * messages through Add and, at zero, into a popup with the game paused. While either Clear method
 * runs, bBreak is raised, which makes Update return early.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CSystemMessageControl : CControl
{
    /// <summary>
    /// Copied into each new message, then incremented after every Add call that gets past the login
    /// check, even when a duplicate is not queued.
    /// </summary>
    public int iIndex;

    /// <summary>
    /// Set only while a Clear method runs; when true, Update does nothing.
    /// </summary>
    bool bBreak;

    bool m_bServerCheckTime = false;
    /// <summary>
    /// Target moment of the countdown: the check time passed to SetServerCheckTime plus its extra
    /// seconds.
    /// </summary>
    System.DateTime m_dtServerCheckTime = new DateTime();

    /// <summary>
    /// Unscaled time of the last countdown reminder; starting at float.MinValue lets the first
    /// eligible reminder pass every throttle test.
    /// </summary>
    float m_fServerCheckMessageTime = float.MinValue;

    /// <summary>
    /// Compared with E_SERVERCHECK_STATE: kScratFileCheck suppresses the countdown, kServerCheck
    /// selects the server-check texts, and any other value selects the alternative texts and the
    /// version popup.
    /// </summary>
    byte m_btServerCheckState = 0;

    string m_strNoticeMessage = string.Empty;

	/// <summary>
	/// One group per category, created on the first Add for that category.
	/// </summary>
	Dictionary<E_SYS_MESSAGE, stSystemMessageGroup> m_dicSystemMessage = new Dictionary<E_SYS_MESSAGE, stSystemMessageGroup>();
	public CSystemMessageControl(EControlID eControlID, float fUpdateTime)
            : base(eControlID, fUpdateTime)
    {
    }
    public override void OnDestroy()
    {
    }
    public override void Init()
    {
    }

    //-----------------------------------------------------------------------------------------

    public override IEnumerator LoadFromFile()
    {
        // Loading happens once; later calls end the coroutine immediately.
        if( GetLoadFromFileComplete() == true )
            yield break;
        TryLoadFromFile();        
        LoadFromFileComplete();
    }

    //-----------------------------------------------------------------------------------------

    #region UPDATE
    public override void Update()
    {
        if(bBreak == true)
        {
            return;
        }
        
        // Only category values 0 to 8 are processed; categories never added, or with empty lists,
        // are skipped.
        for(int i=0; i<9; ++i)
        {
            if(false == m_dicSystemMessage.ContainsKey((E_SYS_MESSAGE)i))
            {
                continue;
            }
            if(m_dicSystemMessage[(E_SYS_MESSAGE)i].lstMessage.Count == 0)
            {
                continue;
            }
            InitMessage((E_SYS_MESSAGE)i);
        }

        UpdateCheckServerTime();
    }

    void UpdateCheckServerTime()
    {
        if(false == m_bServerCheckTime)
        {
            return;
        }

        if(m_btServerCheckState == (byte)E_SERVERCHECK_STATE.kScratFileCheck)
        {
            return;
        }

        // The countdown waits until the web manager reports its load complete.
        if(false == (CSingletonMono<CWebManager>.newInstance.CompleteLoad()))
        {
            return;
        }

        CLanguageControl pLC = (CLanguageControl)( CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ) );
        
        // Remaining whole seconds until the target, e.g. target 12:00:00 and now 10:00:00 gives
        // 7200.
        long lTicks = m_dtServerCheckTime.Ticks - System.DateTime.Now.Ticks;
        System.TimeSpan pTimeSpan = new System.TimeSpan(lTicks);
        int nTotalSeconds = (int)pTimeSpan.TotalSeconds;
        // Hour tier: with 7200 left, 7200 % 3600 == 0, so if an hour has passed since the last
        // reminder, "#y2" plus the localized text is posted. The modulo test only matches during
        // the single second when the count is an exact multiple.
        if(nTotalSeconds >= 3600)
        {
            if(m_fServerCheckMessageTime+(float)(3600) < Time.unscaledTime && nTotalSeconds%(3600) == 0)
            {
                m_fServerCheckMessageTime = Time.unscaledTime;

                if(m_btServerCheckState == (byte)E_SERVERCHECK_STATE.kServerCheck)
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#y"+(nTotalSeconds/3600)+pLC.GetText(10010725));
                }
                else
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#y"+(nTotalSeconds/3600)+pLC.GetText(10010721));
                }
            }
        }
        else if(nTotalSeconds >= 600)
        {
            // Between 600 and 3599 seconds, reminders fall on 10-minute marks and show minutes,
            // e.g. 1200 gives 20. The throttle here is still 3600 seconds.
            if(m_fServerCheckMessageTime+(float)(3600) < Time.unscaledTime && nTotalSeconds%(600) == 0)
            {
                m_fServerCheckMessageTime = Time.unscaledTime;
                if(m_btServerCheckState == (byte)E_SERVERCHECK_STATE.kServerCheck)
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#y"+(nTotalSeconds/60)+pLC.GetText(10010726));
                }
                else
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#y"+(nTotalSeconds/60)+pLC.GetText(10010722));
                }
            }
        }
        else if(nTotalSeconds >= 60)
        {
            // Between 60 and 599 seconds, reminders come on each whole minute, throttled to one
            // per 60 seconds.
            if(m_fServerCheckMessageTime+(float)(60) < Time.unscaledTime && nTotalSeconds%(60) == 0)
            {
                m_fServerCheckMessageTime = Time.unscaledTime;
                if(m_btServerCheckState == (byte)E_SERVERCHECK_STATE.kServerCheck)
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#y"+(nTotalSeconds/60)+pLC.GetText(10010726));
                }
                else
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#y"+(nTotalSeconds/60)+pLC.GetText(10010722));
                }
            }
        }
        else if(nTotalSeconds >= 10)
        {
            // Between 10 and 59 seconds, reminders come every 10 seconds and show the raw seconds.
            if(m_fServerCheckMessageTime+(float)(10) < Time.unscaledTime && nTotalSeconds%(10) == 0)
            {
                m_fServerCheckMessageTime = Time.unscaledTime;
                if(m_btServerCheckState == (byte)E_SERVERCHECK_STATE.kServerCheck)
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#m"+(nTotalSeconds)+pLC.GetText(10010727));
                }
                else
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#m"+(nTotalSeconds)+ pLC.GetText(10010723));
                }
            }
        }
        else if(nTotalSeconds >= 1)
        {
            // In the last ten seconds there is no modulo test, so a reminder is posted at most
            // once per unscaled second.
            if(m_fServerCheckMessageTime+(float)(1) < Time.unscaledTime)
            {
                m_fServerCheckMessageTime = Time.unscaledTime;
                if(m_btServerCheckState == (byte)E_SERVERCHECK_STATE.kServerCheck)
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#r"+(nTotalSeconds)+pLC.GetText(10010727));
                }
                else
                {
                    Add(E_SYS_MESSAGE.dropitem, 5f, "#r"+(nTotalSeconds)+pLC.GetText(10010723));
                }
            }
        }
        else
        {
            
            // At or past the target, kServerCheck shows the stored notice in an OK popup tied to
            // "ApplicationQuit"; any other state shows the version agreement popup. Either way,
            // timeScale is set to zero, freezing scaled time.
            if(m_btServerCheckState == (byte)E_SERVERCHECK_STATE.kServerCheck)
            {
                // 서버점검메세지
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(m_strNoticeMessage, null, "ApplicationQuit", pUI);   
            }
            else
            {
                pUI.PopupVersionAgreementOK();
                
            }

            Time.timeScale = 0.0f;
            
        }
    }

    #endregion

	public void Add(E_SYS_MESSAGE eType, float fDisplayTime, string strMessage, float fDelay  = 0.0f)
	{
        // Once LoginManager reports m_bCloudLoadOK, every new message is dropped.
        if(CSingletonMono<LoginManager>.newInstance.m_bCloudLoadOK == true)
        {
            return;
        }
        CSystemMessage pMessage = new CSystemMessage();
        pMessage.strMessage = strMessage;
        pMessage.fDisplayTime = fDisplayTime;
        pMessage.eSysMessage = eType;
        pMessage.iIndex = iIndex;
        pMessage.pUI = pUI;
        // InitMessage shows the message only after fInitTime plus fDelay has passed.
        pMessage.fInitTime = Time.unscaledTime;
        pMessage.fDelay = fDelay;

        // The group is a struct, but its list is a reference, so later additions through the
        // dictionary lookup change the stored list in place.
        if(m_dicSystemMessage.ContainsKey(eType) == false)
        {        
            stSystemMessageGroup pData = new stSystemMessageGroup();
            pData.eSysType = eType;
            pData.fCoolTime = 0.0f;
            pData.lstMessage = new List<CSystemMessage>();
            pData.lstMessage.Add(pMessage);
            m_dicSystemMessage.Add(eType, pData);
        }
        else
        {
            bool bCheck = true;
            // In these five categories an identical text that is still active is not queued again.
            // If it is already shown, its fNowTime is reset to now. Every other active entry in
            // the group gets fDisplayTime 0.
            if(eType == E_SYS_MESSAGE.centerItem || 
                eType ==  E_SYS_MESSAGE.centerItem_top || 
                eType ==  E_SYS_MESSAGE.centerItem_bottom ||
                eType ==  E_SYS_MESSAGE.topright || 
                eType ==  E_SYS_MESSAGE.topleft )
            {
                for(int i=0; i<m_dicSystemMessage[eType].lstMessage.Count; ++i)
                {
                    // 메시지가 중복일 경우에는 중복 쌓기 말고 연출 연장을 시키기.
                    if(m_dicSystemMessage[eType].lstMessage[i].strMessage == strMessage)
                    {
                        if(false == m_dicSystemMessage[eType].lstMessage[i].bRemoved)
                        {
                            bCheck = false;
                            if(m_dicSystemMessage[eType].lstMessage[i].fNowTime != 0.0f)
                            {
                                m_dicSystemMessage[eType].lstMessage[i].fNowTime = Time.unscaledTime;
                            }
                        }
                    }
                    else
                    {
                        if(false == m_dicSystemMessage[eType].lstMessage[i].bRemoved)
                        {
                            m_dicSystemMessage[eType].lstMessage[i].fDisplayTime = 0.0f;
                        }
                    }
                }
            }
            // Any other category, or an unmatched text in these five, is appended.
            if(bCheck)
            {
                m_dicSystemMessage[eType].lstMessage.Add(pMessage);                
            }
        }
        ++iIndex;
    }

    public void Clear(E_SYS_MESSAGE eType)
    {
        // Only the list is emptied; the group entry stays in the dictionary.
        bBreak = true;
        if(m_dicSystemMessage.ContainsKey(eType) == true)
        {
            m_dicSystemMessage[eType].lstMessage.Clear();
        }
        bBreak = false;
    }

    public void Clear()
    {
        bBreak = true;
        // Only list contents change, not the dictionary, so enumerating its keys is unaffected.
        foreach(E_SYS_MESSAGE eType in m_dicSystemMessage.Keys)
        {
            if(m_dicSystemMessage.ContainsKey(eType) == true)
            {
                m_dicSystemMessage[eType].lstMessage.Clear();
            }
        }
        bBreak = false;
    }

    /// <summary>
    /// Walks one group in insertion order, handling removal, first display and per-frame update for
    /// each entry.
    /// </summary>
    void InitMessage(E_SYS_MESSAGE eSysMessage)
    {
        for(int i=0; i< m_dicSystemMessage[eSysMessage].lstMessage.Count; ++i)
        {
            if(m_dicSystemMessage[eSysMessage].lstMessage[i].bRemoved == true)
            {
                // Removed entries linger one second after fRemoveTime before being destroyed. Then
                // --i keeps the loop on the element that slid into this slot.
                if(Time.unscaledTime - m_dicSystemMessage[eSysMessage].lstMessage[i].fRemoveTime > 1)
                {
                    m_dicSystemMessage[eSysMessage].lstMessage[i].OnDestroy();
                    m_dicSystemMessage[eSysMessage].lstMessage.RemoveAt(i);
                    --i;
                    continue;
                }
            }

                    
            // Entries still in their delay are left untouched. fNowTime 0 marks an entry that has
            // not been shown yet, so every earlier entry is shifted with UpMessage before the new
            // one is displayed.
            if(m_dicSystemMessage[eSysMessage].lstMessage[i].fInitTime + m_dicSystemMessage[eSysMessage].lstMessage[i].fDelay <= Time.unscaledTime)
            {
                if(m_dicSystemMessage[eSysMessage].lstMessage[i].fNowTime == 0.0f)
                {//처음 나왔을때.
                    for(int j=0; j<i; ++j)
                    {
                        m_dicSystemMessage[eSysMessage].lstMessage[j].UpMessage();
                    }
                    m_dicSystemMessage[eSysMessage].lstMessage[i].DisplayMessage();
                }
                m_dicSystemMessage[eSysMessage].lstMessage[i].Update();
            }

        }
    }

    /// <summary>
    /// bValue arms or disarms the countdown. The target is dtCheckTime plus dSecond, e.g. 11:50:00
    /// plus 600 gives 12:00:00. btState picks the message set.
    /// </summary>
    public void SetServerCheckTime(bool bValue, System.DateTime dtCheckTime, double dSecond, string message, byte btState)
    {
        m_bServerCheckTime = bValue;
        m_dtServerCheckTime = dtCheckTime;
        m_strNoticeMessage = message;
        m_dtServerCheckTime =  m_dtServerCheckTime.AddSeconds(dSecond);
        m_btServerCheckState = btState;
    }

    /// <summary>
    /// Fills "[value]" in text 30100025 with the localized name for iCodeName, then posts it to
    /// dropitem for 5 seconds.
    /// </summary>
    public void BuffTimeEndMessage(int iCodeName)
    {
        string strMessage = string.Empty;
        CLanguageControl pLC = (CLanguageControl)( CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ) );
        strMessage = pLC.GetText(30100025).Replace("[value]", pLC.GetText(iCodeName));

        Add(E_SYS_MESSAGE.dropitem, 5f, strMessage);
    }

    /// <summary>
    /// Same as BuffTimeEndMessage but with text 30100040.
    /// </summary>
    public void BuffCountEndMessage(int iCodeName)
    {
        string strMessage = string.Empty;
        CLanguageControl pLC = (CLanguageControl)( CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ) );
        strMessage = pLC.GetText(30100040).Replace("[value]", pLC.GetText(iCodeName));

        Add(E_SYS_MESSAGE.dropitem, 5f, strMessage);
    }

    /// <summary>
    /// Fills "[value1]" with the localized name and "[value2]" with the count, e.g. 3, in text
    /// 30100039.
    /// </summary>
    public void BuffCountDownMessage(int iCodeName, long lCount)
    {
        string strMessage = string.Empty;
        CLanguageControl pLC = (CLanguageControl)( CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ) );
        strMessage = pLC.GetText(30100039).Replace("[value1]", pLC.GetText(iCodeName)).Replace("[value2]", lCount.ToString());

        Add(E_SYS_MESSAGE.dropitem, 5f, strMessage);
    }
    /////////////////////////////////////////////////////////////////
    // inner class
    /////////////////////////////////////////////////////////////////
    
    public struct stSystemMessageGroup
    {
        public E_SYS_MESSAGE eSysType;
        public float fCoolTime;
        /// <summary>
        /// Ordered oldest first, which InitMessage relies on to shift earlier entries.
        /// </summary>
        public List<CSystemMessage> lstMessage;
    }
}
