/*
 * Pulls units toward a point in one step when each trigger starts. CTriggerPullPosition and
 * CTriggerPullPositionAngle filter every unit through AttackAble and immunity checks, then queue a
 * 0.1-second CTriggerMove for each target inside the distance band and mark pulled monsters with
 * bPullPosition. The Angle variant also limits targets to a cone around the caster's facing.
 * CTriggerPullPositionUser moves only user targets and writes their transform position directly by
 * one frame's worth, so it must be spawned again each frame to keep pulling. CDefine.fTemp and
 * CDefine.v3Temp are shared static scratch values rewritten for every target.
 */
using UnityEngine;

public class CTriggerPullPosition : CTrigger
{
    float m_fDistance;
    float m_fPullPower;
    /// <summary>
    /// Pull center; m_fDistance and m_fLimit are measured from here with CDefine.GetDistance2D.
    /// </summary>
    Vector3 m_v3TargetPos = Vector3.zero;
    float m_fLimit;

    public CTriggerPullPosition(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fLimit = 1f)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fLimit = fLimit;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        CUnit pTarget = null;
        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            pTarget = pUnitManager.lstUnit[i];

            if (!pUnitManager.AttackAble(pUnit, pTarget, true, true))
            {
                continue;
            }

            // Monsters are skipped when they have a knuckbackImmune or jump monster skill or a
            // move speed of 0; users are skipped while rolling.
            if (pTarget.eUnitType != CUnit.e_UnitType.user)
            {
                if (pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null)
                {
                    continue;
                }

                if (pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.jump) != null)
                {
                    continue;
                }

                if (pTarget.pMonsterInfo.fSpeedMS == 0f)
                {
                    continue;
                }
            }
            else
            {
                if(pTarget.GetAnimState() == CAnimatorController.e_State.Roll)
                {
                    continue;
                }
            }

            float fDis = CDefine.GetDistance2D(m_v3TargetPos, pTarget.pMove.vPosition);

            // Only targets strictly between the two radii are pulled: with m_fDistance 10 and
            // m_fLimit 1, targets at 0.5 or at 10 are left alone.
            if (m_fDistance > fDis && fDis > m_fLimit)
            {
                Vector3 targetLandingPos = pTarget.pMove.vPosition - m_v3TargetPos;
                Vector3 normalized = targetLandingPos / targetLandingPos.magnitude;
                // This short step toward the center only fixes a heading for CalDegree; its
                // length, scaled by deltaTime, is not used further.
                Vector3 vcForward = pTarget.pMove.vPosition + normalized * (-fDis) * Time.deltaTime;

                CDefine.fTemp = 360f - CDefine.CalDegree(pTarget.pMove.vPosition.x, pTarget.pMove.vPosition.z, vcForward.x, vcForward.z);

                CDefine.v3Temp = Vector3.zero;
                // Since cos(360 - a) equals cos a and sin(360 - a) equals -sin a, both lines
                // subtract fDis * m_fPullPower times the cosine and sine of the CalDegree result.
                // The move length in x and z is therefore fDis * m_fPullPower: a target 4 units
                // away with power 0.5 moves 2 units. y stays 0 from the reset above.
                CDefine.v3Temp.x = -fDis * m_fPullPower * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pTarget.pMove.vPosition.x;
                CDefine.v3Temp.z = fDis * m_fPullPower * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pTarget.pMove.vPosition.z;

                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                // Vector3 is a struct, so the move trigger gets its own copy before the next
                // target rewrites CDefine.v3Temp.
                pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.1f, pTarget.iIndex, pTarget.pMove.vPosition, CDefine.v3Temp, true, 0));

                if (pTarget.eUnitType != CUnit.e_UnitType.user)
                {
                    // Marks the monster as pulled; CTriggerPullEnd clears this flag on every
                    // monster.
                    pTarget.pMonsterInfo.bPullPosition = true;
                }
            }
        }
    }

    public override void OnDestroy()
    { }

    public override void Update()
    { }
}

/// <summary>
/// Same pull as CTriggerPullPosition, restricted to targets within m_fAngle degrees of the caster's
/// facing.
/// </summary>
public class CTriggerPullPositionAngle : CTrigger
{
    float m_fDistance;
    float m_fPullPower;
    Vector3 m_v3TargetPos = Vector3.zero;
    float m_fLimit;
    /// <summary>
    /// Half-width of the cone in degrees; 0 or less turns the cone check off.
    /// </summary>
    float m_fAngle;

    public CTriggerPullPositionAngle(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fLimit = 1f, float fAngle = 45f)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fLimit = fLimit;
        m_fAngle = fAngle;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        CUnit pTarget = null;
        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            pTarget = pUnitManager.lstUnit[i];

            if (!pUnitManager.AttackAble(pUnit, pTarget, true, true))
            {
                continue;
            }

            if (pTarget.eUnitType != CUnit.e_UnitType.user)
            {
                if(pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null)
                {
                    continue;
                }

                if (pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.jump) != null)
                {
                    continue;
                }

