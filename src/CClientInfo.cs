/// <summary>
/// Defines a family of monster skills, each overriding Start and Update of CMonsterSkill and acting
/// on the owning unit m_pUnit with settings from its skill data and managers fetched through
/// Manager. Several come in On/Off pairs: the Off skill's Start finds the unit's live On skill of
/// the matching type with GetHaveMonsterSkill, calls its OnDestroy and then destroys itself. Some
/// skills are empty markers, while others drive per-frame work: dropping poison missiles on a
/// timer, swapping the unit to another card's model, fading head effects with the unit's alpha,
/// pulsing a red emission, or handing recovery and revival to triggers. Metamorphosis and the two
/// revert skills wait for a configured animation state before finishing.
/// </summary>
public class CMonsterSkillMovePoisonOn : CMonsterSkill
{
    /// <summary>
    /// Counts seconds first against the start delay and then against the launch interval, and is
    /// reset to zero at each launch.
    /// </summary>
    private float m_fPosionTime;        // 독 오브젝트 발사 시간 체크 변수.
    private float m_fStartDelayTime;     // 스킬 시작 딜레이.
    /// <summary>
    /// True only while the configured start delay is still running; Start sets it only when the
    /// skill's fTime is above zero.
    /// </summary>
    private bool m_bStartDelay;
    /// <summary>
    /// Interval between launches in seconds; Start replaces it from the first missile's data and
    /// falls back to this 0.3 when that value is zero.
    /// </summary>
    private float m_fDiffDelayTime = 0.3f;        // 독장판 발사 시간 체크 변수. 

    public CMonsterSkillMovePoisonOn()
    {

    }

    public override void Start()
    {
        // Only the first missile index is read; with an empty list Start changes nothing, so
        // Update uses the 0.3 second default with no start delay.
        if (m_sMonsterSkill.lstMissileIndex.Count > 0)
        {
            CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sMonsterSkill.lstMissileIndex[0]);

            m_fDiffDelayTime = sMissileInfo.fDiffDelayTime;
            m_fStartDelayTime = m_sMonsterSkill.fTime;
            m_bStartDelay = m_fStartDelayTime > 0;
            // A zero interval would pass the launch test on every frame with any positive
            // deltaTime, so the 0.3 second fallback is used instead.
            if (m_fDiffDelayTime == 0f)
            {
                m_fDiffDelayTime = 0.3f;
            }
        }
    }

    public override void Update()
    {
        // 시체에는 발사하지 않습니다.
        if (m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }

        // The timer only advances while the unit is alive, because a dead unit returns above.
        m_fPosionTime += UnityEngine.Time.deltaTime;
        // Example with fTime 1.0 and 0.5 second frames: at 0.5 the delay holds, at 1.0 the test
        // 1.0 > 1.0 fails and the delay ends without a launch; at 1.5 the interval test passes, so
        // the first missile drops on the next frame and later ones follow every interval.
        if (m_bStartDelay == true)
        {
            m_bStartDelay = m_fStartDelayTime > m_fPosionTime;
        }
        else if (m_fDiffDelayTime < m_fPosionTime)
        {
            // The timer goes back to zero instead of subtracting the interval, so any overshoot
            // past the interval is dropped and the next gap is counted from this frame.
            m_fPosionTime = 0;
            LaunchMissile(m_pUnit.pMove.vPosition);           
        }
    }
}
public class CMonsterSkillMovePoisonOff : CMonsterSkill
{
    public CMonsterSkillMovePoisonOff()
    {

    }

    public override void Start()
    {
        // 독판 간격 스킬을 삭제해줘서 더 이상 독판을 생성하지 못하도록 합니다.


        CMonsterSkill pMonsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.movePoisonOn);
        if (pMonsterSkill != null )
        {
            pMonsterSkill.OnDestroy();
        }

        // The Off skill only acts in Start: it destroys itself straight after, whether or not a
        // movePoisonOn skill was found.
        OnDestroy();
    }

    public override void Update()
    {
    }
}
public class CMonsterSkillMetamorphosis : CMonsterSkill
{
    /// <summary>
    /// Holds a placeholder until the swap, then the unit's previous visual, which stays on screen
    /// for the one-second handover.
    /// </summary>
    public CVisual m_pTempVisual = new CVisual();
    /// <summary>
    /// Animation state that has to be reached before the swap; it is only set when the skill data
    /// names an animation.
    /// </summary>
    private CAnimatorController.e_State m_eStartState;
    private CAnimatorController m_pTempAnimatorController;
    private UnityEngine.AI.NavMeshAgent m_pTempNavMeshAgent;
    /// <summary>
    /// Becomes true once the start animation has been seen, or in Start at once when no animation
    /// is configured.
    /// </summary>
    private bool m_bAnimStart;
    /// <summary>
    /// Absolute Time.time at which the swap happens even if the animation state has not changed
    /// yet.
    /// </summary>
    private float m_fAnimEndTime;
    /// <summary>
    /// Guards SetMetamorVisual so the model swap runs once per skill.
    /// </summary>
    private bool m_bMetamorVisual;
    /// <summary>
    /// True from the swap until one second later; while set, Update flickers the two models and
    /// makes the old model follow the new one.
    /// </summary>
    private bool m_bSwapVisual;
    /// <summary>
    /// Flipped every flicker frame to alternate which of the two renderers is on.
    /// </summary>
    private bool m_bVisualTured;
    /// <summary>
    /// Time.time taken at the swap; the one-second handover window is measured from it.
    /// </summary>
    private float m_fTime;

