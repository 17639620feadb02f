/*
 * Handles a press on a character stat button by opening a stats-detail popup once and filling its
 * title and breakdown labels for the stat bound to that button. The button's UI data supplies a
 * character index and an option type. Attack, defence and HP take one path that shows a
 * whole-number total; every other option takes a percentage path. Each path splits again on
 * whether the user owns the character: an owned character uses its own option totals and upgrade
 * levels, while an unowned one uses user-wide totals and level-1 table data. Every positive source
 * becomes one "label +value%" line, and a fallback text is shown when no line is produced.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using ScottGarland;

public partial class CUI : MonoBehaviour
{
	/// <summary>
	/// data must be the pressed button's GameObject. Its name keys the UI data registered for the
	/// OnPress trigger: the first value is the character index and the second is the option type.
	/// </summary>
	public void EH_btn_PressCharStats(System.Object data)
	{
		// Returns early when nothing is bound, because unboxing a null object to int on the next
		// line would throw NullReferenceException.
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;
		
		int iCharacterIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		CItem.e_OptionType eOptionType = (CItem.e_OptionType)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
			
		// Suffix that tags the popup's dynamic UI entries. Every later label lookup appends it, so
		// it must match the tag given to AddDynamicUI.
		string SearchItemDetail = "ItemDetail";
		
		// The popup is instantiated only when no tagged clone exists. A later press reuses that
		// popup in its first position, and only its two labels are rewritten below.
		if (GetUI(SbString("popup_stats_info(Clone)", SearchItemDetail)) == null)
		{
			var popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_stats_info"));
			AddDynamicUI(popup.transform, "Anchor", SearchItemDetail);
			AddPopupUI(popup.name, CChildUI.EChildID.none);
			// The popup is placed at the pressed button's global position, with z overridden
			// before the position is applied.
			Vector3 vtPosition = GetGlobalPosition(((GameObject)data).name);
			vtPosition.z = -2000f;
			SetLocalPosition(popup.name, vtPosition);
		}

		CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CSkillControl skillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		// charInfo is the table entry for the index and is used even when the user does not own
		// the character. In that case GetCharacter below returns null, which selects the unowned
		// branches.
		stCharacterInfo charInfo = characterControl.GetCharacterInfo(iCharacterIndex);
		
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cTeamInfo team = userInfo.GetTeam(0);
		List<CItem> reliclist = userInfo.GetItemList(CItem.e_Type.relic);

		// Running pet total that stays 0 unless the character exists and is in team 0. Both stat
		// paths display it, and the percentage path also subtracts it from the honor remainder.
		float iPetSkillValue = 0;
		CCharacter character = userInfo.GetCharacter(iCharacterIndex);

		if (character != null && team != null && team.CheckTeam(character.iCharacterIndex) == true)
		{
			List<CPet> list = null;
			if (userInfo != null)
			{
				list = userInfo.lstPet;
			}
			// Maps the pressed option to the option that pet passives must carry. Attack, defence
			// and HP map to their "last" variants, three other options map to themselves, and any
			// other option leaves this as none.
			CItem.e_OptionType eOptionType_lastIncrease = CItem.e_OptionType.none;
			if (eOptionType == CItem.e_OptionType.attackIncrease)
				eOptionType_lastIncrease = CItem.e_OptionType.lastAttackIncrease;
			else if (eOptionType == CItem.e_OptionType.defenceIncrease)
				eOptionType_lastIncrease = CItem.e_OptionType.lastDefenceIncrease;
			else if (eOptionType == CItem.e_OptionType.hpIncrease)
				eOptionType_lastIncrease = CItem.e_OptionType.lastHPIncrease;
			else if (eOptionType == CItem.e_OptionType.criticalAttackIncrease)
				eOptionType_lastIncrease = CItem.e_OptionType.criticalAttackIncrease;
			else if (eOptionType == CItem.e_OptionType.moveSpeedIncrease)
				eOptionType_lastIncrease = CItem.e_OptionType.moveSpeedIncrease;
			else if (eOptionType == CItem.e_OptionType.defencePenetrateIncrease)
				eOptionType_lastIncrease = CItem.e_OptionType.defencePenetrateIncrease;

			CPetControl petControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
			CPet pet = null;
			stPetInfo petInfo = null;
			// Every pet in the user's list is scanned. Granted skills count only for equipped
			// pets, while the basic passive further down is added for any pet whose passive type
			// matches.
			for (int i = 0; i < list.Count; ++i)
			{
				pet = list[i];
				if (pet == null)
					continue;

				petInfo = petControl.GetPetInfo(pet.iPetIndex);

				if (petInfo == null)
					continue;

				// Every ten pet levels unlock one more basic passive tier. For example, iLevel 37
				// gives level 3, so tiers 1 to 4 are summed; level 5 or more adds all six tiers.
				int level = Mathf.FloorToInt(pet.iLevel / 10);
				if (pet.bEquip == true)
				{
					// 패시브 스킬
					for (int j = 0; j < petInfo.lstSkill.Count; ++j)
					{
						// 스킬가져오기
						int iSkillPower = pet.GetGradeAllSkillPower(j);

						// A skill power of 0 contributes nothing, so the passive lookup is skipped
						// for that skill.
						if (iSkillPower == 0)
							continue;

						// Skill ids are kept as strings in lstSkill and parsed here. A non-numeric
						// entry makes int.Parse throw FormatException.
						stSkillPassive skillPassive = skillControl.GetSkillPassive(int.Parse(petInfo.lstSkill[j]));

						if (skillPassive.eOptionType == eOptionType_lastIncrease)
						{
							// Adds the base value plus the increase step for power minus one, so
							// power 1 uses step 0. The character argument passed is always lucy.
							iPetSkillValue += skillPassive.fBaseValue + skillPassive.GetIncrease(stCharacterInfo.e_Character.lucy, iSkillPower - 1);
						}
					}
				}
					
				// 기본패시브
				float skillValue = petInfo.fPassive1lv;
				if (level >= 1) skillValue += petInfo.fPassive2lv;
				if (level >= 2) skillValue += petInfo.fPassive3lv;
				if (level >= 3) skillValue += petInfo.fPassive4lv;
				if (level >= 4) skillValue += petInfo.fPassive5lv;
				if (level >= 5) skillValue += petInfo.fPassive6lv;

				stSkillPassive skillPassive2 = skillControl.GetSkillPassive(petInfo.iPassiveType);
				
				if (skillPassive2.eOptionType == eOptionType_lastIncrease)
				{
					iPetSkillValue += skillValue;
				}
			}
			
		}

		// Attack, defence and HP show a whole-number total in the title with percentage sources
		// listed below. All other options take the percentage path in the else branch.
		if (eOptionType == CItem.e_OptionType.attackIncrease || eOptionType == CItem.e_OptionType.defenceIncrease || eOptionType == CItem.e_OptionType.hpIncrease)
		{
			// The attack set of text id and options is the default. The two branches below swap
			// every value to the defence or HP family, so the shared code further down reads the
			// right options.
			int tid = 10000006;
			CItem.e_ItemPart eItemPartOption = CItem.e_ItemPart.weapon;
			CItem.e_OptionType eOptionType_ValueUp = CItem.e_OptionType.none;
			CItem.e_OptionType eOptionType_Increase = CItem.e_OptionType.attackIncrease;
			CItem.e_OptionType eOptionType_MultiSkillBonusIncrease = CItem.e_OptionType.multiSkillBonusAttackIncrease;
			CItem.e_OptionType eOptionType_MultiEmblemIncrease = CItem.e_OptionType.multiRelricAttackIncrease;
			CItem.e_OptionType eOptionType_MultiCharCountIncrease = CItem.e_OptionType.multiCharCountAttackIncrease;
			CItem.e_OptionType eOptionType_MultiCharSkillCountIncrease = CItem.e_OptionType.multiCharSkillCountAttackIncrease;
			if (eOptionType == CItem.e_OptionType.defenceIncrease)
			{
				tid = 10000007;
				eItemPartOption = CItem.e_ItemPart.armor;
				eOptionType_ValueUp = CItem.e_OptionType.armorGradeValueUp;
				eOptionType_Increase = CItem.e_OptionType.defenceIncrease;
				eOptionType_MultiSkillBonusIncrease = CItem.e_OptionType.multiSkillBonusDefenceIncrease;
				eOptionType_MultiEmblemIncrease = CItem.e_OptionType.multiRelricDefenceIncrease;
				eOptionType_MultiCharCountIncrease = CItem.e_OptionType.multiCharCountDefenceIncrease;
				eOptionType_MultiCharSkillCountIncrease = CItem.e_OptionType.multiCharSkillCountDefenceIncrease;
			}
			else if (eOptionType == CItem.e_OptionType.hpIncrease)
			{
				tid = 10000005;
				eItemPartOption = CItem.e_ItemPart.glove;
				eOptionType_ValueUp = CItem.e_OptionType.gloveGradeValueUp;
				eOptionType_Increase = CItem.e_OptionType.hpIncrease;
				eOptionType_MultiSkillBonusIncrease = CItem.e_OptionType.multiSkillBonusHPIncrease;
				eOptionType_MultiEmblemIncrease = CItem.e_OptionType.multiRelricHPIncrease;
				eOptionType_MultiCharCountIncrease = CItem.e_OptionType.multiCharCountHPIncrease;
				eOptionType_MultiCharSkillCountIncrease = CItem.e_OptionType.multiCharSkillCountHPIncrease;
			}
			
			// 엠블럼 가져오기
			List<CItem> list = userInfo.GetItemList(CItem.e_Type.emblem);
			// Each emblem adds its fValue at most once, even when several of its three option
			// slots match, because the checks form an else-if chain. For example, two matching
			// emblems with values 1.5 and 2 give 3.5.
			float iMultiStats = 0;
			for (int i = 0; i < list.Count; ++i)
			{
				CItem item = list[i];

				if (item == null)
					continue;

				if (item.eItemType != CItem.e_Type.emblem)
					continue;
				if (item.pEmblem == null)
					continue;
					
				if (item.pEmblem.eOptionType == eOptionType_MultiEmblemIncrease)
					iMultiStats += item.pEmblem.fValue;
				else if (item.pEmblem.eOptionType2 == eOptionType_MultiEmblemIncrease)
					iMultiStats += item.pEmblem.fValue;
				else if (item.pEmblem.eOptionType3 == eOptionType_MultiEmblemIncrease)
					iMultiStats += item.pEmblem.fValue;
			}

			// 길드 유물 가져오기
			list = userInfo.GetItemList(CItem.e_Type.guildrelic);
			float iGuildRelicStats = 0;
			cGuild.cSkill guildSkill = null;
			cGuildSkillLevelInfo guildLevelInfo = null;
			// The guild relic-effect skill is resolved only when the user has a guild with a skill
			// set. Without it, guildLevelInfo stays null and unequipped guild relics add nothing.
			if (userInfo.pGuild != null)
			{
				if (userInfo.pGuild.pGSkill != null)
				{
					guildSkill = userInfo.pGuild.pGSkill.GetGuildSkill(cGuildSkillInfo.e_Type.skill_guildreliceffect);
				}
			}

			if (guildSkill != null)
			{
				guildLevelInfo = skillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.skill_guildreliceffect, guildSkill.iLevel);
			}

			// Scans the relic list, keeping entries whose item type is guildrelic, that have no
			// tank/deal restriction, and whose option is this stat's multi-emblem option.
			for (int i = 0; i < reliclist.Count; ++i)
			{
				CItem item = reliclist[i];
					
				if (item == null)
					continue;
				if (item.eItemType != CItem.e_Type.guildrelic)
					continue;
				if (item.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none)
					continue;	
				if (item.sRelicInfo.eOption == eOptionType_MultiEmblemIncrease)
				{
					// An equipped guild relic counts in full. An unequipped one counts at the
					// guild skill's iValue1 percent: level stats 3, option value 2 and iValue1 50
					// give 3 × 2 × 0.5 = 3.
					if (item.bEquipGuildRelic == true)
					{
						iGuildRelicStats += item.RelricLevelStats() * item.sRelicInfo.fOptionValue1;
					}
					else
					{
						if (guildLevelInfo != null)
						{
							iGuildRelicStats += item.RelricLevelStats() * item.sRelicInfo.fOptionValue1 * ((float)guildLevelInfo.iValue1 / 100f);
						}
					}
				}
			}

			// Owned character: every source below reads this character's own option totals and
			// current upgrade and smelt levels.
			if (character != null)
			{
				
				// The title shows the character's current attack value. It is replaced by defence
				// or max HP for those options, and the BigInteger is formatted through
				// InsertAlphabet.
				BigInteger biResult = character.pPlayerInfo.biDispAttack;
				if (eOptionType == CItem.e_OptionType.defenceIncrease)
					biResult = character.pPlayerInfo.biDeffence;
				else if (eOptionType == CItem.e_OptionType.hpIncrease)
					biResult = character.pPlayerInfo.biMaxHP;

				EditUILabelText(SbString("txt_stats_info_name", SearchItemDetail), 
					SbString(langControl.GetText(tid), " ", InsertAlphabet(biResult.ToString(), 2, false)));
	
				string strResult = string.Empty;
				float iResult = 0;

				// 장비 상승
				for (int i = 0; i < character.lstItemUpgrade.Count; ++i)
				{
					CCharacter.cItemUpgrade item = character.lstItemUpgrade[i];

					if (item == null)
						continue;

					// An upgrade can carry this stat in either option slot. Each matching slot
					// adds the upgrade and smelt values at the item's current levels, plus the
					// character's grade value-up option for the item's part. A part outside the
					// four cases adds no grade bonus.
					if (character.lstItemUpgrade[i].sEquipInfo.eOptionType1 == eOptionType)
					{
						iResult += itemControl.GetMaterialCost(item.sEquipInfo.strValueUpgrade1, item.sLevel);
						iResult += itemControl.GetMaterialCost(item.sEquipInfo.strValueSmelt1, item.sSmeltLevel);
						switch (character.lstItemUpgrade[i].sEquipInfo.eItemT_Part)
						{
						case CItem.e_ItemPart.weapon:
							iResult += character.GetOptionStats(CItem.e_OptionType.weaponGradeValueUp);
							break;
						case CItem.e_ItemPart.armor:
							iResult += character.GetOptionStats(CItem.e_OptionType.armorGradeValueUp);
							break;
						case CItem.e_ItemPart.glove:
							iResult += character.GetOptionStats(CItem.e_OptionType.gloveGradeValueUp);
							break;
						case CItem.e_ItemPart.shoes:
							iResult += character.GetOptionStats(CItem.e_OptionType.shoesGradeValueUp);
							break;
						}
					}
					if (character.lstItemUpgrade[i].sEquipInfo.eOptionType2 == eOptionType)
					{
						iResult += itemControl.GetMaterialCost(item.sEquipInfo.strValueUpgrade2, item.sLevel);
						iResult += itemControl.GetMaterialCost(item.sEquipInfo.strValueSmelt2, item.sSmeltLevel);
						switch (character.lstItemUpgrade[i].sEquipInfo.eItemT_Part)
						{
						case CItem.e_ItemPart.weapon:
							iResult += character.GetOptionStats(CItem.e_OptionType.weaponGradeValueUp);
							break;
						case CItem.e_ItemPart.armor:
							iResult += character.GetOptionStats(CItem.e_OptionType.armorGradeValueUp);
							break;
						case CItem.e_ItemPart.glove:
							iResult += character.GetOptionStats(CItem.e_OptionType.gloveGradeValueUp);
							break;
						case CItem.e_ItemPart.shoes:
							iResult += character.GetOptionStats(CItem.e_OptionType.shoesGradeValueUp);
							break;
						}
					}
				}
				// The equipment sum is passed through ToHalfAdjust before it is both displayed and
				// subtracted in the honor remainder, so the remainder uses this adjusted figure.
				iResult = (float)CDefine.ToHalfAdjust(iResult, 2);
				if (iResult > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100030) + " +" + InsertComma(iResult.ToString()) + "%");
				}
				
				// 헌터 랭크
				float iDeltaHunterRank = userInfo.sHunterRank - 1;
				// Hunter rank counts from 1, so rank 1 adds nothing and rank 4 gives 3.
				iDeltaHunterRank = (float)CDefine.ToHalfAdjust(iDeltaHunterRank, 2);
				if (iDeltaHunterRank > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(10000004) + " +" + InsertComma(iDeltaHunterRank.ToString()) + "%");
				}

				// The formation bonus depends on the team's formation and this character's slot.
				// It counts only when the formation's option is this stat's multi-emblem option,
				// and it must be computed before iDeltaAdvance, which subtracts it.
				float iFormation = 0;
				if(team != null)
				{
					cTeamCharacter teamChar = team.GetTeamCharacter(character.iCharacterIndex);
					if(teamChar != null)
					{
						CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
						cFormation formation = advanceControl.GetFormation(team.eTeamFormation, teamChar.btSlot);
						if(formation != null && eOptionType_MultiEmblemIncrease == formation.eOptionType)
						{
							iFormation = formation.fValue;
						
							// When the character has the formation's core option, one of three
							// passive values, picked by btCharCoreSlot, is scaled by that option.
							// For example, slot 1 with fIncreaseValue 0.5 and a core option of 4
							// adds 2. Other slot numbers add nothing.
							float roverStats = character.GetOptionStats(formation.eCharCoreOptionType);
							if(roverStats > 0)
							{
								stSkillPassive skillRover = skillControl.GetSkillPassive(formation.iCharCoreSkillIndex);
								switch(formation.btCharCoreSlot)
								{
									case 0: iFormation += (skillRover.fBaseValue * roverStats); break;
									case 1: iFormation += (skillRover.fIncreaseValue * roverStats); break;
									case 2: iFormation += (skillRover.fIncreaseValueMastery * roverStats); break;
								}
							}
						}
					}
				}

				// Honor is whatever remains of the total increase option after the equipment and
				// hunter rank shares. For example, a total of 20 with equipment 12 and rank 3
				// leaves 5; a remainder of zero or less is not listed.
				float iDeltaHonor = character.GetOptionStats(eOptionType_Increase) - iResult - iDeltaHunterRank;
				iDeltaHonor = (float)CDefine.ToHalfAdjust(iDeltaHonor, 2);
				if (iDeltaHonor > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100031) + " +" + InsertComma(iDeltaHonor.ToString()) + "%");
				}
				
				// Unlike most lines, this value is formatted with InsertAlphabet instead of
				// InsertComma.
				float iMultiSkillBonus = character.GetOptionStats(eOptionType_MultiSkillBonusIncrease);
				if (iMultiSkillBonus > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(10000182) + " +" + InsertAlphabet(CDefine.ToHalfAdjust(iMultiSkillBonus, 2).ToString(), 0, false) + "%");
				}
				
				// 상승 effect - 초월 인터페이스용
				float iDeltaAdvance = character.GetOptionStats(eOptionType_MultiEmblemIncrease) - iFormation - iMultiStats - iGuildRelicStats;
				// Advance is the multi-emblem option total minus the formation, emblem and guild
				// relic shares. Those three are still unadjusted here; each is adjusted only just
				// before its own line below.
				iDeltaAdvance = (float)CDefine.ToHalfAdjust(iDeltaAdvance, 2);
				if(iDeltaAdvance > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(20000196) + " +" + InsertComma(iDeltaAdvance.ToString()) + "%");
				}
				
				iFormation = (float)CDefine.ToHalfAdjust(iFormation, 2);
				if(iFormation > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(10009268) + " +" + InsertComma(iFormation.ToString()) + "%");
				}

				iMultiStats = (float)CDefine.ToHalfAdjust(iMultiStats, 2);
				if (iMultiStats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30501100) + " +" + InsertComma(iMultiStats.ToString()) + "%");
				}

				float iMultiCharCountIncrease = character.GetOptionStats(eOptionType_MultiCharCountIncrease);
				iMultiCharCountIncrease = (float)CDefine.ToHalfAdjust(iMultiCharCountIncrease, 2);
				if (iMultiCharCountIncrease > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100034) + " +" + InsertComma(iMultiCharCountIncrease.ToString()) + "%");
				}
				
				// 길드 강화
				stLiveItem boostTitem = userInfo.GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_normal);
				
				// The boost item is looked up by the normal guild skill type first, then by the
				// user variant.
				if (boostTitem == null)
				{
					boostTitem = userInfo.GetBoostLiveItem(stLiveItem.e_LiveType.guild_skill_normal_user);
				}
				
				if (boostTitem != null)
				{
					int skillindex = stLiveItem.GetGuildSkillIndex(boostTitem.eLiveType);
					
					// The boost's fItemValue, adjusted and truncated to int, is used as the level
					// for the guild skill table lookup.
					guildLevelInfo = skillControl.GetGuildSkillLevelInfo(skillindex, (int)CDefine.ToHalfAdjust(boostTitem.fItemValue, 2));
					
					if (guildLevelInfo != null)
					{
						// The level entry holds one value per stat: iValue1 for attack, iValue2
						// for defence and iValue3 for HP. All three are listed under the same text
						// id.
						if (eOptionType == CItem.e_OptionType.attackIncrease)
						{
							if (guildLevelInfo.iValue1 > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100513) + " +" + InsertComma(CDefine.ToHalfAdjust(guildLevelInfo.iValue1, 2).ToString()) + "%");
							}
						}
						else if (eOptionType == CItem.e_OptionType.defenceIncrease)
						{
							if (guildLevelInfo.iValue2 > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100513) + " +" + InsertComma(CDefine.ToHalfAdjust(guildLevelInfo.iValue2, 2).ToString()) + "%");
							}
						}
						else if (eOptionType == CItem.e_OptionType.hpIncrease)
						{
							if(guildLevelInfo.iValue3 > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100513) + " +" + InsertComma(CDefine.ToHalfAdjust(guildLevelInfo.iValue3, 2).ToString()) + "%");
							}
						}
					}
				}

				// Team-dependent support and core bonuses are listed only while the character is
				// in team 0.
				if (team != null && team.CheckTeam(character.iCharacterIndex))
				{
					//서포트
					float teamMultiIncrease = character.GetOptionStats(eOptionType_MultiCharSkillCountIncrease);
					teamMultiIncrease = (float)CDefine.ToHalfAdjust(teamMultiIncrease, 2);
					if (teamMultiIncrease > 0)
					{
						if (string.IsNullOrEmpty(strResult) == false)
							strResult += ("\n");
						// Text ids exist only for the attack and HP variants of the support
						// option.
						if (eOptionType_MultiCharSkillCountIncrease == CItem.e_OptionType.multiCharSkillCountAttackIncrease)
							strResult += (langControl.GetText(20000053) + " +" + InsertComma(teamMultiIncrease.ToString()) + "%");
						else if(eOptionType_MultiCharSkillCountIncrease == CItem.e_OptionType.multiCharSkillCountHPIncrease)
							strResult += (langControl.GetText(20000052) + " +" + InsertComma(teamMultiIncrease.ToString()) + "%");
					}

					if (eOptionType == CItem.e_OptionType.attackIncrease)
					{
						float charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreLonelyWolf);
						charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
						if (charTeamStat > 0)
						{
							if (string.IsNullOrEmpty(strResult) == false)
								strResult += ("\n");
							strResult += (langControl.GetText(32100114) + " +" + InsertComma(charTeamStat.ToString()) + "%");
						}

						// The gender used for gendered core options switches to eGender2 when
						// Gender2 returns true for this character and skin.
						stCharacterInfo.e_Gender eCharGender = charInfo.eGender;
						if (stCharacterInfo.Gender2(charInfo.eCharacter, character.iSkin))
						{
							eCharGender = charInfo.eGender2;
						}
						if (eCharGender == stCharacterInfo.e_Gender.male)
						{
							charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreBigBrother);
							charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
							if (charTeamStat > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100130) + " +" + InsertComma(charTeamStat.ToString()) + "%");
							}
						}
						else if (eCharGender == stCharacterInfo.e_Gender.female)
						{
							charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreSpaceTwist);
							charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
							if (charTeamStat > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100122) + " +" + InsertComma(charTeamStat.ToString()) + "%");
							}
						}
					}
					else if (eOptionType == CItem.e_OptionType.defenceIncrease)
					{
						stCharacterInfo.e_Gender eCharGender = charInfo.eGender;
						if (stCharacterInfo.Gender2(charInfo.eCharacter, character.iSkin))
						{
							eCharGender = charInfo.eGender2;
						}
						float charTeamStat = 0;
						if (eCharGender == stCharacterInfo.e_Gender.male)
						{
							charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreBoyScout);
							charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
							if (charTeamStat > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100116) + " +" + InsertComma(charTeamStat.ToString()) + "%");
							}
						}
						else if (eCharGender == stCharacterInfo.e_Gender.female)
						{
							// A female character viewing defence lists two core options in turn,
							// each only when positive.
							charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreGirlScout);
							charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
							if (charTeamStat > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100240) + " +" + InsertComma(charTeamStat.ToString()) + "%");
							}

							charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreDangerMan);
							charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
							if (charTeamStat > 0)
							{
								if (string.IsNullOrEmpty(strResult) == false)
									strResult += ("\n");
								strResult += (langControl.GetText(32100124) + " +" + InsertComma(charTeamStat.ToString()) + "%");
							}
						}
					}
					else if (eOptionType == CItem.e_OptionType.hpIncrease)
					{
						// HP lists two core options independent of gender, each only when
						// positive.
						float charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreGodsBless);
						charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
						if (charTeamStat > 0)
						{
							if (string.IsNullOrEmpty(strResult) == false)
								strResult += ("\n");
							strResult += (langControl.GetText(32100113) + " +" + InsertComma(charTeamStat.ToString()) + "%");
						}
						charTeamStat = character.GetOptionStats(CItem.e_OptionType.charCoreAssasin);
						charTeamStat = (float)CDefine.ToHalfAdjust(charTeamStat, 2);
						if (charTeamStat > 0)
						{
							if (string.IsNullOrEmpty(strResult) == false)
								strResult += ("\n");
							strResult += (langControl.GetText(32202238) + " +" + InsertComma(charTeamStat.ToString()) + "%");
						}
					}
				}
				
				// 펫
				iPetSkillValue = (float)CDefine.ToHalfAdjust(iPetSkillValue, 2);
				// The pet total gathered before the branch is shown here. It is 0 whenever the
				// character is absent or not in team 0.
				if (iPetSkillValue > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(32202109) + " +" + InsertComma(iPetSkillValue.ToString()) + "%");
				}
				
				// 유물 추가옵션
				iGuildRelicStats = (float)CDefine.ToHalfAdjust(iGuildRelicStats, 2);
				// Guild relic bonus gathered above, listed after every other source.
				if (iGuildRelicStats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(32202148) + " +" + InsertComma(iGuildRelicStats.ToString()) + "%");
				}				

				// When no source produced a line, the fallback text is shown instead of an empty
				// label.
				if (string.IsNullOrEmpty(strResult))
				{
					strResult = langControl.GetText(30100035);
				}

				EditUILabelText(SbString("txt_stats_info_content", SearchItemDetail), strResult);
			}
			else
			{
				// Unowned character: the title value comes from GetStats with the table index and
				// level-like arguments 1 and 1, and the sources use user-wide option totals.
				EditUILabelText(SbString("txt_stats_info_name", SearchItemDetail), 
					SbString(langControl.GetText(tid), " ", 
								InsertAlphabet(characterControl.GetStats(userInfo, charInfo.iIndex, 1, 1, eOptionType).ToString(), 2, false)));
	
				string strResult = string.Empty;
				float iResult = 0;
				
				// For a character the user does not own, equipment comes from the character's
				// equip table, with upgrade and smelt values read at level 1.
				List<stEquipInfo> list3 = itemControl.GetCharEquipList(iCharacterIndex);
				for (int i = 0; i < list3.Count; ++i)
				{
					stEquipInfo item = list3[i];
					if (item.eOptionType1 == eOptionType)
					{
						iResult += itemControl.GetMaterialCost(item.strValueUpgrade1, 1);
						iResult += itemControl.GetMaterialCost(item.strValueSmelt1, 1);
						switch (item.eItemT_Part)
						{
						case CItem.e_ItemPart.weapon:
							// eOptionType_ValueUp is overwritten with the part's grade option. For
							// a part outside the switch it keeps its previous value, and it drives
							// both the user option lookup and the relic match below.
							eOptionType_ValueUp = CItem.e_OptionType.weaponGradeValueUp;
							break;
						case CItem.e_ItemPart.armor:
							eOptionType_ValueUp = CItem.e_OptionType.armorGradeValueUp;
							break;
						case CItem.e_ItemPart.glove:
							eOptionType_ValueUp = CItem.e_OptionType.gloveGradeValueUp;
							break;
						case CItem.e_ItemPart.shoes:
							eOptionType_ValueUp = CItem.e_OptionType.shoesGradeValueUp;
							break;
						}
						iResult += userInfo.GetOptionStats(eOptionType_ValueUp);
						
						// 유물 착용 시 부위별로 강화수치 붙음
						for (int j = 0; j < reliclist.Count; ++j)
						{
							CItem relicItem = reliclist[j];
							
							if (relicItem == null)
								continue;

							// Only relics restricted to this character's eTankDeal count here.
							// Unrestricted relics are skipped by the first check, so the second
							// check only removes relics for other roles.
							if (relicItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none)
								continue;
							
							if (relicItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && relicItem.sRelicInfo.eTankDeal != charInfo.eTankDeal)
								continue;
							
							if (relicItem.sRelicInfo.eOption == eOptionType_ValueUp)
							{
								iResult += relicItem.RelricLevelStats() * relicItem.sRelicInfo.fOptionValue1;
							}
						}
					}
					// The second slot repeats the same sum, so an item matching in both slots
					// counts its part bonus and matching relics twice.
					if (item.eOptionType2 == eOptionType)
					{
						iResult += itemControl.GetMaterialCost(item.strValueUpgrade2, 1);
						iResult += itemControl.GetMaterialCost(item.strValueSmelt2, 1);
						switch (item.eItemT_Part)
						{
						case CItem.e_ItemPart.weapon:
							eOptionType_ValueUp = CItem.e_OptionType.weaponGradeValueUp;
							break;
						case CItem.e_ItemPart.armor:
							eOptionType_ValueUp = CItem.e_OptionType.armorGradeValueUp;
							break;
						case CItem.e_ItemPart.glove:
							eOptionType_ValueUp = CItem.e_OptionType.gloveGradeValueUp;
							break;
						case CItem.e_ItemPart.shoes:
							eOptionType_ValueUp = CItem.e_OptionType.shoesGradeValueUp;
							break;
						}
						iResult += userInfo.GetOptionStats(eOptionType_ValueUp);
						
						// 유물 착용 시 부위별로 강화수치 붙음
						for (int j = 0; j < reliclist.Count; ++j)
						{
							CItem relicItem = reliclist[j];
							
							if (relicItem == null)
								continue;

							if (relicItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none)
								continue;
							
							if (relicItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && relicItem.sRelicInfo.eTankDeal != charInfo.eTankDeal)
								continue;
							
							if (relicItem.sRelicInfo.eOption == eOptionType_ValueUp)
							{
								iResult += relicItem.RelricLevelStats() * relicItem.sRelicInfo.fOptionValue1;
							}
						}
					}
				}
				iResult = (float)CDefine.ToHalfAdjust(iResult, 2);
				if (iResult > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100030) + " +" + InsertComma(iResult.ToString()) + "%");
				}
				
				// 유저 상승
				float iDeltaHunterRank = userInfo.sHunterRank - 1;
				iDeltaHunterRank = (float)CDefine.ToHalfAdjust(iDeltaHunterRank, 2);
				if (iDeltaHunterRank > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(10000004) + " +" + InsertComma(iDeltaHunterRank.ToString()) + "%");
				}

				// Unlike the owned path, honor subtracts only the hunter rank, not the equipment
				// sum.
				float iDeltaHonor = userInfo.GetOptionStats(eOptionType_Increase) - iDeltaHunterRank;
				iDeltaHonor = (float)CDefine.ToHalfAdjust(iDeltaHonor, 2);
				if (iDeltaHonor > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100031) + " +" + InsertComma(iDeltaHonor.ToString()) + "%");
				}
				
				float iMultiSkillBonus = userInfo.GetOptionStats(eOptionType_MultiSkillBonusIncrease);
				if (iMultiSkillBonus > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(10000182) + " +" + InsertAlphabet(CDefine.ToHalfAdjust(iMultiSkillBonus, 2).ToString(), 0, false) + "%");
				}
				
				// Advance starts from the user-wide multi-emblem total minus the emblem and guild
				// relic shares. It then adds matching role-restricted relics instead of
				// subtracting them, and it has no formation term.
				float iDeltaAdvance = userInfo.GetOptionStats(eOptionType_MultiEmblemIncrease) - iMultiStats - iGuildRelicStats;
				for (int i = 0; i < reliclist.Count; ++i)
				{
					CItem relicItem = reliclist[i];
							
					if (relicItem == null)
						continue;

					if (relicItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none)
						continue;
					
					if (relicItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && relicItem.sRelicInfo.eTankDeal != charInfo.eTankDeal)
						continue;
					
					if (relicItem.sRelicInfo.eOption == eOptionType_MultiEmblemIncrease)
					{
						iDeltaAdvance += relicItem.RelricLevelStats() * relicItem.sRelicInfo.fOptionValue1;
					}
				}
				iDeltaAdvance = (float)CDefine.ToHalfAdjust(iDeltaAdvance, 2);
				if (iDeltaAdvance > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(20000196) + " +" + InsertComma(iDeltaAdvance.ToString()) + "%");
				}
				
				// 다중 상승
				iMultiStats = (float)CDefine.ToHalfAdjust(iMultiStats, 2);
				if (iMultiStats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30501100) + " +" + InsertComma(iMultiStats.ToString()) + "%");
				}

				// The user-wide character-count option is listed as is, without subtracting
				// anything.
				float iDeltaMulti = userInfo.GetOptionStats(eOptionType_MultiCharCountIncrease);
				iDeltaMulti = (float)CDefine.ToHalfAdjust(iDeltaMulti, 2);
				if (iDeltaMulti > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100034) + " +" + InsertComma(iDeltaMulti.ToString()) + "%");
				}

				// 유물 추가옵션
				iGuildRelicStats = (float)CDefine.ToHalfAdjust(iGuildRelicStats, 2);
				if (iGuildRelicStats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(32202148) + " +" + InsertComma(iGuildRelicStats.ToString()) + "%");
				}

				if (string.IsNullOrEmpty(strResult))
				{
					strResult = langControl.GetText(30100035);
				}
				EditUILabelText(SbString("txt_stats_info_content", SearchItemDetail), strResult);
			}
		}
		else
		{
			// Percentage stats: the gear part and grade options default to weapon. Penetrate picks
			// glove and mastery picks shoes, and only those two options use these values below.
			CItem.e_ItemPart eItemPartOption = CItem.e_ItemPart.weapon;
			CItem.e_OptionType eOptionType_ValueUp = CItem.e_OptionType.weaponGradeValueUp;
			CItem.e_OptionType eOptionType_ValueUp2 = CItem.e_OptionType.weaponGradeValueUp;
			
			if (eOptionType == CItem.e_OptionType.defencePenetrateIncrease)
			{
				eItemPartOption = CItem.e_ItemPart.glove;
				eOptionType_ValueUp = CItem.e_OptionType.gloveGradeValueUp;
				eOptionType_ValueUp2 = CItem.e_OptionType.gloveGradeValueUp2;
			}
			else if (eOptionType == CItem.e_OptionType.defenceMasteryIncrease)
			{
				eItemPartOption = CItem.e_ItemPart.shoes;
				eOptionType_ValueUp = CItem.e_OptionType.shoesGradeValueUp;
				eOptionType_ValueUp2 = CItem.e_OptionType.shoesGradeValueUp2;
			}
			
			// statsdefault is the table base value for the stat and is subtracted later, so honor
			// holds only the remainder. Penetrate and mastery have no base, and any option not
			// listed keeps the fCritical base and the default text id.
			float statsdefault = charInfo.sStatus.fCritical;
			int tid = 10000010;
			if (eOptionType == CItem.e_OptionType.criticalAttackIncrease)
			{
				tid = 20001936;
				statsdefault = charInfo.sStatus.fCriticalDamage;
			}
			else if (eOptionType == CItem.e_OptionType.attackSpeedIncrease)
			{
				tid = 10000008;
				statsdefault = charInfo.sStatus.fAttackSpeedIncrease;
			}
			else if (eOptionType == CItem.e_OptionType.moveSpeedIncrease)
			{
				tid = 10000009;
				statsdefault = charInfo.sStatus.fMoveSpeedIncrease;
			}
			else if (eOptionType == CItem.e_OptionType.defencePenetrateIncrease)
			{
				tid = 30900002;
				statsdefault = 0;
			}
			else if (eOptionType == CItem.e_OptionType.defenceMasteryIncrease)
			{
				tid = 30900003;
				statsdefault = 0;
			}
			
			float relicbonus = 0;
			float etcstats = 0;
			// Relics restricted to another role are skipped. Those whose option equals this stat
			// add level stats times fOptionValue1 to etcstats.
			for (int i = 0; i < reliclist.Count; ++i)
			{
				CItem item = reliclist[i];
				
				if (item == null)
					continue;
									
				if (item.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && item.sRelicInfo.eTankDeal != charInfo.eTankDeal)
					continue;
					
				if (item.sRelicInfo.eOption == eOptionType)
				{
					etcstats += item.RelricLevelStats() * item.sRelicInfo.fOptionValue1;
				}
				
				// Only without an owned character, glove or shoes grade relics add level stats
				// times fOptionValue2 to relicbonus for penetrate or mastery.
				if (character == null)
				{
					if (item.sRelicInfo.eOption == CItem.e_OptionType.gloveGradeValueUp && eOptionType == CItem.e_OptionType.defencePenetrateIncrease)
					{
						relicbonus += item.RelricLevelStats() * item.sRelicInfo.fOptionValue2;
					}
					else if (item.sRelicInfo.eOption == CItem.e_OptionType.shoesGradeValueUp && eOptionType == CItem.e_OptionType.defenceMasteryIncrease)
					{
						relicbonus += item.RelricLevelStats() * item.sRelicInfo.fOptionValue2;
					}
				}
			}
			
			float iAddEtcStats = 0;
			// Move speed gains fEtcValue for each held item with id 410007; for example, 3 items
			// at 0.5 add 1.5.
			if (eOptionType == CItem.e_OptionType.moveSpeedIncrease)
			{
				int moveboom_itemcount = userInfo.GetItemCount(410007);
				if (moveboom_itemcount > 0)
				{
					stEtcInfo infoEtc = itemControl.GetEtcInfo(410007);
					iAddEtcStats = moveboom_itemcount * infoEtc.fEtcValue;
				}
			}
			
			if (character != null)
			{
				// The title shows the character's total for the option as an adjusted percentage.
				EditUILabelText(SbString("txt_stats_info_name", SearchItemDetail), 
					SbString(langControl.GetText(tid), " ", InsertComma(CDefine.ToHalfAdjust(character.GetOptionStats(eOptionType), 2).ToString()), "%"));
			
				string strResult = string.Empty;
				
				if (eOptionType == CItem.e_OptionType.defencePenetrateIncrease || eOptionType == CItem.e_OptionType.defenceMasteryIncrease)
				{
					// For penetrate and mastery, relicbonus gains the glove or shoes second-slot
					// upgrade and smelt values at current levels, plus the part's second grade
					// option.
					CCharacter.cItemUpgrade item = character.GetItemUpgrade(eItemPartOption);
					float iCharacterOption = itemControl.GetMaterialCost(item.sEquipInfo.strValueUpgrade2, item.sLevel);
					float iCharacterOption2 = itemControl.GetMaterialCost(item.sEquipInfo.strValueSmelt2, item.sSmeltLevel);

					relicbonus += iCharacterOption + iCharacterOption2 + character.GetOptionStats(eOptionType_ValueUp2);
					
					relicbonus = (float)CDefine.ToHalfAdjust(relicbonus, 2);
					if (relicbonus > 0)
					{
						if (string.IsNullOrEmpty(strResult) == false)
							strResult += ("\n");
						strResult += (langControl.GetText(30100030) + " +" + InsertComma(relicbonus.ToString()) + "%");
					}
				}

				float iFormation = 0;
				if(team != null)
				{
					cTeamCharacter teamChar = team.GetTeamCharacter(character.iCharacterIndex);
					if(teamChar != null)
					{
						CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
						cFormation formation = advanceControl.GetFormation(team.eTeamFormation, teamChar.btSlot);

						// Here the formation must match this stat itself rather than a
						// multi-emblem option; the core bonus is then added by slot as in the
						// first path.
						if(formation != null && eOptionType == formation.eOptionType)
						{
							iFormation = formation.fValue;
						
							float roverStats = character.GetOptionStats(formation.eCharCoreOptionType);
							if(roverStats > 0)
							{
								stSkillPassive skillRover = skillControl.GetSkillPassive(formation.iCharCoreSkillIndex);
								switch(formation.btCharCoreSlot)
								{
									case 0: iFormation += (skillRover.fBaseValue * roverStats); break;
									case 1: iFormation += (skillRover.fIncreaseValue * roverStats); break;
									case 2: iFormation += (skillRover.fIncreaseValueMastery * roverStats); break;
								}
							}
						}
					}
				}
					
				// Honor is what is left of the total after every other source and the base value.
				// For example, total 30, base 5, relics 10, formation 4 and pet 1 leave 10.
				// relicbonus has already been adjusted at this point, while the other terms have
				// not.
				float iDeltaHonor = character.GetOptionStats(eOptionType) - relicbonus - etcstats - statsdefault - iAddEtcStats - iFormation - iPetSkillValue;
				iDeltaHonor = (float)CDefine.ToHalfAdjust(iDeltaHonor, 2);
				if (iDeltaHonor > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100031) + " +" + InsertComma(iDeltaHonor.ToString()) + "%");
				}
					
				// etcstats is listed under the same text id that the whole-number path uses for
				// its advance line.
				etcstats = (float)CDefine.ToHalfAdjust(etcstats, 2);
				if (etcstats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(20000196) + " +" + InsertComma(etcstats.ToString()) + "%");
				}
				
				iFormation = (float)CDefine.ToHalfAdjust(iFormation, 2);
				if(iFormation > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(10009268) + " +" + InsertComma(iFormation.ToString()) + "%");
				}

				iAddEtcStats = (float)CDefine.ToHalfAdjust(iAddEtcStats, 2);
				if (iAddEtcStats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30008010) + " +" + InsertComma(iAddEtcStats.ToString()) + "%");
				}

				iPetSkillValue = (float)CDefine.ToHalfAdjust(iPetSkillValue, 2);
				if (iPetSkillValue > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(32202109) + " +" + InsertComma(iPetSkillValue.ToString()) + "%");
				}

				if (string.IsNullOrEmpty(strResult))
				{
					strResult = langControl.GetText(30100035);
				}
				EditUILabelText(SbString("txt_stats_info_content", SearchItemDetail), strResult);
			}
			else
			{
				// Unowned: the title comes from GetStats2, and the penetrate or mastery gear
				// values are read from GetEquipInfo at level 1.
				EditUILabelText(SbString("txt_stats_info_name", SearchItemDetail), 
					SbString(langControl.GetText(tid), " ", InsertComma(CDefine.ToHalfAdjust(characterControl.GetStats2(userInfo, charInfo.iIndex, eOptionType), 2).ToString()), "%"));
			
				string strResult = string.Empty;
				
				if (eOptionType == CItem.e_OptionType.defencePenetrateIncrease || eOptionType == CItem.e_OptionType.defenceMasteryIncrease)
				{
					stEquipInfo item = itemControl.GetEquipInfo(iCharacterIndex, eItemPartOption);
					float iCharacterOption = itemControl.GetMaterialCost(item.strValueUpgrade2, 1);
					float iCharacterOption2 = itemControl.GetMaterialCost(item.strValueSmelt2, 1);

					// The grade option here is user-wide, and it is added on top of any grade
					// relic bonus gathered in the relic loop.
					relicbonus += iCharacterOption + iCharacterOption2 + userInfo.GetOptionStats(eOptionType_ValueUp2);
					
					relicbonus = (float)CDefine.ToHalfAdjust(relicbonus, 2);
					if (relicbonus > 0)
					{
						if (string.IsNullOrEmpty(strResult) == false)
							strResult += ("\n");
						strResult += (langControl.GetText(30100030) + " +" + InsertComma(relicbonus.ToString()) + "%");
					}
				}
					
				// No formation or pet term appears here, because both are 0 when there is no owned
				// character.
				float iDeltaHonor = userInfo.GetOptionStats(eOptionType) - relicbonus - etcstats - statsdefault - iAddEtcStats;
				iDeltaHonor = (float)CDefine.ToHalfAdjust(iDeltaHonor, 2);
				if (iDeltaHonor > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30100031) + " +" + InsertComma(iDeltaHonor.ToString()) + "%");
				}
					
				etcstats = (float)CDefine.ToHalfAdjust(etcstats, 2);
				if (etcstats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(20000196) + " +" + InsertComma(etcstats.ToString()) + "%");
				}

				// The held-item bonus is only non-zero for move speed.
				iAddEtcStats = (float)CDefine.ToHalfAdjust(iAddEtcStats, 2);
				if (iAddEtcStats > 0)
				{
					if (string.IsNullOrEmpty(strResult) == false)
						strResult += ("\n");
					strResult += (langControl.GetText(30008010) + " +" + InsertComma(iAddEtcStats.ToString()) + "%");
				}
	
				// As in the other branches, the fallback text replaces an empty breakdown.
				if (string.IsNullOrEmpty(strResult))
				{
					strResult = langControl.GetText(30100035);
				}
				EditUILabelText(SbString("txt_stats_info_content", SearchItemDetail), strResult);
			}	
		}
	}
}
