/*
 * Shows the week event on the shared total event panel as rows of reward slots, each with an icon,
 * a rarity colour, a count and a claim button. Start creates or reuses the panel, sets the
 * goldenweek tab and calls InitScroll, which draws one row per event item and reads each slot's
 * state from the user's shop tab list stored under the event's item index. A state of 1 shows the
 * claim button and 2 shows a check mark. EH_btn_Reward and EH_btn_RewardOK each mail a slot's
 * reward, move its state from 1 to 2, save and redraw through ResetDisplay.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CChildEventWeekUI : CChildUI
{
	/// <summary>
	/// Lets Update repeat the CommonEventUI call only once, on its first frame; nothing in this
	/// class clears it.
	/// </summary>
	private bool m_bUpdate;

    private void OnDestroy()
    {

    }

	private void Awake()
	{
	}


	private void Start()
	{
		string strIndex = "_total";
		// Same panel and suffix as the valentine screen; an existing panel is only re-assigned to
		// eventWeek.
		if (this.m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
		{
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
			this.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			this.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.eventWeek);
		}
		else
		{
			this.m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventWeek);
		}
		// The goldenweek tab is set before CommonEventUI and InitScroll, and InitScroll compares
		// against it when the week event is missing.
		CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.goldenweek;
        CSingleton<CFileControl>.Instance.SaveAccount();
        this.CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

		CGamePlayUI gamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
		if (gamePlayUI != null)
		{
			gamePlayUI.UpdateEventItem(true);
		}
        this.InitScroll();
	}

    public override bool Escape()
    {
        return false;
    }

	private void Update()
	{
		if (this.m_bUpdate)
		{
			return;
		}
		this.m_bUpdate = true;
		this.CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
	}

    public void ResetDisplay()
    {
        this.InitScroll();
    }

    /// <summary>
    /// Redraws every row; a row whose event item is null is skipped and keeps whatever it showed
    /// before.
    /// </summary>
    private void InitScroll()
    {
        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent @event = cItemControl.GetEvent(cEvent.e_Type.week);
        if (@event == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.goldenweek)
            {
                this.m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
            }
            return;
        }
        string strIndex = "_total";
        COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // Picks the banner sprite by language: Korean and Japanese have their own fields, and any
        // other language uses the _en field.
        if (cOptionControl.eLang == COptionControl.E_LANG.LANG_KOR)
        {
            this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[] { "sprite_event_banner01_goldenweek", strIndex }), @event.strBannerUI_1, null);
        }
        else if (cOptionControl.eLang == COptionControl.E_LANG.LANG_JAP)
        {
            this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[] { "sprite_event_banner01_goldenweek", strIndex }), @event.strBannerUI_1_jp, null);
        }
        else
        {
            this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[] { "sprite_event_banner01_goldenweek", strIndex }), @event.strBannerUI_1_en, null);
        }
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        string strStart = @event.lStartTime.ToString();
        strStart = strStart.Substring(0, 8);
        strStart = strStart.Insert(6, ".");
        strStart = strStart.Insert(4, ".");
        // Dates follow the valentine screen: server time is the fallback when lEndTime does not
        // parse, the end shown is one day earlier, and yyyyMMdd becomes yyyy.MM.dd with the dot at
        // 6 inserted before the one at 4.
        DateTime dtEnd = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        try
        {
            dtEnd = DateTime.ParseExact(@event.lEndTime.ToString(), "yyyyMMddHHmmss", null);
        }
        catch
        {
        }
        dtEnd = dtEnd.AddDays(-1.0);
        string strEnd = long.Parse(dtEnd.ToString("yyyyMMddHHmmss")).ToString();
        strEnd = strEnd.Substring(0, 8);
        strEnd = strEnd.Insert(6, ".");
        strEnd = strEnd.Insert(4, ".");
        this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"txt_popup_event_goldenweek_time_limit",
			strIndex
		}), this.m_CUI.SbString(new object[]
		{
			strStart,
			" ~ ",
			strEnd
		}));
        CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        // Slot states live in dicShopTab under the event's item index. With no entry the list
        // stays null, no row finds a state, and neither claim button nor check mark is shown.
        List<cShopTab> list = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(@event.iItemIndex))
        {
            list = pUserInfo.pShopSaveInfo.dicShopTab[@event.iItemIndex];
        }
        // The counter btRow is a byte and runs from 1 to Count inclusive. This means at most 255 items
        // can be shown before the counter wraps.
        for (byte btRow = 1; btRow <= @event.lstEventItem.Count; btRow += 1)
        {
            // Widget names count rows from 1 while lstEventItem counts from 0, hence btRow - 1.
            cEvent.cEventItem cEventItem = @event.lstEventItem[btRow - 1];
            if (cEventItem != null)
            {
                // The row is shown only when btType is at most 1, yet its widgets below are filled
                // in either way.
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"goldenweek_element",
					btRow,
					strIndex
				}), cEventItem.btType <= 1, false);
                cShopTab cShopTab = null;
                cShopTab cShopTab2 = null;                
                if (list != null)
                {
                    // The first shop tab whose btSlot equals the item's iIndex holds this row's
                    // state; null entries are skipped.
                    for (int i = 0; i < list.Count; i++)
                    {
                        cShopTab2 = list[i];
                        if (cShopTab2 != null)
                        {
                            if (cEventItem.iIndex == (int)cShopTab2.btSlot)
                            {
                                cShopTab = cShopTab2;
                                break;
                            }
                        }
                    }
                }
                // One of six icon objects matching the item type is made active, and the core
                // grade sprite only for runes; an item of any other type shows none of them.
                CItem.e_Type itemType = cItemControl.GetItemType(cEventItem.iItemIndex);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_rune",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.rune, false);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_material",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.material, false);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_etc",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.etc, false);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_part",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.part, false);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_relic",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.relic, false);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_cha",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.character, false);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_core_grade",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.rune, false);
                // The shop tab's iItemIndex serves as the slot state: 2 shows the check mark and 1
                // shows the claim button below. Any other value, or no matching tab, shows
                // neither.
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_goldenweek_check",
					btRow,
					strIndex
				}), cShopTab != null && cShopTab.iItemIndex == 2u, false);
                this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_element",
					btRow,
					strIndex
				}), this.m_CUI, UIButtonMessage.Trigger.OnPress);
                this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_element",
					btRow,
					strIndex
				}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_element",
					btRow,
					strIndex
				}), cEventItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
                this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_element",
					btRow,
					strIndex
				}), this.m_CUI, UIButtonMessage.Trigger.OnRelease);
                this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_element",
					btRow,
					strIndex
				}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_element",
					btRow,
					strIndex
				}), cEventItem.iItemIndex, UIButtonMessage.Trigger.OnRelease);
                this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_ok",
					btRow,
					strIndex
				}), cShopTab != null && cShopTab.iItemIndex == 1u, false);
				// The claim button carries the event as data and the row's item as data2, both
				// read by EH_btn_Reward.
				this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_ok",
					btRow,
					strIndex
				}), this, UIButtonMessage.Trigger.OnClick);
				this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_ok",
					btRow,
					strIndex
				}), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
				this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_ok",
					btRow,
					strIndex
				}), @event, UIButtonMessage.Trigger.OnClick);
				this.m_CUI.SetUIData2(this.m_CUI.SbString(new object[]
				{
					"Btt_goldenweek_ok",
					btRow,
					strIndex
				}), cEventItem, UIButtonMessage.Trigger.OnClick);
				// Rows with btType 1 get EditButtonLinkFunction again with EH_btn_RewardOK and
				// also store the item as data3, so for these rows data2 and data3 hold the same
				// item.
				if (cEventItem.btType == 1)
				{
					this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
					{
						"Btt_goldenweek_ok",
						btRow,
						strIndex
					}), "EH_btn_RewardOK", UIButtonMessage.Trigger.OnClick);
					this.m_CUI.SetUIData3(this.m_CUI.SbString(new object[]
					{
						"Btt_goldenweek_ok",
						btRow,
						strIndex
					}), cEventItem, UIButtonMessage.Trigger.OnClick);
				}
				// Each type reads its own info table for the icon and grade, and the grade picks
				// the rarity colour through GetMasteryColor. Types outside the switch keep the
				// previous icon and colour.
				switch (itemType)
				{
				case CItem.e_Type.material:
				{
					stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(cEventItem.iItemIndex);
					this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
					{
						"popup_item_material",
						btRow,
						strIndex
					}), materialInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						btRow,
						strIndex
					}), cAdvanceControl.GetMasteryColor(materialInfo.btGrade), false);
					break;
				}
				case CItem.e_Type.etc:
				{
					stEtcInfo etcInfo = cItemControl.GetEtcInfo(cEventItem.iItemIndex);
					this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
					{
						"popup_item_etc",
						btRow,
						strIndex
					}), etcInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						btRow,
						strIndex
					}), cAdvanceControl.GetMasteryColor(etcInfo.btGrade), false);
					break;				
                }
                case CItem.e_Type.part:
                {
                    stPartInfo partInfo = cItemControl.GetPartInfo(cEventItem.iItemIndex);
                    this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_part",
                        btRow,
                        strIndex
                    }), partInfo.strIcon, null);
                    this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_rarity",
                        btRow,
                        strIndex
                    }), cAdvanceControl.GetMasteryColor(partInfo.btGrade), false);
                    break;
                }
                case CItem.e_Type.relic:
                {
                    stRelicInfo relicInfo = cItemControl.GetRelicInfo(cEventItem.iItemIndex);
                    this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_relic",
                        btRow,
                        strIndex
                    }), relicInfo.strIcon, null);
                    this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_rarity",
                        btRow,
                        strIndex
                    }), cAdvanceControl.GetMasteryColor(relicInfo.btGrade), false);
                    break;
                }
                case CItem.e_Type.character:
                {
                    stItemChaInfo itemChaInfo = cItemControl.GetItemChaInfo(cEventItem.iItemIndex);
                    this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_cha",
                        btRow,
                        strIndex
                    }), itemChaInfo.strIcon, null);
                    this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_rarity",
                        btRow,
                        strIndex
                    }), cAdvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
                    break;
                }
                case CItem.e_Type.rune:
                {
                    stRuneInfo runeInfo = cItemControl.GetRuneInfo(cEventItem.iItemIndex);
                    this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_rune",
                        btRow,
                        strIndex
                    }), runeInfo.strIcon, null);
                    // Runes also get a grade sprite named "rarity_" plus the numeric grade, so
                    // grade 3 gives "rarity_3".
                    this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
                    {
                        "popup_core_grade",
                        btRow,
                        strIndex
                    }), this.m_CUI.SbString(new object[]
                    {
                        "rarity_",
                        (byte)runeInfo.eGrade
                    }), null);
                    this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
                    {
                        "popup_item_rarity",
                        btRow,
                        strIndex
                    }), cAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
                    break;
                }
				}
				// The count label is "x" plus the comma-grouped count, so a count of 1500 shows
				// "x1,500".
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"popup_goldenweek_num",
					btRow,
					strIndex
				}), this.m_CUI.SbString(new object[]
				{
					"x",
					this.m_CUI.InsertComma(cEventItem.iItemCount.ToString())
				}));
            }
			
		}
	}

    /// <summary>
    /// Claims a slot of an ordinary row. Both button data must be set and the slot must be in state
    /// 1; otherwise nothing happens.
    /// </summary>
    private void EH_btn_Reward(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        var event2 = (cEvent)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        var goldenweekItem = (cEvent.cEventItem)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if (event2 == null)
        {
            return;
        }
        if (goldenweekItem == null)
        {
            return;
        }
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        DateTime Dt_time = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        List<cShopTab> list = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(event2.iItemIndex))
        {
            list = pUserInfo.pShopSaveInfo.dicShopTab[event2.iItemIndex];
        }
        cShopTab cShopTab = null;
        cShopTab cShopTab2 = null;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                cShopTab2 = list[i];
                if (cShopTab2 != null)
                {
                    if (goldenweekItem.iIndex == (int)cShopTab2.btSlot)
                    {
                        cShopTab = cShopTab2;
                        break;
                    }
                }
            }
        }
        // Only state 1 goes on, and the state becomes 2 before mailing, so a second click on the
        // same slot returns here.
        if (cShopTab == null || cShopTab.iItemIndex != 1)
        {
            return;
        }
        cShopTab.iItemIndex = 2;
        // The mail date is ten days after GetServerTime2, whereas the valentine trade uses
        // GetRealServerTime.
        DateTime now = Dt_time.AddDays(10.0);
        // Item index 410001 is mailed one unit per mail with the ninth argument iPrice * 10 + i,
        // so iPrice 3 and count 2 give 30 and 31; other items go in one mail with iPrice * 10. The
        // last argument is 5 here and 4 in EH_btn_RewardOK.
        if (goldenweekItem.iItemIndex == 410001u)
        {
            for (int i = 0; i < goldenweekItem.iItemCount; i += 1)
            {
                pUserInfo.SendMail(0, string.Empty, goldenweekItem.iItemIndex, 1, now, 32100200, 0, true, (cShopTab.iPrice * 10) + i, 5);
            }
        }
        else
        {
            pUserInfo.SendMail(0, string.Empty, goldenweekItem.iItemIndex, goldenweekItem.iItemCount, now, 32100200, 0, true, cShopTab.iPrice * 10, 5);
        }        
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, this.m_CUI.SbString(new object[]
		{
			cLanguageControl.GetText(32100200),
			"\n",
			cLanguageControl.GetText(20001628),
			"\n",
			cLanguageControl.GetText(20001629)
		}), 0f);
        // Saves before the redraw; ResetDisplay then runs InitScroll, which now shows the check
        // mark for this slot.
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
        this.m_CUI.ClearGachaInvoke();
        // Started on m_CUI rather than on this component, so the coroutine's lifetime follows
        // m_CUI.
        this.m_CUI.StartCoroutine(this.m_CUI.DailyGachaInvoke(0f, goldenweekItem.iItemIndex, goldenweekItem.iItemCount, 1, 0f));
        this.ResetDisplay();
    }

    /// <summary>
    /// Claims a slot of a btType 1 row. All three button data are needed; the slot is found through
    /// data2's iIndex while the mailed item comes from data3, which InitScroll sets to the same
    /// item.
    /// </summary>
    private void EH_btn_RewardOK(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        if (m_CUI.GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        var event2 = (cEvent)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        var goldenweekItem = (cEvent.cEventItem)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        var goldenweekItem2 = (cEvent.cEventItem)m_CUI.GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if (event2 == null)
        {
            return;
        }
        if (goldenweekItem == null)
        {
            return;
        }
        if (goldenweekItem2 == null)
        {
            return;
        }
        // The popup is removed before the slot checks, so it closes even when the claim then
        // stops.
        this.m_CUI.RemovePopupUI("popup_golenweek_Panel(Clone)_week", true);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        DateTime Dt_time = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        List<cShopTab> list = null;
        if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(event2.iItemIndex))
        {
            list = pUserInfo.pShopSaveInfo.dicShopTab[event2.iItemIndex];
        }
        cShopTab cShopTab = null;
        cShopTab cShopTab2 = null;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                cShopTab2 = list[i];
                if (cShopTab2 != null)
                {
                    if (goldenweekItem.iIndex == (int)cShopTab2.btSlot)
                    {
                        cShopTab = cShopTab2;
                        break;
                    }
                }
            }
        }
        // Same state rule as EH_btn_Reward: only state 1 goes on, and it becomes 2 before mailing.
        if (cShopTab == null || cShopTab.iItemIndex != 1)
        {
            return;
        }
        cShopTab.iItemIndex = 2;
        // Same per-unit mailing for item index 410001, with the ninth argument iPrice * 10 + i and
        // a last argument of 4; the date is computed from the same Dt_time for each mail, so every
        // mail gets the same value.
        if (goldenweekItem2.iItemIndex == 410001u)
        {
            for (int i = 0; i < goldenweekItem2.iItemCount; i += 1)
            {
                pUserInfo.SendMail(0, string.Empty, goldenweekItem2.iItemIndex, 1, Dt_time.AddDays(10.0), 32100200, 0, true, cShopTab.iPrice * 10 + i, 4);
            }
        }
        else
        {
            pUserInfo.SendMail(0, string.Empty, goldenweekItem2.iItemIndex, goldenweekItem2.iItemCount, Dt_time.AddDays(10.0), 32100200, 0, true, cShopTab.iPrice * 10, 4);
        }        
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, this.m_CUI.SbString(new object[]
		{
			cLanguageControl.GetText(32100200),
			"\n",
			cLanguageControl.GetText(20001628),
			"\n",
			cLanguageControl.GetText(20001629)
		}), 0f);
        // Saving, the reward coroutine on m_CUI and the redraw come in the same order as in
        // EH_btn_Reward.
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
        this.m_CUI.ClearGachaInvoke();
        this.m_CUI.StartCoroutine(this.m_CUI.DailyGachaInvoke(0f, goldenweekItem2.iItemIndex, goldenweekItem2.iItemCount, 1, 0f));
        this.ResetDisplay();
    }	
}
