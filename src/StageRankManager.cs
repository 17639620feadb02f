/*
 * Keeps a cache of stage rankings per tab, keyed by the rank type, week and world chosen in
 * COptionControl, each key with its own expiry time. Init shows the cached ranking while its key
 * has not expired; otherwise it posts stagerank. ResponseStageRank then stores the answer under
 * the key current when the answer arrives and refreshes the panel. SendStageResult posts a record
 * and clears every expiry, so the next Init of any tab asks the server again. The report sender
 * ignores its answer; the login log's answer sets fields on CGlobalUI.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Stage rankings: sends the player's records, fetches the ranking of the type, week and world
/// chosen in COptionControl (at most once a minute each), and sends the client's reports.
/// </summary>
public class StageRankManager : MonoBehaviour
{
	CUI m_CUI;
	/// <summary>
	/// The list GetList hands out; it is the same object as the cache entry it came from.
	/// </summary>
	List<stStageRank> m_lstRank = new List<stStageRank>();
	/// <summary>
	/// The player's own row, taken from the USER section.
	/// </summary>
	stStageRank m_sUser = new stStageRank();
	/// <summary>
	/// Expiry per key in unscaled seconds; an absent or passed key means the server is asked.
	/// </summary>
	Dictionary<string, float> m_dicRefreshTime = new Dictionary<string, float>();
	Dictionary<string, List<stStageRank>> m_dicRank = new Dictionary<string, List<stStageRank>>();
	Dictionary<string, stStageRank> m_dicUser = new Dictionary<string, stStageRank>();

	/// <summary>
	/// Static shortcut to the CSingletonMono instance.
	/// </summary>
	public static StageRankManager newInstance
	{
		get { return CSingletonMono<StageRankManager>.newInstance; }
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}

	public List<stStageRank> GetList()
	{
		// Returns the cached list itself, not a copy, so a caller's changes alter the cache.
		return m_lstRank;
	}

	public stStageRank GetUser()
	{
		return m_sUser;
	}

	public void ClearRefreshTime()
	{
		m_dicRefreshTime.Clear();
	}

	string GetKey(COptionControl pOption)
	{
		// Enum values format as their names; for example, the type stage gives a key beginning
		// with "stage_".
		return pOption.eRankType + "_" + pOption.eRankWeek + "_" + pOption.eRankWorld;
	}

	/// <summary>Shows the ranking of the current tabs, asking the server when the cache is older than 60 s.</summary>
	public void Init()
	{
		COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		string strKey = GetKey(pOption);
		// A cache hit needs a stored expiry that has not been reached yet.
		if (m_dicRefreshTime.ContainsKey(strKey) && Time.unscaledTime < m_dicRefreshTime[strKey])
		{
			m_lstRank = m_dicRank[strKey];
			m_sUser = m_dicUser[strKey];
			RefreshUI();
			return;
		}
		// The expiry is set as the request goes out. Asked at 100 s, the key counts as fresh until
		// 160 s, and unscaled time keeps counting while Time.timeScale is 0.
		m_dicRefreshTime[strKey] = Time.unscaledTime + 60f;

		WWWForm form = new WWWForm();
		form.AddField("cmd", "stagerank");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("type", (int)pOption.eRankType);
		form.AddField("week", (int)pOption.eRankWeek);
		form.AddField("world", (int)pOption.eRankWorld);
		form.AddField("country", CSingleton<CGlobalUI>.Instance.m_strCountry);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseStageRank, false, 30009));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	/// <summary>
	/// RANK and USER rows share this layout; each numeric field arrives as a string and is parsed.
	/// </summary>
	stStageRank ParseRank(JSONNode row)
	{
		stStageRank sRank = new stStageRank();
		sRank.iRank = int.Parse((string)row["iRank"]);
		sRank.lUserSeq = long.Parse((string)row["lUserSeq"]);
		sRank.strNick = (string)row["strNick"];
		sRank.strCountry = (string)row["strCountry"];
		sRank.iEmblem = int.Parse((string)row["iEmblem"]);
		sRank.lValue = long.Parse((string)row["lValue"]);
		sRank.btDifficult = byte.Parse((string)row["btDifficult"]);
		sRank.lGuildSeq = long.Parse((string)row["lGuildSeq"]);
		sRank.strName = (string)row["strName"];
		sRank.strGuildMark = (string)row["strGuildMark"];
		return sRank;
	}

	void ResponseStageRank(string data)
	{
		if (m_CUI != null)
			m_CUI.EH_btn_popup_empty();
		COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		// The key is read when the answer arrives, so the result is stored under whichever tabs
		// are selected then.
		string strKey = GetKey(pOption);
		List<stStageRank> lstRank = new List<stStageRank>();
		// With no USER row, a default stStageRank is stored for the player.
		stStageRank sUser = new stStageRank();
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				switch ((string)node[i][j]["strSection"])
				{
					case "RANK":
						lstRank.Add(ParseRank(node[i][j]));
						break;
					case "USER":
						sUser = ParseRank(node[i][j]);
						break;
				}
			}
		}
		// The cache entry and the shown list become the same object.
		m_dicRank[strKey] = m_lstRank = lstRank;
		m_dicUser[strKey] = m_sUser = sUser;
		RefreshUI();
	}

	void RefreshUI()
	{
		if (m_CUI == null)
			return;
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.stageRank);
		if (pChild != null)
			pChild.StartCoroutine(((CChildStageRankUI)pChild).InitScroll(0f));
	}

	/// <summary>
	/// Sends a record: the best stage for the stage ranking, the hell gate clears for the hell
	/// gate ranking, lValue for the others; the server keeps each player's best.
	/// </summary>
	public void SendStageResult(COptionControl.e_RankType eRankType, int iDifficult, long lValue)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// For these two types the lValue passed in is replaced by the player's own totals.
		if (eRankType == COptionControl.e_RankType.stage)
			lValue = pUserInfo.iTotalMaxStage;
		else if (eRankType == COptionControl.e_RankType.hell_gate_damage)
			lValue = pUserInfo.iHellGateCount;

		WWWForm form = new WWWForm();
		form.AddField("cmd", "stagerankset");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("type", (int)eRankType);
		form.AddField("difficult", iDifficult);
		form.AddField("value", lValue.ToString());
		form.AddField("nick", pUserInfo.strName);
		form.AddField("country", CSingleton<CGlobalUI>.Instance.m_strCountry);
		form.AddField("emblem", pUserInfo.iEmblem);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, null, false, 30004));
		// All expiries are cleared so that every tab fetches again after the new record.
		ClearRefreshTime();
	}

	/// <summary>Client report (clock drift and the like): a code and its value.</summary>
	public void SendSetReport(int iCode, string strValue)
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "setreport");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("code", iCode);
		form.AddField("value", strValue);
		// No callback; the answer is not read.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, null, false, 30001));
	}

	/// <summary>Login log: 0 for a new account, 1 for a returning one.</summary>
	public void RequestLogger(int iType)
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "logger");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("type", iType);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseLogger, false, 30000));
	}

	/// <summary>Result 2 means the account was opened elsewhere (the title then closes the session).</summary>
	void ResponseLogger(string data)
	{
		CGlobalUI pGlobal = CSingleton<CGlobalUI>.Instance;
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				// Each field is checked before parsing, since a row may carry only one of the two.
				if (node[i][j]["iResultCode"] != null)
					pGlobal.m_iLoggerResultCode = int.Parse((string)node[i][j]["iResultCode"]);
				if (node[i][j]["lLogger"] != null)
					pGlobal.lLogger = long.Parse((string)node[i][j]["lLogger"]);
			}
		}
		// The flag is set even when no row held either field, so the previous values stay in
		// place.
		pGlobal.m_bLoggerInfo = true;
	}
}
