/*
 * Builds and runs the equipment box popup. Start picks a prefab and fills it in one of two ways:
 * with the held counts of seven weapon or glove boxes, or with one shop item, a quantity selector
 * and a buy button. The selected quantity lives in m_iSelectSellItemCount. The min, plus, max and
 * held-button handlers change it, and set_item_detail_sell_count renders it together with the
 * cost. Each handler reads back the shop item index and type stored on the pressed button, so the
 * quantity limit is recomputed from current item counts on every change. EH_btn_BuyOK spends
 * currency, partly locally and the rest through a server itemremove request; BuyAfterProcess then
 * removes consumed items, draws or rolls rewards, grants them and closes the popups.
 */
using UnityEngine;
using System.Collections.Generic;

public class CChildEquipBoxUI : CChildUI
{
	/// <summary>
	/// Shop item index passed to SetData; Start stores it on the buttons so each handler receives
	/// it back as button data.
	/// </summary>
	private int m_iShopItem;
	/// <summary>
	/// Layout and purchase mode passed to SetData. all_weapon and all_glove get the seven-slot
	/// layout; buy and guild_shop show their currency panels; gacha and any other value get the
	/// single-item layout with the currency panels hidden.
	/// </summary>
	private string m_strType;

	public CChildEquipBoxUI()
	{
	}

	/// <summary>
	/// When this component is destroyed, asks CGamePlayUI, if an instance exists, to refresh
	/// through PossibleUpgradeItemUI.
	/// </summary>
	void OnDestroy()
	{
		if((CGamePlayUI)CSingletonMono<CGamePlayUI>.Instance != null)
			((CGamePlayUI)CSingletonMono<CGamePlayUI>.Instance).PossibleUpgradeItemUI();
	}

	void Awake()
	{
	}

	/// <summary>
	/// Stores the shop item and type. It must run before Start, which reads both fields to choose
	/// the prefab and the branch.
	/// </summary>
	public void SetData(int iShopItem, string strType)
	{
		m_iShopItem = iShopItem;
		m_strType = strType;
	}

