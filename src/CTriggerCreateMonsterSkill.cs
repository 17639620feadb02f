/// <summary>
/// Starts a monster skill (by index or by kind) on a unit at its start time.
/// </summary>
public class CTriggerCreateMonsterSkill : CTrigger
{
    int m_iSkillIndex;
    stMonsterSkill.e_Type m_eType;
    /// <summary>
    /// Chooses the overload used in Start. It is true only when the trigger is built by skill kind,
    /// and then m_iSkillIndex stays 0; otherwise m_eType keeps its default value.
    /// </summary>
    bool m_bByType;
    bool m_bActive;
    bool m_bCheckDie;

    /// <summary>
    /// By-index form: m_bByType stays false, so Start calls the index overload.
    /// </summary>
    public CTriggerCreateMonsterSkill(float fStartTime, float fDurationTime, int iIndex, int iSkillIndex, bool bActive, bool bCheckDie)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iSkillIndex = iSkillIndex;
        m_bActive = bActive;
        m_bCheckDie = bCheckDie;
    }

    public CTriggerCreateMonsterSkill(float fStartTime, float fDurationTime, int iIndex, stMonsterSkill.e_Type eType, bool bActive, bool bCheckDie)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_eType = eType;
        m_bByType = true;
        m_bActive = bActive;
        m_bCheckDie = bCheckDie;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        // A missing unit ends the work here, and no skill is created.
        if (pUnit == null)
            return;

        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        // Both overloads get the same active and check-die flags and a last argument of true.
        if (m_bByType)
            pAIManager.CreateMonsterSkill(pUnit, m_eType, m_bActive, m_bCheckDie, true);
        else
            pAIManager.CreateMonsterSkill(pUnit, m_iSkillIndex, m_bActive, m_bCheckDie, true);
    }
}
