/*
 * Drives the animation-side game logic for a player-style unit on each frame. It reads the base
 * layer's current state tag and turns it into an e_State. When that state changes, it runs
 * one-time enter and exit work: sounds, trails, weapon mesh swaps, collision-window triggers, dash
 * moves and shot spawning. While a state lasts, it feeds movement values to the Animator, watches
 * for a stuck walker, and flashes the mesh during invincibility. UpdateAttackShoot builds an aim
 * ray, then spawns missiles and their follow-up triggers through the missile and trigger managers.
 * FixedUpdate handles timed HP regeneration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animator-driven controller for user units. Much of its state comes from the base class, such as
/// m_pUnit, m_iOnEnterState, m_iPrevCurrentState and the trail, speed and Animator helpers. This
/// class only layers per-character behaviour on top of them.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CAnimatorUser : CAnimatorController
{
    public CAnimatorUser()
    {
    }

    /// <summary>
    /// Outlined monsters keyed by an int sequence number. ResetOutLineMonster restores each entry's
    /// shader and weak point, then empties the map.
    /// </summary>
    Dictionary<int, CUnit> m_dicOutLineMonster = new Dictionary<int, CUnit>();

    /// <summary>
    /// m_fRaiseTime adds up deltaTime while running so the raise effect fires about every 0.3 s.
    /// m_fRecoverHPTime holds when HP was last healed or last seen full.
    /// </summary>
    float m_fRaiseTime = 0f, m_fRecoverHPTime = 0f;

    /// <summary>
    /// Alternates on each shot for pica, mari and robot. When true, the next shot leaves from
    /// "ArrowSocket2" instead of "ArrowSocket".
    /// </summary>
    bool m_btPicaFireSwitch = false;

    /// <summary>
    /// Gives the fire-switch flag as a float, 1 when set and 0 when clear, so callers can feed it
    /// straight into numeric parameters.
    /// </summary>
    public float GetPicaFireSwitch()
    {
        if (m_btPicaFireSwitch == true)
            return 1f;

        return 0f;
    }

	/// <summary>
	/// Stores the new joypad type on the owning user's info and then recalculates stat points, so
	/// the type is in place before ResetStatsPoint reads it.
	/// </summary>
	public void SetJoypadType(CInput.e_JoypadType eJoypadType)
	{
		m_pUnit.pUser.pUserInfo.eJoypadType = eJoypadType;
		m_pUnit.pUser.pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
	}

	/// <summary>
	/// Trails are switched off before baseStart so a unit never starts with a visible trail left
	/// from its prefab.
	/// </summary>
	public void Start()
    {
        TrailEnable(e_State.None, false);

        baseStart();

        // Layer 1 only gets full weight when the controller has a second layer; on a single-layer
        // controller the call is skipped.
        if (pAnimator.layerCount >= 2)
            SetLayerWeight(1, 1);

		if( m_pUnit == null )
			return;

		// The three bow characters start with the "arrow" renderer hidden, but only during actual
		// play with a UI present. The arrow is shown again when they enter AttackReady, a skill
		// state or a melee missile attack.
		if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar )
		{
            CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
            if (pVisualControl.pUI != null && CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
            }
		}
    }

    IEnumerator EnableLineRenderer(float fDelay, bool bValue)
    {
        yield return new WaitForSeconds(fDelay);

    }

    /// <summary>
    /// Runs each frame. After the guard checks, virtual-player previews on layer 8 only get
    /// state-enter handling, and user units get the full enter, exit and per-frame logic. Every
    /// unit that passes the guards then has its ranged or magic attack ticked at the end.
    /// </summary>
    void Update()
    {
        if (pAnimator == null)
            return;


		if( m_pUnit == null )
			return;

		// Nothing runs until the visual control has a UI, so units built during loading do not
		// drive sounds, triggers or UI managers.
		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		if( pVisualControl.pUI == null )
			return;

		baseUpdate();

        // Only layer 0 is read. The tag hash of the current state, not its name, is mapped to
        // e_State, so animator states must carry matching tags.
        AnimatorStateInfo stateInfo = pAnimator.GetCurrentAnimatorStateInfo(0);
        var state = CAnimatorController.GetStateToHash(stateInfo.tagHash);


		// The preview path only applies the motion index, the game-speed-scaled anim speed and
		// fekda's barrel swap when the state changes, and then returns. Gameplay logic never runs
		// for these units.
		if (m_pUnit.pVisual.pGameObject.layer == 8)
		{
			//플레이어 UI : virtual player
			if( m_iOnEnterState != (int)state )
			{
				SetMotionIndex((CAnimatorController.e_State)state);

				m_iOnEnterState = (int) state;

				COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
				// The preview plays at the inverse of the game speed. For example, a game speed of
				// 2 gives an anim speed of 0.5.
				m_pUnit.SetAnimSpeed(1f / pOptionControl.GetGameSpeed());

				// Die, Win and Lose show fekda's "barrel02" mesh, and every other state shows
				// "barrel". This matches the gameplay path, where attack and skill states use
				// "barrel02".
				switch( state )
				{
				case CAnimatorController.e_State.Die:
                case CAnimatorController.e_State.Win:
                case CAnimatorController.e_State.Lose:
					SetAnimState(120);

					if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda )
                    {
                        CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel", false);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel02", true);
                    }
                    break;

				default:
                    if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda)
                    {
                        CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel", true);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel02", false);
                    }
                    break;
				}
			}

			return;
		}


        // The enter, exit and per-frame blocks below only run for units of type user.
        if (m_pUnit.eUnitType == CUnit.e_UnitType.user)
        {
            // This block runs once per state change. m_iOnEnterState is updated a few lines later,
            // so the same state is not entered again on the next frame.
            if( m_iOnEnterState != (int)state )
            {
                // Marks the frame on which an attack is counted as launched, which starts the
                // after-attack delay. Range and mage units count it on AttackShoot. Melee units
                // count it on the last hit of their combo.
                bool bAttackStart = false;

                if (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.range ||
                    m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
                {
                    if (state == e_State.AttackShoot)
                    {
                        bAttackStart = true;
                    }
                }
                else
                {
                    // The combo length comes from the character data, but the ginger1 parent skill
                    // forces it to 2. For example, a 3-hit melee character counts its attack on
                    // Attack3, while a ginger1 unit counts it on Attack2.
                    byte btComboCount = m_pUnit.sCharacterInfo.btComboCount;
                    if (m_pUnit.eParentSkillType == stSkillInfo.e_Type.ginger1)
                        btComboCount = 2;

                    if ((btComboCount == 1 && state == e_State.Attack) ||
                        (btComboCount == 2 && state == e_State.Attack2) ||
                        (btComboCount == 3 && state == e_State.Attack3) ||
                        (btComboCount == 4 && state == e_State.Attack4) ||
                        (btComboCount == 5 && state == e_State.Attack5)
                    )
                    {
                        bAttackStart = true;
                    }
                }

                if (bAttackStart == true)
                {
                    // Stores an absolute time when the after-attack delay ends. For example, a
                    // launch at time 12.0 with fAttackAfterDelay 0.4 stores 12.4.
                    m_pUnit.pPlayerInfo.fAttackAfterDelayTime = Time.time + m_pUnit.sCharacterInfo.fAttackAfterDelay;
                }

				SetMotionIndex((CAnimatorController.e_State)state);

				m_iOnEnterState = (int)state;

				if( state != e_State.None ) // 스탑이 되는순간 트레일 비활성화가 되어서 아니게 했어요.
				{
					TrailEnable(state, false);
					// Max is kept out of the motion-time reset, so entering it leaves
					// fDoMotionTime and fEndMotionTime as they were. For other states,
					// fEndMotionTime takes the clip length reported for the new state.
					if (state != CAnimatorController.e_State.Max)
					{
						m_pUnit.fDoMotionTime = 0f;
						m_pUnit.fEndMotionTime = stateInfo.length;
					}

					// The speed is set from the new state passed in, not read back from the
					// Animator. On the enter frame, the Animator may still report a transition.
					SetUserCurrentMotionSpeed(state);
					// On entering any state, these checks put each character's weapon meshes back
					// to their idle setup. The attack and skill cases further down switch them
					// again where needed. fekda only gets its barrel reset when it does not hold
					// the fekda1 skill.
					if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                        m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
                        m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar)
					{
						CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
						pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
					}
                    else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                        m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi)
                    {
                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", false);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weaponz", false);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", true);
                    } 
                    else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.senshi)
                    {
                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword02", false);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", true);
                    }
                    else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                    {
                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", false);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", true);
                    }
                    else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda)
                    {
                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        if (m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.fekda1) == null)
                        {
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel", true);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel02", false);
                        }
                    }
                }

                // The stuck-detection samples are dropped on every state change. A new walk or run
                // starts from a single fresh sample.
                m_pUnit.pMove.dicSaveRunPosition.Clear();

                // Walk and Run use avoidance priority 99 and every other state uses 98. The stuck
                // check below can drop a runner to 97 for a short while.
                switch (state)
                {
                case CAnimatorController.e_State.Walk:
                case CAnimatorController.e_State.Run:
                    NavMeshAgentAvoidancePriority(99);

                    m_pUnit.pMove.fSaveRunPosTime = Time.time;
                    // Seeds the stuck check with the position at the moment the walk or run
                    // starts, keyed by the current time.
                    m_pUnit.pMove.dicSaveRunPosition.Add(Time.time, m_pUnit.pMove.vPosition);
                    break;

                default:
                    NavMeshAgentAvoidancePriority(98);
                    break;
                }
                
                switch (state)
                {
                case CAnimatorController.e_State.Idle:
                    m_pUnit.pUnitInfo.bHitted = false;
                    m_pUnit.pUnitInfo.bRoll = false;
                    break;

                // Entering Run clears the hit and roll flags and restarts the raise-effect timer
                // with an immediate effect. Auto fire is only reset when this unit is the local
                // user's unit.
                case CAnimatorController.e_State.Run:
                    m_pUnit.pUnitInfo.bHitted = false;
                    m_pUnit.pUnitInfo.bRoll = false;

                    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                    if (m_pUnit.iIndex == pUnitManager.GetUserUnit().iIndex)
                    {
                        CUIManager pUIMnager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                        pUIMnager.pGamePlayUI.ResetAutoFire();
                    }

                    m_fRaiseTime = 0f;
                    PlayRaise();
                    break;

                case CAnimatorController.e_State.AttackReady:
                    CUnitManager pUnitManager_AttackReady = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                    // In drag move mode, aiming stops all movement so the unit stands still while
                    // it aims.
                    if( CSingleton<CInput>.Instance.eMoveControl == CInput.e_MoveControl.drag )
                    {
                        if( m_pUnit.iIndex == pUnitManager_AttackReady.GetUserUnit().iIndex )
                        {
                            m_pUnit.pMove.fSpeed = 0f;
                            m_pUnit.pMove.v2Direction = Vector2.zero;
                        }

                        m_pUnit.pMove.fSpeed = 0f;
                        m_pUnit.pMove.v2Direction = Vector3.zero;
                    }

                    CUIManager pUIMnager_AttackReady = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                    pUIMnager_AttackReady.pGamePlayUI.UpdateAutoFire(m_pUnit.iIndex);
                    // Facing is set only when motion is not stopped. A pending freyja piercing
                    // point, stored by UpdateAttackShoot, wins over the UI auto target and is
                    // consumed here. A zero auto target means no target, so no rotation is made.
                    if( m_pUnit.pUnitInfo.bMotionStop == false )
                    {
                        if( m_v3FreyjaPiercing != Vector3.zero )
                        {
                            m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, m_v3FreyjaPiercing, true);
                            m_pUnit.pMove.v2UIPosition = Vector2.zero;

                            m_v3FreyjaPiercing = Vector3.zero;
                        }
                        else if( pUIMnager_AttackReady.pGamePlayUI.GetAutoTarget() != Vector3.zero )
                        {
                            m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pUIMnager_AttackReady.pGamePlayUI.GetAutoTarget(), false);
                            m_pUnit.pMove.v2UIPosition = Vector2.zero;
                        }
                    }

                    // The aim sound started here is stopped by UpdateAttackShoot when the shot
                    // fires.
                    CSoundManager pSoundManager_AttackReady = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager_AttackReady.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "조준", false, 0f);

                    m_pUnit.pUnitInfo.bHitted = false;
                    m_pUnit.pUnitInfo.bRoll = false;
                    
                    TrailEnable(state, true);

					// Entering AttackReady ends huma's roll invincibility window by setting its
					// end time to 0.
					if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma )
					{
                        //unbeatable clear
						m_pUnit.pUnitInfo.fUnBeatableHanjoRoll = 0f;
					}
                    
					// While the boss-appear event runs, the weapon mesh swaps are skipped. The
					// same check guards the other swap blocks on the attack and skill paths.
					if( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR )
					{
						if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar )
						{
							CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
							pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", true);
						}
                        if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi)
                        {
                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weaponz", true);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                        }
					}
                    break;

                case CAnimatorController.e_State.AttackIdle:
                    TrailEnable(state, true);
                    if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi)
                    {
                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weaponz", true);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                    }

                    break;

                // Entering AttackShoot refreshes the auto-fire UI for this unit and then fires at
                // once through UpdateAttackShoot with the new state.
                case CAnimatorController.e_State.AttackShoot:
                    CUIManager pUIManagerAttackShoot = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                    pUIManagerAttackShoot.pGamePlayUI.UpdateAutoFire(m_pUnit.iIndex);


                    UpdateAttackShoot(state);
                    break;

                // AttackReload, hit, spawn, end-of-match and the monster states only pass 120 to
                // SetAnimState. Some of them also play a motion sound.
                case CAnimatorController.e_State.AttackReload:
                    SetAnimState(120);
                    break;

                // Entering Roll plays the roll sound and turns off all of the unit's collision.
                // Collision comes back when the roll exits, through EnableOnOneHitCollision on the
                // body part.
                case CAnimatorController.e_State.Roll:
                    CSoundManager pSoundManager_Roll = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager_Roll.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "회피", false, 0f);

                    m_pUnit.EnableAllCollision(false);
                    SetAnimState(0);
                    PlayRaise();

					// A skill slot other than 255 means a skill is being used, so rolling runs
					// that skill's shoot-fail handling before the roll continues.
					if( m_pUnit.pPlayerInfo.btUseSkillSlot != 255 ) // 스킬 회피하는 경우
					{
						CPlayerSkill pUseSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill(m_pUnit.pPlayerInfo.btUseSkillSlot);
						if( pUseSkill != null )
							pUseSkill.ShootFailProcess();
					}

					if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma )
					{
						// For huma, the unit is fully invisible for 0.25 s and its roll
						// invincibility lasts 1.25 s. UnBeatableTimeColor reads both times. For
						// example, a roll at time 5.0 stores 5.25 and 6.25.
						m_pUnit.pUnitInfo.fUnBeatableHanjoRollInvisible = Time.time + 0.25f;
						m_pUnit.pUnitInfo.fUnBeatableHanjoRoll = Time.time + 1.25f;
					}
					else if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin )
					{
						TrailEnable(state, true);
                        // jin's roll adds a dedicated skill object that ends after 0.5 s. It is
                        // filled from skill info 107 with empty level and equip data, shares the
                        // sound manager's manager list, and is started with its effect right away.
                        CPlayerSkill pPlayerSkill = new CPlayerSkill_Jin7_Roll();
                        m_pUnit.pPlayerInfo.AddSkill(pPlayerSkill);
                        ((CPlayerSkill_Jin7_Roll)pPlayerSkill).SetEndTime(0.5f);
                        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
                        pPlayerSkill.SetData(m_pUnit, pSkillControl.GetSkillInfo(107), pSkillControl.GetEmptySkillLevel(), pSkillControl.GetEmptyEquipSkill());
                        pPlayerSkill.lstManager = pSoundManager_Roll.lstManager;
                        pPlayerSkill.StartEffect();

                        pPlayerSkill.Start();

                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
					}
                    // Rotation for the roll is set last, after any jin skill has been set up.
                    m_pUnit.RollRotation();
                    break;

                // Entering a melee combo state starts its trail and sound, faces the nearest enemy
                // in range, and schedules the weapon hit window as two triggers. Melee characters
                // that own a missile also fire it.
                case CAnimatorController.e_State.Attack:
                case CAnimatorController.e_State.Attack2:
                case CAnimatorController.e_State.Attack3:
                case CAnimatorController.e_State.Attack4:
                case CAnimatorController.e_State.Attack5:
					TrailEnable(state, true);

					CSoundManager pSoundManager_Attack = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
					// The sound key is the attack text followed by the hit number. Attack gives 1,
					// Attack2 gives 2, and later states add their offset from Attack2 to 2.
					if( state == CAnimatorController.e_State.Attack )
					{
						pSoundManager_Attack.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격" + ((int)state - (int)e_State.Attack + 1), false, 0f);
					}
					else
					{
						pSoundManager_Attack.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격" + ((int)state - (int)e_State.Attack2 + 2), false, 0f);
					}

					SetAnimState(120);

                    CTriggerManager pTriggerManager_Attack = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

					// Auto Target
					CUnitManager pUnitManagerAttack = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
					// The nearest enemy is only used as a target when it is closer than the
					// player's search range. Otherwise the unit keeps its current facing.
					CUnit pAutoUnit = pUnitManagerAttack.SearchToNearestEnemy(m_pUnit, false, true);
					if( pAutoUnit != null && Vector3.Distance(m_pUnit.pMove.vPosition, pAutoUnit.pMove.vPosition) < m_pUnit.pPlayerInfo.fSearchRange )
					{
						m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pAutoUnit.pMove.vPosition); // 공격모션에서 움직이는데 돌리는?
                        m_pUnit.pMove.v2UIPosition = Vector2.zero;
					}

					// iAttackIndex picks the per-hit decision times. Attack uses 0, Attack2 uses
					// 1, and later states use their offset from Attack2 plus 1.
					int iAttackIndex = 0;
					if( state != e_State.Attack )
                    {
                        iAttackIndex = (int)state - (int)e_State.Attack2 + 1;
                    }

                    // The weapon collider is turned off at once and only turned back on by the
                    // trigger scheduled below, so no hit can land before the decision time.
                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);


					// When no start time is set, the window opens at 20% of the motion length.
					// Times are then divided by the Animator speed. For example, a 1.0 s motion at
					// speed 1.25 opens after 0.2 / 1.25 = 0.16 s.
					float fAttackTime = m_pUnit.sCharacterInfo.GetAttackStartDecisionTime(iAttackIndex);
					if( fAttackTime == 0f )
					{
						fAttackTime = m_pUnit.fEndMotionTime * 0.2f;
					}

                    if (GetSpeed() != 0f)
                    {
                        fAttackTime /= GetSpeed();
                    }

                    // Pending collision triggers from the previous hit are removed first, so an
                    // early disable cannot cut the new window short. The enable trigger carries
                    // the state number.
                    pTriggerManager_Attack.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
					pTriggerManager_Attack.CreateTrigger(new CTriggerEnableCollision(Time.time + fAttackTime, 0f, 
                        m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, (int)state));

					// When no end time is set, the window closes at the full motion length, also
					// scaled by the Animator speed.
					float fAttackEndTime = m_pUnit.sCharacterInfo.GetAttackEndDecisionTime(iAttackIndex);
					if( fAttackEndTime == 0f )
					{
						fAttackEndTime = m_pUnit.fEndMotionTime;
					}

                    if (GetSpeed() != 0f)
                    {
                        fAttackEndTime /= GetSpeed();
                    }

                    // The hit list is cleared so each unit can be struck once again in this new
                    // swing.
                    m_pUnit.pPlayerInfo.lstHitUnitIndex.Clear();
					pTriggerManager_Attack.CreateTrigger(new CTriggerEnableCollision(Time.time + fAttackEndTime, 0f,
                        m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0));
                    
					if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin )
					{
						CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
						pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
						pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
					}
                    else if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda )
                    {
                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel", false);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel02", true);
                    }

                    // Melee characters with a missile index also shoot during the swing. ginger
                    // only does so on Attack3. The auto target is set to the nearest in-range
                    // enemy, or zeroed, before UpdateAttackShoot reads it.
                    if ( (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee) &&
                        m_pUnit.sCharacterInfo.iMissileIndex != 0 )
                    {
                        bool bOK = false;

                        if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger)
                        {
                            if (state == CAnimatorController.e_State.Attack3)
                            {
                                bOK = true;
                            }
                        }
                        else
                        {
                            bOK = true;
                        }

                        if (bOK == true)
                        {
                            CUIManager pUIManagerMeleeShoot = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                            if (pAutoUnit != null && Vector3.Distance(m_pUnit.pMove.vPosition, pAutoUnit.pMove.vPosition) < m_pUnit.pPlayerInfo.fSearchRange)
                            {
                                pUIManagerMeleeShoot.pGamePlayUI.SetAutoTarget(pAutoUnit.pMove.vPosition);
                            }
                            else
                            {
                                pUIManagerMeleeShoot.pGamePlayUI.SetAutoTarget(Vector3.zero);
                            }

					        if( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR )
					        {
						        if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
                                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar )
						        {
							        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
							        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", true);
						        }
                                else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi)
                                {
                                    CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                    pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weaponz", true);
                                    pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                                }
					        }
                            UpdateAttackShoot(state);
                        }
                    }
                    break;

                // Entering any staged skill or Skill state starts its trail. For huma it also ends
                // the roll invincibility. Outside the boss-appear event, it shows the weapon
                // meshes for that character.
                case CAnimatorController.e_State.S_Second1:
				case CAnimatorController.e_State.S_Second2:
				case CAnimatorController.e_State.S_Second3:
				case CAnimatorController.e_State.S_Second4:
				case CAnimatorController.e_State.S_Second5:
                case CAnimatorController.e_State.S_Second6:
                case CAnimatorController.e_State.S_Second7:

                case CAnimatorController.e_State.S_Third1:
				case CAnimatorController.e_State.S_Third2:
				case CAnimatorController.e_State.S_Third3:
				case CAnimatorController.e_State.S_Third4:
				case CAnimatorController.e_State.S_Third5:
                case CAnimatorController.e_State.S_Third6:
                case CAnimatorController.e_State.S_Third7:

                case CAnimatorController.e_State.S_Fourth1:
				case CAnimatorController.e_State.S_Fourth2:
				case CAnimatorController.e_State.S_Fourth3:
				case CAnimatorController.e_State.S_Fourth4:
				case CAnimatorController.e_State.S_Fourth5:
                case CAnimatorController.e_State.S_Fourth6:
                case CAnimatorController.e_State.S_Fourth7:

                case CAnimatorController.e_State.S_Fifth1:
				case CAnimatorController.e_State.S_Fifth2:
				case CAnimatorController.e_State.S_Fifth3:
				case CAnimatorController.e_State.S_Fifth4:
				case CAnimatorController.e_State.S_Fifth5:
                case CAnimatorController.e_State.S_Fifth6:
                case CAnimatorController.e_State.S_Fifth7:

                case e_State.Skill1:
				case e_State.Skill2:
				case e_State.Skill3:
				case e_State.Skill4:
				case e_State.Skill5:
                case e_State.Skill6:
                case e_State.Skill7:

                    SetAnimState(120);
					TrailEnable(state, true);

					if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma )
					{
						m_pUnit.pUnitInfo.fUnBeatableHanjoRoll = 0f;
					}
                    if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
                    {
                        if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar)
                        {
                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", true);
                        }
                        else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                        {
                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                            // huma's mesh choice is made from the enum name's digits, checked in
                            // order. A name containing "1" or "3" shows "sword"; otherwise a name
                            // containing "2" shows "weaponz" and hides "weapon02".
                            if (state.ToString().Contains("1") || state.ToString().Contains("3"))
                            {
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", true);
                            }
                            else if (state.ToString().Contains("2"))
                            {
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weaponz", true);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                            }
                        }
                        else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.senshi)
                        {
                            // senshi swaps to "sword02" only for states whose name contains "5".
                            if (state.ToString().Contains("5"))
                            {
                                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword02", true);
                                pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "sword", false);
                            }
                        }
                        else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                        {
                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                        }
                        else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda)
                        {
                            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel", false);
                            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "barrel02", true);
                        }
					}
                    break;

				// DashStart turns the unit toward the dash target, moves it by trigger to a point
				// 1 unit short of the target, and schedules the change to DashEnd for when the
				// move ends. If the target unit is missing, only SetAnimState runs.
				case e_State.DashStart:
                    SetAnimState(120);

					CUnitManager pUnitManagerDashStart = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
					CUnit pDashUnit = pUnitManagerDashStart.GetUnit(m_pUnit.pPlayerInfo.iDashTargetIndex, false);
					if( pDashUnit != null )
					{
						m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, pDashUnit.pMove.vPosition, true); // 공격모션에서 움직이는데 돌리는?
                        m_pUnit.pMove.v2UIPosition = Vector2.zero;

						// The range is the distance minus 1, and slimemong adds 0.5 back. For
						// example, a target 11 units away gives a range of 10, or 10.5 for
						// slimemong.
						float fDashTriggerRange = Vector3.Distance(m_pUnit.pMove.vPosition, pDashUnit.pMove.vPosition) - 1f;

						if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong )
						{
							fDashTriggerRange += 0.5f;
						}

						// The dash moves at 20 units per second, or 10 for kayla and ginger. A
						// range of 10 takes 0.5 s, or 1.0 s for those two.
						float fDashTriggerTime = fDashTriggerRange / 20.0f;
						if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger)
						{
							fDashTriggerTime = fDashTriggerRange / 10.0f;
						}

						// The end point is worked out in polar form from the unit's position, with
						// the angle converted from degrees to radians. The shared CDefine scratch
						// values are overwritten here, and v3Temp is zeroed first, so the end
						// point has y = 0.
						CDefine.fTemp = 360f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, 
							pDashUnit.pMove.vPosition.x, pDashUnit.pMove.vPosition.z );

						float fX = 0f;
						float fZ = 0f;
						CDefine.v3Temp = Vector3.zero;
						fX = -fDashTriggerRange * Mathf.Cos(CDefine.fTemp * 0.0174532925f) + m_pUnit.pMove.vPosition.x;
						fZ = fDashTriggerRange * Mathf.Sin(CDefine.fTemp * 0.0174532925f) + m_pUnit.pMove.vPosition.z;
						CDefine.v3Temp.x = fX;
						CDefine.v3Temp.z = fZ;

						CTriggerManager pTriggerManager_DashStart = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
						// The move trigger and the DashEnd change use the same duration, so the
						// state changes just as the move finishes.
						pTriggerManager_DashStart.CreateTrigger(new CTriggerMove(Time.time, fDashTriggerTime, m_pUnit.iIndex, 
                            m_pUnit.pMove.vPosition, CDefine.v3Temp));
						pTriggerManager_DashStart.CreateTrigger(new CTriggerAnimStateChange(Time.time + fDashTriggerTime, 0f,
                            m_pUnit.iIndex, (int)e_State.DashEnd));
						PlayRaise();

						if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin )
						{
							CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
							pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
							pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
						}
					}
					break;

				// DashEnd opens the weapon hit window at once, with value 10 in place of a state
				// number. It closes after the motion length divided by the Animator speed.
				case e_State.DashEnd:
                    SetAnimState(120);
                    TrailEnable(state, true);

                    // Dash Trigger
                    CSoundManager pSoundManager_DashEnd = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager_DashEnd.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격1", false, 0f);

                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);

					float fDeleyTime = 0f;

					CTriggerManager pTriggerManager_DashEnd = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
					// Pending collision triggers are removed before the new ones are added, the
					// same as on the melee attack path.
					pTriggerManager_DashEnd.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
					pTriggerManager_DashEnd.CreateTrigger(new CTriggerEnableCollision(Time.time + fDeleyTime, 0f, 
                        m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, 10));

					float fDashAttackEndTime = m_pUnit.fEndMotionTime;
                    if (GetSpeed() != 0f)
                    {
                        fDashAttackEndTime /= GetSpeed();
                    }

                    pTriggerManager_DashEnd.CreateTrigger(new CTriggerEnableCollision(Time.time + fDashAttackEndTime, 0f,
                        m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0));
					break;

				case CAnimatorController.e_State.Hit:
				case CAnimatorController.e_State.HitByAttack:
                    SetAnimState(120);
                    break;

                case CAnimatorController.e_State.Spawn:
                case CAnimatorController.e_State.Die:
                case CAnimatorController.e_State.Win:
                case CAnimatorController.e_State.Lose:
                    SetAnimState(120);
                    break;

                case CAnimatorController.e_State.mon_bounce_108:
                    SetAnimState(120);
                    CSoundManager pSoundManager_mon_bounce_108 = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager_mon_bounce_108.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "충돌", false, 0f);
                    break;

                case CAnimatorController.e_State.mon_crying:
                    SetAnimState(120);
                    CSoundManager pSoundManager_mon_crying = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager_mon_crying.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "소환", false, 0f);
                    break;

                case CAnimatorController.e_State.mon_standing_108:
                    SetAnimState(120);
                    CSoundManager pSoundManager_mon_standing_108 = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                    pSoundManager_mon_standing_108.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "기상", false, 0f);
                    break;


                case CAnimatorController.e_State.mon_groggy:
                    SetAnimState(120);
                    break;

                case CAnimatorController.e_State.mon_fall_start:
                    SetAnimState(120);
                    break;

                case CAnimatorController.e_State.mon_fall_end:
                    SetAnimState(120);
                    break;
                }
			}

            // The exit block runs once when the state differs from the one stored at the end of
            // this block. It undoes anything the previous state left behind.
            if (m_iPrevCurrentState != (int)state)
            {
                // Leaving melee motion for a non-melee state resets the sub state, drops pending
                // collision triggers and turns the weapon collider off, so a scheduled hit window
                // cannot outlive the swing.
                if (CAnimatorController.AttackMeleeMotion((e_State)m_iPrevCurrentState) == true && CAnimatorController.AttackMeleeMotion(state) == false)
                {
                    m_pUnit.SetAnimSubState(0f);

                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));

                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
                }

                // The bow characters hide the arrow once they leave all attack motions.
                if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar)
                {
                    if (CAnimatorController.AttackTotalMotion((e_State)m_iPrevCurrentState) == true && CAnimatorController.AttackTotalMotion(state) == false)
                    {
                        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
                    }
                }


                // For pica and mari, the sub state is reset when AttackIdle ends in anything other
                // than a shot.
                if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
                {
                    if (m_iPrevCurrentState == (int)e_State.AttackIdle && (state != e_State.AttackShoot))
                    {
                        m_pUnit.SetAnimSubState(0f);
                    }
                }

                // xiao's roll-attack flag is cleared as soon as it leaves Attack3.
                if (m_iPrevCurrentState == (int)e_State.Attack3 && (state != e_State.Attack3) && m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
                {
                    m_pUnit.pPlayerInfo.bXiaoRollAttack3 = false;
                }

                if (m_iPrevCurrentState == (int)e_State.Hit && (state != e_State.Hit))
                {
                    m_pUnit.pUnitInfo.bHitted = false;
                    m_pUnit.pUnitInfo.bRoll = false;
                }

                // Leaving Roll puts the unit back to Idle, refreshes the motion speed for the new
                // state, clears the hit and roll flags and re-enables body collision. It also
                // grants 0.03 s of final-shot invincibility, but only if none is still running.
                if (m_iPrevCurrentState == (int)e_State.Roll && (state != e_State.Roll))
                {
                    m_pUnit.SetAnimState((int)e_State.Idle);

                    SetUserCurrentMotionSpeed(state);
                    m_pUnit.pUnitInfo.bHitted = false;
                    m_pUnit.pUnitInfo.bRoll = false;
                    m_pUnit.EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);
                    if(m_pUnit.pUnitInfo.fUnBeatableFinalShot < Time.time)
                    {
                        m_pUnit.pUnitInfo.fUnBeatableFinalShot = Time.time + 0.03f;
                    }
                }
                
                // The previous state is stored last, so every check above compares the old state
                // with the new one.
                m_iPrevCurrentState = (int)state;
            }

            // While walking or running, a position is sampled about every 0.1 s. If any sample
            // older than 0.5 s lies within 1 unit, in 2D, of the current position, the unit counts
            // as stuck. For example, a sample of (0,0) from 0.6 s ago against a current position
            // of (0.4,0.3) is 0.5 away, so the unit is stuck.
            if (state == e_State.Walk || state == e_State.Run)
                    {
                if (m_pUnit.pMove.fSaveRunPosTime + 0.1f < Time.time)
                        {
                            m_pUnit.pMove.fSaveRunPosTime = Time.time;
                    m_pUnit.pMove.dicSaveRunPosition.Add(Time.time, m_pUnit.pMove.vPosition);

                            bool bResetPriority = false;
                            foreach (float fKey in m_pUnit.pMove.dicSaveRunPosition.Keys)
                            {
                                if (fKey + 0.5f < Time.time && CDefine.GetDistance2D(m_pUnit.pMove.dicSaveRunPosition[fKey], m_pUnit.pMove.vPosition) < 1f )
                                {
                                    bResetPriority = true;
                            break;
                                }
                            }

                            if (bResetPriority == true)
                            {
                                // A stuck unit drops to priority 97 and loses its samples. After
                                // 0.3 s, ResetAvoidancePriority picks 99 or 98 again from the
                                // state at that time.
                                NavMeshAgentAvoidancePriority(97);
                        

                                m_pUnit.pMove.dicSaveRunPosition.Clear();
                        StartCoroutine(ResetAvoidancePriority(0.3f));
                            }
                        }
                    }


            // This per-frame switch runs every frame, not only on a state change. Only Idle/Run
            // and the dash states do any work here.
            switch (state)
            {
            case CAnimatorController.e_State.AttackReady:
            case CAnimatorController.e_State.AttackIdle:
            case CAnimatorController.e_State.AttackShoot:
                break;

            case CAnimatorController.e_State.Idle:
            case CAnimatorController.e_State.Run:
                // A unit that holds a non-buff skill, unless it also holds crow1_Flare, has its
                // speed, direction and UI stick zeroed and fed to the Animator, so it cannot move
                // during the skill.
                if (m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.crow1_Flare) == null && m_pUnit.pPlayerInfo.GetHaveNoneBuffPlayerSkill() != null)
                {
                    m_pUnit.pMove.fSpeed = 0f;
                    m_pUnit.pMove.v2Direction = Vector2.zero;
                    m_pUnit.pMove.v2UIPosition = Vector2.zero;

                    SetMoveSpeed(m_pUnit.pMove.fSpeed);
                    SetMoveX(m_pUnit.pMove.v2Direction.x);
                    SetMoveZ(m_pUnit.pMove.v2Direction.y);
                }
                else
                {
                        if (m_pUnit.pUnitInfo.bMotionStop == false)
                        {
                            // A non-zero UI stick turns the visual to face the stick direction.
                            // The angle is built from the stick's swapped and negated axes and
                            // stored in the shared CDefine.fTemp3.
                            if (m_pUnit.pMove.v2UIPosition != Vector2.zero)
                            {
                                CDefine.fTemp3 = 360f - CDefine.CalDegree(0f, 0f, -m_pUnit.pMove.v2UIPosition.y, m_pUnit.pMove.v2UIPosition.x);
                                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                pVisualManager.ResetRotation(m_pUnit.sVisualIndex);
                                pVisualManager.SetRotation(m_pUnit.sVisualIndex, new Vector3(0f, CDefine.fTemp3, 0f));
                            }

                            SetMoveSpeed(m_pUnit.pMove.fSpeed);
                            SetMoveX(m_pUnit.pMove.v2Direction.x);
                            SetMoveZ(m_pUnit.pMove.v2Direction.y);
                            // ginger uses sub state 1 only for an illusion-type bot that is not a
                            // friend summon, and 0 otherwise.
                            if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger)
                            {
                                if (m_pUnit.pPlayerInfo.bBot == true && m_pUnit.bFriendSummon == false && m_pUnit.pUser.eFriendType == CUser.e_FriendType.illusion)
                                {
                                    SetAnimSubState(1f);
                                }
                                else
                                {
                                    SetAnimSubState(0f);
                                }
                            }
                            // While the unit moves, the run sound loops and a raise effect fires
                            // once more than 0.3 s of frame time has built up. When the speed is
                            // 0, both the run and walk sounds are stopped.
                            if (m_pUnit.pMove.fSpeed != 0f)
                            {
                                CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "달리기", true, 0f);

                                m_fRaiseTime += Time.deltaTime;
                                if (0.3f < m_fRaiseTime)
                                {
                                    m_fRaiseTime = 0f;
                                    PlayRaise();
                                }
                            }
                            else
                            {
                                CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                pSoundManager.StopMotionSound(m_pUnit.sCharacterInfo.iIndex, "달리기");
                                pSoundManager.StopMotionSound(m_pUnit.sCharacterInfo.iIndex, "걷기");
                            }
                        }
                        else
                        {
                            // While motion is stopped, the Animator gets zero movement even if the
                            // unit's own move values are non-zero.
                            SetMoveSpeed(0f);
                            SetMoveX(0f);
                            SetMoveZ(0f);
                        }
                    }
                    break;

            case CAnimatorController.e_State.Roll:
                break;

            // In PVP maps, a dash ends early when the unit is within 1 unit of its target, or 0.5
            // for slimemong, and still has HP. The pending move and state-change triggers are
            // removed, and 53 is passed to SetAnimState in their place.
            case CAnimatorController.e_State.DashStart:
            case CAnimatorController.e_State.DashMid:
                CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                if(pMapManager.sMapInfo.IsPVP())
                {
                    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                    CUnit pDashUnit = pUnitManager.GetUnit(m_pUnit.pPlayerInfo.iDashTargetIndex, false);
                    if (pDashUnit != null)
                    {
                        float fTemp = 1;
                        if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
                        {
                            fTemp = 0.5f;
                        }
                        if (Vector3.Distance(m_pUnit.pMove.vPosition, pDashUnit.pMove.vPosition) <= fTemp && m_pUnit.pUnitInfo.biHP > 0 )
                        {
                            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerMove));
                            pTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerAnimStateChange));

                            m_pUnit.SetAnimState(53);

                        }
                    }
                }
                break;
            }

            

            // The invincibility flashing is updated last each frame, after the state logic has had
            // a chance to change the unbeatable times.
            UnBeatableTimeColor();
        }


        // This runs for every unit that got past the early guards, user or not. Range units tick
        // AttackShoot and mage units tick AttackMagic each frame.
        if (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.range)
        {
            m_pUnit.AttackShoot();
        }
        else if (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
        {
            m_pUnit.AttackMagic();
        }
    }


    /// <summary>
    /// Started by the stuck check. After the delay it restores priority 99 when the unit is walking
    /// or running and 98 otherwise, using the state at that moment.
    /// </summary>
    IEnumerator ResetAvoidancePriority( float fDelay )
    {
        yield return new WaitForSeconds(fDelay);

        CAnimatorController.e_State eCurrentState = GetAnimState();
        if (eCurrentState == e_State.Walk || eCurrentState == e_State.Run)
        {
            NavMeshAgentAvoidancePriority(99);
        }
        else
        {
            NavMeshAgentAvoidancePriority(98);
        }
    }

	/// <summary>
	/// Earliest time at which another roll-triggered shot may fire. The roll path of
	/// UpdateAttackShoot moves it 0.2 s ahead on each shot.
	/// </summary>
	float m_fPicaRollUpdateAttackShoot = 0f;
	/// <summary>
	/// Aim point left by a freyja piercing missile. The next AttackReady entry turns the unit
	/// toward it and then zeroes it.
	/// </summary>
	Vector3 m_v3FreyjaPiercing = Vector3.zero;

	//공격 보정
	public void UpdateAttackShoot(CAnimatorController.e_State eCurrentState, bool _bRoll = false)
	{
		// Fires the unit's shot for eCurrentState. The mage path spreads charged missiles over
		// enemies in range. Every other path builds one aim ray, gives an active skill the first
		// chance to consume it, then spawns the missile burst with its triggers. Calls with _bRoll
		// are limited to one every 0.2 s and spawn with an empty socket name.
		if (_bRoll)
		{
			if (m_fPicaRollUpdateAttackShoot > Time.time)
				return;

			m_fPicaRollUpdateAttackShoot = Time.time + 0.2f;
		}

		// The socket name picks the spawn bone from dicBipSocket. pica, mari and robot switch
		// sockets when the fire switch is set, and the switch flips at the end of each shot.
		string strShootSocket = "ArrowSocket";

		if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
			m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari ||
			m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.robot )
		{
			if (m_btPicaFireSwitch == true)
			{
				strShootSocket = "ArrowSocket2";
			}
		}

		CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		// The aim sound from AttackReady is stopped before the fire sound plays.
		pSoundManager.StopMotionSound(m_pUnit.sCharacterInfo.iIndex, "조준");
        pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "발사", false, 0f);

		Ray rayAttack;
		Vector3 vScreenPoint = Vector3.zero;

        // The mage path only fires when charges remain, and spends one charge per missile.
        if (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
        {
            float fMageCreateTime = 0f;

            if (m_pUnit.pPlayerInfo.btChargeCount > 0)
            {
                CUnit pUnit;
                // Collects the positions of attackable units within the search range, measured in
                // 2D.
                List<Vector3> lstEnemyUnit = new List<Vector3>();
                for (int i=0; i < pUnitManager.lstUnit.Count; i++)
                {
                    pUnit = pUnitManager.lstUnit[i];
                    if ( pUnitManager.AttackAble(m_pUnit, pUnit) )
                    {
                        float fDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                        if ( fDistance <= m_pUnit.pPlayerInfo.fSearchRange )
                        {
                            lstEnemyUnit.Add(pUnit.pMove.vPosition);
                        }
                    }
                }


                CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
                stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_pUnit.sCharacterInfo.iMissileIndex);

                // Shot origins and targets are capped at a height of 0.7, so shots from tall
                // sockets or at tall targets travel flat.
                Vector3 v3ShootStartPos = m_pUnit.pVisual.dicBipSocket[strShootSocket].position;
                if (v3ShootStartPos.y > 0.7f)
                {
                    v3ShootStartPos.y = 0.7f;
                }

                // The loop bound is copied before the loop, because btChargeCount drops inside it.
                byte btChargeCount = m_pUnit.pPlayerInfo.btChargeCount;
                bool bOne = false;
                for (byte j=0; j < btChargeCount; j++)
                {
                    Vector3 vTargetPos = Vector3.zero;
                    byte btRandomIndex = 0;
                    // Each charge targets a different listed enemy in order, then random ones once
                    // the list runs out. For example, 2 enemies and 3 charges give targets 0, 1,
                    // then a random pick. With no enemies, a point 50 units ahead is used.
                    if (lstEnemyUnit.Count > 0 )
                    {
                        if( lstEnemyUnit.Count <= j )
                        {
                            btRandomIndex = (byte)Random.Range(0, lstEnemyUnit.Count);
                        }
                        else
                        {
                            btRandomIndex = j;
                        }
                        vTargetPos = lstEnemyUnit[btRandomIndex];
                        if (vTargetPos.y > 0.7f)
                        {
                            vTargetPos.y = 0.7f;
                        }
                    }
                    else
                    {
                        vTargetPos = m_pUnit.pVisual.pTransform.position + (m_pUnit.pVisual.pTransform.forward * 50f);
                        if( vTargetPos.y > 0.7f )
                        {
                            vTargetPos.y = 0.7f;
                        }
                    }

                    // The unit only turns toward the first charge's target, and only when motion
                    // is not stopped.
                    if( bOne == false )
                    {
                        bOne = true;

                        if( m_pUnit.pUnitInfo.bMotionStop == false )
                        {
                            m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, vTargetPos);
                            m_pUnit.pMove.v2UIPosition = Vector2.zero;
                        }
                    }

                    if ( sMissileInfo.iIndex != 0)
                    {
                        Vector3 v3Dir = (vTargetPos - v3ShootStartPos).normalized;
                        rayAttack = new Ray(v3ShootStartPos, v3Dir);//캐릭터의 발사체 위치.

                        // If an active skill consumes the ray, the remaining charges are not fired
                        // in this call.
                        if( SkillShoot(rayAttack) == true )
                        {
                            break;
                        }

                        float fAngle = 0f;
                        float fFirstStartPosRange = 0f;
                        // Charges alternate by index modulo 3. Index 0 fires from the socket, 1
                        // from 0.5 units off at +90 degrees, and 2 from 0.5 units off at 270
                        // degrees.
                        int iRandomShootSide = Mathf.FloorToInt(j % 3);
                        if (iRandomShootSide == 0)
                        {
                            fAngle = 0f;
                        }
                        else if (iRandomShootSide == 1)
                        {
                            fAngle = 90f;
                            fFirstStartPosRange = 0.5f;
                        }
                        else if (iRandomShootSide == 2)
                        {
                            fAngle = 270f;
                            fFirstStartPosRange = 0.5f;
                        }

                        Vector3 v3FirstStartPos = rayAttack.origin;
                        Vector3 v3DtPos = rayAttack.origin + rayAttack.direction * 100;
                        // The offset start is computed from the ray's direction projected on the
                        // XZ plane, converted from degrees to radians.
                        if( fAngle != 0f || rayAttack.origin != Vector3.zero )
                        {
                            CDefine.fTemp = 360f - CDefine.CalDegree(v3FirstStartPos.x, v3FirstStartPos.z, v3DtPos.x, v3DtPos.z) + fAngle;
                            v3FirstStartPos.x = -(fFirstStartPosRange * Mathf.Cos(CDefine.fTemp * 0.0174532925f)) + v3FirstStartPos.x;
                            v3FirstStartPos.z = fFirstStartPosRange * Mathf.Sin(CDefine.fTemp * 0.0174532925f) + v3FirstStartPos.z;
                        }
                        // Each charge aims at a point 10 units along the ray. Spawn times step by
                        // 0.1 s, so three charges leave at +0, +0.1 and +0.2 s.
                        pMissileManager.CreateMissile(m_pUnit, null, rayAttack.origin + rayAttack.direction * 10, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, 0, Time.time + fMageCreateTime, strShootSocket, Vector3.zero, v3FirstStartPos);

                        m_pUnit.pPlayerInfo.btChargeCount--;
                        fMageCreateTime += 0.1f;
                    }
                   
                }
            }
        }
        else
		{
			// pica and mari fire nothing when they have no charges left.
			if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
				m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari )
			{
				if( m_pUnit.pPlayerInfo.btChargeCount == 0 )
					return;
			}


			// The ray depends on the joypad type. The normal type aims from the socket at the UI
			// auto target, or 50 units ahead when there is none. movingShot and warmingUp aim
			// through the on-screen aim marker. Any other type aims through the screen centre.
			if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal)
			{
				Vector3 v3ShootStartPos = m_pUnit.pVisual.dicBipSocket[strShootSocket].position;
				if (v3ShootStartPos.y > 0.7f)
				{
					v3ShootStartPos.y = 0.7f;
				}
				CUIManager pUIManagerNormal = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				Vector3 v3TargetPos = pUIManagerNormal.pGamePlayUI.GetAutoTarget();

				if (v3TargetPos == Vector3.zero)
				{
					v3TargetPos = m_pUnit.pVisual.pTransform.position + (transform.forward * 50f);
				}
				Vector3 v3Dir = (v3TargetPos - v3ShootStartPos).normalized;
				rayAttack = new Ray(v3ShootStartPos, v3Dir);
			}
			else if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.movingShot ||
				CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.warmingUp)
			{
				// The aim marker's local UI position is copied to the hit marker, converted to a
				// screen point and cast from the main camera.
				CUIManager pUIManagerMoving = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				vScreenPoint = pUIManagerMoving.pGamePlayUI.GetLocalPosition("aim_set");
                pUIManagerMoving.pGamePlayUI.SetLocalPosition("Hit_wind_001_set", vScreenPoint);
				vScreenPoint = CDefine.ConvertPosUItoScreen(vScreenPoint);
				rayAttack = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).ScreenPointToRay(vScreenPoint);

				//정조준의 편의성을 위해 조정.
				Vector3 v3HitPoint = pUnitManager.GetHitPoint();
				// When the unit manager reports a hit point, the ray is rebuilt from the capped
				// socket position toward it, so the shot leaves the weapon and still passes
				// through what the player aimed at.
				if (v3HitPoint != Vector3.zero)
				{
					Vector3 v3ShootStartPos = m_pUnit.pVisual.dicBipSocket[strShootSocket].position;//캐릭터의 발사체위치

					if (v3ShootStartPos.y > 0.7f)
					{
						v3ShootStartPos.y = 0.7f;
					}

					Vector3 v3Dir = (v3HitPoint - v3ShootStartPos).normalized;
					rayAttack = new Ray(v3ShootStartPos, v3Dir);
				}
			}
			else
			{
				vScreenPoint.x = Screen.width * 0.5f;
				vScreenPoint.y = Screen.height * 0.5f;
				vScreenPoint.z = 0f;
				rayAttack = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).ScreenPointToRay(vScreenPoint);
			}

			// An active skill that consumes the ray ends the shot here, with no missile, trail or
			// fire-switch change.
			if (SkillShoot(rayAttack) == true)
			{
				return;
			}


            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);

			// huma's skin picks which of missile indexes 2 to 8 to use, and any other skin keeps
			// the base index. ashe uses index 2 on Attack2 and index 3 on Attack3.
			int iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex;

			if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma )
			{
				if( m_pUnit.pCharacter.iSkin == 1060 )
				{
					iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex2;
				}
				else if( m_pUnit.pCharacter.iSkin == 1061 )
				{
					iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex3;
				}
                else if (m_pUnit.pCharacter.iSkin == 1062)
                {
                    iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex4;
                }
                else if (m_pUnit.pCharacter.iSkin == 1063)
                {
                    iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex5;
                }
                else if (m_pUnit.pCharacter.iSkin == 1064)
                {
                    iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex6;
                }
                else if (m_pUnit.pCharacter.iSkin == 1065)
                {
                    iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex7;
                }
                else if (m_pUnit.pCharacter.iSkin == 1066)
                {
                    iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex8;
                }
            }
			else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ashe)
			{
				if( eCurrentState == CAnimatorController.e_State.Attack2 )
				{
					iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex2;
				}
				else if( eCurrentState == CAnimatorController.e_State.Attack3 )
				{
					iMissileIndex = m_pUnit.sCharacterInfo.iMissileIndex3;
				}
			}

			stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(iMissileIndex);

			// A missile index of 0 from the lookup means no missile is spawned, but the trail,
			// arrow and charge steps after this block still run.
			if (sMissileInfo.iIndex != 0)
			{
				// Charge skills advance on the attack motion here for most characters. huma and
				// engi advance through a trigger timed with their first missile instead.
				if (m_pUnit.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.huma &&
					m_pUnit.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.engi) 
				{
                    m_pUnit.pPlayerInfo.CalcPercentChargeSkill(m_pUnit, stSkillInfo.e_InvokeType.attackMotion);
                }

                // A freyja with the freyja7_Attribute skill fires that skill level's missile when
                // it has one.
                if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja)
                {
                    CPlayerSkill pPlayerSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.freyja7_Attribute);
                    if (pPlayerSkill != null)
                    {
                        if (pPlayerSkill.sSkillLevel.iMissileIndex != 0)
                        {
                            sMissileInfo = pMissileManager.GetMissileInfo(pPlayerSkill.sSkillLevel.iMissileIndex);
                        }
                    }
                }

                // Missiles aim 10 units along the ray, unless the character or a
                // melee-with-missile setup uses the player's search range.
                float fSearchRang = 10f;

				if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
					m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
					m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari ||
                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid || 						  
                    (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee && m_pUnit.sCharacterInfo.iMissileIndex != 0) )
				{
					fSearchRang = m_pUnit.pPlayerInfo.fSearchRange;
                }

                // bFirst becomes true after the first missile, so the huma and engi one-off
                // triggers are only scheduled once per burst.
                bool bFirst = false;

                for (byte i=0; i < sMissileInfo.btCount; i++)
                {
                    // Each missile in the burst gets its own extra direction from the missile
                    // info.
                    Vector3 v3MissileExtraDirection = sMissileInfo.CalcInterval(i);

                    // huma re-aims each missile. Enemies within the search range are used in index
                    // order and then at random. With none in range, the nearest attackable unit
                    // anywhere is used; with no unit at all, a point 50 units ahead.
                    if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                    {
                        CUnit pUnit = null;
                        List<Vector3> lstEnemyUnit = new List<Vector3>();
                        float fDistanceMin = 99999f;
                        CUnit pUnitMin = null;
                        for (int j = 0; j < pUnitManager.lstUnit.Count; j++)
                        {
                            pUnit = pUnitManager.lstUnit[j];
                            if (pUnitManager.AttackAble(m_pUnit, pUnit) )
                            {
                                float fDistance = CDefine.GetDistance2D(m_pUnit.pMove.vPosition, pUnit.pMove.vPosition);
                                if (fDistance < fDistanceMin)
                                {
                                    fDistanceMin = fDistance;
                                    pUnitMin = pUnit;
                                }
                                if (fDistance <= m_pUnit.pPlayerInfo.fSearchRange)
                                {
                                    lstEnemyUnit.Add(pUnit.pMove.vPosition);
                                }
                            }
                        }

                        Vector3 v3ShootStartPos = m_pUnit.pVisual.dicBipSocket[strShootSocket].position;
                        if (v3ShootStartPos.y > 0.7f)
                        {
                            v3ShootStartPos.y = 0.7f;
                        }

                        Vector3 vTargetPos = Vector3.zero;
                        byte btRandomIndex = 0;
                        if( lstEnemyUnit.Count > 0 )
                        {
                            if (lstEnemyUnit.Count <= i)
                            {
                                btRandomIndex = (byte)Random.Range(0, lstEnemyUnit.Count);
                            }
                            else
                            {
                                btRandomIndex = i;
                            }

                            vTargetPos = lstEnemyUnit[btRandomIndex];
                        }
                        else if (pUnitMin != null && pUnitMin.pMove != null )
                        {
                            vTargetPos = pUnitMin.pMove.vPosition;
                        }
                        else
                        {
                            vTargetPos = m_pUnit.pVisual.pTransform.position + (m_pUnit.pVisual.pTransform.forward * 50f);
                        }

                        Vector3 v3Dir = (vTargetPos - v3ShootStartPos).normalized;
                        rayAttack = new Ray(v3ShootStartPos, v3Dir);
                        m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, vTargetPos);
                    }

                    // On ashe's Attack2, the second missile (i == 1) switches to "ArrowSocket2",
                    // and any later missiles in the same burst keep it.
                    if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ashe)
                    {
                        if (eCurrentState == CAnimatorController.e_State.Attack2)
                        {
                            if (i == 1)
                            {
                                strShootSocket = "ArrowSocket2";
                            }
                        }
                    }

                    // Roll shots spawn with an empty socket name.
                    if (_bRoll == true)
                    {
                        strShootSocket = string.Empty;
                    }

                    Vector3 v3Target = rayAttack.origin + rayAttack.direction * fSearchRang;
                    // fekda and slimemong aim at the UI auto target, or search-range units ahead
                    // when there is none, instead of along the ray.
                    if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda ||
                    m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
                    {
                        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                        v3Target = pUIManager.pGamePlayUI.GetAutoTarget(); ;
                        if (v3Target == Vector3.zero)
                        {
                            v3Target = m_pUnit.pVisual.pTransform.position + (transform.forward * fSearchRang);
                        }
                    }

					// The freyja piercing missile 10199 is snapped to a horizontal line along ±x,
					// search-range units from the unit, on the side of the aim point. The point is
					// kept for the next AttackReady.
					if( sMissileInfo.iIndex == 10199 ) // 프레이야 피어싱
					{
                        if (m_pUnit.pMove.vPosition.x <= v3Target.x)
                        {
                            v3Target = m_pUnit.pMove.vPosition + new Vector3(fSearchRang, 0f, 0f);
                        }
                        else
                        {
                            v3Target = m_pUnit.pMove.vPosition + new Vector3(-fSearchRang, 0f, 0f);
                        }
						m_v3FreyjaPiercing = v3Target;
					}

					// Delays are divided by the unit's anim speed when positive. For example, a
					// first delay of 0.2, a step of 0.1 and anim speed 2 give 0.1 and 0.05, so
					// missile i = 2 spawns at +0.2 s.
					float fFirstDelayTime = sMissileInfo.fFirstDelayTime;
					float fDiffDelayTime = sMissileInfo.fDiffDelayTime;
					if( fFirstDelayTime > 0f )
					{
						fFirstDelayTime /= m_pUnit.GetAnimSpeed();
					}
					if( fDiffDelayTime > 0f )
					{
						fDiffDelayTime /= m_pUnit.GetAnimSpeed();
                    }

					pMissileManager.CreateMissile(m_pUnit, null, v3Target, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, 0, Time.time + fFirstDelayTime + (i * fDiffDelayTime), strShootSocket, sMissileInfo.v3StartPosition, Vector3.zero, CUnit.e_UnitType.user, v3MissileExtraDirection);

					// C# evaluates && before ||, so this holds when (non-melee or no missile, and
					// not gang), or for megrez, huma or engi. Each such missile gets a shoot
					// effect trigger at its spawn time.
					if( (m_pUnit.sCharacterInfo.eAttackType != stCardInfo.e_AttackType.melee || m_pUnit.sCharacterInfo.iMissileIndex == 0) &&
						m_pUnit.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.gang || 
                        m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
                        m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                        m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi)
					{
						pTriggerManager.CreateTrigger(new CTriggerShootEffect(Time.time + fFirstDelayTime + (i * fDiffDelayTime), 0f,
                            m_pUnit.iIndex, strShootSocket));
                    
						// megrez hides its arrow as each missile leaves. huma and engi hide both
						// weapon meshes and run the charge-skill calculation once, at the first
						// missile's time.
						if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez )
						{
							pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + fFirstDelayTime + (i * fDiffDelayTime), 0f, 
                            m_pUnit.sVisualIndex, false, "arrow"));
						}
                        else if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma ||
                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi)
                        {
                            if (bFirst == false)
                            {
                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + fFirstDelayTime + (i * fDiffDelayTime), 0f,
                                    m_pUnit.sVisualIndex, false, "weaponz"));
                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + fFirstDelayTime + (i * fDiffDelayTime), 0f,
                                    m_pUnit.sVisualIndex, false, "weapon02"));

                                pTriggerManager.CreateTrigger(new CTriggerCalcPercentChargeSkill(Time.time + fFirstDelayTime + (i * fDiffDelayTime), 0f,
                        m_pUnit.iIndex, stSkillInfo.e_InvokeType.attackMotion));
                            }
                        }
                    }

                    bFirst = true;
                }

            }
        }


		// After any shot that was not taken by a skill, the shoot trail starts. Freyja and
		// guild_archar hide the arrow, except during the boss-appear event.
		TrailEnable(e_State.AttackShoot, true);

		if( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR )
		{			
			if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
				m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar)
			{
				CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
				pVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
			}
		}

		if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
			m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari ||
			m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.robot)
		{
			// Flips the socket for the next shot. pica and mari also spend one charge.
			m_btPicaFireSwitch = !this.m_btPicaFireSwitch;
			if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
				m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari )
			{
				m_pUnit.pPlayerInfo.btChargeCount--;

				// While a CTriggerFever trigger exists for the unit, the charges refill to max at
				// once after the spend.
				if( pTriggerManager.IsExistTrigger( m_pUnit.iIndex, typeof(CTriggerFever) ) == true )
				{
					m_pUnit.pPlayerInfo.btChargeCount = m_pUnit.pPlayerInfo.btChargeMax; 
				}

				// Running out of charges plays the reload sound with 0.5 as its last argument.
				if( m_pUnit.pPlayerInfo.btChargeCount == 0 )
				{
					pSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "장전", false, 0.5f);
                }
			}
		}
    }

    /// <summary>
    /// Runs on the physics tick. Preview units on layer 8 are skipped, so they never regenerate HP.
    /// </summary>
    void FixedUpdate()
    {
        if (pAnimator == null)
            return;

		if( m_pUnit == null )
			return;

		if (m_pUnit.pVisual.pGameObject.layer == 8)
		{
			return;
		}


		RecoverHP();
    }

    /// <summary>
    /// Heals by the recoveryHP option stat every 10 s while HP is below max, and clamps at max. A
    /// dead unit, or a stat of 0, does nothing.
    /// </summary>
    private void RecoverHP()
    {
        if (m_pUnit.pPlayerInfo.bDied == true)
            return;


        if (m_pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.recoveryHP, true) == 0)
            return;

        // At full HP the timer is kept at the current time, so the first heal after damage comes a
        // full 10 s later.
        if (m_pUnit.pPlayerInfo.biMaxHP == m_pUnit.pPlayerInfo.biHP)
        {
            m_fRecoverHPTime = Time.time;
            return;
        }

        if (m_fRecoverHPTime + 10f < Time.time)
        {
            m_fRecoverHPTime = Time.time;

            // The stat is cast to int before it is added. For example, 95/100 HP with a stat of 8
            // gives 103, which is clamped to 100.
            m_pUnit.pPlayerInfo.biHP += (int)m_pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.recoveryHP, true);

            if (m_pUnit.pPlayerInfo.biMaxHP < m_pUnit.pPlayerInfo.biHP)
            {
                m_pUnit.pPlayerInfo.biHP = m_pUnit.pPlayerInfo.biMaxHP;
            }

			// The HP label is refreshed only on a heal tick.
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			pUIManager.UpdateHPBarLabel(m_pUnit);
        }
    }

    /// <summary>
    /// 콜라이더에 닿았을경우 처리
    /// </summary>
    /// <param name="pUnit">공격한넘</param>
    void NormalAttack(CUnit pUnit, CCollisionProcess pCollision, Ray ray)
    {
        // Resets auto fire only for the local user's unit, and only when the unit manager's last
        // hit type is not a unit.
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

		if (pUnit.iIndex == pUnitManager.GetUserUnit().iIndex)
		{
            if ( pUnitManager.GetHitType() != CCollisionProcess.cHitInfo.e_Type.unit)
            {
			    CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			    pUIManager.pGamePlayUI.ResetAutoFire();
            }
        }
    }

    /// <summary>
    /// Frame time built up toward the next invincibility flash.
    /// </summary>
    float fUnBeatableTimeColorTime = 0f;
    /// <summary>
    /// Current flash phase. False means the next flash sets alpha to 0.55, true means it sets alpha
    /// to 1.
    /// </summary>
    bool m_bUnBeatableTimeColorA = false;
    /// <summary>
    /// Set once the normal invincibility has ended and alpha has been put back to 1, so the restore
    /// happens only once.
    /// </summary>
    bool m_bUnBeatableTimeColor = false;

    /// <summary>
    /// The same one-time restore flag for huma's roll window.
    /// </summary>
    bool m_bUnBeatableHanjoRoll = false;

    /// <summary>
    /// Makes the mesh alpha follow two invincibility windows. Preview units, the boss-appear event
    /// and dead units are skipped.
    /// </summary>
    public void UnBeatableTimeColor()
    {
        //플레이어 UI 는 제외 : virtual player
        if (m_pUnit.pVisual.pGameObject.layer == 8)
            return;

        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
            return;


        if (m_pUnit.pUnitInfo.bDied == true)
            return;

        // During fUnBeatableTime, alpha flips between 0.55 and 1 each time more than 0.04 s of
        // frame time has built up.
        if (Time.time < m_pUnit.pUnitInfo.fUnBeatableTime)
        {
            fUnBeatableTimeColorTime += Time.deltaTime;
            if (0.04f < fUnBeatableTimeColorTime)
            {
                fUnBeatableTimeColorTime = 0f;
                if (m_bUnBeatableTimeColorA == false)
                {
                    CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 0.55f);
                }
                else
                {
                    CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 1f);
                }

                m_bUnBeatableTimeColorA = !m_bUnBeatableTimeColorA;
            }

            // Clearing the flag lets the next frame after the window put alpha back to 1, exactly
            // once.
            m_bUnBeatableTimeColor = false;
        }
        else
        {
            if (m_bUnBeatableTimeColor == false)
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 1f);
            }

            m_bUnBeatableTimeColor = true;
        }


        // huma's roll sets alpha to 0 until the invisible time, then to 0.55 until the roll window
        // ends. This runs after the flashing block, so its alpha wins for the frame.
        if (Time.time < m_pUnit.pUnitInfo.fUnBeatableHanjoRoll)
        {
             if (Time.time < m_pUnit.pUnitInfo.fUnBeatableHanjoRollInvisible)
             {
                 CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                 pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 0f);
             }
             else
             {
                 CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                 pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 0.55f);
             }

            m_bUnBeatableHanjoRoll = false;
        }
        else
        {
            // After the roll window, alpha goes back to 1 once. The flag then stops this block
            // from overriding the flashing above on later frames.
            if( m_bUnBeatableHanjoRoll == false )
            {
                CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                pVisualManager.SetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex, "_Color", 1f);
            }

            m_bUnBeatableHanjoRoll = true;
        }        
    }

    /// <summary>
    /// Passes the ray to the skill in the active slot. When that skill reports a shot, its
    /// after-shot handling runs and true is returned so the caller skips the normal missile.
    /// </summary>
    private bool SkillShoot(Ray ray)
    {
        CPlayerSkill pPlayerSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill(m_pUnit.pPlayerInfo.btUseSkillSlot);
        if (pPlayerSkill != null)
        {
            if (pPlayerSkill.Shoot(ray) == true)
            {
                pPlayerSkill.ShootAfterProcess();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Undoes the outline on every stored monster that is still non-null, clears the map, and
    /// restores the aim ring's color.
    /// </summary>
    void ResetOutLineMonster()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        foreach (int iSeq in m_dicOutLineMonster.Keys)
        {
            CUnit pUnit = m_dicOutLineMonster[iSeq];
            if( pUnit != null )
            {
                pVisualManager.RestoreShader(pUnit.sVisualIndex);
                pUnit.EnableWeekPoint(false);
            }
        }
        m_dicOutLineMonster.Clear();

        
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        pUIManager.pGamePlayUI.RevertOriginalColor("aim_round", false);
    }

	/// <summary>
	/// Spawns the raise effect at the unit's position, turned to match this component's transform.
	/// It is skipped on guild_raid maps and when the UI manager returns no visual.
	/// </summary>
	public void PlayRaise()
	{
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
			return;

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisual pVisual = pUIManager.AddDamageFX( "Prefabs/FX/FX_Raise", m_pUnit.pVisual.pTransform.position);
        if (pVisual != null)
        {
            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

            pVisualManager.ResetRotation(pVisual.sVisualIndex);
            pVisualManager.SetRotation(pVisual.sVisualIndex, this.transform.rotation);
		}
	}

    /// <summary>
    /// Sets the Animator speed for a state. It uses the given state, or the current state when None
    /// is given. Skill states use skill-level speeds, attack states use attack speed minus a buff,
    /// Roll and Run use stats, and everything else uses 1.
    /// </summary>
    public void SetUserCurrentMotionSpeed( CAnimatorController.e_State eNextState = CAnimatorController.e_State.None )
    {
        CAnimatorController.e_State eCurrentState = GetAnimState();
        if( eNextState != e_State.None )
        {
            eCurrentState = eNextState;
        }

        switch( eCurrentState )
        {
        case CAnimatorController.e_State.S_Second1:
        case CAnimatorController.e_State.S_Second2:
        case CAnimatorController.e_State.S_Second3:
        case CAnimatorController.e_State.S_Second4:
        case CAnimatorController.e_State.S_Second5:
        case CAnimatorController.e_State.S_Second6:
        case CAnimatorController.e_State.S_Second7:

        case CAnimatorController.e_State.S_Third1:
        case CAnimatorController.e_State.S_Third2:
        case CAnimatorController.e_State.S_Third3:
        case CAnimatorController.e_State.S_Third4:
        case CAnimatorController.e_State.S_Third5:
        case CAnimatorController.e_State.S_Third6:
        case CAnimatorController.e_State.S_Third7:

        case CAnimatorController.e_State.S_Fourth1:
        case CAnimatorController.e_State.S_Fourth2:
        case CAnimatorController.e_State.S_Fourth3:
        case CAnimatorController.e_State.S_Fourth4:
        case CAnimatorController.e_State.S_Fourth5:
        case CAnimatorController.e_State.S_Fourth6:
        case CAnimatorController.e_State.S_Fourth7:

        case CAnimatorController.e_State.S_Fifth1:
        case CAnimatorController.e_State.S_Fifth2:
        case CAnimatorController.e_State.S_Fifth3:
        case CAnimatorController.e_State.S_Fifth4:
        case CAnimatorController.e_State.S_Fifth5:
        case CAnimatorController.e_State.S_Fifth6:
        case CAnimatorController.e_State.S_Fifth7:

        case CAnimatorController.e_State.Skill1:
        case CAnimatorController.e_State.Skill2:
        case CAnimatorController.e_State.Skill3:
        case CAnimatorController.e_State.Skill4:
        case CAnimatorController.e_State.Skill5:
        case CAnimatorController.e_State.Skill6:
        case CAnimatorController.e_State.Skill7:
            CPlayerSkill pPlayerSkill = m_pUnit.pPlayerInfo.GetHavePlayerSkill();
            if (pPlayerSkill != null && pPlayerSkill.bDestroyed == false )
            {
                // jin3_GerHap and jin6_Baldo, and jcob6_CounterUpperCut, always play at speed 1 in
                // their own Skill or S_Fourth state. Other skills use the skill level's
                // fAnimSpeed, and 0 means 1.
                if ((pPlayerSkill.sSkillInfo.eType == stSkillInfo.e_Type.jin3_GerHap && (eCurrentState == CAnimatorController.e_State.Skill3 || eCurrentState == CAnimatorController.e_State.S_Fourth3)) ||
                    (pPlayerSkill.sSkillInfo.eType == stSkillInfo.e_Type.jin6_Baldo && (eCurrentState == CAnimatorController.e_State.Skill6 || eCurrentState == CAnimatorController.e_State.S_Fourth6)) ||
                    (pPlayerSkill.sSkillInfo.eType == stSkillInfo.e_Type.jcob6_CounterUpperCut && (eCurrentState == CAnimatorController.e_State.Skill6 || eCurrentState == CAnimatorController.e_State.S_Fourth6)))
                {
                    SetSpeed(1f);
                }
                else
                {
                    stSkillLevel sSkillLevel = m_pUnit.pCharacter.GetSkillLevel(pPlayerSkill.sSkillInfo.iIndex);
                    float fAnimSpeed = sSkillLevel.fAnimSpeed;
                    if (fAnimSpeed == 0f)
                    {
                        fAnimSpeed = 1f;
                    }

                    SetSpeed(fAnimSpeed);
                }
            }
            else
            {
                // With no live skill, skill states play at speed 1.
                SetSpeed(1f);
            }
            break;

        case CAnimatorController.e_State.AttackReady:
			case CAnimatorController.e_State.AttackIdle:
			case CAnimatorController.e_State.AttackShoot:

			case CAnimatorController.e_State.Attack:
			case CAnimatorController.e_State.Attack2:
			case CAnimatorController.e_State.Attack3:
			case CAnimatorController.e_State.Attack4:
			case CAnimatorController.e_State.Attack5:
				
			case CAnimatorController.e_State.DashEnd:
                // Attack speed of 0 counts as 1. The buff value from HaveBuffUnit for id 142 is
                // then taken off as a percentage. For example, speed 1.2 with a value of 25 gives
                // 1.2 − 1.2 × 0.25 = 0.9.
                float fAttackSpeed = m_pUnit.pCharacter.GetAttackSpeed();
                if (fAttackSpeed == 0f)
                {
                    fAttackSpeed = 1f;
                }

                
				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				fAttackSpeed -= fAttackSpeed * pUIManager.HaveBuffUnit(m_pUnit, 142) * 0.01f;
				SetSpeed(fAttackSpeed);
                break;

			case CAnimatorController.e_State.Roll:
                // Roll speed comes from the avoidDistanceIncrease stat, where 0 counts as 1. A
                // non-zero fAddMoveSpeed replaces it with the product. For example, 1.5 × 1.2 =
                // 1.8.
                float fRollSpeed = m_pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.avoidDistanceIncrease, true);
                if (fRollSpeed == 0f)
                {
                    fRollSpeed = 1f;
                }

                SetSpeed(fRollSpeed);

                if (m_pUnit.pPlayerInfo.fAddMoveSpeed != 0f)
                {
                    fRollSpeed = m_pUnit.pPlayerInfo.fAddMoveSpeed * m_pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.avoidDistanceIncrease, true);
                    if (fRollSpeed == 0f)
                    {
                        fRollSpeed = 1f;
                    }

                    SetSpeed(fRollSpeed);
                }
                break;

            case CAnimatorController.e_State.Run:
                // Run speed comes from the move speed, where 0 counts as 1. A non-zero
                // fAddMoveSpeed replaces it outright instead of scaling it.
                float fRunSpeed = m_pUnit.pCharacter.GetMoveSpeed();
                if (fRunSpeed == 0f)
                {
                    fRunSpeed = 1f;
                }

                SetSpeed(fRunSpeed);

                if (m_pUnit.pPlayerInfo.fAddMoveSpeed != 0f)
                {
                    fRunSpeed = m_pUnit.pPlayerInfo.fAddMoveSpeed;
                    if (fRunSpeed == 0f)
                    {
                        fRunSpeed = 1f;
                    }

                    SetSpeed(fRunSpeed);
                }
                break;

            default:
            SetSpeed(1f);
            break; 
        }
    }

	/// <summary>
	/// Stores the position in the base class's nav stop field for code that reads it there.
	/// </summary>
	public void SetNavStopPosition(Vector3 v3Position)
	{
		m_v3NavStopPosition = v3Position;
	}
	/// <summary>
	/// Stores the rotation in the base class's nav stop field, next to the position setter above.
	/// </summary>
	public void SetNavStopRotation(Quaternion qRotation)
	{
		m_qNavStopRotation = qRotation;
	}
}
