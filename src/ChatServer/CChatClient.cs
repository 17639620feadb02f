/*
 * Acts as the client for the chat server connection. It refreshes a keep-alive timestamp and
 * forces a disconnect when none has arrived for 60 seconds. Incoming packets of the CS_C group go
 * into a locked queue, which another caller drains one packet at a time with GetPostProcessPacket.
 * Once crypt setup completes, the first packet sent is the connect request. After that, each Send
 * method builds one request, often from user, friend and guild data held in singletons, and passes
 * it to SendPacket, which drops it when there is no connection. On disconnect, a locally built
 * logout packet goes through the same ProcessPacket path as received packets.
 */
namespace ChatServer
{
	using System;
	using System.Collections.Generic;
	using NetworkLibrary;
	using ChatServer;
	using ScottGarland;

	/////////////////////////////////////////////////////////////////////////
	//
	// class : CChatClient
	//
	/////////////////////////////////////////////////////////////////////////
	internal class CChatClient : NetworkLibrary.Server.Client
	{
		// Members
		public float m_fKeepRecvTime = 0;

		// Post-process packets
		Queue<PKS_PACKET> m_queuePostProcessPacket = new Queue<PKS_PACKET>();



		/////////////////////////////////////////////////////////////////////////
		//
		// Constructor/Destructor
		//
		/////////////////////////////////////////////////////////////////////////
		public CChatClient(Packet packetType, string strIP, int iPort, string strName) : base(packetType, strIP, iPort, strName)
		{}

		

		/////////////////////////////////////////////////////////////////////////
		//
		// Network Event (NetworkLibrary.Server.Client 상속)
		//
		/////////////////////////////////////////////////////////////////////////
		public override void OnDisconnected()
		{
			// The socket is closed and cleared before the logout is raised, so nothing later in
			// this call or in the reconnect logic sees a closed socket still attached.
			if(m_pConnectInfo != null && pConnectInfo.socket != null)
			{
				pConnectInfo.socket.Close();
				pConnectInfo.socket = null;
			}

			// The logout packet is built locally rather than received. It is routed through
			// ProcessPacket so that consumers of the post-process queue learn of the disconnect
			// the same way as of server packets, as long as its SUP value is CS_C.
			CChatPacket.CS_C_LOGOUT pS2C				= new CChatPacket.CS_C_LOGOUT();

			// Header
			pS2C.sError				= 1507;
			ProcessPacket(pS2C);
			
			// Clearing the try-connect time here matches what Update does after a forced
			// disconnect.
			pConnectInfo.lTryConnectTime	= 0;
		}


		/// <summary>
		/// The keep-alive time starts at 0, so if no keep-alive has arrived yet, the first Update
		/// after process time passes 60 forces a disconnect. For example, with the last keep-alive
		/// at 100, an Update at 160.5 sees 160 &lt; 160.5 and disconnects, while one at 159.9 does
		/// nothing.
		/// </summary>
		public override void Update()
		{
			// 오랫동안 핑이 오지 않으면 끊고 다시 접속하자.
			if (m_fKeepRecvTime + 60f < CSingleton<CClock>.Instance.ProcessTime())
			{
				// The timestamp is moved forward before disconnecting. Without this, every Update
				// would disconnect again until a keep-alive arrives, instead of waiting another 60
				// seconds while the reconnect runs.
				m_fKeepRecvTime = CSingleton<CClock>.Instance.ProcessTime();

				m_connection.Disconnect();

				// 이렇게 끊고 재접속 시도하면 네트워크 엔진에서 자동으로 패킷은 수신하므로
				// 이곳으로 재접속 완료 패킷이 전해질 것임
				// ** 이것이 여기서 끊는 이유

				m_pConnectInfo.lTryConnectTime = 0;
			}
		}


