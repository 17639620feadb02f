/*
 * Turns player input into movement for the user's unit and runs automatic control for the other
 * units. Update runs a state machine keyed on CState.EventState. In the playing state it merges
 * the on-screen joystick and the gamepad into one input vector and ramps the user unit's pMove
 * speed and direction toward it. It then hands every unit to AutoPet or AutoCharacter, which
 * choose a target, press skills or attacks through the gameplay UI, and steer through
 * FollowTarget. All movement decisions go through pMove fields that these methods share, and the
 * other managers are looked up by id on each call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using BigInteger = ScottGarland.BigInteger;

/// <summary>
/// Registered as a CManager under an id with an update interval. It keeps almost no state of its
/// own; the shared data lives in the units' pMove, pUnitInfo and pPlayerInfo objects and in the
/// CState and CClient singletons.
/// </summary>
public class CInputManager : CManager
{
    private bool    m_bEndGameRecord    = false;

    // 스킵 버튼 가능
    private bool    m_bPossibleSkip  = false;

    /// <summary>
    /// Set from the on-screen joystick each playing frame, but only when the gameplay UI exists;
    /// otherwise it keeps the previous frame's value. The gamepad axes can then also turn it true.
    /// It gates whether m_v2InputMove is pushed to the user unit and which ramp branch runs.
    /// </summary>
    private bool    m_bMoveClick     = false;
    private float   m_fUserInputTime = 0;

    /// <summary>
    /// The merged movement input for the current frame. It comes from the first source that gives a
    /// non-zero value, checked in this order: touch joystick, left stick, right stick.
    /// </summary>
    private Vector2 m_v2InputMove    = Vector2.zero;
    private bool    m_bUpMoveClick   = false;
    private bool    m_bDownMoveClick = false;
    private bool    m_bLeftMoveClick = false;
    private bool    m_bRightMoveClick= false;

    /// <summary>
    /// Passes the manager id and update interval straight to CManager; no other setup happens here.
    /// </summary>
    public CInputManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime) 
    {
    }
    public override void OnDestroy() 
    {

    }
    public override void    Init() 
    {
    }
    /// <summary>
    /// Loads nothing. It waits one frame, then reports completion to CGameMain through
    /// AddManagerLoadComplete, which counts finished managers, so it has to be called exactly once
    /// for this manager.
    /// </summary>
    public override System.Collections.IEnumerator  LoadFromFile() 
    {
		yield return null;
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
	
	}

    /// <summary>
    /// Per-tick entry point; all work goes through the event state machine.
    /// </summary>
    public override void Update() 
    {
        UpdateEventState();

    }
    /// <summary>
    /// Looks up the unit and UI managers on every call. pUIManager is null-checked in the playing
    /// branch, but pUnitManager is used without a check.
    /// </summary>
    private void UpdateEventState()
    {
        CUnitManager pUnitManager   = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIManager       = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        switch(CSingleton<CState>.Instance.EventState)
        {
        case CState.E_EVENT_STATES.ESTATE_INIT:
            break;

        case CState.E_EVENT_STATES.ESTATE_INTRO:
            break;

        // Input sources are layered. Each gamepad stick is read only if every earlier source left
        // m_bMoveClick false, so the touch joystick always wins over the sticks.
        case CState.E_EVENT_STATES.ESTATE_PLAYING:
            if(pUIManager != null && pUIManager.pGamePlayUI != null)
            {
                // A touch count of one or more counts as moving even when the joystick reports a
                // zero position. This keeps the unit under control while a finger rests at the
                // center.
                m_bMoveClick = (pUIManager.pGamePlayUI.GetUIJoystickTabCount("Joystick_move") >= 1);
                m_v2InputMove = pUIManager.pGamePlayUI.GetUIJoystickPosition("Joystick_move");
                if(m_v2InputMove != Vector2.zero)
                    m_bMoveClick    = true;
            }

            // Gamepad button 0 maps to both press and release of the first attack. Button 5 only
            // presses the second attack; no release is sent for it.
            if(Input.GetKeyDown("joystick button 0") && pUIManager != null && pUIManager.pGamePlayUI != null)
            {
                pUIManager.pGamePlayUI.EH_btn_OnPress_Attack0();
            }
            if(Input.GetKeyUp("joystick button 0") && pUIManager != null && pUIManager.pGamePlayUI != null)
            {
                pUIManager.pGamePlayUI.EH_btn_OnRelease_Attack0();
            }
            if(Input.GetKeyDown("joystick button 5") && pUIManager != null && pUIManager.pGamePlayUI != null)
            {
                pUIManager.pGamePlayUI.EH_btn_OnPressAttack1();
            }

            if(!m_bMoveClick)
            {
                // The axis is quantized to tenths by flooring, which rounds toward negative
                // infinity. Example: 0.37 gives floor(3.7)/10 = 0.3, and -0.37 gives
                // floor(-3.7)/10 = -0.4.
                m_v2InputMove.x = Mathf.Floor(Input.GetAxis("X axis") * 10f) / 10f;
                m_v2InputMove.y = Mathf.Floor(Input.GetAxis("Y axis") * 10f) / 10f;
                if(m_v2InputMove != Vector2.zero)
                    m_bMoveClick    = true;
            }
            //// 오른쪽 스틱 체에는 축에는 순서대로 5th axis, 6th axis로 등록하면 됨. 윈도우 Joystick Settings에는 zRot과 rZRot으로 되어있음. 오른쪽이 -1, 아래쪽이 -1임. 정방향이 왼쪽은 1, 위쪽은 1.
            if(!m_bMoveClick)
            {
                // The right stick is quantized the same way and then negated, so full right (-1)
                // becomes +1. Example: a raw 0.37 gives 0.3, then -0.3.
                m_v2InputMove.x = Mathf.Floor(Input.GetAxis("5th axis") * 10f) / 10f * -1;
                m_v2InputMove.y = Mathf.Floor(Input.GetAxis("6th axis") * 10f) / 10f * -1;
                if(m_v2InputMove != Vector2.zero)
                    m_bMoveClick    = true;
            }

            // Everything below touches the user unit, so it runs only while GetUserUnit returns
            // one; the state transition check after this block runs either way.
            if(pUnitManager.GetUserUnit() != null)
            {
                /*
                캐릭터 이동
                 */
                if (m_bMoveClick)
                {
                    // The UI position is overwritten only while there is input. With no input it
                    // keeps whatever FollowTarget or the drag-mode reset last wrote.
                    pUnitManager.GetUserUnit().pMove.v2UIPosition = m_v2InputMove;
                }

                // Stores into the shared CDefine.fTemp3 field 360 minus the angle CalDegree gives
                // for the input, with y negated. It is computed every frame whether or not there
                // is input.
                CDefine.fTemp3 = 360f - CDefine.CalDegree(0, 0, -m_v2InputMove.y, m_v2InputMove.x);
                // Normal mode steers only along x; direction.y is never changed here. Speed rises
                // 0.2 per frame and is capped at 1, so it takes five frames to go from 0 to full.
                // The input has a dead zone of 0.1 on each side.
                switch(CSingleton<CInput>.Instance.eMoveControl)
                {
                case CInput.e_MoveControl.normal:
                    if (m_bMoveClick && m_v2InputMove.x < -0.1f)
                    {
                        pUnitManager.GetUserUnit().pMove.fSpeed += 0.2f;
                        if(pUnitManager.GetUserUnit().pMove.fSpeed > 1)
                            pUnitManager.GetUserUnit().pMove.fSpeed = 1;

                        // During the three attack animation states the facing turns gradually, 0.2
                        // per frame. In any other state it snaps straight to -1. Example: from +1
                        // while shooting it takes ten frames to reach -1.
                        if( pUnitManager.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackReady
                        ||  pUnitManager.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackIdle
                        ||  pUnitManager.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackShoot)
                        {
                            pUnitManager.GetUserUnit().pMove.v2Direction.x -= 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.v2Direction.x < -1)
                                pUnitManager.GetUserUnit().pMove.v2Direction.x = -1;
                        }
                        else
                        {
                            pUnitManager.GetUserUnit().pMove.v2Direction.x = -1;

                        }
                    }
                    else if (m_bMoveClick && 0.1f < m_v2InputMove.x)
                    {
                        pUnitManager.GetUserUnit().pMove.fSpeed += 0.2f;
                        if(pUnitManager.GetUserUnit().pMove.fSpeed > 1)
                            pUnitManager.GetUserUnit().pMove.fSpeed = 1;

                        if( pUnitManager.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackReady
                        ||  pUnitManager.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackIdle
                        ||  pUnitManager.GetUserUnit().GetAnimState() == CAnimatorController.e_State.AttackShoot)
                        {
                            pUnitManager.GetUserUnit().pMove.v2Direction.x += 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.v2Direction.x > 1)
                                pUnitManager.GetUserUnit().pMove.v2Direction.x = 1;
                        }
                        else
                        {
                            pUnitManager.GetUserUnit().pMove.v2Direction.x = 1;
                        }
                    }
                    else
                    {
                        // With no horizontal input, speed falls 0.2 per frame to 0 and direction.x
                        // steps 0.2 toward zero.
                        pUnitManager.GetUserUnit().pMove.fSpeed -= 0.2f;
                        if(pUnitManager.GetUserUnit().pMove.fSpeed < 0)
                            pUnitManager.GetUserUnit().pMove.fSpeed = 0;

                        if(pUnitManager.GetUserUnit().pMove.v2Direction.x > 0)
                            pUnitManager.GetUserUnit().pMove.v2Direction.x -= 0.2f;
                        else if(pUnitManager.GetUserUnit().pMove.v2Direction.x < 0)
                            pUnitManager.GetUserUnit().pMove.v2Direction.x += 0.2f;
                        // The ±0.25 snap window is wider than half a step, so the value settles
                        // instead of flipping sign. Example: 1.0 goes 0.8, 0.6, 0.4, then 0.2 is
                        // inside the window and becomes 0. A value of 0.1 would otherwise swing
                        // between 0.1 and -0.1 forever.
                        if( -0.25f < pUnitManager.GetUserUnit().pMove.v2Direction.x && pUnitManager.GetUserUnit().pMove.v2Direction.x < 0.25f)
                            pUnitManager.GetUserUnit().pMove.v2Direction.x = 0f;
                    }
                    break;
                
                // Drag mode ramps both axes, but only one per frame, because x is tested before y.
                // A diagonal input with |x| > 0.1 changes only x. If input exists but both axes
                // are inside ±0.1, speed and direction are left exactly as they were.
                case CInput.e_MoveControl.drag:
                    if(m_bMoveClick)
                    {
                        if (m_v2InputMove.x < -0.1f)
                        {
                            pUnitManager.GetUserUnit().pMove.fSpeed += 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.fSpeed > 1)
                                pUnitManager.GetUserUnit().pMove.fSpeed = 1;

                            pUnitManager.GetUserUnit().pMove.v2Direction.x -= 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.v2Direction.x < -1)
                                pUnitManager.GetUserUnit().pMove.v2Direction.x = -1;
                        }
                        else if (0.1f < m_v2InputMove.x)
                        {
                            pUnitManager.GetUserUnit().pMove.fSpeed += 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.fSpeed > 1)
                                pUnitManager.GetUserUnit().pMove.fSpeed = 1;

                            pUnitManager.GetUserUnit().pMove.v2Direction.x += 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.v2Direction.x > 1)
                                pUnitManager.GetUserUnit().pMove.v2Direction.x = 1;
                        }
                        else if (m_v2InputMove.y < -0.1f)
                        {
                            pUnitManager.GetUserUnit().pMove.fSpeed += 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.fSpeed > 1)
                                pUnitManager.GetUserUnit().pMove.fSpeed = 1;

                            pUnitManager.GetUserUnit().pMove.v2Direction.y -= 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.v2Direction.y < -1)
                                pUnitManager.GetUserUnit().pMove.v2Direction.y = -1;
                        }
                        else if (0.1f < m_v2InputMove.y)
                        {
                            pUnitManager.GetUserUnit().pMove.fSpeed += 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.fSpeed > 1)
                                pUnitManager.GetUserUnit().pMove.fSpeed = 1;

                            pUnitManager.GetUserUnit().pMove.v2Direction.y += 0.2f;
                            if(pUnitManager.GetUserUnit().pMove.v2Direction.y > 1)
                                pUnitManager.GetUserUnit().pMove.v2Direction.y = 1;
                        }
                    }
                    else
                    {
                        // On release, both axes decay toward zero with the same 0.2 step and ±0.25
                        // snap used in normal mode, and speed falls to 0.
                        pUnitManager.GetUserUnit().pMove.fSpeed -= 0.2f;
                        if(pUnitManager.GetUserUnit().pMove.fSpeed < 0)
                            pUnitManager.GetUserUnit().pMove.fSpeed = 0;

                        if(pUnitManager.GetUserUnit().pMove.v2Direction.x > 0)
                            pUnitManager.GetUserUnit().pMove.v2Direction.x -= 0.2f;
                        else if(pUnitManager.GetUserUnit().pMove.v2Direction.x < 0)
                            pUnitManager.GetUserUnit().pMove.v2Direction.x += 0.2f;
                        if( -0.25f < pUnitManager.GetUserUnit().pMove.v2Direction.x && pUnitManager.GetUserUnit().pMove.v2Direction.x < 0.25f)
                            pUnitManager.GetUserUnit().pMove.v2Direction.x = 0f;

                        if(pUnitManager.GetUserUnit().pMove.v2Direction.y > 0)
                            pUnitManager.GetUserUnit().pMove.v2Direction.y -= 0.2f;
                        else if(pUnitManager.GetUserUnit().pMove.v2Direction.y < 0)
                            pUnitManager.GetUserUnit().pMove.v2Direction.y += 0.2f;
                        if( -0.25f < pUnitManager.GetUserUnit().pMove.v2Direction.y && pUnitManager.GetUserUnit().pMove.v2Direction.y < 0.25f)
                            pUnitManager.GetUserUnit().pMove.v2Direction.y = 0f;
                    }
                    break;
                }

                // This runs after the switch so that it can override the ramp just applied. When
                // any of the three conditions holds, speed, direction and UI position are all
                // zeroed for this frame.
                if(CSingleton<CInput>.Instance.eMoveControl == CInput.e_MoveControl.drag)
                {   // 드래그는 파워샷일때, 강림하는 중일때, 예약상태일때는 자동공격을 한다.
                    bool            bPowerShot      = false;
                    // The skill found under this type is cast to its concrete class so its missile
                    // count can be read. One or more pending missiles counts as a power shot.
                    CPlayerSkill    pPlayerSkill    = pUnitManager.GetUserUnit().pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.freyja2_VengeanceOfGod);
                    if(pPlayerSkill != null)
                    {
                        CPlayerSkill_Freyja2_VengeanceOfGod pFreyja2 = (CPlayerSkill_Freyja2_VengeanceOfGod)pPlayerSkill;
                        if(pFreyja2 != null && 0 < pFreyja2.GetMissileCount())
                            bPowerShot  = true;
                    }

                    bool    bJumpAttack = false;
                    // A next animation state of AttackReady is treated as a jump attack here.
                    if(pUnitManager.GetUserUnit().GetNextAnimState() == CAnimatorController.e_State.AttackReady)
                        bJumpAttack = true;
                    if(bJumpAttack ||  bPowerShot || pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo1)
                    {
                        pUnitManager.GetUserUnit().pMove.fSpeed         = 0f;
                        pUnitManager.GetUserUnit().pMove.v2Direction    = Vector2.zero;
                        pUnitManager.GetUserUnit().pMove.v2UIPosition   = Vector2.zero;
                    }
                }
            }


            
            // Automatic control runs only while the game stays in the playing state. As soon as
            // the result state is queued, every user unit is stopped instead.
            if(CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
            {
                pUnitManager.StopAllUserUnit();
            }
            else
            {
                AutoInput();
            }
            
            break;

        case CState.E_EVENT_STATES.ESTATE_RESULT:
            // Units are stopped on every frame spent in the result state, not just once.
            pUnitManager.StopAllUserUnit();
            break;

        case CState.E_EVENT_STATES.ESTATE_END_GAME:
            if(pUIManager.pGamePlayUI.GetActiveUI("Game_end_board_set"))
            {
            }
            break;
        }
    }

    /// <summary>
    /// Skips all automatic control once the game mode has ended or been won, and while a boss
    /// appearance is running or about to start.
    /// </summary>
    private void AutoInput()
    {
        if (CSingleton<CClient>.Instance.pGameMode.bEnd || CSingleton<CClient>.Instance.pGameMode.bWin)
            return;

        if (CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
            return;

        if(CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR)
            return;

        CUnitManager    pUnitManager    = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit           pUnit           = null;
        // Each unit in the list is handed off every frame. Only pets go to AutoPet; every other
        // unit goes to AutoCharacter, which returns early for anything but a user-type unit.
        for(int i = 0 ; i < pUnitManager.lstUnit.Count ; ++i)
        {
            pUnit   = pUnitManager.lstUnit[i];

            if(pUnit.eUnitType == CUnit.e_UnitType.Pet)
            {
                AutoPet(pUnit);
            }
            else
            {
                AutoCharacter(pUnit);
            }
        }
    }
    /// <summary>
    /// Makes a pet follow the rearmost living member of the main user's PvE team. Distance bands of
    /// 2 and 2.3 and the animator's run flag give it hysteresis, so it stops near the member
    /// instead of jittering. With no living member it heads for the map's left place.
    /// </summary>
    private void AutoPet(CUnit pUnit)
    {
        CUserInfo           pMainUserInfo       = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CUnitManager        pUnitManager        = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CMapManager         pMapManager         = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        CVisualManager      pVisualManager      = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        // The team is always the main user's, whichever user owns the pet.
        cTeamInfo           pMainTeam           = pMainUserInfo.GetTeam(e_TeamType.pve);

        CUnit               pAlive              = null;
        // Slots are scanned from 4 down to 0, and the first unit with HP above zero wins. Example:
        // if slots 0–2 are alive and 3–4 are empty or at zero HP, slot 2 is followed.
        for (int i = 4; i >= 0; i--)
        {
            CUnit           pHere   = pUnitManager.GetUnit(pMainTeam.GetUnitIndex((byte)i));
            if(pHere != null && BigInteger.Zero < pHere.pUnitInfo.biHP)
            {
                pAlive  = pHere;
                break;
            }
        }
        // The motion speed is reset with state None on every call, before any early return.
        pUnit.SetCurrentMotionSpeed(CAnimatorController.e_State.None);
        if(pAlive != null && pAlive.pUnitInfo != null && pAlive.pVisual != null && pAlive.pMove != null)
        {
            float           fMargin             = 1.0f;

            // pet이 target unit을 설정
            if(pUnit.pUnitInfo.iTargetUnitIndex != pAlive.iIndex)
            {
                // The target bookkeeping changes only when the followed unit changes.
                // fTargetUnitTime therefore records the moment of the switch, not the latest
                // frame.
                pUnit.pUnitInfo.iTargetUnitIndex    = pAlive.iIndex;
                pUnit.pUnitInfo.fTargetUnitTime     = Time.time;
                pUnit.pUnitInfo.biTargetHP          = pAlive.pUnitInfo.biHP;
                pUnit.pTargetUnit                   = pAlive;
            }



            // 생존 경험자가 있다면
            // 앞에 경험자 근처로 이동

            Vector3         v3Position      = Vector3.zero;
            if(pAlive != null)
            {
                v3Position  = pAlive.pMove.vPosition;
            }
            // A start time in the future means the pet is inside the 0.5 second rest set in the
            // stop branch below, so it does not move until the rest ends.
            if(pUnit.pMove.fStartTime > 0 && pUnit.pMove.fStartTime > Time.time)
                return;

            // While the pet is at negative x the run flag is cleared and it heads straight for the
            // followed unit.
            if(pUnit.pMove.vPosition.x < 0)
            {
                pUnit.GetAnimatorPet().FollowUnitStatRun    = false;
            }
            else
            if(v3Position.x <= pUnit.pMove.vPosition.x)
            {
                v3Position                                  = pMapManager.GetLeftPlace();
                pUnit.GetAnimatorPet().FollowUnitStatRun    = true;
            }
            else
            if(2.3f < CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Position))
            {   // 멀어지면 RUN 아니면 WALK
                if(pUnit.GetAnimatorPet().FollowUnitStatRun)
                {
                    pUnit.GetAnimatorPet().FollowUnitStatRun    = false;
                }
            }
            else
            if(2f <= CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Position))
            {   // 컨트롤 미만이면  WALK 아니면 RUN
                if(pUnit.GetAnimatorPet().FollowUnitStatRun)
                {
                    v3Position  = pMapManager.GetLeftPlace();
                }
            }
            else
            {   // 항목 미만이고 Walk 면 멈춤
                if(!pUnit.GetAnimatorPet().FollowUnitStatRun)
                {
                    pUnit.pMove.fSpeed              = 0;
                    pUnit.pMove.fStartTime          = Time.time + 0.5f;
                    pUnit.pMove.v2Direction         = Vector2.zero;

                    pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
                    pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
                    pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);
                    return;
                }
                v3Position  = pMapManager.GetLeftPlace();
            }

            // fMargin is the arrival distance, so FollowTarget stops within 1 unit. A zero result
            // means it stopped, paused for a turn or had no target; in that case a second call
            // steers toward the user's unit, and that call can replace the stop.
            Vector2     v2Direction     = FollowTarget(pUnit, v3Position, fMargin, false, false);
            if(v2Direction == Vector2.zero)
            {
                pAlive          = pUnitManager.GetUserUnit();

                v3Position      = Vector3.zero;
                if(pAlive != null)
                {
                    v3Position  = pAlive.pMove.vPosition;
                }
                FollowTarget(pUnit, v3Position, fMargin, false, false);
            }
        }
        else 
        {
            // When no team member is alive, the pet only walks toward the left place.
            Vector3     v3TargetPos     = pMapManager.GetLeftPlace();
            float       fMargin         = 1.0f;
            FollowTarget(pUnit, v3TargetPos, fMargin, false, false);
        }
    }
    /// <summary>
    /// Drives one user unit. It filters the unit out if it is ineligible, decides whether to also
    /// trigger fury, keeps or picks a target, and widens the attack range by map type. It then
    /// casts the first usable skill, makes a basic attack, or moves. Each call ends in at most one
    /// skill press, or one attack press with an optional fury before it.
    /// </summary>
    private void AutoCharacter(CUnit pUnit)
    {
        // bWalk never changes, so each comparison with it only tests whether the option check
        // returned true.
        bool bWalk = true;
        // 유닛정보가 NULL이면
        if (pUnit == null)
            return;

        // 캐릭터 타입이 아니면
        if (pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.eUnitType != CUnit.e_UnitType.Pet)
            return;

        if (pUnit.pUnitInfo == null)
            return;

        if (pUnit.pVisual == null)
            return;

        if(pUnit.pMove == null)
            return;

        if (pUnit.pUnitInfo.bDied)
            return;

        if(!pUnit.bUseAuto)
            return;

        if(pUnit.pUser == null)
            return;

        if(pUnit.pUser.eFriendType == CUser.e_FriendType.list)
            return;

        // A newly spawned unit waits 0.5 seconds before automatic control takes over.
        if(Time.time < pUnit.fSpawnTime + 0.5f)
            return;

        if(pUnit.eParentSkillType == stSkillInfo.e_Type.ginger7)
            return;

        if(pUnit.pPlayerInfo.bUseDieSkill)
            return;

        CUserInfo            pMainUserInfo       = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CUnitManager        pUnitManager        = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUIManager          pUIManager          = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        CUnit               pTarget             = null;
        CMapManager         pMapManager         = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        COptionControl      pOptionControl      = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;
    
        bool        bPinch      = false;
        // Slot 1 is used as the basic-attack slot throughout. It is exempt from the slot-occupied
        // check and is pressed before fury.
        byte        btAttack    = 1;

        // 주인 자리고 경험자 아이템 가지고 있는지 옵션에서 토글되어있는지
        if(CSingleton<CClient>.Instance.pUser.lUserSeq == pUnit.lUserSeq && pMainUserInfo.dicBuyPackageDayItem.ContainsKey(808) && 0 < pMainUserInfo.dicBuyPackageDayItem[808] && pUnit.pPlayerInfo.IsPossibleActiveSkill(btAttack))
        {   // open stage
            if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
            {
                if(pMainUserInfo.iNowStage >= pMainUserInfo.iFuryStartStage)
                    bPinch      = pOptionControl.GetPackCheck(8080) == bWalk;
            }
            else
                bPinch          = pOptionControl.GetPackCheck(8081) == bWalk;
        }

        // The previous target is reused only within one second of fTargetUnitTime. That time
        // changes only when the target index changes, so after the first second a search runs
        // every frame. If the search returns the same unit, the original switch time is kept, and
        // the 7.5 second check below depends on that.
        if(     Time.time < pUnit.pUnitInfo.fTargetUnitTime + 1.0f
            )
        {
            pTarget     = pUnit.pTargetUnit;
        }



        // A target that AttackAble rejects is dropped before any further checks.
        if(!pUnitManager.AttackAble(pUnit, pTarget, true, true, false))
        {
            pTarget                     = null;
        }
        // Non-user targets whose monster info has bSelfDestructCount set are never chased.
        if(pTarget != null 
            && pTarget.pUnitInfo != null && pTarget.pVisual != null && pTarget.pMove != null
            && pTarget.eUnitType != CUnit.e_UnitType.user 
            && pTarget.pMonsterInfo.bSelfDestructCount)
        {
            pTarget     = null;
        }

        // A new target is chosen when there is none, when it lacks components, or when it is dead.
        if (pTarget == null || pTarget.pUnitInfo == null || pTarget.pVisual == null || pTarget.pMove == null || pTarget.pUnitInfo.bDied)
        {   // 타겟이 없다면
            // 폭탄 아이템을 사용한 상황에서는 모든 에너미 or 유닛중 하나를 선택해야 함         

            if(pUnit.pPlayerInfo.btBomb > 0)
            {
                // While a bomb is active, the target is picked at random from every unit
                // AttackAble accepts, not from the nearest.
                List<CUnit> lstEnemy     = new List<CUnit>();
                for(int i = 0 ; i < pUnitManager.lstUnit.Count ; ++i)
                {
                    CUnit   pCheck  = pUnitManager.lstUnit[i];
                    if(pUnitManager.AttackAble(pUnit, pCheck, true, true, false))
                    {
                        lstEnemy.Add(pCheck);
                    }
                }
                // Random.Range with int arguments excludes the maximum. With an empty list it
                // returns 0, which the index check below rejects, so pTarget stays null.
                int         iIndex  = UnityEngine.Random.Range(0, lstEnemy.Count);
                if(iIndex < lstEnemy.Count)
                {
                    pTarget = lstEnemy[iIndex];
                }
            }
            else
            {
                pTarget = pUnitManager.SearchToNearestEnemyAutoMonster(pUnit, false, true);
            }
        }

        // The arrival distance for chasing is 0.1, so the unit closes almost all the way before
        // FollowTarget stops it.
        float fMargin = 0.1f;

        // The basic-attack range is fAutoRange plus a map-dependent bonus. The bonus is written to
        // fPlusRange, so the skill range check below uses it too. Example: a physical or magic
        // dealer with fAutoRange 2 on a time or guild_raid map gets 2 + 1.5 = 3.5.
        float fAttackDistance   = pUnit.pPlayerInfo.fAutoRange;
        if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.time || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            if(pUnit.sCharacterInfo.eTankDeal == stCardInfo.e_TankDeal.dealerPhysics || pUnit.sCharacterInfo.eTankDeal == stCardInfo.e_TankDeal.dealerMagic)
            {
                pUnit.pPlayerInfo.fPlusRange    = 1.5f;
                fAttackDistance   = pUnit.pPlayerInfo.fAutoRange + pUnit.pPlayerInfo.fPlusRange;
            }
            else
            {
                pUnit.pPlayerInfo.fPlusRange    = 0;
            }
        }
        else if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid
            && pTarget != null && pTarget.sCardInfo.eGrade == stCardInfo.e_Grade.boss)
        {
            pUnit.pPlayerInfo.fPlusRange    = 1.5f;
            fAttackDistance   = pUnit.pPlayerInfo.fAutoRange + pUnit.pPlayerInfo.fPlusRange;
        }
        else if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
        {
            pUnit.pPlayerInfo.fPlusRange    = 1f;
            fAttackDistance   = pUnit.pPlayerInfo.fAutoRange + pUnit.pPlayerInfo.fPlusRange;
        }
        else
        {
            
            pUnit.pPlayerInfo.fPlusRange    = 0;
        }

        if (pTarget != null && pTarget.pUnitInfo != null && pTarget.pVisual != null && pTarget.pMove != null)
        {
            // A new target index resets the switch time and snapshots the target's HP, which the
            // stuck-target rule compares against later.
            if(pUnit.pUnitInfo.iTargetUnitIndex != pTarget.iIndex)
            {
                pUnit.pUnitInfo.iTargetUnitIndex    = pTarget.iIndex;
                pUnit.pUnitInfo.fTargetUnitTime     = Time.time;
                pUnit.pUnitInfo.biTargetHP          = pTarget.pUnitInfo.biHP;
                pUnit.pTargetUnit                   = pTarget;
            }
            else
            if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation && pTarget.eUnitType != CUnit.e_UnitType.user
                && pUnit.pUnitInfo.fTargetUnitTime + 7.5f < Time.time && pUnit.pUnitInfo.biTargetHP == pTarget.pUnitInfo.biHP && !pTarget.pUnitInfo.bDied
                )
            {   // 적으로 설정 되었던 마지막 시점으로부터 7.5초가 지났고, 체력이 변화하지 않았고, 죽은 놈이 아닐 때
                if(pTarget.sCardInfo.eType == stCardInfo.e_Type.monster || (pTarget.sCardInfo.eType == stCardInfo.e_Type.Object && pTarget.sCardInfo.bBodyHit))
                {
                    // Card indices 1, 8 and 200002 are exempt from the forced kill.
                    if(pTarget.sCardInfo.iIndex != 1 && pTarget.sCardInfo.iIndex != 8 && pTarget.sCardInfo.iIndex != 200002)
                    {   // 먼지 몬스터 제외
                        // The target is killed directly instead of through damage: it is marked
                        // dead with zero HP, credited once to the map's kill count, and a removal
                        // trigger is scheduled one second later.
                        pTarget.pUnitInfo.bDied         = true;
                        pTarget.pUnitInfo.biHP          = BigInteger.Zero;

                        pMapManager.AddKillCount(pTarget.sCardInfo.iIndex, 1);
                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                        pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + 1.0f, 0f, pTarget.iIndex));
                    }
                }
            }

            // The ground distance is shortened by half the target's radius for targets with a
            // radius above 0.5. Example: center distance 5 with radius 2 gives 5 - 1 = 4.
            float       fDistance       = CDefine.GetDistance2D(pUnit.pMove.vPosition, pTarget.pMove.vPosition);
            if(pTarget.GetRadius() > 0.5f)
            {
                fDistance               -= pTarget.GetRadius() * 0.5f;
            }

            // Skills are considered only when no non-buff player skill is currently running.
            // Otherwise the code goes straight to the attack-or-move decision.
            CPlayerSkill    pPlayerSkill    = pUnit.pPlayerInfo.GetHaveNoneBuffPlayerSkill();
            if(pPlayerSkill == null)
            {
                // The first equipped skill, in list order, that passes every check is used, and
                // the method returns. A ready skill therefore always takes the frame instead of
                // the basic attack, even while the unit is only walking into its range.
                for(byte i = 0 ; i < pUnit.pPlayerInfo.lstEquipSkill.Count ; ++i)
                {
                    CPlayerInfo.cEquipSkill     pEquipSkill    = pUnit.pPlayerInfo.lstEquipSkill[i];
                    if(pEquipSkill != null)
                    {
                        // 유저 스킬이랑 분신 스킬 맞추기
                        if(pUnit.pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq && pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury && !pEquipSkill.bReserve)
                        {
                            continue;
                        }

                        // Skills whose active power is 0 for this character are never auto-cast.
                        if(pUnit.pCharacter.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, pEquipSkill.iIndex) == 0)
                        {
                            continue;
                        }

                        if(pUnit.pPlayerInfo.IsPossibleActiveSkill(pEquipSkill.btSlot))
                        {
                            bool    bFind   = true;
                            if(pUnit.pUnitInfo.bSilence)
                            {
                                bFind   = false;
                            }
                            // Slots other than the attack slot are blocked while a player skill
                            // already occupies them. Silence blocks every slot.
                            if(pEquipSkill.btSlot != btAttack && pUnit.pPlayerInfo.GetHavePlayerSkill(pEquipSkill.btSlot) != null)
                            {
                                bFind   = false;
                            }
                            // This heal-type skill is cast only if some living member of the
                            // owner's PvE team is below max HP. Empty slots and dead members are
                            // ignored.
                            if(pEquipSkill.sSkillInfo.eType == stSkillInfo.e_Type.dami8)
                            {
                                bool    bNeedHeal   = false;
                                cTeamInfo   pTeamInfo                       = pUnit.pUser.pUserInfo.GetTeam(e_TeamType.pve);
                                foreach(byte btSlotNo in pTeamInfo.dicTeamCharacter.Keys)
                                {
                                    CUnit           pCheck          = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(btSlotNo));
                                    if(pCheck == null)
                                        continue;

                                    if(pCheck.pUnitInfo.bDied)
                                        continue;

                                    if(pCheck.pUnitInfo.biHP < pCheck.pUnitInfo.biMaxHP)
                                    {
                                        bNeedHeal   = true;
                                        break;
                                    }
                                }
                                if(!bNeedHeal)
                                {
                                    bFind   = false;
                                }
                            }
                            if(bFind)
                            {
                                // The skill range is the skill's search distance plus the same map
                                // bonus.
                                float           fSkillAttackRange       = pEquipSkill.sSkillLevel.fSearchDistance + pUnit.pPlayerInfo.fPlusRange;
                                if(fDistance > fSkillAttackRange)
                                {
                                    // Outside skill range, the unit walks toward the target. The
                                    // skill is not pressed this frame, but the method still
                                    // returns.
                                    FollowTarget(pUnit, pTarget.pMove.vPosition, fMargin, false, false);
                                }
                                else
                                {
                                    // 스킬 사거리 내 이동 현재 위치 = 멈춤
                                    pUnit.pMove.fFollowTime = 0;
                                    // Inside skill range, fFollowTime is reset so the zero-target
                                    // call stops the unit at once, before the skill is pressed.
                                    FollowTarget(pUnit, Vector3.zero, fMargin, false, false);
                                    
                                    // Fury is pressed before the skill only for skills whose
                                    // btStageCount is 0.
                                    if(bPinch && pEquipSkill.btStageCount == 0)
                                    {
                                        pUIManager.pGamePlayUI.OnPressSkill(null, btAttack, pUnit.iIndex);
                                        Component   pBttFuryAllSet  = pUIManager.pGamePlayUI.GetUI("Btt_fury_all_set");
                                        if(pBttFuryAllSet != null)
                                        {
                                            pUIManager.pGamePlayUI.EH_btn_OnPressFury(pBttFuryAllSet.gameObject);
                                        }
                                    }
                                    pUIManager.pGamePlayUI.OnPressSkill(null, pEquipSkill.btSlot, pUnit.iIndex);
                                }
                                return;
                            }
                        }
                    }
                }




                // DashStart(true) sits on the left of the OR, so it is evaluated on every frame
                // that reaches here, whatever the distance. Its true result alone is enough to
                // attack.
                if(pUnit.DashStart(true) || fDistance < fAttackDistance)
                {
                    pUnit.pMove.fFollowTime = 0;
                    bool    bOk     = false;
                    if(!bOk)
                    {
                        FollowTarget(pUnit, Vector3.zero, fMargin, false, false);
                        
                        if(bPinch)
                        {
                            pUIManager.pGamePlayUI.OnPressSkill(null, btAttack, pUnit.iIndex);
                            Component   pBttFuryAllSet  = pUIManager.pGamePlayUI.GetUI("Btt_fury_all_set");
                            if(pBttFuryAllSet != null)
                            {
                                pUIManager.pGamePlayUI.EH_btn_OnPressFury(pBttFuryAllSet.gameObject);
                            }
                        }
                        // The bomb goes from 1 to 2 on the first attack frame in range. Only a
                        // bomb value of 0 sends a basic attack, so units holding or having used a
                        // bomb never press it here.
                        if(pUnit.pPlayerInfo.btBomb == 1)
                        {   // 아이템으로 사용한 폭탄이면
                            pUnit.pPlayerInfo.btBomb    = 2;
                        }
                        
                        if(pUnit.pPlayerInfo.btBomb == 0)
                            pUIManager.pGamePlayUI.OnPressAttack0(pUnit.iIndex);
                    }
                }
                else
                {
                    Vector3     v3Position      = Vector3.zero;
                    if(pTarget != null)
                    {
                        v3Position  = pTarget.pMove.vPosition;
                    }
                    // The unit chases the target at the 0.1 margin. A zero result makes it head
                    // for the user's unit instead.
                    Vector2     v2Direction     = FollowTarget(pUnit, v3Position, fMargin, false, false);
                    if(v2Direction == Vector2.zero)
                    {
                        pTarget         = pUnitManager.GetUserUnit();
                        
                        v3Position      = Vector3.zero;
                        if(pTarget != null)
                        {
                            v3Position  = pTarget.pMove.vPosition;
                        }
                        FollowTarget(pUnit, v3Position, fMargin, false, false);
                    }
                }
            }
        }
        else 
        {   // 범위 내에 몬스터가 없으면
            // fMargin is set to 0 here, so a unit heading for a map place walks right up to it.
            Vector3     v3TargetPos     = Vector3.zero;
            fMargin     = 0.0f;


            if (pTarget == null)
            {   // 적도 없고 조건에 부합하지 않는 것도 없다면
                // 오른쪽으로 이동시키도록
                if(!pMapManager.sMapInfo.IsPVP() && v3TargetPos == Vector3.zero)
                {
                    if(pUnit.pUser.pUserInfo.btPVPTeam == CSingleton<CClient>.Instance.pUser.pUserInfo.btPVPTeam)
                    {
                        v3TargetPos = pMapManager.GetNextPlace();
                    }
                    else
                        v3TargetPos = pMapManager.GetLeftPlace();
                }

                FollowTarget(pUnit, v3TargetPos, fMargin, true, true);
            }
            else
            {
                // This branch is reached when a target exists but lacks a component. On non-PvP
                // maps such a target is replaced by the next place.
                v3TargetPos = Vector3.zero;

                if(pTarget != null && pTarget.pUnitInfo != null && pTarget.pVisual != null && pTarget.pMove != null)
                {
                    v3TargetPos = pTarget.pMove.vPosition;
                }

                if(!pMapManager.sMapInfo.IsPVP() && v3TargetPos == Vector3.zero)
                {
                    v3TargetPos = pMapManager.GetNextPlace();
                }

                FollowTarget(pUnit, v3TargetPos, fMargin, false, false);
            }
        }


    }
    /// <summary>
    /// Drives the play-type friend unit outside PvP. It chooses a target from recent combat around
    /// the user, falls back to the nearest enemy or whoever attacked the friend, and then casts,
    /// attacks or follows. Its ranges come from fixed per-character tables.
    /// </summary>
    private void AutoInputFriend()
    {
        CMapManager      pMapManager     = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

        if(pMapManager.sMapInfo.IsPVP())
            return;

        CUnitManager    pUnitManager    =(CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        CUnit   pAutoFriend         = pUnitManager.GetFriend(CUser.e_FriendType.play);
        if(pAutoFriend == null)
            return;
        if(pAutoFriend.pUnitInfo == null)
            return;
        if(pAutoFriend.pUnitInfo.bDied)
            return;
        CUIManager      pUIManager  = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        CUnit           pUser       = pUnitManager.GetUserUnit();
        if(pUser == null)
            return;
        CUnit           pTarget     = null;

        // Target priority: the unit the user attacked in the last 5 seconds, then the unit that
        // attacked the user in the last 5 seconds.
        if(Time.time < pUser.pUnitInfo.fAttackUnitTime + 5.0f)
        {
            pTarget = pUnitManager.GetUnit(pUser.pUnitInfo.iAttackUnitIndex);
        }
        if(pTarget == null || pTarget.pUnitInfo.bDied)
        {
            if(Time.time < pUser.pUnitInfo.fAttackedUnitTime + 5.0f)
            {
    	        pTarget = pUnitManager.GetUnit(pUser.pUnitInfo.iAttackedUnitIndex);
            }
        }

        if(!pUnitManager.AttackAble(pAutoFriend, pTarget, true, true, false))
        {
            pTarget = null;
        }
        if(pTarget != null 
            && pTarget.eUnitType != CUnit.e_UnitType.user 
            && pTarget.pMonsterInfo.bSelfDestructCount)
        {
            pTarget = null;
        }


        // A target that is still dead here is replaced by a nearest-enemy search from the friend's
        // position.
        if(pTarget != null && pTarget.pUnitInfo.bDied)
        {   // 타겟이 죽어 있으면 다시 다른 target
            pTarget = pUnitManager.SearchToNearestEnemy(pAutoFriend, false, true);
        }

        // Last fallback: whoever attacked the friend within 10 seconds, provided that unit is
        // alive.
        if(pTarget == null || pTarget.pUnitInfo.bDied)
        {
            if(Time.time < pAutoFriend.pUnitInfo.fAttackedUnitTime + 10.0f)
            {
    	        pTarget = pUnitManager.GetUnit(pAutoFriend.pUnitInfo.iAttackedUnitIndex);
                if(pTarget != null && pTarget.pUnitInfo.bDied)
                {
                    pTarget = null;
                }
            }
        }

        float fMargin = 1.0f;
        // fSearchDistance is the basic-attack distance. It defaults to 2, is 3 for xiao, 80% of
        // fSearchRange for the melee group, and 8 for the ranged group. Example: fSearchRange 5
        // gives 4.
        float fSearchDistance = 2.0f;

        if(pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao)
        {
            fSearchDistance = 3.0f;
        }
        else if( pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma
            ||  pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica
            ||  pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari
            ||  pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura)
        {
            fSearchDistance     = pAutoFriend.pPlayerInfo.fSearchRange * 0.8f;
        }
        else if(pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow
            ||  pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja
            ||  pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene
            ||  pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene_korea)
        {
            fSearchDistance     = 8.0f;
        }
        
        
        // The follow margin is a separate table: 3 for huma, pica and mari, 7 for the ranged group
        // including shura and sera, and 1 otherwise. shura takes its attack distance from the 80%
        // group but its margin from the 7 group.
        if(pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma 
            ||  pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica 
            || pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
        {
            fMargin = 3f;
        }
        else
        if(pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow
            || pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja
            || pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene
            || pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura
            || pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.sera
            || pAutoFriend.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene_korea)
        {
            fMargin = 7f;
        }

        // Leash: when more than 10 units from the user's unit, the friend drops its target and
        // walks back with a 2 unit margin.
        if(CDefine.GetDistance2D(pAutoFriend.pMove.vPosition, pUser.pMove.vPosition) > 10)
        {   // 본체 케릭이 멀리 이동했다면.. 마진 2.0f로 변경
            pTarget = null;
            fMargin = 2f;
        }

        if(pTarget != null)
        {
            float fDistance = CDefine.GetDistance2D(pAutoFriend.pMove.vPosition, pTarget.pMove.vPosition);

            bool            bSkill          = false;
            CPlayerSkill    pPlayerSkill    = pAutoFriend.pPlayerInfo.GetHaveNoneBuffPlayerSkill();
            if(pPlayerSkill == null)
            {
                // The first skill in list order that is in range, ready and has a free slot is
                // pressed. Unlike AutoCharacter, the skill power and silence are not checked.
                for (byte i = 0 ; i < pAutoFriend.pPlayerInfo.lstEquipSkill.Count; i++)
                {
                    CPlayerInfo.cEquipSkill pEquipSkill = pAutoFriend.pPlayerInfo.lstEquipSkill[i];
                    if(pEquipSkill != null)
                    {
                        float   fAttackDistancce= pEquipSkill.sSkillLevel.fSearchDistance;

                        if(fDistance < fAttackDistancce && pAutoFriend.pPlayerInfo.IsPossibleActiveSkill(pEquipSkill.btSlot) && pAutoFriend.pPlayerInfo.GetHavePlayerSkill(pEquipSkill.btSlot) == null)
                        {
                            bSkill  = true;
                            pUIManager.pGamePlayUI.OnPressSkill(null, pEquipSkill.btSlot, pAutoFriend.iIndex);
                            break;
                        }
                    }
                }
            }
            
            if(!bSkill)
            {
                // A dash or being within the attack distance sends a basic attack. Otherwise the
                // friend chases.
                if(pAutoFriend.DashStart(true) || fDistance < fSearchDistance)
                {
                    pAutoFriend.pMove.fFollowTime = 0;
                    pUIManager.pGamePlayUI.OnPressAttack0(pAutoFriend.iIndex);
                }
                else
                {
                    Vector3     v3Position      = Vector3.zero;
                    if(pTarget != null)
                    {
                        v3Position  = pTarget.pMove.vPosition;
                    }
                    // The returned Vector2 converts to a Vector3 with z = 0, so the comparison is
                    // true exactly when FollowTarget returned zero. The friend then falls back to
                    // following the user with a 2 unit margin.
                    Vector3     v3Direction     = FollowTarget(pAutoFriend, v3Position, fMargin, false, false);
                    if(v3Direction == Vector3.zero)
                    {
                        fMargin         = 2.0f;
                        pTarget         = pUnitManager.GetUserUnit();

                        v3Position      = Vector3.zero;
                        if(pTarget != null)
                        {
                            v3Position  = pTarget.pMove.vPosition;
                        }
                        FollowTarget(pAutoFriend, v3Position, fMargin, false, false);
                    }
                }
            }
            else
            {
                // After pressing a skill, fFollowTime is cleared so the next movement decision is
                // not held by the 0.5 second commitment.
                pAutoFriend.pMove.fFollowTime = 0;
            }
        }
        else // 범위내에 몬스터가 없으면
        {
            fMargin = 2.0f;
            pTarget = pUnitManager.GetUserUnit();

            Vector3     v3Position      = Vector3.zero;
            if(pTarget != null)
            {
                v3Position  = pTarget.pMove.vPosition;
            }
            FollowTarget(pAutoFriend, v3Position, fMargin, false, false);
        }

    }
    /// <summary>
    /// Shared steering step that writes pMove and the animator move parameters and returns the
    /// chosen ground direction, or zero when the unit stays still. Vector3.zero as the target means
    /// stop, so a target exactly at the world origin is treated the same way. Reaching the end
    /// clears all four combo reservations; the early stops do not.
    /// </summary>
    public Vector2 FollowTarget(CUnit pUnit, Vector3 v3Target, float fWalkDistance, bool bRandomMove = false, bool bRoamingMove = false,bool bSimulation = false)
    {
        if (pUnit == null)
            return Vector2.zero;

        if (v3Target == Vector3.zero || pUnit.pUnitInfo.bMotionStop)
        {
            pUnit.pMove.v2Direction         = Vector2.zero;
            pUnit.pMove.fSpeed              = 0;

            pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
            pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
            pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);

            return Vector2.zero;
        }

        // An expired follow time is cleared back to 0, which lets the arrival check below stop the
        // unit.
        if (pUnit.pMove.fFollowTime <= Time.time)
        {   // 따라가기 시작한 시간이 지났다면..
            pUnit.pMove.fFollowTime = 0;
        }

        // Without random movement, any random-move state is cleared at once. With it, the state is
        // cleared only after fRandomMoveTime has passed.
        if (!bRandomMove)
        {   // 강제 이동 시간 끝냄
            pUnit.pMove.fRandomMoveTime         = 0;
            pUnit.pMove.v3RandomTargetPosition  = Vector3.zero;
        }
        if (pUnit.pMove.fRandomMoveTime <= Time.time)
        {
            pUnit.pMove.fRandomMoveTime         = 0;
            pUnit.pMove.v3RandomTargetPosition  = Vector3.zero;
        }

        // A changed target resets the saved direction, so the first step toward a new target never
        // triggers the sudden-turn pause.
        if (pUnit.pMove.v3SavePosition != v3Target)
        {
            pUnit.pMove.v3SavePosition          = v3Target;
            pUnit.pMove.v2SaveDirection         = Vector2.zero;     // 갱신되었다면 방향 초기화
        }

        // Without roaming, fRoamingMoveTime is reset to 0.
        if (!bRoamingMove)
        {   // 로밍 타이밍 리셋
            pUnit.pMove.fRoamingMoveTime        = 0;
        }

        // Ground-plane heading to the saved target: the z offset is copied into y before
        // normalizing, so the resulting Vector2 carries the x and z offsets.
        Vector3     v3SaveTargetDirection       = (pUnit.pMove.v3SavePosition - pUnit.pMove.vPosition);
        v3SaveTargetDirection.y  = v3SaveTargetDirection.z;
        Vector2     v2SaveDirection             = v3SaveTargetDirection.normalized;
        if (pUnit.pMove.v2SaveDirection == Vector2.zero)
        {
            pUnit.pMove.v2SaveDirection = v2SaveDirection;
        }
        // The unit pauses when the heading has moved far from the saved one. Example: saved (1,0)
        // and new (0,1) differ by (1,-1), whose squared length 2 is above 0.1.
        if (0.1f < Vector2.SqrMagnitude(pUnit.pMove.v2SaveDirection - v2SaveDirection))
        {   // 방향이 갑자기 바뀌었으면 잠시 멈춤

            bool    bNotSave    = false;
            // In simulation mode, the pause happens only within 1 unit of the target. A move
            // trigger is then created for the remaining distance and the unit stops this frame.
            if(bSimulation)
            {
                if(CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Target) < 1)
                {
                    CTriggerManager     pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Target), pUnit.iIndex, v3Target, true, 0f, false));

                    bNotSave    = true;
                }
            }
            else
            {
                // Outside simulation, the unit stays stopped until one second has passed since the
                // pause began. The new heading is then saved and movement resumes on that same
                // call.
                bNotSave    = true;

                if(pUnit.pMove.fSaveDirection == 0)
                {
                    pUnit.pMove.fSaveDirection  = Time.time;
                }
                if(pUnit.pMove.fSaveDirection + 1.0f < Time.time)
                {
                    pUnit.pMove.v2SaveDirection = v2SaveDirection;
                    pUnit.pMove.fSaveDirection  = 0;
                    bNotSave    = false;
                }
            }
            if(bNotSave)
            {
                
                pUnit.pMove.v2Direction     = Vector2.zero;
                pUnit.pMove.fSpeed          = 0;

                pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
                pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
                pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);
                return Vector3.zero;
            }
        }
        // Clearing the pause timer here means every pause starts fresh from its own first frame.
        pUnit.pMove.fSaveDirection  = 0;


        Vector2         v2Result            = Vector2.zero;

        Vector3         v3Direction         = Vector3.zero;
        // Arrival: within fWalkDistance and past the follow commitment, the unit stops. Example:
        // with margin 1 at distance 0.8 it stops, unless it began moving less than 0.5 seconds
        // ago.
        if(fWalkDistance >= CDefine.GetDistance2D(pUnit.pMove.vPosition, v3Target) && pUnit.pMove.fFollowTime <= Time.time)
        {
            pUnit.pMove.fSpeed              = 0;
            pUnit.pMove.fFollowTime         = 0;
            pUnit.pMove.v2Direction         = Vector2.zero;

            pUnit.SetMoveSpeed(pUnit.pMove.fSpeed);
            pUnit.SetMoveX(pUnit.pMove.v2Direction.x);
            pUnit.SetMoveZ(pUnit.pMove.v2Direction.y);
        }
        else
        {
            if(pUnit.pMove.fFollowTime == 0)
            {
                // Setting out commits the unit to move for at least 0.5 seconds, during which
                // arrival is ignored. This prevents start-stop flicker at the edge of the margin.
                pUnit.pMove.fFollowTime = Time.time + 0.5f;
            }
            v3Direction       = (v3Target - pUnit.pMove.vPosition);
            v3Direction.y     = v3Direction.z;
            v2Result      = v3Direction.normalized;
            // Automatic movement always runs at full speed 1, with no ramp like the one the
            // player's input goes through.
            pUnit.pMove.fSpeed = 1;
        }

        pUnit.pMove.v2Direction     = v2Result;
        // The UI position is given the steering direction, the same field the playing-state
        // joystick code writes for the user unit.
        pUnit.pMove.v2UIPosition    = pUnit.pMove.v2Direction;

        // Clearing the reservations also ends the drag-mode freeze that bReserveCombo1 triggers in
        // UpdateEventState.
        pUnit.pPlayerInfo.bReserveCombo1   = false;
        pUnit.pPlayerInfo.bReserveCombo2   = false;
        pUnit.pPlayerInfo.bReserveCombo3   = false;
        pUnit.pPlayerInfo.bReserveCombo4   = false;
        return pUnit.pMove.v2Direction;


    }
    public void ConvertTouchto2D(ref Vector3 v3Result, ref Vector3 v3PrevResult)
    {
    }

    /// <summary>
    /// Plain accessor over m_bPossibleSkip, with no checks on set.
    /// </summary>
    public bool bPossibleSkip
    {
        get
        {
            return m_bPossibleSkip;
        }
        set
        {
            m_bPossibleSkip     = value;
        }
    }
    /// <summary>
    /// Returns m_fUserInputTime as stored; nothing in this class assigns it after initialization,
    /// so it reads 0 here.
    /// </summary>
    public float GetUserInputTime()
    {
        return m_fUserInputTime;
    }
}
