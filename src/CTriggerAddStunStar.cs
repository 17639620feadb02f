/// <summary>
/// Puts a stun effect (stars, hearts) over a unit for fTime seconds.
/// </summary>
public class CTriggerAddStunStar : CTrigger
{
    string m_strUI;
    float m_fTime;
    string m_strBip;
    float m_fSpeed;

    public CTriggerAddStunStar(float fStartTime, float fDurationTime, int iIndex, string strUI, float fTime, string strBip = "", float fSpeed = 1f)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_strUI = strUI;
        m_fTime = fTime;
        m_strBip = strBip;
        m_fSpeed = fSpeed;
    }

    /// <summary>
    /// Runs once at the start time and looks the unit up again by iIndex, since the unit may have
    /// gone between scheduling and start.
    /// </summary>
    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        // Skips a missing unit, a unit with no info or a dead unit, so no effect is shown over a
        // dead unit.
        if (pUnit == null || pUnit.pUnitInfo == null || pUnit.pUnitInfo.bDied)
            return;

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        // The effect is anchored at the unit's hit position. m_fTime, m_strBip (empty by default)
        // and m_fSpeed (1 by default) are passed through unchanged.
        pUIManager.AddStunStar(pUnit, m_strUI, pUnit.GetHitPos(), m_fTime, m_strBip, m_fSpeed);
    }
}
