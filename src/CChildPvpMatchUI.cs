using UnityEngine;

/// <summary>PvP match panel (the lobby's arena button): the arena tickets and the way on to its ready screen.</summary>
public class CChildPvpMatchUI : CChildUI
{
	const string strIndex = "_pvpmatch";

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
		ResetDisplayTicket();
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>Redraws the ticket counts shown on the panel.</summary>
	public void ResetDisplayTicket()
	{
		cPVPInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo;
		m_CUI.EditUILabelText(m_CUI.SbString("txt_pvp_ticket", strIndex), m_CUI.SbString(pInfo.iPvpCount, "/", pInfo.iPvpMaxCount));
	}

	/// <summary>Drop sets with the higher index (the better reward) first.</summary>
	public static int SortByOrderDescReward(stDropSet a, stDropSet b)
	{
		return b.iIndex.CompareTo(a.iIndex);
	}
}
