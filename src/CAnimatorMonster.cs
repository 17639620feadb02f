/*
 * Drives a monster-type unit's NavMeshAgent from its Animator. Each frame Update reads the tags of
 * the current and next states on layer 0. When the tag changes, it does one-off entry work: motion
 * speed, movement on or off, facing, sounds and attack collision timing. Every frame it also does
 * per-state work: pinning position, steering rotation, looping sounds and stuck detection.
 * Movement is switched through the agent speed: CanMove(false) zeroes it and records the stop
 * position and rotation that later frames pin the visual to. Outside the play state, Update only
 * tracks state changes and returns early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using System.Linq;

[RequireComponent(typeof(Animator))]
public class CAnimatorMonster : CAnimatorController
{
	// Variable
	float m_fStoppingDistance = 1f;
	Vector3 m_v3BingBingPosition;
	/// <summary>
	/// Set on entering Walk, Run, Swim or Fly, so the next movement frame re-faces the destination
	/// even if it has not changed. It is cleared as soon as it is used.
	/// </summary>
	bool m_bForceTargetRotation = false;
	/// <summary>
	/// Absolute time at which bAttacked is cleared, computed as Time.time + fEndMotionTime /
	/// GetSpeed(). For example, a 1.2 s motion at speed 2 ends 0.6 s after entry.
	/// </summary>
	float m_fAttackMotionEnd = 0f;
	/// <summary>
	/// Read from the unit only while still zero. A later Start then reuses the first value rather
	/// than one already scaled by SetStoppingDistance.
	/// </summary>
	float m_fOldStopDistance = 0f;
	/// <summary>
	/// Stays false until the Animator reports the Spawn tag or the model has no spawn motion. Until
	/// then, Update keeps requesting the spawn state.
	/// </summary>
	bool m_bSpawnMotion = false;
	// Method
	public CAnimatorMonster() {}

	public void Start()
	{
		baseStart();

		// baseStart runs before this check, so it runs even for an object with no unit.
		if(m_pUnit == null) return;

		TrailEnable(e_State.None, false);

		// 시작 셋팅
		if(CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY)
		{
			// One chained assignment puts the visual, the stored stop position and the move
			// position all at the create position.
			m_pUnit.pVisual.pTransform.position = m_v3NavStopPosition = m_pUnit.pMove.vPosition = m_pUnit.pMonsterInfo.v3CreatePosition;
			if(m_fOldStopDistance == 0f) m_fOldStopDistance = m_pUnit.GetStoppingDistance();
			m_fStoppingDistance = m_fOldStopDistance;
			
			// The agent is disabled while the transform is moved so the new position stands.
			// Re-enabling it below places the agent where the transform now is.
			m_pNavMeshAgent.enabled = false;
			m_pUnit.pVisual.pTransform.position = m_v3NavStopPosition = m_pUnit.pMonsterInfo.v3CreatePosition;

			// Finds the nearest NavMesh point within 100 units on all areas. If none is found, the
			// raw create position is kept. The hit goes into the shared CDefine.pNavMeshHit.
			if(NavMesh.SamplePosition(m_pUnit.pMonsterInfo.v3CreatePosition, out CDefine.pNavMeshHit, 100f, -1))
			{
				m_pUnit.pVisual.pTransform.position = m_v3NavStopPosition = CDefine.pNavMeshHit.position;
			}

			m_pNavMeshAgent.enabled = true;
			// Clearing the path and setting the destination to the unit's own position leaves the
			// agent with nowhere to go.
			m_pNavMeshAgent.ResetPath();
			m_pNavMeshAgent.destination = m_pUnit.pVisual.pTransform.position;
			SetNavMeshAgentSpeed(m_pUnit.pMonsterInfo.fSpeedMS);
			// Infinite acceleration with auto-braking off means the agent jumps straight to its
			// set speed and does not slow near the target.
			m_pNavMeshAgent.acceleration = Mathf.Infinity;
			m_pNavMeshAgent.autoBraking = false;
			// Zeroes the agent speed and records the current pose as the stop pose, so the monster
			// starts stationary.
			CanMove(false);

			// With both destinations zeroed, the first real destination differs from the previous
			// one and triggers a facing update. The spawn flag is reset so the spawn motion is
			// requested again.
			m_v3NavPrevDestination = Vector3.zero;
			m_v3NavDestination = Vector3.zero;
			m_bSpawnMotion = false;
		}
	}

	void Update()
	{
		// Both early returns, and the missing UI below, skip the whole frame including baseUpdate.
		if(m_pUnit == null) return;
		if(pAnimator == null) return;

		CVisualControl pVisualControl = (CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL) as CVisualControl);
		if(pVisualControl.pUI == null) return;
		
		baseUpdate();

		AnimatorStateInfo animStateInfo = pAnimator.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo animNextInfo = pAnimator.GetNextAnimatorStateInfo(0);
		e_State eCurrentState = CAnimatorController.GetStateToHash(animStateInfo.tagHash);
		CAnimatorController.e_State eNextState = CAnimatorController.GetStateToHash(animNextInfo.tagHash);
		
		// 게임중이 아니면
		if(CSingleton<CState>.Instance.GameState != CState.GAME_STATE.GAME_STATE_PLAY)
		{
			// Outside play, entry work runs only when the tag differs from the last entered one.
			// There is no movement, sound or collision handling here.
			if(m_iOnEnterState != (int)eCurrentState) // 상태변경
			{
				SetMotionIndex(eCurrentState);

				m_iOnEnterState = (int)eCurrentState;
				if(eCurrentState != e_State.None)
				{
					TrailEnable(eCurrentState, false);
					m_pUnit.fDoMotionTime = 0f;
					// The end time is the current state's length in seconds; fDoMotionTime
					// restarts at zero.
					m_pUnit.fEndMotionTime = animStateInfo.length;
					SetMonsterCurrentMotionSpeed(eCurrentState);
				}

				switch(eCurrentState)
				{
					case e_State.Die:
					case e_State.Win:
					case e_State.Lose:
					case e_State.Hit:
					case e_State.Attack:
					case e_State.Spawn:
						// These states call SetAnimState(120) on entry, as the play branch does
						// for the same states.
						SetAnimState(120); // 방향으로 처리
						break;
				}

				if(eCurrentState == e_State.Attack) TrailEnable(eCurrentState, true);
			}

			if(eCurrentState == e_State.Walk) SetMoveZ(1f);
			return;
		}

		// 초기 파괴물일경우
		if(m_pUnit.pMonsterInfo.bCreatePosition)
		{
			// The flag is one-shot: it is cleared first, so the snap to the create position
			// happens once.
			m_pUnit.pMonsterInfo.bCreatePosition = false;

			if(m_pNavMeshAgent != null)
			{
				m_pNavMeshAgent.enabled = false;
				m_pUnit.pVisual.pTransform.position = m_pUnit.pMove.vPosition = m_v3NavStopPosition = m_pUnit.pMonsterInfo.v3CreatePosition;
				// The stored create rotation is applied only when non-zero, and not during the
				// boss-appear event.
				if(m_pUnit.pMonsterInfo.v3CreateRotation != Vector3.zero && CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
				{
					m_pUnit.pVisual.pTransform.rotation = Quaternion.Euler(m_pUnit.pMonsterInfo.v3CreateRotation);
				}
				CDefine.v3Temp = m_pUnit.pVisual.pTransform.position;

				if(NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100f, -1))
				{
					CDefine.v3Temp = CDefine.pNavMeshHit.position;
					m_pUnit.pVisual.pTransform.position = m_pUnit.pMove.vPosition = m_v3NavStopPosition = CDefine.v3Temp;
					// The NavMesh-snapped position is also handed to the unit's own
					// SetNavStopPosition.
					m_pUnit.SetNavStopPosition(m_pUnit.pVisual.pTransform.position);
				}

				m_pNavMeshAgent.enabled = true;
			}
		}

		// 등장 애니메이션
		if(m_bSpawnMotion == false)
		{
			// If this model has a Spawn motion, SetAnimState(25, true) is requested each frame
			// until the Animator's current tag reads Spawn. Models without one mark spawning done
			// at once.
			if(pVisualControl.CheckAnimState(m_pUnit.sCardInfo.iAniNo, e_State.Spawn))
			{
				if(eCurrentState == e_State.Spawn)
				{
					m_bSpawnMotion = true;
				}
				else
				{
					SetAnimState(25, true);
				}
			}
			else
			{
				m_bSpawnMotion = true;
			}
		}

		switch(m_pUnit.eUnitType)
		{
			// Only these three unit types get the play-state handling below; any other type does
			// nothing after the spawn step.
			case CUnit.e_UnitType.monster: case CUnit.e_UnitType.mercenary: case CUnit.e_UnitType.Object:
			bool bIsEnterState = false;
			bool bHitToAttack = false;

			if(m_iOnEnterState != (int)eCurrentState) bIsEnterState = true;
			// Detects a frame that is still tagged Hit while a transition to a different state is
			// under way. The next state's entry work then runs early, with the transition target
			// treated as the current state.
			if(bIsEnterState == false && m_iOnEnterState == (int)eCurrentState && m_iOnEnterState != (int)eNextState && eCurrentState == e_State.Hit) bHitToAttack = true;

			if(bIsEnterState || bHitToAttack == true) // 상태변경
			{
				if(bHitToAttack == true) eCurrentState = eNextState;
				SetMotionIndex(eCurrentState);

				// m_iPrevState keeps the previously entered state for SetAnimStateToPrevState.
				// This differs from m_iPrevCurrentState, which follows every frame's state.
				m_iPrevState = m_iOnEnterState;
				m_iOnEnterState = (int)eCurrentState;
				if(eCurrentState != e_State.None)
				{
					TrailEnable(eCurrentState, false);
					// Entering Max leaves the motion timers untouched; only other states restart
					// them from the clip length.
					if(eCurrentState != e_State.Max)
					{
						m_pUnit.fDoMotionTime = 0f;
						m_pUnit.fEndMotionTime = animStateInfo.length;
					}
					// This runs before the entry switch below. A CanMove(false) in that switch
					// therefore overrides the agent speed set here.
					SetMonsterCurrentMotionSpeed(eCurrentState);
				}

				// The run-position history is cleared on every entry and seeded with the current
				// position only for Walk and Run. This starts the stuck detection further down.
				m_pUnit.pMove.dicSaveRunPosition.Clear();
				if(eCurrentState == e_State.Walk || eCurrentState == e_State.Run)
				{
					// In Unity a lower avoidance priority is more important. Standing monsters at
					// 98 therefore outrank moving ones at 99, and moving ones steer around them.
					NavMeshAgentAvoidancePriority(99);
					m_pUnit.pMove.fSaveRunPosTime = Time.time;
					m_pUnit.pMove.dicSaveRunPosition.Add(Time.time, m_pUnit.pMove.vPosition);
				}
				else
				{
					NavMeshAgentAvoidancePriority(98);
				}

				switch(eCurrentState)
				{
					case e_State.Idle:
						if(CanMove()) CanMove(false);
						m_pUnit.pUnitInfo.bHitted = false;
						m_pUnit.pUnitInfo.bAttacked = false;
						break;
					
					case e_State.Swim: case e_State.Fly: case e_State.Walk: 
						// Walk and Run reset any base offset left by swimming; Swim and Fly keep
						// theirs.
						if(eCurrentState == e_State.Walk) m_pNavMeshAgent.baseOffset = 0f;
						if(CanMove() == false) CanMove(true);
						SetMoveZ(1f);
						m_pUnit.pUnitInfo.bHitted = false;
						m_pUnit.pUnitInfo.bAttacked = false;
						m_bForceTargetRotation = true;
						break;

					case e_State.Run: 
						m_pNavMeshAgent.baseOffset = 0f;
						if(CanMove() == false) CanMove(true);
						SetMoveZ(1f);
						m_pUnit.pUnitInfo.bHitted = false;
						m_pUnit.pUnitInfo.bAttacked = false;
						m_bForceTargetRotation = true;
						break;

					case e_State.Attack: case e_State.Casting: case e_State.Skill1:
						TrailEnable(eCurrentState, true);

						// 공격사운드
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							// The sound name is the literal prefix followed by the sub state plus
							// one, truncated to an int. Sub state 0 gives suffix 1, and 1.0 gives
							// 2.
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "공격" + ((int)(GetAnimSubState() + 1f)), false, 0f);
						}

						if(CanMove()) CanMove(false);
						SetAnimState(120);

						// During the boss-appear event, attacks neither turn the monster nor
						// schedule weapon collision or an attack end time.
						if(CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
						{
							// 타겟팅으로 방향설정
							if(m_pUnit.sCardInfo.iIndex != 500001 && eCurrentState == e_State.Attack)
							{
								if(m_pUnit.pMonsterInfo.v3AttackDirection != Vector3.zero) // 마지막 공격 방향 설정이 안되있으면 타입별로 계산
								{
									// A stored attack direction is used once and then zeroed. The
									// next attack then faces the follow target instead.
									m_qNavStopRotation = m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, m_pUnit.pMonsterInfo.v3AttackDirection);
									m_pUnit.pMonsterInfo.v3AttackDirection = Vector3.zero;
								}
								else
								{
									CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
									CUnit pTarget = pUnitManager.GetUnit(m_pUnit.pMonsterInfo.iFollowTargetIndex);
									
									if(pTarget != null) m_qNavStopRotation = m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pTarget.pMove.vPosition);
								}
							}

							CalcAttackDecisionTime();
							m_fAttackMotionEnd = Time.time + (m_pUnit.fEndMotionTime / GetSpeed());
						}
						break;

					case e_State.Hit:
						// Hit and similar states either resume walking or call SetAnimState(120),
						// depending on the previous state and fMoveSpeed.
						SetAnimStateToPrevState();
						m_fAttackMotionEnd = Time.time + (m_pUnit.fEndMotionTime / GetSpeed());
						break;

					case e_State.HitByAttack:
						SetAnimStateToPrevState();
						m_fAttackMotionEnd = Time.time + (m_pUnit.fEndMotionTime / GetSpeed());
						break;
					
					case e_State.mon_liehit_108:
						SetAnimState(120);
						m_fAttackMotionEnd = Time.time + (m_pUnit.fEndMotionTime / GetSpeed());
						break;

					case e_State.Spawn:
						SetAnimState(120);
						break;

					case e_State.Die:
						if(CanMove()) CanMove(false);
						SetAnimState(120);
						break;

					case e_State.mon_attackready: 
						TrailEnable(eCurrentState, true);
						SetAnimState(120);

						if(CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
						{
							CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
							CUnit pTarget = pUnitManager.GetUnit(m_pUnit.pMonsterInfo.iFollowTargetIndex);
							
							if(pTarget != null) m_qNavStopRotation = m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pTarget.pMove.vPosition);
						}
						break;

					case e_State.mon_bounce_108: 
						SetAnimState(120);

						// 충돌사운드
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "충돌", false, 0f);
						}
						break;
					
					case e_State.mon_crying: 
						
						if(CanMove()) CanMove(false);
						SetAnimState(120);

						// 소환사운드
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "소환", false, 0f);
						}
						break;

					case e_State.mon_standing_108: 
						SetAnimState(120);
						// 기상사운드
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "기상", false, 0f);
						}
						break;
					
					case e_State.mon_groggy: 
						if(CanMove()) CanMove(false);
						SetAnimState(120);
						break;
					
					case e_State.mon_teleport_start: 
						if(CanMove()) CanMove(false);
						SetAnimState(120);
						break;

					case e_State.mon_teleport_end: 
						if(CanMove()) CanMove(false);
						SetAnimState(120);
						break;

					case e_State.mon_fall_start:
						SetAnimState(120);
						break;

					case e_State.mon_fall_end: 
						SetAnimState(120);
						break;

					case e_State.mon_fall_hit: 
						SetAnimState(120);
						SetAnimStateToPrevState();
						m_fAttackMotionEnd = Time.time + (m_pUnit.fEndMotionTime / GetSpeed());
						break;

					case e_State.mon_defence_start: 
						if(CanMove()) CanMove(false);
						SetAnimState(120);
						break;

					case e_State.mon_defence_mid: 
						if(CanMove()) CanMove(false);
						SetAnimState(120);
						break;

					case e_State.mon_defence_end: 
						if(CanMove()) CanMove(false);
						SetAnimState(120);
						break;

					case e_State.mon_jump_start: 
						SetAnimState(120);
						break;

					case e_State.mon_jump_end: 
						SetAnimState(120);
						break;
				}
			}

			// 공격 상태에서 변경시 이펙트 끔
			if(m_iPrevCurrentState != (int)eCurrentState)
			{
				// Leaving a melee attack motion clears the attack flag and sub state and restores
				// movement. It also drops any pending collision-enable triggers and turns weapon
				// collision off, so an interrupted swing cannot hit afterwards.
				if(CAnimatorController.AttackMeleeMotion((CAnimatorController.e_State)m_iPrevCurrentState) == true && CAnimatorController.AttackMeleeMotion(eCurrentState) == false)
				{
					m_pUnit.pUnitInfo.bAttacked = false;
					m_pUnit.SetAnimSubState(0f);
					CanMove(true);
					CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
					pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
					m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
				}

				// 맞은 상태에서 변경시
				if(m_iPrevCurrentState == (int)e_State.Hit && eCurrentState != e_State.Hit)
				{
					m_pUnit.pUnitInfo.bHitted = false;
				}

				// This tracks the last frame's state, so the checks above run once per change even
				// when no entry work ran.
				m_iPrevCurrentState = (int)eCurrentState;
			}

			// 공격후처리
			if(m_pUnit.pUnitInfo.bAttacked && m_fAttackMotionEnd < Time.time)
			{
				m_pUnit.pUnitInfo.bAttacked = false;
			}

			// 강제로 재보정
			if(eCurrentState == e_State.Walk || eCurrentState == e_State.Run)
			{
				if(m_pUnit.pMove.fSaveRunPosTime + 0.1f < Time.time)
				{
					m_pUnit.pMove.fSaveRunPosTime = Time.time;
					m_pUnit.pMove.dicSaveRunPosition.Add(Time.time, m_pUnit.pMove.vPosition);

					bool bIsSave = false;
					foreach(var item in m_pUnit.pMove.dicSaveRunPosition.Keys)
					{
						if(item + 0.5f < Time.time)
						{
							if(CDefine.GetDistance2D(m_pUnit.pMove.dicSaveRunPosition[item], m_pUnit.pMove.vPosition) < 1f)
							{
								bIsSave = true;
								break;
							}
						}
					}

					if(bIsSave == true)
					{
						// A stuck monster gets the most important priority of the three (97) for
						// 0.3 s. The history is cleared so the check starts over.
						NavMeshAgentAvoidancePriority(97);
						m_pUnit.pMove.dicSaveRunPosition.Clear();
						StartCoroutine(ResetAvoidancePriority(0.3f));
					}
				}
			}

			switch(eCurrentState)
			{
				// 위치 고정
				case e_State.mon_crying:
					// The position is pinned to the stop point on X and Z while the current height
					// is kept.
					m_v3NavStopPosition.y = m_pUnit.pVisual.pTransform.position.y;
					m_pUnit.pVisual.pTransform.position = m_v3NavStopPosition;
					break;
					
				// 이동
				case e_State.Swim: case e_State.Fly: case e_State.mon_bounce_108:
				case e_State.Walk: case e_State.Run:
					if(CanMove())
					{
						// While movable, the stop pose follows the unit, so a later stop freezes
						// it where it is.
						m_v3NavStopPosition = m_pUnit.pVisual.pTransform.position;
						m_qNavStopRotation = transform.rotation;
					}

					switch(eCurrentState)
					{
						case e_State.Walk:
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "걷기", true, 0f);
						}
						break;

						case e_State.Run:
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "달리기", true, 0f);
						}
						break;

						case e_State.Swim:
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "헤엄", true, 0f);

							// 수영
							if(NavMesh.SamplePosition(m_pUnit.pVisual.pTransform.position, out CDefine.pNavMeshHit, 100f, -1))
							{
								// Base offset is the swim height minus the NavMesh height below
								// the unit. For example, a swim height of 2 over a mesh at 0.5
								// gives 1.5. The transform's Y is then forced to the swim height.
								m_pNavMeshAgent.baseOffset = m_pUnit.pMonsterInfo.fSwimHeight - CDefine.pNavMeshHit.position.y;
							}
							CDefine.v3Temp = m_pUnit.pVisual.pTransform.position;
							CDefine.v3Temp.y = m_pUnit.pMonsterInfo.fSwimHeight;
							m_pUnit.pVisual.pTransform.position = CDefine.v3Temp;
						}
						break;

						case e_State.Fly:
						{
							CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
							pSoundManager.PlayMotionSound(m_pUnit.sCardInfo.iAniNo, "날기", true, 0f);
						}
						break;
					}

					if(CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
					{
						// 타겟팅으로 방향설정
						if(m_bForceTargetRotation || m_v3NavPrevDestination != m_v3NavDestination)
						{
							m_bForceTargetRotation = false;
							if(eCurrentState != e_State.Attack && eCurrentState != e_State.Skill1 &&
							   eCurrentState != e_State.mon_attackready &&
							   eCurrentState != e_State.mon_crying)
							{
								// Turns only when farther than the stopping distance plus the unit
								// radius. For example, 1 + 0.5 means within 1.5 units no turn is
								// made.
								if(Vector3.Distance(GetDestination(), m_pUnit.pVisual.pTransform.position) > (GetStoppingDistance() + (m_pUnit.GetRadius())))
								{
									m_qNavStopRotation = m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, GetDestination());
									// The previous destination is updated only when a turn was
									// made, so a change made at close range is retried on later
									// frames.
									m_v3NavPrevDestination = m_v3NavDestination;
								}
							}
						}
					}

					if(CanMove() && GetDestination() - m_pUnit.pVisual.pTransform.position != Vector3.zero)
					{
						Quaternion rotate = Quaternion.LookRotation(GetDestination() - m_pUnit.pVisual.pTransform.position);
						CDefine.v3Temp = rotate.eulerAngles;
						CDefine.v3Temp.z = CDefine.v3Temp.x = 0f;

						// Smooth yaw steering applies only when the raw Euler Y gap is under 100
						// degrees. Angles wrap at 360, so 350 against 10 gives 340 and skips
						// smoothing that frame.
						if(System.Math.Abs(m_pUnit.pVisual.pTransform.rotation.eulerAngles.y - CDefine.v3Temp.y) < 100f) // 비급하게회전하면 이상한이쪽으로 상단하락
						{
							// Moves a fraction Time.deltaTime * 5 of the way per frame, about
							// 0.083 at 60 fps. The rotation is applied through the visual manager
							// by sVisualIndex.
							CDefine.v3Temp = Vector3.Slerp(m_pUnit.pVisual.pTransform.rotation.eulerAngles, CDefine.v3Temp, Time.deltaTime * 5f);

							CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
							pVisualManager.ResetRotation(m_pUnit.sVisualIndex);
							pVisualManager.SetRotation(m_pUnit.sVisualIndex, CDefine.v3Temp);
						}
					}
					break;

				// 멈춤
				case e_State.Attack: case e_State.mon_attackready: case e_State.Casting: case e_State.Skill1:
					// With bCyonicGrip set, the unit is neither pinned nor stopped by this case.
					if(m_pUnit.pUnitInfo.bCyonicGrip) break;
					// 위치 고정
					m_v3NavStopPosition = m_pUnit.pVisual.pTransform.position;
					// 방향 고정
					m_qNavStopRotation = transform.rotation;
					CanMove(false);

					// Only the visual is snapped onto the NavMesh; m_v3NavStopPosition keeps the
					// unsnapped point.
					if(NavMesh.SamplePosition(m_v3NavStopPosition, out CDefine.pNavMeshHit, 100f, -1))
					{
						m_pUnit.pVisual.pTransform.position = CDefine.pNavMeshHit.position;
					}
					break;

				// 죽었을때
				case e_State.Die:
					// Die pins the full stored position, height included, unlike the default case,
					// which keeps the current Y.
					m_pUnit.pVisual.pTransform.position = m_v3NavStopPosition;
					break;

				// 그외는 스탑위치에서 비행보정
				default:
				m_v3NavStopPosition.y = m_pUnit.pVisual.pTransform.position.y;
					m_pUnit.pVisual.pTransform.position = m_v3NavStopPosition;
					break;
			}
			break;
		}
	}

	/// <summary>
	/// Restores the normal avoidance priority after the stuck boost, using whatever state the
	/// Animator is in when the delay ends.
	/// </summary>
	IEnumerator ResetAvoidancePriority(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		e_State eCurrentState = GetAnimState();
		if(eCurrentState == e_State.Walk || eCurrentState == e_State.Run) NavMeshAgentAvoidancePriority(99);
		else NavMeshAgentAvoidancePriority(98);
	}

	/// <summary>
	/// Resets the agent to walk speed and the motion to speed 1, then overrides both by state. If
	/// no state is passed, the Animator's current state is used.
	/// </summary>
	public void SetMonsterCurrentMotionSpeed(e_State eNextState = e_State.None)
	{
		e_State eState = GetAnimState();

		if(eNextState != e_State.None) eState = eNextState;
								
		SetNavMeshAgentSpeed(m_pUnit.pMonsterInfo.fSpeedMS);
		SetMotionSpeed(eState, 1f);

		if(CAnimatorController.HitMotion(eState) && m_pUnit.sCardInfo.fHittedMotionSpeed != 0f)
		{
			SetMotionSpeed(eState, m_pUnit.sCardInfo.fHittedMotionSpeed);
		}
		else if(eState == e_State.Walk)
		{
			SetNavMeshAgentSpeed(m_pUnit.pMonsterInfo.fSpeedMS + m_pUnit.pMonsterInfo.fAddedSpeed);
			// The motion speed is the agent speed plus one. For example, an agent speed of 3 plays
			// Walk at speed 4.
			SetMotionSpeed(eState, m_pNavMeshAgent.speed + 1f);
			m_pUnit.SetStoppingDistance(m_fStoppingDistance * m_pUnit.sCardInfo.fModelSize);
		}
		else if(eState == e_State.Run)
		{
			if(m_pUnit.sCardInfo.iIndex == 1)
			{
				float fPrevSpeed = m_pUnit.pMonsterInfo.fRunSpeedMS;
				// Card index 1 adds the user's moveSpeedIncrease option at 1.5% per point. For
				// example, run 5 with stat 10 gives 5 + 5 × 0.15 = 5.75, plus fAddedRunSpeed.
				SetNavMeshAgentSpeed(fPrevSpeed + fPrevSpeed * (CSingleton<CClient>.Instance.pUser.pUserInfo.GetOptionStats(CItem.e_OptionType.moveSpeedIncrease) * 0.015f) + m_pUnit.pMonsterInfo.fAddedRunSpeed);
			}
			else SetNavMeshAgentSpeed(m_pUnit.pMonsterInfo.fRunSpeedMS + m_pUnit.pMonsterInfo.fAddedRunSpeed);
			
			SetMotionSpeed(eState, m_pNavMeshAgent.speed + 1f);
			m_pUnit.SetStoppingDistance(m_fStoppingDistance * m_pUnit.sCardInfo.fModelSize * 2f);
		}
		else if(m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.bProcess = m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed != 0f && 
				eState == m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.eState && 
				GetAnimSubState() == m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSubState)
		{
			SetMotionSpeed(eState, m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed);
			m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.Clear();
		}
	}

	/// <summary>
	/// A unit counts as movable only if it has an agent and the agent speed is non-zero.
	/// </summary>
	bool CanMove()
    {
		if(m_pNavMeshAgent == null) return false;
		if(m_pNavMeshAgent.speed == 0) return false;
		return true;
	}

	/// <summary>
	/// Enabling restores only the walk speed; the run speed and the zeroed angularSpeed are not
	/// restored here. Disabling records the current pose as the stop pose before halting.
	/// </summary>
	void CanMove(bool bValue)
	{
		if(bValue == true)
		{
			SetNavMeshAgentSpeed(m_pUnit.pMonsterInfo.fSpeedMS);
		}
		else
		{
			m_v3NavStopPosition = m_pUnit.pVisual.pTransform.position;
			m_qNavStopRotation = transform.rotation;

			m_pNavMeshAgent.angularSpeed = 0f;
			SetNavMeshAgentSpeed(0f);
		}
	}

	public bool SetAnimStateToPrevState()
	{
		// && binds tighter than ||, so Walk() is chosen when the previous state was Idle with
		// fMoveSpeed 1, or Walk with fMoveSpeed 0. Otherwise SetAnimState(120) is called and false
		// is returned.
		if(m_iPrevState == (int)e_State.Idle && pAnimator.GetFloat("fMoveSpeed") == 1f ||
		   m_iPrevState == (int)e_State.Walk && pAnimator.GetFloat("fMoveSpeed") == 0f)
		{
			Walk();
			return true;
		}
		else SetAnimState(120);
		return false;
	}

	public void Walk(bool bSkillMotion = false)
	{
		// Swim and fly leave MoveZ and MoveY as they are. A walk state outside these four cases
		// changes nothing.
		switch(m_pUnit.pMonsterInfo.eWalkState)
		{
			case CMonsterInfo.e_WalkState.walk:
				SetAnimState(1, bSkillMotion);
				SetMoveSpeed(0); // 전체상태에서 모두 씀
				SetMoveZ(0); // 전투상태에서 씀
				SetMoveY(1); // 걸을때 씀
				break;

			case CMonsterInfo.e_WalkState.run:
				SetAnimState(2, bSkillMotion);
				SetMoveSpeed(0); // 전체상태에서 모두 씀
				SetMoveZ(0); // 전투상태에서 씀
				SetMoveY(1); // 걸을때 씀
				break;

			case CMonsterInfo.e_WalkState.swim:
				SetAnimState(12, bSkillMotion);
				SetMoveSpeed(0); // 전체상태에서 모두 씀
				break;

			case CMonsterInfo.e_WalkState.fly:
				SetAnimState(13, bSkillMotion);
				SetMoveSpeed(0); // 전체상태에서 모두 씀
				break;
		}
	}

	public void Idle(bool bSkillMotion = false)
	{
		SetAnimState(0, bSkillMotion);
		SetMoveSpeed(0); // 전체상태에서 모두 씀
		SetMoveZ(0); // 전투상태에서 씀
		SetMoveY(0); // 걸을때 씀
	}

	void CalcAttackDecisionTime()
	{
		// If the monster has any of these six skills, the method returns before touching weapon
		// collision or its pending triggers.
		CMonsterSkillRushEndDisappear pMonsterSkill = (CMonsterSkillRushEndDisappear)m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushEndDisappear);
		if(pMonsterSkill != null) return; // 돌진스킬제외
		CMonsterSkillRushAttackEndDisappear pMonsterSkill1 = (CMonsterSkillRushAttackEndDisappear)m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushAttackEndDisappear);
		if(pMonsterSkill1 != null) return; // 돌진스킬제외
		CMonsterSkillRush pMonsterSkill2 = (CMonsterSkillRush)m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rush);
		if(pMonsterSkill2 != null) return; // 돌진스킬제외
		CMonsterSkillRushReturn pMonsterSkill3 = (CMonsterSkillRushReturn)m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushReturn);
		if(pMonsterSkill3 != null) return; // 돌진스킬제외
		CMonsterSkillRushAction pMonsterSkill4 = (CMonsterSkillRushAction)m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushAction);
		if(pMonsterSkill4 != null) return; // 돌진스킬제외
		CMonsterSkillJump pMonsterSkill5 = (CMonsterSkillJump)m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.jump);
		if(pMonsterSkill5 != null) return; // 돌진스킬제외

		// The weapon is switched off and pending enable triggers are dropped before new ones are
		// scheduled, so windows from an earlier attack cannot overlap this one.
		m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));

		CMonsterSkillThrowStone pMonsterSkillThrowStone = (CMonsterSkillThrowStone)m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.throwStone);
		// The throwStone path schedules one window per list entry with a non-zero start time. The
		// decision slot with the same index is used, or an empty slot if the list is shorter.
		if(pMonsterSkillThrowStone != null && pMonsterSkillThrowStone.sMonsterSkill.lstAttackStartDecisionTime != null)
		{
			stMonsterSkill sStoneInfo = pMonsterSkillThrowStone.sMonsterSkill;
			for(int i = 0;i < sStoneInfo.lstAttackStartDecisionTime.Count;i++)
			{
				if(sStoneInfo.lstAttackStartDecisionTime[i] != 0f)
				{
					float fStartTime;
                    
					// Times are divided by the motion speed unless it is zero. For example, a 0.4
					// s start at speed 2 fires after 0.2 s.
					if(GetSpeed() != 0f) fStartTime = sStoneInfo.lstAttackStartDecisionTime[i] / GetSpeed();
					else fStartTime = sStoneInfo.lstAttackStartDecisionTime[i];

					string strDecisionSlot = string.Empty;
					if(sStoneInfo.lstAttackDecisionSlot != null && i < sStoneInfo.lstAttackDecisionSlot.Count) strDecisionSlot = sStoneInfo.lstAttackDecisionSlot[i];

					if(sStoneInfo.btRangeOn == 4) // 타원형
					{
						// This entry creates one angled area-damage trigger at the start time, and
						// no end trigger.
						pTriggerManager.CreateTrigger(new CTriggerDamageAreaAngle(Time.time + fStartTime, 0f, m_pUnit.iIndex,
																m_pUnit.pMove.vPosition, sStoneInfo.iIndex, sStoneInfo.fAttackRange, 120f, 0, 0f, true, sStoneInfo.fDamagePercent, 0f, sStoneInfo.iHitCount));
					}
					else
					{
						pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fStartTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, 0, 
															CTriggerEnableCollision.e_Type.unit, strDecisionSlot));
						
						// An end time of zero means the full motion length. The end list is read
						// at the same index as the start list.
						float fEndTime = sStoneInfo.lstAttackEndDecisionTime[i];
						if(fEndTime == 0) fEndTime = m_pUnit.fEndMotionTime;
						if(GetSpeed() != 0f) fEndTime /= GetSpeed();
						pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fEndTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0, CTriggerEnableCollision.e_Type.unit, strDecisionSlot));
					}
				}
			}
		}
		else
		{
			// A zero card start time schedules no collision window at all; the weapon just stays
			// off.
			if(m_pUnit.sCardInfo.fAttackStartDecisionTime != 0f)
			{
				float fStartTime;
				if(GetSpeed() != 0f) fStartTime = m_pUnit.sCardInfo.fAttackStartDecisionTime / GetSpeed();
				else fStartTime = m_pUnit.sCardInfo.fAttackStartDecisionTime;
				pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fStartTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, 0, CTriggerEnableCollision.e_Type.unit, string.Empty));
					
				float fEndTime = m_pUnit.sCardInfo.fAttackEndDecisionTime;
				// For example, an end time of 0 with a 1.2 s motion at speed 1.5 turns the weapon
				// off 0.8 s after entry.
				if(fEndTime == 0) fEndTime = m_pUnit.fEndMotionTime;
				if(GetSpeed() != 0f) fEndTime /= GetSpeed();
				pTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fEndTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0, CTriggerEnableCollision.e_Type.unit, string.Empty));
			}
		}
	}
}
