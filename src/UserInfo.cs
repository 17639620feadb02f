/*
 * Tracks a player's account-side state: ad cooldown timers, guild raid member sequences, a cache
 * of PvP character stats, and pending guild join requests. The ad timers come in three styles. The
 * first stores a wall-clock timestamp as a yyyyMMddHHmmss number. The second and third measure
 * elapsed CGlobalUI.dGameTime. The fourth and fifth keep a stored second count. RequestPvpChar
 * calls SamePVPChar for each team slot, and only characters whose stats differ from the cached
 * copy in lstPVPChar are posted to the account server. The small data classes below store most
 * numbers shifted by a CDefine.ANTI_CHEAT_* constant and expose the real value through properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 계정 정보
public partial class CUserInfo
{
    /// <summary>
    /// Stamps the first ad cooldown with the current real time from CWebManager, packed as a
    /// yyyyMMddHHmmss long that LimitAdTime later parses back.
    /// </summary>
    public void InitAdTime()
    {
        DateTime NowTime = CSingletonMono<CWebManager>.newInstance.GetRealTime();

        // The format string yields a 14-digit value, which fits in a long but not an int.
        long lDateKey = long.Parse(NowTime.ToString("yyyyMMddHHmmss"));
        lADTimeDateKey_1 = lDateKey;
    }

    /// <summary>
    /// Returns the seconds left on a 600-second cooldown measured from lADTimeDateKey_1. If the
    /// stamp is five minutes old, Span is 300 and the result is 300. The result goes negative once
    /// more than ten minutes have passed.
    /// </summary>
    public int LimitAdTime()
    {
        DateTime NowTime = CSingletonMono<CWebManager>.newInstance.GetRealTime();

        DateTime DateDefine = NowTime;
        try
        {
            // A key that does not parse as yyyyMMddHHmmss, such as 0, throws here.
            DateDefine = DateTime.ParseExact(lADTimeDateKey_1.ToString(), "yyyyMMddHHmmss", null);
        }
        catch
        {
            // On a parse failure the key is reset to now. DateDefine keeps NowTime, so Span is
            // zero and this call returns 600.
            lADTimeDateKey_1 = long.Parse(NowTime.ToString("yyyyMMddHHmmss"));
        }

        TimeSpan Span = NowTime - DateDefine;

        // This is true only when Span is negative, meaning the stored stamp lies after the current
        // time. The key is then reset to now, but this call still returns the value computed from
        // the old stamp, so it exceeds 600.
        if(600 - (int)Span.TotalSeconds > 600)
        {
            InitAdTime();
        }

        return 600 - (int)Span.TotalSeconds;
    }

    /// <summary>
    /// Starts the second cooldown at the current CGlobalUI.dGameTime. LimitAdTime2 treats that game
    /// time as seconds.
    /// </summary>
    public void InitAdTime2()
    {
        dAdTime2 = CSingleton<CGlobalUI>.Instance.dGameTime;
    }

    /// <summary>
    /// Returns the seconds left on a 900-second cooldown. A value of 0 in dAdTime2 means it was
    /// never started, and 0 is returned.
    /// </summary>
    public int LimitAdTime2()
    {
        if (dAdTime2 == 0)
        {
            return 0;
        }

        // The difference is cast to long before being scaled to 100 ns ticks, so fractional
        // seconds are dropped. For example, 1000.7 - 400.2 = 600.5 becomes 600 seconds, and the
        // method returns 300.
        long lTime = (long)(CSingleton<CGlobalUI>.Instance.dGameTime - dAdTime2) * 10000000;  

        TimeSpan Span = new TimeSpan(lTime);

        // True only when game time went backwards past the stored start. The start is reset, but
        // this call returns the pre-reset value.
        if(900 - (int)Span.TotalSeconds > 900)
        {
            InitAdTime2();
        }

        return 900 - (int)Span.TotalSeconds;
    }

    /// <summary>
    /// Same scheme as the second timer, with a 3600-second limit.
    /// </summary>
    public void InitAdTime3()
    {
        dAdTime3 = CSingleton<CGlobalUI>.Instance.dGameTime;
    }

    public int LimitAdTime3()
    {
        if (dAdTime3 == 0)
        {
            return 0;
        }

        long lTime = (long)(CSingleton<CGlobalUI>.Instance.dGameTime - dAdTime3) * 10000000;


        TimeSpan Span = new TimeSpan(lTime);

        if (3600 - (int)Span.TotalSeconds > 3600)
        {
            InitAdTime3();
        }

        return 3600 - (int)Span.TotalSeconds;
    }

    /// <summary>
    /// Unlike the earlier timers, dAdTime4 holds a second count rather than a start time. Each call
    /// adds 900 to it.
    /// </summary>
    public void InitAdTime4()
    {
        dAdTime4 = dAdTime4 + 900;
    }

    /// <summary>
    /// Returns the stored count of dAdTime4 as whole seconds, or 0 when it is zero. No elapsed time
    /// is measured here.
    /// </summary>
    public int LimitAdTime4()
    {
        if(dAdTime4 == 0)
        {
            return 0;
        }


        // Converts the stored seconds to ticks only to feed the range check below.
        TimeSpan Span = new TimeSpan((long)dAdTime4 * 10000000);

        // The condition holds only for a negative count. For example, -5 gives 3600 + 5 = 3605 >
        // 3600, so the count is set to 3600 and 3600 is returned.
        if (3600 - (int)Span.TotalSeconds > 3600)
        {
            dAdTime4 = 3600;
        }

        return (int)dAdTime4;
    }

    /// <summary>
    /// Adds 3600 seconds per call to the fifth timer's stored count.
    /// </summary>
    public void InitAdTime5()
    {
        dAdTime5 = dAdTime5 + 3600;
    }

    /// <summary>
    /// Same rule as LimitAdTime4 with a 14400 cap: a negative count is replaced by 14400, and
    /// otherwise the count is returned unchanged.
    /// </summary>
    public int LimitAdTime5()
    {
        if (dAdTime5 == 0)
        {
            return 0;
        }


        TimeSpan Span = new TimeSpan((long)dAdTime5 * 10000000);

        if (14400 - (int)Span.TotalSeconds > 14400)
        {
            dAdTime5 = 14400;
        }

        return (int)dAdTime5;
    }

    public enum e_AdsType
    {
        gold = 0,
        cash,
        gamespeed,
        offline_gold,
        coop_charge,
        INTERSTITIAL,
    }

    public enum e_MapResult
    {
        F = 0,
        D,
        C,
        B,
        A,
        S,
        SS,
        max,
    }

    public struct stLastClearMap
    {
        public int iMapIndex;
        public DateTime dtDate;
    }

	// PvpRaid List

	public int GuildRaidUserSeqGetCount() { return lstGuildRaidUserSeq.Count; }

	/// <summary>
	/// Adds the sequence only if it is absent, so the list never holds duplicates through this
	/// method.
	/// </summary>
	public void GuildRaidUserSeqAdd( long lUserSeq )
	{
		if( lstGuildRaidUserSeq.Exists(
				delegate( long value )
				{
					return lUserSeq == value;
				}) == false )
			lstGuildRaidUserSeq.Add( lUserSeq );
	}
	
	/// <summary>
	/// List.Remove drops the first match. Because GuildRaidUserSeqAdd keeps entries unique, that is
	/// the only match.
	/// </summary>
	public void GuildRaidUserSeqRemove( long lUserSeq )
	{
		lstGuildRaidUserSeq.Remove( lUserSeq );
	}
	
	/// <summary>
	/// Linear search over lstGuildRaidUserSeq.
	/// </summary>
	public bool GuildRaidUserSeqExist( long lUserSeq )
	{
		return lstGuildRaidUserSeq.Exists(
			delegate( long value )
			{
				return lUserSeq == value;
			});
	}

    #region pvpcharocter
    /// <summary>
    /// Posts a "setchar" form to CDefine.ACCOUNT_URL for every team member whose stats changed
    /// since the last post. A null team does nothing.
    /// </summary>
    public void RequestPvpChar( cTeamInfo pTeamInfo )
    {
        if( pTeamInfo == null) return;
        // Chaos and chaosBuffer teams are read over 10 slots, and all others over 5.
        byte btCharMaxCount = 5;
        if (pTeamInfo.eTeamType == e_TeamType.chaos || pTeamInfo.eTeamType == e_TeamType.chaosBuffer)
            btCharMaxCount = 10;

        e_TeamType eTeamType = pTeamInfo.eTeamType;
        // Guild raid teams are treated as pvp when stats are prepared, so their posted values
        // match a pvp team's.
        if (eTeamType == e_TeamType.guild_raid || eTeamType == e_TeamType.guild_newraid)
            eTeamType = e_TeamType.pvp;

        // Stats are reset for the team type before any character is read. The values posted and
        // cached in the loop are taken between this call and the reset with e_TeamType.none after
        // the loop.
        ResetStatsPoint(false, false, eTeamType, false, false);
        for ( byte i = 0; i < btCharMaxCount; i++ )
        {
            CCharacter pCharacter = GetCharacter( pTeamInfo.GetCharacterIndex(i) );
            if( pCharacter == null ) { 
                continue;
            }
            // A character with index 99 is never posted or cached.
            if (pCharacter.iCharacterIndex == 99)
            {
                continue;
            }

            // SamePVPChar also updates or creates the cache entry. After this call the cache
            // already reflects what is about to be posted.
            bool bSame = SamePVPChar(pCharacter);
            if (!bSame )
            {
                //post캐릭터 정보
                WWWForm frmData = new WWWForm();

                // Each character is sent as its own request, so a team of five changed members
                // starts five coroutines.
                frmData.AddField("cmd", "setchar");
                frmData.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                frmData.AddField("character", pCharacter.iCharacterIndex);
                frmData.AddField("skin", pCharacter.iSkin);
                frmData.AddField("grade", pCharacter.btGrade);
                frmData.AddField("mastery", pCharacter.btMastery);
				frmData.AddField("masterrank", pCharacter.btMasterRank);
                frmData.AddField("attack", pCharacter.pPlayerInfo.biAttack.ToString());
                frmData.AddField("defence", pCharacter.pPlayerInfo.biDeffence.ToString());
                frmData.AddField("maxhp", pCharacter.pPlayerInfo.biMaxHP.ToString());
				// Option stats are rounded with ToHalfAdjust to 0 digits, which is the same
				// rounding SamePVPChar caches. If the two differ, every call would look like a
				// change and repost.
				frmData.AddField("cri_percent", (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease), 0));
				frmData.AddField("cri_attack", (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease), 0));
				frmData.AddField("attack_speed", (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease), 0));
				frmData.AddField("move_speed", (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease), 0));
                frmData.AddField("defence_penetrate", (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease), 0));
                frmData.AddField("defence_mastery", (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease), 0));
                frmData.AddField( "skill1", pCharacter.GetSkillPowerAtSlot(1) );
				frmData.AddField( "skill2", pCharacter.GetSkillPowerAtSlot(2) );
				frmData.AddField("skill5", pCharacter.GetSkillPowerAtSlot(5));
				frmData.AddField( "skill11", pCharacter.GetSkillPowerAtSlot(11) );
				frmData.AddField("platform", (byte)Application.platform );
				frmData.AddField("version", ResourceSwitcher.GetCurrentVersionCode() );
				frmData.AddField( "count", CSingleton<CGlobalUI>.Instance.lLogger.ToString() );
				frmData.AddField( "storetype", (byte)CDefine.STORETYPE );
				frmData.AddField("skill21", pCharacter.GetSkillPowerAtSlot(21));
				frmData.AddField("skill25", pCharacter.GetSkillPowerAtSlot(25));

                // The request runs as a coroutine on the CWebManager instance. This method returns
                // before any response arrives.
                CSingletonMono<CWebManager>.newInstance.StartCoroutine(
	                    CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, frmData.data, ResponsePvpCharacter, false, 31001 ) );
            }
        }

        // Restores stats with team type none once every slot has been read.
        ResetStatsPoint(true, true, e_TeamType.none, false, false);
    }

    void ResponsePvpCharacter( string data )
    {
    }

    /// <summary>
    /// Returns the first cached entry with the given character index, or null if none exists.
    /// </summary>
    public cPVPChar GetPVPChar(int iCharacterIndex)
    {
        for(int i = 0; i < lstPVPChar.Count; ++i)
        {
            if(lstPVPChar[i].iCharacterIndex == iCharacterIndex)
            {
                return lstPVPChar[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Compares a character with its cached cPVPChar. It returns true only when an entry exists and
    /// every compared field matches. A changed entry is overwritten and yields false. A missing
    /// entry is appended and also yields false, so in both cases the caller posts it.
    /// </summary>
    public bool SamePVPChar(CCharacter pCharacter)
    {
        bool bFind = false;
        for (int i = 0; i < lstPVPChar.Count; i++)
        {
            cPVPChar pPvpChar = lstPVPChar[i];
            if (pPvpChar.iCharacterIndex == pCharacter.iCharacterIndex)
            {
                bFind = true;
                // The same ToHalfAdjust rounding is applied to each option stat as in the post, so
                // unchanged characters compare equal.
                if (pPvpChar.iSkinIndex != pCharacter.iSkin || pPvpChar.btGrade != pCharacter.btGrade ||
                    pPvpChar.btMastery != pCharacter.btMastery || pPvpChar.btMasterRank != pCharacter.btMasterRank ||
                    pPvpChar.biAttack != pCharacter.pPlayerInfo.biAttack ||
                    pPvpChar.biDefence != pCharacter.pPlayerInfo.biDeffence ||
                    pPvpChar.biMaxHP != pCharacter.pPlayerInfo.biMaxHP ||
					pPvpChar.iCriticalPercent != (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease), 0) ||
					pPvpChar.iCriticalAttack != (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease), 0) ||
					pPvpChar.iAttackSpeed != (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease), 0) ||
                    pPvpChar.iMoveSpeed != (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease), 0) ||
                    pPvpChar.iDefencePenetrate != (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease), 0) ||
                    pPvpChar.iDefenceMastery != (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease), 0) ||
                    pPvpChar.btSkill1 != pCharacter.GetSkillPowerAtSlot(1) ||
                    pPvpChar.btSkill2 != pCharacter.GetSkillPowerAtSlot(2) ||
					pPvpChar.btSkill5 != pCharacter.GetSkillPowerAtSlot(5) ||
					pPvpChar.btSkill11 != pCharacter.GetSkillPowerAtSlot(11) ||
					pPvpChar.btSkill21 != pCharacter.GetSkillPowerAtSlot(21) ||
					pPvpChar.btSkill25 != pCharacter.GetSkillPowerAtSlot(25) )
                {
                    pPvpChar.iSkinIndex = pCharacter.iSkin;
                    pPvpChar.btGrade = pCharacter.btGrade;
                    pPvpChar.btMastery = pCharacter.btMastery;
                    pPvpChar.btMasterRank = pCharacter.btMasterRank;
                    pPvpChar.biAttack = pCharacter.pPlayerInfo.biAttack;
                    pPvpChar.biDefence = pCharacter.pPlayerInfo.biDeffence;
                    pPvpChar.biMaxHP = pCharacter.pPlayerInfo.biMaxHP;
					pPvpChar.iCriticalPercent = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease), 0);
					pPvpChar.iCriticalAttack = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease), 0);
					pPvpChar.iAttackSpeed = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease), 0);
                    pPvpChar.iMoveSpeed = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease), 0);
                    pPvpChar.iDefencePenetrate = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease), 0);
                    pPvpChar.iDefenceMastery = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease), 0);
                    pPvpChar.btSkill1 = (byte)pCharacter.GetSkillPowerAtSlot(1);
                    pPvpChar.btSkill2 = (byte)pCharacter.GetSkillPowerAtSlot(2);
					pPvpChar.btSkill5 = (byte)pCharacter.GetSkillPowerAtSlot(5);
					pPvpChar.btSkill11 = (byte)pCharacter.GetSkillPowerAtSlot(11);
					pPvpChar.btSkill21 = (byte)pCharacter.GetSkillPowerAtSlot(21);
					pPvpChar.btSkill25 = (byte)pCharacter.GetSkillPowerAtSlot(25);
					// Returns immediately so the bFind check below does not add a second entry for
					// this index.
					return false;

                }
                // A matching entry was found unchanged. The scan stops and true is returned.
                break;
            }
        }

        // Reached only when no cached entry has this character index. A new entry is built from
        // the current stats.
        if (!bFind)
        {
            cPVPChar pLastChar = new cPVPChar();
            pLastChar.iCharacterIndex = pCharacter.iCharacterIndex;
            pLastChar.iSkinIndex = pCharacter.iSkin;
            pLastChar.btGrade = pCharacter.btGrade;
            pLastChar.btMastery = pCharacter.btMastery;
            pLastChar.btMasterRank = pCharacter.btMasterRank;
            pLastChar.biAttack = pCharacter.pPlayerInfo.biAttack;
            pLastChar.biDefence = pCharacter.pPlayerInfo.biDeffence;
            pLastChar.biMaxHP = pCharacter.pPlayerInfo.biMaxHP;
			pLastChar.iCriticalPercent = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease), 0);
			pLastChar.iCriticalAttack = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease), 0);
			pLastChar.iAttackSpeed = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease), 0);
            pLastChar.iMoveSpeed = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease), 0);
            pLastChar.iDefencePenetrate = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease), 0);
            pLastChar.iDefenceMastery = (int)CDefine.ToHalfAdjust(pCharacter.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease), 0);
            pLastChar.btSkill1 = (byte)pCharacter.GetSkillPowerAtSlot(1);
            pLastChar.btSkill2 = (byte)pCharacter.GetSkillPowerAtSlot(2);
			pLastChar.btSkill5 = (byte)pCharacter.GetSkillPowerAtSlot(5);
			pLastChar.btSkill11 = (byte)pCharacter.GetSkillPowerAtSlot(11);
			pLastChar.btSkill21 = (byte)pCharacter.GetSkillPowerAtSlot(21);
			pLastChar.btSkill25 = (byte)pCharacter.GetSkillPowerAtSlot(25);
			lstPVPChar.Add(pLastChar);
        }

        return bFind;
    }
    #endregion pvpcharocter

    #region guild

    /// <summary>길드 가입 신청중인 길드</summary>
    public List<cGuild.cReservePair> lstUserReservePair
    {
        get
        {
            return m_lstUserReservePair;
        }
        set
        {
            m_lstUserReservePair = value;
        }
    }

    /// <summary>서버에서 받아온 길드 채팅 리스트</summary>
    public List<cGuild.stGuildChat> lstUserGuildChat
    {
        get
        {
            return m_lstUserGuildChat;
        }
        set
        {
            m_lstUserGuildChat = value;
        }
    }

    /// <summary>유저의 길드 채팅 추가</summary>
    public void AddUserChat(cGuild.stGuildChat data)
    {
    }

    /// <summary>
    /// 클라이언트에서 갖고 있는 길드 가입 신청한 특정 길드 객체
    /// </summary>
    public cGuild.cReservePair GetUserReservePair(long lSeq)
    {
        // Returns the first pending join entry whose client.lSeq matches, or null.
        for(int i=0; i<m_lstUserReservePair.Count; ++i)
        {
            if(m_lstUserReservePair[i].client.lSeq == lSeq)
            {
                return m_lstUserReservePair[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Removes every entry with the given sequence, not just the first.
    /// </summary>
    public void RemoveUserReservePair(long lSeq)
    {
        for (int i = 0; i < m_lstUserReservePair.Count; ++i)
        {
            if (m_lstUserReservePair[i].client.lSeq == lSeq)
            {
                m_lstUserReservePair.RemoveAt(i);
                // Steps back so the element that shifted into slot i after RemoveAt is also
                // checked.
                --i;
            }
        }
    }

    /// <summary>
    /// Finds the smallest sequence starting at 1 that no pending entry uses. With sequences {1, 2,
    /// 4} it returns 3. Each step rescans the list.
    /// </summary>
    public long GetNotUseSeqUserReservePair()
    {
        long retValue = 1;
        while (GetUserReservePair(retValue) != null)
        {
            ++retValue;
        }
        return retValue;
    }

    #endregion guild
}
public class cPrivateChat
{
    public cPrivateChat()
    {
    }
}
#region Adpopcorn
// 유저의 앱잭 보상 정보
public class cAdpopcornInfo
{
    public bool bIsSuccess = false;
    public bool bReceived = false;      //보상을 받았는지 못받았는지에 대한 구분

    public string strMessage = string.Empty;
    public string strItemKey = string.Empty;
    public string strItemName = string.Empty;

    /// <summary>
    /// The field stores the quantity plus CDefine.ANTI_CHEAT_I. A new instance therefore reads 0,
    /// and the in-memory field never equals the visible value.
    /// </summary>
    private int m_iRewardQuantity = CDefine.ANTI_CHEAT_I;
    public int iRewardQuantity
    {
        get { return m_iRewardQuantity - CDefine.ANTI_CHEAT_I; }
        set { m_iRewardQuantity = CDefine.ANTI_CHEAT_I + value; }
    }

    public string strCampaignTitle = string.Empty;
    public string strCampaignKey = string.Empty;
    public string strCV = string.Empty;
    public string strRTID = string.Empty;
}
#endregion Adpopcorn

// QuestProcessActive 3-1
public class stQuestProcess
{
    /// <summary>
    /// Picks a per-instance multiplier. Random.Next(2, 5) excludes 5, so iCheckValue is 2, 3 or 4.
    /// </summary>
    public stQuestProcess()
    {
        iCheckValue = CDefine.randSeed.Next(2, 5);
    }

    public bool bClear = false;
    public bool bReward = false;
    public DateTime dtRewardTime;

    private int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iProcess = CDefine.ANTI_CHEAT_I;
    public int iProcess
    {
        get { return m_iProcess - CDefine.ANTI_CHEAT_I; }
        set { m_iProcess = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iCheckProcess = CDefine.ANTI_CHEAT_I;
    public int iCheckProcess
    {
        get { return m_iCheckProcess - CDefine.ANTI_CHEAT_I; }
        set { m_iCheckProcess = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iCheckValue = CDefine.ANTI_CHEAT_I;
    public int iCheckValue
    {
        get { return m_iCheckValue - CDefine.ANTI_CHEAT_I; }
        set { m_iCheckValue = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iDateKey = CDefine.ANTI_CHEAT_I;
    public int iDateKey
    {
        get { return m_iDateKey - CDefine.ANTI_CHEAT_I; }
        set { m_iDateKey = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iClearCount = CDefine.ANTI_CHEAT_I;
    public int iClearCount
    {
        get { return m_iClearCount - CDefine.ANTI_CHEAT_I; }
        set { m_iClearCount = CDefine.ANTI_CHEAT_I + value; }
    }

	private int m_iPrevCash = CDefine.ANTI_CHEAT_I;
	public int iPrevCash
	{
		get { return m_iPrevCash - CDefine.ANTI_CHEAT_I; }
		set { m_iPrevCash = CDefine.ANTI_CHEAT_I + value; }
	}
	
	private int m_iAfterCash = CDefine.ANTI_CHEAT_I;
	public int iAfterCash
	{
		get { return m_iAfterCash - CDefine.ANTI_CHEAT_I; }
		set { m_iAfterCash = CDefine.ANTI_CHEAT_I + value; }
	}


    /// <summary>
    /// Checks that iProcess still agrees with the shadow value iCheckProcess = iProcess *
    /// iCheckValue. For example, with a multiplier of 3, SetProcess(7) stores 21, and 21 / 3 == 7
    /// passes. If iProcess were set to 8 directly, the check would fail.
    /// </summary>
    public bool SameProcess()
    {
        // A shadow of zero or less, which is the state before any SetProcess or AddProcess with a
        // positive value, always passes.
        if(iCheckProcess <= 0)
        {
            return true;
        }

        return (iProcess == (iCheckProcess / iCheckValue));
    }

    /// <summary>
    /// Progress must be changed through this method or AddProcess. Writing iProcess alone leaves
    /// the shadow stale and makes SameProcess false.
    /// </summary>
    public void SetProcess( int _iValue)
    {
        iProcess = _iValue;
        iCheckProcess = iProcess * iCheckValue;
    }

    /// <summary>
    /// Adds through the iProcess property, then recomputes the shadow from the new total.
    /// </summary>
    public void AddProcess(int _iValue)
    {
        iProcess += _iValue;
        iCheckProcess = iProcess * iCheckValue;
    }
}

public class stLiveItem
{
    public string strComment;
    public e_Section eSection;
    
    public e_LiveType eLiveType;

    public DateTime dtUseDate;
    public DateTime dtEndDate;
	public DateTime dtServerDate;
    public DateTime dtClientEndDate;				//클라이언트에서 남은 시간을 체크 하기 위한 변수
    public int iCodeName;
    public int iCodeExplain;
    public string strIcon;

    /// <summary>
    /// Float and int fields here are offset by CDefine.ANTI_CHEAT_F and CDefine.ANTI_CHEAT_I. The
    /// properties add the offset on write and subtract it on read.
    /// </summary>
    private float m_fItemValue = CDefine.ANTI_CHEAT_F;
    public float fItemValue
    {
        get { return m_fItemValue - CDefine.ANTI_CHEAT_F; }
        set { m_fItemValue = CDefine.ANTI_CHEAT_F + value; }
    }

    private int m_iSecond = CDefine.ANTI_CHEAT_I;
    public int iSecond
    {
        get { return m_iSecond - CDefine.ANTI_CHEAT_I; }
        set { m_iSecond = CDefine.ANTI_CHEAT_I + value; }
    }

    //이벤트에서의 기간 갱신
    private int m_iSaveSecond = CDefine.ANTI_CHEAT_I;
    public int iSaveSecond
    {
        get { return m_iSaveSecond - CDefine.ANTI_CHEAT_I; }
        set { m_iSaveSecond = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// True for all six guild skill buff types, covering both guild-issued and user-item variants.
    /// </summary>
    public bool NeedResetStats()
    {
        return eLiveType == e_LiveType.guild_skill_normal
	           || eLiveType == e_LiveType.guild_skill_dungeon
	           || eLiveType == e_LiveType.guild_skill_hellgate
	           || eLiveType == e_LiveType.guild_skill_normal_user
	           || eLiveType == e_LiveType.guild_skill_dungeon_user
	           || eLiveType == e_LiveType.guild_skill_hellgate_user;
    }

    /// <summary>
    /// Turns the server's remaining duration (dtEndDate - dtServerDate) into an end time on the
    /// real server clock from CWebManager. A buff the server says ends 2 hours after its date gets
    /// dtClientEndDate = now + 7200 s. The method then refreshes iSecond.
    /// </summary>
    public void Init()
    {
        TimeSpan Span = dtEndDate - dtServerDate;
        DateTime NowTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        dtClientEndDate = NowTime.AddSeconds(Span.TotalSeconds);

        CalcTime();
    }

	/// <summary>
	/// Returns -1 when dtServerDate is earlier than dtUseDate. Otherwise it recomputes and returns
	/// the seconds until dtClientEndDate.
	/// </summary>
	public int LimitTime( bool bInGame = false )
    {
		if( dtServerDate.Ticks < dtUseDate.Ticks )
			return -1;
			
		CalcTime( bInGame );

		return iSecond;
    }

	/// <summary>
	/// Sets iSecond from dtClientEndDate, which Init must have set first. The result goes negative
	/// after expiry unless bInGame clamps it.
	/// </summary>
	private void CalcTime( bool bInGame = false )
	{
		DateTime NowTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
		TimeSpan Span = dtClientEndDate - NowTime;
		iSecond = (int)Span.TotalSeconds;
		// In game, an expired item reports 0 rather than a negative count.
		if( bInGame && iSecond < 0 ) iSecond = 0;
	}

    public enum e_LiveType
    {
        goldup = 0,
        dropup = 1,
        arenaup = 2,
        tearsup = 3,
        chaosup = 4,

        ultra_pack = 5,
        super_pack = 6,

        potion_damageup = 11,

        // 유저 버프(유저 아이템)
        guild_skill_normal_user = 51,
        guild_skill_dungeon_user = 52,
        guild_skill_hellgate_user = 53,

        // 길드 버프(GuildInfo)
        guild_skill_normal = 101,
        guild_skill_dungeon = 102,
        guild_skill_hellgate = 103,

        // SaveFile leaves this type and the later ones out of the file: the guild buffs, which the
        // guild info hands out.
        FIRST_TIME_USING = guild_skill_normal,
    };

    /// <summary>
    /// Maps the guild-issued and user-item variants of each skill to the same index: 1 for normal,
    /// 2 for dungeon and 3 for hellgate. Any other type maps to 0.
    /// </summary>
    public static int GetGuildSkillIndex(e_LiveType _eLiveType)
    {
        if (_eLiveType == e_LiveType.guild_skill_normal || _eLiveType == e_LiveType.guild_skill_normal_user)
            return 1;
        else if (_eLiveType == e_LiveType.guild_skill_dungeon || _eLiveType == e_LiveType.guild_skill_dungeon_user)
            return 2;
        else if (_eLiveType == e_LiveType.guild_skill_hellgate || _eLiveType == e_LiveType.guild_skill_hellgate_user)
            return 3;

        return 0;
    }

    /// <summary>
    /// Matches only the guild-issued types (101–103). IsGuildSkillUser below covers the 51–53 user
    /// variants.
    /// </summary>
    public static bool IsGuildSkill(e_LiveType _eLiveType)
    {
        return _eLiveType == e_LiveType.guild_skill_normal || _eLiveType == e_LiveType.guild_skill_dungeon || _eLiveType == e_LiveType.guild_skill_hellgate;
    }

    public static bool IsGuildSkillUser(e_LiveType _eLiveType)
    {
        return _eLiveType == e_LiveType.guild_skill_normal_user || _eLiveType == e_LiveType.guild_skill_dungeon_user || _eLiveType == e_LiveType.guild_skill_hellgate_user;
    }

    public enum e_Section
    {
        potion = 0,
        boost,
    };
}


public class stDailyReward
{
    /// <summary>
    /// Byte fields use byte arithmetic, so the stored sum wraps modulo 256. Subtracting the offset
    /// and casting back still recovers any value from 0 to 255.
    /// </summary>
    private byte m_btCount = CDefine.ANTI_CHEAT_BT;
    public byte btCount
    {
        get { return (byte)(m_btCount - CDefine.ANTI_CHEAT_BT); }
        set { m_btCount = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    private byte m_btItemType = CDefine.ANTI_CHEAT_BT;
    public byte btItemType
    {
        get { return (byte)(m_btItemType - CDefine.ANTI_CHEAT_BT); }
        set { m_btItemType = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    private int m_iItemCount = CDefine.ANTI_CHEAT_I;
    public int iItemCount
    {
        get { return m_iItemCount - CDefine.ANTI_CHEAT_I; }
        set { m_iItemCount = CDefine.ANTI_CHEAT_I + value; }
    }
}


public class stEventInfo
{
    public string strEventName;
    public string strEventExplain;
    public int iCodeName;
    public int iCodeExplain;
    public DateTime dtStartDate;
    public DateTime dtEndDate;

    /// <summary>
    /// Like the other event classes, each int is stored shifted by CDefine.ANTI_CHEAT_I and reads 0
    /// until it is set.
    /// </summary>
    private int m_iIndex = CDefine.ANTI_CHEAT_I;
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iEventItem = CDefine.ANTI_CHEAT_I;
    public int iEventItem
    {
        get { return m_iEventItem - CDefine.ANTI_CHEAT_I; }
        set { m_iEventItem = CDefine.ANTI_CHEAT_I + value; }
    }
}

public class stEventReward
{
    private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iItemCount = CDefine.ANTI_CHEAT_I;
    public int iItemCount
    {
        get { return m_iItemCount - CDefine.ANTI_CHEAT_I; }
        set { m_iItemCount = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iGiftCard = CDefine.ANTI_CHEAT_I;
    public int iGiftCard
    {
        get { return m_iGiftCard - CDefine.ANTI_CHEAT_I; }
        set { m_iGiftCard = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iEventIndex = CDefine.ANTI_CHEAT_I;
    public int iEventIndex
    {
        get { return m_iEventIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iEventIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iLottery = CDefine.ANTI_CHEAT_I;
    public int iLottery
    {
        get { return m_iLottery - CDefine.ANTI_CHEAT_I; }
        set { m_iLottery = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iTradeCount = CDefine.ANTI_CHEAT_I;
    public int iTradeCount
    {
        get { return m_iTradeCount - CDefine.ANTI_CHEAT_I; }
        set { m_iTradeCount = CDefine.ANTI_CHEAT_I + value; }
    }
}

public class stEventEntry
{
    private int m_iEventIndex = CDefine.ANTI_CHEAT_I;
    public int iEventIndex
    {
        get { return m_iEventIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iEventIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    public int iItemIndex
    {
        get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    private int m_iEntryCount = CDefine.ANTI_CHEAT_I;
    public int iEntryCount
    {
        get { return m_iEntryCount - CDefine.ANTI_CHEAT_I; }
        set { m_iEntryCount = CDefine.ANTI_CHEAT_I + value; }
    }
}

public class cPVPInfo
{
    public int iPvpCount;                           //남은도전횟수
    public int iPvpMaxCount;                        //최대도전횟수
    public long lPvpCountDateKey;                   //도전횟수 초기화 데이터키
    public int iPoint;                              //포인트
    public int iRank;                               //등수
    public int iPvpWin;                             //승리횟수
    public int iPvpLose;                            //패배횟수
    public int iWinStreak;                          //연승횟수
    public int iPvpKey;                             //key
    public int iBattleCount;                        //배틀집계
    public int iUserCount;                          //총유저수
    public byte btRefresh;                          //무료새로고침 카운트
    public DateTime dtResetDate;                    //무료새로고침 리셋 날짜
    public DateTime dtChargeDate;

    public long lEnemySeq;                          //적유저 Seq
    public int iEnemyPvpKey;                        //적정보
    public int iEnemyPoint;                         //적포인트

    //봇
    public byte btBotCount;                 //봇 사용횟수
    public byte btBotLevel;                 //봇 레벨 (1= 본인보다 낮은 레벨, 2= 비슷한 레벨, 3= 본인보다 높은 레벨)
    #region 메서드
    /// <summary>
    /// Sets the count, wins and losses to zero, the rank to 0 and the points to 1000. Max count,
    /// streak, refresh data, enemy and bot fields keep their values.
    /// </summary>
    public void Reset()
    {
        iPvpCount = 0;
        iPoint = 1000;
        iRank = 0;
        iPvpWin = 0;
        iPvpLose = 0;
    }
    #endregion
}
