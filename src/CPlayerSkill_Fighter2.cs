/*
 * Runs the stacking Fighter buff. Each AddCount adds one stack, or a full bar after SetFuryMax,
 * and sets stateTimeReduce to fAttackAddDamage per stack for fMotionDelay seconds. At
 * btMotionCount stacks, attack and defence bonuses are added as well and a skill announcement is
 * posted. The three m_f*Up fields record exactly what was added to the character, so that each
 * refresh and OnDestroy can subtract it again. Update plays a looping sound while the full bonus
 * is active and handles expiry.
 */
using UnityEngine;

public class CPlayerSkill_Fighter2 : CPlayerSkill
{
    private float m_fEndTime;

    private int m_iCount;

    private bool m_bAttack;

    /// <summary>
    /// Mirrors the amount last added to lastAttackIncrease; m_fDeffenceUp and m_fReduceUp do the
    /// same for their stats.
    /// </summary>
    private float m_fAttackUp;

    private float m_fDeffenceUp;

    private float m_fReduceUp;

    private bool m_bFuryMax;

    public CPlayerSkill_Fighter2()
    {
    }

    public override void Start()
    {
        this.AddCount();
    }

    public override void OnDestroy()
    {
        CSoundManager cSoundManager = (CSoundManager)base.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        cSoundManager.Stop(this.m_sSkillLevel.strSound1);
        this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.stateTimeReduce, -this.m_fReduceUp);
        this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastAttackIncrease, -this.m_fAttackUp);
        this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastDefenceIncrease, -this.m_fDeffenceUp);
        this.CommonOnDestroy();
    }

    public override void Update()
    {
        if (this.m_fEndTime != 0f)
        {
            // While at full stacks the looping sound is requested every frame.
            if (this.m_bAttack)
            {
                CSoundManager cSoundManager = (CSoundManager)base.Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                cSoundManager.Play(this.m_sSkillLevel.strSound1, true);
            }
            // Expiry at full stacks ends the skill. Below full stacks only the time reduction is
            // removed, and m_iCount is kept, so the next AddCount continues from it.
            if (this.m_fEndTime <= Time.time)
            {
                this.m_fEndTime = 0f;
                if (this.m_bAttack)
                {
                    this.OnDestroy();
                }
                else
                {
                    this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.stateTimeReduce, -this.m_fReduceUp);
                    this.m_fReduceUp = 0f;
                }
            }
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

    public void AddCount()
    {
        // Once the bar is full, further stacks are ignored unless SetFuryMax armed a fury refill.
        if (this.m_bAttack && !this.m_bFuryMax)
        {
            return;
        }
        int iAddCount = 1;
        if (this.m_bFuryMax)
        {
            this.m_bFuryMax = false;
            // A fury refill adds a whole bar at once, so the count reaches btMotionCount in this
            // single call.
            iAddCount = (int)this.m_sSkillLevel.btMotionCount;
        }
        // Stats already granted are subtracted before being recomputed, which keeps the bonuses
        // from piling up.
        if (this.m_fAttackUp > 0f)
        {
            this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastAttackIncrease, -this.m_fAttackUp);
        }
        if (this.m_fDeffenceUp > 0f)
        {
            this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastDefenceIncrease, -this.m_fDeffenceUp);
        }
        if (this.m_fReduceUp > 0f)
        {
            this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.stateTimeReduce, -this.m_fReduceUp);
        }
        this.m_iCount += iAddCount;
        // With btMotionCount 3, the third call clamps the count to 3, grants attack and defence
        // equal to the scaled skill value, and sets the reduction to 3 × fAttackAddDamage.
        if (this.m_sSkillLevel.btMotionCount <= this.m_iCount)
        {
            this.m_iCount = (int)this.m_sSkillLevel.btMotionCount;
            this.m_bAttack = true;
            this.m_fAttackUp = this.m_sSkillInfo.fBaseValue + this.m_sSkillInfo.GetIncrease(this.m_pUnit.sCharacterInfo.eCharacter, this.m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, this.m_sSkillInfo.iIndex));
            this.m_fDeffenceUp = this.m_fAttackUp;
            this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastAttackIncrease, this.m_fAttackUp);
            this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.lastDefenceIncrease, this.m_fDeffenceUp);
            CEventControl cEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
            cEventControl.AddSkillCommend(this.m_sSkillInfo.iIndex, this.m_sSkillInfo.iNameCode, this.m_pUnit, "#y", 2f);
        }
        else
        {
            this.m_fAttackUp = 0f;
            this.m_fDeffenceUp = 0f;
        }
        this.m_fReduceUp = this.m_sSkillLevel.fAttackAddDamage * (float)this.m_iCount;
        this.m_pUnit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.stateTimeReduce, this.m_fReduceUp);
        this.m_fEndTime = Time.time + this.m_sSkillLevel.fMotionDelay;
        CUIManager cUIManager = (CUIManager)base.Manager(CManager.EManagerID.MI_UI_MANAGER);
        cUIManager.AddBuffUnit(this.m_pUnit, this.m_sSkillInfo.iIndex, this.m_sSkillInfo.strIcon, Time.time + this.m_sSkillLevel.fMotionDelay, 0f, this.m_iCount.ToString());
        // The count is reset only after the buff label has shown the full number.
        if (this.m_sSkillLevel.btMotionCount <= this.m_iCount)
        {
            this.m_iCount = 0;
        }
    }

    public void SetFuryMax()
    {
        this.m_bFuryMax = true;
    }
}
