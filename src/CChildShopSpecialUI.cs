/*
 * Builds and refreshes the special tab of the shop. On the first Start it loads the shop set
 * prefab, registers the set as a dynamic and popup UI, asks TapjoyManager for store content and
 * refreshes the shop banner. Later Starts only reassign the existing set's popup child ID. Each
 * Start then stores the special tab as current, saves the account, runs the shared shop setup and
 * fills the rows through InitScroll. Each row's buy button goes to EH_btn_BuySpecial on this
 * script for cash items, or to playAdsVideo on m_CUI for ad items.
 */
using System.Collections.Generic;
using UnityEngine;
using ScottGarland;


public class CChildShopSpecialUI : CChildUI
{
	void OnDestroy()
	{
	}
	
	void Awake()
	{
	}
	
	/// <summary>
	/// Redraws every row from the current shop list and item counts by running InitScroll again.
	/// </summary>
	public void ResetDisplay()
	{
		InitScroll(0f);
	}
	
	void Start()
	{
		// Unity names an Instantiate copy with a "(Clone)" suffix, so this lookup finds a set made
		// by an earlier Start and prevents a second copy.
		if(m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
		{
			GameObject pSetObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
			m_CUI.AddDynamicUI(pSetObject.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(pSetObject.name, EChildID.shopSpecial);

			if (!CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store))
            {
            }

			// The banner refresh runs only when the set is first created.
			CShopControl h = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			h.UpdateShopBanner(true);
		}
		else
		{
			m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", EChildID.shopSpecial);
		}

		// The stored tab is passed on to CommonShopUI below.
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.special;
		
		CSingleton<CFileControl>.Instance.SaveAccount();
		
		CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);

		InitScroll(0f);
	}
	
	public override bool Escape()
	{
		return false;
	}

