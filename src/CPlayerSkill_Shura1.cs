/*
 * Runs a two-phase grip skill for a player unit. In the first animation phase it picks an aim
 * point, seizes eligible units near it, freezes them and lifts them; in the second it fires at
 * most one missile at that point. Update drives a sub-state of 1 or 2, and each phase first waits
 * until the animator reports the expected state. SturnProcess and Sturn share the grip dictionary,
 * which keeps each seized unit's original position, grip time and effect handle so SturnOff can
 * restore it. Released indices go into an end list so a unit is not seized again, and OnDestroy
 * releases all grips and removes related triggers.
 */
using UnityEngine;
using System.Collections.Generic ;

public class CPlayerSkill_Shura1 : CPlayerSkill 
{
	#region 내부 클래스.
	/// <summary>
	/// Per-unit grip record: v3Pos is the position at seizing, used both as the base of the lift
	/// and as the place the unit is put back; fTime is the seize time; sEffect is the field effect
	/// handle, 0 when none was created.
	/// </summary>
	public class cGripInfo
	{
		public Vector3 v3Pos ;
		public float fTime ;
		public short sEffect ;
		public Vector3 v3NowPos ;
		public cGripInfo( Vector3 _v3Pos, float _fTime, short _sEffect ) {
			v3NowPos = v3Pos = _v3Pos ;
			fTime = _fTime ;
			sEffect = _sEffect ;
		}
	}
	#endregion

	
	#region 멤변 변수.
	/// <summary>
	/// Grows only in sub-state 1, so in phase 2 it tells how long the first phase lasted.
	/// </summary>
	private float m_fUpdateTime;
	/// <summary>
	/// Only the values 1 (first animation) and 2 (second animation) are used.
	/// </summary>
	private byte m_btSubState ;
	/// <summary>
	/// Reset to false on each sub-state change so the phase waits for its animation to really
	/// start.
	/// </summary>
	private bool m_bMotion;
	private bool m_bAttack ;
	private Vector3	m_v3TargetPosition;
	private CUnit m_pTargetUnit ;

	/// <summary>
	/// Keyed by unit index; entries are removed only for user units whose hold time ran out.
	/// </summary>
	private Dictionary<int, cGripInfo> m_dicSturnUnit = new Dictionary<int, cGripInfo>() ;
	/// <summary>
	/// Holds the nearest target plus scanned units, at most three in total, and is read only when
	/// the skill type is shura1.
	/// </summary>
	private List<CUnit> m_lstTargetUnit = new List<CUnit>() ;

	/// <summary>
	/// Once set, CheckButton moves to sub-state 2 as soon as fMotionDelay has elapsed.
	/// </summary>
	private bool m_bCheckButton = false;
	private bool m_bCreateMissileTime;
	private float m_fCreateMissileTime;

	private float m_fMinimunSturnTime ;
	private bool m_bFirstAttack = false ;
	private bool m_bSecondAttack = false ;

	/// <summary>
	/// Indices of released units; Sturn skips them.
	/// </summary>
	private List<int> m_lstEndUnit = new List<int>() ;

	private bool m_bButtonClick = true;
	private bool m_bPrevButtonClick = true;

	/// <summary>
	/// Becomes true on the first applied grip; without it no missile is fired.
	/// </summary>
	private bool m_bExistGrip = false ;
	#endregion

	#region Public instance methods.

	public CPlayerSkill_Shura1()	: base () {

	}

	public override void Start(){
		m_fUpdateTime = 0f ;
		m_bMotion = false ;
		m_bAttack = false ;
		m_btSubState = 1 ;
		
		m_pUnit.SetAnimState( CAnimatorController.e_State.Skill1 ) ;
	}

