/*
 * Puts copies of the caster on the field and keeps them in m_lstUnitIllusion until fAttackDelay
 * seconds pass or BigBomb is called from outside. BigBomb places a circular damage trigger of
 * radius fAttackDistance, owned by the caster, at each copy and then ends the skill. OnDestroy
 * marks each copy dead, queues its removal and empties the list, and its m_bDestroyed check stops
 * a second run.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Big bomb: copies of the caster stand on the field for fAttackDelay seconds; when one of them
/// would die, every copy blows up, hurting the enemies within fAttackDistance, and the skill ends.
/// </summary>
public class CPlayerSkill_Ginger7_BigBomb : CPlayerSkill
{
    float m_fEndTime;
    List<CUnit> m_lstUnitIllusion = new List<CUnit>();
    List<cItemSkin> m_lstSkin = new List<cItemSkin>();

    public override void Start()
    {
        // One entry with skin 0 is handed to CreateIllusion along with the copy list by ref;
        // BigBomb and OnDestroy only reach copies that end up in m_lstUnitIllusion.
        m_lstSkin.Add(new cItemSkin(0, false));
        CreateIllusion(ref m_lstUnitIllusion, ref m_lstSkin);
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
    }

    public void BigBomb()
    {
        if (m_bDestroyed)
            return;

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        for (int i = 0; i < m_lstUnitIllusion.Count; i++)
        {
            CUnit pUnit = m_lstUnitIllusion[i];
            if (pUnit == null || pUnit.pMove == null)
                continue;

            // With zero duration and the caster's index as owner, the blast hits once, centred on
            // the copy's current position.
            pTriggerManager.CreateTrigger(new CTriggerDamageAreaCircle(Time.time, 0f, m_pUnit.iIndex, pUnit.pMove.vPosition,
                m_sSkillInfo.iIndex, m_sSkillLevel.fAttackDistance));
            if (string.IsNullOrEmpty(m_sSkillLevel.strEffect1) == false)
                pUIManager.AddDamageFX(m_sSkillLevel.strEffect1, pUnit.pMove.vPosition, m_sSkillLevel.fEffectScale, 1f, false, false);
        }
        OnDestroy();
    }

    public override void Update()
    {
        if (m_fEndTime < Time.time)
            OnDestroy();
    }

    public override void OnDestroy()
    {
        if (m_bDestroyed)
            return;

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        for (int i = 0; i < m_lstUnitIllusion.Count; i++)
        {
            CUnit pUnit = m_lstUnitIllusion[i];
            if (pUnit == null || pUnit.pUnitInfo == null)
                continue;
            // bDied is set before the removal trigger runs, so code reading it in the meantime
            // already sees the copy as dead.
            pUnit.pUnitInfo.bDied = true;
            pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time, 0f, pUnit.iIndex));
        }
        m_lstUnitIllusion.Clear();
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
