/*
 * Defines one packet family of the chat server: a direction code (SUP), a message code (SUB), one
 * nested class per message, and composite records that messages embed. GetLastObject takes a pair
 * of raw integer codes, picks a direction-specific switch, and returns a new, empty instance of
 * the matching message class, or null when either code is not recognised. Each message class
 * passes its own SUP, SUB and a slot count to the PKS_PACKET base, then stores its members into
 * the inherited fields array by a running index. The composite records derive from PrimitiveType,
 * and their ToBytes, ToType, GetSize and Assign visit the members in one shared order.
 */
using NetworkLibrary;

namespace ChatServer
{
	/// <summary>
	/// Packet subclass that works as the factory for this family; it declares no instance state of
	/// its own, and all message data lives in the nested types.
	/// </summary>
	public class CChatPacket : Packet
	{
		/// <summary>
		/// Direction code read first by GetLastObject: 0 (C_CS) selects GetPacketCltToSvr and 1
		/// (CS_C) selects GetPacketSvrToClt, so each message class can be reached only under the
		/// direction it is registered for.
		/// </summary>
		public enum SUP : int
		{
			C_CS = 0,
			CS_C = 1,
		}
		/// <summary>
		/// Message code whose values are all distinct, so one number names one message. Values are
		/// grouped in blocks (1–2, 101–128, 201–224, 301–311, 401–411, 1001–1002), and a C_CS_ code
		/// and its CS_C_ counterpart usually sit next to each other, e.g. C_CS_REQ_LOGIN 101 and
		/// CS_C_RES_LOGIN 102. Some codes exist in one direction only, such as CS_C_FRIEND_LOGIN
		/// 111 and CS_C_GUILD_WAR_PROCESS 301, and they have a case only in the server-to-client
		/// switch.
		/// </summary>
		public enum SUB : int
		{
			/// <summary>
			/// NONE has no case in either switch, so a message code of 0 always makes GetLastObject
			/// return null.
			/// </summary>
			NONE = 0,
			C_CS_REQ_CONNECT = 1,
			CS_C_RES_CONNECT = 2,
			C_CS_REQ_LOGIN = 101,
			CS_C_RES_LOGIN = 102,
			C_CS_LOGOUT = 103,
			CS_C_LOGOUT = 104,
			C_CS_CHAT_CHANNEL_LIST = 105,
			CS_C_CHAT_CHANNEL_LIST = 106,
			C_CS_CHAT_CHANNEL_ENTER = 107,
			CS_C_CHAT_CHANNEL_ENTER = 108,
			C_CS_CHAT_MESSAGE = 109,
			CS_C_CHAT_MESSAGE = 110,
			CS_C_FRIEND_LOGIN = 111,
			CS_C_FRIEND_LOGOUT = 112,
			C_CS_FRIEND_INVITE = 113,
			CS_C_FRIEND_INVITE = 114,
			C_CS_FRIEND_INVITE_OK = 115,
			CS_C_FRIEND_INVITE_OK = 116,
			C_CS_FRIEND_INVITE_CANCEL = 117,
			CS_C_FRIEND_INVITE_CANCEL = 118,
			C_CS_FRIEND_REMOVE = 119,
			CS_C_FRIEND_REMOVE = 120,
			C_CS_FRIEND_EMBLEM = 121,
			CS_C_FRIEND_EMBLEM = 122,
			C_CS_FRIEND_SHOW = 123,
			CS_C_FRIEND_SHOW = 124,
			C_CS_FRIEND_RECOMMEND = 125,
			CS_C_FRIEND_RECOMMEND = 126,
			C_CS_FRIEND_HUNTER_RANK = 127,
			CS_C_FRIEND_HUNTER_RANK = 128,
			C_CS_GUILD_INFO = 201,
			CS_C_GUILD_INFO = 202,
			C_CS_GUILD_SETTING = 203,
			CS_C_GUILD_SETTING = 204,
			C_CS_GUILD_OUT = 205,
			CS_C_GUILD_OUT = 206,
			C_CS_GUILD_JOIN = 207,
			CS_C_GUILD_JOIN = 208,
			C_CS_GUILD_JOIN_CANCEL = 209,
			CS_C_GUILD_JOIN_CANCEL = 210,
			C_CS_GUILD_MEMBER_INVITE_OK = 211,
			CS_C_GUILD_MEMBER_INVITE_OK = 212,
			C_CS_GUILD_MEMBER_INVITE_CANCEL = 213,
			CS_C_GUILD_MEMBER_INVITE_CANCEL = 214,
			C_CS_GUILD_MEMBER_GRADE = 215,
			CS_C_GUILD_MEMBER_GRADE = 216,
			C_CS_GUILD_MEMBER_OUT = 217,
			CS_C_GUILD_MEMBER_OUT = 218,
			CS_C_GUILD_MEMBER_LOGIN = 219,
			CS_C_GUILD_MEMBER_LOGOUT = 220,
			C_CS_GUILD_CHAT_MESSAGE = 221,
			CS_C_GUILD_CHAT_MESSAGE = 222,
			C_CS_GUILD_SELECT_INFO = 223,
			CS_C_GUILD_SELECT_INFO = 224,
			CS_C_GUILD_WAR_PROCESS = 301,
			C_CS_GUILD_WAR_FORMATION = 302,
			CS_C_GUILD_WAR_FORMATION = 303,
			C_CS_GUILD_WAR_MEMBER = 304,
			CS_C_GUILD_WAR_MEMBER = 305,
			C_CS_GUILD_WAR_RESULT = 306,
			CS_C_GUILD_WAR_RESULT = 307,
			C_CS_GUILD_SKILL_CONTRIBUTE = 308,
			CS_C_GUILD_SKILL_CONTRIBUTE = 309,
			C_CS_GUILD_SKILL_SPIRIT = 310,
			CS_C_GUILD_SKILL_SPIRIT = 311,
			CS_C_GUILD_COOP_PROCESS = 401,
			C_CS_GUILD_COOP_DAMAGE = 402,
			CS_C_GUILD_COOP_DAMAGE = 403,
			C_CS_GUILD_SKILL_RESERVE_SET = 404,
			CS_C_GUILD_SKILL_RESERVE_SET = 405,
			C_CS_GUILD_SKILL_RESERVE_REMOVE = 406,
			CS_C_GUILD_SKILL_RESERVE_REMOVE = 407,
			C_CS_GUILD_NEWRAID_ALARM = 408,
			CS_C_GUILD_NEWRAID_ALARM = 409,
			C_CS_CONVERT_SOLARLUNAR	= 410,
			CS_C_CONVERT_SOLARLUNAR = 411,

			/// <summary>
			/// The keep-alive pair sits in its own block far above the feature codes, and both of
			/// its classes carry no slots.
			/// </summary>
			C_CS_KEEP_ALIVE = 1001,
			CS_C_KEEP_ALIVE = 1002,

			/// <summary>
			/// MAX has no case in either switch, so 1003 yields null just like any unlisted value.
			/// </summary>
			MAX = 1003 //MAX ENUM 값 - 넣지 말것
		}

		public CChatPacket() : base()
		{
		}

