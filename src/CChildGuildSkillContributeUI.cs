/*
 * Shows the contribution tab of the guild skill popup. It builds or reuses the panel, wires the
 * three tab buttons and nine level buttons, lists guild skills in a horizontal grid, and fetches a
 * per-level contribution ranking from the account server. Selection state lives on the shared
 * CGlobalUI singleton (eGuildSkillHelpTab, iSelectGuildSkillHelp, iGuildSkillContributeLevel), so
 * a change of tab, skill or level is written there first and then redrawn. ResetLevelTab sends the
 * request; ResponseGuildSkillContributeGet refills m_lstContributeRank and starts InitScroll2,
 * which rebuilds the ranking grid from that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class CChildGuildSkillContributeUI : CChildUI
{
	/// <summary>
	/// Ranking rows from the last server reply, kept in reply order; cleared at the start of each
	/// reply and read by InitScroll2 to fill the list grid.
	/// </summary>
	List<cContributeRank> m_lstContributeRank = new List<cContributeRank>();
	
	public CChildGuildSkillContributeUI()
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
		// The help and spirit panels are removed before this one is shown, so a tab switch
		// replaces the panel instead of stacking it.
		StartCoroutine(m_CUI.RemovePopupUI((0.0f), "popup_guild_skill_help_panel"));
		StartCoroutine(m_CUI.RemovePopupUI((0.0f), "popup_guild_skill_spirit_panel"));

		// Every UI name here carries the "_contribute" suffix, which keeps these objects apart
		// from the same-named objects of the help panel, which uses "_help".
		string strIndex = "_contribute";
		// The panel is instantiated only once; on a later Start the existing clone is kept and
		// only its popup child ID is set again to guildSkillContribute.
		if (m_CUI.GetUI(m_CUI.SbString("popup_guild_skill_contribute_panel(Clone)" + strIndex)) == null)
		{
			GameObject gameObject = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_skill_contribute_panel")) as GameObject;
			m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(gameObject.name, EChildID.guildSkillContribute);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_guild_skill_contribute_panel(Clone)" + strIndex, EChildID.guildSkillContribute);
		}

		m_CUI.SetTweenerEnable(m_CUI.SbString("popup_guild_skill_help_set", strIndex), CSingleton<CGlobalUI>.Instance.bGuildSkillHelpTween, false);
		// Close goes to the shared UI's RemovePopupUI, while the tab buttons below go to this
		// script.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		// Each tab button calls EH_btn_SelectTab and carries its tab enum as click data, which the
		// handler reads back by the button's name.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_help", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_help", strIndex), "EH_btn_SelectTab", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_help", strIndex), CGlobalUI.e_GuildSkillHelpTab.help, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_contribute", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_contribute", strIndex), "EH_btn_SelectTab", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_contribute", strIndex), CGlobalUI.e_GuildSkillHelpTab.contribute, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_spirit", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_spirit", strIndex), "EH_btn_SelectTab", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_spirit", strIndex), CGlobalUI.e_GuildSkillHelpTab.spirit, UIButtonMessage.Trigger.OnClick);

		// Tab highlights are set first, then the level buttons and the ranking request. InitScroll
		// waits on WaitForSeconds before touching the grid, so it runs after Start has returned.
		ResetSelectTab();
		ResetLevelTab();
		StartCoroutine(InitScroll((0.0f)));
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
	}

	/// <summary>
	/// Handles a click on any of the three tab buttons; data is the clicked GameObject, and its
	/// name keys the enum stored by SetUIData in Start. A click on the active tab, or on an object
	/// without stored data, does nothing.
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

		// The new tab is stored and saved with the account before control passes to
		// m_CUI.EH_btn_GoGuildSkillHelp.
		CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab = eTab;
		CSingleton<CFileControl>.Instance.SaveAccount();

		m_CUI.EH_btn_GoGuildSkillHelp(null);
	}

	/// <summary>
	/// Shows the selection background whose tab matches the stored tab and hides the other two.
	/// </summary>
	void ResetSelectTab()
	{
		string strIndex = "_contribute";
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_help_select", strIndex), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.help, false);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_contribute_select", strIndex), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.contribute, false);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_spirit_select", strIndex), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.spirit, false);
	}

	/// <summary>
	/// Rebuilds the nine level buttons for the selected guild skill and requests the ranking for
	/// the selected level. Without a guild or guild skill data it returns before touching any
	/// button or sending anything.
	/// </summary>
	void ResetLevelTab()
	{
		string strIndex = "_contribute";
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = pUserInfo.pGuild;
		if (pGuild == null)
		{
			return;
		}

		cGuild.cGSkill pGuildSkill = pGuild.pGSkill;
		if (pGuildSkill == null)
		{
			return;
		}

		cGuild.cSkill pSkill = pGuildSkill.GetGuildSkill(CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp);

		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

		int iGuildSkillLevel = 0;
		int iGuildSkillLevelMax = 0;

		// When the guild has no entry for the selected skill, the stored level is reset to 0, so
		// only button 0 stays enabled.
		if (pSkill == null)
		{
			CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel = 0;
		}
		else
		{
			// The highest enabled index is the skill's level, capped at max - 1 and floored at 0.
			// Example: level 12 with max 9 gives 8; level 12 with max 0 gives -1, raised to 0;
			// level 4 with max 9 stays 4.
			iGuildSkillLevelMax = pSkillControl.GetGuildSkillMaxLevel(pSkill.iIndex);

			iGuildSkillLevel = pSkill.iLevel;
			if (iGuildSkillLevel > iGuildSkillLevelMax - 1)
			{
				iGuildSkillLevel = iGuildSkillLevelMax - 1;
				if (iGuildSkillLevel < 0)
				{
					iGuildSkillLevel = 0;
				}
			}
		}

		// The stored selection is lowered to the highest enabled index but never raised, so a
		// saved level 6 becomes 4 when only 0 to 4 are enabled.
		if (iGuildSkillLevel < CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel)
		{
			CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel = iGuildSkillLevel;
		}

		// Button i, for i from 0 to 8, carries i as click data for EH_btn_Level. It is enabled
		// only when i <= iGuildSkillLevel and shows text 32100506 with [value] replaced by i + 1,
		// so button 0 reads 1.
		for (int i = 0; i < 9; i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_tab_guild_skill_level_", i, strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_tab_guild_skill_level_", i, strIndex), "EH_btn_Level", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("Btt_tab_guild_skill_level_", i, strIndex), i, UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_tab_guild_skill_level_", i, strIndex), i <= iGuildSkillLevel, false);
			m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_guild_skill_level_", i, strIndex), pLangControl.GetText(32100506).Replace("[value]", (i + 1).ToString()));
			m_CUI.ActiveUI(m_CUI.SbString("seleted_tab_guild_skill_level_", i, strIndex), i == CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel, false);
		}

		// The request carries the user, the guild, the selected skill index and the already
		// clamped level; the reply goes to ResponseGuildSkillContributeGet.
		WWWForm form = new WWWForm();
		form.AddField("cmd", "guildskillcontributeget");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("guildseq", pGuild.lGuildSeq.ToString());
		form.AddField("index", CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp);
		form.AddField("level", CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, this.ResponseGuildSkillContributeGet, false, 32801, 0f));

		// NGUIPopupSetEmpty here is paired with EH_btn_popup_empty, which is the first call in
		// ResponseGuildSkillContributeGet.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	/// <summary>
	/// Reads the reply as an array of arrays of objects, each tagged by strSection. RESULT sets
	/// iResultCode, RANK adds one row, and any other tag is skipped.
	/// </summary>
	void ResponseGuildSkillContributeGet(string data)
	{
		m_CUI.EH_btn_popup_empty();

		int iResultCode = 0;
		m_lstContributeRank.Clear();

		// Ranks follow reply order starting at 1, so the third RANK object gets rank 3 whatever
		// its counts.
		int iRank = 1;

		JSONNode jsonNode = JSONNode.Parse(data);
		for (int i = 0; i < jsonNode.Count; i++)
		{
			for (int j = 0; j < jsonNode[i].Count; j++)
			{
				string sName = jsonNode[i][j]["strSection"];
				switch (sName)
				{
					case "RESULT":
						{
							// int.Parse, long.Parse and DateTime.Parse throw on text they cannot
							// read, which ends the handler before InitScroll2 is started.
							iResultCode = int.Parse(jsonNode[i][j]["iResultCode"]);
							break;
						}
					case "RANK":
						{
							cContributeRank addRank = new cContributeRank();
							addRank.lUserSeq = long.Parse(jsonNode[i][j]["lUserSeq"]);
							addRank.strNick = jsonNode[i][j]["strNick"];
							addRank.iEmblem = int.Parse(jsonNode[i][j]["iEmblem"]);
							addRank.iCountTypeA = int.Parse(jsonNode[i][j]["iCountTypeA"]);
							addRank.iCountTypeB = int.Parse(jsonNode[i][j]["iCountTypeB"]);
							addRank.iCountTypeC = int.Parse(jsonNode[i][j]["iCountTypeC"]);
							addRank.iExperience = int.Parse(jsonNode[i][j]["iExperience"]);
							addRank.dtDate = DateTime.Parse(jsonNode[i][j]["dtDate"]);
							addRank.iRank = iRank;

							// A blank nickname is replaced by "player" plus the user sequence, so
							// user 1234 shows as player1234.
							if (string.IsNullOrEmpty(addRank.strNick))
								addRank.strNick = "player" + addRank.lUserSeq;

							iRank++;

							m_lstContributeRank.Add(addRank);
							break;
						}
				}
			}
		}

		StartCoroutine(InitScroll2(0.0f));
	}
	
	/// <summary>
	/// Handles a level button click. The button's int click data becomes the stored level, which is
	/// saved with the account and then drives ResetLevelTab, so each new level sends a fresh
	/// ranking request. Clicking the current level does nothing.
	/// </summary>
	void EH_btn_Level(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		int iTab = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel == iTab)
		{
			return;
		}

		CSingleton<CGlobalUI>.Instance.iGuildSkillContributeLevel = iTab;
		CSingleton<CFileControl>.Instance.SaveAccount();

		ResetLevelTab();
	}

	/// <summary>
	/// Fills the skill button grid with one item per entry of lstGuildSkillInfo, then scrolls it
	/// toward the selected skill.
	/// </summary>
	private IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_contribute";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_button_grid", strIndex);
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}

		// The cell count is read before the items are cleared. A cell object is created only for
		// the first iCellCount rows, and only when no clone with that index exists yet, so
		// existing cells are reused.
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
		// When the selected index is above 5, the view moves left by 200 for each index past 5, so
		// index 7 gives x = -400. Otherwise the saved position is kept.
		if (CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp > 5)
		{
			v3LastPos.x = (-200) * (CSingleton<CGlobalUI>.Instance.iSelectGuildSkillHelp - 5);
		}

		// x is then held between 0 and -(cell width * skill count) - view width. With width 200,
		// 10 skills and view width 800 the floor is -2800, so -400 is kept.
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
	/// Rebuilds the ranking grid from m_lstContributeRank and shows the empty label only when the
	/// list has no rows.
	/// </summary>
	private IEnumerator InitScroll2(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_contribute";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_list_grid", strIndex);
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}

		m_CUI.ActiveUI(m_CUI.SbString("Label_tab_guild_skill_level_empty", strIndex), m_lstContributeRank.Count == 0);

		// Cells are reused as in InitScroll: a cell object is created only for the first
		// iCellCount rows that have no clone yet.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid, false);

		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		for (int i = 0; i < m_lstContributeRank.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, m_lstContributeRank[i], null, null), false);

			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_skill_contribute_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell cell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(cell, strUIGrid, i.ToString());
				cell.SetIndex(i.ToString());
			}
		}

		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Revalidates every cell of the skill button grid; ResetDisplay2 does the same for the ranking
	/// grid.
	/// </summary>
	public void ResetDisplay()
	{
		string strIndex = "_contribute";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_button_grid", strIndex);
		m_CUI.UIReuseGridAllValidate(strUIGrid);
	}

	public void ResetDisplay2()
	{
		string strIndex = "_contribute";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_list_grid", strIndex);
		m_CUI.UIReuseGridAllValidate(strUIGrid);
	}

	/// <summary>
	/// Handles a guild skill selection whose click data is a cGuildSkillInfo. Choosing the current
	/// skill again does nothing. Otherwise the new iIndex is stored, the button grid is
	/// revalidated, and ResetLevelTab re-clamps the level and requests that skill's ranking.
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
		ResetLevelTab();
	}

	/// <summary>
	/// One ranking row as parsed from a RANK object; iRank is its position in the reply.
	/// </summary>
	public class cContributeRank
	{
		public string strNick = string.Empty;
		public long lUserSeq = 0;
		public int iEmblem = 0;
		public int iCountTypeA = 0;
		public int iCountTypeB = 0;
		public int iCountTypeC = 0;
		public int iExperience = 0;
		public DateTime dtDate = new DateTime();
		public int iRank = 0;

		/// <summary>
		/// Total contribution is the sum of the three counts, so 2, 3 and 5 give 10.
		/// </summary>
		public int GetCount()
		{
			return (iCountTypeA + iCountTypeB + iCountTypeC);
		}
	}
}
