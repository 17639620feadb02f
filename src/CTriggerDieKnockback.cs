/*
 * Moves a target a short distance when started. After checking both units exist and that the unit
 * manager allows knockback, it computes a point offset from the target by 2 units (10 when heavy).
 * The direction comes from CDefine.CalDegree of the two units' x/z positions. That point is given
 * to a new 0.4-second move trigger.
 */
using UnityEngine;

public class CTriggerDieKnockback : CTrigger
{
    int m_iTargetIndex;
    bool m_bHeavy;

    public CTriggerDieKnockback(float fStartTime, float fDurationTime, int iIndex, int iTargetIndex, bool heavy = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iTargetIndex = iTargetIndex;
        m_bHeavy = heavy;
    }

    public override void Start()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitMgr.GetUnit(iIndex);
        if (pUnit == null)
            return;

        CUnit pTarget = pUnitMgr.GetUnit(m_iTargetIndex);
        if (pTarget == null)
            return;

        // A non-user target whose fSpeedMS is 0 is never moved.
        if(pTarget.eUnitType != CUnit.e_UnitType.user && pTarget.pMonsterInfo.fSpeedMS == 0)
            return;

        if (pUnitMgr.PossibleKnockBack(pTarget) == false)
            return;

        CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

        Vector3 pUnitPoint = pUnit.pMove.vPosition;

        // The angle is taken as 360 minus CalDegree, then x subtracts and z adds the scaled cos
        // and sin of it; y of the destination stays the target's current y.
        float Angle = 360 - CDefine.CalDegree(pUnitPoint.x, pUnitPoint.z, pTarget.pMove.vPosition.x, pTarget.pMove.vPosition.z);
        float Radian = Angle * Mathf.Deg2Rad;

        Vector3 v3Pos = pTarget.pMove.vPosition;
        float fPower = 2f;

        if (m_bHeavy)
            fPower = 10f;

        v3Pos.x = pTarget.pMove.vPosition.x - fPower * Mathf.Cos(Radian);
        v3Pos.z = pTarget.pMove.vPosition.z + fPower * Mathf.Sin(Radian);

        // The move starts now and lasts 0.4 seconds, so the push happens over that time rather
        // than instantly.
        pTriggerMgr.CreateTrigger(new CTriggerMove(Time.time, 0.4f, pTarget.iIndex, v3Pos));
    }

    // Delete
    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
