/*
 * Runs the azit popup. Start loads or reuses the panel prefab, wires the close, level-up and tab
 * buttons, then fills the tabs, the level bar and the skill list. The selected tab is kept in
 * CGlobalUI.eAzitSkillMenu, which ResetTap, InitScroll and EH_btn_select_skill_menu all read.
 * EH_btn_skillinfo_upgrade_ok spends biReturn to raise one skill by a level and sets the grade
 * again from total skill power in steps of 80. It also saves the previous grade, mastery and
 * master rank, so EH_btn_rank_effect can show the values before and after. Update refreshes the
 * skill gauge and gold timer at most once every 0.1 seconds of unscaled time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildAzitUI : CChildUI
{
	/// <summary>
	/// The azit's grade, mastery and master rank, saved just before a skill upgrade.
	/// EH_btn_rank_effect shows them as the "before" side of the rank-up display.
	/// </summary>
	private byte	     m_btPrevGrade				= 0;
	private byte	     m_btPrevMastery			= 0;
	private byte	     m_btPrevMasterRank			= 0;

	/// <summary>
	/// Unscaled-time deadline after which UpdateAzitSkill may refresh again. The value 0 lets the
	/// first call run.
	/// </summary>
	private float		m_fAzitSkillUpdateTime		= 0.0f;

	/// <summary>
	/// Asks the gameplay UI to check again which skills can be upgraded once this panel is gone.
	/// Nothing happens if that singleton is null.
	/// </summary>
	void OnDestroy()
	{
		CGamePlayUI pUI = CSingletonMono<CGamePlayUI>.Instance;
		if(pUI != null)
		{
			pUI.PossibleUpgradeSkillUI();
		}
	}

	void Awake()
	{
	}

	void Start()
	{
		// Every element name looked up in this class gets this suffix, the same suffix passed to
		// AddDynamicUI.
		string strIndex = "_azit";

		// If the panel clone already exists, it is only registered again under EChildID.azit.
		// Otherwise the prefab is instantiated, attached under "Anchor" with the suffix, and
		// registered as a popup.
		if(m_CUI.GetUI( "popup_azit_panel(Clone)"+strIndex ) == null)
		{
			GameObject go     = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_azit_panel")); /*loading prefab*/
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.azit);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_azit_panel(Clone)"+strIndex, EChildID.azit);
		}

		// CLOSE
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// levelup button
		byte btIndex = 5;
		// Press and release go to the gameplay UI, not to this class, and each carries btIndex as
		// its data.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_lvup_set", btIndex, strIndex), CSingletonMono<CGamePlayUI>.Instance, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_lvup_set", btIndex, strIndex), "EH_btn_Azit_skill", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("btt_lvup_set", btIndex, strIndex), btIndex, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_lvup_set", btIndex, strIndex), CSingletonMono<CGamePlayUI>.Instance, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_lvup_set", btIndex, strIndex), "EH_btn_OnReleaseSkill", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("btt_lvup_set", btIndex, strIndex), btIndex, UIButtonMessage.Trigger.OnRelease);

		// The touch and text effects start hidden, with tweeners off and alpha 0.
		m_CUI.SetTweenerEnable(m_CUI.SbString("fx_touch_lvup_", btIndex, strIndex), false);
		m_CUI.SetAlpha(m_CUI.SbString("fx_touch_lvup_", btIndex, strIndex), 0.0f);
		m_CUI.SetTweenerEnable(m_CUI.SbString("ui_btt_Lvup_txt_effect", btIndex, strIndex), false, false);
		m_CUI.SetAlpha(m_CUI.SbString("ui_btt_Lvup_txt_effect", btIndex, strIndex), 0.0f, false);

		// Shows the current biReturn balance, formatted by InsertAlphabet.
		m_CUI.EditUILabelText(m_CUI.SbString("ui_azit_point_back_num", strIndex), m_CUI.InsertAlphabet(CSingleton<CClient>.Instance.pUser.pUserInfo.biReturn.ToString()));

		m_CUI.SetTweenerEnable(m_CUI.SbString("ui_btt_Lv_num", btIndex, strIndex), false, false);

		// Fills the panel at once. The forced UpdateAzitSkill skips the 0.1 s throttle, and
		// InitScroll with a delay of 0 builds the list as a coroutine.
		ResetTap();
		// 플레이어 레벨
		AzitLevel();
		// 스킬 업그레이드
		UpdateAzitSkill(true);
		StartCoroutine(InitScroll(0));

		// 아리타 평점 체크
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// A hunter rank below 3 posts text 32100624 at the top left for 2 seconds.
		if(pUserInfo.sHunterRank < 3)//3스타 미만
		{
			CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			pSystemMessageControl.Add(E_SYS_MESSAGE.topleft, 2.0f, pLang.GetText(32100624));
		}
	}

	/// <summary>
	/// For each skill menu from select_0 up to max, binds the tab to EH_btn_select_skill_menu with
	/// the enum as its data. A tab's background is greyed unless its index is below the azit grade,
	/// and only the tab equal to eAzitSkillMenu shows its select line. Example: grade 2 keeps tabs
	/// 0 and 1 in their original color and greys tab 2 and above. With no azit character, every tab
	/// is grey.
	/// </summary>
	void ResetTap()
	{
		string strIndex = "_azit";

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter	pCharacter	= pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);

		for(CChildCharacterUI.e_SkillMenu eMenu = CChildCharacterUI.e_SkillMenu.select_0; eMenu < CChildCharacterUI.e_SkillMenu.max; ++eMenu)
		{
			m_CUI.EditButtonLinkScript	(m_CUI.SbString("Tab_azit_skill_star_", (byte)eMenu, strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Tab_azit_skill_star_", (byte)eMenu, strIndex), "EH_btn_select_skill_menu", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData				(m_CUI.SbString("Tab_azit_skill_star_", (byte)eMenu, strIndex), eMenu, UIButtonMessage.Trigger.OnClick);

			if(pCharacter != null && (byte)eMenu < pCharacter.btGrade)
			{
				m_CUI.RevertOriginalColor(m_CUI.SbString("Tab_azit_skill_star_back", (byte)eMenu, strIndex));
			}
			else
			{
				m_CUI.SetColor			 (m_CUI.SbString("Tab_azit_skill_star_back", (byte)eMenu, strIndex), Color.gray);
			}

			m_CUI.ActiveUI(m_CUI.SbString("Tab_azit_skill_star_select_line", (byte)eMenu, strIndex), eMenu == CSingleton<CGlobalUI>.Instance.eAzitSkillMenu, false);
		}
	}
	//
	void EH_btn_select_skill_menu(GameObject data)
	{
		// Clicks from buttons that carry no data are ignored.
		if(m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick) == null) return;

		CChildCharacterUI.e_SkillMenu eMenu = (CChildCharacterUI.e_SkillMenu)m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick);

		// Clicking the tab that is already selected does nothing, so there is no save and no
		// rebuild.
		if(CSingleton<CGlobalUI>.Instance.eAzitSkillMenu == eMenu) return;

		// The choice is stored globally and written to the account file through SaveAccount.
		CSingleton<CGlobalUI>.Instance.eAzitSkillMenu = eMenu;
		CSingleton<CFileControl>.Instance.SaveAccount();

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter	pCharacter	= pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
		if(pCharacter != null)
		{
			byte btMenu = (byte)eMenu;
			// A tab at or above the current grade is still selected, but message 30100036 is
			// posted. [value1] is the menu index, [value2] is 80 (the per-grade step used in the
			// upgrade math) and [value3] is index+1. Example: menu 2 gives 2, 80 and 3.
			if(pCharacter.btGrade <= btMenu)
			{
				CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
				CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				string strMessage = m_CUI.SbString(pLang.GetText(30100036).Replace("[value1]", btMenu.ToString()).Replace("[value2]", "80").Replace("[value3]", (btMenu + 1).ToString()));
				pSystemMessageControl.Add(E_SYS_MESSAGE.topleft, 2.0f, strMessage);
			}
			// 아리타 평점 체크
			else if(pCharacter.btGrade == 1 && pUserInfo.sHunterRank < 3)//3스타 미만
			{
				CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
				CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				pSystemMessageControl.Add(E_SYS_MESSAGE.topleft, 2.0f, pLang.GetText(32100624));
			}
		}

		// Redraws the tab visuals and rebuilds the list for the new menu.
		ResetTap();
		StartCoroutine(InitScroll(0));
	}

	public override bool Escape()
	{
		// ESC 눌렀을 때 Child UI 종료 하지 않음
		return false;
	}

	/// <summary>
	/// Called every frame, but UpdateAzitSkill throttles itself.
	/// </summary>
	void Update()
	{
		UpdateAzitSkill();
	}

	/// <summary>
	/// After fDelay seconds, takes up to four skill ids for the selected menu from character info
	/// 99. It stops early if the grid element is missing.
	/// </summary>
	IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_azit";
		string strUIGrid = m_CUI.SbString("select_azit_grid", strIndex);
		if(m_CUI.GetUI(strUIGrid) == null) yield break;

		CSkillControl  pSkillControl  = (CSkillControl)CSingleton<CClient>.Instance.Control   (CControl.EControlID.CI_SKILL_CONTROL);
		CCharacterControl pCharacterControl	= (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo			= pCharacterControl.GetCharacterInfo(99);

		List<int>		lstSkill	= new List<int>();
		// The slice starts at menu*4+1: menu 0 reads entries 1 to 4 and menu 1 reads 5 to 8. Entry
		// 0 is never read here. Indices past the end of the list are skipped, so a tab can list
		// fewer than four skills.
		for (int i = (int)CSingleton<CGlobalUI>.Instance.eAzitSkillMenu * 4 + 1; i < (int)CSingleton<CGlobalUI>.Instance.eAzitSkillMenu * 4 + 1 + 4; ++i)
		{
			if( i < sCharacterInfo.lstSkill.Count )
			{
				lstSkill.Add(int.Parse(sCharacterInfo.lstSkill[i]));
			}
		}

		// The cell count is read before the grid is cleared. Only cells below that count with no
		// existing "azit_skill_element(Clone)"+i element are attached and indexed, so later
		// rebuilds reuse the elements already created.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

		m_CUI.UIReuseGridClearItem(strUIGrid);

		for (int i = 0; i < lstSkill.Count; i++)
		{
			// Every id is looked up as a passive skill.
			stSkillPassive sSkill  = pSkillControl.GetSkillPassive(lstSkill[i]);
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, sSkill));

			if(i < iCellCount && m_CUI.GetUI(m_CUI.SbString("azit_skill_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell cell     = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(cell, strUIGrid, i.ToString());
				cell.SetIndex(i.ToString());
			}
		}

		// Pushes the new data into every cell.
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	//
	void EH_btn_skillinfo_upgrade_ok(GameObject data)
	{
		// The button carries three values: the skill index, whether the skill is active or
		// passive, and the name suffix used for the level-up effect elements.
		if(m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick) == null) return;

		int iIndex			= (int)m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick);
		CCharacter.cSkillInfo.e_Active eActive	= (CCharacter.cSkillInfo.e_Active)m_CUI.GetUIData2(data.name, UIButtonMessage.Trigger.OnClick);
		string strIndex		= (string)m_CUI.GetUIData3(data.name, UIButtonMessage.Trigger.OnClick);

		CUserInfo pUserInfo					= CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter	pCharacter				= pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
		if(pCharacter == null) return;

		CCharacterControl pCharacterControl	= (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo			= pCharacterControl.GetCharacterInfo(pCharacter.iCharacterIndex);

		string strLinkCost		= string.Empty;
		// Both branches below overwrite this default of 10.
		byte btMaxLevel			= 10;

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		if(eActive == CCharacter.cSkillInfo.e_Active.active)
		{
			stSkillInfo sSkill		= pSkillControl.GetSkillInfo(iIndex);
			strLinkCost				= sSkill.strLinkCost;
			btMaxLevel				= sSkill.btMaxLevel;
		}
		else
		{
			stSkillPassive sSkill	= pSkillControl.GetSkillPassive(iIndex);
			strLinkCost				= sSkill.strLinkCost;
			btMaxLevel				= sSkill.btMaxLevel;
		}

		int iLevel					= pCharacter.GetSkillPower(eActive, iIndex);

		// A skill already at its max level posts message 20000890 and returns without charging.
		if(btMaxLevel <= iLevel)
		{
			CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLang.GetText(20000890));
			return;
		}

		// The cost comes from the skill's link cost at its current level. If biReturn is too low,
		// the method returns with no message.
		long lPrice					= pSkillControl.GetSkillCost(strLinkCost, iLevel);
		if(pUserInfo.biReturn < lPrice) return;

		// Saved before anything changes, so the rank-up display can show the old values.
		m_btPrevGrade			= pCharacter.btGrade;
		m_btPrevMastery			= pCharacter.btMastery;
		m_btPrevMasterRank		= pCharacter.btMasterRank;

		pCharacter.SetSkillPower(eActive, iIndex, iLevel + 1);

		// iPower is total skill power minus 1. At each exact multiple of 80, the grade becomes 1 +
		// iPower/80; for example, 160 gives grade 3. Between multiples the grade is left as it is.
		// A grade above btMaxRank is clamped, and bMaxRank then suppresses the rank-up animation
		// later in this method.
		int iPower				= pCharacter.GetAllSkillPower() - 1;
		bool bMaxRank = false;
		if(iPower % 80 == 0)
		{
			pCharacter.btGrade = (byte)(1 + iPower / 80);
			if(sCharacterInfo.btMaxRank < pCharacter.btGrade)
			{
				bMaxRank = true;
				pCharacter.btGrade = sCharacterInfo.btMaxRank;
			}
			// action, grade, mastery(1<<0:class,1<<1:rank), value, action2
			pUserInfo.QuestProcess(CQuestControl.e_Action.starCharacter, pCharacter.btGrade, 0, pCharacter.iCharacterIndex);

			// Redraws the tab colors for the new grade.
			ResetTap();
		}

		// The price is deducted only after the level and grade changes.
		pUserInfo.AddReturn(-lPrice); 

		// Restarts the level-up effect: it is removed, activated, given an enabled tween, and set
		// to turn off after its tween time. The skill level label gets an impact effect for the
		// same time.
		m_CUI.RemoveActiveUI(m_CUI.SbString("Levelup_skill"+strIndex));
		m_CUI.ActiveUI(m_CUI.SbString("Levelup_skill"+strIndex), true, false);
		m_CUI.SetTweenerEnable(m_CUI.SbString("Levelup_skill"+strIndex), true, false);
		m_CUI.ActiveUI(m_CUI.SbString("Levelup_skill"+strIndex), false, false, m_CUI.GetTweenTime(m_CUI.SbString("Levelup_skill"+strIndex)));
		m_CUI.AddImpactUI			(m_CUI.SbString("txt_skill_lv"+strIndex), 0.0f, m_CUI.GetTweenTime(m_CUI.SbString("Levelup_skill"+strIndex)), true, false, false);

		// 스킬 업그레이드 사운드 처리
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		// Both sounds play on every successful upgrade.
		pSoundControl.Play("fx_Get_item");
		pSoundControl.Play("fx_ui_button3");

		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

		// Only a passive skill whose party scope is party, team or innerTeam triggers a recompute
		// of the user's stats.
		if( eActive == CCharacter.cSkillInfo.e_Active.passive ) 
		{
			stSkillPassive sPassive = pSkillControl.GetSkillPassive( iIndex );

			if( sPassive.eParty == stSkillPassive.e_Party.party ||
				sPassive.eParty == stSkillPassive.e_Party.team ||
				sPassive.eParty == stSkillPassive.e_Party.innerTeam )
			{
				// 파티원 스텟 갱신
				pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
			}
		}

		// Refreshes the level bar and skill list. The rank-up display follows only when a grade
		// step was reached without clamping.
		AzitLevel();
		StartCoroutine(InitScroll(0));

		// 승급시 승급연출 처리
		if(iPower % 80 == 0 && bMaxRank == false) EH_btn_rank_effect();


		// Resets the guild raid refresh time and sends a "Level"/"SkillUp" tracking event with the
		// skill index.
		CSingletonMono<GuildManager>.newInstance.ResetRaidCharacterRefreshTime();

		CSingleton<CClient>.Instance.TrackEvent("Level", "SkillUp", iIndex.ToString(), string.Empty);
	}

	// 승급시 승급연출 처리
	void EH_btn_rank_effect()
	{
		// Builds the Rank_up_set effect under "Anchor" (with no suffix) if it does not exist yet.
		// The left side shows the grade, mastery color and master rank saved before the upgrade,
		// and the right side shows the current ones. Each "+rank" text is shown only when its
		// master rank is above 0.
		if(m_CUI.GetUI( "Rank_up_set(Clone)" ) == null)
		{
			GameObject go     = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/FX/Rank_up_set")); /*loading prefab*/
			m_CUI.AddDynamicUI(go.transform, "Anchor");
		}

		CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);

		m_CUI.ActiveUI("cha01_item_image", false, false);
		m_CUI.ActiveUI("cha02_item_image", false, false);
		m_CUI.ActiveUI("cha01_item_azit", true, false);
		m_CUI.ActiveUI("cha02_item_azit", true, false);

		m_CUI.EditUILabelText("cha01_item_txt_rank_num", m_CUI.InsertComma(m_btPrevGrade.ToString()));
		m_CUI.EditUILabelText("cha02_item_txt_rank_num", m_CUI.InsertComma(pCharacter.btGrade.ToString()));

		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		m_CUI.SetColor("cha01_item_mastery", pAdvanceControl.GetMasteryColor(m_btPrevMastery), false);
		m_CUI.ActiveUI("cha01_item_txt_mastery", m_btPrevMasterRank > 0, false);
		m_CUI.SetColor("cha01_item_txt_mastery", pAdvanceControl.GetMasteryColor(m_btPrevMastery), false);
		m_CUI.EditUILabelText("cha01_item_txt_mastery", m_CUI.SbString("+",m_btPrevMasterRank));

		m_CUI.SetColor("cha02_item_mastery", pAdvanceControl.GetMasteryColor(pCharacter.btMastery), false);
		m_CUI.ActiveUI("cha02_item_txt_mastery", pCharacter.btMasterRank > 0, false);
		m_CUI.SetColor("cha02_item_txt_mastery", pAdvanceControl.GetMasteryColor(pCharacter.btMastery), false);
		m_CUI.EditUILabelText("cha02_item_txt_mastery", m_CUI.SbString("+",pCharacter.btMasterRank));

		// delete
		CancelInvoke("EH_btn_rank_up");
		// The earlier pending removal is cancelled first, so repeated upgrades restart one
		// 2-second timer instead of stacking removals.
		Invoke("EH_btn_rank_up", 2f);
	}

	/// <summary>
	/// Called by name through Invoke from EH_btn_rank_effect. It removes the rank-up effect.
	/// </summary>
	void EH_btn_rank_up()
	{
		m_CUI.RemoveDynamicUI("Rank_up_set(Clone)");
	}

	/// <summary>
	/// With no azit character, the level shows 1, the price is 0 and the upgrade button is
	/// disabled. Otherwise the price is the link cost at the current grade. The button is enabled
	/// only while the grade is below btMaxRank and biReturn covers the price, and the price turns
	/// red when it cannot be paid.
	/// </summary>
	void AzitLevel()
	{
		CUserInfo pUserInfo						= CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter	pCharacter					= pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);

		CCharacterControl pCharacterControl		= (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo			= pCharacterControl.GetCharacterInfo(99);
		CSkillControl pSkillControl				= (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

		string strIndex							= "_azit";

		long lPrice	= 0;
		byte btLevel = 1;
		if(pCharacter != null)
		{
			lPrice				= pSkillControl.GetSkillCost(sCharacterInfo.strLinkCost, pCharacter.btGrade);
			btLevel				= pCharacter.btGrade;
		}

		bool bUpdate			= pCharacter != null && btLevel < sCharacterInfo.btMaxRank
									&& pUserInfo.biReturn >= lPrice;

		m_CUI.SetUIButtonEnabled	(m_CUI.SbString("Btt_azit_star_upgrade"+strIndex), bUpdate);
		m_CUI.EditUILabelText		(m_CUI.SbString("txt_azit_Level_num"+strIndex), btLevel.ToString());
		m_CUI.EditUILabelText		(m_CUI.SbString("ui_azit_star_upgrade_gold_num"+strIndex), m_CUI.InsertAlphabet(lPrice.ToString()));
		if(pUserInfo.biReturn < lPrice)
		{
			m_CUI.SetColor			(m_CUI.SbString("ui_azit_star_upgrade_gold_num"+strIndex), Color.red, false);
		}
		else
		{
			m_CUI.RevertOriginalColor	(m_CUI.SbString("ui_azit_star_upgrade_gold_num"+strIndex), false);
		}

		// Max is reached only when btMaxRank is above 0 and the grade has reached it. A btMaxRank
		// of 0 never hides the upgrade set.
		bool bMax				= sCharacterInfo.btMaxRank > 0 && btLevel >= sCharacterInfo.btMaxRank;
		m_CUI.ActiveUI				(m_CUI.SbString("set_btt_azit_star_upgrade"+strIndex), !bMax, false);
		m_CUI.ActiveUI				(m_CUI.SbString("txt_azit_star_max"+strIndex), bMax, false);

		int iPower				= 0;
		if(pCharacter != null)
		{
			iPower					= pCharacter.GetAllSkillPower() - 1;
		}
		int iMax				= 0;
		// Adds 80 per level, so iMax equals 80 times the grade; grade 2 gives 160.
		for(byte level=1; level <= btLevel; level++)
		{
			iMax += 80;
		}
		m_CUI.EditUILabelText		(m_CUI.SbString("txt_skill_star_count"+strIndex), m_CUI.SbString(iPower," / ",iMax));
		// At an exact multiple, iPower%80 would be 0, so the bar is set full on purpose. Otherwise
		// only the progress within the current step of 80 is shown. Example: grade 2 with iPower
		// 100 shows "100 / 160" and fills the bar with CalPercent of 20 against 80.
		if(iPower == iMax)
		{
			m_CUI.EditUISpriteFillAmount(m_CUI.SbString("skill_star_bar", strIndex), 1.0f);
		}
		else
		{
			int iCycleNum		= 80;
			iPower				%= iCycleNum;
			m_CUI.EditUISpriteFillAmount(m_CUI.SbString("skill_star_bar", strIndex), CDefine.CalPercent(iCycleNum, iPower));
		}
	}

	/// <summary>
	/// Runs when the deadline has passed or bForce is set, and either way it moves the deadline 0.1
	/// s ahead. It updates gauge slot 5 and the azit's gold timer only when the azit unit exists.
	/// </summary>
	void UpdateAzitSkill(bool bForce = false)
	{
		if(m_fAzitSkillUpdateTime < Time.unscaledTime || bForce)
		{
			m_fAzitSkillUpdateTime = Time.unscaledTime + 0.1f;

			string			strIndex	= "_azit";
			CUnitManager	pUnitManager	= (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			CUIManager		pUIManager		= (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

			CUnit pUnit = pUnitManager.GetUnit(stCharacterInfo.e_Character.azit);
			if(pUnit != null)
			{
				pUIManager.SetSkillGage(5, pUnit, strIndex);
				pUIManager.SetAzitTimeGold(pUnit, strIndex);
			}
		}
	}
}
