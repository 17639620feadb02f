/*
 * Drives a popup where the player edits the five-slot guild co-op team. The player picks a
 * formation, fills slots from a scrolling grid of characters, sees a 3D model per filled slot that
 * can be spun by dragging, and saves the edit back to the user's stored team. Start builds or
 * reuses the popup, wires its buttons, drops characters the user no longer owns from the stored
 * team, and copies that team into m_pTeamInfo, which every later edit changes. PvpCharacterDisp is
 * the common redraw: character toggles, removals, formation presses and the save response all end
 * in it, and it loads missing models, recomputes team power and rebuilds the grid through
 * InitScroll. Update polls touch input each frame to remove a tapped slot's character and to
 * rotate the models, which are kept in m_DicUnit keyed by character index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CChildGuildCoopFormationUI : CChildUI
{
    /// <summary>
    /// Per-slot drag flags for slots 0 to 4. Each is set when a new touch starts on that slot's
    /// rotate area, and it stays set until the next touch start is seen.
    /// </summary>
    private bool m_bDragCharacter;
    private bool m_bDragCharacter1;
    private bool m_bDragCharacter2;
    private bool m_bDragCharacter3;
    private bool m_bDragCharacter4;
    /// <summary>
    /// Per-slot spin speeds for slots 0 to 4, applied as a rotation about the up axis each frame.
    /// UpdateCharacterRotate adds input to them and divides them by 1.2 every frame.
    /// </summary>
    private float xBack;
    private float xBack1;
    private float xBack2;
    private float xBack3;
    private float xBack4;
    /// <summary>
    /// Loaded 3D units keyed by character index, not by slot. A character's model is created once
    /// and reused while it stays in the team.
    /// </summary>
    private Dictionary<int, CUnit> m_DicUnit = new Dictionary<int, CUnit>();
    /// <summary>
    /// False until the first PvpCharacterDisp pass finishes. While false, missing models load
    /// through staggered coroutines; afterwards they load at once.
    /// </summary>
    private bool m_bLoadCharacter;
    /// <summary>
    /// The team being edited. Changes here reach the stored guild co-op team only through
    /// EH_btn_SaveTeam.
    /// </summary>
    private cTeamInfo m_pTeamInfo = new cTeamInfo();
    /// <summary>
    /// Scratch copy that holds the stored team while PvpCharacterDisp swaps the edited team in to
    /// recompute stats.
    /// </summary>
    private cTeamInfo m_pTempTeamInfo = new cTeamInfo();
    /// <summary>
    /// Only the x component is read, as the gain for all spin input.
    /// </summary>
    private Vector2 speed = new Vector2(1f, 1f);
    /// <summary>
    /// Last touch start position seen. A different start position marks a new touch and triggers a
    /// fresh hit test.
    /// </summary>
    private Vector2 m_v2DragCharacter = Vector2.zero;

    private void Awake()
    {
    }

    /// <summary>
    /// Moves the five slot widgets to the positions of the current formation, updates the formation
    /// select markers, then redraws. Slot i goes to pos_{formation}_{i+1}, so if the formation's
    /// byte value is 2, slot 2 uses pos_2_3_pvp.
    /// </summary>
    private void DisplaySelectTeamFormation()
    {
        string strIndex = "_pvp";
        for (byte i = 0; i < 5; i++)
        {
            base.m_CUI.AddMovingUI($"team_slot{i}{strIndex}", 0f, 0.1f, CUI.E_MOVING_UI_POSITION.E_TARGET, base.m_CUI.GetLocalPosition($"pos_{(byte) this.m_pTeamInfo.eTeamFormation}_{i + 1}{strIndex}", false));
        }
        // Each select marker is shown only when its formation is the current one.
        base.m_CUI.ActiveUI($"formation_set_select01{strIndex}", this.m_pTeamInfo.eTeamFormation == e_TeamFormation.basic, false);
        base.m_CUI.ActiveUI($"formation_set_select02{strIndex}", this.m_pTeamInfo.eTeamFormation == e_TeamFormation.battle, false);
        base.m_CUI.ActiveUI($"formation_set_select03{strIndex}", this.m_pTeamInfo.eTeamFormation == e_TeamFormation.defense, false);
        this.ResetDisplay();
    }

    /// <summary>
    /// Pressing a formation button both selects that formation for the edited team and opens its
    /// help panel, which stays up until the release handler hides it. The button's data, set in
    /// Start, is the formation enum value; a button with no data is ignored.
    /// </summary>
    private void EH_btn_PressFormationInfo(object data)
    {
        if (base.m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnPress) == null)
        {
            return;
        }
        e_TeamFormation teamFormation = (e_TeamFormation) base.m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnPress);
        this.m_pTeamInfo.eTeamFormation = teamFormation;
        this.DisplaySelectTeamFormation();
        string strIndex = "_pvp";
        base.m_CUI.ActiveUI($"formation_help_{(byte) teamFormation}{strIndex}", true, false);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CSkillControl pSkillControl = (CSkillControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // Stays 0 when no matching character is in the team, and then every help value below is
        // the formation's plain fValue.
        float fSkillPower = 0f;
        foreach (byte key in this.m_pTeamInfo.dicTeamCharacter.Keys)
        {
            CCharacter character = pUserInfo.GetCharacter(this.m_pTeamInfo.dicTeamCharacter[key].iCharacterIndex, 0);
            if (character == null)
            {
                continue;
            }
            // A boost is found only when the team holds the character matched to the chosen
            // formation. The first match found sets fSkillPower and ends the scan.
            if ((((this.m_pTeamInfo.eTeamFormation == e_TeamFormation.basic) && (character.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez)) || ((this.m_pTeamInfo.eTeamFormation == e_TeamFormation.defense) && (character.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid))) || ((this.m_pTeamInfo.eTeamFormation == e_TeamFormation.battle) && (character.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene)))
            {
                fSkillPower = character.GetSkillPowerAtSlot(0x15);
                break;
            }
        }
        for (byte i = 0; i < 5; i++)
        {
            cFormation formation = pAdvanceControl.GetFormation(teamFormation, i);
            if (formation != null)
            {
                float fValue = formation.fValue;
                // The boost adds one of the passive's three values, chosen by btCharCoreSlot and
                // scaled by the skill power; any other slot number adds nothing. For example,
                // fValue 10, fIncreaseValue 0.5, slot 1 and skill power 4 give 10 + 0.5 × 4 = 12.
                if (fSkillPower > 0f)
                {
                    stSkillPassive passive = pSkillControl.GetSkillPassive(formation.iCharCoreSkillIndex);
                    switch (formation.btCharCoreSlot)
                    {
                        case 0:
                            fValue += passive.fBaseValue * fSkillPower;
                            break;

                        case 1:
                            fValue += passive.fIncreaseValue * fSkillPower;
                            break;

                        case 2:
                            fValue += passive.fIncreaseValueMastery * fSkillPower;
                            break;
                    }
                }
                string strHelp = pLangControl.GetText(formation.iCodeName);
                // The value is rounded to two decimals and comma-grouped before it replaces the
                // [value1] placeholder.
                strHelp = strHelp.Replace("[value1]", base.m_CUI.InsertComma(CDefine.ToHalfAdjust((double) fValue, 2).ToString()));
                // Only the text before the first "->" is kept, so any part of the template after
                // that marker is dropped.
                if (strHelp.Contains("->"))
                {
                    strHelp = strHelp.Substring(0, strHelp.IndexOf("->"));
                }
                base.m_CUI.EditUILabelText($"txt_formation_help_set_{(byte) teamFormation}_{i}{strIndex}", strHelp);
            }
        }
    }

    /// <summary>
    /// Hides the help panel that the press handler opened for the same formation.
    /// </summary>
    private void EH_btn_ReleaseFormationInfo(object data)
    {
        if (base.m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnRelease) == null)
        {
            return;
        }
        e_TeamFormation teamFormation = (e_TeamFormation) base.m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnRelease);
        string strIndex = "_pvp";
        base.m_CUI.ActiveUI($"formation_help_{(byte) teamFormation}{strIndex}", false, false);
    }

    /// <summary>
    /// Copies the edited team into the stored guild co-op team and recomputes stats for that team.
    /// It then shows an empty popup, which ResponseSaveTeam closes after a random 0.1 to 0.2 second
    /// delay.
    /// </summary>
    public void EH_btn_SaveTeam(object data)
    {
        CUserControl pUserControl = (CUserControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cTeamInfo team = pUserInfo.GetTeam(e_TeamType.guild_coop, false);
        team.Copy(this.m_pTeamInfo);
        pUserInfo.ResetStatsPoint(false, false, e_TeamType.guild_coop, false, false);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, base.m_CUI);
        base.StartCoroutine(this.ResponseSaveTeam(UnityEngine.Random.Range(0.1f, 0.2f)));
    }

    /// <summary>
    /// Builds or refreshes the character picker grid after fDelay seconds, four characters per row,
    /// over all active characters sorted with CChildCharacterUI.SortByOrder. It stops if the grid
    /// is gone, as when the popup closed during the delay.
    /// </summary>
    private System.Collections.IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        string strIndex = "_pvp";
        if (base.m_CUI.GetUI(base.m_CUI.SbString(new object[] { "select_pvp_cha_grid", strIndex })) == null)
        {
            yield break;
        }
        GameObject go = (GameObject) ResourceSwitcher.Load("Prefabs/demong_ui/demong_pvp_element");
        GameObject newColume = null;
        CAdvanceControl pAdvanceControl = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        List<stCharacterInfo> lstCharacterInfo = new List<stCharacterInfo>();
        lstCharacterInfo.AddRange(pCharacterControl.dicActiveCharacter.Values);
        lstCharacterInfo.Sort(new Comparison<stCharacterInfo>(global::CChildCharacterUI.SortByOrder));
        int iTotalCount = 0;
        int iRecordCount = 0;
        int iColumCount = 0;
        for (int i = 0; i < lstCharacterInfo.Count; i++)
        {
            // A new row starts every fourth character. With 9 characters, rows 1 and 2 hold four
            // each, and the ninth goes to row 3 at column 1, so it is placed under cha_slot with
            // column 0 and row 3.
            if ((iTotalCount % 4) == 0)
            {
                iRecordCount++;
                iColumCount = 0;
                // Row and element objects are looked up by name first, so a refresh reuses objects
                // built on an earlier pass instead of adding them again.
                if (base.m_CUI.GetUI(base.m_CUI.SbString(new object[] { "demong_pvp_cha_slot(Clone)", iRecordCount, strIndex })) == null)
                {
                    GameObject pUIPrefab = (GameObject) UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_pvp_cha_slot"));
                    base.m_CUI.AddDynamicUI(pUIPrefab.transform, base.m_CUI.SbString(new object[] { "select_pvp_cha_grid", strIndex }), base.m_CUI.SbString(new object[] { iRecordCount, strIndex }));
                }
            }
            iTotalCount++;
            iColumCount++;
            stCharacterInfo pCharacterInfo = lstCharacterInfo[i];
            int iIndex = pCharacterInfo.iIndex;
            if (base.m_CUI.GetUI(base.m_CUI.SbString(new object[] { "demong_pvp_element(Clone)", iIndex })) == null)
            {
                newColume = UnityEngine.Object.Instantiate<GameObject>(go);
                base.m_CUI.AddDynamicUI(newColume.transform, base.m_CUI.SbString(new object[] { "cha_slot", iColumCount - 1, iRecordCount, strIndex }), iIndex.ToString());
            }
            CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iIndex, 0);
            // An owned character shows its real grade, mastery color and skin icon, plus a
            // selected mark if it is in the edited team. An unowned one is grayed, with grade 1
            // and the base icon.
            if (character != null)
            {
                base.m_CUI.SetColor(base.m_CUI.SbString(new object[] { "icon_character", iIndex }), Color.white, false);
                base.m_CUI.ActiveUI(base.m_CUI.SbString(new object[] { "icon_selected", iIndex }), this.m_pTeamInfo.CheckTeam(iIndex), false);
                base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "txt_character_star_num", iIndex }), base.m_CUI.InsertComma(character.btGrade.ToString()));
                base.m_CUI.SetColor(base.m_CUI.SbString(new object[] { "icon_mastery", iIndex }), pAdvanceControl.GetMasteryColor(character.btMastery), false);
                // The mastery number is shown only when the master rank is above 0.
                base.m_CUI.ActiveUI(base.m_CUI.SbString(new object[] { "txt_character_mastery_num", iIndex }), character.btMasterRank > 0, false);
                base.m_CUI.SetColor(base.m_CUI.SbString(new object[] { "txt_character_mastery_num", iIndex }), pAdvanceControl.GetMasteryColor(character.btMastery), false);
                base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "txt_character_mastery_num", iIndex }), base.m_CUI.SbString(new object[] { "+", character.btMasterRank }));
                base.m_CUI.EditUISprite(base.m_CUI.SbString(new object[] { "icon_character", iIndex }), character.sSkin.strIcon, null);
            }
            else
            {
                base.m_CUI.SetColor(base.m_CUI.SbString(new object[] { "icon_character", iIndex }), Color.gray, false);
                base.m_CUI.ActiveUI(base.m_CUI.SbString(new object[] { "icon_selected", iIndex }), false, false);
                base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "txt_character_star_num", iIndex }), "1");
                base.m_CUI.ActiveUI(base.m_CUI.SbString(new object[] { "icon_mastery", iIndex }), false, false);
                base.m_CUI.ActiveUI(base.m_CUI.SbString(new object[] { "txt_character_mastery_num", iIndex }), false, false);
                base.m_CUI.EditUISprite(base.m_CUI.SbString(new object[] { "icon_character", iIndex }), pCharacterInfo.strIcon, null);
            }
            // Every element's button calls SetPvpCharacter with the character index as its data,
            // whether the character is owned or not; SetPvpCharacter then ignores unowned ones.
            base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(new object[] { "Btt_Character", iIndex }), this, UIButtonMessage.Trigger.OnClick);
            base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(new object[] { "Btt_Character", iIndex }), "SetPvpCharacter", UIButtonMessage.Trigger.OnClick);
            base.m_CUI.SetUIData(base.m_CUI.SbString(new object[] { "Btt_Character", iIndex }), iIndex, UIButtonMessage.Trigger.OnClick);
        }
        // After the elements are added, the scroll view is clamped to its bounds and the grid is
        // repositioned so new rows are laid out.
        base.m_CUI.StartCoroutine(base.m_CUI.UIScrollViewRestrictWithinBoundsForce(base.m_CUI.SbString(new object[] { "select_pvp_cha_Panel", strIndex }), 0f));
        base.m_CUI.SetUIGridRepositionNow(base.m_CUI.SbString(new object[] { "select_pvp_cha_grid", strIndex }), true);
    }

    /// <summary>
    /// Waits fDelay seconds and then loads the model, which lets PvpCharacterDisp spread the first
    /// model loads out over time.
    /// </summary>
    public System.Collections.IEnumerator LoadCharacter(float fDelay, string strParent, int _CharacterIndex)
    {
        yield return new WaitForSeconds(fDelay);
        this.LoadCharacter(strParent, _CharacterIndex);
    }

    /// <summary>
    /// Creates the character's 3D unit with its current skin model, records it in m_DicUnit and
    /// parents it to the slot object named strParent. It returns early when the popup no longer
    /// exists, which covers a delayed load that fires after closing.
    /// </summary>
    private void LoadCharacter(string strParent, int _CharacterIndex)
    {
        string strIndex = "_pvp";
        if (base.m_CUI.GetUI(base.m_CUI.SbString(new object[] { "demong_guild_war_formation_set(Clone)" + strIndex })) == null)
        {
            return;
        }
        CCharacterControl pCharacterControl = (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(_CharacterIndex, 0);
        stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(_CharacterIndex);
        CUnit unit = CGlobalUI.MakeUserUnit(base.m_CUI, CSingleton<CClient>.Instance.pUser, Vector3.zero, characterInfo.dicSkin[character.iSkin].strModel, characterInfo.iIndex, 110f);
        // The entry is stored before the unit is placed, so a later PvpCharacterDisp sees the
        // character as loaded and does not start a second load.
        this.m_DicUnit[characterInfo.iIndex] = unit;
        unit.pVisual.pTransform.parent = base.m_CUI.GetUI(strParent).transform;
        // Scale is 110 times the character's own fScale, so a character with fScale 1.2 is set to
        // 132.
        base.m_CUI.SetLocalScale(unit.pVisual.pGameObject.name, (110f * characterInfo.fScale), unit.pVisual.pGameObject);
        // The model sits at the parent's origin, pushed to z -100.
        CDefine.v3Temp.x = 0f;
        CDefine.v3Temp.y = 0f;
        CDefine.v3Temp.z = -100f;
        unit.pVisual.pTransform.localPosition = CDefine.v3Temp;
        base.m_CUI.RestoreShader(unit.pVisual);
        base.m_CUI.EH_btn_popup_empty_cha();
    }

    /// <summary>
    /// Builds the popup once, or re-registers an existing one. It then wires the buttons, removes
    /// unowned characters from the stored team, loads that team and draws.
    /// </summary>
    private void Start()
    {
        string strIndex = "_pvp";
        if(base.m_CUI.GetUI("demong_guild_war_formation_set(Clone)" + strIndex) == null)
        {
            GameObject popupUI = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load($"Prefabs/demong_ui/demong_guild_war_formation_set"));
            this.m_CUI.AddDynamicUI(popupUI.transform, "Anchor", strIndex);
            this.m_CUI.AddPopupUI(popupUI.name, global::CChildUI.EChildID.guildCoopFormation);
        }
        else
        {
            this.m_CUI.SetPopupChildID("demong_guild_war_formation_set(Clone)" + strIndex, global::CChildUI.EChildID.guildCoopFormation);
        }

        // The close button calls RemovePopupUI on the shared UI object, not on this class; the ok
        // button saves.
        base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(new object[] { "Btt_close_PvP_setting_set", strIndex }), this.m_CUI, UIButtonMessage.Trigger.OnClick);
        base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(new object[] { "Btt_close_PvP_setting_set", strIndex }), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(new object[] { "Btt_ok", strIndex }), this, UIButtonMessage.Trigger.OnClick);
        base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(new object[] { "Btt_ok", strIndex }), "EH_btn_SaveTeam", UIButtonMessage.Trigger.OnClick);
        base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "txt_guild_war_formation_name", strIndex }), 32100800);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CItemControl pItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEmblem emblem = pItemControl.GetEmblem(pUserInfo.iEmblem);
        base.m_CUI.EditUISprite(base.m_CUI.SbString(new object[] { "image_PvP_emblem", strIndex }), emblem.strIcon, null);
        // Binds each formation button for press and release, with the formation value as data for
        // both triggers so the two handlers can read it back. The loop runs from basic up to value
        // 3 inclusive.
        for (e_TeamFormation eTeamFormation = e_TeamFormation.basic; (int) eTeamFormation <= 3; eTeamFormation += 1)
        {
            base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(new object[] { "formation_set", (byte) eTeamFormation, strIndex }), this, UIButtonMessage.Trigger.OnPress);
            base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(new object[] { "formation_set", (byte) eTeamFormation, strIndex }), "EH_btn_PressFormationInfo", UIButtonMessage.Trigger.OnPress);
            base.m_CUI.SetUIData(base.m_CUI.SbString(new object[] { "formation_set", (byte) eTeamFormation, strIndex }), eTeamFormation, UIButtonMessage.Trigger.OnPress);
            base.m_CUI.EditButtonLinkScript(base.m_CUI.SbString(new object[] { "formation_set", (byte) eTeamFormation, strIndex }), this, UIButtonMessage.Trigger.OnRelease);
            base.m_CUI.EditButtonLinkFunction(base.m_CUI.SbString(new object[] { "formation_set", (byte) eTeamFormation, strIndex }), "EH_btn_ReleaseFormationInfo", UIButtonMessage.Trigger.OnRelease);
            base.m_CUI.SetUIData(base.m_CUI.SbString(new object[] { "formation_set", (byte) eTeamFormation, strIndex }), eTeamFormation, UIButtonMessage.Trigger.OnRelease);
        }
        cTeamInfo team = pUserInfo.GetTeam(e_TeamType.guild_coop, false);
        // Slots whose character the user does not own are removed from the stored team itself,
        // before it is copied.
        for (byte i = 0; i < 5; i++)
        {
            if (team.dicTeamCharacter.ContainsKey(i))
            {
                CCharacter character = pUserInfo.GetCharacter(team.dicTeamCharacter[i].iCharacterIndex, 0);
                if (character == null)
                {
                    team.RemoveTeamSlot(i);
                }
            }
        }
        // An empty stored team gets a default of up to four owned characters in slots 0 to 3. It
        // is placed in the stored team, not just in the edited copy.
        if (team.CharacterCount() == 0)
        {
            if (pUserInfo.CheckCharacter(0)) team.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
            if (pUserInfo.CheckCharacter(3)) team.AddTeamCharacter(new cTeamCharacter(1, 3, 0));
            if (pUserInfo.CheckCharacter(1)) team.AddTeamCharacter(new cTeamCharacter(2, 1, 0));
            if (pUserInfo.CheckCharacter(5)) team.AddTeamCharacter(new cTeamCharacter(3, 5, 0));
        }
        // Both working copies are marked as guild co-op teams before the edit starts from a copy
        // of the stored team.
        this.m_pTempTeamInfo.eTeamType = e_TeamType.guild_coop;
        this.m_pTeamInfo.eTeamType = e_TeamType.guild_coop;
        this.m_pTeamInfo.Copy(team);
        this.DisplaySelectTeamFormation();
    }
    public override bool Escape()
    {
        return false;
    }

    /// <summary>
    /// A tap on one of the five character_rotate_set areas removes that slot's character from the
    /// edited team. The hit name is matched by substring in slot order 0 to 4. Nothing happens if
    /// the slot's model was never loaded, since RemovePvpMember needs an entry in m_DicUnit.
    /// </summary>
    private void EventTouchScreen()
    {
        bool bSlotTouched = false;
        byte slot = 0;
        int characterIndex = 0;
        if (CSingleton<CInput>.Instance.GetTouchClick(CInput.e_Touch.screen))
        {
            RaycastHit hit;
            Vector3 touchMovePosition = (Vector3) CSingleton<CInput>.Instance.GetTouchMovePosition(CInput.e_Touch.screen);
            Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(touchMovePosition), out hit);
            if (hit.transform != null)
            {
                if (hit.transform.name.Contains("character_rotate_set0"))
                {
                    bSlotTouched = true;
                    slot = 0;
                }
                else if (hit.transform.name.Contains("character_rotate_set1"))
                {
                    bSlotTouched = true;
                    slot = 1;
                }
                else if (hit.transform.name.Contains("character_rotate_set2"))
                {
                    bSlotTouched = true;
                    slot = 2;
                }
                else if (hit.transform.name.Contains("character_rotate_set3"))
                {
                    bSlotTouched = true;
                    slot = 3;
                }
                else if (hit.transform.name.Contains("character_rotate_set4"))
                {
                    bSlotTouched = true;
                    slot = 4;
                }
            }
            if (bSlotTouched)
            {
                characterIndex = this.m_pTeamInfo.GetCharacterIndex(slot);
                this.RemovePvpMember(characterIndex);
            }
        }
    }

    private void OnDestroy()
    {
        CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
        pVisualManager.OffSetUseVisual();
    }

    /// <summary>
    /// Orders ranks ascending: a rank of 3 sorts before 5, since 3 - 5 is negative.
    /// </summary>
    public static int SortByOrder(cPvpRank a, cPvpRank b) =>
        (a.iRank - b.iRank);

    /// <summary>
    /// Runs after the save's short delay. It closes the empty popup, redraws this panel and, if the
    /// guild co-op panel is open, redraws that panel too so it shows the saved team.
    /// </summary>
    public System.Collections.IEnumerator ResponseSaveTeam(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        base.m_CUI.EH_btn_popup_empty();
        this.ResetDisplay();
        CChildUI pChildUI = base.m_CUI.GetChildUI(CChildUI.EChildID.guildCoop);
        if (pChildUI != null)
        {
            ((CChildGuildCoopUI) pChildUI).ResetDisplay();
        }
    }

    /// <summary>
    /// Redraws the five team slots and starts loads for missing models. It then refreshes the rank
    /// images and team power, sets the ok button's state and rebuilds the picker grid.
    /// </summary>
    private void PvpCharacterDisp()
    {
        bool flag = true;
        string strIndex = "_pvp";
        if (base.m_CUI.GetUI(base.m_CUI.SbString(new object[] { "demong_guild_war_formation_set(Clone)" + strIndex })) == null)
        {
            return;
        }
        CCharacterControl pCharacterControl = (CCharacterControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iLoadCount = 0;
        for (byte i = 0; i < 5; i++)
        {
            // A slot is shown only when it holds a character.
            bool bSlotFilled = this.m_pTeamInfo.CheckTeamSlot(i) == flag;
            base.m_CUI.ActiveUI(base.m_CUI.SbString(new object[] { "character_set", i, strIndex }), bSlotFilled, false);
            if (bSlotFilled)
            {
                int characterIndex = this.m_pTeamInfo.GetCharacterIndex(i);
                stCharacterInfo characterInfo = pCharacterControl.GetCharacterInfo(characterIndex);
                base.m_CUI.EditUISprite(base.m_CUI.SbString(new object[] { "sprite_hero_job_", i, strIndex }), base.m_CUI.SbString(new object[] { "job_mark0", (byte) characterInfo.eTankDeal }), null);
                // Models load only for characters not yet in m_DicUnit. On the first pass, each
                // load is delayed by 0.15 s times the number already started, so three missing
                // models load at 0, 0.15 and 0.3 s.
                if (!this.m_DicUnit.ContainsKey(characterInfo.iIndex))
                {
                    if (!this.m_bLoadCharacter)
                    {
                        base.StartCoroutine(this.LoadCharacter(((float) iLoadCount) * 0.15f, base.m_CUI.SbString(new object[] { "character_set", i, strIndex }), characterInfo.iIndex));
                    }
                    else
                    {
                        this.LoadCharacter(base.m_CUI.SbString(new object[] { "character_set", i, strIndex }), characterInfo.iIndex);
                    }
                    iLoadCount++;
                }
                CCharacter character = pUserInfo.GetCharacter(characterInfo.iIndex, 0);
                if (character != null)
                {
                    base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "txt_character_set_star_num", i, strIndex }), base.m_CUI.InsertComma(character.btGrade.ToString()));
                    stSkin skinInfo = pCharacterControl.GetSkinInfo(character.iCharacterIndex, character.iSkin);
                    base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "team_cha_", i, strIndex }), skinInfo.iNameCode);
                }
                else
                {
                    base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "txt_character_set_star_num", i, strIndex }), "1");
                    base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "team_cha_", i, strIndex }), characterInfo.iCodeName);
                }
            }
        }
        // Set after the loop, so later passes load at once, while coroutines already started on
        // this pass keep their delays.
        this.m_bLoadCharacter = true;
        // In the new arena, the class image comes from the arena rank and the league mark is
        // shown. Otherwise the class image is the edited team's grade image and the league mark is
        // hidden.
        base.m_CUI.EditUISprite(base.m_CUI.SbString(new object[] { "image_PvP_class", strIndex }), pUserInfo.bNewArena ? CDefine.GetArenaRank((byte) pUserInfo.GetArenaRank()) : this.m_pTeamInfo.GetTeamGradeImage(pUserInfo), null);
        base.m_CUI.ActiveUI(base.m_CUI.SbString(new object[] { "image_PvP_league", strIndex }), pUserInfo.bNewArena, false);
        base.m_CUI.EditUISprite(base.m_CUI.SbString(new object[] { "image_PvP_league", strIndex }), pUserInfo.GetLeagueMark(), null);
        // To get stats for the unsaved edit, the stored team is backed up into m_pTempTeamInfo and
        // the edited team is copied in. Stats are recomputed for guild co-op, and then the backup
        // is put back so the stored team is unchanged. Restoring before the ResetStatsPoint call
        // would compute stats for the saved team instead.
        cTeamInfo team = pUserInfo.GetTeam(e_TeamType.guild_coop, false);
        this.m_pTempTeamInfo.Copy(team);
        team.Copy(this.m_pTeamInfo);
        pUserInfo.ResetStatsPoint(false, false, e_TeamType.guild_coop, false, false);
        team.Copy(this.m_pTempTeamInfo);
        // Team power is formatted with InsertAlphabet, and its color is picked from that text.
        string strTeamPower = base.m_CUI.InsertAlphabet(this.m_pTeamInfo.CalcTeamPower(pUserInfo).ToString(), 0, true);
        base.m_CUI.EditUILabelText(base.m_CUI.SbString(new object[] { "txt_team_power_num", strIndex }), strTeamPower);
        base.m_CUI.SetColor(base.m_CUI.SbString(new object[] { "txt_team_power_num", strIndex }), pAdvanceControl.GetMasteryColor(strTeamPower), false);
        // After the power is read, stats are reset once more, with different flags and team type
        // none.
        pUserInfo.ResetStatsPoint(true, true, e_TeamType.none, false, false);
        // Ok is enabled only when the edited team has at least one character and differs from the
        // stored team.
        base.m_CUI.SetUIButtonEnabled(base.m_CUI.SbString(new object[] { "Btt_ok", strIndex }), (this.m_pTeamInfo.CharacterCount() > 0) && !pUserInfo.GetTeam(e_TeamType.guild_coop, false).Equal(this.m_pTeamInfo), false);
        base.StartCoroutine(this.InitScroll(0f));
    }

    /// <summary>
    /// Releases a slot's model, removes the character from the edited team and redraws. It does
    /// nothing when no model is recorded for the index, so a character whose model is still waiting
    /// on its delayed load cannot be removed this way yet.
    /// </summary>
    private void RemovePvpMember(int iCharacterIndex)
    {
        if (!this.m_DicUnit.ContainsKey(iCharacterIndex))
        {
            return;
        }
        CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
        // The visual is detached from the slot and marked unused in the visual manager before its
        // entry is dropped.
        this.m_DicUnit[iCharacterIndex].pVisual.pTransform.parent = null;
        pVisualManager.SetUseVisual(this.m_DicUnit[iCharacterIndex].pVisual.sVisualIndex, false);
        this.m_DicUnit.Remove(iCharacterIndex);
        this.m_pTeamInfo.RemoveTeamCharacter(iCharacterIndex);
        this.PvpCharacterDisp();
    }

    public void ResetDisplay()
    {
        this.PvpCharacterDisp();
    }

    /// <summary>
    /// Toggles a character in the picker: a member is removed, and a non-member goes to the lowest
    /// free slot from 0 to 4. Characters the user does not own are ignored.
    /// </summary>
    private void SetPvpCharacter(object data)
    {
        if (base.m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        int key = (int) base.m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick);
        if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(key))
        {
            return;
        }
        if (this.m_pTeamInfo.CheckTeam(key))
        {
            this.RemovePvpMember(key);
        }
        else
        {
            // With all five slots full, the character is not added, but the display still redraws.
            for (byte i = 0; i < 5; i++)
            {
                if (!this.m_pTeamInfo.CheckTeamSlot(i))
                {
                    this.m_pTeamInfo.AddTeamCharacter(new cTeamCharacter(i, key, 0));
                    break;
                }
            }
            this.PvpCharacterDisp();
        }
    }

    /// <summary>
    /// Tap removal runs before rotation each frame.
    /// </summary>
    private void Update()
    {
        this.EventTouchScreen();
        this.UpdateCharacterRotate();
    }

    /// <summary>
    /// Spins each slot's model by its own speed. A drag moves only the slot under the point where
    /// the touch started, while the third axis and the arrow keys move all five. Each frame the
    /// speed is divided by 1.2, so a one-time input of 1.2 gives turns of 1, then about 0.83, 0.69
    /// and so on, about 6 in total.
    /// </summary>
    private void UpdateCharacterRotate()
    {
        if (CSingleton<CInput>.Instance.IsCanScreen())
        {
            Vector2 startPosition = CSingleton<CInput>.Instance.GetStartPosition();
            // The hit test runs only when the touch start position changes, so the flags hold for
            // the whole drag even if the pointer leaves the model.
            if (this.m_v2DragCharacter != startPosition)
            {
                RaycastHit hit;
                Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(new Vector3(startPosition.x, startPosition.y)), out hit);
                // A slot's flag needs more loaded units than its slot number, a filled slot, a
                // loaded model for its character and a hit on that slot's rotate area. For
                // example, with two units loaded, the flags for slots 2 to 4 stay false.
                this.m_bDragCharacter = ((0 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(0) && ((hit.transform != null) && (this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(0)) && hit.transform.name.Contains("character_rotate_set0")))));
                this.m_bDragCharacter1 = ((1 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(1) && ((hit.transform != null) && (this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(1)) && hit.transform.name.Contains("character_rotate_set1")))));
                this.m_bDragCharacter2 = ((2 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(2) && ((hit.transform != null) && (this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(2)) && hit.transform.name.Contains("character_rotate_set2")))));
                this.m_bDragCharacter3 = ((3 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(3) && ((hit.transform != null) && (this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(3)) && hit.transform.name.Contains("character_rotate_set3")))));
                this.m_bDragCharacter4 = ((4 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(4) && ((hit.transform != null) && (this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(4)) && hit.transform.name.Contains("character_rotate_set4")))));
            }
            if (this.m_bDragCharacter)
            {
                this.xBack += Input.GetAxis("Mouse X") * this.speed.x;
            }
            if (this.m_bDragCharacter1)
            {
                this.xBack1 += Input.GetAxis("Mouse X") * this.speed.x;
            }
            if (this.m_bDragCharacter2)
            {
                this.xBack2 += Input.GetAxis("Mouse X") * this.speed.x;
            }
            if (this.m_bDragCharacter3)
            {
                this.xBack3 += Input.GetAxis("Mouse X") * this.speed.x;
            }
            if (this.m_bDragCharacter4)
            {
                this.xBack4 += Input.GetAxis("Mouse X") * this.speed.x;
            }
            this.m_v2DragCharacter = startPosition;
        }
        this.xBack += Input.GetAxis("3rd axis") * this.speed.x;
        this.xBack1 += Input.GetAxis("3rd axis") * this.speed.x;
        this.xBack2 += Input.GetAxis("3rd axis") * this.speed.x;
        this.xBack3 += Input.GetAxis("3rd axis") * this.speed.x;
        this.xBack4 += Input.GetAxis("3rd axis") * this.speed.x;
        // The right and left arrows add or subtract 0.1 times the gain each frame; right wins when
        // both are held.
        if (Input.GetKey(KeyCode.RightArrow))
        {
            this.xBack += this.speed.x * 0.1f;
            this.xBack1 += this.speed.x * 0.1f;
            this.xBack2 += this.speed.x * 0.1f;
            this.xBack3 += this.speed.x * 0.1f;
            this.xBack4 += this.speed.x * 0.1f;
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            this.xBack -= this.speed.x * 0.1f;
            this.xBack1 -= this.speed.x * 0.1f;
            this.xBack2 -= this.speed.x * 0.1f;
            this.xBack3 -= this.speed.x * 0.1f;
            this.xBack4 -= this.speed.x * 0.1f;
        }
        this.xBack /= 1.2f;
        this.xBack1 /= 1.2f;
        this.xBack2 /= 1.2f;
        this.xBack3 /= 1.2f;
        this.xBack4 /= 1.2f;
        // The same unit-count rule applies here: slot N rotates only while m_DicUnit holds more
        // than N units. The negated speed is applied to the animator's object about the up axis.
        if ((0 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(0) && this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(0))))
        {
            this.m_DicUnit[this.m_pTeamInfo.GetCharacterIndex(0)].pAnimatorController.gameObject.transform.Rotate((Vector3.up * -this.xBack));
        }
        if ((1 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(1) && this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(1))))
        {
            this.m_DicUnit[this.m_pTeamInfo.GetCharacterIndex(1)].pAnimatorController.gameObject.transform.Rotate((Vector3.up * -this.xBack1));
        }
        if ((2 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(2) && this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(2))))
        {
            this.m_DicUnit[this.m_pTeamInfo.GetCharacterIndex(2)].pAnimatorController.gameObject.transform.Rotate((Vector3.up * -this.xBack2));
        }
        if ((3 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(3) && this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(3))))
        {
            this.m_DicUnit[this.m_pTeamInfo.GetCharacterIndex(3)].pAnimatorController.gameObject.transform.Rotate((Vector3.up * -this.xBack3));
        }
        if ((4 < this.m_DicUnit.Count) && (this.m_pTeamInfo.CheckTeamSlot(4) && this.m_DicUnit.ContainsKey(this.m_pTeamInfo.GetCharacterIndex(4))))
        {
            this.m_DicUnit[this.m_pTeamInfo.GetCharacterIndex(4)].pAnimatorController.gameObject.transform.Rotate((Vector3.up * -this.xBack4));
        }
    }
}
