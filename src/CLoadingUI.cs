/*
 * Runs the loading scene. Awake marks the game state as loading, initializes the client singleton,
 * builds the UI and records the loading start time. Start then picks a loading panel by the
 * selected map's type and, for PvP-style maps, fills in both teams. It also prepares the gameplay
 * scene and starts the map-loading coroutine. Every method here reads the selected map through
 * CSingleton<CClient>.Instance.pGameMode.iSelectMap, and Update drives the progress bar from async
 * each frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/** @brief 게임의 로딩 씬에서 화면에 출력되는 UI에 관한 클래스 */
public class CLoadingUI : CUI
{
	public float fMapDownLoadPercent;

	public CLoadingUI()
	{

	}

	void OnDestroy()
	{
		baseOnDestroy();
	}

	/// <summary>
	/// Awake runs before Start, so the loading state and the client's Init are in place before
	/// Start asks the client for its controls.
	/// </summary>
	void Awake()
	{
		m_strThisScene = CDefine.strSceneLoading;
		CSingleton<CState>.Instance.GameState = CState.GAME_STATE.GAME_STATE_LOADING;
		CSingleton<CClient>.Instance.Init();
		InitUI();
		CSingleton<CGlobalUI>.Instance.fLoadingStartTime = Time.time;
	}

	void Start()
	{
		// Removes the leftover "BackBlack(Clone)" object if one exists; Unity's Destroy takes
		// effect at the end of the frame.
		GameObject tBackBlack = GameObject.Find("BackBlack(Clone)");
		if (tBackBlack != null)
		{
			Destroy(tBackBlack);
		}
		CSingleton<CGlobalUI>.Instance.LoadingNumber(this);

		// The map control is fetched under the CI_START_INIT id and cast to CMapControl; both
		// display methods repeat this lookup.
		CMapControl Control_Map = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

		stMapInfo sInfo = Control_Map.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

		// PvP maps use the PvP panel, except the chaos type, which uses the chaos panel. After the
		// panel is added, the bar's fill is reset to 0 so it starts empty.
		if(sInfo.IsPVP() == true)
		{
			string strPrefabFile = "Loading_PvP_Panel";
			if(sInfo.eType == stMapInfo.e_Type.chaos)
			{
				strPrefabFile = "Loading_chaos_Panel";
			}

			GameObject obj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/" + strPrefabFile));
			AddDynamicUI(obj.transform, "Anchor", string.Empty);
			EditUISpriteFillAmount("loading_bar_Foreground", 0);

			// These calls come after AddDynamicUI because they find the slot, name and power
			// widgets by name inside the panel just added.
			DisplayTeamMatch();
			DisplayEnemyMatch();
		}
		else
		{
			GameObject obj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/Loading_Panel"));
			AddDynamicUI(obj.transform, "Anchor", string.Empty);
			EditUISpriteFillAmount("loading_bar_Foreground", 0);
		}
		
		// The break label is shown only while CGlobalUI's bLowFPSLoading is set.
		ActiveUI("Loading_set_txt_break", CSingleton<CGlobalUI>.Instance.bLowFPSLoading );

		Control_Map.InitGamePlayScene();

		// An index of 0 is only logged; loading still goes ahead with that map info.
		if (sInfo.iIndex == 0)
		{
			CDefine.DebugLog("Error iSelectMap: " + CSingleton<CClient>.Instance.pGameMode.iSelectMap);
		}

		CMapManager Manager_Map = new CMapManager(CManager.EManagerID.MI_MAP_MANAGER, 0);
		// The round is reset to 1 for every map type except challenge and mirror, which keep the
		// selected round.
		if (sInfo.eType != stMapInfo.e_Type.challenge && sInfo.eType != stMapInfo.e_Type.mirror)
		{
			CSingleton<CClient>.Instance.pGameMode.iSelectRound = 1;
		}
		StartCoroutine(Manager_Map.LoadMapInfo(sInfo.eType, sInfo.strMapFile, 0));
	}

