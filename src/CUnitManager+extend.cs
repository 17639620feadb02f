/*
 * Resolves a single hit of one unit on another. It rejects null, invulnerable or rolling targets,
 * charges skill gauges and rolls for a critical hit. It then picks the damage amount, lets shields
 * and team-mate skills absorb, split or redirect part of it, writes the new HP and drives death
 * handling, floating numbers, HP bars, sounds and effects. Everything runs inside DamageProcess in
 * a fixed order, and several early returns leave HP untouched. The m_bPreLoadDamageProcess flag
 * suppresses the bookkeeping (gauges, stat totals, quests, drops, vibration) while visuals still
 * run, and split-off damage re-enters DamageProcess for the receiving unit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using ScottGarland;

public partial class CUnitManager : CManager
{
	/// <summary>
	/// Returns e_DamageResult.no when the hit is ignored, blocked, absorbed or missed, and
	/// e_DamageResult.ok once it has passed the HP stage. biDirectDamage is the amount used for
	/// typed (non-NONE) damage and is also handed to CalcDamage for plain hits. bFirstAttack
	/// separates the primary hit from follow-ups, iSkillIndex 0 marks a plain attack, and
	/// bSkipAttackAble bypasses the AttackAble check.
	/// </summary>
	public e_DamageResult DamageProcess(CUnit pAttack, CUnit pOther, Vector3 v3Point, BigInteger biDirectDamage, bool bFirstAttack = true, CCollisionProcess.e_CollisionPart COLLISION_PART = CCollisionProcess.e_CollisionPart.BODY, float DAMAGE_PERCENT = 0.0f, float SLOW_PERCENT = 0.0f, int iMissileIndex = 0, int iSkillIndex = 0, float fAimPercent = 1.0f, CInput.e_AutoFire eAutoFire = CInput.e_AutoFire.none, stMissileInfo.e_damageType eDamageType = stMissileInfo.e_damageType.NONE, bool bSkipAttackAble = false)
	{
		// Null attacker or target is rejected before any state is touched.
		if(pAttack == null) return e_DamageResult.no;
		if(pOther == null) return e_DamageResult.no;
		
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		
		// Set only when the defender's team character at key 12 exists and is alive; it later
		// gates a counter reaction on the attacker.
		bool bCharacterCore = false;
		// Gauge charging happens before the unbeatable checks below, so a hit that is rejected a
		// few steps later has still charged these gauges.
		if(m_bPreLoadDamageProcess == false)
		{
			SetCheckWall(true);
			if(pOther.eUnitType == CUnit.e_UnitType.user)
			{
				// Defender side: the living unit at team key 12 gets a hit-percent charge, and so
				// does the defender itself unless its character is merak.
				cTeamInfo pOtherTeam = pOther.pUser.pUserInfo.GetTeam(0);
				cTeamCharacter pOtherTeamCharacter = pOtherTeam.GetTeamCharacter(12);
				if(pOtherTeamCharacter != null)
				{
					CUnit pMerakUnit = GetUnit(pOtherTeam.GetUnitIndex(pOtherTeamCharacter.btSlot), false);
					if(pMerakUnit != null && pMerakUnit.pUnitInfo != null && pMerakUnit.pUnitInfo.bDied == false)
					{
						bCharacterCore = true;
						pMerakUnit.pPlayerInfo.CalcPercentChargeSkill(pMerakUnit, stSkillInfo.e_InvokeType.hitpercent, 0.0f);
					}
				}
				if(pOther.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.merak)
				{
					pOther.pPlayerInfo.CalcPercentChargeSkill(pOther, stSkillInfo.e_InvokeType.hitpercent, 0.0f);
				}
				
				// Every hit on a user unit adds fChargeFuryHit to fury and 40 to the attribute
				// gauge; the attacker side below adds 10 instead.
				pOther.pPlayerInfo.ChargeFurySkill(pOther, pOther.sCharacterInfo.fChargeFuryHit);
				
				pOther.pPlayerInfo.ChargeAttributeSkill(40.0f);
			}
			// Attacker gauges charge only on plain attacks: skill index 0 and NONE damage type.
			// slimemong attackers charge only on rotation maps.
			if(pAttack.eUnitType == CUnit.e_UnitType.user && iSkillIndex == 0 && eDamageType == stMissileInfo.e_damageType.NONE)
			{
				bool bActive = false;
				if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
				{
					if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
						bActive = true;
				}
				else
				{
					bActive = true;
				}
				
				if(bActive)
				{
					//적을 때렸을 때만 게이지가 차오른다.
					pAttack.pPlayerInfo.CalcPercentChargeSkill(pAttack, stSkillInfo.e_InvokeType.attackpercent, 0.0f);
					pAttack.pPlayerInfo.ChargeFurySkill(pAttack, pAttack.sCharacterInfo.fChargeFuryAttack);
					//스킬로 어트리뷰트가 바뀌지 않는 속성 케릭터는 때릴때 채워진다.
					pAttack.pPlayerInfo.ChargeAttributeSkill(10.0f);
					
					// Random.Range(0, 100) yields 0..99 and the test is <=, so an option value of
					// 10 triggers on 11 of the 100 outcomes. A proc queues skill command 30900001
					// on the attacker and stuns the target for 1.5 seconds.
					if(pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerSturn, true) > 0.0f )
					{
						int iRandomNum = UnityEngine.Random.Range(0, 100);
						if(iRandomNum <= pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerSturn, true))
						{
							CEventControl pControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
							pControl.AddSkillCommend(1, 30900001, pAttack, "#m", 2.0f);
							
							SkillHitAfterOption(pOther, pAttack.iIndex, stMonsterSkill.e_Option.stune, 1.5f, v3Point);
						}
					}
				}
			}
		}
		
		//무적
		if(Time.time <= pOther.pUnitInfo.fUnBeatableTime) return e_DamageResult.no;
		if(Time.time <= pOther.pUnitInfo.fUnBeatableFinalShot) return e_DamageResult.no;
		if(Time.time <= pOther.pUnitInfo.fUnBeatableHanjoRoll) return e_DamageResult.no;
		if(pOther.bThePause == false)
		{
			if(pOther.pUnitInfo.bRoll == true) return e_DamageResult.no;
		}
		
		if(m_bPreLoadDamageProcess == false)
		{
			// Records who hit whom, with which skill and missile, and when, on both units. Several
			// character branches further down overwrite iAttackedSkillIndex with their passive
			// skill's index.
			pOther.pUnitInfo.iAttackedUnitIndex = pAttack.iIndex;
			pOther.pUnitInfo.iAttackedSkillIndex = iSkillIndex;
			pOther.pUnitInfo.iAttackedMissileIndex = iMissileIndex;
			pOther.pUnitInfo.fAttackedUnitTime = Time.time;

			pAttack.pUnitInfo.iAttackUnitIndex = pOther.iIndex;
			pAttack.pUnitInfo.fAttackUnitTime = Time.time;
		}
		
		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		
		// bMiss does not end the method: a missed hit still plays effects and adds to the damage
		// totals, but the miss branch further down refreshes the HP UI and returns before HP is
		// written.
		bool bDodge = false;
		bool bMiss = false;
		bool bUnbeatable = false;
		bool bRepel = false;
		bool bRepel2 = false;
		
		bool bImpregnable = false;
		
		bool bReverse = false;
		
		// Dead targets, targets that AttackAble rejects, unbeatable monsters and blinded attacks
		// all become misses.
		if(pOther.pUnitInfo.bDied) bMiss = true;
		if(bSkipAttackAble == false && AttackAble(pAttack, pOther, false, true, false) == false) bMiss = true;
		
		// Blindness applies to plain user attacks and to all monster attacks: each one consumes a
		// charge, forces a miss and the reversal text, and the buff icon 390 is removed when the
		// counter reaches 0.
		if((pAttack.eUnitType == CUnit.e_UnitType.user && iSkillIndex == 0) || pAttack.eUnitType == CUnit.e_UnitType.monster)
		{
			//실명
			if(pAttack.pUnitInfo.iBlindAttack > 0)
			{
				pAttack.pUnitInfo.iBlindAttack--;
				bReverse = true;
				
				bMiss = true;
				if(pAttack.pUnitInfo.iBlindAttack == 0)
				{
					//UI에서 지움
					pUIManager.RemoveBuffUnit(pAttack, 390);
				}
			}
		}
		
		e_CriticalType eCriticalType = e_CriticalType.none;
		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			// Chance is counted per 1000: floor((c + c * l * 0.01) * 10) with c =
			// criticalPercentIncrease and l = lastCriticalPercentIncrease. For c = 20 and l = 50
			// that is (20 + 10) * 10 = 300.
			int iPercent = Mathf.FloorToInt((pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease, true) + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.criticalPercentIncrease, true) * (pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.lastCriticalPercentIncrease, true) * 0.01f)) * 10.0f);
			if(pOther.eUnitType == CUnit.e_UnitType.user)
			{
				// The defender's option is scaled by 10 and rounded, so a value of 2.5 takes 25
				// points off the chance.
				iPercent -= (int)CDefine.ToHalfAdjust(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreHallucination, true) *10.0f, 0); 		//환각
			}
			// Buff 141 on the defender raises the chance proportionally: if HaveBuffUnit returns
			// 20, that becomes 2000, and 300 grows by 300 * 2000 / 10000 = 60 to 360.
			iPercent += (iPercent * (int)CDefine.ToHalfAdjust(pUIManager.HaveBuffUnit(pOther, 141) * 100.0f, 0)) / 10000;		//속박버프
			
			// Only user attackers can crit; the roll from random table 49 (range 0..1000) must
			// fall below iPercent, so 300 means rolls 0..299 crit.
			if(CSingleton<CRandomTable>.Instance.GetRandom(49, 0, 1000) < iPercent)
			{
				eCriticalType = e_CriticalType.critical;
			}
		}
		
		// Non-user targets: an unbeatableOn skill forces a miss and the unbeatable text, and an
		// impregnable skill pins the damage to exactly 100 further down.
		if(pOther.eUnitType != CUnit.e_UnitType.user)
		{
			if(pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn) != null)
			{
				bUnbeatable = true;
				bMiss = true;
			}
			if(pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.impregnable) != null)
			{
				bImpregnable = true;
			}

			if(m_bPreLoadDamageProcess == false)
			{
				// Every non-preload hit on card index 1 counts once toward the local user's
				// huntMonster_gobline quest, misses included.
				if(pOther.sCardInfo.iIndex == 1)
				{
					CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.huntMonster_gobline, 1, CSingleton<CClient>.Instance.pGameMode.iSelectMap, pOther.sCardInfo.iIndex, 0, 0, 0, 0, 0, 0);
				}
			}
		}
		
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

		stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);
		CSingleton<CRandomTable>.Instance.CreateSeed();
		
		//크로우 7스택 피해
		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			// The proc chance is the skill level's first option value, 10 when there is none;
			// Random.Range(0, 100) < iPercent, so 10 means 10 of the 100 outcomes.
			if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow && bFirstAttack == true && iSkillIndex == 0)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.crow7_Attribute);
				if(pPlayerSkill != null)
				{
					int iPercent = 10;
					if(pPlayerSkill.sSkillLevel.lstOptionValue != null && pPlayerSkill.sSkillLevel.lstOptionValue.Count > 0)
					{
						iPercent = (int)pPlayerSkill.sSkillLevel.lstOptionValue[0];
					}
					if(UnityEngine.Random.Range(0, 100) < iPercent)
					{
						pPlayerSkill.SetOtherUnit(pOther);
						pPlayerSkill.HitAfterProcess(v3Point, SLOW_PERCENT);
					}
				}
			}
		}

		// A non-user attacker with card attack 0 takes a special path: no magic-shield block, no
		// hit effect, damage zeroed (then lifted to the 100 minimum), no hit motion, no unbeatable
		// window, and it is kept out of the miss branch, so the damage is applied even on a miss.
		bool bOldManDamage = false;
		if(pAttack.eUnitType != CUnit.e_UnitType.user && pAttack.sCardInfo.biAttack == 0)
		{
			bOldManDamage = true; //자폭몬스터(0 hp) 특수룰
		}

		//피아니스트 반격스킬 
		if(eDamageType == stMissileInfo.e_damageType.NONE && bOldManDamage == false)
		{
			// When the defender's team has a unit at key 18 holding gang7_MagicShield, AddCount
			// decides whether this hit is blocked. A blocked hit returns no without damage, after
			// running the skill-set 306002 reaction or stopping the attacker's sparta1 rush for
			// skill index 421.
			if(pOther.eUnitType == CUnit.e_UnitType.user)
			{
				cTeamInfo pTeamInfo = pOther.pUser.pUserInfo.GetTeam(0);
				cTeamCharacter pTeam18 = pTeamInfo.GetTeamCharacter(18);
				if(pTeam18 != null)
				{
					CUnit pIrene = GetUnit(pTeamInfo.GetUnitIndex(pTeam18.btSlot), false);
					if(pIrene != null)
					{
						CPlayerSkill pPlayerSkill = pIrene.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.gang7_MagicShield);
						if(pPlayerSkill != null)
						{
							CPlayerSkill_Irene7_MagicShield pSkill = (CPlayerSkill_Irene7_MagicShield)pPlayerSkill;
							bool bOk = pSkill.AddCount(pOther);
							if(bOk == true)
							{
								//반사
								if(pAttack.eUnitType == CUnit.e_UnitType.monster && pAttack.sCardInfo.iSkillSet == 306002) //단수우리몹
								{
									HitAfterAttackedSkillAction(pOther, v3Point, SLOW_PERCENT);
								}
								if(pAttack.eUnitType == CUnit.e_UnitType.user && iSkillIndex == 421)
								{
									CPlayerSkill pPlayerSkill2 = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta1);

									if(pPlayerSkill2 != null)
									{
										CPlayerSkill_Sparta1_Rush pSkill2 = (CPlayerSkill_Sparta1_Rush)pPlayerSkill2;
										pSkill2.StopSkill();
									}
								}
								
								//피해 없음
								return e_DamageResult.no;
							}
						}
					}
				}
			}
		}
			
		bool bCritical = false;
		// Presentation for plain hits only: pick the hit effect and sound, set the monster
		// hit-reaction flags and queue the floating status texts.
		if(eDamageType == stMissileInfo.e_damageType.NONE)
		{
			byte btDelay = 0;
			// The critical hit effect is used only when the hit is not a miss; a missed crit keeps
			// the normal effect.
			string strEffect = "Prefabs/FX/Hit_normal_001";
			if(bMiss == false && eCriticalType == e_CriticalType.critical)
			{
				Vector3 sPoint = v3Point;
				sPoint.y++;
				strEffect = "Prefabs/FX/Hit_critical_001";
			}
			
			CSoundManager pSoundManager = (CSoundManager)CManager.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
			// User attackers play the critical sound plus a vibration if they belong to the local
			// user, or their own motion sound otherwise; monster attackers pick a sound or camera
			// shake from their skill's type.
			if(pAttack.eUnitType == CUnit.e_UnitType.user)
			{
				if(eCriticalType == e_CriticalType.critical)
				{
					pSoundManager.Play("Fx_critical");
					if(m_bPreLoadDamageProcess == false)
					{
						if(pAttack.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
						{
							pTriggerManager.CreateTrigger(new CTriggerVibrate(Time.time, 0.0f));
						}
					}
				}
				else 
				{
					pSoundManager.PlayMotionSound(pAttack.sCharacterInfo.iIndex, "타격");
				}
			}
			else
			{
				CCardControl pControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
				stMonsterSkill sMonsterSkillInfo = pControl.GetMonsterSkill(iSkillIndex);
				switch(sMonsterSkillInfo.eType)
				{
					case stMonsterSkill.e_Type.rushEndDisappear:
						pSoundManager.Play("Fx_crash");
						break;
					case stMonsterSkill.e_Type.throwStone:
						// throwStone shakes the camera only when btJumpCamera is non-zero and
						// fTime is 0; jump attacks use the larger parameter set (0.6, 40, 0.6)
						// instead of (0.3, 20, 0.2).
						if(sMonsterSkillInfo.btJumpCamera != 0 && sMonsterSkillInfo.fTime == 0.0f)
						{
							if(sMonsterSkillInfo.btJumpAttack == 0)
							{
								pTriggerManager.CreateTrigger(new CTriggerShakeCamera(Time.time, 0.0f, 0.3f, 20.0f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));
							}
							else
							{
								pTriggerManager.CreateTrigger(new CTriggerShakeCamera(Time.time, 0.0f, 0.6f, 40.0f, 0.6f, CTriggerShakeCamera.e_ShakeDirection.leftRight));
							}
						}
						break;
				}
			}
			
			//실제 폭발 이펙트는 미사일 매니저에서 만든다.
			if(string.IsNullOrEmpty(sMissileInfo.strExplosionFile) && bOldManDamage == false)
				pUIManager.AddDamageFX(strEffect, v3Point);
		
			if(pAttack.eUnitType == CUnit.e_UnitType.user)
			{
				if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura && iSkillIndex == 0)
				{
					Vector3 sFxPoint = v3Point;
					// The field effect is snapped to the NavMesh height within 100 units and sized
					// to twice the target radius; the reflect effect stays at the hit point.
					if(NavMesh.SamplePosition(sFxPoint, out CDefine.pNavMeshHit, 100.0f, -1) == true)
					{
						sFxPoint.y = CDefine.pNavMeshHit.position.y;
					}
					pUIManager.AddDamageFX("Prefabs/FX/FX_shura_field", sFxPoint, pOther.GetRadius()*2.0f);
					pUIManager.AddDamageFX("Prefabs/FX/FX_Reflect", v3Point, pOther.GetRadius());
				}
			}
			
			if(pOther.eUnitType != CUnit.e_UnitType.user)
			{
				// All three hit flags are cleared first, then re-armed: slot 2 for any hit, slot 0
				// only for skill hits, slot 1 only for crits. A flag is set when the matching
				// sHittedSkill has a count or a percent, and its counter advances only when
				// iAttackCount is positive.
				pOther.pMonsterInfo.arrbHitted[2] = false;
				pOther.pMonsterInfo.arrbHitted[0] = false;
				pOther.pMonsterInfo.arrbHitted[1] = false;
				
				CCardControl pControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
				stMonsterSkillSet sMonsterSkillSet = pControl.GetMonsterSkillSet(pOther.sCardInfo.iSkillSet, pOther.pMonsterInfo.iDoSkillPage);
				if(sMonsterSkillSet.iIndex != 0)
				{
					if(0 < sMonsterSkillSet.sHittedSkill[2].iAttackCount || 0 < sMonsterSkillSet.sHittedSkill[2].fAttackPercent)
					{
						if(0 < sMonsterSkillSet.sHittedSkill[2].iAttackCount) pOther.pMonsterInfo.arriHittedCount[2]++;
						pOther.pMonsterInfo.arrbHitted[2] = true;
					}
					if(iSkillIndex != 0)
					{
						if(0 < sMonsterSkillSet.sHittedSkill[0].iAttackCount || 0 < sMonsterSkillSet.sHittedSkill[0].fAttackPercent)
						{
							if(0 < sMonsterSkillSet.sHittedSkill[0].iAttackCount) pOther.pMonsterInfo.arriHittedCount[0]++;
							pOther.pMonsterInfo.arrbHitted[0] = true;
						}
					}
					if(eCriticalType == e_CriticalType.critical)
					{
						if(0 < sMonsterSkillSet.sHittedSkill[1].iAttackCount || 0 < sMonsterSkillSet.sHittedSkill[1].fAttackPercent)
						{
							if(0 < sMonsterSkillSet.sHittedSkill[1].iAttackCount) pOther.pMonsterInfo.arriHittedCount[1]++;
							pOther.pMonsterInfo.arrbHitted[1] = true;
						}
					}
				}
			}
			
			// Each status text waits btDelay * 0.5 s, so two set flags show their texts at 0 s and
			// 0.5 s after the hit instead of overlapping.
			if(bDodge == true)
			{
				Vector3 sPoint = v3Point;
				sPoint.y++;
				pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + btDelay * 0.5f, 0.0f, "Prefabs/UI/UISprite_txt_set", sPoint, pLanguageControl.GetText(30100002), Color.green));
				btDelay++;
			}
			if(bUnbeatable == true)
			{
				Vector3 sPoint = v3Point;
				sPoint.y++;
				pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + btDelay * 0.5f, 0.0f, "Prefabs/UI/UISprite_txt_set", sPoint, pLanguageControl.GetText(30100003), Color.green));
				btDelay++;
			}
			if(bRepel2 == true)
			{
				Vector3 sPoint = v3Point;
				sPoint.y++;
				pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + btDelay * 0.5f, 0.0f, "Prefabs/UI/UISprite_txt_set", sPoint, pLanguageControl.GetText(30100003), Color.magenta));
				btDelay++;
			}
			if(bRepel == true)
			{
				Vector3 sPoint = v3Point;
				sPoint.y++;
				pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + btDelay * 0.5f, 0.0f, "Prefabs/UI/UISprite_txt_set", sPoint, pLanguageControl.GetText(30100003), Color.magenta));
				btDelay++;
			}
			if(bReverse == true)
			{
				Vector3 sPoint = v3Point;
				sPoint.y++;
				pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time + btDelay * 0.5f, 0.0f, "Prefabs/UI/UISprite_txt_set", sPoint, pLanguageControl.GetText(30100006), Color.magenta));
				btDelay++;
			}
		}
		
		// Starts at 100. A first typed hit whose missile has fAttackFactor 0 deals 0, other typed
		// hits use biDirectDamage unchanged, and plain hits use CalcDamage unless the target is
		// impregnable, which keeps 100.
		BigInteger biDamage = 100;
		if(bFirstAttack == true && eDamageType != stMissileInfo.e_damageType.NONE && sMissileInfo.fAttackFactor == 0.0f)
		{
			biDamage = 0;
		}
		else if(eDamageType != stMissileInfo.e_damageType.NONE)
		{
			biDamage = biDirectDamage;
		}
		else if(eDamageType == stMissileInfo.e_damageType.NONE)
		{
			if(bImpregnable == false)
			{
				biDamage = CalcDamage(pAttack, pOther, biDirectDamage, eCriticalType, DAMAGE_PERCENT, iMissileIndex, iSkillIndex, fAimPercent);
				// Spreads the result by plus or minus 10 percent: 1000 gives biMin 900 and biMax
				// 1100, and a roll of 500 out of 0..1000 yields 900 + 200 * 500 / 1000 = 1000.
				BigInteger biMax = biDamage + biDamage / 10;
				BigInteger biMin = biDamage - biDamage / 10;
				
				biDamage = biMin + ((biMax - biMin) * UnityEngine.Random.Range(0, 1001) / 1000);
			}
			
			// Every plain, non-missed, non-preload hit on card index 1 drops items: a roll of 1..5
			// plus the local hunter rank, times 4, so a roll of 3 with rank 2 passes 20.
			if(bMiss == false && m_bPreLoadDamageProcess == false && pOther.eUnitType != CUnit.e_UnitType.user && pOther.sCardInfo.iIndex == 1) //goblin
			{
				int iRandomNum = UnityEngine.Random.Range(1, 6);
				int iNum = iRandomNum + CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
				CItemManager pItemManager = (CItemManager)Manager(CManager.EManagerID.MI_ITEM_MANAGER);
				pItemManager.SetDropItem(pOther, pAttack , stDropItem.e_DropCondition.damage, iNum * 4);
			}
		}
		
		//쉴드
		if(pOther.eUnitType == CUnit.e_UnitType.user)
		{
			// Shields on a user target absorb damage one entry at a time, in the order their keys
			// were copied.
			if(pOther.pPlayerInfo.dicShieldHp.Count > 0)
			{
				// The keys are copied into CDefine.lstTemp because the loop writes dicShieldHp
				// values, which would break an enumeration over its Keys; broken shields are
				// gathered in lstTemp2 and removed after the loop. Both lists are shared and
				// cleared here, so their contents only hold within this block.
				CDefine.lstTemp.Clear();
				CDefine.lstTemp.AddRange(pOther.pPlayerInfo.dicShieldHp.Keys);
				
				CDefine.lstTemp2.Clear();
				for(int i=0; i<CDefine.lstTemp.Count; ++i)
				{
					int iSkillIndex2 = CDefine.lstTemp[i];
					if(pOther.pPlayerInfo.dicShieldHp.ContainsKey(iSkillIndex2))
					{
						// A shield holding 500 against 300 damage drops to 200 and the whole hit
						// returns no. Against 600 the shield is zeroed, 100 damage remains, and
						// the loop moves on to the next shield.
						if(pOther.pPlayerInfo.dicShieldHp[iSkillIndex2] > biDamage)
						{
							pOther.pPlayerInfo.dicShieldHp[iSkillIndex2] -= biDamage;
							if(pAttack.eUnitType == CUnit.e_UnitType.monster && pAttack.sCardInfo.iSkillSet == 306002) //단수우리몹
							{
								HitAfterAttackedSkillAction(pOther, v3Point, SLOW_PERCENT);
							}
							if(pAttack.eUnitType == CUnit.e_UnitType.user && iSkillIndex == 421)
							{
								CPlayerSkill pPlayerSkill2 = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta1);

								if(pPlayerSkill2 != null)
								{
									CPlayerSkill_Sparta1_Rush pSkill2 = (CPlayerSkill_Sparta1_Rush)pPlayerSkill2;
									pSkill2.StopSkill();
								}
							}
							return e_DamageResult.no;
						}
						else
						{
							biDamage -= pOther.pPlayerInfo.dicShieldHp[iSkillIndex2];
							pOther.pPlayerInfo.dicShieldHp[iSkillIndex2] = 0;
							
							CDefine.lstTemp2.Add(iSkillIndex2);

							CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
							stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(iSkillIndex2);
							if(sSkillInfo.lstLevel != null && sSkillInfo.lstLevel.Count > 0)
							{
								stSkillLevel sSkillLevel = sSkillInfo.lstLevel[0];
								
								//실드가 터질 때 이펙트도 지운다.
								CVisualManager pVisualManager = (CVisualManager)CManager.Manager(CManager.EManagerID.MI_START_INIT);
								short siIndex = pVisualManager.GetChildIndex(pOther.sVisualIndex, sSkillLevel.strEffect1);
								if(siIndex != 0)
								{
									pTriggerManager.RemoveTrigger(siIndex, typeof(CTriggerSetUseVisual));
									
									pVisualManager.SetUseVisual(siIndex, false);
								}
								//UI에서 지움
								pUIManager.RemoveBuffUnit(pOther, sSkillInfo.iIndex);
							}
						}
					}
				}
				
				//쉴드에서 깨진것들만 지움
				if(CDefine.lstTemp2.Count > 0)
				{
					for(int i=0; i<CDefine.lstTemp2.Count; ++i)
					{
						pOther.pPlayerInfo.dicShieldHp.Remove(CDefine.lstTemp2[i]);
					}
				}
			}
		}
		
		bool bHeadShot = false;
		
		bool bRandomSkipHp = false;
		
		bool bProceed = false;
		
		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			// Character passives for the attacker's first hit. Most apply only to plain attacks;
			// some only point the target's attacked-skill index at the passive, others change
			// biDamage or queue a CTriggerDirectDamage follow-up 0.2 s later.
			if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jcob && bFirstAttack == true && iSkillIndex == 0)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jcob7_Attribute);
				if(pPlayerSkill != null)
				{
					pOther.pUnitInfo.iAttackedUnitIndex = pAttack.iIndex;
					pOther.pUnitInfo.iAttackedSkillIndex = pPlayerSkill.sSkillInfo.iIndex;
					pOther.pUnitInfo.iAttackedMissileIndex = iMissileIndex;
				}
				pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jcob8_DempseyRoll);
				if(pPlayerSkill != null)
				{
					// The follow-up carries biDamage as it stands after shields, before the PvP
					// and minimum rules below.
					pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + 0.2f, 0.0f, pAttack.iIndex, pOther.iIndex, biDamage, v3Point));
				}
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.robot && bFirstAttack == true && iSkillIndex == 0)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.robot7);
				if(pPlayerSkill != null)
				{
					pOther.pUnitInfo.iAttackedUnitIndex = pAttack.iIndex;
					pOther.pUnitInfo.iAttackedSkillIndex = pPlayerSkill.sSkillInfo.iIndex;
					pOther.pUnitInfo.iAttackedMissileIndex = iMissileIndex;
				}
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong && bFirstAttack == true && iSkillIndex == 0)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute);
				if(pPlayerSkill != null)
				{
					CPlayerSkill_Slime7_Attribute pSkill = (CPlayerSkill_Slime7_Attribute)pPlayerSkill;
					pSkill.Attack(pOther, v3Point);
				}
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica && bFirstAttack == true && iSkillIndex == 0)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.pica7_Attribute);
				if(pPlayerSkill != null)
				{
					// fAttackAddDamage is scaled by 100 and rounded, so 30 gives 3000 and 1000
					// damage becomes 1000 + 1000 * 3000 / 10000 = 1300, shown as a headshot.
					biDamage += (biDamage * (int)CDefine.ToHalfAdjust(pPlayerSkill.sSkillLevel.fAttackAddDamage * 100.0f, 0)) / 10000;
					bHeadShot = true;
					pUIManager.AddDamageFX(pPlayerSkill.sSkillLevel.strEffect1, v3Point);
					
					CSoundManager pSoundManager = (CSoundManager)CManager.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
					pSoundManager.Play(pPlayerSkill.sSkillLevel.strSound1);
				}
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin && bFirstAttack == true)
			{
				if(iSkillIndex == 0)
				{
					CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jin7_Attribute);
					if(pPlayerSkill != null)
					{
						pOther.pUnitInfo.iAttackedUnitIndex = pAttack.iIndex;
						pOther.pUnitInfo.iAttackedSkillIndex = pPlayerSkill.sSkillInfo.iIndex;
						pOther.pUnitInfo.iAttackedMissileIndex = iMissileIndex;
					}
					// On the Attack4 state a follow-up of 85 percent is queued and this hit grows
					// to 110 percent: 1000 yields a trigger of 850 and a current hit of 1100.
					if(pAttack.pAnimatorController.GetAnimState() == CAnimatorController.e_State.Attack4)
					{
						pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + 0.2f, 0.0f, pAttack.iIndex, pOther.iIndex, (biDamage * 85) / 100, v3Point));
						
						biDamage = (biDamage * 110) / 100;
					}
				}
				else
				{
					CSkillControl pControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
					stSkillInfo sSkillInfo = pControl.GetSkillInfo(iSkillIndex);
					// jin skill hits of type jin3_GerHap or jin6_Baldo set bProceed: damage is
					// zeroed below, the miss branch is bypassed, no number is shown, and monster
					// hit reactions and HP bar updates are skipped.
					if(sSkillInfo.eType == stSkillInfo.e_Type.jin3_GerHap || sSkillInfo.eType == stSkillInfo.e_Type.jin6_Baldo)
					{
						bProceed = true;
					}
				}
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.keres && bFirstAttack == true && iSkillIndex == 0)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.keres7);
				if(pPlayerSkill != null)
				{
					pOther.pUnitInfo.iAttackedUnitIndex = pAttack.iIndex;
					pOther.pUnitInfo.iAttackedSkillIndex = pPlayerSkill.sSkillInfo.iIndex;
					pOther.pUnitInfo.iAttackedMissileIndex = iMissileIndex;
				}
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.dubhe && bFirstAttack == true && iSkillIndex == 0)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.dubhe7_Die);
				if(pPlayerSkill != null)
				{
					CPlayerSkill_Dubhe7_Die pSkill = (CPlayerSkill_Dubhe7_Die)pPlayerSkill;
					pSkill.Attack(pOther);
					// The hit is set to the target's full max HP and shown with a die number; on
					// slot-99 targets or PvP maps it is instead recomputed as a crit with a bonus.
					biDamage = pOther.pUnitInfo.biMaxHP;
					bRandomSkipHp = true;
					pUIManager.AddDamageFX(pPlayerSkill.sSkillLevel.strEffect1, v3Point);
					
					CSoundManager pSoundManager = (CSoundManager)CManager.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
					pSoundManager.Play(pPlayerSkill.sSkillLevel.strSound1);
					
					if(pOther.sCardInfo.iSlot == 99 || pMapManager.sMapInfo.IsPVP() == true)
					{
						eCriticalType = e_CriticalType.critical;
						biDamage = CalcDamage(pAttack, pOther, biDirectDamage, eCriticalType, DAMAGE_PERCENT, iMissileIndex, iSkillIndex, fAimPercent);
						
						stCardInfo.e_TankDeal eTankDeal = stCardInfo.e_TankDeal.none;
						if(pOther.eUnitType == CUnit.e_UnitType.user)
						{
							eTankDeal = pOther.sCharacterInfo.eTankDeal;
						}
						else
						{
							eTankDeal = pOther.sCardInfo.eTankDeal;
						}
						
						// Physical tank or dealer targets take an extra 50 percent, all others 25,
						// then the plus or minus 10 percent spread: 2000 against a physical target
						// becomes 3000, landing between 2700 and 3300.
						if(eTankDeal == stCardInfo.e_TankDeal.tankPhysics || eTankDeal == stCardInfo.e_TankDeal.dealerPhysics)
						{
							biDamage += (biDamage * 50) / 100;
						}
						else
						{
							biDamage += (biDamage * 25) / 100;
						}
						
						BigInteger biMax = biDamage + biDamage / 10;
						BigInteger biMin = biDamage - biDamage / 10;
						
						biDamage = biMin + ((biMax - biMin) * UnityEngine.Random.Range(0, 1001) / 1000);
					}
				}
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla && bFirstAttack == true && iSkillIndex == 0)
			{
				pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + 0.2f, 0.0f, pAttack.iIndex, pOther.iIndex, (biDamage * 85) / 100, v3Point));
				
				biDamage = (biDamage * 110) / 100;
			}
			else if(pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.duel && bFirstAttack == true && iSkillIndex == 0)
			{
				if(pAttack.GetAnimState() == CAnimatorController.e_State.Attack3 || pAttack.GetAnimState() == CAnimatorController.e_State.Attack4)
				{					
					pTriggerManager.CreateTrigger(new CTriggerDirectDamage(Time.time + 0.2f, 0.0f, pAttack.iIndex, pOther.iIndex, (biDamage * 70) / 100, v3Point));
				}
			}
		}
				
		// Zeroed here; the minimum rule further down still raises it to 100 before HP is changed.
		if(bProceed || bOldManDamage)
		{
			biDamage = 0;
		}
		
		// With the key-12 unit alive on the defender's team and holding merak7_Attribute, the
		// attacker is marked as hit by that unit and runs its own hit-after reactions.
		if(pOther.eUnitType == CUnit.e_UnitType.user && bCharacterCore == true)
		{
			cTeamInfo pOtherTeam = pOther.pUser.pUserInfo.GetTeam(0);
			cTeamCharacter pOtherTeamCharacter = pOtherTeam.GetTeamCharacter(12);
			if(pOtherTeamCharacter != null)
			{
				CUnit pMerakUnit = GetUnit(pOtherTeam.GetUnitIndex(pOtherTeamCharacter.btSlot), false);
				if(pMerakUnit != null && pMerakUnit.pUnitInfo != null && pMerakUnit.pUnitInfo.bDied == false)
				{
					CPlayerSkill pPlayerSkill = pMerakUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.merak7_Attribute);
					if(pPlayerSkill != null)
					{
						pAttack.pUnitInfo.iAttackedUnitIndex = pMerakUnit.iIndex;
						pAttack.pUnitInfo.iAttackedSkillIndex = pPlayerSkill.sSkillInfo.iIndex;
						pAttack.pUnitInfo.iAttackedMissileIndex = iMissileIndex;
						
						HitAfterAttackedSkillAction(pAttack, v3Point, SLOW_PERCENT);
					}
				}
			}
		}
		
		bool bMist = false;
		// A user attacker holding a fury-invoked skill plays that skill's effect and sound and
		// marks the damage number with bMist.
		if(pAttack.eUnitType == CUnit.e_UnitType.user && eDamageType == stMissileInfo.e_damageType.NONE && bOldManDamage == false)
		{
			CPlayerSkill pSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_InvokeType.fury);
			if(pSkill != null)
			{
				bMist = true;
				CPlayerSkill_FuryExplosion pTempSkill = (CPlayerSkill_FuryExplosion)pSkill;
				pUIManager.AddDamageFX(pTempSkill.sSkillLevel.strEffect1, v3Point);
				CSoundManager pSoundManager = (CSoundManager)CManager.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				pSoundManager.Play(pTempSkill.sSkillLevel.strSound1);
			}
		}

		// PvP divides damage by 50 with a floor of 100: 12000 becomes 240, and 3000 becomes 60,
		// which is raised to 100.
		if(pMapManager.sMapInfo.IsPVP() == true)
		{
			biDamage = biDamage / 50;
			if(biDamage < 100)
			{
				biDamage = 100;
			}
		}
		
		// Impregnable targets take exactly 100, replacing every earlier change and skipping the
		// splits below.
		if(bImpregnable == true)
		{
			biDamage = 100;
		}
		else
		{
			//희생의 두기 - 감소 데미지 처리
			bool bHalfDamage = false;
			// A monster skill whose fDamagePercent is exactly 50 replaces the damage with half of
			// the target's current HP (7000 HP gives 3500) and skips the team-mate splits.
			if(pAttack.eUnitType != CUnit.e_UnitType.user && iSkillIndex != 0)
			{
				CCardControl pControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
				stMonsterSkill sMonsterSkill = pControl.GetMonsterSkill(iSkillIndex);
				if(sMonsterSkill.fDamagePercent == 50.0f)
				{
					biDamage = pOther.pUnitInfo.biHP / 2;
					bHalfDamage = true;
				}
			}
			
			// On plain hits to user units, part of the damage can move to a living team-mate:
			// female targets send a share to the key-10 unit, male targets send one to the key-34
			// unit. Each share re-enters DamageProcess with default options.
			if(bHalfDamage == false && pOther.eUnitType == CUnit.e_UnitType.user && eDamageType == stMissileInfo.e_damageType.NONE)
			{
				float fHealPercent = pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreGisado, true); //기사도
				stCharacterInfo.e_Gender eGender = pOther.sCharacterInfo.eGender;
				// Some skins switch the gender test to eGender2.
				if(stCharacterInfo.Gender2(pOther.sCharacterInfo.eCharacter, pOther.pCharacter.iSkin) == true)
				{
					eGender = pOther.sCharacterInfo.eGender2;
				}
				if(fHealPercent > 0.0f && pOther.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.jin && eGender == stCharacterInfo.e_Gender.female)
				{
					cTeamInfo pOtherTeam = pOther.pUser.pUserInfo.GetTeam(0);
					cTeamCharacter pHitoTeamCharacter = pOtherTeam.GetTeamCharacter(10);
					if(pHitoTeamCharacter != null)
					{
						CUnit pHito = GetUnit(pOtherTeam.GetUnitIndex(pHitoTeamCharacter.btSlot), false);
						if(pHito != null && pHito.pUnitInfo != null && pHito.pUnitInfo.bDied == false)
						{
							// The option is scaled by 100 and rounded, so 30 moves 30 percent: of
							// 1000 damage, 300 goes to the team-mate and 700 stays.
							BigInteger biGisado = (biDamage * (int)CDefine.ToHalfAdjust(fHealPercent * 100.0f, 0)) / 10000;
							biDamage -= biGisado;
							
							DamageProcess(pAttack, pHito, pHito.GetHitPos(), biGisado);
						}
					}
				}

				// Runs after the first split, so the second share is taken from the already
				// reduced damage.
				fHealPercent = pOther.pCharacter.GetOptionStats(CItem.e_OptionType.charCoreSacrifice, true); //희생
				if(fHealPercent > 0.0f && pOther.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.ginger && eGender == stCharacterInfo.e_Gender.male)
				{
					cTeamInfo pOtherTeam = pOther.pUser.pUserInfo.GetTeam(0);
					cTeamCharacter pGingerTeamCharacter = pOtherTeam.GetTeamCharacter(34);
					if(pGingerTeamCharacter != null)
					{
						CUnit pGinger = GetUnit(pOtherTeam.GetUnitIndex(pGingerTeamCharacter.btSlot), false);
						if(pGinger != null && pGinger.pUnitInfo != null && pGinger.pUnitInfo.bDied == false)
						{
							BigInteger biHee = (biDamage * (int)CDefine.ToHalfAdjust(fHealPercent * 100.0f, 0)) / 10000;
							biDamage -= biHee;
							
							DamageProcess(pAttack, pGinger, pGinger.GetHitPos(), biHee);
						}
					}
				}
			}
		}
		
		//피해량이 최소치 이하이면 100으로 세팅
		if(biDamage < 100) 
		{
			biDamage = 100;
		}
		
		// biOldValue is kept for the HP bar animations; biNewValue may be negative after an
		// overkill.
		BigInteger biOldValue = pOther.pUnitInfo.biHP;
		
		BigInteger biNewValue = pOther.pUnitInfo.biHP - biDamage;
		if(m_bPreLoadDamageProcess == false)
		{
			// Totals are recorded only while the target's HP is not negative, so hits on an
			// already overkilled unit add nothing.
			if(pOther.pUnitInfo.biHP >= 0)
			{
				if(pAttack != null && pAttack.eUnitType == CUnit.e_UnitType.user)
				{
					// On guild_newraid maps only damage to boss-grade targets counts toward the
					// attacker's total.
					if(pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_newraid || pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss)
					{
						// Overkill is trimmed outside guild_coop: 500 damage on 300 HP gives
						// biNewValue -200, so the total grows by 300, the HP actually removed.
						BigInteger biIncrease = biDamage;
						if(biNewValue < 0 && pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_coop)
						{
							biIncrease += biNewValue;
						}
						
						pAttack.pPlayerInfo.biTotalAttackDamage += biIncrease;
						// Illusion friend units that are not friend summons also credit their
						// parent unit's total.
						if(pAttack.pUser.eFriendType == CUser.e_FriendType.illusion && pAttack.bFriendSummon == false)
						{
							CUnit pParent = GetUnit(pAttack.iParentIndex, false);
							if(pParent != null) pParent.pPlayerInfo.biTotalAttackDamage += biIncrease;
						}
					}
				
					AttackPerActiveSkill(pAttack, pOther);
				}
				
				if(pOther != null && pOther.eUnitType == CUnit.e_UnitType.user)
				{
					BigInteger biIncrease = biDamage;
					if(biNewValue < 0 && pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_coop)
					{
						biIncrease += biNewValue;
					}
					
					pOther.pPlayerInfo.biTotalReceiveDamage += biIncrease;
					if(pOther.pUser.eFriendType == CUser.e_FriendType.illusion && pOther.bFriendSummon == false)
					{
						CUnit pParent = GetUnit(pOther.iParentIndex, false);
						if(pParent != null) pParent.pPlayerInfo.biTotalReceiveDamage += biIncrease;
					}
					
					HitPerActiveSkill(pOther);
				}
			}
		}
		
		// Only hits that land and leave the target alive play the hit motion (plain hits only),
		// the target's hit-reaction skills and, for jin attackers whose skill 107 has active
		// power, the electrocution attack.
		if(bMiss == false && 0 < biNewValue)
		{
			//모션
			if(eDamageType == (stMissileInfo.e_damageType.NONE) && bOldManDamage == false)
			{
				HitMotionProcess(pAttack, pOther, COLLISION_PART, DAMAGE_PERCENT, iSkillIndex, fAimPercent, eCriticalType);
			}
			
			//피격에 연관된 동작 스킬
			HitAfterAttackedSkillAction(pOther, v3Point, SLOW_PERCENT);
			
			//이제니스 7속성에 의한 감전
			if(pAttack != null && eDamageType == (stMissileInfo.e_damageType.NONE) && pAttack.eUnitType == CUnit.e_UnitType.user && pAttack.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
			{
				CCharacter.cSkillInfo sSkillInfo = pAttack.pCharacter.GetSkill(107); //액티브 감전 중인 스킬인지 조사
				if(sSkillInfo != null)
				{
					CPlayerInfo.cEquipSkill sEquipSkillInfo = pAttack.pPlayerInfo.GetEquipSkillInfoByIndex(sSkillInfo.iIndex);
					if(sEquipSkillInfo != null)
					{
						if(pAttack.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, sEquipSkillInfo.iIndex) > 0)
						{
							CPlayerSkill_Jin7_Attribute.AttackJinAttribute(pAttack, pOther, sEquipSkillInfo.sSkillInfo, sEquipSkillInfo.sSkillLevel, this);
						}
					}
				}
			}	
		}
		
		// Monster reactions to being hit run even on misses and kills; only bProceed hits skip
		// them.
		if(pOther.eUnitType != CUnit.e_UnitType.user && bProceed == false)
		{
			HitAfterUseSkill(pOther, eCriticalType);
		}
		
		// Raises the target's avoidance priority setting to 97 and replaces any pending trigger
		// for it with one lasting the attacker's motion length, fEndMotionTime minus
		// fDoMotionTime.
		pOther.NavMeshAgentAvoidancePriority(97);
		pTriggerManager.RemoveTrigger(pOther.iIndex, typeof(CTriggerNavMeshAgentAvoidancePriority));
		pTriggerManager.CreateTrigger(new CTriggerNavMeshAgentAvoidancePriority(Time.time, pAttack.fEndMotionTime - pAttack.fDoMotionTime, pOther.iIndex, 97));
		
		// The miss path refreshes HP bars from the unchanged HP, runs the skill-set 306002
		// reaction, stops the sparta1 rush and returns before HP, shader and death handling.
		if(bMiss == true && bProceed == false && bCritical == false && bOldManDamage == false)
		{
			if(pOther.sCardInfo.iIndex != 0)
			{
				if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold || pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp || pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
				{
					pUIManager.UpdateGoldHP(pOther, pAttack);
				}
				
				if(pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
				{
					pUIManager.UpdateBossHP(pOther, biOldValue);
				}
				else
				{
					pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pOther.pUnitInfo.biHP, pOther.pUnitInfo.biMaxHP, pOther, CUIManager.cGameText.e_Type.hpbar, string.Empty, m_bPreLoadDamageProcess);
				}
			}
			else
			{
				pUIManager.UpdateHPBarLabel(pOther, biOldValue);
				// Units of the local user, units it summoned, friend-summon children and user
				// units on PvP team 0 get the player bar, or the guild raid label on raid maps;
				// everything else gets the monster bar.
				if(pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq || pOther.lParentUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq || pOther.bFriendSummonChild == true || (pOther.eUnitType == CUnit.e_UnitType.user && pOther.pUser.pUserInfo.btPVPTeam == 0))
				{
					//player
					if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
					{
						pUIManager.UpdateGuildRaidHPBarLabel(pOther, biOldValue);
					}
					else
					{
						pUIManager.AddText2DUI("Prefabs/UI/play_userHP", pOther.pUnitInfo.biHP, pOther.pUnitInfo.biMaxHP, pOther, CUIManager.cGameText.e_Type.hpbar, string.Empty, m_bPreLoadDamageProcess);
					}
				}
				else
				{
					//monster
					pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pOther.pUnitInfo.biHP, pOther.pUnitInfo.biMaxHP, pOther, CUIManager.cGameText.e_Type.hpbar, string.Empty, m_bPreLoadDamageProcess);
				}
			}
			
			//피격에 연관된 동작 스킬 - 단수우리
			if(pAttack.eUnitType == CUnit.e_UnitType.monster && pAttack.sCardInfo.iSkillSet == 306002)
			{
				HitAfterAttackedSkillAction(pOther, v3Point, SLOW_PERCENT);
			}
			if(pAttack.eUnitType == CUnit.e_UnitType.user && iSkillIndex == 421)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta1);

				if(pPlayerSkill != null)
				{
					CPlayerSkill_Sparta1_Rush pSkill = (CPlayerSkill_Sparta1_Rush)pPlayerSkill;
					pSkill.StopSkill();
				}
			}
			
			return e_DamageResult.no;
		}
		else
		{
			// Damage numbers appear only for user attackers and skip bProceed, zero-attack monster
			// and unbeatable hits. Headshot art overrides critical art, and die art applies when
			// the full-HP hit was used.
			if(pAttack.eUnitType == CUnit.e_UnitType.user && bProceed == false && bOldManDamage == false && bUnbeatable == false)
			{
				Vector3 v3Pos = v3Point;
				v3Pos.y++;
				string strImage = "Prefabs/UI/play_damage_normal";
				if(eCriticalType == e_CriticalType.critical)
				{
					strImage = "Prefabs/UI/play_damage_critical_super";
				}
				
				if(bHeadShot == true)
				{
					strImage = "Prefabs/UI/play_damage_headshot";
				}
				else if(bRandomSkipHp == true)
				{
					if(pOther.sCardInfo.iSlot == 99 || pMapManager.sMapInfo.IsPVP() == true)
					{
						strImage = "Prefabs/UI/play_damage_die_damage";
					}
					else
					{
						strImage = "Prefabs/UI/play_damage_die";
					}
				}
				
				// Body-hit monsters and all typed damage show no number.
				bool bDamageView = true;
				if(pOther.eUnitType != CUnit.e_UnitType.user)
				{
					if(pOther.sCardInfo.bBodyHit == true)
					{
						bDamageView = false;
					}
				}
				if(eDamageType != stMissileInfo.e_damageType.NONE)
				{
					bDamageView = false;
				}
				if(bDamageView == true)
				{
					pUIManager.FadeOutDamageUI(string.Empty, pOther, CUIManager.cGameText.e_Type.damage, 0.1f, 0.4f);
					pUIManager.AddDamage2DUI(strImage, pOther, v3Pos, biDamage, CUIManager.cGameText.e_Type.damage, bMist, m_bPreLoadDamageProcess);
				}
			}
		}
		
		// While sparta3 has not ended its rest, the damage taken also feeds its shield; the same
		// check later keeps the unit alive at 1 HP.
		if(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sparta)
		{
			CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta3);
			if(pPlayerSkill != null)
			{
				CPlayerSkill_Sparta3_Drive pSkill = (CPlayerSkill_Sparta3_Drive)pPlayerSkill;
				if(!pSkill.CheckEndRest())
				{					
					pSkill.AddShieldHP(biDamage);
				}
			}
		}
		
		//실제 hp값 변경
		if(pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_coop)
		{
			// guild_coop maps never write HP here, so damage there leaves biHP unchanged.
			pOther.pUnitInfo.biHP = biNewValue;
		}
		
		// A user attacker hitting its current target records the time and the target's resulting
		// HP.
		if(pAttack.eUnitType == CUnit.e_UnitType.user && pAttack.pUnitInfo.iTargetUnitIndex == pOther.iIndex)
		{
			pAttack.pUnitInfo.fTargetUnitTime = Time.time;
			pAttack.pUnitInfo.biTargetHP = pOther.pUnitInfo.biHP;
		}
		
		if(bFirstAttack == true || eDamageType == stMissileInfo.e_damageType.NONE || bOldManDamage == true)
		{
			// The emission and outline flash in CDefine.colorDamage for 0.1 s on first hits, plain
			// hits and zero-attack monster hits.
			pTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, 0.1f, pOther.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", CDefine.colorDamage, "_OutlineColor", CDefine.colorDamage));
		}
		
		//여기서 몬스터 사망 처리.
		if(pOther.pUnitInfo.biHP <= 0) //몬스터사망 이벤트.
		{
			// On a kill by a user, the attacker team's living key-10 unit reacts: with jin2_Biyun
			// it is flagged for the kill, otherwise gauge 102 of type cooltime is charged to max.
			if(pAttack != null && pAttack.eUnitType == CUnit.e_UnitType.user)
			{
				cTeamInfo pAttackTeam = pAttack.pUser.pUserInfo.GetTeam(0);
				cTeamCharacter pAttackTeamCharacter = pAttackTeam.GetTeamCharacter(10);
				if(pAttackTeamCharacter != null)
				{
					CUnit pHito = GetUnit(pAttackTeam.GetUnitIndex(pAttackTeamCharacter.btSlot), false);
					if(pHito != null && pHito.pUnitInfo != null && pHito.pUnitInfo.bDied == false)
					{
						CPlayerSkill pPlayerSkill = pHito.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jin2_Biyun);
						if(pPlayerSkill != null)
						{
							CPlayerSkill_Jin2_Biyun pSkill = (CPlayerSkill_Jin2_Biyun)pPlayerSkill;
							pSkill.SetKillEnemy(true);
						}
						else
						{
							pHito.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.cooltime, 102, 0.0f);
						}
					}
				}
			}
			
			// Normal death handling is skipped for a monster with an unused revival skill, and for
			// a unit spawned by ginger7 whose living parent still holds that skill, which triggers
			// BigBomb instead.
			bool bSkip = false;
			if(pOther.eUnitType != CUnit.e_UnitType.user && pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.revival) != null && pOther.pUnitInfo.bRevival == false && pAttack != null)
			{
				bSkip = true;
			}
			
			if(pOther.eUnitType == CUnit.e_UnitType.user && pOther.eParentSkillType == stSkillInfo.e_Type.ginger7)
			{
				CUnit pPico = GetUnit(pOther.iParentIndex, false);
				if(pPico != null && pPico.pUnitInfo != null && pPico.pUnitInfo.bDied == false)
				{
					CPlayerSkill pPlayerSkill = pPico.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.ginger7);
					if(pPlayerSkill != null)
					{
						bSkip = true;
						CPlayerSkill_Ginger7_BigBomb pSkill = (CPlayerSkill_Ginger7_BigBomb)pPlayerSkill;
						pSkill.BigBomb();
					}
				}
			}
			
			if(bSkip == false)
			{
				if(pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss)
				{
					if(pOther.pUnitInfo.bDieEvent == false)
					{
						// Boss death is handed to a CTriggerMonsterDieEvent 3 s later instead of
						// DieProcess, and only while bDieEvent is still false.
						pTriggerManager.CreateTrigger(new CTriggerMonsterDieEvent(Time.time, 3.0f, pOther.iIndex, pAttack.iIndex, bFirstAttack, biDamage));
					}
				}
				else
				{
					//피격 뒤이펙트라서 조건을 그냥 넣겠음 - 보스처럼
					if(pOther.eUnitType != CUnit.e_UnitType.user && iSkillIndex == 421)
					{
						// Non-user kills by skill index 421 get a knockback trigger; the attacker
						// index falls back to 0.
						int iIndex = 0;
						if(pAttack != null)
						{
							iIndex = pAttack.iIndex;
						}
						pTriggerManager.CreateTrigger(new CTriggerDieKnockback(Time.time + 0.1f, 0.0f, iIndex, pOther.iIndex, true));
					}

					// A sparta3 holder still in its rest is left at 1 HP instead of dying.
					bool bOk = true;
					if(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sparta)
					{
						CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta3);
						if(pPlayerSkill != null)
						{
							CPlayerSkill_Sparta3_Drive pSkill = (CPlayerSkill_Sparta3_Drive)pPlayerSkill;
							if(!pSkill.CheckEndRest())
							{
								bOk = false;
								pOther.pUnitInfo.biHP = 1;
							}
						}
					}
					
					if(bOk)
					{
						DieProcess(pAttack, pOther, biDamage, bFirstAttack, v3Point);
					}
				}
			}
		}
		else
		{
			// A skill-421 hit that does not kill also stops the sparta1 rush, as the blocked,
			// absorbed and missed paths do.
			if(pAttack.eUnitType == CUnit.e_UnitType.user && iSkillIndex == 421)
			{
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta1);

				if(pPlayerSkill != null)
				{
					CPlayerSkill_Sparta1_Rush pSkill = (CPlayerSkill_Sparta1_Rush)pPlayerSkill;
					pSkill.StopSkill();
				}
			}
			
			//몬스터 흡수
			if(pAttack.eUnitType != CUnit.e_UnitType.user && pOther.eUnitType == CUnit.e_UnitType.user)
			{
				CMonsterSkill pSkill = pAttack.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.vampiricOn);
				if(pSkill != null)
				{
					//0.0부터 1.0까지의 값
					BigInteger biHeal = (biDamage * (int)CDefine.ToHalfAdjust( float.Parse(pSkill.sMonsterSkill.strValue, System.Globalization.CultureInfo.InvariantCulture) * 100.0f, 0)) / 10000;
					if(biHeal > 0)
					{
						pTriggerManager.CreateTrigger(new CTriggerVampiric(Time.time, 2.0f, pAttack.iIndex, biHeal, pOther.pVisual.pTransform.position, 0.5f));
					}
				}
			}
		}
		
		// Monster HP bars refresh after the HP write, with the same exclusions and map rules as
		// the miss path.
		if(pOther.sCardInfo.iIndex != 0 && bProceed == false && bCritical == false && bOldManDamage == false)
		{
			if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold || pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp || pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
			{
				pUIManager.UpdateGoldHP(pOther, pAttack);
			}
			
			if(pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pOther.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
			{
				pUIManager.UpdateBossHP(pOther, biOldValue);
			}
			else
			{
				pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pOther.pUnitInfo.biHP, pOther.pUnitInfo.biMaxHP, pOther, CUIManager.cGameText.e_Type.hpbar, string.Empty, m_bPreLoadDamageProcess);
			}
		}
		
		// User units refresh their bars here; the slimemong check follows its inline note.
		if(pOther.eUnitType == CUnit.e_UnitType.user && pOther.sCardInfo.iIndex == 0)
		{
			if(pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.slimemong7_Attribute) == null)	//슬라임몽은 동기화해주는 부분이 없음. 서버에서 하트에서 좌표를 보고 있으므로 슬라임몬의 HP UI갱신 하는 부분이 없음.
			{
				pUIManager.UpdateHPBarLabel(pOther, biOldValue);
				if(pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq || pOther.lParentUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq || pOther.bFriendSummonChild == true || (pOther.eUnitType == CUnit.e_UnitType.user && pOther.pUser.pUserInfo.btPVPTeam == 0))
				{
					//player
					if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
					{
						pUIManager.UpdateGuildRaidHPBarLabel(pOther, biOldValue);
					}
					else
					{
						pUIManager.AddText2DUI("Prefabs/UI/play_userHP", pOther.pUnitInfo.biHP, pOther.pUnitInfo.biMaxHP, pOther, CUIManager.cGameText.e_Type.hpbar, string.Empty, m_bPreLoadDamageProcess);
					}
				}
				else
				{
					//monster
					pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pOther.pUnitInfo.biHP, pOther.pUnitInfo.biMaxHP, pOther, CUIManager.cGameText.e_Type.hpbar, string.Empty, m_bPreLoadDamageProcess);
				}
			}
			
			//무적 이펙트
			if(pMapManager.sMapInfo.IsPVP() == false && pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_raid && pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_newraid && pOther.pUnitInfo.fUnBeatableTime < Time.time && eDamageType == stMissileInfo.e_damageType.NONE && bOldManDamage == false)
			{
				pOther.pUnitInfo.fUnBeatableTime = Time.time + 0.1f;
				if(m_bPreLoadDamageProcess == false)
				{
					if(pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
					{
						pTriggerManager.CreateTrigger(new CTriggerVibrate(Time.time, 0.0f)); //즉시 실행
					}
				}
			}
		}
		
		if(pAttack.eUnitType == CUnit.e_UnitType.user)
		{
			if(bFirstAttack == true)
			{
				// The attacker's skill matching iSkillIndex runs its after-damage step on the
				// first hit only.
				CPlayerSkill pPlayerSkill = pAttack.pPlayerInfo.GetHavePlayerSkill(iSkillIndex);
				if(pPlayerSkill != null)
				{
					pPlayerSkill.SetOtherUnit(pOther);
					pPlayerSkill.DamageAfterProcess();
				}
			}
			
			// iAttackCount grows for every user attack that reaches this point, follow-up and
			// typed hits included.
			pAttack.pPlayerInfo.iAttackCount++;
		}
		
		// A hit on a unit with bHitOptionChaos cancels its pending chaos trigger.
		if(pOther != null && pOther.bHitOptionChaos == true)
		{
			pTriggerManager.RemoveTrigger(pOther.iIndex, typeof(CTriggerHitOptionChaos));
		}

		// ok means the hit went through the HP stage, whatever the final amount.
		return e_DamageResult.ok;
	}
}
