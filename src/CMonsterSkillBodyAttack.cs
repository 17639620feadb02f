/// <summary>
/// Each Update turns on the unit's body collision part and tags that part with this skill's index
/// for as long as the skill lives. Start does nothing, so the body stays armed every frame until
/// the skill is destroyed.
/// </summary>
public class CMonsterSkillBodyAttack : CMonsterSkill
{
	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillBodyAttack()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		m_pUnit.EnableCollision(CCollisionProcess.e_CollisionPart.BODY, true, 0);
		m_pUnit.SetCollisionSkillIndex(CCollisionProcess.e_CollisionPart.BODY, m_iIndex);
	}

}
