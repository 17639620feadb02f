/*
 * Builds and runs the diamond shop popup. On Start it instantiates the popup prefab once, or
 * reuses the existing clone, wires the close button and fills a reusable scroll grid with the
 * diamond price list from the shop control. A buy click is debounced per button, looks up the shop
 * entry by the index stored on the button, and then either uses the third-party billing path or
 * starts a store purchase. Once the purchase is granted, BuyAfterProcess rebuilds the grid,
 * refreshes the diamond count label and shows a confirmation popup.
 */
using System.Collections.Generic;

using System;
using System.Collections;
using UnityEngine;
using ScottGarland;
using NetworkLibrary;
using TBool = System.Boolean;
using TByte = System.Byte;
using TChar = System.Char;
using TDouble = System.Double;
using TFloat = System.Single;
using TInt = System.Int32;
using TLong = System.Int64;
using TObject = System.Object;
using TSbyte = System.SByte;
using TShort = System.Int16;
using TString = System.String;
using TUint = System.UInt32;
using TUlong = System.UInt64;
using TUshort = System.UInt16;

/// <summary>
/// 다이아몬드 버튼 나오게 구성
/// SKU만 스토어에 등록된 상태에서
/// SKU를 리스트에넣어서 버튼구성
/// 버튼을 누르면 구매 진행
/// </summary>
public class CChildShopDiamondUI : CChildUI
{
    #region constructor
    public CChildShopDiamondUI(){
        
	}
    #endregion
 
	private void OnDestroy() 
	{
	    
	}
	
	private void Awake() 
	{
		
	}
    private void Start()
    {
        // Unity adds "(Clone)" to the names of instantiated objects, so when the popup already
        // exists only its child ID is set again and no second copy is made.
        if (m_CUI.GetUI("demong_diamond_set(Clone)") == null)
        {
            GameObject goRes = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_diamond_set"));
            m_CUI.AddDynamicUI(goRes.transform, "Anchor", string.Empty);
            m_CUI.AddPopupUI(goRes.name, CChildUI.EChildID.shopDiamond);
        }
        else {
            m_CUI.SetPopupChildID("demong_diamond_set(Clone)", CChildUI.EChildID.shopDiamond);
        }

        // The close button's click is routed to RemovePopupUI on m_CUI.
        m_CUI.EditButtonLinkScript("Btt_close_diamond_set", m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close_diamond_set", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        // Grid filling runs as a coroutine, so BuyAfterProcess can start it again to rebuild the
        // list.
        StartCoroutine(InitScroll(0f));
    }

    public override bool Escape()
    {
        return false;
    }

    void Update()
    {
        
    }

    IEnumerator InitScroll(float fDelay) 
    {
        yield return new WaitForSeconds(fDelay);

        string strUIGrid = "shop_diamond_set_grid";

        // Without the grid object nothing is filled and the coroutine ends.
        if (m_CUI.GetUI(strUIGrid) == null)
        {
            yield break;
        }
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        List<stShopPrice> lstShopPrice = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.diamond);

        // The cell count is read before the grid is cleared. Every price gets a data entry, but
        // only the first iCellCount entries get a cell object, and the cells are reused for the
        // rest. For example, 10 prices and 6 cells give 10 entries and 6 cells.
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        m_CUI.UIReuseGridClearItem(strUIGrid, false);

		int iEtcCount = lstShopPrice.Count;
        for (int i = 0; i < iEtcCount; i++){
            stShopPrice sShopPrice = null;
            if (i < lstShopPrice.Count)
            {
                sShopPrice = lstShopPrice[i];
            }

            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, sShopPrice, null, null), false);

            //cell생성
            if (i < iCellCount)
            {
                // A cell is added only if none with this index exists yet, so refilling after a
                // purchase does not duplicate cells.
                if (m_CUI.GetUI(m_CUI.SbString("shop_element_diamond(Clone)", i)) == null)
                {
                    UIReuseScrollViewCell ui = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
                    m_CUI.AddDynamicUI(ui, strUIGrid, i.ToString());
                    ui.SetIndex(i.ToString());
                }
            }
        }
        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
    }

    void EH_btn_Buy(object data)
    {
        // Buttons with no click data stored are ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        // Debounce per button name: if the last press was at 5.00s, a click at 5.08s is ignored
        // and one at 5.11s goes through.
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
        {
            return;
        }

        m_CUI.SetUserPressedTime(((GameObject)data).name);
        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopPrice sShopPrice = pShopControl.GetShopCash(iIndex);
        // An entry with iIndex 0 is taken as not found, and nothing is bought.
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
            // Each purchase call gets a new Guid.
            BillingManager.Instance.Purchase(sShopPrice.iIndex, sShopPrice.strSkuCode, System.Guid.NewGuid(), false);
        }

        CSingleton<CGlobalUI>.Instance.AddSelectCardEffect(m_CUI, data, null);
    }

    /// <summary>
    /// 구매한 상품이 지급되면 호출됨
    /// </summary>
    /// <param name="sShopPrice"></param>
    public void BuyAfterProcess(stShopPrice sShopPrice) 
    {
        StartCoroutine(InitScroll(0f));
        m_CUI.EditUILabelText("txt_diamond_image002", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetDiamond().ToString()));
        
        CLanguageControl pLangaugeControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // Requires lstItem to hold at least one item. Only the first item's name and count are
        // shown.
        int iItemIdx = sShopPrice.lstItem[0].iItemIndex;
        BigInteger iCount = sShopPrice.lstItem[0].iItemCount;
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stEtcInfo pInfo = pItemControl.GetEtcInfo(iItemIdx);
        string strContent = m_CUI.SbString(pLangaugeControl.GetText(10006043), "\n\n", pLangaugeControl.GetText(pInfo.iCodeName), " x ", m_CUI.InsertComma(iCount.ToString()));
        // Pressing OK in the confirmation popup calls RemovePopupUI on m_CUI.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strContent, 0, "RemovePopupUI", m_CUI);
    }   
}
