using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// AI 매니저: starts player skills, starts and steps monster skills (timed, cyclic, HP, passive),
/// and drives monsters: choosing a target, closing in and attacking, or walking their regen
/// path and doing the path's action at its end.
/// </summary>
public class CAIManager : CManager
{
    static Dictionary<string, Type> s_dicPlayerSkillType;
    static Dictionary<string, Type> s_dicMonsterSkillType;

    // Per monster: the timed skills already fired, the next time of each skill cycle, the path
    // point it walks to.
    Dictionary<int, HashSet<int>> m_dicTimeSkillDone = new Dictionary<int, HashSet<int>>();
    Dictionary<int, float[]> m_dicActiveSkillTime = new Dictionary<int, float[]>();
    Dictionary<int, int> m_dicPathPoint = new Dictionary<int, int>();

    const float ARRIVAL_DISTANCE = 0.3f;

    public CAIManager(EManagerID eManagerID, float fUpdateTime)
        : base(eManagerID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
        m_dicTimeSkillDone.Clear();
        m_dicActiveSkillTime.Clear();
        m_dicPathPoint.Clear();
    }

    #region 플레이어 스킬
    /// <summary>
    /// Starts the skill in the unit's slot; its gauge must be full. False when the slot is empty,
    /// the skill is already running, has no class or the gauge is not full. A press (bAuto false)
    /// before the gauge is full books a fury skill (bReserve): the unit casts it once it is full.
    /// </summary>
    public bool CreatePlayerSkill(CUnit pUnit, byte btSlot, float fValue = 0f, bool bAuto = true)
    {
        if (pUnit == null || pUnit.pPlayerInfo == null)
            return false;

        CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.GetEquipSkillInfo(btSlot);
        if (pEquipSkill == null || pEquipSkill.sSkillInfo == null)
            return false;
        if (pEquipSkill.fSkillGage < pEquipSkill.fMaxSkillGage)
        {
            if (!bAuto && pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
                pEquipSkill.bReserve = true;
            return false;
        }
        if (pUnit.pPlayerInfo.GetHavePlayerSkill(pEquipSkill.iIndex) != null)
            return false;

        Type type = FindPlayerSkillType(pEquipSkill.sSkillInfo.eType);
        // A fury skill without a class of its own is the common fury buff.
        if (type == null && pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
            type = typeof(CPlayerSkill_FuryExplosion);
        if (type == null)
            return false;

        CPlayerSkill pPlayerSkill = (CPlayerSkill)Activator.CreateInstance(type);
        pPlayerSkill.SetData(pUnit, pEquipSkill.sSkillInfo, pEquipSkill.sSkillLevel, pEquipSkill);
        pPlayerSkill.lstManager = lstManager;
        pUnit.pPlayerInfo.AddSkill(pPlayerSkill);
        pPlayerSkill.Start();
        return true;
    }

    /// <summary>
    /// The skill class of a skill kind: CPlayerSkill_ and the kind's name (slimemong skills are
    /// the Slime classes, gang7 the Irene7 shield), or the first class whose name starts with it.
    /// </summary>
    static Type FindPlayerSkillType(stSkillInfo.e_Type eType)
    {
        if (s_dicPlayerSkillType == null)
            s_dicPlayerSkillType = CollectTypes(typeof(CPlayerSkill), "CPlayerSkill_");

        string strName = eType.ToString().ToLower().Replace("slimemong", "slime").Replace("gang7", "irene7");
        Type type;
        if (s_dicPlayerSkillType.TryGetValue(strName, out type))
            return type;

        List<string> lstKey = new List<string>(s_dicPlayerSkillType.Keys);
        lstKey.Sort(StringComparer.Ordinal);
        foreach (string strKey in lstKey)
        {
            if (strKey.StartsWith(strName + "_"))
                return s_dicPlayerSkillType[strKey];
        }
        return null;
    }

    static Dictionary<string, Type> CollectTypes(Type baseType, string strPrefix)
    {
        Dictionary<string, Type> dic = new Dictionary<string, Type>();
        foreach (Type type in typeof(CAIManager).Assembly.GetTypes())
        {
            if (type.IsAbstract || baseType.IsAssignableFrom(type) == false || type.Name.StartsWith(strPrefix) == false)
                continue;
            dic[type.Name.Substring(strPrefix.Length).ToLower()] = type;
        }
        return dic;
    }

    /// <summary>
    /// Steps the unit's running player skills and drops the finished ones.
    /// </summary>
    public void UpdatePlayerSkill(CUnit pUnit)
    {
        if (pUnit.pPlayerInfo == null)
            return;

        List<CPlayerSkill> lstSkill = pUnit.pPlayerInfo.lstPlayerSkill;
        for (int i = 0; i < lstSkill.Count; ++i)
        {
            if (lstSkill[i] == null || lstSkill[i].bDestroyed)
            {
                lstSkill.RemoveAt(i);
                --i;
                continue;
            }
            lstSkill[i].Update();
        }
    }

    /// <summary>
    /// Cool-time skill gauges and the roll (avoid) gauge fill with time.
    /// </summary>
    public void RecoverSkillGage(CUnit pUnit)
    {
        if (pUnit.pPlayerInfo == null || pUnit.pUnitInfo.bDied)
            return;
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        pUnit.pPlayerInfo.ChargeSkillGage(Time.deltaTime);
    }
    #endregion

    #region 몬스터 스킬
    /// <summary>
    /// Starts a monster skill of the table on the unit. bNow false waits (reserved) while a skill
    /// that holds the unit runs; bCheckDie refuses a dead unit; bBackup keeps the skill for after
    /// a motion stop instead of starting it during one.
    /// </summary>
    public CMonsterSkill CreateMonsterSkill(CUnit pUnit, int iSkillIndex, bool bActive = true, bool bNow = true, bool bCheckDie = true, bool bBackup = false)
    {
        if (pUnit == null || pUnit.pUnitInfo == null || iSkillIndex == 0)
            return null;
        if (bCheckDie && pUnit.pUnitInfo.bDied)
            return null;

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(iSkillIndex);
        if (sMonsterSkill.iIndex == 0)
            return null;

        if (bBackup && pUnit.pUnitInfo.bMotionStop)
        {
            pUnit.pMonsterInfo.lstMonsterSkillBackup.Add(iSkillIndex);
            return null;
        }
        if (bNow == false && (pUnit.pMonsterInfo.ExistsDontMoveSkill() || pUnit.pMonsterInfo.ExistsDontMoveSkill2()))
        {
            pUnit.pMonsterInfo.lstReserveMonsterSkill.Add(iSkillIndex);
            return null;
        }

        return StartMonsterSkill(pUnit, iSkillIndex, sMonsterSkill, bActive);
    }

    /// <summary>
    /// Starts a monster skill of a kind (the table's row of that kind, or a bare one).
    /// </summary>
    public CMonsterSkill CreateMonsterSkill(CUnit pUnit, stMonsterSkill.e_Type eType, bool bActive, bool bNow, bool bCheckDie)
    {
        if (pUnit == null || pUnit.pUnitInfo == null)
            return null;
        if (bCheckDie && pUnit.pUnitInfo.bDied)
            return null;

        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(eType);
        if (sMonsterSkill.iIndex == 0)
            sMonsterSkill.eType = eType;

        return StartMonsterSkill(pUnit, sMonsterSkill.iIndex, sMonsterSkill, bActive);
    }

    CMonsterSkill StartMonsterSkill(CUnit pUnit, int iSkillIndex, stMonsterSkill sMonsterSkill, bool bActive)
    {
        if (s_dicMonsterSkillType == null)
            s_dicMonsterSkillType = CollectTypes(typeof(CMonsterSkill), "CMonsterSkill");

        // nextChange is the skill that turns the skill page (CMonsterSkillNextPage).
        string strName = sMonsterSkill.eType == stMonsterSkill.e_Type.nextChange ? "nextpage" : sMonsterSkill.eType.ToString().ToLower();
        Type type;
        if (s_dicMonsterSkillType.TryGetValue(strName, out type) == false)
            return null;

        CMonsterSkill pMonsterSkill = (CMonsterSkill)Activator.CreateInstance(type);
        pMonsterSkill.lstManager = lstManager;
        pMonsterSkill.SetData(pUnit, iSkillIndex, sMonsterSkill, bActive);
        pUnit.pMonsterInfo.lstMonsterSkill.Add(pMonsterSkill);
        pMonsterSkill.Start();
        return pMonsterSkill;
    }

    /// <summary>
    /// A new monster's passive skills; bResetHPSkill also arms its HP skills again.
    /// </summary>
    public void CreateMonsterPassiveSkill(CUnit pUnit, bool bResetHPSkill = true)
    {
        stMonsterSkillSet sSkillSet = GetSkillSet(pUnit);

        if (bResetHPSkill)
        {
            pUnit.pMonsterInfo.lstDoHPSkill.Clear();
            if (sSkillSet.lstHPSkill != null)
            {
                for (int i = 0; i < sSkillSet.lstHPSkill.Count; ++i)
                    pUnit.pMonsterInfo.lstDoHPSkill.Add(false);
            }
            m_dicTimeSkillDone.Remove(pUnit.iIndex);
            m_dicActiveSkillTime.Remove(pUnit.iIndex);
            m_dicPathPoint.Remove(pUnit.iIndex);
        }

        if (sSkillSet.lstPassive == null)
            return;
        for (int i = 0; i < sSkillSet.lstPassive.Count; ++i)
        {
            if (pUnit.pMonsterInfo.lstRemovedPassiveIndex.Contains(sSkillSet.lstPassive[i]))
                continue;
            CreateMonsterSkill(pUnit, sSkillSet.lstPassive[i], false, true, true, false);
        }
    }

    stMonsterSkillSet GetSkillSet(CUnit pUnit)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        return pCardControl.GetMonsterSkillSet(pUnit.sCardInfo.iSkillSet, pUnit.pMonsterInfo.iDoSkillPage);
    }

    /// <summary>
    /// Steps the monster's running skills, drops finished ones, starts a reserved skill once
    /// nothing holds the monster, and fires its timed and HP skills.
    /// </summary>
    public void UpdateSkill(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        List<CMonsterSkill> lstSkill = new List<CMonsterSkill>(pMonsterInfo.lstMonsterSkill);
        for (int i = 0; i < lstSkill.Count; ++i)
        {
            if (lstSkill[i].bDestroyed)
                pMonsterInfo.lstMonsterSkill.Remove(lstSkill[i]);
            else
                lstSkill[i].Update();
        }

        if (pMonsterInfo.bDied || pMonsterInfo.bMotionStop || CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        if (pMonsterInfo.lstReserveMonsterSkill.Count > 0 && pMonsterInfo.ExistsDontMoveSkill() == false && pMonsterInfo.ExistsDontMoveSkill2() == false)
        {
            int iSkillIndex = pMonsterInfo.lstReserveMonsterSkill[0];
            pMonsterInfo.lstReserveMonsterSkill.RemoveAt(0);
            CreateMonsterSkill(pUnit, iSkillIndex);
        }

        stMonsterSkillSet sSkillSet = GetSkillSet(pUnit);

        if (sSkillSet.lstTimeSkill != null)
        {
            HashSet<int> setDone;
            if (m_dicTimeSkillDone.TryGetValue(pUnit.iIndex, out setDone) == false)
            {
                setDone = new HashSet<int>();
                m_dicTimeSkillDone.Add(pUnit.iIndex, setDone);
            }
            for (int i = 0; i < sSkillSet.lstTimeSkill.Count; ++i)
            {
                if (setDone.Contains(i) || Time.time < pUnit.fSpawnTime + sSkillSet.lstTimeSkill[i].fTime)
                    continue;
                setDone.Add(i);
                CreateMonsterSkill(pUnit, sSkillSet.lstTimeSkill[i].iSkill, true, false);
            }
        }

        if (sSkillSet.lstHPSkill != null && pMonsterInfo.biMaxHP > 0)
        {
            float fHPPercent = float.Parse((pMonsterInfo.biHP * 10000 / pMonsterInfo.biMaxHP).ToString()) * 0.01f;
            for (int i = 0; i < sSkillSet.lstHPSkill.Count && i < pMonsterInfo.lstDoHPSkill.Count; ++i)
            {
                if (pMonsterInfo.lstDoHPSkill[i] || fHPPercent > sSkillSet.lstHPSkill[i].fHP)
                    continue;
                pMonsterInfo.lstDoHPSkill[i] = true;
                CreateMonsterSkill(pUnit, sSkillSet.lstHPSkill[i].iSkill, true, false);
            }
        }
    }

    /// <summary>
    /// The monster's cyclic skills: every fCycle seconds one skill of the cycle, picked at random,
    /// starts.
    /// </summary>
    public void UpdateSkillCoolTime(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        if (pMonsterInfo.bDied || pMonsterInfo.bMotionStop || CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;

        stMonsterSkillSet sSkillSet = GetSkillSet(pUnit);
        if (sSkillSet.lstActive == null || sSkillSet.lstActive.Count == 0)
            return;

        float[] arrNextTime;
        if (m_dicActiveSkillTime.TryGetValue(pUnit.iIndex, out arrNextTime) == false || arrNextTime.Length != sSkillSet.lstActive.Count)
        {
            arrNextTime = new float[sSkillSet.lstActive.Count];
            for (int i = 0; i < arrNextTime.Length; ++i)
                arrNextTime[i] = Time.time + sSkillSet.lstActive[i].fCycle;
            m_dicActiveSkillTime[pUnit.iIndex] = arrNextTime;
        }

        for (int i = 0; i < arrNextTime.Length; ++i)
        {
            stMonsterSkillSet.stActive sActive = sSkillSet.lstActive[i];
            if (Time.time < arrNextTime[i] || sActive.lstSkill == null || sActive.lstSkill.Count == 0)
                continue;

            arrNextTime[i] = sSkillSet.eCycleMode == stMonsterSkillSet.e_CycleMode.diff_time
                ? arrNextTime[i] + sActive.fCycle : Time.time + sActive.fCycle;
            int iSkill = sActive.lstSkill[UnityEngine.Random.Range(0, sActive.lstSkill.Count)];
            CreateMonsterSkill(pUnit, iSkill, true, false);
        }
    }

    /// <summary>
    /// Passive skills added for a while are taken away, and removed ones come back, when their
    /// time is up.
    /// </summary>
    public void UpdateAddRemovePassiveTime(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        for (int i = 0; i < pMonsterInfo.lstAddedPassiveTime.Count; ++i)
        {
            if (Time.time < pMonsterInfo.lstAddedPassiveTime[i])
                continue;
            pMonsterInfo.RemoveMonsterSkill(pMonsterInfo.lstAddedPassiveIndex[i]);
            pMonsterInfo.lstAddedPassiveIndex.RemoveAt(i);
            pMonsterInfo.lstAddedPassiveTime.RemoveAt(i);
            --i;
        }
        for (int i = 0; i < pMonsterInfo.lstRemovedPassiveTime.Count; ++i)
        {
            if (Time.time < pMonsterInfo.lstRemovedPassiveTime[i])
                continue;
            int iSkillIndex = pMonsterInfo.lstRemovedPassiveIndex[i];
            pMonsterInfo.lstRemovedPassiveIndex.RemoveAt(i);
            pMonsterInfo.lstRemovedPassiveTime.RemoveAt(i);
            --i;
            CreateMonsterSkill(pUnit, iSkillIndex, false, true, true, false);
        }
    }
    #endregion

    #region 몬스터 이동, 공격
    /// <summary>
    /// The nearest enemy the unit can go for, or null.
    /// </summary>
    public CUnit CalcFollowTargetIndex(CUnit pUnit, bool bSearchRange)
    {
        if (pUnit == null)
            return null;
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        return pUnitManager.SearchToNearestEnemy(pUnit, bSearchRange, true);
    }

    /// <summary>
    /// Whether the unit stands at v3Destination (zero: at its nav destination).
    /// </summary>
    public bool ArrivalDestination(CUnit pUnit, Vector3 v3Destination)
    {
        if (v3Destination == Vector3.zero)
            v3Destination = pUnit.GetDestination();

        Vector3 v3Diff = v3Destination - pUnit.pMove.vPosition;
        v3Diff.y = 0f;
        return v3Diff.magnitude <= Mathf.Max(pUnit.GetStoppingDistance(), ARRIVAL_DISTANCE);
    }

    /// <summary>
    /// Every fAICheckTime seconds a free monster picks the nearest enemy; in attack range it
    /// attacks, otherwise it goes for the enemy (monsters on a path keep to it until an enemy is
    /// near).
    /// </summary>
    public void AICheckTime(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        if (pMonsterInfo.fDoAICheckTime < pUnit.sCardInfo.fAICheckTime)
            return;
        pMonsterInfo.fDoAICheckTime = 0f;

        if (pMonsterInfo.bDied || pMonsterInfo.bMotionStop || pMonsterInfo.bAttacked)
            return;
        if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;
        if (pMonsterInfo.ExistsDontMoveSkill() || pMonsterInfo.ExistsDontMoveSkill2())
            return;

        bool bOnPath = pMonsterInfo.eMoveAI != stMapRegen.e_MoveAI.none;
        CUnit pTarget = CalcFollowTargetIndex(pUnit, bOnPath);
        if (pTarget == null)
        {
            pMonsterInfo.iFollowTargetIndex = 0;
            if (bOnPath == false)
                pUnit.Idle();
            return;
        }

        pMonsterInfo.iFollowTargetIndex = pTarget.iIndex;
        Vector3 v3Diff = pTarget.pMove.vPosition - pUnit.pMove.vPosition;
        v3Diff.y = 0f;
        if (v3Diff.magnitude <= pUnit.GetMonsterAttackRange() + pTarget.GetRadius())
        {
            pUnit.SetDestination(pUnit.pMove.vPosition);
            if (pUnit.sCardInfo.bCharacter)
                pUnit.Attack();
            else if (pUnit.GetAnimState() != CAnimatorController.e_State.Attack)
                pUnit.SetAnimState(CAnimatorController.e_State.Attack);
            pMonsterInfo.fDoAttackTime = 0f;
        }
        else
        {
            pUnit.SetDestination(pTarget.pMove.vPosition);
            pUnit.Walk();
            pMonsterInfo.fDoFollowTime = 0f;
        }
    }

    /// <summary>
    /// Monsters with a move AI walk their regen points: moveDown goes straight on, path walks the
    /// points once, patrol walks them back and forth, roaming picks places within the roaming
    /// range; escape and reTarget walk the points like a path.
    /// </summary>
    public void UpdatePath(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        if (pMonsterInfo.bDied || pMonsterInfo.bMotionStop || pMonsterInfo.iFollowTargetIndex != 0)
            return;
        if (pMonsterInfo.eMoveAI == stMapRegen.e_MoveAI.none || pMonsterInfo.lstMapRegen.Count == 0)
            return;
        if (pMonsterInfo.fDoPathActionTime != 0f || CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
            return;
        if (pMonsterInfo.ExistsDontMoveSkill() || pMonsterInfo.ExistsDontMoveSkill2())
            return;

        List<stMapRegen> lstRegen = pMonsterInfo.lstMapRegen;
        int iPoint;
        m_dicPathPoint.TryGetValue(pUnit.iIndex, out iPoint);

        switch (pMonsterInfo.eMoveAI)
        {
            case stMapRegen.e_MoveAI.moveDown:
                pUnit.SetDestination(pUnit.pMove.vPosition - Vector3.forward * 10f);
                pUnit.Walk();
                return;

            case stMapRegen.e_MoveAI.roaming:
                if (ArrivalDestination(pUnit, Vector3.zero))
                {
                    Vector2 v2Rand = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * lstRegen[0].fRoamingRange;
                    pUnit.SetDestination(lstRegen[0].v3Position + new Vector3(v2Rand.x, 0f, v2Rand.y));
                    pUnit.Walk();
                }
                return;
        }

        // path, patrol, escape, reTarget: the points in order.
        int iCount = lstRegen.Count;
        int iTarget = pMonsterInfo.eMoveAI == stMapRegen.e_MoveAI.patrol ? PingPong(iPoint, iCount) : Mathf.Min(iPoint, iCount - 1);
        Vector3 v3Target = lstRegen[iTarget].v3Position;
        if (ArrivalDestination(pUnit, v3Target) == false)
        {
            pUnit.SetDestination(v3Target);
            pUnit.Walk();
            return;
        }

        if (pMonsterInfo.eMoveAI != stMapRegen.e_MoveAI.patrol && iPoint >= iCount - 1)
        {
            // End of the path: its action starts.
            pMonsterInfo.fDoPathActionTime = Time.time;
            pUnit.Idle();
            return;
        }
        m_dicPathPoint[pUnit.iIndex] = iPoint + 1;
    }

    static int PingPong(int iPoint, int iCount)
    {
        if (iCount <= 1)
            return 0;
        int iCycle = (iCount - 1) * 2;
        int i = iPoint % iCycle;
        return i < iCount ? i : iCycle - i;
    }

    /// <summary>
    /// At the end of its path a monster does the action of its regen point: stops, attacks the
    /// nearest enemy, leaves, uses a skill, changes its move AI or goes back to a regen point.
    /// fPathActionTime bounds how long it stays before it is taken away.
    /// </summary>
    public void UpdatePathAction(CUnit pUnit)
    {
        CMonsterInfo pMonsterInfo = pUnit.pMonsterInfo;
        if (pMonsterInfo.fDoPathActionTime == 0f || pMonsterInfo.bDied || pMonsterInfo.lstMapRegen.Count == 0)
            return;

        stMapRegen sRegen = pMonsterInfo.lstMapRegen[pMonsterInfo.lstMapRegen.Count - 1];
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);

        switch (sRegen.ePathAction)
        {
            case stMapRegen.e_PathAction.none:
            case stMapRegen.e_PathAction.stop:
                break;
            case stMapRegen.e_PathAction.attack:
                pMonsterInfo.eMoveAI = stMapRegen.e_MoveAI.none;
                pMonsterInfo.fDoPathActionTime = 0f;
                return;
            case stMapRegen.e_PathAction.remove:
                pUnitManager.RemoveUnit(pUnit.iIndex);
                pMonsterInfo.fDoPathActionTime = 0f;
                return;
            case stMapRegen.e_PathAction.skill:
                CreateMonsterSkill(pUnit, sRegen.iSkillIndex);
                pMonsterInfo.fDoPathActionTime = 0f;
                pMonsterInfo.eMoveAI = stMapRegen.e_MoveAI.none;
                return;
            case stMapRegen.e_PathAction.moveAIChange:
            case stMapRegen.e_PathAction.etc:
                pMonsterInfo.eMoveAI = sRegen.eMoveAIChange;
                m_dicPathPoint.Remove(pUnit.iIndex);
                pMonsterInfo.fDoPathActionTime = 0f;
                return;
            case stMapRegen.e_PathAction.moveRegenPoint:
                PathActionMoveRegenPoint(pUnit, sRegen.strRetargetIndex);
                pMonsterInfo.fDoPathActionTime = 0f;
                return;
        }

        if (sRegen.fPathActionTime > 0f && pMonsterInfo.fDoPathActionTime + sRegen.fPathActionTime < Time.time)
        {
            pMonsterInfo.fDoPathActionTime = 0f;
            pUnitManager.RemoveUnit(pUnit.iIndex);
        }
    }

    /// <summary>
    /// Sends the monster back along the path of another regen point.
    /// </summary>
    public void PathActionMoveRegenPoint(CUnit pUnit, string strRegenIndex)
    {
        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        List<stMapRegen> lstRegen = pMapManager.GetlstMapRegen(strRegenIndex, pUnit);
        if (lstRegen.Count == 0)
            return;

        pUnit.pMonsterInfo.lstMapRegen = lstRegen;
        pUnit.pMonsterInfo.eMoveAI = stMapRegen.e_MoveAI.path;
        pUnit.pMonsterInfo.iFollowTargetIndex = 0;
        m_dicPathPoint.Remove(pUnit.iIndex);
        pUnit.SetDestination(lstRegen[0].v3Position);
        pUnit.Walk();
    }
    #endregion
}
