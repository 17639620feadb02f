/*
 * Builds the game's manager list and drives it each frame. The constructor puts this object at
 * index 0 and the other managers after it. Init, Update and ClearManager start their loops at
 * index 1, so they never call back into this object. Each Update advances the game clock, adds
 * play time to team-0 characters, and then updates each other manager whose IsNowUpdateTime
 * accepts Time.time. Loading is tracked by a counter that AddManagerLoadComplete raises, and
 * IsManagerLoadComplete compares it with the list size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGameMain : CManager
{
	/// <summary>
	/// Seconds elapsed since m_fStartGameTime while playing. It holds 0.01 until UpdateGameTime
	/// first writes it.
	/// </summary>
	float m_fGameTime = 0.01f;
    int m_iManagerLoadCount;
    /// <summary>
    /// Zero means the start has not been captured yet. InitGameTime only sets it while it is still
    /// zero.
    /// </summary>
    float m_fStartGameTime;
	/// <summary>
	/// Copy of the first captured start time. StopTime offsets from it, so repeated pauses do not
	/// accumulate.
	/// </summary>
	float m_fResetGameTime;
    /// <summary>
    /// Zero means no pause is in progress. StopTime records the moment once, and ResetStopTime
    /// clears it.
    /// </summary>
    float m_fStopTime;

	List<CManager> m_lstManager = null;

	public int iControlLoadCount
	{
		get { return m_iManagerLoadCount; }
		set { m_iManagerLoadCount = value; }
	}

	public CGameMain( EManagerID eManagerID, float fUpdateTime)
		: base(eManagerID, fUpdateTime)
	{
		m_lstManager = new List<CManager>();

		// Index 0 is this object, which is why every loop over the list starts at 1.
		m_lstManager.Add(this);
		m_lstManager.Add(new CVisualManager(EManagerID.MI_START_INIT, 0f));
		m_lstManager.Add(new CMapManager(EManagerID.MI_MAP_MANAGER, 0f));
		m_lstManager.Add(new CInputManager(EManagerID.MI_INPUT_MANAGER, 0f));
		m_lstManager.Add(new CTriggerManager(EManagerID.MI_TRIGGER_MANAGER, 0f));
		m_lstManager.Add(new CAIManager(EManagerID.MI_AI_MANAGER, 0f));
		m_lstManager.Add(new CUnitManager(EManagerID.MI_UNIT_MANAGER, 0f));
		m_lstManager.Add(new CMissileManager(EManagerID.MI_MISSILE_MANAGER, 0f));
		m_lstManager.Add(new CUIManager(EManagerID.MI_UI_MANAGER, 0f));
		m_lstManager.Add(new CCameraManager(EManagerID.MI_CAMERA_MANAGER, 0f));
		m_lstManager.Add(new CSoundManager(EManagerID.MI_SOUND_MANAGER, 0f));
		m_lstManager.Add(new CSimulationManager(EManagerID.MI_SIMULATION_MANAGER, 0f));
		m_lstManager.Add(new CItemManager(EManagerID.MI_ITEM_MANAGER, 0f));
		m_lstManager.Add(new CEventStateManager(EManagerID.MI_EVENT_STATE_MANAGER, 0f));

		// Publishes the list through the base property, which CGamePlay reads to start every
		// manager's LoadFromFile, this object's included.
		lstManager = m_lstManager;
	}

	public override void OnDestroy()
	{
		ClearManager();

		m_lstManager = null;
	}

	void ClearManager()
	{
		// The loop skips index 0 so this object's own OnDestroy is not re-entered. The remaining
		// slots are nulled and then the list is emptied.
		for (int i = 1; i < m_lstManager.Count; ++i)
		{
			m_lstManager[i].OnDestroy();
			m_lstManager[i] = null;
		}

		m_lstManager.Clear();
	}

	public override void Init()
	{
		for ( int i = 1; i < m_lstManager.Count; ++ i )
		{
			// Each manager receives the shared list before its Init runs. Init order follows the
			// list order.
			m_lstManager[i].lstManager	= m_lstManager;
			m_lstManager[i].Init();
		}
	}

	public override IEnumerator LoadFromFile()
	{
		// Waits one frame before counting this object as loaded.
		yield return null;

		CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
		pGameMain.AddManagerLoadComplete();
	}

	public override void Update()
	{
		// The start time must be captured before the elapsed time is computed from it.
		InitGameTime();
		UpdateGameTime();
        UpdateTeamPlayTime();
        CSingleton<CRandomTable>.Instance.Update();
		
		for ( int i = 1; i < m_lstManager.Count; ++ i )
		{
			if ( m_lstManager[i].IsNowUpdateTime(Time.time) == true )
			{
				m_lstManager[i].Update();
			}
		}
	}

	void InitGameTime()
	{
		// The start is captured on the first frame where play is active, no result is queued, the
		// fade overlay has dropped below zero, and no start is set yet. For example, if alpha
		// passes below zero at Time.time 12.5, both start and reset become 12.5.
		if ( CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING
			&& CSingleton<CState>.Instance.NextEventState != CState.E_EVENT_STATES.ESTATE_RESULT
			&& CSingletonMono<CGamePlay>.Instance.fAlpha < 0.0f
			&& m_fStartGameTime == 0.0f )
		{
			m_fStartGameTime = Time.time;
			m_fResetGameTime = m_fStartGameTime;
		}
	}

	void UpdateGameTime()
	{
        if ( CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING 
            && CSingleton<CState>.Instance.NextEventState != CState.E_EVENT_STATES.ESTATE_RESULT )
		{
			// With start 12.5 and Time.time 20, game time is 7.5. Outside play the value stays
			// frozen.
			m_fGameTime = Time.time - m_fStartGameTime;
		}
	}

    void StopTime()
    {
        bool bLive = false;
        bool bCompleteDie = true;

        CUnitManager pUnitManager   = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        cTeamInfo pTeamInfo         = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(0);
        foreach (byte bIndex in pTeamInfo.dicTeamCharacter.Keys)
        {
            CUnit pUnit = pUnitManager.GetUnit(pTeamInfo.GetUnitIndex(bIndex), false);
            if (pUnit != null)
            {
                bLive = true;

                // A unit keeps the team "alive" only if it is not dead and lacks the resurrection
                // skill. A dead unit, or one holding that skill, counts as down.
                if (pUnit.pUnitInfo.bDied == false && pUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.dubhe7_Resurrection) == null)
                {
                    bCompleteDie = false;
                    break;
                }
            }
        }

        if (bLive && bCompleteDie)
        {
            if (m_fStopTime == 0.0f)
            {
                m_fStopTime = Time.time;
            }
            // This shifts the start forward by the pause length, so game time holds still. With
            // reset 10, a stop at 30 and Time.time 35, the start becomes 15 and game time stays
            // 20.
            m_fStartGameTime = m_fResetGameTime + (Time.time - m_fStopTime);
        }
    }

    void UpdateTeamPlayTime()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cTeamInfo pTeamInfo = pUserInfo.GetTeam(0);
        foreach (byte bIndex in pTeamInfo.dicTeamCharacter.Keys)
        {
            CCharacter pCharacter = pUserInfo.GetCharacter(pTeamInfo.dicTeamCharacter[bIndex].iCharacterIndex, 0);
            if (pCharacter == null)
                continue;

            // Uses unscaled delta so time-scale changes do not alter recorded play time. Missing
            // characters are skipped.
            pCharacter.dPlayTime += Time.unscaledDeltaTime;
        }
    }

	public float GameTime()
	{
		return m_fGameTime;
	}

	public void GameTime(float fTime)
	{
		m_fGameTime = fTime;
	}

    /// <summary>
    /// Clearing this lets the next StopTime record a fresh stop moment.
    /// </summary>
    public void ResetStopTime()
    {
        m_fStopTime = 0.0f;
    }

	public bool IsManagerLoadComplete()
	{
		// The list holds 14 entries, so this is true once 14 completions have been counted.
		if ( m_lstManager.Count == m_iManagerLoadCount )
		{
			return true;
		}

		return false;
	}

	public void AddManagerLoadComplete()
	{
		m_iManagerLoadCount ++;
	}

	void ResetStartGameTime()
	{
		// Zero lets InitGameTime capture a new start on the next qualifying frame.
		m_fStartGameTime = 0.0f;
	}
}
