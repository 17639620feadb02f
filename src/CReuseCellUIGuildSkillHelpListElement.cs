/*
 * Fills a reusable scroll-list cell for one row of the guild skill help table. A cell whose data
 * is null becomes the header row: it shows the title backgrounds and the four column labels taken
 * from the globally selected skill. A cell with a level entry shows that level and its values,
 * formatted by the selected skill's type. The types skill_normal, skill_dungeon and skill_hellgate
 * use four columns with percent values, while the other handled types fill only the second column.
 * Last, the row whose level matches the guild's current level of that skill gets its highlight
 * lines shown.
 */
using UnityEngine;

// リユースするScrollViewのセル
public class CReuseCellUIGuildSkillHelpListElement : UIReuseScrollViewCell
{
    // =============================================================
    // [public : Function] - 初期화
    // =============================================================
    public CReuseCellUIGuildSkillHelpListElement() { }

    // =============================================================
    // [public : Function] - 데이터 갱신
    // =============================================================
    public override void UpdateData()
    {
        // Redraws with the data stored by the last call to the overload below.
        UpdateData(m_CellData);
    }

    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData cCellData = CellData as CReuseCellData;
        if (null == cCellData)
            return;

        // Stored before any early return, so a refresh can redraw this row later.
        m_CellData = cCellData;

        //child element script
        cGuildSkillLevelInfo cInfo = (cGuildSkillLevelInfo)cCellData.data;

        CSkillControl pSCon = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

        CLanguageControl pLCon = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI pCUI = pLCon.pUI;

        // Every cell reads the same skill from the global selection rather than from its own data.
        // Only the per-row level entry comes from cCellData.
        cGuildSkillInfo pSelectInfo = pSCon.GetGuildSkillInfo(CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp);

        // The title backgrounds show only on the header row, where cInfo is null.
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_title_0", GetIndex()), null == cInfo, false);
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_title_1", GetIndex()), null == cInfo, false);
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_title_2", GetIndex()), null == cInfo, false);
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_title_3", GetIndex()), null == cInfo, false);

        // All four highlight lines are hidden on every draw, so a recycled cell never keeps the
        // highlight of the row it showed before. They are switched back on at the end only for the
        // current level.
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_0", GetIndex()), false, false);
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_1", GetIndex()), false, false);
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_2", GetIndex()), false, false);
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_3", GetIndex()), false, false);

        // Column sets 2 and 3 show only for the three percent types. For example, skill_buff_time
        // hides both and leaves only columns 0 and 1.
        pCUI.ActiveUI(pCUI.SbString("guild_skill_help_set_2", GetIndex()), pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_normal ||
                                                                            pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_dungeon ||
                                                                            pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_hellgate, false);
        pCUI.ActiveUI(pCUI.SbString("guild_skill_help_set_3", GetIndex()), pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_normal ||
                                                                            pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_dungeon ||
                                                                            pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_hellgate, false);
        if (cInfo == null)
        {
            // The header row takes its column titles from the selected skill's four code fields.
            pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_0", GetIndex()), pSelectInfo.iCode1);
            pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_1", GetIndex()), pSelectInfo.iCode2);
            pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_2", GetIndex()), pSelectInfo.iCode3);
            pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_3", GetIndex()), pSelectInfo.iCode4);
        }
        else
        {
            // The level column uses a looked-up text and replaces its "[value]" placeholder with
            // the level passed through InsertComma.
            pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_0", GetIndex()), pLCon.GetText(32100506).Replace("[value]", pCUI.InsertComma(cInfo.iLevel.ToString())));
            if (pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_normal ||
                pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_dungeon ||
                pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_hellgate)
            {
                // Each value column is the InsertComma form of the value with "%" appended.
                pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_1", GetIndex()), pCUI.SbString(pCUI.InsertComma(cInfo.iValue1.ToString()), "%"));
                pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_2", GetIndex()), pCUI.SbString(pCUI.InsertComma(cInfo.iValue2.ToString()), "%"));
                pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_3", GetIndex()), pCUI.SbString(pCUI.InsertComma(cInfo.iValue3.ToString()), "%"));
            }
            else if (pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_buff_time)
            {
                // The buff time type appends a looked-up unit text to value 1. Columns 2 and 3 are
                // hidden for this type, so only column 1 is written.
                pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_1", GetIndex()), pCUI.SbString(pCUI.InsertComma(cInfo.iValue1.ToString()), pLCon.GetText(10010733)));
            }
            else if (pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_max_spirit)
            {
                // Max spirit and relic count show value 1 as a plain number, while relic effect
                // (below) appends "%".
                pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_1", GetIndex()), pCUI.SbString(pCUI.InsertComma(cInfo.iValue1.ToString())));
            }
            else if (pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_guildreliccount)
            {
                pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_1", GetIndex()), pCUI.SbString(pCUI.InsertComma(cInfo.iValue1.ToString())));
            }
            else if (pSelectInfo.eType == cGuildSkillInfo.e_Type.skill_guildreliceffect)
            {
                pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_list_1", GetIndex()), pCUI.SbString(pCUI.InsertComma(cInfo.iValue1.ToString()), "%"));
            }
        }


        //Other Process
        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        cGuild pGuild = pInfo.pGuild;
        // If the guild or its skill data is missing, the method returns here, so the highlight
        // lines stay hidden from the reset above.
        if (pGuild == null)
            return;

        cGuild.cGSkill pGSkill = pGuild.pGSkill;
        if (pGSkill == null)
            return;

        // A guild with no entry for the selected skill counts as level 0, so only a row whose
        // iLevel is 0 can then be highlighted.
        cGuild.cSkill pSkill = pGSkill.GetGuildSkill(pSelectInfo.iIndex);
        int iCurrentSkillIndex = 0;
        if (pSkill != null)
        {
            iCurrentSkillIndex = pSkill.iLevel;
        }

        // The header row never highlights, because the match needs a level entry.
        if (cInfo != null && cInfo.iLevel == iCurrentSkillIndex)
        {
            // Each line is switched on only if GetParentActiveUI returns true for it.
            if (pCUI.GetParentActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_0", GetIndex())) == true) 
                pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_0", GetIndex()), true, false);
            if (pCUI.GetParentActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_1", GetIndex())) == true)
                pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_1", GetIndex()), true, false);
            if (pCUI.GetParentActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_2", GetIndex())) == true)
                pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_2", GetIndex()), true, false);
            if (pCUI.GetParentActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_3", GetIndex())) == true)
                pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_list_line_3", GetIndex()), true, false);
        }
    }
}
