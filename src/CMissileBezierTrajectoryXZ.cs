/*
 * Moves the missile in x and z along a quartic Bezier curve. Its inner control points sit at
 * quarter steps from start to end, each shifted by a random value fixed in the constructor. Height
 * follows the straight start-to-end line plus a parabolic bump.
 */
using UnityEngine;

public class CMissileBezierTrajectoryXZ : CMissile {
	private float m_fOffSet;
	private float[] m_fRand = new float[9];
	
	public CMissileBezierTrajectoryXZ( float fOffSet )
	{
		m_fOffSet = fOffSet;
		for( int i = 0; i < 9; ++i )
		{
			m_fRand[ i ] = CSingleton<CRandomTable>.Instance.GetRandom( 20 + i, -m_fOffSet / 2.0f, m_fOffSet / 2.0f);	
		}
	}
	
	public override void Update()
	{
		float t = GetVelocity();
		float t2 = t*t;
		float dt = (1 - t2);
		float dt2 = dt*dt;
		
		// The curve parameter here is t squared, so the missile starts slowly across the ground
		// and speeds up toward the end.
		m_pMove.vPosition.x = ( m_v3StartPos.x*(dt2*dt2) 
							 + ( m_v3StartPos.x+(m_v3EndPos.x-m_v3StartPos.x)*0.25f+m_fRand[0] )*4*(t2*dt*dt*dt)
							 + ( m_v3StartPos.x+(m_v3EndPos.x-m_v3StartPos.x)*0.5f+m_fRand[1] )*6*(t2*t2*dt2)
							 + ( m_v3StartPos.x+(m_v3EndPos.x-m_v3StartPos.x)*0.75f+m_fRand[2] )*4*(t2*t2*t2*dt)
							 + ( m_v3EndPos.x*t2*t2*t2*t2 ) );
		m_pMove.vPosition.z = ( m_v3StartPos.z*(dt2*dt2) 
							 + ( m_v3StartPos.z+(m_v3EndPos.z-m_v3StartPos.z)*0.25f+m_fRand[6] )*4*(t2*dt*dt*dt)
							 + ( m_v3StartPos.z+(m_v3EndPos.z-m_v3StartPos.z)*0.5f+m_fRand[7] )*6*(t2*t2*dt2)
							 + ( m_v3StartPos.z+(m_v3EndPos.z-m_v3StartPos.z)*0.75f+m_fRand[8] )*4*(t2*t2*t2*dt)
							 + ( m_v3EndPos.z*t2*t2*t2*t2 ) );

		// The bump is zero at both ends and peaks at t = 0.5 at a tenth of the offset: an offset
		// of 10 gives a rise of 1.
		m_pMove.vPosition.y = ( m_v3StartPos.y + (m_v3EndPos.y-m_v3StartPos.y)*t + ( -4*((t-0.5f)*(t-0.5f)) + 1 ) * m_fOffSet * 0.1f );	
	}
}
