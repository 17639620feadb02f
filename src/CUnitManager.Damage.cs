/*
 * Computes the damage one unit deals to another as a BigInteger and returns it. It starts from the
 * attacker's attack value and applies skill and missile multipliers, reduces the defence that is
 * subtracted, then chains critical, defender, role, map and skill adjustments on the running
 * value. Most percentages are scaled by 100, passed through CDefine.ToHalfAdjust with 0 digits,
 * cast to int, then divided by 100 or 10000, so every step truncates to whole numbers. Besides
 * computing, it reads the skill, card, missile, UI, map, visual and trigger managers, spawns
 * one-second hit effects, and advances the Sparta rush repeat counter.
 */
using UnityEngine;
using ScottGarland;

// 유닛 매니저 //
public partial class CUnitManager : CManager
{
	//***********************************************************************
	// 데미지 계산하기
	//***********************************************************************
	// pAttack : 공격자
	// pOther : 피공격자
	// biDirectDamage : 직접 데미지
	// return : biDirectDamage가 0이면 계산된 데미지를 리턴 / 0이 아니면 biDirectDamage 리턴
	public BigInteger CalcDamage(CUnit pAttack, CUnit pOther, BigInteger biDirectDamage, CUnitManager.e_CriticalType eCriticalType = CUnitManager.e_CriticalType.none, float DAMAGE_PERCENT = 0, int iMissileIndex = 0, int iSkillIndex = 0, float fAimPercent = 1.0f, float fDeffencePenetrate = 0f)
	{
		// A nonzero direct damage is returned as is, skipping every modifier, the minimum of 100
		// and the rush counter update below.
		if(biDirectDamage != 0) return biDirectDamage;

		// 공격력
		BigInteger biAttack = (BigInteger)0;
		// The zero initialiser above is always overwritten by the attacker's base attack.
		biAttack = pAttack.pUnitInfo.biAttack;

		// 공격자
		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			// 방어 관통율
			fDeffencePenetrate += pAttack.pCharacter.GetOptionStats (CItem.e_OptionType.defencePenetrateIncrease, true)*0.01f;
			
			// 스킬 데미지
			if(iSkillIndex != 0)
			{
				// The skill table is looked up only for user attackers that pass a nonzero skill
				// index.
				CSkillControl pControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

				// 스킬 인덱스
				stSkillInfo sSkillInfo = pControl.GetSkillInfo(iSkillIndex);
				// Only a skill record with a positive index scales the attack; otherwise the base
				// attack stands.
				if(sSkillInfo.iIndex > 0)
				{
					CCharacter.cSkillInfo pSkill = pAttack.pCharacter.GetSkill(CCharacter.cSkillInfo.e_Active.active, sSkillInfo.iIndex);

					// The option stat, weapon percent and level increase are summed as a
					// percentage, then scaled by 100 and divided by 10000. If the sum is 150, the
					// scaled value is 15000, and an attack of 1000 becomes 1000*15000/10000 =
					// 1500.
					biAttack = (biAttack * (int)CDefine.ToHalfAdjust(((pAttack.pCharacter.GetOptionStats (CItem.e_OptionType.skillAttackIncrease, true) + sSkillInfo.fWeaponPer + sSkillInfo.GetIncrease(pAttack.sCharacterInfo.eCharacter, pSkill.iSkillPower))*100f), 0))/ 10000;
				}
			}
		}

		// 피격자
		if(pOther.eUnitType == CUnit.e_UnitType.user)
		{
			// 방어 무시율
			fDeffencePenetrate -= pOther.pCharacter.GetOptionStats (CItem.e_OptionType.defenceMasteryIncrease, true)*0.01f;
		}

