public class CItem {
    public enum e_Type {
        rune,
        material,
        etc,
        part,
        relic,
        character,
        emblem,
        skin,

        /// <summary>
        /// Values are pinned from here on, so the numbers stay fixed even if an entry is inserted
        /// above. group is 9 and pet follows as 10.
        /// </summary>
        group = 9,
        pet,
        guildrelic,

        max,
        // The type of an index that no item table holds (GetItemType gives max for it).
        none = max,
        None = none,
    }

    public enum e_Grade {
        none,

        d,
        c,
        b,
        a,
        s,
        ss,
        x,
        xx,

        max
    }

    public enum e_Attribute {
        none,

        fire,
        water,
        earth,
        wind,
        holy,
        dark,
        dual
    }

    public enum e_ItemPart {
        none,

        weapon,
        armor,
        glove,
        shoes,
        hero,
        hat,

        max
    }

    public enum e_BuffType {
        none,

        AttackUp,
        DeffenceUp,
        Shield,
        Fever
    }

    public enum e_OptionType
    {
        none,

        //능력치
        attackUp,
        attackIncrease,
        attackSpeedIncrease,
        criticalPercentIncrease,
        criticalAttackIncrease,
        skillAttackUp,
        skillAttackIncrease,
        skillCoolTimeReduce,
        allAttackUp,
        allAttackIncrease,
        defenceUp,      //방어
        defenceIncrease,
        meleeDamageReduce,
        rangeDamageReduce,
        hpUp,           //HP
        hpIncrease,
        hpBlood,        //피흡혈
        recoveryHP,     // HP 회복률 (단위초)
        moveSpeedIncrease,
        stateTimeReduce,
        avoidDistanceIncrease,
        avoidCoolTimeReduce,
        damageReflect,      //반사대미지

        //발현
        attackPerAttackUp,
        attackPerDeffenceUp,
        attackPerShield,
        attackPerFever,

        hitPerAttackUp,
        hitPerDeffenceUp,
        hitPerShield,
        hitPerFever,

        //효과 회피
        avoidPercent,               // 랜덤 - 원거리 대미지 회피
        avoidPerDamageReduce,       // 랜덤 - 전역 확률 회쾌

        rageMaxiumReduce,           // 일시적 ~초간 최대 Rage 감소
        attackPerDotDamage,         // 랜덤 - 발현 도트 대미지

        luckyPercent,               // 랜덤 - 럭키

        attackTraining,             // 수련 (공격력)
        defenceTraining,            // 수련 (방어)
        hpTraining,                 // 수련 (HP)

        /// <summary>
        /// The option numbers are pinned at several points, and stored data refers to these
        /// numbers. Give a new entry an explicit value rather than letting it shift the entries
        /// after it.
        /// </summary>
        attackPerAttackUpValue = 41,
        attackPerDeffenceUpValue,
        attackPerShieldValue,
        attackPerFeverValue,

        hitPerAttackUpValue,
        hitPerDeffenceUpValue,
        hitPerShieldValue,
        hitPerFeverValue,

        attackPerDotDamageValue,

        attackPerAttackUpCoolTime = 51,
        attackPerDeffenceUpCoolTime,
        attackPerShieldCoolTime,
        attackPerFeverCoolTime,

        hitPerAttackUpCoolTime,
        hitPerDeffenceUpCoolTime,
        hitPerShieldCoolTime,
        hitPerFeverCoolTime,

        attackPerDotDamageCoolTime,

        attackPerShieldTime = 61,
        hitPerShieldTime,
        attackPerDotDamageTime,

        attackPerSturn,             // 공격 시 발현 기절
        furyCharge,                 // 강제 분노 모드 발동

        defencePenetrateUp,
        defenceMasteryUp,
        defencePenetrateIncrease,
        defenceMasteryIncrease,

