/*
 * Keeps one component alive across scene loads, starts an offerwall and ad plugin, and turns the
 * plugin's string callbacks into reward and coupon payouts. A reward request is parsed, added once
 * per reward key to the user's Adpopcorn info list and acknowledged to the plugin. The plugin's
 * completion callback then marks that entry received and adds its amount to a pending total. A
 * delayed popup coroutine pays that total as cash and resets it, so completions that arrive close
 * together are paid in one batch. Coupon results either show the returned message or run a
 * coroutine that mails or buys the configured items.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// MonoBehaviour: 이코노믹스 매니저
/// 편집일 : 2016. 09. 01.
/// 수정일 : 2016. 12. 15.
/// - 이코노믹스 초기화 기능 및 기타 기능
/// </summary>

public class IgaworksManager : MonoBehaviour 
{
	//-------------------------------------------------------------------------------------------

	/*
	 * 멤버 변수 선언
	 */

	// 이코노믹스 초기화 여부
	private bool m_bInit = false;
	
	// 리워드 아이템의 지급량 (보정처리됨)
	private int m_iRewardQuantity = CDefine.ANTI_CHEAT_I;

	// CUI
	private CUI m_CUI = null;

	//-------------------------------------------------------------------------------------------

	/*
	 * Public 기본 함수
	 */

	public int iRewardQuantity
	{
		// 반환
		get { return m_iRewardQuantity - CDefine.ANTI_CHEAT_I; }
		
		// 설정 (보정 처리됨)
		set { m_iRewardQuantity = CDefine.ANTI_CHEAT_I + value; }
	}
	
	// CUI를 설정한다
	public void SetUI(CUI pUI)
	{
		// The coupon and reward popups call methods on m_CUI, so this must be set before any of
		// those callbacks arrive.
		m_CUI = pUI;
	}
	
	// 이코노믹스를 초기화 한다 (로그인 성공시 가장 먼저 호출한다)
	public void Init()
	{
		// Only the flag is set here; a second call returns at once and changes nothing.
		if (m_bInit) return;
		m_bInit = true;
	}
	
	//-- 이코노믹스

	// 오퍼월 오픈
	public void OpenOfferWall()
	{
		// Rewards earned in the opened offerwall come back through HandleOnRewardRequestResult.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();
	}

	void OnApplicationPause(bool pauseStatus)
	{
	}

	public void HandleOnRewardRequestResult(string rewardRequestResult)
	{
		// Fields are read by position, not by key: index 2 is the quantity, 4 the campaign key, 5
		// the campaign name, 6 the reward key and 7 the cv value. At least eight '&' parts are
		// expected. Each value is the text between the first and second '=' of its part.
		string[] strArray = rewardRequestResult.Split('&');
		string[] rewardkey = strArray[6].Split('=');
		string strRewardKey = rewardkey [1];
		string[] campaignname = strArray[5].Split('=');
		string strCampaignName = campaignname [1];
		string[] campaignkey = strArray[4].Split('=');
		string strCampaignKey = campaignkey [1];
		string[] cv = strArray[7].Split('=');
		string strCV = cv [1];
		string[] quantity = strArray[2].Split('=');
		string strQuantity = quantity [1];
		mOnGetRewardInfo(strCampaignKey, strCampaignName, strQuantity, strCV, strRewardKey);
	}
	public void HandleOnRewardCompleteResult(string rewardCompleteResult)
	{
		// Index 0 holds the success flag and index 3 the reward key, each taken as the text after
		// the first '='.
		string[] strArray = rewardCompleteResult.Split('&');
		string[] success = strArray[0].Split('=');
		string strSuccess = success [1];
		string[] rewardkey = strArray[3].Split('=');
		string strRewardKey = rewardkey [1];

		// Only the exact text "1" counts as success; "true" or "01" count as failure.
		mOnDidGiveRewardItemRequestResult ((strSuccess == "1")? true : false ,strRewardKey);
	}
	/// <summary>
	/// These plugin callbacks are registered as receivers but have empty bodies, so their events
	/// have no effect.
	/// </summary>
	public void HandleDidSaveConversionKey(string conversionInfo)
	{
	}
	public void HandleDidReceiveDeeplink(string deepLink)
	{
	}
	public void HandleOfferWallWillOpen()
	{
	}
	public void HandleOfferWallOpened()
	{
	}
	public void HandleOfferWallWillClose()
	{
	}
	public void HandleOfferWallClosed()
	{
	}
	public void HandlePromotionEventWillOpen()
	{
	}
	public void HandlePromotionEventOpened()
	{
	}
	public void HandlePromotionEventWillClose()
	{
	}
	public void HandlePromotionEventClosed()
	{
	}
	public void HandleGetNanooFanPageDidComplete(string nanooFanPageurl)
	{
	}
	public void HandleGetNanooFanPageFailedWithError(string error)
	{
	}
	public void HandleWillOpenNanooFanPage()
	{
	}
	public void HandleDidOpenNanooFanPage()
	{
	}
	public void HandleWillCloseNanooFanPage()
	{
	}
	public void HandleDidCloseNanooFanPage()
	{
	}
	public void HandleDABannerViewDidFailToReceiveAdWithError(string error)
	{
	}
	public void HandleDABannerViewDidLoadAd()
	{
	}
	public void HandleDABannerViewWillLeaveApplication()
	{
	}
	public void HandleDAInterstitialAdDidFailToReceiveAdWithError(string error)
	{
	}
	public void HandleDAInterstitialAdDidLoad()
	{
	}
	public void HandleDAInterstitialAdWillLeaveApplication()
	{
	}
	public void HandleDAPopupAdDidFailToReceiveAdWithError(string error)
	{
	}
	public void HandleDAPopupAdDidLoad()
	{
	}
	public void HandleDAPopupAdWillLeaveApplication()
	{
	}
	public void HandleDANativeAdDidFailWithError(string error)
	{
	}
	public void HandleDANativeAdDidFinishLoading(string nativeAdvertisingResultJson)
	{
	}
	public void HandleDAInterstitialAdWillOpen()
	{
	}
	public void HandleDAInterstitialAdDidOpen()
	{
	}
	public void HandleDAInterstitialAdWillClose()
	{
	}
	public void HandleDAInterstitialAdDidClose()
	{
	}
	public void HandleDAPopupAdWillOpen()
	{
	}
	public void HandleDAPopupAdDidOpen()
	{
	}
	public void HandleDAPopupAdWillClose()
	{
	}
	public void HandleDAPopupAdDidClose()
	{
	}
	public void HandleLiveOpsPopupGetPopupsResponded()
	{
	}
	public void HandleLiveOpsPopupSetPopupLinkListenerCalled(string popupLinkListenerResult)
	{
	}
	public void HandleLiveOpsPopupSetPopupCloseListenerCalled(string popupCloseListenerResult)
	{
	}
	public void HandleIgaworksCouponValidationDidComplete(string result)
	{
		// The result is comma separated. A first field of "1" means success; otherwise the second
		// field is shown in an OK popup whose button calls RemovePopupUI on m_CUI.
		string[] strArray = result.Split(',');
		if (strArray[0]=="1")
		{
			// The quantity is 0, so CouponSuccessProcess looks up the coupon entry for quantity 0.
			mOnSendCouponSucceed(string.Empty,0,string.Empty,0);
		} 
		else
		{
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strArray[1],null,"RemovePopupUI",m_CUI);
		}
	}

	/// <summary>
	/// The entry is added only if no existing entry has the same reward key, so a repeated request
	/// does not create a duplicate. The quantity goes through int.Parse, so text that is not a
	/// number throws before the acknowledgement below.
	/// </summary>
	private void mOnGetRewardInfo(string campaignkey, string campaignname, string quantity, string cv, string rewardkey)
	{
		bool isExist = false;
		for (int i=0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count; ++i )
		{
			if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[i].strRTID == rewardkey)
			{
				isExist = true;
				break;
			}
		}

		if (isExist == false)
		{
			cAdpopcornInfo addInfo = new cAdpopcornInfo();
			addInfo.bIsSuccess = true;
			addInfo.strMessage = string.Empty;
			addInfo.strItemKey = string.Empty;
			addInfo.strItemName = string.Empty;
			addInfo.iRewardQuantity = int.Parse(quantity);
			addInfo.strCampaignTitle = campaignname;
			addInfo.strCampaignKey = campaignkey;
			addInfo.strCV = cv;
			addInfo.strRTID = rewardkey;
			addInfo.bReceived = false;
			
			CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Add(addInfo);
		}

		// The acknowledgement is sent even when the key already existed, so the plugin can still
		// confirm a repeated reward; its answer arrives at HandleOnRewardCompleteResult.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adpopcorn.didGiveRewardItem(cv,rewardkey);
	}
	private void mOnDidGiveRewardItemRequestResult(bool isSuccess, string rewardkey)
	{		
		// An empty key, a failed result or an empty list ends the call with no payout.
		if (String.IsNullOrEmpty(rewardkey))	return;		
		if (!isSuccess)  return;
		
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count == 0)	return;
		
		bool isFind = false;
		cAdpopcornInfo Info = null;
		
		// The search runs from the end, so the newest unreceived entry with this key is chosen.
		for (int i = CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count - 1; i >= 0; --i)
		{
			Info = CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[i];
			
			if (Info.bReceived == false && Info.strRTID == rewardkey)
			{
				isFind = true;
				break;
			}
		}
		
		if (isFind == false)	return;
		
		// Marking the entry received means a second completion for the same key finds no match and
		// pays nothing.
		Info.bReceived = true;
		// The += reads through the property and writes the offset value back. For example,
		// completions of 50 and then 30 before the popup runs leave a pending total of 80.
		iRewardQuantity += Info.iRewardQuantity;
		
		// Restarting the coroutine by name pushes the popup back another 0.5 seconds, so
		// completions that arrive close together produce one popup with their summed amount.
		StopCoroutine("onDidGiveRewardItemResultPopUp");
		StartCoroutine("onDidGiveRewardItemResultPopUp", "0.5");
	}
	private void mOnClosedOfferwallPage()
	{
		// Asks the plugin for reward items that are still pending on the client.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adpopcorn.getClientPendingRewardItems();
	}
	private void mOnSendCouponSucceed(string msg, int itemKey, string itemName, long quantity)
	{
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// A waiting popup with text 10006045 is shown first; the coroutine closes it through
		// EH_btn_popup_empty.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(pLangControl.GetText(10006045), pLangControl.pUI);
		StartCoroutine(CouponSuccessProcess(0, quantity));
	}
	/// <summary>
	/// The coupon entry is looked up by quantity. An iIndex of 0 means no match, and then nothing
	/// is granted, shown or saved.
	/// </summary>
	public IEnumerator CouponSuccessProcess(float fDelay, long quantity)
	{
		yield return new WaitForSeconds(fDelay);
		
		m_CUI.EH_btn_popup_empty();
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control (CControl.EControlID.CI_LANG_CONTROL);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);	
		stIgaworksCoupon IgaworksInfo = pShopControl.GetIgaworksCouponAtQuantity((int)quantity);
		CItemControl pItemInfo = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		
		if (IgaworksInfo.iIndex != 0)
		{
			DateTime now = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
			// Mailed items expire three days after the server time, not the device time.
			DateTime after3Days = now.AddDays(3);
			
			string strItemCash = IgaworksInfo.strName;
			// A non-zero name code replaces the raw name with localized text.
			if( IgaworksInfo.iNameCode != 0 )
			{
				strItemCash = pLangControl.GetText(IgaworksInfo.iNameCode);
			}
			
			// Below index 7000, the label becomes the first item's count, passed through
			// InsertComma, followed by a space and that item's localized name. Item types not
			// listed in the switch keep the earlier label.
			if( IgaworksInfo.iIndex < 7000 )
			{
				switch( pItemInfo.GetItemType( IgaworksInfo.lstItem[0] ) )
				{
				case CItem.e_Type.rune:
					{
						stRuneInfo runeInfo = pItemInfo.GetRuneInfo( IgaworksInfo.lstItem[0] );
						strItemCash = m_CUI.SbString(m_CUI.InsertComma( IgaworksInfo.lstCount[0].ToString() ), " ", pLangControl.GetText(runeInfo.iCodeName));
					}
					break;
					
				case CItem.e_Type.material:
					{
						stMaterialInfo matInfo = pItemInfo.GetMaterialInfo( IgaworksInfo.lstItem[0] );
						strItemCash = m_CUI.SbString(m_CUI.InsertComma( IgaworksInfo.lstCount[0].ToString() ), " ", pLangControl.GetText(matInfo.iCodeName));
					}
					break;
					
				case CItem.e_Type.etc:
					{
						stEtcInfo etcInfo = pItemInfo.GetEtcInfo( IgaworksInfo.lstItem[0] );
						strItemCash = m_CUI.SbString(m_CUI.InsertComma( IgaworksInfo.lstCount[0].ToString() ), " ", pLangControl.GetText(etcInfo.iCodeName));
					}
					break;
					
				case CItem.e_Type.part:
					{
						stPartInfo petInfo = pItemInfo.GetPartInfo( IgaworksInfo.lstItem[0] );
						strItemCash = m_CUI.SbString(m_CUI.InsertComma( IgaworksInfo.lstCount[0].ToString() ), " ", pLangControl.GetText(petInfo.iCodeName));
					}
					break;
					
				case CItem.e_Type.relic:
					{
						stRelicInfo relicInfo = pItemInfo.GetRelicInfo( IgaworksInfo.lstItem[0] );
						strItemCash = m_CUI.SbString(m_CUI.InsertComma( IgaworksInfo.lstCount[0].ToString() ), " ", pLangControl.GetText(relicInfo.iCodeName));
					}
					break;
					
				case CItem.e_Type.character:
					{
						stItemChaInfo itemChaInfo = pItemInfo.GetItemChaInfo( IgaworksInfo.lstItem[0] );
						strItemCash = m_CUI.SbString(m_CUI.InsertComma( IgaworksInfo.lstCount[0].ToString() ), " ", pLangControl.GetText(itemChaInfo.iCodeName));
					}
					break;
					
				case CItem.e_Type.skin:
					{
						stSkinInfo skinInfo = pItemInfo.GetSkinInfo( IgaworksInfo.lstItem[0] );
						strItemCash = m_CUI.SbString(m_CUI.InsertComma( IgaworksInfo.lstCount[0].ToString() ), " ", pLangControl.GetText(skinInfo.iCodeName));
					}
					break;
				}
			}
			
			// Type 0 mails each item with its matching count. Type 1 treats each item id as a shop
			// price key and runs the purchase success path with a new GUID. Items without a
			// matching count are skipped. Other types grant nothing but still show the message,
			// play the sound, save and track.
			if (IgaworksInfo.btType == 0)
			{
				for (int i = 0; i < IgaworksInfo.lstItem.Count; ++i)
				{
					if (i < IgaworksInfo.lstCount.Count)
						CSingleton<CClient>.Instance.pUser.pUserInfo.SendMail(0, strItemCash, IgaworksInfo.lstItem[i], IgaworksInfo.lstCount[i], after3Days, 0, 0, false, 0, 0);
				}
			}
			else if (IgaworksInfo.btType == 1)
			{
				for (int i = 0; i < IgaworksInfo.lstItem.Count; ++i)
				{
					if (i < IgaworksInfo.lstCount.Count)
					{
						stShopPrice ShopCash = pShopControl.GetShopCash(IgaworksInfo.lstItem[i]);
						m_CUI.BuySuccessProcess(ShopCash, System.Guid.NewGuid().ToString(), false);
					}
				}
			}
			
			CSystemMessageControl pSysMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
			// The item label and two localized lines are shown at the centre for 2 seconds.
			pSysMessage.Add(E_SYS_MESSAGE.centerItem, 2.0f, m_CUI.SbString(strItemCash, "\n", pLangControl.GetText(20001628),"\n",pLangControl.GetText(20001629)));
			
			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_Get_item");
			
			CSingleton<CFileControl>.Instance.SaveFile(false, false);			
			
			CSingleton<CClient>.Instance.TrackEvent("Shop", "Coupon", IgaworksInfo.iIndex.ToString() , string.Empty, 1);
		}
	}
	private void onGetRewardInfo(string strReward)
	{
		// A different '|' format with exactly nine fields: success, message, item key, item name,
		// quantity, title, campaign key, cv and reward key. No acknowledgement is sent to the
		// plugin from here.
		if (string.IsNullOrEmpty(strReward))	return;
		
		string[] strObjectArray = strReward.Split('|');
		if (strObjectArray == null)			return;
		if (strObjectArray.Length != 9)		return;

		bool isExist = false;
		for (int i=0; i < CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count; ++i )
		{
			if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[i].strRTID == strObjectArray[8])
			{
				isExist = true;
				break;
			}
		}
		
		if (isExist == false)
		{
			cAdpopcornInfo addInfo = new cAdpopcornInfo();
			// bool.Parse accepts only "True" or "False", ignoring case, and int.Parse needs a
			// whole number. Any other text throws before the entry is added.
			addInfo.bIsSuccess = bool.Parse(strObjectArray[0]);
			addInfo.strMessage = strObjectArray[1];
			addInfo.strItemKey = strObjectArray[2];
			addInfo.strItemName = strObjectArray[3];
			addInfo.iRewardQuantity = int.Parse(strObjectArray[4]);
			addInfo.strCampaignTitle = strObjectArray[5];
			addInfo.strCampaignKey = strObjectArray[6];
			addInfo.strCV = strObjectArray[7];
			addInfo.strRTID = strObjectArray[8];
			addInfo.bReceived = false;
			
			CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Add(addInfo);
		}
	}
	private void onDidGiveRewardItemResult(string strResult)
	{
		if (string.IsNullOrEmpty(strResult))	return;
		
		string[] strObjectArray = strResult.Split('|');
		if (strObjectArray == null)				return;
		// Exactly four fields are needed. Field 0 must parse as true, and field 3 is the reward
		// key.
		if (strObjectArray.Length != 4)			return;
		if (!bool.Parse(strObjectArray[0]))		return;
		
		if (CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count == 0)	return;
		
		bool isFind = false;
		cAdpopcornInfo Info = null;
		
		// Unlike mOnDidGiveRewardItemRequestResult, this search runs from the start, so the oldest
		// unreceived entry with the key is paid.
		for (int i = 0; i <CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo.Count; ++i)
		{
			Info = CSingleton<CClient>.Instance.pUser.pUserInfo.lstAdpopcornInfo[i];
			
			if ( Info.strRTID == strObjectArray[3]  && (Info.bReceived == false))
			{
				isFind = true;
				break;
			}
		}
		
		if (isFind == false)	return;

		Info.bReceived = true;
		iRewardQuantity += Info.iRewardQuantity;
		
		StopCoroutine("onDidGiveRewardItemResultPopUp");
		StartCoroutine("onDidGiveRewardItemResultPopUp", "0.5");
	}
	private IEnumerator onDidGiveRewardItemResultPopUp(object data)
	{
		string strValue = (string)data;
		// Invariant culture makes "0.5" parse as half a second even on locales that use a comma as
		// the decimal separator.
		float fDelay = float.Parse(strValue, CultureInfo.InvariantCulture);
		
		yield return new WaitForSeconds (fDelay);
		
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strIndex = "adpop";

		// The popup is created only once and is found by its clone name plus the "adpop" suffix.
		// Later calls reuse it and only refresh its labels.
		if( m_CUI.GetUI(m_CUI.SbString("popup_Adpop(Clone)", strIndex)) == null ) {
			GameObject GO = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
		
			m_CUI.AddDynamicUI(GO.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(GO.name);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_popup_Adpop", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_popup_Adpop", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		}

		m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_title_Adpop", strIndex), pLangControl.GetText(10008564));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_Adpop_contents", strIndex), pLangControl.GetText(10008565));
		// The shown amount is the pending total at the time the delay ends, including every
		// completion added since the coroutine was restarted.
		m_CUI.EditUILabelText(m_CUI.SbString("ruby_num", strIndex), m_CUI.SbString(m_CUI.InsertComma(iRewardQuantity.ToString()), " ", pLangControl.GetText(10008566)));
		
		m_CUI.ActiveUI(m_CUI.SbString("life_image", strIndex), false);
		m_CUI.ActiveUI(m_CUI.SbString("gold_image", strIndex), false);

		// The pending total is credited as cash and saved, then reset to 0, so the next batch
		// starts from nothing.
		CSingleton<CClient>.Instance.pUser.pUserInfo.AddCash(iRewardQuantity);
		
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");

		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		
		iRewardQuantity = 0;
	}
	
	public void TrackEvent(string strTrack)
	{
	}
	private void  OnDestroy()
	{		
	}

	private void Awake()
	{
		// Keeping this object across scene loads lets plugin callbacks keep reaching these
		// handlers.
		DontDestroyOnLoad(this);
		
		IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
		// Coupon success is delivered through this delegate rather than through
		// HandleIgaworksCouponValidationDidComplete.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.OnSendCouponSucceed = mOnSendCouponSucceed;
	}
	
	private void OnDisable()
	{
	}
}
