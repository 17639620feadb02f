/*
 * Wraps one battle unit (player, pet, monster, mercenary, object, NPC or missile) around a shared
 * unit-info object, a visual, a CMove and an animator controller. After the setters for type,
 * sequence numbers and unit info, InitUnit creates the CMove and, for monster-like types, derives
 * HP, attack, defence and speeds from the card, the map type, the stage formula and the local
 * player's option stats. InitCollision then collects CCollisionProcess components from the
 * visual's GameObject and leaves only body colliders on. Most other methods forward to the
 * animator controller and return neutral defaults when it is null. The player action methods check
 * unit-info flags, input state and animation state before requesting a numeric animator state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// State holder and facade for one unit; the setters for eUnitType, lUserSeq and pUnitInfo must run
/// before InitUnit, and pVisual must be set before InitCollision.
/// </summary>
public class CUnit
{
    /// <summary>
    /// Values run from 0 upward in declaration order. InitUnit treats user and Pet as player-side,
    /// gives monster, mercenary and Object card-based stats, and for Npc and missile only creates
    /// the CMove.
    /// </summary>
    public enum e_UnitType
    {
        user = 0,
        monster,
        mercenary,
        Object,
        Npc,
        Pet,
        missile,
    }

    /// <summary>
    /// Attack checks this against ginger1 and, on a match, uses a combo count of 2 instead of the
    /// character's own count.
    /// </summary>
    public stSkillInfo.e_Type  eParentSkillType;

    /// <summary>
    /// Key that the trigger manager uses for this unit. RollRotation also compares it with the
    /// local user unit's index, and UpdateAutoFire receives it.
    /// </summary>
    private int                 m_iIndex;
    private int                 m_iParentIndex;
    private long                m_lParentUserSeq;
    /// <summary>
    /// InitUnit uses this to look up the CUser for user and Pet units, so it must be assigned
    /// before InitUnit runs.
    /// </summary>
    private long                m_lUserSeq;
    private int                 m_iCharacterIndex;

    /// <summary>
    /// Only InitUnit (for user and Pet) or the pUser setter assigns it. AttackReady reads
    /// eFriendType from it without a null check.
    /// </summary>
    private CUser               m_pUser;
    /// <summary>
    /// One object serves both player and monster roles. pPlayerInfo and pMonsterInfo cast it
    /// according to eUnitType, so its runtime type must match the unit type.
    /// </summary>
    private CUnitInfo           m_pUnitInfo;
    private CCharacter          m_pCharacter;
    private CAnimatorController m_pAnimatorController;
    private bool                m_bIsFocused;
    private bool                m_bAnimatorLoaded;

    /// <summary>
    /// RollRotation passes this to the visual manager's ResetRotation, and it must identify this
    /// unit's visual there.
    /// </summary>
    private short               m_sVisualIndex;
    private e_UnitType          m_eUnitType;
    public  short               sText;  // 이동 대상에 보이는 캐릭터의 INDEX

    // 외형
    CVisual                     m_pVisual;
    /// <summary>
    /// Created fresh by every InitUnit call. Position, rotation and roll direction code read it
    /// without a null check, so InitUnit must run first.
    /// </summary>
    CMove                       m_pMove;
    private float               m_fSpawnTime;
    private float               m_fResetPassiveTime;

    /// <summary>
    /// Attack compares this with fDoMotionTime multiplied by the animator speed to decide whether a
    /// combo can chain now or only be reserved.
    /// </summary>
    public float fEndMotionTime;
    public float fDoMotionTime;

    /// <summary>
    /// Set by OnDestroy and never cleared in this class, so other code can tell a torn-down unit
    /// from a live one.
    /// </summary>
    public bool bDestroy;
    private bool            m_bThePause;
    private short           m_sNetVisualIndex;
    private bool            m_bSpawnMonster;

    // 자동 모드시에만 셋팅되는 부분.
    public bool             bUseAuto;

    // 소환 유저 인지 아닌지 확인.
    public bool             bFriendSummon;
    // 소환 자식 인지 아닌지 확인
    public bool             bFriendSummonChild;

    private CVisual         m_pDangerMark;

    private CVisual         m_pObjectShadowVisual;
    private CVisual         m_pObjectArrowVisual;
    private CVisual         m_pObject3v3MarkVisual;
    private CVisual         m_pObjectFuryVisual;
    private CVisual         m_pObjectFuryRotationVisual;

    public CUnit pTargetUnit;
    public bool bHitOptionChaos = false;

    // 버프 받은 목록
    public List<CTriggerAfterEffect.cAfterEffect> lstAfterEffect = new List<CTriggerAfterEffect.cAfterEffect>();

    /// <summary>
    /// Filled only by InitCollision, which clears it first. Every lookup below scans it linearly,
    /// and the single-result lookups return the first match.
    /// </summary>
    protected List<CCollisionProcess>    m_lstCollisionProcess = new List<CCollisionProcess>();

    // ================================================================================================

    public const float DEG2RAD = Mathf.Deg2Rad;

    /// <summary>
    /// The GameObject that carries the unit's body and nav agent.
    /// </summary>
    public GameObject pObject
    {
        // Null when no visual has been assigned yet, so callers must check the result before using
        // it.
        get { return m_pVisual != null ? m_pVisual.pGameObject : null; }
    }

    /// <summary>
    /// Does no setup. Identity, type and info come through the setters, then InitUnit and
    /// InitCollision.
    /// </summary>
    public CUnit()
    {
    }

    // 설명 : 메니져를 얻어옴
    // 인수 : ID - 얻을 매니져 ID
    // 리턴 : 지정된 ID 의 매니져
    public CManager Manager(CManager.EManagerID eManagerID)
    {
        // 게임이 종료될때 에러 발생을 줄이기 위해서 인스턴스가 없으면 리턴
        if (CSingletonMono<CGamePlay>.Instance == null) return null;

        // Returns null when the CGamePlay singleton is gone, which happens while the game shuts
        // down. Callers that run during teardown must allow for a null manager.
        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    /// <summary>
    /// Only units of type monster have their monster skills cleared. Mercenary and Object units,
    /// which also use CMonsterInfo, keep theirs. After-effects are dropped for every type.
    /// </summary>
    public void OnDestroy()
    {
        bDestroy = true;

        if (m_eUnitType == e_UnitType.monster)
        {
            pMonsterInfo.ClearMonsterSkill();
        }

        // 버프 삭제 처리
        lstAfterEffect.Clear();
    }

    public int iIndex
    {
        set { m_iIndex = value; }
        get { return m_iIndex; }
    }

    public int iParentIndex
    {
        get { return m_iParentIndex; }
        set { m_iParentIndex = value; }
    }

    public long lParentUserSeq
    {
        set { m_lParentUserSeq = value; }
        get { return m_lParentUserSeq; }
    }

    public long lUserSeq
    {
        set { m_lUserSeq = value; }
        get { return m_lUserSeq; }
    }

    public int iCharacterIndex
    {
        set { m_iCharacterIndex = value; }
        get { return m_iCharacterIndex; }
    }

    public short sVisualIndex
    {
        set { m_sVisualIndex = value; }
        get { return m_sVisualIndex; }
    }

    /// <summary>
    /// bCreateUser false recomputes attack and defence but leaves current and max HP as they are,
    /// so a re-init does not refill health. Npc and missile units match no case and only get a new
    /// CMove.
    /// </summary>
    public void InitUnit(bool bCreateUser = true)
    {
        m_pMove = new CMove();

        switch (m_eUnitType)
        {
            // 유저 & 펫 유닛
            case e_UnitType.user:
            // The user control owns the CUser objects; the lookup uses m_lUserSeq, so that
            // sequence must be set before this call.
            case e_UnitType.Pet:
                CUserControl pUserControl = (CUserControl)CClient.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
                m_pUser = pUserControl.GetUser(m_lUserSeq);

                break;

            // 몬스터 유닛
            case e_UnitType.monster:
            // These three types all take the monster path. pMonsterInfo casts m_pUnitInfo to
            // CMonsterInfo, so their unit info must be of that type.
            case e_UnitType.mercenary:
            case e_UnitType.Object:
                // The stat source depends on the type of the currently selected map: rotation maps
                // use the stage formula, and all other maps use the raw card stats.
                CMapControl pMapControl = (CMapControl)CClient.Instance.Control(CControl.EControlID.CI_START_INIT);
                stMapInfo pMapInfo = pMapControl.GetMapInfo(CClient.Instance.pGameMode.iSelectMap);
                stMapInfo.e_Type eMapType = pMapInfo.eType;

                switch (eMapType)
                {
                    // Stats are written only while the CGamePlay instance exists. When it is
                    // missing, HP, attack and defence keep whatever values pUnitInfo already held.
                    case stMapInfo.e_Type.rotation:
                        // 몬스터들의 정보 설정
                        if (CGamePlay.Instance != null)
                        {
                            // 몬스터들의 스테이지 수치 적용을 맨 위 부모(몬스터 랜덤) 카드에서는 하지 않고
                            // 실제 내려가는 카드에서 설정을 하도록 하여 몬스터 스테이지 셋팅이 가능하도록 함.
                            if (sCardInfo.iIndex == 1 || sCardInfo.iIndex == 8)
                            {
                                // Card index 1 or 8 takes the same raw ×100 path as non-rotation
                                // maps. For example, a card biHP of 50 gives both biMaxHP and biHP
                                // 5000.
                                if (bCreateUser)
                                {
                                    pUnitInfo.biMaxHP = pUnitInfo.biHP = (sCardInfo.biHP * 100);
                                }
                                pUnitInfo.biAttack = sCardInfo.biAttack * 100;
                                pUnitInfo.biDeffence = sCardInfo.biDefence * 100;
                            }
                            else
                            {
                                // Every other card on a rotation map takes its stats from the
                                // stage formula, evaluated at a stage lowered by the player's
                                // monster-weakening options.
                                CUnitControl pUnitControl = (CUnitControl)CClient.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);

                                CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
                                int iCurrStage = pMapManager.GetStage();

                                CUserInfo pUserInfo = CClient.Instance.pUser.pUserInfo;
                                // Each option is the number of stages to subtract from the current
                                // stage for that stat. They start at 0, so a player with no such
                                // options fights at the real stage.
                                int iMonsterHPOption = 0;
                                int iMonsterAttackOption = 0;
                                int iMonsterDefenceOption = 0;
                                // The card slot chooses the option tier: slots up to 4 use the
                                // Small options, 5 to 8 use Medium, and higher slots use Big.
                                if (sCardInfo.iSlot <= 4)
                                {
                                    iMonsterHPOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterHPDownSmall), 0);
                                    iMonsterAttackOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterAttackDownSmall), 0);
                                    iMonsterDefenceOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterDefenceDownSmall), 0);
                                }
                                else if (sCardInfo.iSlot <= 8)
                                {
                                    iMonsterHPOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterHPDownMedium), 0);
                                    iMonsterAttackOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterAttackDownMedium), 0);
                                    iMonsterDefenceOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterDefenceDownMedium), 0);
                                }
                                else
                                {
                                    iMonsterHPOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterHPDownBig), 0);
                                    iMonsterAttackOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterAttackDownBig), 0);
                                    iMonsterDefenceOption = (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterDefenceDownBig), 0);
                                }
                                // The All options add to whichever tier applied. For example,
                                // Small HP 2 plus All HP 1 lowers the HP stage by 3.
                                iMonsterHPOption       += (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterHPDownAll), 0);
                                iMonsterAttackOption   += (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterAttackDownAll), 0);
                                iMonsterDefenceOption  += (int)CDefine.ToHalfAdjust(pUserInfo.GetOptionStats(CItem.e_OptionType.monsterDefenceDownAll), 0);

                                if (bCreateUser)
                                {
                                    // The stage given to the formula is floored at 1. At stage 5
                                    // with option 7 it evaluates stage 1; at stage 20 with option
                                    // 3 it evaluates stage 17.
                                    BigInteger biHP = pUnitControl.GetFormulaValue(e_FormulaType.stageMonsterHP    , (iCurrStage - iMonsterHPOption < 1) ? 1 : iCurrStage - iMonsterHPOption, this);
                                    // The multiplier is applied in whole percent with BigInteger
                                    // truncation. fHPUp 1.5 gives 150, so 333 becomes 333*150/100
                                    // = 499. The step is skipped when the value is exactly 1.
                                    if (sCardInfo.fHPUp != 1)
                                        biHP = (biHP * (BigInteger)(int)CDefine.ToHalfAdjust(sCardInfo.fHPUp * 100, 0)) / 100;
                                    pUnitInfo.biMaxHP = pUnitInfo.biHP = biHP;
                                }

                                // Same stage-and-multiplier scheme as HP, but attack is recomputed
                                // even when bCreateUser is false.
                                BigInteger biAttack = pUnitControl.GetFormulaValue(e_FormulaType.stageMonsterAttack , (iCurrStage - iMonsterAttackOption < 1) ? 1 : iCurrStage - iMonsterAttackOption, this);
                                if (sCardInfo.fAttackUp != 1)
                                    biAttack = (biAttack * (BigInteger)(int)CDefine.ToHalfAdjust(sCardInfo.fAttackUp * 100, 0)) / 100;
                                pUnitInfo.biAttack = biAttack;

                                // Defence follows the same pattern, using its own option total and
                                // fDefenceUp.
                                BigInteger biDeffence = pUnitControl.GetFormulaValue(e_FormulaType.stageMonsterDefence, (iCurrStage - iMonsterDefenceOption < 1) ? 1 : iCurrStage - iMonsterDefenceOption, this);
                                if (sCardInfo.fDefenceUp != 1)
                                {
                                    biDeffence = (biDeffence * (BigInteger)(int)CDefine.ToHalfAdjust(sCardInfo.fDefenceUp * 100, 0)) / 100;
                                }
                                pUnitInfo.biDeffence = biDeffence;

                                // 처음 플레이하는 사람들이 스테이지를 보고 현실성을 느끼며 정상 플레이를 
                                // 할 수 있도록 스테이지마다 다른 페널티를 적용함.
                                if (CClient.Instance.pUser.pUserInfo.iReturnCount == 0)
                                {
                                    // This cut applies only when the local user's iReturnCount is
                                    // 0, and it runs after the fAttackUp multiplier. For example,
                                    // attack 1000 at stage 15 becomes 1000*55/100 = 550. From
                                    // stage 31 upward attack is left alone.
                                    if (iCurrStage <= 30)
                                    {
                                        // 스테이지 10 이하면 공격력 40%만
                                        // 스테이지 20 이하면 공격력 55%만
                                        // 스테이지 30 이하면 공격력 65%만

                                        if (iCurrStage <= 10)
                                        {
                                            pUnitInfo.biAttack = pUnitInfo.biAttack * 40 / 100;
                                        }
                                        else if (iCurrStage <= 20)
                                        {
                                            pUnitInfo.biAttack = pUnitInfo.biAttack * 55 / 100;
                                        }
                                        else
                                        {
                                            pUnitInfo.biAttack = pUnitInfo.biAttack * 65 / 100;
                                        }
                                    }
                                }
                            }
                        }

                        break;

                    // Every non-rotation map uses the card's stored stats scaled by 100, with HP
                    // again left alone when bCreateUser is false.
                    default:
                        if (bCreateUser)
                        {
                            pUnitInfo.biMaxHP = pUnitInfo.biHP = (sCardInfo.biHP * 100);
                        }
                        pUnitInfo.biAttack = sCardInfo.biAttack * 100;
                        pUnitInfo.biDeffence = sCardInfo.biDefence * 100;
                        break;
                }

                // Speeds are copied straight from the card for all three monster-like types on any
                // map. ChangeStatsMonster later scales these from the same card values.
                pMonsterInfo.fSpeedMS = sCardInfo.fSpeedMS;
                pMonsterInfo.fRunSpeedMS = sCardInfo.fRunSpeedMS;
                break;
        }
    }

    public CUser pUser
    {
        get { return m_pUser; }
        set { m_pUser = value; }
    }

    public CUnitInfo pUnitInfo
    {
        set { m_pUnitInfo = value; }
        get { return m_pUnitInfo; }
    }

    public CCharacter pCharacter
    {
        set { m_pCharacter = value; }
        get { return m_pCharacter; }
    }

    /// <summary>
    /// Units other than user and Pet get the shared CDefine.pTempPlayerInfo placeholder. Anything
    /// written through this getter on such a unit lands in that shared object, not in this unit.
    /// </summary>
    public CPlayerInfo pPlayerInfo
    {
        get
        {
            if (eUnitType == e_UnitType.user || eUnitType == e_UnitType.Pet)
                return (CPlayerInfo)m_pUnitInfo;

            return CDefine.pTempPlayerInfo;
        }
    }

    /// <summary>
    /// The reverse of pPlayerInfo: user and Pet units get the shared CDefine.pTempMonsterInfo, and
    /// every other type casts m_pUnitInfo.
    /// </summary>
    public CMonsterInfo pMonsterInfo
    {
        get
        {
            if (eUnitType == e_UnitType.user || eUnitType == e_UnitType.Pet)
                return CDefine.pTempMonsterInfo;

            return (CMonsterInfo)m_pUnitInfo;
        }
    }

    public CAnimatorController pAnimatorController
    {
        set { m_pAnimatorController = value; }
        get { return m_pAnimatorController; }
    }

    /// <summary>
    /// Direct casts: each returns null when there is no controller and throws InvalidCastException
    /// when the controller is of another subclass. Call only the one that matches eUnitType.
    /// </summary>
    public CAnimatorPet GetAnimatorPet()
    {
        return (CAnimatorPet)m_pAnimatorController;
    }

    public CAnimatorUser GetAnimatorUser()
    {
        return (CAnimatorUser)m_pAnimatorController;
    }

    public CAnimatorMonster GetAnimatorMonster()
    {
        return (CAnimatorMonster)m_pAnimatorController;
    }

    /// <summary>
    /// Only user units with player info return their real character info. Pets, monsters and the
    /// rest get the shared empty struct, so checks such as eCharacter or bDashAttack see its
    /// default values.
    /// </summary>
    public stCharacterInfo sCharacterInfo
    {
        get
        {
            if (eUnitType == e_UnitType.user && pPlayerInfo != null)
                return pPlayerInfo.sCharacterInfo;

            return CDefine.m_sEmptyCharacterInfo;
        }
    }

    public stSkin sSkin
    {
        get
        {
            if (eUnitType == e_UnitType.user && pPlayerInfo != null)
                return pPlayerInfo.sSkin;

            return CDefine.m_sEmptySkin;
        }
    }

    /// <summary>
    /// Non-player types read the card from their monster info, user units read it from player info
    /// when it is set, and Pets and anything else unresolved get the empty card.
    /// </summary>
    public stCardInfo sCardInfo
    {
        get
        {
            if (eUnitType != e_UnitType.user && eUnitType != e_UnitType.Pet && pMonsterInfo != null)
                return pMonsterInfo.sCardInfo;

            if (eUnitType == e_UnitType.user && pPlayerInfo != null && pPlayerInfo.sCardInfo != null)
                return pPlayerInfo.sCardInfo;

            return CDefine.m_sEmptyCardInfo;
        }
    }

    public CVisual pVisual
    {
        set { m_pVisual = value; }
        get { return m_pVisual; }
    }

    public CVisual pObjectShadowVisual
    {
        set { m_pObjectShadowVisual = value; }
        get { return m_pObjectShadowVisual; }
    }

    public CVisual pObjectArrowVisual
    {
        set { m_pObjectArrowVisual = value; }
        get { return m_pObjectArrowVisual; }
    }

    public CVisual pObject3v3MarkVisual
    {
        set { m_pObject3v3MarkVisual = value; }
        get { return m_pObject3v3MarkVisual; }
    }

    public CVisual pObjectFuryVisual
    {
        set { m_pObjectFuryVisual = value; }
        get { return m_pObjectFuryVisual; }
    }

    public CVisual pObjectFuryRotationVisual
    {
        set { m_pObjectFuryRotationVisual = value; }
        get { return m_pObjectFuryRotationVisual; }
    }

    public CMove pMove
    {
        set { m_pMove = value; }
        get { return m_pMove; }
    }

    public bool bIsFocused
    {
        set { m_bIsFocused = value; }
        get { return m_bIsFocused; }
    }

    public CVisual pDangerMark
    {
        set { m_pDangerMark = value; }
        get { return m_pDangerMark; }
    }

    public e_UnitType eUnitType
    {
        set { m_eUnitType = value; }
        get { return m_eUnitType; }
    }

    public bool bAnimatorLoaded
    {
        set { m_bAnimatorLoaded = value; }
        get { return m_bAnimatorLoaded; }
    }

    public float fSpawnTime
    {
        set { m_fSpawnTime = value; }
        get { return m_fSpawnTime; }
    }

    public float fResetPassiveTime
    {
        set { m_fResetPassiveTime = value; }
        get { return m_fResetPassiveTime; }
    }

    public bool bThePause
    {
        set { m_bThePause = value; }
        get { return m_bThePause; }
    }

    public short sNetVisualIndex
    {
        set { m_sNetVisualIndex = value; }
        get { return m_sNetVisualIndex; }
    }

    public bool bSpawnMonster
    {
        set { m_bSpawnMonster = value; }
        get { return m_bSpawnMonster; }
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by callers affect this unit's collision
    /// state.
    /// </summary>
    public List<CCollisionProcess> lstCollisionProcess
    {
        get { return m_lstCollisionProcess; }
    }

    private void AddCollisionProcess(CCollisionProcess pCollisionProcess)
    {
        m_lstCollisionProcess.Add(pCollisionProcess);
    }

    /// <summary>
    /// Every entry matching both part and name is toggled, not just the first.
    /// </summary>
    public void EnableCollision(CCollisionProcess.e_CollisionPart ePart, string strName, bool bValue, int iSwitchCondition = 0)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].COLLISION_PART == ePart && m_lstCollisionProcess[i].name == strName)
            {
                m_lstCollisionProcess[i].EnableCollider(bValue, iSwitchCondition);
            }
        }
    }

    /// <summary>
    /// Toggles every entry of the given part, whatever its name.
    /// </summary>
    public void EnableCollision(CCollisionProcess.e_CollisionPart ePart, bool bValue, int iSwitchCondition = 0)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].COLLISION_PART == ePart)
            {
                m_lstCollisionProcess[i].EnableCollider(bValue, iSwitchCondition);
            }
        }
    }

    /// <summary>
    /// Reports only the first matching entry's state, even when several entries share the part.
    /// Returns false when none match.
    /// </summary>
    public bool IsEnableCollision(CCollisionProcess.e_CollisionPart ePart)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].COLLISION_PART == ePart)
            {
                return m_lstCollisionProcess[i].IsEnableCollider();
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first entry with the part, or null when the list has none.
    /// </summary>
    public CCollisionProcess GetCCollisionProcess(CCollisionProcess.e_CollisionPart ePart)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].COLLISION_PART == ePart)
            {
                return m_lstCollisionProcess[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first entry whose GameObject name matches exactly, or null.
    /// </summary>
    public CCollisionProcess GetCCollisionProcess(string strName)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].name == strName)
            {
                return m_lstCollisionProcess[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Switches the chosen part on and every other non-weapon part off. Weapons are left as they
    /// are unless WEAPON itself is the chosen part.
    /// </summary>
    public void EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart ePart)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].COLLISION_PART == ePart)
            {
                m_lstCollisionProcess[i].EnableCollider(true);
            }
            else if (m_lstCollisionProcess[i].COLLISION_PART != CCollisionProcess.e_CollisionPart.WEAPON)
            {
                m_lstCollisionProcess[i].EnableCollider(false);
            }
        }
    }

    public void EnableAllCollision(bool bValue)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            m_lstCollisionProcess[i].EnableCollider(bValue);
        }
    }

    /// <summary>
    /// Every entry of the part receives the same skill index.
    /// </summary>
    public void SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart ePart, int iSkillIndex)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].COLLISION_PART == ePart)
            {
                m_lstCollisionProcess[i].SetSkillIndex(iSkillIndex);
            }
        }
    }

    /// <summary>
    /// Rebuilds the list from the current visual, so pVisual and its GameObject must exist. Calling
    /// it again drops the old entries before the components are collected again.
    /// </summary>
    public void InitCollision()
    {
        // 충돌 처리
        m_lstCollisionProcess.Clear();

        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);

        // INIT COLLISION LIST
        List<CCollisionProcess> lstCollisionProcess = new List<CCollisionProcess>();

        // Passing true includes components on inactive children, so colliders that start disabled
        // are still registered.
        CCollisionProcess[] pCollitionList = pVisual.pGameObject.GetComponentsInChildren<CCollisionProcess>(true);
        lstCollisionProcess.AddRange(pCollitionList);

        foreach (CCollisionProcess pCollisionProcess in lstCollisionProcess)
        {
            // On user units every non-weapon part becomes BODY and deals no damage, so only
            // weapons can carry player damage.
            if (eUnitType == e_UnitType.user)
            {
                if (pCollisionProcess.COLLISION_PART != CCollisionProcess.e_CollisionPart.WEAPON)
                {
                    pCollisionProcess.COLLISION_PART = CCollisionProcess.e_CollisionPart.BODY;
                }
                pCollisionProcess.DAMAGE_PERCENT = 0;
            }

            if (pCollisionProcess.GetComponent<Collider>() != null)
            {
                // 각 유닛별 충돌 처리시 Trigger가 아닌 상태에서 Trigger로 바뀌지 않는 현상을 해결하기 위함.
                pCollisionProcess.GetComponent<Collider>().isTrigger = false;
                pCollisionProcess.GetComponent<Collider>().isTrigger = true;
            }

            // 약점은 애니매이션에서 처리하지 않기 때문에 몸체로 변경해줌.
            if (pCollisionProcess.COLLISION_PART == CCollisionProcess.e_CollisionPart.WEAK_POINT)
            {
                pCollisionProcess.COLLISION_PART = CCollisionProcess.e_CollisionPart.BODY;
            }

            // Clearing the missile and binding this unit marks the collider as belonging to the
            // unit body, not to a projectile.
            pCollisionProcess.SetMissile(null);
            pCollisionProcess.SetUnit(this);
            AddCollisionProcess(pCollisionProcess);

            // 약점 체크 처리.
            if (pCollisionProcess.COLLISION_PART == CCollisionProcess.e_CollisionPart.WEAK_POINT)
            {
                UISprite pSprite = (UISprite)pCollisionProcess.gameObject.GetComponentInChildren(typeof(UISprite));

                if (pSprite == null)
                {
                    GameObject pGameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ring_weak_point_set"));

                    if (pGameObject.GetComponent(typeof(UIPanel)) == null)
                    {
                        pGameObject.AddComponent(typeof(UIPanel));
                    }

                    pGameObject.transform.parent = pCollisionProcess.transform;

                    pGameObject.transform.localPosition = Vector3.zero;
                    pGameObject.transform.localRotation = Quaternion.identity;
                    
                    // 카드 정보 내 위치 정보 설정 스케일 값이 없을 시 기본 값 1로 지정.
                    // 몬스터 카드 정보가 UI CORD를 받지 않기 때문에 카드마다 설정 할 수 없음.
                    if (sCardInfo.fWeekUISize != 0)
                        pGameObject.transform.localScale = Vector3.one * sCardInfo.fWeekUISize;
                    else // fWeekUI 스케일 값이 0일 시 1로 초기화
                        pGameObject.transform.localScale = Vector3.one;
                    
                    // 링 프리팹의 Z축 스케일이 충돌체의 Z축 스케일 값에 의해 0일 시 Billboard가 적용 되지 않는 현상이 발생함.
                    // 해당 문제를 해결하기 위해 Z축 스케일을 충돌체의 Z 스케일 값을 적용하도록 적용하기로 함.
                    // 충돌체의 Z값이 0이거나 0 이하일 시 0.1로 값을 적용함.
                    float fZ = pCollisionProcess.WEEK_THICKNESS;
                    if (fZ <= 0.0f)
                        fZ = 0.1f;
                    pGameObject.transform.localScale = new Vector3(pGameObject.transform.localScale.x, pGameObject.transform.localScale.y, fZ);

                    CRotationToCamera pRotationToCamera = (CRotationToCamera)pGameObject.GetComponent(typeof(CRotationToCamera));
                    if (pRotationToCamera == null)
                    {
                        pRotationToCamera = (CRotationToCamera)pGameObject.AddComponent(typeof(CRotationToCamera));
                        pRotationToCamera.lookingCamera = pCameraManager.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN);
                    }

                    pSprite = (UISprite)pGameObject.GetComponentInChildren(typeof(UISprite));
                    pSprite.enabled = false;
                }
            }
        }

        // Together with the next call this switches every BODY entry on and every other entry off,
        // whatever state the prefab left them in.
        EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);

        // 무기는 시작시 disable로 시작하기때문에 처리가 필요.
        EnableCollision(CCollisionProcess.e_CollisionPart.WEAPON, false);
    }

    /// <summary>
    /// Shows or hides every UISprite under each WEAK_POINT entry, including sprites on inactive
    /// children.
    /// </summary>
    public void EnableWeekPoint(bool bValue)
    {
        for (int i = 0; i < m_lstCollisionProcess.Count; i++)
        {
            if (m_lstCollisionProcess[i].COLLISION_PART == CCollisionProcess.e_CollisionPart.WEAK_POINT)
            {
                CCollisionProcess pColPro = m_lstCollisionProcess[i];
                if (pColPro == null)
                    continue;

                Component[] pComArr = pColPro.GetComponentsInChildren(typeof(UISprite));
                for (int ii = 0; ii < pComArr.Length; ++ii)
                {
                    UISprite pSprite = (UISprite)pComArr[ii];
                    pSprite.enabled = bValue;
                }
            }
        }
    }

    /// <summary>
    /// The enum overload only casts to int. The action methods below pass raw integers straight to
    /// the int overload.
    /// </summary>
    public void SetAnimState(CAnimatorController.e_State eState, bool bSkillMotion = false)
    {
        SetAnimState((int)eState, bSkillMotion);
    }

    public void SetAnimState(int iState, bool bSkillMotion = false)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetAnimState(iState, bSkillMotion);
    }

    public void SetAnimSubState(float fState)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetAnimSubState(fState);
    }

    public float GetAnimSpeed()
    {
        if (m_pAnimatorController == null) return 0.0f;
        return m_pAnimatorController.GetSpeed();
    }

    public void SetMoveSpeed(float fValue)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetMoveSpeed(fValue);
    }

    public void SetMoveX(float fValue)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetMoveX(fValue);
    }

    public void SetMoveZ(float fValue)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetMoveZ(fValue);
    }

    /// <summary>
    /// Picks the animator subclass by unit type. Every type other than user and Pet goes through
    /// the monster animator cast, so its controller must be a CAnimatorMonster.
    /// </summary>
    public void SetCurrentMotionSpeed(CAnimatorController.e_State eNextState = CAnimatorController.e_State.None)
    {
        if (eUnitType == e_UnitType.user)
        {
            if (GetAnimatorUser() == null) return;
            GetAnimatorUser().SetUserCurrentMotionSpeed(eNextState);
        }
        else if(eUnitType == e_UnitType.Pet)
        {
            if (GetAnimatorPet() == null) return;
            GetAnimatorPet().SetUserCurrentMotionSpeed(eNextState);
        }
        else
        {
            if (GetAnimatorMonster() == null) return;
            GetAnimatorMonster().SetMonsterCurrentMotionSpeed(eNextState);
        }
    }

    public void SetAnimSpeed(float fSpeed)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetSpeed(fSpeed);
    }

    public Vector3 GetDestination()
    {
        if (m_pAnimatorController == null) return Vector3.zero;
        return m_pAnimatorController.GetDestination();
    }

    public void SetDestination(Vector3 v3Point)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetDestination(v3Point);
    }

    /// <summary>
    /// Faces from v3Point toward v3Target using yaw only; pitch and roll are zeroed. From (0,0,0)
    /// toward (1,5,1) the result is a yaw of 45 degrees. With no visual or a zero offset it returns
    /// identity and changes nothing.
    /// </summary>
    public Quaternion SetTargetRotation(Vector3 v3Point, Vector3 v3Target, bool bForce = false)
    {
        if (pVisual == null)
            return Quaternion.identity;

        if (pVisual.pGameObject == null)
            return Quaternion.identity;

        if (v3Target - v3Point == Vector3.zero)
            return Quaternion.identity;

        Vector3 v3EulerAngles = Quaternion.LookRotation(v3Target - v3Point).eulerAngles;
        v3EulerAngles.x = v3EulerAngles.z = 0.0f;

        // Without bForce the turn goes through CMove.TargetRotation with Time.time as both time
        // arguments, and the method returns the target rotation, not the transform's current one.
        if (!bForce)
        {
            m_pMove.TargetRotation(Time.time, Time.time, v3EulerAngles, pVisual.pTransform);
            return Quaternion.Euler(v3EulerAngles);
        }

        // A forced turn writes the transform directly and returns that rotation.
        pVisual.pTransform.rotation = Quaternion.Euler(v3EulerAngles);

        return pVisual.pTransform.rotation;
    }

    public float GetStoppingDistance()
    {
        if(m_pAnimatorController == null) return 0.0f;
        return m_pAnimatorController.GetStoppingDistance();
    }

    public void SetStoppingDistance(float fDist)
    {
        if(m_pAnimatorController == null) return;
        m_pAnimatorController.SetStoppingDistance(fDist);
    }

    public float GetAcceleration()
    {
        if (m_pAnimatorController == null) return 0.0f;
        return m_pAnimatorController.GetAcceleration();
    }

    public void SetAcceleration(float fAccel)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetAcceleration(fAccel);
    }

    public float GetAngularSpeed()
    {
        if (m_pAnimatorController == null) return 0.0f;
        return m_pAnimatorController.GetAngularSpeed();
    }

    public void SetAngularSpeed(float fSpeed)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetAngularSpeed(fSpeed);
    }

    public float GetNavMeshAgentHeight()
    {
        if (m_pAnimatorController == null)
            return 0.0f;
        return m_pAnimatorController.GetNavMeshAgentHeight();
    }

    public float GetNavMeshAgentRadius()
    {
        if (m_pAnimatorController == null)
            return 0.0f;
        return m_pAnimatorController.GetNavMeshAgentRadius();
    }

    public void SetNavMeshAgentRadius(float fValue)
    {
        if (m_pAnimatorController == null)
            return;
        m_pAnimatorController.SetNavMeshAgentRadius(fValue);
    }

    public float GetNavMeshAgentSpeed()
    {
        if(m_pAnimatorController == null) return 0.0f;
        return m_pAnimatorController.GetNavMeshAgentSpeed();
    }

    public void SetNavMeshAgentSpeed(float fSpeed)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetNavMeshAgentSpeed(fSpeed);
    }

    public bool NavMeshAgentEnable()
    {
        if (m_pAnimatorController == null) return false;
        return m_pAnimatorController.NavMeshAgentEnable();
    }

    public void NavMeshAgentEnable(bool bEnable)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.NavMeshAgentEnable(bEnable);
    }

    public void NavMeshAgentAvoidancePriority(int iAvoidancePriority)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.NavMeshAgentAvoidancePriority(iAvoidancePriority);
    }

    public void SetNavStopPosition(Vector3 v3Position)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetNavStopPosition(v3Position);
    }

    public void SetNavStopRotation(Quaternion qRotation)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetNavStopRotation(qRotation);
    }

    public void SetNavObstacleAvoidanceType(UnityEngine.AI.ObstacleAvoidanceType _ObstacleAvoidanceType)
    {
        if (m_pAnimatorController == null) return;
        m_pAnimatorController.SetNavObstacleAvoidanceType(_ObstacleAvoidanceType);
    }

    /// <summary>
    /// User units are skipped, and so is any unit still flagged as hit or attacking. m_pUnitInfo is
    /// read without a null check, so it must be set.
    /// </summary>
    public void Walk(bool bSkillMotion = false)
    {
        if (eUnitType == e_UnitType.user) return;
        if (GetAnimatorMonster() == null) return;

        if (m_pUnitInfo.bHitted == true) return;
        if (m_pUnitInfo.bAttacked == true) return;

        GetAnimatorMonster().Walk(bSkillMotion);
    }

    /// <summary>
    /// Like Walk, but Pet units are skipped too.
    /// </summary>
    public void Idle(bool bSkillMotion = false)
    {
        if (eUnitType == e_UnitType.user) return;
        if (eUnitType == e_UnitType.Pet) return;
        if (GetAnimatorMonster() == null) return;

        if (m_pUnitInfo.bHitted == true) return;
        if (m_pUnitInfo.bAttacked == true) return;

        GetAnimatorMonster().Idle(bSkillMotion);
    }

    public void AnimatorUserStart()
    {
        if (eUnitType != e_UnitType.user) return;
        if (GetAnimatorUser() == null) return;
        GetAnimatorUser().Start();
    }

    public void AnimatorMonsterStart()
    {
        if (eUnitType == e_UnitType.user) return;
        if (GetAnimatorMonster() == null) return;
        GetAnimatorMonster().Start();
    }

    /// <summary>
    /// Recomputes the stat from the current stage and the card multiplier, then applies fValue in
    /// whole percent. For example, fValue 1.2 gives 120. The player's stage options and the
    /// first-play attack cut are not applied here.
    /// </summary>
    public void ChangeStatsMonster(stMonsterSkill.e_Stats eState, float fValue)
    {
        CUnitControl pUnitControl = (CUnitControl)CClient.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        int iCurrStage = pMapManager.GetStage();

        switch (eState)
        {
            case stMonsterSkill.e_Stats.attack:
                BigInteger biMonsterAttack = pUnitControl.GetFormulaValue(e_FormulaType.stageMonsterAttack, iCurrStage, null);
                if (sCardInfo.fAttackUp != 1)
                    biMonsterAttack = (biMonsterAttack * (BigInteger)(int)CDefine.ToHalfAdjust(sCardInfo.fAttackUp * 100, 0)) / 100;

                pUnitInfo.biAttack = (biMonsterAttack * (BigInteger)(int)CDefine.ToHalfAdjust(fValue * 100, 0)) / 100;
                break;

            case stMonsterSkill.e_Stats.defence:
                BigInteger biMonsterDefence = pUnitControl.GetFormulaValue(e_FormulaType.stageMonsterDefence, iCurrStage, null);
                if (sCardInfo.fDefenceUp != 1)
                    biMonsterDefence = (biMonsterDefence * (BigInteger)(int)CDefine.ToHalfAdjust(sCardInfo.fDefenceUp * 100, 0)) / 100;

                pUnitInfo.biDeffence = (biMonsterDefence * (BigInteger)(int)CDefine.ToHalfAdjust(fValue * 100, 0)) / 100;
                break;

            case stMonsterSkill.e_Stats.maxHP:
                // Max HP is saved before it changes, so current HP can rise by the same amount.
                // With max 1000 and HP 400, a new max of 1500 gives HP 900; a new max of 300
                // leaves HP at 400, then clamps it to 300.
                BigInteger biFirstMonsterHP = pMonsterInfo.biMaxHP;

                BigInteger biMonsterHP = pUnitControl.GetFormulaValue(e_FormulaType.stageMonsterHP, iCurrStage, null);
                if (sCardInfo.fHPUp != 1)
                    biMonsterHP = (biMonsterHP * (BigInteger)(int)CDefine.ToHalfAdjust(sCardInfo.fHPUp * 100, 0)) / 100;

                pUnitInfo.biMaxHP = (biMonsterHP * (BigInteger)(int)CDefine.ToHalfAdjust(fValue * 100, 0)) / 100;

                if (biFirstMonsterHP < pMonsterInfo.biMaxHP)
                {
                    pMonsterInfo.biHP += (pMonsterInfo.biMaxHP - biFirstMonsterHP);
                }

                if (pMonsterInfo.biMaxHP < pMonsterInfo.biHP)
                {
                    pMonsterInfo.biHP = pMonsterInfo.biMaxHP;
                }
                break;

            case stMonsterSkill.e_Stats.speedMS:
                // Speeds scale from the card's base values, not the current ones, so repeated
                // calls replace earlier changes instead of stacking. The animator motion speed is
                // then refreshed.
                pMonsterInfo.fSpeedMS = sCardInfo.fSpeedMS * fValue;
                SetCurrentMotionSpeed();
                break;

            case stMonsterSkill.e_Stats.runSpeedMS:
                pMonsterInfo.fRunSpeedMS = sCardInfo.fRunSpeedMS * fValue;
                SetCurrentMotionSpeed();
                break;
        }
    }

    /// <summary>
    /// A skill whose index and attack range are both nonzero overrides the card range; either way
    /// the stopping distance is added. For example, range 3 with stopping distance 0.5 gives 3.5.
    /// </summary>
    public float GetMonsterAttackRange(int iSkillIndex = 0)
    {
        CCardControl pCardControl = (CCardControl)CClient.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        stMonsterSkill pSkill = pCardControl.GetMonsterSkill(iSkillIndex);

        if (pSkill.iIndex != 0 && pSkill.fAttackRange != 0)
            return pSkill.fAttackRange + GetStoppingDistance();

        return sCardInfo.fAttackRange + GetStoppingDistance();
    }

    /// <summary>
    /// Agent height is scaled by the card model size and the character scale, each skipped when 0,
    /// with 1.5 as the fallback when the result is 0. For example, height 2 with model size 1.5
    /// gives 3.
    /// </summary>
    public float GetHeight()
    {
        float fHeight = GetNavMeshAgentHeight();
        if (sCardInfo.fModelSize != 0)
        {
            fHeight *= sCardInfo.fModelSize;
        }

        if(sCharacterInfo.fScale != 0.0f)
        {
            fHeight *= sCharacterInfo.fScale;
        }

        if (fHeight == 0)
        {
            fHeight = 1.5f;
        }

        return fHeight;
    }

    public Vector3 GetHitPos()
    {
        // Builds the point in the shared static CDefine.v3Temp at half the unit's height; the
        // caller receives a copy because Vector3 is a struct.
        CDefine.v3Temp = m_pMove.vPosition;
        CDefine.v3Temp.y += GetHeight() * 0.5f;

        return CDefine.v3Temp;
    }

    // 유닛의 반지름 가져옴.
    public float GetRadius()
    {
        // Only the card model size scales the radius; character scale is not applied. A zero
        // result falls back to 1.
        float fRadius = GetNavMeshAgentRadius();
        if (sCardInfo.fModelSize != 0)
        {
            fRadius *= sCardInfo.fModelSize;
        }

        if (fRadius == 0)
        {
            fRadius = 1f;
        }

        return fRadius;
    }
    
    /// <summary>
    /// Uses the derived height, so a monster with no agent and no sizes reports the 1.5 fallback
    /// and is not big.
    /// </summary>
    public bool IsBigMonster()
    {
        return 2.0f <= GetHeight();
    }

    /// <summary>
    /// With bCheck true it only reports whether a dash could start, with no side effects.
    /// pAnimatorController and pPlayerInfo are read without null checks, so this applies to user
    /// units with a controller.
    /// </summary>
    public bool DashStart(bool bCheck = false)
    {
        if (m_pUnitInfo == null) return false;
        if (m_pUnitInfo.bDied == true) return false;
        if (m_pUnitInfo.bMotionStop == true) return false;

        if (sCharacterInfo.bDashAttack == false) return false;

        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll) return false;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload) return false;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress) return false;
        if (Time.time < pPlayerInfo.fAttackAfterDelayTime) return false;

        CAnimatorController.e_State eState = GetAnimState();

        if (eState == CAnimatorController.e_State.Attack) return false;


        // A dash starts only from Idle or Run. The nearest enemy must be farther than 1.5 and
        // closer than the character's fDashRange; both bounds are strict.
        if (eState == CAnimatorController.e_State.Idle || eState == CAnimatorController.e_State.Run)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pUnit = pUnitManager.SearchToNearestEnemy(this);

            if (pUnit != null)
            {
                float fDist = Vector3.Distance(m_pMove.vPosition, pUnit.pMove.vPosition);
                
                // 너무 붙어 있는 상황에서도 대쉬를 했을 시 0.3초의 죽을 틈이 생김. -> 그래서 조건 추가 
                // [ 너무 붙어 있을 시에도 대쉬 키를 누를 시 대쉬 모션이 발동함. ] -> 그래서 0.3f 지점을 1.5f 로 늘림.
                if (1.5f < fDist && fDist < sCharacterInfo.fDashRange)
                {
                    if (bCheck) return true;

                    // The target index is stored before the state change, so the dash motion can
                    // find its target.
                    pPlayerInfo.iDashTargetIndex = pUnit.iIndex;

                    SetAnimState(51, false);
                    return true;
                }
            }
        }
        return false;
    }

    public bool Attack()
    {
        if (m_pUnitInfo == null) return false;
        if (m_pUnitInfo.bDied == true) return false;
        if (m_pUnitInfo.bMotionStop == true) return false;

        CAnimatorController.e_State eState = GetAnimState();

        // A Xiao roll goes straight into a follow-up attack, before the input-state and delay
        // checks below.
        if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.xiao && eState == CAnimatorController.e_State.Roll)
        {
            pPlayerInfo.bXiaoRollAttack3 = true;
            SetAnimState(15, false);

            return true;
        }

        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll) return false;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload) return false;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress) return false;
        if (Time.time < pPlayerInfo.fAttackAfterDelayTime) return false;

        // The combo count limits how far the chain can go: a count of 2 allows only the first
        // follow-up, 3 the next, and so on up to 5.
        int     iAttackCount = sCharacterInfo.btComboCount;
        if(eParentSkillType == stSkillInfo.e_Type.ginger1)
            iAttackCount = 2;

        if ((2 <= iAttackCount && eState == CAnimatorController.e_State.Attack) ||
            (2 <= iAttackCount && eState == CAnimatorController.e_State.DashEnd))
        {
            // Progress is fDoMotionTime times animator speed, compared with fEndMotionTime. Above
            // 60% the next hit starts now; between 40% and 60% it is only reserved and false is
            // returned. For example, end 1.0, time 0.35, speed 1.2 gives 0.42, which reserves.
            // Below 40% control falls through and returns false.
            if (fEndMotionTime * 0.6f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                SetAnimState(14, false);
                return true;
            }
            else if (fEndMotionTime * 0.4f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                pPlayerInfo.bReserveCombo1 = true;
                return false;
            }
        }
        else if (3 <= iAttackCount && eState == CAnimatorController.e_State.Attack2)
        {
            if (fEndMotionTime * 0.6f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                SetAnimState(15, false);
                return true;
            }
            else if (fEndMotionTime * 0.4f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                pPlayerInfo.bReserveCombo2 = true;
                return false;
            }
        }
        else if (4 <= iAttackCount && eState == CAnimatorController.e_State.Attack3)
        {
            if (fEndMotionTime * 0.6f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                SetAnimState(16, false);
                return true;
            }
            else if (fEndMotionTime * 0.4f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                pPlayerInfo.bReserveCombo3 = true;
                return false;
            }
        }
        else if (5 <= iAttackCount && eState == CAnimatorController.e_State.Attack4)
        {
            if (fEndMotionTime * 0.6f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                SetAnimState(17, false);
                return true;
            }
            else if (fEndMotionTime * 0.4f < fDoMotionTime * GetAnimatorUser().GetSpeed())
            {
                pPlayerInfo.bReserveCombo4 = true;
                return false;
            }
        }

        // A fresh chain starts only from Idle or Run. The robot character also copies the fire
        // switch into the sub-state.
        if (eState == CAnimatorController.e_State.Idle || eState == CAnimatorController.e_State.Run)
        {
            SetAnimState(10, false);
            if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.robot)
            {
                SetAnimSubState(GetAnimatorUser().GetPicaFireSwitch());
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Fires only with at least one charge and only from AttackReady or AttackIdle; the charge
    /// gauge is reset to 0 before the state change.
    /// </summary>
    public void AttackMagic()
    {
        if (m_pUnitInfo == null) return;
        if (m_pUnitInfo.bDied == true) return;
        if (m_pUnitInfo.bMotionStop == true) return;

        if (pPlayerInfo.btChargeCount <= 0) return;

        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll) return;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload) return;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress) return;

        CAnimatorController.e_State eState = GetAnimState();

        if (eState == CAnimatorController.e_State.AttackReady ||
            eState == CAnimatorController.e_State.AttackIdle)
        {
            pPlayerInfo.fChargeGage = 0.0f;
            SetAnimState(6, false);
        }
    }

    /// <summary>
    /// Clears speed, direction and joystick position, so a magic cast does not keep turning the
    /// unit toward its last move direction.
    /// </summary>
    public void MageReady()
    {
        // 마법 사용 시 이동 방향 초기화하여 이전 이동했던 시선처리 문제 해결
        m_pMove.fSpeed = 0.0f;
        m_pMove.v2Direction = Vector2.zero;
        m_pMove.v2UIPosition = Vector2.zero;
    }

    /// <summary>
    /// With bCheckPossibleReady true this only reports whether a ready is possible: illusion
    /// friends pass at once, charge and delay checks are skipped, and any attack, dash-end or skill
    /// state is accepted. With false it actually starts the ready state.
    /// </summary>
    public bool AttackReady(bool bCheckPossibleReady = false)
    {
        if (m_pUnitInfo == null) return false;
        // 본능 적용시 가능한 ready로 보냄.
        if (bCheckPossibleReady == true && pUser.eFriendType == CUser.e_FriendType.illusion)
        {
            return true;
        }

        if (m_pUnitInfo.bDied == true) return false;
        if (m_pUnitInfo.bMotionStop == true) return false;

        if ((sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
             sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari) && 
            bCheckPossibleReady == false)
        {
            if (pPlayerInfo.btChargeCount == 0) return false;
        }

        // Pica and Mari may start a ready even while their input state is Roll; every other
        // character is blocked.
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll &&
            sCharacterInfo.eCharacter != stCharacterInfo.e_Character.pica &&
            sCharacterInfo.eCharacter != stCharacterInfo.e_Character.mari)
        {
            return false;
        }

        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload) return false;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress) return false;
        if (bCheckPossibleReady == false)
        {
            if (Time.time < pPlayerInfo.fAttackAfterDelayTime) return false;
        }

        CAnimatorController.e_State eState = GetAnimState();

        // AttackShoot reserves the first combo flag before the big check, so even a query call
        // sets it.
        if (eState == CAnimatorController.e_State.AttackShoot)
        {
            pPlayerInfo.bReserveCombo1 = true;
        }

        if (eState == CAnimatorController.e_State.Idle || 
            eState == CAnimatorController.e_State.Run || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.AttackReady) || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.AttackIdle) || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.AttackShoot) || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.Attack) || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.Attack2) || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.Attack3) ||
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.Attack4) || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.Attack5) || 
            (bCheckPossibleReady == true && eState == CAnimatorController.e_State.DashEnd) || 
            (bCheckPossibleReady == true && CAnimatorController.SkillMotion(eState)))
        {
            if (bCheckPossibleReady == true) return true;

            SetAnimState(4, false);
            if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                 sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            {
                SetAnimSubState(GetAnimatorUser().GetPicaFireSwitch());
            }

            return true;
        }
        else if (eState == CAnimatorController.e_State.Roll)
        {
            if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                 sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            {
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                pUIManager.pGamePlayUI.UpdateAutoFire(m_iIndex);
                GetAnimatorUser().UpdateAttackShoot(eState);
            }
        }

        return false;
    }

    /// <summary>
    /// Only AttackReady or AttackIdle can move to shooting. Unlike AttackMagic, no charge count is
    /// checked.
    /// </summary>
    public void AttackShoot()
    {
        if (m_pUnitInfo == null) return;
        if (m_pUnitInfo.bDied == true) return;
        if (m_pUnitInfo.bMotionStop == true) return;

        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.Roll) return;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackReload) return;
        if (pAnimatorController.GetInputState() == CAnimatorController.e_State.AttackPress) return;

        CAnimatorController.e_State eState = GetAnimState();

        if (eState == CAnimatorController.e_State.AttackReady ||
            eState == CAnimatorController.e_State.AttackIdle)
        {
            SetAnimState(6, false);
            if (sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica ||
                 sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
            {
                SetAnimSubState(GetAnimatorUser().GetPicaFireSwitch());
            }
        }
    }

    /// <summary>
    /// The avoid gauge must have reached the cooldown, and an active stun-fall trigger blocks the
    /// roll. With bCheck true it returns before the gauge or flags change.
    /// </summary>
    public bool Roll(bool bCheck = false)
    {
        if (m_pUnitInfo == null) return false;
        if (m_pUnitInfo.bDied == true) return false;
        if (m_pUnitInfo.bMotionStop == true) return false;
        if (m_pUnitInfo.bHitted == true) return false;
        if (pPlayerInfo.fAvoidGage < pPlayerInfo.fAvoidCoolTime) return false;

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        
        if (pTriggerManager.IsExistTrigger(m_iIndex, typeof(CTriggerStunFall))) return false;
        
        CAnimatorController.e_State eState = GetAnimState();

        if (eState == CAnimatorController.e_State.Hit) return false;
        if (eState == CAnimatorController.e_State.HitByAttack) return false;
        
        // 중복 구름 처리 안 함.
        if (eState == CAnimatorController.e_State.Roll) return false;
        // 죽으면 회피 불가.
        if (eState == CAnimatorController.e_State.Die) return false;
        
        if (eState == CAnimatorController.e_State.Win) return false;
        if (eState == CAnimatorController.e_State.Lose) return false;

        if (eState == CAnimatorController.e_State.mon_bounce_108) return false;
        if (eState == CAnimatorController.e_State.mon_groggy) return false;
        
        if(bCheck == true) return true;

        // The gauge is spent and bRoll is set before the animation request, so a second call in
        // the same frame fails the gauge check.
        pPlayerInfo.fAvoidGage = 0.0f;
        m_pUnitInfo.bRoll = true;

        // 소서리스, 사무라이는 구름 반투명 처리 추가.
        if (sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage ||
            sCharacterInfo.eCharacter == stCharacterInfo.e_Character.shura)
        {
            // Mage attackers and Shura fade out for 0.5 seconds, get a teleport effect whose
            // renderers, particles and alpha are switched off 0.5 seconds later, and cannot be hit
            // until the same moment. This local pVisual hides the property of the same name.
            pTriggerManager.CreateTrigger(new CTriggerUserFadeInOut(Time.time, 0.5f, m_iIndex));

            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            CVisual pVisual = pUIManager.AddDamageFX("Prefabs/FX/FX_teleport2", pMove.vPosition, 0, 2, false, false);
            if (pVisual != null)
            {
                pTriggerManager.CreateTrigger(new CTriggerRendererEnable(Time.time + 0.5f, 0, pVisual.sVisualIndex, false));
                pTriggerManager.CreateTrigger(new CTriggerParticleEnable(Time.time + 0.5f, 0, pVisual.sVisualIndex, false));
                pTriggerManager.CreateTrigger(new CTriggerSetSkinnedMeshTextureAlphaFadeOut(Time.time + 0.5f, 0, pVisual.sVisualIndex, "_Color"));
            }
            
            m_pUnitInfo.fUnBeatableFinalShot = Time.time + 0.5f;
        }

        SetAnimState(8, false);

        // Reloading and aiming run after the state request, on every successful roll.
        pPlayerInfo.PicaReLoad();
        
        RollRotation();

        return true;
    }

    /// <summary>
    /// The local user unit takes its roll direction from the move joystick, and only when exactly
    /// one touch is on it; otherwise the previous CMove direction stays. Other units aim a roll
    /// beside their target.
    /// </summary>
    public void RollRotation()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (m_iIndex == pUnitManager.GetUserUnit().iIndex)
        {
            CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            if (pUIManager.pGamePlayUI.GetUIJoystickTabCount("Joystick_move") == 1)
            {
                CDefine.v2Temp = pUIManager.pGamePlayUI.GetUIJoystickPosition("Joystick_move");
                m_pMove.fSpeed = 1.0f;
                m_pMove.v2Direction = m_pMove.v2UIPosition = CDefine.v2Temp;
            }
        }
        else
        {
            // The unit being attacked is preferred; when it is not found, the unit attacking this
            // one is used instead.
            CUnit pTargetQuaterUnit = pUnitManager.GetUnit(pUnitInfo.iAttackUnitIndex);
            if (pTargetQuaterUnit == null)
            {
                pTargetQuaterUnit = pUnitManager.GetUnit(pUnitInfo.iAttackedUnitIndex);
            }
            if (pTargetQuaterUnit != null)
            {
                // A coin flip offsets the bearing by plus or minus 50 degrees, so the roll goes to
                // one side of the target at the same distance.
                float fRightLeft = UnityEngine.Random.Range(0, 2) == 0 ? 50.0f : -50.0f; // 왼쪽 or 오른쪽

                float fDegree = 360.0f - CDefine.CalDegree(m_pMove.vPosition.x, m_pMove.vPosition.z,
                                                pTargetQuaterUnit.pMove.vPosition.x, pTargetQuaterUnit.pMove.vPosition.z) + fRightLeft;
                float fRad = fDegree * Mathf.Deg2Rad;
                // 몬스터와 시점 각도 구함.

                float fDist = Vector3.Distance(m_pMove.vPosition, pTargetQuaterUnit.pMove.vPosition);

                Vector3 v3Pos   = m_pMove.vPosition;
                v3Pos.x         = (-fDist * Mathf.Cos(fRad)) + m_pMove.vPosition.x;
                v3Pos.z         = (+fDist * Mathf.Sin(fRad)) + m_pMove.vPosition.z;

                // The side point is snapped to the nearest NavMesh position within 100 units; when
                // no sample is found the unsnapped point is used.
                if (UnityEngine.AI.NavMesh.SamplePosition(v3Pos, out CDefine.pNavMeshHit, 100.0f, -1))
                {
                    v3Pos = CDefine.pNavMeshHit.position;
                }

                // The XZ offset is packed into a Vector2 by copying z into y; the implicit
                // conversion to Vector2 keeps x and that copied z.
                Vector3 v3Direction = v3Pos - m_pMove.vPosition;
                v3Direction.y = v3Direction.z;

                m_pMove.fSpeed = 1.0f;
                m_pMove.v2UIPosition = v3Direction.normalized;
            }
        }
        
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        // A zero direction skips the turn. Otherwise the angle goes into the shared CDefine.fTemp3
        // just before the visual manager resets this unit's rotation.
        if (m_pMove.v2UIPosition != Vector2.zero)
        {
            CDefine.fTemp3 = 360.0f - CDefine.CalDegree(0, 0, -m_pMove.v2UIPosition.y, m_pMove.v2UIPosition.x);
            pVisualManager.ResetRotation(m_sVisualIndex);
        }
    }

    // 포션 사용 시작
    public bool Potion(bool bCheck = false)
    {
        if (m_pUnitInfo == null) return false;
        if (m_pUnitInfo.bDied == true) return false;
        if (m_pUnitInfo.bMotionStop == true) return false;
        if (m_pUnitInfo.bHitted == true) return false;

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        if (pTriggerManager.IsExistTrigger(m_iIndex, typeof(CTriggerStunFall))) return false;

        CAnimatorController.e_State eState = GetAnimState();

        // 이미 다른 상태일 시 포션 막기.
        if (eState == CAnimatorController.e_State.Hit) return false;
        if (eState == CAnimatorController.e_State.HitByAttack) return false;
        if (eState == CAnimatorController.e_State.Roll) return false;
        if (eState == CAnimatorController.e_State.Die) return false;
        if (eState == CAnimatorController.e_State.Win) return false;
        if (eState == CAnimatorController.e_State.Lose) return false;

        if (eState == CAnimatorController.e_State.mon_groggy) return false;
        
        if (bCheck == true) return true;

        SetAnimState(107, false);
        return true;
    }

    /// <summary>
    /// No query mode and no stun-fall check; it refuses a second reload while one is already
    /// playing.
    /// </summary>
    public bool AttackReload()
    {
        if (m_pUnitInfo == null) return false;
        if (m_pUnitInfo.bDied == true) return false;
        if (m_pUnitInfo.bMotionStop == true) return false;
        if (m_pUnitInfo.bHitted == true) return false;

        CAnimatorController.e_State eState = GetAnimState();

        if (eState == CAnimatorController.e_State.Hit) return false;
        if (eState == CAnimatorController.e_State.HitByAttack) return false;
        if (eState == CAnimatorController.e_State.AttackReload) return false;
        if (eState == CAnimatorController.e_State.Die) return false;
        if (eState == CAnimatorController.e_State.Win) return false;
        if (eState == CAnimatorController.e_State.Lose) return false;

        SetAnimState(7, false);

        return true;
    }

    /// <summary>
    /// Returns None when no controller is loaded, which every state check here treats as not Idle
    /// or Run.
    /// </summary>
    public CAnimatorController.e_State GetAnimState()
    {
        CAnimatorController.e_State eState = CAnimatorController.e_State.None;
        if (m_pAnimatorController != null)
        {
            return m_pAnimatorController.GetAnimState();
        }

        return eState;
    }

    public CAnimatorController.e_State GetNextAnimState()
    {
        CAnimatorController.e_State eState = CAnimatorController.e_State.None;
        if (m_pAnimatorController != null)
        {
            return m_pAnimatorController.GetNextAnimState();
        }

        return eState;
    }

    public float GetAnimSubState()
    {
        if (m_pAnimatorController != null)
        {
            return m_pAnimatorController.GetAnimSubState();
        }

        return 0;
    }

    /// <summary>
    /// User units are skipped; Pets reach the shared placeholder monster info. Only the two
    /// unbeatable mark skill types toggle their effect renderer, and a visual index of 0 means the
    /// skill has no effect to toggle.
    /// </summary>
    public void MonsterMarkSkillEnable(bool bValue)
    {
        if (eUnitType == e_UnitType.user)
            return;

        if (pMonsterInfo == null)
            return;

        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        
        CMonsterSkill pSkill = null;
        for (int i = 0; i < pMonsterInfo.lstMonsterSkill.Count; i++)
        {
            pSkill = pMonsterInfo.lstMonsterSkill[i];
            if (pSkill == null) continue;

            switch (pSkill.sMonsterSkill.eType)
            {
                case stMonsterSkill.e_Type.unbeatableMarkOn:
                    CMonsterSkillUnbeatAbleMarkOn pMarkOn = (CMonsterSkillUnbeatAbleMarkOn)pSkill;
                    if (pMarkOn != null)
                    {
                        if (pMarkOn.sVisualIndexEffect != 0)
                        {
                            pVisualManager.RendererEnable(pMarkOn.sVisualIndexEffect, bValue, false);
                        }
                    }
                    break;

                case stMonsterSkill.e_Type.unbeatableKey:
                    CMonsterSkillUnbeatAbleKey pKey = (CMonsterSkillUnbeatAbleKey)pSkill;
                    if (pKey != null)
                    {
                        if (pKey.sVisualIndexEffect != 0)
                        {
                            pVisualManager.RendererEnable(pKey.sVisualIndexEffect, bValue, false);
                        }
                    }
                    break;
            }
        }
    }
}
