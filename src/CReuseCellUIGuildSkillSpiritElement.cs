/*
 * Fills a reusable scroll-list cell for one guild spirit ranking entry. The cell shows the rank
 * with a suffix text, the nickname, the experience, a fixed count label, the entry date converted
 * to client time, and the emblem icon. It overrides only the data-taking UpdateData. If the cell
 * data or the entry is null, the method returns before any widget is edited.
 */
using UnityEngine;

// リユースするScrollViewのセル
public class CReuseCellUIGuildSkillSpiritElement : UIReuseScrollViewCell
{
    // =============================================================
    // [public : Function] - 初期화
    // =============================================================
    public CReuseCellUIGuildSkillSpiritElement() { }

    // =============================================================
    // [public : Function] - 데이터 갱신
    // =============================================================
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData cCellData = CellData as CReuseCellData;
        if (null == cCellData)
            return;

        // Stored even when the entry below turns out to be null.
        m_CellData = cCellData;
        CChildGuildSkillSpiritUI.cSpiritRank pData = (CChildGuildSkillSpiritUI.cSpiritRank)cCellData.data;
        if (null == pData)
            return;

        CLanguageControl pLCon = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI pCUI = pLCon.pUI;

        // Ranks 1, 2 and 3 each get their own suffix text; every other rank, including 0 or
        // negative values, uses the fourth. For example, rank 12 shows "12" followed by text
        // 10011091.
        int iSTR = 10011088;
        switch (pData.iRank)
        {
            case 1:
                iSTR = 10011088;
                break;
            case 2:
                iSTR = 10011089;
                break;
            case 3:
                iSTR = 10011090;
                break;
            default:
                iSTR = 10011091;
                break;
        }

        pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_spirit_rank", GetIndex()), pCUI.SbString(pCUI.InsertComma(pData.iRank.ToString()), pLCon.GetText(iSTR)));
        pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_spirit_name", GetIndex()), pData.strNick);
        pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_spirit_no", GetIndex()), pCUI.InsertComma(pData.iExperience.ToString()));
        pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_spirit_count", GetIndex()), 32202259);

        // The entry date is converted from server to client time. DateTime.ToString then formats
        // it in the current culture's default pattern.
        System.DateTime dt = CSingletonMono<CWebManager>.newInstance.ServerToClientTime(pData.dtDate);
        pCUI.EditUILabelText(pCUI.SbString("txt_guild_skill_spirit_date", GetIndex()), dt.ToString());

        CItemControl pItemC = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        // The emblem is looked up by the entry's emblem id to get its icon sprite name.
        cEmblem pEmblem = pItemC.GetEmblem(pData.iEmblem);

        pCUI.EditUISprite(pCUI.SbString("image_guild_skill_spirit_emblem", GetIndex()), pEmblem.strIcon);
    }
}
