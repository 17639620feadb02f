/*
 * Stops a named animation, targeting either an explicit visual index or the visual of a unit
 * looked up by index.
 */
using UnityEngine;

/// <summary>
/// 에니메이션 정지
/// </summary>
public class CTriggerAnimationStop : CTrigger
{
    private short m_sVisualIndex;
    private string m_strAniName = string.Empty;

    /// <summary>
    /// The visual index is optional and defaults to 0, which selects the unit path. It is kept in
    /// this class's own field, while the base receives only the unit index.
    /// </summary>
    public CTriggerAnimationStop(float fStartTime, float fDurationTime, int iIndex, string strAniName, short sVisualIndex = 0) : base(fStartTime, fDurationTime, iIndex)
    {
        m_strAniName = strAniName;
        m_sVisualIndex = sVisualIndex;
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
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        // A nonzero visual index is stopped directly. Otherwise the unit's own visual index is
        // used, and a missing unit is skipped.
        if (m_sVisualIndex != 0)
        {
            pVisualManager.AnimationStop(m_sVisualIndex, m_strAniName);
        }
        else
        {
            CUnit pUnit = pUnitManager.GetUnit(iIndex);
            if (pUnit != null)
            {
                pVisualManager.AnimationStop(pUnit.sVisualIndex, m_strAniName);
            }
        }  
    }
}
