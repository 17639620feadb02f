/*
 * Lifts nearby grippable units into the air and lets them fall, holding them motionless while
 * airborne. After a motion delay, a single pass collects the targets, fires a missile ahead of the
 * caster and shakes the camera. From then on, each Update moves every target through a rising
 * phase and then a falling phase, tracked in m_dicSturnUnit. The first landing releases that unit
 * and sets m_bAttack2, so Update ends the skill, and OnDestroy then releases every unit still
 * held.
 */
using System.Collections.Generic;
using UnityEngine;

/* ------------------------------------------------------------------- *
    >>> [[[ 사이온 그립(궁중비기) ]]] <<<
 * ------------------------------------------------------------------- */

public class CPlayerSkill_Hammer6 : CPlayerSkill
{
    #region Class Variables

    private bool m_bAttack2;
    private bool m_bAttack;
    private bool m_bMotion;
    private float m_fAttackTime;
    private float m_fDuration;
    /// <summary>
    /// Grip record per unit index. It holds the working position, a phase flag (0 rising, 1
    /// falling) and the time the phase began, and is removed when the unit lands.
    /// </summary>
    private Dictionary<int, CPlayerSkill_Shura1.cGripInfo> m_dicSturnUnit = new Dictionary<int, CPlayerSkill_Shura1.cGripInfo>();
    private List<CUnit> m_lstTargetUnit = new List<CUnit>();
    /// <summary>
    /// Indices of released units. Sturn skips them, so a landed unit is not gripped again during
    /// this cast.
    /// </summary>
    private List<int> m_lstEndUnit = new List<int>();

    #endregion