    public CMonsterSkillMetamorphosis()
    {

    }

    public override void Start()
    {
        if (string.IsNullOrEmpty(m_sMonsterSkill.strAnimation) == false)
        {
            CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
            m_eStartState = pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
        }
        else
        {
            // m_fAnimEndTime stays 0 on this path, so the first Update takes the second branch and
            // its end-time test passes as soon as Time.time is above zero, swapping the model
            // immediately.
            m_bAnimStart = true;
        }
    }

    public override void Update()
    {
        // Turns off the trail for whatever state the unit is in, every frame, for the whole life
        // of the skill.
        m_pUnit.GetAnimatorMonster().TrailEnable(m_pUnit.GetAnimState(), false);

        // 애니가 시작되기 전에는 바로 실행시킵니다.
        if (m_bAnimStart == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == m_eStartState)
            {
                // 현재 애니 스테이트가 원하는 애니로 설정되어 있으면 m_bAnimStart을 참으로 만들어서 변신을 시킵니다.
                m_bAnimStart = true;
                // The swap is set for 80% of the motion length; for example an fEndMotionTime of
                // 2.0 seconds swaps 1.6 seconds after the start state is first seen.
                m_fAnimEndTime = UnityEngine.Time.time + ( m_pUnit.fEndMotionTime * 0.8f );
            }
            else
            {
                // Requested again each frame until the unit's state matches m_eStartState.
                SetSkillAnimation();
            }
        }
        else
        {
            // 원하는 애니가 끝났거나 도중에 다른 애니로 전환되면 변신한 모습으로 전환합니다.
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // Either the 80% point has passed or the unit left the start state early; both lead to
            // the one-time swap.
            if (m_fAnimEndTime < UnityEngine.Time.time || eState != m_eStartState)
            {
                if (m_bMetamorVisual == false)
                {
                    m_bMetamorVisual = true;
                    SetMetamorVisual();
                }
            }
        }

