/*
 * Pauses a missile for the trigger's lifetime. Start sets bThePause on the missile found by the
 * trigger's index, and OnDestroy clears it.
 */
using UnityEngine;

public class CTriggerThePauseMissile : CTrigger
{
    public CTriggerThePauseMissile(float fStartTime, float fDurationTime, int iIndex) : base(fStartTime, fDurationTime, iIndex)
    {
    }

    public override void Start()
    {
        CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
        CMissile pMissile = pMissileManager.GetMissile(iIndex);

        // 예외처리
        if (pMissile == null)
            return;

        pMissile.bThePause = true;
    }

    public override void OnDestroy()
    {
        // The missile is looked up again here. If it no longer exists, there is nothing to clear
        // and the method returns.
        CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
        CMissile pMissile = pMissileManager.GetMissile(iIndex);

        // 예외처리
        if (pMissile == null)
            return;

        pMissile.bThePause = false;
    }

    public override void Update()
    {
    }
}
