using System.Collections.Generic;


/// <summary>
/// Settings for one monster skill. Being a struct, a copy shares its List fields with the source,
/// so changing a list through a copy changes the original.
/// </summary>
public struct stMonsterSkill
{
	/// <summary>
	/// Skill kinds. Values run in order from 0 except where set by hand, so inserting a member
	/// shifts every later value that has no explicit number.
	/// </summary>
	public enum e_Type
		{
		none = 0,
		walkRunChange,
		walkRunChangeRandom,
		rush,
		rushEndDisappear,
		rushAttackEndDisappear,
		throwStone,
		waveInvoke,
		waveStop,
		move,
		rushReturn,
		swim,
		jump,
		teleport,
		stunFall,
		defence,
		superArmor,
		run,
		walk,
		normalAttackImmune,
		attackEscapeAndDisappear,
		superArmorWeekPoint,
		selfDestruct,
		explosion,
		attackPlayer,
		attackObject,
		attackAnything,
		groggy,
		escapeAndDisappear,
		questTarget,
		damagePercentImmune,
		linkImmune,
		knuckbackImmune,
		optionImmune,
		stunOptionImmune,
		unbeatableOn,
		unbeatableOff,
		onlyWeakpointDamageOn,
		onlyWeakpointDamageOff,
		rushAction,
		changeStats,
		whiteTarget,
		redTarget,
		clearQuestTarget,
		moveRandom,
		hitKnuckBack,
		impregnable, //흔들림 빗장
		divide,
		changeMoveAI,
		movePoisonOn,
		movePoisonOff,
		metamorphosis,
		unbeatableKey, // 클리어시 무적
		afterEffectOn, // 잔상 이펙트
		afterEffectOff,
		unbeatableMarkOn, // 무적 처리되는 마크
		unbeatableMarkOff,
		vampiricOn, //뱀파이어_어택용 흡혈처리
		vampiricOff,
		superArmorRange, // 슈퍼아머 + 범위
		/// <summary>
		/// Set to 61 by hand, so each kind after it is numbered from here, not from the previous
		/// member.
		/// </summary>
		pullImmune = 61, // 끌려가지 않음 빗장
		reflectOn, // 반사 스킬 시간 내내 넉백 플레이어 스탠밍
		reflectOff,
		colorRed,
		recovery, // 몬스터 지정 체력 회복, randompercent는 percent 로 변경
		revival, // 난이도에 설정된 부활 처리
		skillImuneOptionImmune, // 스킬 + 옵션 디버프 면역
		laserStopOn, // 레이저 정조준 사이에 슈퍼아머 시간동안 레이저가 반응하지 않는다.
		laserStopOff,
		revertRemovedPassive,// 패시브 처리 되어 있는 스킬을 다시 사용할 수 있게 한다.
		revertAddedPassive,// 패시브 처리를 취소 한다. 
		bodyAttack,
		createGroup, // 그룹 인덱스 중복 생성 불가, 그룹 인덱스는 몬스터 스킬중에 등록한 값을 사용해야만 한다.
		destroyGroup, // 그룹 인덱스는 몬스터 스킬중에 등록한 값을 사용해야만 한다.
		/// <summary>
		/// Set to 76 by hand. Members that follow keep counting up from it.
		/// </summary>
		nonetargetOff = 76, //흔들림 노상처리
		normalAttackCount, // 공격 횟수
		skillAttackCount,
		allAttackCount,
		destroyAttackCount,
		flashDisappear, // 비활성화 
		numberCount, // 숫자 카운트, 재사용 = 기존 카운트를 누적함
		backGroundBlackOn, // 본게임의 이펙트 요청하기
		backGroundBlackOff,
		mapSkillImmune, //960706 맵 이벤트 발생 면역
		normalAttackImmuneOff, //960706 맵 이벤트 발생 면역 풀기
		skillImuneOptionImmuneOff,
		/// <summary>
		/// Set to 89 by hand. Any member added before this line must not take a value of 89 or
		/// higher, or two names will share one value.
		/// </summary>
		blink = 89,//960478 부디치기.
		motionStopOn,//960478 몬스터 애니메이션 중지
		motionStopOff,//960478 몬스터 애니메이션 중지
		rollingAttack,//960507 몬스터 공 굴림 어택
		weakMode,
		statusImmune,	// 상태이상 면역
		/// <summary>
		/// Kept at 999, well away from the ordinary kinds, so iChild can be read as a wait before
		/// the next skill.
		/// </summary>
		nextChange = 999,
		/// <summary>
		/// Kept at 9999, so iChild can be read as a plain wait time.
		/// </summary>
		delay = 9999,
	}
	/// <summary>
	/// Stats a skill can change. Values count up from 0 with no gaps.
	/// </summary>
	public enum e_Stats
	{
		none = 0,
		attack,
		defence,
		maxHP,
		speedMS,
		runSpeedMS,
	}
	/// <summary>
	/// Status effects a skill can add. Values count up from 0, so a new member belongs at the end
	/// to keep existing values unchanged.
	/// </summary>
	public enum e_Option
	{
		none=0,
		stune,
		freeze,
		electricShock,
		slow_blue,
		dotDamage,
		chaos,
		restraint,
		knockBack,
		restraint_violet,
		removePassive,
		addPassive,
		dotDamagePercent,
		slow_red,
		castNet,
		dotDamagePercentElectricShock,
		dotDamagePercentRed,
		dotDamageRed,
		slow_move_yellow_no_text,
		slow_none,
		freeze_none,
		fall,
		slow_move_yellow_no_text_heart,
		dotDamagePercentMagenta,
	}