        // 화면 안껌벅임 처리입니다.
        if (m_bSwapVisual == true && UnityEngine.Time.time - m_fTime < 1f && m_sMonsterSkill.bMetamorAlpha == true)
        {
            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, m_bVisualTured, false);
            pVisualManager.RendererEnable(m_pTempVisual.sVisualIndex, !m_bVisualTured, false);
            m_bVisualTured = !m_bVisualTured;
        }else if (m_bSwapVisual == true && UnityEngine.Time.time - m_fTime >= 1f)
        {
            m_bSwapVisual = false;
            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            // The new model's renderer is forced on because the flicker may have left it off on
            // its last frame.
            pVisualManager.RendererEnable(m_pUnit.sVisualIndex, true, false);

            // The old visual is passed to SetUseVisual with false, and the unit's navigation
            // agent, turned off during the swap, is turned back on.
            pVisualManager.SetUseVisual(m_pTempVisual.sVisualIndex, false);
            m_pUnit.NavMeshAgentEnable(true);
            m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);



            CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
            
            // An iIndex of 0 in the returned entry means no boss appearance is set for this card
            // index.
            CCameraManager.stBossApper sBossApper = pCameraManager.GetBossAppear(m_pUnit.sCardInfo.iIndex);
            bool bAppeared = pCameraManager.GetBossAppearDone(m_pUnit.sCardInfo.iIndex);
            // bAppeared is read before the index is recorded, so only the first swap for a given
            // card index can start the appearance sequence.
            if (bAppeared == false)
            {
                pCameraManager.AddBossAppearDone(m_pUnit.sCardInfo.iIndex);
            }
            bool true_boss_appear = false;
            if (sBossApper.iIndex != 0 && bAppeared == false)
            {
                true_boss_appear = true;
            }


            // 보스 체력바 갱신
            // 골드, HP 던전에는 보스 체력바와 똑같이 사용합니다. ( 보스몹이 나오지 않는 던전에도 나오게 하려고 )
            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            // Gold, exp, illusion and guild_coop maps all refresh the gold HP display for the new
            // unit.
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold || pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp || pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
            {
                pUIManager.UpdateGoldHP(m_pUnit, null);
            }
            if (m_pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss || m_pUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
            {
                // Boss and boss_hp grades refresh the boss HP bar, passing a BigInteger of zero as
                // the second argument.
                pUIManager.UpdateBossHP(m_pUnit, new ScottGarland.BigInteger(0));
                if (true_boss_appear == true)
                {
                    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                    // Every user unit is set to idle with zero speed and direction, so players
                    // stand still while the boss appearance camera and event state run.
                    for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                    {
                        if (pUnitManager.lstUnit[i].eUnitType == CUnit.e_UnitType.user)
                        {
                            pUnitManager.lstUnit[i].SetAnimState((int)CAnimatorController.e_State.Idle, true);
                            pUnitManager.lstUnit[i].pMove.fSpeed = 0f;
                            pUnitManager.lstUnit[i].pMove.v2Direction = UnityEngine.Vector3.zero;
                        }
                    }
                    pCameraManager.SelectBossApeear(m_pUnit);
                    CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR);
                    // The event state change is scheduled after fDelayTime from the boss
                    // appearance entry.
                    CSingleton<CState>.Instance.AddEventStateChangeTime(sBossApper.fDelayTime, true);
                }

            }

            // m_bSwapVisual was cleared above, so the mirroring block below is skipped on this
            // final frame.
            OnDestroy();
        }

        
        // 원하는 애니를 끝냈을 때 변신한 모습의 애니가 원하는 모습이 취하도록 합니다.
        if (m_bMetamorVisual == true && m_bSwapVisual == true)
        {
            // After the swap the unit's animator is the new model's, and m_pTempAnimatorController
            // belongs to the old model.
            UnityEngine.Animator pOriginAnimator = m_pUnit.pAnimatorController.GetAnimator();
            if (pOriginAnimator != null && pOriginAnimator.gameObject.activeInHierarchy == true)
            {
                UnityEngine.AnimatorStateInfo stateInfo = pOriginAnimator.GetCurrentAnimatorStateInfo(0);
                UnityEngine.Animator pTempAnimator = m_pTempAnimatorController.GetAnimator();
                if (pTempAnimator != null && pTempAnimator.gameObject.activeInHierarchy == true)
                {
                    // Copying the state parameters and replaying the same state hash at the same
                    // normalized time on layer 0 keeps the old model's pose in step with the new
                    // one while both are flickering.
                    pTempAnimator.SetInteger("iState", pOriginAnimator.GetInteger("iState"));
                    pTempAnimator.SetFloat("fSubState", pOriginAnimator.GetFloat("fSubState"));
                    pTempAnimator.SetFloat("fMotionIndex", pOriginAnimator.GetFloat("fMotionIndex"));
                    pTempAnimator.SetFloat("fMoveSpeed", pOriginAnimator.GetFloat("fMoveSpeed"));
                    pTempAnimator.SetFloat("fMoveX", pOriginAnimator.GetFloat("fMoveX"));
                    pTempAnimator.SetFloat("fMoveY", pOriginAnimator.GetFloat("fMoveY"));
                    pTempAnimator.SetFloat("fMoveZ", pOriginAnimator.GetFloat("fMoveZ"));
                    pTempAnimator.Play(stateInfo.nameHash, 0, stateInfo.normalizedTime);
                }
            }
            
            // The old model is pinned to the new model's transform every frame of the handover.
            m_pTempVisual.pTransform.position = m_pUnit.pVisual.pTransform.position;
            m_pTempVisual.pTransform.rotation = m_pUnit.pVisual.pTransform.rotation;

            // Every listed navigation setting, including nextPosition and velocity, is copied from
            // the new model's agent onto the old one.
            m_pTempNavMeshAgent.acceleration = m_pUnit.pAnimatorController.pNavMeshAgent.acceleration;
            m_pTempNavMeshAgent.angularSpeed = m_pUnit.pAnimatorController.pNavMeshAgent.angularSpeed;
            m_pTempNavMeshAgent.autoBraking = m_pUnit.pAnimatorController.pNavMeshAgent.autoBraking;
            m_pTempNavMeshAgent.autoRepath = m_pUnit.pAnimatorController.pNavMeshAgent.autoRepath;
            m_pTempNavMeshAgent.autoTraverseOffMeshLink = m_pUnit.pAnimatorController.pNavMeshAgent.autoTraverseOffMeshLink;
            m_pTempNavMeshAgent.avoidancePriority = m_pUnit.pAnimatorController.pNavMeshAgent.avoidancePriority;
            m_pTempNavMeshAgent.baseOffset = m_pUnit.pAnimatorController.pNavMeshAgent.baseOffset;
            m_pTempNavMeshAgent.height= m_pUnit.pAnimatorController.pNavMeshAgent.height;
            m_pTempNavMeshAgent.nextPosition = m_pUnit.pAnimatorController.pNavMeshAgent.nextPosition;
            m_pTempNavMeshAgent.obstacleAvoidanceType = m_pUnit.pAnimatorController.pNavMeshAgent.obstacleAvoidanceType;
            m_pTempNavMeshAgent.radius = m_pUnit.pAnimatorController.pNavMeshAgent.radius;
            m_pTempNavMeshAgent.speed = m_pUnit.pAnimatorController.pNavMeshAgent.speed;
            m_pTempNavMeshAgent.stoppingDistance = m_pUnit.pAnimatorController.pNavMeshAgent.stoppingDistance;
            m_pTempNavMeshAgent.updatePosition = m_pUnit.pAnimatorController.pNavMeshAgent.updatePosition;
            m_pTempNavMeshAgent.updateRotation = m_pUnit.pAnimatorController.pNavMeshAgent.updateRotation;
            m_pTempNavMeshAgent.velocity = m_pUnit.pAnimatorController.pNavMeshAgent.velocity;
            m_pTempNavMeshAgent.walkableMask = m_pUnit.pAnimatorController.pNavMeshAgent.walkableMask;

        }
    }

    /// <summary>
    /// Replaces the unit's model, animator, card info and skills with those of the card in
    /// iMetamorIndex, at the same position and rotation. The old visual, animator and agent are
    /// kept in the temp fields for the handover in Update.
    /// </summary>
    private void SetMetamorVisual()
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);


        m_pTempVisual = m_pUnit.pVisual;
        m_pTempAnimatorController = m_pUnit.pAnimatorController;
        // The old animator controller is given a null unit before the unit's references move to
        // the new model.
        m_pTempAnimatorController.SetUnit(null);
        m_pTempNavMeshAgent = m_pUnit.pAnimatorController.pNavMeshAgent;
        pVisualManager.RendererEnable(m_pUnit.sVisualIndex, false, false);

        // This turns off the old model's agent; the new one is turned off again after it is looked
        // up below.
        m_pUnit.NavMeshAgentEnable(false);

        // 타입에 따라 실행할 수 있는 스킬이 중복되버립니다. 그래서 미리 실행중이던 스킬은 제거합니다.
        stMonsterSkillSet sMonsterSkillSet = pCardControl.GetMonsterSkillSet(m_pUnit.sCardInfo.iSkillSet, 0);
        if (sMonsterSkillSet.lstCreateUseSkill.Count > 0) {
            for (int iSkill = 0; iSkill < sMonsterSkillSet.lstCreateUseSkill.Count; iSkill++) {
                m_pUnit.pMonsterInfo.RemoveMonsterSkill(sMonsterSkillSet.lstCreateUseSkill[iSkill]);
            }
        }
        // A skill index of 0 means none is set, so it is skipped.
        if (sMonsterSkillSet.iHitUseSkill != 0) {
            m_pUnit.pMonsterInfo.RemoveMonsterSkill(sMonsterSkillSet.iHitUseSkill);
        }
        if (sMonsterSkillSet.iDieUseSkill != 0) {
            m_pUnit.pMonsterInfo.RemoveMonsterSkill(sMonsterSkillSet.iDieUseSkill);
        }
        if (sMonsterSkillSet.sHittedSkill != null)
        {
            // Three entries of sHittedSkill are read; any with a zero iAttackUseSkill is skipped.
            for (byte iType = 0; iType < 3; iType++)
            {
                if (sMonsterSkillSet.sHittedSkill[iType].iAttackUseSkill != 0)
                {
                    m_pUnit.pMonsterInfo.RemoveMonsterSkill(sMonsterSkillSet.sHittedSkill[iType].iAttackUseSkill);
                }
            }
        }





        stCardInfo sCardInfo = pCardControl.GetCardInfo(m_sMonsterSkill.iMetamorIndex);
        UnityEngine.Vector3 v3BeforePos = m_pUnit.pVisual.pTransform.position;
        UnityEngine.Quaternion qBeforeRot = m_pUnit.pVisual.pTransform.rotation;
        CVisual pVisual = new CVisual();
        // The new model is created at the old position with identity rotation; its exact position
        // and rotation are set again below.
        pVisual = pVisualManager.AddNotUseVisual(sCardInfo.strModelFile, true, v3BeforePos, UnityEngine.Quaternion.identity, false);



        // Scale starts from the base v3Scale and is multiplied by fModelSize only when that is
        // non-zero; for example a base of (1,1,1) with 1.5 gives (1.5,1.5,1.5), while 0 keeps the
        // base.
        pVisual.pTransform.localScale = pVisual.v3Scale;
        // Part textures are restored first so only the new card's dicTexturePart entries are
        // applied on top.
        pVisualManager.RestoreMonsterPartTexture(pVisual.sVisualIndex);
        pVisualManager.SetMonsterPartTexture(pVisual.sVisualIndex, sCardInfo.dicTexturePart);

        if (sCardInfo.fModelSize != 0)
        {
            pVisual.pTransform.localScale = pVisual.v3Scale * sCardInfo.fModelSize;
        }
        pVisual.pTransform.position = v3BeforePos;
        pVisual.pTransform.rotation = qBeforeRot;

        pUnitManager.AddParentModelPlayer(pVisual);

        // The new model stays hidden while after-effects are cleared and the unit is
        // re-initialised, and is shown again right after InitUnit.
        pVisualManager.RendererEnable(pVisual.sVisualIndex, false, false);
        m_pUnit.pMonsterInfo.RemoveMonsterSkill(stMonsterSkill.e_Type.afterEffectOn);
        m_pUnit.lstAfterEffect.Clear();
        
        m_pUnit.pVisual = pVisual;
        m_pUnit.sVisualIndex = pVisual.sVisualIndex;
        m_pUnit.pMonsterInfo.sCardInfo = sCardInfo;
        m_pUnit.InitUnit(false);
        pVisualManager.RendererEnable(pVisual.sVisualIndex, true, false);
        pVisualManager.RestoreShader(pVisual.sVisualIndex);

        // The animator and agent are taken from the new model's children and become the unit's
        // own.
        m_pUnit.pAnimatorController = pVisual.pGameObject.GetComponentInChildren<CAnimatorController>();
        m_pUnit.pAnimatorController.pNavMeshAgent = pVisual.pGameObject.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
        m_pUnit.NavMeshAgentEnable(false);

        if (m_pUnit.pAnimatorController != null)
        {
            m_pUnit.pAnimatorController.SetUnit(m_pUnit);
            // The new animator starts in the state the old one was in, so the motion does not jump
            // at the swap.
            m_pUnit.pAnimatorController.SetAnimState((int)m_pTempAnimatorController.GetAnimState(), false);
            // The swap point is stored as the unit's create position and rotation.
            m_pUnit.pMonsterInfo.bCreatePosition = true;
            m_pUnit.pMonsterInfo.v3CreatePosition = v3BeforePos;
            m_pUnit.pMonsterInfo.v3CreateRotation = qBeforeRot.eulerAngles;
            m_pUnit.AnimatorMonsterStart();
        }
        m_pUnit.InitCollision();
        m_pUnit.pMonsterInfo.eWalkState = CMonsterInfo.e_WalkState.walk;
        m_pUnit.Walk(true);
        

        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        // The skill page is reset to 0, then passive skills and page-0 create skills are built
        // from the new card's skill set.
        m_pUnit.pMonsterInfo.iDoSkillPage = 0;
        pAIManager.CreateMonsterPassiveSkill(m_pUnit, false);
        sMonsterSkillSet = pCardControl.GetMonsterSkillSet(m_pUnit.sCardInfo.iSkillSet, m_pUnit.pMonsterInfo.iDoSkillPage);
        if (sMonsterSkillSet.lstCreateUseSkill.Count > 0)
        {
            for (int iSkill = 0; iSkill < sMonsterSkillSet.lstCreateUseSkill.Count; iSkill++)
            {
                pAIManager.CreateMonsterSkill(m_pUnit, sMonsterSkillSet.lstCreateUseSkill[iSkill], true, true, true, false);
            }
        }

        // Starts the one-second handover that Update measures from m_fTime.
        m_bSwapVisual = true;

        m_fTime = UnityEngine.Time.time;


        // 보스변신 이펙트가 있다면 일단 붙입니다. 이후 퇴장 후 다른 지역으로 가서 같이 삭제되게 하도록 SetUseVisual 트리거를 생성합니다.
        if (string.IsNullOrEmpty(m_sMonsterSkill.strEffect) == false) {
            // The effect is spawned at the old position and attached to the new visual using its
            // game object name; a trigger set for two seconds later passes false to SetUseVisual
            // for it.
            CVisual pEffect = pVisualManager.AddNotUseVisual(m_sMonsterSkill.strEffect, false, v3BeforePos, new UnityEngine.Quaternion(), false);
            if (pEffect != null) {
                pVisualManager.Attach(m_pUnit.pVisual.sVisualIndex, pEffect.sVisualIndex, m_pUnit.pVisual.pGameObject.name);
                pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(UnityEngine.Time.time + 2f, 0f, pEffect.sVisualIndex, false));
            }
        }
    }
}
public class CMonsterSkillUnbeatAbleKey : CMonsterSkill
{
    /// <summary>
    /// Colour read from the effect's _TintColor in Start; Update overwrites only its alpha.
    /// </summary>
    private UnityEngine.Color m_color = UnityEngine.Color.white;
    /// <summary>
    /// Visual index of the head effect created in Start, used by Update for every shader change.
    /// </summary>
    public short sVisualIndexEffect = new short();
    public CMonsterSkillUnbeatAbleKey()
    {

    }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

