using UnityEngine;

/// <summary>
/// Biyun: lasts fAttackDelay seconds; if the team kills an enemy meanwhile, the gauge of skill 102
/// is filled when it ends.
/// </summary>
public class CPlayerSkill_Jin2_Biyun : CPlayerSkill
{
    float m_fEndTime;
    bool m_bKillEnemy;

    public void SetKillEnemy(bool bKill)
    {
        m_bKillEnemy = bKill;
    }

    public override void Start()
    {
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
        StartEffect();
    }

    public override void Update()
    {
        if (m_fEndTime < Time.time)
            OnDestroy();
    }

    public override void OnDestroy()
    {
        if (m_bDestroyed == false && m_bKillEnemy)
            m_pUnit.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.cooltime, 102, 0.0f);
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
