/*
 * Runs the package tab of the shared shop popup and redraws its special-package grid from three
 * price lists: special, onlyone and notlimitpackage. These are merged and sorted with SortByOrder,
 * and each entry's objects are named by btOrder. Start creates or re-tags the popup, sets the
 * global tab to package and draws through ResetDisplay. Update draws once more on its first frame,
 * and UpdatePlayTime redraws about every 5 s while restarting the effect tween on packages not yet
 * bought. A package button opens a detail popup (EH_btn_SpecialPopup), whose buy button leads to
 * EH_btn_Buy. BuyAfterProcess closes those popups and redraws.
 */
using UnityEngine;
using System.Collections.Generic;

public class CChildShopPackageUI : CChildUI
{
	/// <summary>
	/// Stays false until the first Update, which then runs ResetDisplay one more time and sets it.
	/// </summary>
	bool m_bUpdate;
	/// <summary>
	/// Starts at 4.5 rather than 0, so the first periodic redraw comes after about 0.5 s instead of
	/// 5 s.
	/// </summary>
	float m_fUpdatePlayTime_Special = 4.5f;

	void OnDestroy()
	{
	} // OnDestroy()
	
	void Awake()
	{
	} // Awake()

	void Start()
	{
		// The "(Clone)" name finds a shop set left by an earlier child. Only a fresh creation
		// shows TapjoyManager's Store content and updates the shop banner.
		if (m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
		{
			GameObject goPrefab = (GameObject) Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET));
			m_CUI.AddDynamicUI(goPrefab.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(goPrefab.name, EChildID.shopPackage);

			TapjoyManager tapjoyManager = CSingletonMono<TapjoyManager>.newInstance;
			tapjoyManager.ShowContent(TapjoyManager.e_TapjoyMenu.Store);

			CShopControl pShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			pShopControl.UpdateShopBanner(true);
		}
		else
		{
			m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", EChildID.shopPackage);
		}

		// Both CommonShopUI here and the one inside ResetDisplay read this tab value, so it has to
		// be set before them.
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.package;

		CSingleton<CFileControl>.Instance.SaveAccount();

		CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);

