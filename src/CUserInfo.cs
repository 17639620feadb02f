/*
 * Holds one player's saved game state: flags, counters, currencies, purchase records, dungeon and
 * tutorial progress, characters and pets. The constructor creates the per-dungeon save slots,
 * reward lists, tutorial lists and quest dictionaries in advance, so later code can index them
 * without adding keys first. Many private counters and currency values start at CDefine anti-cheat
 * constants instead of zero. The query methods walk lstCharacter and skip the azit character to
 * count or sum grade and mastery for arena rank and requirement checks. OnDestroy empties and then
 * drops the character list, so character queries must not run after it.
 */
using UnityEngine;
using ScottGarland;
using System.Collections.Generic;

public partial class CUserInfo
{
    private List<CItem> m_lstTempItem = new List<CItem>();
    public int iDateKey;
    public bool bNewArena;
    public bool bArenaRankKey;
    public byte btItemSell;
    public bool bChangeGuildRaidFile;
    public bool bFlagOpening;
    public bool bFlagReview;
    public bool bFlagRename;
    public bool bFlagSelect;
    public bool bFlagAdmob;
    public bool bCloudMigrate;
    public byte btLoginGroup;
    public byte btLoginReward;

    // core item
    public int iEquipPetIndex;
    /// <summary>
    /// Shared empty CItem kept as a placeholder for the core equipment slot.
    /// </summary>
    CItem pNullEquipCore = new CItem();
    // core item

    public int iCharacterIndex;
    public byte btPVPTeam;

    public int iMaxGoldDungeonRound;
    public int iMaxExpDungeonRound;
    public int iMaxIllusionDungeonRound;
    public bool bTodayAdsGameSpeed;

    public int iStageLoseCount;
    public long lStageLosePopupDateKey;
    public int iTotalPointChallenge;
    public int iTotalPointIllusion;
    public int iTotalPointBoss;

    public int iRelricSummonFree;

    public int iComicIndex;
    public int iNewRaidStageIndex;

    public bool bFirstShowPrivacyPanel;
    public bool bShowPrivacyPanel;

    // pve mode 다른 팀 추가
    public byte btSelectPveTeam;
    public byte btReservPveTeam;
    // pve mode 다른 팀 추가

    public int iChangeValueSave;

    // 상점 데이터를 들고 있도록
    cShopTab m_pAccidentShopTab;

    int m_iMailIndex;

    public cFriend.e_Show eFriendShow;

    // 갱단 달프 에픽 출현시작
    public int iFuryStartStage;

    public int iAzitlvLimit;
    public int iHunterlvLimit;

    public int iTeam1Stage;
    public int iTeam2Stage;
    public int iTeam3Stage;

    public int iMaxHunterLevel;

    public double dAdTime2;
    public double dAdTime3;
    public double dAdTime4;
    public double dAdTime5;

    public bool bGetGangDalf;
    public bool bGetGoblin;

    public bool bCheck20191128;
    List<string> m_lstPurchaseInfo = new List<string>();
    private List<string> m_lstInstallAppReward = new List<string>();
    /// <summary>
    /// Each of these save-info objects is created with the instance, so callers can read them
    /// without a null check.
    /// </summary>
    public cDungeonSaveInfo pDungeonChallengeInfo = new cDungeonSaveInfo();
    public cDungeonSaveInfo pDungeonBossInfo = new cDungeonSaveInfo();
    public cDungeonSaveInfo pTimeTechInfo = new cDungeonSaveInfo();     // 일반 맵 캐릭터 HP 기록
    /// <summary>
    /// The constructor fills this list with 11 entries, one per pass of the loop that also adds
    /// reward keys time1 to time11.
    /// </summary>
    public List<cDungeonSaveInfo> lstDungeonTimeInfo = new List<cDungeonSaveInfo>();
    public cShopSaveInfo pShopSaveInfo = new cShopSaveInfo();
    public List<int> lstDiceRecord = new List<int>();
    public List<int> lstFirstBuyEvent = new List<int>();
    public Dictionary<int, long> dicBuyPackageOnlyOneItem = new Dictionary<int, long>();
    public Dictionary<int, long> dicBuyPackageSpecialItem = new Dictionary<int, long>();
    public Dictionary<int, long> dicBuyPackageDayItem = new Dictionary<int, long>();
    public Dictionary<int, System.DateTime> dicBuyPackageDayDate = new Dictionary<int, System.DateTime>();
    public Dictionary<int, List<int>> dicSkin = new Dictionary<int, List<int>>();
    /// <summary>
    /// This and the private int, byte, short and BigInteger fields below start at the matching
    /// CDefine anti-cheat constant rather than at zero or an empty value.
    /// </summary>
    float m_fUniteStats = CDefine.ANTI_CHEAT_F;
    public bool bReturnStageGo = true;
    Dictionary<CItem.e_OptionType, float> m_dicOption = new Dictionary<CItem.e_OptionType, float>();
    BigInteger biPrevTeamPower = 0;
    public e_CoopCheckType eCoopCheck = e_CoopCheckType.newseason;
    public cPVPInfo pPVPInfo = new cPVPInfo();
    public cPVPInfo pChaosInfo = new cPVPInfo();
    Dictionary<e_TeamType, cTeamInfo> m_dicTeamInfo = new Dictionary<e_TeamType, cTeamInfo>();

