/*
 * Runs the second Assassin skill, which throws a poison-sand missile and marks units it hits.
 * Update first requests animation 42 until the animator reports Skill2. It then waits out the
 * scaled motion delay and launches one missile, from the "ArrowSocket" socket, at the nearest
 * enemy in range or straight ahead. The skill destroys itself shortly after the missile's travel
 * time. HitAfterProcess applies the blind value, the explosion effect and sound, and a buff icon
 * to each unit hit.
 */
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Assassin2_PoisonSand : CPlayerSkill
{
    private float m_fStartTime;

    private float m_fDestroyTime;

    private bool m_bMotion;

    private bool m_bAttack;

    private int m_iMissileIndex;

    public CPlayerSkill_Assassin2_PoisonSand()
    {
    }

    public override void Start()
    {
        this.m_fStartTime = 0f;
        this.m_fDestroyTime = 0f;
        this.m_bMotion = false;
        this.m_bAttack = false;
        this.m_iMissileIndex = 0;
    }

    public override void OnDestroy()
    {
        this.CommonOnDestroy();
    }

    public override void Update()
    {
        if (!this.m_bMotion)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            if (animState == CAnimatorController.e_State.Skill2)
            {
                this.m_bMotion = true;
                // The release time is the motion delay divided by animation speed. A delay of 0.5
                // at speed 2 fires 0.25 s after the animation starts.
                this.m_fStartTime = Time.time + this.m_sSkillLevel.fMotionDelay / this.m_sSkillLevel.fAnimSpeed;
            }
            else
            {
                this.m_pUnit.SetAnimState(42, false);
            }
        }
        else
        {
            // The launch block runs once, on the first frame after the release time.
            if (!this.m_bAttack && this.m_fStartTime < Time.time)
            {
                this.m_bAttack = true;
                CMissileManager cMissileManager = (CMissileManager)base.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo missileInfo = cMissileManager.GetMissileInfo(this.m_sSkillLevel.iMissileIndex);
                if (missileInfo.iIndex == 0)
                {
                    // m_fDestroyTime is still 0 here, so the next frame's expiry check ends the
                    // skill at once.
                    return;
                }
                CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit cUnit = cUnitManager.SearchToNearestEnemy(this.m_pUnit, false, true);
                // The default aim is fSearchDistance ahead of the unit. It is replaced by the
                // nearest enemy only when that enemy lies within fSearchDistance plus fPlusRange.
                Vector3 vector = this.m_pUnit.pMove.vPosition + this.m_pUnit.pVisual.pTransform.forward * this.m_sSkillLevel.fSearchDistance;
                if (cUnit != null)
                {
                    float fDistance = Vector3.Distance(this.m_pUnit.pMove.vPosition, cUnit.pMove.vPosition);
                    if (fDistance < this.m_sSkillLevel.fSearchDistance + this.m_pUnit.pPlayerInfo.fPlusRange)
                    {
                        vector = cUnit.pMove.vPosition;
                    }
                }
                vector.y = 0f;
                CAnimatorController.e_State animState2 = this.m_pUnit.GetAnimState();
                CAnimatorController.e_State nextAnimState = this.m_pUnit.GetNextAnimState();
                // Turning is skipped if the unit is rolling or about to roll, but the missile is
                // still fired at the same point.
                if (animState2 != CAnimatorController.e_State.Roll && nextAnimState != CAnimatorController.e_State.Roll)
                {
                    this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, vector, true);
                    this.m_pUnit.pMove.v2UIPosition = Vector2.zero;
                }
                this.m_iMissileIndex = cMissileManager.CreateMissile(this.m_pUnit, null, vector, (int)missileInfo.iIndex, missileInfo.strLaunchSound, this.m_sSkillInfo.iIndex, Time.time, "ArrowSocket", default(Vector3), default(Vector3), CUnit.e_UnitType.user, default(Vector3), false, 0);
                float millisecond = missileInfo.fSpeedMS;
                // The skill outlives the missile's fSpeedMS by 10%: a value of 2 gives a lifetime
                // of 2.2 from now.
                this.m_fDestroyTime = Time.time + millisecond + millisecond * 0.1f;
            }
            if (this.m_bAttack && this.m_fDestroyTime < Time.time)
            {
                this.OnDestroy();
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
        if (this.m_pOtherUnit == null)
        {
            return;
        }
        CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
        CSoundManager cSoundManager = (CSoundManager)base.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        CMissileManager cMissileManager = (CMissileManager)base.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
        stMissileInfo missileInfo = cMissileManager.GetMissileInfo(this.m_sSkillLevel.iMissileIndex);
        // The blind value, explosion effect and sound depend on valid missile data.
        if (missileInfo.iIndex != 0)
        {
            this.m_pOtherUnit.pUnitInfo.iBlindAttack = 3;
            cUIManager.AddDamageFX(missileInfo.strExplosionFile, this.m_pOtherUnit.GetHitPos(), missileInfo.fExplosionScale, missileInfo.fExplosionTime, false, false);
            cSoundManager.Play(missileInfo.strExplosionSound, false);
        }
        // The buff icon is added even without missile data, and it expires 999 s from now.
        cUIManager.AddBuffUnit(this.m_pOtherUnit, this.m_sSkillInfo.iIndex, this.m_sSkillInfo.strIcon, Time.time + 999f, 0f, string.Empty);
    }
}
