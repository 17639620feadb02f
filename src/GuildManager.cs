/*
 * Keeps the player's guild state in step with two servers: the chat server, whose packets arrive
 * through NetworkMessageParser, and the account web server, reached through the Request/Response
 * pairs. Each chat handler ignores packets with a non-zero sError, changes the cGuild held by the
 * singleton user, and then redraws only the guild panels that are open. Each Request builds a
 * WWWForm, usually through NewGuildForm, and posts it with PostGuild. Its Response parses the
 * SimpleJSON reply, which is an array of arrays of rows, and writes the rows into the same shared
 * user state, sometimes passing the result on to the chat server. Update polls war and co-op state
 * once a minute, while cache timestamps and in-flight flags keep the other requests from being
 * repeated too often. SetUI has to run before chat packets arrive, because several handlers use
 * the UI root without a null check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;




using ChatServer;
using ScottGarland;

public partial class GuildManager : MonoBehaviour
{
	/// <summary>
	/// UI root used to find child panels and popups. It is set only by SetUI. The Response methods
	/// and RefreshCoopUI check it for null; most chat handlers and RefreshGuildInfo,
	/// RefreshGuildWar and RefreshReserveUI use it directly.
	/// </summary>
	CUI m_CUI;

	/// <summary>
	/// Unscaled time after which Update polls war info again. It starts at 0, so the first tick
	/// after the player has a guild polls at once.
	/// </summary>
	float m_fUpdateGuildWarResetTime;
	/// <summary>
	/// Seconds added to the war poll time each time Update polls; with 60, war info is asked for at
	/// most once a minute.
	/// </summary>
	float m_fUpdateGuildWarSimpleTime = 60f;
	/// <summary>
	/// Next unscaled time at which Update does any work, which keeps its checks to one pass per
	/// second.
	/// </summary>
	float m_fUpdatePlayTime;
	/// <summary>
	/// Unscaled time after which Update polls co-op info again. Like the war timer, it starts at 0
	/// and so fires on the first tick.
	/// </summary>
	float m_fUpdateGuildCoopResetTime;
	/// <summary>
	/// Seconds between Update's co-op polls.
	/// </summary>
	float m_fUpdateGuildCoopSimpleTime = 60f;
	float m_fUpdateCoopTime;
	float m_fUpdateGuildSkillReserveTime;

	/// <summary>
	/// Says why a guildmyinfo request was made. ResponseGuildMyInfo passes it on to the chat server
	/// with SendC_CS_GUILD_INFO, and only checkmark re-initialises the guild mark panel.
	/// </summary>
	public enum e_InfoType
	{
		detail,
		createok,
		serialcode,
		joinok,
		inviteok,
		serial,
		nick,
		search,
		joinsearch,
		joinok_click,
		login,
		checkmark,
	}
	/// <summary>
	/// Value of the last RequestGuildMyInfo call. If a second request is sent before the first
	/// reply comes back, both replies read the newer value.
	/// </summary>
	e_InfoType m_eInfoType;

	/// <summary>
	/// Unscaled time after which RequestRaidCharacter zeroes every member's raid power so all teams
	/// are fetched again. Setting it to 0 forces that reset on the next call.
	/// </summary>
	float m_fRaidCharacterRefreshTime;
	float[] m_fWarTeamCharacterRefreshTime = new float[4];
	float m_fWarCharacterRefreshTime;
	bool m_bGuildWarSimpleInfo;
	bool m_bInitReservePair = false;

	/// <summary>
	/// Opponent for the guild war fight. While it is null, ResponseGuildWarStart only closes the
	/// waiting popup and returns.
	/// </summary>
	cFriend m_pEnemyFriend = null;
	List<cSendGuildSkillReserve> m_lstSendUserGuildSkillReserve = new List<cSendGuildSkillReserve>();
	/// <summary>
	/// Scratch list of user seqs rebuilt by every RequestRaidCharacter call. It never holds more
	/// than five entries.
	/// </summary>
	List<long> m_lstUserSeq = new List<long>();
	/// <summary>
	/// Mastery and master rank of each guild war team character, keyed by character index.
	/// ResponseGuildWarStart fills it, and RecoverSaveGWarMastery writes the values back and
	/// empties it.
	/// </summary>
	Dictionary<int, cSaveGWarMastery> m_dicSaveGWarMastery = new Dictionary<int, cSaveGWarMastery>();

	/// <summary>
	/// True from RequestGuildSpirit until ResponseGuildSpirit runs. Spirit requests made in between
	/// are dropped, and only the response clears the flag.
	/// </summary>
	bool m_bGuildSpiritLoading = false;

	/// <summary>
	/// Unscaled time until which RequestGuildCoopInfo serves cached data unless forced.
	/// ResetGuildCoopRefreshTime sets it to 0 so the next call fetches.
	/// </summary>
	float m_fGuildCoopRefreshTime;
	/// <summary>
	/// The bSimpleInfo flag of the most recent co-op info request.
	/// </summary>
	bool m_bGuildCoopResult;
	/// <summary>
	/// Ranking tab in use, copied from the options by InitCoopRank. The argument-less
	/// GetCoopRankUser and GetCoopRankList read this tab.
	/// </summary>
	COptionControl.e_CoopRank m_eCoopRank;
	/// <summary>
	/// The player's own ranking row for each tab. GetCoopRankUser creates a row the first time a
	/// tab is asked for.
	/// </summary>
	Dictionary<COptionControl.e_CoopRank, cCoopRank> m_dicCoopRankUser = new Dictionary<COptionControl.e_CoopRank, cCoopRank>();
	/// <summary>
	/// Ranking list for each tab. ResponseCoopRank replaces the whole list on every answer.
	/// </summary>
	Dictionary<COptionControl.e_CoopRank, List<cCoopRank>> m_dicCoopRank = new Dictionary<COptionControl.e_CoopRank, List<cCoopRank>>();
	/// <summary>
	/// Expiry time of each tab's cached ranking. Before it passes, InitCoopRank redraws from the
	/// cache without asking the server.
	/// </summary>
	Dictionary<COptionControl.e_CoopRank, float> m_dicCoopRankTime = new Dictionary<COptionControl.e_CoopRank, float>();
	/// <summary>
	/// Skill reservations checked by ExistSendGuildSkillReserve, which matches them on index and
	/// time together.
	/// </summary>
	List<cSendGuildSkillReserve> m_lstSendGuildSkillReserve = new List<cSendGuildSkillReserve>();

	/// <summary>
	/// Routes a chat-server packet to its handler by sub-code and ignores codes not listed. The
	/// `as` cast yields null when the packet object is not of the class named by its code, and each
	/// handler then reads fields from that null.
	/// </summary>
	public void NetworkMessageParser(CChatPacket.SUB sub, PKS_PACKET packet)
	{
		switch (sub)
		{
			case CChatPacket.SUB.CS_C_GUILD_INFO: ProcessCS_C_GUILD_INFO(packet as CChatPacket.CS_C_GUILD_INFO); break;
			case CChatPacket.SUB.CS_C_GUILD_SETTING: ProcessCS_C_GUILD_SETTING(packet as CChatPacket.CS_C_GUILD_SETTING); break;
			case CChatPacket.SUB.CS_C_GUILD_OUT: ProcessCS_C_GUILD_OUT(packet as CChatPacket.CS_C_GUILD_OUT); break;
			case CChatPacket.SUB.CS_C_GUILD_JOIN: ProcessCS_C_GUILD_JOIN(packet as CChatPacket.CS_C_GUILD_JOIN); break;
			case CChatPacket.SUB.CS_C_GUILD_JOIN_CANCEL: ProcessCS_C_GUILD_JOIN_CANCEL(packet as CChatPacket.CS_C_GUILD_JOIN_CANCEL); break;
			case CChatPacket.SUB.CS_C_GUILD_MEMBER_INVITE_OK: ProcessCS_C_GUILD_MEMBER_INVITE_OK(packet as CChatPacket.CS_C_GUILD_MEMBER_INVITE_OK); break;
			case CChatPacket.SUB.CS_C_GUILD_MEMBER_INVITE_CANCEL: ProcessCS_C_GUILD_MEMBER_INVITE_CANCEL(packet as CChatPacket.CS_C_GUILD_MEMBER_INVITE_CANCEL); break;
			case CChatPacket.SUB.CS_C_GUILD_MEMBER_GRADE: ProcessCS_C_GUILD_MEMBER_GRADE(packet as CChatPacket.CS_C_GUILD_MEMBER_GRADE); break;
			case CChatPacket.SUB.CS_C_GUILD_MEMBER_OUT: ProcessCS_C_GUILD_MEMBER_OUT(packet as CChatPacket.CS_C_GUILD_MEMBER_OUT); break;
			case CChatPacket.SUB.CS_C_GUILD_MEMBER_LOGIN: ProcessCS_C_GUILD_MEMBER_LOGIN(packet as CChatPacket.CS_C_GUILD_MEMBER_LOGIN); break;
			case CChatPacket.SUB.CS_C_GUILD_MEMBER_LOGOUT: ProcessCS_C_GUILD_MEMBER_LOGOUT(packet as CChatPacket.CS_C_GUILD_MEMBER_LOGOUT); break;
			case CChatPacket.SUB.CS_C_GUILD_CHAT_MESSAGE: ProcessCS_C_GUILD_CHAT_MESSAGE(packet as CChatPacket.CS_C_GUILD_CHAT_MESSAGE); break;
			case CChatPacket.SUB.CS_C_GUILD_SELECT_INFO: ProcessCS_C_GUILD_SELECT_INFO(packet as CChatPacket.CS_C_GUILD_SELECT_INFO); break;
			case CChatPacket.SUB.CS_C_GUILD_WAR_PROCESS: ProcessCS_C_GUILD_WAR_PROCESS(packet as CChatPacket.CS_C_GUILD_WAR_PROCESS); break;
			case CChatPacket.SUB.CS_C_GUILD_WAR_FORMATION: ProcessCS_C_GUILD_WAR_FORMATION(packet as CChatPacket.CS_C_GUILD_WAR_FORMATION); break;
			case CChatPacket.SUB.CS_C_GUILD_WAR_MEMBER: ProcessCS_C_GUILD_WAR_MEMBER(packet as CChatPacket.CS_C_GUILD_WAR_MEMBER); break;
			case CChatPacket.SUB.CS_C_GUILD_WAR_RESULT: ProcessCS_C_GUILD_WAR_RESULT(packet as CChatPacket.CS_C_GUILD_WAR_RESULT); break;
			case CChatPacket.SUB.CS_C_GUILD_SKILL_CONTRIBUTE: ProcessCS_C_GUILD_SKILL_CONTRIBUTE(packet as CChatPacket.CS_C_GUILD_SKILL_CONTRIBUTE); break;
			case CChatPacket.SUB.CS_C_GUILD_SKILL_SPIRIT: ProcessCS_C_GUILD_SKILL_SPIRIT(packet as CChatPacket.CS_C_GUILD_SKILL_SPIRIT); break;
			case CChatPacket.SUB.CS_C_GUILD_COOP_PROCESS: ProcessCS_C_GUILD_COOP_PROCESS(packet as CChatPacket.CS_C_GUILD_COOP_PROCESS); break;
			case CChatPacket.SUB.CS_C_GUILD_COOP_DAMAGE: ProcessCS_C_GUILD_COOP_DAMAGE(packet as CChatPacket.CS_C_GUILD_COOP_DAMAGE); break;
			case CChatPacket.SUB.CS_C_GUILD_SKILL_RESERVE_SET: ProcessCS_C_GUILD_SKILL_RESERVE_SET(packet as CChatPacket.CS_C_GUILD_SKILL_RESERVE_SET); break;
			case CChatPacket.SUB.CS_C_GUILD_SKILL_RESERVE_REMOVE: ProcessCS_C_GUILD_SKILL_RESERVE_REMOVE(packet as CChatPacket.CS_C_GUILD_SKILL_RESERVE_REMOVE); break;
			case CChatPacket.SUB.CS_C_GUILD_NEWRAID_ALARM: ProcessCS_C_GUILD_NEWRAID_ALARM(packet as CChatPacket.CS_C_GUILD_NEWRAID_ALARM); break;
		}
	}

	/// <summary>
	/// Updates the online flag, show state and date of members already in the roster. Entries for
	/// unknown users are skipped, not added.
	/// </summary>
	void ProcessCS_C_GUILD_INFO(CChatPacket.CS_C_GUILD_INFO packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			// A null or empty member array skips the loop, but the guild info popup is still
			// redrawn below.
			if (packet.lstPackResFriend.array != null && packet.lstPackResFriend.array.Length > 0)
			{
				CChatPacket.PackResFriend packFriend = null;
				for (int i = 0; i < packet.lstPackResFriend.array.Length; i++)
				{
					packFriend = packet.lstPackResFriend.array[i];
					if (packFriend == null)
						continue;

					cFriend kFriend = Guild.GetFriend(packFriend.lUserSeq.n);
					if (kFriend == null)
						continue;

					kFriend.bConnectFlag = packFriend.bConnectFlag.b;
					kFriend.eShow = (cFriend.e_Show)packFriend.btShow.n;
					kFriend.dtDate = packFriend.dtDate.time;
				}
			}

			// The info popup is redrawn only when it shows the player's own guild, so a popup
			// about another guild is left as it is.
			CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
			if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
		}
	}

	/// <summary>
	/// Copies the name, front mark, type and message sent by the chat server. The back mark, level
	/// and points keep their current values.
	/// </summary>
	void ProcessCS_C_GUILD_SETTING(CChatPacket.CS_C_GUILD_SETTING packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			Guild.strName = packet.strName.str;
			Guild.strMarkFront = packet.strMark.str;
			Guild.btType = packet.btType.n;
			Guild.strMessage = packet.strMessage.str;

			CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
			if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
		}
	}

	/// <summary>
	/// Removes a member who left. A member popup showing that user is closed, and open setting
	/// panels are rebuilt by calling their button handlers again with a null sender. The raid panel
	/// is reset whether or not the info popup is open.
	/// </summary>
	void ProcessCS_C_GUILD_OUT(CChatPacket.CS_C_GUILD_OUT packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			Guild.RemoveFriend(packet.lUserSeq.n);
			CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
			if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
			{
				((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
				// Prefab popups are looked up by their instantiated name, which carries Unity's
				// "(Clone)" suffix.
				if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == packet.lUserSeq.n)
					m_CUI.RemovePopupUI("popup_guild_member_Panel(Clone)", true);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting(null);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_join_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting_join(null);
			}

			pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildRaid);
			if (pchildGuildInfo != null)
				((CChildGuildRaidUI)pchildGuildInfo).ResetDisplay();
		}
	}

	/// <summary>
	/// Adds or refreshes the entry of a user who joined or applied, creating the cFriend if it is
	/// missing. The guild type comes from the packet first. bGuildJoin is then false for type 0 and
	/// true for any other type, and the raid refresh timer is reset so raid powers are fetched
	/// again.
	/// </summary>
	void ProcessCS_C_GUILD_JOIN(CChatPacket.CS_C_GUILD_JOIN packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			Guild.btType = packet.btType.n;
			cFriend kFriend = Guild.GetFriend(packet.packInviteFriend.lUserSeq.n);
			if (kFriend == null)
			{
				// The new entry goes into the roster before its fields are set; the lines below
				// fill in that same object.
				kFriend = new cFriend(true);
				Guild.AddFriend(kFriend, true);
			}
			kFriend.bGuildJoin = Guild.btType == 0 ? false : true;
			kFriend.lUserSeq = packet.packInviteFriend.lUserSeq.n;
			kFriend.strNick = packet.packInviteFriend.strNick.str;
			kFriend.strCountry = packet.packInviteFriend.strCountry.str;
			kFriend.iEmblem = packet.packInviteFriend.iEmblem.n;
			kFriend.bConnectFlag = packet.packInviteFriend.bConnectFlag.b;
			kFriend.eShow = (cFriend.e_Show)packet.packInviteFriend.btShow.n;
			kFriend.dtDate = packet.packInviteFriend.dtDate.time;
			kFriend.sHunterRank = packet.packInviteFriend.sHunterRank.n;
			ResetRaidCharacterRefreshTime();

			CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
			if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
			{
				((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
				if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == kFriend.lUserSeq)
					((CChildGuildInfoUI)pchildGuildInfo).DisplayGuildMemberInfo(kFriend, Guild);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting(null);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_join_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting_join(null);
			}
		}
	}

	/// <summary>
	/// Removes the user only when the entry has bGuildJoin set. A roster entry with the same seq
	/// but bGuildJoin false stays.
	/// </summary>
	void ProcessCS_C_GUILD_JOIN_CANCEL(CChatPacket.CS_C_GUILD_JOIN_CANCEL packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			cFriend kFriend = Guild.GetFriend(packet.lUserSeq.n);
			if (kFriend != null && kFriend.bGuildJoin)
				Guild.RemoveFriend(packet.lUserSeq.n);

			CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
			if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
			{
				((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
				if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == packet.lUserSeq.n)
					m_CUI.RemovePopupUI("popup_guild_member_Panel(Clone)", true);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting(null);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_join_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting_join(null);
			}
		}
	}

	/// <summary>
	/// When the invited user is the player, the whole guild is fetched again with the inviteok
	/// reason. Otherwise the entry is created or updated with bGuildJoin false.
	/// </summary>
	void ProcessCS_C_GUILD_MEMBER_INVITE_OK(CChatPacket.CS_C_GUILD_MEMBER_INVITE_OK packet)
	{
		if (packet.sError == 0)
		{
			if (packet.packInviteFriend.lUserSeq.n == CSingleton<CClient>.Instance.pUser.lUserSeq)
			{
				RequestGuildMyInfo(e_InfoType.inviteok);
			}
			else
			{
				cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
				if (Guild == null)
					return;

				cFriend kFriend = Guild.GetFriend(packet.packInviteFriend.lUserSeq.n);
				if (kFriend == null)
				{
					kFriend = new cFriend(true);
					Guild.AddFriend(kFriend, true);
				}
				kFriend.bGuildJoin = false;
				kFriend.lUserSeq = packet.packInviteFriend.lUserSeq.n;

				// Profile fields are copied only when bConnected is set. Without it, an existing
				// entry keeps its old profile and a new one keeps cFriend's defaults apart from
				// the seq.
				if (packet.bConnected.b)
				{
					kFriend.strNick = packet.packInviteFriend.strNick.str;
					kFriend.strCountry = packet.packInviteFriend.strCountry.str;
					kFriend.iEmblem = packet.packInviteFriend.iEmblem.n;
					kFriend.bConnectFlag = packet.packInviteFriend.bConnectFlag.b;
					kFriend.eShow = (cFriend.e_Show)packet.packInviteFriend.btShow.n;
					kFriend.dtDate = packet.packInviteFriend.dtDate.time;
					kFriend.sHunterRank = packet.packInviteFriend.sHunterRank.n;
				}
				ResetRaidCharacterRefreshTime();

				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				{
					((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == kFriend.lUserSeq)
						((CChildGuildInfoUI)pchildGuildInfo).DisplayGuildMemberInfo(kFriend, Guild);
					if (m_CUI.IsExistPopUIName("popup_guild_setting_Panel(Clone)"))
						((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting(null);
					if (m_CUI.IsExistPopUIName("popup_guild_setting_join_Panel(Clone)"))
						((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting_join(null);
				}
			}
		}
	}

	/// <summary>
	/// A cancel aimed at the player marks that guild in the recommend list as a search result again
	/// and redraws the guild list. For another user it removes the entry only if it has bGuildJoin
	/// set, as a join cancel does.
	/// </summary>
	void ProcessCS_C_GUILD_MEMBER_INVITE_CANCEL(CChatPacket.CS_C_GUILD_MEMBER_INVITE_CANCEL packet)
	{
		if (packet.sError == 0)
		{
			if (packet.lUserSeq.n == CSingleton<CClient>.Instance.pUser.lUserSeq)
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				cGuild Guild = pUserInfo.GetGuildRecommend(packet.lGuildSeq.n);
				if (Guild != null)
					Guild.eRecommendType = cGuild.e_RecommendType.search;

				CChildUI pchildGuild = m_CUI.GetChildUI(CChildUI.EChildID.guild);
				// The info popup is refreshed only inside this branch, so it stays unchanged when
				// the guild list panel is not open.
				if (pchildGuild != null)
				{
					((CChildGuildUI)pchildGuild).ResetDisplay();

					CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
					if (Guild != null && pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
						((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
				}
			}
			else
			{
				cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
				if (Guild == null)
					return;

				cFriend kFriend = Guild.GetFriend(packet.lUserSeq.n);
				if (kFriend != null && kFriend.bGuildJoin)
					Guild.RemoveFriend(packet.lUserSeq.n);

				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				{
					((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == packet.lUserSeq.n)
						m_CUI.RemovePopupUI("popup_guild_member_Panel(Clone)", true);
					if (m_CUI.IsExistPopUIName("popup_guild_setting_Panel(Clone)"))
						((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting(null);
					if (m_CUI.IsExistPopUIName("popup_guild_setting_join_Panel(Clone)"))
						((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting_join(null);
				}
			}
		}
	}

	/// <summary>
	/// Changes the grade of a known member. For an unknown user nothing changes and no panel is
	/// redrawn.
	/// </summary>
	void ProcessCS_C_GUILD_MEMBER_GRADE(CChatPacket.CS_C_GUILD_MEMBER_GRADE packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			cFriend kFriend = Guild.GetFriend(packet.lUserSeq.n);
			if (kFriend != null)
			{
				kFriend.eGuildGrade = (cFriend.e_GuildGrade)packet.btGrade.n;

				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				{
					((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == kFriend.lUserSeq)
						((CChildGuildInfoUI)pchildGuildInfo).DisplayGuildMemberInfo(kFriend, Guild);
				}
			}
		}
	}

	/// <summary>
	/// Handles a member leaving. If the player left, the player's guild is torn down; otherwise the
	/// user is only removed from the roster.
	/// </summary>
	void ProcessCS_C_GUILD_MEMBER_OUT(CChatPacket.CS_C_GUILD_MEMBER_OUT packet)
	{
		if (packet.sError == 0)
		{
			if (packet.lUserSeq.n == CSingleton<CClient>.Instance.pUser.lUserSeq)
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

				// The guild seq is read before Clear and the null assignment below, because the
				// popup check needs it. This branch expects pGuild to still be set.
				long guildSeq = pUserInfo.pGuild.lGuildSeq;

				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == guildSeq)
				{
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)"))
						m_CUI.RemovePopupUI("popup_guild_member_Panel(Clone)", true);
					m_CUI.RemovePopupUI("popup_guild_info_Panel(Clone)", true);
				}

				// The guild is cleared and then detached. From here on, every handler that needs a
				// guild returns early until a new guild is loaded.
				pUserInfo.pGuild.Clear();
				pUserInfo.pGuild = null;

				m_CUI.RemovePopupUI(CDefine.GUILD_PANEL_NAME + "(Clone)", true);
				m_CUI.RemovePopupUI("popup_guild_raid_panel(Clone)", true);
				m_CUI.RemovePopupUI("popup_guild_raid_boss_panel(Clone)", true);

				// Removes the six guild skill live items, guild and per-user, for normal, dungeon
				// and hellgate, so no guild buff outlives the membership.
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_normal);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_dungeon);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_hellgate);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_normal_user);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_dungeon_user);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_hellgate_user);

				// The guild button goes back to the plain guild icon. ResponseGuildMyInfo sets it
				// to the guild's mark when a guild loads.
				m_CUI.EditUISprite("Background_guild_set", m_CUI.SbString("guild_icon"), null);
			}
			else
			{
				cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
				if (Guild == null)
					return;

				Guild.RemoveFriend(packet.lUserSeq.n);

				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				{
					((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == packet.lUserSeq.n)
						m_CUI.RemovePopupUI("popup_guild_member_Panel(Clone)", true);
				}

				pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildRaid);
				if (pchildGuildInfo != null)
					((CChildGuildRaidUI)pchildGuildInfo).ResetDisplay();
			}
		}
	}

	/// <summary>
	/// Marks a known member online with the sent show state. The date is left as it is.
	/// </summary>
	void ProcessCS_C_GUILD_MEMBER_LOGIN(CChatPacket.CS_C_GUILD_MEMBER_LOGIN packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			cFriend kFriend = Guild.GetFriend(packet.lUserSeq.n);
			if (kFriend != null)
			{
				kFriend.bConnectFlag = true;
				kFriend.eShow = (cFriend.e_Show)packet.btShow.n;

				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				{
					((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == kFriend.lUserSeq)
						((CChildGuildInfoUI)pchildGuildInfo).DisplayGuildMemberInfo(kFriend, Guild);
				}
			}
		}
	}

	/// <summary>
	/// Marks a known member offline and stamps the real server time of the logout as the member's
	/// date.
	/// </summary>
	void ProcessCS_C_GUILD_MEMBER_LOGOUT(CChatPacket.CS_C_GUILD_MEMBER_LOGOUT packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			cFriend kFriend = Guild.GetFriend(packet.lUserSeq.n);
			if (kFriend != null)
			{
				kFriend.bConnectFlag = false;
				kFriend.dtDate = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();

				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				{
					((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == kFriend.lUserSeq)
						((CChildGuildInfoUI)pchildGuildInfo).DisplayGuildMemberInfo(kFriend, Guild);
				}
			}
		}
	}

	/// <summary>
	/// Adds a guild chat line and counts it as unread while the guild chat is hidden.
	/// </summary>
	void ProcessCS_C_GUILD_CHAT_MESSAGE(CChatPacket.CS_C_GUILD_CHAT_MESSAGE packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			// Packets of version 2 or higher carry their own date, converted from server time to
			// client time. Older packets use GetServerTime2 at the moment of receipt.
			DateTime recvTime = CSingletonMono<CWebManager>.newInstance.ServerToClientTime(packet.dtDate.time, false);
			if (packet.GetPacketVersion() < 2)
			{
				recvTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			}

			string strMessage = Guild.AddChat(packet.btType.n, packet.strNick.str, packet.strChat.str, recvTime);
			if (Guild.ShowGuildChat() == false)
				Guild.iNewChat++;
		}
	}

	/// <summary>
	/// Static access through CSingletonMono, so every caller shares one GuildManager.
	/// </summary>
	public static GuildManager newInstance
	{
		get { return CSingletonMono<GuildManager>.newInstance; }
	}

	/// <summary>
	/// Keeps the manager, with its timers, caches and saved masteries, alive across scene loads
	/// such as the war scene loaded by ResponseGuildWarStart.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Must run before chat packets that reach handlers without a null check on m_CUI.
	/// </summary>
	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}

	/// <summary>
	/// Once a second: while the player has a guild, the war and co-op states are refreshed in
	/// their simple form every 60 seconds.
	/// </summary>
	void Update()
	{
		// Unscaled time is used so the once-a-second pace holds even when Time.timeScale changes.
		if (m_fUpdatePlayTime > Time.unscaledTime)
			return;
		m_fUpdatePlayTime = Time.unscaledTime + 1f;
		// Any missing link in the user, user-info and guild chain skips the polls. The timers keep
		// their values, so a poll that is due fires on the first tick after a guild exists.
		if (CSingleton<CClient>.Instance.pUser == null || CSingleton<CClient>.Instance.pUser.pUserInfo == null || CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild == null)
			return;
		if (m_fUpdateGuildWarResetTime < Time.unscaledTime)
		{
			m_fUpdateGuildWarResetTime = Time.unscaledTime + m_fUpdateGuildWarSimpleTime;
			// Uses the team slot currently selected in the global UI.
			RequestGuildWarInfo(CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot, true, true);
		}
		if (m_fUpdateGuildCoopResetTime < Time.unscaledTime)
		{
			m_fUpdateGuildCoopResetTime = Time.unscaledTime + m_fUpdateGuildCoopSimpleTime;
			// Forced, so RequestGuildCoopInfo's own one-minute cache does not block this poll.
			RequestGuildCoopInfo(true, true);
		}
	}

	/// <summary>
	/// Base form for guild commands: cmd, the player's userseq and guildseq. A player without a
	/// guild sends guildseq "0".
	/// </summary>
	WWWForm NewGuildForm(string strCmd)
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", strCmd);
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		form.AddField("guildseq", pGuild == null ? "0" : pGuild.lGuildSeq.ToString());
		return form;
	}

	/// <summary>
	/// Runs CWebManager.Send as a coroutine on the CWebManager instance, posting the form's bytes
	/// to ACCOUNT_URL. The callback receives the response text, and iProcessNum is passed to Send
	/// unchanged.
	/// </summary>
	void PostGuild(WWWForm form, Action<string> callback, int iProcessNum)
	{
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, callback, false, iProcessNum));
	}

	/// <summary>
	/// Chat connection used to pass web results on to the other guild members.
	/// </summary>
	CChatClient GetChatClient()
	{
		return (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
	}

	/// <summary>The player's guild, its members and applicants and the guilds the player applied to (cmd=guildmyinfo).</summary>
	public void RequestGuildMyInfo(e_InfoType eInfoType)
	{
		// Stored before posting because the response reads it.
		m_eInfoType = eInfoType;
		PostGuild(NewGuildForm("guildmyinfo"), ResponseGuildMyInfo, 80001);
	}

	/// <summary>
	/// Rebuilds the player's guild from tagged rows. GUILD holds the guild's own fields, each
	/// MEMBER row gives one roster entry, and each JOIN row is a guild the player applied to, added
	/// to the recommend list. The .NET Parse calls throw on missing or malformed fields.
	/// </summary>
	void ResponseGuildMyInfo(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = null;
		List<cFriend> lstFriend = new List<cFriend>();
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				SimpleJSON.JSONNode row = node[i][j];
				switch ((string)row["strSection"])
				{
					case "GUILD":
						{
							long lGuildSeq = long.Parse((string)row["lGuildSeq"]);
							// The current guild object is reused when the seq matches, which keeps
							// its sub-objects. Example: the player has guild 42 and a row reads
							// 42, so the same cGuild is updated; a row with 57 builds a fresh
							// cGuild.
							pGuild = pUserInfo.pGuild != null && pUserInfo.pGuild.lGuildSeq == lGuildSeq ? pUserInfo.pGuild : new cGuild();
							pGuild.lGuildSeq = lGuildSeq;
							pGuild.strName = (string)row["strName"];
							pGuild.strMarkFront = (string)row["strMark"];
							pGuild.strMarkBack = (string)row["strMarkBack"];
							pGuild.strMessage = (string)row["strMessage"];
							pGuild.iLevel = int.Parse((string)row["iLevel"]);
							pGuild.iPoint = int.Parse((string)row["iPoint"]);
							pGuild.btMaxCount = byte.Parse((string)row["btMaxCount"]);
							pGuild.btType = byte.Parse((string)row["btType"]);
							pGuild.dtCreateDate = DateTime.Parse((string)row["dtCreateDate"]);
						}
						break;
					case "MEMBER":
						{
							cFriend pFriend = new cFriend(true);
							pFriend.lUserSeq = long.Parse((string)row["lUserSeq"]);
							pFriend.strNick = (string)row["strNick"];
							pFriend.strCountry = (string)row["strCountry"];
							pFriend.iEmblem = int.Parse((string)row["iEmblem"]);
							pFriend.sHunterRank = short.Parse((string)row["sHunterRank"]);
							pFriend.eGuildGrade = (cFriend.e_GuildGrade)byte.Parse((string)row["btGrade"]);
							// Only the string "1" counts as true; any other value gives false.
							pFriend.bGuildJoin = row["bGuildJoin"] == "1";
							pFriend.dtDate = DateTime.Parse((string)row["dtDate"]);
							// The player's own row is marked online with the player's own show
							// setting, because the player is using the client.
							if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
							{
								pFriend.bConnectFlag = true;
								pFriend.eShow = pUserInfo.eFriendShow;
							}
							lstFriend.Add(pFriend);
						}
						break;
					case "JOIN":
						{
							cGuild pJoin = new cGuild();
							pJoin.lGuildSeq = long.Parse((string)row["lGuildSeq"]);
							pJoin.strName = (string)row["strName"];
							pJoin.strMarkFront = (string)row["strMark"];
							pJoin.iLevel = int.Parse((string)row["iLevel"]);
							pJoin.btCount = byte.Parse((string)row["btCount"]);
							pJoin.btMaxCount = byte.Parse((string)row["btMaxCount"]);
							pJoin.btType = byte.Parse((string)row["btType"]);
							pJoin.eRecommendType = cGuild.e_RecommendType.join;
							pUserInfo.AddGuildRecommend(pJoin);
						}
						break;
				}
			}
		}

		// pGuild is non-null only if a GUILD row was present, so a reply without one means the
		// player has no guild.
		if (pGuild != null)
		{
			// Members keep their war and raid data when they were already known.
			for (int i = 0; i < lstFriend.Count; i++)
			{
				cFriend pOld = pGuild.GetFriend(lstFriend[i].lUserSeq);
				if (pOld != null)
				{
					lstFriend[i].pWar = pOld.pWar;
					lstFriend[i].pRaid = pOld.pRaid;
					// OR keeps a member online if either the old entry or the new row says so; the
					// rows only set the flag for the player.
					lstFriend[i].bConnectFlag |= pOld.bConnectFlag;
				}
			}
			pGuild.lstFriend = lstFriend;
			pGuild.Recount();
			pUserInfo.pGuild = pGuild;
			// Once the guild is known, the applications listed as join recommendations are
			// dropped.
			pUserInfo.ClearGuildRecommend(cGuild.e_RecommendType.join);
			if (m_CUI != null)
				m_CUI.EditUISprite("Background_guild_set", m_CUI.SbString("guild_mark_", pGuild.strMarkFront), null);
			// The chat server is told the reason, then guild skills and skill reservations are
			// requested.
			GetChatClient().SendC_CS_GUILD_INFO(m_eInfoType);
			RequestGuildSkillGet();
			RequestGuildSkillReserveGet();
		}
		else if (pUserInfo.pGuild != null)
		{
			// No GUILD row: any guild the client still held is cleared and detached.
			pUserInfo.pGuild.Clear();
			pUserInfo.pGuild = null;
		}

		// State is updated even without a UI; only the redraw below needs m_CUI.
		if (m_CUI == null)
			return;
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.guild);
		if (pChild != null)
			((CChildGuildUI)pChild).ResetDisplay();
		pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildMark);
		// The mark panel is re-initialised only for the checkmark reason.
		if (pChild != null && m_eInfoType == e_InfoType.checkmark)
			((CChildGuildMarkUI)pChild).Init();
		pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
		if (pChild != null && pGuild != null && ((CChildGuildInfoUI)pChild).GetPopupGuildSeq() == pGuild.lGuildSeq)
			((CChildGuildInfoUI)pChild).PopupGuild(pGuild);
	}

	/// <summary>
	/// Forces the next RequestRaidCharacter to zero all raid powers and fetch every team again.
	/// </summary>
	public void ResetRaidCharacterRefreshTime()
	{
		m_fRaidCharacterRefreshTime = 0f;
	}

	/// <summary>
	/// Asks for the raid teams of up to five members whose raid power is not known yet; every
	/// 600 seconds (or after a roster change) all powers are cleared so the teams are fetched again.
	/// </summary>
	public void RequestRaidCharacter()
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		// At most once every 600 seconds, or sooner after a reset, every member's raid power goes
		// back to 0. That zero is what marks a member as still to be fetched.
		if (m_fRaidCharacterRefreshTime <= Time.unscaledTime)
		{
			m_fRaidCharacterRefreshTime = Time.unscaledTime + 600f;
			for (int i = 0; i < pGuild.lstFriend.Count; i++)
				pGuild.lstFriend[i].pRaid.biTeamPower = 0;
		}
		m_lstUserSeq.Clear();
		// Applicants (bGuildJoin) and members with a known power are skipped, and the batch stops
		// at five. Example: twelve members, seven of them with power 0, gives a request for the
		// first five of those seven.
		for (int i = 0; i < pGuild.lstFriend.Count && m_lstUserSeq.Count < 5; i++)
		{
			if (!pGuild.lstFriend[i].bGuildJoin && pGuild.lstFriend[i].pRaid.biTeamPower == 0)
				m_lstUserSeq.Add(pGuild.lstFriend[i].lUserSeq);
		}
		// Nothing left to fetch: no request is sent and no waiting popup is shown.
		if (m_lstUserSeq.Count == 0)
			return;
		// A plain form rather than NewGuildForm, so only guildseq and the listed users are sent.
		WWWForm form = new WWWForm();
		form.AddField("cmd", "guildraidcharacterget");
		form.AddField("guildseq", pGuild.lGuildSeq.ToString());
		for (int i = 0; i < m_lstUserSeq.Count; i++)
			form.AddField("userseq" + (i + 1), m_lstUserSeq[i].ToString());
		PostGuild(form, ResponseRaidCharacter, 70008);
		if (m_CUI != null)
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	/// <summary>The player's raid team and its power to the server (cmd=guildraidteamupdate), which answers it in the members' raid teams from then on.</summary>
	public void RequestRaidTeamUpdate()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cTeamInfo pTeam = pUserInfo.GetTeam(e_TeamType.guild_raid);
		// Stats are recalculated for the guild raid team before its power is taken, then set back
		// with ResetStatsPoint(true, true). Moving the power calculation outside that pair would
		// compute it under other stats.
		pUserInfo.ResetStatsPoint(false, false, e_TeamType.guild_raid, false, false);
		BigInteger biTeamPower = pTeam.CalcTeamPower(pUserInfo);
		pUserInfo.ResetStatsPoint(true, true);
		WWWForm form = new WWWForm();
		form.AddField("cmd", "guildraidteamupdate");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("formation", ((byte)pTeam.eTeamFormation).ToString());
		// Always five slot fields, slot1 to slot5, each holding the character index in that team
		// slot.
		for (byte i = 0; i < 5; ++i)
			form.AddField("slot" + (i + 1), pTeam.GetCharacterIndex(i));
		// The BigInteger power is sent as its decimal string.
		form.AddField("teampower", biTeamPower.ToString());
		PostGuild(form, ResponseRaidTeamUpdate, 70009);
	}

	/// <summary>The player's row in the raid panel takes the kept team; the members' teams are asked for again.</summary>
	void ResponseRaidTeamUpdate(string data)
	{
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		cFriend pFriend = pGuild == null ? null : pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				// Rows whose result code is not "1" are skipped, and so is every row when the
				// player is not in the roster.
				if (pFriend == null || node[i][j]["iResultCode"] != "1")
					continue;
				for (byte b = 0; b < 5; b++)
					pFriend.pRaid.AddCharacter(b, int.Parse((string)node[i][j]["btSlot" + (b + 1)]));
				pFriend.pRaid.biTeamPower = new BigInteger((string)node[i][j]["biTeamPower"]);
			}
		}
		CChildUI pChildUI = m_CUI == null ? null : m_CUI.GetChildUI(CChildUI.EChildID.guildRaid);
		if (pChildUI != null)
			((CChildGuildRaidUI)pChildUI).ResetDisplay();
		// Runs even if no row succeeded, so the members' teams are requested in any case.
		RequestRaidCharacter();
	}

	bool ExistSendGuildSkillReserve(int iIndex, DateTime dtTime)
	{
		// Both index and time must match; DateTime equality compares ticks, so a time that differs
		// by any fraction is a different entry.
		return m_lstSendGuildSkillReserve.Exists(r => r.iIndex == iIndex && r.dtTime == dtTime);
	}

	/// <summary>A learned skill's buff turned on now from the skill panel: iType 1 the guild's buff, 0 the member's own.</summary>
	public void RequestGuildSkillActive(int iIndex, int iType)
	{
		WWWForm form = NewGuildForm("guildskillactive");
		form.AddField("index", iIndex);
		form.AddField("type", iType);
		// The activation time is the real server time as "yyyy-MM-dd HH:mm:ss"; seq is always "0"
		// from the panel.
		form.AddField("time", CSingletonMono<CWebManager>.newInstance.GetRealServerTime().ToString("yyyy-MM-dd HH:mm:ss"));
		form.AddField("seq", "0");
		PostGuild(form, ResponseGuildSkillActive, 800101);
	}

	/// <summary>Activation of a guild skill (reserved or from the panel): the buff (index + 100 the guild's, + 50 the member's)
	/// runs from its time for the buff-time skill's minutes, at the skill's level.</summary>
	void ResponseGuildSkillActive(string data)
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				if (pGuild == null || pGuild.pGSkill == null || node[i][j]["iResultCode"] != "1")
					continue;
				int iIndex = int.Parse((string)node[i][j]["iIndex"]);
				cGuild.cSkill pSkill = pGuild.pGSkill.GetGuildSkill(iIndex);
				cGuild.cSkill pTime = pGuild.pGSkill.GetGuildSkill(cGuildSkillInfo.e_Type.skill_buff_time);
				CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
				// Buff length in minutes is iValue1 of the buff-time skill's level entry. A guild
				// without that skill looks up level 0.
				int iMinute = pSkillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.skill_buff_time, pTime == null ? 0 : pTime.iLevel).iValue1;
				DateTime dtTime = DateTime.Parse((string)node[i][j]["dtTime"]);
				// The boost id is cast to byte, so iIndex plus its offset must stay below 256.
				// Example: iIndex 3 with btType "1" gives id 103. A skill missing from the guild's
				// list gives level 0.
				CSingleton<CClient>.Instance.pUser.pUserInfo.AddBoost((byte)(iIndex + (node[i][j]["btType"] == "1" ? 100 : 50)), pSkill == null ? 0 : pSkill.iLevel, dtTime,
					dtTime.AddMinutes(iMinute), CSingletonMono<CWebManager>.newInstance.GetRealServerTime(), string.Empty, pSkillControl.GetGuildSkillInfo(iIndex).iCodeName);
			}
		}
		// Skills are fetched again after the loop, whatever the result codes were.
		RequestGuildSkillGet();
	}

	/// <summary>The day's contribution to a guild skill (cmd=guildskilldonate): the experience it gives raises the skill
	/// as far as the contribution table's levels reach, and the guild hears it through the chat server.</summary>
	public void RequestGuildSkillDonate(int iIndex)
	{
		WWWForm form = NewGuildForm("guildskilldonate");
		form.AddField("index", iIndex);
		PostGuild(form, ResponseGuildSkillDonate, 80011);
		// A waiting popup is shown; the response closes it before anything else.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	void ResponseGuildSkillDonate(string data)
	{
		m_CUI.EH_btn_popup_empty();
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = pUserInfo.pGuild;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				if (pGuild == null || pGuild.pGSkill == null || node[i][j]["iResultCode"] != "1")
					continue;
				int iIndex = int.Parse((string)node[i][j]["iIndex"]);
				cGuild.cSkill pSkill = pGuild.pGSkill.GetGuildSkill(iIndex);
				int iLevel = pSkill == null ? 0 : pSkill.iLevel;
				// The reply's experience is added to the skill's stored total. Example: stored 120
				// plus 30 gives 150.
				int iExperience = (pSkill == null ? 0 : pSkill.iExperience) + int.Parse((string)node[i][j]["iExperience"]);
				// The experience is the skill's total; the relic count skill (6) has its own table.
				CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
				cGuildSkillInfo.e_Type eNeed = iIndex == 6 ? cGuildSkillInfo.e_Type.need_guildreliccontribute : cGuildSkillInfo.e_Type.need_contribute;
				cGuildSkillLevelInfo pNext;
				// The level rises while the next level's threshold is reached. Example: level 2
				// and experience 150, with level 3 needing 140 and level 4 needing 300, gives
				// level 3. The loop ends when the table has no next level.
				while ((pNext = pSkillControl.GetGuildSkillLevelInfo(eNeed, iLevel + 1)) != null && iExperience >= pNext.iValue1)
					iLevel++;
				// Records the contribution day key and the cash total from the server.
				pGuild.pGSkill.iUserDateKey = int.Parse((string)node[i][j]["iUserDateKey"]);
				pUserInfo.iUseCash = int.Parse((string)node[i][j]["iUseCash"]);
				pUserInfo.setGrowupEventResult("guildskilldonate", 1);
				CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
				// The skill is not changed locally here. The new level and experience travel
				// through the chat server, and ProcessCS_C_GUILD_SKILL_CONTRIBUTE writes them when
				// that packet arrives.
				GetChatClient().SendC_CS_GUILD_SKILL_CONTRIBUTE(iIndex, iLevel, iExperience, pGuild.iLevel);
			}
		}
	}

	/// <summary>
	/// True while masteries saved at a war start are still waiting to be written back.
	/// </summary>
	public bool ExistSaveGWarMastery()
	{
		return m_dicSaveGWarMastery.Count > 0;
	}

	/// <summary>Puts back the masteries kept when the guild war fight started.</summary>
	public void RecoverSaveGWarMastery()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		foreach (cSaveGWarMastery pSave in m_dicSaveGWarMastery.Values)
		{
			// Characters no longer found are skipped; their saved values are dropped by the Clear
			// below.
			CCharacter pCharacter = pUserInfo.GetCharacter(pSave.iCharacterIndex, 0);
			if (pCharacter == null)
				continue;
			pCharacter.btMastery = pSave.btMastery;
			pCharacter.btMasterRank = pSave.btMasterRank;
		}
		m_dicSaveGWarMastery.Clear();
	}

	/// <summary>Guild war fight registered: the team's masteries are kept and the war scene is loaded.</summary>
	public void ResponseGuildWarStart(string data)
	{
		// The waiting popup closes before the result is checked, so it goes away on failure too.
		m_CUI.EH_btn_popup_empty();
		int iResultCode = 0;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
			for (int j = 0; j < node[i].Count; j++)
				if (node[i][j]["iResultCode"] != null)
					iResultCode = int.Parse((string)node[i][j]["iResultCode"]);
		if (iResultCode != 1 || m_pEnemyFriend == null)
			return;

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cTeamInfo pTeam = pUserInfo.GetTeam(e_TeamType.guild_war);
		m_dicSaveGWarMastery.Clear();
		for (byte i = 0; i < 5; i++)
		{
			CCharacter pCharacter = pUserInfo.GetCharacter(pTeam.GetCharacterIndex(i), 0);
			// A character index that appears in two slots is saved once, from its first slot.
			if (pCharacter == null || m_dicSaveGWarMastery.ContainsKey(pTeam.GetCharacterIndex(i)))
				continue;
			cSaveGWarMastery pSave = new cSaveGWarMastery();
			pSave.iCharacterIndex = pTeam.GetCharacterIndex(i);
			pSave.btMastery = pCharacter.btMastery;
			pSave.btMasterRank = pCharacter.btMasterRank;
			m_dicSaveGWarMastery.Add(pSave.iCharacterIndex, pSave);
		}
		// The guild war team is copied into the guild war buffer team.
		pUserInfo.GetTeam(e_TeamType.guild_war_Buffer).Copy(pTeam);
		// The opponent plays its war line-up (the heroes' stats as the war info gave them).
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		// Any user entry already held for the opponent is removed before the new one is added, so
		// the control never holds two.
		pUserControl.RemoveUser(m_pEnemyFriend.lUserSeq);
		CUser pEnemy = new CUser();
		pEnemy.lUserSeq = m_pEnemyFriend.lUserSeq;
		pEnemy.eFriendType = CUser.e_FriendType.play;
		pEnemy.pUserInfo.strName = m_pEnemyFriend.strNick;
		cTeamInfo pEnemyTeam = pEnemy.pUserInfo.GetTeam(e_TeamType.guild_war_Buffer);
		pEnemyTeam.eTeamFormation = m_pEnemyFriend.pWar.eTeamFormation;
		foreach (byte btSlot in m_pEnemyFriend.pWar.dicCharacter.Keys)
		{
			cPVPChar pChar = m_pEnemyFriend.pWar.dicCharacter[btSlot];
			// Slots holding character index 99 are skipped and get no character or team entry.
			if (pChar.iCharacterIndex == 99)
				continue;
			CCharacter pCharacter = new CCharacter();
			pCharacter.iCharacterIndex = pChar.iCharacterIndex;
			pCharacter.iSkin = pChar.iSkinIndex;
			pCharacter.btGrade = pChar.btGrade;
			pCharacter.btMastery = pChar.btMastery;
			pCharacter.btMasterRank = pChar.btMasterRank;
			pCharacter.pPlayerInfo.bBot = true;
			pCharacter.pPlayerInfo.biBotAttack = pChar.biAttack;
			pCharacter.pPlayerInfo.biBotDefence = pChar.biDefence;
			pCharacter.pPlayerInfo.biBotMaxHP = pChar.biMaxHP;
			pCharacter.pPlayerInfo.iBotCriticalPercent = pChar.iCriticalPercent;
			pCharacter.pPlayerInfo.iBotCriticalAttack = pChar.iCriticalAttack;
			pCharacter.pPlayerInfo.iBotAttackSpeed = pChar.iAttackSpeed;
			pCharacter.pPlayerInfo.iBotMoveSpeed = pChar.iMoveSpeed;
			pCharacter.pPlayerInfo.iBotDefencePenetrate = pChar.iDefencePenetrate;
			pCharacter.pPlayerInfo.iBotDefenceMastery = pChar.iDefenceMastery;
			// Skill powers go into slots 1, 2, 5, 11, 21 and 25 from the matching packet fields.
			pCharacter.SetSkillPowerAtSlot(1, pChar.btSkill1);
			pCharacter.SetSkillPowerAtSlot(2, pChar.btSkill2);
			pCharacter.SetSkillPowerAtSlot(5, pChar.btSkill5);
			pCharacter.SetSkillPowerAtSlot(11, pChar.btSkill11);
			pCharacter.SetSkillPowerAtSlot(21, pChar.btSkill21);
			pCharacter.SetSkillPowerAtSlot(25, pChar.btSkill25);
			pEnemy.pUserInfo.AddCharacter(pCharacter);
			// Each enemy character keeps the slot key it had in the war info.
			pEnemyTeam.AddTeamCharacter(new cTeamCharacter(btSlot, pChar.iCharacterIndex, 0));
		}
		pUserControl.AddUser(pEnemy);
		CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq = pEnemy.lUserSeq;
		CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = 1070000;	// CChildGuildWarReadyUI's map
		// The start time uses scaled Time.time, unlike the unscaled timers elsewhere in this
		// class.
		CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
		m_CUI.requestNetworkStateLoadScene();
	}

	/// <summary>
	/// Lets the next RequestGuildCoopInfo fetch at once, even without bForce.
	/// </summary>
	public void ResetGuildCoopRefreshTime()
	{
		m_fGuildCoopRefreshTime = 0f;
	}

	/// <summary>Co-op raid state and tickets (cmd=guildcoopinfo), at most once a minute unless bForce.</summary>
	public void RequestGuildCoopInfo(bool bSimpleInfo, bool bForce)
	{
		// Without a guild nothing happens, not even a redraw from cache.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild == null)
			return;
		if (!bForce && Time.unscaledTime < m_fGuildCoopRefreshTime)
		{
			// Inside the minute, the co-op panel is redrawn from cached data instead of asking the
			// server.
			RefreshCoopUI();
			return;
		}
		// The timer is set when the request is sent, so a failed or lost reply also blocks
		// unforced requests for 60 seconds.
		m_fGuildCoopRefreshTime = Time.unscaledTime + 60f;
		m_bGuildCoopResult = bSimpleInfo;
		WWWForm form = NewGuildForm("guildcoopinfo");
		form.AddField("simple", bSimpleInfo ? 1 : 0);
		PostGuild(form, ResponseGuildCoopInfo, 81001);
	}

	void ResponseGuildCoopInfo(string data)
	{
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		// The co-op container is created the first time a reply arrives.
		if (pGuild.pGCoop == null)
			pGuild.pGCoop = new cGuild.cGCoop();
		cGuild.cGCoop pCoop = pGuild.pGCoop;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				SimpleJSON.JSONNode row = node[i][j];
				switch ((string)row["strSection"])
				{
					case "COOP":
						// A COOP row overwrites every co-op field, and a missing or malformed
						// field makes its Parse throw.
						pCoop.eProcess = (cGuild.cGCoop.e_Process)byte.Parse((string)row["btProcess"]);
						pCoop.iPvpCount = int.Parse((string)row["iPvpCount"]);
						pCoop.iPvpMaxCount = int.Parse((string)row["iPvpMaxCount"]);
						pCoop.lPvpCountDateKey = long.Parse((string)row["lPvpCountDateKey"]);
						pCoop.iChargeTime = int.Parse((string)row["iChargeTime"]);
						pCoop.iChargeCount = int.Parse((string)row["iChargeCount"]);
						pCoop.dtResetDate = DateTime.Parse((string)row["dtResetDate"]);
						pCoop.iDateKey = int.Parse((string)row["iDateKey"]);
						pCoop.iUserDateKey = int.Parse((string)row["iUserDateKey"]);
						pCoop.biDamageAll = new BigInteger((string)row["biDamageAll"]);
						pCoop.biMaxHP = new BigInteger((string)row["biMaxHP"]);
						pCoop.dtTimeDayReady = DateTime.Parse((string)row["dtTimeDayReady"]);
						pCoop.dtTimeDayWar = DateTime.Parse((string)row["dtTimeDayWar"]);
						pCoop.dtTimeDayTotal = DateTime.Parse((string)row["dtTimeDayTotal"]);
						pCoop.dtTimeMinuteResult = DateTime.Parse((string)row["dtTimeMinuteResult"]);
						break;
					case "USER":
						{
							// Each USER row fills the player's own row for its ranking type; the
							// user and guild seqs are set locally, not read from the row.
							COptionControl.e_CoopRank eType = (COptionControl.e_CoopRank)byte.Parse((string)row["btType"]);
							cCoopRank pRank = GetCoopRankUser(eType);
							pRank.lUserSeq = CSingleton<CClient>.Instance.pUser.lUserSeq;
							pRank.lGuildSeq = pGuild.lGuildSeq;
							pRank.iRank = int.Parse((string)row["iRank"]);
							pRank.biDamage = new BigInteger((string)row["biDamage"]);
						}
						break;
				}
			}
		}
		RefreshCoopUI();
	}

	/// <summary>
	/// The co-op panel, when open, is re-initialised and then redrawn.
	/// </summary>
	void RefreshCoopUI()
	{
		if (m_CUI == null)
			return;
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildCoop);
		if (pChild != null)
		{
			((CChildGuildCoopUI)pChild).InitUI();
			((CChildGuildCoopUI)pChild).ResetDisplay();
		}
	}

	/// <summary>The player's own line of a co-op ranking (solo or guild).</summary>
	public cCoopRank GetCoopRankUser(COptionControl.e_CoopRank eType)
	{
		// Creates the row on first use, so the result is never null.
		if (!m_dicCoopRankUser.ContainsKey(eType))
			m_dicCoopRankUser[eType] = new cCoopRank();
		return m_dicCoopRankUser[eType];
	}

	public cCoopRank GetCoopRankUser()
	{
		return GetCoopRankUser(m_eCoopRank);
	}

	/// <summary>
	/// Returns the stored list itself, creating an empty one for a tab never loaded.
	/// </summary>
	public List<cCoopRank> GetCoopRankList()
	{
		if (!m_dicCoopRank.ContainsKey(m_eCoopRank))
			m_dicCoopRank[m_eCoopRank] = new List<cCoopRank>();
		return m_dicCoopRank[m_eCoopRank];
	}

	public bool ExistCoopRankList()
	{
		return GetCoopRankList().Count > 0;
	}

	/// <summary>Co-op ranking of the tab chosen in the options (cmd=guildcooprank), cached 60 seconds.</summary>
	public void InitCoopRank()
	{
		COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		m_eCoopRank = pOption.eCoopRank;
		// A tab whose cache has not expired is redrawn without a request.
		if (m_dicCoopRankTime.ContainsKey(m_eCoopRank) && Time.unscaledTime < m_dicCoopRankTime[m_eCoopRank])
		{
			RefreshCoopRankUI();
			return;
		}
		// The expiry is set before the answer arrives, so a failed request also waits 60 seconds
		// before that tab is asked for again.
		m_dicCoopRankTime[m_eCoopRank] = Time.unscaledTime + 60f;
		WWWForm form = NewGuildForm("guildcooprank");
		form.AddField("type", (int)m_eCoopRank);
		PostGuild(form, ResponseCoopRank, 81002);
		if (m_CUI != null)
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	/// <summary>
	/// Fills the given object and returns it, so one reader serves new ranking rows and the
	/// player's stored row.
	/// </summary>
	cCoopRank ReadCoopRank(SimpleJSON.JSONNode row, cCoopRank pRank)
	{
		pRank.iRank = int.Parse((string)row["iRank"]);
		pRank.lUserSeq = long.Parse((string)row["lUserSeq"]);
		pRank.lGuildSeq = long.Parse((string)row["lGuildSeq"]);
		pRank.strNick = (string)row["strNick"];
		pRank.strMark = (string)row["strMark"];
		pRank.strCountry = (string)row["strCountry"];
		pRank.iEmblem = int.Parse((string)row["iEmblem"]);
		pRank.biDamage = new BigInteger((string)row["biDamage"]);
		return pRank;
	}

	/// <summary>
	/// Rows are filed under m_eCoopRank as it is when the answer arrives. RANK rows become the
	/// list, and the USER row updates the player's stored row in place.
	/// </summary>
	void ResponseCoopRank(string data)
	{
		if (m_CUI != null)
			m_CUI.EH_btn_popup_empty();
		List<cCoopRank> lstRank = new List<cCoopRank>();
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				switch ((string)node[i][j]["strSection"])
				{
					case "RANK":
						lstRank.Add(ReadCoopRank(node[i][j], new cCoopRank()));
						break;
					case "USER":
						ReadCoopRank(node[i][j], GetCoopRankUser(m_eCoopRank));
						break;
				}
			}
		}
		// The whole list is replaced, also by an empty one when no RANK rows came back.
		m_dicCoopRank[m_eCoopRank] = lstRank;
		RefreshCoopRankUI();
	}

	void RefreshCoopRankUI()
	{
		if (m_CUI == null)
			return;
		// The scroll is rebuilt by a coroutine started on the ranking panel itself.
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildCoopRank);
		if (pChild != null)
			pChild.StartCoroutine(((CChildGuildCoopRankUI)pChild).InitScroll(0f));
	}

	/// <summary>Guild spirit points earned by playing (cmd=guildspirit); members are told through the chat server.</summary>
	public void RequestGuildSpirit(string strSpirit, bool bRequestMail, int iCount)
	{
		// Skipped without a guild or while an earlier spirit request is in flight.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild == null || m_bGuildSpiritLoading)
			return;
		m_bGuildSpiritLoading = true;
		WWWForm form = NewGuildForm("guildspirit");
		form.AddField("type", strSpirit);
		form.AddField("count", iCount);
		form.AddField("mail", bRequestMail ? 1 : 0);
		PostGuild(form, ResponseGuildSpirit, 80009);
	}

	void ResponseGuildSpirit(string data)
	{
		// The flag is cleared first, so any reply, even a failed one, allows the next request.
		m_bGuildSpiritLoading = false;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		bool bRequestMail = false;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				// The first row with a result other than 1 ends the method, and the chat server is
				// not told.
				if (int.Parse((string)node[i][j]["iResultCode"]) != 1)
					return;
				pGuild.iPoint = int.Parse((string)node[i][j]["iPoint"]);
				// The last row decides the mail flag passed on to the chat server.
				bRequestMail = node[i][j]["bRequestMail"] == "1";
			}
		}
		GetChatClient().SendC_CS_GUILD_SKILL_SPIRIT(bRequestMail);
	}

	/// <summary>Unlocks a guild relic item for the player (cmd=guildrelicunlock).</summary>
	public void RequestGuildRelicUnlock(int iItemIndex, int iItemCount)
	{
		WWWForm form = NewGuildForm("guildrelicunlock");
		form.AddField("itemindex", iItemIndex);
		form.AddField("count", iItemCount);
		PostGuild(form, ResponseGuildRelicUnlock, 80010);
	}

	void ResponseGuildRelicUnlock(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				// The item count is set to the server's total rather than increased locally.
				if (int.Parse((string)node[i][j]["iResultCode"]) == 1)
					pUserInfo.SetItemCount(int.Parse((string)node[i][j]["iItemIndex"]), int.Parse((string)node[i][j]["iItemCount"]));
			}
		}
		// The save file is written even when no row succeeded.
		CSingleton<CFileControl>.Instance.SaveFile(false);
	}

	/// <summary>
	/// Redraws the info popup only when it shows this guild. m_CUI is used here without a null
	/// check.
	/// </summary>
	void RefreshGuildInfo(cGuild pGuild)
	{
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
		if (pChild != null && ((CChildGuildInfoUI)pChild).GetPopupGuildSeq() == pGuild.lGuildSeq)
			((CChildGuildInfoUI)pChild).PopupGuild(pGuild);
	}

	/// <summary>
	/// Redraws the guild war panel when it is open.
	/// </summary>
	void RefreshGuildWar()
	{
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildWar);
		if (pChild != null)
			((CChildGuildWarUI)pChild).ResetDisplay(true);
	}

	/// <summary>Connection states of another guild's members, for the guild being looked at.</summary>
	void ProcessCS_C_GUILD_SELECT_INFO(CChatPacket.CS_C_GUILD_SELECT_INFO packet)
	{
		if (packet.sError != 0)
			return;
		// The guild is looked up in the recommend list, not as the player's own guild; an unknown
		// seq ends the method.
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.GetGuildRecommend(packet.lGuildSeq.n);
		if (pGuild == null)
			return;
		for (int i = 0; packet.lstPackResFriend.array != null && i < packet.lstPackResFriend.array.Length; i++)
		{
			CChatPacket.PackResFriend pack = packet.lstPackResFriend.array[i];
			cFriend pFriend = pGuild.GetFriend(pack.lUserSeq.n);
			if (pFriend == null)
				continue;
			pFriend.bConnectFlag = pack.bConnectFlag.b;
			pFriend.eShow = (cFriend.e_Show)pack.btShow.n;
			pFriend.dtDate = pack.dtDate.time;
		}
		RefreshGuildInfo(pGuild);
	}

	/// <summary>
	/// Stores the new war stage, resets the war character timer and fetches war info with the same
	/// arguments Update uses.
	/// </summary>
	void ProcessCS_C_GUILD_WAR_PROCESS(CChatPacket.CS_C_GUILD_WAR_PROCESS packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGWar == null)
			return;
		pGuild.pGWar.eProcess = (cGuild.cGWar.e_Process)packet.btProcess.n;
		ResetWarCharacterRefreshTime();
		RequestGuildWarInfo(CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot, true, true);
	}

	/// <summary>
	/// Writes a member's war line-up: rank, formation, five characters in slots 0 to 4 and the
	/// power from a decimal string. Members without war data are skipped.
	/// </summary>
	void ProcessCS_C_GUILD_WAR_FORMATION(CChatPacket.CS_C_GUILD_WAR_FORMATION packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		cFriend pFriend = pGuild.GetFriend(packet.lUserSeq.n);
		if (pFriend == null || pFriend.pWar == null)
			return;
		pFriend.pWar.eArenaRank = (e_ArenaRank)packet.eArenaRank.n;
		pFriend.pWar.eTeamFormation = (e_TeamFormation)packet.eTeamFormation.n;
		pFriend.pWar.AddCharacter(0, packet.packPVPChar1);
		pFriend.pWar.AddCharacter(1, packet.packPVPChar2);
		pFriend.pWar.AddCharacter(2, packet.packPVPChar3);
		pFriend.pWar.AddCharacter(3, packet.packPVPChar4);
		pFriend.pWar.AddCharacter(4, packet.packPVPChar5);
		pFriend.pWar.biTeamPower = new BigInteger(packet.biTeamPower.str);
		RefreshGuildWar();
	}

	/// <summary>
	/// Rebuilds the member list of one of the own guild's war teams. Seqs of 0 or below are left
	/// out; example: 11, 0, 13, 0, 0 gives two entries.
	/// </summary>
	void ProcessCS_C_GUILD_WAR_MEMBER(CChatPacket.CS_C_GUILD_WAR_MEMBER packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGWar == null)
			return;
		cGuild.cTeamGWar pTeam = pGuild.pGWar.GetTeamGWar(pGuild.lGuildSeq, packet.btTeamSlot.n);
		pTeam.lstGuildWarUserSeq.Clear();
		long[] lstSeq = { packet.lUserSeq1.n, packet.lUserSeq2.n, packet.lUserSeq3.n, packet.lUserSeq4.n, packet.lUserSeq5.n };
		for (int i = 0; i < lstSeq.Length; i++)
		{
			if (lstSeq[i] > 0)
				pTeam.GuildWarUserSeqAdd(lstSeq[i]);
		}
		RefreshGuildWar();
	}

	/// <summary>
	/// Finds a result record by user, enemy, pvp key and slot and updates it, or appends a new one.
	/// The team total grows by the record's points only when bPvpWin is set.
	/// </summary>
	void ProcessCS_C_GUILD_WAR_RESULT(CChatPacket.CS_C_GUILD_WAR_RESULT packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGWar == null)
			return;
		cGuild.cTeamGWar pTeam = pGuild.pGWar.GetTeamGWar(packet.lGuildSeq.n, packet.lUserSeq.n);
		if (pTeam == null)
			return;
		cGuild.cRankGWar pRank = pTeam.GetRankGWar(packet.lUserSeq.n, packet.lEnemySeq.n, packet.iPvpKey.n, packet.btSlot.n);
		if (pRank == null)
		{
			pRank = new cGuild.cRankGWar();
			pTeam.lstRankGWar.Add(pRank);
		}
		pRank.lUserSeq = packet.lUserSeq.n;
		pRank.lEnemySeq = packet.lEnemySeq.n;
		pRank.iPvpKey = packet.iPvpKey.n;
		pRank.btSlot = packet.btSlot.n;
		pRank.bPvpResult = packet.bPvpResult.b;
		pRank.bPvpWin = packet.bPvpWin.b;
		pRank.iPoint = packet.iPoint.n;
		pRank.dtPvpDate = packet.dtPvpDate.time;
		if (pRank.bPvpWin)
			pTeam.iPoint += pRank.iPoint;
		RefreshGuildWar();
	}

	/// <summary>
	/// Creates the skill container and the skill when missing, then sets the skill's level and
	/// experience and the guild's level.
	/// </summary>
	void ProcessCS_C_GUILD_SKILL_CONTRIBUTE(CChatPacket.CS_C_GUILD_SKILL_CONTRIBUTE packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		if (pGuild.pGSkill == null)
			pGuild.pGSkill = new cGuild.cGSkill();
		cGuild.cSkill pSkill = pGuild.pGSkill.GetGuildSkill(packet.iIndex.n);
		if (pSkill == null)
		{
			pSkill = new cGuild.cSkill();
			pSkill.iIndex = packet.iIndex.n;
			pGuild.pGSkill.lstSkill.Add(pSkill);
		}
		pSkill.iLevel = packet.iLevel.n;
		pSkill.iExperience = packet.iExperience.n;
		pGuild.iLevel = packet.iGuildLevel.n;
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildSkill);
		if (pChild != null)
			((CChildGuildSkillUI)pChild).ResetDisplay();
	}

	/// <summary>
	/// Sets the guild's spirit points from the packet and refreshes the info popup.
	/// </summary>
	void ProcessCS_C_GUILD_SKILL_SPIRIT(CChatPacket.CS_C_GUILD_SKILL_SPIRIT packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		pGuild.iPoint = packet.iPoint.n;
		RefreshGuildInfo(pGuild);
	}

	/// <summary>
	/// Stores the new co-op stage and forces a full fetch (bSimpleInfo false) past the one-minute
	/// cache.
	/// </summary>
	void ProcessCS_C_GUILD_COOP_PROCESS(CChatPacket.CS_C_GUILD_COOP_PROCESS packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGCoop == null)
			return;
		pGuild.pGCoop.eProcess = (cGuild.cGCoop.e_Process)packet.btProcess.n;
		RequestGuildCoopInfo(false, true);
	}

	/// <summary>btType 0: the guild's total damage, 1: the damage of all guilds.</summary>
	void ProcessCS_C_GUILD_COOP_DAMAGE(CChatPacket.CS_C_GUILD_COOP_DAMAGE packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGCoop == null)
			return;
		// Any btType other than 0 is treated as the all-guild damage. Type 0 sets the damage on
		// the player's guild-tab row.
		if (packet.btType.n == 0)
			GetCoopRankUser(COptionControl.e_CoopRank.guild).biDamage = new BigInteger(packet.strDamage.str);
		else
			pGuild.pGCoop.biDamageAll = new BigInteger(packet.strDamage.str);
		RefreshCoopUI();
	}

	/// <summary>
	/// Creates or finds the reservation pair by lSeq and fills its server side, including seven
	/// repeat flags in packet order 0 to 6. ServerToClient then runs on the pair before the reserve
	/// panel is redrawn.
	/// </summary>
	void ProcessCS_C_GUILD_SKILL_RESERVE_SET(CChatPacket.CS_C_GUILD_SKILL_RESERVE_SET packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null)
			return;
		if (pGuild.pGSkill == null)
			pGuild.pGSkill = new cGuild.cGSkill();
		CChatPacket.PackGuildSkillReserve pack = packet.packGuildSkillReserve;
		cGuild.cReservePair pPair = pGuild.pGSkill.GetReservePair(pack.lSeq.n);
		if (pPair == null)
		{
			pPair = new cGuild.cReservePair();
			pGuild.pGSkill.lstReservePair.Add(pPair);
		}
		pPair.server.lSeq = pack.lSeq.n;
		pPair.server.iIndex = pack.iIndex.n;
		pPair.server.dtTime = pack.dtTime.time;
		pPair.server.bAfterNoon = pack.bAfterNoon.b;
		pPair.server.btHour = pack.btHour.n;
		pPair.server.btMinute = pack.btMinute.n;
		pPair.server.SetRepeat(new bool[] { pack.bRepeat0.b, pack.bRepeat1.b, pack.bRepeat2.b, pack.bRepeat3.b, pack.bRepeat4.b, pack.bRepeat5.b, pack.bRepeat6.b });
		pPair.ServerToClient();
		RefreshReserveUI();
	}

	/// <summary>
	/// Removes the reservation pair with this seq. Without a guild or a skill container, nothing
	/// happens.
	/// </summary>
	void ProcessCS_C_GUILD_SKILL_RESERVE_REMOVE(CChatPacket.CS_C_GUILD_SKILL_RESERVE_REMOVE packet)
	{
		if (packet.sError != 0)
			return;
		cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
		if (pGuild == null || pGuild.pGSkill == null)
			return;
		pGuild.pGSkill.RemoveReservePair(packet.lSeq.n);
		RefreshReserveUI();
	}

	/// <summary>
	/// Redraws the skill reservation panel when it is open; m_CUI must be set.
	/// </summary>
	void RefreshReserveUI()
	{
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.guildSkillReserve);
		if (pChild != null)
			((CChildGuildSkillReserveUI)pChild).ResetDisplay();
	}

	/// <summary>
	/// Copies the closed flag into the global UI state.
	/// </summary>
	void ProcessCS_C_GUILD_NEWRAID_ALARM(CChatPacket.CS_C_GUILD_NEWRAID_ALARM packet)
	{
		if (packet.sError != 0)
			return;
		CSingleton<CGlobalUI>.Instance.bNewRaidClosed = packet.bNewRaidClosed.b;
	}
}
