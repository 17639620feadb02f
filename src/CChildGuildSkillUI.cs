using UnityEngine;

/// <summary>Guild skill popup: the guild's skill levels and experience, fetched on opening.</summary>
public class CChildGuildSkillUI : CChildUI
{
	const string strIndex = "_guildskill";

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

	/// <summary>One line per guild skill: its level and experience.</summary>
	public void ResetDisplay()
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGSkill == null)
			return;
		string strList = string.Empty;
		for (int i = 0; i < pGuild.pGSkill.lstSkill.Count; i++)
		{
			cGuild.cSkill pSkill = pGuild.pGSkill.lstSkill[i];
			strList += m_CUI.SbString(pSkill.iIndex, " Lv.", pSkill.iLevel, " ", pSkill.iExperience, "\n");
		}
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_list", strIndex), strList);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_point", strIndex), pGuild.iPoint.ToString());
	}
}
