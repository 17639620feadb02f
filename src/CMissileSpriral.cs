/*
 * Before the missile is blown, it moves with GetCurPos plus a sine and cosine wobble of size
 * offset, driven by scaled time. After that, it moves forward at a fixed shallow angle on a
 * parabolic height arc from the start height to the end height.
 */
using UnityEngine;

public class CMissileSpriral : CMissile {
	private float m_fOffSet;
	
	public CMissileSpriral( float fOffSet )
	{
		m_fOffSet = fOffSet;
	}
	
	public override void Update() 
	{
		if ( !Blow )
		{
			m_pMove.vPosition = GetCurPos( m_pMove.vPosition, Time.deltaTime );
		
			float fTime = m_fScaledTime * 1000.0f;
		
			// The wobble is added to this frame's GetCurPos result. y and z share the cosine term,
			// so they shift together.
			m_pMove.vPosition.x += m_fOffSet * Mathf.Sin(0.017444445f * fTime);
			m_pMove.vPosition.y += m_fOffSet * Mathf.Cos(0.017444445f * fTime);
			m_pMove.vPosition.z += m_fOffSet * Mathf.Cos(0.017444445f * fTime);
		}
		else
		{
            float t = GetVelocity();
            Vector3 v3Direction = GetDirection(m_v3StartPos);
            Vector3 v3Position = m_pMove.vPosition;

            v3Position.x = m_pMove.vPosition.x + v3Direction.x * Mathf.Cos(0.157f) * m_fPower * Time.deltaTime;
            v3Position.z = m_pMove.vPosition.z + v3Direction.z * Mathf.Cos(0.157f) * m_fPower * Time.deltaTime;
            // At t = 0.5 the arc peaks 12.5 × sin(0.157) above the straight height line.
            v3Position.y = m_v3StartPos.y + (m_v3EndPos.y - m_v3StartPos.y) * t + (-4 * ((t - 0.5f) * (t - 0.5f)) + 1) * 12.5f * Mathf.Sin(0.157f);

            m_pMove.vPosition = v3Position;
		}
	}
}