		// 미사일
		CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
		// The missile is looked up even for index 0, but it changes the attack only when both its
		// index and its attack factor are nonzero.
		stMissileInfo MissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);
		if(MissileInfo.iIndex != 0 && MissileInfo.fAttackFactor != 0)
		{
			// The attack factor is a plain multiplier: if it scales to 150, an attack of 1000
			// becomes 1000*150/100 = 1500.
			biAttack = (biAttack * (int)CDefine.ToHalfAdjust(MissileInfo.fAttackFactor * 100f, 0)) / 100;
		}

		// 최종 데미지
		BigInteger biDamage = biAttack;
		// biTempAttack is the working attack from here on; biDamage is reassigned from it after
		// defence is subtracted.
		BigInteger biTempAttack = biDamage;

		// 피격자 방어력
		BigInteger biOtherHp = pOther.pUnitInfo.biDeffence;

		// 공격자가 캐릭터
		if (pAttack != null && pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			// 캐릭터 코어 스킬 영안 시 방어력 감소 소스
			float fCharCoreSpiritualEyes = pAttack.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreSpiritualEyes, true);
			// The variable named biOtherHp holds the defender's defence. The option value is a
			// percent: a value scaled to 2000 turns a defence of 500 into 500 - 500*2000/10000 =
			// 400.
			if (fCharCoreSpiritualEyes > 0) {
				long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreSpiritualEyes * 100, 0);
				biOtherHp = biOtherHp - (biOtherHp * (int)lMiss) / 10000;
			}
		}

		// 피격자가 캐릭터
		if (pOther != null && pOther.eUnitType == CUnit.e_UnitType.user)
		{
			// 캐릭터 코어 스킬 웨폰 브레이크 시 데미지 감소 소스
			float fCharCoreWeaponBreak = pOther.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreWeaponBreak, true);
			// A user defender's weapon-break percent lowers the attacker's working attack, not the
			// defence.
			if (fCharCoreWeaponBreak > 0) {
				long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreWeaponBreak * 100, 0);
				biTempAttack = biTempAttack - (biTempAttack * (int)lMiss) / 10000;
			}
		}
		
		// The value returned for buff 171 on the defender is treated as a percent off defence; a
		// return of 0 leaves the defence unchanged.
		if (pOther != null) {
			// 버프 받을 시 방어력 감소
			CUIManager pManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
			long lBuffVal = (long)CDefine.ToHalfAdjust(pManager.HaveBuffUnit (pOther, 171) * 100, 0);
			biOtherHp = biOtherHp - (biOtherHp * (int)lBuffVal) / 10000;
		}

		// Penetration is clamped to 0..1 so the cut below removes between none and all of the
		// defence. It is truncated, not rounded: 0.355 gives (int)35.5 = 35, and a defence of 400
		// becomes 400 - 400*35/100 = 260.
		if(fDeffencePenetrate > 1f)
		{
			fDeffencePenetrate = 1f;
		}
		if(fDeffencePenetrate < 0f)
		{
			fDeffencePenetrate = 0f;
		}

		// 방어 관통 적용
		biOtherHp = biOtherHp - (biOtherHp * (int)(fDeffencePenetrate * 100) / 100);

		// A monster skill's damage percent is a multiplier: 2.0 scales to 200 and doubles the
		// working attack. A value of 0 leaves the attack unchanged.
		if(pAttack.eUnitType != CUnit.e_UnitType.user && iSkillIndex != 0)
		{
			CCardControl pControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

			stMonsterSkill MonsterSkill = pControl.GetMonsterSkill(iSkillIndex);

			if(MonsterSkill.fDamagePercent != 0.0f)
			{
				biTempAttack = (biTempAttack * (int)CDefine.ToHalfAdjust((MonsterSkill.fDamagePercent * 100.0f), 0)) / 100;
			}
		}
		else if(pAttack.eUnitType == CUnit.e_UnitType.user && iSkillIndex == 0)
		{
			// User basic attacks are scaled by 203 over the character's base attack percent. A
			// base of 203 gives 100 and no change; a base of 101.5 gives 200 and doubles the
			// attack.
			biTempAttack = (biTempAttack * (int)CDefine.ToHalfAdjust((203.0f / pAttack.sCharacterInfo.sStatus.fBaseAttackPer) * 100.0f, 0)) / 100;
		}

		// 데미지
		biDamage = biTempAttack - biOtherHp;

		// When CDefine.CalPercent of working attack and raw damage is under 0.142, damage is
		// replaced by a seventh of the working attack; an attack of 700 gives 100.
		if(CDefine.CalPercent(biTempAttack, biDamage) < (0.142f))
		{
			biDamage = biTempAttack / 7;
		}

		// 치명타 이면
		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			// The bonus is the damage times the critical stat above 100 percent. A stat of 150
			// scales to 50, so a damage of 1000 gets a bonus of 500 before the cuts below.
			if(eCriticalType == e_CriticalType.critical)
			{
				// 치명타 계산
				BigInteger biCriticalAttack = (biDamage * (int)CDefine.ToHalfAdjust(((pAttack.pCharacter.GetOptionStats (CItem.e_OptionType.criticalAttackIncrease, true) - 100.0f) * 0.01f)*100f, 0)) / 100;

				if(pOther.eUnitType == CUnit.e_UnitType.user)
				{
					// 캐릭터 코어 스킬 아프터 이미지 시 데미지 감소(치명타에만 적용)
					float fCharCoreAfterImage = pOther.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreAfterImage, true);
					// There is no positive check here: a zero after-image stat makes the cut 0 and
					// leaves the bonus unchanged.
					long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreAfterImage * 100, 0);
					biCriticalAttack -= (biCriticalAttack * (int)lMiss) / 10000;
				}
					
				// 버프 받을 시 치명타 데미지 감소
				CUIManager pManager2 = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
				float fVal = (float)CDefine.ToHalfAdjust (pManager2.HaveBuffUnit (pOther, 148) * 100, 0);
				biCriticalAttack -= (biCriticalAttack * (int)fVal) / 10000;

				// pvp 맵 일 경우
				CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
				// On PVP maps only a tenth of the bonus is kept after the other cuts, so 500
				// becomes 50.
				if (pMapManager.sMapInfo.IsPVP()) {
					biCriticalAttack /= 10;
				}
				
				// The reduced bonus is added, so a critical hit can never deal less than a normal
				// one.
				biDamage += biCriticalAttack;
			}
		}

		// 데미지 감소
		if(pOther.eUnitType == CUnit.e_UnitType.user)
		{
			// Only one character branch applies per defender, and each one cuts the running damage
			// by a percent, so chained reductions multiply: 20% then 10% from 1000 gives 800, then
			// 720.
			if(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
			{
				CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.xiao7_Attribute);
				if(pPlayerSkill != null)
				{
					biDamage -= ((biDamage * 50) / 100);
					
					// The visual manager is fetched under MI_START_INIT here and in the critical
					// branch below.
					CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
					// If the defender already has this effect as a child, its pending hide trigger
					// is removed and a new one-second trigger is created, so repeated hits restart
					// the timer instead of stacking effects.
					short sChildIndex = pVisualManager.GetChildIndex(pOther.sVisualIndex, pPlayerSkill.sSkillLevel.strEffect3);
					if(sChildIndex != 0)
					{
						CTriggerManager pManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
						// 다시 한번 안전하게 이펙트가 나가진게 아닐 수도 있으니 강제로 삭제 후 재생성
						pManager.RemoveTrigger(sChildIndex, typeof(CTriggerSetUseVisual));

						pVisualManager.AddChild(pOther.sVisualIndex, sChildIndex);
						pVisualManager.SetUseVisual(sChildIndex, true);
						
						pManager.CreateTrigger (new CTriggerSetUseVisual (Time.time + 1f, 0f, sChildIndex, false));
					}
					else
					{
						CVisual pVisual = pVisualManager.AddNotUseVisual(pPlayerSkill.sSkillLevel.strEffect3, false, pOther.pMove.vPosition, new Quaternion(), false);
						// If no visual is created, index 0 is still handed to the hide trigger.
						short sIndex = (pVisual != null) ? pVisual.sVisualIndex : (short)0;
						if(pVisual != null)
						{
							// 피격자 비주얼을 부모로 설정
							pVisualManager.Attach(pOther.pVisual.sVisualIndex, sIndex, pOther.pVisual.pGameObject.name);
							pVisualManager.SetScale (sIndex, pPlayerSkill.sSkillLevel.fEffectScale);
						}
						
						CTriggerManager pManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
						pManager.CreateTrigger (new CTriggerSetUseVisual (Time.time + 1f, 0f, sIndex, false));
					}
				}
			}
			// 캐릭터 코어 스킬 프레야 중수비 시 데미지 감소 소스
			else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja) {
				float fCharCoreSurvivalMaster = pOther.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreSurvivalMaster, true);
				if (fCharCoreSurvivalMaster > 0) {
					long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreSurvivalMaster * 100, 0);
					biDamage -= (biDamage * (int)lMiss) / 10000;
				}
			}
			// 캐릭터 코어 스킬 스파르타 강화 시 데미지 감소 소스
			else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sparta) {
				// The attacker's gender switches to eGender2 when Gender2 reports it for that
				// character and skin. The reduction applies against male users and against every
				// non-user attacker.
				stCharacterInfo.e_Gender getGender = pAttack.sCharacterInfo.eGender;
				
				if (pAttack.eUnitType == CUnit.e_UnitType.user) {
					if(stCharacterInfo.Gender2(pAttack.sCharacterInfo.eCharacter, pAttack.pCharacter.iSkin))
					{
						getGender = pAttack.sCharacterInfo.eGender2;
					}
				}

				if (getGender == stCharacterInfo.e_Gender.male || pAttack.eUnitType != CUnit.e_UnitType.user) {
					float fCharCoreSparta = pOther.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreSparta, true);
					if (fCharCoreSparta > 0) {
						long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreSparta * 100, 0);
						biDamage -= (biDamage * (int)lMiss) / 10000;
					}
				}
			}
			else if(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter)
			{
				CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fighter7);
				if(pPlayerSkill != null)
				{
					// The fighter7 cut is the skill level's attack interval plus its increase at
					// the current skill power, read as a percent.
					biDamage -= ((biDamage * (int)CDefine.ToHalfAdjust((pPlayerSkill.sSkillLevel.fAttackInterval + pPlayerSkill.sSkillLevel.GetIncrease(pOther.sCharacterInfo.eCharacter, pOther.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, pPlayerSkill.sSkillInfo.iIndex)))*100,0)) / 10000);
				}
			}
			// 미자르 스킬 보유 시 데미지 감소
			else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mizar) {
				CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.mizar1);
				if(pPlayerSkill != null)
				{
					// The mizar1 cut reads the skill level's attack add damage as a percent.
					biDamage -= ((biDamage * (int)CDefine.ToHalfAdjust(pPlayerSkill.sSkillLevel.fAttackAddDamage * 100,0)) / 10000);
				}
			}

			// 치명타 데미지 감소
			if(eCriticalType == e_CriticalType.critical)
			{
				// Critical hits on a user check the first character of team 0. If that unit is
				// alive and has power in skill 7, the damage drops by 10% and its effect plays
				// with the same restart logic as above.
				cTeamInfo TeamInfo = pOther.pUser.pUserInfo.GetTeam(0);
				cTeamCharacter TeamCharacter = TeamInfo.GetTeamCharacter(0);

				if(TeamCharacter != null)
				{
					CUnit pTeamCharacter = GetUnit(TeamInfo.GetUnitIndex(TeamCharacter.btSlot), false);
					if(pTeamCharacter != null && pTeamCharacter.pUnitInfo != null && !pTeamCharacter.pUnitInfo.bDied && pTeamCharacter.pCharacter != null)
					{
						int iSkillPower = pTeamCharacter.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, 7);	// 스킬 파워 확인
						if(iSkillPower > 0)
						{
							biDamage -= ((biDamage * 10) / 100);

							CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
							stSkillLevel sSkillLevel = pTeamCharacter.pCharacter.GetSkillLevel(7);
							// 내가 생성한 자식이펙트가 있으면 트리거만 걸어줌
							short sVisual = pVisualManager.GetChildIndex (pOther.sVisualIndex, sSkillLevel.strEffect1);
							if(sVisual != 0)
							{
								CTriggerManager pManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
								// 다시 한번 안전하게 이펙트가 나가진게 아닐 수도 있으니 강제로 삭제 후 재생성
								pManager.RemoveTrigger(sVisual, typeof(CTriggerSetUseVisual));

								pVisualManager.AddChild (pOther.sVisualIndex, sVisual);
								pVisualManager.SetUseVisual(sVisual, true);

								pManager.CreateTrigger (new CTriggerSetUseVisual (Time.time + 1f, 0f, sVisual, false));
							}
							else
							{
								// 일정 시간 지나면 지워주는 트리거 사용
								CVisual pVisual = pVisualManager.AddNotUseVisual(sSkillLevel.strEffect1, false, pOther.pMove.vPosition, new Quaternion(), false);
								short sIndex = (pVisual != null) ? pVisual.sVisualIndex : (short)0;
								if(pVisual != null)
								{
									// 피격자 비주얼을 부모로 설정
									pVisualManager.Attach(pOther.pVisual.sVisualIndex, sIndex, pOther.pVisual.pGameObject.name);
									pVisualManager.SetScale (sIndex, sSkillLevel.fEffectScale);
								}
								
								CTriggerManager pManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
								pManager.CreateTrigger (new CTriggerSetUseVisual (Time.time + 1f, 0f, sIndex, false));
							}
						}
					}
				}
			}

			// 미사일이고 미사일스킬이 아니면
			if(MissileInfo.iIndex != 0 && !MissileInfo.bDirectAttack)
			{
				// 받는 데미지 감소(미사일)
				if(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.rangeDamageReduce, true) > 0.0f)
				{
					// The range reduction stat is read twice; a stat of 25 scales to 2500, so a
					// damage of 1000 becomes 750.
					biDamage -= ((biDamage * (int)CDefine.ToHalfAdjust(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.rangeDamageReduce, true)*100, 0))/10000);
				}
				
				// 캐릭터 코어 스킬 대미지 할당 시 데미지 감소 소스
				float fCharCoreHitMe = pOther.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreHitMe, true);
				if (fCharCoreHitMe > 0) {
					long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreHitMe * 100, 0);
					biDamage -= (biDamage * (int)lMiss) / 10000;
				}

			}
			else
			{
				// 받는 데미지 감소(근접)
				if(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.meleeDamageReduce, true) > 0.0f)
				{
					biDamage -= ((biDamage * (int)CDefine.ToHalfAdjust(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.meleeDamageReduce, true)*100, 0))/10000);
				}
				
				// 캐릭터 코어 스킬 나르시스트 시 데미지 감소 소스
				float fCharCoreNarcist = pOther.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreNarcist, true);
				if (fCharCoreNarcist > 0) {
					long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreNarcist * 100, 0);
					biDamage -= (biDamage * (int)lMiss) / 10000;
				}
			}
		}
		else
		{
			// 몬스터
			if(pOther.pMonsterInfo.bWeakMode)
			{
				// A monster in weak mode takes extra damage from its weak-mode skill's percent:
				// 0.5 scales to 50, adding half again.
				CMonsterSkillWeakMode pWeakMode = (CMonsterSkillWeakMode)pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.weakMode);
				if(pWeakMode != null)
				{
					biDamage += ((biDamage * (int)CDefine.ToHalfAdjust((pWeakMode.sMonsterSkill.fDamagePercent * 100), 0)) / 100);
				}
			}
		}

		// Roles come from character info for users and from card info for all other units, for
		// both sides.
		stCardInfo.e_TankDeal getAttTankDeal = stCardInfo.e_TankDeal.none;
		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			getAttTankDeal = pAttack.sCharacterInfo.eTankDeal;
		}
		else
		{
			getAttTankDeal = pAttack.sCardInfo.eTankDeal;
		}
		
		stCardInfo.e_TankDeal getDefTankDeal = stCardInfo.e_TankDeal.none;
		if(pOther.eUnitType == CUnit.e_UnitType.user)
		{
			getDefTankDeal = pOther.sCharacterInfo.eTankDeal;
		}
		else
		{
			getDefTankDeal = pOther.sCardInfo.eTankDeal;
		}
		
		// Only the listed attacker roles change damage; other roles fall through with no change.
		switch (getAttTankDeal) {
		case stCardInfo.e_TankDeal.tankPhysics :
			// 탱커 물리 공격자 -> 딜러 물리 방어자 : +20%
			if (getDefTankDeal == stCardInfo.e_TankDeal.dealerPhysics) {
				biDamage += (biDamage * (int)(20))/100;
			}
			break;
		case stCardInfo.e_TankDeal.tankMagic :
			// 탱커 마법 공격자 -> 딜러 마법 방어자 : +20%
			if (getDefTankDeal == stCardInfo.e_TankDeal.dealerMagic) {
				biDamage += (biDamage * (int)(20))/100;
			}
			break;
		case stCardInfo.e_TankDeal.dealerPhysics :
			// 딜러 물리 -> 탱커 마법 방어자 : +20%, 딜러 물리 -> 탱커 물리 방어자 : -35%
			if (getDefTankDeal == stCardInfo.e_TankDeal.tankMagic) {
				biDamage += (biDamage * (int)(20))/100;
			}
			else if (getDefTankDeal == stCardInfo.e_TankDeal.tankPhysics) {
				biDamage -= (biDamage * (int)(35))/100;
			}
			break;
		case stCardInfo.e_TankDeal.dealerMagic :
			// 딜러 마법 -> 탱커 물리 방어자 : +20%, 딜러 마법 -> 탱커 마법 방어자 : -35%
			if (getDefTankDeal == stCardInfo.e_TankDeal.tankPhysics) {
				biDamage += (biDamage * (int)(20))/100;
			}
			else if (getDefTankDeal == stCardInfo.e_TankDeal.tankMagic) {
				biDamage -= (biDamage * (int)(35))/100;
			}
			break;
		}

		// The damage-up potion boosts only physical-dealer user attackers, by its boost value read
		// as a percent.
		if(pAttack.eUnitType == CUnit.e_UnitType.user && getAttTankDeal == stCardInfo.e_TankDeal.dealerPhysics)
		{
			float fBoost = pAttack.pUser.pUserInfo.GetBoost (stLiveItem.e_LiveType.potion_damageup, false);
			if (fBoost > 0) {
				long lMiss = (long)CDefine.ToHalfAdjust(fBoost * 100, 0);
				biDamage += (biDamage * (int)lMiss) / 10000;
			}
		}

		// Users in either tank role take half damage on rotation maps, after all the bonuses
		// above.
		if (pOther.eUnitType == CUnit.e_UnitType.user) {
			// 로테이션 맵에서 탱커 피격 시 데미지 1/2
			if(getDefTankDeal == stCardInfo.e_TankDeal.tankMagic || getDefTankDeal == stCardInfo.e_TankDeal.tankPhysics)
			{
				CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
				if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
				{
					biDamage /= 2;
				}
			}
		}

		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			// 타임 맵 : 추천 캐릭터가 공격 시 맵 번호 x 10% 추가 데미지 (최대 100%)
			CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
			if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
			{
				if(pMapManager.sMapInfo.IsRecommandHunter(pAttack.sCharacterInfo.iIndex))
				{
					// The bonus is map number times 10 percent, capped at 100. Map 3 gives 30, so
					// 1000*3000/10000 adds 300; map 12 or higher doubles the damage.
					float fMapAddDamage = pMapManager.sMapInfo.usMapNo * 10;
					if(fMapAddDamage > 100.0f) fMapAddDamage = 100.0f;
					
					if(fMapAddDamage > 0.0f)
					{
						biDamage += ((biDamage * (int)CDefine.ToHalfAdjust((fMapAddDamage * 100), 0)) / 10000);
					}
				}
			}
		}

		// 스파르타가 여성 캐릭터를 공격 시 데미지 감소
		if(pAttack.eUnitType == CUnit.e_UnitType.user && pOther.eUnitType == CUnit.e_UnitType.user)
		{
			// A Sparta user hitting a female user, after the eGender2 override, loses its own
			// Sparta core percent from the damage.
			if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sparta)
			{
				//캐릭터가 여성일 경우
				stCharacterInfo.e_Gender getGender = pOther.sCharacterInfo.eGender;

				if(stCharacterInfo.Gender2(pOther.sCharacterInfo.eCharacter, pOther.pCharacter.iSkin))
				{
					getGender = pOther.sCharacterInfo.eGender2;
				}

				if(getGender == stCharacterInfo.e_Gender.female)
				{
					// 캐릭터 코어 스킬 스파르타 강화 시 데미지 감소 소스
					float fCharCoreSparta = pAttack.pCharacter.GetOptionStats (CItem.e_OptionType.charCoreSparta, true);
					if (fCharCoreSparta > 0) {

						long lMiss = (long)CDefine.ToHalfAdjust(fCharCoreSparta * 100, 0);
						biDamage -= (biDamage * (int)lMiss) / 10000;
					}
				}
			}
		}
		
		// 스파르타 전용 스킬 러쉬 : 연속 공격 시 데미지 1/2씩 감소
		if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sparta && iSkillIndex == 421)
		{
			CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta1);
			if(pPlayerSkill != null)
			{
				CPlayerSkill_Sparta1_Rush pSparta1 = (CPlayerSkill_Sparta1_Rush)pPlayerSkill;
				
				if(pSparta1.i_RepeatCount > 1)
				{
					int iPow = (int)System.Math.Pow(2, pSparta1.i_RepeatCount-1);
					biDamage /= iPow;
				}
				pSparta1.i_RepeatCount++;
			}
		}

		// 최소 데미지 보정
		if(biDamage < (BigInteger)100)
		{
			// The floor of 100 is applied last, so even a halved rush hit of 75 returns 100.
			biDamage = (BigInteger)100;
		}
		
		return biDamage;
	}
	/// <summary>
	/// Returns at once for any attacker that is not a user unit.
	/// </summary>
	private void FillSkillGage(CUnit pAttack, CUnit pOther, bool bFirstAttack, CCollisionProcess.e_CollisionPart COLLISION_PART, int iSkillIndex)
	{
		// 캐릭터가 아니면 리턴
		if(pAttack.eUnitType != CUnit.e_UnitType.user) 
		{
			return;
		}
	}
}
