/*
 * Abstract base for scripted map events. Each subclass sets its e_Action in its constructor; Clear
 * resets its run state, and Action performs it against the CGameMain, setting bComplete when done.
 * The base stores the delay before acting, the processing, keep and complete flags, and a list of
 * condition indices with an and/or mode.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class CMapAction
{
	public enum e_Action
	{
		none    = 0,
		win		= 1,
		lose	= 2,

		createMonster = 3,
		destroyMonster = 4,
		waveInvoke = 5, //if Action waveInvoke, then next Action is must be a waveStop.
		waveStop = 6,

		skillMonster = 7,

		pvpResult = 8,

		changeStats = 9,

		bgmOn = 10,
		bgmOff = 11,

		infinityWaveInvoke = 12,

		activeTutorial = 13,
		createGroup = 14,
		destroyGroup = 15,

		arrowOn = 16,
		arrowOff = 17,

		fadeNextRound	= 998,	//다음 스테이지로...
        nextRound = 999,	//다음 스테이지로...
        nextPortal      = 1000,	//다음 스테이지로...
    }

    public enum e_AndOr
    {
        and,
        or,
    }

	public int			m_iIndex;
	/// <summary>
	/// Defaults to win until a subclass constructor or the eAction setter changes it.
	/// </summary>
	protected e_Action		m_eAction		= e_Action.win;
	protected bool			m_bProcess;
	protected bool			m_bKeepAction;
    public bool bKeepRound;
    protected bool m_bAndOr;

	protected float			m_fActionTime;
	protected bool			m_bComplete;
	public float			m_fDelayTime;
    public e_AndOr eAndOr;

    public List<int> lstCheckCondition = new List<int>();

    public abstract void Clear(CGameMain pGameMain);
	public abstract void Action(CGameMain pGameMain);

	public e_Action eAction
	{
		get
		{
			return m_eAction;
		}
		set
		{
			m_eAction = value;
		}
	}

	public bool bProcess
	{
		get
		{
			return m_bProcess;
		}
	}

	public bool bKeepAction
	{
		get
		{
			return m_bKeepAction;
		}
	}

	public bool bAndOr
    {
		get
		{
			return m_bAndOr;
		}
	}

    public float fActionTime { get { return m_fActionTime; } }

	public bool bComplete
	{
		get
		{
			return m_bComplete;
		}
		set
		{
			m_bComplete = value;
		}
	}

	/// <summary>
	/// Write-only; the delay can also be read directly through the public m_fDelayTime field.
	/// </summary>
	public float fDelayTime
	{
		set
        {
			m_fDelayTime = value;
		}
	}
}
