/*
 * Draws one zone row of a recommended hunter list from a stMapInfo. The row is highlighted when
 * its zone matches the selected map's zone. It shows a boss icon and up to five recommended
 * character icons sorted by iOrder. The parameterless UpdateData redraws from the stored
 * m_CellData.
 */
using UnityEngine;
using System.Collections.Generic;

public class CReuseCellUIRecommandHunterElement : UIReuseScrollViewCell
{
    /// <summary>
    /// Holds the recommended characters; it is rebuilt and sorted on every update.
    /// </summary>
    List<stCharacterInfo> m_lstCharacterInfo = new List<stCharacterInfo>();
    public override void UpdateData()
    {
        // Redraws with the data from the last update. If nothing usable was stored, the overload
        // returns without drawing.
        UpdateData(m_CellData);
    }

    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData Data = CellData as CReuseCellData;
        if (null == Data) return;
        m_CellData = Data;
        stMapInfo stData = Data.data as stMapInfo;

        CLanguageControl pCLC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
        CCharacterControl pCTC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL) as CCharacterControl;
        CMapControl pMCDC = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        CUI pUI = pCLC.pUI;

        stMapInfo pMapInfo = pMCDC.GetMapInfo(CSingleton<CGlobalUI>.Instance.iSelectMap);
        pUI.ActiveUI(pUI.SbString("image_recommand_hunter_select", GetIndex()), stData.usZoneNo == pMapInfo.usZoneNo);

        // Every boss entry is written to the same widget, so the icon left showing is the last
        // entry's.
        for (int i = 0; i < stData.lstMonsterBoss.Count; ++i)
            pUI.EditUISprite(pUI.SbString("icon_recommand_mon", GetIndex()), stData.lstMonsterBoss[i]);

        m_lstCharacterInfo.Clear();
        for (int i = 0; i < stData.lstRecommend.Count; ++i)
        {
            stCharacterInfo pCharacterInfo = pCTC.GetCharacterInfo(stData.lstRecommend[i]);
            m_lstCharacterInfo.Add(pCharacterInfo);
        }

        m_lstCharacterInfo.Sort(SortByOrder);

        // Slot widgets are numbered from 0, and slots past the character count are hidden.
        for (int i = 0; i < 5; ++i)
        {
            pUI.ActiveUI(pUI.SbString("recommand_hunter_char", i, GetIndex()), i < m_lstCharacterInfo.Count);
            if(i < m_lstCharacterInfo.Count)
                pUI.EditUISprite(pUI.SbString("icon_recommand_hunter", i, GetIndex()), m_lstCharacterInfo[i].strIcon);
        }
    }

    /// <summary>
    /// Sorts in ascending iOrder by subtraction; orders 3 and 7 give -4, so a comes first.
    /// </summary>
    public static int SortByOrder(stCharacterInfo a, stCharacterInfo b)
    {
        return a.iOrder - b.iOrder;
    }
}
