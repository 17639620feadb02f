/*
 * Fills one row of an equipment shop whose buy button is handled by the guild-shop UI singleton.
 * It looks up the item's extra info for two icons and then reads how many of that item the user
 * owns. With any owned, it shows the owned count and tags the button 'gacha'. Otherwise it shows
 * the cash price and tags the button 'buy'. The button always carries the shop entry index as its
 * main data.
 */
using UnityEngine;

public class CReuseCellUIShopEquipElement : UIReuseScrollViewCell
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

		// The returned record supplies both icons and the index used for the ownership count
		// below.
		stEtcInfo tEtcInfo = pControl.GetEtcInfo( tShopItem.iItemIndex );

		pUi.EditButtonLinkScript( pUi.SbString( "btt_buy_equip" , GetIndex() ) , CSingletonMono<CChildGuildShopUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_buy_equip" , GetIndex() ) , "EH_btn_Buy" , UIButtonMessage.Trigger.OnClick );
		
		pUi.SetUIData( pUi.SbString( "btt_buy_equip" , GetIndex() ) , tShopItem.iIndex , UIButtonMessage.Trigger.OnClick );

		pUi.EditUISprite( pUi.SbString( "sprite_equip_image_box" , GetIndex() ) , tEtcInfo.strIcon );
		pUi.EditUISprite( pUi.SbString( "sprite_equip_parts_image" , GetIndex() ) , tEtcInfo.strIcon2 );
		pUi.EditUILabelText( pUi.SbString( "txt_equip_name" , GetIndex() ) , tShopItem.iNameCode );
		pUi.EditUILabelText( pUi.SbString( "txt_equip_exp" , GetIndex() ) , tShopItem.iExplainCode );

		// The count is looked up by the index of the record GetEtcInfo returned.
		int iItemCount = tUserInfo.GetItemCount(tEtcInfo.iIndex);

		// The owned set and the price set are alternatives: a count above zero shows the first and
		// a count of zero shows the second.
		pUi.ActiveUI( pUi.SbString( "equip_have_set" , GetIndex() ) , iItemCount > 0 );
		pUi.ActiveUI( pUi.SbString( "equip_ruby_set" , GetIndex() ) , iItemCount == 0 );

		if ( iItemCount > 0 )
		{
				pUi.EditUILabelText( pUi.SbString( "txt_equip_image_num" , GetIndex() ) , pUi.InsertComma(iItemCount.ToString()) );
				// This second value is stored beside the entry index and tells the shared buy
				// handler which path applies.
				pUi.SetUIData2( pUi.SbString( "btt_buy_equip" , GetIndex() )  , "gacha"  , UIButtonMessage.Trigger.OnClick);
		}
		else
		{
				pUi.EditUILabelText( pUi.SbString( "txt_equip_ruby_num" , GetIndex() ) , pUi.InsertComma(tShopItem.iPriceCash.ToString()) );
				pUi.SetUIData2( pUi.SbString( "btt_buy_equip" , GetIndex() )  , "buy"  , UIButtonMessage.Trigger.OnClick);
		}

	}
}
