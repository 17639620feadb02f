/*
 * When the skill starts, stops each wave listed in lstWaveIndex through the map manager, then ends
 * the skill on its first Update.
 */
using UnityEngine;

public class CMonsterSkillWaveStop : CMonsterSkill
{
	public CMonsterSkillWaveStop()
		: base()
	{
	}

	public override void Start()
	{
		CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

		foreach (int iWaveIndex in m_sMonsterSkill.lstWaveIndex)
		{
			pMapManager.WaveStop(iWaveIndex);
		}
	}

	public override void Update()
	{
		OnDestroy();
	}
}
