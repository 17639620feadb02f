/*
 * Drives network-state and device-check popups, relays callbacks from the Android layer,
 * dispatches chat packets, tracks dynamically created UI and formats numbers and remaining times.
 * Dynamic UI is kept in name-keyed dictionaries (m_dicUI plus one per widget kind), which
 * AddDynamicUI fills and RemoveDynamicUI empties. The Set* lookups cache the last hit in fields
 * such as m_pComponent, and RemoveDynamicUI depends on SetUI having set that field. Most popup
 * methods first close the empty or OK popup by its clone name and then open a new one through
 * CGlobalUI, naming a method on this object as the button handler. UpdateUI runs the per-frame
 * widget updates and then handles at most one chat packet.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ChatServer;
using Table;

public partial class CUI : MonoBehaviour
{
	/// <summary>
	/// Starts a 20-second watchdog; if PopupDelayNetworkStateCheckOKStop is not called within that
	/// time, an error popup replaces the waiting one.
	/// </summary>
	public	void PopupDelayNetworkStateCheckOK( )
	{
		// Any running watchdog is stopped first, so at most one countdown is pending.
		PopupDelayNetworkStateCheckOKStop();
        // The coroutine is started by its string name because Unity can only stop a coroutine
        // started this way by that same name, which is what PopupDelayNetworkStateCheckOKStop
        // does; the delay is passed as text and parsed back in the coroutine.
        StartCoroutine( "PopupDelayNetworkStateCheckOKCoroutine", "20" );
    }

    public  void PopupDelayNetworkStateCheckOKStop( )
    {
        StopCoroutine("PopupDelayNetworkStateCheckOKCoroutine");
    }

    /// <summary>
    /// The data argument is the delay as a string, for example "20" becomes a 20.0 second wait.
    /// </summary>
    public IEnumerator PopupDelayNetworkStateCheckOKCoroutine(object data)
    {
        string strValue = (string)data;
        float fDelay = float.Parse(strValue);
        yield return new WaitForSeconds(fDelay);
        EH_btn_popup_empty();
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // Message 10006028 is shown with the tag "[110]", which separates this timeout from the
        // other cases that use the same text ("[111]" to "[113]").
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLangControl.GetText(10006028), "[110]"), null, "RemovePopupUI", this);
    }

	/// <summary>
	/// Closes the OK popup before passing control to CFileControl, so any popup that CFileControl
	/// opens is not removed with it.
	/// </summary>
	public	void	EH_btn_NetworkStateCheckOK()
	{
        EH_btn_popup_set_ok_OK();

        CSingleton<CFileControl>.Instance.NetworkStateCheckOK();
	}

    private	void	EH_btn_TrycheckNetworkStateFile()
    {
        EH_btn_popup_set_ok_OK();
        CSingleton<CFileControl>.Instance.NetworkStateCheckTry();
    }

    /// <summary>
    /// Result callback for the network-state file check. A null or empty result, or one containing
    /// "TYPE_NONE", counts as failure.
    /// </summary>
    private	void	onCheckNetworkStateFile(string strResult)
	{
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		EH_btn_popup_empty();

		if (string.IsNullOrEmpty(strResult) == true	||
            strResult.Contains("TYPE_NONE"))
		{
			// On failure an OK popup tagged "[111]" is shown and CFileControl is not told that the
			// check succeeded.
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLangControl.GetText(10006028), "[111]"), null, "RemovePopupUI", this);
            return;
        }
        CSingleton<CFileControl>.Instance.NetworkStateCheckOK();
    }

    public	void	requestNetworkStateLoadScene()
    {
	//	loading now
		StartCoroutine(LoadScene(CDefine.strSceneLoading));
    }

    /// <summary>
    /// Same check as onCheckNetworkStateFile, but on success the loading scene is loaded instead of
    /// notifying CFileControl; its failure popup is tagged "[112]".
    /// </summary>
    private void onCheckNetworkStateLoadScene(string strResult)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        EH_btn_popup_empty();

        if (string.IsNullOrEmpty(strResult) == true ||
            strResult.Contains("TYPE_NONE"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(SbString(pLangControl.GetText(10006028), "[112]"), null, "RemovePopupUI", this);
            return;
        }

        StartCoroutine(LoadScene(CDefine.strSceneLoading));
    }

    /// <summary>
    /// Asks the Android side to check installed apps, but only when a client and a user exist and
    /// the user sequence is 10 or more; otherwise it returns without doing anything.
    /// </summary>
    protected void requestCheckApp()
    {
        if (CSingleton<CClient>.Instance == null)
        {
            return;
        }
        if (CSingleton<CClient>.Instance.pUser == null)
        {
            return;
        }
        if (CSingleton<CClient>.Instance.pUser.lUserSeq < 10)
        {
            return;
        }
        AndroidManager.Instance.requestCheckApp();
    }

	/// <summary>
	/// Callback from the Android app check. strValue is "package|appName|language"; fields that are
	/// missing stay empty, so "com.x|X" gives an empty language.
	/// </summary>
	public void onCheckApp(string strValue)
    {
        string strPackageName = string.Empty;
        string strAppName = string.Empty;
        string strLanguage = string.Empty;
        string[] strArray = strValue.Split('|');
        if (!string.IsNullOrEmpty(strValue) && strArray != null)
        {
            if (strArray.Length > 0)
            {
                strPackageName = strArray[0];
            }
            if (strArray.Length > 1)
            {
                strAppName = strArray[1];
            }
            if (strArray.Length > 2)
            {
                strLanguage = strArray[2];
            }
        }
		// The disconnection popup is started before anything else, with no delay and the reported
		// package and app names added to its text; that popup freezes time and quits on OK.
		StartCoroutine(PopupDissconnectionApp(0.0f, strPackageName, strAppName));

        // The report is sent only when the Android side says the network is reachable.
        if (AndroidManager.Instance.requestDirectCheckNetworkState())
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // The empty popup is closed through the language control's UI reference, which may be
            // a different CUI instance from this one.
            pLangControl.pUI.EH_btn_popup_empty();

	        WWWForm bodyForm = new WWWForm();
            bodyForm.AddField("cmd", "userapp");
            bodyForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            bodyForm.AddField("nick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
            bodyForm.AddField("pack", CDefine.APP_PACKAGE_NAME);
            bodyForm.AddField("apppack", strPackageName);
            bodyForm.AddField("appname", strAppName);
            bodyForm.AddField("language", strLanguage);
            // The form is posted to the account URL through CWebManager, with ResponseUserApp as
            // the callback and the code 330002 passed along.
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(
    			CDefine.ACCOUNT_URL,
    			bodyForm.data,
    			new Action<string>(ResponseUserApp), false, 330002, 0.0f));
        }
    }

    void ResponseUserApp(string data)
    {
        
    }

    /// <summary>
    /// Passes the raw string from the Android callback straight to the option control; this method
    /// does not parse it.
    /// </summary>
    public void onCheckEarphoneOn(string strValue)
    {
        COptionControl optionInst = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        optionInst.SetEarphone(strValue);
    }

    public void onCheckRingerModeOn(string strValue)
    {
        COptionControl optionInst = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        optionInst.SetRingerMode(strValue);
    }

    

    /// <summary>
    /// Called by Unity when the app pauses or resumes. Both cases reset the time-check fields and
    /// run the same app check.
    /// </summary>
    public	void	OnApplicationPause(bool pauseStatus)
	{
        m_lOnCheckTimeStartProcessTick = 0;
        m_iOnCheckTimeSystemTime = 0;
        // The start time is pushed 10 seconds past the current unscaled time, which does not slow
        // or stop when Time.timeScale is 0.
        m_fOnCheckTimeStartTime = Time.unscaledTime + 10.0f;


        if (pauseStatus)
		{
            requestCheckApp();
        }
        else
		{
            requestCheckApp();
        }

        // If the review state is ad when the app pauses or resumes, that state is cleared and the
        // empty popup is closed.
        if (m_eReview == CUI.e_Review.ad)
        {
            m_eReview = CUI.e_Review.none;
            EH_btn_popup_empty();
        }
	}

	/// <summary>
	/// Button handler. data is the clicked GameObject, and its OnClick button-message value decides
	/// where the game restarts.
	/// </summary>
	private void ReStartGame(object data)
    {
		string strValue = string.Empty;
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
        {
            strValue = (string)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        }
        // For this one trigger value, the patch state machine is sent back to deviceCheck with no
        // delay and the patch scene is loaded; any other value, including none, loads the title
        // scene.
        if (string.IsNullOrEmpty(strValue) == false && strValue == "kakaoLogout")
        {
            CSingleton<CState>.Instance.m_ePatchState = CState.E_PATCH_STATE.deviceCheck;
            CSingleton<CState>.Instance.m_eNextPatchState = CState.E_PATCH_STATE.deviceCheck;
            CSingleton<CState>.Instance.m_fPatchStateDelayTime = 0.0f ;
            StartCoroutine(LoadScene(CDefine.strScenePatch));
        }
        else
        {
            StartCoroutine(LoadScene(CDefine.strSceneTitle));
        }
    }

	//  Update Packet for this frame
	public	void	UpdatePacket()
	{
		// Chat packets are the only packets handled per frame.
		UpdateChatPacket();
	}

    /// <summary>
    /// Takes at most one processed packet per call, so a backlog is worked off one packet per
    /// frame.
    /// </summary>
    public void UpdateChatPacket()
	{
        if (m_pChatClient == null)
            return;

        PKS_PACKET cpkPacket = m_pChatClient.GetPostProcessPacket();
        if (cpkPacket == null)
            return;

        // Every packet goes in turn to the chat manager, the guild manager, this CUI and then each
        // child UI; each one filters on the SUB code itself.
        CSingletonMono<ChatManager>.newInstance.NetworkMessageParser((CChatPacket.SUB)cpkPacket.GetSUB(), cpkPacket);
		CSingletonMono<GuildManager>.newInstance.NetworkMessageParser((CChatPacket.SUB)cpkPacket.GetSUB(), cpkPacket);
		NetworkMessageParser((CChatPacket.SUB)cpkPacket.GetSUB(), cpkPacket);

		foreach(CChildUI pChildUI in m_dicChildUI.Values)
			pChildUI.NetworkMessageParser((CChatPacket.SUB)cpkPacket.GetSUB(), cpkPacket);

        // The packet is disposed once all parsers have returned, so no handler may keep a
        // reference to it.
        cpkPacket.Dispose();
		return;
	}
    

    /// <summary>
    /// The base version does nothing; derived UI classes override it to react to the packets they
    /// care about.
    /// </summary>
    public virtual void NetworkMessageParser(CChatPacket.SUB sub, PKS_PACKET packet)
    {
        return;
    }

	/// <summary>
	/// Starts both table loads as separate coroutines, so they run side by side with no set order
	/// between them.
	/// </summary>
	public	void LoadFromFileControl()
	{
		StartCoroutine(CSingleton<CRandomTable>.Instance.Init());
		StartCoroutine(CSingleton<CTableForbiddenNames>.Instance.LoadFromFile());
	}
	
	/// <summary>
	/// Registers a newly created UI hierarchy. Every child component gets its key (name plus
	/// strIndex), and UI-type components go into m_dicUI. Returns false when the dictionary is not
	/// set up or the component is null.
	/// </summary>
	public	bool	AddDynamicUI( Component pComponent, string strParent, string strIndex = "")
	{
		if(m_dicUI == null)
			return false;

		if (null == pComponent)
			return false;

		// All keys are worked out before any renaming. Component.name is the GameObject's name, so
		// renaming one component renames its siblings too; building keys inside the loop would add
		// the suffix twice, for example "btn" with strIndex "3" would become "btn33".
		List<string> list = new List<string>();
		Component[] pComponents = pComponent.GetComponentsInChildren<Component>(true);
        for (int i = 0; i < pComponents.Length; i++)
        {
	        list.Add(pComponents[i].name + strIndex);
        }
		
        // Every component goes through the language and widget registration, even those that later
        // fail the IsUIType check.
        for (int i = 0; i < pComponents.Length; i++)
        {
			//  EditLanguageText	
			EditLanguageText(pComponents[i]);

	        //	audio source
            AddAudioSource(pComponents[i]);
	        //	uibutton
            AddUIButton(pComponents[i]);
	        //	joystick
            AddUIJoystick(pComponents[i]);
	        //	scroll
            AddUIScrollView(pComponents[i]);
            //	reusescroll
            AddUIReuseScrollView(pComponents[i]);
	        //	button message
            AddUIButtonMessage(pComponents[i]);
            //  drag object
            AddUIDragObject(pComponents[i]);

	        if(IsUIType(pComponents[i]) == false)
		        continue;

            // The first UI-type component under a key wins. The GameObject is renamed to the key
            // so that later lookups by name, such as the cache check in SetUI, match.
            if (m_dicUI.ContainsKey(list[i]) == false)
            {
                pComponents[i].name = list[i];
                m_dicUI.Add(list[i], pComponents[i]);

                //	original ui info
                AddOriginalUIInfo(pComponents[i]);

                // Only the root of the new hierarchy is attached under strParent; its children
                // come along with it.
                if (((Component)pComponent) == pComponents[i])
                {
                    Attach(strParent, list[i]);
                }
            }
			else
			{
				// A plain Transform already registered under the key is swapped for this more
				// specific UI component, and its original-info entry is rebuilt for the new
				// component.
				if (((Component)m_dicUI[list[i]]).GetType() == typeof(Transform))
				{
					m_dicUI.Remove(list[i]);
					m_dicUI.Add(list[i], pComponents[i]);


					m_dicOriginalUIInfo.Remove(pComponents[i].name);
					AddOriginalUIInfo(pComponents[i]);
				}
			}
        }

		list.Clear();
		list = null;

		CTutorialControl pTutorial = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL);
		// The tutorial check waits 0.1 seconds, which gives the new UI a moment before tutorial
		// events that may target it.
		StartCoroutine(pTutorial.CheckTutorialEvent(0.1f, pComponent.name));

		return true;
	}

    /// <summary>
    /// Takes "delay~name" as one object so it can be started with a single argument, for example
    /// "0.5~popup_a" removes popup_a after half a second.
    /// </summary>
    public	IEnumerator DeleteRemoveDynamicUIToString(object strDelayName)
    {
        string strSplit = (string)strDelayName;
        string[] strArray = strSplit.Split('~');
        yield return new WaitForSeconds(float.Parse(strArray[0]));
        RemoveDynamicUI(strArray[1]);
    }

    public	IEnumerator DelayRemoveDynamicUI(float fDelay, string strUIName)
	{
		yield return new WaitForSeconds(fDelay);
		RemoveDynamicUI(strUIName);
	}

	/// <summary>
	/// Removes a UI entry and every entry of its children from all the dictionaries. bDestroy
	/// controls whether the GameObject is destroyed. Returns false when the name is unknown or its
	/// component is gone.
	/// </summary>
	public	bool	RemoveDynamicUI( string strUIName, bool bDestroy = true)
	{
		// SetUI stores the found component in m_pComponent, and the rest of this method works on
		// that field.
		if(SetUI(strUIName) == false || m_pComponent == null)
			return false;
		
        if (m_dicUI.ContainsKey(strUIName))
        {
            m_dicUI.Remove(strUIName);
            if (bDestroy)
            {
                // Unity's Destroy is deferred until the end of the frame, so the children can
                // still be listed below after this call.
                Destroy(m_pComponent.gameObject);
            }
        }

        if (m_dicOriginalUIInfo.ContainsKey(strUIName))
        {
            m_dicOriginalUIInfo.Remove(strUIName);
        }
		
		if(m_dicAudioSource.ContainsKey(strUIName))
			m_dicAudioSource.Remove(strUIName);

		if(m_dicUIButton.ContainsKey(strUIName))
			m_dicUIButton.Remove(strUIName);
			
		if(m_dicUIJoystick.ContainsKey(strUIName))
			m_dicUIJoystick.Remove(strUIName);

        if (m_dicUIScrollView.ContainsKey(strUIName))
            m_dicUIScrollView.Remove(strUIName);

        if (m_dicUIReuseScrollView.ContainsKey(strUIName))
            m_dicUIReuseScrollView.Remove(strUIName);

        if (m_dicUIButtonMessage.ContainsKey(strUIName))
            m_dicUIButtonMessage.Remove(strUIName);

        if (m_dicUIDragObject.ContainsKey(strUIName))
            m_dicUIDragObject.Remove(strUIName);

        // Children are registered under their own names, so each one is removed from every
        // dictionary as well. The root is skipped for m_dicUI because its entry was removed above.
        Component[] pComponents = m_pComponent.GetComponentsInChildren<Component>(true);

        for (int i = 0; i < pComponents.Length; i++)
        {
            //	내가 아니고...m_dicUI에 포함한게 있으면...
            if (m_pComponent != pComponents[i] && m_dicUI.ContainsKey(pComponents[i].name))
            {
                m_dicUI.Remove(pComponents[i].name);
            }
            if (m_dicOriginalUIInfo.ContainsKey(pComponents[i].name))
            {
                m_dicOriginalUIInfo.Remove(pComponents[i].name);
            }

            if (m_dicAudioSource.ContainsKey(pComponents[i].name))
                m_dicAudioSource.Remove(pComponents[i].name);

            if (m_dicUIButton.ContainsKey(pComponents[i].name))
                m_dicUIButton.Remove(pComponents[i].name);

            if (m_dicUIJoystick.ContainsKey(pComponents[i].name))
                m_dicUIJoystick.Remove(pComponents[i].name);

            if (m_dicUIScrollView.ContainsKey(pComponents[i].name))
                m_dicUIScrollView.Remove(pComponents[i].name);

            if (m_dicUIReuseScrollView.ContainsKey(pComponents[i].name))
                m_dicUIReuseScrollView.Remove(pComponents[i].name);

            if (m_dicUIButtonMessage.ContainsKey(pComponents[i].name))
                m_dicUIButtonMessage.Remove(pComponents[i].name);

            if (m_dicUIDragObject.ContainsKey(pComponents[i].name))
                m_dicUIDragObject.Remove(pComponents[i].name);
        }
		
		CTutorialControl pTutorial = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL);
		// The tutorial check runs without delay on removal, unlike the 0.1 second delay used when
		// adding.
		StartCoroutine(pTutorial.CheckTutorialEvent(0.0f, strUIName));

		// The cached lookups are cleared because they may point at objects that were just
		// destroyed. Otherwise the next Set* call could report a match by name on a stale object.
		m_pComponent = null;
		m_pUIButton = null;
		m_pUIJoystick = null;
		m_pUIScrollView = null;
        m_pUIReuseScrollView = null;
        m_pUIButtonMessage = null;
		m_pAnimation = null;

		return true;
	}

    public IEnumerator UnityCoroutineLog(float fDelay, string strLog)
    {
        yield return new WaitForSeconds(fDelay);
    }

    public void PopupVersionAgreementOK()
    {
        EH_btn_popup_empty();
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10000127), null, "GoUpdateStore", this);
    }

    public IEnumerator PopupAccountOverLap(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        EH_btn_popup_empty();
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10000128), null, "ApplicationQuit", this);
    }

    /// <summary>
    /// Like PopupDissconnectionApp but with its own message, and OK sends the user to the store.
    /// </summary>
    public IEnumerator PopupCheckLVLApp(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        EH_btn_popup_empty();
        CSingleton<CGlobalUI>.Instance.bDissconnectionApp = true;
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006045), null, "GoUpdateStore", this);
        // With Time.timeScale at 0, scaled-time gameplay stops, and any WaitForSeconds in a
        // coroutine started afterwards never finishes. Only the popup's OK handler, which quits,
        // moves things on.
        Time.timeScale = 0.0f;
    }

    /// <summary>
    /// Marks the app as disconnected and shows a quit-only popup. A package or app name that is
    /// given is appended to message 10000126 on its own lines.
    /// </summary>
    public IEnumerator PopupDissconnectionApp(float fDelay, string strPackageName = "", string strAppName="")
    {
        yield return new WaitForSeconds(fDelay);
        EH_btn_popup_empty();
        CSingleton<CGlobalUI>.Instance.bDissconnectionApp = true;
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strText = pLangControl.GetText(10000126);
        if (!string.IsNullOrEmpty(strPackageName))
        {
            strText = strText + "\n\n" + strPackageName;
        }
        if (!string.IsNullOrEmpty(strAppName))
        {
            strText = strText + "\n" + strAppName;
        }
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strText, null, "ApplicationQuit", this);
        Time.timeScale = 0.0f;
    }
     
    private void ApplicationQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Opens the store page for this app's package and then quits.
    /// </summary>
    private void GoUpdateStore()
    {
        OpenStore();
        Application.Quit();
    }

    private void OpenStore()
    {
        Application.OpenURL("market://details?id=" + CDefine.APP_PACKAGE_NAME);
    }

    /// <summary>
    /// After the delay, swaps the empty popup for an OK/No popup that names SendErrorPacket and
    /// ReStartGame as its two button handlers.
    /// </summary>
    protected IEnumerator WaitForCloseEmpty(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        EH_btn_popup_empty();
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(SbString(pLangControl.GetText(10006028), "[113]"), null, 
                                      "SendErrorPacket", "ReStartGame", this, this, this, null);
    }

	public IEnumerator DelayEH_btn_popup_empty(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		EH_btn_popup_empty();
	}


    /// <summary>
    /// Popups are found by their clone name, which SbString builds from the prefab name, "(Clone)"
    /// and 9999. The same pattern is used for every popup close below.
    /// </summary>
    public void EH_btn_popup_empty()
    {
        int value = 9999;
        RemovePopupUI(SbString("popup_set_empty", "(Clone)", value));
    }
	
	public void EH_btn_popup_empty_cha()
    {
        int value = 9999;
        RemovePopupUI(SbString("popup_set_empty_cha", "(Clone)", value));
    }


	public	void	EH_btn_popup_set_ok_OK()
	{
		int value = 9999;
		RemovePopupUI(SbString("popup_set_ok", "(Clone)", value));
	}

	public void EH_btn_popup_set_ok_no_OK()
	{
		int value = 9999;
		RemovePopupUI(SbString("popup_set_ok_no", "(Clone)", value));
	}

	public void EH_btn_popup_set_ok_no_OK_Monster_Delete_OK()
	{
		int value = 9999;
		RemovePopupUI(SbString("popup_set_ok_no_monster_delete", "(Clone)", value));
	}
	
	/// <summary>
	/// Closes the same popup as EH_btn_popup_set_ok_no_OK; only the button that calls it differs.
	/// </summary>
	public	void	EH_btn_popup_set_ok_no_NO()
	{
		int value = 9999;
		RemovePopupUI(SbString("popup_set_ok_no", "(Clone)", value));
	}

    //	==============================================================================================
    //

    public Texture2D GetTexture2D(string strFile)
    {
        // Textures are loaded through ResourceSwitcher on first request and kept by path; later
        // requests return the stored entry without loading again.
        if (m_dicTexture2D.ContainsKey(strFile) == false)
        {
            m_dicTexture2D.Add(strFile, (Texture2D)ResourceSwitcher.Load(strFile));
        }
        return m_dicTexture2D[strFile];
    }

    public	void	ClearTexture2D()
    {
        // The keys are copied first because removing entries from a Dictionary while enumerating
        // it throws an InvalidOperationException.
        List<string> listKey = new List<string>();
        foreach (string key in m_dicTexture2D.Keys)
        {
            listKey.Add(key);
        }

        for (int i = 0; i < listKey.Count; i++)
        {
            m_dicTexture2D[listKey[i]] = null;
            m_dicTexture2D.Remove(listKey[i]);
        }
        m_dicTexture2D.Clear();
        listKey.Clear();
        listKey = null;
    }

    public	void	ClearOriginalUIInfo()
    {
        // Same copy-then-remove pattern as ClearTexture2D, applied to the original-UI-info
        // dictionary.
        List<string> listKey = new List<string>();
        foreach (string key in m_dicOriginalUIInfo.Keys)
        {
            listKey.Add(key);
        }

        for (int i = 0; i < listKey.Count; i++)
        {
            m_dicOriginalUIInfo[listKey[i]] = null;
            m_dicOriginalUIInfo.Remove(listKey[i]);
        }
        m_dicOriginalUIInfo.Clear();
        listKey.Clear();
        listKey = null;
    }

    /// <summary>
    /// Clears and destroys every ParticleSystem component under the UI root, including inactive
    /// ones. Only the components are destroyed; their GameObjects stay.
    /// </summary>
    private void ClearParticle()
    {
        if (null == m_goUIRoot)
        {
            return;
        }
        ParticleSystem[] ps = m_goUIRoot.GetComponentsInChildren<ParticleSystem>(true);
        if (ps != null && ps.Length > 0) 
        {
            for (int i = 0; i < ps.Length; ++i)
            {
                ps[i].Clear(true);
                Destroy(ps[i]);
            }
        }
    }

    protected	void	UpdateUI()
	{
		//	check visible
		UpdateActiveUI();

		//	check fill amount
		UpdateUISpriteFillAmount();

        //  check edit text number
        UpdateEditUILabelTextNumber();
		
		//	rotating
		UpdateRotatingUI();
        
        //  moving
        UpdateMovingUI();

        //  impact
        UpdateImpactUI();

        //  fade
        UpdateFadeUI();

        //  animation
        UpdateAnimationUI();

		// Packets are handled after all the visual updates for this frame.
		UpdatePacket();

        // A logger result code of 2 while logger info is on closes the empty popup and brings up
        // the quit-only disconnection popup.
        if (CSingleton<CGlobalUI>.Instance.m_bLoggerInfo == true &&
            CSingleton<CGlobalUI>.Instance.m_iLoggerResultCode == 2)
        {
			EH_btn_popup_empty();
            StartCoroutine(PopupDissconnectionApp(0.0f));
            return;
        }
    }

    private void onCheckTime(string strValue)
    {
    }
     
	//	add dictionary
    public	bool AddUI( Component component )
    {
        // The first component registered under a name stays. A duplicate name returns false and
        // the existing entry is kept.
        if (m_dicUI.ContainsKey(component.name) == false)
        {
            m_dicUI.Add(component.name, component);
            return true;
        }
        return false;
    }
	
	public	bool	GetUIButtonEnable(string strKey)
	{
		// Reports false both when the button is disabled and when no button is registered under
		// the key.
		if(SetUIButton(strKey))
			return m_dicUIButton[strKey].isEnabled;
		return false;
	}

	public Component GetUI(string strKey)
    {
        if (SetUI(strKey))
            return m_dicUI[strKey];
        return null;
    }

    public Component GetAudioSource(string strKey)
    {
        if (SetAudioSource(strKey))
            return m_dicAudioSource[strKey];
        return null;
    }

    public Component GetUIButton(string strKey)
    {
        if (SetUIButton(strKey))
	        return m_dicUIButton[strKey];
        return null;
    }

    public	Component GetUIJoystick(string strKey)
    {
        if (SetUIJoystick(strKey))
            return m_dicUIJoystick[strKey];
        return null;
    }

    public Component GetUIScrollView(string strKey)
    {
        if (SetUIScrollView(strKey))
            return m_dicUIScrollView[strKey];
        return null;
    }

    public Component GetUIReuseScrollView(string strKey)
    {
        if (SetUIReuseScrollView(strKey))
            return m_dicUIReuseScrollView[strKey];
        return null;
    }

    public Component GetUIButtonMessage(string strKey, UIButtonMessage.Trigger trigger=UIButtonMessage.Trigger.OnClick)
    {
        // Button messages are stored per name and then per trigger, so the same object can have
        // separate OnClick and other entries.
        if (SetUIButtonMessage(strKey, trigger))
            return m_dicUIButtonMessage[strKey][trigger];
        return null;
    }

    /// <summary>
    /// Searches the registered object's whole hierarchy, including inactive children, for the first
    /// component with the given name whose exact type equals type. A subclass of type does not
    /// match.
    /// </summary>
    public Component GetSubUI(string strKey, string strSubKey, Type type)
    {
        if (SetUI(strKey))
        {
            Component[] pComponents = m_dicUI[strKey].GetComponentsInChildren<Component>(true);
            for (int i = 0; i < pComponents.Length; i++)
            {
                //	이름이 맞으면서...
                if (pComponents[i].name == strSubKey)
                {
                    //	타입이 맞으면...
                    if (pComponents[i].GetType() == type)
                    {
                        return pComponents[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Formats the time left until dtLimitDate using the larger two units, with localized unit
    /// texts. A limit less than one minute away, or in the past, gives an empty string.
    /// </summary>
    public	string	GetLimitDate(DateTime dtLimitDate, bool bServerTime2 = true)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strResult = string.Empty;
		TimeSpan timeSpan;
		if	(bServerTime2)
		    timeSpan = dtLimitDate - CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		else
		    timeSpan = dtLimitDate - CSingletonMono<CWebManager>.newInstance.GetRealServerTime();

        // Example: 2 days 5 hours left gives "2", text 10010731, a space, "5" and text 10000528.
        // Exactly 2 days 0 hours drops the hour part and uses text 10000527.
        if (timeSpan.Days > 0)
        {
            //  0d
            if (timeSpan.Hours == 0)
            {
                strResult = SbString(timeSpan.Days, pLangControl.GetText(10000527));
            }
            //  0d 0h
            else
            {
                strResult = SbString(timeSpan.Days, pLangControl.GetText(10010731), " ", timeSpan.Hours, pLangControl.GetText(10000528));
            }
        }
        //  Hourly based
        else if (timeSpan.Hours > 0)
        {
            //  0h
            if (timeSpan.Minutes == 0)
            {
                strResult = SbString(timeSpan.Hours, pLangControl.GetText(10000528));
            }
            //  0h 0m
            else
            {
                strResult = SbString(timeSpan.Hours, pLangControl.GetText(10010732), " ", timeSpan.Minutes, pLangControl.GetText(10000529));
            }
        }
        else if (timeSpan.Minutes > 0)
        {
            //  0m
            strResult = SbString(timeSpan.Minutes, pLangControl.GetText(10000529));
        }
        return strResult;
    }

    /// <summary>
    /// Shows only the largest non-zero unit. For example, 90061 seconds (1 day, 1 hour, 1 minute, 1
    /// second) gives "1" and the day text; under 60 seconds gives an empty string.
    /// </summary>
    public string GetLimitDate(int iTotalSecond)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strResult = string.Empty;
        // A TimeSpan tick is 100 nanoseconds, so each second is 10,000,000 ticks.
        TimeSpan timeSpan = new TimeSpan(iTotalSecond * 10000000L);
        
        if (timeSpan.Days > 0)
        {
            strResult = SbString(timeSpan.Days, pLangControl.GetText(10000527));
        }
        //  Hourly based
        else if (timeSpan.Hours > 0)
        {
            strResult = SbString(timeSpan.Hours, pLangControl.GetText(10000528));
        }
        else if (timeSpan.Minutes > 0)
        {
            strResult = SbString(timeSpan.Minutes, pLangControl.GetText(10000529));
        }
        return strResult;
    }

    /// <summary>
    /// Adds thousands separators to the integer part of a numeric string and keeps the sign and any
    /// decimal part. A null or empty input gives an empty string.
    /// </summary>
    public string InsertComma(string strInput)
    {
        if (string.IsNullOrEmpty(strInput))
        {
            return string.Empty;
        }

        bool bMinus = false;
        if (strInput[0] == '-')
        {
            strInput = strInput.Remove(0, 1);
            bMinus = true;
        }

        int iFloor = 0;
        if (strInput.Contains(".")) 
        {
            // iFloor counts the decimal point and the digits after it, for example "1234.5" gives
            // 2, so the commas start three digits before the point.
            iFloor = strInput.Length - strInput.IndexOf(".");
        }

        string strOutput = strInput;
        // Each pass inserts a comma i characters from the end, and i grows by 4 to cover the three
        // digits plus the comma just added. "1234567" becomes "1234,567" and then "1,234,567";
        // "1234.5" becomes "1,234.5".
        for (int i = iFloor + 3; i < strOutput.Length; strOutput = strOutput.Insert(strOutput.Length - i, ","), i += 4)
        {
            //	loop
        }

        if (bMinus)
        {
            strOutput = strOutput.Insert(0, "-");
        }

        return strOutput;
    }

    /// <summary>
    /// Shortens a digit string to one decimal place plus a suffix from CDefine.strListAlphabet for
    /// each thousand step. iFloor says how many of the last digits are decimals. "0" comes back
    /// unchanged.
    /// </summary>
    public	string	InsertAlphabet(string strInput, int iFloor = 0, bool bPVP = false)
	{
		if(strInput == "0")
			return strInput;
		
		bool bMinus = false;
		if(strInput[0] == '-')
		{
			strInput = strInput.Remove(0, 1);
			bMinus = true;
		}
		
		// With no decimals, up to three digits are returned as they are, for example "999".
		if(strInput.Length <= 3 &&
			iFloor == 0)
		{
			if(strInput[0] == '.')
				strInput = strInput.Insert(0, "0");
				
			if(bMinus)
				strInput = strInput.Insert(0, "-");
			
			return strInput;
		}
		
		int length = 0;
		// If there are fewer digits than iFloor, zeros are added in front, for example "5" with
		// iFloor 2 becomes "05".
		if(strInput.Length - iFloor < 0)
		{
			length = iFloor - strInput.Length;
			for(int i=0; i<length; ++i)
				strInput = strInput.Insert(0, "0");
		}
		
		// When the whole part has at most three digits, only a decimal point is inserted and
		// trailing zeros are cut. "5" with iFloor 2 gives "0.05", "1500" with iFloor 2 gives "15",
		// and "12345" with iFloor 3 gives "12.345".
		if( strInput.Length >= iFloor &&
			strInput.Length - iFloor <= 3 &&
			iFloor != 0)
        {
            strInput = strInput.Insert(strInput.Length - iFloor, ".");

            length = strInput.Length;
            for(int i=length - 1; i>=0; --i)
            {
                if(strInput[i] == '0')
                    strInput = strInput.Substring(0, i);
                else
                    break;
            }
			
			if(strInput.IndexOf(".") == strInput.Length - 1)
			{
				strInput = strInput.Substring(0, strInput.Length - 1);
			}
			
			if(strInput[0] == '.')
				strInput = strInput.Insert(0, "0");
				
			if(bMinus)
				strInput = strInput.Insert(0, "-");
			
			return strInput;
        }

        // iIndex is the number of full three-digit groups above the leading group. The point goes
        // before them, and the string is cut to one digit after it; "12345" gives iIndex 1 and
        // "12.3".
        int iIndex = (strInput.Length - 1 - iFloor) / 3;
        strInput = strInput.Insert(strInput.Length - iFloor - (iIndex * 3), ".");
        strInput = strInput.Substring(0, strInput.Length - iFloor - (iIndex * 3) + 2);

        // Trailing zeros are stripped and then a bare trailing point, so "1000000" goes "1.0",
        // then "1.", then "1".
        length = strInput.Length;
        for(int i=length - 1; i>=0; --i)
        {
            if(strInput[i] == '0')
                strInput = strInput.Substring(0, i);
            else
                break;
        }
		
		if(strInput.IndexOf(".") == strInput.Length - 1)
		{
			strInput = strInput.Substring(0, strInput.Length - 1);
		}
		
		
		
		// iIndex is moved down by one so that the first thousand step uses entry 0. "12345" ends
		// as "12.3" plus strListAlphabet[0], and "1000000" as "1" plus strListAlphabet[1].
		if(iIndex > 0)
			iIndex --;
		
		// Once the steps go past the list length, a leading letter strListAlphabet[iAlphaPower -
		// 1] is added before the letter for the remainder, which gives two-letter suffixes.
		int iAlphaPower = iIndex / CDefine.strListAlphabet.Length;
		int iAlphaIndex = iIndex % CDefine.strListAlphabet.Length;

        if (iAlphaPower > 0 && CDefine.strListAlphabet.Length > iAlphaPower - 1 )
        {
            strInput = strInput.Insert(strInput.Length, CDefine.strListAlphabet[iAlphaPower - 1] );
        }
        // The PVP form puts a space before the suffix and upper-cases it.
        if (bPVP )
        {
            strInput = strInput.Insert(strInput.Length, " " + CDefine.strListAlphabet[iAlphaIndex].ToUpper());
        }
		else
		{	
		    strInput = strInput.Insert(strInput.Length, CDefine.strListAlphabet[iAlphaIndex]);
		}    

		if(strInput[0] == '.')
			strInput = strInput.Insert(0, "0");
			
		if(bMinus)
			strInput = strInput.Insert(0, "-");

		return strInput;
	}

    /// <summary>
    /// Looks up a UI component and caches it in m_pComponent. A repeat call with the same name
    /// returns true without a dictionary lookup, and a miss clears the cache.
    /// </summary>
    private bool SetUI(string strKey)
    {
        if (m_dicUI == null)
            return false;

        if (m_pComponent != null && m_pComponent.name == strKey)
            return true;

        m_pComponent = null;
        if (m_dicUI.ContainsKey(strKey))
        {
            m_pComponent = m_dicUI[strKey];
            return true;
        }
        return false;
    }

    private bool SetAudioSource(string strKey)
    {
        if (m_dicAudioSource == null)
            return false;

        if (m_pAudioSource != null && m_pAudioSource.name == strKey)
            return true;

        m_pAudioSource = null;
        if (m_dicAudioSource.ContainsKey(strKey))
        {
            m_pAudioSource = m_dicAudioSource[strKey];
            // A destroyed Unity object compares equal to null, so a stale entry is removed here
            // and counts as not found.
            if (m_pAudioSource == null)
            {
                m_dicAudioSource.Remove(strKey);
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same caching pattern as SetUI, storing the match in m_pUIButton for GetUIButton and
    /// GetUIButtonEnable.
    /// </summary>
    private bool SetUIButton(string strKey)
    {
        if (m_dicUIButton == null)
            return false;

        if (m_pUIButton != null && m_pUIButton.name == strKey)
            return true;

        m_pUIButton = null;
        if (m_dicUIButton.ContainsKey(strKey))
        {
            m_pUIButton = m_dicUIButton[strKey];
            return true;
        }
        return false;
    }
}
