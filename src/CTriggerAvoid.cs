/*
 * Plays a one-off avoid effect for a unit: an FX visual attached to the unit, and a magenta
 * floating text one unit above a given point. All work happens in Start. The FX is released later
 * by a CTriggerSetUseVisual scheduled after the stored duration, while the text trigger gets its
 * own zero duration.
 */
using UnityEngine;

public class CTriggerAvoid : CTrigger
{
	/// <summary>
	/// Kept here as well as passed to the base, because Start needs it to time the FX release.
	/// </summary>
	float				m_fDurationTime;
	Vector3				m_v3Point = new Vector3();


	public CTriggerAvoid(float fStartTime, float fDurationTime, int iIndex, Vector3 v3Point)
		: base(fStartTime, fDurationTime, iIndex)
	{
		m_fDurationTime		= fDurationTime;
		m_v3Point			= v3Point;
	}
	public override void Start()
	{
		CUnitManager pUnitMgr = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitMgr.GetUnit(iIndex);

		// A missing unit skips everything, including the floating text.
		if (pUnit == null) return;

		CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
		CVisual pVisual = pVisualManager.AddNotUseVisual("Prefabs/FX/FX_multi_shoot", false, pUnit.pMove.vPosition, new Quaternion(), false);

		// The visual index is read only when AddNotUseVisual returns a visual.
		short iVisualIndex = 0;
		if (pVisual != null)
		{
			iVisualIndex = pVisual.sVisualIndex;
			pVisualManager.Attach(pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, pUnit.pVisual.pGameObject.name);
		}
		CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
		// m_v3Point is copied so the stored point stays unchanged; y++ lifts the text one unit,
		// e.g. (3, 0, 5) becomes (3, 1, 5).
		Vector3 v3Position = m_v3Point;
		v3Position.y++;
		CLanguageControl pLanguageControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
		pTriggerManager.CreateTrigger(new CTriggerAdd3DText(Time.time, 0f, "Prefabs/UI/UISprite_txt_set", v3Position, pLanguageControl.GetText(30100006), Color.magenta));
		// The release trigger fires at Time.time + m_fDurationTime, so a duration of 2 hides the
		// FX two seconds after Start.
		if (pVisual != null)
			pTriggerManager.CreateTrigger(new CTriggerSetUseVisual(Time.time + m_fDurationTime, 0f, iVisualIndex, false));
	}
	public override void OnDestroy() { }
	public override void Update() { }
}
