/*
 * Sets whether a visual is in use through the visual manager, at the trigger's start time.
 */
using UnityEngine;

/// <summary>
/// 사용 여부
/// </summary>
public class CTriggerSetUseVisual : CTrigger
{
    private bool m_bUse;

    public CTriggerSetUseVisual(float fStartTime, float fDurationTime, short sVisualIndex, bool bUse) : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_bUse = bUse;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
        // When torn down before starting, only a false setting is still applied, by marking the
        // trigger started and running Update; a pending true is dropped.
        if (!bStart)
        {
            if (false == m_bUse)
            {
                bStart = true;
                Update();
            }
        }
    }

    public override void Update()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        pVisualManager.SetUseVisual(sVisualIndex, m_bUse);
    }
}
