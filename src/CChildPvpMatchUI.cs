using UnityEngine;

/// <summary>PvP match panel: the player's arena state, tickets and opponent; the ready panel opens from it.</summary>
public class CChildPvpMatchUI : CChildUI
{
	const string strIndex = "_pvp";

	public void Start()
	{
		if (m_CUI.GetUI("popup_pvp_match_Panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_pvp_match_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.pvpmatch);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_PvP_ready", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_PvP_ready", strIndex), "EH_btn_GoPvpReady");
		CSingletonMono<PvpRankManager>.newInstance.RequestPvpInfo(30005);
		ResetDisplayTicket();
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>Redraws the arena state, the ticket counts and the opponent.</summary>
	public void ResetDisplayTicket()
	{
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo;
		CUser pEnemy = ((CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL)).GetUser(pInfo.lEnemySeq);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_pvp_point", strIndex), pInfo.iPoint.ToString());
		m_CUI.EditUILabelText(m_CUI.SbString("txt_pvp_rank", strIndex), m_CUI.SbString(pInfo.iRank, "/", pInfo.iUserCount));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_pvp_win", strIndex), m_CUI.SbString(pInfo.iPvpWin, "/", pInfo.iPvpLose));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_pvp_ticket", strIndex), m_CUI.SbString(pInfo.iPvpCount, "/", pInfo.iPvpMaxCount));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_pvp_enemy", strIndex), pEnemy == null || pInfo.lEnemySeq == 0 ? string.Empty : pEnemy.pUserInfo.strName);
	}

	/// <summary>Drop sets with the higher index (the better reward) first.</summary>
	public static int SortByOrderDescReward(stDropSet a, stDropSet b)
	{
		return b.iIndex.CompareTo(a.iIndex);
	}
}
