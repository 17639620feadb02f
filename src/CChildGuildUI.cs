/*
 * Drives the guild main popup, whose content depends on whether the player has a guild. Start
 * builds the panel once and binds its buttons, then ResetDisplay shows either the own guild's
 * summary or the create and search part. Creating and searching are web requests: their responses
 * either ask for the player's new guild info or fill the user's recommended guild list, which
 * ResetDisplay prints as text. Applying goes to the chat server and marks the guild as applied to.
 * The mark for a new guild is kept in CGlobalUI.m_iTempMarkNum until the create request.
 */
using UnityEngine;
using System.Collections.Generic;
using ChatServer;

/// <summary>
/// Guild main popup: without a guild it creates one (name and mark), searches guilds and
/// applies to them; with a guild it opens the guild's info.
/// </summary>
public class CChildGuildUI : CChildUI
{
	/// <summary>
	/// Suffix added to every widget name of this panel.
	/// </summary>
	const string strIndex = "_guild";

	public void Start()
	{
		// The panel name comes from CDefine.GUILD_PANEL_NAME; it is only instantiated when no
		// clone with this suffix exists, so reopening reuses it.
		if (m_CUI.GetUI(m_CUI.SbString(CDefine.GUILD_PANEL_NAME + "(Clone)", strIndex)) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + CDefine.GUILD_PANEL_NAME));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.guild);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_create", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_create", strIndex), "EH_btn_guild_create");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_search", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_search", strIndex), "EH_btn_guild_search");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_join", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_join", strIndex), "EH_btn_guild_join");
		// The mark of the guild to be made (CUI.EH_btn_select_guild_mark, first mark).
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_mark", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_mark", strIndex), "EH_btn_select_guild_mark");
		m_CUI.SetUIData(m_CUI.SbString("Btt_guild_mark", strIndex), true);
		// The own guild's panels: its info, skills, war, co-op raid, raid (its boss list, whose choice opens the raid panel) and new raid.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_info", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_info", strIndex), "EH_btn_guild_info");
		// Pairs of button name and CUI handler name. The loop steps by two, so each name must be
		// followed by its handler and the array length kept even.
		string[] arrPanel = { "Btt_guild_skill", "EH_btn_GoGuildSkill", "Btt_guild_war", "EH_btn_GoGuildWar", "Btt_guild_coop", "EH_btn_GoGuildCoop",
			"Btt_guild_raid", "EH_btn_GoGuildRaidBoss", "Btt_guild_newraid", "EH_btn_GoGuildNewRaid" };
		for (int i = 0; i < arrPanel.Length; i += 2)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString(arrPanel[i], strIndex), m_CUI);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(arrPanel[i], strIndex), arrPanel[i + 1]);
		}
		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>Shows the player's guild, or the create and search part with the guilds found.</summary>
	public void ResetDisplay()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = pUserInfo.pGuild;
		// Exactly one of the two sets is active at a time.
		m_CUI.ActiveUI(m_CUI.SbString("guild_none_set", strIndex), pGuild == null, false);
		m_CUI.ActiveUI(m_CUI.SbString("guild_my_set", strIndex), pGuild != null, false);
		if (pGuild != null)
		{
			m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_name", strIndex), pGuild.strName);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_num", strIndex), m_CUI.SbString(pGuild.GetCount(), "/", pGuild.btMaxCount));
			m_CUI.EditUISprite(m_CUI.SbString("guild_mark", strIndex), m_CUI.SbString("guild_mark_", pGuild.strMarkFront));
			// With a guild, the search list is left as it is.
			return;
		}
		// The mark button shows the chosen mark in two digits, e.g. 7 gives guild_mark_07.
		m_CUI.EditUISprite(m_CUI.SbString("Btt_guild_mark", strIndex), m_CUI.SbString("guild_mark_", CSingleton<CGlobalUI>.Instance.m_iTempMarkNum.ToString("00")));
		string strList = string.Empty;
		for (int i = 0; i < pUserInfo.lstGuildRecommend.Count; i++)
		{
			cGuild pFound = pUserInfo.lstGuildRecommend[i];
			// One text line per listed guild: number, name, count/cap, and a star once applied,
			// e.g. 1024 Wolves 12/30 *.
			strList += m_CUI.SbString(pFound.lGuildSeq, " ", pFound.strName, " ", pFound.GetCount(), "/", pFound.btMaxCount, pFound.eRecommendType == cGuild.e_RecommendType.join ? " *" : string.Empty, "\n");
		}
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_list", strIndex), strList);
	}

	string GetInput(string strName)
	{
		Component go = m_CUI.GetUI(m_CUI.SbString(strName, strIndex));
		UIInput pInput = go == null ? null : go.GetComponent<UIInput>();
		// A missing field or component gives an empty string, so callers only test for empty.
		return pInput == null ? string.Empty : pInput.value;
	}

	/// <summary>Creates a guild named in the name field (cmd=guildcreate), with the mark last chosen.</summary>
	void EH_btn_guild_create(object data)
	{
		string strName = GetInput("input_guild_name");
		// No request is made without a name.
		if (string.IsNullOrEmpty(strName))
			return;
		WWWForm form = new WWWForm();
		form.AddField("cmd", "guildcreate");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("name", strName);
		form.AddField("mark", CSingleton<CGlobalUI>.Instance.m_iTempMarkNum.ToString("00"));
		form.AddField("nick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
		form.AddField("country", CSingleton<CGlobalUI>.Instance.m_strCountry);
		form.AddField("emblem", CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildCreate, false, 80002));
		// An empty popup stands while waiting; ResponseGuildCreate closes it first.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	void ResponseGuildCreate(string data)
	{
		m_CUI.EH_btn_popup_empty();
		// Only result code 1 fetches the new guild with createok; any other code just closes the
		// waiting popup.
		if (ResultCode(data) == 1)
			CSingletonMono<GuildManager>.newInstance.RequestGuildMyInfo(GuildManager.e_InfoType.createok);
	}

	int ResultCode(string data)
	{
		// Every row is scanned and the last one holding iResultCode wins; 0 remains when none has
		// it, which ResponseGuildCreate treats as failure.
		int iResultCode = 0;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
			for (int j = 0; j < node[i].Count; j++)
				if (node[i][j]["iResultCode"] != null)
					iResultCode = int.Parse((string)node[i][j]["iResultCode"]);
		return iResultCode;
	}

	/// <summary>Guilds whose name holds the search text (cmd=guildsearch).</summary>
	void EH_btn_guild_search(object data)
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "guildsearch");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		// An empty search text is still sent.
		form.AddField("name", GetInput("input_guild_search"));
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildSearch, false, 80003));
	}

	void ResponseGuildSearch(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Only search-type entries are dropped here; entries of other types stay.
		pUserInfo.ClearGuildRecommend(cGuild.e_RecommendType.search);
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				SimpleJSON.JSONNode row = node[i][j];
				// Rows of other sections are skipped.
				if ((string)row["strSection"] != "GUILD")
					continue;
				long lGuildSeq = long.Parse((string)row["lGuildSeq"]);
				// A guild still listed is kept as it is, so an entry that survived the clear, with
				// its join mark, is not replaced.
				if (pUserInfo.GetGuildRecommend(lGuildSeq) != null)
					continue;
				cGuild pGuild = new cGuild();
				pGuild.lGuildSeq = lGuildSeq;
				pGuild.strName = (string)row["strName"];
				pGuild.strMarkFront = (string)row["strMark"];
				pGuild.strMessage = (string)row["strMessage"];
				pGuild.iLevel = int.Parse((string)row["iLevel"]);
				pGuild.btCount = byte.Parse((string)row["btCount"]);
				pGuild.btMaxCount = byte.Parse((string)row["btMaxCount"]);
				pGuild.btType = byte.Parse((string)row["btType"]);
				pUserInfo.AddGuildRecommend(pGuild);
			}
		}
		ResetDisplay();
	}

	/// <summary>
	/// Applies to the guild whose number is in the join field (or the first one found): an open
	/// guild (type 0) takes the player at once, any other keeps the application for its leaders.
	/// </summary>
	void EH_btn_guild_join(object data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// A player already in a guild cannot apply.
		if (pUserInfo.pGuild != null)
			return;
		long lGuildSeq;
		// A number that does not parse, or is not in the list, falls back to the first listed
		// guild.
		cGuild pGuild = long.TryParse(GetInput("input_guild_join"), out lGuildSeq) ? pUserInfo.GetGuildRecommend(lGuildSeq) : null;
		if (pGuild == null && pUserInfo.lstGuildRecommend.Count > 0)
			pGuild = pUserInfo.lstGuildRecommend[0];
		// A guild already applied to is not sent again.
		if (pGuild == null || pGuild.eRecommendType == cGuild.e_RecommendType.join)
			return;
		// Marked before sending, so the redraw shows the star at once.
		pGuild.eRecommendType = cGuild.e_RecommendType.join;
		CChatClient pClient = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
		pClient.SendC_CS_GUILD_JOIN(pGuild.lGuildSeq, pGuild.btType);
		ResetDisplay();
	}

	/// <summary>Mark chosen while creating a guild: kept for the create request.</summary>
	void EH_btn_guildMark(object data)
	{
		// Kept in CGlobalUI until the create request; the mark panel closes and the redraw shows
		// the choice on the mark button.
		CSingleton<CGlobalUI>.Instance.m_iTempMarkNum = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		m_CUI.RemovePopupUI("popup_guild_setting_mark_Panel(Clone)", true);
		ResetDisplay();
	}

	void EH_btn_guild_info(object data)
	{
		// Passes the own guild, which is null when the player has none.
		m_CUI.EH_btn_GoGuildInfo(CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild);
	}

	/// <summary>An applicant's line in the applicant list: opens the own guild's info.</summary>
	void EH_btn_guild_member_join_info(object data)
	{
		// The guild comes from the button's second data slot, not the first.
		m_CUI.EH_btn_GoGuildInfo((cGuild)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
	}
}
