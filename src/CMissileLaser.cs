/*
 * Drives a laser beam that grows out of a bone socket of its owning unit. While the socket exists,
 * each update re-reads the socket position as the start and picks an aim point. It eases the aim
 * toward that point and recomputes when growth stops. The beam tip then moves out from the start
 * along GetDirection, and the visual is stretched in z by twice the tip's distance.
 */
using UnityEngine;

public class CMissileLaser : CMissile {

    /// <summary>
    /// Set from outside through SetHitLaser; while it is true, Update does nothing.
    /// </summary>
    bool m_bHitLaser = false;
    /// <summary>
    /// Growth time: it rises by half the frame time until the move end time, and the tip distance
    /// is proportional to it.
    /// </summary>
    float m_fNowUpdateTime = 0f;

    private float m_fDegree;
    private float m_fOffset;

    Vector3 m_v3SlerpForward = UnityEngine.Vector3.zero;

    public CMissileLaser(float fDegree, float fOffset)
    {
        m_fDegree = fDegree;
        m_fOffset = fOffset;
    }

    public override void Update()
    {
        if (m_bHitLaser)
            return;

        if (!string.IsNullOrEmpty(m_sMissileInfo.strStartBipPosition) && m_pUnit.pVisual.dicBipSocket.ContainsKey(m_sMissileInfo.strStartBipPosition))
        {
            m_v3StartPos = m_pUnit.pVisual.dicBipSocket[m_sMissileInfo.strStartBipPosition].position;
            float fOffset = m_fOffset;
            // Without targeting, the aim point is the socket's position plus its forward vector
            // scaled by the offset.
            UnityEngine.Vector3 v3Target = m_v3StartPos + m_pUnit.pVisual.dicBipSocket[m_sMissileInfo.strStartBipPosition].forward * fOffset;

            // When the direction is set to target, the nearest enemy's position replaces the
            // forward aim. If no enemy is found, the forward aim stays.
            if(m_sMissileInfo.eDirection == stMissileInfo.e_Direction.target)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                if(pUnit != null && pUnit.pUnitInfo != null)
                {
                    v3Target = pUnit.pMove.vPosition;
                }
            }

            // A nonzero interval angle, or any configured target vector, moves the aim point onto
            // a circle around the start. The circle's radius is the offset plus the target's x,
            // and the point sits at the computed angle plus the interval.
            if (m_v3Interval.x != 0f || m_sMissileInfo.v3Target != UnityEngine.Vector3.zero)
            {
                // CDefine.fTemp and CDefine.v3Temp are static scratch values, so their contents
                // after this block belong to whoever writes them next.
                CDefine.fTemp = 360f - CDefine.CalDegree(m_v3StartPos.x, m_v3StartPos.z, v3Target.x, v3Target.z) + v3Interval.x;
                CDefine.v3Temp = v3Target;
                CDefine.v3Temp.x = -(fOffset + sMissileInfo.v3Target.x) * UnityEngine.Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_v3StartPos.x;
                CDefine.v3Temp.z = (fOffset + sMissileInfo.v3Target.x) * UnityEngine.Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_v3StartPos.z;
                v3Target = CDefine.v3Temp;
            }

            UnityEngine.Vector3 v3Forward = v3Target - m_v3StartPos;

            // Zero marks the first frame, so the aim starts on the target instead of swinging
            // toward it.
            if(m_v3SlerpForward == UnityEngine.Vector3.zero)
            {
                m_v3SlerpForward = v3Forward;
            }
            
            // The aim turns by deltaTime × m_fDegree of the remaining angle each frame. The end
            // point is the eased forward scaled by the offset, and growth stops once the
            // start-to-end distance at m_fPower has elapsed.
            m_v3SlerpForward = UnityEngine.Vector3.Slerp(m_v3SlerpForward, v3Forward, Time.deltaTime * m_fDegree);
            m_v3EndPos = m_v3StartPos + m_v3SlerpForward * fOffset;
            m_fMoveEndTime = m_fStartTime + UnityEngine.Vector3.Distance(m_v3StartPos, m_v3EndPos) / m_fPower;
        }
        else if(m_fMoveEndTime <= Time.time)
        {
            // Without the socket, the last start and end are kept, and once the move end time
            // passes the beam stops changing.
            return;
        }

        // Example: with m_fPower 10, one second of frames gives a growth time of 0.5, which puts
        // the tip 5 units out.
        if( Time.time < m_fMoveEndTime )
        {
            m_fNowUpdateTime += Time.deltaTime * (0.5f);
        }
        Vector3 v3Direction = GetDirection( m_v3StartPos );
        Vector3 v3Position = m_pMove.vPosition;
        
        v3Position.x = m_v3StartPos.x + v3Direction.x * m_fPower * m_fNowUpdateTime;
        v3Position.z = m_v3StartPos.z + v3Direction.z * m_fPower * m_fNowUpdateTime;
        
        // The previous position is set to the start rather than last frame's tip, so the stored
        // movement step spans the whole beam.
        m_pMove.vPrePosition = m_v3StartPos;
        m_pMove.vPosition = v3Position;

        // The scale is reset to base × model size before lengthening. With a model size of zero,
        // it is reset to the base scale alone.
        if ( 0 != m_sMissileInfo.fModelSize )
            m_pVisual.pTransform.localScale = m_pVisual.v3Scale * m_sMissileInfo.fModelSize;
        else
            m_pVisual.pTransform.localScale = m_pVisual.v3Scale;
        // A tip 5 units out adds 10 to the z scale. Because the scale was reset just before, the
        // stretch does not build up across frames.
        float fDistance = Vector3.Distance(m_v3StartPos, m_pMove.vPosition) * 2f;
        Vector3 v3Scale = m_pVisual.pTransform.localScale;
        m_pVisual.pTransform.localScale = new Vector3(v3Scale.x, v3Scale.y, v3Scale.z + fDistance);
    }

    public bool GetHitLaser()
    {
        return m_bHitLaser;
    }
    public void SetHitLaser(bool bValue)
    {
        m_bHitLaser = bValue;
    }
    /// <summary>
    /// Returns the growth time so far; it stops rising once the move end time passes.
    /// </summary>
    public float GetNowUpdateTime()
    {
        return m_fNowUpdateTime;
    }
}
