/*
 * Fills a reusable scroll-list cell for one member slot in a guild war team list. The member comes
 * from data, the guild from data2 and the team from data3. A null member makes an empty slot that
 * shows only the empty text and turns off the cell's collider. For a real member, an option toggle
 * chooses between two views: a team view that sums the member's points, wins and losses from the
 * team's rank records, and a character view that shows team power and up to five character icons.
 * The local user's own name, emblem and skins come from their live user info. The collider is
 * enabled only when this team is the current enemy of the local user's team.
 */
using System.Collections.Generic;
using UnityEngine;

// リユースするScrollViewのセル
public class CReuseCellUIGuildWarElement : UIReuseScrollViewCell
{
    // =============================================================
    // [public : Function] - 初期화
    // =============================================================
    public CReuseCellUIGuildWarElement() { }
    // =============================================================
    // [public : Function] - 데이터 갱신
    // =============================================================
    public override void UpdateData()
    {
        // Redraws with the data stored by the last call to the overload below.
        UpdateData(m_CellData);
    }
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData cCellData = CellData as CReuseCellData;
        if (null == cCellData)
            return;

        m_CellData = cCellData;

        //child element script
        cFriend pUser = (cFriend)cCellData.data;

        // data2 and data3 are read and dereferenced before the empty-slot check, so every cell
        // needs them, empty or not.
        cGuild pGuild = (cGuild)cCellData.data2;
        cGuild.cGWar pWar = pGuild.pGWar;
        cGuild.cTeamGWar pTeam = (cGuild.cTeamGWar)cCellData.data3;
        List<cGuild.cRankGWar> lstRankGWar = pTeam.lstRankGWar;

        CLanguageControl pLCon = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI pCUI = pLCon.pUI;

        // The cell root found here carries the collider that gates clicks on the whole element.
        Component pComp = pCUI.GetUI(pCUI.SbString("guild_war_element(Clone)", GetIndex()));

        if (null == pUser)
        {
            pCUI.ActiveUI(pCUI.SbString("txt_guild_war_empty", GetIndex()), true, false);
            pCUI.ActiveUI(pCUI.SbString("set_guild_war_character", GetIndex()), false, false);
            pCUI.ActiveUI(pCUI.SbString("set_guild_war_team", GetIndex()), false, false);
            pCUI.ActiveUI(pCUI.SbString("select_guild_war_back", GetIndex()), false, false);


            // Turning the collider off keeps the empty slot from taking clicks.
            if (pComp != null && pComp.GetComponent<Collider>() != null)
                pComp.GetComponent<Collider>().enabled = false;

            return;
        }

        CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        //NickName
        pCUI.ActiveUI(pCUI.SbString("txt_guild_war_empty", GetIndex()), false, false);
        // The selection background marks only the local user's own row.
        pCUI.ActiveUI(pCUI.SbString("select_guild_war_back", GetIndex()), pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq, false);

        COptionControl pOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // bGuildWarToggle shows exactly one of the two views: the team set when it is true, the
        // character set when it is false.
        pCUI.ActiveUI(pCUI.SbString("set_guild_war_character", GetIndex()), pOption.bGuildWarToggle == false, false);
        pCUI.ActiveUI(pCUI.SbString("set_guild_war_team", GetIndex()), pOption.bGuildWarToggle, false);

        string strNick = pUser.strNick;
        int iEmblem = pUser.iEmblem;

