/*
 * Moves the missile across the ground with GetCurPos. It then overwrites the height with a curve
 * from the start height, through a point raised by m_fDistance times the sine of the angle, to the
 * end height.
 */
using UnityEngine;

public class CMissileBezierTrajectory : CMissile {
	private float m_fDegree;
	
	public CMissileBezierTrajectory( float fDegree )
	{
		m_fDegree = fDegree;
	}
	
	public override void Update()
	{
		float t = GetVelocity();
		float t2 = t;
		float dt = (1 - t2);
		
		m_pMove.vPosition = GetCurPos( m_pMove.vPosition, Time.deltaTime );
		float y = m_v3StartPos.y + m_fDistance * Mathf.Sin(m_fDegree*3.14f/180.0f);
		m_pMove.vPosition.y = ( m_v3StartPos.y * dt*dt 
							  + ( m_v3StartPos.y + y ) * t*dt 
							  + ( m_v3EndPos.y * t*t ) );
	}
}
