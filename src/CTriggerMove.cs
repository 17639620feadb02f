/*
 * Moves either a unit (nonzero iIndex) or a bare visual (nonzero sVisualIndex) in one of two
 * modes. A nonzero m_fSpeed steps the target each frame along m_fDirection; otherwise position is
 * interpolated from m_vStartLocation to m_vFinalLocation over the trigger's time window. Start
 * fills in missing start data and, for units, claims the unit's bNet flag, which OnDestroy
 * releases. Update can add a vertical arc and snap each result to the NavMesh. Intermediate values
 * pass through the shared scratch fields CDefine.v3Temp, CDefine.fTemp and CDefine.pNavMeshHit, so
 * they hold only within one call.
 */
using UnityEngine;

/// <summary>
/// 이동
/// </summary>
public class CTriggerMove : CTrigger
{
    /// <summary>
    /// Heading in radians, used only when m_fSpeed is nonzero.
    /// </summary>
    private float m_fDirection;
    private float m_fSpeed;
    /// <summary>
    /// Peak height added above m_fOriginHeight at the middle of the move. A value of 0 leaves
    /// height to the position or the NavMesh sample.
    /// </summary>
    private float m_fHeight;
    /// <summary>
    /// Height captured in Start as the base of the arc.
    /// </summary>
    private float m_fOriginHeight;

    /// <summary>
    /// Whether this trigger claims the unit's bNet flag. Start clears it when another claim already
    /// exists, so OnDestroy does not release that other claim.
    /// </summary>
    private bool m_bNet;

    private Vector3 m_vStartLocation = Vector3.zero;
    private Vector3 m_vFinalLocation = Vector3.zero;

    /// <summary>
    /// When true, each computed position is snapped to the NavMesh, and a failed sample shortens
    /// the trigger's window.
    /// </summary>
    private bool m_bCheckNavMesh = true;

    public CTriggerMove(float fStartTime, float fDurationTime, int iIndex, float fDirection, float fSpeed, bool bCheckNavMesh = true, float fHeight = 0.0f, bool bNet = false) : base(fStartTime, fDurationTime, iIndex)
    {
        m_fDirection = fDirection;
        m_fSpeed = fSpeed;
        m_bCheckNavMesh = bCheckNavMesh;
        m_fHeight = fHeight;
        m_bNet = bNet;
    }