        string strBipSocket = string.Empty;
        // Falls back to an empty socket name when the model has no Bip01 Head socket.
        if(m_pUnit.pVisual.dicBipSocket.ContainsKey("Bip01 Head") == true)
        {
            strBipSocket = "Bip01 Head";
        }
        float fSize = 1;
        // The effect grows with unit height but never shrinks below 1: a height of 6 gives 2, a
        // height of 2 keeps 1.
        if (m_pUnit.GetHeight() / 3f > 1)
        {
            fSize = m_pUnit.GetHeight() / 3f;
        }
        sVisualIndexEffect = pUIManager.AddHeadFx(m_pUnit, "Prefabs/FX/FX_UnbeatAbleKey", strBipSocket, fSize, true, true, 0f);
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        m_color = pVisualManager.GetShaderColor(sVisualIndexEffect, "_TintColor", string.Empty, string.Empty);
    }
    public override void Update()
    {       
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        // The effect's alpha follows the unit's skinned mesh texture alpha every frame.
        float fTextureAlpha = pVisualManager.GetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex);
        m_color.a = fTextureAlpha;
        // At full opacity the effect's original shader is restored; at any other alpha it is
        // switched to Mobile/Unlit Culled with _Color carrying the alpha.
        if(fTextureAlpha == 1f)
        {
            pVisualManager.RestoreShader(sVisualIndexEffect);
        }
        else
        {
            pVisualManager.ChangeShaderColor(sVisualIndexEffect, "Mobile/Unlit Culled", "_Color", m_color, string.Empty, new UnityEngine.Color(), string.Empty, 0f, false);
        }
    }
}
public class CMonsterSkillAfterEffectOn : CMonsterSkill
{
    public CMonsterSkillAfterEffectOn()
    {

    }