	/// <summary>
	/// Chaos maps use the chaos team with 10 slots and guild war uses the guild_war team with 5.
	/// Every other PvP type falls back to the pvp team with 5 slots.
	/// </summary>
	void DisplayTeamMatch()
	{
		// 파트너 정보
		CAdvanceControl adcontrol = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl charcontrol = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		CMapControl Control_Map = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo sInfo = Control_Map.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

		e_TeamType eTeamType = e_TeamType.pvp;
		byte btMaxSlotNum = 5;
		if (sInfo.eType == stMapInfo.e_Type.chaos)
		{
			eTeamType = e_TeamType.chaos;
			btMaxSlotNum = 10;
		}
		else if(sInfo.eType == stMapInfo.e_Type.guild_war)
		{
			eTeamType = e_TeamType.guild_war;
			btMaxSlotNum = 5;
		}

		cTeamInfo teaminfo = pUserInfo.GetTeam(eTeamType);
		// A team-specific stat reset runs before CalcTeamPower; the closing call with (true, true,
		// none) follows once the panel is filled.
		pUserInfo.ResetStatsPoint(false, false, eTeamType); // 팀원 캐릭터 스탯 초기화

		// Team dictionary keys are 0-based slot bytes, while widget names are 1-based. Slot key 0
		// maps to "team_slot1", and with formation value 2 its position is copied from
		// "team_pos_2_1". Only pvp and guild war reposition slots; chaos keeps the prefab layout.
		for (byte i = 0; i < btMaxSlotNum; ++i)
		{
			if (sInfo.eType == stMapInfo.e_Type.pvp ||
				sInfo.eType == stMapInfo.e_Type.guild_war)
			{
				// 팀 포지션 설정
				SetLocalPosition("formation_team_slot" + (i + 1), GetLocalPosition("team_pos_" + (int)teaminfo.eTeamFormation + "_" + (i + 1)));
			}

			// 팀 편성
			if (teaminfo.dicTeamCharacter.ContainsKey(i) == true)
			{
				// 캐릭터
				CCharacter character = pUserInfo.GetCharacter(teaminfo.dicTeamCharacter[i].iCharacterIndex);
				// A slot is hidden when its key is absent or the character index no longer
				// resolves to a character.
				if (character != null)
				{
					ActiveUI("team_slot" + (i + 1), true);

					EditUISprite("slot_image" + (i + 1), character.sSkin.strIcon);

					// 스킨 정보 세팅. 덱에 장착된 스킨을 기준으로 체크해야한다.
					stSkin sSkinInfo = charcontrol.GetSkinInfo(character.iCharacterIndex, character.iSkin);

					EditUILabelText("txt_slot_Lv" + (i + 1), character.sCharacterInfo.iCodeName);

					EditUILabelText("txt_slot_star" + (i + 1), InsertComma(character.btGrade.ToString()));

					SetColor("slot_image_mastery" + (i + 1), adcontrol.GetMasteryColor(character.btMastery));
					// The mastery rank label shows only for a rank above 0; for example, rank 3
					// displays "+3".
					ActiveUI("txt_slot_mastery" + (i + 1), character.btMasterRank > 0);
					SetColor("txt_slot_mastery" + (i + 1), adcontrol.GetMasteryColor(character.btMastery));
					EditUILabelText("txt_slot_mastery" + (i + 1), "+" + character.btMasterRank); // 슬롯 마스터리 등급 표시
				}
				else
				{
					ActiveUI("team_slot" + (i + 1), false);
				}
			}
			else
			{
				ActiveUI("team_slot" + (i + 1), false);
			}
		}
		
		// 대인전 포인트
		EditUILabelText("txt_player_chaos_point", InsertComma(pUserInfo.pChaosInfo.iPoint.ToString()));

		// 전투력
		string strPower = InsertAlphabet(teaminfo.CalcTeamPower(pUserInfo).ToString(),0);

		// In guild war, the shown power is the biTeamPower of the player's own guild member entry,
		// found by lUserSeq. If the guild or the entry is null, the computed team power stays.
		if(sInfo.eType == stMapInfo.e_Type.guild_war)
		{
			cGuild pGuild = pUserInfo.pGuild;
			if (pGuild != null)
			{
				cFriend pFriend = pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
				if (pFriend != null)
				{
					strPower = InsertAlphabet(pFriend.pWar.biTeamPower.ToString(), 0);
				}
			}

		}

		EditUILabelText("txt_team_power_num", strPower);
		// The colour is picked from the formatted power string itself.
		SetColor("txt_team_power_num", adcontrol.GetMasteryColor(strPower));

		// 닉네임
		if (string.IsNullOrEmpty(pUserInfo.strName) || pUserInfo.strName == "null")
		{
			EditUILabelText("txt_team_name", "player" + CSingleton<CClient>.Instance.pUser.lUserSeq);
		}
		else
		{
			EditUILabelText("txt_team_name", pUserInfo.strName);
		}


		CItemControl Control_Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem pEmblem = Control_Item.GetEmblem(pUserInfo.iEmblem);
		EditUISprite("image_name01_emblem", pEmblem.strIcon);

		// 아레나 랭킹 아이콘
		EditUISprite("image_name01_class", pUserInfo.bNewArena ? CDefine.GetArenaRank((byte)pUserInfo.GetArenaRank()) : teaminfo.GetTeamGradeImage(pUserInfo));
		// The league mark is visible only with bNewArena on a plain pvp team.
		ActiveUI("image_league_mark", pUserInfo.bNewArena && eTeamType == e_TeamType.pvp);
		EditUISprite("image_league_mark", pUserInfo.GetLeagueMark());


		pUserInfo.ResetStatsPoint(true, true, e_TeamType.none); // 스탯 초기화
	}