        //코어
        charCoreGodsBless,              //코어 - 신의 축복 모드 - 얻을 수 있는 최대 스테이지가 높아진다
        charCoreLonelyWolf,             //코어 - 외로운 늑대 모드 - 일정시간 대미지가 증가한다.
        charCoreSurvivalMaster,         //코어 - 생존의 달인 - 캐릭터 하나 죽을때마다 남은 캐릭터의 공격력이 증가한다.(중첩)  
        charCoreBoyScout,               //코어 - 보이스카웃 - 이동하는 동안 방어력이 증가한다.
        charCoreHitMe,                  //코어 - Hit me - 적에게 공격을 당했을 때 피격 시 대미지가 일정시간 증가한다. (중첩)
        charCoreMagicSquare,            //코어 - 마방진 - 마법 스킬이 활성화 된 캐릭터 = 특공무술스킬 공격력 상승.
        charCoreAfterImage,             //코어 - 잔상 - 체력이 낮을수록 공격력 증가
        charCoreNarcist,                //코어 - 나르시스 - 적이 20% 남았을 때 때 박살내면 특공무술까지 공격력 상승
        charCoreGirlCrush,              //코어 - 걸크래시 - 낮은 체력 회피
        charCoreSpaceTwist,             //코어 - 공간왜곡 - 뒤로 회피하면 잠시간 이동속도 증가
        charCoreGisado,                 //코어 - 기사도 - 방어력그대로반사
        charCoreDangerMan,              //코어 - 위험한 남자 - 방어가 높을수록 공격력 증가
        charCoreCriticalAppeal,         //코어 - 크리티컬 어필 - 크리티컬시 모든 캐릭터 공격력증가 (중첩)
        charCoreAlcoholParty,           //코어 - 회식자리 - 대미지가 HP % 로 들어옴 + 피흡비율 무시
        charCoreStrategy,               //코어 - 전략 - 한 스테이지 sp감소
        charCoreTeamSpirit,             //코어 - 팀워크 - 캐릭터를 교체할 때 현재 캐릭터의 스킬 AP 50%를 다른 캐릭터에게 이동시켜준다.
        charCoreSpiritualEyes,          //코어 - 영감 - 일정시간동안 공격력 증가 (중첩)
        charCoreBigBrother,             //코어 - 큰형 - HP가 가장 높은 캐릭터의 HP % 만큼 공격력 증가
        charCoreSacrifice,              //코어 - 희생 - 죽으면 해당 스테이지에서 몬스터 처치 횟수 증가 (중첩)
        charCoreStateTimeReduce,        //코어 - 기절시간 감소
        charCoreGirlScout,              //코어 - 걸스카우트 - 몬스터와 있는 동안 방어력 증가 (중첩)
        charCoreWeaponBreak,            //코어 - 무기 파괴 - 해당 캐릭터를 전투에 사용하면 일정시간마다 적에게 방어력 감소 디버프
        charCoreHallucination,          //코어 - 환각 - 특정 스킬만 사용했을 때 공격 방향에 따라 다양한 함정을 설치한다.
        charCoreAshe,                   //코어 - 재 - 캐릭터 하나가 죽으면 일정시간동안 죽은 캐릭터의 전체 공격력 만큼 남은 캐릭터의 공격력 증가
        /// <summary>
        /// Pinned at 95, which leaves a gap after charCoreAshe. Do not fill the gap by reordering
        /// entries.
        /// </summary>
        charCoreAssasin = 95,           //코어 - 암살자 - 현재 캐릭터를 전투에 사용하면 죽어도 전투에서 벗어나지 않고 근처의 일정시간 공격하는 자동 전투 요정을 소환한다.
        charCoreDuel,                   //코어 - 결투 - 적의 공격을 막아냈을때 공격 방향으로 대미지, 뒤로 피하기로 피했을 때 뒤에 몬스터 대미지 (스킬공격력 비례, 방어력 vs 방어력)
        charCoreSparta,                 //코어 - 스파르타 - 캐릭터가 사망시 남은 캐릭터들의 공격력 증가 (지속, 중첩) 방어력대미지 n배. +스파르타 캐릭터의 스킬 대미지 n배.

        //보상
        monsterGoldUp = 101,
        monsterGoldIncrease,
        timeGoldUp,
        timeGoldIncrease,
        characterLevelUpCostDecreaseUp,     //레벨업, 감소
        characterLevelUpCostDecreaseIncrease,     //레벨업, 감소 증가
        timeGoldTimeDecreaseUp,
        rebirthPointUp,
        rebirthPointIncrease,
        weaponGradeValueUp,	
        armorGradeValueUp,

