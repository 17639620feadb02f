/*
 * Shows the skin event inside the shared total event popup and lets the player claim rows that are
 * ready. The flow matches the quest tab. Start reuses or creates the panel and marks the skin tab
 * as current, Update reruns CommonEventUI once, InitScroll draws one numbered row per event item,
 * and EH_btn_Reward claims a row and calls ResetDisplay to redraw. Records here are matched by
 * slot alone, with no day check, and rows show a coupon label from the item's iCodeName instead of
 * a progress count. Each reward mail carries a value derived from the record's iPrice, and the
 * expiry may be 180 days instead of 10.
 */
using System;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CChildEventSkinUI : CChildUI
{
	/// <summary>
	/// Set by the first Update so that the extra CommonEventUI call happens only once.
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
		// This suffix is shared by the panel name and by every widget name inside the panel.
		string strIndex = "_total";
		// An existing shared panel is re-tagged as the skin child instead of being instantiated
		// again.
		if (this.m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel", null)) as GameObject;
			this.m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			this.m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.eventSkin);
		}
		else
		{
			this.m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventSkin);
		}
		// InitScroll and CommonEventUI read this tab, so it is set first and then saved with the
		// account.
		CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.skin;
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
	/// Calls CommonEventUI again one frame after Start; later frames return immediately.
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
	/// Redraws all rows; EH_btn_Reward calls it after a claim.
	/// </summary>
	public void ResetDisplay()
	{
		this.InitScroll();
	}

	private void InitScroll()
	{
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEvent @event = cItemControl.GetEvent(cEvent.e_Type.skin);
		// With no skin event, the shared panel is closed only while the skin tab is current, so
		// another tab's panel is left alone.
		if (@event == null)
		{
			if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.skin)
			{
				this.m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total", true);
			}
			return;
		}
		string strIndex = "_total";
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Requires at least 8 digits or Substring throws. Inserting at index 6 before index 4
		// keeps both indexes valid, so 12345678 becomes 1234.56.78.
		string strStartDate = @event.lStartTime.ToString();
		strStartDate = strStartDate.Substring(0, 8);
		strStartDate = strStartDate.Insert(6, ".");
		strStartDate = strStartDate.Insert(4, ".");
		// Falls back to server time if lEndTime does not parse; one day is then subtracted, so the
		// label ends on the day before the end stamp.
		DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		try
		{
			now = DateTime.ParseExact(@event.lEndTime.ToString(), "yyyyMMddHHmmss", null);
		}
		catch
		{
		}
		now = now.AddDays(-1.0);
		long lEndDate = long.Parse(now.ToString("yyyyMMddHHmmss"));
		string strEndDate = lEndDate.ToString();
		strEndDate = strEndDate.Substring(0, 8);
		strEndDate = strEndDate.Insert(6, ".");
		strEndDate = strEndDate.Insert(4, ".");
		this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
		{
			"txt_popup_event_skin_time_limit",
			strIndex
		}), this.m_CUI.SbString(new object[]
		{
			strStartDate,
			" ~ ",
			strEndDate
		}));
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		// Records are keyed by the event's iItemIndex; with no entry, every row is drawn with no
		// record.
		List<cShopTab> lstShopTab = null;
		if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(@event.iItemIndex))
		{
			lstShopTab = pUserInfo.pShopSaveInfo.dicShopTab[@event.iItemIndex];
		}
		// Row numbers start at 1 and are part of each widget name; item btRow-1 fills row btRow.
		for (byte btRow = 1; btRow <= @event.lstEventItem.Count; btRow += 1)
		{
			cEvent.cEventItem cEventItem = @event.lstEventItem[btRow - 1];
			if (cEventItem != null)
			{
				cShopTab cShopTab = null;
				cShopTab cShopTab2 = null;
				// Unlike the quest tab, the first non-null record whose btSlot equals the item's
				// iIndex is used whatever its iPrice, so a claimed row stays claimed on later days
				// for as long as the record does.
				if (lstShopTab != null)
				{
					for (int i = 0; i < lstShopTab.Count; i++)
					{
						cShopTab2 = lstShopTab[i];
						if (cShopTab2 != null)
						{
							if (cEventItem.iIndex == cShopTab2.btSlot)
							{
								cShopTab = cShopTab2;
								break;
							}
						}
					}
				}
				// Only the frame for the item's type is turned on, and a rune also shows the core
				// grade widget.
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
				// A record in state 2 shows the check mark and state 1 shows the OK button; with
				// no record, neither appears.
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_skin_check",
					btRow,
					strIndex
				}), cShopTab != null && cShopTab.iItemIndex == 2, false);
				// The detail press and release handlers are wired here only when the item index is
				// positive.
				if (cEventItem.iItemIndex > 0)
				{
					this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
					{
						"Btt_skin_element",
						btRow,
						strIndex
					}), this.m_CUI, UIButtonMessage.Trigger.OnPress);
					this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
					{
						"Btt_skin_element",
						btRow,
						strIndex
					}), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
					this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
					{
						"Btt_skin_element",
						btRow,
						strIndex
					}), cEventItem.iItemIndex, UIButtonMessage.Trigger.OnPress);
					this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
					{
						"Btt_skin_element",
						btRow,
						strIndex
					}), this.m_CUI, UIButtonMessage.Trigger.OnRelease);
					this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
					{
						"Btt_skin_element",
						btRow,
						strIndex
					}), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
					this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
					{
						"Btt_skin_element",
						btRow,
						strIndex
					}), cEventItem.iItemIndex, UIButtonMessage.Trigger.OnRelease);
				}
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"Btt_skin_ok",
					btRow,
					strIndex
				}), cShopTab != null && cShopTab.iItemIndex == 1, false);
				// A click on the OK button goes to this component's EH_btn_Reward, with the event
				// and the item in its two data slots.
				this.m_CUI.EditButtonLinkScript(this.m_CUI.SbString(new object[]
				{
					"Btt_skin_ok",
					btRow,
					strIndex
				}), this, UIButtonMessage.Trigger.OnClick);
				this.m_CUI.EditButtonLinkFunction(this.m_CUI.SbString(new object[]
				{
					"Btt_skin_ok",
					btRow,
					strIndex
				}), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
				this.m_CUI.SetUIData(this.m_CUI.SbString(new object[]
				{
					"Btt_skin_ok",
					btRow,
					strIndex
				}), @event, UIButtonMessage.Trigger.OnClick);
				this.m_CUI.SetUIData2(this.m_CUI.SbString(new object[]
				{
					"Btt_skin_ok",
					btRow,
					strIndex
				}), cEventItem, UIButtonMessage.Trigger.OnClick);
				// The skin frame covers both character and skin items, and the etc frame covers
				// etc items. The skin icon itself is drawn into the skin frame's sprite.
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_skin_element_skin",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.character || itemType == CItem.e_Type.skin, false);
				// Rows for rune, material, part and relic items turn on neither of these two
				// frames.
				this.m_CUI.ActiveUI(this.m_CUI.SbString(new object[]
				{
					"popup_skin_element_etc",
					btRow,
					strIndex
				}), itemType == CItem.e_Type.etc, false);
				// Sets the icon, and the line colour from the item's grade; etc and character
				// items also fill the coupon label from iCodeName. A skin item draws its icon into
				// the skin frame and sets the coupon label, but gets no line colour.
				switch (itemType)
				{
				case CItem.e_Type.rune:
				{
					stRuneInfo runeInfo = cItemControl.GetRuneInfo(cEventItem.iItemIndex);
					this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
					{
						"popup_item_rune",
						btRow,
						strIndex
					}), runeInfo.strIcon, null);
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
						"popup_skin_element_line",
						btRow,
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
						btRow,
						strIndex
					}), materialInfo.strIcon, null);
					this.m_CUI.SetColor(this.m_CUI.SbString(new object[]
					{
						"popup_skin_element_line",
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
						"popup_skin_element_line",
						btRow,
						strIndex
					}), cAdvanceControl.GetMasteryColor(etcInfo.btGrade), false);
					this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
					{
						"popup_skin_coupon",
						btRow,
						strIndex
					}), etcInfo.iCodeName);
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
						"popup_skin_element_line",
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
						"popup_skin_element_line",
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
						"popup_skin_element_line",
						btRow,
						strIndex
					}), cAdvanceControl.GetMasteryColor(itemChaInfo.btGrade), false);
					this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
					{
						"popup_skin_coupon",
						btRow,
						strIndex
					}), itemChaInfo.iCodeName);
					break;
				}
				case CItem.e_Type.skin:
				{
					stSkinInfo skinInfo = cItemControl.GetSkinInfo(cEventItem.iItemIndex);
					this.m_CUI.EditUISprite(this.m_CUI.SbString(new object[]
					{
						"popup_skin_element_skin",
						btRow,
						strIndex
					}), skinInfo.strIcon, null);
					this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
					{
						"popup_skin_coupon",
						btRow,
						strIndex
					}), skinInfo.iCodeName);
					break;
				}
				}
				// The reward amount with thousands separators, prefixed by x; this tab shows no
				// progress count.
				this.m_CUI.EditUILabelText(this.m_CUI.SbString(new object[]
				{
					"popup_skin_num",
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
	/// data is the clicked button's GameObject, and its name is the key for the event and item that
	/// InitScroll stored.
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
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		// The record is found again by slot alone, as in InitScroll. Only a record in state 1 can
		// be claimed, so repeated clicks return early.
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
					if (cEventItem.iIndex == cShopTab2.btSlot)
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
		// The record is marked as claimed before mailing, so a second click stops at the state
		// check above.
		cShopTab.iItemIndex = 2;
		// The mail expires ten days after the server time, or 180 days for item index 470005.
		DateTime dtExpire = now.AddDays(10.0);
		if (cEventItem.iItemIndex == 470005)
		{
			dtExpire = now.AddDays(180.0);
		}
		// Item index 410001 is sent as iItemCount mails of one unit each, and each mail gets
		// iPrice*10 + j; with iPrice 3 and a count of 2, the values are 30 and 31. Any other item
		// goes in one mail with the full count and iPrice*10.
		if (cEventItem.iItemIndex == 410001)
		{
			for (int j = 0; j < cEventItem.iItemCount; j++)
			{
				pUserInfo.SendMail(0L, string.Empty, cEventItem.iItemIndex, new BigInteger(1L), dtExpire, 32202266, 0, true, cShopTab.iPrice * 10 + j, 5);
			}
		}
		else
		{
			pUserInfo.SendMail(0L, string.Empty, cEventItem.iItemIndex, cEventItem.iItemCount, dtExpire, 32202266, 0, true, cShopTab.iPrice * 10, 5);
		}
		// 32202266 is passed both as the mail argument above and as the first text ID shown in the
		// centre message.
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
		cSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, this.m_CUI.SbString(new object[]
		{
			cLanguageControl.GetText(32202266),
			"\n",
			cLanguageControl.GetText(20001628),
			"\n",
			cLanguageControl.GetText(20001629)
		}), 0f);
		// Saves the claim and the mail, starts the reward coroutine on m_CUI, and redraws every
		// row through ResetDisplay.
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		this.m_CUI.ClearGachaInvoke();
		this.m_CUI.StartCoroutine(this.m_CUI.DailyGachaInvoke(0f, cEventItem.iItemIndex, cEventItem.iItemCount, 1, 0f));
		this.ResetDisplay();
	}
}
