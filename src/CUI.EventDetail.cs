/*
 * Grants the reward for a finished rewarded video ad, and opens and closes press-and-hold detail
 * popups for special events and limited shop items. MovieSuccess is a coroutine that waits, checks
 * that the ad counts, and branches on m_eAdsType to grant gold, cash, game speed, an offline-gold
 * double or a coop charge. After any branch it runs shared sound, quest, tracking, save and
 * ad-timer steps. Each Press handler builds its popup once, places it above the pressed button and
 * clamps it inside the half-resolution bounds; the matching Release handler removes it by clone
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using ScottGarland;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
	/// <summary>
	/// Runs as a Unity coroutine because it yields a WaitForSeconds. The empty popup is closed
	/// after fDelay whether or not the reward is then granted.
	/// </summary>
	private IEnumerator MovieSuccess(float fDelay, COptionControl.e_SelectVideoAds eSelectVideoAds)
	{
		yield return new WaitForSeconds(fDelay);
		this.EH_btn_popup_empty();
		CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		TimeSpan timeSpan = DateTime.Now - CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd;
		// The reward counts only if an ad start is flagged and more than 5000 ms have passed since
		// m_dtStartMovieAd, or if the provider is unityAds, which skips both checks. For example,
		// an admob ad started 3 seconds ago grants nothing. When the test fails, none of the steps
		// below run, including saving and tracking.
		if ((CSingleton<CGlobalUI>.Instance.m_bStartMovieAd && timeSpan.TotalMilliseconds > 5000.0) || eSelectVideoAds == COptionControl.e_SelectVideoAds.unityAds)
		{
			// Clearing the flag makes a repeat call for the same ad start fail the timed test,
			// unless the provider is unityAds.
			CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = false;
			switch (this.m_eAdsType)
			{
			case CUserInfo.e_AdsType.gold:
			{
				string strIndex = "adpop";
				// The popup is looked up by its clone name joined with strIndex and is built only
				// if missing. Its button is linked to RemovePopupUI so it closes itself. Later ads
				// reuse the same instance and only rewrite its texts and icons.
				if (this.GetUI(this.SbString(new object[]
				{
					"popup_Adpop(Clone)",
					strIndex
				})) == null)
				{
					GameObject goPopup = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
					this.AddDynamicUI(goPopup.transform, "Anchor", strIndex);
					this.AddPopupUI(goPopup.name, CChildUI.EChildID.none);
					this.EditButtonLinkScript(this.SbString(new object[]
					{
						"Btt_popup_Adpop",
						strIndex
					}), this, UIButtonMessage.Trigger.OnClick);
					this.EditButtonLinkFunction(this.SbString(new object[]
					{
						"Btt_popup_Adpop",
						strIndex
					}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
				}
				CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				CCardControl cCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
				CUnitManager cUnitManager = (CUnitManager)this.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				CMapManager cMapManager = (CMapManager)this.Manager(CManager.EManagerID.MI_MAP_MANAGER);
				CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
				stShopItem shopItemInfo = cShopControl.GetShopItemInfo(20004);
				// The gold reward is the stage gold for the user unit and card 1, multiplied by
				// shop item 20004's iValue. For example, a stage gold of 1500 and an iValue of 3
				// give 4500.
				BigInteger bigInteger = cMapManager.GetStageGold(cUnitManager.GetUserUnit(), cCardControl.GetCardInfo(1), 0) * (BigInteger)shopItemInfo.iValue;
				// iBonus is fixed at 0, so the label and the grant both equal bigInteger, and the
				// white branch of the colour test below is the one taken.
				int iBonus = 0;
				this.EditUILabelText(this.SbString(new object[]
				{
					"txt_popup_title_Adpop",
					strIndex
				}), cLanguageControl.GetText(10006048));
				this.EditUILabelText(this.SbString(new object[]
				{
					"txt_popup_Adpop_contents",
					strIndex
				}), cLanguageControl.GetText(10006049));
				// The shown amount goes through InsertAlphabet. The same bigInteger + iBonus is
				// granted below, so change the label and the grant together.
				this.EditUILabelText(this.SbString(new object[]
				{
					"ruby_num",
					strIndex
				}), this.SbString(new object[]
				{
					this.InsertAlphabet((bigInteger + (BigInteger)iBonus).ToString(), 0, false),
					" ",
					cLanguageControl.GetText(10006050)
				}));
				// Both cases share one prefab, so each case hides the icons that do not belong to
				// it. Gold hides the life and ruby images; cash hides the life and gold images.
				this.ActiveUI(this.SbString(new object[]
				{
					"life_image",
					strIndex
				}), false, false);
				this.ActiveUI(this.SbString(new object[]
				{
					"ruby_image",
					strIndex
				}), false, false);
				CSingleton<CClient>.Instance.pUser.pUserInfo.AddGold(bigInteger + (BigInteger)iBonus);
				// biTotalGold is a separate running total. It is raised by the same amount as
				// AddGold.
				CSingleton<CClient>.Instance.pUser.pUserInfo.biTotalGold += bigInteger + (BigInteger)iBonus;
				if (iBonus > 0)
				{
					this.SetColor(this.SbString(new object[]
					{
						"ruby_num",
						strIndex
					}), Color.green, false);
				}
				else
				{
					this.SetColor(this.SbString(new object[]
					{
						"ruby_num",
						strIndex
					}), Color.white, false);
				}
				// The gold, cash and offline_gold cases reset the timer with InitAdTime. The
				// gamespeed case uses InitAdTime4 instead.
				CSingleton<CClient>.Instance.pUser.pUserInfo.InitAdTime();
				break;
			}
			case CUserInfo.e_AdsType.cash:
			{
				string strIndex = "adpop";
				if (this.GetUI(this.SbString(new object[]
				{
					"popup_Adpop(Clone)",
					strIndex
				})) == null)
				{
					GameObject goPopup = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
					this.AddDynamicUI(goPopup.transform, "Anchor", strIndex);
					this.AddPopupUI(goPopup.name, CChildUI.EChildID.none);
					this.EditButtonLinkScript(this.SbString(new object[]
					{
						"Btt_popup_Adpop",
						strIndex
					}), this, UIButtonMessage.Trigger.OnClick);
					this.EditButtonLinkFunction(this.SbString(new object[]
					{
						"Btt_popup_Adpop",
						strIndex
					}), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
				}
				CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
				int iBonus = 0;
				this.EditUILabelText(this.SbString(new object[]
				{
					"txt_popup_title_Adpop",
					strIndex
				}), cLanguageControl.GetText(10008564));
				this.EditUILabelText(this.SbString(new object[]
				{
					"txt_popup_Adpop_contents",
					strIndex
				}), cLanguageControl.GetText(10008565));
				// The label text and the AddCash amount are both built from 10 + iBonus; change them
				// together.
				this.EditUILabelText(this.SbString(new object[]
				{
					"ruby_num",
					strIndex
				}), this.SbString(new object[]
				{
					this.InsertComma((10 + iBonus).ToString()),
					" ",
					cLanguageControl.GetText(10008566)
				}));
				this.ActiveUI(this.SbString(new object[]
				{
					"life_image",
					strIndex
				}), false, false);
				this.ActiveUI(this.SbString(new object[]
				{
					"gold_image",
					strIndex
				}), false, false);
				CSingleton<CClient>.Instance.pUser.pUserInfo.AddCash((BigInteger)(10 + iBonus));
				// Plays an impact effect on the ruby icon. The cash case has this step and the
				// gold case does not.
				this.AddImpactUI("Icon_game_ruby", 0f, 0.5f, true, false, false);
				if (iBonus > 0)
				{
					this.SetColor(this.SbString(new object[]
					{
						"ruby_num",
						strIndex
					}), Color.green, false);
				}
				else
				{
					this.SetColor(this.SbString(new object[]
					{
						"ruby_num",
						strIndex
					}), Color.white, false);
				}
				CSingleton<CClient>.Instance.pUser.pUserInfo.InitAdTime();
				break;
			}
			case CUserInfo.e_AdsType.gamespeed:
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.InitAdTime4();
				COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
				cOptionControl.bGameSpeed = true;
				// The new speed is applied to Time.timeScale at once rather than waiting for an
				// option refresh. SaveAccount then persists the enabled flag.
				Time.timeScale = cOptionControl.GetGameSpeed();
				CSingleton<CFileControl>.Instance.SaveAccount();
				break;
			}
			case CUserInfo.e_AdsType.offline_gold:
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.InitAdTime();
				CChildUI childUI = this.GetChildUI(CChildUI.EChildID.offline);
				if (childUI != null)
				{
					string strIndex = "_offline";
					// Stores "ads" as the OnClick data of the X2 button, then calls the offline
					// child's handler directly with that button. The handler receives the same
					// object a real click would pass. If the offline child UI is not open, only
					// the timer reset happens.
					this.SetUIData(this.SbString(new object[]
					{
						"Btt_get_X2",
						strIndex
					}), "ads", UIButtonMessage.Trigger.OnClick);
					((CChildOffLineUI)childUI).EH_btn_OfflineGold(this.GetUI(this.SbString(new object[]
					{
						"Btt_get_X2",
						strIndex
					})).gameObject);
				}
				break;
			}
			case CUserInfo.e_AdsType.coop_charge:
			{
				// The coop charge runs only while the coop ticket child UI exists. The shared
				// steps below still run when it does not.
				CChildUI childUI = this.GetChildUI(CChildUI.EChildID.guildCoopTicket);
				if (childUI != null)
				{
					((CChildGuildCoopTicketUI)childUI).GoChargeCoop("ads");
				}
				break;
			}
			}
			// Everything from here runs for every ad type once the test at the top passes, even
			// when a branch granted nothing because its child UI was missing.
			CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			cSoundControl.Play("fx_Get_item");
			CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.admovie, 1, 0, 0, 0, 0, 0, 0, 0, 0, false);
			userInfo.setGrowupEventResult("viewad", 1);
			CSingleton<CClient>.Instance.TrackEvent("ETC", "AdsType", this.m_eAdsType.ToString(), string.Empty, 1L);
			// Only these five providers log a WatchVideo event. Any other value logs only the
			// AdsType event above.
			if (eSelectVideoAds == COptionControl.e_SelectVideoAds.unityAds)
			{
				CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "UnityAds", string.Empty, 1L);
			}
			else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.admob)
			{
				CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "Admob", string.Empty, 1L);
			}
			else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.appLovin)
			{
				CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "appLovin", string.Empty, 1L);
			}
			else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.adColony)
			{
				CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "adColony", string.Empty, 1L);
			}
			else if (eSelectVideoAds == COptionControl.e_SelectVideoAds.tapjoy)
			{
				CSingleton<CClient>.Instance.TrackEvent("ETC", "WatchVideo", "TapjoyVideo", string.Empty, 1L);
			}
			CSingleton<CGlobalUI>.Instance.SetMainUI(this);
			// The save comes after every grant and flag change above, so those are included in
			// what is written.
			CSingleton<CFileControl>.Instance.SaveFile(false, false);
			CSingleton<CGlobalUI>.Instance.AdTimeUpdate(this, true);
			// When the result screen is open, its movie-ad button is hidden after the reward.
			CChildUI childUIResult = this.GetChildUI(CChildUI.EChildID.result);
			if (childUIResult != null)
			{
				this.ActiveUI("Btt_result_movie_ad", false, false);
			}
		}
	}

	/// <summary>
	/// Builds H:M:S text with each part padded to two digits, for example 3 h 7 min 45 s gives
	/// "03:07:45". It uses the Hours component (0–23), so whole days are dropped: 1 day 2 h 5 min 9
	/// s gives "02:05:09".
	/// </summary>
	public string TimeSpanToString(TimeSpan ts)
	{
		string strTime = string.Empty;
		if (ts.Hours < 10)
		{
			strTime = this.SbString(new object[]
			{
				"0",
				ts.Hours
			});
		}
		else
		{
			strTime = ts.Hours.ToString();
		}
		if (ts.Minutes < 10)
		{
			strTime = this.SbString(new object[]
			{
				strTime,
				":0",
				ts.Minutes
			});
		}
		else
		{
			strTime = this.SbString(new object[]
			{
				strTime,
				":",
				ts.Minutes
			});
		}
		if (ts.Seconds < 10)
		{
			strTime = this.SbString(new object[]
			{
				strTime,
				":0",
				ts.Seconds
			});
		}
		else
		{
			strTime = this.SbString(new object[]
			{
				strTime,
				":",
				ts.Seconds
			});
		}
		return strTime;
	}

	/// <summary>
	/// Closes the item info popup only when the last pressed detail button was one of the three
	/// elementreservReward reward buttons. Otherwise the call does nothing.
	/// </summary>
	public void ReleaseItemDetailQuestReward()
	{
		if (this.m_strPressItemDetailButtonName == "Btt_reward01_elementreservReward" || this.m_strPressItemDetailButtonName == "Btt_reward02_elementreservReward" || this.m_strPressItemDetailButtonName == "Btt_reward03_elementreservReward")
		{
			this.RemovePopupUI("popup_inven_item_info(Clone)", true);
		}
	}

	/// <summary>
	/// Reads the pressed button's OnPress data as the event kind and its optional second data as a
	/// sub-type, which defaults to 0. It returns without showing anything when there is no data,
	/// the index is 0, or the index has no group list or an empty one. Only the first group entry
	/// is shown.
	/// </summary>
	public void EH_btn_PressEventDetail(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
		{
			return;
		}
		e_EventSpecial e_EventSpecial = (e_EventSpecial)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		byte btSubType = 0;
		if (this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) != null)
		{
			btSubType = (byte)this.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		}
		CDailyControl cDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
		int specialEventIndex = cDailyControl.GetSpecialEventIndex(e_EventSpecial, btSubType);
		if (specialEventIndex == 0)
		{
			return;
		}
		if (!cDailyControl.dicSpecialEvent.ContainsKey(specialEventIndex))
		{
			return;
		}
		if (cDailyControl.dicSpecialEvent[specialEventIndex].Count == 0)
		{
			return;
		}
		stSpecialEventGroup stSpecialEventGroup = cDailyControl.dicSpecialEvent[specialEventIndex][0];
		string strIndex = "_ev";
		// Placement happens only when the popup is first created. A press while it is already open
		// keeps the old position but still rewrites the texts below.
		if (this.GetUI(this.SbString(new object[]
		{
			"popup_event_simple_info(Clone)",
			strIndex
		})) == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_event_simple_info"));
			this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
			// The popup starts at the button's global position and is then raised in local space
			// by half the popup's back height plus half the button sprite's height. For example, a
			// back 200 high and a sprite 80 high give +140, which sets the popup's bottom edge on
			// the sprite's top.
			Vector3 globalPosition = this.GetGlobalPosition(((GameObject)data).name);
			this.SetGlobalPosition(gameObject.name, globalPosition);
			Vector2 uIWidgetSize = this.GetUIWidgetSize(this.SbString(new object[]
			{
				"event_simple_info_back",
				strIndex
			}));
			globalPosition = this.GetLocalPosition(gameObject.name, false);
			globalPosition.y += uIWidgetSize.y * 0.5f + ((UIWidget)((GameObject)data).transform.GetComponentInChildren(typeof(UISprite))).localSize.y * 0.5f;
			this.SetLocalPosition(gameObject.name, globalPosition, null);
			globalPosition = this.GetLocalPosition(gameObject.name, false);
			// Keeps the popup's half-size inside ±v2ResolutionHalf on each axis. Because of
			// else-if, only one side per axis is corrected, which assumes the popup is smaller
			// than the screen.
			if (globalPosition.x - uIWidgetSize.x * 0.5f < -CDefine.v2ResolutionHalf.x)
			{
				globalPosition.x = -CDefine.v2ResolutionHalf.x + uIWidgetSize.x * 0.5f;
			}
			else if (globalPosition.x + uIWidgetSize.x * 0.5f > CDefine.v2ResolutionHalf.x)
			{
				globalPosition.x = CDefine.v2ResolutionHalf.x - uIWidgetSize.x * 0.5f;
			}
			if (globalPosition.y - uIWidgetSize.y * 0.5f < -CDefine.v2ResolutionHalf.y)
			{
				globalPosition.y = -CDefine.v2ResolutionHalf.y + uIWidgetSize.y * 0.5f;
			}
			else if (globalPosition.y + uIWidgetSize.y * 0.5f > CDefine.v2ResolutionHalf.y)
			{
				globalPosition.y = CDefine.v2ResolutionHalf.y - uIWidgetSize.y * 0.5f;
			}
			globalPosition.z = -2000f;
			this.SetLocalPosition(gameObject.name, globalPosition, null);
		}
		// A value above 0 is read as a yyyyMMdd integer: "235959" is appended so that ParseExact
		// gets a full timestamp. A value of 0 or below hides the date label.
		int groupEventEndDate = cDailyControl.GetEventEndDate(stSpecialEventGroup.iGroupIndex);
		this.EditUILabelText(this.SbString(new object[]
		{
			"txt_event_simple_name",
			strIndex
		}), stSpecialEventGroup.iCodeName);
		this.EditUILabelText(this.SbString(new object[]
		{
			"txt_event_simple_content",
			strIndex
		}), stSpecialEventGroup.iCodeContent);
		if (groupEventEndDate > 0)
		{
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			string strEndDate = groupEventEndDate.ToString() + "235959";
			// With a null provider, ParseExact uses the current culture. It throws FormatException
			// if the integer is not a valid eight-digit date.
			DateTime dateTime = DateTime.ParseExact(strEndDate, "yyyyMMddHHmmss", null);
			this.ActiveUI(this.SbString(new object[]
			{
				"txt_event_simple_date",
				strIndex
			}), true, false);
			this.EditUILabelText(this.SbString(new object[]
			{
				"txt_event_simple_date",
				strIndex
			}), this.SbString(new object[]
			{
				dateTime.ToString("yyyy-MM-dd"),
				" ",
				cLanguageControl.GetText(10009251)
			}));
		}
		else
		{
			this.ActiveUI(this.SbString(new object[]
			{
				"txt_event_simple_date",
				strIndex
			}), false, false);
		}
	}

	public void EH_btn_ReleaseEventDetail(object data)
	{
		this.RemovePopupUI("popup_event_simple_info(Clone)", true);
	}

	public void EH_btn_PressLimitDetail(object data)
	{
		if (this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
		{
			return;
		}
		// The default prefab and the ULTRA_2 item both use the first prefab; only SUPER_2 switches
		// to the 02 variant.
		int iShopItemIndex = (int)this.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
		string strPrefab = "popup_limited_event_item_info";
		if (iShopItemIndex == CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_ULTRA_2)
		{
			strPrefab = "popup_limited_event_item_info";
		}
		else if (iShopItemIndex == CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_SUPER_2)
		{
			strPrefab = "popup_limited_event_item_info02";
		}
		string strIndex = "ItemDetail";
		if (this.GetUI(this.SbString(new object[]
		{
			strPrefab + "(Clone)",
			strIndex
		})) == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strPrefab));
			this.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			this.AddPopupUI(gameObject.name, CChildUI.EChildID.none);
			Vector3 globalPosition = this.GetGlobalPosition(((GameObject)data).name);
			this.SetGlobalPosition(gameObject.name, globalPosition);
			Vector2 uIWidgetSize = this.GetUIWidgetSize(this.SbString(new object[]
			{
				"event_item_info_num_back",
				strIndex
			}));
			globalPosition = this.GetLocalPosition(gameObject.name, false);
			// This popup is raised by only 30% of the button sprite's height, unlike the event
			// popup, which is raised by half of both heights.
			globalPosition.y += ((UIWidget)((GameObject)data).transform.GetComponentInChildren(typeof(UISprite))).localSize.y * 0.3f;
			this.SetLocalPosition(gameObject.name, globalPosition, null);
			globalPosition = this.GetLocalPosition(gameObject.name, false);
			// The overflow test uses half the width, but the corrected position keeps 0.65 of the
			// width from the edge. For example, a width of 400 against a half-resolution of 640
			// clamps x to ±380.
			if (globalPosition.x - uIWidgetSize.x * 0.5f < -CDefine.v2ResolutionHalf.x)
			{
				globalPosition.x = -CDefine.v2ResolutionHalf.x + uIWidgetSize.x * 0.65f;
			}
			else if (globalPosition.x + uIWidgetSize.x * 0.5f > CDefine.v2ResolutionHalf.x)
			{
				globalPosition.x = CDefine.v2ResolutionHalf.x - uIWidgetSize.x * 0.65f;
			}
			if (globalPosition.y - uIWidgetSize.y * 0.5f < -CDefine.v2ResolutionHalf.y)
			{
				globalPosition.y = -CDefine.v2ResolutionHalf.y + uIWidgetSize.y * 0.5f;
			}
			else if (globalPosition.y + uIWidgetSize.y * 0.5f > CDefine.v2ResolutionHalf.y)
			{
				globalPosition.y = CDefine.v2ResolutionHalf.y - uIWidgetSize.y * 0.5f;
			}
			globalPosition.z = -2000f;
			this.SetLocalPosition(gameObject.name, globalPosition, null);
		}
		// Only the first prefab gets this label: a localized name followed by " +10%".
		if (strPrefab == "popup_limited_event_item_info")
		{
			CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			this.EditUILabelText(this.SbString(new object[]
			{
				"item_buy_double_name_0_1",
				strIndex
			}), this.SbString(new object[]
			{
				cLanguageControl.GetText(30009007),
				" +10%"
			}));
		}
	}

	public void EH_btn_ReleaseLimitDetail(object data)
	{
		// Removes both variants, because the release does not know which prefab the press opened.
		this.RemovePopupUI("popup_limited_event_item_info(Clone)", true);
		this.RemovePopupUI("popup_limited_event_item_info02(Clone)", true);
	}
}
