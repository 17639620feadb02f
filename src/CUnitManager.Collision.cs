/*
 * Resolves attack rays against colliders, exposes the unit lists and arena state, and runs several
 * battle-wide routines. TryAttack hides the attacker's allies for one raycast and sorts the hit
 * into missile, unit, other or nothing. It stores the hit type and point, so GetHitType and
 * GetHitPoint report only the latest call. Other methods freeze units in range by setting flags
 * and queuing timed triggers, place guild raid units at numbered regen points, copy dungeon state
 * into the user's saved info, and roll when an event monster should appear. State such as
 * m_bCheckWall, m_iEventMonsterProc and m_fEventMonsterTime carries over between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class CUnitManager : CManager
{
    public enum e_CriticalType
    {
        none = 0,
        critical,
        super_critical,
    }

    public enum e_DamageResult
    {
        no = 0,
        autoRoll,
        ok,
        // The results that callers accept beside ok. DamageProcess gives ok for a hit that reaches
        // HP, the killing hit included, and no for a hit a shield absorbs, so it returns none of these.
        dead_monster,
        kill,
        lastHit,
        shield,
    }

    /// <summary>
    /// Equipment kinds come first and pickups follow; none is first, so it is the enum's default
    /// value.
    /// </summary>
    public enum e_DropItem
    {
        none,
        itemWeapon,
        itemArmor,
        itemGlove,
        itemShoes,
        itemNecklace,

        itemGold,
        itemFever,
        itemRecoverHp,
        itemBomb,
    }

    //----- 소환 시간 소환되는 몬스터들의 정보 구조체
    public struct stReserveCreateMonster
    {
        public int iActionIndex;
        public Byte btSection;
        public int iMonsterIndex;
        public string strRegenIndex;
        public Vector3 v3Position;
        public float fDegree;
        public string strGroup;
        public bool bSpawnMonster;
    }
    //----- 소환 시간 소환되는 몬스터들의 정보 구조체

    // 충돌 체크
    //-----
    public CCollisionProcess TryAttack(CUnit pUnit, Ray ray, CUnit pOtherUnit = null)
    {
        // Reset first so that a ray that hits nothing leaves the stored point at zero.
        m_v3HitPoint = Vector3.zero;

        // Allies are taken out of collision only for this one raycast, so the ray passes through
        // them to the first non-ally collider. The reset right after must run before any return
        // path.
        CollisionEnableAllience(false, pUnit);
        RaycastHit hit;
        // The ray has no length limit and the bool result is ignored; a null hit.collider is the
        // only miss signal.
        Physics.Raycast(ray, out hit);
        CollisionResetAllience(pUnit);

        if (hit.collider != null)
        {
            Component c = hit.collider.GetComponent(typeof(CCollisionProcess));
            if (c != null)
            {
                CCollisionProcess cup = (CCollisionProcess)c;
                if (cup != null)
                {
                    // A missile collider is returned without the AttackAble check.
                    if (cup.GetMissile() != null)
                    {
                        m_eHitType = CCollisionProcess.cHitInfo.e_Type.missile;
                        m_v3HitPoint = hit.point;
                        return cup;
                    }
                    else
                    {
                        if (AttackAble(pUnit, cup.GetUnit(), true, true, false))
                        {
                            // When pOtherUnit is given, only that exact unit counts. Hitting a
                            // different attackable unit falls through to the etc result and
                            // returns null.
                            if (pOtherUnit != null)
                            {
                                if (cup.GetUnit().iIndex == pOtherUnit.iIndex)
                                {
                                    m_eHitType = CCollisionProcess.cHitInfo.e_Type.unit;
                                    m_v3HitPoint = hit.point;
                                    return cup;
                                }
                            }
                            else
                            {
                                m_eHitType = CCollisionProcess.cHitInfo.e_Type.unit;
                                m_v3HitPoint = hit.point;
                                return cup;
                            }
                        }
                    }
                }
            }

            // Reached for a collider without CCollisionProcess, a unit AttackAble rejects, or the
            // wrong unit. The point is still recorded even though null is returned.
            m_eHitType = CCollisionProcess.cHitInfo.e_Type.etc;
            m_v3HitPoint = hit.point;
            return null;
        }

        // Nothing was hit: the type is none and the point keeps the zero set at the start.
        m_eHitType = CCollisionProcess.cHitInfo.e_Type.none;
        return null;
    }

    public CCollisionProcess.cHitInfo.e_Type GetHitType()
    {
        return m_eHitType;
    }

    public Vector3 GetHitPoint()
    {
        return m_v3HitPoint;
    }
    //-----

    // 리스트
    //-----
    public List<CUnit> lstUnit
    {
        get { return m_lstUnit; }
        set { m_lstUnit = value; }
    }

    public int GetUserCount()
    {
        // Counts every entry in m_lstUnit, whatever its unit type.
        return m_lstUnit.Count;
    }

    public GameObject goModelPlayer
    {
        get { return m_goModelPlayer; }
    }

    public void AddParentModelPlayer(CVisual pVisual)
    {
        // Needs m_goModelPlayer to be assigned before this is called.
        pVisual.pTransform.parent = m_goModelPlayer.transform;
    }

    public CUnit GetLastHitUnit()
    {
        return m_pLastHitUnit;
    }

    public void SetLastHitUnit(CUnit pUnit)
    {
        m_pLastHitUnit = pUnit;
    }
    //-----

    // 서버 소환몹 정지
    //-----
    public bool bFriendSummonOK
    {
        get { return m_bFriendSummonOK; }
        set { m_bFriendSummonOK = value; }
    }
    //-----

    // 우측벽
    //-----
    public void SetCheckWall(bool bValue)
    {
        // Turning the wall on is gated, while turning it off always takes effect and clears the
        // right-wall count.
        if(bValue == true)
        {
            if (m_bCheckWall == false)
            {
                CMapManager mapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

                // m_iCheckWallStage keeps the stage where the wall was last enabled. A false call
                // does not clear it, so a later true call on that same stage does nothing.
                if (m_iCheckWallStage != mapManager.GetStage())
                {
                    bool bSuccess = true;
                    CUnit pUnit = null;

                    cTeamInfo pTeamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam();
                    foreach (byte btKey in pTeamInfo.dicTeamCharacter.Keys)
                    {
                        pUnit = GetUnit(pTeamInfo.GetUnitIndex(btKey));

                        // Team entries without a unit, visual or transform are skipped rather than
                        // failing the check, so an empty team enables the wall.
                        if (pUnit == null)
                        {
                            continue;
                        }

                        if (pUnit.pVisual == null)
                        {
                            continue;
                        }

                        if (pUnit.pVisual.pTransform == null)
                        {
                            continue;
                        }

                        // Strict comparison: with m_fLeftWall at 5, a character at x 4.9 blocks
                        // enabling and one at x 5.0 does not.
                        if (pUnit.pVisual.pTransform.position.x < m_fLeftWall)
                        {
                            bSuccess = false;
                            break;
                        }
                    }

                    // On failure the stage is not recorded, so a later call on the same stage can
                    // still succeed.
                    if (bSuccess)
                    {
                        m_iCheckWallStage = mapManager.GetStage();
                        m_bCheckWall = bValue;
                    }
                }
            }
        }
        else
        {
            m_bCheckWall = bValue;
            ResetRightWallCount();
        }
    }

    private void ResetRightWallCount()
    {
        m_iRightWallCount = 0;
    }
    //-----

    // 마왕성
    //-----

    //길드레이드캐릭터소팅
    //-----
    public void AddGuildRaidUnit(CUnit pUnit)
    {
        m_lstGuildRaidUnit.Add(pUnit);
    }

    public static int SortByOrder(CUnit a, CUnit b)
    {
        // Subtracting the enum values sorts ascending by eTankDeal. List.Sort is not stable, so
        // units with equal values may end up in any order.
        return a.sCharacterInfo.eTankDeal - b.sCharacterInfo.eTankDeal;
    }
    
    public void SortGuildRaidUnit()
    {
        m_lstGuildRaidUnit.Sort(SortByOrder);

        CMapManager mapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        CVisualManager visualManager = (CVisualManager)Manager(EManagerID.MI_START_INIT);

        Vector3 v3Degree = Vector3.zero;
        
        CUnit pUnit = null;
        for (int i = 0; i < m_lstGuildRaidUnit.Count; i++)
        {
            pUnit = m_lstGuildRaidUnit[i];

            if (pUnit == null)
            {
                continue;
            }

            // Regen keys are the sorted position plus 10, so the first unit goes to "10", the
            // second to "11", and so on. A null slot still uses up its key.
            v3Degree = mapManager.GetMapRegen((i + 10).ToString()).v3Position;

            // The transform and the previous, current and start move positions all receive the
            // same point, so none of them keeps a value from before the layout.
            pUnit.pVisual.pTransform.position = pUnit.pMove.vPrePosition = pUnit.pMove.vPosition = pUnit.pMove.v3StartPosition = v3Degree;
        }
    }

    public List<CUnit> GetGuildRaidUnit()
    {
        return m_lstGuildRaidUnit;
    }

    public float GetHellGateLeftWall()
    {
        return m_fHellGateLeftWall;
    }

    public float GetHellGateRightWall()
    {
        return m_fHellGateRightWall;
    }
    //-----

    //----- 올웨이즈시간보스
    public bool bTimeBossHPFull
    {
        get { return m_bTimeBossHPFull; }
        set { m_bTimeBossHPFull = value; }
    }
    //-----

    public void ThePause(bool bValue, CUnit pAttack, Vector3 v3Pos, float fDistance, float fTime, bool bAll = false)
    {
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        CUnit pUnit = null;

        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            pUnit = m_lstUnit[i];

            if (pUnit == null)
            {
                continue;
            }

            if (pUnit.pVisual == null || pUnit.pVisual.pTransform == null)
            {
                continue;
            }

            // Release clears only units that are currently paused, whatever their range or
            // attacker. The triggers queued by an earlier pause are not removed here.
            if (!bValue)
            {
                if (pUnit.bThePause)
                {
                    pUnit.bThePause = bValue;
                    pUnit.pUnitInfo.bMotionStop = false;

                    pUnit.SetCurrentMotionSpeed(CAnimatorController.e_State.None);
                }
            }
            else
            {
                // Units with these card index or skill set values are never paused, and neither
                // are units marked for destruction.
                if(pUnit.sCardInfo.iIndex == 500001)
                {
                    continue;
                }
                if (pUnit.sCardInfo.iSkillSet == 306002)
                {
                    continue;
                }
                if (pUnit.bDestroy)
                {
                    continue;
                }

                // bAll pauses every unit in range, including units AttackAble rejects.
                if (AttackAble(pAttack, pUnit, true, true, false) || bAll)
                {
                    // 2D distance with a strict comparison, so a unit exactly fDistance away is
                    // not paused.
                    if (CDefine.GetDistance2D(v3Pos, pUnit.pMove.vPosition) < fDistance)
                    {
                        pUnit.bThePause = bValue;
                        pUnit.pUnitInfo.bMotionStop = true;

                        // The current transform is stored as the nav stop position and rotation
                        // before the timed triggers are queued.
                        pUnit.SetNavStopPosition(pUnit.pVisual.pTransform.position);
                        pUnit.SetNavStopRotation(pUnit.pVisual.pTransform.rotation);

                        // Five triggers are queued, each starting at Time.time, lasting fTime and
                        // keyed by unit index. The move trigger gets the same start and end
                        // position.
                        pTriggerManager.CreateTrigger(new CTriggerThePauseUnit(Time.time, fTime, pUnit.iIndex));
                        pTriggerManager.CreateTrigger(new CTriggerMotionStop(Time.time, fTime, pUnit.iIndex, true));
                        pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, fTime, pUnit.iIndex, pUnit.pMove.vPosition, pUnit.pMove.vPosition, true, 0f, false));
                        pTriggerManager.CreateTrigger(new CTriggerAnimatorSpeed(Time.time, fTime, pUnit.iIndex, 0f));

                        pTriggerManager.CreateTrigger(new CTriggerLockRotation(Time.time, fTime, pUnit.iIndex));
                    }
                }
            }
        }
    }

    public void StopAllUserUnit()
    {
        for (int i = 0; i < m_lstUnit.Count; i++)
        {
            // Only user-type units are stopped: their speed, direction and UI input position are
            // all zeroed.
            if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
            {
                m_lstUnit[i].pMove.fSpeed = 0f;
                m_lstUnit[i].pMove.v2Direction = Vector2.zero;
                m_lstUnit[i].pMove.v2UIPosition = Vector2.zero;
            }
        }
    }

    public void DungeonSaveInfo()
    {
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        int iSelectNo = CSingleton<CClient>.Instance.pGameMode.iSelectMap;
        stMapInfo stMap = pMapControl.GetMapInfo(iSelectNo);

        // Only challenge, boss and time maps are saved; any other type returns before any saved
        // data is touched.
        if (stMap.eType != stMapInfo.e_Type.challenge && stMap.eType != stMapInfo.e_Type.boss && stMap.eType != stMapInfo.e_Type.time)
        {
            return;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // The challenge slot and team are the default; boss and time swap both in. Time maps index
        // by usMapNo - 1, so map number 1 uses list index 0.
        cDungeonSaveInfo pDungeon = pUserInfo.pDungeonChallengeInfo;

        e_TeamType eTeam = e_TeamType.challenge;

        if (stMap.eType == stMapInfo.e_Type.boss)
        {
            pDungeon = pUserInfo.pDungeonBossInfo;

            eTeam = e_TeamType.boss;
        }
        else if(stMap.eType == stMapInfo.e_Type.time)
        {
            pDungeon = pUserInfo.lstDungeonTimeInfo[stMap.usMapNo - 1];

            eTeam = e_TeamType.time;
        }

        // The monster list is rebuilt on every call. After a win on a challenge or boss map it
        // stays empty.
        pDungeon.lstMon.Clear();

        // Not won, or lost: records monsters that are alive, have a nonzero card index and are not
        // summoned. It saves their HP and their start position, not their current one.
        if (CSingleton<CClient>.Instance.pGameMode.bWin == false
            || CSingleton<CClient>.Instance.pGameMode.bLose == true)
        {
            for (int i = 0; i < m_lstUnit.Count; i++)
            {
                CUnit pUnit = m_lstUnit[i];

                if (pUnit == null)
                {
                    continue;
                }

                if (pUnit.pUnitInfo.bDied == true)
                {
                    continue;
                }

                if(pUnit.sCardInfo.iIndex == 0)
                {
                    continue;
                }

                if (pUnit.bSpawnMonster == true)
                {
                    continue;
                }

                var pMon             = new cDungeonSaveInfo.cMon();

                pMon.iIndex          = pUnit.sCardInfo.iIndex;

                pMon.biHP            = pUnit.pUnitInfo.biHP;
                pMon.biMaxHP         = pUnit.pUnitInfo.biMaxHP;

                pMon.v3Pos = pUnit.pMove.v3StartPosition;

                pDungeon.lstMon.Add(pMon);
            }
        }
        else
        {
            // A won time map records only the dead monsters, with bDied set. A won challenge or
            // boss map stores the current round instead.
            if (stMap.eType == stMapInfo.e_Type.time)
            {
                for (int i = 0; i < m_lstUnit.Count; i++)
                {
                    CUnit pUnit = m_lstUnit[i];

                    if (pUnit == null)
                    {
                        continue;
                    }

                    if (pUnit.pUnitInfo.bDied == false)
                    {
                        continue;
                    }

                    if (pUnit.sCardInfo.iIndex == 0)
                    {
                        continue;
                    }

                    if (pUnit.bSpawnMonster == true)
                    {
                        continue;
                    }

                    var tempData = new cDungeonSaveInfo.cMon();

                    tempData.iIndex = pUnit.sCardInfo.iIndex;
                    tempData.biHP = pUnit.pUnitInfo.biHP;
                    tempData.biMaxHP = pUnit.pUnitInfo.biMaxHP;
                    tempData.v3Pos = pUnit.pMove.v3StartPosition;
                    tempData.bDied = pUnit.pUnitInfo.bDied;

                    pDungeon.lstMon.Add(tempData);
                }
            }
            else
            {
                CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
                               
                pDungeon.iTodayRound = pMapManager.GetRound();
            }
        }

        // Team characters are merged into lstChar, which is never cleared. An entry with a
        // matching character index has its HP and died flag updated, and otherwise a new entry is
        // appended.
        if (stMap.eType == stMapInfo.e_Type.challenge || stMap.eType == stMapInfo.e_Type.boss)
        {
            var pTeam = pUserInfo.GetTeam(eTeam);

            foreach (var i in pTeam.dicTeamCharacter.Keys)
            {
                var pUnit = GetUnit(pTeam.GetUnitIndex(i));

                if (pUnit == null)
                {
                    continue;
                }

                bool bCompar = false;

                cDungeonSaveInfo.cChar pChar = null;

                for (int j = 0; j < pDungeon.lstChar.Count; ++j)
                {
                    pChar = pDungeon.lstChar[j];

                    if (pChar.iIndex == pUnit.sCharacterInfo.iIndex)
                    {
                        bCompar = true;

                        pChar.biHP = pUnit.pUnitInfo.biHP;
                        pChar.bDied = pUnit.pUnitInfo.bDied;

                        break;
                    }
                }

                if (bCompar == false)
                {
                    var pSaveData = new cDungeonSaveInfo.cChar();

                    pSaveData.iIndex = pUnit.sCharacterInfo.iIndex;
                    pSaveData.biHP = pUnit.pUnitInfo.biHP;
                    pSaveData.bDied = pUnit.pUnitInfo.bDied;

                    pDungeon.lstChar.Add(pSaveData);
                }
            }
        }
    }

    public void CalcEventMonster()
    {
        // After a reset the chance counter starts at 3, and each call that does not succeed raises
        // it by 1.
        if (m_iEventMonsterProc == 0)
        {
            m_iEventMonsterProc = 3;
        }
        else
        {
            m_iEventMonsterProc++;
        }

        // The roll runs from 0 to 99, so a counter of 3 gives a 4 in 100 chance and 4 gives 5 in
        // 100. On success the event comes 2 or 3 seconds later, because the integer Range excludes
        // 4. The counter also resets, so the next call starts again at 3.
        if (UnityEngine.Random.Range(0, 100) <= m_iEventMonsterProc)
        {
            m_fEventMonsterTime = Time.time + UnityEngine.Random.Range(2, 4);
            m_iEventMonsterProc = 0;
        }
        else
        {
            // A zero time means no event monster is scheduled from this call.
            m_fEventMonsterTime = 0f;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // For a user without bGetGoblin and with zero iReturnCount, the stage overrides the roll.
        // Below stage 20 nothing is scheduled, at exactly 20 the event comes one second later, and
        // above 20 the roll's result stands.
        if (pUserInfo.bGetGoblin == false && pUserInfo.iReturnCount == 0)
        {
            CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

            if(pMapManager.GetStage() < 20)
            {
                m_fEventMonsterTime = 0f;
            }
            else if (pMapManager.GetStage() == 20)
            {
                m_fEventMonsterTime = Time.time + 1f;
                m_iEventMonsterProc = 0;
            }
        }
    }
}
