/*
 * Runs the World Cup score-prediction tab inside the shared total event panel, where InitScroll
 * fills a reusable grid with one cell per match. EH_btn_Join opens a score popup for a clicked
 * match and its saved shop tab, EH_btn_score nudges the two guessed scores, and EH_btn_score_ok
 * stores them and pays the entry reward on a first entry. EH_btn_Reward pays out a settled match.
 * UpdatePlayTime drives the popup's kickoff countdown at most once per second unless forced. The
 * shop tab is the saved state: iItemIndex and iItemCount hold the guessed scores, and iPrice goes
 * 0 (not entered), 1 (entered), 2 (rewarded).
 */
using System;
using System.Collections;
using ScottGarland;
using UnityEngine;

public class CChildEventWorldCupUI : CChildUI
{
    /// <summary>
    /// Set by the first Update, so CommonEventUI is run one more time, one frame after Start
    /// already ran it, and never again for this instance.
    /// </summary>
    bool m_bUpdate = false;
    /// <summary>
    /// Unscaled time at which UpdatePlayTime may next refresh; pushed one second ahead on each
    /// refresh, and unscaled so a changed timeScale does not slow or stop the countdown.
    /// </summary>
    float m_fUpdatePlayTime = 0f;

    void OnDestroy()
    {
    }
    
    void Awake()
    {
    }
    
    /// <summary>
    /// Reuses the total event panel if another tab already opened it, only retagging its child ID,
    /// and instantiates it otherwise; either way the event tab is switched to worldcup and saved to
    /// the account before the shared event UI is drawn and the grid is filled.
    /// </summary>
    void Start()
    {
        string strIndex = "_total";

        if (m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
        {
            var pObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(pObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(pObject.name, CChildUI.EChildID.eventWorldCup);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, CChildUI.EChildID.eventWorldCup);
        }
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.worldcup;
        CSingleton<CFileControl>.Instance.SaveAccount();

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);

        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null)
        {
            pGamePlayUI.UpdateEventItem(true);
        }

