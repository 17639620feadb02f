/*
 * Runs a Fighter missile attack aimed sideways along world X. Update requests the Skill4 animation
 * and, once, picks left or right from SearchToRightEnemy. It aims fAttackDistance that way and
 * launches the skill's missile through BaseLaunchMissile. When a hit unit is a monster with
 * sCardInfo.iIndex 0, DamageAfterProcess silences it. It also shows a silence icon and schedules a
 * CTriggerSilence for fAttackDelay seconds later. As in the other motion skills, a roll ends the
 * cast through OnDestroy. Otherwise the cast ends 0.2 s after the animation leaves Skill4.
 */
using UnityEngine;

public class CPlayerSkill_Fighter8 : CPlayerSkill
{
    private float m_fUpdateTime;

    private bool m_bMotion;

    private bool m_bAttack;

    private float m_fDelayTime;

    private CAnimatorController.e_State m_eState;

    public CPlayerSkill_Fighter8()
    {
    }

    public override void Start()
    {
        this.m_fUpdateTime = 0f;
        this.m_bMotion = false;
        this.m_bAttack = false;
        this.m_eState = CAnimatorController.e_State.Skill4;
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
                bool bEnemyRight = cUnitManager.SearchToRightEnemy(this.m_pUnit, true);
                Vector3 v3Target = this.m_pUnit.pMove.vPosition + this.m_pUnit.pVisual.pTransform.forward * this.m_sSkillLevel.fSearchDistance;
                // Only the side matters. With fAttackDistance 5, an enemy to the right gives an
                // aim 5 units along +X from the unit, otherwise 5 units along −X.
                if (bEnemyRight)
                {
                    v3Target = this.m_pUnit.pMove.vPosition + new Vector3(this.m_sSkillLevel.fAttackDistance, 0f, 0f);
                }
                else
                {
                    v3Target = this.m_pUnit.pMove.vPosition + new Vector3(-this.m_sSkillLevel.fAttackDistance, 0f, 0f);
                }
                v3Target.y = 0f;
                this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, v3Target, true);
                this.m_pUnit.pMove.v2UIPosition = Vector2.zero;
                // The missile is launched on the same frame the unit is turned to face the aim
                // point.
                this.BaseLaunchMissile(v3Target, this.m_sSkillLevel.iMissileIndex);
            }
            if (animState != this.m_eState)
            {
                this.m_fDelayTime += Time.deltaTime;
                if (this.m_fDelayTime > 0.2f)
                {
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
        // Only monsters whose sCardInfo.iIndex is 0 can be silenced; every other unit hit is left
        // unchanged.
        if (this.m_pOtherUnit.eUnitType == CUnit.e_UnitType.monster && this.m_pOtherUnit.sCardInfo.iIndex == 0)
        {
            this.m_pOtherUnit.pUnitInfo.bSilence = true;
            CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
            // The icon and the CTriggerSilence share the same moment, now + fAttackDelay.
            cUIManager.AddBuffUnit(this.m_pOtherUnit, this.m_sSkillInfo.iIndex, "cha_037_skill04", Time.time + this.m_sSkillLevel.fAttackDelay, 0f, string.Empty);
            CTriggerManager cTriggerManager = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            cTriggerManager.CreateTrigger(new CTriggerSilence(Time.time + this.m_sSkillLevel.fAttackDelay, 0f, this.m_pOtherUnit.iIndex, false));
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
    }
}
