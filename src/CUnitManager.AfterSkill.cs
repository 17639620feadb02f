/*
 * Runs the follow-up effects that fire after a unit is created, hit, dies or lands an attack, and
 * decides whether a unit can be knocked back, take after-hit options or be gripped. The monster
 * reactions fetch a skill set from the card control, keyed by the card's skill set and the
 * monster's current skill page, and pass each chosen skill index to the AI manager's
 * CreateMonsterSkill. HitAfterUseSkill also reads and resets the per-slot hit counters kept on the
 * monster info. HitAfterAttackedSkillAction reads the attacker and skill recorded on the hit
 * unit's info and applies that skill's after-hit options. The three Possible checks share the same
 * user exemptions and differ only in their monster rules.
 */
using UnityEngine;
using System;
public partial class CUnitManager : CManager
{
    /// <summary>
    /// Fires every skill in the create-use list of the unit's current skill set, in list order. An
    /// empty list fires nothing.
    /// </summary>
    void CreateAfterUseSkill(CUnit pUnit)
    {
        if (pUnit == null)
        {
            return;
        }
        //유닛이 몬스터만 발동하므로 몬스터스킬셋 내용이 있는지만 확인
        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        CCardControl pCard = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        // The lookup includes the current skill page, so the same card can fire different create
        // skills on different pages.
        stMonsterSkillSet sSKillSet = pCard.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage);
        if (sSKillSet.lstCreateUseSkill.Count > 0)
        {
            for (int i = 0; i < sSKillSet.lstCreateUseSkill.Count; i++)
            {
                pAIManager.CreateMonsterSkill(pUnit, sSKillSet.lstCreateUseSkill[i], true, true, true, false);
            }
        }
    }
    /// <summary>
    /// Fires the hit reactions of the unit's skill set in this order: the plain hit skill, the
    /// critical skill, then up to three hitted-skill slots. A slot fires when its stored hit count
    /// reaches the slot's count threshold. Failing that, it fires on a random roll if the slot's
    /// hitted flag is set.
    /// </summary>
    public void HitAfterUseSkill(CUnit pUnit, e_CriticalType eCriticalType)
    {
        if (pUnit == null)
        {
            return;
        }
        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        CCardControl pCard = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkillSet sSKillSet = pCard.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage);
        // A skill set index of zero is treated as no skill set for this card and page, so nothing
        // fires.
        if (sSKillSet.iIndex == 0)
        {
            return;
        }
        if (sSKillSet.iHitUseSkill != 0)
        {
            pAIManager.CreateMonsterSkill(pUnit, sSKillSet.iHitUseSkill, true, true, true, false);
        }
        // Any critical type other than none fires the critical skill, in addition to the hit skill
        // above.
        if (e_CriticalType.none != eCriticalType)
        {
            pAIManager.CreateMonsterSkill(pUnit, sSKillSet.iCriticalUseSkill, true, true, true, false);
        }
        if (sSKillSet.sHittedSkill != null)
        {
            bool bHittedUse = false;
            int iUsingSkill = 0;
            // The loop walks exactly three slots, so sHittedSkill, arriHittedCount and arrbHitted
            // are indexed 0 to 2.
            for (byte i = 0; i < 3; i++)
            {
                if (sSKillSet.sHittedSkill[i].iAttackUseSkill != 0)
                {
                    // A threshold of zero turns off the count path for that slot. Example: with
                    // iAttackCount 3 and a stored count of 3, the count resets to 0 and the skill
                    // fires. With a stored count of 2, the slot falls through to the random path.
                    if (sSKillSet.sHittedSkill[i].iAttackCount != 0 && sSKillSet.sHittedSkill[i].iAttackCount <= pUnit.pMonsterInfo.arriHittedCount[i])
                    {
                        pUnit.pMonsterInfo.arriHittedCount[i] = 0;
                        bHittedUse = true;
                        iUsingSkill = sSKillSet.sHittedSkill[i].iAttackUseSkill;
                        pAIManager.CreateMonsterSkill(pUnit, sSKillSet.sHittedSkill[i].iAttackUseSkill, true, true, true, false);
                    }
                    else if (pUnit.pMonsterInfo.arrbHitted[i])
                    {
                        // Each slot draws from its own random table type, monster_hitted_skill0
                        // plus the slot index, with range 0 to 100. The skill fires when the draw
                        // is below the slot's fAttackPercent.
                        float fRnd = CSingleton<CRandomTable>.Instance.GetRandom((byte)(CRandomTable.e_Type.monster_hitted_skill0 + i), 0, 100);
                        if (fRnd < sSKillSet.sHittedSkill[i].fAttackPercent)
                        {
                            pAIManager.CreateMonsterSkill(pUnit, sSKillSet.sHittedSkill[i].iAttackUseSkill, true, true, true, false);
                        }
                    }
                }
            }
            // After a threshold fire, every slot holding the same skill index also has its counter
            // cleared, so a skill shared by several slots does not fire again from another slot's
            // count. iUsingSkill keeps only the last threshold skill fired.
            if (bHittedUse)
            {
                for (byte i = 0; i < 3; i++)
                {
                    if (sSKillSet.sHittedSkill[i].iAttackUseSkill == iUsingSkill)
                    {
                        pUnit.pMonsterInfo.arriHittedCount[i] = 0;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fires the die skill of the unit's current skill set, and skips user units. Unlike the create
    /// and hit calls, this passes false as the fifth argument to CreateMonsterSkill.
    /// </summary>
    public void DieAfterUseSkill(CUnit pUnit)
    {
        if (pUnit == null)
        {
            return;
        }
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
        {
            return;
        }
        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        CCardControl pCard = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkillSet sSKillSet = pCard.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage);
        if (sSKillSet.iDieUseSkill != 0)
        {
            pAIManager.CreateMonsterSkill(pUnit, sSKillSet.iDieUseSkill, true, true, false, false);
        }
    }
    /// <summary>
    /// Decides whether the hit unit flinches, sets its animation state, removes its delayed
    /// missiles and flags it as hit. Units without an animator controller are left untouched. This
    /// body never reads pAttack, COLLISION_PART, DAMAGE_PERCENT, iSkillIndex, fAimPercent or
    /// eCriticalType.
    /// </summary>
    void HitMotionProcess(CUnit pAttack, CUnit pOther, CCollisionProcess.e_CollisionPart COLLISION_PART, float DAMAGE_PERCENT, int iSkillIndex, float fAimPercent, CUnitManager.e_CriticalType eCriticalType)
    {
        if (pOther.pAnimatorController != null)
        {
            bool bReadyForHit = true;
            if (pOther.eUnitType == CUnit.e_UnitType.monster)
            {
                // A monster with the super armor skill plays neither the hit sound nor the hit
                // motion.
                if (pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmor) != null)
                {
                    bReadyForHit = false;
                }
                if (bReadyForHit)
                {
                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager.PlayMotionSound(pOther.sCardInfo.iAniNo, "피격");
                }
            }
            else
            {
                // For user units only the hit sound plays. bReadyForHit is cleared here, so only
                // monsters reach the animation switch and missile removal below.
                bReadyForHit = false;
                CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                pSoundManager.PlayMotionSound(pOther.sCharacterInfo.iIndex, "피격");
                if (CAnimatorController.SkillMotion(pOther.pAnimatorController.GetAnimState()))
                {
                    bReadyForHit = false;
                }
                if (pOther.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee &&
                    0 < pOther.pPlayerInfo.lstPlayerSkill.Count)
                {
                    bReadyForHit = false;
                }
            }
            if (bReadyForHit)
            {
                // A bouncing unit restarts its bounce and a falling unit switches to the
                // falling-hit state. Units in the other fall or jump states keep their animation
                // and skip the hit flag. Any other state becomes Hit.
                switch (pOther.pAnimatorController.GetAnimState())
                {
                    case CAnimatorController.e_State.mon_bounce_108:
                        {
                            pOther.pAnimatorController.SetAnimState(CAnimatorController.e_State.mon_bounce_108);
                        }
                        break;
                    case CAnimatorController.e_State.mon_fall_mid:
                    case CAnimatorController.e_State.mon_fall_hit:
                        {
                            pOther.pAnimatorController.SetAnimState(CAnimatorController.e_State.mon_fall_hit);
                        }
                        break;
                    case CAnimatorController.e_State.mon_fall_start:
                    case CAnimatorController.e_State.mon_fall_end:
                    case CAnimatorController.e_State.mon_jump_start:
                    case CAnimatorController.e_State.mon_jump_mid:
                    case CAnimatorController.e_State.mon_jump_end:
                        {
                            bReadyForHit = false;
                        }
                        break;
                    default:
                        {
                            pOther.pAnimatorController.SetAnimState(CAnimatorController.e_State.Hit);
                        }
                        break;
                }
            }
            if (bReadyForHit)
            {
                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                bool bRemoveMissile = true;
                if (pOther.eUnitType == CUnit.e_UnitType.user && pOther.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
                {
                    bRemoveMissile = false;
                }
                if (bRemoveMissile)
                {
                    pMissileManager.RemoveMissileBeforeStartDelay(pOther);
                }
                // bHitted is set only when a hit motion was started above.
                pOther.pUnitInfo.bHitted = true;
            }

            //스킬슬롯 초기화
            if (pOther.eUnitType == CUnit.e_UnitType.user && pOther.pPlayerInfo.btUseSkillSlot != 255)
            {
                // A btUseSkillSlot of 255 is treated as no slot in use. Otherwise the skill in
                // that slot runs its shoot-fail process, whether or not a hit motion played.
                CPlayerSkill pSkill = pOther.pPlayerInfo.GetHavePlayerSkill(pOther.pPlayerInfo.btUseSkillSlot);
                if (pSkill != null)
                {
                    pSkill.ShootFailProcess();
                }
            }
        }
    }
    /// <summary>
    /// Applies the after-hit effects of the attack that last hit pUnit, using the attacker index
    /// and skill index stored in pUnit's unit info. A user attacker runs its own player skill's
    /// after-hit process, and for skills whose option invoke is always, it also queues a
    /// CTriggerSkillAfterProcess. A monster attacker rolls each option of its skill separately.
    /// </summary>
    public void HitAfterAttackedSkillAction(CUnit pUnit, Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        if (pUnit == null)
        {
            return;
        }
        CUnit pAttackedUnit = GetUnit(pUnit.pUnitInfo.iAttackedUnitIndex, false);//waitingUnit에 캐릭터가 있을 수 있으므로
        if (pAttackedUnit == null)
        {
            return;
        }
        if (pAttackedUnit.eUnitType == CUnit.e_UnitType.user)
        {
            CSkillControl pSkill = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
            stSkillInfo sSkillInfo = pSkill.GetSkillInfo(pUnit.pUnitInfo.iAttackedSkillIndex);
            // A skill index of zero means the hit matched no skill, and the branch below handles
            // it as a basic attack.
            if (sSkillInfo.iIndex != 0)
            {
                CPlayerSkill pPlayerSkill = pAttackedUnit.pPlayerInfo.GetHavePlayerSkill(sSkillInfo.iIndex);
                if (pPlayerSkill != null)
                {
                    //스킬에서 세팅된 옵션을 처리
                    pPlayerSkill.SetOtherUnit(pUnit);
                    pPlayerSkill.HitAfterProcess(v3Point, SLOW_PERCENT);
                }
                stSkillLevel sSkillLevel = pAttackedUnit.pCharacter.GetSkillLevel(sSkillInfo.iIndex);
                if (sSkillLevel.eOptionInvoke == stSkillLevel.e_OptionInvoke.always)
                {
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0.0f,
                        pAttackedUnit.iIndex, pUnit.iIndex, v3Point, sSkillInfo, sSkillLevel, 0.0f));
                }
            }
            else if (SLOW_PERCENT != 0.0f)
            {
                //스킬정보가 없으면 기본공격으로간주하고 슬로우만 처리
                SkillHitAfterOption(pUnit, pAttackedUnit.iIndex, stMonsterSkill.e_Option.slow_blue, 2.0f, v3Point, SLOW_PERCENT * 100.0f, 0, 0.0f);
            }
        }
        else
        {
            CCardControl pCard = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
            stMonsterSkill sSkill = pCard.GetMonsterSkill(pUnit.pUnitInfo.iAttackedSkillIndex);
            if (sSkill.iIndex == 0)
            {
                return;
            }
            //스킬에서 세팅된 옵션을 처리
            if (sSkill.lstOption != null && sSkill.lstOption.Count > 0)
            {
                for (int i = 0; i < sSkill.lstOption.Count; i++)
                {
                    stMonsterSkill.e_Option eOption = sSkill.lstOption[i];
                    if (eOption != stMonsterSkill.e_Option.none)
                    {
                        // The option time, value and percent lists run parallel to lstOption. A
                        // missing entry defaults to 0 time, 0 value and 100 percent, so an option
                        // without a percent always passes the roll.
                        float fOptionTime = sSkill.lstOptionTime != null && i < sSkill.lstOptionTime.Count ? sSkill.lstOptionTime[i] : 0.0f;
                        float fOptionValue = sSkill.lstOptionValue != null && i < sSkill.lstOptionValue.Count ? sSkill.lstOptionValue[i] : 0.0f;
                        byte btOptionPercent = sSkill.lstOptionPercent != null && i < sSkill.lstOptionPercent.Count ? sSkill.lstOptionPercent[i] : (byte)100;
                        // Random.Range with int arguments returns 0 to 99. A percent of 100
                        // therefore always applies and 0 never does. Example: percent 25 applies
                        // on draws 0 to 24.
                        if (UnityEngine.Random.Range(0, 100) < btOptionPercent)
                        {
                            SkillHitAfterOption(pUnit, pAttackedUnit.iIndex, eOption, fOptionTime, v3Point, fOptionValue, sSkill.iIndex, SLOW_PERCENT);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns whether pOther may be knocked back, and returns false for null. Users are exempt if
    /// they are mizar holding mizar1, fighter holding fighter6, or have a stateTimeReduce option
    /// stat of 100 or more. Monsters are exempt if their speed is zero, they have the
    /// knuckbackImmune or teleport skill, or their card index is 500001.
    /// </summary>
    public bool PossibleKnockBack(CUnit pOther)
    {
        if (pOther == null)
        {
            return false;
        }
        if (pOther.eUnitType == CUnit.e_UnitType.user)
        {
            if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mizar &&
                pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.mizar1) != null)
            {
                return false;
            }
            else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter &&
                pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fighter6) != null)
            {
                return false;
            }
            else if (pOther.pCharacter.GetOptionStats(CItem.e_OptionType.stateTimeReduce, true) >= 100.0f)
            {
                return false;
            }
        }
        else
        {
            // A monster with zero movement speed is never knocked back.
            if (pOther.pMonsterInfo.fSpeedMS == 0.0f)
            {
                return false;
            }
            if (pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null)
            {
                return false;
            }
            if (pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.teleport) != null)
            {
                return false;
            }
            if(pOther.sCardInfo.iIndex == 500001)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns whether after-hit options may be applied to pOther. The user exemptions match
    /// PossibleKnockBack. Monsters are exempt with optionImmune or skillImuneOptionImmune, or with
    /// card index 500001. Unlike knockback, a monster with zero speed is not exempt here.
    /// </summary>
    public bool PossibleAfterOption(CUnit pOther)
    {
        if (pOther == null)
        {
            return false;
        }
        if (pOther.eUnitType == CUnit.e_UnitType.user)
        {            
            if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mizar &&
                pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.mizar1) != null)
            {
                return false;
            }
            else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter &&
                pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fighter6) != null)
            {
                return false;
            }
            else if (pOther.pCharacter.GetOptionStats(CItem.e_OptionType.stateTimeReduce, true) >= 100.0f)
            {
                return false;
            }
        }
        else
        {
            if (pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.optionImmune) != null)
            {
                return false;
            }
            if (pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillImuneOptionImmune) != null)
            {
                return false;
            }
            if (pOther.sCardInfo.iIndex == 500001)
            {
                return false;
            }
        }
        return true;
    }
   /// <summary>
   /// Uses the same user exemptions as the other two checks. Monsters are refused only by card
   /// index 500001 or skill set 306002, and no monster immunity skill is checked.
   /// </summary>
   public bool PossibleCyonicGrip(CUnit pOther)
   {
        if(pOther == null)
        {
            return false;
        }
        if(pOther.eUnitType == CUnit.e_UnitType.user)
        {
            if(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mizar &&
               pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.mizar1) != null)
            {
                return false;
            }
            else if (pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter &&
                pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fighter6) != null)
            {
                return false;
            }
            else if (pOther.pCharacter.GetOptionStats(CItem.e_OptionType.stateTimeReduce, true) >= 100.0f)
            {
                return false;
            }
        }
        else
        {
            if (pOther.sCardInfo.iIndex == 500001)
            {
                return false;
            }
            if (pOther.sCardInfo.iSkillSet == 306002)
            {
                return false;
            }
        }
        return true;

   }
}
