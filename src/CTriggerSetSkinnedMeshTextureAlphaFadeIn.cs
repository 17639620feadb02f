using UnityEngine;

/// <summary>
/// Fades a visual in: its alpha goes from 0 to 1 over the trigger's duration (at once when the
/// duration is 0).
/// </summary>
public class CTriggerSetSkinnedMeshTextureAlphaFadeIn : CTrigger
{
    string m_strProperty;

    public CTriggerSetSkinnedMeshTextureAlphaFadeIn(float fStartTime, float fDurationTime, short sVisualIndex, string strProperty)
        : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_strProperty = strProperty;
    }

    public override void Update()
    {
        float fDuration = fEndTime - fStartTime;
        float fAlpha = fDuration <= 0f ? 1f : Mathf.Clamp01((Time.time - fStartTime) / fDuration);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.SetSkinnedMeshTextureAlpha(sVisualIndex, m_strProperty, fAlpha);
    }

    public override void OnDestroy()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.SetSkinnedMeshTextureAlpha(sVisualIndex, m_strProperty, 1f);
    }
}
