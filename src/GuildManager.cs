using UnityEngine;
using System;
using System.Collections.Generic;

using NetSerPeerType 	= NetworkLibrary.NetworkLibrary.CPeer.PeerType;
using NetSerPeerTag 	= NetworkLibrary.NetworkLibrary.CPeer.CTag;
using Utility			= NetworkLibrary.NetworkLibrary.Utility;

using UserServer		= NetworkLibrary.NetworkLibrary.CPeerManager;
using UserPacketStage	= NetworkLibrary.NetworkLibrary.CPeer.PacketStage;

using NetSerClientPeer	= NetworkLibrary.NetworkLibrary.CClientPeer;
using NetSerServerPeer	= NetworkLibrary.NetworkLibrary.CServerPeer;

using NetSerPeerEvent	= NetworkLibrary.NetworkLibrary.CPeerEvent;
using NetworkLibrary.Packet;
using ChatServer;

public partial class GuildManager : MonoBehaviour
{
	CUI m_CUI;

	float m_fUpdateGuildWarResetTime;
	/// <summary>
	/// Both simple-info intervals start at 60 seconds.
	/// </summary>
	float m_fUpdateGuildWarSimpleTime = 60f;
	float m_fUpdatePlayTime;
	float m_fUpdateGuildCoopResetTime;
	float m_fUpdateGuildCoopSimpleTime = 60f;
	float m_fUpdateCoopTime;
	float m_fUpdateGuildSkillReserveTime;

