/*
 * Defines small CTrigger subclasses, each built with a start time and duration (and, for unit
 * triggers, a unit index) that stores its arguments and acts on a unit, the client's user data or
 * the gameplay UI. Most do all their work in one Start call, forwarding the stored values to a
 * manager fetched with Manager(EManagerID...) or to the CClient singleton, and leave OnDestroy and
 * Update empty. Triggers that target a unit look it up by iIndex and do nothing if it is gone.
 * CTriggerStunFall is the exception: it runs a fall animation sequence across repeated Update
 * calls, keeps its progress in flags between calls, and sets the inherited fEndTime once the
 * closing motion has begun.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;

public class CTriggerCalcPercentChargeSkill : CTrigger
{
    /// <summary>
    /// Passed unchanged to the player info's CalcPercentChargeSkill in Start.
    /// </summary>
    stSkillInfo.e_InvokeType m_eInvokeType;

    public CTriggerCalcPercentChargeSkill(float fStartTime, float fDurationTime, int iIndex, stSkillInfo.e_InvokeType eInvokeType) : 
        base(fStartTime, fDurationTime, iIndex)
    {
        m_eInvokeType = eInvokeType;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        // If the unit is no longer present, Start returns and the charge is skipped.
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);
        if (pUnit == null)
            return;

        // 플레이어 스킬 차지 추가
        pUnit.pPlayerInfo.CalcPercentChargeSkill(pUnit, m_eInvokeType);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

/// <summary>
/// 몬스터 넉백 파괴수 트리거
/// </summary>
public class CTriggerStunFall : CTrigger
{
    /// <summary>
    /// Set once the animator reports mon_fall_end; GetEnd returns it.
    /// </summary>
    bool m_bEndMotion;
    /// <summary>
    /// Not the constructor's fStartTime: it starts at 0, which marks the mid phase as not yet
    /// reached, and is set to Time.time when mon_fall_mid is seen as the current or next animation
    /// state.
    /// </summary>
    float m_fStartTime;
    bool m_bStart;
    bool m_bEnd;
    bool m_bNavMeshPosition;
    /// <summary>
    /// How long the fall lasts after the mid phase begins before mon_fall_end is requested.
    /// </summary>
    float m_fTime;
    /// <summary>
    /// Zero means there is no attacker to face.
    /// </summary>
    int m_iAttackUnitIndex;
    public CTriggerStunFall(float fStartTime, float fDurationTime, int iIndex, int iAttackUnitIndex, float fTime) :
        base(fStartTime, fDurationTime, iIndex)
    {
        m_iAttackUnitIndex = iAttackUnitIndex;
        m_fTime = fTime;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);
        if (pUnit == null)
            return;
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);
        if (pUnit == null)
            return;

        // A dead unit freezes the sequence where it stands, so no further state is requested.
        if (pUnit.pUnitInfo.bDied)
            return;

        // All of this block repeats on every Update until the mid phase has been timed.
        if (m_fStartTime == 0.0f)
        {
            // Keeps the unit turned toward its attacker on each update until the mid phase starts.
            if (m_iAttackUnitIndex != 0)
            {
                CUnit pAttackUnit = pUnitManager.GetUnit(m_iAttackUnitIndex, false);
                if (pAttackUnit != null)
                    pUnit.SetTargetRotation(pUnit.pMove.vPosition, pAttackUnit.pMove.vPosition);
            }

            if (!m_bStart)
            {
                CAnimatorController.e_State eState = pUnit.GetAnimState();
                CAnimatorController.e_State eNextState = pUnit.GetNextAnimState();
                // Checking the next state as well catches a transition already in progress, so
                // fall_start is not requested again.
                if (eState == CAnimatorController.e_State.mon_fall_start || eNextState == CAnimatorController.e_State.mon_fall_start)
                {
                    Vector3 v3Position = pUnit.pMove.vPosition;
                    // A point one unit toward negative z, so the unit ends up facing that
                    // direction while it is stopped.
                    v3Position.z -= 1.0f;
                    pUnit.SetNavStopRotation(pUnit.SetTargetRotation(pUnit.pMove.vPosition, v3Position));
                    m_bStart = true;
                }
                else
                {
                    // Requested on each update until the animator shows fall_start. If the
                    // animation has already moved on to mid, the mid timer is started here
                    // instead.
                    pUnit.SetAnimState(CAnimatorController.e_State.mon_fall_start);

                    if (eState == CAnimatorController.e_State.mon_fall_mid || eNextState == CAnimatorController.e_State.mon_fall_mid)
                        m_fStartTime = Time.time;
                }
            }
            else
            {
                // Area mask -1 allows every NavMesh area. The flag is set when no point lies
                // within 100 units, or when the closest point is 0.1 or more away by
                // GetDistance2D.
                if (NavMesh.SamplePosition(pUnit.pVisual.pTransform.position, out CDefine.pNavMeshHit, 100.0f, -1))
                {
                    if (!(CDefine.GetDistance2D(pUnit.pVisual.pTransform.position, CDefine.pNavMeshHit.position) < 0.1f))
                        m_bNavMeshPosition = true;
                }
                else
                    m_bNavMeshPosition = true;

                CAnimatorController.e_State eState = pUnit.GetAnimState();
                CAnimatorController.e_State eNextState = pUnit.GetNextAnimState();

                if (eState == CAnimatorController.e_State.mon_fall_mid || eNextState == CAnimatorController.e_State.mon_fall_mid)
                    m_fStartTime = Time.time;
            }
        }
        
        float fTime = m_fTime;

        // For example, if mid is reached at 10.0 and m_fTime is 2.5, fall_end is first requested
        // on the first update after 12.5. The m_bEnd check stops the request from being repeated.
        if (!m_bEnd && m_fStartTime != 0.0f && m_fStartTime + fTime < Time.time)
        {
            pUnit.SetAnimState(CAnimatorController.e_State.mon_fall_end);
            m_bEnd = true;
        }

        if (m_bEnd && !m_bEndMotion)
        {
            CAnimatorController.e_State eState = pUnit.GetAnimState();
            CAnimatorController.e_State eNextState = pUnit.GetNextAnimState();

            // fall_end is requested again on each update until the animator reports it. From then
            // on the trigger ends one second later through fEndTime.
            if (eState == CAnimatorController.e_State.mon_fall_end || eNextState == CAnimatorController.e_State.mon_fall_end)
            {
                m_bEndMotion = true;
                fEndTime = Time.time + 1.0f;
            }
            else
            {
                pUnit.SetAnimState(CAnimatorController.e_State.mon_fall_end);
            }
        }
    }

    /// <summary>
    /// Returns true only after the end animation has actually begun, not merely when it was
    /// requested.
    /// </summary>
    public bool GetEnd()
    {
        return m_bEndMotion;
    }
}

public class CTriggerUserInfoRemoveOptionStats : CTrigger
{
    CItem.e_OptionType m_eOptionType;
    

    public CTriggerUserInfoRemoveOptionStats(float fStartTime, float fDurationTime, CItem.e_OptionType eOptionType) :
        base(fStartTime, fDurationTime)
    {
        m_eOptionType = eOptionType;
    }

    public override void Start()
    {
        // Takes no unit index and acts on the local client's user info, removing the stats for one
        // option type.
        CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveOptionStats(m_eOptionType);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

// 시스템 메시지 추가
public class CTriggerAddSystemMessage : CTrigger
{
    E_SYS_MESSAGE m_eType;          // 타입
    float m_fDisplayTime;           // 디스플레이 타임
    string m_strMessage;            // 디스플레이 할 메시지
    float m_fDelay;                  // 시스템 메시지 추가 하기 전 딜레이

    public CTriggerAddSystemMessage(float fStartTime, float fDurationTime, E_SYS_MESSAGE eType, float fDisplayTime, string strMessage, float fDelay = 0.0f) :
        base(fStartTime, fDurationTime)
    {
        m_eType = eType;
        m_fDisplayTime = fDisplayTime;
        m_strMessage = strMessage;
        m_fDelay = fDelay;
    }

    public override void Start()
    {
        CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
        // The delay is not waited out in this trigger: it is handed to the control's Add together
        // with the type, display time and message.
        pSystemMessageControl.Add(m_eType, m_fDisplayTime, m_strMessage, m_fDelay);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

// 트위너 이네이블 값을 조정한다.
public class CTriggerSetTweenerEnable : CTrigger
{
    string m_strUI;
    bool m_bEnable;

    public CTriggerSetTweenerEnable(float fStartTime, float fDurationTime, string strUI, bool bEnable) : 
        base(fStartTime, fDurationTime)
    {
        m_strUI = strUI;
        m_bEnable = bEnable;
    }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // The UI is named by string, and the lookup and the enable change are left to the gameplay
        // UI.
        pUIManager.pGamePlayUI.SetTweenerEnable(m_strUI, m_bEnable);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

// 트위너의 로컬 로테이션 값을 조정한다.
public class CTriggerSetLocalRotation : CTrigger
{
    string m_strUI;
    Vector3 m_v3Rotation;

    public CTriggerSetLocalRotation(float fStartTime, float fDurationTime, string strUI, Vector3 v3Rotation) : 
        base(fStartTime, fDurationTime)
    {
        m_strUI = strUI;
        m_v3Rotation = v3Rotation;
    }
    
    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // Sets the named UI element's rotation to the stored Euler vector in a single call at
        // start.
        pUIManager.pGamePlayUI.SetLocalRotation(m_strUI, m_v3Rotation);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

// UI를 삭제한다.
public class CTriggerRemoveDynamicUI : CTrigger
{
    string m_strUI;

    public CTriggerRemoveDynamicUI(float fStartTime, float fDurationTime, string strUI) : 
        base(fStartTime, fDurationTime)
    {
        m_strUI = strUI;
    }
    
    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        // The named UI is removed once at start. Nothing is restored in OnDestroy.
        pUIManager.pGamePlayUI.RemoveDynamicUI(m_strUI);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

// UI 트위너 딜레이 값을 조정한다.
public class CTriggerSetTweenerDelay : CTrigger
{
    string m_strUI;
    float m_fTime;
    bool m_bChild;
    GameObject m_pGameObject;

    /// <summary>
    /// bChild and pGameObject default to false and null and are forwarded unchanged, so their
    /// meaning is decided by SetTweenerDelay.
    /// </summary>
    public CTriggerSetTweenerDelay(float fStartTime, float fDurationTime, string strUI, float fTime, bool bChild = false, GameObject pGameObject = null) : 
        base(fStartTime, fDurationTime)
    {
        m_strUI = strUI;
        m_fTime = fTime;
        m_bChild = bChild;
        m_pGameObject = pGameObject;
    }
    
    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        pUIManager.pGamePlayUI.SetTweenerDelay(m_strUI, m_fTime, m_bChild, m_pGameObject);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

// UI 트위너 듀레이션 값을 조정한다.
public class CTriggerSetTweenerDuration : CTrigger
{
    string m_strUI;
    float m_fTime;
    bool m_bChild;
    GameObject m_pGameObject;

    /// <summary>
    /// Takes the same arguments as CTriggerSetTweenerDelay but forwards them to SetTweenerDuration.
    /// </summary>
    public CTriggerSetTweenerDuration(float fStartTime, float fDurationTime, string strUI, float fTime, bool bChild = false, GameObject pGameObject = null) : 
        base(fStartTime, fDurationTime)
    {
        m_strUI = strUI;
        m_fTime = fTime;
        m_bChild = bChild;
        m_pGameObject = pGameObject;
    }
    
    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
        pUIManager.pGamePlayUI.SetTweenerDuration(m_strUI, m_fTime, m_bChild, m_pGameObject);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}

// 침묵 설정한다.
public class CTriggerSilence : CTrigger
{
    bool m_bValue;

    public CTriggerSilence(float fStartTime, float fDurationTime, int iIndex, bool bValue) : 
        base(fStartTime, fDurationTime, iIndex)
    {
        m_bValue = bValue;
    }

    public override void Start()
    {
        CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);
        if (pUnit == null)
            return;

        // The flag is written once and OnDestroy does not undo it, so clearing silence takes
        // another trigger built with false.
        pUnit.pUnitInfo.bSilence = m_bValue;
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
