/*
 * Fills a reusable scroll-list cell for one guild skill reservation, taken from a pair whose
 * client part holds the display settings and whose server part gives the time left. A null pair
 * hides the whole cell. Otherwise the cell shows an icon and a name chosen by client.iIndex 1 to
 * 3, the set time with a prefix chosen by bAfterNoon, and either a single date or the list of
 * repeat days. It also shows a countdown against the real server time. The remove mode of the
 * reserve child UI decides whether the select marker and remove button show; both buttons send the
 * pair to that child UI.
 */
using UnityEngine;

// リユースするScrollViewのセル
public class CReuseCellUIGuildSkillReserveElement : UIReuseScrollViewCell
{
    // =============================================================
    // [public : Function] - 初期化
    // =============================================================
    public CReuseCellUIGuildSkillReserveElement() { }

    // =============================================================
    // [public : Function] - データ更新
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

        CLanguageControl pLCon = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI pCUI = pLCon.pUI;

        cGuild.cReservePair pPair = (cGuild.cReservePair)cCellData.data;

        // The cell's root clone is found by name plus index and is hidden when the pair is null.
        pCUI.ActiveUI(pCUI.SbString("guild_skill_reserve_element(Clone)", GetIndex()), null != pPair);

        if (null == pPair)
            return;

        // Exactly one of the three images shows for iIndex 1, 2 or 3. Any other value hides all
        // three and leaves the name label unchanged.
        pCUI.ActiveUI(pCUI.SbString("image_guild_skill_reserve_0", GetIndex()), pPair.client.iIndex == 1);
        pCUI.ActiveUI(pCUI.SbString("image_guild_skill_reserve_1", GetIndex()), pPair.client.iIndex == 2);
        pCUI.ActiveUI(pCUI.SbString("image_guild_skill_reserve_2", GetIndex()), pPair.client.iIndex == 3);

        if (pPair.client.iIndex == 1)
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_name", GetIndex()), 32100500);
        else if (pPair.client.iIndex == 2)
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_name", GetIndex()), 10000153);
        else if (pPair.client.iIndex == 3)
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_name", GetIndex()), 20000770);

        // Hour and minute are padded to two digits: for example, 7 becomes "07", while 12 stays
        // "12".
        string strHour = pPair.client.btHour.ToString();
        if (strHour.Length == 1)
            strHour = "0" + strHour;

        string strMin = pPair.client.btMinute.ToString();
        if (strMin.Length == 1)
            strMin = "0" + strMin;

        if (pPair.client.bAfterNoon == false)
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_time", GetIndex()), pCUI.SbString(pLCon.GetText(32101009), " ", strHour, ":", strMin));
        else
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_time", GetIndex()), pCUI.SbString(pLCon.GetText(32101010), " ", strHour, ":", strMin));

        // Without repeat days, the single date is shown through ToShortDateString, which uses the
        // current culture's short date format.
        if (pPair.client.ExistRepeat() == false)
        {
            pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_repeat", GetIndex()), pPair.client.dtTime.ToShortDateString());
        }
        else
        {
            string strDate = string.Empty;

            // Each set flag adds its day text and a trailing space, in flag order 0 to 6. For
            // example, flags 1 and 3 give the texts for 32101001 and 32101003, each followed by a
            // space.
            if (pPair.client.bRepeat0)
                strDate += pLCon.GetText(32101000) + " ";
            if (pPair.client.bRepeat1)
                strDate += pLCon.GetText(32101001) + " ";
            if (pPair.client.bRepeat2)
                strDate += pLCon.GetText(32101002) + " ";
            if (pPair.client.bRepeat3)
                strDate += pLCon.GetText(32101003) + " ";
            if (pPair.client.bRepeat4)
                strDate += pLCon.GetText(32101004) + " ";
            if (pPair.client.bRepeat5)
                strDate += pLCon.GetText(32101005) + " ";
            if (pPair.client.bRepeat6)
                strDate += pLCon.GetText(32101006) + " ";

            // Removes the trailing space left after the last day text.
            strDate = strDate.Remove(strDate.Length - 1);

            pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_repeat", GetIndex()), strDate.ToString());
        }

        // Stays false when the reserve child UI is not open, so the cell then draws in normal
        // mode.
        bool bMode = false;

        CChildUI pChild = pCUI.GetChildUI(CChildUI.EChildID.guildSkillReserve);
        if (pChild != null)
        {
            CChildGuildSkillReserveUI pSRUI = (CChildGuildSkillReserveUI)pChild;
            bMode = pSRUI.GetRemoveMode();
        }

        pCUI.ActiveUI(pCUI.SbString("image_guild_skill_reserve_select", GetIndex()), bMode);

        // The remove button's visibility follows bMode; the edit button stays visible and is only
        // disabled.
        pCUI.ActiveUI(pCUI.SbString("btt_guild_skill_reserve_remove", GetIndex()), bMode);
        pCUI.EditButtonLinkScript(pCUI.SbString("btt_guild_skill_reserve_edit", GetIndex()), CSingletonMono<CChildGuildSkillReserveUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pCUI.EditButtonLinkFunction(pCUI.SbString("btt_guild_skill_reserve_edit", GetIndex()), "EH_btn_Reserve_Edit", UIButtonMessage.Trigger.OnClick);
        pCUI.SetUIData(pCUI.SbString("btt_guild_skill_reserve_edit", GetIndex()), pPair, UIButtonMessage.Trigger.OnClick);
        // Edit is only clickable outside remove mode, while the remove button is shown only in remove mode.
        pCUI.SetUIButtonEnabled(pCUI.SbString("btt_guild_skill_reserve_edit", GetIndex()), !bMode);

        pCUI.EditButtonLinkScript(pCUI.SbString("btt_guild_skill_reserve_remove", GetIndex()), CSingletonMono<CChildGuildSkillReserveUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pCUI.EditButtonLinkFunction(pCUI.SbString("btt_guild_skill_reserve_remove", GetIndex()), "EH_btn_Reserve_Remove", UIButtonMessage.Trigger.OnClick);
        pCUI.SetUIData(pCUI.SbString("btt_guild_skill_reserve_remove", GetIndex()), pPair, UIButtonMessage.Trigger.OnClick);

        System.TimeSpan cDiff;
        // The remaining time is computed by the server part against the real server time, with 0.0
        // as the second argument.
        cDiff = pPair.server.RestTime(CSingletonMono<CWebManager>.newInstance.GetRealServerTime(), 0.0);

        string strDay = string.Empty;

        // The day prefix appears only when at least one whole day remains. For example, 1 day, 3
        // h, 5 min and 9 s shows "1d 03:05:09".
        if (cDiff.Days > 0)
            strDay = cDiff.Days.ToString() + "d ";

        strHour = cDiff.Hours.ToString();
        if (strHour.Length == 1)
            strHour = "0" + strHour;

        strMin = cDiff.Minutes.ToString();
        if (strMin.Length == 1)
            strMin = "0" + strMin;

        string strSec = cDiff.Seconds.ToString();
        if (strSec.Length == 1)
            strSec = "0" + strSec;

        // TimeSpan parts are negative for a past time, e.g. -5 seconds would pad to "-5". Once the
        // reservation has passed, the countdown is forced to "00:00:00" instead.
        if (cDiff.TotalSeconds < 0.0)
        {
            strDay = string.Empty;
            strHour = "00";
            strMin = "00";
            strSec = "00";
        }
        pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_reserve_rest", GetIndex()), pCUI.SbString(strDay, strHour, ":", strMin, ":", strSec));
    }
}
