using UnityEngine;

/// <summary>
/// Vengeance of God: for fAttackDelay seconds the next btMissileCount shots of the caster are
/// power shots with the skill's missile; the skill ends when they are spent or the time is up.
/// </summary>
public class CPlayerSkill_Freyja2_VengeanceOfGod : CPlayerSkill
{
    int m_iMissileCount;
    float m_fEndTime;

    public override void Start()
    {
        m_iMissileCount = m_sSkillLevel.btMissileCount > 0 ? m_sSkillLevel.btMissileCount : 1;
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
        StartEffect();
    }

    public int GetMissileCount()
    {
        return m_iMissileCount;
    }

    public override bool Shoot(Ray ray)
    {
        if (m_iMissileCount <= 0)
            return false;

        ShootNormalMissile(ray);
        --m_iMissileCount;
        return true;
    }

    public override void Update()
    {
        if (m_iMissileCount <= 0 || (m_sSkillLevel.fAttackDelay > 0f && m_fEndTime < Time.time))
            OnDestroy();
    }

    public override void OnDestroy()
    {
        CommonOnDestroy();
    }

    public override void DamageAfterProcess()
    {
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
    }
}