    public override void Start()
    {
        CSimulationManager pSimulationManager = (CSimulationManager)Manager(CManager.EManagerID.MI_SIMULATION_MANAGER);
        // Start does all the work: it creates the after-effect with an argument of 5 and a trigger
        // whose second time argument is float.MaxValue. Update is empty.
        pSimulationManager.CreateAfterEffect(m_pUnit, 5);

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerAfterEffect(UnityEngine.Time.time, float.MaxValue, m_pUnit.iIndex, 0.1f, 0.5f));
    }

    public override void Update()
    {
    }
}
public class CMonsterSkillAfterEffectOff : CMonsterSkill
{
    public CMonsterSkillAfterEffectOff()
    {

    }

    public override void Start()
    {
        // Looks up the afterEffectOn skill by type, destroys it if present, then destroys this
        // skill whether or not one was found.
        CMonsterSkill pMonsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.afterEffectOn);
        if ( pMonsterSkill != null )
        {
            pMonsterSkill.OnDestroy();
        }

        OnDestroy();
    }

    public override void Update()
    {
    }
}
public class CMonsterSkillUnbeatAbleMarkOn : CMonsterSkill
{
    private UnityEngine.Color m_color = UnityEngine.Color.white;
    public short sVisualIndexEffect = new short();
    public CMonsterSkillUnbeatAbleMarkOn()
    {

    }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        // The effect is attached at the Bip01 socket and sized by the unit's full height.
        sVisualIndexEffect = pUIManager.AddHeadFx(m_pUnit, "Prefabs/FX/FX_UnbeatAbleOn", "Bip01", m_pUnit.GetHeight(), false, true, 0f);
        // 투명도 설정하기
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        // The effect starts on an additive particle shader with a _TintColor alpha of 0.6.
        pVisualManager.ChangeShaderColor(sVisualIndexEffect, "Mobile/Particles/Additive Culled", "_TintColor", new UnityEngine.Color(1, 1, 1, 0.6f), string.Empty, new UnityEngine.Color(), string.Empty, 0f, false);
        m_color = pVisualManager.GetShaderColor(sVisualIndexEffect, "_Color", string.Empty, string.Empty);
    }
    public override void Update()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        float fTextureAlpha = pVisualManager.GetSkinnedMeshTextureAlpha(m_pUnit.sVisualIndex);
        // Alpha is capped at 0.6, the value set in Start, so the mark never gets more opaque than
        // that.
        if(fTextureAlpha > 0.6f)
        {
            fTextureAlpha = 0.6f;
        }
        // The shader is only changed when the alpha moves; for example a fade to 0.3 updates it
        // once, and later frames at 0.3 skip the call.
        if (fTextureAlpha != m_color.a)
        {
            m_color.a = fTextureAlpha;
            pVisualManager.ChangeShaderColor(sVisualIndexEffect, "Mobile/Particles/Additive Culled", "_TintColor", m_color, string.Empty, new UnityEngine.Color(), string.Empty, 0f, false);
        }
        
    }
}
public class CMonsterSkillUnbeatAbleMarkOff : CMonsterSkill
{
    public CMonsterSkillUnbeatAbleMarkOff()
    {

    }

