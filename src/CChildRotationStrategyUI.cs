/*
 * Builds and runs a popup with three strategy tabs, each with its own panel. Start loads or reuses
 * the popup under the "_strategy" name suffix, wires the tab and close buttons, takes the selected
 * team from CGlobalUI, and calls ResetDisplay. ResetDisplay reads the shared CGlobalUI.eStrategy
 * value, highlights the matching tab, and starts the one coroutine that fills that tab's widgets
 * and reusable scroll grids. Click handlers write the choice into the user's CUserInfo, keep the
 * grid's scroll Y in CGlobalUI so the list reopens at the same place, save through CFileControl,
 * and refresh the grid cells.
 */
using UnityEngine;
using System.Collections;

public class CChildRotationStrategyUI : CChildUI
{
	byte							m_nowTeamNum;
	/// <summary>
	/// Index of the team shown in the change-team tab: 1 selects team 2, 2 selects team 3, and any
	/// other value falls back to team 1. Start seeds it from CGlobalUI.m_btNowSelectTeam, and
	/// EH_btn_SelectTeam changes it. It is never written back to CGlobalUI.
	/// </summary>
	byte							m_btReservePveTeam;
	private int		m_iSelectSlot;

	void OnDestroy()
	{
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// Every UI name this class looks up is built with this suffix, so it must match the suffix
		// used when the popup was registered below.
		string strIndex = "_strategy";
		

		// The popup is found by its clone name plus the suffix. If it is absent, the prefab is
		// instantiated and registered as both a dynamic UI and a popup. If it is already present,
		// only its child ID is set again, so reopening does not create a second copy.
		if (m_CUI.GetUI(m_CUI.SbString("popup_rotation_strategy_set(Clone)", strIndex)) == null)
		{
			GameObject UI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_rotation_strategy_set"));
			m_CUI.AddDynamicUI(UI.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(UI.name, EChildID.strategy);
		}
		else
		{
			m_CUI.SetPopupChildID(m_CUI.SbString("popup_rotation_strategy_set(Clone)", strIndex), EChildID.strategy);
		}

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;


		// The close button is routed to m_CUI's RemovePopupUI rather than to this script.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex),
			m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex),
			"RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// The first two tabs are enabled only when dicBuyPackageDayItem has key 808 (or 804 for
		// the second) with a value above zero. ContainsKey is checked first so the indexer never
		// sees a missing key. The change-team tab is always left enabled.
		m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_tab_rotation_strategy_autofury", strIndex), pUserInfo.dicBuyPackageDayItem.ContainsKey(808) && (pUserInfo.dicBuyPackageDayItem[808] > 0));
		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_tab_rotation_strategy_autofury", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_tab_rotation_strategy_autofury", strIndex), "EH_btn_AutoFury", UIButtonMessage.Trigger.OnClick);

		m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_tab_rotation_strategy_autolvup", strIndex), pUserInfo.dicBuyPackageDayItem.ContainsKey(804) && (pUserInfo.dicBuyPackageDayItem[804] > 0));
		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_tab_rotation_strategy_autolvup", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_tab_rotation_strategy_autolvup", strIndex), "EH_btn_AutoLvup", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_tab_rotation_strategy_changeteam", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_tab_rotation_strategy_changeteam", strIndex), "EH_btn_ChangeTeam", UIButtonMessage.Trigger.OnClick);
	



		// This must be set before ResetDisplay, because InitScrollChangeTeam reads this field when
		// the change-team tab is active.
		m_btReservePveTeam = CSingleton<CGlobalUI>.Instance.m_btNowSelectTeam;

		ResetDisplay();
	}

	/// <summary>
	/// Always returns false and does no work of its own on escape.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Fills the first tab's panel: two checkboxes, the expiry label and a stage grid. Because of
	/// the yield, the work after it runs later rather than inside the StartCoroutine call made by
	/// ResetDisplay.
	/// </summary>
	IEnumerator InitScrollAutoFury(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_strategy";

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

		// Same ownership rule as the tab button in Start: key 808 must exist and hold a positive
		// value.
		bool bHaveAutofury = pUserInfo.dicBuyPackageDayItem.ContainsKey(808) && (pUserInfo.dicBuyPackageDayItem[808] > 0);

		// Each checkbox container is shown only when the item is owned. Each checkbox carries an
		// int ID (8080 or 8081) and a name suffix. EH_btn_CheckSortPack reads both back to rebuild
		// the checkbox name and to store its state in COptionControl. The stored check state is
		// copied onto the checkbox only when the item is owned.
		m_CUI.ActiveUI(m_CUI.SbString("sort_set_30day_checkbox_autofury", strIndex), bHaveAutofury, true);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("shop_package_30day_checkbox_autofury", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("shop_package_30day_checkbox_autofury", strIndex), "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("shop_package_30day_checkbox_autofury", strIndex), 8080, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2(m_CUI.SbString("shop_package_30day_checkbox_autofury", strIndex), "_autofury", UIButtonMessage.Trigger.OnClick);
		if (bHaveAutofury)
			m_CUI.SetUICheckbox(m_CUI.SbString("shop_package_30day_checkbox_autofury", strIndex), pOptionControl.GetPackCheck(8080), true);

		m_CUI.ActiveUI(m_CUI.SbString("sort_set_30day_checkbox_autofury_2", strIndex), bHaveAutofury, true);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("shop_package_30day_checkbox_autofury_2", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("shop_package_30day_checkbox_autofury_2", strIndex), "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("shop_package_30day_checkbox_autofury_2", strIndex), 8081, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2(m_CUI.SbString("shop_package_30day_checkbox_autofury_2", strIndex), "_autofury_2", UIButtonMessage.Trigger.OnClick);
		if (bHaveAutofury)
			m_CUI.SetUICheckbox(m_CUI.SbString("shop_package_30day_checkbox_autofury_2", strIndex), pOptionControl.GetPackCheck(8081), true);

		// The stored value for key 808 is read as a 14-digit yyyyMMddHHmmss timestamp. If parsing
		// throws, the empty catch leaves buyday at the server time, and the label is built from
		// that instead.
		if (bHaveAutofury)
		{
			System.DateTime	bossday = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			System.DateTime	buyday = bossday;
			try
			{
				buyday = System.DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[808].ToString(), "yyyyMMddHHmmss", null);
			}
			catch
			{
			}

			m_CUI.EditUILabelText(m_CUI.SbString("txt_package_30day_level_autofury", strIndex), m_CUI.GetLimitDate(buyday, true));
		}

		string strUIGrid = m_CUI.SbString("autofury_grid", strIndex);

		// If the grid is missing, the coroutine ends here, which also skips the scroll position
		// restore below.
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}
		// The cell count is read before the items are cleared. It bounds how many pooled cells are
		// registered as dynamic UI in the loop.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

		m_CUI.UIReuseGridClearItem(strUIGrid);
		// One row per hundred stages, with the bound included. For example, iTotalMaxStage 350
		// gives 350/100 = 3, so rows 0..3 carry the values 0, 100, 200 and 300. A value below 100
		// still yields a single row with value 0.
		for (int i = 0; i <= (pUserInfo.iTotalMaxStage / 100); i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, i * 100));

			// A pooled cell is registered only if its index is within the pool and no element with
			// that clone name and index is known yet. This keeps repeated rebuilds from
			// registering the same cell twice.
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("element_select_start_stage(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(pCell, strUIGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}

		// Only the Y of the panel's last scroll position is replaced, with the value saved by
		// EH_btn_select_stage. X and Z are kept, and then every cell is refreshed to match.
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("autofury_panel", strIndex));
		v3LastPos.y = CSingleton<CGlobalUI>.Instance.fselect_fury_start_stageY;
		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("autofury_panel", strIndex), v3LastPos);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Handles a click on a stage row. It stores the row's value as the start stage, keeps the
	/// current scroll Y, saves, and redraws the grid so the selection mark moves.
	/// </summary>
	void EH_btn_select_stage(object data)
	{
		// Clicks with no attached data are ignored. So is a second click on the same object within
		// 0.1 seconds of unscaled time, which keeps working while the time scale is zero. Only a
		// click that passes both checks updates the pressed time.
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		else if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
		{
			return;
		}
		else
		{
			m_CUI.SetUserPressedTime(((GameObject)data).name);
		}

		string strIndex = "_strategy";
		int iStartStage = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		pUserInfo.iFuryStartStage = iStartStage;

		// The scroll Y is kept only while the panel exists and is active, so a click from a hidden
		// panel does not overwrite the remembered position.
		if (m_CUI.GetUI(m_CUI.SbString("autofury_panel", strIndex)) != null && m_CUI.GetActiveUI(m_CUI.SbString("autofury_panel", strIndex)))
		{
			CSingleton<CGlobalUI>.Instance.fselect_fury_start_stageY = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("autofury_panel", strIndex)).y;
		}

		CSingleton<CFileControl>.Instance.SaveFile(false);

		string strUIGrid = m_CUI.SbString("autofury_grid", strIndex);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Fills the second tab: two checkboxes (IDs 8040 and 8041), the expiry label for key 804, and
	/// two level grids. It follows the same steps as InitScrollAutoFury.
	/// </summary>
	IEnumerator InitScrollAutoLvup(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_strategy";

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

		bool bHaveAutolvup = pUserInfo.dicBuyPackageDayItem.ContainsKey(804) && (pUserInfo.dicBuyPackageDayItem[804] > 0);

		m_CUI.ActiveUI(m_CUI.SbString("sort_set_30day_checkbox_autolvup", strIndex), bHaveAutolvup, true);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("shop_package_30day_checkbox_autolvup", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("shop_package_30day_checkbox_autolvup", strIndex), "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("shop_package_30day_checkbox_autolvup", strIndex), 8040, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2(m_CUI.SbString("shop_package_30day_checkbox_autolvup", strIndex), "_autolvup", UIButtonMessage.Trigger.OnClick);
		if (bHaveAutolvup) 
			m_CUI.SetUICheckbox(m_CUI.SbString("shop_package_30day_checkbox_autolvup", strIndex), pOptionControl.GetPackCheck(8040), true);

		m_CUI.ActiveUI(m_CUI.SbString("sort_set_30day_checkbox_autolvup_2", strIndex), bHaveAutolvup, true);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("shop_package_30day_checkbox_autolvup_2", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("shop_package_30day_checkbox_autolvup_2", strIndex), "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("shop_package_30day_checkbox_autolvup_2", strIndex), 8041, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2(m_CUI.SbString("shop_package_30day_checkbox_autolvup_2", strIndex), "_autolvup_2", UIButtonMessage.Trigger.OnClick);
		if (bHaveAutolvup) 
			m_CUI.SetUICheckbox(m_CUI.SbString("shop_package_30day_checkbox_autolvup_2", strIndex), pOptionControl.GetPackCheck(8041), true);

		// If the timestamp under key 804 cannot be parsed, the label again falls back to the
		// server time.
		if (bHaveAutolvup)
		{
			System.DateTime	bossday = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

			System.DateTime	buyday = bossday;

			try
			{
				buyday = System.DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[804].ToString(), "yyyyMMddHHmmss", null);
			}
			catch
			{
			}

			m_CUI.EditUILabelText(m_CUI.SbString("txt_package_30day_level_autolvup", strIndex), m_CUI.GetLimitDate(buyday, true));
		}

		// If the hunter grid is missing, the coroutine stops here, and the azit grid below is
		// never built.
		string strUIGrid = m_CUI.SbString("autolvup_hunter_grid", strIndex);

		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

		m_CUI.UIReuseGridClearItem(strUIGrid);
		// Rows step by ten levels, with the bound included. For example, iMaxHunterLevel 47 gives
		// 47/10 = 4, so rows 0..4 carry the values 0, 10, 20, 30 and 40.
		for (int i = 0; i <= (pUserInfo.iMaxHunterLevel / 10); i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, i * 10));

			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("element_select_limit_hunterlv(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(pCell, strUIGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}

		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("autolvup_hunter_panel", strIndex));
		v3LastPos.y = CSingleton<CGlobalUI>.Instance.fselect_hunter_lv_limitY;
		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("autolvup_hunter_panel", strIndex), v3LastPos);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);

		// The azit grid reuses the same local variables. Its row count is also bounded by
		// iMaxHunterLevel, and its scroll Y comes from fselect_azit_lv_limitY.
		strUIGrid = m_CUI.SbString("autolvup_azit_grid", strIndex);

		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}
		iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

		m_CUI.UIReuseGridClearItem(strUIGrid);
		for (int i = 0; i <= (pUserInfo.iMaxHunterLevel / 10); i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, i * 10));

			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("element_select_limit_azitlv(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(pCell, strUIGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}

		v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("autolvup_azit_panel", strIndex));
		v3LastPos.y = CSingleton<CGlobalUI>.Instance.fselect_azit_lv_limitY;
		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("autolvup_azit_panel", strIndex), v3LastPos);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Stores the clicked row's value in iAzitlvLimit. Otherwise it runs the same steps as
	/// EH_btn_select_hunterlv, with the azit panel and grid.
	/// </summary>
	void EH_btn_select_azitlv(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		else if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
		{
			return;
		}
		else
		{
			m_CUI.SetUserPressedTime(((GameObject)data).name);
		}

		string strIndex = "_strategy";
		int iLimitLv = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		pUserInfo.iAzitlvLimit = iLimitLv;

		if (m_CUI.GetUI(m_CUI.SbString("autolvup_azit_panel", strIndex)) != null && m_CUI.GetActiveUI(m_CUI.SbString("autolvup_azit_panel", strIndex)))
		{
			CSingleton<CGlobalUI>.Instance.fselect_azit_lv_limitY = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("autolvup_azit_panel", strIndex)).y;
		}

		CSingleton<CFileControl>.Instance.SaveFile(false);

		string strUIGrid = m_CUI.SbString("autolvup_azit_grid", strIndex);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Stores the clicked row's value in iHunterlvLimit, keeps the hunter panel's scroll Y while it
	/// is active, saves, and refreshes the hunter grid.
	/// </summary>
	void EH_btn_select_hunterlv(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		else if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
		{
			return;
		}
		else
		{
			m_CUI.SetUserPressedTime(((GameObject)data).name);
		}

		string strIndex = "_strategy";
		int iLimitLv = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		pUserInfo.iHunterlvLimit = iLimitLv;

		if (m_CUI.GetUI(m_CUI.SbString("autolvup_hunter_panel", strIndex)) != null && m_CUI.GetActiveUI(m_CUI.SbString("autolvup_hunter_panel", strIndex)))
		{
			CSingleton<CGlobalUI>.Instance.fselect_hunter_lv_limitY = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("autolvup_hunter_panel", strIndex)).y;
		}

		CSingleton<CFileControl>.Instance.SaveFile(false);
		
		string strUIGrid = m_CUI.SbString("autolvup_hunter_grid", strIndex);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Handles a click on a row in the change-team stage grid. The value goes to the stage field of
	/// the team picked by m_btReservePveTeam.
	/// </summary>
	void EH_btn_select_team_stage(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		else if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
		{
			return;
		}
		else
		{
			m_CUI.SetUserPressedTime(((GameObject)data).name);
		}

		string strIndex = "_strategy";
		int iStartStage = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The mapping is 1 to team 2, 2 to team 3, and anything else to team 1. It matches the
		// mapping InitScrollChangeTeam uses to choose which stored Y to restore.
		if (m_btReservePveTeam == 1)		pUserInfo.iTeam2Stage = iStartStage;
		else if (m_btReservePveTeam == 2)	pUserInfo.iTeam3Stage = iStartStage;
		else								pUserInfo.iTeam1Stage = iStartStage;

		// Each team keeps its own scroll Y, so switching teams restores each team's own list
		// position.
		if (m_CUI.GetUI(m_CUI.SbString("select_team_stage_panel", strIndex)) != null && m_CUI.GetActiveUI(m_CUI.SbString("select_team_stage_panel", strIndex)))
		{
			if (m_btReservePveTeam == 1)		CSingleton<CGlobalUI>.Instance.fselect_team_stage2Y = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_team_stage_panel", strIndex)).y;
			else if (m_btReservePveTeam == 2)	CSingleton<CGlobalUI>.Instance.fselect_team_stage3Y = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_team_stage_panel", strIndex)).y;
			else								CSingleton<CGlobalUI>.Instance.fselect_team_stage1Y = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_team_stage_panel", strIndex)).y;
		}

		// Unlike the other row handlers, this one calls SaveAccount as well as SaveFile.
		CSingleton<CFileControl>.Instance.SaveFile(false);
		CSingleton<CFileControl>.Instance.SaveAccount();
		
		string strUIGrid = m_CUI.SbString("select_team_stage_grid", strIndex);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Toggles the return-team checkbox. No debounce is applied here, unlike the row handlers.
	/// </summary>
	void EH_btn_select_return_team(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		// The cast to byte matches the byte value that InitScrollChangeTeam stores on this
		// checkbox.
		byte btFormation = (byte)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// Clicking the team that is already the return team resets eReturnTeam to pve. Any other
		// team becomes the return team. For example, if eReturnTeam is 1 and team 1 is clicked, it
		// becomes pve.
		pUserInfo.eReturnTeam = (btFormation == (byte)pUserInfo.eReturnTeam)? e_returnTeam.pve : (e_returnTeam)btFormation;

		// Rebuilding the active tab brings the checkbox state back in line with eReturnTeam.
		ResetDisplay();
	}

	/// <summary>
	/// Fills the change-team tab: the three team buttons, the return-team checkbox, the stage grid,
	/// and the five member slots of the selected team.
	/// </summary>
	IEnumerator InitScrollChangeTeam(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_strategy";

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The field is copied into a local at the start, so the whole build uses one team index.
		byte btReservePveTeam = m_btReservePveTeam;

		// Each team button carries its index as a byte, which EH_btn_SelectTeam reads back. Only
		// the button matching the current team shows its selection mark.
		for (byte i = 0; i < 3; i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_group", i, strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_group", i, strIndex), "EH_btn_SelectTeam", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("formation_group", i, strIndex), i, UIButtonMessage.Trigger.OnClick);
			m_CUI.ActiveUI(m_CUI.SbString("formation_group_select", i, strIndex), (i == btReservePveTeam), false);
		}
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("ReturnTeam_checkbox", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("ReturnTeam_checkbox", strIndex), "EH_btn_select_return_team", UIButtonMessage.Trigger.OnClick);
		// The checkbox is ticked when the shown team equals eReturnTeam. It stores the team index,
		// so EH_btn_select_return_team knows which team it toggles.
		m_CUI.SetUICheckbox(m_CUI.SbString("ReturnTeam_checkbox", strIndex), btReservePveTeam == (byte)pUserInfo.eReturnTeam, false);
		m_CUI.SetUIData(m_CUI.SbString("ReturnTeam_checkbox", strIndex), btReservePveTeam, UIButtonMessage.Trigger.OnClick);

		// Every branch below overwrites both initial values. Team index 1 maps to pve2, 2 to pve3,
		// and anything else to pve, each with its matching buffer type.
		e_TeamType eTeamType = e_TeamType.pve;
		e_TeamType eTeamTypeBuffer = e_TeamType.pvpBuffer;
		if (btReservePveTeam == 1)			{eTeamType = e_TeamType.pve2;		eTeamTypeBuffer = e_TeamType.pve2Buffer;}
		else if (btReservePveTeam == 2)		{eTeamType = e_TeamType.pve3;		eTeamTypeBuffer = e_TeamType.pve3Buffer;}
		else								{eTeamType = e_TeamType.pve;		eTeamTypeBuffer = e_TeamType.pveBuffer;}
		
		cTeamInfo pTeamInfo = pUserInfo.GetTeam(eTeamType);
		cTeamInfo pBufferTeamInfo = pUserInfo.GetTeam(eTeamTypeBuffer);
		cTeamInfo m_pTeamInfo = new cTeamInfo();
		// The buffer team is shown when it has at least one character and differs from the saved
		// team. Otherwise the saved team is shown. Either way, the result is copied into a new
		// local cTeamInfo, which the slot code below reads.
		if (pBufferTeamInfo.CharacterCount() > 0 && !pTeamInfo.Equal(pBufferTeamInfo))		m_pTeamInfo.Copy(pUserInfo.GetTeam(eTeamTypeBuffer));
		else																				m_pTeamInfo.Copy(pUserInfo.GetTeam(eTeamType));
		
		// Picks the stored stage and scroll Y for the shown team, using the same 1/2/other mapping
		// as the handlers.
		int iTeamStage = 0;
		float fTeamY = CSingleton<CGlobalUI>.Instance.fselect_team_stage1Y;
		if (btReservePveTeam == 1)			{iTeamStage = pUserInfo.iTeam2Stage;		fTeamY = CSingleton<CGlobalUI>.Instance.fselect_team_stage2Y;}
		else if (btReservePveTeam == 2)		{iTeamStage = pUserInfo.iTeam3Stage;		fTeamY = CSingleton<CGlobalUI>.Instance.fselect_team_stage3Y;}
		else								{iTeamStage = pUserInfo.iTeam1Stage;		fTeamY = CSingleton<CGlobalUI>.Instance.fselect_team_stage1Y;}


		string strUIGrid = m_CUI.SbString("select_team_stage_grid", strIndex);

		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

		m_CUI.UIReuseGridClearItem(strUIGrid);
        int iMaxStage = pUserInfo.iTotalMaxStage;
		// Same row rule as the first tab, one row per hundred stages with the bound included. Each
		// row also carries the team index, so rows belonging to different teams stay distinct.
		for (int i = 0; i <= (iMaxStage / 100); i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, i * 100, btReservePveTeam));

			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("element_select_team_stage(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(pCell, strUIGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}

		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_team_stage_panel", strIndex));
		v3LastPos.y = fTeamY;
		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("select_team_stage_panel", strIndex), v3LastPos);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);

		// Moves each of the five slot objects (numbered 1 to 5) toward the local position of the
		// "pos_" marker for the team's formation and that slot number.
		for (byte i = 1; i <= 5; i++)
			m_CUI.AddMovingUI(m_CUI.SbString("team_slot", i, strIndex), 0f, 0.1f, CUI.E_MOVING_UI_POSITION.E_TARGET, m_CUI.GetLocalPosition(m_CUI.SbString("pos_", (byte)m_pTeamInfo.eTeamFormation, "_", i, strIndex)));
		
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		for (byte i = 0; i < 5; i++)
		{
			// Team members are keyed 0 to 4, while the UI names use 1 to 5, hence the i + 1. A
			// slot with no member has its whole set hidden.
			if (m_pTeamInfo.dicTeamCharacter.ContainsKey(i))
			{
				CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_pTeamInfo.dicTeamCharacter[i].iCharacterIndex);

				m_CUI.ActiveUI(m_CUI.SbString("team_slot_set", i + 1, strIndex), true);
				m_CUI.EditUISprite(m_CUI.SbString("slot_image0", i + 1, strIndex), pCharacter.sSkin.strIcon);

				m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_Lv0", i + 1, strIndex), m_CUI.SbString("Lv.", m_CUI.InsertComma(pCharacter.iLevel.ToString())));
				m_CUI.EditUILabelText(m_CUI.SbString("slot_star0", i + 1, "_num", strIndex), m_CUI.InsertComma(pCharacter.btGrade.ToString()));

				m_CUI.SetColor(m_CUI.SbString("slot_mastery0", i + 1, strIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));

				// The rank number is shown only when btMasterRank is above zero. It is coloured by
				// mastery level like the slot frame.
				m_CUI.ActiveUI(m_CUI.SbString("slot_mastery_0", i + 1, "_num", strIndex), pCharacter.btMasterRank > 0);
				m_CUI.SetColor(m_CUI.SbString("slot_mastery_0", i + 1, "_num", strIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
				m_CUI.EditUILabelText(m_CUI.SbString("slot_mastery_0", i + 1, "_num", strIndex), m_CUI.SbString("+", pCharacter.btMasterRank));
			}
			else
			{
				m_CUI.ActiveUI(m_CUI.SbString("team_slot_set", i + 1, strIndex), false);
			}
			m_CUI.ActiveUI(m_CUI.SbString("slot_select_0", i + 1, strIndex), m_iSelectSlot == i);
		}

		// The alert is shown only when the displayed team has no characters.
		m_CUI.ActiveUI(m_CUI.SbString("txt_package_30day_alert_changeteam", strIndex), m_pTeamInfo.CharacterCount() == 0);
	}

	/// <summary>
	/// Switches the change-team tab to the clicked team. The team buttons are wired in
	/// InitScrollChangeTeam.
	/// </summary>
	void EH_btn_SelectTeam(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		byte btTeam = (byte)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		// The field is changed before the rebuild starts, because the coroutine copies it when it
		// begins.
		m_btReservePveTeam = btTeam;
		StartCoroutine(InitScrollChangeTeam(0f));
	}

	/// <summary>
	/// Redraws the popup for the current CGlobalUI.eStrategy. The tab highlights are set first, and
	/// then only the matching tab's coroutine is started.
	/// </summary>
	public void ResetDisplay()
	{
		string strIndex = "_strategy";

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		m_CUI.ActiveUI(m_CUI.SbString("autofury_select", strIndex), CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.autofury);
		m_CUI.ActiveUI(m_CUI.SbString("autolvup_select", strIndex), CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.autolvup);
		m_CUI.ActiveUI(m_CUI.SbString("changeteam_select", strIndex), CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.changeteam);
		
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_rotation_strategy_autofury_select", strIndex), CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.autofury);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_strategy_autolvup_select", strIndex), CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.autolvup);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_strategy_changeteam_select", strIndex), CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.changeteam);

		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

		// The three checks are independent, but eStrategy holds one value, so at most one
		// coroutine starts per call. A value matching none of them starts no coroutine.
		if (CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.autofury)
		{
			StartCoroutine(InitScrollAutoFury(0f));
		}
		if (CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.autolvup)
		{
			StartCoroutine(InitScrollAutoLvup(0f));
		}


		if (CSingleton<CGlobalUI>.Instance.eStrategy == CGlobalUI.e_Strategy.changeteam)
		{
			StartCoroutine(InitScrollChangeTeam(0f));
		}
	}
	
	/// <summary>
	/// The three tab handlers store the chosen tab in the CGlobalUI singleton, so the choice
	/// survives closing and reopening the popup. Each one then redraws the popup.
	/// </summary>
	void EH_btn_AutoFury()
	{
		CSingleton<CGlobalUI>.Instance.eStrategy = CGlobalUI.e_Strategy.autofury;
		ResetDisplay();
	}
	void EH_btn_AutoLvup()
	{
		CSingleton<CGlobalUI>.Instance.eStrategy = CGlobalUI.e_Strategy.autolvup;
		ResetDisplay();
	}
	void EH_btn_ChangeTeam()
	{
		CSingleton<CGlobalUI>.Instance.eStrategy = CGlobalUI.e_Strategy.changeteam;
		ResetDisplay();
	}
	
	/// <summary>
	/// Handles a click on any of the four checkboxes. It saves the checkbox state under its ID,
	/// releases a held button if needed, and refreshes the day shop child UI.
	/// </summary>
	void EH_btn_CheckSortPack(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		// The ID and suffix are the ones stored in InitScrollAutoFury or InitScrollAutoLvup. The
		// checkbox name below is built from the same pieces the checkbox was given there.
		int btCheckNum = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		string strIndex = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		string strIndex2 = "_strategy";
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

		// The new state is read from the checkbox itself, not flipped from the stored value.
		pOptionControl.SetPackCheck(btCheckNum, m_CUI.GetUICheckbox(m_CUI.SbString("shop_package_30day_checkbox", strIndex, strIndex2)));

		// When a check is turned off, the button tied to that ID (8040 or 8041) is released if it
		// is currently held. For this, an OnPress(false) message is sent through UICamera.Notify.
		if (!pOptionControl.GetPackCheck(btCheckNum))
		{
			if (btCheckNum == 8040)
			{
				if (m_CUI.GetUIButtonPressed("btt_lvup_set"))
				{
					Component child = m_CUI.GetUI("btt_lvup_set");
					
					if (child != null)
					{
						UICamera.Notify(child.gameObject, "OnPress", false);
					}
				}
			}
			else if (btCheckNum == 8041)
			{
				if (m_CUI.GetUIButtonPressed("Btt_levelup_all_set"))
				{
					Component child = m_CUI.GetUI("Btt_levelup_all_set");
					
					if (child != null)
					{
						UICamera.Notify(child.gameObject, "OnPress", false);
					}
				}
			}
		}

		// The account is saved after every toggle, whether the state went on or off.
		CSingleton<CFileControl>.Instance.SaveAccount();

		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

		// The day shop child UI is refreshed only if the shop control currently has it. Otherwise
		// nothing more is done.
		CChildUI pChild = pShopControl.pUI.GetChildUI(EChildID.shopDay);
		if (pChild != null)
		{
			((CChildShopDayUI)pChild).ResetDisplay();
		}
	}
}
