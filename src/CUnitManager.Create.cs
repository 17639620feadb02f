/*
 * Spawns monsters and keeps the unit list that the rest of the manager searches. Queued spawn
 * requests are taken off a queue one at a time, no more than once every 0.1 seconds of game time.
 * Each one goes through CreateMonster, which picks a spawn point, builds the unit with its
 * visuals, animation, AI and timed triggers, and adds it to m_lstUnit. Cards flagged as characters
 * are sent to CreateUserMonster instead. Event and challenge maps can also spawn monsters from a
 * timer or restore them from saved dungeon progress. m_bPreLoadDamageProcess makes the code change
 * visuals at once instead of scheduling triggers, and skips event spawning. The lookup helpers
 * scan m_lstUnit in order and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public partial class CUnitManager:CManager
{
    /// <summary>
    /// Handles at most one queued spawn each time more than 0.1 s of Time.time has passed since the
    /// last check. For example, if the last check was at 5.00, a call at 5.05 does nothing, and a
    /// call at 5.11 handles one entry and stores 5.11.
    /// </summary>
    void UpdateReserveCreateMonster()
    {
        if (m_fReserveCreateMonster + 0.1f < Time.time)
        {
            // The timestamp is updated before the queue is checked, so an empty queue also
            // restarts the 0.1 s wait.
            m_fReserveCreateMonster = Time.time;
            if (m_queueReserveCreateMonster.Count == 0)
            {
                return;
            }

            stReserveCreateMonster tInfo = m_queueReserveCreateMonster.Dequeue();
            // An entry whose monster index is 0 has already been dequeued at this point, so it is
            // thrown away and nothing spawns.
            if (tInfo.iMonsterIndex == 0)
            {
                return;
            }

            // Entries dequeued while the monster-die event is active are dropped, not put back in
            // the queue.
            if (CSingleton<CClient>.Instance.pGameMode.bMonsterDieEvent)
            {
                return;
            }

            CUnit pUnit = CreateMonster(tInfo.iActionIndex, tInfo.btSection, tInfo.iMonsterIndex, tInfo.strRegenIndex,
                tInfo.v3Position, tInfo.fDegree, tInfo.strGroup);
            if (pUnit == null)
            {
                return;
            }

            // bSpawnMonster is copied only when CreateMonster returned a unit. A request that
            // produced no unit is lost.
            pUnit.bSpawnMonster = tInfo.bSpawnMonster;
            CMapManager pMapManager = (CMapManager) Manager(EManagerID.MI_MAP_MANAGER);
            CMapAction pMapAction = pMapManager.GetMapAction(tInfo.iActionIndex);

            // On guild_newraid maps, the monster that matches the stored raid monster index takes
            // the stored remaining HP. Only biHP changes, so it can start below its max HP. A
            // nonzero wave fHP further down will overwrite this value.
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid &&
                tInfo.iMonsterIndex == CSingleton<CGlobalUI>.Instance.m_iNewRaidMonsterIndex)
            {
                pUnit.pUnitInfo.biHP = CSingleton<CGlobalUI>.Instance.m_biNewRaidMonsterRestHP;
            }

            if (pMapAction != null)
            {
                switch (pMapAction.eAction)
                {
                    case CMapAction.e_Action.createMonster:
                    {
                        CMapActCreateMonster pCreateMonster = (CMapActCreateMonster) pMapAction;
                        // Stores the new unit's index in the create action so the action can keep
                        // track of the units it spawned.
                        pCreateMonster.SetSaveUnit(pUnit.iIndex);
                        break;
                    }
                    case CMapAction.e_Action.waveInvoke:
                    {
                        CMapActWaveInvoke pWaveInvoke = (CMapActWaveInvoke) pMapAction;
                        // Wave actions also store the section, so a unit is tied to one section of
                        // the wave.
                        pWaveInvoke.SetSaveUnit(pUnit.iIndex, tInfo.btSection);

                        if (pMapManager.dicWaveInfo.ContainsKey(pWaveInvoke.iWaveIndex))
                        {
                            var sWaveInfo = pMapManager.dicWaveInfo[pWaveInvoke.iWaveIndex];
                            // Each nonzero wave multiplier replaces that stat with the value times
                            // 100, cut to an int. For example, fAttack 1.5 gives biAttack 150, and
                            // fHP 2.25 sets both biHP and biMaxHP to 225. A value of 0 keeps the
                            // stat CreateMonster gave the unit.
                            if (sWaveInfo.fAttack != 0.0f)
                            {
                                pUnit.pUnitInfo.biAttack = (int) (sWaveInfo.fAttack * 100);
                            }

                            if (sWaveInfo.fDeffence != 0.0f)
                            {
                                pUnit.pUnitInfo.biDeffence = (int) (sWaveInfo.fDeffence * 100);
                            }

                            if (sWaveInfo.fHP != 0.0f)
                            {
                                pUnit.pUnitInfo.biHP = pUnit.pUnitInfo.biMaxHP = (int) (sWaveInfo.fHP * 100);
                            }
                        }

                        break;
                    }
                }
            }

            // Set only after a spawn succeeds. UpdateCreateEventMonster waits for this flag before
            // its event timer can fire.
            m_bCheckedMonsterCreate = true;
        }
    }

    void UpdateCreateEventMonster()
    {
        // While the preload damage pass runs, neither the event spawn nor the challenge restore
        // below takes place.
        if (m_bPreLoadDamageProcess == true)
        {
            return;
        }

        //몬스터 이벤트 맵일 때
        CMapManager pMapManager = (CMapManager) Manager(EManagerID.MI_MAP_MANAGER);
        if (pMapManager.sMapInfo.bEventMonster)
        {
            // Fires once when the timer is armed (nonzero) and its time has passed. Resetting it
            // to 0 disarms it until other code sets it again.
            if (m_bCheckedMonsterCreate == true && m_fEventMonsterTime != 0.0f &&
                m_fEventMonsterTime < Time.time)
            {
                m_fEventMonsterTime = 0;

                string strDegreeIndex = pMapManager.GetFirstRegen();
                Vector3 position = GetUserUnit().pMove.vPosition;
                // The spawn point is the user unit's position moved along x. On stage 20 with
                // iReturnCount 0 the offset is exactly 3. Otherwise it is a random value from 2 to
                // 3. CreateMonster adds no random spread for monster index 1 on stage 20, so in
                // that case the +3 point is used exactly.
                if (CSingleton<CClient>.Instance.pUser.pUserInfo.iReturnCount == 0 && pMapManager.GetStage() == 20)
                {
                    position.x += 3.0f;
                }
                else
                {
                    position.x += Random.Range(2.0f, 3.0f);
                }

                // Spawns card index 1 with no map action or section. fDegree is left at its
                // default 0, so the monster fades in.
                CreateMonster(0, 0, 1, strDegreeIndex, position);
            }
        }

        if (m_bChallengeActive == false)
        {
            // The latch is set before the map type is checked, so this block runs once per session
            // flag whatever the map type.
            m_bChallengeActive = true;
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.challenge ||
                pMapManager.sMapInfo.eType == stMapInfo.e_Type.boss ||
                pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
            {
                // Chooses the saved progress record: challenge maps use the challenge info, boss
                // maps the boss info, and time maps the list entry at usMapNo - 1 (map number 1
                // uses element 0).
                cDungeonSaveInfo pDungeonChallengeInfo =
                    CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonChallengeInfo;
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.boss)
                {
                    pDungeonChallengeInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pDungeonBossInfo;
                }
                else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
                {
                    pDungeonChallengeInfo =
                        CSingleton<CClient>.Instance.pUser.pUserInfo.lstDungeonTimeInfo[
                            pMapManager.sMapInfo.usMapNo - 1];
                }

                if (pDungeonChallengeInfo.lstMon.Count != 0)
                {
                    CUIManager pUIManager = (CUIManager) Manager(EManagerID.MI_UI_MANAGER);

                    string strDegreeIndex = pMapManager.GetFirstRegen();
                    cDungeonSaveInfo.cMon pMonInfo = null;
                    // Each saved monster is recreated at its saved position from the first regen
                    // point. Its saved HP and max HP replace the card values. Boss and boss_hp
                    // grades also update the boss HP display.
                    for (int i = 0; i < pDungeonChallengeInfo.lstMon.Count; ++i)
                    {
                        pMonInfo = pDungeonChallengeInfo.lstMon[i];
                        CUnit pCreateUnit = CreateMonster(0, 0, pMonInfo.iIndex, strDegreeIndex, pMonInfo.v3Pos, 0, "");
                        pCreateUnit.pUnitInfo.biHP = pMonInfo.biHP;
                        pCreateUnit.pUnitInfo.biMaxHP = pMonInfo.biMaxHP;
                        if (pCreateUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss ||
                            pCreateUnit.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
                        {
                            pUIManager.UpdateBossHP(pCreateUnit, pCreateUnit.pUnitInfo.biMaxHP);
                        }
                    }

                    // The destroy count is set to the number of monsters restored, not the number
                    // the map would spawn normally.
                    pMapManager.SetConDestroyCount(pDungeonChallengeInfo.lstMon.Count);
                }
            }
        }
    }

    /// <summary>
    /// Builds a player-character unit that acts as a monster, for cards whose bCharacter flag is
    /// set. All such units belong to one pseudo-user with sequence long.MaxValue. That user is
    /// created and registered on the first call only, so its name comes from the first character
    /// spawned. Every later call adds another character to the same user.
    /// </summary>
    public CUnit CreateUserMonster(stCardInfo sCardInfo, Vector3 v3CreatePoint, List<stMapRegen> lstMapRegen)
    {
        CLanguageControl pLangControl =
            (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CCharacterControl pCharControl =
            (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = pCharControl.GetCharacterInfo(sCardInfo.iCharacterIndex);
        CUserControl pUserControl = (CUserControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);

        CUser pUser = pUserControl.GetUser(long.MaxValue);
        if (pUser == null)
        {
            pUser = new CUser();
            pUser.lUserSeq = long.MaxValue;
            pUser.pUserInfo = new CUserInfo {strName = pLangControl.GetText(sCharacterInfo.iCodeName), btPVPTeam = 1};
            pUserControl.AddUser(pUser);
        }
        // The character starts with 0 experience, is marked selected and uses the card's skin.
        CCharacter pCharacter = new CCharacter();
        pCharacter.iCharacterIndex = sCardInfo.iCharacterIndex;
        pCharacter.iExperience = 0;

        pCharacter.bSelected = true;
        pCharacter.iSkin = sCardInfo.iSkinIndex;
        pUser.pUserInfo.AddCharacter(pCharacter);

        // Only skill strings that start with 'a' become active skills. The rest of the string is
        // parsed as the skill index, and the slot is the list position plus one. For example,
        // "a1203" at position 0 gives index 1203 in slot 1. Entries that are skipped still use up
        // their slot number. int.Parse throws if the rest of the string is not an integer.
        for (byte i = 0; i < sCharacterInfo.lstSkill.Count; ++i)
        {
            CCharacter.cSkillInfo stSkillInfo = new CCharacter.cSkillInfo();
            if (sCharacterInfo.lstSkill[i][0] == 'a')
            {
                stSkillInfo.eActive = CCharacter.cSkillInfo.e_Active.active;
                stSkillInfo.iIndex = int.Parse(sCharacterInfo.lstSkill[i].Substring(1, sCharacterInfo.lstSkill[i].Length - 1));
                stSkillInfo.btSlot = (byte) (i + 1);
                stSkillInfo.SetSkillPower(1);
                pCharacter.SetSkill(stSkillInfo);
            }
        }

        CItemControl pItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        List<stEquipInfo> lstEquipInfo = pItemControl.GetCharEquipList(pCharacter.iCharacterIndex);
        // SetItemUpgrade is called with the same fixed arguments 1, 0, 0 for every equip entry in
        // the character's equip list.
        for (int i = 0; i < lstEquipInfo.Count; ++i)
        {
            stEquipInfo sEquipInfo = lstEquipInfo[i];
            pCharacter.SetItemUpgrade(sEquipInfo.iIndex, 1, 0, 0);
        }

        // Spawns as a user unit with a small +z facing vector. If that fails, the method returns
        // null and the pseudo-user keeps the added character.
        CUnit pUnit = CreateUser(pUser.lUserSeq, pCharacter, v3CreatePoint, new Vector3(0, 0, 0.01f));

        if (pUnit == null)
        {
            return null;
        }

        // Each equipped skill's max gauge is cut by 25%, and its current gauge starts at 75% of
        // the new max. For example, a max of 100 becomes 75 and the gauge starts at 56.25, so the
        // first skill comes sooner.
        for (byte i = 0; i < pUnit.pPlayerInfo.lstEquipSkill.Count; ++i)
        {
            CPlayerInfo.cEquipSkill pEquipSkill = pUnit.pPlayerInfo.lstEquipSkill[i];
            if (pEquipSkill != null)
            {
                pEquipSkill.fMaxSkillGage = pEquipSkill.fMaxSkillGage - pEquipSkill.fMaxSkillGage * 0.25f;
                pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage * 0.75f;
            }
        }

        // Registers the new unit as a team character of the pseudo-user, using the unit index and
        // the skin.
        pUser.pUserInfo.AddTeamCharacter(sCardInfo.iCharacterIndex, pUnit.iIndex, pUnit.pCharacter.iSkin);

        pUnit.pPlayerInfo.sCardInfo = sCardInfo;
        CMapManager pMapManager = (CMapManager) Manager(EManagerID.MI_MAP_MANAGER);
        // Stats depend on the map type. On guild_raid maps the card of the first monster in the
        // create action's monster set is used: attack and defence times 10, HP unscaled.
        // Day_of_week maps copy the current boss card times 100, and keep the stats CreateUser set
        // if there is no boss. All other maps use this card times 100, so biAttack 12 becomes
        // 1200.
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            CMapAction pMapAction = pMapManager.GetMapAction(CMapAction.e_Action.createMonster);
            if (pMapAction != null)
            {
                CMapActCreateMonster pCreateMonster = (CMapActCreateMonster) pMapAction;
                int iMonsterCard = pMapManager.GetMonsterSetIndex(pCreateMonster.lstMonsterIndex[0]);
                CCardControl pCardControl =
                    (CCardControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
                stCardInfo stCardInfo = pCardControl.GetCardInfo(iMonsterCard);
                pUnit.pUnitInfo.biAttack = stCardInfo.biAttack * 10;
                pUnit.pUnitInfo.biDeffence = stCardInfo.biDefence * 10;
                pUnit.pUnitInfo.biHP = pUnit.pUnitInfo.biMaxHP = stCardInfo.biHP;
            }
        }
        //일요보스일 때
        else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week)
        {
            CUnit pBossUnit = GetBossUnit();
            if (pBossUnit != null)
            {
                pUnit.pUnitInfo.biAttack = pBossUnit.sCardInfo.biAttack * 100;
                pUnit.pUnitInfo.biDeffence = pBossUnit.sCardInfo.biDefence * 100;
                pUnit.pUnitInfo.biHP = pUnit.pUnitInfo.biMaxHP = pBossUnit.sCardInfo.biHP * 100;
            }
        }
        else
        {
            pUnit.pUnitInfo.biAttack = sCardInfo.biAttack * 100;
            pUnit.pUnitInfo.biDeffence = sCardInfo.biDefence * 100;
            pUnit.pUnitInfo.biHP = pUnit.pUnitInfo.biMaxHP = sCardInfo.biHP * 100;
        }

        // The scale is reset to the visual's base scale first, so a fModelSize of 0 leaves the
        // base size and other values multiply it.
        pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale;
        if (pUnit.sCardInfo.fModelSize != 0)
        {
            pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale * pUnit.sCardInfo.fModelSize;
        }

        CCameraManager pCameraManager = (CCameraManager) Manager(EManagerID.MI_CAMERA_MANAGER);
        pCameraManager.AddReserveBossAppear(pUnit);
        CVisualManager pVisualManager = (CVisualManager) Manager(EManagerID.MI_START_INIT);
        pVisualManager.SetShaderCardColor(pUnit.pVisual.sVisualIndex, sCardInfo.eColor);
        pUnit.SetNavObstacleAvoidanceType(ObstacleAvoidanceType.HighQualityObstacleAvoidance);

        CTriggerManager pTriggerManager = (CTriggerManager) Manager(EManagerID.MI_TRIGGER_MANAGER);
        // Uses only the first regen entry. Its effect is attached to the unit and hidden 2 s later
        // by a trigger, or hidden at once during the preload pass.
        if (!string.IsNullOrEmpty(lstMapRegen[0].strRegenEffect))
        {
            CVisual pRegenVisual = pVisualManager.AddNotUseVisual("Prefabs/" + lstMapRegen[0].strRegenEffect, false, v3CreatePoint);
            if (pRegenVisual != null)
            {
                pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pRegenVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
                if (m_bPreLoadDamageProcess == false)
                {
                    pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0, pRegenVisual.sVisualIndex,
                        false));
                }
                else
                {
                    pVisualManager.SetUseVisual(pRegenVisual.sVisualIndex, false);
                }
            }
        }

        // The unit starts fully transparent and a trigger fades it in from now on.
        pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", 0);
        pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeIn(Time.time, 1, pUnit.sVisualIndex,
            "_Color"));

        return pUnit;
    }

    /// <summary>
    /// Returns null when the card index is 0 (card not found) or when the regen list cannot be
    /// resolved. Character cards return the result of CreateUserMonster. Otherwise the new unit has
    /// been added to m_lstUnit by the time it is returned.
    /// </summary>
    public CUnit CreateMonster(int iActionIndex, byte btSection, int iMonsterIndex, string strRegenIndex,
        Vector3 v3RegenPosition = new Vector3(), float fDegree = 0, string strGroup = "")
    {
        CCardControl pCardControl = (CCardControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stCardInfo sCardInfo = pCardControl.GetCardInfo(iMonsterIndex);
        if (sCardInfo.iIndex == 0)
        {
            return null;
        }

        CMapManager pMapManager = (CMapManager) Manager(EManagerID.MI_MAP_MANAGER);
        List<stMapRegen> lstMapRegen = pMapManager.CheckedGetlstMapRegen(strRegenIndex);
        if (lstMapRegen == null)
        {
            return null;
        }

        // A new seed is made before the two draws, which use their own random slots for x and z.
        CSingleton<CRandomTable>.Instance.CreateSeed();
        // An explicit position replaces the regen point only if it is not exactly Vector3.zero, so
        // the world origin can never be asked for directly.
        Vector3 v3CreatePoint = lstMapRegen[0].v3Position;
        if (v3RegenPosition != Vector3.zero)
        {
            v3CreatePoint = v3RegenPosition;
        }

        // Monster index 1 on stage 20 keeps its point exactly. All others are spread by up to
        // ±fRange on x and z, and y is set to the regen point's height. For example, x 10 with
        // fRange 2 ends anywhere from 8 to 12.
        if (iMonsterIndex == 1 && pMapManager.GetStage() == 20)
        {
        }
        else
        {
            v3CreatePoint.x += CSingleton<CRandomTable>.Instance.GetRandom(e_Random.s100000,
                -lstMapRegen[0].fRange, lstMapRegen[0].fRange);
            v3CreatePoint.z += CSingleton<CRandomTable>.Instance.GetRandom(e_Random.s100001,
                -lstMapRegen[0].fRange, lstMapRegen[0].fRange);

            stMapRegen stMapRegen = lstMapRegen[0];
            v3CreatePoint.y = stMapRegen.v3Position.y;
        }

        // Character cards branch off here, after the position is chosen. None of the monster setup
        // below applies to them.
        if (sCardInfo.bCharacter)
        {
            return CreateUserMonster(sCardInfo, v3CreatePoint, lstMapRegen);
        }

        CVisualManager pVisualManager = (CVisualManager) Manager(EManagerID.MI_START_INIT);
        CUIManager pUIManager = (CUIManager) Manager(EManagerID.MI_UI_MANAGER);

        CMonsterInfo pUnitInfo = new CMonsterInfo();
        pCardControl.FillCard(0, sCardInfo, pUnitInfo);
        pUnitInfo.strRegenIndex = strRegenIndex;
        pUnitInfo.strGroup = strGroup;

        CUnit pUnit = new CUnit();
        // Pre-increment, so each new monster gets an index higher than any earlier one from this
        // counter.
        pUnit.iIndex = ++m_iIndexCount;
        // Monsters share the sequence long.MaxValue with the pseudo-user of CreateUserMonster.
        pUnit.lUserSeq = long.MaxValue;
        pUnit.fSpawnTime = Time.time;
        pUnit.fResetPassiveTime = Time.time;
        // Card types other than these three leave eUnitType at its default value.
        switch (sCardInfo.eType)
        {
            case stCardInfo.e_Type.monster:
                pUnit.eUnitType = CUnit.e_UnitType.monster;
                break;
            case stCardInfo.e_Type.mercenary:
                pUnit.eUnitType = CUnit.e_UnitType.mercenary;
                break;
            case stCardInfo.e_Type.Object:
                pUnit.eUnitType = CUnit.e_UnitType.Object;
                break;
        }

        pUnit.pUnitInfo = pUnitInfo;
        pUnit.InitUnit(true);

        //길드 신레이드 테스트모드 체력 8분할.
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid && sCardInfo.eGrade == stCardInfo.e_Grade.normal)
        {
            // On guild_newraid maps, normal-grade monsters take attack and defence from the first
            // monster-set card times 10, and HP is that card's HP divided by 8 with integer
            // division (8000 becomes 1000, 8007 also becomes 1000).
            CMapAction pMapAction = pMapManager.GetMapAction(CMapAction.e_Action.createMonster);
            if (pMapAction != null)
            {
                CMapActCreateMonster pCreateMonster = (CMapActCreateMonster) pMapAction;
                int iMonsterCard = pMapManager.GetMonsterSetIndex(pCreateMonster.lstMonsterIndex[0]);
                stCardInfo stCardInfo = pCardControl.GetCardInfo(iMonsterCard);
                pUnit.pUnitInfo.biAttack = stCardInfo.biAttack * 10;
                pUnit.pUnitInfo.biDeffence = stCardInfo.biDefence * 10;
                pUnit.pUnitInfo.biMaxHP = pUnit.pUnitInfo.biHP = stCardInfo.biHP / 8;
            }
        }

        // Map stat changes are applied after the overrides above, so they act on the final base
        // stats.
        pMapManager.ActiveChangeStats(pUnit);

        Quaternion pQuaternion = Quaternion.identity;

        //몬스터 생성하자마자 플레이어 쳐다보게 하는 코드
        if (pUnit.eUnitType == CUnit.e_UnitType.monster && !strRegenIndex.Contains("group"))
        {
            CUnit pPlayerUnit = GetUserUnit();

            pQuaternion = null != pPlayerUnit ? Quaternion.LookRotation(pPlayerUnit.pMove.vPosition - v3CreatePoint)
            : Quaternion.LookRotation(Vector3.zero - v3CreatePoint);
        }

        // A nonzero rotation set on the regen point overrides the facing chosen above.
        if (lstMapRegen[0].v3CreateRotation != Vector3.zero)
        {
            pQuaternion = Quaternion.Euler(lstMapRegen[0].v3CreateRotation);
        }

        

        // Cards with animation number 613 reuse a preloaded model parented to m_goModelPlayer and
        // switch it on. All other cards get a new visual at the spawn point and rotation.
        if (pUnit.sCardInfo.iAniNo == 613)
        {
            pUnit.pVisual = pVisualManager.PreLoadVisual(pUnit.sCardInfo.strModelFile, m_goModelPlayer, true, false);
            pVisualManager.SetUseVisual(pUnit.pVisual.sVisualIndex, true);
        }
        else
        {
            pUnit.pVisual = pVisualManager.AddNotUseVisual(pUnit.sCardInfo.strModelFile, true, v3CreatePoint, pQuaternion);
        }

        pUnit.sVisualIndex = pUnit.pVisual.sVisualIndex;

        pUnit.pVisual.pTransform.parent = m_goModelPlayer.transform;
        pVisualManager.SetShaderCardColor(pUnit.sVisualIndex, sCardInfo.eColor);
        pUnit.SetNavObstacleAvoidanceType(ObstacleAvoidanceType.HighQualityObstacleAvoidance);
        // Every monster gets the black shadow. Animation number 508 or boss grade adds a second
        // shadow, stored in pObjectArrowVisual; the 508 check comes first.
        pUnit.pObjectShadowVisual = pUIManager.CreateAttachShadow(pUnit,
            null, "Prefabs/FX/FX_blackshadow", pUnit.sCardInfo.fShadowScale);
        //스토리 몬스터 특수 그림자
        if (sCardInfo.iAniNo == 508)
        {
            pUnit.pObjectArrowVisual = pUIManager.CreateAttachShadow(pUnit,
                null, "Prefabs/FX/FX_goblin_shadow", pUnit.sCardInfo.fShadowScale);
        }
        //보스 몬스터 특수 그림자
        else if (sCardInfo.eGrade == stCardInfo.e_Grade.boss)
        {
            pUnit.pObjectArrowVisual = pUIManager.CreateAttachShadow(pUnit,
                null, "Prefabs/FX/FX_boss_shadow", pUnit.sCardInfo.fShadowScale);
        }

        CTriggerManager pTriggerManager = (CTriggerManager) Manager(EManagerID.MI_TRIGGER_MANAGER);
        // Same regen-effect handling as CreateUserMonster: attach to the unit, then hide after 2 s
        // or hide at once during preload.
        if (!string.IsNullOrEmpty(lstMapRegen[0].strRegenEffect))
        {
            CVisual pRegenVisual = pVisualManager.AddNotUseVisual("Prefabs/" + lstMapRegen[0].strRegenEffect, false, v3CreatePoint);
            if (pRegenVisual != null)
            {
                pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pRegenVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
                if (m_bPreLoadDamageProcess == false)
                {
                    pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + 2.0f, 0, pRegenVisual.sVisualIndex,
                        false));
                }
                else
                {
                    pVisualManager.SetUseVisual(pRegenVisual.sVisualIndex, false);
                }
            }
        }

        // Animation setup runs only when the visual has an animator. The spawn point and rotation
        // are recorded for the monster and used as its move start position.
        pUnit.pAnimatorController = pUnit.pVisual.pAnimatorController;
        if (pUnit.pAnimatorController != null)
        {
            pUnit.pAnimatorController.pNavMeshAgent = pUnit.pVisual.pNavMeshAgent;
            pUnit.pAnimatorController.SetUnit(pUnit);
            pUnit.pAnimatorController.SetAnimState(0);

            //st 트래블몬스터 CreatePosition
            pUnit.pMonsterInfo.bCreatePosition = true;
            pUnit.pMonsterInfo.v3CreatePosition = pUnit.pMove.v3StartPosition = v3CreatePoint;
            pUnit.pMonsterInfo.v3CreateRotation = pQuaternion.eulerAngles;

            pUnit.AnimatorMonsterStart();
        }

        // Reset to the base scale, then multiplied by fModelSize if it is nonzero.
        pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale;
        if (pUnit.sCardInfo.fModelSize != 0)
        {
            pUnit.pVisual.pTransform.localScale = pUnit.pVisual.v3Scale * pUnit.sCardInfo.fModelSize;
        }

        // The previous and current positions are both set to the spawn point, so the first
        // movement update sees no jump.
        pUnit.pVisual.pTransform.position = pUnit.pMove.vPrePosition = pUnit.pMove.vPosition = v3CreatePoint;
        pUnit.pVisual.pTransform.rotation = pQuaternion;
        pUnit.InitCollision();

        // The unit is added to the list after collision setup. From here on the lookup methods
        // below can find it.
        m_lstUnit.Add(pUnit);

        pUnit.pDangerMark = pUIManager.CreateAttachDangerMark(pUnit);

        // Textures are restored before the card's part textures are applied, so parts from an
        // earlier use of the visual do not carry over.
        pVisualManager.RestoreMonsterPartTexture(pUnit.sVisualIndex);
        pVisualManager.SetMonsterPartTexture(pUnit.sVisualIndex, pUnit.sCardInfo.dicTexturePart);

        pUnitInfo.SetMoveAI(lstMapRegen);

        CAIManager pAIManager = (CAIManager) Manager(EManagerID.MI_AI_MANAGER);
        pAIManager.CreateMonsterPassiveSkill(pUnit);
        CreateAfterUseSkill(pUnit);

        //이펙트 생성시에는 안보임
        if (fDegree == 0)
        {
            pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", 0);
            pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeIn(Time.time, 1,
                pUnit.sVisualIndex, "_Color"));
        }

        CCameraManager pCameraManager = (CCameraManager) Manager(EManagerID.MI_CAMERA_MANAGER);
        pCameraManager.AddReserveBossAppear(pUnit);
        CSoundManager pSoundManager = (CSoundManager) Manager(EManagerID.MI_SOUND_MANAGER);
        pSoundManager.PlayMotionSound(pUnit.sCardInfo.iAniNo, "생성");

        // With a regen effect, the unit is pushed 1.5 units toward fDegree over 0.5 s, using x
        // minus cos and z plus sin. For example, 90° moves it +1.5 on z and 180° moves it +1.5 on
        // x. The nav agent is off during the move, and damage immunity is kept until at least now
        // + 0.5 s.
        if (fDegree != 0)
        {
            if (!string.IsNullOrEmpty(lstMapRegen[0].strRegenEffect))
            {
                float direction = fDegree * Mathf.Deg2Rad;

                Vector3 targetPoition = pUnit.pMove.vPosition;
                targetPoition.x = pUnit.pMove.vPosition.x - 1.5f * Mathf.Cos(direction);
                targetPoition.z = pUnit.pMove.vPosition.z + 1.5f * Mathf.Sin(direction);

                pUnit.SetTargetRotation(pUnit.pMove.vPosition, targetPoition, false);
                pTriggerManager.CreateTrigger(new CTriggerNavMeshAgentEnable(Time.time, 0.5f, pUnit.iIndex, false));
                pTriggerManager.CreateTrigger(new CTriggerMove(Time.time, 0.5f, pUnit.iIndex, targetPoition,
                    true, 2));
                pTriggerManager.CreateTrigger(new CTriggerNavMeshAgentEnable(Time.time + 0.5f, 0.0f, pUnit.iIndex, true));

                if (pUnit.pUnitInfo.fUnBeatableTime < Time.time)
                {
                    pUnit.pUnitInfo.fUnBeatableTime = Time.time + 0.5f;
                }

                pVisualManager.SetSkinnedMeshTextureAlpha(pUnit.sVisualIndex, "_Color", 1);
            }
        }

        // Timed removal, system messages and touch UI are skipped during the preload pass.
        if (m_bPreLoadDamageProcess == false)
        {
            //특수 몬스터 예외 처리
            if (sCardInfo.iIndex == 1 || sCardInfo.iIndex==8)
            {
                // Cards 1 and 8 last 60 s. At 59 s a skill is cast and a 1 s fade-out starts, at
                // 59.5 s the unit enters the die state, and at 60 s it is removed. The two cards
                // show different message texts.
                pTriggerManager.CreateTrigger(new CTriggerRemoveUnit(Time.time + 60.0f, 0, pUnit.iIndex));
                pTriggerManager.CreateTrigger(new CTriggerCreateMonsterSkill(Time.time + 59, 0, pUnit.iIndex,
                    stMonsterSkill.e_Type.clearQuestTarget, true, true));
                pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time + 59, 1,
                    pUnit.sVisualIndex, "_Color"));
                pTriggerManager.CreateTrigger(new CTriggerUnitStateDie(Time.time + 59.5f, 0, pUnit.iIndex));

                CSystemMessageControl pSystemMessage =
                    (CSystemMessageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl pLanguageControl = (CLanguageControl)
                    CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                if(sCardInfo.iIndex == 1)
                    pSystemMessage.Add(E_SYS_MESSAGE.dropitem, 4, pLanguageControl.GetText(10000170));
                else
                    pSystemMessage.Add(E_SYS_MESSAGE.dropitem, 4, pLanguageControl.GetText(10000274));
            }

            // Card 200002 shows its message on every map except the one with index 100.
            if (sCardInfo.iIndex == 200002 && pMapManager.sMapInfo.iIndex!=100)
            {
                CSystemMessageControl pSystemMessage =
                    (CSystemMessageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl pLanguageControl = (CLanguageControl)
                    CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                pSystemMessage.Add(E_SYS_MESSAGE.dropitem, 4, pLanguageControl.GetText(10000169));
            }

            // Clickable cards get touch UI. GetTouchMonster below finds these units by name.
            if (sCardInfo.bClick == true)
            {
                pUIManager.pGamePlayUI.CreateTouchUI(pUnit.iIndex);
            }
        }

        return pUnit;
    }

    /// <summary>
    /// Moves the unit in a straight line from its start position to its target, over the time from
    /// fStartTime to fEndTime. It does nothing with no target or after arrival. The heading is
    /// computed once, while fDirection is 0. A zero fEndTime means no timed move, so only the
    /// heading is set. The start position and start time are filled in on first use.
    /// </summary>
    public void MoveTarget(CUnit pUnit)
    {
        if (Equals(pUnit.pMove.v3TargetPosition, Vector3.zero))
        {
            return;
        }

        Vector3 v3Position = pUnit.pMove.vPosition;
        if (pUnit.pMove.bArrival)
        {
            return;
        }

        if (pUnit.pMove.fDirection == 0)
        {
            pUnit.pMove.v3PreTargetPoition = pUnit.pMove.v3TargetPosition;

            v3Position = pUnit.pMove.v3StartPosition;
            // Heading is 360 minus the degree CDefine.CalDegree gives from start to target, stored
            // in radians.
            float fDegree = 360 - CDefine.CalDegree(v3Position.x, v3Position.z, pUnit.pMove.v3TargetPosition.x,
                pUnit.pMove.v3TargetPosition.z);
            pUnit.pMove.fDirection = fDegree * Mathf.Deg2Rad;
        }

        if (pUnit.pMove.fEndTime == 0)
        {
            return;
        }

        if (pUnit.pMove.v3StartPosition.Equals(Vector3.zero))
        {
            pUnit.pMove.v3StartPosition = pUnit.pMove.vPosition;
        }

        if (pUnit.pMove.fStartTime == 0)
        {
            pUnit.pMove.fStartTime = Time.time;
        }

        // After the end time the unit snaps to the target. The target is cleared and the move
        // flags are reset, so later calls return early.
        if (pUnit.pMove.fEndTime < Time.time)
        {
            v3Position = pUnit.pMove.v3TargetPosition;
            pUnit.pMove.vPosition = v3Position;
            pUnit.pMove.v3TargetPosition = Vector3.zero;
            pUnit.pMove.bArrival = true;
            pUnit.pMove.bRunAdvance = false;
            pUnit.pMove.bReturn = false;
        }
        else
        {
            // The CalPercent result is kept in the shared static CDefine.fTemp and used as the
            // interpolation fraction. A fraction of 0.5 from (0,0,0) to (10,0,0) places the unit
            // at (5,0,0).
            CDefine.fTemp = CDefine.CalPercent(pUnit.pMove.fEndTime - pUnit.pMove.fStartTime,
                Time.time - pUnit.pMove.fStartTime);

            v3Position = pUnit.pMove.v3StartPosition +
                         (pUnit.pMove.v3TargetPosition - pUnit.pMove.v3StartPosition) * CDefine.fTemp;
            pUnit.pMove.vPosition = v3Position;
        }
    }

    public void BeforeAttach(CUnit pUnit, CUnitInfo pUnitInfo)
    {
    }

    public void AfterAttach(CUnit pUnit, CUnitInfo pUnitInfo)
    {
        // Puts the animator back in state 0, the same state CreateMonster sets on a new unit. The
        // unit must have an animator controller.
        pUnit.pAnimatorController.SetAnimState(0);
    }

    public void ResetMove()
    {
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            // Resets movement data for every unit in the list, including users.
            m_lstUnit[i].pMove.Reset();
        }
    }

    public void ResetPosition()
    {
        UpdatePosition();
    }

    public void InitSpeed()
    {
        CUnit pUnit = null;
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            pUnit = m_lstUnit[i];
            // Sets every unit's move speed back to its initial value.
            pUnit.pMove.InitSpeed();
        }
    }

    /// <summary>
    /// Searches user units only and returns the first whose character type matches.
    /// </summary>
    public CUnit GetUnit(stCharacterInfo.e_Character eCharacter)
    {
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            if (m_lstUnit[i].eUnitType != CUnit.e_UnitType.user)
            {
                continue;
            }

            if (m_lstUnit[i].pCharacter.sCharacterInfo.eCharacter == eCharacter)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    public CUnit GetUnit(int iIndex, bool bDieCheck = false)
    {
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            // With bDieCheck, a dead unit is skipped before its index is compared, so a dead match
            // gives null.
            if (bDieCheck == true && m_lstUnit[i].pUnitInfo.bDied)
            {
                continue;
            }

            if (m_lstUnit[i].iIndex == iIndex)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    public CUnit GetUnitAtSeq(long lUserSeq, int iCharacterIndex)
    {
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            // Matches on both user sequence and character index, because one user can own several
            // units.
            if (m_lstUnit[i].lUserSeq == lUserSeq
                && m_lstUnit[i].iCharacterIndex == iCharacterIndex)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    public CUnit GetOtherUserUnit(long lUserSeq)
    {
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            // Returns the first user unit that belongs to a different user, in list order.
            if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user && m_lstUnit[i].lUserSeq != lUserSeq)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    public int GetLiveMonsterCount()
    {
        int iCount = 0;
        // Counts every live unit with a nonzero card index, whatever its unit type.
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {           
            if (m_lstUnit[i].sCardInfo.iIndex == 0)
            {
                continue;
            }

            if (m_lstUnit[i].pUnitInfo.bDied)
            {
                continue;
            }

            iCount++;
        }

        return iCount;
    }

    public CUnit GetFriend(CUser.e_FriendType eFriendType)
    {
        // Units without a user are skipped. Returns the first unit whose user has the given friend
        // type.
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {           
            if (m_lstUnit[i].pUser == null)
            {
                continue;
            }

            if (m_lstUnit[i].pUser.eFriendType == eFriendType)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    public CUnit GetIllusion(long lUserSeq, bool bDieCheck = false)
    {
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            if (bDieCheck == true && m_lstUnit[i].pUnitInfo.bDied)
            {
                continue;
            }

            // Looks for the unit whose sequence is 1000000000 less than the given one. For
            // example, 1000000005 finds the unit with sequence 5.
            if (m_lstUnit[i].lUserSeq == lUserSeq - 1000000000L)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    public void GetCardUnit(int iCardIndex, ref List<CUnit> lstUnit, bool bDieCheck = false)
    {
        // Adds matching non-user monsters to the caller's list. The list is not cleared first, so
        // repeated calls add more entries.
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
            {
                continue;
            }

            if (m_lstUnit[i].pMonsterInfo == null)
            {
                continue;
            }

            if (m_lstUnit[i].sCardInfo.iIndex == 0)
            {
                continue;
            }

            if (bDieCheck == true && m_lstUnit[i].pUnitInfo.bDied)
            {
                continue;
            }

            if (m_lstUnit[i].sCardInfo.iIndex == iCardIndex)
            {
                lstUnit.Add(m_lstUnit[i]);
            }
        }
    }

    public CUnit GetCardUnit(int iCardIndex)
    {
        // Same filter as the list overload, without a die check. Returns the first match in list
        // order.
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
            {
                continue;
            }

            if (m_lstUnit[i].pMonsterInfo == null)
            {
                continue;
            }

            if (m_lstUnit[i].sCardInfo.iIndex == 0)
            {
                continue;
            }

            if (m_lstUnit[i].sCardInfo.iIndex == iCardIndex)
            {
                return m_lstUnit[i];
            }
        }

        return null;
    }

    public CUnit GetTouchMonster(string name)
    {
        // Only clickable monsters are checked. A match on either the visual's GameObject name or
        // the body collider's name counts.
        for (int i = 0; i < m_lstUnit.Count; ++i)
        {
            if (m_lstUnit[i].eUnitType == CUnit.e_UnitType.user)
            {
                continue;
            }

            if (m_lstUnit[i].pMonsterInfo == null)
            {
                continue;
            }

            if (m_lstUnit[i].sCardInfo.iIndex == 0)
            {
                continue;
            }

            if (m_lstUnit[i].sCardInfo.bClick)
            {
                if (m_lstUnit[i].pVisual.pGameObject.name == name)
                {
                    return m_lstUnit[i];
                }
                else
                {
                    var pBodyCollider = m_lstUnit[i].GetCCollisionProcess(CCollisionProcess.e_CollisionPart.BODY);
                    if (pBodyCollider != null && pBodyCollider.name == name)
                    {
                        return m_lstUnit[i];
                    }
                }
            }
        }

        return null;
    }

    public void Set3v3SelectUnit(int iIndex)
    {
        // Stores the selected 3v3 unit index for Get3v3SelectUnit. No check is made here.
        m_i3v3SelectUnit = iIndex;
    }

    public int Get3v3SelectUnit()
    {
        return m_i3v3SelectUnit;
    }
}
