/*
 * Builds the shop purchase popups and the "not enough currency" popups, and carries out the
 * purchases behind their confirm buttons. Each opener instantiates a prefab, attaches it under
 * "Anchor" with a name suffix, registers it as a popup and binds button handlers by name, with
 * payloads stored by SetUIData. The confirm handlers read those payloads back with GetUIData,
 * check the balance, charge it, update quests, save and refresh the main UI. Shop entry 2001 and
 * entry 706 share pShopSaveInfo.btExchangeHardResetCount: each purchase of 2001 raises its own
 * next price and adds one to the reset total shown for 706. Diamond purchases go to the server and
 * finish in a response callback.
 */
using System;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
	/// <summary>
	/// Opens the purchase popup for shop entry 2001 and shows the current escalating price, the
	/// currency and the item details; the purchase itself happens in
	/// EH_btn_BuyExChangeHardResetCountOK. It returns without opening anything when the entry is
	/// not found (iIndex 0).
	/// </summary>
	public void EH_btn_BuyExChangeHardResetCount()
	{
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cShopControl.GetShopItemInfo(2001);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// The price grows linearly with purchases already made: base plus base times count. With
		// iPriceCash 100 and a count of 2 this is 100 + 200 = 300. The OK handler recomputes it
		// the same way, so the shown and charged prices match as long as the count has not changed
		// in between.
		int iPrice = shopItemInfo.iPriceCash + shopItemInfo.iPriceCash * pShopSaveInfo.btExchangeHardResetCount;
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
		// Every name inside this popup gets the fixed suffix "_item", so the handlers below can
		// look up its buttons and labels by name. The OK handler later closes the popup by this
		// same suffix.
		string strIndex = "_item";
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		this.EditButtonLinkScript("Btt_shop_buy_item" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_shop_buy_item" + strIndex, "EH_btn_BuyExChangeHardResetCountOK", UIButtonMessage.Trigger.OnClick);
		// The shop index travels to the OK handler as button data and is not read from a field, so
		// the handler buys exactly the entry this popup was opened for.
		this.SetUIData("Btt_shop_buy_item" + strIndex, shopItemInfo.iIndex, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_close" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		// Close is wired straight to RemovePopupUI, so cancelling changes no state.
		this.EditButtonLinkFunction("Btt_close" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditUILabelText("popup_txt_cost_buy_item_num" + strIndex, InsertComma(iPrice.ToString()));
		this.ActiveUI("txt_event_sale" + strIndex, false, false);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type itemType = cItemControl.GetItemType(shopItemInfo.iItemIndex);
		int item_index = shopItemInfo.iItemIndex;
		// At most one slot sprite is enabled, the one matching the item type. For group items none
		// of these comparisons is true, and the group case further down picks a slot itself. The
		// grade sprite is shown only for runes. The base-status label is shown only for none and
		// relic, the types whose case fills it in or leaves it empty.
		this.ActiveUI("sprite_rune_slot" + strIndex, itemType == CItem.e_Type.rune, false);
		this.ActiveUI("sprite_material_slot" + strIndex, itemType == CItem.e_Type.material, false);
		this.ActiveUI("sprite_etc_slot" + strIndex, itemType == CItem.e_Type.etc, false);
		this.ActiveUI("sprite_part_slot" + strIndex, itemType == CItem.e_Type.part, false);
		this.ActiveUI("sprite_relic_slot" + strIndex, itemType == CItem.e_Type.relic, false);
		this.ActiveUI("sprite_char_slot" + strIndex, itemType == CItem.e_Type.character, false);
		this.ActiveUI("sprite_item_grade" + strIndex, itemType == CItem.e_Type.rune, false);
		this.ActiveUI("txt_item_base_Status" + strIndex, itemType == CItem.e_Type.none || itemType == CItem.e_Type.relic, false);
		this.EditUILabelText("txt_slot_num" + strIndex, "x" + shopItemInfo.iItemCount);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Sets the currency icon on both the cost and the "owned" display. Only gold and cash also
		// write the owned amount, gold shortened by InsertAlphabet and cash comma-formatted. The
		// other price types leave that label as the prefab has it, and any unlisted price type
		// changes nothing here.
		switch (shopItemInfo.ePriceType)
		{
		case e_PriceType.gold:
			this.EditUISprite("popup_image_gold" + strIndex, "image_cash", null);
			this.EditUISprite("own_image_gold" + strIndex, "image_cash", null);
			this.EditUILabelText("own_txt_cost_buy_item_num" + strIndex, this.InsertAlphabet(pUserInfo.biGold.ToString(), 0, false));
			break;
		case e_PriceType.cash:
			this.EditUISprite("popup_image_gold" + strIndex, "cash02", null);
			this.EditUISprite("own_image_gold" + strIndex, "cash02", null);
			this.EditUILabelText("own_txt_cost_buy_item_num" + strIndex, InsertComma(pUserInfo.GetCash().ToString()));
			break;
		case e_PriceType.honer:
			this.EditUISprite("popup_image_gold" + strIndex, "stone_coin_1", null);
			this.EditUISprite("own_image_gold" + strIndex, "stone_coin_1", null);
			break;
		case e_PriceType.winner:
			this.EditUISprite("popup_image_gold" + strIndex, "stone_coin_0", null);
			this.EditUISprite("own_image_gold" + strIndex, "stone_coin_0", null);
			break;
		case e_PriceType.challenge:
			this.EditUISprite("popup_image_gold" + strIndex, "stone_coin_3", null);
			this.EditUISprite("own_image_gold" + strIndex, "stone_coin_3", null);
			break;
		}
		// The same item button gets two bindings: EH_btn_PressItemDetail on press and
		// EH_btn_ReleaseItemDetail on release. Each receives the item index (not the shop index)
		// as its data.
		this.EditButtonLinkScript("Btt_buy_item_element" + strIndex, this, UIButtonMessage.Trigger.OnPress);
		this.EditButtonLinkFunction("Btt_buy_item_element" + strIndex, "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		this.SetUIData("Btt_buy_item_element" + strIndex, item_index, UIButtonMessage.Trigger.OnPress);
		this.EditButtonLinkScript("Btt_buy_item_element" + strIndex, this, UIButtonMessage.Trigger.OnRelease);
		this.EditButtonLinkFunction("Btt_buy_item_element" + strIndex, "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		this.SetUIData("Btt_buy_item_element" + strIndex, item_index, UIButtonMessage.Trigger.OnRelease);
		// Fills icon, name, description, type text and rarity colour from the per-type info table.
		// Rune and relic also fill the base-status text that was enabled above. Types not listed
		// leave the popup with its prefab defaults.
		switch (itemType)
		{
		case CItem.e_Type.rune:
		{
			stRuneInfo runeInfo = cItemControl.GetRuneInfo(item_index);
			this.EditUISprite("sprite_rune_slot" + strIndex, runeInfo.strIcon, null);
			// The grade sprite name is "rarity_" followed by the numeric grade, so a grade of 3
			// selects "rarity_3".
			this.EditUISprite("sprite_item_grade" + strIndex, "rarity_" + (byte)runeInfo.eGrade, null);
			this.EditUILabelText("txt_item_name" + strIndex, runeInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + strIndex, runeInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + strIndex, runeInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + strIndex, cAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
			this.EditUILabelText("txt_item_base_Status" + strIndex, this.strRuneOption(null, runeInfo));
			break;
		}
		case CItem.e_Type.material:
		{
			stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(item_index);
			this.EditUISprite("sprite_material_slot" + strIndex, materialInfo.strIcon, null);
			this.EditUILabelText("txt_item_name" + strIndex, materialInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + strIndex, materialInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + strIndex, materialInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + strIndex, cAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.etc:
		{
			stEtcInfo etcInfo = cItemControl.GetEtcInfo(item_index);
			this.EditUISprite("sprite_etc_slot" + strIndex, etcInfo.strIcon, null);
			this.EditUILabelText("txt_item_name" + strIndex, etcInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + strIndex, etcInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + strIndex, etcInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + strIndex, cAdvanceControl.GetMasteryColor(etcInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.part:
		{
			stPartInfo partInfo = cItemControl.GetPartInfo(item_index);
			this.EditUISprite("sprite_part_slot" + strIndex, partInfo.strIcon, null);
			this.EditUILabelText("txt_item_name" + strIndex, partInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + strIndex, partInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + strIndex, partInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + strIndex, cAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.relic:
		{
			stRelicInfo relicInfo = cItemControl.GetRelicInfo(item_index);
			this.EditUISprite("sprite_relic_slot" + strIndex, relicInfo.strIcon, null);
			this.EditUILabelText("txt_item_name" + strIndex, relicInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + strIndex, relicInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + strIndex, relicInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + strIndex, cAdvanceControl.GetMasteryColor(relicInfo.btGrade), false);
			this.EditUILabelText("txt_item_base_Status" + strIndex, this.strRelricOption(relicInfo));
			break;
		}
		case CItem.e_Type.character:
		{
			stItemChaInfo itemChaInfo = cItemControl.GetItemChaInfo(item_index);
			this.EditUISprite("sprite_char_slot" + strIndex, itemChaInfo.strIcon, null);
			this.EditUILabelText("txt_item_name" + strIndex, itemChaInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + strIndex, itemChaInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + strIndex, itemChaInfo.iCodeOption);
			this.SetColor("sprite_slot_rarity" + strIndex, cAdvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
			break;
		}
		case CItem.e_Type.group:
		{
			stGroupInfo groupInfo = cItemControl.GetGroupInfo(item_index);
			this.SetColor("sprite_slot_rarity" + strIndex, cAdvanceControl.GetMasteryColor(groupInfo.btGrade), false);
			// A group has no slot type of its own. The slots are tried in a fixed order (rune,
			// material, etc, part, relic, character) and the first one whose atlas holds the group
			// icon is enabled and set. If no atlas has it, no icon is shown, but the texts below
			// are still filled.
			if (this.GetUISpriteDataAtlas("sprite_rune_slot" + strIndex, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_rune_slot" + strIndex, true, false);
				this.EditUISprite("sprite_rune_slot" + strIndex, groupInfo.strIcon, null);
			}
			else if (this.GetUISpriteDataAtlas("sprite_material_slot" + strIndex, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_material_slot" + strIndex, true, false);
				this.EditUISprite("sprite_material_slot" + strIndex, groupInfo.strIcon, null);
			}
			else if (this.GetUISpriteDataAtlas("sprite_etc_slot" + strIndex, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_etc_slot" + strIndex, true, false);
				this.EditUISprite("sprite_etc_slot" + strIndex, groupInfo.strIcon, null);
			}
			else if (this.GetUISpriteDataAtlas("sprite_part_slot" + strIndex, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_part_slot" + strIndex, true, false);
				this.EditUISprite("sprite_part_slot" + strIndex, groupInfo.strIcon, null);
			}
			else if (this.GetUISpriteDataAtlas("sprite_relic_slot" + strIndex, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_relic_slot" + strIndex, true, false);
				this.EditUISprite("sprite_relic_slot" + strIndex, groupInfo.strIcon, null);
			}
			else if (this.GetUISpriteDataAtlas("sprite_char_slot" + strIndex, groupInfo.strIcon) != null)
			{
				this.ActiveUI("sprite_char_slot" + strIndex, true, false);
				this.EditUISprite("sprite_char_slot" + strIndex, groupInfo.strIcon, null);
			}
			this.EditUILabelText("txt_item_name" + strIndex, groupInfo.iCodeName);
			this.EditUILabelText("txt_item_ex" + strIndex, groupInfo.iCodeExplain);
			this.EditUILabelText("txt_item_type" + strIndex, groupInfo.iCodeOption);
			break;
		}
		}
	}

	/// <summary>
	/// Confirm handler for the popup built by EH_btn_BuyExChangeHardResetCount. data is the clicked
	/// button; its stored OnClick value is the shop index, and the handler returns at once when
	/// none was stored.
	/// </summary>
	private void EH_btn_BuyExChangeHardResetCountOK(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iShopIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		string strIndex = "_item";
		// The popup is removed before any check, so it closes even when the purchase is refused
		// further down.
		this.RemovePopupUI("popup_buy_item_Panel(Clone)" + strIndex, true);
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cShopControl.GetShopItemInfo(iShopIndex);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// Refuses once the purchase count reaches the entry's btDailyLimit. With a limit of 3,
		// counts 0, 1 and 2 may buy and a count of 3 returns silently.
		if (pShopSaveInfo.btExchangeHardResetCount >= shopItemInfo.btDailyLimit)
		{
			return;
		}
		int iPrice = shopItemInfo.iPriceCash + shopItemInfo.iPriceCash * pShopSaveInfo.btExchangeHardResetCount;
		// With too little cash, the need-cash popup opens and nothing is charged or counted.
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() < iPrice)
		{
			this.OpenNeedCashPopup(0);
			return;
		}
		// Cash is deducted before the counter is raised. The higher counter raises the next price
		// and also the reset total shown in EH_btn_day_reset_check.
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddCash(-iPrice);
		pShopSaveInfo.btExchangeHardResetCount += 1;
		// Queues the bought item and its count for the gacha effect. The two lists are appended
		// together, so their entries stay paired by position.
		this.m_lstGachaIndex.Add(shopItemInfo.iItemIndex);
		this.m_lstGachaCount.Add(shopItemInfo.iItemCount);
		this.GachaEffectInvoke();
		// Reports one purchase of this shop index and then the cash spent, before the save, so the
		// quest progress is written in the same SaveFile call.
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, iShopIndex, 0, 0, 0, 0, 0, 0, false);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iPrice, 0, 0, 0, 0, 0, 0, 0, 0, false);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItemInfo.iIndex.ToString(), string.Empty, (long)1);
	}

	/// <summary>
	/// Opens the confirmation popup for buying a daily reset of map iIndex with shop entry 706. It
	/// returns without a popup when that entry is missing, and the map index is passed to
	/// EH_btn_day_reset as button data.
	/// </summary>
	public void EH_btn_day_reset_check(int iIndex)
	{
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cShopControl.GetShopItemInfo(706);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stShopItem shopItemInfo2 = cShopControl.GetShopItemInfo(706);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_Panel"));
		string strIndex = "_item";
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI("popup_buy_item_Q_Panel(Clone)" + strIndex, CChildUI.EChildID.none);
		this.EditButtonLinkScript("Btt_buy_item_Q_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_item_Q_ok" + strIndex, "EH_btn_day_reset", UIButtonMessage.Trigger.OnClick);
		this.SetUIData("Btt_buy_item_Q_ok" + strIndex, iIndex, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_buy_item_Q_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_item_Q_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditUILabelText("popup_txt_goods" + strIndex, shopItemInfo.iNameCode);
		// The allowance is the entry's daily limit plus every purchase of entry 2001, minus resets
		// already used on this map. With btDailyLimit 3, a count of 1 and 2 resets used, the label
		// reads "(2/4)". Nothing here stops the remainder from going below zero in the text.
		int iRemainReset = shopItemInfo2.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount - cMapControl.GetDayResetCount(iIndex);
		int iMaxReset = shopItemInfo2.btDailyLimit + CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo.btExchangeHardResetCount;
		this.EditUILabelText("popup_txt_help" + strIndex, cLanguageControl.GetText(shopItemInfo.iExplainCode) + "\n\n" + cLanguageControl.GetText(20001122) + " (" + iRemainReset + "/" + iMaxReset + ")");
		this.ActiveUI("cash_group" + strIndex, true, false);
		// Shows the fixed price of entry 706 next to the player's current cash.
		this.EditUILabelText("cash_price" + strIndex, InsertComma(shopItemInfo.iPriceCash.ToString()));
		this.EditUILabelText("txt_cash_image001" + strIndex, InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash().ToString()));
	}

	/// <summary>
	/// Confirm handler for the day-reset popup. The stored OnClick value is the map index, and the
	/// popup is removed before the price check.
	/// </summary>
	private void EH_btn_day_reset(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		int iMapIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		this.RemovePopupUI();
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopItem shopItemInfo = cShopControl.GetShopItemInfo(706);
		if (shopItemInfo.iIndex == 0)
		{
			return;
		}
		// Charges the flat price of entry 706. No purchase count is involved here, unlike the
		// escalating price of entry 2001.
		if (shopItemInfo.iPriceCash > CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash())
		{
			this.OpenNeedCashPopup(0);
			return;
		}
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddCash(-shopItemInfo.iPriceCash);
		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, shopItemInfo.iPriceCash, 0, 0, 0, 0, 0, 0, 0, 0, false);
		CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		// Clears the map's daily try count, then records one more used reset. The second step
		// lowers the remainder that EH_btn_day_reset_check shows next time.
		cMapControl.ResetDayTryCount(iMapIndex);
		cMapControl.AddDayResetCount(iMapIndex);
		CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		cSoundControl.Play("fx_Get_item");
		CSingleton<CGlobalUI>.Instance.SetMainUI(this);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", shopItemInfo.iIndex.ToString(), string.Empty, (long)1);
	}

	/// <summary>
	/// Opens or refreshes the diamond confirmation popup for one price entry. The popup is
	/// instantiated only when none with this name exists, so a repeated call rebinds the same popup
	/// without stacking a new one. The whole stShopPrice is stored as button data.
	/// </summary>
	public void EH_btn_Buy_Diamond(stShopPrice sShopPrice)
	{
		CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strIndex = "_item";
		if (this.GetUI("popup_buy_item_Q_diamond_Panel" + strIndex) == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Q_diamond_Panel"));
			this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		}
		this.EditButtonLinkScript("Btt_buy_item_Q_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_item_Q_ok" + strIndex, "EH_btn_Buy_Diamond_OK", UIButtonMessage.Trigger.OnClick);
		this.SetUIData("Btt_buy_item_Q_ok" + strIndex, sShopPrice, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_buy_item_Q_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_item_Q_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		this.EditUILabelText("popup_txt_goods" + strIndex, sShopPrice.iCodeName);
		// The displayed price comes from iPriceKCoin and is compared against the diamond balance,
		// which is the same field EH_btn_Buy_Diamond_OK checks.
		this.EditUILabelText("cash_price" + strIndex, InsertComma(sShopPrice.iPriceKCoin.ToString()));
		this.EditUILabelText("txt_cash_image001" + strIndex, InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetDiamond().ToString()));
	}

	/// <summary>
	/// Confirm handler for a diamond purchase. It reads back the stored stShopPrice, returns
	/// without closing the popup when it is missing or has index 0, and otherwise closes it before
	/// checking the balance.
	/// </summary>
	private void EH_btn_Buy_Diamond_OK(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		stShopPrice stShopPrice = (stShopPrice)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (stShopPrice.iIndex == 0)
		{
			return;
		}
		this.RemovePopupUI();
		// The local balance check only decides whether to open the need-diamond popup. The actual
		// charge is left to the server, and the client balance is changed only from the server's
		// reply.
		if (stShopPrice.iPriceKCoin > CSingleton<CClient>.Instance.pUser.pUserInfo.GetDiamond())
		{
			this.OpenNeedDiamondPopup(0);
			return;
		}
		// Posts a billing_diamond form with user sequence, shop index and client version code to
		// the account URL. ResponseBillingDiamond handles the reply.
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("cmd", "billing_diamond");
		wWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		wWWForm.AddField("shopindex", stShopPrice.iIndex);
		wWWForm.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, new Action<string>(this.ResponseBillingDiamond), false, 20205, 0f));
		// An empty popup is shown while the request runs. ResponseBillingDiamond closes it first
		// thing, whatever the result.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
	}

	/// <summary>
	/// Parses the server reply as a two-level JSON array and reads result code, shop index and
	/// diamond balance from each inner object. Each pass overwrites the previous one, so only the
	/// last object counts.
	/// </summary>
	private void ResponseBillingDiamond(string data)
	{
		this.EH_btn_popup_empty();
		int iResultCode = 0;
		int iUserDiamond = 0;
		int iShopIndex = 0;
		SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(data);
		for (int i = 0; i < jsonNode.Count; i++)
		{
			for (int j = 0; j < jsonNode[i].Count; j++)
			{
				iResultCode = int.Parse((string)jsonNode[i][j]["iResultCode"]);
				iShopIndex = int.Parse((string)jsonNode[i][j]["iShopIndex"]);
				iUserDiamond = int.Parse((string)jsonNode[i][j]["iDiamond"]);
			}
		}
		// Result code 1 is the only success path. Any other value, including 0 when the reply held
		// no objects, shows the localized error popup.
		if (iResultCode == 1)
		{
			CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			stShopPrice shopCash = cShopControl.GetShopCash(iShopIndex);
			// The diamond balance is set to the server's value rather than reduced locally. The
			// purchase is then finished by BuyAfterProcess, which gets the price entry looked up
			// by the returned shop index and a newly generated GUID string.
			CSingleton<CClient>.Instance.pUser.pUserInfo.SetDiamond(iUserDiamond);
			this.BuyAfterProcess(shopCash, Guid.NewGuid().ToString(), true);
		}
		else
		{
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLanguageControl.GetText(10006028), null, "RemovePopupUI", cLanguageControl.pUI);
		}
	}

	/// <summary>
	/// The need-diamond popup's suffix is the current popup count, so its child names come from
	/// that count. A non-zero iCash puts "x &lt;amount&gt;" and four line breaks above the help
	/// text, so 50 gives "x 50" followed by the text.
	/// </summary>
	public void OpenNeedDiamondPopup(int iCash = 0)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_diamond_Panel"));
		string strIndex = this.PopupUICount().ToString();
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strHelp = cLanguageControl.GetText(32100066);
		if (iCash != 0)
		{
			strHelp = "x " + iCash.ToString() + "\n\n\n\n" + cLanguageControl.GetText(32100066);
		}
		this.EditUILabelText("popup_txt_cash_help" + strIndex, strHelp);
		this.EditButtonLinkScript("Btt_buy_cash_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		// Confirm leads to EH_btn_GoShopDiamond and cancel only closes the popup.
		this.EditButtonLinkFunction("Btt_buy_cash_ok" + strIndex, "EH_btn_GoShopDiamond", UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_need_cash_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_need_cash_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Same layout as the need-diamond popup, with its own prefab, help text code and confirm
	/// handler EH_btn_GoShopOblivion.
	/// </summary>
	public void OpenNeedOblivionPopup(int iCash = 0)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_oblivion_Panel"));
		string strIndex = this.PopupUICount().ToString();
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strHelp = cLanguageControl.GetText(32101029);
		if (iCash != 0)
		{
			strHelp = "x " + iCash.ToString() + "\n\n\n\n" + cLanguageControl.GetText(32101029);
		}
		this.EditUILabelText("popup_txt_cash_help" + strIndex, strHelp);
		this.EditButtonLinkScript("Btt_buy_cash_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_cash_ok" + strIndex, "EH_btn_GoShopOblivion", UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_need_cash_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_need_cash_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Opened by both cash purchase handlers above with iCash 0, so those calls show the help text
	/// without the amount line. Confirm leads to EH_btn_GoShopCash.
	/// </summary>
	public void OpenNeedCashPopup(int iCash = 0)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_cash_Panel"));
		string strIndex = this.PopupUICount().ToString();
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strHelp = cLanguageControl.GetText(10008562);
		if (iCash != 0)
		{
			strHelp = "x " + iCash.ToString() + "\n\n\n\n" + cLanguageControl.GetText(10008562);
		}
		this.EditUILabelText("popup_txt_cash_help" + strIndex, strHelp);
		this.EditButtonLinkScript("Btt_buy_cash_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_cash_ok" + strIndex, "EH_btn_GoShopCash", UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_need_cash_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_need_cash_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Informational popup with only a cancel button, so it leads nowhere else.
	/// </summary>
	public void OpenNeedPointPopup()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_point_Panel"));
		string strIndex = this.PopupUICount().ToString();
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		this.EditButtonLinkScript("Btt_need_point_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_need_point_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Offers to go and buy gold through EH_btn_GoBuyGold. It shows no amounts.
	/// </summary>
	public void OpenNeedGoldPopup()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_gold_Panel"));
		string strIndex = this.PopupUICount().ToString();
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		this.EditButtonLinkScript("Btt_buy_gold_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_gold_ok" + strIndex, "EH_btn_GoBuyGold", UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_need_gold_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_need_gold_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// Shows the player's current iLife value in the auto_num label. Confirm leads to
	/// EH_btn_GoBuyPoint.
	/// </summary>
	public void OpenNeedAutoPopup()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_need_auto_Panel"));
		string strIndex = this.PopupUICount().ToString();
		this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
		this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
		this.EditUILabelText("auto_num" + strIndex, CSingleton<CClient>.Instance.pUser.pUserInfo.iLife.ToString());
		this.EditButtonLinkScript("Btt_buy_auto_ok" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_buy_auto_ok" + strIndex, "EH_btn_GoBuyPoint", UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkScript("Btt_need_auto_cancel" + strIndex, this, UIButtonMessage.Trigger.OnClick);
		this.EditButtonLinkFunction("Btt_need_auto_cancel" + strIndex, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}
}
