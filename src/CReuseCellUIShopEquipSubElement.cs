/*
 * Fills one row of a secondary equipment list that uses the guild-shop UI singleton as its button
 * handler. It resolves icons through the item's extra info and counts how many the user owns. With
 * any owned, it shows that count and tags the button 'gacha'. With none owned, it shows both the
 * honor and the mago price sets and tags the button 'buy'.
 */
using UnityEngine;

public class CReuseCellUIShopEquipSubElement : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;
		
		if ( null == tData )
			return;

		m_CellData = tData;
		stShopItem tShopItem = (stShopItem)tData.data;

		CUserInfo tUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		CItemControl pControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		CUI pUi = pControl.pUI;

		// The record provides the two icons and the index counted against the user's items.
		stEtcInfo tEtcInfo = pControl.GetEtcInfo( tShopItem.iItemIndex );

		pUi.EditButtonLinkScript( pUi.SbString( "btt_buy_equip_sub" , GetIndex() ) , CSingletonMono<CChildGuildShopUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_buy_equip_sub" , GetIndex() ) , "EH_btn_Buy" , UIButtonMessage.Trigger.OnClick );
		
		pUi.SetUIData( pUi.SbString( "btt_buy_equip_sub" , GetIndex() ) , tShopItem.iIndex , UIButtonMessage.Trigger.OnClick );

		pUi.EditUISprite( pUi.SbString( "sprite_equip_sub_image_box" , GetIndex() ) , tEtcInfo.strIcon );
		pUi.EditUISprite( pUi.SbString( "sprite_equip_sub_parts_image" , GetIndex() ) , tEtcInfo.strIcon2 );
		pUi.EditUILabelText( pUi.SbString( "txt_equip_sub_name" , GetIndex() ) , tShopItem.iNameCode );
		pUi.EditUILabelText( pUi.SbString( "txt_equip_sub_exp" , GetIndex() ) , tShopItem.iExplainCode );

		int iItemCount = tUserInfo.GetItemCount(tEtcInfo.iIndex);

		pUi.ActiveUI( pUi.SbString( "equip_sub_have_set" , GetIndex() ) , iItemCount > 0 );
		// When nothing is owned, both purchase sets show at once, and the owned set hides.
		pUi.ActiveUI( pUi.SbString( "equip_sub_honor_buy_set" , GetIndex() ) , iItemCount == 0 );
		pUi.ActiveUI( pUi.SbString( "equip_sub_mago_buy_set" , GetIndex() ) , iItemCount == 0 );

		if ( iItemCount > 0 )
		{
				pUi.EditUILabelText( pUi.SbString( "txt_equip_sub_image_num" , GetIndex() ) , pUi.InsertComma(iItemCount.ToString()) );
				pUi.SetUIData2( pUi.SbString( "btt_buy_equip_sub" , GetIndex() )  , "gacha"  , UIButtonMessage.Trigger.OnClick);
		}
		else
		{
				// Both price labels are filled from the same cash price field, so they always show
				// the same number.
				pUi.EditUILabelText( pUi.SbString( "txt_equip_sub_honor_num" , GetIndex() ) , pUi.InsertComma(tShopItem.iPriceCash.ToString()) );
				pUi.EditUILabelText( pUi.SbString( "txt_equip_sub_mago_num" , GetIndex() ) , pUi.InsertComma(tShopItem.iPriceCash.ToString()) );
				// The 'gacha'/'buy' tag sits beside the entry index and is what the shared buy
				// handler receives as the second value.
				pUi.SetUIData2( pUi.SbString( "btt_buy_equip_sub" , GetIndex() )  , "buy"  , UIButtonMessage.Trigger.OnClick);
		}


	}
}
