/*
 * Runs the guild co-op raid popup. Start clears stale slots from the player's guild co-op team,
 * InitUI creates or reuses the popup and binds its buttons, and Update refreshes the countdowns,
 * the challenge-ticket recharge and a new-mark every frame. All values come from the user's guild
 * co-op record and are compared against server time. UpdatePlayTime also adds recharged tickets to
 * that record on the client side. ResetDisplay redraws rank, damage and the target HP bar for the
 * current phase. EH_btn_GoPlay checks phase, tickets and team before loading the raid scene, and
 * InitUI schedules one automatic call to it through CheckChallengeAutoPlay.
 */
using UnityEngine;
using System;
using ScottGarland;

public class CChildGuildCoopUI : CChildUI
{
    /// <summary>
    /// Unscaled time at which UpdatePlayTime may next do its work. Starting at 0 lets the first
    /// call through.
    /// </summary>
    float m_fUpdatePlayTime = 0f;

    /// <summary>
    /// Latch that limits CheckChallengeAutoPlay to one run for the life of this component.
    /// </summary>
    bool m_bCheckChallengeAutoPlay = false;

    /// <summary>
    /// Phase cached by ResetDisplay and used there to pick which elements to show.
    /// </summary>
    cGuild.cGCoop.e_Process m_eProcess = cGuild.cGCoop.e_Process.ready;

    void OnDestroy()
    {
    }

    void Awake()
    {
    }

    public void Start()
    {
        // The two false arguments are passed as they stand, and the request is started before the
        // team is checked.
        CSingletonMono<GuildManager>.newInstance.RequestGuildCoopInfo(false, false);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        cTeamInfo pTeam = pUserInfo.GetTeam(e_TeamType.guild_coop, false);

        // Goes through team slots 0 to 4 and removes any slot whose character index no longer maps
        // to a character the user owns.
        for (byte i = 0; i < 5; i++)
        {
            if (pTeam.dicTeamCharacter.ContainsKey(i))
            {
                CCharacter pChar = pUserInfo.GetCharacter(pTeam.dicTeamCharacter[i].iCharacterIndex, (byte)0);
                if (pChar == null)
                {
                    pTeam.RemoveTeamSlot(i);
                }
            }
        }

        // An empty team gets four default entries, so the team count check in EH_btn_GoPlay does
        // not block a first-time player.
        if (pTeam.CharacterCount() == 0)
        {
            pTeam.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
            pTeam.AddTeamCharacter(new cTeamCharacter(1, 3, 0));
            pTeam.AddTeamCharacter(new cTeamCharacter(2, 1, 0));
            pTeam.AddTeamCharacter(new cTeamCharacter(3, 5, 0));
        }
    }

