/*
 * Queues a named animation on a unit's visual instead of playing it at once. Only the unit-index
 * path exists, and Update does nothing when the unit is not found.
 */
using UnityEngine;

/// <summary>
/// 에니메이션 재생(캐릭터 한정)
/// </summary>
public class CTriggerAnimationPlayQueued : CTrigger
{
    private string m_strAniName = string.Empty;

    public CTriggerAnimationPlayQueued(float fStartTime, float fDurationTime, int iIndex, string strAniName) : base(fStartTime, fDurationTime, iIndex)
    {
        m_strAniName = strAniName;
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

        CUnit pUnit = pUnitManager.GetUnit(iIndex);
        if (pUnit != null)
        {
            // The visual index comes from the unit at call time, not from the trigger.
            pVisualManager.AnimationPlayQueued(pUnit.sVisualIndex, m_strAniName);
        }
    }
}
