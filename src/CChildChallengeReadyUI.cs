using UnityEngine;

/// <summary>Ready panel of a time dungeon's gate (the row of the hell gate list, CUI.EH_btn_PopChallengeReady): the chosen map and the start of its fight.</summary>
public class CChildChallengeReadyUI : CChildUI
{
	const string strIndex = "_challengeready";

	public void Start()
	{
		if (m_CUI.GetUI("popup_challenge_ready_Panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_challenge_ready_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.challengeReady);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_start", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_start", strIndex), "EH_btn_GoPlay");
		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>Shows the chosen map (CGlobalUI.iSelectMap).</summary>
	public void ResetDisplay()
	{
		stMapInfo sMapInfo = ((CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT)).GetMapInfo(CSingleton<CGlobalUI>.Instance.iSelectMap);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_map_name", strIndex), sMapInfo.iCodeName);
	}

	/// <summary>Into the chosen map with the team that time maps play with (e_TeamType.time); one not yet set is the team the player plays with.</summary>
	void EH_btn_GoPlay()
	{
		stMapInfo sMapInfo = ((CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT)).GetMapInfo(CSingleton<CGlobalUI>.Instance.iSelectMap);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		if (pUserInfo.GetTeamCharacterCount(e_TeamType.time) == 0)
			pUserInfo.GetTeam(e_TeamType.time).Copy(pUserInfo.GetTeam(e_TeamType.pve));

		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		pUserInfo.SetLastSelectMap(sMapInfo);
		CSingleton<CClient>.Instance.pGameMode.iSelectMap = sMapInfo.iIndex;
		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		m_CUI.requestNetworkStateLoadScene();
	}
}
