/*
 * Applies stored damage later in time. When started, it looks up the attacker and target by index
 * and runs the unit manager's damage process at the target's hit position with the stored
 * BigInteger amount. On an ok or kill result, it plays the missile's explosion effect and sound at
 * that position. If either unit is gone by then, nothing happens.
 */
using UnityEngine;
using ScottGarland;

public class CTriggerAfterDamage : CTrigger
{
    int m_iAttackIndex;
    int m_iTargetIndex;
    int m_iMissileIndex;
    BigInteger m_biDamage = 0;

    public CTriggerAfterDamage(float fStartTime, float fDurationTime, int iAttackIndex, int iTargetIndex, int iMissileIndex, BigInteger biDamage)
        : base(fStartTime, fDurationTime)
    {
        m_iAttackIndex = iAttackIndex;
        m_iTargetIndex = iTargetIndex;
        m_iMissileIndex = iMissileIndex;
        m_biDamage = biDamage;
    }

    public override void Start()
    {
        CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnitAttack = pUnitMgr.GetUnit(m_iAttackIndex);
        if (pUnitAttack == null)
            return;

        CUnit pUnitTarget = pUnitMgr.GetUnit(m_iTargetIndex);
        if (pUnitTarget == null)
            return;

        // The auto-fire state is read from the input singleton when the trigger starts, not when
        // it was created; the missile index is passed so the damage process sees which missile
        // caused the hit.
        CUnitManager.e_DamageResult eDamageResult = pUnitMgr.DamageProcess(pUnitAttack, pUnitTarget, pUnitTarget.GetHitPos(), m_biDamage, false, CCollisionProcess.e_CollisionPart.BODY, 0, 0, m_iMissileIndex, 0, 1f, CSingleton<CInput>.Instance.eAutoFire);
        if (eDamageResult == CUnitManager.e_DamageResult.ok || eDamageResult == CUnitManager.e_DamageResult.kill)
        {
            CUIManager UIMgr = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            CSoundManager SoundMgr = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
            CMissileManager pMissileMgr = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

            stMissileInfo sMissile = pMissileMgr.GetMissileInfo(m_iMissileIndex);

            // Missile info whose iIndex is 0 counts as having no missile, so no explosion effect
            // or sound is played.
            if (sMissile.iIndex != 0)
            {
                UIMgr.AddDamageFX(sMissile.strExplosionFile, pUnitTarget.GetHitPos(), sMissile.fExplosionScale, sMissile.fExplosionTime);
                SoundMgr.Play(sMissile.strExplosionSound);
            }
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
