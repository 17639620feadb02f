/*
 * Moves the missile along two Catmull-Rom spline segments, split at progress 0.5. The first
 * segment runs from the start to a random point and the second from that point to the end. The
 * random point's coordinates come from the random table in the constructor and are used directly
 * as positions.
 */
using UnityEngine;

public class CMissileBoomerang : CMissile {
	private float m_fOffSet;
	private float[] m_fRand = new float[9];
	
	public CMissileBoomerang( float fOffSet )
	{
		m_fOffSet = fOffSet;
		for( int i = 0; i < 9; ++i )
		{
			m_fRand[ i ] = CSingleton<CRandomTable>.Instance.GetRandom( 38 + i, -m_fOffSet / 2.0f, m_fOffSet / 2.0f);	
		}
	}
	
	public override void Update()
	{
		float t = GetVelocity();
		
		if( t <= 0.5f )
		{
			float tt = t / 0.5f;
			// At tt = 0 D1 carries the start, and at tt = 1 D2 carries the random point, so the
			// first half ends exactly on that point.
			m_pMove.vPosition.x = m_v3StartPos.x * D0( tt ) + m_v3StartPos.x * D1( tt ) + m_fRand[ 0 ] * D2( tt ) + m_v3EndPos.x * D3( tt );
			m_pMove.vPosition.y = m_v3StartPos.y * D0( tt ) + m_v3StartPos.y * D1( tt ) + m_fRand[ 1 ] * D2( tt ) + m_v3EndPos.y * D3( tt );
			m_pMove.vPosition.z = m_v3StartPos.z * D0( tt ) + m_v3StartPos.z * D1( tt ) + m_fRand[ 2 ] * D2( tt ) + m_v3EndPos.z * D3( tt );
		}
		else
		{
			float tt = (t - 0.5f) / 0.5f;
			// Here D1 carries the random point at tt = 0 and D2 the end at tt = 1, so the two
			// halves join without a jump.
			m_pMove.vPosition.x = m_fRand[ 0 ] * D0( tt ) + m_fRand[ 0 ] * D1( tt ) + m_v3EndPos.x * D2( tt ) + m_v3EndPos.x * D3( tt );
			m_pMove.vPosition.y = m_fRand[ 1 ] * D0( tt ) + m_fRand[ 1 ] * D1( tt ) + m_v3EndPos.y * D2( tt ) + m_v3EndPos.y * D3( tt );
			m_pMove.vPosition.z = m_fRand[ 2 ] * D0( tt ) + m_fRand[ 2 ] * D1( tt ) + m_v3EndPos.z * D2( tt ) + m_v3EndPos.z * D3( tt );		
		}
	}
	
	/// <summary>
	/// These four weights add up to 1 for any t, so each blend stays an average of its control
	/// points.
	/// </summary>
	private float D0( float t )
	{
		return ( -t+2*t*t-t*t*t )/2;
	}
	
	private float D1( float t )
	{
		return ( 2-5*t*t+3*t*t*t )/2;
	}
	
	private float D2( float t )
	{
		return ( t+4*t*t-3*t*t*t )/2;
	}
	
	private float D3( float t )
	{
		return ( -t*t+t*t*t )/2;
	}
}
