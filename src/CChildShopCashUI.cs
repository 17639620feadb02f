/*
 * Shows the cash shop popup. Start creates or reuses the shop set, marks the cash tab, saves the
 * account and starts InitScroll, which fills a reusable scroll grid with one cell per cash price
 * entry. Update drives UpdateEventTime, which about once a second shows or hides an event banner
 * based on the first price entry's times. EH_btn_Buy debounces clicks and starts a purchase, and
 * BuyAfterProcess rebuilds the grid, updates the cash label and reports the item received.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;

public class CChildShopCashUI : CChildUI {

	void OnDestroy () {
	}

	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
		
		// Only the first creation registers the popup, requests Tapjoy store content and refreshes
		// the shop banner; an existing set is just re-tagged as shopCash.
		if( m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
		{		
			GameObject obj = ( GameObject )Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
			
			m_CUI.AddDynamicUI(obj.transform, "Anchor", string.Empty);
			
			m_CUI.AddPopupUI(obj.name, EChildID.shopCash);
            if(!TapjoyManager.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store))
            {                            
            }

            CShopControl pShopControl = (CShopControl)CClient.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

            pShopControl.UpdateShopBanner(true);
		}
		else
		{
			m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", EChildID.shopCash);
		}

		CGlobalUI.Instance.eShopTab = CGlobalUI.e_ShopTab.cash;
		CFileControl.Instance.SaveAccount();
		CommonShopUI(CGlobalUI.Instance.eShopTab);
		
		StartCoroutine(InitScroll(0.0f));	
	}

	public override bool Escape()
	{	
		return false;
	}	
	
	// Update is called once per frame
	void Update () {

		UpdateEventTime();
		
	}
	
	/// <summary>
	/// Starts at 1.0, so the first Update with a positive frame delta already passes the threshold
	/// and the banner is set without a one-second wait.
	/// </summary>
	float m_fUpdateEventTime = 1.0f;

	public void UpdateEventTime()
	{
		// Unscaled time keeps the check running while Time.timeScale is 0.
		m_fUpdateEventTime += Time.unscaledDeltaTime;
		
		if( m_fUpdateEventTime > 1.0f )
		{
			m_fUpdateEventTime = 0.0f;
			
			CShopControl pShopControl = (CShopControl)CClient.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
			List<stShopPrice> lstShopPrice	= pShopControl.GetShopPriceList(stShopPrice.e_EtcType.cash);
			
			// Only the first cash entry drives the banner, so the list must not be empty.
			stShopPrice sShopPrice = lstShopPrice[ 0 ];
			
			// The panel is hidden first, so it stays hidden when lStartTime is 0.
			m_CUI.ActiveUI(m_CUI.SbString("shop_ruby_event_panel" ), false );
			
			if( sShopPrice.lStartTime > 0 )
			{
				DateTime dtStart = CWebManager.newInstance.GetServerTime2();
				DateTime dtEnd = CWebManager.newInstance.GetServerTime2();
				DateTime dtCur = CWebManager.newInstance.GetServerTime2();
				
				string strStartTime = sShopPrice.lStartTime.ToString();
				string strEndTime = sShopPrice.lEndTime.ToString();
				
				// Times are yyyyMMddHHmmss numbers. If parsing throws, any value not yet parsed
				// keeps the server time read above.
				try {
					dtStart = DateTime.ParseExact(strStartTime, "yyyyMMddHHmmss", null);
					dtEnd = DateTime.ParseExact(strEndTime, "yyyyMMddHHmmss", null);
				} catch {
					
				}

				// Keeps the yyyyMMdd digits and inserts at offset 6 before offset 4, so the first
				// insert does not shift the second, giving yyyy.MM.dd.
				strStartTime = strStartTime.Substring(0, 8);
				strStartTime = strStartTime.Insert(6, ".");
				strStartTime = strStartTime.Insert(4, ".");
				
				strEndTime = strEndTime.Substring(0, 8);
				strEndTime = strEndTime.Insert(6, ".");
				strEndTime = strEndTime.Insert(4, ".");
	
				CLanguageControl pLanguage	= (CLanguageControl)CClient.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );

				// The banner is visible only while server time lies between start and end,
				// inclusive.
				m_CUI.ActiveUI(m_CUI.SbString("shop_ruby_event_panel" ), dtStart <= dtCur && dtCur <= dtEnd, false);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_shop_ruby_event"), m_CUI.SbString(pLanguage.GetText(32100728), " ", strStartTime, " ~ ", strEndTime));
			}
		}
	}
	
	IEnumerator InitScroll( float fDelay )
	{
        yield return new WaitForSeconds(fDelay);

		string strUIGrid = "shop_ruby_set_grid";
		
        if (m_CUI.GetUI(strUIGrid) == null)
			yield break;
		
		CShopControl pShopControl = (CShopControl)CClient.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
		List<stShopPrice> lstShopPrice	= pShopControl.GetShopPriceList(stShopPrice.e_EtcType.cash);

		// Only indexes below iCellCount get a physical cell attached. The grid then fills cells
		// from the CReuseCellData items added below, each keyed by list position i.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		
		m_CUI.UIReuseGridClearItem(strUIGrid, false);
		
		for( int i = 0; i < lstShopPrice.Count; i++ )
		{
			stShopPrice pShopPrice = null;
			
			if( i < lstShopPrice.Count)
			{
				pShopPrice = lstShopPrice[i];
			}
			
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, pShopPrice, null, null), false);
			
			if( i < iCellCount )
			{
				if(m_CUI.GetUI(m_CUI.SbString("shop_element_ruby(Clone)", i)) == null)
				{
					UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
					
					m_CUI.AddDynamicUI(pCell, strUIGrid, i.ToString());
					
					pCell.SetIndex(i.ToString());
				}
			}
		}
		
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	void EH_btn_Buy( object data )
	{
		// Ignores buttons with no stored data and repeat presses on the same button within 0.1 s
		// of unscaled time.
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

		if( Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f )
			return;
		
		m_CUI.SetUserPressedTime(((GameObject)data).name);

		int iIndex = ( int )m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );

		CShopControl pShopControl = (CShopControl)CClient.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
		
		stShopPrice sShopPrice = pShopControl.GetShopCash( iIndex );
		
		// An entry whose iIndex is 0 counts as not found.
		if( sShopPrice.iIndex == 0 )
			return;

		CDefine.DebugLog( string.Format( "sShopPrice.iIndex : {0}", sShopPrice.iIndex) );
		CDefine.DebugLog( string.Format( "sShopPrice.strSkuCode : {0}", sShopPrice.strSkuCode ) );
		
		// bBillingThird routes the purchase to the third-party flow; otherwise BillingManager
		// receives a fresh Guid for each purchase.
		if( CGlobalUI.Instance.bBillingThird)
		{
			m_CUI.EH_btn_GoKCoin( sShopPrice );
		}
		else
		{
			BillingManager.Instance.Purchase(sShopPrice.iIndex, sShopPrice.strSkuCode, Guid.NewGuid(), false);
		}

		CGlobalUI.Instance.AddSelectCardEffect(m_CUI, data);
	}

	/// <summary>
	/// Reads only the first item of the purchased entry, so lstItem must not be empty. The result
	/// popup's OK calls RemovePopupUI on m_CUI.
	/// </summary>
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
		StartCoroutine(InitScroll(0.0f));
		
		m_CUI.EditUILabelText("txt_ruby_image002", m_CUI.InsertComma(CClient.Instance.pUser.pUserInfo.GetCash().ToString()));
		
		CLanguageControl pLanguage	= (CLanguageControl)CClient.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		
		int iItemIndex = sShopPrice.lstItem[0].iItemIndex;
		
		BigInteger iItemCount = sShopPrice.lstItem[0].iItemCount;
		
		CItemControl pItemControl	= (CItemControl)CClient.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		 
		stEtcInfo sEtcInfo  = pItemControl.GetEtcInfo(iItemIndex);
 		
		string strMessage = m_CUI.SbString(
                                pLanguage.GetText(10006043)
                       , "\n\n", pLanguage.GetText(sEtcInfo.iCodeName)
                       , " x ", m_CUI.InsertComma(iItemCount.ToString()), "\n"	
                       , "\n", pLanguage.GetText(20001628)
                       , "\n", pLanguage.GetText(20001629));

		CGlobalUI.Instance.NGUIPopupSetOk(strMessage, 0, "RemovePopupUI", m_CUI);
	}
}
