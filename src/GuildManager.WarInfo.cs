/*
 * Exchanges guild raid and guild war data with the account server: it builds form requests, sends
 * them through a web manager coroutine, and parses the SimpleJSON replies into the user's guild,
 * friend, team and war objects. Each reply is an array of arrays of rows, and each row's
 * strSection field picks which object the row updates. A guild war refresh starts with
 * RequestGuildWarInfo, whose reply goes to ResponseGuildWarInfo. Unless simple mode was requested,
 * that handler calls RequestWarCharacter, which asks for members whose war team power is still
 * zero. Unless forced, war requests are throttled by per-team-slot and overall refresh times
 * measured in unscaled seconds, and ResetWarCharacterRefreshTime clears them. The raid handler
 * fills in raid teams from the reply and builds estimated stats for listed members the reply left
 * at zero power.
 */
using UnityEngine;
using ScottGarland;

public partial class GuildManager : MonoBehaviour
{
    /// <summary>
    /// Works in two passes. First it applies TEAM and GRADE rows to guild friends' raid data. Then,
    /// for each user sequence in m_lstUserSeq whose raid power is still zero, it builds a default
    /// four-character roster with estimated stats and a summed power. It finishes by refreshing the
    /// raid UI and calling RequestRaidCharacter.
    /// </summary>
    private void ResponseRaidCharacter(string data)
    {
        // This runs before the guild check, so the popup is dismissed even when the method returns
        // early.
        m_CUI.EH_btn_popup_empty();

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild pGuild = pUserInfo.pGuild;
        // Without a guild there are no friend objects to update, so the whole reply is ignored and
        // RequestRaidCharacter is not called.
        if (pGuild == null)
        {
            return;
        }

        // Rows are read as reply[i][j]. A row whose strSection matches neither case is skipped.
        // int.Parse, long.Parse and byte.Parse throw on missing or non-numeric text, which aborts
        // the rest of the handler.
        var noiseJsonObject = SimpleJSON.JSON.Parse(data);

        for (int i = 0; i < noiseJsonObject.Count; i++)
        {
            for (int j = 0; j < noiseJsonObject[i].Count; j++)
            {
                switch ((string)noiseJsonObject[i][j]["strSection"])
                {
                    case "TEAM":
                        {
                            // A TEAM row carries one member's stored team power and five slot
                            // values. Rows for users who are not in this guild's friend list are
                            // dropped.
                            long lUserSeq = long.Parse((string)noiseJsonObject[i][j]["lUserSeq"]);
                            cFriend pFriend = pGuild.GetFriend(lUserSeq);
                            if (pFriend != null)
                            {
                                pFriend.pRaid.biTeamPower = new BigInteger((string)noiseJsonObject[i][j]["biTeamPower"]);
                                int iCharIndex1 = int.Parse((string)noiseJsonObject[i][j]["btSlot1"]);
                                int iCharIndex2 = int.Parse((string)noiseJsonObject[i][j]["btSlot2"]);
                                int iCharIndex3 = int.Parse((string)noiseJsonObject[i][j]["btSlot3"]);
                                int iCharIndex4 = int.Parse((string)noiseJsonObject[i][j]["btSlot4"]);
                                int iCharIndex5 = int.Parse((string)noiseJsonObject[i][j]["btSlot5"]);
                                // All five slot values are passed to AddCharacter unfiltered,
                                // including any that equal 99. Only the local team built below
                                // filters them out.
                                pFriend.pRaid.AddCharacter(0, iCharIndex1);
                                pFriend.pRaid.AddCharacter(1, iCharIndex2);
                                pFriend.pRaid.AddCharacter(2, iCharIndex3);
                                pFriend.pRaid.AddCharacter(3, iCharIndex4);
                                pFriend.pRaid.AddCharacter(4, iCharIndex5);

                                // For the local user, the guild_raid team is rebuilt from the same
                                // slot values so that the local team matches the server's.
                                if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                                {
                                    cTeamInfo pMyTeamInfo = pUserInfo.GetTeam(e_TeamType.guild_raid);
                                    pMyTeamInfo.Reset();
                                    // Slots holding 99 are left out. For slots 7, 99, 2, 99, 99
                                    // the team gets characters 7 and 2 at positions 0 and 2 only.
                                    if (iCharIndex1 != 99)
                                    {
                                        pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(0, iCharIndex1, 0));
                                    }
                                    if (iCharIndex2 != 99)
                                    {
                                        pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(1, iCharIndex2, 0));
                                    }
                                    if (iCharIndex3 != 99)
                                    {
                                        pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(2, iCharIndex3, 0));
                                    }
                                    if (iCharIndex4 != 99)
                                    {
                                        pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(3, iCharIndex4, 0));
                                    }
                                    if (iCharIndex5 != 99)
                                    {
                                        pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(4, iCharIndex5, 0));
                                    }

                                    // 이벤트에 대한 파워를 월드 파퓰레이션에서 업데이트 해준다.
                                    pUserInfo.ResetStatsPoint(false, false, e_TeamType.guild_raid, false, false);

                                    // 저장된 파워랑 현재 파워랑 틀리면 바뀌어 있다면 파워 다시계산해서 저장해줘야 한다.
                                    BigInteger biRaidTeamPower = pMyTeamInfo.CalcTeamPower(pUserInfo);
                                    
                                    // 이벤트에 대한 파워를 월드 파퓰레이션에서 원복시켜준다.
                                    pUserInfo.ResetStatsPoint(true, true);
                                    // If the power the server stored differs from the power
                                    // recalculated locally from the same team, the raid UI
                                    // restores its team info and runs its save handler with a null
                                    // sender.
                                    if (pFriend.pRaid.biTeamPower != biRaidTeamPower)
                                    {
                                        // When the raid UI is not open, nothing is saved here, so
                                        // the stored power keeps its differing value.
                                        CChildUI pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.guildRaid);
                                        if (pChildUI != null)
                                        {
                                            (pChildUI as CChildGuildRaidUI).RecoverTeamInfo();
                                            (pChildUI as CChildGuildRaidUI).EH_btn_SaveTeam(null);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "GRADE":
                        {
                            // A GRADE row carries the full stat block for one character of one
                            // friend. Rows for unknown friends are dropped.
                            long lUserSeq = long.Parse((string)noiseJsonObject[i][j]["lUserSeq"]);
                            cFriend pFriend = pGuild.GetFriend(lUserSeq);
                            if (pFriend != null)
                            {
                                // If no TEAM row has given this friend any characters, slots 0 to
                                // 3 are filled with character indices 0, 3, 1 and 5 so that the
                                // row has entries to update. The same roster appears in the
                                // fallback pass below.
                                if (pFriend.pRaid.GetCharacterCount() == 0)
                                {
                                    pFriend.pRaid.AddCharacter(0, 0);
                                    pFriend.pRaid.AddCharacter(1, 3);
                                    pFriend.pRaid.AddCharacter(2, 1);
                                    pFriend.pRaid.AddCharacter(3, 5);
                                }

                                // The row's character index is passed to GetCharacter. A null
                                // result drops the whole row without error.
                                int iCharIndex = int.Parse((string)noiseJsonObject[i][j]["iCharacterIndex"]);
                                cPVPChar pPVPChar = pFriend.pRaid.GetCharacter(iCharIndex);
                                if (pPVPChar != null)
                                {
                                    // Values are copied as sent. Attack, defence and max HP go
                                    // through the BigInteger string constructor, so they may
                                    // exceed the range of long.
                                    pPVPChar.iSkinIndex = int.Parse((string)noiseJsonObject[i][j]["iSkinIndex"]);
                                    pPVPChar.btGrade = byte.Parse((string)noiseJsonObject[i][j]["btGrade"]);
                                    pPVPChar.btMastery = byte.Parse((string)noiseJsonObject[i][j]["btMastery"]);
                                    pPVPChar.btMasterRank = byte.Parse((string)noiseJsonObject[i][j]["btMasterRank"]);
                                    pPVPChar.biAttack = new BigInteger((string)noiseJsonObject[i][j]["biAttack"]);
                                    pPVPChar.biDefence = new BigInteger((string)noiseJsonObject[i][j]["biDefence"]);
                                    pPVPChar.biMaxHP = new BigInteger((string)noiseJsonObject[i][j]["biMaxHP"]);
                                    pPVPChar.iCriticalPercent = int.Parse((string)noiseJsonObject[i][j]["iCriticalPercent"]);
                                    pPVPChar.iCriticalAttack = int.Parse((string)noiseJsonObject[i][j]["iCriticalAttack"]);
                                    pPVPChar.iAttackSpeed = int.Parse((string)noiseJsonObject[i][j]["iAttackSpeed"]);
                                    pPVPChar.iMoveSpeed = int.Parse((string)noiseJsonObject[i][j]["iMoveSpeed"]);
                                    pPVPChar.iDefencePenetrate = int.Parse((string)noiseJsonObject[i][j]["iDefencePenetrate"]);
                                    pPVPChar.iDefenceMastery = int.Parse((string)noiseJsonObject[i][j]["iDefenceMastery"]);
                                    pPVPChar.btSkill1 = byte.Parse((string)noiseJsonObject[i][j]["btSkill1"]);
                                    pPVPChar.btSkill2 = byte.Parse((string)noiseJsonObject[i][j]["btSkill2"]);
                                    pPVPChar.btSkill5 = byte.Parse((string)noiseJsonObject[i][j]["btSkill5"]);
                                    pPVPChar.btSkill11 = byte.Parse((string)noiseJsonObject[i][j]["btSkill11"]);
                                    pPVPChar.btSkill21 = byte.Parse((string)noiseJsonObject[i][j]["btSkill21"]);
                                    pPVPChar.btSkill25 = byte.Parse((string)noiseJsonObject[i][j]["btSkill25"]);
                                }
                            }
                        }
                        break;
                }
            }
        }

