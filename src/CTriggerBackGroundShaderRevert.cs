/*
 * Trigger that reverts the map's background shader once, in Start; Update and OnDestroy are empty.
 */
using UnityEngine;

public class CTriggerBackGroundShaderRevert : CTrigger
{
    public CTriggerBackGroundShaderRevert(float fStartTime, float fDurationTime) : base(fStartTime, fDurationTime)
    {
    }

    public override void Start()
    {
        // The cast assumes this ID resolves to a CMapManager.
        var pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        pMapManager.BackGroundShaderRevert();
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
