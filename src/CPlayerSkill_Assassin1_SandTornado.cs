/*
 * Runs the first Assassin skill, which casts one sand-tornado missile that drags enemies toward a
 * chosen ground point. Update is a small state machine that runs each frame. First it keeps
 * requesting the Skill1 animation until the animator reports it. On the next qualifying frame it
 * picks a target, faces it, spawns the effect, the pull triggers and the missile, all once. It
 * then waits for the animation to change before tearing down. A roll at any point ends the skill
 * at once through OnDestroy.
 */
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Assassin1_SandTornado : CPlayerSkill
{
    /// <summary>
    /// Becomes true once the animator reports m_eState; until then Update only requests that state.
    /// </summary>
    private bool m_bMotion;

    /// <summary>
    /// Guards the one-time targeting and launch block so it runs on a single frame per cast.
    /// </summary>
    private bool m_bAttack;

    private bool m_bShoot;

    private float m_fFireTime;

    private Vector3 m_v3TargetPosition;

    private float m_fDestroyTime;

    private CAnimatorController.e_State m_eState;

    /// <summary>
    /// Per-cast record of the launched missile; OnDestroy drops it before the shared teardown.
    /// </summary>
    private CPlayerSkill_Assassin1_SandTornado.cPull m_pPull1;

    public CPlayerSkill_Assassin1_SandTornado()
    {
    }

    public override void Start()
    {
        this.m_bMotion = false;
        this.m_bAttack = false;
        this.m_bShoot = false;
        this.m_eState = CAnimatorController.e_State.Skill1;
        this.m_fFireTime = 0f;
        this.m_v3TargetPosition = Vector3.zero;
    }

    public override void OnDestroy()
    {
        this.m_pPull1 = null;
        this.CommonOnDestroy();
    }

    public override void Update()
    {
        // A roll interrupts the cast at any phase, including before the missile has launched.
        if (this.m_pUnit.pUnitInfo.bRoll)
        {
            this.OnDestroy();
            return;
        }
        if (!this.m_bMotion)
        {
            CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
            // The frame on which the animation is first seen only sets the flag; targeting happens
            // on the following frame.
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
                this.m_bNoneBuffMotionEnd = true;
                this.m_bAttack = true;
                CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit cUnit = cUnitManager.SearchToNearestEnemy(this.m_pUnit, false, true);
                // The fallback aim is fSearchDistance ahead along the unit's facing; it is used
                // when no enemy is found or, in PVP, when the enemy is out of range.
                this.m_v3TargetPosition = this.m_pUnit.pMove.vPosition + this.m_pUnit.pVisual.pTransform.forward * this.m_sSkillLevel.fSearchDistance;
                if (cUnit != null)
                {
                    CMapManager cMapManager = (CMapManager)base.Manager(CManager.EManagerID.MI_MAP_MANAGER);
                    // In PVP the tornado snaps onto the nearest enemy only when that enemy is
                    // within fSearchDistance plus the player's fPlusRange. Outside PVP it aims
                    // near that enemy whatever the distance.
                    if (cMapManager.sMapInfo.IsPVP())
                    {
                        float fDistance = Vector3.Distance(this.m_pUnit.pMove.vPosition, cUnit.pMove.vPosition);
                        if (fDistance < this.m_sSkillLevel.fSearchDistance + this.m_pUnit.pPlayerInfo.fPlusRange)
                        {
                            this.m_v3TargetPosition = cUnit.pMove.vPosition;
                        }
                    }
                    else
                    {
                        // Counts attackable units in 1-unit circles at the enemy and at +1 and +2
                        // along world X, to find where the enemies bunch up.
                        int iCountAt0 = cUnitManager.AttackAbleCount(cUnit.pMove.vPosition, 1f, this.m_pUnit, true, true);
                        int iCountAt1 = cUnitManager.AttackAbleCount(cUnit.pMove.vPosition + new Vector3(1f, 0f, 0f), 1f, this.m_pUnit, true, true);
                        int iCountAt2 = cUnitManager.AttackAbleCount(cUnit.pMove.vPosition + new Vector3(2f, 0f, 0f), 1f, this.m_pUnit, true, true);
                        int iMaxCount = iCountAt0;
                        if (iMaxCount < iCountAt1)
                        {
                            iMaxCount = iCountAt1;
                        }
                        if (iMaxCount < iCountAt2)
                        {
                            iMaxCount = iCountAt2;
                        }
                        // The first matching count wins ties. For counts 2,3,1 the max is 3 at +1,
                        // so the aim becomes enemy +2. For counts 1,1,1 the aim is the enemy
                        // itself, and for counts 2,2,0 it is enemy +1.
                        if (iMaxCount == iCountAt0)
                        {
                            if (iMaxCount == 1)
                            {
                                this.m_v3TargetPosition = cUnit.pMove.vPosition;
                            }
                            else
                            {
                                this.m_v3TargetPosition = cUnit.pMove.vPosition + new Vector3(1f, 0f, 0f);
                            }
                        }
                        else if (iMaxCount == iCountAt1)
                        {
                            this.m_v3TargetPosition = cUnit.pMove.vPosition + new Vector3(2f, 0f, 0f);
                        }
                        else if (iMaxCount == iCountAt2)
                        {
                            this.m_v3TargetPosition = cUnit.pMove.vPosition + new Vector3(3f, 0f, 0f);
                        }
                    }
                }
                // Flattens the aim to ground level before rotating toward it and before spawning
                // triggers at it.
                this.m_v3TargetPosition.y = 0f;
                this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, this.m_v3TargetPosition, true);
                this.m_pUnit.pMove.v2UIPosition = Vector2.zero;
                CMissileManager cMissileManager = (CMissileManager)base.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo missileInfo = cMissileManager.GetMissileInfo(this.m_sSkillLevel.iMissileIndex);
                // With no missile data nothing is spawned, but m_bAttack is already set, so the
                // skill just waits for the animation to end.
                if (missileInfo.iIndex == 0)
                {
                    return;
                }
                CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
                CTriggerManager cTriggerManager = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                cUIManager.AddDamageFX(this.m_sSkillLevel.strEffect1, this.m_v3TargetPosition, 1f, missileInfo.fSpeedS, false, false);
                // The effect and the pull trigger both receive the missile's fSpeedS; the end
                // trigger fires at now + fSpeedS + 0.5 s. For example, with fSpeedS 2 it fires 2.5
                // s later.
                cTriggerManager.CreateTrigger(new CTriggerPullDuration(Time.time, missileInfo.fSpeedS, this.m_pUnit.iIndex, this.m_sSkillLevel.fAttackDistance, 0.2f, this.m_v3TargetPosition, 0.1f, 0.5f));
                cTriggerManager.CreateTrigger(new CTriggerPullEnd(Time.time + missileInfo.fSpeedS + 0.5f, 0f, this.m_pUnit.iIndex));
                // Only the first iteration creates a missile, so at most one tornado is launched
                // whatever btCount holds.
                for (byte btMissile = 0; btMissile < missileInfo.btCount; btMissile++)
                {
                    if (btMissile == 0)
                    {
                        this.m_pPull1 = new CPlayerSkill_Assassin1_SandTornado.cPull();
                        // The launch is delayed by the motion delay scaled by animation speed: a
                        // delay of 0.6 at speed 1.5 launches 0.4 s from now.
                        this.m_pPull1.iMissileIndex = cMissileManager.CreateMissile(this.m_pUnit, null, this.m_v3TargetPosition, missileInfo.iIndex, missileInfo.strLaunchSound, this.m_sSkillInfo.iIndex, Time.time + this.m_sSkillLevel.fMotionDelay / this.m_sSkillLevel.fAnimSpeed, string.Empty, default(Vector3), default(Vector3), CUnit.e_UnitType.user, default(Vector3), false, 0);
                        CMissile missile = cMissileManager.GetMissile(this.m_pPull1.iMissileIndex);
                        if (missile != null)
                        {
                            this.m_fDestroyTime = missile.fEndTime;
                        }
                    }
                }
            }
            CAnimatorController.e_State animState2 = this.m_pUnit.GetAnimState();
            // Once launched, the skill ends as soon as the unit leaves the Skill1 animation.
            if (this.m_bAttack && animState2 != this.m_eState)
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
    }

    /// <summary>
    /// Holds per-cast missile data; Update fills only iMissileIndex.
    /// </summary>
    public class cPull
    {
        public int iMissileIndex;

        public bool bFirstAttack;

        public CVisual pEffectVisual;

        public cPull()
        {
        }
    }
}
