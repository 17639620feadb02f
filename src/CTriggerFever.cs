/*
 * Puts a user or pet unit into a timed fever state and undoes it on destroy. Start adds 100 to the
 * attack speed option and sets fAddMoveSpeed to the unit's move speed plus 0.3, which also becomes
 * the animation speed. Start then halves a positive charge cooldown after saving it and spawns a
 * red shader-color trigger with the same duration. Update keeps invulnerability up and requests
 * the looping fever sound each frame. OnDestroy subtracts the 100, restores the saved cooldown,
 * clears the speed bonus, restores the shader and stops the sound.
 */
using UnityEngine;

//===========================================================
// <T>피버 상태 처리 트리거</T>
//===========================================================
public class CTriggerFever : CTrigger
{
	float fDuration;
	float fMoveSpeed = 0f;
	/// <summary>
	/// Holds the charge cooldown saved in Start for OnDestroy to restore. It stays 0 when the unit
	/// had no positive cooldown, and 0 is then written back.
	/// </summary>
	float fChargeCooTime = 0f;
    int m_iItemIndex = 0;

    //===========================================================
    // <T>피버 상태 처리 트리거.</T>
    //===========================================================
    public CTriggerFever(float fStartTime, float fDurationTime, int iIndex, int iItemIndex = 0)
        : base(fStartTime, fDurationTime, iIndex)
    {
        fDuration = fDurationTime;
        m_iItemIndex = iItemIndex;
    }

    //===========================================================
    // <T>트리거 시작시 처리.</T>
    //===========================================================
    public override void Start()
    {
        CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUIManager UIMgr = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        CUnit Unit = UnitMgr.GetUnit(iIndex);
        if (null == Unit)
        {
            return;
        }
        if(CUnit.e_UnitType.user!=Unit.eUnitType && CUnit.e_UnitType.Pet!=Unit.eUnitType)
        {
            return;
        }

        sVisualIndex = Unit.sVisualIndex;
        fMoveSpeed = Unit.GetAnimSpeed();

		//캐릭터 스텟에 추가된 옵션 스텟 저장하기
		//공격속도 추가
		Unit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.attackSpeedIncrease, 100);

		//최종 이동속도 계산
		Unit.pPlayerInfo.fAddMoveSpeed = Unit.pCharacter.GetMoveSpeed() + 0.3f;

		//충전시간 추가
		if (Unit.pPlayerInfo.fChargeCooltime > 0f)
		{
			fChargeCooTime = Unit.pPlayerInfo.fChargeCooltime;
			// For example, a 4 s cooldown is saved as 4 and becomes 2 while the fever lasts.
			Unit.pPlayerInfo.fChargeCooltime /= 2f;
		}

        //무적시간 추가
        if (Unit.pUnitInfo.fUnBeatableTime < Time.time)
        {
            // Invulnerability is set to the trigger's end only when the current one has already
            // run out. One still running is kept even if it ends sooner, and Update repeats the
            // check each frame, so the gap closes as soon as it lapses.
            Unit.pUnitInfo.fUnBeatableTime = fEndTime;
        }

        Unit.SetAnimSpeed(Unit.pPlayerInfo.fAddMoveSpeed);

        CTriggerManager TriggerMgr = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        TriggerMgr.CreateTrigger(new CTriggerUpdateChangeShaderColor(Time.time, fDuration, Unit.sVisualIndex, "FB/CharacterCutOff",
                                                                        "_EmissionColor", Color.red, "_OutlineColor", Color.red));

        // The fever panel appears only for the local player's own unit with card index 0.
        if (Unit.sCardInfo.iIndex == 0 && Unit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
        {
            UIMgr.Add2DInGameUI("dynamicUIPanel", "Prefabs/FX/Fever_set", UITweener.Style.Loop, fDuration);
        }
		//캐릭터 돌격
		if (Unit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.pica || Unit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mari)
		{
			// pica and mari characters get their charge count refilled to the maximum at once.
			Unit.pPlayerInfo.btChargeCount = Unit.pPlayerInfo.btChargeMax;
		}


        if (m_iItemIndex > 0)
        {
            CLanguageControl LangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            UIMgr.AddItem2DUI("Prefabs/UI/txt_item_object", Unit, m_iItemIndex, LangCtrl.GetText(20001590));
        }

        if (Unit != null && Unit.eUnitType == CUnit.e_UnitType.user && Unit.sCardInfo.iIndex == 0)
        {
            CLanguageControl LangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            UIMgr.FinishAttack(Unit.iIndex, LangCtrl.GetText(20001590), true);
        }
    }

    //===========================================================
    // <T>트리거 종료시 처리.</T>
    //===========================================================
    public override void OnDestroy()
	{
		CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
		CUnit Unit = UnitMgr.GetUnit(iIndex);
		if(null == Unit)
		{
			return;
		}

		
		// This must match the +100 added in Start so the option stat returns to its earlier value.
		Unit.pCharacter.AddOptionStatsBySkill(CItem.e_OptionType.attackSpeedIncrease,-100);

		//충전시간 추가
		Unit.pPlayerInfo.fChargeCooltime = fChargeCooTime;

		//이동속도 원복
		Unit.pPlayerInfo.fAddMoveSpeed = 0f;
		if( 0f == fMoveSpeed)
		{
			fMoveSpeed = 1.0f;
		}
        Unit.SetCurrentMotionSpeed(CAnimatorController.e_State.None);
        
        //컬러 원복
        CVisualManager VisualMgr = (CVisualManager)Manager(EManagerID.MI_START_INIT);
        VisualMgr.RestoreShader(Unit.sVisualIndex);

        //사운드
        CSoundManager SoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
		SoundManager.Stop("Fx_fevertime");
    }

    //===========================================================
    // <T>트리거 업데이트 처리.</T>
    //===========================================================
    public override void Update()
    {
        CUnitManager UnitMgr = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit Unit = UnitMgr.GetUnit(iIndex);
        if (null == Unit)
        {
            return;
        }

        //무적시간 추가
        if (Unit.pUnitInfo.fUnBeatableTime < Time.time)
        {
            Unit.pUnitInfo.fUnBeatableTime = fEndTime;
        }


        CSoundManager SoundManager = (CSoundManager)Manager(EManagerID.MI_SOUND_MANAGER);
        SoundManager.Play("Fx_fevertime",true);
    }
}
