/*
 * Destroys a visual by index through the visual manager when the trigger runs.
 */
using UnityEngine;

/// <summary>
/// 비쥬얼 파괴
/// </summary>
public class CTriggerDestroyVisual : CTrigger
{
    public CTriggerDestroyVisual(float fStartTime, float fDurationTime, short sVisualIndex) : base(fStartTime, fDurationTime, sVisualIndex)
    {
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
        // If the trigger is torn down while bStart is still false, it marks itself started and
        // runs Update once, so the visual is destroyed anyway.
        if (!bStart)
        {
            bStart = true;
            Update();
        }
    }

    public override void Update()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        pVisualManager.DestroyVisual(sVisualIndex);
    }
}
