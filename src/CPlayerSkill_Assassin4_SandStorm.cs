/*
 * Plays the Skill4 animation, then launches one missile along the x axis toward a fixed point.
 * While that missile exists, the skill pushes away other live missiles owned by non-user units or
 * by users on another PVP team, once they are more than fDistance past it along x. Update works as
 * a per-frame state machine: m_bMotion flips when the animator reports the skill state, m_bAttack
 * flips on the first following frame, which attempts the launch, and the deflection scan then runs
 * every frame. All x directions are mirrored when the caster's PVP team differs from the local
 * client's team. The skill ends through OnDestroy on a roll, or once the missile's end time has
 * passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Assassin4_SandStorm : CPlayerSkill
{
    /// <summary>
    /// m_bMotion turns true once the animator reports Skill4. m_bAttack turns true once the launch
    /// has been attempted.
    /// </summary>
    private bool m_bMotion = false;
    private bool m_bAttack = false;

    /// <summary>
    /// Handle returned by CreateMissile. It is looked up again every frame to find the storm
    /// missile.
    /// </summary>
    private int m_iMissileIndex = 0;
    /// <summary>
    /// Holds the created missile's fEndTime. It stays 0 when no missile was found, and the timed
    /// OnDestroy check below skips a zero value.
    /// </summary>
    private float m_fDestroyTime = 0.0f;

    private CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill4;
    private Ray m_ray;


    public CPlayerSkill_Assassin4_SandStorm()
    {
        // Cleared here. Update sets it true only after the attack, once the animator has left the
        // skill state.
        m_bNoneBuffMotionEnd = false;
    }
    public override void Start()
    {
        // Resets every per-cast flag and value so the same instance can be cast again.
        m_bMotion = false;
        m_bAttack = false;

        m_iMissileIndex = 0;
        m_fDestroyTime = 0.0f;

        m_eState = CAnimatorController.e_State.Skill4;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        // A roll cancels the skill at any stage, including mid-storm.
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();

            // The state is requested every frame until the animator reports it; nothing else
            // happens in those frames.
            if (eState == m_eState)
            {
                m_bMotion = true;
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else
        {
            CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);

            if (!m_bAttack)
            {
                // Set before the early return below, so the launch is attempted only once even
                // when the missile info is missing.
                m_bAttack = true;

                CSoundManager sc = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
                sc.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격1", false);                

				CUnitManager pUM = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = pUM.SearchToNearestEnemy(m_pUnit, false, true);

                // Fixed target 30 units along +x, or -30 when the caster is on a different PVP
                // team from the local client. This makes the two teams' storms travel in opposite
                // directions.
                Vector3 v3Target = new Vector3(30.0f, 0.0f, 0.0f);

                if (m_pUnit.pUser.pUserInfo.btPVPTeam != CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam)
                    v3Target = new Vector3(-30.0f, 0.0f, 0.0f);
                    
                v3Target.y = 0.0f;

                if (pUnit != null)
                {
                    // The unit only turns to face the nearest enemy; the missile still flies to
                    // the fixed x target.
                    m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                }

                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                stMissileInfo sMInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

                // A zero index marks missing missile info. Because m_bAttack is already true,
                // creation is skipped for the rest of the cast.
                if (sMInfo.iIndex == 0) return;

                string strBipPosition = sMInfo.strStartBipPosition;
                float fMissileDelay = sMInfo.fFirstDelayTime;
                Vector3 v3Start = sMInfo.v3StartPosition;


                if (m_pUnit.pUser.pUserInfo.btPVPTeam != CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam)
                    v3Start = new Vector3(-sMInfo.v3StartPosition.x, 0.0f, 0.0f);

                // Launch is delayed by fMotionDelay divided by fAnimSpeed. For example, 0.6 at
                // speed 1.2 gives Time.time + 0.5.
                m_iMissileIndex = pMissileManager.CreateMissile(m_pUnit, null, v3Target, sMInfo.iIndex, sMInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed, strBipPosition, v3Start);
                CMissile pMissile = pMissileManager.GetMissile(m_iMissileIndex);

                if (pMissile != null)
                {
                    m_fDestroyTime = pMissile.fEndTime;                
                }
            }

            // Everything from here runs on every frame after the motion started, including the
            // launch frame.
            List<CMissile> lstMissile = pMissileManager.GetAllMissile();
            CMapManager map = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
            CMissile pSMissile = pMissileManager.GetMissile(m_iMissileIndex);
            stMissileInfo sInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

            if (pSMissile != null)
            {
                // Deflection point is +30 on x, or -10 for the other team. The v3Target check
                // below also uses it as a marker, so missiles already sent there are skipped.
                Vector3 v3Target = new Vector3(30.0f, 0.0f, 0.0f);

                if (m_pUnit.pUser.pUserInfo.btPVPTeam != CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam)
                    v3Target = new Vector3(-10.0f, 0.0f, 0.0f);

                for (int i = 0; i < lstMissile.Count; i++)
                {
                    // Skips missiles already blown away, missiles whose bLaunchSound is still
                    // false, and lasers.
                    if (lstMissile[i].Blow) continue;
                    if (!lstMissile[i].bLaunchSound) continue;

                    if (lstMissile[i].sMissileInfo.eType == stMissileInfo.e_Type.laser) continue;

                    // Only missiles owned by a user on the storm owner's team are spared. Missiles
                    // from non-user units qualify whatever their team.
                    if (lstMissile[i].pUnit.eUnitType == CUnit.e_UnitType.user &&
                        lstMissile[i].pUnit.pUser.pUserInfo.btPVPTeam == pSMissile.pUnit.pUser.pUserInfo.btPVPTeam) continue;

                    bool bCheck = false;

                    // bCheck requires the missile to be more than fDistance past the storm missile
                    // in its travel direction. With the storm at x = 10 and fDistance 2, a missile
                    // at x = 12.5 qualifies on the +x side; on the mirrored side it needs x < 8.
                    if (m_pUnit.pUser.pUserInfo.btPVPTeam != CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam)
                    {
                        if (lstMissile[i].pMove.vPosition.x < pSMissile.pMove.vPosition.x - sInfo.fDistance)
                            bCheck = true;
                    }
                    else
                    {
                        if (lstMissile[i].pMove.vPosition.x > pSMissile.pMove.vPosition.x + sInfo.fDistance)
                            bCheck = true;
                    }

                    // Missiles already aimed at the deflection point, and those whose info index
                    // is 10263, are left untouched.
                    if (lstMissile[i].v3Target != v3Target)
                    {
                        if (lstMissile[i].sMissileInfo.iIndex != 10263)
                        {
                            if (bCheck)
                            {
                                // All of its collision is turned off. It is then restarted from
                                // its current position toward the deflection point with fPower 5,
                                // and marked Blow so later frames skip it.
                                lstMissile[i].EnableAllCollision(false);

                                lstMissile[i].v3StartPos = lstMissile[i].pMove.vPosition;
                                lstMissile[i].v3Target = v3Target;
                                lstMissile[i].v3EndPos = v3Target;
                                lstMissile[i].fPower = 5.0f;
                                lstMissile[i].Blow = true;

                                // Unit-tracking types drop their target unit through
                                // clearTargetUnit. Each cast relies on eType matching the object's
                                // actual class; other types only get the new target point.
                                switch (lstMissile[i].sMissileInfo.eType)
                                {
                                    case stMissileInfo.e_Type.follow:
                                        {
                                            CMissileFollow pFollow = (CMissileFollow)lstMissile[i];
                                            pFollow.clearTargetUnit();
                                        }
                                        break;
                                    
                                    case stMissileInfo.e_Type.guided:
                                        {
                                            CMissileGuid pGuid = (CMissileGuid)lstMissile[i];
                                            pGuid.clearTargetUnit();
                                        }
                                        break;
                                    
                                    case stMissileInfo.e_Type.trajectory:
                                        {
                                            CMissileTrajectory pTrajectory = (CMissileTrajectory)lstMissile[i];
                                            pTrajectory.clearTargetUnit();
                                        }
                                        break;
                                    
                                    case stMissileInfo.e_Type.turnguided:
                                        {
                                            CMissileTurnGuidUnit pTurnGuid = (CMissileTurnGuidUnit)lstMissile[i];
                                            pTurnGuid.clearTargetUnit();
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }


            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();

            // After the attack, leaving the skill animation sets m_bNoneBuffMotionEnd, but the
            // skill itself keeps running until the missile's end time.
            if (m_bAttack)
            {
                if (eState != m_eState)
                {
                    m_bNoneBuffMotionEnd = true;
                }
            }



            if (m_bAttack)
            {
                // The zero check keeps a cast with no created missile from ending here.
                if (m_fDestroyTime != 0.0f && m_fDestroyTime < Time.time)
                {
                    OnDestroy();
                }
            }
        }
    }

    /// <summary>
    /// Always returns false; all firing is driven from Update.
    /// </summary>
    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {        
		// Both hit hooks only return on a null other unit and do nothing else.
		if (m_pOtherUnit == null)
			return;
    }
    
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
		if (m_pOtherUnit == null)
			return;
    }


}
