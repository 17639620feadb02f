/*
 * Resolves a unit's death. DieProcess first credits quests and per-card hunt tallies when a user
 * unit kills a non-user unit, and can turn that monster's death into an unused self-destruct or
 * explosion HP skill instead. It then splits on the victim. A user character with card index 0 is
 * a team character: the code decides whether the whole team is wiped, which sets end-of-game
 * flags, failure UI and state changes, or else moves control to the next living character. Any
 * other unit gets delayed removal, a fade, a gold reward, kill counts and item drops. Both paths
 * then mark the unit dead, turn off navigation and collision and queue a knockback, after which a
 * dead team character's core options act on teammates; m_bPreLoadDamageProcess suppresses rewards
 * and counters throughout.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections.Generic;
using ScottGarland;

using LitJson;

public partial class CUnitManager : CManager
{
    /// <summary>
    /// pAttack may be null; most rewards, drops and the knockback then drop out. bFirstAttack makes
    /// the victim the last-hit unit, v3Point places the gold effect, and bAddKillCount controls the
    /// map kill count. Several branches return early and skip the final block that sets bDied, zero
    /// HP and fDieTime, so the caller cannot assume the unit is marked dead afterwards.
    /// </summary>
    public void DieProcess(CUnit pAttack, CUnit pOther, BigInteger biDamage, bool bFirstAttack = false, Vector3 v3Point = new Vector3(), bool bAddKillCount = true)
    {
        // A null victim returns at once, so nothing is counted or changed.
        if (pOther == null) return;

        // The default Vector3 is zero, so a caller cannot pass the world origin as a point. Zero
        // always means the victim's current position, which only the gold effect trigger uses
        // further down.
        if (v3Point == Vector3.zero)
            v3Point = pOther.pMove.vPosition;

        // Quest credit, the HP-skill check and the hunt tally apply only when a user unit kills a
        // non-user unit. With a null attacker, all three are skipped.
        if (pAttack != null && pAttack.eUnitType == CUnit.e_UnitType.user && pOther.eUnitType != CUnit.e_UnitType.user)
        {
			// The preload flag suppresses quest progress here, and later it also suppresses gold,
			// item drops and the kill/box counters.
			if (!m_bPreLoadDamageProcess)
			{
	            CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.huntMonster, 1, CSingleton<CClient>.Instance.pGameMode.iSelectMap, pOther.sCardInfo.iIndex);
	            // A grade above zero also counts as a boss hunt, with the grade passed as a byte
	            // where the other quest calls pass the card index.
	            if(0 < pOther.sCardInfo.eGrade)
					CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.huntBoss, 1, CSingleton<CClient>.Instance.pGameMode.iSelectMap, (byte)pOther.sCardInfo.eGrade);

				// Slot size picks a size-specific hunt quest: slots up to 4 add nothing, 5 to 8
				// count as medium, and anything above 8 counts as big. For example, iSlot 6
				// reports huntMonster_medium.
				if(pOther.sCardInfo.iSlot <= 4)
				{}
				else if(pOther.sCardInfo.iSlot <= 8)
					CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.huntMonster_medium, 1, CSingleton<CClient>.Instance.pGameMode.iSelectMap, pOther.sCardInfo.iIndex);
				else
					CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.huntMonster_big, 1, CSingleton<CClient>.Instance.pGameMode.iSelectMap, pOther.sCardInfo.iIndex);

				// Card index 1 also feeds a dedicated kill quest and an event result keyed by a
				// string.
				if(pOther.sCardInfo.iIndex == 1)
				{
					CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.killMonster_gobline, 1, CSingleton<CClient>.Instance.pGameMode.iSelectMap, pOther.sCardInfo.iIndex);
					CSingleton<CClient>.Instance.pUser.pUserInfo.SetQuestEventResult("goblin", 1);
				}
			}

            CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

			// Looks up the monster's HP-skill set for its current skill page. The used flags in
			// lstDoHPSkill are read by the same position as the entries in lstHPSkill.
			stMonsterSkillSet pSkillSet = pCardControl.GetMonsterSkillSet(pOther.sCardInfo.iSkillSet, pOther.pMonsterInfo.iDoSkillPage);
			if (pSkillSet.lstHPSkill != null)
			{
				// The loop relies on lstHPSkill having at least as many entries as lstDoHPSkill,
				// because it indexes both lists with the same i.
				for (int i = 0; i < pOther.pMonsterInfo.lstDoHPSkill.Count; i++)
				{
					if (!pOther.pMonsterInfo.lstDoHPSkill[i])
					{
						int iSkillIndex = pSkillSet.lstHPSkill[i].iSkill;
						stMonsterSkill sSkill = pCardControl.GetMonsterSkill(iSkillIndex);
						// Only the first unused skill of type selfDestruct or explosion turns the
						// death into that skill. Other unused HP skills are passed over here.
						if (sSkill.eType == stMonsterSkill.e_Type.selfDestruct || sSkill.eType == stMonsterSkill.e_Type.explosion)
						{
							// The used flag is set before casting, so a second lethal hit cannot
							// fire the same skill again.
							pOther.pMonsterInfo.lstDoHPSkill[i] = true;
							CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);						
							pAIManager.CreateMonsterSkill(pOther, iSkillIndex);
							// The unit is marked dead with zero HP directly and the method
							// returns. The hunt tally, kill count, drops, knockback, fDieTime and
							// every later cleanup below are skipped for this kill.
							pOther.pUnitInfo.bDied = true;
							pOther.pUnitInfo.biHP = 0;
							pOther.NavMeshAgentEnable(false);
							pOther.MonsterMarkSkillEnable(false);

							return;
						}
					}
				}
			}


            if (pOther.eUnitType != CUnit.e_UnitType.user)
            {
                // Tallies kills per card index in the global hunt dictionary; the first kill of an
                // index inserts it with a count of 1.
                if (CSingleton<CGlobalUI>.Instance.dicHuntMonster.ContainsKey(pOther.sCardInfo.iIndex))
                {
                    CSingleton<CGlobalUI>.Instance.dicHuntMonster[pOther.sCardInfo.iIndex]++;
                }
                else
                {
                    CSingleton<CGlobalUI>.Instance.dicHuntMonster.Add(pOther.sCardInfo.iIndex, 1);
                }
            }
        }

		// This flag records that a death-invoked player skill was cast on the non-wipe path below.
		bool bDoDieSkill = false;
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        CMapManager pMapManager = (CMapManager)CManager.Manager(CManager.EManagerID.MI_MAP_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);

        // A user-type unit with card index 0 is a team character and takes the team path. Every
        // other unit, including summons with another card index, takes the else path.
        if (pOther.eUnitType == CUnit.e_UnitType.user && pOther.sCardInfo.iIndex == 0)
        {
            CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
            CUser pUser = pUserControl.GetUser(pOther.lUserSeq);
            // If the owning user cannot be resolved, the method returns without marking the unit
            // dead.
            if (pUser == null || pUser.pUserInfo == null)
                return;

            cTeamInfo pTeam = pUser.pUserInfo.GetTeam((byte)0);

            // 일단 유저 캐릭터가 다 죽었다고 파악하고
            long lExpUserSeq = pOther.lUserSeq;
            // The team is assumed wiped until a living survivor is found. Each check below can
            // only clear this flag, never set it again.
            bool bEnd = true;
            // An illusion character that is not a friend summon never ends the game. It is removed
            // 3 s later, with a 1 s fade starting 1 s before that; at Time.time 10 the fade runs
            // from 12 and removal happens at 13.
            if (pOther.pUser.eFriendType == CUser.e_FriendType.illusion && !pOther.bFriendSummon)
            {
                bEnd = false;
                float fDestoryTime = 3f;
                pTriggerManager.CreateTrigger(new CTriggerRemoveUnit((float)Time.time + fDestoryTime, 0f, pOther.iIndex));
                pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut((float)Time.time + fDestoryTime - 1f, 1f, pOther.sVisualIndex, "_Color"));
            }

            // On day_of_week and time maps, a dying friend summon hands the team and loss
            // attribution to its user-type owner, so the owner's team is the one checked for
            // survivors.
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week ||
                pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
            {
                if (pOther.bFriendSummon)
                {
                    CUnit pOwner = GetUnit(pOther.iParentIndex, false);
                    if (pOwner != null && pOwner.eUnitType == CUnit.e_UnitType.user)
                    {
                        pUser = pOwner.pUser;
                        pTeam = pUser.pUserInfo.GetTeam((byte)0);
                        lExpUserSeq = pOwner.lUserSeq;
                    }
                }

                // For the local player's unit on these maps, a living friend summon other than the
                // victim also keeps the game going.
                if (pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                {
                    // 우리팀 캐릭터는 다 죽었는지 판달하고
                    CUnit pFriendSummon = GetFriendSummonUnit();
                    if (pFriendSummon != null)
                    {
                        if (pFriendSummon.iIndex != pOther.iIndex && !pFriendSummon.pUnitInfo.bDied)
                            bEnd = false;
                    }
                }
            }
            else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid &&
                pOther.lParentUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
            {
                lExpUserSeq = pOther.lParentUserSeq;
                for (int i = 0; i < m_lstGuildRaidUnit.Count; i++)
                {
                    CUnit pUnit = m_lstGuildRaidUnit[i];
                    if (pUnit != null && pUnit.iIndex != pOther.iIndex && !pUnit.pUnitInfo.bDied)
                    {
                        bEnd = false;
                        break;
                    }
                }
            }

            // 우리팀 캐릭터는 다 죽었는지 판달하고
			foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
			{
				int iIndex = pTeam.GetUnitIndex(btIndex);
                CUnit pUnit = GetUnit(iIndex, false);
                if (pUnit != null && pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.iIndex != pOther.iIndex && !pUnit.pUnitInfo.bDied &&
                    pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.dubhe7_Resurrection) == null)      // 부활 패시브를 가지고 있는지 확인해야한다.
                {
                    bEnd = false;
                    break;
                }
            }

            if (bDoDieSkill)
                bEnd = false;

            // A hammer character casts its death-invoked skill once per life whether or not the
            // team is wiped. Death processing then continues normally.
            if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.hammer)
            {
                CPlayerInfo.cEquipSkill pEquipSkill = pOther.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.die);
                if (pEquipSkill != null)
                {
                    if (pOther.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, pEquipSkill.iIndex) > 0 &&    // 죽음발동 스킬 사용가능
                        !pOther.pPlayerInfo.bUseDieSkill)          // 죽음발동 스킬 사용
                    {
                        pOther.pPlayerInfo.bUseDieSkill = true;

                        // The gauge is filled to its maximum before CreatePlayerSkill, so the
                        // skill is castable at the moment of death.
                        pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
                        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
                        pAIManager.CreatePlayerSkill(pOther, pEquipSkill.btSlot);
                    }
                }
            }
            else if (!bEnd)
            {
                // Other characters cast their death-invoked skill only when the team is not wiped.
                // bUseDieSkill limits this to one cast.
                CPlayerInfo.cEquipSkill pEquipSkill = pOther.pPlayerInfo.GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType.die);
				if (pEquipSkill != null)
				{
					if (pOther.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, pEquipSkill.iIndex) > 0 &&    // 죽음발동 스킬 사용가능
                        !pOther.pPlayerInfo.bUseDieSkill)          // 죽음발동 스킬 사용
					{
						pOther.pPlayerInfo.bUseDieSkill = true;
                        bDoDieSkill = true;

						pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
						CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
						pAIManager.CreatePlayerSkill(pOther, pEquipSkill.btSlot);
						// A fighter6 death skill returns right after the cast, so the unit is not
						// marked dead here and every remaining step is left out.
						if (pEquipSkill.sSkillInfo.eType == stSkillInfo.e_Type.fighter6)
							return;
					}
				}
				// A fighter that still holds an undestroyed fighter6 skill also returns, so the
				// death is not processed at all.
				if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter)
				{
					CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fighter6);
					if (pPlayerSkill != null && !pPlayerSkill.bDestroyed)        // 황금뼈를 들고 있다.
						return;
				}
            }

			// A ginger1 summon that is not already dead starts the shared m_pGingerManHeal effect
			// on its living master. The effect is configured from fixed skill and level ids and an
			// empty equip slot.
			if (pOther.eParentSkillType == stSkillInfo.e_Type.ginger1 && !pOther.pUnitInfo.bDied)
			{
				CUnit pMaster = GetUnit(pOther.iParentIndex, false);
				if (pMaster != null && pMaster.pUnitInfo != null && !pMaster.pUnitInfo.bDied)
				{
					CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
					stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(341);
					stSkillLevel iSkillLevel = pSkillControl.GetSkillLevel(349);
					CPlayerInfo.cEquipSkill iIndex = pSkillControl.GetEmptyEquipSkill();

					m_pGingerManHeal.SetData(pMaster, sSkillInfo, iSkillLevel, iIndex);
					m_pGingerManHeal.lstManager = lstManager;
					m_pGingerManHeal.StartEffect();
					m_pGingerManHeal.Start();
				}
			}

            // Option stats, triggers keyed by the unit index and the visual index, and player
            // skills are cleared before the death animation, so pending effects on the unit cannot
            // fire after it dies.
            pOther.pCharacter.ClearOptionStatsBySkill();

			pTriggerManager.RemoveTrigger(pOther.iIndex);
			pTriggerManager.RemoveTrigger(pOther.sVisualIndex);
            pOther.pPlayerInfo.ClearPlayerSKill(true, false, false, true);

            if (pOther.pAnimatorController != null)
            {
                pOther.pAnimatorController.SetAnimState(CAnimatorController.e_State.Die, false);
            }

            // The motion sound key switches to its second variant when Gender2 holds for this
            // character and skin.
            string strMotion = "사망";
            if (stCharacterInfo.Gender2(pOther.sCharacterInfo.eCharacter, pOther.pCharacter.iSkin))
                strMotion = "사망2";
            pSoundManager.PlayMotionSound(pOther.sCharacterInfo.iIndex, strMotion);

            // The blood overlay updates only for units belonging to the local player.
            if (pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
            {
                CUIManager pUIManager = (CUIManager)CManager.Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.UpdateFXBlood(pOther);
            }


            if (bEnd)
            {
                // On rotation maps a wipe does not end the game. It shows PVP-lose or stage-fail
                // effects, enables a tween from stage 30 on, plays the fail sound and schedules a
                // round-death trigger 3 s later.
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
                {
                    CUIManager pUIManager = (CUIManager)CManager.Manager(CManager.EManagerID.MI_UI_MANAGER);
                    if (pMapManager.sMapInfo.IsPVP())
                    {
                        pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/FX/pvp_lose_set");
                    }
                    else
                    {
                        pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/FX/stage_fail_set");
                        if (pMapManager.GetStage() >= 30)
                        {
                            pUIManager.pGamePlayUI.SetTweenerEnable("btt_tears_tween_set", true);
                        }
                    }

                    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
                    pSoundControl.Play("fx_ui_fail");

                    pTriggerManager.CreateTrigger(new CTriggerDieRotationRound((float)Time.time + 3.0f));

                    // When the sleep child UI exists, it is switched into its death view.
                    CChildUI pChildUI = pUIManager.pGamePlayUI.GetChildUI(CChildUI.EChildID.sleep);
                    if (pChildUI != null)
                        ((CChildSleepUI)pChildUI).OpenDie();


                    if (pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                    {
                        CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
                        pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_alldie);
                    }

                }
                else
                {
                    // pGameMode.bEnd lets only the first wipe set the result flags. A later wipe
                    // in the same game skips them but still changes state below.
                    if (!CSingleton<CClient>.Instance.pGameMode.bEnd)
                    {
                        CSingleton<CClient>.Instance.pGameMode.bEnd = true;
						// The result is a loss (bLose and bDie) when the wiped team belongs to the
						// local user, and a win for anyone else's team.
						if(lExpUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
						{
							CSingleton<CClient>.Instance.pGameMode.bLose = true;
                            CSingleton<CClient>.Instance.pGameMode.bDie = true;
						}
						else
							CSingleton<CClient>.Instance.pGameMode.bWin = true;

                        float fTime = 1f;
                        // Any earlier focus-camera trigger is removed first, so only one camera
                        // trigger is active. It then focuses on the dying unit for 2 s in non-PVP
                        // games that are not illusion fights.
                        if (!pMapManager.sMapInfo.IsPVP() && pOther.pUser.eFriendType != CUser.e_FriendType.illusion)    // 유저 사망연출은 몹 것을 사용
                        {
                            pTriggerManager.RemoveTrigger(typeof(CTriggerTargetSoldierCamera));
                            pTriggerManager.CreateTrigger(new CTriggerTargetSoldierCamera((float)Time.time, fTime * 2, pOther.iIndex, 1.75f, fTime));
                        }

                        // 환영의 던전 PVP 전용
                        if (CSingleton<CClient>.Instance.pUser.pUserInfo.iMaxIllusionDungeonRound != 0 && pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
                        {
                            CSingleton<CClient>.Instance.pGameMode.bLose = false;
                            CSingleton<CClient>.Instance.pGameMode.bDie = false;
                            CSingleton<CClient>.Instance.pGameMode.bWin = true;
                        }
                    }


                    // After 1 second a team wiped out on a map with a continue price is offered to continue;
                    // anything else opens the result screen. This runs on every wipe, outside the bEnd guard.
                    CSingleton<CState>.Instance.ChangeEventStateDelay(CSingleton<CClient>.Instance.pGameMode.bDie && pMapManager.sMapInfo.btContinue > 0 ? CState.E_EVENT_STATES.ESTATE_CONTINUE : CState.E_EVENT_STATES.ESTATE_RESULT, 1f);
                }
            }
            else
            {
                // When the team survives, the focus camera plays except for division or illusion
                // friends, in PVP and in guild raids.
                if (pOther.pUser.eFriendType != CUser.e_FriendType.division &&
                    pOther.pUser.eFriendType != CUser.e_FriendType.illusion &&
                    !pMapManager.sMapInfo.IsPVP() &&
                    pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_raid)    // 유저 사망연출은 몹 것을 사용
                {
                    float fTime = 1f;
                    pTriggerManager.RemoveTrigger(typeof(CTriggerTargetSoldierCamera));
                    pTriggerManager.CreateTrigger(new CTriggerTargetSoldierCamera((float)Time.time, fTime * 2, pOther.iIndex, 1.75f, fTime));
                }

                // Control moves only when the dying unit is the currently controlled unit. In a
                // guild raid, control goes to the first living raid unit in list order.
                if (pOther.iIndex == GetUserUnit().iIndex)
                {
                    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
                    {
                        for (int i = 0; i < m_lstGuildRaidUnit.Count; i++)
                        {
                            CUnit pUnit = m_lstGuildRaidUnit[i];
                            if (pUnit != null && pUnit.iIndex != pOther.iIndex && !pUnit.pUnitInfo.bDied)
                            {
                                Set3v3SelectUnit(pUnit.iIndex);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // 다음 캐릭터로 선택
                        CUIManager pUIManager = (CUIManager)CManager.Manager(CManager.EManagerID.MI_UI_MANAGER);
                        // Otherwise team slots are tried in order until ClickTeam accepts one.
                        // Five slots are tried, or ten on chaos and time maps; if none accepts,
                        // the selection stays unchanged.
                        byte btMaxCharacter = 5;
                        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos || pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
                            btMaxCharacter = 10;

                        for (byte i = 0; i < btMaxCharacter; i++)
                        {
                            if (pUIManager.pGamePlayUI.ClickTeam(i))
                                break;
                        }
                    }
                }

                // On rotation maps the local player's individual death triggers a simple tutorial
                // message.
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation && pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                {
                    CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
                    pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_die);
                }
            }
        }
        else
        {
            if (pOther.pAnimatorController != null)
			{
				// A unit that is mid-revival shows the groggy state and flags its death motion to
				// play, instead of going straight to the die animation.
				if(pOther.pUnitInfo.bRevivalIng)
				{
					pOther.SetAnimState(CAnimatorController.e_State.mon_groggy, true);
					pOther.pAnimatorController.SetDoDieMotion(true);
				}
				else
				{
					pOther.pAnimatorController.SetAnimState(CAnimatorController.e_State.Die, false);
				}

                // A dead jump-skill monster still in the air is snapped to the navmesh within 100
                // units. The move starts after 0.5 s with a value of 5% of the height gap; a gap
                // of 4 gives 0.2. CDefine.pNavMeshHit and v3Temp are shared scratch values,
                // overwritten by this call.
                if (pOther.eUnitType != CUnit.e_UnitType.user && pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.jump) != null)
                {
                    if (NavMesh.SamplePosition(pOther.pMove.vPosition, out CDefine.pNavMeshHit, 100f, -1))
                    {
                        CDefine.v3Temp = CDefine.pNavMeshHit.position;
                        if (pOther.pVisual.pTransform.position.y - CDefine.v3Temp.y > 0f)
                        {
                            pTriggerManager.CreateTrigger(new CTriggerMoveY((float)Time.time + 0.5f, (pOther.pVisual.pTransform.position.y - CDefine.v3Temp.y) * 0.05f, pOther.iIndex, CDefine.v3Temp));
                        }
                    }
                }
            }

            // User units pick the sound by character index and gender variant; all other units use
            // the card's animation number.
            if (pOther.eUnitType == CUnit.e_UnitType.user)
            {
                string strMotion = "사망";
                if (stCharacterInfo.Gender2(pOther.sCharacterInfo.eCharacter, pOther.pCharacter.iSkin))
                    strMotion = "사망2";
                pSoundManager.PlayMotionSound(pOther.sCharacterInfo.iIndex, strMotion);
            }
            else
            {
                pSoundManager.PlayMotionSound(pOther.sCardInfo.iAniNo, "사망");
            }

            // Clickable cards have their touch UI removed so the dead unit cannot be tapped.
            if (pOther.eUnitType != CUnit.e_UnitType.user && pOther.sCardInfo.bClick)
            {
                CUIManager pUIManager = (CUIManager)CManager.Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.pGamePlayUI.RemoveTouchUI(pOther.iIndex);
            }

            // A unit with a die effect plays it and is removed immediately. The fade, gold reward
            // and renderer disable in the other branch are skipped for it.
            if (!string.IsNullOrEmpty(pOther.sCardInfo.strDieEffect))
            {
                CUIManager pUIManager = (CUIManager)CManager.Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.AddDamageFX(pOther.sCardInfo.strDieEffect, pOther.pMove.vPosition, 0f, 0f, false, false);
                pTriggerManager.CreateTrigger(new CTriggerRemoveUnit((float)Time.time, 0f, pOther.iIndex));
            }
            else
            {
                float fDestoryTime = 3f;
                // Object units are removed immediately, with no fade, gold effect or gold reward.
                if (pOther.eUnitType == CUnit.e_UnitType.Object)
                {
                    pTriggerManager.CreateTrigger(new CTriggerRemoveUnit((float)Time.time, 0f, pOther.iIndex));
                }
				else
				{
					// Other units are removed after 3 s and fade out for 1 s before that. The gold
					// burst effect is spawned at v3Point.
					pTriggerManager.CreateTrigger(new CTriggerRemoveUnit((float)Time.time + fDestoryTime, 0f, pOther.iIndex));
					pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut((float)Time.time + fDestoryTime - 1f, 1f, pOther.sVisualIndex, "_Color"));

                    pTriggerManager.CreateTrigger(new CTriggerAddText2DUI((float)Time.time, 0f, "Prefabs/Missile/Fx_gold_boom", 0, 0, pOther,
                                CUIManager.cGameText.e_Type.effect, string.Empty, m_bPreLoadDamageProcess, v3Point));

                    
                    // Gold is awarded only on rotation maps outside preload processing, based on
                    // the stage gold for this attacker and card.
                    if (!m_bPreLoadDamageProcess && pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
                    {
                        BigInteger biIncrease = pMapManager.GetStageGold(pAttack, pOther.sCardInfo);
                        // The doubling chance is the option percent times 10, compared with a roll
                        // from the random table between 0 and 1000. An option of 5 gives 50, so
                        // roughly a 5% chance to add the reward to itself.
                        int iMonsterGoldPercent = Mathf.FloorToInt(CSingleton<CClient>.Instance.pUser.pUserInfo.GetOptionStats(CItem.e_OptionType.monsterGold2xPercent) * 10f);
                        if (CSingleton<CRandomTable>.Instance.GetRandom(106, 0, 1000) < iMonsterGoldPercent)
                        {
                            biIncrease += biIncrease;
                        }

                        // The boost is applied as a whole-number percentage: fR2 is scaled by 100
                        // and rounded, then the cast to int drops any remaining fraction. A base
                        // of 1000 with fR2 1.5 gives 1000 × 150 / 100 = 1500.
                        float fR2 = CSingleton<CClient>.Instance.pUser.pUserInfo.GetBoost(stLiveItem.e_LiveType.goldup);
                        if (fR2 > 0f)
                        {
                            biIncrease = biIncrease * (BigInteger)(int)CDefine.ToHalfAdjust(fR2 * 100f, 2);
                            biIncrease /= 100;
                        }

                        CUIManager pUIManager = (CUIManager)CManager.Manager(CManager.EManagerID.MI_UI_MANAGER);
                        // The label animates from the current gold to the new total; it is queued
                        // before AddGold, so the start value is the amount before the reward.
                        pUIManager.pGamePlayUI.AddEditUILabelTextNumberBigInteger("gold_game_count", 0f, 0.1f,
                            CSingleton<CClient>.Instance.pUser.pUserInfo.biGold, CSingleton<CClient>.Instance.pUser.pUserInfo.biGold + biIncrease);
                        
						// The reward is added to both current gold and the running total gold.
						CSingleton<CClient>.Instance.pUser.pUserInfo.AddGold(biIncrease);
                        CSingleton<CClient>.Instance.pUser.pUserInfo.biTotalGold += biIncrease;

						pUIManager.pGamePlayUI.AddImpactUI("Icon_game_gold", 0f, 0.5f, true);

						CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
						pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_lvup);
                    }
				}

                // The unit's renderers are turned off through the visual manager after the removal
                // and fade triggers have been queued.
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.RendererEnable(pOther.sVisualIndex, false, true);
            }

            // Collision is turned off here and again in the shared final block, so both paths stop
            // taking hits.
            pOther.EnableAllCollision(false);

            if (bAddKillCount)
            {
                // Only character cards, monsters, and objects with body hit add to the map kill
                // count.
                if (pOther.sCardInfo.bCharacter || pOther.sCardInfo.eType == stCardInfo.e_Type.monster ||
                    (pOther.sCardInfo.eType == stCardInfo.e_Type.Object && pOther.sCardInfo.bBodyHit))
                {
					//해골 카운트 제외
					if(pOther.sCardInfo.iIndex != 1 && pOther.sCardInfo.iIndex != 8 && pOther.sCardInfo.iIndex != 200002)
						pMapManager.AddKillCount(pOther.sCardInfo.iIndex);
                }
            }

			// A drop roll needs a known attacker, a card index other than 0, a map that is not
			// guild_newraid, and no preload processing.
			if(m_bPreLoadDamageProcess == false && pAttack != null && pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_newraid && pOther.sCardInfo.iIndex != 0)
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
				cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
				List<cShopTab> pItemTab = null;
				if (pShopSaveInfo.dicShopTab.ContainsKey(7))
				{
					pItemTab = pShopSaveInfo.dicShopTab[7];
				}
				
				CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
				// Drops happen during an active drop event. Otherwise they need hunter rank above
				// 10 and shop tab 7 whose first entry has an item index below 1; that tab's list
				// is read at position 0, so it must not be empty.
				if (pItemControl.GetCurrentDropEvent() != null ||
					(pUserInfo.sHunterRank > 10 && pItemTab != null &&
					pItemTab[0].iItemIndex < 1))
				{
					CItemManager pItemManager = (CItemManager)Manager(CManager.EManagerID.MI_ITEM_MANAGER);
					pItemManager.SetDropItem(pOther, pAttack, stDropItem.e_DropCondition.die);
				}
			}

            if (pAttack != null)
            {
                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                // Missiles still in their start delay or following the victim are removed, so they
                // do not chase a dead target.
                pMissileManager.RemoveMissileBeforeStartDelayAndFollowTarget(pOther);
            }

            if (pAttack != null)
            {
                // Skills triggered by dying run only when there is an attacker.
                DieAfterUseSkill(pOther);
            }
        }

        // The last-hit unit is recorded in PVP or for any card other than index 0, and only on the
        // first lethal hit. Cards 1 and 8 are never recorded.
        if (pMapManager.sMapInfo.IsPVP() || pOther.sCardInfo.iIndex != 0)
        { 
            if (bFirstAttack && pOther.sCardInfo.iIndex != 1 && pOther.sCardInfo.iIndex != 8)    // 대상의 마지막 피를 확인했고
                m_pLastHitUnit = pOther;
        }

        // Both the team and the other path reach this block, which marks death, clears silence,
        // zeroes HP and stamps fDieTime. It also turns off the navmesh agent, the monster mark and
        // collision.
        pOther.pUnitInfo.bSilence = false;   // 죽으면 침묵 해제
        pOther.pUnitInfo.bDied = true;
        pOther.pUnitInfo.biHP = 0;
        pOther.pUnitInfo.fDieTime = Time.time;
        pOther.NavMeshAgentEnable(false);
        pOther.MonsterMarkSkillEnable(false);
        pOther.EnableAllCollision(false);

        int iAttackIndex = 0;
        if (pAttack != null)
            iAttackIndex = pAttack.iIndex;

        // Pending movement is cancelled. A knockback is queued 0.1 s later only if the attacker
        // has no knockback trigger already, so knockbacks from one attacker do not stack.
        pTriggerManager.RemoveTrigger(pOther.iIndex, typeof(CTriggerMove));
        if (pAttack != null && pTriggerManager.GetTrigger(pAttack.iIndex, typeof(CTriggerDieKnockback)) == null)
        {
            pTriggerManager.CreateTrigger(new CTriggerDieKnockback((float)Time.time + 0.1f, 0f,
                        iAttackIndex, pOther.iIndex, false));
        }

        if (!m_bPreLoadDamageProcess)
        {
			// Outside preload processing, non-user deaths restore the visual's shader and raise
			// the player's counters. Cards 200002 and 200014 count as boxes; everything else
			// counts as a monster.
			if (pOther.eUnitType != CUnit.e_UnitType.user)
			{
				CVisualManager pVisualManager = (CVisualManager)CManager.Manager(CManager.EManagerID.MI_START_INIT);
				pVisualManager.RestoreShader(pOther.sVisualIndex);
				if (pOther.sCardInfo.iIndex == 200002 || pOther.sCardInfo.iIndex == 200014)
					CSingleton<CClient>.Instance.pUser.pUserInfo.iKillBoxCount++;
				else
					CSingleton<CClient>.Instance.pUser.pUserInfo.iKillMonsterCount++;
			}

			// Team-character core options act only for friend types none and play. This runs after
			// bDied is set, so the dying character is excluded from every living-teammate check
			// below.
			if (pOther.eUnitType == CUnit.e_UnitType.user && pOther.sCardInfo.iIndex == 0)
			{
				if (pOther.pUser.eFriendType == CUser.e_FriendType.none || pOther.pUser.eFriendType == CUser.e_FriendType.play)
				{
					CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
					CUser pUser = pUserControl.GetUser(pOther.lUserSeq);

					cTeamInfo pTeam = pUser.pUserInfo.GetTeam((byte)0);

					{
						// When slimemong, huma, pica or keres dies holding its own core option,
						// the owner's stat points are reset.
						if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong && pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreHitMe, true) > 0f ||
							(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma && pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreAfterImage, true) > 0f ||
							 (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica && pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreNarcist, true) > 0f ||
							  (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.keres && pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreHallucination, true) > 0f))))
						{
							//죽으면 아종핵 스탯옵션 다지우기
							pUser.pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
						}
						else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
						{
							// Xiao's core value triggers fury skills on living female teammates,
							// with gender taken from eGender2 when Gender2 holds. btFemaleCount
							// gates the whole effect, but the picks use only living females.
							float fValue = pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreGirlCrush, true);
							if (fValue > 0f && pTeam.btFemaleCount > 0)
							{
								CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
								int iCount = 0;
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										stCharacterInfo.e_Gender eGender = pUnit.sCharacterInfo.eGender;
										if (stCharacterInfo.Gender2(pUnit.sCharacterInfo.eCharacter, pUnit.pCharacter.iSkin))
											eGender = pUnit.sCharacterInfo.eGender2;
										if (eGender == stCharacterInfo.e_Gender.female)
											iCount++;
									}
								}
								// Random.Range with int bounds excludes the maximum, so this picks
								// an ordinal from 0 to count − 1. The next pass fires the fury
								// skill on that female and stores her character index.
								int iRandomCharacter = UnityEngine.Random.Range(0, iCount);
								//무조건 한명은 넣어줌.
								iCount = 0;
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										stCharacterInfo.e_Gender eGender = pUnit.sCharacterInfo.eGender;
										if (stCharacterInfo.Gender2(pUnit.sCharacterInfo.eCharacter, pUnit.pCharacter.iSkin))
											eGender = pUnit.sCharacterInfo.eGender2;
										if (eGender == stCharacterInfo.e_Gender.female)
										{
											if (iRandomCharacter == iCount)
											{
												CPlayerInfo.cEquipSkill cSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
												if (cSkillInfo != null)
												{
													pAIManager.CreatePlayerSkill(pUnit, cSkillInfo.btSlot, fValue);
													iRandomCharacter = pUnit.sCharacterInfo.iIndex;
													break;
												}
											}
											iCount++;
										}
									}
								}

								// Each remaining female gets a chance that starts at 50% and
								// halves with integer division for each female considered: 50, 25,
								// 12, 6, 3, 1, then 0. The fifth female onward after the pick
								// keeps only a 3% or smaller chance.
								iCount = 50;
								//나머지는 확률
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										stCharacterInfo.e_Gender eGender = pUnit.sCharacterInfo.eGender;
										if (stCharacterInfo.Gender2(pUnit.sCharacterInfo.eCharacter, pUnit.pCharacter.iSkin))
											eGender = pUnit.sCharacterInfo.eGender2;
										if (eGender == stCharacterInfo.e_Gender.female)
										{
											if (iRandomCharacter == pUnit.sCharacterInfo.iIndex)
												continue;
											int iR = UnityEngine.Random.Range(0, 100);
											if (iR < iCount)
											{
												CPlayerInfo.cEquipSkill cSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
												if (cSkillInfo != null)
												{
													pAIManager.CreatePlayerSkill(pUnit, cSkillInfo.btSlot, fValue);
												}
											}
											iCount /= 2;
										}
									}
								}
							}
						}
						else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.duel)
						{
							// Duel uses the same guaranteed-pick and halving-chance scheme as
							// xiao, but over every living teammate regardless of gender.
							float fValue = pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreDuel, true);
							if (fValue > 0f)
							{
								CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);

								int iCount = 0;
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										iCount++;
									}
								}
								int iRandomCharacter = UnityEngine.Random.Range(0, iCount);
								//무조건 한명은 넣어줌.
								iCount = 0;
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										if (iRandomCharacter == iCount)
										{
											CPlayerInfo.cEquipSkill cSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
											if (cSkillInfo != null)
											{
												pAIManager.CreatePlayerSkill(pUnit, cSkillInfo.btSlot, fValue);
												iRandomCharacter = pUnit.sCharacterInfo.iIndex;
												break;
											}
										}
										iCount++;
									}
								}


								iCount = 50;
								//나머지는 확률
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										if (iRandomCharacter == pUnit.sCharacterInfo.iIndex)
											continue;
										int iR = UnityEngine.Random.Range(0, 100);
										if (iR < iCount)
										{
											CPlayerInfo.cEquipSkill cSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
											if (cSkillInfo != null)
											{
												pAIManager.CreatePlayerSkill(pUnit, cSkillInfo.btSlot, fValue);
											}
										}
										iCount /= 2;
									}
								}
							}
						}
						else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.merak)
						{
							// Merak uses the same scheme as xiao, gated on btMaleCount and applied
							// to living male teammates.
							float fValue = pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreCriticalAppeal, true);
							if (fValue > 0f && pTeam.btMaleCount > 0)
							{
								CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
								int iCount = 0;
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										stCharacterInfo.e_Gender eGender = pUnit.sCharacterInfo.eGender;
										if (stCharacterInfo.Gender2(pUnit.sCharacterInfo.eCharacter, pUnit.pCharacter.iSkin))
											eGender = pUnit.sCharacterInfo.eGender2;
										if (eGender == stCharacterInfo.e_Gender.male)
											iCount++;
									}
								}
								int iRandomCharacter = UnityEngine.Random.Range(0, iCount);
								//무조건 한명은 넣어줌.
								iCount = 0;
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										stCharacterInfo.e_Gender eGender = pUnit.sCharacterInfo.eGender;
										if (stCharacterInfo.Gender2(pUnit.sCharacterInfo.eCharacter, pUnit.pCharacter.iSkin))
											eGender = pUnit.sCharacterInfo.eGender2;
										if (eGender == stCharacterInfo.e_Gender.male)
										{
											if (iRandomCharacter == iCount)
											{
												CPlayerInfo.cEquipSkill cSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
												if (cSkillInfo != null)
												{
													pAIManager.CreatePlayerSkill(pUnit, cSkillInfo.btSlot, fValue);
													iRandomCharacter = pUnit.sCharacterInfo.iIndex;
													break;
												}
											}
											iCount++;
										}
									}
								}

								iCount = 50;
								//나머지는 확률
								foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
								{
									CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
									if (pUnit != null && !pUnit.pUnitInfo.bDied)
									{
										stCharacterInfo.e_Gender eGender = pUnit.sCharacterInfo.eGender;
										if (stCharacterInfo.Gender2(pUnit.sCharacterInfo.eCharacter, pUnit.pCharacter.iSkin))
											eGender = pUnit.sCharacterInfo.eGender2;
										if (eGender == stCharacterInfo.e_Gender.male)
										{
											if (iRandomCharacter == pUnit.sCharacterInfo.iIndex)
												continue;
											int iR = UnityEngine.Random.Range(0, 100);
											if (iR < iCount)
											{
												CPlayerInfo.cEquipSkill cSkillInfo = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
												if (cSkillInfo != null)
												{
													pAIManager.CreatePlayerSkill(pUnit, cSkillInfo.btSlot, fValue);
												}
											}
											iCount /= 2;
										}
									}
								}
							}
						}

						// Unless the victim is dami, a living tob teammate reacts. If its equip
						// skill 192 has a stage count, the count is reset to 0 and its gauge is
						// charged to the maximum through the dieTeam invoke type.
						if (pOther.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.dami)
						{
							int iCharacterIndex = pTeam.GetUnitIndexAtCharacter((byte)stCharacterInfo.e_Character.tob);
							CUnit pChar = GetUnit(iCharacterIndex, false);
							if (pChar != null && !pChar.pUnitInfo.bDied)
							{
								CPlayerInfo.cEquipSkill pSkill = pChar.pPlayerInfo.GetEquipSkillInfoByIndex(192);
								if (pSkill != null && pSkill.btStageCount > 0)
								{
									pSkill.btStageCount = 0;
									pChar.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.dieTeam, 192, 0f);
								}

                                // When tob holds skill 5028, it becomes unbeatable for 3 s. Any
                                // existing copy of the effect visual is released before a new one
                                // is attached and set to hide when the time runs out.
                                CCharacter.cSkillInfo pSkillInfo = pChar.pCharacter.GetSkill(5028);
                                if (pSkillInfo != null)
                                {
                                    CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
                                    stSkillPassive pSkillPassive = pSkillControl.GetSkillPassive(pSkillInfo.iIndex);

                                    float fDuration = 3f;
                                    pChar.pUnitInfo.fUnBeatableFinalShot = (float)Time.time + fDuration;

                                    CVisualManager pVisualManager = (CVisualManager)CManager.Manager(CManager.EManagerID.MI_START_INIT);
                                    short vc = pVisualManager.GetChildIndex(pChar.sVisualIndex, "Prefabs/FX/FX_UnbeatAbleOn4");
                                    if (vc != 0)
                                    {
                                        pTriggerManager.RemoveTrigger(vc, typeof(CTriggerSetUseVisual));
                                        pVisualManager.SetUseVisual(vc, false);
                                    }

                                    CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_UnbeatAbleOn4", false, pChar.pMove.vPosition);
                                    if (pVisual != null)
                                    {
                                        pVisualManager.Attach(pChar.pVisual.sVisualIndex, pVisual.sVisualIndex, pChar.pVisual.pGameObject.name);
                                        pTriggerManager.CreateTrigger(new CTriggerSetUseVisual((float)Time.time + fDuration, 0f, pVisual.sVisualIndex, false));
                                    }

                                    CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                                    // The buff icon expires at the same time as the unbeatable
                                    // window, and a skill callout is shown above tob.
                                    pUIManager.AddBuffUnit(pChar, pSkillPassive.iIndex, pSkillPassive.strIcon, (float)Time.time + fDuration);

                                    CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
                                    pEventControl.AddSkillCommend(pSkillPassive.iIndex, pSkillPassive.iCodeName, pChar, "#y", 2f);


                                    int iTargetIndex = pChar.iIndex;
                                    CUnit pUnit = GetUnit(iTargetIndex, false);
                                    if (pUnit != null)
                                    {
                                        float fIncrease = pSkillPassive.fBaseValue + pSkillPassive.GetIncrease(pChar.sCharacterInfo.eCharacter, pSkillInfo.iSkillPower - 1);
                                        // The heal is fIncrease percent of max HP: multiplying
                                        // before the division keeps BigInteger precision. An
                                        // fIncrease of 5 rounds to 500, so 20000 max HP gives
                                        // 20000 × 500 / 10000 = 1000, delivered by a vampiric
                                        // trigger starting from the victim's position.
                                        BigInteger biIncrease = pUnit.pUnitInfo.biMaxHP * (BigInteger)(int)CDefine.ToHalfAdjust(fIncrease * 100f, 0) / 10000;

                                        pTriggerManager.CreateTrigger(new CTriggerVampiric((float)Time.time, 1.5f, iTargetIndex, biIncrease, pOther.pMove.vPosition));
                                    }
                                }
							}

                        }

                        // Crow and freyja teammates refresh their stat display, dead or alive,
                        // since a teammate's death can change the stats they show.
                        foreach (byte btIndex in pTeam.dicTeamCharacter.Keys)
                        {
                            CUnit pUnit = GetUnit(pTeam.GetUnitIndex(btIndex), false);
                            if (pUnit != null)
                            {
                                if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow || pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja)
                                {
                                    pUnit.pCharacter.ResetStatsDisplay();
                                }
                            }
                        }
					}

				}
			}
        }
    }
}
