/*
 * Keeps the monster idle with bAttacked set until m_fDelay seconds after Start, then clears
 * bAttacked and ends; a unit already marked bDestroy ends at once.
 */
using UnityEngine;

public class CMonsterSkillDelay : CMonsterSkill
{
	private float m_fStartTime;
	private float m_fDelay;

	public CMonsterSkillDelay()
		: base()
	{}

	public override void Start()
	{
		if (true == m_pUnit.bDestroy)
		{
			OnDestroy();
			return;
		}

		m_pUnit.Idle();
		m_pUnit.pUnitInfo.bAttacked = true;
		m_fStartTime = Time.time;
	}

	public override void Update()
	{
		if (m_fStartTime + m_fDelay < Time.time)
		{
			m_pUnit.pUnitInfo.bAttacked = false;
			OnDestroy();
		}
	}

	public void SetDelay(float fValue)
	{
		m_fDelay = fValue;
	}
}
