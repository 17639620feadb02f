/*
 * Runs a popup that lists up to five guild skill reservations and a settings sub-popup for
 * creating or editing one. The guild tab reads the guild's shared list and saves changes through
 * web requests. The private tab reads the user's own list and saves it to a local file. Start
 * builds the list panel, binds its buttons and launches InitScroll to fill the grid, and Update
 * revalidates the grid once a second. Edits go into the single working pair m_pReservePair, which
 * the OK and remove handlers then commit. m_ModeUser picks the list, m_bRemoveMode toggles the
 * remove controls, and the m_bInput flags pick which time picker is open.
 */
using ChatServer;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
public class CChildGuildSkillReserveUI : CChildUI
{
	public CChildGuildSkillReserveUI() {}
	void OnDestroy()
	{
	}
	void Awake()
	{
	}
	/// <summary>
	/// Unity calls Start, and so do ResetDisplay and both tab handlers, which makes it the refresh
	/// path for the whole list panel. Each run reuses the panel if it already exists, binds every
	/// button again, rereads the chosen list and restarts InitScroll. The "_reserve" suffix is
	/// added to every widget name so these lookups only find this panel's widgets.
	/// </summary>
	public void Start()
	{
		string strIndex = "_reserve";
		// The panel is instantiated only once. Later calls find the clone and only register it
		// again as this child's popup, so repeated refreshes don't stack copies.
		if (m_CUI.GetUI(m_CUI.SbString("popup_guild_skill_reserve_panel(Clone)",strIndex)) == null)
		{
			GameObject go = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_skill_reserve_panel")) as GameObject;
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.guildSkillReserve);
		}
		else
			m_CUI.SetPopupChildID(m_CUI.SbString("popup_guild_skill_reserve_panel(Clone)",strIndex), EChildID.guildSkillReserve);
		// The close button calls RemovePopupUI on m_CUI itself rather than on this component.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close",strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close",strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_reserve_add",strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_reserve_add",strIndex), "EH_btn_Add", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_reserve_remove",strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_reserve_remove",strIndex), "EH_btn_Remove", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_reserve_remove_cancel",strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_reserve_remove_cancel",strIndex), "EH_btn_Cancel", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_reserve_all_tab",strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_reserve_all_tab",strIndex), "EH_btn_all_tab", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_reserve_private_tab",strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_reserve_private_tab",strIndex), "EH_btn_private_tab", UIButtonMessage.Trigger.OnClick);

		// Help is bound to press and release, not click, so the help overlay stays visible only
		// while the button is held.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_help",strIndex), this, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_help",strIndex), "EH_Press_question_mark", UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_help",strIndex), this, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_help",strIndex), "EH_Release_question_mark", UIButtonMessage.Trigger.OnRelease);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = pUserInfo.pGuild;
		// If the guild or its skill data is missing, the popup closes immediately and no grid is
		// built.
		if (pGuild == null)
		{
			m_CUI.RemovePopupUI("popup_guild_skill_reserve_panel(Clone)", true);
			return;
		}
		cGuild.cGSkill pGSkill = pGuild.pGSkill;
		if (pGSkill == null)
		{
			m_CUI.RemovePopupUI("popup_guild_skill_reserve_panel(Clone)", true);
			return;
		}
		// The shared guild list is the default, and the private tab swaps in the user's own list.
		// Every count and button state below is based on whichever list was picked here.
		List<cGuild.cReservePair> pLstReservePair = pGSkill.lstReservePair;
		if (m_ModeUser == true)
			pLstReservePair = pUserInfo.lstUserReservePair;
		// An empty list cannot stay in remove mode, so the flag is cleared before the remove and
		// cancel buttons are shown or hidden.
		if (pLstReservePair.Count == 0)
			m_bRemoveMode = false;

		// If the user is not found in the guild, the grade stays at normal, which counts as not
		// permitted. Only master or subMaster may add or remove shared reservations.
		cFriend.e_GuildGrade teMyGuildGrade = cFriend.e_GuildGrade.normal;
		cFriend pMyInfo = pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
		if (pMyInfo != null)
			teMyGuildGrade = pMyInfo.eGuildGrade;
		bool isMine = teMyGuildGrade == cFriend.e_GuildGrade.master || teMyGuildGrade == cFriend.e_GuildGrade.subMaster;

