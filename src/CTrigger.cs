using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 트리거: a timed effect. CTriggerManager starts it once fStartTime has passed (Start, then
/// Update every frame) and ends it once fEndTime has passed (OnDestroy). It acts on the unit of
/// iIndex or on the visual of sVisualIndex.
/// </summary>
public class CTrigger
{
    public float fStartTime;
    public float fEndTime;
    public int iIndex;
    public short sVisualIndex;
    public bool bStart;
    public int iTriggerIndex;
    public List<CManager> lstManager;

    public CTrigger(float fStartTime, float fDurationTime)
    {
        this.fStartTime = fStartTime;
        this.fEndTime = fStartTime + fDurationTime;
    }

    public CTrigger(float fStartTime, float fDurationTime, int iIndex)
        : this(fStartTime, fDurationTime)
    {
        this.iIndex = iIndex;
    }

    public CTrigger(float fStartTime, float fDurationTime, short sVisualIndex)
        : this(fStartTime, fDurationTime)
    {
        this.sVisualIndex = sVisualIndex;
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnDestroy()
    {
    }

    /// <summary>
    /// The manager of the given ID from the shared list (indexed by the ID), or null.
    /// </summary>
    public CManager Manager(CManager.EManagerID eManagerID)
    {
        if (lstManager == null || (int)eManagerID >= lstManager.Count)
            return null;

        return lstManager[(int)eManagerID];
    }
}
