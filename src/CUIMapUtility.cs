/*
 * Shows a guild raid ranking popup. Start creates the popup prefab, or reuses one with the
 * "_newraidrank" suffix, then wires its close button and requests ranking data. The response
 * handler groups the "RANK" rows by summon sequence into m_dicRankStatInfo, gives each group a
 * numbered tab button and hides the unused tabs up to 10. InitScroll highlights the selected tab
 * and refills the reusable grid with that group's rows. EH_btn_Select_Seq changes the selection
 * and reruns InitScroll.
 */
using UnityEngine;
using System.Collections;

public class CChildUINewGuildRaidRankUI : CChildUI
{
	/// <summary>
	/// Summon sequence whose rows fill the grid. 0 means none is chosen yet; the first RANK row
	/// with a positive sequence sets it.
	/// </summary>
	private long m_lSelectSummonSeq = 0;
	/// <summary>
	/// 1-based number of the highlighted tab, matching N in Btt_tab_time_N.
	/// </summary>
	private int m_iBtnNum = 1;
    /// <summary>
    /// Ranking rows grouped by summon sequence, kept in server order within each group. Cleared and
    /// rebuilt on every response.
    /// </summary>
    System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<cRankStatInfo>> m_dicRankStatInfo = new System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<cRankStatInfo>>();

    #region null값 유효성 체크 없는 함수


    void OnDestroy()
    {
    }

    void Awake()
    {
    }

    public void Start()
    {
        string ident = "_newraidrank";
        // The instantiated prefab keeps Unity's "(Clone)" name, so this lookup finds a copy from
        // an earlier opening instead of instantiating a second one.
        if (m_CUI.GetUI(m_CUI.SbString("popup_newraid_rank_panel(Clone)", ident)) == null)
        {
            GameObject newObj = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_newraid_rank_panel"));
            m_CUI.AddDynamicUI(newObj.transform, "Anchor", ident);
            m_CUI.AddPopupUI(newObj.name, EChildID.guildNewRaidRank);
        }
        else
            m_CUI.SetPopupChildID(m_CUI.SbString("popup_newraid_rank_panel(Clone)", ident), EChildID.guildNewRaidRank);

        // The close button calls RemovePopupUI on the parent UI.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", ident), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", ident), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        getNewRaidRankInfo();        
    }

    void getNewRaidRankInfo()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Without a guild nothing is requested, so the tabs and grid keep their prefab state.
        if (pUserInfo.pGuild == null)
            return;

        WWWForm zForm = new WWWForm();
        zForm.AddField("cmd", "guildnewraidrank");
        zForm.AddField("guildseq", pUserInfo.pGuild.lGuildSeq.ToString());

