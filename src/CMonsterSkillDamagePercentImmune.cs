/*
 * Start and Update are both empty, and unlike the other skills here, Update does not call
 * OnDestroy.
 */
using UnityEngine;

public class CMonsterSkillDamagePercentImmune : CMonsterSkill
{
	public CMonsterSkillDamagePercentImmune()
		: base()
	{
	}

	public override void Start()
	{
	}

	public override void Update()
	{
	}
}
