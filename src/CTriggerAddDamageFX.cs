/*
 * Spawns a damage effect when the trigger starts: the UI manager gets the stored effect name,
 * fixed position, scale, effect duration, replay flag and camera-rotation flag in one call.
 * OnDestroy and Update do nothing, so the trigger has no effect after it starts.
 */
using UnityEngine;

public class CTriggerAddDamageFX : CTrigger
{
    private string m_strFX;
    private Vector3 m_v3Position;
    private float m_fScale;
    private float m_fDurationTime;
    private bool m_bReplay;
    private bool m_bNoCameraRotation;

    /// <summary>
    /// fDurationTime sets the base trigger's lifetime, while _fDurationTime is stored separately
    /// and passed to AddDamageFX as the effect's own duration, so the two values can differ.
    /// </summary>
    public CTriggerAddDamageFX(float fStartTime, float fDurationTime, int iIndex, string strFX, Vector3 v3Position, float fScale = 0, float _fDurationTime = 0, bool bReplay = false, bool bNoCameraRotation = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_strFX = strFX;
        m_v3Position = v3Position;
        m_fScale = fScale;
        m_fDurationTime = _fDurationTime;
        m_bReplay = bReplay;
        m_bNoCameraRotation = bNoCameraRotation;
    }

    public override void Start()
    {
        CUIManager UIMgr = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        UIMgr.AddDamageFX(m_strFX, m_v3Position, m_fScale, m_fDurationTime, m_bReplay, m_bNoCameraRotation);
    }
    // Delete

    public override void OnDestroy()
    {

    }

    public override void Update()
    {
    }
}
