/*
 * Points the soldier camera at a unit and eases the main camera's orthographic size toward a
 * scaled distance each frame. At its own end time, or when destroyed, it clears the target and
 * restores the global orthographic size. m_bEnd makes sure the restore stops further per-frame
 * work.
 */
using UnityEngine;

public class CTriggerTargetSoldierCamera : CTrigger
{
	float				m_fDistance;
	/// <summary>
	/// An absolute end time computed from fStartTime plus fTime, separate from the base duration.
	/// </summary>
	float				m_fEndTime;
	bool				m_bAll;
	bool				m_bEnd;

	public CTriggerTargetSoldierCamera(float fStartTime, float fDurationTime, int iIndex, float fDistance, float fTime)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDistance = fDistance;
		m_fEndTime = fStartTime + fTime;
		// The distance scales with the global orthographic size relative to 2.5, e.g. 2 with a
		// global size of 5 becomes 4.
		m_fDistance = m_fDistance * (CSingleton<CGlobalUI>.Instance.orthographicSize / 2.5f);
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		if (pUnit == null) return;

		CCameraManager pCameraMgr = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
		pCameraMgr.pSoldierCamera.SetTargetUnit(iIndex);
	}
	public override void OnDestroy() 
	{
		m_bEnd = true;
		CCameraManager pCameraMgr = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
		pCameraMgr.pSoldierCamera.SetTargetUnit(0);
		// The same reset as the timeout in Update, so the camera is restored whichever end comes
		// first.
		pCameraMgr.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).orthographicSize = CSingleton<CGlobalUI>.Instance.orthographicSize;
	}
	public override void Update() 
	{
		if (m_bEnd) return;

		CCameraManager pCameraMgr = (CCameraManager)Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
		if (m_fEndTime < Time.time)
		{
			pCameraMgr.pSoldierCamera.SetTargetUnit(0);
			pCameraMgr.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).orthographicSize = CSingleton<CGlobalUI>.Instance.orthographicSize;
			m_bEnd = true;
			return;
		}
		else
		{
			// The target is reapplied every frame, so another caller changing it is overridden
			// while this trigger runs.
			pCameraMgr.pSoldierCamera.SetTargetUnit(iIndex);
			// Only the x of the Vector2 lerp is used, as a scalar lerp with t = deltaTime * 10. At
			// 60 fps t is about 0.17, so each frame closes about a sixth of the gap to
			// m_fDistance.
			pCameraMgr.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).orthographicSize = Vector2.Lerp(new Vector2(pCameraMgr.GetCamera(CCameraManager.E_CAMERA.CAMERA_MAIN).orthographicSize, 0), new Vector2(m_fDistance, 0), Time.deltaTime * 10).x;
		}
	}
}
