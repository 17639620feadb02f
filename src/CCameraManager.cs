/*
 * Drives the main, sub and UI cameras. It caches their starting transforms and lens values, moves
 * and turns them with direct, lerped and slerped helpers, adds decaying shakes, and maps world
 * points to centered UI coordinates. LoadFromFile decrypts an XML table into two dictionaries:
 * boss entrance scenes keyed by card index, and timed camera steps keyed by step index. Each
 * LateUpdate runs the Sparta rush skill for matching user units, then either a replay through
 * pSoldierCamera or a small event state machine. In the playing state it drains bosses queued by
 * AddReserveBossAppear; a boss whose scene has not played yet switches to the boss-appear state,
 * which plays camera steps from iStartTable upward before returning to playing. Init must run
 * first, because every transform helper reads the camera fields that SetCamera fills.
 */
using System.Collections;
using System.Collections.Generic;
using ScottGarland;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Derives from CManager. The constructor passes the manager id and update interval up, and
/// Manager(id) is used throughout to reach sibling managers such as the unit, UI, trigger, sound
/// and map managers.
/// </summary>
public class CCameraManager : CManager
{
    bool m_bSubCameraOff = true;
    /// <summary>
    /// Selects which cached camera GetCamera and GetCameraTrans return. Any value other than
    /// CAMERA_MAIN or CAMERA_SUB falls through to the UI camera. ResetCamera and CameraRotation
    /// ignore CAMERA_UI.
    /// </summary>
    public enum E_CAMERA
    {
        CAMERA_MAIN,
        CAMERA_SUB,
        CAMERA_UI,
    }

    /// <summary>
    /// Stored by SetPlayingCameraView. IsSkillProjector treats normal as the view that ends skill
    /// projection and leaves the three attack views without any change.
    /// </summary>
    public enum e_PlayingCameraView
    {
        normal,
        attackReady,
        AttackIdle,
        attackShoot,
    }

    /// <summary>
    /// Exposed read-only through pSkillProjector. IsSkillProjector switches its GameObject to match
    /// m_bSkillActive and skips all projector work while it is null.
    /// </summary>
    Projector m_pSkillProjector;
    public Projector pSkillProjector { get { return m_pSkillProjector; } }
    float x, y;

    /// <summary>
    /// Default main and sub camera placement, captured by SetCamera from the camera transforms and
    /// written back by ResetCamera. The main pair can also be replaced through the
    /// v3MainCameraPosition and qMainCameraAngle properties, which changes what ResetCamera
    /// restores.
    /// </summary>
    Vector3 m_v3MainCameraPosition = Vector3.zero;
    Quaternion m_qMainCameraAngle = Quaternion.identity;
    Vector3 m_v3SubCameraPosition = Vector3.zero;
    Quaternion m_qSubCameraAngle = Quaternion.identity;

    /// <summary>
    /// Offset that the current shake has added to the main camera's local position. Each shake
    /// frame first subtracts the previous offset and then adds the new one, so offsets do not pile
    /// up from frame to frame. The up-down and left-right shakes share this single field.
    /// </summary>
    Vector3 m_v3OffSet = Vector3.zero;
    /// <summary>
    /// Shake amplitude in world units and frequency in cycles per second, both replaced by
    /// SetShakeOption. With 0.1 and 20, the camera swings 20 times a second, starting at up to 0.1
    /// units and decaying linearly to zero over the shake time.
    /// </summary>
    float m_fAmp = 0.1f;
    float m_fFreq = 20.0f;

    /// <summary>
    /// Handles the normal per-frame camera placement through its LateUpdate, replay playback, and
    /// the last replay camera pose that UpdateEventState reads and resets.
    /// </summary>
    public CSoldierCamera pSoldierCamera = new CSoldierCamera();

    public CCameraManager(CManager.EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
    }


    public override void OnDestroy()
    {
    }

    /// <summary>
    /// Takes the three cameras from the CHierarchy singleton. Until this runs, m_transMain and the
    /// other transform fields are null, and every positioning helper would throw.
    /// </summary>
    public override void Init()
    {
        SetCamera(CSingletonMono<CHierarchy>.Instance.camMain, CSingletonMono<CHierarchy>.Instance.camSub, CSingletonMono<CHierarchy>.Instance.camUI);
    }

    /// <summary>
    /// Coroutine that loads the entrance tables. On Android in INESCAPE mode and on the Windows
    /// Store players it fetches the file through WWW and waits for it. Everywhere else it decrypts
    /// the file straight from disk. Both paths decrypt with the same key, parse the bytes as XML
    /// and hand the root to LoadBossApperTable. Finally it signals CGameMain that this manager's
    /// load step has finished.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "boss_apper.lkt";
        // GetFileNameWithoutExtension turns the path's last part into "boss_apper".
        // Path.GetFileName on that name returns it unchanged, so the decryption key is the prefix
        // string followed by "boss_apper".
        var strFile = Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;

