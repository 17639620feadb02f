/*
 * Shows a shield for a unit: an attached FX, tinted with a translucent additive shader, that is
 * released after the duration. When an item index is given, an item label with localized text is
 * also shown. All work happens in Start.
 */
using UnityEngine;

public class CTriggerShield : CTrigger
{
	float				m_fDurationTime;
	/// <summary>
	/// Stored but not read by the code here.
	/// </summary>
	float				m_fShieldHpPer;
	int					m_iItemIndex;
	public CTriggerShield(float fStartTime, float fDurationTime, int iIndex, float fShieldHpPer, int iItemIndex=0)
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
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_UnbeatAbleOn", false, pUnit.pMove.vPosition, new Quaternion(), false);

		// The index falls back to 0 when no visual was returned, and that value is still passed to
		// the shader and release calls below.
		short iVisualIndex = pVisual != null ? pVisual.sVisualIndex : (short)0;
		if (pVisual != null)
		{
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
		}
		// Alpha 0.6 makes the shield FX partly transparent. The second shader property is left
		// empty.
		pVisualManager.ChangeShaderColor(iVisualIndex, "Mobile/Particles/Additive Culled", "_TintColor", new Color(1f, 1f, 1f, 0.6f), "", new Color());
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, iVisualIndex, false));

		// Zero, the default, means the shield did not come from an item, so no label is shown.
		if (m_iItemIndex > 0)
		{
			CLanguageControl pLanguage = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			pUIManager.AddItem2DUI("Prefabs/UI/txt_item_object", pUnit, m_iItemIndex, pLanguage.GetText(20001589));
		}
	}
	public override void OnDestroy() { }
	public override void Update() { }
}