        //몬스터
        monsterAttackDownSmall,	
        monsterAttackDownMedium,
        monsterAttackDownBig,
        monsterDefenceDownSmall,
        monsterDefenceDownMedium,
        monsterDefenceDownBig,
        monsterHPDownSmall,
        monsterHPDownMedium,
        monsterHPDownBig,

        returnStageGo,
        stage2GoPercent,
        monsterGold2xPercent,
        stageMultiGoPercent,
        gloveGradeValueUp,	
        shoesGradeValueUp,
        skillStage2GoPercent,	
        albaTearUp,	
        albaRubyUp,
        gloveGradeValueUp2, 
        shoesGradeValueUp2,
        
        azitEquipNormal,    
        azitEquipRare,      
        azitEquipHero,
        azitdungeonMaster,  
        azithellgateMaster, 
        azitraidMaster,
        azitnewraidMaster,

        hpdefenceIncrease,  // 체력 * (방어력 상수) / 10000    방어력이 HP로 변환후 HP깍아봤자
        weaponarmorGardeValueUp, // 무기,방어구 장착시 옵션


        //길드유물 옵션
        relricGuildSpirit = 151,	//!> 길드 유물 옵션 (길드 정신 상승) (단위 %) 전체 옵션

        //적용방식
        //!> 기본 연산자 (각 대분류 내에서):
        //!>
        //!>      Plus + (통합)
        //!>      Multi * (캐릭터 별 적용, 기본값, 성역 유물, 길드 유물, 토벌/던전/성역 전투력, 개인 전투력)
        //!>      Exponent ^ (캐릭터 별 적용, 스킬 (보스용) ~ 15000)
        //!>      Root 2 (특공무술 15000)
        //!>
        //!> 기본 연산 순서
        //!>
        //!>      기본스킬 (캐릭터 스킬 + 코어 스킬(*) + 길드 스킬(*)) :
        //!>                
        //!>      (캐릭터 별 적용) Multi -> Exponent 
        //!>                
        //!>      기본값 (장비 + 토벌 전투력(*) + 성역 유물(*) + 던전 전투력(*) + 길드 유물(*) + 개인 전투력 + 전체 유물(성역/길드) + 전투력 스킬) :
        //!>                
        //!>      (캐릭터 별 적용) Multi
        //!>      
        //!> (*) 특정 컨트롤 값 기준으로 컨트롤 값만큼 적용됨, 다른 컨트롤 값(Plus, Exponent)에 적용 안됨
        //!> (기본값) 기본값이 Plus 연산자인 이유는 초기화 될 때 현재 필요 스탯 값의 +@ 만큼 여유값(이중 값 체크 방지) 을 추가하기 위해 가산합니다.
        //!> Option 테이블 AND 연산자 사용합니다.

        //스킬포함 multi 공격력 * 스킬  = 불가
        multiSkillBonusAttackIncrease = 201,	    //공격력 스킬*
        multiSkillBonusDefenceIncrease,	    //방어력 스킬*
        multiSkillBonusHPIncrease,		    //체력 스킬*
        //유물 + 
        multiRelricAttackIncrease = 211,	    // 유물 공격
        multiRelricDefenceIncrease,	    // 유물 방어
        multiRelricHPIncrease,			// 유물 체력
 
        monsterAttackDownAll,	
        monsterDefenceDownAll,
        monsterHPDownAll,

        multiCharCountAttackIncrease = 221,
        multiCharCountDefenceIncrease,
        multiCharCountHPIncrease,
        multiCharSkillCountAttackIncrease = 231,
        multiCharSkillCountDefenceIncrease,
        multiCharSkillCountHPIncrease,

        //숫자가 2자리가 넘어갈 경우 DB 생성 필요
        lastAttackIncrease = 251,	        //최종 공격력
        lastDefenceIncrease,                //최종 방어력
        lastCriticalPercentIncrease,        //최종 크리 확률
        lastHPIncrease,                     //최종 HP
        rebirthPointPetIncrease,            //펫
        Unit_hit,                           // 유닛 피격 (저장하지 않음)
    };