		if (m_ModeUser == false)
		{
			// The count label shows used slots out of the fixed limit of five, for example "3/5".
			m_CUI.EditUILabelText(m_CUI.SbString("label_guild_skill_reserve_count",strIndex), m_CUI.SbString(pLstReservePair.Count,"/",5));
			m_CUI.ActiveUI(m_CUI.SbString("label_guild_skill_reserve_empty",strIndex), pLstReservePair.Count == 0, false);
			// The remove and cancel-remove buttons are mutually exclusive, chosen by
			// m_bRemoveMode, and both are hidden when the list is empty.
			m_CUI.ActiveUI(m_CUI.SbString("btt_guild_skill_reserve_remove",strIndex), !m_bRemoveMode && pLstReservePair.Count > 0, false);
			m_CUI.ActiveUI(m_CUI.SbString("btt_guild_skill_reserve_remove_cancel",strIndex), m_bRemoveMode && pLstReservePair.Count > 0, false);
			// Add is enabled only when a slot is free and the user holds an officer grade. With 5
			// entries it is disabled even for a master.
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_guild_skill_reserve_add",strIndex), pLstReservePair.Count < 5 && isMine == true, false);
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_guild_skill_reserve_remove",strIndex), isMine == true, false);
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_guild_skill_reserve_remove_cancel",strIndex), isMine == true, false);
	
			// The two select backgrounds mark which tab is active.
			m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_reserve_all_add_select",strIndex), true, false);
			m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_reserve_private_add_select",strIndex), false, false);			
		}
		else
		{
			if (pLstReservePair.Count == 0)
				m_bRemoveMode = false;
			m_CUI.EditUILabelText(m_CUI.SbString("label_guild_skill_reserve_count",strIndex), m_CUI.SbString(pLstReservePair.Count,"/",5));
			m_CUI.ActiveUI(m_CUI.SbString("label_guild_skill_reserve_empty",strIndex), pLstReservePair.Count == 0, false);
			m_CUI.ActiveUI(m_CUI.SbString("btt_guild_skill_reserve_remove",strIndex), !m_bRemoveMode && pLstReservePair.Count > 0, false);
			m_CUI.ActiveUI(m_CUI.SbString("btt_guild_skill_reserve_remove_cancel",strIndex), m_bRemoveMode && pLstReservePair.Count > 0, false);
			// In this branch m_ModeUser is true, so add depends only on having fewer than five
			// entries and the remove buttons are always enabled.
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_guild_skill_reserve_add",strIndex), pLstReservePair.Count < 5 && m_ModeUser == true, false);
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_guild_skill_reserve_remove",strIndex), m_ModeUser == true, false);
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_guild_skill_reserve_remove_cancel",strIndex), m_ModeUser == true, false);

			m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_reserve_all_add_select",strIndex), false, false);
			m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_reserve_private_add_select",strIndex), true, false);			
		}