        // For the local user, the name and emblem come from the live user info instead of the list
        // entry.
        if (pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
        {
            strNick = pInfo.strName;
            iEmblem = pInfo.iEmblem;
        }

        if(pOption.bGuildWarToggle)
        {
            #region setTeamUI

            // An empty name, or the literal text "null", is shown as "player" plus the user seq;
            // for example, seq 1234 gives "player1234".
            if (string.IsNullOrEmpty(strNick) || strNick == "null")
                pCUI.EditUILabelText(pCUI.SbString("name_guild_war_team", GetIndex()), "player" + pUser.lUserSeq);
            else
                pCUI.EditUILabelText(pCUI.SbString("name_guild_war_team", GetIndex()), strNick);

            CItemControl pItemC = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            cEmblem pEmblem = pItemC.GetEmblem(iEmblem);

            pCUI.EditUISprite(pCUI.SbString("emblem_guild_war", GetIndex()), pEmblem.strIcon);

            int iPoint = 0;
            int iWin = 0;
            int iLose = 0;
            int iCount = 0;

            cGuild.cRankGWar pRank = null;
            // All rank records for this member are summed. Each record counts once as a win or a
            // loss and adds its points. For example, a won record with 30 points and a lost one
            // with 10 give point 40, win 1, lose 1 and count 2.
            for (int i = 0; i < lstRankGWar.Count; ++i)
            {
                pRank = lstRankGWar[i];
                if (null == pRank)
                    continue;

                if (pUser.lUserSeq == pRank.lUserSeq)
                {
                    iPoint += pRank.iPoint;
                    iWin += (pRank.bPvpWin ? 1 : 0);
                    iLose += (pRank.bPvpWin ? 0 : 1);
                    ++iCount;
                }
            }

            pCUI.EditUILabelText(pCUI.SbString("txt_guild_war_point", GetIndex()), pCUI.InsertComma(iPoint.ToString()));
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_war_win", GetIndex()), pCUI.InsertComma(iWin.ToString()));
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_war_lose", GetIndex()), pCUI.InsertComma(iLose.ToString()));

            // There are only two fill slots: a count of 2 or more fills both, 1 fills the first,
            // and 0 fills none.
            for(int i = 0; i < 2; ++i)
                pCUI.ActiveUI(pCUI.SbString("fill_guild_war_slot", i, GetIndex()), i < iCount, false);

            #endregion
        }
        else
        {
            #region SetCharacterUI

            if (string.IsNullOrEmpty(strNick) || strNick == "null")
                pCUI.EditUILabelText(pCUI.SbString("name_guild_war_character", GetIndex()), "player" + pUser.lUserSeq);
            else
                pCUI.EditUILabelText(pCUI.SbString("name_guild_war_character", GetIndex()), strNick);

            CCharacterControl pChar = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            CAdvanceControl pAdv = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

            // Team power goes through InsertAlphabet, and that same string also picks the label
            // color through GetMasteryColor.
            string str = pCUI.InsertAlphabet(pUser.pWar.biTeamPower.ToString());
            pCUI.EditUILabelText(pCUI.SbString("point_guild_war", GetIndex()), str);
            pCUI.SetColor(pCUI.SbString("point_guild_war", GetIndex()), pAdv.GetMasteryColor(str));

            // Character keys run from 0 to 4, while the widget names are 1-based, so key 0 drives
            // "slot1".
            for (byte i = 0; i < 5; ++i)
            {
                cPVPChar pCH = null;
                if (pUser.pWar.dicCharacter.ContainsKey(i))
                    pCH = pUser.pWar.dicCharacter[i];

                // This loop uses 99 as its no-character value; it hides the slot icon and skips
                // the icon lookup.
                int iChrIndex = 99;
                int iSkin = 0;

                if (pCH != null)
                {
                    iChrIndex = pUser.pWar.dicCharacter[i].iCharacterIndex;
                    iSkin = pUser.pWar.dicCharacter[i].iSkinIndex;
                }

                CCharacter pMyCh = null;
                // For the local user, the skin comes from the owned character, overriding the skin
                // stored in the war data.
                if (pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq && iChrIndex != 99)
                {
                    pMyCh = pInfo.GetCharacter(iChrIndex);
                    if (pMyCh != null)
                        iSkin = pMyCh.iSkin;
                }

                pCUI.ActiveUI(pCUI.SbString("slot", i + 1, "_guild_war", GetIndex()), iChrIndex != 99, false);

                if (iChrIndex != 99)
                {
                    stCharacterInfo pCharInfo = pChar.GetCharacterInfo(iChrIndex);

                    // Skin 0 uses the character's base icon; any other skin uses that skin's icon.
                    if (iSkin != 0)
                    {
                        stSkin pSkinInfo = pChar.GetSkinInfo(iChrIndex, iSkin);
                        pCUI.EditUISprite(pCUI.SbString("slot", i + 1, "_guild_war", GetIndex()), pSkinInfo.strIcon);
                    }
                    else
                        pCUI.EditUISprite(pCUI.SbString("slot", i + 1, "_guild_war", GetIndex()), pCharInfo.strIcon);
                }

                // Press and release are both wired to pCUI handlers, with the slot's character
                // attached as data. An empty slot attaches null.
                pCUI.EditButtonLinkScript(pCUI.SbString("Btt_slot", i + 1, "_guild_war", GetIndex()), pCUI, UIButtonMessage.Trigger.OnPress);
                pCUI.EditButtonLinkFunction(pCUI.SbString("Btt_slot", i + 1, "_guild_war", GetIndex()), "EH_btn_PressPvpRankDetail", UIButtonMessage.Trigger.OnPress);

                pCUI.EditButtonLinkScript(pCUI.SbString("Btt_slot", i + 1, "_guild_war", GetIndex()), pCUI, UIButtonMessage.Trigger.OnRelease);
                pCUI.EditButtonLinkFunction(pCUI.SbString("Btt_slot", i + 1, "_guild_war", GetIndex()), "EH_btn_ReleasePvpRankDetail", UIButtonMessage.Trigger.OnRelease);

                pCUI.SetUIData3(pCUI.SbString("Btt_slot", i + 1, "_guild_war", GetIndex()), pCH, UIButtonMessage.Trigger.OnPress);
                pCUI.SetUIData3(pCUI.SbString("Btt_slot", i + 1, "_guild_war", GetIndex()), pCH, UIButtonMessage.Trigger.OnRelease);
            }

            #endregion
        }

        if ( pComp != null && pComp.GetComponent<Collider>() != null)
        {
            bool bResult = false;
            // Finds the local user's own team in this guild war by their guild seq and user seq.
            cGuild.cTeamGWar pMyTeamGWar = pWar.GetTeamGWar(pInfo.pGuild.lGuildSeq, CSingleton<CClient>.Instance.pUser.lUserSeq);
            // The cell is clickable only if that team's enemy has both the same guild seq and the
            // same team slot as the team shown here.
            if (pMyTeamGWar != null && pMyTeamGWar.pEnemyTeamGWar != null && pMyTeamGWar.pEnemyTeamGWar.lGuildSeq == pTeam.lGuildSeq && pMyTeamGWar.pEnemyTeamGWar.btTeamSlot == pTeam.btTeamSlot)
                bResult = true;

            pComp.GetComponent<Collider>().enabled = bResult == true;
        }

        // A click on the cell sends this member to the guild war child UI's select handler.
        pCUI.EditButtonLinkScript(pCUI.SbString("guild_war_element(Clone)", GetIndex()), CSingletonMono<CChildGuildWarUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pCUI.EditButtonLinkFunction(pCUI.SbString("guild_war_element(Clone)", GetIndex()), "EH_btn_SelectOtherTeam", UIButtonMessage.Trigger.OnClick);
        pCUI.SetUIData(pCUI.SbString("guild_war_element(Clone)", GetIndex()), pUser, UIButtonMessage.Trigger.OnClick);
    }
}