    public override void Start()
    {

        // Looks up the unbeatableMarkOn skill by type, destroys it if present, then destroys this
        // skill.
        CMonsterSkill pMonsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.unbeatableMarkOn);
        if (pMonsterSkill != null)
        {
            pMonsterSkill.OnDestroy();
        }

        OnDestroy();
    }

    public override void Update()
    {
    }

}
public class CMonsterSkillVampiricOn : CMonsterSkill
{
    /// <summary>
    /// Start and Update are empty, so this skill does nothing per frame; CMonsterSkillVampiricOff
    /// finds it by type and destroys it.
    /// </summary>
    public CMonsterSkillVampiricOn()
    {

    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }
}
public class CMonsterSkillVampiricOff : CMonsterSkill
{
    public CMonsterSkillVampiricOff()
    {

    }

    public override void Start()
    {
        // Looks up the vampiricOn skill by type, destroys it if present, then destroys this skill.
        CMonsterSkill pMonsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.vampiricOn);
        if (pMonsterSkill != null)
        {
            pMonsterSkill.OnDestroy();
        }
        OnDestroy();
    }

    public override void Update()
    {
    }
}
public class CMonsterSkillSuperArmorRange : CMonsterSkill
{
    /// <summary>
    /// Start and Update are both empty, so this skill has no per-frame behaviour.
    /// </summary>
    public CMonsterSkillSuperArmorRange()
    {

    }

    public override void Start()
    {

    }
    public override void Update()
    {
        
    }
}

public class CMonsterSkillAutoTargetFalse : CMonsterSkill
{
    public CMonsterSkillAutoTargetFalse()
    {

    }

    public override void Start()
    {
    }
    public override void Update()
    {
    }
}
public class CMonsterSkillPullImmune : CMonsterSkill
{
    public CMonsterSkillPullImmune()
    {

    }

    public override void Start()
    {
    }
    public override void Update()
    {
    }
}
public class CMonsterSkillReflectOn : CMonsterSkill
{
    public CMonsterSkillReflectOn()
    {

    }

    /// <summary>
    /// Start and Update are empty; CMonsterSkillReflectOff finds this skill by type and destroys
    /// it.
    /// </summary>
    public override void Start()
    {
    }
    public override void Update()
    {
    }
}
public class CMonsterSkillReflectOff : CMonsterSkill
{
    public CMonsterSkillReflectOff()
    {

    }

    public override void Start()
    {
        // Looks up the reflectOn skill by type, destroys it if present, then destroys this skill.
        CMonsterSkill pMonsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.reflectOn);
        if (pMonsterSkill != null)
        {
            pMonsterSkill.OnDestroy();
        }

