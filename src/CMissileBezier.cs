/*
 * Places the missile on a quartic Bezier curve at each update, using the progress value from
 * GetVelocity. The five control points are the start, the end, and the points a quarter, half and
 * three quarters of the way between them. Each of those three inner points is shifted on every
 * axis by a random value that the constructor fixes once.
 */
using UnityEngine;

public class CMissileBezier : CMissile {
	private float m_fOffSet;
	private float[] m_fRand = new float[9];
	
	public CMissileBezier( float fOffSet )
	{
		m_fOffSet = fOffSet;
		for( int i = 0; i < 9; ++i )
		{
			// Random table slots 29 to 37 each give a value within plus or minus half the offset.
			// x uses the first three, y the next three and z the last three.
			m_fRand[ i ] = CSingleton<CRandomTable>.Instance.GetRandom( 29 + i, -m_fOffSet / 2.0f, m_fOffSet / 2.0f);	
		}
	}
	
	public override void Update()
	{
		
		float t = GetVelocity();
		float t2 = t*t;
		float dt = (1 - t);
		float dt2 = dt*dt;
		
		// These are the Bernstein weights. At t = 0.5 they are 1/16, 4/16, 6/16, 4/16 and 1/16, so
		// the midpoint leans most on the shifted halfway point.
		m_pMove.vPosition.x = ( m_v3StartPos.x*(dt2*dt2) 
							 + ( m_v3StartPos.x+(m_v3EndPos.x-m_v3StartPos.x)*0.25f+m_fRand[0] )*4*(t*dt*dt*dt)
							 + ( m_v3StartPos.x+(m_v3EndPos.x-m_v3StartPos.x)*0.5f+m_fRand[1] )*6*(t2*dt2)
							 + ( m_v3StartPos.x+(m_v3EndPos.x-m_v3StartPos.x)*0.75f+m_fRand[2] )*4*(t2*t*dt)
							 + ( m_v3EndPos.x*t2*t2 ) );
		m_pMove.vPosition.y = ( m_v3StartPos.y*(dt2*dt2) 
							 + ( m_v3StartPos.y+(m_v3EndPos.y-m_v3StartPos.y)*0.25f+m_fRand[3] )*4*(t*dt*dt*dt)
							 + ( m_v3StartPos.y+(m_v3EndPos.y-m_v3StartPos.y)*0.5f+m_fRand[4] )*6*(t2*dt2)
							 + ( m_v3StartPos.y+(m_v3EndPos.y-m_v3StartPos.y)*0.75f+m_fRand[5] )*4*(t2*t*dt)
							 + ( m_v3EndPos.y*t2*t2 ) );
		m_pMove.vPosition.z = ( m_v3StartPos.z*(dt2*dt2) 
							 + ( m_v3StartPos.z+(m_v3EndPos.z-m_v3StartPos.z)*0.25f+m_fRand[6] )*4*(t*dt*dt*dt)
							 + ( m_v3StartPos.z+(m_v3EndPos.z-m_v3StartPos.z)*0.5f+m_fRand[7] )*6*(t2*dt2)
							 + ( m_v3StartPos.z+(m_v3EndPos.z-m_v3StartPos.z)*0.75f+m_fRand[8] )*4*(t2*t*dt)
							 + ( m_v3EndPos.z*t2*t2 ) );
	}
}