		/// <summary>
		/// Null packets are ignored. The SUP and SUB values pick the handling.
		/// </summary>
		public override void ProcessPacket(PKS_PACKET packet)
		{
			if(packet == null)
				return;		

			CChatPacket.SUP eSUP	= (CChatPacket.SUP)packet.GetSUP();
			CChatPacket.SUB eSUB	= (CChatPacket.SUB)packet.GetSUB();
			
			// Only the CS_C group is handled. Packets with any other SUP value are neither queued
			// nor answered.
			switch(eSUP)
			{
				case CChatPacket.SUP.CS_C:
					// The packet is queued before the keep-alive check, so keep-alive packets also
					// reach queue consumers.
					AddPostProcessPacket(packet);

					if(eSUB == CChatPacket.SUB.CS_C_KEEP_ALIVE)
					{
						// Answering the keep-alive and refreshing the timestamp is what keeps
						// Update from forcing a disconnect.
						SendC_CS_KEEP_ALIVE();
						m_fKeepRecvTime = CSingleton<CClock>.Instance.ProcessTime();
					}
					break;
			}
		}


		// 초기화 완료후 콜백
		public override void OnInitCryptCallBack()
		{
			// On a new connection, nothing is sent before this callback.
			SendC_CS_REQ_CONNECT();
		}

		
		
		/////////////////////////////////////////////////////////////////////////
		//
		// 패킷 후처리 함수
		//
		/////////////////////////////////////////////////////////////////////////
		private void AddPostProcessPacket(PKS_PACKET packet)
		{
			// The lock is taken on the queue object itself, and GetPostProcessPacket uses the same
			// lock, so enqueueing and dequeueing can run on different threads.
			lock(m_queuePostProcessPacket)
			{
				m_queuePostProcessPacket.Enqueue(packet);
			}
		}


		/// <summary>
		/// Returns one packet per call in arrival order, or null when the queue is empty. A caller
		/// wanting every pending packet loops until it gets null.
		/// </summary>
		public PKS_PACKET GetPostProcessPacket()
		{
			lock(m_queuePostProcessPacket)
			{
				try
				{
					if(m_queuePostProcessPacket.Count != 0)
					{
						return (PKS_PACKET)m_queuePostProcessPacket.Dequeue();
					}
				}
				catch(Exception e)
				{
					// An exception while dequeueing is logged and not rethrown, so the caller sees
					// the same null as for an empty queue.
					NetworkLibrary.Log.PrintError("GetPostProcessPacket() Error: " + e.Message);
				}
			}

			return null;
		}


		/// <summary>
		/// Reading or replacing the queue through this property does not take the lock used by the
		/// two methods above.
		/// </summary>
		public Queue<PKS_PACKET> queuePostProcessPacket
		{
			get { return m_queuePostProcessPacket; }
			set { m_queuePostProcessPacket = value; }
		}



		/////////////////////////////////////////////////////////////////////////
		//
		// Send Function
		//
		/////////////////////////////////////////////////////////////////////////
		public void SendPacket(PKS_PACKET packet)
		{
			// Without a connection the packet is dropped silently, and the caller gets no error.
			if(m_connection == null)
				return;

			m_connection.SendPacket(packet, true);
		}



		/////////////////////////////////////////////////////////////////////////
		//
		// Send - Core
		//
		/////////////////////////////////////////////////////////////////////////
		public void SendC_CS_REQ_CONNECT()
		{
			// The connect request carries no fields of its own.
			CChatPacket.C_CS_REQ_CONNECT	pC2S= new CChatPacket.C_CS_REQ_CONNECT();
			SendPacket(pC2S);
		}

