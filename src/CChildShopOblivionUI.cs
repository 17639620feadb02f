/*
 * Shows the oblivion shop popup and fills its scrolling grid from the shop control's oblivion
 * price list. Start creates the popup prefab under "Anchor" the first time, or only re-tags an
 * existing copy with the shopOblivion child ID. It then binds the close button and starts
 * InitScroll, which BuyAfterProcess also restarts after a purchase. EH_btn_Buy reads a shop index
 * stored on the pressed object and sends that price either to EH_btn_GoKCoin or to
 * BillingManager.Purchase, depending on bBillingThird.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CChildShopOblivionUI : CChildUI
{
	void OnDestroy()
	{
	} // OnDestroy()
	
	void Awake()
	{
	} // Awake()

	void Start()
	{
		// Unity names instantiated copies with a "(Clone)" suffix, so this finds a popup made by
		// an earlier Start and keeps a second copy from being created.
		if (m_CUI.GetUI("demong_oblivion_set(Clone)") == null)
		{
			GameObject goPrefab = (GameObject) Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_oblivion_set"));
			m_CUI.AddDynamicUI(goPrefab.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(goPrefab.name, EChildID.shopOblivion);
		}
		else
		{
			m_CUI.SetPopupChildID("demong_oblivion_set(Clone)", EChildID.shopOblivion);
		}

		m_CUI.EditButtonLinkScript("Btt_close_oblivion_set", m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close_oblivion_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		StartCoroutine(InitScroll(0.0f));
	} // Start()

	public override bool Escape()
	{
		return false;
	} // Escape()

	void Update()
	{
	} // Update()

	IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strUIGrid = "shop_oblivion_set_grid";

		// Without the grid object the coroutine ends and nothing is cleared or added.
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}

		CShopControl pShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		List<stShopPrice> lstShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.oblivion);
	
		// Every price gets a data entry, but element objects are made only for slot indexes below
		// iCellCount. For example, with 10 prices and 4 cells, slots 0–3 get objects and slots 4–9
		// are data only.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

		// Clearing first keeps a rerun from BuyAfterProcess from stacking a second set of entries.
		m_CUI.UIReuseGridClearItem(strUIGrid, false);

		for (int iSlotIndex = 0; iSlotIndex < lstShopPrice.Count; iSlotIndex++)
		{
			stShopPrice sShopPrice = null;

			if (iSlotIndex < lstShopPrice.Count)
			{
				sShopPrice = lstShopPrice[iSlotIndex];
			}

			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(iSlotIndex, sShopPrice, null, null), false);

			if (iSlotIndex < iCellCount)
			{
				if (m_CUI.GetUI(m_CUI.SbString("shop_element_oblivion(Clone)", iSlotIndex)) == null)
				{
					UIReuseScrollViewCell reuseCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, iSlotIndex);
					m_CUI.AddDynamicUI(reuseCell, strUIGrid, iSlotIndex.ToString());
					reuseCell.SetIndex(iSlotIndex.ToString());
				}
			}
		}

		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	} // InitScroll()

	void EH_btn_Buy(object data)
	{
		if (m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		// This drops a repeat press on the same object within 0.1 s of the last recorded one. For
		// a last press at 12.00, a press at 12.08 is ignored and one at 12.11 goes on.
		if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject) data).name) + 0.1f)
		{
			return;
		}

		m_CUI.SetUserPressedTime(((GameObject) data).name);

		int iShopIndex = (int) m_CUI.GetUIData(((GameObject) data).name, UIButtonMessage.Trigger.OnClick);

		CShopControl pShopControl = (CShopControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopPrice sShopPrice = pShopControl.GetShopCash(iShopIndex);

		// A price whose iIndex is 0 is treated as no product, so nothing is bought.
		if (sShopPrice.iIndex == 0)
		{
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
		StartCoroutine(InitScroll(0.0f));

		CLanguageControl cLangControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		// Only the first entry of lstItem appears in the message, so lstItem needs at least one
		// item.
		int iItemIndex = sShopPrice.lstItem[0].iItemIndex;
		ScottGarland.BigInteger iItemCount = sShopPrice.lstItem[0].iItemCount;

		CItemControl cItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		stEtcInfo sEtcInfo = cItemControl.GetEtcInfo(iItemIndex);

		string strContents = m_CUI.SbString(
				cLangControl.GetText(10006043), "\n\n",
				cLangControl.GetText(sEtcInfo.iCodeName), " x ",
				m_CUI.InsertComma(iItemCount.ToString()),
				"\n\n", cLangControl.GetText(20001628),
				"\n", cLangControl.GetText(20001629));							

		CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strContents, 0, "RemovePopupUI", m_CUI);
	} // BuyAfterProcess()
} // end of file