        // The character control is only used in the else branch below, for base stats of members
        // who are not the local user.
        CCharacterControl pCharacter = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        // m_lstUserSeq is the list of user sequences this pass fills in. RequestWarCharacter in
        // this class also clears and refills it.
        for (int i = 0; i < m_lstUserSeq.Count; i++)
        {
            cFriend pFriend = pGuild.GetFriend(m_lstUserSeq[i]);
            if (pFriend == null)
                continue;

            // Only friends whose raid power is still zero get fallback data. A friend given
            // nonzero power by a TEAM row above is left untouched.
            if (pFriend.pRaid.biTeamPower == 0)
            {
                if (pFriend.pRaid.GetCharacterCount() == 0)
                {
                    pFriend.pRaid.AddCharacter(0, 0);
                    pFriend.pRaid.AddCharacter(1, 3);
                    pFriend.pRaid.AddCharacter(2, 1);
                    pFriend.pRaid.AddCharacter(3, 5);
                }

                // The local user's real characters supply the stats. Other members get fixed
                // defaults plus table base stats.
                if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                {
                    // 이벤트에 대한 파워를 월드 파퓰레이션에서 업데이트 해준다.
                    pUserInfo.ResetStatsPoint(false, false, e_TeamType.guild_raid);

                    foreach (byte key in pFriend.pRaid.dicCharacter.Keys)
                    {
                        // Characters the user does not own are skipped, so their cPVPChar keeps
                        // whatever values it already held.
                        CCharacter pCharacterMine = pUserInfo.GetCharacter(pFriend.pRaid.dicCharacter[key].iCharacterIndex, 0);
                        if (pCharacterMine == null)
                        {
                            continue;
                        }

                        cPVPChar pPVPChar = pFriend.pRaid.GetCharacter(key);
                        if (pPVPChar != null)
                        {
                            pPVPChar.iSkinIndex = pCharacterMine.iSkin;
                            pPVPChar.btGrade = pCharacterMine.btGrade;
                            pPVPChar.btMastery = pCharacterMine.btMastery;
                            pPVPChar.btMasterRank = pCharacterMine.btMasterRank;
                            pPVPChar.biAttack = pCharacterMine.pPlayerInfo.biAttack;
                            pPVPChar.biDefence = pCharacterMine.pPlayerInfo.biDeffence;
                            pPVPChar.biMaxHP = pCharacterMine.pPlayerInfo.biMaxHP;
                            // Option stats are rounded by CDefine.ToHalfAdjust to zero decimal
                            // places before the int cast, instead of being truncated by the cast
                            // alone.
                            pPVPChar.iCriticalPercent = (int)CDefine.ToHalfAdjust(pCharacterMine.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease), 0);
                            pPVPChar.iCriticalAttack = (int)CDefine.ToHalfAdjust(pCharacterMine.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease), 0);
                            pPVPChar.iAttackSpeed = (int)CDefine.ToHalfAdjust(pCharacterMine.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease), 0);
                            pPVPChar.iMoveSpeed = (int)CDefine.ToHalfAdjust(pCharacterMine.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease), 0);
                            pPVPChar.iDefencePenetrate = (int)CDefine.ToHalfAdjust(pCharacterMine.GetOptionStats(CItem.e_OptionType.defencePenetrateIncrease), 0);
                            pPVPChar.iDefenceMastery = (int)CDefine.ToHalfAdjust(pCharacterMine.GetOptionStats(CItem.e_OptionType.defenceMasteryIncrease), 0);
                            // Skill power is read at slots 1, 2, 5, 11, 21 and 25. The byte cast
                            // keeps only the low eight bits, so a power of 300 would be stored as
                            // 44.
                            pPVPChar.btSkill1 = (byte)pCharacterMine.GetSkillPowerAtSlot(1);
                            pPVPChar.btSkill2 = (byte)pCharacterMine.GetSkillPowerAtSlot(2);
                            pPVPChar.btSkill5 = (byte)pCharacterMine.GetSkillPowerAtSlot(5);
                            pPVPChar.btSkill11 = (byte)pCharacterMine.GetSkillPowerAtSlot(11);
                            pPVPChar.btSkill21 = (byte)pCharacterMine.GetSkillPowerAtSlot(21);
                            pPVPChar.btSkill25 = (byte)pCharacterMine.GetSkillPowerAtSlot(25);
                        }
                    }

                    // 이벤트에 대한 파워를 월드 파퓰레이션에서 원복시켜준다.
                    pUserInfo.ResetStatsPoint(true, true);
                }
                else
                {
                    foreach (byte key in pFriend.pRaid.dicCharacter.Keys)
                    {
                        // Base stats come from the character table by character index. There is no
                        // null check here, unlike the local branch.
                        stCharacterInfo pCharacterMine = pCharacter.GetCharacterInfo(pFriend.pRaid.dicCharacter[key].iCharacterIndex);

                        cPVPChar pPVPChar = pFriend.pRaid.GetCharacter(key);
                        if (pPVPChar != null)
                        {
                            // Members other than the local user get skin 0, grade 1, mastery 1,
                            // master rank 0, zero penetration and mastery, level 1 for skills 1
                            // and 2, and level 0 for the others.
                            pPVPChar.iSkinIndex = 0;
                            pPVPChar.btGrade = 1;
                            pPVPChar.btMastery = 1;
                            pPVPChar.btMasterRank = 0;
                            // The cast binds to the float before the multiply, so an fBaseAttack
                            // of 12.7 becomes 12 and then 1200. The fraction is lost before
                            // scaling.
                            pPVPChar.biAttack = (int)pCharacterMine.sStatus.fBaseAttack * 100;
                            pPVPChar.biDefence = (int)pCharacterMine.sStatus.fBaseDeffence * 100;
                            pPVPChar.biMaxHP = (int)pCharacterMine.sStatus.fBaseHP * 100;
                            // These four rates are truncated to int with no scaling, so 15.9
                            // becomes 15.
                            pPVPChar.iCriticalPercent = (int)(pCharacterMine.sStatus.fCritical);
                            pPVPChar.iCriticalAttack = (int)(pCharacterMine.sStatus.fCriticalDamage);
                            pPVPChar.iAttackSpeed = (int)(pCharacterMine.sStatus.fAttackSpeed);
                            pPVPChar.iMoveSpeed = (int)(pCharacterMine.sStatus.fMoveSpeed);
                            pPVPChar.iDefencePenetrate = 0;
                            pPVPChar.iDefenceMastery = 0;
                            pPVPChar.btSkill1 = 1;
                            pPVPChar.btSkill2 = 1;
                            pPVPChar.btSkill5 = 0;
                            pPVPChar.btSkill11 = 0;
                            pPVPChar.btSkill21 = 0;
                            pPVPChar.btSkill25 = 0;
                        }
                    }
                }
                // Team power is the sum of attack plus defence plus max HP over every roster
                // entry, divided by 100. It accumulates onto zero, because the branch was only
                // entered when power was zero.
                if (pFriend.pRaid.GetCharacterCount() > 0)
                {
                    foreach (byte key in pFriend.pRaid.dicCharacter.Keys)
                    {
                        pFriend.pRaid.biTeamPower += (pFriend.pRaid.dicCharacter[key].biAttack + pFriend.pRaid.dicCharacter[key].biDefence + pFriend.pRaid.dicCharacter[key].biMaxHP);
                    }
                    // This is integer division. Entries summing to 1200 + 800 + 5050 = 7050 give a
                    // power of 70.
                    pFriend.pRaid.biTeamPower /= 100;
                }

                // For the local user, the guild_raid team is replaced with the same default
                // roster: characters 0, 3, 1 and 5 at positions 0 to 3. It is then saved through
                // the raid UI, but only if that UI is open.
                if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                {
                    cTeamInfo pMyTeamInfo = pUserInfo.GetTeam(e_TeamType.guild_raid);
                    pMyTeamInfo.Reset();
                    pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
                    pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(1, 3, 0));
                    pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(2, 1, 0));
                    pMyTeamInfo.AddTeamCharacter(new cTeamCharacter(3, 5, 0));

                    CChildUI pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.guildRaid);
                    if (pChildUI != null)
                    {
                        ((CChildGuildRaidUI)pChildUI).RecoverTeamInfo();
                        ((CChildGuildRaidUI)pChildUI).EH_btn_SaveTeam(null);
                    }
                }
            }
        }

        {
            // The raid display is redrawn once, after every friend has been updated, whether or
            // not any fallback was applied.
            CChildUI pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.guildRaid);
            if (pChildUI != null)
            {
                ((CChildGuildRaidUI)pChildUI).ResetDisplay();
            }
        }

        RequestRaidCharacter();
    }


    /// <summary>
    /// Zeroing both timers lets the next RequestGuildWarInfo pass its time check. It also lets the
    /// overall power reset run again. The loop clears slots 0 to 3, so the slot array needs at
    /// least four entries.
    /// </summary>
    public void ResetWarCharacterRefreshTime()
    {
        m_fWarCharacterRefreshTime = 0;
        for (byte i = 0; i < 4; i++)
        {
            m_fWarTeamCharacterRefreshTime[i] = 0;
        }
    }

    /// <summary>
    /// btTeamSlot indexes m_fWarTeamCharacterRefreshTime, so it must be below that array's length.
    /// bForce skips the time check. bSimpleInfo is kept in a field because ResponseGuildWarInfo
    /// reads it later.
    /// </summary>
    public void RequestGuildWarInfo(byte btTeamSlot, bool bForce = false, bool bSimpleInfo = false)
    {
        // The mode is stored before the time check, so even a throttled call changes the mode that
        // a later ResponseGuildWarInfo sees.
        m_bGuildWarSimpleInfo = bSimpleInfo;

        CChildUI pChildUI = null;
        if (m_CUI != null)
        {
            pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.guildWar);
        }

        // Within the slot's refresh window, the war UI is redrawn from cached data and no request
        // is sent. After a full request at t = 100, any unforced call before t = 700 stops here.
        if (!bForce && Time.unscaledTime < m_fWarTeamCharacterRefreshTime[btTeamSlot])
        {
            if (pChildUI != null)
            {
                (pChildUI as CChildGuildWarUI).InitUI();
                (pChildUI as CChildGuildWarUI).ResetDisplay(true);
            }
            return;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // A user without a guild sends guild sequence 0.
        long lGuildSeq = 0;
        if (pUserInfo.pGuild != null)
        {
            lGuildSeq = pUserInfo.pGuild.lGuildSeq;
        }

        if (m_bGuildWarSimpleInfo)
        {
            // A simple request clears the slot's timer, so the next full request for that slot is
            // not throttled.
            m_fWarTeamCharacterRefreshTime[btTeamSlot] = 0;
        }
        else
        {
            // A full request opens a 600-second window for this slot.
            m_fWarTeamCharacterRefreshTime[btTeamSlot] = Time.unscaledTime + 600f;
            // The power resets below only run while the war process is before LimitWar in the
            // enum's order. A zero power is what makes RequestWarCharacter pick a member for a
            // stats fetch.
            if (pUserInfo.pGuild != null && pUserInfo.pGuild.pGWar != null && pUserInfo.pGuild.pGWar.eProcess < cGuild.cGWar.e_Process.LimitWar)
            {
                // The own guild's powers are zeroed at most once per 600 seconds of the overall
                // timer, however many slots are requested.
                if (m_fWarCharacterRefreshTime < Time.unscaledTime)
                {
                    m_fWarCharacterRefreshTime = Time.unscaledTime + 600f;

                    for (int i = 0; i < pUserInfo.pGuild.lstFriend.Count; i++)
                    {
                        pUserInfo.pGuild.lstFriend[i].pWar.biTeamPower = 0;
                    }
                }

                // The enemy team members of this slot are zeroed on every full request for the
                // slot, independent of the overall timer.
                cGuild.cTeamGWar pTeamGWar = pUserInfo.pGuild.pGWar.GetTeamGWar(pUserInfo.pGuild.lGuildSeq, btTeamSlot);
                if (pTeamGWar != null && pTeamGWar.pEnemyTeamGWar != null && pTeamGWar.pEnemyTeamGWar.pGuild != null)
                {
                    for (int i = 0; i < pTeamGWar.pEnemyTeamGWar.pGuild.lstFriend.Count; i++)
                    {
                        pTeamGWar.pEnemyTeamGWar.pGuild.lstFriend[i].pWar.biTeamPower = 0;
                    }
                }
            }
        }

        WWWForm pForm = new WWWForm();
        pForm.AddField("cmd", "guildwarmatch");
        pForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        pForm.AddField("guildseq", lGuildSeq.ToString());
        pForm.AddField("simple", m_bGuildWarSimpleInfo?"1":"0");
        pForm.AddField("teamslot", btTeamSlot);

        // The request runs as a coroutine on the web manager, so this method returns before
        // ResponseGuildWarInfo is called with the reply.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pForm.data, ResponseGuildWarInfo, false, 80005));

        if (pChildUI != null)
        {
            // The empty popup is shown only when the war UI is open. ResponseGuildWarInfo closes
            // it under the same condition.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
        }
    }

    /// <summary>
    /// This is the reply handler for RequestGuildWarInfo. It applies schedule, character, item,
    /// match, ranking, guild, team, member and battle rows to the user's guild war object. It then
    /// redraws the war UI and, unless simple mode was requested, chains into RequestWarCharacter.
    /// </summary>
    private void ResponseGuildWarInfo(string data)
    {
        CChildUI pChildUI = null;
        if (m_CUI != null)
        {
            pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.guildWar);
        }
        // Closing the popup only when the war UI is open matches the condition under which the
        // request opened it.
        if (pChildUI != null)
        {
            m_CUI.EH_btn_popup_empty();
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        if (pUserInfo.pGuild == null)
        {
            return;
        }
        // A war object is created on first use so that every row below has a target.
        if (pUserInfo.pGuild.pGWar == null)
        {
            pUserInfo.pGuild.pGWar = new cGuild.cGWar();
        }
        cGuild.cGWar pGWar = pUserInfo.pGuild.pGWar;
        CUserControl pUser = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);

        var noiseJsonObject = SimpleJSON.JSON.Parse(data);
        for (int i = 0; i < noiseJsonObject.Count; i++)
        {
            for (int j = 0; j < noiseJsonObject[i].Count; j++)
            {
                switch ((string)noiseJsonObject[i][j]["strSection"])
                {
                    // A PVPDATE row carries the war schedule and process stage.
                    case "PVPDATE":
                        {
                            // The old key and stage are captured before the overwrite, so the
                            // checks at the end of this case can detect a change.
                            int iOldiPvpKey = pGWar.iPvpKey;
                            cGuild.cGWar.e_Process eOldProcess = pGWar.eProcess;

                            pGWar.iPvpKey = int.Parse((string)noiseJsonObject[i][j]["iPvpKey"]);
                            pGWar.dtStartDate = System.DateTime.Parse((string)noiseJsonObject[i][j]["dtStartDate"]);
                            pGWar.btDayMatch = byte.Parse((string)noiseJsonObject[i][j]["btDayMatch"]);
                            pGWar.btDayReady = byte.Parse((string)noiseJsonObject[i][j]["btDayReady"]);
                            pGWar.btDayWar = byte.Parse((string)noiseJsonObject[i][j]["btDayWar"]);
                            pGWar.btDayTotal = byte.Parse((string)noiseJsonObject[i][j]["btDayTotal"]);
                            pGWar.iLimitWarSecond = int.Parse((string)noiseJsonObject[i][j]["iLimitWarSecond"]);
                            pGWar.eProcess = (cGuild.cGWar.e_Process)byte.Parse((string)noiseJsonObject[i][j]["btProcess"]);
                            pGWar.iTimeKey = int.Parse((string)noiseJsonObject[i][j]["iTimeKey"]);
                            pGWar.dtTimeDayMatch = System.DateTime.Parse((string)noiseJsonObject[i][j]["dtTimeDayMatch"]);
                            pGWar.dtTimeDayReady = System.DateTime.Parse((string)noiseJsonObject[i][j]["dtTimeDayReady"]);
                            pGWar.dtTimeDayWar = System.DateTime.Parse((string)noiseJsonObject[i][j]["dtTimeDayWar"]);
                            pGWar.dtTimeDayTotal = System.DateTime.Parse((string)noiseJsonObject[i][j]["dtTimeDayTotal"]);

                            // When the two keys differ, the server's phase times are replaced by
                            // dtStartDate plus each day offset. A btDayWar of 3 puts dtTimeDayWar
                            // three days after the start, at the same time of day.
                            if (pGWar.iPvpKey != pGWar.iTimeKey)
                            {
                                pGWar.dtTimeDayMatch = pGWar.dtStartDate.AddDays(pGWar.btDayMatch);
                                pGWar.dtTimeDayReady = pGWar.dtStartDate.AddDays(pGWar.btDayReady);
                                pGWar.dtTimeDayWar = pGWar.dtStartDate.AddDays(pGWar.btDayWar);
                                pGWar.dtTimeDayTotal = pGWar.dtStartDate.AddDays(pGWar.btDayTotal);
                            }

                            // A changed pvp key calls Clear on the war object. Data applied by
                            // rows earlier in this reply is subject to that Clear, and rows after
                            // it fill the object again.
                            if (iOldiPvpKey != pGWar.iPvpKey)
                            {
                                pGWar.Clear();
                            }

                            // Any change of process stage resets iRewardPvpKey to 0.
                            if (eOldProcess != pGWar.eProcess)
                            {
                                pGWar.iRewardPvpKey = 0;
                            }
                        }
                        break;
                    // A CHARINFO row updates the user's PVP character with this index, or appends
                    // a new one if none is found, so repeated rows never duplicate an entry.
                    case "CHARINFO":
                        {
                            int iCharIndex = int.Parse((string)noiseJsonObject[i][j]["iCharacterIndex"]);
                            cPVPChar pChar = pUserInfo.GetPVPChar(iCharIndex);
                            if (pChar == null)
                            {
                                pChar = new cPVPChar();
                                pUserInfo.lstPVPChar.Add(pChar);
                            }
                            pChar.iCharacterIndex = iCharIndex;
                            pChar.iSkinIndex = int.Parse((string)noiseJsonObject[i][j]["iSkinIndex"]);
                            pChar.btGrade = byte.Parse((string)noiseJsonObject[i][j]["btGrade"]);
                            pChar.btMastery = byte.Parse((string)noiseJsonObject[i][j]["btMastery"]);
                            pChar.btMasterRank = byte.Parse((string)noiseJsonObject[i][j]["btMasterRank"]);
                            pChar.biAttack = new BigInteger((string)noiseJsonObject[i][j]["biAttack"]);
                            pChar.biDefence = new BigInteger((string)noiseJsonObject[i][j]["biDefence"]);
                            pChar.biMaxHP = new BigInteger((string)noiseJsonObject[i][j]["biMaxHP"]);
                            pChar.iCriticalPercent = int.Parse((string)noiseJsonObject[i][j]["iCriticalPercent"]);
                            pChar.iCriticalAttack = int.Parse((string)noiseJsonObject[i][j]["iCriticalAttack"]);
                            pChar.iAttackSpeed = int.Parse((string)noiseJsonObject[i][j]["iAttackSpeed"]);
                            pChar.iMoveSpeed = int.Parse((string)noiseJsonObject[i][j]["iMoveSpeed"]);
                            pChar.iDefencePenetrate = int.Parse((string)noiseJsonObject[i][j]["iDefencePenetrate"]);
                            pChar.iDefenceMastery = int.Parse((string)noiseJsonObject[i][j]["iDefenceMastery"]);
                            pChar.btSkill1 = byte.Parse((string)noiseJsonObject[i][j]["btSkill1"]);
                            pChar.btSkill2 = byte.Parse((string)noiseJsonObject[i][j]["btSkill2"]);
                            pChar.btSkill5 = byte.Parse((string)noiseJsonObject[i][j]["btSkill5"]);
                            pChar.btSkill11 = byte.Parse((string)noiseJsonObject[i][j]["btSkill11"]);
                            pChar.btSkill21 = byte.Parse((string)noiseJsonObject[i][j]["btSkill21"]);
                            pChar.btSkill25 = byte.Parse((string)noiseJsonObject[i][j]["btSkill25"]);
                        }
                        break;
                    // An ITEMINFO row sets the user's count for one item index to the sent value.
                    case "ITEMINFO":
                        {
                            int iItemIndex = int.Parse((string)noiseJsonObject[i][j]["iItemIndex"]);
                            int iItemCount = int.Parse((string)noiseJsonObject[i][j]["iItemCount"]);
                            pUserInfo.SetItemCount(iItemIndex, iItemCount);
                        }
                        break;
                    // A MASTER_MATCH row marks the user's own team at a slot: an iExist above zero
                    // sets bMasterMatch. It also links that team to the user's guild object.
                    case "MASTER_MATCH":
                        {
                            byte btTeamSlot = byte.Parse((string)noiseJsonObject[i][j]["btTeamSlot"]);
                            cGuild.cTeamGWar pTeamGWar = pGWar.GetTeamGWar(pUserInfo.pGuild.lGuildSeq, btTeamSlot);
                            pTeamGWar.bMasterMatch = int.Parse((string)noiseJsonObject[i][j]["iExist"]) > 0;
                            pTeamGWar.pGuild = pUserInfo.pGuild;
                        }
                        break;
                    // A MASTER_RANK row sets points and win/loss counts for two teams. It then
                    // links each team as the other's enemy, which is the link RequestGuildWarInfo
                    // and RequestWarCharacter follow to reach the enemy guild.
                    case "MASTER_RANK":
                        {
                            long lGuildSeq1 = long.Parse((string)noiseJsonObject[i][j]["lGuildSeq1"]);
                            long lGuildSeq2 = long.Parse((string)noiseJsonObject[i][j]["lGuildSeq2"]);
                            byte bTeamSlot1 = byte.Parse((string)noiseJsonObject[i][j]["btTeamSlot1"]);
                            byte bTeamSlot2 = byte.Parse((string)noiseJsonObject[i][j]["btTeamSlot2"]);
                            cGuild.cTeamGWar pTeamGWar1 = pGWar.GetTeamGWar(lGuildSeq1, bTeamSlot1);
                            pTeamGWar1.bPvpWin = byte.Parse((string)noiseJsonObject[i][j]["bPvpWin1"]) == 1;
                            pTeamGWar1.iPoint = int.Parse((string)noiseJsonObject[i][j]["iPoint1"]);
                            pTeamGWar1.iPvpWin = int.Parse((string)noiseJsonObject[i][j]["iPvpWin1"]);
                            pTeamGWar1.iPvpLose = int.Parse((string)noiseJsonObject[i][j]["iPvpLose1"]);
                            cGuild.cTeamGWar pTeamGWar2 = pGWar.GetTeamGWar(lGuildSeq2, bTeamSlot2);
                            pTeamGWar2.bPvpWin = byte.Parse((string)noiseJsonObject[i][j]["bPvpWin2"]) == 1;
                            pTeamGWar2.iPoint = int.Parse((string)noiseJsonObject[i][j]["iPoint2"]);
                            pTeamGWar2.iPvpWin = int.Parse((string)noiseJsonObject[i][j]["iPvpWin2"]);
                            pTeamGWar2.iPvpLose = int.Parse((string)noiseJsonObject[i][j]["iPvpLose2"]);
                            // The chained assignment gives both teams the same bResult value.
                            pTeamGWar1.bResult = pTeamGWar2.bResult = byte.Parse((string)noiseJsonObject[i][j]["bResult"]) == 1;
                            pTeamGWar1.pEnemyTeamGWar = pTeamGWar2;
                            pTeamGWar2.pEnemyTeamGWar = pTeamGWar1;
                        }
                        break;
                    // GUILD rows with a guild sequence of zero or less are ignored. If the team
                    // has no guild yet, the user's own guild object is reused for a matching
                    // sequence. Otherwise a new cGuild is created that shares this war object.
                    case "GUILD":
                        {
                            long lGuildSeq = long.Parse((string)noiseJsonObject[i][j]["lGuildSeq"]);
                            if (lGuildSeq > 0)
                            {
                                byte btTeamSlot = byte.Parse((string)noiseJsonObject[i][j]["btTeamSlot"]);
                                cGuild.cTeamGWar pTeamGWar = pGWar.GetTeamGWar(lGuildSeq, btTeamSlot);
                                if (pTeamGWar.pGuild == null)
                                {
                                    if (pUserInfo.pGuild.lGuildSeq == lGuildSeq)
                                    {
                                        pTeamGWar.pGuild = pUserInfo.pGuild;
                                    }
                                    else
                                    {
                                        pTeamGWar.pGuild = new cGuild();
                                        pTeamGWar.pGuild.pGWar = pGWar;
                                    }
                                }

                                // These fields are overwritten on every GUILD row. When the team
                                // holds the user's own guild object, this updates the user's guild
                                // name, level and other fields directly.
                                pTeamGWar.pGuild.lGuildSeq = lGuildSeq;
                                pTeamGWar.pGuild.strName = (string)noiseJsonObject[i][j]["strName"];
                                pTeamGWar.pGuild.strMarkFront = (string)noiseJsonObject[i][j]["strMark"];
                                pTeamGWar.pGuild.iLevel = int.Parse((string)noiseJsonObject[i][j]["iLevel"]);
                                pTeamGWar.pGuild.iPoint = int.Parse((string)noiseJsonObject[i][j]["iPoint"]);
                                pTeamGWar.pGuild.btCount = byte.Parse((string)noiseJsonObject[i][j]["btCount"]);
                                pTeamGWar.pGuild.btMaxCount = byte.Parse((string)noiseJsonObject[i][j]["btMaxCount"]);
                                pTeamGWar.pGuild.btType = byte.Parse((string)noiseJsonObject[i][j]["btType"]);
                                pTeamGWar.pGuild.strMessage = (string)noiseJsonObject[i][j]["strMessage"];
                                pTeamGWar.pGuild.dtCreateDate = System.DateTime.Parse((string)noiseJsonObject[i][j]["dtCreateDate"]);
                            }
                        }
                        break;
                    // A MASTER_TEAM row lists up to five member sequences. The list is cleared
                    // first and only positive values are added, so 11, 0, 12, 0, 0 becomes [11,
                    // 12].
                    case "MASTER_TEAM":
                        {
                            long lGuildSeq = long.Parse((string)noiseJsonObject[i][j]["lGuildSeq"]);
                            byte btTeamSlot = byte.Parse((string)noiseJsonObject[i][j]["btTeamSlot"]);
                            cGuild.cTeamGWar pTeamGWar = pGWar.GetTeamGWar(lGuildSeq, btTeamSlot);
                            long lUserSeq1 = long.Parse((string)noiseJsonObject[i][j]["lUserSeq1"]);
                            long lUserSeq2 = long.Parse((string)noiseJsonObject[i][j]["lUserSeq2"]);
                            long lUserSeq3 = long.Parse((string)noiseJsonObject[i][j]["lUserSeq3"]);
                            long lUserSeq4 = long.Parse((string)noiseJsonObject[i][j]["lUserSeq4"]);
                            long lUserSeq5 = long.Parse((string)noiseJsonObject[i][j]["lUserSeq5"]);
                            pTeamGWar.lstGuildWarUserSeq.Clear();
                            if (lUserSeq1 > 0)
                            {
                                pTeamGWar.GuildWarUserSeqAdd(lUserSeq1);
                            }
                            if (lUserSeq2 > 0)
                            {
                                pTeamGWar.GuildWarUserSeqAdd(lUserSeq2);
                            }
                            if (lUserSeq3 > 0)
                            {
                                pTeamGWar.GuildWarUserSeqAdd(lUserSeq3);
                            }
                            if (lUserSeq4 > 0)
                            {
                                pTeamGWar.GuildWarUserSeqAdd(lUserSeq4);
                            }
                            if (lUserSeq5 > 0)
                            {
                                pTeamGWar.GuildWarUserSeqAdd(lUserSeq5);
                            }
                        }
                        break;
                    // A MEMBER row adds or updates a friend in a guild. The guild defaults to the
                    // user's own. When the row's guild sequence differs, the team found for that
                    // guild and user supplies the guild object, if it has one.
                    case "MEMBER":
                        {
                            long lGuildSeq = long.Parse((string)noiseJsonObject[i][j]["lGuildSeq"]);
                            long lUserSeq = long.Parse((string)noiseJsonObject[i][j]["lUserSeq"]);
                            cGuild pGuild = pUserInfo.pGuild;
                            if (pUserInfo.pGuild.lGuildSeq != lGuildSeq)
                            {
                                cGuild.cTeamGWar pTeamGWar1 = pGWar.GetTeamGWar(lGuildSeq, lUserSeq);
                                if (pTeamGWar1 != null && pTeamGWar1.pGuild != null)
                                {
                                    pGuild = pTeamGWar1.pGuild;
                                }
                            }
                            if (lUserSeq > 0 && pGuild != null)
                            {
                                // Friends are matched by user sequence, so a repeated row updates
                                // the existing entry instead of adding another.
                                cFriend pFriend = pGuild.GetFriend(lUserSeq);
                                if (pFriend == null)
                                {
                                    pFriend = new cFriend(true);
                                    pGuild.AddFriend(pFriend);
                                }
                                pFriend.lUserSeq = lUserSeq;
                                pFriend.strNick = (string)noiseJsonObject[i][j]["strNick"];
                                pFriend.strCountry = (string)noiseJsonObject[i][j]["strCountry"];
                                pFriend.iEmblem = int.Parse((string)noiseJsonObject[i][j]["iEmblem"]);
                                // For the local user, country, emblem, connection flag and show
                                // state come from the client's own state, replacing the row's
                                // values.
                                if (pFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                                {
                                    pFriend.strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
                                    pFriend.iEmblem = CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem;
                                    pFriend.bConnectFlag = true;
                                    pFriend.eShow = CSingleton<CClient>.Instance.pUser.pUserInfo.eFriendShow;
                                }
                            }
                        }
                        break;
                    // A RANK row records one battle. An existing record with the same user, enemy,
                    // pvp key and slot is updated, otherwise a new record is appended.
                    case "RANK":
                        {
                            long lGuildSeq = long.Parse((string)noiseJsonObject[i][j]["lGuildSeq"]);
                            long lUserSeq = long.Parse((string)noiseJsonObject[i][j]["lUserSeq"]);
                            cGuild.cTeamGWar pTeamGWar = pGWar.GetTeamGWar(lGuildSeq, lUserSeq);
                            if (lUserSeq > 0 && pTeamGWar != null)
                            {
                                long lEnemySeq = long.Parse((string)noiseJsonObject[i][j]["lEnemySeq"]);
                                int iPvpKey = int.Parse((string)noiseJsonObject[i][j]["iPvpKey"]);
                                byte btSlot = byte.Parse((string)noiseJsonObject[i][j]["btSlot"]);
                                cGuild.cRankGWar pRank = pTeamGWar.GetRankGWar(lUserSeq, lEnemySeq, iPvpKey, btSlot);
                                if (pRank == null)
                                {
                                    pRank = new cGuild.cRankGWar();
                                    pTeamGWar.lstRankGWar.Add(pRank);
                                }
                                pRank.lUserSeq = lUserSeq;
                                pRank.lEnemySeq = lEnemySeq;
                                pRank.iPvpKey = iPvpKey;
                                pRank.btSlot = btSlot;
                                pRank.bPvpResult = byte.Parse((string)noiseJsonObject[i][j]["bPvpResult"]) == 1;
                                pRank.bPvpWin = byte.Parse((string)noiseJsonObject[i][j]["bPvpWin"]) == 1;
                                pRank.iPoint = int.Parse((string)noiseJsonObject[i][j]["iPoint"]);
                                pRank.dtPvpDate = System.DateTime.Parse((string)noiseJsonObject[i][j]["dtPvpDate"]);
                            }
                        }
                        break;
                }
            }
        }

        // The war UI is initialized and redrawn with false once all rows are applied, before the
        // mode decides what follows.
        if (pChildUI != null)
        {
            (pChildUI as CChildGuildWarUI).InitUI();
            (pChildUI as CChildGuildWarUI).ResetDisplay(false);
        }
        if (!m_bGuildWarSimpleInfo)
        {
            // The follow-up fetch uses the globally selected team slot, which may differ from the
            // slot passed to RequestGuildWarInfo.
            RequestWarCharacter(CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot);
        }
        else
        {
            if (m_CUI != null)
            {
                pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.guildWar);
            }
            // In simple mode the display is drawn a second time with true, and no character fetch
            // is made.
            if (pChildUI != null)
            {
                (pChildUI as CChildGuildWarUI).ResetDisplay(true);
            }
        }
    }

    /// <summary>
    /// Collects up to five members whose war team power is zero, skipping those flagged bGuildJoin.
    /// It takes them from the user's own guild first and falls back to the enemy guild of
    /// btTeamSlot only if none qualify. It then requests their characters, or just redraws the war
    /// UI when nobody qualifies.
    /// </summary>
    private void RequestWarCharacter(byte btTeamSlot)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild pGuild = pUserInfo.pGuild;
        if (pGuild == null)
        {
            return;
        }
        int iCount = 0;
        // lGuildSeq is switched to the enemy guild's sequence when enemy members are collected, so
        // the request's guildseq field names the guild the listed users belong to.
        long lGuildSeq = pGuild.lGuildSeq;

        cGuild.cGWar pGWar = pGuild.pGWar;

        if (pGWar == null)
        {
            return;
        }

        // The list is shared state: it is rebuilt here for this request, and ResponseRaidCharacter
        // also reads it.
        m_lstUserSeq.Clear();

        for (int i = 0; i < pGuild.lstFriend.Count; i++)
        {
            // Members flagged bGuildJoin are skipped before the power check and never count toward
            // the limit of five.
            if (pGuild.lstFriend[i].bGuildJoin)
                continue;
            if (pGuild.lstFriend[i].pWar.biTeamPower == 0)
            {
                m_lstUserSeq.Add(pGuild.lstFriend[i].lUserSeq);
                iCount++;
            }
            // With eight zero-power members, only the first five in list order are requested. The
            // rest are picked up by a later call, once these have nonzero power.
            if (iCount == 5)
                break;
        }
        // The enemy guild is only consulted when the own guild yields nobody, so one request never
        // mixes the two guilds.
        if (iCount == 0)
        {
            cGuild.cTeamGWar pTeamGWar = pGWar.GetTeamGWar(pGuild.lGuildSeq, btTeamSlot);
            if (pTeamGWar != null && pTeamGWar.pEnemyTeamGWar != null && pTeamGWar.pEnemyTeamGWar.pGuild != null)
            {
                lGuildSeq = pTeamGWar.pEnemyTeamGWar.pGuild.lGuildSeq;
                for (int i = 0; i < pTeamGWar.pEnemyTeamGWar.pGuild.lstFriend.Count; i++)
                {
                    if (pTeamGWar.pEnemyTeamGWar.pGuild.lstFriend[i].bGuildJoin)
                        continue;
                    if (pTeamGWar.pEnemyTeamGWar.pGuild.lstFriend[i].pWar.biTeamPower == 0)
                    {
                        m_lstUserSeq.Add(pTeamGWar.pEnemyTeamGWar.pGuild.lstFriend[i].lUserSeq);
                        iCount++;
                    }
                    if (iCount == 5)
                        break;
                }
            }
        }

        CChildUI pChildUI = null;
        if (m_CUI != null)
        {
            pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.guildWar);
        }

        // With nobody to fetch, no request is sent and the war display is drawn with true.
        if (m_lstUserSeq.Count > 0)
        {
            WWWForm pForm = new WWWForm();
            pForm.AddField("cmd", "guildwarcharacterget");
            pForm.AddField("guildseq", lGuildSeq.ToString());
            for (int i = 0; i < m_lstUserSeq.Count; i++)
            {
                // User fields are numbered from 1: userseq1 to userseq5 at most.
                pForm.AddField("userseq" + (i + 1).ToString(), m_lstUserSeq[i].ToString());
            }

            // The reply goes to ResponseWarCharacter. As with the war info request, the popup
            // below is shown only when the war UI is open.
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pForm.data, ResponseWarCharacter, false, 70007));

            if (pChildUI != null)
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
            }
        }
        else
        {
            if (pChildUI != null)
            {
                (pChildUI as CChildGuildWarUI).ResetDisplay(true);
            }
        }

    }
}
