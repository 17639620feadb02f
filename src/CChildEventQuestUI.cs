/*
 * Shows the quest event inside the shared total event popup and lets the player claim rows that
 * are ready. Start either reuses or creates the popup panel, marks the quest tab as current, saves
 * the account and calls InitScroll. Update repeats the base CommonEventUI call once, on the first
 * frame. InitScroll reads the quest event and the player's shop-tab records for it, then fills one
 * numbered row of widgets per event item and wires each OK button to EH_btn_Reward with the event
 * and item attached. EH_btn_Reward moves a row's record from state 1 to state 2, mails the reward
 * and saves, then calls ResetDisplay, which reruns InitScroll to redraw every row.
 */
using System;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CChildEventQuestUI : CChildUI
{
	/// <summary>
	/// Set on the first Update so that CommonEventUI runs once more after Start and never again for
	/// this component.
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
		// Every widget name in the shared panel carries this suffix, and the panel itself is found
		// again by the same suffix.
		string strIndex = "_total";
		// The popup is shared by the event tabs, so an existing clone is only re-tagged with this
		// child ID instead of a second copy being instantiated.
		if (this.m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel", null)) as GameObject;
			this.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			this.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.eventQuest);
		}
		else
		{
			this.m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventQuest);
		}
		// The tab must be set before CommonEventUI and InitScroll run, because both read it;
		// SaveAccount then persists the choice.
		CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.quest;
		CSingleton<CFileControl>.Instance.SaveAccount();
		base.CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
		CGamePlayUI instance = CSingletonMono<CGamePlayUI>.Instance;
		if (instance != null)
		{
			instance.UpdateEventItem(true);
		}
		this.InitScroll();
	}

	public override bool Escape()
	{
		return false;
	}

	/// <summary>
	/// Runs CommonEventUI a second time one frame after Start; the m_bUpdate guard makes every
	/// later frame return at once.
	/// </summary>
	private void Update()
	{
		if (this.m_bUpdate)
		{
			return;
		}
		this.m_bUpdate = true;
		base.CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
	}

	/// <summary>
	/// Public entry point for redrawing all rows; EH_btn_Reward calls it after a claim.
	/// </summary>
	public void ResetDisplay()
	{
		this.InitScroll();
	}

	private void InitScroll()
	{
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEvent @event = cItemControl.GetEvent(cEvent.e_Type.quest);
		// With no quest event the panel is removed, but only while the quest tab is current, so a
		// panel that another tab is showing is left alone.
		if (@event == null)
		{
			if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.quest)
			{
				this.m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
			}
			return;
		}
		string strIndex = "_total";
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The decimal form of lStartTime must have at least 8 digits or Substring throws. The dot
		// at index 6 is inserted before the one at index 4 so that the first index does not shift;
		// for example, 12345678 becomes 1234.56.78.
		string strStartDate = @event.lStartTime.ToString();
		strStartDate = strStartDate.Substring(0, 8);
		strStartDate = strStartDate.Insert(6, ".");
		strStartDate = strStartDate.Insert(4, ".");
		// Server time is the fallback when lEndTime does not parse as yyyyMMddHHmmss; the parse
		// exception is swallowed.
		DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		try
		{
			now = DateTime.ParseExact(@event.lEndTime.ToString(), "yyyyMMddHHmmss", null);
		}
		catch
		{
		}
		// The label shows the day before the parsed end time, formatted to yyyy.MM.dd in the same
		// way as the start date.
		now = now.AddDays(-1.0);
		long lEndDate = long.Parse(now.ToString("yyyyMMddHHmmss"));
		string strEndDate = lEndDate.ToString();
		strEndDate = strEndDate.Substring(0, 8);
		strEndDate = strEndDate.Insert(6, ".");
		strEndDate = strEndDate.Insert(4, ".");
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"txt_popup_event_quest_time_limit",
			strIndex
		}), this.m_CUI.SbString(new object[]
		{
			strStartDate,
			" ~ ",
			strEndDate
		}));
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		// Records are keyed by the event's iItemIndex; when there is no entry, every row is drawn
		// with no record.
		List<cShopTab> lstShopTab = null;
		if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(@event.iItemIndex))
		{
			lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[@event.iItemIndex];
		}
		DateTime now2 = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		// Today's date as a yyyyMMdd integer, compared with each record's iPrice so that only
		// records stamped today count.
		int iToday = int.Parse(now2.ToString("yyyyMMdd"));
		// Rows are numbered from 1, and that number is part of each widget name; item b-1 fills
		// row b.
		for (byte b = 1; b <= @event.lstEventItem.Count; b += 1)
		{
			cEvent.cEventItem cEventItem = @event.lstEventItem[(int)(b - 1)];
			if (cEventItem != null)
			{
				cShopTab cShopTab = null;
				cShopTab cShopTab2 = null;
				// A record belongs to this row when its iPrice equals today and its btSlot equals
				// the item's iIndex. The first match wins, and null entries are skipped.
				if (lstShopTab != null)
				{
					for (int i = 0; i < lstShopTab.Count; i++)
					{
						cShopTab2 = lstShopTab[i];
						if (cShopTab2 != null)
						{
							if (cShopTab2.iPrice == iToday)
							{
								if (cEventItem.iIndex == cShopTab2.btSlot)
								{
									cShopTab = cShopTab2;
									break;
								}
							}
						}
					}
				}
				// The frame for the item's type is turned on and the other frames off, so a row
				// reused for a different type shows no stale icon. A rune also turns on the core
				// grade widget.
				CItem.e_Type itemType = cItemControl.GetItemType(cEventItem.iItemIndex);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_rune",
					b,
					strIndex
				}), itemType == CItem.e_Type.rune, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_material",
					b,
					strIndex
				}), itemType == CItem.e_Type.material, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_etc",
					b,
					strIndex
				}), itemType == CItem.e_Type.etc, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_part",
					b,
					strIndex
				}), itemType == CItem.e_Type.part, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_relic",
					b,
					strIndex
				}), itemType == CItem.e_Type.relic, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_item_cha",
					b,
					strIndex
				}), itemType == CItem.e_Type.character, false);
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_core_grade",
					b,
					strIndex
				}), itemType == CItem.e_Type.rune, false);
				// A record in state 2 shows the check mark, and state 1 shows the OK button
				// further down; with no record, or any other value, neither appears.
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_quest_check",
					b,
					strIndex
				}), cShopTab != null && cShopTab.iItemIndex == 2, false);
				// Pressing and releasing the row go to m_CUI's item-detail handlers, and each
				// handler is given the item index as its data.
				this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_element",
					b,
					strIndex
				}), this.m_CUI, UIButtonMessage.Trigger.OnPress);
				this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_element",
					b,
					strIndex
				}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
				this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_element",
					b,
					strIndex
				}), cEventItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
				this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_element",
					b,
					strIndex
				}), this.m_CUI, UIButtonMessage.Trigger.OnRelease);
				this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_element",
					b,
					strIndex
				}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
				this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_element",
					b,
					strIndex
				}), cEventItem.iItemIndex, UIButtonMessage.Trigger.OnRelease);
				// A click on the OK button goes to this component's EH_btn_Reward, which receives
				// the event as its first data and the event item as its second.
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_ok",
					b,
					strIndex
				}), cShopTab != null && cShopTab.iItemIndex == 1, false);
				this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_ok",
					b,
					strIndex
				}), this, UIButtonMessage.Trigger.OnClick);
				this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_ok",
					b,
					strIndex
				}), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
				this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_ok",
					b,
					strIndex
				}), @event, UIButtonMessage.Trigger.OnClick);
				this.m_CUI.SetUIData2(this.m_CUI.SbString(new object[]
				{
					"Btt_quest_ok",
					b,
					strIndex
				}), cEventItem, UIButtonMessage.Trigger.OnClick);
				// Fills the icon and the rarity colour from the info for the item's type; a rune
				// also sets the core grade sprite to rarity_ followed by its grade number. Types
				// without a case keep their icons as they were.
				switch (itemType)
				{
				case CItem.e_Type.rune:
				{
					stRuneInfo runeInfo = cItemControl.GetRuneInfo(cEventItem.iItemIndex);
					this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
					{
						"popup_item_rune",
						b,
						strIndex
					}), runeInfo.strIcon, null);
					this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
					{
						"popup_core_grade",
						b,
						strIndex
					}), this.m_CUI.SbString(new object[]
					{
						"rarity_",
						(byte)runeInfo.eGrade
					}), null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						b,
						strIndex
					}), cAdvanceControl.GetMasteryColor((byte)runeInfo.eGrade), false);
					break;
				}
				case CItem.e_Type.material:
				{
					stMaterialInfo materialInfo = cItemControl.GetMaterialInfo(cEventItem.iItemIndex);
					this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
					{
						"popup_item_material",
						b,
						strIndex
					}), materialInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						b,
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
						b,
						strIndex
					}), etcInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						b,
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
						b,
						strIndex
					}), partInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						b,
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
						b,
						strIndex
					}), relicInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						b,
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
						b,
						strIndex
					}), itemChaInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_item_rarity",
						b,
						strIndex
					}), cAdvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
					break;
				}
				}
				// The reward amount with thousands separators from InsertComma, prefixed by x.
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"popup_quest_num",
					b,
					strIndex
				}), this.m_CUI.SbString(new object[]
				{
					"x",
					this.m_CUI.InsertComma(cEventItem.iItemCount.ToString())
				}));
				// Progress is the matched record's iItemCount over the item's iMaxCount, with 0
				// when no record matched today; for example, 3/5.
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"popup_quest_name_count_",
					b,
					strIndex
				}), this.m_CUI.SbString(new object[]
				{
					(cShopTab != null) ? cShopTab.iItemCount : 0,
					"/",
					cEventItem.iMaxCount
				}));
			}
		}
	}

	/// <summary>
	/// Handles an OK click. data is the clicked GameObject, and its name is the key for the event
	/// and item that InitScroll stored.
	/// </summary>
	private void EH_btn_Reward(object data)
	{
		if (this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		if (this.m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		cEvent cEvent = (cEvent)this.m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		cEvent.cEventItem cEventItem = (cEvent.cEventItem)this.m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (cEvent == null)
		{
			return;
		}
		if (cEventItem == null)
		{
			return;
		}
		// The record is looked up again with the same today-and-slot rule instead of relying on
		// the drawn state, so a click on a row whose record is missing or not in state 1 does
		// nothing.
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iToday = int.Parse(now.ToString("yyyyMMdd"));
		List<cShopTab> lstShopTab = null;
		if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(cEvent.iItemIndex))
		{
			lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[cEvent.iItemIndex];
		}
		cShopTab cShopTab = null;
		cShopTab cShopTab2 = null;
		if (lstShopTab != null)
		{
			for (int i = 0; i < lstShopTab.Count; i++)
			{
				cShopTab2 = lstShopTab[i];
				if (cShopTab2 != null)
				{
					if (cShopTab2.iPrice == iToday && cEventItem.iIndex == cShopTab2.btSlot)
					{
						cShopTab = cShopTab2;
						break;
					}
				}
			}
		}
		if (cShopTab == null || cShopTab.iItemIndex != 1)
		{
			return;
		}
		// The state is set to 2 before the mail is sent, so a second click returns at the check
		// above.
		cShopTab.iItemIndex = 2;
		// Item index 410001 is mailed as iItemCount separate mails of one unit each, while any
		// other item goes in a single mail with the full count. Both expire ten days after the
		// server time, and 32100200 is also the first text ID in the message below.
		if (cEventItem.iItemIndex == 410001)
		{
			for (int j = 0; j < cEventItem.iItemCount; j++)
			{
				pUserInfo.SendMail(0L, string.Empty, cEventItem.iItemIndex, new BigInteger(1L), now.AddDays(10.0), 32100200, 0, true, 0, 0);
			}
		}
		else
		{
			pUserInfo.SendMail(0L, string.Empty, cEventItem.iItemIndex, cEventItem.iItemCount, now.AddDays(10.0), 32100200, 0, true, 0, 0);
		}
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
		// The centre message joins three language texts on separate lines.
		cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, this.m_CUI.SbString(new object[]
		{
			cLanguageControl.GetText(32100200),
			"\n",
			cLanguageControl.GetText(20001628),
			"\n",
			cLanguageControl.GetText(20001629)
		}), 0f);
		// Saves after the state change and the mail so that the claim is stored, then starts the
		// reward coroutine on m_CUI and redraws the rows.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		this.m_CUI.ClearGachaInvoke();
		this.m_CUI.StartCoroutine(this.m_CUI.DailyGachaInvoke(0f, cEventItem.iItemIndex, cEventItem.iItemCount, 1, 0f));
		this.ResetDisplay();
	}
}