                if (pTarget.pMonsterInfo.fSpeedMS == 0f)
                {
                    continue;
                }
            }
            else
            {
                if (pTarget.GetAnimState() == CAnimatorController.e_State.Roll)
                {
                    continue;
                }
            }

            float fDis = CDefine.GetDistance2D(m_v3TargetPos, pTarget.pMove.vPosition);

            if (m_fDistance > fDis && fDis > m_fLimit)
            {
                if(m_fAngle > 0f)
                {
                    Vector3 targetLandingPos = pTarget.pMove.vPosition - m_v3TargetPos;
                    // The angle is measured from the caster's forward to the direction from the
                    // pull center to the target, not from the caster itself; with m_fAngle 45, a
                    // target 60 degrees off that line is skipped. Vector3.Angle returns 0 to 180,
                    // so m_fAngle 180 or more lets every direction through.
                    float angle = Vector3.Angle(targetLandingPos, pUnit.pVisual.pTransform.forward);

                    if (angle > m_fAngle)
                    {
                        continue;
                    }
                }

                Vector3 targetLandingPos2 = pTarget.pMove.vPosition - m_v3TargetPos;
                Vector3 normalized = targetLandingPos2 / targetLandingPos2.magnitude;
                Vector3 vcForward = pTarget.pMove.vPosition + normalized * (-fDis) * Time.deltaTime;

                CDefine.fTemp = 360f - CDefine.CalDegree(pTarget.pMove.vPosition.x, pTarget.pMove.vPosition.z, vcForward.x, vcForward.z);

                CDefine.v3Temp = Vector3.zero;
                CDefine.v3Temp.x = -fDis * m_fPullPower * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + pTarget.pMove.vPosition.x;
                CDefine.v3Temp.z = fDis * m_fPullPower * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + pTarget.pMove.vPosition.z;

                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.1f, pTarget.iIndex, pTarget.pMove.vPosition, CDefine.v3Temp, true, 0));

                if (pTarget.eUnitType != CUnit.e_UnitType.user)
                {
                    pTarget.pMonsterInfo.bPullPosition = true;
                }
            }
        }
    }

    public override void OnDestroy()
    { }

    public override void Update()
    { }
}

/// <summary>
/// Moves user targets for one frame toward the pull center; non-user units only pass through the
/// skip checks and are never moved.
/// </summary>
public class CTriggerPullPositionUser : CTrigger
{
    float m_fDistance;
    float m_fPullPower;
    Vector3 m_v3TargetPos = Vector3.zero;
    float m_fLimit;

    public CTriggerPullPositionUser(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fLimit = 1f)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fLimit = fLimit;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        CUnit pTarget = null;
        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            pTarget = pUnitManager.lstUnit[i];

            if (!pUnitManager.AttackAble(pUnit, pTarget, true, true))
            {
                continue;
            }

            if (pTarget.eUnitType != CUnit.e_UnitType.user)
            {
                if (pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null)
                {
                    continue;
                }

                if (pTarget.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.jump) != null)
                {
                    continue;
                }

                if (pTarget.pMonsterInfo.fSpeedMS == 0f)
                {
                    continue;
                }
            }
            else
            {
                // Users are the only units moved; the distance band works as in
                // CTriggerPullPosition.
                float fDis = CDefine.GetDistance2D(m_v3TargetPos, pTarget.pMove.vPosition);

                if (m_fDistance > fDis && fDis > m_fLimit)
                {
                    CAnimatorController.e_State curState = pTarget.GetAnimState();

                    if (curState == CAnimatorController.e_State.Roll)
                    {
                        continue;
                    }

                    if (curState == CAnimatorController.e_State.Run)
                    {
                        Vector3 targetLandingPos = m_v3TargetPos - pTarget.pMove.vPosition;
                        // Angle between the user's facing and the direction to the center: 0 means
                        // running straight at it, and 180 means running straight away.
                        float angle = Vector3.Angle(targetLandingPos, pTarget.pVisual.pTransform.forward);

                        if (angle >= 90)
                        {
                            // difAngle grows from 0 at 90 degrees to 1 at 180 and sets the speed
                            // of a step backward along the facing.
                            float difAngle = angle / 90f - 1;

                            Vector3 pos = pTarget.pVisual.pTransform.position + (pTarget.pVisual.pTransform.forward * -difAngle * Time.deltaTime);

                            Vector3 targetLandingPos2 = pTarget.pMove.vPosition - m_v3TargetPos;
                            Vector3 normalized = targetLandingPos2 / targetLandingPos2.magnitude;
                            Vector3 vcForward = pTarget.pMove.vPosition + normalized * -m_fPullPower * Time.deltaTime;

                            // Slerp at 0.5 blends the backward step with a step of m_fPullPower *
                            // deltaTime toward the center, treating both positions as vectors from
                            // the world origin.
                            Vector3 dest = Vector3.Slerp(pos, vcForward, 0.5f);

                            // Writes the transform directly, not pMove.vPosition, unlike the other
                            // pull triggers, which go through CTriggerMove.
                            pTarget.pVisual.pTransform.position = dest;
                        }
                        else
                        {
                            // Running toward the center gives extra forward speed: facing it
                            // directly (angle 0) with m_fPullPower 2 and no moveSpeedIncrease
                            // option gives 1 + 2 = 3 units per second.
                            float moveValue = 1f - angle / 90f + m_fPullPower + pTarget.pCharacter.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease);

                            Vector3 vcForward = pTarget.pVisual.pTransform.position + pTarget.pVisual.pTransform.forward * moveValue * Time.deltaTime;

                            pTarget.pVisual.pTransform.position = vcForward;
                        }
                    }
                    else
                    {
                        Vector3 targetLandingPos2 = pTarget.pMove.vPosition - m_v3TargetPos;
                        Vector3 normalized = targetLandingPos2 / targetLandingPos2.magnitude;
                        // Any state other than Run or Roll is pulled straight at m_fPullPower
                        // units per second: power 2 at a 0.02-second frame moves 0.04 units.
                        Vector3 vcForward = pTarget.pMove.vPosition + normalized * (-m_fPullPower) * Time.deltaTime;

                        pTarget.pVisual.pTransform.position = vcForward;
                    }
                }
            }
        }
    }

    public override void OnDestroy()
    { }

    public override void Update()
    { }
}
