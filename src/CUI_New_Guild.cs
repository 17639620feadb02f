/*
 * Button handlers of the CUI partial class that open child screens through AddChildUI, for guild
 * content, events, collections, shop, package ads and other menus. Many handlers only open a
 * screen. Others first check a condition on the user info from the CClient singleton, and if it
 * fails they show a centered two-second system message instead. Some read the value attached to
 * the clicked GameObject through GetUIData and store it in the CGlobalUI singleton, so that state
 * is set before the screen is added. Event and collection handlers call RemoveAllEvent or
 * RemoveAllCollection before adding their screen, and EH_btn_GoPackageAdsUI decides for each shop
 * index whether a package ad is queued.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class CUI : MonoBehaviour
{
  /// <summary>
  /// Opens the guild screen only when sHunterRank is at least 3. A rank of 2 or lower shows
  /// localized text 20000789 for 2 seconds and returns without adding any child UI.
  /// </summary>
  public void EH_btn_GoGuild()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		if(pUserInfo.sHunterRank < 3)
		{
			CSystemMessageControl pSysMsgCtrl = (CSystemMessageControl)CSingleton<CClient>.Instance.
				Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

			CLanguageControl pLangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			pSysMsgCtrl.Add(E_SYS_MESSAGE.centerItem, 2f,
				pLangCtrl.GetText(20000789), 0f);
		
			return;
		}

		AddChildUI(CChildUI.EChildID.guild);
	}

	/// <summary>
	/// Reuses an already open guildInfo child: it gets the new guild through SetData and Start is
	/// called again so it sets itself up with that guild. Otherwise the child is added and then
	/// looked up again to get its instance before SetData. If that lookup still yields null, the
	/// guild is not passed on.
	/// </summary>
	public void EH_btn_GoGuildInfo(cGuild pGuild)
	{
    CChildUI pChildUI = GetChildUI(CChildUI.EChildID.guildInfo);
    if (pChildUI == null)
    {
      AddChildUI(CChildUI.EChildID.guildInfo);
      pChildUI = GetChildUI(CChildUI.EChildID.guildInfo);
      if (pChildUI != null)
      {
        ((CChildGuildInfoUI)pChildUI).SetData(pGuild);
      }
    }
    else
    {
      //이미 열려있으면 다시 셋팅해준다.
      ((CChildGuildInfoUI)pChildUI).SetData(pGuild);
      ((CChildGuildInfoUI)pChildUI).Start();
    }
  }

	public void EH_btn_GoGuildRaid()
	{
		AddChildUI(CChildUI.EChildID.guildRaid);
	}

	public void EH_btn_GoGuildRaidBoss()
	{
		AddChildUI(CChildUI.EChildID.guildRaidBoss);
	}

	public void EH_btn_GoGuildRaidRank()
	{
		AddChildUI(CChildUI.EChildID.guildNewRaidRank);
	}

	public void EH_btn_GoGuildArtifactHelp()
	{
		AddChildUI(CChildUI.EChildID.guildartifactHelp);
	}

	public void EH_btn_GoGuildNewRaidReward()
	{
		AddChildUI(CChildUI.EChildID.guildNewRaidReward);
	}

	public void EH_btn_Select_Team()
	{
		AddChildUI(CChildUI.EChildID.guildNewRaidSaveTeam);
	}

	public void EH_btn_GoGuildNewRaid()
	{
		AddChildUI(CChildUI.EChildID.guildNewRaid);
	}

	public void EH_btn_GoGuildNewRaidBoss()
	{
		AddChildUI(CChildUI.EChildID.guildNewRaidBoss);
	}

	public void EH_btn_GoGuildWar()
	{
		AddChildUI(CChildUI.EChildID.guildWar);
	}

	public void EH_btn_GoGuildWarReady()
	{
		AddChildUI(CChildUI.EChildID.guildWarReady);
	}

	public void EH_btn_GoGuildWarFormation()
	{
		AddChildUI(CChildUI.EChildID.guildWarFormation);
	}

	public void EH_btn_GoGuildCoop()
	{
		AddChildUI(CChildUI.EChildID.guildCoop);
	}
  /// <summary>
  /// The coop handlers cancel any pending Invoke of CheckChallengeAutoPlay on this component before
  /// opening their screen, so that scheduled call does not run after the switch.
  /// </summary>
  public void EH_btn_GoGuildCoopFormation()
  {
    CancelInvoke("CheckChallengeAutoPlay");
    AddChildUI(CChildUI.EChildID.guildCoopFormation);
  }

  public void EH_btn_GoGuildCoopTime()
	{
    CancelInvoke("CheckChallengeAutoPlay");
    AddChildUI(CChildUI.EChildID.guildCoopTime);
	}

  /// <summary>
  /// GetUIData is called twice with the button's name and the OnClick trigger, once to test for
  /// null and once to read. The value is cast to COptionControl.e_CoopRank and stored in the option
  /// control before the rank screen opens. With data null, the stored rank is left unchanged.
  /// </summary>
  public void EH_btn_GoGuildCoopRank(object data)
  {
    CancelInvoke("CheckChallengeAutoPlay");

    if (data != null)
    {
      if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
      {
        COptionControl pCtrl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        pCtrl.eCoopRank = (COptionControl.e_CoopRank)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
      }
    }

    AddChildUI(CChildUI.EChildID.guildCoopRank); 
  }

  public void EH_btn_GoGuildCoopTicketUI()
  {
    CancelInvoke("CheckChallengeAutoPlay");
    AddChildUI(CChildUI.EChildID.guildCoopTicket);
  }

  public void EH_btn_GoGuildCoopRewardUI()
  {
    CancelInvoke("CheckChallengeAutoPlay");
    AddChildUI(CChildUI.EChildID.guildCoopReward);
  }

	/// <summary>
	/// bGo starts false; each case may set it and later checks may clear it again, so the order of
	/// the checks inside a case does not change the outcome. bBuy is true when the index is already
	/// in dicBuyPackageOnlyOneItem. An index matching no case and not equal to
	/// SHOP_PACKAGE_ITEM_ULTRA_2 leaves bGo false and does nothing.
	/// </summary>
	public void EH_btn_GoPackageAdsUI(int iIndex)
	{
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    bool bBuy = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(iIndex);
    bool bGo = false;
    switch (iIndex)
    {
      // Index 705 needs: not bought, iReturnCount of at least 2, sHunterRank below 10, and not
      // already shown today. For example, return count 2 with rank 9 passes, and rank 10 fails.
      case 705:
        if (!bBuy)
        {
          if (pUserInfo.iReturnCount >= 2)
          {
            bGo = true;
          }
        }

        if (bGo)
        {
          if (pUserInfo.sHunterRank >= 10)
            bGo = false;
        }

        if (bGo)
        {
          // 하루에 만 한번만 팝업 시키기.
          if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.ContainsKey(iIndex))
          {
            // Formatting as yyyyMMdd gives an integer that is equal for any two server times on
            // the same calendar day. The stored key therefore matches only if the ad was recorded
            // on today's server date. An index with no entry in dicPackageAdsDayKey skips this
            // check.
            DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            int iDayKey = int.Parse(dt.ToString("yyyyMMdd"));
            if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey[iIndex] == iDayKey)
              bGo = false; // 오늘 나온적이 있으니 다시 나가지 말자.
          }
        }
        break;

      // Index 771 needs iTotalMaxStage from 400 to 1499, rank below 25, fewer than three
      // characters with btGrade 6 or higher, and the daily check.
      case 771:
        if (!bBuy)
        {
          if (pUserInfo.iTotalMaxStage >= 400 && pUserInfo.iTotalMaxStage < 1500)
          {
            bGo = true;
          }
        }

        if (bGo)
        {
          if (pUserInfo.sHunterRank >= 25)
            bGo = false;
        }

        if (bGo)
        {
          // Counting stops at three. For grades 6, 2, 7, 6 the count reaches 3 at the fourth
          // character and clears bGo. Null entries in lstCharacter are skipped.
          int iCount = 0;
          for (int i = 0; i < pUserInfo.lstCharacter.Count; ++i)
          {
            CCharacter pChar = pUserInfo.lstCharacter[i];
            if (pChar == null)
              continue;

            if (pChar.btGrade >= 6)
            {
              iCount++;
              if (iCount >= 3)
                break;
            }
          }

          if (iCount >= 3)
            bGo = false;
        }

        if (bGo)
        {
          // 하루에 만 한번만 팝업 시키기.
          if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.ContainsKey(iIndex))
          {
            DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            int iDayKey = int.Parse(dt.ToString("yyyyMMdd"));
            if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey[iIndex] == iDayKey)
              bGo = false; // 오늘 나온적이 있으니 다시 나가지 말자.
          }
        }
        break;

      // Index 772 needs stage 1000 or higher. It is blocked by any existing day key for the index,
      // whatever its value, so once recorded it never shows again rather than once a day.
      case 772:
        if (!bBuy)
        {
          if (pUserInfo.iTotalMaxStage >= 1000)
          {
            bGo = true;
          }
        }

        if (bGo)
        {
          if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.ContainsKey(iIndex))
            bGo = false;
        }
        break;

      // Index 773 needs stage 1000 or higher, none of items 410003, 410009 or 410010 held, and the
      // daily check.
      case 773:
        if (!bBuy)
        {
          if (pUserInfo.iTotalMaxStage >= 1000)
          {
            bGo = true;
          }
        }

        if (bGo)
        {
          // 아이템이 하나라도 있으면 내보내지 않는다.
          if (pUserInfo.GetItemCount(410003) > 0 || 
              pUserInfo.GetItemCount(410009) > 0 ||
              pUserInfo.GetItemCount(410010) > 0)
          {
            bGo = false;
          }
        }

        if (bGo)
        {
          // 하루에 만 한번만 팝업 시키기.
          if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.ContainsKey(iIndex))
          {
            DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            int iDayKey = int.Parse(dt.ToString("yyyyMMdd"));
            if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey[iIndex] == iDayKey)
              bGo = false; // 오늘 나온적이 있으니 다시 나가지 말자.
          }
        }
        break;
      default:
        // This index qualifies unless both it and SHOP_PACKAGE_ITEM_SUPER_2 are in the bought
        // dictionary. Having bought only this one still shows it. No rank or stage condition
        // applies here, only the daily check.
        if (iIndex == CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_ULTRA_2)
        {
          bool bEvent = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_SUPER_2);
          if (!bBuy || !bEvent)
          {
            bGo = true;
          }
          if (bGo)
          {
            if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey.ContainsKey(iIndex))
            {
              DateTime dt = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
              int iDayKey = int.Parse(dt.ToString("yyyyMMdd"));
              if (CSingleton<CGlobalUI>.Instance.dicPackageAdsDayKey[iIndex] == iDayKey)
                bGo = false; // 오늘 나온적이 있으니 다시 나가지 말자.
            }
          }
        }
        break;
    }
    if (!bGo)
      return;

    // An open packageAds child is reused, so a second qualifying index is handed to the screen
    // already showing instead of adding another. The child is added only when absent, and the
    // index is passed only if the lookup succeeds.
    CChildUI pChildUI = GetChildUI(CChildUI.EChildID.packageAds);
    if (pChildUI == null)
    {
      AddChildUI(CChildUI.EChildID.packageAds);
      pChildUI = GetChildUI(CChildUI.EChildID.packageAds);
    }

    if (pChildUI != null)
    {
      ((CChildPackageAdsUI)pChildUI).AddShopIndex(iIndex);
    }
  }

	/// <summary>
	/// Without a guild the handler returns with no message. The user's own cFriend entry is found
	/// by lUserSeq. If it is missing, the grade defaults to normal and goes through the same
	/// comparison. A grade ordered below subMaster shows text 32202195 instead of the member
	/// screen.
	/// </summary>
	public void EH_btn_GoGuildWarMember()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
			return;

		cFriend.e_GuildGrade eGrade = cFriend.e_GuildGrade.normal;
		cFriend pFriend = pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
		if (pFriend != null)
		{
			eGrade = pFriend.eGuildGrade;
		}

		if (eGrade < cFriend.e_GuildGrade.subMaster)
		{
			CSystemMessageControl pSysMsgCtrl = (CSystemMessageControl)CSingleton<CClient>.Instance.
				Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

			CLanguageControl pLangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			pSysMsgCtrl.Add(E_SYS_MESSAGE.centerItem, 2f,
				pLangCtrl.GetText(32202195), 0f);
		
			return;
		}

		AddChildUI(CChildUI.EChildID.guildWarMember);
	}

	public void EH_btn_GoGuildWarTime()
	{
		AddChildUI(CChildUI.EChildID.guildWarTime);
	}

	public void EH_btn_Return_Reserve()
	{
		AddChildUI(CChildUI.EChildID.returnreserve);
	}

	public void EH_btn_GoPVPTime()
	{
		AddChildUI(CChildUI.EChildID.pvpTime);
	}

	public void EH_btn_GoGuildSkill()
	{
		AddChildUI(CChildUI.EChildID.guildSkill);
	}

  public void EH_btn_GoGuildRelic()
  {
    AddChildUI(CChildUI.EChildID.guildRelic);
  }


  /// <summary>
  /// A clicked skill's iIndex is stored as iSelectGuildSkillHelp, and bGuildSkillHelpTween is true
  /// only when a GameObject was passed. The screen depends on the current eGuildSkillHelpTab, which
  /// is read but not changed. Any tab other than info, contribute or spirit, including help, opens
  /// nothing.
  /// </summary>
  public void EH_btn_GoGuildSkillHelp(object data)
  {
    if (data != null)
    {
      if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
      {
        cGuildSkillInfo pSkillInfo = (cGuildSkillInfo)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp = pSkillInfo.iIndex;
      }
    }

    CSingleton<CGlobalUI>.Instance.bGuildSkillHelpTween = data == null ? false : true;
    if (CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.info)
    {
      AddChildUI(CChildUI.EChildID.guildSkillHelp);
    }
    else if (CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.contribute)
    {
      AddChildUI(CChildUI.EChildID.guildSkillContribute);
    }
    else if (CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.spirit)
    {
      AddChildUI(CChildUI.EChildID.guildSkillSpirit);
    }
  }

  /// <summary>
  /// Same selection step, but the tab is forced to help before opening guildSkillHelp. A later
  /// EH_btn_GoGuildSkillHelp call, with the tab still help, would open no screen unless the tab is
  /// changed in between.
  /// </summary>
  public void EH_btn_GoGuildSkillGradeHelp(object data)
  {
    if (data != null)
    {
      if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
      {
        cGuildSkillInfo pSkillInfo = (cGuildSkillInfo)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp = pSkillInfo.iIndex;
      }
    }

    CSingleton<CGlobalUI>.Instance.bGuildSkillHelpTween = data == null ? false : true;
    CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab = CGlobalUI.e_GuildSkillHelpTab.help;
    AddChildUI(CChildUI.EChildID.guildSkillHelp);
  }

  /// <summary>
  /// Setting the tab to spirit also makes a later EH_btn_GoGuildSkillHelp call open the spirit
  /// screen.
  /// </summary>
  public void EH_btn_GoGuildSkillSpirit(object data)
  {
    CSingleton<CGlobalUI>.Instance.bGuildSkillHelpTween = data == null ? false : true;
    CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab = CGlobalUI.e_GuildSkillHelpTab.spirit;
    AddChildUI(CChildUI.EChildID.guildSkillSpirit);
  }

  public void EH_btn_GoGuildSkillReserve()
  {
    AddChildUI(CChildUI.EChildID.guildSkillReserve);
  }

  public void EH_btn_GoGuildSkillTime()
  {
    AddChildUI(CChildUI.EChildID.guildSkillTime);
  }

  /// <summary>
  /// The value attached to the clicked button is cast to e_GuildShopTab before the shop opens.
  /// Without data the previously stored tab is kept.
  /// </summary>
  public void EH_btn_GoGuildShop(object data)
  {
    if (data != null)
    {
      if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
      {
        CSingleton<CGlobalUI>.Instance.eGuildShopTab = (CGlobalUI.e_GuildShopTab)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
      }
    }
    AddChildUI(CChildUI.EChildID.guildShop);
  }

	public void EH_btn_GoSelectAccount()
	{
		AddChildUI(CChildUI.EChildID.selectAccount);
	}

	public void EH_btn_GoTraining()
	{
		AddChildUI(CChildUI.EChildID.training);
	}

	public void EH_btn_GoHelp()
	{
		AddChildUI(CChildUI.EChildID.help);
	}

  public void EH_btn_GoPvp()
  {
    AddChildUI(CChildUI.EChildID.pvpmatch);
  }

  public void EH_btn_GoChaos()
  {
    AddChildUI(CChildUI.EChildID.chaosmatch);
  }

  public void EH_btn_GoChallengeReady()
  {
    AddChildUI(CChildUI.EChildID.challengeReady);

  }
 /// <summary>
 /// Opens the screen only while the seven days counted from dtResetDate have not run out by server
 /// time. Only the Days and Hours components are tested, so 0 days, 0 hours and 45 minutes
 /// remaining counts as expired and shows text 32100403. A past reset date gives zero or negative
 /// parts and also fails.
 /// </summary>
 public void EH_btn_GoPvpReady()
  {
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    DateTime dt = pUserInfo.pPVPInfo.dtResetDate;
    dt = dt.AddDays(7);

    TimeSpan ts = dt - CSingletonMono<CWebManager>.newInstance.GetServerTime();
    if (ts.Days > 0 || ts.Hours > 0)
    {
      AddChildUI(CChildUI.EChildID.pvpReady);
    }
    else
    {
      CSystemMessageControl pSysMsgCtrl = (CSystemMessageControl)CSingleton<CClient>.Instance.
        Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

      CLanguageControl pLangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

      pSysMsgCtrl.Add(E_SYS_MESSAGE.centerItem, 2f,
        pLangCtrl.GetText(32100403), 0f);

      return;
    }
  }




  protected void EH_btn_GoMissionMark()
	{
		AddChildUI(CChildUI.EChildID.missionMark);
	}

	/// <summary>
	/// The stored int becomes iSelectComic, and the Btt_manga_item_set object is turned off through
	/// ActiveUI, only when the button has a value. The comic screen opens either way.
	/// </summary>
	protected void EH_btn_GoComic(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
		{
			CSingleton<CGlobalUI>.Instance.iSelectComic = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
			ActiveUI("Btt_manga_item_set", false, false);
		}

		AddChildUI(CChildUI.EChildID.comic);
	}

  /// <summary>
  /// The k_coin child is added first and then looked up, so the price reaches the instance after it
  /// exists. If the lookup returns null, the price is dropped.
  /// </summary>
  public void EH_btn_GoKCoin(stShopPrice sShopPrice)
  {
    AddChildUI(CChildUI.EChildID.k_coin);

    CChildUI pChildUI = GetChildUI(CChildUI.EChildID.k_coin);
    if (pChildUI != null)
    {
      ((CChildKCoinUI) pChildUI).SetShopPrice(sShopPrice);
    }
  }

	/// <summary>
	/// The attached string is split on '|' into up to three fields: sub menu name, character index
	/// parsed as int, and skill menu parsed as byte and cast to e_SkillMenu. For example,
	/// "menu|12|2" sets m_strGoSubMenu to menu, iSelectMainUICharacter to 12 and eSkillMenu to
	/// value 2. Missing fields leave the earlier values. A non-numeric field makes the parse throw
	/// before the screen opens.
	/// </summary>
	protected void EH_btn_GoCharacter(object data)
  {
    if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
    {
			string strData = (string)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
			if (string.IsNullOrEmpty(strData) == false)
			{
				string[] strArrData = strData.Split(new char[] {'|'});
				if (strArrData.Length > 0)
				{
					CSingleton<CGlobalUI>.Instance.m_strGoSubMenu = strArrData[0];
				}
				
				if (strArrData.Length > 1)
				{
					CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = int.Parse(strArrData[1]);
				}

        if(strArrData.Length > 2)
        {
          CSingleton<CGlobalUI>.Instance.eSkillMenu = (CChildCharacterUI.e_SkillMenu)byte.Parse(strArrData[2]);
        }
			}
    }

    AddChildUI(CChildUI.EChildID.character);
  }

	/// <summary>
	/// If the stored eEventTab is not among the keys from GetTotalEventList, it is replaced by the
	/// first key the dictionary enumerates. With an empty dictionary the tab stays as it was. A tab
	/// with no case in the switch opens nothing.
	/// </summary>
	protected void EH_btn_GoEvent()
  {
    CDailyControl pCtrl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
    Dictionary<CGlobalUI.e_EventTab, stTotalEvent> dicTotalEvent = pCtrl.GetTotalEventList();
    if (dicTotalEvent.ContainsKey(CSingleton<CGlobalUI>.Instance.eEventTab) == false)
    {
      foreach(CGlobalUI.e_EventTab eTab in dicTotalEvent.Keys)
      {
        CSingleton<CGlobalUI>.Instance.eEventTab = eTab;
        break;
      }
    }

    switch (CSingleton<CGlobalUI>.Instance.eEventTab)
    {
      case CGlobalUI.e_EventTab.holiday:
        EH_btn_GoEventItemUI();
        break;

      case CGlobalUI.e_EventTab.accident:
        EH_btn_GoEventAccidentUI();
        break;

      case CGlobalUI.e_EventTab.comeback:
        EH_btn_GoEventComebackUI();
        break;

      case CGlobalUI.e_EventTab.newbie:
        EH_btn_GoEventNewbieUI();
        break;

      case CGlobalUI.e_EventTab.buy:
        EH_btn_GoEventBuyUI();
        break;

      case CGlobalUI.e_EventTab.goldenweek:
        EH_btn_GoEventWeekUI();
        break;
      case CGlobalUI.e_EventTab.worldcup:
        EH_btn_GoEventWorldCupUI();
        break;

      case CGlobalUI.e_EventTab.skin:
        EH_btn_GoEventSkinUI();
        break;

      case CGlobalUI.e_EventTab.quest:
        EH_btn_GoEventQuestUI();
        break;

      case CGlobalUI.e_EventTab.dice:
        EH_btn_GoEventDiceUI();
        break;
			//valentine
			case CGlobalUI.e_EventTab.valentine:
				EH_btn_GoEventValentineUI();
				break;

      case CGlobalUI.e_EventTab.normal:
        EH_btn_GoEventNormalUI();
        break;

      case CGlobalUI.e_EventTab.comebackgrowup:
        EH_btn_GoEventComebackGrowupUI();
        break;

      case CGlobalUI.e_EventTab.newbiegrowup:
        EH_btn_GoEventNewbieGrowupUI();
        break;

      case CGlobalUI.e_EventTab.xiaopiece:
        EH_btn_GoEventXiaoUI();
        break;

      case CGlobalUI.e_EventTab.dubhepiece:
        EH_btn_GoEventDubheUI();
        break;

      case CGlobalUI.e_EventTab.buy_double:
        EH_btn_GoEventBuyDoubleUI();
        break;
      case CGlobalUI.e_EventTab.halloween:
        EH_btn_GoEventHalloweenUI();
        break;
      case CGlobalUI.e_EventTab.loginseven:
        EH_btn_GoEventLoginSevenUI();
        break;
    }
  }


	/// <summary>
	/// A non-null data argument increments iGameLoadingCount before the daily check screen opens. A
	/// call with null only opens the screen.
	/// </summary>
	protected void EH_btn_GoDailyCheck(object data)
	{
		if (data != null)
		{
			CSingleton<CGlobalUI>.Instance.iGameLoadingCount++;
		}

		AddChildUI(CChildUI.EChildID.dailyCheck);
	}

  public void EH_btn_GoEventLinkUI()
  {
    AddChildUI(CChildUI.EChildID.eventLink);
  }

  /// <summary>
  /// Each event handler passes its own ID to RemoveAllEvent before adding that screen. Every switch
  /// between event tabs goes through the same clear-then-add order.
  /// </summary>
  public void EH_btn_GoEventItemUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventItem); 
    AddChildUI(CChildUI.EChildID.eventItem);
  }

  public void EH_btn_GoEventAccidentUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventAccident);
    AddChildUI(CChildUI.EChildID.eventAccident);
  }

  protected void EH_btn_GoEventXiaoUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventXiaoPiece); 
    AddChildUI(CChildUI.EChildID.eventXiaoPiece);
  }

  protected void EH_btn_GoEventDubheUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventDubhePiece); 
    AddChildUI(CChildUI.EChildID.eventDubhePiece);
  }

  protected void EH_btn_GoEventBuyDoubleUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventBuyDouble);
    AddChildUI(CChildUI.EChildID.eventBuyDouble);
  }

  protected void EH_btn_GoEventHalloweenUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventHalloween);
    AddChildUI(CChildUI.EChildID.eventHalloween);
  }

  protected void EH_btn_GoEventLoginSevenUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventLoginSeven); 
    AddChildUI(CChildUI.EChildID.eventLoginSeven);
  }

  public void EH_btn_GoEventNewbieGrowupUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventNewbieGrowup); 
    AddChildUI(CChildUI.EChildID.eventNewbieGrowup);
  }

  public void EH_btn_GoEventComebackGrowupUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventComebackGrowup);
    AddChildUI(CChildUI.EChildID.eventComebackGrowup);
  }

  public void EH_btn_GoEventComebackUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventComeback);

    AddChildUI(CChildUI.EChildID.eventComeback);
  }

  public void EH_btn_GoEventNewbieUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventNewbie);

    AddChildUI(CChildUI.EChildID.eventNewbie);
  }

  public void EH_btn_GoEventNormalUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventNormal);

    AddChildUI(CChildUI.EChildID.eventNormal);
  }

  public void EH_btn_GoEventBuyUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventBuy);

    AddChildUI(CChildUI.EChildID.eventBuy);
  }

  public void EH_btn_GoEventWeekUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventWeek);

    AddChildUI(CChildUI.EChildID.eventWeek);
  }

  public void EH_btn_GoEventWorldCupUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventWorldCup);
    AddChildUI(CChildUI.EChildID.eventWorldCup);
  }

  public void EH_btn_GoEventSkinUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventSkin);
    AddChildUI(CChildUI.EChildID.eventSkin);
  }

  public void EH_btn_GoEventQuestUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventQuest);

    AddChildUI(CChildUI.EChildID.eventQuest);
  }

  public void EH_btn_GoEventDiceUI()
  {
    RemoveAllEvent(CChildUI.EChildID.eventDice);
    AddChildUI(CChildUI.EChildID.eventDice);
  }

	//valentine
	public void EH_btn_GoEventValentineUI()
	{
		RemoveAllEvent(CChildUI.EChildID.eventValentine);
		AddChildUI(CChildUI.EChildID.eventValentine);
	}

  /// <summary>
  /// Opens the screen for the stored eCollectionTab; any other tab value opens nothing. The emblem
  /// and artifact handlers pass their own ID to RemoveAllCollection before adding it.
  /// </summary>
  public void EH_btn_GoCollection()
  {
    switch (CSingleton<CGlobalUI>.Instance.eCollectionTab)
    {
      case CGlobalUI.e_CollectionTab.emblem:
        EH_btn_GoCollectionEmblem();
        break;

      case CGlobalUI.e_CollectionTab.artifact:
        EH_btn_GoCollectionArtifact();
        break;
    }
  }

  public void EH_btn_GoCollectionEmblem()
  {
    RemoveAllCollection(CChildUI.EChildID.collectionEmblem);
    AddChildUI(CChildUI.EChildID.collectionEmblem);
  }

  public void EH_btn_GoCollectionArtifact()
  {
    RemoveAllCollection(CChildUI.EChildID.collectionArtifact);
    AddChildUI(CChildUI.EChildID.collectionArtifact);
  }

  protected void EH_btn_GoSelectLanguage()
  {
    AddChildUI(CChildUI.EChildID.selectLanguage);
  }

  protected void EH_btn_GoSelectNation()
  {
    AddChildUI(CChildUI.EChildID.selectNation);
  }

  protected void EH_btn_GoAzit()
  {
    AddChildUI(CChildUI.EChildID.azit);
  }

  protected void EH_btn_GoTeamInfo()
  {
    AddChildUI(CChildUI.EChildID.teamInfo);
  }

	public void EH_btn_GoReturn()
	{
		AddChildUI(CChildUI.EChildID.goReturn);
	}

  protected void EH_btn_GoFormation()
  {
    AddChildUI(CChildUI.EChildID.formation);
  }

  /// <summary>
  /// The popup is removed by its instance name, which carries the "(Clone)" suffix Unity gives to
  /// copies made with Instantiate.
  /// </summary>
  protected void EH_btn_popup_set_formationok()
  {
    RemovePopupUI("popup_set_formation_ok(Clone)", true);

    AddChildUI(CChildUI.EChildID.formation);
  }

  protected void EH_btn_GoMail()
  {
    AddChildUI(CChildUI.EChildID.mail);
  }

	protected void EH_btn_goTeamBuff()
	{
		AddChildUI(CChildUI.EChildID.teamBuff);
	}

	/// <summary>
	/// Delegates to EH_btn_GoBuyCash and opens no screen of its own.
	/// </summary>
	protected void EH_btn_GoFirstBuyEvent()
	{
		EH_btn_GoBuyCash();
	}

	/// <summary>
	/// Routes a special-event button by eEvent. Life events open the point purchase screen, gold
	/// events open the gold purchase screen, and ruby or cash-item events open cash purchase. Shop
	/// sale opens the cash shop only for sub type 2. Map events set m_btMapDisplay to 1 for normal
	/// or 2 for hard. With no data stored for the button, it returns at once.
	/// </summary>
	protected void EH_btn_GoEventPage(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
			return;

		stSpecialEventGroup pData = (stSpecialEventGroup)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		if (pData.eEvent == e_EventSpecial.buylifecount || pData.eEvent == e_EventSpecial.adlifeplus)
		{
			EH_btn_GoBuyPoint();
		}
		else if (pData.eEvent == e_EventSpecial.buygoldcount || pData.eEvent == e_EventSpecial.adgoldplus)
		{
			EH_btn_GoBuyGold();
		}
		else if (pData.eEvent == e_EventSpecial.shopsale)
		{
			switch (pData.btSubType)
			{
				case 1: 
					break;

				case 2: 
					EH_btn_GoShopCash();
					break;

				case 3: 
					break;

				case 4: 
					break;

				case 5: 
					break;
			}
		}
		else if (pData.eEvent == e_EventSpecial.mappluscount)
		{
			// Sub types 0 and 1 select the normal map display, 2 asks for the hard map, and any
			// higher sub type changes nothing.
			if (pData.btSubType == 0 || pData.btSubType == 1)
			{
				CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 1;
			}
			else if (pData.btSubType == 2)
			{
				// The map control is fetched with the CI_START_INIT id. The hard display value 2
				// is set only when CheckOpenHardMap returns true. Otherwise text 20001595 is shown
				// and m_btMapDisplay keeps its previous value.
				CMapControl pMapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
				if (pMapCtrl.CheckOpenHardMap() == true)
				{
					CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 2;
				}
				else
				{
					CSystemMessageControl pSysMsgCtrl = (CSystemMessageControl)CSingleton<CClient>.Instance.
						Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

					CLanguageControl pLangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

					pSysMsgCtrl.Add(E_SYS_MESSAGE.centerItem, 2f,
						pLangCtrl.GetText(20001595), 0f);
				}
			}
		}
		else if (pData.eEvent == e_EventSpecial.adrubyplus || pData.eEvent == e_EventSpecial.buycashitem ||
				pData.eEvent == e_EventSpecial.buyrubyevent)
		{
			EH_btn_GoBuyCash();
		}
		else if (pData.eEvent == e_EventSpecial.mapnormalreward)
		{
			CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 1;
		}
		else if (pData.eEvent == e_EventSpecial.maphardreward)
		{
			// Same hard-map rule as the mappluscount branch: value 2 only if the hard map is open,
			// otherwise text 20001595 and no change.
			CMapControl pMapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			if (pMapCtrl.CheckOpenHardMap() == true)
			{
				CSingleton<CGlobalUI>.Instance.m_btMapDisplay = 2;
			}
			else
			{
				CSystemMessageControl pSysMsgCtrl = (CSystemMessageControl)CSingleton<CClient>.Instance.
					Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

				CLanguageControl pLangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

				pSysMsgCtrl.Add(E_SYS_MESSAGE.centerItem, 2f,
					pLangCtrl.GetText(20001595), 0f);
			}
		}
	}
}
