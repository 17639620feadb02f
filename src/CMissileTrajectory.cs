/*
 * Flies a ballistic arc. Each update moves x and z along the direction from the start at m_fPower
 * × cos(angle), and height is the straight start-to-end line plus a parabola. A nav mesh sample
 * marks the missile as grounded. A guided missile that grounds gets five more seconds, once, and
 * then slides across the ground toward its unit.
 */
using UnityEngine;

public class CMissileTrajectory : CMissile {
	private float m_fDegree;
	private float m_fHeight;
    private int m_iUnitIndex;
    private bool m_bAddTime;
	
	public CMissileTrajectory( float fDegree, float fHeight = 1.0f, int iUnitIndex = 0 )
	{
		m_fDegree = fDegree;
		m_fHeight = fHeight;
        m_iUnitIndex = iUnitIndex;
	}
    public void clearTargetUnit()
    {
        m_iUnitIndex = 0;
    }
    public override void Update() 
	{
        float t = GetVelocity();
        Vector3 v3Direction = GetDirection( m_v3StartPos );
        Vector3 v3Position = m_pMove.vPosition;

        // The angle is in degrees and is converted with 3.14/180.
        v3Position.x = m_pMove.vPosition.x + v3Direction.x * Mathf.Cos(m_fDegree*3.14f/180.0f) * m_fPower * Time.deltaTime;
        v3Position.z = m_pMove.vPosition.z + v3Direction.z * Mathf.Cos(m_fDegree*3.14f/180.0f) * m_fPower * Time.deltaTime;
        // The bump peaks at t = 0.5 at m_fHeight × 5 × sin(angle); at 30 degrees and a height of 1
        // that is about 2.5.
        v3Position.y = m_v3StartPos.y + (m_v3EndPos.y - m_v3StartPos.y)*t + (-4 * ((t - 0.5f) * (t - 0.5f)) + 1) * (m_fHeight*5.0f) * Mathf.Sin(m_fDegree*3.14f/180.0f);

        bool bHit = false;
        // This samples the nearest nav mesh point within 100 units, writing it to the shared
        // CDefine.pNavMeshHit. Being less than 0.5 above that point counts as a hit.
        if (UnityEngine.AI.NavMesh.SamplePosition(v3Position, out CDefine.pNavMeshHit, 100, UnityEngine.AI.NavMesh.AllAreas))
        {
            if (v3Position.y < (CDefine.pNavMeshHit.position.y + 0.5f))
            {
                bHit = true;
            }
        }

        //유도형
        if (m_sMissileInfo.bGuid && bHit)
        {
            //도착시간 추가
            if (!m_bAddTime)
            {
                // The flag makes the five-second extension happen only once per missile.
                m_bAddTime = true;
                m_fEndTime += 5.0f;
                m_fMoveEndTime += 5.0f;
            }
            //새로운 목표 재설정
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pUnit = pUnitManager.GetUnit( m_iUnitIndex, false );
            if( pUnit != null )
            {
                m_v3EndPos = pUnit.pMove.vPosition;
            }

            // The heading now comes from the current position, and only x and z change, so the
            // missile keeps the height at which it grounded.
            v3Direction = GetDirection(m_pMove.vPosition);
            m_pMove.vPosition.x = m_pMove.vPosition.x + v3Direction.x * Mathf.Cos(m_fDegree * 3.14f / 180.0f) * m_fPower * Time.deltaTime;
            m_pMove.vPosition.z = m_pMove.vPosition.z + v3Direction.z * Mathf.Cos(m_fDegree * 3.14f / 180.0f) * m_fPower * Time.deltaTime;
        }
        else
            m_pMove.vPosition = v3Position;

	}
}
