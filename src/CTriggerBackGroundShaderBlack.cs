/*
 * Switches the map background to a named shader by forwarding the stored string to CMapManager
 * once, in Start.
 */
using UnityEngine;

public class CTriggerBackGroundShaderBlack : CTrigger
{
	string				m_strShader;

	public CTriggerBackGroundShaderBlack(float fStartTime, float fDurationTime, string strShader)
		: base(fStartTime, fDurationTime)
	{
		m_strShader		= strShader;
	}

	public override void Start()
	{
		CMapManager pMapMgr = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
		pMapMgr.BackGroundShaderBlack(m_strShader);
	}
	public override void OnDestroy() { }
	public override void Update() { }
}
