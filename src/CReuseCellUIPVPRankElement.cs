/*
 * Fills one row of a PvP ranking list from the cPvpRank stored in the cell: points, nickname, rank
 * text, country flag, emblem, class image and up to five character slots. Every widget name is
 * built with SbString and ends with GetIndex(), so a reused cell always writes to its own widgets.
 * Each slot's button is wired to the UI's press and release detail handlers and carries that
 * slot's character entry as data.
 */
using UnityEngine;

public class CReuseCellUIPVPRankElement : UIReuseScrollViewCell
{
    public override void UpdateData(IReuseCellData CellData)
    {
        // Any data that isn't a CReuseCellData returns before anything is drawn; otherwise it is
        // stored in m_CellData before the widgets are edited.
        CReuseCellData Data = CellData as CReuseCellData;
        if (null == Data) return;
        m_CellData = Data;
        cPvpRank RankInfo = Data.data as cPvpRank;
        CCharacterControl CI_CHARACTER_CONTROL = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
        var CI_LANG_CONTROL = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        // All widget edits go through the language control's pUI, while the character and item
        // controls are used only for lookups.
        var pUI = CI_LANG_CONTROL.pUI;
        // InsertComma formats the point value before it is written to this row's point label.
        pUI.EditUILabelText(pUI.SbString("point_pvp_ranker", GetIndex()), pUI.InsertComma(RankInfo.iPoint.ToString()));
        pUI.EditUILabelText(pUI.SbString("name_pvp_ranker", GetIndex()), RankInfo.strNick);
        // Ranks 1, 2 and 3 each get their own text code and every other rank shares one. For
        // example, iRank 7 takes the default code, and the label becomes "7" joined with that
        // code's text.
        int iRankName = 10011088;
        switch (RankInfo.iRank)
        {
            case 1: iRankName = 10011088; break;
            case 2: iRankName = 10011089; break;
            case 3: iRankName = 10011090; break;
            default: iRankName = 10011091; break;
        }
        pUI.EditUILabelText(pUI.SbString("rank_pvp_ranker", GetIndex()), pUI.SbString(pUI.InsertComma(RankInfo.iRank.ToString()), CI_LANG_CONTROL.GetText(iRankName)));

        // CheckFlag decides whether the country code is used to form the "flag_" sprite name;
        // otherwise the row falls back to "flag_00".
        if (CI_LANG_CONTROL.CheckFlag(RankInfo.strCountry))
            pUI.EditUISprite(pUI.SbString("image_pvp_nation", GetIndex()), pUI.SbString("flag_", RankInfo.strCountry));
        else
            pUI.EditUISprite(pUI.SbString("image_pvp_nation", GetIndex()), "flag_00");

        CItemControl CI_ITEM_CONTROL = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
        cEmblem pEmblem = CI_ITEM_CONTROL.GetEmblem(RankInfo.iEmblem);
        pUI.EditUISprite(pUI.SbString("image_pvp_emblem", GetIndex()), pEmblem.strIcon);
        // The current user's bNewArena flag picks the sprite source: the arena rank from CDefine,
        // or the team grade image of the ranked entry.
        pUI.EditUISprite(pUI.SbString("image_pvp_class", GetIndex()), CSingleton<CClient>.Instance.pUser.pUserInfo.bNewArena ? CDefine.GetArenaRank((byte)RankInfo.eArenaRank) : RankInfo.GetTeamGradeImage());

        // dicCharacter is keyed 0 to 4, and a missing key leaves iter null. Widget names use i +
        // 1, so key 0 maps to "slot1".
        for (byte i = 0; i < 5; i++)
        {
            cPvpRank.cPvpChar iter = null;
            if (RankInfo.dicCharacter.ContainsKey(i))
                iter = RankInfo.dicCharacter[i];

            // 99 marks an empty slot, and the slot widget is hidden while the value stays 99.
            int iCharacterIndex = 99;
            var iSkin = 0;
            if (null != iter)
            {
                iCharacterIndex = RankInfo.dicCharacter[i].iCharacter;
                iSkin = RankInfo.dicCharacter[i].iSkin;
            }
            pUI.ActiveUI(pUI.SbString("slot", i + 1, "_pvp_ranker", GetIndex()), iCharacterIndex != 99);
            if (iCharacterIndex != 99)
            {
                var info = CI_CHARACTER_CONTROL.GetCharacterInfo(iCharacterIndex);

                // A nonzero skin takes its icon from the skin info, and skin 0 uses the base
                // character icon.
                if (iSkin != 0)
                {
                    var stskin = CI_CHARACTER_CONTROL.GetSkinInfo(iCharacterIndex, iSkin);
                    pUI.EditUISprite(pUI.SbString("slot", i + 1, "_pvp_ranker", GetIndex()), stskin.strIcon);
                }
                else
                    pUI.EditUISprite(pUI.SbString("slot", i + 1, "_pvp_ranker", GetIndex()), info.strIcon);
            }

            // Buttons are wired for all five slots, even hidden ones. Press and release both get
            // iter as data, which is null for a missing key.
            pUI.EditButtonLinkScript(pUI.SbString("Btt_slot", i + 1, "_pvp_ranker", GetIndex()), pUI, UIButtonMessage.Trigger.OnPress);
            pUI.EditButtonLinkFunction(pUI.SbString("Btt_slot", i + 1, "_pvp_ranker", GetIndex()), "EH_btn_PressPvpRankDetail", UIButtonMessage.Trigger.OnPress);
            pUI.SetUIData(pUI.SbString("Btt_slot", i + 1, "_pvp_ranker", GetIndex()), iter, UIButtonMessage.Trigger.OnPress);
            pUI.EditButtonLinkScript(pUI.SbString("Btt_slot", i + 1, "_pvp_ranker", GetIndex()), pUI, UIButtonMessage.Trigger.OnRelease);
            pUI.EditButtonLinkFunction(pUI.SbString("Btt_slot", i + 1, "_pvp_ranker", GetIndex()), "EH_btn_ReleasePvpRankDetail", UIButtonMessage.Trigger.OnRelease);
            pUI.SetUIData(pUI.SbString("Btt_slot", i + 1, "_pvp_ranker", GetIndex()), iter, UIButtonMessage.Trigger.OnRelease);
        }
    }
}
