/*
 * Fills one row of the newbie growth event list. The row's slot number is matched against the
 * user's saved shop tab 6 records, and the matching record's iPrice is used as progress.
 * btDataType picks a localized quest text, and a GROWTH row overrides it. Progress is capped at
 * the target btDataCount, then drawn as "progress / target" and a fill bar. The reward icon is
 * chosen by item type, and the matched record's iItemIndex decides whether the claim button or the
 * clear marker appears. The buttons are linked to the item detail press/release handlers and to
 * CChildEventNewbieGrowupUI's reward handler.
 */
using System.Collections.Generic;

public class CReuserCellUINewbieGrowupElement : UIReuseScrollViewCell
{
	/// <summary>Growth event kinds (the row's btDataType) and row kinds (btType).</summary>
	public class cNewbieGrowupEvent
	{
		/// <summary>
		/// Row kind read from btType. NORMAL is 0 and GROWTH is 1.
		/// </summary>
		public enum E_TYPE
		{
			NORMAL = 0,
			GROWTH,
		}

		/// <summary>
		/// Event kinds read from btDataType, numbered from 1, so DOUGEON_CLEAR is 1 and GUILD is
		/// 17. A value outside this range hits the default case and leaves the text empty.
		/// </summary>
		public enum E_TYPE_EVENT
		{
			DOUGEON_CLEAR = 1,
			ARENA_COUNT,
			PC_CREATE,
			PC_EQUIP,
			PC_GET,
			LEVELUP,
			MARKET,
			TOWER_CLEAR,
			TOWER_PLUS,
			TRAINING_CHECK,
			TRAINING_IN,
			TRAINING_OUT,
			MAILBOX_CHECK,
			RECOVERY_CHECK,
			RECOVERY_STONE,
			RECOVERY_TRAINING,
			GUILD,
		}
	}

    // CTor
    public CReuserCellUINewbieGrowupElement() : base()
    {
    }



    // Method
    public override void UpdateData(IReuseCellData Celldata)
    {
        CReuseCellData celldata = Celldata as CReuseCellData;

        if (celldata == null)
            return;

        m_CellData = celldata;
        // Cast directly, so a cell carrying any other payload type throws here.
        stNewbieGrowupEvent stData = (stNewbieGrowupEvent) celldata.data;

        CItemControl pItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUI pUI = pItemControl.pUI;
        CLanguageControl pLanguageControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        List<cShopTab> listtabValue = null;

        // Checked with ContainsKey first, so a user without tab 6 gets a null list instead of an
        // exception.
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(6))
            listtabValue = pUserInfo.pShopSaveInfo.dicShopTab[6];

        cShopTab stShopTab = null;
        cShopTab shoptab = null;

        // If tab 6 is absent listtabValue stays null and no record is matched.
        for (int i = 0; listtabValue != null && i < listtabValue.Count; ++i)
        {
            shoptab = listtabValue[i];

            if (shoptab == null)
                continue;

            // The first record whose btSlot equals the row's btIndex is used, and later duplicates
            // are ignored. Null entries are skipped.
            if (stData.btIndex == shoptab.btSlot)
            {
                stShopTab = shoptab;

                break;
            }
        }

        string strQuset = string.Empty;
        // Target count, used as the [value] placeholder, the right side of the progress label, the
        // cap and the fill bar input.
        int iDATA = stData.btDataCount;
        int iReward = 0;

