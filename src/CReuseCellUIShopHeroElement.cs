/*
 * Fills one slot of a hero shop grid, where data holds this slot's entry and data2 the full entry
 * list. A slot whose index is at or past the list count shows a placeholder button and stops
 * there. Other slots link the buy button to the hero-shop UI singleton with the whole entry as
 * click data. They disable the button when the user already has the hero, and show class and
 * gender marks, image, name, price and type.
 */
using UnityEngine;
using System.Collections.Generic;

public class CReuseCellUIShopHeroElement : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;
		
		if ( null == tData )
			return;


		m_CellData = tData;
		stShopPrice tShopPrice = (stShopPrice)tData.data;

		List<stShopPrice> lstShopPrice = (List<stShopPrice>)tData.data2;

		CUserInfo tUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		CCharacterControl pControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

		CUI pUi = pControl.pUI;

		// For a list of 5 entries, slots with Index 0 to 4 show the buy button, and slots with
		// Index 5 and up show the placeholder.
		pUi.ActiveUI( pUi.SbString( "btt_buy_hero" , GetIndex() ) , lstShopPrice.Count > tData.Index );
		pUi.ActiveUI( pUi.SbString( "btt_buy_no_hero" , GetIndex() ) , !(lstShopPrice.Count > tData.Index) );

		// This return comes before any field of the entry is used, so placeholder slots read only
		// the list.
		if ( lstShopPrice.Count <= tData.Index )
			return;

		// The entry's bonus field is the character index used for this lookup.
		stCharacterInfo tCI = pControl.GetCharacterInfo(tShopPrice.iBonus);

		pUi.EditButtonLinkScript( pUi.SbString( "btt_buy_hero" , GetIndex() ) , CSingletonMono<CChildShopHeroUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_buy_hero" , GetIndex() ) , "EH_btn_BuyCharacter" , UIButtonMessage.Trigger.OnClick );
		
		pUi.SetUIData( pUi.SbString( "btt_buy_hero" , GetIndex() ) , tShopPrice , UIButtonMessage.Trigger.OnClick );

		// The button stays visible but is disabled for a hero the user already owns.
		pUi.SetUIButtonEnabled( pUi.SbString( "btt_buy_hero" , GetIndex() ) ,!tUserInfo.CheckCharacter(tCI.iIndex));


		// Sprite names are 'job_mark0' followed by a number. Class uses the tank/deal value, and
		// gender uses its value plus 4, so gender 1 gives 'job_mark05'.
		pUi.EditUISprite( pUi.SbString( "sprite_hero_job" , GetIndex() ) , pUi.SbString( "job_mark0" , (byte)tCI.eTankDeal ) );
		pUi.EditUISprite( pUi.SbString( "sprite_hero_sex" , GetIndex() ) , pUi.SbString( "job_mark0" , (byte)tCI.eGender + 4) );

		pUi.EditUISprite( pUi.SbString( "sprite_hero_image" , GetIndex() ) , tShopPrice.strIcon );
		pUi.EditUILabelText( pUi.SbString( "txt_hero_name" , GetIndex() ) , tShopPrice.iCodeName );
		pUi.EditUILabelText( pUi.SbString( "txt_item_price_hero" , GetIndex() ) , pUi.SbString( pUi.InsertComma(tShopPrice.iPriceCash.ToString())  )  );
		pUi.EditUILabelText( pUi.SbString( "txt_hero_type" , GetIndex() ) , tCI.iCodeTankDeal );
	}
}
