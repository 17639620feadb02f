global using EControlID = CControl.EControlID;

using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;

/// <summary>
/// The client: owns every control (CControl.EControlID), the player's user and the play mode,
/// reads the account (the options) when it creates them, before the first scene reads them, counts
/// the controls' table loads and, once they are in, loads the account and save files.
/// Every scene's UI calls Init in Awake and Update each frame.
/// </summary>
public class CClient : CSingleton<CClient>
{
	Dictionary<EControlID, CControl> m_dicControl;
	CUser m_pUser;
	CGameMode m_pGameMode = new CGameMode();
	CUI m_pUI;

	int m_iTryControlLoad;
	int m_iControlLoadComplete;
	bool m_bFileLoadComplete;
	bool m_bUITableLoad;

	public CUser pUser
	{
		get { return m_pUser; }
		set { m_pUser = value; }
	}

	public CGameMode pGameMode
	{
		get { return m_pGameMode; }
		set { m_pGameMode = value; }
	}

	/// <summary>
	/// The first call creates the controls and the local user (sequence 0) and starts every
	/// load; each call hands the current scene's UI to the controls.
	/// </summary>
	public void Init()
	{
		m_pUI = FindCurrentUI();

		if (m_dicControl == null)
		{
			CreateControl();
			CSingleton<CFileControl>.Instance.LoadAccount();

			ResourceSwitcher.Init();
			ResourceSwitcher.LoadDefaultSettingXML();

			// The loads run on the web manager, which is kept across scenes.
			CWebManager pWebManager = CSingletonMono<CWebManager>.newInstance;
			pWebManager.TimeServer();
			pWebManager.TimeServer2();
			foreach (CControl pControl in m_dicControl.Values)
				pWebManager.StartCoroutine(pControl.LoadFromFile());
		}
		// The first scene UI loads the tables that run on it (a client readied before any scene waits for one).
		if (m_pUI != null && m_bUITableLoad == false)
		{
			m_bUITableLoad = true;
			m_pUI.LoadFromFileControl();
		}

		foreach (CControl pControl in m_dicControl.Values)
			pControl.pUI = m_pUI;
	}

	void CreateControl()
	{
		m_dicControl = new Dictionary<EControlID, CControl>();
		m_iTryControlLoad = 0;
		m_iControlLoadComplete = 0;
		m_bFileLoadComplete = false;
		m_bUITableLoad = false;

		AddControl(new CMapControl(EControlID.CI_MAP_CONTROL, 0f));
		AddControl(new CUnitControl(EControlID.CI_UNIT_CONTROL, 0f));
		AddControl(new CShopControl(EControlID.CI_SHOP_CONTROL, 0f));
		AddControl(new CVisualControl(EControlID.CI_VISUAL_CONTROL, 0f));
		AddControl(new CSoundControl(EControlID.CI_SOUND_CONTROL, 0f));
		AddControl(new CLanguageControl(EControlID.CI_LANG_CONTROL, 0f));
		AddControl(new CEventControl(EControlID.CI_EVENT_CONTROL, 0f));
		AddControl(new COptionControl(EControlID.CI_OPTION_CONTROL, 0f));
		AddControl(new CSkillControl(EControlID.CI_SKILL_CONTROL, 0f));
		AddControl(new CCardControl(EControlID.CI_CARD_CONTROL, 0f));
		AddControl(new CUserControl(EControlID.CI_USER_CONTROL, 0f));
		AddControl(new CSystemMessageControl(EControlID.CI_SYSTEM_MESSAGE_CONTROL, 0f));
		AddControl(new CLoadingControl(EControlID.CI_LOADING_CONTROL, 0f));
		AddControl(new CNoticeControl(EControlID.CI_NOTICE_CONTROL, 0f));
		AddControl(new CCharacterControl(EControlID.CI_CHARACTER_CONTROL, 0f));
		AddControl(new CAchieveControl(EControlID.CI_ACHIEVE_CONTROL, 0f));
		AddControl(new CItemControl(EControlID.CI_ITEM_CONTROL, 0f));
		AddControl(new CTutorialControl(EControlID.CI_TUTORIAL_CONTROL, 0f));
		AddControl(new CQuestControl(EControlID.CI_QUEST_CONTROL, 0f));
		AddControl(new CGachaControl(EControlID.CI_GACHA_CONTROL, 0f));
		AddControl(new CAdvanceControl(EControlID.CI_ADVANCE_CONTROL, 0f));
		AddControl(new CDailyControl(EControlID.CI_DAILY_CONTROL, 0f));
		AddControl(new CPetControl(EControlID.CI_PET_CONTROL, 0f));
		AddControl(new CNewRaidControl(EControlID.CI_NEWRAID_CONTROL, 0f));

		foreach (CControl pControl in m_dicControl.Values)
			pControl.Init();

		// The player is user 0 until the server or the save gives the real sequence.
		m_pUser = new CUser();
		((CUserControl)Control(EControlID.CI_USER_CONTROL)).AddUser(m_pUser);
	}

