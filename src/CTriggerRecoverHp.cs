/*
 * Heals a unit by a fixed total spread over the trigger's duration. Start computes the per-tick
 * amount and records the unit type, Update pays one tick every 0.1 s, and OnDestroy pays any part
 * of the total the ticks did not cover. The recorded type sends each payment either to the
 * user/pet path, which writes player HP, or to the monster path, which writes monster HP. Both
 * paths reduce the amount by buff 107, clamp it to max HP and refresh the HP display.
 */
using UnityEngine;
using ScottGarland;

//시간 hp 회복
public class CTriggerRecoverHp : CTrigger
{
	float m_fDuration = 0f;					//지속시간
	float m_fWaitTime = 0f;					//대기시간
    BigInteger m_biTimeHP = BigInteger.Zero;//시간 회복 hp
    /// <summary>
    /// Sum of the raw tick amounts paid so far, before any buff reduction; OnDestroy compares it
    /// with m_biRecoveryHP to find the remainder.
    /// </summary>
    BigInteger m_biTempHP = BigInteger.Zero;//임시 회복 hp
    BigInteger m_biRecoveryHP = BigInteger.Zero;	//회복 hp
    CUnit.e_UnitType m_eUnitType;

    //===========================================================
    // <T>클래스 생성자.</T>
    //===========================================================
    public CTriggerRecoverHp(float fStartTime, float fDurationTime, int iIndex, BigInteger biHP)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDuration = fDurationTime;
        m_biRecoveryHP = biHP;
    }

    //===========================================================
    // <T>트리거 시작시 처리.</T>
    //===========================================================
    public override void Start()
    {
        if (0f == m_fDuration)
        {
            m_biTimeHP = m_biRecoveryHP;
        }
        else
        {
            // One tick per 0.1 s gives duration * 10 ticks, so 500 HP over 2 s pays 25 per tick. A
            // zero duration pays the whole amount as one tick. A duration above zero but under 0.1
            // s makes the divisor 0.
            m_biTimeHP = m_biRecoveryHP/(int)(m_fDuration * 10);
        }

        CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit Unit = UnitMgr.GetUnit(iIndex);
        if (null == Unit)
        {
            return;
        }
        m_eUnitType = Unit.eUnitType;
    }

    //===========================================================
    // <T>지속시간 종료시 처리.</T>
    //	잔여 Hp데이터를 반환한다.
    //===========================================================
    public override void OnDestroy()
    {
        

        //잔여 hp저장
        if (m_biRecoveryHP > m_biTempHP)
        {
            // The remainder covers truncation and missed ticks. For example, 100 HP over 0.3 s
            // pays 33 three times, so 1 is paid here.
            if(CUnit.e_UnitType.user == m_eUnitType || CUnit.e_UnitType.Pet == m_eUnitType)
            {
                UpdateUserHp(m_biRecoveryHP - m_biTempHP);
            }
            else
            {
                UpdateMonsterHp(m_biRecoveryHP - m_biTempHP);
            }
        }
    }

    //===========================================================
    // <T>트리거 업데이트 처리.</T>
    //===========================================================
    public override void Update()
    {
        m_fWaitTime += Time.deltaTime;
        if (m_fWaitTime < 0.1f)
        {
            return;
        }
        // The wait timer restarts from zero, so slow frames pay fewer ticks; the difference is
        // paid in OnDestroy.
        m_fWaitTime = 0f;

        if (CUnit.e_UnitType.user == m_eUnitType || CUnit.e_UnitType.Pet == m_eUnitType)
        {
            UpdateUserHp(m_biTimeHP);
        }
        else
        {
            UpdateMonsterHp(m_biTimeHP);
        }

        m_biTempHP += m_biTimeHP;
    }

    //===========================================================
    // <T>유저 hp보정.</T>
    //===========================================================
    void UpdateUserHp(BigInteger biHP)
    {
        CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit Unit = UnitMgr.GetUnit(iIndex);
        if (null == Unit)
        {
            return;
        }
        if (CUnit.e_UnitType.user != Unit.eUnitType &&
            CUnit.e_UnitType.Pet != Unit.eUnitType)
        {
            return;
        }
        if (Unit.pUnitInfo.bDied)
        {
            return;
        }
        BigInteger biOrgHP = Unit.pUnitInfo.biHP;
        bool bReductionHP = true;
        // A fighter who has the fighter6 skill is healed in full: buff 107 takes no share.
        if (Unit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter && null != Unit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fighter6))
        {
            bReductionHP = false;
        }
        CUIManager UIMgr = (CUIManager)UnitMgr.Manager(CManager.EManagerID.MI_UI_MANAGER);
        if (bReductionHP)
        {
            // Buff 107's value is multiplied by 100 and read as parts per 10000. If HaveBuffUnit
            // returns 30, the factor is 3000, and a 1000 HP tick loses 300, leaving 700.
            biHP -= (biHP * ((int)(CDefine.ToHalfAdjust(UIMgr.HaveBuffUnit(Unit, 107) * 100f))) / 10000);
        }
        Unit.pPlayerInfo.biHP += biHP;

        if (Unit.pPlayerInfo.biMaxHP < Unit.pPlayerInfo.biHP)
        {
            Unit.pPlayerInfo.biHP = Unit.pPlayerInfo.biMaxHP;
        }

        CMapManager MapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

		//hpbar변경
		UIMgr.UpdateHPBarLabel(Unit, BigInteger.Zero);
		UIMgr.UpdateHPBarLabel(Unit, biOrgHP);

        //텍스트 출력
        if (Unit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq ||
            Unit.lParentUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq ||
            Unit.bFriendSummonChild ||
            (CUnit.e_UnitType.user == Unit.eUnitType && 0 == Unit.pUser.pUserInfo.btPVPTeam))
        {
            // Reached for the local player's unit, its summons, friend summons and users on PVP
            // team 0; every other unit gets the monster HP bar below.
            if (stMapInfo.e_Type.guild_raid == MapManager.sMapInfo.eType)
            {
                UIMgr.UpdateGuildRaidHPBarLabel(Unit, biOrgHP);
            }
            else
            {
                UIMgr.AddText2DUI("Prefabs/UI/play_userHP", Unit.pUnitInfo.biHP, Unit.pUnitInfo.biMaxHP, Unit, CUIManager.cGameText.e_Type.hpbar);
            }
        }
        else
        {
            //hp출력
            UIMgr.AddText2DUI("Prefabs/UI/play_monsterHP", Unit.pUnitInfo.biHP, Unit.pUnitInfo.biMaxHP, Unit, CUIManager.cGameText.e_Type.hpbar);
        }
    }

    //===========================================================
    // <T>몬스터 hp보정.</T>
    //===========================================================
    void UpdateMonsterHp(BigInteger biHP)
    {
        CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit Unit = UnitMgr.GetUnit(iIndex);
        if (null == Unit)
        {
            return;
        }
        if (Unit.eUnitType != CUnit.e_UnitType.monster)
        {
            return;
        }
        if (Unit.pUnitInfo.bDied)
        {
            return;
        }
        BigInteger biOrgHP = Unit.pMonsterInfo.biHP;

        CUIManager UIMgr = (CUIManager)UnitMgr.Manager(CManager.EManagerID.MI_UI_MANAGER);
        // Monsters are never exempt from the buff 107 reduction, unlike fighters with fighter6 in
        // the user path.
        biHP -= (biHP * ((int)(CDefine.ToHalfAdjust(UIMgr.HaveBuffUnit(Unit, 107) * 100f))) / 10000);

        Unit.pMonsterInfo.biHP += biHP;
        if (Unit.pMonsterInfo.biMaxHP < Unit.pMonsterInfo.biHP)
        {
            Unit.pMonsterInfo.biHP = Unit.pMonsterInfo.biMaxHP;
        }

        CMapManager MapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if (MapManager.sMapInfo.eType == stMapInfo.e_Type.gold ||
            MapManager.sMapInfo.eType == stMapInfo.e_Type.exp ||
            MapManager.sMapInfo.eType == stMapInfo.e_Type.illusion ||
            MapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
        {
            // These map types also refresh a separate gold HP display, alongside the bar below.
            UIMgr.UpdateGoldHP(Unit);
        }

        if (Unit.sCardInfo.eGrade == stCardInfo.e_Grade.boss || Unit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
        {
			// Boss grades get the boss HP bar with the HP from before the heal; other monsters get
			// a floating HP bar.
			UIMgr.UpdateBossHP(Unit, biOrgHP);
        }
        else
        {
            UIMgr.AddText2DUI("Prefabs/UI/play_monsterHP", Unit.pUnitInfo.biHP, Unit.pUnitInfo.biMaxHP, Unit, CUIManager.cGameText.e_Type.hpbar);
        }
    }
}
