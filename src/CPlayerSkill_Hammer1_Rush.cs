/*
 * A dash-and-return skill. After Skill1's motion delay it enables weapon collision and moves the
 * unit fAttackDistance along x, toward whichever side its aim lies on, through a CTriggerMove
 * lasting fAttackInterval over fAnimSpeed. After fAttackDelay a second CTriggerMove brings it back
 * to its start. The aim is the nearest enemy when within range, otherwise a point ahead. The skill
 * ends when the animation leaves Skill1 after the return starts, when the "GoGo_set" UI is active,
 * on a roll, or on rotation maps when the check below finds no target behind.
 */
using UnityEngine;

public class CPlayerSkill_Hammer1_Rush : CPlayerSkill
{
    private float m_fDirection = 0.0f;
    private float m_fMotionTime1 = 0.0f;
    /// <summary>
    /// Time the dash begins; set when the motion is detected.
    /// </summary>
    private float m_fAttackTime = 0.0f;
    /// <summary>
    /// Duration of the outgoing dash, reused for the return move.
    /// </summary>
    private float m_fDuration = 0.0f;
    private bool m_bMotion = false;
    private bool m_bAttack = false;
    /// <summary>
    /// m_bAttack2 marks that the return move has started; m_fMotionTime1 is when it starts.
    /// </summary>
    private bool m_bAttack2 = false;
    private CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill1;

    private bool m_bHitAfterProcess = false;

    /// <summary>
    /// Dash endpoints; the return move runs from m_v3TargetPosition back to m_v3StartPosition.
    /// </summary>
    private Vector3 m_v3StartPosition = Vector3.zero;
    private Vector3 m_v3TargetPosition = Vector3.zero;

    public CPlayerSkill_Hammer1_Rush()
    {
    }
    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;

        m_eState = CAnimatorController.e_State.Skill1;
    }

    public override void OnDestroy()
    {
        CTriggerManager pTrigger = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        // Removes this unit's CTriggerMove triggers, so ending mid-dash also stops the pending
        // movement.
        pTrigger.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));

        CommonOnDestroy();
    }

    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        if (!m_bMotion)
        {
            CAnimatorController.e_State eState = m_pUnit.GetNextAnimState();

            if (eState == m_eState)
            {
                m_bMotion = true;

                // Example: fMotionDelay 0.5 at fAnimSpeed 1.25 starts the dash 0.4 s after the
                // motion.
                m_fAttackTime = Time.time+ (m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed);
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else
        {
            CMapManager map = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

            if ( ! m_bAttack && m_fAttackTime <= Time.time )
            {
                m_bAttack = true;

                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
                m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);

                CUnitManager pUM = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = pUM.SearchToNearestEnemy(m_pUnit, false, true);

                // Default aim is fSearchDistance straight ahead; an enemy in range replaces it.
                Vector3 v3Target = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);
                
                if ( pUnit != null )
                {
                	float dist = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);

					if ( dist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange )
					{
						// 범위 안에 있다
						v3Target = pUnit.pMove.vPosition;
					}
                }

                float fDist = m_sSkillLevel.fAttackDistance;
                float fVelocity = m_sSkillLevel.fAttackInterval / m_sSkillLevel.fAnimSpeed;

                m_fDuration = fVelocity;

                // Angle from the unit to the aim, flipped as 360 minus CalDegree and stored in the
                // shared CDefine.fTemp.
                CDefine.fTemp = 360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3Target.x, v3Target.z);

                m_v3TargetPosition = Vector3.zero;
                // A point fDist away along that angle. Only which x side it falls on is used
                // below; the point itself is then replaced.
                m_v3TargetPosition.x = -fDist * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.x;
                m_v3TargetPosition.z = fDist * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.z;

                // The dash runs purely along x. For example, a unit at x = 4 with fDist 3 and its
                // aim on the +x side gets a target x of 7, with z unchanged.
                if (m_pUnit.pMove.vPosition.x <= m_v3TargetPosition.x)
                {
                    m_v3TargetPosition = m_pUnit.pMove.vPosition;
                    m_v3TargetPosition.x += fDist;
                }
                else
                {
                    m_v3TargetPosition = m_pUnit.pMove.vPosition;
                    m_v3TargetPosition.x -= fDist;
                }

                // The target is clamped only on the right, at GetRightPlace().x.
                if (map.GetRightPlace().x <= m_v3TargetPosition.x)
                {
                    m_v3TargetPosition.x = map.GetRightPlace().x;
                }

                m_v3TargetPosition.y = 0.0f;

                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3TargetPosition);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;

                m_v3StartPosition = m_pUnit.pMove.vPosition;

                CTriggerManager pTrigger = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                // Outgoing move from the current position to the target over fVelocity seconds,
                // which here is a duration.
                pTrigger.CreateTrigger(new CTriggerMove(Time.time, fVelocity, m_pUnit.iIndex, m_pUnit.pMove.vPosition, m_v3TargetPosition));

                // The return starts fAttackDelay after the dash begins; this delay is not scaled
                // by the animation speed.
                m_fMotionTime1 = Time.time + m_sSkillLevel.fAttackDelay;
            }

            if (m_bAttack && !m_bAttack2 && m_fMotionTime1 <= Time.time)
            {
                m_bAttack2 = true;

                // Weapon collision is set again for the return trip.
                m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, true);
                m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.WEAPON, m_sSkillInfo.iIndex);


                CTriggerManager pTrigger = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

                pTrigger.CreateTrigger(new CTriggerMove(Time.time, m_fDuration, m_pUnit.iIndex, m_v3TargetPosition, m_v3StartPosition));
            }

            bool bGogo = false;

            // Applies only on rotation maps, from 0.4 s before the return until it starts. The
            // skill continues only if some attackable unit is behind the unit relative to the dash
            // direction, otherwise bGogo stays false. Outside that window or on other maps, bGogo
            // is true.
            if (map.sMapInfo.eType == stMapInfo.e_Type.rotation && m_bAttack && !m_bAttack2 && m_fMotionTime1 - 0.4f <= Time.time)
            {
                CUnitManager pUM = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

                for (int i = 0; i < pUM.lstUnit.Count; i++)
                {
                    CUnit pUnit = pUM.lstUnit[i];
                    if (pUnit == null) continue;

                    if ( pUM.AttackAble(m_pUnit, pUnit) )
                    {
                        if (m_v3StartPosition.x <= m_v3TargetPosition.x)
                        {
                            if (pUnit.pMove.vPosition.x < m_pUnit.pMove.vPosition.x)
                            {
                                bGogo = true;
                                break;
                            }
                        }
                        else
                        {
                            if (pUnit.pMove.vPosition.x > m_pUnit.pMove.vPosition.x)
                            {
                                bGogo = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                bGogo = true;
            }


            CUIManager ui = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
            // Ends early while the "GoGo_set" UI is active or when the check above failed.
            bool bEnd = ui.pGamePlayUI.GetActiveUI("GoGo_set") || !bGogo;
                        
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            
            if ((m_bAttack && m_bAttack2 && eState != m_eState) || bEnd)
            {
                // Idle is forced before cleanup so the unit leaves the skill animation.
                m_pUnit.SetAnimState((int)CAnimatorController.e_State.Idle, true);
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
		if (m_pOtherUnit == null)
			return;
    }
    
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f) 
    {
        // m_bHitAfterProcess gates the after-process trigger; it starts false.
        if (!m_bHitAfterProcess) return;

        CTriggerManager triggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		triggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0.0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, m_sSkillInfo, m_sSkillLevel));   		
    }

    public float GetDirection()
    {
        return m_fDirection;
    }
}
