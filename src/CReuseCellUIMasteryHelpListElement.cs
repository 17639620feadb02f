/*
 * Fills one row of the mastery help table from a stMasteryHelp, either as the header row or as a
 * data row for the mastery looked up by help.iIndex. Each row has three columns, and each column
 * has background, title background, selection line and label widgets. bTitle switches between the
 * header and data backgrounds, bSelect shows the selection lines, and data rows show the mastery
 * name, price and total.
 */
using UnityEngine;
using ScottGarland;


public class CReuseCellUIMasteryHelpListElement : UIReuseScrollViewCell
{
	public CReuseCellUIMasteryHelpListElement()
	{

	}
	
	public override void UpdateData()
	{
		UpdateData(m_CellData);
	}

	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cell = CellData as CReuseCellData;

		if(cell == null)
		return;

		m_CellData = cell;

		stMasteryHelp help = (stMasteryHelp)cell.data;

		CSkillControl skillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl advControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CUI uiClass = langControl.pUI;

		stMastery mastery = skillControl.GetMasteryInfo(help.iIndex);

		// Title and data backgrounds are mutually exclusive in every column, because both follow
		// bTitle with opposite values.
		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_title_0", GetIndex()), help.bTitle);
		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_title_1", GetIndex()), help.bTitle);
		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_title_2", GetIndex()), help.bTitle);

		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_0", GetIndex()), !help.bTitle);
		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_1", GetIndex()), !help.bTitle);
		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_2", GetIndex()), !help.bTitle);

		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_line_0", GetIndex()), help.bSelect);
		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_line_1", GetIndex()), help.bSelect);
		uiClass.ActiveUI(uiClass.SbString("Background_mastery_help_list_line_2", GetIndex()), help.bSelect);

		if(help.bTitle)
		{
			// Data rows recolor column 0 by mastery grade, so the header restores the original
			// color before setting its three text codes.
			uiClass.RevertOriginalColor(uiClass.SbString("label_mastery_help_list_0", GetIndex()));
			uiClass.EditUILabelText(uiClass.SbString("label_mastery_help_list_0", GetIndex()), 32100305);
			uiClass.EditUILabelText(uiClass.SbString("label_mastery_help_list_1", GetIndex()), 32101018);
			uiClass.EditUILabelText(uiClass.SbString("label_mastery_help_list_2", GetIndex()), 32101019);
		}
		else
		{
			// A positive master rank appends " +" and the rank to the name text, so rank 2 gives
			// the name followed by " +2". Otherwise only the name code is passed.
			if(mastery.btMasterRank > 0)
			{
				uiClass.EditUILabelText(uiClass.SbString("label_mastery_help_list_0", GetIndex()), uiClass.SbString(langControl.GetText(mastery.iCodeMastery), " +", mastery.btMasterRank));
			}
			else
			{
				uiClass.EditUILabelText(uiClass.SbString("label_mastery_help_list_0", GetIndex()), mastery.iCodeMastery);
			}

			// The label color comes from the mastery's btMastery value.
			uiClass.SetColor(uiClass.SbString("label_mastery_help_list_0", GetIndex()), advControl.GetMasteryColor(mastery.btMastery));

			// Price and total are shown in InsertAlphabet's short form.
			uiClass.EditUILabelText(uiClass.SbString("label_mastery_help_list_1", GetIndex()), uiClass.InsertAlphabet(help.biPrice.ToString()));

			uiClass.EditUILabelText(uiClass.SbString("label_mastery_help_list_2", GetIndex()), uiClass.InsertAlphabet(help.biTotal.ToString()));
		}
	}
}
