/*
 * Steers a missile in the ground plane toward a unit's position. Each update turns its stored
 * heading gradually and advances it at a fixed horizontal speed. With a positive offset, every
 * offset seconds it checks whether the target is gone or dead and switches to the nearest enemy.
 * Height is left unchanged.
 */
using UnityEngine;

public class CMissileGuid : CMissile {
	private float m_fDegree;
	private float m_fOffSet;
    private int m_iUnitIndex;

    Vector3 m_v3Direction;

    float m_fUpdateTime;

	public CMissileGuid( float fDegree, float fOffSet, int iUnitIndex )
	{
		m_fDegree = fDegree;
		m_fOffSet = fOffSet;
        m_iUnitIndex = iUnitIndex;
        // The first retarget check comes one offset after construction.
        m_fUpdateTime = Time.time + m_fOffSet;
	}
    public void clearTargetUnit()
    {
        m_iUnitIndex = -1;
    }
	
	public override void Update() 
	{
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(m_iUnitIndex, false);

        // A negative index, as set by clearTargetUnit, stops both retargeting and tracking, so the
        // end position stays where it was last set.
        if (m_iUnitIndex >= 0)
        {
            if (m_fOffSet > 0f && m_fUpdateTime < Time.time)
            {
                m_fUpdateTime = Time.time + m_fOffSet;
                if (pUnit == null || pUnit.pUnitInfo.bDied)
                {
                    //새로운 타겟팅
                    CUnit pNewUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
                    if (pNewUnit != null)
                    {
                        m_iUnitIndex = pNewUnit.iIndex;
                        pUnit = pNewUnit;
                    }
                    else
                        m_iUnitIndex = 0;
                }
            }
            if (pUnit != null)
            {
                m_v3EndPos = pUnit.pMove.vPosition;
            }
        }
        Vector3 v3Direction = GetDirection( m_pMove.vPosition );
		if( Vector3.zero == m_v3Direction )
			m_v3Direction = v3Direction;

		// m_fDegree is both the turn rate here and the angle in the cosine below. With 0, the
		// heading never turns from its first value and the cosine is 1.
		m_v3Direction = Vector3.Slerp( m_v3Direction, v3Direction, Time.deltaTime * m_fDegree );
        
        m_pMove.vPosition.x = m_pMove.vPosition.x + m_v3Direction.x * Mathf.Cos(m_fDegree*3.14f/180.0f) * m_fPower * Time.deltaTime;
        m_pMove.vPosition.z = m_pMove.vPosition.z + m_v3Direction.z * Mathf.Cos(m_fDegree*3.14f/180.0f) * m_fPower * Time.deltaTime;
	}
}
