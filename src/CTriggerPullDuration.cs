/*
 * Drives repeated pulls over a trigger's lifetime and ends them. CTriggerPullDuration spawns a
 * one-shot pull trigger from its Update, picking the trigger by the caster's unit type.
 * CTriggerPullEnd clears the bPullPosition flag that the pull triggers set on monsters.
 */
using UnityEngine;

public class CTriggerPullDuration : CTrigger
{
    /// <summary>
    /// Accumulates every frame and is reset to 0 each time a user caster spawns a pull.
    /// </summary>
    float m_fUpdateTime;

    float m_fDistance;
    float m_fPullPower;
    Vector3 m_v3TargetPos = Vector3.zero;
    float m_fLimit;
    float m_fDelay;

    public CTriggerPullDuration(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fPullPower, Vector3 v3Target, float fDelay, float fLimit = 1f)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDistance = fDistance;
        m_fPullPower = fPullPower;
        m_v3TargetPos = v3Target;
        m_fDelay = fDelay;
        m_fLimit = fLimit;
    }

    public override void Start()
    { }

    public override void OnDestroy()
    { }

    public override void Update()
    {
        m_fUpdateTime += Time.deltaTime;

        CUnit.e_UnitType eType = CUnit.e_UnitType.user;
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // A missing caster falls back to the user type, so pulls still fire on the delay.
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null) eType = pUnit.eUnitType;

        if (eType == CUnit.e_UnitType.user)
        {
            if (m_fUpdateTime > m_fDelay)
            {
                // Resetting to 0 drops any overshoot: with m_fDelay 0.3 and 0.2-second frames,
                // pulls fire at 0.4 s, 0.8 s and so on.
                m_fUpdateTime = 0f;

                CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                pTriggerManager.CreateTrigger(new CTriggerPullPosition(Time.time, 0f, iIndex, m_fDistance, m_fPullPower, m_v3TargetPos, m_fLimit));
            }
        }
        else
        {
            // For any non-user caster, a pull that moves users is spawned every frame with no
            // delay, and each one moves its targets by one frame's worth.
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            pTriggerManager.CreateTrigger(new CTriggerPullPositionUser(Time.time, 0f, iIndex, m_fDistance, m_fPullPower, m_v3TargetPos, m_fLimit));
        }
    }
}

public class CTriggerPullEnd : CTrigger
{
    public CTriggerPullEnd(float fStartTime, float fDurationTime, int iIndex)
        : base(fStartTime, fDurationTime, iIndex)
    { }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit pTarget = null;
        // Every non-user unit with monster info gets its pull flag cleared, whether or not it was
        // pulled.
        for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
        {
            pTarget = pUnitManager.lstUnit[i];

            if (pTarget == null)
            { continue; }

            if (pTarget.eUnitType == CUnit.e_UnitType.user)
            { continue; }

            if (pTarget.pMonsterInfo == null)
            { continue; }

            pTarget.pMonsterInfo.bPullPosition = false;
        }
    }

    public override void OnDestroy()
    { }

    public override void Update()
    { }
}