        OnDestroy();
    }

    public override void Update()
    {
    }
}

public class CMonsterSkillColorRed : CMonsterSkill
{
    private UnityEngine.Color color;
    /// <summary>
    /// Red channel on a 0 to 255 scale; it starts at 255 and swings between 125 and 255.
    /// </summary>
    private float fColor = 255;
    /// <summary>
    /// Step added to fColor each frame, either +2 or -2; it is 0 until the first bound check sets
    /// it.
    /// </summary>
    private float fAddValue;


    public CMonsterSkillColorRed()
    {

    }
    public override void Start()
    {
    }
    public override void Update()
    {
        if(m_pUnit.pUnitInfo.bDied == true) {
            return;
        }

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        // The pulse pauses while a shader-color trigger is running on the unit's visual, so it
        // does not overwrite that colour.
        if (pTriggerManager.IsExistTrigger(m_pUnit.pVisual.sVisualIndex, typeof(CTriggerChangeShaderColor)) == true)
        {
            return;
        }

        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        // Units drawn with the Outlined/Toon2 shader are skipped.
        if(pVisualManager.GetShaderName(m_pUnit.sVisualIndex) == "Outlined/Toon2")
        {
            return;
        }
        
        // 색상 발광 처리
        if (fColor < 127)
        {
            fAddValue = 2;
        }
        else if (fColor > 254)
        {
            fAddValue = -2;
        }
        fColor += fAddValue;

        // The same red is written to both _EmissionColor and _OutlineColor on the
        // FB/CharacterCutOff shader, ranging from about 0.49 to 1.0.
        color = new UnityEngine.Color(fColor/255f, 0f, 0f);
        pVisualManager.ChangeShaderColor(m_pUnit.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", color, "_OutlineColor", color, string.Empty, 0f, false);
    }
}
public class CMonsterSkillRecovery : CMonsterSkill
{
    public CMonsterSkillRecovery()
    {

    }
    public override void Start()
    {
        float fValue = 0f;
        if(string.IsNullOrEmpty(sMonsterSkill.strValue) == false)
        {
            // float.Parse throws on text that is not a number.
            fValue = float.Parse(sMonsterSkill.strValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        // Nothing happens when strValue is missing or not above zero, or while the unit has a
        // linkImmune skill.
        if (fValue > 0f && m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.linkImmune) == null)
        {
            if (string.IsNullOrEmpty(sMonsterSkill.strAnimation) == false)
            {
                CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
                CAnimatorController.e_State eAnimation = pVisualControl.GetAnimAtString(sMonsterSkill.strAnimation);
                m_pUnit.SetAnimState((int)eAnimation, true);

            }
            if (string.IsNullOrEmpty(sMonsterSkill.strEffect) == false)
            {
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.AddDamageFX(sMonsterSkill.strEffect, m_pUnit.pMove.vPosition, 0f, 0f, false, false);
            }
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // strValue is a fraction of max HP turned into a whole percent: with max HP 5000 and
            // 0.25, fValue*100 gives 25, and 5000*25/100 heals 1250. Any part below one percent is
            // lost to ToHalfAdjust and the int cast.
            ScottGarland.BigInteger tempValue = m_pUnit.pMonsterInfo.biMaxHP * new ScottGarland.BigInteger((int)CDefine.ToHalfAdjust(fValue * 100, 0)) / new ScottGarland.BigInteger(100);
            // The heal is handed to a trigger that starts now and uses the skill's fTime.
            pTriggerManager.CreateTrigger(new CTriggerRecoverHp(UnityEngine.Time.time, sMonsterSkill.fTime, m_pUnit.iIndex, tempValue));
        }
    }
    public override void Update()
    {
    }
}
public class CMonsterSkillRevival : CMonsterSkill
{
    public CMonsterSkillRevival()
    {

    }

    public override void Start()
    {
    }
    public override void Update()
    {
        // Checked every frame; setting bRevival first makes the revival fire only once, and the
        // check does not look at bDied.
        if (m_pUnit.pUnitInfo.biHP <= 0 && m_pUnit.pUnitInfo.bRevival == false)
        {
            m_pUnit.pUnitInfo.bRevival = true;          // 부활 완료.
            m_pUnit.pUnitInfo.bRevivalIng = true;       // 부활 애니 중. 다른 스킬 발동 방지.
            // The teleport skill is removed before the revival trigger is created.
            m_pUnit.pMonsterInfo.RemoveMonsterSkill(stMonsterSkill.e_Type.teleport);
            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            float fValue = 0f;
            if (string.IsNullOrEmpty(sMonsterSkill.strValue) == false)
            {
                fValue = float.Parse(sMonsterSkill.strValue, System.Globalization.CultureInfo.InvariantCulture);
            }
            // The trigger gets the parsed strValue (0 when empty), the skill's fTime and its
            // animation name.
            pTriggerManager.CreateTrigger(new CTriggerRevival(UnityEngine.Time.time, sMonsterSkill.fTime, m_pUnit.iIndex, fValue, sMonsterSkill.strAnimation));
        }
    }
}
public class CMonsterSkillSkillImuneOptionImmune : CMonsterSkill
{
    public CMonsterSkillSkillImuneOptionImmune()
    {

    }


