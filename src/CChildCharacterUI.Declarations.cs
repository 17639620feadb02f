/*
 * Rebuilds the character selection grid as a coroutine, after a delay, and declares the enums and
 * stat struct this partial class uses. SelectCharacterGrid sorts m_lstCharacterInfo in place, lays
 * characters out four per page, and creates page and slot objects only when they are missing, so
 * later runs reuse them. Each slot shows team membership, the current selection, leader, level,
 * grade, mastery, icon and click wiring. After laying out the slots it can scroll once to the
 * selected row, then clamps the scroll view and refreshes the new marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScottGarland;

public partial class CChildCharacterUI : CChildUI
{
	#region Enums
	public enum e_UpgradePrice
	{
		gold = 0,
		cash,
		box,
	};

	public enum e_DisplayUI
	{
		none = 0,
		characterinfo,
		inventory,
		upgrade,
		costume,
		skill,
        mastery,
	};

    public enum e_InfoType
    {
        character,
        pet,
    };

    public enum e_SkillMenu
    {
        select_0,
        select_1,
        select_2,
        select_3,
        select_4,
        select_5,
        select_6,
        max,
        /// <summary>
        /// select_7 shares the value of max (7), and main shares the value of select_0 (0).
        /// </summary>
        select_7 = max,
        main = select_0,
    }
    #endregion

    #region Variables
    public struct stPotentialResult
    {
        public float fNextPercent;
        public float fHP;
        public float fAttack;
        public float fDeffence;
        public float fCritical;
        public float fAvoid;
        public float fHP2;
        public float fAttack2;
        public float fDeffence2;
        public float fCritical2;
        public float fAvoid2;
    }
    #endregion

    #region Methods

    /// <summary>
    /// 캐릭터 재배열
    /// </summary>
    public IEnumerator SelectCharacterGrid(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // If the grid root is missing, the coroutine ends without touching any slot.
        if (m_CUI.GetUI(m_CUI.SbString("select_cha_grid")) == null)
            yield break;

        GameObject original = ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_item") as GameObject;
        GameObject newObj = null;
        CCharacterControl pCharacterControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
        CAdvanceControl pAdvControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;

        
        // Sorting first fixes the order, so slot N always shows the Nth sorted character.
        m_lstCharacterInfo.Sort(SortByOrder);


        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cTeamInfo leaderTeam = pUserInfo.GetTeam(e_TeamType.pve);
        cTeamInfo sweepTeam = pUserInfo.GetTeam(e_TeamType.pveBuffer);
        // e_TeamType.pveBuffer <- pvpBuffer clone Dic (default clone pvetype)
        e_TeamType clonedType = e_TeamType.pve;
        // Check marks follow pveBuffer only when that team has characters and differs from the pve
        // team; otherwise they follow pve.
        if(sweepTeam.CharacterCount() > 0)
            if(!leaderTeam.Equal(sweepTeam))
            clonedType = e_TeamType.pveBuffer;
        int gridPageNum = 0;
        int gridItemCount = 0;
        int originalPageNum = 0;
        int selectedIndexHeightPos = -1;
        for (int i = 0; i < m_lstCharacterInfo.Count; i++)
        {
            // A new page starts every four items: i=0 opens page 1 and i=4 opens page 2.
            // originalPageNum resets here, so after its increment it is the 1-based column within
            // the page.
            if (gridItemCount % 4 == 0)
            {
                gridPageNum++;
                originalPageNum = 0;
                // Page objects are created only when absent, so repeated calls keep the existing
                // pages.
                if (m_CUI.GetUI(m_CUI.SbString("demong3_select_cha_slot(Clone)", gridPageNum)) == null)
                {
                    // grid 증가
                    GameObject newChaSlot = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_cha_slot")) as GameObject;
                    m_CUI.AddDynamicUI(newChaSlot.transform, "select_cha_grid", gridPageNum.ToString());
                }
            }
            gridItemCount++;
            originalPageNum++;

            stCharacterInfo character = m_lstCharacterInfo[i];

            int idx = i;

            // This stores the zero-based page (row) of the selected character; for example, sorted
            // index 5 falls on page 2 and stores 1.
            if (m_iCharacter == character.iIndex)
            {
                selectedIndexHeightPos = gridPageNum - 1;
            }
            // The slot is created only if missing and is attached under cha_slot, named by its
            // zero-based column and its page.
            if (m_CUI.GetUI(m_CUI.SbString("demong3_formation_item(Clone)", idx)) == null)
            {
                newObj = (GameObject)Instantiate(original);
                // 슬롯재생성
                m_CUI.AddDynamicUI(newObj.transform, m_CUI.SbString("cha_slot", (originalPageNum - 1), gridPageNum), idx.ToString());
            }
            m_CUI.ActiveUI(m_CUI.SbString("team_item_image_check", idx), pUserInfo.CheckTeam(clonedType, character.iIndex), false);

            // These three calls route clicks to EH_btn_select_char_slot on this script and pass
            // the character's index as the click data.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character", idx), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character", idx), "EH_btn_select_char_slot", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_Character", idx), character.iIndex, UIButtonMessage.Trigger.OnClick);
            m_CUI.ActiveUI(m_CUI.SbString("team_item_select", idx), character.iIndex == m_iCharacter, false);
            m_CUI.ActiveUI(m_CUI.SbString("team_item_image_leader", idx), character.iIndex == pUserInfo.iLeaderIndex, false);
            // Owned characters show their real level, grade and mastery. Unowned ones show Lv.1,
            // grade 1, no mastery and a gray tint.
            if (pUserInfo.CheckCharacter(character.iIndex) == true)
            {
                CCharacter ch = pUserInfo.GetCharacter(character.iIndex);
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv", idx), m_CUI.SbString("Lv.", m_CUI.InsertComma(ch.iLevel.ToString())));
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_star_num", idx), m_CUI.InsertComma(ch.btGrade.ToString()));
                // Slots are reused, so a slot grayed for an unowned character on an earlier run
                // must get its original color back.
                m_CUI.RevertOriginalColor(m_CUI.SbString("team_item_image", idx), false);
                m_CUI.RevertOriginalColor(m_CUI.SbString("team_item_star1", idx), false);

                m_CUI.ActiveUI(m_CUI.SbString("team_item_mastery", idx), true, false);
                m_CUI.SetColor(m_CUI.SbString("team_item_mastery", idx), pAdvControl.GetMasteryColor(ch.btMastery), false);

                // The rank label appears only when the rank is above zero, and it shares the
                // mastery color.
                m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_mastery", idx), ch.btMasterRank > 0, false);
                m_CUI.SetColor(m_CUI.SbString("team_item_txt_mastery", idx), pAdvControl.GetMasteryColor(ch.btMastery), false);
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_mastery", idx), m_CUI.SbString("+", ch.btMasterRank));
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_lv", idx), m_CUI.SbString("Lv." + 1));
                m_CUI.EditUILabelText(m_CUI.SbString("team_item_txt_star_num", idx), m_CUI.InsertComma(1.ToString()));

                m_CUI.ActiveUI(m_CUI.SbString("team_item_mastery", idx), false, false);
                m_CUI.ActiveUI(m_CUI.SbString("team_item_txt_mastery", idx), false, false);

                m_CUI.SetColor(m_CUI.SbString("team_item_image", idx), Color.gray, false);
                m_CUI.SetColor(m_CUI.SbString("team_item_star1", idx), Color.gray, false);
            }

            m_CUI.EditUISprite(m_CUI.SbString("team_item_image", idx), character.strIcon);
            // The icon is replaced only when a selected skin exists and the lookup returns a
            // nonzero iIndex; otherwise the base icon stays.
            if (m_dicSelectSkin.ContainsKey(character.iIndex))
            {
                stSkin eqSkin = pCharacterControl.GetSkinInfo(character.iIndex, m_dicSelectSkin[character.iIndex]);
                if (eqSkin.iIndex != 0)
                {
                    m_CUI.EditUISprite(m_CUI.SbString("team_item_image", idx), eqSkin.strIcon);
                }
            }
            //trainning
            m_CUI.ActiveUI(m_CUI.SbString("icon_character_trainning", idx), false, false);
        }

        // The grid is repositioned after every slot has been added, so the new pages and slots are
        // laid out together.
        m_CUI.SetUIGridRepositionNow("select_cha_grid", true);

        // The flag is cleared here, so the jump to the selected row happens once and later
        // rebuilds keep the user's scroll position.
        if (m_bSelectCharacterRecordIndex)
        {
            m_bSelectCharacterRecordIndex = false;
            //vertical child size
            int selectableChWidth = (int)m_CUI.GetUIGridCellHeight("select_cha_grid");
            Vector3 vPos = m_CUI.GetUIScrollViewLastPos("select_cha_Panel");
            // The offset is the row times the cell height, capped at two rows short of the end.
            // With height 100 and 8 pages, the limit is 600: row 5 gives 500, which is kept, and
            // row 7 gives 700, which is clamped to 600.
            vPos.y = selectedIndexHeightPos * selectableChWidth;
            int limitPos = selectableChWidth * gridPageNum - (selectableChWidth * 2);
            if(vPos.y > limitPos)
                vPos.y = limitPos;
            m_CUI.SetUIScrollViewLastPos("select_cha_Panel", vPos);
        }

        // This runs after the position is set, so the scroll view is pulled back inside its
        // bounds.
        StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_cha_Panel", 0f));

        RefreshNewMark(true);
    }
#endregion
}
