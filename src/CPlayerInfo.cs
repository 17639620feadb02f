/*
 * Holds one player's combat state on top of CUnitInfo: the equipped skills (cEquipSkill) with
 * their gauges, the running CPlayerSkill instances, and combo, avoid, reload and bot values. The
 * charge methods raise fSkillGage on entries of lstEquipSkill, and IsPossibleActiveSkill and
 * IsSkillGaugeActive read a slot back as ready once its gauge reaches fMaxSkillGage. Most charging
 * skips an equipped skill while a CPlayerSkill with the same skill index is in lstPlayerSkill, so
 * a running skill does not refill; ChargeSkillGage exempts fury skills from this. Several numeric
 * fields are kept shifted by a CDefine constant, and their properties undo the shift.
 * ClearHitCount resets per-round state and calls ClearPlayerSKill to drop running skills.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;
using System;

public class CPlayerInfo : CUnitInfo 
{
	/// <summary>
	/// One equipped skill slot: static skill data (sSkillInfo, sSkillLevel) plus the live gauge,
	/// its maximum and the next time a chance-based trigger may fire (fCoolTime, compared with
	/// Time.time).
	/// </summary>
	public class cEquipSkill
	{
		public byte btSlot;
		public float fSaveSkillGage;
		float m_fSkillGage;
		public float fMaxSkillGage;
		public float fCoolTime;
		public int iIndex;
		public bool bReserve;
		public stSkillInfo sSkillInfo;
		public stSkillLevel sSkillLevel;
		public byte btStageCount;

		/// <summary>
		/// Every write also copies the value into fSaveSkillGage, but only while the current map is
		/// of type rotation; with no CGamePlay instance, Manager returns null and only the gauge
		/// itself changes.
		/// </summary>
		public float fSkillGage
		{
			get
			{
				return m_fSkillGage;
			}
			set
			{
				m_fSkillGage = value;

				CMapManager pMapManager = (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
				if( pMapManager!=null && pMapManager.sMapInfo.eType==stMapInfo.e_Type.rotation )
					fSaveSkillGage = m_fSkillGage;
			}
		}

		/// <summary>
		/// Casting to UnityEngine.Object makes the null test use Unity's overloaded equality, so a
		/// destroyed CGamePlay also counts as absent and yields null.
		/// </summary>
		private CManager Manager(CManager.EManagerID eManagerID)
		{
			if( (UnityEngine.Object)CSingletonMono<CGamePlay>.Instance==null ) return null;
			return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
		}
	}

	// *** 캐릭터와 장비 **
	public stCharacterInfo sCharacterInfo; // 캐릭터 정보
	public stSkin sSkin;
	public stCardInfo sCardInfo;

	// 플레이어 정보 입니다.
	public float fAttPerAttProc;
	public float fAttPerDefProc;
	public float fAttPerShieldProc;
	public float fAttPerFeverProc;
	public float fHitPerAttProc;
	public float fHitPerDefProc;
	public float fHitPerShieldProc;
	public float fHitPerFeverProc;
	public float fAttPerDotProc;

	//자동 사용 스킬
	public byte btUseSkillSlot = 255;


	// 기타
	public bool bUseDieSkill;
	public int iAttackCount;
	public int iComboCount;
	public float fComboFireTime;

	//콤보 예약
	public bool bReserveCombo1;
	public bool bReserveCombo2;
	public bool bReserveCombo3;
	public bool bReserveCombo4;

	// 피의 광기용 상대 대쉬 index
	public int iDashTargetIndex;

	// 잔자스 전용
	float m_fAvoidGage = CDefine.ANTI_CHEAT_F;
	public Dictionary<int, BigInteger> dicShieldHp = new Dictionary<int, BigInteger>();
	/// <summary>
	/// The backing field holds value + CDefine.ANTI_CHEAT_F and the getter subtracts it again, so
	/// callers only see the plain value; because the field starts at the constant, the property
	/// reads 0 before its first set. The same pattern repeats for the float properties below.
	/// </summary>
	public float fAvoidGage
	{
		get
		{
			return m_fAvoidGage-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fAvoidGage = CDefine.ANTI_CHEAT_F+value;
		}
	}

	float m_fAddMoveSpeed = CDefine.ANTI_CHEAT_F;
	public float fAddMoveSpeed
	{
		get
		{
			return m_fAddMoveSpeed-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fAddMoveSpeed = CDefine.ANTI_CHEAT_F+value;
		}
	}

	float m_fAvoidCoolTime = CDefine.ANTI_CHEAT_F;
	public float fAvoidCoolTime
	{
		get
		{
			return m_fAvoidCoolTime-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fAvoidCoolTime = CDefine.ANTI_CHEAT_F+value;
		}
	}

	// 피카전용
	float m_fSearchRange = CDefine.ANTI_CHEAT_F;
	public float fSearchRange
	{
		get
		{
			return m_fSearchRange-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fSearchRange = CDefine.ANTI_CHEAT_F+value;
		}
	}

	float m_fAutoRange = CDefine.ANTI_CHEAT_F;
	public float fAutoRange
	{
		get
		{
			return m_fAutoRange-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fAutoRange = CDefine.ANTI_CHEAT_F+value;
		}
	}

	float m_fPlusRange = CDefine.ANTI_CHEAT_F;
	public float fPlusRange
	{
		get
		{
			return m_fPlusRange-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fPlusRange = CDefine.ANTI_CHEAT_F+value;
		}
	}

	float m_fChargeGage = CDefine.ANTI_CHEAT_F;
	public float fChargeGage
	{
		get
		{
			return m_fChargeGage-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fChargeGage = CDefine.ANTI_CHEAT_F+value;
		}
	}

	byte m_btChargeCount = CDefine.ANTI_CHEAT_BT;
	/// <summary>
	/// Byte arithmetic is done in int and cast back, so the stored value wraps modulo 256;
	/// subtracting the same constant in the getter still returns the original 0..255 value after
	/// the wrap.
	/// </summary>
	public byte btChargeCount
	{
		get
		{
			return (byte)(m_btChargeCount-CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			m_btChargeCount = (byte)(CDefine.ANTI_CHEAT_BT+value);
		}
	}

	byte m_btChargeMax = CDefine.ANTI_CHEAT_BT;
	public byte btChargeMax
	{
		get
		{
			return (byte)(m_btChargeMax-CDefine.ANTI_CHEAT_BT);
		}
		set
		{
			m_btChargeMax = (byte)(CDefine.ANTI_CHEAT_BT+value);
		}
	}

	float m_fChargeCooltime = CDefine.ANTI_CHEAT_F;
	public float fChargeCooltime
	{
		get
		{
			return m_fChargeCooltime-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fChargeCooltime = CDefine.ANTI_CHEAT_F+value;
		}
	}

	float m_fAttackAfterDelayTime = CDefine.ANTI_CHEAT_F;
	public float fAttackAfterDelayTime
	{
		get
		{
			return m_fAttackAfterDelayTime-CDefine.ANTI_CHEAT_F;
		}
		set
		{
			m_fAttackAfterDelayTime = CDefine.ANTI_CHEAT_F+value;
		}
	}

	public byte btUsePotionCount;

	public bool bXiaoRollAttack3;

	//봇 정보
	public bool bBot;
	public int iBotCriticalPercent;
	public int iBotCriticalAttack;
	public int iBotAttackSpeed;
	public int iBotMoveSpeed;
	public int iBotDefencePenetrate;
	public int iBotDefenceMastery;

	
	/// <summary>
	/// Running damage totals, reset to zero by ClearHitCount.
	/// </summary>
	public BigInteger biTotalAttackDamage = (BigInteger)0;
	public BigInteger biTotalReceiveDamage = (BigInteger)0;

	// 화면에 보이는 공격력
	public BigInteger biDispAttack = (BigInteger)0;

	// 옵션 종류별 스탯 (공격 / 방어 / 체력)
	public BigInteger GetStats(CItem.e_OptionType eOptionType)
	{
		// Only the three increase option types map to a stat, read from the inherited biAttack,
		// biDeffence and biMaxHP; any other option type yields 0.
		if (eOptionType == CItem.e_OptionType.attackIncrease) return biAttack;
		if (eOptionType == CItem.e_OptionType.defenceIncrease) return biDeffence;
		if (eOptionType == CItem.e_OptionType.hpIncrease) return biMaxHP;
		return (BigInteger)0;
	}

	public BigInteger biBotAttack = (BigInteger)0;
	public BigInteger biBotDefence = (BigInteger)0;
	public BigInteger biBotMaxHP = (BigInteger)0;

	// 폭탄 투하 체크
	public byte btBomb;

	// 앗싸! 황금 몬스터 쿨타임
	public float fAzitGoldCoolTime = 0f;

	// *** 장착한 스킬들 ***
	public List<cEquipSkill> lstEquipSkill = new List<cEquipSkill>();

	// *** 때린 적 인덱스, Distance 체크용 ***
	public List<int> lstHitUnitIndex = new List<int>();

	// 플레이어 스킬
	public List<CPlayerSkill> lstPlayerSkill = new List<CPlayerSkill>(); 

	/// <summary>
	/// Scratch list reused by CollectAfterSkill; it is cleared at the start of each call, so its
	/// contents only mean something until the next call.
	/// </summary>
	private List<cEquipSkill> m_lstCheckSkillAfter = new List<cEquipSkill>();	// bool CollectAfterSkill 에서 사용하는 List<cEquipSkill>임

	public CPlayerInfo()
	{
	}

	/// <summary>
	/// Resets per-round counters and gauges, but not btChargeCount or the equipped skill gauges.
	/// The final call passes bAutoGetItemClear true with no died or rotation flags, so every
	/// non-null running skill is removed from lstPlayerSkill, including the skill with index 9000.
	/// </summary>
	public void ClearHitCount()
	{
		OnDestroy();

		iAttackCount = 0;

		iComboCount = 0;
		fComboFireTime = 0f;

		iDashTargetIndex = 0;

		fAvoidGage = 0f;
		fChargeGage = 0f;

		btUsePotionCount = 0;

		biTotalAttackDamage = (BigInteger)0;
		biTotalReceiveDamage = (BigInteger)0;

		bUseDieSkill = false;

		fAttPerAttProc = 0f;
		fAttPerDefProc = 0f;
		fAttPerShieldProc = 0f;
		fAttPerFeverProc = 0f;
		fHitPerAttProc = 0f;
		fHitPerDefProc = 0f;
		fHitPerShieldProc = 0f;
		fHitPerFeverProc = 0f;
		fAttPerDotProc = 0f;

		bReserveCombo1 = false;
		bReserveCombo2 = false;
		bReserveCombo3 = false;
		bReserveCombo4 = false;

		btBomb = 0;

		ClearPlayerSKill(false, true);
	}

	/// <summary>
	/// Returns the first equipped skill with the given invoke type in list order, skipping null
	/// entries, or null if none matches.
	/// </summary>
	public cEquipSkill GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType eInvokeType)
	{
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			if( pEquipSkill.sSkillInfo.eInvokeType==eInvokeType )
			{
				return pEquipSkill;
			}
		}

		return null;
	}

	// 피의 분노 스킬 찾아서 max값 가져오기
	public float GetFuryMax()
	{
		// Returns the maximum of the first fury skill, or 0 when no fury skill is equipped;
		// GetFurySkill mirrors this for the current gauge.
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			if( pEquipSkill.sSkillInfo.eInvokeType==stSkillInfo.e_InvokeType.fury )
			{
				return pEquipSkill.fMaxSkillGage;
			}
		}

		return 0f;
	}

	// 피의 분노 스킬 찾아서 현재 값 가져오기
	public float GetFurySkill()
	{
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			if( pEquipSkill.sSkillInfo.eInvokeType==stSkillInfo.e_InvokeType.fury )
			{
				return pEquipSkill.fSkillGage;
			}
		}

		return 0f;
	}

	// 피의 분노 스킬 게이지 충전
	public void ChargeFurySkill( CUnit pUnit, float fChargeFury )
	{
		// Zero charge returns early. The furyCharge option is a percent bonus, e.g. charge 10 with
		// option 20 becomes 10 + 10 * 0.2 = 12. If the unit's PVP team differs from the local
		// client user's team it is scaled by 0.9, giving 10.8. The amount is then added to every
		// fury skill with no clamp to the maximum.
		if( fChargeFury==0f ) return;

        if (pUnit != null && pUnit.pCharacter != null && pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.furyCharge, true) > 0f)
            fChargeFury += fChargeFury * (pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.furyCharge, true) * .01f);

		if( pUnit.pUser.pUserInfo.btPVPTeam != CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam )	// PVP 적일때는 분노게이지 90%만 충전
		{
			fChargeFury *= 0.9f;
		}

		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			if( pEquipSkill.sSkillInfo.eInvokeType==stSkillInfo.e_InvokeType.fury )
			{
				pEquipSkill.fSkillGage += fChargeFury;
			}
		}
	}

    // 어트리뷰트 스킬 게이지 충전
    public void ChargeAttributeSkill(float fChargeAttribute)
    {
        // Adds the amount to every attribute-type skill that is not currently running (no
        // CPlayerSkill with its index); like ChargeFurySkill, it does not clamp to fMaxSkillGage.
        if (fChargeAttribute == 0f)
            return;

        for (byte i = 0; i < lstEquipSkill.Count; i++)
        {
            cEquipSkill pEquipSkill = lstEquipSkill[i];
            if (pEquipSkill == null)
                continue;
            if (pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.attribute)
            {
                CPlayerSkill pPlayerSkill = GetHavePlayerSkill(pEquipSkill.iIndex);
                if (pPlayerSkill != null)
                    continue;

                pEquipSkill.fSkillGage += fChargeAttribute;
            }
        }
    }

	//풍운 스킬중에 하나 사용했을때 다른 스킬 게이지 줄이는 기능.
	public void ChangeSkillMaxGauge( byte btSlot, float fMaxSkillGage )
	{
		// Changes the maximum of the first skill in that slot only; the current gauge is left as
		// is, so it may now be above or below the new maximum.
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			if( pEquipSkill.btSlot==btSlot )
			{
				pEquipSkill.fMaxSkillGage = fMaxSkillGage;
				break;
			}
		}
	}

	// 확률적으로 일반공격시 스킬 발동 되게 처리
	public void CalcPercentChargeSkill( CUnit pUnit, stSkillInfo.e_InvokeType _eInvokeType=stSkillInfo.e_InvokeType.none, float fOptionStats=0f )
	{
		// For each equipped skill of the given invoke type, the character must exist, the skill
		// power must be nonzero and Time.time must have reached fCoolTime. The integer
		// Random.Range returns 0..999, and the percent is scaled to per-mille: fPercent 5 gives
		// threshold 50, passing for 51 of 1000 rolls. On success ChargeSkillGageMax fills every
		// skill of that invoke type, and with the default none that means every equipped skill.
		// Direct-use skills are then created through the AI manager, with silence blocking all
		// types except fighter2.
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			if( pEquipSkill.sSkillInfo.eInvokeType==_eInvokeType )
			{
				if( pUnit.pCharacter==null ) continue;
				int iSkillPower = pUnit.pCharacter.GetSkillPower( CCharacter.cSkillInfo.e_Active.active, pEquipSkill.iIndex );
				if( iSkillPower==0 ) continue;

				// 발동시간 체크
				if( Time.time < pEquipSkill.fCoolTime ) continue;

				CCharacter.cSkillInfo pActiveSkill = pUnit.pCharacter.GetSkill( CCharacter.cSkillInfo.e_Active.active, pEquipSkill.iIndex );

				// 발동확률 체크, 스킬파워에 따른 추가확률을 더해서 체크해준다
				int iRandomPer = UnityEngine.Random.Range( 0, 1000 );
				float fPercent = pEquipSkill.sSkillInfo.fInvokePercent + pEquipSkill.sSkillInfo.GetInvokePercentIncrease2( pUnit.sCharacterInfo.eCharacter, pActiveSkill.iSkillPower );
				if( iRandomPer <= fPercent*10f )
				{
					// 스킬 발동
					ChargeSkillGageMax( _eInvokeType );

					if( pEquipSkill.sSkillInfo.bDirectUse )
					{
						//바로사용형 스킬은 바로 사용
						if( pEquipSkill.sSkillInfo.eType!=stSkillInfo.e_Type.fighter2 && pUnit.pUnitInfo.bSilence ) continue;

						CAIManager pAIManager = (CAIManager)Manager( CManager.EManagerID.MI_AI_MANAGER );
						pAIManager.CreatePlayerSkill( pUnit, pEquipSkill.btSlot, fOptionStats, false );
					}
				}
			}
		}
	}

	/// <summary>
	/// The behaviour depends on the invoke type. none fills every equipped skill regardless of its
	/// type. cooltime affects cooltime skills, either all of them (_iSkillIndex 0) or the one whose
	/// iIndex matches; _fValue 0 fills it, otherwise the value is added and clamped, e.g. gauge 3 +
	/// 5 with max 6 gives 6. skillafter fills skillafter skills triggered by _iSkillIndex. Any
	/// other type fills skills of that type.
	/// </summary>
	public void ChargeSkillGageMax( stSkillInfo.e_InvokeType _eInvokeType=stSkillInfo.e_InvokeType.none, int _iSkillIndex=0, float _fValue=0f )
	{
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			switch( _eInvokeType )	// 스킬별로 따로 처리 ㅡㅡㅋ
			{
			case stSkillInfo.e_InvokeType.none:	// 항상실시
				pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
				break;
			case stSkillInfo.e_InvokeType.cooltime:
				if( pEquipSkill.sSkillInfo.eInvokeType==_eInvokeType )
				{
					if( _iSkillIndex==0 || (_iSkillIndex!=0 && pEquipSkill.sSkillInfo.iIndex==_iSkillIndex) )
					{
						if( _fValue==0f )
						{
							pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
						}
						else
						{
							float fReSkillGage = pEquipSkill.fSkillGage + _fValue;
							if( fReSkillGage > pEquipSkill.fMaxSkillGage )
							{
								fReSkillGage = pEquipSkill.fMaxSkillGage;
							}

							pEquipSkill.fSkillGage = fReSkillGage;
						}
					}
				}
				break;
				
			case stSkillInfo.e_InvokeType.skillafter:
				if( pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter &&
			       pEquipSkill.sSkillInfo.iInvokeSkill == _iSkillIndex )
					pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
				break;
			default:	// 나머지
				if( pEquipSkill.sSkillInfo.eInvokeType==_eInvokeType )
				{
					pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Follows the skill-after chain from the given skill: A, then the skill triggered by A, then
	/// the one triggered by that, and so on. The outer loop runs at most lstEquipSkill.Count steps,
	/// which bounds a cyclic chain. It returns false if any skill in the chain is already full,
	/// e.g. for chain A→B→C with C full, and true for an empty chain.
	/// </summary>
	private bool CollectAfterSkill( cEquipSkill pEquipSkill )	// True : 발동가능
	{
		m_lstCheckSkillAfter.Clear();

		//이전 스킬들 모두 얻어오기
		for( byte i=0; i<this.lstEquipSkill.Count; i++ )
		{
			cEquipSkill pSkill = IsInvokeSkillAfter( pEquipSkill );
			if( pSkill != null )
			{
				pEquipSkill = pSkill;
				m_lstCheckSkillAfter.Add( pSkill );
			}
			else
			{
				break;
			}
		}

		//얻어온 스킬들의 발동유무 체크
		for( byte j=0; j<m_lstCheckSkillAfter.Count; j++ )
		{
			cEquipSkill pSkill = m_lstCheckSkillAfter[j];
			if( pSkill==null ) continue;

			if( pSkill.fSkillGage >= pSkill.fMaxSkillGage )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Finds the first skillafter skill whose iInvokeSkill equals the given skill's iIndex, which
	/// is one step of the chain walked by CollectAfterSkill.
	/// </summary>
	private cEquipSkill IsInvokeSkillAfter(  cEquipSkill pEquipSkill2 )
	{
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;

			if( pEquipSkill.sSkillInfo.eInvokeType != stSkillInfo.e_InvokeType.skillafter ) continue;
			if( pEquipSkill.sSkillInfo.iInvokeSkill == pEquipSkill2.iIndex )
				return pEquipSkill;
		}

		return null;
	}


	// 피의 분노는 스킬중에도 충전 되므로 처리 수정
	public void ChargeSkillGage( float fValue, bool bOnlySkillCoolTime=false )
	{
		// 스킬게이지 충전 (각각 스킬별로 별도 체크)
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			// Only cooltime and fury skills charge here. Non-fury skills are skipped while
			// running, and gauges are clamped to the maximum. The fury tutorial fires on every
			// call that pushes the gauge past the maximum, including calls made while it is
			// already full.
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			if( pEquipSkill.sSkillInfo.eInvokeType!=stSkillInfo.e_InvokeType.fury )	// 피의 분노스킬은 스킬 사용중에 충전됨
			{
				if( GetHavePlayerSkill( pEquipSkill.iIndex )!=null ) continue;	// 스킬사용이 아닐때만 충전됨
			}
			if( pEquipSkill.sSkillInfo.eInvokeType!=stSkillInfo.e_InvokeType.cooltime && pEquipSkill.sSkillInfo.eInvokeType!=stSkillInfo.e_InvokeType.fury ) continue;

			pEquipSkill.fSkillGage += fValue;
			if( pEquipSkill.fMaxSkillGage < pEquipSkill.fSkillGage )
			{
				pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;

				if( pEquipSkill.sSkillInfo.eInvokeType==stSkillInfo.e_InvokeType.fury )
				{
					CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL );
					pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_angry);
				}
			}
		}


		// With bOnlySkillCoolTime set, only the skill gauges charge and the avoid and reload
		// gauges are untouched. The avoid gauge is capped at fAvoidCoolTime.
		if( !bOnlySkillCoolTime )
		{
			// 회피충전 (추격전 보상에서만 사용됨)
			fAvoidGage += fValue;
			if( fAvoidCoolTime < fAvoidGage )
			{
				fAvoidGage = fAvoidCoolTime;
			}

			// 충전 (피카, 광전사 등 장전)
			if( btChargeMax > 0 )
			{
				switch( sCharacterInfo.eChargeType )
				{
				// Loads one round each time the gauge passes the cooldown. For example, with
				// cooldown 2, max 3, count 1 and gauge 1.5, adding 1 gives 2.5, so count becomes 2
				// and the gauge restarts at 0. Reaching the max pins the gauge at the cooldown
				// instead.
				case stCharacterInfo.e_ChargeType.one:
					fChargeGage += fValue;
					if( fChargeCooltime < fChargeGage && btChargeMax > btChargeCount )
					{
						btChargeCount++;
						if( btChargeMax <= btChargeCount )
						{
							// 장전이 끝났으면 게이지는 풀로 충전시켜준다
							fChargeGage = fChargeCooltime;
						}
						else
						{
							// 장전이 다 안됬으면 다른 장전전까지 대기
							fChargeGage = 0f;
						}
					}
					break;
					
				// Reloading happens only when the count is 0, and then it loads all rounds at
				// once; while any round remains, the gauge is held at 0.
				case stCharacterInfo.e_ChargeType.total:
					if( btChargeCount==0 )	// 장전 상태가 0일때만 *리로드는 플레이어의 장진 갯수가 0이 되었갈때 이루어짐
					{
						fChargeGage += fValue;
						if( fChargeCooltime < fChargeGage && btChargeMax > btChargeCount )
						{
							btChargeCount = btChargeMax;
							fChargeGage = fChargeCooltime;
						}
					}
					else
					{
						// 장전이 다 안됬으면 다른 장전전까지 대기
						fChargeGage = 0f;
					}
					break;
					
				}
			}
		}
	}

	public void PicaReLoad()
	{
		// Only pica and mari reload here. The sound manager is assumed present, since its result
		// is used without a null check.
		if( sCharacterInfo.eCharacter!=stCharacterInfo.e_Character.pica && sCharacterInfo.eCharacter!=stCharacterInfo.e_Character.mari )
			return;

		btChargeCount = btChargeMax;	//모두 장전한다.
		fChargeGage = fChargeCooltime;

		CSoundManager pSoundManager = (CSoundManager)Manager( CManager.EManagerID.MI_SOUND_MANAGER );
		pSoundManager.PlayMotionSound( sCharacterInfo.iIndex, "장전" );
	}

	// 풍운다은 스킬때문에 스킬게이지를 리셋해주는 함수
	public void ResetSkillGage()
	{
		// Zeros every equipped gauge through the property, so on rotation maps fSaveSkillGage is
		// zeroed as well.
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;
			pEquipSkill.fSkillGage = 0f;
		}
	}

	// 콤보 초기화
	public void ResetComboGage()
	{
		fComboFireTime = 0f;
		iComboCount = 0;
	}

	/// <summary>
	/// btUseSkillSlot defaults to 255, so this returns null until that field is set to a slot some
	/// equipped skill uses.
	/// </summary>
	public cEquipSkill GetUseEquipSkill()
	{
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;

			if( pEquipSkill.btSlot==btUseSkillSlot )
			{
				return pEquipSkill;
			}
		}

		return null;
	}

	/// <summary>
	/// Always clears bSkillUnbeatAble and unreserves each running skill's equipped skill. Kept
	/// entries are: index 9000 unless bAutoGetItemClear is set, hammer6 when bDied is set, and
	/// ginger1 or fighter2 when bNextRotationRound is set. With bDestroy, entries are destroyed but
	/// stay in the list; otherwise they are removed, and i is stepped back so the element that
	/// shifts into place is not skipped. Null entries are never removed.
	/// </summary>
	public void ClearPlayerSKill( bool bDestroy=false, bool bAutoGetItemClear=false, bool bNextRotationRound=false, bool bDied=false )	// true:파일 해제 false:리스트 삭제
	{
		// 사용할 스킬에 대한 정보
		bSkillUnbeatAble = false;

		CPlayerSkill pPlayerSkill = null;
		for( int i=0; i<lstPlayerSkill.Count; i++ )
		{
			pPlayerSkill = lstPlayerSkill[i];

			if( pPlayerSkill!=null )
			{
				pPlayerSkill.pEquipSkill.bReserve=false;
				bool bRemove = true;
				//아이템 획득 스킬은 제외
				if(!bAutoGetItemClear && pPlayerSkill.sSkillInfo.iIndex==9000)
					bRemove=false;

				if( bDied && pPlayerSkill.sSkillInfo.eType==stSkillInfo.e_Type.hammer6 )//해머 무한 대쉬
					bRemove = false;

				if( bNextRotationRound )
				{
					if( pPlayerSkill.sSkillInfo.eType==stSkillInfo.e_Type.ginger1 ||	// 징카 더블점프
						pPlayerSkill.sSkillInfo.eType==stSkillInfo.e_Type.fighter2 )	// 바람의 정령 스킬
						bRemove = false;
				}

				if( bRemove )
				{
					// 사용할 스킬에 대한 정보
					if( bDestroy )
						pPlayerSkill.OnDestroy();
					else
					{
						lstPlayerSkill.RemoveAt( i );
						pPlayerSkill = null;
						--i;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the first running skill with that skill index. The charge methods use this to tell
	/// whether an equipped skill is in use. An int argument binds here, while a byte argument binds
	/// to the slot overload below.
	/// </summary>
	public CPlayerSkill GetHavePlayerSkill( int iIndex )
	{
		// 사용할 스킬에 대한 정보
		CPlayerSkill pCheckPlayerSkill = null;
		for( int i=0; i<lstPlayerSkill.Count; i++ )
		{
			pCheckPlayerSkill = lstPlayerSkill[i];
			if( pCheckPlayerSkill==null ) continue;

			if( pCheckPlayerSkill.sSkillInfo.iIndex==iIndex )
			{
				return pCheckPlayerSkill;
			}
		}

		return null;
	}

	public CPlayerSkill GetHavePlayerSkill( stSkillInfo.e_Type eType )
	{
		// 사용할 스킬에 대한 정보
		CPlayerSkill pCheckPlayerSkill = null;
		for( int i=0; i<lstPlayerSkill.Count; i++ )
		{
			pCheckPlayerSkill = lstPlayerSkill[i];
			if( pCheckPlayerSkill==null ) continue;

			if( pCheckPlayerSkill.sSkillInfo.eType==eType )
			{
				return pCheckPlayerSkill;
			}
		}

		return null;
	}
	public CPlayerSkill GetHavePlayerSkill( stSkillInfo.e_InvokeType eInvokeType )
	{
		// 사용할 스킬에 대한 정보
		CPlayerSkill pCheckPlayerSkill = null;
		for( int i=0; i<lstPlayerSkill.Count; i++ )
		{
			pCheckPlayerSkill = lstPlayerSkill[i];
			if( pCheckPlayerSkill==null ) continue;

			if( pCheckPlayerSkill.sSkillInfo.eInvokeType==eInvokeType )
			{
				return pCheckPlayerSkill;
			}
		}

		return null;
	}

	/// <summary>
	/// Also counts null entries, so it reports true as long as the list holds anything.
	/// </summary>
	public bool ActivePlayerSkill()
	{
		return ( lstPlayerSkill.Count!=0 );
	}

	/// <summary>
	/// Later entries overwrite earlier ones, so the result is the last running skill that is either
	/// not a buff or a buff whose none-buff motion has not ended.
	/// </summary>
	public CPlayerSkill GetHaveNoneBuffPlayerSkill()
	{
		// 사용할 스킬에 대한 정보
		CPlayerSkill pReturnSkill = null;
		CPlayerSkill pCheckPlayerSkill = null;
		for( int i=0; i<lstPlayerSkill.Count; i++ )
		{
			pCheckPlayerSkill = lstPlayerSkill[i];
			if( pCheckPlayerSkill==null ) continue;

			if( pCheckPlayerSkill.sSkillInfo.bBuffType && !pCheckPlayerSkill.GetNoneBuffMotionEnd() )
			{
				pReturnSkill = pCheckPlayerSkill;
			}
			else if( !pCheckPlayerSkill.sSkillInfo.bBuffType )
			{
				pReturnSkill = pCheckPlayerSkill;
			}
		}

		return pReturnSkill;
	}

	public CPlayerSkill GetHavePlayerSkill( byte btSlot )
	{
		// 사용할 스킬에 대한 정보
		CPlayerSkill pCheckPlayerSkill = null;
		for( int i=0; i<lstPlayerSkill.Count; i++ )
		{
			pCheckPlayerSkill = lstPlayerSkill[i];
			if( pCheckPlayerSkill==null ) continue;

			if( pCheckPlayerSkill.pEquipSkill.btSlot==btSlot )
			{
				return pCheckPlayerSkill;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the last non-null running skill, or null if there is none.
	/// </summary>
	public CPlayerSkill GetHavePlayerSkill()
	{
		// 사용할 스킬에 대한 정보
		CPlayerSkill pReturnPlayerSkill = null;
		CPlayerSkill pCheckPlayerSkill = null;
		for( int i=0; i<lstPlayerSkill.Count; i++ )
		{
			pCheckPlayerSkill = lstPlayerSkill[i];
			if( pCheckPlayerSkill==null ) continue;

			pReturnPlayerSkill = pCheckPlayerSkill;
		}

		return pReturnPlayerSkill;
	}

	/// <summary>
	/// Returns the first equipped skill in that slot, or null; unlike the loops above, entries are
	/// read without a null check.
	/// </summary>
	public cEquipSkill GetEquipSkillInfo( byte btSlot )
	{
		for( int i=0; i<lstEquipSkill.Count; i++ )
		{
			if( lstEquipSkill[i].btSlot==btSlot )
			{
				return lstEquipSkill[i];
			}
		}

		return null;
	}

	public cEquipSkill GetEquipSkillInfoByIndex( int iIndex )
	{
		for( int i=0; i<lstEquipSkill.Count; i++ )
		{
			if( lstEquipSkill[i].iIndex==iIndex )
			{
				return lstEquipSkill[i];
			}
		}

		return null;
	}

	public cEquipSkill GetEquipSkillInfoByInvokeType( stSkillInfo.e_InvokeType eInvokeType )
	{
		for( int i=0; i<lstEquipSkill.Count; i++ )
		{
			if( lstEquipSkill[i].sSkillInfo.eInvokeType==eInvokeType )
			{
				return lstEquipSkill[i];
			}
		}

		return null;
	}
	
	/// <summary>
	/// True only when a skill in the slot exists and its gauge has reached the maximum; an unknown
	/// slot gives false. IsSkillGaugeActive applies the same test.
	/// </summary>
	public bool IsPossibleActiveSkill( byte btSlot )
	{
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;

			if( pEquipSkill.btSlot==btSlot )
			{
				if( pEquipSkill.fMaxSkillGage <= pEquipSkill.fSkillGage )
					return true;

				return false;
			}
		}

		return false;
	}

	public bool IsSkillGaugeActive( byte btSlot )
	{
		for( byte i=0; i<lstEquipSkill.Count; i++ )
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if( pEquipSkill==null ) continue;

			if( pEquipSkill.btSlot==btSlot )
			{
				if( pEquipSkill.fMaxSkillGage <= pEquipSkill.fSkillGage )
					return true;

				return false;
			}
		}

		return false;
	}

	/// <summary>
	/// Appends without checking for duplicates; the lookups above return the first match by index,
	/// type or slot, and the no-argument one the last.
	/// </summary>
	public void AddSkill(CPlayerSkill pPlayerSkill)
	{
		lstPlayerSkill.Add( pPlayerSkill );
	}

	/// <summary>
	/// Same lookup as cEquipSkill.Manager: null when the CGamePlay singleton is absent or
	/// destroyed.
	/// </summary>
	private CManager Manager(CManager.EManagerID eManagerID)
	{
		if( (UnityEngine.Object)CSingletonMono<CGamePlay>.Instance==null ) return null;
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}
}
