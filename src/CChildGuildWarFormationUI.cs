/*
 * Drives the guild-war team editing popup: choosing up to five characters, picking a formation,
 * turning their 3D models, and saving the team to the server. Start builds or reuses the popup,
 * drops stored slots whose character can't be found, and copies the stored guild-war team into
 * m_pTeamInfo. Every edit (grid clicks in SetPvpCharacter, taps on a model in EventTouchScreen,
 * formation presses) changes only that working copy and then re-runs PvpCharacterDisp, which loads
 * missing models into m_DicUnit, refreshes labels and team power, and rebuilds the character grid.
 * The user's stored team is replaced only when ResponseGuildWarTeamUpdate receives result code 1
 * for the save request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using ScottGarland;

public class CChildGuildWarFormationUI : CChildUI
{
	/// <summary>
	/// Loaded 3D models keyed by character index, not by slot; RemovePvpMember only acts on
	/// characters that have an entry here.
	/// </summary>
	private Dictionary<int, CUnit> m_DicUnit = new Dictionary<int, CUnit>();
	/// <summary>
	/// Working copy of the team being edited; the stored guild-war team stays untouched until the
	/// server confirms a save.
	/// </summary>
	private cTeamInfo m_pTeamInfo = new cTeamInfo();
	/// <summary>
	/// Scratch team used to hold the stored team while the working team is swapped in for
	/// ResetStatsPoint, then restored.
	/// </summary>
	private cTeamInfo m_pTempTeamInfo = new cTeamInfo();
	/// <summary>
	/// Per-slot drag flags (this one and the four below, slots 0 to 4); each is recomputed only
	/// when the input start position changes.
	/// </summary>
	private bool m_bDragCharacter;
	private bool m_bDragCharacter1;
	private bool m_bDragCharacter2;
	private bool m_bDragCharacter3;
	private bool m_bDragCharacter4;
	/// <summary>
	/// Only x is read; it scales every rotation input.
	/// </summary>
	private Vector2 speed = new Vector2(1, 1);
	/// <summary>
	/// Per-slot spin velocity (this one and the four below); input adds to it and it decays by a
	/// factor of 1.2 each frame.
	/// </summary>
	private float xBack;
	private float xBack1;
	private float xBack2;
	private float xBack3;
	private float xBack4;
	/// <summary>
	/// Last input start position seen; a new value means a new press, which triggers a fresh
	/// raycast.
	/// </summary>
	private Vector2 m_v2DragCharacter = Vector2.zero;
	/// <summary>
	/// False until the first PvpCharacterDisp finishes, so only that first pass staggers model
	/// loading with coroutines.
	/// </summary>
	private bool m_bLoadCharacter;

	void OnDestroy()
	{
		CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
		pVisualManager.OffSetUseVisual();
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Suffix appended to every UI object name this popup uses.
		string strIndex = "_pvp";

		// The prefab is instantiated only once; on later opens the existing clone is reused and
		// just re-tagged with this child ID.
		if(m_CUI.GetUI("demong_guild_war_formation_set(Clone)" + strIndex) == null)
		{		
			GameObject obj = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_guild_war_formation_set"));

			m_CUI.AddDynamicUI(obj.transform, "Anchor", strIndex);
			
			m_CUI.AddPopupUI(obj.name, EChildID.guildWarFormation);
			
		}
		else
		{
			m_CUI.SetPopupChildID("demong_guild_war_formation_set(Clone)" + strIndex, EChildID.guildWarFormation);
		}
		
		// escape
		
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_PvP_setting_set", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		// Close is routed to m_CUI's RemovePopupUI, not to this component, so closing discards
		// unsaved edits in m_pTeamInfo.
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_PvP_setting_set", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	

		// save

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
		// Save is routed to EH_btn_SaveTeam on this component.
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_ok", strIndex), "EH_btn_SaveTeam", UIButtonMessage.Trigger.OnClick);
	
		
		// my emblem

		CUserInfo pMyUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem pEmblem = pItemControl.GetEmblem(pMyUserInfo.iEmblem);
		
		m_CUI.EditUISprite(m_CUI.SbString("image_PvP_emblem", strIndex), pEmblem.strIcon);
		


		// team formation button

		for(e_TeamFormation eFormation = e_TeamFormation.basic; (int)eFormation <= 3; eFormation++) 
		{
			// Each formation button gets press and release handlers that share the formation value
			// as UI data, so the help panel shows while held and hides on release.
			m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_set", (byte)eFormation, strIndex), this, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_set", (byte)eFormation, strIndex), "EH_btn_PressFormationInfo", UIButtonMessage.Trigger.OnPress);
			m_CUI.SetUIData(m_CUI.SbString("formation_set", (byte)eFormation, strIndex), eFormation, UIButtonMessage.Trigger.OnPress);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("formation_set", (byte)eFormation, strIndex), this, UIButtonMessage.Trigger.OnRelease);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("formation_set", (byte)eFormation, strIndex), "EH_btn_ReleaseFormationInfo", UIButtonMessage.Trigger.OnRelease);
			m_CUI.SetUIData(m_CUI.SbString("formation_set", (byte)eFormation, strIndex), eFormation, UIButtonMessage.Trigger.OnRelease);
		}


		// set team
		
		cTeamInfo pTeam = pMyUserInfo.GetTeam(e_TeamType.guild_war);

		// Removes stored slots whose character GetCharacter(index, 0) returns null for; this edits
		// the user's stored team object directly, not a copy.
		for(byte i = 0; i < 5; i++)
		{
			if(pTeam.dicTeamCharacter.ContainsKey(i))
			{
				CCharacter pCharacter = pMyUserInfo.GetCharacter(pTeam.dicTeamCharacter[i].iCharacterIndex, 0);
				if(pCharacter == null) pTeam.RemoveTeamSlot(i);
			}			
		}

		// If nothing is left, four default entries are put into slots 0 to 3 of the stored team
		// before it is copied.
		if(pTeam.CharacterCount() == 0)
		{
			pTeam.AddTeamCharacter(new cTeamCharacter(0, 0, 0));
			pTeam.AddTeamCharacter(new cTeamCharacter(1, 3, 0));
			pTeam.AddTeamCharacter(new cTeamCharacter(2, 1, 0));
			pTeam.AddTeamCharacter(new cTeamCharacter(3, 5, 0));
		}


		// Both copies are tagged guild_war; m_pTeamInfo then takes the pruned stored team as the
		// starting point for editing.
		m_pTempTeamInfo.eTeamType = e_TeamType.guild_war;
		m_pTeamInfo.eTeamType = e_TeamType.guild_war;
		m_pTeamInfo.Copy(pTeam);

		DisplaySelectTeamFormation();

	}
	

	/// <summary>
	/// Pressing a formation button both selects that formation for the working team and fills its
	/// help panel with per-slot bonus text.
	/// </summary>
	void EH_btn_PressFormationInfo(object data)
	{

		GameObject go = (GameObject)data;

		if(m_CUI.GetUIData(go.name, UIButtonMessage.Trigger.OnPress) == null)
		{
			return;
		}

		e_TeamFormation eFormation = (e_TeamFormation)m_CUI.GetUIData(go.name, UIButtonMessage.Trigger.OnPress);
		m_pTeamInfo.eTeamFormation = eFormation;
		DisplaySelectTeamFormation();
		
		string diff = "_pvp";
		m_CUI.ActiveUI(m_CUI.SbString("formation_help_", (byte)eFormation, diff), true);

		CUserInfo pMyUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;	
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);		
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		float fSkillPower = 0;

		// Finds the first member whose character matches the chosen formation (basic with megrez,
		// defense with alcarid, battle with irene) and takes its skill power at slot 21; stays 0
		// if none matches, so no bonus is added below.
		foreach(byte slot in m_pTeamInfo.dicTeamCharacter.Keys)
		{
			CCharacter pCharacterInfo = pMyUserInfo.GetCharacter(m_pTeamInfo.dicTeamCharacter[slot].iCharacterIndex);

			if(pCharacterInfo == null) continue;

			if((m_pTeamInfo.eTeamFormation == e_TeamFormation.basic && pCharacterInfo.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.megrez) ||
				(m_pTeamInfo.eTeamFormation == e_TeamFormation.defense && pCharacterInfo.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.alcarid) ||
					(m_pTeamInfo.eTeamFormation == e_TeamFormation.battle && pCharacterInfo.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene))
			{
				fSkillPower = pCharacterInfo.GetSkillPowerAtSlot(21);
				break;
			}
		}
		
		// For each of the five slots, the base formation value is raised by one passive field
		// times fSkillPower, chosen by btCharCoreSlot. Example: fValue 10, btCharCoreSlot 1,
		// fIncreaseValue 0.5, fSkillPower 4 gives 10 + 0.5 × 4 = 12. Other btCharCoreSlot values
		// add nothing.
		for(byte slot = 0; slot < 5; slot++)
		{
			cFormation pFormationInfo = pAdvanceControl.GetFormation(eFormation, slot);

			if(pFormationInfo == null) continue;	

			float fFormationValue = pFormationInfo.fValue;

			if(fSkillPower > 0)
			{
				stSkillPassive stPassive = pSkillControl.GetSkillPassive(pFormationInfo.iCharCoreSkillIndex);

				switch(pFormationInfo.btCharCoreSlot)
				{
				case 0: fFormationValue += stPassive.fBaseValue * fSkillPower; break;
				case 1: fFormationValue += stPassive.fIncreaseValue * fSkillPower; break;
				case 2: fFormationValue += stPassive.fIncreaseValueMastery * fSkillPower; break;
				}
			}

			string strDesc = pLanguageControl.GetText(pFormationInfo.iCodeName);
			// The value is rounded to two decimals and comma-formatted before replacing the
			// [value1] placeholder.
			strDesc = strDesc.Replace("[value1]", m_CUI.InsertComma(CDefine.ToHalfAdjust(fFormationValue, 2d).ToString()));

			// Text from "->" onward is dropped, so only the part before the marker is shown.
			if(strDesc.Contains("->"))
			{
				strDesc = strDesc.Substring(0, strDesc.IndexOf("->"));
			}
	
			m_CUI.EditUILabelText(m_CUI.SbString("txt_formation_help_set_", (byte)eFormation, "_", slot, diff), strDesc);			
 		}

	}

	
	/// <summary>
	/// Only hides the help panel; the formation chosen on press stays selected.
	/// </summary>
	void EH_btn_ReleaseFormationInfo(object data)
	{
		GameObject go = (GameObject)data;

		if(m_CUI.GetUIData(go.name, UIButtonMessage.Trigger.OnRelease) == null)
		{
			return;
		}

		e_TeamFormation eFormation = (e_TeamFormation)m_CUI.GetUIData(go.name, UIButtonMessage.Trigger.OnRelease);

		string diff = "_pvp";
		m_CUI.ActiveUI(m_CUI.SbString("formation_help_", (byte)eFormation, diff), false);

	}


	/// <summary>
	/// Moves each of the five slot objects over 0.1 seconds to the layout anchors of the current
	/// formation, highlights its button, then redraws the team.
	/// </summary>
	private void DisplaySelectTeamFormation()
	{
		string strIndex = "_pvp";
		
		for(byte i = 0; i < 5; i++)
		{		
			// Anchor names are 1-based while slots are 0-based: slot 0 goes to pos_<formation>_1.
			m_CUI.AddMovingUI(m_CUI.SbString("team_slot", i, strIndex), 0, 0.1f, CUI.E_MOVING_UI_POSITION.E_TARGET, m_CUI.GetLocalPosition(m_CUI.SbString("pos_", (byte)m_pTeamInfo.eTeamFormation, "_", i + 1, strIndex)));
		}

		// Only three highlight objects exist, for basic, battle and defense.
		m_CUI.ActiveUI(m_CUI.SbString("formation_set_select01", strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.basic);
		m_CUI.ActiveUI(m_CUI.SbString("formation_set_select02", strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.battle);
		m_CUI.ActiveUI(m_CUI.SbString("formation_set_select03", strIndex), m_pTeamInfo.eTeamFormation == e_TeamFormation.defense);

		ResetDisplay();
	}

	public void ResetDisplay()
	{
		PvpCharacterDisp();
	}

	/// <summary>
	/// Returns false on every call.
	/// </summary>
	public override bool Escape()
	{
		return false;

	}

	// Update is called once per frame
	void Update()
	{
		// Touch removal runs before rotation, so a model removed this frame is no longer in
		// m_DicUnit when rotation is applied.
		EventTouchScreen();

		UpdateCharacterRotate();
	}
	
	/// <summary>
	/// Turns the slot models around their vertical axis. Screen drags turn only the model under the
	/// press point, while the "3rd axis" input and the arrow keys turn every model. Each slot's
	/// velocity then decays before it is applied.
	/// </summary>
	void UpdateCharacterRotate()
	{

		if(CSingleton<CInput>.Instance.IsCanScreen())
		{	
			Vector2 v2Cur = CSingleton<CInput>.Instance.GetStartPosition();
			
			// Raycasts only on a new press, so a drag keeps turning the model picked at the start
			// even after the pointer leaves it.
			if(m_v2DragCharacter != v2Cur)
			{			
				RaycastHit hit;
				
				Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(new Vector3(v2Cur.x, v2Cur.y)), out hit);
	
				m_bDragCharacter = 0 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(0) && hit.transform != null && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(0)) && hit.transform.name.Contains("character_rotate_set0");
				m_bDragCharacter1 = 1 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(1) && hit.transform != null && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(1)) && hit.transform.name.Contains("character_rotate_set1");
				m_bDragCharacter2 = 2 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(2) && hit.transform != null && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(2)) && hit.transform.name.Contains("character_rotate_set2");
				m_bDragCharacter3 = 3 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(3) && hit.transform != null && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(3)) && hit.transform.name.Contains("character_rotate_set3");
				m_bDragCharacter4 = 4 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(4) && hit.transform != null && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(4)) && hit.transform.name.Contains("character_rotate_set4");
			}

			// Mouse X motion is added only to the velocity of the slot whose drag flag is set.
			if(m_bDragCharacter) xBack += Input.GetAxis("Mouse X") * speed.x;
			if(m_bDragCharacter1) xBack1 += Input.GetAxis("Mouse X") * speed.x;
			if(m_bDragCharacter2) xBack2 += Input.GetAxis("Mouse X") * speed.x;
			if(m_bDragCharacter3) xBack3 += Input.GetAxis("Mouse X") * speed.x;
			if(m_bDragCharacter4) xBack4 += Input.GetAxis("Mouse X") * speed.x;

			m_v2DragCharacter = v2Cur;
		}

		// These inputs are added to all five slots, with no drag needed.
		xBack += Input.GetAxis("3rd axis") * speed.x;
		xBack1 += Input.GetAxis("3rd axis") * speed.x;
		xBack2 += Input.GetAxis("3rd axis") * speed.x;
		xBack3 += Input.GetAxis("3rd axis") * speed.x;
		xBack4 += Input.GetAxis("3rd axis") * speed.x;

		if(Input.GetKey(KeyCode.RightArrow))
		{
			xBack += speed.x * 0.1f;
			xBack1 += speed.x * 0.1f;
			xBack2 += speed.x * 0.1f;
			xBack3 += speed.x * 0.1f;
			xBack4 += speed.x * 0.1f;
		}
		else if(Input.GetKey(KeyCode.LeftArrow))
		{
			xBack -= speed.x * 0.1f;
			xBack1 -= speed.x * 0.1f;
			xBack2 -= speed.x * 0.1f;
			xBack3 -= speed.x * 0.1f;
			xBack4 -= speed.x * 0.1f;
		}

		
		// Damping: a velocity of 1.2 becomes 1.0, then about 0.83, so a spin slows down
		// geometrically once input stops.
		xBack /= 1.2f;
		xBack1 /= 1.2f;
		xBack2 /= 1.2f;
		xBack3 /= 1.2f;
		xBack4 /= 1.2f;

		// Each model turns by minus its velocity in degrees this frame, but only when its slot is
		// filled and its model is loaded.
		if(0 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(0) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(0)))
			m_DicUnit[m_pTeamInfo.GetCharacterIndex(0)].pAnimatorController.gameObject.transform.Rotate(Vector3.up * -xBack);
		if(1 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(1) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(1)))
			m_DicUnit[m_pTeamInfo.GetCharacterIndex(1)].pAnimatorController.gameObject.transform.Rotate(Vector3.up * -xBack1);
		if(2 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(2) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(2)))
			m_DicUnit[m_pTeamInfo.GetCharacterIndex(2)].pAnimatorController.gameObject.transform.Rotate(Vector3.up * -xBack2);
		if(3 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(3) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(3)))
			m_DicUnit[m_pTeamInfo.GetCharacterIndex(3)].pAnimatorController.gameObject.transform.Rotate(Vector3.up * -xBack3);
		if(4 < m_DicUnit.Count && m_pTeamInfo.CheckTeamSlot(4) && m_DicUnit.ContainsKey(m_pTeamInfo.GetCharacterIndex(4)))
			m_DicUnit[m_pTeamInfo.GetCharacterIndex(4)].pAnimatorController.gameObject.transform.Rotate(Vector3.up * -xBack4);
	}


	/// <summary>
	/// Comparison for ascending rank order: ranks 3 and 7 give -4, so a sorts first.
	/// </summary>
	public static int SortByOrder(cPvpRank a, cPvpRank b)
	{
		return (a.iRank - b.iRank);
	}	


	/// <summary>
	/// Redraws the whole team view from m_pTeamInfo: slot visibility, job marks, models, names and
	/// grades, class and league images, team power, the save button, and finally the selection
	/// grid.
	/// </summary>
	private void PvpCharacterDisp()
	{
		bool bActive = true;
		
		string strIndex = "_pvp";

		// Returns early if the popup no longer exists, since this also runs from handlers after
		// edits.
		if(m_CUI.GetUI(m_CUI.SbString("demong_guild_war_formation_set(Clone)" + strIndex)) == null)
		{		
			return;
		}
		
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;			
		int i = 0;
			
		for(byte iSlot = 0; iSlot < 5; iSlot++)
		{
			// bActive is always true, so a slot is shown exactly when CheckTeamSlot is true for
			// it.
			bool bMember = (m_pTeamInfo.CheckTeamSlot(iSlot) == bActive);

			m_CUI.ActiveUI(m_CUI.SbString("character_set", iSlot, strIndex), bMember);

			if(bMember)
			{
				int iCharacterIndex = m_pTeamInfo.GetCharacterIndex(iSlot);
				stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacterIndex);
				
				// The job sprite name joins "job_mark0" with the eTankDeal number; a value of 2
				// gives "job_mark02".
				m_CUI.EditUISprite(m_CUI.SbString("sprite_hero_job_", iSlot, strIndex), "job_mark0" + (int)pCharacterInfo.eTankDeal);
				
				// Only characters with no model in m_DicUnit are loaded. On the first pass each
				// load is delayed by 0.15 s times the count of models queued so far (0, 0.15, 0.3
				// s); later passes load at once.
				if(!m_DicUnit.ContainsKey(pCharacterInfo.iIndex))
				{
					if(!m_bLoadCharacter)
					{
						StartCoroutine( LoadCharacter(i * 0.15f, m_CUI.SbString("character_set", iSlot, strIndex), pCharacterInfo.iIndex) );
					}
					else
					{
						LoadCharacter(m_CUI.SbString("character_set", iSlot, strIndex), pCharacterInfo.iIndex);
					}				
					
					i++;
				}
		
				// Owned characters show their grade and skin name; others show grade 1 and the
				// base character name.
				CCharacter pCharacter = pUserInfo.GetCharacter(pCharacterInfo.iIndex);

				if(pCharacter != null)
				{	
					m_CUI.EditUILabelText(m_CUI.SbString("txt_character_set_star_num", iSlot, strIndex), m_CUI.InsertComma(pCharacter.btGrade.ToString()));
					stSkin sSkinInfo = pCharacterControl.GetSkinInfo(pCharacter.iCharacterIndex, pCharacter.iSkin);
					m_CUI.EditUILabelText(m_CUI.SbString("team_cha_", iSlot, strIndex), sSkinInfo.iNameCode);
				}
				else
				{
					m_CUI.EditUILabelText(m_CUI.SbString("txt_character_set_star_num", iSlot, strIndex), "1");
					m_CUI.EditUILabelText(m_CUI.SbString("team_cha_", iSlot, strIndex), pCharacterInfo.iCodeName);
				}			

			}
		}

		// From now on models are loaded at once rather than staggered.
		m_bLoadCharacter = true;
		
		// With bNewArena the class image comes from the arena rank and the league mark is shown;
		// otherwise the team grade image is used and the league mark is hidden.
		m_CUI.EditUISprite(m_CUI.SbString("image_PvP_class", strIndex), pUserInfo.bNewArena ? CDefine.GetArenaRank((byte)pUserInfo.GetArenaRank()) : m_pTeamInfo.GetTeamGradeImage(pUserInfo));
		m_CUI.ActiveUI(m_CUI.SbString("image_PvP_league", strIndex), pUserInfo.bNewArena);
		m_CUI.EditUISprite(m_CUI.SbString("image_PvP_league", strIndex), pUserInfo.GetLeagueMark());

		cTeamInfo pTeam = pUserInfo.GetTeam(e_TeamType.guild_war);
				
		// Swaps the edited team into the stored team just for the ResetStatsPoint call, then puts
		// the stored team back, so stats follow the edits while the stored team stays unchanged.
		m_pTempTeamInfo.Copy(pTeam);
		pTeam.Copy(m_pTeamInfo);
		pUserInfo.ResetStatsPoint(false, false, e_TeamType.guild_war);	
		pTeam.Copy(m_pTempTeamInfo);
		

		string strTeamPower = m_CUI.InsertAlphabet(m_pTeamInfo.CalcTeamPower(pUserInfo).ToString(), 0, true);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_team_power_num", strIndex), strTeamPower);
		m_CUI.SetColor(m_CUI.SbString("txt_team_power_num", strIndex), pAdvanceControl.GetMasteryColor(strTeamPower));
		
		// Recomputes stats with the two true flags after the swap. The save button is then enabled
		// only when the team has at least one character and differs from the stored guild-war
		// team.
		pUserInfo.ResetStatsPoint(true, true);
		
		// save button

		m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_ok", strIndex), m_pTeamInfo.CharacterCount() > 0 && !pUserInfo.GetTeam(e_TeamType.guild_war).Equal(m_pTeamInfo));

		// Runs as a coroutine with no delay, so the grid is rebuilt on the next coroutine step,
		// not within this call.
		StartCoroutine(InitScroll(0));
	}

	/// <summary>
	/// Delayed form of the loader; used only on the first display to spread model creation over
	/// time.
	/// </summary>
	public IEnumerator LoadCharacter(float fDelay, string strParent, int _CharacterIndex)
	{
		yield return new WaitForSeconds(fDelay);
		
		LoadCharacter(strParent, _CharacterIndex);
	}

	/// <summary>
	/// Creates the model for one character under a slot object. It re-checks that the popup exists
	/// because a delayed call may run after it has closed.
	/// </summary>
	private void LoadCharacter(string strParent, int _CharacterIndex)
	{
		string strIndex = "_pvp";

		if(m_CUI.GetUI(m_CUI.SbString("demong_guild_war_formation_set(Clone)" + strIndex)) == null)
		{		
			return;
		}

		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(_CharacterIndex);
		stCharacterInfo pCharacterInfo = pCharacterControl.GetCharacterInfo(_CharacterIndex);

		// Uses the skin the user owns, or skin key 0 if the user doesn't have the character.
		CUnit pUnit = CGlobalUI.MakeUserUnit(m_CUI, CSingleton<CClient>.Instance.pUser, Vector3.zero, pCharacterInfo.dicSkin[pCharacter != null ? pCharacter.iSkin : 0].strModel, pCharacterInfo.iIndex, 110);
			
		// The model is registered under its character index, so the rotation code and
		// RemovePvpMember can find it.
		m_DicUnit[pCharacterInfo.iIndex] = pUnit;
			
		pUnit.pVisual.pTransform.parent = m_CUI.GetUI(strParent).transform;
			
		// Scale is 110 times the character's own scale factor.
		m_CUI.SetLocalScale(pUnit.pVisual.pGameObject.name, 110 * pCharacterInfo.fScale, pUnit.pVisual.pGameObject);
			
		// CDefine.v3Temp is a shared scratch vector; since Vector3 is a struct, the assignment
		// below copies it into the transform.
		CDefine.v3Temp.x = CDefine.v3Temp.y = 0;
		CDefine.v3Temp.z = -100f;
		pUnit.pVisual.pTransform.localPosition = CDefine.v3Temp;
			
		m_CUI.RestoreShader(pUnit.pVisual);	

		m_CUI.EH_btn_popup_empty_cha();

	}

	/// <summary>
	/// Fills the selectable-character grid in rows of four, creating row and element objects only
	/// when missing, then sets owned or unowned visuals and click handlers for each character.
	/// </summary>
	private IEnumerator InitScroll(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_pvp";
		
		// If the grid is gone, for example because the popup closed before this coroutine resumed,
		// nothing is done.
		if(m_CUI.GetUI(m_CUI.SbString("select_pvp_cha_grid", strIndex)) == null)
		{		
			yield break;
		}

		GameObject go = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_pvp_element");
		GameObject newColume = null;

		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		
		List<stCharacterInfo> lstCharacterInfo = new List<stCharacterInfo>();
		
		lstCharacterInfo.AddRange(pCharacterControl.dicActiveCharacter.Values);
		// Characters are ordered with CChildCharacterUI.SortByOrder before being placed.
		lstCharacterInfo.Sort(CChildCharacterUI.SortByOrder);
		
		int iTotalCount = 0;
		int iRecordCount = 0;
		int iColumCount = 0;
		
		for(int i = 0; i < lstCharacterInfo.Count; i++)
		{
			// A new row starts at every fourth character; rows are 1-based and columns become
			// 0-based slot names. Example: the sixth character (i = 5) goes to row 2, column 2,
			// named cha_slot 1 and 2.
			if(iTotalCount % 4 == 0)
			{
				iRecordCount++;
				iColumCount = 0;
				
				if(m_CUI.GetUI(m_CUI.SbString("demong_pvp_cha_slot(Clone)", iRecordCount, strIndex)) == null)
				{
					GameObject gameObject = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_pvp_cha_slot"));
					m_CUI.AddDynamicUI(gameObject.transform, m_CUI.SbString("select_pvp_cha_grid", strIndex), m_CUI.SbString(iRecordCount, strIndex));
				}
			}
			
			iTotalCount++;
			iColumCount++;
			
			stCharacterInfo pCharacterInfo = lstCharacterInfo[i];
			int iIndex = pCharacterInfo.iIndex;
			
			//생성 처리
			if(m_CUI.GetUI(m_CUI.SbString("demong_pvp_element(Clone)", iIndex)) == null)
			{
				// An element is created only when none exists for this character index, so
				// repeated refreshes reuse and restyle existing ones.
				newColume = (GameObject)GameObject.Instantiate(go);
				
				m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("cha_slot", iColumCount - 1, iRecordCount, strIndex), iIndex.ToString());
			}

			// Owned characters get full colour, a selected mark if they are on the working team,
			// grade, and mastery colour and rank; the rest are greyed out with mastery hidden.
			CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iIndex);

			if(pCharacter != null)
			{	
				m_CUI.SetColor(m_CUI.SbString("icon_character", iIndex), Color.white);
				m_CUI.ActiveUI(m_CUI.SbString("icon_selected", iIndex), m_pTeamInfo.CheckTeam(iIndex));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_character_star_num", iIndex), m_CUI.InsertComma(pCharacter.btGrade.ToString()));
				m_CUI.SetColor(m_CUI.SbString("icon_mastery", iIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
				m_CUI.ActiveUI(m_CUI.SbString("txt_character_mastery_num", iIndex), pCharacter.btMasterRank > 0);
				m_CUI.SetColor(m_CUI.SbString("txt_character_mastery_num", iIndex), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_character_mastery_num", iIndex), m_CUI.SbString("+", pCharacter.btMasterRank));
				m_CUI.EditUISprite(m_CUI.SbString("icon_character", iIndex), pCharacter.sSkin.strIcon);
			}
			else
			{
				m_CUI.SetColor(m_CUI.SbString("icon_character", iIndex), Color.gray);
				m_CUI.ActiveUI(m_CUI.SbString("icon_selected", iIndex), false);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_character_star_num", iIndex), "1");
				m_CUI.ActiveUI(m_CUI.SbString("icon_mastery", iIndex), false);
				m_CUI.ActiveUI(m_CUI.SbString("txt_character_mastery_num", iIndex), false);
				m_CUI.EditUISprite(m_CUI.SbString("icon_character", iIndex), pCharacterInfo.strIcon);
			}
			
			// Each button carries its character index as click data for SetPvpCharacter.
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character", iIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character", iIndex), "SetPvpCharacter", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("Btt_Character", iIndex), iIndex, UIButtonMessage.Trigger.OnClick);
		}
		
		// After all elements exist, the scroll view is clamped and the grid repositioned so new
		// rows are laid out.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_pvp_cha_Panel", strIndex), 0));
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_pvp_cha_grid", strIndex), true);
	}


	/// <summary>
	/// Click handler for a grid character: toggles its membership in the working team.
	/// </summary>
	void SetPvpCharacter(object data)
	{
	
		if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}
		
		int iCharacterIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		
		// Clicks on characters for which CheckCharacter returns false are ignored.
		if(!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(iCharacterIndex))
		{
			return;
		}
		
		// A character already on the team is removed instead, which also redraws.
		if(m_pTeamInfo.CheckTeam(iCharacterIndex))
		{
			RemovePvpMember(iCharacterIndex);
			return;
		}
		
		// Fills the first empty slot; if all five are taken nothing is added, but the display
		// still refreshes.
		for(byte slot = 0; slot < 5; slot++)
		{
			if(m_pTeamInfo.CheckTeamSlot(slot)) continue;

			m_pTeamInfo.AddTeamCharacter(new cTeamCharacter(slot, iCharacterIndex, 0));
			break;
		}

		PvpCharacterDisp();

	}

	/// <summary>
	/// A tap on a slot's rotate object removes that slot's character from the working team.
	/// </summary>
	private void EventTouchScreen()
	{
		bool bDragRotate = false;
		byte slot = 0;
		int iCharacterIndex = 0;
		
		//터치		
		if(CSingleton<CInput>.Instance.GetTouchClick(CInput.e_Touch.screen))
		{		
			Vector3 v3Pos = (Vector3)CSingleton<CInput>.Instance.GetTouchMovePosition(CInput.e_Touch.screen);
			
			RaycastHit hit;
			
			Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(v3Pos), out hit);
			
			if(hit.transform != null)
			{
				// Names are tested in slot order and by substring, so the first matching slot
				// wins.
				if(hit.transform.name.Contains("character_rotate_set0"))
				{
					bDragRotate = true;
					slot = 0;
				}
				else if(hit.transform.name.Contains("character_rotate_set1"))
				{
					bDragRotate = true;
					slot = 1;
				}
				else if(hit.transform.name.Contains("character_rotate_set2"))
				{
					bDragRotate = true;
					slot = 2;
				}
				else if(hit.transform.name.Contains("character_rotate_set3"))
				{
					bDragRotate = true;
					slot = 3;
				}
				else if(hit.transform.name.Contains("character_rotate_set4"))
				{
					bDragRotate = true;
					slot = 4;
				}
			}
			
			// The slot's character index goes to RemovePvpMember, which does nothing if no model
			// is loaded for it.
			if(bDragRotate)
			{
				iCharacterIndex = m_pTeamInfo.GetCharacterIndex(slot);
				RemovePvpMember(iCharacterIndex);
			}

		}
	}
	
	/// <summary>
	/// Removal depends on a loaded model: without an entry in m_DicUnit the character stays on the
	/// team.
	/// </summary>
	void RemovePvpMember(int iCharacterIndex)
	{
		if(!m_DicUnit.ContainsKey(iCharacterIndex))
			return;
		
		CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
		
		// The model is detached from the slot object and its visual is released back to the visual
		// manager before the entry is dropped.
		m_DicUnit[iCharacterIndex].pVisual.pTransform.parent = null;
		pVisualManager.SetUseVisual(m_DicUnit[iCharacterIndex].pVisual.sVisualIndex, false);

		m_DicUnit.Remove(iCharacterIndex);
		m_pTeamInfo.RemoveTeamCharacter(iCharacterIndex);

		PvpCharacterDisp();
	}
	
	/// <summary>
	/// Sends the working team to the server and shows an empty popup until the reply arrives; the
	/// stored team is changed only in the response handler.
	/// </summary>
	public void EH_btn_SaveTeam(object data)
	{
		CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
		CUserInfo pInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		cTeamInfo pTeam = pInfo.GetTeam(e_TeamType.guild_war);
		
		// Same temporary swap as in PvpCharacterDisp, so ResetStatsPoint runs against the edited
		// team while the stored team is restored afterwards.
		m_pTempTeamInfo.Copy(pTeam);
		pTeam.Copy(m_pTeamInfo);
		pInfo.ResetStatsPoint(false, false, e_TeamType.guild_war);	
		pTeam.Copy(m_pTempTeamInfo);
		
		
		WWWForm form = new WWWForm();
		form.AddField("cmd", "guildwarteamupdate");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("arenarank", ((byte)pInfo.GetArenaRank()).ToString());
		form.AddField("formation", ((byte)m_pTeamInfo.eTeamFormation).ToString());
						
		// Every slot from slot1 to slot5 is sent, filled or not, using GetCharacterIndex for each.
		for(byte slot = 0; slot < 5; slot++)
		{
			form.AddField("slot" + (slot + 1), m_pTeamInfo.GetCharacterIndex(slot));
		}
		
		form.AddField("teampower", m_pTeamInfo.CalcTeamPower(pInfo).ToString());

		// Called with the working team before the request goes out.
		pInfo.RequestPvpChar(m_pTeamInfo);

		
		// The reply is handled by ResponseGuildWarTeamUpdate.
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(
			CDefine.ACCOUNT_URL, form.data, ResponseGuildWarTeamUpdate, false, 32006, 0f));

		// This waiting popup is closed by EH_btn_popup_empty at the start of the response handler.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}
	
	
	/// <summary>
	/// Applies the server's saved team: rebuilds the stored guild-war team and the user's guild
	/// member record, refreshes both this popup and the guild war screen, and notifies the chat
	/// server.
	/// </summary>
	private void ResponseGuildWarTeamUpdate(string data)
	{
		// The waiting popup is closed before parsing, whatever the result.
		m_CUI.EH_btn_popup_empty();
		
		JSONNode responseData = JSON.Parse(data);
		
		int iResultCode = 0;
		e_ArenaRank eRank = e_ArenaRank.none;
		e_TeamFormation eTeamFormation = e_TeamFormation.basic;
		int iChar1 = 0;
		int iChar2 = 0;
		int iChar3 = 0;
		int iChar4 = 0;
		int iChar5 = 0;
		BigInteger biTeamPower = 0;
		
		// Every row of the nested response overwrites the same locals, so the values of the last
		// row are the ones used.
		for(int i = 0; i < responseData.Count; i++)
		{					
			for(int j = 0; j < responseData[i].Count; j++)
			{
				iResultCode = int.Parse(responseData[i][j]["iResultCode"]);
				eRank = (e_ArenaRank)byte.Parse(responseData[i][j]["btArenaRank"]);
				eTeamFormation = (e_TeamFormation)byte.Parse(responseData[i][j]["btTeamFormation"]);
				iChar1 = int.Parse(responseData[i][j]["btSlot1"]);
				iChar2 = int.Parse(responseData[i][j]["btSlot2"]);
				iChar3 = int.Parse(responseData[i][j]["btSlot3"]);
				iChar4 = int.Parse(responseData[i][j]["btSlot4"]);
				iChar5 = int.Parse(responseData[i][j]["btSlot5"]);
				biTeamPower = new BigInteger(responseData[i][j]["biTeamPower"]);
			}
		}
		
		// Only result code 1 changes anything; any other code leaves the working and stored teams
		// as they were.
		if(iResultCode == 1)
		{
			CUserInfo pMyUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		
			cTeamInfo pTeam = pMyUserInfo.GetTeam(e_TeamType.guild_war);
		
			// The stored team is cleared and rebuilt from the returned formation and slots.
			pTeam.Reset();
			
			pTeam.eTeamFormation = eTeamFormation;
			
			// Slot values equal to 99 are not added, so those slots stay empty.
			if(iChar1 != 99) pTeam.AddTeamCharacter(new cTeamCharacter(0, iChar1, 0));
			if(iChar2 != 99) pTeam.AddTeamCharacter(new cTeamCharacter(1, iChar2, 0));
			if(iChar3 != 99) pTeam.AddTeamCharacter(new cTeamCharacter(2, iChar3, 0));
			if(iChar4 != 99) pTeam.AddTeamCharacter(new cTeamCharacter(3, iChar4, 0));
			if(iChar5 != 99) pTeam.AddTeamCharacter(new cTeamCharacter(4, iChar5, 0));
				
			// The working copy is reset to the confirmed team, so the save button turns off on the
			// next redraw.
			m_pTeamInfo.Copy(pTeam);


			// guild war member

			cFriend pFriend = pMyUserInfo.pGuild.GetFriend((long)CSingleton<CClient>.Instance.pUser.lUserSeq);
			
			// The guild member record receives all five slot values as returned, including 99,
			// plus the team power, arena rank and formation.
			if(pFriend != null)
			{
				// Each filled member slot then takes the skin index of the matching owned
				// character.
				pFriend.pWar.AddCharacter(0, iChar1);
				pFriend.pWar.AddCharacter(1, iChar2);
				pFriend.pWar.AddCharacter(2, iChar3);
				pFriend.pWar.AddCharacter(3, iChar4);
				pFriend.pWar.AddCharacter(4, iChar5);
				
				pFriend.pWar.biTeamPower = biTeamPower;
				pFriend.pWar.eArenaRank = eRank;
				pFriend.pWar.eTeamFormation = eTeamFormation;

				cPVPChar pChar = pFriend.pWar.GetCharacter(0);

				if(pChar != null)
				{
					CCharacter pCharacter = pMyUserInfo.GetCharacter(pChar.iCharacterIndex);
					
					if(pCharacter != null)
						pChar.iSkinIndex = pCharacter.iSkin;
				}

				pChar = pFriend.pWar.GetCharacter(1);
				
				if(pChar != null)
				{
					CCharacter pCharacter = pMyUserInfo.GetCharacter(pChar.iCharacterIndex);
					
					if(pCharacter != null)
						pChar.iSkinIndex = pCharacter.iSkin;
				}

				pChar = pFriend.pWar.GetCharacter(2);
				
				if(pChar != null)
				{
					CCharacter pCharacter = pMyUserInfo.GetCharacter(pChar.iCharacterIndex);
					
					if(pCharacter != null)
						pChar.iSkinIndex = pCharacter.iSkin;
				}

				pChar = pFriend.pWar.GetCharacter(3);
				
				if(pChar != null)
				{
					CCharacter pCharacter = pMyUserInfo.GetCharacter(pChar.iCharacterIndex);
					
					if(pCharacter != null)
						pChar.iSkinIndex = pCharacter.iSkin;
				}

				pChar = pFriend.pWar.GetCharacter(4);
				
				if(pChar != null)
				{
					CCharacter pCharacter = pMyUserInfo.GetCharacter(pChar.iCharacterIndex);
					
					if(pCharacter != null)
						pChar.iSkinIndex = pCharacter.iSkin;
				}
			}		
		
			// Redraws this popup, then the guild war screen if it is open.
			ResetDisplay();
			
			CChildUI pChildUI = m_CUI.GetChildUI(EChildID.guildWar);
			if(pChildUI != null) ((CChildGuildWarUI)pChildUI).ResetDisplay(false);

			
			// The chat server is sent the updated member record.
			ChatServer.CChatClient pChatClient = (ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
			pChatClient.SendC_CS_GUILD_WAR_FORMATION(pFriend);

		}

	}

}