		// The list is built in a coroutine. A delay of 0 is passed, so it runs as soon as the
		// coroutine resumes.
		StartCoroutine(InitScroll(0));
	}

	/// <summary>
	/// Always returns false to the CChildUI escape handling.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	private void Update()
	{
		UpdatePlayTime();
	}

	/// <summary>
	/// Throttles the refresh to about once per second. It uses unscaled time, so a changed
	/// Time.timeScale does not slow it down, and bForce bypasses the wait. Because
	/// m_fUpdatePlayTime starts at 0, the first Update refreshes at once.
	/// </summary>
	public void UpdatePlayTime(bool bForce = false)
	{
		if(m_fUpdatePlayTime < Time.unscaledTime || bForce == true)
		{
			m_fUpdatePlayTime = Time.unscaledTime + 1.0f;
			DisplayElement();
		}
	}

	/// <summary>
	/// Only revalidates the cells that are already in the reuse grid. It does not rebuild the list
	/// from the model; InitScroll does that.
	/// </summary>
	private void DisplayElement()
	{
		string strIndex = "_reserve";
		string strUIGrid = m_CUI.SbString("select_guild_skill_reserve_grid",strIndex);
		m_CUI.UIReuseGridAllValidate(strUIGrid);
	}

	/// <summary>
	/// Rebuilds the reuse grid from scratch. It records how many view cells exist, clears the
	/// items, then adds exactly five items so that unused slots show as empty entries.
	/// </summary>
	IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_reserve";
		string strUIGrid = m_CUI.SbString("select_guild_skill_reserve_grid",strIndex);
		// If the grid widget is not present, nothing is built.
		if(m_CUI.GetUI(strUIGrid) == null)
			yield break;
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid, false);

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;		
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			yield break;
		cGuild.cGSkill pGSkill = pGuild.pGSkill;
		if (pGSkill == null)
			yield break;
		List<cGuild.cReservePair> pLstReservePair = pGSkill.lstReservePair;
		if (m_ModeUser == true)
			pLstReservePair = pUserInfo.lstUserReservePair;
		// A null list stops the build before any items are added. The grid stays cleared.
		if (pLstReservePair == null)
			yield break;

		// The loop always runs five times. Slot i gets the list entry at i, or null once i passes
		// the count. For example, with 2 entries, slots 2 to 4 carry null pairs.
		for(int i=0;i<5;i++)
		{
			cGuild.cReservePair pReservePair = null;
			if(i < pLstReservePair.Count)
				pReservePair = pLstReservePair[i];
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, pReservePair, null, null), false);

			// Only indices that already have a view cell are attached. Each cell is registered as
			// dynamic UI under its index once, which the name check enforces.
			if (i < iCellCount)
			{
				if (m_CUI.GetUI(m_CUI.SbString("guild_skill_reserve_element(Clone)",i)) == null)
				{
					UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
					m_CUI.AddDynamicUI(pCell, strUIGrid, i.ToString());
					pCell.SetIndex(i.ToString ());
				}
			}
		}

		// Pushes the freshly added item data into every cell after all five items exist.
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Just reruns Start, which rebinds the buttons and rebuilds the list for the current tab and
	/// mode.
	/// </summary>
	public void ResetDisplay()
	{
		Start();
	}

	/// <summary>
	/// Opens the settings popup for a new reservation and preselects a skill. It scans the first
	/// three guild skill entries and picks the index of the first one whose level is above 0. If
	/// none qualifies the index stays 0, and EH_btn_Reserve_OK refuses to commit until a type is
	/// chosen. lstGuildSkillInfo must hold at least three entries.
	/// </summary>
	private void EH_btn_Add(object data)
	{
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;		
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			return;
		cGuild.cGSkill pGSkill = pGuild.pGSkill;
		if (pGSkill == null)
			return;
		int iMinIndex = 0;
		for(int i=0;i<3;i++)
		{
			cGuild.cSkill pSkill = pGSkill.GetGuildSkill((int)pSkillControl.lstGuildSkillInfo[i].iIndex);
			int iLevel = 0;
			if (pSkill != null)
				iLevel = pSkill.iLevel;
			if(iMinIndex == 0 && iLevel > 0)
				iMinIndex = (int)pSkillControl.lstGuildSkillInfo[i].iIndex;
		}
		Popup_reserve_setting(iMinIndex, null);
	}

	/// <summary>
	/// Opens or reuses the settings panel, using the "_setting" suffix, and loads the working pair.
	/// A null _pReservePair means create, so the pair is initialised from _iInitIndex. Otherwise
	/// the pair is loaded from the chosen entry with Copy. The header label gets one of two text
	/// ids depending on which case applies.
	/// </summary>
	private void Popup_reserve_setting(int _iInitIndex, cGuild.cReservePair _pReservePair)
	{
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;		
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			return;
		cGuild.cGSkill pGSkill = pGuild.pGSkill;
		if (pGSkill == null)
			return;
		string strIndex = "_setting";
		if (m_CUI.GetUI(m_CUI.SbString("popup_guild_skill_reserve_setting_panel(Clone)",strIndex)) == null)
		{
			GameObject go = Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_skill_reserve_setting_panel")) as GameObject;
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name);
		}
		// Every picker starts closed and remove mode is dropped. The ResetDisplay call below then
		// redraws the list without remove controls.
		m_bInput0 = false;
		m_bInput1 = false;
		m_bInput2 = false;
		m_bRemoveMode = false;

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close",strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close",strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_reserve_ok",strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_reserve_ok",strIndex), "EH_btn_Reserve_OK", UIButtonMessage.Trigger.OnClick);

		if (_pReservePair == null)
		{
			m_pReservePair.client.Init(_iInitIndex);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_reserve_setting",strIndex), 32101011);
		}
		else
		{
			m_pReservePair.Copy(_pReservePair);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_reserve_setting",strIndex), 32101012);
		}

		// The list panel is refreshed first, then the settings widgets are drawn from the working
		// pair.
		ResetDisplay();
		Display_reserve_setting();
		
		// Three time-field buttons and three skill-type buttons store their slot number as click
		// data, which the handlers read back by object name.
		for(int i=0;i<3;i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_time_",i,strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_time_",i,strIndex), "EH_btn_Reserve_Time", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_guild_skill_time_",i,strIndex), i, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_type_",i,strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_type_",i,strIndex), "EH_btn_Reserve_Type", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_guild_skill_type_",i,strIndex), i, UIButtonMessage.Trigger.OnClick);
		}

		// Seven repeat toggles, one per repeat flag, each store their flag index as click data.
		for(int i=0;i<7;i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_repeat_",i,strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_repeat_",i,strIndex), "EH_btn_Reserve_Repeat", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_guild_skill_repeat_",i,strIndex), i, UIButtonMessage.Trigger.OnClick);
		}

		// The time-detail buttons store the choice index as data and the picker as data2. Picker 0
		// has two choices for the half of the day, picker 1 has twelve hour choices, and picker 2
		// has six minute choices. EH_btn_Reserve_Time_Detail decodes this pair.
		for(int i=0;i<2;i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_time_0_input_",i,strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_time_0_input_",i,strIndex), "EH_btn_Reserve_Time_Detail", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_guild_skill_time_0_input_",i,strIndex), i, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2(m_CUI.SbString("btt_guild_skill_time_0_input_",i,strIndex), 0, UIButtonMessage.Trigger.OnClick);
		}
		for(int i=0;i<12;i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_time_1_input_",i,strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_time_1_input_",i,strIndex), "EH_btn_Reserve_Time_Detail", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_guild_skill_time_1_input_",i,strIndex), i, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2(m_CUI.SbString("btt_guild_skill_time_1_input_",i,strIndex), 1, UIButtonMessage.Trigger.OnClick);
		}
		for(int i=0;i<6;i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_time_2_input_",i,strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_time_2_input_",i,strIndex), "EH_btn_Reserve_Time_Detail", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_guild_skill_time_2_input_",i,strIndex), i, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData2(m_CUI.SbString("btt_guild_skill_time_2_input_",i,strIndex), 2, UIButtonMessage.Trigger.OnClick);
		}
		// Each of the three pickers has its own cancel button, and all of them simply close every
		// picker.
		for(int i=0;i<3;i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_guild_skill_time_",i,"_cancel",strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_guild_skill_time_",i,"_cancel",strIndex), "EH_btn_Reserve_Time_Cancel", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_guild_skill_time_",i,"_cancel",strIndex), i, UIButtonMessage.Trigger.OnClick);
		}
	}

	/// <summary>
	/// Redraws the settings panel from m_pReservePair.client and the picker flags without changing
	/// any state. The handlers call it after every edit.
	/// </summary>
	private void Display_reserve_setting()
	{
		string strIndex = "_setting";
		// Highlights the type whose 1-based skill index matches. Background 0 is lit when iIndex
		// is 1. An iIndex of 0 lights none.
		for(int i=0;i<3;i++)
			m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_type_select_",i,strIndex),i + 1 == m_pReservePair.client.iIndex);

		if (m_pReservePair.client.bAfterNoon == false)
			m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_time_0",strIndex), 32101009);
		else
			m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_time_0",strIndex), 32101010);
		// The hour and minute are zero-padded to two digits, so an hour of 5 shows "05" and a
		// minute of 0 shows "00".
		string strHour = m_pReservePair.client.btHour.ToString();
		if (strHour.Length == 1)
			strHour = strHour.Insert(0, "0");
		string strMinute = m_pReservePair.client.btMinute.ToString();
		if (strMinute.Length == 1)
			strMinute = strMinute.Insert(0, "0");
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_time_1",strIndex), strHour);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_time_2",strIndex), strMinute);

		m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_repeat_select_0",strIndex), m_pReservePair.client.bRepeat0);
		m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_repeat_select_1",strIndex), m_pReservePair.client.bRepeat1);
		m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_repeat_select_2",strIndex), m_pReservePair.client.bRepeat2);
		m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_repeat_select_3",strIndex), m_pReservePair.client.bRepeat3);
		m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_repeat_select_4",strIndex), m_pReservePair.client.bRepeat4);
		m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_repeat_select_5",strIndex), m_pReservePair.client.bRepeat5);
		m_CUI.ActiveUI(m_CUI.SbString("background_guild_skill_repeat_select_6",strIndex), m_pReservePair.client.bRepeat6);

		m_CUI.ActiveUI(m_CUI.SbString("time_set_0",strIndex), m_bInput0);
		m_CUI.ActiveUI(m_CUI.SbString("time_set_1",strIndex), m_bInput1);
		m_CUI.ActiveUI(m_CUI.SbString("time_set_2",strIndex), m_bInput2);
	}

	/// <summary>
	/// Converts the 0-based button slot into the 1-based skill index: slot 2 becomes 3. Values
	/// outside 1 to 3 leave the index unchanged. Any open picker is closed.
	/// </summary>
	private void EH_btn_Reserve_Type(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		iIndex++;
		if (iIndex >= 1 && iIndex <= 3)
			m_pReservePair.client.iIndex = iIndex;

		m_bInput0 = false;
		m_bInput1 = false;
		m_bInput2 = false;		
		Display_reserve_setting();
	}

	/// <summary>
	/// Opens only the picker whose number was clicked and closes the other two. A value outside 0
	/// to 2 closes all of them.
	/// </summary>
	private void EH_btn_Reserve_Time(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		m_bInput0 = (iIndex == 0);
		m_bInput1 = (iIndex == 1);
		m_bInput2 = (iIndex == 2);
		Display_reserve_setting();
	}

	/// <summary>
	/// Flips the single repeat flag chosen by the index, leaves the other six unchanged, and closes
	/// any open picker.
	/// </summary>
	private void EH_btn_Reserve_Repeat(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if(iIndex == 0)
			m_pReservePair.client.bRepeat0 = !m_pReservePair.client.bRepeat0;
		else if(iIndex == 1)
			m_pReservePair.client.bRepeat1 = !m_pReservePair.client.bRepeat1;
		else if(iIndex == 2)
			m_pReservePair.client.bRepeat2 = !m_pReservePair.client.bRepeat2;
		else if(iIndex == 3)
			m_pReservePair.client.bRepeat3 = !m_pReservePair.client.bRepeat3;
		else if(iIndex == 4)
			m_pReservePair.client.bRepeat4 = !m_pReservePair.client.bRepeat4;
		else if(iIndex == 5)
			m_pReservePair.client.bRepeat5 = !m_pReservePair.client.bRepeat5;
		else if(iIndex == 6)
			m_pReservePair.client.bRepeat6 = !m_pReservePair.client.bRepeat6;

		m_bInput0 = false;
		m_bInput1 = false;
		m_bInput2 = false;
		Display_reserve_setting();
	}

	/// <summary>
	/// Applies one picker choice and closes the pickers through the cancel handler. For picker 0,
	/// index 1 means afternoon. For picker 1 the hour is index+1, so the twelve buttons give 1 to
	/// 12 and index 11 gives 12. For picker 2 the minute is index*10, so the six buttons give 0 to
	/// 50 and index 3 gives 30.
	/// </summary>
	private void EH_btn_Reserve_Time_Detail(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iDepth = (int)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if(iDepth == 0)
			m_pReservePair.client.bAfterNoon = (iIndex == 1);
		else if(iDepth == 1)
			m_pReservePair.client.btHour = (byte)(iIndex+1);
		else if(iDepth == 2)
			m_pReservePair.client.btMinute = (byte)(iIndex*10);

		EH_btn_Reserve_Time_Cancel(null);
	}

	/// <summary>
	/// Takes no data, so it also serves as the common close-and-redraw step after a picker choice.
	/// </summary>
	private void EH_btn_Reserve_Time_Cancel(object data)
	{
		m_bInput0 = false;
		m_bInput1 = false;
		m_bInput2 = false;
		Display_reserve_setting();
	}

	/// <summary>
	/// Remove and cancel switch remove mode and then rebuild the whole list panel through Start.
	/// </summary>
	private void EH_btn_Remove(object data)
	{
		m_bRemoveMode = true;
		ResetDisplay();
	}

	private void EH_btn_Cancel(object data)
	{
		m_bRemoveMode = false;
		ResetDisplay();
	}

	/// <summary>
	/// Exposes the remove-mode flag to callers outside this class.
	/// </summary>
	public bool GetRemoveMode()
	{
		return m_bRemoveMode;
	}

	/// <summary>
	/// Commits the working pair. A skill index of 0 means no type was chosen, so nothing happens.
	/// The time is stamped from the web manager's server time, and ClientToServer is called before
	/// the guild-tab form below reads the server fields.
	/// </summary>
	private void EH_btn_Reserve_OK(object data)
	{
		if (m_pReservePair.client.iIndex == 0)
			return;

		m_pReservePair.client.SetTime(CSingletonMono<CWebManager>.newInstance.GetServerTime2());
		m_pReservePair.ClientToServer();

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;		
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			return;
		
		// Private tab: the reservation is stored only locally. The entry is found by the client
		// sequence number; if it is not found, a new pair with an unused sequence number is
		// appended. Each field is then copied over, the file is saved, and the settings popup
		// closes.
		if(m_ModeUser == true)
		{
			cGuild.cGSkill pGSkill = pGuild.pGSkill;
			if (pGSkill == null)
				return;
			
			cGuild.cReservePair pReservePair = pUserInfo.GetUserReservePair(m_pReservePair.client.lSeq);
			if (pReservePair == null)
			{
				pReservePair = new cGuild.cReservePair();
				pReservePair.client.lSeq = pUserInfo.GetNotUseSeqUserReservePair();
				pUserInfo.lstUserReservePair.Add(pReservePair);
			}
			pReservePair.client.iIndex = m_pReservePair.client.iIndex;
			pReservePair.client.dtTime = m_pReservePair.client.dtTime;
			pReservePair.client.bAfterNoon = m_pReservePair.client.bAfterNoon;
			pReservePair.client.btHour = m_pReservePair.client.btHour;
			pReservePair.client.btMinute = m_pReservePair.client.btMinute;
			pReservePair.client.bRepeat0 = m_pReservePair.client.bRepeat0;
			pReservePair.client.bRepeat1 = m_pReservePair.client.bRepeat1;
			pReservePair.client.bRepeat2 = m_pReservePair.client.bRepeat2;
			pReservePair.client.bRepeat3 = m_pReservePair.client.bRepeat3;
			pReservePair.client.bRepeat4 = m_pReservePair.client.bRepeat4;
			pReservePair.client.bRepeat5 = m_pReservePair.client.bRepeat5;
			pReservePair.client.bRepeat6 = m_pReservePair.client.bRepeat6;
			pReservePair.ClientToServer();
			
			CSingleton<CFileControl>.Instance.SaveFile(false);
			
			m_CUI.RemovePopupUI("popup_guild_skill_reserve_setting_panel(Clone)", true);
			ResetDisplay();
		}
		else
		{
			// Guild tab: the server fields are posted as form data. The time is formatted as
			// "yyyy-MM-dd HH:mm:ss" and booleans are sent as 1 or 0. An empty popup is opened
			// while the request is pending, and ResponseGuildSkillReserveSet closes it through
			// m_CUI.EH_btn_popup_empty.
			WWWForm form = new WWWForm();
			form.AddField("cmd", "guildskillreserveset");
			form.AddField("guildseq", pGuild.lGuildSeq.ToString());
			form.AddField("seq", m_pReservePair.server.lSeq.ToString());
			form.AddField("index", m_pReservePair.server.iIndex.ToString());
			form.AddField("time", m_pReservePair.server.dtTime.ToString("yyyy-MM-dd HH:mm:ss"));
			form.AddField("afternoon", m_pReservePair.server.bAfterNoon == true ? 1 : 0);
			form.AddField("hour", m_pReservePair.server.btHour.ToString());
			form.AddField("minute", m_pReservePair.server.btMinute.ToString());
			form.AddField("repeat0", m_pReservePair.server.bRepeat0 == true ? 1 : 0);
			form.AddField("repeat1", m_pReservePair.server.bRepeat1 == true ? 1 : 0);
			form.AddField("repeat2", m_pReservePair.server.bRepeat2 == true ? 1 : 0);
			form.AddField("repeat3", m_pReservePair.server.bRepeat3 == true ? 1 : 0);
			form.AddField("repeat4", m_pReservePair.server.bRepeat4 == true ? 1 : 0);
			form.AddField("repeat5", m_pReservePair.server.bRepeat5 == true ? 1 : 0);
			form.AddField("repeat6", m_pReservePair.server.bRepeat6 == true ? 1 : 0);
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildSkillReserveSet, false, 80051, 0));
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
		}
	}

	/// <summary>
	/// Handles the set response, which holds arrays of sections tagged by strSection. RESULT
	/// supplies the result code. Each RESERVE section is inserted or updated in the guild list by
	/// lSeq, its server fields are filled in, it is converted to client form and it is announced
	/// through the chat client. Numeric fields use Parse, so a malformed value throws.
	/// </summary>
	private void ResponseGuildSkillReserveSet(string data)
	{
		m_CUI.EH_btn_popup_empty();
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;		
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			return;
		cGuild.cGSkill pGSkill = pGuild.pGSkill;
		if (pGSkill == null)
			return;
		
		int iResultCode = 0;
		JSONNode parse = JSON.Parse(data);
		for (int i = 0; i < parse.Count; i++)
		{
			for (int j = 0; j < parse[i].Count; j++)
			{
				string element = (string)parse[i][j]["strSection"];
				switch (element)
				{
					case "RESULT":
						iResultCode = int.Parse((string)parse[i][j]["iResultCode"]);
						break;
					case "RESERVE":
					{
						long lSeq = long.Parse((string)parse[i][j]["lSeq"]);
						cGuild.cReservePair pReservePair = pGSkill.GetReservePair(lSeq);
						if (pReservePair == null)
						{
							pReservePair = new cGuild.cReservePair();
							pGSkill.lstReservePair.Add(pReservePair);
						}
						pReservePair.server.lSeq = lSeq;
						pReservePair.server.iIndex = int.Parse((string)parse[i][j]["iIndex"]);
						pReservePair.server.dtTime = DateTime.Parse((string)parse[i][j]["dtTime"]);
						// The byte flags count as true only when equal to 1. Any other value reads
						// as false.
						pReservePair.server.bAfterNoon = byte.Parse((string)parse[i][j]["bAfterNoon"]) == 1 ? true : false;
						pReservePair.server.btHour = byte.Parse((string)parse[i][j]["btHour"]);
						pReservePair.server.btMinute = byte.Parse((string)parse[i][j]["btMinute"]);
						pReservePair.server.bRepeat0 = byte.Parse((string)parse[i][j]["bRepeat0"]) == 1 ? true : false;
						pReservePair.server.bRepeat1 = byte.Parse((string)parse[i][j]["bRepeat1"]) == 1 ? true : false;
						pReservePair.server.bRepeat2 = byte.Parse((string)parse[i][j]["bRepeat2"]) == 1 ? true : false;
						pReservePair.server.bRepeat3 = byte.Parse((string)parse[i][j]["bRepeat3"]) == 1 ? true : false;
						pReservePair.server.bRepeat4 = byte.Parse((string)parse[i][j]["bRepeat4"]) == 1 ? true : false;
						pReservePair.server.bRepeat5 = byte.Parse((string)parse[i][j]["bRepeat5"]) == 1 ? true : false;
						pReservePair.server.bRepeat6 = byte.Parse((string)parse[i][j]["bRepeat6"]) == 1 ? true : false;
						pReservePair.ServerToClient();

						CChatClient pChatClient = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
						pChatClient.SendC_CS_GUILD_SKILL_RESERVE_SET(pReservePair);
						break;
					}
				}
			}
		}
		// RESERVE sections are applied whatever the result code is. Only a code of 1 closes the
		// settings popup and refreshes. Any other code shows an OK popup with localized text from
		// the language control.
		if (iResultCode == 1)
		{
			m_CUI.RemovePopupUI("popup_guild_skill_reserve_setting_panel(Clone)", true);
			ResetDisplay();
		}
		else
		{
			CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLC.GetText(10006028), null, "RemovePopupUI", pLC.pUI);
		}
	}

	/// <summary>
	/// Reads the reservation stored as click data on the clicked object and opens the settings
	/// popup to edit it. The initial index of 0 is ignored because an existing pair is passed.
	/// </summary>
	private void EH_btn_Reserve_Edit(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		cGuild.cReservePair pReservePair = (cGuild.cReservePair)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (pReservePair == null)
			return;
		Popup_reserve_setting(0, pReservePair);
	}

	/// <summary>
	/// Deletes the reservation stored as click data on the clicked object. The private tab removes
	/// it from the user's list by client sequence number and saves the file at once. The guild tab
	/// asks the server to remove it by server sequence number and waits for the response.
	/// </summary>
	private void EH_btn_Reserve_Remove(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		cGuild.cReservePair pReservePair = (cGuild.cReservePair)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (pReservePair == null)
			return;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			return;

		if(m_ModeUser == true)
		{
			cGuild.cGSkill pGSkill = pGuild.pGSkill;
			if (pGSkill == null)
				return;

			pUserInfo.RemoveUserReservePair(pReservePair.client.lSeq);

			CSingleton<CFileControl>.Instance.SaveFile(false);

			m_CUI.RemovePopupUI("popup_guild_skill_reserve_setting_panel(Clone)", true);
			ResetDisplay();
		}
		else
		{
			WWWForm form = new WWWForm();
			form.AddField("cmd", "guildskillreserveremove");
			form.AddField("guildseq", pGuild.lGuildSeq.ToString());
			form.AddField("seq", pReservePair.server.lSeq.ToString());
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseGuildSkillReserveRemove, false, 80052, 0));
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
		}
	}

	/// <summary>
	/// A RESULT section with code 1 removes the entry named by the returned lSeq from the guild
	/// list, redraws the list and sends the removal to the chat client. Any other code shows the
	/// same localized OK popup as the set response.
	/// </summary>
	private void ResponseGuildSkillReserveRemove(string data)
	{
		m_CUI.EH_btn_popup_empty();
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;		
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			return;
		cGuild.cGSkill pGSkill = pGuild.pGSkill;
		if (pGSkill == null)
			return;
		
		int iResultCode = 0;
		long lSeq = 0;
		JSONNode parse = JSON.Parse(data);
		for (int i = 0; i < parse.Count; i++)
		{
			for (int j = 0; j < parse[i].Count; j++)
			{
				string element = (string)parse[i][j]["strSection"];
				switch (element)
				{
					case "RESULT":
						iResultCode = int.Parse((string)parse[i][j]["iResultCode"]);
						lSeq = long.Parse((string)parse[i][j]["lSeq"]);
						break;
				}
			}
		}
		if (iResultCode == 1)
		{
			pGSkill.RemoveReservePair(lSeq);
			
			ResetDisplay();
			
			CChatClient pChatClient = (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
			pChatClient.SendC_CS_GUILD_SKILL_RESERVE_REMOVE(lSeq);
		}
		else
		{
			CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLC.GetText(10006028), null, "RemovePopupUI", pLC.pUI);
		}
	}

	/// <summary>
	/// Creates the help overlay on press if it is not already shown. The release handler below
	/// removes it.
	/// </summary>
	private void EH_Press_question_mark()
	{
		if (m_CUI.GetUI("demong_guild_skill_reserve_help_set(Clone)") == null)
		{
			GameObject go = Instantiate(ResourceSwitcher.Load("Prefabs/UI/demong_guild_skill_reserve_help_set")) as GameObject;
			m_CUI.AddDynamicUI(go.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(go.name);
		}
	}

	private void EH_Release_question_mark()
	{
		m_CUI.RemovePopupUI("demong_guild_skill_reserve_help_set(Clone)", true);
	}
	/// <summary>
	/// Each tab handler switches the list source and reruns Start, which rebuilds everything for
	/// that tab.
	/// </summary>
	private void EH_btn_all_tab()
	{
		m_ModeUser = false;
		Start();
	}
	private void EH_btn_private_tab()
	{
		m_ModeUser = true;
		Start();
	}
	/// <summary>
	/// Time after which the next throttled grid refresh may run, in unscaled seconds.
	/// </summary>
	float m_fUpdatePlayTime = 0;
	/// <summary>
	/// False selects the shared guild list and true selects the user's private list.
	/// </summary>
	bool m_ModeUser = false;
	/// <summary>
	/// The single working reservation that the settings popup edits. It is reset for each add and
	/// loaded for each edit, then committed by the OK handler.
	/// </summary>
	cGuild.cReservePair m_pReservePair = new cGuild.cReservePair();
	
	/// <summary>
	/// When true, the list shows the cancel-remove button instead of the remove button.
	/// </summary>
	bool m_bRemoveMode = false;
	/// <summary>
	/// The three flags record which time picker panel, time_set_0 to time_set_2, is open. The
	/// handlers keep at most one of them true.
	/// </summary>
	bool m_bInput0 = false;
	bool m_bInput1 = false;
	bool m_bInput2 = false;
}
