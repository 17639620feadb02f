/*
 * Zero-duration trigger that, when started, tells the map manager to move to round m_iNextRound,
 * with 0 as the second argument.
 */
using UnityEngine;

public class CTriggerNextRound : CTrigger
{
    int m_iNextRound;

    public CTriggerNextRound(float fStartTime, int iNextRound)
        : base(fStartTime, 0f)
    {
        m_iNextRound = iNextRound;
    }

    public override void Start()
    {
        CMapManager pMapMgr = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        pMapMgr.NextRound(m_iNextRound, 0f);
    }

    // Delete
    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
