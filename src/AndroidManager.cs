using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class AndroidManager : MonoBehaviour
{
    public static AndroidManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType(typeof(AndroidManager)) as AndroidManager;

                if (_Instance == null)
                {
                    _Instance = new GameObject("AndroidManager").AddComponent<AndroidManager>();
                }
            }

            return _Instance;
        }
    }
    private static AndroidManager _Instance;

    private AndroidJavaObject _activity;
    public AndroidJavaObject activity
    {
        get
        {
            if (_activity == null)
            {
                var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return _activity;
        }
    }

    public Action<string> onDefaultLanguageEvent = null;
    public Action<string> onCheckNetworkStatePatchEvent = null;
    public Action<string> onCheckNetworkStateMainEvent = null;
    public Action<string> onCheckNetworkStateFileEvent = null;
    public Action<string> onCheckNetworkStateLoadSceneEvent = null;
    public Action<string> onCheckVersionEvent = null;
    public Action<string> onCheckSignEvent = null;

    public Action<string> onCheckLVLEvent = null;

    public Action<string> onCheckLicenseNaverEvent = null;

    public Action<string> onGetRewardInfoEvent = null;
    public Action<string> onDidGiveRewardItemResultEvent = null;

    public Action<string> onLaunchForPackageEvent = null;
    public Action<string> onRequestScreenShotEvent = null;

    public Action<string> onCheckAppEvent = null;
    public Action<string> onTelephoneStateEvent = null;
    public Action<string> onCheckTimeEvent = null;
    public Action<string> onCheckEarphoneOnEvent = null;
    public Action<string> onCheckRingerModeOnEvent = null;

    // Application Perimission //
    public Action<string> onCheckPermissionAllEvent = null;
    public Action<string> onCheckPermissionMovieEvent = null;
    public Action<string> onCheckPermissionAccountEvent = null;
    public Action<string> onCheckPermissionCloudEvent = null;
    public Action<string> onCheckPermissionStorageEvent = null;

    private bool m_escapeEnable = false;
    private Action m_prevAction = null;

    private List<string> m_lstBlockPackage = new List<string>();
    private Stack<Action> m_escapeAction = new Stack<Action>();

    public void AddBlockPackage(string strValue)
    {
        if (m_lstBlockPackage.Exists(value => strValue == value) != true)
        {
            m_lstBlockPackage.Add(strValue);
        }
    }

    void Awake()
    {
        AndroidJNI.AttachCurrentThread();

        DontDestroyOnLoad(this);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && m_escapeEnable == true)
        {
            DoEscapeAction();
        }
    }

    public bool EscapeEnable
    {
        get
        {
            return m_escapeEnable;
        }
        set
        {
            m_escapeEnable = value;
        }
    }

    public void ClearEscapeAction()
    {
        m_escapeAction.Clear();

        m_escapeEnable = false;
        m_prevAction = null;
    }

    public void PushEscapeAction(Action callback)
    {
#if UNITY_EDITOR || USE_LOG
        CDefine.DebugLog("PushEscapeAction " + m_escapeAction.Count);
#endif
        m_escapeAction.Push(callback);
        m_escapeEnable = true;
    }

    public void PopEscapeAction()
    {
#if UNITY_EDITOR || USE_LOG
        CDefine.DebugLog("PopEscapeAction " + m_escapeAction.Count);
#endif
        m_prevAction = m_escapeAction.Pop();
    }

    public void DoEscapeAction()
    {
#if UNITY_EDITOR || USE_LOG
        CDefine.DebugLog("DoEscapeAction " + m_escapeAction.Count + ", " + (m_escapeEnable == true ? "do" : "ignore"));
#endif
        if (m_escapeEnable == true)
        {
            m_escapeEnable = false;
            m_escapeAction.Peek().Invoke();
        }
    }

    public void CancelEscapeAction()
    {
#if UNITY_EDITOR || USE_LOG
        CDefine.DebugLog("CancelEscapeAction " + m_escapeAction.Count);
#endif
        m_escapeEnable = true;
    }

    public void QuitApplication()
    {
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    public void requestSetFX(string strValue)
    {
        Instance.activity.Call("requestSetFX", strValue);
    }

    public void requestDefaultLanguage()
    {
        Instance.activity.Call("requestDefaultLanguage");
    }

    public void requestCheckNetworkState(string strOption)
    {
        Instance.activity.Call("requestCheckNetworkState", strOption);
    }

    public void requestCheckVersion()
    {
        Instance.activity.Call("requestCheckVersion");
    }

    public bool requestDirectCheckNetworkState()
    {
        return Instance.activity.Call<bool>("requestDirectCheckNetworkState");
    }

    public void requestCheckSign()
    {
        Instance.activity.Call("requestCheckSign");
    }


    public void requestCheckLicenseNaver()
    {
        Instance.activity.Call("requestCheckLicenseNaver", "YOUR_NAVER_LICENSE_KEY");
    }


    public void requestCheckLVL()
    {
        Instance.activity.Call("requestCheckLVL", CDefine.RSA_KEY);
    }

    public string requestRunningApp()
    {
        return Instance.activity.Call<string>("requestRunningApp");
    }

    public void requestCheckApp()
    {
        string strAllPackage = string.Empty;

        for(int i = 0; i < m_lstBlockPackage.Count; ++i)
        {
            strAllPackage += (m_lstBlockPackage[i] + "|");
        }


        if (strAllPackage.Length > 0)
        {
            strAllPackage = strAllPackage.Remove(strAllPackage.Length - 1, 1);
        }

        Instance.activity.Call("requestCheckApp", strAllPackage);
    }

    public void requestAlarm(string strTitle, string strMessage, long lTime, int iRequestCode)
    {
        if (iRequestCode == 0)
        {
            requestAlarmCancel(iRequestCode);
        }

        Instance.activity.Call("requestAlarm", strTitle, strMessage, lTime, iRequestCode);
    }

    public void requestAlarmCancel(int iRequestCode)
    {
        Instance.activity.Call("requestAlarmCancel", iRequestCode);
    }

    public void ClearAlarm()
    {
        for (int i = 0; i <= 60; ++i)
        {
            Instance.activity.Call("requestAlarmCancel", i);
        }
    }

    public void requestAd() { }
    public void requestAd2() { }
    public void requestAd3() { }

    public void requestVibrate(long lTime)
    {
        Instance.activity.Call("requestVibrate", lTime);
    }

    public void requestCheckVerify_Naver(string publicKey, string Message, string Signature, string paymentSeq, string productCode)
    {
        Instance.activity.Call("requestCheckVerify_Naver", publicKey, Message, Signature, paymentSeq, productCode);
    }
    
    public void onCheckApp(string message)
    {
        if (onCheckAppEvent != null)
        {
            onCheckAppEvent(message);
        }
    }

    public void onCheckEarphoneOn(string message)
    {
        if (onCheckEarphoneOnEvent != null)
        {
            onCheckEarphoneOnEvent(message);
        }
    }

    public void onCheckRingerModeOn(string message)
    {
        if (onCheckRingerModeOnEvent != null)
        {
            onCheckRingerModeOnEvent(message);
        }
    }

    public void onTelephoneState(string message)
    {
        if (onTelephoneStateEvent != null)
        {
            onTelephoneStateEvent(message);
        }
    }

    public void onCheckTime(string message)
    {
        if (onCheckTimeEvent != null)
        {
            onCheckTimeEvent(message);
        }
    }

    public void onDefaultLanguage(string message)
    {
        if (onDefaultLanguageEvent != null)
        {
            onDefaultLanguageEvent(message);
        }
    }

    public void onCheckNetworkStatePatch(string message)
    {
        if (onCheckNetworkStatePatchEvent != null)
        {
            onCheckNetworkStatePatchEvent(message);
        }
    }

    public void onCheckNetworkStateMain(string message)
    {
        if (onCheckNetworkStateMainEvent != null)
        {
            onCheckNetworkStateMainEvent(message);
        }
    }

    public void onCheckNetworkStateFile(string message)
    {
        if (onCheckNetworkStateFileEvent != null)
        {
            onCheckNetworkStateFileEvent(message);
        }
    }

    public void onCheckNetworkStateLoadScene(string message)
    {
        if (onCheckNetworkStateLoadSceneEvent != null)
        {
            onCheckNetworkStateLoadSceneEvent(message);
        }
    }

    public void onCheckVersion(string message)
    {
        if (onCheckVersionEvent != null)
        {
            onCheckVersionEvent(message);
        }
    }

    public void onCheckSign(string message)
    {
        if (onCheckSignEvent != null)
        {
            onCheckSignEvent(message);
        }
    }

    public void onCheckLVL(string message)
    {
        if (onCheckLVLEvent != null)
        {
            onCheckLVLEvent(message);
        }
    }

    public void onCheckLicenseNaver(string message)
    {
        if (onCheckLicenseNaverEvent != null)
        {
            onCheckLicenseNaverEvent(message);
        }
    }

    public void onGetRewardInfo(string message)
    {
        if (onGetRewardInfoEvent != null)
        {
            onGetRewardInfoEvent(message);
        }
    }

    public void onDidGiveRewardItemResult(string message)
    {
        if (onDidGiveRewardItemResultEvent != null)
        {
            onDidGiveRewardItemResultEvent(message);
        }
    }

    public void requestCheckPermission()
    {
        Instance.activity.Call("checkPermission");
    }

    public void onCheckPermissionAll(string message)
    {
        if (onCheckPermissionAllEvent != null)
        {
            onCheckPermissionAllEvent(message);
        }
    }

    public void requestCheckPermissionMovie()
    {
        Instance.activity.Call("checkPermissionMovie");
    }

    public void onCheckPermissionMovie(string message)
    {
        if (onCheckPermissionMovieEvent != null)
        {
            onCheckPermissionMovieEvent(message);
        }
    }

    public void requestCheckPermissionAccount()
    {
        Instance.activity.Call("checkPermissionAccount");
    }

    public void onCheckPermissionAccount(string message)
    {
        if (onCheckPermissionAccountEvent != null)
        {
            onCheckPermissionAccountEvent(message);
        }
    }

    public void requestCheckPermissionCloud()
    {
        Instance.activity.Call("checkPermissionCloud");
    }

    public void onCheckPermissionCloud(string message)
    {
        if (onCheckPermissionCloudEvent != null)
        {
            onCheckPermissionCloudEvent(message);
        }
    }

    public string IsPermissionStorage()
    {
        return Instance.activity.Call<string>("IsPermissionStorage");
    }

    public void requestGotoSetting()
    {
        Instance.activity.Call("requestGotoSetting");
    }

    public void requestCheckPermissionStorage()
    {
        Instance.activity.Call("checkPermissionStorage");
    }

    public void onCheckPermissionStorage(string message)
    {
        if (onCheckPermissionStorageEvent != null)
        {
            onCheckPermissionStorageEvent(message);
        }
    }

    public string getLinkEventParentUID()
    {
        return Instance.activity.Call<string>("getLinkEventParentUID");
    }
   
    public void requestLinkEvent(string strSubject, string strTitle, string strText, string strBarName)
    {
        Instance.activity.Call("requestLinkEvent", strSubject, strTitle, strText, strBarName);
    }

    public void requestShare(string strSubject, string strTitle, string strText, string strFile, string strBarName)
    {
        Instance.activity.Call("requestShare", strSubject, strTitle, strText, strFile, strBarName);
    }

    public void requestScreenShot(string strSubject, string strTitle, string strText, string strFile, string strPackage)
    {
        Instance.activity.Call("requestScreenShot", strSubject, strTitle, strText, strFile, strPackage);
    }

    public void requestLaunchForPackage(string strPackage, string strRun)
    {
        Instance.activity.Call("requestLaunchForPackage", strPackage, strRun);
    }

    public void onLaunchForPackage(string message)
    {
        if (onLaunchForPackageEvent != null)
        {
            onLaunchForPackageEvent(message);
        }
    }

    public void onRequestScreenShot(string message)
    {
        if (onRequestScreenShotEvent != null)
        {
            onRequestScreenShotEvent(message);
        }
    }

    public void onAndroidLog(string strLog)
    {
    }

    public string dornelormobile_getKey()
    {
        return Instance.activity.Call<string>("getKey");
    }

    public void dornelormobile_setKey(string key)
    {
        Instance.activity.Call("setKey", key);
    }

    public string dornelormobile_encrypt(string input)
    {
        return Instance.activity.Call<string>("encrypt", input);
    }

    public string dornelormobile_decrypt(string input)
    {
        return Instance.activity.Call<string>("decrypt", input);
    }

    public void requestCheckPermissionCulture()
    {
        Instance.activity.Call("checkPermissionCulture");
    }

    public void onCheckPermissionCulture(string message)
    {
        if (string.IsNullOrEmpty(message) == false)
        {
            if (message == "YES")
            {
                BillingManager.Instance.culturePayment();
            }
        }
    }

    public void culturePayment(string strPayKey, string strAppID, string strInappID, string strSEQ)
    {
        Instance.activity.Call("culturePayment", strPayKey, strAppID, strInappID, strSEQ);
    }

    public void cultureLogout()
    {
        Instance.activity.Call("cultureLogout");
    }

    public void cultureAuth(string strAppID)
    {
        Instance.activity.Call("cultureAuth", strAppID);
    }

    public void cultureGetProducts(string strAppID)
    {
        Instance.activity.Call("cultureGetProducts", strAppID);
    }

    public void cultureOnBackPress()
    {
        Instance.activity.Call("cultureOnBackPress");
    }

    public bool IsConnectedGoogleApiClient()
    {
        return Instance.activity.Call<bool>("IsConnectedGoogleApiClient");
    }

    public void SetGoogleApiClientLogin()
    {
        Instance.activity.Call("SetGoogleApiClientLogin");
    }

    public void SetGoogleApiClientLogout()
    {
        Instance.activity.Call("SetGoogleApiClientLogout");
    }

    public void SetGoogleApiClientAchievements(string strAchievementsID)
    {
        Instance.activity.Call("SetGoogleApiClientAchievements", strAchievementsID);
    }

    public void SetGoogleApiClientLeaderboards(string strLeaderboardID, long lScore)
    {
        Instance.activity.Call("SetGoogleApiClientLeaderboards", strLeaderboardID, lScore);
    }

    public void SetGoogleApiClientShowAchievements()
    {
        Instance.activity.Call("SetGoogleApiClientShowAchievements");
    }

    public void SetGoogleApiClientShowLeaderboards()
    {
        Instance.activity.Call("SetGoogleApiClientShowLeaderboards");
    }

    public void ResultSetGoogleApiClientLogin(string strParam)
    {
        if (strParam != "failed")
        {
            CSingleton<CFileControl>.Instance.strCloudEmail = strParam;

            if(strParam.Contains("|") == true)
            {
                string[] arrStr = strParam.Split('|');

                if (arrStr != null)
                {
                    if (arrStr.Length > 0)
                    {
                        CSingleton<CFileControl>.Instance.strCloudEmail = arrStr[0];
                    }

                    if (arrStr.Length > 1)
                    {
                        CSingleton<CFileControl>.Instance.strCloudGameID = arrStr[1];
                    }
                }
            }
        }
        
        CSingletonMono<LoginManager>.newInstance.onInitGooglePlayComplete(strParam != "failed");
    }

    public void SetGoogleApiClientLoad(int iSlot)
    {
        Instance.activity.Call("savedGamesLoad", iSlot);
    }

    public void ResultSetGoogleApiClientLoadSuccess(string strParam)
    {
        CSingleton<CFileControl>.Instance.OnStateLoaded(true, 0, Encoding.Default.GetBytes(strParam));
    }

    public void ResultSetGoogleApiClientLoadFailed(string strParam)
    {
        CSingleton<CFileControl>.Instance.OnStateLoaded(false, 0, null);
    }

    public void SetGoogleApiClientSave(int iSlot, string strData)
    {
        Instance.activity.Call("savedGamesUpdate", iSlot, strData);
    }

    public void ResultSetGoogleApiClientSave(string strParam)
    {
        bool isSuccess = (strParam != "failed");

        if (isSuccess == true)
        {
            int iRealSlot = int.Parse(strParam);

            if(CSingleton<CFileControl>.Instance.iCloudSlot != iRealSlot)
            {
                CSingleton<CFileControl>.Instance.iCloudSlot = iRealSlot;

                WWWForm form = new WWWForm();
                form.AddField("cmd", "cloudsave");
                form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                form.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail);
                form.AddField("type", CDefine.iCloudType);
                form.AddField("slot", iRealSlot);

                CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseCloudSave));
            }
        }

        CSingleton<CFileControl>.Instance.OnStateSaved(isSuccess, 0);
    }

    void ResponseCloudSave(string data)
    {

    }

}
