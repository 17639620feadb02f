/*
 * Ends the game as a loss once the action's delay has passed. It flags the game mode as ended and
 * lost, switches to the result state with a one-second change time, and completes. On guild
 * cooperative and guild raid maps it also kills each character unit of the user's first team, so
 * the HP bars and death handling show the loss.
 */
using UnityEngine;

public class CMapActLose : CMapAction
{
	public CMapActLose()
	{
		m_eAction = e_Action.lose;
	}

	public override void Clear(CGameMain pGameMain)
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
	}

	public override void Action(CGameMain pGameMain)
	{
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
		}

		CSingleton<CClient>.Instance.pGameMode.bEnd = true;
		CSingleton<CClient>.Instance.pGameMode.bLose = true;

		CSingleton<CState>.Instance.ChangeEventState( CState.E_EVENT_STATES.ESTATE_RESULT );
		CSingleton<CState>.Instance.AddEventStateChangeTime( 1.0f, true );

		m_bComplete = true;

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		if( pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_coop || pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_newraid )
		{
			CUIManager pUIManager = (CUIManager)pGameMain.Manager( CManager.EManagerID.MI_UI_MANAGER );
			CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );

			cTeamInfo teamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam( 0 );
			foreach( byte btArray in teamInfo.dicTeamCharacter.Keys )
			{
				CUnit pUnit = pUnitManager.GetUnit( teamInfo.GetUnitIndex( btArray ) );
				if( pUnit != null )
				{
					// The previous HP is kept so the HP bar update and the death processing are
					// given the drop from it to zero.
					ScottGarland.BigInteger biBeforeHP = pUnit.pUnitInfo.biHP;
					pUnit.pUnitInfo.biHP = 0;
					pUIManager.UpdateHPBarLabel( pUnit, biBeforeHP );
					pUIManager.AddText2DUI( "Prefabs/UI/play_userHP", pUnit.pUnitInfo.biHP, pUnit.pUnitInfo.biMaxHP, pUnit, CUIManager.cGameText.e_Type.hpbar, "game_over" );

					pUnitManager.DieProcess( null, pUnit, biBeforeHP, false, Vector3.zero, true );
				}
			}
		}
	}
}
