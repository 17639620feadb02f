using UnityEngine;

/// <summary>
/// Jin's roll: the caster cannot be hit until the end time set when the roll starts.
/// </summary>
public class CPlayerSkill_Jin7_Roll : CPlayerSkill
{
    float m_fEndTime;

    public void SetEndTime(float fTime)
    {
        m_fEndTime = Time.time + fTime;
    }

    public override void Start()
    {
        m_pUnit.pUnitInfo.bSkillUnbeatAble = true;
    }

    public override void Update()
    {
        if (m_fEndTime < Time.time)
            OnDestroy();
    }

    public override void OnDestroy()
    {
        m_pUnit.pUnitInfo.bSkillUnbeatAble = false;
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
