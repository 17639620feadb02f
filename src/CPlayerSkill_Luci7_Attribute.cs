/*
 * Applies a timed buff to the caster, or to every living member of the caster's team when
 * bTeamValue is set, and removes it after fAttackDelay seconds. OnBuff attaches an effect visual
 * and a buff icon, then sets either a shield amount in dicShieldHp or a later fUnBeatableFinalShot
 * time. OffBuff removes the shield entry, the effect and the icon. Update calls OnDestroy once
 * m_fEndTime passes, and OnDestroy runs OffBuff over the same kind of target set.
 */
using UnityEngine;

public class CPlayerSkill_Luci7_Attribute : CPlayerSkill
{
    #region Default
    /// <summary>
    /// Absolute Time.time at which the buff ends; set once in Start.
    /// </summary>
    float           m_fEndTime;
    #endregion

	// Use this for initialization
	public override void Start () 
    {
        CUnitManager pUnitManager = (CUnitManager)this.Manager(EManagerID.MI_UNIT_MANAGER);
		if ( m_sSkillInfo.bTeamValue )
		{
			cTeamInfo pInfo = m_pUnit.pUser.pUserInfo.GetTeam();
			foreach ( byte key in pInfo.dicTeamCharacter.Keys )
			{
				CUnit pUnit = pUnitManager.GetUnit(pInfo.GetUnitIndex(key));
				// Dead or missing team members are skipped.
				if ( null != pUnit && !pUnit.pUnitInfo.bDied )
				{
					OnBuff(pUnit);
				}
			}
		}
		else
		{
			OnBuff(m_pUnit);
		}

		m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;

	}

	private void OnBuff( CUnit pUnit )
	{
		CUIManager pUIManager = (CUIManager)this.Manager(EManagerID.MI_UI_MANAGER);
		CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)this.Manager(EManagerID.MI_START_INIT);

