/*
 * Fills one row of an oblivion-stone shop list and replays a drop tween on a timer. UpdateData
 * links the buy button to the oblivion-shop UI singleton, with the entry index as click data. It
 * shows the icon, the first item's count, the bonus, and a price picked by the country string.
 * Update moves the timer forward by unscaled time, so the effect keeps playing while game time is
 * paused.
 */
using UnityEngine;

public class CReuseCellUIShopOblivionElement : UIReuseScrollViewCell
{
	/// <summary>
	/// Starting at 4.5 means the first tween plays about half a second after activation. Each play
	/// resets the timer to 0, giving a five-second period.
	/// </summary>
	float m_fUpdatePlayTime = 4.5f;//망각석 획득 시 이펙트 출력 시간

	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;
		
		if ( null == tData )
			return;


		m_CellData = tData;
		stShopPrice tShopPrice = (stShopPrice)tData.data;

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUi = pLanguageControl.pUI;
		pUi.EditButtonLinkScript( pUi.SbString( "btt_buy_oblivion" , GetIndex() ) , CSingletonMono<CChildShopOblivionUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_buy_oblivion" , GetIndex() ) , "EH_btn_Buy" , UIButtonMessage.Trigger.OnClick );
		
		pUi.SetUIData( pUi.SbString( "btt_buy_oblivion" , GetIndex() ) ,tShopPrice.iIndex , UIButtonMessage.Trigger.OnClick );

		pUi.EditUISprite( pUi.SbString( "shop_oblivion_elementbutton_back" , GetIndex() ) , tShopPrice.strIcon );
		// This assumes the entry lists at least one item; the first item's count is the amount
		// shown.
		pUi.EditUILabelText( pUi.SbString( "txt_oblivion_num" , GetIndex() ) , pUi.InsertComma(tShopPrice.lstItem[0].iItemCount.ToString()) );
		pUi.EditUILabelText( pUi.SbString( "txt_oblivion_money" , GetIndex() ) , 32101020);
		pUi.EditUILabelText( pUi.SbString( "bonus_buy_oblivion0" , GetIndex() ) , pUi.SbString( "+" , pUi.InsertComma(tShopPrice.iBonus.ToString()) , " " , pLanguageControl.GetText(10000017) ) );


		string strCounty = CSingleton<CGlobalUI>.Instance.m_strCountry;
		// A country string containing 'ko', 'kr', 'KO' or 'KR' picks the Korean price fields. Any
		// other string, including mixed case, uses the default ones.
		if ( true == strCounty.Contains("ko")|| true == strCounty.Contains("kr")
		|| true == strCounty.Contains("KO")|| true == strCounty.Contains("KR"))
		{
			pUi.EditUILabelText( pUi.SbString( "txt_oblivion_price" , GetIndex() ) , tShopPrice.strPriceCodeKor );
			pUi.EditUILabelText( pUi.SbString( "txt_oblivion_price_num" , GetIndex() ) , tShopPrice.strPriceMoneyKor );	
		}
		else
		{
			pUi.EditUILabelText( pUi.SbString( "txt_oblivion_price" , GetIndex() ) , tShopPrice.strPriceCode );
			pUi.EditUILabelText( pUi.SbString( "txt_oblivion_price_num" , GetIndex() ) , tShopPrice.strPriceMoney );	
		}

	}

	void Update()
	{
		UpdatePlayTime();
	}

	public void UpdatePlayTime()
	{
		// Unscaled delta time keeps this timer counting when Time.timeScale is 0.
		m_fUpdatePlayTime += Time.unscaledDeltaTime;
		// The strict > 5.0 test fires the tween on the first frame past five seconds. Any excess
		// beyond five seconds is dropped by the reset to 0.
		if (m_fUpdatePlayTime > 5.0f)
		{
			m_fUpdatePlayTime = 0.0f;
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CUI pUi = pLanguageControl.pUI;
			pUi.SetTweenerEnable( pUi.SbString( "sprite_oblivion_fx_down" , GetIndex() ) , true , false );
		}
	}
}
