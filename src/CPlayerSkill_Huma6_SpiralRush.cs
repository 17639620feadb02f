/*
 * A player skill that runs a staged sequence: an opening motion with an effect attached to the
 * right finger, a rush toward the nearest enemy in range or straight ahead, a missile launch with
 * a repeating fourth/fifth motion loop, and a short backward move that applies damage to every
 * unit recorded as hit. Update drives the stages with boolean flags and timestamps, and each stage
 * keeps requesting its animation state until the animator reports it as the next state. PullRush
 * drags nearby enemies along the rush while it runs. PullArea draws enemies in a ring toward the
 * player during the later stages. Both key off m_eState. DamageAfterProcess fills the hit list
 * that KnuckBack consumes, and OnDestroy removes the missile through End.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CPlayerSkill_Huma6_SpiralRush : CPlayerSkill
{
	/// <summary>
	/// Visual position captured when the missile is created; Update reapplies it every frame of the
	/// third-to-fifth stages until the end sequence starts, pinning the player's visual in place.
	/// </summary>
	private Vector3 m_v3StopPosition;

	/// <summary>
	/// Unit indices reported through DamageAfterProcess; IsHitMonster is checked first, so each
	/// index appears once.
	/// </summary>
	private List<int> m_lstHitMonster = new List<int>();

	/// <summary>
	/// Rush heading in radians, derived from 360 minus CalDegree and scaled by pi/180; PullRush
	/// feeds it to Cos and Sin.
	/// </summary>
	private float m_fDirection;

	private float m_fLastAttack = float.MaxValue;

	private float m_fStartTime;

	private float m_fMotionTime1;

	private float m_fMotionTime2;

	private float m_fMotionTime3;

	private float m_fMotionTime4;

	private bool m_bMotion;

	private bool m_bMotion2;

	private bool m_bMotion3;

	private bool m_bMotion4;

	private bool m_bMotion5;

	private bool m_bAttack;

	/// <summary>
	/// Time the rush began; PullRush subtracts the elapsed time from fMissileDelay so pulled units
	/// finish moving together with the player.
	/// </summary>
	private float m_fAttackTime;

	/// <summary>
	/// Rush end point (position plus forward times fAttackInterval), clamped to the map's right
	/// place when its x reaches that point's x; used as the missile target and as the PullRush
	/// reference.
	/// </summary>
	private Vector3 m_v3TargetPosition;

	private int m_iRepeatCount;

	private int m_iMaxRepeatCount;

	private CAnimatorController.e_State m_eState;

	private int m_iMissileIndex;

	/// <summary>
	/// Zero means the end sequence has not started; it is set once, 0.3 seconds ahead, and then
	/// triggers OnDestroy.
	/// </summary>
	private float m_fDestroyTime;

	/// <summary>
	/// Units already given a rush pull, so each receives at most one move trigger.
	/// </summary>
	private List<int> m_lstPullRushTarget = new List<int>();

	public override void Start()
	{
		this.m_bMotion = false;
		this.m_bAttack = false;
		this.m_fStartTime = Time.time;
		// Weapon collision is switched off for the whole skill.
		this.m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
		this.m_eState = CAnimatorController.e_State.Skill6;
		this.m_iMaxRepeatCount = (int)this.m_sSkillLevel.btMotionCount;
	}

	public override void OnDestroy()
	{
		this.End();
		this.CommonOnDestroy();
	}

	public override void Update()
	{
		// Rolling cancels the skill immediately, removing its missile.
		if (this.m_pUnit.pUnitInfo.bRoll)
		{
			this.OnDestroy();
			return;
		}
		if (!this.m_bMotion)
		{
			// The state is requested every frame until the animator lists it as next; only then
			// does the stage count as begun.
			if (this.m_pUnit.GetNextAnimState() == this.m_eState)
			{
				this.m_bMotion = true;
				this.m_fMotionTime1 = Time.time;
				CVisualManager cVisualManager = (CVisualManager)base.Manager(CManager.EManagerID.MI_START_INIT);
				CVisual cVisual = cVisualManager.AddNotUseVisual(this.m_sSkillLevel.strEffect1, false, default(Vector3), default(Quaternion), false);
				if (cVisual != null)
				{
					cVisualManager.Attach(this.m_pUnit.sVisualIndex, cVisual.sVisualIndex, "Bip01 R Finger01");
					cVisualManager.SetParticleScale(cVisual.sVisualIndex, this.m_sSkillLevel.fEffectScale);
					cVisualManager.SetScale(cVisual.sVisualIndex, this.m_sSkillLevel.fEffectScale);
					CTriggerManager cTriggerManager = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
					// Schedules a trigger for the effect visual six seconds from now.
					cTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 6f, 0f, cVisual.sVisualIndex, false));
				}
			}
			else
			{
				this.m_pUnit.SetAnimState((int)this.m_eState, false);
			}
		}
		else if (!this.m_bAttack)
		{
			// Timed from the skill start, not from when the first motion began.
			if (this.m_fStartTime + this.m_sSkillLevel.fMotionDelay < Time.time)
			{
				this.m_bAttack = true;
				CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				// Default aim is fSearchDistance straight ahead. The nearest enemy replaces it
				// only if closer than fSearchDistance plus fPlusRange; with 8 and 2, an enemy at 9
				// is aimed at, one at 11 is not.
				CUnit cUnit = cUnitManager.SearchToNearestEnemy(this.m_pUnit, false, true);
				Vector3 vector = this.m_pUnit.pMove.vPosition + this.m_pUnit.pVisual.pTransform.forward * this.m_sSkillLevel.fSearchDistance;
				if (cUnit != null)
				{
					float fDistance = Vector3.Distance(this.m_pUnit.pMove.vPosition, cUnit.pMove.vPosition);
					if (fDistance < this.m_sSkillLevel.fSearchDistance + this.m_pUnit.pPlayerInfo.fPlusRange)
					{
						vector = cUnit.pMove.vPosition;
						// Non-user targets with the knockback-immune monster skill get a magenta
						// 3D text one unit above them.
						if (cUnit.eUnitType != CUnit.e_UnitType.user && cUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.knuckbackImmune) != null)
						{
							CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
							Vector3 v3Position = cUnit.pMove.vPosition;
							v3Position.y += 1f;
							CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
							cUIManager.Add3DText("Prefabs/UI/UISprite_txt_set", v3Position, cLanguageControl.GetText(30100003), Color.magenta, false);
						}
					}
				}
				vector.y = 0f;
				this.m_pUnit.SetTargetRotation(this.m_pUnit.pMove.vPosition, vector, true);
				this.m_pUnit.pMove.v2UIPosition = Vector2.zero;
				// Recomputed after the rotation so the rush runs along the new facing, over a
				// length of fAttackInterval.
				vector = this.m_pUnit.pMove.vPosition + this.m_pUnit.pVisual.pTransform.forward * this.m_sSkillLevel.fAttackInterval;
				float fDegree = 360f - CDefine.CalDegree(this.m_pUnit.pMove.vPosition.x, this.m_pUnit.pMove.vPosition.z, vector.x, vector.z);
				this.m_fDirection = fDegree * 0.017453292f;
				this.m_fAttackTime = Time.time;
				this.m_v3TargetPosition = vector;
				CMapManager cMapManager = (CMapManager)base.Manager(CManager.EManagerID.MI_MAP_MANAGER);
				Vector3 rightPlace = cMapManager.GetRightPlace();
				if (rightPlace.x <= this.m_v3TargetPosition.x)
				{
					this.m_v3TargetPosition = cMapManager.GetRightPlace();
				}
				CTriggerManager cTriggerManager2 = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				// The player moves to the unclamped point over fMissileDelay seconds; only the
				// missile target uses the clamped position.
				cTriggerManager2.CreateTrigger(new CTriggerMove(Time.time, this.m_sSkillLevel.fMissileDelay, this.m_pUnit.iIndex, this.m_pUnit.pMove.vPosition, vector, true, 0f, false));
			}
		}
		else
		{
			CAnimatorController.e_State animState = this.m_pUnit.GetAnimState();
			CAnimatorController.e_State nextAnimState = this.m_pUnit.GetNextAnimState();
			// m_fMotionTime1 was stamped when the first motion began, so this holds on every later
			// frame.
			if (this.m_fMotionTime1 < Time.time)
			{
				if (!this.m_bMotion2)
				{
					this.m_eState = CAnimatorController.e_State.S_Second6;
					if (nextAnimState == this.m_eState)
					{
						this.m_bMotion2 = true;
						// The third stage waits until the rush move ends: with a start of 10,
						// fMotionDelay 0.5 and fMissileDelay 0.4, that is 10.9.
						this.m_fMotionTime2 = this.m_fStartTime + this.m_sSkillLevel.fMotionDelay + this.m_sSkillLevel.fMissileDelay;
					}
					else
					{
						this.m_pUnit.SetAnimState((int)this.m_eState, false);
					}
				}
				else if (this.m_fMotionTime2 < Time.time)
				{
					this.m_pUnit.SetAnimSpeed(1f);
					if (!this.m_bMotion3)
					{
						this.m_eState = CAnimatorController.e_State.S_Third6;
						if (nextAnimState == this.m_eState)
						{
							this.m_bMotion3 = true;
							this.m_fMotionTime3 = Time.time;
							this.m_iRepeatCount = 0;
							CMissileManager cMissileManager = (CMissileManager)base.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
							stMissileInfo missileInfo = cMissileManager.GetMissileInfo((int)this.m_sSkillLevel.iMissileIndex);
							// An index of 0 means no missile info; the frame ends without creating
							// a missile or capturing the stop position.
							if (missileInfo.iIndex == 0)
							{
								return;
							}
							this.m_iMissileIndex = cMissileManager.CreateMissile(this.m_pUnit, null, this.m_v3TargetPosition, missileInfo.iIndex, missileInfo.strLaunchSound, (int)this.m_sSkillInfo.iIndex, Time.time, string.Empty, default(Vector3), default(Vector3), CUnit.e_UnitType.user, default(Vector3), false, 0);
							CVisualManager cVisualManager = (CVisualManager)base.Manager(CManager.EManagerID.MI_START_INIT);
							this.m_v3StopPosition = cVisualManager.GetPosition(this.m_pUnit.sVisualIndex);
						}
						else
						{
							this.m_pUnit.SetAnimState((int)this.m_eState, false);
						}
					}
					else if (this.m_fMotionTime3 < Time.time)
					{
						if (this.m_fDestroyTime == 0f)
						{
							CVisualManager cVisualManager2 = (CVisualManager)base.Manager(CManager.EManagerID.MI_START_INIT);
							cVisualManager2.SetPosition(this.m_pUnit.sVisualIndex, this.m_v3StopPosition);
						}
						if (!this.m_bMotion4)
						{
							this.m_eState = CAnimatorController.e_State.S_Fourth6;
							if (nextAnimState == this.m_eState)
							{
								this.m_bMotion4 = true;
								this.m_fMotionTime4 = Time.time + this.m_sSkillLevel.fAttackDelay;
							}
							else
							{
								this.m_pUnit.SetAnimState((int)this.m_eState, false);
							}
						}
						else if (this.m_fMotionTime4 < Time.time && !this.m_bMotion5)
						{
							this.m_eState = CAnimatorController.e_State.S_Fifth6;
							if (nextAnimState == this.m_eState)
							{
								this.m_bMotion5 = true;
								// Looping resets the fourth/fifth flags and zeroes both times so
								// the fourth stage restarts next frame. With a maximum of 2 the
								// pair plays three times: counts 0 to 1, 1 to 2, then 2 is not
								// below 2.
								this.m_fMotionTime3 = Time.time + this.m_sSkillLevel.fAttackDelay;
								if (this.m_iRepeatCount < this.m_iMaxRepeatCount)
								{
									this.m_iRepeatCount++;
									this.m_fMotionTime3 = 0f;
									this.m_fMotionTime4 = 0f;
									this.m_bMotion4 = false;
									this.m_bMotion5 = false;
								}
							}
							else
							{
								this.m_pUnit.SetAnimState((int)this.m_eState, false);
							}
						}
					}
				}
			}
			// The end starts once the repeat count reaches the maximum and the animator is neither
			// in nor heading to the third, fourth or fifth state; with a maximum of zero this
			// already passes during the rush.
			if (this.m_iMaxRepeatCount <= this.m_iRepeatCount && animState != CAnimatorController.e_State.S_Third6 && nextAnimState != CAnimatorController.e_State.S_Third6 && animState != CAnimatorController.e_State.S_Fourth6 && nextAnimState != CAnimatorController.e_State.S_Fourth6 && animState != CAnimatorController.e_State.S_Fifth6 && nextAnimState != CAnimatorController.e_State.S_Fifth6 && this.m_fDestroyTime == 0f)
			{
				float fMoveTime = 0.3f;
				this.m_fDestroyTime = Time.time + fMoveTime;
				this.m_eState = CAnimatorController.e_State.S_Second3;
				this.m_pUnit.SetAnimState((int)this.m_eState, false);
				Vector3 pTargetMovePosition = this.m_pUnit.pMove.vPosition + new Vector3(-3f, 0f, 0f);
				CTriggerManager cTriggerManager3 = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				// The pending rush move is removed first so it cannot compete with the 3-unit step
				// along negative x.
				cTriggerManager3.RemoveTrigger(this.m_pUnit.iIndex, typeof(CTriggerMove));
				cTriggerManager3.CreateTrigger(new CTriggerMove(Time.time, fMoveTime, this.m_pUnit.iIndex, pTargetMovePosition, true, 0f, false));
				// Damage for every recorded hit is issued here, once, at the start of the end
				// sequence.
				this.KnuckBack();
			}
		}
		// Both run every frame; each returns early unless m_eState is in its own phase.
		this.PullRush();
		this.PullArea();
		if (this.m_fDestroyTime != 0f && this.m_fDestroyTime < Time.time)
		{
			this.OnDestroy();
		}
	}

	/// <summary>
	/// Removes the missile by the index stored when it was created.
	/// </summary>
	private void End()
	{
		CMissileManager cMissileManager = (CMissileManager)base.Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		cMissileManager.RemoveMissile(this.m_iMissileIndex);
	}

	private void PullRush()
	{
		if (!this.m_bAttack)
		{
			return;
		}
		// Rush pulls stop once the third stage has been requested; PullArea takes over from there.
		if (this.m_eState == CAnimatorController.e_State.S_Third6 || this.m_eState == CAnimatorController.e_State.S_Fourth6 || this.m_eState == CAnimatorController.e_State.S_Fifth6)
		{
			return;
		}
		CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CTriggerManager cTriggerManager = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUnit pOther = null;
		for (int i = 0; i < cUnitManager.lstUnit.Count; i++)
		{
			pOther = cUnitManager.lstUnit[i];
			if (cUnitManager.AttackAble(this.m_pUnit, pOther, true, true, false))
			{
				if (!this.m_lstPullRushTarget.Exists((int value) => pOther.iIndex == value))
				{
					float distance2D = CDefine.GetDistance2D(this.m_pUnit.pMove.vPosition, pOther.pMove.vPosition);
					// Only units within half of fAttackDistance are pulled.
					if (this.m_sSkillLevel.fAttackDistance * 0.5f < distance2D)
					{
						continue;
					}
					if (cUnitManager.PossibleKnockBack(pOther))
					{
						Vector3 vPosition = pOther.pMove.vPosition;
						// Pull length is the unit's distance to the rush end plus half the attack
						// distance, applied along m_fDirection with x reduced by the cosine and z
						// raised by the sine.
						float fPullDistance = Vector3.Distance(vPosition, this.m_v3TargetPosition) + this.m_sSkillLevel.fAttackDistance * 0.5f;
						vPosition.x -= fPullDistance * Mathf.Cos(this.m_fDirection);
						vPosition.z += fPullDistance * Mathf.Sin(this.m_fDirection);
						// Duration is the rush time left: with fMissileDelay 0.4 and 0.1 seconds
						// elapsed, the unit moves over 0.3 seconds.
						cTriggerManager.CreateTrigger(new CTriggerMove(Time.time, this.m_sSkillLevel.fMissileDelay - (Time.time - this.m_fAttackTime), pOther.iIndex, pOther.pMove.vPosition, vPosition, true, 0f, false));
						// Recorded only after a pull; units that cannot be knocked back are
						// checked again each frame.
						this.m_lstPullRushTarget.Add(pOther.iIndex);
					}
				}
			}
		}
	}

	private void PullArea()
	{
		if (this.m_eState != CAnimatorController.e_State.S_Third6 && this.m_eState != CAnimatorController.e_State.S_Fourth6 && this.m_eState != CAnimatorController.e_State.S_Fifth6)
		{
			return;
		}
		CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit cUnit = null;
		for (int i = 0; i < cUnitManager.lstUnit.Count; i++)
		{
			cUnit = cUnitManager.lstUnit[i];
			if (cUnitManager.AttackAble(this.m_pUnit, cUnit, true, true, false))
			{
				float distance2D = CDefine.GetDistance2D(this.m_pUnit.pMove.vPosition, cUnit.pMove.vPosition);
				// Affects a ring: at least half of fAttackDistance away but closer than
				// fSearchDistance.
				if (distance2D >= this.m_sSkillLevel.fAttackDistance * 0.5f)
				{
					if (distance2D < this.m_sSkillLevel.fSearchDistance)
					{
						if (cUnitManager.PossibleKnockBack(cUnit))
						{
							// Slerp by deltaTime moves the unit a frame-rate-scaled fraction of
							// the way toward the player each frame.
							cUnit.pMove.vPosition = Vector3.Slerp(cUnit.pMove.vPosition, this.m_pUnit.pMove.vPosition, Time.deltaTime * 1f);
							// The result is snapped to the nearest NavMesh point within 100 units,
							// and both the transform and the nav stop position are updated to it.
							if (NavMesh.SamplePosition(cUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100f, -1))
							{
								CDefine.v3Temp = CDefine.pNavMeshHit.position;
								cUnit.pVisual.pTransform.position = (cUnit.pMove.vPosition = CDefine.v3Temp);
								cUnit.SetNavStopPosition(cUnit.pVisual.pTransform.position);
							}
						}
					}
				}
			}
		}
	}

	public override bool Shoot(Ray ray)
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
		if (this.m_pOtherUnit == null)
		{
			return;
		}
		// Keeps the hit list free of duplicates so KnuckBack damages each unit once.
		if (!this.IsHitMonster(this.m_pOtherUnit.iIndex))
		{
			this.AddHitMonster(this.m_pOtherUnit.iIndex);
		}
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
	}

	public float GetDirection()
	{
		return this.m_fDirection;
	}

	public float GetLastAttack()
	{
		return this.m_fLastAttack;
	}

	public void AddHitMonster(int iIndex)
	{
		this.m_lstHitMonster.Add(iIndex);
	}

	public bool IsHitMonster(int iIndex)
	{
		for (int i = 0; i < this.m_lstHitMonster.Count; i++)
		{
			if (this.m_lstHitMonster[i] == iIndex)
			{
				return true;
			}
		}
		return false;
	}

	private void KnuckBack()
	{
		CTriggerManager cTriggerManager = (CTriggerManager)base.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		for (int i = 0; i < this.m_lstHitMonster.Count; i++)
		{
			// Each recorded unit gets a skill damage trigger with 0.5 and an after-process trigger
			// carrying the player's current position, both firing immediately.
			cTriggerManager.CreateTrigger(new CTriggerSkillDamage(Time.time, 0f, this.m_pUnit.iIndex, this.m_lstHitMonster[i], (int)this.m_sSkillInfo.iIndex, 0.5f));
			cTriggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0f, this.m_pUnit.iIndex, this.m_lstHitMonster[i], this.m_pUnit.pMove.vPosition, this.m_sSkillInfo, this.m_sSkillLevel, 0f));
		}
	}
}
