/// <summary>
/// Sets a unit's animator state at its start time.
/// </summary>
public class CTriggerAnimStateChange : CTrigger
{
    int m_iState;
    /// <summary>
    /// Passed along with the state to SetAnimState; it is false unless the caller asks for it.
    /// </summary>
    bool m_bSkillMotion;

    public CTriggerAnimStateChange(float fStartTime, float fDurationTime, int iIndex, int iState, bool bSkillMotion = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iState = iState;
        m_bSkillMotion = bSkillMotion;
    }

    /// <summary>
    /// Runs once at the start time. The state is set only if a unit still exists under iIndex;
    /// otherwise nothing happens.
    /// </summary>
    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
            pUnit.SetAnimState(m_iState, m_bSkillMotion);
    }
}
