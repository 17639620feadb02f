/*
 * Builds and runs a popup where the player picks up to five characters and a formation for the
 * guild_newraid team, then saves that team. Start loads the stored team into the working copy
 * m_pTeamInfo, and every edit afterwards changes only that copy until EH_btn_newraid_Team_Save
 * copies it back into the user's team and writes the save file. Edits from the formation buttons,
 * the character list and touches on team models all end in checkSaveBtn and NewRaidCharacterDisp.
 * NewRaidCharacterDisp redraws the five slots, loads missing 3D models into m_DicUnit, recomputes
 * team power and rebuilds the scroll list through InitScroll. Each frame, Update removes a touched
 * team member and spins the loaded models from drag, axis and arrow-key input.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 신규 레이드 팀 저장 UI
/// </summary>
public class CChildNewRaidTeamSaveUI : CChildUI
{
    /// <summary>Skill slot numbers as GetSkillPowerAtSlot takes them.</summary>
    static class e_SlotCode
    {
        /// <summary>
        /// Passed to GetSkillPowerAtSlot to read the core skill power used by the formation help
        /// text.
        /// </summary>
        public const int code_21 = 21;
    }

    #region Private Variable

    /// <summary>
    /// Only the x component is read, as the multiplier for every rotation input in
    /// UpdateCharacterRotate.
    /// </summary>
    private Vector2 speed = new Vector2(1, 1);

    /// <summary>
    /// Last drag start position seen; a new raycast for the drag target runs only when the start
    /// position differs from this value.
    /// </summary>
    private Vector2 m_v2DragCharacter = Vector2.zero;

    /// <summary>
    /// One flag per team slot (0 to 4), set when the current drag began on that slot's rotate
    /// object and the slot's model is loaded.
    /// </summary>
    private bool m_bDragCharacter;
    private bool m_bDragCharacter1;
    private bool m_bDragCharacter2;
    private bool m_bDragCharacter3;
    private bool m_bDragCharacter4;
    /// <summary>
    /// Accumulated rotation input per team slot (0 to 4); each frame the slot's model is rotated
    /// about the up axis by the negative of this value.
    /// </summary>
    private float xBack;
    private float xBack1;
    private float xBack2;
    private float xBack3;
    private float xBack4;


    /// <summary>
    /// 캐릭터 유닛 딕셔너리
    /// </summary>
    System.Collections.Generic.Dictionary<int, CUnit> m_DicUnit = new System.Collections.Generic.Dictionary<int, CUnit>();

    /// <summary>
    /// 팀 정보
    /// </summary>
    cTeamInfo m_pTeamInfo = new cTeamInfo();
    /// <summary>
    /// 팀 정보
    /// </summary>
    cTeamInfo m_pTempTeamInfo = new cTeamInfo();

    /// <summary>
    /// 현재 캐릭터 블럭 개수
    /// </summary>
    int m_iZoneCount;

    /// <summary>
    /// 현재 블럭 선택
    /// </summary>
    int m_iZoneSelect;

    /// <summary>
    /// 캐릭터들 로드되었는지 체크
    /// </summary>
    bool m_bLoadCharacter;
    #endregion

    #region Instance

    /// <summary>
    /// 삭제. 나중에 예를 들어 팝업이 닫혔다든가 할 때 호출됨
    /// </summary>
    void OnDestroy()
    {
        // Pairs with the SetUseVisual(..., false) calls made when team members are removed,
        // releasing visual usage when this UI is destroyed.
        CVisualManager pVisual = CSingleton<CVisualManager>.Instance;

        pVisual.OffSetUseVisual();
    }

    /// <summary>
    /// 최초 생성시
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// 준비. OnEnable과 비슷한 시점에 호출
    /// </summary>
    void Start()
    {
        // Every object name in this popup carries this suffix, so each SbString lookup below
        // appends it.
        string strIndex = string.Empty;
        strIndex = "_newraid";
        // 한번만 호출해서 띄우고 매번 불러오지는 않기 위함
        if (m_CUI.GetUI(m_CUI.SbString("demong_newraid_setting_set(Clone)", strIndex)) == null)
        {
            // The popup prefab is instantiated only when no clone with this name exists; otherwise
            // the existing one is only re-tagged with this child ID.
            GameObject pObject = null;
            pObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_newraid_setting_set"));
            m_CUI.AddDynamicUI(pObject.transform, "Anchor", strIndex);
            // 팝업으로 사용할 경우 체크
            m_CUI.AddPopupUI(pObject.name, CChildUI.EChildID.guildNewRaidSaveTeam);
        }
        else
        {
            m_CUI.SetPopupChildID(m_CUI.SbString("demong_newraid_setting_set(Clone)", strIndex), CChildUI.EChildID.guildNewRaidSaveTeam);
        }

        // Fetches the selected map to build the remaining-tries label.
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        int iMapIndex = 0;
        iMapIndex = CSingleton<CGlobalUI>.Instance.iSelectMap;

        stMapInfo sMapInfo = pMapControl.GetMapInfo(iMapIndex);
        int iMapIndex_t = sMapInfo.iIndex;

        CDailyControl Daily = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // A mappluscount special event for this map type adds bonus tries; the floored fValue of
        // its first entry is the bonus, and 0 is used when no such event or entry exists.
        int iSpecialIndex = Daily.GetSpecialEventIndex(e_EventSpecial.mappluscount, (byte)sMapInfo.eType);
        int iMaxCount = 0;
        if (iSpecialIndex > 0 && Daily.dicSpecialEvent.ContainsKey(iSpecialIndex) &&
            Daily.dicSpecialEvent[iSpecialIndex].Count > 0)
            iMaxCount = Mathf.FloorToInt(Daily.dicSpecialEvent[iSpecialIndex][0].fValue);

        // Remaining tries are base tries plus bonus minus tries already used today, clamped at 0;
        // for example 3 base, 1 bonus and 2 used gives 2, shown as "2/4".
        int iLeft = iMaxCount + sMapInfo.btTryCount - pMapControl.GetDayTypeTryCount(sMapInfo.eType);
        if (iLeft < 0)
            iLeft = 0;

        m_CUI.EditUILabelText(m_CUI.SbString("ui_newraid_point_num", strIndex), m_CUI.SbString(iLeft, "/", 
            sMapInfo.btTryCount + iMaxCount));

        // close button( X )
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_newraid_setting_set", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        // The close button calls RemovePopupUI on m_CUI rather than on this script.
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_newraid_setting_set", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // 저장 버튼
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_save_newraid", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_save_newraid", strIndex), "EH_btn_newraid_Team_Save", UIButtonMessage.Trigger.OnClick);

        // 진형 선택
        CUserInfo pMine = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Wires press and release handlers to each formation_setN button, storing the formation
        // value as UI data so the handlers know which formation was touched.
        for (e_TeamFormation eTemp = e_TeamFormation.basic; (int)eTemp <= 3; eTemp++)
        {
            // 선택
            m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_set" + (byte)eTemp, strIndex), this, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_set" + (byte)eTemp, strIndex), "EH_btn_PressFormationInfo", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("formation_set" + (byte)eTemp, strIndex), eTemp, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_set" + (byte)eTemp, strIndex), this, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_set" + (byte)eTemp, strIndex), "EH_btn_ReleaseFormationInfo", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("formation_set" + (byte)eTemp, strIndex), eTemp, UIButtonMessage.Trigger.OnRelease);
        }

        // The stored team is read directly and is changed in place by the pruning and defaulting
        // below.
        cTeamInfo pOriginTeam = pMine.GetTeam(e_TeamType.guild_newraid);

        // Drops any slot whose character the user no longer owns, so later lookups by character
        // index do not hit a missing character.
        for (byte bTemp = 0; bTemp < 5; bTemp++)
        {
            if (!pOriginTeam.dicTeamCharacter.ContainsKey(bTemp))
                continue;

            CCharacter pChar = pMine.GetCharacter(pOriginTeam.dicTeamCharacter[bTemp].iCharacterIndex);
            if (null == pChar)
                pOriginTeam.RemoveTeamSlot(bTemp);
        }

        // When pruning leaves the team empty, slots 0 to 3 are filled with character indices 0, 3,
        // 1 and 5.
        if (0 == pOriginTeam.CharacterCount())
        {
            pOriginTeam.AddTeamCharacter(new cTeamCharacter((byte)0, 0, 0));
            pOriginTeam.AddTeamCharacter(new cTeamCharacter((byte)1, 3, 0));
            pOriginTeam.AddTeamCharacter(new cTeamCharacter((byte)2, 1, 0));
            pOriginTeam.AddTeamCharacter(new cTeamCharacter((byte)3, 5, 0));
        }

        m_pTempTeamInfo.eTeamType = e_TeamType.guild_newraid;
        m_pTeamInfo.eTeamType = e_TeamType.guild_newraid;

        // Edits go to this copy; the stored team stays unchanged until save copies m_pTeamInfo
        // back.
        m_pTeamInfo.Copy(pOriginTeam);

        // Positions the slots, highlights the formation and triggers the first character display
        // and list build.
        DisplaySelectTeamFormation();

        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_neweraid_team_save", strIndex), false);

        checkSaveBtn();
    }

    /// <summary>
    /// 진형 선택 버튼을 눌렀을때 정보 보여주기
    /// </summary>
    /// <param name="data"></param>
    void EH_btn_PressFormationInfo(object data)
    {
        // Ignores presses on objects with no stored formation data.
        if (null == m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress))
            return;

        string strIndex = "_newraid";

        e_TeamFormation eIndex = (e_TeamFormation)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        // Pressing a formation button both selects that formation for the working team and shows
        // its help panel.
        m_pTeamInfo.eTeamFormation = eIndex;

        DisplaySelectTeamFormation();

        m_CUI.ActiveUI(m_CUI.SbString("formation_help_", (byte)eIndex, strIndex), true);
        CUserInfo pMine = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        // 코어 스킬 확인
        float fCoreSkillValue = 0.0f;
        // Finds the first team member that is the core character of the chosen formation (megrez
        // for basic, alcarid for defense, irene for battle) and takes its skill power at slot 21;
        // the loop stops at the first match, and the value stays 0 if none matches.
        foreach (byte slot in m_pTeamInfo.dicTeamCharacter.Keys)
        {
            CCharacter pChar = pMine.GetCharacter(m_pTeamInfo.dicTeamCharacter[slot].iCharacterIndex);
            if (null == pChar)
                continue;
            // 진형에 맞는 코어 캐릭터인 경우
            if (m_pTeamInfo.eTeamFormation == e_TeamFormation.basic &&
                pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez)
                fCoreSkillValue = ((CCharacter)pChar).GetSkillPowerAtSlot(e_SlotCode.code_21);
            else if (m_pTeamInfo.eTeamFormation == e_TeamFormation.defense &&
                pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid)
                fCoreSkillValue = ((CCharacter)pChar).GetSkillPowerAtSlot(e_SlotCode.code_21);
            else if (m_pTeamInfo.eTeamFormation == e_TeamFormation.battle &&
                pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene)
                fCoreSkillValue = ((CCharacter)pChar).GetSkillPowerAtSlot(e_SlotCode.code_21);
            else
                continue;

            break;
        }

        // Fills the help text for each of the five formation slots that has formation data.
        for (byte bSlot = 0; bSlot < 5; bSlot++)
        {
            cFormation pTemp = pAdvanceControl.GetFormation(eIndex, bSlot);

            if (null == pTemp)
                continue;

            float fValue = pTemp.fValue;

            // 적용될 값 계산
            if (0 < fCoreSkillValue)
            {
                stSkillPassive sPassive = pSkillControl.GetSkillPassive(pTemp.iCharCoreSkillIndex);
                switch (pTemp.btCharCoreSlot)
                {
                    case 0:
                        fValue += sPassive.fBaseValue * fCoreSkillValue;
                        break;
                    case 1:
                        fValue += sPassive.fIncreaseValue * fCoreSkillValue;
                        break;
                    case 2:
                        fValue += sPassive.fIncreaseValueMastery * fCoreSkillValue;
                        break;
                }
            }

            string strTemp = pLanguageControl.GetText(pTemp.iCodeName);
            // The placeholder is filled with the value rounded to two decimals and
            // comma-formatted.
            strTemp = strTemp.Replace("[value1]", m_CUI.InsertComma(CDefine.ToHalfAdjust(fValue, 2).ToString()));

            // Text from "->" onward is cut off, so only the part before the arrow is shown.
            if (strTemp.Contains("->"))
                strTemp = strTemp.Substring(0, strTemp.IndexOf("->"));

            m_CUI.EditUILabelText(m_CUI.SbString("txt_formation_help_set_", (byte)eIndex, "_", bSlot, strIndex), strTemp);
        }
    }

    /// <summary>
    /// 진형 선택 버튼을 뗐을때 정보 숨기기
    /// </summary>
    /// <param name="data"></param>
    void EH_btn_ReleaseFormationInfo(object data)
    {
        // Hides only the help panel that matches the released button's stored formation.
        if (null == m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnRelease))
            return;

        string strIndex = "_newraid";

        e_TeamFormation eIndex = (e_TeamFormation)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnRelease);

        m_CUI.ActiveUI(m_CUI.SbString("formation_help_", (byte)eIndex, strIndex), false);
    }

    /// <summary>
    /// 선택한 진형을 화면에 갱신
    /// </summary>
    void DisplaySelectTeamFormation()
    {
        string strIndex = "_newraid";

        // 진형 위치로 팀 슬롯 이동
        for (byte i = 0; i < 5; ++i)
            m_CUI.AddMovingUI(m_CUI.SbString("team_slot", i, strIndex), 0f, 0.1f, CUI.E_MOVING_UI_POSITION.E_TARGET,
                m_CUI.GetLocalPosition(m_CUI.SbString("pos_", (byte)m_pTeamInfo.eTeamFormation, '_', i + 1, strIndex)));

        // Exactly one of the three selection highlights is active: 01 for basic, 02 for battle, 03
        // for defense.
        m_CUI.ActiveUI(m_CUI.SbString("formation_set_select01", strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.basic);
        m_CUI.ActiveUI(m_CUI.SbString("formation_set_select02", strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.battle);
        m_CUI.ActiveUI(m_CUI.SbString("formation_set_select03", strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.defense);

        // Runs after the formation changes because a changed formation alone can enable saving.
        checkSaveBtn();

        ResetDisplay();
    }

    /// <summary>
    /// 팀, 진형 정보 리셋하기
    /// </summary>
    public void ResetDisplay()
    {
        string strIndex = "_newraid";

        // Redraws slots, loads models, refreshes team power and rebuilds the character list.
        NewRaidCharacterDisp();
    }

    public override bool Escape()
    {
        return false;
    }

    #region Update

    void Update()
    {
        // Touch removal runs before rotation, so a unit removed this frame is no longer in
        // m_DicUnit when rotation looks it up.
        EventTouchScreen();
        UpdateCharacterRotate();
    }

    /// <summary>
    /// 터치스크린 클릭 이벤트
    /// </summary>
    private void EventTouchScreen()
    {
        bool bFind = false;
        byte bSlot = 0;
        int iCharacterIndex = 0;

        // Only a completed screen click is handled; the slot is taken from the name of the object
        // hit by a ray from the touch position.
        if (CSingleton<CInput>.Instance.GetTouchClick(CInput.e_Touch.screen) == true)
        {
            Vector3 v3Pos = CSingleton<CInput>.Instance.GetTouchMovePosition(CInput.e_Touch.screen);
            RaycastHit sHit;
            Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(v3Pos), out sHit);

            if (null != sHit.transform)
            {
                // Names are matched with Contains in order 0 to 4, and the first match sets the
                // slot.
                if (sHit.transform.name.Contains("character_rotate_set0"))
                {
                    bFind = true;
                    bSlot = 0;
                }
                else if (sHit.transform.name.Contains("character_rotate_set1"))
                {
                    bFind = true;
                    bSlot = 1;
                }
                else if (sHit.transform.name.Contains("character_rotate_set2"))
                {
                    bFind = true;
                    bSlot = 2;
                }
                else if (sHit.transform.name.Contains("character_rotate_set3"))
                {
                    bFind = true;
                    bSlot = 3;
                }
                else if (sHit.transform.name.Contains("character_rotate_set4"))
                {
                    bFind = true;
                    bSlot = 4;
                }
            }

            if (bFind)
            {
                // Removes whichever character is in the touched slot.
                iCharacterIndex = m_pTeamInfo.GetCharacterIndex(bSlot);
                RemoveNewRaidMemver(iCharacterIndex);
            }
        }
    }

    /// <summary>
    /// 本토벌 대원 제거 하기
    /// </summary>
    /// <param name="iCharacterIndex"></param>
    private void RemoveNewRaidMemver(int iCharacterIndex)
    {
        // Removal needs a loaded unit for this character; if the model is not in m_DicUnit, the
        // team is left unchanged.
        if (m_DicUnit.ContainsKey(iCharacterIndex) == false)
            return;

        CVisualManager pVisual = CSingleton<CVisualManager>.Instance;

        // Detaches the model from the popup and marks its visual unused before dropping it from
        // the dictionary, so the visual manager gets it back.
        m_DicUnit[iCharacterIndex].pVisual.pTransform.parent = null;
        pVisual.SetUseVisual(m_DicUnit[iCharacterIndex].pVisual.sVisualIndex, false);
        m_DicUnit.Remove(iCharacterIndex);

        m_pTeamInfo.RemoveTeamCharacter(iCharacterIndex);

        // The save button state is recomputed because the team now differs from the stored one.
        checkSaveBtn();
        NewRaidCharacterDisp();
    }
    #endregion

    /// <summary>
    /// 本토벌 캐릭터 리스트 보여주기
    /// </summary>
    private void NewRaidCharacterDisp()
    {
        // A slot is shown only when CheckTeamSlot reports it filled.
        bool bCheck = true;

        string strIndex = "_newraid";

        // Stops when the popup is gone, since this can run from handlers after it closes.
        if (m_CUI.GetUI(m_CUI.SbString("demong_newraid_setting_set(Clone)", strIndex)) == null)
            return;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CUserInfo pMine = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Counts the models that still need loading, so first-time loads are staggered by 0.15 s
        // each: 0, 0.15, 0.3 and so on.
        int iCount = 0; // 로딩 딜레이 계산용

        for (byte i = 0; i < 5; ++i)
        {
            bool bActive = (m_pTeamInfo.CheckTeamSlot(i) == bCheck);
            m_CUI.ActiveUI(m_CUI.SbString("character_set", i, strIndex), bActive);

            if (bActive)
            {
                int iCharIndex = m_pTeamInfo.GetCharacterIndex(i);
                stCharacterInfo sChar = pCharacterControl.GetCharacterInfo(iCharIndex);

                m_CUI.EditUISprite(m_CUI.SbString("sprite_hero_job_", i, strIndex), m_CUI.SbString("job_mark0", (byte)sChar.eTankDeal));

                // Models already in m_DicUnit are reused; only missing ones are loaded.
                if (!m_DicUnit.ContainsKey(sChar.iIndex))
                {
                    // Only the first display pass staggers loads through the coroutine; later
                    // passes, such as after adding a member, load synchronously.
                    if (!m_bLoadCharacter)
                        StartCoroutine(LoadCharacter(iCount * 0.15f, m_CUI.SbString("character_set", i, strIndex), sChar.iIndex));
                    else
                        LoadCharacter(m_CUI.SbString("character_set", i, strIndex), sChar.iIndex);

                    iCount++;
                }

                // Owned characters show their own grade and skin name; unowned ones show grade 1
                // and the base code name.
                CCharacter pChar = pMine.GetCharacter(sChar.iIndex);
                if (null != (object)pChar)
                {
                    // 별
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_character_set_star_num", i, strIndex), m_CUI.InsertComma(pChar.btGrade.ToString()));

                    stSkin sSkin = pCharacterControl.GetSkinInfo(pChar.iCharacterIndex, pChar.iSkin);
                    m_CUI.EditUILabelText(m_CUI.SbString("team_cha_", i, strIndex), sSkin.iNameCode);
                }
                else
                {
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_character_set_star_num", i, strIndex), "1");
                    m_CUI.EditUILabelText(m_CUI.SbString("team_cha_", i, strIndex), sChar.iCodeName);
                }
            }
        }

        // Set after the first full pass so later refreshes skip the delayed loading path.
        m_bLoadCharacter = true;

        // 팀 전투력 갱신
        cTeamInfo pTeam = pMine.GetTeam(e_TeamType.guild_newraid);
        // Backs up the stored team, puts the working team in its place, and recomputes stats for
        // guild_newraid so the power reflects unsaved edits; the stored team is then restored from
        // the backup.
        m_pTempTeamInfo.Copy(pTeam);
        pTeam.Copy(m_pTeamInfo);

        pMine.ResetStatsPoint(false, false, e_TeamType.guild_newraid);
        pTeam.Copy(m_pTempTeamInfo);

        // Power is shown in alphabet-abbreviated form, and its color comes from GetMasteryColor of
        // that same string.
        string strPower = m_CUI.InsertAlphabet(m_pTeamInfo.CalcTeamPower(pMine).ToString(), 0);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_team_power_num", strIndex), strPower);
        m_CUI.SetColor(m_CUI.SbString("txt_team_power_num", strIndex), pAdvanceControl.GetMasteryColor(strPower));
        // Runs a further stats reset with (true, true) after the power is read.
        pMine.ResetStatsPoint(true, true);

        // 캐릭터 선택 목록 갱신 및 스크롤뷰 위치 정상 복귀 시키기
        StartCoroutine(InitScroll(0.0f));
    }

    /// <summary>
    /// 캐릭터 프리팹 로드
    /// </summary>
    /// <param name="fDelay"></param>
    /// <param name="_CharacterIndex"></param>
    /// <returns></returns>
    public IEnumerator LoadCharacter(float fDelay, string strParent, int _CharacterIndex)
    {
        // Delays one model load so the loads queued by NewRaidCharacterDisp are spread over time.
        yield return new WaitForSeconds(fDelay);
        LoadCharacter(strParent, _CharacterIndex);
    }

    /// <summary>
    /// Builds the 3D unit for one character, parents it under the given slot object and records it
    /// in m_DicUnit.
    /// </summary>
    private void LoadCharacter(string strParent, int _CharacterIndex)
    {
        string strIndex = "_newraid";
        // 팝업 활성 여부 체크
        if (m_CUI.GetUI(m_CUI.SbString("demong_newraid_setting_set(Clone)", strIndex)) == null)
            return;

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(_CharacterIndex);
        stCharacterInfo sInfo = pCharacterControl.GetCharacterInfo(_CharacterIndex);

        // Uses the owned character's skin model, or the skin keyed 0 when the character is not
        // owned.
        CUnit pHolder = CGlobalUI.MakeUserUnit(m_CUI,
                CSingleton<CClient>.Instance.pUser,
                Vector3.zero,
                sInfo.dicSkin[null != pChar ? pChar.iSkin : 0].strModel,
                sInfo.iIndex,
                110f);

        // Indexed assignment, so a second load for the same character replaces the dictionary
        // entry.
        m_DicUnit[sInfo.iIndex] = pHolder;
        pHolder.pVisual.pTransform.parent = m_CUI.GetUI(strParent).transform;
        // Scale is 110 times the character's own fScale, so a character with fScale 1.2 becomes
        // 132.
        m_CUI.SetLocalScale(pHolder.pVisual.pGameObject.name, 110f * sInfo.fScale, pHolder.pVisual.pGameObject);
        // The shared CDefine.v3Temp vector sets local position (0, 0, -100) under the slot.
        CDefine.v3Temp.x = CDefine.v3Temp.y = 0; CDefine.v3Temp.z = -100;
        pHolder.pVisual.pTransform.localPosition = CDefine.v3Temp;

        m_CUI.RestoreShader(pHolder.pVisual);

        m_CUI.EH_btn_popup_empty_cha();
    }

    /// <summary>
    /// 캐릭터 선택 목록을 구성하고 스크롤뷰를 위치 정상 복귀 시키기
    /// </summary>
    /// <param name="fDelay"></param>
    /// <returns></returns>
    private IEnumerator InitScroll(float fDelay)
    {
        // Waits before building the list; NewRaidCharacterDisp passes 0.
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_newraid";

        // Stops if the grid object is not present in the popup.
        if (null == m_CUI.GetUI(m_CUI.SbString("select_newraid_cha_grid", strIndex)))
            yield break;

        GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_newraid_element");
        GameObject newColume = null;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        m_iZoneCount = pCharacterControl.GetCharacterCount();

        // Lists all active characters, owned or not, sorted by CChildCharacterUI.SortByOrder.
        System.Collections.Generic.List<stCharacterInfo> lstCharacterInfo = new System.Collections.Generic.List<stCharacterInfo>();
        lstCharacterInfo.AddRange(pCharacterControl.dicActiveCharacter.Values);
        lstCharacterInfo.Sort(CChildCharacterUI.SortByOrder);

        int iTotalCount = 0;
        int iRecordCount = 0;
        int iColumnCount = 0;

        // Lays the characters out four per row: every fourth item starts a new row record
        // (counting from 1), and the item goes into cha_slot{column-1}{row}. For example the sixth
        // item (i = 5) lands in cha_slot1, row 2.
        for (int i = 0; i < lstCharacterInfo.Count; ++i)
        {
            if (iTotalCount % 4 == 0)
            {
                iRecordCount++;
                iColumnCount = 0;

                // Row prefabs are created only once per row number, so a rebuild reuses existing
                // rows.
                if (null == m_CUI.GetUI(m_CUI.SbString("demong_newraid_cha_slot(Clone)", iRecordCount, strIndex)))
                {
                    GameObject goColume = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_newraid_cha_slot"));
                    m_CUI.AddDynamicUI(goColume.transform, m_CUI.SbString("select_newraid_cha_grid", strIndex), m_CUI.SbString(iRecordCount, strIndex));
                }
            }

            iTotalCount++;
            iColumnCount++;

            stCharacterInfo pCharInfo = lstCharacterInfo[i];
            int iTemp = pCharInfo.iIndex;

            // Element clones are named by character index alone and created only once per
            // character.
            if (null == m_CUI.GetUI(m_CUI.SbString("demong_newraid_element(Clone)", iTemp)))
            {
                newColume = Instantiate(go) as GameObject;
                m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("cha_slot", iColumnCount - 1, iRecordCount, strIndex), iTemp.ToString());
            }

            CCharacter pChar = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iTemp);
            // Owned characters show in full color with grade, mastery color and rank, and a
            // selected marker when they are in the working team; unowned ones are gray with grade
            // 1 and no mastery.
            if (null != pChar)
            {
                // 캐릭터 흑백 풀어주기
                m_CUI.SetColor(m_CUI.SbString("icon_character", iTemp), Color.white);

                // 선택됨
                m_CUI.ActiveUI(m_CUI.SbString("icon_selected", iTemp), m_pTeamInfo.CheckTeam(iTemp));

                // 별
                m_CUI.EditUILabelText(m_CUI.SbString("txt_character_star_num", iTemp), m_CUI.InsertComma(pChar.btGrade.ToString()));

                // 숙련도
                m_CUI.SetColor(m_CUI.SbString("icon_mastery", iTemp), pAdvanceControl.GetMasteryColor(pChar.btMastery));
                // The mastery number is shown only when the master rank is above 0, formatted as
                // "+rank".
                m_CUI.ActiveUI(m_CUI.SbString("txt_character_mastery_num", iTemp), 0 < pChar.btMasterRank);
                m_CUI.SetColor(m_CUI.SbString("txt_character_mastery_num", iTemp), pAdvanceControl.GetMasteryColor(pChar.btMastery));
                m_CUI.EditUILabelText(m_CUI.SbString("txt_character_mastery_num", iTemp), m_CUI.SbString('+', pChar.btMasterRank));

                // 아이콘
                m_CUI.EditUISprite(m_CUI.SbString("icon_character", iTemp), pChar.sSkin.strIcon);
            }
            else
            {
                // 캐릭터 흑백 처리
                m_CUI.SetColor(m_CUI.SbString("icon_character", iTemp), Color.gray);

                // 선택됨
                m_CUI.ActiveUI(m_CUI.SbString("icon_selected", iTemp), false);

                // 별
                m_CUI.EditUILabelText(m_CUI.SbString("txt_character_star_num", iTemp), "1");

                // 숙련도
                m_CUI.ActiveUI(m_CUI.SbString("icon_mastery", iTemp), false);
                m_CUI.ActiveUI(m_CUI.SbString("txt_character_mastery_num", iTemp), false);

                // 아이콘
                m_CUI.EditUISprite(m_CUI.SbString("icon_character", iTemp), pCharInfo.strIcon);
            }
            // Every element, owned or not, routes clicks to SetNewRaidCharacter with its character
            // index; ownership is checked there.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character", iTemp), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character", iTemp), "SetNewRaidCharacter", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_Character", iTemp), iTemp, UIButtonMessage.Trigger.OnClick);
        }

        // After the grid has been filled, forces the scroll view back inside its bounds and
        // repositions the grid at once.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_newraid_cha_Panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_newraid_cha_grid", strIndex), true);
    }

    /// <summary>
    /// 本토벌 캐릭터 선택하기
    /// </summary>
    /// <param name="data"></param>
    void SetNewRaidCharacter(object data)
    {
        // Ignores clicks on objects with no stored character index.
        if (null == m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick))
            return;

        // 캐릭터 인덱스
        int iCharacterIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // 보유 중인 캐릭터 인지 내 캐릭터에서 확인하기
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex) == false)
            return;

        // 이미 팀에 배치된 캐릭터일 경우 팀 편성에서 제거
        if (m_pTeamInfo.CheckTeam(iCharacterIndex))
        {
            // Clicking a character already in the team acts as a toggle and removes it.
            RemoveNewRaidMemver(iCharacterIndex);
            return;
        }

        // 빈자리에 위치 시키기
        for (byte bTemp = 0; bTemp < 5; ++bTemp)
        {
            if (m_pTeamInfo.CheckTeamSlot(bTemp))
                continue;

            m_pTeamInfo.AddTeamCharacter(new cTeamCharacter(bTemp, iCharacterIndex, 0));
            break;
        }

        checkSaveBtn();
        NewRaidCharacterDisp();
    }

    /// <summary>
    /// 저장버튼 갱신처리
    /// </summary>
    private void checkSaveBtn()
    {
        // Save is disabled when all five slots return character index 99, or when the working team
        // equals the stored team with the same formation.
        string strIndex = "_newraid";

        int iCnt = 0;
        for (byte bTemp = 0; bTemp < 5; bTemp++)
        {
            if (m_pTeamInfo.GetCharacterIndex(bTemp) == 99)
                iCnt++;
        }

        CUserInfo pMine = CSingleton<CClient>.Instance.pUser.pUserInfo;

        cTeamInfo pTeam = pMine.GetTeam(e_TeamType.guild_newraid);

        // && binds tighter than ||, so the equality and formation checks form one condition
        // alongside the count of 5.
        if (iCnt == 5 || pTeam.Equal(m_pTeamInfo) == true && pTeam.eTeamFormation == m_pTeamInfo.eTeamFormation)
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_save_newraid", strIndex), false);
        else
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_save_newraid", strIndex), true);
    }

    /// <summary>
    /// 本토벌 팀구성 저장하기
    /// </summary>
    void EH_btn_newraid_Team_Save()
    {
        string strIndex = "_newraid";

        CUserInfo pMine = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Copies the working team into the user's stored team, which is what the save file then
        // writes.
        cTeamInfo pTeam = pMine.GetTeam(e_TeamType.guild_newraid);

        pTeam.Copy(m_pTeamInfo);

        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_newraid_team_save", strIndex), false);

        // Saving the file follows the copy so the saved data holds the new team.
        CSingleton<CFileControl>.Instance.SaveFile();
       
        // After the copy, checkSaveBtn compares against the just-saved team.
        checkSaveBtn();
        NewRaidCharacterDisp();
    }

    /// <summary>
    /// 팀 캐릭터 확대, 회전
    /// </summary>
    private void UpdateCharacterRotate()
    {
        // Drag rotation is handled only while the screen can take input.
        if (CSingleton<CInput>.Instance.IsCanScreen())
        {
            Vector2 v2StartPos = CSingleton<CInput>.Instance.GetStartPosition();

            // The drag target is found once per new drag start position; while the start stays the
            // same, the flags from that raycast keep applying.
            if (m_v2DragCharacter != v2StartPos)
            {
                RaycastHit sHit;
                Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(
                    new Vector3(v2StartPos.x, v2StartPos.y)), out sHit);

                // Drag면서 팀원에 해당하는지 처리
                m_bDragCharacter = 0 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(0) &&
                    null != sHit.transform && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(0)) &&
                    sHit.transform.name.Contains("character_rotate_set0");
                // Each slot's check also needs more units loaded than the slot number; for
                // example, slot 3 can only be dragged when m_DicUnit holds at least four units.
                m_bDragCharacter1 = 1 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(1) &&
                    null != sHit.transform && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(1)) &&
                    sHit.transform.name.Contains("character_rotate_set1");
                m_bDragCharacter2 = 2 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(2) &&
                    null != sHit.transform && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(2)) &&
                    sHit.transform.name.Contains("character_rotate_set2");
                m_bDragCharacter3 = 3 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(3) &&
                    null != sHit.transform && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(3)) &&
                    sHit.transform.name.Contains("character_rotate_set3");
                m_bDragCharacter4 = 4 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(4) &&
                    null != sHit.transform && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(4)) &&
                    sHit.transform.name.Contains("character_rotate_set4");
            }

            // Horizontal mouse movement is added only to the slots flagged for the current drag.
            if (m_bDragCharacter)
            {
                xBack += Input.GetAxis("Mouse X") * speed.x;
            }

            if (m_bDragCharacter1)
            {
                xBack1 += Input.GetAxis("Mouse X") * speed.x;
            }

            if (m_bDragCharacter2)
            {
                xBack2 += Input.GetAxis("Mouse X") * speed.x;
            }

            if (m_bDragCharacter3)
            {
                xBack3 += Input.GetAxis("Mouse X") * speed.x;
            }

            if (m_bDragCharacter4)
            {
                xBack4 += Input.GetAxis("Mouse X") * speed.x;
            }

            // Recorded so the same drag start does not raycast again next frame.
            m_v2DragCharacter = v2StartPos;
        }

        // Controller axes and arrow keys change all five slot values equally, whether or not a
        // drag is active.
        xBack += Input.GetAxis("3rd axis") * speed.x;
        xBack1 += Input.GetAxis("3rd axis") * speed.x;
        xBack2 += Input.GetAxis("3rd axis") * speed.x;
        xBack3 += Input.GetAxis("3rd axis") * speed.x;
        xBack4 += Input.GetAxis("3rd axis") * speed.x;

        xBack += Input.GetAxis("4th axis") * speed.x;
        xBack1 += Input.GetAxis("4th axis") * speed.x;
        xBack2 += Input.GetAxis("4th axis") * speed.x;
        xBack3 += Input.GetAxis("4th axis") * speed.x;
        xBack4 += Input.GetAxis("4th axis") * speed.x;

        // Right arrow takes priority; each held frame adds or subtracts 0.1 times speed.x.
        if (Input.GetKey(KeyCode.RightArrow))
        {
            xBack += speed.x * 0.1f;
            xBack1 += speed.x * 0.1f;
            xBack2 += speed.x * 0.1f;
            xBack3 += speed.x * 0.1f;
            xBack4 += speed.x * 0.1f;
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            xBack -= speed.x * 0.1f;
            xBack1 -= speed.x * 0.1f;
            xBack2 -= speed.x * 0.1f;
            xBack3 -= speed.x * 0.1f;
            xBack4 -= speed.x * 0.1f;
        }

        // Each slot is rotated by its accumulated value every frame, so a nonzero value keeps the
        // model turning; the same loaded-count guard as the drag checks applies.
        if (0 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(0) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(0)))
        {
            m_DicUnit[m_pTeamInfo.GetCharacterIndex(0)].pAnimatorController.gameObject.transform.Rotate(Vector3.up, -xBack);
        }

        if (1 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(1) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(1)))
        {
            m_DicUnit[m_pTeamInfo.GetCharacterIndex(1)].pAnimatorController.gameObject.transform.Rotate(Vector3.up, -xBack1);
        }

        if (2 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(2) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(2)))
        {
            m_DicUnit[m_pTeamInfo.GetCharacterIndex(2)].pAnimatorController.gameObject.transform.Rotate(Vector3.up, -xBack2);
        }

        if (3 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(3) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(3)))
        {
            m_DicUnit[m_pTeamInfo.GetCharacterIndex(3)].pAnimatorController.gameObject.transform.Rotate(Vector3.up, -xBack3);
        }

        if (4 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(4) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(4)))
        {
            m_DicUnit[m_pTeamInfo.GetCharacterIndex(4)].pAnimatorController.gameObject.transform.Rotate(Vector3.up, -xBack4);
        }
    }
    #endregion
}
