/*
 * Builds and refreshes the team information popup. Start creates or reuses the popup prefab, wires
 * its buttons, and fills in the nickname, nation flag and selected tab. Update then rewrites the
 * time and progress labels about once a second. The team popup's widgets are found by a base name
 * plus the "_teamInfo" suffix given to AddDynamicUI, and each button click reaches a method here
 * or on m_CUI by name. The tab choice lives in the global CGlobalUI.eTeamTab and is saved with the
 * account when it changes. A rename runs as a chain: Nickname_Change opens the input popup,
 * EH_btn_check_nick_name validates and asks the server, EH_btn_Nickname confirms, RequestNickname
 * sends, and ResponseNickname applies the result through change_nickname_ok, with m_strNick
 * carrying the chosen name between those last steps.
 */
using SimpleJSON;
using System;
using System.Text.RegularExpressions;
using Table;
using UnityEngine;

public class CChildTeamInfoUI : CChildUI
{
	/// <summary>
	/// Unscaled time before which UpdatePlayTime skips its refresh; each refresh moves it one
	/// second ahead.
	/// </summary>
	private float m_fUpdatePlayTime;

	/// <summary>
	/// Name that passed EH_btn_Nickname's checks. RequestNickname sends it and change_nickname_ok
	/// stores it as the user's name, so it must be set before the confirm popup's OK runs.
	/// </summary>
	private string m_strNick = string.Empty;

	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	private void Start()
	{
		string strIndex = "_teamInfo";
		// Reuses the popup if a clone with the suffix already exists, only re-tagging it as the
		// teamInfo child; otherwise it instantiates the prefab under "Anchor" and registers it as
		// a popup.
		if (base.m_CUI.GetUI("demong_team_set(Clone)" + strIndex) == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_team_set")) as GameObject;
			base.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			base.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.teamInfo);
		}
		else
		{
			base.m_CUI.SetPopupChildID("demong_team_set(Clone)" + strIndex, CChildUI.EChildID.teamInfo);
		}
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		object[] strList = new object[2] { "Btt_close_team", strIndex };
		// The close button's click goes to m_CUI's RemovePopupUI: EditButtonLinkScript names the
		// target object and the following EditButtonLinkFunction names the method called on it.
		base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(strList), base.m_CUI, UIButtonMessage.Trigger.OnClick);
		object[] strList2 = new object[2] { "Btt_close_team", strIndex };
		base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(strList2), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		object[] strList3 = new object[2] { "Label_team_hunters_num", strIndex };
		// The hunter count label is built by SbString from the character list size and language
		// text 20000047.
		object[] args = new object[2] { pUserInfo.lstCharacter.Count, cLanguageControl.GetText(20000047) };
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList3), base.m_CUI.SbString(args));
		object[] strList4 = new object[2] { "Tab_team_info", strIndex };
		base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(strList4), this, UIButtonMessage.Trigger.OnClick);
		object[] strList5 = new object[2] { "Tab_team_info", strIndex };
		base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(strList5), "EH_btn_SelectTab", UIButtonMessage.Trigger.OnClick);
		object[] strList6 = new object[2] { "Tab_team_info", strIndex };
		// Stores the tab value on the tab button itself; EH_btn_SelectTab reads it back from the
		// clicked object by name.
		base.m_CUI.SetUIData(base.m_CUI.SbString(strList6), CGlobalUI.e_TeamTab.teamInfo, UIButtonMessage.Trigger.OnClick);
		// These three calls fill the name, flag and tab contents; ResetDisplay also forces the
		// first time refresh.
		ResetNickName();
		ResetNation();
		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	private void Update()
	{
		// Runs every frame whichever tab is shown; the one-second gate in UpdatePlayTime keeps the
		// label rewrites to about once a second.
		UpdatePlayTime();
	}

	private void EH_btn_SelectTab(object data)
	{
		// data is the clicked button's GameObject; a button with no stored data is ignored.
		if (base.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
		{
			CGlobalUI.e_TeamTab e_TeamTab = (CGlobalUI.e_TeamTab)(int)base.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
			// Clicking the tab already selected does nothing. A new choice is written to the
			// global state, persisted with SaveAccount, then redrawn.
			if (CSingleton<CGlobalUI>.Instance.eTeamTab != e_TeamTab)
			{
				CSingleton<CGlobalUI>.Instance.eTeamTab = e_TeamTab;
				CSingleton<CFileControl>.Instance.SaveAccount();
				ResetDisplay();
			}
		}
	}

	private void ResetNickName()
	{
		string strIndex = "_teamInfo";
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		object[] strList = new object[2] { "Btt_nick_change", strIndex };
		// The change button shows only for a missing name. A missing name shows "player" plus the
		// user sequence number.
		base.m_CUI.ActiveUI(base.m_CUI.SbString(strList), string.IsNullOrEmpty(pUserInfo.strName) || pUserInfo.strName == "null", false);
		if (string.IsNullOrEmpty(pUserInfo.strName) || pUserInfo.strName == "null")
		{
			object[] strList2 = new object[2] { "Btt_nick_change", strIndex };
			// The click handler is wired only in this branch. After a rename, change_nickname_ok
			// calls this method again with the name set, so the button is hidden and the else
			// branch shows the name.
			base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(strList2), this, UIButtonMessage.Trigger.OnClick);
			object[] strList3 = new object[2] { "Btt_nick_change", strIndex };
			base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(strList3), "Nickname_Change", UIButtonMessage.Trigger.OnClick);
			object[] strList4 = new object[2] { "Label_nicnname_num", strIndex };
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList4), "player" + CSingleton<CClient>.Instance.pUser.lUserSeq);
		}
		else
		{
			object[] strList5 = new object[2] { "Label_nicnname_num", strIndex };
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList5), pUserInfo.strName);
		}
	}

	public void ResetNation()
	{
		string strIndex = "_teamInfo";
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		object[] strList = new object[2] { "Btt_nations_change", strIndex };
		base.m_CUI.ActiveUI(base.m_CUI.SbString(strList), true, false);
		object[] strList2 = new object[2] { "image_nations_flag", strIndex };
		object[] strList3 = new object[2] { "flag_", CSingleton<CGlobalUI>.Instance.m_strCountry };
		// The flag sprite name is "flag_" followed by the global country code.
		base.m_CUI.EditUISprite(base.m_CUI.SbString(strList2), base.m_CUI.SbString(strList3));
		object[] strList4 = new object[2] { "Btt_nations_change", strIndex };
		// The nation button is always shown, and its click goes to EH_btn_GoSelectNation on m_CUI,
		// not on this class.
		base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(strList4), base.m_CUI, UIButtonMessage.Trigger.OnClick);
		object[] strList5 = new object[2] { "Btt_nations_change", strIndex };
		base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(strList5), "EH_btn_GoSelectNation", UIButtonMessage.Trigger.OnClick);
	}

	public void ResetDisplay()
	{
		string strIndex = "_teamInfo";
		object[] strList = new object[2] { "Background_tab_team_info_select", strIndex };
		// The selected-tab background and the info set are visible only while the teamInfo tab is
		// selected; any other tab value hides both, and the switch fills nothing.
		base.m_CUI.ActiveUI(base.m_CUI.SbString(strList), CSingleton<CGlobalUI>.Instance.eTeamTab == CGlobalUI.e_TeamTab.teamInfo, false);
		object[] strList2 = new object[2] { "team_info_set", strIndex };
		base.m_CUI.ActiveUI(base.m_CUI.SbString(strList2), CSingleton<CGlobalUI>.Instance.eTeamTab == CGlobalUI.e_TeamTab.teamInfo, false);
		switch (CSingleton<CGlobalUI>.Instance.eTeamTab)
		{
		case CGlobalUI.e_TeamTab.teamInfo:
			ResetTeamInfo();
			// Forced so the labels fill at once instead of waiting for the one-second gate.
			UpdatePlayTime(true);
			break;
		}
	}

	private void ResetTeamInfo()
	{
		string strIndex = "_teamInfo";
		object[] strList = new object[2] { "Btt_return", strIndex };
		base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(strList), base.m_CUI, UIButtonMessage.Trigger.OnClick);
		object[] strList2 = new object[2] { "Btt_return", strIndex };
		base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(strList2), "EH_btn_GoReturn", UIButtonMessage.Trigger.OnClick);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		object[] strList3 = new object[2] { "Label_team_Level_num", strIndex };
		// Labels are filled from pUserInfo values: integer counts go through InsertComma, and the
		// large totals go through InsertAlphabet.
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList3), base.m_CUI.InsertComma(pUserInfo.sHunterRank.ToString()));
		object[] strList5 = new object[2] { "Label_team_return_num", strIndex };
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList5), base.m_CUI.InsertComma(pUserInfo.iReturnCount.ToString()));
		object[] strList7 = new object[2] { "Label_team_return_mago_num", strIndex };
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList7), base.m_CUI.InsertAlphabet(pUserInfo.biTotalReturn.ToString(), 0, false));
		object[] strList9 = new object[2] { "Label_team_attack_num", strIndex };
		// Each stat row takes the option total from GetOptionStats, passes it to ToHalfAdjust with
		// 2, and appends "%".
		var dStat = CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.attackIncrease), 2d);
		object[] strList10 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList9), base.m_CUI.SbString(strList10));
		object[] strList11 = new object[2] { "Label_team_defence_num", strIndex };
		dStat = CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.defenceIncrease), 2d);
		object[] strList12 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList11), base.m_CUI.SbString(strList12));
		object[] strList13 = new object[2] { "Label_team_HP_num", strIndex };
		dStat = CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.hpIncrease), 2d);
		object[] strList14 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList13), base.m_CUI.SbString(strList14));
		object[] strList15 = new object[2] { "Label_team_critical_num", strIndex };
		// Critical rate is the base critical option raised by lastCriticalPercentIncrease as a
		// percentage of itself: a base of 20 with 50 gives 20 + 20 * 0.5 = 30 before ToHalfAdjust.
		dStat = CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease) + pUserInfo.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease) * (pUserInfo.GetOptionStats(CItem.e_OptionType.lastCriticalPercentIncrease) * 0.01f), 2d);
		object[] strList16 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList15), base.m_CUI.SbString(strList16));
		object[] strList17 = new object[2] { "Label_team_critical_damage_num", strIndex };
		dStat = CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.criticalAttackIncrease), 2d);
		object[] strList18 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList17), base.m_CUI.SbString(strList18));
		object[] strList19 = new object[2] { "Label_team_attack_rating_num", strIndex };
		dStat = CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.attackSpeedIncrease), 2d);
		object[] strList20 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList19), base.m_CUI.SbString(strList20));
		object[] strList21 = new object[2] { "Label_team_speed_num", strIndex };
		dStat = CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease), 2d);
		object[] strList22 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList21), base.m_CUI.SbString(strList22));
		object[] strList23 = new object[2] { "Label_return_gold_buff_num", strIndex };
		// These buffs derive from hunter rank. Rank 4 gives (4 - 1) * 5 = 15 here, (4 - 1) * 3 = 9
		// for the mago buff, and 4 - 1 = 3 for the team stat label; rank 1 gives 0 for all three.
		dStat = CDefine.ToHalfAdjust((pUserInfo.sHunterRank - 1) * 5, 2d);
		object[] strList24 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList23), base.m_CUI.SbString(strList24));
		object[] strList25 = new object[2] { "Label_return_mago_buff_num", strIndex };
		float fMagoBuff = (pUserInfo.sHunterRank - 1) * 3;
		dStat = CDefine.ToHalfAdjust(fMagoBuff, 2d);
		object[] strList26 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList25), base.m_CUI.SbString(strList26));
		// Ten per return, capped at 1000: 40 returns give 400, while 150 returns give 1500, which
		// is cut to 1000. The value is shown with a leading "+" and no "%".
		int iKillBuff = pUserInfo.iReturnCount * 10;
		if (iKillBuff > 1000)
		{
			iKillBuff = 1000;
		}
		object[] strList27 = new object[2] { "Label_return_kill_buff_num", strIndex };
		dStat = CDefine.ToHalfAdjust(iKillBuff, 2d);
		object[] strList28 = new object[2]
		{
			"+",
			base.m_CUI.InsertComma(dStat.ToString())
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList27), base.m_CUI.SbString(strList28));
		object[] strList29 = new object[2] { "Label_return_team_stat_num", strIndex };
		dStat = CDefine.ToHalfAdjust(pUserInfo.sHunterRank - 1, 2d);
		object[] strList30 = new object[2]
		{
			base.m_CUI.InsertComma(dStat.ToString()),
			"%"
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList29), base.m_CUI.SbString(strList30));
	}

	public void UpdatePlayTime(bool bForce = false)
	{
		// Skips while the next refresh time has not passed, unless forced; unscaledTime keeps the
		// rate independent of Time.timeScale.
		if (m_fUpdatePlayTime >= UnityEngine.Time.unscaledTime && !bForce)
		{
			return;
		}
		m_fUpdatePlayTime = UnityEngine.Time.unscaledTime + 1f;
		// dPlayTime is truncated to whole seconds and turned into ticks at 10,000,000 per second.
		long ticks = (long)CSingleton<CGlobalUI>.Instance.dPlayTime * 10000000L;
		TimeSpan timeSpan = new TimeSpan(ticks);
		// Hours, minutes and seconds are TimeSpan components, each padded to two digits.
		string strHours = timeSpan.Hours.ToString();
		if (strHours.Length == 1)
		{
			strHours = "0" + strHours;
		}
		string strMinutes = timeSpan.Minutes.ToString();
		if (strMinutes.Length == 1)
		{
			strMinutes = "0" + strMinutes;
		}
		string strSeconds = timeSpan.Seconds.ToString();
		if (strSeconds.Length == 1)
		{
			strSeconds = "0" + strSeconds;
		}
		string strIndex = "_teamInfo";
		// The format depends on the largest non-zero unit: 90061 seconds shows "1d 01:01:01", 3725
		// seconds "01:02:05", and 125 seconds "02:05".
		if (timeSpan.Days != 0)
		{
			object[] strList = new object[2] { "Label_team_playtime_num", strIndex };
			object[] args = new object[7]
			{
				timeSpan.Days,
				"d ",
				strHours,
				":",
				strMinutes,
				":",
				strSeconds
			};
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList), base.m_CUI.SbString(args));
		}
		else if (timeSpan.Hours != 0)
		{
			object[] strList2 = new object[2] { "Label_team_playtime_num", strIndex };
			object[] args2 = new object[5] { strHours, ":", strMinutes, ":", strSeconds };
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList2), base.m_CUI.SbString(args2));
		}
		else
		{
			object[] strList3 = new object[2] { "Label_team_playtime_num", strIndex };
			object[] args3 = new object[3] { strMinutes, ":", strSeconds };
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList3), base.m_CUI.SbString(args3));
		}
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		object[] strList4 = new object[2] { "Label_team_max_stage_num", strIndex };
		string newValue = pUserInfo.iTotalMaxStage.ToString();
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList4), base.m_CUI.InsertComma(newValue));
		object[] strList5 = new object[2] { "Label_team_kill_num", strIndex };
		// The kill count is the process count of the huntMonster action among achievement quests.
		int iKillCount = pUserInfo.QuestProcessCount(CQuestControl.e_QuestType.achievement, CQuestControl.e_Action.huntMonster);
		string newValue2 = iKillCount.ToString();
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList5), base.m_CUI.InsertComma(newValue2));
		object[] strList6 = new object[2] { "Label_team_gold_num", strIndex };
		string txt = pUserInfo.biTotalGold.ToString();
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList6), base.m_CUI.InsertAlphabet(txt, 0, false));
		CMapManager cMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		object[] strList7 = new object[2] { "Label_team_stage_now_num", strIndex };
		string newValue3 = cMapManager.GetStage().ToString();
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList7), base.m_CUI.InsertComma(newValue3));
		CUnitControl cUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
		// Return points start from the stageReturnPoint formula evaluated at iNowMaxStage.
		ScottGarland.BigInteger biReturnPoint = cUnitControl.GetFormulaValue(e_FormulaType.stageReturnPoint, pUserInfo.iNowMaxStage);
		ScottGarland.BigInteger biBasePoint = biReturnPoint;
		// The option percent is scaled by 100 and converted to an int, so the factor is in
		// hundredths of a percent and dividing by 10000 applies it; the division truncates. For
		// example, a base of 1000 with a factor of 1250 gives 1000 + 1250000 / 10000 = 1125.
		biReturnPoint = biBasePoint + biBasePoint * (ScottGarland.BigInteger)((int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100f, 0d)) / (ScottGarland.BigInteger)10000;
		int itemCount = pUserInfo.GetItemCount(410004);
		int skinCount = pUserInfo.GetSkinCount();
		float optionStats = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);
		// A second bonus applies only if item 410004 is held, any skin is owned, or the pet option
		// is positive; it compounds on the value already raised above.
		if (itemCount > 0 || skinCount > 0 || optionStats > 0f)
		{
			CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			stEtcInfo etcInfo = cItemControl.GetEtcInfo(410004);
			// The bonus percent is the item count times that item's fEtcValue, plus one per skin,
			// plus the pet option. Two items at 5 with 3 skins and no option give 13, so a factor
			// of 1300 turns 1125 into 1125 + 1462500 / 10000 = 1271.
			float fBonusPercent = (float)itemCount * etcInfo.fEtcValue + (float)skinCount + optionStats;
			ScottGarland.BigInteger biOptionPoint = biReturnPoint;
			biReturnPoint = biOptionPoint + biOptionPoint * (ScottGarland.BigInteger)((int)CDefine.ToHalfAdjust(fBonusPercent * 100f, 0d)) / (ScottGarland.BigInteger)10000;
		}
		object[] strList8 = new object[2] { "Label_return_mago_num", strIndex };
		object[] args4 = new object[2]
		{
			"+",
			base.m_CUI.InsertAlphabet(biReturnPoint.ToString(), 0, false)
		};
		base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList8), base.m_CUI.SbString(args4));
		object[] strList9 = new object[2] { "Btt_return", strIndex };
		// The return button is enabled only once iNowMaxStage reaches 30.
		base.m_CUI.SetUIButtonEnabled(base.m_CUI.SbString(strList9), pUserInfo.iNowMaxStage >= 30);
		// Seconds per stage for the label below: 60, minus item 410005's count times its
		// fEtcValue, then divided by 3 while package 812 has a positive count. For example, 2
		// items at 10 give 40, and with the package 40 / 3 is about 13.3.
		float fStageSec = 60f;
		itemCount = pUserInfo.GetItemCount(410005);
		if (itemCount > 0)
		{
			CItemControl cItemControl2 = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			stEtcInfo etcInfo2 = cItemControl2.GetEtcInfo(410005);
			float fItemCut = (float)itemCount * etcInfo2.fEtcValue;
			fStageSec = 60f - fItemCut;
		}
		if (pUserInfo.dicBuyPackageDayItem.ContainsKey(812) && pUserInfo.dicBuyPackageDayItem[812] > 0)
		{
			fStageSec /= 3f;
		}
		// Total time is seconds per stage times the stages from iNowStage to iTotalMaxStage, cut
		// to whole seconds: 60 seconds over 100 - 40 = 60 stages gives 3600, shown as "01:00:00"
		// in the same format as the play time.
		timeSpan = new TimeSpan((long)(fStageSec * (float)(pUserInfo.iTotalMaxStage - pUserInfo.iNowStage)) * 10000000L);
		strHours = timeSpan.Hours.ToString();
		if (strHours.Length == 1)
		{
			strHours = "0" + strHours;
		}
		strMinutes = timeSpan.Minutes.ToString();
		if (strMinutes.Length == 1)
		{
			strMinutes = "0" + strMinutes;
		}
		strSeconds = timeSpan.Seconds.ToString();
		if (strSeconds.Length == 1)
		{
			strSeconds = "0" + strSeconds;
		}
		if (timeSpan.Days != 0)
		{
			object[] strList10 = new object[2] { "Label_offline_num", strIndex };
			object[] args5 = new object[7]
			{
				timeSpan.Days,
				"d ",
				strHours,
				":",
				strMinutes,
				":",
				strSeconds
			};
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList10), base.m_CUI.SbString(args5));
		}
		else if (timeSpan.Hours != 0)
		{
			object[] strList11 = new object[2] { "Label_offline_num", strIndex };
			object[] args6 = new object[5] { strHours, ":", strMinutes, ":", strSeconds };
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList11), base.m_CUI.SbString(args6));
		}
		else
		{
			object[] strList12 = new object[2] { "Label_offline_num", strIndex };
			object[] args7 = new object[3] { strMinutes, ":", strSeconds };
			base.m_CUI.EditUILabelText(base.m_CUI.SbString(strList12), base.m_CUI.SbString(args7));
		}
	}

	private void Nickname_Change()
	{
		// Creates the nickname popup only if no clone is loaded. It has no suffix, so its widgets
		// are found by plain names.
		if (base.m_CUI.GetUI("popup_nickname_Panel(Clone)") == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_nickname_Panel")) as GameObject;
			base.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", string.Empty);
			base.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		}
		base.m_CUI.EditUILabelText("UILabelNick", string.Empty);
		// The typed name is checked as it changes (the check enables Btt_confirm).
		EventDelegate.Add(base.m_CUI.GetUI("UILabelNick").GetComponent<UIInput>().onChange, EH_btn_check_nick_name);
		base.m_CUI.EditButtonLinkScript("Btt_confirm", this, UIButtonMessage.Trigger.OnClick);
		base.m_CUI.EditButtonLinkFunction("Btt_confirm", "EH_btn_Nickname", UIButtonMessage.Trigger.OnClick);
		// Disabled each time this runs, even when the popup is reused.
		base.m_CUI.SetUIButtonEnabled("Btt_confirm", false);
		base.m_CUI.EditButtonLinkScript("Btt_close_nick", base.m_CUI, UIButtonMessage.Trigger.OnClick);
		base.m_CUI.EditButtonLinkFunction("Btt_close_nick", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	public void EH_btn_check_nick_name()
	{
		// The input is trimmed, then every character from '!' to '+' is removed, along with '|',
		// '"', ''' and '\'. The stripped text is written back into the input.
		string uILabelText = base.m_CUI.GetUILabelText("UILabelNick").Trim();
		string strNick = Regex.Replace(uILabelText, "[\\!-\\+|\"|'|\\\\]", string.Empty, RegexOptions.Singleline);
		base.m_CUI.EditUILabelText("UILabelNick", strNick);
		string je_String = string.Empty;
		// Checks run in order, and the first failure shows its language text in red and disables
		// confirm: empty, removed characters, shorter than 2, longer than 16, forbidden name.
		if (string.IsNullOrEmpty(strNick))
		{
			base.m_CUI.EditUILabelText("popup_txt_check_help", 10000154);
			base.m_CUI.SetColor("popup_txt_check_help", Color.red);
			base.m_CUI.SetUIButtonEnabled("Btt_confirm", false);
		}
		else if (uILabelText != strNick)
		{
			base.m_CUI.EditUILabelText("popup_txt_check_help", 10000155);
			base.m_CUI.SetColor("popup_txt_check_help", Color.red);
			base.m_CUI.SetUIButtonEnabled("Btt_confirm", false);
		}
		else if (strNick.Length < 2)
		{
			base.m_CUI.EditUILabelText("popup_txt_check_help", 10000156);
			base.m_CUI.SetColor("popup_txt_check_help", Color.red);
			base.m_CUI.SetUIButtonEnabled("Btt_confirm", false);
		}
		else if (16 < strNick.Length)
		{
			base.m_CUI.EditUILabelText("popup_txt_check_help", 10000157);
			base.m_CUI.SetColor("popup_txt_check_help", Color.red);
			base.m_CUI.SetUIButtonEnabled("Btt_confirm", false);
		}
		else if (CSingleton<CTableForbiddenNames>.Instance.CheckForibbdenNames(uILabelText, out je_String) != 0)
		{
			base.m_CUI.EditUILabelText("popup_txt_check_help", 10000158);
			base.m_CUI.SetColor("popup_txt_check_help", Color.red);
			base.m_CUI.SetUIButtonEnabled("Btt_confirm", false);
		}
		else
		{
			// Names that pass the local checks go to the account server with cmd checkname, and a
			// wait popup stays up until ResponseCheckName closes it with EH_btn_popup_empty.
			WWWForm wWWForm = new WWWForm();
			wWWForm.AddField("cmd", "checkname");
			wWWForm.AddField("type", "0");
			wWWForm.AddField("name", strNick);
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, ResponseCheckName, false, 31805));
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, base.m_CUI);
		}
	}

	private void ResponseCheckName(string data)
	{
		base.m_CUI.EH_btn_popup_empty();
		int iResultCode = 0;
		JSONNode jSONNode = JSON.Parse(data);
		// Walks every element two levels deep and keeps the last iResultCode; a response with no
		// elements leaves 0, which counts as a failed check.
		for (int i = 0; i < jSONNode.Count; i++)
		{
			for (int j = 0; j < jSONNode[i].Count; j++)
			{
				iResultCode = int.Parse(jSONNode[i][j]["iResultCode"]);
			}
		}
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Only code 1 enables confirm and shows text 32100571 in yellow; any other code disables
		// it and shows 32100570 in red.
		base.m_CUI.SetUIButtonEnabled("Btt_confirm", iResultCode == 1);
		if (iResultCode == 1)
		{
			base.m_CUI.EditUILabelText("popup_txt_check_help", 32100571);
			base.m_CUI.SetColor("popup_txt_check_help", Color.yellow);
		}
		else
		{
			base.m_CUI.EditUILabelText("popup_txt_check_help", 32100570);
			base.m_CUI.SetColor("popup_txt_check_help", Color.red);
		}
	}

	private void EH_btn_Nickname()
	{
		// Repeats the same checks because the input can change after the server check; failures
		// appear as an OK popup through PopupError rather than inline text.
		string uILabelText = base.m_CUI.GetUILabelText("UILabelNick").Trim();
		string strNick = Regex.Replace(uILabelText, "[\\!-\\+|\"|'|\\\\]", string.Empty, RegexOptions.Singleline);
		string je_String = string.Empty;
		if (string.IsNullOrEmpty(strNick))
		{
			PopupError(10000154);
		}
		else if (uILabelText != strNick)
		{
			PopupError(10000155);
		}
		else if (strNick.Length < 2)
		{
			PopupError(10000156);
		}
		else if (16 < strNick.Length)
		{
			PopupError(10000157);
		}
		else if (CSingleton<CTableForbiddenNames>.Instance.CheckForibbdenNames(uILabelText, out je_String) != 0)
		{
			PopupError(10000158);
		}
		else
		{
			// Kept for RequestNickname, which the confirm popup names as a handler together with
			// RemovePopupUI on m_CUI.
			m_strNick = strNick;
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			// The confirm message is the name in parentheses followed by text 10006027, for
			// example "(abc) " plus that text.
			object[] args = new object[4] { "(", strNick, ") ", cLanguageControl.GetText(10006027) };
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOkNo(base.m_CUI.SbString(args), null, "RequestNickname", "RemovePopupUI", this, base.m_CUI, base.m_CUI);
		}
	}

	private void PopupError(int iMessage)
	{
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strMessage = cLanguageControl.GetText(iMessage);
		// OK closes the message through m_CUI's RemovePopupUI.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strMessage, base.m_CUI, "RemovePopupUI", base.m_CUI);
	}

	private void RequestNickname()
	{
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("cmd", "nickname");
		wWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		wWWForm.AddField("nick", m_strNick);
		// Sends userseq and m_strNick with cmd nickname; ResponseNickname closes the wait popup.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, ResponseNickname, false, 32002));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, base.m_CUI);
	}

	private void ResponseNickname(string data)
	{
		base.m_CUI.EH_btn_popup_empty();
		int iResultCode = 0;
		JSONNode jSONNode = JSON.Parse(data);
		// Same two-level walk as ResponseCheckName, keeping the last code. Code 1 applies the
		// rename, 0 shows error 10006055, and any other code only closes the wait popup.
		for (int i = 0; i < jSONNode.Count; i++)
		{
			for (int j = 0; j < jSONNode[i].Count; j++)
			{
				iResultCode = int.Parse(jSONNode[i][j]["iResultCode"]);
			}
		}
		if (iResultCode == 1)
		{
			change_nickname_ok();
		}
		else if (iResultCode == 0)
		{
			PopupError(10006055);
		}
	}

	public void change_nickname_ok()
	{
		// Closes the OK/No popup, then removes the nickname panel.
		base.m_CUI.EH_btn_popup_set_ok_no_OK();
		base.m_CUI.RemoveDynamicUI("popup_nickname_Panel(Clone)");
		// The name is set before ResetNickName so that call takes the named branch and hides the
		// change button; SaveFile then writes the name and bFlagRename.
		CSingleton<CClient>.Instance.pUser.pUserInfo.strName = m_strNick;
		CSingleton<CClient>.Instance.pUser.pUserInfo.bFlagRename = true;
		CSingleton<CFileControl>.Instance.SaveFile();
		ResetNickName();
	}
}
