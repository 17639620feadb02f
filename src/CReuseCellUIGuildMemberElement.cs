/*
 * Fills one reusable guild member row from a cFriend record and its cGuild: emblem, name, hunter
 * rank, a presence line and a grade line. When the member is connected, the presence line shows
 * the live status. Otherwise it shows offline time in whole days, measured from the real server
 * time. The info button is routed to CChildGuildInfoUI with both member and guild attached. It is
 * tinted gray unless the viewer is online and the member is an online, connected friend.
 */
using UnityEngine;

public class CReuseCellUIGuildMemberElement : UIReuseScrollViewCell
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

        // Both payloads are required; if either is null the widgets keep their previous contents,
        // though m_CellData already points at the new record.
        cGuild pGuild = (cGuild)CellData1.data2;
        if (null == pGuild)
            return;

        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI csUI = langControl.pUI;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        cEmblem emblem = itemControl.GetEmblem(data.iEmblem);
        // An unknown emblem leaves the previous sprite in place.
        if (emblem != null)
        {
            csUI.EditUISprite(csUI.SbString("guild_member_emblem", GetIndex()), emblem.strIcon);
        }

        if (string.IsNullOrEmpty(data.strNick) || data.strNick == "null")
            csUI.EditUILabelText(csUI.SbString("txt_guild_member_name", GetIndex()), "player" + data.lUserSeq);
        else
            csUI.EditUILabelText(csUI.SbString("txt_guild_member_name", GetIndex()), data.strNick);

        csUI.EditUILabelText(csUI.SbString("txt_guild_member_rank", GetIndex()), csUI.SbString(data.sHunterRank, "+"));

        if (data.bConnectFlag == true)
        {
            // Status values other than the three listed leave the label and color untouched.
            switch (data.eShow)
            {
                case cFriend.e_Show.online:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_num", GetIndex()), 32100086);
                    csUI.SetColor(csUI.SbString("txt_guild_member_num", GetIndex()), CDefine.colorOnline);
                    break;
                case cFriend.e_Show.offline:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_num", GetIndex()), 32100087);
                    csUI.SetColor(csUI.SbString("txt_guild_member_num", GetIndex()), CDefine.colorOffline);
                    break;

                case cFriend.e_Show.sleep:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_num", GetIndex()), 32100088);
                    csUI.SetColor(csUI.SbString("txt_guild_member_num", GetIndex()), CDefine.colorSleep);
                    break;
            }
        }
        else
        {
            System.DateTime dtNow = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
            // TimeSpan.Days counts whole days and drops the rest. E.g. 1 day 23 hours gives 1 and
            // the day-count text is appended; under 24 hours gives 0 and only the base text is
            // shown.
            System.TimeSpan dtTempSpan = dtNow - data.dtDate;

            if (dtTempSpan.Days > 0)
                csUI.EditUILabelText(csUI.SbString("txt_guild_member_num", GetIndex()), csUI.SbString(langControl.GetText(32100087), " ", langControl.GetText(32100172).Replace("[value]", dtTempSpan.Days.ToString())));
            else
                csUI.EditUILabelText(csUI.SbString("txt_guild_member_num", GetIndex()), 32100087);

            // Offline time always uses white, replacing any status color the reused cell carried.
            csUI.SetColor(csUI.SbString("txt_guild_member_num", GetIndex()), Color.white);
        }

        // A pending join request overrides the guild grade in the state label.
        if (data.bGuildJoin)
        {
            csUI.EditUILabelText(csUI.SbString("txt_guild_member_state", GetIndex()), 32100260);
        }
        else
        {
            switch (data.eGuildGrade)
            {
                case cFriend.e_GuildGrade.master:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_state", GetIndex()), 32100266);
                    break;
                case cFriend.e_GuildGrade.subMaster:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_state", GetIndex()), 32100267);
                    break;
                case cFriend.e_GuildGrade.elite:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_state", GetIndex()), 32100268);
                    break;
                case cFriend.e_GuildGrade.normal:
                    csUI.EditUILabelText(csUI.SbString("txt_guild_member_state", GetIndex()), 32100269);
                    break;
            }
        }

        csUI.EditButtonLinkScript(csUI.SbString("Btt_guild_member_info", GetIndex()), CSingletonMono<CChildGuildInfoUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_guild_member_info", GetIndex()), "EH_btn_guild_member_info");
        csUI.SetUIData(csUI.SbString("Btt_guild_member_info", GetIndex()), data);
        csUI.SetUIData2(csUI.SbString("Btt_guild_member_info", GetIndex()), pGuild);

        // All four conditions must hold for the button to keep its original color; the early
        // return is what stops the gray tint below from applying.
        if (pUserInfo.eFriendShow == cFriend.e_Show.online && data.eType == cFriend.e_Type.friend && data.bConnectFlag == true && data.eShow == cFriend.e_Show.online)
        {
            csUI.RevertOriginalColor(csUI.SbString("Btt_guild_member_info", GetIndex()), true);
            return;
        }

        csUI.SetColor(csUI.SbString("Btt_guild_member_info", GetIndex()), Color.gray, true);
    }
}
