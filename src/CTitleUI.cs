/*
 * Runs the title screen: it starts the ad and analytics plugins, waits in Update until every
 * table, file and web loader reports ready, and then does a one-time repair pass over the saved
 * user. Once storage permission is granted and save data exists, it logs in or reuses the stored
 * user sequence and sends the user-info, friend and guild requests. The first successful
 * ResponseUserInfo sends a forced data-load request. Its response sets m_bCheckLoadMainEnter, so
 * the next ResponseUserInfo goes straight to load_main_enter. Pressing play then runs NextScene,
 * which sets up a first-time account, saves and opens either the opening or the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Advertisements;
using IgaworksUnityAOS;
using System;
using System.Xml;

public class CTitleUI : CUI
{
    /// <summary>
    /// Set only by ResponseForceLoad, whether or not the load succeeded. Once true,
    /// ResponseUserInfo stops asking for a forced load and shows the play button instead. Update
    /// then also calls load_main_enter once the logger and friend info arrive.
    /// </summary>
    private bool m_bCheckLoadMainEnter = false;
    /// <summary>
    /// Keeps the Update path from calling load_main_enter more than once.
    /// </summary>
    private bool m_bGoLoadMainEnter = false;
    /// <summary>
    /// Moves from LOADWAIT to MAINENTERWAIT when Update first sees save data, and to COMPLETE in
    /// load_main_enter. Only the LOADWAIT check in Update reads it.
    /// </summary>
    private E_TITLE_STATE m_eState = E_TITLE_STATE.LOADWAIT;
    /// <summary>
    /// Gates the one-time repair pass in Update. SetTapjoyAppLaunch(false) lets that pass run again
    /// on a later frame.
    /// </summary>
    private bool m_bTapjoyAppLaunch = false;

    public CTitleUI()
        : base()
    {
    }

    /// <summary>The title screen of the running scene, or null outside the title.</summary>
    public static CTitleUI Instance
    {
        // Searches the loaded scene objects on every access, so callers that use it often should
        // keep the result.
        get { return (CTitleUI)UnityEngine.Object.FindObjectOfType(typeof(CTitleUI)); }
    }

    void OnDestroy()
    {
        // Passes teardown to the CUI base class, which owns the shared UI lists.
        baseOnDestroy();
    }

    void Awake()
    {
        // Unity Ads, AdColony and AppLovin are set up on every Awake, before any UI work, so ads
        // can preload while the title waits.
        string appID = "YOUR_UNITY_ADS_GAME_ID";    //Unity Ads 접속 고유값
        Advertisement.Initialize(appID, false);

        AdColony.Configure(ResourceSwitcher.GetCurrentVersionName(), "YOUR_ADCOLONY_APP_ID", new string[] { CDefine.ADCOLONY_ZONE_ID });
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        AppLovin.PreloadInterstitial();

        CSingleton<CClient>.Instance.TrackEvent("ETC", "GameExcute", string.Empty, string.Empty);
        // The flag lives on the CGlobalUI singleton rather than on this component. The
        // LoginComplete event is therefore tracked only the first time a title screen wakes while
        // that flag stays false, even if the scene loads again.
        if (CSingleton<CGlobalUI>.Instance.bTitleInitPlugin == false)
        {
            CSingleton<CGlobalUI>.Instance.bTitleInitPlugin = true;
            CSingleton<CClient>.Instance.TrackEvent("ETC", "LoginComplete", CSingleton<CFileControl>.Instance.eLoginType.ToString(), string.Empty);
        }

        // The scene name and game state must be set before CClient.Init and InitUI, since both run
        // against the current screen.
        m_strThisScene = CDefine.strSceneTitle;  //이 화면의 타입 지정
        CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATS_TITLE;
        CSingleton<CClient>.Instance.Init();  //초기화
        InitUI();  //UI초기화(List에 넣고 전부 꺼두기
        Init3DUI();
        // Play, language, cloud and more stay hidden until load_main_enter shows play, language
        // and cloud after the server data has loaded.
        ActiveUI("opening_text", false);
        ActiveUI("Btt_play", false);
        ActiveUI("Btt_langage", false);
        ActiveUI("Btt_cloud", false);
        ActiveUI("Btt_more", false);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty();
        var pOption = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
        // Exactly one background is shown: Korean uses title_bg, Japanese uses title_bg_jap, and
        // every other language shares title_bg_eng. ResetLanguageLabel repeats the same choice.
        ActiveUI("title_bg", pOption.eLang == COptionControl.E_LANG.LANG_KOR);
        ActiveUI("title_bg_jap", pOption.eLang == COptionControl.E_LANG.LANG_JAP);
        ActiveUI("title_bg_eng",!(pOption.eLang == COptionControl.E_LANG.LANG_KOR || pOption.eLang == COptionControl.E_LANG.LANG_JAP));

        // Chinese and the LANG_TAI language reuse the shared background but swap in a different
        // sprite. Every other language goes back to the default sprite.
        if (pOption.eLang == COptionControl.E_LANG.LANG_CHI || pOption.eLang == COptionControl.E_LANG.LANG_TAI)
        {
            EditUISprite("title_bg_eng", "title_china");
        }
        else
        {
            EditUISprite("title_bg_eng", "Title_eng");
        }

        ActiveUI("CFXM3_Snow_game", false);

    }

    void Start()
    {
        // Keeps the device awake during the long wait for loads and network replies.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Application.targetFrameRate = 60;

        EditUILabelText("txt_Version", SbString("Ver. ", ResourceSwitcher.GetCurrentVersionName()));
        EditButtonLinkScript("Btt_langage", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_langage", "EH_btn_GoSelectLanguage", UIButtonMessage.Trigger.OnClick);
        ResetLanguageLabel();

        // The cloud button is linked to the LoginManager singleton rather than to this screen. Its
        // click data is the load cloud type, so EH_btn_Cloud runs a cloud load from the title.
        EditButtonLinkScript("Btt_cloud", CSingletonMono<LoginManager>.newInstance, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_cloud", "EH_btn_Cloud", UIButtonMessage.Trigger.OnClick);
        SetUIData("Btt_cloud", LoginManager.e_CloudType.load, UIButtonMessage.Trigger.OnClick);

        EditButtonLinkScript("Btt_more", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_more", "EH_btn_more", UIButtonMessage.Trigger.OnClick);

        ActiveUI("button_set", false);
        ActiveUI("Btt_Update", false);
        // Each version string is split on dots. The check runs only when both split into exactly
        // three parts. Any part that is not a number makes int.Parse throw here.
        string[] strCVersion = ResourceSwitcher.GetCurrentVersionName().Split('.');
        string[] strSVersion = ResourceSwitcher.GetServerVersionName().Split('.');
        if (strSVersion.Length == 3 && strCVersion.Length == 3)
        {
            var iServerMajor = int.Parse(strSVersion[0]);
            var iServerMinor = int.Parse(strSVersion[1]);
            var iServerBuild = int.Parse(strSVersion[2]);

            var iClientMajor = int.Parse(strCVersion[0]);
            var iClientMinor = int.Parse(strCVersion[1]);
            var iClientBuild = int.Parse(strCVersion[2]);

            // Packs major, minor and build into one number. For example, server 1.3.0 gives 10300
            // and client 1.2.3 gives 10203, so the update button shows. The order holds only while
            // minor and build stay below 100.
            int iServerVersion = iServerMajor * 10000 + iServerMinor * 100 + iServerBuild;
            int iClientVersion = iClientMajor * 10000 + iClientMinor * 100 + iClientBuild;

            EditUILabelText("txt_s_Version", SbString("Ver. ", ResourceSwitcher.GetServerVersionName()));
            ActiveUI("Btt_Update", iServerVersion > iClientVersion);
            EditButtonLinkScript("Btt_Update", this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction("Btt_Update", "OpenStore", UIButtonMessage.Trigger.OnClick);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        base.OnApplicationPause(pauseStatus);
        // Runs on resume, such as after the user returns from the system settings page that
        // requestGotoSetting opened.
        if (pauseStatus == false)
        {
            string strResult = AndroidManager.Instance.IsPermissionStorage();
            if (strResult == "YES")
            {
                // Paths and storage are checked again only when the permission popup was open,
                // meaning the grant came through settings. Removing the popup and setting the flag
                // then lets Update move past its permission gate.
                if (GetUI("popup_set_permission(Clone)") != null)
                {
                    CSingleton<CFileControl>.Instance.CheckFilePath();
                    CSingleton<CFileControl>.Instance.CheckPermissionStorage();
                }
                RemoveDynamicUI("popup_set_permission(Clone)");
                m_bCheckPermissionStorage = true;
            }
        }
    }
    public void ResetLanguageLabel()
    {
        var pOption = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
        // Writes the localized name of the current language into the flag label, using a fixed
        // text id for each language. A language with no case leaves the label unchanged.
        switch (pOption.eLang)
        {
            case COptionControl.E_LANG.LANG_ENG:
                EditUILabelText("Label_flag", 31900049);
                break;
            case COptionControl.E_LANG.LANG_KOR:
                EditUILabelText("Label_flag", 31900051);
                break;
            case COptionControl.E_LANG.LANG_JAP:
                EditUILabelText("Label_flag", 31900050);
                break;
            case COptionControl.E_LANG.LANG_CHI:
                EditUILabelText("Label_flag", 31900054);
                break;
            case COptionControl.E_LANG.LANG_THA:
                EditUILabelText("Label_flag", 31900053);
                break;
            case COptionControl.E_LANG.LANG_FRA:
                EditUILabelText("Label_flag", 31900058);
                break;
            case COptionControl.E_LANG.LANG_RUS:
                EditUILabelText("Label_flag", 31900059);
                break;
            case COptionControl.E_LANG.LANG_GER:
                EditUILabelText("Label_flag", 31900060);
                break;
            case COptionControl.E_LANG.LANG_IND:
                EditUILabelText("Label_flag", 31900057);
                break;
            case COptionControl.E_LANG.LANG_TAI:
                EditUILabelText("Label_flag", 31900055);
                break;
            case COptionControl.E_LANG.LANG_ESP:
                EditUILabelText("Label_flag", 31900052);
                break;
            case COptionControl.E_LANG.LANG_POR:
                EditUILabelText("Label_flag", 31900056);
                break;
            case COptionControl.E_LANG.LANG_ITA:
                EditUILabelText("Label_flag", 32100062);
                break;
            case COptionControl.E_LANG.LANG_VTN:
                EditUILabelText("Label_flag", 32100063);
                break;
            case COptionControl.E_LANG.LANG_ARB:
                EditUILabelText("Label_flag", 32100064);
                break;

        }

        // Repeats the background choice from Awake, so a change of language updates the background
        // as well as the label.
        ActiveUI("title_bg", pOption.eLang == COptionControl.E_LANG.LANG_KOR);
        ActiveUI("title_bg_jap", pOption.eLang == COptionControl.E_LANG.LANG_JAP);
        ActiveUI("title_bg_eng", !(pOption.eLang == COptionControl.E_LANG.LANG_KOR || pOption.eLang == COptionControl.E_LANG.LANG_JAP));

        if (pOption.eLang == COptionControl.E_LANG.LANG_CHI || pOption.eLang == COptionControl.E_LANG.LANG_TAI)
        {
            EditUISprite("title_bg_eng", "title_china");
        }
        else
        {
            EditUISprite("title_bg_eng", "Title_eng");
        }
    }

    void EH_btn_more()
    {
        Application.OpenURL("market://search?q=calmetro");
    }

    /// <summary>
    /// Expects a message split by '|' with at least three parts. The first part is the package name
    /// and the third is the campaign state, and the second is ignored. For example, "a.b|x|valid"
    /// grants a reward for a.b.
    /// </summary>
    void onLaunchForPackage(string strMessage)
    {
        if (string.IsNullOrEmpty(strMessage))
            return;

        string[] strParam = strMessage.Split(new char[] { '|' });
        if (strParam == null)
            return;

        if (strParam.Length < 3)
            return;

        string package_name = strParam[0];
        string campaign_state = strParam[2];

        if (campaign_state == "valid")
        {
            // The existence check keeps each package from being rewarded twice.
            bool bResult = CSingleton<CClient>.Instance.pUser.pUserInfo.ExistAddInstallAppReward(package_name);
            if (bResult == false)
                CSingleton<CClient>.Instance.pUser.pUserInfo.AddInstallAppReward(package_name);
        }
    }

    void EH_btn_GoUpdate()
    {
        Application.OpenURL("market://details?id=" + CDefine.APP_PACKAGE_NAME);
    }

    public void EscProcess()
    {
        // Escape first closes an open quit panel. Otherwise the quit panel opens only when
        // ExistProcessEscape reports that nothing else handled the key.
        if (IsExistPopUIName("popup_quit_Panel(Clone)"))
        {
            RemoveQuitPanel();
            return;
        }
        if (ExistProcessEscape() == false)
        {
            OpenQuit();
        }
    }

    void Update()
    {
        // The client and UI still update on every frame, even while loading. This lets the loaders
        // listed below make progress.
        CSingleton<CClient>.Instance.Update();
        UpdateUI();

        // All six loaders must report complete before anything else runs. Until then the popup is
        // cleared on every frame and the method returns early.
        if (CSingleton<CClient>.Instance.IsLoadDefaultSettingComplete() == false ||
        CSingleton<CClient>.Instance.IsControlLoadComplete() == false ||
        CSingleton<CClient>.Instance.IsFileLoadComplete() == false ||
        CSingleton<CRandomTable>.Instance.CompleteLoad() == false ||
        CSingleton<Table.CTableForbiddenNames>.Instance.CompleteLoad() == false ||
        CSingletonMono<CWebManager>.Instance.CompleteLoad() == false)
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty();
            return;
        }

        // Runs once after loading, before login: it registers quests and runs the save-data checks
        // on the local user, then requests the hot-time alarm and recalculates equipment
        // materials.
        if (m_bTapjoyAppLaunch == false)
        {
            m_bTapjoyAppLaunch = true;

            CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            pInfo.QuestProcessRegist();
            pInfo.CheckLostItem();
            pInfo.CheckLostRelric();
            pInfo.CheckMailRecover();
            pInfo.CheckUserReserveClear();
            pInfo.CheckQuestSigund7Star();
            CSingletonMono<CWebManager>.Instance.RequestHotTimeAlarm();
            var pItem = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
            pItem.CalcEquipMaterial();
            pInfo.CheckDiceBug();
            pInfo.Check20191128();
            
            // Raises each character's grade from its skill power. The azit entry and null slots
            // are skipped.
            for (int i = 0; i < pInfo.lstCharacter.Count; ++i)
            {
                CCharacter pCharacter = pInfo.lstCharacter[i];
                if (pCharacter == null)
                    continue;

                if (pCharacter.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
                    continue;

                pInfo.AddSkin(pCharacter.iCharacterIndex, 0);
                // Checks grades 1 to 6. When total skill power at grade gi is 40 or more, the
                // character is raised to at least gi+1, and grades are never lowered. For example,
                // btGrade 2 with power 45 at grade 3 becomes 4. Grade 7 is the highest this loop
                // can reach.
                for (byte gi = 1; gi < 7; ++gi)
                {
                    int iAllPower = pCharacter.GetGradeAllSkillPower(gi);
                    if (iAllPower >= 40)
                    {
                        byte bNextGrade = (byte)(gi + 1);
                        if (pCharacter.btGrade < bNextGrade)
                            pCharacter.btGrade = bNextGrade;
                    }
                }
                // Reports the final star grade so star-character quests stay in step with the
                // grade just corrected.
                pInfo.QuestProcess(CQuestControl.e_Action.starCharacter, pCharacter.btGrade, 0, pCharacter.iCharacterIndex);
            }
        }

        // The permission check runs only once. "YES" opens the gate. "NO" shows a message and asks
        // the system again after one second. "NO_RATIONALE" shows a popup that either opens
        // settings or quits. With any other answer the gate stays closed.
        if (m_bRequestPermissionStorage == false)
        {
            m_bRequestPermissionStorage = true;
            string strResult = AndroidManager.Instance.IsPermissionStorage();
            if (strResult == "YES")
            {
                m_bCheckPermissionStorage = true;
            }
            else if (strResult == "NO")
            {
                var pSystemmessage = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL) as CSystemMessageControl;
                var pLang = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
                pSystemmessage.Add(E_SYS_MESSAGE.centerItem, 3f, pLang.GetText(31900061), 0f);
                StartCoroutine(requestCheckPermissionStorage(1f));
            }
            else if (strResult == "NO_RATIONALE")
            {
                // The popup is created only if missing. Its buttons are linked again each time
                // this branch runs.
                if (GetUI("popup_set_permission(Clone)") == null)
                {
                    GameObject goSetPermission = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_permission"));
                    AddDynamicUI(goSetPermission.transform, "Anchor");
                }

                EditButtonLinkScript("Btt_popup_set_permission_ok", this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("Btt_popup_set_permission_ok", "requestGotoSetting", UIButtonMessage.Trigger.OnClick);
                EditButtonLinkScript("Btt_popup_set_permission_no", this, UIButtonMessage.Trigger.OnClick);
                EditButtonLinkFunction("Btt_popup_set_permission_no", "ApplicationQuit", UIButtonMessage.Trigger.OnClick);
            }
        }

        // Login and server requests wait here until storage permission is known to be granted.
        if (m_bCheckPermissionStorage == false)
            return;

        if (m_eState == E_TITLE_STATE.LOADWAIT)
        {
            if (CSingleton<CFileControl>.Instance.bExistSaveData)
            {
                m_eState = E_TITLE_STATE.MAINENTERWAIT;
                // A sequence of 0 means the device has no account yet, so it logs in. Otherwise
                // the stored sequence is moved off slot 0 and reused without a login call.
                if (CSingleton<CClient>.Instance.pUser.lUserSeq == 0L)
                {
                    RequestLogin();
                }
                else
                {
                    var pUser = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL) as CUserControl;
                    pUser.EditUserSeq(0, CSingleton<CClient>.Instance.pUser.lUserSeq);
                    var pUserInfo = CSingleton<CClient>.Instance.pUser = pUser.GetUser(CSingleton<CClient>.Instance.pUser.lUserSeq);
                    pUserInfo.lUserSeq = CSingleton<CClient>.Instance.pUser.lUserSeq;
                    CSingleton<CClient>.Instance.SetMyUser(pUserInfo);
                    IgaworksUnityPluginAOS.Common.setUserId(CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                    CSingletonMono<StageRankManager>.newInstance.RequestLogger(0);
                    RequestUserInfo();
                }
            }
        }

        // Nothing here runs until the logger result has arrived. Result code 2 empties popups and
        // shows the disconnection popup, ending this frame.
        if (CSingleton<CGlobalUI>.Instance.m_bLoggerInfo)
        {
            if (CSingleton<CGlobalUI>.Instance.m_iLoggerResultCode == 2)
            {
                EH_btn_popup_empty();
                StartCoroutine(PopupDissconnectionApp(0f, string.Empty, string.Empty));
                return;
            }
            else
            {
                // The main menu opens from here only after the forced load has finished and friend
                // info has arrived, and only once.
                if (m_bCheckLoadMainEnter && !m_bGoLoadMainEnter && CSingleton<CGlobalUI>.Instance.bFriendInfo)
                {
                    m_bGoLoadMainEnter = true;
                    load_main_enter();
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EscProcess();
        }
    }

    IEnumerator requestCheckPermissionStorage(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        AndroidManager.Instance.requestCheckPermissionStorage();
    }

    void requestGotoSetting()
    {
        AndroidManager.Instance.requestGotoSetting();
    }
    /// <summary>
    /// Disables every title button first, so repeated taps cannot start NextScene twice.
    /// </summary>
    void EH_btn_Login(object data)
    {
        SetUIButtonEnabled("Btt_langage", false);
        SetUIButtonEnabled("Btt_play", false);
        SetUIButtonEnabled("Btt_hard", false);
        SetUIButtonEnabled("Btt_normal", false);
        SetUIButtonEnabled("Btt_hell", false);
        SetUIButtonEnabled("Btt_cloud", false);
        SetUIButtonEnabled("Btt_more", false);

        NextScene(0f);
    }

    void RequestLogin()
    {
        var pLang = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        WWWForm frm = new WWWForm();
        frm.AddField("cmd", "login");
        // The device id, store type, country and language identify the login. The response goes to
        // ResponseLogin.
        frm.AddField("id", CSingleton<CGlobalUI>.Instance.m_strDeviceID.ToString());
        frm.AddField("storetype", (int)CDefine.STORETYPE);
        frm.AddField("country", CSingleton<CGlobalUI>.Instance.m_strCountry);
        frm.AddField("language", pLang.GetLanguageString());
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, frm.data, ResponseLogin, false, 10700));
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty();
    }
    void ResponseLogin(string data)
    {
        EH_btn_popup_empty();

        int resultCode = 0;
        long lUserSeq = 0;
        bool bUserBlock = false;
        bool bNewAccount = false;
        bool bAdmin = false;

        JSONNode Data = JSON.Parse(data);
        // Walks every entry of every top-level array. Only an "ACCOUNT" section with result code 1
        // fills the fields. If several entries match, the last one wins.
        for (int i = 0; i < Data.Count; i++)
        {
            for (int j = 0; j < Data[i].Count; j++)
            {
                string strSection = (string)Data[i][j]["strSection"];
                switch (strSection)
                {
                    case "ACCOUNT":
                        {
                            resultCode = int.Parse((string)Data[i][j]["iResultCode"]);
                            if (resultCode == 1)
                            {
                                lUserSeq = long.Parse((string)Data[i][j]["lUserSeq"]);
                                bUserBlock = byte.Parse((string)Data[i][j]["bUserBlock"]) == 1;
                                bNewAccount = byte.Parse((string)Data[i][j]["bNewAccount"]) == 1;
                                bAdmin = int.Parse((string)Data[i][j]["iAdmin"]) == 1;
                            }
                        }
                        break;
                }
            }
        }
        Debug.Log("lUserSeq : " + lUserSeq + ", " + resultCode + ", " + bUserBlock + " : " + bNewAccount);
        // On success the local user moves from its old sequence to the server's, and the block,
        // new-account and admin flags are copied onto it. A new account also turns on automatic
        // cloud save to the google platform.
        if (resultCode == 1 && bUserBlock == false)
        {
            var pUser = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL) as CUserControl;
            pUser.EditUserSeq(CSingleton<CClient>.Instance.pUser.lUserSeq, lUserSeq);
            var pUserInfo = CSingleton<CClient>.Instance.pUser = pUser.GetUser(lUserSeq);
            pUserInfo.lUserSeq = lUserSeq;
            pUserInfo.bUserBlock = bUserBlock;
            pUserInfo.bNewAccount = bNewAccount;
            pUserInfo.bAdmin = bAdmin;
            CSingleton<CClient>.Instance.SetMyUser(pUserInfo);
            IgaworksUnityPluginAOS.Common.setUserId(CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            if (pUserInfo.bNewAccount)
            {
                //처음 플레이면 소멸 클라우드 선택
                CSingleton<CGlobalUI>.Instance.bCloudAutoSave = true;
                CSingleton<CFileControl>.Instance.eCloudPlatform = CFileControl.e_CloudPlatform.google;
                CSingleton<CClient>.Instance.TrackEvent("Level", "HunterRank",string.Empty,string.Empty);
            }
            CSingletonMono<StageRankManager>.newInstance.RequestLogger(1);
            RequestUserInfo();
        }
        else if (bUserBlock)
        {
            var pLang = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLang.GetText(10010919), null, "ApplicationQuit", this);
        }
        else
        {
            // Any other result, including a reply with no ACCOUNT section, still asks for user
            // info under the sequence already stored.
            RequestUserInfo();
        }
    }

    /// <summary>
    /// Sends five requests at once: old special, old starter pack, friend info, guild info and user
    /// info. Only the user-info reply, handled by ResponseUserInfo, drives the title flow. It is
    /// called again on user-info failure and after a successful forced load.
    /// </summary>
    public void RequestUserInfo()
    {
        WWWForm frm = new WWWForm();
        frm.AddField("cmd", "oldspecial");
        frm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, frm.data, ResponseOldSpecial, false, 23400));

        WWWForm frm2 = new WWWForm();
        frm2.AddField("cmd", "oldstarterpack");
        frm2.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        frm2.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
        frm2.AddField("storetype", (int)CDefine.STORETYPE);
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, frm2.data, ResponseOldStarterPack, false, 23401));

        CSingletonMono<ChatManager>.newInstance.RequestFriendInfo(21800);

        CSingletonMono<GuildManager>.newInstance.RequestGuildMyInfo(GuildManager.e_InfoType.login);

        WWWForm frm3 = new WWWForm();
        frm3.AddField("cmd", "userinfo");
        frm3.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        frm3.AddField("country", CSingleton<CGlobalUI>.Instance.m_strCountry);
        frm3.AddField("deviceid", CSingleton<CGlobalUI>.Instance.m_strDeviceID.ToString());
        frm3.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
        frm3.AddField("storetype", (int)CDefine.STORETYPE);
        // Sends the logger counter kept on CGlobalUI along with the user info.
        frm3.AddField("count", CSingleton<CGlobalUI>.Instance.lLogger.ToString());
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, frm3.data, ResponseUserInfo, false, 23500));
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty();
    }

    void ResponseOldSpecial(string data)
    {
    }

    void ResponseOldStarterPack(string data)
    {
    }

    void ResponseUserInfo(string data)
    {
        EH_btn_popup_empty();

        int resultCode = 0;
        string strNick = string.Empty;
        string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
        // The defaults below are never applied. Values are written to the user only when the
        // result code is 1, and every numeric USER_INFO field is parsed whenever that section is
        // present.
        int iEmblem = 200000;
        int iPrevEmblem = 200000;
        int useCash = 0;
        int countryCount = 0;
        int guildCreateCount = 0;
        int diamond = 0;
        byte friendMax = 10;
        byte trainingExpand = 1;
        bool restoreBlock = false;
        bool bUserBlock = false;
        byte btItemSell = 0;
        int iPriceCash = 480;
        int iPriceUp = 60;
        int iPriceTicket = 50;
        int iAutoCloudTime = 30;
        string strOtherNickStart = string.Empty;
        string strOtherNickResult = string.Empty;
        int iLeaderIndex = 99;
        DateTime dtMagoReset = new DateTime();

        JSONNode Data = JSON.Parse(data);
        for (int i = 0; i < Data.Count; i++)
        {
            for (int j = 0; j < Data[i].Count; j++)
            {
                // Entries with an iResultCode field carry the status. Other entries are read by
                // section, and only "USER_INFO" is used.
                if (Data[i][j]["iResultCode"] != null)
                {
                    resultCode = int.Parse((string)Data[i][j]["iResultCode"]);
                }
                else
                {
                    string strSection = (string)Data[i][j]["strSection"];
                    switch (strSection)
                    {
                        case "USER_INFO":
                            {
                                strNick = (string)Data[i][j]["strNick"];
                                strCountry = (string)Data[i][j]["strCountry"];
                                iEmblem = int.Parse((string)Data[i][j]["iEmblem"]);
                                iPrevEmblem = int.Parse((string)Data[i][j]["iPrevEmblem"]);
                                useCash = int.Parse((string)Data[i][j]["iUseCash"]);
                                countryCount = int.Parse((string)Data[i][j]["iCountryCount"]);
                                guildCreateCount = int.Parse((string)Data[i][j]["iGuildCreateCount"]);
                                diamond = int.Parse((string)Data[i][j]["iDiamond"]);
                                friendMax = byte.Parse((string)Data[i][j]["btFriendMax"]);
                                trainingExpand = byte.Parse((string)Data[i][j]["btMaxTrainingExpand"]);
                                restoreBlock = byte.Parse((string)Data[i][j]["bRestoreBlock"]) == 1;
                                bUserBlock = byte.Parse((string)Data[i][j]["bUserBlock"]) == 1;
                                btItemSell = byte.Parse((string)Data[i][j]["btItemSell"]);
                                iPriceCash = int.Parse((string)Data[i][j]["iPriceCash"]);
                                iPriceUp = int.Parse((string)Data[i][j]["iPriceUp"]);
                                iPriceTicket = int.Parse((string)Data[i][j]["iPriceTicket"]);
                                iAutoCloudTime = int.Parse((string)Data[i][j]["iAutoCloudTime"]);
                                strOtherNickStart = (string)Data[i][j]["strOtherNickStart"];
                                strOtherNickResult = (string)Data[i][j]["strOtherNickResult"];
                                iLeaderIndex = int.Parse((string)Data[i][j]["iLeaderIndex"]);
                                dtMagoReset = DateTime.Parse((string)Data[i][j]["dtMagoReset"]);
                            }
                            break;
                    }
                }
            }
        }

        if (resultCode == 1 && bUserBlock == false)
        {
            // Clears the report type when the server sets the restore flag. A name or country is
            // overwritten only when the server sends a non-empty value.
            if (restoreBlock)
                CSingleton<CClient>.Instance.pUser.pUserInfo.btReportType = 0;
            if (string.IsNullOrEmpty(strNick) == false)
                CSingleton<CClient>.Instance.pUser.pUserInfo.strName = strNick;
            if (string.IsNullOrEmpty(strCountry) == false)
                CSingleton<CGlobalUI>.Instance.m_strCountry = strCountry;
            CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem = iEmblem;
            CSingleton<CClient>.Instance.pUser.pUserInfo.iPrevEmblem = iPrevEmblem;
            CSingleton<CClient>.Instance.pUser.pUserInfo.iUseCash = useCash;
            CSingleton<CClient>.Instance.pUser.pUserInfo.iCountryCount = countryCount;
            CSingleton<CClient>.Instance.pUser.pUserInfo.iGuildCreateCount = guildCreateCount;
            CSingleton<CClient>.Instance.pUser.pUserInfo.SetDiamond(diamond);
            CSingleton<CClient>.Instance.pUser.pUserInfo.btFriendMax = friendMax;
            CSingleton<CClient>.Instance.pUser.pUserInfo.btMaxTrainingExpand = trainingExpand;
            CSingleton<CClient>.Instance.pUser.pUserInfo.btItemSell = btItemSell;
            CSingleton<CClient>.Instance.pUser.pUserInfo.iPriceTicket = iPriceTicket;
            // The server's cash and up prices override the local shop entry 20012.
            var pShop = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL) as CShopControl;
            var sItem = pShop.GetShopItemInfo(20012);
            sItem.iPriceCash = iPriceCash;
            sItem.iPriceUp = iPriceUp;
            CSingleton<CFileControl>.Instance.iAutoCloudTime = iAutoCloudTime;
            CSingleton<CGlobalUI>.Instance.strOtherNickStart = strOtherNickStart;
            CSingleton<CGlobalUI>.Instance.strOtherNickResult = strOtherNickResult;
            CSingleton<CClient>.Instance.pUser.pUserInfo.iLeaderIndex = iLeaderIndex;
            CSingleton<CClient>.Instance.pUser.pUserInfo.dtMagoReset = dtMagoReset;

            // On the first success m_bCheckLoadMainEnter is false, so a forced load is requested.
            // After ResponseForceLoad sets it, the next success shows the main menu instead.
            requestCheckApp();
            if (m_bCheckLoadMainEnter)
                load_main_enter();
            if (!m_bCheckLoadMainEnter)
                check_force_load();
        }
        else if (bUserBlock)
        {
            var pLang = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLang.GetText(10010919), null, "ApplicationQuit", this);
        }
        else
        {
            // Any other failure sends the whole set of requests again. The retries have no limit.
            RequestUserInfo();
        }
    }

    /// <summary>
    /// Sends the server a summary of local progress: ad-achievement progress, total relic count,
    /// return count, highest stage and cash. The server can answer with a saved copy to load.
    /// </summary>
    void check_force_load()
    {
        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iAdsCount = pInfo.QuestProcessCount(CQuestControl.e_QuestType.achievement, CQuestControl.e_Action.admovie);
        List<CItem> lstRelic = pInfo.GetItemList(CItem.e_Type.relic);
        int iRelicCount = 0;
        // Adds up the stack counts of all relic items and skips null slots. For example, stacks of
        // 2 and 3 give 5.
        for (int i = 0; i < lstRelic.Count; ++i)
        {
            CItem pItem = lstRelic[i];
            if (pItem == null)
                continue;

            iRelicCount += pItem.iItemCount;
        }


        WWWForm frm = new WWWForm();
        frm.AddField("cmd", "dataforceload");
        frm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        frm.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
        frm.AddField("storetype", (int)CDefine.STORETYPE);

        frm.AddField("adscount", iAdsCount);
        frm.AddField("relriccount", iRelicCount);
        frm.AddField("returncount", pInfo.iReturnCount);
        frm.AddField("totalmaxstage", pInfo.iTotalMaxStage);
        frm.AddField("cashcount", pInfo.GetCash());

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty();
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, frm.data, ResponseForceLoad, false, 90009));

    }

    void ResponseForceLoad(string data)
    {
        EH_btn_popup_empty();

        // Backslashes are removed first so the XML embedded in the JSON string can be read as it
        // is.
        data = data.Replace("\\", string.Empty);

        // Reads the success flag as the single character two places before the first "}]". For
        // example, ..."1"}] gives 1. If that character is not a digit, int.Parse throws.
        int iSuccess = int.Parse(data.Substring(data.IndexOf("}]") - 2, 1));
        if (iSuccess == 1)
        {
            int iStartIndex = data.IndexOf("<?xml");
            // Takes the text from "<?xml" through the end of "</root>", where 7 is the length of
            // "</root>".
            string strRoot = data.Substring(iStartIndex, data.IndexOf("</root>") + 7 - iStartIndex);

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, LoadXml does not fetch external references while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(strRoot);

            CSingleton<CFileControl>.Instance.LoadFile(true, null, xmlDoc);

            // After loading the XML as the save file, it finishes the cloud load and asks for user
            // info again. That reply then reaches load_main_enter.
            CSingleton<CFileControl>.Instance.CompleteCloudLoad(32100327);
            RequestUserInfo();
        }
        // Set even when the load fails, so the title always moves on to the main menu rather than
        // asking again.
        m_bCheckLoadMainEnter = true;
    }

    public void load_main_enter()
    {
        EH_btn_popup_empty();

        ActiveUI("Btt_account", false);
        ActiveUI("Btt_play", true);
        // The play button always starts at normal difficulty.
        SetUIData("Btt_play", CGlobalUI.E_DIFFICULT.normal, UIButtonMessage.Trigger.OnClick);
        ActiveUI("Btt_langage", true);
        ActiveUI("Btt_cloud", true);
        ActiveUI("txt_state", false);
        // Marks the title as complete, then asks for the PvP and chaos ranking info, rewards and
        // resets along with the friend summons.
        m_eState = E_TITLE_STATE.COMPLETE;

        
        {
            CSingletonMono<PvpRankManager>.newInstance.RequestPvpInfo(30005);
            CSingletonMono<PvpRankManager>.newInstance.RequestPvpReward();
            CSingletonMono<PvpRankManager>.newInstance.RequestPvpReset();
            CSingletonMono<ChaosRankManager>.newInstance.RequestChaosInfo(30005);
            CSingletonMono<ChaosRankManager>.newInstance.RequestChaosReward();
            CSingletonMono<ChaosRankManager>.newInstance.RequestChaosReset();
        }
        CSingletonMono<ChatManager>.newInstance.RequestFriendSummonAll();
    }

    /// <summary>
    /// Resets both patch states to the company logo with no delay, then loads the patch scene,
    /// which starts that flow from its beginning.
    /// </summary>
    void Block_Out()
    {
        CSingleton<CState>.Instance.m_ePatchState = CState.E_PATCH_STATE.companyLogo;
        CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.companyLogo;
        CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0f;
        StartCoroutine(LoadScene(CDefine.strScenePatch));
    }
    void NextScene(float fDelay)
    {
        // Leaves without doing anything when there is no client or user yet.
        if (CSingleton<CClient>.Instance == null)
            return;
        if (CSingleton<CClient>.Instance.pUser == null)
            return;

        bool bCloudSave = false;
        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // bFlagSelect marks the first entry. When character 0 is missing, this sets up the
        // starting account: characters 0 and 1, the pve team, starting life, random shop slots, a
        // package deadline, game speed and the newbie event.
        if (pInfo.bFlagSelect == false)
        {
            pInfo.bFlagSelect = true;

            if (pInfo.CheckCharacter(0) == false)
            {
                pInfo.NewCharacter(0, false, 0f);
                if (pInfo.CheckCharacter(1) == false)
                {
                    pInfo.NewCharacter(1, false, 0f);
                }
                pInfo.ResetTeam(e_TeamType.pve);
                // Starting life is 10 plus the count of item 410003 the user holds.
                pInfo.SetLife(10 + pInfo.GetItemCount(410003));
                DateTime dtKey = CSingletonMono<CWebManager>.newInstance.GetRealTime();
                // Stores the real time as a 14-digit number in year, month, day, hour, minute,
                // second order.
                pInfo.lLifeDateKey = long.Parse(dtKey.ToString("yyyyMMddHHmmss"));
                pInfo.pShopSaveInfo.MakeRandom(703);
                pInfo.pShopSaveInfo.MakeRandom(704);
                dtKey = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                dtKey = dtKey.AddDays(3);
                // The deadline for package day item 809 is the server time plus 3 days, in the
                // same 14-digit format.
                long lKey = long.Parse(dtKey.ToString("yyyyMMddHHmmss"));
                pInfo.dicBuyPackageDayItem[809] = lKey;
                var pOption = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
                pOption.bGameSpeed = true;
                Time.timeScale = pOption.GetGameSpeed();
                CSingleton<CFileControl>.Instance.SaveAccount();
                pInfo.SetNewbieEvent();
            }
            bCloudSave = true;
        }

        // Fills in any random shop slot for 703, 704 or 400010 that saves made before these slots
        // existed do not have.
        if(pInfo.pShopSaveInfo.dicRandom.ContainsKey(703) == false)
        {
            pInfo.pShopSaveInfo.MakeRandom(703, 2354197);
        }
        if (pInfo.pShopSaveInfo.dicRandom.ContainsKey(704) == false)
        {
            pInfo.pShopSaveInfo.MakeRandom(704, 2354197);
        }
        if (pInfo.pShopSaveInfo.dicRandom.ContainsKey(400010) == false)
        {
            pInfo.pShopSaveInfo.MakeRandom(400010);
        }
        bool bOpening = false;
        // bFlagOpening sends the first entry to the opening scene. Every later entry goes to the
        // main scene.
        if (pInfo.bFlagOpening == false)
        {
            bCloudSave = true;
            pInfo.bFlagOpening = true;
            bOpening = true;
        }

        // Saves only when a first-entry flag changed. It also turns on offline stage calculation
        // for the next scene.
        if (bCloudSave)
        {
            CSingleton<CGlobalUI>.Instance.bCalcOfflineStage = true;
            CSingleton<CFileControl>.Instance.SaveFile(false);
        }

        if (bOpening)
        {
            EH_btn_GoOpening();
        }
        else
        {
            EH_btn_GoMain();
        }
    }

    /// <summary>
    /// Called from outside this file. Passing false makes the next Update run the one-time repair
    /// pass again.
    /// </summary>
    public void SetTapjoyAppLaunch(bool bValue)
    {
        m_bTapjoyAppLaunch = bValue;
    }

    /// <summary>
    /// Only LOADWAIT, MAINENTERWAIT and COMPLETE are assigned within this class.
    /// </summary>
    private enum E_TITLE_STATE
    {
        LOADWAIT = 0,
        RENAMEWAIT = 1,
        DISACCOUNTWAIT = 2,
        MAINENTERWAIT = 3,
        COMPLETE = 4,
    }
}
