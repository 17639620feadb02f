/*
 * Moves a missile in two phases. While it stays within the attack distance of its start, it flies
 * by GetCurPos at the start height. Once out of that range, it turns toward its unit, slowly for
 * m_fOffset seconds and then with a growing turn rate and speed. It ends itself by zeroing
 * fEndTime inside the target radius or, when no radius is set, once it starts moving away from the
 * target.
 */
using UnityEngine;

public class CMissileTurnGuidUnit : CMissile {
    /// <summary>
    /// Once this is set, every later update only keeps fEndTime at zero.
    /// </summary>
    private bool m_bDestory;
    private bool m_bTurned;
    private float m_fDegree;
	private float m_fOffset;
	private float m_fAccel;
    private int m_iUnitIndex;

    Vector3 m_v3Direction;

    /// <summary>
    /// Time of the last outbound frame; it stays at 1 if the missile starts already outside the
    /// attack distance.
    /// </summary>
    private float m_fWaitTime = 1f;
    //공격범위
    private float m_fAttackDist = 5f;
    //거리비교용
    private float m_fPrevDistance = float.MaxValue;

	public CMissileTurnGuidUnit( float fDegree, float fOffset, int iUnitIndex, float fDistance )
	{
		m_fDegree = fDegree;
		m_fOffset = fOffset;
        m_iUnitIndex = iUnitIndex;
        // A distance of zero or less keeps the default of 5.
        if(fDistance > 0f)
        {
            m_fAttackDist = fDistance;
        }
	}
    public void clearTargetUnit()
    {
        m_iUnitIndex = 0;
    }
	
	public override void Update() 
	{
        if (m_bDestory)
        {
            fEndTime = 0f;
            return;
        }
        // Once m_bTurned is set, the missile stays in the homing phase even if it comes back
        // within range.
        if (m_bTurned == false && Vector3.Distance(v3StartPos, m_pMove.vPosition) < m_fAttackDist)
		{
			//y position 유지
			Vector3 v3Result = GetCurPos( m_pMove.vPosition, Time.deltaTime );
			v3Result.y = v3StartPos.y;
            
            m_pMove.vPosition = v3Result;
            m_fWaitTime = Time.time;
            // While the missile is outbound, the end time keeps moving to three seconds from now.
            fEndTime = Time.time + 3f;
        }
		else
		{
            m_bTurned = true;
			//새로운 목표 재설정
	        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pUnit = pUnitManager.GetUnit( m_iUnitIndex, false );
	        if( null != pUnit )
			{
				m_v3EndPos = pUnit.pMove.vPosition;
			}
			
			Vector3 v3Direction = GetDirection( m_pMove.vPosition );
			
			if( Vector3.zero == m_v3Direction )
				m_v3Direction = v3Direction;

            // In the slow phase the turn rate is deltaTime, and the speed ignores m_fPower: it
            // moves cos(angle) units per second.
            if (Time.time - m_fWaitTime < m_fOffset)
            {
                m_v3Direction = Vector3.Slerp(m_v3Direction, v3Direction, Time.deltaTime);

                m_pMove.vPosition.x = m_pMove.vPosition.x + m_v3Direction.x * Mathf.Cos(m_fDegree * 3.14f / 180.0f) * Time.deltaTime;
                m_pMove.vPosition.z = m_pMove.vPosition.z + m_v3Direction.z * Mathf.Cos(m_fDegree * 3.14f / 180.0f) * Time.deltaTime;
            }
            else
            {
                // Accel grows per update, not per second, so the turn rate and speed climb faster
                // at higher frame rates; after 100 updates accel is 0.5.
                m_fAccel += 0.005f;
                m_v3Direction = Vector3.Slerp(m_v3Direction, v3Direction, Time.deltaTime + m_fAccel);

                m_pMove.vPosition.x = m_pMove.vPosition.x + m_v3Direction.x * Mathf.Cos(m_fDegree * 3.14f / 180.0f) * (m_fPower+m_fAccel) * Time.deltaTime;
                m_pMove.vPosition.z = m_pMove.vPosition.z + m_v3Direction.z * Mathf.Cos(m_fDegree * 3.14f / 180.0f) * (m_fPower+m_fAccel) * Time.deltaTime;

                //근접공격 - 스나이퍼 공격시는 제외
                if (m_sMissileInfo.v3Target.z == 0)
                {
                    // This check runs only when the target's z radius is 0. The missile ends on
                    // the first update whose ground distance is larger than the previous one, just
                    // after its closest approach.
                    float fCurrDistance = CDefine.GetDistance2D(m_pMove.vPosition, m_v3EndPos);
                    if (m_fPrevDistance < fCurrDistance)
                    {
                        m_bDestory = true;
                        fEndTime = 0f;
                    }
                    m_fPrevDistance = fCurrDistance;
                }
            }
            // A positive v3Target.z acts as a hit radius: a value of 2 ends the missile once it is
            // within 2 units in the ground plane.
            if (CDefine.GetDistance2D(m_pMove.vPosition, m_v3EndPos) < m_sMissileInfo.v3Target.z)
            {
                m_bDestory = true;
                fEndTime = 0f;
            }
		}
	}

    public bool GetTurned()
    {
        return m_bTurned;
    }

    public float GetAccel()
    {
        return m_fAccel;
    }
}
