/*
 * Applies a skill hit's follow-up status effect to a target unit after the hit lands. The single
 * method first drops the call for several guard cases, then rescales the effect value and
 * duration. For user targets it also shortens the duration by melee type and equipment stats. It
 * then dispatches on the option kind. Most kinds work by removing and re-creating timed triggers
 * in the trigger manager, with floating text, shader tints, sounds and attached visuals as
 * feedback. At the end it feeds the applied state into skill charging for certain user characters.
 */
using ScottGarland;
using UnityEngine;

public partial class CUnitManager : CManager
{
	/// <summary>
	/// Entry point for a hit option; fTime is the effect duration in seconds and fTypeValue its
	/// strength, whose meaning depends on eOption. A nonzero SLOW_PERCENT layers a slow onto the
	/// hit. Every early return leaves the target unchanged and also skips the skill-charge step at
	/// the end.
	/// </summary>
	public void SkillHitAfterOption(CUnit pOtherUnit, int iAttackUnitIndex, stMonsterSkill.e_Option eOption, float fTime, Vector3 v3Point, float fTypeValue = 0f, int iSkillindex = 0, float SLOW_PERCENT = 0f)
	{
		// While damage processing is being preloaded, no status effects are applied.
		if (this.m_bPreLoadDamageProcess)
		{
			return;
		}
		// The language control is fetched up front because several branches show localized
		// floating text.
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		if (this.PossibleAfterOption(pOtherUnit) == false)
		{
			return;
		}
		// Hits from one specific monster card never apply options, whatever eOption is.
		CUnit unit = this.GetUnit(iAttackUnitIndex, false);
		if (unit != null && unit.eUnitType == CUnit.e_UnitType.monster && unit.sCardInfo.iIndex == 500001)
		{
			return;
		}
		// A nonzero SLOW_PERCENT either folds into an existing slow option or replaces the option
		// with a plain slow.
		if (SLOW_PERCENT != 0f)
		{
			switch (eOption)
			{
			case stMonsterSkill.e_Option.slow_move_yellow_no_text:
			case stMonsterSkill.e_Option.slow_none:
			case stMonsterSkill.e_Option.slow_blue:
			case stMonsterSkill.e_Option.slow_red:
				// Slow options triggered this way last at least 2 seconds.
				if (fTime < 2f)
				{
					fTime = 2f;
				}
				// An existing slow value is scaled by the percent; otherwise the percent becomes
				// the value. Example: fTypeValue 30 and SLOW_PERCENT 0.5 give 15, while fTypeValue
				// 0 and SLOW_PERCENT 0.5 give 50.
				if (fTypeValue != 0f)
				{
					fTypeValue *= SLOW_PERCENT;
				}
				else
				{
					fTypeValue = SLOW_PERCENT * 100f;
				}
				break;
			// Any other option, including slow_move_yellow_no_text_heart because it is not listed
			// above, is dropped. A 2-second slow_blue is applied instead by recursing with
			// SLOW_PERCENT 0, so the recursion runs once and passes all the guards again.
			default:
				this.SkillHitAfterOption(pOtherUnit, iAttackUnitIndex, stMonsterSkill.e_Option.slow_blue, 2f, v3Point, SLOW_PERCENT * 100f, iSkillindex, 0f);
				return;
			}
		}
		// Duration adjustments for player-controlled targets only; monsters keep the incoming
		// duration.
		if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
		{
			if (pOtherUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee)
			{
				// Melee characters take reduced effects: dots lose half their value and duration,
				// stuns and restraints keep 70% of their time, and the four listed slows keep
				// half. Other options are not reduced here.
				if (eOption == stMonsterSkill.e_Option.dotDamage)
				{
					fTypeValue *= 0.5f;
					fTime *= 0.5f;
				}
				else if (eOption == stMonsterSkill.e_Option.stune || eOption == stMonsterSkill.e_Option.restraint)
				{
					fTime *= 0.7f;
				}
				else if (eOption == stMonsterSkill.e_Option.slow_blue || eOption == stMonsterSkill.e_Option.slow_red || eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text || eOption == stMonsterSkill.e_Option.slow_none)
				{
					fTime *= 0.5f;
				}
			}
			// The stateTimeReduce stat is a percentage cut. Example: fTime 4 with a stat of 25
			// gives 4 - 4 * 25 * 0.01 = 3.
			fTime -= fTime * pOtherUnit.pCharacter.GetOptionStats(CItem.e_OptionType.stateTimeReduce, true) * 0.01f;
			// The duration is passed through CDefine.ToHalfAdjust with 2.0 as the second argument
			// before the zero check.
			fTime = (float)CDefine.ToHalfAdjust((double)fTime, 2.0);
			// If the reductions bring the duration to zero or below, the effect is skipped
			// entirely, including the skill charge at the end.
			if (fTime <= 0f)
			{
				return;
			}
		}
		CMapManager cMapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		bool bHideText = false;
		// In guild raids, floating status text is suppressed for user targets whose card index is
		// 0. The effect itself still applies.
		if (cMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid && pOtherUnit.eUnitType == CUnit.e_UnitType.user && pOtherUnit.sCardInfo.iIndex == 0)
		{
			bHideText = true;
		}
		CVisualControl cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		CUIManager cUIManager = (CUIManager)this.Manager(CManager.EManagerID.MI_UI_MANAGER);
		CTriggerManager cTriggerManager = (CTriggerManager)this.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		switch (eOption)
		{
		// Stun freezes the target in place for fTime, then restores its animation state.
		case stMonsterSkill.e_Option.stune:
		{
			// When the target was last hit by one specific missile index, the stun lasts a third
			// as long; for example, 3 seconds becomes 1.
			if (pOtherUnit.pUnitInfo.iAttackedMissileIndex == 10273)
			{
				fTime /= 3f;
			}
			// Monsters that own a stunOptionImmune skill ignore the stun and show a magenta text
			// instead.
			if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
			{
				CMonsterSkill haveMonsterSkill = pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune);
				if (haveMonsterSkill != null)
				{
					Vector3 newPoint = v3Point;
					newPoint.y += 1f;
					if (!bHideText)
					{
						cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", newPoint, cLanguageControl.GetText(30100003), Color.magenta, false);
					}
					return;
				}
			}
			// Users get a fixed animation state. Weak-mode monsters register a hit on their
			// weak-mode skill instead of changing animation. Monsters that have a groggy animation
			// play it, and any others go idle.
			if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
			{
				pOtherUnit.SetAnimState(33, false);
			}
			else if (pOtherUnit.pMonsterInfo.bWeakMode)
			{
				CMonsterSkillWeakMode cMonsterSkillWeakMode = (CMonsterSkillWeakMode)pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.weakMode);
				if (cMonsterSkillWeakMode != null)
				{
					cMonsterSkillWeakMode.Hit();
				}
			}
			else if (cVisualControl.CheckAnimState(pOtherUnit.sCardInfo.iAniNo, CAnimatorController.e_State.mon_groggy))
			{
				pOtherUnit.SetAnimState(107, true);
			}
			else
			{
				pOtherUnit.Idle(true);
			}
			// Existing triggers of the same types are removed first, so a new stun replaces a
			// running one instead of stacking with it.
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerAnimStateChange));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMotionStop));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMove));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerAddStunStar));
			// This trigger fires once at the end of the stun and sets animation state 0.
			cTriggerManager.CreateTrigger(new CTriggerAnimStateChange(Time.time + fTime, 0f, pOtherUnit.iIndex, 0, false));
			cTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pOtherUnit.iIndex, false));
			// Moving from the current position to the same position pins the unit in place for the
			// whole duration.
			cTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0f, false));
			cTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0f, pOtherUnit.iIndex, "Prefabs/FX/FX_Star", fTime, string.Empty, 1f));
			CMissileManager cMissileManager = (CMissileManager)this.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			// Missiles the stunned unit had queued but not yet launched are cancelled.
			cMissileManager.RemoveMissileBeforeStartDelay(pOtherUnit);
			break;
		}
		// Freeze pauses the unit instead of stunning it. Its queued missiles and warning-time
		// triggers are pushed back by fTime, its animator speed is set to 0 and its rotation is
		// locked. Only freeze adds the blue tint; freeze_none skips it.
		case stMonsterSkill.e_Option.freeze:
		case stMonsterSkill.e_Option.freeze_none:
			((CMissileManager)this.Manager(CManager.EManagerID.MI_MISSILE_MANAGER)).DelayMissile(pOtherUnit.iIndex, fTime);
			// Pending CTriggerWarningTime triggers are delayed rather than removed, so they still
			// fire after the freeze ends.
			cTriggerManager.DelayTriggerBeforeStartDelay(pOtherUnit.iIndex, typeof(CTriggerWarningTime), fTime);
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMotionStop));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMove));
			// The four freeze trigger types are cleared before they are re-created, so a re-freeze
			// restarts the timers instead of stacking them.
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerAnimatorSpeed));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerLockRotation));
			cTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pOtherUnit.iIndex, true));
			cTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0f, false));
			cTriggerManager.CreateTrigger(new CTriggerAnimatorSpeed(Time.time, fTime, pOtherUnit.iIndex, 0f));
			cTriggerManager.CreateTrigger(new CTriggerLockRotation(Time.time, fTime, pOtherUnit.iIndex));
			if (eOption == stMonsterSkill.e_Option.freeze)
			{
				cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerChangeShaderColor));
				cTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", new Color(0.19607843f, 0.39215687f, 1f, 1f), "_OutlineColor", Color.blue));
			}
			break;
		// Electric shock behaves like stun, with the same immunity check and state handling, and
		// adds a lightning sound and visual. The duration division by 3 used for stun does not
		// apply here.
		case stMonsterSkill.e_Option.electricShock:
		{
			if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
			{
				CMonsterSkill haveMonsterSkill2 = pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune);
				if (haveMonsterSkill2 != null)
				{
					Vector3 newPoint2 = v3Point;
					newPoint2.y += 1f;
					if (!bHideText)
					{
						cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", newPoint2, cLanguageControl.GetText(30100003), Color.magenta, false);
					}
					return;
				}
			}
			if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
			{
				pOtherUnit.SetAnimState(33, false);
			}
			else if (pOtherUnit.pMonsterInfo.bWeakMode)
			{
				CMonsterSkillWeakMode cMonsterSkillWeakMode2 = (CMonsterSkillWeakMode)pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.weakMode);
				if (cMonsterSkillWeakMode2 != null)
				{
					cMonsterSkillWeakMode2.Hit();
				}
			}
			else if (cVisualControl.CheckAnimState(pOtherUnit.sCardInfo.iAniNo, CAnimatorController.e_State.mon_groggy))
			{
				pOtherUnit.SetAnimState(107, true);
			}
			else
			{
				pOtherUnit.Idle(true);
			}
			CSoundManager cSoundManager = (CSoundManager)this.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
			cSoundManager.Play("Fx_lightning_boom", false);
			CVisualManager cVisualManager = (CVisualManager)this.Manager(CManager.EManagerID.MI_START_INIT);
			// A lightning effect is taken from the visual manager and attached to the head bone
			// when the model has a "Bip01 Head" socket. Otherwise it attaches to the unit's root
			// object name.
			CVisual cVisual = cVisualManager.AddNotUseVisual("Prefabs/Missile/FX_lightming_boom", false, default(Vector3), default(Quaternion), false);
			if (cVisual != null)
			{
				if (pOtherUnit.pVisual.dicBipSocket != null && pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
				{
					cVisualManager.Attach(pOtherUnit.sVisualIndex, cVisual.sVisualIndex, "Bip01 Head");
				}
				else
				{
					cVisualManager.Attach(pOtherUnit.sVisualIndex, cVisual.sVisualIndex, pOtherUnit.pVisual.pGameObject.name);
				}
				// The lightning visual is handed back by a trigger that fires when the shock ends.
				cTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, cVisual.sVisualIndex, false));
			}
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerAnimStateChange));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMotionStop));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMove));
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerAddStunStar));
			cTriggerManager.CreateTrigger(new CTriggerAnimStateChange(Time.time + fTime, 0f, pOtherUnit.iIndex, 0, false));
			cTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pOtherUnit.iIndex, false));
			cTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0f, false));
			cTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0f, pOtherUnit.iIndex, "Prefabs/FX/FX_Star", fTime, string.Empty, 1f));
			CMissileManager cMissileManager2 = (CMissileManager)this.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			cMissileManager2.RemoveMissileBeforeStartDelay(pOtherUnit);
			break;
		}
		// Slow family: each variant picks a tint, an optional heart icon, a speed trigger and
		// optional floating text. slow_none has no tint.
		case stMonsterSkill.e_Option.slow_blue:
		case stMonsterSkill.e_Option.slow_red:
		case stMonsterSkill.e_Option.slow_move_yellow_no_text:
		case stMonsterSkill.e_Option.slow_none:
		case stMonsterSkill.e_Option.slow_move_yellow_no_text_heart:
		{
			// Each tint replaces any running shader-color trigger, so the most recent slow's color
			// wins.
			if (eOption == stMonsterSkill.e_Option.slow_blue)
			{
				cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerChangeShaderColor));
				cTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", new Color(0.19607843f, 0.39215687f, 1f, 1f), "_OutlineColor", Color.blue));
			}
			else if (eOption == stMonsterSkill.e_Option.slow_red)
			{
				cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerChangeShaderColor));
				cTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", new Color(0.39215687f, 0f, 0f, 1f), "_OutlineColor", Color.red));
			}
			else if (eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text || eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text_heart)
			{
				cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerChangeShaderColor));
				cTriggerManager.CreateTrigger(new CTriggerChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", new Color(0.49803922f, 0.39215687f, 0f, 1f), "_OutlineColor", Color.yellow));
			}
			// The heart variant reuses the stun-star trigger type with a heart prefab. It
			// therefore replaces a running stun star on the same unit.
			if (eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text_heart)
			{
				cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerAddStunStar));
				cTriggerManager.CreateTrigger(new CTriggerAddStunStar(Time.time, 0f, pOtherUnit.iIndex, "Prefabs/FX/heart", fTime, string.Empty, 1f));
			}
			// Users get a slow trigger for the blue, red and none variants, and an add-speed
			// trigger for the yellow variants. Monsters get one add-speed trigger for every slow
			// variant. Each replaces an existing trigger of its type.
			if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
			{
				if (eOption == stMonsterSkill.e_Option.slow_blue || eOption == stMonsterSkill.e_Option.slow_red || eOption == stMonsterSkill.e_Option.slow_none)
				{
					if (cTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerUserSlow)))
					{
						cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerUserSlow));
					}
					// The speed amount passed on is CDefine.CalPercent(100f, fTypeValue).
					cTriggerManager.CreateTrigger(new CTriggerUserSlow(Time.time, fTime, pOtherUnit.iIndex, CDefine.CalPercent(100f, fTypeValue)));
				}
				else if (eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text || eOption == stMonsterSkill.e_Option.slow_move_yellow_no_text_heart)
				{
					if (cTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerUserAddSpeed)))
					{
						cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerUserAddSpeed));
					}
					cTriggerManager.CreateTrigger(new CTriggerUserAddSpeed(Time.time, fTime, pOtherUnit.iIndex, CDefine.CalPercent(100f, fTypeValue)));
				}
			}
			else
			{
				if (cTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerMonsterAddSpeed)))
				{
					cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMonsterAddSpeed));
				}
				cTriggerManager.CreateTrigger(new CTriggerMonsterAddSpeed(Time.time, fTime, pOtherUnit.iIndex, CDefine.CalPercent(100f, fTypeValue)));
			}
			// Floating slow text appears only for blue (cyan), red (yellow) and none (white). The
			// yellow variants show no text.
			if (eOption == stMonsterSkill.e_Option.slow_blue)
			{
				Vector3 slowPoint = v3Point;
				slowPoint.y += 1f;
				if (!bHideText)
				{
					cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", slowPoint, cLanguageControl.GetText(30100001), Color.cyan, false);
				}
			}
			else if (eOption == stMonsterSkill.e_Option.slow_red)
			{
				Vector3 slowPoint2 = v3Point;
				slowPoint2.y += 1f;
				if (!bHideText)
				{
					cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", slowPoint2, cLanguageControl.GetText(30100001), Color.yellow, false);
				}
			}
			else if (eOption == stMonsterSkill.e_Option.slow_none)
			{
				Vector3 slowPoint3 = v3Point;
				slowPoint3.y += 1f;
				if (!bHideText)
				{
					cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", slowPoint3, cLanguageControl.GetText(30100001), Color.white, false);
				}
			}
			break;
		}
		// Flat damage over time. fTypeValue is the damage per tick, truncated toward zero. For
		// example, 12.75 becomes 1275 after the multiply and then 12 after the integer division.
		case stMonsterSkill.e_Option.dotDamage:
		case stMonsterSkill.e_Option.dotDamageRed:
			// Targets with card index 1 or 8 are exempt from every damage-over-time option.
			if (pOtherUnit.sCardInfo.iIndex == 1 || pOtherUnit.sCardInfo.iIndex == 8)
			{
				return;
			}
			// If the target already has a dot, only its timer is reset. The new value and color
			// are not applied, so dots refresh rather than stack.
			if (cTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage)))
			{
				cTriggerManager.ResetTimeTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage));
			}
			else if (eOption == stMonsterSkill.e_Option.dotDamage)
			{
				cTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, (BigInteger)((int)(fTypeValue * 100f) / 100), v3Point, Color.green, 1f, true, stMissileInfo.e_damageType.POISON, 0));
			}
			else if (eOption == stMonsterSkill.e_Option.dotDamageRed)
			{
				cTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, (BigInteger)((int)(fTypeValue * 100f) / 100), v3Point, Color.red, 1f, true, stMissileInfo.e_damageType.POISON, 0));
			}
			// The pulsing tint trigger is created on both the reset path and the create path, and
			// no earlier one is removed first.
			if (eOption == stMonsterSkill.e_Option.dotDamage)
			{
				cTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.green, "_OutlineColor", Color.green));
			}
			else if (eOption == stMonsterSkill.e_Option.dotDamageRed)
			{
				cTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.red, "_OutlineColor", Color.red));
			}
			break;
		// Percent damage over time. The tick amount is a damage roll from CalcDamage with no
		// critical hit, scaled by fTypeValue read as a fraction.
		case stMonsterSkill.e_Option.dotDamagePercent:
		case stMonsterSkill.e_Option.dotDamagePercentRed:
		case stMonsterSkill.e_Option.dotDamagePercentMagenta:
		{
			if (pOtherUnit.sCardInfo.iIndex == 1 || pOtherUnit.sCardInfo.iIndex == 8)
			{
				return;
			}
			CUnit unit2 = this.GetUnit(iAttackUnitIndex, false);
			// When the attacker is the keres user character, the reset check is skipped and a new
			// dot is always created. This lets keres dots stack on one target.
			bool bKeresAttacker = unit2 != null && unit2.eUnitType == CUnit.e_UnitType.user && unit2.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.keres;
			if (!bKeresAttacker && cTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage)))
			{
				cTriggerManager.ResetTimeTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage));
			}
			else
			{
				int iMissileIndex = 0;
				// For user attackers, the skill level's missile index is passed to the damage
				// calculation; monster attackers use 0.
				if (unit2 != null && unit2.eUnitType == CUnit.e_UnitType.user)
				{
					stSkillLevel skillLevel = unit2.pCharacter.GetSkillLevel(iSkillindex);
					iMissileIndex = skillLevel.iMissileIndex;
				}
				BigInteger ignoreMission = this.CalcDamage(this.GetUnit(iAttackUnitIndex, false), pOtherUnit, 0, CUnitManager.e_CriticalType.none, 1f, iMissileIndex, iSkillindex, 1f, 1f);
				// fTypeValue is turned into a whole percentage before scaling. Example: a rolled
				// 1000 with fTypeValue 0.2 gives 1000 * 20 / 100 = 200 per tick.
				ignoreMission = ignoreMission * (int)CDefine.ToHalfAdjust((double)(fTypeValue * 100f), 0.0) / 100;
				// The green variant deals POISON damage, while red and magenta deal DOT damage.
				if (eOption == stMonsterSkill.e_Option.dotDamagePercent)
				{
					cTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, ignoreMission, v3Point, Color.green, 1f, true, stMissileInfo.e_damageType.POISON, 0));
				}
				else if (eOption == stMonsterSkill.e_Option.dotDamagePercentRed)
				{
					cTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, ignoreMission, v3Point, Color.red, 1f, true, stMissileInfo.e_damageType.DOT, 0));
				}
				else if (eOption == stMonsterSkill.e_Option.dotDamagePercentMagenta)
				{
					float force = 1f;
					// For keres using skill 367, the tick force scales with duration. Example:
					// fTime 10 gives a force of 2.
					if (unit2 != null && unit2.eUnitType == CUnit.e_UnitType.user && unit2.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.keres && iSkillindex == 367)
					{
						force = fTime / 5f;
					}
					cTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, ignoreMission, v3Point, Color.magenta, force, true, stMissileInfo.e_damageType.DOT, 0));
				}
			}
			if (eOption == stMonsterSkill.e_Option.dotDamagePercent)
			{
				cTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.green, "_OutlineColor", Color.green));
			}
			else if (eOption == stMonsterSkill.e_Option.dotDamagePercentRed)
			{
				cTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.red, "_OutlineColor", Color.red));
			}
			else if (eOption == stMonsterSkill.e_Option.dotDamagePercentMagenta)
			{
				cTriggerManager.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fTime, pOtherUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", Color.magenta, "_OutlineColor", Color.magenta));
			}
			break;
		}
		// Combines a percent dot, using the same damage formula, with electric-shock effects. The
		// attacker here gets no keres exception, and the lightning sound and visual appear only
		// when a new dot is created, not on a timer reset.
		case stMonsterSkill.e_Option.dotDamagePercentElectricShock:
		{
			if (pOtherUnit.sCardInfo.iIndex == 1 || pOtherUnit.sCardInfo.iIndex == 8)
			{
				return;
			}
			if (cTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage)))
			{
				cTriggerManager.ResetTimeTrigger(pOtherUnit.iIndex, typeof(CTriggerDotDamage));
			}
			else
			{
				int iMissileIndex = 0;
				CUnit unit4 = this.GetUnit(iAttackUnitIndex, false);
				if (unit4 != null && unit4.eUnitType == CUnit.e_UnitType.user)
				{
					stSkillLevel skillLevel2 = unit4.pCharacter.GetSkillLevel(iSkillindex);
					iMissileIndex = skillLevel2.iMissileIndex;
				}
				BigInteger ignoreMission2 = this.CalcDamage(this.GetUnit(iAttackUnitIndex, false), pOtherUnit, 0, CUnitManager.e_CriticalType.none, 1f, iMissileIndex, iSkillindex, 1f, 1f);
				ignoreMission2 = ignoreMission2 * (int)CDefine.ToHalfAdjust((double)(fTypeValue * 100f), 0.0) / 100;
				cTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, ignoreMission2, v3Point, Color.white, 1f, true, stMissileInfo.e_damageType.DOT, 0));
				CSoundManager cSoundManager2 = (CSoundManager)this.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				cSoundManager2.Play("Fx_lightning_boom", false);
				CVisualManager cVisualManager2 = (CVisualManager)this.Manager(CManager.EManagerID.MI_START_INIT);
				CVisual cVisual2 = cVisualManager2.AddNotUseVisual("Prefabs/Missile/FX_lightming_boom", false, default(Vector3), default(Quaternion), false);
				if (cVisual2 != null)
				{
					if (pOtherUnit.pVisual.dicBipSocket != null && pOtherUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head"))
					{
						cVisualManager2.Attach(pOtherUnit.sVisualIndex, cVisual2.sVisualIndex, "Bip01 Head");
					}
					else
					{
						cVisualManager2.Attach(pOtherUnit.sVisualIndex, cVisual2.sVisualIndex, pOtherUnit.pVisual.pGameObject.name);
					}
					cTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + fTime, 0f, cVisual2.sVisualIndex, false));
				}
			}
			break;
		}
		// Chaos replaces any running chaos trigger and passes fTime both as its duration and as
		// its last argument. Monsters with stunOptionImmune are exempt.
		case stMonsterSkill.e_Option.chaos:
		{
			if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
			{
				CMonsterSkill haveMonsterSkill3 = pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune);
				if (haveMonsterSkill3 != null)
				{
					Vector3 newPoint3 = v3Point;
					newPoint3.y += 1f;
					if (!bHideText)
					{
						cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", newPoint3, cLanguageControl.GetText(30100003), Color.magenta, false);
					}
					return;
				}
			}
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerHitOptionChaos));
			cTriggerManager.CreateTrigger(new CTriggerHitOptionChaos(Time.time, fTime, pOtherUnit.iIndex, fTime));
			break;
		}
		// Restraint family: the target is rooted in place for fTime. Immune monsters show a
		// different text than for stun.
		case stMonsterSkill.e_Option.restraint:
		case stMonsterSkill.e_Option.restraint_violet:
		case stMonsterSkill.e_Option.castNet:
		{
			if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
			{
				CMonsterSkill haveMonsterSkill4 = pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune);
				if (haveMonsterSkill4 != null)
				{
					Vector3 newPoint4 = v3Point;
					newPoint4.y += 1f;
					if (!bHideText)
					{
						cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", newPoint4, cLanguageControl.GetText(30100004), Color.magenta, false);
					}
					return;
				}
			}
			// Only monsters are forced idle; users keep their current animation while rooted.
			if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
			{
				pOtherUnit.Idle(true);
			}
			// Unlike stun, the existing move trigger is not removed first, and the last flag is
			// true here.
			cTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, pOtherUnit.pMove.vPosition, true, 0f, true));
			if (eOption == stMonsterSkill.e_Option.restraint || eOption == stMonsterSkill.e_Option.restraint_violet)
			{
				// Both tentacle restraints also deal periodic skill damage through
				// CTriggerSkillDamage with a 0.5 factor; castNet deals none.
				cTriggerManager.CreateTrigger(new CTriggerSkillDamage(Time.time, fTime, iAttackUnitIndex, pOtherUnit.iIndex, iSkillindex, 0.5f));
			}
			CMissileManager cMissileManager3 = (CMissileManager)this.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			cMissileManager3.RemoveMissileBeforeStartDelay(pOtherUnit);
			if (eOption == stMonsterSkill.e_Option.restraint)
			{
				cUIManager.AddTentacle("Prefabs/FX/FX_Tentacle", pOtherUnit, fTime);
			}
			else if (eOption == stMonsterSkill.e_Option.restraint_violet)
			{
				cUIManager.AddTentacle("Prefabs/FX/FX_Tentacle_01", pOtherUnit, fTime);
			}
			else if (eOption == stMonsterSkill.e_Option.castNet)
			{
				// The net visual index is stored on the unit.
				CVisual cVisual3 = cUIManager.AddDamageFX("Prefabs/Missile/net_02", pOtherUnit.pMove.vPosition, pOtherUnit.GetHeight(), fTime, false, true);
				if (cVisual3 != null)
				{
					pOtherUnit.sNetVisualIndex = cVisual3.sVisualIndex;
				}
			}
			break;
		}
		// Knockback pushes the target away from the attacker, or away from v3Point when the
		// attacker or its mover is missing. fTypeValue is the push distance and fTime the move
		// duration.
		case stMonsterSkill.e_Option.knockBack:
		{
			if (!this.PossibleKnockBack(pOtherUnit))
			{
				return;
			}
			Vector3 v3From = v3Point;
			CUnit unit5 = this.GetUnit(iAttackUnitIndex, false);
			if (unit5 != null && unit5.pMove != null)
			{
				v3From = unit5.pMove.vPosition;
			}
			float fSideAngle = 0f;
			// Skill 411 pushes sideways: 90 or -90 degrees is added depending on whether the
			// source is at or behind the target along z.
			if (iSkillindex == 411)
			{
				if (v3From.z <= pOtherUnit.pMove.vPosition.z)
				{
					fSideAngle = 90f;
				}
				else
				{
					fSideAngle = -90f;
				}
			}
			// The angle comes from CDefine.CalDegree mirrored as 360 minus it, plus the side
			// angle. It is then converted to radians with pi/180, so 90 degrees becomes about
			// 1.5708.
			float degree = 360f - CDefine.CalDegree(v3From.x, v3From.z, pOtherUnit.pMove.vPosition.x, pOtherUnit.pMove.vPosition.z) + fSideAngle;
			float fRadian = degree * 0.017453292f;
			Vector3 vPosition = pOtherUnit.pMove.vPosition;
			// x is always shifted by the cosine term. z changes only when a side angle is set, so
			// a plain knockback moves the target along x alone.
			vPosition.x = pOtherUnit.pMove.vPosition.x - fTypeValue * Mathf.Cos(fRadian);
			if (fSideAngle != 0f)
			{
				vPosition.z = pOtherUnit.pMove.vPosition.z + fTypeValue * Mathf.Sin(fRadian);
			}
			// Any running move is replaced so the push is not overridden.
			cTriggerManager.RemoveTrigger(pOtherUnit.iIndex, typeof(CTriggerMove));
			cTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pOtherUnit.iIndex, vPosition, true, 0f, false));
			break;
		}
		// Temporarily strips a monster passive skill whose index is fTypeValue; users are ignored.
		case stMonsterSkill.e_Option.removePassive:
		{
			if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
			{
				return;
			}
			// A duration of 0 means no expiry. The subtraction keeps fTime + Time.time at or near
			// float.MaxValue instead of overflowing to infinity.
			if (fTime == 0f)
			{
				fTime = 3.40282347E+38f - (Time.time + 1f);
			}
			// The expiry time list and the index list are appended together so that matching
			// entries share a position.
			pOtherUnit.pMonsterInfo.lstRemovedPassiveTime.Add(fTime + Time.time);
			pOtherUnit.pMonsterInfo.lstRemovedPassiveIndex.Add((int)fTypeValue);
			pOtherUnit.pMonsterInfo.RemoveMonsterSkill((int)fTypeValue);
			break;
		}
		// Temporarily grants a monster passive skill, index fTypeValue, with the same expiry
		// bookkeeping as removePassive. The skill is built through the AI manager.
		case stMonsterSkill.e_Option.addPassive:
		{
			if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
			{
				return;
			}
			if (fTime == 0f)
			{
				fTime = 3.40282347E+38f - (Time.time + 1f);
			}
			pOtherUnit.pMonsterInfo.lstAddedPassiveTime.Add(fTime + Time.time);
			pOtherUnit.pMonsterInfo.lstAddedPassiveIndex.Add((int)fTypeValue);
			CAIManager cAIManager = (CAIManager)this.Manager(CManager.EManagerID.MI_AI_MANAGER);
			cAIManager.CreateMonsterSkill(pOtherUnit, (int)fTypeValue, false, true, true, false);
			break;
		}
		// Fall starts a CTriggerStunFall with a fixed 3-second duration and passes fTime
		// separately. Immune monsters are skipped with a text.
		case stMonsterSkill.e_Option.fall:
		{
			if (pOtherUnit.eUnitType != CUnit.e_UnitType.user)
			{
				CMonsterSkill haveMonsterSkill5 = pOtherUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune);
				if (haveMonsterSkill5 != null)
				{
					Vector3 newPoint5 = v3Point;
					newPoint5.y += 1f;
					if (!bHideText)
					{
						cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", newPoint5, cLanguageControl.GetText(30100004), Color.magenta, false);
					}
					return;
				}
			}
			// A fall already in progress is not restarted or extended.
			if (cTriggerManager.IsExistTrigger(pOtherUnit.iIndex, typeof(CTriggerStunFall)) == false)
			{
				cTriggerManager.CreateTrigger(new CTriggerStunFall(Time.time, 3f, pOtherUnit.iIndex, iAttackUnitIndex, fTime));
			}
			break;
		}
		}
		// After an effect is applied to a user, the fighter charges its hitStateTime skill on any
		// option that got this far. The hammer charges only for stun or electric shock, using the
		// final duration.
		if (pOtherUnit.eUnitType == CUnit.e_UnitType.user)
		{
			if (pOtherUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter)
			{
				pOtherUnit.pPlayerInfo.CalcPercentChargeSkill(pOtherUnit, stSkillInfo.e_InvokeType.hitStateTime, 0f);
			}
			else if (pOtherUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.hammer)
			{
				if (eOption == stMonsterSkill.e_Option.stune || eOption == stMonsterSkill.e_Option.electricShock)
				{
					pOtherUnit.pPlayerInfo.CalcPercentChargeSkill(pOtherUnit, stSkillInfo.e_InvokeType.stune, fTime);
				}
			}
		}
	}
}
