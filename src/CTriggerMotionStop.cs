/*
 * Puts a unit into a motion-stop state for the trigger's lifetime. Start sets bMotionStop. For
 * units that are neither user nor pet, Start also clears the monster's don't-move skills.
 * OnDestroy clears the flag again. For those same units it re-creates each backed-up monster skill
 * through the AI manager, then empties the backup list. When the frozen flag is set, throwStone
 * and rushEndDisappear skills are not re-created.
 */
using UnityEngine;

public class CTriggerMotionStop : CTrigger
{
    bool m_bFrezee;

    public CTriggerMotionStop(float fStartTime, float fDurationTime, int iIndex, bool bFrezee) : base(fStartTime, fDurationTime, iIndex)
    {
        m_bFrezee = bFrezee;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        if (pUnit.pUnitInfo == null)
            return;

        pUnit.pUnitInfo.bMotionStop = true;

        if (pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.eUnitType != CUnit.e_UnitType.Pet)
            pUnit.pMonsterInfo.ClearDontMoveSkill();
    }

    public override void OnDestroy()
    {
        // The card control turns each backed-up entry into a skill record, so its type can be
        // checked against the frozen filter.
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex);

        // 예외처리
        if (pUnit == null)
            return;

        if (pUnit.pUnitInfo == null)
            return;

        pUnit.pUnitInfo.bMotionStop = false;

        if (pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.eUnitType != CUnit.e_UnitType.Pet)
        {
            CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);

            for (int i = 0; i < pUnit.pMonsterInfo.lstMonsterSkillBackup.Count; ++i)
            {
                stMonsterSkill monsterSkill = pCardControl.GetMonsterSkill(pUnit.pMonsterInfo.lstMonsterSkillBackup[i]);

                // Skills filtered out here are still removed from the backup list below, so they
                // are dropped rather than postponed.
                if (m_bFrezee && (monsterSkill.eType == stMonsterSkill.e_Type.throwStone || monsterSkill.eType == stMonsterSkill.e_Type.rushEndDisappear))
                    continue;

                pAIManager.CreateMonsterSkill(pUnit, pUnit.pMonsterInfo.lstMonsterSkillBackup[i]);
            }

            // Clearing the list after the loop means these entries are not re-created again.
            pUnit.pMonsterInfo.lstMonsterSkillBackup.Clear();
        }
    }

    public override void Update()
    {
    }
}
