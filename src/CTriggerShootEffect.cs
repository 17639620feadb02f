/*
 * Plays the UI shoot effect once, at the world position of a named socket on the unit's visual.
 */
using UnityEngine;

public class CTriggerShootEffect : CTrigger
{
	string				m_strArrowSocket;

	public CTriggerShootEffect(float fStartTime, float fDurationTime, int iIndex, string strArrowSocket) 
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_strArrowSocket		= strArrowSocket;
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pPlayer = pUnitMgr.GetUnit(iIndex);

		if (pPlayer == null) return;

		CUIManager pUIManager = (CUIManager) Manager(CManager.EManagerID.MI_UI_MANAGER);
		// The socket name must exist in dicBipSocket; the lookup takes its current world position
		// at the moment Start runs.
		pUIManager.ShootEffect(pPlayer.pVisual.dicBipSocket[m_strArrowSocket].position);
	}
	public override void OnDestroy() { }
	public override void Update() { }
}
