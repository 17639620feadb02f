/*
 * Fills one quest row of a comeback growth event: quest title, progress against a target, a
 * progress bar, a reward item with icon and amount, and the claim or cleared state. Progress and
 * state are not held in the event record. They come from shop tab 5 of the user's saved shop info,
 * matched by slot number to the quest's btIndex. The reward button opens item details on press and
 * closes them on release. The claim button hands the whole event record to
 * CChildEventComebackGrowupUI's EH_btn_reward.
 */
using UnityEngine;


public class CReuseCellUIComebackGrowupElement : UIReuseScrollViewCell {
	public CReuseCellUIComebackGrowupElement()
	{
	}
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData data = CellData as CReuseCellData;
		if (data == null)
			return;

		m_CellData = data;

		stComebackGrowupEvent cInfo = (stComebackGrowupEvent)data.data;
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CUI cUI = cItemControl.pUI;
		CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUserInfo UserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		string comeback_growup_Quest_name = string.Empty;
		// btDataCount is both the number shown after the slash and the value put into titles that
		// contain [value].
		int iTargetCount = cInfo.btDataCount;
		int comeback_growup_Quest_num_01 = 0;

		cShopTab TimeEvtTab = null;
		cShopTab TimeEvtST = null;
		System.Collections.Generic.List<cShopTab> listevt = null;
		// The quest progress is read from shop tab 5; listevt stays null when that tab is absent,
		// and the loop below is then skipped.
		if (UserInfo.pShopSaveInfo.dicShopTab.ContainsKey(5) == true)
			listevt = UserInfo.pShopSaveInfo.dicShopTab[5];

		// The first non-null tab whose btSlot equals the quest's btIndex is used, and the search
		// stops there.
		for (int i = 0; listevt != null && i < listevt.Count; ++i)
		{
			TimeEvtST = listevt[i]; if (TimeEvtST == null)
				continue;

			if (cInfo.btIndex == TimeEvtST.btSlot)
			{
				TimeEvtTab = TimeEvtST;
				break;
			}
		}

		// Each data type from 1 to 17 picks its own title text. Some insert the target count and
		// some do not. Every case reads progress from the matched tab's iPrice, or 0 when no tab
		// matched. Any other type leaves an empty title and zero progress.
		switch(cInfo.btDataType)
		{
		case 1 :
			comeback_growup_Quest_name = cLang.GetText(32202037).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 2 :
			comeback_growup_Quest_name = cLang.GetText(32202038).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 3 :
			comeback_growup_Quest_name = cLang.GetText(32202039);
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 4 :
			comeback_growup_Quest_name = cLang.GetText(32202040);
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 5 :
			comeback_growup_Quest_name = cLang.GetText(32202041).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 6 :
			comeback_growup_Quest_name = cLang.GetText(32202042).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 7 :
			comeback_growup_Quest_name = cLang.GetText(32202043);
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 8 :
			comeback_growup_Quest_name = cLang.GetText(32202044).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 9 :
			comeback_growup_Quest_name = cLang.GetText(32202045).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 10 :
			comeback_growup_Quest_name = cLang.GetText(32202046).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 11 :
			comeback_growup_Quest_name = cLang.GetText(32202047);
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 12 :
			comeback_growup_Quest_name = cLang.GetText(32202048).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 13 :
			comeback_growup_Quest_name = cLang.GetText(32202049).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 14 :
			comeback_growup_Quest_name = cLang.GetText(32202050).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 15 :
			comeback_growup_Quest_name = cLang.GetText(32202051).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 16 :
			comeback_growup_Quest_name = cLang.GetText(32202052).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;

		case 17 :
			comeback_growup_Quest_name = cLang.GetText(32202053).Replace("[value]", iTargetCount.ToString());
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
			break;
		}

		// btType 1 replaces whatever title the data type chose with a fixed text, still reading
		// progress from iPrice.
		if (cInfo.btType == 1)
		{
			comeback_growup_Quest_name = cLang.GetText(32202054);
			comeback_growup_Quest_num_01 = (TimeEvtTab != null) ? TimeEvtTab.iPrice : 0;
		}

		// Progress is capped at the target, so 12 done of a target of 10 shows "10 / 10".
		if(comeback_growup_Quest_num_01 > iTargetCount)
			comeback_growup_Quest_num_01 = iTargetCount;

		cUI.EditUILabelText(cUI.SbString("comeback_growup_Quest_name", GetIndex()), comeback_growup_Quest_name);
		cUI.EditUILabelText(cUI.SbString("comeback_growup_Quest_num_01", GetIndex()), cUI.SbString(cUI.InsertComma(comeback_growup_Quest_num_01.ToString()), " / ", cUI.InsertComma(iTargetCount.ToString())));
		// The bar fill is computed from target and progress after the cap, so it never uses more
		// progress than the target.
		float backhp = CDefine.CalPercent(iTargetCount, comeback_growup_Quest_num_01);
		cUI.EditUISpriteFillAmount(cUI.SbString("comeback_growup_sprite_play_monsterHP", GetIndex()), backhp);

