/*
 * Tracks the chat connection and the friend state for the client. The chat client's packets arrive
 * through NetworkMessageParser, which sets the connected and logged-in flags and updates cFriend
 * records in the current user's info. Update sends the chat login once the connection is up and
 * the user has a sequence, retrying every 5 seconds until the login reply comes. Web requests for
 * friend info, friend summons and recommendations go through CWebManager, and their responses read
 * JSON rows by strSection into the user info or the comic list. Most changes end by asking the
 * friend and friend chat UIs to redraw, once SetUI has given a UI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using ChatServer;

/// <summary>
/// Friend side of the chat connection (login, friends' state, invites, one-to-one messages) and
/// the friend data the web server keeps (friend list, friend summons, comic episodes).
/// </summary>
public class ChatManager : MonoBehaviour
{
	/// <summary>
	/// Set through SetUI; while it is null, RefreshFriendUI does nothing.
	/// </summary>
	CUI m_CUI;
	/// <summary>
	/// ResponseFriendInfo keeps this list sorted by iIndex with no duplicate indexes.
	/// </summary>
	List<cComic> m_lstComic = new List<cComic>();
	bool m_bConnected;		// CS_C_RES_CONNECT came
	bool m_bLogin;			// CS_C_RES_LOGIN came without error
	/// <summary>
	/// Unscaled time before which no new login is sent. It is reset to 0 on each connect, so the
	/// first login goes out at once.
	/// </summary>
	float m_fLoginTime;

	void Awake()
	{
		// Keeps this object across scene loads, so the connection flags and the comic list
		// survive.
		DontDestroyOnLoad(this);
	}

	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
	}

	/// <summary>Logs in to the chat server once connected and the web login has given the user a sequence (retried every 5 s).</summary>
	void Update()
	{
		// Unscaled time keeps the retry running even while the game's time scale is 0 or slowed.
		if (!m_bConnected || m_bLogin || m_fLoginTime > Time.unscaledTime)
			return;
		CUser pUser = CSingleton<CClient>.Instance.pUser;
		if (pUser == null || pUser.lUserSeq <= 0 || pUser.pUserInfo == null)
			return;
		// The next try is set before sending, so a login that gets no reply is sent again 5 s
		// later; a login sent at 12.0 is retried at 17.0 or later.
		m_fLoginTime = Time.unscaledTime + 5f;
		GetChatClient().SendC_CS_REQ_LOGIN();
	}

	public List<cComic> GetComicList()
	{
		return m_lstComic;
	}

	/// <summary>The episode unlocked at that hundred of stages (or with that index).</summary>
	public cComic GetComic(int iIndex)
	{
		// A linear search over the list; it returns the default value when no episode has that
		// index.
		return m_lstComic.Find(c => c.iIndex == iIndex);
	}

	CChatClient GetChatClient()
	{
		return (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
	}

	/// <summary>Friend list and comic episodes from the web server (cmd=friendinfo).</summary>
	public void RequestFriendInfo(int iProcessNum)
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "friendinfo");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		// Sends the caller's process number with the request, where the other two requests use
		// fixed numbers.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseFriendInfo, false, iProcessNum));
	}

	void ResponseFriendInfo(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		JSONNode node = JSON.Parse(data);
		// The response is a list of tables, each a list of rows. Only a row's strSection decides
		// how it is read, so rows of other sections are ignored.
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				JSONNode row = node[i][j];
				switch ((string)row["strSection"])
				{
					case "FRIEND":
						{
							long lUserSeq = long.Parse((string)row["lUserSeq"]);
							// Existing friends are updated in place and new ones are added. Online
							// state is not read here; it comes from the chat login reply.
							cFriend pFriend = pUserInfo.GetFriend(lUserSeq);
							if (pFriend == null)
							{
								pFriend = new cFriend();
								pFriend.lUserSeq = lUserSeq;
								pUserInfo.AddFriend(pFriend);
							}
							// int.Parse and the similar calls throw on a value that is not a
							// number, which stops reading the rest of the response.
							pFriend.eType = (cFriend.e_Type)byte.Parse((string)row["btType"]);
							pFriend.strNick = (string)row["strNick"];
							pFriend.strCountry = (string)row["strCountry"];
							pFriend.iEmblem = int.Parse((string)row["iEmblem"]);
							pFriend.sHunterRank = short.Parse((string)row["sHunterRank"]);
						}
						break;
					case "COMIC":
						{
							cComic pComic = new cComic();
							pComic.iIndex = int.Parse((string)row["iIndex"]);
							pComic.iStage = int.Parse((string)row["iStage"]);
							pComic.KOR = (string)row["KOR"];
							pComic.ENG = (string)row["ENG"];
							pComic.JPN = (string)row["JPN"];
							pComic.CHI = (string)row["CHI"];
							pComic.TAI = (string)row["TAI"];
							pComic.THA = (string)row["THA"];
							// An episode already held under the same index is replaced, so a
							// repeated response does not duplicate it.
							m_lstComic.RemoveAll(c => c.iIndex == pComic.iIndex);
							m_lstComic.Add(pComic);
						}
						break;
				}
			}
		}
		// Sorted once after all rows are read, so GetComicList returns episodes in index order.
		m_lstComic.Sort((a, b) => a.iIndex.CompareTo(b.iIndex));
		// Tells the global UI that friend info has arrived.
		CSingleton<CGlobalUI>.Instance.bFriendInfo = true;
	}

	/// <summary>Team snapshots of every friend, for friend summons (cmd=friendsummonall).</summary>
	public void RequestFriendSummonAll()
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "friendsummonall");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseFriendSummonAll, false, 21801));
	}

	void ResponseFriendSummonAll(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				JSONNode row = node[i][j];
				if ((string)row["strSection"] != "SUMMON")
					continue;
				long lUserSeq = long.Parse((string)row["lUserSeq"]);
				cPVPChar pChar = pUserInfo.GetFriendSummonInfo(lUserSeq);
				if (pChar == null)
				{
					pChar = new cPVPChar();
					// A new snapshot is stored under the friend's sequence first, and its fields
					// are then filled through the same reference.
					pUserInfo.dicFriendSummonInfo[lUserSeq] = pChar;
				}
				pChar.iCharacterIndex = int.Parse((string)row["iCharacterIndex"]);
				pChar.iSkinIndex = int.Parse((string)row["iSkinIndex"]);
				pChar.btGrade = byte.Parse((string)row["btGrade"]);
				pChar.btMastery = byte.Parse((string)row["btMastery"]);
				pChar.biAttack = new ScottGarland.BigInteger((string)row["biAttack"]);
				pChar.biDefence = new ScottGarland.BigInteger((string)row["biDefence"]);
				pChar.biMaxHP = new ScottGarland.BigInteger((string)row["biMaxHP"]);
			}
		}
		// Re-sorts once, after every row is read.
		pUserInfo.SortCalcPowerFriendSummon();
	}

	/// <summary>Players to recommend as friends (cmd=friendrecommend); their online state is asked of the chat server.</summary>
	public void RequestFriendRecommend()
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "friendrecommend");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseFriendRecommend, false, 21802));
	}

	void ResponseFriendRecommend(string data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The old recommendations are cleared first, so the list holds only this response's rows.
		pUserInfo.ClearRecommend();
		JSONNode node = JSON.Parse(data);
		for (int i = 0; i < node.Count; i++)
		{
			for (int j = 0; j < node[i].Count; j++)
			{
				JSONNode row = node[i][j];
				if ((string)row["strSection"] != "RECOMMEND")
					continue;
				cFriend pFriend = new cFriend();
				pFriend.lUserSeq = long.Parse((string)row["lUserSeq"]);
				pFriend.strNick = (string)row["strNick"];
				pFriend.strCountry = (string)row["strCountry"];
				pFriend.iEmblem = int.Parse((string)row["iEmblem"]);
				pFriend.sHunterRank = short.Parse((string)row["sHunterRank"]);
				pFriend.dtDate = DateTime.Parse((string)row["dtDate"]);
				pUserInfo.AddRecommend(pFriend);
			}
		}
		// Once the list is filled, asks the chat server for these players' online state; the reply
		// is handled under CS_C_FRIEND_RECOMMEND.
		GetChatClient().SendC_CS_FRIEND_RECOMMEND();
		RefreshFriendUI();
	}

	void RefreshFriendUI()
	{
		if (m_CUI == null)
			return;
		CChildUI pChild = m_CUI.GetChildUI(CChildUI.EChildID.friend);
		if (pChild != null)
			((CChildFriendUI)pChild).ResetDisplay();
		pChild = m_CUI.GetChildUI(CChildUI.EChildID.friendChat);
		if (pChild != null)
			((CChildFriendChatUI)pChild).ResetDisplay();
	}

	cFriend SetFriend(CChatPacket.PackInviteFriend pack, cFriend.e_Type eType)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Looks the friend up by the packet's sequence and adds a new record if there is none;
		// every field is then overwritten from the packet.
		cFriend pFriend = pUserInfo.GetFriend(pack.lUserSeq.n);
		if (pFriend == null)
		{
			pFriend = new cFriend();
			pUserInfo.AddFriend(pFriend);
		}
		// The type comes from the caller: response for an incoming invite, friend once the invite
		// is accepted.
		pFriend.eType = eType;
		pFriend.lUserSeq = pack.lUserSeq.n;
		pFriend.strNick = pack.strNick.str;
		pFriend.strCountry = pack.strCountry.str;
		pFriend.iEmblem = pack.iEmblem.n;
		pFriend.bConnectFlag = pack.bConnectFlag.b;
		pFriend.eShow = (cFriend.e_Show)pack.btShow.n;
		pFriend.dtDate = pack.dtDate.time;
		pFriend.sHunterRank = pack.sHunterRank.n;
		return pFriend;
	}

	/// <summary>Friend and connection packets; guild packets go to GuildManager.</summary>
	public void NetworkMessageParser(CChatPacket.SUB sub, PKS_PACKET packet)
	{
		// A logout clears both flags before the error check, so even a logout packet carrying an
		// error marks the connection down, and Update stops trying to log in.
		if (sub == CChatPacket.SUB.CS_C_LOGOUT)
			m_bConnected = m_bLogin = false;
		// Every other packet with a nonzero error is dropped. A failed login therefore leaves
		// m_bLogin false, and Update tries again.
		if (packet.sError != 0)
			return;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		switch (sub)
		{
			case CChatPacket.SUB.CS_C_RES_CONNECT:
				// A new connection resets the login flag and the retry timer, so Update logs in on
				// its next frame.
				m_bConnected = true;
				m_bLogin = false;
				m_fLoginTime = 0f;
				break;
			case CChatPacket.SUB.CS_C_RES_LOGIN:
				{
					m_bLogin = true;
					CChatPacket.CS_C_RES_LOGIN p = (CChatPacket.CS_C_RES_LOGIN)packet;
					// The array null check is part of the loop condition, so a reply with no
					// friend list goes straight on to the guild request.
					for (int i = 0; p.lstPackResFriend.array != null && i < p.lstPackResFriend.array.Length; i++)
					{
						CChatPacket.PackResFriend r = p.lstPackResFriend.array[i];
						cFriend pFriend = pUserInfo.GetFriend(r.lUserSeq.n);
						// Online state is applied only to friends already known from the web
						// friend info; any others in the reply are skipped.
						if (pFriend == null)
							continue;
						pFriend.bConnectFlag = r.bConnectFlag.b;
						pFriend.eShow = (cFriend.e_Show)r.btShow.n;
						pFriend.dtDate = r.dtDate.time;
					}
					// Guild info is asked for only when the user is in a guild, and only after a
					// successful chat login.
					if (pUserInfo.pGuild != null)
						GetChatClient().SendC_CS_GUILD_INFO(GuildManager.e_InfoType.login);
					RefreshFriendUI();
				}
				break;
			case CChatPacket.SUB.CS_C_FRIEND_LOGIN:
				{
					CChatPacket.CS_C_FRIEND_LOGIN p = (CChatPacket.CS_C_FRIEND_LOGIN)packet;
					cFriend pFriend = pUserInfo.GetFriend(p.lUserSeq.n);
					if (pFriend != null)
					{
						pFriend.bConnectFlag = true;
						pFriend.eShow = (cFriend.e_Show)p.btShow.n;
					}
					RefreshFriendUI();
				}
				break;
			case CChatPacket.SUB.CS_C_FRIEND_LOGOUT:
				{
					cFriend pFriend = pUserInfo.GetFriend(((CChatPacket.CS_C_FRIEND_LOGOUT)packet).lUserSeq.n);
					if (pFriend != null)
					{
						pFriend.bConnectFlag = false;
						// The logout time comes from the web manager's server time, not from the
						// packet.
						pFriend.dtDate = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
					}
					RefreshFriendUI();
				}
				break;
			case CChatPacket.SUB.CS_C_FRIEND_INVITE:
				SetFriend(((CChatPacket.CS_C_FRIEND_INVITE)packet).packInviteFriend, cFriend.e_Type.response);
				RefreshFriendUI();
				break;
			case CChatPacket.SUB.CS_C_FRIEND_INVITE_OK:
				SetFriend(((CChatPacket.CS_C_FRIEND_INVITE_OK)packet).packInviteFriend, cFriend.e_Type.friend);
				RefreshFriendUI();
				break;
			case CChatPacket.SUB.CS_C_FRIEND_INVITE_CANCEL:
				pUserInfo.RemoveFriend(((CChatPacket.CS_C_FRIEND_INVITE_CANCEL)packet).lUserSeq.n);
				RefreshFriendUI();
				break;
			case CChatPacket.SUB.CS_C_FRIEND_REMOVE:
				pUserInfo.RemoveFriend(((CChatPacket.CS_C_FRIEND_REMOVE)packet).lUserSeq.n);
				RefreshFriendUI();
				break;
			case CChatPacket.SUB.CS_C_FRIEND_EMBLEM:
				{
					CChatPacket.CS_C_FRIEND_EMBLEM p = (CChatPacket.CS_C_FRIEND_EMBLEM)packet;
					cFriend pFriend = pUserInfo.GetFriend(p.lUserSeq.n);
					if (pFriend != null)
						pFriend.iEmblem = p.iEmblem.n;
					RefreshFriendUI();
				}
				break;
			case CChatPacket.SUB.CS_C_FRIEND_SHOW:
				{
					CChatPacket.CS_C_FRIEND_SHOW p = (CChatPacket.CS_C_FRIEND_SHOW)packet;
					cFriend pFriend = pUserInfo.GetFriend(p.lUserSeq.n);
					if (pFriend != null)
						pFriend.eShow = (cFriend.e_Show)p.btShow.n;
					RefreshFriendUI();
				}
				break;
			case CChatPacket.SUB.CS_C_FRIEND_HUNTER_RANK:
				{
					CChatPacket.CS_C_FRIEND_HUNTER_RANK p = (CChatPacket.CS_C_FRIEND_HUNTER_RANK)packet;
					cFriend pFriend = pUserInfo.GetFriend(p.lUserSeq.n);
					// Unlike the other friend updates, a rank change does not redraw the friend
					// UI.
					if (pFriend != null)
						pFriend.sHunterRank = p.sHunterRank.n;
				}
				break;
			case CChatPacket.SUB.CS_C_FRIEND_RECOMMEND:
				{
					CChatPacket.CS_C_FRIEND_RECOMMEND p = (CChatPacket.CS_C_FRIEND_RECOMMEND)packet;
					for (int i = 0; p.lstPackResFriend.array != null && i < p.lstPackResFriend.array.Length; i++)
					{
						// Only players already in the current recommendation list are updated.
						cFriend pFriend = pUserInfo.GetRecommend(p.lstPackResFriend.array[i].lUserSeq.n);
						if (pFriend == null)
							continue;
						pFriend.bConnectFlag = p.lstPackResFriend.array[i].bConnectFlag.b;
						pFriend.eShow = (cFriend.e_Show)p.lstPackResFriend.array[i].btShow.n;
					}
					RefreshFriendUI();
				}
				break;
			case CChatPacket.SUB.CS_C_CHAT_MESSAGE:
				{
					CChatPacket.CS_C_CHAT_MESSAGE p = (CChatPacket.CS_C_CHAT_MESSAGE)packet;
					cFriend pFriend = pUserInfo.GetFriend(p.lUserSeq.n);
					if (pFriend != null)
					{
						// An incoming message is stored as the sender's nick, " : " and the text,
						// and the unread count goes up by one; a message from a sequence that is
						// not a friend is dropped.
						pFriend.AddChat(pFriend.strNick + " : " + p.strMessage.str);
						pFriend.iNewChat++;
					}
					RefreshFriendUI();
				}
				break;
		}
	}
}
