/*
 * Shows queued package shop offers one after another in a popup. Callers queue shop indexes with
 * AddShopIndex. Each Start call first stores a day key for the offer just shown if the checkbox is
 * ticked, then pops the next index and draws it, or removes the popup when the queue is empty.
 * Plain packages are drawn by OneItem with a single buy button; ultra packages are drawn by
 * TwoItem with two products from the active event. The close button, Escape and BuyAfterProcess
 * all lead back to Start, so closing an offer moves on to the next one.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class CChildPackageAdsUI : CChildUI
{
	/// <summary>
	/// Shop index of the offer on screen; Start reads it before replacing it, so the checkbox step
	/// always concerns the offer shown before the call.
	/// </summary>
	private int							m_iShopIndex;
	/// <summary>
	/// First-in, first-out queue of offers still to show; AddShopIndex appends and Start takes from
	/// the front.
	/// </summary>
	private List<int>					m_lstShopIndex = new List<int>();
	
	void OnDestory()
	{
	}
	
	void Awake()
	{
	}
	
	public void Start()
	{
		string strSuffix = "_ads";
		
		// 체크박스가 눌렸을 경우 오늘 더이상 보지 않기
		if( m_CUI.GetUICheckbox( m_CUI.SbString( "checkbox_event_package", strSuffix ) ) )
		{
			// The key is added first so the indexed assignment below has an entry; if the checkbox
			// is ticked before any offer has been shown, the entry is stored under index 0.
			if( !CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.ContainsKey( m_iShopIndex ) )
				CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.Add( m_iShopIndex, 0 );

			DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			// Server time is formatted as yyyyMMdd and parsed into an int, so later days compare
			// as larger numbers; SaveAccount then persists the dictionary.
			int iOldTime = int.Parse( serverTime.ToString( "yyyyMMdd" ) );
			CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey[ m_iShopIndex ] = iOldTime;
			CSingleton<CFileControl>.Instance.SaveAccount();
		}
		
		// 혹시 모를 일을 대비해서
		if( m_lstShopIndex.Count == 0 )
		{
			// With nothing queued the popup is removed, and m_iShopIndex keeps the last shown
			// index.
			m_CUI.RemovePopupUI( "demong_event_package_set(Clone)", true );
			return;
		}
		
		m_iShopIndex = m_lstShopIndex[ 0 ];
		m_lstShopIndex.RemoveAt( 0 );
		
		if( m_CUI.GetUI( m_CUI.SbString( "demong_event_package_set(Clone)", strSuffix ) ) == null )
		{
			GameObject goNew = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/demong_event_package_set" ) );
			m_CUI.AddDynamicUI( goNew.transform, "Anchor", strSuffix );
			m_CUI.AddPopupUI( goNew.name, CChildUI.EChildID.packageAds );
		}
		else
		{
			m_CUI.SetPopupChildID( m_CUI.SbString( "demong_event_package_set(Clone)", strSuffix ), CChildUI.EChildID.packageAds );
		}
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close_event_package_set", strSuffix ), this, UIButtonMessage.Trigger.OnClick );
		// Close is linked to Start itself, so pressing it records the checkbox choice for this
		// offer and shows the next queued one.
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close_event_package_set", strSuffix ), "Start", UIButtonMessage.Trigger.OnClick );
		
		// Exactly one of the two layouts is active, chosen by IsUltraPackage for the current
		// index.
		m_CUI.ActiveUI( m_CUI.SbString( "event_set_buy", strSuffix ), !CDefine.IsUltraPackage( m_iShopIndex ) );
		m_CUI.ActiveUI( m_CUI.SbString( "event_set_buy_double", strSuffix ), CDefine.IsUltraPackage( m_iShopIndex ) );

		if( !CDefine.IsUltraPackage( m_iShopIndex ) )				OneItem();
		else														TwoItem();
		
		// The checkbox is reset to ticked each time an offer is drawn, so unless the player
		// unticks it, the next Start stores a day key for this offer.
		m_CUI.SetUICheckbox( m_CUI.SbString( "checkbox_event_package",strSuffix ), true );
	}
	
	/// <summary>
	/// Draws a single-product offer for m_iShopIndex: a language-specific background, the icon
	/// sprite, the price labels and a buy button carrying the shop index.
	/// </summary>
	private void OneItem()
	{
		string strSuffix = "_ads";
		
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
		COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		
		// @@ 언어 설정
		string strLang = "_en";
		// Korean uses no suffix, and any language other than the four checked falls back to _en.
		if( cOptionControl.eLang == COptionControl.E_LANG.LANG_KOR )			strLang = string.Empty;
		else if( cOptionControl.eLang == COptionControl.E_LANG.LANG_JAP )		strLang = "_jp";
		else if( cOptionControl.eLang == COptionControl.E_LANG.LANG_CHI )		strLang = "_cn";
		else if( cOptionControl.eLang == COptionControl.E_LANG.LANG_TAI )		strLang = "_tw";

		// @@ 배경
		m_CUI.ActiveUI( m_CUI.SbString( "Background_event_package_en", strSuffix ), strLang == "_en" );
		m_CUI.ActiveUI( m_CUI.SbString( "Background_event_package", strSuffix ), strLang == string.Empty );
		m_CUI.ActiveUI( m_CUI.SbString( "Background_event_package_jp", strSuffix ), strLang == "_jp" );
		m_CUI.ActiveUI( m_CUI.SbString( "Background_event_package_cn", strSuffix ), strLang == "_cn" );
		m_CUI.ActiveUI( m_CUI.SbString( "Background_event_package_tw", strSuffix ), strLang == "_tw" );
		
		stShopPrice cShopPrice = cShopControl.GetShopCash( m_iShopIndex );
		
		// Both the target sprite name and the icon name take the language suffix; for example, _jp
		// targets Background_event_package_jp and loads the icon name followed by _jp.
		m_CUI.EditUISprite( m_CUI.SbString( "Background_event_package", strLang, strSuffix ), m_CUI.SbString( cShopPrice.strIcon, strLang ) );
		
		string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;		
		// Korean price fields are used when the country string contains ko or kr in lower or upper
		// case; otherwise the default price fields are used.
		if( strCountry.Contains("ko")||strCountry.Contains("kr")||strCountry.Contains("KO")||strCountry.Contains("KR") )
		{
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_event_package_price", strSuffix ), cShopPrice.strPriceCodeKor );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_event_package_price_num", strSuffix ), cShopPrice.strPriceMoneyKor );			
		}
		else
		{
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_event_package_price", strSuffix ), cShopPrice.strPriceCode );
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_event_package_price_num", strSuffix ), cShopPrice.strPriceMoney );	
		}
		
        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_event_package", strSuffix ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_event_package", strSuffix ), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick );
		// The shop index stored on the button is what EH_btn_Buy reads back on click.
		m_CUI.SetUIData( m_CUI.SbString( "Btt_event_package", strSuffix ), cShopPrice.iIndex, UIButtonMessage.Trigger.OnClick );
	}

	/// <summary>
	/// Draws the two-product event layout: the event date text, language banners, two product slots
	/// with price and bought state, and the bottom banner.
	/// </summary>
	private void TwoItem()
	{
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		cEvent cEventData = cItemControl.GetEventBuyDouble();
		// 이벤트가 없으면 리턴
		if( cEventData == null )
		{
			// With no event, Start is called to move on to the next queued offer instead of
			// drawing this layout.
			Start();
			return;
		}

		string strSuffix = "_ads";
		CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;		// 유저 정보
		
		DateTime dtStart = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		// If the event's start or end value does not parse as yyyyMMddHHmmss, the current server
		// time is kept in its place.
		try{	dtStart = DateTime.ParseExact(cEventData.lStartTime.ToString(), "yyyyMMddHHmmss", null);	}catch{}
		
		DateTime dtEnd = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		try{   dtEnd = DateTime.ParseExact(cEventData.lEndTime.ToString(), "yyyyMMddHHmmss", null);   }catch{}
		
		// 날짜 적용
		CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		string strFormat = cLang.GetText( 32202087 );
		
		// When the text has [value1][value2] side by side, month and day are zero-padded and
		// joined by a slash, so month 3 and day 7 give 03/07; otherwise each placeholder gets the
		// unpadded number.
		if( strFormat.Contains("[value1][value2]") )
		{
			string str01 = dtStart.Month.ToString();
			string str02 = dtStart.Day.ToString();
			
			if( str01.Length == 1 )		str01 = "0"+str01;
			if( str02.Length == 1 )		str02 = "0"+str02;
			
			strFormat = strFormat.Replace( "[value1][value2]", m_CUI.SbString( str01, "/", str02 ) );
		}
		else
		{
			strFormat = strFormat.Replace( "[value1]", dtStart.Month.ToString() );
			strFormat = strFormat.Replace( "[value2]", dtStart.Day.ToString() );
		}
		
        TimeSpan span = dtEnd - dtStart;
		// [value3] gets the event length in days; a 36-hour span gives TotalDays 1.5, which is
		// passed through ToHalfAdjust with 1.
		strFormat = strFormat.Replace( "[value3]", CDefine.ToHalfAdjust( span.TotalDays, 1 ).ToString() );
		
		m_CUI.EditUILabelText( m_CUI.SbString( "buy_double_name", strSuffix ), strFormat );
		
		// 배경 변경
		COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		// Korean and Japanese have their own banners; every other language uses the _en banners.
		if( cOptionControl.eLang == COptionControl.E_LANG.LANG_KOR )
		{
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_event_banner01", strSuffix ), cEventData.strBannerUI_1 );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_event_banner02", strSuffix ), cEventData.strBannerUI_2 );
		}
		else if( cOptionControl.eLang == COptionControl.E_LANG.LANG_JAP )
		{
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_event_banner01", strSuffix ), cEventData.strBannerUI_1_jp );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_event_banner02", strSuffix ), cEventData.strBannerUI_2_jp );
		}
		else
		{
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_event_banner01", strSuffix ), cEventData.strBannerUI_1_en );
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_event_banner02", strSuffix ), cEventData.strBannerUI_2_en );
		}

		// @@ 상품 정보
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
		stShopPrice? sShopPrice = null;
		
		// 상품1
		sShopPrice = cShopControl.GetShopCash( cEventData.iShopItem );
		// A product is drawn only if its shop index is positive; otherwise its slot is left as it
		// was.
		if( sShopPrice.iIndex > 0 )
		{
			// Press and release go to the parent UI's detail handlers with the shop index as data,
			// while click goes to this class's EH_btn_Buy.
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "buy_double_set_0", strSuffix ), m_CUI, UIButtonMessage.Trigger.OnPress );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "buy_double_set_0", strSuffix ), "EH_btn_PressLimitDetail", UIButtonMessage.Trigger.OnPress );
			m_CUI.SetUIData( m_CUI.SbString( "buy_double_set_0", strSuffix ), sShopPrice.iIndex, UIButtonMessage.Trigger.OnPress );
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "buy_double_set_0", strSuffix ), m_CUI, UIButtonMessage.Trigger.OnRelease );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "buy_double_set_0", strSuffix ), "EH_btn_ReleaseLimitDetail", UIButtonMessage.Trigger.OnRelease );
			
			m_CUI.EditButtonLinkScript( m_CUI.SbString("btn_item_buy_double_element_0",strSuffix), this, UIButtonMessage.Trigger.OnClick );
	        m_CUI.EditButtonLinkFunction( m_CUI.SbString("btn_item_buy_double_element_0",strSuffix), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick );
	        m_CUI.SetUIData( m_CUI.SbString("btn_item_buy_double_element_0",strSuffix), sShopPrice.iIndex, UIButtonMessage.Trigger.OnClick );
			
			string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;				
			if( strCountry.Contains("ko")||strCountry.Contains("kr")||strCountry.Contains("KO")||strCountry.Contains("KR") )
			{
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_USD_0", strSuffix ), sShopPrice.strPriceCodeKor );
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_cash_0", strSuffix ), sShopPrice.strPriceMoneyKor );
			}
			else
			{
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_USD_0", strSuffix ), sShopPrice.strPriceCode );
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_cash_0", strSuffix ), sShopPrice.strPriceMoney );
			}
			
			// A product counts as bought when the one-time purchase dictionary holds its index
			// with a value above 0; in that case the buy button is disabled and the price labels
			// give way to the complete marker.
			bool bCheck = cUserInfo.dicBuyPackageOnlyOneItem.ContainsKey( sShopPrice.iIndex ) && cUserInfo.dicBuyPackageOnlyOneItem[ sShopPrice.iIndex ] > 0;
			
			m_CUI.SetUIButtonEnabled( m_CUI.SbString("btn_item_buy_double_element_0",strSuffix), !bCheck );
			m_CUI.ActiveUI( m_CUI.SbString( "item_buy_double_element_USD_0", strSuffix ), !bCheck );
			m_CUI.ActiveUI( m_CUI.SbString( "item_buy_double_element_cash_0", strSuffix ), !bCheck );
			m_CUI.ActiveUI( m_CUI.SbString( "item_buy_double_element_complete_0", strSuffix ), bCheck );
		}
		
		// 상품2
		sShopPrice = cShopControl.GetShopCash( cEventData.iShopItem2 );
		// The second product follows the same steps as the first, using the element names ending
		// in _1.
		if( sShopPrice.iIndex > 0 )
		{
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "buy_double_set_1", strSuffix ), m_CUI, UIButtonMessage.Trigger.OnPress );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "buy_double_set_1", strSuffix ), "EH_btn_PressLimitDetail", UIButtonMessage.Trigger.OnPress );
			m_CUI.SetUIData( m_CUI.SbString( "buy_double_set_1", strSuffix ), sShopPrice.iIndex, UIButtonMessage.Trigger.OnPress );
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "buy_double_set_1", strSuffix ), m_CUI, UIButtonMessage.Trigger.OnRelease );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "buy_double_set_1", strSuffix ), "EH_btn_ReleaseLimitDetail", UIButtonMessage.Trigger.OnRelease );
			
			m_CUI.EditButtonLinkScript( m_CUI.SbString("btn_item_buy_double_element_1",strSuffix), this, UIButtonMessage.Trigger.OnClick );
	        m_CUI.EditButtonLinkFunction( m_CUI.SbString("btn_item_buy_double_element_1",strSuffix), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick );
	        m_CUI.SetUIData( m_CUI.SbString("btn_item_buy_double_element_1",strSuffix), sShopPrice.iIndex, UIButtonMessage.Trigger.OnClick );
			
			string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
			if( strCountry.Contains("ko")||strCountry.Contains("kr")||strCountry.Contains("KO")||strCountry.Contains("KR") )
			{
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_USD_1", strSuffix ), sShopPrice.strPriceCodeKor );
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_cash_1", strSuffix ), sShopPrice.strPriceMoneyKor );
			}
			else
			{
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_USD_1", strSuffix ), sShopPrice.strPriceCode );
				m_CUI.EditUILabelText( m_CUI.SbString( "item_buy_double_element_cash_1", strSuffix ), sShopPrice.strPriceMoney );
			}
			
			bool bCheck = cUserInfo.dicBuyPackageOnlyOneItem.ContainsKey( sShopPrice.iIndex ) && cUserInfo.dicBuyPackageOnlyOneItem[ sShopPrice.iIndex ] > 0;
			
			m_CUI.SetUIButtonEnabled( m_CUI.SbString("btn_item_buy_double_element_1",strSuffix), !bCheck );
			m_CUI.ActiveUI( m_CUI.SbString( "item_buy_double_element_USD_1", strSuffix ), !bCheck );
			m_CUI.ActiveUI( m_CUI.SbString( "item_buy_double_element_cash_1", strSuffix ), !bCheck );
			m_CUI.ActiveUI( m_CUI.SbString( "item_buy_double_element_complete_1", strSuffix ), bCheck );
		}		
		
		// 하단 배너
		cShopControl.UpdateShopBanner( true );
		// The banner list is refreshed before the first banner is read for the bottom sprite.
		stShopBanner cShopBanner = cShopControl.GetShopBanner( 0 );
		m_CUI.EditUISprite( m_CUI.SbString( "sprite_back_buy_double", strSuffix ), cShopBanner.strUI );
	}
	
	/// <summary>
	/// While the OK popup named with the appended index exists, this returns false and leaves the
	/// offer alone; otherwise it calls Start to advance or close and returns true.
	/// </summary>
	public override bool					Escape()
	{
		// 상세정보가 떠있으면 현재 UI가 아닌 다른놈 escape
		int iIndex = 9999;
		string name = "popup_set_ok(Clone)" + iIndex;
		if( m_CUI.GetUI( name ) != null )
			return false;
		
		Start();
		return true;
	}
	
	void EH_btn_Buy( object data )
	{
		// Reads the shop index stored on the clicked button by OneItem or TwoItem; with no data
		// there is nothing to buy.
		object oData = m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		if( oData == null ) return;
		
		// Clicks within 0.1 s of the last recorded press on the same button are dropped, so a
		// press at 5.00 s blocks a second one at 5.05 s.
		if( Time.unscaledTime <= m_CUI.GetUserPressedTime( ((GameObject)data).name ) + 0.1f )	return;
		m_CUI.SetUserPressedTime( ((GameObject)data).name );
		
		int iIndex = (int)oData;
		
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
		stShopPrice sShopPrice = cShopControl.GetShopCash( iIndex );
		
		// An index of 0 from GetShopCash is treated as not found.
		if( sShopPrice.iIndex == 0 ) return;
		
		// Diamond items are handed to the parent UI and return before the card effect below.
		if( sShopPrice.bDiamondItem )
		{
			m_CUI.EH_btn_Buy_Diamond( sShopPrice );
			return;
		}
		else
		{
			CDefine.DebugLog( "sShopPrice.iIndex : " + sShopPrice.iIndex );
			CDefine.DebugLog( "sShopPrice.strSkuCode : " + sShopPrice.strSkuCode );

			// Other purchases go to EH_btn_GoKCoin when bBillingThird is set, and otherwise to
			// BillingManager.Purchase with a freshly generated Guid.
			if( CSingleton<CGlobalUI>.Instance.bBillingThird )		m_CUI.EH_btn_GoKCoin(sShopPrice);
			else
			{
				BillingManager.Instance.Purchase(sShopPrice.iIndex, sShopPrice.strSkuCode, Guid.NewGuid(), false);
			}
		}

		CSingleton<CGlobalUI>.Instance.AddSelectCardEffect( m_CUI, data );
	}
	
	// 구매후 처리
	public void BuyAfterProcess( stShopPrice sShopPrice )
	{
		// After a purchase, an ultra offer is redrawn by TwoItem unless both listed package keys
		// are present in the dictionary, in which case Start moves on; other offers move on
		// directly.
		if( CDefine.IsUltraPackage( m_iShopIndex ) )
		{
			// 모든 상품을 구입했으면 여기서 창을 닫고
			CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			if( cUserInfo.dicBuyPackageOnlyOneItem.ContainsKey( CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_ULTRA_2 ) &&
				cUserInfo.dicBuyPackageOnlyOneItem.ContainsKey( CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_SUPER_2 ) )	Start();
			else																			TwoItem();
		}
		else
		{
			Start();
		}
		
		CLanguageControl cLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		string strMessage = m_CUI.SbString( cLangControl.GetText( 10006043 ), "\n\n", cLangControl.GetText( sShopPrice.iCodeName ), "\n\n" , cLangControl.GetText( 20001628 ), "\n", cLangControl.GetText( 20001629 ) );
		// For indexes 700 and 773 and for ultra and super packages, the message drops the last two
		// text lines.
		if( sShopPrice.iIndex == 700 || sShopPrice.iIndex == 773 || CDefine.IsUltraPackage( sShopPrice.iIndex ) || CDefine.IsSuperPackage( sShopPrice.iIndex ) )
		{
			strMessage = m_CUI.SbString( cLangControl.GetText( 10006043 ), "\n\n", cLangControl.GetText( sShopPrice.iCodeName ) );
		}
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( strMessage, 0, "RemovePopupUI", m_CUI );
	}
	
	public void AddShopIndex( int iIndex )
	{
		// Offers are shown in the order they are added.
		m_lstShopIndex.Add( iIndex );
	}
}