		short sDeleteIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, this.sSkillLevel.strEffect1);
		// An existing effect of the same name on this unit is hidden and its pending hide trigger
		// cancelled, so reapplying does not stack visuals; index 0 means none was found.
		if ( 0 != sDeleteIndex )
		{
			pTriggerManager.RemoveTrigger(sDeleteIndex, typeof(CTriggerSetUseVisual));
			pVisualManager.SetUseVisual(sDeleteIndex, false);
		}
		
		CVisual pVisual = pVisualManager.AddNotUseVisual(m_sSkillLevel.strEffect1, false, pUnit.pMove.vPosition, new Quaternion());

		// Zero stands for no visual when creation fails; the hide trigger below is still created
		// with it.
		short sVisualIndex = null != pVisual ? pVisual.sVisualIndex : (short)0;

		if ( null != pVisual )
		{
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, sVisualIndex, pUnit.pVisual.pGameObject.name);
			pVisualManager.SetScale(sVisualIndex, m_sSkillLevel.fEffectScale);
		}
		// The effect hides itself at the buff end time, independent of when OnDestroy runs.
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_sSkillLevel.fAttackDelay, 0.0f, sVisualIndex, false));

		if(m_sSkillInfo.eType != stSkillInfo.e_Type.dami1){
		// The dami1 type shows no buff icon.
		pUIManager.AddBuffUnit(pUnit, this.m_sSkillInfo.iIndex, this.m_sSkillInfo.strIcon, Time.time + m_sSkillLevel.fAttackDelay, 0.0f, string.Empty);
		}
		if ( stSkillInfo.e_Type.fekda7_Drunk == m_sSkillInfo.eType 
			|| m_sSkillInfo.eType == stSkillInfo.e_Type.dami1 
			)
		{
			if ( !pUnit.pPlayerInfo.dicShieldHp.ContainsKey(m_sSkillInfo.iIndex) )
			{
				pUnit.pPlayerInfo.dicShieldHp.Add(m_sSkillInfo.iIndex, 0);
			}
			// The shield is a percentage of max HP: a value of 15 becomes 1500 after scaling by
			// 100, so 2000 max HP gives 2000 * 1500 / 10000 = 300, using integer division. The
			// percentage uses the caster's skill power, not the target's.
			pUnit.pPlayerInfo.dicShieldHp[m_sSkillInfo.iIndex] = pUnit.pUnitInfo.biMaxHP * (int)CDefine.ToHalfAdjust((m_sSkillInfo.fBaseValue + m_sSkillInfo.GetIncrease(m_pUnit.sCharacterInfo.eCharacter, m_pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, m_sSkillInfo.iIndex))) * 100f, 0) / 10000;
		}
		else if (m_sSkillLevel.fAttackAddDamage == 100.0f)
		{
			float fUnBeatableFinalShotTime = Time.time + m_sSkillLevel.fAttackDelay;
			// The time is only ever pushed later, so a longer existing value is kept.
			if (pUnit.pPlayerInfo.fUnBeatableFinalShot < fUnBeatableFinalShotTime)
			{
				pUnit.pPlayerInfo.fUnBeatableFinalShot = fUnBeatableFinalShotTime;
			}
		}
		else
		{
			if ( !pUnit.pPlayerInfo.dicShieldHp.ContainsKey(m_sSkillInfo.iIndex) )
			{
				pUnit.pPlayerInfo.dicShieldHp.Add(m_sSkillInfo.iIndex, 0);
			}
			// Same percentage formula, taken from fAttackAddDamage.
			pUnit.pPlayerInfo.dicShieldHp[m_sSkillInfo.iIndex] = pUnit.pUnitInfo.biMaxHP * (int)CDefine.ToHalfAdjust(m_sSkillLevel.fAttackAddDamage * 100.0f, 0) / 10000;
		}
		
	}

    private void OffBuff(CUnit pUnit)
    {
        if ( pUnit.pPlayerInfo.dicShieldHp.ContainsKey(m_sSkillInfo.iIndex) )
        {
			pUnit.pPlayerInfo.dicShieldHp.Remove(m_sSkillInfo.iIndex);
        }

		CTriggerManager pTriggerManager = (CTriggerManager)this.Manager(EManagerID.MI_TRIGGER_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)this.Manager(EManagerID.MI_START_INIT);
        
		short sDeleteIndex = pVisualManager.GetChildIndex(pUnit.sVisualIndex, sSkillLevel.strEffect1);
		if ( 0 != sDeleteIndex )
		{
			pTriggerManager.RemoveTrigger(sDeleteIndex, typeof(CTriggerSetUseVisual));
			pVisualManager.SetUseVisual(sDeleteIndex, false);
		}
		
        CUIManager pUIManager = (CUIManager)this.Manager(EManagerID.MI_UI_MANAGER);
		pUIManager.RemoveBuffUnit(pUnit, this.m_sSkillInfo.iIndex);
    }

	public override void OnDestroy ()
	{
        CUnitManager pUnitManager = (CUnitManager)this.Manager(EManagerID.MI_UNIT_MANAGER);
        if ( m_sSkillInfo.bTeamValue )
        {
            cTeamInfo pInfo = m_pUnit.pUser.pUserInfo.GetTeam();
            foreach ( byte key in pInfo.dicTeamCharacter.Keys )
            {
                CUnit pUnit = pUnitManager.GetUnit(pInfo.GetUnitIndex(key));
                // Units that died during the buff are skipped, so their shield entry and icon are
                // not removed here.
                if ( null != pUnit && !pUnit.pUnitInfo.bDied )
                {
                    OffBuff(pUnit);
                }
            }
        }
        else
        {
            OffBuff(m_pUnit);
        }

        base.CommonOnDestroy();
	}

	// Update is called once per frame
	public override void Update () 
    {
        // Ends the buff once m_fEndTime has passed.
        if ( m_fEndTime < Time.time )
        {
            OnDestroy();
        }

	}

    public override bool Shoot(Ray ray)
    {
        return false;
    }

    public override void DamageAfterProcess()
    {
        if ( m_pOtherUnit == null )
        {
            return;
        }

    }

    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0)
    {
    }
}
