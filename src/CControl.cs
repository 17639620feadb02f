/*
 * Base for game subsystems that run on a fixed update period handed to CPeriodUpdate, each tagged
 * with an EControlID. A control finds other controls by ID through a dictionary assigned via
 * dicControl and reports file loading to the CClient singleton. Subclasses supply Init, Update,
 * OnDestroy and the LoadFromFile coroutine, while TryLoadFromFile and LoadFromFileComplete each
 * bump a client counter at most once per instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class CControl : CPeriodUpdate
{
    public enum EControlID
    {
        /// <summary>
        /// CI_START_INIT is an alias of CI_MAP_CONTROL, both 0.
        /// </summary>
        CI_START_INIT = 0,
        CI_MAP_CONTROL = 0,
        CI_UNIT_CONTROL = 1,
        CI_SHOP_CONTROL = 2,
        CI_VISUAL_CONTROL = 3,
        CI_SOUND_CONTROL = 4,
        CI_LANG_CONTROL = 5,
        CI_EVENT_CONTROL = 6,
        CI_OPTION_CONTROL = 7,
        CI_SKILL_CONTROL = 8,
        CI_CARD_CONTROL = 9,
        CI_USER_CONTROL = 10,
        CI_SYSTEM_MESSAGE_CONTROL = 11,
        CI_LOADING_CONTROL = 12,
        CI_NOTICE_CONTROL = 13,
        CI_CHARACTER_CONTROL = 14,
        CI_ACHIEVE_CONTROL = 15,
        CI_ITEM_CONTROL = 16,
        CI_TUTORIAL_CONTROL = 17,
        CI_QUEST_CONTROL = 18,
        CI_GACHA_CONTROL = 19,
        CI_ADVANCE_CONTROL = 20,
        CI_DAILY_CONTROL = 21,
        CI_PET_CONTROL = 22,
        CI_NEWRAID_CONTROL = 23,

        /// <summary>
        /// CI_MAX takes 24, one past the last ID, which equals the number of controls.
        /// </summary>
        CI_MAX,
    };

    // 게임 화면 버튼 슬롯: 팀원 0..4 다음
    public enum stUsablePlayerSlotKind
    {
        azit = 5,
        rotTeam = 6,
    }

    private CUI m_pUI;
    private EControlID m_eControlID;
    /// <summary>
    /// Must be assigned before Control is called, since Control reads it without a null check.
    /// </summary>
    private Dictionary<EControlID, CControl> m_dicControl;

    protected bool m_bTryLoadFromFile = false;
    protected bool m_bLoadFromFile = false;

    public abstract void OnDestroy();
    public abstract void Init();
    public abstract void Update();
    public abstract IEnumerator LoadFromFile();

    public CControl(EControlID eControlID, float fUpdatePeriod)
        : base(fUpdatePeriod)
    {
        m_eControlID = eControlID;
    }

    public CUI pUI
    {
        get { return m_pUI; }
        set { m_pUI = value; }
    }

    public Dictionary<EControlID, CControl> dicControl
    {
        get { return m_dicControl; }
        set { m_dicControl = value; }
    }

    public EControlID ControlID
    {
        get { return m_eControlID; }
        set { m_eControlID = value; }
    }

	/// <summary>
	/// Returns null for IDs with no entry, so callers must check the result.
	/// </summary>
	public CControl Control(EControlID eControlID)
    {
        if (m_dicControl.ContainsKey(eControlID) == true)
            return m_dicControl[eControlID];
        return null;
    }

    public bool GetTryLoadFromFile() { return m_bTryLoadFromFile; }
	public bool GetLoadFromFileComplete() { return m_bLoadFromFile; }

    protected void TryLoadFromFile()
    {
        // The flag turns repeat calls into no-ops, so the client's try count rises once per
        // control.
        if (m_bTryLoadFromFile == true)
            return;

        m_bTryLoadFromFile = true;
        CSingleton<CClient>.Instance.AddTryControlLoad();
    }

    protected void LoadFromFileComplete()
    {
        // Same once-only guard as TryLoadFromFile, so the completion count also rises once per
        // control.
        if (m_bLoadFromFile == true)
            return;

        m_bLoadFromFile = true;
        CSingleton<CClient>.Instance.AddControlLoadComplete();
    }

}