    /// <summary>
    /// Keyed by tutorial type; the constructor adds one empty list for every value from none up to,
    /// but not including, end.
    /// </summary>
    public Dictionary<stTutorial.e_Type, List<int>> lstTutorial = new Dictionary<stTutorial.e_Type, List<int>>();
    public List<int> lstSimpleTutorial = new List<int>();
    /// <summary>
    /// Keyed by dungeon name strings built from stMapInfo.e_Type names: time1 to time11, then
    /// challenge, illusion, boss, pvp and tournament, all added by the constructor.
    /// </summary>
    public Dictionary<string, List<int>> dicDungeonReward = new Dictionary<string, List<int>>();
    public List<cAdpopcornInfo> lstAdpopcornInfo = new List<cAdpopcornInfo>();

    private Dictionary<stMapInfo.e_Type, stLastClearMap> m_dicLastSelect = new Dictionary<stMapInfo.e_Type, stLastClearMap>();

    int m_iLife = CDefine.ANTI_CHEAT_I;
    int m_iCheckLife = CDefine.ANTI_CHEAT_I;
    int m_iReturnCount = CDefine.ANTI_CHEAT_I;
    int m_iNowStage = CDefine.ANTI_CHEAT_I;
    int m_iNowMaxStage = CDefine.ANTI_CHEAT_I;
    int m_iTotalMaxStage = CDefine.ANTI_CHEAT_I;
    int m_iReceiveStageItem = CDefine.ANTI_CHEAT_I;

    int m_iEmblem = CDefine.ANTI_CHEAT_I;
    public Dictionary<int, System.DateTime> dicEmblemTime = new Dictionary<int, System.DateTime>();
    int m_iPrevEmblem = CDefine.ANTI_CHEAT_I;

    BigInteger m_biReturn = CDefine.ANTI_CHEAT_BI;
    BigInteger m_biCheckReturn = CDefine.ANTI_CHEAT_BI;
    BigInteger m_biTotalReturn = CDefine.ANTI_CHEAT_BI;

    BigInteger m_biGold = CDefine.ANTI_CHEAT_BI;
    BigInteger m_biCheckGold = CDefine.ANTI_CHEAT_BI;
    BigInteger m_biPrevGold = CDefine.ANTI_CHEAT_BI;
    BigInteger m_biTotalGold = CDefine.ANTI_CHEAT_BI;

    BigInteger m_biHighTeamPower = CDefine.ANTI_CHEAT_BI; // 가장 강력한 팀 전투력 (조합 상관X 단순 팀 전투력 수치만 가장 높은것)

    int m_iReturnStageGo = CDefine.ANTI_CHEAT_I;
    public int iPriceTicket = 50; //초기값은 50으로(이후 재설정됨)

    public System.DateTime dtMagoReset;

    int m_iRoundNow = CDefine.ANTI_CHEAT_I;

    //업적
    int m_iKillBoxCount = CDefine.ANTI_CHEAT_I;
    int m_iKillMonsterCount = CDefine.ANTI_CHEAT_I;
    int m_iDungeonCount = CDefine.ANTI_CHEAT_I;
    int m_iArenaCount = CDefine.ANTI_CHEAT_I;
    int m_iHellGateCount = CDefine.ANTI_CHEAT_I;
    int m_iChaosCount = CDefine.ANTI_CHEAT_I;

