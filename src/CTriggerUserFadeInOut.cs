/*
 * Fades a unit out and back in. Start caches the unit and sets its shader color to white. Update
 * writes the current alpha, then moves it by 0.1 per frame: down toward 0 until 0.1 seconds before
 * fEndTime, and back up toward 1 after that. OnDestroy sets the alpha to 1 and restores the
 * shader.
 */
using UnityEngine;

public class CTriggerUserFadeInOut : CTrigger
{
    /// <summary>
    /// Set only in Start; when null, Update and OnDestroy do nothing, so no shader is restored for
    /// a unit that was not found.
    /// </summary>
    CUnit m_pUnit;
    float m_fAlpha = 1f;

    public CTriggerUserFadeInOut(float fStartTime, float fDurationTime, int iIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public override void Start()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        m_pUnit = pUnitMgr.GetUnit(iIndex);
        if (m_pUnit == null)
            return;

        CVisualManager pVisualMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualMgr.ChangeShaderColor(m_pUnit.pVisual.sVisualIndex, "Mobile/Unlit Culled", "_Color", Color.white);
    }

    // Delete
    public override void OnDestroy()
    {
        if (m_pUnit == null)
            return;

        CVisualManager pVisualMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualMgr.SetSkinnedMeshTextureAlpha(m_pUnit.pVisual.sVisualIndex, "_Color", 1f);
        pVisualMgr.RestoreShader(m_pUnit.pVisual.sVisualIndex);
    }

    public override void Update()
    {
        if (m_pUnit == null)
            return;

        CVisualManager pVisualMgr = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualMgr.SetSkinnedMeshTextureAlpha(m_pUnit.pVisual.sVisualIndex, "_Color", m_fAlpha);

        // Steps are per frame, so at 60 fps alpha goes from 1 to about 0 in roughly 10 frames; the
        // fade-in only gets the last 0.1 seconds plus any frames before the trigger is removed.
        if (fEndTime - 0.1f >= Time.time && m_fAlpha > 0f)
            m_fAlpha -= 0.1f;
        else if (fEndTime - 0.1f < Time.time && m_fAlpha < 1f)
            m_fAlpha += 0.1f;
    }
}