		public void SendC_CS_REQ_LOGIN()
		{
			CChatPacket.C_CS_REQ_LOGIN	pC2S= new CChatPacket.C_CS_REQ_LOGIN();
			// The login request is filled from the current user, the UI country string and the
			// resource version code, all read at the moment of sending.
			pC2S.lUserSeq.n				= CSingleton<CClient>.Instance.pUser.lUserSeq;
			pC2S.strNick.str			= CSingleton<CClient>.Instance.pUser.pUserInfo.strName;
			pC2S.strCountry.str			= CSingleton<CGlobalUI>.Instance.m_strCountry;
			pC2S.iEmblem.n				= CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem;
			pC2S.btShow.n				= (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.eFriendShow;
			pC2S.sHunterRank.n			= CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
			pC2S.iClientVersion.n		= ResourceSwitcher.GetCurrentVersionCode();

			// 친구 시퀀스 리스트
			List<PLong>	lstFriend	= new List<PLong>();
			// Friend entries are reduced to their user sequence numbers in list order. An empty
			// friend list sends an empty array.
			for(int i=0; i<CSingleton<CClient>.Instance.pUser.pUserInfo.lstFriend.Count; ++i)
				lstFriend.Add(new PLong(CSingleton<CClient>.Instance.pUser.pUserInfo.lstFriend[i].lUserSeq));
			pC2S.lstFriend.array		= lstFriend.ToArray();

			SendPacket(pC2S);
		}

		public void SendC_CS_LOGOUT()
		{
			CChatPacket.C_CS_LOGOUT		pC2S= new CChatPacket.C_CS_LOGOUT();
			SendPacket(pC2S);
		}

		public void SendC_CS_KEEP_ALIVE()
		{
			// Sent in reply to each keep-alive received in ProcessPacket.
			CChatPacket.C_CS_KEEP_ALIVE	pC2S= new CChatPacket.C_CS_KEEP_ALIVE();
			SendPacket(pC2S);
		}

		public void SendC_CS_CHAT_CHANNEL_LIST()
		{
			CChatPacket.C_CS_CHAT_CHANNEL_LIST	pC2S= new CChatPacket.C_CS_CHAT_CHANNEL_LIST();
			SendPacket(pC2S);
		}

		public void SendC_CS_CHAT_CHANNEL_ENTER(int iIndex)
		{
			CChatPacket.C_CS_CHAT_CHANNEL_ENTER	pC2S	= new CChatPacket.C_CS_CHAT_CHANNEL_ENTER();
			// The channel index is passed through unchecked.
			pC2S.iIndex.n									= iIndex;
			SendPacket(pC2S);
		}

		public void SendC_CS_CHAT_MESSAGE(cFriend pFriend, string strMessage)
		{
			CChatPacket.C_CS_CHAT_MESSAGE	pC2S	= new CChatPacket.C_CS_CHAT_MESSAGE();
			// The chat message is addressed by the friend's user sequence.
			pC2S.lUserSeq.n							= pFriend.lUserSeq;
			pC2S.strMessage.str						= strMessage;
			SendPacket(pC2S);
		}



		public void SendC_CS_FRIEND_INVITE(cFriend pFriend)
		{
			CChatPacket.C_CS_FRIEND_INVITE	pC2S	= new CChatPacket.C_CS_FRIEND_INVITE();
			// This and the three friend methods below send only the friend's user sequence. A null
			// friend is not checked.
			pC2S.lUserSeq.n							= pFriend.lUserSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_FRIEND_INVITE_OK(cFriend pFriend)
		{
			CChatPacket.C_CS_FRIEND_INVITE_OK	pC2S= new CChatPacket.C_CS_FRIEND_INVITE_OK();
			pC2S.lUserSeq.n							= pFriend.lUserSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_FRIEND_INVITE_CANCEL(cFriend pFriend)
		{
			CChatPacket.C_CS_FRIEND_INVITE_CANCEL	pC2S= new CChatPacket.C_CS_FRIEND_INVITE_CANCEL();
			pC2S.lUserSeq.n							= pFriend.lUserSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_FRIEND_REMOVE(cFriend pFriend)
		{
			CChatPacket.C_CS_FRIEND_REMOVE	pC2S	= new CChatPacket.C_CS_FRIEND_REMOVE();
			pC2S.lUserSeq.n							= pFriend.lUserSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_FRIEND_EMBLEM(int iEmblem)
		{
			CChatPacket.C_CS_FRIEND_EMBLEM	pC2S	= new CChatPacket.C_CS_FRIEND_EMBLEM();
			// The emblem value comes from the caller, unlike the login request, which reads it
			// from user info.
			pC2S.iEmblem.n							= iEmblem;
			SendPacket(pC2S);
		}

		public void SendC_CS_FRIEND_SHOW(cFriend.e_Show eShow)
		{
			CChatPacket.C_CS_FRIEND_SHOW	pC2S	= new CChatPacket.C_CS_FRIEND_SHOW();
			// The show setting travels as the byte value of the enum.
			pC2S.btShow.n							= (byte)eShow;
			SendPacket(pC2S);
		}

		public void SendC_CS_FRIEND_HUNTER_RANK()
		{
			CChatPacket.C_CS_FRIEND_HUNTER_RANK	pC2S	= new CChatPacket.C_CS_FRIEND_HUNTER_RANK();
			// The rank is read from current user info at send time, not passed in.
			pC2S.sHunterRank.n								= CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
			SendPacket(pC2S);
		}

		public void SendC_CS_FRIEND_RECOMMEND()
		{
			CChatPacket.C_CS_FRIEND_RECOMMEND	pC2S= new CChatPacket.C_CS_FRIEND_RECOMMEND();

			// 추천인 시퀀스 리스트
			List<PLong>	lstFriend	= new List<PLong>();
			// Recommended users are sent in the packet's lstFriend field, as user sequences in
			// list order.
			for(int i=0; i<CSingleton<CClient>.Instance.pUser.pUserInfo.lstRecommend.Count; ++i)
				lstFriend.Add(new PLong(CSingleton<CClient>.Instance.pUser.pUserInfo.lstRecommend[i].lUserSeq));
			pC2S.lstFriend.array		= lstFriend.ToArray();

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_INFO(GuildManager.e_InfoType eInfoType)
		{
			// With no guild, nothing is sent. Most guild sends below follow the same rule.
			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;


			CChatPacket.C_CS_GUILD_INFO	pC2S= new CChatPacket.C_CS_GUILD_INFO();
			pC2S.btInfoType.n		= (byte)eInfoType;
			pC2S.lGuildSeq.n		= pGuild.lGuildSeq;
			pC2S.strName.str		= pGuild.strName;
			pC2S.btCount.n			= pGuild.btCount;
			pC2S.btMaxCount.n		= pGuild.btMaxCount;
			pC2S.btType.n			= pGuild.btType;
			pC2S.strMessage.str		= pGuild.strMessage;

			// 길드원/가입대기목록
			List<PLong>		lstGuildMember	= new List<PLong>();
			List<PLong>		lstGuildJoin	= new List<PLong>();
			// Guild entries are split by bGuildJoin. False goes to the member list and true to the
			// join list. For example, flags false, true, false give two members and one joiner.
			for(int i=0; i<pGuild.lstFriend.Count; ++i)
			{
				if(pGuild.lstFriend[i].bGuildJoin == false)
					lstGuildMember.Add(new PLong(pGuild.lstFriend[i].lUserSeq));
				else
					lstGuildJoin.Add(new PLong(pGuild.lstFriend[i].lUserSeq));
			}

			pC2S.lstMember.array	= lstGuildMember.ToArray();
			pC2S.lstJoin.array		= lstGuildJoin.ToArray();

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_SETTING()
		{
			cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (pGuild == null)
				return;


			// The guild's front mark string is sent as the mark.
			CChatPacket.C_CS_GUILD_SETTING pC2S = new CChatPacket.C_CS_GUILD_SETTING();
			pC2S.lGuildSeq.n = pGuild.lGuildSeq;
			pC2S.strName.str = pGuild.strName;
			pC2S.btType.n = pGuild.btType;
			pC2S.strMessage.str = pGuild.strMessage;
			pC2S.strMark.str = pGuild.strMarkFront;

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_OUT(long lGuildSeq)
		{
			// The guild sequence comes from the caller, so this and the join, join-cancel, member
			// and select-info sends do not require the user to have a guild.
			CChatPacket.C_CS_GUILD_OUT	pC2S= new CChatPacket.C_CS_GUILD_OUT();
			pC2S.lGuildSeq.n		= lGuildSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_JOIN(long lGuildSeq, byte btType)
		{
			CChatPacket.C_CS_GUILD_JOIN	pC2S= new CChatPacket.C_CS_GUILD_JOIN();
			pC2S.lGuildSeq.n		= lGuildSeq;
			pC2S.btType.n			= btType;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_JOIN_CANCEL(long lGuildSeq)
		{
			CChatPacket.C_CS_GUILD_JOIN_CANCEL	pC2S= new CChatPacket.C_CS_GUILD_JOIN_CANCEL();
			pC2S.lGuildSeq.n		= lGuildSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_MEMBER_INVITE_OK(long lUserSeq, long lGuildSeq)
		{
			CChatPacket.C_CS_GUILD_MEMBER_INVITE_OK	pC2S= new CChatPacket.C_CS_GUILD_MEMBER_INVITE_OK();
			pC2S.lUserSeq.n		= lUserSeq;
			pC2S.lGuildSeq.n	= lGuildSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_MEMBER_INVITE_CANCEL(long lUserSeq, long lGuildSeq)
		{
			CChatPacket.C_CS_GUILD_MEMBER_INVITE_CANCEL pC2S = new CChatPacket.C_CS_GUILD_MEMBER_INVITE_CANCEL();
			pC2S.lUserSeq.n = lUserSeq;
			pC2S.lGuildSeq.n = lGuildSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_MEMBER_GRADE(long lUserSeq, long lGuildSeq, byte btGrade)
		{
			CChatPacket.C_CS_GUILD_MEMBER_GRADE	pC2S= new CChatPacket.C_CS_GUILD_MEMBER_GRADE();
			pC2S.lUserSeq.n			= lUserSeq;
			pC2S.lGuildSeq.n		= lGuildSeq;
			pC2S.btGrade.n			= btGrade;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_MEMBER_OUT(long lUserSeq, long lGuildSeq)
		{
			CChatPacket.C_CS_GUILD_MEMBER_OUT	pC2S= new CChatPacket.C_CS_GUILD_MEMBER_OUT();
			pC2S.lUserSeq.n			= lUserSeq;
			pC2S.lGuildSeq.n		= lGuildSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_CHAT_MESSAGE(long lGuildSeq,
 byte btType, string strNick, string strChat, DateTime dtDate)
		{
			// The packet is marked version 2 before its fields are set.
			CChatPacket.C_CS_GUILD_CHAT_MESSAGE	pC2S= new CChatPacket.C_CS_GUILD_CHAT_MESSAGE();
            //Type Version
            pC2S.SetPacketVersion(2);
			pC2S.lGuildSeq.n		= lGuildSeq;
			pC2S.btType.n			= btType;
			pC2S.strNick.str		= strNick;
			pC2S.strChat.str		= strChat;
            pC2S.dtDate.time        = dtDate;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_SELECT_INFO(long lGuildSeq)
		{
			CChatPacket.C_CS_GUILD_SELECT_INFO pC2S	= new CChatPacket.C_CS_GUILD_SELECT_INFO();
			pC2S.lGuildSeq.n						= lGuildSeq;
			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_WAR_FORMATION(cFriend pFriend)
		{
			// Nothing is sent if the friend, the friend's war data or the user's guild is missing.
			if(pFriend == null)
				return;
			if(pFriend.pWar == null)
				return;

			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			CChatPacket.C_CS_GUILD_WAR_FORMATION	pC2S= new CChatPacket.C_CS_GUILD_WAR_FORMATION();
			pC2S.lGuildSeq.n						= pGuild.lGuildSeq;
			pC2S.lUserSeq.n							= pFriend.lUserSeq;
			pC2S.eArenaRank.n						= (byte)pFriend.pWar.eArenaRank;
			pC2S.eTeamFormation.n					= (byte)pFriend.pWar.eTeamFormation;

			// Always sends the five slots 0 to 4, looked up by slot (the byte overload; an int
			// would look a character up by its index).
			pC2S.packPVPChar1.Copy(pFriend.pWar.GetCharacter((byte)0));
			pC2S.packPVPChar2.Copy(pFriend.pWar.GetCharacter((byte)1));
			pC2S.packPVPChar3.Copy(pFriend.pWar.GetCharacter((byte)2));
			pC2S.packPVPChar4.Copy(pFriend.pWar.GetCharacter((byte)3));
			pC2S.packPVPChar5.Copy(pFriend.pWar.GetCharacter((byte)4));

			// Team power is sent as its ToString text, not as a number field.
			pC2S.biTeamPower.str					= pFriend.pWar.biTeamPower.ToString();

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_WAR_MEMBER(long lUserSeq1, long lUserSeq2, long lUserSeq3, long lUserSeq4, long lUserSeq5, byte btTeamSlot)
		{
			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			// The five user sequences and the team slot are sent as given. The guild sequence
			// comes from the user's guild.
			CChatPacket.C_CS_GUILD_WAR_MEMBER	pC2S= new CChatPacket.C_CS_GUILD_WAR_MEMBER();
			pC2S.lGuildSeq.n						= pGuild.lGuildSeq;
			pC2S.lUserSeq1.n						= lUserSeq1;
			pC2S.lUserSeq2.n						= lUserSeq2;
			pC2S.lUserSeq3.n						= lUserSeq3;
			pC2S.lUserSeq4.n						= lUserSeq4;
			pC2S.lUserSeq5.n						= lUserSeq5;
			pC2S.btTeamSlot.n						= btTeamSlot;

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_WAR_RESULT(cGuild.cRankGWar pRankGWar, long lEnemyGuildSeq)
		{
			// A null war record or a missing guild skips the send.
			if(pRankGWar == null)
				return;

			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			CChatPacket.C_CS_GUILD_WAR_RESULT	pC2S= new CChatPacket.C_CS_GUILD_WAR_RESULT();
			pC2S.lGuildSeq.n						= pGuild.lGuildSeq;
			pC2S.lEnemyGuildSeq.n					= lEnemyGuildSeq;

			// The user, enemy, PvP key, slot, result, win flag, point and date are copied from the
			// record.
			pC2S.lUserSeq.n							= pRankGWar.lUserSeq;
			pC2S.lEnemySeq.n						= pRankGWar.lEnemySeq;
			pC2S.iPvpKey.n							= pRankGWar.iPvpKey;
			pC2S.btSlot.n							= pRankGWar.btSlot;

			pC2S.bPvpResult.b						= pRankGWar.bPvpResult;
			pC2S.bPvpWin.b							= pRankGWar.bPvpWin;
			pC2S.iPoint.n							= pRankGWar.iPoint;
			pC2S.dtPvpDate.time						= pRankGWar.dtPvpDate;

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_SKILL_CONTRIBUTE(int iIndex, int iLevel, int iExperience, int iGuildLevel)
		{
			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			// The skill index, level, experience and guild level are caller-supplied and sent
			// unchecked.
			CChatPacket.C_CS_GUILD_SKILL_CONTRIBUTE	pC2S	= new CChatPacket.C_CS_GUILD_SKILL_CONTRIBUTE();
			pC2S.lGuildSeq.n						= pGuild.lGuildSeq;
			pC2S.iIndex.n							= iIndex;
			pC2S.iLevel.n							= iLevel;
			pC2S.iExperience.n						= iExperience;
			pC2S.iGuildLevel.n						= iGuildLevel;

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_SKILL_SPIRIT(bool bRequestMail)
		{
			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			CChatPacket.C_CS_GUILD_SKILL_SPIRIT	pC2S	= new CChatPacket.C_CS_GUILD_SKILL_SPIRIT();
			pC2S.lGuildSeq.n							= pGuild.lGuildSeq;
			pC2S.bRequestMail.b							= bRequestMail;
			// The guild's own point value is sent along, so that other members' points can be
			// refreshed.
			pC2S.iPoint.n								= pGuild.iPoint;			// 자기 포인트를 보내서 다른사람 포인트 갱신할 것.

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_COOP_DAMAGE()
		{
			cGuild pGuild = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if (pGuild == null)
				return;

			// 보낼 물건이 없다
			cGuild.cGCoop pGCoop = pGuild.pGCoop;
			if (pGCoop == null)
				return;

			// A missing or zero total damage means there is nothing to report.
			if (pGCoop.biDamageAll == null || pGCoop.biDamageAll == 0)
				return;

			// 개인 기록으로 업데이트 한다
			cCoopRank pCRank = CSingletonMono<GuildManager>.newInstance.GetCoopRankUser(COptionControl.e_CoopRank.guild);
			if (pCRank == null)
				return;


			if (pCRank.biDamage == null || pCRank.biDamage == 0)
				return;

			CChatPacket.C_CS_GUILD_COOP_DAMAGE pC2S = new CChatPacket.C_CS_GUILD_COOP_DAMAGE();
			pC2S.lGuildSeq.n = pGuild.lGuildSeq;
			// Both damage values go out as strings. The personal record is sent in the guild
			// damage field.
			pC2S.strGuildDamage.str = pCRank.biDamage.ToString();
			pC2S.strAllDamage.str = pGCoop.biDamageAll.ToString();

			SendPacket(pC2S);
		}



		public void SendC_CS_GUILD_SKILL_RESERVE_SET(cGuild.cReservePair pReservePair)
		{
			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			CChatPacket.C_CS_GUILD_SKILL_RESERVE_SET	pC2S	= new CChatPacket.C_CS_GUILD_SKILL_RESERVE_SET();
			pC2S.lGuildSeq.n									= pGuild.lGuildSeq;
			// Only the server half of the reserve pair is copied. The pair itself is not
			// null-checked.
			pC2S.packGuildSkillReserve.lSeq.n					= pReservePair.server.lSeq;
			pC2S.packGuildSkillReserve.iIndex.n					= pReservePair.server.iIndex;

			pC2S.packGuildSkillReserve.dtTime.time				= pReservePair.server.dtTime;
			pC2S.packGuildSkillReserve.bAfterNoon.b				= pReservePair.server.bAfterNoon;
			pC2S.packGuildSkillReserve.btHour.n					= pReservePair.server.btHour;
			pC2S.packGuildSkillReserve.btMinute.n				= pReservePair.server.btMinute;

			// The seven repeat flags are copied one by one, in index order.
			pC2S.packGuildSkillReserve.bRepeat0.b				= pReservePair.server.bRepeat0;
			pC2S.packGuildSkillReserve.bRepeat1.b				= pReservePair.server.bRepeat1;
			pC2S.packGuildSkillReserve.bRepeat2.b				= pReservePair.server.bRepeat2;
			pC2S.packGuildSkillReserve.bRepeat3.b				= pReservePair.server.bRepeat3;
			pC2S.packGuildSkillReserve.bRepeat4.b				= pReservePair.server.bRepeat4;
			pC2S.packGuildSkillReserve.bRepeat5.b				= pReservePair.server.bRepeat5;
			pC2S.packGuildSkillReserve.bRepeat6.b				= pReservePair.server.bRepeat6;

			SendPacket(pC2S);
		}

		public void SendC_CS_GUILD_SKILL_RESERVE_REMOVE(long lSeq)
		{
			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			CChatPacket.C_CS_GUILD_SKILL_RESERVE_REMOVE	pC2S	= new CChatPacket.C_CS_GUILD_SKILL_RESERVE_REMOVE();
			pC2S.lGuildSeq.n									= pGuild.lGuildSeq;
			// Only the reserve sequence is needed to remove a reservation.
			pC2S.lSeq.n											= lSeq;

			SendPacket(pC2S);
		}


		public void SendC_CS_GUILD_NEWRAID_ALARM(bool bNewRaidClosed)
		{
			cGuild pGuild	= CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild;
			if(pGuild == null)
				return;



			CChatPacket.C_CS_GUILD_NEWRAID_ALARM	pC2S= new CChatPacket.C_CS_GUILD_NEWRAID_ALARM();
			pC2S.lGuildSeq.n							= pGuild.lGuildSeq;
			// The closed flag is sent with the guild sequence.
			pC2S.bNewRaidClosed.b						= bNewRaidClosed;

			SendPacket(pC2S);
		}

		public void SendC_CS_CONVERT_SOLARLUNAR(DateTime dtStartDateTime, DateTime dtEndDateTime, int iIndex)
		{
			CChatPacket.C_CS_CONVERT_SOLARLUNAR	pC2S	= new CChatPacket.C_CS_CONVERT_SOLARLUNAR();
			// Both dates and the index are sent unchanged.
			pC2S.dtStartDateTime.time	= dtStartDateTime;
			pC2S.dtEndDateTime.time		= dtEndDateTime;
			pC2S.iIndex.n				= iIndex;
			
			SendPacket(pC2S);
		}
	}
}
