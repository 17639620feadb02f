/*
 * Shows the relic variant of the shield: a separate FX, attached to the unit and scaled by 1.5,
 * released after the duration. When an item index is given, the same item label as the plain
 * shield is shown. All work happens in Start, and the shield percentage is stored but not read
 * here.
 */
using UnityEngine;

public class CTriggerShieldRelic : CTrigger
{
	float				m_fDurationTime;
	float				m_fShieldHpPer;
	int					m_iItemIndex;
	public CTriggerShieldRelic(float fStartTime, float fDurationTime, int iIndex, float fShieldHpPer, int iItemIndex=0)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDurationTime = fDurationTime;
		m_fShieldHpPer = fShieldHpPer;
		m_iItemIndex = iItemIndex;
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		if (pUnit == null) return;

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_UnbeatAbleOn2", false, pUnit.pMove.vPosition, new Quaternion(), false);

		// 0 is used when no visual was returned, and the release trigger still receives it.
		short iVisualIndex = pVisual != null ? pVisual.sVisualIndex : (short)0;
		if (pVisual != null)
		{
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, iVisualIndex, pUnit.pVisual.pGameObject.name);
			// Scaling happens only when a visual exists, enlarging this FX 1.5 times relative to
			// its prefab.
			pVisualManager.SetScale(iVisualIndex, 1.5f);
		}
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, iVisualIndex, false));

		// Only item-sourced relic shields (index above 0) show the label.
		if(m_iItemIndex > 0)
		{
			CLanguageControl pLanguage = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			pUIManager.AddItem2DUI("Prefabs/UI/txt_item_object", pUnit, m_iItemIndex, pLanguage.GetText(20001589));
		}
	}
	public override void OnDestroy() { }
	public override void Update() { }
}
