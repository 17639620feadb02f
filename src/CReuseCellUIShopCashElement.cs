/*
 * Fills one row of a ruby cash-shop list and keeps two timers running on it. UpdateData links the
 * buy button to the cash-shop UI singleton with the entry index. It shows the icon, amount and
 * bonus, plus a price chosen by country, and then forces an event check. Update runs both timers
 * on unscaled time. One timer replays a drop tween roughly every five seconds. The other, about
 * once a second, shows an extra-amount label. That label appears only when the user has no entry
 * count for the event and the server time lies within the entry's start and end.
 */
using System;
using UnityEngine;

public class CReuseCellUIShopCashElement : UIReuseScrollViewCell
{
	/// <summary>
	/// The timer starts at 4.5 so the first tween plays about half a second after the cell becomes
	/// active. Resetting to 0 after each play gives the five-second period.
	/// </summary>
	float m_fUpdatePlayTime = 4.5f;
	/// <summary>
	/// UpdateData forces an event refresh, and each refresh resets this timer to 0. Timed refreshes
	/// then come once more than a second of unscaled time has passed.
	/// </summary>
	float m_fUpdateEventTime = 1f;

	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;
		
		if ( null == tData )
			return;


		m_CellData = tData;
		stShopPrice tShopPrice = (stShopPrice)tData.data;

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUi = pLanguageControl.pUI;
		pUi.EditButtonLinkScript( pUi.SbString( "btt_buy_ruby" , GetIndex() ) , CSingletonMono<CChildShopCashUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_buy_ruby" , GetIndex() ) , "EH_btn_Buy" , UIButtonMessage.Trigger.OnClick );
		
		pUi.SetUIData( pUi.SbString( "btt_buy_ruby" , GetIndex() ) ,tShopPrice.iIndex , UIButtonMessage.Trigger.OnClick );

		pUi.EditUISprite( pUi.SbString( "shop_ruby_elementbutton_back" , GetIndex() ) , tShopPrice.strIcon );
		// This assumes the entry has at least one item; the first item's count is the amount
		// shown.
		pUi.EditUILabelText( pUi.SbString( "txt_ruby_num" , GetIndex() ) , pUi.InsertComma(tShopPrice.lstItem[0].iItemCount.ToString()) );
		pUi.EditUILabelText( pUi.SbString( "txt_ruby_money" , GetIndex() ) , 10008566);
		pUi.EditUILabelText( pUi.SbString( "bonus_buy_ruby0" , GetIndex() ) , pUi.SbString( "+" , pUi.InsertComma(tShopPrice.iBonus.ToString()) , " " , pLanguageControl.GetText(10000017) ) );

		string strCounty = CSingleton<CGlobalUI>.Instance.m_strCountry;
		// A country string containing 'ko', 'kr', 'KO' or 'KR' anywhere selects the Korean price
		// fields. Mixed case such as 'Kr' uses the default fields.
		if ( true == strCounty.Contains("ko")|| true == strCounty.Contains("kr")
		|| true == strCounty.Contains("KO")|| true == strCounty.Contains("KR"))
		{
			pUi.EditUILabelText( pUi.SbString( "txt_item_price" , GetIndex() ) , tShopPrice.strPriceCodeKor );
			pUi.EditUILabelText( pUi.SbString( "txt_item_price_num" , GetIndex() ) , tShopPrice.strPriceMoneyKor );	
		}
		else
		{
			pUi.EditUILabelText( pUi.SbString( "txt_item_price" , GetIndex() ) , tShopPrice.strPriceCode );
			pUi.EditUILabelText( pUi.SbString( "txt_item_price_num" , GetIndex() ) , tShopPrice.strPriceMoney );	
		}


		UpdateEventTime( true );
	}

	void Update()
	{
		UpdatePlayTime();
		UpdateEventTime();
	}

	public void UpdatePlayTime()
	{
		m_fUpdatePlayTime += Time.unscaledDeltaTime;
		if (m_fUpdatePlayTime > 5.0f)
		{
			m_fUpdatePlayTime = 0.0f;
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CUI pUi = pLanguageControl.pUI;
			pUi.SetTweenerEnable( pUi.SbString( "sprite_ruby_fx_down" , GetIndex() ) , true , false );
		}
	}

	public void UpdateEventTime(bool bForce=false)
	{
		m_fUpdateEventTime += Time.unscaledDeltaTime;
		if (m_fUpdateEventTime > 1.0f || true == bForce )
		{
			m_fUpdateEventTime = 0.0f;
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CUI pUi = pLanguageControl.pUI;

            // m_CellData stays null until UpdateData stores a row. Calls before then only reset
            // the timer.
            if (null == m_CellData)
            {
                return;
            }

			stShopPrice tShopPrice = (stShopPrice)m_CellData.data;
			// The label is hidden first and stays hidden unless the event check below turns it on.
			pUi.ActiveUI( pUi.SbString( "txt_ruby_event_num" , GetIndex() ) , false );

			CUserInfo tUserInfo =  CSingleton<CClient>.Instance.pUser.pUserInfo;
			long iStartime = tShopPrice.lStartTime;
			int iEventNum= tUserInfo.GetEntryCount( tShopPrice.iEventNo , tShopPrice.iIndex );
			// Only entries with a positive start time and no recorded entries for this event go on
			// to the time-window check.
			if ( 0 == iEventNum && iStartime > 0)
			{
				// Each value is a separate server-time reading. They remain the values used if
				// parsing below throws.
				DateTime tStart = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
				DateTime tEnd = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
				DateTime tServer = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

				string strDateTime_StartTime = tShopPrice.lStartTime.ToString();
				string strDateTime_EndTime = tShopPrice.lEndTime.ToString();

				try
				{
					// Start and end are stored as 14-digit numbers in yyyyMMddHHmmss form. A null
					// format provider means the current culture is used.
					tStart = DateTime.ParseExact(strDateTime_StartTime, "yyyyMMddHHmmss", null);
					tEnd = DateTime.ParseExact(strDateTime_EndTime, "yyyyMMddHHmmss", null);

				}
				catch
				{
				}

				// The window includes both its start and its end.
				pUi.ActiveUI( pUi.SbString( "txt_ruby_event_num" , GetIndex() ) , 
				tStart <= tServer && tServer <= tEnd );

				// The label shows the first item's count again with a '+', so the event adds the
				// base amount once more.
				pUi.EditUILabelText( pUi.SbString( "txt_ruby_event_num" , GetIndex() ) ,
				 pUi.SbString("+" , pUi.InsertComma(tShopPrice.lstItem[0].iItemCount.ToString()) ) );


			}
		}
	}
}
