/*
 * Drives a unit's Animator state machine, and optionally its NavMeshAgent and weapon trails, from
 * gameplay code. Callers set integer and float parameters such as iState, fSubState and
 * fMotionIndex on every Animator under the object, and read the current state back by looking up
 * the Animator tag hash in a static table. SetUnit binds the unit and resets per-unit state.
 * baseStart, which derived classes call, copies the root Animator setup to the child Animators,
 * builds the two static hash tables once per process, applies the Idle motion index and only then
 * flags the unit's animator as loaded, which SetAnimState requires. baseUpdate keeps pushing Die
 * until the Animator reports it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Guarantees an Animator on this object, so the GetComponent call in baseStart has one to return
/// and copy from.
/// </summary>
[RequireComponent (typeof(Animator))]

public class CAnimatorController : MonoBehaviour
{
	/// <summary>
	/// The flag and the table are static, so every instance shares one state-tag table, filled once
	/// by AnimStateTagHash.
	/// </summary>
	public static bool m_bInitStateTagHash = false;
	public static Dictionary<int, e_State> m_dicStateTagHash = new Dictionary<int, e_State>();

	/// <summary>
	/// Set only after the table is fully built, so if the visual control or its motion table is
	/// unavailable, a later baseStart tries the build again.
	/// </summary>
	public static bool m_bInitSubStateNameHash = false;
	public static Dictionary<int, string> m_dicSubStateNameHash = new Dictionary<int, string>();

	/// <summary>
	/// Trail references are all optional; TrailEnable null-checks each one before using it.
	/// </summary>
	[SerializeField] private MeleeWeaponTrail _trail1;
	[SerializeField] private MeleeWeaponTrail _trail2;

	[SerializeField] private Xft.XWeaponTrail _XWeaponTrail1;
	[SerializeField] private Xft.XWeaponTrail _XWeaponTrail2;
	[SerializeField] private Xft.XWeaponTrail _XWeaponTrail3;
	[SerializeField] private Xft.XWeaponTrail _XWeaponTrail4;
	[SerializeField] private Xft.XWeaponTrail _XWeaponTrail5;

	/// <summary>
	/// Values are the integers written to the Animator "iState" parameter and encoded in state
	/// tags; the gaps (18 to 20, 26 to 30, 35 to 39 and others) have no names.
	/// </summary>
	public enum e_State
	{
		/// <summary>
		/// Returned whenever the object is inactive, no Animator is set, or a tag hash is not in
		/// the table.
		/// </summary>
		None = -1,	

		// Basic
		Idle		=0,
		Walk		=1,
		Run			=2,
		Jump		=3,

		// Combat
		AttackReady			=4,

		// Gun
		AttackIdle			=5,
		AttackShoot			=6,
		AttackReload		=7,

		// Common				
		Roll		=8,
		Hit			=9,
		Attack		=10,
		HitByAttack	=11,

		// Add
		Swim		=12,
		Fly			=13,
		Attack2		=14,
		Attack3		=15,
		Attack4		=16,
		Attack5		=17,
			
		// Common		
		HideSit		=21,
		HideIdle	=22,
		HideUp		=23,
		Casting		=24,
		Spawn		=25,

		// Result				
		Die			=31,
		Win			=32,
		Lose		=33,

		// Select
		Select		=34,

		// Normal
		AttackPress	=40,
		Skill1		=41,
		Skill2		=42,
		Skill3		=43,
		Skill4		=44,
		Skill5		=45,
		Skill6		=46,
		Skill7		=47,

		// Common
		DashStart	=51,
		DashMid		=52,
		DashEnd		=53,


		// Second
		S_Second1       =61,
		S_Second2       =62,
		S_Second3       =63,
		S_Second4       =64,
		S_Second5       =65,
		S_Second6       =66,
		S_Second7       =67,

		// Third
		S_Third1		=71,
		S_Third2		=72,
		S_Third3		=73,
		S_Third4		=74,
		S_Third5		=75,
		S_Third6		=76,
		S_Third7		=77,

		// Fourth
		S_Fourth1		=81,
		S_Fourth2		=82,
		S_Fourth3		=83,
		S_Fourth4		=84,
		S_Fourth5		=85,
		S_Fourth6		=86,
		S_Fourth7		=87,

		// Fifth
		S_Fifth1		=91,
		S_Fifth2		=92,
		S_Fifth3		=93,
		S_Fifth4		=94,
		S_Fifth5		=95,
		S_Fifth6		=96,
		S_Fifth7		=97,



		mon_attackready_run	   =99,	
		mon_attackready_run_idle = 100,
		mon_attackready		   =101,
		mon_bounce_108		   =102,
		mon_crying			   =103,
		mon_headbanging_108	   =104,
		mon_liehit_108		   =105,
		mon_standing_108	   =106,
		mon_groggy			   =107,
		mon_teleport_start	   =108,
		mon_teleport_end	   =109,
		mon_fall_start		   =110,
		mon_fall_mid		   =111,
		mon_fall_end		   =112,
		mon_fall_hit		   =113,
		mon_defence_start	   =114,
		mon_defence_mid		   =115,
		mon_defence_end		   =116,
		mon_jump_start         =117,
		mon_jump_mid		   =118,
		mon_jump_end		   =119,


		/// <summary>
		/// AnimStateTagHash registers values 0 to 119 only, so Max and Anger (which follows as 121)
		/// are never returned by GetStateToHash.
		/// </summary>
		Max = 120,

		// Named by callers only: no animator state carries it.
		Anger,
	};
	
	protected Animator pAnimator = null;
	/// <summary>
	/// Every Animator under this object, including inactive ones; all parameter setters write to
	/// each entry so they stay in step.
	/// </summary>
	private Animator[] pAnimators = null;
	protected Rigidbody pRigidbody = null;
	protected bool m_bActiveIK = false;

	// view info		
	protected CUnit m_pUnit = null;
	/// <summary>
	/// The last state accepted by SetAnimState; the Roll lock compares against it, not against the
	/// Animator.
	/// </summary>
	protected int m_iState = 0;
	protected int m_iPrevState = 0;
	protected	 float m_fStateEnterTime = 0.0f;

	// combat info
	bool	m_bDoDieMotion = false;

	// Animation Info
	protected CAnimInfo m_pAnimInfo = null;

	// Move
	protected Vector3 m_v3NavStopPosition = Vector3.zero;
	protected Quaternion m_qNavStopRotation = Quaternion.identity;
	protected Vector3 m_v3NavDestination = Vector3.zero;
	protected Vector3 m_v3NavPrevDestination = Vector3.zero;
	protected UnityEngine.AI.NavMeshAgent m_pNavMeshAgent = null;
	public UnityEngine.AI.NavMeshAgent pNavMeshAgent { get { return m_pNavMeshAgent; } set { m_pNavMeshAgent = value; } }

	// IK
	protected AvatarIKGoal m_eTargetIK = AvatarIKGoal.LeftHand;
	protected Vector3 m_vIKTargetPos = Vector3.zero;

	// FSM
	protected int m_iOnEnterState = -1;
	protected int m_iPrevCurrentState = -1;
	/// <summary>
	/// Mirrors m_iState on each accepted SetAnimState and is reset to -1 by SetUnit, so
	/// GetInputState reports None until a state is set.
	/// </summary>
	protected int m_iInputOnEnterState = -1;
		
	protected float fWeight = 10.0f;
	protected float fBodyWeight = 0.3f;
	protected float fHeadWeight = 0.6f;
	protected float fEyeWeight = 1.0f;
	protected float fClampWeight = 0.5f;


	public CUnit GetUnit() { return m_pUnit; }
	public void SetDoDieMotion( bool bValue ) { m_bDoDieMotion = bValue; } 


	public CAnimatorController.e_State GetInputState()
	{
		return (CAnimatorController.e_State)m_iInputOnEnterState;
	}


	public Animator GetAnimator() 
	{ 
		return pAnimator;
	}


	/// <summary>
	/// Resets IK and state tracking before the null check, so passing null still clears the
	/// previous unit's state; m_pAnimInfo is not cleared here and keeps its old value for unit
	/// types that don't assign it.
	/// </summary>
	public void SetUnit(CUnit pUnit)
	{
		m_pUnit = pUnit;
		m_bActiveIK = false;
		m_eTargetIK = AvatarIKGoal.LeftHand;
		m_vIKTargetPos = Vector3.zero;
		m_iOnEnterState = -1;
		m_iInputOnEnterState = -1;
		m_iState = 0;
		m_iPrevState = 0;
		m_fStateEnterTime = 0.0f;

		if( pUnit == null )
			return;
		
		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

		switch( m_pUnit.eUnitType )
		{
		// User units only change whether the NavMeshAgent is enabled: disabled under normal move
		// control and enabled under drag, and only when the input manager exists.
		case CUnit.e_UnitType.user:
			CInputManager pInputManager = (CInputManager)Manager(CManager.EManagerID.MI_INPUT_MANAGER);

			if(pInputManager != null)
			{
				switch(CSingleton<CInput>.Instance.eMoveControl)
				{
				case CInput.e_MoveControl.normal:
					UnityEngine.AI.NavMeshAgent unavMeshAgent = m_pUnit.pVisual.pGameObject.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
					unavMeshAgent.enabled = false;
					break;
				case CInput.e_MoveControl.drag:
					UnityEngine.AI.NavMeshAgent navMeshAgent = m_pUnit.pVisual.pGameObject.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
					navMeshAgent.enabled = true;
					break;
				}
			}
			else
			{
			}

			break;
		// Only monsters and mercenaries get per-motion speed and index data; with m_pAnimInfo
		// null, SetMotionSpeed forces speed 1 and SetMotionIndex does nothing.
		case CUnit.e_UnitType.monster:
		case CUnit.e_UnitType.mercenary:
			m_pAnimInfo = pVisualControl.GetAnimInfo(m_pUnit.sCardInfo.iAniNo);
			break;
		case CUnit.e_UnitType.Object:
			break;

		}
	}

	/// <summary>
	/// Call after SetUnit so that m_pAnimInfo is already available for the Idle motion index below.
	/// </summary>
	protected void baseStart()
	{
		pAnimator = GetComponent<Animator>();
		pRigidbody = GetComponent<Rigidbody>();

		// The root Animator is part of this result too, so it receives its own settings, which is
		// harmless.
		pAnimators = gameObject.GetComponentsInChildren<Animator>(true);
		for(int i = 0; i < pAnimators.Length; i++)
		{
			// Copy from Animator
			pAnimators[i].runtimeAnimatorController = pAnimator.runtimeAnimatorController;
			pAnimators[i].avatar = pAnimator.avatar;
			pAnimators[i].cullingMode = pAnimator.cullingMode;
			pAnimators[i].applyRootMotion = pAnimator.applyRootMotion;
		}

		AnimStateTagHash();
		AnimSubStateNameHash();

		// Runs before bAnimatorLoaded is set; SetAnimState rejects every state until that flag is
		// true.
		SetMotionIndex(CAnimatorController.e_State.Idle);

		if(m_pUnit != null)
		{
			m_pUnit.bAnimatorLoaded = true;
		}
	}

	protected void baseUpdate()
	{
		// m_pUnit is read without a null check, so baseUpdate needs SetUnit to have bound a unit
		// first. While reviving from death, a Hit state arms the die motion.
		if( !m_bDoDieMotion && m_pUnit.pUnitInfo.bDied == true && m_pUnit.pUnitInfo.bRevivalIng )
		{
			e_State eState = GetAnimState();
			if( eState == e_State.Hit )
			{
				m_bDoDieMotion = true;
			}
		}
		else if( m_bDoDieMotion )
		{
			// Once armed, Die is requested every update until the Animator's current tag resolves
			// to Die, and then the flag clears.
			e_State eState = GetAnimState();
			if( eState == e_State.Die  )
			{
				m_bDoDieMotion = false;
			}
			else
			{
				SetAnimState( (int)e_State.Die );
			}
		}
	}

	public CAnimatorController.e_State GetAnimState()
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return CAnimatorController.e_State.None;

		CAnimatorController.e_State eState = CAnimatorController.e_State.None;
		if(pAnimator != null)
		{
			// Layer 0 only; the tag hash is mapped back through the table built by
			// AnimStateTagHash.
			eState = GetStateToHash(pAnimator.GetCurrentAnimatorStateInfo(0).tagHash);
		}

		return eState;
	}

	public CAnimatorController.e_State GetNextAnimState()
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return CAnimatorController.e_State.None;

		CAnimatorController.e_State eState = CAnimatorController.e_State.None;
		if(pAnimator != null)
		{
			eState = GetStateToHash(pAnimator.GetNextAnimatorStateInfo(0).tagHash);
		}

		return eState;
	}

	/// <summary>
	/// All Animators receive the same fSubState, so the first one is read; returns 0 when there are
	/// none.
	/// </summary>
	public float GetAnimSubState()
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return 0.0f;

		if(pAnimator != null && 0 < pAnimators.Length)
		{
			return pAnimators[0].GetFloat("fSubState");
		}

		return 0.0f;
	}

	public void SetAnimState(e_State eState, bool bSkillMotion = false)
	{
		SetAnimState((int)eState, bSkillMotion);
	}

	/// <summary>
	/// Gates, in order: inactive object, missing Animator, the monster don't-move skill block, the
	/// same state the unit already reports, animator not yet loaded, the Roll lock, and the pica or
	/// mari rule. Only a call that passes all of them updates the tracking fields and writes
	/// iState.
	/// </summary>
	public void SetAnimState(int iState, bool bSkillMotion = false)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;
		

		if(pAnimator != null)
		{
			// Skill motions, Max and hit or die states skip this block; any other state on a
			// non-user, non-pet unit whose monster info reports a don't-move skill is dropped.
			if(bSkillMotion == false)
			{
				if( iState != (int)e_State.Max )
				{
					if( !HitDieMotion((CAnimatorController.e_State)iState) )
					{
						if( m_pUnit != null && m_pUnit.eUnitType != CUnit.e_UnitType.user && m_pUnit.eUnitType != CUnit.e_UnitType.Pet )
						{
							if( m_pUnit.pMonsterInfo != null )
							{
								if( m_pUnit.pMonsterInfo.ExistsDontMoveSkill() || m_pUnit.pMonsterInfo.ExistsDontMoveSkill2() )
								{
									return;
								}
							}
						}
					}
				}
			}

			if(m_pUnit != null)
			{
				if(m_pUnit.GetAnimState() == (e_State)iState)
				{
					return;
				}

				if(m_pUnit.bAnimatorLoaded == false)
				{
					return;
				}
			}

			// While Roll is the tracked state, only Idle gets through; for example, Roll followed
			// by Run is dropped, while Roll followed by Idle is accepted and clears the lock.
			if( m_iState == (int)e_State.Roll && iState != (int)e_State.Idle )
			{
				return;
			}

			
			// Test
			if(m_pUnit != null && m_pUnit.eUnitType == CUnit.e_UnitType.user)
			{
				// For these two characters, a skill state is refused while the last input state is
				// AttackReady.
				if(m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
				{
					if(m_iInputOnEnterState == (int)CAnimatorController.e_State.AttackReady)
					{
						if(CAnimatorController.SkillMotion((e_State)iState))
						{
							return;
						}
					}
				}
			}

			m_iPrevState = m_iState;
			m_iState = m_iInputOnEnterState = iState;
			m_fStateEnterTime = Time.time;


			// Requesting Die arms the flag that baseUpdate uses to keep pushing Die until it takes
			// effect.
			if( iState == (int)e_State.Die )
			{
				m_bDoDieMotion = true;
			}

			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].SetInteger("iState", iState);
			}
		}
	}

	public void SetAnimSubState(float fSubState)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;

		if(pAnimator != null)
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].SetFloat("fSubState", fSubState);
			}
		}
	}

	/// <summary>
	/// Speed is the table value times fAddSpeed. For example, a table of {"x": 1.5} with fAddSpeed
	/// 2 gives speed 3, an empty table gives 1 × 2 = 2, and a missing table gives 1 with fAddSpeed
	/// ignored.
	/// </summary>
	protected void SetMotionSpeed(e_State eNextState, float fAddSpeed)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;

		if(pAnimator == null)
			return;

		if(m_pAnimInfo == null)
		{
			for(int i = 0; i < pAnimators.Length; i++)
			{
				pAnimators[i].speed = 1.0f;
			}

			return;
		}

		Dictionary<string, float> dicSpeed = m_pAnimInfo.GetAnimSpeed(eNextState);
		if(dicSpeed == null)
		{
			for(int i = 0; i < pAnimators.Length; i++)
			{
				pAnimators[i].speed = 1.0f;
			}

			return;
		}

		if( dicSpeed.Count == 0 )
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].speed = 1.0f * fAddSpeed;
			}
		}
		else
		{
			// Only the first key the dictionary enumeration yields is used, and the break ends the
			// loop after it.
			foreach (string key in dicSpeed.Keys) 
			{
				for (int i = 0; i < pAnimators.Length; i++) 
				{
					pAnimators[i].speed = (float)dicSpeed[key] * fAddSpeed;
				}

				break;
			}
		}

	}


	/// <summary>
	/// Writes the first entry of the state's index table to fMotionIndex as a float; without anim
	/// info or a table, the parameter keeps its last value.
	/// </summary>
	protected void SetMotionIndex(e_State eNextState)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;

		if(pAnimator == null)
			return;

		if(m_pAnimInfo == null)
		{
			return;
		}

		Dictionary<string, int> hashAnimIndex = m_pAnimInfo.GetAnimIndex(eNextState);
		if(hashAnimIndex == null)
			return;
		
		foreach (string key in hashAnimIndex.Keys) 
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].SetFloat("fMotionIndex", (float)hashAnimIndex[key]);
			}
			break;
		}
	}
	
	public void SetMoveSpeed(float fValue)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;
		
		// Move Value
		if(pAnimator != null)
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].SetFloat("fMoveSpeed", fValue);
			}
		}		
	}	



	public void SetMoveX(float fValue)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;
		
		// Move direction X
		if(pAnimator != null)
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].SetFloat("fMoveX", fValue);
			}
		}
	}
	
	public void SetMoveY(float fValue)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;
		
		// Move direction Y
		if(pAnimator != null)
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].SetFloat("fMoveY", fValue);
			}
		}
	}
	
	public void SetMoveZ(float fValue)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;
		
		// Move direction Z
		if(pAnimator != null)
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].SetFloat("fMoveZ", fValue);
			}			
		}
	}
	
	public void SetSpeed(float fValue)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;
		
		if(pAnimator != null)
		{
			for (int i = 0; i < pAnimators.Length; i++) 
			{
				pAnimators[i].speed = fValue;
			}			
		}
	}

	/// <summary>
	/// Returns 0 when inactive or disabled, but 1 when there are no Animators, so callers can't
	/// tell those cases apart by the value alone.
	/// </summary>
	public float GetSpeed()
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return 0.0f;
		
		if(pAnimator != null && 0 < pAnimators.Length)
		{
			return pAnimators[0].speed;
		}
		
		return 1.0f;
	}

	public void SetLookAtWeight(float fWeight)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;

		for (int i = 0; i < pAnimators.Length; i++) 
		{
			pAnimators[i].SetLookAtWeight(fWeight);
		}
	}

	public void SetLookAtWeight(float fWeight, float fBodyWeight, float fHeadWeight, float fEyeWeight, float fClampWeight)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;

		for (int i = 0; i < pAnimators.Length; i++) 
		{
			pAnimators[i].SetLookAtWeight(fWeight, fBodyWeight, fHeadWeight, fEyeWeight, fClampWeight);
		}
	}

	public void SetLookAtPosition(Vector3 v3Position)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;

		for (int i = 0; i < pAnimators.Length; i++) 
		{
			pAnimators[i].SetLookAtPosition(v3Position);
		}
	}

	public void SetLayerWeight(int iValue, float fValue)
	{
		if( !gameObject.activeInHierarchy || !enabled )
			return;

		for (int i = 0; i < pAnimators.Length; i++) 
		{
			pAnimators[i].SetLayerWeight(iValue, fValue);
		}
	}

	/// <summary>
	/// Keys are hashes of "&lt;number&gt;_&lt;name&gt;". For example, Walk (1) hashes "1_Walk".
	/// Values with no name, such as 18, give "18_18".
	/// </summary>
	private void AnimStateTagHash()
	{
		if(m_bInitStateTagHash)
			return;

		// Counts from 0 to 119, so None (-1), Max and Anger get no entry; ContainsKey skips a hash
		// that is already present instead of throwing.
		for(byte i = 0; i < (int)CAnimatorController.e_State.Max; ++i)
		{
			int iHash = Animator.StringToHash(((byte)i).ToString() + "_" + ((CAnimatorController.e_State)i).ToString());
			if( m_dicStateTagHash.ContainsKey(iHash) == false )
				m_dicStateTagHash.Add(iHash, (CAnimatorController.e_State)i);
		}

		m_bInitStateTagHash = true;
	}

	/// <summary>
	/// Collects clip names from the visual control's motion table whose combined digits parse to
	/// more than 1, so that GetSubStateToHash can recognise them by name hash.
	/// </summary>
	private void AnimSubStateNameHash()
	{
		if(m_bInitSubStateNameHash)
			return;

		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		if(pVisualControl == null)
			return;
		
		Dictionary<CAnimatorController.e_State, CAnimInfo.stAnimMotion> dicMotion = pVisualControl.GetDicAnimMotion();
		if(dicMotion == null)
			return;

		foreach(CAnimatorController.e_State state in dicMotion.Keys)
		{
			if(dicMotion[state].lstMotion == null)
				continue;

			for(int i = 0; i < dicMotion[state].lstMotion.Count; ++i)
			{
				string strAnim = dicMotion[state].lstMotion[i];

				// Only Number
				string strNumber = Regex.Replace(strAnim, @"\D", string.Empty);
				if(strNumber == null || strNumber == string.Empty)
					continue;

				// Int32.Parse throws OverflowException when the joined digits exceed the int
				// range, which aborts the build before the flag is set.
				int iPraseNumber = Int32.Parse(strNumber);
				// The animation name is include SubState when index of suffix number is greater than 1.
				if(1 < iPraseNumber)
				{
					int iHash = Animator.StringToHash(strAnim);
					if(m_dicSubStateNameHash.ContainsKey(iHash))
						continue;

					m_dicSubStateNameHash.Add(Animator.StringToHash(strAnim), strAnim);
				}
			}
		}

		m_bInitSubStateNameHash = true;
	}

	// Attack Motion
	public static bool AttackMeleeMotion(CAnimatorController.e_State eState)
	{
		// Returns true for the basic attacks, DashEnd, every skill tier and mon_attackready.
		if(eState == e_State.Attack ||
		   eState == e_State.Attack2 ||
		   eState == e_State.Attack3 ||
		   eState == e_State.Attack4 ||
		   eState == e_State.Attack5 ||
		   eState == e_State.DashEnd ||
		   eState == e_State.Skill1 ||
		   eState == e_State.Skill2 ||
		   eState == e_State.Skill3 ||
		   eState == e_State.Skill4 ||
		   eState == e_State.Skill5 ||
		   eState == e_State.Skill6 ||
		   eState == e_State.Skill7 ||
		   eState == e_State.S_Second1 ||
		   eState == e_State.S_Second2 ||
		   eState == e_State.S_Second3 ||
		   eState == e_State.S_Second4 ||
		   eState == e_State.S_Second5 ||
		   eState == e_State.S_Second6 ||
		   eState == e_State.S_Second7 ||
		   eState == e_State.S_Third1 ||
		   eState == e_State.S_Third2 ||
		   eState == e_State.S_Third3 ||
		   eState == e_State.S_Third4 ||
		   eState == e_State.S_Third5 ||
		   eState == e_State.S_Third6 ||
		   eState == e_State.S_Third7 ||
		   eState == e_State.S_Fourth1 ||
		   eState == e_State.S_Fourth2 ||
		   eState == e_State.S_Fourth3 ||
		   eState == e_State.S_Fourth4 ||
		   eState == e_State.S_Fourth5 ||
		   eState == e_State.S_Fourth6 ||
		   eState == e_State.S_Fourth7 ||
		   eState == e_State.S_Fifth1 ||
		   eState == e_State.S_Fifth2 ||
		   eState == e_State.S_Fifth3 ||
		   eState == e_State.S_Fifth4 ||
		   eState == e_State.S_Fifth5 ||
		   eState == e_State.S_Fifth6 ||
		   eState == e_State.S_Fifth7 ||
		   eState == e_State.mon_attackready
		   )
			return true;

		return false;
	}

	// Attack -> Skill Motion
	public static bool AttackTotalMotion(CAnimatorController.e_State eState)
	{
		// The melee set without mon_attackready, plus the ready, idle and shoot attack stances.
		if(eState == e_State.Attack ||
		   eState == e_State.Attack2 ||
		   eState == e_State.Attack3 ||
		   eState == e_State.Attack4 ||
		   eState == e_State.Attack5 ||
		   eState == e_State.DashEnd ||
		   eState == e_State.Skill1 ||
		   eState == e_State.Skill2 ||
		   eState == e_State.Skill3 ||
		   eState == e_State.Skill4 ||
		   eState == e_State.Skill5 ||
		   eState == e_State.Skill6 ||
		   eState == e_State.Skill7 ||
		   eState == e_State.S_Second1 ||
		   eState == e_State.S_Second2 ||
		   eState == e_State.S_Second3 ||
		   eState == e_State.S_Second4 ||
		   eState == e_State.S_Second5 ||
		   eState == e_State.S_Second6 ||
		   eState == e_State.S_Second7 ||
		   eState == e_State.S_Third1 ||
		   eState == e_State.S_Third2 ||
		   eState == e_State.S_Third3 ||
		   eState == e_State.S_Third4 ||
		   eState == e_State.S_Third5 ||
		   eState == e_State.S_Third6 ||
		   eState == e_State.S_Third7 ||
		   eState == e_State.S_Fourth1 ||
		   eState == e_State.S_Fourth2 ||
		   eState == e_State.S_Fourth3 ||
		   eState == e_State.S_Fourth4 ||
		   eState == e_State.S_Fourth5 ||
		   eState == e_State.S_Fourth6 ||
		   eState == e_State.S_Fourth7 ||
		   eState == e_State.S_Fifth1 ||
		   eState == e_State.S_Fifth2 ||
		   eState == e_State.S_Fifth3 ||
		   eState == e_State.S_Fifth4 ||
		   eState == e_State.S_Fifth5 ||
		   eState == e_State.S_Fifth6 ||
		   eState == e_State.S_Fifth7 ||

		   eState == e_State.AttackReady ||
		   eState == e_State.AttackIdle ||
		   eState == e_State.AttackShoot
		   )
			return true;
		
		return false;
	}

	// Attack Motion
	public static bool SkillMotion(CAnimatorController.e_State eState)
	{
		// Returns true for Skill1 to Skill7 and every S_ tier; SetAnimState, the pica and mari
		// rule and TrailEnable depend on this set.
		if(eState == e_State.Skill1 ||
		   eState == e_State.Skill2 ||
		   eState == e_State.Skill3 ||
		   eState == e_State.Skill4 ||
		   eState == e_State.Skill5 ||
		   eState == e_State.Skill6 ||
		   eState == e_State.Skill7 ||
		   eState == e_State.S_Second1 ||
		   eState == e_State.S_Second2 ||
		   eState == e_State.S_Second3 ||
		   eState == e_State.S_Second4 ||
		   eState == e_State.S_Second5 ||
		   eState == e_State.S_Second6 ||
		   eState == e_State.S_Second7 ||
		   eState == e_State.S_Third1 ||
		   eState == e_State.S_Third2 ||
		   eState == e_State.S_Third3 ||
		   eState == e_State.S_Third4 ||
		   eState == e_State.S_Third5 ||
		   eState == e_State.S_Third6 ||
		   eState == e_State.S_Third7 ||
		   eState == e_State.S_Fourth1 ||
		   eState == e_State.S_Fourth2 ||
		   eState == e_State.S_Fourth3 ||
		   eState == e_State.S_Fourth4 ||
		   eState == e_State.S_Fourth5 ||
		   eState == e_State.S_Fourth6 ||
		   eState == e_State.S_Fourth7 ||
		   eState == e_State.S_Fifth1 ||
		   eState == e_State.S_Fifth2 ||
		   eState == e_State.S_Fifth3 ||
		   eState == e_State.S_Fifth4 ||
		   eState == e_State.S_Fifth5 ||
		   eState == e_State.S_Fifth6 ||
		   eState == e_State.S_Fifth7
		   )
		{
			return true;
		}
		
		return false;
	}

	public static bool HitMotion(CAnimatorController.e_State eState)
	{
		if(eState == e_State.HitByAttack ||
		   eState == e_State.mon_liehit_108 ||
		   eState == e_State.HitByAttack ||
		   eState == e_State.mon_fall_hit ||
		   eState == e_State.Hit) 
		{
			return true;
		}

		return false;
	}

	public static bool HitDieMotion(CAnimatorController.e_State eState)
	{
		// The hit set plus Die; SetAnimState uses it to let these states past the don't-move skill
		// block.
		if(eState == e_State.HitByAttack ||
		   eState == e_State.mon_liehit_108 ||
		   eState == e_State.HitByAttack ||
		   eState == e_State.mon_fall_hit ||
		   eState == e_State.Hit ||
		   eState == e_State.Die) 
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns None for any hash not in the table, including when the table has not been built yet.
	/// </summary>
	public static CAnimatorController.e_State GetStateToHash(int iHash)
	{
		if(m_dicStateTagHash.ContainsKey(iHash))
			return m_dicStateTagHash[iHash];

		return CAnimatorController.e_State.None;
	}

	public static bool GetSubStateToHash(int iHash)
	{
		return m_dicSubStateNameHash.ContainsKey(iHash);
	}

	public Vector3 GetDestination()
	{
		if(m_pNavMeshAgent == null)
			return Vector3.zero;

		if(!m_pNavMeshAgent.enabled)
			return Vector3.zero;

		return m_pNavMeshAgent.destination;
	}

	/// <summary>
	/// Does nothing without an enabled agent, or when CDefine.IsSame2D reports the point equals the
	/// cached destination, so repeated calls with the same target don't reset the path.
	/// </summary>
	public void SetDestination(Vector3 v3Point)
	{
		if(m_pNavMeshAgent == null)
			return;

		if(!m_pNavMeshAgent.enabled)
			return;

		if(CDefine.IsSame2D( m_v3NavDestination, v3Point ) )
			return;

		m_v3NavPrevDestination = m_v3NavDestination;

		// Snaps the target to the nearest NavMesh point within 100 units; if none is found, the
		// raw point is used as it is.
		if(NavMesh.SamplePosition(v3Point, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas))
		{
			v3Point = CDefine.pNavMeshHit.position;
		}

		m_pNavMeshAgent.destination = m_v3NavDestination = v3Point;
	}

	/// <summary>
	/// True once no path is still being computed and the remaining distance is within the stopping
	/// distance; reads the agent without a null check.
	/// </summary>
	protected bool AgentDone()
	{
		return !m_pNavMeshAgent.pathPending && AgentStopping();
	}

	protected bool AgentStopping()
	{
		return m_pNavMeshAgent.remainingDistance <= m_pNavMeshAgent.stoppingDistance;
	}

	public float GetStoppingDistance()
	{
		if( m_pNavMeshAgent == null )
			return 0.0f;
		return m_pNavMeshAgent.stoppingDistance;
	}

	public float GetAcceleration()
	{
		if( m_pNavMeshAgent == null )
			return 0.0f;
		return m_pNavMeshAgent.acceleration;
	}

	public void SetAcceleration(float fAccel)
	{
		m_pNavMeshAgent.acceleration = fAccel;
	}

	public float GetAngularSpeed()
	{
		if( m_pNavMeshAgent == null )
			return 0.0f;
		return m_pNavMeshAgent.angularSpeed;
	}

	public void SetAngularSpeed(float fSpeed)
	{
		m_pNavMeshAgent.angularSpeed = fSpeed;
	}

	public void SetStoppingDistance(float fDist)
	{
		if( m_pNavMeshAgent == null )
			return;
		m_pNavMeshAgent.stoppingDistance = fDist;
	}

	public float GetNavMeshAgentHeight()
	{
		return m_pNavMeshAgent.height;
	}

	public float GetNavMeshAgentRadius()
	{
		if( m_pNavMeshAgent == null )
			return 0.0f;
		return m_pNavMeshAgent.radius;
	}

	public void SetNavMeshAgentRadius(float fValue)
	{
		if( m_pNavMeshAgent == null )
			return;
		
		m_pNavMeshAgent.radius = fValue;
	}

	public float GetNavMeshAgentSpeed()
	{
		if( m_pNavMeshAgent == null )
			return 0.0f;
		return m_pNavMeshAgent.speed;
	}

	// Charactger -> CUnit info
	public void SetNavMeshAgentSpeed(float fSpeed)
	{
		if( m_pNavMeshAgent == null )
			return;
		m_pNavMeshAgent.speed = fSpeed;
	}

	public bool NavMeshAgentEnable()
	{
		if( m_pNavMeshAgent == null )
			return false;

		return m_pNavMeshAgent.enabled;
	}

	/// <summary>
	/// Enabling moves the transform onto the nearest NavMesh point within 100 units, then reapplies
	/// the cached destination so movement resumes toward the last target set through
	/// SetDestination.
	/// </summary>
	public void NavMeshAgentEnable(bool bEnable)
	{
		if( m_pNavMeshAgent == null )
			return;

		if( m_pNavMeshAgent.enabled == bEnable )
			return;

		m_pNavMeshAgent.enabled = bEnable;

		if( m_pNavMeshAgent.enabled )
		{
			if(NavMesh.SamplePosition(transform.position, out CDefine.pNavMeshHit, 100.0f, NavMesh.AllAreas))
			{
				transform.position = CDefine.pNavMeshHit.position;
			}

			m_pNavMeshAgent.destination = m_v3NavDestination;
		}
	}


	/// <summary>
	/// Has no effect while the agent is disabled. Non-user, non-pet units get fixed values under
	/// the two conditions below; every other case uses the caller's priority.
	/// </summary>
	public void NavMeshAgentAvoidancePriority(int iAvoidancePriority)
	{
		if( m_pNavMeshAgent == null )
			return;

		if( m_pNavMeshAgent.enabled )
		{

			// Reads pMonsterInfo without a null check for every non-user, non-pet unit.
			if( m_pUnit != null && 
				m_pUnit.eUnitType != CUnit.e_UnitType.user &&
				m_pUnit.eUnitType != CUnit.e_UnitType.Pet &&
				m_pUnit.pMonsterInfo.fSpeedMS == 0.0f )
			{
				m_pNavMeshAgent.avoidancePriority = 96;
			}
			else if( m_pUnit != null && 
					m_pUnit.eUnitType != CUnit.e_UnitType.user &&
					m_pUnit.eUnitType != CUnit.e_UnitType.Pet &&
					m_pUnit.sCardInfo.iSkillSet == 306002 )
			{
				m_pNavMeshAgent.avoidancePriority = 95;
			}
			else
			{
				m_pNavMeshAgent.avoidancePriority = iAvoidancePriority;
			}
		}
	}

	public void NavMeshAgentStop()
	{
		if( m_pNavMeshAgent == null )
			return;
		
		m_pNavMeshAgent.Stop();
	}

	public void NavMeshAgentResume()
	{
		if( m_pNavMeshAgent == null )
			return;
		
		m_pNavMeshAgent.Resume();
	}


	public void SetNavStopPosition(Vector3 v3Position)
	{
		m_v3NavStopPosition = v3Position;
	}

	public void SetNavStopRotation(Quaternion qRotation)
	{
		m_qNavStopRotation = qRotation;
	}

	public void SetNavObstacleAvoidanceType(ObstacleAvoidanceType _ObstacleAvoidanceType)
	{
		if(m_pNavMeshAgent == null)
			return;
		
		m_pNavMeshAgent.obstacleAvoidanceType = _ObstacleAvoidanceType;
	}




	/// <summary>
	/// The two early returns skip all trail changes, including the per-character blocks after the
	/// if chain.
	/// </summary>
	public void TrailEnable(CAnimatorController.e_State eCurrentState, bool bEnable)
	{
		// 무기 트레일 On/Off
		if(m_pUnit != null && m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jaina && eCurrentState == e_State.Skill4)
		{
			return;
		}
		// 단검이펙트와 채찍이펙트의 연출이 조금 겹칠 수 있으므로 단검공격중일때는 채찍 이펙트를 보이지 못하게 강제
		else if(m_pUnit != null && m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.assasin && CAnimatorController.SkillMotion(eCurrentState))
		{
			return;
		}
		else
		{
			// Every assigned XWeaponTrail is re-initialised before trails 1 and 2 are switched;
			// trails 3 to 5 change only in the per-character blocks below.
			if(_XWeaponTrail1) _XWeaponTrail1.Init();
			if(_XWeaponTrail2) _XWeaponTrail2.Init();
			if(_XWeaponTrail3) _XWeaponTrail3.Init();
			if(_XWeaponTrail4) _XWeaponTrail4.Init();
			if(_XWeaponTrail5) _XWeaponTrail5.Init();

			if(_trail1 != null)
			{
				_trail1.Emit = bEnable;
			}

			if(_trail2 != null)
			{
				_trail2.Emit = bEnable;
			}

			if(_XWeaponTrail1 != null)
			{
				if(bEnable) _XWeaponTrail1.Activate();
				else _XWeaponTrail1.Deactivate();
			}

			if(_XWeaponTrail2 != null)
			{
				if(bEnable) _XWeaponTrail2.Activate();
				else _XWeaponTrail2.Deactivate();
			}
		}

		// Char별 Weapon Trail Activate and Deactivate
		bool bIsAssasin = false;
		bool bIsAssasinSkill = false;
		// Matches on the enum's raw value 0. The skill test checks the state name for a "5", so
		// Skill5 and S_Third5 qualify while S_Third2 does not.
		if(m_pUnit != null && m_pUnit.sCharacterInfo.eCharacter == 0)
		{
			bIsAssasin = true;

			if(CAnimatorController.SkillMotion(eCurrentState) && eCurrentState.ToString().Contains("5"))
			{
				bIsAssasinSkill = true;
			}
		}

		bool bIsKeres = false;
		bool bIsKeresSkill = false;
		if(m_pUnit != null && m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.keres)
		{
			bIsKeres = true;
			
			// Same name test with "1": Skill1 and S_Fourth1 qualify; other states turn trails 3 to
			// 5 off whatever bEnable is.
			if(CAnimatorController.SkillMotion(eCurrentState) && eCurrentState.ToString().Contains("1"))
			{
				bIsKeresSkill = true;
			}
		}

		//murian
		if(m_pUnit != null && m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fighter)
		{
			if(_XWeaponTrail3)
			{
				if(bEnable) _XWeaponTrail3.Activate();
				else _XWeaponTrail3.Deactivate();
			}
		}


		if(bIsAssasin)
		{
			if(bIsAssasinSkill)
			{
				if(_trail2 != null)
				{
					_trail2.Emit = bEnable;
				}
				
				if(_XWeaponTrail2 != null)
				{
					if(bEnable) _XWeaponTrail2.Activate();
					else _XWeaponTrail2.Deactivate();
				}
			}
			else
			{
				if(_trail2 != null)
				{
					_trail2.Emit = bEnable;
				}
				
				if(_XWeaponTrail2 != null)
				{
					_XWeaponTrail2.Deactivate();
				}
			}
		}

		// Trails 3 to 5 follow bEnable only during a qualifying skill; otherwise they are always
		// deactivated.
		if(bIsKeres)
		{
			if(bIsKeresSkill)
			{
				if(_XWeaponTrail3 != null)
				{
					if(bEnable) _XWeaponTrail3.Activate();
					else _XWeaponTrail3.Deactivate();
				}

				if(_XWeaponTrail4 != null)
				{
					if(bEnable) _XWeaponTrail4.Activate();
					else _XWeaponTrail4.Deactivate();
				}

				if(_XWeaponTrail5 != null)
				{
					if(bEnable) _XWeaponTrail5.Activate();
					else _XWeaponTrail5.Deactivate();
				}
			}
			else
			{
				if(_XWeaponTrail3 != null)
				{
					_XWeaponTrail3.Deactivate();
				}

				if(_XWeaponTrail4 != null)
				{
					_XWeaponTrail4.Deactivate();
				}

				if(_XWeaponTrail5 != null)
				{
					_XWeaponTrail5.Deactivate();
				}
			}
		}
	}

	/// <summary>
	/// Returns null when no gameplay singleton exists; SetUnit treats that as having no input
	/// manager.
	/// </summary>
	protected CManager Manager(CManager.EManagerID eManagerID)
	{
		if(CSingletonMono<CGamePlay>.Instance == null)
			return null;

		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}
}