    public override void Start()
    {
    }
    public override void Update()
    {
    }
}
public class CMonsterSkillLaserStopOn : CMonsterSkill
{
    /// <summary>
    /// Start and Update are empty; CMonsterSkillLaserStopOff finds this skill by type and destroys
    /// it.
    /// </summary>
    public CMonsterSkillLaserStopOn()
    {

    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }
}
public class CMonsterSkillLaserStopOff : CMonsterSkill
{
    public CMonsterSkillLaserStopOff()
    {

    }

    public override void Start()
    {

        // Looks up the laserStopOn skill by type, destroys it if present, then destroys this
        // skill.
        CMonsterSkill pMonsterSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.laserStopOn);
        if (pMonsterSkill != null)
        {
            pMonsterSkill.OnDestroy();
        }
        OnDestroy();
    }

    public override void Update()
    {
    }
}
public class CMonsterSkillRevertRemovedPassive : CMonsterSkill
{
    /// <summary>
    /// Animation state the skill waits for; it is only set when the skill data names an animation.
    /// </summary>
    private CAnimatorController.e_State m_eStartState;
    private bool m_bAnimStart;

    public CMonsterSkillRevertRemovedPassive()
    {

    }

    public override void Start()
    {
        // 스킬을 생성합니다.
        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        // Each removed passive is created again by index, and both removed-passive lists are then
        // cleared so the same passives are not restored twice.
        for (int iSkill = 0; iSkill < m_pUnit.pMonsterInfo.lstRemovedPassiveIndex.Count; iSkill++)
        {
            pAIManager.CreateMonsterSkill(m_pUnit, m_pUnit.pMonsterInfo.lstRemovedPassiveIndex[iSkill], false, true, true, false);
        }
        m_pUnit.pMonsterInfo.lstRemovedPassiveIndex.Clear();
        m_pUnit.pMonsterInfo.lstRemovedPassiveTime.Clear();
        
        // 애니가 있으면 강제로 입력시킵니다.
        if (string.IsNullOrEmpty(m_sMonsterSkill.strAnimation) == true)
        {
            // With no animation the skill ends straight after restoring the passives.
            OnDestroy();
            return;
        }
        else
        {
            CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
            m_eStartState = pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
        }

    }

    public override void Update()
    {
        // While the unit is dead the skill neither plays its animation nor ends.
        if (m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        // 애니가 시작되기 전에는 바로 실행시킵니다.
        if (m_bAnimStart == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == m_eStartState)
            {
                // 현재 애니 스테이트가 원하는 애니로 설정되어 있으면 m_bAnimStart을 참으로 만들어서 발사를 시킵니다.
                m_bAnimStart = true;
            }
            else
            {
                SetSkillAnimation();
            }
        }
        else
        {
            // 원하는 애니가 끝났거나 도중에 다른 애니로 전환되면 스킬을 종료합니다.
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // There is no time limit: the skill ends only once the unit leaves the start state
            // after having entered it.
            if (eState != m_eStartState )
            {
                OnDestroy();
                return;
            }
        }
    }
}
public class CMonsterSkillRevertAddedPassive : CMonsterSkill
{
    private CAnimatorController.e_State m_eStartState;
    private bool m_bAnimStart;

    public CMonsterSkillRevertAddedPassive()
    {

    }

    public override void Start()
    {
        // 스킬을 제거합니다.
        for (int iSkill = 0; iSkill < m_pUnit.pMonsterInfo.lstAddedPassiveIndex.Count; iSkill++)
        {
            // Each added passive is removed by index, then the added-passive index list is
            // cleared.
            m_pUnit.pMonsterInfo.RemoveMonsterSkill(m_pUnit.pMonsterInfo.lstAddedPassiveIndex[iSkill]);
        }
        m_pUnit.pMonsterInfo.lstAddedPassiveIndex.Clear();
        m_pUnit.pMonsterInfo.lstAddedPassiveIndex.Clear();

        // 애니가 있으면 강제로 입력시킵니다.
        if (string.IsNullOrEmpty(m_sMonsterSkill.strAnimation) == true)
        {
            // With no animation the skill ends straight after removing the passives.
            OnDestroy();
            return;
        }
        else
        {
            CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
            m_eStartState = pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);
        }

    }

    public override void Update()
    {
        if (m_pUnit.pUnitInfo.bDied == true)
        {
            return;
        }
        // 애니가 시작되기 전에는 바로 실행시킵니다.
        if (m_bAnimStart == false)
        {
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            if (eState == m_eStartState)
            {
                // 현재 애니 스테이트가 원하는 애니로 설정되어 있으면 m_bAnimStart을 참으로 만들어서 발사를 시킵니다.

                m_bAnimStart = true;
            }
            else
            {
                // Requested again each frame until the unit's state matches m_eStartState.
                SetSkillAnimation();
            }
        }
        else
        {
            // 원하는 애니가 끝났거나 도중에 다른 애니로 전환되면 스킬을 종료합니다.
            CAnimatorController.e_State eState = m_pUnit.GetAnimState();
            // The skill ends only once the unit leaves the start state after having entered it;
            // while the unit is dead it waits.
            if (eState != m_eStartState)
            {
                OnDestroy();
                return;
            }
        }
    }
}
