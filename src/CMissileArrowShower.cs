/*
 * Moves a missile in two halves of its progress t: first straight up from the start by the offset,
 * then in a straight line from that apex to the end position.
 */
using UnityEngine;

public class CMissileArrowShower : CMissile {
	private float m_fOffSet;
	
	public CMissileArrowShower( float fOffSet )
	{
		m_fOffSet = fOffSet;
	}
	
	public override void Update() 
	{
		float t = GetVelocity();
		
		if( t <= 0.5f )
		{
			m_pMove.vPosition.x = m_v3StartPos.x;
			// Example: with an offset of 4 and t = 0.25, y is two units above the start height.
			m_pMove.vPosition.y = m_v3StartPos.y + m_fOffSet * t / 0.5f;
			m_pMove.vPosition.z = m_v3StartPos.z;
		}
		else
		{
			float tt = (t - 0.5f) / 0.5f;
			float fMax = m_v3StartPos.y+m_fOffSet;
			m_pMove.vPosition.x = m_v3StartPos.x + (m_v3EndPos.x - m_v3StartPos.x) * tt;
			m_pMove.vPosition.y = fMax + (m_v3EndPos.y - fMax) * tt;
			m_pMove.vPosition.z = m_v3StartPos.z+ (m_v3EndPos.z - m_v3StartPos.z) * tt;
		}
	}
}
