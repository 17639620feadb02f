/*
 * Fills one reusable row in the guild join list from a cFriend record and its cGuild. Rows with a
 * pending join request (bGuildJoin) hide the presence line and show accept and cancel buttons
 * routed to CChildGuildInfoUI. On those rows the state line gives how many days the request has
 * waited. Other rows show presence and guild grade instead. The info button goes to CChildGuildUI,
 * and every button carries both payloads so its handler knows the member and the guild.
 */
using UnityEngine;

public class CReuseCellUIGuildMemberJoinElement : UIReuseScrollViewCell
{
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData CellData1 = CellData as CReuseCellData;
        if (null == CellData1)
            return;

        m_CellData = CellData1;

        cFriend data = (cFriend)CellData1.data;
        if (null == data)
            return;

        // Both the member record and the guild are required; if either is null the widgets keep
        // the previous row's contents, while m_CellData already holds the new record.
        cGuild pGuild = (cGuild)CellData1.data2;
        if (null == pGuild)
            return;

        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI csUI = langControl.pUI;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // An emblem lookup that finds nothing leaves the sprite from whatever row the cell showed
        // before.
        cEmblem emblem = itemControl.GetEmblem(data.iEmblem);
        if (emblem != null)
        {
            csUI.EditUISprite(csUI.SbString("guild_member_join_emblem", GetIndex()), emblem.strIcon);
        }

        if (string.IsNullOrEmpty(data.strNick) || data.strNick == "null")
            csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_name", GetIndex()), "player" + data.lUserSeq);
        else
            csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_name", GetIndex()), data.strNick);

        csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_rank", GetIndex()), csUI.SbString(data.sHunterRank, "+"));

        if (data.bConnectFlag == true)
        {
            // Only online, offline and sleep change the label; any other status leaves the reused
            // cell's text and color.
            switch (data.eShow)
            {
                case cFriend.e_Show.online:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_num", GetIndex()), 32100086);
                    csUI.SetColor(csUI.SbString("txt_guild_member_join_num", GetIndex()), CDefine.colorOnline);
                    break;
                case cFriend.e_Show.offline:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_num", GetIndex()), 32100087);
                    csUI.SetColor(csUI.SbString("txt_guild_member_join_num", GetIndex()), CDefine.colorOffline);
                    break;

                case cFriend.e_Show.sleep:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_num", GetIndex()), 32100088);
                    csUI.SetColor(csUI.SbString("txt_guild_member_join_num", GetIndex()), CDefine.colorSleep);
                    break;
            }
        }
        else
        {
            System.DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
            // Days is truncated, e.g. 2 days 5 hours gives 2, so the base text is followed by the
            // day count; less than a full day shows just the base text.
            System.TimeSpan dtTempSpan = dtNow - data.dtDate;

            if (dtTempSpan.Days > 0)
                csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_num", GetIndex()), csUI.SbString(langControl.GetText(32100087), " ", langControl.GetText(32100172).Replace("[value]", dtTempSpan.Days.ToString())));
            else
                csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_num", GetIndex()), 32100087);

            csUI.SetColor(csUI.SbString("txt_guild_member_join_num", GetIndex()), Color.white);
        }

        // The presence line and the two request buttons are driven by the same flag in opposite
        // senses, so toggling it swaps them on a recycled cell.
        csUI.ActiveUI(csUI.SbString("txt_guild_member_join_num", GetIndex()), !data.bGuildJoin);
        csUI.ActiveUI(csUI.SbString("Btt_guild_invite_ok", GetIndex()), data.bGuildJoin);
        csUI.ActiveUI(csUI.SbString("Btt_guild_invite_cancel", GetIndex()), data.bGuildJoin);

        // Accept and cancel carry the same member and guild data and differ only in the handler
        // name.
        csUI.EditButtonLinkScript(csUI.SbString("Btt_guild_invite_ok", GetIndex()), CSingletonMono<CChildGuildInfoUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_guild_invite_ok", GetIndex()), "EH_btn_guild_member_invite_ok");
        csUI.SetUIData(csUI.SbString("Btt_guild_invite_ok", GetIndex()), data);
        csUI.SetUIData2(csUI.SbString("Btt_guild_invite_ok", GetIndex()), pGuild);

        csUI.EditButtonLinkScript(csUI.SbString("Btt_guild_invite_cancel", GetIndex()), CSingletonMono<CChildGuildInfoUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_guild_invite_cancel", GetIndex()), "EH_btn_guild_member_invite_cancel");
        csUI.SetUIData(csUI.SbString("Btt_guild_invite_cancel", GetIndex()), data);
        csUI.SetUIData2(csUI.SbString("Btt_guild_invite_cancel", GetIndex()), pGuild);

        if (data.bGuildJoin)
        {
            // Server time is read again here. For a request 3 days old the state text has its
            // [value] replaced by 3; under one day it falls back to the plain pending text.
            System.DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
            System.TimeSpan dtTempSpan = dtNow - data.dtDate;

            if (dtTempSpan.Days > 0)
                csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_state", GetIndex()), csUI.SbString(langControl.GetText(32100564).Replace("[value]", dtTempSpan.Days.ToString())));
            else
                csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_state", GetIndex()), 32100260);
        }
        else
        {
            // Non-pending rows show the member's grade; a grade outside the four cases leaves the
            // old label.
            switch (data.eGuildGrade)
            {
                case cFriend.e_GuildGrade.master:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_state", GetIndex()), 32100266);
                    break;
                case cFriend.e_GuildGrade.subMaster:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_state", GetIndex()), 32100267);
                    break;
                case cFriend.e_GuildGrade.elite:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_state", GetIndex()), 32100268);
                    break;
                case cFriend.e_GuildGrade.normal:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_join_state", GetIndex()), 32100269);
                    break;
            }
        }

        // Unlike the request buttons, this one is routed to CChildGuildUI.
        csUI.EditButtonLinkScript(csUI.SbString("Btt_guild_member_join_info", GetIndex()), CSingletonMono<CChildGuildUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_guild_member_join_info", GetIndex()), "EH_btn_guild_member_join_info");
        csUI.SetUIData(csUI.SbString("Btt_guild_member_join_info", GetIndex()), data);
        csUI.SetUIData2(csUI.SbString("Btt_guild_member_join_info", GetIndex()), pGuild);

        // The button keeps its original color only when the viewer is online and the member is an
        // online, connected friend; the return skips the gray tint.
        if (pUserInfo.eFriendShow == cFriend.e_Show.online && data.eType == cFriend.e_Type.friend && data.bConnectFlag == true && data.eShow == cFriend.e_Show.online)
        {
            csUI.RevertOriginalColor(csUI.SbString("Btt_guild_member_join_info", GetIndex()), true);
            return;
        }

        csUI.SetColor(csUI.SbString("Btt_guild_member_join_info", GetIndex()), Color.gray, true);
    }
}
