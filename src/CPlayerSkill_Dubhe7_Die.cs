using UnityEngine;

/// <summary>
/// Plays a death visual through Attack; on its own it removes itself on the first Update.
/// </summary>
public class CPlayerSkill_Dubhe7_Die : CPlayerSkill
{
    public CPlayerSkill_Dubhe7_Die()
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
        OnDestroy();
    }

    public void Attack(CUnit pOther)
    {
        float               fTime               = 0.1f;

        CTriggerManager     pTriggerManager     = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        // Grays the background for 0.1s and then restores it.
        pTriggerManager.CreateTrigger(new CTriggerBackGroundShaderBlack(Time.time, 0f, "Mobile/BlackScale"));
        pTriggerManager.CreateTrigger(new CTriggerBackGroundShaderRevert(Time.time + fTime, 0f));

        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // The FX is raised 0.5 units above the target's position.
        pUIManager.AddDamageFX(m_sSkillLevel.strEffect2, pOther.pMove.vPosition + new Vector3(0f, 0.5f, 0f), m_sSkillLevel.fEffectScale, 2f, false, true);

        OnDestroy();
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
