/*
 * Shows the offline-earnings popup and pays out the reward when one of its buttons is pressed.
 * SetValue stores the gold total, stage count, elapsed time and item counts, and InitScroll reads
 * them to wire the buttons and fill the labels, so SetValue has to run before Start or
 * ResetDisplay. Start creates the panel if it is missing and then calls InitScroll. The close and
 * ruby buttons call EH_btn_OfflineGold, which credits gold and items, saves, and tears down the
 * panel and this child UI; the double button calls playAdsVideo on m_CUI instead.
 */
using System.Collections.Generic;
using UnityEngine;
using ScottGarland;

public class CChildOffLineUI : CChildUI
{
	private BigInteger m_biTotalGold = 0;
	private int m_iGoStage = 0;
	private System.TimeSpan m_timeSpan;
	/// <summary>
	/// Maps an item index to its count. SetValue stores the caller's dictionary reference, so the
	/// event item that InitScroll writes in also changes the caller's dictionary.
	/// </summary>
	private Dictionary<int,int> m_dicCalcItem = new Dictionary<int, int>();

	//----------------------------------------------
	public CChildOffLineUI () : base() {}

	//----------------------------------------------
	private void OnDestroy() {}

	//----------------------------------------------
	private void Awake() {
	}

	//----------------------------------------------
	public void Start() {
		string strFind = "_offline";
		// UI names carry the "_offline" suffix, and this lookup keeps the prefab from being
		// created a second time.
		if( m_CUI.GetUI("popup_offline_panel(Clone)"+strFind) == null )
		{	// Panel < Anchor 하위에 생성 한다.
			GameObject objUI = (GameObject)Instantiate( ResourceSwitcher.Load("Prefabs/UI/popup_offline_panel") );
			m_CUI.AddDynamicUI( objUI.transform, "Anchor", strFind );
		}
		
		InitScroll();
	}

	//----------------------------------------------
	public override bool Escape()
	{
		string strFind = "_offline";
		if( m_CUI.GetUI("popup_offline_panel(Clone)"+strFind) != null )
		{
			// The back key acts like the close button, so it claims the base reward with the type
			// "none".
			EH_btn_OfflineGold( m_CUI.GetUI(m_CUI.SbString("Btt_close",strFind)).gameObject );
			return true;
		}
		
		return false;
	}

	//----------------------------------------------
	private void Update() {
		// 글로벌 광고 버튼
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate( m_CUI, false );
	}
	
	//-----------------------------------------------
	private void InitScroll()
	{
		string strFind = "_offline";
		// UI Close
		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_close",strFind), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_close",strFind), "EH_btn_OfflineGold", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString("Btt_close",strFind), "none", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData2( m_CUI.SbString("Btt_close",strFind), m_biTotalGold, UIButtonMessage.Trigger.OnClick );
		
