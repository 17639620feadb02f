/*
 * Holds a player's currencies, counters, team lineups, tutorial progress, purchase records and
 * quest progress on the client. Most numeric properties store the real value plus a
 * CDefine.ANTI_CHEAT_* offset and subtract it again on read. Diamond, cash, return, gold and life
 * also keep a check copy equal to the value times one of the iCheckValue multipliers. If a value
 * changes without going through its Set or Add method, the matching Same* call returns false. Team
 * access goes through the GetTeam overloads, which map a map type or requested type to one lazily
 * created cTeamInfo per e_TeamType. QuestProcessRegist creates or daily-resets progress entries,
 * then trims completed achievement quests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ScottGarland;

public partial class CUserInfo
{
    /// <summary>
    /// Same pattern as the properties below: the backing field holds value + CDefine.ANTI_CHEAT_I
    /// and the getter subtracts it, so the field never holds the plain number. Reads and writes
    /// must go through the property; assigning m_iUseCash directly would be read back shifted by
    /// the offset.
    /// </summary>
    public int iUseCash
    {
        get { return m_iUseCash - CDefine.ANTI_CHEAT_I;}
        set { m_iUseCash = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iCheckDiamond
    {
        get { return m_iCheckDiamond - CDefine.ANTI_CHEAT_I;}
        set { m_iCheckDiamond = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// BigInteger version of the offset pattern. It is the check copy that SameCash divides by
    /// iCheckValue.
    /// </summary>
    public BigInteger biCheckCash
    {
        get { return m_biCheckCash - CDefine.ANTI_CHEAT_BI; }
        set { m_biCheckCash = CDefine.ANTI_CHEAT_BI + value; }
    }

    public int iRoundNow
    {
        get { return m_iRoundNow - CDefine.ANTI_CHEAT_I; }
        set { m_iRoundNow = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iKillBoxCount
    {
        get { return m_iKillBoxCount - CDefine.ANTI_CHEAT_I; }
        set { m_iKillBoxCount = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iKillMonsterCount
    {
        get { return m_iKillMonsterCount - CDefine.ANTI_CHEAT_I; }
        set { m_iKillMonsterCount = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iDungeonCount
    {
        get { return m_iDungeonCount - CDefine.ANTI_CHEAT_I; }
        set { m_iDungeonCount = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iArenaCount
    {
        get { return m_iArenaCount - CDefine.ANTI_CHEAT_I; }
        set { m_iArenaCount = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iHellGateCount
    {
        get { return m_iHellGateCount - CDefine.ANTI_CHEAT_I; }
        set { m_iHellGateCount = CDefine.ANTI_CHEAT_I + value; }
    }

    public int iChaosCount
    {
        get { return m_iChaosCount - CDefine.ANTI_CHEAT_I; }
        set { m_iChaosCount = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Byte arithmetic is cast back to byte, so in the default unchecked context the sum wraps
    /// modulo 256 and every value 0..255 round-trips unchanged through set and get.
    /// </summary>
    public byte btReportType
    {
        get { return (byte)(m_btReportType - CDefine.ANTI_CHEAT_BT); }
        set { m_btReportType = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    /// <summary>
    /// Spendable cash is the total converted to int minus what iUseCash records as already spent.
    /// </summary>
    public int GetCash()
    {
		return BigInteger.ToInt32(biCash) - iUseCash;
    }

    public int GetDiamond()
    {
		return iDiamond;
    }

    /// <summary>
    /// A set bArenaRankKey makes the stored eArenaRankKey win over the rank computed by
    /// GetArenaRank.
    /// </summary>
    public string GetLeagueMark()
    {
        if(bArenaRankKey)
            return CDefine.GetLeagueMark((byte)eArenaRankKey);
        return CDefine.GetLeagueMark((byte)GetArenaRank());
    }

    /// <summary>
    /// Returns true only when the emblem has a stored time and that time is at or after _dateTime.
    /// A missing emblem or a stored time earlier than _dateTime returns false.
    /// </summary>
    public bool GetEmblemTime(int _iEmblem, DateTime _dateTime)
    {
        if (!dicEmblemTime.ContainsKey(_iEmblem))
            return false;

        var time = (dicEmblemTime[_iEmblem] - _dateTime).TotalSeconds;
        if (time < 0)
            return false;

        return true;
    }

    /// <summary>
    /// Multiplier for the diamond and cash check copies; iCheckValue2, 3 and 4 play the same role
    /// for return, gold and life.
    /// </summary>
    public int iCheckValue
    {
        get { return m_iCheckValue - CDefine.ANTI_CHEAT_I;}
        set { m_iCheckValue = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iCheckValue2
    {
        get { return m_iCheckValue2 - CDefine.ANTI_CHEAT_I;}
        set { m_iCheckValue2 = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iCheckValue3
    {
        get { return m_iCheckValue3 - CDefine.ANTI_CHEAT_I;}
        set { m_iCheckValue3 = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iCheckValue4
    {
        get { return m_iCheckValue4 - CDefine.ANTI_CHEAT_I;}
        set { m_iCheckValue4 = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Integer division recovers the value from its check copy; e.g. iCheckValue 7 and iDiamond 100
    /// give iCheckDiamond 700, and 700 / 7 == 100. There is no guard against a non-positive check
    /// here, so iCheckValue must be nonzero or the division throws.
    /// </summary>
    public bool SameDiamond()
    {
        return iDiamond == (iCheckDiamond / iCheckValue);
    }
    public void SetDiamond(int _iValue)
    {
        iDiamond = _iValue;
        // The check copy must be rewritten after every change to iDiamond, or SameDiamond stops
        // matching.
        iCheckDiamond = iDiamond * iCheckValue;
    }
    public void AddDiamond(int _iValue)
    {
        // The absolute value is added, so AddDiamond(-5) and AddDiamond(5) both raise the balance
        // by 5.
        if(_iValue < 0)
            _iValue = -_iValue;
        iDiamond = iDiamond + _iValue;
        iCheckDiamond = iDiamond * iCheckValue;
    }

    public bool SameCash()
    {
        // A check copy of zero or less counts as matching, so an unset iCheckValue (product 0)
        // never reports a mismatch.
        return biCheckCash <= 0 || biCash == (biCheckCash / iCheckValue);
    }
    public bool CheckPrevCash()
    {
        // Passes while the last rise in cash is at most 25000. SetCash makes the difference zero.
        // After AddCash, the difference is just the amount added; e.g. 1000 plus 30000 gives a
        // difference of 30000 and returns false.
        return biCash - biPrevCash <= 25000;
    }
    public void SetCash(BigInteger _biValue)
    {
        // biPrevCash is set to the new value itself, so a fresh SetCash always passes
        // CheckPrevCash.
        biPrevCash = _biValue;
        biCash = _biValue;
        biCheckCash = biCash * iCheckValue;
    }
    public void AddCash(BigInteger _biValue)
    {
        // Snapshot the old balance before adding, both for CheckPrevCash and for the spend test
        // below.
        biPrevCash = biCash;
        biCash = biCash + _biValue;
        biCheckCash = biCash * iCheckValue;

        // A drop in cash means a negative amount was added, that is, cash was spent. Such a drop
        // reports one "ruby" quest event.
        if (biPrevCash > biCash)
            SetQuestEventResult("ruby", 1);
    }

    public bool SameReturn()
    {
        return biCheckReturn <= 0 || biReturn == (biCheckReturn / iCheckValue2);
    }
    /// <summary>
    /// Same value/check-copy pairing as cash, but multiplied by iCheckValue2 and without a
    /// previous-value record.
    /// </summary>
    public void SetReturn(BigInteger _biValue)
    {
        biReturn = _biValue;
        biCheckReturn = biReturn * iCheckValue2;
    }
    public void AddReturn(BigInteger _biValue)
    {
        biReturn = biReturn + _biValue;
        biCheckReturn = biReturn * iCheckValue2;
    }

    public bool SameGold()
    {
        return biCheckGold <= 0 || biGold == (biCheckGold / iCheckValue3);
    }
    /// <summary>
    /// Unlike SetCash, biPrevGold keeps the balance from before the change, not the new value.
    /// </summary>
    public void SetGold(BigInteger _biValue)
    {
        biPrevGold = biGold;
        biGold = _biValue;
        biCheckGold = biGold * iCheckValue3;
    }
    public void AddGold(BigInteger _biValue)
    {
        biPrevGold = biGold;
        biGold = biGold + _biValue;
        biCheckGold = biGold * iCheckValue3;
    }
    /// <summary>
    /// Aligns the previous-gold snapshot with the current balance, so the next comparison starts
    /// from zero difference.
    /// </summary>
    public void SetPrevGold()
    {
        biPrevGold = biGold;
    }

    /// <summary>
    /// Int version of the pairing, with iCheckValue4 as multiplier; a non-positive check copy
    /// counts as matching.
    /// </summary>
    public bool SameLife()
    {
        return iCheckLife <= 0 || iLife == (iCheckLife / iCheckValue4);
    }
    public void SetLife(int _iValue)
    {
        iLife = _iValue;
        iCheckLife = iLife * iCheckValue4;
    }
    public void AddLife(int _iValue)
    {
        iLife = iLife + _iValue;
        iCheckLife = iLife * iCheckValue4;
    }

    /// <summary>
    /// Returns the code of the first failed check, where 6 is skill power, 7 is upgrade and 9 is
    /// level. The checks run in that order for each character in list order, and null entries are
    /// skipped. The result is 0 when every character passes or the list is empty.
    /// </summary>
    public byte SameCharacter()
    {
        CCharacter pCharacter = null;
        for(int i=0;i<lstCharacter.Count;i++)
        {
            pCharacter = lstCharacter[i];
            if(pCharacter == null)
                continue;

            if(!pCharacter.SameSkillPower())
                return 6;
            if(!pCharacter.SameUpgrade())
                return 7;
            if(!pCharacter.SameLevel())
                return 9;
        }
        return 0;
    }
    /// <summary>
    /// Returns 10 for the first training item whose count check fails, 0 otherwise; null entries
    /// are skipped.
    /// </summary>
    public byte SameTrainingItem()
    {
        cTrainingItem pTrainingItem = null;
        for (int i = 0; i < m_lstTrainingItem.Count; i++)
        {
            pTrainingItem = m_lstTrainingItem[i];
            if (pTrainingItem == null)
                continue;

            if (!pTrainingItem.SameItemCount())
                return 10;
        }
        return 0;
    }
    /// <summary>
    /// Returns 11 for the first item whose count check fails, 0 otherwise; null entries are
    /// skipped.
    /// </summary>
    public byte SameItem()
    {
        CItem pItem = null;
        for(int i=0;i<lstItem.Count;i++)
        {
            pItem = lstItem[i];
            if(pItem == null)
                continue;

            if(!pItem.SameItemCount())
                return 11;
        }
        return 0;
    }

    public short sHunterRank { 
        get { return (short)(m_sHunterRank - CDefine.ANTI_CHEAT_S);}
        set { m_sHunterRank = (short)(CDefine.ANTI_CHEAT_S + value); }
    }
    public byte btFriendMax                         // 친구 수
    {
        get { return (byte)(m_btFriendMax - CDefine.ANTI_CHEAT_BT); }
        set { m_btFriendMax = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }
    public byte btMaxTrainingExpand                 // 훈련 아이템 확장
    {
        get { return (byte)(m_btMaxTrainingExpand - CDefine.ANTI_CHEAT_BT); }
        set { m_btMaxTrainingExpand = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }
    public byte btMaxTrainingHunter                 // 훈련 가능 헌터 수
    {
        get { return (byte)(m_btMaxTrainingHunter - CDefine.ANTI_CHEAT_BT); }
        set { m_btMaxTrainingHunter = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public int iCountryCount                        // 공략집 국가 ID
    {
        get { return m_iCountryCount - CDefine.ANTI_CHEAT_I; }
        set { m_iCountryCount = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iGuildCreateCount                    // 길드 생성 수
    {
        get { return m_iGuildCreateCount - CDefine.ANTI_CHEAT_I; }
        set { m_iGuildCreateCount = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iEventRecommendCount                 // 추천자 ID
    {
        get { return m_iEventRecommendCount - CDefine.ANTI_CHEAT_I; }
        set { m_iEventRecommendCount = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iEventLinkCount                      // 링크자 ID
    {
        get { return m_iEventLinkCount - CDefine.ANTI_CHEAT_I; }
        set { m_iEventLinkCount = CDefine.ANTI_CHEAT_I + value; }
    }

    public List<string> lstPurchaseInfo
    {
        get { return m_lstPurchaseInfo; }
    }

    public List<string> lstInstallAppReward
    {
        get { return m_lstInstallAppReward; }
    }

    /// <summary>
    /// Float offset: adding and later subtracting CDefine.ANTI_CHEAT_F can round, so the getter may
    /// differ slightly from the value set.
    /// </summary>
    public float fUniteStats
    {
        get { return m_fUniteStats - CDefine.ANTI_CHEAT_F; }
        set { m_fUniteStats = CDefine.ANTI_CHEAT_F + value; }
    }

    /// <summary>
    /// One counter serves both types: a relic summon adds 1 and an equip summon adds 10. Any other
    /// type string leaves it unchanged.
    /// </summary>
    public void SummonFree(string strType)
    {
        if(strType == "relric")
            iRelricSummonFree++;
        else if(strType == "equip")
            iRelricSummonFree += 10;
    }
    // 소환 무료 횟수 확인용
    public bool IsSummonFree(string strType)
    {
        // Here strSummonFree is not read.
        string strSummonFree = iRelricSummonFree.ToString();
        // Relic counts as free when the counter is a multiple of 10, equip only while the counter
        // is below 10. For example, 0 is free for both, 1 only for equip, and 10 only for relic.
        if(strType == "relric")
            return iRelricSummonFree % 10 == 0;
        else if(strType == "equip")
            return (iRelricSummonFree / 10) == 0;

        return false;
    }

    // 옵션 스탯 테스트
    public void ClearOptionStats()
    {
        // Entries are stored offset by CDefine.ANTI_CHEAT_F; after Clear every GetOptionStats call
        // returns 0 until values are added again.
        m_dicOption.Clear();
    }
    public void RemoveOptionStats(CItem.e_OptionType eOptionType)
    {
        m_dicOption.Remove(eOptionType);
    }
    public void AddOptionStats(CItem.e_OptionType eOptionType, float fTypeOption)
    {
        // Unit_hit is never recorded by AddOptionStats or SetOptionStats, so GetOptionStats for it
        // stays 0 unless the entry is put in some other way.
        if (eOptionType == CItem.e_OptionType.Unit_hit)
            return;

        // A new entry starts at the bare offset, which decodes to 0.
        if (!m_dicOption.ContainsKey(eOptionType))
            m_dicOption.Add(eOptionType, CDefine.ANTI_CHEAT_F);

        m_dicOption[eOptionType] = m_dicOption[eOptionType] + fTypeOption;
        // Clamp so the decoded total never goes below 0; e.g. stored 0 + 3 then adding -5 ends at
        // 0, not -2.
        if (m_dicOption[eOptionType] < CDefine.ANTI_CHEAT_F)
            m_dicOption[eOptionType] = CDefine.ANTI_CHEAT_F;
    }
    public void SetOptionStats(CItem.e_OptionType eOptionType, float fTypeOption)
    {
        if (eOptionType == CItem.e_OptionType.Unit_hit)
            return;

        if (!m_dicOption.ContainsKey(eOptionType))
            m_dicOption.Add(eOptionType, CDefine.ANTI_CHEAT_F);

        // Overwrites rather than accumulates, and no clamp is applied, so a negative fTypeOption
        // reads back as negative.
        m_dicOption[eOptionType] = CDefine.ANTI_CHEAT_F + fTypeOption;
    }
    public float GetOptionStats(CItem.e_OptionType eOptionType)
    {
        if (!m_dicOption.ContainsKey(eOptionType))
            return 0.0f;
        // Missing types read as 0; present ones are decoded by removing the offset.
        return m_dicOption[eOptionType] - CDefine.ANTI_CHEAT_F;
    }

    public void ResetTeam(e_TeamType eTeamType)
    {
        // The GetTeam(e_TeamType) overload runs without bForce here, so a pve request resolves to
        // pve2 or pve3 when btSelectPveTeam selects them.
        cTeamInfo pTeam = GetTeam(eTeamType);
        pTeam.Reset();

        // After the reset the team holds two entries, built from (0, 0, 0) and (1, 1, 0).
        pTeam.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
        pTeam.AddTeamCharacter(new cTeamCharacter(1, 1, 0));
    }
    // [최적화] 팀 진영 설정
    public void SetTeamFormation(e_TeamType eTeamType, e_TeamFormation eTeamFormation, bool bForce = false)
    {
        // With bForce true, GetTeam skips the pve2/pve3 redirection and uses eTeamType as given.
        cTeamInfo pTeam = GetTeam(eTeamType, bForce);
        pTeam.eTeamFormation = eTeamFormation;
    }
    // [최적화] 팀 캐릭터 추가
    public void AddTeamCharacter(e_TeamType eTeamType, cTeamCharacter pTeamCharacter, bool bForce = false)
    {
        cTeamInfo pTeam = GetTeam(eTeamType, bForce);
        pTeam.AddTeamCharacter(pTeamCharacter);
    }
    // * 현재 사용중인 팀에 캐릭터 추가 요청
    public void AddTeamCharacter(int iCharacterIndex, int iUnitIndex, int iSkinIndex)
    {
        // Uses the team chosen from the currently selected map, not a fixed type.
        cTeamInfo pTeam = GetTeam();
        pTeam.AddTeamCharacter(iCharacterIndex, iUnitIndex, iSkinIndex);
    }
    // * 자유팀 전용으로 대체
    public void DiscardTeamCharacter(byte btSlot)
    {
        cTeamInfo pTeam = GetTeam();
        pTeam.RemoveTeamAuto(btSlot);
    }
    /// <summary>
    /// Searches the current map's team and returns the first slot, in dictionary enumeration order,
    /// whose character index matches; null when none does.
    /// </summary>
    public cTeamCharacter GetTeamCharacter(int iCharacterIndex)
    {
        cTeamInfo pTeam = GetTeam();
        foreach(byte btSlot in pTeam.dicTeamCharacter.Keys)
        {
            if(pTeam.dicTeamCharacter[btSlot].iCharacterIndex == iCharacterIndex)
                return pTeam.dicTeamCharacter[btSlot];
        }
        return null;
    }

    /// <summary>
    /// Starts from pve and only changes the type when a game mode exists and a map index is
    /// positive. A nonzero iSelectMapForce replaces the game mode's selected map. Map types with no
    /// branch below keep pve.
    /// </summary>
    public cTeamInfo GetTeam(int iSelectMapForce = 0)
    {
        e_TeamType eTeamType = e_TeamType.pve;

        if(CSingleton<CClient>.Instance.pGameMode != null)
        {
            int iSelectMap = iSelectMapForce;
            if(iSelectMap == 0)
                iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
            if(iSelectMap > 0)
            {
                CMapControl pMapControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
                stMapInfo info = pMapControl.GetMapInfo(iSelectMap);
                
                // Rotation maps move to pve2 or pve3 when btSelectPveTeam is 1 or 2; any other
                // value stays on pve.
                if(info.eType == stMapInfo.e_Type.rotation)
                {
                    if (btSelectPveTeam == 1)
                        eTeamType = e_TeamType.pve2;
                    else if (btSelectPveTeam == 2)
                        eTeamType = e_TeamType.pve3;
                }
                else if(info.eType == stMapInfo.e_Type.pvp)
                    eTeamType = e_TeamType.pvpBuffer;
                else if(info.eType == stMapInfo.e_Type.chaos)
                    eTeamType = e_TeamType.chaosBuffer;
                else if(info.eType == stMapInfo.e_Type.challenge)
                    eTeamType = e_TeamType.challenge;
                else if(info.eType == stMapInfo.e_Type.gold)
                    eTeamType = e_TeamType.gold;
                else if(info.eType == stMapInfo.e_Type.exp)
                    eTeamType = e_TeamType.exp;
                else if(info.eType == stMapInfo.e_Type.illusion)
                    eTeamType = e_TeamType.illusion;
                else if(info.eType == stMapInfo.e_Type.boss)
                    eTeamType = e_TeamType.boss;
                else if(info.eType == stMapInfo.e_Type.mirror)
                    eTeamType = e_TeamType.mirror;
                else if(info.eType == stMapInfo.e_Type.time)
                    eTeamType = e_TeamType.time;
                else if(info.eType == stMapInfo.e_Type.day_of_week)
                {
                    eTeamType = e_TeamType.pve;
                    if (btSelectPveTeam == 1)
                        eTeamType = e_TeamType.pve2;
                    else if (btSelectPveTeam == 2)
                        eTeamType = e_TeamType.pve3;
                }
                else if(info.eType == stMapInfo.e_Type.tournament)
                    eTeamType = e_TeamType.tournamentBuffer;
                else if(info.eType == stMapInfo.e_Type.guild_raid)
                    eTeamType = e_TeamType.guild_raid;
                else if(info.eType == stMapInfo.e_Type.guild_newraid)
                    eTeamType = e_TeamType.guild_newraid;
                else if(info.eType == stMapInfo.e_Type.guild_war)
                    eTeamType = e_TeamType.guild_war_Buffer;
                else if (info.eType == stMapInfo.e_Type.guild_coop)
                    eTeamType = e_TeamType.guild_coop;
            }
        }

        // Creates the team on first request, so this never returns null and each team type maps to
        // one shared instance in m_dicTeamInfo.
        if(!m_dicTeamInfo.ContainsKey(eTeamType))
        {
            cTeamInfo pNewTeam = new cTeamInfo();
            pNewTeam.eTeamType = eTeamType;

            m_dicTeamInfo.Add(eTeamType, pNewTeam);
        }
        return m_dicTeamInfo[eTeamType];
    }
    public cTeamInfo GetTeam(e_TeamType eTeamType, bool bForce = false)
    {
        // none is treated as a pve request.
        if(eTeamType == e_TeamType.none)
            eTeamType = e_TeamType.pve;
        if(!bForce)
        {
            // Without bForce, the pve family follows btSelectPveTeam. With 1, pve becomes pve2 and
            // pveBuffer becomes pve2Buffer. With 2, they become pve3 and pve3Buffer. Other types
            // are never redirected.
            if(eTeamType == e_TeamType.pve || eTeamType == e_TeamType.pveBuffer)
            {
                if (btSelectPveTeam == 1)
                {
                    if (eTeamType == e_TeamType.pve)
                        eTeamType = e_TeamType.pve2;
                    else
                        eTeamType = e_TeamType.pve2Buffer;
                }
                else if (btSelectPveTeam == 2)
                {
                    if (eTeamType == e_TeamType.pve)
                        eTeamType = e_TeamType.pve3;
                    else
                        eTeamType = e_TeamType.pve3Buffer;
                }
            }
        }
        // Same lazy creation as the map-based overload, sharing the same dictionary.
        if(!m_dicTeamInfo.ContainsKey(eTeamType))
        {
            cTeamInfo pNewTeam = new cTeamInfo();
            pNewTeam.eTeamType = eTeamType;

            m_dicTeamInfo.Add(eTeamType, pNewTeam);
        }
        return m_dicTeamInfo[eTeamType];
    }

    public int GetTeamCharacterCount(e_TeamType eTeamType)
    {
        cTeamInfo pTeam = GetTeam(eTeamType);
        return pTeam.CharacterCount();
    }
    public bool CheckTeam(e_TeamType eTeamType, int iIndex)
    {
        cTeamInfo pTeam = GetTeam(eTeamType);
        return pTeam.CheckTeam(iIndex);
    }

    /// <summary>
    /// Gives each character the count of characters with strictly lower biCalcPower. Powers 50, 80,
    /// 80 give ranks 0, 1, 1, so ties share a rank. It compares every pair, so cost grows with the
    /// square of the list size.
    /// </summary>
    public void SortCalcPower()
    {
        for(int i = 0; i < lstCharacter.Count; i++)
        {
            byte btSortCalcPower = 0;
            for(int c = 0; c < lstCharacter.Count; c++)
            {
                if(lstCharacter[c].biCalcPower < lstCharacter[i].biCalcPower)
                    btSortCalcPower++;
            }
            lstCharacter[i].btSortCalcPower = btSortCalcPower;
        }
    }

    /// <summary>
    /// The result is (orderA - orderB) - 100 * (rankA - rankB), so a higher power rank sorts first.
    /// For example, A with order 3 and rank 2 against B with order 1 and rank 0 gives 2 - 200 =
    /// -198, so A comes first. With equal ranks, the lower iOrder comes first.
    /// </summary>
    public static int SortByOrder(CCharacter a, CCharacter b)
    {
        int iPowerA = (a.btSortCalcPower) * 100;
        int iPowerB = (b.btSortCalcPower) * 100;
        return (a.sCharacterInfo.iOrder - b.sCharacterInfo.iOrder) - (iPowerA - iPowerB);
    }

    /// <summary>
    /// Depends on SortCalcPower having refreshed btSortCalcPower, since SortByOrder reads it.
    /// Characters of type azit are left out. The sum covers the first five after sorting, or all of
    /// them if fewer remain.
    /// </summary>
    public BigInteger GetHightTeamPower()
    {
        List<CCharacter> list = new List<CCharacter>();
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            if (lstCharacter[i].sCharacterInfo.eCharacter != stCharacterInfo.e_Character.azit)
                list.Add(lstCharacter[i]);
        }

        list.Sort(SortByOrder);

        BigInteger biPower = 0;
        for (int i = 0; i < 5; i++)
        {
            if(i < list.Count)
                biPower += list[i].biCalcPower;
        }

        return biPower;
    }
    public BigInteger CalcTeamPower(e_TeamType eTeamType)
    {
        BigInteger biPower = GetTeam(eTeamType).CalcTeamPower(this);

        // A zero record is seeded from the first computed power, so only later calls can register
        // a rise.
        if (biPrevTeamPower == 0)
            biPrevTeamPower = biPower;
        // biPrevTeamPower only ever rises, holding the highest team power computed so far.
        if (biPrevTeamPower < biPower)
        {
            biPrevTeamPower = biPower;

            // Only a new high under the google login sets the alarm flags, and only when a
            // team-power ranking id exists for the user's current character index.
            if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google)
            {
                CAchieveControl pAchieveControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL) as CAchieveControl;
                string strRankingId = pAchieveControl.GetRankingID(stRanking.e_Type.teamPower, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex);
                if (!string.IsNullOrEmpty(strRankingId))
                {
                    CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
                    CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = true;
                }
            }
        }
        // The computed power is returned whether or not it set a new high.
        return biPower;
    }
    /// <summary>
    /// The setter replaces the whole dictionary; GetTeam indexes it directly, so it must not be set
    /// to null.
    /// </summary>
    public Dictionary<e_TeamType, cTeamInfo> dicTeamInfo
    {
        get { return m_dicTeamInfo; }
        set { m_dicTeamInfo = value; }
    }

    public void SaveMyTutorial(int iTutorialIndex)
    {
        CTutorialControl pTutorialControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL) as CTutorialControl;

        stTutorial sTutorial = pTutorialControl.GetTutorial(iTutorialIndex);
        // An index of 0 means the tutorial was not found, and nothing is saved.
        if (sTutorial.iIndex == 0)
            return;

        // A tutorial already recorded is left alone, which also skips backfilling earlier ones.
        if (!lstTutorial[sTutorial.eType].Exists((value) => { return iTutorialIndex == value; }))
        {
            if (!pTutorialControl.dicTutorial.ContainsKey(iTutorialIndex))
                return;
            // Saving is only done when the tutorial's order appears in the ordered table for its
            // type.
            if (pTutorialControl.dicOrderTutorial[sTutorial.eType].ContainsKey(pTutorialControl.dicTutorial[iTutorialIndex].iOrder))
            {
                lstTutorial[sTutorial.eType].Add(iTutorialIndex);

                // Also records every earlier-ordered tutorial of the same type not yet saved. With
                // orders 1, 2 and 3, saving order 3 records 1 and 2 too. The loop stops at the
                // first order not below the saved one, so it relies on keys enumerating in
                // ascending order.
                foreach (int iOrder in pTutorialControl.dicOrderTutorial[sTutorial.eType].Keys)
                {
                    if (iOrder < pTutorialControl.dicTutorial[iTutorialIndex].iOrder)
                    {
                        if (!lstTutorial[sTutorial.eType].Exists((value) =>
                        {
                            return pTutorialControl.dicOrderTutorial[sTutorial.eType][iOrder].iIndex == value;
                        }))
                        {
                            lstTutorial[sTutorial.eType].Add(pTutorialControl.dicOrderTutorial[sTutorial.eType][iOrder].iIndex);
                        }
                    }
                    else
                        break;
                }
            }
        }
    }

    public bool CheckSimpleTutorial(int iTutorial)
    {
        // lstSimpleTutorial is used as a set of completed indices.
        return lstSimpleTutorial.Exists((value) => { return iTutorial == value; });
    }

    public void SaveSimpleTutorial(int iTutorial)
    {
        if (!CheckSimpleTutorial(iTutorial))
            lstSimpleTutorial.Add(iTutorial);
    }

    public bool GetDungeonReward(string strType, int iPVPReward)
    {
        // The strType key must already exist in dicDungeonReward, or the indexer throws
        // KeyNotFoundException.
        return dicDungeonReward[strType].Exists((value) => { return iPVPReward == value; }) == true;
    }

    public void SaveDungeonReward(string strType, int iPVPReward)
    {
        // Adds the reward id once; repeats are ignored, and strType must already be a key.
        if (!dicDungeonReward[strType].Exists((value) => { return iPVPReward == value; }))
            dicDungeonReward[strType].Add(iPVPReward);
    }

    // InApp PurchaseInfo
    public void AddPurchaseInfo(string strValue)
    {
        // Rejects null or empty ids, ids of 100 characters or more (so 99 is the longest kept),
        // and duplicates.
        if (string.IsNullOrEmpty(strValue))
            return;

        if (strValue.Length >= 100)
            return;

        if (m_lstPurchaseInfo.Exists((value) => { return strValue == value; }))
            return;

        m_lstPurchaseInfo.Add(strValue);
    }

    /// <summary>
    /// Plain linear search with ordinal string equality.
    /// </summary>
    public bool ExistPurchaseInfo(string strValue)
    {
        for (int i = 0; i < m_lstPurchaseInfo.Count; i++)
        {
            if (m_lstPurchaseInfo[i] == strValue)
                return true;
        }
        return false;
    }

    // AppInfo InApp Purchase
    public void AddInstallAppReward(string strInstallAppReward)
    {
        // Unlike AddPurchaseInfo, no empty or length check is made, only the duplicate check.
        if (m_lstInstallAppReward.Exists((value) => { return strInstallAppReward == value; }))
            return;

        m_lstInstallAppReward.Add(strInstallAppReward);
    }

    public bool ExistAddInstallAppReward(string strInstallAppReward)
    {
        for (int i = 0; i < m_lstInstallAppReward.Count; i++)
        {
            if (m_lstInstallAppReward[i] == strInstallAppReward)
                return true;
        }
        return false;
    }

    // iOS InApp PurchaseInfo
    public List<string> lstiOSPurchaseInfo
    {
        get { return m_lstiOSPurchaseInfo; }
    }

    public void AddiOSPurchaseInfo(string strValue)
    {
        if (m_lstiOSPurchaseInfo.Exists((value) => { return strValue == value; }))
            return;

        m_lstiOSPurchaseInfo.Add(strValue);
    }

    public bool ExistiOSPurchaseInfo(string strValue)
    {
        for (int i = 0; i < m_lstiOSPurchaseInfo.Count; i++)
        {
            if (m_lstiOSPurchaseInfo[i] == strValue)
                return true;
        }
        return false;
    }

    // NoneConsume InApp Purchase
    public List<string> lstNoneConsumePurchaseInfo
    {
        get { return m_lstNoneConsumePurchaseInfo; }
    }

    /// <summary>
    /// Duplicates are ignored; no length or empty check is made.
    /// </summary>
    public void AddNoneConsumePurchaseInfo(string strValue)
    {
        if (m_lstNoneConsumePurchaseInfo.Exists((value) => { return strValue == value; }))
            return;

        m_lstNoneConsumePurchaseInfo.Add(strValue);
    }

    public bool ExistNoneConsumePurchaseInfo(string strValue)
    {
        for (int i = 0; i < m_lstNoneConsumePurchaseInfo.Count; i++)
        {
            if (m_lstNoneConsumePurchaseInfo[i] == strValue)
                return true;
        }
        return false;
    }

    // [퀘스트]
    public void QuestProcessRegist()
    {
        // REGIST NEW [QUEST PROCESS]
        CQuestControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL) as CQuestControl;
        // GetListQuest supplies the quests whose progress entries are created or refreshed below.
        List<stQuest> lstQuest = pControl.GetListQuest();

        DateTime dateTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        // A yyyyMMdd integer from server time, so a later day always compares greater than an
        // earlier one.
        int iDateKey = int.Parse(dateTime.ToString("yyyyMMdd"));


        for (int i = 0; i < lstQuest.Count; i++)
        {
            // Completed quests get no progress entry. Both dictionaries are indexed by eAction
            // directly, so every action key must already exist.
            if (m_dicQuestComplete[lstQuest[i].eAction].ContainsKey(lstQuest[i].iIndex))
                continue;

            if (!m_dicQuestProcess[lstQuest[i].eAction].ContainsKey(lstQuest[i].iIndex))
            {
                stQuestProcess pQuestProcess = new stQuestProcess();
                pQuestProcess.iIndex = lstQuest[i].iIndex;

                // 조건이 다르면서, 완료된 퀘스트만
                if (lstQuest[i].iConditionIndex > 0 && m_dicQuestComplete[lstQuest[i].eAction].ContainsKey(lstQuest[i].iConditionIndex))
                    pQuestProcess.SetProcess(m_dicQuestComplete[lstQuest[i].eAction][lstQuest[i].iConditionIndex].iProcess);
                else
                    pQuestProcess.SetProcess(0);

                pQuestProcess.iClearCount = 0;
                pQuestProcess.bClear = false;
                pQuestProcess.bReward = false;

                // Only daily quests get a date stamp; the reset branch below compares it.
                if (lstQuest[i].eQuestType == CQuestControl.e_QuestType.daily)
                    pQuestProcess.iDateKey = iDateKey;

                m_dicQuestProcess[lstQuest[i].eAction].Add(pQuestProcess.iIndex, pQuestProcess);
            }
            else
            {
                // 일일 일경우
                if (lstQuest[i].eQuestType == CQuestControl.e_QuestType.daily &&
                    m_dicQuestProcess[lstQuest[i].eAction][lstQuest[i].iIndex].iDateKey < iDateKey)
                {
                    m_dicQuestProcess[lstQuest[i].eAction][lstQuest[i].iIndex].iDateKey = iDateKey;
                    m_dicQuestProcess[lstQuest[i].eAction][lstQuest[i].iIndex].SetProcess(0);
                    m_dicQuestProcess[lstQuest[i].eAction][lstQuest[i].iIndex].bClear = false;
                    m_dicQuestProcess[lstQuest[i].eAction][lstQuest[i].iIndex].bReward = false;
                }
            }
        }

        // x개만 남기고 다 지우기
        Dictionary<CQuestControl.e_Action, Dictionary<int, List<stQuestProcess>>> dicQuestProcess = new Dictionary<CQuestControl.e_Action, Dictionary<int, List<stQuestProcess>>>();
        // Groups completed achievement quests by action and by iConditionClear1. Completed quests
        // of other types are left out of the trimming.
        foreach (CQuestControl.e_Action eQuestComplete in m_dicQuestComplete.Keys)
        {
            foreach (int iQuestIndex in m_dicQuestComplete[eQuestComplete].Keys)
            {
                stQuest sQuest = pControl.GetQuestInfo(iQuestIndex);
                if (sQuest.eQuestType == CQuestControl.e_QuestType.achievement)
                {
                    if (!dicQuestProcess.ContainsKey(eQuestComplete))
                        dicQuestProcess.Add(eQuestComplete, new Dictionary<int, List<stQuestProcess>>());

                    if (!dicQuestProcess[eQuestComplete].ContainsKey(sQuest.iConditionClear1))
                        dicQuestProcess[eQuestComplete].Add(sQuest.iConditionClear1, new List<stQuestProcess>());

                    dicQuestProcess[eQuestComplete][sQuest.iConditionClear1].Add(m_dicQuestComplete[eQuestComplete][iQuestIndex]);
                }
            }
        }

        foreach (CQuestControl.e_Action eQuestComplete in dicQuestProcess.Keys)
        {
            foreach (int iQuestIndex in dicQuestProcess[eQuestComplete].Keys)
            {
                // Ascending by progress, so the last three entries hold the highest progress.
                dicQuestProcess[eQuestComplete][iQuestIndex].Sort(SortByOrderQuestProcess);

                int iTotalCount = dicQuestProcess[eQuestComplete][iQuestIndex].Count;
                // Everything before the last three is removed. For example, five entries with
                // progress 10 to 50 give 2, which drops 10 and 20. Groups of three or fewer give
                // zero or less and lose nothing.
                int iMaxRemainCount = iTotalCount - 3;

                for (int i = 0; i < dicQuestProcess[eQuestComplete][iQuestIndex].Count; i++)
                {
                    if (i < iMaxRemainCount)
                        m_dicQuestComplete[eQuestComplete].Remove(dicQuestProcess[eQuestComplete][iQuestIndex][i].iIndex);
                }
            }
        }
    }
    /// <summary>
    /// Ascending by iProcess, using plain int subtraction.
    /// </summary>
    public static int SortByOrderQuestProcess(stQuestProcess a, stQuestProcess b)
    {
        return (a.iProcess - b.iProcess);
    }

    /// <summary>
    /// Only adds zero-progress entries for the listed quests that have none. Unlike
    /// QuestProcessRegist, it does not carry over a prerequisite's progress, set a date stamp or
    /// reset daily quests.
    /// </summary>
    public void QuestProcessDisplayUpdate(byte btQuestType)
    {
        CQuestControl pControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL) as CQuestControl;
        List<stQuest> lstQuest = pControl.GetListQuestDisplayUpdate(btQuestType);

        for (int i = 0; i < lstQuest.Count; i++)
        {
            // Completed quests are skipped, and every action key must already exist in both
            // dictionaries.
            if (m_dicQuestComplete[lstQuest[i].eAction].ContainsKey(lstQuest[i].iIndex))
                continue;

            if (!m_dicQuestProcess[lstQuest[i].eAction].ContainsKey(lstQuest[i].iIndex))
            {
                stQuestProcess pQuestProcess = new stQuestProcess();
                pQuestProcess.iIndex = lstQuest[i].iIndex;
                pQuestProcess.SetProcess(0);
                pQuestProcess.iClearCount = 0;
                pQuestProcess.bClear = false;
                pQuestProcess.bReward = false;

                m_dicQuestProcess[lstQuest[i].eAction].Add(pQuestProcess.iIndex, pQuestProcess);
            }
        }
    }
}
