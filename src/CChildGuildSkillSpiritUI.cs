/*
 * Shows the guild skill spirit popup. On Start it removes the help and contribute popups, creates
 * or re-registers the spirit panel, wires the three tab buttons and seven day buttons, then
 * requests ranking data for the selected day. The server reply is parsed into m_lstSpiritRank in
 * arrival order, and InitScroll2 fills a reusable grid from that list. The selected tab and day
 * live in the CGlobalUI singleton and are saved with the account whenever they change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class CChildGuildSkillSpiritUI : CChildUI
{
	/// <summary>
	/// One contributor row built from a RANK section of the reply; iRank is its 1-based position in
	/// reply order, not a value sent by the server.
	/// </summary>
	public class cSpiritRank
	{
		public long lUserSeq;

		public string strNick = string.Empty;

		public int iEmblem;

		public int iExperience;

		public DateTime dtDate;

		public int iRank;
	}

	private List<cSpiritRank> m_lstSpiritRank = new List<cSpiritRank>();

	private void OnDestroy()
	{
	}

	private void Awake()
	{
	}

	public void Start()
	{
		StartCoroutine(m_CUI.RemovePopupUI(0f, "popup_guild_skill_help_panel"));
		StartCoroutine(m_CUI.RemovePopupUI(0f, "popup_guild_skill_contribute_panel"));
		string strIndex = "_spirit";
		// The prefab is instantiated only when no clone with the "_spirit" suffix exists;
		// otherwise the existing panel is registered again under this child ID, so no second panel
		// appears.
		if (m_CUI.GetUI(m_CUI.SbString("popup_guild_skill_spirit_panel(Clone)", strIndex)) == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_skill_spirit_panel"));
			m_CUI.AddDynamicUI(gameObject.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(gameObject.name, CChildUI.EChildID.guildSkillSpirit);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_guild_skill_spirit_panel(Clone)" + strIndex, CChildUI.EChildID.guildSkillSpirit);
		}
		m_CUI.SetTweenerEnable(m_CUI.SbString("popup_guild_skill_help_set", strIndex), CSingleton<CGlobalUI>.Instance.bGuildSkillHelpTween);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_help", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_help", strIndex), "EH_btn_SelectTab");
		// Each tab button stores its enum value as UI data, which EH_btn_SelectTab reads back to
		// learn which tab was clicked.
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_help", strIndex), CGlobalUI.e_GuildSkillHelpTab.help);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_contribute", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_contribute", strIndex), "EH_btn_SelectTab");
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_contribute", strIndex), CGlobalUI.e_GuildSkillHelpTab.contribute);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_guild_skill_spirit", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_guild_skill_spirit", strIndex), "EH_btn_SelectTab");
		m_CUI.SetUIData(m_CUI.SbString("tab_guild_skill_spirit", strIndex), CGlobalUI.e_GuildSkillHelpTab.spirit);
		ResetSelectTab();
		ResetLevelTab();
	}

	public override bool Escape()
	{
		return false;
	}

	private void Update()
	{
	}

	private void EH_btn_SelectTab(object data)
	{
		// Buttons without stored data are ignored.
		if (m_CUI.GetUIData(((GameObject)data).name) == null)
		{
			return;
		}
		CGlobalUI.e_GuildSkillHelpTab e_GuildSkillHelpTab = (CGlobalUI.e_GuildSkillHelpTab)(int)m_CUI.GetUIData(((GameObject)data).name);
		// Clicking the tab already selected does nothing; another tab is saved with the account
		// and handed to m_CUI's guild skill help handler to switch screens.
		if (CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab != e_GuildSkillHelpTab)
		{
			CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab = e_GuildSkillHelpTab;
			CSingleton<CFileControl>.Instance.SaveAccount();
			m_CUI.EH_btn_GoGuildSkillHelp(null);
		}
	}

	private void ResetSelectTab()
	{
		string indexStr = "_spirit";
		// Exactly one select background is shown, the one matching the stored tab.
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_help_select", indexStr), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.help);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_contribute_select", indexStr), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.contribute);
		m_CUI.ActiveUI(m_CUI.SbString("Background_tab_guild_skill_spirit_select", indexStr), CSingleton<CGlobalUI>.Instance.eGuildSkillHelpTab == CGlobalUI.e_GuildSkillHelpTab.spirit);
	}

	private void ResetLevelTab()
	{
		string indexStr = "_spirit";
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild cGuild = pUserInfo.pGuild;
		// Without a guild, nothing is wired and no request is sent.
		if (cGuild == null)
		{
			return;
		}
		DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime();
		// Button i is labelled with the server date i days back; on server date 03/10, button 0
		// shows 03/10 and button 6 shows 03/04. The stored spirit level is an index into these
		// days, and only its button shows the selected marker.
		for (int i = 0; i < 7; i++)
		{
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_tab_guild_skill_level_", i, indexStr), this);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_tab_guild_skill_level_", i, indexStr), "EH_btn_Level");
			m_CUI.SetUIData(m_CUI.SbString("Btt_tab_guild_skill_level_", i, indexStr), i);
			m_CUI.EditUILabelText(m_CUI.SbString("Label_tab_guild_skill_level_", i, indexStr), serverTime.AddDays(-i).ToString("MM/dd"));
			m_CUI.ActiveUI(m_CUI.SbString("seleted_tab_guild_skill_level_", i, indexStr), i == CSingleton<CGlobalUI>.Instance.iGuildSkillSpiritLevel);
		}
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("cmd", "guildskillspiritget");
		wWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		wWWForm.AddField("guildseq", cGuild.lGuildSeq.ToString());
		// Sends the selected day index, 0 to 6.
		wWWForm.AddField("level", CSingleton<CGlobalUI>.Instance.iGuildSkillSpiritLevel);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, ResponseGuildSkillSpiritGet));
		// An empty popup stays up while the request is pending; ResponseGuildSkillSpiritGet closes
		// it with EH_btn_popup_empty.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	private void ResponseGuildSkillSpiritGet(string data)
	{
		m_CUI.EH_btn_popup_empty();
		int iResultCode = 0;
		// Cleared before parsing so a new day's reply replaces the old rows instead of appending
		// to them.
		m_lstSpiritRank.Clear();
		int iRank = 1;
		JSONNode jSONNode = JSON.Parse(data);
		// The reply is an array of arrays of sections, each dispatched by strSection; sections
		// other than RESULT and RANK are skipped.
		for (int i = 0; i < jSONNode.Count; i++)
		{
			for (int j = 0; j < jSONNode[i].Count; j++)
			{
				switch ((string)jSONNode[i][j]["strSection"])
				{
				case "RESULT":
					// int.Parse throws on a non-numeric value, which stops the whole parse before
					// the grid is filled.
					iResultCode = int.Parse((string)jSONNode[i][j]["iResultCode"]);
					break;
				case "RANK":
				{
					cSpiritRank cSpiritRank = new cSpiritRank();
					cSpiritRank.lUserSeq = long.Parse((string)jSONNode[i][j]["lUserSeq"]);
					cSpiritRank.strNick = (string)jSONNode[i][j]["strNick"];
					cSpiritRank.iEmblem = int.Parse((string)jSONNode[i][j]["iEmblem"]);
					cSpiritRank.iExperience = int.Parse((string)jSONNode[i][j]["iExperience"]);
					cSpiritRank.dtDate = DateTime.Parse((string)jSONNode[i][j]["dtDate"]);
					// Ranks count from 1 across all outer groups in the order RANK sections
					// arrive.
					cSpiritRank.iRank = iRank;
					// A blank nickname falls back to "player" plus the user sequence, so user 42
					// becomes "player42".
					if (string.IsNullOrEmpty(cSpiritRank.strNick))
					{
						cSpiritRank.strNick = "player" + cSpiritRank.lUserSeq;
					}
					iRank++;
					m_lstSpiritRank.Add(cSpiritRank);
					break;
				}
				}
			}
		}
		StartCoroutine(InitScroll2(0f));
	}

	/// <summary>
	/// Picking a different day saves it and reruns ResetLevelTab, which moves the marker and
	/// fetches that day's ranking.
	/// </summary>
	private void EH_btn_Level(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name) != null)
		{
			int iLevel = (int)m_CUI.GetUIData(((GameObject)data).name);
			if (CSingleton<CGlobalUI>.Instance.iGuildSkillSpiritLevel != iLevel)
			{
				CSingleton<CGlobalUI>.Instance.iGuildSkillSpiritLevel = iLevel;
				CSingleton<CFileControl>.Instance.SaveAccount();
				ResetLevelTab();
			}
		}
	}

	private IEnumerator InitScroll2(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		string strIndex = "_spirit";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_list_grid", strIndex);
		// Stops when the grid no longer exists, as after the panel has closed.
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}
		// The empty label is shown only when the reply held no RANK rows.
		m_CUI.ActiveUI(m_CUI.SbString("Label_tab_guild_skill_level_empty", strIndex), m_lstSpiritRank.Count == 0);
		// The cell count is read before clearing. Only the first iCellCount items get a view,
		// created once per index if no clone exists; later items are added as data only.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid);
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		for (int i = 0; i < m_lstSpiritRank.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, m_lstSpiritRank[i]));
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_skill_spirit_element(Clone)", i)) == null)
			{
				UIReuseScrollViewCell uIReuseScrollViewCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(uIReuseScrollViewCell, strUIGrid, i.ToString());
				uIReuseScrollViewCell.SetIndex(i.ToString());
			}
		}
		// Pushes the newly added data into every cell view.
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Revalidates the grid's cells against the current list without sending a request or
	/// rebuilding the items.
	/// </summary>
	public void ResetDisplay2()
	{
		string arg = "_spirit";
		string strUIGrid = m_CUI.SbString("select_guild_skill_help_list_grid", arg);
		m_CUI.UIReuseGridAllValidate(strUIGrid);
	}
}
