using UnityEngine;

/// <summary>
/// Schedules a player revive after fAttackDelay and stays alive one second longer than that.
/// </summary>
public class CPlayerSkill_Dubhe7_Resurrection : CPlayerSkill
{
    private bool                            m_bMotion;
    private float                           m_fEndTime;

    public CPlayerSkill_Dubhe7_Resurrection()
    {
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public override void    Start()
    {
    }

    /// <summary>
    /// 소멸.
    ///  - 함수 내부에서 CSkillManager의 RemovePlayerSkill()을 호출하지 마세요
    ///   : Update() 함수 실행 중 리스트에서 요소를 제거하는것은 위험합니다.
    /// </summary>
    public override void    OnDestroy()
    {
        CommonOnDestroy();
    }

    /// <summary>
    /// 최신화.
    /// </summary>
    public override void    Update()
    {
        if (m_bMotion == false)
        {
            // 1회 진입시점
            m_bMotion               = true;

            CTriggerManager     pTriggerManager     = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            // fAttackAddDamage is passed to the revive trigger as its value.
            pTriggerManager.CreateTrigger(new CTriggerResurrectionPlayer(Time.time + m_sSkillLevel.fAttackDelay, 0f, m_pUnit.iIndex, m_sSkillLevel.fAttackAddDamage, false, stSkillInfo.e_Type.none));

            // The extra second keeps the skill alive until the revive trigger has fired.
            m_fEndTime              = Time.time + m_sSkillLevel.fAttackDelay + 1f;
        }
        
        if (m_fEndTime != 0f && m_fEndTime < Time.time)
        {
            OnDestroy();
        }
    }

    /// <summary>
    /// 탄 생성, isLocal=true 로컬에서 호출하고 생성되는 탄.
    ///  - 메인화면에서만 호출됩니다, 데미지 처리를 하지 말고 처리를 구분할 때 이 함수를 이용합니다.
    /// </summary>
    public override bool    Shoot(Ray ray)
    {
        return                              false;
    }

    /// <summary>
    /// 공격 후처리 프로세스.
    /// </summary>
    public override void    DamageAfterProcess()
    {
        // 객체가 없어지면 리턴 FALSE

        if (m_pOtherUnit == null)
            return;
    }

    /// <summary>
    /// 피격 후처리 프로세스.
    /// </summary>
    public override void    HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
        // 객체가 없어지면 리턴 FALSE

        if (m_pOtherUnit == null)
            return;
    }
}
