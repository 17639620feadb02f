/*
 * Fills one row of the friend recommendation list from a cFriend: emblem, name, rank and a
 * presence or days-offline line, as the friend list row does. It has no invite, response or remove
 * states. The search-ok button is wired to CChildFriendUI with the cFriend attached; the message
 * button is only tinted here.
 */
using System;
using UnityEngine;

public class CReuseCellUIFriendRecommendElement : UIReuseScrollViewCell
{
  public override void UpdateData(IReuseCellData CellData)
  {
    CReuseCellData creuseCellData = CellData as CReuseCellData;
    // Data of the wrong type, or a null cFriend, leaves the row unchanged.
    if (creuseCellData == null)
      return;
    this.m_CellData = creuseCellData;
    cFriend data = (cFriend) creuseCellData.data;
    if (data == null)
      return;
    CItemControl itemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
    CLanguageControl langControl = (CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
    CUI pUi = langControl.pUI;
    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    cEmblem emblem = itemControl.GetEmblem(data.iEmblem);
    if (emblem != null)
      pUi.EditUISprite(pUi.SbString((object) "friend_recommend_emblem", (object) this.GetIndex()), emblem.strIcon);
    // An empty nickname, or the literal text "null", falls back to "player" followed by lUserSeq.
    if (string.IsNullOrEmpty(data.strNick) || data.strNick == "null")
      pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_name", (object) this.GetIndex()), "player" + data.lUserSeq);
    else
      pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_name", (object) this.GetIndex()), data.strNick);
    pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_rank", (object) this.GetIndex()), pUi.SbString((object) data.sHunterRank, (object) "+"));
    // Connected users show their presence text and colour; presence values other than online,
    // offline and sleep leave the label unchanged.
    if (data.bConnectFlag)
    {
      switch (data.eShow)
      {
        case cFriend.e_Show.online:
          pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), 32100086);
          pUi.SetColor(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), CDefine.colorOnline);
          break;
        case cFriend.e_Show.offline:
          pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), 32100087);
          pUi.SetColor(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), CDefine.colorOffline);
          break;
        case cFriend.e_Show.sleep:
          pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), 32100088);
          pUi.SetColor(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), CDefine.colorSleep);
          break;
      }
    }
    else
    {
      // Whole days since dtDate, truncated, e.g. 2 days 5 h gives 2; under one day shows only the
      // offline text.
      TimeSpan timeSpan = CSingletonMono<CWebManager>.newInstance.GetRealServerTime() - data.dtDate;
      if (timeSpan.Days > 0)
        pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), pUi.SbString((object) langControl.GetText(32100087), (object) " ", (object) langControl.GetText(32100172).Replace("[value]", timeSpan.Days.ToString())));
      else
        pUi.EditUILabelText(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), 32100087);
      pUi.SetColor(pUi.SbString((object) "txt_friend_recommend_num", (object) this.GetIndex()), Color.white);
    }
    pUi.EditButtonLinkScript(pUi.SbString((object) "Btt_friend_recommend_search_ok", (object) this.GetIndex()), (object) CSingletonMono<CChildFriendUI>.Instance, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkFunction(pUi.SbString((object) "Btt_friend_recommend_search_ok", (object) this.GetIndex()), "EH_btn_friend_recommend_search_ok", UIButtonMessage.Trigger.OnClick);
    pUi.SetUIData(pUi.SbString((object) "Btt_friend_recommend_search_ok", (object) this.GetIndex()), (object) data, UIButtonMessage.Trigger.OnClick);
    // Full colour only when both the user and this entry are online and the entry is an
    // established friend; every other case is drawn grey.
    if (pUserInfo.eFriendShow == cFriend.e_Show.online && data.eType == cFriend.e_Type.friend && data.bConnectFlag && data.eShow == cFriend.e_Show.online)
      pUi.RevertOriginalColor(pUi.SbString((object) "Btt_friend_recommend_message", (object) this.GetIndex()), true);
    else
      pUi.SetColor(pUi.SbString((object) "Btt_friend_recommend_message", (object) this.GetIndex()), Color.gray, true);
  }
}
