/*
 * Grows and fades an existing visual over the trigger's life. Start records the visual's base x
 * scale and tint color and works out per-step increments. Update applies one step each time more
 * than 0.1 seconds have passed. OnDestroy puts back the base scale, marks the visual unused and
 * restores its shader.
 */
using UnityEngine;

public class CTriggerScaleFade : CTrigger
{
    short m_sVisualIndex;
    float m_fDurationTime;
    float m_fUpdateScale;
    float m_fSetScale;
    float m_fWaitTime;

    float m_fTimeAlpha;
    float m_fSetAlpha;

    Color m_color = Color.white;
    float m_fBaseScale = 1.0f;

    public CTriggerScaleFade(float fStartTime, float fDurationTime, short sVisualIndex)
        : base(fStartTime, fDurationTime)
    {
        m_sVisualIndex = sVisualIndex;
        m_fDurationTime = fDurationTime;
    }

    public override void Start()
    {
        CVisualManager pVisMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CVisual pVisual = pVisMgr.GetVisual(m_sVisualIndex);
        if (pVisual == null)
            return;

        m_fBaseScale = pVisual.pTransform.localScale.x;
        // Worked example: base 1 and duration 2 give 0.025 per step; about 20 steps of 0.1 seconds
        // add 0.5, so the scale ends near 1.5, half the base more, for any duration.
        m_fUpdateScale = m_fBaseScale / m_fDurationTime * 0.05f;

        m_fSetAlpha = 0.5f;
        // Alpha starts at 0.5 and drops by 0.5 / duration * 0.1 per step, e.g. 0.025 for a
        // duration of 2, reaching about 0 by the end.
        m_fTimeAlpha = 0.5f / m_fDurationTime * 0.1f;

        m_fSetScale = m_fBaseScale;
        m_fWaitTime = Time.time;

        // Only the color's RGB is kept; its alpha is overwritten with m_fSetAlpha on the first
        // step.
        m_color = pVisMgr.GetShaderColor(m_sVisualIndex, "_TintColor");
    }

    public override void OnDestroy()
    {
        CVisualManager pVisMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        if (pVisMgr != null)
        {
            // Restores the scale read in Start.
            pVisMgr.SetScale(m_sVisualIndex, m_fBaseScale);
            pVisMgr.SetUseVisual(m_sVisualIndex, false);
            pVisMgr.RestoreShader(m_sVisualIndex);
        }
    }

    public override void Update()
    {
        // Steps depend on elapsed time rather than on frames, so the fade takes about the same
        // time at any frame rate.
        if (Time.time - m_fWaitTime > 0.1f)
        {
            m_fWaitTime = Time.time;
            m_fSetScale += m_fUpdateScale;
            m_fSetAlpha -= m_fTimeAlpha;
            CVisualManager pVisMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            pVisMgr.SetScale(m_sVisualIndex, m_fSetScale);
            m_color.a = m_fSetAlpha;
            pVisMgr.ChangeShaderColor(m_sVisualIndex, "Mobile/Particles/Additive Culled", "_TintColor", m_color);
        }
    }
}