	/// <summary>
	/// Mirrors DisplayTeamMatch for the opponent. For pvp and chaos, the game-mode seq is tried
	/// first and then the enemy seq stored in the local player's info; guild war has only the
	/// game-mode seq.
	/// </summary>
	void DisplayEnemyMatch()
	{
		// 파트너 정보
		CAdvanceControl adcontrol = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl charcontrol = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CUserControl pUserControl  = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);

		CMapControl Control_Map = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo sInfo = Control_Map.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

		e_TeamType eTeamType = e_TeamType.pvp;
		byte btMaxSlotNum = 5;
		if (sInfo.eType == stMapInfo.e_Type.chaos)
		{
			eTeamType = e_TeamType.chaos;
			btMaxSlotNum = 10;
		}
		else if(sInfo.eType == stMapInfo.e_Type.guild_war)
		{
			eTeamType = e_TeamType.guild_war;
			btMaxSlotNum = 5;
		}


		CUser pUser = null;
		switch (eTeamType)
		{
			case e_TeamType.pvp:
				{
					pUser = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);
					if (pUser == null)
					{
						pUser = pUserControl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pPVPInfo.lEnemySeq);
					}
				}
				break;
			case e_TeamType.chaos:
				{
					pUser = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.lChaos3v3UserSeq);
					if (pUser == null)
					{
						pUser = pUserControl.GetUser(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.lEnemySeq);
					}
				}
				break;
			case e_TeamType.guild_war:
				{
					pUser = pUserControl.GetUser(CSingleton<CClient>.Instance.pGameMode.lGuildWar3v3UserSeq);
				}
				break;

		}
		// If no opponent was found, the enemy side is left as the prefab shows it.
		if (pUser == null)
		{
			return;
		}
		cTeamInfo teaminfo = pUser.pUserInfo.GetTeam(eTeamType);


		for (byte i = 0; i < btMaxSlotNum; ++i)
		{
			// 팀 포지션 설정
			if (sInfo.eType == stMapInfo.e_Type.pvp ||
				sInfo.eType == stMapInfo.e_Type.guild_war)
			{
				// 팀 포지션 설정
				SetLocalPosition("formation_enemy_slot" + (i + 1), GetLocalPosition("enemy_pos_" + (int)teaminfo.eTeamFormation + "_" + (i + 1)));
			}

			// 팀 편성
			if (teaminfo.dicTeamCharacter.ContainsKey(i) == true)
			{
				// 캐릭터
				CCharacter pCharacter = pUser.pUserInfo.GetCharacter(teaminfo.dicTeamCharacter[i].iCharacterIndex);
				if (pCharacter != null)
				{
					ActiveUI("enemy_slot" + (i + 1), true);

					EditUISprite("slot_enemy_image" + (i + 1), pCharacter.sSkin.strIcon);

					// 스킨 정보 세팅. 덱에 장착된 스킨을 기준으로 체크해야한다.
					stSkin sSkinInfo = charcontrol.GetSkinInfo(pCharacter.iCharacterIndex, pCharacter.iSkin);

					EditUILabelText("txt_slot_enemy_Lv" + (i + 1), pCharacter.sCharacterInfo.iCodeName);

					EditUILabelText("txt_slot_enemy_star" + (i + 1), InsertComma(pCharacter.btGrade.ToString()));

					SetColor("slot_enemy_mastery" + (i + 1), adcontrol.GetMasteryColor(pCharacter.btMastery));
					ActiveUI("txt_slot_enemy_mastery" + (i + 1), pCharacter.btMasterRank > 0);
					SetColor("txt_slot_enemy_mastery" + (i + 1), adcontrol.GetMasteryColor(pCharacter.btMastery));
					EditUILabelText("txt_slot_enemy_mastery" + (i + 1), "+" + pCharacter.btMasterRank); // 슬롯 마스터리 등급 표시
				
				}
				else
				{
					ActiveUI("enemy_slot" + (i + 1), false);
				}
			}
			else
			{
				ActiveUI("enemy_slot" + (i + 1), false);
			}
		}


		// 대인전 포인트
		EditUILabelText("txt_enemy_chaos_point", InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.pChaosInfo.iEnemyPoint.ToString()));


		// 전투력
		string strPower = InsertAlphabet(teaminfo.CalcTeamPower(pUser.pUserInfo).ToString(),0);

		if(eTeamType == e_TeamType.guild_war)
		{
			// In guild war, the enemy power comes from the GuildManager's guild-war enemy entry;
			// without one, the computed team power stays.
			if(CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend() != null)
			{
				cFriend pFriend = CSingletonMono<GuildManager>.newInstance.GetGuildWarEnemyFriend();
				if(pFriend != null)
				{
					strPower = InsertAlphabet(pFriend.pWar.biTeamPower.ToString(),0);
				}
			}
		}

		EditUILabelText("txt_enemy_power_num", strPower);
		SetColor("txt_enemy_power_num", adcontrol.GetMasteryColor(strPower));

		// 닉네임
		if (string.IsNullOrEmpty(pUser.pUserInfo.strName) || pUser.pUserInfo.strName == "null")
		{
			EditUILabelText("txt_enemy_name", "player" + pUser.lUserSeq);
		}
		else
		{
			EditUILabelText("txt_enemy_name", pUser.pUserInfo.strName);
		}


		CItemControl Control_Item = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem pEmblem = Control_Item.GetEmblem(pUser.pUserInfo.iEmblem);
		EditUISprite("image_name02_emblem", pEmblem.strIcon);

		// 아레나 랭킹 아이콘
		EditUISprite("image_name02_class", CSingleton<CClient>.Instance.pUser.pUserInfo.bNewArena ? CDefine.GetArenaRank((byte)pUser.pUserInfo.eArenaRank) : teaminfo.GetTeamGradeImage(pUser.pUserInfo));
	}

	// Update is called once per frame
	void Update()
	{
		// The client is ticked before the UI each frame, so UpdateUI sees this frame's client
		// state.
		CSingleton<CClient>.Instance.Update();

		UpdateUI();

		// Until async is set, the bar stays at the 0 fill from Start.
		if (async != null)
		{
			// Progress at 0.8 or above snaps the bar to full. The label is read back from the
			// bar's fill times 100 through CDefine.FloorPoint with 0: progress 0.45 gives fill
			// 0.45 and 45, and progress 0.8 gives fill 1 and 100.
			EditUISpriteFillAmount("loading_bar_Foreground", async.progress >= 0.8f ? 1 : async.progress);
			EditUILabelText("Loading_set_txt_loading", "Loading..." + CDefine.FloorPoint(GetUISpriteFillAmount("loading_bar_Foreground") * 100, 0).ToString());
		}
	}
}
