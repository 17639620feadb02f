/*
 * Drives the stage ranking popup: it builds or reuses the popup panel, wires its tab buttons, and
 * shows ranking rows for the ranking category held in COptionControl. The three tab handlers store
 * the clicked scope (world or nation), period or ranking type in COptionControl, save the account,
 * redraw the tab highlights through RefreshTab and call StageRankManager.newInstance.Init again.
 * Grouped ranking types (time attack, team power, hell gate, hell gate clear) keep their last
 * concrete sub-type in separate option fields. Both EH_btn_SetTabType and RefreshTab swap a group
 * value for that remembered sub-type. InitScroll fills the reusable grid from StageRankManager's
 * list after a delay and then calls DisplayUserRank, which draws the player's own row through
 * DiplayElement under the suffix "-1".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Popup controller with no fields of its own: every method fetches COptionControl through
/// CSingleton&lt;CClient&gt; and reads the current selection from it, so the option object is the
/// only shared state between the handlers, RefreshTab, InitScroll and the row drawing.
/// </summary>
public class CChildStageRankUI : CChildUI 
{
	public CChildStageRankUI(){}

	void OnDestroy()
	{
		
	}

	void Awake()
	{
	}

	// Use this for initialization
	public void Start()
	{
		// Suffix added to nearly every popup control name; the panel is registered with
		// AddDynamicUI under this suffix, so every lookup in this class passes the same string.
		string strIndex = "_stage_rank";

		// The panel is instantiated only once; when a clone is already registered under this name
		// it is just re-tagged with the stageRank child ID, so reopening the popup does not create
		// a second panel.
		if( m_CUI.GetUI( "popup_stage_rank_panel(Clone)" + strIndex ) == null )
		{
			// Loads the panel prefab and instantiates it, then hands it to AddDynamicUI with
			// "Anchor" and the suffix and registers it as a popup with the stageRank child ID.
			GameObject goUIObject = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_stage_rank_panel"));
			m_CUI.AddDynamicUI( goUIObject.transform, "Anchor", strIndex );
			m_CUI.AddPopupUI( goUIObject.name, CChildUI.EChildID.stageRank );
		}
		else
		{
			m_CUI.SetPopupChildID( "popup_stage_rank_panel(Clone)" + strIndex, CChildUI.EChildID.stageRank );
		}
		
		// The close button targets m_CUI itself and calls its RemovePopupUI by name, unlike the
		// tab buttons below, which target this component.
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close", strIndex ), m_CUI, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close", strIndex ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
		
		// Each tab button gets three settings: the target object, the handler method name as a
		// string, and an enum value stored as its click data. The handlers read that value back
		// with GetUIData keyed by the button's GameObject name and cast it, so the method names
		// and the stored enum types here must stay in step with the handlers.
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_world", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_world", strIndex ), "EH_btn_SetTabWorld", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_world", strIndex ), COptionControl.e_RankWorld.world, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_nation", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_nation", strIndex ), "EH_btn_SetTabWorld", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_nation", strIndex ), COptionControl.e_RankWorld.nation, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_all", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		// All three period tabs share EH_btn_SetTabWeek; only the stored e_RankWeek value tells
		// them apart.
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_all", strIndex ), "EH_btn_SetTabWeek", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_all", strIndex ), COptionControl.e_RankWeek.all, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_this_week", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_this_week", strIndex ), "EH_btn_SetTabWeek", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_this_week", strIndex ), COptionControl.e_RankWeek.this_week, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_last_week", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_last_week", strIndex ), "EH_btn_SetTabWeek", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_last_week", strIndex ), COptionControl.e_RankWeek.last_week, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_type_stage", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_type_stage", strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_type_stage", strIndex ), COptionControl.e_RankType.stage, UIButtonMessage.Trigger.OnClick );
		
		// The team power, hell gate and time attack tabs store their group value rather than a
		// concrete sub-type; EH_btn_SetTabType replaces it with the sub-type remembered in
		// COptionControl.
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_type_power", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_type_power", strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_type_power", strIndex ), COptionControl.e_RankType.team_power, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_type_time", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_type_time", strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_type_time", strIndex ), COptionControl.e_RankType.connect_time, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_type_hellgate", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_type_hellgate", strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_type_hellgate", strIndex ), COptionControl.e_RankType.hell_gate, UIButtonMessage.Trigger.OnClick );
		
		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_type_time_attack", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_type_time_attack", strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_type_time_attack", strIndex ), COptionControl.e_RankType.time_attack, UIButtonMessage.Trigger.OnClick );
		
		// One button per time attack sub-type, from time_attack_1 through time_attack_20. The
		// number put into the name is ((int)i - 4) * 1000, so an enum value of 6 gives 2000;
		// RefreshTab builds the highlight names with the same formula, and both must agree.
		for(COptionControl.e_RankType i = COptionControl.e_RankType.time_attack_1; i <= COptionControl.e_RankType.time_attack_20; ++i)
		{
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_time_attack_", ( (int)i - 4 ) * 1000, strIndex ), this, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_time_attack_", ( (int)i - 4 ) * 1000, strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_time_attack_", ( (int)i - 4 ) * 1000, strIndex ), i, UIButtonMessage.Trigger.OnClick );
		}

		m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_rank_type_guild_level", strIndex ), this, UIButtonMessage.Trigger.OnClick );
		m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_rank_type_guild_level", strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
		m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_rank_type_guild_level", strIndex ), COptionControl.e_RankType.guild_level, UIButtonMessage.Trigger.OnClick );

		// Enum ToString yields the member name, so team_power_basic is wired to the button named
		// from "Btt_tab_", "team_power_basic" and the suffix; each member from team_power_basic
		// through team_power_level gets one.
		for(COptionControl.e_RankType i = COptionControl.e_RankType.team_power_basic; i <= COptionControl.e_RankType.team_power_level; ++i)
		{
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_", i.ToString(), strIndex ), this, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_", i.ToString(), strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_", i.ToString(), strIndex ), i, UIButtonMessage.Trigger.OnClick );
		}

		// Same member-name wiring for each value from hell_gate_damage through hell_gate_clear_6,
		// all routed to EH_btn_SetTabType.
		for(COptionControl.e_RankType i = COptionControl.e_RankType.hell_gate_damage; i <= COptionControl.e_RankType.hell_gate_clear_6; ++i)
		{
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_tab_", i.ToString(), strIndex ), this, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_tab_", i.ToString(), strIndex ), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData( m_CUI.SbString( "Btt_tab_", i.ToString(), strIndex ), i, UIButtonMessage.Trigger.OnClick );
		}

		// The empty-list notice starts hidden; InitScroll turns it on when the fetched ranking
		// list has no entries.
		m_CUI.ActiveUI( m_CUI.SbString( "txt_rank_none", strIndex ), false );

		// The player's country code comes from CGlobalUI; a null or empty value falls back to
		// "KR". The nation tab shows "flag_" plus the code when CheckFlag accepts it, otherwise
		// the generic "flag_00" sprite.
		string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
		if(string.IsNullOrEmpty(strCountry))
			strCountry = "KR";

		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		if(pLangControl.CheckFlag(strCountry))
		{
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_tab_rank_nation", strIndex ), m_CUI.SbString( "flag_", strCountry ) );
		}
		else
		{
			m_CUI.EditUISprite( m_CUI.SbString( "sprite_tab_rank_nation", strIndex ), "flag_00" );
		}

		// RefreshTab runs before Init, so a group value left in eRankType (team_power, hell_gate,
		// hell_gate_clear) has already been replaced by its remembered sub-type when the ranking
		// manager is initialised.
		RefreshTab();

		StageRankManager.newInstance.Init();
	}
	
	// Update is called once per frame
	void Update()
	{	
	}

	/// <summary>
	/// Handles both the world and the nation tab. data is the clicked button's GameObject, and its
	/// name keys the e_RankWorld value stored in Start.
	/// </summary>
	void EH_btn_SetTabWorld( object data )
	{
		// A button with no stored click data is ignored.
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
		{
			return;
		}

		COptionControl.e_RankWorld eRankWorld = (COptionControl.e_RankWorld)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );

		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );

		// Clicking the tab that is already selected does nothing: no save, no redraw and no new
		// Init.
		if( pOptionControl.eRankWorld == eRankWorld)
		{
			return;
		}

		pOptionControl.eRankWorld = eRankWorld;
		// The new scope is saved with the account before the highlights are redrawn and the
		// ranking manager is re-initialised for that scope.
		CSingleton<CFileControl>.Instance.SaveAccount();

		RefreshTab();

		StageRankManager.newInstance.Init();
	}

	/// <summary>
	/// Same flow as EH_btn_SetTabWorld, for the all / this week / last week period kept in
	/// eRankWeek.
	/// </summary>
	void EH_btn_SetTabWeek( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
		{
			return;
		}
		
		COptionControl.e_RankWeek eRankWeek = (COptionControl.e_RankWeek)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		
		if( pOptionControl.eRankWeek == eRankWeek)
		{
			return;
		}
		
		pOptionControl.eRankWeek = eRankWeek;
		CSingleton<CFileControl>.Instance.SaveAccount();
		
		RefreshTab();
		
		StageRankManager.newInstance.Init();
	}

	/// <summary>
	/// Handles every ranking-type button. A concrete sub-type is written back to its group's memory
	/// field, and a group value is swapped for the remembered sub-type before it is stored as
	/// eRankType.
	/// </summary>
	void EH_btn_SetTabType( object data )
	{
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
		{
			return;
		}
		
		COptionControl.e_RankType eRankType = (COptionControl.e_RankType)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );
		
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		
		// The duplicate check compares the raw clicked value before any group resolution. Because
		// eRankType holds resolved values, clicking a group tab while one of its sub-types is
		// shown passes this check and then reselects the remembered sub-type.
		if( pOptionControl.eRankType == eRankType)
		{
			return;
		}

		// Time attack group tab: replaced by eTimeAttack. Any time_attack_1..time_attack_20 value,
		// clicked directly or just resolved, is stored back into eTimeAttack as the new remembered
		// choice.
		if(eRankType == COptionControl.e_RankType.time_attack)
		{
			eRankType = pOptionControl.eTimeAttack;
		}
		if(eRankType >= COptionControl.e_RankType.time_attack_1 && eRankType <= COptionControl.e_RankType.time_attack_20)
		{
			pOptionControl.eTimeAttack = eRankType;
		}

		// Same pattern for team power: the group tab becomes eTeamPower, and a value in
		// team_power_basic..team_power_level is remembered there.
		if(eRankType == COptionControl.e_RankType.team_power)
		{
			eRankType = pOptionControl.eTeamPower;
		}
		if(eRankType >= COptionControl.e_RankType.team_power_basic && eRankType <= COptionControl.e_RankType.team_power_level)
		{
			pOptionControl.eTeamPower = eRankType;
		}

		// Hell gate resolves in two steps, and the order of these blocks matters. The group tab
		// becomes eHellGate, which is stored back when it lies in the range
		// hell_gate_damage..hell_gate_clear; if the result is hell_gate_clear, the next block
		// swaps it for eHellClear. Example: with eHellGate = hell_gate_clear and eHellClear =
		// hell_gate_clear_3, clicking the hell gate tab ends with eRankType = hell_gate_clear_3.
		if(eRankType == COptionControl.e_RankType.hell_gate)
		{
			eRankType = pOptionControl.eHellGate;
		}
		if(eRankType >= COptionControl.e_RankType.hell_gate_damage && eRankType <= COptionControl.e_RankType.hell_gate_clear)
		{
			pOptionControl.eHellGate = eRankType;
		}

		// Clicking the clear tab directly also passes the block above, so eHellGate remembers
		// hell_gate_clear. Here the value becomes the remembered clear level, and any concrete
		// hell_gate_clear_0..hell_gate_clear_6 is kept in eHellClear.
		if(eRankType == COptionControl.e_RankType.hell_gate_clear)
		{
			eRankType = pOptionControl.eHellClear;
		}
		if(eRankType >= COptionControl.e_RankType.hell_gate_clear_0 && eRankType <= COptionControl.e_RankType.hell_gate_clear_6)
		{
			pOptionControl.eHellClear = eRankType;
		}

		// Only the resolved value is stored as eRankType; it is then saved, redrawn and
		// re-initialised like the other tabs.
		pOptionControl.eRankType = eRankType;
		CSingleton<CFileControl>.Instance.SaveAccount();
		
		RefreshTab();
		
		StageRankManager.newInstance.Init();
	}

	/// <summary>
	/// Redraws the selection markers and the per-type controls from the option state. It first
	/// normalises eRankType in place: team_power becomes eTeamPower, then hell_gate becomes
	/// eHellGate, then hell_gate_clear becomes eHellClear. Because of that order, a hell gate
	/// choice stored as hell_gate_clear ends on a concrete clear level. These writes change
	/// COptionControl but are not saved here.
	/// </summary>
	void RefreshTab()
	{
		string strIndex = "_stage_rank";

		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );


		if(pOptionControl.eRankType == COptionControl.e_RankType.team_power)
		{
			pOptionControl.eRankType = pOptionControl.eTeamPower;
		}

		if(pOptionControl.eRankType == COptionControl.e_RankType.hell_gate)
		{
			pOptionControl.eRankType = pOptionControl.eHellGate;
		}

		if(pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear)
		{
			pOptionControl.eRankType = pOptionControl.eHellClear;
		}


		// Markers are set from boolean comparisons, so when eRankWorld holds world or nation
		// exactly one of the two markers is active; the three period markers work the same way
		// with eRankWeek.
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_world", strIndex ), pOptionControl.eRankWorld == COptionControl.e_RankWorld.world );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_nation", strIndex ), pOptionControl.eRankWorld == COptionControl.e_RankWorld.nation );

		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_all", strIndex ), pOptionControl.eRankWeek == COptionControl.e_RankWeek.all );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_this_week", strIndex ), pOptionControl.eRankWeek == COptionControl.e_RankWeek.this_week );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_last_week", strIndex ), pOptionControl.eRankWeek == COptionControl.e_RankWeek.last_week );

		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_type_stage", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.stage );
		// Group tabs stay highlighted for any member of their range: team power for
		// team_power_basic..team_power_level, hell gate for hell_gate_damage..hell_gate_clear_6,
		// time attack for time_attack_1..time_attack_20.
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_type_power", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.team_power_basic && pOptionControl.eRankType <= COptionControl.e_RankType.team_power_level );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_type_time", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.connect_time );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_type_hellgate", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.hell_gate_damage && pOptionControl.eRankType <= COptionControl.e_RankType.hell_gate_clear_6 );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_type_time_attack", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.time_attack_1 && pOptionControl.eRankType <= COptionControl.e_RankType.time_attack_20 );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_rank_type_guild_level", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.guild_level );

		// Each explanation text is tied to one type or range; of the shown types, only stage, the
		// team power range, connect time, hell gate damage and guild level have one.
		m_CUI.ActiveUI( m_CUI.SbString( "txt_popup_rank_exp", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.stage );
		m_CUI.ActiveUI( m_CUI.SbString( "txt_popup_rank_exp02", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.team_power_basic && pOptionControl.eRankType <= COptionControl.e_RankType.team_power_level );
		m_CUI.ActiveUI( m_CUI.SbString( "txt_popup_rank_exp03", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.connect_time );
		m_CUI.ActiveUI( m_CUI.SbString( "txt_popup_rank_exp04", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_damage );
		m_CUI.ActiveUI( m_CUI.SbString( "txt_popup_rank_exp05", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.guild_level );
		// The sub-selector buttons appear only while a member of their group is selected.
		// btt_set_hellgate is shown for hell gate damage and for every clear level;
		// btt_set_hell_gate_clear is shown only for the clear levels.
		m_CUI.ActiveUI( m_CUI.SbString( "btt_set_time_attack_stage", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.time_attack_1 && pOptionControl.eRankType <= COptionControl.e_RankType.time_attack_20 );
		m_CUI.ActiveUI( m_CUI.SbString( "btt_set_team_power", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.team_power_basic && pOptionControl.eRankType <= COptionControl.e_RankType.team_power_level );
		m_CUI.ActiveUI( m_CUI.SbString( "btt_set_hell_gate_clear", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.hell_gate_clear_0 && pOptionControl.eRankType <= COptionControl.e_RankType.hell_gate_clear_6 );
		m_CUI.ActiveUI( m_CUI.SbString( "btt_set_hellgate", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_damage || (pOptionControl.eRankType >= COptionControl.e_RankType.hell_gate_clear_0 && pOptionControl.eRankType <= COptionControl.e_RankType.hell_gate_clear_6));

		// Sub-tab highlight names are built the same way as the buttons in Start: the ((int)i - 4)
		// * 1000 number for time attack and the enum member name for the others. Exactly the
		// sub-tab equal to eRankType is lit.
		for(COptionControl.e_RankType i = COptionControl.e_RankType.time_attack_1; i <= COptionControl.e_RankType.time_attack_20; ++i)
		{
			m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_time_attack_", ( (int)i - 4 ) * 1000, strIndex ), pOptionControl.eRankType == i );
		}

		for(COptionControl.e_RankType i = COptionControl.e_RankType.team_power_basic; i <= COptionControl.e_RankType.team_power_level; ++i)
		{
			m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_", i.ToString(), strIndex ), pOptionControl.eRankType == i );
		}

		// The clear tab stays highlighted for every clear level, while the loop below lights only
		// the sub-tab of the matching clear level.
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_hell_gate_damage", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_damage );
		m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_hell_gate_clear", strIndex ), pOptionControl.eRankType >= COptionControl.e_RankType.hell_gate_clear_0 && pOptionControl.eRankType <= COptionControl.e_RankType.hell_gate_clear_6 );
		for(COptionControl.e_RankType i = COptionControl.e_RankType.hell_gate_clear_0; i <= COptionControl.e_RankType.hell_gate_clear_6; ++i)
		{
			m_CUI.ActiveUI( m_CUI.SbString( "seleted_tab_", i.ToString(), strIndex ), pOptionControl.eRankType == i );
		}
	}

	/// <summary>
	/// Coroutine that fills the ranking list. It waits fDelay seconds, then chooses the grid and
	/// row prefab name by type: hell gate damage and the clear levels use the hellgate grid,
	/// guild_level uses the guild grid, and every other type keeps the stage grid.
	/// </summary>
	public IEnumerator InitScroll( float fDelay )
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_stage_rank";
		string strUIGrid = m_CUI.SbString( "select_stage_rank_grid", strIndex );
		string strElement = "stage_rank_element";

		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		switch( pOptionControl.eRankType )
		{
		case COptionControl.e_RankType.hell_gate_damage:
		case COptionControl.e_RankType.hell_gate_clear_0:
		case COptionControl.e_RankType.hell_gate_clear_1:
		case COptionControl.e_RankType.hell_gate_clear_2:
		case COptionControl.e_RankType.hell_gate_clear_3:
		case COptionControl.e_RankType.hell_gate_clear_4:
		case COptionControl.e_RankType.hell_gate_clear_5:
		case COptionControl.e_RankType.hell_gate_clear_6:
			strUIGrid = m_CUI.SbString( "select_hellgate_rank_grid", strIndex );
			strElement = "hellgate_rank_element";
			break;
		case COptionControl.e_RankType.guild_level:
			strUIGrid = m_CUI.SbString( "select_guild_rank_grid", strIndex );
			strElement = "guild_rank_element";
			break;
		}
				
		// Each scroll set is shown or hidden from the current type; the stage set is activated for
		// stage, connect time and the two team power sub-types.
		m_CUI.ActiveUI( m_CUI.SbString( "stage_scroll_set", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.stage || pOptionControl.eRankType == COptionControl.e_RankType.connect_time || pOptionControl.eRankType == COptionControl.e_RankType.team_power_basic || pOptionControl.eRankType == COptionControl.e_RankType.team_power_level );
		m_CUI.ActiveUI( m_CUI.SbString( "hellgate_scroll_set", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_damage || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_0 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_1 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_2 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_3 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_4 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_5 ||
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_6 );
		m_CUI.ActiveUI( m_CUI.SbString( "guild_scroll_set", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.guild_level );

		// If the chosen grid is not registered, the coroutine ends here, and neither the list nor
		// the player's own row is refreshed.
		if( m_CUI.GetUI( strUIGrid ) == null )
		{
			yield break;
		}

		// An empty list shows the txt_rank_none notice; a non-empty one hides it.
		List<stStageRank> lstRank = StageRankManager.newInstance.GetList();

		m_CUI.ActiveUI( m_CUI.SbString( "txt_rank_none", strIndex ), lstRank.Count == 0 );

		// The cell count is read before the grid is cleared. An item is added for every entry, but
		// a cell is registered only for indices below the cell count and only when no element
		// clone with that index exists yet. Example: with 25 entries and 8 cells, cells 0..7 are
		// registered on the first fill and none on later refills.
		int iCellCount = m_CUI.GetUIReuseGridCellCount( strUIGrid );

		m_CUI.UIReuseGridClearItem( strUIGrid, false );
		for( int i = 0; i < lstRank.Count; ++i )
		{
			m_CUI.UIReuseGridAddItem( strUIGrid, new CReuseCellData( i, lstRank[i] ), false );
			if( i < iCellCount && m_CUI.GetUI( m_CUI.SbString( strElement, "(Clone)", i ) ) == null )
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell( strUIGrid, i );
				m_CUI.AddDynamicUI( pCell, strUIGrid, i.ToString() );
				pCell.SetIndex( i.ToString() );	
			}
		}

		// Cell data is pushed in one pass after all items have been added, then the player's own
		// row is drawn.
		m_CUI.UIReuseGridUpdateAllCellData( strUIGrid );

		DisplayUserRank();
	}

	/// <summary>
	/// Fills one ranking row. strIndex is the row's name suffix; DisplayUserRank passes "-1" for
	/// the player's own row. strType picks the name family: "stage" by default, "hellgate" for hell
	/// gate damage and clear levels, "guild" for guild_level.
	/// </summary>
	public void DiplayElement( string strIndex, stStageRank sRank )
	{
		CCharacterControl pCharControl = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
		CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
		CAdvanceControl  pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL );

		int iRankTextId = 10011088;
		switch( sRank.iRank )
		{
		case 1:
			iRankTextId = 10011088;
			break;
		case 2:
			iRankTextId = 10011089;
			break;
		case 3:
			iRankTextId = 10011090;
			break;
		default:
			iRankTextId = 10011091;
			break;
		}

		// The first switch sets the column title by type and, for hell gate, toggles between the
		// title and clear labels. It also changes strType, which every later name in this method
		// uses.
		string strType = "stage";

		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		switch( pOptionControl.eRankType )
		{
		case COptionControl.e_RankType.stage:
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_title", strIndex ), 30100013 );
			break;
		case COptionControl.e_RankType.team_power:
		case COptionControl.e_RankType.team_power_basic:
		case COptionControl.e_RankType.team_power_level:
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_title", strIndex ), 30100015 );
			break;
		case COptionControl.e_RankType.connect_time:
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_title", strIndex ), 30100014 );
			break;
		case COptionControl.e_RankType.hell_gate_damage:
			strType = "hellgate";
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_title", strIndex ), 20001554 );
			m_CUI.ActiveUI( m_CUI.SbString( "txt_", strType, "_title", strIndex ), true );
			m_CUI.ActiveUI( m_CUI.SbString( "txt_", strType, "_clear", strIndex ), false );
			break;
		case COptionControl.e_RankType.hell_gate_clear_0:
		case COptionControl.e_RankType.hell_gate_clear_1:
		case COptionControl.e_RankType.hell_gate_clear_2:
		case COptionControl.e_RankType.hell_gate_clear_3:
		case COptionControl.e_RankType.hell_gate_clear_4:
		case COptionControl.e_RankType.hell_gate_clear_5:
		case COptionControl.e_RankType.hell_gate_clear_6:
			strType = "hellgate";
			m_CUI.ActiveUI( m_CUI.SbString( "txt_", strType, "_title", strIndex ), false );
			m_CUI.ActiveUI( m_CUI.SbString( "txt_", strType, "_clear", strIndex ), true );
			break;
		case COptionControl.e_RankType.time_attack_1:
		case COptionControl.e_RankType.time_attack_2:
		case COptionControl.e_RankType.time_attack_3:
		case COptionControl.e_RankType.time_attack_4:
		case COptionControl.e_RankType.time_attack_5:
		case COptionControl.e_RankType.time_attack_6:
		case COptionControl.e_RankType.time_attack_7:
		case COptionControl.e_RankType.time_attack_8:
		case COptionControl.e_RankType.time_attack_9:
		case COptionControl.e_RankType.time_attack_10:
		case COptionControl.e_RankType.time_attack_11:
		case COptionControl.e_RankType.time_attack_12:
		case COptionControl.e_RankType.time_attack_13:
		case COptionControl.e_RankType.time_attack_14:
		case COptionControl.e_RankType.time_attack_15:
		case COptionControl.e_RankType.time_attack_16:
		case COptionControl.e_RankType.time_attack_17:
		case COptionControl.e_RankType.time_attack_18:
		case COptionControl.e_RankType.time_attack_19:
		case COptionControl.e_RankType.time_attack_20:
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_title", strIndex ), 31900094 );
			break;
		case COptionControl.e_RankType.guild_level:
			strType = "guild";
			// Guild rows show the guild name and the mark sprite built from "guild_mark_" and
			// strGuildMark; the nickname still goes to the name label below.
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_name_g", strIndex ), sRank.strName );

			m_CUI.EditUISprite( m_CUI.SbString( strType, "_mark", strIndex ), m_CUI.SbString( "guild_mark_", sRank.strGuildMark ) );
			break;
		}
		// The rank goes through InsertComma, and the nickname fills the name label for every type.
		m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_rank", strIndex ), m_CUI.SbString(m_CUI.InsertComma( sRank.iRank.ToString() )) );
		m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_name", strIndex ), sRank.strNick );

		switch( pOptionControl.eRankType )
		{
		case COptionControl.e_RankType.stage:
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.InsertComma( sRank.lValue.ToString() ) );
			break;
		case COptionControl.e_RankType.team_power:
		case COptionControl.e_RankType.team_power_basic:
		case COptionControl.e_RankType.team_power_level:
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.InsertAlphabet( sRank.lValue.ToString(), 0, true ) );
			break;
		case COptionControl.e_RankType.connect_time:
			// Connect time is stored in minutes: 600,000,000 ticks of 100 ns make one minute.
			// Days, Hours and Minutes are components, so 1505 shows 1 day, 1 hour, 5 minutes. With
			// zero days the day part is dropped; with zero hours the hour part is dropped too.
			System.TimeSpan sTime = new System.TimeSpan(sRank.lValue * 600000000L);
			string strHour = sTime.Hours.ToString();
			string strMinute = sTime.Minutes.ToString();
			if(sTime.Days != 0)
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( sTime.Days, pLangControl.GetText(10010731), " ", strHour, pLangControl.GetText(10010732), " ", strMinute, pLangControl.GetText(10010733) ) );
			else if(sTime.Hours != 0)
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( strHour, pLangControl.GetText(10010732), " ", strMinute, pLangControl.GetText(10010733) ) );
			else
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( strMinute, pLangControl.GetText(10010733) ) );
			break;
		case COptionControl.e_RankType.hell_gate_damage:
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( m_CUI.InsertAlphabet( sRank.lValue.ToString(), 0, false ), "%" ) );
			break;
		case COptionControl.e_RankType.hell_gate_clear_0:
		case COptionControl.e_RankType.hell_gate_clear_1:
		case COptionControl.e_RankType.hell_gate_clear_2:
		case COptionControl.e_RankType.hell_gate_clear_3:
		case COptionControl.e_RankType.hell_gate_clear_4:
		case COptionControl.e_RankType.hell_gate_clear_5:
		case COptionControl.e_RankType.hell_gate_clear_6:
			// Clear levels show difficulty, colour and clear time. Difficulty 0 is treated as 1,
			// then btDifficult - 1 indexes CDefine.iDifficultName, and an index past the table
			// keeps the default text id. The time is lValue seconds shown as minutes and seconds,
			// each padded to two digits: 125 gives [02:05]. Minutes are not wrapped into hours, so
			// 6000 gives [100:00].
			int iDifficult = 30007009;
			if( sRank.btDifficult == 0 )
				sRank.btDifficult = 1;
			if( sRank.btDifficult - 1 < CDefine.iDifficultName.Length )
				iDifficult = CDefine.iDifficultName[sRank.btDifficult - 1];
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_clear", strIndex ), iDifficult );
			m_CUI.SetColor( m_CUI.SbString( "txt_", strType, "_clear", strIndex ), pAdvanceControl.GetMasteryColor(sRank.btDifficult) );
			string strTimeM = (sRank.lValue / 60).ToString();
			if(strTimeM.Length == 1)
				strTimeM = "0" + strTimeM;
			string strTimeS = (sRank.lValue % 60).ToString();
			if(strTimeS.Length == 1)
				strTimeS = "0" + strTimeS;
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString("[", strTimeM, ":", strTimeS, "]" ) );
			break;
		case COptionControl.e_RankType.time_attack_1:
		case COptionControl.e_RankType.time_attack_2:
		case COptionControl.e_RankType.time_attack_3:
		case COptionControl.e_RankType.time_attack_4:
		case COptionControl.e_RankType.time_attack_5:
		case COptionControl.e_RankType.time_attack_6:
		case COptionControl.e_RankType.time_attack_7:
		case COptionControl.e_RankType.time_attack_8:
		case COptionControl.e_RankType.time_attack_9:
		case COptionControl.e_RankType.time_attack_10:
		case COptionControl.e_RankType.time_attack_11:
		case COptionControl.e_RankType.time_attack_12:
		case COptionControl.e_RankType.time_attack_13:
		case COptionControl.e_RankType.time_attack_14:
		case COptionControl.e_RankType.time_attack_15:
		case COptionControl.e_RankType.time_attack_16:
		case COptionControl.e_RankType.time_attack_17:
		case COptionControl.e_RankType.time_attack_18:
		case COptionControl.e_RankType.time_attack_19:
		case COptionControl.e_RankType.time_attack_20:
			// Time attack values are seconds (10,000,000 ticks per second). The largest non-zero
			// unit sets the layout: 3725 gives 1 hour 2 minutes 5 seconds, and 45 shows only the
			// seconds part.
			System.TimeSpan sTime2 = new System.TimeSpan(sRank.lValue * 10000000L);
			string strHour2 = sTime2.Hours.ToString();
			string strMinute2 = sTime2.Minutes.ToString();
			string strSecond2 = sTime2.Seconds.ToString();
			if(sTime2.Days != 0)
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( sTime2.Days, pLangControl.GetText(10010731), " ", strHour2, pLangControl.GetText(10010732), " ", strMinute2, pLangControl.GetText(10010733), " ", strSecond2, pLangControl.GetText(10010730) ) );
			else if(sTime2.Hours != 0)
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( strHour2, pLangControl.GetText(10010732), " ", strMinute2, pLangControl.GetText(10010733), " ", strSecond2, pLangControl.GetText(10010730) ) );
			else if(sTime2.Minutes != 0)
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( strMinute2, pLangControl.GetText(10010733), " ", strSecond2, pLangControl.GetText(10010730) ) );
			else
				m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( strSecond2, pLangControl.GetText(10010730) ) );
			break;
		case COptionControl.e_RankType.guild_level:
			// Guild level is shown as "Lv." followed by lValue.
			m_CUI.EditUILabelText( m_CUI.SbString( "txt_", strType, "_no", strIndex ), m_CUI.SbString( "Lv.", sRank.lValue ) );
			break;
		}

		// The row flag is "flag_" plus the row's country code when CheckFlag accepts it, otherwise
		// "flag_00".
		if(pLangControl.CheckFlag(sRank.strCountry))
		{
			m_CUI.EditUISprite( m_CUI.SbString( "image_", strType, "_nation", strIndex ), m_CUI.SbString( "flag_", sRank.strCountry ) );
		}
		else
		{
			m_CUI.EditUISprite( m_CUI.SbString( "image_", strType, "_nation", strIndex ), "flag_00" );
		}

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		// The emblem icon comes from CItemControl.GetEmblem for the row's emblem id.
		cEmblem pEmblem = pItemControl.GetEmblem( sRank.iEmblem );
		m_CUI.EditUISprite( m_CUI.SbString( "image_", strType, "_emblem", strIndex ), pEmblem.strIcon );

		// Rows with a guild sequence above zero link the guild element button to
		// GuildManager.newInstance's EH_btn_guild_info, passing that sequence as click data. Other
		// rows show character portraits instead.
		if(sRank.lGuildSeq > 0)
		{
			m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_guild_rank_element", strIndex ), GuildManager.newInstance, UIButtonMessage.Trigger.OnClick );
			m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_guild_rank_element", strIndex ), "EH_btn_guild_info", UIButtonMessage.Trigger.OnClick );
			m_CUI.SetUIData( m_CUI.SbString( "Btt_guild_rank_element", strIndex ), sRank.lGuildSeq, UIButtonMessage.Trigger.OnClick );
		}
		else
		{

			// Ten slots are processed every time. 99 marks an empty slot: it is used when
			// lstCharacter is null or shorter than the slot index, and it hides that slot's
			// button. A list of 3 codes shows slots 0..2 and hides slots 3..9.
			for(byte i = 0; i < 10; ++i)
			{
				int iCharCode = 99;
				if( sRank.lstCharacter != null && i < sRank.lstCharacter.Count )
				{
					iCharCode = sRank.lstCharacter[i];
				}

				m_CUI.ActiveUI( m_CUI.SbString( "Btt_", strType, "_rank_element", i, strIndex ), iCharCode != 99 );

				if( iCharCode != 99 )
				{
					stCharacterInfo sInfo = pCharControl.GetCharacterInfo( iCharCode );
					m_CUI.EditUISprite( m_CUI.SbString( "char_", strType, "_image", i, strIndex ), sInfo.strIcon );
				}
			}
		}

		// Only for the player's own row: a rank of 0 shows the txt_rank_none_user text and hides
		// the row element clone, and any other rank does the reverse.
		if(strIndex == "-1")
		{
			m_CUI.ActiveUI( m_CUI.SbString( "txt_rank_none_user", strIndex ), sRank.iRank == 0 );
			m_CUI.ActiveUI( m_CUI.SbString( strType, "_rank_element(Clone)", -1 ), sRank.iRank != 0 );
		}
	}


	/// <summary>
	/// Draws the player's own ranking row. It picks the prefab and name family by type the same way
	/// InitScroll does, returns if the matching user parent is not registered, and shows only the
	/// parent that fits the current type.
	/// </summary>
	void DisplayUserRank()
	{
		string strElemente = "stage_rank_element";
		string strType = "stage";
		
		COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );
		switch( pOptionControl.eRankType )
		{
		case COptionControl.e_RankType.hell_gate_damage:
		case COptionControl.e_RankType.hell_gate_clear_0:
		case COptionControl.e_RankType.hell_gate_clear_1:
		case COptionControl.e_RankType.hell_gate_clear_2:
		case COptionControl.e_RankType.hell_gate_clear_3:
		case COptionControl.e_RankType.hell_gate_clear_4:
		case COptionControl.e_RankType.hell_gate_clear_5:
		case COptionControl.e_RankType.hell_gate_clear_6:
			strElemente = "hellgate_rank_element";
			strType = "hellgate";
			break;
		case COptionControl.e_RankType.guild_level:
			strElemente = "guild_rank_element";
			strType = "guild";
			break;
		}

		string strIndex = "_stage_rank";
		if( m_CUI.GetUI( m_CUI.SbString( "user_", strType, "_rank_parent", strIndex ) ) == null )
		{
			return;
		}

		m_CUI.ActiveUI( m_CUI.SbString( "user_stage_rank_parent", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.stage || pOptionControl.eRankType == COptionControl.e_RankType.connect_time || pOptionControl.eRankType == COptionControl.e_RankType.team_power_basic || pOptionControl.eRankType == COptionControl.e_RankType.team_power_level );
		m_CUI.ActiveUI( m_CUI.SbString( "user_hellgate_rank_parent", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_damage || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_0 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_1 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_2 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_3 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_4 || 
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_5 ||
		               pOptionControl.eRankType == COptionControl.e_RankType.hell_gate_clear_6 );
		m_CUI.ActiveUI( m_CUI.SbString( "user_guild_rank_parent", strIndex ), pOptionControl.eRankType == COptionControl.e_RankType.guild_level );

		// The prefab is loaded on each call but instantiated only when no clone with suffix -1 is
		// registered. Later calls reuse that clone and just refill it.
		GameObject goUIRankNum = (GameObject)ResourceSwitcher.Load("Prefabs/UI/"+strElemente);
		
		GameObject goRankElement = null;

		int iRankIndex = -1;

		if(m_CUI.GetUI( strElemente  + "(Clone)" + iRankIndex) == null)
		{
			goRankElement = (GameObject)Instantiate(goUIRankNum);
			m_CUI.AddDynamicUI(goRankElement.transform, m_CUI.SbString( "user_", strType, "_rank_parent", strIndex ), iRankIndex.ToString() );
		}

		// Fills the row from StageRankManager.newInstance.GetUser() under suffix "-1", which also
		// turns on DiplayElement's rank-0 handling.
		DiplayElement( iRankIndex.ToString(), StageRankManager.newInstance.GetUser() );
	}
}
