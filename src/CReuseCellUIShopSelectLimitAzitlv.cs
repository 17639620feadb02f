/*
 * Fills one row of a list of base-level limits. It links the row's button to the rotation-strategy
 * UI singleton with the row's level as click data. It highlights the row when that level equals
 * the user's saved limit. It labels the row with the level, or with a localized text for level 0.
 */
using UnityEngine;

public class CReuseCellUIShopSelectLimitAzitlv : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;

		if ( null == tData )
			return;

		m_CellData = tData;
		int iAzitlv = (int)tData.data;
		
		CAdvanceControl pControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

		CUI pUi = pControl.pUI;

		pUi.EditButtonLinkScript( pUi.SbString( "btt_select_limit_azitlv" , GetIndex() ) , CSingletonMono<CChildRotationStrategyUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_select_limit_azitlv" , GetIndex() ) , "EH_btn_select_azitlv" , UIButtonMessage.Trigger.OnClick );


		pUi.SetUIData( pUi.SbString( "btt_select_limit_azitlv" , GetIndex() ) ,iAzitlv , UIButtonMessage.Trigger.OnClick );

		CUserInfo tUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// Exactly the row whose value equals the user's saved limit is highlighted, including the
		// 0 row when the limit is 0.
		pUi.ActiveUI( pUi.SbString( "background_select_limit_azitlv_selected" , GetIndex() ) , tUserInfo.iAzitlvLimit == iAzitlv );

		string sText = iAzitlv.ToString();

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// Level 0 shows a localized word instead of '0', but its button still sends 0.
		if( 0 == iAzitlv )
			sText = pLanguageControl.GetText(20000610);

		pUi.EditUILabelText( pUi.SbString( "txt_select_limit_azitlv" , GetIndex() ) , sText );

	}
}
