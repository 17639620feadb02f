/*
 * Fills one friend list row from a cFriend: emblem, name, rank, a status line, and the action
 * buttons. The status line comes from the entry type for invites and responses, from the presence
 * state for connected users, and from the days since dtDate otherwise. Which buttons show depends
 * on the remove mode read from the friend child UI. All buttons route to CChildFriendUI handlers
 * with the cFriend attached as data.
 */
using System;
using UnityEngine;

public class CReuseCellUIFriendElement : UIReuseScrollViewCell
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
    bool remove = false;
    // Without a friend child UI, remove mode stays false and the normal invite and response
    // buttons are used.
    CChildFriendUI child = (CChildFriendUI) pUi.GetChildUI(CChildUI.EChildID.friend);
    if ((UnityEngine.Object) child != (UnityEngine.Object) null)
      remove = child.GetRemoveMode();
    cEmblem emblem = itemControl.GetEmblem(data.iEmblem);
    // With an unknown emblem id the sprite keeps whatever the reused cell showed before.
    if (emblem != null)
      pUi.EditUISprite(pUi.SbString((object) "friend_emblem", (object) this.GetIndex()), emblem.strIcon);
    // An empty nickname, or the literal text "null", falls back to "player" followed by lUserSeq.
    if (string.IsNullOrEmpty(data.strNick) || data.strNick == "null")
      pUi.EditUILabelText(pUi.SbString((object) "txt_friend_name", (object) this.GetIndex()), "player" + data.lUserSeq);
    else
      pUi.EditUILabelText(pUi.SbString((object) "txt_friend_name", (object) this.GetIndex()), data.strNick);
    pUi.EditUILabelText(pUi.SbString((object) "txt_friend_rank", (object) this.GetIndex()), pUi.SbString((object) data.sHunterRank, (object) "+"));
    // Invite and response entries show their own text ids before presence is considered, so their
    // status line is always white.
    if (data.eType == cFriend.e_Type.invite)
    {
      pUi.EditUILabelText(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), 32100082);
      pUi.SetColor(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), Color.white);
    }
    else if (data.eType == cFriend.e_Type.response)
    {
      pUi.EditUILabelText(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), 32100083);
      pUi.SetColor(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), Color.white);
    }
    else if (data.bConnectFlag)
    {
      // Presence values other than online, offline and sleep leave the status label as it was.
      switch (data.eShow)
      {
        case cFriend.e_Show.online:
          pUi.EditUILabelText(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), 32100086);
          pUi.SetColor(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), CDefine.colorOnline);
          break;
        case cFriend.e_Show.offline:
          pUi.EditUILabelText(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), 32100087);
          pUi.SetColor(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), CDefine.colorOffline);
          break;
        case cFriend.e_Show.sleep:
          pUi.EditUILabelText(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), 32100088);
          pUi.SetColor(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), CDefine.colorSleep);
          break;
      }
    }
    else
    {
      // TimeSpan.Days truncates, so 1 day 23 h counts as 1. Under a full day only the plain
      // offline text is shown, without a day count.
      TimeSpan timeSpan = CSingletonMono<CWebManager>.newInstance.GetRealServerTime() - data.dtDate;
      if (timeSpan.Days > 0)
        pUi.EditUILabelText(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), pUi.SbString((object) langControl.GetText(32100087), (object) " ", (object) langControl.GetText(32100172).Replace("[value]", timeSpan.Days.ToString())));
      else
        pUi.EditUILabelText(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), 32100087);
      pUi.SetColor(pUi.SbString((object) "txt_friend_num", (object) this.GetIndex()), Color.white);
    }
    pUi.ActiveUI(pUi.SbString((object) "new_mark_friend_talk", (object) this.GetIndex()), data.iNewChat > 0);
    // In remove mode only the remove button can show, and only for established friends. Otherwise
    // the accept button shows for responses and the cancel button for invites and responses.
    pUi.ActiveUI(pUi.SbString((object) "Btt_friend_invite_ok", (object) this.GetIndex()), !remove && data.eType == cFriend.e_Type.response);
    pUi.ActiveUI(pUi.SbString((object) "Btt_friend_invite_cancel", (object) this.GetIndex()), !remove && (data.eType == cFriend.e_Type.invite || data.eType == cFriend.e_Type.response));
    pUi.ActiveUI(pUi.SbString((object) "Btt_friend_remove_ok", (object) this.GetIndex()), remove && data.eType == cFriend.e_Type.friend);
    pUi.EditButtonLinkScript(pUi.SbString((object) "Btt_friend_invite_ok", (object) this.GetIndex()), (object) CSingletonMono<CChildFriendUI>.Instance, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkFunction(pUi.SbString((object) "Btt_friend_invite_ok", (object) this.GetIndex()), "EH_btn_friend_invite_ok", UIButtonMessage.Trigger.OnClick);
    pUi.SetUIData(pUi.SbString((object) "Btt_friend_invite_ok", (object) this.GetIndex()), (object) data, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkScript(pUi.SbString((object) "Btt_friend_invite_cancel", (object) this.GetIndex()), (object) CSingletonMono<CChildFriendUI>.Instance, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkFunction(pUi.SbString((object) "Btt_friend_invite_cancel", (object) this.GetIndex()), "EH_btn_friend_invite_cancel", UIButtonMessage.Trigger.OnClick);
    pUi.SetUIData(pUi.SbString((object) "Btt_friend_invite_cancel", (object) this.GetIndex()), (object) data, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkScript(pUi.SbString((object) "Btt_friend_remove_ok", (object) this.GetIndex()), (object) CSingletonMono<CChildFriendUI>.Instance, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkFunction(pUi.SbString((object) "Btt_friend_remove_ok", (object) this.GetIndex()), "EH_btn_friend_remove_ok", UIButtonMessage.Trigger.OnClick);
    pUi.SetUIData(pUi.SbString((object) "Btt_friend_remove_ok", (object) this.GetIndex()), (object) data, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkScript(pUi.SbString((object) "Btt_friend_message", (object) this.GetIndex()), (object) CSingletonMono<CChildFriendUI>.Instance, UIButtonMessage.Trigger.OnClick);
    pUi.EditButtonLinkFunction(pUi.SbString((object) "Btt_friend_message", (object) this.GetIndex()), "EH_btn_friend_message", UIButtonMessage.Trigger.OnClick);
    pUi.SetUIData(pUi.SbString((object) "Btt_friend_message", (object) this.GetIndex()), (object) data, UIButtonMessage.Trigger.OnClick);
    // && binds tighter than ||, so unread chats (iNewChat > 0) enable the message button even when
    // the friend is not online.
    pUi.SetUIButtonEnabled(pUi.SbString((object) "Btt_friend_message", (object) this.GetIndex()), data.eType == cFriend.e_Type.friend && data.bConnectFlag && data.eShow == cFriend.e_Show.online || data.iNewChat > 0);
    // The tint also needs the user's own eFriendShow to be online, so an enabled button can still
    // be drawn grey.
    if (pUserInfo.eFriendShow == cFriend.e_Show.online && data.eType == cFriend.e_Type.friend && data.bConnectFlag && data.eShow == cFriend.e_Show.online)
      pUi.RevertOriginalColor(pUi.SbString((object) "Btt_friend_message", (object) this.GetIndex()), true);
    else
      pUi.SetColor(pUi.SbString((object) "Btt_friend_message", (object) this.GetIndex()), Color.gray, true);
  }
}
