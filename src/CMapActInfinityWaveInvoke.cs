/*
 * Builds an inclusive range of wave indices from start to end. Each Action resets the action BGM
 * to the stored list, then queues m_iInfinityCount randomly chosen waves. Each wave is wrapped in
 * a new CMapActWaveInvoke and registered under a wave random index. That index is decremented
 * until AddMapAction accepts it, and the wave is run at once with the delay set through
 * SetWaveInvokeDelay. The accepted indices are recorded for GetWaveInvokeIndex.
 */
using UnityEngine;
using System.Collections.Generic;

// 몬스터 무한 반복
public class CMapActInfinityWaveInvoke : CMapAction {
	private List<int> 						m_lstWaveIndex 				= new List<int>();
	/// <summary>
	/// Stays 0 unless SetWaveInvokeDelay is called before Action.
	/// </summary>
	private float 							m_fWaveInvokeDelay;				// 몬스터 등장 간격
	private int 							m_iInfinityCount;
	private int 							m_iInfinityStart;
	private int								m_iInfinityMult;
	private float 							m_fInfinityAttack;
	private float 							m_fInfinityHP;
	private List<string>					m_lstBGM        = new List<string> ();
	private List<int>						m_lstWaveInvokeIndex 		= new List<int>();
	
	public CMapActInfinityWaveInvoke( int iStartWaveIndex, int iEndWaveIndex, int iInfinityCount, int iInfinityStart, int iInfinityMult, List<string> lstBGM, float fInfinityAttack, float fInfinityHP ) {
		m_eAction 				= e_Action.infinityWaveInvoke;
		m_lstWaveIndex.Clear();
		// Start 3 and end 5 give waves 3, 4 and 5; an end below the start leaves the list empty.
		for( int i = iStartWaveIndex; i <= iEndWaveIndex; ++i )
			m_lstWaveIndex.Add( i );
		m_iInfinityCount		= iInfinityCount;
		m_iInfinityStart		= iInfinityStart;
		m_iInfinityMult			= iInfinityMult;
		m_fInfinityAttack		= fInfinityAttack;
		m_fInfinityHP			= fInfinityHP;
		m_lstBGM				= lstBGM;

    }
	
    public override void Clear (CGameMain pGameMain) {
		m_bProcess			= false;
		m_fActionTime 		= 0f;		
		m_bComplete 		= false; 	
		m_bKeepAction 		= false;
    }

	// Action
    public override void Action( CGameMain pGameMain ) {
		if( m_fActionTime == 0f )
			m_fActionTime = pGameMain.GameTime();

		if( pGameMain.GameTime() < m_fDelayTime + m_fActionTime )
			return;

		if( !m_bProcess )
			m_bProcess = true;

		CMapManager pMapManager = (CMapManager)pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER );

		// 기존 BGM 클리어하기
		pMapManager.ClearActionBGM();		
		pMapManager.SetActionBGM( m_lstBGM );
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );
		// The sound control's current action BGM name is cleared only when a new BGM list was
		// supplied.
		if( m_lstBGM.Count != 0 )
			pSoundControl.strActionBGM = string.Empty;

		// Cleared each run, so GetWaveInvokeIndex reports only the waves from the latest call.
		m_lstWaveInvokeIndex.Clear();

		for( int i = 0; i < m_iInfinityCount; ++i ) {
			// Each pick uses its own random table slot, 60+i, so picks within one run are drawn
			// independently.
			int iWaveIndex = CSingleton<CRandomTable>.Instance.GetRandom( 60 + i, 0, m_lstWaveIndex.Count ) ;
			CMapActWaveInvoke pActWaveInvoke = new CMapActWaveInvoke( m_lstWaveIndex[iWaveIndex] );

			pMapManager.DecreeWaveRandomIndex();
			// The index is decremented before the first try and after every refusal, until a free
			// slot accepts the action.
			while( !pMapManager.AddMapAction( pMapManager.GetWaveRandomIndex(), pActWaveInvoke ) ) {
				pMapManager.DecreeWaveRandomIndex();
			}

			m_lstWaveInvokeIndex.Add( pMapManager.GetWaveRandomIndex() );

			pActWaveInvoke.fDelayTime = m_fWaveInvokeDelay;
			pActWaveInvoke.Action( pGameMain );

		}
    }

	/// <summary>
	/// True from m_iInfinityStart on, every m_iInfinityMult rounds: with start 10 and mult 5,
	/// rounds 10, 15 and 20 return true, and rounds 9 and 12 return false.
	/// </summary>
	public bool IsNowProcess( int iRound ) {
		if( iRound < m_iInfinityStart )
			return false;
		if( ( iRound - m_iInfinityStart ) % m_iInfinityMult == 0 )
			return true;
		return false;
	}

	public float GetInfinityAttack() {
		return m_fInfinityAttack;
	}

	public float GetInfinityHP() {
		return m_fInfinityHP;
	}

	public void SetWaveInvokeDelay( float fDelay ) {
		m_fWaveInvokeDelay = fDelay;
	}

	public List<int> GetWaveInvokeIndex() {
		return m_lstWaveInvokeIndex;
	}
}