		// The item type decides which info table supplies the reward icon below. Types other than
		// the six listed leave the icon sprite as it was.
		CItem.e_Type eType = cItemControl.GetItemType(cInfo.iItemIndex);

		// Both the press and the release handler live on the shared CUI and receive the reward's
		// item index.
		cUI.EditButtonLinkScript(cUI.SbString("Btt_comeback_growup_reward01_element", GetIndex()), cUI, UIButtonMessage.Trigger.OnPress);
		cUI.EditButtonLinkFunction(cUI.SbString("Btt_comeback_growup_reward01_element", GetIndex()), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
		cUI.SetUIData(cUI.SbString("Btt_comeback_growup_reward01_element", GetIndex()), cInfo.iItemIndex, UIButtonMessage.Trigger.OnPress);

		cUI.EditButtonLinkScript(cUI.SbString("Btt_comeback_growup_reward01_element", GetIndex()), cUI, UIButtonMessage.Trigger.OnRelease);
		cUI.EditButtonLinkFunction(cUI.SbString("Btt_comeback_growup_reward01_element", GetIndex()), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
		cUI.SetUIData(cUI.SbString("Btt_comeback_growup_reward01_element", GetIndex()), cInfo.iItemIndex, UIButtonMessage.Trigger.OnRelease);

		// 보상받기 버튼
		cUI.ActiveUI(cUI.SbString("Btt_comeback_growup_get_ok", GetIndex()), (TimeEvtTab != null && TimeEvtTab.iItemIndex == 1)); // 미션 수행 중 일 때
		cUI.ActiveUI(cUI.SbString("comeback_growup_Quest_clear", GetIndex()), (TimeEvtTab != null && TimeEvtTab.iItemIndex == 2)); // 미션 완료 일 때

		// The claim button is wired on every call, even while hidden, and carries the full event
		// record rather than an index.
		cUI.EditButtonLinkScript(cUI.SbString("Btt_comeback_growup_get_ok", GetIndex()), CSingletonMono<CChildEventComebackGrowupUI>.Instance, UIButtonMessage.Trigger.OnClick);
		cUI.EditButtonLinkFunction(cUI.SbString("Btt_comeback_growup_get_ok", GetIndex()), "EH_btn_reward", UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData(cUI.SbString("Btt_comeback_growup_get_ok", GetIndex()), cInfo, UIButtonMessage.Trigger.OnClick);

		switch (eType)
		{
		case CItem.e_Type.rune : { 			stRuneInfo stInfo = cItemControl.GetRuneInfo(cInfo.iItemIndex); cUI.EditUISprite(cUI.SbString("comeback_growup_reward01_image_2", GetIndex()), stInfo.strIcon);			break; }
		case CItem.e_Type.material : { 		stMaterialInfo stInfo = cItemControl.GetMaterialInfo(cInfo.iItemIndex); cUI.EditUISprite(cUI.SbString("comeback_growup_reward01_image_2", GetIndex()), stInfo.strIcon);		break; }
		case CItem.e_Type.etc : { 			stEtcInfo stInfo = cItemControl.GetEtcInfo(cInfo.iItemIndex); cUI.EditUISprite(cUI.SbString("comeback_growup_reward01_image_2", GetIndex()), stInfo.strIcon);				break; }
		case CItem.e_Type.part : { 			stPartInfo stInfo = cItemControl.GetPartInfo(cInfo.iItemIndex); cUI.EditUISprite(cUI.SbString("comeback_growup_reward01_image_2", GetIndex()), stInfo.strIcon);			break; }
		case CItem.e_Type.relic : {			stRelicInfo stInfo = cItemControl.GetRelicInfo(cInfo.iItemIndex); cUI.EditUISprite(cUI.SbString("comeback_growup_reward01_image_2", GetIndex()), stInfo.strIcon);			break; }
		case CItem.e_Type.character : { 	stItemChaInfo stInfo = cItemControl.GetItemChaInfo(cInfo.iItemIndex); cUI.EditUISprite(cUI.SbString("comeback_growup_reward01_image_2", GetIndex()), stInfo.strIcon);		break; }
		}
		// These two item indexes show their count with InsertAlphabet formatting. All other items
		// use comma grouping.
		if(cInfo.iItemIndex == 899994 || cInfo.iItemIndex == 899998)
			cUI.EditUILabelText(cUI.SbString("comeback_growup_reward01_num", GetIndex()), cUI.SbString("x", cUI.InsertAlphabet(cInfo.iItemCount.ToString())));
		else
			cUI.EditUILabelText(cUI.SbString("comeback_growup_reward01_num", GetIndex()), cUI.SbString("x", cUI.InsertComma(cInfo.iItemCount.ToString())));
	}
}
