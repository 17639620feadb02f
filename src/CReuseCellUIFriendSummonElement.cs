/// <summary>
/// Fills one reusable list cell for a friend whose character can be summoned. The friend record
/// comes from the cell data and its summon character from the user info. Name, skin icon, grade,
/// mastery and hunter rank go into widgets named from the cell's GetIndex() value, so each recycled
/// cell targets its own set. The OK button is routed to CChildFriendSummonUI with the friend record
/// attached.
/// </summary>
public class CReuseCellUIFriendSummonElement : UIReuseScrollViewCell
{

    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData CellData1 = CellData as CReuseCellData;
        if (null == CellData1)
            return;

        // The cell data is stored before the payload check, so a null payload still replaces the
        // remembered record without touching any widget.
        m_CellData = CellData1;
        cFriend data = (cFriend)CellData1.data;
        if (null == data)
            return;

        CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI csUI = langControl.pUI;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        System.DateTime dtNowDate = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        // Without a summon entry the method stops, and the widgets keep a previous row's contents.
        cPVPChar pvpSummonInfo = pUserInfo.GetFriendSummonInfo(data.lUserSeq);
        if (pvpSummonInfo == null)
            return;

        stCharacterInfo charInfo = characterControl.GetCharacterInfo(pvpSummonInfo.iCharacterIndex);
        stSkin currentChaSkinInfo = characterControl.GetSkinInfo(pvpSummonInfo.iCharacterIndex, pvpSummonInfo.iSkinIndex);

        // An empty nick or the literal text "null" falls back to "player" plus the user sequence,
        // e.g. sequence 1234 shows as player1234.
        if (string.IsNullOrEmpty(data.strNick) || data.strNick == "null")
            csUI.EditUILabelText(csUI.SbString("txt_friend_summon_name", GetIndex()), "player" + data.lUserSeq);
        else
            csUI.EditUILabelText(csUI.SbString("txt_friend_summon_name", GetIndex()), data.strNick);
        // The OK button shows only when this use value at the current server time is zero.
        long UseTime = pUserInfo.GetFriendSummonUse(data.lUserSeq, dtNowDate);
        csUI.ActiveUI(csUI.SbString("Btt_friend_summon_ok", GetIndex()), UseTime == 0);
        csUI.EditButtonLinkScript(csUI.SbString("Btt_friend_summon_ok", GetIndex()), CSingletonMono<CChildFriendSummonUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_friend_summon_ok", GetIndex()), "EH_btn_friend_summon_ok");
        csUI.SetUIData(csUI.SbString("Btt_friend_summon_ok", GetIndex()), data);

        csUI.EditUISprite(csUI.SbString("icon_character", GetIndex()), currentChaSkinInfo.strIcon);
        csUI.EditUILabelText(csUI.SbString("txt_friend_summon_num", GetIndex()), currentChaSkinInfo.iNameCode);
        csUI.EditUILabelText(csUI.SbString("txt_character_star_num", GetIndex()), csUI.InsertComma(pvpSummonInfo.btGrade.ToString()));
        csUI.SetColor(csUI.SbString("icon_mastery", GetIndex()), advanceControl.GetMasteryColor(pvpSummonInfo.btMastery));
        // The mastery number appears only for ranks above zero, colored like the icon, as "+"
        // followed by the rank, e.g. "+3".
        csUI.ActiveUI(csUI.SbString("txt_character_mastery_num", GetIndex()), pvpSummonInfo.btMasterRank > 0);
        csUI.SetColor(csUI.SbString("txt_character_mastery_num", GetIndex()), advanceControl.GetMasteryColor(pvpSummonInfo.btMastery));
        csUI.EditUILabelText(csUI.SbString("txt_character_mastery_num", GetIndex()), csUI.SbString("+", pvpSummonInfo.btMasterRank));

        csUI.EditUILabelText(csUI.SbString("txt_friend_rank", GetIndex()), csUI.SbString(data.sHunterRank, "+"));
    }
}
