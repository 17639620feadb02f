/*
 * LoadFromFile reads sMapInfo, then LoadMapInfo decrypts the map file and ParseMap sorts its
 * elements into the condition list and the action, wave, regen, group and set dictionaries. Round
 * 0 only hands the conditions to CMapControl so it can list and load the scenes. Any other round
 * sets round, sort and stage, resets the round and sets m_bLoaded, which Update waits for. In
 * Update, met conditions push their actions into m_lstPlayAction, and those actions run each frame
 * until they report complete. Kill, gather, remove and action-complete counts last one round, and
 * ResetRound clears them. On rotation maps the stage is tracked apart from the round, and SetStage
 * writes it into the user's info.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using ScottGarland;

/// <summary>
/// 맵 매니저: reads the map file of the stage (regen points, rounds with their conditions, actions,
/// waves, groups and monster sets) and runs it: each frame the conditions of the current round
/// are checked, a met condition starts its actions, and running actions act until complete. It
/// keeps the round's kill, gather and remove counts and the stage of rotation maps.
/// </summary>
public class CMapManager : CManager
{
    /// <summary>
    /// Set by Init from CMapControl for the selected map; LoadFromFile calls Init first if it is
    /// still null.
    /// </summary>
    public stMapInfo sMapInfo;
    /// <summary>
    /// Keyed by wave index; a later wave element with the same index replaces the earlier one.
    /// </summary>
    public Dictionary<int, stWaveInfo> dicWaveInfo = new Dictionary<int, stWaveInfo>();
    public bool bBaseCharacterGetUI;
    public bool bTopPassUI;

    /// <summary>
    /// Kept in file order; Update, GetNowCondition and GetCondition all scan in this order, so with
    /// duplicate indices GetCondition returns the first.
    /// </summary>
    List<CMapCondition> m_lstCondition = new List<CMapCondition>();
    /// <summary>
    /// Keyed by action index; a duplicate index in the file overwrites, and AddMapAction also
    /// stores waves summoned at run time here.
    /// </summary>
    Dictionary<int, CMapAction> m_dicAction = new Dictionary<int, CMapAction>();
    /// <summary>
    /// Actions started and not yet cleared; completed ones stay in the list with bComplete set
    /// until a round reset or ClearAction.
    /// </summary>
    List<CMapAction> m_lstPlayAction = new List<CMapAction>();
    /// <summary>
    /// Several regen elements sharing one index are appended to the same list under that index.
    /// </summary>
    Dictionary<string, List<stMapRegen>> m_dicMapRegen = new Dictionary<string, List<stMapRegen>>();
    /// <summary>
    /// Group entries by group name; ImmediatelyCreateGroup briefly adds entries under keys of the
    /// form name@number.
    /// </summary>
    Dictionary<string, List<stGroupMonster>> m_dicGroup = new Dictionary<string, List<stGroupMonster>>();
    /// <summary>
    /// Monster set members keyed by set number; GetMonsterSetIndex picks the member for a stage.
    /// </summary>
    Dictionary<int, List<stSetMonster>> m_dicSetMonster = new Dictionary<int, List<stSetMonster>>();

    /// <summary>
    /// Per-monster and per-item counters for the current round; ClearAllCount empties them on every
    /// ResetRound.
    /// </summary>
    Dictionary<int, int> m_dicKillCount = new Dictionary<int, int>();
    Dictionary<int, int> m_dicGatherCount = new Dictionary<int, int>();
    Dictionary<int, int> m_dicRemoveCount = new Dictionary<int, int>();
    HashSet<int> m_setActionComplete = new HashSet<int>();
    /// <summary>
    /// Total kills of the round, the sum of every AddKillCount call.
    /// </summary>
    int m_iKillPoint;

    List<string> m_lstActionBGM = new List<string>();
    List<Renderer> m_lstBackGround = new List<Renderer>();
    /// <summary>
    /// Original shader of each darkened material, so BackGroundShaderRevert can restore it.
    /// </summary>
    Dictionary<Material, Shader> m_dicBackGroundShader = new Dictionary<Material, Shader>();

    /// <summary>
    /// Stays false after a round-0 load, so Update does nothing on the loading scene.
    /// </summary>
    bool m_bLoaded;
    int m_iRound = 1;
    int m_iSort = 1;
    int m_iStage = 1;
    int m_iPrevStage;
    /// <summary>
    /// Update waits until Time.time reaches this value, which delays a round's start.
    /// </summary>
    float m_fRoundStartTime;
    /// <summary>
    /// Counts down from 1000000 to give run-time wave invokes action indices; see
    /// ImmediatelySummonWaveInvoke.
    /// </summary>
    int m_iWaveRandomIndex = 1000000;
    int m_iGroupCount;

    /// <summary>
    /// A stage is a boss stage when divisible by this: stage 20 is a boss stage, stage 21 is not.
    /// </summary>
    const int BOSS_STAGE = 10;

    public CMapManager(EManagerID eManagerID, float fUpdateTime)
        : base(eManagerID, fUpdateTime)
    {
    }

    public override void Init()
    {
        // The map control is registered under CI_START_INIT; the map info of the selected map is
        // fetched from it.
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
    }

    /// <summary>
    /// Running actions are cleared first, while the manager list still reaches CGameMain for their
    /// Clear calls.
    /// </summary>
    public override void OnDestroy()
    {
        ClearAction();
        m_lstCondition.Clear();
        m_dicAction.Clear();
        m_dicMapRegen.Clear();
        m_lstBackGround.Clear();
        m_dicBackGroundShader.Clear();
    }

    public override IEnumerator LoadFromFile()
    {
        if (sMapInfo == null)
            Init();

        // Unity runs the nested coroutine to its end before this method resumes and reports
        // completion.
        yield return LoadMapInfo(sMapInfo.eType, sMapInfo.strMapFile, CSingleton<CClient>.Instance.pGameMode.iSelectRound);

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    /// <summary>
    /// Orders team characters by their slot.
    /// </summary>
    public static int SortByOrder(cTeamCharacter a, cTeamCharacter b)
    {
        // Ascending by slot, for use as a List.Sort comparison.
        return a.btSlot.CompareTo(b.btSlot);
    }

    #region 맵 파일 읽기
    /// <summary>
    /// Reads the map file. With round 0 (the loading scene) it only lists the rounds' scenes and
    /// starts loading the first one; otherwise it keeps everything and starts at that round.
    /// </summary>
    public IEnumerator LoadMapInfo(stMapInfo.e_Type eType, string strMapFile, int iRound)
    {
        // A name without an extension gets .lkt, so "a" is read as "a.lkt".
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "Map/" + strMapFile;
        if (System.IO.Path.HasExtension(strFilePath) == false)
            strFilePath += ".lkt";
        // The decryption key combines a fixed prefix with the file name without its extension, so
        // each map file has its own key.
        string strKey = "XML_KEY_PREFIX" + System.IO.Path.GetFileNameWithoutExtension(strFilePath);

        XElement pXml = null;
        // A missing or empty file leaves pXml null; only an error is logged, and the load goes on
        // with an empty script.
        byte[] arrData = System.IO.File.Exists(strFilePath) ? CBitcryptor.DecryptFileToByte(strFilePath, strKey) : null;
        if (arrData != null && arrData.Length > 0)
            pXml = XElement.Load(System.Xml.XmlReader.Create(new System.IO.MemoryStream(arrData)));
        else
            CDefine.DebugLogError("map file not found: " + strFilePath);
        // One frame passes between decrypting and parsing.
        yield return null;

        // The tables are emptied before parsing so a reload does not mix two maps; m_lstPlayAction
        // is left as it is here.
        m_lstCondition.Clear();
        m_dicAction.Clear();
        m_dicMapRegen.Clear();
        m_dicGroup.Clear();
        m_dicSetMonster.Clear();
        dicWaveInfo.Clear();
        if (pXml != null)
            ParseMap(pXml);

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        if (iRound == 0)
        {
            // Round 0: every condition is passed on so CMapControl can build its scene list from
            // their rounds, sorts and scene names.
            for (int i = 0; i < m_lstCondition.Count; ++i)
                pMapControl.AddGamePlayScene(m_lstCondition[i]);
            pMapControl.ListUpGamePlayScene();
            pMapControl.NextRoundGamePlayScene(eType, CSingleton<CClient>.Instance.pGameMode.iSelectRound, true);
            // Leaving here keeps m_bLoaded false, so nothing of the script runs on the loading
            // scene.
            yield break;
        }

        m_iRound = iRound;
        // The sort (the scene order within a round) comes from the map control's scene list.
        m_iSort = pMapControl.GetSortAtRound(iRound);
        // Rotation maps resume at the user's saved stage, at least 1 (a saved 0 gives stage 1);
        // other maps use the round as the stage.
        m_iStage = eType == stMapInfo.e_Type.rotation ? Mathf.Max(1, CSingleton<CClient>.Instance.pUser.pUserInfo.iNowStage) : iRound;
        m_iPrevStage = m_iStage - 1;
        // No delay: the round's conditions may fire from the first playing frame.
        ResetRound(0f);
        m_bLoaded = true;
    }

    void ParseMap(XElement pXml)
    {
        // Elements are read in file order, which sets the order of m_lstCondition; element names
        // not in the switch are ignored.
        foreach (XElement e in pXml.Elements())
        {
            switch (e.Name.ToString())
            {
                case "regen": ParseRegen(e); break;
                case "condition": ParseCondition(e); break;
                case "action": ParseAction(e); break;
                case "wave": ParseWave(e); break;
                case "group": ParseGroup(e); break;
                case "set": ParseSet(e); break;
            }
        }
    }

    /// <summary>
    /// A missing attribute yields an empty string, which the helpers below turn into their zero
    /// defaults.
    /// </summary>
    static string S(XElement e, string strName)
    {
        XAttribute a = e.Attribute(strName);
        return a == null ? string.Empty : a.Value;
    }

    static int I(XElement e, string strName)
    {
        string s = S(e, strName);
        // Missing gives 0; a present but non-numeric value makes int.Parse throw.
        return s.Length == 0 ? 0 : int.Parse(s);
    }

    static float F(XElement e, string strName)
    {
        string s = S(e, strName);
        // Invariant culture, so "1.5" parses the same whatever the device's locale.
        return s.Length == 0 ? 0f : float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
    }

    static List<string> LS(XElement e, string strName)
    {
        List<string> lst = new List<string>();
        // Splits on commas, drops empty entries and trims: " 3, ,5" gives ["3", "5"]; a missing
        // attribute gives an empty list.
        foreach (string s in S(e, strName).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            lst.Add(s.Trim());
        return lst;
    }

    static List<int> LI(XElement e, string strName)
    {
        List<int> lst = new List<int>();
        foreach (string s in LS(e, strName))
            lst.Add(int.Parse(s));
        return lst;
    }

    static T E<T>(XElement e, string strName) where T : struct
    {
        string s = S(e, strName);
        // Parsed by enum member name; a missing attribute gives default(T), the enum's zero value.
        return s.Length == 0 ? default(T) : (T)Enum.Parse(typeof(T), s);
    }

    static Vector3 V(XElement e, string strPrefix)
    {
        // Reads prefix+"x", "y" and "z": an empty prefix reads x, y, z, and "rot" reads rotx,
        // roty, rotz; missing parts are 0.
        return new Vector3(F(e, strPrefix + "x"), F(e, strPrefix + "y"), F(e, strPrefix + "z"));
    }

    void ParseRegen(XElement e)
    {
        stMapRegen sRegen = new stMapRegen();
        sRegen.strIndex = S(e, "index");
        sRegen.bWave = I(e, "wave") != 0;
        sRegen.strChild = S(e, "child");
        sRegen.eMoveAI = E<stMapRegen.e_MoveAI>(e, "moveAI");
        sRegen.v3Position = V(e, "");
        sRegen.fRange = F(e, "range");
        sRegen.fRoamingRange = F(e, "roamingRange");
        sRegen.ePathAction = E<stMapRegen.e_PathAction>(e, "pathAction");
        sRegen.fPathActionTime = F(e, "pathActionTime");
        sRegen.fReTargetTime = F(e, "reTargetTime");
        sRegen.eMoveAIChange = E<stMapRegen.e_MoveAI>(e, "moveAIChange");
        sRegen.strRetargetIndex = S(e, "retargetIndex");
        sRegen.iSkillIndex = I(e, "skill");
        sRegen.v3CreateRotation = V(e, "rot");
        sRegen.strRegenEffect = S(e, "effect");

        // Each regen element becomes a one-element list, which AddMapRegenList appends under its
        // index.
        List<stMapRegen> lst = new List<stMapRegen>();
        lst.Add(sRegen);
        AddMapRegenList(lst);
    }

    void ParseCondition(XElement e)
    {
        CMapCondition pCondition;
        // The type attribute picks the condition subclass and the attributes it takes; enum values
        // not listed fall to CMapConNone.
        switch (E<CMapCondition.e_Condition>(e, "type"))
        {
            case CMapCondition.e_Condition.destroy: pCondition = new CMapConDestroy(LS(e, "monster"), I(e, "count")); break;
            case CMapCondition.e_Condition.survival: pCondition = new CMapConSurvival(LS(e, "monster"), I(e, "count")); break;
            case CMapCondition.e_Condition.time: pCondition = new CMapConTime(F(e, "time")); break;
            case CMapCondition.e_Condition.place: pCondition = new CMapConPlace(LS(e, "monster"), S(e, "regenPoint"), I(e, "exist") != 0); break;
            case CMapCondition.e_Condition.gatherItem: pCondition = new CMapConGatherItem(I(e, "item"), I(e, "count")); break;
            case CMapCondition.e_Condition.actionComplete: pCondition = new CMapConActionComplete(I(e, "actionIndex")); break;
            case CMapCondition.e_Condition.remove: pCondition = new CMapConRemove(LS(e, "monster"), I(e, "count")); break;
            case CMapCondition.e_Condition.point: pCondition = new CMapConPoint(I(e, "point")); break;
            case CMapCondition.e_Condition.infinity: pCondition = new CMapConInfinityDestroy(); break;
            default: pCondition = new CMapConNone(); break;
        }

        pCondition.iIndex = I(e, "index");
        pCondition.iRound = I(e, "round");
        // Sort is at least 1, so a missing sort matches the starting m_iSort of 1.
        pCondition.iSort = Math.Max(1, I(e, "sort"));
        pCondition.eRotation = E<CMapCondition.e_Rotation>(e, "rotation");
        pCondition.strScene = S(e, "scene");
        pCondition.lstRegenIndex = LS(e, "regens");
        pCondition.v3StartPosition = V(e, "start");
        pCondition.fCameraL = F(e, "cameraL");
        pCondition.fCameraR = F(e, "cameraR");
        pCondition.strRegenCenterIndex = S(e, "center");
        pCondition.lstPlayAction = LI(e, "play");
        // The prerequisite list is only set when the attribute is present; IsFirstConditionMet
        // treats a null list as no prerequisite.
        if (S(e, "first").Length > 0)
            pCondition.lstFirstCondition = LI(e, "first");
        pCondition.strProgress = S(e, "progress");
        pCondition.iCodeProgress = I(e, "codeProgress");
        m_lstCondition.Add(pCondition);
    }

    void ParseAction(XElement e)
    {
        CMapAction pAction;
        // Action kinds not in this switch are dropped, so they never enter m_dicAction.
        switch (E<CMapAction.e_Action>(e, "type"))
        {
            case CMapAction.e_Action.win: pAction = new CMapActWin(); break;
            case CMapAction.e_Action.lose: pAction = new CMapActLose(); break;
            case CMapAction.e_Action.createMonster:
                pAction = new CMapActCreateMonster(LS(e, "monster"), LS(e, "regen"), LI(e, "item"), F(e, "itemPercent"),
                    E<stMapRegen.e_RegenType>(e, "regenType"), F(e, "firstDelay"), F(e, "regenTime"));
                break;
            case CMapAction.e_Action.destroyMonster: pAction = new CMapActDestroyMonster(LS(e, "monster")); break;
            case CMapAction.e_Action.waveInvoke: pAction = new CMapActWaveInvoke(I(e, "wave")); break;
            case CMapAction.e_Action.waveStop: pAction = new CMapActWaveStop(I(e, "wave")); break;
            case CMapAction.e_Action.skillMonster: pAction = new CMapActSkillMonster(LS(e, "monster"), LI(e, "skill"), F(e, "firstDelay"), F(e, "regenTime")); break;
            case CMapAction.e_Action.pvpResult: pAction = new CMapActPVPResult(); break;
            case CMapAction.e_Action.changeStats:
                List<stMonsterSkill.e_Stats> lstStats = new List<stMonsterSkill.e_Stats>();
                foreach (string s in LS(e, "stats"))
                    lstStats.Add((stMonsterSkill.e_Stats)Enum.Parse(typeof(stMonsterSkill.e_Stats), s));
                pAction = new CMapActChangeStats(LS(e, "monster"), lstStats, F(e, "value"));
                break;
            case CMapAction.e_Action.bgmOn: pAction = new CMapActBGMOn(LS(e, "bgm")); break;
            case CMapAction.e_Action.bgmOff: pAction = new CMapActBGMOff(); break;
            case CMapAction.e_Action.infinityWaveInvoke:
                // The multiplier is at least 1, so a missing infinityMult gives 1 rather than 0.
                pAction = new CMapActInfinityWaveInvoke(I(e, "startWave"), I(e, "endWave"), I(e, "infinityCount"), I(e, "infinityStart"),
                    Math.Max(1, I(e, "infinityMult")), LS(e, "bgm"), F(e, "infinityAttack"), F(e, "infinityHP"));
                break;
            case CMapAction.e_Action.activeTutorial: pAction = new CMapActActiveTutorial(I(e, "tutorial")); break;
            case CMapAction.e_Action.createGroup: pAction = new CMapActCreateGroup(S(e, "group")); break;
            case CMapAction.e_Action.destroyGroup: pAction = new CMapActDestroyGroup(S(e, "group")); break;
            case CMapAction.e_Action.arrowOn: pAction = new CMapActArrowOn(LS(e, "regen")); break;
            case CMapAction.e_Action.arrowOff: pAction = new CMapActArrowOff(LI(e, "monster")); break;
            case CMapAction.e_Action.fadeNextRound: pAction = new CMapActFadeNextRound(); break;
            case CMapAction.e_Action.nextRound: pAction = new CMapActNextRound(); break;
            case CMapAction.e_Action.nextPortal: pAction = new CMapActNextPortal(LS(e, "regen")); break;
            default: return;
        }

        // Fields common to every action kind are set after the kind-specific constructor.
        pAction.m_iIndex = I(e, "index");
        pAction.fDelayTime = F(e, "delay");
        pAction.bKeepRound = I(e, "keepRound") != 0;
        pAction.eAndOr = E<CMapAction.e_AndOr>(e, "andor");
        pAction.lstCheckCondition = LI(e, "check");
        // Wave stop and wave invoke actions also read a "link" list of further wave indices.
        if (pAction is CMapActWaveStop)
            ((CMapActWaveStop)pAction).m_lstWaveIndex = LI(e, "link");
        else if (pAction is CMapActWaveInvoke)
            ((CMapActWaveInvoke)pAction).m_lstWaveIndex = LI(e, "link");
        // The indexer overwrites, so of two actions with one index the later one stays.
        m_dicAction[pAction.m_iIndex] = pAction;
    }

    void ParseWave(XElement e)
    {
        stWaveInfo sWave = new stWaveInfo();
        sWave.iIndex = I(e, "index");
        // Values are cast to byte or ushort, so numbers above their range wrap: monsterCount 300
        // gives 44.
        sWave.btMonsterCount = (byte)I(e, "monsterCount");
        sWave.btSpin = (byte)I(e, "spin");
        sWave.eRandomPlace = E<stWaveInfo.e_RandomPlace>(e, "randomPlace");
        sWave.eRemoveMonster = E<stWaveInfo.e_RemoveMonster>(e, "removeMonster");
        sWave.fFirstDelay = F(e, "firstDelay");
        sWave.fRegenDelay = F(e, "regenDelay");
        sWave.usWaveCount = (ushort)I(e, "waveCount");
        sWave.fAttack = F(e, "attack");
        sWave.fDeffence = F(e, "defence");
        sWave.fHP = F(e, "hp");
        sWave.lstMonsterIndex = LS(e, "monster");
        sWave.lstRegenPoint = LS(e, "regen");
        dicWaveInfo[sWave.iIndex] = sWave;
    }

    void ParseGroup(XElement e)
    {
        stGroupMonster sGroup = new stGroupMonster();
        sGroup.strGroup = S(e, "name");
        sGroup.iIndex = I(e, "index");
        sGroup.iMonsterIndex = I(e, "monster");
        sGroup.btCount = (byte)I(e, "count");
        sGroup.fDistance = F(e, "distance");
        sGroup.fRotation = F(e, "rotation");
        sGroup.v3Position = V(e, "");
        sGroup.strFX = S(e, "fx");
        // Entries with the same group name collect in file order under that name.
        if (m_dicGroup.ContainsKey(sGroup.strGroup) == false)
            m_dicGroup.Add(sGroup.strGroup, new List<stGroupMonster>());
        m_dicGroup[sGroup.strGroup].Add(sGroup);
    }

    void ParseSet(XElement e)
    {
        stSetMonster sSet = new stSetMonster();
        sSet.iIndex = I(e, "index");
        sSet.iSet = I(e, "set");
        sSet.iRotationRound = I(e, "rotationRound");
        sSet.iStart = I(e, "start");
        sSet.iMulti = I(e, "multi");
        // Members of one set collect in file order; GetMonsterSetIndex falls back to the first of
        // them.
        if (m_dicSetMonster.ContainsKey(sSet.iSet) == false)
            m_dicSetMonster.Add(sSet.iSet, new List<stSetMonster>());
        m_dicSetMonster[sSet.iSet].Add(sSet);
    }
    #endregion

    #region 진행
    /// <summary>
    /// While playing: starts the actions of each condition of the round that is met, then runs
    /// the started actions.
    /// </summary>
    public override void Update()
    {
        // Nothing runs before a round load, before the round's start time, or outside the playing
        // event state.
        if (m_bLoaded == false || Time.time < m_fRoundStartTime)
            return;
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);

        for (int i = 0; i < m_lstCondition.Count; ++i)
        {
            CMapCondition pCondition = m_lstCondition[i];
            // Once met, bProcess stays true until ResetRound, so each condition fires at most once
            // per round.
            if (pCondition.bProcess || IsNowCondition(pCondition) == false)
                continue;
            // Prerequisite conditions must have fired before this one is even tested.
            if (IsFirstConditionMet(pCondition) == false)
                continue;
            if (pCondition.Condition(pGameMain) == false)
                continue;

            pCondition.bProcess = true;
            for (int j = 0; j < pCondition.lstPlayAction.Count; ++j)
            {
                CMapAction pAction = GetMapAction(pCondition.lstPlayAction[j]);
                // Unknown action indices and actions already running are skipped, so two
                // conditions naming one action start it once.
                if (pAction == null || m_lstPlayAction.Contains(pAction))
                    continue;
                // Clear resets the action's state before it is added to the running list.
                pAction.Clear(pGameMain);
                m_lstPlayAction.Add(pAction);
            }
        }

        // Actions run on a copy, because an action may change m_lstPlayAction, for example through
        // AddMapAction or a round reset.
        List<CMapAction> lstAction = new List<CMapAction>(m_lstPlayAction);
        for (int i = 0; i < lstAction.Count; ++i)
        {
            CMapAction pAction = lstAction[i];
            // An action waits until its check conditions are met; completed actions stay listed
            // but no longer act.
            if (pAction.bComplete || IsCheckConditionMet(pAction) == false)
                continue;
            pAction.Action(pGameMain);
        }
    }

    /// <summary>
    /// A condition of the current round and sort; on rotation maps the rotation conditions apply
    /// to ordinary stages and the boss ones to every tenth stage.
    /// </summary>
    bool IsNowCondition(CMapCondition pCondition)
    {
        // Round and sort must both match the current ones.
        if (pCondition.iRound != m_iRound || pCondition.iSort != m_iSort)
            return false;
        // On non-rotation maps, and for conditions marked none, the rotation field is ignored.
        if (sMapInfo != null && sMapInfo.eType == stMapInfo.e_Type.rotation && pCondition.eRotation != CMapCondition.e_Rotation.none)
        {
            bool bBoss = m_iStage % BOSS_STAGE == 0;
            // Boss conditions apply only on boss stages and rotation conditions only on other
            // stages: stage 30 takes boss conditions, stage 31 rotation ones.
            return (pCondition.eRotation == CMapCondition.e_Rotation.boss) == bBoss;
        }
        return true;
    }

    bool IsFirstConditionMet(CMapCondition pCondition)
    {
        if (pCondition.lstFirstCondition == null)
            return true;
        for (int i = 0; i < pCondition.lstFirstCondition.Count; ++i)
        {
            // Indices that match no condition are ignored; any known prerequisite that has not
            // fired blocks.
            CMapCondition pFirst = GetCondition(pCondition.lstFirstCondition[i]);
            if (pFirst != null && pFirst.bProcess == false)
                return false;
        }
        return true;
    }

    bool IsCheckConditionMet(CMapAction pAction)
    {
        // No check list means the action runs as soon as it is started.
        if (pAction.lstCheckCondition == null || pAction.lstCheckCondition.Count == 0)
            return true;

        bool bAll = true;
        bool bAny = false;
        for (int i = 0; i < pAction.lstCheckCondition.Count; ++i)
        {
            CMapCondition pCondition = GetCondition(pAction.lstCheckCondition[i]);
            // An index with no condition counts as not met.
            bool bMet = pCondition != null && pCondition.bProcess;
            bAll &= bMet;
            bAny |= bMet;
        }
        // With checks [1, 2] where only 1 has fired, or gives true and anything else gives false;
        // every value other than or behaves as and.
        return pAction.eAndOr == CMapAction.e_AndOr.or ? bAny : bAll;
    }

    /// <summary>
    /// Linear search; with duplicate indices the first in file order wins.
    /// </summary>
    CMapCondition GetCondition(int iIndex)
    {
        for (int i = 0; i < m_lstCondition.Count; ++i)
        {
            if (m_lstCondition[i].iIndex == iIndex)
                return m_lstCondition[i];
        }
        return null;
    }

    /// <summary>
    /// Starts the round's script again after fDelay seconds: running actions stop (those kept
    /// across rounds go on), conditions and counts start from zero.
    /// </summary>
    void ResetRound(float fDelay)
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        // Walks backwards because of RemoveAt; actions marked bKeepRound stay in the list without
        // being cleared.
        for (int i = m_lstPlayAction.Count - 1; i >= 0; --i)
        {
            if (m_lstPlayAction[i].bKeepRound)
                continue;
            if (pGameMain != null)
                m_lstPlayAction[i].Clear(pGameMain);
            m_lstPlayAction.RemoveAt(i);
        }
        // Conditions become unfired so the new round's script starts from scratch.
        for (int i = 0; i < m_lstCondition.Count; ++i)
            m_lstCondition[i].bProcess = false;
        ClearAllCount();
        // Update stays idle for fDelay seconds from now.
        m_fRoundStartTime = Time.time + fDelay;
    }

    /// <summary>
    /// Goes to a round; on rotation maps the number is the stage to play.
    /// </summary>
    public void NextRound(int iRound, float fDelay)
    {
        // On rotation maps iRound is a stage number; m_iRound and m_iSort stay unchanged.
        if (sMapInfo != null && sMapInfo.eType == stMapInfo.e_Type.rotation)
        {
            SetStage(iRound);
        }
        else
        {
            CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
            // Off rotation maps, the previous stage records the round being left, and the stage
            // follows the round.
            m_iPrevStage = m_iRound;
            m_iRound = iRound;
            m_iStage = iRound;
            m_iSort = pMapControl.GetSortAtRound(iRound);
        }
        ResetRound(fDelay);
    }

    /// <summary>
    /// Moves a rotation map on (or back) by iAddStage stages, never below stage 1, and starts the
    /// stage after fDelay; bRemoveMonster takes the monsters still on the field away.
    /// </summary>
    public void NextRotationRound(int iAddStage, float fDelay = 1f, bool bRemoveMonster = false)
    {
        // Never below 1: stage 2 with iAddStage -3 gives stage 1.
        SetStage(Mathf.Max(1, m_iStage + iAddStage));
        // The next stage starts with the team standing: the fallen come back at full HP.
        CUnitManager pUnits = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        cTeamInfo pTeam = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(e_TeamType.pve);
        // Each slot of the pve team is looked up through the unit manager; units without a unit
        // object or still alive are skipped.
        foreach (byte btSlot in pTeam.dicTeamCharacter.Keys)
        {
            CUnit pUnit = pUnits.GetUnit(pTeam.GetUnitIndex(btSlot));
            if (pUnit != null && pUnit.pUnitInfo.bDied)
                ((CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER)).CreateTrigger(new CTriggerResurrectionPlayer(Time.time + fDelay, 0f, pUnit.iIndex, 100f, true));
        }
        // A reserved return fires once the run reaches its stage (ResponseReserveReturn clears it).
        if (CSingleton<CGlobalUI>.Instance.iReserveReturn > 0 && m_iStage >= CSingleton<CGlobalUI>.Instance.iReserveReturn)
            CSingletonMono<CWebManager>.newInstance.ReTimeServerForReserveReturn();

        // Monsters and objects are removed; player units stay on the field.
        if (bRemoveMonster)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
            // A copy is iterated, so removals that change the manager's list do not disturb the
            // loop.
            List<CUnit> lstUnit = new List<CUnit>(pUnitManager.lstUnit);
            for (int i = 0; i < lstUnit.Count; ++i)
            {
                if (lstUnit[i].eUnitType == CUnit.e_UnitType.monster || lstUnit[i].eUnitType == CUnit.e_UnitType.Object)
                    pUnitManager.RemoveUnit(lstUnit[i].iIndex, false, 0f, true);
            }
        }
        // The round resets before the team change below, which may leave this method early.
        ResetRound(fDelay);

        // The line-up that the formation panel saved (CChildFormationUI.EH_btn_SaveFormation: the
        // reserved team and its buffer) plays from the next stage: the field is entered again, so
        // that CreateGame spawns it; the save holds it.
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The reserved team becomes the selected team, and btPlayed remembers the one that was
        // playing.
        byte btPlayed = pUserInfo.btSelectPveTeam;
        pUserInfo.btSelectPveTeam = pUserInfo.btReservPveTeam;
        cTeamInfo pBuffer = pUserInfo.GetTeam(e_TeamType.pveBuffer);
        // A non-empty buffer that differs from the pve team replaces it. Otherwise, if the
        // selection did not change (played 2, reserved 2), the method returns with no save and no
        // reload.
        if (pBuffer.CharacterCount() > 0 && !pUserInfo.GetTeam(e_TeamType.pve).Equal(pBuffer))
            pUserInfo.GetTeam(e_TeamType.pve).Copy(pBuffer);
        else if (btPlayed == pUserInfo.btSelectPveTeam)
            return;
        // The save happens before the field is left, so the new line-up is stored when CreateGame
        // spawns it.
        CSingleton<CFileControl>.Instance.SaveFile(false);
        ((CUIManager)Manager(EManagerID.MI_UI_MANAGER)).pGamePlayUI.EH_btn_PlayGoMain();
    }

    void SetStage(int iStage)
    {
        // The previous stage is recorded before the new stage is written to the user's current
        // stage.
        m_iPrevStage = m_iStage;
        m_iStage = iStage;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        pUserInfo.iNowStage = m_iStage;
        // Maximum stages only rise: with a maximum of 15, moving to stage 12 leaves it at 15.
        if (pUserInfo.iNowMaxStage < m_iStage)
            pUserInfo.iNowMaxStage = m_iStage;
        if (pUserInfo.iTotalMaxStage < m_iStage)
            pUserInfo.iTotalMaxStage = m_iStage;
        // The stage now played is shown at the screen's center (its only callers were the start and a language change).
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // The coroutine runs on pGamePlayUI because CMapManager is not a MonoBehaviour.
        pUIManager.pGamePlayUI.StartCoroutine(pUIManager.SetCenterStageSet(0f, m_iStage));
    }

    /// <summary>
    /// The finishing slow motion, then the next round (or round iRound when given).
    /// </summary>
    public void PlayFinalShoot(int iRound, float fDelay)
    {
        // Slow motion lasts 2 seconds after fDelay, and the next-round trigger fires when it ends.
        const float FINAL_SHOOT_TIME = 2f;
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerFinalShoot(Time.time + fDelay, FINAL_SHOOT_TIME));
        // iRound 0 means the next round: at round 3 with fDelay 1 at time 10, slow motion starts
        // at 11 and round 4 starts at 13.
        pTriggerManager.CreateTrigger(new CTriggerNextRound(Time.time + fDelay + FINAL_SHOOT_TIME, iRound != 0 ? iRound : m_iRound + 1));
    }

    public int GetRound() { return m_iRound; }
    public int GetSort() { return m_iSort; }
    public int GetStage() { return m_iStage; }
    public int GetPrevStage() { return m_iPrevStage; }

    /// <summary>
    /// The conditions that show a progress line.
    /// </summary>
    public List<CMapCondition> GetProgress()
    {
        List<CMapCondition> lst = new List<CMapCondition>();
        for (int i = 0; i < m_lstCondition.Count; ++i)
        {
            // A condition has a progress line when it has a code progress or a progress text.
            if (m_lstCondition[i].iCodeProgress != 0 || string.IsNullOrEmpty(m_lstCondition[i].strProgress) == false)
                lst.Add(m_lstCondition[i]);
        }
        return lst;
    }

    public CMapCondition IsMapConDestroy()
    {
        for (int i = 0; i < m_lstCondition.Count; ++i)
        {
            // Returns the first destroy condition of the current round and sort, in file order, or
            // null.
            if (m_lstCondition[i].eCondition == CMapCondition.e_Condition.destroy && IsNowCondition(m_lstCondition[i]))
                return m_lstCondition[i];
        }
        return null;
    }

    public void SetConDestroyCount(int iCount)
    {
        // Does nothing when the round has no destroy condition.
        CMapConDestroy pCondition = IsMapConDestroy() as CMapConDestroy;
        if (pCondition != null)
            pCondition.SetCount(iCount);
    }

    /// <summary>
    /// Infinity maps: true once every monster of the waves the running infinity action invoked
    /// is gone; the counts say how many are gone of how many.
    /// </summary>
    public bool PossibleInfinityNextRound(ref int iNowCount, ref int iMaxCount)
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        iNowCount = 0;
        iMaxCount = 0;
        bool bAllDead = false;
        // bAllDead is reset for each infinity action found, so the result reflects the last one in
        // the list.
        for (int i = 0; i < m_lstPlayAction.Count; ++i)
        {
            CMapActInfinityWaveInvoke pInfinity = m_lstPlayAction[i] as CMapActInfinityWaveInvoke;
            if (pInfinity == null)
                continue;

            List<int> lstIndex = pInfinity.GetWaveInvokeIndex();
            // With no invoked waves the result is false, so the next round cannot start.
            bAllDead = lstIndex.Count > 0;
            for (int j = 0; j < lstIndex.Count; ++j)
            {
                CMapActWaveInvoke pWave = GetMapAction(lstIndex[j]) as CMapActWaveInvoke;
                if (pWave == null)
                    continue;
                // iMaxCount sums the waves' monster counts (waves of 5 and 3 give 8); iNowCount is
                // added to through CheckMonsterAllDead.
                if (dicWaveInfo.ContainsKey(pWave.iWaveIndex))
                    iMaxCount += dicWaveInfo[pWave.iWaveIndex].btMonsterCount;
                if (pWave.CheckMonsterAllDead(pGameMain, ref iNowCount) == false)
                    bAllDead = false;
            }
        }
        return bAllDead;
    }
    #endregion

    #region 액션
    /// <summary>
    /// Returns null for an unknown index instead of throwing.
    /// </summary>
    public CMapAction GetMapAction(int iIndex)
    {
        CMapAction pAction;
        return m_dicAction.TryGetValue(iIndex, out pAction) ? pAction : null;
    }

    /// <summary>
    /// The first action of that kind in the map.
    /// </summary>
    public CMapAction GetMapAction(CMapAction.e_Action eAction)
    {
        // Linear scan over the dictionary's values; returns null when no action of that kind
        // exists.
        foreach (CMapAction pAction in m_dicAction.Values)
        {
            if (pAction.eAction == eAction)
                return pAction;
        }
        return null;
    }

    /// <summary>
    /// Adds an action under a free index and starts running it; false if the index is taken.
    /// </summary>
    public bool AddMapAction(int iIndex, CMapActWaveInvoke pAction)
    {
        // Returns false on a taken index and leaves it untouched. Otherwise the action is stored
        // and starts running without Clear and without check conditions.
        if (m_dicAction.ContainsKey(iIndex))
            return false;
        pAction.m_iIndex = iIndex;
        m_dicAction.Add(iIndex, pAction);
        m_lstPlayAction.Add(pAction);
        return true;
    }

    public int GetWaveRandomIndex() { return m_iWaveRandomIndex; }
    /// <summary>
    /// Each call moves the counter one lower for the next run-time wave.
    /// </summary>
    public void DecreeWaveRandomIndex() { --m_iWaveRandomIndex; }

    /// <summary>
    /// Stops every running invoke of the wave.
    /// </summary>
    public void WaveStop(int iWaveIndex)
    {
        for (int i = 0; i < m_lstPlayAction.Count; ++i)
        {
            CMapActWaveInvoke pWave = m_lstPlayAction[i] as CMapActWaveInvoke;
            // Every running invoke of that wave is marked complete; it stays in the list until the
            // next reset.
            if (pWave != null && pWave.iWaveIndex == iWaveIndex)
                pWave.bComplete = true;
        }
    }

    public void ClearAction()
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        // Clear is skipped without CGameMain, but the list is emptied either way.
        for (int i = 0; i < m_lstPlayAction.Count; ++i)
        {
            if (pGameMain != null)
                m_lstPlayAction[i].Clear(pGameMain);
        }
        m_lstPlayAction.Clear();
    }

    /// <summary>
    /// Records an action as done for actionComplete conditions; ClearAllCount empties the record
    /// each round.
    /// </summary>
    public void ActionComplete(int iIndex) { m_setActionComplete.Add(iIndex); }
    public bool GetActionComplete(int iIndex) { return m_setActionComplete.Contains(iIndex); }

    /// <summary>
    /// Gives a new monster the stat changes that running change-stats actions made.
    /// </summary>
    public void ActiveChangeStats(CUnit pUnit)
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        for (int i = 0; i < m_lstPlayAction.Count; ++i)
        {
            CMapActChangeStats pChangeStats = m_lstPlayAction[i] as CMapActChangeStats;
            // Only change-stats actions that are running and in process apply, so a monster
            // spawned later gets the same changes.
            if (pChangeStats != null && pChangeStats.bProcess)
                pChangeStats.Action(pUnit, pGameMain);
        }
    }

    public void SetActionBGM(List<string> lstBGM)
    {
        // Appends; the list grows until ClearActionBGM. A null list is ignored.
        if (lstBGM != null)
            m_lstActionBGM.AddRange(lstBGM);
    }

    public List<string> GetActionBGM() { return m_lstActionBGM; }
    public void ClearActionBGM() { m_lstActionBGM.Clear(); }

    /// <summary>
    /// A monster summons a group around itself: the group's places are taken relative to v3Position.
    /// </summary>
    public void ImmediatelyCreateGroup(string strGroup, CUnit pUnit, Vector3 v3Position)
    {
        // An unknown group does nothing.
        List<stGroupMonster> lstGroup = GetGroupMonsterList(strGroup);
        if (lstGroup == null)
            return;

        // The counter makes each summon's key unique: group "g" summoned a second time uses "g@2".
        string strKey = strGroup + "@" + (++m_iGroupCount);
        List<stGroupMonster> lstMoved = new List<stGroupMonster>();
        for (int i = 0; i < lstGroup.Count; ++i)
        {
            stGroupMonster sGroup = lstGroup[i];
            // Each group position is offset by v3Position, so the group appears around the
            // summoner.
            sGroup.v3Position += v3Position;
            lstMoved.Add(sGroup);
        }
        m_dicGroup[strKey] = lstMoved;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        // The temporary key exists only while the create action runs, and is then removed.
        new CMapActCreateGroup(strKey).Action(pGameMain);
        m_dicGroup.Remove(strKey);
    }

    public void ImmediatelyDestroyGroup(string strGroup, CUnit pUnit, Vector3 v3Position)
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        new CMapActDestroyGroup(strGroup).Action(pGameMain);
    }

    /// <summary>
    /// A unit (or its missile) calls waves in at once; they spawn around the caller.
    /// </summary>
    public void ImmediatelySummonWaveInvoke(List<int> lstWaveIndex, CUnit pUnit, Vector3 v3Position)
    {
        // A null list does nothing.
        if (lstWaveIndex == null)
            return;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        for (int i = 0; i < lstWaveIndex.Count; ++i)
        {
            CMapActWaveInvoke pWave = new CMapActWaveInvoke(lstWaveIndex[i]);
            pWave.SetOwnUnit(pUnit);
            // Decrementing before the first try and again on each taken index keeps run-time waves
            // apart: with the counter at 1000000 the first wave gets 999999.
            DecreeWaveRandomIndex();
            while (AddMapAction(GetWaveRandomIndex(), pWave) == false)
                DecreeWaveRandomIndex();
            // The wave acts at once and also stays in m_lstPlayAction, so Update keeps running it.
            pWave.Action(pGameMain);
        }
    }
    #endregion

    #region 카운트
    public void AddKillCount(int iMonsterIndex, int iCount = 1)
    {
        Add(m_dicKillCount, iMonsterIndex, iCount);
        // Every kill also adds to the round total that GetKillPoint(0) returns.
        m_iKillPoint += iCount;
    }

    public int GetKillCount(int iMonsterIndex) { return Get(m_dicKillCount, iMonsterIndex); }

    /// <summary>
    /// Kills of the round (0) or of one monster.
    /// </summary>
    public int GetKillPoint(int iMonsterIndex)
    {
        // Index 0 means every monster of the round.
        return iMonsterIndex == 0 ? m_iKillPoint : GetKillCount(iMonsterIndex);
    }

    public void AddGatherCount(int iItemIndex, int iCount) { Add(m_dicGatherCount, iItemIndex, iCount); }
    public int GetGatherCount(int iItemIndex) { return Get(m_dicGatherCount, iItemIndex); }
    public void AddRemoveCount(int iMonsterIndex, int iCount = 1) { Add(m_dicRemoveCount, iMonsterIndex, iCount); }
    public int GetRemoveCount(int iMonsterIndex) { return Get(m_dicRemoveCount, iMonsterIndex); }

    public void ClearAllCount()
    {
        m_dicKillCount.Clear();
        m_dicGatherCount.Clear();
        m_dicRemoveCount.Clear();
        m_setActionComplete.Clear();
        m_iKillPoint = 0;
    }

    /// <summary>
    /// A rotation stage that cannot be finished (the team is stuck at the wall) counts its destroy
    /// target as killed.
    /// </summary>
    public void SetNowStageForceAddKillCount()
    {
        CMapConDestroy pCondition = IsMapConDestroy() as CMapConDestroy;
        // Does nothing without a current destroy condition that names at least one monster.
        if (pCondition == null || pCondition.lstMonsterIndex == null || pCondition.lstMonsterIndex.Count == 0)
            return;

        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        // Adds only what is missing: a target of 20 with 14 kills adds 6, counted on the first
        // monster entry's card index.
        int iLeft = pCondition.iCount - pCondition.KillCount(pGameMain);
        if (iLeft > 0)
            AddKillCount(GetMonsterSetIndex(pCondition.lstMonsterIndex[0]), iLeft);
    }

    static void Add(Dictionary<int, int> dic, int iKey, int iCount)
    {
        int iValue;
        // A missing key reads as 0, so the first Add stores iCount.
        dic.TryGetValue(iKey, out iValue);
        dic[iKey] = iValue + iCount;
    }

    static int Get(Dictionary<int, int> dic, int iKey)
    {
        int iValue;
        // Keys never counted give 0.
        dic.TryGetValue(iKey, out iValue);
        return iValue;
    }
    #endregion

    #region 몬스터, 리젠
    /// <summary>
    /// The card index behind a monster entry of the map: a set number gives the member of the set
    /// that plays at the stage (iStage, or the current one), any other entry is a card index.
    /// </summary>
    public int GetMonsterSetIndex(string strMonsterIndex, int iStage = 0)
    {
        int iIndex;
        // A non-numeric entry gives 0, which callers such as CalcCountPreMonster skip.
        if (int.TryParse(strMonsterIndex, out iIndex) == false)
            return 0;

        List<stSetMonster> lstSet;
        // A number that is not a set number is returned as it is, as a card index.
        if (m_dicSetMonster.TryGetValue(iIndex, out lstSet) == false || lstSet.Count == 0)
            return iIndex;

        // Stage 0 means the current stage; the first set member in process at that stage wins, and
        // if none is, the first member is used.
        int iNowStage = iStage != 0 ? iStage : m_iStage;
        for (int i = 0; i < lstSet.Count; ++i)
        {
            if (lstSet[i].IsNowProcess(iNowStage))
                return lstSet[i].iIndex;
        }
        return lstSet[0].iIndex;
    }

    public List<stGroupMonster> GetGroupMonsterList(string strGroup)
    {
        List<stGroupMonster> lst;
        return strGroup != null && m_dicGroup.TryGetValue(strGroup, out lst) ? lst : null;
    }

    public void AddMapRegenList(List<stMapRegen> lstMapRegen)
    {
        for (int i = 0; i < lstMapRegen.Count; ++i)
        {
            // A null regen index is stored under the empty string.
            string strIndex = lstMapRegen[i].strIndex ?? string.Empty;
            if (m_dicMapRegen.ContainsKey(strIndex) == false)
                m_dicMapRegen.Add(strIndex, new List<stMapRegen>());
            m_dicMapRegen[strIndex].Add(lstMapRegen[i]);
        }
    }

    /// <summary>
    /// The regen points of an index; an unknown index gives one point at the unit's place (or an
    /// empty list without a unit).
    /// </summary>
    public List<stMapRegen> GetlstMapRegen(string strIndex, CUnit pUnit = null)
    {
        // A known index returns the stored list itself, not a copy.
        List<stMapRegen> lst = CheckedGetlstMapRegen(strIndex);
        if (lst != null)
            return lst;

        lst = new List<stMapRegen>();
        // Only the index and position of the fallback point are set; the other fields keep their
        // defaults.
        if (pUnit != null && pUnit.pMove != null)
        {
            stMapRegen sRegen = new stMapRegen();
            sRegen.strIndex = strIndex;
            sRegen.v3Position = pUnit.pMove.vPosition;
            lst.Add(sRegen);
        }
        return lst;
    }

    public List<stMapRegen> CheckedGetlstMapRegen(string strIndex)
    {
        List<stMapRegen> lst;
        return strIndex != null && m_dicMapRegen.TryGetValue(strIndex, out lst) ? lst : null;
    }

    public stMapRegen GetMapRegen(string strIndex, CUnit pUnit = null)
    {
        List<stMapRegen> lst = GetlstMapRegen(strIndex, pUnit);
        // An empty result gives a new stMapRegen instead of failing.
        return lst.Count > 0 ? lst[0] : new stMapRegen();
    }

    CMapCondition GetNowCondition()
    {
        // The first condition of the current round and sort, in file order, supplies the round's
        // start position, camera edges and regen points.
        for (int i = 0; i < m_lstCondition.Count; ++i)
        {
            if (IsNowCondition(m_lstCondition[i]))
                return m_lstCondition[i];
        }
        return null;
    }

    public string GetFirstRegen()
    {
        CMapCondition pCondition = GetNowCondition();
        // With no current regen list, the first key the dictionary enumerates is used; with no
        // regens at all, an empty string.
        if (pCondition != null && pCondition.lstRegenIndex.Count > 0)
            return pCondition.lstRegenIndex[0];
        foreach (string strKey in m_dicMapRegen.Keys)
            return strKey;
        return string.Empty;
    }

    public Vector3 GetStartPosition()
    {
        CMapCondition pCondition = GetNowCondition();
        return pCondition != null ? pCondition.v3StartPosition : Vector3.zero;
    }

    public Vector3 GetLeftPlace()
    {
        CMapCondition pCondition = GetNowCondition();
        // Only x carries the camera edge; y and z are 0.
        return new Vector3(pCondition != null ? pCondition.fCameraL : 0f, 0f, 0f);
    }

    public Vector3 GetRightPlace()
    {
        CMapCondition pCondition = GetNowCondition();
        return new Vector3(pCondition != null ? pCondition.fCameraR : 0f, 0f, 0f);
    }

    /// <summary>
    /// Where the team goes next: the place of the round's place condition, else its right edge.
    /// </summary>
    public Vector3 GetNextPlace()
    {
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        for (int i = 0; i < m_lstCondition.Count; ++i)
        {
            CMapConPlace pPlace = m_lstCondition[i] as CMapConPlace;
            // Only place conditions of the current round that have not fired count, and the first
            // of them in file order gives the place.
            if (pPlace != null && IsNowCondition(pPlace) && pPlace.bProcess == false)
                return pPlace.GetNextPlace(pGameMain);
        }
        return GetRightPlace();
    }

    public Vector3 GetRegenCenterPosition()
    {
        CMapCondition pCondition = GetNowCondition();
        // An unknown center index falls back to a default regen, whose position is used.
        return pCondition != null ? GetMapRegen(pCondition.strRegenCenterIndex).v3Position : Vector3.zero;
    }

    public Vector3 GetRegenIndexPosition(int iIndex)
    {
        CMapCondition pCondition = GetNowCondition();
        // An index within the round's regen list picks that entry; otherwise the number itself is
        // used as a regen key: index 2 with a two-entry list looks up "2".
        if (pCondition != null && iIndex >= 0 && iIndex < pCondition.lstRegenIndex.Count)
            return GetMapRegen(pCondition.lstRegenIndex[iIndex]).v3Position;
        return GetMapRegen(iIndex.ToString()).v3Position;
    }

    /// <summary>
    /// Counts the models the map will spawn (per model file) so they can be made beforehand, and
    /// lists its monster cards and waves.
    /// </summary>
    public void CalcCountPreMonster(ref Dictionary<string, int> dicTotalAfterEffectModelCount, ref Dictionary<string, int> dicTotalModelCount, ref List<int> lstPreLoadMonster, ref List<int> lstWaveIndex)
    {
        List<string> lstMonster = new List<string>();
        foreach (CMapAction pAction in m_dicAction.Values)
        {
            CMapActCreateMonster pCreate = pAction as CMapActCreateMonster;
            if (pCreate != null)
                lstMonster.AddRange(pCreate.lstMonsterIndex);
            CMapActWaveInvoke pWave = pAction as CMapActWaveInvoke;
            // Wave indices already in the caller's list are kept, and waves reached through invoke
            // actions are added once each.
            if (pWave != null && lstWaveIndex.Contains(pWave.iWaveIndex) == false)
                lstWaveIndex.Add(pWave.iWaveIndex);
        }
        for (int i = 0; i < lstWaveIndex.Count; ++i)
        {
            if (dicWaveInfo.ContainsKey(lstWaveIndex[i]))
                lstMonster.AddRange(dicWaveInfo[lstWaveIndex[i]].lstMonsterIndex);
        }
        foreach (List<stGroupMonster> lstGroup in m_dicGroup.Values)
        {
            for (int i = 0; i < lstGroup.Count; ++i)
                lstMonster.Add(lstGroup[i].iMonsterIndex.ToString());
        }

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        for (int i = 0; i < lstMonster.Count; ++i)
        {
            // Entries resolve through sets at the current stage; a 0 result and cards already
            // listed are skipped, so each card counts once.
            int iCard = GetMonsterSetIndex(lstMonster[i]);
            if (iCard == 0 || lstPreLoadMonster.Contains(iCard))
                continue;
            lstPreLoadMonster.Add(iCard);

            stCardInfo sCardInfo = pCardControl.GetCardInfo(iCard);
            if (string.IsNullOrEmpty(sCardInfo.strModelFile))
                continue;
            int iCount;
            // Counts cards per model file: two cards sharing one model file give 2.
            dicTotalModelCount.TryGetValue(sCardInfo.strModelFile, out iCount);
            dicTotalModelCount[sCardInfo.strModelFile] = iCount + 1;
        }
    }

    /// <summary>
    /// Makes the counted models now, unused, so spawning later reuses them.
    /// </summary>
    public void LoadPreMonster(Dictionary<string, int> dicTotalAfterEffectModelCount, Dictionary<string, int> dicTotalModelCount)
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        // Without a game-play scene object there is no parent, so nothing is made.
        GameObject goParent = pMapControl.GetGamePlayScene();
        if (goParent == null)
            return;

        // One visual is made per counted instance, all under the scene's root; the after-effect
        // models follow the plain ones.
        foreach (KeyValuePair<string, int> pair in dicTotalModelCount)
        {
            for (int i = 0; i < pair.Value; ++i)
                pVisualManager.PreLoadVisual(pair.Key, goParent, true, false);
        }
        foreach (KeyValuePair<string, int> pair in dicTotalAfterEffectModelCount)
        {
            for (int i = 0; i < pair.Value; ++i)
                pVisualManager.PreLoadVisual(pair.Key, goParent, true, true);
        }
    }
    #endregion

    #region 골드
    /// <summary>
    /// The gold a monster of the card gives at the stage (iStage, or the current one), with the
    /// card's gold rate and the unit's monster-gold option.
    /// </summary>
    public BigInteger GetStageGold(CUnit pUnit, stCardInfo sCardInfo, int iStage = 0)
    {
        CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        // The stage gold comes from the stageMonsterGold formula at the given stage, or the
        // current one when iStage is 0.
        BigInteger biGold = pUnitControl.GetFormulaValue(e_FormulaType.stageMonsterGold, iStage != 0 ? iStage : m_iStage, pUnit);
        // A rate of 0 or 1 leaves the gold as is. Otherwise the rate is turned into a percent with
        // CDefine.ToHalfAdjust: 1.25 gives 125, so 1000 becomes 1000 * 125 / 100 = 1250,
        // multiplied before dividing.
        if (sCardInfo.fGoldUp != 0f && sCardInfo.fGoldUp != 1f)
            biGold = biGold * (BigInteger)(int)CDefine.ToHalfAdjust(sCardInfo.fGoldUp * 100, 0) / 100;
        return biGold;
    }

    /// <summary>
    /// The gold one rotation stage pays while the player is away: its kill target times the gold
    /// of a stage monster.
    /// </summary>
    public BigInteger OffLineGold(int iStage)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        CMapConDestroy pCondition = IsMapConDestroy() as CMapConDestroy;
        // The round's destroy target sets the count, at least 1: a target of 20 pays 20 times the
        // gold of one monster.
        int iCount = pCondition != null && pCondition.iCount > 0 ? pCondition.iCount : 1;
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // Without a unit manager or user unit, pUnit is null when passed to the gold formula.
        CUnit pUnit = pUnitManager != null ? pUnitManager.GetUserUnit() : null;
        return GetStageGold(pUnit, pCardControl.GetCardInfo(1), iStage) * iCount;
    }
    #endregion

    #region 배경
    /// <summary>
    /// Keeps the background's renderers, for darkening it during skills.
    /// </summary>
    public void FindBackGround(Renderer[] arrRenderer)
    {
        // Replaces the kept renderers; a null array leaves the list empty.
        m_lstBackGround.Clear();
        if (arrRenderer != null)
            m_lstBackGround.AddRange(arrRenderer);
    }

    public void BackGroundShaderBlack(string strShader)
    {
        Shader pShader = ResourceSwitcher.Load(strShader, typeof(Shader)) as Shader;
        for (int i = 0; i < m_lstBackGround.Count; ++i)
        {
            // Destroyed renderers and those without materials are skipped.
            if (m_lstBackGround[i] == null || m_lstBackGround[i].materials == null)
                continue;
            Material[] arrMaterial = m_lstBackGround[i].materials;
            for (int j = 0; j < arrMaterial.Length; ++j)
            {
                // A material's shader is saved only the first time, so darkening twice does not
                // record the dark shader as the original.
                if (m_dicBackGroundShader.ContainsKey(arrMaterial[j]) == false)
                    m_dicBackGroundShader.Add(arrMaterial[j], arrMaterial[j].shader);
                arrMaterial[j].shader = pShader;
            }
        }
    }

    public void BackGroundShaderRevert()
    {
        foreach (KeyValuePair<Material, Shader> pair in m_dicBackGroundShader)
        {
            // Materials destroyed since darkening are skipped; the saved shaders are forgotten
            // afterwards.
            if (pair.Key != null)
                pair.Key.shader = pair.Value;
        }
        m_dicBackGroundShader.Clear();
    }
    #endregion
}
