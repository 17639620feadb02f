/*
 * Moves a unit in a straight line from a start to an end location over the trigger's time window,
 * using a trapezoidal speed profile: an optional acceleration ramp, a constant-speed stretch and
 * an optional deceleration ramp. The constructor derives ramp length and peak speed from distance
 * and duration. Update picks the phase from Time.time and computes position in closed form from
 * elapsed time. It blends heading from the start rotation to the travel direction and then to the
 * final rotation, and reports the current speed to the animator.
 */
using UnityEngine;

/// <summary>
/// 이동
/// </summary>
public class CTriggerFielderMove : CTrigger
{
    private float m_fMaxSpeed;
    private float m_fRunAccTime;
    private float m_fRunDecTime;

    private bool m_bNeedRunAcc;
    private bool m_bNeedRunDec;

    private Vector3 m_vStartLocation = Vector3.zero;
    private Vector3 m_vFinalLocation = Vector3.zero;
    private Vector3 m_vStartRotation = Vector3.zero;
    private Vector3 m_vFinalRotation = Vector3.zero;

    public CTriggerFielderMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition, Vector3 v3EndPosition, Vector3 v3StartRotation, Vector3 v3FinalRotation, bool bNeedRunAcc, bool bNeedRunDec) : base(fStartTime, fDurationTime, iIndex)
    {
        m_vStartLocation = v3StartPosition;
        m_vFinalLocation = v3EndPosition;
        m_vStartRotation = v3StartRotation;
        m_vFinalRotation = v3FinalRotation;
        m_bNeedRunAcc = bNeedRunAcc;
        m_bNeedRunDec = bNeedRunDec;

        // 최대속력
        float fMaxBreakDistance = 3.0F;
        float fBreakDuration = 0.5F;
        float fDistance = CDefine.GetDistance2D(m_vStartLocation, m_vFinalLocation);
        // 남은 거리가 미리 설정한 값보다 충분히 멀리 있는지
        if (fEndTime - fStartTime > fMaxBreakDistance)
        {
            m_fRunAccTime = m_fRunDecTime = fBreakDuration;
        }
        else
        {
            m_fRunAccTime = m_fRunDecTime = (fBreakDuration / fMaxBreakDistance) * (fEndTime - fStartTime);
        }
        // With both ramps the distance equals the trapezoid area v * (T - ramp), so v = d / (T -
        // ramp). For example, 10 units over 4 s gives 10 / 3.5 ≈ 2.86.
        m_fMaxSpeed = fDistance / (fEndTime - fStartTime - m_fRunAccTime);

        // With no ramps this is plain d / T. With one ramp the area is v * (T - ramp / 2), giving
        // 2d / (2T - ramp); 10 units over 4 s gives 20 / 7.5 ≈ 2.67.
        if(!bNeedRunAcc && !bNeedRunDec)
        {
            m_fMaxSpeed = fDistance / (fEndTime - fStartTime);
        }
        else if (!bNeedRunDec || !bNeedRunAcc)
        {
            m_fMaxSpeed = 2.0f * fDistance / (2.0f * (fEndTime - fStartTime) - m_fRunAccTime);
        }
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
        {
            // Stays 0 when no phase branch runs, for example after fEndTime, so the animator
            // receives a speed of 0.
            float fCurMaxSpeed = 0.0F;

            Vector3 vecDir = m_vFinalLocation - m_vStartLocation;
            vecDir.Normalize();

            Vector3 v3Rotation = CDefine.GetRotation2D(m_vStartLocation, m_vFinalLocation);

            if (Time.time < fStartTime + m_fRunAccTime)
            {
                if (!m_bNeedRunAcc)
                {
                    fCurMaxSpeed = m_fMaxSpeed;
                    pUnit.pMove.vPosition = m_vStartLocation + (Time.time - fStartTime) * vecDir * fCurMaxSpeed;
                }
                else
                {
                    // 가속 구간
                    fCurMaxSpeed = m_fMaxSpeed * ((Time.time - fStartTime) / m_fRunAccTime);
                    // During the ramp, speed grows linearly from 0, so the distance covered is the
                    // triangle area elapsed * speed / 2.
                    pUnit.pMove.vPosition = m_vStartLocation + (Time.time - fStartTime) * vecDir * fCurMaxSpeed / 2.0f;
                }

                float fTemp = CDefine.CalPercent(m_fRunAccTime, Time.time - fStartTime);

                // Wraps the heading difference into 0..360 and then turns the shorter way. Start
                // 350 to path 10 gives 20 and turns +20. Start 10 to path 350 gives 340, which
                // becomes 20 and turns -20.
                float fAngleMinus = v3Rotation.y - m_vStartRotation.y;
                while(fAngleMinus < 0)
                {
                    fAngleMinus += 360;
                }
                if(fAngleMinus > 360.0f)
                {
                    fAngleMinus %= 360.0f;
                }
                if(fAngleMinus > 180.0f)
                {
                    fAngleMinus = 360.0f - fAngleMinus;
                    pUnit.pMove.vRotation.y = m_vStartRotation.y - (fAngleMinus * fTemp);
                }
                else
                {
                    pUnit.pMove.vRotation.y = m_vStartRotation.y + (fAngleMinus * fTemp);
                }
            }
            else if (Time.time < fEndTime - m_fRunDecTime)
            {
                // 유지 구간
                fCurMaxSpeed = m_fMaxSpeed;
                if (!m_bNeedRunAcc)
                {
                    pUnit.pMove.vPosition = m_vStartLocation + vecDir * m_fMaxSpeed * (Time.time - fStartTime);
                }
                else
                {
                    // After an acceleration ramp, the offset is the ramp's triangle area v * ramp
                    // / 2 plus constant-speed travel since the ramp ended.
                    pUnit.pMove.vPosition = m_vStartLocation + vecDir * ((m_fMaxSpeed * m_fRunAccTime / 2.0f) + (m_fMaxSpeed * (Time.time - fStartTime - m_fRunAccTime)));
                }

                pUnit.pMove.vRotation = CDefine.GetRotation2D(m_vStartLocation, m_vFinalLocation);
            }
            else if (Time.time < fEndTime)
            {
                // 감속 구간
                if (!m_bNeedRunDec)
                {
                    fCurMaxSpeed = m_fMaxSpeed;
                    pUnit.pMove.vPosition = m_vFinalLocation - vecDir * fCurMaxSpeed * (fEndTime - Time.time);
                }
                else
                {
                    // Speed falls linearly to 0 at fEndTime, and position is measured back from
                    // the final location by the remaining triangle area.
                    fCurMaxSpeed = m_fMaxSpeed / m_fRunDecTime * (fEndTime - Time.time);
                    pUnit.pMove.vPosition = m_vFinalLocation - vecDir * fCurMaxSpeed * (fEndTime - Time.time) / 2.0f;
                }

                float fTemp = CDefine.CalPercent(m_fRunDecTime, Time.time - (fEndTime - m_fRunDecTime));

                // Applies the same shorter-turn blend as the acceleration phase, from the travel
                // direction to the final rotation over the deceleration ramp.
                float fAngleMinus = m_vFinalRotation.y - v3Rotation.y;
                while (fAngleMinus < 0)
                {
                    fAngleMinus += 360;
                }
                if (fAngleMinus > 360.0f)
                {
                    fAngleMinus %= 360.0f;
                }
                if (fAngleMinus > 180.0f)
                {
                    fAngleMinus = 360.0f - fAngleMinus;
                    pUnit.pMove.vRotation.y = v3Rotation.y - (fAngleMinus * fTemp);
                }
                else
                {
                    pUnit.pMove.vRotation.y = v3Rotation.y + (fAngleMinus * fTemp);
                }
            }
            else if (Time.time > fEndTime)
            {
                // Once past fEndTime the unit snaps exactly to the final location and final
                // heading.
                pUnit.pMove.vPosition = m_vFinalLocation;
                pUnit.pMove.vRotation.y = m_vFinalRotation.y;
            }

            // Only units with both player info and an animator controller receive the speed
            // update.
            if (pUnit.pPlayerInfo != null && pUnit.pAnimatorController != null)
            {
                pUnit.pAnimatorController.SetMoveSpeed(fCurMaxSpeed);
            }
        }
    }
}
