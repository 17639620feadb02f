/*
 * Turns particle playback of a visual on or off through the visual manager.
 */
using UnityEngine;

/// <summary>
/// 파티클 여부
/// </summary>
public class CTriggerParticleEnable : CTrigger
{
    private bool m_bRender;

    public CTriggerParticleEnable(float fStartTime, float fDurationTime, short sVisualIndex, bool bRender) : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_bRender = bRender;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
        // When torn down before starting, only a disable is still applied, by marking the trigger
        // started and running Update; a pending enable is dropped.
        if (!bStart)
        {
            if (false == m_bRender)
            {
                bStart = true;
                Update();
            }
        }
    }

    public override void Update()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        pVisualManager.SetParticleEnable(sVisualIndex, m_bRender);
    }
}
