/*
 * Builds the daily attendance popup and, on a qualifying day, grants the login reward. Start
 * creates the popup or reuses one with the "_daily" suffix, then fills ten reward slots. Each slot
 * shows the icon that matches its item type, a rarity colour, a count, a check mark, and
 * press/release links to item-detail handlers. If the server date passes CheckMailSameDate and
 * DailyLoginSetting returns true, Start stores the date key, raises the login-count event
 * counters, mails the reward, shows a message, saves, and starts the reward effect.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;

public class CChildDailyCheckUI : CChildUI
{
	void OnDestroy()
	{
	}

    void Awake()
    {
    }

	// Use this for initialization
	void Start ()
	{
		// This suffix is appended to every widget name, so lookups such as "Btt_close" + "_daily"
		// reach this popup's own widgets.
		string sUIPostfix = "_daily";
		// 출석체크 팝업UI가 없다면
		if(m_CUI.GetUI("popup_daily_panel(Clone)" + sUIPostfix) == null)
		{
			GameObject oAnchor = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_daily_panel"));
			m_CUI.AddDynamicUI(oAnchor.transform, "Anchor", sUIPostfix);
			//해당 UI를 팝업UI리스트에 추가시킨다.
			m_CUI.AddPopupUI(oAnchor.name, EChildID.dailyCheck);
		}
		else
		{
			// The reuse path only re-tags the existing popup with the dailyCheck child ID.
			m_CUI.SetPopupChildID("popup_daily_panel(Clone)" + sUIPostfix, EChildID.dailyCheck);
		}
		
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);		
		CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		
		// This stays false unless a reward is granted now, and it gates both the check-mark impact
		// and the whole reward block.
		bool bDailyCheck = false;
		
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        
		System.DateTime today = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		// The server date is formatted as yyyyMMdd and parsed, so each later day gives a larger
		// integer key.
		int iCheckKey = int.Parse(today.ToString("yyyyMMdd"));
		// The same key and type 100 are passed to SendMail below, so the check and the mail share
		// one key per day.
		if(pUserInfo.CheckMailSameDate(iCheckKey, 100))
			bDailyCheck = pDailyControl.DailyLoginSetting();
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", sUIPostfix), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", sUIPostfix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		
		// Slots run from 1 to 10 and serve both as the GetDailyLogin index and the widget-name
		// number, e.g. "popup_item_rune" + 3 + "_daily".
		for(byte i = 1; i < 11; ++i)
		{
			stDailyLogin sDailyLogin = pDailyControl.GetDailyLogin(pUserInfo.btLoginGroup, i);
			
			CItem.e_Type eItemType = pItemControl.GetItemType(sDailyLogin.iItemIndex);
			
			// At most one of the six icon widgets is active per slot; a type outside these six
			// hides them all.
			m_CUI.ActiveUI(m_CUI.SbString("popup_item_rune", i, sUIPostfix), eItemType == CItem.e_Type.rune, false);
			m_CUI.ActiveUI(m_CUI.SbString("popup_item_material", i, sUIPostfix), eItemType == CItem.e_Type.material, false);
			m_CUI.ActiveUI(m_CUI.SbString("popup_item_etc", i, sUIPostfix), eItemType == CItem.e_Type.etc, false);
			m_CUI.ActiveUI(m_CUI.SbString("popup_item_part", i, sUIPostfix), eItemType == CItem.e_Type.part, false);
			m_CUI.ActiveUI(m_CUI.SbString("popup_item_relic", i, sUIPostfix), eItemType == CItem.e_Type.relic, false);
			m_CUI.ActiveUI(m_CUI.SbString("popup_item_cha", i, sUIPostfix), eItemType == CItem.e_Type.character, false);
			
			// The grade frame is shown only for rune rewards.
			m_CUI.ActiveUI(m_CUI.SbString("popup_core_grade", i, sUIPostfix), eItemType == CItem.e_Type.rune, false);
			// Check marks cover slots 1 through btLoginReward, so a value of 4 marks slots 1–4.
			m_CUI.ActiveUI(m_CUI.SbString("popup_login_check", i, sUIPostfix), i <= pUserInfo.btLoginReward, false);
			
			if(bDailyCheck == true)
			{
				// DailyLoginSetting has already run, so only the slot matching the btLoginReward
				// value it left gets the impact effect.
				if(i == pUserInfo.btLoginReward)
					m_CUI.AddImpactUI(m_CUI.SbString("popup_login_check", i, sUIPostfix), 0f, 0.5f, 3f, (byte)0, false, false);
			}

			// The same button is linked once per trigger, with the item index stored for each so
			// both handlers receive it.
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_daily_element", i, sUIPostfix), m_CUI, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_daily_element", i, sUIPostfix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString("Btt_daily_element", i, sUIPostfix), sDailyLogin.iItemIndex, UIButtonMessage.Trigger.OnPress);
			
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_daily_element", i, sUIPostfix), m_CUI, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_daily_element", i, sUIPostfix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString("Btt_daily_element", i, sUIPostfix), sDailyLogin.iItemIndex, UIButtonMessage.Trigger.OnRelease);
			
			// Each case loads that type's info to set the icon and the rarity colour; for runes,
			// eGrade is cast to byte and also selects the "rarity_" + grade sprite.
			switch(eItemType)
			{
				case CItem.e_Type.rune:
					stRuneInfo sRuneInfo = pItemControl.GetRuneInfo(sDailyLogin.iItemIndex);
					
					m_CUI.EditUISprite(m_CUI.SbString("popup_item_rune", i, sUIPostfix), sRuneInfo.strIcon);
					m_CUI.EditUISprite(m_CUI.SbString("popup_core_grade", i, sUIPostfix), m_CUI.SbString( "rarity_", (byte)sRuneInfo.eGrade));
					m_CUI.SetColor(m_CUI.SbString("popup_item_rarity", i, sUIPostfix), pAdvanceControl.GetMasteryColor((byte)sRuneInfo.eGrade));
					
					break;
				
				case CItem.e_Type.material:
					stMaterialInfo sMaterialInfo = pItemControl.GetMaterialInfo(sDailyLogin.iItemIndex);
					
					m_CUI.EditUISprite(m_CUI.SbString("popup_item_material", i, sUIPostfix), sMaterialInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("popup_item_rarity", i, sUIPostfix), pAdvanceControl.GetMasteryColor(sMaterialInfo.btGrade));
					
					break;
				
				case CItem.e_Type.etc:
					stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(sDailyLogin.iItemIndex);
					
					m_CUI.EditUISprite(m_CUI.SbString("popup_item_etc", i, sUIPostfix), sEtcInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("popup_item_rarity", i, sUIPostfix), pAdvanceControl.GetMasteryColor(sEtcInfo.btGrade));
					
					break;
				
				case CItem.e_Type.part:
					stPartInfo sPartInfo = pItemControl.GetPartInfo(sDailyLogin.iItemIndex);
					
					m_CUI.EditUISprite(m_CUI.SbString("popup_item_part", i, sUIPostfix), sPartInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("popup_item_rarity", i, sUIPostfix), pAdvanceControl.GetMasteryColor(sPartInfo.btGrade));
					
					break;
				
				case CItem.e_Type.relic:
					stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(sDailyLogin.iItemIndex);
					
					m_CUI.EditUISprite(m_CUI.SbString("popup_item_relic", i, sUIPostfix), sRelicInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("popup_item_rarity", i, sUIPostfix), pAdvanceControl.GetMasteryColor(sRelicInfo.btGrade));
					
					break;
				
				case CItem.e_Type.character:
					stItemChaInfo sItemChaInfo = pItemControl.GetItemChaInfo(sDailyLogin.iItemIndex);
					
					m_CUI.EditUISprite(m_CUI.SbString("popup_item_cha", i, sUIPostfix), sItemChaInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("popup_item_rarity", i, sUIPostfix), pAdvanceControl.GetMasteryColor(sItemChaInfo.btGrade));
					
					break;
			}
			// A count of 1500 becomes "x" followed by InsertComma("1500").
			m_CUI.EditUILabelText(m_CUI.SbString("popup_item_num", i, sUIPostfix), m_CUI.SbString("x", m_CUI.InsertComma(sDailyLogin.iItemCount.ToString())));
		}
		
		if(bDailyCheck)
		{
			// The date key is set on the user before SaveFile below writes it.
			pUserInfo.iDateKey = iCheckKey;
			
			// The granted reward is the slot at btLoginReward, the same one highlighted in the
			// loop.
			stDailyLogin sDailyLogin = pDailyControl.GetDailyLogin(pUserInfo.btLoginGroup, pUserInfo.btLoginReward);
			bool bSpecialLogin = pDailyControl.CheckSpecialEvent(e_EventSpecial.logincountreward);
			if(true == bSpecialLogin)
			{
				List<int> aList = pDailyControl.GetSpecialEventList(e_EventSpecial.logincountreward);
				cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
				for(int i = 0 ; i < aList.Count ; ++i)
				{
					// Missing counters are created at zero, so the first increment gives 1.
					if(false == pShopSaveInfo.dicSpecialEvent.ContainsKey(aList[i]))
					{
						pShopSaveInfo.dicSpecialEvent.Add(aList[i], 0);
					}
					pShopSaveInfo.dicSpecialEvent[aList[i]]++;
					pDailyControl.SaveSpecialEvent(aList[i]);
				}	
			}
			
			// The mail carries the reward item and count, expires one day after today, and uses
			// text ID 10000134, the same ID shown in the message below.
			pUserInfo.SendMail(0, string.Empty, sDailyLogin.iItemIndex, sDailyLogin.iItemCount, today.AddDays(1d), 10000134, 0, true, iCheckKey, 100);
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLanguageControl.GetText(10000134),"\n",pLanguageControl.GetText(20001628),"\n",pLanguageControl.GetText(20001629)));
			
			// Saving comes after the mail and the counters so both are persisted.
			CSingleton<CFileControl>.Instance.SaveFile(false);
			
			m_CUI.StartCoroutine(m_CUI.DailyEffect(1f, sDailyLogin, 1, 0f));
			
		}
	}
	
	/// <summary>
	/// Always returns false, whatever the popup state.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
