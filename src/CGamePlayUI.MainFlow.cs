/*
 * Drives the gameplay UI's main-screen and battle flow. It has a throttled per-frame check that
 * raises one startup popup at a time, the handlers for those popups' buttons, the binding of
 * battle buttons to handlers, and the press and release handlers that turn input into unit
 * actions. UpdateMainFlow walks an ordered chain: attention notice, privacy consent, daily check,
 * then package ads. It stops at the first step that opens a popup or finds one still open, so
 * later popups wait until earlier ones are dismissed. SetJoystick must run before the battle
 * handlers fire, because it links buttons to handler methods and stores each slot number as button
 * data that the handlers read back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class CGamePlayUI : CUI
{
  /// <summary>
  /// Callback for the network check. An empty result or one containing TYPE_NONE is treated as
  /// offline and shows a localized OK popup. Otherwise it opens the platform screen chosen earlier
  /// in m_eGoogleMenu, either achievements or leaderboards.
  /// </summary>
  void onCheckNetworkStateMain(string strResult)
  {
    // Runs before either branch, so it applies to both offline and online results.
    EH_btn_popup_empty();
    if (string.IsNullOrEmpty(strResult) || strResult.Contains("TYPE_NONE"))
    {
      CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
      // The OK button is routed to RemovePopupUI on this object.
      CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.pUI.SbString(pLanguageControl.GetText(10006028), "[109]"), null, "RemovePopupUI", this);
    }
    else
    {
      switch (m_eGoogleMenu)
      {
        case e_GoogleMenu.achieve:
          // If the local social user is not signed in, nothing happens and the new-mark flag keeps
          // its value.
          if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated())
          {
            // Exceptions from the native call are only logged, so the new-mark clearing below
            // still runs.
            try
            {
              AndroidManager.Instance.SetGoogleApiClientShowAchievements();
            }
            catch (Exception e)
            {
              Debug.Log("Exception ShowAchievementsUI : " + e.Message);
            }
            // The account is saved only when the flag actually changes from true to false.
            if (CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve)
            {
              CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve = false;
              CSingleton<CFileControl>.Instance.SaveAccount();
            }
            // The flag is always false at this point, so this hides the new mark.
            ActiveUI("new_mark_Achievements", CSingleton<CGlobalUI>.Instance.bOnAlarmAchieve);
          }
          break;
        case e_GoogleMenu.leaderboard:
          // Same steps as the achievements case, using the leaderboard flag and mark.
          if (CSingleton<CClient>.Instance.IsSociallocalUserauthenticated())
          {
            try
            {
              AndroidManager.Instance.SetGoogleApiClientShowLeaderboards();
            }
            catch (Exception e)
            {
              Debug.Log("Exception ShowLeaderboardUI : " + e.Message);
            }
            if (CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard)
            {
              CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard = false;
              CSingleton<CFileControl>.Instance.SaveAccount();
            }
            ActiveUI("new_mark_Leaderboard", CSingleton<CGlobalUI>.Instance.bOnAlarmLeaderBoard);
          }
          break;
      }
    }
  }

  /// <summary>
  /// Per-frame gate for startup popups, and only on the rotation map. It returns early until the
  /// throttle time has passed, on any other map type, while the cloud-load flag is set, or while
  /// Tapjoy main content is ready. After that, each step either opens its popup and returns true,
  /// or is found still open by its clone name; either case ends this frame's pass.
  /// </summary>
  void UpdateMainFlow()
  {
    // Only the daily steps push m_fUpdateMainFlowTime forward, so the earlier steps are checked
    // every frame.
    if (Time.unscaledTime < m_fUpdateMainFlowTime)
    {
      return;
    }
    CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
    if (pMapManager.sMapInfo.eType != stMapInfo.e_Type.rotation)
    {
      return;
    }
    if (CSingletonMono<LoginManager>.newInstance.m_bCloudLoadOK)
    {
      return;
    }
    if (CSingletonMono<TapjoyManager>.newInstance.ReadyMainContent())
    {
      return;
    }
    // The attention step comes first, so its popup always goes before the privacy panel.
    bool bResult = ShowAttentionPanel();
    if (bResult)
    {
      return;
    }
    if (GetUI("popup_attention_Panel(Clone)") != null)
    {
      return;
    }
    bResult = ShowPrivacyPanel();
    if (bResult)
    {
      return;
    }
    if (GetUI("popup_privacy_Panel(Clone)") != null)
    {
      return;
    }
    // A 0.1 s pause follows the daily steps; for example, at unscaled time 12.0 the next pass runs
    // at 12.1 or later.
    bResult = CheckDailyPopup();
    if (bResult)
    {
      m_fUpdateMainFlowTime = Time.unscaledTime + 0.1f;
      return;
    }
    if (GetUI("popup_daily_panel(Clone)_daily") != null)
    {
      m_fUpdateMainFlowTime = Time.unscaledTime + 0.1f;
      return;
    }
    // The total-event popup is only checked here, never opened; package ads wait while it is up.
    if (GetUI("popup_total_event_Panel(Clone)_total") != null)
    {
      m_fUpdateMainFlowTime = Time.unscaledTime + 0.1f;
      return;
    }
    // Reached only when no startup popup is open.
    CheckPackageAds();
  }

  /// <summary>
  /// Grants each alarm-type event that has a shop item and starts on today's server month and day.
  /// The shop item is mailed once, and the event's item index is recorded in dicShopTab so later
  /// calls skip it.
  /// </summary>
  void CheckDailyEventReward()
  {
    CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
    CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
    CUserInfo sUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
    Dictionary<int, cEvent> dicEvent = pItemControl.GetAllEvent();
    DateTime ServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
    int Month = ServerTime.Month;
    int Day = ServerTime.Day;
    long ServerHourTime = (long.Parse(ServerTime.ToString("yyyyMMddHHmmss").Substring(4, 4))) * 1000000;
    foreach (int key in dicEvent.Keys)
    {
      cEvent eventItem = dicEvent[key];
      if (eventItem.eType == cEvent.e_Type.alarm)
      {
        if (eventItem.iShopItem > 0)
        {
          // Defaults to server time, so an lStartTime that fails to parse counts as today.
          DateTime EventifoTime = ServerTime;
          try
          {
            EventifoTime = DateTime.ParseExact(eventItem.lStartTime.ToString(), "yyyyMMddHHmmss", null);
          }
          catch
          {
          }
          // Only month and day are compared, so a start time on the same month and day of any year
          // matches.
          if (EventifoTime.Month == ServerTime.Month && EventifoTime.Day == ServerTime.Day)
          {
            // dicShopTab serves as the received marker; the key is added right after mailing, so a
            // second pass on the same day finds it.
            if (!sUser.pShopSaveInfo.dicShopTab.ContainsKey(eventItem.iItemIndex))
            {
              // The date argument passed is server time plus ten days.
              sUser.SendMail(0L, string.Empty, 899999, eventItem.iShopItem, ServerTime.AddDays(10), eventItem.iNameCode, 0, true, eventItem.iItemIndex, 111);
              List<cShopTab> lstTab = new List<cShopTab>();
              cShopTab SaveTab = new cShopTab();
              SaveTab.iSection = eventItem.iItemIndex;
              SaveTab.iItemCount = 1;
              lstTab.Add(SaveTab);
              sUser.pShopSaveInfo.dicShopTab.Add(eventItem.iItemIndex, lstTab);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Returns true only when it shows the attention popup. It is skipped for good once the stored
  /// option bShowAttentionPanel is set, and for the rest of the session once
  /// bShowAttentionPanelToday is set.
  /// </summary>
  bool ShowAttentionPanel()
  {
    COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
    if (pOptionControl.bShowAttentionPanel)
    {
      return false;
    }
    if (CSingleton<CGlobalUI>.Instance.bShowAttentionPanelToday)
    {
      return false;
    }
    // Set before the popup is built, so later frames of UpdateMainFlow fall through to the
    // clone-name check instead of reopening it.
    CSingleton<CGlobalUI>.Instance.bShowAttentionPanelToday = true;
    if (GetUI("popup_attention_Panel(Clone)") == null)
    {
      // Unity names the instance with a "(Clone)" suffix, which is the name GetUI and
      // RemovePopupUI look up.
      GameObject gameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_attention_Panel"));
      AddDynamicUI(gameObject.transform, "Anchor");
      AddPopupUI(gameObject.name);
    }
    // The OK button is linked on every call, even when the panel already existed.
    EditButtonLinkScript("Btt_attention_ok", this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction("Btt_attention_ok", "EH_btn_Attention_OK", UIButtonMessage.Trigger.OnClick);
    return true;
  }

  /// <summary>
  /// Stores the checkbox as the don't-show-again option, saves the account, then closes the popup.
  /// With the popup closed, UpdateMainFlow can move on to the privacy step.
  /// </summary>
  void EH_btn_Attention_OK()
  {
    COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
    pOptionControl.bShowAttentionPanel = GetUICheckbox("attention_Checkbox");
    CSingleton<CFileControl>.Instance.SaveAccount();
    RemovePopupUI("popup_attention_Panel(Clone)");
  }

  /// <summary>
  /// Runs at most once per user, because the first-shown flag is set before the EU check. Non-EU
  /// users are never shown the panel from here, and EU users see it once.
  /// </summary>
  bool ShowPrivacyPanel()
  {
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    if (pUserInfo.bFirstShowPrivacyPanel)
    {
      return false;
    }
    pUserInfo.bFirstShowPrivacyPanel = true;
    COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
    if (pOptionControl.isEuropeanUnion() == false)
    {
      return false;
    }
    // Returning true stops UpdateMainFlow for this frame.
    EH_btn_Privacy_Panel();
    return true;
  }

  /// <summary>
  /// Also usable as a button handler. It builds the privacy popup if it is absent, rebinds its
  /// buttons, and pre-ticks the checkbox from the stored consent.
  /// </summary>
  void EH_btn_Privacy_Panel()
  {
    if (GetUI("popup_privacy_Panel(Clone)") == null)
    {
      GameObject gameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_privacy_Panel"));
      AddDynamicUI(gameObject.transform, "Anchor");
      AddPopupUI(gameObject.name);
    }
    EditButtonLinkScript("Btt_privacy_ok", this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction("Btt_privacy_ok", "EH_btn_Privacy_OK", UIButtonMessage.Trigger.OnClick);
    EditButtonLinkScript("Btt_privacy_link", this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction("Btt_privacy_link", "EH_btn_Privacy_Link", UIButtonMessage.Trigger.OnClick);
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    SetUICheckbox("privacy_Checkbox", pUserInfo.bShowPrivacyPanel);
  }

  /// <summary>
  /// Stores the checkbox as consent and closes the popup. It then passes the same choice to both ad
  /// SDKs: as the GDPR setting and as the consent string "TRUE" or "FALSE".
  /// </summary>
  void EH_btn_Privacy_OK()
  {
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    pUserInfo.bShowPrivacyPanel = GetUICheckbox("privacy_Checkbox");
    CSingleton<CFileControl>.Instance.SaveFile();
    RemovePopupUI("popup_privacy_Panel(Clone)");
    CSingletonMono<TapjoyManager>.newInstance.ConfigureGDPR(pUserInfo.bShowPrivacyPanel);
    if (pUserInfo.bShowPrivacyPanel)
    {
      AppLovin.SetHasUserConsent("TRUE");
    }
    else
    {
      AppLovin.SetHasUserConsent("FALSE");
    }
  }

  /// <summary>
  /// Opens the terms page in the external browser.
  /// </summary>
  void EH_btn_Privacy_Link()
  {
    Application.OpenURL("http://cdn.example/terms/Introduction_EN.htm");
  }

  /// <summary>
  /// Checks at most once per 60 s of unscaled time. If today's server date key is greater than both
  /// the user's stored iDateKey and the last key shown this session, it opens the daily check
  /// screen and returns true.
  /// </summary>
  bool CheckDailyPopup()
  {
    if (m_fDailyTime < Time.unscaledTime)
    {
      m_fDailyTime = Time.unscaledTime + 60.0f;
      DateTime ServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
      // A yyyyMMdd value compared as an int follows date order: a later day always gives a larger
      // number, even across a month or year boundary.
      int iDateKey = int.Parse(ServerTime.ToString("yyyyMMdd"));
      // m_lDateKey stops the screen from reopening on the same day while the user's stored
      // iDateKey has not yet been updated.
      if (CSingleton<CClient>.Instance.pUser.pUserInfo.iDateKey < iDateKey && m_lDateKey < iDateKey)
      {
        m_lDateKey = iDateKey;
        EH_btn_GoDailyCheck(null);
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Runs once per session, and only when RestPopupUI reports no remaining popup. It opens the
  /// package ads for the listed shop items in this order, then sets the flag so later calls return
  /// at once.
  /// </summary>
  void CheckPackageAds()
  {
    if (CSingleton<CGlobalUI>.Instance.bPackageAdsToday)
    {
      return;
    }
    if (RestPopupUI())
    {
      return;
    }
    EH_btn_GoPackageAdsUI(705);
    EH_btn_GoPackageAdsUI(771);
    EH_btn_GoPackageAdsUI(772);
    EH_btn_GoPackageAdsUI(773);
    EH_btn_GoPackageAdsUI(CSingleton<CGlobalUI>.Instance.SHOP_PACKAGE_ITEM_ULTRA_2);
    CSingleton<CGlobalUI>.Instance.bPackageAdsToday = true;
  }

  /////////////////////////////////////////

  public void SetJoystick(bool bInit)
  {
    // Binds the battle controls to this object's handlers and resets per-slot visuals. With bInit
    // it also rebuilds the stick prefab for the map type and sets HP labels to max HP instead of
    // current HP.
    cTeamInfo sTeam = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam((byte)0);
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
    ActiveUI("hp_bar", true);
    RevertOriginalPosition("aim_set");
    RevertOriginalPosition("Hit_wind_001_set");
    // Each branch removes the old clone before instantiating, so repeated init calls leave a
    // single stick set.
    if (bInit)
    {
      if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
      {
        RemoveDynamicUI("play_stick_set(Clone)");
        GameObject gameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/play_stick_set"));
        gameObject.SetActive(true);
        AddDynamicUI(gameObject.transform, "Anchor");
      }
      else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos || pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
      {
        RemoveDynamicUI("play_chaos_stick_set(Clone)");
        GameObject gameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/play_chaos_stick_set"));
        gameObject.SetActive(true);
        AddDynamicUI(gameObject.transform, "Anchor");
      }
      else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
      {
        RemoveDynamicUI("play_guild_raid_stick_set(Clone)");
        GameObject gameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/play_guild_raid_stick_set"));
        gameObject.SetActive(true);
        AddDynamicUI(gameObject.transform, "Anchor");
      }
      else
      {
        RemoveDynamicUI("play_dungeon_stick_set(Clone)");
        GameObject gameObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/play_dungeon_stick_set"));
        gameObject.SetActive(true);
        AddDynamicUI(gameObject.transform, "Anchor");
      }
    }
    EditButtonLinkScript("Joystick_attack0", this, UIButtonMessage.Trigger.OnPress);
    EditButtonLinkFunction("Joystick_attack0", "EH_btn_OnPress_Attack0", UIButtonMessage.Trigger.OnPress);
    EditButtonLinkScript("Joystick_attack0", this, UIButtonMessage.Trigger.OnRelease);
    EditButtonLinkFunction("Joystick_attack0", "EH_btn_OnRelease_Attack0", UIButtonMessage.Trigger.OnRelease);
    EditButtonLinkScript("btt_attack1_set", this, UIButtonMessage.Trigger.OnPress);
    EditButtonLinkFunction("btt_attack1_set", "EH_btn_OnPressAttack1", UIButtonMessage.Trigger.OnPress);
    // The loop runs up to maxSkillUI inclusive, so slots 0 to 5 are linked, or 0 to 10 on chaos
    // and time maps. The last slot is linked, but its visibility is left unchanged.
    byte maxSkillUI = 5;
    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos || pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
    {
      maxSkillUI = 10;
    }
    for (byte j = 0; j <= maxSkillUI; j++)
    {
      EditButtonLinkScript(SbString("btt_skill_set",j), this, UIButtonMessage.Trigger.OnPress);
      EditButtonLinkFunction(SbString("btt_skill_set",j), "EH_btn_OnPressSkill", UIButtonMessage.Trigger.OnPress);
      // The slot number stored as button data is what EH_btn_OnPressSkill and the level-up
      // handlers read back through GetUIData.
      SetUIData(SbString("btt_skill_set",j), (object)j, UIButtonMessage.Trigger.OnPress);
      if (j != maxSkillUI)
      {
        // Hides slots beyond the team size; for example, with 3 characters, slots 0 to 2 show and
        // slots 3 and 4 hide.
        ActiveUI(SbString("btt_skill_set",j), sTeam.CharacterCount() > j);
      }
      EditButtonLinkScript(SbString("btt_lvup_set",j), this, UIButtonMessage.Trigger.OnPress);
      EditButtonLinkFunction(SbString("btt_lvup_set",j), "EH_btn_OnPressLevelUp", UIButtonMessage.Trigger.OnPress);
      SetUIData(SbString("btt_lvup_set",j), (object)j, UIButtonMessage.Trigger.OnPress);
      EditButtonLinkScript(SbString("btt_lvup_set",j), this, UIButtonMessage.Trigger.OnRelease);
      EditButtonLinkFunction(SbString("btt_lvup_set",j), "EH_btn_OnReleaseLevelUp", UIButtonMessage.Trigger.OnRelease);
      SetUIData(SbString("btt_lvup_set",j), (object)j, UIButtonMessage.Trigger.OnRelease);
      if (j != maxSkillUI)
      {
        ActiveUI(SbString("btt_lvup_set",j), sTeam.CharacterCount() > j);
      }
    }
    EditButtonLinkScript("btt_auto", this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction("btt_auto", "EH_btn_ClickAutoFire0", UIButtonMessage.Trigger.OnClick);
    UIJoystick uiJoystick = (UIJoystick)GetUIJoystick("Joystick_move");
    if (uiJoystick != null)
    {
      COptionControl control = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
      // Free control re-centers the stick where it is pressed. Fixed control fades the ring to 0.2
      // alpha after 1 s. Any other mode gets no fade delay.
      uiJoystick.centerOnPress = (control.eControl == COptionControl.E_CONTROL.CONTROL_FREE);
      if (control.eControl == COptionControl.E_CONTROL.CONTROL_FIX)
      {
        SetAlpha("joystickRing", 0.2f);
        uiJoystick.fadeOutAlpha = 0.2f;
        uiJoystick.fadeOutDelay = 1f;
      }
      else
      {
        uiJoystick.fadeOutDelay = 0f;
      }
    }
    CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
    // The input auto-fire mode mirrors the game-mode flag, and btt_auto is shown only while that
    // flag is on.
    if (CSingleton<CClient>.Instance.pGameMode.bAutoFire)
    {
      CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.autoFire;
    }
    else
    {
      CSingleton<CInput>.Instance.eAutoFire = CInput.e_AutoFire.none;
    }
    ActiveUI("btt_auto", CSingleton<CClient>.Instance.pGameMode.bAutoFire);
    SetAutoFireButtonColor();
    CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
    CUnit pUnit = null;
    bool bFirstClickAction = false;
    // Only the first key of dicTeamCharacter gets ClickTeam, which makes that member the initial
    // selection.
    foreach (byte teamIndex in sTeam.dicTeamCharacter.Keys)
    {
      int iChatacter = sTeam.GetCharacterIndex(teamIndex);
      byte UISlot = sTeam.GetUISlot(teamIndex);
      if (!bFirstClickAction)
      {
        ClickTeam(teamIndex);
        bFirstClickAction = true;
      }
      stCharacterInfo sChatacter = pCharacterControl.GetCharacterInfo(iChatacter);
      pUnit = pUnitManager.GetUnit(sTeam.GetUnitIndex(teamIndex), false);
      // Slots whose unit exists get their effects reset and their HP label set. Icons use the
      // unit's skin icon when it is non-empty, otherwise the character icon.
      if (pUnit != null)
      {
        ActiveUI(SbString("select_toggle_set",UISlot), false);
        SetTweenerEnable(SbString("fx_touch_lvup_",UISlot), false, true);
        SetAlpha(SbString("fx_touch_lvup_",UISlot), 0.0f, true);
        SetTweenerEnable(SbString("ui_btt_Lvup_txt_effect",UISlot), false, false);
        SetAlpha(SbString("ui_btt_Lvup_txt_effect",UISlot), 0.0f, false);
        SetTweenerEnable(SbString("bust_touch",UISlot), false, true);
        SetAlpha(SbString("bust_touch",UISlot), 0.0f, true);
        if (bInit)
        {
          pUIManager.UpdateHPBarLabel(pUnit, pUnit.pUnitInfo.biMaxHP);
        }
        else
        {
          pUIManager.UpdateHPBarLabel(pUnit, pUnit.pUnitInfo.biHP);
        }
        if (string.IsNullOrEmpty(pUnit.sSkin.strIcon) == false)
        {
          EditUISprite(SbString("ui_btt_skill_icon",UISlot), pUnit.sSkin.strIcon);
          EditUISprite(SbString("ui_btt_icon_bar",UISlot), pUnit.sSkin.strIcon);
        }
        else
        {
          EditUISprite(SbString("ui_btt_skill_icon",UISlot), sChatacter.strIcon);
          EditUISprite(SbString("ui_btt_icon_bar",UISlot), sChatacter.strIcon);
        }
      }
      else
      {
        EditUISprite(SbString("ui_btt_skill_icon",UISlot), sChatacter.strIcon);
        EditUISprite(SbString("ui_btt_icon_bar",UISlot), sChatacter.strIcon);
      }
    }

    // The azit unit uses fixed UI slot 5, the same slot EH_btn_Azit_skill passes.
    pUnit = pUnitManager.GetUnit(stCharacterInfo.e_Character.azit);
    if (pUnit != null)
    {
      byte UISlot = 5;
      ActiveUI( SbString( "select_toggle_set", UISlot ), false );
      SetTweenerEnable( SbString( "fx_touch_lvup_", UISlot ), false, true );
      SetAlpha( SbString( "fx_touch_lvup_", UISlot ), 0.0f, true );
      SetTweenerEnable( SbString( "ui_btt_Lvup_txt_effect", UISlot ), false, false );
      SetAlpha( SbString( "ui_btt_Lvup_txt_effect", UISlot ), 0.0f, false );
      SetTweenerEnable( SbString( "bust_touch", UISlot ), false, true );
      SetAlpha( SbString( "bust_touch", UISlot ), 0.0f, true );
    }

    // Rotation maps bind the team level-up button; every other map binds the fury button instead.
    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
    {
      EditButtonLinkScript("Btt_levelup_all_set", this, UIButtonMessage.Trigger.OnPress);
      EditButtonLinkFunction("Btt_levelup_all_set", "EH_btn_OnPressTeam", UIButtonMessage.Trigger.OnPress);
      EditButtonLinkScript("Btt_levelup_all_set", this, UIButtonMessage.Trigger.OnRelease);
      EditButtonLinkFunction("Btt_levelup_all_set", "EH_btn_OnReleaseTeam", UIButtonMessage.Trigger.OnRelease);
    }
    else
    {
      EditButtonLinkScript("Btt_fury_all_set", this, UIButtonMessage.Trigger.OnPress);
      EditButtonLinkFunction("Btt_fury_all_set", "EH_btn_OnPressFury", UIButtonMessage.Trigger.OnPress);
    }
    // Friend summon is shown only on day_of_week and time maps, but its handler is linked on all
    // maps.
    if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week || pMapManager.sMapInfo.eType == stMapInfo.e_Type.time)
    {
      ActiveUI("Btt_friend_summon_set", true);
    }
    else
    {
      ActiveUI("Btt_friend_summon_set", false);
    }
    EditButtonLinkScript("Btt_friend_summon_set", this, UIButtonMessage.Trigger.OnClick);
    EditButtonLinkFunction("Btt_friend_summon_set", "EH_btn_GoFriendSummon", UIButtonMessage.Trigger.OnClick);
  }

  /// <summary>
  /// Coroutine that waits fDelay seconds, then clears the skills of every living user-type unit. It
  /// then opens the infinity or normal result screen according to the selected map, stops the BGM,
  /// and clears the battle target text.
  /// </summary>
  public IEnumerator GoResult(float fDelay)
  {
    yield return new WaitForSeconds(fDelay);
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    for (int i = 0; i < pUnitManager.lstUnit.Count; ++i)
    {
      CUnit pUnit = pUnitManager.lstUnit[i];
      if (pUnit == null)
      {
        continue;
      }
      if (pUnit.eUnitType != CUnit.e_UnitType.user)
      {
        continue;
      }
      if (pUnit.pUnitInfo.bDied)
      {
        continue;
      }
      pUnit.pPlayerInfo.ClearPlayerSKill(true, true, false, false);
    }
    // The map type here comes from the map control by selected map index, not from the map manager
    // used elsewhere in this class.
    CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
    stMapInfo sMapInfo = pMapControl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);
    if (sMapInfo.eType == stMapInfo.e_Type.infinity)
    {
      EH_btn_GoResultMuhan();
    }
    else
    {
      EH_btn_GoResult();
    }
    CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
    pSoundControl.StopLastBGM();
    CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
    StartCoroutine(pUIManager.ClearBattleTargetTextList(0.0f));
  }

  /// <summary>
  /// Returns null when no CGamePlay instance exists, so managers can only be reached while it is
  /// alive.
  /// </summary>
  public CManager Manager(CManager.EManagerID eManagerID)
  {
    if (CSingletonMono<CGamePlay>.Instance == null)
    {
      return null;
    }
    return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
  }

  //=========================================
  // Event Handlers
  //-----------------------------------------

  public void EH_btn_OnPress_Attack0()
  {
    // Gate used by the battle handlers: input is ignored unless the state is playing and no switch
    // to the result state is pending.
    if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
    {
      return;
    }
    if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
    {
      return;
    }
    // Presses on a hidden attack button are ignored.
    if (GetActiveUI("Joystick_attack0") == false)
    {
      return;
    }
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    CUnit pUnit = pUnitManager.GetUserUnit();
    OnPressAttack0(pUnit.iIndex);
  }

  /// <summary>
  /// Branches on the attack type. Melee dashes first in the other joypad modes and attacks only
  /// when DashStart returns false. Range and mage call AttackReady. In deerHunter_Press mode,
  /// m_bDeerPress_Button lets only the first press act until the release handler clears it; mage
  /// ignores that latch.
  /// </summary>
  public void OnPressAttack0(int iIndex)
  {
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    CUnit pUnit = pUnitManager.GetUnit(iIndex);
    if (pUnit == null)
    {
      return;
    }
    if (pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.melee)
    {
      if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press)
      {
        if (!m_bDeerPress_Button)
        {
          pUnit.Attack();
          m_bDeerPress_Button = true;
        }
      }
      else
      {
        if (!pUnit.DashStart(false))
        {
          pUnit.Attack();
        }
      }
    }
    else if (pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.range)
    {
      if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press)
      {
        if (!m_bDeerPress_Button)
        {
          pUnit.AttackReady();
          m_bDeerPress_Button = true;
        }
      }
      else
      {
        pUnit.AttackReady();
      }
    }
    else if (pUnit.sCharacterInfo.eAttackType == stCardInfo.e_AttackType.mage)
    {
      pUnit.AttackReady();
    }
  }

  /// <summary>
  /// Delayed overload for coroutines: it waits fDelay seconds, then runs the same press logic.
  /// </summary>
  IEnumerator OnPressAttack0(float fDelay, int iIndex)
  {
    yield return new WaitForSeconds(fDelay);
    OnPressAttack0(iIndex);
  }

  public void EH_btn_OnRelease_Attack0()
  {
    if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
    {
      return;
    }
    if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
    {
      return;
    }
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    // In normal joypad mode, release only clears the four reserved combo flags and returns without
    // calling AttackShoot.
    if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.normal && pUnitManager.GetUserUnit() != null)
    {
      pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo1 = false;
      pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo2 = false;
      pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo3 = false;
      pUnitManager.GetUserUnit().pPlayerInfo.bReserveCombo4 = false;
      return;
    }
    else if (CSingleton<CInput>.Instance.eJoypadType == CInput.e_JoypadType.deerHunter_Press)
    {
      // Clearing the latch here lets the next press in OnPressAttack0 act again.
      m_bDeerPress_Button = false;
    }
    // Every other mode ends the attack with AttackShoot.
    pUnitManager.GetUserUnit().AttackShoot();
  }

  public void EH_btn_OnPressAttack1()
  {
    if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
    {
      return;
    }
    if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
    {
      return;
    }
    if (GetActiveUI("btt_attack1_set") == false)
    {
      return;
    }
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    pUnitManager.GetUserUnit().Roll(false);
  }

  /// <summary>
  /// The slot comes from the button data set in SetJoystick. The unit is then looked up by that UI
  /// slot in team 0, replacing the index taken from the current user unit.
  /// </summary>
  public void EH_btn_OnPressSkill(object data)
  {
    if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
    {
      return;
    }
    if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
    {
      return;
    }
    if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
    {
      return;
    }
    byte UISlot = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
    if (GetActiveUI(SbString("btt_skill_set",UISlot)) == false)
    {
      return;
    }
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    CUnit pUnit = pUnitManager.GetUserUnit();
    int iUnitIndex = pUnit.iIndex;
    CUserInfo sUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
    cTeamInfo sTeam = sUser.GetTeam(0);
    iUnitIndex = sTeam.GetUnitIndexAtUISlot(UISlot);
    pUnit = pUnitManager.GetUnit(iUnitIndex);
    if (pUnit != null)
    {
      if (pUnit.pUnitInfo == null)
      {
        return;
      }
      if (pUnit.pUnitInfo.bDied)
      {
        return;
      }
      // Only the equipped skill whose invoke type is fury is used; units without one are ignored.
      CPlayerInfo.cEquipSkill sSkill = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
      if (sSkill != null)
      {
        // The touch effect plays only when the skill can activate and is not already active, but
        // OnPressSkill runs either way.
        if (pUnit.pPlayerInfo.IsPossibleActiveSkill(sSkill.btSlot) && pUnit.pPlayerInfo.GetHavePlayerSkill(sSkill.iIndex) == null)
        {
          SetTweenerEnable(SbString("bust_touch",UISlot), true);
        }
        OnPressSkill(data, sSkill.btSlot, iUnitIndex);
      }
    }
  }

  /// <summary>
  /// Release resets the slot's press timer to 0 only if the slot already has an entry; no new key
  /// is added.
  /// </summary>
  public void EH_btn_OnReleaseLevelUp(object data)
  {
    if (CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_PLAYING)
    {
      return;
    }
    if (CSingleton<CState>.Instance.NextEventState == CState.E_EVENT_STATES.ESTATE_RESULT)
    {
      return;
    }
    // Reads the OnPress data, which SetJoystick sets to the same slot as the OnRelease data.
    if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
    {
      return;
    }
    byte UISlot = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
    if (GetActiveUI(SbString("btt_lvup_set",UISlot)) == false)
    {
      return;
    }
    if (m_dicPressSkillTime.ContainsKey(UISlot) == true)
    {
      m_dicPressSkillTime[UISlot] = 0.0f;
    }
  }

  /// <summary>
  /// Routes an azit press to OnPressLevelUp with slot 5 and the "_azit" suffix; nothing happens
  /// when there is no azit unit.
  /// </summary>
  public void EH_btn_Azit_skill(object data)
  {
    string strEnd = "_azit";
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
    CUnit pUnit = pUnitManager.GetUnit(stCharacterInfo.e_Character.azit);
    if (pUnit == null)
    {
      return;
    }
    pUIManager.pGamePlayUI.OnPressLevelUp(data, 5, pUnit.iIndex, strEnd, 0);
  }

  /// <summary>
  /// Fires the fury skill of every living team member with one press, using the same per-unit check
  /// as EH_btn_OnPressSkill. It has no state gate and no button-visibility check.
  /// </summary>
  public void EH_btn_OnPressFury(object data)
  {
    CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
    CUserInfo sUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
    cTeamInfo sTeam = sUser.GetTeam(0);
    foreach (byte teamIndex in sTeam.dicTeamCharacter.Keys)
    {
      int iUnitIndex = sTeam.GetUnitIndex(teamIndex);
      byte UISlot = sTeam.GetUISlot(teamIndex);

      CUnit pUnit = pUnitManager.GetUnit(iUnitIndex);
      if (pUnit != null)
      {
        if (pUnit.pUnitInfo == null)
        {
          continue;
        }
        if (pUnit.pUnitInfo.bDied)
        {
          continue;
        }
        CPlayerInfo.cEquipSkill sSkill = pUnit.pPlayerInfo.GetEquipSkillInfoByInvokeType(stSkillInfo.e_InvokeType.fury);
        if (sSkill != null)
        {
          if (pUnit.pPlayerInfo.IsPossibleActiveSkill(sSkill.btSlot) && pUnit.pPlayerInfo.GetHavePlayerSkill(sSkill.iIndex) == null)
          {
            SetTweenerEnable(SbString("bust_touch",UISlot), true);
          }
          OnPressSkill(data, sSkill.btSlot, iUnitIndex);
        }
      }
    }
  }
}
