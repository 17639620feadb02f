/*
 * Runs a popup for arranging one of three PvE teams: picking a team, a formation and up to five
 * characters, then saving. Start builds or reuses the popup, wires its buttons and loads a working
 * copy of the chosen team into m_pTeamInfo. The button handlers change only that copy and then
 * call DisplayTeamMatch, which redraws the five slots, the team power and the save button and
 * restarts InitScroll to rebuild the character grid. Only EH_btn_SaveFormation writes the copy
 * back to the user's stored teams and saves the file. Picking another team calls Start again,
 * which reloads the working copy from that team.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CChildFormationUI : CChildUI
{
    /// <summary>
    /// Index of the PvE team being edited, 0 to 2. Start maps it to a team type and its buffer
    /// type, and it is compared with the user's stored value to decide whether saving has anything
    /// to do.
    /// </summary>
    byte m_btReservPveTeam = 0;

    /// <summary>
    /// Snapshot of the working team taken just before auto formation, so that slots whose character
    /// changed can be flashed.
    /// </summary>
    cTeamInfo m_pPrevTeamInfo = new cTeamInfo();
    /// <summary>
    /// Working copy that every handler edits. Its eTeamType records whether it was loaded from the
    /// main or the buffer team, and DisplayTeamMatch compares it against that stored team.
    /// </summary>
    cTeamInfo m_pTeamInfo = new cTeamInfo();

    string m_strIndex = "formationUI";
    /// <summary>
    /// Slot emptied by the last discard, 0 to 4, or -1 when none. The next character picked goes
    /// into that slot if it is still empty.
    /// </summary>
    int m_iSelectSlot = -1;

    e_TeamType m_eTeamType = e_TeamType.pve;			
	e_TeamType m_eTeamTypeBuffer = e_TeamType.pveBuffer;

    private void OnDestroy()
    {
     
    }

    void Awake()
    {
      
    }

    void Start()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // The popup is built only once. Later calls from EH_btn_SelectTeam skip this block, so the
        // team index set there is not overwritten from the user info.
        if (m_CUI.GetUI(m_CUI.SbString("demong3_formation_setting_set(Clone)", m_strIndex)) == null)
        {
            GameObject pBodyObject = ((GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_setting_set")));
            
            m_CUI.AddDynamicUI(pBodyObject.transform, "Anchor", m_strIndex);
			m_CUI.AddPopupUI(pBodyObject.name, EChildID.formation);

            // Starts from the user's reserved team only on first open.
            m_btReservPveTeam = pUserInfo.btReservPveTeam;
        }


        // The close and team buff buttons send their clicks to m_CUI, while the auto and save
        // buttons send theirs to this object.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_formation_setting_set", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_formation_setting_set", m_strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_auto_formation", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_auto_formation", m_strIndex), "EH_btn_AutoFomation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_save_formation", m_strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_save_formation", m_strIndex), "EH_btn_SaveFormation", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_buff", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_buff", m_strIndex), "EH_btn_goTeamBuff", UIButtonMessage.Trigger.OnClick);
        

        // Each formation button runs one handler on press and another on release, and both read
        // the formation value stored on that button.
        for (e_TeamFormation i = e_TeamFormation.basic; (int)i <= 3; i++)
        {
            m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_set", (byte)i, m_strIndex), this, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_set", (byte)i, m_strIndex), "EH_btn_PressFormationInfo", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("formation_set", (byte)i, m_strIndex), i, UIButtonMessage.Trigger.OnPress);
            
            m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_set", (byte)i, m_strIndex), this, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_set", (byte)i, m_strIndex), "EH_btn_ReleaseFormationInfo", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("formation_set", (byte)i, m_strIndex), i, UIButtonMessage.Trigger.OnRelease);
        }

        // Binds the three team tabs and shows the select marker only on the tab whose index equals
        // m_btReservPveTeam.
        for (byte i = 0; i < 3; i++)
        {
            m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_group", i, m_strIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_group", i, m_strIndex), "EH_btn_SelectTeam", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("formation_group", i, m_strIndex), i, UIButtonMessage.Trigger.OnClick);

            m_CUI.ActiveUI(m_CUI.SbString("formation_group_select", i, m_strIndex), i == m_btReservPveTeam);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_scroll_select_team_stage", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_scroll_select_team_stage", m_strIndex), "EH_btn_GoRotationStrategy", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("btt_scroll_select_team_stage", m_strIndex), CGlobalUI.e_Strategy.changeteam, UIButtonMessage.Trigger.OnClick);

        m_CUI.ActiveUI(m_CUI.SbString("txt_team_buff", m_strIndex), false);

        // Maps the team index to its main and buffer team types. Any value other than 1 or 2 falls
        // back to the first PvE team.
        if (m_btReservPveTeam == 1)
        {
            m_eTeamType = e_TeamType.pve2;
            m_eTeamTypeBuffer = e_TeamType.pve2Buffer;
        }
		else if (m_btReservPveTeam == 2)
        {
            m_eTeamType = e_TeamType.pve3;
			m_eTeamTypeBuffer = e_TeamType.pve3Buffer;
        }else{
            m_eTeamType = e_TeamType.pve;
			m_eTeamTypeBuffer = e_TeamType.pveBuffer;
        }

        cTeamInfo pTeam = pUserInfo.GetTeam(m_eTeamType, true);
        cTeamInfo pTeamBuffer = pUserInfo.GetTeam(m_eTeamTypeBuffer, true);
        // A non-empty buffer team that differs from the main team is edited in its place.
        // Otherwise the main team is loaded. eTeamType is set afterwards so later comparisons and
        // saves know which stored team the copy came from.
        if (pTeamBuffer.CharacterCount() > 0 && !pTeam.Equal(pTeamBuffer))
        {
            m_pTeamInfo.Copy(pUserInfo.GetTeam(m_eTeamTypeBuffer, true));
            m_pTeamInfo.eTeamType = m_eTeamTypeBuffer;
        }
        else
        {
            m_pTeamInfo.Copy(pUserInfo.GetTeam(m_eTeamType, true));
            m_pTeamInfo.eTeamType = m_eTeamType;
        }
		
		
		// Publishes the chosen team index to the global UI state.
		CSingleton<CGlobalUI>.Instance.m_btNowSelectTeam = m_btReservPveTeam;
		
        DisplaySelectTeamFormation();
    }

    /// <summary>
    /// Stores the clicked tab's index and reruns Start, which rebinds the buttons, picks the new
    /// team types and reloads the working copy. Unsaved edits to the previous team are lost.
    /// </summary>
    void EH_btn_SelectTeam(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        byte btTeam = (byte)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        m_btReservPveTeam = btTeam;

        Start();
    }

    /// <summary>
    /// Pressing a formation button both selects that formation for the working team and shows its
    /// help panel with values worked out for the current members.
    /// </summary>
    void EH_btn_PressFormationInfo(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;
        e_TeamFormation eFormation = (e_TeamFormation)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        m_pTeamInfo.eTeamFormation = eFormation;
        DisplaySelectTeamFormation();
        m_CUI.ActiveUI(m_CUI.SbString("formation_help_", (byte)eFormation, m_strIndex));

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        float fCoreBuff = 0f;
        // Finds the first member whose character is the core character of the selected formation,
        // for example megrez for basic. Its skill power at slot 21 becomes the core buff. When no
        // such member exists, or the formation is none of the three listed, the buff stays 0 and
        // the plain values are shown.
        foreach (byte btSlot in m_pTeamInfo.dicTeamCharacter.Keys)
        {
            CCharacter pChar = pUserInfo.GetCharacter(m_pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex);
            if (pChar == null)
                continue;

            if ((m_pTeamInfo.eTeamFormation == e_TeamFormation.basic && pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez) ||
                (m_pTeamInfo.eTeamFormation == e_TeamFormation.defense && pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid) ||
                (m_pTeamInfo.eTeamFormation == e_TeamFormation.battle && pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene)
                )
            {
                fCoreBuff = pChar.GetSkillPowerAtSlot(21);

                break;
            }
        }

        // Fills up to five help lines. Lines with no formation data are left unchanged.
        for (byte bt = 0; bt < 5; bt++)
        {
            cFormation pFormation = pAdvanceControl.GetFormation(eFormation, bt);
            if (pFormation == null)
                continue;
            float fFormationValue = (float)pFormation.fValue;
            // With a core buff, the passive field picked by btCharCoreSlot is scaled by the buff
            // and added. For example, fValue 10, fBaseValue 2 and buff 1.5 with slot 0 gives 13.
            // Slot values other than 0 to 2 add nothing.
            if (fCoreBuff > 0f)
            {
                stSkillPassive p = pSkillControl.GetSkillPassive((int)pFormation.iCharCoreSkillIndex);
                switch (pFormation.btCharCoreSlot)
                {
                    case 0:
                        fFormationValue += p.fBaseValue * fCoreBuff;
                        break;
                    case 1:
                        fFormationValue += p.fIncreaseValue * fCoreBuff;
                        break;
                    case 2:
                        fFormationValue += p.fIncreaseValueMastery * fCoreBuff;
                        break;
                }
            }
            
            string strText = pLangControl.GetText((int)pFormation.iCodeName);
            // The value is rounded to two decimals, given commas and put in place of [value1].
            // Anything from "->" onward is cut off.
            strText = strText.Replace("[value1]", m_CUI.InsertComma(CDefine.ToHalfAdjust(fFormationValue, 2).ToString()));
            if (strText.Contains("->"))
            {
                strText = strText.Substring(0, strText.IndexOf("->"));
            }
            m_CUI.EditUILabelText(m_CUI.SbString("txt_formation_help_set_", (byte)eFormation, "_", bt, m_strIndex), strText);
        }
    }

    /// <summary>
    /// Release only hides the help panel. The formation chosen on press stays selected.
    /// </summary>
    void EH_btn_ReleaseFormationInfo(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnRelease) == null)
            return;
        e_TeamFormation eFormation = (e_TeamFormation)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnRelease);

        m_CUI.ActiveUI(m_CUI.SbString("formation_help_", (byte)eFormation, m_strIndex), false);
    }

    /// <summary>
    /// Moves the five slot widgets over 0.1 seconds to the positions named after the current
    /// formation, then lights that formation's selector.
    /// </summary>
    void DisplaySelectTeamFormation()
    {
        for (byte bt = 1; bt <= (byte)5; bt++)
        {
            m_CUI.AddMovingUI(m_CUI.SbString("team_slot", bt, m_strIndex), 0f, 0.1f, CUI.E_MOVING_UI_POSITION.E_TARGET,
                m_CUI.GetLocalPosition(m_CUI.SbString("pos_", (byte)m_pTeamInfo.eTeamFormation, "_", bt, m_strIndex)));
        }

        m_CUI.ActiveUI(m_CUI.SbString("formation_set_select01", m_strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.basic);
        m_CUI.ActiveUI(m_CUI.SbString("formation_set_select02", m_strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.battle);
        m_CUI.ActiveUI(m_CUI.SbString("formation_set_select03", m_strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.defense);

        DisplayTeamMatch();
    }

    /// <summary>
    /// Comparison for auto formation. The btSortCalcPower difference is scaled by 100 and
    /// subtracted, so a higher power sorts first unless the iOrder gap reaches 100. For example, a
    /// (order 3, power 2) against b (order 1, power 1) gives 2 - 100 = -98, so a comes first. With
    /// equal power, the lower iOrder comes first.
    /// </summary>
    public static int SortByOrderAutoFomation(CCharacter a, CCharacter b)
    {
        return (a.sCharacterInfo.iOrder - b.sCharacterInfo.iOrder) - ((a.btSortCalcPower * 100) - (b.btSortCalcPower * 100));
    }

    void EH_btn_AutoFomation(object data)
    {
        // Clears any pending target slot because every slot is reassigned below.
        m_iSelectSlot = -1;
        {
            m_pPrevTeamInfo.Reset();
            m_pPrevTeamInfo.Copy(m_pTeamInfo);
        }
        // The team is rebuilt from scratch. The formation itself is set in place, so whether it
        // survives depends on what Reset clears.
        m_pTeamInfo.Reset();

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        List<CCharacter> lstCharacter = new List<CCharacter>();
        CCharacter pChar = null;

        for (int i = 0; i < pUserInfo.lstCharacter.Count; i++)
        {
            pChar = pUserInfo.lstCharacter[i];

            // Characters of type azit are never placed in a team.
            if (pChar.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit)
                continue;

            lstCharacter.Add(pChar);
        }

        lstCharacter.Sort(SortByOrderAutoFomation);

        int MAX_SLOT = 5;
        
        for (int i = 0; i < lstCharacter.Count; ++i)
        {
            // Keeps taking sorted characters until five are in the team. The rest of the list is
            // skipped.
            if(m_pTeamInfo.CharacterCount() < MAX_SLOT)
            {
                pChar = lstCharacter[i];
                m_pTeamInfo.AddTeamCharacter(pChar.iCharacterIndex, 0, pChar.iSkin);
            }
        }

        // The chosen members are then sorted with CMapManager.SortByOrder, and their slots are
        // renumbered 0 upwards in that order, so the team always fills the lowest slots without
        // gaps.
        List<cTeamCharacter> lstTeamChar = new List<cTeamCharacter>();
        lstTeamChar.AddRange(m_pTeamInfo.dicTeamCharacter.Values);

        lstTeamChar.Sort(CMapManager.SortByOrder);

        m_pTeamInfo.Reset();

        for (int i = 0; i < lstTeamChar.Count; i++)
        {
            lstTeamChar[i].btSlot = (byte)i;
            m_pTeamInfo.AddTeamCharacter(new cTeamCharacter(lstTeamChar[i]));

            cTeamCharacter pSearchTeamChar = m_pTeamInfo.GetTeamCharacter(lstTeamChar[i].iCharacterIndex);
            // Flashes only the slots whose character differs from the snapshot taken before the
            // rebuild.
            if (pSearchTeamChar != null && !m_pPrevTeamInfo.IsSameCharacter(pSearchTeamChar))
            {
                m_CUI.AddImpactUI(m_CUI.SbString("team_slot", pSearchTeamChar.btSlot + 1, m_strIndex), 0f, 0.2f, true, false);
            }
        }

        // When the user has no eligible characters, the team stays empty and a centered system
        // message is shown for two seconds.
        if(m_pTeamInfo.CharacterCount() == 0)
        {
             CSystemMessageControl pMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
             CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
             pMsgControl.Add(E_SYS_MESSAGE.centerItem, 2f, pLangControl.GetText(20001213));
        }

        DisplayTeamMatch();
    }

    /// <summary>
    /// Redraws all five slot widgets from m_pTeamInfo and rebinds each one to the discard handler,
    /// passing its 0-based slot index. The widget names are 1-based.
    /// </summary>
    void DisplayTeamMatch()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        for (byte i = 0; i < 5; i++)
        {
            m_CUI.EditButtonLinkScript(m_CUI.SbString("team_slot", i + 1, m_strIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("team_slot", i + 1, m_strIndex), "EH_btn_team_discard", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("team_slot", i + 1, m_strIndex), i, UIButtonMessage.Trigger.OnClick);

            // Filled slots show icon, level, grade and mastery color. The +rank label is visible
            // only when btMasterRank is above 0. Empty slots hide their contents.
            if (m_pTeamInfo.dicTeamCharacter.ContainsKey(i))
            {
                CCharacter pChar = pUserInfo.GetCharacter(m_pTeamInfo.dicTeamCharacter[i].iCharacterIndex);

                m_CUI.ActiveUI(m_CUI.SbString("team_slot_set", i + 1, m_strIndex));
                m_CUI.EditUISprite(m_CUI.SbString("slot_image0", i + 1, m_strIndex), pChar.sSkin.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_Lv0", i + 1, m_strIndex), m_CUI.SbString("Lv.", m_CUI.InsertComma(pChar.iLevel.ToString())));
                m_CUI.EditUILabelText(m_CUI.SbString("slot_star0", i + 1, "_num",  m_strIndex), m_CUI.InsertComma(pChar.btGrade.ToString()));
                m_CUI.SetColor(m_CUI.SbString("slot_mastery0", i + 1, m_strIndex), pAdvanceControl.GetMasteryColor(pChar.btMastery));
                
				m_CUI.ActiveUI(m_CUI.SbString("slot_mastery_0", i + 1, "_num", m_strIndex), pChar.btMasterRank > 0);
				m_CUI.SetColor(m_CUI.SbString("slot_mastery_0", i + 1, "_num", m_strIndex), pAdvanceControl.GetMasteryColor(pChar.btMastery));
                m_CUI.EditUILabelText(m_CUI.SbString("slot_mastery_0", i + 1, "_num", m_strIndex), 
					m_CUI.SbString("+", pChar.btMasterRank));
            }
            else
            {
                m_CUI.ActiveUI(m_CUI.SbString("team_slot_set", i + 1, m_strIndex), false);
            }

            // Highlights the slot waiting for the next picked character, if there is one.
            m_CUI.ActiveUI(m_CUI.SbString("slot_select_0", i + 1, m_strIndex), m_iSelectSlot == i);
        }

        m_CUI.EditUILabelText(m_CUI.SbString("txt_team_power_num", m_strIndex), m_CUI.InsertAlphabet(m_pTeamInfo.CalcTeamPower(pUserInfo).ToString()));

        bool bButtonActive = false;
        cTeamInfo pTeam = pUserInfo.GetTeam(m_eTeamType, true);
        cTeamInfo pTeamBuffer = pUserInfo.GetTeam(m_eTeamTypeBuffer, true);
		
		// Saving is enabled only for a non-empty team that is either a different team from the
		// user's reserved one or differs from the stored main or buffer team it was loaded from.
		if(m_pTeamInfo.dicTeamCharacter.Count > 0){
			if(m_btReservPveTeam != pUserInfo.btReservPveTeam){
				bButtonActive = true;
			}else if(m_pTeamInfo.eTeamType == m_eTeamType && !pUserInfo.GetTeam(m_eTeamType, true).Equal(m_pTeamInfo)){
				bButtonActive = true;
			}else if(m_pTeamInfo.eTeamType == m_eTeamTypeBuffer && !pUserInfo.GetTeam(m_eTeamTypeBuffer, true).Equal(m_pTeamInfo)){
				bButtonActive = true;   
			}   
		}

        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_save_formation", m_strIndex), bButtonActive);

        // The character grid is rebuilt after every slot redraw so its in-team check marks stay in
        // step.
        StartCoroutine(InitScroll(0f));
    }

    /// <summary>
    /// Lays out every active character in rows of five. When iTotalCount is a multiple of 5 a new
    /// row starts. For example, 7 characters give row 1 with columns 1 to 5 and row 2 with columns
    /// 1 and 2. Each item goes into cha_slot named by its 0-based column and 1-based row.
    /// </summary>
    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // Stops if the grid is not present, for example when the popup was not built.
        if (m_CUI.GetUI(m_CUI.SbString(m_CUI.SbString("select_pvp_cha_grid", m_strIndex))) == null)
            yield break;

        // objColume is loaded once per call and cloned for each item that has no widget yet.
        GameObject objColume = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_item"));
        GameObject newColume = null;

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        List<stCharacterInfo> lstCharacterInfo = new List<stCharacterInfo>();
        lstCharacterInfo.AddRange(pCharacterControl.dicActiveCharacter.Values);
        // Characters are ordered with CChildCharacterUI.SortByOrder, so the grid follows that
        // ordering.
        lstCharacterInfo.Sort(CChildCharacterUI.SortByOrder);

        int iTotalCount = 0;
        int iRecordCount = 0;
        int iColumCount = 0;
        for (int i = 0; i < lstCharacterInfo.Count; i++)
        {
            if (iTotalCount % 5 == 0)
            {
                iRecordCount++;
                iColumCount = 0;
                // Row and item widgets are created only when their name is not found, so repeated
                // calls reuse them and only refresh their contents.
                if (m_CUI.GetUI(m_CUI.SbString("demong3_formation_cha_slot(Clone)", iRecordCount, m_strIndex)) == null)
                {
                    GameObject goSlot = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_cha_slot"));

                    if (goSlot != null)
                    {
                        m_CUI.AddDynamicUI(goSlot.transform, m_CUI.SbString("select_pvp_cha_grid", m_strIndex), m_CUI.SbString(iRecordCount, m_strIndex));
                    }
                    else
                        break;
                }
            }

            iTotalCount++;
            iColumCount++;
            
            stCharacterInfo info = lstCharacterInfo[i];
            int iIndex = info.iIndex;

            if (m_CUI.GetUI(m_CUI.SbString("demong3_formation_item(Clone)", iIndex, m_strIndex)) == null)
            {
                newColume = (GameObject)GameObject.Instantiate(objColume);
                m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("cha_slot", iColumCount - 1, iRecordCount, m_strIndex), m_CUI.SbString(iIndex, m_strIndex));
            }

            m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", iIndex, m_strIndex), m_pTeamInfo.CheckTeam(info.iIndex));

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character", iIndex, m_strIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character", iIndex, m_strIndex), "EH_btn_team_select", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_Character", iIndex, m_strIndex), iIndex, UIButtonMessage.Trigger.OnClick);

            // Owned characters show their real level, grade, mastery and skin. Characters not
            // owned are greyed out with level 1, grade 1 and no mastery. The team select handler
            // ignores clicks on those.
            if (pUserInfo.CheckCharacter(info.iIndex))
            {
                CCharacter pChar = pUserInfo.GetCharacter(info.iIndex);

                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv", iIndex, m_strIndex), m_CUI.SbString("Lv.", m_CUI.InsertComma(pChar.iLevel.ToString())));
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_star_num", iIndex, m_strIndex), m_CUI.InsertComma(pChar.btGrade.ToString()));
                m_CUI.RevertOriginalColor(m_CUI.SbString("team_item_image", iIndex, m_strIndex));
                m_CUI.RevertOriginalColor(m_CUI.SbString("team_item_star1", iIndex, m_strIndex));
                m_CUI.SetColor(m_CUI.SbString("team_item_mastery", iIndex, m_strIndex), pAdvanceControl.GetMasteryColor(pChar.btMastery));

				m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_mastery", iIndex, m_strIndex), pChar.btMasterRank > 0);
				m_CUI.SetColor(m_CUI.SbString("team_item_txt_mastery", iIndex, m_strIndex), pAdvanceControl.GetMasteryColor(pChar.btMastery));
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_mastery", iIndex, m_strIndex), 
					m_CUI.SbString("+", pChar.btMasterRank));
                
                m_CUI.EditUISprite(m_CUI.SbString("team_item_image", iIndex, m_strIndex), pChar.sSkin.strIcon);
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv", iIndex, m_strIndex), m_CUI.SbString("Lv.1"));
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_star_num", iIndex, m_strIndex), m_CUI.InsertComma((1).ToString()));

                m_CUI.ActiveUI(m_CUI.SbString("team_item_mastery", iIndex, m_strIndex), false);
                m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_mastery", iIndex, m_strIndex), false);

                m_CUI.SetColor(m_CUI.SbString("team_item_image", iIndex, m_strIndex), Color.gray);
                m_CUI.SetColor(m_CUI.SbString("team_item_star1", iIndex, m_strIndex), Color.gray);

                m_CUI.EditUISprite(m_CUI.SbString("team_item_image", iIndex, m_strIndex), info.strIcon);
            }

            // Marks characters that are currently in training, whether they are owned or not.
            bool bTrainning = pUserInfo.GetTrainingHunterCharacter(iIndex) != null;
  
            m_CUI.ActiveUI(m_CUI.SbString("icon_character_trainning", iIndex, m_strIndex), bTrainning);
        }

        // Pulls the scroll view back inside its bounds and repositions the grid so newly added
        // rows are laid out.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_pvp_cha_Panel", m_strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_pvp_cha_grid", m_strIndex));
    }

    public override bool Escape()
    {
        return false;
    }

   

    void Update()
    {
	  
    }

     /// <summary>
     /// Toggles a character. Clicking a member removes it. Clicking a non-member adds it to the
     /// pending slot if one was set by a discard and is still empty, or else to the lowest empty
     /// slot. With five members nothing changes and nothing is redrawn.
     /// </summary>
     private void EH_btn_team_select(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
    
        int iCharacterIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex))
            return;
    
        cTeamCharacter pTeamChar = m_pTeamInfo.GetTeamCharacter(iCharacterIndex);
        if (pTeamChar != null)
        {
            m_pTeamInfo.RemoveTeamCharacter(pTeamChar.iCharacterIndex);
            DisplayTeamMatch();
        }
        else
        {
            int MAX_SLOT = 5;
            if(m_pTeamInfo.CharacterCount() < MAX_SLOT)
            {
            	// The pending slot is used once and then cleared, so only the first pick after a
            	// discard goes there.
            	if (m_iSelectSlot != -1 && m_pTeamInfo.CheckTeamSlot((byte)m_iSelectSlot) == false)
           			{
                    	m_pTeamInfo.AddTeamCharacter(new cTeamCharacter((byte)m_iSelectSlot, iCharacterIndex, 0));
                    	m_CUI.AddImpactUI(m_CUI.SbString("team_slot", (byte)m_iSelectSlot + 1, m_strIndex), 0f, 0.2f, true, false);
                    	m_iSelectSlot = -1;
            		}
            		else
            		{
		                for (byte i = 0; i < 5; i++)
		                {
		                    if (m_pTeamInfo.CheckTeamSlot(i))
		                        continue;
		
		                    m_pTeamInfo.AddTeamCharacter(new cTeamCharacter((byte)i, iCharacterIndex, 0));
		                    m_CUI.AddImpactUI(m_CUI.SbString("team_slot", i + 1, m_strIndex), 0f, 0.2f, true, false);
		                    break;
		                }
            		}
		            DisplayTeamMatch();
        	}
        }
        
        
    }

    /// <summary>
    /// Empties the clicked slot, whether or not it held a character, and makes it the pending
    /// target for the next pick.
    /// </summary>
    void EH_btn_team_discard(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;
        byte btSlot = (byte)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        m_pTeamInfo.RemoveTeamSlot(btSlot);
        m_iSelectSlot = btSlot;
        DisplayTeamMatch();
    }

    /// <summary>
    /// Orders team members by ascending slot index.
    /// </summary>
    public static int SortByOrder(cTeamCharacter a, cTeamCharacter b)
    {
        return (a.btSlot - b.btSlot);
    }

    /// <summary>
    /// Writes back only when the team index or the main team differs from the working copy. Either
    /// way the popup is then closed.
    /// </summary>
    void EH_btn_SaveFormation()
    {
        if (m_btReservPveTeam != CSingleton<CClient>.Instance.pUser.pUserInfo.btReservPveTeam||!CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType, true).Equal(m_pTeamInfo))
        {
            // The main team type is overwritten only when the edited team index differs from
            // btSelectPveTeam. Otherwise only the buffer copy below receives the changes.
            if(m_btReservPveTeam != CSingleton<CClient>.Instance.pUser.pUserInfo.btSelectPveTeam)
                CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamType, true).Copy(m_pTeamInfo);

            // The reserved index, the buffer team and the leader character are updated before the
            // file is written, so all of them are saved together.
            CSingleton<CClient>.Instance.pUser.pUserInfo.btReservPveTeam = m_btReservPveTeam;
            CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(m_eTeamTypeBuffer, true).Copy(m_pTeamInfo);
            CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex = m_pTeamInfo.GetLeaderCharacter();

            CSingleton<CFileControl>.Instance.SaveFile(false);

            // Refreshes the character popup's slot list if it is open.
            CChildUI pChildUI = m_CUI.GetChildUI(EChildID.character);
            if (pChildUI != null)
            {
                ((CChildCharacterUI)pChildUI).StartCoroutine(((CChildCharacterUI)pChildUI).InitScrollCharSlot(0f));
            }
        }
        
        m_CUI.RemovePopupUI(m_CUI.SbString("demong3_formation_setting_set(Clone)", m_strIndex));
    }



    /// <summary>
    /// Rebuilds only the character grid from the current working team. The slots are not redrawn.
    /// </summary>
    public void ResetDisplay()
    {
        StartCoroutine(InitScroll(0f));
    }
}