    int m_iDiamond = CDefine.ANTI_CHEAT_I;
    BigInteger m_biPrevCash = CDefine.ANTI_CHEAT_BI;
    BigInteger m_biCash = CDefine.ANTI_CHEAT_BI;
    int m_iUseCash = CDefine.ANTI_CHEAT_I;

    int m_iCheckDiamond = CDefine.ANTI_CHEAT_I;
    BigInteger m_biCheckCash = CDefine.ANTI_CHEAT_BI;

    public e_ArenaRank eArenaRankKey = e_ArenaRank.D;
    public e_ArenaRank eArenaRank = e_ArenaRank.D;

    public List<CItem> lstItem = new List<CItem>();

    List<string> m_lstiOSPurchaseInfo = new List<string>();
    List<string> m_lstNoneConsumePurchaseInfo = new List<string>();

    public CCharacter pMainCharacter = new CCharacter();
    public List<CCharacter> lstCharacter = new List<CCharacter>();

    // 팻 시스템
    public List<CPet> lstPet = new List<CPet>();

    byte m_btReportType = CDefine.ANTI_CHEAT_BT;
    byte m_btFriendMax = CDefine.ANTI_CHEAT_BT;
    byte m_btMaxTrainingExpand = CDefine.ANTI_CHEAT_BT;
    byte m_btMaxTrainingHunter = CDefine.ANTI_CHEAT_BT;

    public string strName = string.Empty;
    public long lSaveDateKey = 20160415123022;
    public long lGlobalDateKey = 20160415123022;
    public long lLifeDateKey = 20160415123022;
    public long lADTimeDateKey_1 = 20160415123022;
    public long lReturnDateKey = 20160415123022;
    /// <summary>
    /// Fixed at 20 slots; indexes outside 0 to 19 throw.
    /// </summary>
    public long[] lReturnStageGoKey = new long[20];
    int m_iCountryCount = CDefine.ANTI_CHEAT_I;

    int m_iCheckValue = CDefine.ANTI_CHEAT_I;
    int m_iCheckValue2 = CDefine.ANTI_CHEAT_I;
    int m_iCheckValue3 = CDefine.ANTI_CHEAT_I;
    int m_iCheckValue4 = CDefine.ANTI_CHEAT_I;

    int m_iGuildCreateCount = CDefine.ANTI_CHEAT_I;

    int m_iEventRecommendCount = CDefine.ANTI_CHEAT_I;

    int m_iEventLinkCount = CDefine.ANTI_CHEAT_I;

    public CInput.e_JoypadType eJoypadType = CInput.e_JoypadType.F;
    short m_sHunterRank = CDefine.ANTI_CHEAT_S;



    stQuestProcess m_sTempQuestProcess = new stQuestProcess();

    public e_returnTeam eReturnTeam = e_returnTeam.none;     // 부활 팀

    public int iLeaderIndex = 99;
    public int iCoreIndexKey = 1;

    List<stMailInfo> m_lstMail = new List<stMailInfo>();

    stEventInfo m_sTempEventInfo = new stEventInfo();

    public List<string> lstNoticeChat = new List<string>();




    public List<stTeamBuff> lstTeamBuff = new List<stTeamBuff>();




    public List<long> lstGuildRaidUserSeq = new List<long>();

    public List<cPVPChar> lstPVPChar = new List<cPVPChar>();

    List<cGuild.cReservePair> m_lstUserReservePair = new List<cGuild.cReservePair>();
    List<cGuild.stGuildChat> m_lstUserGuildChat = new List<cGuild.stGuildChat>();

    public BigInteger biDPH = 0;

    public int iTimeCounter = 1;

	// 총딜량 체크
	public BigInteger biTotalDMG = 0;

