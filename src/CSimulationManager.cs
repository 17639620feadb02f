/*
 * Runs one battle session: it preloads monster and missile assets, reacts to the shared
 * event-state machine from init through intro, result, end and continue, builds the user's and
 * opponents' units and their UI, and works out offline progress on rotation maps. LoadFromFile
 * fills the preload list and sound names, then reports completion to CGameMain. Update then polls
 * CState on each tick, and in the init state it calls CreateGame once that completion is reported.
 * CreateGame consumes m_lstPreLoadMonster and m_dicTotalSoundCount. ResultMoveCharacter fills
 * m_dicResultTeam, which NextStageMoveCharacter reads, so the two must be called in that order.
 * Other managers are fetched by ID through Manager(...) casts, and client-wide state is reached
 * through CSingleton instances.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;
public class CSimulationManager : CManager
{
	/// <summary>
	/// Set by the first CreateGame call. The init state can run on many ticks, so this makes sure
	/// the battle is built only once.
	/// </summary>
	private bool m_bCreateGame;
	/// <summary>
	/// Card indices of monsters to warm up. The map manager fills it in LoadFromFile; CreateGame
	/// then spawns, kills and removes each one and clears the list.
	/// </summary>
	private List<int> m_lstPreLoadMonster = new List<int>();
	/// <summary>
	/// Sound names collected while counting missile preloads. Only the keys are read: CreateGame
	/// fetches each named audio source once and then clears the dictionary.
	/// </summary>
	Dictionary<string,int> m_dicTotalSoundCount = new Dictionary<string, int>( );
	/// <summary>
	/// Living result-team members, keyed 0, 1, 2... in the order ResultMoveCharacter found them and
	/// mapped to unit indices. NextStageMoveCharacter reads it, so it always reflects the latest
	/// ResultMoveCharacter call.
	/// </summary>
	Dictionary<byte,int> m_dicResultTeam = new Dictionary<byte,int>( );
	public CSimulationManager ( EManagerID eManagerID, float fUpdateTime ) : base ( eManagerID, fUpdateTime ) 
	{
	}
	
	public override void OnDestroy()
	{
	}

	/// <summary>
	/// Puts the shared state machine into the init state with no delay, so the first event-state
	/// work waits for all managers to report that loading is done.
	/// </summary>
	public override void Init()
	{
	    CSingleton<CState>.Instance.ChangeEventState ( CState.E_EVENT_STATES.ESTATE_INIT );
		CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f, true );
    }
    public override IEnumerator LoadFromFile()
    {
        // Yields once before any work, so loading starts on the coroutine's next step rather than
        // inside the call that started it.
        yield return null;
        Dictionary<string, int> dicTotalModelCount = new Dictionary<string, int>();
        Dictionary<string, int> dicTotalAfterEffectModelCount = new Dictionary<string, int>();

        List<int> lstWaveIndex = new List<int>();
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		// The map manager fills both model count dictionaries and the preload monster list in one
		// pass. LoadPreMonster then loads from those counts.
		pMapManager.CalcCountPreMonster(ref dicTotalAfterEffectModelCount, ref dicTotalModelCount, ref m_lstPreLoadMonster, ref lstWaveIndex);
        pMapManager.LoadPreMonster(dicTotalAfterEffectModelCount, dicTotalModelCount);

		// The model count dictionary is reused for missiles, so it is emptied first. Otherwise the
		// monster counts would be loaded a second time as missile models.
		dicTotalModelCount.Clear();
        CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
		// Missile counting takes the monster list just filled. It also adds sound names to
		// m_dicTotalSoundCount, which CreateGame uses later.
		pMissileManager.CalcCountPreMissile(ref dicTotalModelCount, ref m_dicTotalSoundCount, m_lstPreLoadMonster);
		pMissileManager.LoadPreMissile(dicTotalModelCount);
		dicTotalModelCount.Clear();

        CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
        // Reports completion last. The init case of UpdateEventState waits on
        // IsManagerLoadComplete before it builds the game.
        pGameMain.AddManagerLoadComplete();
    }

    /// <summary>
    /// On each tick, moves unit positions, or only shadow positions while the boss appears, and
    /// then may run the event-state work.
    /// </summary>
    public override void Update()
    {
		if( CSingleton<CState>.Instance.EventState != CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR )
        {
	    
		    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            pUnitManager.UpdatePosition( );
		}
		else
		{
	      
		    CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
	      
            pUnitManager.UpdateAllShadowPosition( );
		}
        
       
	
		// UpdateEventState runs only on ticks where CState reports the current and next event
		// states as equal.
		if (CSingleton<CState>.Instance.EventState == CSingleton<CState>.Instance.NextEventState)
		{
			UpdateEventState();
		}
        
    }

	/// <summary>
	/// Does the work of the current event state. Most cases end by requesting the next state with a
	/// delay in seconds; the playing and boss-appear states do nothing here.
	/// </summary>
	void UpdateEventState()
	{
		switch( CSingleton<CState>.Instance.EventState ) 
		{  
		case CState.E_EVENT_STATES.ESTATE_INIT :
			{
				CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);
				// Init repeats on later ticks until loading is reported. CreateGame is guarded, so
				// calling it again while fAlpha has not yet dropped below zero adds no work; only
				// after that drop does the state move to intro.
				if( pGameMain.IsManagerLoadComplete() )
				{
					CreateGame();			
					if( CSingletonMono<CGamePlay>.Instance.fAlpha < 0.0f )
					{
						CSingleton<CState>.Instance.ChangeEventState ( CState.E_EVENT_STATES.ESTATE_INTRO );
						CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f, true );
					}
				}
				break;
			}
		case CState.E_EVENT_STATES.ESTATE_INTRO :
			{
				CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
				// Plays the user unit's opening motion sound, looked up by the character index and
				// a named motion key.
				pSoundManager.PlayMotionSound(pUnitManager.GetUserUnit().sCharacterInfo.iIndex, "시작대사", false, 0.0f );

				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				// Hides the search button and its toggle once the battle starts.
				pUIManager.pGamePlayUI.ActiveUI( "Btt_search", false );
				pUIManager.pGamePlayUI.ActiveUI( "select_toggle_search", false );

				CSingleton<CState>.Instance.ChangeEventState ( CState.E_EVENT_STATES.ESTATE_PLAYING );
				CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
				if ( pMapManager.sMapInfo.IsPVP() == true )
				{
					CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f, true );
				}
				else
				{
					CSingleton<CState>.Instance.AddEventStateChangeTime(0.0f, true );
				}

				
				break;
			}
		case CState.E_EVENT_STATES.ESTATE_BOSS_APPEAR :
			{
				break;
			}
		case CState.E_EVENT_STATES.ESTATE_PLAYING :
			{
				break;
			}
		case CState.E_EVENT_STATES.ESTATE_RESULT :
			{
					// Result: resets the camera to the normal view, queues the end-game state 2
					// seconds out, and stops all monster motion before posing the characters.
					CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
					pCameraManager.SetPlayingCameraView(CCameraManager.e_PlayingCameraView.normal);

					CSingleton<CState>.Instance.ChangeEventState ( CState.E_EVENT_STATES.ESTATE_END_GAME );
					CSingleton<CState>.Instance.AddEventStateChangeTime(2.0f, true );

					CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
					pUnitManager.AllMonsterMotionStop();


				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				pUIManager.pGamePlayUI.RemoveAllTouchUI();

				const bool IS_SHOW_RESULT = false;
				
				if( IS_SHOW_RESULT == false )
				{
					CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
					
					CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
					
					// Poses each living character unit. On a win, the user's own units and units
					// whose parent is the user play Win, and all others play Lose; on a loss the
					// roles swap. If neither flag is set, the animation is left as it is.
					IEnumerator iter = pUnitManager.lstUnit.GetEnumerator();
					while( iter.MoveNext() )
					{
						CUnit unit = (CUnit)(iter.Current);
						if( unit == null )
						{
							continue;
						}
						if( unit.eUnitType  != CDefine.E_UNIT_TYPE.UNIT_TYPE_CHARACTER )
						{
							continue;
						}
						if( unit.pUnitInfo.bDied == true)
						{
							continue;
						}
						if( CSingleton<CClient>.Instance.pGameMode.bWin == true )
						{
							if( unit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq
							   || unit.lParentUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )
							{
								unit.SetAnimState((int)CAnimatorController.e_State.Win);
							}
							else
							{
								unit.SetAnimState((int)CAnimatorController.e_State.Lose);
							}
						}
						else if( CSingleton<CClient>.Instance.pGameMode.bLose == true )
						{
							if( unit.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq
							   || unit.lParentUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )
							{
								unit.SetAnimState((int)CAnimatorController.e_State.Lose);
								
							}
							else
							{
								unit.SetAnimState((int)CAnimatorController.e_State.Win);
							}
						}
						
						// Outside PVP, each posed unit is turned toward a point 10 units along
						// negative z from where it stands.
						if( pMapManager.sMapInfo.IsPVP() == false )
						{
							unit.SetTargetRotation(unit.pMove.vPosition, unit.pMove.vPosition + new Vector3(0, 0, -10));
						}
						
					}
					
					// Guild co-op always shows the clear effect. On other maps, a missing win flag
					// or a set lose flag shows the PVP lose or stage fail effect; only a win with
					// no lose flag shows the PVP win or stage clear effect.
					if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop )
					{
						pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/FX/coop_clear_set", UITweener.Style.Once, 3, false);
						pSoundControl.Play( "fx_ui_success" );
					}
					else if( CSingleton<CClient>.Instance.pGameMode.bWin == false || CSingleton<CClient>.Instance.pGameMode.bLose == true )
					{
						if( pMapManager.sMapInfo.IsPVP() == true )
						{
							pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/FX/pvp_lose_set", UITweener.Style.Once, 3, false);
						}
						else
						{
							pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/FX/stage_fail_set", UITweener.Style.Once, 3, false);
						}
						pSoundControl.Play( "fx_ui_fail" );
						
					}
					else
					{
						if( pMapManager.sMapInfo.IsPVP() == true )
						{
							pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/FX/pvp_win_set", UITweener.Style.Once, 3, false);
						}
						else
						{
							pUIManager.Add2DInGameUI("play_base_panel", "Prefabs/FX/stage_clear_set", UITweener.Style.Once, 3, false);
						}
						pSoundControl.Play( "fx_ui_success" );
					}
					
					// Marks background music as off and stops the current track after the result
					// sound has started.
					pSoundControl.m_bBGMOff = true;
					pSoundControl.StopLastBGM();
				}
				
				break;
			}
		case CState.E_EVENT_STATES.ESTATE_END_GAME :
			{
				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				// Starts the result screen coroutine with a 1.5 second wait, and sets the state
				// machine to none after a matching 1.5 second delay.
				pUIManager.pGamePlayUI.StartCoroutine(pUIManager.pGamePlayUI.GoResult(1.5f));
				
				CSingleton<CState>.Instance.ChangeEventState ( CState.E_EVENT_STATES.ESTATE_NONE );
				CSingleton<CState>.Instance.AddEventStateChangeTime(1.5f, true );

				break;
			}
        case CState.E_EVENT_STATES.ESTATE_CONTINUE:
            {
                ((CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER)).AllMonsterMotionStop();
                CGamePlayUI pGamePlayUI = ((CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER)).pGamePlayUI;
                // A positive continue count opens the continue popup, and zero opens the popup
                // that refuses it. The state then goes to none with no added delay.
                if (CSingleton<CClient>.Instance.pGameMode.btContinue > 0)
                    pGamePlayUI.PopupContinue();
                else
                    pGamePlayUI.PopupDontContinue();
                CSingleton<CState>.Instance.ChangeEventState(CState.E_EVENT_STATES.ESTATE_NONE);
                break;
            }
		}
    }
    /// <summary>
    /// Grows the unit's afterimage pool to iCount copies of its visual. If the pool already holds
    /// iCount or more, nothing is added. Example: 2 existing entries and iCount 5 add 3 copies.
    /// </summary>
    public void CreateAfterEffect( CUnit pUnit , int iCount)
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

		for( int i = pUnit.lstAfterEffect.Count; i < iCount; ++i )
		{
			// Each copy is loaded from the unit's visual path, parented under the player model
			// root and given the unit's current local scale, then stored with its animator.
			CVisual pVisual = pVisualManager.AddNotUseVisual ( pUnit.pVisual.strPath, true, Vector3.zero, Quaternion.identity, true );
			pVisual.pTransform.parent = pUnitManager.goModelPlayer.transform;
			pVisual.pTransform.localScale = pUnit.pVisual.pTransform.localScale;
			pUnit.lstAfterEffect.Add(new CTriggerAfterEffect.cAfterEffect( pVisual, pVisual.pAnimator ) );

			// Each new copy is placed at local y -100.
			pVisualManager.SetLocalPosition( pVisual.sVisualIndex, new Vector3(0.0f, -100.0f, 0.0f));  
			// Only units with a nonzero card index have their copies' part textures restored and
			// then set from the card's texture parts.
			if( pUnit.sCardInfo.iIndex != 0 )
			{
			    pVisualManager.RestoreMonsterPartTexture( pVisual.sVisualIndex );
			    pVisualManager.SetMonsterPartTexture( pVisual.sVisualIndex, pUnit.sCardInfo.dicTexturePart );
			}
		}
	}
    /// <summary>
    /// Builds the battle once. It resets unite stats and, in PVP, gives a bonus to a side that is
    /// ahead. It then spawns each qualifying user's team with markers and UI, and sizes and starts
    /// the camera. Next it fetches sounds, kills the preloaded monsters and clears what they left
    /// behind. On rotation maps it applies offline progress and starts the round.
    /// </summary>
    private void CreateGame()
	{
		if ( m_bCreateGame == true )
		{
			return;
		}

		m_bCreateGame = true;

		CClient a_pClient = CSingleton<CClient>.Instance;
		CAdvanceControl pAdvanceControl = (CAdvanceControl)a_pClient.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CEventControl pEventControl = (CEventControl)a_pClient.Control(CControl.EControlID.CI_EVENT_CONTROL);
		// Clears queued message comments before the new units add their own skill comments below.
		pEventControl.DestroyMessageProcessCommentList( );
		CUserControl pUserControl = (CUserControl)a_pClient.Control(CControl.EControlID.CI_USER_CONTROL);

		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        pUIManager.pGamePlayUI.SetUIBaseSet();

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

		CUser pUser = null;
		int iUserQueue = 0;
		float fMyValueStats = 0;
		float fEnemyValueStats = 0;

        BigInteger myPower = 0;
        BigInteger enemyPower = 0;

		// Every user's fUniteStats starts at 0, so only a side picked by the PVP comparison below
		// ends up with a bonus.
		foreach( long lSeekey in pUserControl.dicUser.Keys )
		{
			pUser = (CUser)pUserControl.dicUser[lSeekey];
			if( pUser == null )
			{
				continue;
			}
			pUser.pUserInfo.fUniteStats = 0;
		}

		if( pMapManager.sMapInfo.IsPVP( ) == true )
		{
			// All ten enemy HP bars (0 to 9) are hidden here. The spawn loop turns on one bar per
			// enemy unit, chosen by its UI slot.
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar0", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar1", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar2", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar3", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar4", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar5", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar6", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar7", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar8", false);
			pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar9", false);


			foreach( long lSeekey in pUserControl.dicUser.Keys )
			{
				pUser = (CUser)pUserControl.dicUser[ lSeekey ];

				if( pUser == null )
				{
					continue;
				}

				// Scores the user and every play-type friend: each team-0 character adds grade
				// plus mastery minus 1. Example: grade 5 with mastery 2 adds 6, so five such
				// characters total 30.
				if( pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq || pUser.eFriendType == CUser.e_FriendType.play )
				{
					cTeamInfo a_pTeamInfo = pUser.pUserInfo.GetTeam ( 0 );
					foreach( byte btKey in a_pTeamInfo.dicTeamCharacter.Keys )
					{
						CCharacter pCharacter = (CCharacter)pUser.pUserInfo.GetCharacter( a_pTeamInfo.dicTeamCharacter[btKey].iCharacterIndex );
						if( pCharacter == null )
						{
							continue;
						}
						if( pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )
						{
							fMyValueStats += ((int)pCharacter.btGrade + (int)pCharacter.btMastery - 1);
						}
						else
						{
							fEnemyValueStats += ((int)pCharacter.btGrade + (int)pCharacter.btMastery - 1);
						}
					}

					// Scores are scaled by map type: divided by 10 on chaos and by 5 on pvp and
					// guild war. Team power for the same team type is taken at the same time, so
					// 30 on pvp becomes 6. All enemies add into one shared enemy total.
					if( pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )
					{
						if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos )
						{
							fMyValueStats /= (float)10.0f;
							myPower = pUser.pUserInfo.CalcTeamPower( e_TeamType.chaos );
						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.pvp )
						{
							fMyValueStats /= (float)5.0f;
							myPower = pUser.pUserInfo.CalcTeamPower( e_TeamType.pvp );
						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_war )
						{
							fMyValueStats /= (float)5.0f;
							myPower = pUser.pUserInfo.CalcTeamPower( e_TeamType.guild_war );
						}
					}
					else
					{
						if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos )
						{
							fEnemyValueStats /= (float)10.0f;
							enemyPower = pUser.pUserInfo.CalcTeamPower( e_TeamType.chaos );
						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.pvp )
						{
							fEnemyValueStats /= (float)5.0f;
							enemyPower = pUser.pUserInfo.CalcTeamPower( e_TeamType.pvp );
						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_war )
						{
							fEnemyValueStats /= (float)5.0f;
							enemyPower = pUser.pUserInfo.CalcTeamPower( e_TeamType.guild_war );
						}
					}
				}
			}

			// Only a side ahead in both score and power gets a bonus, equal to the score gap, and
			// the loop stops once it is set. Example: 6 against 4.8 with higher own power gives
			// the user 1.2. If score and power disagree or tie, no one gets a bonus.
			foreach( long lSeekey in pUserControl.dicUser.Keys )
			{
				pUser = (CUser)pUserControl.dicUser[ lSeekey ];

				if( pUser == null )
				{
					continue;
				}

				if( pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq || pUser.eFriendType == CUser.e_FriendType.play )
				{
					if( fMyValueStats > fEnemyValueStats && myPower > enemyPower )
					{
						if( pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )
						{
							pUser.pUserInfo.fUniteStats = fMyValueStats - fEnemyValueStats;
							break;
						}
					}
					else if( fMyValueStats < fEnemyValueStats && myPower < enemyPower )
					{
						if( pUser.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq )
						{
							pUser.pUserInfo.fUniteStats = fEnemyValueStats - fMyValueStats;
							break;
						}
					}
				}
			}
		}

        cTeamInfo teamInfo = null;

		foreach( long lSeekey in pUserControl.dicUser.Keys )
		{
			pUser = (CUser)pUserControl.dicUser[ lSeekey ];
			
			if( pUser == null )
			{
				continue;
			}

            teamInfo = pUser.pUserInfo.GetTeam(0);
            // On guild raid maps, only play-type friends are spawned here. On other maps the user
            // is always spawned, and play-type friends only in PVP.
            if ((pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid
			     && pUser.eFriendType == CUser.e_FriendType.play)
			    || (pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_raid
			     && (pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq
			         || pUser.eFriendType == CUser.e_FriendType.play
			         && pMapManager.sMapInfo.IsPVP() == true) ) )
			{
				if( pMapManager.sMapInfo.IsPVP() == true )
				{
                 
					// The user's units take regen slots counting up from 0. The counter is reset
					// to 0 only if it has gone past 5 (pvp, guild war) or 10 (chaos).
					if( pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq )
					{
						pUIManager.pGamePlayUI.EditUILabelText("player_name", pUser.pUserInfo.strName);
						if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.pvp
						   || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_war )
						{
							if( iUserQueue > 5 )
							{
								iUserQueue = 0;
							}
						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos )
						{
							if( iUserQueue > 10 )
							{
								iUserQueue = 0;
							}
						}
					}
					else
					{
                    // Enemies are set to PVP team 1 and start from slot 5, or 10 on chaos, unless
                    // the counter is already higher.
                    pUser.pUserInfo.btPVPTeam = 1;
                    
					pUIManager.pGamePlayUI.EditUILabelText("enemy_name", pUser.pUserInfo.strName);
						if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.pvp
						 || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_war )
						{
							if( iUserQueue < 5 )
							{
								iUserQueue = 5;
							}
						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos )
						{
							if( iUserQueue < 10 )
							{
								iUserQueue = 10;
							}
						}
					}

                    
                    foreach( byte btKey in teamInfo.dicTeamCharacter.Keys )
					{
                       
						CCharacter pCharacter = (CCharacter)pUser.pUserInfo.GetCharacter( teamInfo.dicTeamCharacter[ btKey ].iCharacterIndex );

						
                        if ( pCharacter == null )
						{
							continue;
						}
                        
                        
                        // On pvp and guild war, the formation value adds blocks of 10 slots:
                        // counter 7 with formation value 2 gives slot 27. Chaos uses the counter
                        // alone, and any other PVP type keeps slot 0.
                        int iQueueIndex = 0;
						if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.pvp
						 || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_war )
						{
						    iQueueIndex = iUserQueue + (((int)teamInfo.eTeamFormation) * 10);
						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.chaos )
						{
							iQueueIndex = iUserQueue;
						}

                        // Units are created at the regen slot and given the regen center. A null
                        // unit is skipped and does not advance the slot counter.
                        CUnit pUnit = pUnitManager.CreateUser(pUser.lUserSeq, pCharacter, pMapManager.GetRegenIndexPosition(iQueueIndex), pMapManager.GetRegenCenterPosition(), 1f, false);
                        if (pUnit != null)
                        {
                            teamInfo.SetUnitIndex(btKey, pUnit.iIndex, pUnit.pCharacter.iSkin);
                            // The first unit created becomes the 3v3 selection while none is set,
                            // meaning the value is 0.
                            if (pUnitManager.Get3v3SelectUnit() == 0)
                            {
                                pUnitManager.Set3v3SelectUnit(pUnit.iIndex);
                            }
                            pUIManager.UpdateHPBarLabel(pUnit, new BigInteger());
                            pEventControl.AddSelectComment(pEventControl.CommentTypeToIndex(stCommentInfo.e_Type.skill), 0, pUnit);



                            // The shadow marker is created only once per unit and then tinted:
                            // blue for the user's units and the other color for enemies, each with
                            // the grade aura sprite.
                            if (pUnit.pObject3v3MarkVisual == null)
                            {
                                pUnit.pObject3v3MarkVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_3v3shadow" , pUnit.sCharacterInfo.fShadowScale);
                            }


                            if(pUser.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
                            {
                                pUIManager.pGamePlayUI.EditUILabelText("player_name", pUser.pUserInfo.strName);

                                UISprite pObjectSprite = (UISprite)pUnit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
                                pObjectSprite.color = new Color(0, 0.7450981f, 1, 1);
                                
                                pObjectSprite.spriteName = CDefine.GetGradeAura(pUnit.pCharacter.btGrade);
                            }
                            else
                            {
                                pUIManager.pGamePlayUI.EditUILabelText("enemy_name", pUser.pUserInfo.strName);

                                UISprite pObjectSprite = (UISprite)pUnit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
                                pObjectSprite.color = new Color(1, 0.3843137f, 0.7411765f, 1);
                                pObjectSprite.spriteName = CDefine.GetGradeAura(pUnit.pCharacter.btGrade);

                                // Each enemy unit fills in the HP bar and labels of its team UI
                                // slot: grade, mastery color, and master rank. The rank label is
                                // shown only when the rank is above 0.
                                byte btIndex = teamInfo.GetUISlot(btKey);

                                pUIManager.pGamePlayUI.ActiveUI("enemy_hp_bar" + btIndex, true);
                                pUIManager.pGamePlayUI.EditUILabelText("enemy_ui_btt_star_num" + btIndex, pUnit.pCharacter.btGrade.ToString());
                                pUIManager.pGamePlayUI.SetColor("enemy_ui_btt_icon_mastery" + btIndex, pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery), false );
                                pUIManager.pGamePlayUI.ActiveUI("enemy_ui_btt_mastery_num" + btIndex, pUnit.pCharacter.btMasterRank > 0);
                                pUIManager.pGamePlayUI.SetColor("enemy_ui_btt_mastery_num" + btIndex, pAdvanceControl.GetMasteryColor(pUnit.pCharacter.btMastery), false );
                                pUIManager.pGamePlayUI.EditUILabelText("enemy_ui_btt_mastery_num" + btIndex, "+" + pUnit.pCharacter.btMasterRank);
                            }

                            ++iUserQueue;
                        }
					}

				}
				else
				{
					foreach( byte btKey in teamInfo.dicTeamCharacter.Keys )
					{
						byte btSlot = 0;
						// A raid mate's heroes stand at their raid slots; the player's own are the player's heroes (slot 0).
						if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid && pUser.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq )
						{
							btSlot = btKey;
						}

						CCharacter pCharacter = (CCharacter)pUser.pUserInfo.GetCharacter( teamInfo.dicTeamCharacter[ btKey ].iCharacterIndex, btSlot );
						if( pCharacter == null )
						{
							continue;
						}

						Vector3 vTemp = Vector3.zero;
						// Time and guild raid maps place units at named regen points counting from
						// 10: the first created unit uses point "10", the next "11", and so on.
						if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.time )
						{
							int iQueue = iUserQueue;

							vTemp = pMapManager.GetMapRegen( (iQueue+10).ToString( ), null).v3Position;

						}
						else if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid )
						{
							int iQueue = iUserQueue;
							vTemp = pMapManager.GetMapRegen( (iQueue+10).ToString( ) , null).v3Position;
						}
						else
						{
							// Other maps lay the team out by formation around the map start
							// position. Key 0 always stands on the start point, and other keys
							// step back in x and aside in z.
							switch( teamInfo.eTeamFormation ) 
							{
							// Basic: keys 1 and 2 step back 1.5 in x and keys 3 and up step back
							// 3; even keys move +1 in z and odd keys -1. Example: key 3 lands at
							// (-3, 0, -1) from the start.
							case e_TeamFormation.basic :
								{
									if( btKey != 0 )
									{
										if( btKey < 3 )
										{
											vTemp.x -= 1.5f;
										}
										else
										{
											vTemp.x -= 3;
										}
										
										if( btKey % 2 == 0 )
										{
											vTemp.z += 1;
										}
										else
										{
											vTemp.z -= 1;
										}
									}
									break;
								}
							// Battle: keys 0 and 1 stand at z -1 and +1, key 2 at x -1.5, and keys
							// 3 and 4 at x -3 with z -1 and +1.
							case e_TeamFormation.battle :
								{
									if( btKey == 0 )
									{
										vTemp.z -= 1;
									}
									else if( btKey == 1 )
									{
										vTemp.z += 1;
									}
									else if( btKey == 2 )
									{
										vTemp.x -= 1.5f;
									}
									else if( btKey == 3 )
									{
										vTemp.x -= 3;
										vTemp.z -= 1;
									}
									else if( btKey == 4 )
									{
										vTemp.x -= 3;
										vTemp.z += 1;
									}
									break;
								}
							// Defense: keys 0 and 1 stand at z -1 and +1, keys 2 and 3 at x -1.5
							// with z -1 and +1, and key 4 alone at x -3.
							case e_TeamFormation.defense :
								{	
									if( btKey == 0 )
									{
										vTemp.z -= 1;
									}
									else if( btKey == 1 )
									{
										vTemp.z += 1;
									}
									else if( btKey == 2 )
									{
										vTemp.x -= 1.5f;
										vTemp.z -= 1;
									}
									else if( btKey == 3 )
									{
										vTemp.x -= 1.5f;
										vTemp.z += 1;
									}
									else if( btKey == 4 )
									{
										vTemp.x -= 3;
									}
									break;
								}
							}
							
							vTemp += pMapManager.GetStartPosition();
						}
						
						// Non-PVP units are passed (100, 0, 0) where the PVP path passes the regen
						// center.
						CUnit pUnit = pUnitManager.CreateUser ( pUser.lUserSeq, pCharacter, vTemp, new Vector3(100, 0, 0), 1, false );
                        if (pUnit != null)
                        {
                            // A raid mate's unit takes the user's sequence as its parent and is
                            // registered as a guild raid unit. Those units are sorted after all
                            // users are spawned.
                            if (pUser.eFriendType == CUser.e_FriendType.play && pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid && pUser.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq)
                            {
                                pUnit.lParentUserSeq = CSingleton<CClient>.Instance.pUser.lUserSeq;
                                pUnitManager.AddGuildRaidUnit(pUnit);
                            }

                            teamInfo.SetUnitIndex(btKey, pUnit.iIndex, pUnit.pCharacter.iSkin);
                            if (pUnitManager.Get3v3SelectUnit() == 0)
                            {
                                pUnitManager.Set3v3SelectUnit(pUnit.iIndex);
                            }
                            pEventControl.AddSelectComment(pEventControl.CommentTypeToIndex(stCommentInfo.e_Type.skill), 0, pUnit);



                            if (pUnit.pObject3v3MarkVisual == null)
                            {
                                pUnit.pObject3v3MarkVisual = pUIManager.CreateAttachShadow(pUnit, null, "Prefabs/FX/FX_3v3shadow" , pUnit.sCharacterInfo.fShadowScale);
                            }

                            UISprite pObjectSprite = (UISprite)pUnit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren(typeof(UISprite));
                            pObjectSprite.color = new Color(0, 0.7450981f, 1, 1);

                            pObjectSprite.spriteName = CDefine.GetGradeAura(pUnit.pCharacter.btGrade);

                            ++iUserQueue;
                        }
					}
				}
				// Once a user's team is spawned, stat points are reset. Griffon and silverWing
				// units, if present, get their stage-start skill gauge filled and fixed equip
				// skill entries set to one stage use, and one gauge is also emptied.
				pUser.pUserInfo.ResetStatsPoint( true, true );
                
                int iIndex = teamInfo.GetUnitIndexAtCharacter((int)stCharacterInfo.e_Character.griffon);
                CUnit pHealUnit = pUnitManager.GetUnit(iIndex);
                if (pHealUnit != null)
                {
                    pHealUnit.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.stageStart);
			        CPlayerInfo.cEquipSkill pEquipSkill = pHealUnit.pPlayerInfo.GetEquipSkillInfoByIndex( 191 );
                    if (pEquipSkill != null)
                    {
                        pEquipSkill.btStageCount = 1;
                    }

                    pEquipSkill = pHealUnit.pPlayerInfo.GetEquipSkillInfoByIndex( 192 );
			        if( pEquipSkill != null )
			        {
			            pEquipSkill.fSkillGage = 0;
                        pEquipSkill.btStageCount = 1;
			        }

                }

                iIndex = teamInfo.GetUnitIndexAtCharacter((int)stCharacterInfo.e_Character.silverWing);
                CUnit pHeal2Unit = pUnitManager.GetUnit(iIndex);
                if (pHeal2Unit != null)
                {
                    pHeal2Unit.pPlayerInfo.ChargeSkillGageMax(stSkillInfo.e_InvokeType.stageStart);
                    CPlayerInfo.cEquipSkill pEquipSkill = pHeal2Unit.pPlayerInfo.GetEquipSkillInfoByIndex(421);
                    if (pEquipSkill != null)
                    {
                        pEquipSkill.btStageCount = 1;
                    }
                }
            }
		}

		// Rotation maps add the user's azit character at the origin, and guild raid maps sort the
		// raid units collected above.
		if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation )
		{
			CCharacter azit = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter( stCharacterInfo.e_Character.azit );
			if( azit != null )
			{
				pUnitManager.CreateUser ( CSingleton<CClient>.Instance.pUser.lUserSeq, azit, Vector3.zero, new Vector3( ), 1, false );
			}
		}
        else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
        {
            pUnitManager.SortGuildRaidUnit();
        }

        pUIManager.pGamePlayUI.SetJoystick(true);

        pUIManager.UpdateSkillGageUI(null, false);

        CSingleton<CClient>.Instance.pUser.pUserInfo.iRoundNow = pMapManager.GetRound();

        CCameraManager pCameraManager = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
		// The camera target object is moved under the game play scene. The soldier camera then
		// follows it, tracks the user unit's transform and drives the main camera.
		GameObject goCameraTarget = GameObject.Find("CameraTarget");
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        goCameraTarget.transform.parent = pMapControl.GetGamePlayScene().transform;
        pCameraManager.pSoldierCamera.target = (Transform)goCameraTarget.GetComponent( typeof( Transform ) );
        pCameraManager.pSoldierCamera.soldier = pUnitManager.GetUserUnit().pVisual.pTransform;
        pCameraManager.pSoldierCamera.mainCamera = pCameraManager.GetCamera( CCameraManager.E_CAMERA.CAMERA_MAIN );

        // If the screen is taller for its width than the design resolution, the orthographic size
        // grows by at most 0.5. Example: a design ratio of 0.5625 on a 1024x768 screen (0.75)
        // gives 1 - 0.75 = 0.25, scaled to about 0.499, so the size is about 3.0. Raid maps add 1
        // on both paths, and the base size is 2.5.
        float currRatio = CDefine.v2Resolution.y / CDefine.v2Resolution.x;
        float resultRatio = (float)Screen.height / (float)Screen.width;



        if (currRatio < resultRatio)
        {
            float fAngle = currRatio / resultRatio;
            fAngle = 1 - fAngle;
            fAngle = (fAngle / 0.2503998f) * 0.5f;
            if (fAngle > 0.5f)
            {
                fAngle = 0.5f;
            }

            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid
                || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
            {
                fAngle += 1;
            }

            CSingleton<CGlobalUI>.Instance.orthographicSize = 2.5f + fAngle;
            pCameraManager.pSoldierCamera.mainCamera.orthographicSize = CSingleton<CGlobalUI>.Instance.orthographicSize;

        }
        else
        {
            float fAngle = 0;
            if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid
                || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid)
            {
                fAngle += 1;
            }

            CSingleton<CGlobalUI>.Instance.orthographicSize = 2.5f + fAngle;
            pCameraManager.pSoldierCamera.mainCamera.orthographicSize = CSingleton<CGlobalUI>.Instance.orthographicSize;
        }


		// Starts the soldier camera only after its target, soldier and main camera are assigned.
		pCameraManager.pSoldierCamera.Start();

		CSingleton<CClient>.Instance.pGameMode.ClearMode();

		// 무기 잔상 빛 끄기.
		COptionControl pOptionControl = (COptionControl)a_pClient.Control ( CControl.EControlID.CI_OPTION_CONTROL );
		// The FX option is saved and switched off while the warm-up kills below run, then restored
		// after the cleanup.
		COptionControl.E_FX eFx = pOptionControl.eFx;
		pOptionControl.eFx = COptionControl.E_FX.FX_OFF;
		pOptionControl.SetFX();

		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);

		// Requests each collected sound's audio source once by name; the names came from missile
		// counting in LoadFromFile.
		foreach ( string strSound in m_dicTotalSoundCount.Keys )
		{
			pSoundControl.GetAudioSource( strSound );
		}
		m_dicTotalSoundCount.Clear();
			
		Vector3 v3TempDir = Vector3.zero;
		// The warm-up damage calls below are given a direction of (-1000, -1000, -1000).
		v3TempDir.x = v3TempDir.y = v3TempDir.z = -1000.0f;
        CUnit pPlayerUnit = pUnitManager.GetUserUnit();
		
		pUnitManager.lackProcess();

        CCardControl pCardControl = (CCardControl)a_pClient.Control(CControl.EControlID.CI_CARD_CONTROL);
        
        //아이템 레이저에 맞는 문제로 미리로드 후 삭제.
        CItemManager pItemManager = (CItemManager)Manager(CManager.EManagerID.MI_ITEM_MANAGER);

        CUnit pMonsterUnit;
        // All warm-up monsters spawn at the map's first regen point with a scale of 1 on each
        // axis.
        string pFirstRegen = pMapManager.GetFirstRegen();

		// Each preloaded card is spawned and hit for 100 by the user unit. It then goes through
		// the die process with its die motion turned off and is removed. Example: three card
		// indices create and remove three units.
		for( int i = 0; i < m_lstPreLoadMonster.Count; ++i )
		{
			stCardInfo pCardInfo = pCardControl.GetCardInfo(m_lstPreLoadMonster[i]);

			CDefine.v3Temp.x = CDefine.v3Temp.y = CDefine.v3Temp.z = 1;

			pMonsterUnit = pUnitManager.CreateMonster(0, 0, pCardInfo.iIndex, pFirstRegen, CDefine.v3Temp, 0.0f, string.Empty);
			if( pMonsterUnit != null )
			{
                //추가로 몬스터가 죽는데에 대한 처리
			    pUnitManager.DamageProcess( pPlayerUnit, pMonsterUnit, v3TempDir, 100, true, CCollisionProcess.e_CollisionPart.BODY, 0, 0);
			    pUnitManager.DieProcess(pPlayerUnit, pMonsterUnit, 0, false, new Vector3());
                if (pMonsterUnit.pAnimatorController != null)
                {
                    pMonsterUnit.pAnimatorController.SetDoDieMotion(false);
                }

                pUnitManager.RemoveUnit(pMonsterUnit.iIndex);
            }
        }
        // Drops, map actions, reserved monsters, boss HP bars, hunted monster counts, hit counts
        // and map counts are cleared after the warm-up kills, which run first.
        m_lstPreLoadMonster.Clear();

        pItemManager.ClearDropItem();

        pMapManager.ClearAction();
        pUnitManager.ClearReserveCreateMonster();

        pUIManager.pGamePlayUI.ActiveUI("play_bossHP(Clone)boss", false);
        pUIManager.pGamePlayUI.ActiveUI("play_hellgatebossHP(Clone)boss", false);
        pUIManager.pGamePlayUI.ActiveUI("play_guildraidbossHP(Clone)boss", false);
        // The return reserve icon is shown only while iReserveReturn is above 0.
        pUIManager.pGamePlayUI.ActiveUI("Icon_return_reserve", CSingleton<CGlobalUI>.Instance.iReserveReturn > 0);

        CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();

        pPlayerUnit.pPlayerInfo.ClearHitCount();

        pMapManager.ClearAllCount();

        // Passive skills are activated on every map type except the two guild raid types.
        if (pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_raid
               && pMapManager.sMapInfo.eType != stMapInfo.e_Type.guild_newraid)
        {
            pUnitManager.ActivePassiveSkill();
        }

        pOptionControl.eFx = eFx;
		pOptionControl.SetFX();

        // Clears the preload damage flag once the warm-up kills are done.
        pUnitManager.m_bPreLoadDamageProcess = false;

        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation)
		{
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			
			// A saved stage of 0 is treated as stage 1.
			if(pUserInfo.iNowStage == 0)
			{
				pUserInfo.iNowStage = 1;

			}
			
			int iNowStage = pUserInfo.iNowStage;
			// Offline progress is applied at most once, guarded by the global flag, and may raise
			// the stage passed to NextRound. If the offline child UI does not exist afterwards, a
			// PVP rematch request is made.
			if( CSingleton<CGlobalUI>.Instance.bCalcOfflineStage == false )
			{
				CSingleton<CGlobalUI>.Instance.bCalcOfflineStage = true;
				
				iNowStage = CalcOffLineStage(iNowStage);
				
				CChildUI pOfflineUi = (CChildUI)pUIManager.pGamePlayUI.GetChildUI( CChildUI.EChildID.offline );
				if( pOfflineUi == null )
				{
					pUIManager.pGamePlayUI.RequestPVPReMatch();
				}
			}
			

 		    List<CPet> lstPet = pUserInfo.lstPet;
            CPet pEquipPet = null;
            // The first equipped pet in the list is spawned at the start position, and both the
            // unit and the pet index are stored on the user info.
            for (int i = 0; i < lstPet.Count; i++)
            {
                if (lstPet[i].bEquip == true)
                {
                    pEquipPet = lstPet[i];
                    break;
                }
            }

            if (pEquipPet != null)
            {
                CUnit pPetUnit = pUnitManager.CreatePet(CSingleton<CClient>.Instance.pUser.lUserSeq, pEquipPet, pMapManager.GetStartPosition(), 1.0f);
                pUserInfo.UserPet = pPetUnit;
                pUserInfo.iEquipPetIndex = pEquipPet.iPetIndex;
            }

		    // Starts the round at the possibly advanced stage with no delay.
		    pMapManager.NextRound( iNowStage, 0.0f);
		}
	}

	/// <summary>
	/// Turns the time since the saved key into offline battles. It advances the stage by whole
	/// battle intervals, up to the max stage, and totals the stage reward items and offline gold.
	/// It then shows the offline UI and records the result to the account server. It returns the
	/// new stage, or the given stage when no battle fits.
	/// </summary>
	public int CalcOffLineStage( int iNowStage )
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// A saved key equal to this fixed value returns the stage unchanged and does no other
		// work.
		if( pUserInfo.lSaveDateKey == 20160415123022 )
		{
			return iNowStage;
		}
		
		DateTime realTime = CSingletonMono<CWebManager>.newInstance.GetRealTime();
		DateTime firstPlayTime = realTime;
		try
        {
			// The save key holds a moment as a 14-digit yyyyMMddHHmmss number. If it fails to
			// parse, the key is rewritten to the real time and the span stays zero, so no battles
			// are counted.
			firstPlayTime = DateTime.ParseExact(pUserInfo.lSaveDateKey.ToString(),"yyyyMMddHHmmss",null);
        }
        catch
        {
            pUserInfo.lSaveDateKey = long.Parse(realTime.ToString("yyyyMMddHHmmss"));
        }

		// Elapsed span from the saved moment to the time reported by the web manager.
		TimeSpan ts = realTime - firstPlayTime;

        // 복귀, 신규 유저 이벤트
        if (ts.TotalDays >= 30)
        {
            // A span of 30 days or more starts the comeback event and clears old event data;
            // anything shorter starts the newbie event.
            pUserInfo.SetComebackEvent();
            pUserInfo.ClearOldEventData();
        }
        else
        {
            pUserInfo.SetNewbieEvent();
        }

		// An offline battle takes 60 seconds, shortened by the special item's etc value times its
		// count, and cut to a third while day package 812 is active. Example: an etc value of 2
		// with 5 items gives 50 seconds, or about 16.7 with the package.
		float fDelay = 60.0f;
		int iSpecialCount = pUserInfo.GetItemCount(410005);

		CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		
		if(iSpecialCount > 0)
		{
			stEtcInfo spItemEtc =  itemControl.GetEtcInfo(410005);
			float iInvestGold = spItemEtc.fEtcValue;
			float spValue = iInvestGold * iSpecialCount;
			fDelay = 60.0f - spValue;
		}

		bool bBuffOffLine = false;
		if( pUserInfo.dicBuyPackageDayItem.ContainsKey(812) == true
			&& pUserInfo.dicBuyPackageDayItem[812] > 0)
		{
			bBuffOffLine = true;
			fDelay /= 3f;
		}
		Dictionary<int, int> dicSpecialItem = new Dictionary<int, int>();
		
		// Battles are whole intervals of the full span. Example: 3600 seconds at 60 gives 60
		// battles, which moves stage 10 to 70 unless the max stage is lower.
		double fTotalSecond = ts.TotalSeconds;
		double iLoopCount = fTotalSecond / fDelay;
		int iBattleCount = (int)( iLoopCount );
		
		if( iBattleCount > 0 )
		{
			iNowStage += iBattleCount;
			
			if(pUserInfo.iTotalMaxStage < iNowStage)
			{
				iNowStage = pUserInfo.iTotalMaxStage;
			}
			
			// Reward items are summed per item code for every stage from the current one up to,
			// but not including, the new one.
			for ( int i = pUserInfo.iNowStage; i < iNowStage; i++ )
			{
				Dictionary<int, int> dicTemp = GetFieldItem(i);
				if( dicTemp != null && dicTemp.Count > 0 )
				{
					foreach(int iCode in dicTemp.Keys)
					{
						if(dicSpecialItem.ContainsKey(iCode) == false)
						{
							dicSpecialItem.Add( iCode, 0);
						}
						dicSpecialItem[iCode] += dicTemp[iCode];
					}
				}
			}
			
			// Gold uses the span capped at 43200 seconds, so the battle count for gold is
			// recomputed from the capped span.
			if( fTotalSecond > 43200)
			{
				fTotalSecond = 43200;
			}

			iLoopCount = fTotalSecond / fDelay;
			iBattleCount = (int)( iLoopCount );
			
			CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			
			BigInteger eHuntGold = 0;
			BigInteger eHuntGoldCurr = 0;
			int iJ = 0;
			// Each battle pays the gold of the stage it fights, starting at the current stage.
			// Once the stage would pass the new stage, the remaining battles pay the last stage's
			// gold. Example: from 10 to 13 with 6 battles, the total is g10+g11+g12+g13 plus
			// 2×g13.
			for( ;iBattleCount > 0; --iBattleCount )
			{
				int preStage = pUserInfo.iNowStage + iJ;
				if(iNowStage < preStage)
				{
					preStage = iNowStage;
					eHuntGold += (eHuntGoldCurr * iBattleCount);
					break;
				}
				
				
				eHuntGoldCurr = pMapManager.OffLineGold ( preStage );
			    eHuntGold += eHuntGoldCurr;
				++iJ;
			}
			
            // If the user has an azit, it adds its skill gold once per full cooldown that fits in
            // the capped span.
            CCharacter a_pAzit = (CCharacter)CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
			if( a_pAzit != null )
			{
			    CPlayerSkill_AzitGold pPlayerSkill = (CPlayerSkill_AzitGold)a_pAzit.pPlayerInfo.GetHavePlayerSkill( stSkillInfo.e_Type.azit1 );
				eHuntGold += (pPlayerSkill.GetGold(true) * (int)(fTotalSecond / pPlayerSkill.GetCoolTime()));
			}
			
			// Shows the offline result: gold, number of stages skipped, the span and the reward
			// items.
			pUIManager.pGamePlayUI.EH_btn_GoOffLineUI(eHuntGold, iNowStage - pUserInfo.iNowStage, ts, dicSpecialItem);
			
			// Reports the offline result to the account server as form fields, including the times
			// formatted as yyyy-MM-dd HH:mm:ss.
			WWWForm form = new WWWForm();
			form.AddField("cmd", "recordoffline");
			form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString() );
			form.AddField("gold", eHuntGold.ToString() );
			form.AddField("nowstage", pUserInfo.iNowStage );
			form.AddField("nextstage", iNowStage );
			form.AddField("skipstage", iNowStage - pUserInfo.iNowStage );
			form.AddField("maxstage", pUserInfo.iTotalMaxStage );
			form.AddField("savetime", firstPlayTime.ToString("yyyy-MM-dd HH:mm:ss") );
			form.AddField("realtime", realTime.ToString("yyyy-MM-dd HH:mm:ss") );
			form.AddField("totalsecond", ((long)ts.TotalSeconds).ToString() );
			form.AddField("specialcount", iSpecialCount );
			form.AddField("packoffline", (bBuffOffLine ? 1 : 0) );
			form.AddField("timesecond", fDelay.ToString() ); // 디버그
			
			CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data , ResponseRecordOffLine,false,35005,0.0f));
		}
		
		return iNowStage;
	}
	
	private void ResponseRecordOffLine(string data)
	{}

    /// <summary>
    /// Returns the stage reward item table for a stage, or null when it pays nothing.
    /// </summary>
    public Dictionary<int, int> GetFieldItem(int iNowStage)
    {
        CItemControl itemcontrol = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        Dictionary<int, int> result = null;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Only stages above the last rewarded stage can pay, and each paying stage is recorded so
        // it cannot pay again later.
        if (pUserInfo.iReceiveStageItem < iNowStage)
        {
            // The checks go from 100 down to 10, so each stage gets only its top tier. Stages 100
            // and 200 use the first table, 50 and 150 the second, and 30 the third; any stage not
            // divisible by 10 returns null.
            if(iNowStage % 100 == 0)
            {
                result = itemcontrol.GetStageItem(2000003, stMapInfo.e_Type.none);
                pUserInfo.iReceiveStageItem = iNowStage;
            }
            else if (iNowStage % 50 == 0)
            {
                result = itemcontrol.GetStageItem(2000002, stMapInfo.e_Type.none);
                pUserInfo.iReceiveStageItem = iNowStage;
            }
            else if (iNowStage % 10 == 0)
            {
                result = itemcontrol.GetStageItem(2000001, stMapInfo.e_Type.none);
                pUserInfo.iReceiveStageItem = iNowStage;
            }
        }
        
        return result;
    }

	/// <summary>
	/// Outside PVP, walks each living team-0 unit to its intro spot over fTime seconds and sets a
	/// camera late-update trigger for the same span.
	/// </summary>
	public void IntroMoveCharacter(float fTime)
    {
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if( pMapManager.sMapInfo.IsPVP() == true )
		{
			return;
		}
		
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

		CUser a_pUser = CSingleton<CClient>.Instance.pUser;
		cTeamInfo a_pTeamInfo = a_pUser.pUserInfo.GetTeam( 0 );
		foreach( byte btKey in a_pTeamInfo.dicTeamCharacter.Keys )
		{
			CUnit pUnit = pUnitManager.GetUnit( a_pTeamInfo.GetUnitIndex( btKey ) );
			if( pUnit == null )
			{
				continue;
			}
			if( pUnit.pUnitInfo.bDied == true)
			{
				continue;
			}
			Vector3 vTemp = Vector3.zero;
			if( btKey != 0 )
			{
				if( btKey < 3 )
				{
					vTemp.x -= 1.5f;
				}
				else
				{
					vTemp.x -= 3;
				}
				
				if( btKey % 2 == 0 )
				{
					vTemp.z += 1;
				}
				else
				{
					vTemp.z -= 1;
				}
			}
			
			// Intro spots use the basic formation offsets from the map start position. Units that
			// are missing or dead are skipped.
			pUnit.pMove.v3IntroPosition = pMapManager.GetStartPosition() + vTemp;
			
			// Any follow trigger already on the unit is removed before a new one is created toward
			// the intro spot.
			pTriggerManager.RemoveTrigger(pUnit.iIndex, typeof(CTriggerFollowTarget));
			pTriggerManager.CreateTrigger( new CTriggerFollowTarget( Time.time, fTime, pUnit.iIndex, pMapManager.GetStartPosition() + vTemp, 0, false ) );
		}

		// The camera late-update trigger is replaced rather than stacked.
		pTriggerManager.RemoveTrigger(typeof(CTriggerCameraLateUpdate));
		pTriggerManager.CreateTrigger( new CTriggerCameraLateUpdate( Time.time, fTime ) );
	}
	
	/// <summary>
	/// Outside PVP, gathers the living team and friend summon into m_dicResultTeam and picks a
	/// runaway unit. It then runs every member to a row formation around that unit's position, with
	/// the camera set to follow the runaway unit.
	/// </summary>
	public void ResultMoveCharacter(float fTime)
	{
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if( pMapManager.sMapInfo.IsPVP() == true )
		{
			return;
		}
		
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

		CUser a_pUser = CSingleton<CClient>.Instance.pUser;
		cTeamInfo a_pTeamInfo = a_pUser.pUserInfo.GetTeam( 0 );
		Vector3 v3RunawayPosition = Vector3.zero;
		m_dicResultTeam.Clear();
		foreach( byte btKey in a_pTeamInfo.dicTeamCharacter.Keys )
		{
			CUnit pUnit = pUnitManager.GetUnit( a_pTeamInfo.GetUnitIndex( btKey ) );
			if( pUnit == null )
			{
				continue;
			}
			// The gather point first takes the position of the last team unit found, dead or
			// alive. It is moved to the runaway unit's position later if that unit is alive.
			v3RunawayPosition = pUnit.pMove.vPosition;
			
			// Player skills are cleared for every team unit, including dead units, which are then
			// left out of the result team.
			pUnit.pPlayerInfo.ClearPlayerSKill( true, false, false, false );
			if( pUnit.pUnitInfo.bDied == true)
			{
				continue;
			}
			
			// The result team is keyed by arrival order. The dictionary is cleared at the start of
			// each call, so keys start again from 0.
			m_dicResultTeam.Add( (byte)m_dicResultTeam.Count , pUnit.iIndex);
		}
		
		// A living friend summon joins the result team after the team members, taking the next
		// key.
		CUnit pSummonUnit = pUnitManager.GetFriendSummonUnit();
		if( pSummonUnit != null )
		{
			pSummonUnit.pPlayerInfo.ClearPlayerSKill( true, false, false, false );
			if( pSummonUnit.pUnitInfo.bDied == false)
			{
				m_dicResultTeam.Add( (byte)m_dicResultTeam.Count , pSummonUnit.iIndex);
			}
		}
		
		// The user unit leads, or the summon if the user unit is missing or dead. If neither is
		// available, the first living member is chosen in the loop below.
		CUnit pRunawayUnit = pUnitManager.GetUserUnit();
		if( pRunawayUnit == null || pRunawayUnit.pUnitInfo.bDied == true )
		{
			pRunawayUnit = pSummonUnit;
		}
		
		if( pRunawayUnit != null && pRunawayUnit.pUnitInfo.bDied == false)
		{
			v3RunawayPosition = pRunawayUnit.pMove.vPosition;
		}
		
		// More than five members set the gather point to z -0.5. The x value is then clamped to
		// the range 3 to 15, so 20 becomes 15 and 1 becomes 3.
		if( (int)m_dicResultTeam.Count > 5 )
		{
			v3RunawayPosition.z = -0.5f;
		}
		
		if( 15 < v3RunawayPosition.x )
		{
			v3RunawayPosition.x = 15;
		}
		else if( v3RunawayPosition.x < 3 )
		{
			v3RunawayPosition.x = 3;
		}
		
		foreach( byte btKey in m_dicResultTeam.Keys )
		{
			CUnit pUnit = pUnitManager.GetUnit( m_dicResultTeam[ btKey ] );
			if( pUnit == null )
			{
				continue;
			}
			if( pUnit.pUnitInfo.bDied == true)
			{
				continue;
			}
			
			if( pRunawayUnit == null )
			{
				pRunawayUnit = pUnit;
			}
			
			// Keys 1 to 4 alternate sides in a front row: key 1 goes to x -1, key 2 to +1, key 3
			// to -2 and key 4 to +2. Keys 5 and up form a back row at z 1.5, where key 5 goes to
			// -1, key 6 to 0 and key 7 to -2.
			Vector3 vTemp = Vector3.zero;
			if( btKey != 0 )
			{
				if( btKey < 5 )
				{
					if( btKey % 2 == 0 )
					{
						vTemp.x += btKey / 2;
					}
					else
					{
						vTemp.x -= ((btKey / 2) + 1);
					}
				}
				else
				{
					if( btKey % 2 == 0 )
					{
						vTemp.x += ((btKey - 5) / 2);
					}
					else
					{
						vTemp.x -= (((btKey - 5) / 2) + 1);
					}
					vTemp.z = 1.5f;
				}
			}
			pUnit.pPlayerInfo.ClearPlayerSKill( true, false, false, false ); 
			// Each member stops avoiding obstacles, loses all triggers on its unit and visual
			// index, and has its motion stop cleared. It then runs to its spot over fTime with
			// animator speed 2.0.
			pUnit.SetNavObstacleAvoidanceType(ObstacleAvoidanceType.NoObstacleAvoidance);
			pTriggerManager.RemoveTrigger( pUnit.iIndex);
			pTriggerManager.RemoveTrigger( pUnit.sVisualIndex);
			pUnit.pUnitInfo.bMotionStop = false;
			pTriggerManager.CreateTrigger( new CTriggerFollowTarget( Time.time, fTime, pUnit.iIndex, v3RunawayPosition + vTemp, 0, true ) );
			pTriggerManager.CreateTrigger( new CTriggerAnimatorSpeed( Time.time, fTime, pUnit.iIndex, 2.0f ) );
		}
		
		bool bExit = false;
		// If the runaway unit already has a soldier camera trigger, that trigger is kept and set
		// never to end. Otherwise all such triggers are replaced with one that starts 0.1 seconds
		// later.
		CTrigger pTrigger = pTriggerManager.GetTrigger(pRunawayUnit.iIndex, typeof(CTriggerTargetSoldierCamera));
		if( pTrigger != null )
		{
			bExit = true;
			pTrigger.fEndTime = float.MaxValue;
		}
		if( bExit == false )
		{
			pTriggerManager.RemoveTrigger(typeof(CTriggerTargetSoldierCamera));
			pTriggerManager.CreateTrigger( new CTriggerTargetSoldierCamera(Time.time + 0.1f, float.MaxValue, pRunawayUnit.iIndex, 1.75f, float.MaxValue ) );
		}
	}
	
	/// <summary>
	/// Outside PVP, moves each living member of the last result team 10 units forward in x after
	/// fDelay. It must follow ResultMoveCharacter, which fills the team.
	/// </summary>
	public void NextStageMoveCharacter(float fTime, float fDelay )
	{
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if( pMapManager.sMapInfo.IsPVP() == true )
		{
			return;
		}
		
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
	
		foreach( byte btKey in m_dicResultTeam.Keys )
		{
			CUnit pUnit = pUnitManager.GetUnit( m_dicResultTeam[ btKey ] );
			if( pUnit == null )
			{
				continue;
			}
			if( pUnit.pUnitInfo.bDied == true)
			{
				continue;
			}
			Vector3 vTemp = Vector3.zero;
			vTemp.x += 10;
			pTriggerManager.RemoveTrigger(pUnit.iIndex, typeof(CTriggerFollowTarget));
			pTriggerManager.CreateTrigger( new CTriggerAnimStateChange( Time.time + fDelay, 0,pUnit.iIndex, (int)CAnimatorController.e_State.Run, false) );
			// The target is taken from the unit's position at call time. Both the switch to Run
			// and the move over fTime start fDelay seconds from now.
			pTriggerManager.CreateTrigger( new CTriggerFollowTarget( Time.time + fDelay, fTime, pUnit.iIndex, pUnit.pMove.vPosition + vTemp, 0, false ) );
			
		}
		
		// The camera late-update trigger is replaced by one that starts after the same delay and
		// never ends.
		pTriggerManager.RemoveTrigger(typeof(CTriggerCameraLateUpdate));
		pTriggerManager.CreateTrigger( new CTriggerCameraLateUpdate( Time.time + fDelay, float.MaxValue ) );
	}
}