        // Filled through a coroutine with no delay; WaitForSeconds(0) still suspends once, so the
        // grid is built on a later frame than Start.
        StartCoroutine(InitScroll(0f));
    }

    /// <summary>
    /// Always reports the escape request as not handled by this child.
    /// </summary>
    public override bool Escape()
    {
        return false;
    }

    void Update()
    {
        // Runs before the one-shot guard so the countdown keeps being checked on every frame, not
        // only the first.
        UpdatePlayTime();

        if (m_bUpdate)
        {
            return;
        }
        m_bUpdate = true;

        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
    }

    /// <summary>
    /// Besides the throttled call from Update, bForce lets the join, confirm and reward handlers
    /// refresh at once without waiting for the one-second window.
    /// </summary>
    public void UpdatePlayTime(bool bForce = false)
    {
        if (m_fUpdatePlayTime < Time.unscaledTime || bForce == true)
        {
            m_fUpdatePlayTime = Time.unscaledTime + 1f;

            string strIndex = "_total";
            // The match grid is revalidated on every refresh, even when no score popup is open.
            string strUIGrid = m_CUI.SbString("select_worldcup_grid", strIndex);
            m_CUI.UIReuseGridAllValidate(strUIGrid);
            
            // The popup part runs only while a match is selected through EH_btn_Join;
            // EH_btn_score_ok clears both references.
            if (m_pWorldCupItem != null && m_pTargetShopTab != null)
            {
                strIndex = "_worldcup";
                if (m_CUI.GetUI("popup_worldcup_score_Panel(Clone)" + strIndex) != null)
                {
                    DateTime pNow = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();

                    // Positive while the match time lies ahead of server time; everything below
                    // keys off TotalSeconds >= 0, so the score buttons and countdown switch off at
                    // the kickoff instant and the info label takes over.
                    TimeSpan pTimeSpan = m_pWorldCupItem.dtDate - pNow;
                    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_select_worldcup", strIndex), pTimeSpan.TotalSeconds >= 0, false);
                    
                    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_select_down_0", strIndex), pTimeSpan.TotalSeconds >= 0, false);
                    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_select_up_0", strIndex), pTimeSpan.TotalSeconds >= 0, false);
                    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_select_down_1", strIndex), pTimeSpan.TotalSeconds >= 0, false);
                    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_select_up_1", strIndex), pTimeSpan.TotalSeconds >= 0, false);
                    
                    m_CUI.ActiveUI(m_CUI.SbString("txt_worldcup_time", strIndex), pTimeSpan.TotalSeconds >= 0, false);
                    m_CUI.ActiveUI(m_CUI.SbString("txt_worldcup_timer", strIndex), pTimeSpan.TotalSeconds >= 0, false);
                    m_CUI.ActiveUI(m_CUI.SbString("txt_worldcup_info", strIndex), pTimeSpan.TotalSeconds < 0, false);
                    if (pTimeSpan.TotalSeconds >= 0)
                    {
                        // Each part is zero-padded to two digits, e.g. 7 becomes "07"; days are
                        // not padded.
                        string strHours = pTimeSpan.Hours.ToString();
                        if (strHours.Length == 1)
                        {
                            strHours = "0" + strHours;
                        }
                        string strMinutes = pTimeSpan.Minutes.ToString();
                        if (strMinutes.Length == 1)
                        {
                            strMinutes = "0" + strMinutes;
                        }
                        string strSeconds = pTimeSpan.Seconds.ToString();
                        if (strSeconds.Length == 1)
                        {
                            strSeconds = "0" + strSeconds;
                        }

                        // The format widens with the span: 1 day 2 h 3 min 4 s shows "1d
                        // 02:03:04", 2 h 3 min 4 s shows "02:03:04", and 3 min 4 s shows "03:04".
                        if (pTimeSpan.Days != 0)
                        {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_timer", strIndex), m_CUI.SbString(pTimeSpan.Days, "d ", strHours, ":", strMinutes, ":", strSeconds));
                        }
                        else if (pTimeSpan.Hours != 0)
                        {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_timer", strIndex), m_CUI.SbString(strHours, ":", strMinutes, ":", strSeconds));
                        }
                        else
                        {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_timer", strIndex), m_CUI.SbString(strMinutes, ":", strSeconds));
                        }
                    }
                    else
                    {
                        // After kickoff the info text depends only on whether this match was
                        // entered (iPrice 0 means not entered).
                        if (m_pTargetShopTab.iPrice == 0)
                        {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_info", strIndex), 32100337);
                        }
                        else
                        {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_info", strIndex), 32100336);
                        }
                    }
                }
            }
        }

    }

    public void ResetDisplay()
    {
        StartCoroutine(InitScroll(0f));
    }
    
    /// <summary>
    /// Rebuilds the match grid from the world cup event; if the event is missing it closes the
    /// total panel, but only when world cup is the selected tab, so a panel showing another tab is
    /// left open.
    /// </summary>
    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        cEvent pEvent = pItemControl.GetEvent(cEvent.e_Type.worldcup);
        if (pEvent == null)
        {
            if (CSingleton<CGlobalUI>.Instance.eEventTab == CGlobalUI.e_EventTab.worldcup)
            {
                m_CUI.RemovePopupUI("popup_total_event_Panel(Clone)_total");
            }
            yield break;
        }
        
        string strIndex = "_total";
        string strUIGrid = m_CUI.SbString("select_worldcup_grid", strIndex);
        
        // Stops if the grid object is not present in the panel.
        if (m_CUI.GetUI(strUIGrid) == null)
        {
            yield break;
        }
        
        // Data is added for every match, but cell objects are registered only for the first
        // iCellCount indices the grid reports, each named by its index.
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        m_CUI.UIReuseGridClearItem(strUIGrid);
        for (int i = 0; i < pEvent.lstWorldCupItem.Count; i++)
        {
            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, pEvent.lstWorldCupItem[i], null, null));

            // The name check skips cells already registered by an earlier call, so ResetDisplay
            // does not register them a second time.
            if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("worldcup_element(Clone)", i)) == null)
            {
                var pObject = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
                m_CUI.AddDynamicUI(pObject, strUIGrid, i.ToString()); 
                pObject.SetIndex(i.ToString());
            }
        }

        // Restores the scroll x saved in CGlobalUI, clamped to between -(width*(count-3)) and 0:
        // with 100-wide cells and 5 matches, -350 becomes -200 and 20 becomes 0; y and z keep the
        // panel's last position.
        Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_worldcup_Panel", strIndex));

        float fWidth = m_CUI.UIReuseGridGetCellWidth(strUIGrid);
        v3LastPos.x = CSingleton<CGlobalUI>.Instance.fselect_worldcup_PanelX;
        if (v3LastPos.x > 0)
        {
            v3LastPos.x = 0;
        }
        else if (v3LastPos.x < (-(fWidth) * (pEvent.lstWorldCupItem.Count - 3)))
        {
            v3LastPos.x = (-(fWidth) * (pEvent.lstWorldCupItem.Count - 3));
        }

        m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("select_worldcup_Panel", strIndex), v3LastPos);
        // Pushes the rebuilt data into the cells after the position is set.
        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
    }
    
    /// <summary>
    /// The clicked button carries the match as data 1 and the player's shop tab for it as data 2;
    /// either missing aborts. The score popup is created only once, but its buttons are rewired on
    /// each open.
    /// </summary>
    void EH_btn_Join(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        var pCWorldCupItem = (cEvent.cWorldCupItem)(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
        var pCShopTab = (cShopTab)(m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
        if (pCWorldCupItem == null)
        {
            return;
        }
        
        if (pCShopTab == null)
        {
            return;
        }
        
        string strIndex = "_worldcup";
        if (m_CUI.GetUI("popup_worldcup_score_Panel(Clone)" + strIndex) == null)
        {
            var pObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_worldcup_score_Panel"));
            m_CUI.AddDynamicUI(pObject.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(pObject.name, CChildUI.EChildID.none);
        }

        // Close is routed to m_CUI's RemovePopupUI; every other button calls a handler on this
        // object.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_select_worldcup", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_select_worldcup", strIndex), "EH_btn_score_ok", UIButtonMessage.Trigger.OnClick);
        // Each arrow button gets the score label it changes as data 1 and its direction as data 2,
        // which EH_btn_score reads: LeftArrow lowers, RightArrow raises.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_select_down_0", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_select_down_0", strIndex), "EH_btn_score", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_select_down_0", strIndex), "txt_worldcup_score_0", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2(m_CUI.SbString("Btt_select_down_0", strIndex), KeyCode.LeftArrow, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_select_up_0", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_select_up_0", strIndex), "EH_btn_score", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_select_up_0", strIndex), "txt_worldcup_score_0", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2(m_CUI.SbString("Btt_select_up_0", strIndex), KeyCode.RightArrow, UIButtonMessage.Trigger.OnClick);        
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_select_down_1", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_select_down_1", strIndex), "EH_btn_score", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_select_down_1", strIndex), "txt_worldcup_score_1", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2(m_CUI.SbString("Btt_select_down_1", strIndex), KeyCode.LeftArrow, UIButtonMessage.Trigger.OnClick);        
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_select_up_1", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_select_up_1", strIndex), "EH_btn_score", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_select_up_1", strIndex), "txt_worldcup_score_1", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2(m_CUI.SbString("Btt_select_up_1", strIndex), KeyCode.RightArrow, UIButtonMessage.Trigger.OnClick);    


        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // strOrder picks the title: "100" and "99" have fixed texts, the "8-" and "4-" forms use
        // their own templates, and any other dashed value fills [value1] and [value2] from its two
        // halves; a value with no dash leaves the title as it was.
        if (pCWorldCupItem.strOrder == "100")
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_worldcup_score_name", strIndex), 32100352);
        }
        else if (pCWorldCupItem.strOrder == "99")
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_worldcup_score_name", strIndex), 32100351);
        }
        else if (pCWorldCupItem.strOrder.Contains("8-"))
        {
            // For "8-2" the parts are "8" and "2"; a template without [value2] gets only the
            // second part, in [value1].
            string[] strTemp = pCWorldCupItem.strOrder.Split('-');
            if (pLang.GetText(32100355).Contains("[value2]") == false)
            {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_worldcup_score_name", strIndex), pLang.GetText(32100355).Replace("[value1]", strTemp[1]));
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_worldcup_score_name", strIndex), pLang.GetText(32100355).Replace("[value1]", strTemp[0]).Replace("[value2]", strTemp[1]));
            }
        }
        else if (pCWorldCupItem.strOrder.Contains("4-"))
        {
            string[] strTemp = pCWorldCupItem.strOrder.Split('-');
            if (pLang.GetText(32100356).Contains("[value2]") == false)
            {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_worldcup_score_name", strIndex), pLang.GetText(32100356).Replace("[value1]", strTemp[1]));
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_worldcup_score_name", strIndex), pLang.GetText(32100356).Replace("[value1]", strTemp[0]).Replace("[value2]", strTemp[1]));
            }

        }
        else if (pCWorldCupItem.strOrder.Contains("-"))
        {
            string[] strTemp = pCWorldCupItem.strOrder.Split('-');
            m_CUI.EditUILabelText(m_CUI.SbString("txt_popup_worldcup_score_name", strIndex), pLang.GetText(32100350).Replace("[value1]", strTemp[0]).Replace("[value2]", strTemp[1]));
        }

        
        // Flag sprites are named flag_ followed by strCountry1 or strCountry2.
        m_CUI.EditUISprite(m_CUI.SbString("image_worldcup_nation_0", strIndex), m_CUI.SbString("flag_", pCWorldCupItem.strCountry1), null);
        m_CUI.EditUISprite(m_CUI.SbString("image_worldcup_nation_1", strIndex), m_CUI.SbString("flag_", pCWorldCupItem.strCountry2), null);
        
        
        // Seeds the pickers from the guess stored in the tab, which EH_btn_score_ok writes from
        // values kept in 0..99.
        m_btScore0 = (sbyte)pCShopTab.iItemIndex;
        m_btScore1 = (sbyte)pCShopTab.iItemCount;
        m_pWorldCupItem = pCWorldCupItem;
        m_pTargetShopTab = pCShopTab;
        // Both references are set before these calls since each returns early or skips the popup
        // without them; the forced refresh sets the button state and countdown at once.
        ResetScorePanel();
        UpdatePlayTime(true);
    }
    
    /// <summary>
    /// Guessed scores for the open popup, kept in 0..99 by EH_btn_score.
    /// </summary>
    sbyte m_btScore0 = 0;
    sbyte m_btScore1 = 0;
    /// <summary>
    /// Match and shop tab of the open popup; set by EH_btn_Join and cleared by EH_btn_score_ok.
    /// </summary>
    cEvent.cWorldCupItem m_pWorldCupItem = null;
    cShopTab m_pTargetShopTab = null;
    /// <summary>
    /// Writes both guesses to the popup; a tab never entered (iPrice 0) that still stands at 0:0
    /// shows "?" for both scores instead of 0.
    /// </summary>
    void ResetScorePanel()
    {
        if (m_pWorldCupItem == null)
        {
            return;
        }
        
        if (m_pTargetShopTab == null)
        {
            return;
        }

        string strIndex = "_worldcup";
        m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_score_0", strIndex), m_btScore0.ToString());
        m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_score_1", strIndex), m_btScore1.ToString());

        if (m_pTargetShopTab.iPrice == 0 && m_btScore0 == 0 && m_btScore1 == 0)
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_score_0", strIndex), "?");
            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_score_1", strIndex), "?");
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_score_0", strIndex), m_btScore0.ToString());
            m_CUI.EditUILabelText(m_CUI.SbString("txt_worldcup_score_1", strIndex), m_btScore1.ToString());
        }
    }

    /// <summary>
    /// Steps one guessed score by one in the direction stored on the button, then clamps: 0 lowered
    /// gives -1 and is set back to 0, 99 raised gives 100 and is set back to 99; sbyte reaches 127,
    /// so a single step cannot wrap.
    /// </summary>
    void EH_btn_score(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        var strValu1 = (string)(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
        var strValu2 = (KeyCode)(m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));

        if (strValu1 == "txt_worldcup_score_0")
        {
            if (strValu2 == KeyCode.LeftArrow)
            {
                m_btScore0--;
            }
            else if (strValu2 == KeyCode.RightArrow)
            {
                m_btScore0++;
            }
        }
        else if (strValu1 == "txt_worldcup_score_1")
        {
            if (strValu2 == KeyCode.LeftArrow)
            {
                m_btScore1--;
            }
            else if (strValu2 == KeyCode.RightArrow)
            {
                m_btScore1++;
            }
        }

        if (m_btScore0 < 0)
        {
            m_btScore0 = 0;
        }
        else if (m_btScore0 > 99)
        {
            m_btScore0 = 99;
        }
        
        if (m_btScore1 < 0)
        {
            m_btScore1 = 0;
        }
        else if (m_btScore1 > 99)
        {
            m_btScore1 = 99;
        }
        
        ResetScorePanel();
    }

    /// <summary>
    /// Needs a match opened by EH_btn_Join. A draw guess is refused with a message and nothing is
    /// stored, so draws cannot be entered here.
    /// </summary>
    void EH_btn_score_ok(object data)
    {
        if (m_pWorldCupItem == null)
        {
            return;
        }


        if (m_pTargetShopTab == null)
        {
            return;
        }
        
        if (m_btScore0 == m_btScore1)
        {
            CSystemMessageControl pSystemMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessage.Add(E_SYS_MESSAGE.centerItem, 2f, pLang.GetText(32100353));
            return;
        }

        // The guess is stored even when re-confirming an existing entry; only a first entry
        // (iPrice 0) pays anything below.
        m_pTargetShopTab.iItemIndex = m_btScore0;
        m_pTargetShopTab.iItemCount = m_btScore1;
        var pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_ui_button3");

        m_CUI.RemovePopupUI("popup_worldcup_score_Panel");
        
        if (m_pTargetShopTab.iPrice == 0)
        {
            // Marks the tab entered before mailing, so a later confirm for the same match pays no
            // entry reward again.
            m_pTargetShopTab.iPrice = 1;

            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            DateTime pNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            int iItemIndex1 = m_pWorldCupItem.iItemIndex1;
            int iItemCount1 = m_pWorldCupItem.iItemCount1;
            // Item 410001 is mailed as iItemCount1 separate single mails; any other item goes as
            // one mail with the full count. Both expire 10 days after server time.
            if (iItemIndex1 == 410001)
            {
                for (int i = 0; i < iItemCount1; i++)
                {
                    pUserInfo.SendMail(0, "", iItemIndex1, (BigInteger)(1), pNow.AddDays(10), 32100328, 0);
                }
            }
            else
            {
                pUserInfo.SendMail(0, "", iItemIndex1, (BigInteger)(iItemCount1), pNow.AddDays(10), 32100328, 0);
            }

            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSystemMessageControl pControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);

            pControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLangControl.GetText(32100328), "\n", pLangControl.GetText(20001628), "\n", pLangControl.GetText(20001629)));
            CSingleton<CFileControl>.Instance.SaveFile(false);
            
            // Clears any queued gacha display and shows the entry reward at once.
            m_CUI.ClearGachaInvoke();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0f, iItemIndex1, (BigInteger)iItemCount1));
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(32100347, null, "RemovePopupUI", pLangControl.pUI);

            // Counts entered tabs (iPrice non-zero) in the same shop section, this one included;
            // at three or more, and only if the player holds none of item 200902, one is added
            // directly and its display follows 1.5 s later. Two earlier entries plus this one make
            // three.
            if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(m_pTargetShopTab.iSection) == true)
            {
                var lstCShopTab = pUserInfo.pShopSaveInfo.dicShopTab[m_pTargetShopTab.iSection];
                if (lstCShopTab != null)
                {
                    int iCount = 0;
                    for (int i = 0; i < lstCShopTab.Count; i++)
                    {
                        if (lstCShopTab[i] == null || lstCShopTab[i].iPrice == 0)
                        {
                            continue;
                        }

                        iCount++;
                    }

                    if (iCount >= 3 && pUserInfo.GetItemCount(200902) == 0)
                    {
                        pUserInfo.AddItem(200902, (BigInteger)(1));
                        m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(1.5f, 200902, (BigInteger)(1), 0));
                    }
                    

                }
            }
        }
        

        // Refreshes while the references are still set, then clears them so later per-second ticks
        // skip the popup part.
        UpdatePlayTime(true);

        m_pWorldCupItem = null;
        m_pTargetShopTab = null;
    }

    /// <summary>
    /// Settles an entered match (iPrice 1) and moves it to 2 so it pays once; in any other state it
    /// only refreshes. The payout is iItemIndex2/iItemCount2, or iItemIndex3/iItemCount3 on an
    /// exact score.
    /// </summary>
    void EH_btn_Reward(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }

        var pCWorldCupItem = (cEvent.cWorldCupItem)(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
        var pCShopTab = (cShopTab)(m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick));
        if (pCWorldCupItem == null)
        {
            return;
        }
        
        if (pCShopTab == null)
        {
            return;
        }

        if(pCShopTab.iPrice == 1)
        {
            pCShopTab.iPrice = 2;

            // Jackpot needs both scores exact; a win needs the same result, home win, draw or away
            // win. Result 2:1 with guess 3:0 is a win but no jackpot; guess 2:1 is both.
            bool isJackpot = pCWorldCupItem.btScore1 == pCShopTab.iItemIndex && pCWorldCupItem.btScore2 == pCShopTab.iItemCount;
            bool isWin = (pCWorldCupItem.btScore1 > pCWorldCupItem.btScore2 && pCShopTab.iItemIndex > pCShopTab.iItemCount) || (pCWorldCupItem.btScore1 == pCWorldCupItem.btScore2 && pCShopTab.iItemIndex == pCShopTab.iItemCount) || (pCWorldCupItem.btScore1 < pCWorldCupItem.btScore2 && pCShopTab.iItemIndex < pCShopTab.iItemCount);

            
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            DateTime pNow = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            int iItemIndex = pCWorldCupItem.iItemIndex2;
            int iItemCount = pCWorldCupItem.iItemCount2;
            // Only the item choice depends on the jackpot; a wrong guess still gets the default
            // item, and the popups below appear only for a jackpot or a win.
            if (isJackpot == true)
            {
                iItemIndex = pCWorldCupItem.iItemIndex3;
                iItemCount = pCWorldCupItem.iItemCount3;
            }

            if (iItemIndex == 410001)
            {
                for (int i = 0; i < iItemCount; i++)
                {
                    pUserInfo.SendMail(0, "", iItemIndex, (BigInteger)(1), pNow.AddDays(10), 32100328, 0);
                }
            }
            else
            {
                pUserInfo.SendMail(0, "", iItemIndex, (BigInteger)(iItemCount), pNow.AddDays(10), 32100328, 0);
            }


            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSystemMessageControl pControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            pControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLangControl.GetText(32100328), "\n", pLangControl.GetText(20001628), "\n", pLangControl.GetText(20001629)));
            CSingleton<CFileControl>.Instance.SaveFile(false);
                        
            m_CUI.ClearGachaInvoke();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0f, iItemIndex, (BigInteger)iItemCount));

            if(isJackpot == true)
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(32100349, null, "RemovePopupUI", pLangControl.pUI);
            }
            else if(isWin == true)
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(32100348, null, "RemovePopupUI", pLangControl.pUI);
            }

            
        }
        
        UpdatePlayTime(true);
    }
}
