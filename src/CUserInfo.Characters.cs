/*
 * Keeps the user's roster of characters, pets, skins and per-character equipment upgrades, and
 * rebuilds the account-wide option stats that those characters are then recomputed from. The full
 * ResetStatsPoint clears the option stats, adds bonuses from relics, emblems, hunter rank, return
 * count, roster size and grade, held items, guild skill boosts chosen by map type, pets, character
 * passives and equipment upgrades, and finally asks each character to recompute itself.
 * NewCharacter and NewPet end with that full rebuild, so a new roster entry is reflected in the
 * stats at once. Lookups scan lstCharacter or lstPet linearly; some match on character index and
 * slot, others on index alone.
 */
using System.Collections.Generic;

public partial class CUserInfo
{
	/// <summary>
	/// Every bonus below goes through AddOptionStats, so the per-character loop at the end must
	/// stay last: it runs only after the account totals are complete. Passing a non-none eTeamType
	/// overrides the team type derived from the map.
	/// </summary>
	public void ResetStatsPoint(bool bIncludeSkillStats = true, bool bIncludeLevel = true, e_TeamType eTeamType = e_TeamType.none, bool bFillHP = false, bool bTeamPowerLevel = false)
	{
		// Rank 0 is raised to 1, so the (sHunterRank - 1) bonuses further down start at zero and
		// never go negative.
		if (sHunterRank == 0)
		{
			sHunterRank = (short)1;
		}
		// All sources below only add, so without this clear each call would stack on the totals
		// from the previous call.
		ClearOptionStats();
		stMapInfo.e_Type eMapType = stMapInfo.e_Type.none;
		// Without a map manager, eMapType stays none and eTeamType keeps the caller's value, so
		// every map-gated bonus below is skipped.
		CMapManager cMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if (cMapManager != null)
		{
			eMapType = cMapManager.sMapInfo.eType;
			if (eTeamType == e_TeamType.none)
			{
				eTeamType = cTeamInfo.MapTypeToTeamType(cMapManager.sMapInfo.eType);
			}
		}
		List<CItem> itemList = GetItemList(CItem.e_Type.guildrelic);
		// Guild relics count only for a guild member on a rotation map with a PvE team, or in
		// either guild raid team type.
		if (pGuild != null && ((eMapType == stMapInfo.e_Type.rotation && eTeamType == e_TeamType.pve) || eTeamType == e_TeamType.guild_raid || eTeamType == e_TeamType.guild_newraid))
		{
			CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
			cGuild.cSkill cSkill = null;
			cGuildSkillLevelInfo cGuildSkillLevelInfo = null;
			// If the guild has no relic-effect skill, cGuildSkillLevelInfo stays null and only
			// equipped guild relics contribute.
			if (pGuild.pGSkill != null)
			{
				cSkill = pGuild.pGSkill.GetGuildSkill(cGuildSkillInfo.e_Type.skill_guildreliceffect);
			}
			if (cSkill != null)
			{
				cGuildSkillLevelInfo = cSkillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.skill_guildreliceffect, cSkill.iLevel);
			}
			for (int i = 0; i < itemList.Count; i++)
			{
				CItem cItem = itemList[i];
				// Only relics whose eTankDeal is none feed the shared option stats here.
				if (cItem != null && cItem.eItemType == CItem.e_Type.guildrelic && cItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none)
				{
					if (cItem.bEquipGuildRelic)
					{
						// An equipped guild relic gives its full value: level stats times
						// fOptionValue1.
						AddOptionStats(cItem.sRelicInfo.eOption, cItem.RelricLevelStats() * cItem.sRelicInfo.fOptionValue1);
					}
					else if (cGuildSkillLevelInfo != null)
					{
						// An unequipped relic gives iValue1 percent of that value; for example
						// level stats 10, fOptionValue1 2 and iValue1 30 give 10 * 2 * 30 / 100 =
						// 6.
						AddOptionStats(cItem.sRelicInfo.eOption, cItem.RelricLevelStats() * cItem.sRelicInfo.fOptionValue1 * (float)cGuildSkillLevelInfo.iValue1 / 100f);
					}
				}
			}
		}
		// Regular relics contribute on every map and with any team type.
		itemList = GetItemList(CItem.e_Type.relic);
		for (int j = 0; j < itemList.Count; j++)
		{
			CItem cItem2 = itemList[j];
			if (cItem2 != null && cItem2.eItemType == CItem.e_Type.relic && cItem2.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none)
			{
				AddOptionStats(cItem2.sRelicInfo.eOption, cItem2.RelricLevelStats() * cItem2.sRelicInfo.fOptionValue1);
			}
		}
		itemList = GetItemList(CItem.e_Type.emblem);
		for (int k = 0; k < itemList.Count; k++)
		{
			CItem cItem3 = itemList[k];
			// Each emblem adds the same fValue to each of its three option types.
			if (cItem3 != null && cItem3.eItemType == CItem.e_Type.emblem && cItem3.pEmblem != null)
			{
				AddOptionStats(cItem3.pEmblem.eOptionType, cItem3.pEmblem.fValue);
				AddOptionStats(cItem3.pEmblem.eOptionType2, cItem3.pEmblem.fValue);
				AddOptionStats(cItem3.pEmblem.eOptionType3, cItem3.pEmblem.fValue);
			}
		}
		// Rank bonuses scale with rank minus one; at rank 5 this adds 20 time gold, 12 rebirth
		// points and 4 each to attack, defence and HP.
		AddOptionStats(CItem.e_OptionType.timeGoldIncrease, (sHunterRank - 1) * 5);
		AddOptionStats(CItem.e_OptionType.rebirthPointIncrease, (sHunterRank - 1) * 3);
		// Ten per return, capped at 1000; for example 150 returns give 1500, clamped to 1000.
		int iMonsterGoldUp = iReturnCount * 10;
		if (iMonsterGoldUp > 1000)
		{
			iMonsterGoldUp = 1000;
		}
		AddOptionStats(CItem.e_OptionType.monsterGoldUp, iMonsterGoldUp);
		AddOptionStats(CItem.e_OptionType.attackIncrease, sHunterRank - 1);
		AddOptionStats(CItem.e_OptionType.defenceIncrease, sHunterRank - 1);
		AddOptionStats(CItem.e_OptionType.hpIncrease, sHunterRank - 1);
		int characterCount = GetCharacterCount();
		int iExtraGrade = GetTotalCharacterGrade() - characterCount;
		int iExtraMastery = GetTotalCharacterMastery() - characterCount;
		// Example: 6 characters with grade total 10 and mastery total 8 give (6 - 4) * 5 + (10 -
		// 6) * 3 + (8 - 6) * 3 = 28. With fewer than 4 characters the result can go negative,
		// which the clamp below turns into 0.
		int iMultiCharBonus = (characterCount - 4) * 5 + iExtraGrade * 3 + iExtraMastery * 3;
		if (iMultiCharBonus < 0)
		{
			iMultiCharBonus = 0;
		}
		int iTeamExtraGrade = 0;
		// The team for the resolved team type is needed both for the team-passive grade bonus and
		// for the inner-team checks further down; looking it up also updates its skin index.
		cTeamInfo team = GetTeam(eTeamType, false);
		if (team != null)
		{
			iTeamExtraGrade = team.GetTotalCharacterGrade(this) - team.CharacterCount();
			team.SetSkinIndex(this);
		}
		AddOptionStats(CItem.e_OptionType.multiCharCountAttackIncrease, iMultiCharBonus);
		AddOptionStats(CItem.e_OptionType.multiCharCountDefenceIncrease, iMultiCharBonus);
		AddOptionStats(CItem.e_OptionType.multiCharCountHPIncrease, iMultiCharBonus);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// Bonus scales with the held count of item 410007; for example 3 held with fEtcValue 0.5
		// add 1.5 move speed.
		int itemCount = GetItemCount(410007);
		if (itemCount > 0)
		{
			stEtcInfo etcInfo = cItemControl.GetEtcInfo(410007);
			float fMoveSpeed = (float)itemCount * etcInfo.fEtcValue;
			AddOptionStats(CItem.e_OptionType.moveSpeedIncrease, fMoveSpeed);
		}
		itemCount = GetItemCount(410008);
		if (itemCount > 0)
		{
			stEtcInfo etcInfo2 = cItemControl.GetEtcInfo(410008);
			float fReturnStageGo = (float)itemCount * etcInfo2.fEtcValue;
			AddOptionStats(CItem.e_OptionType.returnStageGo, fReturnStageGo);
		}
		CSkillControl cSkillControl2 = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		// The condition reduces to a rotation map together with either both include flags or
		// bTeamPowerLevel. The guild-granted boost is preferred, and the user variant is the
		// fallback.
		if (((eMapType == stMapInfo.e_Type.rotation && bIncludeSkillStats && bIncludeLevel) || bTeamPowerLevel) && eMapType == stMapInfo.e_Type.rotation)
		{
			stLiveItem stLiveItem = GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_normal, false);
			if (stLiveItem == null)
			{
				stLiveItem = GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_normal_user, false);
			}
			if (stLiveItem != null)
			{
				int guildSkillIndex = stLiveItem.GetGuildSkillIndex(stLiveItem.eLiveType);
				// The boost's fItemValue, passed through CDefine.ToHalfAdjust and cast to int,
				// serves as the guild skill level.
				cGuildSkillLevelInfo guildSkillLevelInfo2 = cSkillControl2.GetGuildSkillLevelInfo(guildSkillIndex, (int)CDefine.ToHalfAdjust(stLiveItem.fItemValue, 2.0));
				if (guildSkillLevelInfo2 != null)
				{
					AddOptionStats(CItem.e_OptionType.lastAttackIncrease, guildSkillLevelInfo2.iValue1);
					AddOptionStats(CItem.e_OptionType.lastDefenceIncrease, guildSkillLevelInfo2.iValue2);
					AddOptionStats(CItem.e_OptionType.lastHPIncrease, guildSkillLevelInfo2.iValue3);
				}
			}
		}
		// Day-of-week and time maps apply their own guild skill boosts in the same way, without
		// depending on the include flags.
		if (eMapType == stMapInfo.e_Type.day_of_week)
		{
			stLiveItem stLiveItem2 = GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_dungeon, false);
			if (stLiveItem2 == null)
			{
				stLiveItem2 = GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_dungeon_user, false);
			}
			if (stLiveItem2 != null)
			{
				int guildSkillIndex2 = stLiveItem.GetGuildSkillIndex(stLiveItem2.eLiveType);
				cGuildSkillLevelInfo guildSkillLevelInfo3 = cSkillControl2.GetGuildSkillLevelInfo(guildSkillIndex2, (int)CDefine.ToHalfAdjust(stLiveItem2.fItemValue, 2.0));
				if (guildSkillLevelInfo3 != null)
				{
					AddOptionStats(CItem.e_OptionType.lastAttackIncrease, guildSkillLevelInfo3.iValue1);
					AddOptionStats(CItem.e_OptionType.lastDefenceIncrease, guildSkillLevelInfo3.iValue2);
					AddOptionStats(CItem.e_OptionType.lastHPIncrease, guildSkillLevelInfo3.iValue3);
				}
			}
		}
		else if (eMapType == stMapInfo.e_Type.time)
		{
			stLiveItem stLiveItem3 = GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_hellgate, false);
			if (stLiveItem3 == null)
			{
				stLiveItem3 = GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_hellgate_user, false);
			}
			if (stLiveItem3 != null)
			{
				int guildSkillIndex3 = stLiveItem.GetGuildSkillIndex(stLiveItem3.eLiveType);
				cGuildSkillLevelInfo guildSkillLevelInfo4 = cSkillControl2.GetGuildSkillLevelInfo(guildSkillIndex3, (int)CDefine.ToHalfAdjust(stLiveItem3.fItemValue, 2.0));
				if (guildSkillLevelInfo4 != null)
				{
					AddOptionStats(CItem.e_OptionType.lastAttackIncrease, guildSkillLevelInfo4.iValue1);
					AddOptionStats(CItem.e_OptionType.lastDefenceIncrease, guildSkillLevelInfo4.iValue2);
					AddOptionStats(CItem.e_OptionType.lastHPIncrease, guildSkillLevelInfo4.iValue3);
				}
			}
		}
		// Pet passives apply only on rotation maps with both include flags set.
		if (eMapType == stMapInfo.e_Type.rotation && bIncludeSkillStats && bIncludeLevel && lstPet != null)
		{
			CPetControl cPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
			CPet cPet = null;
			stPetInfo petInfo = null;
			for (int l = 0; l < lstPet.Count; l++)
			{
				cPet = lstPet[l];
				if (cPet != null)
				{
					petInfo = cPetControl.GetPetInfo(cPet.iPetIndex);
					if (petInfo != null)
					{
						// Integer division gives the tier; level 27 is tier 2 and adds the first
						// three passive values. Level 50 or more reaches tier 5 and adds all six.
						int iPetTier = UnityEngine.Mathf.FloorToInt(cPet.iLevel / 10);
						stSkillPassive skillPassive = cSkillControl2.GetSkillPassive(petInfo.iPassiveType);
						// Only party-wide pet passives count; other kinds are ignored.
						if (skillPassive.eParty == stSkillPassive.e_Party.party)
						{
							float fPassiveValue = petInfo.fPassive1lv;
							if (iPetTier >= 1)
							{
								fPassiveValue += petInfo.fPassive2lv;
							}
							if (iPetTier >= 2)
							{
								fPassiveValue += petInfo.fPassive3lv;
							}
							if (iPetTier >= 3)
							{
								fPassiveValue += petInfo.fPassive4lv;
							}
							if (iPetTier >= 4)
							{
								fPassiveValue += petInfo.fPassive5lv;
							}
							if (iPetTier >= 5)
							{
								fPassiveValue += petInfo.fPassive6lv;
							}
							AddOptionStats(skillPassive.eOptionType, fPassiveValue);
						}
					}
				}
			}
		}
		CCharacter cCharacter = null;
		// Only passive skills are scanned. Party passives apply whether or not the character is in
		// the team. Team passives need skill power above 0. Inner-team passives also need the
		// character to be in the current team.
		for (int m = 0; m < lstCharacter.Count; m++)
		{
			cCharacter = lstCharacter[m];
			if (cCharacter == null)
			{
				continue;
			}
			for (int n = 0; n < cCharacter.lstSkillInfo.Count; n++)
			{
				if (cCharacter.lstSkillInfo[n].eActive != CCharacter.cSkillInfo.e_Active.passive)
				{
					continue;
				}
				CCharacter.cSkillInfo cSkillInfo = cCharacter.lstSkillInfo[n];
				stSkillPassive skillPassive2 = cSkillControl2.GetSkillPassive(cSkillInfo.iIndex);
				if (skillPassive2.eParty == stSkillPassive.e_Party.party)
				{
					// An azit character's option types from azitdungeonMaster upward apply only
					// when they match the team type, and they are converted into relic attack and
					// defence increases. When the team type does not match, nothing is added,
					// because these types never reach the branches below.
					if (cCharacter.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit && skillPassive2.eOptionType >= CItem.e_OptionType.azitdungeonMaster)
					{
						if (skillPassive2.eOptionType == CItem.e_OptionType.azitdungeonMaster && eTeamType == e_TeamType.day_of_week || ((skillPassive2.eOptionType == CItem.e_OptionType.azithellgateMaster && eTeamType == e_TeamType.time) || (skillPassive2.eOptionType == CItem.e_OptionType.azitraidMaster && eTeamType == e_TeamType.guild_raid || (skillPassive2.eOptionType == CItem.e_OptionType.azitnewraidMaster && eTeamType == e_TeamType.guild_newraid))))
						{
							// Every table-driven passive value is fBaseValue plus GetIncrease at
							// skill power minus one.
							AddOptionStats(CItem.e_OptionType.multiRelricAttackIncrease, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
							AddOptionStats(CItem.e_OptionType.multiRelricDefenceIncrease, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						}
					}
					else if (skillPassive2.eOptionType == CItem.e_OptionType.hpdefenceIncrease)
					{
						// This combined option is split into separate HP and defence increases of
						// equal value.
						AddOptionStats(CItem.e_OptionType.hpIncrease, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						AddOptionStats(CItem.e_OptionType.defenceIncrease, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
					}
					else if (skillPassive2.eOptionType == CItem.e_OptionType.weaponarmorGardeValueUp)
					{
						// This combined option is split into separate weapon and armor grade
						// increases of equal value.
						AddOptionStats(CItem.e_OptionType.weaponGradeValueUp, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						AddOptionStats(CItem.e_OptionType.armorGradeValueUp, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
					}
					else
					{
						AddOptionStats(skillPassive2.eOptionType, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
					}
				}
				else if (skillPassive2.eParty == stSkillPassive.e_Party.team && cCharacter.lstSkillInfo[n].iSkillPower > 0)
				{
					// Team passives add 0.6 for each grade above 1 across the current team. For
					// example, 5 members with grade total 12 give (12 - 5) * 0.6 = 4.2 on top of
					// the table value. iTeamExtraGrade stays 0 when no team exists for the team type.
					AddOptionStats(skillPassive2.eOptionType, (float)iTeamExtraGrade * 0.6f + skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
				}
				else
				{
					// This skips any inner-team passive with no power, any character outside the
					// team, and any case with no team, so `team` is non-null in every case below.
					if (skillPassive2.eParty != stSkillPassive.e_Party.innerTeam || cCharacter.lstSkillInfo[n].iSkillPower <= 0 || team == null || !team.CheckTeam(cCharacter.iCharacterIndex))
					{
						continue;
					}
					switch (skillPassive2.eOptionType)
					{
					case CItem.e_OptionType.charCoreGodsBless:
					case CItem.e_OptionType.charCoreGisado:
					case CItem.e_OptionType.charCoreDangerMan:
					case CItem.e_OptionType.charCoreAlcoholParty:
					case CItem.e_OptionType.charCoreSpiritualEyes:
					case CItem.e_OptionType.charCoreBigBrother:
					case CItem.e_OptionType.charCoreSacrifice:
					case CItem.e_OptionType.charCoreWeaponBreak:
					case CItem.e_OptionType.charCoreAshe:
						AddOptionStats(skillPassive2.eOptionType, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						break;
					// These three add the raw skill power instead of the table value.
					case CItem.e_OptionType.charCoreMagicSquare:
					case CItem.e_OptionType.charCoreStrategy:
					case CItem.e_OptionType.charCoreTeamSpirit:
						AddOptionStats(skillPassive2.eOptionType, (float)cSkillInfo.iSkillPower);
						break;
					case CItem.e_OptionType.charCoreHitMe:
					{
						// btDieState 0 means the unit is alive or absent. State 1 means it died
						// more than 2 seconds ago, and state 2 means it died within the last 2
						// seconds.
						byte btDieState = 0;
						CUnitManager cUnitManager2 = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
						if (cUnitManager2 != null)
						{
							CUnit unit = cUnitManager2.GetUnit(team.GetUnitIndexAtCharacter(cCharacter.iCharacterIndex), false);
							if (unit != null && unit.pUnitInfo.bDied)
							{
								btDieState = 1;
								if (UnityEngine.Time.time <= unit.pUnitInfo.fDieTime + 2f)
								{
									btDieState = 2;
								}
							}
						}
						float fPassiveValue = skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1);
						// A unit that has been dead for a while adds nothing.
						if (btDieState == 1)
						{
							fPassiveValue = 0f;
						}
						else if (btDieState == 2)
						{
							// For a fresh death the value is multiplied by 1.5, for example 10
							// becomes 15. A trigger is scheduled to remove this option stat 2
							// seconds later.
							fPassiveValue *= 1.5f;
							CTriggerManager cTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
							if (cTriggerManager != null)
							{
								cTriggerManager.CreateTrigger(new CTriggerUserInfoRemoveOptionStats(UnityEngine.Time.time + 2f, 0f, skillPassive2.eOptionType));
							}
						}
						if (fPassiveValue > 0f)
						{
							AddOptionStats(skillPassive2.eOptionType, fPassiveValue);
						}
						break;
					}
					case CItem.e_OptionType.charCoreBoyScout:
						// Needs at least 4 male members in the team; the female-based cases below
						// need at least 4 female members.
						if (team.btMaleCount >= 4)
						{
							AddOptionStats(skillPassive2.eOptionType, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						}
						break;
					case CItem.e_OptionType.charCoreGirlScout:
					case CItem.e_OptionType.charCoreSpaceTwist:
						if (team.btFemaleCount >= 4)
						{
							AddOptionStats(skillPassive2.eOptionType, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						}
						break;
					case CItem.e_OptionType.charCoreAfterImage:
					case CItem.e_OptionType.charCoreNarcist:
					case CItem.e_OptionType.charCoreHallucination:
					{
						// These passives apply only while the character's unit is not dead;
						// without a unit manager the unit counts as alive.
						bool bUnitDied = false;
						CUnitManager cUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
						if (cUnitManager != null)
						{
							CUnit unit2 = cUnitManager.GetUnit(team.GetUnitIndexAtCharacter(cCharacter.iCharacterIndex), false);
							if (unit2 != null && unit2.pUnitInfo.bDied)
							{
								bUnitDied = true;
							}
						}
						if (!bUnitDied)
						{
							AddOptionStats(skillPassive2.eOptionType, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						}
						break;
					}
					case CItem.e_OptionType.charCoreStateTimeReduce:
						// This core passive feeds the general stateTimeReduce option and not its
						// own type.
						AddOptionStats(CItem.e_OptionType.stateTimeReduce, skillPassive2.fBaseValue + skillPassive2.GetIncrease(cCharacter.sCharacterInfo.eCharacter, cSkillInfo.iSkillPower - 1));
						break;
					}
				}
			}
		}
		// This reads option stats accumulated above, so it must run after the passive loops. Each
		// upgrade's material cost at level plus smelt minus one is scaled by the grade-specific
		// option stat (type 132 plus grade minus one), rounded as a percentage. For example, cost
		// 500 with stat 0.05 gives 500 * 5 / 10000 = 0.25.
		float fUpgradeBonus = 0f;
		for (int iChar = 0; iChar < lstCharacter.Count; iChar++)
		{
			cCharacter = lstCharacter[iChar];
			if (cCharacter == null || cCharacter.lstItemUpgrade.Count <= 0)
			{
				continue;
			}
			foreach (CCharacter.cItemUpgrade item in cCharacter.lstItemUpgrade)
			{
				float fUpgradeCost = cItemControl.GetMaterialCost(item.sEquipInfo.strValueSpirit, (short)(item.sLevel + (item.sSmeltLevel - 1)));
				fUpgradeCost = fUpgradeCost * (float)CDefine.ToHalfAdjust(GetOptionStats((CItem.e_OptionType)(132 + item.sEquipInfo.btGrade - 1)) * 100f, 0.0) / 10000f;
				fUpgradeBonus += fUpgradeCost;
			}
		}
		AddOptionStats(CItem.e_OptionType.multiCharCountAttackIncrease, fUpgradeBonus);
		AddOptionStats(CItem.e_OptionType.multiCharCountDefenceIncrease, fUpgradeBonus);
		AddOptionStats(CItem.e_OptionType.multiCharCountHPIncrease, fUpgradeBonus);
		// Note the argument order: bFillHP comes first here, unlike in this method's own parameter
		// list.
		for (int iChar = 0; iChar < lstCharacter.Count; iChar++)
		{
			cCharacter = lstCharacter[iChar];
			cCharacter.ResetStatsPoint(bFillHP, bIncludeSkillStats, bIncludeLevel, eTeamType);
		}
	}

	/// <summary>
	/// Recomputes one slot-0 character with default flags, without rebuilding the account option
	/// stats.
	/// </summary>
	public void ResetStatsPoint(int iCharacter)
	{
		CCharacter character = GetCharacter(iCharacter);
		if (character != null)
		{
			character.ResetStatsPoint(false, true, true, e_TeamType.none);
		}
	}

	/// <summary>
	/// Assumes the character exists, since GetCharacter returns null for an unknown index.
	/// </summary>
	public stSkillLevel GetSkillLevel(int iSkill, int _iCharacterIndex)
	{
		return GetCharacter(_iCharacterIndex).GetSkillLevel(iSkill);
	}

	public short GetLevel(int iExp = 0)
	{
		return pMainCharacter.GetLevel(iExp);
	}

	/// <summary>
	/// A missing pet is added at level 0; the stats are rebuilt even when the pet is already owned.
	/// </summary>
	public void NewPet(int iIndex)
	{
		if (!CheckPet(iIndex))
		{
			CPet cPet = new CPet();
			cPet.iPetIndex = iIndex;
			cPet.iLevel = 0;
			AddPet(cPet);
		}
		ResetStatsPoint();
	}

	/// <summary>
	/// Does nothing when the character is already owned. Otherwise it builds the character,
	/// registers skin 0, seeds its skills and upgrade entries, reports progress, and then rebuilds
	/// the stats and refreshes the UI.
	/// </summary>
	public void NewCharacter(int iIndex, bool bSelected = false, float fDelay = 0f)
	{
		if (CheckCharacter(iIndex))
		{
			return;
		}
		CCharacter cCharacter = new CCharacter();
		cCharacter.iCharacterIndex = iIndex;
		cCharacter.iExperience = 0;
		// Skin 0 is recorded in dicSkin as the default, which GetSkinCount later discounts.
		cCharacter.iReservSkin = (cCharacter.iSkin = 0);
		cCharacter.bSelected = bSelected;
		cCharacter.btGrade = 1;
		cCharacter.btMastery = 1;
		cCharacter.btMasterRank = 0;
		AddCharacter(cCharacter);
		AddSkin(cCharacter.iCharacterIndex, 0);
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(cCharacter.iCharacterIndex);
		// The grade is raised to the table minimum after AddCharacter has computed stats at grade
		// 1; the ResetStatsPoint near the end recomputes them with the real grade.
		cCharacter.btGrade = characterInfo.btMinimunRank;
		for (byte b = 0; b < characterInfo.lstSkill.Count; b = (byte)(b + 1))
		{
			CCharacter.cSkillInfo cSkillInfo = new CCharacter.cSkillInfo();
			// A leading 'a' marks an active skill, so "a105" gives active skill 105. Any other
			// string is parsed whole as a passive index, so "230" gives passive 230. int.Parse
			// throws on non-numeric text.
			if (characterInfo.lstSkill[b][0] == 'a')
			{
				cSkillInfo.eActive = CCharacter.cSkillInfo.e_Active.active;
				cSkillInfo.iIndex = int.Parse(characterInfo.lstSkill[b].Substring(1, characterInfo.lstSkill[b].Length - 1));
			}
			else
			{
				cSkillInfo.eActive = CCharacter.cSkillInfo.e_Active.passive;
				cSkillInfo.iIndex = int.Parse(characterInfo.lstSkill[b]);
			}
			cSkillInfo.btSlot = (byte)(b + 1);
			// Only slots 1 and 2 start with power 1. Later skills start at 0, so their team and
			// inner-team passives stay inactive until their power is raised.
			cSkillInfo.SetSkillPower((b <= 1) ? 1 : 0);
			cCharacter.SetSkill(cSkillInfo);
		}
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// Each equip belonging to this character gets an upgrade entry at level 0 and smelt 0;
		// entries with index 0 are skipped.
		foreach (int key in cItemControl.dicEquipInfo.Keys)
		{
			if (cItemControl.dicEquipInfo.ContainsKey(key))
			{
				stEquipInfo stEquipInfo = cItemControl.dicEquipInfo[key];
				if (stEquipInfo.iIndex != 0 && stEquipInfo.iCharacter == cCharacter.iCharacterIndex)
				{
					SetItemUpgrade(cCharacter.iCharacterIndex, stEquipInfo.iIndex, 0, 0);
				}
			}
		}
		QuestProcess(CQuestControl.e_Action.levelupCharacter, 1, 0, cCharacter.iCharacterIndex, 0, 0);
		QuestProcess(CQuestControl.e_Action.starCharacter, 1, 0, cCharacter.iCharacterIndex, 0, 0);
		QuestProcess(CQuestControl.e_Action.levelupWeapon, 1, 0, cCharacter.iCharacterIndex, 0, 0);
		QuestProcess(CQuestControl.e_Action.levelupArmor, 1, 0, cCharacter.iCharacterIndex, 0, 0);
		QuestProcess(CQuestControl.e_Action.levelupGlove, 1, 0, cCharacter.iCharacterIndex, 0, 0);
		QuestProcess(CQuestControl.e_Action.levelupShoes, 1, 0, cCharacter.iCharacterIndex, 0, 0);
		int characterCount = GetCharacterCount();
		// getHunter receives the total roster size, while the other quest actions above receive
		// the new character's index.
		QuestProcess(CQuestControl.e_Action.getHunter, 1, 0, characterCount, 0, 0);
		// The formation tutorial is triggered once the roster reaches 5 characters.
		if (characterCount >= 5)
		{
			CTutorialControl cTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			cTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_fomation);
		}
		// The achievement is reported only for Google logins, and only when an ID exists for the
		// current roster size.
		if (CSingleton<CFileControl>.Instance.eLoginType == CFileControl.e_LoginType.google)
		{
			CAchieveControl cAchieveControl = (CAchieveControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ACHIEVE_CONTROL);
			string achieveID = cAchieveControl.GetAchieveID(stAchieve.e_Type.hunter, (byte)CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, characterCount);
			if (!string.IsNullOrEmpty(achieveID))
			{
				CSingleton<CGlobalUI>.Instance.bOnAlarmGoogle = true;
				CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = true;
				CSingleton<CClient>.Instance.SocialReportProgress(achieveID, 100.0);
			}
		}
		// Indexes 0 and 1 skip tracking and the new-character presentation; index 99 passes
		// "azit_get_set" as the extra value.
		if (iIndex != 0 && iIndex != 1)
		{
			CSingleton<CClient>.Instance.TrackEvent("Character", "New", iIndex.ToString(), string.Empty, 1L);
			List<stNewCharacter> list = new List<stNewCharacter>();
			list.Add(new stNewCharacter(iIndex, false, (iIndex != 99) ? string.Empty : "azit_get_set"));
			CTutorialControl cTutorialControl2 = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			cTutorialControl2.pUI.StartCoroutine(cTutorialControl2.GetNewCharacter(fDelay, list));
		}
		// Runs after the grade, skills and upgrades are set, so the rebuilt stats include them;
		// open character and formation screens are then redrawn.
		ResetStatsPoint();
		CChildUI childUI = cCharacterControl.pUI.GetChildUI(CChildUI.EChildID.character);
		if (childUI != null)
		{
			((CChildCharacterUI)childUI).ResetDisplay();
		}
		childUI = cCharacterControl.pUI.GetChildUI(CChildUI.EChildID.formation);
		if (childUI != null)
		{
			((CChildFormationUI)childUI).ResetDisplay();
		}
	}

	/// <summary>
	/// No duplicate check is made here; NewPet makes one before calling.
	/// </summary>
	public void AddPet(CPet pPet)
	{
		pPet.SetUserInfo(this);
		lstPet.Add(pPet);
	}

	/// <summary>
	/// The character's stats are computed before it joins lstCharacter, so its own entry is not in
	/// the roster at that moment; duplicates are not checked.
	/// </summary>
	public void AddCharacter(CCharacter pCharacter)
	{
		pCharacter.SetUserInfo(this);
		pCharacter.ResetStatsPoint(true, true, true, e_TeamType.none);
		lstCharacter.Add(pCharacter);
	}

	/// <summary>
	/// Marks exactly one character as selected and main, and applies the skin only to that one. An
	/// unknown index leaves the selection unchanged.
	/// </summary>
	public void ChangeCharacter(int iSelectCharacter, int iSkin)
	{
		if (!CheckCharacter(iSelectCharacter))
		{
			return;
		}
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			if (lstCharacter[i].iCharacterIndex == iSelectCharacter)
			{
				pMainCharacter = lstCharacter[i];
				lstCharacter[i].bSelected = true;
				lstCharacter[i].iSkin = iSkin;
			}
			else
			{
				lstCharacter[i].bSelected = false;
			}
		}
	}

	/// <summary>
	/// Looks only at slot 0; when no character matches, GetCharacter gives null and List.Remove
	/// leaves the list as it is.
	/// </summary>
	public void RemoveCharacter(int iCharacterIndex)
	{
		CCharacter character = GetCharacter(iCharacterIndex);
		lstCharacter.Remove(character);
	}

	/// <summary>
	/// The character is appended only when no entry has the same index and slot; either way it is
	/// bound to this user and recomputed.
	/// </summary>
	public void UpdateCharacter(CCharacter pCharacter, byte btSlot = 0)
	{
		CCharacter character = GetCharacter(pCharacter.iCharacterIndex, btSlot);
		if (character == null)
		{
			lstCharacter.Add(pCharacter);
		}
		pCharacter.SetUserInfo(this);
		pCharacter.ResetStatsPoint(true, true, true, e_TeamType.none);
	}

	/// <summary>
	/// Returns the first character of that kind, or null.
	/// </summary>
	public CCharacter GetCharacter(stCharacterInfo.e_Character eCharacter)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (cCharacter.sCharacterInfo.eCharacter == eCharacter)
			{
				return cCharacter;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches index and slot together; slot defaults to 0.
	/// </summary>
	public CCharacter GetCharacter(int iIndex, byte btSlot = 0)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (cCharacter.iCharacterIndex == iIndex && cCharacter.btSlot == btSlot)
			{
				return cCharacter;
			}
		}
		return null;
	}

	/// <summary>
	/// Every pet with that index is updated; no stats are recomputed.
	/// </summary>
	public void SetPetLevel(int iPetIndex, int iLevel)
	{
		CPet cPet = null;
		for (int i = 0; i < lstPet.Count; i++)
		{
			cPet = lstPet[i];
			if (cPet.iPetIndex == iPetIndex)
			{
				cPet.iLevel = iLevel;
			}
		}
	}

	public CPet GetPet(int iPetIndex)
	{
		CPet cPet = null;
		for (int i = 0; i < lstPet.Count; i++)
		{
			cPet = lstPet[i];
			if (cPet.iPetIndex == iPetIndex)
			{
				return cPet;
			}
		}
		return null;
	}

	public bool CheckPet(int iIndex)
	{
		for (int i = 0; i < lstPet.Count; i++)
		{
			if (lstPet[i].iPetIndex == iIndex)
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckCharacter(int iIndex)
	{
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			if (lstCharacter[i].iCharacterIndex == iIndex)
			{
				return true;
			}
		}
		return false;
	}

	public void SetSkill(int iCharacterIndex, CCharacter.cSkillInfo pSkill, byte btSlot = 0)
	{
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			if (lstCharacter[i].iCharacterIndex == iCharacterIndex && lstCharacter[i].btSlot == btSlot)
			{
				lstCharacter[i].SetSkill(pSkill);
				break;
			}
		}
	}

	/// <summary>
	/// One per character is subtracted for the default skin 0 added by NewCharacter; lists {0,3,5}
	/// and {0} give 2 + 0 = 2.
	/// </summary>
	public int GetSkinCount()
	{
		int iSkinCount = 0;
		foreach (int key in dicSkin.Keys)
		{
			iSkinCount += dicSkin[key].Count - 1;
		}
		return iSkinCount;
	}

	public void AddSkin(int iCharacterIndex, int iSkinIndex)
	{
		if (!dicSkin.ContainsKey(iCharacterIndex))
		{
			dicSkin.Add(iCharacterIndex, new List<int>());
		}
		// Adding a skin that is already owned leaves the list unchanged.
		if (!dicSkin[iCharacterIndex].Exists((int value) => iSkinIndex == value))
		{
			dicSkin[iCharacterIndex].Add(iSkinIndex);
		}
	}

	public bool CheckHaveSkin(int iCharacterIndex, int iSkinIndex)
	{
		if (dicSkin.ContainsKey(iCharacterIndex))
		{
			for (int i = 0; i < dicSkin[iCharacterIndex].Count; i++)
			{
				if (dicSkin[iCharacterIndex][i] == iSkinIndex)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Stops at the first character matching both index and slot.
	/// </summary>
	public void SetItemUpgrade(int iCharacter, int iIndex, short sLevel, short sSmelt, int iExperience = 0, byte btSlot = 0)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (iCharacter == cCharacter.iCharacterIndex && cCharacter.btSlot == btSlot)
			{
				cCharacter.SetItemUpgrade(iIndex, sLevel, sSmelt, iExperience);
				break;
			}
		}
	}

	/// <summary>
	/// Unlike the slot overload, this applies to every character with that index, with a stat reset
	/// requested.
	/// </summary>
	public void SetItemUpgrade(int iCharacter, int iIndex)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (iCharacter == cCharacter.iCharacterIndex)
			{
				cCharacter.SetItemUpgrade(iIndex, true);
			}
		}
	}

	/// <summary>
	/// Applies to every character with that index, with a stat reset requested.
	/// </summary>
	public void SetItemSmelt(int iCharacter, int iIndex)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (iCharacter == cCharacter.iCharacterIndex)
			{
				cCharacter.SetItemSmelt(iIndex, true);
			}
		}
	}

	/// <summary>
	/// Acts on the main character chosen by ChangeCharacter.
	/// </summary>
	public void SetItemUpgrade(int iIndex, bool bResetStat = true)
	{
		pMainCharacter.SetItemUpgrade(iIndex, bResetStat);
	}

	/// <summary>
	/// The first match by index wins; an unknown character yields level 1.
	/// </summary>
	public short GetEquipLevel(int iCharacter, int iIndex)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (iCharacter == cCharacter.iCharacterIndex)
			{
				return cCharacter.GetEquipLevel(iIndex);
			}
		}
		return 1;
	}

	/// <summary>
	/// The first match by index wins; an unknown character yields 1.
	/// </summary>
	public short GetEquipHighLevel(int iCharacter, CItem.e_ItemPart ePart)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (iCharacter == cCharacter.iCharacterIndex)
			{
				return cCharacter.GetEquipHighLevel(ePart);
			}
		}
		return 1;
	}

	/// <summary>
	/// Matches by index only, taking the first character in any slot; returns null when none
	/// matches.
	/// </summary>
	public CCharacter.cItemUpgrade GetItemUpgrade(int iCharacter, CItem.e_ItemPart ePart)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (iCharacter == cCharacter.iCharacterIndex)
			{
				return cCharacter.GetItemUpgrade(ePart);
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by index only, taking the first character in any slot; returns null when none
	/// matches.
	/// </summary>
	public CCharacter.cItemUpgrade GetItemUpgrade(int iCharacter, int iIndex)
	{
		CCharacter cCharacter = null;
		for (int i = 0; i < lstCharacter.Count; i++)
		{
			cCharacter = lstCharacter[i];
			if (iCharacter == cCharacter.iCharacterIndex)
			{
				return cCharacter.GetItemUpgrade(iIndex);
			}
		}
		return null;
	}
}
