using UnityEngine;
using ScottGarland;

/// <summary>
/// Jin's electric attribute: a hit of Jin shocks the target, with the skill's chance, for damage
/// over fAttackDelay seconds worth fAttackAddDamage percent of Jin's attack.
/// </summary>
public class CPlayerSkill_Jin7_Attribute
{
    public static void AttackJinAttribute(CUnit pAttack, CUnit pOther, stSkillInfo sSkillInfo, stSkillLevel sSkillLevel, CUnitManager pUnitManager)
    {
        if (pAttack == null || pOther == null || pOther.pUnitInfo == null || pOther.pUnitInfo.bDied)
            return;
        if (Random.Range(0f, 100f) >= sSkillInfo.fInvokePercent)
            return;

        BigInteger biDamage = pAttack.pUnitInfo.biAttack * (int)(sSkillLevel.fAttackAddDamage * 100f) / 10000;
        if (biDamage <= 0)
            return;

        CTriggerManager pTriggerManager = (CTriggerManager)pUnitManager.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, sSkillLevel.fAttackDelay, pAttack.iIndex, pOther.iIndex,
            biDamage, pOther.GetHitPos(), Color.yellow));
    }
}
