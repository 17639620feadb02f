/*
 * Runs a Fighter area attack. Update requests the Skill3 animation, then on one frame plays the
 * motion sound keyed by the given string, faces the target and schedules one
 * CTriggerDamageAreaCircle at the target per entry in lstAttackTime. After that it waits until the
 * animation has been gone for more than 0.2 s. A roll instead calls OnDestroy, which asks the
 * trigger manager to remove this unit's area-circle triggers.
 */
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Fighter7 : CPlayerSkill
{
    private float m_fUpdateTime;

    private bool m_bMotion;

    private bool m_bAttack;

    private float m_fDelayTime;

    private CAnimatorController.e_State m_eState;

    public CPlayerSkill_Fighter7()
    {
    }

    public override void Start()
    {
        this.m_fUpdateTime = 0f;
        this.m_bMotion = false;
        this.m_bAttack = false;
        this.m_eState = CAnimatorController.e_State.Skill3;
    }

    public override void OnDestroy()
    {
        CTriggerManager cTriggerManager = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        cTriggerManager.RemoveTrigger(this.m_pUnit.iIndex, typeof(CTriggerDamageAreaCircle));
        this.CommonOnDestroy();
    }

    public override void Update()
    {
        if (this.m_pUnit.pUnitInfo.bRoll)
        {
            this.OnDestroy();
            return;
        }
        this.m_fUpdateTime += Time.deltaTime;
        CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
        if (!this.m_bMotion)
        {
            if (animState == this.m_eState)
            {
                this.m_bMotion = true;
                return;
            }
            this.m_pUnit.SetAnimState((int)this.m_eState, false);
        }
        else
        {
            if (!this.m_bAttack)
            {
                this.m_bAttack = true;
                CSoundManager cSoundManager = (CSoundManager)base.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                cSoundManager.PlayMotionSound(this.m_pUnit.sCharacterInfo.iIndex, "공격1", false, 0f);
                CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit cUnit = cUnitManager.SearchToNearestEnemy(this.m_pUnit, false, true);
                // The target is the nearest enemy if it lies within fSearchDistance plus
                // fPlusRange, otherwise a point fSearchDistance ahead, flattened to ground level.
                Vector3 v3Target = this.m_pUnit.pMove.vPosition + this.m_pUnit.pVisual.pTransform.forward * this.m_sSkillLevel.fSearchDistance;
                if (cUnit != null)
                {
                    float fDistance = Vector3.Distance(this.m_pUnit.pMove.vPosition, cUnit.pMove.vPosition);
                    if (fDistance < this.m_sSkillLevel.fSearchDistance + this.m_pUnit.pPlayerInfo.fPlusRange)
                    {
                        v3Target = cUnit.pMove.vPosition;
                    }
                }
                v3Target.y = 0f;
                this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, v3Target, true);
                this.m_pUnit.pMove.v2UIPosition = Vector2.zero;
                // Each hit is timed as an offset from now. Offsets of 0.3 and 0.8 give two damage
                // circles at those moments, both at the same fixed point.
                if (this.m_sSkillLevel.lstAttackTime != null)
                {
                    CTriggerManager cTriggerManager = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    for (int i = 0; i < this.m_sSkillLevel.lstAttackTime.Count; i++)
                    {
                        cTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time + this.m_sSkillLevel.lstAttackTime[i], 0f, this.m_pUnit.iIndex, v3Target, this.m_sSkillInfo.iIndex, this.m_sSkillLevel.fMissileDistance, 0.5f, false));
                    }
                }
            }
            // The 0.2 s grace period has to accumulate across frames after the animation ends.
            if (animState != this.m_eState)
            {
                this.m_fDelayTime += Time.deltaTime;
                if (this.m_fDelayTime > 0.2f)
                {
                    // Normal completion calls only CommonOnDestroy, so damage triggers already
                    // scheduled are not removed.
                    this.CommonOnDestroy();
                }
            }
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (this.m_pOtherUnit == null)
        {
            return;
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
    }
}