        if ((Application.platform == RuntimePlatform.Android && (int)ResourceSwitcher.eXMLResourceMode == (int)ResourceSwitcher.STREAMING_ASSETS_MODE.INESCAPE)
           || (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM))
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // Suspends the coroutine until the request completes, so wwwUrl.bytes is read only
                // after the download ends.
                yield return wwwUrl;
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }
                // The decrypted bytes are wrapped in a MemoryStream so XmlReader can parse them
                // without writing a plain copy to disk.
                Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "ASSET_KEY_PREFIX" + Path.GetFileName(strFile)));
                XmlReader Reader = XmlReader.Create(stream);
                Xmldoc = XElement.Load(Reader);
            }
        }
        else
        {
            Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "ASSET_KEY_PREFIX" + Path.GetFileName(strFile)));
            XmlReader Reader = XmlReader.Create(stream);
            Xmldoc = XElement.Load(Reader);
        }

        // Xmldoc stays null only if neither branch assigned it. In that case the dictionaries stay
        // empty, and SelectBossApeear and GetBossAppear then find no scenes.
        if (Xmldoc != null)
        {
            LoadBossApperTable(Xmldoc);
        }

        // Runs whether or not the table was parsed, so the game's loading sequence is told this
        // manager is done in either case.
        CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }
    /// <summary>
    /// Entrance scenes keyed by the boss_scene index attribute. SelectBossApeear and GetBossAppear
    /// look them up by a unit's card index (sCardInfo.iIndex), not by its runtime unit index.
    /// </summary>
    Dictionary<int, stBossApper> m_dicBossApper = new Dictionary<int, stBossApper>();
    /// <summary>
    /// One boss entrance. iStartTable and iEndTable are keys into m_dicBossApperTable, played in
    /// ascending order. fDelayTime is passed to AddEventStateChangeTime when the scene starts.
    /// bCharacterPos decides whether the user is moved to a fixed spot or hidden with triggers.
    /// </summary>
    public struct stBossApper
    {
        public int iIndex;

        public int iMonsterIndex;

        public string strName;

        public float fDelayTime;

        /// <summary>
        /// First and last camera step played. The progress index starts at iStartTable and rises by
        /// one whenever a step's duration runs out. The first step whose index is at least
        /// iEndTable sends the state back to playing. For example, start 3 and end 5 play steps 3,
        /// 4 and 5.
        /// </summary>
        public int iStartTable;
        public int iEndTable;
        /// <summary>
        /// Filled from the attribute named 고정위치; only the value 1 makes it true.
        /// </summary>
        public bool bCharacterPos;

        public int iCommentCode;
    }
    /// <summary>
    /// One timed camera step of an entrance. The camera is placed fCameraDistance from a start
    /// point (a unit position plus offset) and aimed at an end point, for fDuration seconds. A
    /// motion value of -1 leaves that unit's animation alone.
    /// </summary>
    public struct stBossApperTable
    {
        public int iIndex;
        /// <summary>
        /// Seconds the step lasts, counted from m_fStartTimeBossAppear. When the step is the last
        /// one, this is also the value passed to AddEventStateChangeTime and the delay before the
        /// restore triggers fire.
        /// </summary>
        public float fDuration;
        // 애니메이션
        public int iUserMotion;
        /// <summary>
        /// Boss motion code: 0 plays Idle, 1 or 2 plays Walk, -1 changes nothing, and any other
        /// value goes to SetAnimState. The motion sound is played with the raw code in every non -1
        /// case.
        /// </summary>
        public int iBossMotion;
        // 이동
        public float fCameraDistance;
        /// <summary>
        /// "boss" picks the boss unit. An empty value, "user" or any other string keeps the user
        /// unit. The same rule holds for strEndTarget.
        /// </summary>
        public string strStartTarget;
        /// <summary>
        /// Offset added to the start unit's position. Its x, y and z come from separate attributes,
        /// and any that are missing stay 0. v3EndPosition works the same way for the end unit.
        /// </summary>
        public Vector3 v3StartPosition;
        public string strEndTarget;
        public Vector3 v3EndPosition;
        /// <summary>
        /// Multiplied by Time.deltaTime to give the per-frame lerp and slerp factor. For example,
        /// speed 3 at 60 frames per second gives 0.05, so the camera covers 5% of the remaining gap
        /// each frame.
        /// </summary>
        public float fCameraSpeed;
        /// <summary>
        /// When true, the camera is offset from the end point instead of the start point; see
        /// MainCameraBatterViewLerpPosition.
        /// </summary>
        public bool bInverse;

        /// <summary>
        /// Lets a touch end the whole entrance early while this step is the current one.
        /// </summary>
        public bool bSkip;
    }
    /// <summary>
    /// Camera steps keyed by the camera index attribute, walked through by index while the
    /// boss-appear state runs.
    /// </summary>
    Dictionary<int, stBossApperTable> m_dicBossApperTable = new Dictionary<int, stBossApperTable>();

    /// <summary>
    /// Walks the root's direct children. Elements named "boss_scene" and "camera" have their own
    /// children turned into stBossApper and stBossApperTable records, and other names are ignored.
    /// Unknown attribute names are ignored. Floats parse with the invariant culture, so "1.5" reads
    /// the same on every device locale. Malformed numbers make int.Parse, float.Parse or byte.Parse
    /// throw, which stops the load.
    /// </summary>
    void LoadBossApperTable(XElement Xmldoc)
    {
        var xmlElemets = Xmldoc.Elements();
        foreach (var xmlElemet in xmlElemets)
        {
            switch (xmlElemet.Name.ToString())
            {
                case "boss_scene":
                    {
                        var xmlBossApper = xmlElemet.Elements();
                        foreach (XElement bossApper in xmlBossApper)
                        {
                            // A fresh struct per element, so any attribute left out keeps its
                            // default (0, null or false). An element without an index is stored
                            // under key 0.
                            stBossApper stData = new stBossApper();
                            var xAttributeBossApper = bossApper.Attributes();
                            foreach (XAttribute argAttribute in xAttributeBossApper)
                            {
                                // Empty attribute values are skipped rather than parsed, because
                                // parsing "" would throw. The field keeps its default.
                                if (string.IsNullOrEmpty(argAttribute.Value))
                                    continue;

                                switch (argAttribute.Name.ToString())
                                {
                                    case "index":
                                        stData.iIndex = int.Parse(argAttribute.Value);
                                        break;
                                    case "name":
                                        stData.strName = argAttribute.Value;
                                        break;
                                    case "delayTime":
                                        stData.fDelayTime = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "startTable":
                                        stData.iStartTable = int.Parse(argAttribute.Value);
                                        break;
                                    case "endTable":
                                        stData.iEndTable = int.Parse(argAttribute.Value);
                                        break;
                                    case "고정위치":
                                        // Flag attributes go through byte.Parse, so "1" means
                                        // true, any other value from 0 to 255 means false, and
                                        // values outside that range throw.
                                        stData.bCharacterPos = byte.Parse(argAttribute.Value) == 1;
                                        break;
                                    case "comment_code":
                                        stData.iCommentCode = int.Parse(argAttribute.Value);
                                        break;
                                }
                            }

                            // On a duplicate index, the first record read is kept and later ones
                            // are only logged.
                            if (!m_dicBossApper.ContainsKey(stData.iIndex))
                            {
                                m_dicBossApper.Add(stData.iIndex, stData);
                            }
                            else
                            {
                                CDefine.DebugLog("m_dicBossApper 중복키:" + stData.iIndex);
                            }
                        }
                    }
                    break;

                case "camera":
                    {
                        var xmlCamera = xmlElemet.Elements();
                        foreach (XElement camera in xmlCamera)
                        {
                            stBossApperTable stData = new stBossApperTable();
                            var xAttributeBossApper = camera.Attributes();
                            foreach (XAttribute argAttribute in xAttributeBossApper)
                            {
                                if (string.IsNullOrEmpty(argAttribute.Value))
                                    continue;

                                switch (argAttribute.Name.ToString())
                                {
                                    case "index":
                                        stData.iIndex = int.Parse(argAttribute.Value);
                                        break;
                                    case "duration":
                                        stData.fDuration = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "userMotion":
                                        stData.iUserMotion = int.Parse(argAttribute.Value);
                                        break;
                                    case "bossMotion":
                                        stData.iBossMotion = int.Parse(argAttribute.Value);
                                        break;
                                    case "distance":
                                        stData.fCameraDistance = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "startTarget":
                                        stData.strStartTarget = argAttribute.Value;
                                        break;
                                    case "startX":
                                        stData.v3StartPosition.x = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "startY":
                                        stData.v3StartPosition.y = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "startZ":
                                        stData.v3StartPosition.z = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "endTarget":
                                        stData.strEndTarget = argAttribute.Value;
                                        break;
                                    case "endX":
                                        stData.v3EndPosition.x = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "endY":
                                        stData.v3EndPosition.y = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "endZ":
                                        stData.v3EndPosition.z = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "cameraSpeed":
                                        stData.fCameraSpeed = float.Parse(argAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "inverse":
                                        stData.bInverse = byte.Parse(argAttribute.Value) == 1;
                                        break;
                                    case "skip":
                                        stData.bSkip = byte.Parse(argAttribute.Value) == 1;
                                        break;
                                }
                            }

                            // Same first-wins rule as for scenes: a repeated camera index is
                            // logged and dropped.
                            if (!m_dicBossApperTable.ContainsKey(stData.iIndex))
                            {
                                m_dicBossApperTable.Add(stData.iIndex, stData);
                            }
                            else
                            {
                                CDefine.DebugLog("m_dicBossApperTable 중복키:" + stData.iIndex);
                            }
                        }
                    }
                    break;
            }
        }

        // Empties the parsed tree once its data has been copied into the two dictionaries.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public override void Update()
    {
    }

    /// <summary>
    /// Per-frame camera step. It first lets every living user-type Sparta unit run its rush skill,
    /// then either plays the replay or runs UpdateEventState. The skill loop comes first, so the
    /// skill's work for the frame is done before the camera is placed.
    /// </summary>
    public void LateUpdate()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
        {
            CUnit pUnit = pUnitManager.lstUnit[i];
            if (pUnit == null)
                continue;

            if (pUnit.eUnitType != CUnit.e_UnitType.user)
                continue;

            if (pUnit.sCharacterInfo.eCharacter != stCharacterInfo.e_Character.sparta)
                continue;

            var skill = pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.sparta1);
            if (skill != null)
            {
                // The cast assumes the sparta1 skill object is a CPlayerSkill_Sparta1_Rush; any
                // other type throws InvalidCastException.
                CPlayerSkill_Sparta1_Rush pSpartaSkill = (CPlayerSkill_Sparta1_Rush)skill;
                pSpartaSkill.Run();
            }
        }
        if (m_bReplay)
        {
            pSoldierCamera.Replay();
        }
        else
        {
            UpdateEventState();
        }
    }

    /// <summary>
    /// Clears pSoldierCamera's replay data before switching the flag, so both entering and leaving
    /// replay start from an empty replay state.
    /// </summary>
    public void SetReplay(bool bReplay)
    {
        pSoldierCamera.ClearReplay();
        m_bReplay = bReplay;
    }

    bool m_bReplay = false;

    /// <summary>
    /// Runs the event state machine and then the shared camera tail. BOSS_APPEAR plays the
    /// entrance, and PLAYING calls CreateBossAppear. The tail may return early on map 20117 after a
    /// replay; otherwise it restores hidden UI once, updates pSoldierCamera, and applies any
    /// running shake.
    /// </summary>
    void UpdateEventState()
    {
        // While a state change is pending (EventState differs from NextEventState), the whole
        // method returns. That frame gets no pSoldierCamera update and no shake step either.
        if (CSingleton<CState>.Instance.EventState != CSingleton<CState>.Instance.NextEventState)
            return;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR:
                {
                    // A start time of 0 marks the first frame of a scene. SelectBossApeear sets it
                    // to 0, and this block replaces it with the current time so the setup runs
                    // once.
                    if (m_fStartTimeBossAppear == 0.0f)
                    {
                        m_fStartTimeBossAppear = Time.time;
                        CUnit pUserUnit = pUnitManager.GetUserUnit();
                        CUnit bossUnit = pUnitManager.GetUnit(m_iBossIndex);

                        // If the boss is gone, dead or in its death event, the scene is abandoned
                        // and the state is sent back to playing. The break leaves the switch, so
                        // the camera tail below still runs this frame.
                        if (bossUnit == null || bossUnit.pUnitInfo.bDied || bossUnit.pUnitInfo.bDieEvent)
                        {
                            CDefine.DebugLog("!!!!보스어퍼즈 오류 m_iBossIndex:" + m_iBossIndex);
                            CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
                            break;
                        }

                        bossUnit.Idle();

                        // Zeroing the last replay pose keeps the replay check near the end of this
                        // method from returning early during the scene.
                        pSoldierCamera.v3LastReplayCamPosition = Vector3.zero;
                        pSoldierCamera.qLastReplayCamRotation = Quaternion.identity;
                        // Hides every gameplay UI element and turns the three boss HP bars back
                        // on. Setting m_bHideAllBossAppear arms the single ActiveAll call in the
                        // tail.
                        pUIManager.pGamePlayUI.HideAll();
                        pUIManager.pGamePlayUI.ActiveUI("play_bossHP(Clone)boss", true, true);
                        pUIManager.pGamePlayUI.ActiveUI("play_hellgatebossHP(Clone)boss", true, true);
                        pUIManager.pGamePlayUI.ActiveUI("play_guildraidbossHP(Clone)boss", true, true);
                        m_bHideAllBossAppear = true;

                        // With a fixed position, the user's position is saved, and the user is
                        // placed at a set point, turned toward the boss and has its UI position
                        // cleared. A nonzero m_v3UserBossApearPrevPosition later tells the end and
                        // skip code that the user was moved. Without a fixed position, every unit
                        // sharing the user's visual index is hidden with triggers instead.
                        if (m_sBossApper.bCharacterPos)
                        {
                            m_v3UserBossApearPrevPosition = pUserUnit.pMove.vPosition;
                            // The chained assignment writes the same point to both the visual
                            // transform and the movement state, so the two stay in step.
                            pUserUnit.pVisual.pTransform.position = pUserUnit.pMove.vPosition = new Vector3(0, 1.023399f, 13.68855f);
                            pUserUnit.SetTargetRotation(pUserUnit.pMove.vPosition, bossUnit.pMove.vPosition);
                            pUserUnit.pMove.v2UIPosition = Vector2.zero;
                        }
                        else
                        {
                            CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                            for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                            {
                                CUnit pUnit = pUnitManager.lstUnit[i];
                                if (pUnit == null)
                                    continue;

                                if (pUnit.sVisualIndex != pUserUnit.sVisualIndex)
                                    continue;

                                // Disables renderers with a 5-second trigger, disables particles,
                                // and fades the skinned mesh "_Color" alpha out. The end-of-scene
                                // code removes pending CTriggerRendererEnable triggers before
                                // scheduling re-enables.
                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 5.0f, pUnit.sVisualIndex, false));
                                pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time, 0.0f, pUnit.sVisualIndex, false));
                                pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 0.0f, pUnit.sVisualIndex, "_Color"));
                            }
                        }

                        // The boss faces the user. When the user is hidden rather than moved, the
                        // boss also gets a random extra yaw. Random.Range with ints excludes the
                        // maximum, so the offset is -30 to 29 degrees.
                        bossUnit.SetTargetRotation(bossUnit.pMove.vPosition, pUserUnit.pMove.vPosition);
                        if (!m_sBossApper.bCharacterPos)
                        {
                            bossUnit.pVisual.pTransform.Rotate(new Vector3(0, UnityEngine.Random.Range(-30, 30), 0));
                        }
                    }

                    // Steps are looked up by m_iProgressBossAppear. When that key has no entry,
                    // nothing in this block runs this frame, including the skip check.
                    if (m_dicBossApperTable.ContainsKey(m_iProgressBossAppear))
                    {
                        stBossApperTable stApear = m_dicBossApperTable[m_iProgressBossAppear];
                        // The step is active until its duration elapses. After that, the else
                        // branch below moves progress to the next index.
                        if (Time.time < m_fStartTimeBossAppear + stApear.fDuration)
                        {

                            string strStartTarget = "user";
                            string strEndTarget = "user";
                            if (!string.IsNullOrEmpty(stApear.strStartTarget))
                            {
                                strStartTarget = stApear.strStartTarget;
                            }
                            if (!string.IsNullOrEmpty(stApear.strEndTarget))
                            {
                                strEndTarget = stApear.strEndTarget;
                            }

                            // Both units default to the user, and the switches below only change
                            // them for "boss". A missing boss unit would make the position reads
                            // below throw.
                            CUnit pStartUnit = pUnitManager.GetUserUnit();
                            CUnit pEndUnit = pUnitManager.GetUserUnit();
                            switch (strStartTarget)
                            {
                                case "user":
                                    pStartUnit = pUnitManager.GetUserUnit();
                                    break;
                                case "boss":
                                    pStartUnit = pUnitManager.GetUnit(m_iBossIndex);
                                    break;
                            }
                            switch (strEndTarget)
                            {
                                case "user":
                                    pEndUnit = pUnitManager.GetUserUnit();
                                    break;
                                case "boss":
                                    pEndUnit = pUnitManager.GetUnit(m_iBossIndex);
                                    break;
                            }

                            // Places the main camera for this step. The start and end points are
                            // the unit positions plus the step offsets. The lerp and slerp factor
                            // is deltaTime times fCameraSpeed, and there is no extra interval.
                            MainCameraBatterViewLerpPosition(stApear.fCameraDistance,
                                pStartUnit.pMove.vPosition + stApear.v3StartPosition,
                                pEndUnit.pMove.vPosition + stApear.v3EndPosition,
                                Time.deltaTime * stApear.fCameraSpeed,
                                Vector3.zero, stApear.bInverse);


                            // Motions, sounds and the end check run only on the first active frame
                            // of each step. The flag is cleared again when progress advances or a
                            // new scene is selected.
                            if (!m_bMotionBossAppear)
                            {
                                m_bMotionBossAppear = true;
                                // The user motion is skipped for -1 or a dead user. A crow user
                                // also gets anim sub-state 1.0. The motion sound is picked by the
                                // card's iAniNo and the motion code cast to
                                // CAnimatorController.e_State.
                                if (stApear.iUserMotion != -1 && !pUnitManager.GetUserUnit().pUnitInfo.bDied)
                                {
                                    pUnitManager.GetUserUnit().SetAnimState(stApear.iUserMotion);
                                    if (pUnitManager.GetUserUnit().sCharacterInfo.eCharacter == stCharacterInfo.e_Character.crow)
                                    {
                                        pUnitManager.GetUserUnit().SetAnimSubState(1.0f);
                                    }
                                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                    pSoundManager.PlayMotionSoundAtState(pUnitManager.GetUserUnit().sCardInfo.iAniNo, (CAnimatorController.e_State)stApear.iUserMotion, false);
                                }
                                if (stApear.iBossMotion != -1)
                                {
                                    if (stApear.iBossMotion == 0)
                                    {
                                        pUnitManager.GetUnit(m_iBossIndex).Idle(false);
                                    }
                                    else if (stApear.iBossMotion == 1 || stApear.iBossMotion == 2)
                                    {
                                        pUnitManager.GetUnit(m_iBossIndex).Walk(false);
                                    }
                                    else
                                    {
                                        pUnitManager.GetUnit(m_iBossIndex).SetAnimState(stApear.iBossMotion);
                                    }
                                    CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
                                    pSoundManager.PlayMotionSoundAtState(pUnitManager.GetUnit(m_iBossIndex).sCardInfo.iAniNo, (CAnimatorController.e_State)stApear.iBossMotion, false);
                                }

                                // Reaching the end index requests the switch to playing and passes
                                // this step's duration to AddEventStateChangeTime. The restore
                                // work below is scheduled at Time.time plus that same duration.
                                if (m_sBossApper.iEndTable <= m_iProgressBossAppear)
                                {
                                    CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
                                    CSingleton<CState>.Instance.AddEventStateChangeTime(stApear.fDuration);
                                    if (!m_bBossComment)
                                    {
                                        m_bBossComment = true;
                                    }
                                    // The user was moved, so a CTriggerPosition returns it to the
                                    // saved spot once the step's duration has passed. The saved
                                    // position is zeroed so the skip path cannot restore it again.
                                    // Living units sharing the user's visual index get their
                                    // sub-state reset.
                                    if (m_v3UserBossApearPrevPosition != Vector3.zero)
                                    {
                                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                                        pTriggerManager.CreateTrigger(new CTriggerPosition(Time.time + stApear.fDuration, 0.0f, pUnitManager.GetUserUnit().iIndex, m_v3UserBossApearPrevPosition));
                                        m_v3UserBossApearPrevPosition = Vector3.zero;
                                        for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                                        {
                                            CUnit pUnit = pUnitManager.lstUnit[i];
                                            if (pUnit == null)
                                                continue;

                                            if (pUnit.sVisualIndex != pUnitManager.GetUserUnit().sVisualIndex)
                                                continue;

                                            if (pUnit.pUnitInfo.bDied)
                                                continue;

                                            pUnit.SetAnimSubState(0.0f);
                                        }
                                    }
                                    else
                                    {
                                        // The user was hidden, so each living unit with card index
                                        // 0 gets its sub-state reset and delayed triggers that
                                        // turn renderers and particles back on, restore shaders
                                        // and fade alpha in. Pending renderer-enable triggers,
                                        // including the 5-second hide, are removed first so they
                                        // cannot undo the re-enable.
                                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

                                        for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                                        {
                                            CUnit pUnit = pUnitManager.lstUnit[i];
                                            if (pUnit == null)
                                                continue;

                                            if (pUnit.sCardInfo.iIndex != 0)
                                                continue;

                                            if (pUnit.pUnitInfo.bDied)
                                                continue;

                                            pUnit.SetAnimSubState(0.0f);
                                            pTriggerManager.RemoveTrigger(pUnit.sVisualIndex, typeof(CTriggerRendererEnable));
                                            pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + stApear.fDuration, 0.0f, pUnit.sVisualIndex, true));
                                            pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time + stApear.fDuration, 0.0f, pUnit.sVisualIndex, true));
                                            pTriggerManager.CreateTrigger(new CTriggerRestoreShader(Time.time + stApear.fDuration, 0.0f, pUnit.sVisualIndex));
                                            pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeIn(Time.time + stApear.fDuration, 0.0f, pUnit.sVisualIndex, "_Color"));
                                            // After the restore, huma has its "sword" and "weapon"
                                            // renderers and slimemong its "sword02" renderer
                                            // turned off again, using triggers with the same fire
                                            // time.
                                            if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                            {
                                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + stApear.fDuration, 0.0f, pUnit.sVisualIndex, false, "sword"));
                                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + stApear.fDuration, 0.0f, pUnit.sVisualIndex, false, "weapon"));
                                            }
                                            if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
                                            {
                                                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + stApear.fDuration, 0.0f, pUnit.sVisualIndex, false, "sword02"));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Starts the next step. The timer restarts, the motion flag is
                            // re-armed, and the index rises by one. For example, step 3 with
                            // duration 2 started at t=10 hands over to step 4 on the first frame
                            // at or after t=12. That frame does not move the camera.
                            m_fStartTimeBossAppear = Time.time;
                            m_bMotionBossAppear = false;
                            m_iProgressBossAppear += 1;
                        }

                        // Checked every frame while a step exists, even on an advancing frame. A
                        // skip ends the scene at once: the state change time is 0, and restores
                        // happen now instead of after a duration.
                        if (stApear.bSkip && CSingleton<CInput>.Instance.Touch)
                        {
                            CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_PLAYING);
                            CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f);
                            if (m_v3UserBossApearPrevPosition != Vector3.zero)
                            {
                                // Unlike the normal end, a moved user is put back directly here,
                                // not through a delayed trigger. The sub-state reset uses card
                                // index 0 units rather than the user's visual index.
                                pUnitManager.GetUserUnit().pVisual.pTransform.position = pUnitManager.GetUserUnit().pMove.vPosition = m_v3UserBossApearPrevPosition;
                                m_v3UserBossApearPrevPosition = Vector3.zero;
                                for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                                {
                                    CUnit pUnit = pUnitManager.lstUnit[i];
                                    if (pUnit == null)
                                        continue;

                                    if (pUnit.sCardInfo.iIndex != 0)
                                        continue;

                                    if (pUnit.pUnitInfo.bDied)
                                        continue;

                                    pUnit.SetAnimSubState(0.0f);
                                }
                            }
                            else
                            {
                                CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                                for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                                {
                                    CUnit pUnit = pUnitManager.lstUnit[i];
                                    if (pUnit == null)
                                        continue;

                                    if (pUnit.sCardInfo.iIndex != 0)
                                        continue;

                                    if (pUnit.pUnitInfo.bDied)
                                        continue;

                                    pUnit.SetAnimSubState(0.0f);
                                    // Same restore as at the normal end, but every trigger fires
                                    // at the current time. The huma and slimemong weapon renderers
                                    // are turned off again right away.
                                    pTriggerManager.RemoveTrigger(pUnit.sVisualIndex, typeof(CTriggerRendererEnable));
                                    pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, true));
                                    pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time, 0.0f, pUnit.sVisualIndex, true));
                                    pTriggerManager.CreateTrigger(new CTriggerRestoreShader(Time.time, 0.0f, pUnit.sVisualIndex));
                                    if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma)
                                    {
                                        pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, false, "sword"));
                                        pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, false, "weapon"));
                                    }
                                    if (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.slimemong)
                                    {
                                        pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time, 0.0f, pUnit.sVisualIndex, false, "sword02"));
                                    }
                                }

                                // Only the hidden-user skip path clears the event control's
                                // pending comment list.
                                CEventControl pControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
                                pControl.ClearMessageProcessCommentList();
                            }
                        }
                    }
                }
                break;
            case CState.E_EVENT_STATES.ESTATE_PLAYING:
                {
                    CreateBossAppear();
                }
                break;
        }

        // After a replay has left a camera pose, map index 20117 stops the method here. The UI
        // restore, pSoldierCamera update and shake are all skipped.
        if (pSoldierCamera.v3LastReplayCamPosition != Vector3.zero)
        {
            CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            if (mapManager.sMapInfo.iIndex == 20117)
            {
                return;
            }
        }

        // Calls ActiveAll at most once per scene. SelectBossApeear clears both flags, the
        // boss-appear setup sets the hide flag, and the active flag blocks repeats.
        if (m_bHideAllBossAppear && !m_bActiveAllBossAppear)
        {
            pUIManager.pGamePlayUI.ActiveAll();
            m_bActiveAllBossAppear = true;
        }

        // pSoldierCamera places the camera first, then any shake offset is applied on top. Up-down
        // takes priority, so a left-right shake only runs when no up-down shake is active.
        if (m_bUpDown)
        {
            pSoldierCamera.LateUpdate();
            UpDownShake();
        }
        else if (m_bLeftRight)
        {
            pSoldierCamera.LateUpdate();
            LeftRightShake();
        }
        else
        {
            pSoldierCamera.LateUpdate();
        }
    }

    /// <summary>
    /// m_fSkillProjectEndTime holds the Time.time at which skill projection should end, with 0
    /// meaning none pending.
    /// </summary>
    bool m_bSkillActive;
    float m_fSkillProjectEndTime;

    /// <summary>
    /// Returns true while m_fSkillProjectEndTime is nonzero. In the normal view, a set
    /// m_bSkillActive is cleared and the end time is set one second ahead. When a projector exists,
    /// its GameObject is synced to m_bSkillActive, the aim UI is shown only while skill mode is
    /// off, and an end time that has passed is reset to 0.
    /// </summary>
    bool IsSkillProjector()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (pUnitManager == null)
            return false;

        bool bResult = false;

        switch (m_ePlayingCameraView)
        {
            case e_PlayingCameraView.normal:
                bResult = false;

                if (m_bSkillActive)
                {
                    m_bSkillActive = false;
                    m_fSkillProjectEndTime = Time.time + 1.0f;
                }
                break;
            case e_PlayingCameraView.attackReady:
            case e_PlayingCameraView.AttackIdle:
            case e_PlayingCameraView.attackShoot:
                break;
        }

        if (m_pSkillProjector != null)
        {
            if (m_pSkillProjector.gameObject.activeInHierarchy != m_bSkillActive)
                m_pSkillProjector.gameObject.SetActive(m_bSkillActive);

            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            pUIManager.pGamePlayUI.ActiveUI("aim_point", !m_bSkillActive);
            pUIManager.pGamePlayUI.ActiveUI("aim_round", !m_bSkillActive);

            if (m_fSkillProjectEndTime != 0.0f && m_fSkillProjectEndTime < Time.time)
            {
                m_fSkillProjectEndTime = 0.0f;
            }
        }

        return bResult || (m_fSkillProjectEndTime != 0.0f);
    }

    /// <summary>
    /// Snaps the main camera to a point fDistance from an anchor in the XZ plane, at v3Position's
    /// height. The anchor is v3Position, or v3TargetPosition when inverted, and the direction comes
    /// from 360 minus CDefine.CalDegree of the two points. Rotation then slerps toward the target
    /// by fSlerp. An angle of 0 puts the camera at anchor.x + fDistance; an angle of 90 puts it at
    /// anchor.z − fDistance. CDefine.fTemp and v3Temp are shared scratch values, valid only during
    /// the call.
    /// </summary>
    void MainCameraBatterView(float fDistance, Vector3 v3Position, Vector3 v3TargetPosition, float fSlerp, Vector3 v3Interval, bool bInverse = false)
    {
        CDefine.fTemp = 360 - CDefine.CalDegree(v3Position.x, v3Position.z, v3TargetPosition.x, v3TargetPosition.z);
        CDefine.v3Temp = Vector3.zero;
        if (bInverse)
        {
            CDefine.v3Temp.x = (fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad)) + v3TargetPosition.x;
            CDefine.v3Temp.z = (-fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad)) + v3TargetPosition.z;
        }
        else
        {
            CDefine.v3Temp.x = (fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad)) + v3Position.x;
            CDefine.v3Temp.z = (-fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad)) + v3Position.z;
        }
        CDefine.v3Temp.y = v3Position.y;
        CameraPosition(CCameraManager.E_CAMERA.CAMERA_MAIN, CDefine.v3Temp + v3Interval);
        CameraLookRotation(CCameraManager.E_CAMERA.CAMERA_MAIN, v3TargetPosition, fSlerp);
    }
    /// <summary>
    /// Same placement as MainCameraBatterView, but the position is also lerped by fSlerp instead of
    /// set. Called once per frame, the camera eases toward the point instead of jumping.
    /// </summary>
    void MainCameraBatterViewLerpPosition(float fDistance, Vector3 v3Position, Vector3 v3TargetPosition, float fSlerp, Vector3 v3Interval, bool bInverse = false)
    {
        CDefine.fTemp = 360 - CDefine.CalDegree(v3Position.x, v3Position.z, v3TargetPosition.x, v3TargetPosition.z);
        CDefine.v3Temp = Vector3.zero;
        if (bInverse)
        {
            CDefine.v3Temp.x = (fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad)) + v3TargetPosition.x;
            CDefine.v3Temp.z = (-fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad)) + v3TargetPosition.z;
        }
        else
        {
            CDefine.v3Temp.x = (fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad)) + v3Position.x;
            CDefine.v3Temp.z = (-fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad)) + v3Position.z;
        }
        CDefine.v3Temp.y = v3Position.y;
        CameraLerpPosition(CCameraManager.E_CAMERA.CAMERA_MAIN, CDefine.v3Temp + v3Interval, fSlerp);
        CameraLookRotation(CCameraManager.E_CAMERA.CAMERA_MAIN, v3TargetPosition, fSlerp);
    }

    /// <summary>
    /// Height variant: the camera sits fYBuffer above v3Position. The look target's y is raised to
    /// at least 1.5, and there is no inverse option. The look direction is taken from the computed
    /// point without v3Interval, not from the camera's current position.
    /// </summary>
    void MainCameraBatterView(float fDistance, Vector3 v3Position, Vector3 v3TargetPosition, float fSlerp, Vector3 v3Interval, float fYBuffer)
    {
        if (v3TargetPosition.y <= 1.5f)
        {
            v3TargetPosition.y = 1.5f;
        }

        CDefine.fTemp = 360 - CDefine.CalDegree(v3Position.x, v3Position.z, v3TargetPosition.x, v3TargetPosition.z);
        CDefine.v3Temp = Vector3.zero;
        CDefine.v3Temp.x = (((fDistance * Mathf.Cos(CDefine.fTemp * Mathf.Deg2Rad)) + v3Position.x));
        CDefine.v3Temp.z = (((-fDistance * Mathf.Sin(CDefine.fTemp * Mathf.Deg2Rad)) + v3Position.z));
        CDefine.v3Temp.y = v3Position.y + fYBuffer;
        CameraPosition(CCameraManager.E_CAMERA.CAMERA_MAIN, CDefine.v3Temp + v3Interval);
        CameraLookRotation(CCameraManager.E_CAMERA.CAMERA_MAIN, v3TargetPosition, CDefine.v3Temp, fSlerp);
    }

    /// <summary>
    /// Resets the main camera to its saved defaults, then sets the given absolute position and
    /// Euler rotation.
    /// </summary>
    public void MainCameraBatterView(Vector3 v3Position, Vector3 v3Rotation)
    {
        ResetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
        CameraPosition(CCameraManager.E_CAMERA.CAMERA_MAIN, v3Position);
        CameraRotation(CCameraManager.E_CAMERA.CAMERA_MAIN, v3Rotation);
    }

    /// <summary>
    /// Cameras and transforms filled by SetCamera. Every positioning helper reads the transform
    /// fields, and GetCamera returns the camera fields.
    /// </summary>
    Camera m_camMain = null;
    Camera m_camSub = null;
    Camera m_camUI = null;
    Transform m_transMain = null;
    Transform m_transSub = null;
    Transform m_transUI = null;

    /// <summary>
    /// Main camera lens values captured in SetCamera, which SetDefaultFov writes back.
    /// </summary>
    float m_fMainCameraFov = 0.0f;
    float m_fMainCameraNear = 0.0f;
    float m_fMainCameraFar = 0.0f;

    float m_fUpDownDecayTime = 0.0f;
    float m_fLeftRightDecayTime = 0.0f;
    /// <summary>
    /// One start time shared by both shakes, so starting either shake restarts the clock the other
    /// one measures from.
    /// </summary>
    float m_fStartTime = 0.0f;
    /// <summary>
    /// Phase offset added inside the sine of both shakes.
    /// </summary>
    float m_fPhase = 0.0f;
    bool m_bUpDown = false;
    bool m_bLeftRight = false;

    Vector3 m_v3PrevPosition;
    Vector3 m_v3PrevTargetPosition;
    Vector3 m_v3BlendPosition;
    Vector3 m_v3BlendTargetPosition;
    ushort m_usPrevCamIdx;
    Vector3 m_v3OverFencePosition;

    /// <summary>
    /// A null main or sub argument leaves that camera's earlier cache and defaults in place. The UI
    /// camera field is always overwritten, even with null, while m_transUI changes only when a UI
    /// camera is given.
    /// </summary>
    public void SetCamera(Camera main, Camera sub, Camera ui)
    {
        if (main != null)
        {
            m_camMain = main;
            m_transMain = m_camMain.transform;
            m_v3MainCameraPosition = m_transMain.position;
            m_qMainCameraAngle = m_transMain.rotation;
            m_fMainCameraNear = m_camMain.nearClipPlane;
            m_fMainCameraFar = m_camMain.farClipPlane;
            m_fMainCameraFov = m_camMain.fieldOfView;
        }
        if (sub != null)
        {
            m_camSub = sub;
            m_transSub = m_camSub.transform;
            m_v3SubCameraPosition = m_transSub.position;
            m_qSubCameraAngle = m_transSub.rotation;
        }
        m_camUI = ui;
        if (ui != null)
        {
            m_transUI = ui.transform;
        }
    }

    /// <summary>
    /// Restores the saved default position and rotation for the main or sub camera. The UI camera
    /// is not handled.
    /// </summary>
    public void ResetCamera(CCameraManager.E_CAMERA eCamera)
    {
        switch (eCamera)
        {
            case CCameraManager.E_CAMERA.CAMERA_MAIN:
                {
                    m_transMain.position = m_v3MainCameraPosition;
                    m_transMain.rotation = m_qMainCameraAngle;
                }
                break;
            case CCameraManager.E_CAMERA.CAMERA_SUB:
                {
                    m_transSub.position = m_v3SubCameraPosition;
                    m_transSub.rotation = m_qSubCameraAngle;
                }
                break;
        }
    }

    /// <summary>
    /// Moves the camera a fraction fSlerp of the way to the target; Vector3.Lerp clamps that
    /// fraction to 0..1. From (0,0,0) toward (10,0,0) with 0.1, it lands at (1,0,0). Repeated each
    /// frame, it eases in.
    /// </summary>
    public void CameraLerpPosition(CCameraManager.E_CAMERA eCamera, Vector3 v3Position, float fSlerp)
    {
        GetCameraTrans(eCamera).position = Vector3.Lerp(GetCameraTrans(eCamera).position, v3Position, fSlerp);
    }

    /// <summary>
    /// Lerps Euler angles component by component. Unity reports them in 0..360, so going from 350
    /// to 10 sweeps through 180 instead of turning 20 degrees.
    /// </summary>
    public void CameraLerpRotation(CCameraManager.E_CAMERA eCamera, Vector3 v3Rotation, float fSlerp)
    {
        GetCameraTrans(eCamera).eulerAngles = Vector3.Lerp(GetCameraTrans(eCamera).eulerAngles, v3Rotation, fSlerp);
    }

    public void CameraPosition(CCameraManager.E_CAMERA eCamera, Vector3 v3Position)
    {
        GetCameraTrans(eCamera).position = v3Position;
    }

    /// <summary>
    /// Sets absolute Euler angles on the main or sub camera; CAMERA_UI is ignored.
    /// </summary>
    public void CameraRotation(CCameraManager.E_CAMERA eCamera, Vector3 v3Rotation)
    {
        switch (eCamera)
        {
            case CCameraManager.E_CAMERA.CAMERA_MAIN:
                {
                    m_transMain.eulerAngles = v3Rotation;
                }
                break;
            case CCameraManager.E_CAMERA.CAMERA_SUB:
                {
                    m_transSub.eulerAngles = v3Rotation;
                }
                break;
        }
    }

    /// <summary>
    /// Uses the camera's current position as the eye point.
    /// </summary>
    public void CameraLookRotation(CCameraManager.E_CAMERA eCamera, Vector3 v3TargetPosition, float fSlerp)
    {
        CameraLookRotation(eCamera, v3TargetPosition, GetCameraTrans(eCamera).position, fSlerp);
    }

    /// <summary>
    /// Slerps the camera's rotation toward one that faces v3TargetPosition from v3Position. The
    /// factor is clamped, so 1 faces the target at once and 0 changes nothing.
    /// </summary>
    public void CameraLookRotation(CCameraManager.E_CAMERA eCamera, Vector3 v3TargetPosition, Vector3 v3Position, float fSlerp)
    {
        Quaternion look = Quaternion.LookRotation(v3TargetPosition - v3Position);
        GetCameraTrans(eCamera).rotation = Quaternion.Slerp(GetCameraTrans(eCamera).rotation, look, fSlerp);
    }

    /// <summary>
    /// Orbits the camera around a vertical axis through v3TargetPosition by fDegree. Both its
    /// position and rotation change.
    /// </summary>
    public void CameraRotateAround(CCameraManager.E_CAMERA eCamera, Vector3 v3TargetPosition, float fDegree)
    {
        GetCameraTrans(eCamera).RotateAround(v3TargetPosition, Vector3.up, fDegree);
    }

    public Camera GetCamera(CCameraManager.E_CAMERA eCamera)
    {
        switch (eCamera)
        { 
            case CCameraManager.E_CAMERA.CAMERA_MAIN:
                {
                    return m_camMain;
                }
            case CCameraManager.E_CAMERA.CAMERA_SUB:
                {
                    return m_camSub;
                }
        }

        return m_camUI;
    }

    public Transform GetCameraTrans(CCameraManager.E_CAMERA eCamera)
    {
        switch (eCamera)
        {
            case CCameraManager.E_CAMERA.CAMERA_MAIN:
                {
                    return m_transMain;
                }
            case CCameraManager.E_CAMERA.CAMERA_SUB:
                {
                    return m_transSub;
                }
        }

        return m_transUI;
    }

    /// <summary>
    /// Switches the whole GameObject of the chosen camera, not only the Camera component.
    /// </summary>
    public void CameraOn(CCameraManager.E_CAMERA eCamera, bool bOn)
    {
        GetCamera(eCamera).gameObject.gameObject.SetActive(bOn);
    }

    /// <summary>
    /// Starts an up-down shake lasting fTime. Because UpDownShake measures Time.fixedTime minus
    /// this Time.time, the stored duration is corrected by their difference. For example, fTime
    /// 0.5, Time.time 10.02 and fixedTime 10.00 store 0.48, and the shake stops once fixedTime
    /// reaches 10.50. Calling it again restarts the shake.
    /// </summary>
    public void StartUpDownShake(float fTime)
    {
        m_fStartTime = Time.time;
        m_fUpDownDecayTime = fTime + Time.fixedTime - m_fStartTime;
        m_bUpDown = true;
    }

    /// <summary>
    /// Left-right counterpart of StartUpDownShake, with the same duration correction. It only runs
    /// while no up-down shake is active.
    /// </summary>
    public void StartLeftRightShake(float fTime)
    {
        m_fStartTime = Time.time;
        m_fLeftRightDecayTime = fTime + Time.fixedTime - m_fStartTime;
        m_bLeftRight = true;
    }

    /// <summary>
    /// Amplitude and frequency persist and apply to every later shake of either kind.
    /// </summary>
    public void SetShakeOption(float fAmp, float fFreq)
    {
        m_fAmp = fAmp;
        m_fFreq = fFreq;
    }

    public void SetDefaultFov()
    {
        GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).fieldOfView = m_fMainCameraFov;
        GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).nearClipPlane = m_fMainCameraNear;
        GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).farClipPlane = m_fMainCameraFar;
    }

    /// <summary>
    /// Modes 0 and 1 set mirrored close-up views (opposite x and yaw) with a narrow field of view
    /// on Camera.main. Mode 2 restores the saved default pose and lens. Any other mode does
    /// nothing.
    /// </summary>
    public void TestCameraController(int nMode)
    {
        switch (nMode)
        {
            case 0:
                {
                    Camera.main.fieldOfView = 8.2f;
                    GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).position = new Vector3(-2.12f, 2.59f, -35.5f);
                    GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).eulerAngles = new Vector3(3.78f, 4.64f, 0.0f);
                }
                break;
            case 1:
                {
                    Camera.main.fieldOfView = 8.2f;
                    GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).position = new Vector3(2.12f, 2.59f, -35.5f);
                    GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).eulerAngles = new Vector3(3.78f, -4.64f, 0.0f);
                }
                break;
            case 2:
                {
                    ResetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
                    SetDefaultFov();
                }
                break;
        }
    }

    /// <summary>
    /// Per frame: subtracts the previous offset from the main camera's local position, then adds a
    /// new y offset of sin(2π·t·freq + phase) · amp · (decay − t)/decay. With amp 0.1, freq 20 and
    /// decay 0.5, t = 0.0125 gives about 0.0975, and t = 0.25 gives 0 (the sine's zero at 5
    /// cycles). Once t reaches decay, the flag and offset are cleared.
    /// </summary>
    public void UpDownShake()
    {
        CDefine.fTemp = Time.fixedTime - m_fStartTime;

        if (CDefine.fTemp < m_fUpDownDecayTime)
        {
            CDefine.v3Temp = GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).localPosition;
            CDefine.v3Temp -= m_v3OffSet;
            m_v3OffSet.y = Mathf.Sin(Mathf.PI * 2.0f * (CDefine.fTemp * m_fFreq) + m_fPhase) *
                                        m_fAmp * (m_fUpDownDecayTime - CDefine.fTemp) / m_fUpDownDecayTime;
            CDefine.v3Temp += m_v3OffSet;
            GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).localPosition = CDefine.v3Temp;
        }
        else
        {
            m_bUpDown = false;
            m_v3OffSet = Vector3.zero;
        }
    }

    /// <summary>
    /// Same decaying sine as UpDownShake, applied to the x offset with m_fLeftRightDecayTime.
    /// </summary>
    public void LeftRightShake()
    {
        CDefine.fTemp = Time.fixedTime - m_fStartTime;

        if (CDefine.fTemp < m_fLeftRightDecayTime)
        {
            CDefine.v3Temp = GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).localPosition;
            CDefine.v3Temp -= m_v3OffSet;
            m_v3OffSet.x = Mathf.Sin(Mathf.PI * 2.0f * (CDefine.fTemp * m_fFreq) + m_fPhase) *
                                        m_fAmp * (m_fLeftRightDecayTime - CDefine.fTemp) / m_fLeftRightDecayTime;
            CDefine.v3Temp += m_v3OffSet;
            GetCameraTrans(CCameraManager.E_CAMERA.CAMERA_MAIN).localPosition = CDefine.v3Temp;
        }
        else
        {
            m_v3OffSet = Vector3.zero;
            m_bLeftRight = false;
        }
    }

    /// <summary>
    /// Looks up the Animation component on the main camera or its children on every call. One must
    /// exist, or the Play call throws.
    /// </summary>
    public void AnimationPlay(string strMotion)
    {
        Animation m_animCamera = m_camMain.gameObject.GetComponentInChildren<Animation>();
        m_animCamera.Play(strMotion);
    }

    public void AnimationStop(string strMotion)
    {
        Animation m_animCamera = m_camMain.gameObject.GetComponentInChildren<Animation>();
        m_animCamera.Stop(strMotion);
    }

    public bool AnimaitonIsPlaying(string strMotion)
    {
        Animation m_animCamera = m_camMain.gameObject.GetComponentInChildren<Animation>();
        return m_animCamera.IsPlaying(strMotion);
    }

    /// <summary>
    /// On the first call, caches how the screen's aspect differs from the design resolution. When
    /// the screen is wider, m_fWide is the extra design-space width; for example, a 1280x720 design
    /// on 2400x1080 gives 2400/1.5 − 1280 = 320, and a rate of 640·(1 − 0.45/0.5625) = 128. The
    /// world point is then projected and mapped so the result is centered on 0. Equal aspects leave
    /// both cached values at 0.
    /// </summary>
    public void Convert3Dto2D(Vector3 v3Source, ref Vector3 v3Result)
    {
        if (!m_bCalcScreenRate)
        {
            m_bCalcScreenRate = true;
            float fMock = CDefine.v2Resolution.y / CDefine.v2Resolution.x;
            float fPhone = (float)(Screen.height) / (float)(Screen.width);

            if (fMock < fPhone)
            {
                float fFillRate = fMock / fPhone;
                fFillRate = 1.0f - fFillRate;
                m_fCalcScreenRate = CDefine.v2ResolutionHalf.y * fFillRate;
            }
            else if (fMock > fPhone)
            {
                float fFillWide = fPhone / fMock;
                fFillWide = 1.0f - fFillWide;
                m_fCalcScreenRate = CDefine.v2ResolutionHalf.x * fFillWide;
                m_fWide = Screen.width / ((float)Screen.height / CDefine.v2Resolution.y) - CDefine.v2Resolution.x;
            }
        }

        CDefine.v3Temp = m_camMain.WorldToScreenPoint(v3Source);
        v3Result.x = (CDefine.v2Resolution.x + m_fWide) * CDefine.CalPercent(Screen.width, CDefine.v3Temp.x) - (CDefine.v2ResolutionHalf.x + m_fWide * 0.5f);
        v3Result.y = CDefine.v2Resolution.y * CDefine.CalPercent(Screen.height, CDefine.v3Temp.y) - CDefine.v2ResolutionHalf.y;
    }

    float m_fCalcScreenRate = 0.0f;
    float m_fWide = 0.0f;
    bool m_bCalcScreenRate = false;
    /// <summary>
    /// Forces the one-time aspect calculation through Convert3Dto2D using CDefine scratch vectors,
    /// discards the converted point, and returns the cached rate.
    /// </summary>
    public float GetCalcScreenRate()
    {
        if (!m_bCalcScreenRate)
        {
            Convert3Dto2D(CDefine.v3Temp, ref CDefine.v3Temp2);
        }
        return m_fCalcScreenRate;
    }

    /// <summary>
    /// The boss's runtime unit index, used with GetUnit. m_sBossApper holds the scene found by the
    /// boss's card index.
    /// </summary>
    int m_iBossIndex = 0;
    stBossApper m_sBossApper;
    /// <summary>
    /// Does nothing when the unit's card index has no scene, so the previous selection stays.
    /// Otherwise it resets progress to iStartTable and zeroes the start time, which triggers the
    /// first-frame setup. It also clears the UI, motion and comment flags.
    /// </summary>
    public void SelectBossApeear(CUnit pUnit)
    {
        if (m_dicBossApper.ContainsKey(pUnit.sCardInfo.iIndex))
        {
            m_iBossIndex = pUnit.iIndex;
            m_sBossApper = m_dicBossApper[pUnit.sCardInfo.iIndex];
            m_iProgressBossAppear = m_sBossApper.iStartTable;
            m_fStartTimeBossAppear = 0;
            m_bHideAllBossAppear = false;
            m_bActiveAllBossAppear = false;
            m_bMotionBossAppear = false;
            m_bBossComment = false;
        }
    }

    /// <summary>
    /// Returns a default struct with iIndex 0 when no scene matches. CreateBossAppear treats that
    /// iIndex of 0 as "no scene".
    /// </summary>
    public CCameraManager.stBossApper GetBossAppear(int iIndex)
    {
        if (m_dicBossApper.ContainsKey(iIndex))
        {
            return m_dicBossApper[iIndex];
        }
        return new CCameraManager.stBossApper();
    }

    e_PlayingCameraView m_ePlayingCameraView;
    public void SetPlayingCameraView(e_PlayingCameraView view)
    {
        m_ePlayingCameraView = view;
    }

    public e_PlayingCameraView GetPlayingCameraView()
    {
        return m_ePlayingCameraView;
    }
    
    public float fCameraViewStartTime
    {
        get { return m_fCameraViewStartTime; }
        set { m_fCameraViewStartTime = value; }
    }
    float m_fCameraViewStartTime = 0.0f;

    float m_fStartTimeBossAppear = 0.0f;
    bool m_bHideAllBossAppear = false;
    bool m_bActiveAllBossAppear = false;
    bool m_bMotionBossAppear = false;
    bool m_bBossComment = false;
    int m_iProgressBossAppear = 0;
    /// <summary>
    /// Adds without a duplicate check; CreateBossAppear checks GetBossAppearDone before calling
    /// this.
    /// </summary>
    public void AddBossAppearDone(int iIndex)
    {
        m_lstBossApearDone.Add(iIndex);
    }

    /// <summary>
    /// Linear search through the card indexes whose entrance has already been used.
    /// </summary>
    public bool GetBossAppearDone(int iIndex)
    {
        for (int i = 0; i < m_lstBossApearDone.Count; i++)
        {
            if (m_lstBossApearDone[i] == iIndex)
            {
                return true;
            }
        }
        return false;
    }

    List<int> m_lstBossApearDone = new List<int>();


