/*
 * Fills one row of a start-stage list. It links the button to the rotation-strategy UI singleton,
 * with the row's stage as click data. It highlights the row matching the user's saved start stage,
 * and labels it with the stage number or a localized text for stage 0.
 */
using UnityEngine;

public class CReuseCellUIShopSelectStartStage : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;

		if ( null == tData )
			return;

		m_CellData = tData;
		int iStage = (int)tData.data;
		
		CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		CUI pUi = pControl.pUI;

		pUi.EditButtonLinkScript( pUi.SbString( "btt_select_start_stage" , GetIndex() ) , CSingletonMono<CChildRotationStrategyUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_select_start_stage" , GetIndex() ) , "EH_btn_select_stage" , UIButtonMessage.Trigger.OnClick );


		pUi.SetUIData( pUi.SbString( "btt_select_start_stage" , GetIndex() ) ,iStage , UIButtonMessage.Trigger.OnClick );

		CUserInfo tUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The comparison is against the saved start stage, so only the matching row is
		// highlighted.
		pUi.ActiveUI( pUi.SbString( "background_select_start_stage_selected" , GetIndex() ) , iStage == tUserInfo.iFuryStartStage );

		string sText = iStage.ToString();

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// Stage 0 gets its own localized label, while the button still sends 0.
		if( 0 == iStage )
			sText = pLanguageControl.GetText(32202099);

		pUi.EditUILabelText( pUi.SbString( "txt_select_start_stage" , GetIndex() ) , sText );

	}
}
