/*
 * Handles the in-game button presses on the play screen. Holding a level-up button buys as many
 * levels as the hold time asks for and the gold allows, for one unit or for the whole team; the
 * other handlers cover skill use, rolls, the auto-fire toggle, and the continue/give-up popup with
 * its countdown and gem cost. The team press works out one shared level count and then runs the
 * single-unit path for each slot with that count. m_dicPressSkillTime holds the last press time
 * for each slot and the team key, and the press and release handlers share it. PopupContinue
 * starts a timer coroutine and sets m_fContinueTime, which the countdown display reads and the
 * give-up and continue handlers stop and clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ScottGarland;

#pragma warning disable 0219

public partial class CGamePlayUI : CUI
{
	/// <summary>
	/// Works only on rotation maps and only when team 0 is a pve, pve2 or pve3 team. Every team
	/// unit receives the same number of levels: the most levels whose total cost across all units
	/// still fits the current gold.
	/// </summary>
	public void EH_btn_OnPressTeam( object data )
	{
		CMapManager pMapManager = (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
		if ( pMapManager.sMapInfo.eType != stMapInfo.e_Type.rotation )
			return;

		// The team button has its own key in m_dicPressSkillTime, so its 0.2 second debounce does
		// not block the single-slot buttons.
		byte btSlot = (byte)CControl.stUsablePlayerSlotKind.rotTeam;

		// A press less than 0.2 unscaled seconds after the time stored for this key is ignored.
		// EH_btn_OnReleaseTeam sets the stored time to 0, so the next press always passes.
		if ( m_dicPressSkillTime.ContainsKey( btSlot ) == true && m_dicPressSkillTime[btSlot] + 0.2f > Time.unscaledTime )
			return;

		// The key is added on first use and then overwritten, so the stored time is the current
		// one in both cases.
		if ( m_dicPressSkillTime.ContainsKey( btSlot ) == false ) 
			m_dicPressSkillTime.Add( btSlot, Time.unscaledTime );
		m_dicPressSkillTime[btSlot] = Time.unscaledTime;
		
		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_UNIT_CONTROL );
		CUnitManager pUnitManager = (CUnitManager)this.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cTeamInfo pTeamInfo = pUserInfo.GetTeam(0);
		if ( pTeamInfo.eTeamType != e_TeamType.pve && pTeamInfo.eTeamType != e_TeamType.pve2 && pTeamInfo.eTeamType != e_TeamType.pve3 )
			return;

		// Hold time is now minus the value GetUIButtonUnScaledPressedTime returns for the pressed
		// button's name. It uses unscaled time, so it is unaffected by game time scaling.
		float fPressTime = Time.unscaledTime - this.GetUIButtonUnScaledPressedTime(((GameObject)data).name);
		// Each half second of holding adds one level. A 1.3 second hold gives FloorPoint(2.6) + 1
		// = 3 levels, and a quick tap gives 1.
		int iLevelUp = (int)(CDefine.FloorPoint( fPressTime * 2, 0 ) + 1);

		int iSuggestion = 0;
        
        // Running total over all levels counted so far and all units, compared against gold after
        // each level.
        BigInteger biExceptGold = 0;
		for ( int i = 0; i < iLevelUp; ++i )
		{
			BigInteger biNeedGold = 0;
			foreach ( byte btEachSlot in pTeamInfo.dicTeamCharacter.Keys )
			{				
				// Slots whose unit cannot be found, or that have no character, are skipped and add
				// no cost.
				int iIndex = pTeamInfo.GetUnitIndex( btEachSlot );
				CUnit pUnit = pUnitManager.GetUnit(iIndex, false);
				if ( pUnit == null || pUnit.pCharacter == null)
					continue;

				// Cost of the level at current level + i. Level i of the purchase is priced from
				// the unit's own current level.
				BigInteger biCost = pUnitControl.GetFormulaValue( e_FormulaType.characterLevelUpGold, pUnit.pCharacter.iLevel + i );
				
				// Flat cost reduction from option stats, rounded to a whole number before it is
				// subtracted.
				biCost -= (int)CDefine.ToHalfAdjust(pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.characterLevelUpCostDecreaseUp), 0);

				float fPercentage = pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.characterLevelUpCostDecreaseIncrease);
				// The percentage stat has diminishing effect: p / (p + 100). For p = 50 that gives
				// 0.333, rounded to 33, so a cost of 1000 drops by 1000 * 33 / 100 = 330 to 670
				// (BigInteger division truncates).
				float fRealPercentage = fPercentage / (fPercentage + 100);
				biCost -= biCost * (int)CDefine.ToHalfAdjust( fRealPercentage * 100, 0 ) / 100;
				
				// Each level of each unit costs at least 1 gold, even when the reductions exceed
				// the base cost.
				if ( biCost <= 1 )
					biCost = 1;

				biNeedGold += biCost;
			}

            biExceptGold += biNeedGold;
            // Stops at the first level whose cumulative cost is more than the gold. iSuggestion
            // keeps the last affordable count.
            if (biExceptGold <= pUserInfo.biGold)
            {
                iSuggestion = i + 1;
            }
            else
            {
                break;
            }
		}

		if ( iSuggestion > 0 )
		{
			// Each team slot is mapped to its UI slot to find its "btt_lvup_set" button; slots
			// without a button get nothing.
			foreach ( byte btEachSlot in pTeamInfo.dicTeamCharacter.Keys )
			{
				byte slot = pTeamInfo.GetUISlot( btEachSlot );
				int iIndex = pTeamInfo.GetUnitIndexAtUISlot(slot);
				Component comUIButtonlvup = GetUIButton("btt_lvup_set" + slot);
				if ( comUIButtonlvup != null )
				{
					// A nonzero iSuggestion makes OnPressLevelUp skip its own debounce and use
					// this count instead of the hold time. Gold is then spent unit by unit against
					// the remaining balance.
					OnPressLevelUp( comUIButtonlvup.gameObject, slot, iIndex, string.Empty, iSuggestion );
				}
			}


			// Refreshes the character child UI after the levels change.
			CChildUI pChild = GetChildUI( CChildUI.EChildID.character );
			if ( pChild != null ) 
				((CChildCharacterUI)pChild).ResetDisplay();
		}

		// The auto-team flag lasts for one team press, whether or not any level was bought.
		// OnPressLevelUp read it during the calls above to apply level caps.
		m_bAutoTeamLevelUp = false;
	}

	/// <summary>
	/// Clears the team debounce time so the next press is never blocked.
	/// </summary>
	public void EH_btn_OnReleaseTeam( object data )
	{
		byte btSlot = (byte)CControl.stUsablePlayerSlotKind.rotTeam;
		if ( m_dicPressSkillTime.ContainsKey( btSlot ) == true )
			m_dicPressSkillTime[btSlot] = 0;
	}

	/// <summary>
	/// Press handler for a single slot's level-up button. The button must carry its slot number as
	/// OnPress data, the state must be playing and not about to switch to result, and the slot's
	/// button must be active.
	/// </summary>
	public void EH_btn_OnPressLevelUp( object data )
	{
		CMapManager pMapManager = (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
		if ( pMapManager.sMapInfo.eType != stMapInfo.e_Type.rotation )
			return;

		if ( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING )
		{
			return;
		}
		if ( CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT )
		{
			return;
		}

		if ( this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress ) == null )
			return;

		byte btSlot = (byte)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress );
		
		if ( this.GetActiveUI( this.SbString( "btt_lvup_set", btSlot ) ) == false )
			return;

		CUnitManager pUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		int iIndex = 0;		
		// The azit slot is resolved by character type to the azit unit. Any other slot is resolved
		// through team 0's UI slot mapping.
		if ( btSlot == (byte)CControl.stUsablePlayerSlotKind.azit )
		{
			CUnit pUnit = pUnitManager.GetUnit( stCharacterInfo.e_Character.azit );
			if ( pUnit == null )
				return;

			iIndex = pUnit.iIndex;
		} else {
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cTeamInfo pTeamInfo = pUserInfo.GetTeam(0);
			iIndex = pTeamInfo.GetUnitIndexAtUISlot( btSlot );
		}
		// With the default arguments, the hold time sets the level count and the per-slot debounce
		// applies.
		this.OnPressLevelUp( data, btSlot, iIndex);		
	}

//--------------------------------------------------------
//  스킬 레벨업
//--------------------------------------------------------
	public void SetAutoAzitLevelUp( bool bValue )
	{
		// Read by OnPressLevelUp to turn on level caps; it is cleared there once an azit press
		// reaches the cap check.
		m_bAutoAzitLevelUp = bValue;
	}

	public void SetAutoTeamLevelUp( bool bValue )
	{
		m_bAutoTeamLevelUp = bValue;
	}

	/// <summary>
	/// Buys levels for one unit, spending gold, raising the level, and updating HP, quests and the
	/// button effects. strIndex is added to the effect object names; _iTeamSelectUpLevel, when
	/// nonzero, is the fixed level count from the team press.
	/// </summary>
	public void OnPressLevelUp( object data, byte btSlot, int iIndex, string strIndex = "", int _iTeamSelectUpLevel = 0 )
	{
		// Team-driven calls skip the debounce, because the team press has already done it for the
		// team key.
		if ( _iTeamSelectUpLevel == 0 )
		{
			if ( m_dicPressSkillTime.ContainsKey( btSlot ) == true && m_dicPressSkillTime[btSlot] + 0.2f > Time.unscaledTime )
				return;

			if ( m_dicPressSkillTime.ContainsKey( btSlot ) == false ) 
				m_dicPressSkillTime.Add( btSlot, Time.unscaledTime );
			m_dicPressSkillTime[btSlot] = Time.unscaledTime;
		}

		CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_UNIT_CONTROL );
		CUnitManager pUnitManager = (CUnitManager)this.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;


		// An unknown unit index, or a unit without pUnitInfo, does nothing.
		CUnit pUnit = pUnitManager.GetUnit(iIndex, false );
		if( pUnit != null )
		{
			if ( pUnit.pUnitInfo == null )
				return;

			float fPressTime = Time.unscaledTime - this.GetUIButtonUnScaledPressedTime(((GameObject)data).name);
			int iLevelUp = (int)(CDefine.FloorPoint( fPressTime * 2, 0 ) + 1);
			if ( _iTeamSelectUpLevel != 0 )
				iLevelUp = _iTeamSelectUpLevel;
			
			// Level caps apply only in auto mode. Azit units use iAzitlvLimit and clear the azit
			// auto flag; other units use iHunterlvLimit. A limit of 0 or less means no cap.
			// Example: limit 50, level 48 and 5 requested gives 2 levels.
			if ( m_bAutoAzitLevelUp == true || m_bAutoTeamLevelUp == true )
			{
				int iLvLimit = pUserInfo.iHunterlvLimit;
				if ( pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit )
				{
					iLvLimit = pUserInfo.iAzitlvLimit;
					m_bAutoAzitLevelUp = false;
				}

				if ( iLvLimit > 0 && pUnit.pCharacter.iLevel >= iLvLimit )
					return;

				if ( iLvLimit > 0 && (pUnit.pCharacter.iLevel + iLevelUp) > iLvLimit )
					iLevelUp = iLvLimit - pUnit.pCharacter.iLevel;
			}

			int iSuggestion = 0;
			BigInteger biNeedGold = 0;
			BigInteger biExceptGold = 0;
			// Same cumulative loop as the team press. Azit levels use azitNeedUpgradeGold with no
			// reductions. biExceptGold keeps the total for the last affordable count, and that
			// total is what gets charged.
			for ( int i = 0; i < iLevelUp; ++i )
			{
				if ( pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
				{
					biNeedGold += pUnitControl.GetFormulaValue( e_FormulaType.azitNeedUpgradeGold, pUnit.pCharacter.iLevel + i );
				}
				else
				{
					BigInteger biCost = pUnitControl.GetFormulaValue( e_FormulaType.characterLevelUpGold, pUnit.pCharacter.iLevel + i );
					
					biCost -= (int)CDefine.ToHalfAdjust(pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.characterLevelUpCostDecreaseUp), 0);

					float fPercentage = pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.characterLevelUpCostDecreaseIncrease);
					float fRealPercentage = fPercentage / (fPercentage + 100);
					biCost -= biCost * (int)CDefine.ToHalfAdjust( fRealPercentage * 100, 0 ) / 100;
					
					if ( biCost <= 1 )
						biCost = 1;

					biNeedGold += biCost;
				}

				if ( biNeedGold <= pUserInfo.biGold )
				{
					iSuggestion = i + 1;
					biExceptGold = biNeedGold;
				}
				else break;
			}            

			if ( iSuggestion > 0 )
			{
				// Gold is deducted before the levels are added.
				pUserInfo.AddGold( -biExceptGold );

				CSingleton<CGlobalUI>.Instance.SetMainUI(this);
				CSoundManager pSoundManager = (CSoundManager)this.Manager( CManager.EManagerID.MI_SOUND_MANAGER );
                pSoundManager.Play("fx_ui_button3");
				
				pUnit.pCharacter.AddLevel( iSuggestion );
				
				// Max HP is saved before ResetStatsPoint recomputes stats, so current HP can rise
				// by the same amount. Example: max 1000 to 1200 raises HP 700 to 900. HP is then
				// capped at the new max.
				BigInteger biMaxHPOld = pUnit.pPlayerInfo.biMaxHP;

				pUnit.pCharacter.ResetStatsPoint( false, true, true );

				if ( biMaxHPOld < pUnit.pPlayerInfo.biMaxHP )
				{
					pUnit.pPlayerInfo.biHP += ( pUnit.pPlayerInfo.biMaxHP - biMaxHPOld );
				}

				// 체력이 최대 체력을 넘지 않도록
				if( pUnit.pPlayerInfo.biMaxHP < pUnit.pPlayerInfo.biHP )
				    pUnit.pPlayerInfo.biHP = pUnit.pPlayerInfo.biMaxHP;
				
				// Only non-azit units get the HP bar label update (and only while alive) and the
				// refresh of the training child UI.
				if ( pUnit.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.azit)
				{
					// 아지트가 아니라면 체력 정보표시
					if ( pUnit.pUnitInfo.bDied == false )
					{
						CUIManager pUIManager = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );					
						pUIManager.UpdateHPBarLabel( pUnit, pUnit.pUnitInfo.biHP );
					}

					CChildUI pChild = GetChildUI( CChildUI.EChildID.training );
					if ( pChild != null )
						((CChildTrainingUI)pChild).ResetDisplayAll();
				}

				// Reports the new level and character index to the quests. iMaxHunterLevel is
				// raised for any unit leveled here, azit included.
				pUserInfo.QuestProcess( CQuestControl.e_Action.levelupCharacter, pUnit.pCharacter.iLevel, 0, pUnit.pCharacter.iCharacterIndex, 0, 0, 0, 0, 0, 0, false );
				if ( pUserInfo.iMaxHunterLevel < pUnit.pCharacter.iLevel )
					pUserInfo.iMaxHunterLevel = pUnit.pCharacter.iLevel;

				// Effect object names are built from the prefix, the slot and strIndex. The text
				// effect label shows "+Lv." followed by the number of levels gained.
				SetTweenerEnable( SbString("ui_btt_Lv_num", btSlot, strIndex), true, false);
				SetTweenerEnable( SbString("ui_btt_skill_icon", btSlot, strIndex), true, false);
				SetTweenerEnable( SbString("Fx_Btt_rotation", btSlot, strIndex), true, false);

				SetTweenerEnable( SbString("fx_touch_lvup_", btSlot, strIndex ), true, true);
				SetTweenerEnable( SbString("ui_btt_Lvup_txt_effect", btSlot, strIndex), true, false);
				EditUILabelText( SbString("ui_btt_Lvup_txt_effect", btSlot, strIndex), SbString("+Lv.", iSuggestion));
			}
		}
	}

	/// <summary>
	/// Uses a skill slot when the state is playing, the unit exists and is not silenced. Under the
	/// listed joypad types, any skill that is not a fury skill (or an empty slot) first needs
	/// AttackReady; fury skills skip that check.
	/// </summary>
	public void OnPressSkill( object data, byte btSlot, int iIndex )
	{
		if ( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING )
		{
			return;
		}
		if ( CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT )
		{
			return;
		}

		CUnitManager pUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );

		CUnit pUnit = pUnitManager.GetUnit(iIndex, false );
		if( pUnit == null )
			return;

		if ( pUnit.pUnitInfo == null )
			return;

		if ( pUnit.pUnitInfo.bSilence == true )
			return;

		bool bReady = true;

		if( CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.movingShot ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.warmingUp ||
            CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal )
		{
			CPlayerInfo.cEquipSkill pEquipSkil = pUnit.pPlayerInfo.GetEquipSkillInfo( btSlot );
			if ( pEquipSkil == null || pEquipSkil.sSkillInfo.eInvokeType != stSkillInfo.e_InvokeType.fury )
			{
				bReady = pUnit.AttackReady();
			}
		}

		if ( bReady )
		{
			CAIManager pAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
			
			// Only when the skill is created: a unit with card index 0 using a named fury skill
			// shows the skill name through FinishAttack, then PicaReLoad runs.
			if ( pAIManager.CreatePlayerSkill( pUnit, btSlot, 0, false ) )
			{
				
				CPlayerInfo.cEquipSkill pEquipSkil = pUnit.pPlayerInfo.GetEquipSkillInfo( btSlot );				
				if ( pEquipSkil == null )					
					return;

				CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SKILL_CONTROL );
				stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(pEquipSkil.iIndex);

				if ( pUnit.sCardInfo.iIndex == 0 && sSkillInfo.iNameCode > 0 && sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury )
				{
					CLanguageControl pLangControl= (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
			        CUIManager pUIManager = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
					pUIManager.FinishAttack( pUnit.iIndex, pLangControl.GetText( sSkillInfo.iNameCode ), true );
				}

				pUnit.pPlayerInfo.PicaReLoad();
			}
		}
	}

	/// <summary>
	/// Coroutine overload that waits fDelay scaled seconds before the same skill press.
	/// </summary>
	IEnumerator OnPressSkill( float fDelay, object data, byte btSlot, int iIndex )
	{
		yield return new WaitForSeconds(fDelay);

		OnPressSkill( data, btSlot, iIndex );
	}

//--------------------------------------------------------
//  모바일에서 입력
//--------------------------------------------------------
	public void EH_btn_OnPressMoveLeft()
	{
		if ( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING )
		{
			return;
		}
		if ( CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT )
		{
			return;
		}

		// Both the left and right move buttons call Roll(false) on the user unit in the same way.
		CUnitManager pUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		if ( pUnitManager.GetUserUnit().Roll( false ) == true )
		{
			// 성공
		} else {
			// 실패
		}
	}

	public void EH_btn_OnPressMoveRight()
	{
		if ( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING )
		{
			return;
		}
		if ( CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT )
		{
			return;
		}

		CUnitManager pUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		if ( pUnitManager.GetUserUnit().Roll( false ) == true )
		{
			// 성공
		} else {
			// 실패
		}
	}

	public void EH_btn_ClickAutoFire0()
	{
		// Toggles between none and autoFire. Any other auto-fire value also switches to none.
		if ( CSingleton<CInput>.Instance.eAutoFire == CInput.e_AutoFire.none )
			CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.autoFire;
		else
			CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.none;

		SetAutoFireButtonColor();
	}

	void SetAutoFireButtonColor()
	{
		// Does nothing unless the game mode has auto fire. Only the none and autoFire values
		// change the labels and the toggle.
		if ( CSingleton<CClient>.Instance.pGameMode.bAutoFire == false )
			return;

		switch( CSingleton<CInput>.Instance.eAutoFire )
		{
		case CInput.e_AutoFire.none:
			ActiveUI("txt_auto_on", false, false);
			ActiveUI("txt_auto_off", true, false);

			ActiveUI("auto_toggle_set0", false, false);
			break;

		case CInput.e_AutoFire.autoFire:
			ActiveUI("txt_auto_on", true, false);
			ActiveUI("txt_auto_off", false, false);

			ActiveUI("auto_toggle_set0", true, false);
			break;
		}
	}

//--------------------------------------------------------
//  팝업 멘트와 이어하기
//--------------------------------------------------------

	public void PopupContinue()
	{
		// Does not open the popup a second time while it is already shown.
		if ( this.GetActiveUI("popup_set_reload02(Clone)") == true )
			return;

		// Closes the stop, give-up and screenshot panels before the popup is shown.
		EH_btn_Close_StopPanel();
		EH_btn_Close_GiveUpPanel();
		EH_btn_Close_ScreenShotPanel();

		GameObject objResourceLoad = (GameObject)GameObject.Instantiate( ResourceSwitcher.Load( "Prefabs/UI/popup_set_reload02" ) );
		this.AddDynamicUI( objResourceLoad.transform, "Anchor" );


		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
		// The gem cost is the map's btContinue, except on map 99099, where it is the current round
		// divided by 10, rounded up: round 25 gives 2 + 1 = 3, round 30 gives 3. EH_btn_Continue
		// uses the same rule to charge.
		int iGem = sMapInfo.btContinue;

		if ( sMapInfo.iIndex == 99099 )
		{
			iGem = Mathf.FloorToInt( CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow / 10);
			if ( (CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow % 10) > 0 )
				iGem += 1;
		}

		this.EditUILabelText( "txt_ruby_pay03", this.SbString( "-", iGem ) );
		// The popup's buttons are linked to this UI's handlers by name.
		this.EditButtonLinkScript("Btt_popup_set_giveup_reload", this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_popup_set_giveup_reload", "EH_btn_Giveup", UIButtonMessage.Trigger.OnClick);

		this.EditButtonLinkScript("Btt_popup_set_continue_reload", this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_popup_set_continue_reload", "EH_btn_Continue", UIButtonMessage.Trigger.OnClick);

		this.EditButtonLinkScript("Btt_popup_set_ads_reload", this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_popup_set_ads_reload", "EH_btn_ContinueAD", UIButtonMessage.Trigger.OnClick);

		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		// The video-ad continue button is enabled only when COptionControl allows video ads.
		this.SetUIButtonEnabled( "Btt_popup_set_ads_reload", pOptionControl.CanSelectVideoAds() );

		this.EditUILabelText( "txt_ruby_pay_num", "(" + InsertComma( CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash().ToString() ) + ")" );

		// Started by name with 11 seconds so that EH_btn_Giveup and EH_btn_Continue can stop it
		// with StopCoroutine by name.
		StartCoroutine("Second_10_Giveup", 11f);
	}

	public void PopupDontContinue()
	{
		if ( this.GetActiveUI("popup_set_reload02(Clone)") == true )
			return;

		// Shows an OK popup that leads only to giving up. The message text depends on whether any
		// continues are left.
		GameObject objResourceLoad = (GameObject)GameObject.Instantiate( ResourceSwitcher.Load( "Prefabs/UI/popup_set_ok" ) );
		this.AddDynamicUI( objResourceLoad.transform, "Anchor" );
		this.EditButtonLinkScript("Btt_popup_set_ok", this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_popup_set_ok", "EH_btn_Giveup", UIButtonMessage.Trigger.OnClick);

		if(CSingleton<CClient>.Instance.pGameMode.btContinue == 0)
			this.EditUILabelText( "txt_popup_set_ok_contents", 10008576);
		else
			this.EditUILabelText( "txt_popup_set_ok_contents", 10008577);
	}

	IEnumerator Second_10_Giveup( object fDelay )
	{
		// The deadline is stored for UpdateContinueTimeUI. When the wait ends without being
		// stopped, the run is given up.
		m_fContinueTime = Time.time + (float)fDelay;
		
		yield return new WaitForSeconds( (float)fDelay );
		EH_btn_Giveup();
	}

	private void UpdateContinueTimeUI()
	{
		// A value of 0 means no countdown is running.
		if ( m_fContinueTime == 0 )
			return;

		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		float fTime = m_fContinueTime - Time.time;
		
		string strTime = string.Empty;
		// The remaining time is cut to whole seconds. A negative value (deadline passed) leaves
		// the label unchanged.
		int iSecond = (int)fTime % 60;
		if ( iSecond < 0 )
			return;

		strTime += iSecond.ToString();
		strTime += pLangControl.GetText( 10008570 ); // 초
		
		// The label and its impact effect change only when the text changes, about once a second.
		// Below 6 seconds the text turns red.
		if ( this.GetUILabelText( "txt_time_second" ) != strTime )
		{
			this.EditUILabelText( "txt_time_second", strTime );
			this.AddImpactUI("txt_time_second", 0, 0.2f, true, false, false);

			Color color = Color.yellow;
			if ( iSecond < 6 )
				color = Color.red;

			this.SetUISpriteColor( "txt_time_second", color );
		}
	}

	void EH_btn_Giveup()
	{
		// Stopping the timer and clearing the deadline first keeps the coroutine from calling this
		// a second time later.
		StopCoroutine("Second_10_Giveup");
		m_fContinueTime = 0;
		this.RemoveDynamicUI("popup_set_reload02(Clone)", true);
		this.RemoveDynamicUI("popup_set_ok(Clone)", true);

		// The continue count never goes below zero. The state then moves to result.
		if ( 0 < CSingleton<CClient>.Instance.pGameMode.btContinue )
			CSingleton<CClient>.Instance.pGameMode.btContinue--;
		CSingleton<CState>.Instance.ChangeEventState( CState.E_EVENT_STATES.ESTATE_RESULT );
	}

	void EH_btn_Continue()
	{
		StopCoroutine("Second_10_Giveup");
		m_fContinueTime = 0;
		this.RemoveDynamicUI("popup_set_reload02(Clone)", true);
	
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
		stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

		int iGem = sMapInfo.btContinue;
		if ( sMapInfo.iIndex == 99099 )
		{
			iGem = Mathf.FloorToInt( CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow / 10);
			if ( (CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow % 10) > 0 )
				iGem +=1;
		}
	
		// The cost must be positive and affordable; otherwise pressing continue gives up. On
		// success the cash is deducted, the player is revived, the use is reported to the quests
		// and the save file is written.
		if ( CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() >= iGem && iGem > 0  )
		{
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddCash( -iGem );
			ContinueSuccess();

			CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess( CQuestControl.e_Action.useRuby, iGem, 0, 0, 0, 0, 0, 0, 0, 0, false );

			CSingleton<CFileControl>.Instance.SaveFile( false, false );
		} else {
			EH_btn_Giveup();
		}
	}

	private void ContinueSuccess()
	{
		// Resets the stop time and revives the user unit through a resurrection trigger. It then
		// uses up one continue, clears the lose flag, returns to playing and restarts the
		// monsters' motion.
		CGameMain pGameMain = (CGameMain)Manager( CManager.EManagerID.MI_GAME_MAIN );
		pGameMain.ResetStopTime();

		CUnitManager pUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CTriggerManager pTriggerManager = (CTriggerManager)Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );

		pTriggerManager.CreateTrigger( new CTriggerResurrectionPlayer(Time.time, 0, pUnitManager.GetUserUnit().iIndex, 100, false, stSkillInfo.e_Type.none) );

		if ( 0 < CSingleton<CClient>.Instance.pGameMode.btContinue )
			CSingleton<CClient>.Instance.pGameMode.btContinue--;

		CSingleton<CClient>.Instance.pGameMode.bLose = false;
		CSingleton<CState>.Instance.ChangeEventState( CState.E_EVENT_STATES.ESTATE_PLAYING );
		CSingleton<CState>.Instance.AddEventStateChangeTime(0, true);
		pUnitManager.AllMonsterMostionStart();
	}

	private void UpdateComment( bool bForce = false )
	{
		// Runs every 9 unscaled seconds or when forced. The next time is set before the label
		// check, so a missing label still waits the full interval.
		if ( m_UpdateCommentTime < Time.unscaledTime || bForce == true )
		{
			m_UpdateCommentTime = Time.unscaledTime + 9;

			if ( this.GetUI("txt_exp_tip") == null )
				return;

			CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_EVENT_CONTROL );
			// Shows the comment entry for the rotation type and plays its tweener.
			int iCommentIndex = pEventControl.CommentTypeToIndex( stCommentInfo.e_Type.rotation );
			stCommentInfo sInfo = pEventControl.GetCommentInfo(iCommentIndex);
			
			this.EditUILabelText( "txt_exp_tip", sInfo.iCodeComment );
			this.SetTweenerEnable( "txt_exp_tip", true, false );
		}
	}

//--------------------------------------------------------
//  튜토리얼
//--------------------------------------------------------

	private void tutorial_touch()
	{
		// Moves the tutorial on to its next event.
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL );
		pTutorialControl.NextTutorialEvent();
	}
}
