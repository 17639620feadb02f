/*
 * Runs the daily-package tab of the shop. Start creates the shop prefab once, or re-registers the
 * existing clone, then marks the day tab as current, saves the account and restores the panel's
 * horizontal scroll. InitScrollDay fills slot i of the package grid from the daily price list: buy
 * button, price, limit text, and the extra checkboxes and select buttons that appear once packages
 * 804 or 808 are owned. Update calls ResetDisplay on the first frame only, and calls
 * UpdatePlayTime every frame, which refreshes the grid every 5 s of unscaled time. Each button
 * handler reads the value stored on the clicked object with SetUIData, writes it to user or option
 * data and saves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CChildShopDayUI : CChildUI
{
	/// <summary>
	/// Starts at 4.5 so the first refresh in UpdatePlayTime comes after just over 0.5 s. After that
	/// it restarts from 0, so later refreshes come every 5 s.
	/// </summary>
	float m_fUpdatePlayTime_Day = 4.5f;
	/// <summary>
	/// Set on the first Update, so ResetDisplay runs from Update only once. Later refreshes come
	/// from the timer.
	/// </summary>
	bool m_bUpdate;

	/// <summary>
	/// Read by InitScrollDay to decide whether the start-stage list is shown and its cells
	/// re-activated. EH_btn_select_stage and EH_btn_Buy set it to false.
	/// </summary>
	bool bSelectStage;
	/// <summary>
	/// Controls visibility of the camp-level limit list in InitScrollDay. EH_btn_select_azitlv and
	/// EH_btn_Buy set it to false.
	/// </summary>
	bool bSelectAzitvlv;
	/// <summary>
	/// Controls visibility of the hunter-level limit list in InitScrollDay. Cleared by the stage
	/// and hunter-level select handlers and by EH_btn_Buy.
	/// </summary>
	bool bSelectHunterlv;

	void OnDestroy()
	{
	}

	void Awake()
	{
	}

	/// <summary>
	/// Called from Start, from the first Update, from every 5 s tick and from BuyAfterProcess. Each
	/// call reapplies the common shop layout for the current tab and rebuilds every package slot.
	/// </summary>
	public void ResetDisplay() 
	{
		CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);
		
		InitScrollDay(0);
	}
	
	// Use this for initialization
	void Start ()
	{
		// Unity names an instantiated copy with a "(Clone)" suffix, so this lookup tells whether
		// the shop set already exists. If it does, only its popup child ID is set again.
		if (m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
		{
			GameObject uiTemp =  (UnityEngine.GameObject)Instantiate(
				ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
			
			m_CUI.AddDynamicUI(uiTemp.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(uiTemp.name, CChildUI.EChildID.shopDay);

            if (!CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store)) { }

            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			// The banner update and store content request run only when the prefab is newly
			// created here.
			pShopControl.UpdateShopBanner(true);
		}
		else
		{
			m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", CChildUI.EChildID.shopDay);
		}

		// Stores day as the current tab and saves the account, so CommonShopUI below and later
		// sessions use it.
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.day;
		CSingleton<CFileControl>.Instance.SaveAccount();

		CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);
		ResetDisplay();

		// The grid is laid out before the saved x is applied, so the position refers to the final
		// content. The coroutine then clamps the panel inside its bounds in case the saved x lies
		// beyond the content.
		m_CUI.SetUIGridRepositionNow("shop_package_30day_set_grid");
		Vector3 v3PanelPos = m_CUI.GetUIScrollViewLastPos("shop_package_30day_set_panel");
		v3PanelPos.x = CSingleton<CGlobalUI>.Instance.fshop_package_30day_set_panelX;
		m_CUI.SetUIScrollViewLastPos("shop_package_30day_set_panel", v3PanelPos);
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(
			"shop_package_30day_set_panel", 0));
	}

	/// <summary>
	/// Returns false on every call, so escape is not handled by this tab.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	// Update is called once per frame
	void Update ()
	{
		// Runs every frame with false. InitScrollDay makes the same call with true after a
		// rebuild.
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, false);
		
		UpdatePlayTime();
		
		if(m_bUpdate)
			return;
		
		m_bUpdate = true;
		
		ResetDisplay();
	}
	
	public void UpdatePlayTime()
	{
		// Uses unscaled time so the timer keeps running when Time.timeScale is 0.
		m_fUpdatePlayTime_Day += Time.unscaledDeltaTime;
		if(5f < m_fUpdatePlayTime_Day)
		{
			ResetDisplay();
			m_fUpdatePlayTime_Day = 0;
			
			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

			List<stShopPrice> lstShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.daily);
			
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			
			DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			
			// Uses the same limit rules as InitScrollDay. On each tick, slot i's fx tweener is
			// enabled only where the package can still be shown. This loop never disables a
			// tweener.
			for(int i = 0; i < lstShopPrice.Count; i++)
			{
				stShopPrice shopPrice = lstShopPrice[i];
				
				// A package is limited when the user has a positive recorded value for its index.
				// Package 807 stores a count. Other packages store a yyyyMMddHHmmss time.
				bool bLimit = pUserInfo.dicBuyPackageDayItem.ContainsKey(shopPrice.iIndex) && pUserInfo.dicBuyPackageDayItem[shopPrice.iIndex] > 0;
				
				bool bShow = !bLimit;
				
				if(bLimit)
				{
					stEtcInfo pEtcInfo_Buy = pItemControl.GetEtcInfo(shopPrice.lstItem[0].iItemIndex);
					
					// The count is compared with fEtcValue. A count of 3 against 5 stays shown,
					// and 6 against 5 hides the slot. When fEtcValue is 0 or less, a limited slot
					// stays hidden.
					if(shopPrice.iIndex == 807)
					{
						if(0 < pEtcInfo_Buy.fEtcValue)
						{
							bShow = (pUserInfo.dicBuyPackageDayItem[shopPrice.iIndex] <= pEtcInfo_Buy.fEtcValue);
						}
					}
					else
					{
						// If parsing fails, today keeps the server time, so the difference is 0
						// and the slot shows whenever fEtcValue is positive.
						DateTime today = dtServerTime;
						try{ today = DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[shopPrice.iIndex].ToString(), "yyyyMMddHHmmss", null); }
						catch{}

						if(0 < pEtcInfo_Buy.fEtcValue)
						{
							// Positive when the stored time is after server time. A stored time
							// 3600 s ahead with fEtcValue 7200 gives 3600 ≤ 7200, so the slot
							// shows.
							TimeSpan foo = today - dtServerTime;
							bShow = (foo.TotalSeconds <= pEtcInfo_Buy.fEtcValue);
						}
					}
				}

				if(bShow)
				{
					m_CUI.SetTweenerEnable("sprite_package_30day_fx_down" + i, true, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns without changes if the grid object is not loaded. Slot suffix i follows the order of
	/// the daily price list, so list order decides which UI slot each package fills.
	/// </summary>
	void InitScrollDay(float fDelay)
	{
		if(m_CUI.GetUI("shop_package_30day_set_grid") == null)
			return;
		
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CLanguageControl pLangConfig = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		
		List<stShopPrice> lstShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.daily);
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		DateTime dtServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

		for(int i = 0; i < lstShopPrice.Count; i++)
		{
			stShopPrice shopPrice = lstShopPrice[i];
			
			// Wires each buy button to EH_btn_Buy on this component. The package index is stored
			// as click data, and EH_btn_Buy uses it to look up the price entry.
			m_CUI.EditButtonLinkScript("btt_buy_package_30day" + i, this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction("btt_buy_package_30day" + i, "EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData("btt_buy_package_30day" + i, shopPrice.iIndex, UIButtonMessage.Trigger.OnClick);
			
			bool bLimit = pUserInfo.dicBuyPackageDayItem.ContainsKey(shopPrice.iIndex) && pUserInfo.dicBuyPackageDayItem[shopPrice.iIndex] > 0;
			
			bool bEnable = !bLimit;
			
			if(bLimit)
			{
				stEtcInfo pEtcInfo_Buy = pItemControl.GetEtcInfo(shopPrice.lstItem[0].iItemIndex);
				
				if(shopPrice.iIndex == 807)
				{
					// For 807 the label shows the stored count, with commas, in place of [value]
					// in text 30090025.
					m_CUI.EditUILabelText("txt_package_30day_level" + i, pLangConfig.GetText(30090025).Replace("[value]", m_CUI.InsertComma(pUserInfo.dicBuyPackageDayItem[shopPrice.iIndex].ToString())));
					
					if(0 < pEtcInfo_Buy.fEtcValue)
					{
						bEnable = (pUserInfo.dicBuyPackageDayItem[shopPrice.iIndex] <= pEtcInfo_Buy.fEtcValue);
					}
				}
				else
				{
					DateTime today = dtServerTime;
					// Same parse fallback as UpdatePlayTime. If parsing fails, the limit label
					// shows the current server time.
					try{ today = DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[shopPrice.iIndex].ToString(), "yyyyMMddHHmmss", null); }
					catch{}

					m_CUI.EditUILabelText("txt_package_30day_level" + i,m_CUI.GetLimitDate(today));
					
					if(0 < pEtcInfo_Buy.fEtcValue)
					{
						TimeSpan foo = today - dtServerTime;
						bEnable = (foo.TotalSeconds <= pEtcInfo_Buy.fEtcValue);
					}
				}
			}

			// Diamond items show the diamond sprite and hide the currency-code label. Other items
			// do the reverse.
			m_CUI.ActiveUI("sprite_package_diamond_30day" + i, shopPrice.bDiamondItem, false);
			m_CUI.ActiveUI("txt_package_30day_price" + i, !shopPrice.bDiamondItem, false);
			
			if(shopPrice.bDiamondItem)
			{
				m_CUI.EditUILabelText("txt_package_30day_price_num" + i, m_CUI.InsertComma(shopPrice.iPriceKCoin.ToString()));
			}
			else
			{
				string country = CSingleton<CGlobalUI>.Instance.m_strCountry;
				// Only "ko"/"kr" in all-lowercase or all-uppercase form select the Korean price
				// strings. Mixed case falls through to the default strings.
				if(country.Contains("ko") || country.Contains("kr") ||
				   country.Contains("KO") || country.Contains("KR"))
				{
					m_CUI.EditUILabelText("txt_package_30day_price" + i, shopPrice.strPriceCodeKor);
					m_CUI.EditUILabelText("txt_package_30day_price_num" + i, shopPrice.strPriceMoneyKor);
				}
				else
				{
					m_CUI.EditUILabelText("txt_package_30day_price" + i, shopPrice.strPriceCode);
					m_CUI.EditUILabelText("txt_package_30day_price_num" + i, shopPrice.strPriceMoney);
				}
			}
			
			// The 802/803 checks below can still disable this button afterwards, so this line must
			// come before them.
			m_CUI.SetUIButtonEnabled("btt_buy_package_30day" + i, bEnable);
			
			m_CUI.EditUILabelText("txt_package_30day_name" + i, shopPrice.iCodeName);
			m_CUI.EditUILabelText("txt_package_30day_exp" + i, shopPrice.iCodeCaption);
			
			// 802 and 803 exclude each other. Owning one disables the other's button and shows
			// help text naming it. An active ultra_pack boost also disables the button. When both
			// reasons apply, the two help lines are joined with a newline.
			if(shopPrice.iIndex == 802)
			{
				bool bButtonDis = pUserInfo.dicBuyPackageDayItem.ContainsKey(803) && pUserInfo.dicBuyPackageDayItem[803] > 0;
				
				m_CUI.ActiveUI("txt_package_30day_help" + i, bButtonDis, false);
				m_CUI.EditUILabelText("txt_package_30day_help" + i, pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(30090010)));
				
				if(bButtonDis)
				{
					m_CUI.SetUIButtonEnabled("btt_buy_package_30day" + i, false);
				}
				
				bool bBoost = pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack) > 0;
				
				if(bBoost)
				{
					m_CUI.ActiveUI("txt_package_30day_help" + i, bBoost, false);
					if(bButtonDis)
					{
						m_CUI.EditUILabelText("txt_package_30day_help" + i, pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(30090010)) + "\n" + pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(32202081)));
					}
					else
					{
						m_CUI.EditUILabelText("txt_package_30day_help" + i, pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(32202081)));
					}
					m_CUI.SetUIButtonEnabled("btt_buy_package_30day" + i, false);
				}
			}
			else if(shopPrice.iIndex ==803)
			{
				// Mirror of the 802 branch, checking ownership of 802 and naming text 30090009.
				bool bButtonDis = pUserInfo.dicBuyPackageDayItem.ContainsKey(802) && pUserInfo.dicBuyPackageDayItem[802] > 0;
				
				m_CUI.ActiveUI("txt_package_30day_help" + i, bButtonDis, false);
				m_CUI.EditUILabelText("txt_package_30day_help" + i, pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(30090009)));
				
				if(bButtonDis)
				{
					m_CUI.SetUIButtonEnabled("btt_buy_package_30day" + i, false);
				}
				
				bool bBoost = pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack) > 0;
				
				if(bBoost)
				{
					m_CUI.ActiveUI("txt_package_30day_help" + i, bBoost, false);
					if(bButtonDis)
					{
						m_CUI.EditUILabelText("txt_package_30day_help" + i, pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(30090009)) + "\n" + pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(32202081)));
					}
					else
					{
						m_CUI.EditUILabelText("txt_package_30day_help" + i, pLangConfig.GetText(32101036).Replace("[value]", pLangConfig.GetText(32202081)));
					}
					m_CUI.SetUIButtonEnabled("btt_buy_package_30day" + i, false);
				}
			}
			// The level/limit label is visible only for limited packages.
			m_CUI.ActiveUI("txt_package_30day_level" + i, bLimit, false);
		}

		//sort pack
		bool bHidden = pUserInfo.dicBuyPackageDayItem.ContainsKey(804) && pUserInfo.dicBuyPackageDayItem[804] > 0;
		
		m_CUI.ActiveUI("sort_set_30day_checkbox3" , bHidden, true);
		m_CUI.EditButtonLinkScript("shop_package_30day_checkbox3", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("shop_package_30day_checkbox3", "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("shop_package_30day_checkbox3", 8040, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2("shop_package_30day_checkbox3", "3", UIButtonMessage.Trigger.OnClick);
		if(bHidden)
		{
			// The saved check state is restored only when the checkbox is shown.
			m_CUI.SetUICheckbox("shop_package_30day_checkbox3", pOptionControl.GetPackCheck(8040), true);
		}

		m_CUI.ActiveUI("sort_set_30day_checkbox3_2" , bHidden, true);
		m_CUI.EditButtonLinkScript("shop_package_30day_checkbox3_2", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("shop_package_30day_checkbox3_2", "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("shop_package_30day_checkbox3_2", 8041, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2("shop_package_30day_checkbox3_2", "3_2", UIButtonMessage.Trigger.OnClick);
		if(bHidden)
		{
			m_CUI.SetUICheckbox("shop_package_30day_checkbox3_2", pOptionControl.GetPackCheck(8041), true);
		}

		m_CUI.ActiveUI("btt_buy_select_limit_azitlv3" , bHidden, true);
		// These buttons are linked to m_CUI, not this component, and open the autolvup strategy
		// screen through it.
		m_CUI.EditButtonLinkScript("btt_buy_select_limit_azitlv3", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("btt_buy_select_limit_azitlv3", "EH_btn_GoRotationStrategy", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("btt_buy_select_limit_azitlv3", CGlobalUI.e_Strategy.autolvup, UIButtonMessage.Trigger.OnClick);
		
		m_CUI.ActiveUI("reuse_scroll_set_limit_azitlv", bSelectAzitvlv, false);
		
		// Existing reuse cells are re-activated only while the list is flagged open. The list
		// object itself is set active or inactive just above.
		int cnt = m_CUI.GetUIReuseGridCellCount("select_limit_azitlv_grid");
		
		if(bSelectAzitvlv)
		{
	        for (int i = 0; i < cnt; i++ )
	        {
	            m_CUI.ActiveUI("element_select_limit_azitlv(Clone)" + i, true, true);
	        }
		}

		m_CUI.ActiveUI("btt_buy_select_limit_hunterlv3" , bHidden, true);
		m_CUI.EditButtonLinkScript("btt_buy_select_limit_hunterlv3", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("btt_buy_select_limit_hunterlv3", "EH_btn_GoRotationStrategy", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("btt_buy_select_limit_hunterlv3", CGlobalUI.e_Strategy.autolvup, UIButtonMessage.Trigger.OnClick);
		
		m_CUI.ActiveUI("reuse_scroll_set_limit_hunterlv", bSelectHunterlv, false);
		
		cnt = m_CUI.GetUIReuseGridCellCount("select_limit_hunterlv_grid");
		if(bSelectHunterlv)
		{
	        for (int i = 0; i < cnt; ++i )
	        {
	            m_CUI.ActiveUI("element_select_limit_hunterlv(Clone)" + i, true, true);
	        }
		}
		
		// Owning 808 reveals the checkbox7 pair (keys 8080/8081, suffixes "7"/"7_2") and the
		// start-stage button, which opens the autofury strategy.
		bool bSet = pUserInfo.dicBuyPackageDayItem.ContainsKey(808) && pUserInfo.dicBuyPackageDayItem[808] > 0;
		
		m_CUI.ActiveUI("sort_set_30day_checkbox7" , bSet, true);
		m_CUI.EditButtonLinkScript("shop_package_30day_checkbox7", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("shop_package_30day_checkbox7", "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("shop_package_30day_checkbox7", 8080, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2("shop_package_30day_checkbox7", "7", UIButtonMessage.Trigger.OnClick);
		if(bSet)
		{
			m_CUI.SetUICheckbox("shop_package_30day_checkbox7", pOptionControl.GetPackCheck(8080), true);
		}

		m_CUI.ActiveUI("sort_set_30day_checkbox7_2" , bSet, true);
		m_CUI.EditButtonLinkScript("shop_package_30day_checkbox7_2", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("shop_package_30day_checkbox7_2", "EH_btn_CheckSortPack", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("shop_package_30day_checkbox7_2", 8081, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2("shop_package_30day_checkbox7_2", "7_2", UIButtonMessage.Trigger.OnClick);
		if(bSet)
		{
			m_CUI.SetUICheckbox("shop_package_30day_checkbox7_2", pOptionControl.GetPackCheck(8081), true);
		}

		m_CUI.ActiveUI("btt_buy_select_start_stage7" , bSet, true);
		m_CUI.EditButtonLinkScript("btt_buy_select_start_stage7", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("btt_buy_select_start_stage7", "EH_btn_GoRotationStrategy", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData("btt_buy_select_start_stage7", CGlobalUI.e_Strategy.autofury, UIButtonMessage.Trigger.OnClick);
		
		m_CUI.ActiveUI("reuse_scroll_set_start_stage", bSelectStage, false);
		
		cnt = m_CUI.GetUIReuseGridCellCount("select_fury_start_stage_grid");
		if(bSelectStage)
		{
	        for (int i = 0; i < cnt; i++ )
	        {
	            m_CUI.ActiveUI("element_select_start_stage(Clone)" + i, true, true);
	        }
		}
		
		// The scroll is clamped and the grid repositioned after all slots change, because hidden
		// or revealed help labels and checkboxes can change the content size.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(
			"shop_package_30day_set_panel", 0));
		
		m_CUI.SetUIGridRepositionNow("shop_package_30day_set_grid");

		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, true);
	}
	
	void EH_btn_popup_start_stage()
	{
	}
	
	/// <summary>
	/// Waits fDelay, shows the list, then refills the grid with one cell per 100 stages from 0 up
	/// to iTotalMaxStage. For example, 350 gives 350/100 = 3, so there are cells 0..3 with values
	/// 0, 100, 200 and 300.
	/// </summary>
	IEnumerator InitScrollSelectStartStage(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		m_CUI.ActiveUI("reuse_scroll_set_start_stage", true, false);
		
		string strUIGrid = "select_fury_start_stage_grid";
		
		if(m_CUI.GetUI(strUIGrid) == null)
			yield break;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Cell count is read before the grid is cleared. Only that many UI cells are created, and
		// only if missing. The reuse grid recycles them for the remaining items.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		
		m_CUI.UIReuseGridClearItem(strUIGrid, true);

		int iMaxStage = pUserInfo.iTotalMaxStage;
		List<int> lstSetStage = new List<int>();
		
		for(int i = 0; i <= iMaxStage/100; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, i*100));
			
			if(i < iCellCount)
			{
				if(m_CUI.GetUI("element_select_start_stage(Clone)"+i) == null)
				{
					UIReuseScrollViewCell uiReuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
					m_CUI.AddDynamicUI(uiReuseScrollViewCell, strUIGrid, i.ToString());	
					uiReuseScrollViewCell.SetIndex(i.ToString());
				}
			}
		}

		// Restores the saved vertical scroll, stored by EH_btn_select_stage, before the cells are
		// filled with data.
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos("select_fury_start_stage_panel");
		v3LastPos.y = CSingleton<CGlobalUI>.Instance.fselect_fury_start_stageY;
		m_CUI.SetUIReuseScrollViewLastPos("select_fury_start_stage_panel", v3LastPos);

		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}
	
	/// <summary>
	/// Ignores clicks with no stored data and repeat presses on the same object within 0.1 s. The
	/// chosen value becomes iFuryStartStage.
	/// </summary>
	void EH_btn_select_stage(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		if(Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
			return;

		m_CUI.SetUserPressedTime(((GameObject)data).name);

		int iData = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pUserInfo.iFuryStartStage = iData;
		
		// The scroll y is saved only when the panel exists and is active, so a hidden panel does
		// not overwrite the stored position.
		if(m_CUI.GetUI("select_fury_start_stage_panel") != null && m_CUI.GetActiveUI("select_fury_start_stage_panel"))
		{
			CSingleton<CGlobalUI>.Instance.fselect_fury_start_stageY = m_CUI.GetUIReuseScrollViewLastPos("select_fury_start_stage_panel").y;
		}

		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		bSelectHunterlv = false;
		bSelectStage = false;
	}
	
	void EH_btn_popup_AzitLV()
	{
		m_CUI.EH_btn_GoRotationStrategy(CGlobalUI.e_Strategy.autolvup);
	}
	
	/// <summary>
	/// Builds one cell per 10 hunter levels, not stages. For example, iMaxHunterLevel 47 gives
	/// cells 0..4 with values 0 to 40. Scroll y comes from fselect_azit_lv_limitY.
	/// </summary>
	IEnumerator InitScrollSelectAzitLV(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		m_CUI.ActiveUI("reuse_scroll_set_limit_azitlv", true, false);

		string strUIGrid = "select_limit_azitlv_grid";
		
		if(m_CUI.GetUI(strUIGrid) == null)
			yield break;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		
		m_CUI.UIReuseGridClearItem(strUIGrid, true);
		
		int iMaxStage = pUserInfo.iTotalMaxStage;
		List<int> lstSetStage = new List<int>();
		
		for(int i = 0; i <= pUserInfo.iMaxHunterLevel/10; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, i * 10));
			
			if(i < iCellCount)
			{
				if(m_CUI.GetUI("element_select_limit_azitlv(Clone)"+i) == null)
				{
					UIReuseScrollViewCell uiReuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
					m_CUI.AddDynamicUI(uiReuseScrollViewCell, strUIGrid, i.ToString());	
					uiReuseScrollViewCell.SetIndex(i.ToString());
				}
			}
		}
		
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos("select_limit_azitlv_panel");
		v3LastPos.y = CSingleton<CGlobalUI>.Instance.fselect_azit_lv_limitY;
		m_CUI.SetUIReuseScrollViewLastPos("select_limit_azitlv_panel", v3LastPos);
		
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}
	
	/// <summary>
	/// Same guard and debounce as the stage handler. Stores the value as iAzitlvLimit, saves the
	/// list's scroll y, saves the file and closes the list flag.
	/// </summary>
	void EH_btn_select_azitlv(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		if(Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
			return;

		m_CUI.SetUserPressedTime(((GameObject)data).name);
		
		int iData = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pUserInfo.iAzitlvLimit = iData;
		
		if(m_CUI.GetUI("select_limit_azitlv_panel") != null && m_CUI.GetActiveUI("select_limit_azitlv_panel"))
		{
			CSingleton<CGlobalUI>.Instance.fselect_azit_lv_limitY = m_CUI.GetUIReuseScrollViewLastPos("select_limit_azitlv_panel").y;
		}

		CSingleton<CFileControl>.Instance.SaveFile(false, false);

		bSelectAzitvlv = false;
	}
	
	void EH_btn_popup_HunterLV()
	{
		m_CUI.EH_btn_GoRotationStrategy(CGlobalUI.e_Strategy.autolvup);
	}
	
	/// <summary>
	/// Same fill as the camp-level list, but the last scroll position is read before the grid is
	/// cleared. Only y is then replaced from fselect_hunter_lv_limitY.
	/// </summary>
	IEnumerator InitScrollSelectHunterLV(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		m_CUI.ActiveUI("reuse_scroll_set_limit_hunterlv", true, false);
		
		string strUIGrid = "select_limit_hunterlv_grid";
		
		if(m_CUI.GetUI(strUIGrid) == null)
			yield break;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos("select_limit_hunterlv_panel");
		
		m_CUI.UIReuseGridClearItem(strUIGrid, true);
		
		int iMaxStage = pUserInfo.iTotalMaxStage;
		List<int> lstSetStage = new List<int>();
		
		for(int i = 0; i <= pUserInfo.iMaxHunterLevel/10; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, i * 10));
			
			if(i < iCellCount)
			{
				if(m_CUI.GetUI("element_select_limit_hunterlv(Clone)"+i) == null)
				{
					UIReuseScrollViewCell uiReuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
					m_CUI.AddDynamicUI(uiReuseScrollViewCell, strUIGrid, i.ToString());	
					uiReuseScrollViewCell.SetIndex(i.ToString());
				}
			}
		}
		
		v3LastPos.y = CSingleton<CGlobalUI>.Instance.fselect_hunter_lv_limitY;
		m_CUI.SetUIReuseScrollViewLastPos("select_limit_hunterlv_panel", v3LastPos);
		
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}
	
	/// <summary>
	/// Stores iHunterlvLimit. Unlike the other select handlers, it also hides its list object
	/// directly before saving.
	/// </summary>
	void EH_btn_select_hunterlv(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		if(Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
			return;

		m_CUI.SetUserPressedTime(((GameObject)data).name);
		
		int iData = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		pUserInfo.iHunterlvLimit = iData;
		
		if(m_CUI.GetUI("select_limit_hunterlv_panel") != null && m_CUI.GetActiveUI("select_limit_hunterlv_panel"))
		{
			CSingleton<CGlobalUI>.Instance.fselect_hunter_lv_limitY = m_CUI.GetUIReuseScrollViewLastPos("select_limit_hunterlv_panel").y;
		}

		m_CUI.ActiveUI("reuse_scroll_set_limit_hunterlv", false, false);

		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		
		bSelectHunterlv = false;

	}
	
	/// <summary>
	/// Has no debounce. The checkbox is read after the click and stored under the option key.
	/// Unchecking 8040 or 8041 sends OnPress false to the matching level-up button if it is held
	/// down, releasing it. Keys 8080/8081 only store the state.
	/// </summary>
	void EH_btn_CheckSortPack(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		
		int iData = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		string strData = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		
		pOptionControl.SetPackCheck(iData, m_CUI.GetUICheckbox("shop_package_30day_checkbox" + strData));
		
		if(!pOptionControl.GetPackCheck(iData))
		{
			if(iData == 8040)
			{
				if(m_CUI.GetUIButtonPressed("btt_lvup_set5"))
				{
					UnityEngine.Component uiComponent = m_CUI.GetUI("btt_lvup_set5");
					if (uiComponent != null)
					{
						UICamera.Notify(uiComponent.gameObject, "OnPress", false);
					}
				}
			}
			else if(iData == 8041)
			{
				if(m_CUI.GetUIButtonPressed("Btt_levelup_all_set"))
				{
					UnityEngine.Component uiComponent = m_CUI.GetUI("Btt_levelup_all_set");
					if (uiComponent != null)
					{
						UICamera.Notify(uiComponent.gameObject, "OnPress", false);
					}
				}
			}
		}
		 
		CSingleton<CFileControl>.Instance.SaveAccount();
	}

	/// <summary>
	/// The list flags are cleared before the guards, so any open selection list closes even when
	/// the press is ignored.
	/// </summary>
	void EH_btn_Buy(object data)
	{
		bSelectHunterlv = false;
		bSelectAzitvlv = false;
		bSelectStage = false;

		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		if(Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
			return;

		m_CUI.SetUserPressedTime(((GameObject)data).name);
		
		int iIAPId = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopPrice sShopPrice = pShopControl.GetShopCash(iIAPId);
		
		// A price entry whose iIndex is 0 stops the purchase here.
		if(sShopPrice.iIndex == 0)
			return;

		// Diamond items go to m_CUI's diamond purchase and return before the card effect is added.
		if(sShopPrice.bDiamondItem)
		{
			m_CUI.EH_btn_Buy_Diamond(sShopPrice);
			return;
		}

		CDefine.DebugLog("sShopPrice.iIndex : " + sShopPrice.iIndex);
		CDefine.DebugLog("sShopPrice.strSkuCode : " + sShopPrice.strSkuCode);

		// With third-party billing the purchase goes through EH_btn_GoKCoin. Otherwise
		// BillingManager is called with a new Guid on each press.
		if(CSingleton<CGlobalUI>.Instance.bBillingThird)
		{
			m_CUI.EH_btn_GoKCoin(sShopPrice);
		}
		else
		{
			BillingManager.Instance.Purchase(sShopPrice.iIndex, sShopPrice.strSkuCode, Guid.NewGuid());
		}

		CSingleton<CGlobalUI>.Instance.AddSelectCardEffect(m_CUI, data);
	}
	
	/// <summary>
	/// Rebuilds the grid so limits reflect the purchase, updates the cash label, and shows an OK
	/// popup. The popup text is text 10006043, a blank line, then the package name. OK calls
	/// RemovePopupUI on m_CUI.
	/// </summary>
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
		ResetDisplay();
		
		m_CUI.EditUILabelText("txt_ruby_image002", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash().ToString()));
		
		CLanguageControl pLangConfig = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string text = m_CUI.SbString(pLangConfig.GetText(10006043), "\n\n", pLangConfig.GetText(sShopPrice.iCodeName));
		
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(text, 0, "RemovePopupUI"
		                                              , m_CUI);
	}
}
