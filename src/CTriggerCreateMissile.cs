/*
 * One-shot trigger that, when it starts, spawns a missile through the missile manager. It passes
 * along the owning unit, found by the trigger's index, and a parent missile, found by index. It
 * also passes the target point, missile and skill indices, launch sound, start offsets, target
 * unit type, interval and the PVP flag stored at construction. It has no per-frame or teardown
 * work.
 */
using UnityEngine;

public class CTriggerCreateMissile : CTrigger
{
    Vector3 m_v3Target;
    int     m_iParentMissileIndex;
    int     m_iMissileIndex;
    string  m_strLaunchSound;
    int     m_iSkillIndex;
    /// <summary>
    /// This value is separate from the trigger's own start time. It comes from the constructor's
    /// _fStartTime and goes straight into CreateMissile.
    /// </summary>
    float   m_fStartTime;
    string  m_strStartPosition = string.Empty;
    Vector3 m_v3RelativePosition = Vector3.zero;
    /// <summary>
    /// Vector parameters left out by the caller become new Vector3(), which is the zero vector.
    /// </summary>
    Vector3 m_v3AbsolutePosition = Vector3.zero;
    CUnit.e_UnitType m_eTargetUnitType;
    Vector3 m_v3Interval = new Vector3();
    bool    m_bPVPSynk = false;

    public CTriggerCreateMissile(float fStartTime, float fDurationTime, int iIndex, int iParentMissileIndex, Vector3 v3Target, int iMissileIndex, string strLaunchSound, int iSkillIndex, float _fStartTime = 0f, string strStartPosition = "", Vector3 v3RelativePosition = new Vector3(), Vector3 v3AbsolutePosition = new Vector3(), CUnit.e_UnitType eTargetUnitType = CUnit.e_UnitType.user, Vector3 v3Interval = new Vector3(), bool bPVPSynk = false)
        : base(fStartTime, fDurationTime, iIndex)
    {
        m_iParentMissileIndex = iParentMissileIndex;
        m_v3Target = v3Target;
        m_iMissileIndex = iMissileIndex;
        m_strLaunchSound = strLaunchSound;
        m_iSkillIndex = iSkillIndex;
        m_fStartTime = _fStartTime;
        m_strStartPosition = strStartPosition;
        m_v3RelativePosition = v3RelativePosition;
        m_v3AbsolutePosition = v3AbsolutePosition;
        m_eTargetUnitType = eTargetUnitType;
        m_v3Interval = v3Interval;
        m_bPVPSynk = bPVPSynk;
    }

    public override void Start()
    {
        CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        // The unit and parent missile are looked up when the trigger fires, not when it is built.
        // Their results go to CreateMissile without a null check here.
        pMissileManager.CreateMissile(pUnitManager.GetUnit(iIndex), pMissileManager.GetMissile(m_iParentMissileIndex), m_v3Target, m_iMissileIndex, m_strLaunchSound, m_iSkillIndex, m_fStartTime, m_strStartPosition, m_v3RelativePosition, m_v3AbsolutePosition, m_eTargetUnitType, m_v3Interval , m_bPVPSynk);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
