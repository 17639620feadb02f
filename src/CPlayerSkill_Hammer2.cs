/*
 * Hides the weapon renderer for the cast and shows it again in OnDestroy. After Skill2's motion
 * delay, the unit turns toward the nearest enemy in range or a point ahead. It then picks up to
 * three target points from attackable units within fAttackDistance: the nearest, the farthest, and
 * the one closest to the group's mean position. Missing points are filled with spots 2, 3 and 4
 * units ahead. btMissileCount missiles plus iAfterMissile follow-up missiles are then fired 0.05 s
 * apart. The skill ends when the animation leaves Skill2 after firing, or on a roll.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerSkill_Hammer2 : CPlayerSkill
{
    private float m_fDirection = 0.0f;
    private float m_fMotionTime1 = 0.0f;
    /// <summary>
    /// Time the attack fires, counted from motion detection using fMotionDelay over fAnimSpeed.
    /// </summary>
    private float m_fAttackTime = 0.0f;
    private float m_fDuration = 0.0f;

    private bool m_bMotion = false;
    private bool m_bAttack = false;
    private bool m_bAttack2 = false;

    private CAnimatorController.e_State m_eState = CAnimatorController.e_State.Skill2;

    private bool m_bHitAfterProcess = false;

    private Vector3 m_v3StartPosition = Vector3.zero;
    private Vector3 m_v3TargetPosition = Vector3.zero;

    public CPlayerSkill_Hammer2()
    {
    }
    public override void Start()
    {
        m_bMotion = false;
        m_bAttack = false;

        m_eState = CAnimatorController.e_State.Skill2;
        
        // Weapon renderer hidden while the skill runs; OnDestroy turns it back on after the common
        // cleanup.
        CVisualManager pVM = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        pVM.RendererEnable(m_pUnit.sVisualIndex, "weapon", false);
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();

        CVisualManager pVM = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        pVM.RendererEnable(m_pUnit.sVisualIndex, "weapon", true);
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

                // Example: fMotionDelay 0.3 at fAnimSpeed 1.5 fires 0.2 s after the motion.
                m_fAttackTime = Time.time+ (m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed);
            }
            else
            {
                m_pUnit.SetAnimState((int)m_eState, false);
            }
        }
        else
        {
            if (!m_bAttack && m_fAttackTime <= Time.time)
            {
                m_bAttack = true;

                CUnitManager pUM = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                CUnit pUnit = pUM.SearchToNearestEnemy(m_pUnit, false, true);

                // Default facing point is fSearchDistance ahead; an enemy in range replaces it.
                Vector3 v3Target = m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance);

                if (pUnit != null)
                {
                    float dist = Vector3.Distance(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);

					if (dist < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange)
					{
						// 범위 안에 있다
						v3Target = pUnit.pMove.vPosition;
					}					
                }

				v3Target.y = 0.0f;
				
                m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, v3Target);
                m_pUnit.pMove.v2UIPosition = Vector2.zero;


                float fDist = m_sSkillLevel.fAttackDistance;
                float fVelocity = m_sSkillLevel.fAttackInterval / m_sSkillLevel.fAnimSpeed;

                m_fDuration = fVelocity;

                CDefine.fTemp = 360.0f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, v3Target.x, v3Target.z);

                m_v3TargetPosition = Vector3.zero;
                m_v3TargetPosition.x = -fDist * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.x;
                m_v3TargetPosition.z = fDist * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.z;

                CMapManager map = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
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

                CUnit pOther = null;


				// mindis starts at 99999 so the first unit in range becomes nearest. maxdis starts
				// at 0, so any unit at a positive distance can become farthest.
				float mindis = 99999.0f;
                CUnit pMinUnit = null;
                
                
				float maxdis = 0.0f;
                CUnit pMaxUnit = null;
                
                
                Vector3 v3Mid = Vector3.zero;
                int     iCheckCnt = 0;
		        for (int i = 0; i < pUM.lstUnit.Count; i++)
		        {
		            pOther = pUM.lstUnit[i];

		            if ( pUM.AttackAble(m_pUnit, pOther) )
		            {
		                float fDist1 = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pOther.pMove.vPosition);
		                if (fDist1 <= m_sSkillLevel.fAttackDistance)
		                {
                            if (fDist1 < mindis)
                            {
                                mindis = fDist1;
                                pMinUnit = pOther;
                            }

                            if (fDist1 > maxdis)
                            {
                                maxdis = fDist1;
                                pMaxUnit = pOther;
                            }
                            
                            // Positions are summed here and divided by the count below to get the
                            // mean. For example, units at x = 2 and x = 6 give v3Mid x = 4.
                            v3Mid += pOther.pMove.vPosition;
                            iCheckCnt += 1;
		                }
		            }
		        }
                
                v3Mid /= iCheckCnt;
                
                CUnit pSecondUnit = null;
                mindis = 99999.0f;

		        // Second pass picks the unit nearest that mean, limited to fAttackDistance from
		        // the mean.
		        for (int i = 0; i < pUM.lstUnit.Count; i++)
		        {
		            pOther = pUM.lstUnit[i];

		            if ( pUM.AttackAble(m_pUnit, pOther) )
		            {
		                float fDist1 = CDefine.GetDistance2D(v3Mid, pOther.pMove.vPosition);
		                if (fDist1 <= m_sSkillLevel.fAttackDistance)
		                {
                            if (fDist1 < mindis)
                            {
                                mindis = fDist1;
                                pSecondUnit = pOther;
                            }
		                }
		            }
		        }
        
		        
		        

                // The same unit can fill several slots. A lone unit in range is nearest, farthest
                // and central at once, giving three points at its position.
                List<Vector3> lstTarget = new List<Vector3>();

                if (pMinUnit != null)
                        lstTarget.Add(pMinUnit.pMove.vPosition);

				if (pMaxUnit != null)
                        lstTarget.Add(pMaxUnit.pMove.vPosition);

                if (pSecondUnit != null)
                        lstTarget.Add(pSecondUnit.pMove.vPosition);

                // Pads the list to three points along the facing direction, using only the offsets
                // not yet taken by units.
                if (lstTarget.Count == 0)
                {    
                    lstTarget.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 2.0f));
                    lstTarget.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 3.0f));
                    lstTarget.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 4.0f));
                }
                else if (lstTarget.Count == 1)
                {
                    lstTarget.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 2.0f));
                    lstTarget.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 3.0f));
                }
                else if (lstTarget.Count == 2)
                {
                    lstTarget.Add(m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * 3.0f));
                }
                
                
                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                
                
                // The first btMissileCount missiles use iMissileIndex, later ones iMissileIndex2;
                // target i is taken by index. For example, btMissileCount 2 and iAfterMissile 1
                // fire at +0 and +0.05 with the first index, and at +0.1 with the second. Launch
                // sound and bip position come from the first missile's info.
                for (int i = 0; i < m_sSkillLevel.btMissileCount + m_sSkillLevel.iAfterMissile; i++)
                {
                    if (i < m_sSkillLevel.btMissileCount)
                    pMissileManager.CreateMissile(m_pUnit, null, lstTarget[i], m_sSkillLevel.iMissileIndex, sInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + (i * 0.05f), sInfo.strStartBipPosition);
                    else
                     pMissileManager.CreateMissile(m_pUnit, null, lstTarget[i], m_sSkillLevel.iMissileIndex2, sInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time + (i * 0.05f), sInfo.strStartBipPosition);   
                }
            }

            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // Ends once the animation leaves Skill2 after firing.
            if (m_bAttack)
            {
                if (eState != m_eState)
                {
                    OnDestroy();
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
		if (m_pOtherUnit == null)
			return;
    }
    
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f) 
    {
        // Same gate as the other hammer skill: m_bHitAfterProcess starts false.
        if (!m_bHitAfterProcess) return;

        CTriggerManager triggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		triggerManager.CreateTrigger(new CTriggerSkillAfterProcess(Time.time, 0.0f, m_pUnit.iIndex, m_pOtherUnit.iIndex, v3Point, m_sSkillInfo, m_sSkillLevel));   		
    }

    public float GetDirection()
    {
        return m_fDirection;
    }
}