        // Every case sets iReward the same way and differs only in the text id. Some texts take
        // the [value] placeholder filled with the target count, and the others are used as is.
        switch (stData.btDataType)
        {
            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.DOUGEON_CLEAR:
                strQuset = pLanguageControl.GetText(32202037).Replace("[value]", iDATA.ToString());
                // A quest with no matching slot record shows progress 0.
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.ARENA_COUNT:
                strQuset = pLanguageControl.GetText(32202038).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.PC_CREATE:
                // This text has no [value] replacement, so the target count appears only in the
                // progress label.
                strQuset = pLanguageControl.GetText(32202039);
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.PC_EQUIP:
                strQuset = pLanguageControl.GetText(32202040);
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.PC_GET:
                strQuset = pLanguageControl.GetText(32202041).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.LEVELUP:
                strQuset = pLanguageControl.GetText(32202042).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.MARKET:
                strQuset = pLanguageControl.GetText(32202043);
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.TOWER_CLEAR:
                strQuset = pLanguageControl.GetText(32202044).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.TOWER_PLUS:
                strQuset = pLanguageControl.GetText(32202045).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.TRAINING_CHECK:
                strQuset = pLanguageControl.GetText(32202046).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.TRAINING_IN:
                strQuset = pLanguageControl.GetText(32202047);
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.TRAINING_OUT:
                strQuset = pLanguageControl.GetText(32202048).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.MAILBOX_CHECK:
                strQuset = pLanguageControl.GetText(32202049).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.RECOVERY_CHECK:
                strQuset = pLanguageControl.GetText(32202050).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.RECOVERY_STONE:
                strQuset = pLanguageControl.GetText(32202051).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.RECOVERY_TRAINING:
                strQuset = pLanguageControl.GetText(32202052).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            case (int) cNewbieGrowupEvent.E_TYPE_EVENT.GUILD:
                strQuset = pLanguageControl.GetText(32202053).Replace("[value]", iDATA.ToString());
                iReward = stShopTab != null ? stShopTab.iPrice : 0;
            break;

            default:
            break;
        }

        // A GROWTH row replaces whatever text the switch chose, and progress is read again from
        // the same record.
        if (stData.btType == (int) cNewbieGrowupEvent.E_TYPE.GROWTH)
        {
            strQuset = pLanguageControl.GetText(32202054);
            iReward = stShopTab != null ? stShopTab.iPrice : 0;
        }

        // Progress never exceeds the target. Example: iPrice 14 with btDataCount 10 shows "10 /
        // 10".
        if (iReward > iDATA)
            iReward = iDATA;

        pUI.EditUILabelText(pUI.SbString(new object[] {"newbie_growup_Quest_name", GetIndex()}), strQuset);
        pUI.EditUILabelText(pUI.SbString(new object[] {"newbie_growup_Quest_num_01", GetIndex()}), pUI.SbString(new object[] { pUI.InsertComma(iReward.ToString()), " / ", pUI.InsertComma(iDATA.ToString()) }));

        // CalPercent receives the target and the capped progress, so the bar value is based on a
        // progress of at most the target.
        float fPercent = CDefine.CalPercent(iDATA, iReward);

        pUI.EditUISpriteFillAmount(pUI.SbString(new object[] {"newbie_growup_sprite_play_monsterHP", GetIndex()}), fPercent);

        // Item ID
        CItem.e_Type eItem = pItemControl.GetItemType(stData.iItemIndex);

