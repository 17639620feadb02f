using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


public class CChildOptionUI : CChildUI
{
    private float m_fNewMarkUpdateTime;

    void OnDestroy()
    {
    }

    // Use this for initialization
    void Awake()
    {
    }

    void Start()
    {
        if (m_CUI.GetUI("demong_option_set(Clone)") == null)
        {
            GameObject uiOption = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_option_set"));
            m_CUI.AddDynamicUI(uiOption.transform, "Anchor", string.Empty);

            m_CUI.AddPopupUI(uiOption.name, EChildID.option);
        }

        // close
        m_CUI.EditButtonLinkScript("Btt_close", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // bgm
        m_CUI.EditButtonLinkScript("BGM_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("BGM_Checkbox01", "EH_btn_option_bgm", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("BGM_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("BGM_Checkbox02", "EH_btn_option_bgm", UIButtonMessage.Trigger.OnClick);

        // event
        m_CUI.EditButtonLinkScript("event_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("event_Checkbox01", "EH_btn_option_event", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("event_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("event_Checkbox02", "EH_btn_option_event", UIButtonMessage.Trigger.OnClick);

        // fsx
        m_CUI.EditButtonLinkScript("FXS_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("FXS_Checkbox01", "EH_btn_option_fsx", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("FXS_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("FXS_Checkbox02", "EH_btn_option_fsx", UIButtonMessage.Trigger.OnClick);

        // graphic
        m_CUI.EditButtonLinkScript("graphic_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("graphic_Checkbox01", "EH_btn_option_graphic", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("graphic_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("graphic_Checkbox02", "EH_btn_option_graphic", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("graphic_Checkbox03", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("graphic_Checkbox03", "EH_btn_option_graphic", UIButtonMessage.Trigger.OnClick);

        // control
        m_CUI.EditButtonLinkScript("control_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("control_Checkbox01", "EH_btn_option_control", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("control_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("control_Checkbox02", "EH_btn_option_control", UIButtonMessage.Trigger.OnClick);

        // viblate
        m_CUI.EditButtonLinkScript("Vibration_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Vibration_Checkbox01", "EH_btn_option_vibration", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Vibration_Checkbox02", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Vibration_Checkbox02", "EH_btn_option_vibration", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("text_effect_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("text_effect_Checkbox01", "EH_btn_option_text_effect", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("camera_effect_Checkbox01", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("camera_effect_Checkbox01", "EH_btn_option_camera_effect", UIButtonMessage.Trigger.OnClick);

        // coupon
        m_CUI.EditButtonLinkScript("Btt_coupon", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_coupon", "EH_btn_Coupon", UIButtonMessage.Trigger.OnClick);

        //googleplay logout
        m_CUI.EditButtonLinkScript("Btt_google_logout", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_google_logout", "EH_btn_Logout_GooglePlay", UIButtonMessage.Trigger.OnClick);

        //facebook logout
        m_CUI.EditButtonLinkScript("Btt_facebook_logout", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_facebook_logout", "EH_btn_Logout_Facebook", UIButtonMessage.Trigger.OnClick);

        // restore purchases
        m_CUI.EditButtonLinkScript("Btt_restore", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_restore", "EH_btn_RestorePurChases", UIButtonMessage.Trigger.OnClick);

        // BGM
        COptionControl pControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        // graphic
        switch (pControl.eGraphic)
        {
            case COptionControl.E_GRAPHIC.GRAPHIC_HIGH:
                StartCoroutine(EH_btn_radio("graphic_Checkbox01", "graphic_Checkbox0", 3, 0.02f));
                break;
            case COptionControl.E_GRAPHIC.GRAPHIC_NORMAL:
                StartCoroutine(EH_btn_radio("graphic_Checkbox02", "graphic_Checkbox0", 3, 0.02f));
                break;
            case COptionControl.E_GRAPHIC.GRAPHIC_LOW:
                StartCoroutine(EH_btn_radio("graphic_Checkbox03", "graphic_Checkbox0", 3, 0.02f));
                break;
        }

        if (pControl.eSound == COptionControl.E_SOUND.SOUND_ON)
        {
            StartCoroutine(EH_btn_radio("BGM_Checkbox01", "BGM_Checkbox0", 2, 0.02f));
        }
        else
        {
            StartCoroutine(EH_btn_radio("BGM_Checkbox02", "BGM_Checkbox0", 2, 0.02f));
        }

        // FSX
        if (pControl.eFx == COptionControl.E_FX.FX_ON)
        {
            StartCoroutine(EH_btn_radio("FXS_Checkbox01", "FXS_Checkbox0", 2, 0.02f));
        }
        else
        {
            StartCoroutine(EH_btn_radio("FXS_Checkbox02", "FXS_Checkbox0", 2, 0.02f));
        }

        // event
        if (pControl.eAlaram == COptionControl.E_ALARM.ALARM_ON)
        {
            StartCoroutine(EH_btn_radio("event_Checkbox01", "event_Checkbox0", 2, 0.02f));
        }
        else
        {
            StartCoroutine(EH_btn_radio("event_Checkbox02", "event_Checkbox0", 2, 0.02f));
        }

        // control
        if (pControl.eControl == COptionControl.E_CONTROL.CONTROL_FIX)
        {
            StartCoroutine(EH_btn_radio("control_Checkbox01", "control_Checkbox0", 2, 0.02f));
        }
        else
        {
            StartCoroutine(EH_btn_radio("control_Checkbox02", "control_Checkbox0", 2, 0.02f));
        }

        // Vibration
        if (pControl.eVibrate == COptionControl.E_VIBRATE.VIBRATE_ON)
        {
            StartCoroutine(EH_btn_radio("Vibration_Checkbox01", "Vibration_Checkbox0", 2, 0.02f));
        }
        else
        {
            StartCoroutine(EH_btn_radio("Vibration_Checkbox02", "Vibration_Checkbox0", 2, 0.02f));
        }

		if (pControl.eText == COptionControl.E_TEXT.TEXT_ON)
        {
            StartCoroutine(EH_btn_radio("text_effect_Checkbox01", "text_effect_Checkbox0", 2, 0.02f));
        }
        else
        {
            StartCoroutine(EH_btn_radio("text_effect_Checkbox02", "text_effect_Checkbox0", 2, 0.02f));
        }

		if (pControl.eCameraShake == COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_ON)
        {
            StartCoroutine(EH_btn_radio("camera_effect_Checkbox01", "camera_effect_Checkbox0", 2, 0.02f));
        }
        else
        {
            StartCoroutine(EH_btn_radio("camera_effect_Checkbox02", "camera_effect_Checkbox0", 2, 0.02f));
        }

        // languange
        m_CUI.EditButtonLinkScript("Btt_langage", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_langage", "EH_btn_GoSelectLanguage", UIButtonMessage.Trigger.OnClick);

        // nations
        m_CUI.EditButtonLinkScript("Btt_nations", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_nations", "EH_btn_GoSelectNation", UIButtonMessage.Trigger.OnClick);

        // version
        ResetLanguageLabel();
        m_CUI.EditUILabelText("txt_version", ResourceSwitcher.GetCurrentVersionName());

        // Google Plus 로그인
        SetTextGoogleLogin();

        SetTextFacebookLogin();

        // google plus login icon
        m_CUI.ActiveUI("icon_google", false, false);

        // Game Center login icon
        m_CUI.ActiveUI("icon_gamecenter", false, false);

        m_CUI.ActiveUI("icon_gamecircle", false, false);

        // 출석부
        m_CUI.EditButtonLinkScript("Btt_calendar_menu", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_calendar_menu", "EH_btn_GoDailyCheck", UIButtonMessage.Trigger.OnClick);

        // 수면울보
        m_CUI.EditButtonLinkScript("Btt_sleep_menu", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_sleep_menu", "EH_btn_GoSleepUI", UIButtonMessage.Trigger.OnClick);

        // review
        m_CUI.EditButtonLinkScript("Btt_review_menu", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_review_menu", "EH_btn_review", UIButtonMessage.Trigger.OnClick);

        // cloud save
        m_CUI.EditButtonLinkScript("Btt_cloud_save_menu", CSingletonMono<LoginManager>.newInstance, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_cloud_save_menu", "EH_btn_Cloud", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_cloud_save_menu", LoginManager.e_CloudType.save, UIButtonMessage.Trigger.OnClick);

        // cloud load
        m_CUI.EditButtonLinkScript("Btt_cloud_load_menu", CSingletonMono<LoginManager>.newInstance, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_cloud_load_menu", "EH_btn_Cloud", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("Btt_cloud_load_menu", LoginManager.e_CloudType.load, UIButtonMessage.Trigger.OnClick);

        // NewMark
        RefreshNewMark(true);

        // facebook
        m_CUI.EditButtonLinkScript("Btt_facebook_menu", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_facebook_menu", "EH_btn_facebook", UIButtonMessage.Trigger.OnClick);

        // cafe
        m_CUI.EditButtonLinkScript("Btt_cafe_menu", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_cafe_menu", "EH_btn_cafe", UIButtonMessage.Trigger.OnClick);

        // 각국 카페주소 다르게 아이콘 셋팅
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        stLinkAddress sLinkAddress = pLanguageControl.GetLinkAddress(1, CSingleton<CGlobalUI>.Instance.m_strCountry);
        m_CUI.ActiveUI("Btt_cafe_menu", sLinkAddress.iIndex > 0, false);
        m_CUI.EditUISprite("Background03_cafe", sLinkAddress.strIcon, null);

        switch (CSingleton<CGlobalUI>.Instance.m_strCountry)
        {
            case "JP":
                m_CUI.EditUILabelText("txt_cafe", "Twitter");
                break;
        }

        // mail
        m_CUI.EditButtonLinkScript("Btt_mail_menu", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_mail_menu", "EH_btn_mail", UIButtonMessage.Trigger.OnClick);

        // server
        SelectServerManager sSelect = CSingletonMono<SelectServerManager>.newInstance;
        m_CUI.EditButtonLinkScript("Btt_server", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_server", "EH_btn_GoSelectServerUI", UIButtonMessage.Trigger.OnClick);
        m_CUI.ActiveUI("Btt_server", sSelect.ServerCount() > 1, false);
        ResetServerLabel();

		// 광고
		m_CUI.EditButtonLinkScript("Btt_link_event_menu", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_link_event_menu", "EH_btn_GoEventLinkUI", UIButtonMessage.Trigger.OnClick);

        // 보드게임룰 가이드
        m_CUI.EditButtonLinkScript("Btt_guide", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_guide", "EH_btn_GoHelp", UIButtonMessage.Trigger.OnClick);

		// Privacy Panel
		m_CUI.ActiveUI("Btt_privacy_menu", pControl.isEuropeanUnion(), false);
		m_CUI.EditButtonLinkScript("Btt_privacy_menu", CSingletonMono<CGamePlayUI>.Instance, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_privacy_menu", "EH_btn_Privacy_Panel", UIButtonMessage.Trigger.OnClick);

        // 게임만화보기
        m_CUI.EditButtonLinkScript("Btt_comic_menu", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_comic_menu", "EH_btn_GoComic", UIButtonMessage.Trigger.OnClick);

        // Update
        m_CUI.ActiveUI("Btt_Update", false, false);

        string[] strCurVersionDatas = ResourceSwitcher.GetCurrentVersionName().Split('.');
        string[] strVersionDatas = ResourceSwitcher.GetServerVersionName().Split('.');
        if (strVersionDatas.Length == 3 && strCurVersionDatas.Length == 3)
        {
            int iServerMajor = int.Parse(strVersionDatas[0]);
            int iServerMinor = int.Parse(strVersionDatas[1]);
            int iServerBugFix = int.Parse(strVersionDatas[2]);

            int iClientMajor = int.Parse(strCurVersionDatas[0]);
            int iClientMinor = int.Parse(strCurVersionDatas[1]);
            int iClientBugFix = int.Parse(strCurVersionDatas[2]);
            
            int iServerVersion = iServerMajor * 10000 + iServerMinor * 100 + iServerBugFix;
            int iClientVersion = iClientMajor * 10000 + iClientMinor * 100 + iClientBugFix;
           
            m_CUI.EditUILabelText("txt_s_Version", m_CUI.SbString(new object[] { "Ver. ", ResourceSwitcher.GetServerVersionName() }));
            m_CUI.ActiveUI("Btt_Update", iServerVersion > iClientVersion, false);
            m_CUI.EditButtonLinkScript("Btt_Update", m_CUI, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction("Btt_Update", "OpenStore", UIButtonMessage.Trigger.OnClick);
        }
	}

    public void ResetServerLabel()
    {
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        
        // 서버 레이블 셋팅
        SelectServerManager pSelect = CSingletonMono<SelectServerManager>.newInstance;
        stServerInfo sCurServer = pSelect.GetCurrentServer();
        m_CUI.EditUILabelText("Label_current_server", m_CUI.SbString(new object[] { pLanguageControl.GetText(32000001), "\n(", pLanguageControl.GetText(sCurServer.iNameCode), ")" }));
    }

    public void ResetLanguageLabel()
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        switch (pOptionControl.eLang)
        {
            case COptionControl.E_LANG.LANG_ENG: m_CUI.EditUILabelText("txt_flag", 31900049); break;
            case COptionControl.E_LANG.LANG_KOR: m_CUI.EditUILabelText("txt_flag", 31900051); break;
            case COptionControl.E_LANG.LANG_JAP: m_CUI.EditUILabelText("txt_flag", 31900050); break;
            case COptionControl.E_LANG.LANG_CHI: m_CUI.EditUILabelText("txt_flag", 31900054); break;
            case COptionControl.E_LANG.LANG_THA: m_CUI.EditUILabelText("txt_flag", 31900053); break;
            case COptionControl.E_LANG.LANG_FRA: m_CUI.EditUILabelText("txt_flag", 31900058); break;
            case COptionControl.E_LANG.LANG_RUS: m_CUI.EditUILabelText("txt_flag", 31900059); break;
            case COptionControl.E_LANG.LANG_GER: m_CUI.EditUILabelText("txt_flag", 31900060); break;
            case COptionControl.E_LANG.LANG_IND: m_CUI.EditUILabelText("txt_flag", 31900057); break;
            case COptionControl.E_LANG.LANG_TAI: m_CUI.EditUILabelText("txt_flag", 31900055); break;
            case COptionControl.E_LANG.LANG_ESP: m_CUI.EditUILabelText("txt_flag", 31900052); break;
            case COptionControl.E_LANG.LANG_POR: m_CUI.EditUILabelText("txt_flag", 31900056); break;
            case COptionControl.E_LANG.LANG_ITA: m_CUI.EditUILabelText("txt_flag", 32100062); break;
            case COptionControl.E_LANG.LANG_VTN: m_CUI.EditUILabelText("txt_flag", 32100063); break;
            case COptionControl.E_LANG.LANG_ARB: m_CUI.EditUILabelText("txt_flag", 32100064); break;
        }
    }

    // facebook
    void EH_btn_facebook()
    {
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        Application.OpenURL(pLanguageControl.GetLinkAddress(0, CSingleton<CGlobalUI>.Instance.m_strCountry).strAddress);
    }

    // 네이버카페
    void EH_btn_cafe()
    {
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        Application.OpenURL(pLanguageControl.GetLinkAddress(1, CSingleton<CGlobalUI>.Instance.m_strCountry).strAddress);
    }

    // email
    void EH_btn_mail()
    {
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        SelectServerManager pSelect = CSingletonMono<SelectServerManager>.newInstance;
        stServerInfo sCurServer = pSelect.GetCurrentServer();

         string adminCountry = "CA,US,PH";
         string email = "support@mail.example";

        if (CSingleton<CGlobalUI>.Instance.m_strCountry == "JP")
        {
            email = "support.jp@mail.example";
        }
        else if (adminCountry.Contains(CSingleton<CGlobalUI>.Instance.m_strCountry))
        {
            email = "support.na@mail.example";
        }
        string subject = EscapeURL(pLanguageControl.GetText(32100010));
        string body = EscapeURL(pLanguageControl.GetText(32100011) +
            "\n\n\n\n_________________________" +
            "\nUID: " + CSingleton<CClient>.Instance.pUser.lUserSeq +
            "\nNick: " + CSingleton<CClient>.Instance.pUser.pUserInfo.strName +
            "\nServer: " + pLanguageControl.GetText(sCurServer.iNameCode) +
            "\ndeviceName: " + SystemInfo.deviceName +
            "\ndeviceType: " + SystemInfo.deviceType +
            "\ngraphicsDeviceName: " + SystemInfo.graphicsDeviceName +
            "\ngraphicsMemorySize: " + SystemInfo.graphicsMemorySize +
            "\noperatingSystem: " + SystemInfo.operatingSystem +
            "\nprocessorCount: " + SystemInfo.processorCount +
            "\nprocessorType: " + SystemInfo.processorType +
            "\nsystemMemorySize: " + SystemInfo.systemMemorySize +
            "\n_________________________");

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    void EH_btn_review()
    {
        Application.OpenURL("market://details?id=" + CDefine.APP_PACKAGE_NAME);

        CSingleton<CClient>.Instance.TrackEvent("ETC", "Review", string.Empty, string.Empty, 1);
    }

    public void SetTextGoogleLogin()
    {
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated() ||
            false == string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudEmail) ||
            false == string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudGameID))
        {
            m_CUI.EditUILabelText("Label_login_google", pLanguageControl.GetText(10000103));    //로그아웃
        }
        else
        {
            m_CUI.EditUILabelText("Label_login_google", pLanguageControl.GetText(10000286));    //로그인
        }
    }

    public void SetTextFacebookLogin()
    {
        if (CSingletonMono<FacebookManager2>.newInstance.IsLogin())
        {
            m_CUI.EditUILabelText("Label_login_facebook", 10000103);    //로그아웃
        }
        else
        {
            m_CUI.EditUILabelText("Label_login_facebook", 10000286);    //로그인
        }
    }

    public IEnumerator DelaySetTextFacebookLogin(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        if (CSingletonMono<FacebookManager2>.newInstance.IsLogin())
        {
            m_CUI.EditUILabelText("Label_login_facebook", 10000103);    //로그아웃
        }
        else
        {
            m_CUI.EditUILabelText("Label_login_facebook", 10000286);    //로그인
        }
    }

    public override bool Escape()
    {
        if (m_CUI.IsExistPopUIName("popup_notice(Clone)"))
        {
            m_CUI.EH_btn_Notice_close();
            return true;
        }

        return false;
    }

    void Update()
    {
        RefreshNewMark();
    }


    IEnumerator EH_btn_radio(string objecName, string objectNameHeader, short optionLength, float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        bool bUIChecked = m_CUI.GetUICheckbox(objecName);  // button 상태 
        short ssCheckCount = 0;

        for (int i = 1; i <= optionLength; i++)
        {
            string strData = m_CUI.SbString(new object[] { objectNameHeader, i });
            if (bUIChecked && (objecName != strData))
            {
                m_CUI.SetUICheckbox(strData, false, false);
            }

            if (m_CUI.GetUICheckbox(strData))
                ++ssCheckCount;

            m_CUI.SetUICheckboxTweenTime(strData, 0.2f);
        }

        if (ssCheckCount == 0)
            m_CUI.SetUICheckbox(objecName, true, false);
    }

    void EH_btn_option_value(string objectName)
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        switch (objectName)
        {
            case "graphic_Checkbox01":
                pOptionControl.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_HIGH;
                pOptionControl.SetGraphic();
                break;
            case "graphic_Checkbox02":
                pOptionControl.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_NORMAL;
                pOptionControl.SetGraphic();
                break;
            case "graphic_Checkbox03":
                pOptionControl.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_LOW;
                pOptionControl.SetGraphic();
                break;

            case "BGM_Checkbox01":
                if (pOptionControl.eSound == COptionControl.E_SOUND.SOUND_OFF)
                {
                    pOptionControl.eSound = COptionControl.E_SOUND.SOUND_ON;
                    pOptionControl.SetSound();
                }
                else if (pOptionControl.eSound == COptionControl.E_SOUND.SOUND_ON)
                {
                    pOptionControl.eSound = COptionControl.E_SOUND.SOUND_OFF;
                    pOptionControl.SetSound();
                }

                break;
            case "BGM_Checkbox02":
                pOptionControl.eSound = COptionControl.E_SOUND.SOUND_OFF;
                pOptionControl.SetSound();

                pOptionControl.eFx = COptionControl.E_FX.FX_OFF;

#if (UNITY_ANDROID && UNITY_5) && !(UNITY_4_6 || UNITY_4_7)
                AndroidManager.Instance.requestSetFX(pOptionControl.eFx == COptionControl.E_FX.FX_ON ? "true" : "false");
#endif

                pOptionControl.SetFX();
                break;
            case "FXS_Checkbox01":
                if (pOptionControl.eFx == COptionControl.E_FX.FX_ON)
                {
                    pOptionControl.eFx = COptionControl.E_FX.FX_OFF;
#if (UNITY_ANDROID && UNITY_5) && !(UNITY_4_6 || UNITY_4_7)
                        AndroidManager.Instance.requestSetFX(pOptionControl.eFx == COptionControl.E_FX.FX_ON ? "true" : "false");
#endif
                    pOptionControl.SetFX();
                }
                else
                {
                    pOptionControl.eFx = COptionControl.E_FX.FX_ON;
#if (UNITY_ANDROID && UNITY_5) && !(UNITY_4_6 || UNITY_4_7)
                        AndroidManager.Instance.requestSetFX(pOptionControl.eFx == COptionControl.E_FX.FX_ON ? "true" : "false");
#endif
                    pOptionControl.SetFX();
                }

                break;
            case "FXS_Checkbox02":
                pOptionControl.eFx = COptionControl.E_FX.FX_OFF;
#if (UNITY_ANDROID && UNITY_5) && !(UNITY_4_6 || UNITY_4_7)
                    AndroidManager.Instance.requestSetFX(pOptionControl.eFx == COptionControl.E_FX.FX_ON ? "true" : "false");
#endif

                pOptionControl.SetFX();
                break;
            case "event_Checkbox01":
                if (pOptionControl.eAlaram == COptionControl.E_ALARM.ALARM_OFF)
                {
                    pOptionControl.eAlaram = COptionControl.E_ALARM.ALARM_ON;

                    CSingletonMono<CWebManager>.Instance.RequestHotTimeAlarm();
                }
                else if (pOptionControl.eAlaram == COptionControl.E_ALARM.ALARM_ON)
                {
                    pOptionControl.eAlaram = COptionControl.E_ALARM.ALARM_OFF;
                    AndroidManager.Instance.ClearAlarm();
                }

                pOptionControl.SetAlarm();

                break;
            case "event_Checkbox02":
                pOptionControl.eAlaram = COptionControl.E_ALARM.ALARM_OFF;
                pOptionControl.SetAlarm();
                break;
            case "control_Checkbox01":
                pOptionControl.eControl = COptionControl.E_CONTROL.CONTROL_FIX;
                break;
            case "control_Checkbox02":
                pOptionControl.eControl = COptionControl.E_CONTROL.CONTROL_FREE;
                break;
            case "Vibration_Checkbox01":
                if (pOptionControl.eVibrate == COptionControl.E_VIBRATE.VIBRATE_OFF)
                {
                    pOptionControl.eVibrate = COptionControl.E_VIBRATE.VIBRATE_ON;
                }
                else if (pOptionControl.eVibrate == COptionControl.E_VIBRATE.VIBRATE_ON)
                {
                    pOptionControl.eVibrate = COptionControl.E_VIBRATE.VIBRATE_OFF;
                }
                break;
            case "Vibration_Checkbox02":
                pOptionControl.eVibrate = COptionControl.E_VIBRATE.VIBRATE_OFF;
                break;
            case "text_effect_Checkbox01":
                if (pOptionControl.eText == COptionControl.E_TEXT.TEXT_OFF)
                {
                    pOptionControl.eText = COptionControl.E_TEXT.TEXT_ON;
                }
                else if (pOptionControl.eText == COptionControl.E_TEXT.TEXT_ON)
                {
                    pOptionControl.eText = COptionControl.E_TEXT.TEXT_OFF;
                }
                break;
            case "camera_effect_Checkbox01":
                if (pOptionControl.eCameraShake == COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_OFF)
                {
                    pOptionControl.eCameraShake = COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_ON;
                }
                else if (pOptionControl.eCameraShake == COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_ON)
                {
                    pOptionControl.eCameraShake = COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_OFF;
                }
                break;
        }
        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    void EH_btn_option_graphic(object data)
    {
        StartCoroutine(EH_btn_radio(((GameObject)data).name, "graphic_Checkbox0", 3, 0.02f));
        EH_btn_option_value(((GameObject)data).name);
    }

    void EH_btn_option_bgm(object data)
    {
        EH_btn_option_value(((GameObject)data).name);
        var pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        if (pOption.eSound == COptionControl.E_SOUND.SOUND_ON)
        {
            StartCoroutine(EH_btn_radio(((GameObject)data).name, "BGM_Checkbox0", 2, 0.02f));
        }
    }

    void EH_btn_option_fsx(object data)
    {
        EH_btn_option_value(((GameObject)data).name);
        var pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL); ;
        if (pOption.eFx == COptionControl.E_FX.FX_ON)
        {
            StartCoroutine(EH_btn_radio(((GameObject)data).name, "FXS_Checkbox0", 2, 0.02f));
        }
    }

    void EH_btn_option_event(object data)
    {
        EH_btn_option_value(((GameObject)data).name);
        var pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        if (pOption.eAlaram == COptionControl.E_ALARM.ALARM_ON)
        {
            StartCoroutine(EH_btn_radio(((GameObject)data).name, "event_Checkbox0", 2, 0.2f));
        }
    }

    void EH_btn_option_battle(object data)
    {
        StartCoroutine(EH_btn_radio(((GameObject)data).name, "invite_Checkbox0", 2, 0.2f));
        EH_btn_option_value(((GameObject)data).name);
    }

    void EH_btn_option_control(object data)
    {
        StartCoroutine(EH_btn_radio(((GameObject)data).name, "control_Checkbox0", 2, 0.2f));
        EH_btn_option_value(((GameObject)data).name);
    }

    void EH_btn_option_vibration(object data)
    {
        EH_btn_option_value(((GameObject)data).name);
        var pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        if (pOption.eVibrate == COptionControl.E_VIBRATE.VIBRATE_ON)
        {
            StartCoroutine(EH_btn_radio(((GameObject)data).name, "Vibration_Checkbox0", 2, 0.2f));
        }
    }

    void EH_btn_option_text_effect(object data)
    {
        EH_btn_option_value(((GameObject)data).name);
        var pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        if (pOption.eText == COptionControl.E_TEXT.TEXT_ON)
        {
            StartCoroutine(EH_btn_radio(((GameObject)data).name, "text_effect_Checkbox0", 2, 0.2f));
        }
    }

    void EH_btn_option_camera_effect(object data)
    {
        EH_btn_option_value(((GameObject)data).name);
        var pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		if (pOption.eCameraShake == COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_ON)
        {
            StartCoroutine(EH_btn_radio(((GameObject)data).name, "camera_effect_Checkbox01", 2, 0.2f));
        }
    }

    void EH_btn_Coupon()
    {
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Coupon.showCouponDialog(true);
    }
	
	void EH_btn_CouponInput()
    {
    }

    void EH_btn_Logout_GooglePlay()
    {
        if (false == CSingletonMono<LoginManager>.newInstance.EH_btn_Login_GooglePlay(LoginManager.e_GoogleLogin.option))
            return;

        
        CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(pLanguage.GetText(10006023), null, "onLogoutGoogle", "RemovePopupUI", this, m_CUI, m_CUI, null);
    }

    void EH_btn_Logout_Facebook()
    {
        if (CSingletonMono<FacebookManager2>.newInstance.GoLogin() == false)
            return;

        

        CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(pLanguage.GetText(10006023), null, "onLogoutFacebook", "RemovePopupUI", this, m_CUI, m_CUI, null);
    }


    void onLogoutGoogle()
    {
        CSingleton<CFileControl>.Instance.onLogoutGoogle();
    }

    void onLogoutFacebook()
    {
        CSingleton<CFileControl>.Instance.onLogoutFacebook();
    }


    void onLogoutGuest()    //guest
    {
        m_CUI.RemovePopupUI("popup_set_ok_no(Clone)", true);

        CSingleton<CFileControl>.Instance.eLoginType = CFileControl.e_LoginType.none;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CSingleton<CFileControl>.Instance.bExistSaveData = false;

        CSingleton<CClient>.Instance.pUser.AdminReset();

        
        CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguage.GetText(10006024), "kakaoLogout", "ReStartGame", m_CUI);
    }

    void EH_btn_RestorePurChases()
    {
        BillingManager.Instance.CheckPurchase(System.Guid.NewGuid());
    }

    public void BuyAfterProcess(stShopPrice sShopPrice)
    {
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        m_CUI.EditUILabelText("shop_gold_count", m_CUI.InsertAlphabet(CSingleton<CClient>.Instance.pUser.pUserInfo.biGold.ToString(), 0, false));
        m_CUI.EditUILabelText("shop_ruby_count", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash().ToString()));
        m_CUI.RemovePopupUI("popup_buy_item_Panel(Clone)", true);

        CLanguageControl pLanguageControl = ((CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));

        if (sShopPrice.eEtcType == stShopPrice.e_EtcType.limited)
        {
            var pItemControl = ((CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL));
            var sItemChaInfo = pItemControl.GetItemChaInfo(sShopPrice.lstItem[0].iItemIndex);

            string strText = m_CUI.SbString(
                new object[] {
						pLanguageControl.GetText(10007027), "\n\n",
						pLanguageControl.GetText(sShopPrice.iCodeName).Replace("[value]", pLanguageControl.GetText(sItemChaInfo.iCodeName))
				}
                );

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strText, 0, "RemovePopupUI", m_CUI);
        }
        else
        {
            string strText = m_CUI.SbString(
                new object[] {
						pLanguageControl.GetText(10007027), "\n\n",
						pLanguageControl.GetText(sShopPrice.iCodeName)
				}
                );

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strText, 0, "RemovePopupUI", m_CUI);
        }
    }

    public void RefreshNewMark(bool bForce = false)
    {
        if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce)
        {
            m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

            // 출석부
            DateTime today = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            int iTodayKey = int.Parse(today.ToString("yyyyMMdd"));
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            if(m_CUI.GetParentActiveUI("new_mark_calendar_menu"))
                m_CUI.ActiveUI("new_mark_calendar_menu", pUserInfo.iDateKey < iTodayKey, false);
        }
    }
}
