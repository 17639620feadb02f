/*
 * Tints a visual through the visual manager at its start time and calls RestoreShader for the same
 * visual in OnDestroy, so the tint lasts exactly as long as the trigger runs.
 */
using UnityEngine;

/// <summary>
/// Tints a visual (hit flash, stun colour) while it runs and restores its shader at the end.
/// </summary>
public class CTriggerChangeShaderColor : CTrigger
{
    string m_strShader;
    string m_strProperty;
    Color m_color;
    /// <summary>
    /// Optional second property and colour; they are passed on exactly as given, whether or not the
    /// caller set them.
    /// </summary>
    string m_strProperty2;
    Color m_color2;

    public CTriggerChangeShaderColor(float fStartTime, float fDurationTime, short sVisualIndex, string strShader, string strProperty, Color color, string strProperty2 = "", Color color2 = default(Color))
        : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_strShader = strShader;
        m_strProperty = strProperty;
        m_color = color;
        m_strProperty2 = strProperty2;
        m_color2 = color2;
    }

    public override void Start()
    {
        // The visual manager is fetched under the MI_START_INIT id, the same id every visual
        // trigger in this document uses.
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.ChangeShaderColor(sVisualIndex, m_strShader, m_strProperty, m_color, m_strProperty2, m_color2);
    }

    /// <summary>
    /// Undoes the tint when the trigger ends by calling RestoreShader for the same visual index
    /// that Start tinted.
    /// </summary>
    public override void OnDestroy()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.RestoreShader(sVisualIndex);
    }
}
