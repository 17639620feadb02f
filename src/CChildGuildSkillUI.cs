using UnityEngine;

/// <summary>Guild skill popup: one cell per guild skill (CReuseCellUIGuildSkillElement), fetched on opening.</summary>
public class CChildGuildSkillUI : CChildUI
{
	const string strIndex = "_skill";	// as CUI.RemoveChildUI reads its scroll view
	const int DONATE_CASH = 50;	// a day's contribution, the cash the lobby's guild badge asks for (CGamePlayUI.2)

	public void Start()
	{
		if (m_CUI.GetUI("popup_guild_skill_panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_skill_panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.guildSkill);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		// The day's reservations, and the spirit ranking (its tabs lead to the contribution ranking).
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_skill_reserve", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_skill_reserve", strIndex), "EH_btn_GoGuildSkillReserve");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_skill_spirit", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_skill_spirit", strIndex), "EH_btn_GoGuildSkillSpirit");
		CSingletonMono<GuildManager>.newInstance.RequestGuildSkillGet();
		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>The guild's points, and a cell per skill of the skill table.</summary>
	public void ResetDisplay()
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGSkill == null)
			return;
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_point", strIndex), pGuild.iPoint.ToString());
		string strGrid = m_CUI.SbString("select_guild_skill_grid", strIndex);
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strGrid);
		m_CUI.UIReuseGridClearItem(strGrid, false);
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		for (int i = 0; i < pSkillControl.lstGuildSkillInfo.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strGrid, new CReuseCellData(i, pSkillControl.lstGuildSkillInfo[i], null, null), false);
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_skill_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strGrid, i);
				m_CUI.AddDynamicUI(pCell, strGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}
		m_CUI.UIReuseGridUpdateAllCellData(strGrid);
	}

	/// <summary>The day's contribution to the cell's skill, for DONATE_CASH cash.</summary>
	void EH_btn_SelectGuildSkill(object data)
	{
		cGuildSkillInfo pInfo = m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) as cGuildSkillInfo;
		if (pInfo == null || CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() < DONATE_CASH)
			return;
		CSingletonMono<GuildManager>.newInstance.RequestGuildSkillDonate(pInfo.iIndex);
	}

	/// <summary>The cell's skill turned on now: a master's or sub-master's the guild's while that buff is free, else the member's own.</summary>
	void EH_btn_ActiveGuildSkill(object data)
	{
		cGuildSkillInfo pInfo = m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) as cGuildSkillInfo;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		if (pInfo == null || pUserInfo.pGuild == null)
			return;
		cFriend pMe = pUserInfo.pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
		bool bMaster = pMe != null && (pMe.eGuildGrade == cFriend.e_GuildGrade.master || pMe.eGuildGrade == cFriend.e_GuildGrade.subMaster);
		bool bGuildFree = pUserInfo.GetBoostLiveItem((stLiveItem.e_LiveType)(pInfo.iIndex + 100), false) == null;
		CSingletonMono<GuildManager>.newInstance.RequestGuildSkillActive(pInfo.iIndex, bMaster && bGuildFree ? 1 : 0);
	}
}
