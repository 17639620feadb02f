/*
 * Schedules an immediate rotation for a unit to fire at the unit's current movement end time plus
 * a delay. Update reads pMove.fEndTime and hands a new CTriggerImmediateRotation, carrying the
 * rotation and animation name, to the trigger manager.
 */
using UnityEngine;

/// <summary>
/// 종료 시간에 즉시 회전
/// </summary>
public class CTriggerDelayEndTimeImmediateRotation : CTrigger
{
    private float m_fDelay;
    private Vector3 m_v3Rotation = Vector3.zero;
    private string m_strAniName = string.Empty;

    /// <summary>
    /// Without a delay argument m_fDelay stays 0, so the rotation is timed exactly at fEndTime.
    /// </summary>
    public CTriggerDelayEndTimeImmediateRotation(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation, string strAniName) : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3Rotation = v3Rotation;
        m_strAniName = strAniName;
    }

    public CTriggerDelayEndTimeImmediateRotation(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Rotation, string strAniName, float fDelay) : base(fStartTime, fDurationTime, iIndex)
    {
        m_v3Rotation = v3Rotation;
        m_strAniName = strAniName;

        m_fDelay = fDelay;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
        {
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // The new trigger has zero duration. For example, fEndTime 5.0 with delay 0.3 starts
            // it at 5.3. Each Update call creates another one.
            pTriggerManager.CreateTrigger(new CTriggerImmediateRotation(pUnit.pMove.fEndTime + m_fDelay, 0, pUnit.iIndex, m_v3Rotation, m_strAniName));
        }
    }
}
