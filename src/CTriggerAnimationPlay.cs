/*
 * Plays a named animation through the visual manager, either on a visual given directly or on the
 * visual of a unit looked up by index. Both managers are fetched through the base Manager lookup
 * on every Update, and the visual manager is the one registered under MI_START_INIT.
 */
using UnityEngine;

/// <summary>
/// 에니메이션 재생
/// </summary>
public class CTriggerAnimationPlay : CTrigger
{
    private string m_strAniName = string.Empty;

    public CTriggerAnimationPlay(float fStartTime, float fDurationTime, int iIndex, string strAniName) : base(fStartTime, fDurationTime, iIndex)
    {
        m_strAniName = strAniName;
    }

    public CTriggerAnimationPlay(float fStartTime, float fDurationTime, short sVisualIndex, string strAniName) : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_strAniName = strAniName;
    }

    public override void Start()
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        // A nonzero visual index takes precedence. Otherwise the unit path is used, and nothing
        // happens if the unit is not found.
        if(sVisualIndex != 0)
        {
            pVisualManager.AnimationPlay(sVisualIndex, m_strAniName);
        }
        else
        {
            CUnit pUnit = pUnitManager.GetUnit(iIndex);
            if (pUnit != null)
            {
                pVisualManager.AnimationPlay(pUnit.sVisualIndex, m_strAniName);
                // Stores the unit's position at the moment the animation is started in
                // v3PreAnimationPosition.
                pUnit.pMove.v3PreAnimationPosition = pUnit.pMove.vPosition;
            }
        }
    }
}