    public void InitUI()
    {
        string strEnd = "_coop";

        // Popup element names carry the "_coop" suffix. If the popup already exists from an
        // earlier opening, it is only reassigned to this child ID instead of being created again.
        if (m_CUI.GetUI(m_CUI.SbString("popup_guild_coop_panel(Clone)", strEnd)) == null)
        {
            GameObject pUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_coop_panel"));
            m_CUI.AddDynamicUI(pUI.transform, "Anchor", strEnd);
            m_CUI.AddPopupUI(pUI.name, EChildID.guildCoop);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_guild_coop_panel(Clone)" + strEnd, EChildID.guildCoop);
        }

        //UI초기값 설정
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strEnd), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_formation_guild_coop", strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_formation_guild_coop", strEnd), "EH_btn_GoGuildCoopFormation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_rank_solo", strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_rank_solo", strEnd), "EH_btn_GoGuildCoopRank", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_rank_solo", strEnd), COptionControl.e_CoopRank.solo, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_rank_team", strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_rank_team", strEnd), "EH_btn_GoGuildCoopRank", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_rank_team", strEnd), COptionControl.e_CoopRank.guild, UIButtonMessage.Trigger.OnClick);

        // Fixed map index for the co-op raid. It is looked up here so the play button can carry
        // the resolved index as click data.
        int iMapIndex = 1100002;

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo tMapInfo = pMapControl.GetMapInfo(iMapIndex);

        // The play button targets this component, not m_CUI, so that EH_btn_GoPlay below receives
        // the click.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_play_guild_coop", strEnd), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_play_guild_coop", strEnd), "EH_btn_GoPlay", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_play_guild_coop", strEnd), tMapInfo.iIndex, UIButtonMessage.Trigger.OnClick);
        // The button starts disabled. It is enabled only after the guild checks below pass, so a
        // player without a guild or co-op record is left with a disabled button.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_play_guild_coop", strEnd), false);

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild pGuild = pUser.pGuild;
        // With no guild or co-op record the method returns here, so the damage, help and auto-play
        // bindings below and the scheduled auto-play check are all skipped.
        if (pGuild == null)
        {
            return;
        }

        cGuild.cGCoop pGuildCoop = pGuild.pGCoop;
        if (pGuildCoop == null)
        {
            return;
        }

        DateTime dateNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        TimeSpan timeDifference = pGuildCoop.dtTimeDayWar - dateNow;
        // The play button is enabled only when at least one ticket remains, the phase is war, and
        // the war end time is still in the future. Example: 2 tickets, war phase, 90 s before
        // dtTimeDayWar gives enabled; the same state 1 s after dtTimeDayWar gives disabled.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_play_guild_coop", strEnd), (pGuildCoop.iPvpCount > 0 && pGuildCoop.eProcess == cGuild.cGCoop.e_Process.war && timeDifference.TotalSeconds > 0));

        // Phases ordered before war, and war before its end time, get the first label text. War
        // past its end time and every later phase get the second. This depends on the order in
        // which e_Process is declared.
        if (pGuildCoop.eProcess < cGuild.cGCoop.e_Process.war || (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.war && timeDifference.TotalSeconds > 0))
        {
            m_CUI.EditUILabelText(m_CUI.SbString("label_play_guild_coop", strEnd), 10006039);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("label_play_guild_coop", strEnd), 32100750);
        }

        m_CUI.ActiveUI (m_CUI.SbString ("btt_guild_coop_time", strEnd), false, false);

        // Forced so the timer and ticket labels fill at once, even when the one-second throttle
        // from an earlier opening has not run out.
        UpdatePlayTime (true);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_solo_coop_damage", strEnd), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_solo_coop_damage", strEnd), "EH_btn_PressDamage", UIButtonMessage.Trigger.OnPress);
        // Each damage button carries the matching rank record as press data for the m_CUI press
        // handler. Release is bound to a separate handler on the same button.
        m_CUI.SetUIData(m_CUI.SbString("Btt_solo_coop_damage", strEnd), CSingletonMono<GuildManager>.newInstance.GetCoopRankUser(COptionControl.e_CoopRank.solo), UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_solo_coop_damage", strEnd), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_solo_coop_damage", strEnd), "EH_btn_ReleaseDamage", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_coop_damage", strEnd), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_coop_damage", strEnd), "EH_btn_PressDamage", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_guild_coop_damage", strEnd), CSingletonMono<GuildManager>.newInstance.GetCoopRankUser(COptionControl.e_CoopRank.guild), UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_coop_damage", strEnd), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_coop_damage", strEnd), "EH_btn_ReleaseDamage", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_point_upgrade", strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_point_upgrade", strEnd), "EH_btn_GoGuildCoopTicketUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward_guild_coop", strEnd), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward_guild_coop", strEnd), "EH_btn_GoGuildCoopRewardUI", UIButtonMessage.Trigger.OnClick);

        // The help button is bound on press and on release, so the help popup stays up only while
        // the button is held.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_help_guild_coop", strEnd), this, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_help_guild_coop", strEnd), "EH_Press_question_mark", UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_help_guild_coop", strEnd), this, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_help_guild_coop", strEnd), "EH_Release_question_mark", UIButtonMessage.Trigger.OnRelease);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("checkbox_auto", strEnd), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("checkbox_auto", strEnd), "EH_btn_CheckAuto", UIButtonMessage.Trigger.OnClick);

        COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The checkbox is set from the stored auto option. EH_btn_CheckAuto writes it back when
        // the user clicks.
        m_CUI.SetUICheckbox(m_CUI.SbString("checkbox_auto", strEnd), pOption.bAutoGuildCoop);

        // Gives the popup one second to settle before auto-play may launch the raid.
        // EH_btn_GoPlay, the help press and the auto checkbox each cancel this pending call.
        Invoke("CheckChallengeAutoPlay", 1f);
    }

    public override bool Escape()
    {
        // Returns false on every call, whatever the popup state.
        return false;
    }

    void Update()
    {
        // UpdatePlayTime throttles itself to once per second. RefreshNewMark runs on every frame.
        UpdatePlayTime();
        RefreshNewMark();
    }

    #region new_mark_check
    /// <summary>
    /// Shows the new-mark on the ticket button only during war with fewer than 3 tickets, and only
    /// when either the guild date key is ahead of the user's date key or the reset date has passed.
    /// In every other case, including no guild, the mark is hidden.
    /// </summary>
    void RefreshNewMark()
    {

        string strEnd = "_coop";

        //new mark 출력 여부 체크
        bool isNewMark = false;

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (pUser.pGuild != null && pUser.pGuild.pGCoop != null)
        {
            TimeSpan timeResetDifference = pUser.pGuild.pGCoop.dtResetDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();

            if (pUser.pGuild.pGCoop.iPvpCount < 3 && pUser.pGuild.pGCoop.eProcess == cGuild.cGCoop.e_Process.war)
            {
                // Example: war phase, 1 ticket, iDateKey equal to iUserDateKey and dtResetDate 10
                // s in the past. The difference is negative, so the mark shows.
                if ((pUser.pGuild.pGCoop.iDateKey > pUser.pGuild.pGCoop.iUserDateKey) || timeResetDifference.TotalSeconds < 0)
                {
                    isNewMark = true;
                }
            }
        }
        m_CUI.ActiveUI(m_CUI.SbString("new_mark_coopticket", strEnd), isNewMark);
    }
    #endregion

    #region update_time
    /// <summary>
    /// Refreshes the play button, the phase countdown and the ticket recharge at most once per
    /// second of unscaled time. bForce skips the wait.
    /// </summary>
    public void UpdatePlayTime(bool bForce = false)
    {
        if (m_fUpdatePlayTime < Time.unscaledTime || bForce == true)
        {
            // Example: a call at unscaled time 10.3 sets the next allowed time to 11.3. Calls from
            // Update before then do nothing.
            m_fUpdatePlayTime = Time.unscaledTime + 1f;

            CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
            cGuild pGuild = pUser.pGuild;
            if (pGuild == null)
            {
                return;
            }

            cGuild.cGCoop pGuildCoop = pGuild.pGCoop;
            if (pGuildCoop == null)
            {
                return;
            }

            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            DateTime dateNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
            TimeSpan timeDifferenceReady = pGuildCoop.dtTimeDayReady - dateNow;
            TimeSpan timeDifferenceWar = pGuildCoop.dtTimeDayWar - dateNow;
            TimeSpan timeDifferenceResult = pGuildCoop.dtTimeMinuteResult - dateNow;
            TimeSpan timeDifferenceTotal = pGuildCoop.dtTimeDayTotal - dateNow;

            string strEnd = "_coop";
            // Repeats the enable rule from InitUI, so the button turns off by itself once the war
            // end time passes while the popup is open.
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_play_guild_coop", strEnd), (pGuildCoop.iPvpCount > 0 && pGuildCoop.eProcess == cGuild.cGCoop.e_Process.war && timeDifferenceWar.TotalSeconds > 0));

            if (pGuildCoop.eProcess < cGuild.cGCoop.e_Process.war || (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.war && timeDifferenceWar.TotalSeconds > 0))
            {
                m_CUI.EditUILabelText(m_CUI.SbString("label_play_guild_coop", strEnd), 10006039);
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("label_play_guild_coop", strEnd), 32100750);
            }

            // The countdown target follows the phase: the ready, war or result times. The total
            // time is used only for a phase matching none of these. The total phase returns here,
            // so its labels stay as ResetDisplay left them.
            TimeSpan timeDifference = timeDifferenceTotal;
            if (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.ready)
            {
                timeDifference = timeDifferenceReady;
            }
            else if (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.war)
            {
                timeDifference = timeDifferenceWar;
            }
            else if (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.result)
            {
                timeDifference = timeDifferenceResult;
            }
            else if (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.total)
            {
                return;
            }

            // Ready and war write into the value and tail labels. Result writes into the text and
            // message labels. For any other phase both names stay empty.
            string strSingleTime = string.Empty;
            string strSingleTimeEntend = string.Empty;
            if (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.ready || pGuildCoop.eProcess == cGuild.cGCoop.e_Process.war)
            {
                strSingleTime = "txt_guild_coop_time_value";
                strSingleTimeEntend = "txt_guild_coop_time_tail";
            }
            else if (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.result)
            {
                strSingleTime = "txt_guild_coop_time_txt";
                strSingleTimeEntend = "txt_guild_coop_time_message";
            }

            // A live countdown is shown only before the result phase and while time remains.
            // Otherwise the label gets a fixed text and an animated dot trail.
            if (pGuildCoop.eProcess < cGuild.cGCoop.e_Process.result && timeDifference.TotalSeconds >= 0)
            {
                // Hours, minutes and seconds are zero-padded to two digits. Days stay unpadded and
                // appear only when non-zero.
                string strHours = timeDifference.Hours.ToString();
                if (strHours.Length == 1)
                {
                    strHours = "0" + strHours;
                }

                string strMinutes = timeDifference.Minutes.ToString();
                if (strMinutes.Length == 1)
                {
                    strMinutes = "0" + strMinutes;
                }

                string strSeconds = timeDifference.Seconds.ToString();
                if (strSeconds.Length == 1)
                {
                    strSeconds = "0" + strSeconds;
                }

                if (timeDifference.Days != 0)
                {
                    // Example: 1 day 2 h 5 min 9 s left gives "1d 02:05:09". With 0 days and 2 h
                    // it gives "02:05:09". With 0 h, 3 min 7 s it gives "03:07".
                    m_CUI.EditUILabelText(m_CUI.SbString(strSingleTime, strEnd), timeDifference.Days + "d " + strHours + ":" + strMinutes + ":" + strSeconds);
                }
                else if (timeDifference.Hours != 0)
                {
                    m_CUI.EditUILabelText(m_CUI.SbString(strSingleTime, strEnd), strHours + ":" + strMinutes + ":" + strSeconds);
                }
                else
                {
                    m_CUI.EditUILabelText(m_CUI.SbString(strSingleTime, strEnd), strMinutes + ":" + strSeconds);
                }
            }
            else
            {
                // The result phase gets one text. A ready or war phase whose time has run out gets
                // another.
                if (pGuildCoop.eProcess == cGuild.cGCoop.e_Process.result)
                    m_CUI.EditUILabelText(m_CUI.SbString(strSingleTime, strEnd), 32100782);
                else
                    m_CUI.EditUILabelText(m_CUI.SbString(strSingleTime, strEnd), 32100393);

                //점 갯수 변화
                string strSingleTimeValue = m_CUI.GetUILabelText(m_CUI.SbString(strSingleTimeEntend, strEnd));
                string strResultTime = string.Empty;
                // Longer dot runs are tested first, because Contains("..") is also true for
                // "....". Each one-second refresh moves the trail . → .. → ... → .... → . and back
                // to one dot.
                if (strSingleTimeValue.Contains("...."))
                {
                    strResultTime = ".";
                }
                else if (strSingleTimeValue.Contains("..."))
                {
                    strResultTime = "....";
                }
                else if (strSingleTimeValue.Contains(".."))
                {
                    strResultTime = "...";
                }
                else if (strSingleTimeValue.Contains("."))
                {
                    strResultTime = "..";
                }
                else
                {
                    strResultTime = ".";
                }

                m_CUI.EditUILabelText(m_CUI.SbString(strSingleTimeEntend, strEnd), strResultTime);
            }

            //두줄 갈 경우
            m_CUI.ActiveUI(m_CUI.SbString(strSingleTimeEntend, strEnd), pGuildCoop.eProcess == cGuild.cGCoop.e_Process.result || timeDifference.TotalSeconds < 0);

            //도전티켓 시간 갱신(1초 마다 갱신)
            if (m_CUI.GetActiveUI(m_CUI.SbString("energy_set", strEnd)))
            {
                // The recharge text is shown only while tickets are below the maximum.
                m_CUI.ActiveUI(m_CUI.SbString("charge_txt", strEnd), pGuildCoop.iPvpCount < pGuildCoop.iPvpMaxCount);
                if (pGuildCoop.iPvpCount < pGuildCoop.iPvpMaxCount)
                {
                    DateTime dateTimeNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
                    DateTime dateTime = dateTimeNow;
                    try
                    {
                        // The key stores the last recharge moment as a yyyyMMddHHmmss number. If
                        // parsing fails, dateTime stays at the current time, so elapsed time is
                        // zero and no ticket is added.
                        dateTime = DateTime.ParseExact(pGuildCoop.lPvpCountDateKey.ToString(), "yyyyMMddHHmmss", null);
                    }
                    catch
                    {
                    }

                    TimeSpan timeDifferenceUpdate = dateTimeNow - dateTime;

                    // Both parts of this test are true only when elapsed time is negative, meaning
                    // a key in the future. The key is then reset to now, and the local elapsed
                    // value still carries the negative amount for this pass.
                    if ((pGuildCoop.iChargeTime - timeDifferenceUpdate.TotalSeconds) > pGuildCoop.iChargeTime || timeDifferenceUpdate.TotalSeconds < 0)
                    {
                        pGuildCoop.lPvpCountDateKey = long.Parse(dateTimeNow.ToString("yyyyMMddHHmmss"));
                    }

                    // Whole elapsed recharge periods become tickets, and the leftover seconds
                    // become the new key offset. Example: iChargeTime 600 and 1500 s elapsed give
                    // 2.5, so 2 tickets are added. The key moves to now minus 300 s, so the
                    // partial period carries over.
                    double iChargeCount = timeDifferenceUpdate.TotalSeconds / pGuildCoop.iChargeTime;
                    double iRemainSecond = timeDifferenceUpdate.TotalSeconds % pGuildCoop.iChargeTime;

                    if ((int)iChargeCount > 0)
                    {
                        pGuildCoop.lPvpCountDateKey = long.Parse(dateTimeNow.AddSeconds(-iRemainSecond).ToString("yyyyMMddHHmmss"));
                        pGuildCoop.iPvpCount += (int)iChargeCount;
                        // The ticket count is capped at the maximum, however many periods have
                        // passed.
                        if (pGuildCoop.iPvpMaxCount < pGuildCoop.iPvpCount)
                        {
                            pGuildCoop.iPvpCount = pGuildCoop.iPvpMaxCount;
                        }
                    }

                    // Remaining seconds are iChargeTime minus the elapsed seconds from before this
                    // pass's update, converted to ticks at 10,000,000 per second. Example: 600 -
                    // 250 gives 350 s, which is 5 min 50 s.
                    TimeSpan chargeTimeRemain = new TimeSpan((long)(pGuildCoop.iChargeTime - timeDifferenceUpdate.TotalSeconds) * 10000000);
                    // With an hour or more left, the text uses unpadded hours and padded minutes.
                    // Example: 3700 s gives "1" and "01". Otherwise it uses unpadded minutes and
                    // padded seconds. Example: 350 s gives "5" and "50".
                    if (chargeTimeRemain.Hours > 0)
                    {
                        string strHours = chargeTimeRemain.Hours.ToString();

                        string strMinutes = chargeTimeRemain.Minutes.ToString();
                        if (strMinutes.Length == 1)
                        {
                            strMinutes = "0" + strMinutes;
                        }

                        // The language text holds [value1] and [value2] placeholders that receive
                        // the two time parts.
                        m_CUI.EditUILabelText(m_CUI.SbString("charge_txt", strEnd), pLang.GetText(32100746).Replace("[value1]", strHours).Replace("[value2]", strMinutes));
                    }
                    else
                    {
                        string strMinutes = chargeTimeRemain.Minutes.ToString();

                        string strSeconds = chargeTimeRemain.Seconds.ToString();
                        if (strSeconds.Length == 1)
                        {
                            strSeconds = "0" + strSeconds;
                        }

                        m_CUI.EditUILabelText(m_CUI.SbString("charge_txt", strEnd), pLang.GetText(32100747).Replace("[value1]", strMinutes).Replace("[value2]", strSeconds));
                    }
                }
                // Shows tickets as "current/max", for example "2/5". The ticket purchase button is
                // enabled only below the maximum.
                m_CUI.EditUILabelText(m_CUI.SbString("ui_point_num", strEnd), m_CUI.SbString(pGuildCoop.iPvpCount, "/", pGuildCoop.iPvpMaxCount));

                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_point_upgrade", strEnd), pGuildCoop.iPvpCount < pGuildCoop.iPvpMaxCount);
            }
        }
    }
    #endregion

    /// <summary>
    /// Redraws rank, damage, target HP and which timer elements show for the current phase. It does
    /// nothing without a guild co-op record.
    /// </summary>
    public void ResetDisplay()
    {
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild pGuild = pUser.pGuild;
        if (pGuild == null)
        {
            return;
        }

        cGuild.cGCoop pGuildCoop = pGuild.pGCoop;
        if (pGuildCoop == null)
        {
            return;
        }

        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        string strEnd = "_coop";

        m_eProcess = pGuildCoop.eProcess;

        switch (m_eProcess)
        {
            case cGuild.cGCoop.e_Process.ready:
                // Before war there is no rank data. Empty placeholders are shown, rank buttons are
                // disabled, and the HP bar is drawn full at max/max.
                m_CUI.ActiveUI(m_CUI.SbString("txt_empty_solo", strEnd), true);
                m_CUI.ActiveUI(m_CUI.SbString("txt_rank_solo", strEnd), false);
                m_CUI.ActiveUI(m_CUI.SbString("txt_power_solo", strEnd), false);

                m_CUI.ActiveUI(m_CUI.SbString("txt_empty_team", strEnd), true);
                m_CUI.ActiveUI(m_CUI.SbString("txt_rank_team", strEnd), false);
                m_CUI.ActiveUI(m_CUI.SbString("txt_power_team", strEnd), false);

                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_rank_solo", strEnd), false);
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_rank_team", strEnd), false);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_hp_target", strEnd), m_CUI.SbString(m_CUI.InsertAlphabet(pGuildCoop.biMaxHP.ToString(), 2), " / ", m_CUI.InsertAlphabet(pGuildCoop.biMaxHP.ToString(), 2)));
                m_CUI.EditUISpriteFillAmount(m_CUI.SbString("image_target_bar", strEnd), 1f);

                m_CUI.ActiveUI(m_CUI.SbString("image_target_o", strEnd), false);
                m_CUI.ActiveUI(m_CUI.SbString("image_target_x", strEnd), false);

                m_CUI.ActiveUI(m_CUI.SbString("energy_set", strEnd), true);

                m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_txt", strEnd), true);
                m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_value", strEnd), true);
                m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_tail", strEnd), true);
                m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_message", strEnd), false);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_coop_time_txt", strEnd), 32100752);
                break;
            case cGuild.cGCoop.e_Process.war:
            case cGuild.cGCoop.e_Process.result:
            case cGuild.cGCoop.e_Process.total:
                // War, result and total all read the solo and guild rank records, then branch
                // again below for the phase-specific elements.
                cCoopRank pCoopSoloRank = CSingletonMono<GuildManager>.newInstance.GetCoopRankUser(COptionControl.e_CoopRank.solo);
                cCoopRank pCoopGuildRank = CSingletonMono<GuildManager>.newInstance.GetCoopRankUser(COptionControl.e_CoopRank.guild);

                // Each rank and damage pair shows only when its damage is above zero. A damage of
                // zero shows the empty placeholder instead.
                m_CUI.ActiveUI(m_CUI.SbString("txt_empty_solo", strEnd), pCoopSoloRank.biDamage == 0);
                m_CUI.ActiveUI(m_CUI.SbString("txt_rank_solo", strEnd), pCoopSoloRank.biDamage > 0);
                m_CUI.ActiveUI(m_CUI.SbString("txt_power_solo", strEnd), pCoopSoloRank.biDamage > 0);

                m_CUI.ActiveUI(m_CUI.SbString("txt_empty_team", strEnd), pCoopGuildRank.biDamage == 0);
                m_CUI.ActiveUI(m_CUI.SbString("txt_rank_team", strEnd), pCoopGuildRank.biDamage > 0);
                m_CUI.ActiveUI(m_CUI.SbString("txt_power_team", strEnd), pCoopGuildRank.biDamage > 0);

                //개인 등수
                int iTextTable = 10011088;
                // Ranks 1, 2 and 3 each get their own suffix text from the language table. Any
                // other rank, including 0, gets the fourth.
                switch (pCoopSoloRank.iRank)
                {
                    case 1:
                        iTextTable = 10011088;
                        break;
                    case 2:
                        iTextTable = 10011089;
                        break;
                    case 3:
                        iTextTable = 10011090;
                        break;
                    default:
                        iTextTable = 10011091;
                        break;
                }
                m_CUI.EditUILabelText(m_CUI.SbString("txt_rank_solo", strEnd), m_CUI.SbString(m_CUI.InsertComma(pCoopSoloRank.iRank.ToString()), pLang.GetText(iTextTable)));

                //길드 등수
                iTextTable = 10011088;
                switch (pCoopGuildRank.iRank)
                {
                    case 1:
                        iTextTable = 10011088;
                        break;
                    case 2:
                        iTextTable = 10011089;
                        break;
                    case 3:
                        iTextTable = 10011090;
                        break;
                    default:
                        iTextTable = 10011091;
                        break;
                }
                m_CUI.EditUILabelText(m_CUI.SbString("txt_rank_team", strEnd), m_CUI.SbString(m_CUI.InsertComma(pCoopGuildRank.iRank.ToString()), pLang.GetText(iTextTable)));

                //개인파워
                string strValue = m_CUI.InsertAlphabet(pCoopSoloRank.biDamage.ToString(), 2);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_power_solo", strEnd), strValue);
                // The damage string drives the label colour, so the colour follows the formatted
                // value, not the raw number.
                m_CUI.SetColor(m_CUI.SbString("txt_power_solo", strEnd), pAdvanceControl.GetMasteryColor(strValue));

                //길드파워
                strValue = m_CUI.InsertAlphabet(pCoopGuildRank.biDamage.ToString(), 2);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_power_team", strEnd), strValue);
                m_CUI.SetColor(m_CUI.SbString("txt_power_team", strEnd), pAdvanceControl.GetMasteryColor(strValue));

                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_rank_solo", strEnd), true);
                m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_rank_team", strEnd), true);

                //HP바 displaying
                BigInteger iHp = pGuildCoop.biMaxHP - pGuildCoop.biDamageAll;
                if (iHp < 0)
                {
                    iHp = 0;
                }
                m_CUI.EditUILabelText(m_CUI.SbString("txt_hp_target", strEnd), m_CUI.SbString(m_CUI.InsertAlphabet(iHp.ToString(), 2), " / ", m_CUI.InsertAlphabet(pGuildCoop.biMaxHP.ToString(), 2)));
                // The bar fill is 1 minus CalPercent of max HP and total damage, so the bar
                // shrinks as damage grows.
                m_CUI.EditUISpriteFillAmount(m_CUI.SbString("image_target_bar", strEnd), 1f - CDefine.CalPercent(pGuildCoop.biMaxHP, pGuildCoop.biDamageAll));

                //상태별 displaying
                switch (m_eProcess)
                {
                    case cGuild.cGCoop.e_Process.war:
                        m_CUI.ActiveUI(m_CUI.SbString("image_target_o", strEnd), false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_target_x", strEnd), false);

                        m_CUI.ActiveUI(m_CUI.SbString("energy_set", strEnd), true);

                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_txt", strEnd), true);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_value", strEnd), true);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_tail", strEnd), true);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_message", strEnd), false);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_coop_time_txt", strEnd), 32100753);
                        break;
                    case cGuild.cGCoop.e_Process.result:
                        // After the war, the o marker shows when the target was brought to 0 HP
                        // and the x marker shows when HP remains. Ticket and timer elements are
                        // hidden in favour of the message label.
                        m_CUI.ActiveUI(m_CUI.SbString("image_target_o", strEnd), iHp == 0);
                        m_CUI.ActiveUI(m_CUI.SbString("image_target_x", strEnd), iHp > 0);

                        m_CUI.ActiveUI(m_CUI.SbString("energy_set", strEnd), false);

                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_txt", strEnd), true);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_value", strEnd), false);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_tail", strEnd), false);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_message", strEnd), true);
                        break;
                    case cGuild.cGCoop.e_Process.total:
                        m_CUI.ActiveUI(m_CUI.SbString("image_target_o", strEnd), iHp == 0);
                        m_CUI.ActiveUI(m_CUI.SbString("image_target_x", strEnd), iHp > 0);

                        m_CUI.ActiveUI(m_CUI.SbString("energy_set", strEnd), false);

                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_txt", strEnd), false);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_value", strEnd), false);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_tail", strEnd), false);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_guild_coop_time_message", strEnd), true);
                        m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_coop_time_message", strEnd), 32100751);
                        break;
                }

                break;
        }
    }

    /// <summary>
    /// Starts the raid from the play button. It checks button data, a 0.1 s per-button debounce,
    /// the map lookup, the guild record, the war phase and time, the ticket count and the team
    /// size, and stops quietly or with a message at the first check that fails.
    /// </summary>
    void EH_btn_GoPlay(object data)
    {
        // Any press, manual or automatic, cancels the pending auto-play call so the raid cannot
        // start twice.
        CancelInvoke("CheckChallengeAutoPlay");

        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        // A second press within 0.1 s of the last recorded press on this button is ignored.
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
            return;

        m_CUI.SetUserPressedTime(((GameObject)data).name);

        // Auto-fire is turned off first, so any early return below leaves it off and
        // CheckChallengeAutoPlay will not retry.
        CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;

        int iMapIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo tMapInfo = pMapControl.GetMapInfo(iMapIndex);

        // Map index 0 is taken to mean the lookup found no map.
        if (tMapInfo.iIndex == 0)
        {
            return;
        }

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cGuild pGuild = pUser.pGuild;
        if (pGuild == null)
        {
            return;
        }

        cGuild.cGCoop pGuildCoop = pGuild.pGCoop;
        if (pGuildCoop == null)
        {
            return;
        }

        DateTime dateNow = CSingletonMono<CWebManager>.newInstance.GetServerTime();
        TimeSpan timeDifference = pGuildCoop.dtTimeDayWar - dateNow;

        // Outside the war phase, or after the war end time, the raid is not started.
        if (pGuildCoop.eProcess != cGuild.cGCoop.e_Process.war || timeDifference.TotalSeconds <= 0)
        {
            return;
        }

        // With no tickets, a centred system message is shown for 2 seconds and nothing starts.
        if (pGuildCoop.iPvpCount <= 0)
        {
            CSystemMessageControl pSystemMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessage.Add(E_SYS_MESSAGE.centerItem, 2f, pLang.GetText(32100377), 0f);
            return;
        }

        //퀘스트 아닌대 출전하는 캐릭이 0일 경우 막기.
        if (tMapInfo.eType == stMapInfo.e_Type.guild_coop && pUser.GetTeamCharacterCount(e_TeamType.guild_coop) == 0)
        {
            CSystemMessageControl pSystemMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessage.Add(E_SYS_MESSAGE.centerItem, 2f, pLang.GetText(20000504), 0f);
            return;
        }

        // Every check has passed, so the game-mode state is filled in before the scene load: start
        // time, selected map on both the global UI and the game mode, and a cleared hunt-monster
        // record.
        CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;

        pUser.SetLastSelectMap(tMapInfo);
        CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = iMapIndex;
        CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // Auto-fire for the coming run follows the stored auto option again. That same flag lets
        // CheckChallengeAutoPlay relaunch the next time the popup opens.
        CSingleton<CClient>.Instance.pGameMode.bAutoFire = pOption.bAutoGuildCoop;

        m_CUI.requestNetworkStateLoadScene();

        CSingletonMono<GuildManager>.newInstance.ResetGuildCoopRefreshTime();

        // The account is saved after the scene load is requested and the refresh time is reset, so
        // the last selected map and option state are stored.
        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    void EH_Press_question_mark()
    {
        // Opening help cancels the pending auto-play, so holding the help button cannot start the
        // raid.
        CancelInvoke("CheckChallengeAutoPlay");
        if (m_CUI.GetUI("demong_guild_coop_help_set(Clone)") == null)
        {
            GameObject pUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/demong_guild_coop_help_set"));
            m_CUI.AddDynamicUI(pUI.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(pUI.name, EChildID.none);
        }
    }

    void EH_Release_question_mark()
    {
        m_CUI.RemovePopupUI("demong_guild_coop_help_set(Clone)", true);
    }

    /// <summary>
    /// Runs one second after InitUI and only once. If auto-fire is still on from the last run, it
    /// presses the play button through EH_btn_GoPlay with the button's own object, so every normal
    /// check still applies.
    /// </summary>
    void CheckChallengeAutoPlay()
    {
        if (m_bCheckChallengeAutoPlay == true)
            return;

        m_bCheckChallengeAutoPlay = true;
        if (CSingleton<CClient>.Instance.pGameMode.bAutoFire == true)
        {
            string strEnd = "_coop";
            if (m_CUI.GetUI(m_CUI.SbString("Btt_play_guild_coop", strEnd)) != null)
            {
                EH_btn_GoPlay(m_CUI.GetUI(m_CUI.SbString("Btt_play_guild_coop", strEnd)).gameObject);
            }
        }
    }

    void EH_btn_CheckAuto(object data)
    {
        string strEnd = "_coop";
        COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        // The option takes the checkbox state as it is after the click, and it is saved right
        // away.
        pOption.bAutoGuildCoop = m_CUI.GetUICheckbox(m_CUI.SbString("checkbox_auto", strEnd));
        CSingleton<CFileControl>.Instance.SaveAccount();

        // Toggling the checkbox cancels the pending auto-play, so changing the option in this
        // popup does not start a raid.
        CancelInvoke("CheckChallengeAutoPlay");
    }
}
