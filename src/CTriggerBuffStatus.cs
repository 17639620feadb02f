/*
 * Applies a timed attack-up or defence-up buff to a unit. Start saves the current stat, raises it
 * by a percentage, tints an attached FX, shows an item label and schedules the FX release.
 * OnDestroy writes the saved value back. Only the AttackUp and DeffenceUp buff types change stats
 * or show UI. Other types still get the FX and its release.
 */
using UnityEngine;

public class CTriggerBuffStatus : CTrigger
{
	float				m_fDurationTime;
	float				m_fStatus;
	int					m_iItemIndex;
	CItem.e_BuffType	m_eType;
	/// <summary>
	/// Holds the stat value from before the buff. OnDestroy restores it, so any change made to that
	/// stat while the buff runs is also discarded.
	/// </summary>
	ScottGarland.BigInteger		m_biOriginStatus = 0;
	public CTriggerBuffStatus(float fStartTime, float fDurationTime, int iIndex, CItem.e_BuffType eType, float fStatus, int iItemIndex = 0)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDurationTime = fDurationTime;
		m_eType = eType;
		m_fStatus = fStatus;
		m_iItemIndex = iItemIndex;
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		if (pUnit == null) return;

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_buff_sample", false, pUnit.pMove.vPosition, new Quaternion(), false);

		// The visual index is read only when AddNotUseVisual returns a visual.
		short iVisualIndex = 0;
		if (pVisual != null)
		{
			iVisualIndex = pVisual.sVisualIndex;
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
		}

		string strType = string.Empty;
		Color cType = Color.white;

		CLanguageControl pLanguage = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		switch (m_eType)
		{
			case CItem.e_BuffType.AttackUp:
				m_biOriginStatus = pUnit.pPlayerInfo.biAttack;
				// The percentage is truncated to an integer first: with biAttack 1000 and
				// m_fStatus 0.25, (int)25 gives 1000 * 25 / 100 = 250, so attack becomes 1250. A
				// fraction below one percent adds nothing.
				pUnit.pPlayerInfo.biAttack += pUnit.pPlayerInfo.biAttack * (int)(m_fStatus * 100) / 100;
				strType = pLanguage.GetText(10000081);
				cType = Color.red;
			break;
			case CItem.e_BuffType.DeffenceUp:
				m_biOriginStatus = pUnit.pPlayerInfo.biDeffence;
				// Same integer-percent rule as attack, e.g. defence 400 with 0.1 gives 400 * 10 /
				// 100 = 40, for 440.
				pUnit.pPlayerInfo.biDeffence += pUnit.pPlayerInfo.biDeffence * (int)(m_fStatus * 100) / 100;
				strType = pLanguage.GetText(10000082);
				cType = Color.blue;
				break;
		}

		// Only the two handled types have a colour and text set, so the tint and the item label
		// are limited to them.
		if (m_eType == CItem.e_BuffType.AttackUp || m_eType ==  CItem.e_BuffType.DeffenceUp)
		{
			if (pVisual != null)
				pVisualManager.SetParticleColor(iVisualIndex, cType);
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			pUIManager.AddItem2DUI("Prefabs/UI/txt_item_object", pUnit, m_iItemIndex, strType);
		}

		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		if (pVisual != null)
			pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, iVisualIndex, false));
	}
	public override void OnDestroy() 
	{

		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		// Restoring needs the unit. If it is gone, the saved value is dropped.
		if (pUnit == null) return;

		switch (m_eType)
		{
			case CItem.e_BuffType.AttackUp:
				pUnit.pPlayerInfo.biAttack = m_biOriginStatus;
				break;
			case CItem.e_BuffType.DeffenceUp:
				pUnit.pPlayerInfo.biDeffence = m_biOriginStatus;
				break;
		}
	}
	public override void Update() { }
}