		// 광고 보고 2배
		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_get_X2",strFind), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_get_X2",strFind), "playAdsVideo", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString("Btt_get_X2",strFind), CUserInfo.e_AdsType.offline_gold, UIButtonMessage.Trigger.OnClick ); // type
		m_CUI.SetUIData2( m_CUI.SbString("Btt_get_X2",strFind), m_biTotalGold, UIButtonMessage.Trigger.OnClick ); // value
		
		// 루비 3배
		m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_get_X3",strFind), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_get_X3",strFind), "EH_btn_OfflineGold", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString("Btt_get_X3",strFind), "ruby", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData2( m_CUI.SbString("Btt_get_X3",strFind), m_biTotalGold, UIButtonMessage.Trigger.OnClick );
		CUnitControl unitControl = (CUnitControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_UNIT_CONTROL );
		// The cast truncates TotalMinutes, so 90.7 minutes is priced as 90.
		int iUseCash = unitControl.GetOffLineRuby((int)m_timeSpan.TotalMinutes);
		m_CUI.EditUILabelText( m_CUI.SbString("txt_get_X3_num",strFind), m_CUI.InsertComma( iUseCash.ToString() ) );
		CUserInfo uInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The ruby button is disabled when cash is too low; EH_btn_OfflineGold checks cash again
		// before spending it.
		m_CUI.SetUIButtonEnabled( m_CUI.SbString("Btt_get_X3",strFind), uInfo.GetCash() >= iUseCash, false );
		
		// 골드 획득 보상
		m_CUI.EditUILabelText( m_CUI.SbString("popup_item_num1",strFind), m_CUI.InsertAlphabet( m_biTotalGold.ToString(), 0, false ) );
		
		// 획득 아이템 개수 획득
		int iReward = 0;
		// This total is taken before the event drop is added further down. On the first pass the
		// label leaves that item out, but a later ResetDisplay would count it.
		foreach( int item_key in m_dicCalcItem.Keys ) {
			iReward += m_dicCalcItem[item_key];
		}
		m_CUI.EditUILabelText( m_CUI.SbString("popup_item_num2",strFind), m_CUI.InsertComma( iReward.ToString() ) );
		
		CLanguageControl lp = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		// 보상 Stage 계산
		m_CUI.EditUILabelText( m_CUI.SbString("popup_offline_stage",strFind), m_CUI.SbString(lp.GetText(30040001),"   ",m_CUI.InsertComma(m_iGoStage.ToString())) );
		
		// 보상 획득 시간 표시
		string strH = m_timeSpan.Hours.ToString();
		string strM = m_timeSpan.Minutes.ToString();
		string strS = m_timeSpan.Seconds.ToString();
		// Hours is the 0–23 component, so days are shown next to it; with 0 days and 0 hours, 5m
		// 3s shows only minutes and seconds.
		if( m_timeSpan.Days != 0 )
		{
			m_CUI.EditUILabelText( m_CUI.SbString("popup_offline_time",strFind), m_CUI.SbString(lp.GetText(30040002),"   ",m_timeSpan.Days,lp.GetText(10010731)," ",
				strH,lp.GetText(10010732)," ",strM,lp.GetText(10010733)," ",strS,lp.GetText(10010730)) );
		}
		else if( m_timeSpan.Hours != 0 )
		{
			m_CUI.EditUILabelText( m_CUI.SbString("popup_offline_time",strFind), m_CUI.SbString(lp.GetText(30040002),"   ",strH,lp.GetText(10010732)," ",
				strM,lp.GetText(10010733)," ",strS,lp.GetText(10010730)) );
		}
		else
		{
			m_CUI.EditUILabelText( m_CUI.SbString("popup_offline_time",strFind), m_CUI.SbString(lp.GetText(30040002),"   ",strM,lp.GetText(10010733)," ",strS,lp.GetText(10010730)) );
		}

		// ADS free 시간 표시
		CSingleton<CGlobalUI>.Instance.AdTimeUpdate( m_CUI, true );

		// 획득 아이템 종류
		m_CUI.ActiveUI( m_CUI.SbString("event_item_set",strFind), false, false );
		CItemControl ic = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		cEvent pEvent = ic.GetCurrentDropEvent();
		if( pEvent != null )
		{
			// The event item is offered only when the user has no entry yet for this event index.
			if( uInfo.GetEntryCount( pEvent.iIndex, 0 ) == 0 )
			{	// 해당 이벤트에 대한 기존 보상이 없다면 가능
				// One item per whole offline minute, capped at 1000. For example, 1500 minutes
				// gives 1000, and under a minute gives 0, so the item section stays hidden.
				int iReward2 = (int)m_timeSpan.TotalMinutes;
				if( iReward2 > 1000 )
				{
					iReward2 = 1000;
				}

				if( iReward2 > 0 )
				{
					if( m_dicCalcItem.ContainsKey(pEvent.iItemIndex) == false )
					{
						m_dicCalcItem.Add( pEvent.iItemIndex, 0 );
					}

					// Sets the count for the event item rather than adding to it, which replaces
					// any count that was already stored.
					m_dicCalcItem[pEvent.iItemIndex] = iReward2;

					m_CUI.ActiveUI( m_CUI.SbString("event_item_set",strFind), true, false );
					stEtcInfo eyInfo = ic.GetEtcInfo( pEvent.iItemIndex );
					m_CUI.EditUISprite( m_CUI.SbString("popup_event_item_image",strFind), eyInfo.strIcon, null );
					m_CUI.EditUILabelText( m_CUI.SbString("popup_event_item_name",strFind), eyInfo.iCodeName );
					m_CUI.EditUILabelText( m_CUI.SbString("popup_event_item_num",strFind), m_CUI.InsertComma( iReward2.ToString() ) );
				}
			}
		}
	}
	
	//-------------------------------------------------
	public void EH_btn_OfflineGold( object data )
	{
		// Buttons with no stored data are ignored.
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
		{
			return;
		}
		
		string strType = (string)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		BigInteger biTotalGold = (BigInteger)m_CUI.GetUIData2( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		
		CUserInfo uInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		// The buttons wired in InitScroll pass "none" or "ruby", so their "none" falls through
		// here with the gold left unmultiplied.
		if( strType == "ads" )
		{	// 광고 보고 2배 획득
			biTotalGold = biTotalGold * 2;
		}
		else if( strType == "ruby" )
		{	// 루비 사용 3배 획득
			// The tripled value is only a local, so if the cash check returns early, nothing has
			// been granted.
			biTotalGold = biTotalGold * 3;

			CUnitControl unitControl = (CUnitControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_UNIT_CONTROL );
			// The cost is worked out the same way as the label in InitScroll, so the price charged
			// matches the price shown.
			int iUseCash = unitControl.GetOffLineRuby((int)m_timeSpan.TotalMinutes);
			if( uInfo.GetCash() < iUseCash )
			{
				// The panel stays open here, so the user can still pick another option.
				m_CUI.OpenNeedCashPopup(0);
				return;
			}
			uInfo.AddCash( -iUseCash );
			uInfo.QuestProcess( CQuestControl.e_Action.useRuby, iUseCash, 0, 0, 0, 0, 0, 0, 0, 0, false );
		}

		// 아이템 획득
		CItemControl ic = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		CLanguageControl lp = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		// The message template's [value] and [condition] placeholders are filled with the
		// formatted gold and the name of item 899998.
		string strMes = lp.GetText(20001322);
		strMes = strMes.Replace("[value]",m_CUI.InsertAlphabet(biTotalGold.ToString(),0,false));
		stEtcInfo into = ic.GetEtcInfo(899998);
		strMes = strMes.Replace("[condition]",lp.GetText(into.iCodeName));
		CSystemMessageControl smc = (CSystemMessageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL );
		smc.Add( E_SYS_MESSAGE.dropitem, 2f, strMes, 0 );
		
		// Items are credited first and then announced, both from the same dictionary, which may
		// include the event drop.
		uInfo.AddDicItem( m_dicCalcItem );
		// item - system message
		CItemManager pCMItem = (CItemManager)Manager( CManager.EManagerID.MI_ITEM_MANAGER );
		pCMItem.DicItemSystemMessage( m_dicCalcItem );
		
		// Adds to the spendable gold and also to the user's running total.
		uInfo.AddGold( biTotalGold );
		uInfo.biTotalGold += biTotalGold;
		
		CSoundControl sc = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
		sc.Play( "fx_Get_item" );
		
		// 유저 정보 갱신 및 유저 정보 저장
		CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );
		// Saves only after every balance above has been updated.
		CSingleton<CFileControl>.Instance.SaveFile( false );

		// 분석
		CSingleton<CClient>.Instance.TrackEvent( "ETC", "OffLineGold", strType, string.Empty, 1 );
		
		// UI Destory
		string strFind = "_offline";
		// Removes the dynamic panel first and then destroys this child UI, which ends the popup.
		m_CUI.RemoveDynamicUI( "popup_offline_panel(Clone)"+strFind );
		m_CUI.DestroyChildUI( EChildID.offline );
	}

	//--------------------------------------------
	public void ResetDisplay()
	{
		InitScroll();
	}

	//--------------------------------------------
	public void SetValue( BigInteger biTotalGold, int iGoStage, System.TimeSpan timeSpan, Dictionary<int,int> dicCalcItem )
	{
		// Only stores the values; the labels and button data change only when InitScroll runs
		// next.
		m_biTotalGold = biTotalGold;
		m_iGoStage = iGoStage;
		m_timeSpan = timeSpan;
		m_dicCalcItem = dicCalcItem;
	}
}
