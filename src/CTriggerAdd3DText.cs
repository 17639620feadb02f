/*
 * Timed trigger that, when it starts, asks the UI manager to show a piece of text with a sprite
 * and colour at a world position. It has no per-frame or teardown work.
 */
using UnityEngine;

public class CTriggerAdd3DText : CTrigger
{
    private string		m_strUI;
	private Vector3		m_v3Position;
	private string		m_strUISprite;
	private Color		m_color;
	private bool		m_bReplay;
	
	public CTriggerAdd3DText(float fStartTime, float fDurationTime, string strUI, Vector3 v3Position, string strUISprite, Color color, bool bReplay = false)
        : base(fStartTime, fDurationTime)
    {
		m_strUI = strUI;
		m_v3Position = v3Position;
		m_strUISprite = strUISprite;
		m_color = color;
		// When the caller omits it, the replay flag is false; it is handed to Add3DText unchanged.
		m_bReplay = bReplay;
    }

    public override void Start()
    {
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        pUIManager.Add3DText (m_strUI, m_v3Position, m_strUISprite, m_color, m_bReplay);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }
}
