using UnityEngine;

/// <summary>
/// Keeps an effect (stun stars, marks) on a unit: each frame it moves to the unit's bip, or with
/// bCalPos to the top of the unit when the bip is not found.
/// </summary>
public class CStunStartPosition : MonoBehaviour
{
    CUnit m_pUnit;
    string m_strBip;
    bool m_bCalPos;

    public void SetParentUnit(CUnit pUnit, string strBip, bool bCalPos)
    {
        m_pUnit = pUnit;
        m_strBip = strBip;
        m_bCalPos = bCalPos;
        LateUpdate();
    }

    void LateUpdate()
    {
        if (m_pUnit == null || m_pUnit.bDestroy || m_pUnit.pVisual == null || m_pUnit.pVisual.pTransform == null)
            return;

        Transform pBip = null;
        if (string.IsNullOrEmpty(m_strBip) == false && m_pUnit.pVisual.dicBipSocket != null)
            m_pUnit.pVisual.dicBipSocket.TryGetValue(m_strBip, out pBip);

        if (pBip != null)
            transform.position = pBip.position;
        else if (m_bCalPos)
            transform.position = m_pUnit.pVisual.pTransform.position + Vector3.up * m_pUnit.GetHeight();
    }
}
