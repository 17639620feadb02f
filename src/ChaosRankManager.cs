/*
 * Keeps the client-side state of the chaos PvP mode: it sends form posts to the account URL
 * through the web manager and parses the SimpleJSON replies into the shared user info, its own
 * ranking caches and the chaos match UI. Update runs a check about once per second; while the
 * user's PvP key is positive, a past-due league reset date triggers a match info and reward
 * request, and a past-due charge date triggers a count reset. The ranking flow runs Init, then
 * ResponseChaosRank, then RequestPvpDetail and ResponseChaosDetail, repeating in batches of ten
 * until every ranker is loaded. Caches are built per week and arena rank, but every read and write
 * here uses the e_ArenaRank.none slot. SetUI must be called before replies arrive, because the
 * handlers use m_CUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using ScottGarland;

/// <summary>
/// One instance outlives scene loads, so the caches, throttle timers, comments and recent-enemy
/// list persist for the session.
/// </summary>
public class ChaosRankManager : MonoBehaviour
{
	//--------------------------------------------------------------------------
	// 변수
	//--------------------------------------------------------------------------
	//CUI
	private CUI m_CUI;

	//매치 목록
	private List<long> m_lstMatchEnemy = new List<long>();
	
	//결투 리셋
	private float m_fUpdatePvpLeagueResetTime = 0f;
	//욕망의동굴 충전때 리셋
	private float m_fUpdatePvpChargeResetTime = 0f;
	/// <summary>
	/// Next unscaled time at which UpdatePlayTime runs its checks; each run pushes it one second
	/// ahead.
	/// </summary>
	private float m_fUpdatePlayTime = 0f;

	//결투장 코멘트
	private List<stPvpComment> m_lstPvpComment = new List<stPvpComment>();

	//결투 랭킹 주간, 영구
	private COptionControl.e_PvpRankWeek m_ePvpRankWeek;

	/// <summary>
	/// Arena rank sent with the ranking request; Init always sets it to none, matching the slot
	/// every cache access uses.
	/// </summary>
	private e_ArenaRank m_eArenaRank;

	//결투 시간 전송제한
	private float m_fRewardRefreshTime = 0f;

	//랭킹 유저정보
	private Dictionary<COptionControl.e_PvpRankWeek, Dictionary<e_ArenaRank, cPvpRank>> m_dicPvpRankUser = new Dictionary<COptionControl.e_PvpRankWeek, Dictionary<e_ArenaRank, cPvpRank>>();
	//랭킹 리스트
	private Dictionary<COptionControl.e_PvpRankWeek, Dictionary<e_ArenaRank, Dictionary<int, cPvpRank>>> m_dicPvpRank = new Dictionary<COptionControl.e_PvpRankWeek, Dictionary<e_ArenaRank, Dictionary<int, cPvpRank>>>();
	//전송 제한
	private Dictionary<COptionControl.e_PvpRankWeek, Dictionary<e_ArenaRank, float>> m_dicRefreshTime = new Dictionary<COptionControl.e_PvpRankWeek, Dictionary<e_ArenaRank, float>>();

	/// <summary>
	/// Server PvP date plus four days, set only by the PVPDATE section of ResponseChaosInfo; until
	/// then it holds DateTime's default, so the reset check sees a negative remaining time.
	/// </summary>
	private DateTime m_dtResetDate;

	//--------------------------------------------------------------------------
	// 함수
	//--------------------------------------------------------------------------
	//게임매니저 얻기
	public CManager Manager(CManager.EManagerID eManagerID)
	{
		// Without a CGamePlay singleton there is nothing to ask, so null is returned; otherwise
		// the lookup is passed to that singleton.
		if(CSingletonMono<CGamePlay>.Instance == null)
		{
			return null;
		}
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Fills all three caches with an entry for every week from this_week to max and every arena
	/// rank from none to max, so lookups such as m_dicPvpRank[week][none] always find a key, and
	/// refresh times start at zero so the first Init sends a request.
	/// </summary>
	void Awake()
	{
		// Marks the object to survive scene loads.
		DontDestroyOnLoad(this);
		
		for(COptionControl.e_PvpRankWeek eWeek = COptionControl.e_PvpRankWeek.this_week; eWeek < COptionControl.e_PvpRankWeek.max; eWeek ++)
		{
			m_dicPvpRankUser.Add(eWeek, new Dictionary<e_ArenaRank, cPvpRank>());
			m_dicPvpRank.Add(eWeek, new Dictionary<e_ArenaRank, Dictionary<int, cPvpRank>>());
			m_dicRefreshTime.Add(eWeek, new Dictionary<e_ArenaRank, float>());

			for(e_ArenaRank eJob = e_ArenaRank.none; eJob < e_ArenaRank.max; eJob ++)
			{
				m_dicPvpRankUser[eWeek].Add(eJob, new cPvpRank());
				m_dicPvpRank[eWeek].Add(eJob, new Dictionary<int, cPvpRank>());

				m_dicRefreshTime[eWeek].Add(eJob, 0f);
			}
		}
	}

	// Use this for initialization
	void Start () 
	{	
	}

	/// <summary>
	/// Response handlers use this reference to close popups and find child UIs, so it has to be set
	/// before any reply comes back.
	/// </summary>
	public void SetUI(CUI pUI)
	{
		m_CUI = pUI;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Runs the reset and charge checks once per frame call; UpdatePlayTime throttles them
		// itself.
		UpdatePlayTime();
	}

	//--------------------------------------------------------------------------
	// 결투장랭킹 인터페이스
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	// 결투 갱신 시간
	//--------------------------------------------------------------------------
	void UpdatePlayTime(bool bForce = false)
	{
		//결투 리셋
		if(m_fUpdatePlayTime < Time.unscaledTime || bForce == true)
		{
			// Uses unscaled time, so a zero timeScale does not stop the checks. Example: a run at
			// 12.3 s skips every frame until 13.3 s.
			m_fUpdatePlayTime = Time.unscaledTime + 1.0f;

			// Only the own user's chaos info is checked; nothing below runs unless iPvpKey is
			// above zero.
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

			//결투키가 있을때(대결할 수 있을때)
			if(pUserInfo.pChaosInfo.iPvpKey > 0)
			{
				// Remaining time until the league reset; zero or less means it has passed.
				// Example: a reset at 10:00:00 with server time 10:00:05 gives -5 seconds.
				TimeSpan tTime = m_dtResetDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();
				// Remaining time until the charge date that ResponseChaosReset and the PVPTEAM
				// section store.
				TimeSpan tChargeTime = CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.dtChargeDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();

				//결투키 리셋시간
				if(tTime.TotalSeconds <= 0f && m_fUpdatePvpLeagueResetTime < Time.unscaledTime)
				{
					// The reset stays past due until a reply moves m_dtResetDate forward, so
					// repeat requests are held back for 60 seconds.
					m_fUpdatePvpLeagueResetTime = Time.unscaledTime+60f;

					// Passes 30015 as the process number in place of the default 30005, then asks
					// for the reward as well.
					CSingletonMono<ChaosRankManager>.newInstance.RequestChaosInfo(30015);
					CSingletonMono<ChaosRankManager>.newInstance.RequestChaosReward();

                }

				//욕망의동굴 충전 시간
				if (tChargeTime.TotalSeconds <= 0f && m_fUpdatePvpChargeResetTime < Time.unscaledTime)
				{
					// A 10-second gap keeps a past-due charge date from sending a count reset
					// every second.
					m_fUpdatePvpChargeResetTime = Time.unscaledTime + 10.0f;

					CSingletonMono<ChaosRankManager>.newInstance.RequestChaosReset();
				}
			}
		}
	}

	/// <summary>
	/// Posts the chaoscountreset command for the own user sequence; the reply goes to
	/// ResponseChaosReset.
	/// </summary>
	public void RequestChaosReset()
	{
		WWWForm pWWWForm = new WWWForm();

		pWWWForm.AddField("cmd", "chaoscountreset");
		pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

		// The web manager's coroutine sends the form, so the callback runs in a later frame.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseChaosReset, false, 30002));
	}
	/// <summary>
	/// The reply is read as an array of arrays of row objects.
	/// </summary>
	private void ResponseChaosReset(string data)
	{
		// Each row overwrites iResult, so the UI refresh after the loops depends on the last row's
		// code.
		JSONNode njson = JSON.Parse(data);
		int iResult = 0;

		//서버리셋
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		for(int a=0; a<njson.Count; a++)
		{
			for(int idx=0; idx<njson[a].Count; idx++)
			{
				iResult = int.Parse(njson[a][idx]["iResultCode"]);
				// Only rows with result code 1 update the counts; their dtResetDate becomes the
				// charge date UpdatePlayTime compares against.
				if(iResult == 1)
				{
					pUserInfo.pChaosInfo.iPvpCount = int.Parse(njson[a][idx]["iPvpCount"]);
					pUserInfo.pChaosInfo.iPvpMaxCount = int.Parse(njson[a][idx]["iPvpMaxCount"]);
					pUserInfo.pChaosInfo.lPvpCountDateKey = long.Parse(njson[a][idx]["lPvpCountDateKey"]);
					pUserInfo.pChaosInfo.iBattleCount = int.Parse(njson[a][idx]["iPvpBattle"]);
					pUserInfo.pChaosInfo.btRefresh = byte.Parse(njson[a][idx]["btRefresh"]);
					pUserInfo.pChaosInfo.dtChargeDate = DateTime.Parse(njson[a][idx]["dtResetDate"]);
				}
			}
		}

		// Redraws the match UI only when the final result code is 1 and that child UI is found.
		if(iResult == 1)
		{
			CChildChaosMatchUI pChaosMatch = (CChildChaosMatchUI)m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
			if(pChaosMatch != null)
			{
				pChaosMatch.ResetDisplay();
			}
		}
	}

	//--------------------------------------------------------------------------
	// 결투 욕망의 동굴 보상 수령
	//--------------------------------------------------------------------------
	public void RequestChaosReward()
	{
		WWWForm pWWWForm = new WWWForm();

		pWWWForm.AddField("cmd", "chaosreward");
		pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseChaosReward, false, 30003));
	}
	private void ResponseChaosReward(string data)
	{
	}	

	//--------------------------------------------------------------------------
	// 결투 정보 요청
	//--------------------------------------------------------------------------
	public void RequestChaosInfo(int iProcessNum = 30005)
	{
		// User control that holds cached CUser objects, including enemies.
		CUserControl pUControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL) as CUserControl;

		WWWForm pWWWForm = new WWWForm();

		pWWWForm.AddField("cmd", "chaosmatch");
		pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

		//전에 적이 봇이면 봇으로 다시요청
		byte bBot = 0;
		// Sends bot as 1 when the stored enemy sequence does not resolve to a cached user, and 0
		// when it does.
		CUser pEnemy = pUControl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq);
		if (pEnemy == null)
		{
			bBot = 1;
		}

		pWWWForm.AddField("bot", bBot);

		// The empty popup appears only when no title UI singleton exists; ResponseChaosInfo closes
		// it on arrival.
		if (CSingletonMono<CTitleUI>.Instance == null)
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
		}

		// Reply handling is in ResponseChaosInfo; iProcessNum goes to the web sender unchanged.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseChaosInfo, false, iProcessNum));
	}
	private void ResponseChaosInfo(string data)
	{
		// Closes the waiting popup before parsing.
		m_CUI.EH_btn_popup_empty();

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Chaos info is reset first, and the sections below then refill it from this reply.
		pUserInfo.pChaosInfo.Reset();

		// The recent-enemy list is emptied so the ENEMYLIST rows rebuild it from this reply alone.
		CSingletonMono<ChaosRankManager>.newInstance.ClearMatchEnemy();

		// Captured after Reset and compared after the loop with the value the ENEMYINFO section
		// sets, to detect an enemy change.
		long lTmpEnemySeq = pUserInfo.pChaosInfo.lEnemySeq;

		CUserControl pUserControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL) as CUserControl;

		JSONNode njson = JSON.Parse(data);
		for (int a = 0; a < njson.Count; a++)
		{
			for (int idx = 0; idx < njson[a].Count; idx++)
			{
				// Each row names its section; rows with any other section value are ignored.
				switch ((string)njson[a][idx]["strSection"])
				{
					case "PVPDATE":		//pvpkey, 날짜
						// The PvP key gates the checks in UpdatePlayTime.
						pUserInfo.pChaosInfo.iPvpKey = int.Parse(njson[a][idx]["iPvpKey"]);
						pUserInfo.pChaosInfo.dtResetDate = DateTime.Parse(njson[a][idx]["dtPvpDate"]);
						m_dtResetDate = pUserInfo.pChaosInfo.dtResetDate;

						// The league reset check is due four days after the server's PvP date.
						// Example: a dtPvpDate of day 1 00:00 makes it due at day 5 00:00.
						m_dtResetDate = m_dtResetDate.AddDays(4f);
						break;

					case "PVPINFO":		//요약정보
						// Summary values replace those cleared by Reset.
						pUserInfo.pChaosInfo.iPoint = int.Parse(njson[a][idx]["iPoint"]);
						pUserInfo.pChaosInfo.iPvpWin = int.Parse(njson[a][idx]["iPvpWin"]);
						pUserInfo.pChaosInfo.iPvpLose = int.Parse(njson[a][idx]["iPvpLose"]);
						pUserInfo.pChaosInfo.iWinStreak = int.Parse(njson[a][idx]["iWinStreak"]);
						pUserInfo.pChaosInfo.iRank = int.Parse(njson[a][idx]["iRank"]);
						pUserInfo.pChaosInfo.iUserCount = int.Parse(njson[a][idx]["iTotalUser"]);
						pUserInfo.pChaosInfo.btBotCount = byte.Parse(njson[a][idx]["btBotCount"]);
						pUserInfo.pChaosInfo.btBotLevel = byte.Parse(njson[a][idx]["btBotLevel"]);

						break;

					case "PVPTEAM":		//내팀
						// The same count fields as ResponseChaosReset, including the charge date.
						pUserInfo.pChaosInfo.iPvpCount = int.Parse(njson[a][idx]["iPvpCount"]);
						pUserInfo.pChaosInfo.iPvpMaxCount = int.Parse(njson[a][idx]["iPvpMaxCount"]);
						pUserInfo.pChaosInfo.lPvpCountDateKey = long.Parse(njson[a][idx]["lPvpCountDateKey"]);
						pUserInfo.pChaosInfo.iBattleCount = int.Parse(njson[a][idx]["iPvpBattle"]);
						pUserInfo.pChaosInfo.btRefresh = byte.Parse(njson[a][idx]["btRefresh"]);
						pUserInfo.pChaosInfo.dtChargeDate = DateTime.Parse(njson[a][idx]["dtResetDate"]);

						// Ten slot values give slot positions 0 to 9; a value of 99 adds no
						// character.
						int iTSlot1 = int.Parse(njson[a][idx]["btSlot1"]);
						int iTSlot2 = int.Parse(njson[a][idx]["btSlot2"]);
						int iTSlot3 = int.Parse(njson[a][idx]["btSlot3"]);
						int iTSlot4 = int.Parse(njson[a][idx]["btSlot4"]);
						int iTSlot5 = int.Parse(njson[a][idx]["btSlot5"]);
						int iTSlot6 = int.Parse(njson[a][idx]["btSlot6"]);
						int iTSlot7 = int.Parse(njson[a][idx]["btSlot7"]);
						int iTSlot8 = int.Parse(njson[a][idx]["btSlot8"]);
						int iTSlot9 = int.Parse(njson[a][idx]["btSlot9"]);
						int iTSlot10 = int.Parse(njson[a][idx]["btSlot10"]);

						// The own chaos team is reset so it holds only the slots of this reply.
						cTeamInfo pTeam = pUserInfo.GetTeam(e_TeamType.chaos, false);
						pTeam.Reset();

						// Example: slot values 5, 99 and 12 in the first three slots add
						// characters 5 and 12 at positions 0 and 2 only.
						if (iTSlot1 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(0, iTSlot1, 0));
						}

						if (iTSlot2 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(1, iTSlot2, 0));
						}

						if (iTSlot3 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(2, iTSlot3, 0));
						}

						if (iTSlot4 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(3, iTSlot4, 0));
						}

						if (iTSlot5 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(4, iTSlot5, 0));
						}

						if (iTSlot6 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(5, iTSlot6, 0));
						}

						if (iTSlot7 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(6, iTSlot7, 0));
						}

						if (iTSlot8 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(7, iTSlot8, 0));
						}

						if (iTSlot9 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(8, iTSlot9, 0));
						}

						if (iTSlot10 != 99)
						{
							pTeam.AddTeamCharacter(new cTeamCharacter(9, iTSlot10, 0));
						}
						break;

					case "CHARINFO":	//상세 캐릭터 정보(스킬, 장비 제외)
						// Rows are matched to existing entries by character index, so a repeated
						// index updates one entry rather than adding a second.
						int iCharacterIndex = int.Parse(njson[a][idx]["iCharacterIndex"]);

						cPVPChar pPVPchar = pUserInfo.GetPVPChar(iCharacterIndex);
						if (pPVPchar == null)
						{
							pPVPchar = new cPVPChar();
							pUserInfo.lstPVPChar.Add(pPVPchar);
						}
						pPVPchar.iCharacterIndex = iCharacterIndex;
						pPVPchar.iSkinIndex = int.Parse(njson[a][idx]["iSkinIndex"]);
						pPVPchar.btGrade = byte.Parse(njson[a][idx]["btGrade"]);
						pPVPchar.btMastery = byte.Parse(njson[a][idx]["btMastery"]);
						pPVPchar.btMasterRank = byte.Parse(njson[a][idx]["btMasterRank"]);
						// Attack, defence and HP come as decimal strings and are parsed into
						// BigInteger.
						pPVPchar.biAttack = new BigInteger((string)njson[a][idx]["biAttack"]);
						pPVPchar.biDefence = new BigInteger((string)njson[a][idx]["biDefence"]);
						pPVPchar.biMaxHP = new BigInteger((string)njson[a][idx]["biMaxHP"]);
						pPVPchar.iCriticalPercent = int.Parse(njson[a][idx]["iCriticalPercent"]);
						pPVPchar.iCriticalAttack = int.Parse(njson[a][idx]["iCriticalAttack"]);
						pPVPchar.iAttackSpeed = int.Parse(njson[a][idx]["iAttackSpeed"]);
						pPVPchar.iMoveSpeed = int.Parse(njson[a][idx]["iMoveSpeed"]);
						pPVPchar.iDefencePenetrate = int.Parse(njson[a][idx]["iDefencePenetrate"]);
						pPVPchar.iDefenceMastery = int.Parse(njson[a][idx]["iDefenceMastery"]);
						pPVPchar.btSkill1 = byte.Parse(njson[a][idx]["btSkill1"]);
						pPVPchar.btSkill2 = byte.Parse(njson[a][idx]["btSkill2"]);
						pPVPchar.btSkill5 = byte.Parse(njson[a][idx]["btSkill5"]);
						pPVPchar.btSkill11 = byte.Parse(njson[a][idx]["btSkill11"]);
						pPVPchar.btSkill21 = byte.Parse(njson[a][idx]["btSkill21"]);
						pPVPchar.btSkill25 = byte.Parse(njson[a][idx]["btSkill25"]);
						break;

					case "ITEMINFO":
						// Stores the item count the server reports for that item index.
						int iItemIndex = int.Parse(njson[a][idx]["iItemIndex"]);
						int iItemCount = int.Parse(njson[a][idx]["iItemCount"]);

						pUserInfo.SetItemCount(iItemIndex, iItemCount);
						break;

					case "ENEMYINFO":
						// Creates and registers a CUser for the enemy when the user control has
						// none, then fills its name and emblem.
						long lEnemy = long.Parse(njson[a][idx]["lUserSeq"]);
						CUser pEnemyInfo = pUserControl.GetUser(lEnemy);
						if (pEnemyInfo == null)
						{
							pEnemyInfo = new CUser();
							pEnemyInfo.lUserSeq = lEnemy;
							pUserControl.AddUser(pEnemyInfo);
						}
						pEnemyInfo.pUserInfo.strName = njson[a][idx]["strNick"];
						pEnemyInfo.pUserInfo.iEmblem = int.Parse(njson[a][idx]["iEmblem"]);
						pEnemyInfo.pUserInfo.btPVPTeam = 1;
						pEnemyInfo.eFriendType = CUser.e_FriendType.none;

						// Records this user as the current enemy; iEnemyPvpKey copies the own PvP
						// key as it stands at this row, so it depends on PVPDATE having come
						// earlier in the reply.
						CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq = lEnemy;
						CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iEnemyPvpKey = pUserInfo.pChaosInfo.iPvpKey;
						break;

					case "ENEMYTEAM":
						// The enemy user is created here as well if ENEMYINFO has not added it
						// yet, so row order between these sections does not matter for creation.
						long lEnemyTeam = long.Parse(njson[a][idx]["lUserSeq"]);
						CUser pEnemyTeam = pUserControl.GetUser(lEnemyTeam);
						if (pEnemyTeam == null)
						{
							pEnemyTeam = new CUser();
							pEnemyTeam.lUserSeq = lEnemyTeam;
							pUserControl.AddUser(pEnemyTeam);
						}

						int iESlot1 = int.Parse(njson[a][idx]["btSlot1"]);
						int iESlot2 = int.Parse(njson[a][idx]["btSlot2"]);
						int iESlot3 = int.Parse(njson[a][idx]["btSlot3"]);
						int iESlot4 = int.Parse(njson[a][idx]["btSlot4"]);
						int iESlot5 = int.Parse(njson[a][idx]["btSlot5"]);
						int iESlot6 = int.Parse(njson[a][idx]["btSlot6"]);
						int iESlot7 = int.Parse(njson[a][idx]["btSlot7"]);
						int iESlot8 = int.Parse(njson[a][idx]["btSlot8"]);
						int iESlot9 = int.Parse(njson[a][idx]["btSlot9"]);
						int iESlot10 = int.Parse(njson[a][idx]["btSlot10"]);

						// The enemy's point total is stored on the own chaos info, not on the
						// enemy user.
						pUserInfo.pChaosInfo.iEnemyPoint = int.Parse(njson[a][idx]["iEnemyPoint"]);

						// The enemy's chaos team is reset and rebuilt from the ten slots, skipping
						// values of 99 as with the own team.
						cTeamInfo pTeamInfo = pEnemyTeam.pUserInfo.GetTeam(e_TeamType.chaos, false);
						pTeamInfo.Reset();

						// The arena rank byte is cast straight to the enum.
						pEnemyTeam.pUserInfo.eArenaRank = (e_ArenaRank)byte.Parse(njson[a][idx]["btArenaRank"]);
						
						if (iESlot1 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(0, iESlot1, 0));
						}

						if (iESlot2 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(1, iESlot2, 0));
						}

						if (iESlot3 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(2, iESlot3, 0));
						}

						if (iESlot4 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(3, iESlot4, 0));
						}

						if (iESlot5 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(4, iESlot5, 0));
						}

						if (iESlot6 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(5, iESlot6, 0));
						}

						if (iESlot7 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(6, iESlot7, 0));
						}

						if (iESlot8 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(7, iESlot8, 0));
						}

						if (iESlot9 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(8, iESlot9, 0));
						}

						if (iESlot10 != 99)
						{
							pTeamInfo.AddTeamCharacter(new cTeamCharacter(9, iESlot10, 0));
						}

						break;

					case "ENEMYCHARACTER":
						// Enemy characters are flagged as bots, and their stats go into the bot
						// fields of pPlayerInfo rather than the character's own stats.
						long lEnemyChar = long.Parse(njson[a][idx]["lUserSeq"]);
						CUser pEnemyChar = pUserControl.GetUser(lEnemyChar);
						if (pEnemyChar == null)
						{
							pEnemyChar = new CUser();
							pEnemyChar.lUserSeq = lEnemyChar;
							pUserControl.AddUser(pEnemyChar);
						}
						bool isCreateEChar = false;
						int iECharacterIndex = int.Parse(njson[a][idx]["iCharacterIndex"]);

						// Looks the character up with a second argument of 0; isCreateEChar
						// records whether it had to be created.
						CCharacter pECharacter = pEnemyChar.pUserInfo.GetCharacter(iECharacterIndex, 0);
						if (pECharacter == null)
						{
							pECharacter = new CCharacter();
							isCreateEChar = true;
						}
						pECharacter.pPlayerInfo.bBot = true;

						pECharacter.iCharacterIndex = iECharacterIndex;
						pECharacter.iSkin = int.Parse(njson[a][idx]["iSkinIndex"]);
						pECharacter.btGrade = byte.Parse(njson[a][idx]["btGrade"]);
						pECharacter.btMastery = byte.Parse(njson[a][idx]["btMastery"]);
						pECharacter.btMasterRank = byte.Parse(njson[a][idx]["btMasterRank"]);
						pECharacter.pPlayerInfo.biBotAttack = new BigInteger((string)njson[a][idx]["biAttack"]);
						pECharacter.pPlayerInfo.biBotDefence = new BigInteger((string)njson[a][idx]["biDefence"]);
						pECharacter.pPlayerInfo.biBotMaxHP = new BigInteger((string)njson[a][idx]["biMaxHP"]);
						pECharacter.pPlayerInfo.iBotCriticalPercent = int.Parse(njson[a][idx]["iCriticalPercent"]);
						pECharacter.pPlayerInfo.iBotCriticalAttack = int.Parse(njson[a][idx]["iCriticalAttack"]);
						pECharacter.pPlayerInfo.iBotAttackSpeed = int.Parse(njson[a][idx]["iAttackSpeed"]);
						pECharacter.pPlayerInfo.iBotMoveSpeed = int.Parse(njson[a][idx]["iMoveSpeed"]);
						pECharacter.pPlayerInfo.iBotDefencePenetrate = int.Parse(njson[a][idx]["iDefencePenetrate"]);
						pECharacter.pPlayerInfo.iBotDefenceMastery = int.Parse(njson[a][idx]["iDefenceMastery"]);

						// Skill values go to slots 1, 2, 5, 11, 21 and 25, matching the btSkill
						// field names.
						pECharacter.SetSkillPowerAtSlot(1, byte.Parse(njson[a][idx]["btSkill1"]));
						pECharacter.SetSkillPowerAtSlot(2, byte.Parse(njson[a][idx]["btSkill2"]));
						pECharacter.SetSkillPowerAtSlot(5, byte.Parse(njson[a][idx]["btSkill5"]));
						pECharacter.SetSkillPowerAtSlot(11, byte.Parse(njson[a][idx]["btSkill11"]));
						pECharacter.SetSkillPowerAtSlot(21, byte.Parse(njson[a][idx]["btSkill21"]));
						pECharacter.SetSkillPowerAtSlot(25, byte.Parse(njson[a][idx]["btSkill25"]));

						// A new character is added only after all its fields are set; an existing
						// one has already been updated in place.
						if (isCreateEChar)
						{
							pEnemyChar.pUserInfo.AddCharacter(pECharacter);
						}
						break;

					case "COMMENT":
						// Comments go through AddPvpComment, which skips an lIndex already stored,
						// so comments build up across replies.
						stPvpComment sPComm;
						sPComm = new stPvpComment();
						sPComm.lIndex = long.Parse(njson[a][idx]["lIndex"]);
						sPComm.lUserSeq = long.Parse(njson[a][idx]["lUserSeq"]);
						sPComm.strNick = njson[a][idx]["strNick"];
						sPComm.strComment = njson[a][idx]["strComment"];

						CSingletonMono<ChaosRankManager>.newInstance.AddPvpComment(sPComm);
						break;

					case "ENEMYLIST":
						// Each ENEMYLIST row adds one sequence to the recent-enemy list, which
						// holds at most ten.
						long lMatch = long.Parse(njson[a][idx]["lEnemySeq"]);
						CSingletonMono<ChaosRankManager>.newInstance.AddMatchEnemy(lMatch);
						break;

				}
			}
		}

		// When the enemy changed, the old enemy user is removed, and slots of the new enemy's team
		// whose character has no loaded CCharacter are dropped. Example: if slot 3 names character
		// 7 and no ENEMYCHARACTER row for 7 came, slot 3 is removed.
		if (lTmpEnemySeq != pUserInfo.pChaosInfo.lEnemySeq)
		{
			pUserControl.RemoveUser(lTmpEnemySeq);

			CUser pEnemy = pUserControl.GetUser(pUserInfo.pChaosInfo.lEnemySeq);
			if (pEnemy != null)
			{
				cTeamInfo pEnemyTeam = pEnemy.pUserInfo.GetTeam(e_TeamType.chaos, false);
				// Slot keys are bytes 0 to 9, matching the positions used in the team parsing.
				for (byte bSlotNum = 0; bSlotNum < 10; bSlotNum++)
				{
					if (pEnemyTeam.dicTeamCharacter.ContainsKey(bSlotNum))
					{
						CCharacter pCharacter = pEnemy.pUserInfo.GetCharacter(pEnemyTeam.dicTeamCharacter[bSlotNum].iCharacterIndex, 0);
						if (pCharacter == null)
						{
							pEnemyTeam.RemoveTeamSlot(bSlotNum);
						}
					}
				}
			}
		}

		// Redraws the match UI when it is open.
		CChildChaosMatchUI pChaosMatch = (CChildChaosMatchUI)m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
		if (pChaosMatch != null)
		{
			pChaosMatch.ResetDisplay();
		}

		//오토이고 서버에서 보상재화가 도착했으면 결과보여줌
		CChildResultUI pResult = (CChildResultUI)m_CUI.GetChildUI(CChildUI.EChildID.result);
		// The result UI, when open, updates its PvP points and shows its automatic popup.
		if (pResult != null)
		{
			pResult.SetPVPPointSet();
			pResult.ResultAutoPopup();
		}
	}

	//--------------------------------------------------------------------------
	// 결투 랭킹 전체 초기화
	//--------------------------------------------------------------------------
	public void Init()
	{
		// Requests the ranking for the week chosen in the options; within 60 seconds of the last
		// request for that week the match UI just redraws from the cache.
		COptionControl pOption = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;

		//제한리프레쉬
		if (Time.unscaledTime < m_dicRefreshTime[pOption.ePvpRankWeek][e_ArenaRank.none])
		{
			CChildChaosMatchUI pSmall = (CChildChaosMatchUI)m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
			if (pSmall != null)
			{
				pSmall.ResetPvpRank();
			}
			return;
		}

		//갱신 리프레쉬 
		m_dicRefreshTime[pOption.ePvpRankWeek][e_ArenaRank.none] = Time.unscaledTime + 60.0f;

		// Stores the week and arena rank so ResponseChaosRank and the detail requests write into
		// the slot this request asked for.
		m_ePvpRankWeek = pOption.ePvpRankWeek;
		m_eArenaRank = e_ArenaRank.none;

		WWWForm pWWWForm = new WWWForm();

		pWWWForm.AddField("cmd", "chaosrank");
		pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		// The enums are sent as their numeric byte values.
		pWWWForm.AddField("week", ((byte)m_ePvpRankWeek).ToString());
		pWWWForm.AddField("arenarank", ((byte)m_eArenaRank).ToString());

		// Uses process number 30006; the popup opened next is closed in ResponseChaosRank.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseChaosRank, false, 30006));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	//--------------------------------------------------------------------------
	// 결투 코멘트 추가
	//--------------------------------------------------------------------------
	public void AddPvpComment(stPvpComment sComment)
	{
		// A linear scan keeps lIndex unique: a comment whose index is already stored is dropped,
		// and no code in this class removes comments.
		bool isAdd = false;
		for (int i = 0; i < m_lstPvpComment.Count; i++)
		{
			if (m_lstPvpComment[i].lIndex == sComment.lIndex)
			{
				isAdd = true;
				break;
			}
		}
		if (isAdd == false)
		{
			m_lstPvpComment.Add(sComment);
		}
	}

	/// <summary>
	/// The cached dictionary is updated in place, not cleared, so keys past the last RANK row of
	/// this reply keep their earlier entries.
	/// </summary>
	private void ResponseChaosRank(string data)
	{
		m_CUI.EH_btn_popup_empty();

		// After closing the popup, an empty reply leaves every cache unchanged.
		if (data == null || data == string.Empty)
			return;

		Dictionary<int, cPvpRank> dicPvpRank = m_dicPvpRank[m_ePvpRankWeek][e_ArenaRank.none];
		CUserInfo pMyInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		JSONNode njson = JSON.Parse(data);
		// Rank keys come from row order, not from a server field. Example: the third RANK row
		// becomes key 3 with iRank 3.
		int iRankCnt = 1;
		for (int a = 0; a < njson.Count; a++)
		{
			for (int idx = 0; idx < njson[a].Count; idx++)
			{
				switch ((string)njson[a][idx]["strSection"])
				{
					case "RANK":		//랭킹정보
						cPvpRank pPvpRank = null;
						if (dicPvpRank.ContainsKey(iRankCnt))
						{
							pPvpRank = dicPvpRank[iRankCnt];
						}
						if (pPvpRank == null)
						{
							pPvpRank = new cPvpRank();
						}
						pPvpRank.lUserSeq = long.Parse(njson[a][idx]["lUserSeq"]);
						pPvpRank.iPoint = int.Parse(njson[a][idx]["iPoint"]);
						pPvpRank.iRank = iRankCnt;
						// Clearing bDataLoad makes RequestPvpDetail fetch details for this entry
						// again.
						pPvpRank.bDataLoad = false;

						if (dicPvpRank.ContainsKey(pPvpRank.iRank))
						{
							dicPvpRank[pPvpRank.iRank] = pPvpRank;
						}
						else
						{
							dicPvpRank.Add(pPvpRank.iRank, pPvpRank);
						}

						// The own row updates chaos info only when the this_week ranking is shown.
						if (CSingleton<CClient>.Instance.pUser.lUserSeq == pPvpRank.lUserSeq && m_ePvpRankWeek == COptionControl.e_PvpRankWeek.this_week)
						{
							CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iRank = pPvpRank.iRank;
							CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iPoint = pPvpRank.iPoint;
						}

						iRankCnt++;
						break;

					case "USER":		//내랭킹정보
						// The entry always exists, because Awake creates it; its fields are
						// overwritten.
						cPvpRank pPvpUser = m_dicPvpRankUser[m_ePvpRankWeek][e_ArenaRank.none];
						if (pPvpUser == null)
						{
							pPvpUser = new cPvpRank();
						}
						pPvpUser.iPoint = int.Parse(njson[a][idx]["iPoint"]);
						pPvpUser.iRank = int.Parse(njson[a][idx]["iRank"]);
						pPvpUser.iTotalUser = int.Parse(njson[a][idx]["iTotalUser"]);
						pPvpUser.strNick = pMyInfo.strName;
						// Falls back to "player" plus the user sequence when the name is empty or
						// the literal text null. Example: sequence 123 gives player123.
						if (string.IsNullOrEmpty(pPvpUser.strNick) || pPvpUser.strNick == "null")
							pPvpUser.strNick = "player" + CSingleton<CClient>.Instance.pUser.lUserSeq;
						pPvpUser.strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
						m_dicPvpRankUser[m_ePvpRankWeek][e_ArenaRank.none] = pPvpUser;
						break;
				}
			}
		}

		// Redraws the ranking from the updated cache before the details are fetched.
		CChildChaosMatchUI pSmall = (CChildChaosMatchUI)m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
		if (pSmall != null)
		{
			pSmall.ResetPvpRank();
		}

		//유저 정보 받기
		RequestPvpDetail();
	}

	//--------------------------------------------------------------------------
	// 결투 랭킹 유저 세부정보 요청
	//--------------------------------------------------------------------------
	private void RequestPvpDetail()
	{
		// Collects at most ten entries whose details are not loaded, flagging each as loaded
		// before sending, so each call takes new entries; with none left no request is sent and
		// the chain with ResponseChaosDetail stops. Example: 25 unloaded rankers lead to requests
		// of 10, 10 and 5.
		Dictionary<int, cPvpRank> dicPvpRank = m_dicPvpRank[m_ePvpRankWeek][e_ArenaRank.none];

		int iUserCount = 0;
		List<long> lstUserSeq = new List<long>();

		foreach (int iTKey in dicPvpRank.Keys)
		{
			if (dicPvpRank[iTKey].bDataLoad == false)
			{
				lstUserSeq.Add(dicPvpRank[iTKey].lUserSeq);
				dicPvpRank[iTKey].bDataLoad = true;
				iUserCount++;
			}
			if (iUserCount == 10)
			{
				break;
			}
		}

		if (lstUserSeq.Count > 0)
		{
			WWWForm pWWWForm = new WWWForm();

			pWWWForm.AddField("cmd", "chaosrankerinfo");
			for (int idx = 0; idx < lstUserSeq.Count; idx++)
			{
				// Sequences are sent as userseq1, userseq2 and so on, numbered from 1.
				pWWWForm.AddField("userseq" + (idx + 1), lstUserSeq[idx].ToString());
			}

			// Uses process number 30007, and a popup shows while the batch is pending.
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseChaosDetail, false, 30007));
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
		}
	}
	private void ResponseChaosDetail(string data)
	{
		// Closes the waiting popup opened by RequestPvpDetail.
		m_CUI.EH_btn_popup_empty();

		Dictionary<int, cPvpRank> dicPvpRank = m_dicPvpRank[m_ePvpRankWeek][e_ArenaRank.none];

		JSONNode njson = JSON.Parse(data);
		for (int a = 0; a < njson.Count; a++)
		{
			for (int idx = 0; idx < njson[a].Count; idx++)
			{
				switch ((string)njson[a][idx]["strSection"])
				{
					case "RANKER":      //랭커 기본 정보
						long lUserSeq = long.Parse((string)njson[a][idx]["lUserSeq"]);
						// A result of 0 means the user is not in the cached ranking, since rank
						// keys start at 1, and the row is skipped.
						int iRank = GetPvpRankUser(lUserSeq);

						if (iRank > 0)
						{
							dicPvpRank[iRank].strNick = (string)njson[a][idx]["strNick"];
							// Uses the same player fallback for empty or null names as the own
							// entry.
							if (string.IsNullOrEmpty(dicPvpRank[iRank].strNick) || dicPvpRank[iRank].strNick == "null")
								dicPvpRank[iRank].strNick = "player" + dicPvpRank[iRank].lUserSeq;
							dicPvpRank[iRank].strCountry = (string)njson[a][idx]["strCountry"];
							dicPvpRank[iRank].iEmblem = int.Parse((string)njson[a][idx]["iEmblem"]);
						}
						break;

					case "TEAM":
						long lUserTeamSeq = long.Parse((string)njson[a][idx]["lUserSeq"]);
						int iRankTeam = GetPvpRankUser(lUserTeamSeq);
						if (iRankTeam > 0)
						{
							dicPvpRank[iRankTeam].eArenaRank = (e_ArenaRank)byte.Parse((string)njson[a][idx]["btArenaRank"]);
							// Every slot value, 99 included, is passed to AddCharacter at
							// positions 0 to 9.
							dicPvpRank[iRankTeam].AddCharacter(0, int.Parse(njson[a][idx]["btSlot1"]));
							dicPvpRank[iRankTeam].AddCharacter(1, int.Parse(njson[a][idx]["btSlot2"]));
							dicPvpRank[iRankTeam].AddCharacter(2, int.Parse(njson[a][idx]["btSlot3"]));
							dicPvpRank[iRankTeam].AddCharacter(3, int.Parse(njson[a][idx]["btSlot4"]));
							dicPvpRank[iRankTeam].AddCharacter(4, int.Parse(njson[a][idx]["btSlot5"]));
							dicPvpRank[iRankTeam].AddCharacter(5, int.Parse(njson[a][idx]["btSlot6"]));
							dicPvpRank[iRankTeam].AddCharacter(6, int.Parse(njson[a][idx]["btSlot7"]));
							dicPvpRank[iRankTeam].AddCharacter(7, int.Parse(njson[a][idx]["btSlot8"]));
							dicPvpRank[iRankTeam].AddCharacter(8, int.Parse(njson[a][idx]["btSlot9"]));
							dicPvpRank[iRankTeam].AddCharacter(9, int.Parse(njson[a][idx]["btSlot10"]));
							// The load flag is set once a TEAM or GRADE row is applied, and also
							// when the ranker is requested, so a ranker with neither row is not
							// requested again.
							dicPvpRank[iRankTeam].bDataLoad = true;
						}
						break;

					case "GRADE":       //세부 캐릭터 정보
						long lUserGradeSeq = long.Parse((string)njson[a][idx]["lUserSeq"]);
						int iGradeRank = GetPvpRankUser(lUserGradeSeq);
						if (iGradeRank > 0)
						{
							// GRADE rows only update characters that a TEAM row has already added
							// for that ranker, in this reply or an earlier one.
							cPvpRank.cPvpChar pChar = dicPvpRank[iGradeRank].GetCharacter(int.Parse(njson[a][idx]["iCharacterIndex"]));
							if (pChar != null)
							{
								pChar.iSkin = int.Parse((string)njson[a][idx]["iSkinIndex"]);
								pChar.btGrade = byte.Parse(njson[a][idx]["btGrade"]);
								pChar.btMastery = byte.Parse(njson[a][idx]["btMastery"]);
								pChar.btMasterRank = byte.Parse(njson[a][idx]["btMasterRank"]);
								dicPvpRank[iGradeRank].bDataLoad = true;
							}
						}
						break;
				}
			}
		}

		CChildChaosMatchUI pSmall = (CChildChaosMatchUI)m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
		if (pSmall != null)
		{
			pSmall.ResetPvpRank();
		}
		// Calls back into RequestPvpDetail to fetch the next batch; the chain ends when no
		// unloaded entries remain.
		RequestPvpDetail();
	}

	//--------------------------------------------------------------------------
	// 결투 보상정보
	//--------------------------------------------------------------------------
	public void PvpRewardInfo()
	{
		// Within 60 seconds of the last request the match UI just redraws the reward view from the
		// cache.
		if (Time.unscaledTime < m_fRewardRefreshTime)
		{
			CChildChaosMatchUI pSmall = (CChildChaosMatchUI)m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
			if (pSmall != null)
			{
				pSmall.ResetRewardUI();
			}
			return;
		}
		m_fRewardRefreshTime = Time.unscaledTime + 60.0f;

		WWWForm pWWWForm = new WWWForm();

		pWWWForm.AddField("cmd", "chaosrewardinfo");
		pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

		// Shares process number 30006 with Init's ranking request.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseChaosRewardInfo, false, 30006));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}
	/// <summary>
	/// Only TOTAL rows are read, and they always update this_week's own summary, whatever week the
	/// options select.
	/// </summary>
	private void ResponseChaosRewardInfo(string data)
	{
		m_CUI.EH_btn_popup_empty();

		// An empty reply resets the reward UI through the CChildChaosMatchUI singleton rather than
		// through m_CUI.
		if (data == null || data == string.Empty)
		{
			CSingletonMono<CChildChaosMatchUI>.Instance.ResetRewardUI();
			return;
		}

		//랭킹 유저 정보
		Dictionary<int, cPvpRank> dicPvpRank = m_dicPvpRank[m_ePvpRankWeek][e_ArenaRank.none];
		CUserInfo pMyInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		JSONNode njson = JSON.Parse(data);
		for (int a = 0; a < njson.Count; a++)
		{
			for (int idx = 0; idx < njson[a].Count; idx++)
			{
				switch ((string)njson[a][idx]["strSection"])
				{
					case "TOTAL":
						// The entry always exists from Awake; its point, rank and total are
						// overwritten.
						cPvpRank pPvpUser = m_dicPvpRankUser[COptionControl.e_PvpRankWeek.this_week][e_ArenaRank.none];
						if (pPvpUser == null)
						{
							pPvpUser = new cPvpRank();
						}
						pPvpUser.iPoint = int.Parse(njson[a][idx]["iPoint"]);
						pPvpUser.iRank = int.Parse(njson[a][idx]["iRank"]);
						pPvpUser.iTotalUser = int.Parse(njson[a][idx]["iTotalUser"]);
						
						m_dicPvpRankUser[COptionControl.e_PvpRankWeek.this_week][e_ArenaRank.none] = pPvpUser;
						break;
				}
			}
		}

		// Redraws the reward view once the summary is stored.
		CChildChaosMatchUI pSmall = (CChildChaosMatchUI)m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
		if (pSmall != null)
		{
			pSmall.ResetRewardUI();
		}
	}

	//--------------------------------------------------------------------------
	// 결투 랭킹의 유저 인덱스 얻기
	//--------------------------------------------------------------------------
	private int GetPvpRankUser(long lUserSeq)
	{
		// Returns the key of the entry with this sequence, found by a linear scan of the selected
		// week's list, or 0 when none matches.
		Dictionary<int, cPvpRank> dicPvpRank = m_dicPvpRank[m_ePvpRankWeek][e_ArenaRank.none];
		int iIndex = 0;
		foreach (int iTKey in dicPvpRank.Keys)
		{
			if (dicPvpRank[iTKey].lUserSeq == lUserSeq)
			{
				iIndex = iTKey;
				break;
			}
		}

		return iIndex;
	}

	//--------------------------------------------------------------------------
	// 결투 코멘트 정렬
	//--------------------------------------------------------------------------
	public static int SortByOrder(stPvpComment a, stPvpComment b)
	{
		// Orders comments by descending lIndex. Example: a.lIndex 5 and b.lIndex 9 give 4, so b
		// sorts before a.
		return (int)(b.lIndex - a.lIndex);
	}

	//--------------------------------------------------------------------------
	// 결투 코멘트 얻기
	//--------------------------------------------------------------------------
	public List<stPvpComment> GetListComment()
	{
		// Sorts in place on every call and returns the list itself, so changes by callers change
		// this cache.
		m_lstPvpComment.Sort(SortByOrder);
		return m_lstPvpComment;
	}

	//--------------------------------------------------------------------------
	// 결투(일기장) 대전 초기화
	//--------------------------------------------------------------------------
	public void ClearMatchEnemy()
	{
		// Called when match info arrives, before the ENEMYLIST rows refill the list.
		m_lstMatchEnemy.Clear();
	}

	//--------------------------------------------------------------------------
	// 결투(일기장) 대전 체크
	//--------------------------------------------------------------------------
	public bool GetMatchEnemy(long lUserSeq)
	{
		// Tells whether the sequence is in the recent-enemy list, by linear scan.
		for (int idx = 0; idx < m_lstMatchEnemy.Count; idx++)
		{
			if (m_lstMatchEnemy[idx] == lUserSeq)
			{
				return true;
			}
		}
		return false;
	}
	
	//--------------------------------------------------------------------------
	// 결투(일기장) 대전 추가
	//--------------------------------------------------------------------------
	public void AddMatchEnemy(long lUserSeq)
	{
		// Keeps sequences unique and the list at ten at most by removing the oldest at index 0.
		// Example: an eleventh distinct sequence pushes out the first one added.
		bool isAdd = false;
		for (int idx = 0; idx < m_lstMatchEnemy.Count; idx++)
		{
			if (m_lstMatchEnemy[idx] == lUserSeq)
			{
				isAdd = true;
				break;
			}
		}

		if (isAdd == false)
		{
			m_lstMatchEnemy.Add(lUserSeq);
			if (m_lstMatchEnemy.Count > 10)
			{
				m_lstMatchEnemy.RemoveAt(0);
			}
		}
	}

	//--------------------------------------------------------------------------
	// 리프레쉬 타임 리셋
	//--------------------------------------------------------------------------
	public void ResetRefreshTime(COptionControl.e_PvpRankWeek ePvpRankWeek, e_ArenaRank eArenaRank)
	{
		// Zeroing the none slot for the given week lets the next Init for that week send a request
		// at once.
		m_dicRefreshTime[ePvpRankWeek][e_ArenaRank.none] = 0f;
	}
	//--------------------------------------------------------------------------
	// 시간리셋
	//--------------------------------------------------------------------------
	public void ResetRewardRefreshTime()
	{
		// Lets the next PvpRewardInfo call send a request instead of redrawing from the cache.
		m_fRewardRefreshTime = 0f;
	}

	//--------------------------------------------------------------------------
	// 랭킹 유저 얻기
	//--------------------------------------------------------------------------
	public cPvpRank GetUser()
	{
		// Returns the own summary for the week chosen in the options; it is never null, because
		// Awake creates each entry and the handlers only store non-null ones.
		COptionControl pOption = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
		return m_dicPvpRankUser[pOption.ePvpRankWeek][e_ArenaRank.none];
	}
	public cPvpRank GetUser(e_ArenaRank eArenaRank)
	{
		// Returns the own this_week summary, the slot ResponseChaosRewardInfo fills.
		return m_dicPvpRankUser[COptionControl.e_PvpRankWeek.this_week][e_ArenaRank.none];
	}
	//--------------------------------------------------------------------------
	// 랭킹 리스트 얻기
	//--------------------------------------------------------------------------
	public Dictionary<int, cPvpRank> GetPvpRank()
	{
		// Returns the cached ranking dictionary itself, keyed by rank from 1, for the week chosen
		// in the options.
		COptionControl pOption = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
		return m_dicPvpRank[pOption.ePvpRankWeek][e_ArenaRank.none];
	}

	/// <summary>
	/// 게임스타트시 시간 초기화 : 제한된 시간 지나있는거 리프레쉬한번
	/// </summary>
	public void ClearRefreshTime()
	{
		// Zeros every week and arena rank slot, though Init only reads the none slot.
		for (COptionControl.e_PvpRankWeek eWeek = COptionControl.e_PvpRankWeek.this_week; eWeek < COptionControl.e_PvpRankWeek.max; eWeek++)
		{
			for (e_ArenaRank eJob = e_ArenaRank.none; eJob < e_ArenaRank.max; eJob++)
			{
				m_dicRefreshTime[eWeek][eJob] = 0f;
			}
		}
	}
}