	enum e_InfoType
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
	}
	e_InfoType m_eInfoType;

	float m_fRaidCharacterRefreshTime;
	/// <summary>
	/// One refresh timer per war team, four in all.
	/// </summary>
	float[] m_fWarTeamCharacterRefreshTime = new float[4];
	float m_fWarCharacterRefreshTime;
	bool m_bGuildWarSimpleInfo;
	bool m_bInitReservePair = false;

	cFriend m_pEnemyFriend = null;
	List<cSendGuildSkillReserve> m_lstSendUserGuildSkillReserve = new List<cSendGuildSkillReserve>();
	List<long> m_lstUserSeq = new List<long>();
	Dictionary<int, cSaveGWarMastery> m_dicSaveGWarMastery = new Dictionary<int, cSaveGWarMastery>();

	bool m_bGuildSpiritLoading = false;

	float m_fGuildCoopRefreshTime;
	bool m_bGuildCoopResult;
	COptionControl.e_CoopRank m_eCoopRank;
	Dictionary<COptionControl.e_CoopRank, cCoopRank> m_dicCoopRankUser = new Dictionary<COptionControl.e_CoopRank, cCoopRank>();
	Dictionary<COptionControl.e_CoopRank, List<cCoopRank>> m_dicCoopRank = new Dictionary<COptionControl.e_CoopRank, List<cCoopRank>>();
	Dictionary<COptionControl.e_CoopRank, float> m_dicCoopRankTime = new Dictionary<COptionControl.e_CoopRank, float>();
	List<cSendGuildSkillReserve> m_lstSendGuildSkillReserve = new List<cSendGuildSkillReserve>();

	/// <summary>
	/// Routes a chat-server guild packet to its handler by sub-type. Each handler casts with 'as',
	/// so a packet whose type does not match its sub-type arrives as null. Sub-types not listed are
	/// ignored.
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
	/// Every handler acts only when sError is 0; any other value leaves local state and UI
	/// unchanged.
	/// </summary>
	void ProcessCS_C_GUILD_INFO(CChatPacket.CS_C_GUILD_INFO packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			// A null or empty friend array still falls through to the popup refresh below.
			if (packet.lstPackResFriend.array != null && packet.lstPackResFriend.array.Length > 0)
			{
				CChatPacket.PackResFriend packFriend = null;
				for (int i = 0; i < packet.lstPackResFriend.array.Length; i++)
				{
					packFriend = packet.lstPackResFriend.array[i];
					if (packFriend == null)
						continue;

					// Status updates apply only to members already in the local list; sequences
					// this client does not know are skipped rather than added.
					cFriend kFriend = Guild.GetFriend(packFriend.lUserSeq.n);
					if (kFriend == null)
						continue;

					kFriend.bConnectFlag = packFriend.bConnectFlag.b;
					kFriend.eShow = (cFriend.e_Show)packFriend.btShow.n;
					kFriend.dtDate = packFriend.dtDate.time;
				}
			}

			CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
			// The info screen is redrawn only when it is showing the local user's own guild, so a
			// viewer browsing another guild is not overwritten.
			if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
		}
	}

	void ProcessCS_C_GUILD_SETTING(CChatPacket.CS_C_GUILD_SETTING packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			// Name, mark, type and message are all replaced together; the packet carries the full
			// settings set rather than only the changed fields.
			Guild.strName = packet.strName.str;
			Guild.strMarkFront = packet.strMark.str;
			Guild.btType = packet.btType.n;
			Guild.strMessage = packet.strMessage.str;

			CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
			if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == Guild.lGuildSeq)
				((CChildGuildInfoUI)pchildGuildInfo).PopupGuild(Guild);
		}
	}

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
				// The member detail popup is closed only when it is showing the member who just
				// left, and the setting popups are reopened so their lists drop that member.
				if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)") && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupFriendSeq() == packet.lUserSeq.n)
					m_CUI.RemovePopupUI("popup_guild_member_Panel(Clone)", true);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting(null);
				if (m_CUI.IsExistPopUIName("popup_guild_setting_join_Panel(Clone)"))
					((CChildGuildInfoUI)pchildGuildInfo).EH_btn_guild_setting_join(null);
			}

			// The raid screen is reset whenever a member leaves, whether or not the info screen is
			// open.
			pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildRaid);
			if (pchildGuildInfo != null)
				((CChildGuildRaidUI)pchildGuildInfo).ResetDisplay();
		}
	}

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
				// An unknown sequence gets a fresh entry added before its fields are filled, so a
				// repeated join for the same user overwrites the existing entry instead of
				// duplicating it.
				kFriend = new cFriend(true);
				Guild.AddFriend(kFriend, true);
			}
			// A nonzero guild type marks the newcomer as a pending applicant, while type 0 makes
			// them a member directly; the guild's own type is updated first so this test sees the
			// new value.
			kFriend.bGuildJoin = Guild.btType == 0 ? false : true;
			kFriend.lUserSeq = packet.packInviteFriend.lUserSeq.n;
			kFriend.strNick = packet.packInviteFriend.strNick.str;
			kFriend.strCountry = packet.packInviteFriend.strCountry.str;
			kFriend.iEmblem = packet.packInviteFriend.iEmblem.n;
			kFriend.bConnectFlag = packet.packInviteFriend.bConnectFlag.b;
			kFriend.eShow = (cFriend.e_Show)packet.packInviteFriend.btShow.n;
			kFriend.dtDate = packet.packInviteFriend.dtDate.time;
			kFriend.sHunterRank = packet.packInviteFriend.sHunterRank.n;
			// The raid character refresh timer is reset because the member roster changed, so the
			// raid views pick up the new member on their next refresh.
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

	void ProcessCS_C_GUILD_JOIN_CANCEL(CChatPacket.CS_C_GUILD_JOIN_CANCEL packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			cFriend kFriend = Guild.GetFriend(packet.lUserSeq.n);
			// Only pending join requests (bGuildJoin true) are dropped; an existing full member
			// with the same sequence is kept even on a cancel message.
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

	void ProcessCS_C_GUILD_MEMBER_INVITE_OK(CChatPacket.CS_C_GUILD_MEMBER_INVITE_OK packet)
	{
		if (packet.sError == 0)
		{
			// When the invited member is the local user, the whole guild state is re-requested
			// instead of patched, since this client has no guild object to add to yet.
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
				// An accepted invitation always makes the user a full member, clearing any earlier
				// pending-join flag on the same entry.
				kFriend.bGuildJoin = false;
				kFriend.lUserSeq = packet.packInviteFriend.lUserSeq.n;

				// Profile fields are copied only when the packet reports the user as connected;
				// otherwise the entry keeps whatever it had, which for a new entry is the
				// constructor default.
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

	void ProcessCS_C_GUILD_MEMBER_INVITE_CANCEL(CChatPacket.CS_C_GUILD_MEMBER_INVITE_CANCEL packet)
	{
		if (packet.sError == 0)
		{
			// A cancelled invitation for the local user only resets that guild's recommend entry
			// back to a plain search result; the local user's own guild is left untouched.
			if (packet.lUserSeq.n == CSingleton<CClient>.Instance.pUser.lUserSeq)
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				cGuild Guild = pUserInfo.GetGuildRecommend(packet.lGuildSeq.n);
				if (Guild != null)
					Guild.eRecommendType = cGuild.e_RecommendType.search;

				CChildUI pchildGuild = m_CUI.GetChildUI(CChildUI.EChildID.guild);
				if (pchildGuild != null)
				{
					((CChildGuildUI)pchildGuild).ResetDisplay();

					CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
					// Guild can be null here when the recommend list no longer holds this
					// sequence, so the info popup is refreshed only when both exist and match.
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
				// The grade byte is cast straight to e_GuildGrade without a range check, so an
				// unknown value is stored as is.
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

	void ProcessCS_C_GUILD_MEMBER_OUT(CChatPacket.CS_C_GUILD_MEMBER_OUT packet)
	{
		if (packet.sError == 0)
		{
			if (packet.lUserSeq.n == CSingleton<CClient>.Instance.pUser.lUserSeq)
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

				// This branch reads pGuild without a null check, unlike every other handler, so it
				// relies on the local user still holding a guild when their own leave message
				// arrives.
				long guildSeq = pUserInfo.pGuild.lGuildSeq;

				// The guild sequence is captured before pGuild is cleared and nulled below,
				// because the open info popup is matched against it afterwards.
				CChildUI pchildGuildInfo = m_CUI.GetChildUI(CChildUI.EChildID.guildInfo);
				if (pchildGuildInfo != null && ((CChildGuildInfoUI)pchildGuildInfo).GetPopupGuildSeq() == guildSeq)
				{
					if (m_CUI.IsExistPopUIName("popup_guild_member_Panel(Clone)"))
						m_CUI.RemovePopupUI("popup_guild_member_Panel(Clone)", true);
					m_CUI.RemovePopupUI("popup_guild_info_Panel(Clone)", true);
				}

				// Clear runs before the reference is dropped so the guild object is emptied for
				// any other holder of it, not only detached from the user info.
				pUserInfo.pGuild.Clear();
				pUserInfo.pGuild = null;

				// The guild main panel and both raid panels are closed unconditionally, since they
				// have no guild to show after leaving.
				m_CUI.RemovePopupUI(CDefine.GUILD_PANEL_NAME + "(Clone)", true);
				m_CUI.RemovePopupUI("popup_guild_raid_panel(Clone)", true);
				m_CUI.RemovePopupUI("popup_guild_raid_boss_panel(Clone)", true);

				// Leaving the guild strips all six guild-skill live items, both the guild-wide and
				// the per-user kinds, so no guild buff survives the departure.
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_normal);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_dungeon);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_hellgate);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_normal_user);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_dungeon_user);
				pUserInfo.RemoveLiveItem(stLiveItem.e_LiveType.guild_skill_hellgate_user);

				// The guild button icon falls back to the plain guild icon sprite once the user
				// has no guild.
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
				// Login sets only the connection flag and show state; the last-seen date keeps its
				// earlier value.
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
				// Logout carries no timestamp, so the last-seen date is taken from the client's
				// own server-time estimate at the moment of receipt.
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

	void ProcessCS_C_GUILD_CHAT_MESSAGE(CChatPacket.CS_C_GUILD_CHAT_MESSAGE packet)
	{
		if (packet.sError == 0)
		{
			cGuild Guild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (Guild == null)
				return;

			DateTime recvTime = CSingletonMono<CWebManager>.newInstance.ServerToClientTime(packet.dtDate.time, false);
			// Packets below version 2 are stamped with the client's current server-time estimate
			// instead of the packet's own dtDate, so the converted date from the line above is
			// discarded for them.
			if (packet.GetPacketVersion() < 2)
			{
				recvTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			}

			// The formatted message returned by AddChat is not used further here; adding it to the
			// guild's chat history is the lasting effect.
			string strMessage = Guild.AddChat(packet.btType.n, packet.strNick.str, packet.strChat.str, recvTime);
			// The unread counter grows only while the guild chat is hidden; resetting it is left
			// to whatever code shows the chat.
			if (Guild.ShowGuildChat() == false)
				Guild.iNewChat++;
		}
	}
}
