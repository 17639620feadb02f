/*
 * Refreshes the play screen's notification marks and hint buttons, and runs an automatic equipment
 * upgrade loop. RefreshNewMark is throttled by m_fNewMarkUpdateTime; on rotation maps it toggles
 * mail, shop, guild, training and hunter-hint widgets, and on other maps it opens a deal popup.
 * PossibleUpgradeItemUI picks the first character with an upgradable or smeltable part and, if
 * package key 805 is owned, starts equip_upgrade through m_crtEquipUp. That coroutine applies one
 * upgrade and calls DispUpgradeEffect, whose timed cleanup calls PossibleUpgradeItemUI again, so
 * upgrades repeat until none is possible. PossibleUpgradeSkillUI, PossibleGachaUI and
 * DisplayTeamMatch fill their own buttons and team slots.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public partial class CGamePlayUI : CUI {
        /// <summary>
        /// Only runs when the throttle time has passed or bForce is true. For example, a call at
        /// t=10.0 sets the next allowed time to 10.1, and a rotation map pushes it to 11.0.
        /// </summary>
        public void	RefreshNewMark(bool bForce = false) {
		if (m_fNewMarkUpdateTime < Time.unscaledTime || bForce == true) {
			m_fNewMarkUpdateTime = Time.unscaledTime + 0.1f;

			CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
			if(pMap.sMapInfo.eType == stMapInfo.e_Type.rotation) {
				// Rotation maps widen the gap to one second. The time is stored before the early
				// return below, so a call while the base UI is hidden still waits out the full
				// second.
				m_fNewMarkUpdateTime = Time.unscaledTime + 1.0f;

				if(GetActiveUI("play_base_set(Clone)") == false)
					return;

				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

				// Each mark is toggled only while its parent object is active. The mail count
				// label below is written whatever the parent state is.
				if(GetParentActiveUI("new_mark_mission") == true)
					ActiveUI("new_mark_mission", (pUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.all) != 0));

				int count = pUserInfo.GetMail().Count;
				if(GetParentActiveUI("mail_num_set") == true)
					ActiveUI("mail_num_set", (count != 0));
				EditUILabelText("txt_mail_num", InsertComma(count.ToString()));

				if(GetParentActiveUI("new_mark_mail_set") == true)
					ActiveUI("new_mark_mail_set", pUserInfo.CheckNewMail());

				if(GetParentActiveUI("new_mark_shop_main") == true)
					ActiveUI("new_mark_shop_main", pUserInfo.IsSummonFree("equip") == true);
				if(GetParentActiveUI("new_mark_collection") == true)
					ActiveUI("new_mark_collection", pUserInfo.IsSummonFree("relric") == true);
				if(GetParentActiveUI("new_mark_friend_set") == true)
					ActiveUI("new_mark_friend_set", pUserInfo.CheckFriendNewMark());

				COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
				// The ruby mark lights when either enabled option's condition holds: the ad alarm
				// with LimitAdTime at or below zero, or the ad speed option with LimitAdTime4 at
				// or below 2700.
				bool bNewRubyAlram = (pOptionControl.bSortAdsAlarm == true && pUserInfo.LimitAdTime() <= 0) || (pOptionControl.bSortAdsSpeed == true && pUserInfo.LimitAdTime4() <= 2700);
				if(GetParentActiveUI("new_mark_ruby") == true)
					ActiveUI("new_mark_ruby", bNewRubyAlram);

				CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
				stMapInfo ink1 = mapControl.GetMapInfo(1260101);
				int iKey1 = 0;
				// Remaining tries are the map's allowed count minus today's tries for its day
				// type, clamped at zero. For example, 3 allowed and 5 used gives -2, which becomes
				// 0. Both counts are only read inside the guild block.
				iKey1 += ink1.btTryCount - mapControl.GetDayTypeTryCount(ink1.eType);
				if(iKey1 < 0)
					iKey1 = 0;
				stMapInfo ink2 = mapControl.GetMapInfo(1110001);
				int iKey2 = 0;
				iKey2 += ink2.btTryCount - mapControl.GetDayTypeTryCount(ink2.eType);
				if(iKey2 < 0)
					iKey2 = 0;

				// bGuildChat gathers every guild condition that lights the guild mark. bCoop
				// records whether eCoopCheck changed, so the change can be saved once after the
				// block.
				bool bGuildChat = false;
				bool bCoop = false;
				if(pUserInfo.pGuild != null) {
					// GWAR
					if(pUserInfo.pGuild.pGWar != null) {
						cGuild.cTeamGWar pTeamInfo = pUserInfo.pGuild.pGWar.GetTeamGWar(pUserInfo.pGuild.lGuildSeq , CSingleton<CClient>.Instance.pUser.lUserSeq);
						cGuild.cTeamGWar pEnemyTeamInfo = null;
						if(pTeamInfo != null)
							pEnemyTeamInfo = pTeamInfo.pEnemyTeamGWar;

						// The guild war condition needs useWarcount below 2, the war phase, an
						// unfinished master match, and at least five members on both this team and
						// its enemy.
						if(CSingleton<CGlobalUI>.Instance.useWarcount < 2 && pUserInfo.pGuild.pGWar.eProcess == cGuild.cGWar.e_Process.war) {
							if( pTeamInfo != null && pTeamInfo.bMasterMatch == true && pTeamInfo.bResult == false && pTeamInfo.GuildWarUserSeqGetCount() >= 5 && pEnemyTeamInfo != null && pEnemyTeamInfo.GuildWarUserSeqGetCount() >= 5) {
								bGuildChat = true;
							}
						}
					}
					
					// GCOOP
					if(pUserInfo.pGuild.pGCoop != null) {
						// eCoopCheck moves between two states. Outside the war phase it resets to
						// newseason. In the war phase with pvp count left, newseason moves to
						// alram. Each change sets bCoop.
						if(pUserInfo.eCoopCheck != e_CoopCheckType.newseason && pUserInfo.pGuild.pGCoop.eProcess != cGuild.cGCoop.e_Process.war) {
							pUserInfo.eCoopCheck = e_CoopCheckType.newseason;
							bCoop = true;
						}

						if(pUserInfo.pGuild.pGCoop.iPvpCount > 0 && pUserInfo.pGuild.pGCoop.eProcess == cGuild.cGCoop.e_Process.war) {
							bGuildChat = true;
							if(pUserInfo.eCoopCheck == e_CoopCheckType.newseason) {
								pUserInfo.eCoopCheck = e_CoopCheckType.alram;
								bCoop = true;
							}
						}
					}

					// SKILL
					if(pUserInfo.pGuild.pGSkill != null) {
						TimeSpan refreshGap = pUserInfo.pGuild.pGSkill.dtResetDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();
						// A guild skill check is due when the guild's date key is newer than the
						// user's, or when the reset date is already past by server time. It is
						// then evaluated only if the user holds at least 50 cash.
						bool bCheckGuildSkill = pUserInfo.pGuild.pGSkill.iDateKey > pUserInfo.pGuild.pGSkill.iUserDateKey || refreshGap.TotalSeconds < 0;
						if(bCheckGuildSkill == true && pUserInfo.GetCash() >= 50) {
							CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
							for(int i = 0; i < pSkillControl.lstGuildSkillInfo.Count; i++) {
								cGuildSkillInfo pInfo = pSkillControl.lstGuildSkillInfo[i];
								if(pInfo == null)
									continue;
								// A skill the guild does not own counts as level 0, so the lookup
								// is for level 1. The first skill whose next level has level info
								// lights the mark and ends the loop.
								cGuild.cSkill pSkill = pUserInfo.pGuild.pGSkill.GetGuildSkill(pInfo.iIndex);
								int iLevel = 0;
								if(pSkill != null)
									iLevel = pSkill.iLevel;
								cGuildSkillLevelInfo pLevelInfo = pSkillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.need_contribute, iLevel + 1);
								// Skills of type skill_guildreliccount look up their next level
								// under the need_guildreliccontribute requirement instead of
								// need_contribute.
								if(pInfo.eType == cGuildSkillInfo.e_Type.skill_guildreliccount) {
                                    pLevelInfo = pSkillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.need_guildreliccontribute, iLevel + 1);
                                    if(pLevelInfo != null) {
										bGuildChat = true;
										break;
									}
								} else{
									if(pLevelInfo != null) {
										bGuildChat = true;
										break;
									}
								}
							}
						}
					}

					if((iKey1 > 0 && CSingleton<CGlobalUI>.Instance.bNewRaidClosed == false) || iKey2 > 0)
						bGuildChat = true;

					cFriend.e_GuildGrade eGrade = cFriend.e_GuildGrade.normal;
					cFriend pFriend = pUserInfo.pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
					if(pFriend != null) {
						eGrade = pFriend.eGuildGrade;
						// Masters and sub-masters also see the mark while join requests are
						// pending (btJoinCount above zero).
						if(pUserInfo.pGuild.btJoinCount > 0) {
							if(eGrade == cFriend.e_GuildGrade.master || eGrade == cFriend.e_GuildGrade.subMaster) {
								bGuildChat = true;
							}
						}
					}
				}
				// The changed coop state is written to the file only when this pass changed it.
				if(bCoop)
					CSingleton<CFileControl>.Instance.SaveFile();

				// These two widgets are toggled without the parent-active guard used for the other
				// marks.
				ActiveUI("Guild_coop_comment_set" , pUserInfo.eCoopCheck == e_CoopCheckType.alram);

				ActiveUI("new_mark_guildchat", (pUserInfo.pGuild != null && pUserInfo.pGuild.iNewChat > 0));
				if(GetParentActiveUI("new_mark_guild") == true)
					ActiveUI("new_mark_guild", pUserInfo.pGuild != null && bGuildChat);

				CCharacter first = pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
				if(first != null) {
					CPlayerSkill pSkill = first.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.azit1);
					if(pSkill != null) {
						// The azit1 skill is cast directly to the gold skill type so its
						// training-gold check can be read.
						CPlayerSkill_AzitGold pGoldSkill = (CPlayerSkill_AzitGold)pSkill;
						if(GetParentActiveUI("new_mark_training_set") == true)
							ActiveUI("new_mark_training_set", pGoldSkill.IsTrainingGoldFull());
					}
				}

				CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
				// The tutorials add up with iReturnCount. For example, a count of 2 runs the three
				// city, character and offline tutorials plus the dungeon one, and a count of 3
				// adds the arena one.
				if(pUserInfo.iReturnCount > 0) {
					pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_city);
					pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_character);
					pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_offline);
				}
				if(pUserInfo.iReturnCount > 1)
					pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_dungeon);
				if(pUserInfo.iReturnCount > 2)
					pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_arena);

				CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
				// Only the first matching branch is shown. For example, at stage 10 with character
				// 5 owned but character 3 missing, the second text appears with character 3's
				// icon. When nothing matches, the whole hint is hidden.
				if(pMap.GetStage() < 7 && pUserInfo.CheckCharacter(5) == false) {
					stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(5);
					ActiveUI("ui_exp_get_hunter", true);
					ActiveUI("txt_exp_get_hunter_1", true);
					ActiveUI("txt_exp_get_hunter_2", false);
					ActiveUI("txt_exp_get_hunter_3", false);
					ActiveUI("txt_exp_get_hunter_4", false);
					EditUISprite("ui_exp_get_hunter_image", sCharacterInfo.strIcon);
				}
				else if(pMap.GetStage() < 15 && pUserInfo.CheckCharacter(3) == false) {
					stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(3);
					ActiveUI("ui_exp_get_hunter", true);
					ActiveUI("txt_exp_get_hunter_1", false);
					ActiveUI("txt_exp_get_hunter_2", true);
					ActiveUI("txt_exp_get_hunter_3", false);
					ActiveUI("txt_exp_get_hunter_4", false);
					EditUISprite("ui_exp_get_hunter_image", sCharacterInfo.strIcon);
				}
				else if(pMap.GetStage() < 20 && pUserInfo.iReturnCount == 0) {
					ActiveUI("ui_exp_get_hunter", true);
					ActiveUI("txt_exp_get_hunter_1", false);
					ActiveUI("txt_exp_get_hunter_2", false);
					ActiveUI("txt_exp_get_hunter_3", false);
					ActiveUI("txt_exp_get_hunter_4", true);
					EditUISprite("ui_exp_get_hunter_image", "cha_cube_image127");
				}
				else if(pMap.GetStage() < 50 && pUserInfo.bGetGangDalf == false && pUserInfo.CheckCharacter(18) == false) {
					stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(18);
					ActiveUI("ui_exp_get_hunter", true);
					ActiveUI("txt_exp_get_hunter_1", false);
					ActiveUI("txt_exp_get_hunter_2", false);
					ActiveUI("txt_exp_get_hunter_3", true);
					ActiveUI("txt_exp_get_hunter_4", false);
					EditUISprite("ui_exp_get_hunter_image", sCharacterInfo.strIcon);
				}
				else {
					ActiveUI("ui_exp_get_hunter", false);
				}

				// This object is only switched on here and never switched off in this method.
				if(pMap.GetStage() >= 30 && pUserInfo.iReturnCount == 0)
					ActiveUI("image_tear_touch_back", true);
			}
			else {
				// On any map other than rotation, a deal popup opens unless the result set is on
				// screen. Guild raids use their own popup; other maps pass the selected map.
				CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
				if(pUIManager.pGamePlayUI.GetUI("demong_result_set(Clone)") == null) {
					if(pMap.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
						pUIManager.EH_btn_PopupDealGuildRaid(string.Empty);
					else
						pUIManager.EH_btn_PopupDeal(CSingleton<CClient>.Instance.pGameMode.iSelectMap , string.Empty);
				}
			}
		}
	}

	/// <summary>
	/// Waits fDelay first, then reads everything fresh, so the state is checked at the moment the
	/// upgrade runs. The coroutine stops without changes if the upgrade entry is missing, the part
	/// is at its max level for the tab, or materials run short.
	/// </summary>
	private IEnumerator equip_upgrade(float fDelay , int iCharacter , CItem.e_ItemPart eItemPart , CGlobalUI.e_EquipUpgradeTab eEquipUpgradeTab) {
		yield return new WaitForSeconds(fDelay);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		CCharacter.cItemUpgrade pItemUpgrade = pUserInfo.GetItemUpgrade(iCharacter, eItemPart);
		if(pItemUpgrade == null)
			yield break;

		bool bMaxLevel = false;

		// The upgrade tab compares sLevel with sMaxLevel and the smelt tab compares sSmeltLevel
		// with it. A level equal to the max counts as maxed.
		if(eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade)
			bMaxLevel = pItemUpgrade.sEquipInfo.sMaxLevel <= pItemUpgrade.sLevel;
		else
			bMaxLevel = pItemUpgrade.sEquipInfo.sMaxLevel <= pItemUpgrade.sSmeltLevel;

		if(bMaxLevel)
			yield break;	

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stEquipInfo sEquipInfo = pItemControl.GetEquipInfo(iCharacter, eItemPart);

		bool bNotEnough = false;
		int iMaterialCount = 0;
		if(eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade) {
			// The cost comes from the tab's cost string at the current level, and it is compared
			// with the owned count of that tab's material item.
			iMaterialCount = (int)pItemControl.GetMaterialCost(sEquipInfo.strCountUpgrade, pItemUpgrade.sLevel);
			bNotEnough = pUserInfo.GetItemCount(sEquipInfo.iMaterialUpgrade) < iMaterialCount;
		}
		else {
			iMaterialCount = (int)pItemControl.GetMaterialCost(sEquipInfo.strCountSmelt, pItemUpgrade.sSmeltLevel);

			bNotEnough = pUserInfo.GetItemCount(sEquipInfo.iMaterialSmelt) < iMaterialCount;
		}

		if(bNotEnough)
			yield break;

		// The level change is applied before the materials are used. Both use the index and cost
		// found above.
		if(eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade) {
			pUserInfo.SetItemUpgrade(iCharacter, pItemUpgrade.iIndex);
			pUserInfo.UseItem(sEquipInfo.iMaterialUpgrade, iMaterialCount);
		}
		else {
			pUserInfo.SetItemSmelt(iCharacter, pItemUpgrade.iIndex);
			pUserInfo.UseItem(sEquipInfo.iMaterialSmelt, iMaterialCount);
		}

		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");

		CSingleton<CGlobalUI>.Instance.SetMainUI(this);

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacter);
        CSingleton<CClient>.Instance.TrackEvent("EquipUp", sCharacterInfo.eCharacter.ToString(), eItemPart.ToString());

        CQuestControl.e_Action eQuestAction = CQuestControl.e_Action.levelupWeapon;
		// Parts outside the four listed cases keep the weapon action set above.
		switch(pItemUpgrade.sEquipInfo.eItemT_Part) {
			case CItem.e_ItemPart.weapon: eQuestAction = CQuestControl.e_Action.levelupWeapon; break;
			case CItem.e_ItemPart.armor: eQuestAction = CQuestControl.e_Action.levelupArmor; break;
			case CItem.e_ItemPart.glove: eQuestAction = CQuestControl.e_Action.levelupGlove; break;
			case CItem.e_ItemPart.shoes: eQuestAction = CQuestControl.e_Action.levelupShoes; break;
		}
		// Quest progress is recorded only for the upgrade tab, not for smelting.
		if(eEquipUpgradeTab == CGlobalUI.e_EquipUpgradeTab.upgrade) {
			pUserInfo.QuestProcess(eQuestAction, 1 , 0, iCharacter);
			pUserInfo.QuestProcess(CQuestControl.e_Action.levelupEquip, 1 , 0, iCharacter);
		}

		CChildUI pChildUI = GetChildUI(CChildUI.EChildID.character);
		if(pChildUI != null) {
			((CChildCharacterUI)pChildUI).ResetDisplay();
		}

		// Showing the effect also schedules its removal, and that removal runs the next upgrade
		// scan.
		DispUpgradeEffect(iCharacter, eItemPart, eEquipUpgradeTab);
	}

	/// <summary>
	/// Keeps a single upgrade effect on screen. A pending timed removal is stopped, any existing
	/// instance is removed, and a fresh prefab is added under Anchor with the "_game" suffix. Then
	/// a new 1.5 second removal is scheduled.
	/// </summary>
	private void DispUpgradeEffect(int iCharacter, CItem.e_ItemPart eItemPart, CGlobalUI.e_EquipUpgradeTab eEquipUpgradeTab) {
		// Stops an earlier timed removal so it cannot remove the effect created below too soon.
		// The name form works because the removal is started by name at the end of this method.
		StopCoroutine("DestroyEquipment_up_set");

		string strKey = "_game";

		if(GetUI(SbString("Equipment_up_set(Clone)", strKey)) != null)
			RemoveDynamicUI(SbString("Equipment_up_set(Clone)", strKey));

		GameObject pUP_EffectObj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/FX/Equipment_up_set"));
		AddDynamicUI(pUP_EffectObj.transform , "Anchor" , strKey);

		// The end button and black backdrop of the new instance are hidden, so the effect plays
		// without input.
		ActiveUI(SbString("Btt_Equipment_end" , strKey), false);
		ActiveUI(SbString("Back_black" , strKey), false);

		SetDispUpgradeEffect(iCharacter, eItemPart, eEquipUpgradeTab, strKey);

		StartCoroutine("DestroyEquipment_up_set" , 1.5f);
	}

	public IEnumerator DestroyEquipment_up_set(float fDelay) {
		yield return new WaitForSeconds(fDelay);
		RemoveEquipment_up_set();
	}

	/// <summary>
	/// Removes the effect and scans for the next part to upgrade, which continues the automatic
	/// upgrade loop.
	/// </summary>
	private void RemoveEquipment_up_set() {
		string strKey = "_game";
		RemoveDynamicUI(SbString("Equipment_up_set(Clone)", strKey));

		PossibleUpgradeItemUI();
	}

	/// <summary>
	/// Only runs on rotation and day_of_week maps. Characters are scanned in list order, skipping
	/// null entries and the azit character. The first character with a candidate part wins and ends
	/// the scan.
	/// </summary>
	public void PossibleUpgradeItemUI(float fDelay = 0.0f) {
		CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		if(pMap.sMapInfo.eType != stMapInfo.e_Type.rotation && pMap.sMapInfo.eType != stMapInfo.e_Type.day_of_week)
			return;
		
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		bool bVisible = false;

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		#region 캐릭터들 장비 강화 체크
		for(int i=0; i<pUserInfo.lstCharacter.Count; ++i)
		{
			CCharacter character = pUserInfo.lstCharacter[i];
			if (character == null)
				continue;

			if (character.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit) {
				continue;
			}

			stCharacterInfo sCharacterInfo = character.sCharacterInfo;
			if(!bVisible)
			{
				//장비 업그레이드 또는 용융하기
				{
					CGlobalUI.e_EquipUpgradeTab eEquipUpgradeTab = CGlobalUI.e_EquipUpgradeTab.upgrade;
					CItem.e_ItemPart eItemPart = CItem.e_ItemPart.none;

					if(eItemPart == CItem.e_ItemPart.none)
					{
						// Upgrades are searched before smelting. The smelt list is searched only
						// when no part of this character can be upgraded.
						List<stEquipInfo> lstEquipInfo = pItemControl.GetCharEquipList(sCharacterInfo.iIndex);
						for(int iEquip=0; iEquip<lstEquipInfo.Count; ++iEquip)
						{
							stEquipInfo equip = lstEquipInfo[iEquip];
							if(pItemControl.PossibleUpgradeItem(sCharacterInfo.iIndex, equip.eItemPart))
							{
								eEquipUpgradeTab = CGlobalUI.e_EquipUpgradeTab.upgrade;
								eItemPart = equip.eItemPart;
								break;
							}
						}
					}

					if(eItemPart == CItem.e_ItemPart.none)
					{
						List<stEquipInfo> lstEquipInfo = pItemControl.GetCharEquipList(sCharacterInfo.iIndex);
						for(int iEquip = 0; iEquip<lstEquipInfo.Count; ++iEquip)
						{
							stEquipInfo equip = lstEquipInfo[iEquip];
							if(pItemControl.PossibleSmeltItem(sCharacterInfo.iIndex, equip.eItemPart))
							{
								eEquipUpgradeTab = CGlobalUI.e_EquipUpgradeTab.smelt;
								eItemPart = equip.eItemPart;
								break;
							}
						}
					}

					bVisible = eItemPart != CItem.e_ItemPart.none;
					if(bVisible)
					{
						pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.Btt_euip_upgrade_set);
						// The button data always uses the use_part_weapon prefix with the
						// character index, whichever part was found.
						SetUIData("Btt_euip_upgrade_set", "use_part_weapon|" + character.iCharacterIndex);

						// Only one automatic upgrade coroutine runs at a time. A pending one is
						// cancelled before another may start.
						if(m_crtEquipUp != null)
							StopCoroutine(m_crtEquipUp);

						// The automatic upgrade starts only when key 805 in dicBuyPackageDayItem
						// is present with a value above zero.
						bool b_Buyed = pUserInfo.dicBuyPackageDayItem.ContainsKey(805) && pUserInfo.dicBuyPackageDayItem[805] > 0;
						if(b_Buyed == true) {
							m_crtEquipUp = StartCoroutine(equip_upgrade(0.5f, character.iCharacterIndex, eItemPart, eEquipUpgradeTab));
						}
						break;
					}
				}
			}
		}
		#endregion

		// The button's visibility is set only when simple tutorial 13 passes its check and the
		// button's own tutorial step is not being processed. Showing the button hides the matching
		// hint.
		if(pUserInfo.CheckSimpleTutorial(13)) {
			if(!pTutorialControl.CheckSimpleTutorialProcess(stSimpleTutorial.e_Type.Btt_euip_upgrade_set)) {
				if(GetParentActiveUI("Btt_euip_upgrade_set"))
					ActiveUI("Btt_euip_upgrade_set", bVisible);

				if(bVisible == true)
					ActiveUI("ui_exp_euip_upgrade", false);
			}
		}
	}

	/// <summary>
	/// Only runs on rotation maps. It scans positions 0 to 4 of team 0, and the first member with
	/// an upgradable skill fills the button data. Later members are skipped once bVisible is set.
	/// </summary>
	public void PossibleUpgradeSkillUI()
	{
		CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		if(pMap.sMapInfo.eType != stMapInfo.e_Type.rotation)
			return;
		
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		bool bVisible = false;

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		cTeamInfo pTeamInfo = pUserInfo.GetTeam(0);
		for(byte pos = 0; pos < 5; ++pos)
		{
			if(pTeamInfo.dicTeamCharacter.ContainsKey(pos) == false)
				continue;

			CCharacter character = pUserInfo.GetCharacter(pTeamInfo.dicTeamCharacter[pos].iCharacterIndex);
			if(character == null || bVisible == true)
				continue;

			// ret is treated as zero for no upgrade and is shifted into a group index. For
			// example, ret 6 gives (6-1)/4 = 1, and ret 1 to 4 gives 0.
			byte ret = pItemControl.PossibleUpgradeSkill(character);
			if(ret > 0)
				bVisible = true;
			if(bVisible)
			{
				pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.Btt_skill_upgrade_set);
				SetUIData("Btt_skill_upgrade_set", "use_skill|" + character.iCharacterIndex + "|" + ((ret - 1) / 4));
			}
		}

		if(pUserInfo.CheckSimpleTutorial(14)) {
			if(!pTutorialControl.CheckSimpleTutorialProcess(stSimpleTutorial.e_Type.Btt_skill_upgrade_set)) {
				if(GetParentActiveUI("Btt_skill_upgrade_set"))
					ActiveUI("Btt_skill_upgrade_set", bVisible);

				if(bVisible == true)
					ActiveUI("ui_exp_skill_upgrade", false);
			}
		}
	}

	/// <summary>
	/// Only runs on rotation maps. It looks for an owned item in two id ranges and points each
	/// gacha button at the first one found.
	/// </summary>
	public void PossibleGachaUI()
	{
		CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		if(pMap.sMapInfo.eType != stMapInfo.e_Type.rotation)
			return;
		
		CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		bool bVisible = false;

		for(int i = 420001; i <= 420007 ; ++i) {
			// bVisible is overwritten on each pass, so it ends false unless an owned item stopped
			// the loop.
			bVisible = pUserInfo.GetItemCount(i) > 0;
			if(bVisible) 
			{
				// Item ids map to gacha ids by offset. For example, 420003 gives 3003, and 430002
				// in the glove loop below gives 3102.
				SetUIData("Btt_equip_gacha_set", 3001 + i - 420001);
				SetUIData2("Btt_equip_gacha_set" , "all_weapon");
				break;
			}
		}

		bool bVisibleGlove = false;
		for(int i = 430001; i <= 430007 ; ++i) {
			bVisibleGlove = pUserInfo.GetItemCount(i) > 0;
			if(bVisibleGlove) 
			{
				SetUIData("Btt_equip_gacha02_set", 3101 + i - 430001);
				SetUIData2("Btt_equip_gacha02_set" , "all_glove");
				break;
			}
		}

		if(bVisible) 
		{
			pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.Btt_equip_gacha_set);
		}

		// The weapon gacha button follows the simple tutorial 15 gate, the same way the other hint
		// buttons do.
		if(pUserInfo.CheckSimpleTutorial(15) && !pTutorialControl.CheckSimpleTutorialProcess(stSimpleTutorial.e_Type.Btt_equip_gacha_set)) {
			if(GetParentActiveUI("Btt_equip_gacha_set"))
				ActiveUI("Btt_equip_gacha_set", bVisible);

			if(bVisible == true)
				ActiveUI("ui_exp_equip_gacha", false);
		}

		// The glove button appears only when the weapon button has nothing to show, so the two
		// never show together. This toggle does not depend on the tutorial gate.
		if(bVisible == true) {
			if(GetParentActiveUI("Btt_equip_gacha02_set")) {
				ActiveUI("Btt_equip_gacha02_set", false);
			}
		}
		else {
			if(GetParentActiveUI("Btt_equip_gacha02_set"))
				ActiveUI("Btt_equip_gacha02_set", bVisibleGlove);
		}
	}

	/// <summary>
	/// Fills the team match panel for the selected map. Chaos uses its team with 10 slots, guild
	/// war its team with 5, and any other map the pvp team with 5.
	/// </summary>
	private void DisplayTeamMatch() {
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

		e_TeamType eTeamType = e_TeamType.pvp;
		byte btMaxTeamCount = 5;

		if(sMapInfo.eType == stMapInfo.e_Type.chaos) {
			eTeamType = e_TeamType.chaos;
			btMaxTeamCount = 10;
		}
		else if(sMapInfo.eType == stMapInfo.e_Type.guild_war) {
			eTeamType = e_TeamType.guild_war;
			btMaxTeamCount = 5;
		}

		cTeamInfo pTeamInfo = pUserInfo.GetTeam(eTeamType);

		#region 포메이션 형태 UI 만들기
		
		// Stats are reset for the shown team before the slots and power are read, and reset again
		// with e_TeamType.none at the end.
		pUserInfo.ResetStatsPoint(false, false, eTeamType, false);

		for(byte pos = 0; pos < btMaxTeamCount; ++pos) {
			if(sMapInfo.eType == stMapInfo.e_Type.pvp || sMapInfo.eType == stMapInfo.e_Type.guild_war) {
				// On pvp and guild war maps, each slot is moved to its formation template
				// position. For example, formation 2 and slot index 0 copy from team_pos_2_1.
				SetLocalPosition("formation_team_slot" + (pos+1), GetLocalPosition("team_pos_" + (byte)pTeamInfo.eTeamFormation + "_" + (pos + 1)));
			}

			// A slot is shown only when its position is in the team and the character lookup
			// succeeds. Otherwise it is hidden.
			if(pTeamInfo.dicTeamCharacter.ContainsKey(pos)) {
				CCharacter pCharacter = pUserInfo.GetCharacter(pTeamInfo.dicTeamCharacter[pos].iCharacterIndex);
				if(pCharacter != null) {	
					ActiveUI("team_slot" + (pos + 1) , true);

					EditUISprite("slot_image" + (pos + 1), pCharacter.sSkin.strIcon);

					stSkin skinInfo = pCharacterControl.GetSkinInfo(pCharacter.iCharacterIndex, pCharacter.iSkin);

					EditUILabelText("txt_slot_Lv" + (pos + 1), pCharacter.sCharacterInfo.iCodeName);
					EditUILabelText("txt_slot_star" + (pos + 1), InsertComma(SbString(pCharacter.btGrade)));
					
					// 특성강화
					SetColor("slot_image_mastery" + (pos+1), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
					// The mastery label is shown only for rank above zero, but its color and text
					// are set in every case.
					ActiveUI("txt_slot_mastery" + (pos + 1), pCharacter.btMasterRank > 0);
					SetColor("txt_slot_mastery" + (pos + 1), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
					EditUILabelText("txt_slot_mastery" + (pos + 1), "+" + pCharacter.btMasterRank);
				}
				else
					ActiveUI("team_slot" + (pos + 1) , false);
			}
			else
				ActiveUI("team_slot" + (pos + 1) , false);
		}
		#endregion

		EditUILabelText("txt_player_chaos_point" ,InsertComma(pUserInfo.pChaosInfo.iPoint.ToString()));

		string strPower = InsertAlphabet(pTeamInfo.CalcTeamPower(pUserInfo).ToString(), 0, true);
		// In guild war, the power shown is the member's stored war team power when guild and
		// member are found. Otherwise it is the team's calculated power.
		if(sMapInfo.eType == stMapInfo.e_Type.guild_war) {
			cGuild pGuild = pUserInfo.pGuild;
			if(pGuild != null) {
				cFriend pFriend = pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
				if(pFriend != null) {
					strPower = InsertAlphabet(pFriend.pWar.biTeamPower.ToString(), 0, true);
				}
			}
		}

		EditUILabelText("txt_team_power_num", strPower);
		SetColor("txt_team_power_num", pAdvanceControl.GetMasteryColor(strPower));

		// An empty name, or the literal text "null", falls back to "player" followed by the user
		// sequence.
		if(string.IsNullOrEmpty(pUserInfo.strName) || pUserInfo.strName == "null")
		{
			EditUILabelText("txt_team_name", "player" + CSingleton<CClient>.Instance.pUser.lUserSeq);
		}
		else
		{
			EditUILabelText("txt_team_name", pUserInfo.strName);
		}

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		cEmblem pEmblem = pItemControl.GetEmblem(pUserInfo.iEmblem);
		EditUISprite("image_name01_emblem", pEmblem.strIcon);

		// The class icon uses the arena rank when bNewArena is set, and the team grade image
		// otherwise.
		EditUISprite("image_name01_class", pUserInfo.bNewArena == true ? CDefine.GetArenaRank((byte)pUserInfo.GetArenaRank()) : pTeamInfo.GetTeamGradeImage(pUserInfo));

		// The league mark is visible only for the new arena on the pvp team, though its sprite is
		// always set.
		ActiveUI("image_league_mark", pUserInfo.bNewArena == true && eTeamType == e_TeamType.pvp);
		EditUISprite("image_league_mark", pUserInfo.GetLeagueMark());

		pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false);
	}
}