		ResetDisplay();
	} // Start()

	/// <summary>
	/// Re-applies the common shop UI for the current tab, then rebuilds the special grid right
	/// away. Start, the first Update, UpdatePlayTime and BuyAfterProcess all call it.
	/// </summary>
	public void ResetDisplay()
	{
		CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);
		InitScrollSpecial(0.0f);
	} // ResetDisplay()

	public override bool Escape()
	{
		return false;
	} // Escape()

	void Update()
	{
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, false);

		UpdatePlayTime();

		if (m_bUpdate == false)
		{
			m_bUpdate = true;
			ResetDisplay();
		}
	} // Update()

	/// <summary>
	/// Uses unscaled delta time, so the timer also advances while Time.timeScale is 0. Starting
	/// from 4.5, frames adding up to 0.51 s bring it to 5.01 and trigger a redraw and a reset to 0.
	/// </summary>
	public void UpdatePlayTime()
	{
		m_fUpdatePlayTime_Special += Time.unscaledDeltaTime;

		if (5.0f < m_fUpdatePlayTime_Special)
		{
			ResetDisplay();

			m_fUpdatePlayTime_Special = 0.0f;

			CShopControl pShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			
			// This builds the same merged, sorted list as InitScrollSpecial, so each btOrder-based
			// tween name matches an element drawn there.
			List<stShopPrice> lstSpecialShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.special);
			List<stShopPrice> lstOnlyOneShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.onlyone);
			lstSpecialShopPrice.AddRange(lstOnlyOneShopPrice);
			List<stShopPrice> lstNotLimitShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.notlimitpackage);
			lstSpecialShopPrice.AddRange(lstNotLimitShopPrice);
			lstSpecialShopPrice.Sort(CShopControl.SortByOrder);

			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			
			for (int iCountNumber = 0; iCountNumber < lstSpecialShopPrice.Count; iCountNumber++)
			{
				stShopPrice sShopPrice = lstSpecialShopPrice[iCountNumber];

				bool bHaveItem = false;

				// Only special and onlyone entries can count as owned. notlimitpackage and any
				// other type stay false, so their tween is always re-enabled.
				if (sShopPrice.eEtcType == stShopPrice.e_EtcType.special)
				{
					// An entry counts as bought only if the index is present with a count above 0;
					// a missing key and a count of 0 both mean not bought.
					bHaveItem = pUserInfo.dicBuyPackageSpecialItem.ContainsKey(sShopPrice.iIndex) && 0 < pUserInfo.dicBuyPackageSpecialItem[sShopPrice.iIndex];
				}
				else if (sShopPrice.eEtcType == stShopPrice.e_EtcType.onlyone)
				{
					bHaveItem = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(sShopPrice.iIndex) && 0 < pUserInfo.dicBuyPackageOnlyOneItem[sShopPrice.iIndex];
				}

				if (bHaveItem == false)
				{
					// The tween object's name is built with SbString from the prefix and btOrder.
					m_CUI.SetTweenerEnable(m_CUI.SbString("sprite_package_S_fx_down", sShopPrice.btOrder), true);
				}
			}
		}
	} // UpdatePlayTime()

	void InitScrollSpecial(float fDelay)
	{
		// If the grid object isn't there, nothing is drawn and the scroll view is left untouched.
		if (m_CUI.GetUI(m_CUI.SbString("shop_package_S_set_grid")) == null)
		{
			return;
		}

		CShopControl pShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		List<stShopPrice> lstSpecialShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.special);
		List<stShopPrice> lstOnlyOneShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.onlyone);
		lstSpecialShopPrice.AddRange(lstOnlyOneShopPrice);
		List<stShopPrice> lstNotLimitShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.notlimitpackage);
		lstSpecialShopPrice.AddRange(lstNotLimitShopPrice);
		lstSpecialShopPrice.Sort(CShopControl.SortByOrder);

		int iCellCount = m_CUI.GetUIGridChildCount("shop_package_S_set_grid");

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		for (int iCountNumber = 0; iCountNumber < lstSpecialShopPrice.Count; iCountNumber++)
		{
			stShopPrice sShopPrice = null;

			if (iCountNumber < lstSpecialShopPrice.Count)
			{
				sShopPrice = lstSpecialShopPrice[iCountNumber];
			}


			if (sShopPrice == null)
			{
				m_CUI.RemoveDynamicUI(m_CUI.SbString("shop_element_package_S", iCountNumber));
			}
			else
			{
				// Binds the package button to this object's EH_btn_SpecialPopup and stores the
				// price iIndex as click data, which that handler reads back.
				m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_buy_package_S", sShopPrice.btOrder), this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_buy_package_S", sShopPrice.btOrder), "EH_btn_SpecialPopup", UIButtonMessage.Trigger.OnClick);
				m_CUI.SetUIData(m_CUI.SbString("btt_buy_package_S", sShopPrice.btOrder), sShopPrice.iIndex, UIButtonMessage.Trigger.OnClick);
				bool bHaveItem = false;

				// An owned special package stays visible with its button disabled. An owned
				// onlyone package is removed and the rest of its setup is skipped.
				if (sShopPrice.eEtcType == stShopPrice.e_EtcType.special)
				{
					bHaveItem = pUserInfo.dicBuyPackageSpecialItem.ContainsKey(sShopPrice.iIndex) && 0 < pUserInfo.dicBuyPackageSpecialItem[sShopPrice.iIndex];
				}
				else if (sShopPrice.eEtcType == stShopPrice.e_EtcType.onlyone)
				{
					bHaveItem = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(sShopPrice.iIndex) && 0 < pUserInfo.dicBuyPackageOnlyOneItem[sShopPrice.iIndex];

					if (bHaveItem == true)
					{
						m_CUI.RemoveDynamicUI(m_CUI.SbString("shop_element_package_S", sShopPrice.btOrder));
						continue;
					}
				}

				// These two shop indexes have extra hide rules. For 705 the element is removed
				// when CheckHaveSkin(5, 1053) is true, and for 773 when any of the three listed
				// item counts is above 0.
				if (sShopPrice.iIndex == 705)
				{
					if (pUserInfo.CheckHaveSkin(5, 1053) == true)
					{
						m_CUI.RemoveDynamicUI(m_CUI.SbString("shop_element_package_S", sShopPrice.btOrder));
						continue;
					}
				}
				else if (sShopPrice.iIndex == 773)
				{
					if (pUserInfo.GetItemCount(410003) > 0 || pUserInfo.GetItemCount(410009) > 0 || pUserInfo.GetItemCount(410010) > 0)
					{
						m_CUI.RemoveDynamicUI(m_CUI.SbString("shop_element_package_S", sShopPrice.btOrder));
						continue;
					}
				}

				// The button is enabled only for packages not yet bought. The level label shows "1
				// / 1" while one purchase is left and "0 / 1" once it is used.
				m_CUI.SetUIButtonEnabled(m_CUI.SbString("btt_buy_package_S", sShopPrice.btOrder), !bHaveItem);

				if (bHaveItem == true)
				{
					m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_level", sShopPrice.btOrder), "0 / 1");
				}
				else
				{
					m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_level", sShopPrice.btOrder), "1 / 1");
				}

				m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_name", sShopPrice.btOrder), sShopPrice.iCodeName);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_exp", sShopPrice.btOrder), sShopPrice.iCodeCaption);
				string strLanguage = CSingleton<CGlobalUI>.Instance.m_strCountry;

				// A country string containing "ko", "kr", "KO" or "KR" (for example "ko_KR") gets
				// the Kor price fields; any other string gets the default ones.
				if (strLanguage.Contains("ko") || strLanguage.Contains("kr") || strLanguage.Contains("KO") || strLanguage.Contains("KR"))
				{
					m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_price", sShopPrice.btOrder), sShopPrice.strPriceCodeKor);
					m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_price_num", sShopPrice.btOrder), sShopPrice.strPriceMoneyKor);
				}
				else
				{
					m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_price", sShopPrice.btOrder), sShopPrice.strPriceCode);
					m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_price_num", sShopPrice.btOrder), sShopPrice.strPriceMoney);
				}

				// Only index 700 fills its day label, with "7" joined to text 20001234.
				if (sShopPrice.iIndex == 700)
				{
					CLanguageControl cLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
					m_CUI.EditUILabelText(m_CUI.SbString("txt_package_S_day", sShopPrice.btOrder),
										m_CUI.SbString("7", cLangControl.GetText(20001234)));
				}
			} // if (sShopPrice == null)
		} // for (int iCountNumber = 0; iCountNumber < lstSpecialShopPrice.Count; iCountNumber++)
		
		// After some elements have been removed, the scroll view is forced back within bounds and
		// the grid is told to reposition its remaining children.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("shop_package_S_set_panel"), 0.0f));

		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("shop_package_S_set_grid"), true);
	} // InitScrollSpecial()

	/// <summary>
	/// Opens the detail popup for the shop index that InitScrollSpecial stored on the pressed
	/// button.
	/// </summary>
	void EH_btn_SpecialPopup(object data)
	{
		if (m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		int iShopIndex = (int) m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick);

		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopPrice sShopPrice = pShopControl.GetShopCash(iShopIndex);

		if (sShopPrice.iIndex == 0)
		{
			return;
		}

		// The prefab is picked by index: 700 uses package_event, 705 uses start_event, and any
		// other uses first_event. The suffix is always "_first", matching the three names
		// BuyAfterProcess removes.
		string strSuffix = "_first";
		string strObjName = "first_event";

		// 스토어 패키지
		if (sShopPrice.iIndex == 700)
		{
			strObjName = "package_event";
		}
		else if (sShopPrice.iIndex == 705)
		{
			strObjName = "start_event";
		}

		// The popup is instantiated only once per prefab, under "Anchor" with the suffix and child
		// ID none. Later opens relabel the existing copy.
		if (m_CUI.GetUI((m_CUI.SbString(strObjName + "_element(Clone)", strSuffix))) == null)
		{
			GameObject goPrefab = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strObjName + "_element"));
			m_CUI.AddDynamicUI(goPrefab.transform, "Anchor", strSuffix);
			m_CUI.AddPopupUI(goPrefab.name, EChildID.none);
		}

		m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_element_title", strSuffix), sShopPrice.iCodeName);
		string strLanguage = CSingleton<CGlobalUI>.Instance.m_strCountry;

		if (strLanguage.Contains("ko") || strLanguage.Contains("kr") || strLanguage.Contains("KO") || strLanguage.Contains("KR"))
		{
			m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_element_USD", strSuffix), sShopPrice.strPriceCodeKor);
			m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_element_cash", strSuffix), sShopPrice.strPriceMoneyKor);
		}
		else
		{
			m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_element_USD", strSuffix), sShopPrice.strPriceCode);
			m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_element_cash", strSuffix), sShopPrice.strPriceMoney);
		}

		if (sShopPrice.iIndex == 700)
		{
			CLanguageControl cLangControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			// Reward counts for 700 come from CDefine.dicPackageItemDay. Key 807 is followed by
			// text 10010741 and every other key by text 20001234.
			foreach (int key in CDefine.dicPackageItemDay.Keys)
			{
				if (key == 807)
				{
					m_CUI.EditUILabelText(m_CUI.SbString("slot_event_reward_count", key, strSuffix),
										m_CUI.SbString(CDefine.dicPackageItemDay[key],
										cLangControl.GetText(10010741)));  // (키권)
				}
				else
				{
					m_CUI.EditUILabelText(m_CUI.SbString("slot_event_reward_count", key, strSuffix),
										m_CUI.SbString(CDefine.dicPackageItemDay[key],
										cLangControl.GetText(20001234)));	// 일
				}
			}
		}
		else
		{
			CItemControl cItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
			// Fills up to five reward slots whose names are numbered from 1. With three items,
			// slots 4 and 5 are hidden.
			for (int i = 0; i < 5; i++)
			{
				int iArrayIndex = i + 1;

				// sShopPrice.getItem의 개수만큼만 나타내기
				if (sShopPrice.lstItem.Count < iArrayIndex)
				{
					m_CUI.ActiveUI(m_CUI.SbString(strObjName, "_reward", iArrayIndex, strSuffix), false);
					continue; // 나머지는 뛰어넘기
				}
				else // 나머지 나타내지기
				{
					int iIndex = sShopPrice.lstItem[i].iItemIndex;
					CItem.e_Type eType = cItemControl.GetItemType(iIndex);
					// 이미 구입한 아이템일 경우 체크
					if (eType == CItem.e_Type.skin)
					{
						// A skin reward the user already owns hides its slot and skips all of that
						// slot's wiring.
						stSkinInfo stSkin = cItemControl.GetSkinInfo(iIndex);
						bool isBuy = (CSingleton<CClient>.Instance.pUser.pUserInfo.CheckHaveSkin(stSkin.iCharacterIndex, stSkin.iSkinIndex));
						if (isBuy == true)
						{
							m_CUI.ActiveUI(m_CUI.SbString(strObjName, "_reward", iArrayIndex, strSuffix), false);
							continue;
						}
					}

					ScottGarland.BigInteger iItemCount = sShopPrice.lstItem[i].iItemCount;

					// Press carries the item index to m_CUI's EH_btn_PressItemDetail; release
					// calls EH_btn_ReleaseItemDetail, and no data is set for release.
					m_CUI.EditButtonLinkScript(m_CUI.SbString(strObjName, "_reward", iArrayIndex, strSuffix), m_CUI, UIButtonMessage.Trigger.OnPress);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString(strObjName, "_reward", iArrayIndex, strSuffix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
					m_CUI.SetUIData(m_CUI.SbString(strObjName, "_reward", iArrayIndex, strSuffix), iIndex, UIButtonMessage.Trigger.OnPress);

					m_CUI.EditButtonLinkScript(m_CUI.SbString(strObjName, "_reward", iArrayIndex, strSuffix), m_CUI, UIButtonMessage.Trigger.OnRelease);
					m_CUI.EditButtonLinkFunction(m_CUI.SbString(strObjName, "_reward", iArrayIndex, strSuffix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

					// For etc and skin, only the matching sprite is shown. For any other type both
					// are hidden, and the switch below sets no name or color.
					m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_etc", iArrayIndex, strSuffix), (eType == CItem.e_Type.etc));
					m_CUI.ActiveUI(m_CUI.SbString("slot_sprite_cha", iArrayIndex, strSuffix), (eType == CItem.e_Type.skin));

					switch (eType)
					{
						case CItem.e_Type.etc:
							{
								stEtcInfo cEtcInfo = cItemControl.GetEtcInfo(iIndex);

								m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_etc", iArrayIndex, strSuffix), cEtcInfo.strIcon);
								m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_reward_name", iArrayIndex, strSuffix), cEtcInfo.iCodeName);

								// 장비류 장비 장착 오브젝트
								m_CUI.ActiveUI(m_CUI.SbString("etc_equip_parts_set", iArrayIndex, strSuffix), !string.IsNullOrEmpty(cEtcInfo.strIcon2));
								// The equip-parts sprite is set only when strIcon2 is non-empty,
								// matching the active state set just above.
								if (!string.IsNullOrEmpty(cEtcInfo.strIcon2))
								{
									m_CUI.EditUISprite(m_CUI.SbString("etc_equip_parts", iArrayIndex, strSuffix), cEtcInfo.strIcon2);
								}

								m_CUI.SetColor(m_CUI.SbString(strObjName, "_reward_rarity", iArrayIndex, strSuffix), cAdvanceControl.GetMasteryColor(cEtcInfo.btGrade));

								// 기간제 아이템 Icon mail 없음
								if (sShopPrice.iIndex == 773)
								{
									m_CUI.ActiveUI(m_CUI.SbString(strObjName, "_reward_mail", iArrayIndex, strSuffix), false);
								}
							}
							break;

						case CItem.e_Type.skin:
							{
								stSkinInfo cSkinInfo = cItemControl.GetSkinInfo(iIndex);

								m_CUI.EditUISprite(m_CUI.SbString("slot_sprite_cha", iArrayIndex, strSuffix), cSkinInfo.strIcon);
								m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_reward_name", iArrayIndex, strSuffix), cSkinInfo.iCodeName);
								// Skin rewards always take the mastery color for grade 8 and
								// always hide the mail icon.
								m_CUI.SetColor(m_CUI.SbString(strObjName, "_reward_rarity", iArrayIndex, strSuffix), cAdvanceControl.GetMasteryColor(8));	// Mastery 컬러 (보상 희귀도 무조건 보라색)

								// 기간제 아이템 Icon mail 없음
								m_CUI.ActiveUI(m_CUI.SbString(strObjName, "_reward_mail", iArrayIndex, strSuffix), false);
							}
							break;
					}

					m_CUI.EditUILabelText(m_CUI.SbString(strObjName, "_reward_count", iArrayIndex, strSuffix), m_CUI.SbString("x ", m_CUI.InsertComma(iItemCount.ToString())));
				}
			}
		}

		// Rebinding on every open stores the current package's iIndex on the buy button, so
		// opening another package replaces the earlier value.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("btn_", strObjName, "_element", strSuffix), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("btn_", strObjName, "_element", strSuffix), "EH_btn_Buy", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("btn_", strObjName, "_element", strSuffix), sShopPrice.iIndex, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_", strObjName, strSuffix), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_", strObjName, strSuffix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	} // EH_btn_SpecialPopup()

	/// <summary>
	/// Works like the click handler in the oblivion shop, with one change: diamond items go to
	/// m_CUI.EH_btn_Buy_Diamond and return before the debug logs, billing and card effect.
	/// </summary>
	void EH_btn_Buy(object data)
	{
		if (m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		// The same 0.1 s per-object debounce applies: a press no later than the last recorded time
		// plus 0.1 is ignored.
		if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject) data).name) + 0.1f)
		{
			return;
		}

		m_CUI.SetUserPressedTime(((GameObject) data).name);

		int iShopIndex = (int) m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick);

		CShopControl pShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopPrice sShopPrice = pShopControl.GetShopCash(iShopIndex);

		if (sShopPrice.iIndex == 0)
		{
			return;
		}

		if (sShopPrice.bDiamondItem == true)
		{
			m_CUI.EH_btn_Buy_Diamond(sShopPrice);
			return;
		}

		CDefine.DebugLog("sShopPrice.iIndex : " + sShopPrice.iIndex);
		CDefine.DebugLog("sShopPrice.strSkuCode : " + sShopPrice.strSkuCode);

		if (CSingleton<CGlobalUI>.Instance.bBillingThird)
		{
			m_CUI.EH_btn_GoKCoin(sShopPrice);
		}
		else
		{

			BillingManager.Instance.Purchase(sShopPrice.iIndex, sShopPrice.strSkuCode, System.Guid.NewGuid(), false);
		}
		
		CSingleton<CGlobalUI>.Instance.AddSelectCardEffect(m_CUI, data, null);
	} // EH_btn_Buy()

	// ScrollView를 찾아 Adapter를 갱신하여 준다.
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
		string strSuffix = "_first";

		// All three possible popups are removed, because this method doesn't know which prefab
		// EH_btn_SpecialPopup opened.
		m_CUI.RemovePopupUI(m_CUI.SbString("first_event_element(Clone)", strSuffix));
		m_CUI.RemovePopupUI(m_CUI.SbString("start_event_element(Clone)", strSuffix));
		m_CUI.RemovePopupUI(m_CUI.SbString("package_event_element(Clone)", strSuffix));

		// 즉시 Display를 갱신...
		ResetDisplay();

		// 보유 생명석 텍스트 갱신
		m_CUI.EditUILabelText("txt_ruby_image002",
				m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash().ToString()));

		CLanguageControl cLangControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		string strContents = m_CUI.SbString(
				cLangControl.GetText(10006043), "\n\n",
				cLangControl.GetText(sShopPrice.iCodeName), "\n\n",
				cLangControl.GetText(20001628),
				"\n", cLangControl.GetText(20001629));

		// For indexes 700 and 773, the message is cut down to the header and the package name,
		// dropping the two trailing lines.
		if (sShopPrice.iIndex == 700 || sShopPrice.iIndex == 773)
		{
			strContents = m_CUI.SbString(
				cLangControl.GetText(10006043), "\n\n",
				cLangControl.GetText(sShopPrice.iCodeName));
		}

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strContents, 0, "RemovePopupUI", m_CUI);
	} // BuyAfterProcess()
} // end of file
