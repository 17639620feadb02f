/*
 * Map action that ends a stage as a win. Once the delay since its first call has passed, it marks
 * the game mode as ended and won and schedules the result-state trigger, with argument 2 for guild
 * raids and 8 otherwise. It then makes monsters self-destruct. Next it either schedules a
 * final-shoot trigger or, when the mode's monster-die event is on, makes each monster unbeatable
 * for 4 seconds. It schedules the character walk-out one second later, clears queued message
 * comments and reports completion.
 */
using System;
using UnityEngine;

public class CMapActWin : CMapAction
{
    public CMapActWin( )
    {
		m_eAction			= e_Action.win;
    }

	public override void Clear( CGameMain pGameMain )
	{

		m_bProcess			= false;

		m_fActionTime		= 0;
		m_bComplete			= false;
		m_bKeepAction		= false;
    }

	public override void Action(CGameMain pGameMain)
	{
        // A zero action time marks the first call since Clear, which stamps the game time; e.g.
        // with a delay of 2 and a first call at game time 30, the rest runs from 32 onward.
        if (m_fActionTime == 0)
            m_fActionTime = pGameMain.GameTime();

		if(pGameMain.GameTime() < m_fDelayTime + m_fActionTime)
			return ;
        
        if(m_bProcess == false)
        {
            m_bProcess = true;
        }
		
		// The delay is timed with GameTime, but the triggers below are stamped with Time.time.
		CSingleton<CClient>.Instance.pGameMode.bEnd = true;
		CSingleton<CClient>.Instance.pGameMode.bWin = true;

		byte bMonsterDieEvent = 0;
		if(CSingleton<CClient>.Instance.pGameMode.bMonsterDieEvent)
		{
			bMonsterDieEvent = 1;
		}
		else
		{
			bMonsterDieEvent = 0;
		}

		CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		if(pMapManager.sMapInfo.eType == stMapInfo.e_Type.guild_raid)
		{
			pTriggerManager.CreateTrigger(new CTriggerChangeEventState(Time.time
				, 0
				, CState.E_EVENT_STATES.ESTATE_RESULT, 2));
		}
		else
		{
			pTriggerManager.CreateTrigger(new CTriggerChangeEventState(Time.time
				, 0
				, CState.E_EVENT_STATES.ESTATE_RESULT, 8));
		}

		CUnitManager			pUnitManager		= (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		//1.자폭할 놈들 모두 자폭(몬스터 도망)
		pUnitManager.AllMonsterSelfDestruct();

		if(bMonsterDieEvent == 0)
		{
			//2.모드 하나씩 마무리 짓기
			pTriggerManager.CreateTrigger(new CTriggerFinalShoot(Time.time, 2));
		}
		else
		{
			//bMonsterDieEvent이라면
			float fMonsterDieEventWaitingTime = 4;
			for(int i=0; i<pUnitManager.lstUnit.Count; i++)
			{
				if( pUnitManager.lstUnit[i].eUnitType == CUnit.e_UnitType.monster )
					pUnitManager.lstUnit[i].pUnitInfo.fUnBeatableFinalShot = Time.time + fMonsterDieEventWaitingTime;
			}
		}
		//3.캐릭터가 걸어나가게
		pTriggerManager.CreateTrigger(new CTriggerResultMoveCharacter(Time.time + 1f/*게임을 좀 보여줄필요가 있다*/
			, 0
			, 10));
		
		CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
		pEventControl.ClearMessageProcessCommentList();

		m_bComplete = true;
	}
}
