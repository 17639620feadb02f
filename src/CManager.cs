global using EManagerID = CManager.EManagerID;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the in-game managers that CGameMain owns. Each sits in the shared list at the index
/// of its EManagerID, so Manager(id) reaches its siblings.
/// </summary>
public abstract class CManager : CPeriodUpdate
{
	/// <summary>Index of each manager in the shared list (CGameMain builds it in this order).</summary>
	public enum EManagerID
	{
		MI_GAME_MAIN,
		MI_START_INIT,
		MI_MAP_MANAGER,
		MI_INPUT_MANAGER,
		MI_TRIGGER_MANAGER,
		MI_AI_MANAGER,
		MI_UNIT_MANAGER,
		MI_MISSILE_MANAGER,
		MI_UI_MANAGER,
		MI_CAMERA_MANAGER,
		MI_SOUND_MANAGER,
		MI_SIMULATION_MANAGER,
		MI_ITEM_MANAGER,
		MI_EVENT_STATE_MANAGER,
		MI_MAX,
	}

	/// <summary>Kinds of random sequence a manager draws from CRandomTable.</summary>
	public enum e_Random
	{
		s100000 = 100000,
		s100001 = 100001,
	}

	EManagerID m_eManagerID;
	List<CManager> m_lstManager;

	public CManager(EManagerID eManagerID, float fUpdateTime)
		: base(fUpdateTime)
	{
		m_eManagerID = eManagerID;
	}

	public EManagerID ManagerID
	{
		get { return m_eManagerID; }
	}

	public List<CManager> lstManager
	{
		get { return m_lstManager; }
		set { m_lstManager = value; }
	}

	public virtual void Init() { }
	public virtual void Update() { }
	public virtual void OnDestroy() { }

	/// <summary>Loads what the manager needs, then reports to CGameMain that it is done.</summary>
	public virtual IEnumerator LoadFromFile()
	{
		yield return null;
		CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
		if (pGameMain != null)
			pGameMain.AddManagerLoadComplete();
	}

	/// <summary>The sibling manager of that ID, or null when the list is not set or lacks it.</summary>
	public CManager Manager(EManagerID eManagerID)
	{
		if (m_lstManager == null || (int)eManagerID >= m_lstManager.Count)
			return null;
		return m_lstManager[(int)eManagerID];
	}

	/// <summary>
	/// The manager of that ID in the running game play (CGamePlay's CGameMain), for callers that
	/// have no list of their own; null outside game play.
	/// </summary>
	public static CManager Manager(EManagerID eManagerID, bool bCurrentGamePlay = true)
	{
		CGamePlay pGamePlay = CSingletonMono<CGamePlay>.Instance;
		if ((Object)pGamePlay == null)
			return null;
		return pGamePlay.Manager(eManagerID);
	}
}
