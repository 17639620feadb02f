using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mission (quest) list panel that the lobby's quest button opens: one CReuseCellUIQuestElement
/// row per quest under way or done, and a cleared quest's reward is claimed from its row.
/// </summary>
public class CChildMissionMarkUI : CChildUI
{
	const string POSTFIX = "_mission";

	void Start()
	{
		if (m_CUI.GetUI("popup_quest_panel(Clone)" + POSTFIX) == null)
		{
			GameObject goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_quest_panel"));
			m_CUI.AddDynamicUI(goPopup.transform, "Anchor", POSTFIX);
			m_CUI.AddPopupUI(goPopup.name, EChildID.missionMark);
		}
		m_CUI.EditButtonLinkScript("Btt_close" + POSTFIX, m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_close" + POSTFIX, "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		ResetDisplay();
	}

	/// <summary>Rebuilds the rows: the visible quests that have a progress record.</summary>
	public void ResetDisplay()
	{
		string strUIGrid = "select_quest_grid" + POSTFIX;
		if (m_CUI.GetUI(strUIGrid) == null)
			return;

		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		List<stQuest> lstQuest = pQuestControl.GetListQuest().FindAll(q => q.eQuestType != CQuestControl.e_QuestType.unvisible && pUserInfo.QuestProcessInfo(q.iIndex).iIndex != 0);

		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid, false);
		for (int i = 0; i < lstQuest.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, lstQuest[i], null, null), false);
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("quest_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell uiCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(uiCell, strUIGrid, i.ToString());
				uiCell.SetIndex(i.ToString());
			}
		}
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>A row's claim button: grants a cleared quest's reward once, then saves.</summary>
	void RequestQuestItem(object data)
	{
		stQuestProcess progress = m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) as stQuestProcess;
		if (progress == null || progress.iIndex == 0 || !progress.bClear || progress.bReward)
			return;

		CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessReward(progress.iIndex);
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);
		ResetDisplay();
	}
}