	/// <summary>
	/// Creates or reuses the popup, then fills it. Every widget name carries the _sell postfix, and
	/// Update and the handlers look widgets up by those same names.
	/// </summary>
	public void Start()
	{
		CLanguageControl Lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CAdvanceControl Advance = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CShopControl Shop = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CItemControl Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// Postfix added to every widget name in this popup; Update hard-codes the matching
		// Btt_min_sell and Btt_plus_sell names.
		string strPostFix = "_sell";
		string strPrefabName = "popup_eqipbox_item_Panel";
		// The two all-box types use the main panel with seven slots; every other type uses the
		// single-item panel.
		if(m_strType == "all_weapon" || m_strType == "all_glove")
			strPrefabName = "popup_eqipbox_main_item_Panel";

		// Unity names an instantiated copy with a (Clone) suffix, so the lookup uses the prefab
		// name plus that suffix and the postfix. A new copy is only instantiated when none exists;
		// a reused copy just has its child ID set to equipBox again.
		if(m_CUI.GetUI(strPrefabName + "(Clone)" + strPostFix) == null)
		{
			GameObject goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strPrefabName));
            m_CUI.AddDynamicUI(goPopup.transform, "Anchor", strPostFix);
            m_CUI.AddPopupUI(goPopup.name, CChildUI.EChildID.equipBox);
		}
		else
		{
			m_CUI.SetPopupChildID(strPrefabName + "(Clone)" + strPostFix, CChildUI.EChildID.equipBox);
		}

		if(m_strType == "all_weapon")
		{
			// Weapon boxes 420001 to 420007 map to slot indices 0 to 6 and to shop entries 3001 to
			// 3007. For example, box 420004 fills slot 3 with its held count and the explanation
			// text of shop entry 3004.
			for(int i = 420001; i <= 420007; i++)
			{
				int iCount = User.GetItemCount(i);
				stShopItem sShop = Shop.GetShopItemInfo(3001 + (i - 420001));
				
				m_CUI.EditUISprite(m_CUI.SbString(new object[] {"sprite_etc_slot_box", (i - 420001), strPostFix}), "gacha_box_high");
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"sprite_equipbox_element_num_", (i - 420001), strPostFix}), m_CUI.InsertComma(iCount.ToString()));
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"sprite_equipbox_element_txt_", (i - 420001), strPostFix}), sShop.iExplainCode);
			}
			// The popup title puts the box text first, followed by the sub-item label in
			// parentheses.
			m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"txt_popup_name", strPostFix}), m_CUI.SbString(new object[] { Lang.GetText((int)Lang_Table_Define.e_Etc.etc_high_mileage_weapon_box), " (", Lang.GetText((int)Lang_Table_Define.e_Popup.Pop_equipbox_sub_item), ")"}));
		}
		else if(m_strType == "all_glove")
		{
			// Same mapping for gloves: 430001 to 430007 go to slots 0 to 6 and shop entries 3101
			// to 3107, drawn with the gacha_box_normal sprite.
			for(int i = 430001; i <= 430007; i++)
			{
				int iCount = User.GetItemCount(i);
				stShopItem sShop = Shop.GetShopItemInfo(3101 + (i - 430001));
				
				m_CUI.EditUISprite(m_CUI.SbString(new object[] {"sprite_etc_slot_box", (i - 430001), strPostFix}), "gacha_box_normal");
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"sprite_equipbox_element_num_", (i - 430001), strPostFix}), m_CUI.InsertComma(iCount.ToString()));
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"sprite_equipbox_element_txt_", (i - 430001), strPostFix}), sShop.iExplainCode);
			}
			// The glove title reuses the same base text as the weapon title and only changes the
			// label in parentheses.
			m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"txt_popup_name", strPostFix}), m_CUI.SbString(new object[] { Lang.GetText((int)Lang_Table_Define.e_Etc.etc_high_mileage_weapon_box), " (", Lang.GetText((int)Lang_Table_Define.e_Popup.Pop_equipbox_sub_glove), ")"}));
		}
		else
		{
			// iCount is the largest quantity the player can pay for. The shop type picks the held
			// item used as currency: 899993 by default, 899992 for equip_sub, 899988 for
			// guild_shop. Integer division by iPriceCash drops any remainder, so 1,250 held at a
			// price of 100 gives 12.
			stShopItem sShop = Shop.GetShopItemInfo(m_iShopItem);
			int iCount = User.GetItemCount(899993) / sShop.iPriceCash;
			if(sShop.eType == stShopItem.e_Type.equip_sub)
				iCount = User.GetItemCount(899992) / sShop.iPriceCash;
			else if(sShop.eType == stShopItem.e_Type.guild_shop)
				iCount = User.GetItemCount(899988) / sShop.iPriceCash;
			
			CItem.e_Type eType = Item.GetItemType(sShop.iItemIndex);
			stEtcInfo sEtc = Item.GetEtcInfo(sShop.iItemIndex);
			// In gacha mode the item is opened from the inventory rather than bought, so the limit
			// is simply how many of that item the player owns.
			if(m_strType == "gacha")
			{
				iCount = User.GetItemCount(sEtc.iIndex);
			}

			// Only the slot frame matching the item type is switched on. The grade sprite shows
			// only for runes, and the base status text only for etc and relic items.
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"sprite_rune_slot", strPostFix}), eType.Equals(CItem.e_Type.rune), false);
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"sprite_material_slot", strPostFix}), eType.Equals(CItem.e_Type.material), false);
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"sprite_etc_slot", strPostFix}), eType.Equals(CItem.e_Type.etc), false);
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"sprite_part_slot", strPostFix}), eType.Equals(CItem.e_Type.part), false);
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"sprite_relic_slot", strPostFix}), eType.Equals(CItem.e_Type.relic), false);
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"sprite_item_grade", strPostFix}), eType.Equals(CItem.e_Type.rune), false);
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"txt_item_base_Status", strPostFix}), eType.Equals(CItem.e_Type.etc) || eType.Equals(CItem.e_Type.relic), false);
			// The "+ count" bundle label is visible only for guild shop entries, although its text
			// is set for every type.
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"txt_item_count", strPostFix}), sShop.eType.Equals(stShopItem.e_Type.guild_shop), false);
			m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"txt_item_count", strPostFix}), m_CUI.SbString(new object[] { "+ ", sShop.iItemCount}));

			// Press and release on the item button are routed to m_CUI's EH_btn_PressItemDetail
			// and EH_btn_ReleaseItemDetail, each given the etc item index as data.
			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_sell_item_element", strPostFix}), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_sell_item_element", strPostFix}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_sell_item_element", strPostFix}), sEtc.iIndex, UIButtonMessage.Trigger.OnPress);
			
			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_sell_item_element", strPostFix}), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_sell_item_element", strPostFix}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_sell_item_element", strPostFix}), sEtc.iIndex, UIButtonMessage.Trigger.OnRelease);
			
			// Icons, names, texts, sell price and rarity colour are filled only for etc items; for
			// other types these widgets keep whatever the prefab holds.
			if(eType.Equals(CItem.e_Type.etc))
			{
				m_CUI.EditUISprite(m_CUI.SbString(new object[] {"sprite_etc_slot_box", strPostFix}), sEtc.strIcon);
				m_CUI.EditUISprite(m_CUI.SbString(new object[] {"sprite_equip_parts_image", strPostFix}), sEtc.strIcon2);
				string strName = Lang.GetText(sEtc.iCodeName);
				// equip and equip_sub names append the shop explanation in parentheses; guild shop
				// items of the inven_gacha subtype append the medal text instead.
				if(sShop.eType == stShopItem.e_Type.equip || sShop.eType == stShopItem.e_Type.equip_sub)
				{
					strName = m_CUI.SbString(new object[] {Lang.GetText(sEtc.iCodeName), " (", Lang.GetText(sShop.iExplainCode), ")"});
				}
				else if(sShop.eType == stShopItem.e_Type.guild_shop && sEtc.eSubType == stEtcInfo.e_SubType.inven_gacha)
				{
					strName = m_CUI.SbString(new object[] {Lang.GetText(sEtc.iCodeName), " (", Lang.GetText((int)Lang_Table_Define.e_CommonText.Common_text_Def_Medal), ")"});
				}
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"txt_item_name", strPostFix}), strName);
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"txt_item_name2", strPostFix}), strName);
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_item_ex", strPostFix }), sEtc.iCodeOption);
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_item_type", strPostFix }), sEtc.iCodeExplain);
				// This sets the cost label to the etc sell price, but set_item_detail_sell_count
				// at the end of Start overwrites it with price times quantity.
				m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"popup_txt_cost_num", strPostFix}), m_CUI.InsertComma(sEtc.iSellPrice.ToString()));
				m_CUI.SetColor(m_CUI.SbString(new object[] {"sprite_slot_rarity", strPostFix}), Advance.GetMasteryColor(sEtc.btGrade));
			}
			
			// Min, plus and max call this component on press and carry the shop item and type as
			// data. Every quantity handler reads that data back to recompute the limit.
			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), this, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), "EH_btn_item_detail_min", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), m_iShopItem, UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData2(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), m_strType, UIButtonMessage.Trigger.OnPress);
			
			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), this, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), "EH_btn_item_detail_plus", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), m_iShopItem, UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData2(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), m_strType, UIButtonMessage.Trigger.OnPress);

			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), this, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), "EH_btn_item_detail_max", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), m_iShopItem, UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData2(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), m_strType, UIButtonMessage.Trigger.OnPress);
			
			// Releasing any of the three buttons resets the hold timer that drives Update's
			// auto-repeat.
			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), this, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), m_iShopItem, UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData2(m_CUI.SbString(new object[] {"Btt_min", strPostFix}), m_strType, UIButtonMessage.Trigger.OnRelease);

			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), this, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), m_iShopItem, UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData2(m_CUI.SbString(new object[] {"Btt_plus", strPostFix}), m_strType, UIButtonMessage.Trigger.OnRelease);

			m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), this, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), "EH_btn_item_detail_release", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), m_iShopItem, UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData2(m_CUI.SbString(new object[] {"Btt_max", strPostFix}), m_strType, UIButtonMessage.Trigger.OnRelease);
			
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"popup_txt_USD", strPostFix}), false, false);
			
			// The selection starts at one unit, or at zero when iCount is zero; a zero selection
			// later disables the buy button.
			m_iSelectSellItemCount = 1;
			if(iCount < m_iSelectSellItemCount)
				m_iSelectSellItemCount = iCount;
			m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"popup_txt_num", strPostFix}), m_CUI.SbString(new object[] { m_CUI.InsertComma(m_iSelectSellItemCount.ToString()), " / ", m_CUI.InsertComma(iCount.ToString())}) );
			
			m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"txt_shop_sell_item", strPostFix}), (int)Lang_Table_Define.e_Btt.Btt_item_1);
			
			// The extra image set appears only when the etc item has a second icon.
			m_CUI.ActiveUI(m_CUI.SbString(new object[] {"sprite_equip_image_etc_set", strPostFix}), !string.IsNullOrEmpty(sEtc.strIcon2), false);
			
			// buy mode shows the held currency with its icon: material_image300 with item 899993
			// for equip, material_image00 with item 899992 for equip_sub. Other shop types leave
			// these widgets untouched.
			if(m_strType == "buy")
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[] {"txt_item_name2", strPostFix}), false, false);
				m_CUI.ActiveUI(m_CUI.SbString(new object[] {"name_back2", strPostFix}), false, false);
                if (sShop.eType == stShopItem.e_Type.equip)
                {
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "popup_image_gold", strPostFix }), "material_image300");
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "own_image_gold", strPostFix }), "material_image300");
					m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"own_txt_cost_buy_item_num", strPostFix}), m_CUI.InsertComma(User.GetItemCount(899993).ToString()) );
				}
				else if(sShop.eType == stShopItem.e_Type.equip_sub)
                {
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "popup_image_gold", strPostFix }), "material_image00");
                    m_CUI.EditUISprite(m_CUI.SbString(new object[] { "own_image_gold", strPostFix }), "material_image00");
					m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"own_txt_cost_buy_item_num", strPostFix}), m_CUI.InsertComma(User.GetItemCount(899992).ToString()) );
				}
			}
			else if(m_strType == "guild_shop")
			{
				m_CUI.ActiveUI(m_CUI.SbString(new object[] {"txt_item_name2", strPostFix}), false, false);
				m_CUI.ActiveUI(m_CUI.SbString(new object[] {"name_back2", strPostFix}), false, false);
				
				if(sShop.eType == stShopItem.e_Type.guild_shop)
				{
					if(sShop.eGuildShop == stShopItem.e_GuildShop.all_medal)
					{
						m_CUI.EditUISprite(m_CUI.SbString(new object[] {"popup_image_gold", strPostFix}), "guild_stone");
						m_CUI.EditUISprite(m_CUI.SbString(new object[] {"own_image_gold", strPostFix}), "guild_stone");
						int iGuildMedal = 0;
						cGuild pGuild = User.pGuild;
						if(pGuild != null)
							iGuildMedal = pGuild.iPoint;
						m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"own_txt_cost_buy_item_num", strPostFix}), m_CUI.InsertComma(iGuildMedal.ToString()));
					}
					else
					{
						m_CUI.EditUISprite(m_CUI.SbString(new object[] {"popup_image_gold", strPostFix}), "decoration_small");
						m_CUI.EditUISprite(m_CUI.SbString(new object[] {"own_image_gold", strPostFix}), "decoration_small");
						m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"own_txt_cost_buy_item_num", strPostFix}), m_CUI.InsertComma(User.GetItemCount(899988).ToString()));						
					}
				}
			}
			else
			{
				// gacha and any unlisted mode hide both the gold info and the owned panels.
				m_CUI.ActiveUI(m_CUI.SbString(new object[] {"set_goldinfo", strPostFix}), false, false);
				m_CUI.ActiveUI(m_CUI.SbString(new object[] {"own_set", strPostFix}), false, false);
			}
			// Renders quantity and cost using Btt_min's object, because its OnPress data already
			// holds the shop item and type set above.
			set_item_detail_sell_count(m_CUI.GetUI(m_CUI.SbString(new object[] {"Btt_min", strPostFix})).gameObject);
		}

		// The buy and close buttons are wired in every layout, including the two all-box types.
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_shop_sell_item", strPostFix}), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_shop_sell_item", strPostFix}), "EH_btn_BuyOK", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString(new object[] {"Btt_shop_sell_item", strPostFix}), m_iShopItem, UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData2(m_CUI.SbString(new object[] {"Btt_shop_sell_item", strPostFix}), m_strType, UIButtonMessage.Trigger.OnClick);
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] {"Btt_close", strPostFix}), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] {"Btt_close", strPostFix}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Returns true only while a core_mix_set copy is present in m_CUI; otherwise returns false.
	/// </summary>
	public override bool Escape()
	{
		if(m_CUI.GetUI("core_mix_set(Clone)") != null)
			return true;
		return false;
	}

	/// <summary>
	/// Auto-repeat for the held min and plus buttons, which share one timer. The timer grows by the
	/// frame time. Past 0.3 s each frame changes the count by 1, and from 2 s on by 10, so a plus
	/// held for 2.5 s steps by 1 per frame until 2 s, then by 10. The timer only goes back to zero
	/// through EH_btn_item_detail_release.
	/// </summary>
	void Update()
	{
        if (m_CUI.GetUIButtonPressed("Btt_min_sell") == true)
		{
			m_fSelectSellPressTime += Time.deltaTime;
			if(m_fSelectSellPressTime > 0.3f)
			{
				if(m_fSelectSellPressTime < 2f)
					m_iSelectSellItemCount -= 1;
				else
					m_iSelectSellItemCount -= 10;
				
				// After each step, EH_btn_item_detail_view clamps and redraws the count, using the
				// button object's stored shop item and type.
				EH_btn_item_detail_view(m_CUI.GetUI("Btt_min_sell").gameObject);
			}
		}
		if(m_CUI.GetUIButtonPressed("Btt_plus_sell") == true)
		{
			m_fSelectSellPressTime += Time.deltaTime;
			if(m_fSelectSellPressTime > 0.3f)
			{
				if(m_fSelectSellPressTime < 2f)
					m_iSelectSellItemCount += 1;
				else
					m_iSelectSellItemCount += 10;
				
				EH_btn_item_detail_view(m_CUI.GetUI("Btt_plus_sell").gameObject);
			}
		}
	}

	/// <summary>
	/// Single-tap decrement. It is ignored when the button has no data or the count is already 1 or
	/// less, so a tap never takes the selection below 1.
	/// </summary>
	void EH_btn_item_detail_min(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;
		if(m_iSelectSellItemCount <= 1)
			return;
		
		m_iSelectSellItemCount--;
		
		CSoundControl Sound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		Sound.Play("fx_ui_button");
		
		set_item_detail_sell_count(data);
	}
	
	/// <summary>
	/// Single-tap increment. It recomputes the affordable or owned limit the same way Start does
	/// and only steps up while the selection is below that limit; with 12 affordable, a selection
	/// of 12 stays at 12.
	/// </summary>
	void EH_btn_item_detail_plus(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;
		int iShopItem = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		string strType = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		
		CItemControl Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl Shop = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem sShop = Shop.GetShopItemInfo(iShopItem);
		
		CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCount = User.GetItemCount(899993) / sShop.iPriceCash;
		if(sShop.eType == stShopItem.e_Type.equip_sub)
			iCount = User.GetItemCount(899992) / sShop.iPriceCash;
		else if(sShop.eType == stShopItem.e_Type.guild_shop)
			iCount = User.GetItemCount(899988) / sShop.iPriceCash;
		
		stEtcInfo sEtc = Item.GetEtcInfo(sShop.iItemIndex);

		if(strType == "gacha")
		{
			iCount = User.GetItemCount(sEtc.iIndex);
		}

		if(iCount <= m_iSelectSellItemCount)
			return;
		
		m_iSelectSellItemCount++;
		
		CSoundControl Sound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		Sound.Play("fx_ui_button");
		
		set_item_detail_sell_count(data);
	}
	
	/// <summary>
	/// Sets the selection to the full limit; the sound and redraw are skipped when it is already
	/// there. If nothing is affordable the limit is 0, so the selection becomes 0 and the buy
	/// button is disabled.
	/// </summary>
	void EH_btn_item_detail_max(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;
		int iShopItem = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		string strType = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

		CItemControl Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl Shop = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem sShop = Shop.GetShopItemInfo(iShopItem);
		
		CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCount = User.GetItemCount(899993) / sShop.iPriceCash;
		if(sShop.eType == stShopItem.e_Type.equip_sub)
			iCount = User.GetItemCount(899992) / sShop.iPriceCash;
		else if(sShop.eType == stShopItem.e_Type.guild_shop)
			iCount = User.GetItemCount(899988) / sShop.iPriceCash;
		stEtcInfo sEtc = Item.GetEtcInfo(sShop.iItemIndex);

		if(strType == "gacha")
		{
			iCount = User.GetItemCount(sEtc.iIndex);
		}

		if(iCount == m_iSelectSellItemCount)
			return;
		
		m_iSelectSellItemCount = iCount;

		CSoundControl Sound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		Sound.Play("fx_ui_button");
		
		set_item_detail_sell_count(data);
	}
	
	/// <summary>
	/// Clamp used by Update after it has moved the count by 1 or 10. The lower bound is checked
	/// first: a count below 1 becomes 1 without checking the limit on that call, and a count above
	/// the limit becomes the limit. The click sound plays only when the value was already in range.
	/// </summary>
	void EH_btn_item_detail_view(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;
		int iShopItem = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		string strType = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

		CItemControl Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl Shop = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem sShop = Shop.GetShopItemInfo(iShopItem);
		
		CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCount = User.GetItemCount(899993) / sShop.iPriceCash;
		if(sShop.eType == stShopItem.e_Type.equip_sub)
			iCount = User.GetItemCount(899992) / sShop.iPriceCash;
		else if(sShop.eType == stShopItem.e_Type.guild_shop)
			iCount = User.GetItemCount(899988) / sShop.iPriceCash;
		
		stEtcInfo sEtc = Item.GetEtcInfo(sShop.iItemIndex);

		if(strType == "gacha")
		{
			iCount = User.GetItemCount(sEtc.iIndex);
		}

		if(m_iSelectSellItemCount < 1)
			m_iSelectSellItemCount = 1;
		else if(iCount < m_iSelectSellItemCount)
			m_iSelectSellItemCount = iCount;
		else
		{
			CSoundControl Sound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			Sound.Play("fx_ui_button");
		}

		set_item_detail_sell_count(data);
	}
	
	/// <summary>
	/// Wired to release of min, plus and max, so the next hold again waits 0.3 s before repeating.
	/// </summary>
	void EH_btn_item_detail_release()
	{
		m_fSelectSellPressTime = 0;
	}
	
	/// <summary>
	/// Redraws the quantity as "selected / limit" and the cost as price times selection. For
	/// example, a price of 100 with 3 selected and a limit of 12 shows "3 / 12" and 300. The buy
	/// button is enabled only while the selection is above zero.
	/// </summary>
	void set_item_detail_sell_count(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;
		int iShopItem = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		string strType = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		
		CItemControl Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl Shop = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem sShop = Shop.GetShopItemInfo(iShopItem);
		
		CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iCount = User.GetItemCount(899993) / sShop.iPriceCash;
		if(sShop.eType == stShopItem.e_Type.equip_sub)
			iCount = User.GetItemCount(899992) / sShop.iPriceCash;
		else if(sShop.eType == stShopItem.e_Type.guild_shop)
			iCount = User.GetItemCount(899988) / sShop.iPriceCash;

		stEtcInfo sEtc = Item.GetEtcInfo(sShop.iItemIndex);

		if(strType == "gacha")
		{
			iCount = User.GetItemCount(sEtc.iIndex);
		}

		string strPostFix = "_sell";
		int iCost = sShop.iPriceCash * m_iSelectSellItemCount;
		m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"popup_txt_num", strPostFix}), m_CUI.SbString(new object[] {m_CUI.InsertComma(m_iSelectSellItemCount.ToString()), " / ", m_CUI.InsertComma(iCount.ToString())}));
		m_CUI.EditUILabelText(m_CUI.SbString(new object[] {"popup_txt_cost_num", strPostFix}), m_CUI.InsertComma(iCost.ToString()));
		m_CUI.SetUIButtonEnabled(m_CUI.SbString(new object[] {"Btt_shop_sell_item", strPostFix}), (m_iSelectSellItemCount > 0), false);
	}

	/// <summary>
	/// Currency item deducted through the server request, kept so a failed response can restore it.
	/// </summary>
	private int m_iTempItemIndex;
	/// <summary>
	/// Locally held item spent before the server share; its amount is kept in m_biTempClientCost.
	/// </summary>
	private int m_iTempItemClientIndex;
	private ScottGarland.BigInteger m_biTempClientCost = 0;
	private ScottGarland.BigInteger m_biTempCost = 0;
	/// <summary>
	/// Selected quantity, shared by Start, the quantity handlers, Update and BuyAfterProcess.
	/// </summary>
	private int m_iSelectSellItemCount;
	/// <summary>
	/// Seconds the min or plus button has been held; Update uses it to choose the repeat step.
	/// </summary>
	private float m_fSelectSellPressTime;
	/// <summary>
	/// Buy button handler. gacha mode spends nothing here and goes straight to BuyAfterProcess.
	/// Otherwise the total cost is price times selection, paid first from a locally held item and
	/// the remainder from the server-side currency.
	/// </summary>
	void EH_btn_BuyOK(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;
		int iShopItem = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		string strType = (string)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		CItemControl Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl Shop = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		m_CUI.EH_btn_popup_empty();
		// The temp fields are cleared first so that a failure response restores only what this
		// purchase deducted.
		m_iTempItemIndex = 0;
		m_iTempItemClientIndex = 0;
		m_biTempCost = 0;
		m_biTempClientCost = 0;
		
		stShopItem sShop = Shop.GetShopItemInfo(iShopItem);
		if(strType == "gacha")
		{
			BuyAfterProcess(iShopItem, strType);
		}
		else
		{
			int iCost = sShop.iPriceCash * m_iSelectSellItemCount;

			// By default the cost is paid with item 899993 and no local share. equip_sub pairs
			// 899992 with local item 899991, and guild_shop pairs 899988 with 899987.
			int iItemIndex = 899993;
			int iClientItemIndex = 0;
			if(sShop.eType == stShopItem.e_Type.equip_sub)
			{
				iItemIndex = 899992;
				iClientItemIndex = 899991;
			}
			else if(sShop.eType == stShopItem.e_Type.guild_shop)
            {
                iItemIndex = 899988;
                iClientItemIndex = 899987;
			}
				
			m_iTempItemClientIndex = iClientItemIndex;
			// The local share never exceeds what is held. With a cost of 500 and 200 held, 200 is
			// removed and 300 remains for the server. With 800 held, all 500 is removed, the
			// remaining cost goes negative, and no request is sent.
			CItem Money = User.GetItem(iClientItemIndex);
			if(Money != null)
			{
				int iClientMoney = Money.iItemCount;
				int iClientCash = iCost;
				if(iCost - iClientMoney > 0)
					iClientCash = iCost - (iCost - iClientMoney);
				m_biTempClientCost = iClientCash;
				User.RemoveItem(iClientItemIndex, iClientCash);
				iCost -= iClientMoney;
			}
			// The server share is subtracted from the local count before the request.
			// ResponseItemRemove then either sets the count the server returns or adds both shares
			// back.
			if(iCost > 0)
			{
				m_biTempCost = iCost;
				m_iTempItemIndex = iItemIndex;
				CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iItemIndex, User.GetItemCount(iItemIndex) - iCost);
				
				WWWForm Form = new WWWForm();
				Form.AddField("cmd", "itemremove");
				Form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
				Form.AddField("itemindex", iItemIndex);
				Form.AddField("count", iCost);
                CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, Form.data, ResponseItemRemove, false));
				// The empty popup shown here stays up until ResponseItemRemove starts with
				// EH_btn_popup_empty.
				CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
				return;
			}
			else
			{
				// When the local item covers the whole cost, the purchase completes without a
				// server call.
				BuyAfterProcess(m_iShopItem, m_strType);
				return;
			}
		}
	}

    /// <summary>
    /// Handles the itemremove reply. Only the values of the last entry in the nested JSON arrays
    /// survive the loops. Result code 1 sets that item's count to the server value and completes
    /// the purchase.
    /// </summary>
    void ResponseItemRemove(string data)
    {
        m_CUI.EH_btn_popup_empty();
        
		SimpleJSON.JSONNode Rootdata = SimpleJSON.JSON.Parse(data);
		int iResultCode = 0;
		int iIndex = 0;
		int iCount = 0;
		
		for(int i = 0; i < Rootdata.Count; ++i)
		{
			for(int j = 0; j < Rootdata[i].Count; ++j)
			{
				iResultCode = int.Parse(Rootdata[i][j]["iResultCode"]);
                iIndex = int.Parse(Rootdata[i][j]["iItemIndex"]);
                iCount = int.Parse(Rootdata[i][j]["iItemCount"]);
            }
		}

		if(iResultCode == 1)
		{
			CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iIndex, iCount);
			BuyAfterProcess(m_iShopItem, m_strType);
			return;
		}
		else
		{
			// Any other result adds both deducted shares back from the temp fields, converting
			// each BigInteger through its string form. It then saves, refreshes the sibling
			// screens and shows the buy-failure popup.
			CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;
			CItem Money = User.GetItem(m_iTempItemClientIndex);
			if(Money != null)
                CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(m_iTempItemClientIndex, Money.iItemCount + int.Parse(m_biTempClientCost.ToString()));
			CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(m_iTempItemIndex, User.GetItemCount(m_iTempItemIndex) + int.Parse(m_biTempCost.ToString()));
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
            ResetDisplay();
			CLanguageControl Lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(Lang.GetText((int)Lang_Table_Define.e_ErrorCode.ERROR_10b_Buy_Fail), null, "RemovePopupUI", m_CUI);
		}
	}

	/// <summary>
	/// Finishes a purchase or box opening: plays the reward sound, makes m_CUI the main UI, removes
	/// consumed items, collects rewards and grants them. It then starts the reward display,
	/// refreshes and saves, and closes all three box popups. The all-box branches test m_strType;
	/// the single-item branch uses the passed shop item and type.
	/// </summary>
	void BuyAfterProcess(int iShopItem, string strType)
	{
		CItemControl Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CShopControl Shop = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CUserInfo User = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
		CSoundControl Sound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		Sound.Play("fx_Get_item");
		
		CSingleton<CGlobalUI>.Instance.SetMainUI (m_CUI);
		cShopSaveInfo cSaveInfo = User.pShopSaveInfo;
		
		// Relic guild shop draws are collected in this list; link-group rolls are collected in the
		// dictionary as item index to total count.
		List<stGachaItem> m_lsMileage = new List<stGachaItem>();
		Dictionary<int, int> m_dicEtcGroupResult = new Dictionary<int, int>();
		
		if(m_strType == "all_weapon") //   무기 상자
		{
			// Adds one effect entry for the whole weapon box set. Every held box from 420001 to
			// 420007 is then removed, and each unit rolls its link group once, so 3 of box 420002
			// give three rolls.
			m_CUI.m_lstGachaIndex.Add(420000);
			m_CUI.m_lstGachaCount.Add(1);
			m_CUI.GachaEffectInvoke();
			
			for(int i = 420001; i <= 420007; i++)
			{
				int iCount = User.GetItemCount(i);
				if(iCount > 0)
				{
					stEtcInfo sEtc = Item.GetEtcInfo(i);
					User.RemoveItem(sEtc.iIndex, iCount);
					CSingleton<CClient>.Instance.TrackEvent("Item", "Use", (3001 + (i - 420001)).ToString(), string.Empty, iCount);

					for(int j = 0 ; j < iCount ; ++j)
						m_dicEtcGroupResult = Item.GetGroupItem(m_dicEtcGroupResult, sEtc.iIndex, sEtc.iLinkGroup, 1);
				}
			}
		}
		else if(m_strType == "all_glove") // 장갑 상자
		{
			// Glove boxes follow the same steps with effect index 430000 and tracking ids 3101 to
			// 3107.
			m_CUI.m_lstGachaIndex.Add(430000);
			m_CUI.m_lstGachaCount.Add(1);
			m_CUI.GachaEffectInvoke();
			
			for(int i = 430001; i <= 430007; i++)
			{
				int iCount = User.GetItemCount(i);
				if(iCount > 0)
				{
					stEtcInfo sEtc = Item.GetEtcInfo(i);
					User.RemoveItem(sEtc.iIndex, iCount);
					CSingleton<CClient>.Instance.TrackEvent("Item", "Use", (3101 + (i - 430001)).ToString(), string.Empty, iCount);
					for(int j = 0 ; j < iCount ; ++j)
						m_dicEtcGroupResult = Item.GetGroupItem(m_dicEtcGroupResult, sEtc.iIndex, sEtc.iLinkGroup, 1);
				}
			}
		}
		else
		{
			stShopItem sShop = Shop.GetShopItemInfo(iShopItem);
			stEtcInfo sEtc = Item.GetEtcInfo(sShop.iItemIndex);
			
			// Item 431006 is handed, with the selected quantity, to the equip shop screen's
			// GoGacha when that screen exists. The popups then close, and nothing is granted,
			// displayed or saved here.
			if(sEtc.iIndex == 431006) //출전부품 뽑기케이스일경우 처리!
			{
				CChildUI cChild = m_CUI.GetChildUI(CChildUI.EChildID.shopEquip);
				if(cChild != null)
				{
					CChildShopEquipUI cChildShopEquip = (CChildShopEquipUI)cChild;
					cChildShopEquip.GoGacha(sShop, m_iSelectSellItemCount);
				}
				m_CUI.RemovePopupUI("popup_eqipbox_main_item_Panel(Clone)", true);
				m_CUI.RemovePopupUI("popup_eqipbox_item_Panel(Clone)", true);
				m_CUI.RemovePopupUI("popup_eqipbox_sub_item_Panel(Clone)", true);
				return;
			}
			
			m_CUI.m_lstGachaIndex.Add(sEtc.iIndex);
			m_CUI.m_lstGachaCount.Add(1);
			m_CUI.GachaEffectInvoke();
			
			// gacha mode removes the opened items from the inventory. A purchase already paid in
			// EH_btn_BuyOK only records a BuyItem event.
			if(strType == "gacha")
			{
				User.RemoveItem(sEtc.iIndex, m_iSelectSellItemCount);
				CSingleton<CClient>.Instance.TrackEvent("Item", "Use", sShop.iIndex.ToString(), string.Empty, m_iSelectSellItemCount);
			}
			else
				CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", sShop.iIndex.ToString(), string.Empty, m_iSelectSellItemCount);
			
			//레어뽑기는 길드상품몰은 겹치지 않게 뽑기
			if(sShop.eGuildShop == stShopItem.e_GuildShop.relric)
			{
				int iCount = m_iSelectSellItemCount;
				
				// A negative count of item 400011 absorbs draws first. At -3 with 5 selected, 0 is
				// stored and 2 draws remain; at -5 with 3 selected, -2 is stored and no draws
				// remain. A zero or positive count leaves every draw.
				int iRelicBox = User.GetItemCount(400011);
				if(iRelicBox < 0)
				{
					iRelicBox += iCount;
					iCount = 0;
					if(iRelicBox > 0)
					{
						iCount = iRelicBox;
						iRelicBox = 0;
					}
					
					User.SetItemCount(400011, iRelicBox);
				}
				
				// Each draw takes a random value from cShopSaveInfo for 400010; a gacha item with
				// index 0 ends all remaining draws.
				for(int i = 0; i < iCount; ++i)
				{
					byte btType = 0; //출전부품(고정), 퀘스트부품(랜덤) 뽑기
					int iRand = cSaveInfo.GetRandom(400010); // 출전 부품
					
					stGachaItem sGachaItem = Shop.GetGachaItem(btType, iRand);
					
					if(sGachaItem.iItemIndex == 0)
						break;
					
					//중복인경우 출력되지 않음
					CItem.e_Type eType = Item.GetItemType(sGachaItem.iItemIndex);
					// Parts and characters are redrawn until the index is absent from m_lsMileage,
					// so a draw of that type never repeats an entry already drawn in this
					// purchase.
					if(eType.Equals(CItem.e_Type.part) || eType.Equals(CItem.e_Type.character))
					{
						while(m_lsMileage.Exists(delegate(stGachaItem _sGachaItem) { return _sGachaItem.iItemIndex == sGachaItem.iItemIndex; }))
						{
							iRand = cSaveInfo.GetRandom(400010); // 출전 부품
							sGachaItem = Shop.GetGachaItem(btType, iRand);
						}
					}
					else if(eType.Equals(CItem.e_Type.relic))
					{
						// A relic with a nonzero iMaxCount is redrawn while its held count plus
						// the amounts already drawn here reaches the cap. For example, cap 3, 2
						// held and one earlier draw of 1 give 3, which forces a redraw. After 1000
						// retries the current draw is dropped and all remaining draws stop.
						stRelicInfo sRelic = Item.GetRelicInfo(sGachaItem.iItemIndex);
						int iMileageRelicCount = 0;
						int iRetry = 0;
						for(int k = 0; k < m_lsMileage.Count; ++k)
						{
							if(m_lsMileage[k].iItemIndex == sGachaItem.iItemIndex)
							{
								iMileageRelicCount += sGachaItem.iItemCount;
							}
						}
						while(sRelic.iMaxCount != 0 && sRelic.iMaxCount <= (User.GetItemCount(sGachaItem.iItemIndex) + iMileageRelicCount))
						{
							if(++iRetry > 1000)
								break;
							iRand = cSaveInfo.GetRandom(400010); // 출전 부품
							sGachaItem = Shop.GetGachaItem(btType, iRand);
							sRelic = Item.GetRelicInfo(sGachaItem.iItemIndex);
							
							iMileageRelicCount = 0;
							for(int k = 0; k < m_lsMileage.Count; ++k)
							{
								if(m_lsMileage[k].iItemIndex == sGachaItem.iItemIndex)
								{
									iMileageRelicCount += sGachaItem.iItemCount;
								}
							}
						}
						if(iRetry > 1000)
							break;
					}
					
					m_lsMileage.Add(sGachaItem);
				}
			}
			else
			{
				// Other items roll the link group once per unit, meaning quantity times bundle
				// size: 3 selected of a bundle of 5 gives 15 rolls.
				for(int i = 0 ; i < m_iSelectSellItemCount * sShop.iItemCount ; ++i)
					m_dicEtcGroupResult = Item.GetGroupItem(m_dicEtcGroupResult, sEtc.iIndex, sEtc.iLinkGroup, 1);
			}
		}
		
		// Totals per item index for the reward display. Each drawn entry is granted as it is
		// summed.
		Dictionary<int, ScottGarland.BigInteger> m_dicMileageItemAccumulationSaveInfo = new Dictionary<int, ScottGarland.BigInteger>();
		for(int i = 0 ; i < m_lsMileage.Count ; ++i)
		{
			if(m_dicMileageItemAccumulationSaveInfo.ContainsKey(m_lsMileage[i].iItemIndex))
				m_dicMileageItemAccumulationSaveInfo[m_lsMileage[i].iItemIndex] += m_lsMileage[i].iItemCount;
			else
				m_dicMileageItemAccumulationSaveInfo.Add(m_lsMileage[i].iItemIndex, m_lsMileage[i].iItemCount);
			
			User.AddItem(m_lsMileage[i].iItemIndex, m_lsMileage[i].iItemCount);
		}
		
		// Link-group totals are added into the same dictionary, and each key is granted the
		// dictionary's total for that key.
		foreach(int m_iKey in m_dicEtcGroupResult.Keys)
		{
			if(!m_dicMileageItemAccumulationSaveInfo.ContainsKey(m_iKey))
				m_dicMileageItemAccumulationSaveInfo.Add(m_iKey, 0);
			
			m_dicMileageItemAccumulationSaveInfo[m_iKey] += m_dicEtcGroupResult[m_iKey];
			User.AddItem(m_iKey, m_dicMileageItemAccumulationSaveInfo[m_iKey]);
		}
		
		if(m_dicMileageItemAccumulationSaveInfo.Count > 0)
		{
			// The reward list coroutine starts only when at least one item index was collected.
			m_CUI.StartCoroutine(InitScrollinvenGacha(1f, m_dicMileageItemAccumulationSaveInfo));
		}
		
		ResetDisplay();
		
		// CGamePlayUI, if present, is told to refresh its gacha state after the local file has
		// been saved by ResetDisplay.
		if((CGamePlayUI)CSingletonMono<CGamePlayUI>.Instance != null)
            ((CGamePlayUI)CSingletonMono<CGamePlayUI>.Instance).PossibleGachaUI();

        // All three popup variants are removed by name, whichever one was open.
        m_CUI.RemovePopupUI("popup_eqipbox_main_item_Panel(Clone)",true);
        m_CUI.RemovePopupUI("popup_eqipbox_item_Panel(Clone)",true);
        m_CUI.RemovePopupUI("popup_eqipbox_sub_item_Panel(Clone)",true);
	}
	
	/// <summary>
	/// Refreshes each sibling screen currently present under m_CUI, then saves the local file even
	/// when none was found. The guild shop screen is passed true when the current tab is valent or
	/// honor_stone.
	/// </summary>
	void ResetDisplay()
	{
		CChildUI cChild = m_CUI.GetChildUI(CChildUI.EChildID.shopEquip);
		if(cChild != null)
		{
			CChildShopEquipUI cChildShopEquip = (CChildShopEquipUI)cChild;
			cChildShopEquip.ResetDisplay();
		}

		cChild = m_CUI.GetChildUI(CChildUI.EChildID.guildShop);
		if(cChild != null)
		{
			CChildGuildShopUI cChildGuildShop = (CChildGuildShopUI)cChild;
			cChildGuildShop.ResetDisplay(CSingleton<CGlobalUI>.Instance.eGuildShopTab == CGlobalUI.e_GuildShopTab.valent
			                             || CSingleton<CGlobalUI>.Instance.eGuildShopTab == CGlobalUI.e_GuildShopTab.honor_stone);
		}

		cChild = m_CUI.GetChildUI(CChildUI.EChildID.pvpmatch);
		if(cChild != null)
		{
			CChildPvpMatchUI cChildPvpMatch = (CChildPvpMatchUI)cChild;
			cChildPvpMatch.ResetDisplayTicket();
		}
		
		cChild = m_CUI.GetChildUI(CChildUI.EChildID.pvpReady);
		if(cChild != null)
		{
			CChildPvpReadyUI cChildPvpReady = (CChildPvpReadyUI)cChild;
			cChildPvpReady.ResetDisplayTicket();
		}
		
		cChild = m_CUI.GetChildUI(CChildUI.EChildID.chaosmatch);
		if(cChild != null)
		{
			CChildChaosMatchUI cChildChaosMatch = (CChildChaosMatchUI)cChild;
			cChildChaosMatch.ResetDisplayTicket();
		}

        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }
}