	/// <summary>
	/// commonSkill is 0 and pageSkill is 1, matching the 0 and 1 in the eLinkType comment.
	/// </summary>
	public enum e_LinkType
	{
		commonSkill= 0,
		pageSkill,

	}

	public int iIndex;
	/** 타입 */
	public e_Type eType;
	/** 스킬 사용 후 발동 상태 유지 여부 */
	public bool bKeep;
	/** 스킬 사용 후 타겟 방향 유지 여부*/
	public bool bSaveRadius;
	/** 타입 == nextChange (999)일 때 다음 스킬로 넘어가기 전 대기 시간 또는 타입 == delay (9999) 이면 대기 시간 */
	public int iChild;
	public string strName;
	/** 주석 */
	public string strComment;
	/** 설정 모드(walkRunChange, walkRunChangeRandom 일 때만 사용 */
	public string strValue;
	/** 설정 모드(walkRunChange, walkRunChangeRandom 일 때만 사용 */
	public float fTime;
	/** 추가 옵션 리스트 */
	public List<e_Option> lstOption;
	/** 추가 옵션 리스트 지속 시간 */
	public List<float> lstOptionTime;
	/** 추가 옵션 리스트 값 */
	public List<float> lstOptionValue;
	/** 추가 옵션 리스트 지속 시간 % */
	public List<byte> lstOptionPercent;
	/** 타입이 invoke (타입 값 7) 인 경우 실행할 몬스터 생성 이벤트 인덱스 입력, 없으면 -1 */
	public List<int> lstWaveIndex;
	
	/** 점프 높이 */
	public float fJumpHeight;
	/** 점프 전진 거리 */
	public float fJumpDistance;
	/** 돌아다니면서 지속하는 점프 횟수, 0 이면 한번만 뛴다 */
	public int iJumpCount;
	/** 점프시 카메라 연출 여부 0: on, 1: off */
	public byte btJumpCamera;
	/** 점프 공격 설정 0: 없음, 1: 스플래쉬, 2: 레이저 */
	public byte btJumpAttack;

	/** 자신의 공격력에서 곱해질 퍼센트, 1 이면 몬스터의 공격력 그대로 */
	public float fDamagePercent;
	/** 타격 횟수 */
	public int iHitCount;
	
	/** 타입이 invoke (타입 값 7) 등에서 소환 몬스터 소환 위치로 사용할 파티클 이름 적을 것 */
	public string strRegenPoint;

	/** 소환할 투사체 개수 */
	public byte btMissileCount;
	/** 소환할 투사체 인덱스 리스트*/
	public List<int> lstMissileIndex;

	/** 스킬 마지막 지연 시간*/
	public float fLastDelay;

	/** 사운드 이름*/
	public string strSound;
	/** 사운드 적용 지연 시간*/
	public float fSoundFirstDelay;

	/** 모션 이름*/
	public string strAnimation;
	/** 모션 재생 속도*/
	public float fMotionSpeed;

	/** 몬스터 선제공격(킬존)*/
	public List<float> lstAttackStartDecisionTime;
	/** 몬스터 선제공격(킬존)*/
	public List<float> lstAttackEndDecisionTime;
	/** 몬스터 선제공격(킬존)슬롯*/
	public List<string> lstAttackDecisionSlot;

	/** 몬스터 인식 범위*/
	public float fAttackRange;
	/** 공격 범위를 내가 직접 지정 하겠다 0 이면 기본 값*/
	public byte btRangeOn;
	/** 근접 공격 타겟 설정 0: 인식 범위를 초과하지 않은 캐릭터, 1: 인식 범위 이내에 들어온 캐릭터*/
	public byte btAtCloseRangeTo;
	/** 돌진 형태 0: 타겟, 1 타겟 제자리, 2 타겟 고정*/
	public byte btRushLead;
	/** 돌진 형태 옵션 변수, lead = 0 일 때 메인 타겟에게 거리를 일정 각도로 고정, 좌측 버튼 리프트 타겟에게 거리를 벌어지는 각도로 */
	public byte btRushType;
	/** 돌진 거리*/
	public float fRushDistance;
	/** 슈퍼아머 여부, 0 이면 X*/
	public byte btSuperArmor;
	/** 이펙트 재생을 위한 팔레트 번호*/
	public string strColor;

