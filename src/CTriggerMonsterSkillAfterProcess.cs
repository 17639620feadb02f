/*
 * Runs after a monster skill to decide whether protective skills should be ended. User units are
 * skipped. Otherwise, it reads the finished skill's btSuperArmor type and scans the unit's live
 * monster skills to see which of six protective types are still active. For most types, the unit's
 * superArmor skill is ended only when none of the six are active. The skill of the same type is
 * ended only when no live skill of that type remains. A skill is ended only if its
 * bStartProcessSuperArmor flag is set.
 */
using UnityEngine;

public class CTriggerMonsterSkillAfterProcess : CTrigger
{
    int m_iSkillIndex;

    public CTriggerMonsterSkillAfterProcess(float fStartTime, float fDurationTime, int iIndex, int iSkillIndex)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iSkillIndex = iSkillIndex;
    }

    public override void Start()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitMgr.GetUnit(iIndex);
        if (pUnit == null)
            return;

        // User units are left unchanged.
        if (pUnit.eUnitType == CUnit.e_UnitType.user)
            return;

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        // The finished skill's btSuperArmor value selects the case in the switch below.
        stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(m_iSkillIndex);
        
        // Each flag becomes true when any live monster skill on the unit has that type.
        bool bSuperArmor = false;
        bool bImmune = false;
        bool bStunImmune = false;
        bool bUnbeatable = false;
        bool bSkillImmune = false;
        bool bStatusImmune = false;

        CMonsterSkill pMonsterSkill = null;
        for (int i = 0; i < pUnit.pMonsterInfo.lstMonsterSkill.Count; ++i)
        {
            pMonsterSkill = pUnit.pMonsterInfo.lstMonsterSkill[i];
            // Null and destroyed skills are ignored, so an ended skill no longer keeps its type
            // active.
            if (pMonsterSkill != null && pMonsterSkill.bDestroyed == false)
            {
                switch (pMonsterSkill.sMonsterSkill.btSuperArmor)
                {
                    case ((int)stMonsterSkill.e_Type.superArmor):
                        bSuperArmor = true;
                        break;
                    case ((int)stMonsterSkill.e_Type.optionImmune):
                        bImmune = true;
                        break;
                    case ((int)stMonsterSkill.e_Type.stunOptionImmune):
                        bStunImmune = true;
                        break;
                    case ((int)stMonsterSkill.e_Type.unbeatableOn):
                        bUnbeatable = true;
                        break;
                    case ((int)stMonsterSkill.e_Type.skillImuneOptionImmune):
                        bSkillImmune = true;
                        break;
                    case ((int)stMonsterSkill.e_Type.statusImmune):
                        bStatusImmune = true;
                        break;
                }
            }
        }

        // A btSuperArmor value matching none of the cases ends nothing.
        switch (sMonsterSkill.btSuperArmor)
        {
            case ((int)stMonsterSkill.e_Type.superArmor):
                // This same check appears in every case: the superArmor skill survives if any
                // protective type is still active, e.g. a live stunOptionImmune skill keeps it.
                if (bSuperArmor == false && bImmune == false && bStunImmune == false && bUnbeatable == false && bSkillImmune == false && bStatusImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmor);
                    // A skill without bStartProcessSuperArmor is left running even when all
                    // conditions hold.
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                break;
            case ((int)stMonsterSkill.e_Type.optionImmune):
                if (bSuperArmor == false && bImmune == false && bStunImmune == false && bUnbeatable == false && bSkillImmune == false && bStatusImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmor);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                // Uses only this type's own flag, so it can end even when other protective types
                // are still active.
                if (bImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.optionImmune);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                break;
            case ((int)stMonsterSkill.e_Type.stunOptionImmune):
                if (bSuperArmor == false && bImmune == false && bStunImmune == false && bUnbeatable == false && bSkillImmune == false && bStatusImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmor);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                if (bStunImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.stunOptionImmune);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                break;
            case ((int)stMonsterSkill.e_Type.unbeatableOn):
                if (bSuperArmor == false && bImmune == false && bStunImmune == false && bUnbeatable == false && bSkillImmune == false && bStatusImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmor);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                // Ending unbeatable also ends the unbeatableMarkOn skill, under the same flag
                // condition.
                if (bUnbeatable == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableOn);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();

                    // unbeatableMarkOn is not one of the six scanned types; it is ended whenever
                    // no live unbeatableOn skill remains.
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableMarkOn);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                break;
            case ((int)stMonsterSkill.e_Type.skillImuneOptionImmune):
                if (bSuperArmor == false && bImmune == false && bStunImmune == false && bUnbeatable == false && bSkillImmune == false && bStatusImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmor);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                if (bSkillImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.skillImuneOptionImmune);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                break;
            // statusImmune has no same-type removal; only the shared superArmor check takes
            // effect.
            case ((int)stMonsterSkill.e_Type.statusImmune):
                if (bSuperArmor == false && bImmune == false && bStunImmune == false && bUnbeatable == false && bSkillImmune == false && bStatusImmune == false)
                {
                    pMonsterSkill = pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.superArmor);
                    if (pMonsterSkill != null && pMonsterSkill.bStartProcessSuperArmor == true)
                        pMonsterSkill.OnDestroy();
                }
                if (bStatusImmune == false)
                {
                    /// 現在未使用　現状不明
                }
                break;
        }
    }

    // Delete
    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