    public enum e_StatsType
    {
        basic = 0,
        skill_bonus,        // 자동 스킬
        skill_self,         // 캐릭터 스킬
        skill_team,         // 코어 스킬
        equip,              // 장비 (무기, 갑옷, 장갑, 신발, 투구)
        relric,             // 유물 (기본 유물, 길드 유물)
    };

    public int                  iItemIndex;
    public e_Type               eItemType;

    public stRuneInfo           sRuneInfo;
    public stMaterialInfo       sMaterialInfo;
    public stEtcInfo            sEtcInfo;
    public stPartInfo           sPartInfo;
    public stRelicInfo          sRelicInfo;
    public cEmblem              pEmblem;

    public int                  iInfoIndex;
    public int                  iRuneExp;
    public byte                 btRuneLevel;

    public int                  iUseCount;

    public e_Grade              eGrade;

    public bool                 bEquipRune;

    public bool                 bEquipGuildRelic;       // 길드 유물 장착 유무
    public bool                 bTempEquipGuildRelic;   // 길드 유물 장착 유무 (장착 순간에 사용)

    public ScottGarland.BigInteger  biGuildRelicNowExp;     // 길드 유물 현재 경험치
    public ScottGarland.BigInteger  biGuildRelicNeedExp;    // 길드 유물 필요 경험치

    /// <summary>
    /// Counts are stored shifted by CDefine.ANTI_CHEAT_I, so the raw field never holds the plain
    /// value. Always read and write through the property.
    /// </summary>
    int m_iItemCount = CDefine.ANTI_CHEAT_I;
    public int iItemCount
    {
        get
        {
            return m_iItemCount - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iItemCount = CDefine.ANTI_CHEAT_I + value;
        }
    }

    /// <summary>
    /// Converts a relic's raw count into a stat level. lstMaxLevel holds the cumulative count at
    /// the top of each grade, and a count step in grade i is worth 1/(i+1) level, rounded down per
    /// grade. Example: with [10, 30, 60] and a count of 40, the level is 10 + (30-10)/2 + (40-30)/3
    /// = 10 + 10 + 3 = 23.
    /// </summary>
    public int RelricLevelStats()
    {
        // A relic with no reinforce cap uses its raw count as the level.
        if (sRelicInfo.iMaxCount == 0) // 강화 수치가 없는 유물은 강화 레벨을 아이템 갯수로 표시.
        {
            return iItemCount;
        }

        int iRemainValue = 0;
        // Adds the full span of each grade the count has passed, then the partial span of the
        // grade the count falls in. If the count is above the last entry, only the full spans are
        // summed.
        for (byte i = 0; i < sRelicInfo.lstMaxLevel.Count; i++)
        {
            if (iItemCount <= sRelicInfo.lstMaxLevel[i])
            {
                if (0 < i)
                {
                    iRemainValue += (iItemCount - sRelicInfo.lstMaxLevel[i - 1]) / (i + 1);
                }
                else // 0레벨은 별도 계산
                {
                    iRemainValue += iItemCount;
                }
                break;
            }
            else
            {
                if (0 < i)
                {
                    iRemainValue += (sRelicInfo.lstMaxLevel[i] - sRelicInfo.lstMaxLevel[i - 1]) / (i + 1);
                }
                else // 0레벨은 별도 계산
                {
                    iRemainValue += sRelicInfo.lstMaxLevel[i];
                }
            }
        }
        return iRemainValue;
    }

