/*
 * Decides a PVP result once the action's delay has passed, then moves to the result state. With no
 * opposing user unit, the user wins. Otherwise the side with the higher remaining HP percentage
 * wins, and on equal percentages neither win nor lose is set.
 */
using UnityEngine;

public class CMapActPVPResult : CMapAction
{
	public CMapActPVPResult()
	{
		m_eAction = e_Action.pvpResult;
	}

	public override void Clear( CGameMain pGameMain )
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
	}

	public override void Action( CGameMain pGameMain )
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

		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
		CUnit pUnit = pUnitManager.GetUserUnit();
		CUnit pOtherUnit = pUnitManager.GetOtherUserUnit( CSingleton<CClient>.Instance.pUser.lUserSeq );
		if( pOtherUnit == null )
		{
			CSingleton<CClient>.Instance.pGameMode.bWin = true;
		}
		else
		{
			// Percentages from max and current HP let units with different max HP be compared
			// fairly.
			float fUserPer = CDefine.CalPercent( pUnit.pUnitInfo.biMaxHP, pUnit.pUnitInfo.biHP );
			float fOtherPer = CDefine.CalPercent( pOtherUnit.pUnitInfo.biMaxHP, pOtherUnit.pUnitInfo.biHP );
			if( fUserPer > fOtherPer )
			{
				CSingleton<CClient>.Instance.pGameMode.bWin = true;
			}
			else if( fUserPer < fOtherPer )
			{
				CSingleton<CClient>.Instance.pGameMode.bLose = true;
			}
		}

		CSingleton<CState>.Instance.ChangeEventState( CState.E_EVENT_STATES.ESTATE_RESULT );
		CSingleton<CState>.Instance.AddEventStateChangeTime( 1.0f, true );

		m_bComplete = true;
	}
}
