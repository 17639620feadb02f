/*
 * Talks to the account server for the arena. Each request is built by NewForm (cmd plus the
 * player's userseq) and sent by Post through CWebManager's Send coroutine with a process number.
 * Each response is a JSON array of tables of rows, read by strSection or iResultCode. The values
 * go into the player's cPVPInfo, the arena team, item counts and opponent CUser records in
 * CUserControl. RequestPvpInfo has to answer before RequestPvpStart, because the start sends
 * lEnemySeq and iPvpKey, which only the ENEMYINFO and PVPDATE rows set. m_lstMatchEnemy collects
 * fought opponents from MATCH rows and successful starts; nothing in this class empties it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Arena (PvP): the player's arena state and opponent (cmd=pvpmatch), the start of a fight
/// (cmd=pvpstart), the weekly reward and reset, and the arena mails.
/// </summary>
public class PvpRankManager : MonoBehaviour
{
	/// <summary>
	/// UI root used to find open panels and to show or close the empty popup; every use checks it
	/// for null.
	/// </summary>
	CUI m_CUI;
	/// <summary>
	/// Seqs of opponents already fought; each Add is guarded by Contains, so every seq appears
	/// once.
	/// </summary>
	List<long> m_lstMatchEnemy = new List<long>();
	float m_fRefreshTime;

	void Awake()
	{
		// Keeps the object, and with it the match list, alive through scene loads such as the one
		// ResponsePvpStart requests.
		DontDestroyOnLoad(this);
	}

	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}

	public void ClearRefreshTime()
	{
		m_fRefreshTime = 0f;
	}

	/// <summary>True when the player already fought this opponent in the current arena key.</summary>
	public bool GetMatchEnemy(long lUserSeq)
	{
		return m_lstMatchEnemy.Contains(lUserSeq);
	}

	WWWForm NewForm(string strCmd)
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", strCmd);
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		return form;
	}

	/// <summary>
	/// Send runs as a coroutine on CWebManager's instance, not on this object, and posts to
	/// ACCOUNT_URL; callback may be null, as in RequestPvpReward.
	/// </summary>
	void Post(WWWForm form, Action<string> callback, int iProcessNum)
	{
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, callback, false, iProcessNum));
	}

	public void RequestPvpInfo(int iProcessNum)
	{
		m_fRefreshTime = Time.unscaledTime + 60f;
		Post(NewForm("pvpmatch"), ResponsePvpInfo, iProcessNum);
	}

	void ResponsePvpInfo(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cPVPInfo pInfo = pUserInfo.pPVPInfo;
		CUserControl pUserControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL) as CUserControl;
		// Every response is walked as node[i][j]. Rows of sections not named below are ignored,
		// and a missing or non-numeric field makes the Parse call throw.
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				JSONNode row = node[i][j];
				switch ((string)row["strSection"])
				{
					case "PVPDATE":
						// ENEMYINFO copies this key into iEnemyPvpKey, so the two keys match only
						// when PVPDATE comes before ENEMYINFO in the answer.
						pInfo.iPvpKey = int.Parse((string)row["iPvpKey"]);
						pInfo.dtResetDate = DateTime.Parse((string)row["dtPvpDate"]);
						break;
					case "PVPINFO":
						pInfo.iPoint = int.Parse((string)row["iPoint"]);
						pInfo.iPvpWin = int.Parse((string)row["iPvpWin"]);
						pInfo.iPvpLose = int.Parse((string)row["iPvpLose"]);
						pInfo.iRank = int.Parse((string)row["iRank"]);
						pInfo.iUserCount = int.Parse((string)row["iTotalUser"]);
						pInfo.btBotCount = byte.Parse((string)row["btBotCount"]);
						break;
					case "PVPTEAM":
						pInfo.iPvpCount = int.Parse((string)row["iPvpCount"]);
						pInfo.iPvpMaxCount = int.Parse((string)row["iPvpMaxCount"]);
						pInfo.lPvpCountDateKey = long.Parse((string)row["lPvpCountDateKey"]);
						pInfo.btRefresh = byte.Parse((string)row["btRefresh"]);
						// The arena team the server keeps (slot 99 = empty), also the team the ready panel shows.
						cTeamInfo pTeam = pUserInfo.GetTeam(e_TeamType.pvp, false);
						// The team is reset, then filled only from slots not marked 99.
						pTeam.Reset();
						pTeam.eTeamFormation = (e_TeamFormation)byte.Parse((string)row["btTeamFormation"]);
						// s is zero-based while the fields are btSlot1 to btSlot5; for example, s
						// = 2 reads btSlot3 and places that character in slot 2.
						for (byte s = 0; s < 5; s++)
						{
							int iIndex = int.Parse((string)row["btSlot" + (s + 1)]);
							if (iIndex != 99)
								pTeam.AddTeamCharacter(new cTeamCharacter(s, iIndex, 0));
						}
						// The global copy is the one ResponsePvpStart later copies into pvpBuffer.
						CSingleton<CGlobalUI>.Instance.pPVPTeamInfo.Copy(pTeam);
						break;
					case "ITEMINFO":
						pUserInfo.SetItemCount(int.Parse((string)row["iItemIndex"]), int.Parse((string)row["iItemCount"]));
						break;
					case "ENEMYINFO":
						{
							long lEnemy = long.Parse((string)row["lUserSeq"]);
							// A known opponent is reused. An unknown one is created and added, so
							// GetUser finds it again when the fight starts.
							CUser pEnemy = pUserControl.GetUser(lEnemy);
							if (pEnemy == null)
							{
								pEnemy = new CUser();
								pEnemy.lUserSeq = lEnemy;
								pUserControl.AddUser(pEnemy);
							}
							pEnemy.pUserInfo.strName = (string)row["strNick"];
							pEnemy.pUserInfo.iEmblem = int.Parse((string)row["iEmblem"]);
							pEnemy.pUserInfo.btPVPTeam = 1;
							pEnemy.eFriendType = CUser.e_FriendType.none;
							// This seq is what RequestPvpStart sends as enemyseq.
							pInfo.lEnemySeq = lEnemy;
							pInfo.iEnemyPvpKey = pInfo.iPvpKey;
							pInfo.iEnemyPoint = int.Parse((string)row["iPoint"]);
						}
						break;
					case "MATCH":
						{
							long lEnemy = long.Parse((string)row["lEnemySeq"]);
							if (!m_lstMatchEnemy.Contains(lEnemy))
								m_lstMatchEnemy.Add(lEnemy);
						}
						break;
				}
			}
		}
		// Runs once after all rows, whatever sections came.
		RefreshReadyUI();
	}

	void RefreshReadyUI()
	{
		if (m_CUI == null)
			return;
		// Each panel refreshes only when GetChildUI finds it open.
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.pvpReady);
		if (pChild != null)
			((CChildPvpReadyUI)pChild).ResetDisplay();
		pChild = m_CUI.GetChildUI(CChildUI.EChildID.pvpmatch);
		if (pChild != null)
			((CChildPvpMatchUI)pChild).ResetDisplayTicket();
	}

	/// <summary>Spends one ticket and registers the fight against the matched opponent.</summary>
	public void RequestPvpStart(cTeamInfo pTeamInfo, bool bRematch, Action<string> callback)
	{
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo;
		WWWForm form = NewForm("pvpstart");
		form.AddField("enemyseq", pInfo.lEnemySeq.ToString());
		form.AddField("pvpkey", pInfo.iPvpKey);
		form.AddField("rematch", bRematch ? 1 : 0);
		form.AddField("formation", ((byte)pTeamInfo.eTeamFormation).ToString());
		// Slots 0 to 4 are sent as slot1 to slot5, matching the btSlot numbering read by
		// ResponsePvpInfo.
		for (byte i = 0; i < 5; i++)
			form.AddField("slot" + (i + 1), pTeamInfo.GetCharacterIndex(i));
		Post(form, callback, 31002);
		// The empty popup opened here is closed by ReadStart when the answer arrives.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	bool ReadStart(string data)
	{
		if (m_CUI != null)
			m_CUI.EH_btn_popup_empty();
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo;
		// The result that decides success is the one from the last row read. For example, rows
		// coded 1 then 0 take the counts from the first row, yet the method returns false.
		int iResultCode = 0;
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				JSONNode row = node[i][j];
				iResultCode = int.Parse((string)row["iResultCode"]);
				if (iResultCode != 1)
					continue;
				pInfo.iPvpCount = int.Parse((string)row["iPvpCount"]);
				pInfo.lPvpCountDateKey = long.Parse((string)row["lPvpCountDateKey"]);
				pInfo.iPoint = int.Parse((string)row["iPoint"]);
			}
		}
		// The opponent counts as fought only after a successful start.
		if (iResultCode == 1 && !m_lstMatchEnemy.Contains(pInfo.lEnemySeq))
			m_lstMatchEnemy.Add(pInfo.lEnemySeq);
		return iResultCode == 1;
	}

	/// <summary>Fight registered: both sides take their arena team as the map's team (pvpBuffer), the opponent playing; the arena is loaded.</summary>
	public void ResponsePvpStart(string data)
	{
		// On failure nothing else runs: no team copy, no save, no scene load.
		if (!ReadStart(data))
			return;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pUserInfo.GetTeam(e_TeamType.pvpBuffer).Copy(CSingleton<CGlobalUI>.Instance.pPVPTeamInfo);
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		// The game mode's l3v3UserSeq is tried first; otherwise the opponent from the match is
		// used.
		CUser pEnemy = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq) ?? pUserControl.GetUser(pUserInfo.pPVPInfo.lEnemySeq);
		if (pEnemy != null)
		{
			pEnemy.eFriendType = CUser.e_FriendType.play;
			pEnemy.pUserInfo.GetTeam(e_TeamType.pvpBuffer).Copy(pEnemy.pUserInfo.GetTeam(e_TeamType.pvp));
		}
		CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = 1070001;	// CChildPvpReadyUI's map
		// Uses Time.time, which scales with Time.timeScale, unlike the unscaled time used
		// elsewhere in these managers.
		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		// The new ticket count and points are saved before the scene load is asked for.
		CSingleton<CFileControl>.Instance.SaveFile(false);
		if (m_CUI != null)
			m_CUI.requestNetworkStateLoadScene();
	}

	/// <summary>Fight given up: only the counts are taken.</summary>
	public void ResponsePvpExit(string data)
	{
		// The result is ignored; the save runs whether or not the exit was accepted.
		ReadStart(data);
		CSingleton<CFileControl>.Instance.SaveFile(false);
	}

	/// <summary>Weekly arena reward, sent as mail by the server.</summary>
	public void RequestPvpReward()
	{
		// No callback, so nothing here reads the answer.
		Post(NewForm("pvpreward"), null, 30003);
	}

	/// <summary>Daily ticket reset.</summary>
	public void RequestPvpReset()
	{
		Post(NewForm("pvpcountreset"), ResponsePvpReset, 30002);
	}

	void ResponsePvpReset(string data)
	{
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo;
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				// Rows not coded 1 are skipped. If none succeed, the counts stay as they were and
				// the panels still refresh.
				if (int.Parse((string)node[i][j]["iResultCode"]) != 1)
					continue;
				pInfo.iPvpCount = int.Parse((string)node[i][j]["iPvpCount"]);
				pInfo.iPvpMaxCount = int.Parse((string)node[i][j]["iPvpMaxCount"]);
				pInfo.lPvpCountDateKey = long.Parse((string)node[i][j]["lPvpCountDateKey"]);
			}
		}
		RefreshReadyUI();
	}

	/// <summary>Arena mails (rewards) waiting for the player.</summary>
	public void RequestMailInfo()
	{
		Post(NewForm("mailinfo"), ResponseMailInfo, 31001);
	}

	void ResponseMailInfo(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				JSONNode row = node[i][j];
				if ((string)row["strSection"] != "MAIL")
					continue;
				// The item count is parsed as a BigInteger, so it is not bounded by long.
				pUserInfo.SendMail(long.Parse((string)row["lMailSeq"]), (string)row["strTitle"], int.Parse((string)row["iItemIndex"]),
					new ScottGarland.BigInteger((string)row["iItemCount"]), DateTime.Parse((string)row["dtEndDate"]), int.Parse((string)row["iCodeMessage"]), 0, true);
			}
		}
		// The mails are saved once, after all rows are added.
		CSingleton<CFileControl>.Instance.SaveFile(false);
	}
}
