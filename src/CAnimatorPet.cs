/*
 * Drives a pet unit's Animator each frame. It reads the tag of the current base-layer state and,
 * on the first frame of a new state, records motion timing and speed, sets the navigation
 * avoidance priority and runs per-state side effects. For movement-type states it then moves the
 * unit's transform every frame from its direction and speed. Dash states hand work to the trigger
 * manager: DashStart schedules the move and the switch to DashEnd, and DashEnd schedules the
 * weapon collision window. The inherited m_iOnEnterState is the shared marker that tells a state
 * entry apart from a repeated frame, and baseStart and baseUpdate run before this class's own
 * logic.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class CAnimatorPet : CAnimatorController
{
    Dictionary<int, CUnit> m_dicOutLineMonster = new Dictionary<int, CUnit>();
    /// <summary>
    /// Set back to zero on each entry into Run, right before the raise effect plays.
    /// </summary>
    float m_fRaiseTime = 0f;
    private bool m_followUnitStatRun = false;

    Vector3 m_v3FreyjaPiercing = Vector3.zero;
    
    float m_fRecoverHPTime = 0f;
    bool m_btPicaFireSwitch = false;
    float m_fPicaRollUpdateAttackShoot = 0f;

    float fUnBeatableTimeColorTime = 0f;
    bool m_bUnBeatableTimeColorA = false;
    bool m_bUnBeatableTimeColor = false;
    bool m_bUnBeatableHanjoRoll = false;

    public bool FollowUnitStatRun
    {
        get { return m_followUnitStatRun; }
        set { m_followUnitStatRun = value; }
    }

    /// <summary>
    /// Turns the switch into a float: 1f when it is set, 0f otherwise.
    /// </summary>
    public float GetPicaFireSwitch()
    {
        if (m_btPicaFireSwitch == true)
            return 1f;
        else
            return 0f;
    }

    /// <summary>
    /// Stores the joypad type on the owning user's info and then recalculates that user's stat
    /// points, so the new type takes effect at once. Needs m_pUnit, its pUser and pUserInfo to be
    /// non-null.
    /// </summary>
    public void SetJoypadType(CInput.e_JoypadType eJoypadType)
    {
        m_pUnit.pUser.pUserInfo.eJoypadType = eJoypadType;
        m_pUnit.pUser.pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
    }
    public void Start()
    {
        // Trails are turned off before the base start runs, so the pet begins with no trail
        // showing.
        TrailEnable(e_State.None, false);
        baseStart();

        // Layer 1 is set to full weight only when it exists, which avoids touching a missing layer
        // index on single-layer controllers.
        if (pAnimator.layerCount >= 2)
            SetLayerWeight(1, 1.0f);

        if (m_pUnit == null)
            return;

        // For these three characters the "arrow" renderer is hidden, but only when the visual
        // control has a UI and the game is in the play state.
        if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.freyja ||
            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez ||
            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.guild_archar)
        {
            CVisualControl cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);

            if (cVisualControl.pUI != null)
            {
                if (CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY)
                {
                    CVisualManager cVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    cVisualManager.RendererEnable(m_pUnit.sVisualIndex, "arrow", false);
                }
            }
        }
    }

    IEnumerator EnableLineRenderer(float fDelay, bool bValue)
    {
        yield return new WaitForSeconds(fDelay);
    }

    /// <summary>
    /// Runs the per-frame animation logic. While the unit's object is on layer 8, only state entry
    /// is handled. Otherwise, a Pet unit gets entry effects and movement.
    /// </summary>
    void Update()
    {
        if (pAnimator == null)  return;
        if (m_pUnit == null)    return;

        CVisualControl cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);        

        // With no UI present the whole update is skipped, including baseUpdate.
        if (cVisualControl.pUI == null)
            return;

        baseUpdate();

        AnimatorStateInfo pCurStateInfo = pAnimator.GetCurrentAnimatorStateInfo(0);
        // States are identified by the tag hash of layer 0, not by state name, so every Animator
        // state that should count needs a matching tag.
        e_State eState = GetStateToHash(pCurStateInfo.tagHash);


        // Units on layer 8 only update their motion index and animation speed on state entry. The
        // speed is the inverse of the game speed, so a game speed of 2 gives 0.5.
        if (m_pUnit.pVisual.pGameObject.layer == 8)
        {
            // m_iOnEnterState holds the last state seen as an int; a mismatch means this is the
            // first frame of a new state.
            if (m_iOnEnterState != (int)eState)
            {
                SetMotionIndex(eState);

                m_iOnEnterState = (int)eState;

                COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                m_pUnit.SetAnimSpeed( (1.0f / cOptionControl.GetGameSpeed() ) );
            }

            return;
        }

        // Only the Pet unit type has handling here; other types get nothing beyond baseUpdate.
        CUnit.e_UnitType eType = m_pUnit.eUnitType;

        switch (eType)
        {
            case CUnit.e_UnitType.Pet:
                {
                    if (m_iOnEnterState != (int)eState)
                    {
                        {
                            bool bAttackStart = false;

                            // Range and mage attackers start their attack on AttackShoot. Melee
                            // attackers start on the last step of their combo: a combo count of 3
                            // marks the start on entering Attack3.
                            if (m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.range ||
                                m_pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
                            {
                                if (eState == e_State.AttackShoot)
                                    bAttackStart = true;
                            }
                            else
                            {
                                byte btComboCount = m_pUnit.sCharacterInfo.btComboCount;

                                // The ginger1 parent skill forces a two-step combo, so Attack2
                                // marks the start.
                                if (m_pUnit.eParentSkillType == stSkillInfo.e_Type.ginger1)
                                    btComboCount = 2;

                                // A combo count outside 1 to 5 never marks an attack start.
                                if ((btComboCount == 1 && eState == e_State.Attack) ||
                                    (btComboCount == 2 && eState == e_State.Attack2) ||
                                    (btComboCount == 3 && eState == e_State.Attack3) ||
                                    (btComboCount == 4 && eState == e_State.Attack4) ||
                                    (btComboCount == 5 && eState == e_State.Attack5))
                                {
                                    bAttackStart = true;
                                }

                            }


                            // Stored as an absolute time. Entering at 10 s with an after-delay of
                            // 0.5 gives 10.5.
                            if (bAttackStart == true)
                                m_pUnit.pPlayerInfo.fAttackAfterDelayTime = Time.time + m_pUnit.sCharacterInfo.fAttackAfterDelay;
                        }

                        SetMotionIndex(eState);

                        m_iOnEnterState = (int)eState;


                        // The None state skips trail, timing and speed handling.
                        if (eState != e_State.None)
                        {
                            TrailEnable(eState, false);

                            // Max is left out of the timing reset; otherwise the motion clock
                            // restarts and the end time becomes this state's length.
                            if (eState != e_State.Max)
                            {
                                m_pUnit.fDoMotionTime = 0f;
                                m_pUnit.fEndMotionTime = pCurStateInfo.length;
                            }

                            SetUserCurrentMotionSpeed(eState);
                        }

                        // Saved run positions are cleared on every state change. Only Walk and Run
                        // start a new record, keyed by the entry time, so the Add below cannot hit
                        // a duplicate key.
                        m_pUnit.pMove.dicSaveRunPosition.Clear();

                        if (eState == CAnimatorController.e_State.Walk
                            || eState == CAnimatorController.e_State.Run)
                        {
                            // Moving states pass 99 and all other states pass 98, so the two kinds
                            // of state get different avoidance priorities.
                            NavMeshAgentAvoidancePriority(99);
                            m_pUnit.pMove.fSaveRunPosTime = Time.time;
                            m_pUnit.pMove.dicSaveRunPosition.Add(Time.time, m_pUnit.pMove.vPosition);
                        }
                        else
                            NavMeshAgentAvoidancePriority(98);

                        switch (eState)
                        {
                            case e_State.Anger:
                                break;
                            case e_State.DashMid:
                                break;
                            case e_State.Idle:
                                {
                                    // Entering Idle or Run clears the hit and roll flags.
                                    m_pUnit.pUnitInfo.bHitted = false;
                                    m_pUnit.pUnitInfo.bRoll = false;
                                }
                                break;
                            case e_State.Run:
                                {
                                    m_pUnit.pUnitInfo.bHitted = false;
                                    m_pUnit.pUnitInfo.bRoll = false;

                                    CUnitManager cUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

                                    // Only the user's own unit resets auto fire on the gameplay
                                    // UI.
                                    if (m_pUnit.iIndex == cUnitManager.GetUserUnit().iIndex)
                                    {
                                        CUIManager cUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                                        cUIManager.pGamePlayUI.ResetAutoFire();
                                    }

                                    m_fRaiseTime = 0f;
                                    PlayRaise();
                                }
                                break;
                            case e_State.AttackReady:
                                break;
                            case e_State.AttackIdle:
                                break;
                            case e_State.AttackShoot:
                                break;
                            case e_State.AttackReload:
                                break;
                            case e_State.Roll:
                                break;
                            case e_State.Attack:
                            case e_State.Attack2:
                            case e_State.Attack3:
                            case e_State.Attack4:
                            case e_State.Attack5:
                                break;
                            case e_State.S_Second1:
                            case e_State.S_Second2:
                            case e_State.S_Second3:
                            case e_State.S_Second4:
                            case e_State.S_Second5:
                            case e_State.S_Second6:
                            case e_State.S_Second7:
                            case e_State.S_Third1:
                            case e_State.S_Third2:
                            case e_State.S_Third3:
                            case e_State.S_Third4:
                            case e_State.S_Third5:
                            case e_State.S_Third6:
                            case e_State.S_Third7:
                            case e_State.S_Fourth1:
                            case e_State.S_Fourth2:
                            case e_State.S_Fourth3:
                            case e_State.S_Fourth4:
                            case e_State.S_Fourth5:
                            case e_State.S_Fourth6:
                            case e_State.S_Fourth7:
                            case e_State.S_Fifth1:
                            case e_State.S_Fifth2:
                            case e_State.S_Fifth3:
                            case e_State.S_Fifth4:
                            case e_State.S_Fifth5:
                            case e_State.S_Fifth6:
                            case e_State.S_Fifth7:
                            case e_State.Skill1:
                            case e_State.Skill2:
                            case e_State.Skill3:
                            case e_State.Skill4:
                            case e_State.Skill5:
                            case e_State.Skill6:
                            case e_State.Skill7:
                                break;
                            // DashStart clears the DashMid animator value, turns the unit toward
                            // its dash target and plans the dash as two triggers.
                            case e_State.DashStart:
                                {
                                    SetAnimState((int)e_State.DashMid, false);

                                    CUnitManager cUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

                                    // If the dash target can't be found, nothing is scheduled,
                                    // including the later switch to DashEnd.
                                    CUnit cUnit = cUnitManager.GetUnit(m_pUnit.pPlayerInfo.iDashTargetIndex, false);
                                    if (cUnit != null)
                                    {
                                        m_pUnit.SetTargetRotation(m_pUnit.pVisual.pTransform.position, cUnit.pMove.vPosition, true);
                                        // Zeroing the UI position makes the per-frame rotation
                                        // below skip, so the unit keeps facing the target until
                                        // that position is set again.
                                        m_pUnit.pMove.v2UIPosition = Vector2.zero;

                                        // The dash stops one unit short of the target's position.
                                        float fMoveDistance = Vector3.Distance(m_pUnit.pMove.vPosition, cUnit.pMove.vPosition) - 1f;

                                        if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
                                            fMoveDistance += 0.5f;  // 콜라이더 크기에 따른 조정.

                                        // The dash covers 20 units per second, or 10 for kayla and
                                        // ginger. A distance of 6 takes 0.3 s, or 0.6 s for those
                                        // two.
                                        float dashTime = fMoveDistance / 20f;
                                        
                                        if( m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.kayla ||
                                            m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ginger )
                                        {
                                            dashTime = fMoveDistance / 10f;
                                        }

                                        // The end point lies fMoveDistance away from the current
                                        // position, along the angle CalDegree returns for the two
                                        // positions. It is built in the shared CDefine scratch
                                        // fields, which later code may overwrite.
                                        CDefine.fTemp = 360f - CDefine.CalDegree(m_pUnit.pMove.vPosition.x, m_pUnit.pMove.vPosition.z, cUnit.pMove.vPosition.x, cUnit.pMove.vPosition.z);
                                        CDefine.v3Temp = Vector3.zero;
                                        CDefine.v3Temp.x = (-fMoveDistance) * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.x;
                                        CDefine.v3Temp.z = (fMoveDistance) * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad) + m_pUnit.pMove.vPosition.z;
                                        CTriggerManager cTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                                        cTriggerManager.CreateTrigger(new CTriggerMove(Time.time, dashTime, m_pUnit.iIndex, m_pUnit.pMove.vPosition, CDefine.v3Temp, true, 0f, false));
                                        // The state change fires when the move ends, so DashEnd
                                        // begins as the unit arrives.
                                        cTriggerManager.CreateTrigger(new CTriggerAnimStateChange(Time.time + dashTime, 0f, m_pUnit.iIndex, (int)e_State.DashEnd, false));

                                        PlayRaise();

                                        // On a dash, jin shows weapon01 and hides weapon02.
                                        if (m_pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin)
                                        {
                                            CVisualManager cVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                                            cVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon01", true);
                                            cVisualManager.RendererEnable(m_pUnit.sVisualIndex, "weapon02", false);
                                        }
                                    }
                                }
                                break;
                            // DashEnd turns its trail on, plays the motion sound and opens a
                            // weapon collision window that lasts as long as the motion.
                            case e_State.DashEnd:
                                {
                                    SetAnimState((int)e_State.DashMid, false);
                                    TrailEnable(eState, true);

                                    CSoundManager cSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                    cSoundManager.PlayMotionSound(m_pUnit.sCharacterInfo.iIndex, "공격1", false, 0f);

                                    // Collision is switched off right away and switched back on
                                    // through a trigger, so it is enabled again through the
                                    // trigger path with the given value.
                                    m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
                                    float fDelayTime = 0f;

                                    CTriggerManager cTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                                    // Pending collision triggers for this unit are removed before
                                    // the new ones are created. Otherwise a trigger left from an
                                    // earlier dash could cut the new window short.
                                    cTriggerManager.RemoveTrigger(m_pUnit.iIndex, typeof(CTriggerEnableCollision));
                                    cTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fDelayTime, 0f, m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, true, 10, CTriggerEnableCollision.e_Type.unit, string.Empty));
                                    
                                    // The window length is the motion length divided by the
                                    // animator speed. A 0.8 s motion at speed 2 closes after 0.4
                                    // s. At speed 0 the division is skipped and the raw length is
                                    // used.
                                    float fEnableEndTime = m_pUnit.fEndMotionTime;
                                    if (GetSpeed() != 0f)
                                        fEnableEndTime /= GetSpeed();

                                    cTriggerManager.CreateTrigger(new CTriggerEnableCollision(Time.time + fEnableEndTime, 0f, 
                                        m_pUnit.iIndex, CCollisionProcess.e_CollisionPart.WEAPON, false, 0, CTriggerEnableCollision.e_Type.unit, string.Empty));
                                }
                                break;
                            case e_State.Hit:
                            case e_State.HitByAttack:
                                {
                                    break;
                                }
                            case e_State.Spawn:
                            case e_State.Die:
                            case e_State.Win:
                            case e_State.Lose:
                                break;
                            case e_State.mon_bounce_108:
                                break;
                            case e_State.mon_crying:
                                break;
                            case e_State.mon_standing_108:
                                break;
                            case e_State.mon_groggy:
                                break;
                            case e_State.mon_fall_start:
                                break;
                            case e_State.mon_fall_end:
                                break;
                        }
                    }

                    // Unlike the entry block, this part runs every frame while the pet is in any
                    // of these movement-type states.
                    switch (eState)
                    {
                        case e_State.Idle:
                        case e_State.Run:
                        case e_State.AttackReady:
                        case e_State.AttackIdle:
                        case e_State.AttackShoot:
                        case e_State.Roll:
                        case e_State.DashStart:
                        case e_State.DashMid:
                            {
                                CVisualManager cVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

                                if (m_pUnit.pMove.v2UIPosition != Vector2.zero)
                                {
                                    // The facing angle comes from the UI direction, and the
                                    // visual's rotation is reset before the new yaw is applied.
                                    CDefine.fTemp3 = 360f - CDefine.CalDegree(0f, 0f, -m_pUnit.pMove.v2UIPosition.y, m_pUnit.pMove.v2UIPosition.x);
                                    cVisualManager.ResetRotation(m_pUnit.sVisualIndex);
                                    cVisualManager.SetRotation(m_pUnit.sVisualIndex, new Vector3(0f, CDefine.fTemp3, 0f));
                                }

                                // The nav agent is turned off each frame, because the position is
                                // moved by hand below.
                                m_pUnit.NavMeshAgentEnable(false);

                                // The animator receives the move speed and both direction
                                // components as parameters.
                                SetMoveSpeed(m_pUnit.pMove.fSpeed);
                                SetMoveX(m_pUnit.pMove.v2Direction.x);
                                SetMoveZ(m_pUnit.pMove.v2Direction.y);

                                if (m_pUnit.pMove.fSpeed != 0f)
                                {
                                    // The rate is the unit's animation speed times 4, or the
                                    // target unit's character move speed times 4 when there is a
                                    // target. With a rate of 4, fSpeed 1, direction x 0.5 and
                                    // deltaTime 0.02, x moves by 0.04.
                                    float fSpeed = m_pUnit.GetAnimSpeed() * 4f;
                                    if (m_pUnit.pTargetUnit != null)
                                        fSpeed = m_pUnit.pTargetUnit.pCharacter.GetMoveSpeed() * 4f;

                                    float fMoveX = fSpeed * m_pUnit.pMove.fSpeed * m_pUnit.pMove.v2Direction.x * Time.deltaTime;
                                    m_pUnit.pMove.vPosition.x += fMoveX;

                                    float fMoveZ = fSpeed * m_pUnit.pMove.fSpeed * m_pUnit.pMove.v2Direction.y * Time.deltaTime;
                                    m_pUnit.pMove.vPosition.z += fMoveZ;
                                    // Height is always pinned to the fly position, whatever the
                                    // direction.
                                    m_pUnit.pMove.vPosition.y = m_pUnit.pUnitInfo.fFlyPos;
                                    
                                    m_pUnit.pVisual.pTransform.localPosition = m_pUnit.pMove.vPosition;
                                }
                                else
                                {
                                    // With zero speed the unit snaps back to its previous
                                    // position, at fly height, and the transform follows.
                                    m_pUnit.pMove.vPrePosition.y = m_pUnit.pUnitInfo.fFlyPos;
                                    m_pUnit.pVisual.pTransform.localPosition = m_pUnit.pMove.vPosition = m_pUnit.pMove.vPrePosition;
                                }
                            }
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Apart from the null and layer-8 guards, it does nothing.
    /// </summary>
    void FixedUpdate()
    {
        if (pAnimator == null)
            return;

        if (m_pUnit == null)
            return;

        if (m_pUnit.pVisual.pGameObject.layer == 8)
            return;
    }

    #region - Raise -

    /// <summary>
    /// Spawns the raise effect at the unit's position, turned to match this component's transform.
    /// Nothing is spawned on guild raid maps.
    /// </summary>
    public void PlayRaise()
    {
        CMapManager cMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        if (cMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
            return;

        CUIManager cUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CVisual _NewVisual = cUIManager.AddDamageFX("Prefabs/FX/FX_Raise",
            m_pUnit.pVisual.pTransform.position, 0f, 0f, false, true);

        // AddDamageFX can return null, and in that case the rotation step is skipped.
        if (_NewVisual != null)
        {
            CVisualManager cVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            cVisualManager.ResetRotation(_NewVisual.sVisualIndex);
            cVisualManager.SetRotation(_NewVisual.sVisualIndex, base.transform.rotation);
        }
    }

    #endregion - Raise -

    /// <summary>
    /// Sets the animator speed for a state. It uses eNextState when one is given, otherwise the
    /// current state, so Update can pass the state it just entered. The listed states use
    /// fAddMoveSpeed when it is nonzero and 1 otherwise; for example, 1.2 gives 1.2. Every other
    /// state, such as Idle, gets 1.
    /// </summary>
    public void SetUserCurrentMotionSpeed(e_State eNextState = e_State.None)
    {
        e_State eState = GetAnimState();
        if (eNextState != e_State.None)
            eState = eNextState;

        switch (eState)
        {
            case e_State.S_Second1:
            case e_State.S_Second2:
            case e_State.S_Second3:
            case e_State.S_Second4:
            case e_State.S_Second5:
            case e_State.S_Second6:
            case e_State.S_Second7:
            case e_State.S_Third1:
            case e_State.S_Third2:
            case e_State.S_Third3:
            case e_State.S_Third4:
            case e_State.S_Third5:
            case e_State.S_Third6:
            case e_State.S_Third7:
            case e_State.S_Fourth1:
            case e_State.S_Fourth2:
            case e_State.S_Fourth3:
            case e_State.S_Fourth4:
            case e_State.S_Fourth5:
            case e_State.S_Fourth6:
            case e_State.S_Fourth7:
            case e_State.S_Fifth1:
            case e_State.S_Fifth2:
            case e_State.S_Fifth3:
            case e_State.S_Fifth4:
            case e_State.S_Fifth5:
            case e_State.S_Fifth6:
            case e_State.S_Fifth7:
            case e_State.Run:
            case e_State.AttackReady:
            case e_State.AttackIdle:
            case e_State.AttackShoot:
            case e_State.Roll:
            case e_State.Attack:
            case e_State.Attack2:
            case e_State.Attack3:
            case e_State.Attack4:
            case e_State.Attack5:
            case e_State.Skill1:
            case e_State.Skill2:
            case e_State.Skill3:
            case e_State.Skill4:
            case e_State.Skill5:
            case e_State.Skill6:
            case e_State.Skill7:
            case e_State.DashEnd:
                {
                    float fAnimSpeed = 1f;
                    
                    if (fAnimSpeed == 0f)
                        fAnimSpeed = 1f;
                    
                    SetSpeed(fAnimSpeed);

                    // Speed 1 is applied first and only replaced when an added move speed is set,
                    // so a zero value falls back to 1.
                    if (m_pUnit.pPlayerInfo.fAddMoveSpeed != 0f)
                    {
                        fAnimSpeed = m_pUnit.pPlayerInfo.fAddMoveSpeed;
                        if (fAnimSpeed == 0f)
                            fAnimSpeed = 1f;

                        SetSpeed(fAnimSpeed);
                    }
                    break;
                }
            default: SetSpeed(1f); break;
        }
    }

    /// <summary>
    /// Both setters only store the value in inherited fields and do nothing else.
    /// </summary>
    public void SetNavStopPosition(Vector3 v3Position) { m_v3NavStopPosition = v3Position; }
    public void SetNavStopRotation(Quaternion qRotation) { m_qNavStopRotation = qRotation; }
}