    public override void Start()
    {

    }
    public override void OnDestroy()
    {
        SturnOff();
        CommonOnDestroy();
    }
    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bRoll)
        {
            OnDestroy();
            return;
        }

        if (m_bMotion == false)
        {
            m_bMotion = true;
            // Example: fMotionDelay 0.6 at fAnimSpeed 1.5 puts the attack 0.4 s after the first
            // Update.
            m_fAttackTime = Time.time + m_sSkillLevel.fMotionDelay / m_sSkillLevel.fAnimSpeed;
        }
        else
        {
            if (m_bAttack == false && m_fAttackTime <= Time.time)
            {
                m_bAttack = true;

                CUnit pUnit = null;
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                {
                    pUnit = pUnitManager.lstUnit[i];
                    if (pUnit == null)
                        continue;
                    if (pUnit.iIndex == m_pUnit.iIndex)
                        continue;

                    if (pUnitManager.PossibleCyonicGrip(pUnit) == false)
                        continue;

                    // Targets are fixed at this moment; units that become grippable later are not
                    // added.
                    m_lstTargetUnit.Add(pUnit);
                }

                CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sSkillLevel.iMissileIndex);
                // The missile has no target unit and spawns fAttackDistance ahead along the
                // caster's facing.
                pMissileManager.CreateMissile(m_pUnit, null, m_pUnit.pMove.vPosition + (m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fAttackDistance), m_sSkillLevel.iMissileIndex, sMissileInfo.strLaunchSound, m_sSkillInfo.iIndex, Time.time, sMissileInfo.strStartBipPosition);

                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger(new CTriggerShakeCamera(Time.time, 0.0f, 0.3f, 20.0f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight));
                // Vibration plays only on the client whose user owns the caster.
                if (m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                    pTriggerManager.CreateTrigger(new CTriggerVibrate(Time.time, 0.0f, 50));
            }

            // This also runs on the frame that collected the targets, so they already have grip
            // records before the end check below.
            SturnProcess();
        }

        // Set by SturnOff once any unit has landed. The skill also ends when no gripped unit is
        // left alive in the air.
        if (m_bAttack2 || (m_bAttack && AnyUnitGripped() == false))
            OnDestroy();
    }

    private bool AnyUnitGripped()
    {
        // A target counts only if it is alive, has a visual and still has a grip record. If no
        // targets were found, this is false right after the attack and the skill ends that frame.
        for (int i = 0; i < m_lstTargetUnit.Count; i++)
        {
            CUnit pUnit = m_lstTargetUnit[i];
            if (pUnit != null && pUnit.pUnitInfo != null && pUnit.pUnitInfo.bDied == false && pUnit.pVisual != null && m_dicSturnUnit.ContainsKey(pUnit.iIndex))
                return true;
        }
        return false;
    }

    // 사이온 그립
    private void SturnProcess()
    {
        for (int i = 0; i < m_lstTargetUnit.Count; i++)
            Sturn(m_lstTargetUnit[i]);
    }

    private void Sturn(CUnit pUnit)
    {
        if (pUnit == null) return;
        if (pUnit.pUnitInfo == null) return;
        if (pUnit.pUnitInfo.bDied) return;
        if (pUnit.pVisual == null) return;
        if (m_lstEndUnit.Exists(value => pUnit.iIndex == value)) return;

        if (m_dicSturnUnit.ContainsKey(pUnit.iIndex) == false)
        {
            // On first contact the unit's record is created and it is idled; a user-controlled
            // fighter also gets its skill charge updated for hit-state time.
            m_dicSturnUnit.Add(pUnit.iIndex, new CPlayerSkill_Shura1.cGripInfo(pUnit.pMove.vPosition, Time.time, 0));

			pUnit.Idle(true);

			if (pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter)
			{
				pUnit.pPlayerInfo.CalcPercentChargeSkill(pUnit, stSkillInfo.e_InvokeType.hitStateTime, 0.0f);
			}
		}

        pUnit.pUnitInfo.bMotionStop = true;
        pUnit.pUnitInfo.bCyonicGrip = true;
        Vector3 v3Pos = m_dicSturnUnit[pUnit.iIndex].v3NowPos;
        if (m_dicSturnUnit[pUnit.iIndex].sEffect == 0)
        {
            // Rise speed is (2 − seconds since grip) × fAttackInterval per second, reaching zero 2
            // s after the grip. Example: fAttackInterval 3 rises at 6 per second at first and 3
            // per second after 1 s.
            float fCalc = 2.0f - (Time.time - m_dicSturnUnit[pUnit.iIndex].fTime);
            v3Pos.y += fCalc * Time.deltaTime * m_sSkillLevel.fAttackInterval;
            // Height is capped at an absolute y of 2, not relative to the start. Reaching it
            // switches to falling and restarts the phase clock.
            if (v3Pos.y > 2.0f)
            {
                v3Pos.y = 2.0f;
                m_dicSturnUnit[pUnit.iIndex].sEffect = 1;
                m_dicSturnUnit[pUnit.iIndex].fTime = Time.time;
            }
        }
        else
        {
            // Each frame subtracts elapsed × fAttackInterval with no deltaTime, so the drop per
            // frame grows after the peak. Example: 0.5 s after the peak at fAttackInterval 3, one
            // frame drops 1.5.
            float fCalc = Time.time - m_dicSturnUnit[pUnit.iIndex].fTime;
            v3Pos.y -= (fCalc * m_sSkillLevel.fAttackInterval);
            if (v3Pos.y <= 0.0f)
            {
                v3Pos.y = 0.0f;
                // SturnOff reads this unit's record to restore its position, so it must run before
                // Remove.
                SturnOff(pUnit.iIndex);
                m_dicSturnUnit.Remove(pUnit.iIndex);
            }
        }
        if (m_dicSturnUnit.ContainsKey(pUnit.iIndex) == true)
            m_dicSturnUnit[pUnit.iIndex].v3NowPos = v3Pos;
        pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = v3Pos;
    }
    private void SturnOff()
    {
        foreach(int key in m_dicSturnUnit.Keys)
        {
            SturnOff(key);
        }
    }

	private void SturnOff(int iUnitIndex)
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iUnitIndex);
		if (pUnit != null && pUnit.pUnitInfo != null)
		{
			pUnit.pUnitInfo.bMotionStop = false;
			pUnit.pUnitInfo.bCyonicGrip = false;
			// The unit is put back at the record's v3Pos, not at the height where it was released.
			pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = m_dicSturnUnit[iUnitIndex].v3Pos;
			m_lstEndUnit.Add(pUnit.iIndex);
		}

		// Any release sets this flag, even when the manager no longer has the unit, so the skill
		// ends at the next check in Update.
		if (m_bAttack2 == false)
		{
			m_bAttack2 = true;
		}
	}

	public override bool Shoot(Ray ray)
	{
		return (false);
	}

	public override void DamageAfterProcess()
	{
		if (m_pOtherUnit == null)
			return;
	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
	{

	}
}
