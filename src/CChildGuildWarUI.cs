/*
 * Builds the guild war popup once, links its close, formation and member buttons, and asks
 * GuildManager for the war info of the team slot held in CGlobalUI.btSelectGuildTeamSlot.
 * ResetDisplay fills the phase, the score, the own team's member lines and the enemy grid from the
 * user's cGuild. Enemy cells carry cFriend data that EH_btn_SelectOtherTeam reads back to store
 * the opponent and open the ready panel. With no guild or no war data ResetDisplay returns at
 * once, so the labels keep what they last showed.
 */
using UnityEngine;

/// <summary>Guild war popup: the war phase and the matched teams of the selected slot.</summary>
public class CChildGuildWarUI : CChildUI
{
	const string strIndex = "_guildwar";

	public void Start()
	{
		InitUI();
		// InitUI runs first, so the popup and its button links exist before the war info for the
		// selected slot is requested.
		CSingletonMono<GuildManager>.newInstance.RequestGuildWarInfo(CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot);
	}

	public override bool Escape()
	{
		return false;
	}

	public void InitUI()
	{
		// The prefab is loaded only when no popup with this suffix is registered; reopening reuses
		// it, while the button links below are set again on every call.
		if (m_CUI.GetUI("popup_guild_war_Panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_war_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.guildWar);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		// The own war team's line-up and its members (leaders).
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_war_formation", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_war_formation", strIndex), "EH_btn_GoGuildWarFormation");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_war_member", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_war_member", strIndex), "EH_btn_GoGuildWarMember");
	}

	/// <summary>Phase and score of the own team and its opponent; bSimple skips the member lines.</summary>
	public void ResetDisplay(bool bSimple = false)
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGWar == null)
			return;
		cGuild.cTeamGWar pTeam = pGuild.pGWar.GetTeamGWar(pGuild.lGuildSeq, CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_war_process", strIndex), pGuild.pGWar.eProcess.ToString());
		// The enemy score falls back to 0 when no opponent is matched, e.g. own 3 points with no
		// enemy team shows "3 : 0".
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_war_point", strIndex), m_CUI.SbString(pTeam.iPoint, " : ", pTeam.pEnemyTeamGWar == null ? 0 : pTeam.pEnemyTeamGWar.iPoint));
		if (bSimple)
			return;
		string strList = string.Empty;
		// Sequences that the own guild cannot resolve are skipped, so the text can hold fewer
		// lines than lstGuildWarUserSeq has entries.
		for (int i = 0; i < pTeam.lstGuildWarUserSeq.Count; i++)
		{
			cFriend pFriend = pGuild.GetFriend(pTeam.lstGuildWarUserSeq[i]);
			if (pFriend != null)
				strList += m_CUI.SbString(pFriend.strNick, " ", pFriend.pWar.biTeamPower, "\n");
		}
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_war_member", strIndex), strList);
		// The opposing team's members, one cell each (CReuseCellUIGuildWarElement: a click picks the opponent).
		cGuild.cTeamGWar pEnemy = pTeam.pEnemyTeamGWar;
		System.Collections.Generic.List<cFriend> lstEnemy = new System.Collections.Generic.List<cFriend>();
		if (pEnemy != null && pEnemy.pGuild != null)
			lstEnemy = pEnemy.lstGuildWarUserSeq.ConvertAll(l => pEnemy.pGuild.GetFriend(l)).FindAll(f => f != null);
		string strGrid = m_CUI.SbString("guild_war_grid", strIndex);
		// The cell count is read before the clear; only indices below it get a scroll view cell
		// bound, and only when no element with that index exists yet, so reopening adds no
		// duplicates.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strGrid);
		m_CUI.UIReuseGridClearItem(strGrid, false);
		for (int i = 0; i < lstEnemy.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strGrid, new CReuseCellData(i, lstEnemy[i], pGuild, pEnemy), false);
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_war_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strGrid, i);
				m_CUI.AddDynamicUI(pCell, strGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}
		// Items are added with no refresh, so one update here draws every cell.
		m_CUI.UIReuseGridUpdateAllCellData(strGrid);
	}

	/// <summary>An enemy member chosen as the next opponent.</summary>
	void EH_btn_SelectOtherTeam(object data)
	{
		cFriend pFriend = m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) as cFriend;
		if (pFriend == null)
			return;
		// The opponent is stored before the ready panel opens, so that panel and the result's
		// SendGuildWarResult can read it back.
		CSingletonMono<GuildManager>.newInstance.SetGuildWarEnemyFriend(pFriend);
		m_CUI.AddChildUI(EChildID.guildWarReady);
	}
}
