/*
 * Runs the final-shot sequence once when started. It slows every unit's animation to 0.2 for the
 * trigger's duration and keeps user units unbeatable until at least one second after fEndTime. It
 * also calls DelayTriggerAll with that duration and a type list holding this class and
 * CTriggerUnitSlow. It then darkens the background for one second, points the camera at the last
 * hit unit, or the user unit when there is none, and pauses missiles and units around that unit.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CTriggerFinalShoot : CTrigger
{
    float m_fDurationTime;

    public CTriggerFinalShoot(float fStartTime, float fDurationTime)
        : base(fStartTime, fDurationTime)
    {
        m_fDurationTime = fDurationTime;
    }

    public override void Start()
    {
        CTriggerManager pTriggerMgr = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        for (int i = 0; i < pUnitMgr.lstUnit.Count; ++i)
        {
            pTriggerMgr.CreateTrigger(new CTriggerUnitSlow(Time.time, m_fDurationTime, pUnitMgr.lstUnit[i].iIndex, 0.2f));

            // Only raises the unbeatable time and never lowers it; e.g. fEndTime 10 sets it to 11
            // unless it is already 11 or more.
            if (pUnitMgr.lstUnit[i].eUnitType == CUnit.e_UnitType.user && pUnitMgr.lstUnit[i].pUnitInfo.fUnBeatableFinalShot < fEndTime + 1f)
                pUnitMgr.lstUnit[i].pUnitInfo.fUnBeatableFinalShot = fEndTime + 1f;
        }

        List<Type> lstType = new List<Type>();
        lstType.Add(typeof(CTriggerFinalShoot));
        lstType.Add(typeof(CTriggerUnitSlow));
        pTriggerMgr.DelayTriggerAll(m_fDurationTime, lstType);

        CUnit pUnit = pUnitMgr.GetLastHitUnit();
        // With neither a last hit unit nor a user unit, the slows and delay stay in place but the
        // background, camera and pause steps are skipped.
        if (pUnit == null)
        {
            pUnit = pUnitMgr.GetUserUnit();
            if (pUnit == null)
                return;
        }

        float fTime = 1f;
        // The black shader is applied now and reverted fTime seconds later by a second trigger.
        pTriggerMgr.CreateTrigger(new CTriggerBackGroundShaderBlack(Time.time, 0f, "Mobile/BlackScale"));
        pTriggerMgr.CreateTrigger(new CTriggerBackGroundShaderRevert(Time.time + fTime, 0f));

        pTriggerMgr.CreateTrigger(new CTriggerTargetSoldierCamera(Time.time, fTime * 1f, pUnit.iIndex, 1.75f, fTime));

        CMissileManager pMissileMgr = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
        // With fTime at 1, both pauses get 0.5 as their time argument; missiles and units get
        // identical arguments.
        pMissileMgr.ThePause(true, pUnit, pUnit.pMove.vPosition, 99f, fTime - 0.5f, true);
        pUnitMgr.ThePause(true, pUnit, pUnit.pMove.vPosition, 99f, fTime - 0.5f, true);
    }

    // Delete
    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
