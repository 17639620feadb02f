/*
 * Spawns every monster of a named group from the map manager's group list. Each entry spawns
 * btCount copies, spread in a line on alternating sides of its base position. Each copy first
 * registers a uniquely keyed regen point, then creates the monster at it tagged with the group
 * name, which is how the destroy-group action finds it later.
 */
using UnityEngine;
using System.Collections.Generic;

// 몬스터  그룹을 생성
public class CMapActCreateGroup : CMapAction {
	private string							m_strGroup;

    public CMapActCreateGroup( string strGroup ) {
		m_eAction 			= e_Action.createGroup;

		m_strGroup			= strGroup;
    }

	public string strGroup {
		get{ return m_strGroup; }
		set{ m_strGroup = value; }
	}

    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;	
    }

    public override void Action (CGameMain pGameMain){
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();

		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;

		if( !m_bProcess ) {
			m_bProcess = true;
			// Setting the keep flag does not defer the spawn: everything is created in this call,
			// and m_bComplete is set at the end.
			m_bKeepAction = true;
		}


		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );
		List<stGroupMonster> lstGroupMonster = pMapManager.GetGroupMonsterList( m_strGroup );

		if( lstGroupMonster != null ) {
			CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CARD_CONTROL );
			CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER );

			for( int i = 0; i < lstGroupMonster.Count; ++i ) {
				stGroupMonster info = lstGroupMonster[i];

				stCardInfo pCardInfo = pCardControl.GetCardInfo( info.iMonsterIndex );
				// A card index of 0 means no card info was found for the entry, so the entry is
				// skipped.
				if( pCardInfo.iIndex == 0 )
					continue;

				for( int j = 0; j < info.btCount; ++j ) {
					// (j+1)/2 is integer division, giving 0,1,1,2,2 for j=0..4. With fDistance 2,
					// copies sit at offsets 0,2,2,4,4.
					float fDistance = info.fDistance * ( (j + 1) / 2 );
					float fDifferenceAngle = 0f;
		
					int iType = Mathf.FloorToInt( j % 2 );
		
					if( j == 0 ) {
						fDifferenceAngle = 0f;
					}
					else {
						// Odd copies use angle 0 and even ones use 180, so the pairs land on
						// opposite sides.
						if( iType == 1 )
							fDifferenceAngle = 0f;
						else if( iType == 0 )
							fDifferenceAngle = 180f;
					}
		
					Vector3 v3Adjust = info.v3Position;
					// With fRotation 0, j=1 gives angle 360, so x = base-2. j=2 gives angle 180,
					// so x = base+2, with z unchanged in both cases.
					CDefine.fTemp = ( 360f - fDifferenceAngle ) + info.fRotation;
					v3Adjust.x = -fDistance * Mathf.Cos( CDefine.fTemp * Mathf.Deg2Rad ) + info.v3Position.x;
					v3Adjust.z = fDistance * Mathf.Sin( CDefine.fTemp * Mathf.Deg2Rad ) + info.v3Position.z;

					List<stMapRegen> lstMapRegen = new List<stMapRegen>();
					stMapRegen regenInfos;
					regenInfos = new stMapRegen();
					// The key joins group, entry index, monster index and copy number, so two
					// copies never share a regen point.
					regenInfos.strIndex	= "group" + info.strGroup + ":" + info.iIndex + ":" + info.iMonsterIndex + ":" + j;
					regenInfos.v3Position = v3Adjust;
					regenInfos.strRegenEffect = info.strFX;
					lstMapRegen.Add( regenInfos );
					pMapManager.AddMapRegenList( lstMapRegen );
					pUnitManager.CreateMonster( 0, 0, pCardInfo.iIndex, lstMapRegen[0].strIndex, regenInfos.v3Position, 0, m_strGroup );
				}
			}
		}

		m_bComplete = true;
    }
}
