/*
 * Holds a point that travels along an arc from a start position toward a target, which may move
 * between calls. The caller sets fScaledTime as the progress fraction before each Update, then
 * reads v3Position. Update blends linearly between start and end and adds a parabolic lift that is
 * highest at the midpoint.
 */
using UnityEngine;

public class CJumpLine
{
	public long lUserSeq;

	// 현재 위치
	public Vector3 v3Position = Vector3.zero;
	public Vector3 v3StartPos = Vector3.zero;
	public Vector3 v3EndPos = Vector3.zero;

	public float fDistance;
	public float fStartTime;
	public float fDurationTime;
	public float fEndTime;

	/// <summary>
	/// Read by Update as the interpolation fraction: 0 gives v3StartPos and 1 gives v3EndPos.
	/// </summary>
	public float fScaledTime;

	public short sVisualIndex;
	public CVisual pVisual;

	//====================================================================
	//	방향 값
	//====================================================================
	protected UnityEngine.Vector3 GetDirection(UnityEngine.Vector3 _dir)
	{
		// Returns the unit vector from start to end, or the given fallback when both points
		// coincide, since a zero vector has no direction.
		UnityEngine.Vector3 vNextDir = _dir;
		vNextDir.x = v3EndPos.x - v3StartPos.x;
		vNextDir.z = v3EndPos.z - v3StartPos.z;
		vNextDir.y = v3EndPos.y - v3StartPos.y;

		if(vNextDir.x == 0 && vNextDir.y == 0 && vNextDir.z == 0)
		{
			return _dir;
		}

		vNextDir.Normalize(); 
		return vNextDir;
	}

	//====================================================================
	//	위치 갱신
	//====================================================================
	public void Update(UnityEngine.Vector3 v3Target, float fHeight = 1)
	{
		v3EndPos = v3Target;
		float fRate = fScaledTime;
		
		UnityEngine.Vector3 vPosition = GetDirection(v3Position);
		vPosition.x = v3StartPos.x + (v3EndPos.x - v3StartPos.x) * fRate;
		vPosition.z = v3StartPos.z + (v3EndPos.z - v3StartPos.z) * fRate;
		// The lift term -4(r-0.5)^2+1 is 0 at r=0 and r=1 and 1 at r=0.5. It is multiplied by
		// fHeight*5 and by sin(10°), which is about 0.174, so fHeight=1 peaks about 0.87 above the
		// straight line.
		vPosition.y = v3StartPos.y + (v3EndPos.y - v3StartPos.y) * fRate+(-4.0f*(fRate-0.5f)*(fRate-0.5f)+1.0f)*(fHeight*5.0f)* UnityEngine.Mathf.Sin(10.0f*3.14f/180.0f);
		v3Position = vPosition;
	}

}
