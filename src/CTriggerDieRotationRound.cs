/*
 * Zero-length trigger that, when started, calls the map manager's NextRotationRound with -2, 0 and
 * false.
 */
using UnityEngine;

public class CTriggerDieRotationRound : CTrigger
{
    public CTriggerDieRotationRound(float fStartTime)
        : base(fStartTime, 0f)
    {
    }

    public override void Start()
    {
        CMapManager pMapMgr = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        pMapMgr.NextRotationRound(-2, 0f, false);
    }

    // Delete
    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
