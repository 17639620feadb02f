/*
 * Performs a warp attack with the weapon model hidden. Update keeps requesting the Skill3
 * animation until the animator reports it as next, then waits a motion delay and fires once.
 * Firing turns the caster toward the nearest enemy in range (or straight ahead) and launches at
 * least three missiles at nearby enemies or at points in front. The skill ends once the animation
 * leaves Skill3. Start hides the weapon renderer and OnDestroy shows it again.
 */
using System.Collections.Generic;
using UnityEngine;

/* ------------------------------------------------------------------- *
    >>> [[[ 블랙 호울 워프 ]]] <<<
 * ------------------------------------------------------------------- */

public class CPlayerSkill_Hammer8 : CPlayerSkill
{
    #region Class Variables

    private float m_fDirection;

    private float m_fMotionTime1;
    private float m_fAttackTime;
    private float m_fDuration;

    private bool m_bMotion;
    private bool m_bAttack;
    private bool m_bAttack2;
    private CAnimatorController.e_State m_eState;
    private bool m_bHitAfterProcess;

    private Vector3 m_v3StartPosition;
    private Vector3 m_v3TargetPosition;

    #endregion

    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;

        m_eState = CAnimatorController.e_State.Skill3;

        // The visual manager is fetched with MI_START_INIT; OnDestroy uses the same id to restore
        // the renderer.
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon", false);
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon", true);
    }

    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        if (m_bMotion == false)
        {
            // The motion delay starts counting only after the animator reports Skill3 as the next
            // state; until then Skill3 is requested every frame.
            CAnimatorController.e_State eState = m_pUnit.GetNextAnimState();
            if (eState == m_eState)
            {
                m_bMotion = true;
                m_fAttackTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else
        {
            if (m_bAttack == false && m_fAttackTime <= Time.time)
            {
                m_bAttack = true;

                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                // The default aim is fSearchDistance straight ahead. The nearest enemy replaces it
                // only if it is closer than fSearchDistance plus the player's bonus range.
                Vector3 v3Position = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
                if (pUnit != null)
                {
                    float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                    if (fDistance < (m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange))
                        v3Position = pUnit.pMove.vPosition;
                }
                v3Position.y = 0.0f;
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Position, true);

                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                float fDistanceTemp = m_sSkillLevel.fAttackDistance;
                float fSpeed = m_sSkillLevel.fAttackInterval / m_sSkillLevel.fAnimSpeed;
                m_fDuration = fSpeed;

                // CDefine.fTemp is a shared scratch value. The bearing from caster to aim point
                // gives a point fAttackDistance away along that direction.
                CDefine.fTemp = 360 - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3Position.x, v3Position.z);
                m_v3TargetPosition = Vector3.zero;
                m_v3TargetPosition.x = -(fDistanceTemp * Mathf.Cos(CDefine.fTemp * CDefine.ToRadianMutiplier)) + m_pUnit.pMove.vPosition.x;
                m_v3TargetPosition.z = (fDistanceTemp * Mathf.Sin(CDefine.fTemp * CDefine.ToRadianMutiplier)) + m_pUnit.pMove.vPosition.z;

                CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

                // Only the side of that point is kept: the stored target becomes the caster's
                // position moved fAttackDistance along +x or −x. Example: caster at x 10,
                // fAttackDistance 4, computed point at x 12 gives a target at x 14.
                if (m_pUnit.pMove.vPosition.x <= m_v3TargetPosition.x)
                {
                    m_v3TargetPosition = m_pUnit.pMove.vPosition;
                    m_v3TargetPosition.x = m_v3TargetPosition.x + fDistanceTemp;
                }
                else
                {
                    m_v3TargetPosition = m_pUnit.pMove.vPosition;
                    m_v3TargetPosition.x = m_v3TargetPosition.x - fDistanceTemp;
                }

                pUnit = null;
                List<Vector3> lstPosition = new List<Vector3>();

                // Collects the position of every unit the caster can attack within fAttackDistance
                // on the ground plane, in unit-list order.
                for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                {
                    pUnit = pUnitManager.lstUnit[i];
                    if (pUnitManager.AttackAble(m_pUnit, pUnit, true, true) == true)
                    {
                        float fDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                        if (fDistance <= m_sSkillLevel.fAttackDistance)
                            lstPosition.Add(pUnit.pMove.vPosition);
                    }
                }

                // Pads the list to three positions with points 2, 3 and 4 units ahead. Example:
                // one enemy yields enemy, +2, +3. Lists of three or more are used as they are.
                if (lstPosition.Count == 0)
                {
                    lstPosition.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 2.0f));
                    lstPosition.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 3.0f));
                    lstPosition.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 4.0f));
                }
                else if (lstPosition.Count == 1)
                {
                    lstPosition.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 2.0f));
                    lstPosition.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 3.0f));
                }
                else if (lstPosition.Count == 2)
                {
                    lstPosition.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 3.0f));
                }

                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);

                // The counter cycles 0, 1, 2; slots below btMissileCount use iMissileIndex and the
                // rest use iMissileIndex2. Example: btMissileCount 2 with five positions gives
                // primary, primary, secondary, primary, primary.
                int iBtMissileCount = 0;

                for (int i = 0; i < lstPosition.Count; i++)
                {
                    if (iBtMissileCount < m_sSkillLevel.btMissileCount)
                    {
                        // Launch times are staggered by 0.05 s per position. The sound and bip
                        // position come from the primary missile's info for both missile kinds.
                        pMissileManager.CreateMissile(m_pUnit, null, lstPosition[i], m_sSkillLevel.iMissileIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + i * 0.05f, sMissileInfo.strStartBipPosition);
                    }
                    else
                    {
                        pMissileManager.CreateMissile(m_pUnit, null, lstPosition[i], m_sSkillLevel.iMissileIndex2, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + i * 0.05f, sMissileInfo.strStartBipPosition);
                    }
                    iBtMissileCount++;
                    if (iBtMissileCount >= 3)
                        iBtMissileCount = 0;
                }
            }

            // After firing, the skill ends on the first frame the animator is no longer in Skill3.
            CAnimatorController.e_State eState2 = m_pUnit.GetAnimState();
            if (m_bAttack == true && eState2 != m_eState)
                OnDestroy();
        }
    }

    public override bool Shoot(Ray ray)
    {
        return (false);
    }

    public override void DamageAfterProcess()
    {
        if (m_pOtherUnit == null)
            return;
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
        // The after-process trigger for the hit unit at the impact point is created only when
        // m_bHitAfterProcess is set.
        if (m_bHitAfterProcess == false)
            return;

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0.0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, m_sSkillInfo, m_sSkillLevel));
    }

    public float GetDirection()
    {
        return (m_fDirection);
    }
}
