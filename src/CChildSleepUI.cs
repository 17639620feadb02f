/*
 * Shows a sleep-mode summary popup that tracks what changed while the game ran unattended. Start
 * shows a banner ad, creates or reuses the sleep_set popup, wires its buttons, and records a
 * baseline snapshot of stage, currencies, item counts, quest, dungeon, arena, hell gate and chaos
 * counters plus a real-time start stamp. Update then calls UpdatePlayTime about once a second,
 * which redraws every label with the current value and its difference from that baseline. The
 * Btt_open button's visibility serves as the minimized flag: the hide and open handlers toggle it,
 * and UpdateBannerTime and Escape read it. OnDestroy hides the banner and reapplies the sound and
 * FX options.
 */
using ScottGarland;
using UnityEngine;

public class CChildSleepUI : CChildUI 
{
	/// <summary>
	/// Unscaled time after which the banner is shown again; it starts at 0, so the first Update
	/// shows it at once.
	/// </summary>
	private float m_fUpdateBannerTime;
	/// <summary>
	/// Unscaled time of the next label refresh, pushed one second ahead on each refresh.
	/// </summary>
	private float m_fUpdatePlayTime;

	/// <summary>
	/// Real time captured in Start; the Label_sleep_time elapsed duration is measured from it.
	/// </summary>
	private System.DateTime m_dtStartTime;

	/// <summary>
	/// Baseline values captured once in Start; UpdatePlayTime subtracts each from the matching live
	/// value to show the gain since the popup opened.
	/// </summary>
	private int m_iStage;
	private BigInteger m_biReturn;
	private BigInteger m_biGold;
	private int m_iCash;
	private int m_iItemCount;
	/// <summary>
	/// Sum over the seven item IDs 430001 to 430007, while m_iItemCount covers 420001 to 420007.
	/// </summary>
	private int m_iItemCount2;
	private int m_iQuestCount;
	private int m_iLife;
	private int m_iPvpCount;
	/// <summary>
	/// Item 410010 count plus the map's try count minus the tries already used for its day type,
	/// computed the same way in Start and UpdatePlayTime.
	/// </summary>
	private int m_iHellGateCount;
	private int m_iChaosCount;
	
	private void OnDestroy () 
	{
		// Reads Instance rather than newInstance, so no manager is created during teardown just to
		// hide the banner.
		AdMobManager admobMgr = CSingletonMono<AdMobManager>.Instance;
		if(admobMgr != null)
		{
			admobMgr.HideBanner1();
		}

		COptionControl oCO = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		oCO.SetSound();
		oCO.SetFX();
	}

	private void Awake()
	{
	}

