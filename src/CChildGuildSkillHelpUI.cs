/*
 * Shows the help tab of the guild skill popup. It builds or reuses the panel, wires the same three
 * tab buttons as the contribution tab, lists guild skills in a horizontal grid, shows the selected
 * skill's two explanation texts and lists that skill's level rows. The selected tab and skill are
 * read from and written to the CGlobalUI singleton. Selecting a skill refreshes the button grid,
 * the texts and the level list, in that order.
 */
using System.Collections;

using UnityEngine;



public class CChildGuildSkillHelpUI : CChildUI
{
    public CChildGuildSkillHelpUI()
    {

    }

	void OnDestroy()
	{
	}

    void Awake()
    {
    }

	public void Start()
	{
		// The contribute and spirit panels are removed first, so this tab's panel replaces them
		// instead of stacking on them.
		StartCoroutine(m_CUI.RemovePopupUI((0.0f), "popup_guild_skill_contribute_panel"));
		StartCoroutine(m_CUI.RemovePopupUI((0.0f), "popup_guild_skill_spirit_panel"));

		// The "_help" suffix on every UI name keeps these objects apart from the contribution
		// panel's "_contribute" objects.
		string strIndex = "_help";
		// The panel is created once; later calls keep the existing clone and only set its popup
		// child ID to guildSkillHelp again.
		if (m_CUI.GetUI(m_CUI.SbString("popup_guild_skill_help_panel(Clone)" + strIndex)) == null)
		{
			GameObject gameObject = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_skill_help_panel")) as GameObject;
			m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(gameObject.name, EChildID.guildSkillHelp);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_guild_skill_help_panel(Clone)" + strIndex, EChildID.guildSkillHelp);
		}

		m_CUI.SetTweenerEnable(m_CUI.SbString("popup_guild_skill_help_set", strIndex), CSingleton<CGlobalUI>.Instance.bGuildSkillHelpTween, false);
		// Close goes to the shared UI's RemovePopupUI, while each tab button calls
		// EH_btn_SelectTab with its tab enum as click data.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_help", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_help", strIndex), "EH_btn_SelectTab", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_help", strIndex), CGlobalUI.e_GuildSkillHelpTab.help, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_contribute", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_contribute", strIndex), "EH_btn_SelectTab", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_contribute", strIndex), CGlobalUI.e_GuildSkillHelpTab.contribute, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_spirit", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_spirit", strIndex), "EH_btn_SelectTab", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_spirit", strIndex), CGlobalUI.e_GuildSkillHelpTab.spirit, UIButtonMessage.Trigger.OnClick);

		// Tab highlights and explanation texts are set at once. Both grids are filled by
		// coroutines that wait on WaitForSeconds first, so they run after Start has returned.
		ResetSelectTab();
		ResetDisplayHelp();
		StartCoroutine(InitScroll((0.0f)));
		StartCoroutine(InitScroll2((0.0f)));
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
	}

	/// <summary>
	/// Reads the tab stored under the clicked object's name. A repeat click or missing data does
	/// nothing; otherwise the tab is stored, saved with the account, and
	/// m_CUI.EH_btn_GoGuildSkillHelp is called.
	/// </summary>
	void EH_btn_SelectTab(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		CGlobalUI.e_GuildSkillHelpTab eTab = (CGlobalUI.e_GuildSkillHelpTab)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == eTab)
		{
			return;
		}

		CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab = eTab;
		CSingleton<CFileControl>.Instance.SaveAccount();

