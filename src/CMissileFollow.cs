/*
 * Keeps the missile attached to a unit. Each update looks the unit up and copies its position, or
 * a named bone position, together with its yaw. It then either snaps the missile's x and z onto
 * that point or eases them toward a point offset in the unit's local frame. Height is never
 * changed here.
 */
using UnityEngine;

public class CMissileFollow : CMissile {
    private int m_iUnitIndex;
    private float m_fRotationY;

	private Vector3 m_v3CurrentPosition = Vector3.zero;
	
	public CMissileFollow( int iUnitIndex )
	{
        m_iUnitIndex = iUnitIndex;
	}
    /// <summary>
    /// Afterwards Update looks up index 0. If that finds no unit, the last end position and yaw
    /// stay in use.
    /// </summary>
    public void clearTargetUnit()
    {
        m_iUnitIndex = 0;
    }

	
	public override void Update() 
	{
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit( m_iUnitIndex, false );
        if( null != pUnit )
        {
            m_v3EndPos = pUnit.pMove.vPosition;
            //특정 위치에 불릴 경우
            if (!string.IsNullOrEmpty(sMissileInfo.strStartBipPosition))
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                m_v3EndPos = pVisualManager.GetPositionBip(pUnit.sVisualIndex, sMissileInfo.strStartBipPosition);
            }
            
            
            m_fRotationY = pUnit.pMove.vRotation.y;
		}
		// A configured start offset of zero in both x and z means the missile follows the unit's
		// point exactly.
		if( 0.0f == sMissileInfo.v3StartPosition.x && 0.0f == sMissileInfo.v3StartPosition.z )
		{
			m_pMove.vPosition.x = m_v3EndPos.x;
			m_pMove.vPosition.z = m_v3EndPos.z;
		}
		else 
		{
            // Zero marks the first eased frame, so the smoothing starts from the unit's position
            // rather than from the world origin.
            if (m_v3CurrentPosition == Vector3.zero)
            {
                m_v3CurrentPosition = m_v3EndPos;
            }
            //유닛의 회전을 가져오고 로컬 포지션을 월드로 변환
            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
            // The offset is rotated by the unit's yaw into world space. The slerp then covers
            // deltaTime × 5 of the remaining gap, about 8% per frame at 60 frames per second.
            Vector3 v3DestRotatePosition = pMissileManager.CalcRelativeLocation(m_v3EndPos, m_fRotationY, sMissileInfo.v3StartPosition);
            
            //유닛 이동

            m_v3CurrentPosition = Vector3.Slerp(m_v3CurrentPosition, v3DestRotatePosition, Time.deltaTime * 5f );

            m_pMove.vPosition.x = m_v3CurrentPosition.x;
            m_pMove.vPosition.z = m_v3CurrentPosition.z;
        }
	}
}