    public CTriggerMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3StartPosition, Vector3 v3EndPosition, bool bCheckNavMesh = true, float fHeight = 0.0f, bool bNet = false) : base(fStartTime, fDurationTime, iIndex)
    {
        m_vStartLocation = v3StartPosition;
        m_vFinalLocation = v3EndPosition;
        m_bCheckNavMesh = bCheckNavMesh;
        m_fHeight = fHeight;
        m_bNet = bNet;
    }

    /// <summary>
    /// End-only constructors leave m_vStartLocation at zero so that Start fills it from the current
    /// position.
    /// </summary>
    public CTriggerMove(float fStartTime, float fDurationTime, int iIndex, Vector3 v3EndPosition, bool bCheckNavMesh = true, float fHeight = 0.0f, bool bNet = false) : base(fStartTime, fDurationTime, iIndex)
    {
        m_vFinalLocation = v3EndPosition;
        m_bCheckNavMesh = bCheckNavMesh;
        m_fHeight = fHeight;
        m_bNet = bNet;
    }

    public CTriggerMove(float fStartTime, float fDurationTime, short sVisualIndex, float fDirection, float fSpeed, bool bCheckNavMesh = true, float fHeight = 0.0f, bool bNet = false) : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_fDirection = fDirection;
        m_fSpeed = fSpeed;
        m_bCheckNavMesh = bCheckNavMesh;
        m_fHeight = fHeight;
        m_bNet = bNet;
    }

    public CTriggerMove(float fStartTime, float fDurationTime, short sVisualIndex, Vector3 v3StartPosition, Vector3 v3EndPosition, bool bCheckNavMesh = true, float fHeight = 0.0f, bool bNet = false) : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_vStartLocation = v3StartPosition;
        m_vFinalLocation = v3EndPosition;
        m_bCheckNavMesh = bCheckNavMesh;
        m_fHeight = fHeight;
        m_bNet = bNet;
    }

    public CTriggerMove(float fStartTime, float fDurationTime, short sVisualIndex, Vector3 v3EndPosition, bool bCheckNavMesh = true, float fHeight = 0.0f, bool bNet = false) : base(fStartTime, fDurationTime, sVisualIndex)
    {
        m_vFinalLocation = v3EndPosition;
        m_bCheckNavMesh = bCheckNavMesh;
        m_fHeight = fHeight;
        m_bNet = bNet;
    }

    public override void Start()
    {
        // The unit path wins when both indices are nonzero.
        if (iIndex != 0)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            CUnit pUnit = pUnitManager.GetUnit(iIndex, false);
            if (pUnit != null)
            {
                // If the unit already has bNet set, this trigger drops its own claim and asks the
                // trigger manager to remove it by iTriggerIndex.
                if (pUnit.pUnitInfo.bNet)
                {
                    m_bNet = false;
                    CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
                    pTriggerManager.RemoveTriggerIndex(iTriggerIndex);
                }
                else
                {
                    // Otherwise the unit's bNet is set to this trigger's m_bNet, which may be
                    // false.
                    pUnit.pUnitInfo.bNet = m_bNet;

                    if (m_fSpeed != 0)
                    {
                        if (m_fHeight != 0)
                        {
                            m_fOriginHeight = pUnit.pMove.vPosition.y;
                        }
                    }
                    else
                    {
                        // A zero start location counts as unset, so a move that really starts at
                        // the world origin is also taken from the current position.
                        if (m_vStartLocation.Equals(Vector3.zero))
                        {
                            m_vStartLocation = pUnit.pMove.vPosition;
                        }

                        if (m_fHeight != 0.0f)
                        {
                            m_fOriginHeight = pUnit.pMove.vPosition.y;
                        }
                    }
                }

            }
        }
        else if(sVisualIndex != 0)
        {
            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

            CVisual pVisual = pVisualManager.GetVisual(sVisualIndex);
            if(pVisual != null)
            {
                if (pVisual.pTransform != null)
                {
                    Vector3 v3Position = pVisual.pTransform.position;
                    if (m_fSpeed != 0)
                    {
                        if(m_fHeight != 0)
                        {
                            m_fOriginHeight = v3Position.y;
                        }
                    }
                    else
                    {
                        if (m_vStartLocation.Equals(Vector3.zero))
                        {
                            m_vStartLocation = v3Position;
                        }

                        if (m_fHeight != 0.0f)
                        {
                            m_fOriginHeight = v3Position.y;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Releases the bNet flag only while this trigger still holds its claim.
    /// </summary>
    public override void OnDestroy()
    {
        if (m_bNet && iIndex != 0)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            CUnit pUnit = pUnitManager.GetUnit(iIndex);
            if (pUnit != null)
            {
                pUnit.pUnitInfo.bNet = false;
            }
        }
    }

    public override void Update()
    {
        float fHeight = 0.0f;
        if (m_fHeight != 0.0f)
        {
            // The arc is a triangle over the progress fraction p. Height rises as p * 2 * h to a
            // peak at p = 0.5 and then falls as (1 - p) * 2 * h. For example, h = 2 from origin 0
            // gives 1 at p = 0.25, 2 at 0.5 and 1 at 0.75.
            float fTemp = CDefine.CalPercent(fEndTime - fStartTime, Time.time - fStartTime);
            if (fTemp < 0.5f)
            {
                fHeight = m_fOriginHeight + fTemp * 2.0f * m_fHeight;
            }
            else
            {
                fHeight = m_fOriginHeight + (0.5f - (fTemp - 0.5f)) * 2.0f * m_fHeight;
            }
        }

        if (iIndex != 0)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            CUnit pUnit = pUnitManager.GetUnit(iIndex);
            if (pUnit != null)
            {
                // Speed mode advances from the current position each frame instead of from a
                // stored start.
                if (m_fSpeed != 0)
                {
                    CDefine.v3Temp = pUnit.pMove.vPosition;
                    // The step is scaled by Time.deltaTime: x moves by -cos and z by +sin of the
                    // heading, so direction 0 moves toward -x and pi/2 moves toward +z.
                    CDefine.v3Temp.x = pUnit.pMove.vPosition.x - (m_fSpeed * Mathf.Cos(m_fDirection)) * Time.deltaTime;
                    CDefine.v3Temp.z = pUnit.pMove.vPosition.z + (m_fSpeed * Mathf.Sin(m_fDirection)) * Time.deltaTime;

                    if (m_bCheckNavMesh)
                    {
                        // Finds the nearest NavMesh point within 100 units on any area and uses it
                        // in place of the raw position.
                        if (UnityEngine.AI.NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0F, UnityEngine.AI.NavMesh.AllAreas))
                        {
                            CDefine.v3Temp = CDefine.pNavMeshHit.position;

                            // A computed height of exactly 0 is treated as no arc and keeps the
                            // sampled y.
                            if (fHeight != 0.0f)
                            {
                                CDefine.v3Temp.y = fHeight;
                            }

                            if(pUnit.pObject != null)
                            {
                                // Writes both the GameObject transform and pMove.vPosition, then
                                // records the NavMesh stop position from the transform. Nothing is
                                // written when pObject is null.
                                pUnit.pObject.transform.position = pUnit.pMove.vPosition = CDefine.v3Temp;
                                pUnit.SetNavStopPosition(pUnit.pObject.transform.position);
                            }
                        }
                        else
                        {
                            // With no NavMesh point in range, fEndTime is pulled to the current
                            // time, which shortens the trigger's window.
                            fEndTime = Time.time;
                        }
                    }
                    else
                    {
                        if (fHeight != 0.0f)
                        {
                            CDefine.v3Temp.y = fHeight;
                        }

                        // Without the NavMesh check, the unit's visual transform is written
                        // instead of pObject, and no stop position is recorded.
                        if (pUnit.pVisual.pTransform != null)
                        {
                            pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = CDefine.v3Temp;
                        }
                    }
                }
                else
                {
                    // Interpolation mode scales the start-to-end offset by the progress fraction.
                    // For example, 0.25 of the way from (0,0,0) to (8,0,0) gives (2,0,0).
                    CDefine.fTemp = CDefine.CalPercent(fEndTime - fStartTime, Time.time - fStartTime);
                    CDefine.v3Temp = m_vStartLocation + (m_vFinalLocation - m_vStartLocation) * CDefine.fTemp;

                    if (m_bCheckNavMesh)
                    {
                        if (UnityEngine.AI.NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0F, UnityEngine.AI.NavMesh.AllAreas))
                        {
                            CDefine.v3Temp = CDefine.pNavMeshHit.position;

                            if (fHeight != 0.0f)
                            {
                                CDefine.v3Temp.y = fHeight;
                            }

                            if (pUnit.pObject != null)
                            {
                                pUnit.pObject.transform.position = pUnit.pMove.vPosition = CDefine.v3Temp;
                                pUnit.SetNavStopPosition(pUnit.pObject.transform.position);
                            }
                        }
                        else
                        {
                            fEndTime = Time.time;
                        }
                    }
                    else
                    {
                        if (fHeight != 0.0f)
                        {
                            CDefine.v3Temp.y = fHeight;
                        }

                        if (pUnit.pVisual.pTransform != null)
                        {
                            pUnit.pVisual.pTransform.position = pUnit.pMove.vPosition = CDefine.v3Temp;
                        }
                    }
                }
            }
        }
        else if(sVisualIndex != 0)
        {
            // The visual-only path repeats the unit logic on the visual's transform. It reads the
            // current position each call, writes only the transform, and has no bNet or
            // stop-position bookkeeping.
            CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

            CVisual pVisual = pVisualManager.GetVisual(sVisualIndex);
            if (pVisual != null)
            {
                if(pVisual.pTransform != null)
                {
                    Vector3 v3Position = pVisual.pTransform.position;

                    if (m_fSpeed != 0)
                    {
                        CDefine.v3Temp = v3Position;
                        CDefine.v3Temp.x = v3Position.x - (m_fSpeed * Mathf.Cos(m_fDirection)) * Time.deltaTime;
                        CDefine.v3Temp.z = v3Position.z + (m_fSpeed * Mathf.Sin(m_fDirection)) * Time.deltaTime;

                        if (m_bCheckNavMesh)
                        {
                            if (UnityEngine.AI.NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0F, UnityEngine.AI.NavMesh.AllAreas))
                            {
                                CDefine.v3Temp = CDefine.pNavMeshHit.position;

                                if (fHeight != 0.0f)
                                {
                                    CDefine.v3Temp.y = fHeight;
                                }

                                pVisual.pTransform.position = CDefine.v3Temp;
                            }
                            else
                            {
                                fEndTime = Time.time;
                            }
                        }
                        else
                        {
                            if (fHeight != 0.0f)
                            {
                                CDefine.v3Temp.y = fHeight;
                            }

                            pVisual.pTransform.position = CDefine.v3Temp;
                        }
                    }
                    else
                    {
                        CDefine.fTemp = CDefine.CalPercent(fEndTime - fStartTime, Time.time - fStartTime);
                        CDefine.v3Temp = m_vStartLocation + (m_vFinalLocation - m_vStartLocation) * CDefine.fTemp;

                        if (m_bCheckNavMesh)
                        {
                            if (UnityEngine.AI.NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100.0F, UnityEngine.AI.NavMesh.AllAreas))
                            {
                                CDefine.v3Temp = CDefine.pNavMeshHit.position;

                                if (fHeight != 0.0f)
                                {
                                    CDefine.v3Temp.y = fHeight;
                                }

                                pVisual.pTransform.position = CDefine.v3Temp;
                            }
                            else
                            {
                                fEndTime = Time.time;
                            }
                        }
                        else
                        {
                            if (fHeight != 0.0f)
                            {
                                CDefine.v3Temp.y = fHeight;
                            }

                            pVisual.pTransform.position = CDefine.v3Temp;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when start and end coincide under Unity's approximate Vector3 equality, meaning an
    /// interpolation move that holds still.
    /// </summary>
    public bool IsStop()
    {
        return m_vStartLocation == m_vFinalLocation;
    }

    /// <summary>
    /// Collapses start and end onto one point so that interpolation holds the target there and
    /// IsStop returns true.
    /// </summary>
    public void UpdateStopPosition(Vector3 v3Position)
    {
        m_vStartLocation = m_vFinalLocation = v3Position;
    }
}