	/// <summary>
	/// Refreshes the ad timer each frame with false; InitScroll makes the same call with true once,
	/// after layout.
	/// </summary>
	void Update()
	{
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, false);
	}

	void InitScroll(float fDelay)
	{
		// Returns early if the grid is not loaded yet, for example when ResetDisplay runs before
		// Start has created the set.
		if(m_CUI.GetUI(m_CUI.SbString("shop_special_set_grid")) == null)
			return;
		
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
		
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		
		List<stShopItem> vList = pShopControl.GetShopItemList(stShopItem.e_Type.special);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		// The widgets for list entry i are found by SbString of a base name and i, so the list
		// order decides which row each item fills.
		for(int i = 0; i < vList.Count; ++i)
		{
			stShopItem vData = vList[i];
			
			// 화폐 처리
			if(vData.iPriceCash > 0)
			{
				m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_buy_special", i), this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_buy_special", i), "EH_btn_BuySpecial", UIButtonMessage.Trigger.OnClick);
				
				// The item index and row position ride on the button as click data for the
				// handler.
				m_CUI.SetUIData(m_CUI.SbString("btt_buy_special", i), vData.iIndex, UIButtonMessage.Trigger.OnClick);
				m_CUI.SetUIData2(m_CUI.SbString("btt_buy_special", i), i, UIButtonMessage.Trigger.OnClick);
				
				// 소모 골드
				if(vData.iIndex == 20005)
				{
					// The cost is stage gold times iValue. For example, stage gold 1500 and iValue
					// 10 give 15000, shown through InsertAlphabet. BigInteger keeps large gold
					// values exact.
					BigInteger iCost = pMapManager.GetStageGold(pUnitManager.GetUserUnit(), pCardControl.GetCardInfo(1), 0) * (BigInteger)vData.iValue;
					m_CUI.EditUILabelText(m_CUI.SbString("txt_special_image_num", i), m_CUI.InsertAlphabet(iCost.ToString(), 0, false));
				}
			}
			// 광고 처리
			else
			{
				// 광고 영상 처리
				if(vData.iIndex == 20001)
				{
					// These ad rows differ only in the e_AdsType sent to playAdsVideo. Only 20004
					// also shows a gold amount. Other indexes with no cash price get no button
					// link here.
					m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_buy_special", i), m_CUI, UIButtonMessage.Trigger.OnClick);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_buy_special", i), "playAdsVideo", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData(m_CUI.SbString("btt_buy_special", i), CUserInfo.e_AdsType.cash, UIButtonMessage.Trigger.OnClick);
				}
				// 광고 영상 처리
				else if(vData.iIndex == 20002)
				{
					m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_buy_special", i), m_CUI, UIButtonMessage.Trigger.OnClick);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_buy_special", i), "playAdsVideo", UIButtonMessage.Trigger.OnClick);
					m_CUI.SetUIData(m_CUI.SbString("btt_buy_special", i), CUserInfo.e_AdsType.gamespeed, UIButtonMessage.Trigger.OnClick);
				}
				// 광고 영상 처리
				else if(vData.iIndex == 20004)
				{
					m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_buy_special", i), m_CUI, UIButtonMessage.Trigger.OnClick);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_buy_special", i), "playAdsVideo", UIButtonMessage.Trigger.OnClick);
					m_CUI.SetUIData(m_CUI.SbString("btt_buy_special", i), CUserInfo.e_AdsType.gold, UIButtonMessage.Trigger.OnClick);
					
					// 획득 골드
					BigInteger iGetGold = pMapManager.GetStageGold(pUnitManager.GetUserUnit(), pCardControl.GetCardInfo(1), 0) * (BigInteger)vData.iValue;
					
					m_CUI.EditUILabelText(m_CUI.SbString("txt_special_image_num", i), m_CUI.InsertAlphabet(iGetGold.ToString(), 0, false));
				}
			}

			m_CUI.ActiveUI(m_CUI.SbString("txt_special_level", i), 0 < vData.btDailyLimit, false);
			m_CUI.ActiveUI(m_CUI.SbString("txt_special_total", i), 0 < vData.btDailyLimit, false);
			
			// The user's count of this item acts as its level. It drives the Lv label, the price
			// growth and the limit check.
			int iLvCode = pUserInfo.GetItemCount(vData.iItemIndex);
			
			m_CUI.EditUILabelText(m_CUI.SbString("txt_special_level", i), m_CUI.SbString("Lv.", m_CUI.InsertComma(iLvCode.ToString())));
			
			if(0 < vData.btDailyLimit)
			{
				//구매 횟수 제한이 있는 경우 구매버튼 활성화 처리
				m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_buy_special", i), iLvCode < vData.btDailyLimit, false);
				
				stEtcInfo vEtcInfo = pItemControl.GetEtcInfo(vData.iItemIndex);
				
				// fEtcValue is rounded by ToHalfAdjust with 2, multiplied by the count, and put
				// into [value]. For example, 0.5 × 3 gives 1.5.
				m_CUI.EditUILabelText(m_CUI.SbString("txt_special_total", i), pLanguageControl.GetText(vData.iOptionCode).Replace("[value]", m_CUI.InsertComma((CDefine.ToHalfAdjust(vEtcInfo.fEtcValue, 2d) * iLvCode).ToString())));
			}
			
			m_CUI.EditUILabelText(m_CUI.SbString("txt_special_name", i), vData.iNameCode);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_special_exp", i), vData.iExplainCode);
			
			// The price grows linearly with the count. For example, a base of 100, a step of 50
			// and a count of 3 give 250.
			int iPrice = vData.iPriceCash + (vData.iPriceUp * iLvCode);
			
			m_CUI.EditUILabelText(m_CUI.SbString("txt_item_special_price", i), m_CUI.InsertComma(iPrice.ToString()));
			
			// With no limit (btDailyLimit 0) a row is never at max. At max, the price set is
			// hidden and the max label is shown.
			bool bMaxVisible = 0 < vData.btDailyLimit && iLvCode >= vData.btDailyLimit;
			
			m_CUI.ActiveUI(m_CUI.SbString("set_item_special_price", i), bMaxVisible == false, false);
			m_CUI.ActiveUI(m_CUI.SbString("txt_item_special_max", i), bMaxVisible, false);
		}
		
		// The scroll view is clamped and the grid repositioned only after every row is filled,
		// then the ad timer is refreshed.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("shop_special_set_panel"), 0f));
		
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("shop_special_set_grid"), true);
		
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, true);
	}
}