/// <summary>
/// Unlike SetCamera, the setter changes only m_camMain. m_transMain and the saved defaults keep the
/// earlier camera's values, so transform-based helpers still move that earlier camera.
/// </summary>
public Camera camMain
    {
        get { return m_camMain; }
        set { m_camMain = value; }
    }

    /// <summary>
    /// Replacing this changes the position ResetCamera and mode 2 of TestCameraController restore.
    /// </summary>
    public Vector3 v3MainCameraPosition
    {
        get {return m_v3MainCameraPosition; }
        set {m_v3MainCameraPosition = value;}
    }

    public Quaternion qMainCameraAngle
    {
        get {  return m_qMainCameraAngle; }
        set {m_qMainCameraAngle = value;}
    }

    public bool bSubCameraOff
    {
        get { return m_bSubCameraOff; }
        set { m_bSubCameraOff = value; }
    }

    /// <summary>
    /// Runtime unit indexes waiting for an entrance check. They are added by AddReserveBossAppear
    /// and taken one at a time by CreateBossAppear.
    /// </summary>
    Queue<int> m_queueReserveBossApear = new Queue<int>();
    public bool GetCameraMovement()
    {
        return pSoldierCamera.GetCameraMovement();
    }
    /// <summary>
    /// Where the user stood before being moved to the fixed entrance spot. Zero means the user was
    /// not moved, which decides how the end and skip code restores the user.
    /// </summary>
    Vector3 m_v3UserBossApearPrevPosition = Vector3.zero;

    

    /// <summary>
    /// Time of the last queue check, which spaces dequeues at least 0.1 seconds apart.
    /// </summary>
    float m_fReserveCreateMonster;

    /// <summary>
    /// Called each frame in the playing state. At most once per 0.1 seconds it dequeues one unit. A
    /// missing, dead or dying unit is dropped without requeueing. It refreshes gold HP on gold,
    /// exp, illusion and guild_coop maps, and boss HP for boss grades. A boss with a scene that has
    /// not played yet then freezes the card-index-0 units, selects the scene and switches to
    /// boss-appear.
    /// </summary>
    void CreateBossAppear()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        CUnit pBossUnit = null;
        // The timer is refreshed even when the queue is empty. A unit queued at 5.03 after a check
        // at 5.00 is therefore taken on the first frame after 5.10.
        if (m_fReserveCreateMonster + 0.1f < Time.time)
        {
            m_fReserveCreateMonster = Time.time;
            if (m_queueReserveBossApear.Count == 0)
                return;
            int iIndex = m_queueReserveBossApear.Dequeue();
            pBossUnit = pUnitManager.GetUnit(iIndex);

            if (pBossUnit == null)
                return;

            if (pBossUnit.pUnitInfo.bDied)
                return;

            if (pBossUnit.pUnitInfo.bDieEvent)
                return;

            bool bExist = false;
            CMapManager mapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            stBossApper bossAppear = GetBossAppear(pBossUnit.sCardInfo.iIndex);
            // The card index is recorded on its first dequeue even when it has no scene or is not
            // a boss grade. Only that first arrival can start an entrance.
            bool bDone = GetBossAppearDone(pBossUnit.sCardInfo.iIndex);
            if (!bDone)
            {
                AddBossAppearDone(pBossUnit.sCardInfo.iIndex);
            }
            if (bossAppear.iIndex != 0 &&
                !bDone)
            {
                bExist = true;
            }

            if (mapManager.sMapInfo.eType == stMapInfo.e_Type.gold || mapManager.sMapInfo.eType == stMapInfo.e_Type.exp ||
                mapManager.sMapInfo.eType == stMapInfo.e_Type.illusion || mapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop)
            {
                pUIManager.UpdateGoldHP(pBossUnit);
            }

            if (pBossUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss ||
                pBossUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
            {
                pUIManager.UpdateBossHP(pBossUnit, (BigInteger)0);

                if (bExist)
                {
                    for (int i = 0; i < pUnitManager.lstUnit.Count; i++)
                    {
                        // Units with card index 0 are frozen: anim state 0, zero speed and no
                        // direction. Null entries and all other units are skipped.
                        if (pUnitManager.lstUnit[i] == null || pUnitManager.lstUnit[i].sCardInfo.iIndex != 0)
                            continue;

                        pUnitManager.lstUnit[i].SetAnimState(0);
                        pUnitManager.lstUnit[i].pMove.fSpeed = 0;
                        pUnitManager.lstUnit[i].pMove.v2Direction = Vector3.zero;
                    }

                    SelectBossApeear(pBossUnit);
                    CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR);
                    // The scene's fDelayTime is passed to AddEventStateChangeTime along with the
                    // state change. A trigger then turns the boss toward the user over 0.5
                    // seconds.
                    CSingleton<CState>.Instance.AddEventStateChangeTime(bossAppear.fDelayTime);
                    if (bExist)
                    {
                        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                        pTriggerManager.CreateTrigger(new CTriggerTargetRotation(Time.time, 0.5f, pBossUnit.iIndex, pUnitManager.GetUserUnit().iIndex));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues a new monster for its entrance; CreateBossAppear takes it while the battle plays.
    /// </summary>
    public void AddReserveBossAppear(CUnit pUnit)
    {
        // Stores the runtime unit index, not the card index. Death and scene checks happen only
        // when CreateBossAppear dequeues it.
        m_queueReserveBossApear.Enqueue(pUnit.iIndex);
    }
}