	void AddControl(CControl pControl)
	{
		pControl.dicControl = m_dicControl;
		m_dicControl[pControl.ControlID] = pControl;
	}

	/// <summary>The newest scene UI that is alive (the one whose Awake is running).</summary>
	static CUI FindCurrentUI()
	{
		Object[] arrUI = Object.FindObjectsOfType(typeof(CUI));
		return arrUI.Length > 0 ? (CUI)arrUI[arrUI.Length - 1] : null;
	}

	public CControl Control(EControlID eControlID)
	{
		CControl pControl;
		if (m_dicControl != null && m_dicControl.TryGetValue(eControlID, out pControl))
			return pControl;
		return null;
	}

	/// <summary>
	/// Reads the frame's touches, drives the network clients, steps the controls on their periods,
	/// and, once the tables are in, loads the account again (its settings now applied with the texts) and the save.
	/// </summary>
	public void Update()
	{
		if (m_dicControl == null)
			return;

		CSingleton<CInput>.Instance.Update();
		CSingleton<CNetClient>.Instance.Update();
		foreach (CControl pControl in m_dicControl.Values)
		{
			if (pControl.IsNowUpdateTime())
				pControl.Update();
		}

		if (m_bFileLoadComplete == false && IsControlLoadComplete())
		{
			m_bFileLoadComplete = true;
			CSingleton<CFileControl>.Instance.LoadAccount();
			// The server the account was on (the patch scene's part): its addresses and its save file.
			SelectServerManager pServers = SelectServerManager.newInstance;
			if (pServers.GetServerList().Exists(s => s.iIndex == pServers.iServerIndex))
				pServers.SelectServerOK(pServers.iServerIndex);
			CSingleton<CFileControl>.Instance.LoadFile();
		}
	}

	/// <summary>Tears every control down and closes the network; the next Init builds them again.</summary>
	public void OnDestroy()
	{
		if (m_dicControl == null)
			return;

		CSingleton<CNetClient>.Instance.Close();
		foreach (CControl pControl in m_dicControl.Values)
			pControl.OnDestroy();
		m_dicControl = null;
		m_pUser = null;
		m_pUI = null;
	}

	public void SetMyUser(CUser pUser)
	{
		m_pUser = pUser;
	}

	public void AddTryControlLoad()
	{
		++m_iTryControlLoad;
	}

	public void AddControlLoadComplete()
	{
		++m_iControlLoadComplete;
	}

	/// <summary>True once every control has reported its load complete.</summary>
	public bool IsControlLoadComplete()
	{
		return m_dicControl != null && m_iControlLoadComplete >= m_dicControl.Count;
	}

	public bool IsLoadDefaultSettingComplete()
	{
		return ResourceSwitcher.m_bLoadDefaultSetting;
	}

	public bool IsFileLoadComplete()
	{
		return m_bFileLoadComplete;
	}

	/// <summary>Signed in to the platform's game service (through LoginManager).</summary>
	public bool IsSociallocalUserauthenticated()
	{
		LoginManager pLoginManager = CSingletonMono<LoginManager>.Instance;
		return (Object)pLoginManager != null && pLoginManager.bGoogleLogin;
	}

	/// <summary>Reports an achievement's progress to the game service when signed in.</summary>
	public void SocialReportProgress(string strAchieveID, double dProgress)
	{
		if (IsSociallocalUserauthenticated() && dProgress >= 100.0)
			AndroidManager.Instance.SetGoogleApiClientAchievements(strAchieveID);
	}

	/// <summary>Analytics event; this build has no analytics service, so it is dropped.</summary>
	public void TrackEvent(string strCategory, string strAction, string strLabel = "", string strValue = "", long lCount = 0)
	{
	}

	/// <summary>Sends the Adjust event registered for the category (none when it has no token).</summary>
	public void AdjustTrackEvent(string strCategory)
	{
		string strToken = CDefine.GetAdjust(strCategory);
		if (!string.IsNullOrEmpty(strToken))
			Adjust.trackEvent(new AdjustEvent(strToken));
	}
}
