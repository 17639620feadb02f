/*
 * Flies the missile straight with GetCurPos, scaling each step by a launch boost that decays
 * toward 1. Once blown, it switches to a fixed shallow angle with a parabolic height arc.
 */
using UnityEngine;

public class CMissileStraight : CMissile {
	
	public CMissileStraight() 
	{
	}
	
	public override void Update() 
	{
		if ( !Blow )
		{
			// The boost is copied from the missile info only while the current value is zero.
			if( 0.0f == m_fFirstAccel && 0.0f != m_sMissileInfo.fFirstAccel )
				m_fFirstAccel = m_sMissileInfo.fFirstAccel;			

			//current = prev + velocity
			m_pMove.vPosition = GetCurPos( m_pMove.vPosition, m_fFirstAccel * Time.deltaTime );

			// Example: a boost of 3 that decays by 4 per second reaches the floor of 1 after 0.5
			// s, and the missile then moves at the normal rate.
			m_fFirstAccel -= m_sMissileInfo.fFirstUnAccel * Time.deltaTime;
			if( 1.0f > m_fFirstAccel )
				m_fFirstAccel = 1.0f;
		}
		else
		{
            float t = GetVelocity();
            Vector3 v3Direction = GetDirection( m_v3StartPos );
            Vector3 v3Position = m_pMove.vPosition;
            v3Position.x = m_pMove.vPosition.x + v3Direction.x * Mathf.Cos(0.157f) * m_fPower * Time.deltaTime;
            v3Position.z = m_pMove.vPosition.z + v3Direction.z * Mathf.Cos(0.157f) * m_fPower * Time.deltaTime;
            v3Position.y = m_v3StartPos.y + (m_v3EndPos.y - m_v3StartPos.y)*t + ( -4*((t-0.5f)*(t-0.5f)) + 1 ) * 12.5f * Mathf.Sin(0.157f);
			m_pMove.vPosition = v3Position;
		}
	}
}