	private void Start () 
	{
		// The popup opens in the expanded state, where the banner is visible.
		CSingletonMono<AdMobManager>.newInstance.ShowBanner1();
		
		string sID = "_sleep";
		// Looks up an existing popup by its clone name plus the "_sleep" suffix; if none exists,
		// the prefab is instantiated under "Anchor" and registered as a sleep popup, otherwise the
		// existing one is simply re-tagged with the sleep child ID.
		if( m_CUI.GetUI("sleep_set(Clone)"+sID) == null)
		{
			GameObject oObj = (GameObject)GameObject.Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/sleep_set" ) );
			m_CUI.AddDynamicUI(oObj.transform,"Anchor",sID);
			m_CUI.AddPopupUI( oObj.name,CChildUI.EChildID.sleep );
		}
		else
		{
			m_CUI.SetPopupChildID("sleep_set(Clone)"+sID,CChildUI.EChildID.sleep);
		}

		// Each button gets two links: this script as the message target, then the method name to
		// call. Close and hide fire on a single click, while open fires only on a double click.
		m_CUI.EditButtonLinkScript(m_CUI.SbString(
			"Btt_close",sID),
		this,UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkFunction(m_CUI.SbString(
			"Btt_close",sID),
		"ThisRemovePopupUI",UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString(
			"Btt_hide",sID),
		this,UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkFunction(m_CUI.SbString(
			"Btt_hide",sID),
		"EH_btn_hide",UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString(
			"Btt_open",sID),
		this,UIButtonMessage.Trigger.OnDoubleClick);

		m_CUI.EditButtonLinkFunction(m_CUI.SbString(
			"Btt_open",sID),
		"EH_btn_open",UIButtonMessage.Trigger.OnDoubleClick);

		CLanguageControl oCL = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUserInfo oCU = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CMapManager oMM = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		// Baseline snapshot. It must be taken before the forced UpdatePlayTime below, or the first
		// deltas would be measured against zero.
		m_iStage = oMM.GetStage();
		m_biReturn = oCU.biReturn;
		m_biGold = oCU.biGold;
		m_iCash = oCU.GetCash();
		m_iItemCount = oCU.GetItemCount(420001) + oCU.GetItemCount(420002) + oCU.GetItemCount(420003) + oCU.GetItemCount(420004)
						+ oCU.GetItemCount(420005) + oCU.GetItemCount(420006) + oCU.GetItemCount(420007);
		m_iItemCount2 = oCU.GetItemCount(430001) + oCU.GetItemCount(430002) + oCU.GetItemCount(430003) + oCU.GetItemCount(430004)
						+ oCU.GetItemCount(430005) + oCU.GetItemCount(430006) + oCU.GetItemCount(430007);
		// Baseline quest number, the value returned by ClearNewQuestCount with false; the refresh
		// calls it the same way so the two can be compared.
		m_iQuestCount = oCU.ClearNewQuestCount(CQuestControl.e_QuestType.all, false);
		m_iLife = oCU.iLife;
		m_iPvpCount = oCU.pPVPInfo.iPvpCount;

		CMapControl oCMC = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo mapInfo = oCMC.GetMapInfo(1080001);
		m_iHellGateCount = oCU.GetItemCount(410010) + mapInfo.btTryCount - oCMC.GetDayTypeTryCount(mapInfo.eType);

		m_iChaosCount = oCU.pChaosInfo.iPvpCount;

		m_dtStartTime = CSingletonMono<CWebManager>.newInstance.GetRealTime();

		// Forced so the labels are filled immediately instead of waiting for the first one-second
		// tick.
		UpdatePlayTime(true);
		
		COptionControl oCO = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
		oCO.SetSound();
		// Label_die is hidden right after this; only OpenDie shows it again.
		oCO.SetFX();

		// 죽음 팡업
		m_CUI.ActiveUI(	m_CUI.SbString(
			"Label_die",sID),
		false,false);
	}
	
	/// <summary>
	/// Minimizes the view: it hides the banner, shows Btt_open (which UpdateBannerTime and Escape
	/// treat as the minimized state), and posts a two-unit centered system message.
	/// </summary>
	private void EH_btn_hide() // 작게 보기 버튼
	{
		AdMobManager admobMgr = CSingletonMono<AdMobManager>.Instance;
		if(admobMgr != null)
		{
			admobMgr.HideBanner1();
		}

		string sID = "_sleep";

		m_CUI.ActiveUI(	m_CUI.SbString(
			"Btt_open",sID),
		true,false);

		CLanguageControl oCL = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSystemMessageControl oCSMSC = (CSystemMessageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL );
		oCSMSC.Add( E_SYS_MESSAGE.centerItem_top, 2, oCL.GetText(31900009) );
	}
	
	/// <summary>
	/// Restores the expanded view by showing the banner and hiding Btt_open again, so
	/// UpdateBannerTime resumes its banner checks.
	/// </summary>
	private void EH_btn_open() // 크게 보기 버튼
	{
		CSingletonMono<AdMobManager>.newInstance.ShowBanner1();

		string sID = "_sleep";

		m_CUI.ActiveUI(	m_CUI.SbString(
			"Btt_open",sID),
		false,false);
	}

	private void ThisRemovePopupUI () 
	{
		// Called from the close button and from Escape.
		m_CUI.RemovePopupUI( "sleep_set(Clone)",true );
	}

	/// <summary>
	/// Returns true in every case. While minimized it consumes the back input and leaves the popup
	/// open; otherwise it closes the popup.
	/// </summary>
	public override bool Escape () 
	{
		string sID = "_sleep";
		if(m_CUI.GetActiveUI(m_CUI.SbString("Btt_open",sID)) == true)
		{
			// 작게보기 버튼이 나온 상태라면
			return true;
		}
		
		ThisRemovePopupUI();
		return true;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		UpdateBannerTime();
		UpdatePlayTime();
	}
	
	private void UpdateBannerTime()
	{
		// Runs at most once every 10 unscaled seconds, independent of Time.timeScale, and reshows
		// the banner only while the view is expanded.
		if(m_fUpdateBannerTime < Time.unscaledTime)
		{
			m_fUpdateBannerTime = Time.unscaledTime + 10;

			string sID = "_sleep";
			if(m_CUI.GetActiveUI(m_CUI.SbString("Btt_open",sID)) == false)
			{
				CSingletonMono<AdMobManager>.newInstance.ShowBanner1();
			}
		}
	}

	public void UpdatePlayTime(bool bForce = false)
	{
		// Throttled to once per unscaled second unless bForce is set, as Start does.
		if(m_fUpdatePlayTime < Time.unscaledTime || bForce == true)
		{
			m_fUpdatePlayTime = Time.unscaledTime + 1; // 1초
			
			// The cast applies to dPlayTime before the multiplication, so fractional seconds are
			// dropped and whole seconds become 100-ns ticks. For example, 3725.8 gives 3725 s,
			// which is 1 h 2 min 5 s and displays as "01:02:05".
			long lTime = (long)CSingleton<CGlobalUI>.Instance.dPlayTime * 10000000L;
			System.TimeSpan playTime=new System.TimeSpan(lTime);
			
			string sHour = playTime.Hours.ToString();
			if(sHour.Length == 1) sHour = "0" + sHour;
			string sMin = playTime.Minutes.ToString();
			if(sMin.Length == 1) sMin = "0" + sMin;
			string sSec = playTime.Seconds.ToString();
			if(sSec.Length == 1) sSec = "0" + sSec;
			
			string sID = "_sleep";
			// The format is chosen by the largest nonzero unit: "1d 03:04:05" when days exist,
			// "03:04:05" when hours exist, otherwise "04:05". Hours is the 0–23 component.
			if(playTime.Days != 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString(
					"Label_team_playtime_num",sID),
				m_CUI.SbString(playTime.Days,"d ",sHour,":",sMin,":",sSec));
			}
			else
			if(playTime.Hours != 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString(
					"Label_team_playtime_num",sID),
				m_CUI.SbString(sHour,":",sMin,":",sSec));
			}
			else
			{
				m_CUI.EditUILabelText(m_CUI.SbString(
					"Label_team_playtime_num",sID),
				m_CUI.SbString(sMin,":",sSec));
			}
			
			
			CLanguageControl oCL = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			
			// The reserve label is shown only for a positive iReserveReturn, but its text is
			// rewritten on every tick either way.
			m_CUI.ActiveUI(	m_CUI.SbString(
				"Label_sleep_return_reserve",sID),
			CSingleton<CGlobalUI>.Instance.iReserveReturn > 0,false);
			
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_return_reserve",sID),
			m_CUI.SbString(oCL.GetText( 32202300 ),
				" - ",CSingleton<CGlobalUI>.Instance.iReserveReturn));
			
			System.DateTime stServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_now_time",sID),
			m_CUI.SbString(oCL.GetText( 30090030 ),
				" ",stServerTime.ToShortTimeString()));
			
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_battery",sID),
			m_CUI.SbString(oCL.GetText( 32100009 ),
				" ", CDefine.ToHalfAdjust(GetBatteryLevel(), 0) + "%"));
			
			CUserInfo oUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			CMapManager oMM = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
			// Stage, gold and ruby add a "+" only for a non-negative difference, since a negative
			// number already carries its minus sign. For example, stage 120 against a baseline of
			// 100 gives "(+20)". The other counters below always use a literal "(+" prefix.
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_stage",sID),
			m_CUI.SbString(
				oCL.GetText( 30040003 ),
				" - ",m_CUI.InsertComma( oMM.GetStage().ToString() ),
				" (",oMM.GetStage() - m_iStage >= 0 ? "+" : string.Empty,
					m_CUI.InsertComma( (oMM.GetStage() - m_iStage).ToString() ),")"));

			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_hunter_rank",sID),
			m_CUI.SbString(
				oCL.GetText( 10000004 ),
				" - ",m_CUI.InsertComma( oUserInfo.sHunterRank.ToString() )));

			// BigInteger values are formatted with InsertAlphabet, and plain ints with
			// InsertComma.
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_tears",sID),
			m_CUI.SbString(
				oCL.GetText( 30040004 ),
				" - ", m_CUI.InsertAlphabet( oUserInfo.biReturn.ToString() ),
				" (+",m_CUI.InsertAlphabet((oUserInfo.biReturn - m_biReturn).ToString()),")"));

			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_gold",sID),
			m_CUI.SbString(
				oCL.GetText( 10006050 ),
				" - ", m_CUI.InsertAlphabet( oUserInfo.biGold.ToString() ),
				" (",oUserInfo.biGold - m_biGold >= (BigInteger)0 ? "+" : string.Empty,m_CUI.InsertAlphabet((oUserInfo.biGold - m_biGold).ToString()),")"));

			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_ruby",sID),
			m_CUI.SbString(
				oCL.GetText( 10008566 ),
				" - ", m_CUI.InsertComma( oUserInfo.GetCash().ToString() ),
				" (",oUserInfo.GetCash() - m_iCash >= 0 ? "+" : string.Empty,
				m_CUI.InsertComma( (oUserInfo.GetCash() - m_iCash).ToString() ),")"));
			
			// Recomputes the same seven-item sums as Start so the difference is like for like.
			int iItemCount = oUserInfo.GetItemCount(420001) + oUserInfo.GetItemCount(420002) + oUserInfo.GetItemCount(420003) + oUserInfo.GetItemCount(420004) +
							oUserInfo.GetItemCount(420005) + oUserInfo.GetItemCount(420006) + oUserInfo.GetItemCount(420007);
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_gacha",sID),
			m_CUI.SbString(
				oCL.GetText( 32201446 ),
				" - ", m_CUI.InsertComma( iItemCount.ToString() ),
				" (+",m_CUI.InsertComma((iItemCount - m_iItemCount).ToString()),")"));

			int iItemCount2 = oUserInfo.GetItemCount(430001) + oUserInfo.GetItemCount(430002) + oUserInfo.GetItemCount(430003) + oUserInfo.GetItemCount(430004) +
							oUserInfo.GetItemCount(430005) + oUserInfo.GetItemCount(430006) + oUserInfo.GetItemCount(430007);
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_gacha02",sID),
			m_CUI.SbString(
				oCL.GetText( 32201448 ),
				" - ", m_CUI.InsertComma( iItemCount2.ToString() ),
				" (+",m_CUI.InsertComma((iItemCount2 - m_iItemCount2).ToString()),")"));

			int iQuestCount = oUserInfo.ClearNewQuestCount(CQuestControl.e_QuestType.all, false);
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_quest",sID),
			m_CUI.SbString(
				oCL.GetText( 30080001 ),
				" - ", m_CUI.InsertComma( iQuestCount.ToString() ),
				" (+",m_CUI.InsertComma((iQuestCount - m_iQuestCount).ToString()),")"));

			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_dungeon",sID),
			m_CUI.SbString(
				oCL.GetText( 30008006 ),
				" - ", m_CUI.InsertComma( oUserInfo.iLife.ToString() ),
				" (+",m_CUI.InsertComma((oUserInfo.iLife - m_iLife).ToString()),")"));

			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_arena",sID),
			m_CUI.SbString(
				oCL.GetText( 30080002 ),
				" - ", m_CUI.InsertComma( oUserInfo.pPVPInfo.iPvpCount.ToString() ),
				" (+",m_CUI.InsertComma((oUserInfo.pPVPInfo.iPvpCount - m_iPvpCount).ToString()),")"));

			CMapControl oCMC = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			stMapInfo mapInfo = oCMC.GetMapInfo(1080001);
			int iHellGateCount = oUserInfo.GetItemCount(410010) + mapInfo.btTryCount - oCMC.GetDayTypeTryCount(mapInfo.eType);
			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_hellgate",sID),
			m_CUI.SbString(
				oCL.GetText( 20001552 ),
				" - ", m_CUI.InsertComma( iHellGateCount.ToString() ),
				" (+",m_CUI.InsertComma((iHellGateCount - m_iHellGateCount).ToString()),")"));

			m_CUI.EditUILabelText(m_CUI.SbString(
				"Label_sleep_chaos",sID),
			m_CUI.SbString(
				oCL.GetText( 20000268 ),
				" - ", m_CUI.InsertComma( oUserInfo.pChaosInfo.iPvpCount.ToString() ),
				" (+",m_CUI.InsertComma((oUserInfo.pChaosInfo.iPvpCount - m_iChaosCount).ToString()),")"));

			// 판매완료 아이템 시간 동기화와 무관하게 원하는 시간대로 초기화.
			int iLimitAdTime3 = oUserInfo.LimitAdTime3();
			if(iLimitAdTime3 < 0) iLimitAdTime3 = 0;
			// The primary sale time is LimitAdTime3, clamped at 0, plus LimitAdTime5. The
			// fallbacks below are checked only when this is not positive.
			int iSaleTime = iLimitAdTime3 + oUserInfo.LimitAdTime5();

			int iSaleTime2 = 0;
			int iSaleTime3 = 0;
			int iSaleTime4 = 0;
			int iSaleTime5 = 0;

			// Fallback chain: packages 803, 802 and 809 are tried in order, each only if the
			// previous one gave no positive time, and the local LimitAdTime2 plus LimitAdTime4
			// comes last. As a result, at most one fallback time can be positive.
			if( iSaleTime <= 0 )
			{
				// 2번 패키지 (30분 아이템)
				if( oUserInfo.dicBuyPackageDayItem.ContainsKey(803) && oUserInfo.dicBuyPackageDayItem[803] > 0 )
				{
					System.DateTime timeBuy = stServerTime;
					// The stored number's digits are parsed as a yyyyMMddHHmmss timestamp. If
					// parsing fails, timeBuy stays at server time, so the remaining seconds are 0
					// and the package counts as inactive.
					try{ timeBuy = System.DateTime.ParseExact(oUserInfo.dicBuyPackageDayItem[803].ToString(), "yyyyMMddHHmmss", null); }catch{}
					// Seconds left until the stored time; this is positive only while that moment
					// is still ahead of server time.
					iSaleTime2 = (int)(timeBuy - stServerTime).TotalSeconds;
				}

				// 3번 패키지 (30분 아이템)
				if( iSaleTime2 <= 0 )
				{
					if( oUserInfo.dicBuyPackageDayItem.ContainsKey(802) && oUserInfo.dicBuyPackageDayItem[802] > 0 )
					{
						System.DateTime timeBuy = stServerTime;
						try{ timeBuy = System.DateTime.ParseExact(oUserInfo.dicBuyPackageDayItem[802].ToString(), "yyyyMMddHHmmss", null); }catch{}
						iSaleTime3 = (int)(timeBuy - stServerTime).TotalSeconds;
					}
				}

				// 15번 패키지 (30분 아이템)
				if( iSaleTime3 <= 0 )
				{
					if( oUserInfo.dicBuyPackageDayItem.ContainsKey(809) && oUserInfo.dicBuyPackageDayItem[809] > 0 )
					{
						System.DateTime timeBuy = stServerTime;
						try{ timeBuy = System.DateTime.ParseExact(oUserInfo.dicBuyPackageDayItem[809].ToString(), "yyyyMMddHHmmss", null); }catch{}
						iSaleTime4 = (int)(timeBuy - stServerTime).TotalSeconds;
					}
				}

				// 로컬.. 1번 패키지(30분 아이템)
				if( iSaleTime4 <= 0 )
				{
					int iLimitAdTime2 = oUserInfo.LimitAdTime2();
					if(iLimitAdTime2 < 0) iLimitAdTime2 = 0;
					
	                iSaleTime5 = iLimitAdTime2 + oUserInfo.LimitAdTime4();
				}
			}
			
			// Takes the first positive time in priority order; if none is positive, iSaleTimeP
			// ends at 0 or below and sTime stays empty.
			int iSaleTimeP = iSaleTime;
			if( iSaleTimeP <= 0 ) iSaleTimeP = iSaleTime2;
			if( iSaleTimeP <= 0 ) iSaleTimeP = iSaleTime3;
			if( iSaleTimeP <= 0 ) iSaleTimeP = iSaleTime4;
			if( iSaleTimeP <= 0 ) iSaleTimeP = iSaleTime5;

			string sTime = string.Empty;

			COptionControl oCO = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
			if(oCO.bGameSpeed)
			{
				if(iSaleTimeP > 0)
				{
					// One hour or more is formatted by GetLimitDate. Shorter times use unpadded
					// minutes and two-digit seconds, for example 754 s gives "12:34".
					if(iSaleTimeP >= 3600) // 1 시간 보다 크다.
					{
						sTime = m_CUI.GetLimitDate(iSaleTimeP);
					}
					else
					{
						// Reuses the sMin and sSec variables from the play-time format, which were
						// already written to their label.
						sMin = ( iSaleTimeP/60 ).ToString();
						sSec = ( iSaleTimeP%60 ).ToString();
						if(sSec.Length == 1) sSec = "0" + sSec;
						sTime = m_CUI.SbString(sMin,":",sSec);
					}

					// The text ID depends on which source produced the time: primary, any package
					// or local fallback, or none.
					if( iSaleTime > 0 )
					{
						m_CUI.EditUILabelText(m_CUI.SbString(
							"Label_sleep_game_speed",sID),
						m_CUI.SbString(
							oCL.GetText(30080003),
							" - ", oCL.GetText(30008003)," ",sTime));
					}
					else if( iSaleTime2 > 0 || iSaleTime3 > 0 || iSaleTime4 > 0 || iSaleTime5 > 0 )
					{
						m_CUI.EditUILabelText(m_CUI.SbString(
							"Label_sleep_game_speed",sID),
						m_CUI.SbString(
							oCL.GetText(30080003),
							" - ", oCL.GetText( 30008002 ), " ",sTime));
					}
					else
					{
						m_CUI.EditUILabelText(m_CUI.SbString(
							"Label_sleep_game_speed",sID),
						m_CUI.SbString(
							oCL.GetText(30080003),
							" - ", oCL.GetText( 30008000 )," ",sTime));
					}
				}
				else
				{
					m_CUI.EditUILabelText(m_CUI.SbString(
						"Label_sleep_game_speed",sID),
					m_CUI.SbString(
						oCL.GetText(30080003),
						" - ", oCL.GetText( 30008000 )," ",sTime));
				}
			}
			else
			{
				// With bGameSpeed off, the generic text is shown and sTime is still empty.
				m_CUI.EditUILabelText(m_CUI.SbString(
					"Label_sleep_game_speed",sID),
				m_CUI.SbString(
					oCL.GetText(30080003),
					" - ", oCL.GetText( 30008000 )," ",sTime));
			}

			// Remaining ad time is clamped at 0 and shown as m:ss, for example 65 s gives "1:05".
			int iLimitAdTime = CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime();
			if(iLimitAdTime < 0) iLimitAdTime = 0;
			sMin = ( iLimitAdTime/60 ).ToString();
			sSec = ( iLimitAdTime%60 ).ToString();
			if(sSec.Length == 1) sSec = "0" + sSec;
			sTime = m_CUI.SbString(sMin,":",sSec);

			m_CUI.EditUILabelText(m_CUI.SbString("Label_sleep_ad_time",sID),
				m_CUI.SbString(oCL.GetText(30090026)," ",sTime));

			iLimitAdTime = CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime2();
			if(iLimitAdTime < 0) iLimitAdTime = 0;

            // The second ad timer adds LimitAdTime4 to the clamped LimitAdTime2, the same sum used
            // for the local fallback above.
            iLimitAdTime = iLimitAdTime + CSingleton<CClient>.Instance.pUser.pUserInfo.LimitAdTime4();

			sMin = ( iLimitAdTime/60 ).ToString();
			sSec = ( iLimitAdTime%60 ).ToString();
			if(sSec.Length == 1) sSec = "0" + sSec;
			sTime = m_CUI.SbString(sMin,":",sSec);
			
			m_CUI.EditUILabelText(m_CUI.SbString("Label_sleep_ad_time_x",sID),
				m_CUI.SbString(oCL.GetText(31900010)," ",sTime));

			// Elapsed real time since Start, formatted with the same day, hour or minute rules as
			// the play time.
			System.DateTime stNow = CSingletonMono<CWebManager>.newInstance.GetRealTime();
			System.TimeSpan ts = stNow - m_dtStartTime;

			sHour = ts.Hours.ToString();
			if(sHour.Length == 1) sHour = "0" + sHour;
			sMin = ts.Minutes.ToString();
			if(sMin.Length == 1) sMin = "0" + sMin;
			sSec = ts.Seconds.ToString();
			if(sSec.Length == 1) sSec = "0" + sSec;
			if(ts.Days != 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString(
					"Label_sleep_time",sID),
				m_CUI.SbString(oCL.GetText( 30090027 ),
					" ",ts.Days,"d ",sHour,":",sMin,":",sSec));
			}
			else
			if(ts.Hours != 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString(
					"Label_sleep_time",sID),
				m_CUI.SbString(oCL.GetText( 30090027 ),
					" ",sHour,":",sMin,":",sSec));
			}
			else
			{
				m_CUI.EditUILabelText(m_CUI.SbString(
					"Label_sleep_time",sID),
				m_CUI.SbString(oCL.GetText( 30090027 ),
					" ",sMin,":",sSec));
			}
		}
	}

	/// <summary>
	/// Shows the Label_die overlay that Start hid.
	/// </summary>
	public void OpenDie()
	{
		string sID = "_sleep";

		// 죽음 팡업
		m_CUI.ActiveUI(	m_CUI.SbString(
			"Label_die",sID),
		true,false);
	}

    public float GetBatteryLevel()
    {
        // Non-Android platforms and any Java interop exception fall through to 100.
        if(Application.platform == RuntimePlatform.Android)
        {
            try
            {
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    if (cls_UnityPlayer != null)
                    {
                        using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            if (obj_Activity != null)
                            {
                                using (AndroidJavaObject obj_IntentFilter = new AndroidJavaObject("android.content.IntentFilter", "android.intent.action.BATTERY_CHANGED"))
                                {
                                    // registerReceiver with a null receiver returns the last
                                    // sticky BATTERY_CHANGED intent, which carries the level and
                                    // scale extras.
                                    using (AndroidJavaObject obj_Intent = obj_Activity.Call<AndroidJavaObject>("registerReceiver", null, obj_IntentFilter))
                                    {
                                        int level = obj_Intent.Call<int>("getIntExtra", "level", -1);
                                        int scale = obj_Intent.Call<int>("getIntExtra", "scale", -1);

                                        // If either extra is missing (the -1 default), 50 is
                                        // returned instead of dividing.
                                        if (level == -1 || scale == -1)
                                        {
                                            return 50.0f;
                                        }

                                        // Percentage from level over scale, for example level 37
                                        // with scale 100 gives 37.0.
                                        return ((float)level / (float)scale) * 100.0f;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
        return 100.0f;
    }
}
