/*
 * Fills one row of a list of hunter-level limits. It links the button to the rotation-strategy UI
 * singleton, with the row's level stored as click data. It highlights the row when that level
 * matches the user's saved hunter-level limit. It labels the row with the number, or with a
 * localized text when the level is 0.
 */
using UnityEngine;

public class CReuseCellUIShopSelectLimitHunterlv : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;

		if ( null == tData )
			return;

		m_CellData = tData;
		int iHunterlv = (int)tData.data;
		
		CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		CUI pUi = pControl.pUI;

		pUi.EditButtonLinkScript( pUi.SbString( "btt_select_limit_hunterlv" , GetIndex() ) , CSingletonMono<CChildRotationStrategyUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_select_limit_hunterlv" , GetIndex() ) , "EH_btn_select_hunterlv" , UIButtonMessage.Trigger.OnClick );


		pUi.SetUIData( pUi.SbString( "btt_select_limit_hunterlv" , GetIndex() ) ,iHunterlv , UIButtonMessage.Trigger.OnClick );

		CUserInfo tUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The highlight is on only for the row equal to the saved limit; a saved 0 highlights the
		// 0 row.
		pUi.ActiveUI( pUi.SbString( "background_select_limit_hunterlv_selected" , GetIndex() ) , tUserInfo.iHunterlvLimit == iHunterlv );

		string sText = iHunterlv.ToString();

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// This uses the same localized text as the base-level list for its 0 row.
		if( 0 == iHunterlv )
			sText = pLanguageControl.GetText(20000610);

		pUi.EditUILabelText( pUi.SbString( "txt_select_limit_hunterlv" , GetIndex() ) , sText );
	}
}