	/// <summary>
	/// Creates every keyed collection in advance, so lookups by dungeon key, tutorial type or quest
	/// action find an entry instead of throwing KeyNotFoundException.
	/// </summary>
	public CUserInfo()
    {
        // Runs for i = 1 to 11, so the key suffixes start at 1 while the matching list indexes run
        // 0 to 10.
        for (int i = 1; i <= 11; i++)
        {
            lstDungeonTimeInfo.Add(new cDungeonSaveInfo());
            // The enum name is joined with the number, giving keys such as time1 and time11.
            dicDungeonReward.Add(stMapInfo.e_Type.time.ToString() + i, new List<int>());
        }       

        // Steps through the enum in value order; end is an upper bound and gets no list.
        for (stTutorial.e_Type i = stTutorial.e_Type.none; i < stTutorial.e_Type.end; i++)
        {
            lstTutorial.Add(i, new List<int>());
        }
        // These keys use the bare enum name with no number, unlike the time keys above.
        dicDungeonReward.Add(stMapInfo.e_Type.challenge.ToString(), new List<int>());
        dicDungeonReward.Add(stMapInfo.e_Type.illusion.ToString(), new List<int>());
        dicDungeonReward.Add(stMapInfo.e_Type.boss.ToString(), new List<int>());
        dicDungeonReward.Add(stMapInfo.e_Type.pvp.ToString(), new List<int>());
        dicDungeonReward.Add(stMapInfo.e_Type.tournament.ToString(), new List<int>());

        // Random.Next's upper bound is exclusive, so each check value is an integer from 2 to 9.
        iCheckValue = CDefine.randSeed.Next(2, 10);
        iCheckValue2 = CDefine.randSeed.Next(2, 10);
        iCheckValue3 = CDefine.randSeed.Next(2, 10);
        iCheckValue4 = CDefine.randSeed.Next(2, 10);


        {
            // One completed-quest and one in-progress dictionary per action, from none up to but
            // not including endVal.
            for (CQuestControl.e_Action i = CQuestControl.e_Action.none; i < CQuestControl.e_Action.endVal; i++)
            {
                m_dicQuestComplete.Add(i, new Dictionary<int, stQuestProcess>());
                m_dicQuestProcess.Add(i, new Dictionary<int, stQuestProcess>());
            }
        }

        // Set after the check values are drawn, and through the properties rather than the raw
        // fields.
        btMaxTrainingExpand = 1;
        btMaxTrainingHunter = 2;
    }

