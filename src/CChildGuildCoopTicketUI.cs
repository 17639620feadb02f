/*
 * Popup for buying co-op entry charges with cash or by watching an ad. ResetDisplay reads the
 * user's guild co-op state and redraws counts, price, cash, ad countdown and button states. Update
 * re-runs it at most once per second through UpdatePlayTime. The cash button leads through
 * EH_btn_ChargeCoop to GoChargeCoop, which rechecks affordability, posts a "guildcoopcharge"
 * request and shows an empty popup. ResponseCoopCharge clears that popup, copies the server's
 * values into the co-op data on success, and redraws this screen and the main co-op screen.
 */
using UnityEngine;

//------------------------------------------------------------------------------
//  길드 코옵 입장권 구입 UI
//------------------------------------------------------------------------------
public class CChildGuildCoopTicketUI : CChildUI {

    public CChildGuildCoopTicketUI() {
    }

    private void OnDestroy() {
    }

    void Awake() {
    }

    void Start() {
        // 초기 리스트 잡아주기.
        string strIndex = "_ticket";

        // The prefab is only instantiated when no registered copy exists; otherwise the existing
        // one is re-tagged with this child ID.
        if (m_CUI.GetUI("demong_coop_set_reload(Clone)" + strIndex) == null) {
            GameObject objElement = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/demong_coop_set_reload"));
            m_CUI.AddDynamicUI(objElement.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objElement.name, EChildID.guildCoopTicket);
        } else {
            m_CUI.SetPopupChildID("demong_coop_set_reload(Clone)" + strIndex, EChildID.guildCoopTicket);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // 표시 설정
        ResetDisplay();
    }

    //------------------------------------------------------------------------------
    private void ResetDisplay() {
        // 현재 구매 상황을 표시
        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // With no guild or no co-op data, nothing is redrawn; this check repeats every second
        // through Update.
        cGuild pGuild = pInfo.pGuild;
        if (pGuild == null)
            return;

        cGuild.cGCoop pCoop = pGuild.pGCoop;
        if (pCoop == null)
            return;

        string strIndex = "_ticket";
        // The price comes from the co-op data; both it and the user's cash are shown
        // comma-formatted.
        int iChargeCash = pCoop.GetChargePrice();

        m_CUI.EditUILabelText(m_CUI.SbString("coop_ticket_count", strIndex), m_CUI.SbString(pCoop.iPvpCount.ToString(), "/", pCoop.iPvpMaxCount.ToString()));

        m_CUI.EditUILabelText(m_CUI.SbString("txt_buy_coop_cash_count", strIndex), m_CUI.InsertComma(iChargeCash.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_coop_cash_image552", strIndex), m_CUI.InsertComma(pInfo.GetCash().ToString()));

        // 광고 관련 부분
        m_CUI.ActiveUI(m_CUI.SbString("popup_txt_charge_coop", strIndex), pCoop.iPvpCount == 0, false);

        // t is the time left until the reset date, measured against server time. An ad charge is
        // available when iDateKey is ahead of iUserDateKey or the reset date has passed.
        var t = pCoop.dtResetDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();
        bool isAdsTime = pCoop.iDateKey > pCoop.iUserDateKey || t.TotalSeconds < 0;
        CLanguageControl cLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        m_CUI.ActiveUI(m_CUI.SbString("txt_buy_coop_ads_count", strIndex), !isAdsTime, false);
        m_CUI.ActiveUI(m_CUI.SbString("new_mark_coopticketads", strIndex), isAdsTime, false);
        // The countdown shows t's Hours and Minutes components, each followed by a language text.
        // For example, 2 hours 15 minutes left gives 2, the hour text, 15, the minute text.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_buy_coop_ads_count", strIndex), m_CUI.SbString(t.Hours, cLanguage.GetText(10010732), " ", t.Minutes, cLanguage.GetText(10010733), " ", cLanguage.GetText(10011067)));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_buy_coop_ads", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_buy_coop_ads", strIndex), "playAdsVideo", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("btt_buy_coop_ads", strIndex), CUserInfo.e_AdsType.coop_charge, UIButtonMessage.Trigger.OnClick);
        // The ad button is enabled only while an ad charge is available and the count is below the
        // maximum; its clicks go to m_CUI.playAdsVideo.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_buy_coop_ads", strIndex), isAdsTime && pCoop.iPvpCount < pCoop.iPvpMaxCount);

        // 버튼 부분
        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_buy_coop_cash", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_buy_coop_cash", strIndex), "EH_btn_ChargeCoop", UIButtonMessage.Trigger.OnClick);
        // GoChargeCoop treats any type other than "ads" as a cash purchase.
        m_CUI.SetUIData(m_CUI.SbString("btt_buy_coop_cash", strIndex), "cash", UIButtonMessage.Trigger.OnClick);
        // 캐쉬가 충분하고 최대치 미만일 때 버튼 활성화
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_buy_coop_cash", strIndex), iChargeCash <= pInfo.GetCash() && pCoop.iPvpCount < pCoop.iPvpMaxCount);
    }

    //------------------------------------------------------------------------------
    public override bool Escape() {
        return false;
    }

    //------------------------------------------------------------------------------
    void Update() {
        // The refresh is throttled in UpdatePlayTime, so this call redraws at most once per
        // second.
        UpdatePlayTime();
    }

    //------------------------------------------------------------------------------
    float m_fUpdatePlayTime = 0f;
    public void UpdatePlayTime(bool bForce = false) {
        // m_fUpdatePlayTime holds the next allowed redraw time in unscaled seconds, so the
        // countdown keeps moving even when Time.timeScale is 0. bForce redraws immediately.
        if (m_fUpdatePlayTime < Time.unscaledTime || bForce) {
            m_fUpdatePlayTime = Time.unscaledTime + 1f;

            ResetDisplay();
        }
    }

    //------------------------------------------------------------------------------
    // 코옵 충전
    private void EH_btn_ChargeCoop(object data) {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        // A press within 0.1 unscaled seconds of the last recorded press on the same button is
        // ignored.
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
            return;
        m_CUI.SetUserPressedTime(((GameObject)data).name);

        string strType = (string)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        GoChargeCoop(strType);
    }

    //------------------------------------------------------------------------------
    public void GoChargeCoop(string strType) {
        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild pGuild = pInfo.pGuild;
        if (pGuild == null)
            return;

        cGuild.cGCoop pCoop = pGuild.pGCoop;
        if (pCoop == null)
            return;

        // The same conditions as in ResetDisplay are checked again before sending. Ads use the
        // date-key and reset-time rule; cash needs at least the current price.
        if (strType == "ads") {
            var t = pCoop.dtResetDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();
            bool isAdsTime = pCoop.iDateKey > pCoop.iUserDateKey || t.TotalSeconds < 0;

            if (!isAdsTime)
                return;
        } else { // 캐쉬로 샀을 때
            int iCash = pCoop.GetChargePrice();
            int iMyCash = pInfo.GetCash();
            if (iMyCash < iCash)
                return;
        }

        // 서버로 갔다오고.
        WWWForm form = new WWWForm();
        form.AddField("cmd", "guildcoopcharge");
        form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        // The server distinguishes the two charge types by this field: "0" for ads, "1" for cash.
        form.AddField("type", strType == "ads" ? "0" : "1");
        // Send runs as a coroutine on CWebManager and calls ResponseCoopCharge with the raw
        // response text.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseCoopCharge, false, 81003));

        // 팝업창 지움.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
    }

    //------------------------------------------------------------------------------
    private void ResponseCoopCharge(string data) {
        // The empty popup shown at send time is cleared first, so it goes away on success and on
        // error alike.
        m_CUI.EH_btn_popup_empty();

        var o = SimpleJSON.JSON.Parse(data);
        // If the response holds no entries, these defaults remain and the result code 0 takes the
        // error branch.
        int iResultCode = 0;
        int iPvpCount = 0;
        long lPvpCountDateKey = 0;
        int iChargeCount = 0;
        System.DateTime dtResetDate = System.DateTime.Now;
        int iDateKey = 0;
        int iUserDateKey = 0;

        int iUseCash = 0;

        // Every entry of every array is parsed from string fields, and each overwrites the
        // previous one, so the last entry wins.
        for (int i = 0; i < o.Count; i++) {
            for (int j = 0; j < o[i].Count; j++) {
                // 데이터 교체
                iResultCode = int.Parse((string)o[i][j]["iResultCode"]);

                iPvpCount = int.Parse((string)o[i][j]["iPvpCount"]);
                lPvpCountDateKey = long.Parse((string)o[i][j]["lPvpCountDateKey"]);
                iChargeCount = int.Parse((string)o[i][j]["iChargeCount"]);
                dtResetDate = System.DateTime.Parse((string)o[i][j]["dtResetDate"]);
                iDateKey = int.Parse((string)o[i][j]["iDateKey"]);
                iUserDateKey = int.Parse((string)o[i][j]["iUserDateKey"]);
                iUseCash = int.Parse((string)o[i][j]["iUseCash"]);
            }
        }

        // Only result code 1 is treated as success; any other code shows the error popup.
        if (iResultCode == 1) {
            // 돈 지불 했으니까 연산 처리.
            CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cGuild pGuild = pInfo.pGuild;
            if (pGuild == null)
                return;

            cGuild.cGCoop pCoop = pGuild.pGCoop;
            if (pCoop == null)
                return;

            // The server's values replace the local co-op state instead of being computed on the
            // client.
            pCoop.iPvpCount = iPvpCount;
            pCoop.lPvpCountDateKey = lPvpCountDateKey;
            pCoop.iChargeCount = iChargeCount;
            pCoop.dtResetDate = dtResetDate;
            pCoop.iDateKey = iDateKey;
            pCoop.iUserDateKey = iUserDateKey;
            pInfo.iUseCash = iUseCash;

            // ui 다시그림.
            CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
            CSoundControl cSound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            cSound.Play("fx_Get_item");
            ResetDisplay();

            // If the main co-op screen is open, it is redrawn with UpdatePlayTime(true), bypassing
            // its one-second throttle.
            CChildUI cChild = m_CUI.GetChildUI(EChildID.guildCoop);
            if (cChild != null)
                ((CChildGuildCoopUI)cChild).UpdatePlayTime(true);
        }
        else {
            // 오류시
            CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // The error popup's OK button is linked to m_CUI's RemovePopupUI.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLang.GetText(10006028), null, "RemovePopupUI", m_CUI);
        }
    }
}//class
