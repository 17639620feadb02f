using UnityEngine;

/// <summary>
/// Magic shield: for fAttackDelay seconds the team's hits are absorbed, at most btAttackCount of
/// them; the skill ends when it has absorbed them all or the time is up.
/// </summary>
public class CPlayerSkill_Irene7_MagicShield : CPlayerSkill
{
    float m_fEndTime;
    int m_iCount;

    public override void Start()
    {
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
        m_iCount = 0;
        StartEffect();
    }

    /// <summary>
    /// Absorbs a hit on pOther; false once the shield is used up.
    /// </summary>
    public bool AddCount(CUnit pOther)
    {
        if (m_bDestroyed || m_iCount >= m_sSkillLevel.btAttackCount)
            return false;

        ++m_iCount;
        if (string.IsNullOrEmpty(m_sSkillLevel.strEffect1) == false)
        {
            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, pOther.GetHitPos(), 1f, 1f, false, false);
        }
        return true;
    }

    public override void Update()
    {
        if (m_fEndTime < Time.time || m_iCount >= m_sSkillLevel.btAttackCount)
            OnDestroy();
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
    }
}
