/*
 * Renders one match row of a World Cup prediction event. It finds the event by data.iGroup, then
 * the user's saved shop tab whose btSlot equals the match's iIndex. That tab holds the user's
 * predicted scores in iItemIndex and iItemCount, and a state code in iPrice. If either the event
 * or the tab is missing, nothing on the row is touched. The row then sets the match title from
 * strOrder, both flags and the predicted score. A switch on btProgress picks the layout: upcoming,
 * open for prediction with a countdown, or settled with a reward button. Clicks on the select
 * button go to CChildEventWorldCupUI with both the match data and the shop tab attached.
 */
using System;
using System.Collections.Generic;

public class CReuseCellUIEventWorldCupElement : UIReuseScrollViewCell
{
  public override void UpdateData()
  {
    this.UpdateData((IReuseCellData) this.m_CellData);
  }

  public override void UpdateData(IReuseCellData CellData)
  {
    // flag is never reassigned, so it always holds true in the outcome checks below.
    bool flag = true;
    CReuseCellData creuseCellData = CellData as CReuseCellData;
    if (creuseCellData == null)
      return;
    this.m_CellData = creuseCellData;
    cEvent.cWorldCupItem data = (cEvent.cWorldCupItem) creuseCellData.data;
    CItemControl itemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
    cEvent worldCupEvent = itemControl.GetEvent(data.iGroup);
    if (worldCupEvent == null)
      return;
    CLanguageControl langControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
    CUI pUi = langControl.pUI;
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    List<cShopTab> cShopTabList = (List<cShopTab>) null;
    // Saved tabs are grouped by the event's iItemIndex; without an entry the list stays null and
    // the row is left unchanged.
    if (pUserInfo.pShopSaveInfo.dicShopTab.ContainsKey(worldCupEvent.iItemIndex))
      cShopTabList = pUserInfo.pShopSaveInfo.dicShopTab[worldCupEvent.iItemIndex];
    cShopTab shopTab = (cShopTab) null;
    if (cShopTabList != null)
    {
      for (int index = 0; index < cShopTabList.Count; ++index)
      {
        cShopTab tab = cShopTabList[index];
        // Null entries are skipped, and the first tab whose slot matches the match index wins.
        if (tab != null && (int) data.iIndex == (int) tab.btSlot)
        {
          shopTab = tab;
          break;
        }
      }
    }
    if (shopTab == null)
      return;
    // "100" and "99" map to fixed text ids. The later checks use Contains, so a string such as
    // "8-1" also contains "-" and is handled by the "8-" branch because that test runs first. A
    // strOrder that matches none of the tests leaves the label with the text a reused cell last
    // showed.
    if (data.strOrder == "100")
      pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_match", (object) this.GetIndex()), 32100352);
    else if (data.strOrder == "99")
      pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_match", (object) this.GetIndex()), 32100351);
    else if (data.strOrder.Contains("8-"))
    {
      // For example "8-3" splits into "8" and "3". A template without [value2] receives only the
      // second part in [value1]; otherwise the parts fill [value1] and [value2] in order.
      string[] strArray = data.strOrder.Split('-');
      if (!langControl.GetText(32100355).Contains("[value2]"))
        pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_match", (object) this.GetIndex()), langControl.GetText(32100355).Replace("[value1]", strArray[1]));
      else
        pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_match", (object) this.GetIndex()), langControl.GetText(32100355).Replace("[value1]", strArray[0]).Replace("[value2]", strArray[1]));
    }
    else if (data.strOrder.Contains("4-"))
    {
      string[] strArray = data.strOrder.Split('-');
      if (!langControl.GetText(32100356).Contains("[value2]"))
        pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_match", (object) this.GetIndex()), langControl.GetText(32100356).Replace("[value1]", strArray[1]));
      else
        pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_match", (object) this.GetIndex()), langControl.GetText(32100356).Replace("[value1]", strArray[0]).Replace("[value2]", strArray[1]));
    }
    else if (data.strOrder.Contains("-"))
    {
      string[] strArray = data.strOrder.Split('-');
      // Any other dashed code, e.g. "2-5", fills both placeholders of the generic template.
      pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_match", (object) this.GetIndex()), langControl.GetText(32100350).Replace("[value1]", strArray[0]).Replace("[value2]", strArray[1]));
    }
    // Flag sprites are named "flag_" followed by the country code, e.g. "flag_" + strCountry1.
    pUi.EditUISprite(pUi.SbString((object) "image_worldcup_nation_0", (object) this.GetIndex()), pUi.SbString((object) "flag_", (object) data.strCountry1));
    pUi.EditUISprite(pUi.SbString((object) "image_worldcup_nation_1", (object) this.GetIndex()), pUi.SbString((object) "flag_", (object) data.strCountry2));
    // With iPrice 0 no prediction is shown and both scores read "?"; any other value shows the
    // stored scores.
    if ((int) shopTab.iPrice == 0)
    {
      pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_score_0", (object) this.GetIndex()), "?");
      pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_score_1", (object) this.GetIndex()), "?");
    }
    else
    {
      pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_score_0", (object) this.GetIndex()), shopTab.iItemIndex.ToString());
      pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_score_1", (object) this.GetIndex()), shopTab.iItemCount.ToString());
    }
    // btProgress values other than 0, 1 and 2 change no visibility or text on the row.
    switch ((int) data.btProgress)
    {
      // Upcoming match: the select button is hidden and the result area shows "Coming Soon".
      case 0:
        pUi.ActiveUI(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "image_worldcup_set", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "worldcup_result_set", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "image_back_result", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_question", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), true);
        pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), "Coming Soon");
        pUi.ActiveUI(pUi.SbString((object) "image_worldcup_back_base", (object) this.GetIndex()), false);
        break;
      case 1:
        pUi.ActiveUI(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "Background_join_worldcup", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "Background_edit_worldcup", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "image_worldcup_set", (object) this.GetIndex()), true);
        System.DateTime realServerTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        // A non-negative timeLeft means the deadline at dtDate, measured against server time, has
        // not passed; that one test drives the button, timer and info visibility below.
        TimeSpan timeLeft = data.dtDate - realServerTime;
        pUi.SetUIButtonEnabled(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), timeLeft.TotalSeconds >= 0.0);
        pUi.EditButtonLinkScript(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), (object) CSingletonMono<CChildEventWorldCupUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pUi.EditButtonLinkFunction(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), "EH_btn_Join", UIButtonMessage.Trigger.OnClick);
        pUi.SetUIData(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), (object) data, UIButtonMessage.Trigger.OnClick);
        pUi.SetUIData2(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), (object) shopTab, UIButtonMessage.Trigger.OnClick);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_time", (object) this.GetIndex()), timeLeft.TotalSeconds >= 0.0);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_timer", (object) this.GetIndex()), timeLeft.TotalSeconds >= 0.0);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), timeLeft.TotalSeconds < 0.0);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_tail", (object) this.GetIndex()), timeLeft.TotalSeconds < 0.0 && (int) shopTab.iPrice == 1);
        // Once the deadline has passed, iPrice 1 shows the animated tail and iPrice 0 shows the
        // result set.
        pUi.ActiveUI(pUi.SbString((object) "worldcup_result_set", (object) this.GetIndex()), timeLeft.TotalSeconds < 0.0 && (int) shopTab.iPrice == 0);
        pUi.ActiveUI(pUi.SbString((object) "image_worldcup_back_base", (object) this.GetIndex()), (int) shopTab.iPrice >= 1);
        // The new mark is only toggled when its parent is active. It shows while time remains and
        // no prediction is stored.
        if (pUi.GetParentActiveUI(pUi.SbString((object) "new_mark_reward", (object) this.GetIndex())))
          pUi.ActiveUI(pUi.SbString((object) "new_mark_reward", (object) this.GetIndex()), timeLeft.TotalSeconds >= 0.0 && (int) shopTab.iPrice == 0);
        // Each time part is padded to two digits, and leading zero units are dropped. For example,
        // 1 day 2 h 3 m 4 s gives "1d 02:03:04", and 0 days 0 h 5 m 7 s gives "05:07"; Hours,
        // Minutes and Seconds are the components, not totals.
        if (timeLeft.TotalSeconds >= 0.0)
        {
          string strHours = timeLeft.Hours.ToString();
          if (strHours.Length == 1)
            strHours = "0" + strHours;
          string strMinutes = timeLeft.Minutes.ToString();
          if (strMinutes.Length == 1)
            strMinutes = "0" + strMinutes;
          string strSeconds = timeLeft.Seconds.ToString();
          if (strSeconds.Length == 1)
            strSeconds = "0" + strSeconds;
          if (timeLeft.Days != 0)
            pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_timer", (object) this.GetIndex()), pUi.SbString((object) timeLeft.Days, (object) "d ", (object) strHours, (object) ":", (object) strMinutes, (object) ":", (object) strSeconds));
          else if (timeLeft.Hours != 0)
            pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_timer", (object) this.GetIndex()), pUi.SbString(strHours, (object) ":", strMinutes, (object) ":", strSeconds));
          else
            pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_timer", (object) this.GetIndex()), pUi.SbString(strMinutes, (object) ":", strSeconds));
          if ((int) shopTab.iPrice == 0)
            pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 32100342);
          else
            pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 32100343);
          // While the countdown runs, the label text depends only on whether a prediction exists.
          break;
        }
        // If the deadline passed with no prediction stored, the row shows "Fail!".
        if ((int) shopTab.iPrice == 0)
        {
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), 32100337);
          pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 32100344);
          pUi.ActiveUI(pUi.SbString((object) "image_back_result", (object) this.GetIndex()), true);
          pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_question", (object) this.GetIndex()), false);
          pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), true);
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), "Fail!");
          break;
        }
        // If the deadline passed with a prediction stored, the row waits for a result.
        pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), 32100336);
        pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 32100341);
        string uiLabelText = pUi.GetUILabelText(pUi.SbString((object) "txt_worldcup_tail", (object) this.GetIndex()));
        string strTail;
        // Each redraw lengthens the current tail by one dot, from one dot up to four, then wraps
        // back to one. The longest pattern is tested first because "...." also contains "...",
        // "..", and ".". Text without a dot starts at ".".
        if (uiLabelText.Contains("...."))
          strTail = ".";
        else if (uiLabelText.Contains("..."))
          strTail = "....";
        else if (uiLabelText.Contains(".."))
          strTail = "...";
        else if (uiLabelText.Contains("."))
          strTail = "..";
        else
          strTail = ".";
        pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_tail", (object) this.GetIndex()), strTail);
        break;
      // Settled match: the actual scores btScore1 and btScore2 are compared with the stored
      // prediction.
      case 2:
        pUi.ActiveUI(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "Background_join_worldcup", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "Background_edit_worldcup", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "image_worldcup_set", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_time", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_timer", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), true);
        pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_tail", (object) this.GetIndex()), false);
        pUi.ActiveUI(pUi.SbString((object) "image_worldcup_back_base", (object) this.GetIndex()), (int) shopTab.iPrice >= 1);
        bool bExactScore = (int) data.btScore1 == (int) shopTab.iItemIndex && (int) data.btScore2 == (int) shopTab.iItemCount;
        // This is true when the predicted outcome matches the real one. If both sides show a
        // first-team win or both show a draw, the condition is false and the value is flag (true);
        // otherwise it is true only when both show a second-team win. For example, actual 2-1 with
        // prediction 3-0 gives true, and actual 1-1 with prediction 0-2 gives false.
        bool bCorrectResult = ((int) data.btScore1 <= (int) data.btScore2 || (int) shopTab.iItemIndex <= (int) shopTab.iItemCount) && ((int) data.btScore1 != (int) data.btScore2 || (int) shopTab.iItemIndex != (int) shopTab.iItemCount) ? (int) data.btScore1 < (int) data.btScore2 && (int) shopTab.iItemIndex < (int) shopTab.iItemCount : flag;
        // The reward button is clickable only in state 1 and only when the prediction was exact or
        // got the outcome right.
        pUi.SetUIButtonEnabled(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), (int) shopTab.iPrice == 1 && (bExactScore || bCorrectResult));
        pUi.EditButtonLinkScript(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), (object) CSingletonMono<CChildEventWorldCupUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pUi.EditButtonLinkFunction(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), "EH_btn_Reward", UIButtonMessage.Trigger.OnClick);
        pUi.SetUIData(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), (object) data, UIButtonMessage.Trigger.OnClick);
        pUi.SetUIData2(pUi.SbString((object) "Btt_select_worldcup", (object) this.GetIndex()), (object) shopTab, UIButtonMessage.Trigger.OnClick);
        // The result set shows with no prediction, with a wrong prediction in state 1, or in state
        // 2.
        pUi.ActiveUI(pUi.SbString((object) "worldcup_result_set", (object) this.GetIndex()), (int) shopTab.iPrice == 0 || (int) shopTab.iPrice == 1 && !bExactScore && !bCorrectResult || (int) shopTab.iPrice == 2);
        if (pUi.GetParentActiveUI(pUi.SbString((object) "new_mark_reward", (object) this.GetIndex())))
          pUi.ActiveUI(pUi.SbString((object) "new_mark_reward", (object) this.GetIndex()), (int) shopTab.iPrice == 1 && (bExactScore || bCorrectResult == flag));
        if ((int) shopTab.iPrice == 0)
        {
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), 32100337);
          pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 32100344);
          pUi.ActiveUI(pUi.SbString((object) "image_back_result", (object) this.GetIndex()), true);
          pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_question", (object) this.GetIndex()), false);
          pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), true);
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), "Fail!");
          break;
        }
        // An exact score takes priority over a correct outcome when picking the info text.
        if (bExactScore)
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), 32100339);
        else if (bCorrectResult)
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), 32100338);
        else
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_info", (object) this.GetIndex()), 32100340);
        if (bExactScore || bCorrectResult)
        {
          if ((int) shopTab.iPrice == 1)
            pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 20000503);
          else if ((int) shopTab.iPrice == 2)
            pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 32100346);
        }
        else
          pUi.EditUILabelText(pUi.SbString((object) "label_select_worldcup", (object) this.GetIndex()), 32100345);
        // A wrong prediction in state 1, and any prediction in state 2, show "Complete!" over the
        // result area.
        if ((int) shopTab.iPrice == 1 && !bExactScore && !bCorrectResult || (int) shopTab.iPrice == 2)
        {
          pUi.ActiveUI(pUi.SbString((object) "image_back_result", (object) this.GetIndex()), true);
          pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_question", (object) this.GetIndex()), false);
          pUi.ActiveUI(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), true);
          pUi.EditUILabelText(pUi.SbString((object) "txt_worldcup_result", (object) this.GetIndex()), "Complete!");
          break;
        }
        break;
    }
  }
}
