/*
 * Fills one row of a stage-choice list for a team. It links the row's button to a click handler on
 * the rotation-strategy UI singleton and stores the row's stage on that button. It highlights the
 * row when that stage equals the stage saved for the chosen team. It labels the row with the stage
 * number, or with a localized text when the stage is zero.
 */
using UnityEngine;

public class CReuseCellUISelectTeamStage : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;

		if ( null == tData )
			return;


		m_CellData = tData;
		int Stage = (int)tData.data;
		byte Team = (byte)tData.data2;

		CUserInfo tUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Team 1 reads the second stage field and team 2 the third. Team 0, and any value other
		// than 1 or 2, keeps the first team's stage.
		int iStage = tUserInfo.iTeam1Stage;
		
		if( Team == 1 )
			iStage = tUserInfo.iTeam2Stage;

		else if( Team == 2 )
			iStage = tUserInfo.iTeam3Stage;
		
		CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		CUI pUi = pControl.pUI;

		pUi.EditButtonLinkScript( pUi.SbString( "btt_select_team_stage" , GetIndex() ) , CSingletonMono<CChildRotationStrategyUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_select_team_stage" , GetIndex() ) , "EH_btn_select_team_stage" , UIButtonMessage.Trigger.OnClick );


		pUi.SetUIData( pUi.SbString( "btt_select_team_stage" , GetIndex() ) , Stage , UIButtonMessage.Trigger.OnClick );
		pUi.ActiveUI( pUi.SbString( "background_select_team_stage_selected" , GetIndex() ) , iStage == Stage  );

		string sText = Stage.ToString();

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// Stage 0 is labelled with a localized text instead of the digit, but its button still
		// carries 0.
		if( 0 == Stage )
			sText = pLanguageControl.GetText(10000519);

		pUi.EditUILabelText( pUi.SbString( "txt_select_team_stage" , GetIndex() ) , sText );
	}
}
