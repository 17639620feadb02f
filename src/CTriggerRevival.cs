/*
 * Runs a monster's revival. Start grants three monster skills, plays a motion, sets HP to a
 * fraction of max and refreshes the HP display. Update pulses the unit's emission and outline
 * color while it lives. OnDestroy, if the monster is still alive, removes three immunity skills,
 * restores the shader and Idle animation and starts an HP recover trigger. bMotionStop is set in
 * Start and cleared in OnDestroy.
 */
using UnityEngine;
using ScottGarland;

public class CTriggerRevival : CTrigger
{
    int m_iMonsterIndex;
    float m_fHpValue;
    /// <summary>
    /// Animation name for the revival motion; null or empty plays Die.
    /// </summary>
    string m_strMontion;

    float m_fColorTime;
    /// <summary>
    /// Half-period of the color pulse in seconds; a full cycle is twice this.
    /// </summary>
    float m_fChangeTime = 0.5f;

    public CTriggerRevival(float fStartTime, float fDurationTime, int iIndex, float fHpValue, string strAnimation) : base(fStartTime, fDurationTime)
    {
        m_iMonsterIndex = iIndex;
        m_fHpValue = fHpValue;
        m_strMontion = strAnimation;
    }

    public override void Start()
    {
        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        CUnit pUnit = pUnitManager.GetUnit(m_iMonsterIndex, false);
        // A missing unit makes Start a no-op; Update and OnDestroy look the unit up again on each
        // call.
        if (pUnit == null)
        { return; }

        CAIManager pAIManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
        pAIManager.CreateMonsterSkill(pUnit, 3101, true, true, true);
        pAIManager.CreateMonsterSkill(pUnit, 1601, true, true, true);
        pAIManager.CreateMonsterSkill(pUnit, 3301, true, true, true);

        CAnimatorController.e_State eState = CAnimatorController.e_State.Die;

        if (!string.IsNullOrEmpty(m_strMontion))
        {
            eState = pVisualControl.GetAnimAtString(m_strMontion);
        }

        pUnit.SetAnimState((int)eState, true);

        // m_fHpValue is a fraction of max HP turned into a whole percent: 0.5 gives 50, and max HP
        // 8000 becomes 8000 * 50 / 100 = 4000.
        BigInteger biTargetHp = (pUnit.pUnitInfo.biMaxHP * (int)CDefine.ToHalfAdjust(m_fHpValue * 100, 0)) / 100;
        // The previous HP is kept only for the boss HP bar update below.
        BigInteger biOldHp = pUnit.pUnitInfo.biHP;
        pUnit.pUnitInfo.biHP = biTargetHp;

        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        // Only these four map types get the UpdateGoldHP refresh.
        if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold || pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp || pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
        {
            pUIManager.UpdateGoldHP(pUnit);
        }

        if(pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
        {
            pUIManager.UpdateBossHP(pUnit, biOldHp);
        }
        else
        {
            pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pUnit.pUnitInfo.biHP, pUnit.pUnitInfo.biMaxHP, pUnit, CUIManager.cGameText.e_Type.hpbar);
        }

        pUnit.pUnitInfo.bMotionStop = true;
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(m_iMonsterIndex, false);

        if (pUnit == null)
        { return; }

        if (pUnit.pUnitInfo.bDied)
        {
            return;
        }

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        // The pulse yields to any running color-change trigger on this visual and to units using
        // the Outlined/Toon2 shader.
        if (pTriggerManager.IsExistTrigger(pUnit.pVisual.sVisualIndex, typeof(CTriggerChangeShaderColor)))
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        if (pVisualManager.GetShaderName(pUnit.sVisualIndex) == "Outlined/Toon2")
        {
            return;
        }

        m_fColorTime += Time.deltaTime;

        // The timer wraps once past 2 * m_fChangeTime (1 s by default), giving a repeating
        // triangle wave.
        if ((m_fChangeTime * 2) < m_fColorTime)
        {
            m_fColorTime = 0;
        }

        float fRate = 0f;
        // fRate climbs from 0 to 1 over the first half and falls back to 0: at 0.25 s and at 0.75
        // s it is 0.5.
        if (m_fColorTime < m_fChangeTime)
        {
            fRate += (m_fColorTime / m_fChangeTime);
        }
        else
        {
            fRate += ((m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime);
        }

        // The offset runs from -25/255 at fRate 0 to 0 at fRate 1, so the damage color is darkened
        // by at most 25/255 per channel.
        float fOffset = -25f / 255f + 25f / 255f * fRate;

        Color col = CDefine.colorDamage;
        col.r += fOffset;
        col.g += fOffset;
        col.b += fOffset;

        pVisualManager.ChangeShaderColor(pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", col, "_OutlineColor", col);
    }

    public override void OnDestroy()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(m_iMonsterIndex, false);

        if (pUnit == null)
        {
            return;
        }

        if (!pUnit.pUnitInfo.bDied)
        {
            pUnit.pUnitInfo.bMotionStop = false;
            pUnit.pUnitInfo.bRevivalIng = false;
            pUnit.pMonsterInfo.RemoveMonsterSkill(stMonsterSkill.e_Type.linkImmune);
            pUnit.pMonsterInfo.RemoveMonsterSkill(stMonsterSkill.e_Type.superArmor);
            pUnit.pMonsterInfo.RemoveMonsterSkill(stMonsterSkill.e_Type.optionImmune);

            CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
            pVisualManager.RestoreShader(pUnit.sVisualIndex);

            pUnit.SetAnimState((int)CAnimatorController.e_State.Idle, true);

            // Five times the current HP is passed to a 0.5-second CTriggerRecoverHp.
            BigInteger biDiedHp = pUnit.pUnitInfo.biHP * 5;

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            pTriggerManager.CreateTrigger(new CTriggerRecoverHp(Time.time, 0.5f, m_iMonsterIndex, biDiedHp));
        }
    }
}
