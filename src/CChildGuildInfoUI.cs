/*
 * Shows one guild in a popup and, when it is the player's own, lets its leaders act on members and
 * settings through the chat server, or through the web server for the mark. Start builds the panel
 * once, binds the buttons and draws m_pGuild. SetData may set m_pGuild beforehand; otherwise it
 * falls back to the player's own guild. PopupGuild redraws everything from a cGuild and runs again
 * after settings or mark changes. Ownership goes through IsMine, and leader rights come from
 * GetMyGrade compared against subMaster.
 */
using UnityEngine;
using System.Collections.Generic;
using ChatServer;

/// <summary>
/// Guild info popup: a guild's settings and members; for the player's own guild the leaders
/// accept or refuse applicants, change grades, dismiss members and change the settings and mark,
/// and any member can leave. Every change goes to the chat server, which tells all members.
/// </summary>
public class CChildGuildInfoUI : CChildUI
{
	/// <summary>
	/// Suffix added to every widget name of this panel, so its own Btt_close and other shared names
	/// are looked up apart from other popups' widgets.
	/// </summary>
	const string strIndex = "_guildinfo";
	/// <summary>
	/// Guild on display; it may differ from the player's own, in which case the leave and settings
	/// buttons stay hidden.
	/// </summary>
	cGuild m_pGuild;
	/// <summary>
	/// Set only by DisplayGuildMemberInfo and read through GetPopupFriendSeq.
	/// </summary>
	long m_lPopupFriendSeq;

	/// <summary>
	/// Must be called before Start to show a guild other than the own one; a null guild falls back
	/// to the own guild in Start.
	/// </summary>
	public void SetData(cGuild pGuild)
	{
		m_pGuild = pGuild;
	}

	public void Start()
	{
		if (m_CUI.GetUI("popup_guild_info_Panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_info_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.guildInfo);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_out", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_out", strIndex), "EH_btn_guild_out");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_setting", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_setting", strIndex), "EH_btn_guild_setting");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_setting_join", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_setting_join", strIndex), "EH_btn_guild_setting_join");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_chat", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_chat", strIndex), "EH_btn_guild_chat");
		// A new mark for the own guild (CUI.EH_btn_select_guild_mark; the mark panel tells whether it is the first).
		m_CUI.EditButtonLinkScript(m_CUI.SbString("guild_mark", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("guild_mark", strIndex), "EH_btn_select_guild_mark");
		// False marks this as the mark change of an existing guild; the guild main popup binds the
		// same handler with true.
		m_CUI.SetUIData(m_CUI.SbString("guild_mark", strIndex), false);
		// When the player has no guild either, nothing is drawn and the buttons are only bound.
		if (m_pGuild == null)
			m_pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (m_pGuild != null)
		{
			PopupGuild(m_pGuild);
			// Another guild's members' connection states come from the chat server.
			if (m_pGuild != CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild)
				GetChatClient().SendC_CS_GUILD_SELECT_INFO(m_pGuild.lGuildSeq);
		}
	}

	public override bool Escape()
	{
		return false;
	}

	CChatClient GetChatClient()
	{
		return (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
	}

	public long GetPopupGuildSeq()
	{
		// 0 stands for no guild on display.
		return m_pGuild == null ? 0 : m_pGuild.lGuildSeq;
	}

	public long GetPopupFriendSeq()
	{
		return m_lPopupFriendSeq;
	}

	bool IsMine()
	{
		cGuild pMine = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		// Compares guild numbers rather than objects, so a separate cGuild instance carrying the
		// own guild's number still counts as own.
		return pMine != null && m_pGuild != null && pMine.lGuildSeq == m_pGuild.lGuildSeq;
	}

	cFriend.e_GuildGrade GetMyGrade()
	{
		cGuild pMine = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		// A missing own guild, or no entry for the player in its member list, yields normal, so
		// the player is treated as a plain member by the subMaster checks.
		cFriend pMe = pMine == null ? null : pMine.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
		return pMe == null ? cFriend.e_GuildGrade.normal : pMe.eGuildGrade;
	}

	/// <summary>Shows the guild's settings, its members and (for the own guild) its applicants.</summary>
	public void PopupGuild(cGuild pGuild)
	{
		m_pGuild = pGuild;
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_name", strIndex), pGuild.strName);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_level", strIndex), m_CUI.SbString("Lv.", pGuild.iLevel));
		// Member count over the cap, e.g. 12 members of 30 reads 12/30.
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_num", strIndex), m_CUI.SbString(pGuild.GetCount(), "/", pGuild.btMaxCount));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_message", strIndex), pGuild.strMessage);
		m_CUI.EditUISprite(m_CUI.SbString("guild_mark", strIndex), m_CUI.SbString("guild_mark_", pGuild.strMarkFront));
		// Members and applicants share lstFriend and are split by bGuildJoin. Applicants are
		// listed only for the own guild; another guild gets an empty list, which clears any
		// earlier guild's applicant rows.
		FillGrid("guild_member_grid", "guild_member_element", pGuild.lstFriend.FindAll(f => !f.bGuildJoin), pGuild);
		FillGrid("guild_member_join_grid", "guild_member_join_element", IsMine() ? pGuild.lstFriend.FindAll(f => f.bGuildJoin) : new List<cFriend>(), pGuild);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_guild_out", strIndex), IsMine(), false);
		// Leaving is offered to any member of the own guild, settings only to a sub-master or
		// higher.
		m_CUI.ActiveUI(m_CUI.SbString("Btt_guild_setting", strIndex), IsMine() && GetMyGrade() >= cFriend.e_GuildGrade.subMaster, false);
	}