	/** 링크 몬스터를 부를 타입, 0 : 에피소드 등장 몬스터들에게 부를 것인지, 1 : 페이지 스킬을 사용할 몬스터들에게 부를 것인지*/
	public e_LinkType eLinkType;
	/** 링크 몬스터를 부를 범위, 리스트 0 은 해당 스킬을 처리할 리스트, 1 은 링크로 소환된 몬스터를 처리할 리스트*/
	public float fLinkRange;
	/** 링크 몬스터 타입 리스트*/
	public List<int> lstLinkMonster;
	/** 링크 몬스터 지연 시간*/
	public float fLinkDelay;

	/** 수영 높이*/
	public List<float> lstSwimHeight;

	/** 몬스터 스탯 변경*/
	public List<e_Stats> lstStats;
	
	/** 몬스터 이동 ai 타입변경, order를 제외한 타입 장착 시 busy_move 타입으로 변경 */
	public stMapRegen.e_MoveAI eMoveAI;
	/** 배회 타입에서 배회할 범위, 배회 타입을 한번 사용하면 건들지 않는한 이하 타입을 사용해도 배회한다 루트 값을 대신해서 쓰임*/
	public float fRoamingRange;

	/** 변신 인덱스*/
	public int iMetamorIndex;
	/** 변신시 투명도 0.0 fadeout 1.0 즉시 처리 , 1이상 1 미만 사이 천천히 fadeout*/
	public bool bMetamorAlpha;

	/** 마스터 이펙트 호출 테이블에 등록되어 있는 이펙트 이름*/
	public string strEffect;

	/** createGroup skill 에서 사용할 그룹 인덱스*/
	public string strGroup;

	/// <summary>
	/// True only when eType is one of the listed kinds and bKeep is false. A listed kind with bKeep
	/// true, or any other kind, gives false.
	/// </summary>
	public static bool IsDontMoveSkill( stMonsterSkill.e_Type eType,bool bKeep)
	{
		if (  	eType == stMonsterSkill.e_Type.rush
			||  eType == stMonsterSkill.e_Type.rushEndDisappear
			||	eType == stMonsterSkill.e_Type.attackEscapeAndDisappear
			||	eType == stMonsterSkill.e_Type.rushAttackEndDisappear
			||  eType == stMonsterSkill.e_Type.throwStone 
			||  eType == stMonsterSkill.e_Type.move 
			||  eType == stMonsterSkill.e_Type.groggy 
			||  eType == stMonsterSkill.e_Type.escapeAndDisappear 
			||  eType == stMonsterSkill.e_Type.rushReturn 
			||  eType == stMonsterSkill.e_Type.teleport 
			||  eType == stMonsterSkill.e_Type.stunFall 
			||  eType == stMonsterSkill.e_Type.defence 
			||  eType == stMonsterSkill.e_Type.jump 
			||  eType == stMonsterSkill.e_Type.rushAction 
			||  eType == stMonsterSkill.e_Type.metamorphosis 
			||  eType == stMonsterSkill.e_Type.motionStopOn //960478 몬스터 애니메이션 중지
			||  eType == stMonsterSkill.e_Type.rollingAttack //공 굴림 어택
			||  eType == stMonsterSkill.e_Type.weakMode
			)	 
		{
			// Even a listed kind returns false when bKeep is true. That case is answered by
			// IsDontMoveSkill2.
			if(bKeep==false)
			{
				return true;
			}
		}
		return false;
	}
	

	/// <summary>
	/// Uses the same kind list as IsDontMoveSkill but returns true only when bKeep is true. For any
	/// one eType and bKeep, at most one of the two is true. A kind added to one list and left out
	/// of the other breaks that pairing.
	/// </summary>
	public static bool IsDontMoveSkill2( stMonsterSkill.e_Type eType,bool bKeep)
	{
		if (  	eType == stMonsterSkill.e_Type.rush
				||  eType == stMonsterSkill.e_Type.rushEndDisappear
				||	eType == stMonsterSkill.e_Type.attackEscapeAndDisappear
				||	eType == stMonsterSkill.e_Type.rushAttackEndDisappear
				||  eType == stMonsterSkill.e_Type.throwStone 
				||  eType == stMonsterSkill.e_Type.move 
				||  eType == stMonsterSkill.e_Type.groggy 
				||  eType == stMonsterSkill.e_Type.escapeAndDisappear 
				||  eType == stMonsterSkill.e_Type.rushReturn 
				||  eType == stMonsterSkill.e_Type.teleport 
				||  eType == stMonsterSkill.e_Type.stunFall 
				||  eType == stMonsterSkill.e_Type.defence 
				||  eType == stMonsterSkill.e_Type.jump 
				||  eType == stMonsterSkill.e_Type.rushAction 
				||  eType == stMonsterSkill.e_Type.metamorphosis 
				||  eType == stMonsterSkill.e_Type.motionStopOn //960478 몬스터 애니메이션 중지
				||  eType == stMonsterSkill.e_Type.rollingAttack //공 굴림 어택
				||  eType == stMonsterSkill.e_Type.weakMode
				)	 
		{
			if(bKeep==true)
			{
				return true;
			}
		}
		return false;
	}
}