		/// <summary>
		/// Maps a client-to-server message code to a new, empty instance of its class. Every C_CS_
		/// member of SUB has a case here, while CS_C_ codes, NONE, MAX and unnamed integers fall
		/// out of the switch. Each call builds a fresh object, so two callers never receive the
		/// same instance.
		/// </summary>
		private object GetPacketCltToSvr(SUB sub)
		{
			switch (sub)
			{
				//CS
				case SUB.C_CS_REQ_CONNECT: return new C_CS_REQ_CONNECT();
				case SUB.C_CS_REQ_LOGIN: return new C_CS_REQ_LOGIN();
				case SUB.C_CS_LOGOUT: return new C_CS_LOGOUT();
				case SUB.C_CS_CHAT_CHANNEL_LIST: return new C_CS_CHAT_CHANNEL_LIST();
				case SUB.C_CS_CHAT_CHANNEL_ENTER: return new C_CS_CHAT_CHANNEL_ENTER();
				case SUB.C_CS_CHAT_MESSAGE: return new C_CS_CHAT_MESSAGE();
				case SUB.C_CS_FRIEND_INVITE: return new C_CS_FRIEND_INVITE();
				case SUB.C_CS_FRIEND_INVITE_OK: return new C_CS_FRIEND_INVITE_OK();
				case SUB.C_CS_FRIEND_INVITE_CANCEL: return new C_CS_FRIEND_INVITE_CANCEL();
				case SUB.C_CS_FRIEND_REMOVE: return new C_CS_FRIEND_REMOVE();
				case SUB.C_CS_FRIEND_EMBLEM: return new C_CS_FRIEND_EMBLEM();
				case SUB.C_CS_FRIEND_SHOW: return new C_CS_FRIEND_SHOW();
				case SUB.C_CS_FRIEND_RECOMMEND: return new C_CS_FRIEND_RECOMMEND();

				case SUB.C_CS_FRIEND_HUNTER_RANK: return new C_CS_FRIEND_HUNTER_RANK();

				case SUB.C_CS_GUILD_INFO: return new C_CS_GUILD_INFO();
				case SUB.C_CS_GUILD_SETTING: return new C_CS_GUILD_SETTING();
				case SUB.C_CS_GUILD_OUT: return new C_CS_GUILD_OUT();
				case SUB.C_CS_GUILD_JOIN: return new C_CS_GUILD_JOIN();
				case SUB.C_CS_GUILD_JOIN_CANCEL: return new C_CS_GUILD_JOIN_CANCEL();
				case SUB.C_CS_GUILD_MEMBER_INVITE_OK: return new C_CS_GUILD_MEMBER_INVITE_OK();
				case SUB.C_CS_GUILD_MEMBER_INVITE_CANCEL: return new C_CS_GUILD_MEMBER_INVITE_CANCEL();
				case SUB.C_CS_GUILD_MEMBER_GRADE: return new C_CS_GUILD_MEMBER_GRADE();
				case SUB.C_CS_GUILD_MEMBER_OUT: return new C_CS_GUILD_MEMBER_OUT();
				case SUB.C_CS_GUILD_CHAT_MESSAGE: return new C_CS_GUILD_CHAT_MESSAGE();
				case SUB.C_CS_GUILD_SELECT_INFO: return new C_CS_GUILD_SELECT_INFO();
				case SUB.C_CS_GUILD_WAR_FORMATION: return new C_CS_GUILD_WAR_FORMATION();
				case SUB.C_CS_GUILD_WAR_MEMBER: return new C_CS_GUILD_WAR_MEMBER();
				case SUB.C_CS_GUILD_WAR_RESULT: return new C_CS_GUILD_WAR_RESULT();
				case SUB.C_CS_GUILD_SKILL_CONTRIBUTE: return new C_CS_GUILD_SKILL_CONTRIBUTE();

				case SUB.C_CS_GUILD_SKILL_SPIRIT: return new C_CS_GUILD_SKILL_SPIRIT();

				case SUB.C_CS_GUILD_COOP_DAMAGE: return new C_CS_GUILD_COOP_DAMAGE();
				case SUB.C_CS_GUILD_SKILL_RESERVE_SET: return new C_CS_GUILD_SKILL_RESERVE_SET();
				case SUB.C_CS_GUILD_SKILL_RESERVE_REMOVE: return new C_CS_GUILD_SKILL_RESERVE_REMOVE();
				case SUB.C_CS_GUILD_NEWRAID_ALARM: return new C_CS_GUILD_NEWRAID_ALARM();
				case SUB.C_CS_CONVERT_SOLARLUNAR: return new C_CS_CONVERT_SOLARLUNAR();

				case SUB.C_CS_KEEP_ALIVE: return new C_CS_KEEP_ALIVE();
			}
			// Reached for any code without a case, including a valid CS_C_ code that arrived under
			// SUP.C_CS; this null goes back unchanged through GetLastObject.
			return null;
		}
		/// <summary>
		/// Server-to-client counterpart of GetPacketCltToSvr: each CS_C_ member of SUB, including
		/// one-way notices such as CS_C_FRIEND_LOGIN and CS_C_GUILD_COOP_PROCESS, maps to a new
		/// instance of its class. The order of the cases has no effect on the result.
		/// </summary>
		private object GetPacketSvrToClt(SUB sub)
		{
			switch (sub)
			{
				//SC
				case SUB.CS_C_RES_CONNECT: return new CS_C_RES_CONNECT();
				case SUB.CS_C_RES_LOGIN: return new CS_C_RES_LOGIN();
				case SUB.CS_C_LOGOUT: return new CS_C_LOGOUT();
				case SUB.CS_C_CHAT_CHANNEL_LIST: return new CS_C_CHAT_CHANNEL_LIST();
				case SUB.CS_C_CHAT_CHANNEL_ENTER: return new CS_C_CHAT_CHANNEL_ENTER();
				case SUB.CS_C_CHAT_MESSAGE: return new CS_C_CHAT_MESSAGE();
				case SUB.CS_C_FRIEND_LOGIN: return new CS_C_FRIEND_LOGIN();
				case SUB.CS_C_FRIEND_LOGOUT: return new CS_C_FRIEND_LOGOUT();
				case SUB.CS_C_FRIEND_INVITE: return new CS_C_FRIEND_INVITE();
				case SUB.CS_C_FRIEND_INVITE_OK: return new CS_C_FRIEND_INVITE_OK();
				case SUB.CS_C_FRIEND_INVITE_CANCEL: return new CS_C_FRIEND_INVITE_CANCEL();
				case SUB.CS_C_FRIEND_REMOVE: return new CS_C_FRIEND_REMOVE();
				case SUB.CS_C_FRIEND_EMBLEM: return new CS_C_FRIEND_EMBLEM();
				case SUB.CS_C_FRIEND_SHOW: return new CS_C_FRIEND_SHOW();
				case SUB.CS_C_FRIEND_RECOMMEND: return new CS_C_FRIEND_RECOMMEND();

				case SUB.CS_C_FRIEND_HUNTER_RANK: return new CS_C_FRIEND_HUNTER_RANK();

				case SUB.CS_C_GUILD_INFO: return new CS_C_GUILD_INFO();
				case SUB.CS_C_GUILD_SETTING: return new CS_C_GUILD_SETTING();
				case SUB.CS_C_GUILD_OUT: return new CS_C_GUILD_OUT();
				case SUB.CS_C_GUILD_JOIN: return new CS_C_GUILD_JOIN();
				case SUB.CS_C_GUILD_JOIN_CANCEL: return new CS_C_GUILD_JOIN_CANCEL();
				case SUB.CS_C_GUILD_MEMBER_INVITE_OK: return new CS_C_GUILD_MEMBER_INVITE_OK();
				case SUB.CS_C_GUILD_MEMBER_INVITE_CANCEL: return new CS_C_GUILD_MEMBER_INVITE_CANCEL();
				case SUB.CS_C_GUILD_MEMBER_GRADE: return new CS_C_GUILD_MEMBER_GRADE();
				case SUB.CS_C_GUILD_MEMBER_OUT: return new CS_C_GUILD_MEMBER_OUT();
				case SUB.CS_C_GUILD_MEMBER_LOGIN: return new CS_C_GUILD_MEMBER_LOGIN();
				case SUB.CS_C_GUILD_MEMBER_LOGOUT: return new CS_C_GUILD_MEMBER_LOGOUT();
				case SUB.CS_C_GUILD_CHAT_MESSAGE: return new CS_C_GUILD_CHAT_MESSAGE();
				case SUB.CS_C_GUILD_SELECT_INFO: return new CS_C_GUILD_SELECT_INFO();
				case SUB.CS_C_GUILD_WAR_PROCESS: return new CS_C_GUILD_WAR_PROCESS();
				case SUB.CS_C_GUILD_WAR_FORMATION: return new CS_C_GUILD_WAR_FORMATION();
				case SUB.CS_C_GUILD_WAR_MEMBER: return new CS_C_GUILD_WAR_MEMBER();
				case SUB.CS_C_GUILD_WAR_RESULT: return new CS_C_GUILD_WAR_RESULT();
				case SUB.CS_C_GUILD_SKILL_CONTRIBUTE: return new CS_C_GUILD_SKILL_CONTRIBUTE();

				case SUB.CS_C_GUILD_SKILL_SPIRIT: return new CS_C_GUILD_SKILL_SPIRIT();

				case SUB.CS_C_GUILD_COOP_PROCESS: return new CS_C_GUILD_COOP_PROCESS();
				case SUB.CS_C_GUILD_COOP_DAMAGE: return new CS_C_GUILD_COOP_DAMAGE();
				case SUB.CS_C_GUILD_SKILL_RESERVE_SET: return new CS_C_GUILD_SKILL_RESERVE_SET();
				case SUB.CS_C_GUILD_SKILL_RESERVE_REMOVE: return new CS_C_GUILD_SKILL_RESERVE_REMOVE();
				case SUB.CS_C_GUILD_NEWRAID_ALARM: return new CS_C_GUILD_NEWRAID_ALARM();

				case SUB.CS_C_KEEP_ALIVE: return new CS_C_KEEP_ALIVE();
				case SUB.CS_C_CONVERT_SOLARLUNAR: return new CS_C_CONVERT_SOLARLUNAR();
			}
			// Any C_CS_ code, NONE, MAX or unnamed value ends here with null.
			return null;
		}

		/// <summary>
		/// Override that receives the raw direction and message integers, chooses the direction
		/// switch and returns its result as a plain object. Example: supi 0 and subi 109 become
		/// SUP.C_CS and SUB.C_CS_CHAT_MESSAGE, so a new C_CS_CHAT_MESSAGE is returned; supi 1 with
		/// subi 110 gives a new CS_C_CHAT_MESSAGE; supi 0 with subi 110 returns null because the
		/// client-to-server switch has no CS_C_ cases.
		/// </summary>
		public override object GetLastObject(int supi, int subi)
		{
			// Casting an int to an enum never throws in C#, so out-of-range numbers such as supi 7
			// or subi 5000 become unnamed enum values and simply match no case.
			SUP sup = (SUP)supi;
			SUB sub = (SUB)subi;
			switch (sup)
			{
				case SUP.CS_C: return GetPacketSvrToClt(sub);
				case SUP.C_CS: return GetPacketCltToSvr(sub);
			}

			// Reached when supi is neither 0 nor 1, whatever subi holds.
			return null;
		}

		#region ***C_CS***
		/// <summary>
		/// Connection request with no payload: the base receives a count of 0, and the constructor
		/// stores nothing in fields.
		/// </summary>
		public class C_CS_REQ_CONNECT : PKS_PACKET
		{
			public C_CS_REQ_CONNECT() : base((int)SUP.C_CS, (int)SUB.C_CS_REQ_CONNECT, 0)
			{
			}
		}
		/// <summary>
		/// Counterpart of C_CS_REQ_CONNECT, likewise carrying only its direction and message codes.
		/// </summary>
		public class CS_C_RES_CONNECT : PKS_PACKET
		{
			public CS_C_RES_CONNECT() : base((int)SUP.CS_C, (int)SUB.CS_C_RES_CONNECT, 0)
			{
			}
		}

