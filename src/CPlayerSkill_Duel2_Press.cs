/*
 * Starts the Skill3 animation. On the frame the animator reports Skill3 as the next state, it
 * records every attackable unit closer than fSearchDistance plus fPlusRange. After fMotionDelay
 * over fAnimSpeed it schedules a fire time fMissileDelay over an attack speed later. It then drops
 * one missile on each recorded unit's ground position, staggered by 0.1 s, creates an
 * after-process trigger per unit, and ends. The flags m_bMotion, m_bAttack and m_bShoot each flip
 * once, in that order.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Duel2_Press : CPlayerSkill
{
    private bool m_bMotion = false;
    private bool m_bAttack = false;
    private bool m_bShoot = false;
    /// <summary>
    /// Absolute time the volley fires, set when m_bAttack flips.
    /// </summary>
    private float m_fFireTime = 0.0f;
    /// <summary>
    /// Time the motion was detected; the motion delay counts from here.
    /// </summary>
    private float m_fStartTime = 0.0f;

    private Ray m_ray;

    private Vector3 m_v3TargetPosition = Vector3.zero;
    /// <summary>
    /// Targets gathered once when the motion starts; the Exists check keeps each unit in the list
    /// once.
    /// </summary>
    private List<CUnit> m_lstTargetUnit = new List<CUnit>();

    public CPlayerSkill_Duel2_Press()
    {
    }
    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;
        m_bShoot = false;

        m_fStartTime = 0.0f;
        m_fFireTime = 0.0f;
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void Update()
    {
        CAnimatorController.e_State eState = m_pUnit.GetAnimState();
        CAnimatorController.e_State eNextState = m_pUnit.GetNextAnimState();

        if (!m_bMotion)
        {
            // Checks the next state, so this fires while the animator is transitioning into
            // Skill3.
            if (eNextState == CAnimatorController.e_State.Skill3)
            {
                m_bMotion = true;
                m_fStartTime = Time.time;

                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                // Returns before gathering targets, but m_bMotion and m_fStartTime are already
                // set.
                if (pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex).iIndex == 0) return;

				// Facing point ahead of the unit, replaced by the nearest enemy's position when
				// one exists. Here it is used only for rotation.
				m_v3TargetPosition = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);


				CUnitManager pUM = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
				CUnit pUnit = pUM.SearchToNearestEnemy(m_pUnit, false, true);

                if (pUnit != null)
                {
                    CMapManager pMap = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

                    m_v3TargetPosition = pUnit.pMove.vPosition;
                    m_v3TargetPosition.y = 0.0f;

                    m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3TargetPosition);
                    m_pUnit.pMove.v2UIPosition = Vector2.zero;
                }

				CUnit pOtherUnit = null;

				for (int i = 0; i < pUM.lstUnit.Count; i++)
				{
					pOtherUnit = pUM.lstUnit[i];

					if (pUM.AttackAble(m_pUnit, pOtherUnit, true, true))
					{
						float dist = Vector3.Distance(m_pUnit.pMove.vPosition, pOtherUnit.pMove.vPosition);

						// The range is fSearchDistance widened by fPlusRange. For example, 5 + 1
						// takes units closer than 6.
						if (dist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
						{
							// 범위 안에 있다
							if ( ! m_lstTargetUnit.Exists( (value) => { return pOtherUnit == value; }))
							{
								m_lstTargetUnit.Add(pOtherUnit);
							}
						}
					}
				}
            }
            else
            {
                m_pUnit.SetAnimState((int)CAnimatorController.e_State.Skill3, false);
            }
        }
        else
        {
            // Example: fMotionDelay 0.4 at fAnimSpeed 2 starts this phase 0.2 s after the motion.
            if (!m_bAttack && m_fStartTime + (m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed) < Time.time)
            {
                m_bAttack = true;

                float fAttackSpeed = m_sSkillLevel.fAnimSpeed;

                // An animation speed below 1 is replaced by the character's attack speed for the
                // missile delay. For example, fMissileDelay 0.3 at attack speed 1.5 fires 0.2 s
                // later.
                if (fAttackSpeed < 1.0f)
                    fAttackSpeed = m_pUnit.pCharacter.GetAttackSpeed();

                m_fFireTime = Time.time + (m_sSkillLevel.fMissileDelay / fAttackSpeed);
            }

            if (m_bAttack && !m_bShoot && m_fFireTime < Time.time)
            {
                m_bShoot = true;

                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                CTriggerManager pTM = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                if (sInfo.iIndex == 0) return;

                CUnit pOtherUnit = null;
                for (int i = 0; i < m_lstTargetUnit.Count; i++)
                {
					// x and z come from the target; y stays 0, so the missile lands at the
					// target's ground position.
					Vector3 v3Target = Vector3.zero;

                    pOtherUnit = m_lstTargetUnit[i];

					v3Target.x = m_lstTargetUnit[i].pMove.vPosition.x;
					v3Target.z = m_lstTargetUnit[i].pMove.vPosition.z;
					
                    // Each missile launches 0.1 s after the previous one: +0, +0.1 and +0.2 for
                    // three targets.
                    pMissileManager.CreateMissile(m_pUnit, null, v3Target, sInfo.iIndex, sInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + (i * 0.1f), "world_position");
                    
                    // One after-process trigger per target, created at Time.time with the target's
                    // current position.
                    pTM.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0.0f, m_pUnit.iIndex, pOtherUnit.iIndex, pOtherUnit.pMove.vPosition, m_sSkillInfo, m_sSkillLevel));
                }

                // The skill ends after its single volley.
                OnDestroy();
            }
        }
    }

    /// <summary>
    /// Always returns false; firing is driven from Update.
    /// </summary>
    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {        
		if (m_pOtherUnit == null)
			return;
    }
    
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
		if (m_pOtherUnit == null)
			return;
    }
}
