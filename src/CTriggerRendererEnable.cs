/*
 * Enables or disables rendering of a visual through the visual manager, either for the whole
 * visual or through the overload that takes a bip name.
 */
using UnityEngine;

/// <summary>
/// 랜더 활성화
/// </summary>
public class CTriggerRendererEnable : CTrigger
{
    private bool m_bRender;
    private string m_strBip = string.Empty;

    public CTriggerRendererEnable(float fStartTime, float fDurationTime, short sVisualIndex, bool bRender, string strBip = "") : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_bRender = bRender;
        m_strBip = strBip;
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

        // A null or empty bip name selects the whole-visual overload.
        if (string.IsNullOrEmpty(m_strBip))
            pVisualManager.RendererEnable(sVisualIndex, m_bRender);
        else
            pVisualManager.RendererEnable(sVisualIndex, m_strBip, m_bRender);
    }
}
