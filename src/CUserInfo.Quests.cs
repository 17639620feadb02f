/*
 * Keeps the player's quest progress and timed item effects on the client. Quest records live in
 * two dictionaries keyed first by action and then by quest index: m_dicQuestProcess holds open
 * quests and cleared quests still awaiting a reward, and m_dicQuestComplete holds non-daily quests
 * that are both cleared and rewarded. QuestProcess is fed by game events; it picks the matching
 * uncleared records, works out new progress and passes it to RequestQuestProcess, which clamps it,
 * marks clears, stores it through QuestProcessUpdate and then carries leftover progress down the
 * quest chain with NextQuestProcess. The UI query methods read the complete dictionary before the
 * process dictionary. Potions and boosts share m_lstLiveItem, and adding or removing an item that
 * affects stats triggers a stat reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region CUserInfoParameter
public partial class CUserInfo
{
	#region Function

	/// <summary>
	/// Stores one progress record. If the quest control has no definition for it (its index comes
	/// back as 0), the record goes to m_lstBackUpQuestProcess unchanged. Both dictionaries are read
	/// with the indexer, so each must already hold an entry for the quest's action or a
	/// KeyNotFoundException is thrown. The record object passed in is stored by reference when it
	/// is new; when a record already exists, its fields are copied onto the stored one instead.
	/// </summary>
	public void QuestProcessUpdate( stQuestProcess sQuestProcess, bool bNoReserveItem = false )
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuest = pQuestControl.GetQuestInfo( sQuestProcess.iIndex );
		if( sQuest.iIndex == 0 )
		{
			m_lstBackUpQuestProcess.Add( sQuestProcess );
			return;
		}

		// A non-daily quest that is both cleared and rewarded moves from the process dictionary to
		// the complete one. Daily quests never take this branch, so a rewarded daily stays in
		// m_dicQuestProcess.
		if( sQuestProcess.bClear && sQuestProcess.bReward && sQuest.eQuestType != CQuestControl.e_QuestType.daily )
		{
			if( m_dicQuestComplete[sQuest.eAction].ContainsKey( sQuestProcess.iIndex ) == false )
			{
				m_dicQuestComplete[sQuest.eAction].Add( sQuestProcess.iIndex, sQuestProcess );

			}
			else
			{
				m_dicQuestComplete[sQuest.eAction][sQuestProcess.iIndex].SetProcess( sQuestProcess.iProcess );
				m_dicQuestComplete[sQuest.eAction][sQuestProcess.iIndex].iDateKey = sQuestProcess.iDateKey;
				m_dicQuestComplete[sQuest.eAction][sQuestProcess.iIndex].iClearCount = sQuestProcess.iClearCount;
				m_dicQuestComplete[sQuest.eAction][sQuestProcess.iIndex].bClear = sQuestProcess.bClear;
				m_dicQuestComplete[sQuest.eAction][sQuestProcess.iIndex].bReward = sQuestProcess.bReward;
			}
			m_dicQuestProcess[sQuest.eAction].Remove( sQuestProcess.iIndex );
		}
		else
		{
			// Once a quest sits in the complete dictionary, later updates for it are ignored. This
			// keeps a finished quest from reappearing as open.
			if( m_dicQuestComplete[sQuest.eAction].ContainsKey( sQuestProcess.iIndex ) )
				return;

			if( m_dicQuestProcess[sQuest.eAction].ContainsKey( sQuestProcess.iIndex ) == false )
				m_dicQuestProcess[sQuest.eAction].Add( sQuestProcess.iIndex, sQuestProcess );
			else
			{
				m_dicQuestProcess[sQuest.eAction][sQuestProcess.iIndex].SetProcess( sQuestProcess.iProcess );
				m_dicQuestProcess[sQuest.eAction][sQuestProcess.iIndex].iDateKey = sQuestProcess.iDateKey;
				m_dicQuestProcess[sQuest.eAction][sQuestProcess.iIndex].iClearCount = sQuestProcess.iClearCount;
				m_dicQuestProcess[sQuest.eAction][sQuestProcess.iIndex].bClear = sQuestProcess.bClear;
				m_dicQuestProcess[sQuest.eAction][sQuestProcess.iIndex].bReward = sQuestProcess.bReward;
			}

			// A cleared but unrewarded record is queued for a reserved reward, unless the caller
			// passed bNoReserveItem or the quest type is unvisible. QuestProcessReward passes
			// true, so a record it has just rewarded is not queued again.
			if( m_dicQuestProcess[sQuest.eAction][sQuestProcess.iIndex].bClear && !m_dicQuestProcess[sQuest.eAction][sQuestProcess.iIndex].bReward && !bNoReserveItem && sQuest.eQuestType != CQuestControl.e_QuestType.unvisible )
			{
				pQuestControl.AddReservReward( sQuestProcess.iIndex );
			}
		}
	}

	// UI 표시 : 완료 버튼 + 점멸
	public bool QuestCheckClear( int iIndex )
	{
		// Returns the stored clear flag when a record exists. An achievement with no record of its
		// own can still count as cleared through a related record under the same action.
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuest = pQuestControl.GetQuestInfo( iIndex );
		if( sQuest.iIndex == 0 )
			return false;

		if( m_dicQuestComplete[sQuest.eAction].ContainsKey( iIndex ) )
			return m_dicQuestComplete[sQuest.eAction][iIndex].bClear;

		if( m_dicQuestProcess[sQuest.eAction].ContainsKey( iIndex ) )
		{
			return m_dicQuestProcess[sQuest.eAction][iIndex].bClear;
		}

		// Achievement fallback: any cleared record with the same iConditionClear1 and an equal or
		// larger iConditionCount counts. For example, a quest needing 50 of a target is reported
		// cleared when a record for the same target needing 100 is cleared.
		if( sQuest.eQuestType == CQuestControl.e_QuestType.achievement )
		{
			foreach( int iQuestCompleteIndex in m_dicQuestComplete[sQuest.eAction].Keys )
			{
				stQuest sQuestComplete = pQuestControl.GetQuestInfo( iQuestCompleteIndex );
				if( sQuestComplete.iIndex == 0 )
					continue;

				//실적이 이전 시퀀스의 Clear 조건과 동일하고 이전 시퀀스 Count 조건과 같거나 클경우
				if( sQuest.iConditionClear1 == sQuestComplete.iConditionClear1 &&
					sQuest.iConditionCount <= sQuestComplete.iConditionCount &&
					m_dicQuestComplete[sQuest.eAction][iQuestCompleteIndex].bClear )
				{
					return true;
				}
			}

			foreach( int iQuestProcessIndex in m_dicQuestProcess[sQuest.eAction].Keys )
			{
				stQuest sQuestProcess = pQuestControl.GetQuestInfo( iQuestProcessIndex );
				if( sQuestProcess.iIndex == 0 )
					continue;

				//실적이 이전 시퀀스의 Clear 조건과 동일하고 이전 시퀀스 Count 조건과 같거나 클경우
				if( sQuest.iConditionClear1 == sQuestProcess.iConditionClear1 &&
					sQuest.iConditionCount <= sQuestProcess.iConditionCount &&
					m_dicQuestProcess[sQuest.eAction][iQuestProcessIndex].bClear )
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool QuestCheckReward( int iIndex )		// UI 표시 : 완료 버튼 + 점멸
	{
		// Same lookup as QuestCheckClear, but the record must also be rewarded. The achievement
		// fallback likewise requires both flags on the related record.
		const bool bResult = true;
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuest = pQuestControl.GetQuestInfo( iIndex );
		if( sQuest.iIndex == 0 )
			return false;

		if( m_dicQuestComplete[sQuest.eAction].ContainsKey( iIndex ) )
			return m_dicQuestComplete[sQuest.eAction][iIndex].bClear && m_dicQuestComplete[sQuest.eAction][iIndex].bReward == bResult;

		if( m_dicQuestProcess[sQuest.eAction].ContainsKey( iIndex ) )
		{
			return m_dicQuestProcess[sQuest.eAction][iIndex].bClear && m_dicQuestProcess[sQuest.eAction][iIndex].bReward == bResult;
		}

		if( sQuest.eQuestType == CQuestControl.e_QuestType.achievement )
		{
			foreach( int iQuestCompleteIndex in m_dicQuestComplete[sQuest.eAction].Keys )
			{
				stQuest sQuestComplete = pQuestControl.GetQuestInfo( iQuestCompleteIndex );
				if( sQuestComplete.iIndex == 0 )
					continue;

				//실적이 이전 시퀀스의 Clear 조건과 동일하고 이전 시퀀스 Count 조건과 같거나 클경우
				if( sQuest.iConditionClear1 == sQuestComplete.iConditionClear1 &&
					sQuest.iConditionCount <= sQuestComplete.iConditionCount &&
					m_dicQuestComplete[sQuest.eAction][iQuestCompleteIndex].bClear &&
					m_dicQuestComplete[sQuest.eAction][iQuestCompleteIndex].bReward )
				{
					return true;
				}
			}

			foreach( int iQuestProcessIndex in m_dicQuestProcess[sQuest.eAction].Keys )
			{
				stQuest sQuestProcess = pQuestControl.GetQuestInfo( iQuestProcessIndex );
				if( sQuestProcess.iIndex == 0 )
					continue;

				//실적이 이전 시퀀스의 Clear 조건과 동일하고 이전 시퀀스 Count 조건과 같거나 클경우
				if( sQuest.iConditionClear1 == sQuestProcess.iConditionClear1 &&
					sQuest.iConditionCount <= sQuestProcess.iConditionCount &&
					m_dicQuestProcess[sQuest.eAction][iQuestProcessIndex].bClear &&
					m_dicQuestProcess[sQuest.eAction][iQuestProcessIndex].bReward )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the highest iProcess found among records of the given type under this action, or 0
	/// when none match. For example, records at 3 and 7 yield 7. Completed records are scanned
	/// first, then open ones, and records whose definition has another type are skipped.
	/// </summary>
	public int QuestProcessCount( CQuestControl.e_QuestType eQuestType, CQuestControl.e_Action eAction ) // UI 표시 : 퀘스트 진행도
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		int iProcess = 0;

		foreach( int iIndex in m_dicQuestComplete[eAction].Keys )
		{
			if( m_dicQuestComplete[eAction].ContainsKey( iIndex ) )
			{
				stQuest sQuest = pQuestControl.GetQuestInfo( m_dicQuestComplete[eAction][iIndex].iIndex );
				if( sQuest.eQuestType != eQuestType ||
					sQuest.eAction != eAction ||
					iProcess >= m_dicQuestComplete[eAction][iIndex].iProcess )
				{
					continue;
				}
				iProcess = m_dicQuestComplete[eAction][iIndex].iProcess;
			}
		}

		foreach( int iIndex in m_dicQuestProcess[eAction].Keys )
		{
			if( m_dicQuestProcess[eAction].ContainsKey( iIndex ) )
			{
				stQuest sQuest = pQuestControl.GetQuestInfo( m_dicQuestProcess[eAction][iIndex].iIndex );
				if( sQuest.eQuestType != eQuestType ||
					sQuest.eAction != eAction ||
					iProcess >= m_dicQuestProcess[eAction][iIndex].iProcess )
				{
					continue;
				}
				iProcess = m_dicQuestProcess[eAction][iIndex].iProcess;
			}
		}

		return iProcess;
	}

	/// <summary>
	/// Returns the stored progress for one quest, with complete records taking precedence. It
	/// returns 0 for an unknown quest or one with no record.
	/// </summary>
	public int QuestProcessCount( int iIndex ) // UI 표시 : 퀘스트 진행도
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuest = pQuestControl.GetQuestInfo( iIndex );
		if( sQuest.iIndex == 0 )
			return 0;

		if( m_dicQuestComplete[sQuest.eAction].ContainsKey( iIndex ) )
			return m_dicQuestComplete[sQuest.eAction][iIndex].iProcess;

		if( m_dicQuestProcess[sQuest.eAction].ContainsKey( iIndex ) )
			return m_dicQuestProcess[sQuest.eAction][iIndex].iProcess;

		return 0;
	}

	/// <summary>
	/// Returns the live stored record, so a caller that changes it changes quest state. Unknown or
	/// unrecorded quests all get the same m_sTempQuestProcess object.
	/// </summary>
	public stQuestProcess QuestProcessInfo( int iIndex ) // UI 표시 : 퀘스트 정보
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuest = pQuestControl.GetQuestInfo( iIndex );
		if( sQuest.iIndex == 0 )
			return m_sTempQuestProcess;

		if( m_dicQuestComplete[sQuest.eAction].ContainsKey( iIndex ) )
			return m_dicQuestComplete[sQuest.eAction][iIndex];

		if( m_dicQuestProcess[sQuest.eAction].ContainsKey( iIndex ) )
		{
			return m_dicQuestProcess[sQuest.eAction][iIndex];
		}
		return m_sTempQuestProcess;
	}

	/// <summary>
	/// Grants the rewards only for a record still in m_dicQuestProcess; complete or unknown quests
	/// are left untouched. The cash is sampled before the reward items are added and again after,
	/// so the record keeps both values.
	/// </summary>
	public void QuestProcessReward( int iIndex ) // UI 퀘스트 보상 표시
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuest = pQuestControl.GetQuestInfo( iIndex );
		if( sQuest.iIndex == 0 )
			return;

		if( m_dicQuestProcess[sQuest.eAction].ContainsKey( iIndex ) )
		{
			m_dicQuestProcess[sQuest.eAction][iIndex].iPrevCash = GetCash();

			if( sQuest.lstReward.Count > 0 )
			{
				for( int i = 0; i < sQuest.lstReward.Count; i++ )
				{
					AddItem( sQuest.lstReward[i].iRewardIndex, sQuest.lstReward[i].iRewardCount );
				}
			}

			m_dicQuestProcess[sQuest.eAction][iIndex].bReward = true;
			m_dicQuestProcess[sQuest.eAction][iIndex].dtRewardTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			m_dicQuestProcess[sQuest.eAction][iIndex].iAfterCash = GetCash();

			// The stored record is passed back to itself. For a non-daily quest, bClear and
			// bReward are now both set, so QuestProcessUpdate moves it to the complete dictionary.
			// A daily quest stays in place with bReward set.
			QuestProcessUpdate( m_dicQuestProcess[sQuest.eAction][iIndex], true );
		}

	}

	/// <summary>
	/// Entry point for game events. eAction selects the bucket, and iConditionCount is either the
	/// amount to add or unused, depending on the case. iConditionArea and iCondition1 to
	/// iCondition2 are matched against each quest's conditions in the cases that read them.
	/// </summary>
	public void QuestProcess( CQuestControl.e_Action eAction, int iConditionCount, int iConditionArea = 0, int iCondition1 = 0, int iCondition2 = 0, int iCondition3 = 0, int iCondition4 = 0,
		int iCondition5 = 0, int iCondition6 = 0, int iCondition7 = 0, bool bNoReserveItem = false ) // UI 진행&보상
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		// Keys of records not yet cleared are copied into a list first. RequestQuestProcess can
		// add entries to m_dicQuestProcess[eAction] through NextQuestProcess, and changing a
		// Dictionary while enumerating it throws InvalidOperationException.
		List<int> lstRemveCompleteMission = new List<int>();
		foreach( int iIndex in m_dicQuestProcess[eAction].Keys )
		{
			if( m_dicQuestProcess[eAction][iIndex].bClear == false )
				lstRemveCompleteMission.Add( iIndex );
		}

		for( int i = 0; i < lstRemveCompleteMission.Count; i++ )
		{
			int iIndex = lstRemveCompleteMission[i];

			stQuest sQuest = pQuestControl.GetQuestInfo( m_dicQuestProcess[eAction][iIndex].iIndex );
			if( sQuest.eAction != eAction )
				continue;

			// Daily quests that fail CheckQuestDaily are skipped and get no progress from this
			// event.
			if( sQuest.eQuestType == CQuestControl.e_QuestType.daily )
			{
				if( pQuestControl.CheckQuestDaily( iIndex ) == false )
					continue;
			}

			// Two kinds of progress are sent. Counting actions add iConditionCount to the stored
			// progress, for example 4 + 1 = 5. State actions send an absolute value read from
			// player state: max stage, zone clears, equipment level, hunter count, rank, level or
			// grade.
			switch( eAction )
			{
				case CQuestControl.e_Action.gachaGold:			//골드 가챠
				case CQuestControl.e_Action.gachaCash:			//루비 가챠
				case CQuestControl.e_Action.levelupCore:		//핵 강화
				case CQuestControl.e_Action.admovie:			//광고 시청
				case CQuestControl.e_Action.useRuby:			//루비 사용
				case CQuestControl.e_Action.useLife:			//생명 사용
				case CQuestControl.e_Action.useGold:			//골드 사용
				case CQuestControl.e_Action.useReturn:			// 귀환 사용
				case CQuestControl.e_Action.returnCount:		// 귀환한 Session 수
				case CQuestControl.e_Action.getRelric:	         // 유물 수집 개수
                    {
                        // 퀘스트 진행도(현재 퀘스트진행도 + 퀘스트 보상 횟수)
                        int iProcess = m_dicQuestProcess[eAction][iIndex].iProcess + iConditionCount;
                        RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );	
				        break;
                    }
				case CQuestControl.e_Action.maxStage:			// 스테이지(맥스 도달치 진행도 표시)
					// Sends iTotalMaxStage as the absolute progress, so the record follows the
					// highest stage reached rather than counting events.
					RequestQuestProcess( iIndex, iTotalMaxStage, sQuest.eQuestType, eAction, bNoReserveItem );
					break;
				case CQuestControl.e_Action.missionClear:		//사건 수행
					// A zero condition on the quest acts as a wildcard. Otherwise the event's
					// condition has to match exactly.
					if( sQuest.iConditionClear1 == 0 || sQuest.iConditionClear1 == iCondition1 )
					{
						if( sQuest.iConditionClear2 == 0 || sQuest.iConditionClear2 == iCondition2 )
						{
							// 퀘스트 진행도(현재 퀘스트진행도 + 퀘스트 보상 횟수)
							int iProcess = m_dicQuestProcess[eAction][iIndex].iProcess + iConditionCount;
							RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );
						}
					}
					break;
				case CQuestControl.e_Action.areaClear:			// 지역(맵)개방
					// Requires an exact area and type match. The progress is the zone clear count
					// from the map control, with the area cast to ushort and iCondition1 cast to
					// the map type.
					if( sQuest.iConditionArea == iConditionArea && sQuest.iConditionClear1 == iCondition1 )
					{
						CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_START_INIT );
						int iProcess = pMapControl.GetZoneClearCount( (ushort)iConditionArea, (stMapInfo.e_Type)iCondition1 );
						RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );
					}
					break;
				case CQuestControl.e_Action.levelupWeapon:		//(특정 헌터)무기 강화 단계
				case CQuestControl.e_Action.levelupArmor:
				case CQuestControl.e_Action.levelupGlove:
				case CQuestControl.e_Action.levelupShoes:
					{
						// The starting value of 1 is replaced in each of the four cases below by
						// the highest equipment level in that slot for the character.
						const short iConditionWeaponIndex = 1;
						int iCharacterIndex = iCondition1;
						// The character in iCondition1 must be owned and must match the quest's
						// iConditionClear1 before any progress is sent.
						bool bSucessCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter( iCharacterIndex );
						if( bSucessCharacter && iCondition1 == sQuest.iConditionClear1 )
						{
							short oWeaponIndex = iConditionWeaponIndex;
                            if (eAction == CQuestControl.e_Action.levelupWeapon)
                                oWeaponIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipHighLevel(iCharacterIndex, CItem.e_ItemPart.weapon);
							else if( eAction == CQuestControl.e_Action.levelupArmor)
								oWeaponIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipHighLevel( iCharacterIndex, CItem.e_ItemPart.armor );
							else if( eAction == CQuestControl.e_Action.levelupGlove)
								oWeaponIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipHighLevel( iCharacterIndex, CItem.e_ItemPart.glove );
							else if( eAction == CQuestControl.e_Action.levelupShoes )
								oWeaponIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipHighLevel( iCharacterIndex, CItem.e_ItemPart.shoes );

							RequestQuestProcess( iIndex, oWeaponIndex, sQuest.eQuestType, eAction, bNoReserveItem );
						}
					}
					break;
				case CQuestControl.e_Action.levelupEquip:		// (특정 헌터)장비 강화 횟수
					{
						// 퀘스트 진행도(현재 퀘스트진행도 + 퀘스트 보상 횟수)
						int iCharacterIndex = iCondition1;
						// Unlike the equipment-level cases, this one counts events: it adds
						// iConditionCount instead of reading a level.
						bool bSucessCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter( iCharacterIndex );
						if( bSucessCharacter && iCondition1 == sQuest.iConditionClear1 )
						{
							int iProcess = m_dicQuestProcess[eAction][iIndex].iProcess + iConditionCount;
							RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );
						}
					}
					break;
				case CQuestControl.e_Action.getHunter:			//헌터 보유
					// Sends the owned character count as absolute progress, so it does not depend
					// on iConditionCount.
					RequestQuestProcess( iIndex, GetCharacterCount(), sQuest.eQuestType, eAction, bNoReserveItem );
					break;
				case CQuestControl.e_Action.getItem:			//(특정)아이템 보유
				case CQuestControl.e_Action.buyItem:			//(특정)아이템 구매 횟수
					// Getting and buying items share one rule. A quest with iConditionClear1 of 0
					// accepts any item; otherwise the item in iCondition1 must match.
					if( sQuest.iConditionClear1 == iCondition1 || sQuest.iConditionClear1 == 0 )
					{
						// 퀘스트 진행도(현재 퀘스트진행도 + 퀘스트 보상 횟수)
						int iProcess = m_dicQuestProcess[eAction][iIndex].iProcess + iConditionCount;
						RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );
					}
					break;
				case CQuestControl.e_Action.huntMonster:		//몬스터 사냥 횟수
				case CQuestControl.e_Action.huntMonster_medium:
				case CQuestControl.e_Action.huntMonster_big:
				case CQuestControl.e_Action.huntMonster_gobline:
				case CQuestControl.e_Action.killMonster_gobline:
					// Hunting quests match on area first, where 0 means any area. The monster in
					// iCondition1 then has to match one of the quest's non-zero clear conditions.
					// A quest with no monster condition accepts any monster except the two values
					// listed explicitly.
					if( sQuest.iConditionArea == 0 || sQuest.iConditionArea == iConditionArea )
					{
						// 조건 몬스터가 없거나 일치하는 퀘스트가 있다면
						if( ( sQuest.iConditionClear1 == 0 && iCondition1 != 200002 && iCondition1 != 200014 ) ||
							sQuest.iConditionClear1 == iCondition1 ||
							(sQuest.iConditionClear2 != 0 && sQuest.iConditionClear2 == iCondition1) ||
							(sQuest.iConditionClear3 != 0 && sQuest.iConditionClear3 == iCondition1) ||
							(sQuest.iConditionClear4 != 0 && sQuest.iConditionClear4 == iCondition1) ||
							(sQuest.iConditionClear5 != 0 && sQuest.iConditionClear5 == iCondition1) ||
							(sQuest.iConditionClear6 != 0 && sQuest.iConditionClear6 == iCondition1) ||
							(sQuest.iConditionClear7 != 0 && sQuest.iConditionClear7 == iCondition1))
						{
							// 퀘스트 진행도(현재 퀘스트진행도 + 퀘스트 보상 횟수)
							int iProcess = m_dicQuestProcess[eAction][iIndex].iProcess + iConditionCount;
							RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );
						}
					}
					break;
				case CQuestControl.e_Action.missionSpecial:		//스페셜 미션(나이티미션(촉수+드레곤))
					// Same area and wildcard rule as hunting, but only iConditionClear1 is
					// checked.
					if( sQuest.iConditionArea == 0 || sQuest.iConditionArea == iConditionArea )
					{
						// 조건 몬스터가 없거나 일치하는 퀘스트가 있다면
						if( ( sQuest.iConditionClear1 == 0 ) ||
							sQuest.iConditionClear1 == iCondition1 )
						{
							// 퀘스트 진행도(현재 퀘스트진행도 + 퀘스트 보상 횟수)
							int iProcess = m_dicQuestProcess[eAction][iIndex].iProcess + iConditionCount;
							RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );
						}
					}
					break;
				case CQuestControl.e_Action.levelupCharacter:	//(특정 헌터)헌터의 레벨
					{
					int iCharacterIndex = iCondition1;
					bool bSucessCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter( iCharacterIndex );
					if( bSucessCharacter )
					{
						// Progress moves only upward. It is sent only when the character's level
						// exceeds the stored progress and the quest targets this character. The
						// record is set before the request, which then sets it again with
						// clamping.
						CCharacter cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter( iCharacterIndex, 0 );
							if( iCondition1 == sQuest.iConditionClear1 &&
								m_dicQuestProcess[eAction][iIndex].iProcess < cCharacter.iLevel )
							{
								m_dicQuestProcess[eAction][iIndex].SetProcess( cCharacter.iLevel );
								RequestQuestProcess( iIndex, cCharacter.iLevel, sQuest.eQuestType, eAction, bNoReserveItem );
							}
						}
					}
					break;
				case CQuestControl.e_Action.levelupHunter:	//헌터레벨
					// Sends sHunterRank as absolute progress.
					RequestQuestProcess(iIndex, sHunterRank, sQuest.eQuestType, eAction, bNoReserveItem);
					break;
				case CQuestControl.e_Action.huntBoss:			//보스 몬스터 처치
					if( sQuest.iConditionArea == 0 || sQuest.iConditionArea == iConditionArea )
					{
						// A threshold match rather than an exact one. For example, a quest with
						// iConditionClear1 of 3 counts events where iCondition1 is 3 or more.
						if( sQuest.iConditionClear1 <= iCondition1 )
						{
							int iProcess = m_dicQuestProcess[eAction][iIndex].iProcess + iConditionCount;
							RequestQuestProcess( iIndex, iProcess, sQuest.eQuestType, eAction, bNoReserveItem );
						}
					}
					break;
				case CQuestControl.e_Action.starCharacter:	//(특정 헌터)헌터의 승급 단계
					{
					int iCharacterIndex = iCondition1;
					bool bSucessCharacter = CheckCharacter( iCharacterIndex );
					if( bSucessCharacter )
					{
						// Same upward-only rule as levelupCharacter, using the character's btGrade
						// in place of its level.
						CCharacter cCharacter = GetCharacter( iCharacterIndex, 0 );
						if( iCondition1 == sQuest.iConditionClear1 &&
							m_dicQuestProcess[eAction][iIndex].iProcess < cCharacter.btGrade )
						{
							m_dicQuestProcess[eAction][iIndex].SetProcess( cCharacter.btGrade );
							RequestQuestProcess( iIndex, cCharacter.btGrade, sQuest.eQuestType, eAction, bNoReserveItem );
						}
					}
					}
					break;
			}
		}

		// After all matching quests are processed, the mission mark UI is refreshed if that child
		// UI exists.
		CChildUI pChildMission = pQuestControl.pUI.GetChildUI( CChildUI.EChildID.missionMark );
		if( pChildMission != null )
			( (CChildMissionMarkUI)pChildMission ).ResetDisplay();

	}

	/// <summary>
	/// Carries progress along a quest chain. The next quest under the same action gets the same raw
	/// iProcess, clamped to its own iConditionCount. Records created here are added straight into
	/// m_dicQuestProcess without QuestProcessUpdate, so no reserved reward is queued for them.
	/// </summary>
	private void NextQuestProcess( int iIndex, int iProcess, CQuestControl.e_Action eAction, int iCurrentDateKey )
	{
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuestNext = pQuestControl.GetQuestNext( iIndex, eAction );
		if( sQuestNext.iIndex == 0 )
			return;

		stQuestProcess sQuestProcess = null;
		if( m_dicQuestProcess[eAction].ContainsKey( sQuestNext.iIndex ) == false )
		{
			sQuestProcess = new stQuestProcess();
			m_dicQuestProcess[eAction].Add( sQuestNext.iIndex, sQuestProcess );
		}
		else
		{
			sQuestProcess = m_dicQuestProcess[eAction][sQuestNext.iIndex];
			sQuestProcess.SetProcess( iProcess );
		}

		sQuestProcess.iIndex = sQuestNext.iIndex;
		// For example, with iProcess 13 and a next quest needing 20, the record stores 13 and
		// stays uncleared, so the chain stops. If that quest needed only 10, it would store 10, be
		// marked cleared, and the recursion would test the quest after it with 13.
		sQuestProcess.SetProcess( ( iProcess >= sQuestNext.iConditionCount ) ? sQuestNext.iConditionCount : iProcess );
		sQuestProcess.bClear = iProcess >= sQuestNext.iConditionCount;
		if( sQuestProcess.bClear )
			sQuestProcess.iClearCount++;
		sQuestProcess.iDateKey = iCurrentDateKey;

		if( sQuestProcess.bClear )
			NextQuestProcess( sQuestNext.iIndex, iProcess, eAction, iCurrentDateKey );
	}

	/// <summary>
	/// Turns a raw progress value into a stored record. The value is clamped to the quest's
	/// iConditionCount, and the record is marked cleared when the threshold is met. The record is
	/// stamped with today's server date as a yyyyMMdd integer before QuestProcessUpdate stores it.
	/// </summary>
	private void RequestQuestProcess( int iQuestIndex, int iProcess, CQuestControl.e_QuestType eQuestType, CQuestControl.e_Action eAction, bool bNoReserveItem = false )
	{
		// 클라 진행도
		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		stQuest sQuest = pQuestControl.GetQuestInfo( iQuestIndex );
		if( sQuest.iIndex == 0 )
			return;

		DateTime clientTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

		int iNowDateKey = int.Parse( clientTime.ToString( "yyyyMMdd" ) );

		bool bPrevClear = false;
		stQuestProcess sQuestProcess = null;

		// A new record is built here but only enters the dictionary through QuestProcessUpdate
		// below.
		if( m_dicQuestProcess[eAction].ContainsKey( iQuestIndex ) == false )
		{
			sQuestProcess = new stQuestProcess();
		}
		else
		{
			sQuestProcess = m_dicQuestProcess[eAction][iQuestIndex];
		}

		sQuestProcess.iIndex = iQuestIndex;
		// Example: iConditionCount 10 and iProcess 13 store 10 with bClear true, while iProcess 7
		// stores 7 with bClear false. The unclamped 13 is still what gets passed to
		// NextQuestProcess.
		sQuestProcess.SetProcess( ( iProcess >= sQuest.iConditionCount ) ? sQuest.iConditionCount : iProcess );
		// The previous clear flag is read before it is overwritten, so the badge update at the end
		// fires only on a false-to-true transition.
		bPrevClear = sQuestProcess.bClear;
		sQuestProcess.bClear = iProcess >= sQuest.iConditionCount;
		if( sQuestProcess.bClear )
		{
			// iClearCount goes up on every call that finds the threshold met, and each of those
			// calls also triggers the quest tutorial step.
			sQuestProcess.iClearCount++;

			CTutorialControl pControl = (CTutorialControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_TUTORIAL_CONTROL );
			pControl.ProcessSimpleTutorial( stSimpleTutorial.e_Type.ui_exp_quest );
		}

		sQuestProcess.iDateKey = iNowDateKey;

		// The store must happen before the chain step. Otherwise, if the quest is already in the
		// complete dictionary, QuestProcessUpdate leaves the stored state as it was.
		QuestProcessUpdate( sQuestProcess, bNoReserveItem );

		if( sQuestProcess.bClear )
		{
			// system 메시지 처리
			QuestMessage( sQuest );

			// Progress beyond this quest's threshold flows on to the following quest in the chain.
			NextQuestProcess( iQuestIndex, iProcess, eAction, iNowDateKey );
		}

		//미션 보유자 뱃지 처리를 추가.
		if( bPrevClear == false && sQuestProcess.bClear )
			if( sQuest.eQuestType != CQuestControl.e_QuestType.daily && sQuest.eQuestType != CQuestControl.e_QuestType.achievement )
				CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessDisplayUpdate( 0 );
				  
	}

	/// <summary>
	/// Builds the clear announcement from the language table and posts it as a system message.
	/// Nothing is shown while the game is in the title state.
	/// </summary>
	private void QuestMessage( stQuest sQuest )
	{
		if( CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATS_TITLE )
			return;

		string strTemp = string.Empty;
		CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );

		// Three template forms are handled. A [condition] placeholder is filled with the required
		// count, a [value1] placeholder with the name of the character in iConditionClear1, and
		// otherwise the quest name is used as it is. In every case the result is prefixed with
		// "Lv." and the quest level, then placed into the [value] slot of the wrapper text.
		if( pLang.GetText( sQuest.iCodeName ).Contains( "[condition]" ) )
		{
			// ex) 사냥 (문어 120/15마리)
			strTemp = pLang.GetText( 30090022 ).Replace(
					"[value]",
					"Lv." + sQuest.iLevel + " " +
					pLang.GetText( sQuest.iCodeName ).Replace( "[condition]", sQuest.iConditionCount.ToString() )
				);
		}
		else if( pLang.GetText( sQuest.iCodeName ).Contains( "[value1]" ) )
		{
			// ex) 찰칵! 아이템 획득 혹은 찰칵! 나이티 획득 (문어 120/15마리)
			CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
			// The character is looked up by iConditionClear1 and its name text replaces [value1].
			stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo( sQuest.iConditionClear1 );
			strTemp = pLang.GetText( 30090022 ).Replace(
					"[value]",
					"Lv." + sQuest.iLevel + " " +
					pLang.GetText( sQuest.iCodeName ).Replace( "[value1]", pLang.GetText( sCharacterInfo.iCodeName ) )
				);
		}
		else
		{
			// ex) 찰칵! 레벨 업 달성 미션
			strTemp = pLang.GetText( 30090022 ).Replace( "[value]", "Lv." + sQuest.iLevel + " " + pLang.GetText( sQuest.iCodeName ) );
		}

		CSystemMessageControl pSystemMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL );
		// The message is added under the dropitem message type.
		pSystemMessage.Add( E_SYS_MESSAGE.dropitem, 2, strTemp, 0 );	// 2초 동안 메세지 출력
	}

	// UI	Main	 - 추가된 미완료 퀘스트 표시
	public int ClearNewQuestCount( CQuestControl.e_QuestType eQuestType, bool bSkip = true )
	{
		// Counts cleared but unrewarded open records of the requested type, where NONE matches
		// every type. Daily quests also need CheckQuestDaily to pass. With bSkip true the method
		// returns at the first hit, so the result is then only 0 or 1.
		int iClearCount = 0;

		CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_QUEST_CONTROL );
		if( pQuestControl == null )
			return 0;

		// Daily, Achievement...
		foreach( CQuestControl.e_Action eAction in m_dicQuestProcess.Keys )
		{
			foreach( int iIndex in m_dicQuestProcess[eAction].Keys )
			{
				if( m_dicQuestProcess[eAction][iIndex].bClear == false )
					continue;
				if( m_dicQuestProcess[eAction][iIndex].bReward == true )
					continue;

				stQuest sQuest = pQuestControl.GetQuestInfo( m_dicQuestProcess[eAction][iIndex].iIndex );
				if( sQuest.eQuestType == eQuestType || eQuestType == CQuestControl.e_QuestType.NONE )
				{
					if( sQuest.eQuestType == CQuestControl.e_QuestType.daily )
					{
						if( pQuestControl.CheckQuestDaily( iIndex ) == false )
							continue;
					}
					iClearCount++;
					if( bSkip )
						return iClearCount;
				}
			}
		}

		return iClearCount;
	}

	/// <summary>
	/// Returns false as soon as any stored open record reports SameProcess as false. With no
	/// records it returns true.
	/// </summary>
	public bool SameQuestProcess()
	{
		foreach( CQuestControl.e_Action eAction in m_dicQuestProcess.Keys )
		{
			foreach( int iIndex in m_dicQuestProcess[eAction].Keys )
			{
				if( m_dicQuestProcess[eAction][iIndex].SameProcess() == false )
					return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A potion matches an existing potion entry by its etc type. Its duration stacks: for example,
	/// 30 minutes times 3 items extends the current end date by 90 minutes. The value, icon and
	/// text codes are overwritten from the item table, and Init runs again.
	/// </summary>
	public void AddPotion( int _iItemIndex, int _iItemCount )
	{
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
		stEtcInfo sEtcInfo = pItemControl.GetEtcInfo( _iItemIndex );

		bool bResult = false;
		for( int i = 0; i < m_lstLiveItem.Count; i++ )
		{
			// Boost entries of the same live type are ignored here because the section must be
			// potion.
			if( (int)m_lstLiveItem[i].eLiveType == sEtcInfo.btEtcType && (int)m_lstLiveItem[i].eSection == (int)stLiveItem.e_Section.potion )
			{
				bResult = true;
				// 기존에 있는 부스터라면 시간+
				m_lstLiveItem[i].dtEndDate = m_lstLiveItem[i].dtEndDate.AddMinutes( sEtcInfo.iEtcTime * _iItemCount );
				m_lstLiveItem[i].fItemValue = sEtcInfo.fEtcValue;
				m_lstLiveItem[i].strIcon = sEtcInfo.strIcon;
				m_lstLiveItem[i].iCodeName = sEtcInfo.iCodeName;
				m_lstLiveItem[i].iCodeExplain = sEtcInfo.iCodeExplain;
				m_lstLiveItem[i].Init();
				break;
			}
		}
		if( bResult == false )
		{
			// 새로운 부스터라서 추가
			DateTime curTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();

			// A new potion starts at the real server time, and its end date is that time plus
			// iEtcTime multiplied by the item count, in minutes.
			stLiveItem sLiveItem = new stLiveItem();
			sLiveItem.eLiveType = (stLiveItem.e_LiveType)sEtcInfo.btEtcType;
			sLiveItem.dtUseDate = curTime;
			sLiveItem.dtEndDate = curTime.AddMinutes( sEtcInfo.iEtcTime * _iItemCount );
			sLiveItem.fItemValue = sEtcInfo.fEtcValue;
			sLiveItem.dtServerDate = curTime;
			sLiveItem.strIcon = sEtcInfo.strIcon;
			sLiveItem.iCodeName = sEtcInfo.iCodeName;
			sLiveItem.iCodeExplain = sEtcInfo.iCodeExplain;
			sLiveItem.eSection = stLiveItem.e_Section.potion;
			sLiveItem.Init();

			m_lstLiveItem.Add( sLiveItem );
		}
	}
	/// <summary>
	/// Sets a boost from explicit dates. An existing boost of the same type and section has its
	/// dates replaced rather than extended. After the boost is stored, guild skill boosts are
	/// paired with their user counterpart.
	/// </summary>
	public void AddBoost( byte btType, float fValue, DateTime dtUseDate, DateTime dtEndDate, DateTime dtServerDate, string strName, int iCodeName )
	{
		stLiveItem.e_LiveType eLiveType = (stLiveItem.e_LiveType)btType;
		stLiveItem sGuildSkillItem = null;
		stLiveItem sGuildSkillUserItem = null;
		bool bResult = false;
		for( int i = 0; i < m_lstLiveItem.Count; i++ )
		{
			if( m_lstLiveItem[i].eLiveType == eLiveType && m_lstLiveItem[i].eSection == stLiveItem.e_Section.boost )
			{
				bResult = true;

				// 기존에 있는 부스터라면 시간 리셋
				m_lstLiveItem[i].dtUseDate = dtUseDate;
				m_lstLiveItem[i].dtEndDate = dtEndDate;
				m_lstLiveItem[i].dtServerDate = dtServerDate;
				m_lstLiveItem[i].fItemValue = fValue;
				m_lstLiveItem[i].strComment = strName;
				m_lstLiveItem[i].iCodeName = iCodeName;
				m_lstLiveItem[i].Init();
				if( stLiveItem.IsGuildSkill( eLiveType ) )
					sGuildSkillItem = m_lstLiveItem[i];
				else if( stLiveItem.IsGuildSkillUser( eLiveType ) )
					sGuildSkillUserItem = m_lstLiveItem[i];

				break;
			}
		}
		// The stat reset below runs only when a new boost is added, not when an existing one is
		// replaced.
		if( bResult == false )
		{
			// 새로운 부스터라서 추가
			stLiveItem sLiveItem = new stLiveItem();
			sLiveItem.eLiveType = eLiveType;
			sLiveItem.dtUseDate = dtUseDate;
			sLiveItem.dtEndDate = dtEndDate;
			sLiveItem.fItemValue = fValue;
			sLiveItem.dtServerDate = dtServerDate;
			sLiveItem.strComment = strName;
			sLiveItem.iCodeName = iCodeName;
			sLiveItem.eSection = stLiveItem.e_Section.boost;
			sLiveItem.Init();
			m_lstLiveItem.Add( sLiveItem );

			if( stLiveItem.IsGuildSkill( eLiveType ) )
				sGuildSkillItem = sLiveItem;
			else if( stLiveItem.IsGuildSkillUser( eLiveType ) )
				sGuildSkillUserItem = sLiveItem;

			// 부스터에 스탯 관련이 있다면 스탯 재설정
			if( sLiveItem.NeedResetStats() )
			{
				cTeamInfo cPlayTeam = GetTeam( 0 );
				if( cPlayTeam != null )
				{
					// For the pve team types the reset is called with true and e_TeamType.none;
					// for any other team type it is called with false and that team's own type.
					// Without a team at slot 0, no reset happens.
					if( cPlayTeam.eTeamType == e_TeamType.pve ||
						cPlayTeam.eTeamType == e_TeamType.pve2 || cPlayTeam.eTeamType == e_TeamType.pve3 )
					{
						ResetStatsPoint( true, true, e_TeamType.none, false, false );
					}
					else
					{
						ResetStatsPoint( true, false, cPlayTeam.eTeamType, false, false );
					}
				}
			}
		}

		// Whichever half of a guild skill pair was just stored, its counterpart is looked up by
		// the matching type: normal, dungeon or hellgate with their _user variants.
		if( sGuildSkillItem != null )
		{
			if( sGuildSkillItem.eLiveType == stLiveItem.e_LiveType.guild_skill_normal )
				sGuildSkillUserItem = GetBoostLiveItem( stLiveItem.e_LiveType.guild_skill_normal_user );
			else if( sGuildSkillItem.eLiveType == stLiveItem.e_LiveType.guild_skill_dungeon )
				sGuildSkillUserItem = GetBoostLiveItem( stLiveItem.e_LiveType.guild_skill_dungeon_user );
			else if( sGuildSkillItem.eLiveType == stLiveItem.e_LiveType.guild_skill_hellgate )
				sGuildSkillUserItem = GetBoostLiveItem( stLiveItem.e_LiveType.guild_skill_hellgate_user );
		}
		else if( sGuildSkillUserItem != null )
		{
			if( sGuildSkillUserItem.eLiveType == stLiveItem.e_LiveType.guild_skill_normal_user )
				sGuildSkillItem = GetBoostLiveItem( stLiveItem.e_LiveType.guild_skill_normal );
			else if( sGuildSkillUserItem.eLiveType == stLiveItem.e_LiveType.guild_skill_dungeon_user )
				sGuildSkillItem = GetBoostLiveItem( stLiveItem.e_LiveType.guild_skill_dungeon );
			else if( sGuildSkillUserItem.eLiveType == stLiveItem.e_LiveType.guild_skill_hellgate_user )
				sGuildSkillItem = GetBoostLiveItem( stLiveItem.e_LiveType.guild_skill_hellgate );
		}

		// When both halves are still within their time and the current time falls inside the user
		// item's use-to-end window, all four of the user item's dates move forward by the guild
		// item's iSecond. For example, an iSecond of 600 shifts each date 10 minutes later.
		if( sGuildSkillItem != null && sGuildSkillUserItem != null && sGuildSkillItem.LimitTime() >= 0 && sGuildSkillUserItem.LimitTime() >= 0 )
		{
			DateTime curTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
			if( sGuildSkillUserItem.dtUseDate <= curTime && curTime < sGuildSkillUserItem.dtEndDate )
			{
				sGuildSkillUserItem.dtUseDate = sGuildSkillUserItem.dtUseDate.AddSeconds( sGuildSkillItem.iSecond );
				sGuildSkillUserItem.dtEndDate = sGuildSkillUserItem.dtEndDate.AddSeconds( sGuildSkillItem.iSecond );
				sGuildSkillUserItem.dtServerDate = sGuildSkillUserItem.dtServerDate.AddSeconds( sGuildSkillItem.iSecond );
				sGuildSkillUserItem.dtClientEndDate = sGuildSkillUserItem.dtClientEndDate.AddSeconds( sGuildSkillItem.iSecond );
			}
		}
	}

	/// <summary>
	/// Counts entries whose LimitTime is zero or more for the given mode. Expired entries stay in
	/// the list and are simply not counted.
	/// </summary>
	public int LiveItemCount( bool bInGame = false )
	{
		int iCount = 0;
		for( int i = 0; i < m_lstLiveItem.Count; i++ )
		{
			if( m_lstLiveItem[i].LimitTime( bInGame ) >= 0 )
				iCount++;
		}
		return iCount;
	}

	/// <summary>
	/// Removes every entry of the type, whatever its section. The stats are reset once at the end
	/// if any removed entry affected them.
	/// </summary>
	public void RemoveLiveItem( stLiveItem.e_LiveType eLiveType )
	{
		bool bResetStats = false;
		for( int i = 0; i < m_lstLiveItem.Count; i++ )
		{
			if( m_lstLiveItem[i].eLiveType == eLiveType )
			{
				if( m_lstLiveItem[i].NeedResetStats() )
					bResetStats = true;
				m_lstLiveItem.RemoveAt( i );
				// Stepping the index back after RemoveAt keeps the element that shifts into slot i
				// from being skipped. For example, two adjacent matches at indices 2 and 3 are
				// both removed.
				i--;
			}
		}

		if( bResetStats )
		{
			// 스탯 재설정
			cTeamInfo cPlayTeam = GetTeam( 0 );
			// Uses the same team-type choice as AddBoost. Without a team at slot 0, no reset
			// happens.
			if( cPlayTeam != null )
			{
				if( cPlayTeam.eTeamType == e_TeamType.pve ||
					cPlayTeam.eTeamType == e_TeamType.pve2 || cPlayTeam.eTeamType == e_TeamType.pve3 )
				{
					ResetStatsPoint( true, true, e_TeamType.none, false, false );
				}
				else
				{
					ResetStatsPoint( true, false, cPlayTeam.eTeamType, false, false );
				}
			}
		}
	}

	#endregion
}
#endregion
