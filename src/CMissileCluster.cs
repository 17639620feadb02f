/*
 * Arcs the missile from start to end. Height follows the straight line plus a parabola that peaks
 * at the offset when t is 0.5. x and z ease in with t cubed, so by the midpoint only an eighth of
 * the ground is covered.
 */
using UnityEngine;

public class CMissileCluster : CMissile {
	private float m_fOffSet;
	
	public CMissileCluster( float fOffSet )
	{
		m_fOffSet = fOffSet;
	}
	
	public override void Update() 
	{
            
        float t = GetVelocity();
        
        m_pMove.vPosition.y = m_v3StartPos.y + (m_v3EndPos.y - m_v3StartPos.y) * t + (-4f * ((t - 0.5f) * (t - 0.5f)) + 1f) * m_fOffSet;
		
		m_pMove.vPosition.x = m_v3StartPos.x + (m_v3EndPos.x - m_v3StartPos.x) * (t*t*t);
		m_pMove.vPosition.z = m_v3StartPos.z + (m_v3EndPos.z - m_v3StartPos.z) * (t*t*t);
	}
}
