using UnityEngine;

/// <summary>
/// Moves only x and z; y is left to whatever else sets it. The offset acts as a fixed control point
/// weighted by t squared.
/// </summary>
public class CMissileBezierXZ : CMissile {
	private Vector3 m_v3OffSet;
	
	public CMissileBezierXZ( Vector3 v3OffSet )
	{
		m_v3OffSet = v3OffSet;
	}
	
	public override void Update()
	{
		// Half of the scaled time, so a scaled time of 1 gives t = 0.5. At t = 0.5 the weights are
		// 0.25 start, 0.5 end and 0.25 offset.
		float t = (m_fScaledTime) * 0.5f;
		m_pMove.vPosition.x = ( ( m_v3StartPos.x * ( 1-2*t+t*t) ) 
							  + ( m_v3EndPos.x   * ( 2*t-2*t*t) )
							  + ( m_v3OffSet.x * (t*t) ) ); 
		m_pMove.vPosition.z = ( ( m_v3StartPos.z * ( 1-2*t+t*t) ) 
							  + ( m_v3EndPos.z   * ( 2*t-2*t*t) )
							  + ( m_v3OffSet.z * (t*t) ) );
	}
}
