/*
 * Fills one row of a relic list. It shows the icon, name, level and owned count, and colors the
 * level and rarity by grade. It shows a max marker. It builds two effect texts, an 'exp' line and
 * a 'total' line, from the same localized stat template. Two specific relic indices put their
 * level stats straight into the template. All other relics use a per-level option value for 'exp',
 * and that value times the level stats for 'total'.
 */
using UnityEngine;
using System.Collections.Generic;

public class CReuseCellUIShopArtifactElement : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;
		
		if ( null == tData )
			return;

		m_CellData = tData;
		CItem tItem = (CItem)tData.data;

		
		CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		// The UI object comes from the language control, while grade colors are read from the
		// advance control.
		CUI pUi = pLanguageControl.pUI;
		pUi.EditUISprite( pUi.SbString( "artifact_element_image" , GetIndex() ) , tItem.sRelicInfo.strIcon );
		pUi.EditUILabelText( pUi.SbString( "artifact_element_name" , GetIndex() ) , tItem.sRelicInfo.iCodeName );
		pUi.EditUILabelText( pUi.SbString( "artifact_element_level" , GetIndex() ) , pUi.SbString( "Lv." , pUi.InsertComma(tItem.RelricLevelView().ToString()) ) );
		pUi.SetColor( pUi.SbString( "artifact_element_level" , GetIndex() ) , pControl.GetMasteryColor( tItem.RelricGrade() ) );
		pUi.SetColor( pUi.SbString( "artifact_element_rarity" , GetIndex() ) , pControl.GetMasteryColor( tItem.RelricGrade() ) );
		pUi.EditUILabelText( pUi.SbString( "artifact_element_count" , GetIndex() ) , pLanguageControl.GetText(30060001).Replace("[value]" ,pUi.InsertComma(tItem.iItemCount.ToString()) ) );

		// The marker shows only when the relic has a positive maximum count and RelricMax returns
		// true; a maximum count of zero or less hides it either way.
		bool bRelicMax = ( tItem.sRelicInfo.iMaxCount > 0  && tItem.RelricMax() == true ) ? true : false;
		pUi.ActiveUI( pUi.SbString( "artifact_element_max" , GetIndex() ) , bRelicMax);
		if( tItem.sRelicInfo.iIndex == 900042 || tItem.sRelicInfo.iIndex == 900046 )
		{
			string sExp = pLanguageControl.GetText(tItem.sRelicInfo.iCodeStats);

			sExp = sExp.Replace( "[value1]" , pUi.InsertComma(tItem.RelricLevelStats().ToString()) );

			pUi.EditUILabelText( pUi.SbString( "artifact_element_exp" , GetIndex() ) , sExp );

			string sTotal = pLanguageControl.GetText(tItem.sRelicInfo.iCodeStats);

			// This keeps the text from just after the first comma up to and including the first
			// ']'. For 'a,[value1]' the comma is at 1 and ']' at 9, so Substring(2, 8) yields
			// '[value1]'.
			if( sTotal.Contains( "," ) && sTotal.Contains("]") )
				sTotal = sTotal.Substring( sTotal.IndexOf( "," ) +1 , sTotal.IndexOf("]") - sTotal.IndexOf("," ) );

			sTotal = sTotal.Replace( "[value1]" , pUi.InsertComma(tItem.RelricLevelStats().ToString()) );

			pUi.EditUILabelText( pUi.SbString( "artifact_element_total" , GetIndex() ) , sTotal );
		}
		else
		{
			string sExp = pLanguageControl.GetText(tItem.sRelicInfo.iCodeStats);
			sExp = sExp.Replace( "[value1]" , pUi.InsertComma( CDefine.ToHalfAdjust(tItem.sRelicInfo.fOptionValue1,2).ToString() ) );
			// The 'exp' label keeps only the text before the first '->'.
			if( sExp.Contains("->") )
				sExp = sExp.Substring(0, sExp.IndexOf("->") );
			
			pUi.EditUILabelText( pUi.SbString( "artifact_element_exp" , GetIndex() ) , sExp );

			string sTotal = pLanguageControl.GetText(tItem.sRelicInfo.iCodeStats);

			// This starts one character before the first '[' and stops two characters before '->'.
			// For 'x [value1] -> y', '[' is at 2 and '->' at 11, so Substring(1, 9) gives '
			// [value1]'. That keeps the leading space and drops the one before the arrow.
			if( sTotal.Contains( "[" ) && sTotal.Contains("->") )

				sTotal = sTotal.Substring( sTotal.IndexOf( "[" ) -1 , sTotal.IndexOf("->") -sTotal.IndexOf("[" ) );

			// The total is the level stats multiplied by the option value, passed through
			// ToHalfAdjust with 2 and then comma-grouped.
			sTotal = sTotal.Replace( "[value1]" , pUi.InsertComma(CDefine.ToHalfAdjust(tItem.RelricLevelStats() * tItem.sRelicInfo.fOptionValue1,2).ToString()) );

			sTotal = pUi.SbString( pLanguageControl.GetText(10000142) , " " , sTotal );

			// The cut text keeps its leading space, and joining it after the label and a space can
			// leave two spaces. Only the first such pair loses one character.
			if( sTotal.IndexOf("  ") >= 0 )
				sTotal = sTotal.Remove( sTotal.IndexOf("  ") , 1 );

			pUi.EditUILabelText( pUi.SbString( "artifact_element_total" , GetIndex() ) , sTotal );
		}

	}
}
