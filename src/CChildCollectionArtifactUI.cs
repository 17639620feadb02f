/*
 * Runs the relic tab of the collection screen. It opens or reuses the collection popup, lists the
 * player's relics in a reusable scroll grid, and runs relic summons paid with gold, with cash or
 * through a free summon. Start registers the popup and starts InitScroll, which fills in prices,
 * summon buttons and the sorted list; the sort checkbox and every finished summon run InitScroll
 * again. A summon click goes to EH_btn_Gacha, then either straight to GoGacha or through the
 * EH_btn_BuyExChange confirm popup and EH_btn_BuyExchangeOK. GoGacha draws the whole batch first
 * and only charges, grants, saves and reports when every draw succeeded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Child screen hosted by m_CUI. Widgets are found by name plus a suffix: "_collection" for the
/// collection popup and "_item" for the purchase popup, so both strings must match the names given
/// when the prefabs were added.
/// </summary>
public class CChildCollectionArtifactUI : CChildUI
{
	void OnDestroy()
	{
	}
	
	void Awake()
	{
	}
	
	/// <summary>
	/// Reuses an existing popup instance when one is present, so reopening the tab does not stack a
	/// second copy; only its child ID is retagged so the host routes it to this screen. The chosen
	/// tab is saved to the account before the shared collection UI is drawn for it.
	/// </summary>
	void Start()
	{
		string strIndex = "_collection";
		// The lookup name is the instantiated prefab name, with Unity's "(Clone)" suffix, plus the
		// same suffix passed to AddDynamicUI below.
		if ( m_CUI.GetUI("demong_collection_set(Clone)" + strIndex) == null )
		{
			GameObject obj = Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/demong_collection_set" ) ) as GameObject;
			m_CUI.AddDynamicUI(obj.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(obj.name, CChildUI.EChildID.collectionArtifact);
		}
		else
		{
			m_CUI.SetPopupChildID("demong_collection_set(Clone)" + strIndex, CChildUI.EChildID.collectionArtifact);
		}
		
		CSingleton<CGlobalUI>.Instance.eCollectionTab = CGlobalUI.e_CollectionTab.artifact;
		CSingleton<CFileControl>.Instance.SaveAccount();
		CommonCollectionUI(CSingleton<CGlobalUI>.Instance.eCollectionTab);

		// The checkbox is wired to this script first and its handler name second. The stored sort
		// option then sets the initial check state without firing the handler, which gets false as
		// its last argument.
		m_CUI.EditButtonLinkScript( m_CUI.SbString(new object[] {"checkbox_level", strIndex}), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString(new object[] {"checkbox_level", strIndex}), "EH_btn_CheckSortArtifactLevel", UIButtonMessage.Trigger.OnClick );

		COptionControl pOptionControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL ) as COptionControl;
		m_CUI.SetUICheckbox( m_CUI.SbString(new object[] {"checkbox_level", strIndex}), pOptionControl.bSortArtifactLevel, false );
		// The list is built in a coroutine with zero delay, so it runs on a later frame rather
		// than inside Start.
		StartCoroutine( InitScroll( 0.0f ) );
	}
	
	/// <summary>
	/// Returns true only while a UI named core_mix_set(Clone) exists, and false otherwise; this
	/// screen itself never closes anything here.
	/// </summary>
	public override bool Escape()
	{
		if( m_CUI.GetUI( "core_mix_set(Clone)" ) != null )
		{
			return true;
		}

		
		return false;
	}
	
	void Update()
	{
	}

	/// <summary>
	/// Comparison for List.Sort. The base order is ascending iItemIndex. When the level-sort option
	/// is on, each item's count scaled by 1,000,000 is subtracted, so a higher count sorts first.
	/// Example: a has index 10 and count 2, b has index 5 and count 1. The result is (10-5) -
	/// (2,000,000-1,000,000) = -999,995, so a comes before b. With the option off both scaled
	/// counts stay 0 and the result is 10-5 = 5, so b comes first.
	/// </summary>
	public static int SortByOrder( CItem a, CItem b )
	{
		COptionControl pOptionControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL ) as COptionControl;
		int a_itemCount = 0, b_itemCount = 0;
		if( pOptionControl.bSortArtifactLevel == true )
			a_itemCount = (int)( 1000000 * a.iItemCount );
		if( pOptionControl.bSortArtifactLevel == true )
			b_itemCount = (int)( 1000000 * b.iItemCount );
		return ( a.iItemIndex - b.iItemIndex ) - ( a_itemCount - b_itemCount );
	}

	/// <summary>
	/// Rebuilds the whole relic tab from current data. It fills in summon prices and labels,
	/// decides which summon buttons are visible, shows a negative-balance notice, sorts and loads
	/// the relic list into the reuse grid, and totals the owned count. It is safe to call
	/// repeatedly, because it clears the grid before adding.
	/// </summary>
	IEnumerator InitScroll( float fDelay )
	{
		bool x = true;

		yield return new WaitForSeconds( fDelay );
		string strIndex = "_collection";
		string strUIGrid = "shop_artifact_set_grid" + strIndex;
		if ( m_CUI.GetUI( strUIGrid ) == null )
		{
			// If the grid is not present yet there is nothing to fill, and the coroutine ends
			// without touching any label.
			yield break;
		}
		
		CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ) as CLanguageControl;
		CShopControl pShopControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL ) as CShopControl;
		
		// The two shop entries back the single and the multi summon buttons. Their prices and item
		// counts drive both the labels and the stShopItem attached to each button.
		stShopItem sShopCashOne = pShopControl.GetShopItemInfo( 703 );
		stShopItem sShopCashTen = pShopControl.GetShopItemInfo( 704 );
		m_CUI.EditUILabelText( m_CUI.SbString(new object[] {"shop_cash01", strIndex}), m_CUI.InsertComma( sShopCashOne.iPriceCash.ToString() ) );
		m_CUI.EditUILabelText( m_CUI.SbString(new object[] {"shop_cash02", strIndex}), m_CUI.InsertComma( sShopCashTen.iPriceCash.ToString() ) );

		m_CUI.EditUILabelText( m_CUI.SbString(new object[] {"txt_cash_spc01", strIndex}), m_CUI.SbString(new object[] {sShopCashOne.iItemCount, " ", pLangControl.GetText( 20000699 )}) );
		m_CUI.EditUILabelText( m_CUI.SbString(new object[] {"txt_cash_spc02", strIndex}), m_CUI.SbString(new object[] {sShopCashTen.iItemCount, " ", pLangControl.GetText( 20000611 )}) );

		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_shop_cash01", strIndex }), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_shop_cash01", strIndex }), "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_shop_cash01", strIndex }), sShopCashOne, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_shop_cash02", strIndex }), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_shop_cash02", strIndex }), "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_shop_cash02", strIndex }), sShopCashTen, UIButtonMessage.Trigger.OnClick);

		// The free button carries the single-summon item, so a free summon draws the same count as
		// one paid single summon.
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_shop_cash_free", strIndex }), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_shop_cash_free", strIndex }), "EH_btn_Gacha", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_shop_cash_free", strIndex }), sShopCashOne, UIButtonMessage.Trigger.OnClick);
		 
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The free button and the two paid buttons are mutually exclusive: while a free summon is
		// available only the free button shows, and otherwise only the paid ones do.
		m_CUI.ActiveUI(m_CUI.SbString(new object[] { "Btt_shop_cash_free", strIndex }), pUserInfo.IsSummonFree("relric") == x, false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[] { "Btt_shop_cash01", strIndex }), !pUserInfo.IsSummonFree("relric"), false);
		m_CUI.ActiveUI(m_CUI.SbString(new object[] { "Btt_shop_cash02", strIndex }), !pUserInfo.IsSummonFree("relric"), false);
 		
		// The notice appears only while the stored count of item 400011 is below zero. GoGacha
		// uses that negative balance to absorb later draws.
		m_CUI.ActiveUI( m_CUI.SbString(new object[] {"rune_minus", strIndex}), ( pUserInfo.GetItemCount( 400011 ) < 0 ) );
		m_CUI.EditUILabelText( m_CUI.SbString(new object[] {"rune_minus", strIndex}), pLangControl.GetText( 30060001 ).Replace( "[value]", m_CUI.InsertComma( pUserInfo.GetItemCount( 400011 ).ToString() ) ) );

		List<CItem> lstItem = pUserInfo.GetItemList(CItem.e_Type.relic);
		// Sorting happens in place on the list the user info returns, using SortByOrder, so the
		// current checkbox state changes the order.
		lstItem.Sort(SortByOrder);

		m_CUI.ActiveUI(m_CUI.SbString(new object[] {"rune_nothing", strIndex}), lstItem.Count == 0);

		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		// Existing grid rows are cleared before the rows are added again, so a rerun after a
		// summon or a sort change does not duplicate entries.
		m_CUI.UIReuseGridClearItem(strUIGrid, false);

		int iTotalCount = 0;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			CItem pItem = lstItem[i];
			// Null entries are skipped for the total. Their index i is still consumed, so cell
			// data indices match list positions rather than a packed count.
			if ( pItem == null )
				continue;

			iTotalCount += pItem.iItemCount;

			CReuseCellData stReuseCellData = new CReuseCellData( i, pItem, null, null );

			m_CUI.UIReuseGridAddItem(strUIGrid, stReuseCellData, false);

			// Only the first iCellCount positions have physical cells. Those get a named dynamic
			// UI the first time it is missing; later rows reuse the cells as the grid scrolls.
			if (i < iCellCount)
			{
				if (null == m_CUI.GetUI(m_CUI.SbString( new object[] { "shop_element_artifact(Clone)", i } )))
				{
					UIReuseScrollViewCell pReuseCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
					m_CUI.AddDynamicUI(pReuseCell, strUIGrid, i.ToString());
					pReuseCell.SetIndex(i.ToString());
				}
			}
		}

		// Refreshes every cell once after all rows are added, instead of updating per add, because
		// each add passes false.
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
		
		// The total is the sum of iItemCount over all non-null relics. For example, relics with
		// counts 3, 1 and 2 show 6.
		m_CUI.EditUILabelText( m_CUI.SbString(new object[] {"rune_count_num", strIndex}), pLangControl.GetText( 30060001 ).Replace( "[value]", m_CUI.InsertComma( iTotalCount.ToString() ) ) );
	}

	/// <summary>
	/// Stores the checkbox state in the sort option and saves the account before rebuilding, so the
	/// new order survives a restart.
	/// </summary>
	void EH_btn_CheckSortArtifactLevel( object data )
	{
		COptionControl pOptionControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL ) as COptionControl;
		pOptionControl.bSortArtifactLevel = m_CUI.GetUICheckbox( "checkbox_level_collection" );
		CSingleton<CFileControl>.Instance.SaveAccount();
		StartCoroutine( InitScroll( 0.0f ) );
	}

	void EH_btn_GoBack()
	{
		m_CUI.EH_btn_GoMain();
	}

	/// <summary>
	/// data is the clicked button's GameObject, and its click data is the stShopItem attached in
	/// InitScroll. Buttons without attached data are ignored.
	/// </summary>
	void EH_btn_Gacha( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
		{
			return;
		}

		stShopItem sShopItem = (stShopItem)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		if( sShopItem.ePriceType == e_PriceType.gold )
		{
			// Lacking gold does not block a free gold summon. The popup for missing gold opens
			// only when no free summon is left, the next free time is still in the future, or more
			// than one item is requested.
			if( CSingleton<CClient>.Instance.pUser.pUserInfo.biGold < sShopItem.iPriceGold )
			{
				int iComp = DateTime.Compare( pShopSaveInfo.dtFreeGachaGold, CSingletonMono<CWebManager>.newInstance.GetServerTime2() );
				if( pShopSaveInfo.btFreeGachaGold == 0 || iComp > 0 || sShopItem.iItemCount > 1 )
				{
					m_CUI.OpenNeedGoldPopup();
					return;
				}
			}

			GoGacha( sShopItem );
		}
		else if( sShopItem.ePriceType == e_PriceType.cash )
		{
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            // A free relic summon skips the purchase popup. Otherwise the player confirms the cash
            // purchase in EH_btn_BuyExChange first.
            if ( pUserInfo.IsSummonFree("relric") )
            {
                GoGacha(sShopItem);
            }
            else
            {
                EH_btn_BuyExChange(sShopItem);
            }
		}
	}
	
	/// <summary>
	/// Opens, or refreshes, the purchase confirmation popup for a cash shop item. It links the OK
	/// button to EH_btn_BuyExchangeOK with the shop index, shows the price and the player's cash,
	/// and renders the item's icon, name, type and description according to its item type. GoGacha
	/// calls it again after a paid summon so the owned-cash label updates.
	/// </summary>
	void EH_btn_BuyExChange( stShopItem sShopItem )
	{
		CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL ) as CAdvanceControl;
		CLanguageControl pLangControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ) as CLanguageControl;
		
		string strIndex = "_item";
		// The popup is instantiated only once. Later calls rewrite the same widgets, which is why
		// every label and slot is set again on each call.
		if ( m_CUI.GetUI( m_CUI.SbString(new object[] { "popup_buy_item_Panel(Clone)", strIndex }) ) == null )
		{
			GameObject obj = Instantiate( ResourceSwitcher.Load( "Prefabs/UI/popup_buy_item_Panel" ) ) as GameObject;
			m_CUI.AddDynamicUI(obj.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(obj.name, CChildUI.EChildID.none);
		}
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_shop_buy_item", strIndex}), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_shop_buy_item", strIndex}), "EH_btn_BuyExchangeOK", UIButtonMessage.Trigger.OnClick);
		// Only the shop index is stored, not the struct. The OK handler looks the shop entry up
		// again so it prices from current shop data.
		m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_shop_buy_item", strIndex}), sShopItem.iIndex, UIButtonMessage.Trigger.OnClick);
        
		// Closing is handled by the host's RemovePopupUI, not by this script.
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_close", strIndex}), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_close", strIndex}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		int iPriceCash = sShopItem.iPriceCash;
		m_CUI.EditUILabelText( m_CUI.SbString(new object[] {"popup_txt_cost_buy_item_num", strIndex}), m_CUI.InsertComma(iPriceCash.ToString()) );

		m_CUI.ActiveUI( m_CUI.SbString(new object[] {"txt_event_sale", strIndex }), false, false );

		CItemControl pItemControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL ) as CItemControl;

		CItem.e_Type eItemType = pItemControl.GetItemType( sShopItem.iItemIndex );
		int iIndex = sShopItem.iItemIndex;

		// Exactly one slot sprite is active for the six typed cases. The group type activates none
		// here and picks one in its own case below.
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_rune_slot", strIndex } ), eItemType == CItem.e_Type.rune );
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_material_slot", strIndex } ), eItemType == CItem.e_Type.material );
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_etc_slot", strIndex } ), eItemType == CItem.e_Type.etc );
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_part_slot", strIndex } ), eItemType == CItem.e_Type.part );
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_relic_slot", strIndex } ), eItemType == CItem.e_Type.relic );
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_char_slot", strIndex } ), eItemType == CItem.e_Type.character );
		
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_item_grade", strIndex } ), eItemType == CItem.e_Type.rune );
		m_CUI.ActiveUI( m_CUI.SbString( new object[] { "txt_item_base_Status", strIndex } ), eItemType == CItem.e_Type.rune || eItemType == CItem.e_Type.relic );

		m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_slot_num", strIndex } ), m_CUI.SbString( new object[] { "x", sShopItem.iItemCount } ) );
        
		m_CUI.EditUISprite(m_CUI.SbString(new object[] { "popup_image_gold", strIndex }), "cash02", null);
		m_CUI.EditUISprite(m_CUI.SbString(new object[] { "own_image_gold", strIndex}), "cash02", null);
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "own_txt_cost_buy_item_num", strIndex }), m_CUI.InsertComma(pUserInfo.GetCash().ToString()));

		m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_item_level", strIndex }), false, false);
		
		// Press and release on the item element are both routed to the host with the same item
		// index, for showing and hiding an item detail view.
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_buy_item_element", strIndex }), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_buy_item_element", strIndex }), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_buy_item_element", strIndex }), iIndex, UIButtonMessage.Trigger.OnPress);
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_buy_item_element", strIndex }), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_buy_item_element", strIndex }), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_buy_item_element", strIndex }), iIndex, UIButtonMessage.Trigger.OnRelease);
        
		switch (eItemType)
		{
			case CItem.e_Type.rune:
				{
					stRuneInfo sRuneInfo = pItemControl.GetRuneInfo( iIndex );
					m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_rune_slot", strIndex } ), sRuneInfo.strIcon, null );         
					// The grade sprite name is built from the rune grade's numeric value after the
					// rarity_ prefix.
					m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_item_grade", strIndex } ), m_CUI.SbString( new object[] { "rarity_", (byte)sRuneInfo.eGrade } ), null );     
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_name", strIndex } ), sRuneInfo.iCodeName);        
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_type", strIndex } ), sRuneInfo.iCodeOption);      
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_ex", strIndex } ), sRuneInfo.iCodeExplain);    
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_base_Status", strIndex } ), m_CUI.strRuneOption( null, sRuneInfo ));     
					
					m_CUI.SetColor( m_CUI.SbString( new object[] { "sprite_slot_rarity", strIndex } ), pAdvanceControl.GetMasteryColor( (byte)sRuneInfo.eGrade ) );
				}
				break;
			case CItem.e_Type.material:
				{
					stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo( iIndex );
					m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_material_slot", strIndex } ), sMaterialInfo.strIcon, null );  
          
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_name", strIndex } ), sMaterialInfo.iCodeName);         
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_type", strIndex } ), sMaterialInfo.iCodeOption);       
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_ex", strIndex } ), sMaterialInfo.iCodeExplain);    
					
					m_CUI.SetColor( m_CUI.SbString( new object[] { "sprite_slot_rarity", strIndex } ), pAdvanceControl.GetMasteryColor( sMaterialInfo.btGrade ) );
				}
				break;
			case CItem.e_Type.etc:
				{
					stEtcInfo sEtcInfo = pItemControl.GetEtcInfo( iIndex );
					m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_etc_slot", strIndex } ), sEtcInfo.strIcon, null );  
          
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_name", strIndex } ), sEtcInfo.iCodeName);         
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_type", strIndex } ), sEtcInfo.iCodeOption);       
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_ex", strIndex } ), sEtcInfo.iCodeExplain);  
					
					m_CUI.SetColor( m_CUI.SbString( new object[] { "sprite_slot_rarity", strIndex } ), pAdvanceControl.GetMasteryColor( sEtcInfo.btGrade ) );
				}
				break;
			case CItem.e_Type.part:
				{
					stPartInfo sPartInfo = pItemControl.GetPartInfo( iIndex );
					m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_part_slot", strIndex } ), sPartInfo.strIcon, null );    
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_name", strIndex } ), sPartInfo.iCodeName);         
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_type", strIndex } ), sPartInfo.iCodeOption);       
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_ex", strIndex } ), sPartInfo.iCodeExplain);   
					
					m_CUI.SetColor( m_CUI.SbString( new object[] { "sprite_slot_rarity", strIndex } ), pAdvanceControl.GetMasteryColor( sPartInfo.btGrade ) );
				}
				break;
			case CItem.e_Type.relic:
				{
					stRelicInfo sRelicInfo = pItemControl.GetRelicInfo( iIndex );
					m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_relic_slot", strIndex } ), sRelicInfo.strIcon, null );     
					
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_name", strIndex } ), sRelicInfo.iCodeName);          
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_type", strIndex } ), sRelicInfo.iCodeOption);        
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_ex", strIndex } ), sRelicInfo.iCodeExplain);    
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_base_Status", strIndex } ), m_CUI.strRelricOption( sRelicInfo ));     
					
					m_CUI.SetColor( m_CUI.SbString( new object[] { "sprite_slot_rarity", strIndex } ), pAdvanceControl.GetMasteryColor( sRelicInfo.btGrade ) );
				}
				break;
			case CItem.e_Type.character:
				{
					stItemChaInfo sItemChaInfo = pItemControl.GetItemChaInfo( iIndex );
					m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_char_slot", strIndex } ), sItemChaInfo.strIcon, null );        

					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_name", strIndex } ), sItemChaInfo.iCodeName);          
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_type", strIndex } ), sItemChaInfo.iCodeOption);        
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_ex", strIndex } ), sItemChaInfo.iCodeExplain);    

					m_CUI.SetColor( m_CUI.SbString( new object[] { "sprite_slot_rarity", strIndex } ), pAdvanceControl.GetMasteryColor( sItemChaInfo.btGrade ) );
				}
				break;
			// A group item has no fixed slot, so each slot's atlas is tried in order (rune,
			// material, etc, part, relic, character), and the first one that contains the icon is
			// activated and given it. If none matches, no icon is shown.
			case CItem.e_Type.group:
				{
					stGroupInfo sGroupInfo = pItemControl.GetGroupInfo(iIndex);
					m_CUI.SetColor( m_CUI.SbString( new object[] { "sprite_slot_rarity", strIndex } ), pAdvanceControl.GetMasteryColor( sGroupInfo.btGrade ) );

					if ( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString( new object[] { "sprite_rune_slot", strIndex } ), sGroupInfo.strIcon ) != null )
					{
						m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_rune_slot", strIndex } ), true );
						m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_rune_slot", strIndex } ), sGroupInfo.strIcon, null );     
					}
					else if ( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString( new object[] { "sprite_material_slot", strIndex } ), sGroupInfo.strIcon ) != null )
					{ 
						m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_material_slot", strIndex } ), true );
						m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_material_slot", strIndex } ), sGroupInfo.strIcon, null ); 
					}
					else if ( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString( new object[] { "sprite_etc_slot", strIndex } ), sGroupInfo.strIcon ) != null )
					{ 
						m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_etc_slot", strIndex } ), true );
						m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_etc_slot", strIndex } ), sGroupInfo.strIcon, null );    
					}
					else if ( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString( new object[] { "sprite_part_slot", strIndex } ), sGroupInfo.strIcon ) != null )
					{ 
						m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_part_slot", strIndex } ), true );
						m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_part_slot", strIndex } ), sGroupInfo.strIcon, null );
					}
					else if ( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString( new object[] { "sprite_relic_slot", strIndex } ), sGroupInfo.strIcon ) != null )
					{ 
						m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_relic_slot", strIndex } ), true );
						m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_relic_slot", strIndex } ), sGroupInfo.strIcon, null );
					}
					else if ( m_CUI.GetUISpriteDataAtlas( m_CUI.SbString( new object[] { "sprite_char_slot", strIndex } ), sGroupInfo.strIcon ) != null )
					{
						m_CUI.ActiveUI( m_CUI.SbString( new object[] { "sprite_char_slot", strIndex } ), true );
						m_CUI.EditUISprite( m_CUI.SbString( new object[] { "sprite_char_slot", strIndex } ), sGroupInfo.strIcon, null );     
					}

					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_name", strIndex } ), sGroupInfo.iCodeName);      
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_ex", strIndex } ),  sGroupInfo.iCodeExplain); 
					m_CUI.EditUILabelText( m_CUI.SbString( new object[] { "txt_item_base_Status", strIndex } ),  sGroupInfo.iCodeOption); 
				}
				break;
		}
	}
	
	/// <summary>
	/// Confirms a cash purchase. It reads the stored shop index, looks up the shop entry, treats an
	/// iIndex of 0 as no entry, and checks the player's cash before summoning.
	/// </summary>
	void EH_btn_BuyExchangeOK( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
		{
			return;
		}

		int iShopIndex = (int)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		CShopControl pShopControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL ) as CShopControl;
		stShopItem sShopItem = pShopControl.GetShopItemInfo( iShopIndex );
		if( sShopItem.iIndex == 0 )
		{
			return;
		}

		int iPriceCash = sShopItem.iPriceCash;
		// When cash is short, the confirm popup is removed before the popup for missing cash
		// opens, so the two do not overlap, and no summon happens.
		if( CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() < iPriceCash )
		{
			string strIndex = "_item";
			m_CUI.RemovePopupUI( m_CUI.SbString( new object[] { "popup_buy_item_Panel(Clone)", strIndex } ), true );
			m_CUI.OpenNeedCashPopup( 0 );
			return;
		}

		GoGacha( sShopItem );
	}
	
	/// <summary>
	/// Runs one summon purchase end to end. It draws iCount items with re-rolls for duplicates and
	/// relic caps. If every draw succeeded it charges gold, cash or the free summon, grants the
	/// items, converts duplicate characters, starts the effects, saves and sends a record to the
	/// server. If the batch is incomplete it returns before any cost or item is applied.
	/// </summary>
	void GoGacha( stShopItem sShopItem )
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
		// The gold and cash pity counters are kept apart. The one that matches the price type is
		// advanced during the draws and written back only after a complete batch.
		byte btGachaCount = 0;
		if( sShopItem.ePriceType == e_PriceType.gold )
		{
			btGachaCount = pShopSaveInfo.btGachaGoldCount;
		}
		else if( sShopItem.ePriceType == e_PriceType.cash )
		{
			btGachaCount = pShopSaveInfo.btGachaRubyCount;
		}
		
		CItemControl pItemControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL ) as CItemControl;
		CShopControl pShopControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL ) as CShopControl;
		
		List<stGachaItem> lstGachaItemIndex = new List<stGachaItem>();
		int iCount = sShopItem.iItemCount;

		int itemCount = pUserInfo.GetItemCount(400011);

		// A negative balance of item 400011 absorbs draws first. Example: a stored -3 and 10
		// requested gives 7 draws and a stored 0. A stored -15 and 10 requested gives 0 draws and
		// a stored -5. This write happens before the draw loop, even though later steps may still
		// return.
		if (itemCount < 0)
		{
			itemCount = itemCount + iCount;			
			iCount = 0;

			if (itemCount > 0)
			{
				iCount = itemCount;
				itemCount = 0;
			}

			pUserInfo.SetItemCount(400011, itemCount);
		}
		
		for (int count = 0; count < iCount; count++)
		{
			// The counter wraps within 0..9: a value of 9 becomes 10 % 10 = 0.
			btGachaCount = (byte)(++btGachaCount % 10);
			int iRandomValue = 0;
			byte btCellCount = 0;
			bool bRelicExhausted = false;

			// Each roll is taken from the save info's random source for this shop entry. The cell
			// argument to GetGachaItem is always 0 here.
			iRandomValue = pShopSaveInfo.GetRandom(sShopItem.iIndex);

			stGachaItem sGachaItem = pShopControl.GetGachaItem(btCellCount, iRandomValue);

			// An item index of 0 means the draw found nothing. The loop stops, the batch comes up
			// short, and the count check below aborts the purchase.
			if( sGachaItem.iItemIndex == 0 )
			{
				break;         
			}
			
			CItem.e_Type eItemType = pItemControl.GetItemType( sGachaItem.iItemIndex );
			if( eItemType == CItem.e_Type.part || eItemType == CItem.e_Type.character )
			{
				// Parts and characters are rolled again until the result is not already in this
				// batch, so one summon never yields the same part or character twice.
				while ( lstGachaItemIndex.Exists( delegate( stGachaItem _sGachaItem ) { return _sGachaItem.iItemIndex == sGachaItem.iItemIndex; } ) == true )
				{
					iRandomValue = pShopSaveInfo.GetRandom( sShopItem.iIndex );
					sGachaItem = pShopControl.GetGachaItem( btCellCount, iRandomValue );
				}
			}
			else if( eItemType == CItem.e_Type.relic )
			{
				//유물의 경우 최대 보유 갯수를 넘지 못하도록 처리.
				stRelicInfo sRelicInfo = pItemControl.GetRelicInfo( sGachaItem.iItemIndex );

				// iTempCount adds the drawn item's count once for each time that item already sits
				// in this batch, so the cap check counts items owned plus items already won in
				// this summon.
				int iTempCount = 0;
				int iRetry = 0;

				if (lstGachaItemIndex.Count > 0)
				{
					for (int i = 0; i < lstGachaItemIndex.Count; ++i)
					{
						if (lstGachaItemIndex[i].iItemIndex == sGachaItem.iItemIndex)
						{
							iTempCount += sGachaItem.iItemCount;
						}
					}
				}

				// An iMaxCount of 0 means no cap. Otherwise the relic is rolled again while owned
				// plus batch count would reach the cap, with each new roll re-checking its own
				// relic's cap.
				while (sRelicInfo.iMaxCount != 0 && sRelicInfo.iMaxCount <= pUserInfo.GetItemCount( sGachaItem.iItemIndex ) + iTempCount )
				{
					// After 1000 re-rolls the draw gives up. Breaking the outer loop leaves the
					// batch short, so the purchase aborts with nothing charged.
					if (++iRetry > 1000)
					{
						bRelicExhausted = true;
						break;
					}
					iRandomValue = pShopSaveInfo.GetRandom( sShopItem.iIndex );
					sGachaItem = pShopControl.GetGachaItem( btCellCount, iRandomValue );
					sRelicInfo = pItemControl.GetRelicInfo( sGachaItem.iItemIndex );

					iTempCount = 0;

					for (int i = 0; i < lstGachaItemIndex.Count; ++i)
					{
						if (lstGachaItemIndex[i].iItemIndex == sGachaItem.iItemIndex)
						{
							iTempCount += sGachaItem.iItemCount;
						}
					}
				}
			}
			
			if (bRelicExhausted)
				break;

			lstGachaItemIndex.Add( sGachaItem );
		}

		// All-or-nothing rule: any stop above leaves fewer entries than iCount, and the method
		// returns before charging or granting.
		if( lstGachaItemIndex.Count != iCount )
			return;

		pUserInfo.setGrowupEventResult( "gacharelic", iCount );

		if( sShopItem.ePriceType == e_PriceType.gold )
		{
			m_CUI.m_btGachaType = 0;
			m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;

			pShopSaveInfo.btGachaGoldCount = btGachaCount;
			int iComp = DateTime.Compare( pShopSaveInfo.dtFreeGachaGold, CSingletonMono<CWebManager>.newInstance.GetServerTime2() );
			// A single gold summon at or after the free time uses a free charge instead of gold.
			// If charges remain, the next becomes available 10 minutes later. The last charge sets
			// the next free time to midnight of the next server day, by formatting the date as
			// yyyyMMdd and parsing it back.
			if( pShopSaveInfo.btFreeGachaGold > 0 && sShopItem.iItemCount == 1 && iComp <= 0 )
			{
				--pShopSaveInfo.btFreeGachaGold;
				DateTime dtResetTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
				if( pShopSaveInfo.btFreeGachaGold > 0 )
				{
					pShopSaveInfo.dtFreeGachaGold = dtResetTime.AddMinutes( 10 );
				}
				else
				{
					int iDate = int.Parse( dtResetTime.AddDays( 1 ).ToString( "yyyyMMdd" ) );
					pShopSaveInfo.dtFreeGachaGold = DateTime.ParseExact( iDate.ToString(), "yyyyMMdd", null );
				}
			}
			else
			{
				pUserInfo.AddGold( -sShopItem.iPriceGold );
				pUserInfo.QuestProcess( CQuestControl.e_Action.useGold, sShopItem.iPriceGold );
			}
		}

		byte btGachaType = 0;
		int iItemRubyCount = 0;

		int iTotalCount = lstGachaItemIndex.Count;

		CCharacterControl pCharControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL ) as CCharacterControl;
		if( sShopItem.ePriceType == e_PriceType.cash )
		{
			m_CUI.m_btGachaType = 1;
			m_CUI.m_btGachaCount = (byte)sShopItem.iItemCount;
			pShopSaveInfo.btGachaRubyCount = btGachaCount;

			// A free relic summon is consumed and the collection UI is redrawn so its free-state
			// display updates. It is logged as type 0 with price 0.
			if ( pUserInfo.IsSummonFree( "relric" ) )
			{
				pUserInfo.SummonFree( "relric" );
				CommonCollectionUI( CSingleton<CGlobalUI>.Instance.eCollectionTab );
				btGachaType = 0;
			}
			else
			{
				// A paid summon deducts cash, counts toward the ruby quest, and reopens the
				// purchase popup so it shows the new cash. It is logged as type 2 with its price.
				pUserInfo.AddCash( -sShopItem.iPriceCash );
				pUserInfo.QuestProcess( CQuestControl.e_Action.useRuby, sShopItem.iPriceCash );

                EH_btn_BuyExChange(sShopItem);
                btGachaType = 2;
				iItemRubyCount = sShopItem.iPriceCash;
			}
		}

		CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL ) as CAdvanceControl;
		List<cGachaRewardItem> lstGachaItem = new List<cGachaRewardItem>();
		List<stNewCharacter> lstNewChar = new List<stNewCharacter>();
		for (int i = 0; i < lstGachaItemIndex.Count; ++i )
		{
			lstGachaItem.Add( new cGachaRewardItem( lstGachaItemIndex[i].iItemIndex, lstGachaItemIndex[i].iItemCount ) );
			
			CItem.e_Type eItemType = pItemControl.GetItemType( lstGachaItemIndex[i].iItemIndex );
			if( eItemType == CItem.e_Type.character )
			{
				stItemChaInfo sItemChaInfo = pItemControl.GetItemChaInfo( lstGachaItemIndex[i].iItemIndex );

				// A character that is already owned is not granted again. Its reward entry becomes
				// the character's part, with the minimum count from the rank info for that
				// character's minimum rank.
				bool bExistingChar = !( pUserInfo.GetCharacter( sItemChaInfo.iCharacterIndex ) == null );
				if( bExistingChar )
				{
					stCharacterInfo sCharInfo = pCharControl.GetCharacterInfo( sItemChaInfo.iCharacterIndex );
					stRank sNextRank = pAdvanceControl.GetRankInfo( sCharInfo.btMinimunRank );
					lstGachaItem[i].ModifyItem( sItemChaInfo.iCharacterPart, sNextRank.iMinimumCount );
				}

				lstNewChar.Add( new stNewCharacter( sItemChaInfo.iCharacterIndex, bExistingChar, string.Empty ) );
			}
		}

		if( lstNewChar.Count != 0 )
		{
			CTutorialControl pTutoControl = CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL ) as CTutorialControl;
			// The character notice runs on the host's coroutine runner after 1.1 seconds, with
			// each character flagged as new or already owned.
			m_CUI.StartCoroutine( pTutoControl.GetNewCharacter( 1.1f, lstNewChar ) );
		}

		// Totals per item index are collected while the items are added. A repeated index sums its
		// counts, for example two entries of the same relic with counts 1 and 2 log 3.
		Dictionary<int, ScottGarland.BigInteger> dicLogCount = new Dictionary<int, ScottGarland.BigInteger>();

		for (int i = 0; i < lstGachaItemIndex.Count; ++i )
		{
			if (!dicLogCount.ContainsKey(lstGachaItemIndex[i].iItemIndex))
			{
				dicLogCount.Add(lstGachaItemIndex[i].iItemIndex, 0);
			}

			dicLogCount[lstGachaItemIndex[i].iItemIndex] += lstGachaItemIndex[i].iItemCount;

			pUserInfo.AddItem(lstGachaItemIndex[i].iItemIndex, lstGachaItemIndex[i].iItemCount);
		}

		// The host's gacha history records the shop item's index with a count of 1 for each
		// purchase, not for each item drawn.
		m_CUI.m_lstGachaIndex.Add(sShopItem.iItemIndex);
		m_CUI.m_lstGachaCount.Add( 1 );

		m_CUI.GachaEffectInvoke();

		if (dicLogCount.Count > 0)
		{
			m_CUI.StartCoroutine(InitScrollinvenGacha(1.0f, dicLogCount));
		}
        
		if( sShopItem.ePriceType == e_PriceType.gold )
		{
			pUserInfo.QuestProcess( CQuestControl.e_Action.gachaGold, lstGachaItemIndex.Count );
		}
		else if( sShopItem.ePriceType == e_PriceType.cash )
		{
			pUserInfo.QuestProcess( CQuestControl.e_Action.gachaCash, lstGachaItemIndex.Count );
		}

		// The main UI is set and the file saved after all inventory and counter changes, then the
		// list is rebuilt so the new items appear.
		CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );
		CSingleton<CFileControl>.Instance.SaveFile();

		StartCoroutine( InitScroll( 0.0f ) );

		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShopItem.iIndex.ToString(), string.Empty, 1);
		// The server record carries the log type (0 for gold or free, 2 for paid cash), the
		// requested count after any negative-balance adjustment, the number of rewards actually
		// drawn, the cash price and the cash left.
		WWWForm form = new WWWForm();
		form.AddField( "cmd", "shopartifactrecord" );
		form.AddField( "userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString() );
		form.AddField( "type", btGachaType );
		form.AddField( "itemcount", iCount );
		form.AddField("rewarditemcount", iTotalCount);
		form.AddField( "price", iItemRubyCount );
		form.AddField( "aftercash", pUserInfo.GetCash() );
		CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL, form.data, ResponseShopArtifactRecord, false, 110001 ) );
	}

	/// <summary>
	/// Callback for the record request. It changes no local state, since the purchase was applied
	/// and saved before the request was sent.
	/// </summary>
	void ResponseShopArtifactRecord( string data )
	{
	}
}
