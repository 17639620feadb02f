using System.Xml;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Sign-in to the platform's game service and the cloud save menu. The service answers through
/// AndroidManager (onInitGooglePlayComplete); a request made before sign-in is carried out once
/// it succeeds.
/// </summary>
public class LoginManager : CSingletonMono<LoginManager>
{
	public enum e_CloudType
	{
		save,
		load,
	}

	public enum e_GoogleLogin
	{
		option,
		showGoogleMenu,
		showAchievement,
		showLeaderboard,
	}

	/// <summary>A cloud load has replaced the local data this session; local saving stops.</summary>
	public bool m_bCloudLoadOK;

	CUI m_pUI;
	bool m_bCloudAfterLogin;
	e_GoogleLogin m_eGoogleLogin = e_GoogleLogin.option;
	e_CloudType m_eCloudType = e_CloudType.load;

	const string CLOUD_SAVE_PANEL = "demong_cloud_set";
	const string CLOUD_LOAD_PANEL = "demong_cloud_load_set";

	/// <summary>Signed in: the service's own state, so a sign-out (SetGoogleApiClientLogout) counts at once.</summary>
	public bool bGoogleLogin
	{
		get { return AndroidManager.Instance.IsConnectedGoogleApiClient(); }
	}

	public void SetUI(CUI pUI)
	{
		m_pUI = pUI;
	}

	/// <summary>
	/// True when signed in. Otherwise asks the service to sign in (eLogin says what for) and
	/// returns false; the caller stops there.
	/// </summary>
	public bool EH_btn_Login_GooglePlay(e_GoogleLogin eLogin)
	{
		m_eGoogleLogin = eLogin;
		if (bGoogleLogin)
			return true;

		AndroidManager.Instance.SetGoogleApiClientLogin();
		return false;
	}

	/// <summary>
	/// The service's answer to a sign-in request: a waiting cloud request goes on, or is refused
	/// with the error popup when sign-in failed.
	/// </summary>
	public void onInitGooglePlayComplete(bool bSuccess)
	{
		// Signed in, the account is a Google one (the options' logout sets it back to none).
		if (bSuccess)
			CSingleton<CFileControl>.Instance.eLoginType = CFileControl.e_LoginType.google;
		// The options panel, when open, shows the new state.
		CChildOptionUI pOptionUI = m_pUI != null ? m_pUI.GetChildUI(CChildUI.EChildID.option) as CChildOptionUI : null;
		if (pOptionUI != null)
			pOptionUI.SetTextGoogleLogin();
		bool bCloud = m_bCloudAfterLogin;
		m_bCloudAfterLogin = false;
		if (bCloud == false)
			return;

		if (bSuccess)
			StartCloud();
		else if (m_pUI != null)
		{
			CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(m_pUI.SbString(pLanguage.GetText(10006028), "[login]"), null, "RemovePopupUI", m_pUI);
		}
	}

	/// <summary>
	/// Cloud save / load button: the button's data says which. Signs in first when needed, then
	/// syncs the server time and goes on in CloudAfterProcess.
	/// </summary>
	public void EH_btn_Cloud(object data)
	{
		GameObject go = data as GameObject;
		if (m_pUI != null && go != null)
		{
			object pType = m_pUI.GetUIData(go.name, UIButtonMessage.Trigger.OnClick);
			if (pType is e_CloudType)
				m_eCloudType = (e_CloudType)pType;
		}

		// The sign-in answer may come at once, so the request waits before sign-in is asked for.
		m_bCloudAfterLogin = true;
		if (EH_btn_Login_GooglePlay(e_GoogleLogin.option))
		{
			m_bCloudAfterLogin = false;
			StartCloud();
		}
	}

	void StartCloud()
	{
		if (m_pUI != null)
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_pUI);
		CSingletonMono<CWebManager>.newInstance.ReTimeServerForCloud();
	}

	/// <summary>
	/// After the time sync: uploads the save, or asks the server for its copy (dataforceload, with
	/// no progress of the device's to weigh it against, as the title's check sends).
	/// </summary>
	public void CloudAfterProcess()
	{
		if (m_eCloudType == e_CloudType.save)
		{
			CSingleton<CFileControl>.Instance.SaveFile(true, false);
			return;
		}

		WWWForm form = new WWWForm();
		form.AddField("cmd", "dataforceload");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
		form.AddField("storetype", (int)CDefine.STORETYPE);
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_pUI);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseForceLoad, false, 90009));
	}

	/// <summary>
	/// Loads the server's copy and, as the title's forced load does, writes it locally and sends
	/// the player back to the title; with no copy the load error popup shows.
	/// </summary>
	void ResponseForceLoad(string data)
	{
		CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		pLanguage.pUI.EH_btn_popup_empty();

		string strData = null;
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				if (node[i][j]["strSection"] == "DATA")
					strData = node[i][j]["strData"];
			}
		}

		if (string.IsNullOrEmpty(strData))
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguage.pUI.SbString(pLanguage.GetText(10006028), "[104]"), null, "RemovePopupUI", pLanguage.pUI);
			return;
		}

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(strData);
		CSingleton<CFileControl>.Instance.LoadFile(true, null, xmlDoc);
		CSingleton<CFileControl>.Instance.CompleteCloudLoad();
		m_bCloudLoadOK = true;
		// The field stops behind the popup: its rounds would otherwise go on from the stage and
		// gold played before the load and write them into the loaded user (the title starts it again).
		Time.timeScale = 0f;
	}

	/// <summary>
	/// Shows the cloud panel of the current kind with the newest cloud save's time (bShow), or
	/// closes it.
	/// </summary>
	public void PopupCloudMenu(bool bShow)
	{
		if (m_pUI == null)
			return;

		string strPanel = m_eCloudType == e_CloudType.save ? CLOUD_SAVE_PANEL : CLOUD_LOAD_PANEL;
		string strClone = strPanel + "(Clone)";
		if (bShow == false)
		{
			if (m_pUI.GetUI(strClone) != null)
				m_pUI.RemovePopupUI(strClone, true);
			return;
		}

		if (m_pUI.GetUI(strClone) == null)
		{
			GameObject goPanel = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + strPanel));
			m_pUI.AddDynamicUI(goPanel.transform, "Anchor");
			m_pUI.AddPopupUI(goPanel.name, CChildUI.EChildID.none);
		}
		m_pUI.EditButtonLinkScript("Btt_cloud_close", m_pUI, UIButtonMessage.Trigger.OnClick);
		m_pUI.EditButtonLinkFunction("Btt_cloud_close", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		var lstCloudData = CSingleton<CFileControl>.Instance.GetCloudData();
		m_pUI.EditUILabelText("txt_cloud_date", lstCloudData.Count > 0 ? lstCloudData[0].dateTime.ToString() : string.Empty);
	}
}
