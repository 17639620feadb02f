using UnityEngine;

/// <summary>
/// The game's states: which kind of scene runs (GameState), the battle's event state with its
/// pending change, and the patch / device-check progress of the start.
/// </summary>
public class CState
{
	public enum GAME_STATE
	{
		GAME_STATE_NONE,
		GAME_STATS_TITLE,
		GAME_STATE_LOADING,
		GAME_STATE_PLAY,
	}

	/// <summary>Battle flow; the order matters, callers compare with &lt; and &gt;.</summary>
	public enum E_EVENT_STATES
	{
		ESTATE_NONE,
		ESTATE_INIT,
		ESTATE_INTRO,
		ESTATE_PLAYING,
		ESTATE_BOSS_APPEAR,
		ESTATE_CONTINUE,
		ESTATE_RESULT,
		ESTATE_END_GAME,
	}

	/// <summary>Named points of the event-state order: past PLAY (its intro) the battle plays.</summary>
	public static class EVENT_STATE
	{
		public const E_EVENT_STATES PLAY = E_EVENT_STATES.ESTATE_INTRO;
	}

	public static class eEventState
	{
		public const E_EVENT_STATES eEvnetState_Invaild = E_EVENT_STATES.ESTATE_NONE;
	}

	public enum E_PATCH_STATE
	{
		companyLogo,
		deviceCheck,
	}

	/// <summary>Start-up checks that must answer before the game goes on.</summary>
	public enum e_deviceCheck
	{
		initPaymentSystem,
		max,
	}

	GAME_STATE m_eGameState = GAME_STATE.GAME_STATE_NONE;
	E_EVENT_STATES m_eEventState = E_EVENT_STATES.ESTATE_NONE;
	E_EVENT_STATES m_eNextEventState = E_EVENT_STATES.ESTATE_NONE;
	float m_fEventStateChangeTime;

	public E_PATCH_STATE m_ePatchState = E_PATCH_STATE.companyLogo;
	public E_PATCH_STATE m_eNextPatchState = E_PATCH_STATE.companyLogo;
	public float m_fPatchStateDelayTime;

	bool[] m_bTryDeviceCheck = new bool[(int)e_deviceCheck.max];
	bool[] m_bReceiveDeviceCheck = new bool[(int)e_deviceCheck.max];
	CUI m_pDeviceCheckUI;

	public GAME_STATE GameState
	{
		get { return m_eGameState; }
		set { m_eGameState = value; }
	}

	/// <summary>
	/// The current event state. A pending change (ChangeEventState) takes effect here once its
	/// change time (AddEventStateChangeTime) has come.
	/// </summary>
	public E_EVENT_STATES EventState
	{
		get
		{
			if (m_eEventState != m_eNextEventState && Time.time >= m_fEventStateChangeTime)
				m_eEventState = m_eNextEventState;
			return m_eEventState;
		}
	}

	public E_EVENT_STATES NextEventState
	{
		get { return m_eNextEventState; }
	}

	public void InitGamePlayState()
	{
		m_eEventState = E_EVENT_STATES.ESTATE_NONE;
		m_eNextEventState = E_EVENT_STATES.ESTATE_NONE;
		m_fEventStateChangeTime = 0f;
	}

	/// <summary>Sets the state to go to; it applies at the change time.</summary>
	public void ChangeEventState(E_EVENT_STATES eState)
	{
		m_eNextEventState = eState;
	}

	/// <summary>
	/// Delays the pending change by fTime seconds: from now when bReset, otherwise on top of a
	/// delay that is still running.
	/// </summary>
	public void AddEventStateChangeTime(float fTime, bool bReset = false)
	{
		if (bReset || m_fEventStateChangeTime < Time.time)
			m_fEventStateChangeTime = Time.time;
		m_fEventStateChangeTime += fTime;
	}

	public void ChangeEventStateDelay(E_EVENT_STATES eState, float fDelay)
	{
		ChangeEventState(eState);
		AddEventStateChangeTime(fDelay, true);
	}

	/// <summary>Marks a start-up check as asked (bTry) or not yet; its answer is cleared.</summary>
	public void SetTryDeviceCheck(e_deviceCheck eCheck, bool bTry, CUI pUI)
	{
		m_bTryDeviceCheck[(int)eCheck] = bTry;
		m_bReceiveDeviceCheck[(int)eCheck] = false;
		m_pDeviceCheckUI = pUI;
		if (bTry == false && pUI != null)
			pUI.PopupDelayDeviceCheck();
	}

	/// <summary>Records a check's answer; once every check has answered the waiting popup stops.</summary>
	public void SetReceiveDeviceCheck(e_deviceCheck eCheck, bool bReceive, CUI pUI)
	{
		m_bReceiveDeviceCheck[(int)eCheck] = bReceive;
		if (pUI != null)
			m_pDeviceCheckUI = pUI;
		if (GetDeviceCheck() == e_deviceCheck.max && m_pDeviceCheckUI != null)
			m_pDeviceCheckUI.PopupDelayDeviceCheckStop();
	}

	/// <summary>The first check without an answer, or max when all have answered.</summary>
	public e_deviceCheck GetDeviceCheck()
	{
		for (int i = 0; i < m_bReceiveDeviceCheck.Length; ++i)
		{
			if (m_bReceiveDeviceCheck[i] == false)
				return (e_deviceCheck)i;
		}
		return e_deviceCheck.max;
	}
}
