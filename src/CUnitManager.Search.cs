/*
 * Finds, filters and removes the units held in m_lstUnit, and sweeps them in bulk when a quest is
 * cleared. The Search and AutoFire methods, apart from the drop-item search, walk the whole list
 * once. Each passes every candidate through AttackAble, which decides from unit types, teams,
 * death, spawn time and invulnerability timers whether one unit may target another. The search
 * then keeps the nearest, farthest or screen-closest candidate by 2D or screen distance.
 * RemoveUnit releases a unit's visuals, triggers and UI, then drops it from the list either at
 * once or after a delay through a coroutine. The helpers at the end remove, self-destruct, freeze
 * or resume every monster in one pass.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


//------------------------------------------------------------------------------
// 설 명 : 유닛을 관리하는 매니져
//------------------------------------------------------------------------------
public partial class CUnitManager : CManager
{
    /// <summary>
    /// Linear search for the first unit whose sVisualIndex matches; returns null when none does.
    /// This overload takes a short, so the calls in this file that pass an int index with a bool
    /// flag resolve to a different GetUnit.
    /// </summary>
    public CUnit GetUnit(short sVisualIndex)
    {
        for(int i = 0; i < m_lstUnit.Count; ++i)
        {
            if (m_lstUnit[i].sVisualIndex == sVisualIndex)
                return m_lstUnit[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first user-type unit whose iIndex equals m_i3v3SelectUnit, so with several user
    /// units in the list only the selected one is found; null if none matches.
    /// </summary>
    public CUnit GetUserUnit()
    {
        for( int i = 0; i < m_lstUnit.Count; ++i)
        {
            if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user && m_lstUnit[i].iIndex == m_i3v3SelectUnit)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Scans from the end of the list, so if several units have a boss or boss_hp grade the one
    /// listed last is returned; null when there is none.
    /// </summary>
    public CUnit GetBossUnit()
    {
        for (int i = m_lstUnit.Count - 1; i >= 0 ; --i)
        {
            if (m_lstUnit[i].sCardInfo.eGrade == stCardInfo.e_Grade.boss || m_lstUnit[i].sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
            {
                return m_lstUnit[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Also scans backwards, returning the last listed unit flagged bFriendSummon, or null.
    /// </summary>
    public CUnit GetFriendSummonUnit()
    {
        for (int i = m_lstUnit.Count - 1; i >= 0; --i)
        {
            if (m_lstUnit[i].bFriendSummon == true)
            {
                return m_lstUnit[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Seconds needed to cover the 2D distance at fSpeed units per second; e.g. a distance of 10 at
    /// speed 4 gives 2.5. A zero fSpeed divides by zero in float arithmetic, giving infinity, or
    /// NaN when the distance is also zero.
    /// </summary>
    public float CalcArrivalTime(Vector3 v3Position, Vector3 v3TargetPosition, float fSpeed)
    {
        return CDefine.GetDistance2D(v3Position, v3TargetPosition) / fSpeed;
    }

    /// <summary>
    /// Same travel time as CalcArrivalTime but offset by Time.time, giving the absolute game time
    /// at which the move ends; e.g. 2.5 seconds of travel started at time 100 ends at 102.5.
    /// </summary>
    public float CalcMoveEndTime(Vector3 v3Position, Vector3 v3TargetPosition, float fSpeed)
    {
        return (CDefine.GetDistance2D(v3Position, v3TargetPosition) / fSpeed) + Time.time;
    }
    /// <summary>
    /// 유닛을 화면상에 존재하지 않게 만들어 버린다. 리스트에서 제거함 
    /// </summary>
    /// <param name="bPVPSynk">PVP 에서 방장이 제거 명령을 보냄 (클라이언트가 방장으로 부터 제거 명령이 오면, 클라이언트(방장 아님) 에서는 무적을 해제 했다가 다시 제거한다.)</param>
    /// <param name="fRemoveTime">제거 시간</param>
    public void RemoveUnit(int iIndex, bool bPVPSynk = false, float fRemoveTime = 10.0f, bool bForce = false)
    {
        // The random seed is regenerated on every call, before the lookup, so it changes even when
        // no unit is found or the unit is already destroyed.
        CSingleton<CRandomTable>.Instance.CreateSeed();

        CUnit pUnit = GetUnit(iIndex, false);
        if (pUnit != null)
        {
            // A unit already marked bDestroy is skipped unless bForce is set, so repeated
            // non-forced calls do not release the same visuals and triggers twice.
            if (pUnit.bDestroy == false || bForce == true)
            {                
                // OnDestroy runs before any visual cleanup. Each attached visual below is then
                // handed back to the visual manager by its sVisualIndex and the reference is
                // nulled, so a later forced pass finds nothing left to release.
                pUnit.OnDestroy();
                CVisualManager pVisual = (CVisualManager)this.Manager(EManagerID.MI_START_INIT);
                if (pUnit.pDangerMark != null)
                {
                    pVisual.SetUseVisual(pUnit.pDangerMark.sVisualIndex, false);
                    pUnit.pDangerMark = null;
                }

                if(pUnit.pObjectShadowVisual != null)
                {
                    pVisual.SetUseVisual(pUnit.pObjectShadowVisual.sVisualIndex, false);
                    pUnit.pObjectShadowVisual = null;
                }

                if (pUnit.pObjectArrowVisual != null)
                {
                    pVisual.SetUseVisual(pUnit.pObjectArrowVisual.sVisualIndex, false);
                    pUnit.pObjectArrowVisual = null;
                }

                if (pUnit.pObject3v3MarkVisual != null)
                {
                    pVisual.SetUseVisual(pUnit.pObject3v3MarkVisual.sVisualIndex, false);
                    pUnit.pObject3v3MarkVisual = null;
                }

                if (pUnit.pObjectFuryVisual != null)
                {
                    pVisual.SetUseVisual(pUnit.pObjectFuryVisual.sVisualIndex, false);
                    pUnit.pObjectFuryVisual = null;
                }

                if (pUnit.pObjectFuryRotationVisual != null)
                {
                    pVisual.SetUseVisual(pUnit.pObjectFuryRotationVisual.sVisualIndex,false);
                    pUnit.pObjectFuryRotationVisual = null;
                }

                // The body's shader is restored before its own visual is released, and its
                // floating text is destroyed in between.
                pVisual.RestoreShader(pUnit.sVisualIndex);
                pVisual.DestroyVisual(pUnit.sText);
                pVisual.SetUseVisual(pUnit.sVisualIndex, false);

                CTriggerManager pTrigger = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
                // Triggers are removed under both the unit index and its visual index, clearing
                // anything registered under either key.
                pTrigger.RemoveTrigger(pUnit.iIndex);
                pTrigger.RemoveTrigger(pUnit.sVisualIndex);

                //2D Hp바가 켜져있다면 꺼줌
                CUIManager pManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
                pManager.TimeOverHpBar2DUI(pUnit);

                // A user unit whose owner's friend type is play fades out and hides the
                // team_hp_bar UI over one second. A clickable non-user unit has its touch UI
                // removed instead. pUser is read only after the user-type test has passed.
                if (pUnit.eUnitType == CUnit.e_UnitType.user && pUnit.pUser.eFriendType == CUser.e_FriendType.play)
                {
                    pManager.pGamePlayUI.AddFadeUI("team_hp_bar", 0.0f, 1.0f, false);
                    pManager.pGamePlayUI.ActiveUI("team_hp_bar", false, false, 1.0f);
                }
                else if (pUnit.eUnitType != CUnit.e_UnitType.user && pUnit.sCardInfo.bClick)
                {
                    pManager.pGamePlayUI.RemoveTouchUI(pUnit.iIndex);
                }

                // With bForce the unit leaves m_lstUnit immediately. Otherwise a coroutine hosted
                // on the game-play UI removes it after fRemoveTime seconds, 10 by default. Until
                // then the unit stays in the list and every search still iterates over it, so
                // those searches depend on their own filters to pass over it.
                if (bForce == true)
                {
                    // 리스트 삭제
                    m_lstUnit.Remove(pUnit);
                }
                else
                {
                    // CTriggerRemoveUnit 로 이동했었지만 먼저 move 가 되고 선택되는 경우가 잇어서 원상복구함(2dui가 생각보다 시간이 오래걸림)
                    pManager.pGamePlayUI.StartCoroutine(RemoveUnitAtList(fRemoveTime, iIndex));
                }

                pUnit = null;
            }
        }
    }

    /// <summary>
    /// Waits fDelay seconds, then looks the unit up again by index instead of holding a reference,
    /// so if it is no longer found nothing is removed.
    /// </summary>
    IEnumerator RemoveUnitAtList(float fDelay, int iIndex)
    {
        yield return new WaitForSeconds(fDelay);
        CUnit pUnit = GetUnit(iIndex, false);
        if (pUnit != null)
        {
            // 리스트 삭제
            m_lstUnit.Remove(pUnit);
        }
    }
    /// <summary>
    /// 공격 가능 숫자를 파악 
    /// </summary>
    public int AttackAbleCount(Vector3 v3Pos, float fRange, CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        // Counts units that pUnit may attack under the try-attack rules and that lie strictly
        // within fRange of v3Pos in 2D; v3Pos need not be the attacker's own position. With
        // bSearchRange false the range test is dropped and every attackable unit counts. E.g.
        // targets at distances 3, 5 and 8 with fRange 5 give a count of 1.
        int i3Count = 0;
        CUnit pTarget = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pTarget = m_lstUnit[i];
            if (AttackAble(pUnit, pTarget, true, bDieCheck) == true)
            {
                float fDistance = CDefine.GetDistance2D(v3Pos, pTarget.pMove.vPosition);

                // 거리 안에 있나 없나 확인 해서 boolean 으로
                if ((fDistance < fRange) && bSearchRange == true
                    || (bSearchRange == false))
                {
                    ++i3Count;
                }

            }
        }
        return i3Count;
    }
    /// <summary>
    /// 기준유닛을 중심으로 타겟의 전체 포지션의 반 포지션을 구해서 반보다 타겟이 좌측에 있으며 반이하인지 아니지 체크 
    /// </summary>
    public bool SearchToRightEnemy(CUnit pUnit, bool bDieCheck = true)
    {
        // Counts attackable targets on each side of pUnit's x coordinate. A target whose x is
        // greater than or equal to pUnit's increments i3CountLeft, and one with a smaller x
        // increments i3CountRight.
        int i3CountRight = 0;
        int i3CountLeft = 0;

        CUnit pTarget = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pTarget = m_lstUnit[i];

            if (AttackAble(pUnit, pTarget, true, bDieCheck) == true)
            {
                if(pUnit.pMove.vPosition.x <= pTarget.pMove.vPosition.x)
                    ++i3CountLeft;
                else
                    ++i3CountRight;

                
            }
        }

        // True when the smaller-x side holds no more targets than the other side; e.g. three
        // targets at greater x and one at smaller x give 1 <= 3, which is true. With no attackable
        // targets both counts are 0 and the result is also true.
        return i3CountRight <= i3CountLeft;
    }

    public CUnit SearchScreenToNearestEnemy(CUnit pUnit, bool bDieCheck = true)
    {
        // Picks the attackable target whose projected screen position lies closest to the
        // screen-space origin, ignoring 3D distance. Monsters in a self-destruct count are
        // skipped. Returns null when nothing qualifies, and a target at a screen distance of 99999
        // or more can never be chosen.
        CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);

        CUnit pMinUnit = null;
        CUnit pUnitTemp = null;
        float fMinDistance = 99999.0f;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];

            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                if(pUnitTemp.eUnitType == CUnit.e_UnitType.monster) 
                {
                    if(pUnitTemp.pMonsterInfo.bSelfDestructCount == true)
                        continue;
                }

                // The projection is written into the shared static CDefine.v3Temp, overwriting
                // whatever it held. z is zeroed so that only the x and y screen coordinates enter
                // the distance.
                pCameraManager.Convert3Dto2D(pUnitTemp.pMove.vPosition, ref CDefine.v3Temp);
                CDefine.v3Temp.z = 0.0f;
                float fDistance = Vector3.Distance(new Vector3(0.0f, 0.0f, 0.0f), CDefine.v3Temp);
                if (fDistance < fMinDistance)
                {
                    fMinDistance = fDistance;
                    pMinUnit = pUnitTemp;
                }
            }
        }

        return pMinUnit;
    }

    /// <summary>
    /// Nearest attackable unit of exactly eUnitType, by 2D distance from pUnit. A closer candidate
    /// replaces the current best only if it also lies strictly inside pUnit's
    /// sCardInfo.fSearchRange, unless bSearchRange is false. Null list entries are skipped before
    /// any field is read.
    /// </summary>
    public CUnit SearchToNearestEnemy(CUnit pUnit, CUnit.e_UnitType eUnitType, bool bSearchRange = true, bool bDieCheck = true)
    {
        CUnit pMinUnit = null;
        CUnit pUnitTemp = null;
        float fMinDistance = 99999.0f;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];
            if (pUnitTemp == null)
                continue;
            if (pUnitTemp.eUnitType != eUnitType)
                continue;
            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                if (fDistance < fMinDistance)
                {
                    if ((bSearchRange == true && (fDistance < pUnit.sCardInfo.fSearchRange)) || bSearchRange == false)
                    {
                        fMinDistance = fDistance;
                        pMinUnit = pUnitTemp;
                    }
                }
            }
        }

        return pMinUnit;
    }

    /// <summary>
    /// Farthest unit, by 2D distance, that AttackAble accepts with bTryAttack false. The
    /// spawn-time, self-destruct and body-hit exclusions therefore do not apply, while dead targets
    /// are still rejected by the default death check. No range limit applies. Because the
    /// comparison is strictly greater than a starting maximum of 0, a target at distance exactly 0
    /// is never returned; null if there is none.
    /// </summary>
    public CUnit SearchToFarestEnemy(CUnit pUnit)
    {
        CUnit pMaxUnit = null;
        float fMaxDistance = 0.0f;

        CUnit pUnitTemp = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];
            if ( AttackAble(pUnit, pUnitTemp, false) == true)
            {
                float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);
                if (fDistance > fMaxDistance)
                {
                    fMaxDistance = fDistance;
                    pMaxUnit = pUnitTemp;
                }
            }
        }

        return pMaxUnit;
    }

    /// <summary>
    /// 가장 가까운 적을 찾음 
    /// </summary>
    public CUnit SearchToNearestEnemy( CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        // One pass tracks three candidates: the nearest in-range target of any kind, and the
        // nearest and farthest in-range targets that match the attacker's preferred role. Given
        // the starting values of 99999 and 0, a target at 99999 or more is never nearest and one
        // at distance 0 is never farthest.
        CUnit pMinPreferUnit = null;
        float fMinPreferDistance = 99999.0f;

        CUnit pMinUnit = null;
        float fMinDistance = 99999.0f;

        CUnit pMaxPreferUnit = null;
        float fMaxDistance = 0.0f;

        CUnit pUnitTemp = null;
        // Sticky target: until one second after pUnitInfo.fTargetUnitTime, the unit stored in
        // iTargetUnitIndex is returned again if it is still attackable. This return skips the
        // range test and the role preference. E.g. an fTargetUnitTime of 20.0 keeps the old target
        // until Time.time reaches 21.0.
        float fTargetUnitTime = pUnit.pUnitInfo.fTargetUnitTime + 1.0f;
        if (Time.time < fTargetUnitTime)
        {
            //이전에 공격했던 유닛을 타겟으로 리턴해줌(공격,이동)
            pUnitTemp = GetUnit(pUnit.pUnitInfo.iTargetUnitIndex, bDieCheck);
            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                return pUnitTemp;
            }
        }


        // Only non-user attackers take a role preference from their card. User attackers stay at
        // none, under which every target counts as preferred.
        stCardInfo.e_PreAttack ePreAttack = stCardInfo.e_PreAttack.none;
        if (pUnit.eUnitType != CUnit.e_UnitType.user)
        {
            ePreAttack = pUnit.sCardInfo.ePreAttack;
        }

        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];
            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                // The range test gates all three candidates, so with bSearchRange true an
                // out-of-range target is never returned, not even as the plain nearest.
                if ((bSearchRange == true && (fDistance < pUnit.sCardInfo.fSearchRange)) || bSearchRange == false)
                {
                    if (fDistance < fMinDistance)
                    {
                        fMinDistance = fDistance;
                        pMinUnit = pUnitTemp;
                    }

                    // The target's role comes from sCharacterInfo for user units and from
                    // sCardInfo for every other type.
                    stCardInfo.e_TankDeal eTankDeal = stCardInfo.e_TankDeal.none;
                    if (pUnitTemp.eUnitType == CUnit.e_UnitType.user)
                    {
                        eTankDeal = pUnitTemp.sCharacterInfo.eTankDeal;
                    }
                    else
                    {
                        eTankDeal = pUnitTemp.sCardInfo.eTankDeal;
                    }

                    bool bPrefer = true;
                    // tank accepts only tankPhysics or tankMagic targets, and dealer accepts only
                    // dealerPhysics or dealerMagic. Any other preference leaves bPrefer true, so
                    // every target is preferred. A target that is not preferred has already been
                    // counted for pMinUnit before it is skipped here.
                    switch (ePreAttack)
                    {
                        case stCardInfo.e_PreAttack.tank:
                            bPrefer = (eTankDeal == stCardInfo.e_TankDeal.tankPhysics || eTankDeal == stCardInfo.e_TankDeal.tankMagic);
                            break;
                        case stCardInfo.e_PreAttack.dealer:
                            bPrefer = (eTankDeal == stCardInfo.e_TankDeal.dealerPhysics || eTankDeal == stCardInfo.e_TankDeal.dealerMagic);
                            break;
                    }

                    if (bPrefer == false)
                    {
                        continue;
                    }

                    if (fDistance < fMinPreferDistance)
                    {
                        fMinPreferDistance = fDistance;
                        pMinPreferUnit = pUnitTemp;
                    }

                    if (fDistance > fMaxDistance)
                    {
                        fMaxDistance = fDistance;
                        pMaxPreferUnit = pUnitTemp;
                    }
                }
            }
        }

		//탱커냐 딜러냐 리턴해줌.
        if (ePreAttack == stCardInfo.e_PreAttack.dealer)
        {
            // A dealer preference returns the farthest matching dealer, and any other preference
            // the nearest match. When no target matches the role, the plain nearest target is the
            // fallback. E.g. a dealer-preferring monster with dealers at 4 and 9 and a tank at 2
            // in range picks the dealer at 9; with no dealer in range it picks the tank at 2.
            if (pMaxPreferUnit != null)
            {
                return pMaxPreferUnit;
            }
        }
        else
        {
            if (pMinPreferUnit != null)
            {
                return pMinPreferUnit;
            }
        }
        return pMinUnit;
    }

    /// <summary>
    /// Nearest in-range attackable target by 2D distance, excluding non-user targets whose monster
    /// info is in a self-destruct count. No role preference and no sticky target apply.
    /// </summary>
    public CUnit SearchToNearestEnemyAutoMonster(CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        CUnit pMinUnit = null;
        float fMinDistance = 99999.0f;

        CUnit pUnitTemp = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];
            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                if(pUnitTemp.eUnitType != CUnit.e_UnitType.user)
                {
                    if(pUnitTemp.pMonsterInfo.bSelfDestructCount == true)
                        continue;
                }

                float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                if ((bSearchRange == true && fDistance < pUnit.sCardInfo.fSearchRange) || bSearchRange == false)
                {
                    if (fDistance < fMinDistance)
                    {
                        fMinDistance = fDistance;
                        pMinUnit = pUnitTemp;
                    }
                }
            }
        }

        return pMinUnit;
    }


    /// <summary>
    /// Nearest in-range target that is not a user unit. AttackAble runs with bTryAttack false, so
    /// this loop applies the half-second spawn delay and the self-destruct exclusion itself. The
    /// body-hit and roll-invulnerability checks of the try-attack path do not apply.
    /// </summary>
    public CUnit SearchToNearestEnemyAutoObject(CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        CUnit pMinUnit = null;
        float fMinDistance = 99999.0f;

        CUnit pUnitTemp = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];
            if (AttackAble(pUnit, pUnitTemp, false, bDieCheck) == true)
            {
                //0.5초 이후에 타겟을 잡는다
                if (Time.time < pUnitTemp.fSpawnTime + 0.50f)
                {
                    continue;
                }



                if (pUnitTemp.eUnitType == CUnit.e_UnitType.user)
                {
                    continue;
                }
                if (pUnitTemp.eUnitType != CUnit.e_UnitType.user)
                {
                    if (pUnitTemp.pMonsterInfo.bSelfDestructCount == true)
                        continue;
                }

                float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                if ((bSearchRange == true && fDistance < pUnit.sCardInfo.fSearchRange) || bSearchRange == false)
                {
                    if (fDistance < fMinDistance)
                    {
                        fMinDistance = fDistance;
                        pMinUnit = pUnitTemp;
                    }
                }
            }
        }

        return pMinUnit;
    }

    /// <summary>
    /// Nearest drop item by 2D distance from pUnit to the item's transform position. Only non-null,
    /// active items whose fTimeDelay is exactly zero are considered, under the same range rule as
    /// the unit searches. The item list is fetched from the item manager on each iteration. Returns
    /// null when no item qualifies.
    /// </summary>
    public CDropItem SearchToNearestEnemyAutoDropItem(CUnit pUnit, bool bSearchRange = true, bool bDieCheck = true)
    {
        CDropItem pMinUnit = null;
        CDropItem pUnitTemp = null;
        float fMinDistance = 99999.0f;

        CItemManager pItemManager = (CItemManager)Manager(EManagerID.MI_ITEM_MANAGER);
        for (int i = 0; i < pItemManager.GetDropItem().Count; ++i)
        {
            pUnitTemp = pItemManager.GetDropItem()[i];

            if (pUnitTemp == null)
            {
                continue;
            }

            if (pUnitTemp.bActive == false)
            {
                continue;
            }

            if (pUnitTemp.fTimeDelay != 0f)
            {
                continue;
            }

            float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.transform.position);

            if ((bSearchRange == true && fDistance < pUnit.sCardInfo.fSearchRange) || bSearchRange == false)
            {
                if (fDistance < fMinDistance)
                {
                    fMinDistance = fDistance;
                    pMinUnit = pUnitTemp;
                }
            }
        }
        return pMinUnit;
    }

   

    /// <summary>
    /// Chooses the attackable target whose projected screen position is closest to the camera's
    /// fixed aim point, after dropping any unit whose iIndex appears in lstExcludeUnit. The
    /// exclusion list is scanned linearly for every unit.
    /// </summary>
    public CUnit AutoFireSearchScreenToNearestEnemy(CUnit pUnit, bool bDieCheck = true, List<int> lstExcludeUnit = null)
    {
        

        CCameraManager pCameraManager = (CCameraManager)Manager(EManagerID.MI_CAMERA_MANAGER);

        CUnit pMinUnit = null;
        CUnit pUnitTemp = null;
        float fMinDistance = 99999.0f;

        bool bCloseTarget = false;
        // A count of two or fewer covers one user facing one enemy, for example. The flag matters
        // only for the minimum-distance skip further down.
        if(m_lstUnit.Count <= 2)
        {
            //1:1의 상황에서 거리가 멀어서 조준경에 가리킬 수 없다 , 때문에 타겟을 지정해준다
            bCloseTarget = true;
        }

        //스킬을 사용하는 조준점은 고정되어 있기 때문에 현재 조준점(Center에 위치한 )을 가져온다 
        Vector3 v3AimSkillPoint = pCameraManager.pSoldierCamera.v3AimPoint;

        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];

            bool bAim = true;

            if (lstExcludeUnit != null && pUnitTemp != null)
            {
                for (int j = 0; j < lstExcludeUnit.Count; ++j)
                {
                    if (lstExcludeUnit[j] == pUnitTemp.iIndex)
                    {
                        bAim = false;
                        break;
                    }
                }
            }

            if (bAim == false)
            {
                continue;
            }

            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                // With any joypad type other than normal, targets closer than 5 units in 2D are
                // skipped, unless the list holds two units or fewer. With the normal type no
                // distance filter applies here.
                if (CSingleton<CInput>.Instance.eJoypadType != CInput.e_JoypadType.normal
                    && CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition) < 5.0f
                    && bCloseTarget == false)
                {
                    continue;
                }

                // Uses the same shared v3Temp projection as SearchScreenToNearestEnemy, but the
                // distance is measured from the aim point, not the origin.
                pCameraManager.Convert3Dto2D(pUnitTemp.pMove.vPosition, ref CDefine.v3Temp);
                CDefine.v3Temp.z = 0.0f;
                float fDistance = Vector3.Distance(v3AimSkillPoint, CDefine.v3Temp);
                if (fDistance < fMinDistance)
                {
                    fMinDistance = fDistance;
                    pMinUnit = pUnitTemp;
                }
            }
        }

        return pMinUnit;
    }

	//현재 PC 스킬용으로 사용중        
    public CUnit AutoFireSearchToNearestEnemy(CUnit pUnit,
        bool bSearchRange = true,
        bool bDieCheck = true,
        List<int> lstExcludeUnit = null)
    {
        // Nearest attackable target by 2D distance, using the same exclusion list as the screen
        // version plus input-dependent distance bands. The sticky window here lasts five seconds
        // after fTargetUnitTime, against one second in SearchToNearestEnemy. A previous target
        // that is still attackable is returned without any range or band filter.
        CUnit pMinUnit = null;
        CUnit pUnitTemp = null;
        float fMinDistance = 99999.0f;
        float fTargetUnitTime = pUnit.pUnitInfo.fTargetUnitTime + 5.0f;

        if (Time.time < fTargetUnitTime)
        {
            pUnitTemp = GetUnit(pUnit.pUnitInfo.iTargetUnitIndex, bDieCheck);
            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                return pUnitTemp;
            }
        }

        bool bCloseTarget = false;
        if (m_lstUnit.Count <= 2)
        {
            //1:1의 상황에서 거리가 멀어서 조준경에 가리킬 수 없다 , 때문에 타겟을 지정해준다
            bCloseTarget = true;
        }

        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnitTemp = m_lstUnit[i];

            bool bAim = true;
            if (lstExcludeUnit != null && pUnitTemp != null)
            {
                for (int j = 0; j < lstExcludeUnit.Count; ++j)
                {
                    if (lstExcludeUnit[j] == pUnitTemp.iIndex)
                    {
                        bAim = false;
                        break;
                    }
                }
            }

            if (bAim == false)
            {
                continue;
            }

            if (AttackAble(pUnit, pUnitTemp, true, bDieCheck) == true)
            {
                // With the normal joypad type only targets within 10 units qualify. With any other
                // type, targets nearer than 5 are skipped unless two or fewer units exist. E.g. a
                // target at 7 is kept in both modes; one at 3 is kept only in normal mode or in a
                // one-to-one case; one at 12 is kept only outside normal mode.
                if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal)
                {
                    //타겟에 가까워졌을 때 공격
                    if (CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition) > 10.0f)
                    {
                        continue;
                    }
                }
                else if (CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition) < 5.0f
                    && bCloseTarget == false)
                {
                    //모바일의 경우 원거리 타격을 시도
                    continue;
                }

                float fDistance = CDefine.GetDistance2D(pUnit.pMove.vPosition, pUnitTemp.pMove.vPosition);

                // The search-range test applies on top of these bands, so in normal mode the
                // effective limit is the smaller of 10 and fSearchRange.
                if ((bSearchRange == true && (fDistance < pUnit.sCardInfo.fSearchRange)) || bSearchRange == false)
                {
                    if (fDistance < fMinDistance)
                    {
                        fMinDistance = fDistance;
                        pMinUnit = pUnitTemp;
                    }
                }
            }
        }

        return pMinUnit;
    }

    // 서로 아군 적 판별해서 해당되는 대상인지를 리턴
    public bool AttackAble(CUnit pAttack, CUnit pTarget, bool bTryAttack = false, bool bDieCheck = true, bool bTeleportIgnore = false)
    {
        // The checks before the type rules reject a null attacker or target, one without unit info
        // or already destroyed, a dead target when bDieCheck is set, and self-targeting. Because
        // of them, the field reads further down run only on non-null units that have unit info.
        if (pAttack == null)
        {
            return false;
        }

        if (pAttack.pUnitInfo == null)
        {
            return false;
        }

        if (pAttack.bDestroy == true)
        {
            return false;
        }

        if (pTarget == null)
        {
            return false;
        }

        if (pTarget.pUnitInfo == null)
        {
            return false;
        }

        if (pTarget.bDestroy == true)
        {
            return false;
        }

        if (bDieCheck && pTarget.pUnitInfo.bDied == true)
        {
            return false;
        }

        if (pAttack.iIndex == pTarget.iIndex)
        {
            return false;
        }

        if (pTarget.eUnitType != CUnit.e_UnitType.user
            && pTarget.eUnitType != CUnit.e_UnitType.Pet
            && pTarget.sCardInfo.bClick == true)
        {
            // 제거용 유닛들은 타게팅 하지 않게 한다.
            return false;
        }

        // User units with bUseAuto false are never targets, whatever the attacker.
        if (pTarget.eUnitType == CUnit.e_UnitType.user && pTarget.bUseAuto == false)
        {
            return false;
        }

        // bTryAttack selects one of two extra sets of checks. Without it, a user target with
        // bThePause false, card index 0 and bSkillUnbeatAble set is rejected. With it, non-user
        // non-pet targets in a self-destruct count or flagged bBodyHit are rejected, and user or
        // pet targets are rejected while Time.time is before fUnBeatableHanjoRoll.
        if (bTryAttack == false)
        {
            if (pTarget.eUnitType == CUnit.e_UnitType.user
                && pTarget.bThePause == false
                && pTarget.sCardInfo.iIndex == 0
                && pTarget.pPlayerInfo.bSkillUnbeatAble == true)
            {
                return false;
            }
        }
        else
        {
            // E.g. a unit spawned at 12.0 can first be hit when Time.time reaches 12.5.
            if (Time.time < pTarget.fSpawnTime + 0.50f)
            {
                //타격을 시도하는 경우 , 0.5초간은 타격 불가능
                return false;
            }

            if (pTarget.eUnitType != CUnit.e_UnitType.user && pTarget.eUnitType != CUnit.e_UnitType.Pet)
            {
                if (pTarget.pMonsterInfo.bSelfDestructCount == true)
                {
                    return false;
                }

                if (pTarget.sCardInfo.bBodyHit == true)
                {
                    return false;
                }
            }
            else
            {
                if (Time.time < pTarget.pUnitInfo.fUnBeatableHanjoRoll)
                {
                    return false;
                }
            }
        }

        // The attacker's type decides which pairs are enemies. Any combination that does not
        // return true inside the switch, including attacker types without a case, falls through to
        // false.
        switch (pAttack.eUnitType)
        {
            case CUnit.e_UnitType.user:
            case CUnit.e_UnitType.mercenary:
                {
					// A user against a user with a different btPVPTeam is an enemy pair. When only
					// checking, with bTryAttack false, the target is still rejected while
					// Time.time is at or before any of its four unbeatable timestamps. An actual
					// attack attempt skips these four and relies on the roll test above.
					if (pAttack.eUnitType == CUnit.e_UnitType.user
                        && pTarget.eUnitType == CUnit.e_UnitType.user
                        && pAttack.pUser.pUserInfo.btPVPTeam != pTarget.pUser.pUserInfo.btPVPTeam)
                    {
                        if (bTryAttack == false)
                        {
                            if (Time.time <= pTarget.pUnitInfo.fUnBeatableTime)
                            {
                                return false;
                            }

                            if (Time.time <= pTarget.pUnitInfo.fUnBeatableFinalShot)
                            {
                                return false;
                            }

                            if (Time.time <= pTarget.pUnitInfo.fUnBeatableHanjoRollInvisible)
                            {
                                return false;
                            }

                            if (Time.time <= pTarget.pUnitInfo.fUnBeatableHanjoRoll)
                            {
                                return false;
                            }
                        }


                        return true;
                    }
                    else if (pTarget.eUnitType == CUnit.e_UnitType.monster && pAttack.sCardInfo.iIndex == 0)
                    {
                        // Users and mercenaries with card index 0 may hit monsters and Objects
                        // whose eObType is player. Same-team users, and attackers with a non-zero
                        // card index, reach the break and so return false.
                        return true;
                    }
                    else if (pTarget.eUnitType == CUnit.e_UnitType.Object && pTarget.sCardInfo.eObType == stCardInfo.e_ObType.player
						&& pAttack.sCardInfo.iIndex == 0)
					{
                        return true;
                    }
                    break;
                }
            case CUnit.e_UnitType.monster:
                {
                    // Monsters target users and mercenaries only when the target's card index is
                    // 0, and they also target Objects whose eObType is monster.
                    if (pTarget.eUnitType == CUnit.e_UnitType.user
                        || pTarget.eUnitType == CUnit.e_UnitType.mercenary)
                    {
                        if (pTarget.sCardInfo.iIndex == 0)
                        {
                            return true;
                        }
                    }
                    else if (pTarget.eUnitType == CUnit.e_UnitType.Object
                        && pTarget.sCardInfo.eObType == stCardInfo.e_ObType.monster)
                    {
                        return true;
                    }
                    break;
                }
            case CUnit.e_UnitType.Object:
                {
                    // Objects pick targets by eObAttackType: none hits nothing, monster hits
                    // monsters, player hits users and mercenaries with card index 0, Object hits
                    // other Objects, and all is handled below.
                    switch (pAttack.sCardInfo.eObAttackType)
                    {
                        case stCardInfo.e_ObType.none:
                            break;
                        case stCardInfo.e_ObType.monster:
                            {
                                if (pTarget.eUnitType == CUnit.e_UnitType.monster)
                                {
                                    return true;
                                }
                            }
                            break;
                        case stCardInfo.e_ObType.player:
                            {
                                if (pTarget.eUnitType == CUnit.e_UnitType.user || pTarget.eUnitType == CUnit.e_UnitType.mercenary)
                                {
                                    if (pTarget.sCardInfo.iIndex == 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                        case stCardInfo.e_ObType.Object:
                            {
                                if (pTarget.eUnitType == CUnit.e_UnitType.Object)
                                {
                                    return true;
                                }
                            }
                            break;
                        case stCardInfo.e_ObType.all:
                            {
                                // Under all, any non-user target is accepted outright. A user
                                // target must be past all four unbeatable timestamps and have card
                                // index 0, and these timers are checked whether or not bTryAttack
                                // is set.
                                if (pTarget.eUnitType == CUnit.e_UnitType.user)
                                {
                                    if (Time.time <= pTarget.pUnitInfo.fUnBeatableTime)
                                    {
                                        return false;
                                    }

                                    if (Time.time <= pTarget.pUnitInfo.fUnBeatableFinalShot)
                                    {
                                        return false;
                                    }

                                    if (Time.time <= pTarget.pUnitInfo.fUnBeatableHanjoRollInvisible)
                                    {
                                        return false;
                                    }

                                    if (Time.time <= pTarget.pUnitInfo.fUnBeatableHanjoRoll)
                                    {
                                        return false;
                                    }

                                    if (pTarget.sCardInfo.iIndex == 0)
                                    {
                                        return true;
                                    }

                                    return false;
                                }

                                return true;
                            }
                    }
                    break;
                }
        }

        return false;
    }

    /// <summary>
    /// Applies bEnable to every collision of each unit that pAttack may not attack under the
    /// try-attack rules. That set includes allies but also pAttack itself, destroyed or dead units,
    /// units under half a second old and any other rejected target. Objects with eObType none keep
    /// their collision as it is.
    /// </summary>
    public void CollisionEnableAllience(bool bEnable, CUnit pAttack)
    {
        CUnit pUnit = null;

        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            if (AttackAble(pAttack, pUnit, true) == false)
            {
                if (pUnit != null
                    && pUnit.pUnitInfo != null
                    && pUnit.eUnitType == CUnit.e_UnitType.Object
                    && pUnit.sCardInfo.eObType == stCardInfo.e_ObType.none)
                {
                    continue;
                }

                pUnit.EnableAllCollision(bEnable);
            }
        }
    }

    //지속적으로 진행되고 있던 충돌 검사 조건에 붙은 원 정보 퍼셉트 내용을 리프레시 시켜준다 
    public void CollisionResetAllience(CUnit pAttack)
    {
        // For the same set of units that AttackAble rejects, body collision is switched to one-hit
        // mode and weapon collision is turned off.
        CUnit pUnit = null;

        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            if (AttackAble(pAttack, pUnit, true) == false)
            {
                pUnit.EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);
                pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false, 0);
            }
        }
    }


    //퀘스트 클리어 시점에 모든 몬스터를 제거합니다.
    public void ClearAllMonster()
    {
        // Works in two passes: the first fills the reusable m_DestroyUnit list and the second
        // force-removes each entry. Removing inside the first loop would shrink m_lstUnit under
        // its running index. Clickable units get scripted triggers in place of collection.
        CTriggerManager pTrigger = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        // Clearing first stops units collected by an earlier call from being removed again.
        m_DestroyUnit.Clear();

        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            if (pUnit == null)
                continue;

            // A living clickable unit first loses any pending fade-out and die triggers, so none
            // run twice. It then gets a clearQuestTarget monster skill and a 0.3-second alpha fade
            // now, plus die and remove triggers two seconds later. Dead clickable units are left
            // as they are.
            if (pUnit.sCardInfo.bClick == true)
            {
                if (pUnit.pUnitInfo.bDied == true)
                {
                    continue;
                }
                pTrigger.RemoveTrigger(pUnit.iIndex, typeof(CTriggerSetSkinnedMeshTextureAlphaFadeOut));
                pTrigger.RemoveTrigger(pUnit.iIndex, typeof(CTriggerUnitStateDie));
                pTrigger.CreateTrigger(new CTriggerCreateMonsterSkill(Time.time, 0.0f, pUnit.iIndex, stMonsterSkill.e_Type.clearQuestTarget, true, true));
                pTrigger.CreateTrigger(new CTriggerRemoveUnit(Time.time + 2.0f, 0.0f, pUnit.iIndex));
                pTrigger.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 0.3f, pUnit.sVisualIndex, "_Color"));
                pTrigger.CreateTrigger(new CTriggerUnitStateDie(Time.time + 2.0f, 0.0f, pUnit.iIndex));
            }
            else if (pUnit.bDestroy == true)
            {
                m_DestroyUnit.Add(pUnit);
            }
            else if (pUnit.eUnitType != CUnit.e_UnitType.user
                && pUnit.eUnitType != CUnit.e_UnitType.Pet
                && pUnit.pUnitInfo != null
                && pUnit.pUnitInfo.bDied == true)
            {
                m_DestroyUnit.Add(pUnit);
            }
            else
            {
                // Units spawned by a parent skill are collected at once, except ginger1 units,
                // which are collected here only when dead. A living ginger1 unit falls through to
                // the general checks below.
                if (pUnit.eParentSkillType != stSkillInfo.e_Type.none)
                {
                    if (pUnit.eParentSkillType == stSkillInfo.e_Type.ginger1)
                    {
                        if (pUnit.pUnitInfo.bDied == true)
                        {
                            m_DestroyUnit.Add(pUnit);
                            continue;
                        }
                    }
                    else
                    {
                        m_DestroyUnit.Add(pUnit);
                        continue;
                    }

                }
                // Every remaining unit is collected unless it lacks unit info, is dead, or is a
                // user or pet, so live monsters, objects and mercenaries all end up removed.
                if (pUnit.pUnitInfo == null)
                    continue;
                if (pUnit.pUnitInfo.bDied == true)
                    continue;
                if (pUnit.eUnitType == CUnit.e_UnitType.user)
                    continue;
                if (pUnit.eUnitType == CUnit.e_UnitType.Pet)
                    continue;
                m_DestroyUnit.Add(pUnit);
                continue;
            }
        }

        for (int i = 0; i < m_DestroyUnit.Count; ++i)
        {
            pUnit = m_DestroyUnit[i];
            if (pUnit == null)
                continue;

            // bForce with a zero delay releases everything immediately and takes the unit out of
            // m_lstUnit directly, even if it was already marked destroyed.
            RemoveUnit(pUnit.iIndex, false, 0.0f, true);
        }

        ClearReserveCreateMonster();
    }

    //모든 몬스터 셀프 파괴(자폭)
    public void AllMonsterSelfDestruct()
    {
        // Ends every living non-user unit. Card indexes 1 and 200002 are rescheduled on triggers,
        // Objects are skipped, and every other unit that passes the checks receives monster skill
        // 2202 through the AI manager.
        CTriggerManager pTrigger = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            if (pUnit == null)
                continue;

            if (pUnit.pUnitInfo == null)
                continue;
            if (pUnit.pUnitInfo.bDied == true)
                continue;
            if (pUnit.eUnitType == CUnit.e_UnitType.user)
                continue;

            // Existing remove, fade and die triggers are cleared first, so the new schedule
            // replaces them: a one-second fade starting now, death at +0.5 seconds and removal at
            // +1 second.
            if (pUnit.sCardInfo.iIndex == 1 || pUnit.sCardInfo.iIndex == 200002)
            {
                // 화살일 경우에는 바로 즉시 제거해줌
                pTrigger.RemoveTrigger(pUnit.iIndex, typeof(CTriggerRemoveUnit));
                pTrigger.RemoveTrigger(pUnit.iIndex, typeof(CTriggerSetSkinnedMeshTextureAlphaFadeOut));
                pTrigger.RemoveTrigger(pUnit.iIndex, typeof(CTriggerUnitStateDie));
                pTrigger.CreateTrigger(new CTriggerRemoveUnit(Time.time + 1.0f, 0.0f, pUnit.iIndex));
                pTrigger.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time, 1.0f, pUnit.sVisualIndex, "_Color"));
                pTrigger.CreateTrigger(new CTriggerUnitStateDie(Time.time + 0.5f, 0.0f, pUnit.iIndex));
            }
            else if (pUnit.eUnitType == CUnit.e_UnitType.Object)
            {
                // ================================
                // 장애물이나 함정이 끼인 경우를 위해서 오브젝트의 경우에는 자폭시키지 않는다
                // ================================
                continue;
            }
            else
            {
                // Units without an animator controller, or whose bDieEvent is already set, are
                // skipped.
                if (pUnit.pAnimatorController == null)
                {
                    continue;
                }

                if (pUnit.pUnitInfo.bDieEvent == true)
                {
                    continue;
                }

                CAIManager pManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
                pManager.CreateMonsterSkill(pUnit, 2202, true, true, true, false);
            }
        }
    }

    //퀘스트 클리어 시점에 모든 몬스터의 행동을 정지합니다.
    public void AllMonsterMotionStop()
    {
        // The position of the selected user unit from GetUserUnit is the reference that decides
        // which monsters freeze.
        Vector3 v3Hero = GetUserUnit().pMove.vPosition;

        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            if (pUnit == null)
                continue;

            if (pUnit.pUnitInfo == null)
                continue;
            if (pUnit.pUnitInfo.bDied == true)
                continue;
            if (pUnit.eUnitType == CUnit.e_UnitType.user)
                continue;
            if (pUnit.eUnitType == CUnit.e_UnitType.Object)
                continue;
            if (pUnit.pAnimatorController == null)
            {
                continue;
            }

            if (pUnit.pMonsterInfo != null)
            {
                // A monster freezes if its z is greater than the hero's, or if it has neither
                // rushEndDisappear nor rushAttackEndDisappear. Only a monster at or below the
                // hero's z that has one of those rush skills keeps moving; e.g. with the hero at z
                // 10, a rusher at z 8 continues and a rusher at z 12 stops.
                if (pUnit.pMove.vPosition.z > v3Hero.z
                    || (pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushEndDisappear) == null
                    && pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.rushAttackEndDisappear) == null))
                {
                    // bMotionStop marks the freeze and AllMonsterMostionStart clears it. Only
                    // units that have monster info are affected.
                    pUnit.pUnitInfo.bMotionStop = true;
                    pUnit.pMonsterInfo.ClearDontMoveSkill();// 이동중지 스킬 클리어
                    pUnit.Idle(false);
                }
            }
        }
    }

    /// <summary>
    /// Sets animator state 31, with false, on every living unit that is neither user nor Object and
    /// has an animator controller. Unlike the stop routine, it neither sets bMotionStop nor touches
    /// skills.
    /// </summary>
    public void AllMonsterMotionDie()
    {
        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            if (pUnit == null)
                continue;

            if (pUnit.pUnitInfo == null)
                continue;
            if (pUnit.pUnitInfo.bDied == true)
                continue;
            if (pUnit.eUnitType == CUnit.e_UnitType.user)
                continue;
            if (pUnit.eUnitType == CUnit.e_UnitType.Object)
                continue;
            if (pUnit.pAnimatorController == null)
            {
                continue;
            }

            pUnit.pAnimatorController.SetAnimState(31, false);
        }
    }

    //퀘스트 클리어 시점에 모든 몬스터의 행동 복구합니다.
    public void AllMonsterMostionStart()
    {
        // Reverses the freeze for the same filtered set of units. It clears bMotionStop, returns
        // each unit to idle, then replays the skills saved in lstMonsterSkillBackup through the AI
        // manager.
        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            if (pUnit == null)
                continue;

            if (pUnit.pUnitInfo == null)
                continue;
            if (pUnit.pUnitInfo.bDied == true)
                continue;
            if (pUnit.eUnitType == CUnit.e_UnitType.user)
                continue;
            if (pUnit.eUnitType == CUnit.e_UnitType.Object)
                continue;
            if (pUnit.pAnimatorController == null)
            {
                continue;
            }
            //motion stop 플래그를 off 시켜준다.
            pUnit.pUnitInfo.bMotionStop = false;

            pUnit.Idle(false);

            //멈춰있는 몬스터들은 다시 풀어준다
            if (pUnit.pMonsterInfo != null)
            {
                CAIManager pManager = (CAIManager)Manager(EManagerID.MI_AI_MANAGER);
                for (int j = 0; j < pUnit.pMonsterInfo.lstMonsterSkillBackup.Count; ++j)
                {
                    pManager.CreateMonsterSkill(pUnit, pUnit.pMonsterInfo.lstMonsterSkillBackup[j], true, true, true, false);
                }
                // The backup is emptied after the replay, so a second call does not start the same
                // skills again.
                pUnit.pMonsterInfo.lstMonsterSkillBackup.Clear();
            }
        }
    }
}
