using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// New guild raid boss list (as the old raid's CChildGuildRaidBossUI): one cell per boss at its
/// first difficulty, or at the one the player last browsed to; its cells name it as the target of
/// their select buttons.
/// </summary>
public class CChildNewGuildRaidBossUI : CChildUI
{
    public void Start()
    {
        string postFix = "_newboss";

        if (m_CUI.GetUI(m_CUI.SbString("popup_guild_newraid_boss_panel(Clone)", postFix)) == null)
        {
            var BossPop = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_newraid_boss_panel")) as GameObject;
            m_CUI.AddDynamicUI(BossPop.transform, "Anchor", postFix);
            m_CUI.AddPopupUI(BossPop.name, EChildID.guildNewRaidBoss);
        }
        else
            m_CUI.SetPopupChildID("popup_guild_newraid_boss_panel(Clone)" + postFix, EChildID.guildNewRaidBoss);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", postFix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", postFix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        StartCoroutine(InitScroll(0.0f));
    }

    public override bool Escape()
    {
        return false;
    }

    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        string strUIGrid = m_CUI.SbString("select_guild_newraid_boss_grid", "_newboss");
        if (m_CUI.GetUI(strUIGrid) == null)
            yield break;

        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        m_CUI.UIReuseGridClearItem(strUIGrid, false);

        CMapControl ctrlMap = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        List<stMapInfo> lstMap = ctrlMap.GetSortTypeMapInfo(stMapInfo.e_Type.guild_newraid);
        if (lstMap == null)
            yield break;

        // The cells store the boss browsed to last (iNewRaidStageIndex); its boss shows at that difficulty.
        stMapInfo sLast = ctrlMap.GetMapInfo(CSingleton<CClient>.Instance.pUser.pUserInfo.iNewRaidStageIndex);
        int iCell = 0;
        for (int i = 0; i < lstMap.Count; ++i)
        {
            if (lstMap[i].usMapNo != 1)
                continue;
            stMapInfo sMap = sLast.eType == stMapInfo.e_Type.guild_newraid && sLast.iCondition == lstMap[i].iCondition ? sLast : lstMap[i];
            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(iCell, sMap), false);

            if (iCell < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_newraid_boss_element(Clone)", iCell)) == null)
            {
                m_CUI.AddDynamicUI(m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, iCell), strUIGrid, iCell.ToString());
                m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, iCell).SetIndex(iCell.ToString());
            }
            iCell++;
        }

        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
    }

    /// <summary>
    /// The chosen boss becomes the raid's map. A boss other than the one kept, or one that has fallen,
    /// comes at its full HP (new raid table FullHP) and the guild hears that a raid is open (chat 408);
    /// the same boss keeps the HP it has left. The raid panel then shows it.
    /// </summary>
    void EH_btn_SelectBoss(object data)
    {
        if (m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stMapInfo sMapInfo = (stMapInfo)m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);
        CNewRaidControl pNewRaidControl = (CNewRaidControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_NEWRAID_CONTROL);
        stNewRaidInfo pRaidInfo = pNewRaidControl.getNewRaidInfo(sMapInfo.iIndex);

        CGlobalUI pGlobal = CSingleton<CGlobalUI>.Instance;
        pGlobal.iSelectMap = sMapInfo.iIndex;
        if (pGlobal.m_iNewRaidMonsterIndex != pRaidInfo.iMonsterIndex || pGlobal.m_biNewRaidMonsterRestHP <= 0)
        {
            pGlobal.m_iNewRaidMonsterIndex = pRaidInfo.iMonsterIndex;
            pGlobal.m_biNewRaidMonsterRestHP = pRaidInfo.biFullHP;
            ((ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT)).SendC_CS_GUILD_NEWRAID_ALARM(false);
        }

        CChildUI pRaidUI = m_CUI.GetChildUI(EChildID.guildNewRaid);
        if (pRaidUI != null)
            ((CChildNewGuildRaidUI)pRaidUI).Start();
        else
            m_CUI.EH_btn_GoGuildNewRaid();
    }
}