		/// <summary>
		/// Login request with eight values in one message, the only one here that sends a list of
		/// user numbers together with profile values.
		/// </summary>
		public class C_CS_REQ_LOGIN : PKS_PACKET
		{
			public PLong lUserSeq;
			public PString strNick;
			public PString strCountry;
			public PInteger iEmblem;
			public PByte btShow;
			public PArray<PLong> lstFriend;
			public PShort sHunterRank;
			public PInteger iClientVersion;
			/// <summary>
			/// The third base argument, 8, equals the number of fields entries filled below; adding
			/// or removing a member means changing both together.
			/// </summary>
			public C_CS_REQ_LOGIN() : base((int)SUP.C_CS, (int)SUB.C_CS_REQ_LOGIN, 8)
			{
				// Every member is constructed before it is stored, so no slot in fields is left
				// holding null.
				lUserSeq = new PLong();
				strNick = new PString();
				strCountry = new PString();
				iEmblem = new PInteger();
				btShow = new PByte();
				lstFriend = new PArray<PLong>();
				sHunterRank = new PShort();
				iClientVersion = new PInteger();

				// The running index gives each member its slot, so the order of these lines fixes
				// each value's position in fields: lUserSeq is slot 0 and iClientVersion slot 7.
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = strNick;
				fields[i++] = strCountry;
				fields[i++] = iEmblem;
				fields[i++] = btShow;
				fields[i++] = lstFriend;
				fields[i++] = sHunterRank;
				fields[i++] = iClientVersion;
			}
		}
		/// <summary>
		/// Login counterpart whose single slot holds a list of PackResFriend records, each with the
		/// four-member layout defined in that class below.
		/// </summary>
		public class CS_C_RES_LOGIN : PKS_PACKET
		{
			public PArray<PackResFriend> lstPackResFriend;
			public CS_C_RES_LOGIN() : base((int)SUP.CS_C, (int)SUB.CS_C_RES_LOGIN, 1)
			{
				lstPackResFriend = new PArray<PackResFriend>();

				int i = 0;
				fields[i++] = lstPackResFriend;
			}
		}
		public class C_CS_LOGOUT : PKS_PACKET
		{
			public C_CS_LOGOUT() : base((int)SUP.C_CS, (int)SUB.C_CS_LOGOUT, 0)
			{
			}
		}
		public class CS_C_LOGOUT : PKS_PACKET
		{
			public CS_C_LOGOUT() : base((int)SUP.CS_C, (int)SUB.CS_C_LOGOUT, 0)
			{
			}
		}
		/// <summary>
		/// Channel-list request with no payload and a slot count of 0.
		/// </summary>
		public class C_CS_CHAT_CHANNEL_LIST : PKS_PACKET
		{
			public C_CS_CHAT_CHANNEL_LIST() : base((int)SUP.C_CS, (int)SUB.C_CS_CHAT_CHANNEL_LIST, 0)
			{
			}
		}
		/// <summary>
		/// Carries a list of PackChatChannel records in its only slot.
		/// </summary>
		public class CS_C_CHAT_CHANNEL_LIST : PKS_PACKET
		{
			public PArray<PackChatChannel> lstPackChatChannel;
			public CS_C_CHAT_CHANNEL_LIST() : base((int)SUP.CS_C, (int)SUB.CS_C_CHAT_CHANNEL_LIST, 1)
			{
				lstPackChatChannel = new PArray<PackChatChannel>();

				int i = 0;
				fields[i++] = lstPackChatChannel;
			}
		}
		/// <summary>
		/// Unlike the login classes, this class creates its member with a field initializer; in C#
		/// initializers run before the base constructor, so iIndex already exists when the body
		/// stores it in fields.
		/// </summary>
		public class C_CS_CHAT_CHANNEL_ENTER : PKS_PACKET
		{
			public PInteger iIndex = new PInteger();
			public C_CS_CHAT_CHANNEL_ENTER() : base((int)SUP.C_CS, (int)SUB.C_CS_CHAT_CHANNEL_ENTER, 1)
			{
				int i = 0;
				fields[i++] = iIndex;
			}
		}
		/// <summary>
		/// Three slots in this order: the channel index, iLimitChat, and a list of PackChatMessage
		/// records.
		/// </summary>
		public class CS_C_CHAT_CHANNEL_ENTER : PKS_PACKET
		{
			public PInteger iIndex;
			public PInteger iLimitChat;
			public PArray<PackChatMessage> lstPackChatMessage;
			public CS_C_CHAT_CHANNEL_ENTER() : base((int)SUP.CS_C, (int)SUB.CS_C_CHAT_CHANNEL_ENTER, 3)
			{
				iIndex = new PInteger();
				iLimitChat = new PInteger();
				lstPackChatMessage = new PArray<PackChatMessage>();

				int i = 0;
				fields[i++] = iIndex;
				fields[i++] = iLimitChat;
				fields[i++] = lstPackChatMessage;
			}
		}
		/// <summary>
		/// This class and CS_C_CHAT_MESSAGE share the same two-slot layout, a user number and then
		/// the text, and differ only in their SUP and SUB codes.
		/// </summary>
		public class C_CS_CHAT_MESSAGE : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PString strMessage = new PString();
			public C_CS_CHAT_MESSAGE() : base((int)SUP.C_CS, (int)SUB.C_CS_CHAT_MESSAGE, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = strMessage;
			}
		}
		/// <summary>
		/// Same two slots as C_CS_CHAT_MESSAGE, registered under SUP.CS_C and message code 110.
		/// </summary>
		public class CS_C_CHAT_MESSAGE : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PString strMessage = new PString();
			public CS_C_CHAT_MESSAGE() : base((int)SUP.CS_C, (int)SUB.CS_C_CHAT_MESSAGE, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = strMessage;
			}
		}
		/// <summary>
		/// One-way notice with no C_CS_ partner, holding a user number and a btShow byte;
		/// CS_C_GUILD_MEMBER_LOGIN carries the same two slots under code 219.
		/// </summary>
		public class CS_C_FRIEND_LOGIN : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PByte btShow = new PByte();
			public CS_C_FRIEND_LOGIN() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_LOGIN, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = btShow;
			}
		}
		/// <summary>
		/// One-way notice carrying only a user number in its single slot.
		/// </summary>
		public class CS_C_FRIEND_LOGOUT : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public CS_C_FRIEND_LOGOUT() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_LOGOUT, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// The friend requests that follow (invite, accept, cancel, remove) each send just one user
		/// number in a single slot.
		/// </summary>
		public class C_CS_FRIEND_INVITE : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public C_CS_FRIEND_INVITE() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_INVITE, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// The single slot holds a whole PackInviteFriend record, so this one entry covers its
		/// eight members in the order that class's ToBytes and ToType use.
		/// </summary>
		public class CS_C_FRIEND_INVITE : PKS_PACKET
		{
			public PackInviteFriend packInviteFriend = new PackInviteFriend();
			public CS_C_FRIEND_INVITE() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_INVITE, 1)
			{
				int i = 0;
				fields[i++] = packInviteFriend;
			}
		}
		public class C_CS_FRIEND_INVITE_OK : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public C_CS_FRIEND_INVITE_OK() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_INVITE_OK, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// Same one-record payload as CS_C_FRIEND_INVITE, under code 116.
		/// </summary>
		public class CS_C_FRIEND_INVITE_OK : PKS_PACKET
		{
			public PackInviteFriend packInviteFriend = new PackInviteFriend();
			public CS_C_FRIEND_INVITE_OK() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_INVITE_OK, 1)
			{
				int i = 0;
				fields[i++] = packInviteFriend;
			}
		}
		public class C_CS_FRIEND_INVITE_CANCEL : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public C_CS_FRIEND_INVITE_CANCEL() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_INVITE_CANCEL, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// The cancel counterpart carries a bare user number rather than a full PackInviteFriend
		/// record.
		/// </summary>
		public class CS_C_FRIEND_INVITE_CANCEL : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public CS_C_FRIEND_INVITE_CANCEL() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_INVITE_CANCEL, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		public class C_CS_FRIEND_REMOVE : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public C_CS_FRIEND_REMOVE() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_REMOVE, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// Same single user-number slot as the removal request, under the server-to-client codes.
		/// </summary>
		public class CS_C_FRIEND_REMOVE : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public CS_C_FRIEND_REMOVE() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_REMOVE, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// The client side sends only the emblem value; CS_C_FRIEND_EMBLEM puts lUserSeq ahead of
		/// it as slot 0.
		/// </summary>
		public class C_CS_FRIEND_EMBLEM : PKS_PACKET
		{
			public PInteger iEmblem = new PInteger();
			public C_CS_FRIEND_EMBLEM() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_EMBLEM, 1)
			{
				int i = 0;
				fields[i++] = iEmblem;
			}
		}
		public class CS_C_FRIEND_EMBLEM : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PInteger iEmblem = new PInteger();
			public CS_C_FRIEND_EMBLEM() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_EMBLEM, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = iEmblem;
			}
		}
		/// <summary>
		/// Same pattern as the emblem pair: the request has only btShow, and CS_C_FRIEND_SHOW adds
		/// lUserSeq in front of it.
		/// </summary>
		public class C_CS_FRIEND_SHOW : PKS_PACKET
		{
			public PByte btShow = new PByte();
			public C_CS_FRIEND_SHOW() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_SHOW, 1)
			{
				int i = 0;
				fields[i++] = btShow;
			}
		}
		public class CS_C_FRIEND_SHOW : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PByte btShow = new PByte();
			public CS_C_FRIEND_SHOW() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_SHOW, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = btShow;
			}
		}
		/// <summary>
		/// Sends a list of user numbers in one slot; the CS_C_ counterpart carries PackResFriend
		/// records instead of bare numbers.
		/// </summary>
		public class C_CS_FRIEND_RECOMMEND : PKS_PACKET
		{
			public PArray<PLong> lstFriend;
			public C_CS_FRIEND_RECOMMEND() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_RECOMMEND, 1)
			{
				lstFriend = new PArray<PLong>();

				int i = 0;
				fields[i++] = lstFriend;
			}
		}
		public class CS_C_FRIEND_RECOMMEND : PKS_PACKET
		{
			public PArray<PackResFriend> lstPackResFriend;
			public CS_C_FRIEND_RECOMMEND() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_RECOMMEND, 1)
			{
				lstPackResFriend = new PArray<PackResFriend>();

				int i = 0;
				fields[i++] = lstPackResFriend;
			}
		}
		/// <summary>
		/// The hunter rank travels as a PShort here and in CS_C_FRIEND_HUNTER_RANK, which puts
		/// lUserSeq before it.
		/// </summary>
		public class C_CS_FRIEND_HUNTER_RANK : PKS_PACKET
		{
			public PShort sHunterRank = new PShort();
			public C_CS_FRIEND_HUNTER_RANK() : base((int)SUP.C_CS, (int)SUB.C_CS_FRIEND_HUNTER_RANK, 1)
			{
				int i = 0;
				fields[i++] = sHunterRank;
			}
		}
		public class CS_C_FRIEND_HUNTER_RANK : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PShort sHunterRank = new PShort();
			public CS_C_FRIEND_HUNTER_RANK() : base((int)SUP.CS_C, (int)SUB.CS_C_FRIEND_HUNTER_RANK, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = sHunterRank;
			}
		}
		/// <summary>
		/// Keep-alive pair: both classes have zero slots and differ only in their SUP and SUB
		/// codes.
		/// </summary>
		public class C_CS_KEEP_ALIVE : PKS_PACKET
		{
			public C_CS_KEEP_ALIVE() : base((int)SUP.C_CS, (int)SUB.C_CS_KEEP_ALIVE, 0)
			{
			}
		}
		public class CS_C_KEEP_ALIVE : PKS_PACKET
		{
			public CS_C_KEEP_ALIVE() : base((int)SUP.CS_C, (int)SUB.CS_C_KEEP_ALIVE, 0)
			{
			}
		}
		#endregion
		#region ***Struct***
		/// <summary>
		/// Composite record of twenty primitive members; it is not a packet itself, and
		/// C_CS_GUILD_WAR_FORMATION and CS_C_GUILD_WAR_FORMATION each embed five of them as field
		/// slots.
		/// </summary>
		public class PackPVPChar : PrimitiveType
		{
			public PInteger iCharacterIndex = new PInteger();
			public PInteger iSkinIndex = new PInteger();
			public PByte btGrade = new PByte();
			public PByte btMastery = new PByte();
			public PByte btMasterRank = new PByte();
			/// <summary>
			/// biAttack, biDefence and biMaxHP are PString members, so these three values are
			/// carried as text rather than as fixed-width numbers; Copy fills them using ToString.
			/// </summary>
			public PString biAttack = new PString();
			public PString biDefence = new PString();
			public PString biMaxHP = new PString();
			public PInteger iCriticalPercent = new PInteger();
			public PInteger iCriticalAttack = new PInteger();
			public PInteger iAttackSpeed = new PInteger();
			public PInteger iMoveSpeed = new PInteger();
			public PInteger iDefencePenetrate = new PInteger();
			public PInteger iDefenceMastery = new PInteger();
			public PByte btSkill1 = new PByte();
			public PByte btSkill2 = new PByte();
			public PByte btSkill5 = new PByte();
			public PByte btSkill11 = new PByte();
			public PByte btSkill21 = new PByte();
			public PByte btSkill25 = new PByte();
			public PackPVPChar() : base()
			{
			}

			/// <summary>
			/// Fills this record from a cPVPChar by copying member by member and turning the three
			/// bi values into strings. It writes into the existing P* objects instead of replacing
			/// them, so any reference already held to this record, such as a packet's fields slot,
			/// sees the new values.
			/// </summary>
			public void Copy(cPVPChar pPVPChar)
			{
				// With a null source, only iCharacterIndex changes, to 99, and every other member
				// keeps whatever it held before; a freshly built record therefore keeps its
				// constructed defaults apart from that first member.
				if (pPVPChar == null) { iCharacterIndex.n = 99; return; }
				iCharacterIndex.n = pPVPChar.iCharacterIndex;
				iSkinIndex.n = pPVPChar.iSkinIndex;
				btGrade.n = pPVPChar.btGrade;
				btMastery.n = pPVPChar.btMastery;
				btMasterRank.n = pPVPChar.btMasterRank;
				// ToString on the source value produces the text stored in the PString.
				biAttack.str = pPVPChar.biAttack.ToString();
				biDefence.str = pPVPChar.biDefence.ToString();
				biMaxHP.str = pPVPChar.biMaxHP.ToString();
				iCriticalPercent.n = pPVPChar.iCriticalPercent;
				iCriticalAttack.n = pPVPChar.iCriticalAttack;
				iAttackSpeed.n = pPVPChar.iAttackSpeed;
				iMoveSpeed.n = pPVPChar.iMoveSpeed;
				iDefencePenetrate.n = pPVPChar.iDefencePenetrate;
				iDefenceMastery.n = pPVPChar.iDefenceMastery;
				btSkill1.n = pPVPChar.btSkill1;
				btSkill2.n = pPVPChar.btSkill2;
				btSkill5.n = pPVPChar.btSkill5;
				btSkill11.n = pPVPChar.btSkill11;
				btSkill21.n = pPVPChar.btSkill21;
				btSkill25.n = pPVPChar.btSkill25;
			}

			/// <summary>
			/// Writes the twenty members back to back from pointer; since pointer is passed by ref,
			/// each member call starts where the previous one left it, and the caller's pointer
			/// ends after the whole record.
			/// </summary>
			public override void ToBytes(byte[] buff, ref int pointer)
			{
				iCharacterIndex.ToBytes(buff, ref pointer);
				iSkinIndex.ToBytes(buff, ref pointer);
				btGrade.ToBytes(buff, ref pointer);
				btMastery.ToBytes(buff, ref pointer);
				btMasterRank.ToBytes(buff, ref pointer);
				biAttack.ToBytes(buff, ref pointer);
				biDefence.ToBytes(buff, ref pointer);
				biMaxHP.ToBytes(buff, ref pointer);
				iCriticalPercent.ToBytes(buff, ref pointer);
				iCriticalAttack.ToBytes(buff, ref pointer);
				iAttackSpeed.ToBytes(buff, ref pointer);
				iMoveSpeed.ToBytes(buff, ref pointer);
				iDefencePenetrate.ToBytes(buff, ref pointer);
				iDefenceMastery.ToBytes(buff, ref pointer);
				btSkill1.ToBytes(buff, ref pointer);
				btSkill2.ToBytes(buff, ref pointer);
				btSkill5.ToBytes(buff, ref pointer);
				btSkill11.ToBytes(buff, ref pointer);
				btSkill21.ToBytes(buff, ref pointer);
				btSkill25.ToBytes(buff, ref pointer);
			}
			/// <summary>
			/// Reads the members in exactly the order ToBytes writes them; swapping two lines in
			/// only one of the two methods would make every later member read from a different
			/// offset than it was written to.
			/// </summary>
			public override void ToType(byte[] buff, ref int pointer)
			{
				iCharacterIndex.ToType(buff, ref pointer);
				iSkinIndex.ToType(buff, ref pointer);
				btGrade.ToType(buff, ref pointer);
				btMastery.ToType(buff, ref pointer);
				btMasterRank.ToType(buff, ref pointer);
				biAttack.ToType(buff, ref pointer);
				biDefence.ToType(buff, ref pointer);
				biMaxHP.ToType(buff, ref pointer);
				iCriticalPercent.ToType(buff, ref pointer);
				iCriticalAttack.ToType(buff, ref pointer);
				iAttackSpeed.ToType(buff, ref pointer);
				iMoveSpeed.ToType(buff, ref pointer);
				iDefencePenetrate.ToType(buff, ref pointer);
				iDefenceMastery.ToType(buff, ref pointer);
				btSkill1.ToType(buff, ref pointer);
				btSkill2.ToType(buff, ref pointer);
				btSkill5.ToType(buff, ref pointer);
				btSkill11.ToType(buff, ref pointer);
				btSkill21.ToType(buff, ref pointer);
				btSkill25.ToType(buff, ref pointer);
			}
			/// <summary>
			/// Adds up each member's own size, naming the same twenty members as ToBytes so that
			/// the total and the bytes written agree.
			/// </summary>
			public override int GetSize()
			{
				int size = 0;
				size += iCharacterIndex.GetSize();
				size += iSkinIndex.GetSize();
				size += btGrade.GetSize();
				size += btMastery.GetSize();
				size += btMasterRank.GetSize();
				size += biAttack.GetSize();
				size += biDefence.GetSize();
				size += biMaxHP.GetSize();
				size += iCriticalPercent.GetSize();
				size += iCriticalAttack.GetSize();
				size += iAttackSpeed.GetSize();
				size += iMoveSpeed.GetSize();
				size += iDefencePenetrate.GetSize();
				size += iDefenceMastery.GetSize();
				size += btSkill1.GetSize();
				size += btSkill2.GetSize();
				size += btSkill5.GetSize();
				size += btSkill11.GetSize();
				size += btSkill21.GetSize();
				size += btSkill25.GetSize();
				return size;
			}
			/// <summary>
			/// Copies another PackPVPChar into this one by calling Assign on each member pair, in
			/// the same order as the other methods.
			/// </summary>
			public override void Assign(PrimitiveType value)
			{
				// The as cast gives null when value is not a PackPVPChar, and the first member
				// access below then throws a NullReferenceException, so callers must pass a record
				// of this same type.
				PackPVPChar target = value as PackPVPChar;
				iCharacterIndex.Assign(target.iCharacterIndex);
				iSkinIndex.Assign(target.iSkinIndex);
				btGrade.Assign(target.btGrade);
				btMastery.Assign(target.btMastery);
				btMasterRank.Assign(target.btMasterRank);
				biAttack.Assign(target.biAttack);
				biDefence.Assign(target.biDefence);
				biMaxHP.Assign(target.biMaxHP);
				iCriticalPercent.Assign(target.iCriticalPercent);
				iCriticalAttack.Assign(target.iCriticalAttack);
				iAttackSpeed.Assign(target.iAttackSpeed);
				iMoveSpeed.Assign(target.iMoveSpeed);
				iDefencePenetrate.Assign(target.iDefencePenetrate);
				iDefenceMastery.Assign(target.iDefenceMastery);
				btSkill1.Assign(target.btSkill1);
				btSkill2.Assign(target.btSkill2);
				btSkill5.Assign(target.btSkill5);
				btSkill11.Assign(target.btSkill11);
				btSkill21.Assign(target.btSkill21);
				btSkill25.Assign(target.btSkill25);
			}
		}
		/// <summary>
		/// Four-member record used as the element type of the lists in CS_C_RES_LOGIN,
		/// CS_C_FRIEND_RECOMMEND, CS_C_GUILD_INFO and CS_C_GUILD_SELECT_INFO.
		/// </summary>
		public class PackResFriend : PrimitiveType
		{
			public PLong lUserSeq = new PLong();
			public PBool bConnectFlag = new PBool();
			public PByte btShow = new PByte();
			public PDateTime dtDate = new PDateTime();
			public PackResFriend() : base()
			{
			}
			/// <summary>
			/// The order here, lUserSeq, bConnectFlag, btShow, dtDate, is repeated in ToType,
			/// GetSize and Assign and forms the record's layout.
			/// </summary>
			public override void ToBytes(byte[] buff, ref int pointer)
			{
				lUserSeq.ToBytes(buff, ref pointer);
				bConnectFlag.ToBytes(buff, ref pointer);
				btShow.ToBytes(buff, ref pointer);
				dtDate.ToBytes(buff, ref pointer);
			}
			public override void ToType(byte[] buff, ref int pointer)
			{
				lUserSeq.ToType(buff, ref pointer);
				bConnectFlag.ToType(buff, ref pointer);
				btShow.ToType(buff, ref pointer);
				dtDate.ToType(buff, ref pointer);
			}
			/// <summary>
			/// Size of the record is the sum of its four members, matching what ToBytes writes.
			/// </summary>
			public override int GetSize()
			{
				int size = 0;
				size += lUserSeq.GetSize();
				size += bConnectFlag.GetSize();
				size += btShow.GetSize();
				size += dtDate.GetSize();
				return size;
			}
			/// <summary>
			/// As in PackPVPChar, a value of any other type makes target null and the next line
			/// throw.
			/// </summary>
			public override void Assign(PrimitiveType value)
			{
				PackResFriend target = value as PackResFriend;
				lUserSeq.Assign(target.lUserSeq);
				bConnectFlag.Assign(target.bConnectFlag);
				btShow.Assign(target.btShow);
				dtDate.Assign(target.dtDate);
			}
		}
		/// <summary>
		/// Eight-member record embedded whole in CS_C_FRIEND_INVITE, CS_C_FRIEND_INVITE_OK,
		/// CS_C_GUILD_JOIN and CS_C_GUILD_MEMBER_INVITE_OK. It holds PackResFriend's four members
		/// plus strNick, strCountry, iEmblem and sHunterRank, but in a different order, so the two
		/// layouts cannot be read as one another.
		/// </summary>
		public class PackInviteFriend : PrimitiveType
		{
			public PLong lUserSeq = new PLong();
			public PString strNick = new PString();
			public PString strCountry = new PString();
			public PInteger iEmblem = new PInteger();
			public PBool bConnectFlag = new PBool();
			public PByte btShow = new PByte();
			public PDateTime dtDate = new PDateTime();
			public PShort sHunterRank = new PShort();
			public PackInviteFriend() : base()
			{
			}
			/// <summary>
			/// Writes lUserSeq first and sHunterRank last, with the two strings placed second and
			/// third; ToType below follows the same sequence.
			/// </summary>
			public override void ToBytes(byte[] buff, ref int pointer)
			{
				lUserSeq.ToBytes(buff, ref pointer);
				strNick.ToBytes(buff, ref pointer);
				strCountry.ToBytes(buff, ref pointer);
				iEmblem.ToBytes(buff, ref pointer);
				bConnectFlag.ToBytes(buff, ref pointer);
				btShow.ToBytes(buff, ref pointer);
				dtDate.ToBytes(buff, ref pointer);
				sHunterRank.ToBytes(buff, ref pointer);
			}
			public override void ToType(byte[] buff, ref int pointer)
			{
				lUserSeq.ToType(buff, ref pointer);
				strNick.ToType(buff, ref pointer);
				strCountry.ToType(buff, ref pointer);
				iEmblem.ToType(buff, ref pointer);
				bConnectFlag.ToType(buff, ref pointer);
				btShow.ToType(buff, ref pointer);
				dtDate.ToType(buff, ref pointer);
				sHunterRank.ToType(buff, ref pointer);
			}
			public override int GetSize()
			{
				int size = 0;
				size += lUserSeq.GetSize();
				size += strNick.GetSize();
				size += strCountry.GetSize();
				size += iEmblem.GetSize();
				size += bConnectFlag.GetSize();
				size += btShow.GetSize();
				size += dtDate.GetSize();
				size += sHunterRank.GetSize();
				return size;
			}
			public override void Assign(PrimitiveType value)
			{
				// The same cast rule holds: only a PackInviteFriend gives a non-null target.
				PackInviteFriend target = value as PackInviteFriend;
				lUserSeq.Assign(target.lUserSeq);
				strNick.Assign(target.strNick);
				strCountry.Assign(target.strCountry);
				iEmblem.Assign(target.iEmblem);
				bConnectFlag.Assign(target.bConnectFlag);
				btShow.Assign(target.btShow);
				dtDate.Assign(target.dtDate);
				sHunterRank.Assign(target.sHunterRank);
			}
		}
		/// <summary>
		/// Channel entry of CS_C_CHAT_CHANNEL_LIST: iIndex, two strings and iUserCount, in that
		/// order throughout its four methods.
		/// </summary>
		public class PackChatChannel : PrimitiveType
		{
			public PInteger iIndex = new PInteger();
			public PString strCode = new PString();
			public PString strName = new PString();
			public PInteger iUserCount = new PInteger();
			public PackChatChannel() : base()
			{
			}
			public override void ToBytes(byte[] buff, ref int pointer)
			{
				iIndex.ToBytes(buff, ref pointer);
				strCode.ToBytes(buff, ref pointer);
				strName.ToBytes(buff, ref pointer);
				iUserCount.ToBytes(buff, ref pointer);
			}
			public override void ToType(byte[] buff, ref int pointer)
			{
				iIndex.ToType(buff, ref pointer);
				strCode.ToType(buff, ref pointer);
				strName.ToType(buff, ref pointer);
				iUserCount.ToType(buff, ref pointer);
			}
			public override int GetSize()
			{
				int size = 0;
				size += iIndex.GetSize();
				size += strCode.GetSize();
				size += strName.GetSize();
				size += iUserCount.GetSize();
				return size;
			}
			public override void Assign(PrimitiveType value)
			{
				PackChatChannel target = value as PackChatChannel;
				iIndex.Assign(target.iIndex);
				strCode.Assign(target.strCode);
				strName.Assign(target.strName);
				iUserCount.Assign(target.iUserCount);
			}
		}
		/// <summary>
		/// Message entry in the list of CS_C_CHAT_CHANNEL_ENTER; btType comes first, then the two
		/// strings.
		/// </summary>
		public class PackChatMessage : PrimitiveType
		{
			public PByte btType = new PByte();
			public PString strName = new PString();
			public PString strMessage = new PString();
			public PackChatMessage() : base()
			{
			}
			public override void ToBytes(byte[] buff, ref int pointer)
			{
				btType.ToBytes(buff, ref pointer);
				strName.ToBytes(buff, ref pointer);
				strMessage.ToBytes(buff, ref pointer);
			}
			public override void ToType(byte[] buff, ref int pointer)
			{
				btType.ToType(buff, ref pointer);
				strName.ToType(buff, ref pointer);
				strMessage.ToType(buff, ref pointer);
			}
			public override int GetSize()
			{
				int size = 0;
				size += btType.GetSize();
				size += strName.GetSize();
				size += strMessage.GetSize();
				return size;
			}
			public override void Assign(PrimitiveType value)
			{
				PackChatMessage target = value as PackChatMessage;
				btType.Assign(target.btType);
				strName.Assign(target.strName);
				strMessage.Assign(target.strMessage);
			}
		}

		/// <summary>
		/// Thirteen-member record carried whole by C_CS_GUILD_SKILL_RESERVE_SET and
		/// CS_C_GUILD_SKILL_RESERVE_SET; the removal messages carry a PLong also named lSeq,
		/// without the rest of the record.
		/// </summary>
		public class PackGuildSkillReserve : PrimitiveType
		{
			public PLong lSeq = new PLong();
			public PInteger iIndex = new PInteger();
			/// <summary>
			/// The time is carried twice, as dtTime and as the bAfterNoon, btHour and btMinute
			/// trio; this class copies and serialises both as given and does not derive one from
			/// the other.
			/// </summary>
			public PDateTime dtTime = new PDateTime();
			public PBool bAfterNoon = new PBool();
			public PByte btHour = new PByte();
			public PByte btMinute = new PByte();
			/// <summary>
			/// Seven separate repeat flags numbered 0 to 6, each a PBool of its own rather than one
			/// packed value; this numbering is also their order in every method below.
			/// </summary>
			public PBool bRepeat0 = new PBool();
			public PBool bRepeat1 = new PBool();
			public PBool bRepeat2 = new PBool();
			public PBool bRepeat3 = new PBool();
			public PBool bRepeat4 = new PBool();
			public PBool bRepeat5 = new PBool();
			public PBool bRepeat6 = new PBool();
			public PackGuildSkillReserve() : base()
			{

			}
			/// <summary>
			/// Serialises the thirteen members in declaration order, with the seven repeat flags
			/// last.
			/// </summary>
			public override void ToBytes(byte[] buff, ref int pointer)
			{
				lSeq.ToBytes(buff, ref pointer);
				iIndex.ToBytes(buff, ref pointer);
				dtTime.ToBytes(buff, ref pointer);
				bAfterNoon.ToBytes(buff, ref pointer);
				btHour.ToBytes(buff, ref pointer);
				btMinute.ToBytes(buff, ref pointer);
				bRepeat0.ToBytes(buff, ref pointer);
				bRepeat1.ToBytes(buff, ref pointer);
				bRepeat2.ToBytes(buff, ref pointer);
				bRepeat3.ToBytes(buff, ref pointer);
				bRepeat4.ToBytes(buff, ref pointer);
				bRepeat5.ToBytes(buff, ref pointer);
				bRepeat6.ToBytes(buff, ref pointer);
			}
			public override void ToType(byte[] buff, ref int pointer)
			{
				lSeq.ToType(buff, ref pointer);
				iIndex.ToType(buff, ref pointer);
				dtTime.ToType(buff, ref pointer);
				bAfterNoon.ToType(buff, ref pointer);
				btHour.ToType(buff, ref pointer);
				btMinute.ToType(buff, ref pointer);
				bRepeat0.ToType(buff, ref pointer);
				bRepeat1.ToType(buff, ref pointer);
				bRepeat2.ToType(buff, ref pointer);
				bRepeat3.ToType(buff, ref pointer);
				bRepeat4.ToType(buff, ref pointer);
				bRepeat5.ToType(buff, ref pointer);
				bRepeat6.ToType(buff, ref pointer);
			}
			/// <summary>
			/// Total size is the sum over the same thirteen members that ToBytes writes.
			/// </summary>
			public override int GetSize()
			{
				int size = 0;
				size += lSeq.GetSize();
				size += iIndex.GetSize();
				size += dtTime.GetSize();
				size += bAfterNoon.GetSize();
				size += btHour.GetSize();
				size += btMinute.GetSize();
				size += bRepeat0.GetSize();
				size += bRepeat1.GetSize();
				size += bRepeat2.GetSize();
				size += bRepeat3.GetSize();
				size += bRepeat4.GetSize();
				size += bRepeat5.GetSize();
				size += bRepeat6.GetSize();
				return size;
			}
			public override void Assign(PrimitiveType value)
			{
				// A value that is not a PackGuildSkillReserve makes target null and the next line
				// throw.
				PackGuildSkillReserve target = value as PackGuildSkillReserve;
				lSeq.Assign(target.lSeq);
				iIndex.Assign(target.iIndex);
				dtTime.Assign(target.dtTime);
				bAfterNoon.Assign(target.bAfterNoon);
				btHour.Assign(target.btHour);
				btMinute.Assign(target.btMinute);
				bRepeat0.Assign(target.bRepeat0);
				bRepeat1.Assign(target.bRepeat1);
				bRepeat2.Assign(target.bRepeat2);
				bRepeat3.Assign(target.bRepeat3);
				bRepeat4.Assign(target.bRepeat4);
				bRepeat5.Assign(target.bRepeat5);
				bRepeat6.Assign(target.bRepeat6);
			}
		}
		#endregion

		#region ***C_CS***
		/// <summary>
		/// Guild information request with nine slots: btInfoType, the guild number, name, btCount,
		/// btMaxCount, btType, message, and two lists of user numbers, lstMember then lstJoin.
		/// </summary>
		public class C_CS_GUILD_INFO : PKS_PACKET
		{
			public PByte btInfoType;
			public PLong lGuildSeq;
			public PString strName;
			public PByte btCount;
			public PByte btMaxCount;
			public PByte btType;
			public PString strMessage;
			public PArray<PLong> lstMember;
			public PArray<PLong> lstJoin;
			/// <summary>
			/// Count 9 matches the nine fields assignments below; the two lists take slots 7 and 8.
			/// </summary>
			public C_CS_GUILD_INFO() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_INFO, 9)
			{
				btInfoType = new PByte();
				lGuildSeq = new PLong();
				strName = new PString();
				btCount = new PByte();
				btMaxCount = new PByte();
				btType = new PByte();
				strMessage = new PString();
				lstMember = new PArray<PLong>();
				lstJoin = new PArray<PLong>();

				int i = 0;
				fields[i++] = btInfoType;
				fields[i++] = lGuildSeq;
				fields[i++] = strName;
				fields[i++] = btCount;
				fields[i++] = btMaxCount;
				fields[i++] = btType;
				fields[i++] = strMessage;
				fields[i++] = lstMember;
				fields[i++] = lstJoin;
			}
		}
		/// <summary>
		/// Its only slot is a PackResFriend list, the same element type used by the login
		/// counterpart.
		/// </summary>
		public class CS_C_GUILD_INFO : PKS_PACKET
		{
			public PArray<PackResFriend> lstPackResFriend;
			public CS_C_GUILD_INFO() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_INFO, 1)
			{
				lstPackResFriend = new PArray<PackResFriend>();

				int i = 0;
				fields[i++] = lstPackResFriend;
			}
		}
		/// <summary>
		/// The setting request puts lGuildSeq in slot 0, ahead of the four values that
		/// CS_C_GUILD_SETTING carries in the same relative order.
		/// </summary>
		public class C_CS_GUILD_SETTING : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PString strName = new PString();
			public PByte btType = new PByte();
			public PString strMessage = new PString();
			public PString strMark = new PString();
			public C_CS_GUILD_SETTING() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_SETTING, 5)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = strName;
				fields[i++] = btType;
				fields[i++] = strMessage;
				fields[i++] = strMark;
			}
		}
		public class CS_C_GUILD_SETTING : PKS_PACKET
		{
			public PString strName = new PString();
			public PByte btType = new PByte();
			public PString strMessage = new PString();
			public PString strMark = new PString();
			/// <summary>
			/// Count 4: this version has no lGuildSeq, so its slots 0 to 3 line up with the
			/// request's slots 1 to 4.
			/// </summary>
			public CS_C_GUILD_SETTING() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_SETTING, 4)
			{
				int i = 0;
				fields[i++] = strName;
				fields[i++] = btType;
				fields[i++] = strMessage;
				fields[i++] = strMark;
			}
		}
		/// <summary>
		/// The leave request sends a guild number, while CS_C_GUILD_OUT carries a user number
		/// instead.
		/// </summary>
		public class C_CS_GUILD_OUT : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public C_CS_GUILD_OUT() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_OUT, 1)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
			}
		}
		public class CS_C_GUILD_OUT : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public CS_C_GUILD_OUT() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_OUT, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// The join request pairs the guild number with a btType byte; CS_C_GUILD_JOIN carries
		/// btType together with a full PackInviteFriend record.
		/// </summary>
		public class C_CS_GUILD_JOIN : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PByte btType = new PByte();
			public C_CS_GUILD_JOIN() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_JOIN, 2)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = btType;
			}
		}
		public class CS_C_GUILD_JOIN : PKS_PACKET
		{
			public PByte btType = new PByte();
			public PackInviteFriend packInviteFriend = new PackInviteFriend();
			public CS_C_GUILD_JOIN() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_JOIN, 2)
			{
				int i = 0;
				fields[i++] = btType;
				fields[i++] = packInviteFriend;
			}
		}
		/// <summary>
		/// The join-cancel request sends the guild number, and its counterpart carries a user
		/// number.
		/// </summary>
		public class C_CS_GUILD_JOIN_CANCEL : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public C_CS_GUILD_JOIN_CANCEL() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_JOIN_CANCEL, 1)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
			}
		}
		public class CS_C_GUILD_JOIN_CANCEL : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public CS_C_GUILD_JOIN_CANCEL() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_JOIN_CANCEL, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// The invite accept and cancel requests both send a user number followed by a guild
		/// number, in two slots.
		/// </summary>
		public class C_CS_GUILD_MEMBER_INVITE_OK : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PLong lGuildSeq = new PLong();
			public C_CS_GUILD_MEMBER_INVITE_OK() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_MEMBER_INVITE_OK, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = lGuildSeq;
			}
		}
		/// <summary>
		/// bConnected comes first, then an embedded PackInviteFriend record as slot 1.
		/// </summary>
		public class CS_C_GUILD_MEMBER_INVITE_OK : PKS_PACKET
		{
			public PBool bConnected = new PBool();
			public PackInviteFriend packInviteFriend = new PackInviteFriend();
			public CS_C_GUILD_MEMBER_INVITE_OK() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_MEMBER_INVITE_OK, 2)
			{
				int i = 0;
				fields[i++] = bConnected;
				fields[i++] = packInviteFriend;
			}
		}
		public class C_CS_GUILD_MEMBER_INVITE_CANCEL : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PLong lGuildSeq = new PLong();
			public C_CS_GUILD_MEMBER_INVITE_CANCEL() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_MEMBER_INVITE_CANCEL, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = lGuildSeq;
			}
		}
		/// <summary>
		/// Unlike the accept counterpart, this one repeats the request's two numbers in the same
		/// order.
		/// </summary>
		public class CS_C_GUILD_MEMBER_INVITE_CANCEL : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PLong lGuildSeq = new PLong();
			public CS_C_GUILD_MEMBER_INVITE_CANCEL() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_MEMBER_INVITE_CANCEL, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = lGuildSeq;
			}
		}
		/// <summary>
		/// Grade change: user number, guild number, then btGrade; the counterpart keeps the user
		/// number and grade and leaves out the guild number.
		/// </summary>
		public class C_CS_GUILD_MEMBER_GRADE : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PLong lGuildSeq = new PLong();
			public PByte btGrade = new PByte();
			public C_CS_GUILD_MEMBER_GRADE() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_MEMBER_GRADE, 3)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = lGuildSeq;
				fields[i++] = btGrade;
			}
		}
		public class CS_C_GUILD_MEMBER_GRADE : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PByte btGrade = new PByte();
			public CS_C_GUILD_MEMBER_GRADE() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_MEMBER_GRADE, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = btGrade;
			}
		}
		/// <summary>
		/// The member-removal request names a user and a guild; CS_C_GUILD_MEMBER_OUT carries only
		/// the user number.
		/// </summary>
		public class C_CS_GUILD_MEMBER_OUT : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PLong lGuildSeq = new PLong();
			public C_CS_GUILD_MEMBER_OUT() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_MEMBER_OUT, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = lGuildSeq;
			}
		}
		public class CS_C_GUILD_MEMBER_OUT : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public CS_C_GUILD_MEMBER_OUT() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_MEMBER_OUT, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// The guild member login and logout notices mirror CS_C_FRIEND_LOGIN and
		/// CS_C_FRIEND_LOGOUT slot for slot, under codes 219 and 220.
		/// </summary>
		public class CS_C_GUILD_MEMBER_LOGIN : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PByte btShow = new PByte();
			public CS_C_GUILD_MEMBER_LOGIN() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_MEMBER_LOGIN, 2)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = btShow;
			}
		}
		public class CS_C_GUILD_MEMBER_LOGOUT : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public CS_C_GUILD_MEMBER_LOGOUT() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_MEMBER_LOGOUT, 1)
			{
				int i = 0;
				fields[i++] = lUserSeq;
			}
		}
		/// <summary>
		/// Guild chat request: guild number, btType, strNick, strChat and dtDate; the counterpart
		/// keeps the last four in the same order and leaves out lGuildSeq.
		/// </summary>
		public class C_CS_GUILD_CHAT_MESSAGE : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PByte btType = new PByte();
			public PString strNick = new PString();
			public PString strChat = new PString();
			public PDateTime dtDate = new PDateTime();
			public C_CS_GUILD_CHAT_MESSAGE() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_CHAT_MESSAGE, 5)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = btType;
				fields[i++] = strNick;
				fields[i++] = strChat;
				fields[i++] = dtDate;
			}
		}
		public class CS_C_GUILD_CHAT_MESSAGE : PKS_PACKET
		{
			public PByte btType = new PByte();
			public PString strNick = new PString();
			public PString strChat = new PString();
			public PDateTime dtDate = new PDateTime();
			public CS_C_GUILD_CHAT_MESSAGE() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_CHAT_MESSAGE, 4)
			{
				int i = 0;
				fields[i++] = btType;
				fields[i++] = strNick;
				fields[i++] = strChat;
				fields[i++] = dtDate;
			}
		}
		/// <summary>
		/// The select-info request sends one guild number; the counterpart carries that kind of
		/// number in slot 0, followed by a PackResFriend list.
		/// </summary>
		public class C_CS_GUILD_SELECT_INFO : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public C_CS_GUILD_SELECT_INFO() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_SELECT_INFO, 1)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
			}
		}
		public class CS_C_GUILD_SELECT_INFO : PKS_PACKET
		{
			public PLong lGuildSeq;
			public PArray<PackResFriend> lstPackResFriend;
			/// <summary>
			/// Members are built in the constructor here, as in the login classes, before they are
			/// placed in the two slots.
			/// </summary>
			public CS_C_GUILD_SELECT_INFO() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_SELECT_INFO, 2)
			{
				lGuildSeq = new PLong();
				lstPackResFriend = new PArray<PackResFriend>();

				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = lstPackResFriend;
			}
		}
		/// <summary>
		/// One-way guild-war notice with a single btProcess byte; CS_C_GUILD_COOP_PROCESS at 401
		/// has the same shape.
		/// </summary>
		public class CS_C_GUILD_WAR_PROCESS : PKS_PACKET
		{
			public PByte btProcess = new PByte();
			public CS_C_GUILD_WAR_PROCESS() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_WAR_PROCESS, 1)
			{
				int i = 0;
				fields[i++] = btProcess;
			}
		}
		/// <summary>
		/// Formation request: guild and user numbers, the byte values eArenaRank and
		/// eTeamFormation, five embedded PackPVPChar records and a biTeamPower string.
		/// </summary>
		public class C_CS_GUILD_WAR_FORMATION : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PLong lUserSeq = new PLong();
			public PByte eArenaRank = new PByte();
			public PByte eTeamFormation = new PByte();
			public PackPVPChar packPVPChar1 = new PackPVPChar();
			public PackPVPChar packPVPChar2 = new PackPVPChar();
			public PackPVPChar packPVPChar3 = new PackPVPChar();
			public PackPVPChar packPVPChar4 = new PackPVPChar();
			public PackPVPChar packPVPChar5 = new PackPVPChar();
			public PString biTeamPower = new PString();
			/// <summary>
			/// The count of 10 treats each PackPVPChar as a single slot, even though each one holds
			/// twenty members of its own.
			/// </summary>
			public C_CS_GUILD_WAR_FORMATION() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_WAR_FORMATION, 10)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = lUserSeq;
				fields[i++] = eArenaRank;
				fields[i++] = eTeamFormation;
				fields[i++] = packPVPChar1;
				fields[i++] = packPVPChar2;
				fields[i++] = packPVPChar3;
				fields[i++] = packPVPChar4;
				fields[i++] = packPVPChar5;
				fields[i++] = biTeamPower;
			}
		}
		/// <summary>
		/// Same as the request minus lGuildSeq, hence a count of 9 and every later slot moved down
		/// by one: packPVPChar1 is slot 3 here and slot 4 in the request.
		/// </summary>
		public class CS_C_GUILD_WAR_FORMATION : PKS_PACKET
		{
			public PLong lUserSeq = new PLong();
			public PByte eArenaRank = new PByte();
			public PByte eTeamFormation = new PByte();
			public PackPVPChar packPVPChar1 = new PackPVPChar();
			public PackPVPChar packPVPChar2 = new PackPVPChar();
			public PackPVPChar packPVPChar3 = new PackPVPChar();
			public PackPVPChar packPVPChar4 = new PackPVPChar();
			public PackPVPChar packPVPChar5 = new PackPVPChar();
			public PString biTeamPower = new PString();
			public CS_C_GUILD_WAR_FORMATION() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_WAR_FORMATION, 9)
			{
				int i = 0;
				fields[i++] = lUserSeq;
				fields[i++] = eArenaRank;
				fields[i++] = eTeamFormation;
				fields[i++] = packPVPChar1;
				fields[i++] = packPVPChar2;
				fields[i++] = packPVPChar3;
				fields[i++] = packPVPChar4;
				fields[i++] = packPVPChar5;
				fields[i++] = biTeamPower;
			}
		}
		/// <summary>
		/// The war member request puts a guild number first, then five user numbers in fixed slots
		/// and btTeamSlot; the counterpart has the same six values without lGuildSeq.
		/// </summary>
		public class C_CS_GUILD_WAR_MEMBER : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PLong lUserSeq1 = new PLong();
			public PLong lUserSeq2 = new PLong();
			public PLong lUserSeq3 = new PLong();
			public PLong lUserSeq4 = new PLong();
			public PLong lUserSeq5 = new PLong();
			public PByte btTeamSlot = new PByte();
			public C_CS_GUILD_WAR_MEMBER() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_WAR_MEMBER, 7)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = lUserSeq1;
				fields[i++] = lUserSeq2;
				fields[i++] = lUserSeq3;
				fields[i++] = lUserSeq4;
				fields[i++] = lUserSeq5;
				fields[i++] = btTeamSlot;
			}
		}
		public class CS_C_GUILD_WAR_MEMBER : PKS_PACKET
		{
			public PLong lUserSeq1 = new PLong();
			public PLong lUserSeq2 = new PLong();
			public PLong lUserSeq3 = new PLong();
			public PLong lUserSeq4 = new PLong();
			public PLong lUserSeq5 = new PLong();
			public PByte btTeamSlot = new PByte();
			public CS_C_GUILD_WAR_MEMBER() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_WAR_MEMBER, 6)
			{
				int i = 0;
				fields[i++] = lUserSeq1;
				fields[i++] = lUserSeq2;
				fields[i++] = lUserSeq3;
				fields[i++] = lUserSeq4;
				fields[i++] = lUserSeq5;
				fields[i++] = btTeamSlot;
			}
		}
		/// <summary>
		/// War result request: lGuildSeq and lEnemyGuildSeq, then lUserSeq and lEnemySeq, followed
		/// by iPvpKey, btSlot, two PBool flags, iPoint and dtPvpDate.
		/// </summary>
		public class C_CS_GUILD_WAR_RESULT : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PLong lEnemyGuildSeq = new PLong();
			public PLong lUserSeq = new PLong();
			public PLong lEnemySeq = new PLong();
			public PInteger iPvpKey = new PInteger();
			public PByte btSlot = new PByte();
			public PBool bPvpResult = new PBool();
			public PBool bPvpWin = new PBool();
			public PInteger iPoint = new PInteger();
			public PDateTime dtPvpDate = new PDateTime();
			public C_CS_GUILD_WAR_RESULT() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_WAR_RESULT, 10)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = lEnemyGuildSeq;
				fields[i++] = lUserSeq;
				fields[i++] = lEnemySeq;
				fields[i++] = iPvpKey;
				fields[i++] = btSlot;
				fields[i++] = bPvpResult;
				fields[i++] = bPvpWin;
				fields[i++] = iPoint;
				fields[i++] = dtPvpDate;
			}
		}
		/// <summary>
		/// The counterpart leaves out only lEnemyGuildSeq; the other nine values keep the request's
		/// order, so from lUserSeq onward each slot index is one lower than in the request.
		/// </summary>
		public class CS_C_GUILD_WAR_RESULT : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PLong lUserSeq = new PLong();
			public PLong lEnemySeq = new PLong();
			public PInteger iPvpKey = new PInteger();
			public PByte btSlot = new PByte();
			public PBool bPvpResult = new PBool();
			public PBool bPvpWin = new PBool();
			public PInteger iPoint = new PInteger();
			public PDateTime dtPvpDate = new PDateTime();
			public CS_C_GUILD_WAR_RESULT() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_WAR_RESULT, 9)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = lUserSeq;
				fields[i++] = lEnemySeq;
				fields[i++] = iPvpKey;
				fields[i++] = btSlot;
				fields[i++] = bPvpResult;
				fields[i++] = bPvpWin;
				fields[i++] = iPoint;
				fields[i++] = dtPvpDate;
			}
		}
		/// <summary>
		/// Skill contribution: guild number, then iIndex, iLevel, iExperience and iGuildLevel; the
		/// counterpart sends the same four integers without the guild number.
		/// </summary>
		public class C_CS_GUILD_SKILL_CONTRIBUTE : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PInteger iIndex = new PInteger();
			public PInteger iLevel = new PInteger();
			public PInteger iExperience = new PInteger();
			public PInteger iGuildLevel = new PInteger();
			public C_CS_GUILD_SKILL_CONTRIBUTE() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_SKILL_CONTRIBUTE, 5)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = iIndex;
				fields[i++] = iLevel;
				fields[i++] = iExperience;
				fields[i++] = iGuildLevel;
			}
		}
		public class CS_C_GUILD_SKILL_CONTRIBUTE : PKS_PACKET
		{
			public PInteger iIndex = new PInteger();
			public PInteger iLevel = new PInteger();
			public PInteger iExperience = new PInteger();
			public PInteger iGuildLevel = new PInteger();
			public CS_C_GUILD_SKILL_CONTRIBUTE() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_SKILL_CONTRIBUTE, 4)
			{
				int i = 0;
				fields[i++] = iIndex;
				fields[i++] = iLevel;
				fields[i++] = iExperience;
				fields[i++] = iGuildLevel;
			}
		}
		/// <summary>
		/// Spirit request: guild number, the bRequestMail flag and iPoint; the counterpart keeps
		/// the flag and the point value in that order.
		/// </summary>
		public class C_CS_GUILD_SKILL_SPIRIT : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PBool bRequestMail = new PBool();
			public PInteger iPoint = new PInteger();
			public C_CS_GUILD_SKILL_SPIRIT() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_SKILL_SPIRIT, 3)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = bRequestMail;
				fields[i++] = iPoint;
			}
		}
		public class CS_C_GUILD_SKILL_SPIRIT : PKS_PACKET
		{
			public PBool bRequestMail = new PBool();
			public PInteger iPoint = new PInteger();
			public CS_C_GUILD_SKILL_SPIRIT() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_SKILL_SPIRIT, 2)
			{
				int i = 0;
				fields[i++] = bRequestMail;
				fields[i++] = iPoint;
			}
		}
		/// <summary>
		/// One-way notice with a single btProcess byte, shaped like CS_C_GUILD_WAR_PROCESS.
		/// </summary>
		public class CS_C_GUILD_COOP_PROCESS : PKS_PACKET
		{
			public PByte btProcess = new PByte();
			public CS_C_GUILD_COOP_PROCESS() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_COOP_PROCESS, 1)
			{
				int i = 0;
				fields[i++] = btProcess;
			}
		}
		/// <summary>
		/// The damage figures travel as strings: strGuildDamage and strAllDamage follow the guild
		/// number, while the counterpart sends a btType byte and one strDamage string.
		/// </summary>
		public class C_CS_GUILD_COOP_DAMAGE : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PString strGuildDamage = new PString();
			public PString strAllDamage = new PString();
			public C_CS_GUILD_COOP_DAMAGE() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_COOP_DAMAGE, 3)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = strGuildDamage;
				fields[i++] = strAllDamage;
			}
		}
		public class CS_C_GUILD_COOP_DAMAGE : PKS_PACKET
		{
			public PByte btType = new PByte();
			public PString strDamage = new PString();
			public CS_C_GUILD_COOP_DAMAGE() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_COOP_DAMAGE, 2)
			{
				int i = 0;
				fields[i++] = btType;
				fields[i++] = strDamage;
			}
		}
		/// <summary>
		/// The reservation-set request puts the guild number before an embedded
		/// PackGuildSkillReserve; the counterpart carries the record alone.
		/// </summary>
		public class C_CS_GUILD_SKILL_RESERVE_SET : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PackGuildSkillReserve packGuildSkillReserve = new PackGuildSkillReserve();
			public C_CS_GUILD_SKILL_RESERVE_SET() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_SKILL_RESERVE_SET, 2)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = packGuildSkillReserve;
			}
		}
		public class CS_C_GUILD_SKILL_RESERVE_SET : PKS_PACKET
		{
			public PackGuildSkillReserve packGuildSkillReserve = new PackGuildSkillReserve();
			public CS_C_GUILD_SKILL_RESERVE_SET() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_SKILL_RESERVE_SET, 1)
			{
				int i = 0;
				fields[i++] = packGuildSkillReserve;
			}
		}
		/// <summary>
		/// The removal request sends lGuildSeq and lSeq; the counterpart carries only lSeq.
		/// </summary>
		public class C_CS_GUILD_SKILL_RESERVE_REMOVE : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PLong lSeq = new PLong();
			public C_CS_GUILD_SKILL_RESERVE_REMOVE() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_SKILL_RESERVE_REMOVE, 2)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = lSeq;
			}
		}
		public class CS_C_GUILD_SKILL_RESERVE_REMOVE : PKS_PACKET
		{
			public PLong lSeq = new PLong();
			public CS_C_GUILD_SKILL_RESERVE_REMOVE() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_SKILL_RESERVE_REMOVE, 1)
			{
				int i = 0;
				fields[i++] = lSeq;
			}
		}
		/// <summary>
		/// The alarm request sends the guild number and bNewRaidClosed; the counterpart carries
		/// only the flag.
		/// </summary>
		public class C_CS_GUILD_NEWRAID_ALARM : PKS_PACKET
		{
			public PLong lGuildSeq = new PLong();
			public PBool bNewRaidClosed = new PBool();
			public C_CS_GUILD_NEWRAID_ALARM() : base((int)SUP.C_CS, (int)SUB.C_CS_GUILD_NEWRAID_ALARM, 2)
			{
				int i = 0;
				fields[i++] = lGuildSeq;
				fields[i++] = bNewRaidClosed;
			}
		}
		public class CS_C_GUILD_NEWRAID_ALARM : PKS_PACKET
		{
			public PBool bNewRaidClosed = new PBool();
			public CS_C_GUILD_NEWRAID_ALARM() : base((int)SUP.CS_C, (int)SUB.CS_C_GUILD_NEWRAID_ALARM, 1)
			{
				int i = 0;
				fields[i++] = bNewRaidClosed;
			}
		}
		/// <summary>
		/// The CONVERT_SOLARLUNAR pair shares one three-slot layout, two PDateTime values then
		/// iIndex; only their SUP and SUB codes differ.
		/// </summary>
		public class C_CS_CONVERT_SOLARLUNAR : PKS_PACKET
		{
			public PDateTime dtStartDateTime = new PDateTime();
			public PDateTime dtEndDateTime = new PDateTime();
			public PInteger iIndex = new PInteger();
			public C_CS_CONVERT_SOLARLUNAR() : base((int)SUP.C_CS, (int)SUB.C_CS_CONVERT_SOLARLUNAR, 3)
			{
				int i = 0;
				fields[i++] = dtStartDateTime;
				fields[i++] = dtEndDateTime;
				fields[i++] = iIndex;
			}
		}
		public class CS_C_CONVERT_SOLARLUNAR : PKS_PACKET
		{
			public PDateTime dtStartDateTime = new PDateTime();
			public PDateTime dtEndDateTime = new PDateTime();
			public PInteger iIndex = new PInteger();
			public CS_C_CONVERT_SOLARLUNAR() : base((int)SUP.CS_C, (int)SUB.CS_C_CONVERT_SOLARLUNAR, 3)
			{
				int i = 0;
				fields[i++] = dtStartDateTime;
				fields[i++] = dtEndDateTime;
				fields[i++] = iIndex;
			}
		}
		#endregion
	}
}
