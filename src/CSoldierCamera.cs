using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 전투 카메라: the camera pivot (target) follows the player's unit (soldier), or a chosen unit for
/// a while, and the main camera looks at the pivot from behind along its rotation. Every pose is
/// recorded so it can be replayed.
/// </summary>
public class CSoldierCamera
{
    public Transform target;
    public Transform soldier;
    public Camera mainCamera;
    /// <summary>
    /// Camera angles: x turns around the vertical axis, y tilts down.
    /// </summary>
    public Vector2 v2Point = new Vector2(0f, 30f);
    public Vector3 v3AimPoint;
    public Vector3 v3LastReplayCamPosition;
    public Quaternion qLastReplayCamRotation = Quaternion.identity;

    const float DISTANCE = 10f;
    const float FOLLOW_RATE = 0.2f;
    const int MAX_REPLAY = 300;

    int m_iTargetUnitIndex;
    bool m_bMovement;
    List<Vector3> m_lstReplayPosition = new List<Vector3>();
    List<Quaternion> m_lstReplayRotation = new List<Quaternion>();
    int m_iReplayFrame;

    public void Start()
    {
        ResetCamera();
    }

    /// <summary>
    /// Puts the pivot on the followed unit at the set angles and the camera behind it at once.
    /// </summary>
    public void ResetCamera()
    {
        if (target == null)
            return;

        target.rotation = Quaternion.Euler(v2Point.y, v2Point.x, 0f);
        Transform pFollow = GetFollow();
        if (pFollow != null)
            target.position = pFollow.position;
        m_bMovement = false;
        PlaceCamera();
    }

    /// <summary>
    /// Follows another unit (0 goes back to the player's unit).
    /// </summary>
    public void SetTargetUnit(int iUnitIndex)
    {
        m_iTargetUnitIndex = iUnitIndex;
    }

    /// <summary>
    /// True once the camera follows its unit (from its first update after a reset): the play
    /// scene's fade-in waits for it.
    /// </summary>
    public bool GetCameraMovement()
    {
        return m_bMovement;
    }

    public void LateUpdate()
    {
        if (target == null)
            return;

        Transform pFollow = GetFollow();
        if (pFollow != null)
        {
            Vector3 v3Goal = pFollow.position;
            if (Vector3.Distance(target.position, v3Goal) > 0.01f)
                target.position = Vector3.Lerp(target.position, v3Goal, FOLLOW_RATE);
            else
                target.position = v3Goal;
            m_bMovement = true;
        }

        PlaceCamera();

        if (mainCamera != null)
        {
            m_lstReplayPosition.Add(mainCamera.transform.position);
            m_lstReplayRotation.Add(mainCamera.transform.rotation);
            if (m_lstReplayPosition.Count > MAX_REPLAY)
            {
                m_lstReplayPosition.RemoveAt(0);
                m_lstReplayRotation.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Plays the recorded poses back, one per call, and holds the last one.
    /// </summary>
    public void Replay()
    {
        if (mainCamera == null || m_lstReplayPosition.Count == 0)
            return;

        if (m_iReplayFrame >= m_lstReplayPosition.Count)
            m_iReplayFrame = m_lstReplayPosition.Count - 1;

        v3LastReplayCamPosition = m_lstReplayPosition[m_iReplayFrame];
        qLastReplayCamRotation = m_lstReplayRotation[m_iReplayFrame];
        mainCamera.transform.position = v3LastReplayCamPosition;
        mainCamera.transform.rotation = qLastReplayCamRotation;
        ++m_iReplayFrame;
    }

    public void ClearReplay()
    {
        m_lstReplayPosition.Clear();
        m_lstReplayRotation.Clear();
        m_iReplayFrame = 0;
    }

    Transform GetFollow()
    {
        if (m_iTargetUnitIndex != 0 && CSingletonMono<CGamePlay>.Instance != null)
        {
            CUnitManager pUnitManager = (CUnitManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CUnit pUnit = pUnitManager != null ? pUnitManager.GetUnit(m_iTargetUnitIndex) : null;
            if (pUnit != null && pUnit.pVisual != null && pUnit.pVisual.pTransform != null)
                return pUnit.pVisual.pTransform;
        }
        return soldier;
    }

    void PlaceCamera()
    {
        v3AimPoint = target.position;
        if (mainCamera == null)
            return;

        mainCamera.transform.rotation = target.rotation;
        mainCamera.transform.position = target.position - target.forward * DISTANCE;
    }
}