        // ResponseNewRaidRankInfo receives the raw reply text.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, zForm.data, ResponseNewRaidRankInfo, false, 35007, 0f));

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
    }

    public void ResponseNewRaidRankInfo(string data)
    {
        // Closes the empty popup that was shown when the request was sent.
        m_CUI.EH_btn_popup_empty();

        string ident = "_newraidrank";

        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(data);
        m_dicRankStatInfo.Clear();
        // The reply is walked as a two-level array. Only entries whose strSection is RANK are
        // used.
        for (int i = 0; i < jsonNode.Count; i++)
        {
            for (int j = 0; j < jsonNode[i].Count; j++)
            {
                switch ((string)jsonNode[i][j]["strSection"])
                {
                    case "RANK":
                        {
                            cRankStatInfo rank_Data = new cRankStatInfo();
                            rank_Data.lSummonMonSeq = long.Parse((string)jsonNode[i][j]["lSummonMonSeq"]);
                            rank_Data.biDamage = new ScottGarland.BigInteger((string)jsonNode[i][j]["biDamage"]);
                            // Five character ids are stored in order, iCharacter0 through
                            // iCharacter4.
                            rank_Data.lstCharacter.Add(int.Parse((string)jsonNode[i][j]["iCharacter0"]));
                            rank_Data.lstCharacter.Add(int.Parse((string)jsonNode[i][j]["iCharacter1"]));
                            rank_Data.lstCharacter.Add(int.Parse((string)jsonNode[i][j]["iCharacter2"]));
                            rank_Data.lstCharacter.Add(int.Parse((string)jsonNode[i][j]["iCharacter3"]));
                            rank_Data.lstCharacter.Add(int.Parse((string)jsonNode[i][j]["iCharacter4"]));
                            rank_Data.iEmblem = int.Parse((string)jsonNode[i][j]["iEmblem"]);
                            rank_Data.strNick = (string)jsonNode[i][j]["strNick"];
                            // The first row seen for a sequence creates that sequence's list.
                            if (m_dicRankStatInfo.ContainsKey(rank_Data.lSummonMonSeq) == false)
                            {
                                System.Collections.Generic.List<cRankStatInfo> lstRank = new System.Collections.Generic.List<cRankStatInfo>();
                                m_dicRankStatInfo.Add(rank_Data.lSummonMonSeq, lstRank);
                            }

                            m_dicRankStatInfo[rank_Data.lSummonMonSeq].Add(rank_Data);

                            if(m_lSelectSummonSeq == 0 && rank_Data.lSummonMonSeq > 0)
                                m_lSelectSummonSeq = rank_Data.lSummonMonSeq;
                        }
                        break;                    
                }
            }
        }

        int iCount = 1;
        // Tab numbers follow the dictionary's key order. Each button stores its key and tab number
        // for EH_btn_Select_Seq to read back. For example, three sequences fill tabs 1 to 3 and
        // leave iCount at 4.
        foreach(long key in m_dicRankStatInfo.Keys)
        {
            m_CUI.EditButtonLinkScript("Btt_tab_time_" + iCount + ident, this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction("Btt_tab_time_" + iCount + ident, "EH_btn_Select_Seq", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData("Btt_tab_time_" + iCount + ident, key, UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData2("Btt_tab_time_" + iCount + ident, iCount, UIButtonMessage.Trigger.OnClick);
            iCount++;
        }
        // Hides tabs iCount through 10; with three groups, that is tabs 4 to 10.
        for (int i = iCount; i < 11; i++)
        {
            m_CUI.ActiveUI("Btt_tab_time_" + i + ident, false);            
        }
        // If iCount is still 1, no RANK row arrived, so the empty-ranking label is shown.
        m_CUI.ActiveUI("txt_rank_none_user" + ident, iCount == 1);

        StartCoroutine(InitScroll(0f));
    }

    void EH_btn_Select_Seq(object data)
    {
        // data is the clicked GameObject. A button with no stored sequence is ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        long lSeq = (long)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        int iBtnNum = (int)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        m_iBtnNum = iBtnNum;
        m_lSelectSummonSeq = lSeq;
        StartCoroutine(InitScroll(0f));
    }
    IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_newraidrank";

        string strUIGrid = m_CUI.SbString("select_newraid_rank_grid", strIndex);
        if (m_CUI.GetUI(strUIGrid) == null)
            yield break;

        // Highlight markers are named with the tab number times 1000, so tab 2 pairs with
        // seleted_tab_time_attack_2000. Only visible tabs are changed.
        for (int i = 1; i < 11; i++)
        {
            if (m_CUI.GetActiveUI("Btt_tab_time_" + i + strIndex))
            {
                m_CUI.ActiveUI("seleted_tab_time_attack_" + (i * 1000) + strIndex, (m_iBtnNum == i));                
            }
        }

        // Dynamic UI is registered only for cell indexes within the grid's cell count that are not
        // yet registered. This lets a tab switch reuse existing cells.
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        int iCellNum = 0;
        m_CUI.UIReuseGridClearItem(strUIGrid, false);

        // If the selected sequence has no rows, for example while it is still 0, the grid stays
        // cleared.
        if (m_dicRankStatInfo.ContainsKey(m_lSelectSummonSeq))
        {
            for (int i = 0; i < m_dicRankStatInfo[m_lSelectSummonSeq].Count; i++)
            {
                m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(iCellNum, m_dicRankStatInfo[m_lSelectSummonSeq][i], i, null), false);

                if (iCellNum < iCellCount && m_CUI.GetUI(m_CUI.SbString("newraid_rank_element(Clone)", iCellNum)) == null)
                {
                    UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, iCellNum);
                    m_CUI.AddDynamicUI(pCell, strUIGrid, "" + iCellNum);
                    pCell.SetIndex(iCellNum.ToString());
                }

                iCellNum++;
            }
        }

        // Pushes the rows into the cells after all items have been added.
        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
    }
    #endregion null값 유효성 체크 없는 함수
}

/// <summary>
/// One ranking row from the reply. Damage is parsed from a string into a BigInteger.
/// </summary>
class cRankStatInfo
{
	public long lSummonMonSeq;
	public ScottGarland.BigInteger biDamage = 0;
    public int iEmblem;
	public System.Collections.Generic.List<int> lstCharacter = new System.Collections.Generic.List<int>();
    public string strNick = string.Empty;
}