        // The reward slot gets separate press and release links, both to the base UI's item detail
        // handlers. Each trigger is also given the item index.
        pUI.EditButtonLinkScript(pUI.SbString(new object[] {"Btt_newbie_growup_reward01_element", GetIndex()}), pUI, UIButtonMessage.Trigger.OnPress);
        pUI.EditButtonLinkFunction(pUI.SbString(new object[] {"Btt_newbie_growup_reward01_element", GetIndex()}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        pUI.SetUIData(pUI.SbString(new object[] {"Btt_newbie_growup_reward01_element", GetIndex()}), stData.iItemIndex, UIButtonMessage.Trigger.OnPress);
        pUI.EditButtonLinkScript(pUI.SbString(new object[] {"Btt_newbie_growup_reward01_element", GetIndex()}), pUI, UIButtonMessage.Trigger.OnRelease);
        pUI.EditButtonLinkFunction(pUI.SbString(new object[] {"Btt_newbie_growup_reward01_element", GetIndex()}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        pUI.SetUIData(pUI.SbString(new object[] {"Btt_newbie_growup_reward01_element", GetIndex()}), stData.iItemIndex, UIButtonMessage.Trigger.OnRelease);

        // Event Complete.
        pUI.ActiveUI(pUI.SbString(new object[] {"Btt_newbie_growup_get_ok", GetIndex()}), stShopTab != null && stShopTab.iItemIndex == 1);

        // Event Finish.
        pUI.ActiveUI(pUI.SbString(new object[] {"newbie_growup_Quest_clear", GetIndex()}), stShopTab != null && stShopTab.iItemIndex == 2);

        // The whole row record is attached, so the reward handler can identify the event.
        pUI.EditButtonLinkScript(pUI.SbString(new object[] {"Btt_newbie_growup_get_ok", GetIndex()}), CSingletonMono<CChildEventNewbieGrowupUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction(pUI.SbString(new object[] {"Btt_newbie_growup_get_ok", GetIndex()}), "EH_btn_reward", UIButtonMessage.Trigger.OnClick);
        pUI.SetUIData(pUI.SbString(new object[] {"Btt_newbie_growup_get_ok", GetIndex()}), stData, UIButtonMessage.Trigger.OnClick);

        // Each item type reads its icon from its own info table. A type without a case leaves the
        // previous icon on the reused cell.
        switch (eItem)
        {
            case CItem.e_Type.rune:
            {
                stRuneInfo rune = pItemControl.GetRuneInfo(stData.iItemIndex);

                pUI.EditUISprite(pUI.SbString(new object[] {"newbie_growup_reward01_image_2", GetIndex()}), rune.strIcon);
            }
            break;

            case CItem.e_Type.material:
            {
                stMaterialInfo stMaterialInfo = pItemControl.GetMaterialInfo(stData.iItemIndex);

                pUI.EditUISprite(pUI.SbString(new object[] {"newbie_growup_reward01_image_2", GetIndex()}), stMaterialInfo.strIcon);
            }
            break;

            case CItem.e_Type.etc:
            {
                stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(stData.iItemIndex);

                pUI.EditUISprite(pUI.SbString(new object[] {"newbie_growup_reward01_image_2", GetIndex()}), stEtcInfo.strIcon);
            }
            break;

            case CItem.e_Type.part:
            {
                stPartInfo stPartInfo = pItemControl.GetPartInfo(stData.iItemIndex);

                pUI.EditUISprite(pUI.SbString(new object[] {"newbie_growup_reward01_image_2", GetIndex()}), stPartInfo.strIcon);
            }
            break;

            case CItem.e_Type.relic:
            {
                stRelicInfo relic = pItemControl.GetRelicInfo(stData.iItemIndex);

                pUI.EditUISprite(pUI.SbString(new object[] {"newbie_growup_reward01_image_2", GetIndex()}), relic.strIcon);
            }
            break;

            case CItem.e_Type.character:
            {
                stItemChaInfo stItemChaInfo = pItemControl.GetItemChaInfo(stData.iItemIndex);

                pUI.EditUISprite(pUI.SbString(new object[] {"newbie_growup_reward01_image_2", GetIndex()}), stItemChaInfo.strIcon);
            }
            break;

            default:
            break;
        }

        // These two item indexes format the count with InsertAlphabet, and all others use comma
        // grouping. Both get an "x" prefix.
        if (stData.iItemIndex == 899994 || stData.iItemIndex == 899998)
            pUI.EditUILabelText(pUI.SbString(new object[] {"newbie_growup_reward01_num", GetIndex()}), pUI.SbString(new object[] {"x", pUI.InsertAlphabet(stData.iItemCount.ToString(), 0, false)}));
        else
            pUI.EditUILabelText(pUI.SbString(new object[] {"newbie_growup_reward01_num", GetIndex()}), pUI.SbString(new object[] {"x", pUI.InsertComma(stData.iItemCount.ToString())}));
    }
}
