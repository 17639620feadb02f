/*
 * Shows one guild raid boss choice in a reusable cell and lets the player step between bosses in
 * place. UpdateData keeps the shown map in m_sMapInfo and copies its index into the user's
 * iNewRaidStageIndex. It then fills name, sprite, HP, difficulty and summon cost from the raid and
 * map tables, and saves through CFileControl. The left and right arrows are routed to this cell
 * itself: they ask the map control for the neighboring raid map and rerun UpdateData with it. Each
 * step therefore also updates the stored stage index and saves again.
 */
using UnityEngine;

public class CReuseCellUIGuildNewRaidBossElement : UIReuseScrollViewCell
{
    /// <summary>
    /// The map currently shown, read by the arrow handlers to find the neighbor.
    /// </summary>
    stMapInfo m_sMapInfo;

    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData CellData1 = CellData as CReuseCellData;
        if (null == CellData1)
            return;
        m_CellData = CellData1;
        stMapInfo data = (stMapInfo)CellData1.data;

        m_sMapInfo = data;

        CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // The map control is fetched with the CI_START_INIT id, and its UI object is the one all
        // widgets below are edited through.
        CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CNewRaidControl NewRaidControl = (CNewRaidControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NEWRAID_CONTROL);
        CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCardControl cardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        stNewRaidInfo raidINfo = NewRaidControl.getNewRaidInfo(data.iIndex);
        stCardInfo cInfo = cardControl.GetCardInfo(raidINfo.iMonsterIndex);

        CSingleton<CClient>.Instance.pUser.pUserInfo.iNewRaidStageIndex = data.iIndex;

        CUI csUI = mapControl.pUI;

        csUI.EditUILabelText(csUI.SbString("label_boss_name", GetIndex()), data.iCodeName);

        for (int i = 0; i < data.lstMonsterBoss.Count; i++)
        {
            csUI.EditUISprite(csUI.SbString("image_boss_cha", GetIndex()), data.lstMonsterBoss[i]);
        }

        // Affordability drives both the select button and the cost color, e.g. 500 guild points
        // against a cost of 800 disables the button and turns the cost red.
        csUI.SetUIButtonEnabled(csUI.SbString("Btt_select_newraid_boss", GetIndex()), CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild.iPoint >= raidINfo.iSummonCost);

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild.iPoint >= raidINfo.iSummonCost)
        {
            csUI.SetColor(csUI.SbString("newraid_cost_txt_spirit", GetIndex()), Color.white);
        }
        else
        {
            csUI.SetColor(csUI.SbString("newraid_cost_txt_spirit", GetIndex()), Color.red);
        }

        csUI.EditUILabelText(csUI.SbString("newraid_cost_txt_spirit", GetIndex()), csUI.SbString("x ", csUI.InsertComma(raidINfo.iSummonCost.ToString())));
        csUI.EditUILabelText(csUI.SbString("label_select_newraid_boss_hp_num", GetIndex()), csUI.InsertAlphabet(raidINfo.biFullHP.ToString(), 2, false));
        csUI.EditUILabelText(csUI.SbString("label_select_newraid_boss_difficult", GetIndex()), langControl.GetText(data.iCodeArea));
        // The byte cast keeps only the low 8 bits of usMapNo, e.g. 258 becomes 2.
        csUI.SetColor(csUI.SbString("label_select_newraid_boss_difficult", GetIndex()), advanceControl.GetMasteryColor((byte)data.usMapNo));

        csUI.EditButtonLinkScript(csUI.SbString("Btt_select_newraid_boss", GetIndex()), CSingletonMono<CChildNewGuildRaidBossUI>.Instance);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_select_newraid_boss", GetIndex()), "EH_btn_SelectBoss");
        csUI.SetUIData(csUI.SbString("Btt_select_newraid_boss", GetIndex()), data);

        csUI.EditButtonLinkScript(csUI.SbString("Btt_boss_select_right", GetIndex()), this);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_boss_select_right", GetIndex()), "EH_btn_Select_Right");

        csUI.EditButtonLinkScript(csUI.SbString("Btt_boss_select_left", GetIndex()), this);
        csUI.EditButtonLinkFunction(csUI.SbString("Btt_boss_select_left", GetIndex()), "EH_btn_Select_Left");

        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

    void EH_btn_Select_Left()
    {
        CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        int index = mapControl.GetNewRaidPrevIndex(m_sMapInfo.iIndex);

        // Only a positive index counts as a neighbor; anything else leaves the cell unchanged.
        if (index > 0)
        {
            stMapInfo mapInfo = mapControl.GetMapInfo(index);
            // The new cell data reuses this cell's own index, parsed from the string GetIndex()
            // returns.
            UpdateData(new CReuseCellData(int.Parse(GetIndex()), mapInfo, false));
        }
    }

    void EH_btn_Select_Right()
    {
        CMapControl mapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        int index = mapControl.GetNewRaidNextIndex(m_sMapInfo.iIndex);

        if (index > 0)
        {
            stMapInfo mapInfo = mapControl.GetMapInfo(index);
            UpdateData(new CReuseCellData(int.Parse(GetIndex()), mapInfo, false));
        }
    }
}