	/// <summary>
	/// One cell per member (CReuseCellUIGuildMemberElement: its info button opens the member's popup) or
	/// applicant (CReuseCellUIGuildMemberJoinElement: accept and refuse), filled as the stage ranking fills its grid.
	/// </summary>
	void FillGrid(string strGrid, string strElement, List<cFriend> lstFriend, cGuild pGuild)
	{
		strGrid = m_CUI.SbString(strGrid, strIndex);
		// The grid keeps a fixed pool of cell objects. Every list entry becomes a data item, but a
		// cell object is built only for indices below the pool size and only when that clone is
		// not there yet. With 40 members and 10 cells, 40 items are added and at most 10 cells
		// built.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strGrid);
		// Clearing first drops the previous rows, so a shorter list leaves no stale entries
		// behind.
		m_CUI.UIReuseGridClearItem(strGrid, false);
		for (int i = 0; i < lstFriend.Count; i++)
		{
			// The guild goes with each item so the cell's buttons can act on that guild.
			m_CUI.UIReuseGridAddItem(strGrid, new CReuseCellData(i, lstFriend[i], pGuild), false);
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString(strElement, "(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strGrid, i);
				m_CUI.AddDynamicUI(pCell, strGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}
		// All cells are redrawn from the items once, after the whole list is added.
		m_CUI.UIReuseGridUpdateAllCellData(strGrid);
	}

	/// <summary>One member's detail popup.</summary>
	public void DisplayGuildMemberInfo(cFriend pFriend, cGuild pGuild)
	{
		// Recorded before the popup is built, so GetPopupFriendSeq reports this member while the
		// popup is open.
		m_lPopupFriendSeq = pFriend.lUserSeq;
		const string strMember = "_guildmember";
		// Built once under its own suffix and reused for later members; the buttons below are
		// rebound and given the member on every call, so they always act on the member just
		// chosen.
		if (m_CUI.GetUI("popup_guild_member_Panel(Clone)" + strMember) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_member_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strMember);
			m_CUI.AddPopupUI(go.name);
		}
		m_CUI.EditUILabelText(m_CUI.SbString("txt_member_name", strMember), pFriend.strNick);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_member_grade", strMember), pFriend.eGuildGrade.ToString());
		// Dismiss and grade buttons need the own guild, a sub-master or higher grade, and a member
		// other than the player.
		bool bLeader = IsMine() && GetMyGrade() >= cFriend.e_GuildGrade.subMaster && pFriend.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq;
		m_CUI.ActiveUI(m_CUI.SbString("Btt_member_out", strMember), bLeader, false);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_member_out", strMember), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_member_out", strMember), "EH_btn_guild_member_out");
		m_CUI.SetUIData(m_CUI.SbString("Btt_member_out", strMember), pFriend);
		m_CUI.ActiveUI(m_CUI.SbString("Btt_member_grade", strMember), bLeader, false);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_member_grade", strMember), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_member_grade", strMember), "EH_btn_guild_member_grade");
		m_CUI.SetUIData(m_CUI.SbString("Btt_member_grade", strMember), pFriend);
	}

	cFriend GetFriendData(object data)
	{
		return m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) as cFriend;
	}

	void EH_btn_guild_member_info(object data)
	{
		cFriend pFriend = GetFriendData(data);
		// m_pGuild is null only when Start found no guild to show.
		if (pFriend != null && m_pGuild != null)
			DisplayGuildMemberInfo(pFriend, m_pGuild);
	}

	/// <summary>A leader accepts an applicant.</summary>
	void EH_btn_guild_member_invite_ok(object data)
	{
		cFriend pFriend = GetFriendData(data);
		// IsMine limits these requests to the own guild; no grade is checked here.
		if (pFriend != null && IsMine())
			GetChatClient().SendC_CS_GUILD_MEMBER_INVITE_OK(pFriend.lUserSeq, m_pGuild.lGuildSeq);
	}

	/// <summary>A leader refuses an applicant.</summary>
	void EH_btn_guild_member_invite_cancel(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend != null && IsMine())
			GetChatClient().SendC_CS_GUILD_MEMBER_INVITE_CANCEL(pFriend.lUserSeq, m_pGuild.lGuildSeq);
	}

	/// <summary>Raises a normal member to elite, or lowers an elite back to normal.</summary>
	void EH_btn_guild_member_grade(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend == null || !IsMine())
			return;
		// Any grade other than normal, not only elite, is sent as normal; a normal member is sent
		// as elite.
		cFriend.e_GuildGrade eGrade = pFriend.eGuildGrade == cFriend.e_GuildGrade.normal ? cFriend.e_GuildGrade.elite : cFriend.e_GuildGrade.normal;
		GetChatClient().SendC_CS_GUILD_MEMBER_GRADE(pFriend.lUserSeq, m_pGuild.lGuildSeq, (byte)eGrade);
	}

	void EH_btn_guild_member_out(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend != null && IsMine())
			GetChatClient().SendC_CS_GUILD_MEMBER_OUT(pFriend.lUserSeq, m_pGuild.lGuildSeq);
	}

	/// <summary>The player leaves the guild.</summary>
	void EH_btn_guild_out(object data)
	{
		// Uses the same member-out request as a dismissal, with the player's own user number.
		if (IsMine())
			GetChatClient().SendC_CS_GUILD_MEMBER_OUT(CSingleton<CClient>.Instance.pUser.lUserSeq, m_pGuild.lGuildSeq);
	}

	/// <summary>Settings popup: the message and the join type (0 open, 1 by approval) typed in, sent to all members.</summary>
	public void EH_btn_guild_setting(object data)
	{
		// Acts on the own guild, whichever guild is on display.
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || GetMyGrade() < cFriend.e_GuildGrade.subMaster)
			return;
		// Null data only redraws the own guild, with no request.
		if (data == null)
		{
			PopupGuild(pGuild);
			return;
		}
		Component go = m_CUI.GetUI(m_CUI.SbString("input_guild_message", strIndex));
		UIInput pInput = go == null ? null : go.GetComponent<UIInput>();
		// An empty field keeps the current message; the text goes into the own guild object before
		// a send that takes no arguments.
		if (pInput != null && !string.IsNullOrEmpty(pInput.value))
			pGuild.strMessage = pInput.value;
		GetChatClient().SendC_CS_GUILD_SETTING();
	}

	/// <summary>Switches who may join: open (0) or by approval (1).</summary>
	public void EH_btn_guild_setting_join(object data)
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || GetMyGrade() < cFriend.e_GuildGrade.subMaster)
			return;
		if (data == null)
		{
			PopupGuild(pGuild);
			return;
		}
		// Toggle: 0 becomes 1, and any other value, 1 included, becomes 0.
		pGuild.btType = (byte)(pGuild.btType == 0 ? 1 : 0);
		GetChatClient().SendC_CS_GUILD_SETTING();
	}

	/// <summary>Sends the guild chat line typed in; it comes back to every member (the sender too).</summary>
	void EH_btn_guild_chat(object data)
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		Component go = m_CUI.GetUI(m_CUI.SbString("input_guild_chat", strIndex));
		UIInput pInput = go == null ? null : go.GetComponent<UIInput>();
		// Needs a guild and a non-empty line; the field is cleared only after the send.
		if (pGuild == null || pInput == null || string.IsNullOrEmpty(pInput.value))
			return;
		GetChatClient().SendC_CS_GUILD_CHAT_MESSAGE(pGuild.lGuildSeq, 0, CSingleton<CClient>.Instance.pUser.pUserInfo.strName, pInput.value, CSingletonMono<CWebManager>.newInstance.GetRealServerTime());
		pInput.value = string.Empty;
	}

	/// <summary>New mark for the own guild: free the first time, then 10000 cash (taken by the server).</summary>
	void EH_btn_guildMark(object data)
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		int iMark = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		// Mark number and first flag come from the clicked button's first and second data slots.
		bool bFirst = (bool)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		WWWForm form = new WWWForm();
		form.AddField("cmd", "guildmark");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("guildseq", pGuild.lGuildSeq.ToString());
		// Two digits, so mark 7 goes as 07, the form the guild_mark_ sprite names use.
		form.AddField("mark", iMark.ToString("00"));
		form.AddField("first", bFirst ? 1 : 0);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildMark, false, 80004));
		// An empty popup stands while the request runs; ResponseGuildMark closes it first.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	void ResponseGuildMark(string data)
	{
		// Closed before parsing, so an early return on failure does not leave it up.
		m_CUI.EH_btn_popup_empty();
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				SimpleJSON.JSONNode row = node[i][j];
				// Any row with a result other than 1, or a player with no guild, ends the handling
				// here; the settings send, panel close, redraw and save below are then skipped.
				if (int.Parse((string)row["iResultCode"]) != 1 || pUserInfo.pGuild == null)
					return;
				pUserInfo.pGuild.strMarkFront = (string)row["strMark"];
				pUserInfo.pGuild.strMarkBack = (string)row["strMarkBack"];
				// The cash total is taken from the server's figure, not computed here.
				pUserInfo.iUseCash = int.Parse((string)row["iUseCash"]);
			}
		}
		// Spreads the new mark to the members through the settings message. The mark panel then
		// closes, the settings background shows the new front mark, and this popup and, if open,
		// the guild main popup are redrawn before saving.
		GetChatClient().SendC_CS_GUILD_SETTING();
		m_CUI.RemovePopupUI("popup_guild_setting_mark_Panel(Clone)", true);
		m_CUI.EditUISprite("Background_guild_set", m_CUI.SbString("guild_mark_", pUserInfo.pGuild.strMarkFront), null);
		PopupGuild(pUserInfo.pGuild);
		CChildUI pGuildUI = m_CUI.GetChildUI(CChildUI.EChildID.guild);
		if (pGuildUI != null)
			((CChildGuildUI)pGuildUI).ResetDisplay();
		CSingleton<CFileControl>.Instance.SaveFile(false);
	}
}
