/*
 * Fills one reusable scroll-list cell that shows a single guild skill as a selectable button. Each
 * widget is found by a base name joined with the cell index, so every cell instance edits only its
 * own copies. The no-argument UpdateData replays the stored cell data, so a refresh redraws with
 * the last data given. The button is wired to the child UI that matches the current help tab, and
 * the skill info is attached as its click data.
 */
using UnityEngine;

// リユースするScrollViewのセル
public class CReuseCellUIGuildSkillHelpButtonElement : UIReuseScrollViewCell
{
    // =============================================================
    // [public : Function] - 初期化
    // =============================================================
    public CReuseCellUIGuildSkillHelpButtonElement() { }

    // =============================================================
    // [public : Function] - データ更新
    // =============================================================
    public override void UpdateData()
    {
        // Redraws with the data stored by the last call; if nothing was stored yet, the cast below
        // gives null and the call returns.
        UpdateData(m_CellData);
    }

    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData cCellData = CellData as CReuseCellData;
        if (null == cCellData)
            return;

        // Stored before the guild checks below, so a later refresh can redraw even when this pass
        // stops early.
        m_CellData = cCellData;

        //child element script
        cGuildSkillInfo cInfo = (cGuildSkillInfo)cCellData.data;

        CSkillControl pSCon = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

        CLanguageControl pLCon = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI pCUI = pLCon.pUI;

        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        cGuild pGuild = pInfo.pGuild;
        // Without a guild or guild skill data, the method returns before any widget is edited, so
        // the recycled cell keeps whatever it showed before.
        if (pGuild == null)
            return;

        cGuild.cGSkill pGSkill = pGuild.pGSkill;
        if (pGSkill == null)
            return;

        //title
        pCUI.EditUILabelText(pCUI.SbString("label_guild_skill_help_button", GetIndex()), cInfo.iCodeName);
        // The selection background shows only when the globally selected help index equals this
        // skill's iIndex.
        pCUI.ActiveUI(pCUI.SbString("Background_guild_skill_help_button_select", GetIndex()), CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp == cInfo.iIndex, false);

        // If the tab is neither help nor contribute, the link target is left unchanged.
        if (CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.help)
            pCUI.EditButtonLinkScript(pCUI.SbString("Btt_guild_skill_help_button", GetIndex()), CSingletonMono<CChildGuildSkillHelpUI>.Instance, UIButtonMessage.Trigger.OnClick);
        else if (CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.contribute)
            pCUI.EditButtonLinkScript(pCUI.SbString("Btt_guild_skill_help_button", GetIndex()), CSingletonMono<CChildGuildSkillContributeUI>.Instance, UIButtonMessage.Trigger.OnClick);

        // Both tabs use this same handler name. The script linked above decides which object
        // receives the click, and SetUIData attaches cInfo to it.
        pCUI.EditButtonLinkFunction(pCUI.SbString("Btt_guild_skill_help_button", GetIndex()), "EH_btn_SelectGuildSkillHelp", UIButtonMessage.Trigger.OnClick);
        pCUI.SetUIData(pCUI.SbString("Btt_guild_skill_help_button", GetIndex()), cInfo, UIButtonMessage.Trigger.OnClick);
    }
}
