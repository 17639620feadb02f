/*
 * Lists guild raid bosses in a scrolling popup. Start creates or reuses the panel, wires the close
 * button and starts InitScroll. InitScroll fills a reusable grid with guild raid boss maps whose
 * usMapNo is 1 and restores the saved horizontal scroll position. EH_btn_SelectBoss stores the
 * chosen map in CGlobalUI, starts the raid through m_CUI and saves the scroll x back to CGlobalUI.
 * The handler writes fselect_guild_raid_boss_PanelX and InitScroll reads it on the next opening,
 * and the account is then saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CChildGuildRaidBossUI : CChildUI
{
	private void OnDestroy()
	{

	}

	private void Awake()
	{
	}



    public void Start()
	{
        string postFix = "_boss";

        if (m_CUI.GetUI(m_CUI.SbString("popup_guild_raid_boss_panel(Clone)" + postFix)) == null)
        {
            var BossPop = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_raid_boss_panel")) as GameObject;
            m_CUI.AddDynamicUI(BossPop.transform, "Anchor", postFix);
            m_CUI.AddPopupUI(BossPop.name, EChildID.guildRaidBoss);
        }
        else
            m_CUI.SetPopupChildID("popup_guild_raid_boss_panel(Clone)" + postFix, EChildID.guildRaidBoss);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", postFix), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", postFix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // Runs as a coroutine, so the grid is filled after a yield rather than inside Start.
        StartCoroutine(InitScroll(0.0f));
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{

	}

    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_boss";

        string strUIGrid = m_CUI.SbString("select_guild_raid_boss_grid", strIndex);

        // Stops if the grid widget does not exist.
        if (m_CUI.GetUI(strUIGrid) == null)
            yield break;

        // Reads the count of cell objects before clearing, so it limits which cells get a new
        // element below.
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

        m_CUI.UIReuseGridClearItem(strUIGrid, false);



        CMapControl ctrlMap = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        List<stMapInfo> stMap = new List<stMapInfo>(ctrlMap.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.boss, stMapInfo.e_Type.guild_raid));

        // Keeps only entries with usMapNo 1. Decrementing i re-checks the element that slid into
        // the removed slot, so [1, 2, 1] becomes [1, 1].
        for (int i = 0; i < stMap.Count; ++i)
        {
            if (stMap[i].usMapNo != 1)
            {
                stMap.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < stMap.Count; ++i)
        {
            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, stMap[i]), false);


            // Creates a cell element only for indexes below the cell count that have none yet.
            // Later items get data but no new element here.
            if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_raid_boss_element(Clone)", i)) == null)
            {
                m_CUI.AddDynamicUI(m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i), strUIGrid, i.ToString());
                m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i).SetIndex(i.ToString());
            }
        }

        // Only x is restored; y and z keep the view's last position.
        Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_guild_raid_boss_Panel", strIndex));
        v3LastPos.x = CSingleton<CGlobalUI>.Instance.fselect_guild_raid_boss_PanelX;
        m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("select_guild_raid_boss_Panel", strIndex), v3LastPos);

        // Pushes the added data into the visible cells.
        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
    }
   
    void EH_btn_SelectBoss(object data)
    {
        // Ignores buttons without map data attached.
        if (m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stMapInfo szMapName = (stMapInfo)m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CMapControl map = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
        // A return of 0 means no map was chosen before in this zone, so the entry's own index is
        // used instead.
        int iLastMapNo = map.GetSelectMapGuildRaid(szMapName.usZoneNo);

        if (iLastMapNo == 0)
        {
            iLastMapNo = szMapName.iIndex;
        }

        CSingleton<CGlobalUI>.Instance.iSelectMap = iLastMapNo;

        m_CUI.EH_btn_GoGuildRaid();
        
        string strIndex = "_boss";

        // Saves the scroll x so InitScroll can restore it the next time the list opens.
        CSingleton<CGlobalUI>.Instance.fselect_guild_raid_boss_PanelX = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_guild_raid_boss_Panel", strIndex)).x;

        CSingleton<CFileControl>.Instance.SaveAccount();
    }
}
