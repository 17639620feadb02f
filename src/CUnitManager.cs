/*
 * Owns the list of live units (players, pets, monsters, mercenaries and objects) for a scene and
 * runs their per-frame upkeep. CreatePet and CreateUser each build a CUnit, snap its spawn point
 * onto the NavMesh, load and parent its visual, attach shadow effects and register it in
 * m_lstUnit. UpdatePosition then walks that list, clamps units between x-axis walls, syncs move
 * data with transforms and steps each unit through the AI manager. Update itself only advances
 * event state, queued monster spawns and event monsters, while UpdatePosition and
 * UpdateAllShadowPosition are public and driven from outside. Init must run before any create
 * call, and OnDestroy nulls the list, so nothing that touches m_lstUnit may run after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ScottGarland;

using UnityEngine;
using UnityEngine.AI;



public partial class CUnitManager : CManager
{
    /// <summary>
    /// Unscaled-time deadline for the next DPS refresh in UpdateDPS; it starts at 0, so the first
    /// call refreshes at once.
    /// </summary>
    private float m_fDPSUpdateTime;

    private float m_fReserveCreateMonster;

    private int m_iDPSTimeCounter = 1;

    /// <summary>
    /// FIFO of delayed monster spawn requests; ReserveCreateMonster enqueues and
    /// ClearReserveCreateMonster empties it.
    /// </summary>
    private Queue<stReserveCreateMonster> m_queueReserveCreateMonster = new Queue<stReserveCreateMonster>();

    private bool m_bCheckedMonsterCreate;

    /// <summary>
    /// Every unit this manager created, in creation order except where CreateUser is told to insert
    /// at the front; UpdatePosition and UpdateAllShadowPosition skip null slots, and
    /// UpdateRunnerMark numbers its marks by this order.
    /// </summary>
    private List<CUnit> m_lstUnit;

    private List<CUnit> m_DestroyUnit = new List<CUnit>();
    public bool m_bPreLoadDamageProcess = true;

    private int m_i3v3SelectUnit;

    private CUnit m_pLastHitUnit;

    private GameObject m_goModelPlayer;

    private GameObject m_goSpriteText;

    private bool m_bFriendSummonOK;

    /// <summary>
    /// Pre-incremented for each created unit, so the first unit gets index 1; ClearUnit does not
    /// reset it, so indexes are not reused while the manager lives.
    /// </summary>
    private int m_iIndexCount;
    /// <summary>
    /// Starts true; UpdateEventState clears it in the init state of a time map whose saved dungeon
    /// entry already holds monsters, and nothing here sets it back.
    /// </summary>
    private bool m_bTimeBossHPFull = true;

    private float m_fEventMonsterTime;

    private int m_iEventMonsterProc;

    private bool m_bChallengeActive;

    private List<CUnit> m_lstGuildRaidUnit = new List<CUnit>();

    /// <summary>
    /// Default x bounds that UpdatePosition clamps units to when m_bCheckWall is set.
    /// </summary>
    private float m_fLeftWall = -4f;

    private float m_fRightWall = 19f;

    /// <summary>
    /// Gates every wall clamp in UpdatePosition; while false, units move freely on x.
    /// </summary>
    private bool m_bCheckWall;

    private int m_iCheckWallStage;
    /// <summary>
    /// Monster bounds for time and guild maps; the left bound keeps the float default of 0.
    /// </summary>
    private float m_fHellGateLeftWall;

    private float m_fHellGateRightWall = 18f;

    /// <summary>
    /// Narrower bounds for auto-controlled users and pets on time, guild_raid and guild_newraid
    /// maps.
    /// </summary>
    private float m_fCharacterHellGateLeftWall = 1f;

    private float m_fCharacterHellGateRightWall = 17f;

    /// <summary>
    /// Counts right-wall clamps of live monsters on rotation maps; UpdatePosition forces a kill
    /// count once it passes 100.
    /// </summary>
    private int m_iRightWallCount;

    private CPlayerSkill_Dami7_Heal m_pGingerManHeal = new CPlayerSkill_Dami7_Heal();
    private CCollisionProcess.cHitInfo.e_Type m_eHitType;

    private Vector3 m_v3HitPoint;

    /// <summary>
    /// The unit list is created here, so it exists before Init and before any create call.
    /// </summary>
    public CUnitManager(CManager.EManagerID eManagerID, float fUpdateTime)
        : base(eManagerID, fUpdateTime)
    {
        m_lstUnit = new List<CUnit>();
    }

    /// <summary>
    /// 매니저 종료시 호출
    /// </summary>
    public override void OnDestroy()
    {
        // Units are destroyed before the list is dropped; after this any method that reads
        // m_lstUnit throws.
        ClearUnit();

        m_lstUnit = null;
    }

    /// <summary>
    /// 유닛 삭제
    /// </summary>
    private void ClearUnit()
    {
        // Each unit's own OnDestroy runs before its slot is nulled, then the emptied list is
        // cleared.
        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            m_lstUnit[i].OnDestroy();
            m_lstUnit[i] = null;
        }

        m_lstUnit.Clear();
    }

    /// <summary>
    /// 매니저 Init 함수
    /// </summary>
    public override void Init()
    {
        // Looks up the scene object by name; CreatePet and CreateUser parent visuals under its
        // transform, so this must run before them.
        m_goModelPlayer = GameObject.Find("ModelPlayer");
    }

    /// <summary>
    /// Waits one frame, then reports this manager's load as finished to the game main manager.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        yield return null;

        CGameMain pGameMain = (CGameMain)    Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    /// <summary>
    /// 매니저 업데이트
    /// </summary>
    public override void Update()
    {
        // Order per frame: event state, then the reserved spawn queue, then event monsters.
        UpdateEventState();

        UpdateReserveCreateMonster();
        UpdateCreateEventMonster();
    }

    /// <summary>
    /// Refreshes the DPS text once per real second, unaffected by Time.timeScale.
    /// </summary>
    private void UpdateDPS()
    {
        if (m_fDPSUpdateTime < Time.unscaledTime)
        {    // DPS 1초마다
            // The deadline moves one second past now rather than past the old deadline, so a long
            // frame does not cause catch-up refreshes.
            m_fDPSUpdateTime = Time.unscaledTime + 1;
            // DPS is total damage divided by the elapsed-second counter, for example 5000 damage
            // over a counter of 5 gives 1000, formatted by InsertAlphabet; the counter is then
            // incremented.
            CSingleton<CGlobalUI>.Instance.strDPS = InsertAlphabet((CSingleton<CClient>.Instance.pUser.pUserInfo.biTotalDMG / (BigInteger)CSingleton<CClient>.Instance.pUser.pUserInfo.iTimeCounter).ToString(), 2, false);
            CSingleton<CClient>.Instance.pUser.pUserInfo.iTimeCounter++;
        }
    }

    private void UpdateEventState()
    {
        // Only the init state does work; every other state breaks out.
        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_INIT:
                CMapManager pMapManager = (CMapManager)  Manager(EManagerID.MI_MAP_MANAGER);
                if (pMapManager != null)
                {
                    // On time-attack maps, the saved dungeon entry is looked up by map number
                    // minus one, so map 3 reads list index 2.
                    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
                    {// (26455) 타임어택 보스 몬스터 HP 상시 100% 리젠 부활 및 테스트
                        // If the saved entry still lists monsters, the boss is not at full HP.
                        var pTeamUserDungeon = CSingleton<CClient>.Instance.pUser.pUserInfo.lstDungeonTimeInfo[pMapManager.sMapInfo.usMapNo - 1];
                        if (null != pTeamUserDungeon)
                        {
                            if (0 < pTeamUserDungeon.lstMon.Count)
                            {
                                m_bTimeBossHPFull = false;
                            }
                        }
                    }
                }
                break;
            case CState.E_EVENT_STATES.ESTATE_INTRO:
                break;
            case CState.E_EVENT_STATES.ESTATE_PLAYING:
                break;
            case CState.E_EVENT_STATES.ESTATE_RESULT:
                break;
            case CState.E_EVENT_STATES.ESTATE_END_GAME:
                break;
        }
    }

    /// <summary>
    /// 상대 위치를 절대 위치로 바꾼다
    /// </summary>
    /// <param name="v3UnitPosition">유닛 포지션</param>
    /// <param name="fRotation">유닛 방향</param>
    /// <param name="v3RelativePosition">상대 포지션</param>
    public Vector3 CalcAbsoluteLocation(Vector3 v3UnitPosition, float fRotation, Vector3 v3RelativePosition)
    {
        // Converts degrees to radians and negates them so a positive y rotation turns clockwise
        // seen from above, then adds the offset's own xz angle. For example, a unit at the origin
        // with rotation 90 and offset (1,0,0) gives angle -π/2 and the result (0,0,-1); y is added
        // unrotated.
        float angle = -(fRotation * Mathf.PI / 180f);
        Vector2 relative = new Vector2(v3RelativePosition.x, v3RelativePosition.z);
        // The offset is rotated by its length along the combined angle, so its length is kept.
        angle += Mathf.Atan2(relative.y, relative.x);
        Vector3 absolute = v3UnitPosition;
        absolute.x += Mathf.Cos(angle) * relative.magnitude;
        absolute.y += v3RelativePosition.y;
        absolute.z += Mathf.Sin(angle) * relative.magnitude;
        return absolute;
    }

    /// <summary>
    /// 유닛 포지션 업데이트 및 Visualc에 포지션 적용
    /// </summary>
    public void UpdatePosition()
    {
        CVisualManager pVisualManager = (CVisualManager)  Manager(EManagerID.MI_START_INIT);
        CUIManager pUIManager = (CUIManager)  Manager(EManagerID.MI_UI_MANAGER);
        CAIManager pAIManager = (CAIManager)  Manager(EManagerID.MI_AI_MANAGER);
        CMapManager pMapManager = (CMapManager)  Manager(EManagerID.MI_MAP_MANAGER);

        // Local copies of the wall bounds; later units can overwrite them for special map types.
        float fLeftWall = m_fLeftWall;
        float fRightWall = m_fRightWall;
        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            CUnit pUnit = m_lstUnit[i];
            if (pUnit == null)
                continue;

            // AI-driven types take their position from the transform and run the full AI step.
            if (pUnit.eUnitType == CUnit.e_UnitType.monster ||
                pUnit.eUnitType == CUnit.e_UnitType.mercenary ||
                pUnit.eUnitType == CUnit.e_UnitType.Object)
            {
                // Units without a transform are skipped entirely, so their timers do not advance
                // this frame.
                if (pUnit.pVisual == null || pUnit.pVisual.pTransform == null)
                    continue;
                if (m_bCheckWall == true)
                {
                    // Time and guild map types (raid, coop, newraid) switch monsters to the
                    // hell-gate bounds.
                    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time
                        || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid
                        || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop
                        || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
                    {
                        fLeftWall = m_fHellGateLeftWall;
                        fRightWall = m_fHellGateRightWall;
                    }
                    // The left clamp applies even to dead monsters, while the right clamp only
                    // applies to live ones.
                    if (pUnit.pVisual.pTransform.position.x < fLeftWall)
                    {
                        CDefine.v3Temp = pUnit.pVisual.pTransform.position;
                        CDefine.v3Temp.x = fLeftWall;
                        pUnit.pVisual.pTransform.position = CDefine.v3Temp;
                    }
                    else if (!pUnit.pMonsterInfo.bDied && pUnit.pVisual.pTransform.position.x > fRightWall)
                    {
                        CDefine.v3Temp = pUnit.pVisual.pTransform.position;
                        CDefine.v3Temp.x = fRightWall;
                        pUnit.pVisual.pTransform.position = CDefine.v3Temp;
                        // On rotation maps each right-wall clamp of any monster in any frame adds
                        // one, so the 101st clamp forces a kill-count step and resets the counter.
                        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
                        {
                            ++m_iRightWallCount;
                            if (m_iRightWallCount > 100)
                            {
                                pMapManager.SetNowStageForceAddKillCount();
                                ResetRightWallCount();
                            }
                        }
                    }
                }

                // For AI units the transform is the source of truth: the old position is shifted
                // into vPrePosition and position and rotation are read back.
                pUnit.pMove.vPrePosition = pUnit.pMove.vPosition;
                pUnit.pMove.vPosition = pUnit.pVisual.pTransform.position;
                pUnit.pMove.vRotation = pUnit.pVisual.pTransform.rotation.eulerAngles;

                pUIManager.UpdatePositionToShadow(pUnit.pObjectShadowVisual, pUnit.pVisual);
                pUIManager.UpdatePositionToShadow(pUnit.pObjectArrowVisual, pUnit.pVisual);
                pUIManager.UpdatePositionToDangerMark(pUnit.pDangerMark, pUnit.pMove, pUnit.pVisual, pUnit);
                pUnit.pMove.TargetRotation(pUnit.pVisual.pTransform);

                // AI steps run in order: skill, cooldown, path action, path, AI timer, passive
                // add/remove timing.
                pAIManager.UpdateSkill(pUnit);
                pAIManager.UpdateSkillCoolTime(pUnit);
                pAIManager.UpdatePathAction(pUnit);
                pAIManager.UpdatePath(pUnit);
                pAIManager.AICheckTime(pUnit);
                pAIManager.UpdateAddRemovePassiveTime(pUnit);

                // Timers accumulate scaled deltaTime, so they pause with Time.timeScale.
                pUnit.fDoMotionTime += Time.deltaTime;
                pUnit.pMonsterInfo.fDoAICheckTime += Time.deltaTime;
                pUnit.pMonsterInfo.fDoAttackTime += Time.deltaTime;
                pUnit.pMonsterInfo.fDoFollowTime += Time.deltaTime;
                // Re-target and path-action AI timers advance only while fDoPathActionTime is
                // exactly zero.
                if (pUnit.pMonsterInfo.fDoPathActionTime == 0f)
                {
                    pUnit.pMonsterInfo.fDoReTargetTime += Time.deltaTime;
                    pUnit.pMonsterInfo.fDoPathactionAICheckTime += Time.deltaTime;
                }
                // Once the path-action AI timer passes the card's AI check interval it restarts
                // from zero.
                if (pUnit.sCardInfo.fAICheckTime < pUnit.pMonsterInfo.fDoPathactionAICheckTime)
                {
                    pUnit.pMonsterInfo.fDoPathactionAICheckTime = 0f;
                }
            }
            else
            {
                // Users, pets and any type not handled above land here; only users and pets get
                // clamping, effects and skill updates.
                if (pUnit.eUnitType == CUnit.e_UnitType.user ||
                    pUnit.eUnitType == CUnit.e_UnitType.Pet)
                {
                    if (pUnit.pVisual != null && pUnit.pVisual.pTransform != null)
                    {
                        // Characters are clamped only when under automatic control; manual
                        // movement is left unclamped.
                        if (m_bCheckWall == true && pUnit.bUseAuto == true)
                        {
                            // guild_coop is not in this list, so characters there keep the default
                            // bounds.
                            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time
                                || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid
                                || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
                            {
                                fLeftWall = m_fCharacterHellGateLeftWall;
                                fRightWall = m_fCharacterHellGateRightWall;
                            }

                            if (pUnit.pVisual.pTransform.position.x < fLeftWall)
                            {
                                CDefine.v3Temp = pUnit.pVisual.pTransform.position;
                                CDefine.v3Temp.x = fLeftWall;
                                pUnit.pVisual.pTransform.position = CDefine.v3Temp;
                            }
                            else if (pUnit.pVisual.pTransform.position.x > fRightWall)
                            {
                                CDefine.v3Temp = pUnit.pVisual.pTransform.position;
                                CDefine.v3Temp.x = fRightWall;
                                pUnit.pVisual.pTransform.position = CDefine.v3Temp;
                            }
                        }

                        pUnit.pMove.vRotation = pUnit.pVisual.pTransform.rotation.eulerAngles;

                        // A pet's shadow follows only while its speed is nonzero; users' shadows
                        // follow every frame.
                        if (pUnit.eUnitType == CUnit.e_UnitType.Pet)
                        {
                            if (pUnit.pMove.fSpeed != 0)
                            {
                                pUIManager.UpdatePositionToShadow(pUnit.pObjectShadowVisual, pUnit.pVisual);
                            }
                        }
                        else
                        {
                            pUIManager.UpdatePositionToShadow(pUnit.pObjectShadowVisual, pUnit.pVisual);
                        }
                        pUIManager.UpdatePositionToShadow(pUnit.pObject3v3MarkVisual, pUnit.pVisual);
                        pUIManager.UpdatePositionToShadow(pUnit.pObjectFuryVisual, pUnit.pVisual);
                        pUIManager.UpdatePositionToShadow(pUnit.pObjectFuryRotationVisual, pUnit.pVisual);
                        pUnit.pMove.TargetRotation(pUnit.pVisual.pTransform);

                        pUnit.fDoMotionTime += Time.deltaTime;
                    }

                    // Skill gauge recovery and skill updates run even when the unit has no
                    // transform.
                    pAIManager.RecoverSkillGage(pUnit);
                    pAIManager.UpdatePlayerSkill(pUnit);
                }

                if (pUnit.pVisual != null && pUnit.pVisual.pTransform != null)
                {
                    // In normal mode the unit adopts the NavMesh height near vPosition, but only
                    // when that height is within 0.1 of the transform's y, so a distant NavMesh
                    // layer found inside the 100-unit search radius is not used.
                    switch (CSingleton<CInput>.Instance.eMoveControl)
                    {
                        case CInput.e_MoveControl.normal:
                            if (pUnit.eUnitType == CUnit.e_UnitType.user ||
                                    pUnit.eUnitType == CUnit.e_UnitType.Pet)
                            {
                                // Searches all areas (mask -1) within 100 units of the stored
                                // position.
                                if (NavMesh.SamplePosition(pUnit.pMove.vPosition, out CDefine.pNavMeshHit, 100f, -1))
                                {
                                    CDefine.v3Temp = CDefine.pNavMeshHit.position;
                                    if (Mathf.Abs(pUnit.pVisual.pTransform.position.y - CDefine.v3Temp.y) < 0.1f)
                                    {
                                        pUnit.pMove.vPosition.y = CDefine.v3Temp.y;
                                    }
                                }
                            }
                            break;
                        // In drag mode the transform drives user and pet positions, and continue
                        // skips the visual write-back and vPrePosition update below.
                        case CInput.e_MoveControl.drag:
                            if (pUnit.eUnitType == CUnit.e_UnitType.user ||
                                pUnit.eUnitType == CUnit.e_UnitType.Pet)
                            {
                                pUnit.pMove.vPrePosition = pUnit.pMove.vPosition;
                                pUnit.pMove.vPosition = pUnit.pVisual.pTransform.position;
                                continue;
                            }
                            break;
                    }
                }

                // vPosition is saved before the pelvis-bone lookup and written back after it, so
                // SetPosition below receives the position computed above whatever the lookup does.
                var temp = pUnit.pMove.vPosition;

                Vector3 v3BonePosition = pVisualManager.GetPositionBip(pUnit.sVisualIndex, "Bip01 Pelvis");

                pUnit.pMove.vPosition = temp;


                v3BonePosition.y = pUnit.pMove.vPosition.y;

                // In normal and drag modes only user and pet positions are pushed to the visual;
                // any other move-control mode pushes every unit that reaches this point.
                switch (CSingleton<CInput>.Instance.eMoveControl)
                {
                    case CInput.e_MoveControl.normal:
                        if (pUnit.eUnitType == CUnit.e_UnitType.user ||
                            pUnit.eUnitType == CUnit.e_UnitType.Pet)
                            pVisualManager.SetPosition(pUnit.sVisualIndex, pUnit.pMove.vPosition);
                        break;
                    case CInput.e_MoveControl.drag:
                        if (pUnit.eUnitType == CUnit.e_UnitType.user ||
                            pUnit.eUnitType == CUnit.e_UnitType.Pet)
                            pVisualManager.SetPosition(pUnit.sVisualIndex, pUnit.pMove.vPosition);
                        break;
                    default:
                        pVisualManager.SetPosition(pUnit.sVisualIndex, pUnit.pMove.vPosition);
                        break;
                }
                // Leaves previous and current position equal, so the next frame starts with no
                // pending movement.
                pUnit.pMove.vPrePosition = pUnit.pMove.vPosition;
            }
        }
    }

    /// <summary>
    /// 모든 유닛의 캐릭터 그림자 현재 유닛 위치로 변경
    /// </summary>
    public void UpdateAllShadowPosition()
    {
        // Moves every unit's attached shadow, arrow, 3v3 mark and fury effects to its visual, with
        // no type filter, clamping or AI.
        CUIManager pUIManager = (CUIManager)  Manager(EManagerID.MI_UI_MANAGER);
        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnit = m_lstUnit[i];
            if (pUnit == null || pUnit.pVisual == null)
                continue;

            pUIManager.UpdatePositionToShadow(pUnit.pObjectShadowVisual, pUnit.pVisual);
            pUIManager.UpdatePositionToShadow(pUnit.pObjectArrowVisual, pUnit.pVisual);
            pUIManager.UpdatePositionToShadow(pUnit.pObject3v3MarkVisual, pUnit.pVisual);
            pUIManager.UpdatePositionToShadow(pUnit.pObjectFuryVisual, pUnit.pVisual);
            pUIManager.UpdatePositionToShadow(pUnit.pObjectFuryRotationVisual, pUnit.pVisual);
        }
    }

    /// <summary>
    /// Does nothing unless the base_board UI is active; otherwise one runner mark per unit is
    /// placed from its x and z position.
    /// </summary>
    private void UpdateRunnerMark()
    {
        CUIManager pUIManager = (CUIManager)  Manager(EManagerID.MI_UI_MANAGER);
        if (pUIManager.pGamePlayUI.GetActiveUI("base_board") == false)
            return;

        CUnit pUnit = null;
        byte btIndex = 0;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            // Incremented before use, so the first unit drives mark 01.
            btIndex = (byte)(btIndex + 1);
            pUIManager.pGamePlayUI.ActiveUI("runner_mark0" + btIndex, true, false);
            // Both axes are scaled against the current resolution and negated, and y gets an extra
            // downward offset.
            CDefine.v3Temp.x = (pUnit.pMove.vPosition.x / 18.9f) * (CDefine.v2Resolution.x / 12.307692f) * -1f;
            CDefine.v3Temp.y = (pUnit.pMove.vPosition.z / 19.3f) * (CDefine.v2Resolution.y / 10.909f) * -1f - (CDefine.v2Resolution.y / 10.909f) * 0.85f;
            CDefine.v3Temp.z = -1.499344f;
            pUIManager.pGamePlayUI.SetLocalPosition("runner_mark0" + btIndex, CDefine.v3Temp);
        }

        // Hides the marks numbered after the last unit up to 04; with two units, 03 and 04 are
        // hidden.
        for (byte i = (byte)(btIndex + 1); i <= 4; ++i)
        {
            pUIManager.pGamePlayUI.ActiveUI("runner_mark0" + i, false, false);
        }
    }

    /// <summary>
    /// 펫 유닛 생성
    /// </summary>
    public CUnit CreatePet(long lUserSeq, CPet pPet, Vector3 v3CreatePoint, float fScale = 1f)
    {
        // Returns null, with nothing created or counted, when the pet table has no real entry for
        // the pet's index.
        var pPetControl = (CPetControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        var pTablePet = pPetControl.GetPetInfo(pPet.iPetIndex);
        if (0 == pTablePet.iIndex && false == pTablePet.bActive)  // iIndex는 0에서 시작하기에 bActive 값을 추가로 확인
            return null;

        CVisualManager pVisualManager = (CVisualManager)  Manager(EManagerID.MI_START_INIT);
        CUIManager pUIManager = (CUIManager)  Manager(EManagerID.MI_UI_MANAGER);
        CMapManager pMapManager = (CMapManager)  Manager(EManagerID.MI_MAP_MANAGER);
        var pUnit = new CUnit();

        // The index is consumed only after the table check passes.
        pUnit.iIndex = ++m_iIndexCount;
        pUnit.eUnitType = CUnit.e_UnitType.Pet;
        pUnit.lUserSeq = lUserSeq;
        pUnit.fSpawnTime = Time.time;
        pUnit.fResetPassiveTime = Time.time;

        var pPlayerInfo = new CPlayerInfo();
        // A fly height is set only for a positive table value; otherwise the new info keeps its
        // default.
        if (pTablePet.fFlypoint > 0)
        {
            pPlayerInfo.fFlyPos = pTablePet.fFlypoint;
        }
        pUnit.pUnitInfo = pPlayerInfo;
        // InitUnit runs after pUnitInfo is assigned so it can use that info.
        pUnit.InitUnit(true);

        string strModelFile = "Prefabs/Pet/aries_pet";
        // The model path always comes from the pet table.
        strModelFile = pTablePet.sModel;

        // Snaps the spawn height to the NavMesh when a point is found within 100 units; x and z
        // keep the requested values.
        if (NavMesh.SamplePosition(v3CreatePoint, out CDefine.pNavMeshHit, 100f, -1))
        {
            CDefine.v3Temp = CDefine.pNavMeshHit.position;
            v3CreatePoint.y = CDefine.v3Temp.y;
        }
        Vector3 v3CreateRotation = Vector3.zero;
        pUnit.pVisual = pVisualManager.AddNotUseVisual(strModelFile, true, v3CreatePoint, Quaternion.Euler(v3CreateRotation));
        pUnit.sVisualIndex = pUnit.pVisual.sVisualIndex;
        // Requires Init to have found ModelPlayer.
        pUnit.pVisual.pTransform.parent = m_goModelPlayer.transform;
        pVisualManager.SetShaderCardColor(pUnit.sVisualIndex, stCardInfo.e_Color.none);

        pUnit.SetNavObstacleAvoidanceType(ObstacleAvoidanceType.HighQualityObstacleAvoidance);
        // Pets get a fixed shadow scale of 1, whereas users use the character table's shadow
        // scale.
        pUnit.pObjectShadowVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_blackshadow", 1f);

        pUnit.pAnimatorController = pUnit.pVisual.pAnimatorController;
        if (pUnit.pAnimatorController != null)
        {
            pUnit.pAnimatorController.pNavMeshAgent = pUnit.pVisual.pNavMeshAgent;
            pUnit.pAnimatorController.SetAnimState(0);
            pUnit.pAnimatorController.SetUnit(pUnit);
            pUnit.AnimatorUserStart();
        }

        // Final scale is the caller's factor times the table's, for example 1 × 0.8 = 0.8 on all
        // three axes.
        fScale *= pTablePet.fScale;
        pUnit.pVisual.v3Scale = new Vector3(fScale, fScale, fScale);
        pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale;
        // The transform, previous, current and start positions all begin at the snapped spawn
        // point.
        pUnit.pVisual.pTransform.position = pUnit.pMove.vPrePosition = pUnit.pMove.vPosition = pUnit.pMove.v3StartPosition = v3CreatePoint;
        pUnit.pMove.vRotation = v3CreateRotation;
        pUnit.pVisual.pTransform.rotation = Quaternion.Euler(v3CreateRotation);
        pUnit.bUseAuto = true;
        pUnit.InitCollision();

        // Pets are always appended to the end of the list.
        m_lstUnit.Add(pUnit);
        return pUnit;
    }

    /// <summary>
    /// user 유닛 생성
    /// </summary>
    public CUnit CreateUser(long lUserSeq, CCharacter pCharacter, Vector3 v3CreatePoint, Vector3 v3CenterPoint = new Vector3(), float fScale = 1f, bool bInsertList = false)
    {
        // Returns null without creating anything when the character table has no real entry for
        // this character.
        var pCharacterControl = (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pCharacter.iCharacterIndex);
        if (0 == sCharacterInfo.iIndex && false == sCharacterInfo.bActive)
            return null;

        CVisualManager pVisualManager = (CVisualManager)  Manager(EManagerID.MI_START_INIT);
        CUIManager pUIManager = (CUIManager)  Manager(EManagerID.MI_UI_MANAGER);
        CMapManager pMapManager = (CMapManager)  Manager(EManagerID.MI_MAP_MANAGER);
        CUnit pUnit = new CUnit();
        int iIndex = ++m_iIndexCount;
        pUnit.iIndex = iIndex;
        pUnit.eUnitType = CUnit.e_UnitType.user;
        pUnit.pCharacter = pCharacter;
        pUnit.pUnitInfo = pCharacter.pPlayerInfo;
        pUnit.lUserSeq = lUserSeq;
        pUnit.iCharacterIndex = pCharacter.iCharacterIndex;
        pUnit.fSpawnTime = Time.time;
        pUnit.fResetPassiveTime = Time.time;
        // InitUnit runs after the character and its player info are attached.
        pUnit.InitUnit(true);

        pCharacter.ClearOptionStatsBySkill();
        // pve2 and pve3 teams reset stats as plain pve.
        var teamType = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0).eTeamType;
        if (e_TeamType.pve2 == teamType || e_TeamType.pve3 == teamType)
        {
            teamType = e_TeamType.pve;
        }
        pCharacter.ResetStatsPoint(true, true, true, teamType);

        stSkin sSkinInfo = pCharacterControl.GetSkinInfo(pCharacter.iCharacterIndex, pCharacter.iSkin);
        pCharacterControl.FillCard(0, sCharacterInfo, sSkinInfo, pUnit.pPlayerInfo);

        pUnit.pPlayerInfo.ClearHitCount();

        // azit characters get no HP restore, visual, shadows or skills; they are only indexed and
        // listed.
        if (sCharacterInfo.eCharacter != stCharacterInfo.e_Character.azit)
        {
            // A user sequence of long.MaxValue skips all HP restoration.
            if (lUserSeq != long.MaxValue)
            {
                // Challenge and boss maps restore HP saved for this character, if a save exists.
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.challenge)
                {
                    cDungeonSaveInfo.cChar pDungeonChar = pUnit.pUser.pUserInfo.pDungeonChallengeInfo.GetChar(pCharacter.iCharacterIndex);
                    if (pDungeonChar != null)
                    {
                        pUnit.pUnitInfo.biHP = pDungeonChar.biHP;
                    }
                }
                else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.boss)
                {
                    cDungeonSaveInfo.cChar pDungeonChar = pUnit.pUser.pUserInfo.pDungeonBossInfo.GetChar(pCharacter.iCharacterIndex);
                    if (pDungeonChar != null)
                    {
                        pUnit.pUnitInfo.biHP = pDungeonChar.biHP;
                    }
                }
                else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
                {// (26455) 타임어택 HP 상시 full로 표시 부활 및 테스트
                    // Time-attack HP depends on the character index times 5 plus skin: index 5
                    // with skin 0 gives 25 and 30000 HP, while index 4 with skin 3 gives 23 and
                    // the large value.
                    if ((pCharacter.iCharacterIndex * 5) + pCharacter.iSkin >= 25)
                    {
                        pUnit.pUnitInfo.biHP = 30000;
                    }
                    else
                    {
                        pUnit.pUnitInfo.biHP = 10000000000000;
                    }
                }
                else
                {
                    // Other maps take HP and max HP from the tech info.
                    var pTech = CSingleton<CClient>.Instance.pUser.pUserInfo.pTimeTechInfo.GetChar(pCharacter.iCharacterIndex);
                    if (null != pTech)
                    {
                        if (pTech.biHP == 0)
                        {
                            // A zero value is logged but still applied.
                            Debug.LogError("pUnit.pUnitInfo.biHP : " + pUnit.pUnitInfo.biHP + "//" + pTech.biHP + " :: " + pTech.iIndex);
                        }
                        pUnit.pUnitInfo.biHP = pTech.biHP;
                        pUnit.pUnitInfo.biMaxHP = pTech.biHP;
                    }
                }
            }


            string strModelFile = "Prefabs/Player/van";
            strModelFile = pCharacterControl.GetStringModelFile(pCharacter.iCharacterIndex, pCharacter.iSkin);
            // If the chosen skin has no model, the skin and reserved skin both fall back to 0 and
            // the lookup is retried.
            if (string.IsNullOrEmpty(strModelFile))
            {
                pCharacter.iSkin = pCharacter.iReservSkin = 0;
                strModelFile = pCharacterControl.GetStringModelFile(pCharacter.iCharacterIndex, pCharacter.iSkin);
            }

            if (NavMesh.SamplePosition(v3CreatePoint, out CDefine.pNavMeshHit, 100f, -1))
            {
                CDefine.v3Temp = CDefine.pNavMeshHit.position;
                v3CreatePoint.y = CDefine.v3Temp.y;
            }

            Vector3 v3CreateRotation = Vector3.zero;
            // The unit faces the center point when one is given; a zero vector means none, so the
            // world origin cannot serve as a center.
            if (v3CenterPoint != Vector3.zero)
                v3CreateRotation = Quaternion.LookRotation(v3CenterPoint - v3CreatePoint).eulerAngles;
            pUnit.pVisual = pVisualManager.AddNotUseVisual(strModelFile, true, v3CreatePoint, Quaternion.Euler(v3CreateRotation));
            pUnit.sVisualIndex = pUnit.pVisual.sVisualIndex;

            pUnit.pVisual.pTransform.parent = m_goModelPlayer.transform;
            pVisualManager.SetShaderCardColor(pUnit.sVisualIndex, stCardInfo.e_Color.none);

            pUnit.SetNavObstacleAvoidanceType(ObstacleAvoidanceType.HighQualityObstacleAvoidance);
            pUnit.pObjectShadowVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_blackshadow", sCharacterInfo.fShadowScale);
            pUnit.pObjectFuryVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_furyshadow", sCharacterInfo.fShadowScale);
            pUnit.pObjectFuryRotationVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_fury_rotation_shadow", sCharacterInfo.fShadowScale);
            // Both fury effects start fully transparent.
            pUIManager.pGamePlayUI.SetUISpriteAlpha(string.Empty, 0f, pUnit.pObjectFuryVisual.pGameObject);
            pUIManager.pGamePlayUI.SetUISpriteAlpha(string.Empty, 0f, pUnit.pObjectFuryRotationVisual.pGameObject);

            pUnit.pAnimatorController = pUnit.pVisual.pAnimatorController;
            if (pUnit.pAnimatorController != null)
            {
                pUnit.pAnimatorController.pNavMeshAgent = pUnit.pVisual.pNavMeshAgent;
                pUnit.pAnimatorController.SetAnimState(0);
                pUnit.pAnimatorController.SetUnit(pUnit);
                pUnit.AnimatorUserStart();
            }


            fScale *= sCharacterInfo.fScale;
            pUnit.pVisual.v3Scale = new Vector3(fScale, fScale, fScale);
            pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale;
            pUnit.pVisual.pTransform.position = pUnit.pMove.vPrePosition = pUnit.pMove.vPosition = pUnit.pMove.v3StartPosition = v3CreatePoint;
            pUnit.pMove.vRotation = v3CreateRotation;
            pUnit.pVisual.pTransform.rotation = Quaternion.Euler(v3CreateRotation);
            pUnit.bUseAuto = true;
            pUnit.InitCollision();

            CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
            byte btSlotIndex = 0;
            // Active skills fill slots from 0 in list order; passives, and skills whose table
            // entry has index 0 or no levels, are skipped without taking a slot.
            for (int i = 0; i < pCharacter.lstSkillInfo.Count; i++)
            {
                if (pCharacter.lstSkillInfo[i].eActive == CCharacter.cSkillInfo.e_Active.passive)
                {
                    continue;
                }
                stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(pCharacter.lstSkillInfo[i].iIndex);
                if (sSkillInfo.iIndex != 0 && sSkillInfo.lstLevel.Count != 0)
                {
                    stSkillLevel sSkillLevel = pCharacter.GetSkillLevel(sSkillInfo.iIndex);

                    CPlayerInfo.cEquipSkill pEquipSkill = null;
                    // Existing equip entries are reused by slot, and extra ones are appended, so
                    // entries beyond the filled slots keep their old data.
                    if (btSlotIndex < pUnit.pPlayerInfo.lstEquipSkill.Count)
                    {
                        pEquipSkill = pUnit.pPlayerInfo.lstEquipSkill[btSlotIndex];
                    }
                    else
                    {
                        pEquipSkill = new CPlayerInfo.cEquipSkill();
                        pUnit.pPlayerInfo.lstEquipSkill.Add(pEquipSkill);
                    }

                    pEquipSkill.iIndex = sSkillInfo.iIndex;
                    // The slot is taken from the counter, which then advances.
                    pEquipSkill.btSlot = btSlotIndex++;
                    // On rotation maps, cooldown and fury skills keep their saved gauge; every
                    // other case starts at 0.
                    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
                    {
                        if (sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.cooltime || sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
                        {
                            pEquipSkill.fSkillGage = pEquipSkill.fSaveSkillGage;
                        }
                        else
                        {
                            pEquipSkill.fSkillGage = 0;
                        }
                    }
                    else
                    {
                        pEquipSkill.fSkillGage = 0;
                    }
                    // Max gauge is cooldown times (1 − reduction), for example 10 × (1 − 0.2) = 8.
                    pEquipSkill.fMaxSkillGage = sSkillInfo.fCoolTime - sSkillInfo.fCoolTime * pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.skillCoolTimeReduce);
                    // A zero result becomes 1 so the gauge never has a zero maximum.
                    if (pEquipSkill.fMaxSkillGage == 0f)
                        pEquipSkill.fMaxSkillGage = 1f;

                    if (sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
                    {
                        // Fury max is the needed fury times (1 − reduction) minus the flat rage
                        // reduction, for example 100 × 0.9 − 5 = 85; day_of_week maps start it
                        // full.
                        pEquipSkill.fMaxSkillGage = sSkillInfo.fNeedFury - sSkillInfo.fNeedFury * pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.skillCoolTimeReduce) - pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.rageMaxiumReduce);
                        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week)
                        {
                            pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
                        }
                        else if (pMapManager.sMapInfo.IsPVP())
                        {
                            // PVP halves the fury requirement; the gauge itself is left as set
                            // above.
                            pEquipSkill.fMaxSkillGage *= 0.5f;
                        }
                    }
                    else if (sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.attribute)
                    {
                        // Attribute skills use the needed attribute times (1 − reduction).
                        pEquipSkill.fMaxSkillGage = sSkillInfo.fNeedAttribute - sSkillInfo.fNeedAttribute * pUnit.pCharacter.GetOptionStats(CItem.e_OptionType.skillCoolTimeReduce);
                    }
                    pEquipSkill.bReserve = false;
                    pEquipSkill.sSkillInfo = sSkillInfo;
                    pEquipSkill.sSkillLevel = sSkillLevel;
                }
            }
        }


        // bInsertList puts the user at the front of the list instead of the end.
        if (bInsertList)
        {
            m_lstUnit.Insert(0, pUnit);
        }
        else
        {
            m_lstUnit.Add(pUnit);
        }

        return pUnit;
    }

    /// <summary>
    /// 자동으로 획득하는 패시브 스킬 활성화
    /// </summary>
    public void ActivePassiveSkill()
    {
        // Gives each team character unit, and the azit unit if one exists, the skills 9000 and
        // 9991 respectively, unless the unit already has them.
        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CUnitManager pUnitManager = (CUnitManager)    Manager(EManagerID.MI_UNIT_MANAGER);
        cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        CUnit pUnit = null;
        foreach (byte btIndex in pTeamInfo.dicTeamCharacter.Keys)
        {
            pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(btIndex));
            if (pUnit == null)
                continue;

            // The existence check makes repeated calls add each skill only once per unit.
            var pPlayerSkill = pUnit.pPlayerInfo.GetHavePlayerSkill(9000);
            if (pPlayerSkill != null)
                continue;

            pPlayerSkill = new CPlayerSkill_AutoGetItem();
            pUnit.pPlayerInfo.AddSkill(pPlayerSkill);
            CPlayerInfo.cEquipSkill pEquipSkill = new CPlayerInfo.cEquipSkill();
            // The skill is bound to slot 8 through a fresh equip entry that is not added to
            // lstEquipSkill.
            pEquipSkill.btSlot = 8;
            pPlayerSkill.SetData(pUnit, pSkillControl.GetSkillInfo(9000), pSkillControl.GetEmptySkillLevel(), pEquipSkill);
            // The manager list is handed over before Start runs.
            pPlayerSkill.lstManager = lstManager;
            pPlayerSkill.Start();
        }

        // The azit unit is handled last, so the early return below skips nothing else.
        pUnit = pUnitManager.GetUnit(stCharacterInfo.e_Character.azit);
        if (null != pUnit)
        {
            var pPlayerSkillBouns = pUnit.pPlayerInfo.GetHavePlayerSkill(9991);
            if (pPlayerSkillBouns != null)
                return;

            pPlayerSkillBouns = new CPlayerSkill_AzitGold();
            pUnit.pPlayerInfo.AddSkill(pPlayerSkillBouns);
            CPlayerInfo.cEquipSkill pEquipSkill = new CPlayerInfo.cEquipSkill();
            pEquipSkill.btSlot = 8;
            pPlayerSkillBouns.SetData(pUnit, pSkillControl.GetSkillInfo(9991), pSkillControl.GetEmptySkillLevel(), pEquipSkill);
            pPlayerSkillBouns.lstManager = lstManager;
            pPlayerSkillBouns.Start();
        }
    }

    /// <summary>
    /// 지연 시간을 가진 몬스터 생성 큐 삭제
    /// </summary>
    public void ClearReserveCreateMonster()
    {
        // Drops all pending delayed spawns.
        m_queueReserveCreateMonster.Clear();
    }

    /// <summary>
    /// Packs the arguments into one request and appends it, so requests are processed in call
    /// order; no argument is validated here.
    /// </summary>
    public void ReserveCreateMonster(int iActionIndex, byte btSection, int iMonsterIndex, string strRegenIndex, Vector3 v3Position, float fDegree = 0f, string strGroup = "", bool bSpawnMonster = false)
    {
        var sReserveCreateMonster = new stReserveCreateMonster();
        sReserveCreateMonster.iActionIndex = iActionIndex;
        sReserveCreateMonster.btSection = btSection;
        sReserveCreateMonster.iMonsterIndex = iMonsterIndex;
        sReserveCreateMonster.strRegenIndex = strRegenIndex;
        sReserveCreateMonster.v3Position = v3Position;
        sReserveCreateMonster.fDegree = fDegree;
        sReserveCreateMonster.strGroup = strGroup;
        sReserveCreateMonster.bSpawnMonster = bSpawnMonster;
        m_queueReserveCreateMonster.Enqueue(sReserveCreateMonster);
    }
}