	/// <summary>
	/// Grips are released first so seized units get their flags and positions back; shake and
	/// vibrate triggers are removed by type for all units, the others only for this unit's index.
	/// </summary>
	public override void OnDestroy(){
		SturnOff() ;

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove)) ;
		pTriggerManager.RemoveTrigger(typeof(CTriggerShakeCamera)) ;
		pTriggerManager.RemoveTrigger(typeof(CTriggerVibrate)) ;
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerCreateMissile)) ;
		pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerDamageAreaCircle)) ;
		CommonOnDestroy() ;
	}

	public override void Update(){
		// A roll cancels the skill at once.
		if(m_pUnit.pUnitInfo.bRoll){
			OnDestroy();
			return;
		}

		CheckButton();

		CAnimatorController.e_State eState = m_pUnit.GetAnimState() ;
		if( m_btSubState == 1 )
		{
			m_fUpdateTime += Time.deltaTime ;
			if( m_bMotion == false )
			{
				if( eState == CAnimatorController.e_State.Skill1 )
				{
					m_bMotion = true ;
				}
				else
				{
					m_pUnit.SetAnimState( CAnimatorController.e_State.Skill1 ) ;
				}
			}
			else
			{
				if( m_bAttack == false )
				{
					m_bAttack = true ;

					CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
					CUnit pTargetUnit = pUnitManager.SearchToNearestEnemy(m_pUnit, false , true);
					// The aim point defaults to fSearchDistance straight ahead and moves onto the
					// nearest enemy only if it can be gripped and is closer than fSearchDistance
					// plus fPlusRange.
					m_v3TargetPosition = m_pUnit.pMove.vPosition + m_pUnit.pVisual.pTransform.forward * m_sSkillLevel.fSearchDistance ;
					if(pTargetUnit != null && pUnitManager.PossibleCyonicGrip( pTargetUnit ) )
					{
						float fDistance = Vector3.Distance(m_pUnit.pMove.vPosition, pTargetUnit.pMove.vPosition);
						if ((fDistance < m_sSkillLevel.fSearchDistance + m_pUnit.pPlayerInfo.fPlusRange))
						{
							m_v3TargetPosition = pTargetUnit.pMove.vPosition ;
							m_pTargetUnit = pTargetUnit ;
							m_lstTargetUnit.Add( m_pTargetUnit ) ;
						}
					}

					// Units within fAttackDistance (2D) of the aim point that can be gripped and
					// attacked are added without duplicates until the list holds three, e.g. the
					// nearest target plus two more.
					if( m_sSkillInfo.eType == stSkillInfo.e_Type.shura1 )
					{
						CUnit pUnit = null;
						for(int i = 0; i < pUnitManager.lstUnit.Count; ++i)
						{
							pUnit = pUnitManager.lstUnit[i];

							//잡을수있다면..
							if( pUnitManager.PossibleCyonicGrip( pUnit ) && CDefine.GetDistance2D ( m_v3TargetPosition, pUnit.pMove.vPosition ) <= m_sSkillLevel.fAttackDistance
							   && pUnitManager.AttackAble( m_pUnit, pUnit, true, true, false ) && m_lstTargetUnit.Exists( (value)=> { return pUnit == value ;} ) == false )
							{
								m_lstTargetUnit.Add( pUnit ) ;
								if( m_lstTargetUnit.Count >= 3 )
								{
	
									break ;
								}
							}
						}
					}
					
					//타겟 방향 지정.
					m_v3TargetPosition.y = 0 ;
					m_pUnit.SetTargetRotation(m_pUnit.pMove.vPosition, m_v3TargetPosition ) ;
					m_pUnit.pMove.v2UIPosition = Vector2.zero ;
				}

				// Runs every frame of the first phase so seized units keep being held and lifted.
				SturnProcess();

				//스킬이 끝나가고 있다면...
				if( eState != CAnimatorController.e_State.Skill1)
				{
					// The animator leaving Skill1 moves to phase 2; CheckButton can do this
					// earlier.
					m_btSubState = 2 ;
					m_bMotion = false ;
				}
			}
		}
		else if( m_btSubState == 2 )
		{
			if( m_bMotion == false )
			{
				if( eState == CAnimatorController.e_State.S_Second1 )
				{
					m_bMotion= true ;
					// The missile waits 0.1 s scaled by animation speed, e.g. 0.05 s at fAnimSpeed
					// 2.
					m_fCreateMissileTime = Time.time + ( 0.1f / m_sSkillLevel.fAnimSpeed ) ; 
				}
				else
				{
					m_pUnit.SetAnimState( CAnimatorController.e_State.S_Second1 ) ;
				}

				SturnProcess();
			}
			else
			{
				// Grips keep being refreshed only until the missile moment.
				if( Time.time <= m_fCreateMissileTime )
				{
					SturnProcess();
				}

				// Fires once, and only if at least one unit was ever seized.
				if( m_fCreateMissileTime <= Time.time && m_bCreateMissileTime == false && m_bExistGrip == true )
				{
					m_bCreateMissileTime = true ;

					int iIncrease = 0 ;
					// A longer first phase picks a later missile entry: over 0.7 s adds 2 to
					// iMissileIndex, over 0.35 s adds 1, e.g. 0.5 s uses iMissileIndex + 1.
					if( 0.7f < m_fUpdateTime )
						iIncrease = 2 ;
					else if( 0.35f < m_fUpdateTime )
						iIncrease = 1 ;

					CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER) ;
					stMissileInfo MInfo = pMissileManager.GetMissileInfo( m_sSkillLevel.iMissileIndex + iIncrease ) ;
					// The one-shot flag is already set, so nothing is retried and only this
					// frame's end check is skipped.
					if( MInfo.iIndex == 0 )
						return ;

					CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
					pTriggerManager.CreateTrigger( new CTriggerShakeCamera( Time.time+0.1f, 0f, 0.3f, 20f, 0.2f, CTriggerShakeCamera.e_ShakeDirection.leftRight) ) ;
					// Vibration only when this unit belongs to the local user.
					if( m_pUnit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )
						pTriggerManager.CreateTrigger ( new CTriggerVibrate( Time.time+0.1f, 0f, 100 ) ) ;
					pTriggerManager.CreateTrigger( new CTriggerCreateMissile ( Time.time, 0f, m_pUnit.iIndex, 0, m_v3TargetPosition, MInfo.iIndex, 
					                                                          MInfo.strLaunchSound, m_sSkillInfo.iIndex ) );
				}

				//스킬이 끝났다면...
				if( (m_btSubState == 1 && eState != CAnimatorController.e_State.Skill1 )|| (m_btSubState == 2 && eState != CAnimatorController.e_State.S_Second1 )  )
				{
					// Ends the skill once the animator has left S_Second1.
					OnDestroy();
				}
			}
		}

		

	}

	public override bool Shoot(Ray ray){
		return false;
	}
	public override void DamageAfterProcess() {
        if (m_pOtherUnit == null)
            return;

	}

	public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0f) {
        if (m_pOtherUnit == null)
            return;

	}

	#endregion


	#region Private instance methods.


	/// <summary>
	/// A false-to-true change between the previous and current button flags latches m_bCheckButton;
	/// while latched, after the aim search and before phase 2, phase 2 starts once m_fUpdateTime
	/// reaches fMotionDelay.
	/// </summary>
	private void CheckButton()
	{
		if( m_bCheckButton == false && m_bPrevButtonClick == false && m_bButtonClick == true )
			m_bCheckButton = true ;

		if( m_bCheckButton == true && m_btSubState != 2 && m_bAttack == true )
		{
			if( m_sSkillLevel.fMotionDelay <= m_fUpdateTime )
			{
				m_btSubState = 2 ;
				m_bMotion = false ;
			}
		}

		m_bPrevButtonClick = m_bButtonClick;
	}

	/// <summary>
	/// Shura1 holds only the pre-picked targets; other types re-scan all units on every call with
	/// no count limit. The first call creates one damage trigger per seized index other than 0; the
	/// second sets m_bCheckButton if nobody is seized or all seized units are missing or dead,
	/// letting the phase end early.
	/// </summary>
	private void SturnProcess()
	{
		if( m_sSkillInfo.eType == stSkillInfo.e_Type.shura1 )
		{
			for( int i = 0 ; i < m_lstTargetUnit.Count ; ++i )
			{
				Sturn( m_lstTargetUnit[i] ) ;
			}
		}
		else
		{
			CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			CUnit pUnit = null;
			for(int i = 0; i < pUnitManager.lstUnit.Count; ++i)
			{
				pUnit = pUnitManager.lstUnit[i];

				//잡을수있다면..
				if( pUnitManager.PossibleCyonicGrip( pUnit ) && CDefine.GetDistance2D ( m_v3TargetPosition, pUnit.pMove.vPosition ) <= m_sSkillLevel.fAttackDistance
				   && pUnitManager.AttackAble( m_pUnit, pUnit, true, true, false ) )
				{
                    Sturn(pUnit);
				}

			}
		}

		if( m_bFirstAttack == false )
		{
			m_bFirstAttack = true ;

			CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
			foreach( int iSturnIndex in m_dicSturnUnit.Keys )
			{
				//마음대로데미지..
				if( iSturnIndex != 0 )
					pTriggerManager.CreateTrigger( new CTriggerSkillDamage(Time.time, 0f, m_pUnit.iIndex, iSturnIndex,m_sSkillInfo.iIndex , 0.5f ) );
			}

		}
		else if( m_bSecondAttack == false )
		{
			m_bSecondAttack = true ;
			if( m_dicSturnUnit.Count == 0 )
				m_bCheckButton = true ;
	
			CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
			bool bEndSturn = true ;
			foreach( int iSturnIndex in m_dicSturnUnit.Keys )
			{
				CUnit pUnit = pUnitManager.GetUnit( iSturnIndex, false ) ;
				if( pUnit != null && pUnit.pUnitInfo != null && pUnit.pUnitInfo.bDied == false )
				{
					bEndSturn = false ;
					break ;
				}
			}

			if( bEndSturn )
				m_bCheckButton = true ;
		}
	}

	private void Sturn( CUnit pUnit )
	{
		if( pUnit == null )
			return ;
		
		if( pUnit.pUnitInfo == null )
			return ;
		
		if( pUnit.pUnitInfo.bDied == true )
			return ;

		if( m_lstEndUnit.Exists( (value)=>{ return pUnit.iIndex == value ; } ) == true )
			return ;

		// On first contact the position and time are recorded, a field effect is spawned there,
		// the unit is idled and tinted for 5 s, and a user fighter gets skill charge for the hit
		// state.
		if( m_dicSturnUnit.ContainsKey( pUnit.iIndex) == false )
		{
			short sEffectIndex = 0;
            CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
			CVisual pEffect = pUIManager.AddDamageFX("Prefabs/FX/FX_shura_field02", pUnit.pMove.vPosition,0f,0f,false,false) ;
			if(pEffect != null)
				sEffectIndex = pEffect.sVisualIndex;
			m_dicSturnUnit.Add( pUnit.iIndex, new cGripInfo( pUnit.pMove.vPosition, Time.time, sEffectIndex) ) ;
			pUnit.Idle() ;

            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManager.CreateTrigger( new CTriggerUpdateChangeShaderColor(Time.time, 5f, pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", CDefine.colorDamage,"_OutlineColor", CDefine.colorDamage ) );

			if( pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter )
				pUnit.pPlayerInfo.CalcPercentChargeSkill( pUnit, stSkillInfo.e_InvokeType.hitStateTime ,0f );
		}

		float fTime = Time.time - m_dicSturnUnit[pUnit.iIndex].fTime ;

		pUnit.pUnitInfo.bMotionStop = true ;
		pUnit.pUnitInfo.bCyonicGrip = true ;

		Vector3 v3NewPos = m_dicSturnUnit[pUnit.iIndex].v3Pos ;
		// The lift grows from the recorded position by fAttackInterval per second and is capped at
		// a world height of 1.5, e.g. from y 0 with interval 2 it is 1.0 after 0.5 s and stays at
		// 1.5 from 0.75 s.
		v3NewPos.y += fTime * m_sSkillLevel.fAttackInterval ;
		if( 1.5f < v3NewPos.y)
			v3NewPos.y = 1.5f ;

		pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = v3NewPos ;

		m_bExistGrip = true ;

		if( pUnit.eUnitType == CUnit.e_UnitType.user )
		{
            // Hold time shrinks by the stateTimeReduce stat as a percent, e.g. fAttackDelay 2 with
            // a stat of 25 gives 1.5 s.
            float fDelay = m_sSkillLevel.fAttackDelay - m_sSkillLevel.fAttackDelay * pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.stateTimeReduce, true) * 0.01f;
			if( fDelay < fTime )
			{
				// SturnOff reads the dictionary entry, so it must run before Remove.
				SturnOff( pUnit.iIndex ) ;
				m_dicSturnUnit.Remove( pUnit.iIndex ) ;
			}
		}
	}

	/// <summary>
	/// Releases every seized unit but leaves the dictionary filled; the end list keeps them from
	/// being seized again.
	/// </summary>
	private void SturnOff()
	{
		foreach( int iUnitIndex in m_dicSturnUnit.Keys )
		{
			SturnOff( iUnitIndex ) ;
		}
	}

	/// <summary>
	/// Units the manager no longer finds are skipped entirely and are not added to the end list.
	/// </summary>
	private void SturnOff( int iUnitIndex )
	{
		CUnitManager	pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER) ;
		CUnit	pUnit = pUnitManager.GetUnit(iUnitIndex, false) ;
		if( pUnit != null &&  pUnit.pUnitInfo != null)
		{
			pUnit.pUnitInfo.bMotionStop = false ;
			pUnit.pUnitInfo.bCyonicGrip = false ;

			// Puts the unit back at its seize position, undoing the lift.
			pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = m_dicSturnUnit[iUnitIndex].v3Pos ;
            
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
            pTriggerManager.RemoveTrigger(pUnit.sVisualIndex, typeof(CTriggerUpdateChangeShaderColor));

			CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
			// Turns off the field effect through its stored handle.
			pVisualManager.SetUseVisual(m_dicSturnUnit[iUnitIndex].sEffect, false);

			m_lstEndUnit.Add( pUnit.iIndex ) ;
		}
	}

	#endregion
}
