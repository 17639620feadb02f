/*
 * Drives the in-game UI for enemy matches, monster touch markers, auto-fire aiming, team switching
 * and the escape, pause, give-up and game-speed flows. DisplayEnemyMatch fills the enemy team
 * panel from the user, character and map controls. The touch-marker methods share m_lstTouchUI,
 * which decides which dynamic markers UpdateTouchUI re-projects onto the screen. Auto-fire state
 * lives in m_v3AutoTarget and m_iAutoFireMonsterIndex. Popups opened here set Time.timeScale to 0,
 * and their close handlers restore the speed from COptionControl. Most entry points first check
 * CState's current and next event state, so nothing opens during or just before the result phase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



//====================================================================================================
// CGamePlayUI.cs
// 게임 플레이 UI
//
//====================================================================================================

public partial class CGamePlayUI : CUI
{
	void DisplayEnemyMatch()
	{
		// Every control is fetched from the CClient singleton on each call, so this method can be
		// re-run at any time to refresh the panel.
		CAdvanceControl	pAdvanceControl	= (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl	pCharacterControl	= (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CUserControl	pUserControl	= (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        stMapInfo pMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

        // Map type picks the team type and the number of slots to draw: chaos maps use 10 slots,
        // pvp and guild war use 5, and any other map type falls back to pvp with 5.
        e_TeamType eType = e_TeamType.pvp;
        byte btTeamSlot = 5;
        if (pMapInfo.eType == stMapInfo.e_Type.chaos)
        {
            eType = e_TeamType.chaos;
            btTeamSlot = 10;
        }
		else if (pMapInfo.eType == stMapInfo.e_Type.guild_war)
		{
			eType = e_TeamType.guild_war;
			btTeamSlot = 5;
		}
        CUser pEnemy = null;
        if (eType == e_TeamType.pvp)
        {
            // The enemy is looked up from the game mode's sequence first, then from the user's
            // stored PVP or chaos enemy sequence; guild war has no fallback lookup.
            pEnemy = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

			if(pEnemy == null)
				pEnemy = pUserControl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);

		}
        else if (eType == e_TeamType.chaos)
        {
            pEnemy = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.lChaos3v3UserSeq);

			if(pEnemy == null)
				pEnemy = pUserControl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq);

		}
		else
		{
			pEnemy = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq);
		}
        cTeamInfo pEnemyTeam = pEnemy.pUserInfo.GetTeam(eType);
        // UI names are 1-based while team slot keys are 0-based, so slot key 0 fills
        // "enemy_slot1", "slot_enemy_image1" and so on.
        for (byte i = 0; i < btTeamSlot; ++i)
        {
			// Only pvp and guild war maps move the slots to the positions for the enemy's
			// formation; chaos maps keep the prefab layout.
			if(pMapInfo.eType == stMapInfo.e_Type.pvp || pMapInfo.eType == stMapInfo.e_Type.guild_war)
				SetLocalPosition("formation_enemy_slot" + (i + 1), GetLocalPosition("enemy_pos_" + (byte)pEnemyTeam.eTeamFormation + "_" + (i + 1)));

            // A slot is hidden if the team has no character at that key or if the user no longer
            // has that character.
            if (pEnemyTeam.dicTeamCharacter.ContainsKey(i))
            {
                CCharacter pCharacter = pEnemy.pUserInfo.GetCharacter(pEnemyTeam.dicTeamCharacter[i].iCharacterIndex);
                if (pCharacter != null)
                {
				ActiveUI("enemy_slot" + (i + 1), true);

                EditUISprite("slot_enemy_image" + (i + 1), pCharacter.sSkin.strIcon);
                stSkin sSkin = pCharacterControl.GetSkinInfo(pCharacter.iCharacterIndex, pCharacter.iSkin);    
                EditUILabelText("txt_slot_enemy_Lv" + (i + 1), pCharacter.sCharacterInfo.iCodeName);
                EditUILabelText("txt_slot_enemy_star" + (i + 1), InsertComma(pCharacter.btGrade.ToString()));
                SetColor("slot_enemy_mastery" + (i + 1), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
                // The mastery rank label is shown only for a rank above zero, but its colour and
                // "+N" text are set in every case.
                ActiveUI("txt_slot_enemy_mastery" + (i + 1), pCharacter.btMasterRank > 0);
                SetColor("txt_slot_enemy_mastery" + (i + 1), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
                EditUILabelText("txt_slot_enemy_mastery" + (i + 1), "+" + pCharacter.btMasterRank);
                }
                else
                {
				    ActiveUI("enemy_slot" + (i + 1), false);
                }
            }
            else
            {
				ActiveUI("enemy_slot" + (i + 1), false);
            }
        }

        // The chaos point label is always filled from the local user's chaos info, whatever the
        // map type.
        EditUILabelText("txt_enemy_chaos_point", InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iEnemyPoint.ToString()));

		// Team power is first computed from the enemy team and user info, then replaced by the
		// guild war enemy's stored team power when a guild war enemy friend exists.
		string tTeamPower = InsertAlphabet(pEnemyTeam.CalcTeamPower(pEnemy.pUserInfo).ToString(), 0);

		if(eType == e_TeamType.guild_war && CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend() != null)
		{
			cFriend tGuildWarEnemy = CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend();

			if (tGuildWarEnemy != null)
				tTeamPower = InsertAlphabet(tGuildWarEnemy.pWar.biTeamPower.ToString(), 0);
		}

		EditUILabelText("txt_enemy_power_num", tTeamPower);
		SetColor("txt_enemy_power_num", pAdvanceControl.GetMasteryColor(tTeamPower));

        // An empty name or the literal text "null" shows as "player" plus the enemy's sequence,
        // for example "player42".
        if (String.IsNullOrEmpty(pEnemy.pUserInfo.strName) || pEnemy.pUserInfo.strName == "null")
            EditUILabelText("txt_enemy_name", "player" + pEnemy.lUserSeq);
        else
            EditUILabelText("txt_enemy_name", pEnemy.pUserInfo.strName);
        CItemControl	pItemControl	= (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEmblem	pEmblem	= pItemControl.GetEmblem(pEnemy.pUserInfo.iEmblem);
        EditUISprite("image_name02_emblem", pEmblem.strIcon);
		// Whether the arena rank image or the team grade image is shown depends on the local
		// user's bNewArena flag, not the enemy's.
		EditUISprite("image_name02_class", CSingleton<CClient>.Instance.pUser.pUserInfo.bNewArena ? CDefine.GetArenaRank((byte)pEnemy.pUserInfo.eArenaRank) : pEnemyTeam.GetTeamGradeImage(pEnemy.pUserInfo));
	}




    // 별 궤적용 가리개 터치 UI
    public void CreateTouchUI(int iIndex)
    {
        // The unit index becomes the suffix of every dynamic UI name, so markers for different
        // monsters never share names.
        string strIndex = iIndex.ToString();

        // The prefab is instantiated only when no marker with this suffix exists yet; the button
        // bindings below are applied in both cases.
        if (GetUI("click_monster_ui_set(Clone)" + strIndex) == null)
        {
            GameObject pMovingUI = (GameObject)(UnityEngine.Object)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/click_monster_ui_set"));
            AddDynamicUI(pMovingUI.transform, "Anchor", strIndex);
        }

        EditButtonLinkScript("Btt_click_monster" + strIndex, this, UIButtonMessage.Trigger.OnPress);
        EditButtonLinkFunction("Btt_click_monster" + strIndex, "EH_btn_ClickMonster", UIButtonMessage.Trigger.OnPress);
        // The button is bound on press rather than click; its data holds the unit index, and its
        // second data holds the unscaled time of creation.
        SetUIData("Btt_click_monster" + strIndex, iIndex, UIButtonMessage.Trigger.OnPress);
        SetUIData2("Btt_click_monster" + strIndex, Time.unscaledTime, UIButtonMessage.Trigger.OnPress);

        m_lstTouchUI.Add(iIndex);

        // Positions the new marker at once instead of waiting for the next update.
        UpdateTouchUI();
    }
    public void RemoveTouchUI(int iIndex)
    {
        string strIndex = iIndex.ToString();

        // List.Remove drops only the first matching entry from m_lstTouchUI.
        RemoveDynamicUI("click_monster_ui_set(Clone)" + strIndex);
        m_lstTouchUI.Remove(iIndex);
    }
    public void RemoveAllTouchUI()
    {
        // Every tracked marker is destroyed before the list is cleared, so no dynamic UI is left
        // without an entry.
        for (int i = 0; i < m_lstTouchUI.Count; ++i)
        {
            string strIndex = m_lstTouchUI[i].ToString();
            RemoveDynamicUI("click_monster_ui_set(Clone)" + strIndex);
        }
        m_lstTouchUI.Clear();
    }
    void UpdateTouchUI()
    {
        // With no markers the camera and unit managers are not fetched at all.
        if (m_lstTouchUI.Count == 0)
            return;

        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        for (int i = 0; i < m_lstTouchUI.Count; ++i)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pUnit = pUnitManager.GetUnit(m_lstTouchUI[i]);
            // A marker whose unit no longer exists is not moved, but it stays in m_lstTouchUI
            // until removed.
            if (pUnit != null)
            {
                string strIndex = m_lstTouchUI[i].ToString();
                Vector3 v3TouchPosition = Vector3.zero;
                // Convert3Dto2D writes the screen-space result into v3TouchPosition through the
                // ref parameter, and that value becomes the marker's local position.
                pCameraManager.Convert3Dto2D(pUnit.pMove.vPosition, ref v3TouchPosition);
                SetLocalPosition("click_monster_ui_set(Clone)" + strIndex, v3TouchPosition);
            }
        }
    }
    void EH_btn_ClickMonster(object data)
    {
        // Presses closer than 0.1 seconds of scaled game time to the previous accepted one are
        // ignored; the timestamp is updated before the data check, so a press with no data still
        // starts a new window.
        if (m_fPressClickMonster + 0.1f > Time.time)
            return;

        m_fPressClickMonster = Time.time;

        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        int iTargetMonsterIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pMonster = pUnitManager.GetUnit(iTargetMonsterIndex);
        if (pMonster != null)
        {
            // The call passes zero damage with the user unit as attacker, then four direct-damage
            // triggers of 100 each follow at Time.time plus 0, 0.02, 0.04 and 0.06 seconds.
            pUnitManager.DamageProcess(pUnitManager.GetUserUnit(), pMonster, pMonster.pMove.vPosition, (ScottGarland.BigInteger)0, true, CCollisionProcess.e_CollisionPart.BODY, 0.0f, 0.0f, 0, 0, 1f);

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            for (int i = 0; i < 4; ++i)
                pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + i * 0.02f, 0.0f, pUnitManager.GetUserUnit().iIndex, pMonster.iIndex, (ScottGarland.BigInteger)100, pMonster.pMove.vPosition));
        }
    }
	/// <summary>
	/// Returns the last auto-fire aim point.
	/// </summary>
	public Vector3 GetAutoTarget()
	{
        // The stored height is capped at 0.7 and written back, so a target at y 1.2 is returned as
        // y 0.7 and stays clamped.
        if (m_v3AutoTarget.y > 0.7f)
            m_v3AutoTarget.y = 0.7f;

		return m_v3AutoTarget;
	}
    public void SetAutoTarget(Vector3 v3Target)
    {
        m_v3AutoTarget = v3Target;
    }
	/// <summary>
	/// Refreshes the auto-fire target for the unit with the given index, keeping the previous
	/// monster while it can still be attacked.
	/// </summary>
	public void UpdateAutoFire(int iIndex)
	{
        // Aiming runs only while playing and not when the next state is the boss entrance.
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;
        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
            return;

        CUnitManager	pUnitManager	= (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pMyUnit = pUnitManager.GetUnit(iIndex);
        if (pMyUnit == null)
            return;

        // Only range and mage attack types auto-fire; other units leave the current target
        // untouched.
        if (pMyUnit.sCharacterInfo.eAttackType != stCardInfo.e_AttackType.range && pMyUnit.sCharacterInfo.eAttackType != stCardInfo.e_AttackType.mage)
            return;

        CUnit pTarget = pUnitManager.GetUnit(m_iAutoFireMonsterIndex);
        // When the remembered monster can no longer be attacked, the nearest enemy is searched,
        // and a missing, info-less or dead result clears the target.
        if (!pUnitManager.AttackAble(pMyUnit, pTarget, true, true))
        {
            pTarget = pUnitManager.AutoFireSearchToNearestEnemy(pMyUnit, false, true);

            if (pTarget == null)
            {
                ResetAutoFire();
                return;
            }
            if (pTarget.pUnitInfo == null)
            {
                ResetAutoFire();
                return;
            }
            if (pTarget.pUnitInfo.bDied)
            {
                ResetAutoFire();
                return;
            }
        }
        else
        {
            // A monster that can still be attacked is dropped if it has its self-destruct count
            // set.
            if (pTarget != null && pTarget.eUnitType == CUnit.e_UnitType.monster && pTarget.pMonsterInfo != null && pTarget.pMonsterInfo.bSelfDestructCount)
            {
                ResetAutoFire();
                return;
            }
        }
        // Both the aim point and the target index are stored so the next update can test the same
        // monster again.
        m_v3AutoTarget = pTarget.pMove.vPosition;
        m_iAutoFireMonsterIndex = pTarget.iIndex;
	}
    public void ResetAutoFire()
    {
        // A zero vector and index 0 are the cleared state that the next UpdateAutoFire starts
        // from.
        m_v3AutoTarget = Vector3.zero;
        m_iAutoFireMonsterIndex = 0;
    }
	public void EscProcess()
	{
        bool bEscape = false;
        // Child UIs get the escape key first, and the loop stops at the first one whose Escape
        // returns true.
        foreach (CChildUI cChildUI in m_dicChildUI.Values)
        {
            bEscape = cChildUI.Escape();
            if (bEscape)
                break;
        }
        if (bEscape)
            return;

		// If no escape process is pending, the gameplay handling below runs; otherwise only the
		// time scale is restored from the option speed.
		if (!ExistProcessEscape())
		{
			GamePlayEscProcess();
		}
		else
        {
            COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            Time.timeScale = pOptionControl.GetGameSpeed();
        }
	}

	public void GamePlayEscProcess()
	{
        // Escape is ignored until bLoadingPanel is true, outside the init, intro and playing
        // states, and when the result state is next.
        if (CSingletonMono<CGamePlay>.Instance.bLoadingPanel == false)
            return;
		if( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INIT &&
			CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INTRO &&
			CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING )
			return;
		if( CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT )
			return;


		// An open popup is closed in the order give-up, stop, quit, and only the first one found
		// is closed per key press.
		if(IsExistPopUIName("popup_giveup_Panel(Clone)"))
		{
			EH_btn_Close_GiveUpPanel();
			return;
		}

		if(IsExistPopUIName("popup_stop_Panel(Clone)"))
		{
			EH_btn_Close_StopPanel();
			return;
		}
		
		if(IsExistPopUIName("popup_quit_Panel(Clone)"))
		{
			RemoveQuitPanel();
			return ;
		}			




		if( !ExistProcessEscape() )
		{
			CMapManager	pMapManager	= (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
			// Rotation maps save the file and open the quit panel; every other map type opens the
			// give-up panel.
			if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
			{
				CSingleton<CFileControl>.Instance.SaveFile(false);
				OpenQuit();
			}
			else
			{
				OpenGiveUp();
			}
		}
	}

	void EH_btn_ClickTeam( object data )
	{
        // The team menu does nothing during or just before the result phase, or when team 0 has at
        // most one character.
        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;
        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;        

		CUser pUser = CSingleton<CClient>.Instance.pUser;
		cTeamInfo pTeam = pUser.pUserInfo.GetTeam(0);
		if ( 1 >= pTeam.CharacterCount() )
            return;

		// A hidden first team button means the menu is collapsed, so this press expands it;
		// otherwise the press is a choice from the open menu.
		if ( !GetActiveUI("Btt_team_1") )
		{
			CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			// 팀 버튼이 안 열려 있을 때 - 팀 버튼을 연다
			CUnitManager pUnitManager = (CUnitManager)Manager( CManager.EManagerID.MI_UNIT_MANAGER );
			byte count = 0;
			foreach( byte key in pTeam.dicTeamCharacter.Keys )
			{
				// The slot of the character the user is playing is stored on Btt_team_0, and every
				// other slot takes the next button from 1 upward, in the dictionary's key order.
				if ( pUnitManager.GetUserUnit().sCharacterInfo.iIndex == pTeam.dicTeamCharacter[key].iCharacterIndex )
				{
					// 선택된 캐릭터의 팀 슬롯 //
					SetUIData("Btt_team_" + 0, key, UIButtonMessage.Trigger.OnClick);
				}
				else
				{
					++count;
					stCharacterInfo pCharacter = pCharacterControl.GetCharacterInfo(pTeam.dicTeamCharacter[key].iCharacterIndex);
					CUnit pUnit = pUnitManager.GetUnit(pTeam.GetUnitIndex(key));
					EditUISprite("team_sprite" + (count), pUnit.sSkin.strIcon);

					// 분산을 위한 애니메이션 //
					Vector3 v3Pos = GetLocalPosition("Btt_team_" + (count));
					// Each button is placed on Btt_team_0 and animated back to its own saved
					// position over 0.2 seconds, so the buttons fan out from the main button.
					SetLocalPosition("Btt_team_" + (count), GetLocalPosition("Btt_team_0"));
					AddMovingUI("Btt_team_" + (count), 0.0f, 0.2f, CUI.E_MOVING_UI_POSITION.E_TARGET, v3Pos);

					// A dead teammate's button is shown but disabled.
					bool bDied = pUnit.pUnitInfo.bDied;
					SetUIButtonEnabled("Btt_team_" + (count), !bDied);


					SetUIData("Btt_team_" + (count), key, UIButtonMessage.Trigger.OnClick);
				}
			}
			// Buttons after the last filled one are hidden; a team of three fills buttons 1 and 2
			// and hides 3 and 4.
			for ( int i = count + 1; i < 5; ++i )
				ActiveUI("Btt_team_" + (i), false);
		}
        else if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
        {
            // The slot key stored on the pressed button decides which teammate ClickTeam selects.
            byte btSlotUnit = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
            ClickTeam(btSlotUnit);
        }
	}
    /// <summary>
    /// Makes the teammate in the given team 0 slot the controlled unit and shows its icon on the
    /// main team button; returns false if no living unit is found.
    /// </summary>
    public bool ClickTeam(byte btSlotUnit)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUser pUser = CSingleton<CClient>.Instance.pUser;
        cTeamInfo pTeams = pUser.pUserInfo.GetTeam(0);

        // iUnitIndex stays 0 when no slot matches btSlotUnit, and the lookup of unit 0 then
        // decides the outcome.
        int iUnitIndex = 0;
        foreach (byte key in pTeams.dicTeamCharacter.Keys)
        {
            if (key == btSlotUnit)
            {
                iUnitIndex = pTeams.GetUnitIndex(key);
                break;
            }
        }
        // The menu is collapsed before any check, so it closes even when the switch fails.
        for (int i = 1; i < 5; ++i)
            ActiveUI("Btt_team_" + (i), false);

        CUnit pUnit = pUnitManager.GetUnit(iUnitIndex);
		if(pUnit == null)
			return false;

		// A unit that is dead or has no HP is not selected and the method returns false.
		if (pUnit.pUnitInfo.bDied || pUnit.pUnitInfo.biHP <= 0)
		{
			CPlayerSkill	pResurrection1	= pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute);
			
			if(pResurrection1 != null)
			{
				bool bSuccess = false;
				if( bSuccess == false )
					return false;

			}
			else
			{
				return false;
			}
		}

		// The main button's sprite is updated only after the selection, so it always shows the
		// unit just chosen.
		pUnitManager.Set3v3SelectUnit(pUnit.iIndex);

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

		// 사료가리기 때문에 찾아와야한다. //
        stCharacterInfo pCharacter = pCharacterControl.GetCharacterInfo(pUnit.iCharacterIndex);
        EditUISprite("team_sprite0", pUnit.sSkin.strIcon);


		return true;
    }

    // 팀캐릭터 스와핑, 스와핑 캐릭터를 선두로
    void EH_btn_SelectTeam(object data)
    {
        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;
        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        byte btSlotUnit = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        SelectTeam(btSlotUnit);
    }
    /// <summary>
    /// Swaps the character in btSlotUnit with the one in slot 0 and makes its unit the one the user
    /// controls; returns false if that unit is dead or has no HP.
    /// </summary>
    public bool SelectTeam(byte btSlotUnit)
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUser pUser = CSingleton<CClient>.Instance.pUser;
        // The pvp team is used unless the map is a tournament, which uses the tournament team.
        cTeamInfo pTeams = pUser.pUserInfo.GetTeam(e_TeamType.pvp);
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.tournament)
            pTeams = pUser.pUserInfo.GetTeam(e_TeamType.tournament);

        int iMainSlotCharacterIndex = 0;
        int iSwitchSlotCharacterIndex = 0;
        // One pass finds the character index of slot 0 and of the chosen slot; either stays 0 if
        // its slot is missing.
        foreach (byte key in pTeams.dicTeamCharacter.Keys)
        {
            if (key == 0)
            {
                iMainSlotCharacterIndex = pTeams.dicTeamCharacter[key].iCharacterIndex;
            }
            if (key == btSlotUnit)
            {
                iSwitchSlotCharacterIndex = pTeams.dicTeamCharacter[key].iCharacterIndex;
            }
        }
        CUnit pUnit = pUnitManager.GetUnit(pTeams.GetUnitIndexAtCharacter(iSwitchSlotCharacterIndex));
        if (pUnit.pUnitInfo.bDied || pUnit.pUnitInfo.biHP <= 0)
            return false;

        // 유닛번호가 팀정보와 매치되지 않음으로, 팀정보의 증감연산이 이루어져야한다.
        pTeams.RemoveTeamSlot(0);
        // Both slots are removed before either is added back, so the two entries are rebuilt with
        // swapped contents.
        pTeams.RemoveTeamSlot(btSlotUnit);

        cTeamCharacter pTemp = new cTeamCharacter();
        pTemp.btSlot = 0;
        pTemp.iCharacterIndex = iSwitchSlotCharacterIndex;
        pTemp.iUnitIndex = pUnit.iIndex;
        pTeams.AddTeamCharacter(pTemp);

        pTemp = new cTeamCharacter();
        pTemp.btSlot = btSlotUnit;
        pTemp.iCharacterIndex = iMainSlotCharacterIndex;
        // The user unit index is read before Set3v3SelectUnit runs; if slot 2 held character B
        // with unit 7 and the user unit was 3, slot 0 becomes B with unit 7 and slot 2 becomes the
        // old main character with unit 3.
        pTemp.iUnitIndex = pUnitManager.GetUserUnit().iIndex;
        pTeams.AddTeamCharacter(pTemp);
        pUnitManager.Set3v3SelectUnit(pUnit.iIndex);

        // 교체 후 조이스틱을 비활성화 시킨다.
        SetJoystick(false);

        // Every team unit's HP bar label is refreshed after the swap.
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        foreach (byte key in pTeams.dicTeamCharacter.Keys)
        {
            pUnit = pUnitManager.GetUnit(pTeams.GetUnitIndex(key));
            pUIManager.UpdateHPBarLabel(pUnit, pUnit.pUnitInfo.biHP);
        }
        return true;
    }


    // 포기창 닫기 - 무슨 UI든 이걸 사용한다. 조심할 것
    void EH_btn_Close_GiveUpPanel()
    {
        // Used to close the give-up popup from several paths; the game speed returns to the option
        // setting rather than to 1.
        COptionControl	pOptionControl	= (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        Time.timeScale = pOptionControl.GetGameSpeed();
        RemovePopupUI("popup_giveup_Panel");
    }
    public void EH_btn_Pause()
    {
        // The give-up popup opens only in the init, intro or playing states, not before the
        // result, and not once the round is won or lost.
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INIT &&
            CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INTRO &&
            CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;
        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;
		if (CSingleton<CClient>.Instance.pGameMode.bWin || CSingleton<CClient>.Instance.pGameMode.bLose)
			return;

		OpenGiveUp();
	}

	// 2배 속도 창 이벤트
	void EH_btn_CheckGameSpeed()
	{
		CUserInfo	pUserInfo	= CSingleton<CClient>.Instance.pUser.pUserInfo;

		// Each package counts as active only if it is present with a value above zero.
		bool bFlagPackage = pUserInfo.dicBuyPackageDayItem.ContainsKey(e_BuyPackageType.SpeedX2) && pUserInfo.dicBuyPackageDayItem[e_BuyPackageType.SpeedX2] > 0;
		bool bFlagPackage2 = pUserInfo.dicBuyPackageDayItem.ContainsKey(e_BuyPackageType.SpeedX3) && pUserInfo.dicBuyPackageDayItem[e_BuyPackageType.SpeedX3] > 0;
		bool bFlagPackage3 = pUserInfo.dicBuyPackageDayItem.ContainsKey(e_BuyPackageType.SpeedX5) && pUserInfo.dicBuyPackageDayItem[e_BuyPackageType.SpeedX5] > 0;

		// With all four ad time counters at zero or below and no speed package, the press goes to
		// the purchase screen and the speed is not changed.
		if(pUserInfo.LimitAdTime3() <= 0 && pUserInfo.LimitAdTime5() <= 0 && pUserInfo.LimitAdTime2() <= 0 && pUserInfo.LimitAdTime4() <= 0 &&
			!bFlagPackage && !bFlagPackage2 && !bFlagPackage3)
		{
			EH_btn_GoBuyPoint();
			return;
		}

        COptionControl	pOptionControl	= (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The speed flag is toggled, saved to the account, and applied to Time.timeScale after the
        // play time is updated.
        pOptionControl.bGameSpeed = !pOptionControl.bGameSpeed ? true : false;
        CSingleton<CFileControl>.Instance.SaveAccount();
        UpdatePlayTime(true);
        Time.timeScale = pOptionControl.GetGameSpeed();
	}

	// 포기 클릭시 포기 확인창 오픈
	void OpenGiveUp()
	{
        // The panel opens only when no give-up, stop, screenshot or reload popup exists, so
        // repeated presses cannot stack popups.
        if ((UnityEngine.Object)GetUI("popup_giveup_Panel(Clone)OpenGiveUp") == null &&
            (UnityEngine.Object)GetUI("popup_stop_Panel(Clone)stop") == null &&
            (UnityEngine.Object)GetUI("popup_ScreenShot(Clone)") == null &&
            (UnityEngine.Object)GetUI("popup_set_reload02(Clone)") == null)
        {
            GameObject pPanel = (GameObject)(UnityEngine.Object)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_giveup_Panel"));
		    // The suffix is appended to every child name, so the buttons are registered as
		    // "Btt_giveup_okOpenGiveUp" and "Btt_giveup_cancelOpenGiveUp".
		    string strFlag = "OpenGiveUp";
		    AddDynamicUI(pPanel.transform, "Anchor", strFlag);
		    AddPopupUI("popup_giveup_Panel(Clone)" + strFlag);
		    EditButtonLinkScript("Btt_giveup_ok" + strFlag, this, UIButtonMessage.Trigger.OnClick);
		    EditButtonLinkFunction("Btt_giveup_ok" + strFlag, "EH_btn_GiveUp_OK", UIButtonMessage.Trigger.OnClick);
		    EditButtonLinkScript("Btt_giveup_cancel" + strFlag, this, UIButtonMessage.Trigger.OnClick);
		    EditButtonLinkFunction("Btt_giveup_cancel" + strFlag, "EH_btn_Close_GiveUpPanel", UIButtonMessage.Trigger.OnClick);

            // Setting the time scale to 0 freezes the game until a close handler restores it.
            Time.timeScale = 0.0f;
        }
	}
	void EH_btn_GiveUp_OK()
	{
		// The state moves to none right away, and the time scale is reset to 1 before cleanup.
		CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_NONE);
		CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f, true);

		CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();

		Time.timeScale = 1.0f;
        CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);

        // The user with sequence long.MaxValue is removed on every map type before the
        // map-specific cleanup.
        pUserControl.RemoveUser(long.MaxValue);

        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.pvp)
        {
            // The pvp team is copied into the global team info before RequestPvpStart is sent with
            // ResponsePvpExit as its callback.
            CSingleton<CGlobalUI>.Instance.pPVPTeamInfo.Reset();
            CSingleton<CGlobalUI>.Instance.pPVPTeamInfo.Copy(CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pvp));

            CSingletonMono<PvpRankManager>.newInstance.RequestPvpStart(CSingleton<CGlobalUI>.Instance.pPVPTeamInfo, true, CSingletonMono<PvpRankManager>.newInstance.ResponsePvpExit);

            pUserControl.RemoveUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
            pUserControl.RemoveUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);

            // The enemy sequences and the pvp key are zeroed after the users are removed, so the
            // next match starts without them.
            CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq  = 0;
            CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq = 0;
            CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.iPvpKey = 0;

            CSingletonMono<PvpRankManager>.newInstance.RequestPvpInfo(30005);
            CSingleton<CFileControl>.Instance.SaveFile(false);
        }
        else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos)
        {
            pUserControl.RemoveUser(CSingleton<CClient>.Instance.pGameMode.lChaos3v3UserSeq);
            pUserControl.RemoveUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq);

            CSingleton<CClient>.Instance.pGameMode.lChaos3v3UserSeq = 0;
            CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq = 0;
            CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iPvpKey = 0;

            CSingletonMono<ChaosRankManager>.newInstance.RequestChaosInfo(30005);
            CSingleton<CFileControl>.Instance.SaveFile(false);
        }
        else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            CUserInfo pMyUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            for (int i = 0; i < pMyUserInfo.lstGuildRaidUserSeq.Count; i++)
            {
                cFriend f = (cFriend)pMyUserInfo.pGuild.GetFriend(pMyUserInfo.lstGuildRaidUserSeq[i]);
                if (f == null)
                    continue;
                // The stored sequence is reduced modulo 1,000,000,000 before removal;
                // 1234567890123 becomes 567890123.
                long userSeq = f.lUserSeq % 1000000000L;
                pUserControl.RemoveUser(userSeq);
            }
        }
		else if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_war)
		{
			pUserControl.RemoveUser(CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq);
			CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq = 0;

			// Guild war saved mastery is recovered before the guild war info for the selected
			// guild team slot is requested again.
			CSingletonMono<GuildManager>.newInstance.RecoverSaveGWarMastery();

			CSingletonMono<GuildManager>.newInstance.RequestGuildWarInfo(CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot, true, false);
		}
        else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
        {
            CSingleton<CClient>.Instance.pUser.eFriendType = CUser.e_FriendType.none;
        }

        // Every map type ends by going back to the main screen.
        EH_btn_PlayGoMain();
	}

	// 일시 정지
	public void EH_btn_Stop()
	{
        OpenStop();
	}
	public void OpenStop()
	{
        // Uses the same state, result and win or lose checks as EH_btn_Pause, so both popups open
        // under the same conditions.
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INIT &&
            CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_INTRO &&
            CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;
        if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            return;

        if (CSingleton<CClient>.Instance.pGameMode.bWin || CSingleton<CClient>.Instance.pGameMode.bLose)
            return;

        if ((UnityEngine.Object)GetUI("popup_giveup_Panel(Clone)OpenGiveUp") == null &&
            (UnityEngine.Object)GetUI("popup_stop_Panel(Clone)stop") == null &&
            (UnityEngine.Object)GetUI("popup_ScreenShot(Clone)") == null &&
            (UnityEngine.Object)GetUI("popup_set_reload02(Clone)") == null)
        {
            GameObject pPanel = (GameObject)(UnityEngine.Object)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_stop_Panel"));
            // With the "stop" suffix the panel is registered as "popup_stop_Panel(Clone)stop", the
            // name checked by OpenGiveUp and this method.
            string strFlag = "stop";
            AddDynamicUI(pPanel.transform, "Anchor", strFlag);
            AddPopupUI("popup_stop_Panel(Clone)" + strFlag);
            EditButtonLinkScript("Btt_stop_ok" + strFlag, this, UIButtonMessage.Trigger.OnClick);
            // The OK and close buttons both call the same handler, which resumes at the option
            // speed.
            EditButtonLinkFunction("Btt_stop_ok" + strFlag, "EH_btn_Close_StopPanel", UIButtonMessage.Trigger.OnClick);
            EditButtonLinkScript("Btt_stop_close" + strFlag, this, UIButtonMessage.Trigger.OnClick);
            EditButtonLinkFunction("Btt_stop_close" + strFlag, "EH_btn_Close_StopPanel", UIButtonMessage.Trigger.OnClick);
			EditButtonLinkScript("Btt_stop_Community" + strFlag, this, UIButtonMessage.Trigger.OnClick);
			EditButtonLinkFunction("Btt_stop_Community" + strFlag, "EH_btn_Notice_Open", UIButtonMessage.Trigger.OnClick);

            Time.timeScale = 0.0f;
			// The pause content is shown only after the game has been frozen.
			CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.User_Pause);
        }
	}
	void EH_btn_Close_StopPanel()
	{
		// Resumes at the option game speed instead of 1 before the stop popup is removed.
		COptionControl	pOptionControl	= (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		Time.timeScale = pOptionControl.GetGameSpeed();
		RemovePopupUI("popup_stop_Panel");
	}
}