    /// <summary>
    /// Returns null when no CGamePlay instance exists; callers have to handle that before using the
    /// manager.
    /// </summary>
    public CManager Manager(CManager.EManagerID eManagerID)
    {
        if (CSingletonMono<CGamePlay>.Instance == null)
            return null;
        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    /// <summary>
    /// The order matters: ClearCharacter needs the list, and after it is set to null every method
    /// that loops over lstCharacter throws.
    /// </summary>
    public void OnDestroy()
    {
        ClearCharacter();
        lstCharacter = null;
    }

    /// <summary>
    /// Sets the count of each guild relic item to zero through SetItemCount.
    /// </summary>
    public void ClearGuildRelic()
    {
        List<CItem> lstTempItem = GetItemList(CItem.e_Type.guildrelic);

        for (int i = 0; i < lstTempItem.Count; i++)
        {
            SetItemCount(lstTempItem[i].iItemIndex, 0);
        }
    }

    public void ClearCharacter()
    {
        CCharacter pChar = null;

        for (int i = 0; i < lstCharacter.Count; i++)
        {
            pChar = lstCharacter[i];

            if (pChar != null)
            {
                pChar = null;
            }
        }
        // Empties the list, so GetCharacterCount returns 0 afterwards.
        lstCharacter.Clear();
    }

    // 아레나 티어
    public static int SortByGrade(CCharacter a, CCharacter b)
    {
        return b.btGrade - a.btGrade;
    }

    /// <summary>
    /// Computes the arena tier from the summed grades of the five highest-grade characters, leaving
    /// out the azit character.
    /// </summary>
    public e_ArenaRank GetArenaRank()
    {
        List<CCharacter> characterList = new List<CCharacter>();

        for (int i = 0; i < lstCharacter.Count; i++)
        {
            if (lstCharacter[i].sCharacterInfo.eCharacter != stCharacterInfo.e_Character.azit)
            {
                characterList.Add(lstCharacter[i]);
            }
        }
        characterList.Sort(SortByGrade);

        int iTotalGrade = 0;

        // Adds at most five grades; with fewer characters only the ones present are counted, and
        // an empty list gives 0, which is rank D.
        for (int i = 0; i < 5; i++)
        {
            if (i < characterList.Count)
            {
                iTotalGrade += characterList[i].btGrade;
            }
        }
        // The tiers are: 26 or more is SS, 21 to 25 is S, 16 to 20 is A, 11 to 15 is B, 6 to 10 is
        // C, and below 6 is D. For example, grades 6, 5, 5, 4, 3 and 2 sum their top five to 23,
        // which gives S.
        if (iTotalGrade >= 26)
        {
            return e_ArenaRank.SS;
        }
        else if (iTotalGrade >= 21)
        {
            return e_ArenaRank.S;
        }
        else if (iTotalGrade >= 16)
        {
            return e_ArenaRank.A;
        }
        else if (iTotalGrade >= 11)
        {
            return e_ArenaRank.B;
        }
        else if (iTotalGrade >= 6)
        {
            return e_ArenaRank.C;
        }
        else
        {
            return e_ArenaRank.D;
        }
    }

    /// <summary>
    /// Returns true when at least iCheckCount non-azit characters have a grade at or above
    /// btCheckGrade; an iCheckCount of 0 or less is always met.
    /// </summary>
    public bool CheckGradeCount(byte btCheckGrade, int iCheckCount)
    {
        int iCount = 0;

        CCharacter pChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            pChar = lstCharacter[i];

            if (pChar == null)
            {
                continue;
            }

            if (pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
            {
                continue;
            }

            if (pChar.btGrade >= btCheckGrade)
            {
                iCount++;
            }
        }

        if (iCount >= iCheckCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same counting rule as CheckGradeCount, but it compares btMastery.
    /// </summary>
    public bool CheckMasteryCount(byte btCheckMastery, int iCheckCount)
    {
        int iCount = 0;

        CCharacter pChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            pChar = lstCharacter[i];

            if (pChar == null)
            {
                continue;
            }

            if (pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
            {
                continue;
            }

            if (pChar.btMastery >= btCheckMastery)
            {
                iCount++;
            }
        }

        if (iCount >= iCheckCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts only non-null entries, so the result can be smaller than lstPet.Count.
    /// </summary>
    public int GetPetCount()
    {
        int iCount = 0;

        CPet pPet = null;
        for (int i = 0; i < lstPet.Count; i++)
        {
            pPet = lstPet[i];

            if (pPet == null)
            {
                continue;
            }

            iCount++;
        }
        return iCount;
    }

    /// <summary>
    /// Leaves out null entries and the azit character, so the result can differ from
    /// lstCharacter.Count.
    /// </summary>
    public int GetCharacterCount()
    {
        int iCount = 0;

        CCharacter pChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            pChar = lstCharacter[i];

            if (pChar == null)
            {
                continue;
            }

            if (pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
            {
                continue;
            }

            iCount++;
        }
        return iCount;
    }

    /// <summary>
    /// Stops at the first non-azit character whose grade is at least btGrade; it returns false for
    /// an empty list.
    /// </summary>
    public bool HaveCharacterGrade(byte btGrade)
    {
        int iCount = 0;

        CCharacter pChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            pChar = lstCharacter[i];

            if (pChar == null)
            {
                continue;
            }

            if (pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
            {
                continue;
            }

            if (btGrade <= pChar.btGrade)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sums the grades of all non-azit characters, not only the top five used by GetArenaRank.
    /// </summary>
    public int GetTotalCharacterGrade()
    {
        int iTotalGrade = 0;

        CCharacter pChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            pChar = lstCharacter[i];

            if (pChar == null)
            {
                continue;
            }

            if (pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
            {
                continue;
            }

            iTotalGrade += pChar.btGrade;
        }
        return iTotalGrade;
    }

    /// <summary>
    /// Sums btMastery over the same characters that GetTotalCharacterGrade counts.
    /// </summary>
    public int GetTotalCharacterMastery()
    {
        int iTotalMastery = 0;

        CCharacter pChar = null;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            pChar = lstCharacter[i];

            if (pChar == null)
            {
                continue;
            }

            if (pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
            {
                continue;
            }

            iTotalMastery += pChar.btMastery;
        }
        return iTotalMastery;
    }

    /// <summary>
    /// Has no body; all setup for a new instance happens in the constructor.
    /// </summary>
    public void Init()
    {
    }
}
