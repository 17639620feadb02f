/*
 * Runs one wave from the map manager's wave table. After the action's delay and the wave's first
 * delay, it reserves a group of monsters, then spawns further groups until the wave count is
 * reached, or forever when that count is zero. The next group is released after a regen delay or,
 * for dieAll waves, only once every monster of the last group is gone or dead. Those monsters are
 * tracked through per-slot unit indices set by SetSaveUnit. Each slot's monster and regen point
 * follow the wave's placement mode, with used-flags to avoid repeats. The user's move speed
 * increase option shortens the check interval and the delays.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMapActWaveInvoke : CMapAction
{
	private int m_iWaveIndex;
	private ushort m_usWaveCount;
	private bool m_bFirstRegen;

	/// <summary>
	/// Other map actions started once when this one first runs; only wave-invoke entries are
	/// called.
	/// </summary>
	public List<int> m_lstWaveIndex = new List<int>();

	/// <summary>
	/// When set, every slot spawns at this regen point instead of the chosen one, and the
	/// one-second check interval is skipped.
	/// </summary>
	public string strDivideRegenIndex = string.Empty;

	/// <summary>
	/// Per-slot flags marking monster entries already used by spin placement.
	/// </summary>
	private bool[] m_bUseMonsterIndex;
	/// <summary>
	/// Unit index recorded for each slot of the current group; zero means none was recorded.
	/// </summary>
	private int[] m_iMonsterIndex;

	/// <summary>
	/// Flags marking regen points already taken in the current group.
	/// </summary>
	private bool[] m_bUseRegenPoint;

	/// <summary>
	/// Game time at which the pending group may spawn, or the last spawn time for timed waves.
	/// </summary>
	private float m_fSaveRegenTime;
	private bool m_bRegen;

	private float m_fCheckTime;

	private bool m_bSpawnMonster;
	private CUnit m_pOwnUnit;

	public CMapActWaveInvoke( int iWaveIndex )
	{
		m_eAction = e_Action.waveInvoke;
		m_iWaveIndex = iWaveIndex;
	}

	public override void Clear( CGameMain pGameMain )
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
		m_usWaveCount = 0;
		m_bFirstRegen = false;
		if( m_bUseMonsterIndex != null )
		{
			for( int i = 0; i < m_bUseMonsterIndex.Length ; i++ )
			{
				m_bUseMonsterIndex[i] = false;
			}
		}
		if( m_iMonsterIndex != null )
		{
			for( int i = 0; i < m_iMonsterIndex.Length; i++ )
			{
				m_iMonsterIndex[i] = 0;
			}
		}
		if( m_bUseRegenPoint != null )
		{
			for( int i = 0; i < m_bUseRegenPoint.Length; i++ )
			{
				m_bUseRegenPoint[i] = false;
			}
		}
		m_fSaveRegenTime = 0.0f;
		m_bRegen = false;
		m_fCheckTime = 0.0f;
	}

	public override void Action( CGameMain pGameMain )
	{
		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );

		if( m_fActionTime == 0.0f )
		{
			m_fActionTime = pGameMain.GameTime();
		}
		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
		{
			return;
		}
		if( !m_bProcess )
		{
			m_bProcess = true;
			m_bKeepAction = true;

			// Linked actions run once here, and each still applies its own delay check.
			for( int i = 0; i < m_lstWaveIndex.Count; i++ )
			{
				CMapAction pMapAction = pMapManager.GetMapAction( m_lstWaveIndex[i] );
				if( pMapAction.eAction == e_Action.waveInvoke )
				{
					pMapAction.Action( pGameMain );
				}
			}
		}
		if( !pMapManager.dicWaveInfo.ContainsKey( m_iWaveIndex ) )
		{
			return;
		}
		stWaveInfo info = pMapManager.dicWaveInfo[m_iWaveIndex];
		// Example: an option value of 20 gives 0.2, so the check interval falls to 0.8 s and a 10
		// s delay to 8 s.
		float fIncrease = CSingleton<CClient>.Instance.pUser.pUserInfo.GetOptionStats( CItem.e_OptionType.moveSpeedIncrease ) * 0.01f;
		if( Time.time < m_fCheckTime + 1.0f - 1.0f * fIncrease )
		{
			// Without the single regen point the call waits out the interval; with it, every call
			// goes on.
			if( string.IsNullOrEmpty( strDivideRegenIndex ) )
				return;
		}
		m_fCheckTime = Time.time;

		if( !m_bRegen )
		{
			if( !m_bFirstRegen )
			{
				if( m_fActionTime + (info.fFirstDelay - info.fFirstDelay * fIncrease) <= pGameMain.GameTime() )
				{
					m_bFirstRegen = true;
					m_bRegen = true;

					// The arrays are sized from the wave data on the first group and reused after
					// that; Clear only zeroes them.
					m_bUseMonsterIndex = new bool[info.btMonsterCount];
					m_iMonsterIndex = new int[info.btMonsterCount];
					m_bUseRegenPoint = new bool[info.lstRegenPoint.Count];

					// Stamping now lets the spawn check below fire in this same call.
					m_fSaveRegenTime = pGameMain.GameTime();
				}
			}
			else
			{
				if( info.eRemoveMonster == stWaveInfo.e_RemoveMonster.dieAll )
				{
					m_bRegen = true;

					CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
					CUnit pUnit = null;
					// Any slot holding a living unit keeps the group from being released; a null
					// unit counts as gone.
					for( int i = 0; i < info.btMonsterCount; i++ )
					{
						pUnit = pUnitManager.GetUnit( m_iMonsterIndex[i] );
						if( pUnit != null && !pUnit.pUnitInfo.bDied )
						{
							m_bRegen = false;
							break;
						}
					}

					if( m_bRegen )
					{
						// Example: if the last monster is found dead at 200 and the regen delay is
						// 5 with no option, the next group spawns at 205 or later.
						m_fSaveRegenTime = pGameMain.GameTime() + (info.fRegenDelay - info.fRegenDelay * fIncrease);
					}
				}
				else
				{
					if( m_fSaveRegenTime + (info.fRegenDelay - info.fRegenDelay * fIncrease) <= pGameMain.GameTime() )
					{
						m_fSaveRegenTime = pGameMain.GameTime();
						m_bRegen = true;

						CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
						// Remove mode clears the previous group first. Surviving units fade and
						// are removed 1.3 s later, and the spawn is pushed 1.5 s out so it follows
						// the removal.
						if( info.eRemoveMonster == stWaveInfo.e_RemoveMonster.remove )
						{
							for( int i = 0; i < m_iMonsterIndex.Length; i++ )
							{
								CUnit pUnit = pUnitManager.GetUnit( m_iMonsterIndex[i] );

								if( pUnit == null )
								{
									continue;
								}
								if( pUnit.eUnitType == CUnit.e_UnitType.user )
								{
									continue;
								}
								if( pUnit.pUnitInfo == null )
								{
									continue;
								}

								pUnit.pUnitInfo.bMotionStop = true;
								float fWaitRemoveTime = 1.3f;
								if( pUnit.eUnitType == CUnit.e_UnitType.Object )
								{

									fWaitRemoveTime = 1.3f;


								}

								CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );
								pTriggerManager.CreateTrigger( new CTriggerRemoveUnit( Time.time + fWaitRemoveTime, 0.0f, pUnit.iIndex ) );
								pTriggerManager.CreateTrigger( new CTriggerSetSkinnedMeshTextureAlphaFadeOut( Time.time + fWaitRemoveTime - 1.0f, 1.0f, pUnit.sVisualIndex, "_Color" ) );
							}
							m_fSaveRegenTime = pGameMain.GameTime() + 1.5f;

						}
					}
				}
			}
		}

		if( m_bRegen && m_fSaveRegenTime <= pGameMain.GameTime() )
		{
			m_bRegen = false;

			// The used-flags are reset so each group can choose from all entries again.
			for( int i = 0; i < info.btMonsterCount; i++ )
			{
				m_bUseMonsterIndex[i] = false;
			}
			for( int i = 0; i < info.lstRegenPoint.Count; i++ )
			{
				m_bUseRegenPoint[i] = false;
			}

			// A wave count of zero means no limit; otherwise groups spawn until the count is
			// reached.
			if( m_usWaveCount < info.usWaveCount || info.usWaveCount == 0 )
			{
				m_usWaveCount++;

				CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );

				// added: the single regen point
				List<stMapRegen> lstMapRegen = null;

				int iMonsterIndex = 0;
				int iRegenIndex = 0;
				for( byte i = 0; i < info.btMonsterCount; i++ )
				{
					switch( info.eRandomPlace )
					{
						// Locked mode takes the slot's own entry, or the first entry when the list
						// is shorter, and rank 0, which is the first free regen point.
						case stWaveInfo.e_RandomPlace.locked:
							{
								if( info.lstMonsterIndex.Count <= i )
								{
									iMonsterIndex = pMapManager.GetMonsterSetIndex( info.lstMonsterIndex[0], 0 );
								}
								else
								{
									iMonsterIndex = pMapManager.GetMonsterSetIndex( info.lstMonsterIndex[i], 0 );
								}
								iRegenIndex = 0;
							}
							break;
						case stWaveInfo.e_RandomPlace.random:
							{
								iMonsterIndex = pMapManager.GetMonsterSetIndex( info.lstMonsterIndex[CSingleton<CRandomTable>.Instance.GetRandom( 17 + i, 0, info.lstMonsterIndex.Count )], 0 );
								// The rank range shrinks by one per slot, matching the number of
								// regen points still free.
								iRegenIndex = CSingleton<CRandomTable>.Instance.GetRandom( 18 + i, 0, info.lstRegenPoint.Count - i );
							}
							break;
						case stWaveInfo.e_RandomPlace.random_place:
							{
								if( info.btSpin == 1 )
								{

									// Picks a random rank among unused monster entries, then walks
									// the flags to find the entry at that rank. Example: with
									// flags false, true, false and rank 1, the walk counts entry
									// 0, skips entry 1, and chooses entry 2 at count 2.
									int iMonsterCheck = CSingleton<CRandomTable>.Instance.GetRandom( 17 + i, 0, info.lstMonsterIndex.Count - i );
									int iJudge = 0;
									for( int j = 0; j < info.btMonsterCount; j++ )
									{
										if( !m_bUseMonsterIndex[j] )
										{
											++iJudge;
										}
										if( iMonsterCheck == ( iJudge - 1 ) )
										{
											m_bUseMonsterIndex[j] = true;
											iMonsterIndex = pMapManager.GetMonsterSetIndex( info.lstMonsterIndex[j < info.lstMonsterIndex.Count ? j : 0], 0 );
											break;
										}
									}
									// A count of zero means every entry was used, so the flags are
									// reset and the walk is repeated.
									if( iJudge == 0 )
									{
										for( int j = 0; j < info.btMonsterCount; j++ )
										{
											m_bUseMonsterIndex[j] = false;
										}

										for( int j = 0; j < info.btMonsterCount; j++ )
										{
											if( !m_bUseMonsterIndex[j] )
											{
												++iJudge;
											}

											if( iMonsterCheck == ( iJudge - 1 ) )
											{
												m_bUseMonsterIndex[j] = true;
												iMonsterIndex = pMapManager.GetMonsterSetIndex( info.lstMonsterIndex[j < info.lstMonsterIndex.Count ? j : 0], 0 );
												break;
											}
										}
									}
								}
								else
								{
									if( info.lstMonsterIndex.Count <= i )
									{
										iMonsterIndex = pMapManager.GetMonsterSetIndex( info.lstMonsterIndex[0], 0 );
									}
									else
									{
										iMonsterIndex = pMapManager.GetMonsterSetIndex( info.lstMonsterIndex[i], 0 );
									}
								}
                               
								iRegenIndex = CSingleton<CRandomTable>.Instance.GetRandom( 19 + i, 0, info.lstRegenPoint.Count - i );
							}
							break;
					}

					stCardInfo sCardInfo = pCardControl.GetCardInfo( iMonsterIndex );
					if( sCardInfo.iIndex == 0 )
					{
						CDefine.DebugLogError("sCardInfo null: " + iMonsterIndex);
						// Missing card data ends this group early; later slots are not spawned,
						// though the group is still counted.
						break;
					}

					int iArray = 0;
					string strCheckRP = string.Empty;
					// The same rank walk as for monsters: the regen index selects the n-th free
					// point, which is then marked used.
					for( int j = 0; j < info.lstRegenPoint.Count; j++ )
					{
						if( !m_bUseRegenPoint[j] )
						{
							iArray++;
						}
						if( iRegenIndex == ( iArray - 1 ) )
						{
							m_bUseRegenPoint[j] = true;

							// added: the single regen point
							if( !string.IsNullOrEmpty( strDivideRegenIndex ) )
							{
								lstMapRegen = pMapManager.GetlstMapRegen( strDivideRegenIndex, m_pOwnUnit );
								strCheckRP = strDivideRegenIndex;
							}
							else
							{
								lstMapRegen = pMapManager.GetlstMapRegen( info.lstRegenPoint[j], m_pOwnUnit );
								strCheckRP = info.lstRegenPoint[j];
							}
							break;
						}
					}
					if( iArray == 0 )
					{
						for( int j = 0; j < info.lstRegenPoint.Count; j++ )
						{
							m_bUseRegenPoint[j] = false;
						}

						for( int j = 0; j < info.lstRegenPoint.Count; j++ )
						{
							if( !m_bUseRegenPoint[j] )
							{
								iArray++;
							}
							if( iRegenIndex == ( iArray - 1 ) )
							{
								m_bUseRegenPoint[j] = true;

								// added: the single regen point
								if( !string.IsNullOrEmpty( strDivideRegenIndex ) )
								{
									lstMapRegen = pMapManager.GetlstMapRegen( strDivideRegenIndex, m_pOwnUnit );
									strCheckRP = strDivideRegenIndex;
								}
								else
								{
									lstMapRegen = pMapManager.GetlstMapRegen( info.lstRegenPoint[j], m_pOwnUnit );
									strCheckRP = info.lstRegenPoint[j];
								}
								break;
							}
						}
					}
					if( lstMapRegen == null )
					{
						CDefine.DebugLogError("lstMapRegen null: " + strCheckRP);
						break;
					}

					CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
					float fSpin = 0.0f;
					if( info.btSpin == 1 )
					{
						// Spreads the group evenly around a circle: four monsters get angles of 1,
						// 91, 181 and 271 degrees.
						fSpin = (360.0f * ( (float)i / (float)info.btMonsterCount )) + 1.0f;
					}
					pUnitManager.ReserveCreateMonster( m_iIndex, i, sCardInfo.iIndex, lstMapRegen[0].strIndex, lstMapRegen[0].v3Position, fSpin, string.Empty, m_bSpawnMonster );

                    // Dubhe miniwave spawn
                    if( (pMapManager.sMapInfo.eType == stMapInfo.e_Type.day_of_week) && (sCardInfo.eGrade == stCardInfo.e_Grade.boss) ) {
                        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
                        bool bDUBHE = pItemControl.GetAppearDubhe();

                        if (bDUBHE) {
                            // On day-of-week maps, when a boss spawns and the item control reports
                            // the extra appearance, one more monster is reserved. It has a fixed
                            // card index, a fixed position and owner 0, and the destroy
                            // condition's count grows by one.
                            pUnitManager.ReserveCreateMonster( 0, i, 1001101, lstMapRegen[0].strIndex, new Vector3(16f, 0f, 0f), fSpin, string.Empty, m_bSpawnMonster );

                            // Destroy condition
                            CMapCondition pCondition = pMapManager.IsMapConDestroy();
                            if (pCondition != null) {
                                CMapConDestroy pConDestroy = (CMapConDestroy)pCondition;
                                pConDestroy.AddCount( 1 );
                            }
                        }
                    }
				}
			}
			else if( 0 < info.usWaveCount )
			{
				// For a limited wave, the pending group after the last one completes the action
				// instead of spawning.
				m_bComplete = true;
			}
		}
	}

	public void SetSaveUnit( int iIndex, byte btSection )
	{
		if( btSection < m_iMonsterIndex.Length )
		{
			m_iMonsterIndex[btSection] = iIndex;
		}
	}

	/// <summary>
	/// Reports whether every recorded unit of the current group is gone or dead, adding the number
	/// of such slots to iNowCount. It returns false while no group has been recorded (the first
	/// slot is zero) and when the wave data is missing or empty. Example: three slots with one unit
	/// alive add 2 and return false.
	/// </summary>
	public bool CheckMonsterAllDead( CGameMain pGameMain, ref int iNowCount )
	{
		if( m_iMonsterIndex == null || m_iMonsterIndex.Length == 0 )
		{
			return false;
		}

		if( m_iMonsterIndex[0] == 0 )
		{
			return false;
		}

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		if( !pMapManager.dicWaveInfo.ContainsKey( m_iWaveIndex ) )
		{
			return false;
		}
		stWaveInfo info = pMapManager.dicWaveInfo[m_iWaveIndex];
		if( info.btMonsterCount == 0 )
		{
			return false;
		}

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CUnit pUnit = null;
		bool bGo = false;
		for( int i = 0; i < info.btMonsterCount; i++ )
		{
			pUnit = pUnitManager.GetUnit( m_iMonsterIndex[i] );
			if( pUnit != null && !pUnit.pUnitInfo.bDied )
			{
				bGo = true;
			}
			else
			{
				// iNowCount builds on the caller's value and is not reset here.
				iNowCount = iNowCount + 1;
			}
		}
		if( bGo )
		{
			return false;
		}

		return true;
	}

	public void SetOwnUnit( CUnit pUnit )
	{
		m_pOwnUnit = pUnit;
	}

	public int iWaveIndex
	{
		get { return m_iWaveIndex; }
	}

	public bool bSpawnMonster
	{
		get { return m_bSpawnMonster; }
		set { m_bSpawnMonster = value; }
	}
}
