/*
 * Drives the unit around a fixed loop of four waypoints for the skill's duration, landing weapon
 * hits along the way. Each Update steers toward the current waypoint at iJumpCount units per
 * second, places the visual, keeps the nav agent and facing in step, and re-arms weapon collision
 * every btJumpCamera seconds. PosssibleDamageUnit limits how often each target can be hit and
 * shortens the remaining duration by fJumpHeight for each accepted hit. When time runs out, the
 * unit returns to walking and the skill ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMonsterSkillRollingAttack : CMonsterSkill
{
	/// <summary>
	/// The next time weapon collision may be re-armed. A value of 0 lets the first Update arm it.
	/// </summary>
	float m_fCollisionTime														= 0.0f;
	/// <summary>
	/// Maps a unit index to the earliest time that unit may be damaged again.
	/// </summary>
	Dictionary<int, float>	m_dicDamageUnit	= new Dictionary<int, float>();				// 대미지 유닛
	float m_fStartTime															= 0.0f;
	CAnimatorController.e_State	m_eState			= new CAnimatorController.e_State();
	UnityEngine.Vector3	m_v3StartPosition	= new UnityEngine.Vector3();
	/// <summary>
	/// Start replaces this with fTime, so 15 only holds before Start.
	/// </summary>
	float m_fDurationTime														= 15.0f;

	/// <summary>
	/// Fixed coordinates filled in by Start. They are not offset by m_v3StartPosition.
	/// </summary>
	List<UnityEngine.Vector3> m_lstPosition							= new List<UnityEngine.Vector3>();
	int m_iSlotPos																   = 0;

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillRollingAttack()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		m_fStartTime	= UnityEngine.Time.time;
		m_v3StartPosition	= m_pUnit.pMove.vPosition;

		CVisualControl pVisualControl	= (CVisualControl)CClient.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		m_eState	= pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
		m_fDurationTime	= m_sMonsterSkill.fTime;

		// The visiting order is (2,3), (2,−3), (16,3), (16,−3) and then back to the first, so the
		// second and fourth legs run diagonally.
		m_lstPosition.Add(new UnityEngine.Vector3(2, 0, 3));
		m_lstPosition.Add(new UnityEngine.Vector3(2, 0, -3));
		m_lstPosition.Add(new UnityEngine.Vector3(16, 0, 3));
		m_lstPosition.Add(new UnityEngine.Vector3(16, 0, -3));
	}


	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		// 죽고 있다면 넘기기
		if( m_pUnit.pUnitInfo.bDied == true )
		{
			return;
		}

		UnityEngine.Vector3	v3Target	= m_lstPosition[m_iSlotPos];
		float fTargetDegree				= 360.0f-CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3Target.x, v3Target.z);

		// 0.017453292 is π/180 and converts degrees to radians.
		float fDegree					= fTargetDegree * 0.017453292f;
		
		UnityEngine.Vector3 v3NextPosition = m_pUnit.pMove.vPosition;
		// The step is deltaTime × iJumpCount, so iJumpCount acts as speed in units per second. A
		// value of 6 at 60 fps moves 0.1 per frame.
		v3NextPosition.x = m_pUnit.pMove.vPosition.x - UnityEngine.Time.deltaTime * m_sMonsterSkill.iJumpCount * UnityEngine.Mathf.Cos(fDegree);
		v3NextPosition.z = m_pUnit.pMove.vPosition.z + UnityEngine.Time.deltaTime * m_sMonsterSkill.iJumpCount * UnityEngine.Mathf.Sin(fDegree);

		// Within 1 unit in the xz plane, the target moves to the next waypoint and wraps to 0
		// after the last. The distance is measured from the position before this frame's step.
		if(CDefine.GetDistance2D(m_pUnit.pMove.vPosition, v3Target) < 1.0f)
		{
			m_iSlotPos++;
			if(m_iSlotPos >= m_lstPosition.Count)
			{
				m_iSlotPos = 0;
			}
		}


		CVisualManager pVisualManager	= (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		// The step is applied through the visual manager. This method does not write
		// pMove.vPosition.
		pVisualManager.SetLocalPosition(m_pUnit.sVisualIndex, v3NextPosition);
		SetSkillAnimation();
		m_pUnit.NavMeshAgentEnable(true);
		// Faces the unit from its current position toward the position it is stepping to.
		m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3NextPosition, false);
		m_pUnit.SetAnimSpeed(m_sMonsterSkill.fMotionSpeed);

		if( m_fCollisionTime < UnityEngine.Time.time )
		{
			// btJumpCamera serves as the re-arm interval in seconds. A value of 1 re-enables
			// weapon collision once per second.
			m_fCollisionTime						= UnityEngine.Time.time + m_sMonsterSkill.btJumpCamera;
			// With attack slots configured, only the first slot is armed. Otherwise the whole
			// weapon part is.
			if( m_sMonsterSkill.lstAttackDecisionSlot != null && m_sMonsterSkill.lstAttackDecisionSlot.Count > 0 )
			{
				m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, m_sMonsterSkill.lstAttackDecisionSlot[0], true, 0);
			}
			else
			{
				m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true, 0);
			}

			m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_iIndex);
		}

		// m_fDurationTime is lowered by each accepted hit, so hits end the roll sooner. With fTime
		// 10, fJumpHeight 2 and three hits, it ends after 4 s.
		if( m_fStartTime+m_fDurationTime < UnityEngine.Time.time )
		{
			// Before self-removal, the unit is sent back to walking and weapon collision is turned
			// off with its skill index cleared to 0, so later contact is not tagged with this
			// skill.
			m_pUnit.pMonsterInfo.eWalkState	= CMonsterInfo.e_WalkState.walk;
			m_pUnit.Walk(true);
			// 충돌 중지
			m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
			m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, 0);

			OnDestroy();
		}
	}

	//====================================================================
	//	데미지 유닛
	//====================================================================
	public bool PosssibleDamageUnit(int iIndex)
	{
		// A unit seen before is refused until its stored time passes. A unit seen for the first
		// time is always accepted. Every acceptance stores now + btJumpCamera and cuts the
		// duration by fJumpHeight.
		if( m_dicDamageUnit.ContainsKey(iIndex) == true )
		{
			if( UnityEngine.Time.time < m_dicDamageUnit[iIndex] )
			{
				return false;
			}

			m_dicDamageUnit[iIndex]	= UnityEngine.Time.time + m_sMonsterSkill.btJumpCamera;
			m_fDurationTime	-= m_sMonsterSkill.fJumpHeight;
			return true;
		}
		m_dicDamageUnit.Add(iIndex, UnityEngine.Time.time+m_sMonsterSkill.btJumpCamera);
		m_fDurationTime	-= m_sMonsterSkill.fJumpHeight;
		return true;
	}

}
