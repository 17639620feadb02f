/*
 * Sends HTTP requests to game and time servers and keeps the client clock in step with them, then
 * uses that clock to run the periodic, day-change and hourly bookkeeping of the saved user state.
 * Send is the request path for every call in this class: it hands a decompressed body or a DATE
 * header to a callback, and passes each detected failure to FailProcess. FailProcess uses the
 * process number to choose whether to drop the request, resend it or show a retry popup, and
 * counts attempts in m_dicRetryCount. Two time sources feed the clock: TIME_URL1 through
 * ResponseTimeServer, and the TIME_URL11..13 chain through ResponseTimeServer2. Each is stored as
 * a server DateTime plus the Time.unscaledTime at which it arrived, so the Get*Time methods can
 * extrapolate from it. Once ResponseTimeServer2 has set bReadyServerTime, Update calls
 * RefreshResetDayTime every second and re-queries both time sources every 60 seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ionic.Zlib;
using System.Xml.Linq;

public class CWebManager : MonoBehaviour
{
    /// <summary>
    /// Returns whatever CSingletonMono&lt;CWebManager&gt;.newInstance yields; Update and
    /// ResetServerTime also reach this object through that same singleton accessor when they start
    /// time requests.
    /// </summary>
    public static CWebManager newInstance { get { return CSingletonMono<CWebManager>.newInstance; } }

    /// <summary>
    /// Snapshot of one request's arguments, attached to the error popup so that EH_btn_SendFail can
    /// replay exactly the same call after the user presses the button.
    /// </summary>
    class cSendFailInfo
    {
        public string url;
        public byte[] data;
        public Action<string> callback;
        public bool bDecode;
        public int iProcessNum;

        /// <summary>
        /// Copies the body into a new array of its own (Array.Resize on a null field allocates one
        /// of the given length), so later changes to the caller's buffer do not alter the retried
        /// request. A null body stays null, and Send passes it on unchanged.
        /// </summary>
        public cSendFailInfo(string _url, byte[] _data, Action<string> _callback, bool _bDecode, int _iProcessNum)
        {
            url = _url;
            if (_data != null)
            {
                Array.Resize(ref data, _data.Length);
                Buffer.BlockCopy(_data, 0, data, 0, _data.Length);
            }
            callback = _callback;
            bDecode = _bDecode;
            iProcessNum = _iProcessNum;
        }
    }

    /// <summary>
    /// Local DateTime.Now taken when a source-2 request starts; ResponseTimeServer2 adds the time
    /// elapsed since then to the parsed header value.
    /// </summary>
    DateTime m_dtBefore;
    /// <summary>
    /// Time parsed from the TIME_URL1 body, without any shift; base of GetRealServerTime and one
    /// end of the drift measurement.
    /// </summary>
    DateTime dtRealServerTime;
    /// <summary>
    /// Previous dtRealServerTime, kept so ResponseTimeServer can measure how much server time
    /// passed between two responses.
    /// </summary>
    DateTime m_dtPrevRealServerTime;
    /// <summary>
    /// TIME_URL1 time shifted forward four hours; base of GetServerTime.
    /// </summary>
    DateTime dtServerTime;
    /// <summary>
    /// Set once the offset between the two time sources has been measured; ResetServerTime clears
    /// it so that the offset is measured again.
    /// </summary>
    bool m_bCalcDiffTime;
    /// <summary>
    /// dtServerTime minus dtServerTime2 at the first TIME_URL1 response after source 2 became
    /// ready. Later TIME_URL1 responses derive dtServerTime2 from dtServerTime using this fixed
    /// offset.
    /// </summary>
    TimeSpan m_tsDiffTime;
    /// <summary>
    /// Time.unscaledTime at which dtServerTime and dtRealServerTime were set; shared by
    /// GetServerTime and GetRealServerTime.
    /// </summary>
    float fClientTime;
    /// <summary>
    /// TIME_URL1 time shifted forward one hour; base of GetRealTime, which drives life
    /// regeneration.
    /// </summary>
    DateTime dtRealTime;
    /// <summary>
    /// Time.unscaledTime of the same TIME_URL1 response, used by GetRealTime and by the drift
    /// check.
    /// </summary>
    float fRealTime;
    /// <summary>
    /// Previous fRealTime, paired with m_dtPrevRealServerTime for the drift check.
    /// </summary>
    float m_fPrevRealTime;
    /// <summary>
    /// When set, both time callbacks return at once without touching any clock state.
    /// </summary>
    bool m_bAddServerTime2;
    /// <summary>
    /// Server time from source 2, or dtServerTime minus m_tsDiffTime once the offset is known; base
    /// of GetServerTime2, the clock used for day, hour and weekday decisions.
    /// </summary>
    DateTime dtServerTime2;
    /// <summary>
    /// Time.unscaledTime at which dtServerTime2 was last set.
    /// </summary>
    float fClientTime2;
    public bool bServerNoticeReady;
    /// <summary>
    /// Set by ResponseTimeServer2 and cleared by ResetServerTime. It gates the per-second refresh
    /// in Update, the offset and drift work in ResponseTimeServer, and the result of CompleteLoad.
    /// </summary>
    bool bReadyServerTime;


    /// <summary>
    /// Failure count per process number. FailProcess increments it, Send zeroes it after delivering
    /// a body, and some branches of FailProcess zero it.
    /// </summary>
    Dictionary<int, int> m_dicRetryCount = new Dictionary<int, int>();

    /// <summary>
    /// Keeps the object alive across scene loads and seeds the headers every request carries.
    /// Asking for gzip matches Send, which always runs the body through
    /// GZipStream.UncompressBuffer.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this);
        m_dicHeader.Add("Accept", "application/json;q=0.9;*/*;q=0.8;");
        m_dicHeader.Add("Accept-Encoding", "gzip");//압축
        m_dicHeader.Add("Accept-Charset", "utf-8");
        m_dicHeader.Add("Connection", "Keep-Alive");
    }

    

    /// <summary>
    /// Next Time.unscaledTime at which Update runs RefreshResetDayTime.
    /// </summary>
    float m_fUpdateTime;
    /// <summary>
    /// The raw field holds the count plus CDefine.ANTI_CHEAT_I. The property adds and removes that
    /// offset, so read and write the count through iSendReportCount rather than the field.
    /// </summary>
    int m_iSendReportCount = (int)CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// Number of consecutive TIME_URL1 responses whose drift was at least 6 seconds;
    /// ResponseTimeServer sends a report when it reaches 10 and then zeroes it.
    /// </summary>
    public int iSendReportCount
    {
        get { return m_iSendReportCount - (int)CDefine.ANTI_CHEAT_I; }
        set 
        {
            m_iSendReportCount = (int)CDefine.ANTI_CHEAT_I + value;
        }
    }
    /// <summary>
    /// Same offset storage as m_iSendReportCount, for the second counter.
    /// </summary>
    int m_iSendReportCount2 = (int)CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// Number of consecutive responses whose drift was at least 60 seconds; also reported and
    /// zeroed when it reaches 10.
    /// </summary>
    public int iSendReportCount2
    {
        get { return m_iSendReportCount2 - (int)CDefine.ANTI_CHEAT_I; }
        set
        {
            m_iSendReportCount2 = (int)CDefine.ANTI_CHEAT_I + value;
        }
    }
    /// <summary>
    /// Headers sent with every WWW request; filled in Awake and changed through SetHeader.
    /// </summary>
    Dictionary<string, string> m_dicHeader = new Dictionary<string, string>();
    /// <summary>
    /// Period, in seconds, of the RefreshResetDayTime tick in Update.
    /// </summary>
    float m_fDelayTime = 1.0f;

    /// <summary>
    /// Next resync time. Starting at 60 means the first periodic resync comes once 60 seconds of
    /// unscaled time have passed since startup.
    /// </summary>
    float m_fReTimeUpdateTime = 60f;
    float m_fReTimeDelayTime = 60f;

    public void SetHeader(string column, string value)
    {
        if (m_dicHeader.ContainsKey(column))
        {
            m_dicHeader[column] = value;
        }
        else
            m_dicHeader.Add(column, value);
    }

    /// <summary>
    /// Uses Time.unscaledTime, so changing Time.timeScale does not slow either timer. The refresh
    /// tick waits for bReadyServerTime because RefreshResetDayTime reads GetServerTime2, which has
    /// no base until source 2 has answered.
    /// </summary>
    void Update()
    {
        if (m_fUpdateTime < Time.unscaledTime)
        {
            m_fUpdateTime = Time.unscaledTime + m_fDelayTime;
            if (bReadyServerTime)
                RefreshResetDayTime();
        }
        if (m_fReTimeUpdateTime < Time.unscaledTime)
        {//경과시간이 60초이상이면 갱신
            m_fReTimeUpdateTime = Time.unscaledTime + m_fReTimeDelayTime;
            // Both resyncs use process numbers (60000 and 560000) that FailProcess drops silently
            // on failure, so a failed periodic resync shows no popup and is simply tried again a
            // minute later.
            CSingletonMono<CWebManager>.newInstance.ReTimeServer();
            CSingletonMono<CWebManager>.newInstance.ReTimeServer2();
        }
    }

    /// <summary>
    /// Click handler of the retry popup built at the end of FailProcess. It reads the cSendFailInfo
    /// stored under the clicked button's GameObject name, closes the popup and replays the request
    /// with no delay. A failed replay goes through FailProcess again with the same process number,
    /// so its failure count keeps growing.
    /// </summary>
    void EH_btn_SendFail(object data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        // Returns without doing anything when no data is attached to the clicked button under its
        // name and the OnClick trigger.
        if (pLangControl.pUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        cSendFailInfo info = pLangControl.pUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) as cSendFailInfo;
        if (info == null)
        {
            return;
        }
        // Closes the error popup by its instance name before the request is resent.
        pLangControl.pUI.RemovePopupUI("popup_set_ok_error(Clone)" + 99995555);

        if (info == null) { return;}

        // The replay keeps the original callback and bDecode, so a successful retry is handled
        // exactly like a first-time success.
        StartCoroutine(Send(info.url, info.data, info.callback, info.bDecode, info.iProcessNum, 0.0f));
    }

    /// <summary>
    /// Handles a failed request, identified by iProcessNum. After waiting fDelay it either resends
    /// silently, rotates the time URL, gives up silently, or shows an error popup. Process 50000 is
    /// resent at once without being counted. Every other failure first increments
    /// m_dicRetryCount[iProcessNum], which only a delivered body in Send or the reset branches here
    /// set back to zero.
    /// </summary>
    IEnumerator FailProcess(float fDelay, string url, byte[] data, Action<string> callback, bool bDecode = false, int iProcessNum = 0)
    {
        yield return new WaitForSeconds(fDelay);
        // 50000 is the initial TIME_URL1 sync from TimeServer; it is resent with the same
        // arguments on every failure and never counted.
        if (iProcessNum == 50000)
        {
            //다시 보내야함
            StartCoroutine(Send(url, data, callback, bDecode, iProcessNum));
            yield break;
        }

        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

        // Error text followed by the process number in brackets on a new line; both popup variants
        // below show it.
        string strError = pLangControl.pUI.SbString(pLangControl.GetText(10006028), "\n[", iProcessNum, "]"); ;

        if(!m_dicRetryCount.ContainsKey(iProcessNum))
        {
            m_dicRetryCount.Add(iProcessNum, 0);
        }
        m_dicRetryCount[iProcessNum]++;

        //시간동기화 서버는 최대 3번만 시도
        if (iProcessNum == 550000 && m_dicRetryCount[iProcessNum] < 3)
        {
            // Process 550000 walks the source-2 URLs: TIME_URL11 goes to TIME_URL12, TIME_URL12
            // goes to TIME_URL13, and anything else, including TIME_URL13, goes back to
            // TIME_URL11. Trace: failures one and two (count 1 and 2) resend to the next URL; the
            // third raises the count to 3, which zeroes it and falls through to the popup branch
            // below.
            string strUrl = CDefine.TIME_URL11;

            if (url == CDefine.TIME_URL11)
                strUrl = CDefine.TIME_URL12;
            else if (url == CDefine.TIME_URL12)
            {
                strUrl = CDefine.TIME_URL13;
            }

            // The resend keeps 550000 so its next failure returns here, and keeps
            // ResponseTimeServer2 as the callback. m_dtBefore is not reset, so the elapsed time
            // added later covers every attempt since TimeServer2.
            StartCoroutine(Send(strUrl, null, ResponseTimeServer2, false, 550000));
            yield break;
        }
        else if (iProcessNum == 550000)
            m_dicRetryCount[iProcessNum] = 0;


        // Failures of the process numbers listed here are dropped with no popup and no resend, and
        // their counter is zeroed. The list includes 60000 and 560000, which the periodic resyncs
        // in Update use.
        if (iProcessNum == 31001 ||
            iProcessNum == 30000 ||
            iProcessNum == 30001 ||
            iProcessNum == 30004 ||
            iProcessNum == 30009 ||
            iProcessNum == 60000 ||
            iProcessNum == 560000 ||
            iProcessNum == 110000 ||
            iProcessNum == 110001 ||
            iProcessNum == 330001 ||
            iProcessNum == 330002 ||
            iProcessNum == 10604 ||
            iProcessNum == 12000 ||
            iProcessNum == 90006 ||
            iProcessNum == 90007 ||
            iProcessNum == 10601 ||
            iProcessNum == 10602 ||
            iProcessNum == 10603 ||
            iProcessNum == 10604 ||
            iProcessNum == 10605 ||
            iProcessNum == 23400 ||
            iProcessNum == 23401 ||
            iProcessNum == 90008 ||
            iProcessNum == 32001 ||
            iProcessNum == 31812 ||
            iProcessNum == 21801 ||
            iProcessNum == 31801 ||
            iProcessNum == 80006 ||
            iProcessNum == 81004 ||
            iProcessNum == 800101 ||
            iProcessNum == 318121 ||
            iProcessNum == 35001 ||
            iProcessNum == 35005)
        {
            m_dicRetryCount[iProcessNum] = 0;
            yield break;
        }
        else if (iProcessNum == 30015 ||
            iProcessNum == 21900)
        {
            // Resent with no extra delay each time they fail, beyond the wait FailProcess itself
            // already took.
            StartCoroutine(Send(url, data, callback, bDecode, iProcessNum, 0));
            if (m_dicRetryCount[iProcessNum] > 10)
            {
                yield break;
            }
        }
        else if (iProcessNum == 30003 ||
                    iProcessNum == 32005 ||
                    iProcessNum == 30002 ||
                    iProcessNum == 21800)
        {
            // Resent with a 10 second delay passed to Send, on top of the delay FailProcess itself
            // already waited.
            StartCoroutine(Send(url, data, callback, bDecode, iProcessNum, 10));
            if (m_dicRetryCount[iProcessNum] > 5)
            {
                yield break;
            }
        }
        else if (iProcessNum == 32000 ||
                    iProcessNum == 30005 ||
                    iProcessNum == 30006 ||
                    iProcessNum == 30007 ||
                    iProcessNum == 30008)
        {
            // Resent at once; this branch has no count check.
            StartCoroutine(Send(url, data, callback, bDecode, iProcessNum, 0));
        }
        else
        {
            // Default handling: for all other process numbers an error popup with a retry button
            // is shown. The exception is the four numbers below, which lose the retry option from
            // the third failure on.
            if (m_dicRetryCount[iProcessNum] > 2)
            {
                // From the third failure on, these four process numbers close the empty popup and
                // show an error popup whose button only calls RemovePopupUI, so the user cannot
                // retry from it.
                if (iProcessNum == 23700 || iProcessNum == 21901 || iProcessNum == 35006 || iProcessNum == 35007)
                {
                    pLangControl.pUI.EH_btn_popup_empty();
                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkError(strError, null, "RemovePopupUI",pLangControl.pUI, pLangControl.pUI);
                    yield break;
                }
            }

            // Retry popup: the cSendFailInfo is attached as button data and EH_btn_SendFail on
            // this object is the click handler, so the request is replayed only when the user
            // presses the button.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkError(strError, new cSendFailInfo(url, data, callback, bDecode, iProcessNum), "EH_btn_SendFail", pLangControl.pUI, this);
        }
    }



    /// <summary>
    /// Coroutine that performs one request after fDelay seconds and routes the outcome. Network
    /// down, a WWW error or a PDO-ERRORCODE other than "00000" go to FailProcess. A PDO-DATAROWS of
    /// "0" or an empty body ends quietly without calling callback. Otherwise callback gets either
    /// the DATE header (time processes) or the decompressed body. It runs on the main thread as a
    /// Unity coroutine, so callbacks may touch UI directly.
    /// </summary>
    public IEnumerator Send(string url, byte[] data, Action<string> callback, bool bDecode = false, int iProcessNum = 0, float fDelay = 0.0f)
    {
        yield return new WaitForSeconds(fDelay);
        // Checked before any connection is opened. With no network, FailProcess runs with no wait,
        // unlike the 2 seconds used after a failed transfer.
        if (!AndroidManager.Instance.requestDirectCheckNetworkState())
        {
            StartCoroutine(FailProcess(0.0f, url, data, callback, bDecode, iProcessNum));
            yield break;
        }
        
        // A null data, as the time requests pass, makes Unity's WWW issue a GET; a body makes it a
        // POST carrying m_dicHeader.
        using (WWW www = new WWW(url, data, m_dicHeader))
        {
            // Polled once per frame until the transfer ends.
            while (!www.isDone)
            {
                yield return null;
            }
            if (!string.IsNullOrEmpty(www.error))
            {//접속 실패
                StartCoroutine(FailProcess(2.0f, url, data, callback, bDecode, iProcessNum));
                yield break;
            }
            if (www.responseHeaders.ContainsKey("PDO-ERRORCODE"))
            {
                // A server error code other than "00000" goes to failure handling after the same
                // 2 second wait as a transport error, so it is counted like any other failure.
                if (www.responseHeaders["PDO-ERRORCODE"] != "00000")
                {
                    StartCoroutine(FailProcess(2.0f, url, data, callback, bDecode, iProcessNum));
                    yield break;
                }
            }
            // A PDO-DATAROWS of "0" means callback is never called for this request, and the
            // failure counter is left as it was.
            if (www.responseHeaders.ContainsKey("PDO-DATAROWS"))
            {
                if (www.responseHeaders["PDO-DATAROWS"] == "0")
                {
                    yield break;
                }
            }
            // Empty bodies end the same way: no callback, and the failure counter is not touched.
            if (www == null || www.bytes == null || www.bytes.Length == 0)
            {
                yield break;
            }
            // Source-2 time requests (550000 and 560000) use the DATE response header instead of
            // the body. When the header is present, callback gets its raw text and the method
            // returns before the counter reset at the end.
            if (iProcessNum == 550000 || iProcessNum == 560000)
            {
                if (www.responseHeaders.ContainsKey("DATE") && callback != null)
                {
                    callback(www.responseHeaders["DATE"]);
                    yield break;
                }
            }

            // Every remaining body is treated as gzip data, matching the Accept-Encoding header
            // set in Awake. It is first decoded as ASCII and, when bDecode is set, decoded again
            // as UTF-8, so non-ASCII text comes through intact only with bDecode.
            byte[] decompressed = GZipStream.UncompressBuffer(www.bytes);
            string response = Encoding.ASCII.GetString(decompressed);
            if (bDecode)
            {
                response = Encoding.UTF8.GetString(decompressed);
            }

            // The callback runs before the counter reset, so an exception thrown inside it ends
            // the coroutine and leaves m_dicRetryCount unchanged.
            if (callback != null)
                callback(response);

            ////성공했으니 retry
            if(!m_dicRetryCount.ContainsKey(iProcessNum))
            {
                // A delivered body zeroes this process's failure count, so its next failure starts
                // again from the first FailProcess branch.
                m_dicRetryCount.Add(iProcessNum, 0);
            }
            m_dicRetryCount[iProcessNum] = 0;
        }
    }

    #region 시간 동기화
    public void TimeServer()
    {
        // Starts the TIME_URL1 request under 50000, which FailProcess resends without counting and
        // without a popup, so this initial sync keeps retrying until it succeeds.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServer, false, 50000, 0));
    }

    public void ReTimeServer()
    {
        // Periodic TIME_URL1 resync started from Update; process 60000 is in FailProcess's
        // silent-drop list.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServer, false, 60000, 0));
    }

    /// <summary>
    /// Shows an empty popup, resyncs TIME_URL1 and continues in ResponseTimeServerForCloud, which
    /// closes the popup and resumes the cloud flow. The other ReTimeServerFor* methods follow the
    /// same pattern with their own process numbers in the 70000 range. None of those numbers is in
    /// FailProcess's silent or resend lists, so their failures show the retry popup.
    /// </summary>
    public void ReTimeServerForCloud()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForCloud, false, 70000, 0));
    }

    public void ReTimeServerForOffLine()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        // Same pattern; the callback resumes offline processing in CGamePlayUI.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForOffLine, false, 70001, 0));
    }

    public void ReTimeServerForReserveReturn()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        // Same pattern; the callback completes a reserved return using CGlobalUI.b2xReturn.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForReserveReturn, false, 70007, 0));
    }

    public void ReTimeServerForReturn()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        // Same pattern; the callback completes a return using the mode chosen in the open return
        // screen.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForReturn, false, 70002, 0));
    }

    public void ReTimeServerForArena()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        // Same pattern; the callback continues into the arena from the open pvp-ready screen.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForArena, false, 70003, 0));
    }

    public void ReTimeServerForDungeon()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        // Same pattern; the callback continues into the dungeon from the open dungeon-detail
        // screen.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForDungeon, false, 70004, 0));
    }

    public void ReTimeServerForChaos()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        // Same pattern; the callback continues into the chaos match screen.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForChaos, false, 70005, 0));
    }

    public void ReTimeServerForGuildWar()
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        // Same pattern; the callback continues into the guild-war ready screen.
        StartCoroutine(Send(CDefine.TIME_URL1, null, ResponseTimeServerForGuildWar, false, 70006, 0));
    }

    public void TimeServer2()
    {
        // Records the local start time, then requests TIME_URL11 under 550000. ResponseTimeServer2
        // adds the elapsed time to the header value, and on failure FailProcess rotates through
        // TIME_URL12 and TIME_URL13.
        m_dtBefore = DateTime.Now;
        StartCoroutine(Send(CDefine.TIME_URL11, null, ResponseTimeServer2, false, 550000, 0));
    }

    public void ReTimeServer2()
    {
        // Periodic source-2 resync started from Update. It asks TIME_URL13 directly under 560000,
        // which FailProcess drops silently instead of rotating URLs.
        m_dtBefore = DateTime.Now;
        StartCoroutine(Send(CDefine.TIME_URL13, null, ResponseTimeServer2, false, 560000, 0));
    }

    /// <summary>
    /// Parses the TIME_URL1 body with DateTime.Parse under the current culture and stamps it with
    /// Time.unscaledTime. The unshifted value feeds GetRealServerTime, the value plus 1 hour feeds
    /// GetRealTime, and the value plus 4 hours feeds GetServerTime. Once source 2 is ready, it also
    /// pins dtServerTime2 to this response, runs RefreshResetDayTime, and compares the client time
    /// and server time elapsed since the previous response to count drift reports.
    /// </summary>
    void ResponseTimeServer(string data)
    {
        if (m_bAddServerTime2)
            return;

        if (bReadyServerTime)
        {
            // Keeps the previous response before it is overwritten; before source 2 is ready these
            // values are not updated.
            m_dtPrevRealServerTime = dtRealServerTime;
            m_fPrevRealTime = fRealTime;
        }

        dtServerTime = DateTime.Parse(data);
        dtRealServerTime = dtServerTime;
        dtRealTime = dtServerTime.AddHours(1.0f);

        dtServerTime = dtServerTime.AddHours(4.0f);
        fClientTime = Time.unscaledTime;

        fRealTime = Time.unscaledTime;

        if(bReadyServerTime)
        {
            if(!m_bCalcDiffTime)
            {
                // First response after source 2 became ready: measure how far the shifted
                // TIME_URL1 clock is from source 2, and keep that offset until ResetServerTime
                // clears m_bCalcDiffTime.
                m_bCalcDiffTime = true;

                m_tsDiffTime = dtServerTime - dtServerTime2;
            }
            // From then on dtServerTime2 follows TIME_URL1 minus the stored offset, so each
            // minute's resync moves both clocks together. Example: an offset of 30 s and a
            // dtServerTime of 12:00:30 give a dtServerTime2 of 12:00:00. A later
            // ResponseTimeServer2 overwrites it again, so the last of the two responses to arrive
            // decides the value.
            dtServerTime2 = dtServerTime.AddSeconds(-m_tsDiffTime.TotalSeconds);
            fClientTime2 = Time.unscaledTime;

            RefreshResetDayTime();

            // Drift in whole seconds is the client seconds elapsed minus the server seconds
            // elapsed between two responses, truncated toward zero. Example: the server advanced
            // 60 s while Time.unscaledTime advanced 67.4 s, so floattime2 is 7.4 and inttime is 7,
            // which counts as a report below. A client that ran slower gives a negative value and
            // resets both counters.
            TimeSpan timefirst = dtRealServerTime - m_dtPrevRealServerTime;

            float floattime = fRealTime - m_fPrevRealTime;

            float floattime2 = floattime - (float)timefirst.TotalSeconds;

            int inttime = (int)floattime2;

            // Six seconds or more sends report 101 and extends the streak; anything less ends the
            // streak.
            if(inttime >= 6)
            {
                CSingletonMono<StageRankManager>.newInstance.SendSetReport(101, inttime.ToString());
                ++iSendReportCount;
            }
            else
            {
                iSendReportCount = 0;
            }

            // Ten such responses in a row send one 102 report and start a new streak. With resyncs
            // every 60 seconds, that is about ten minutes of repeated drift.
            if (iSendReportCount >= 10)
            {
                CSingletonMono<StageRankManager>.newInstance.SendSetReport(102, inttime.ToString());
                iSendReportCount = 0;
            }

            // Sixty seconds or more is tracked separately: report 103 on each such response and
            // 104 after ten in a row. A drift of 60 also counts toward the 6-second streak above.
            if (inttime >= 60)
            {
                CSingletonMono<StageRankManager>.newInstance.SendSetReport(103, inttime.ToString());
                ++iSendReportCount2;
            }
            else
            {
                iSendReportCount2 = 0;
            }

            if (iSendReportCount2 >= 10)
            {
                CSingletonMono<StageRankManager>.newInstance.SendSetReport(104, inttime.ToString());
                iSendReportCount2 = 0;
            }
        }
    }

    /// <summary>
    /// Closes the empty popup opened by ReTimeServerForCloud, applies the new time, then calls
    /// LoginManager.CloudAfterProcess if a LoginManager exists, so the follow-up runs on the
    /// updated clock.
    /// </summary>
    void ResponseTimeServerForCloud(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);

        LoginManager pLoginManager = CSingletonMono<LoginManager>.Instance;
        if (pLoginManager != null)
        {
            pLoginManager.CloudAfterProcess();
        }
    }

    /// <summary>
    /// Same sequence, ending in CGamePlayUI.ProcessOffline when a CGamePlayUI exists.
    /// </summary>
    void ResponseTimeServerForOffLine(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null)
        {
            pGamePlayUI.ProcessOffline();
        }
    }

    /// <summary>
    /// Same sequence. The return mode passed on is 1 when CGlobalUI.b2xReturn is set and 0
    /// otherwise, cast to CChildReturnUI.e_return.
    /// </summary>
    void ResponseTimeServerForReserveReturn(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null)
        {
            pGamePlayUI.ResponseReserveReturn(true, (CChildReturnUI.e_return)(CSingleton<CGlobalUI>.Instance.b2xReturn ? 1 : 0));
        }
    }

    /// <summary>
    /// Same sequence, but the return mode comes from the open CChildReturnUI; nothing continues
    /// when that screen is not open.
    /// </summary>
    void ResponseTimeServerForReturn(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);
        CChildUI pUI = pLangControl.pUI.GetChildUI(CChildUI.EChildID.goReturn);

        if (pUI != null)
        {
            CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
            if(pGamePlayUI != null)
            {
                pGamePlayUI.ResponseReserveReturn(false, (pUI as CChildReturnUI).m_eReturn);
            }
        }
    }

    /// <summary>
    /// Same sequence, continuing in the open pvpReady screen, if there is one.
    /// </summary>
    void ResponseTimeServerForArena(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);
        CChildUI pUI = pLangControl.pUI.GetChildUI(CChildUI.EChildID.pvpReady);

        if (pUI != null)
        {
            (pUI as CChildPvpReadyUI).ResponseGoArena();
        }
    }

    /// <summary>
    /// Same sequence, continuing in the open dungeon-detail screen, if there is one.
    /// </summary>
    void ResponseTimeServerForDungeon(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);

        CChildUI pUI = pLangControl.pUI.GetChildUI(CChildUI.EChildID.goDungeonDetail);

        if (pUI != null)
        {
            (pUI as CChildGoDungeonDetailUI).ResponseGoDungeon();
        }
    }

    /// <summary>
    /// Same sequence, continuing in the open chaos match screen, if there is one.
    /// </summary>
    void ResponseTimeServerForChaos(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);

        CChildUI pUI = pLangControl.pUI.GetChildUI(CChildUI.EChildID.chaosmatch);

        if (pUI != null)
        {
            (pUI as CChildChaosMatchUI).ResponseGoChaos();
        }
    }

    /// <summary>
    /// Same sequence, continuing in the open guild-war ready screen, if there is one.
    /// </summary>
    void ResponseTimeServerForGuildWar(string data)
    {
        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        pLangControl.pUI.EH_btn_popup_empty();
        ResponseTimeServer(data);

        CChildUI pUI = pLangControl.pUI.GetChildUI(CChildUI.EChildID.guildWarReady);

        if (pUI != null)
        {
            (pUI as CChildGuildWarReadyUI).ResponseGoGuildWar();
        }
    }

    /// <summary>
    /// Turns the DATE header of a source-2 response into dtServerTime2, adding the local time
    /// elapsed since m_dtBefore to cover the request's travel time. It then stamps fClientTime2 and
    /// marks the clock ready, which turns on Update's per-second refresh. A header string longer
    /// than 40 characters is cut to its first half before parsing. Example: a header that parses to
    /// 12:00:00, with 0.8 s elapsed since TimeServer2, gives 12:00:00.8.
    /// </summary>
    void ResponseTimeServer2(string data)
    {
        if (m_bAddServerTime2)
            return;

        if (data.Length > 40)
        {
            data = data.Substring(0, data.Length / 2);
        }

        DateTime end = DateTime.Now;

        DateTime res = DateTime.Parse(data);
        // The added amount is the difference of two local DateTime.Now readings, so a change of
        // the device clock between them changes it too.
        res = res.AddTicks(end.Ticks - m_dtBefore.Ticks);

        dtServerTime2 = res;
        fClientTime2 = Time.unscaledTime;

        // This is the only place bReadyServerTime becomes true.
        bReadyServerTime = true;

        RefreshResetDayTime();
    }

    /// <summary>
    /// Extrapolates: base time plus the unscaled seconds since the stamp. Example: dtRealServerTime
    /// 10:00:00, stamped at unscaledTime 100 and read at 130, gives 10:00:30.
    /// </summary>
    public DateTime GetRealServerTime()
    {
        float fTemp = Time.unscaledTime - fClientTime;
        return dtRealServerTime.AddSeconds(fTemp);
    }

    /// <summary>
    /// Same extrapolation from the TIME_URL1 value shifted forward four hours. It shares
    /// fClientTime with GetRealServerTime, so the two always differ by exactly four hours.
    /// </summary>
    public DateTime GetServerTime()
    {
        float fTemp = Time.unscaledTime - fClientTime;
        return dtServerTime.AddSeconds(fTemp);
    }

    /// <summary>
    /// Uses fRealTime, which is set in the same call as fClientTime, so this stays one hour ahead
    /// of GetRealServerTime.
    /// </summary>
    public DateTime GetRealTime()
    {
        float fTemp = Time.unscaledTime - fRealTime;
        return dtRealTime.AddSeconds(fTemp);
    }

    /// <summary>
    /// Extrapolates source 2 from fClientTime2; RefreshResetDayTime uses this clock for its day,
    /// hour and weekday decisions.
    /// </summary>
    public DateTime GetServerTime2()
    {
        float fTemp = Time.unscaledTime - fClientTime2;
        return dtServerTime2.AddSeconds(fTemp);
    }

    /// <summary>
    /// Moves a time from the GetServerTime2 clock to the GetRealServerTime clock by adding their
    /// current difference. Example: with GetRealServerTime at 03:00 and GetServerTime2 at 12:00 the
    /// offset is -9 h, so 21:40:15 becomes 12:40:15, then 12:40:00 with bRemoveSecond. Removing
    /// seconds leaves any milliseconds in place.
    /// </summary>
    public DateTime ClientToServerTime(DateTime date, bool bRemoveSecond = true)
    {
        DateTime newTime = date + (GetRealServerTime() - GetServerTime2());

        if (bRemoveSecond)
        {
            newTime = newTime.AddSeconds(-newTime.Second);
        }

        return newTime;
    }
    /// <summary>
    /// Inverse of ClientToServerTime: adds GetServerTime2 minus GetRealServerTime, so a value
    /// passed through both methods returns to its input, apart from any seconds removed.
    /// </summary>
    public DateTime ServerToClientTime(DateTime date, bool bRemoveSecond = true)
    {
        DateTime newTime = date + (GetServerTime2() - GetRealServerTime());

        if (bRemoveSecond)
        {
            newTime = newTime.AddSeconds(-newTime.Second);
        }

        return newTime;
    }
    #endregion 시간 동기화


    /// <summary>
    /// True once a source-2 response has been applied; ResetServerTime sets it back to false until
    /// the next one arrives.
    /// </summary>
    public bool CompleteLoad()
    {
        return bReadyServerTime;
    }

    /// <summary>
    /// Per-second bookkeeping driven by Update and by ResponseTimeServer and ResponseTimeServer2.
    /// It returns early when there is no save data, when bFlagSelect is not set on the user, or
    /// while CGamePlayUI reports an application pause. Order: hell-gate reset, day-change resets
    /// and mails, special and day package expiry, life and match count regeneration, daily reward
    /// mails, boost windows and event shop tabs, then one save and main-UI refresh if bChange was
    /// set. Only steps that set bChange cause a save; match counts, boosts and shop-tab updates
    /// change memory without setting it.
    /// </summary>
    public void RefreshResetDayTime()
    {
        if (!CSingleton<CFileControl>.Instance.bExistSaveData)
            return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (!pUserInfo.bFlagSelect)
            return;

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null)
        {
            if(pGamePlayUI.GetOnApplicationPause())
            {
                return;
            }
        }

        bool bChange = false;
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

        bool bSendMail = false;

        // Keys use the yyyyMMddHHmmss layout read as a long. Multiplying by 0.000001 and casting
        // to long, as done below, drops the six time digits and leaves the yyyyMMdd day number, so
        // comparing those values compares calendar days.
        DateTime dt = GetServerTime2();
        long lServerKey = long.Parse(dt.ToString("yyyyMMddHHmmss"));

        // Life regeneration uses GetRealTime, not GetServerTime2.
        DateTime dtReal = GetRealTime();
        long lRealKey = long.Parse(dtReal.ToString("yyyyMMddHHmmss"));

        // Boost start and end times are expressed on the GetRealServerTime clock.
        DateTime dtReal2 = GetRealServerTime();

        stMapInfo mapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
        // Time dungeons roll over to the new day here, except while the selected map is itself a
        // time-type map.
        if (mapInfo.eType != stMapInfo.e_Type.time)
        {
            RefreshHellGateTime(lServerKey, pGamePlayUI);
        }

        bool bDateChange = false;

        // Day change on the GetServerTime2 clock: the stored key's day is earlier than today's.
        // These resets run once per new day; the full timestamp of the first tick is stored, but
        // only its day part is compared.
        if ((long)(pUserInfo.lGlobalDateKey * 0.000001) < (long)(lServerKey * 0.000001))
        {
            bDateChange = true;

            pUserInfo.lGlobalDateKey = lServerKey;

            pMapControl.ResetDayTryCount();

            pMapControl.ResetDayResetCount();

            pUserInfo.bTodayAdsGameSpeed = false;
            pUserInfo.iRelricSummonFree = 0;
            pUserInfo.dicFriendSummonUse.Clear();

            // Packages 801, 811 and 804 mail their daily items while today's key is not past the
            // expiry key stored for them.
            if (pUserInfo.dicBuyPackageDayItem.ContainsKey(801) && lServerKey <= pUserInfo.dicBuyPackageDayItem[801])
            {
                SendItemRuby30();
            }

            if (pUserInfo.dicBuyPackageDayItem.ContainsKey(811) && lServerKey <= pUserInfo.dicBuyPackageDayItem[811])
            {
                SendItemRelric30();
            }

            if (pUserInfo.dicBuyPackageDayItem.ContainsKey(804) && lServerKey <= pUserInfo.dicBuyPackageDayItem[804])
            {
                SendItemReserveReturn30();
            }

            // super_pack mails its daily items while its boost time is positive.
            if (pUserInfo.GetBoostTime(stLiveItem.e_LiveType.super_pack, false) > 0)
            {
                SendItemSuperPack();
            }

            pUserInfo.QuestProcessRegist();

            // Package 33333 lasts until the end of the week of its purchase. The stored key's day
            // at 23:59:59 is compared with dt moved back to Monday at dt's clock time, and the
            // package is removed if it ended before that point. Example: on a Wednesday at 10:00
            // the bound is Monday 10:00, so a purchase on the previous Sunday is removed and one
            // on Monday, ending Monday 23:59:59, is kept. If the key does not parse, ddt stays dt
            // and the package is kept.
            if (pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333))
            {
                long tKey = (long)(pUserInfo.dicBuyPackageOnlyOneItem[33333] * 0.000001);
                DateTime ddt = dt;
                try
                {
                    ddt = DateTime.ParseExact(((long)tKey).ToString() + "235959", "yyyyMMddHHmmss", null);
                }
                catch { }

                if(
                    (dt.DayOfWeek == DayOfWeek.Monday && ddt < dt) ||
                    (dt.DayOfWeek == DayOfWeek.Tuesday && ddt < dt.AddDays(-1.0f)) ||
                    (dt.DayOfWeek == DayOfWeek.Wednesday && ddt < dt.AddDays(-2.0f)) ||
                    (dt.DayOfWeek == DayOfWeek.Thursday && ddt < dt.AddDays(-3.0f)) ||
                    (dt.DayOfWeek == DayOfWeek.Friday && ddt < dt.AddDays(-4.0f)) ||
                    (dt.DayOfWeek == DayOfWeek.Saturday && ddt < dt.AddDays(-5.0f)) ||
                    (dt.DayOfWeek == DayOfWeek.Sunday && ddt < dt.AddDays(-6.0f))
                    )
                {
                    pUserInfo.dicBuyPackageOnlyOneItem.Remove(33333);
                }
            }

            // Alarms are rebuilt once per new day.
            RequestHotTimeAlarm();

            bChange = true;

            // Day-change UI updates: closes the sweep popup and redraws the open dungeon screens.
            CChildUI pUI = pMapControl.pUI.GetChildUI(CChildUI.EChildID.sweep);
            if (pUI != null)
            {
                pMapControl.pUI.RemovePopupUI("popup_dungeon_sweep_panel");
            }

            pUI = pMapControl.pUI.GetChildUI(CChildUI.EChildID.timeDungeon);
            if (pUI != null)
            {
                (pUI as CChildTimeDungeonUI).ResetDisplay();
            }

            pUI = pMapControl.pUI.GetChildUI(CChildUI.EChildID.challengeReady);
            if (pUI != null)
            {                
                // The challenge screen's selected map moves to the index 100 above it; when that
                // index is not a time-type map, it moves to the index 600 below the current
                // selection instead.
                int iMap = CSingleton<CGlobalUI>.Instance.iSelectMap + 100;
                stMapInfo mapInfo2 = pMapControl.GetMapInfo(iMap);
                if(mapInfo2.eType != stMapInfo.e_Type.time)
                {
                    iMap = CSingleton<CGlobalUI>.Instance.iSelectMap - 600;
                }
                CSingleton<CGlobalUI>.Instance.iSelectMap = iMap;

                (pUI as CChildChallengeReadyUI).ResetDisplay();
            }

            pUI = pMapControl.pUI.GetChildUI(CChildUI.EChildID.goDungeonDetail);
            if (pUI != null)
            {
                (pUI as CChildGoDungeonDetailUI).ResetDisplay();
            }
        }

        bool bRemoveBuff = false;
        if (pUserInfo.dicBuyPackageSpecialItem.Count > 0)
        {
            // lSpecialTempKey is this month's day number with the day part set to 00, so the three
            // keys below are days 01, 10 and 20 of the current month.
            long lSpecialTempKey = (long)((long)(lServerKey * 0.000001) / 100) * 100;
            long lSpecialKey = (long)(lSpecialTempKey + 1);
            long lSpecialKey7 = (long)(lSpecialTempKey + 10);
            long lSpecialKey30 = (long)(lSpecialTempKey + 20);

            List<int> lstBackupKey = new List<int>();

            // The loop iterates over a copy of the keys because entries are removed inside it.
            lstBackupKey.AddRange(pUserInfo.dicBuyPackageSpecialItem.Keys);

            for (int i = 0; i < lstBackupKey.Count; ++i)
            {
                int key = lstBackupKey[i];
                if (!pUserInfo.dicBuyPackageSpecialItem.ContainsKey(key))
                {
                    continue;
                }
                bool bAddDay = false;
                bool bCompleteRemove = false;

                // A stored day later than today is pulled back to today's key.
                if ((long)(pUserInfo.dicBuyPackageSpecialItem[key] * 0.000001) > (long)(lServerKey * 0.000001))
                {
                    bAddDay = true;
                }

                // An entry is removed when a boundary day of this month lies after its stored day
                // and has been reached. Example: stored day 5, today day 12: 5 < 10 <= 12, so it
                // is removed. Stored day 12, today day 15: no boundary lies between them, so it
                // stays. An entry from an earlier month passes the day-01 test on any day of this
                // month.
                if ((long)(pUserInfo.dicBuyPackageSpecialItem[key] * 0.000001) < lSpecialKey && lSpecialKey <= (long)(lServerKey * 0.000001))
                {
                    bCompleteRemove = true;
                }
                else if ((long)(pUserInfo.dicBuyPackageSpecialItem[key] * 0.000001) < lSpecialKey7 && lSpecialKey7 <= (long)(lServerKey * 0.000001))
                {
                    bCompleteRemove = true;
                }
                else if ((long)(pUserInfo.dicBuyPackageSpecialItem[key] * 0.000001) < lSpecialKey30 && lSpecialKey30 <= (long)(lServerKey * 0.000001))
                {
                    bCompleteRemove = true;
                }

                if (bAddDay)
                {
                    pUserInfo.dicBuyPackageSpecialItem[key] = lServerKey;
                }

                if (bCompleteRemove)
                {
                    pUserInfo.dicBuyPackageSpecialItem.Remove(key);
                    bRemoveBuff = true;

                    bChange = true;
                }
            }
        }

        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        CShopControl pShopControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
        // Day packages expire only while a CGamePlayUI exists and the event state is past
        // eEvnetState_Invaild.
        if(pGamePlayUI != null && CSingleton<CState>.Instance.EventState > CState.eEventState.eEvnetState_Invaild && pUserInfo.dicBuyPackageDayItem.Count > 0)
        {
            CSystemMessageControl pSystemMessageCtrl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;

            List<int> lstBackupKey = new List<int>();

            lstBackupKey.AddRange(pUserInfo.dicBuyPackageDayItem.Keys);

            int iTimer = 20;

            for (int i = 0; i < lstBackupKey.Count; ++i)
            {
                int key = lstBackupKey[i];

                if (!pUserInfo.dicBuyPackageDayItem.ContainsKey(key))
                {
                    continue;
                }
                
                // Package 807 never expires here, and packages 802 and 803 are held while the
                // ultra_pack boost is running.
                if(key == 807)
                {
                    continue;
                }

                if ((key == 802 || key == 803) && pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack, false) > 0)
                {
                    continue;
                }

                // Packages without a shop entry, without shop items or without item info are
                // skipped and keep their key.
                stShopPrice shopPrice = pShopControl.GetShopCash(key);
                if (shopPrice.iIndex == 0)
                {
                    continue;
                }

                if(shopPrice.lstItem.Count == 0)
                {
                    continue;
                }

                stEtcInfo etcInfo = pItemControl.GetEtcInfo(shopPrice.lstItem[0].iItemIndex);
                if(etcInfo.iIndex == 0)
                {
                    continue;
                }

                DateTime ddt2 = dt;
                try
                {
                    // If the stored key does not parse, ddt2 stays dt, so the remaining time is
                    // zero and the entry is left unchanged.
                    ddt2 = DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[key].ToString(), "yyyyMMddHHmmss", null);
                }
                catch { }

                TimeSpan ddt3 = ddt2 - dt;

                // Remaining whole days are capped at the item's iEtcTime plus 20. Example:
                // iEtcTime 30 with 60 days left: 60 > 50, so the expiry is reset to 50 days from
                // now.
                if ((int)ddt3.TotalDays > etcInfo.iEtcTime + iTimer)
                {
                    pUserInfo.dicBuyPackageDayItem[key] = long.Parse(dt.AddDays(etcInfo.iEtcTime + iTimer).ToString("yyyyMMddHHmmss"));
                }

                // Expired entries are removed with an end message, unless dicBuyPackageDayDate
                // holds a date not yet passed; that date is then copied back as the new expiry.
                if (ddt3.TotalSeconds < 0.0f)
                {
                    if (!pUserInfo.dicBuyPackageDayDate.ContainsKey(key) || pUserInfo.dicBuyPackageDayDate[key] < GetServerTime2())
                    {
                        pUserInfo.dicBuyPackageDayItem.Remove(key);
                        pSystemMessageCtrl.BuffTimeEndMessage(shopPrice.iCodeName);

                        bRemoveBuff = true;
                        bChange = true;

                        // Expiry of package 809 also triggers a simple tutorial step.
                        if (key == 809)
                        {
                            CTutorialControl pTutoControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL) as CTutorialControl;
                            pTutoControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_gamespeed_time);
                        }
                    }
                    else
                    {
                        pUserInfo.dicBuyPackageDayItem[key] = long.Parse(pUserInfo.dicBuyPackageDayDate[key].ToString("yyyyMMddHHmmss"));
                    }
                }
            }
        }
        // The shop package screen is redrawn once, after any package was removed in either loop.
        if (bRemoveBuff)
        {
            CChildUI pUIBuff = pShopControl.pUI.GetChildUI(CChildUI.EChildID.shopPackage);
            if (pUIBuff != null)
            {
                (pUIBuff as CChildShopPackageUI).ResetDisplay();
            }
        }

        // The life cap is 10 plus the count of item 410003. Regeneration runs only below the cap,
        // adding one point for each full 1800 seconds of GetRealTime since lLifeDateKey.
        int iLifeDefault = 10 + pUserInfo.GetItemCount(410003);
        if (pUserInfo.iLife < iLifeDefault)
        {
            // A key below this fixed threshold, including 0, restarts the timer from now.
            if (pUserInfo.lLifeDateKey < 20160415123022)
                pUserInfo.lLifeDateKey = long.Parse(dtReal.ToString("yyyyMMddHHmmss"));

            DateTime dtLife = dtReal;
            // An unparsable key restarts the timer from now; dtLife stays dtReal, so no life is
            // added on this tick.
            try
            {
                dtLife = DateTime.ParseExact(pUserInfo.lLifeDateKey.ToString(), "yyyyMMddHHmmss", null);
            }
            catch
            {
                pUserInfo.lLifeDateKey = long.Parse(dtReal.ToString("yyyyMMddHHmmss"));
            }

            TimeSpan ttLife = dtReal - dtLife;

            // Both tests catch a negative elapsed time; a key in the future restarts the timer,
            // and because the elapsed time is negative nothing is added.
            if(1800 - (int)ttLife.TotalSeconds > 1800 || ttLife.TotalSeconds < 0.0f)
            {
                pUserInfo.lLifeDateKey = long.Parse(dtReal.ToString("yyyyMMddHHmmss"));
            }

            // Whole periods are added and the remainder is carried over by moving the key to now
            // minus the remainder. Example: 4000 s elapsed gives 2 periods with 400 s left, so
            // life goes up by 2 and the key becomes now minus 400 s. Life is capped at
            // iLifeDefault afterwards.
            double dblLife =  ttLife.TotalSeconds / 1800.0;
            double dblLifeRemain = (ttLife.TotalSeconds % 1800.0);

            if ((int)dblLife > 0)
            {
                pUserInfo.lLifeDateKey = long.Parse(dtReal.AddSeconds(-dblLifeRemain).ToString("yyyyMMddHHmmss"));
                pUserInfo.AddLife((int)dblLife);

                if (iLifeDefault < pUserInfo.iLife)
                {
                    pUserInfo.SetLife(iLifeDefault);
                }
                bChange = true;

                CChildUI pUI = pMapControl.pUI.GetChildUI(CChildUI.EChildID.sweep);
                if (pUI != null)
                {
                    (pUI as CChildSweepUI).ResetDisplay();
                }
            }
        }
        // 자동유저매칭에 대하여 30분마다 횟수 1개 증가시킨다.
        if (pUserInfo.pPVPInfo.lPvpCountDateKey > 0 && pUserInfo.pPVPInfo.iPvpCount < pUserInfo.pPVPInfo.iPvpMaxCount)
        {
            // Match counts regenerate the same way on the GetServerTime clock, one per 1800
            // seconds up to iPvpMaxCount, and only once a key has been set (greater than 0).
            DateTime dt610 = GetServerTime();
            DateTime ttPvpLife = dt610;
            try
            {
                ttPvpLife = DateTime.ParseExact(pUserInfo.pPVPInfo.lPvpCountDateKey.ToString(), "yyyyMMddHHmmss", null);
            }
            catch
            {
                // An unparsable key is reset to now; ttPvpLife stays now, so nothing is added on
                // this tick.
                pUserInfo.pPVPInfo.lPvpCountDateKey = long.Parse(dt610.ToString("yyyyMMddHHmmss"));
            }

            TimeSpan ttPvpLife2 = dt610 - ttPvpLife;

            if (1800 - (int)ttPvpLife2.TotalSeconds > 1800 || ttPvpLife2.TotalSeconds < 0.0f)
            {
                pUserInfo.pPVPInfo.lPvpCountDateKey = long.Parse(dt610.ToString("yyyyMMddHHmmss"));
            }

            double dblPvpLife = ttPvpLife2.TotalSeconds / 1800.0;
            double dblPvpLife2 = (ttPvpLife2.TotalSeconds % 1800.0);

            if ((int)dblPvpLife > 0)
            {
                pUserInfo.pPVPInfo.lPvpCountDateKey = long.Parse(dt610.AddSeconds(-dblPvpLife2).ToString("yyyyMMddHHmmss"));
                pUserInfo.pPVPInfo.iPvpCount += (int)dblPvpLife;

                if (pUserInfo.pPVPInfo.iPvpMaxCount < pUserInfo.pPVPInfo.iPvpCount)
                {
                    pUserInfo.pPVPInfo.iPvpCount = pUserInfo.pPVPInfo.iPvpMaxCount;
                }
            }
        }

        // 차원대전에 관해 횟수변경
        if (pUserInfo.pChaosInfo.lPvpCountDateKey > 0 && pUserInfo.pChaosInfo.iPvpCount < pUserInfo.pChaosInfo.iPvpMaxCount)
        {
            // Same regeneration for pChaosInfo.
            DateTime dt610 = GetServerTime();
            DateTime ttPvpLife = dt610;
            try
            {
                ttPvpLife = DateTime.ParseExact(pUserInfo.pChaosInfo.lPvpCountDateKey.ToString(), "yyyyMMddHHmmss", null);
            }
            catch
            {
                pUserInfo.pChaosInfo.lPvpCountDateKey = long.Parse(dt610.ToString("yyyyMMddHHmmss"));
            }

            TimeSpan ttPvpLife2 = dt610 - ttPvpLife;

            if (1800 - (int)ttPvpLife2.TotalSeconds > 1800 || ttPvpLife2.TotalSeconds < 0.0f)
            {
                pUserInfo.pChaosInfo.lPvpCountDateKey = long.Parse(dt610.ToString("yyyyMMddHHmmss"));
            }

            double dblPvpLife = ttPvpLife2.TotalSeconds / 1800.0;
            double dblPvpLife2 = (ttPvpLife2.TotalSeconds % 1800.0);

            if ((int)dblPvpLife > 0)
            {
                pUserInfo.pChaosInfo.lPvpCountDateKey = long.Parse(dt610.AddSeconds(-dblPvpLife2).ToString("yyyyMMddHHmmss"));
                pUserInfo.pChaosInfo.iPvpCount += (int)dblPvpLife;

                if (pUserInfo.pChaosInfo.iPvpMaxCount < pUserInfo.pChaosInfo.iPvpCount)
                {
                    pUserInfo.pChaosInfo.iPvpCount = pUserInfo.pChaosInfo.iPvpMaxCount;
                }
            }
        }

        // 길드전 관련
        if (pUserInfo.pGuild != null && pUserInfo.pGuild.pGCoop != null && pUserInfo.pGuild.pGCoop.eProcess == cGuild.cGCoop.e_Process.war)
        {
            // Guild-war counts use the period iChargeTime instead of 1800 and apply only during
            // the war phase. An unparsable key is left as it is and counts as zero elapsed time.
            cGuild.cGCoop pInfo = pUserInfo.pGuild.pGCoop;
            if (pInfo.iPvpCount < pInfo.iPvpMaxCount)
            {
                DateTime dt610 = GetServerTime();
                DateTime ttPvpLife = dt610;
                try
                {
                    ttPvpLife = DateTime.ParseExact(pInfo.lPvpCountDateKey.ToString(), "yyyyMMddHHmmss", null);
                }
                catch { }

                TimeSpan ttPvpLife2 = dt610 - ttPvpLife;

                if (pInfo.iChargeTime - (int)ttPvpLife2.TotalSeconds > pInfo.iChargeTime || ttPvpLife2.TotalSeconds < 0.0f)
                {
                    pInfo.lPvpCountDateKey = long.Parse(dt610.ToString("yyyyMMddHHmmss"));
                }

                double dblPvpLife = ttPvpLife2.TotalSeconds / pInfo.iChargeTime;
                double dblPvpLife2 = (ttPvpLife2.TotalSeconds % pInfo.iChargeTime);

                if ((int)dblPvpLife > 0)
                {
                    pInfo.lPvpCountDateKey = long.Parse(dt610.AddSeconds(-dblPvpLife2).ToString("yyyyMMddHHmmss"));
                    pInfo.iPvpCount += (int)dblPvpLife;

                    if (pInfo.iPvpMaxCount < pInfo.iPvpCount)
                    {
                        pInfo.iPvpCount = pInfo.iPvpMaxCount;
                    }
                }
            }
        }


        // iDateKey is today's yyyyMMdd on the GetServerTime2 clock. It is recorded per event in
        // dicDailyEvent, so each daily event and each boost is granted once per day.
        int iDateKey = int.Parse(dt.ToString("yyyyMMdd"));

        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
        CDailyControl pDailyControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL) as CDailyControl;
        List<stDailyEvent> lstDaEvent = pDailyControl.GetDailyEvent(dt);
        for (int k = 0; k < lstDaEvent.Count; ++k)
        {
            // An event already recorded with today's key is skipped; otherwise today is recorded
            // before any mail is sent.
            if (pShopSaveInfo.dicDailyEvent.ContainsKey(lstDaEvent[k].iIndex))
            {
                if (pShopSaveInfo.dicDailyEvent[lstDaEvent[k].iIndex] == iDateKey)
                    continue;

                pShopSaveInfo.dicDailyEvent[lstDaEvent[k].iIndex] = iDateKey;
            }
            else
            {
                pShopSaveInfo.dicDailyEvent.Add(lstDaEvent[k].iIndex, iDateKey);
            }

            // Mail expiry is btLiveTime hours after the start hour; or 23:59:59 today when
            // btEndTime is 24 or more; otherwise btEndTime minus btStartTime hours after the start
            // hour. Example: start 9, end 18, no live time: the yyyyMMdd09 key parses to 09:00,
            // and 9 hours later gives 18:00.
            DateTime endDate = new DateTime();
            if(lstDaEvent[k].btLiveTime > 0)
            {
                // iDateKey * 100 plus the start hour forms a yyyyMMddHH number; the hour is added
                // arithmetically, so no padding is needed.
                endDate = DateTime.ParseExact((iDateKey * 100 + lstDaEvent[k].btStartTime).ToString(), "yyyyMMddHH", null);
                endDate = endDate.AddHours(lstDaEvent[k].btLiveTime);
            }
            else if(lstDaEvent[k].btEndTime >= 24)
            {
                string endTime = iDateKey.ToString() + "235959";
                endDate = DateTime.ParseExact(endTime, "yyyyMMddHHmmss", null);
            }
            else
            {
                string endTime = string.Empty;
                // Appending the hour as text needs two digits, so 5 becomes "05".
                if (lstDaEvent[k].btStartTime < 10)
                {
                    endTime = iDateKey.ToString() + "0" + lstDaEvent[k].btStartTime;
                }
                else
                {
                    endTime = iDateKey.ToString() + lstDaEvent[k].btStartTime;
                }
                endDate = DateTime.ParseExact(endTime, "yyyyMMddHH", null);
                endDate = endDate.AddHours(lstDaEvent[k].btEndTime - lstDaEvent[k].btStartTime);
            }

            foreach (int itemCode in lstDaEvent[k].dicReward.Keys)
            {
                // One mail per reward item, carrying today's key combined with the start hour.
                pUserInfo.SendMail(0, string.Empty, itemCode, lstDaEvent[k].dicReward[itemCode], endDate, lstDaEvent[k].iCommentCode, 0, true, iDateKey * 100 + lstDaEvent[k].btStartTime, 7);
               
                bSendMail = true;
            }

            bChange = true;
        }

        // On one fixed calendar day, a full-day boost on all three slots replaces the weekday
        // windows; key 103 in dicDailyEvent records that it was granted.
        if(dt.Year == 2019 && dt.Month == 12 && dt.Day == 25)
        {
            //특별부스트
            bool bSetReward = false;
            if (pShopSaveInfo.dicDailyEvent.ContainsKey(103))
            {
                if (pShopSaveInfo.dicDailyEvent[103] != iDateKey)
                {
                    pShopSaveInfo.dicDailyEvent[103] = iDateKey;
                    bSetReward = true;
                }
            }
            else
            {
                pShopSaveInfo.dicDailyEvent.Add(103, iDateKey);
                bSetReward = true;
            }

            if (bSetReward)
            {
                // lKey is today at 23:59:59 on the GetServerTime2 clock. The remaining span is
                // added to dtReal2, so the boost ends at the matching moment on the
                // GetRealServerTime clock.
                long lKey = (long)(lServerKey * 0.000001) * 1000000L + 235959L;
                DateTime ddt = dt;
                try
                {
                    ddt = DateTime.ParseExact(lKey.ToString(), "yyyyMMddHHmmss", null);
                }
                catch { }

                TimeSpan ddt2 = ddt - dt;

                DateTime lastDt = dtReal2.AddSeconds(ddt2.TotalSeconds);
                pUserInfo.AddBoost(0, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100006);
                pUserInfo.AddBoost(1, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100007);
                pUserInfo.AddBoost(2, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100008);
            }
        }
        else
        {
            // Weekday windows by GetServerTime2 hour: Monday, Wednesday and Friday 20-22 give
            // boosts 0 and 1; Tuesday and Thursday 20-22 give 0 and 2; Saturday and Sunday 12-14
            // give 0, and 20-22 give 0, 1 and 2. Each boost ends at its window's closing hour. The
            // evening windows share key 104 and the weekend noon window uses 103, so both weekend
            // windows can be granted on the same day.
            switch (dt.DayOfWeek)
            {
                case DayOfWeek.Monday:
                case DayOfWeek.Wednesday:
                case DayOfWeek.Friday:
                    if (dt.Hour >= 20 && dt.Hour < 22)
                    {
                        bool bSetReward = false;
                        if (pShopSaveInfo.dicDailyEvent.ContainsKey(104))
                        {
                            if (pShopSaveInfo.dicDailyEvent[104] != iDateKey)
                            {
                                pShopSaveInfo.dicDailyEvent[104] = iDateKey;
                                bSetReward = true;
                            }
                        }
                        else
                        {
                            pShopSaveInfo.dicDailyEvent.Add(104, iDateKey);
                            bSetReward = true;
                        }

                        if (bSetReward)
                        {
                            // Example: entering the window at 20:30 leaves 90 minutes until 22:00,
                            // so the boosts run from dtReal2 to dtReal2 plus 90 minutes.
                            long lKey = (long)(lServerKey * 0.000001) * 1000000L + 220000L;
                            DateTime ddt = dt;
                            try
                            {
                                ddt = DateTime.ParseExact(lKey.ToString(), "yyyyMMddHHmmss", null);
                            }
                            catch { }

                            TimeSpan ddt2 = ddt - dt;

                            DateTime lastDt = dtReal2.AddSeconds(ddt2.TotalSeconds);
                            pUserInfo.AddBoost(0, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100006);
                            pUserInfo.AddBoost(1, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100007);
                        }
                    }
                    break;
                case DayOfWeek.Tuesday:
                case DayOfWeek.Thursday:
                    if (dt.Hour >= 20 && dt.Hour < 22)
                    {
                        bool bSetReward = false;
                        if (pShopSaveInfo.dicDailyEvent.ContainsKey(104))
                        {
                            if (pShopSaveInfo.dicDailyEvent[104] != iDateKey)
                            {
                                pShopSaveInfo.dicDailyEvent[104] = iDateKey;
                                bSetReward = true;
                            }
                        }
                        else
                        {
                            pShopSaveInfo.dicDailyEvent.Add(104, iDateKey);
                            bSetReward = true;
                        }

                        if (bSetReward)
                        {
                            long lKey = (long)(lServerKey * 0.000001) * 1000000L + 220000L;
                            DateTime ddt = dt;
                            try
                            {
                                ddt = DateTime.ParseExact(lKey.ToString(), "yyyyMMddHHmmss", null);
                            }
                            catch { }

                            TimeSpan ddt2 = ddt - dt;

                            DateTime lastDt = dtReal2.AddSeconds(ddt2.TotalSeconds);
                            pUserInfo.AddBoost(0, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100006);
                            pUserInfo.AddBoost(2, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100008);
                        }
                    }
                    break;
                case DayOfWeek.Sunday:
                case DayOfWeek.Saturday:
                    if (dt.Hour >= 12 && dt.Hour < 14)
                    {
                        bool bSetReward = false;
                        if (pShopSaveInfo.dicDailyEvent.ContainsKey(103))
                        {
                            if (pShopSaveInfo.dicDailyEvent[103] != iDateKey)
                            {
                                pShopSaveInfo.dicDailyEvent[103] = iDateKey;
                                bSetReward = true;
                            }
                        }
                        else
                        {
                            pShopSaveInfo.dicDailyEvent.Add(103, iDateKey);
                            bSetReward = true;
                        }

                        if (bSetReward)
                        {
                            long lKey = (long)(lServerKey * 0.000001) * 1000000L + 140000L;
                            DateTime ddt = dt;
                            try
                            {
                                ddt = DateTime.ParseExact(lKey.ToString(), "yyyyMMddHHmmss", null);
                            }
                            catch { }

                            TimeSpan ddt2 = ddt - dt;

                            DateTime lastDt = dtReal2.AddSeconds(ddt2.TotalSeconds);
                            pUserInfo.AddBoost(0, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100006);
                        }
                    }
                    else if (dt.Hour >= 20 && dt.Hour < 22)
                    {
                        bool bSetReward = false;
                        if (pShopSaveInfo.dicDailyEvent.ContainsKey(104))
                        {
                            if (pShopSaveInfo.dicDailyEvent[104] != iDateKey)
                            {
                                pShopSaveInfo.dicDailyEvent[104] = iDateKey;
                                bSetReward = true;
                            }
                        }
                        else
                        {
                            pShopSaveInfo.dicDailyEvent.Add(104, iDateKey);
                            bSetReward = true;
                        }

                        if (bSetReward)
                        {
                            long lKey = (long)(lServerKey * 0.000001) * 1000000L + 220000L;
                            DateTime ddt = dt;
                            try
                            {
                                ddt = DateTime.ParseExact(lKey.ToString(), "yyyyMMddHHmmss", null);
                            }
                            catch { }

                            TimeSpan ddt2 = ddt - dt;

                            DateTime lastDt = dtReal2.AddSeconds(ddt2.TotalSeconds);
                            pUserInfo.AddBoost(0, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100006);
                            pUserInfo.AddBoost(1, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100007);
                            pUserInfo.AddBoost(2, 2.0f, dtReal2, lastDt, dtReal2, string.Empty, 32100008);
                        }
                    }
                    break;
            }

            
        }

        bool bEventLiveRefresh = false;
        int iComeDateKey = int.Parse(dt.ToString("yyyyMMdd")) * 10;
        List<cShopTab> lstTab = null;
        // Shop tab 2: at most one slot advances per day. A slot with count 0 and a price equal to
        // today stops the scan; otherwise the first all-zero slot is stamped with today's key and
        // set to iItemIndex 1.
        if(pShopSaveInfo.dicShopTab.ContainsKey(2))
        {
            lstTab = pShopSaveInfo.dicShopTab[2];
        }
        cShopTab tabSub = null;
        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; ++i)
            {
                tabSub = lstTab[i];
                if(tabSub == null)
                {
                    continue;
                }

                if(tabSub.iItemCount == 0 && tabSub.iPrice == iDateKey)
                {
                    break;
                }
                
                // 새로살 수 있는 상태 (0/0/0)
                if(tabSub.iItemIndex == 0 && tabSub.iItemCount == 0 && tabSub.iPrice == 0)
                {
                    tabSub.iPrice = iDateKey;
                    tabSub.iItemIndex = 1;
                    bEventLiveRefresh = true;
                    break;
                }
            }
        }
        if (bEventLiveRefresh)
        {
            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventComeback);
            if (pUI != null)
            {
                (pUI as CChildEventComebackUI).ResetDisplay();
            }
        }

        bEventLiveRefresh = false;
        lstTab = null;
        tabSub = null;
        // Tab 3 follows the same once-a-day rule and redraws the newbie event screen.
        if (pShopSaveInfo.dicShopTab.ContainsKey(3))
        {
            lstTab = pShopSaveInfo.dicShopTab[3];
        }
        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; ++i)
            {
                tabSub = lstTab[i];
                if (tabSub == null)
                {
                    continue;
                }

                if (tabSub.iItemCount == 0 && tabSub.iPrice == iDateKey)
                {
                    break;
                }

                // 새로살 수 있는 상태 (0/0/0)
                if (tabSub.iItemIndex == 0 && tabSub.iItemCount == 0 && tabSub.iPrice == 0)
                {
                    tabSub.iPrice = iDateKey;
                    tabSub.iItemIndex = 1;
                    bEventLiveRefresh = true;
                    break;
                }
            }
        }
        if (bEventLiveRefresh)
        {
            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventNewbie);
            if (pUI != null)
            {
                (pUI as CChildEventNewbieUI).ResetDisplay();
            }
        }

        bEventLiveRefresh = false;
        lstTab = null;
        tabSub = null;
        // Tab 6: each slot still at iItemIndex 0 is checked either by its condition type or, for a
        // slot with iItemCount 1, by whether the other slots are done.
        if (pShopSaveInfo.dicShopTab.ContainsKey(6))
        {
            lstTab = pShopSaveInfo.dicShopTab[6];
        }
        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; ++i)
            {
                tabSub = lstTab[i];
                if (tabSub == null)
                {
                    continue;
                }

                // 새로살 수 있는 상태 (0/0/0)
                if (tabSub.iItemIndex == 0)
                {
                    if (tabSub.iItemCount == 0)
                    {
                        // The slot's condition comes from the newbie growup table, looked up by
                        // btSlot; a btIndex of 0 means there is no entry.
                        stNewbieGrowupEvent info = pDailyControl.getNewbieGrowupEvent(tabSub.btSlot);
                        if (info.btIndex > 0)
                        {
                            switch (info.btDataType)
                            {
                                // Type 7 stores the azit character's total skill power minus 1 as
                                // progress, and completes the slot with price 80 once the
                                // character's grade is above 1.
                                case 7:
                                    {
                                        CCharacter caAzit = pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
                                        if (caAzit != null)
                                        {
                                            tabSub.iPrice = caAzit.GetAllSkillPower() - 1;
                                            if (caAzit.btGrade > 1)
                                            {
                                                tabSub.iItemIndex = 1;
                                                tabSub.iPrice = 80;
                                                bEventLiveRefresh = true;
                                            }
                                        }
                                    }
                                    break;
                                // Type 11 completes as soon as the user is in a guild.
                                case 11:
                                    {
                                        if (pUserInfo.pGuild != null)
                                        {
                                            tabSub.iPrice = 1;
                                            tabSub.iItemIndex = 1;
                                            bEventLiveRefresh = true;
                                        }

                                    }
                                    break;
                            }
                        }
                    }
                    else if (tabSub.iItemCount == 1)
                    {
                        //모두 완료했는지
                        bool bAll = true;
                        // The final-reward slot checks every slot except the last. Slots with
                        // iItemCount above 0 are ignored, and any remaining slot below iItemIndex
                        // 1 means not all are done.
                        for (int j = 0; j < lstTab.Count - 1; ++j)
                        {
                            cShopTab tabSub2 = lstTab[j];
                            if (tabSub2 == null)
                            {
                                continue;
                            }
                            if (tabSub2.iItemCount > 0)
                            {
                                continue;
                            }
                            if (tabSub2.iItemIndex < 1)
                            {
                                bAll = false;
                                break;
                            }
                        }

                        // All done: the slot is completed with today's key and the tab scan ends.
                        if (bAll)
                        {
                            if (tabSub.iItemIndex < 1)
                            {
                                tabSub.iPrice = iDateKey;
                                tabSub.iItemIndex = 1; //완료시
                                bEventLiveRefresh = true;
                                break;
                            }
                        }
                        else
                        {
                            // Not all done: only a redraw is flagged, while iPrice + 1 is at least
                            // today's key.
                            if (tabSub.iItemIndex < 2 && (tabSub.iPrice + 1 >= iDateKey))
                            {
                                bEventLiveRefresh = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        if (bEventLiveRefresh)
        {
            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventNewbieGrowup);
            if (pUI != null)
            {
                (pUI as CChildEventNewbieGrowupUI).ResetDisplay();
            }
        }

        bEventLiveRefresh = false;
        lstTab = null;
        tabSub = null;
        // Tab 5 applies the same rules using the comeback growup table.
        if (pShopSaveInfo.dicShopTab.ContainsKey(5))
        {
            lstTab = pShopSaveInfo.dicShopTab[5];
        }
        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; ++i)
            {
                tabSub = lstTab[i];
                if (tabSub == null)
                {
                    continue;
                }

                // 새로살 수 있는 상태 (0/0/0)
                if (tabSub.iItemIndex == 0)
                {
                    if (tabSub.iItemCount == 0)
                    {
                        stComebackGrowupEvent info = pDailyControl.getCombackGrowupEvent(tabSub.btSlot);
                        if (info.btIndex > 0)
                        {
                            switch (info.btDataType)
                            {
                                case 7:
                                    {
                                        CCharacter caAzit = pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
                                        if (caAzit != null)
                                        {
                                            tabSub.iPrice = caAzit.GetAllSkillPower() - 1;
                                            if (caAzit.btGrade > 1)
                                            {
                                                tabSub.iItemIndex = 1;
                                                tabSub.iPrice = 80;
                                                bEventLiveRefresh = true;
                                            }
                                        }
                                    }
                                    break;
                                case 11:
                                    {
                                        if (pUserInfo.pGuild != null)
                                        {
                                            tabSub.iPrice = 1;
                                            tabSub.iItemIndex = 1;
                                            bEventLiveRefresh = true;
                                        }

                                    }
                                    break;
                            }
                        }
                    }
                    else if (tabSub.iItemCount == 1)
                    {
                        //모두 완료했는지
                        bool bAll = true;
                        for (int j = 0; j < lstTab.Count - 1; ++j)
                        {
                            cShopTab tabSub2 = lstTab[j];
                            if (tabSub2 == null)
                            {
                                continue;
                            }
                            if (tabSub2.iItemCount > 0)
                            {
                                continue;
                            }
                            if (tabSub2.iItemIndex < 1)
                            {
                                bAll = false;
                                break;
                            }
                        }

                        if (bAll)
                        {
                            if (tabSub.iItemIndex < 1)
                            {
                                tabSub.iPrice = iDateKey;
                                tabSub.iItemIndex = 1; //완료시
                                bEventLiveRefresh = true;
                                break;
                            }
                        }
                        else
                        {
                            if (tabSub.iItemIndex < 2 && (tabSub.iPrice + 1 >= iDateKey))
                            {
                                bEventLiveRefresh = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        if (bEventLiveRefresh)
        {
            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventComebackGrowup);
            if (pUI != null)
            {
                (pUI as CChildEventComebackGrowupUI).ResetDisplay();
            }
        }

        // 피스
        if (pUserInfo.sHunterRank > 10)
        {
            // Piece events are set up above hunter rank 10 and above hunter rank 20.
            pUserInfo.SetXiaoPieceEvent();
        }
        if (pUserInfo.sHunterRank > 20)
        {
            pUserInfo.SetDubhePieceEvent();
        }

        bEventLiveRefresh = false;
        lstTab = null;
        tabSub = null;
        // Tabs 7 and 8: every slot whose count has reached 3000 and is below iItemIndex 2 is set
        // to 1; all slots are checked, not only the first.
        if (pShopSaveInfo.dicShopTab.ContainsKey(7))
        {
            lstTab = pShopSaveInfo.dicShopTab[7];
        }
        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; ++i)
            {
                tabSub = lstTab[i];
                if (tabSub == null)
                {
                    continue;
                }

                if (tabSub.iItemCount >= 3000 && tabSub.iItemIndex < 2)
                {
                    tabSub.iItemIndex = 1;
                    bEventLiveRefresh = true;
                }
            }
        }
        if (bEventLiveRefresh)
        {
            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventXiaoPiece);
            if (pUI != null)
            {
                (pUI as CChildEventXiaoPieceUI).ResetDisplay();
            }
        }

        bEventLiveRefresh = false;
        lstTab = null;
        tabSub = null;
        if (pShopSaveInfo.dicShopTab.ContainsKey(8))
        {
            lstTab = pShopSaveInfo.dicShopTab[8];
        }
        if (lstTab != null)
        {
            for (int i = 0; i < lstTab.Count; ++i)
            {
                tabSub = lstTab[i];
                if (tabSub == null)
                {
                    continue;
                }

                if (tabSub.iItemCount >= 3000 && tabSub.iItemIndex < 2)
                {
                    tabSub.iItemIndex = 1;
                    bEventLiveRefresh = true;
                }
            }
        }
        if (bEventLiveRefresh)
        {
            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventDubhePiece);
            if (pUI != null)
            {
                (pUI as CChildEventDubhePieceUI).ResetDisplay();
            }
        }

        tabSub = null;

        //사건
        tabSub = pUserInfo.GetAccidentEvent(dt);
        if (tabSub != null)
        {
            bEventLiveRefresh = false;
            // iAccKey is MMddHHmm; dividing by 10000 keeps MMdd, so a new random game is drawn
            // once per calendar day. btSlot picks one of three games through CRandomTable modulo
            // 3, and iItemCount stores that game's random value.
            int iAccKey = int.Parse(dt.ToString("MMddHHmm"));
            if (tabSub.iPrice / 10000 != iAccKey / 10000)
            {
                tabSub.iPrice = iAccKey;
                bEventLiveRefresh = true;
            }
            if(bEventLiveRefresh)
            {
                tabSub.btSlot = (byte)(CSingleton<CRandomTable>.Instance.GetRandomNumber(pShopSaveInfo.GetRandom(1700000)) % 3);
                tabSub.iItemIndex = 0;
                switch(tabSub.btSlot)
                {
                    case 0:
                        tabSub.iItemCount = pDailyControl.GetRandomRockPaperScissors();
                        break;
                    case 1:
                        tabSub.iItemCount = pDailyControl.GetRandomRoulette();
                        break;
                    case 2:
                        tabSub.iItemCount = pDailyControl.GetRandomSelectBox();
                        break;
                }
            }
        }

        

        // Current events are handled by type. The week, skin and loginseven tabs use the
        // once-a-day slot rule, then unlock the last slot once every other uncounted slot has
        // reached iItemIndex 2.
        List<cEvent> lstEvent = pItemControl.GetCurrentEvent();
        for (int i = 0; i < lstEvent.Count; ++i)
        {
            cEvent pEvent = lstEvent[i];
            if (pEvent != null)
            {
                if(pEvent.eType == cEvent.e_Type.week)
                {
                    bEventLiveRefresh = false;
                    lstTab = null;
                    if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
                    {
                        lstTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
                    }
                    tabSub = null;
                    if (lstTab != null)
                    {
                        for (int j = 0; j < lstTab.Count; ++j)
                        {
                            tabSub = lstTab[j];
                            if (tabSub == null)
                            {
                                continue;
                            }

                            if (tabSub.iItemCount == 0 && tabSub.iPrice == iDateKey)
                            {
                                break;
                            }
                            // Week slots advance to iItemIndex 1, while the skin and loginseven
                            // slots below advance to 2.
                            if (tabSub.iItemIndex == 0 && tabSub.iItemCount == 0 && tabSub.iPrice == 0)
                            {
                                tabSub.iPrice = iDateKey;
                                tabSub.iItemIndex = 1; //완료시
                                bEventLiveRefresh = true;
                                break;
                            }
                        }

                        // When no slot advanced today, the last slot (iItemIndex 0, iItemCount 1)
                        // is set to 1 if every earlier slot with count 0 is at iItemIndex 2 or
                        // more. lstTab must not be empty here, because its last element is read.
                        if (!bEventLiveRefresh)
                        {
                            tabSub = lstTab[lstTab.Count - 1];

                            if (tabSub != null)
                            {
                                if (tabSub.iItemIndex == 0 && tabSub.iItemCount == 1)
                                {
                                    //모두 완료했는지
                                    bool bAll = true;
                                    for (int j = 0; j < lstTab.Count - 1; ++j)
                                    {
                                        cShopTab tabSub2 = lstTab[j];
                                        if (tabSub2 == null)
                                        {
                                            continue;
                                        }
                                        if (tabSub2.iItemCount > 0)
                                        {
                                            continue;
                                        }
                                        if (tabSub2.iItemIndex < 2)
                                        {
                                            bAll = false;
                                            break;
                                        }
                                    }

                                    if (bAll)
                                    {
                                        tabSub.iItemIndex = 1;
                                        bEventLiveRefresh = true;
                                    }
                                }
                            }
                        }
                    }

                    if (bEventLiveRefresh)
                    {
                        CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventWeek);
                        if (pUI != null)
                        {
                            (pUI as CChildEventWeekUI).ResetDisplay();
                        }
                    }
                }
                else if (pEvent.eType == cEvent.e_Type.skin)
                {
                    bEventLiveRefresh = false;
                    lstTab = null;
                    if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
                    {
                        lstTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
                    }
                    tabSub = null;
                    if (lstTab != null)
                    {
                        for (int j = 0; j < lstTab.Count; ++j)
                        {
                            tabSub = lstTab[j];
                            if (tabSub == null)
                            {
                                continue;
                            }

                            if (tabSub.iItemCount == 0 && tabSub.iPrice == iDateKey)
                            {
                                break;
                            }
                            if (tabSub.iItemIndex == 0 && tabSub.iItemCount == 0 && tabSub.iPrice == 0)
                            {
                                tabSub.iPrice = iDateKey;
                                tabSub.iItemIndex = 2; //미션완료
                                bEventLiveRefresh = true;
                                break;
                            }
                        }

                        if (!bEventLiveRefresh)
                        {
                            tabSub = lstTab[lstTab.Count - 1];

                            if (tabSub != null)
                            {
                                if (tabSub.iItemIndex == 0 && tabSub.iItemCount == 1)
                                {
                                    //모두 완료했는지
                                    bool bAll = true;
                                    for (int j = 0; j < lstTab.Count - 1; ++j)
                                    {
                                        cShopTab tabSub2 = lstTab[j];
                                        if (tabSub2 == null)
                                        {
                                            continue;
                                        }
                                        if (tabSub2.iItemCount > 0)
                                        {
                                            continue;
                                        }
                                        if (tabSub2.iItemIndex < 2)
                                        {
                                            bAll = false;
                                            break;
                                        }
                                    }

                                    if (bAll)
                                    {
                                        tabSub.iItemIndex = 1;
                                        bEventLiveRefresh = true;
                                    }
                                }
                            }
                        }
                    }

                    if (bEventLiveRefresh)
                    {
                        CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventSkin);
                        if (pUI != null)
                        {
                            (pUI as CChildEventSkinUI).ResetDisplay();
                        }
                    }
                }
                else if (pEvent.eType == cEvent.e_Type.loginseven)
                {
                    bEventLiveRefresh = false;
                    lstTab = null;
                    if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
                    {
                        lstTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
                    }
                    tabSub = null;
                    if (lstTab != null)
                    {
                        for (int j = 0; j < lstTab.Count; ++j)
                        {
                            tabSub = lstTab[j];
                            if (tabSub == null)
                            {
                                continue;
                            }

                            if (tabSub.iItemCount == 0 && tabSub.iPrice == iDateKey)
                            {
                                break;
                            }
                            if (tabSub.iItemIndex == 0 && tabSub.iItemCount == 0 && tabSub.iPrice == 0)
                            {
                                tabSub.iPrice = iDateKey;
                                tabSub.iItemIndex = 2; //미션완료
                                bEventLiveRefresh = true;
                                break;
                            }
                        }

                        if (!bEventLiveRefresh)
                        {
                            tabSub = lstTab[lstTab.Count - 1];

                            if (tabSub != null)
                            {
                                if (tabSub.iItemIndex == 0 && tabSub.iItemCount == 1)
                                {
                                    //모두 완료했는지
                                    bool bAll = true;
                                    for (int j = 0; j < lstTab.Count - 1; ++j)
                                    {
                                        cShopTab tabSub2 = lstTab[j];
                                        if (tabSub2 == null)
                                        {
                                            continue;
                                        }
                                        if (tabSub2.iItemCount > 0)
                                        {
                                            continue;
                                        }
                                        if (tabSub2.iItemIndex < 2)
                                        {
                                            bAll = false;
                                            break;
                                        }
                                    }

                                    if (bAll)
                                    {
                                        tabSub.iItemIndex = 1;
                                        bEventLiveRefresh = true;
                                    }
                                }
                            }
                        }
                    }

                    if (bEventLiveRefresh)
                    {
                        CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventLoginSeven);
                        if (pUI != null)
                        {
                            (pUI as CChildEventLoginSevenUI).ResetDisplay();
                        }
                    }
                }
                else if (pEvent.eType == cEvent.e_Type.quest)
                {
                    // Quest events reset once per day: each slot at iItemIndex 1 becomes 2, and
                    // its reward is mailed with a 10-day expiry counted from dtServerTime as last
                    // set, not from the extrapolated clock.
                    if(bDateChange)
                    {
                        lstTab = null;
                        if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
                        {
                            lstTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
                        }

                        tabSub = null;
                        if (lstTab != null)
                        {
                            for (int j = 0; j < lstTab.Count; ++j)
                            {
                                tabSub = lstTab[j];
                                if (tabSub == null)
                                {
                                    continue;
                                }

                                if (tabSub.iItemIndex == 1)
                                {
                                    tabSub.iItemIndex = 2; //리셋
                                                           //보상
                                    cEvent.cEventItem te = pEvent.GetEventItem(tabSub.btSlot);
                                    if (te == null)
                                    {
                                        continue;
                                    }
                                    // Item 410001 is mailed one unit per mail, iItemCount mails in
                                    // total; other items go out in a single mail.
                                    if (te.iItemIndex == 410001)
                                    {
                                        for(int tabCount = 0; tabCount < te.iItemCount; ++tabCount)
                                        {
                                            pUserInfo.SendMail(0, string.Empty, te.iItemIndex, 1, dtServerTime.AddDays(10), 32100200, 0, true, 0, 0);
                                        }
                                    }
                                    else
                                    {
                                        pUserInfo.SendMail(0, string.Empty, te.iItemIndex, te.iItemCount, dtServerTime.AddDays(10), 32100200, 0, true, 0, 0);
                                    }
                                }

                            }
                        }
                        pUserInfo.SetQuestEvent(pEvent);

                        {
                            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventQuest);
                            if (pUI != null)
                            {
                                (pUI as CChildEventQuestUI).ResetDisplay();
                            }
                        }
                    }                    
                }
                else if(pEvent.eType == cEvent.e_Type.dice)
                {
                    // Dice events are set up again once per day through SetDiceEvent.
                    if (bDateChange)
                    {
                        lstTab = null;
                        if (pShopSaveInfo.dicShopTab.ContainsKey(pEvent.iItemIndex))
                        {
                            lstTab = pShopSaveInfo.dicShopTab[pEvent.iItemIndex];
                        }

                        pUserInfo.SetDiceEvent(pEvent);

                        {
                            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.eventDice);
                            if (pUI != null)
                            {
                                (pUI as CChildEventDiceUI).ResetDisplay();
                            }
                        }
                    }
                }
                else if(pEvent.eType == cEvent.e_Type.cashdouble)
                {
                    // Cash-double events pass their time window to the shop on every tick,
                    // whatever the day.
                    pShopControl.SetCashEvent(pEvent.iIndex, pEvent.lStartTime, pEvent.lEndTime);
                }
            }
        }

        if (bChange)
        {
            // One save and one main-UI refresh cover all changes flagged during this tick.
            CSingleton<CFileControl>.Instance.SaveFile();
            CSingleton<CGlobalUI>.Instance.SetMainUI(pMapControl.pUI);
        }
        if (bSendMail)
        {
            // The mail screen restarts when daily reward mails were sent.
            CChildUI pUI = pShopControl.pUI.GetChildUI(CChildUI.EChildID.mail);
            if (pUI != null)
            {
                (pUI as CChildMailUI).Start();
            }
        }
    }

    /// <summary>
    /// Rolls each time dungeon over to a new day by comparing the day parts of its stored key and
    /// lDateKey. Today's key and round move to yesterday, the round and lists are cleared, and the
    /// dungeon's reward record is emptied. Map ids are the enum name time followed by 1, 2, ... in
    /// list order, and dicDungeonReward must hold each of them, because its indexer is used
    /// directly. A zero key is first set to lDateKey, which counts as a change but not as a new
    /// day.
    /// </summary>
    public void RefreshHellGateTime(long lDateKey, CGamePlayUI pGamePlayUI)
    {
        CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        bool bChange = false;
        cDungeonSaveInfo info = null;

        for (int i = 0; i < pUserInfo.lstDungeonTimeInfo.Count; ++i)
        {
            string mapID = stMapInfo.e_Type.time.ToString();
            mapID += (i + 1).ToString();

            info = pUserInfo.lstDungeonTimeInfo[i];
            if (info.lTodayDateKey == 0)
            {
                info.lTodayDateKey = lDateKey;
                bChange = true;
            }
            if ((long)(info.lTodayDateKey * 0.000001) < (long)(lDateKey * 0.000001))
            {
                info.lYesterDateKey = info.lTodayDateKey;
                info.iYesterRound = info.iTodayRound;

                info.lTodayDateKey = lDateKey;
                info.iTodayRound = 0;
                info.lstChar.Clear();
                info.lstMon.Clear();

                pUserInfo.dicDungeonReward[mapID].Clear();
                bChange = true;
            }
        }
        if (bChange)
        {
            pMapControl.ResetDayTryCount(stMapInfo.e_Type.time);
        }

        if(pGamePlayUI != null)
        {
            // The count display is reset on every call, not only after a change.
            pGamePlayUI.ResetHellGateCount();
        }
    }

    /// <summary>
    /// Pays out time-dungeon rewards once per server hour for each dungeon, or on demand with
    /// bForce. For each dungeon it reads the first boss in lstMon, turns its HP into iCondition,
    /// and collects the drop sets it qualifies for that were not yet paid. It records those sets
    /// and mails the summed items. When the boss died, the record and monster list are cleared for
    /// the next boss. Returns true when any mail was added.
    /// </summary>
    public bool SendDungeonTimeReward(bool bForce = false)
    {
        //보상 지급
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        DateTime dt1 = GetServerTime2();
        long lServerKey = long.Parse(dt1.ToString("yyyyMMddHHmmss"));

        bool bRes = false;

        CCardControl pCardControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL) as CCardControl;

        for (int i = 0; i < pUserInfo.lstDungeonTimeInfo.Count; ++i)
        {
            string mapID = stMapInfo.e_Type.time.ToString();
            mapID += (i + 1).ToString();

            cDungeonSaveInfo info = pUserInfo.lstDungeonTimeInfo[i];

            // Hour keys: multiplying by 0.0001 drops minutes and seconds and leaves yyyyMMddHH, so
            // the payout runs once per new hour on the GetServerTime2 clock.
            if(bForce || (long)(info.lTodayHourKey * 0.0001) < (long)(lServerKey * 0.0001) )
            {
                // The mail title date comes from the stored hour key, or from the device clock
                // when no key is stored yet.
                DateTime dt = DateTime.Now;
                if(info.lTodayHourKey != 0)
                {
                    dt = DateTime.ParseExact(info.lTodayHourKey.ToString(), "yyyyMMddHHmmss", null);
                }

                CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
                List<stDropSet> lstSet = pItemControl.GetDungeonDropSet(mapID);

                int iCondition = 0;
                bool bDied = false;
                if (info.lstMon.Count != 0)
                {
                    for (int j = 0; j < info.lstMon.Count; ++j)
                    {
                        stCardInfo selectInfo = pCardControl.GetCardInfo(info.lstMon[j].iIndex);
                        if (selectInfo.eGrade == stCardInfo.e_Grade.boss)
                        {
                            // iCondition is 100 times one minus CDefine.CalPercent of the card HP
                            // and the stored boss HP, rounded with ToHalfAdjust; only the first
                            // boss found is used.
                            iCondition = (int)CDefine.ToHalfAdjust((1f - CDefine.CalPercent(selectInfo.biHP, info.lstMon[j].biHP)) * 100, 0);
                            bDied = info.lstMon[j].bDied;
                            break;
                        }
                    }
                }

                Dictionary<int, int> dicItem = new Dictionary<int, int>();
                for (int j = 0; j < lstSet.Count; ++j)
                {
                    stDropSet ds = lstSet[j];
                    // Drop sets are read in order and the loop stops at the first one not met, so
                    // the sets must be ordered by rising condition. A condition of 100 is met only
                    // when the boss is dead.
                    if((ds.iCondition != 100 && ds.iCondition <= iCondition) || (ds.iCondition == 100 && bDied))
                    {
                        // Each set is paid only once until the record is cleared; items from
                        // several sets are summed per item index.
                        if (!pUserInfo.GetDungeonReward(mapID, ds.iIndex))
                        {
                            //보상 지급
                            pUserInfo.SaveDungeonReward(mapID, ds.iIndex);

                            Dictionary<int,int> dic = pItemControl.GetStageItem(ds.iIndex);

                            foreach(int iItemIndex in dic.Keys)
                            {
                                if(dicItem.ContainsKey(iItemIndex))
                                {
                                    dicItem[iItemIndex] += dic[iItemIndex];
                                }
                                else
                                {
                                    dicItem.Add(iItemIndex, dic[iItemIndex]);
                                }
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                if(dicItem.Count > 0)
                {
                    bRes = true;
                    CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
                    foreach (int iItemIndex in dicItem.Keys)
                    {                
                        stMailInfo info2 = new stMailInfo();
                        // The title shows the month and day of the stored hour key, followed by
                        // the dungeon's name text chosen by list position i. Mails expire 3 days
                        // after the current server time.
                        info2.strTitle = pLangControl.pUI.SbString(dt.Month, pLangControl.GetText(20001233), " ", dt.Day, pLangControl.GetText(20001234), " - ", pLangControl.GetText(20001074 + i));
                        info2.dtEndDate = dt1.AddDays(3);
                        info2.iItemIndex = iItemIndex;
                        info2.iItemCount = dicItem[iItemIndex];
                        info2.bCheck = false;
                        info2.bReceive = false;
                        pUserInfo.AddMail(info2);
                    }
                }

                //리셋
                if(bDied)
                {
                    // A dead boss clears this dungeon's paid record and its monster list, so the
                    // next boss can pay every set again.
                    pUserInfo.dicDungeonReward[mapID].Clear();
                    info.lstMon.Clear();
                }
                // A forced payout leaves the hour key alone, so the regular hourly payout still
                // happens.
                if (!bForce)
                    info.lTodayHourKey = lServerKey;
            }
        }

        return bRes;
    }

    /// <summary>
    /// Mails the daily items of package 801 with a 3-day expiry on the GetRealServerTime clock;
    /// RefreshResetDayTime calls it on each day change while the package is active.
    /// </summary>
    public void SendItemRuby30()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        DateTime dtReal = GetRealServerTime();

        DateTime endDate = dtReal.AddDays(3);

        int iItem = 899999;
        int iItemCount = 500;

        pUserInfo.SendMail(0, string.Empty, iItem, iItemCount, endDate, 30090028, 0, false, 0, 0);

        iItem = 420001;
        iItemCount = 2;

        pUserInfo.SendMail(0, string.Empty, iItem, iItemCount, endDate, 30090029, 0, false, 0, 0);
    }

    /// <summary>
    /// Mails the daily item of package 811, with the same 3-day expiry.
    /// </summary>
    public void SendItemRelric30()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        DateTime dtReal = GetRealServerTime();

        DateTime endDate = dtReal.AddDays(3);

        int iItem = 400010;
        int iItemCount = 4;

        pUserInfo.SendMail(0, string.Empty, iItem, iItemCount, endDate, 32100630, 0, false, 0, 0);
    }

    /// <summary>
    /// Mails the daily item of package 804, with the same 3-day expiry.
    /// </summary>
    public void SendItemReserveReturn30()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        DateTime dtReal = GetRealServerTime();

        DateTime endDate = dtReal.AddDays(3);

        int iItem = 899978;
        int iItemCount = 1;

        pUserInfo.SendMail(0, string.Empty, iItem, iItemCount, endDate, 32202310, 0, false, 0, 0);
    }

    /// <summary>
    /// Mails the daily item of the super_pack boost, with the same 3-day expiry.
    /// </summary>
    public void SendItemSuperPack()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        DateTime dtReal = GetRealServerTime();

        DateTime endDate = dtReal.AddDays(3);

        int iItem = 899999;
        int iItemCount = 500;

        pUserInfo.SendMail(0, string.Empty, iItem, iItemCount, endDate, 32202083, 0, false, 0, 0);
    }

    public int guidToInt()
    {
        // Takes the last 6 hex digits of a new GUID, giving an int from 0 to 16777215.
        string guid = System.Guid.NewGuid().ToString("N");
        return int.Parse(guid.Substring(guid.Length - 6, 6), System.Globalization.NumberStyles.HexNumber);
    }

    /// <summary>
    /// Restarts synchronisation. Clearing bReadyServerTime stops Update's refresh and makes
    /// ResponseTimeServer skip its offset work until source 2 answers again. Clearing
    /// m_bCalcDiffTime makes the first TIME_URL1 response after that measure a new offset.
    /// </summary>
    public void ResetServerTime()
    {
        m_bCalcDiffTime = false;
        bReadyServerTime = false;
        CSingletonMono<CWebManager>.newInstance.TimeServer();
        CSingletonMono<CWebManager>.newInstance.TimeServer2();
    }
    
    /// <summary>
    /// Rebuilds the local notifications: clears them, schedules alarm events due within 30 days,
    /// then fills the remaining ids up to 60 with three daily reminders at 09:00, 18:00 and 20:00.
    /// Delays are measured from GetServerTime2 and passed in milliseconds. Returns at once when
    /// alarms are switched off in the options.
    /// </summary>
    public void RequestHotTimeAlarm()
    {
        COptionControl pOptionControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
        if (pOptionControl.eAlaram == COptionControl.E_ALARM.ALARM_OFF)
            return;

        AndroidManager pAndroidMng = AndroidManager.Instance;

        pAndroidMng.ClearAlarm();

        CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;

        DateTime dt1 = GetServerTime2();
        long lServerKey = long.Parse(dt1.ToString("yyyyMMddHHmmss"));
        // Today at 00:00:00, as a yyyyMMddHHmmss key.
        lServerKey = (long)(lServerKey * 0.000001) * 1000000L;
        DateTime alarm = System.DateTime.Now;

        TimeSpan t;

        int iIndex = 0;
        CItemControl pItemControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        Dictionary<int, cEvent> dicEvent = pItemControl.GetAllEvent();

        Dictionary<DateTime, bool> dicRef = new Dictionary<DateTime, bool>();

        foreach (int iEventIndex in dicEvent.Keys)
        {
            cEvent cEvent = dicEvent[iEventIndex];
            if (cEvent.eType == cEvent.e_Type.alarm)
            {
                // Events that need a lunar conversion are skipped until they have been converted.
                if(cEvent.bNeedConvertLunar && !cEvent.bConvertedLunar)
                {
                    continue;
                }

                if(lServerKey > cEvent.lStartTime)
                {
                    // Adding 10000000000 raises the four-digit year in the key by one, so an event
                    // whose start key is before today is scheduled for the same month, day and
                    // time next year.
                    alarm = DateTime.ParseExact((cEvent.lStartTime + 10000000000L).ToString(), "yyyyMMddHHmmss", null);
                }
                else
                {
                    alarm = DateTime.ParseExact((cEvent.lStartTime).ToString(), "yyyyMMddHHmmss", null);
                }
            }
            else
            {
                continue;
            }

            t = alarm - dt1;

            // Past times, times more than 30 days away and times already scheduled are skipped.
            // Ids start at 1 and count only the event alarms actually scheduled.
            if (t.TotalMilliseconds < 0 || t.Days > 30)
            {
                continue;
            }

            int iMessage = 30100018;
            int iCode = cEvent.iNameCode;

            if(dicRef.ContainsKey(alarm))
            {
                continue;
            }

            dicRef.Add(alarm, true);
            
            pAndroidMng.requestAlarm(pLangControl.GetText(iMessage), pLangControl.GetText(iCode), (long)t.TotalMilliseconds, iIndex + 1);
            iIndex++;
        }


        alarm = System.DateTime.Now;
        // Daily reminders use ids iIndex+1 through 60. Whenever (i - 1) % 3 is 0 the base day
        // moves forward one day from alarm; steps 0, 1 and 2 of each cycle are 09:00, 18:00 and
        // 20:00 of that day. Example: with no event alarms i starts at 1, so the first reminder is
        // 09:00 on the day after DateTime.Now. With one event alarm i starts at 2, so the first
        // reminders are 18:00 and 20:00 of today's GetServerTime2 date.
        for (int i = 1 + iIndex; i <= 60; ++i)
        {
            if (i != 0 && (i - 1) % 3 == 0)
            {
                alarm = alarm.AddDays(1.0f);
                lServerKey = long.Parse(alarm.ToString("yyyyMMddHHmmss"));
                lServerKey = (long)(lServerKey * 0.000001) * 1000000L;
            }
            switch ((i - 1) % 3)
            {
                case 0:
                    alarm = DateTime.ParseExact((lServerKey + 090000L).ToString(), "yyyyMMddHHmmss", null);
                    break;
                case 1:
                    alarm = DateTime.ParseExact((lServerKey + 180000L).ToString(), "yyyyMMddHHmmss", null);
                    break;
                case 2:
                    alarm = DateTime.ParseExact((lServerKey + 200000L).ToString(), "yyyyMMddHHmmss", null); 
                    break;

            }

            t = alarm - dt1;

            // Slots already past on the GetServerTime2 clock are skipped, but they still use up
            // their id.
            if(t.TotalMilliseconds < 0)
            {
                continue;
            }

            int iMessage = 30100018;
            int iCode = 32100001;

            switch ((i - 1) % 3)
            {
                case 0:
                    iCode = 32100001;
                    break;
                case 1:
                    iCode = 32100002;
                    break;
                case 2:
                    {
                        // The 20:00 reminder text follows the slot's weekday, matching the evening
                        // boost groups in RefreshResetDayTime.
                        switch(alarm.DayOfWeek)
                        {
                            case DayOfWeek.Monday:
                            case DayOfWeek.Wednesday:
                            case DayOfWeek.Friday:
                                iCode = 32100003;
                                break;
                            case DayOfWeek.Tuesday:
                            case DayOfWeek.Thursday:
                                iCode = 32100004;
                                break;
                            case DayOfWeek.Sunday:
                            case DayOfWeek.Saturday:
                                iCode = 32100005;
                                break;
                        }
                        break;
                    }
            }
            pAndroidMng.requestAlarm(pLangControl.GetText(iMessage), pLangControl.GetText(iCode), (long)t.TotalMilliseconds, i);
        }
    }
}
