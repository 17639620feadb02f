using UnityEngine;
using ScottGarland;

/// <summary>
/// Deals a fixed amount of damage from one unit to another at its start time. Direct damage skips
/// the attackable check: it is how a tap reaches a clickable monster, which no hero may target.
/// </summary>
public class CTriggerDirectDamage : CTrigger
{
    int m_iAttackIndex;
    BigInteger m_biDamage;
    Vector3 m_v3Point;

    public CTriggerDirectDamage(float fStartTime, float fDurationTime, int iAttackIndex, int iTargetIndex, BigInteger biDamage, Vector3 v3Point)
        : base(fStartTime, fDurationTime, iTargetIndex)
    {
        m_iAttackIndex = iAttackIndex;
        m_biDamage = biDamage;
        m_v3Point = v3Point;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pAttack = pUnitManager.GetUnit(m_iAttackIndex);
        CUnit pTarget = pUnitManager.GetUnit(iIndex);
        if (pAttack == null || pTarget == null)
            return;

        pUnitManager.DamageProcess(pAttack, pTarget, m_v3Point, m_biDamage, false, CCollisionProcess.e_CollisionPart.BODY, 0f, 0f, 0, 0, 1f,
            CInput.e_AutoFire.none, stMissileInfo.e_damageType.NONE, true);
    }
}
