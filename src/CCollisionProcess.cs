using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 충돌 처리: sits on a collider of a unit or missile. A weapon or missile collider that is
/// switched on deals damage to the first touch of each enemy body it meets, and remembers what it
/// hit until it is switched on again.
/// </summary>
public class CCollisionProcess : MonoBehaviour
{
    public enum e_CollisionPart
    {
        BODY = 0,
        WEAPON,
        WEAK_POINT,
    }

    /// <summary>
    /// What a hit touched.
    /// </summary>
    public class cHitInfo
    {
        public enum e_Type
        {
            none = 0,
            unit,
            missile,
            etc,
        }
    }

    public e_CollisionPart COLLISION_PART = e_CollisionPart.BODY;
    public float DAMAGE_PERCENT;
    public float WEEK_THICKNESS;

    CUnit m_pUnit;
    CMissile m_pMissile;
    int m_iSkillIndex;
    int m_iSwitchCondition;
    bool m_bEnable;
    int m_iHitUnit;
    int m_iHitCount;
    List<int> m_lstHitUnit = new List<int>();
    List<cHitInfo.e_Type> m_lstHitType = new List<cHitInfo.e_Type>();

    public void SetUnit(CUnit pUnit)
    {
        m_pUnit = pUnit;
    }

    public CUnit GetUnit()
    {
        return m_pUnit;
    }

    public void SetMissile(CMissile pMissile)
    {
        m_pMissile = pMissile;
    }

    public CMissile GetMissile()
    {
        return m_pMissile;
    }

    public void SetSkillIndex(int iSkillIndex)
    {
        m_iSkillIndex = iSkillIndex;
    }

    /// <summary>
    /// Switches the colliders of this object; switching on forgets the earlier hits, so each enemy
    /// can be hit once per swing.
    /// </summary>
    public void EnableCollider(bool bValue, int iSwitchCondition = 0)
    {
        m_bEnable = bValue;
        m_iSwitchCondition = iSwitchCondition;
        if (bValue)
        {
            m_iHitUnit = 0;
            m_iHitCount = 0;
            m_lstHitUnit.Clear();
            m_lstHitType.Clear();
        }

        Component[] arrCollider = GetComponents(typeof(Collider));
        for (int i = 0; i < arrCollider.Length; ++i)
        {
            ((Collider)arrCollider[i]).enabled = bValue;
        }
    }

    public bool IsEnableCollider()
    {
        return m_bEnable;
    }

    /// <summary>
    /// The unit index of the first unit hit since the collider was switched on, or 0.
    /// </summary>
    public int GetHitUnit()
    {
        return m_iHitUnit;
    }

    /// <summary>
    /// Whether something of the type was hit since the collider was switched on; a unit index
    /// other than 0 asks about that unit only.
    /// </summary>
    public bool IsHit(cHitInfo.e_Type eType, int iUnitIndex)
    {
        for (int i = 0; i < m_lstHitType.Count; ++i)
        {
            if (m_lstHitType[i] != eType) continue;
            if (iUnitIndex == 0 || m_lstHitUnit[i] == iUnitIndex) return true;
        }
        return false;
    }

    /// <summary>
    /// Half the widest side of the collider.
    /// </summary>
    public float GetSize()
    {
        Collider pCollider = GetComponent<Collider>();
        if (pCollider == null)
            return 0f;

        Vector3 v3Extents = pCollider.bounds.extents;
        return Mathf.Max(v3Extents.x, v3Extents.z);
    }

    void OnTriggerEnter(Collider other)
    {
        if (m_bEnable == false || m_pUnit == null)
            return;

        // Only weapons and missiles deal damage; bodies are what they hit.
        if (m_pMissile == null && COLLISION_PART != e_CollisionPart.WEAPON)
            return;

        CCollisionProcess pOtherProcess = (CCollisionProcess)other.GetComponent(typeof(CCollisionProcess));
        if (pOtherProcess == null || pOtherProcess.m_pMissile != null)
            return;
        if (pOtherProcess.COLLISION_PART == e_CollisionPart.WEAPON)
            return;

        CUnit pOther = pOtherProcess.GetUnit();
        if (pOther == null || pOther == m_pUnit || pOther.pUnitInfo == null || pOther.pUnitInfo.bDied)
            return;
        if (m_lstHitUnit.Contains(pOther.iIndex))
            return;
        if (m_pMissile != null && m_pMissile.sMissileInfo.iMaxHit > 0 && m_pMissile.sMissileInfo.iMaxHit <= m_iHitCount)
            return;

        CUnitManager pUnitManager = (CUnitManager)m_pUnit.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
        if (pUnitManager == null || pUnitManager.AttackAble(m_pUnit, pOther) == false)
            return;

        Vector3 v3Point = other.ClosestPointOnBounds(transform.position);

        CUnitManager.e_DamageResult eResult;
        if (m_pMissile != null)
        {
            eResult = pUnitManager.DamageProcess(m_pUnit, pOther, v3Point, 0, true, pOtherProcess.COLLISION_PART,
                pOtherProcess.DAMAGE_PERCENT, 0f, m_pMissile.iMissileIndex, m_pMissile.iSkillIndex, 1f,
                CInput.e_AutoFire.none, m_pMissile.sMissileInfo.eDamageType);
        }
        else
        {
            eResult = pUnitManager.DamageProcess(m_pUnit, pOther, v3Point, 0, true, pOtherProcess.COLLISION_PART,
                pOtherProcess.DAMAGE_PERCENT, 0f, 0, m_iSkillIndex);
        }

        if (eResult == CUnitManager.e_DamageResult.no)
            return;

        if (m_iHitUnit == 0)
            m_iHitUnit = pOther.iIndex;
        m_iHitCount++;
        m_lstHitUnit.Add(pOther.iIndex);
        m_lstHitType.Add(cHitInfo.e_Type.unit);
    }
}
