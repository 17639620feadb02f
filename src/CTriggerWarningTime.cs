/*
 * Shows a warning effect linked to a missile. Start spawns the damage effect and stores the
 * visual's index in the missile's sWarningVisualIndex. It also restarts any TweenScale found in
 * the effect so it runs for the effect duration. OnDestroy sets that index back to 0. If the
 * missile is missing, Start and OnDestroy each stop early.
 */
using UnityEngine;

public class CTriggerWarningTime : CTrigger
{
    private string m_strFX;
    private Vector3 m_v3Position;
    private float m_fScale;
    private float m_fDurationTime;
    private int m_iMissile;
    private bool m_bReplay;
    private bool m_bNoCameraRotation;

    /// <summary>
    /// The missile index and iIndex come first here, unlike CTriggerAddDamageFX; _fDurationTime is
    /// used both as the effect duration and as the tween duration.
    /// </summary>
    public CTriggerWarningTime(int iIndex, int iMissile, float fStartTime, float fDurationTime, string strFX, Vector3 v3Position, float fScale = 0, float _fDurationTime = 0, bool bReplay = false, bool bNoCameraRotation = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iMissile = iMissile;
        m_strFX = strFX;
        m_v3Position = v3Position;
        m_fScale = fScale;
        m_fDurationTime = _fDurationTime;
        m_bReplay = bReplay;
        m_bNoCameraRotation = bNoCameraRotation;
    }

    public override void Start()
    {
        CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

        CMissile pMissile = pMissileManager.GetMissile(m_iMissile);
        if (pMissile == null)
            return;

        CUIManager UIMgr = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisual pVisual = UIMgr.AddDamageFX(m_strFX, m_v3Position, m_fScale, m_fDurationTime, m_bReplay, m_bNoCameraRotation);
        if (pVisual != null)
        {
            pMissile.sWarningVisualIndex = pVisual.sVisualIndex;

            // GetComponentInChildren returns only one TweenScale, checking the effect's own object
            // first, so any other tweens keep their settings.
            TweenScale tween = (TweenScale)pVisual.pGameObject.GetComponentInChildren(typeof(TweenScale));
            if (tween != null)
            {
                tween.duration = m_fDurationTime;
                tween.ResetToBeginning();
                tween.Play(true);
            }
        }
    }
    // Delete

    public override void OnDestroy()
    {
        CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

        CMissile pMissile = pMissileManager.GetMissile(m_iMissile);
        if (pMissile == null)
            return;

        // Cleared so the missile no longer refers to this effect's visual after the trigger ends.
        pMissile.sWarningVisualIndex = 0;
    }

    public override void Update()
    {
    }
}
