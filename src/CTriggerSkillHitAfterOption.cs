/*
 * One-shot trigger that keeps the parameters of an effect to apply after a skill hit. When it
 * starts, it forwards them to the unit manager's SkillHitAfterOption, together with the unit found
 * by m_iOtherIndex. It has no per-frame or teardown work.
 */
using UnityEngine;

public class CTriggerSkillHitAfterOption : CTrigger
{
    //===========================//
    // 멤버 변수                 //
    //===========================//
    int						m_iOtherIndex;
    /// <summary>
    /// Unlike the other unit index, this one is passed to the unit manager as a raw index and is
    /// not looked up here.
    /// </summary>
    int						m_iAttackIndex;
    stMonsterSkill.e_Option m_eOption;
    float					m_fTime;
    Vector3					m_v3Point;
    /// <summary>
    /// The type value, skill index and slow percent default to 0 when the caller leaves them out.
    /// </summary>
    float					m_fTypeValue;
    int						m_iSkillIndex;
    float					m_fSlowPercent;

    public CTriggerSkillHitAfterOption(float fStartTime, float fDurationTime, int iOtherIndex, int iAttackIndex, 
                                        stMonsterSkill.e_Option eOption, float fTime, Vector3 v3Point, float fTypeValue = 0,
                                        int iSkillIndex = 0, float fSlowPercent = 0)
                                        : base(fStartTime, fDurationTime)
    {
        m_iOtherIndex = iOtherIndex;
        m_iAttackIndex = iAttackIndex;
        m_eOption = eOption;
        m_fTime = fTime;
        m_v3Point = v3Point;
        m_fTypeValue = fTypeValue;
        m_iSkillIndex = iSkillIndex;
        m_fSlowPercent = fSlowPercent;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        // The trigger is built without its own index, so the affected unit comes only from
        // m_iOtherIndex. It is looked up at Start, and the result is passed on without a null
        // check.
        CUnit pUnitOther = pUnitManager.GetUnit(m_iOtherIndex);

        pUnitManager.SkillHitAfterOption( pUnitOther , m_iAttackIndex , m_eOption , m_fTime , m_v3Point , m_fTypeValue , m_iSkillIndex, m_fSlowPercent);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