    /// <summary>
    /// Level shown to the player, counted only within the current grade. Example: with [10, 30, 60]
    /// and a count of 40, the grade is 3 and the shown level is (40-30)/3 = 3.
    /// </summary>
    public int RelricLevelView()
    {
        if (sRelicInfo.iMaxCount == 0) // 강화 수치가 없는 유물은 강화 레벨을 아이템 갯수로 표시.
        {
            return iItemCount;
        }

        // 현재 갯수가 최대 갯수보다 크거나 같다면 무조건 맥스 레벨.
        if (0 < sRelicInfo.iMaxCount && sRelicInfo.iMaxCount <= iItemCount)
        {
            //낮은 등급 순서대로 등급 표기시 가장 높은 등급의 정보를 갖고있는 리스트는
            //-1이 아닌 -2을 해주어야 정확한 레벨정보가 출력됨.
            if (1 < sRelicInfo.lstMaxLevel.Count)
            {
                // When the list has a single grade there is no previous boundary, so the raw count
                // is returned instead.
                return (iItemCount - sRelicInfo.lstMaxLevel[sRelicInfo.lstMaxLevel.Count - 2]) / sRelicInfo.lstMaxLevel.Count;
            }
            else
            {
                return iItemCount;
            }
        }

        for (byte i = 0; i < sRelicInfo.lstMaxLevel.Count; i++)
        {
            if (iItemCount <= sRelicInfo.lstMaxLevel[i])
            {
                if (0 < i)
                {
                    return (iItemCount - sRelicInfo.lstMaxLevel[i - 1]) / (i + 1);
                }
                else // 0레벨은 별도 계산
                {
                    return iItemCount;
                }
            }
        }
        // Reached only when the count is under the cap but above every list entry, or when the
        // list is empty.
        return 0;
    }

    /// <summary>
    /// Returns a one-based grade: the first boundary the count does not exceed, plus one. Example:
    /// with [10, 30, 60] and a count of 30, the grade is 2.
    /// </summary>
    public byte RelricGrade()
    {
        if (sRelicInfo.iMaxCount == 0) // 강화 수치가 없는 유물은 등급 맥스 Lv.1
        {
            return 1;
        }

        // 현재 갯수가 최대 갯수보다 크거나 같다면 무조건 맥스 레벨.
        if (0 < sRelicInfo.iMaxCount && sRelicInfo.iMaxCount <= iItemCount)
        {
            // At or past the cap, the grade is the number of grades in the list.
            return (byte)sRelicInfo.lstMaxLevel.Count;
        }

        for (byte i = 0; i < sRelicInfo.lstMaxLevel.Count; i++)
        {
            if (iItemCount <= sRelicInfo.lstMaxLevel[i])
            {
                return (byte)(i + 1);
            }
        }
        // Falls back to grade 1 when the count is above every boundary or the list is empty.
        return 1;
    }

