/*
 * Timed trigger that, when it starts, asks the UI manager to show a damage number at a fixed world
 * position. Its update and destroy steps do nothing.
 */
using UnityEngine;

public class CTriggerAdd3DDamage : CTrigger
{
    private Vector3 m_v3Position;
    private int		m_iDamage;
	
	public CTriggerAdd3DDamage(float fStartTime, float fDurationTime, Vector3 v3Position, int iDamage)
        : base(fStartTime, fDurationTime)
    {
		m_v3Position = v3Position;
		m_iDamage = iDamage;
    }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        // The position and amount are the values given to the constructor, so the number appears
        // where the hit was when the trigger was built.
        pUIManager.AddDamageText(m_v3Position, m_iDamage);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
