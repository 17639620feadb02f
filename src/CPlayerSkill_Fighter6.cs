/*
 * Gives the Fighter a timed stance. The stance lasts a duration computed from skill power, plants
 * the unit in place and raises its navigation avoidance priority every frame. When the duration
 * runs out, the skill removes its buff and then runs the unit's own death process.
 */
using ScottGarland;
using UnityEngine;

public class CPlayerSkill_Fighter6 : CPlayerSkill
{
    private float m_fEndTime;

    public CPlayerSkill_Fighter6()
    {
        this.m_bNoneBuffMotionEnd = false;
    }

    public override void Start()
    {
        // Duration is fBaseValue plus the character's increase at the current active skill power.
        float fDuration = this.m_sSkillInfo.fBaseValue + this.m_sSkillInfo.GetIncrease(this.m_pUnit.sCharacterInfo.eCharacter, this.m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, this.m_sSkillInfo.iIndex));
        this.m_fEndTime = Time.time + fDuration;
        CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
        cUIManager.AddHeadFx(this.m_pUnit, this.m_sSkillLevel.strEffect1, string.Empty, 1f, true, false, fDuration);
        cUIManager.AddBuffUnit(this.m_pUnit, this.m_sSkillInfo.iIndex, this.m_sSkillInfo.strIcon, Time.time + fDuration, 0f, string.Empty);
        // The navigation stop point is pinned to where the unit stands when the skill starts.
        this.m_pUnit.SetNavStopPosition(this.m_pUnit.pVisual.pTransform.position);
    }

    public override void OnDestroy()
    {
        CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
        cUIManager.RemoveBuffUnit(this.m_pUnit, this.m_sSkillInfo.iIndex);
        this.CommonOnDestroy();
    }

    public override void Update()
    {
        this.m_pUnit.NavMeshAgentAvoidancePriority(96);
        if (this.m_fEndTime <= Time.time)
        {
            // The buff is cleared first, then the unit is killed by DieProcess with no attacker
            // and zero damage.
            this.OnDestroy();
            CUnitManager cUnitManager = (CUnitManager)base.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            cUnitManager.DieProcess(null, this.m_pUnit, (ScottGarland.BigInteger)0, false, default(Vector3), true);
        }
    }

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if (this.m_pOtherUnit == null)
        {
            return;
        }
    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f)
    {
    }
}