    /// <summary>
    /// True when the count is at or past the cap, or sits exactly on a grade boundary. The second
    /// case means the current grade is full even if the relic is not at its final cap.
    /// </summary>
    public bool RelricMax()
    {
        if (sRelicInfo.iMaxCount == 0) // 강화 수치가 없는 유물은 맥스로 보지 않음
        {
            return false;
        }

        // 현재 갯수가 최대 갯수보다 크거나 같다면 무조건 맥스 레벨.
        if (0 < sRelicInfo.iMaxCount && sRelicInfo.iMaxCount <= iItemCount)
        {
            return true;
        }

        for (byte i = 0; i < sRelicInfo.lstMaxLevel.Count; i++)
        {
            if (iItemCount == sRelicInfo.lstMaxLevel[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Check copy of the count, kept as count times iCheckValue, with the same offset storage.
    /// </summary>
    int m_iCheckItemCount = CDefine.ANTI_CHEAT_I;
    public int iCheckItemCount
    {
        get
        {
            return m_iCheckItemCount - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iCheckItemCount = CDefine.ANTI_CHEAT_I + value;
        }
    }

    /// <summary>
    /// Per-item multiplier for the check copy. The constructors draw it from 2 to 9, since the
    /// upper bound of Next is exclusive.
    /// </summary>
    int m_iCheckValue = CDefine.ANTI_CHEAT_I;
    public int iCheckValue
    {
        get
        {
            return m_iCheckValue - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iCheckValue = CDefine.ANTI_CHEAT_I + value;
        }
    }

    /// <summary>
    /// Detects a count changed without going through SetItemCount or AddItemCount. Example: a count
    /// of 5 with multiplier 3 needs a check value of 15. A check value of zero or less passes,
    /// which includes an item whose count is zero.
    /// </summary>
    public bool SameItemCount()
    {
        return iCheckItemCount <= 0 || iItemCount == iCheckItemCount / iCheckValue;
    }

    /// <summary>
    /// Count changes must come through here or through AddItemCount so the check copy stays in
    /// step.
    /// </summary>
    public void SetItemCount(int _iValue)
    {
        iItemCount = _iValue;
        iCheckItemCount = iItemCount * iCheckValue;
    }

    public void AddItemCount(int _iValue)
    {
        // Adds the delta, then rebuilds the check copy from the new total.
        iItemCount += _iValue;
        iCheckItemCount = iItemCount * iCheckValue;
    }

    /// <summary>
    /// A default-built item has a count of zero and a check value of zero, so SameItemCount passes
    /// until a count is set.
    /// </summary>
    public CItem()
    {
        iCheckValue = CDefine.randSeed.Next(2, 10);
    }

    /// <summary>
    /// Builds an item from table data by index. The count is set before the type switch, and the
    /// switch fills only the info struct that matches the item kind. Other kinds, such as
    /// character, skin, pet and group, keep just the index and count.
    /// </summary>
    public CItem(int _iItemIndex, e_Type _eItemType, int _iItemCount, int _iInfoIndex = 0, int _iRuneExp = 0, byte _btRuneLevel = 0, bool _bEquipRune = false)
    {
        // Set the multiplier before SetItemCount, because SetItemCount reads it to build the check
        // copy of the count.
        iCheckValue = CDefine.randSeed.Next(2, 10);

        iItemIndex = _iItemIndex;
        SetItemCount(_iItemCount);

        iInfoIndex = _iInfoIndex;

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        eItemType = pItemControl.GetItemType(_iItemIndex);
        switch (eItemType)
        {
            case e_Type.rune:
                // An info index of zero means the rune body itself is being read. The item index
                // is then replaced with a newly created core index, so iItemIndex no longer
                // matches the table index for runes.
                if (_iInfoIndex == 0) // DB에서 루안 본체를 읽어올 때
                {
                    sRuneInfo = pItemControl.GetRuneInfo(_iItemIndex);
                    iItemIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.CreateCoreIndex();
                }
                else
                {
                    sRuneInfo = pItemControl.GetRuneInfo(_iInfoIndex);
                }
                // For runes the info index always comes from the rune info. This can differ from
                // the argument when the info index passed in was zero.
                iInfoIndex = sRuneInfo.iIndex;

                iRuneExp = _iRuneExp;
                btRuneLevel = _btRuneLevel;
                bEquipRune = _bEquipRune;

                eGrade = sRuneInfo.eGrade;
                break;
            case e_Type.material:
                sMaterialInfo = pItemControl.GetMaterialInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;
                eGrade = (e_Grade)sMaterialInfo.btGrade;
                break;
            case e_Type.etc:
                sEtcInfo = pItemControl.GetEtcInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;
                eGrade = (e_Grade)sEtcInfo.btGrade;
                break;
            case e_Type.part:
                sPartInfo = pItemControl.GetPartInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;
                eGrade = (e_Grade)sPartInfo.btGrade;
                break;
            case e_Type.guildrelic:
                sRelicInfo = pItemControl.GetGuildRelicInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;
                eGrade = (e_Grade)sRelicInfo.btGrade;
                break;
            case e_Type.relic:
                sRelicInfo = pItemControl.GetRelicInfo(_iItemIndex);
                iInfoIndex = _iItemIndex;
                eGrade = (e_Grade)sRelicInfo.btGrade;
                break;
            case e_Type.emblem:
                pEmblem = pItemControl.GetEmblem(_iItemIndex);
                iInfoIndex = _iItemIndex;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Order key for inventory sorting, lowest first. Kinds that are not listed, such as emblem,
    /// skin, pet and guild relic, all share 99 and go last.
    /// </summary>
    public static int GetSort(e_Type _eType) {

        switch (_eType) {
            case e_Type.etc:
                return 0;
            case e_Type.material:
                return 1;
            case e_Type.part:
                return 2;
            case e_Type.rune:
                return 3;
            case e_Type.relic:
                return 4;
            case e_Type.character:
                return 5;
            case e_Type.group:
                return 6;
        }

        return 99;

    }
}
