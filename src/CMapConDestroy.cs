/*
 * Condition met once the combined kill count of all listed monster sets reaches m_iCount.
 * KillCount resolves each set key to a monster index and sums its kills; a null list counts as
 * zero. IsLastMonster asks the same question as if one more kill of the given monster had already
 * been counted. AddCount and SetCount change the target while play goes on.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMapConDestroy : CMapCondition {
	private List<string>                    m_lstMonsterIndex;
	private int								m_iCount;

	public CMapConDestroy( List<string> lstMonsterIndex, int iCount ) {
		m_eCondition = e_Condition.destroy;

		m_lstMonsterIndex = lstMonsterIndex;		// 몬스터 세트 인덱스 리스트
		m_iCount = iCount;							// 카운트
		
	}
	
	public override bool Condition( CGameMain pGameMain ) {

		// With a target of 0, the condition is true before any kill.
		return ( m_iCount <= KillCount( pGameMain ) );
	}

	public int KillCount( CGameMain pGameMain ) {
		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		int iKillCount = 0;

		if( m_lstMonsterIndex != null ) {
			for( int i = 0; i < m_lstMonsterIndex.Count; ++i ) {
				int iMonsterIndex = pMapManager.GetMonsterSetIndex( m_lstMonsterIndex[i] );
				iKillCount += pMapManager.GetKillCount( iMonsterIndex );
			}
		}
		return iKillCount;
	}

	// 마지막 몬스터 인지
	public bool IsLastMonster( CGameMain pGameMain, int iMonsterIndex ) {
		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );

		int iKillCount = 0;
		if( m_lstMonsterIndex != null ) {
			for( int i = 0; i < m_lstMonsterIndex.Count; ++i ) {
				int iTempMonsterIndex = pMapManager.GetMonsterSetIndex( m_lstMonsterIndex[i] );
				iKillCount += pMapManager.GetKillCount( iTempMonsterIndex );
				// Adds one for each entry resolving to the given monster. With a target of 10 and
				// 9 kills, killing a matching monster returns true; two entries resolving to the
				// same index count it twice.
				if( iTempMonsterIndex == iMonsterIndex ) {
					iKillCount += 1;
				}
			}
		}
		return ( m_iCount <= iKillCount );
	}

	public void SetCount( int iCount ) {
		m_iCount = iCount;
	}

	public List<string> lstMonsterIndex {
		get { return m_lstMonsterIndex; }
	}

	public int iCount {
		get { return m_iCount; }
	}

	public int GetCount() {
		return m_iCount;
	}

	public void AddCount( int iValue ) {
		m_iCount += iValue;
	}

}
