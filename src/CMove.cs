/*
 * Per-unit movement state: position, rotation, scale, direction and speed, plus timing for moves
 * and timed turns. The two TargetRotation overloads work as a pair. The first reads the
 * transform's current yaw, picks the shorter way round to the target and sets start and end times.
 * The second runs each frame, interpolates the yaw, writes it to the transform, and clears the
 * turn once the end time passes. Reset, InitSpeed, ResetRotation and Stop each clear a different
 * subset of fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMove
{
	public Vector3 v3ShakePosition = Vector3.zero;
	public Vector3 vInitLocation = Vector3.zero;
	public Vector3 vPosition = Vector3.zero;
	public Vector3 vPrePosition = Vector3.zero;
	public Vector3 vRotation = Vector3.zero;
	public Vector3 vScale = Vector3.one;
	public Vector2 v2UIPosition = Vector2.zero;
	public Vector2 v2Direction = Vector2.zero;
	public Vector2 v2PlusDirection = Vector2.zero;
	public float fDirection;
	public float fSpeed;
	public float fRotationStartTime;
	public float fRotationEndTime;
	/// <summary>
	/// Float keys are matched by exact equality, so a lookup needs the same float value that was
	/// stored.
	/// </summary>
	public Dictionary<float, Vector3> dicSaveRunPosition	= new Dictionary<float, Vector3>();	// 만났던 위치
	public float fSaveRunPosTime;																// 만났음 시점
	public float fSaveDirection;																// 전 이동 방향
	public Vector3 v3PreAnimationPosition	= Vector3.zero;							// 이전 에니메이션 위치
	public Vector3 v3PreTargetPoition			= Vector3.zero;						// 이전 타겟 위치
	public Vector3 v3StartPosition				= Vector3.zero;							// 시작 위치
	public Vector3 v3TargetPosition				= Vector3.zero;							// 목표 위치
	public Vector3 v3StartRotation				= Vector3.zero;							// 시작 회전
	public Vector3 v3TargetRotation				= Vector3.zero;							// 목표 회전

	public bool bArrival;
	public bool bReturn;
	public bool bRunAdvance;
	public float fStartTime;
	public float fEndTime;
	public float fFollowTime;
	public float fRandomMoveTime;
	public float fRoamingMoveTime;

	public Vector3 v3RandomTargetPosition				= Vector3.zero;							// Random 목표 위치
	public enum e_formation
	{
		formation1,
		formation2,
		max
	}

	public e_formation				eFormation			= e_formation.formation1;
	public Vector3 v3IntroPosition	= Vector3.zero;		
	public Vector3 v3SavePosition	= Vector3.zero;							// 마지막 키값 위치
	public Vector2 v2SaveDirection	= Vector2.zero;							// 마지막 키값 방향
	//====================================================================
	//	리셋
	//====================================================================
	public void Reset()
	{
		// Clears direction, turn timing, start and target positions, the move flags and the start
		// and end times. It leaves vPosition, vRotation, fSpeed and the saved and intro positions
		// unchanged.
		fDirection											= 0.0f;
		v2Direction											= Vector2.zero;
		v2PlusDirection										= Vector2.zero;
		fRotationStartTime									= 0.0f;
		fRotationEndTime									= 0.0f;
		v3StartPosition										= Vector3.zero;
		v3TargetPosition									= Vector3.zero;
		v3StartRotation										= Vector3.zero;
		v3TargetRotation									= Vector3.zero;
		bArrival											= false;
		bRunAdvance											= false;
		bReturn												= false;
		fStartTime											= 0.0f;
		fEndTime											= 0.0f;
	}

	//====================================================================
	//	속도 변경
	//====================================================================
	public void InitSpeed()
	{
		// Clears only the direction values. fSpeed itself is not touched.
		fDirection											= 0.0f;
		v2Direction											= Vector2.zero;
		v2PlusDirection										= Vector2.zero;
	}
	//====================================================================
	//	목표 회전
	//====================================================================
	public void TargetRotation(float fStart, float fEnd, Vector3 v3Target, UnityEngine.Transform pTransform)
	{
		vRotation											= pTransform.rotation.eulerAngles;

		// 양수화
		if( vRotation.y < 0.0f )
		{
			// A negative yaw is wrapped: −30 % 360 is −30 in C#, so the result is 360 − 30 = 330.
			vRotation.y											= 360.0f - UnityEngine.Mathf.Abs(vRotation.y % 360.0f);
		}
		else if( 360.0f < vRotation.y )
		{
			vRotation.y											= vRotation.y % 360.0f;
		}

		// 회전 없다면 통과
		if( vRotation.y == v3Target.y )
		{
			return;
		}

		// If the gap is over 180, 360 is added to the smaller angle so the turn crosses 0/360 the
		// short way. For example, current 10 and target 350 give a gap of 340, so current becomes
		// 370 and the turn is 20 degrees.
		if( vRotation.y < v3Target.y )
		{
			if( 180.0f < v3Target.y - vRotation.y )
			{
				vRotation.y											+= 360.0f;
			}
		}
		else
		{
			if( 180.0f < vRotation.y - v3Target.y )
			{
				v3Target.y											+= 360.0f;
			}
		}

		fRotationStartTime									= fStart;
		fRotationEndTime									= fStart + CDefine.CalPercent(180.0f, UnityEngine.Mathf.Abs(vRotation.y - v3Target.y)) * 0.3f;
		// Start or target may now be above 360. Quaternion.Euler accepts such angles, so the
		// per-frame overload can interpolate them directly.
		v3StartRotation										= vRotation;
		v3TargetRotation									= v3Target;
	}

	//====================================================================
	//	목표 회전
	//====================================================================
	public void TargetRotation(UnityEngine.Transform pTransform)
	{
		// 목표 이동 처리
		if( fRotationStartTime != 0.0f && fRotationStartTime < UnityEngine.Time.time )
		{
			// A start time of 0 means no turn is pending. ResetRotation and the end-of-turn block
			// below cancel a turn by setting it to 0. The fraction comes from elapsed time
			// measured against the full turn time.
			float fPercent										= CDefine.CalPercent(fRotationEndTime - fRotationStartTime, UnityEngine.Time.time - fRotationStartTime);

			// Both branches work out the same linear blend from start toward target, written from
			// either side.
			if( v3StartRotation.y < v3TargetRotation.y )
			{
				vRotation.y											= v3StartRotation.y + (v3TargetRotation.y - v3StartRotation.y) * fPercent;
			}
			else
			{
				vRotation.y											= v3StartRotation.y - (v3StartRotation.y - v3TargetRotation.y) * fPercent;
			}

			pTransform.rotation	= UnityEngine.Quaternion.Euler(vRotation);

			// 회전 종료
			if( fRotationEndTime < UnityEngine.Time.time )
			{
				// The transform was already written this frame, so the frame after the end time
				// still applies a rotation. After clearing, the method does nothing until the
				// first overload sets up a new turn.
				fRotationStartTime									= 0.0f;
				fRotationEndTime									= 0.0f;
				v3StartRotation										= Vector3.zero;
				v3TargetRotation									= Vector3.zero;
			}
		}
	}

	//====================================================================
	//	목표 회전 리셋
	//====================================================================
	public void ResetRotation()
	{
		// Cancels a pending turn without touching the transform, so the unit keeps whatever yaw it
		// had reached.
		fRotationStartTime									= 0.0f;
		fRotationEndTime									= 0.0f;
		v3StartRotation										= Vector3.zero;
		v3TargetRotation									= Vector3.zero;
	}

	//====================================================================
	//	정지 시킴
	//====================================================================
	public void Stop()
	{
		// Unlike Reset, Stop leaves fEndTime, the arrival, return and advance flags, and the turn
		// data unchanged.
		fDirection											= 0.0f;
		v2Direction											= Vector2.zero;
		v2PlusDirection										= Vector2.zero;
		v3StartPosition										= Vector3.zero;
		v3TargetPosition									= Vector3.zero;
		fStartTime											= 0.0f;
	}
}