		m_CUI.EH_btn_GoGuildSkillHelp(null);
	}

	/// <summary>
	/// Shows the selection background of the stored tab and hides the other two.
	/// </summary>
	void ResetSelectTab()
	{
		string strIndex = "_help";
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_help_select", strIndex), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.help, false);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_contribute_select", strIndex), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.contribute, false);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_spirit_select", strIndex), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.spirit, false);
	}

	private IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_help";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_button_grid", strIndex);
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}

		// The cell count is read before clearing, and a cell object is created only for the first
		// iCellCount rows that have no clone yet.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid, false);

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		for (int i = 0; i < pSkillControl.lstGuildSkillInfo.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, pSkillControl.lstGuildSkillInfo[i], null, null), false);

			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_skill_help_button_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell cell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(cell, strUIGrid, i.ToString());
				cell.SetIndex(i.ToString());
			}
		}

		// left
		UIPanel panel = (UIPanel)m_CUI.GetUI(m_CUI.SbString("select_guild_skill_help_button_Panel", strIndex)).GetComponent(typeof(UIPanel));
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_guild_skill_help_button_Panel", strIndex));
		float fWidth = m_CUI.UIReuseGridGetCellWidth(strUIGrid);
		// The view moves only for a selected index past 3, by 200 per step, so index 5 gives x =
		// -400. Then x is held between 0 and -(cell width * skill count) - view width.
		if (CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp > 3)
		{
			v3LastPos.x = ((-200) * (CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp - 3));
		}

		if (v3LastPos.x > 0)
		{
			v3LastPos.x = 0;
		}
		else if (v3LastPos.x < -(fWidth * pSkillControl.lstGuildSkillInfo.Count) - panel.GetViewSize().x)
		{
			v3LastPos.x = -(fWidth * pSkillControl.lstGuildSkillInfo.Count) - panel.GetViewSize().x;
		}

		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("select_guild_skill_help_button_Panel", strIndex), v3LastPos);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Fills the level list for the selected skill from the level entries whose iIndex matches it,
	/// kept in their stored order.
	/// </summary>
	private IEnumerator InitScroll2(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_help";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_list_grid", strIndex);
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}

		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid, false);

		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		cGuildSkillInfo pGuildSkillInfo = pSkillControl.GetGuildSkillInfo(CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp);
		
		System.Collections.Generic.List<cGuildSkillLevelInfo> lstGuildSkillLevelInfo = new System.Collections.Generic.List<cGuildSkillLevelInfo>();
		for (int i = 0; i < pSkillControl.lstGuildSkillLevelInfo.Count; i++)
		{
			if (pGuildSkillInfo.iIndex == pSkillControl.lstGuildSkillLevelInfo[i].iIndex)
			{
				lstGuildSkillLevelInfo.Add(pSkillControl.lstGuildSkillLevelInfo[i]);
			}
		}

		// A null item is put at row 0 ahead of the levels, so three matching levels give four
		// rows, and level rows start at row 1.
		lstGuildSkillLevelInfo.Insert(0, null);
		for (int i = 0; i < lstGuildSkillLevelInfo.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, lstGuildSkillLevelInfo[i], null, null), false);

			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_skill_help_list_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell cell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(cell, strUIGrid, i.ToString());
				cell.SetIndex(i.ToString());
			}
		}
		

		// left
		UIPanel panel = (UIPanel)m_CUI.GetUI(m_CUI.SbString("select_guild_skill_help_list_Panel", strIndex)).GetComponent(typeof(UIPanel));
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_guild_skill_help_list_Panel", strIndex));
		float fWidth = m_CUI.UIReuseGridGetCellWidth(strUIGrid);
		// The list's scroll x comes from fselect_guild_skill_PanelX, not from the selection. It is
		// clamped with the same bounds as the button grid, which are computed from the skill
		// count.
		v3LastPos.x = CSingleton<CGlobalUI>.Instance.fselect_guild_skill_PanelX;
		if (v3LastPos.x > 0)
		{
			v3LastPos.x = 0;
		}
		else if (v3LastPos.x < -(fWidth * pSkillControl.lstGuildSkillInfo.Count) - panel.GetViewSize().x)
		{
			v3LastPos.x = -(fWidth * pSkillControl.lstGuildSkillInfo.Count) - panel.GetViewSize().x;
		}

		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("select_guild_skill_help_list_Panel", strIndex), v3LastPos);
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Revalidates every cell of the skill button grid; ResetDisplay2 does the same for the level
	/// list grid.
	/// </summary>
	public void ResetDisplay()
	{
		string strIndex = "_help";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_button_grid", strIndex);
		m_CUI.UIReuseGridAllValidate(strUIGrid);
	}

	/// <summary>
	/// Writes the selected skill's iCodeExplain and iCodeExplain2 into the two message labels.
	/// </summary>
	private void ResetDisplayHelp()
	{
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		cGuildSkillInfo pGuildSkillInfo = pSkillControl.GetGuildSkillInfo(CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp);

		string strIndex = "_help";
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_help_message", strIndex), pGuildSkillInfo.iCodeExplain);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_skill_help_message2", strIndex), pGuildSkillInfo.iCodeExplain2);
	}

	public void ResetDisplay2()
	{
		string strIndex = "_help";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_list_grid", strIndex);
		m_CUI.UIReuseGridAllValidate(strUIGrid);
	}

	/// <summary>
	/// Handles a skill button click whose data is a cGuildSkillInfo. Choosing the current skill
	/// again does nothing. Otherwise the new iIndex is stored and the button grid, the explanation
	/// texts and the level list are refreshed, the list through InitScroll2.
	/// </summary>
	void EH_btn_SelectGuildSkillHelp(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		cGuildSkillInfo pGuildSkillInfo = (cGuildSkillInfo)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		int iIndex = pGuildSkillInfo.iIndex;
		if (CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp == iIndex)
		{
			return;
		}

		CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp = iIndex;
		ResetDisplay();
		ResetDisplayHelp();
		StartCoroutine(InitScroll2((0.0f)));
	}
}
