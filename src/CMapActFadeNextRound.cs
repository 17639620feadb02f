/*
 * Moves play to the next round and may skip several stages at once, based on the user's option
 * stats. It then sends a stage-rank result when the stage enters a new thousand band. It unlocks a
 * comic button when the stage enters a new hundred band. After a multi-stage skip it gives a short
 * speed buff to the team if any member has the assassin core option. It completes in one call.
 */
using UnityEngine;

// 다음 라운드로 이동
public class CMapActFadeNextRound : CMapAction {

	public CMapActFadeNextRound( ) {
		m_eAction 			= e_Action.fadeNextRound;
	}

    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;
    }
	
	public override void Action (CGameMain pGameMain) {
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();

		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;

		if( !m_bProcess )
			m_bProcess = true;

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

		bool bMultiGo = true;
		// All three skip branches require that the next stage is not a multiple of 100 and is
		// below iTotalMaxStage, so stage 199 always advances by one. They are tried in order, each
		// with its own random table slot. This branch needs a roll below 15 on 0..1000 and a
		// positive stageMultiGoPercent option.
		if( ( ( pMapManager.GetStage( ) + 1 ) % 100 ) != 0 && ( pMapManager.GetStage() + 1 ) < pUser.iTotalMaxStage && CSingleton<CRandomTable>.Instance.GetRandom( 107, 0, 1000 ) < 15 && pUser.GetOptionStats( CItem.e_OptionType.stageMultiGoPercent) > 0f ) {
			CSingleton<CGlobalUI>.Instance.iStageMultiGoPercent = CSingleton<CRandomTable>.Instance.GetRandom( 108, 2, Mathf.FloorToInt( pUser.GetOptionStats( CItem.e_OptionType.stageMultiGoPercent ) ) + 1);
			// Keeps the skip from crossing into the next hundred: from 195, a roll of 8 would
			// reach 203, so it is cut to 5 and lands on 200.
			if( pMapManager.GetStage() / 100 != (pMapManager.GetStage() + CSingleton<CGlobalUI>.Instance.iStageMultiGoPercent) / 100 ) {
				CSingleton<CGlobalUI>.Instance.iStageMultiGoPercent = ( (pMapManager.GetStage() + CSingleton<CGlobalUI>.Instance.iStageMultiGoPercent ) / 100 ) * 100 - pMapManager.GetStage();
			}
			if( pUser.iTotalMaxStage < (pMapManager.GetStage() + CSingleton<CGlobalUI>.Instance.iStageMultiGoPercent ) ) {
				// Then caps the skip so the stage never passes iTotalMaxStage.
				CSingleton<CGlobalUI>.Instance.iStageMultiGoPercent = pUser.iTotalMaxStage - pMapManager.GetStage();
			}
			pMapManager.NextRotationRound(CSingleton<CGlobalUI>.Instance.iStageMultiGoPercent);
		}
		else if( ( ( pMapManager.GetStage( ) + 1 ) % 100 ) != 0 && ( pMapManager.GetStage() + 1 ) < pUser.iTotalMaxStage && CSingleton<CRandomTable>.Instance.GetRandom( 110, 0, 1000 ) < Mathf.FloorToInt( pUser.GetOptionStats( CItem.e_OptionType.skillStage2GoPercent ) * 10 ) ) {
			CSingleton<CGlobalUI>.Instance.iSkillStage2GoPercent = 2;
			pMapManager.NextRotationRound( CSingleton<CGlobalUI>.Instance.iSkillStage2GoPercent );
		}
		else if( ( ( pMapManager.GetStage() + 1) % 100 ) != 0 && ( pMapManager.GetStage() + 1) < pUser.iTotalMaxStage && CSingleton<CRandomTable>.Instance.GetRandom( 109, 0, 1000 ) < Mathf.FloorToInt( pUser.GetOptionStats( CItem.e_OptionType.stage2GoPercent ) * 10 ) ) {
			CSingleton<CGlobalUI>.Instance.iStage2GoPercent = 2;
			pMapManager.NextRotationRound(CSingleton<CGlobalUI>.Instance.iStage2GoPercent);
		}
		else {
			bMultiGo = false;
			// 기존방식
			pMapManager.NextRotationRound(1);
		}

		int iReturnStage = 0;
		if( pUser.iReturnStageGo > 0 ) {
			// Maps the return stage to a thousand band: 1000 gives 1 and 1500 gives 2, while 0
			// leaves it at 0.
			iReturnStage = 1 + ( pUser.iReturnStageGo - 1 ) / 1000;
        }

		int iRank = pMapManager.GetStage() / 1000;

		// The result is sent only on the round where the previous stage was in a lower thousand
		// band and the band is above the return band. For example, going from 999 to 1001 with no
		// return stage sends rank type 5.
		if( iRank >= 1 && iRank > iReturnStage && pMapManager.GetPrevStage() / 1000 < iRank ) {
			CSingletonMono<StageRankManager>.newInstance.SendStageResult((COptionControl.e_RankType)(4 + iRank), 0, 1);
        }

		int iComicIndex = pMapManager.GetStage() / 100;
		// The comic index is raised only upward, so re-entering a lower hundred band never shows
		// the button again.
		if( iComicIndex >= 1 && pMapManager.GetPrevStage() / 100 < iComicIndex) {
			cComic pComic = CSingletonMono<ChatManager>.newInstance.GetComic( iComicIndex );
			if( pComic != null ) {
				if( pUser.iComicIndex < pComic.iIndex ) {
					pUser.iComicIndex = pComic.iIndex;

					CUIManager pUIManager = (CUIManager)pGameMain.Manager( CManager.EManagerID.MI_UI_MANAGER );
					pUIManager.pGamePlayUI.ActiveUI( "Btt_manga_item_set", true );
					pUIManager.pGamePlayUI.SetUIData( "Btt_manga_item_set", pUser.iComicIndex, UIButtonMessage.Trigger.OnClick );
				}
			}
		}

		if( bMultiGo ) {
			CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );
			CTriggerManager pTriggerManager = (CTriggerManager)pGameMain.Manager( CManager.EManagerID.MI_TRIGGER_MANAGER );

			// 이동속도 증가 스킬 넣기
			cTeamInfo pTeamInfo = pUser.GetTeam( e_TeamType.pve );
			bool bExistSkillAssasin = false;
			foreach( byte slot in pTeamInfo.dicTeamCharacter.Keys ) {
				CUnit pUnit = pUnitManager.GetUnit( pTeamInfo.GetUnitIndex( slot ) );
				if( pUnit != null ) {
					// The option is read per unit, and a single member with a positive value
					// triggers the buff for the whole team.
					long value = (long)pUnit.pCharacter.GetOptionStats( CItem.e_OptionType.charCoreAssasin, true );
					if( value > 0 ) {
						bExistSkillAssasin = true;
					}
				}
			}

			if( bExistSkillAssasin ) {
				foreach( byte slot in pTeamInfo.dicTeamCharacter.Keys ) {
					CUnit pUnit = pUnitManager.GetUnit( pTeamInfo.GetUnitIndex( slot ) );
					if( pUnit != null ) {
						if( pTriggerManager.IsExistTrigger( pUnit.iIndex, typeof( CTriggerAddOptionStatsBySkill ) ) ) {
							// An existing buff trigger of this type is removed first, so repeated
							// skips refresh the 4-second buff instead of stacking it.
							pTriggerManager.RemoveTrigger( pUnit.iIndex, typeof( CTriggerAddOptionStatsBySkill ) );
						}
						pTriggerManager.CreateTrigger( new CTriggerAddOptionStatsBySkill( Time.time, 4f, pUnit.iIndex, CItem.e_OptionType.moveSpeedIncrease, 30f ) );
					}
				}
			}
		}

		m_bComplete = true;
    }
}
