/*
 * Drives a two-phase charge skill. It first re-requests its animation state each frame until the
 * animator reports it as the next state, then waits a motion delay scaled by animation speed. At
 * that point it enables weapon collision, chooses a destination, turns toward it and starts a move
 * trigger. After a further delay it hands off to a Drive skill, which it creates only if the
 * player lacks skill 423, and then tears itself down. Each unit it hits is recorded once and gets
 * two chained option triggers, and a roll cancels the skill at any point.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlayerSkill_Sparta2_BodyPress : CPlayerSkill
{
	/// <summary>
	/// Time at which the second phase (collision refresh, Drive hand-off, teardown) fires; set when
	/// the charge starts to now plus fAttackDelay.
	/// </summary>
	private float m_fMotionTime;
	/// <summary>
	/// Time at which the charge starts; counted from the moment the animator confirms the skill
	/// state.
	/// </summary>
	private float m_fAttackTime;
	private float m_fDuration;
	private bool m_bMotion;
	private bool m_bAttack;
	/// <summary>
	/// Skill2 for skill index 422, Skill3 for any other index.
	/// </summary>
	private CAnimatorController.e_State m_eState;
	private bool m_bHitAfterProcess;

	public CPlayerSkill_Sparta2_BodyPress()
		: base()
	{
	}

	public override void Start()
	{
		m_bMotion = false;
		m_bAttack = false;

		if (m_sSkillInfo.iIndex == 422)
			m_eState = CAnimatorController.e_State.Skill2;
		else
			m_eState = CAnimatorController.e_State.Skill3;
	}

	public override void OnDestroy()
	{
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		// Removes the move trigger keyed by this unit's index, so a cancelled or finished skill
		// stops the charge movement.
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));

		CommonOnDestroy();
	}

	public override void Update()
	{
		// Rolling cancels the skill in either phase.
		if (m_pUnit.pUnitInfo.bRoll)
		{
			OnDestroy();
			return;
		}

		if (!m_bMotion)
		{
			// Example: fMotionDelay 0.5 and fAnimSpeed 2 put the charge 0.25 seconds after the
			// animator accepts the state.
			if (m_pUnit.GetNextAnimState() == m_eState)
			{
				m_bMotion = true;
				m_fAttackTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
			}
			else
				m_pUnit.SetAnimState((int)m_eState, false);
		}
		else
		{
			CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

			if (!m_bAttack && m_fAttackTime < Time.time)
			{
				m_bAttack = true;

				m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
				m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);

				CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				CUnit pTarget = pUnitManager.SearchToNearestEnemy(m_pUnit, false, true);
				// The default destination is fSearchDistance ahead along the unit's facing.
				Vector3 v3TargetPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance;

				if (pTarget != null)
				{
					float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pTarget.pMove.vPosition);
					// The nearest enemy replaces the default only when it is closer than the
					// search distance plus the player's bonus range. For example, with search 5
					// and bonus 1, an enemy at 5.5 is used.
					if (fDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
						v3TargetPosition = pTarget.pMove.vPosition;
				}

				float fSpeed = m_sSkillLevel.fAttackDistance;
				// The move lasts fAttackInterval divided by animation speed.
				float fTime = m_sSkillLevel.fAttackInterval / m_sSkillLevel.fAnimSpeed;
				m_fDuration = fTime;

				// Writes to the shared static CDefine.fTemp: 360 minus the heading from the unit
				// to the destination on the x/z plane.
				CDefine.fTemp = 360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3TargetPosition.x, v3TargetPosition.z);

				m_v3TargetPosition = v3TargetPosition;

				m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3TargetPosition);

				m_pUnit.pMove.v2UIPosition = Vector2.zero;

				CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
				pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_v3TargetPosition, true));

				// This delay is not scaled by animation speed, unlike the others.
				m_fMotionTime = Time.time + m_sSkillLevel.fAttackDelay;
			}

			// Can run on the same frame as the charge start when fAttackDelay is 0.
			if (m_bAttack && m_fMotionTime <= Time.time )
			{
				m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
				m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);

				// Ensures the player holds at most one Drive skill.
				if (m_pUnit.pPlayerInfo.GetHavePlayerSkill(423) == null)
				{
					CPlayerSkill pSkill = new CPlayerSkill_Sparta3_Drive();
					m_pUnit.pPlayerInfo.AddSkill(pSkill);
					CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
					pSkill.SetData(m_pUnit, pSkillControl.GetSkillInfo(423), pSkillControl.GetSkillLevel(423), pSkillControl.GetEmptyEquipSkill());
					// Shares this skill's manager list so the new skill's Manager lookups resolve.
					pSkill.lstManager = lstManager;

					CPlayerSkill_Sparta3_Drive skill = (CPlayerSkill_Sparta3_Drive)pSkill;
					// Drive treats this value as its loop duration in seconds: 2 for index 422, 5
					// otherwise.
					if( m_sSkillInfo.iIndex == 422)
						skill.SetRepeatCount(2.0f);
					else
						skill.SetRepeatCount(5.0f);
					pSkill.StartEffect();
					pSkill.Start();
				}

				// Also removes the move trigger, so the charge movement ends here if it is still
				// running.
				OnDestroy();
			}			
		}
	}

	public override bool Shoot(Ray ray)
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
		//최근 타겟을 기준으로 타격, 범위내에 대상이 없다면 타격하지 않음.
		if (m_pOtherUnit == null)
			return;
	}

	/// <summary>
	/// Indices of units already hit during this cast.
	/// </summary>
	private List<int> m_lstTargetIndex = new List<int>();

	private Vector3 m_v3TargetPosition;
	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
	{
		//최근 타겟을 기준으로 타격, 범위내에 대상이 없다면 타격하지 않음.
		if (m_pOtherUnit == null)
			return;

		// Each unit receives option triggers once per cast, however many collisions it registers.
		if (!m_lstTargetIndex.Exists((int value) => { return m_pOtherUnit.iIndex == value; }))
		{
			m_lstTargetIndex.Add(m_pOtherUnit.iIndex);

			CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

			// The first option starts now and runs for lstOptionTime[0] with value
			// lstOptionValue[0]. The option lists need at least two entries.
			CTriggerSkillHitAfterOption pTriggerOption1 = new CTriggerSkillHitAfterOption(Time.time, 0, m_pOtherUnit.iIndex, m_pUnit.iIndex, m_sSkillLevel.lstOption[0], m_sSkillLevel.lstOptionTime[0], m_pOtherUnit.pMove.vPosition, m_sSkillLevel.lstOptionValue[0], m_sSkillInfo.iIndex );
			pTriggerManager.CreateTrigger(pTriggerOption1);

			// The second option starts when the first ends and carries value 0.
			CTriggerSkillHitAfterOption pTriggerOption0 = new CTriggerSkillHitAfterOption(Time.time + m_sSkillLevel.lstOptionTime[0], 0, m_pOtherUnit.iIndex, m_pUnit.iIndex, m_sSkillLevel.lstOption[1], m_sSkillLevel.lstOptionTime[1], m_pOtherUnit.pMove.vPosition, 0f, m_sSkillInfo.iIndex);
			pTriggerManager.CreateTrigger(pTriggerOption0);
		}
	}
}
