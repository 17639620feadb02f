/*
 * Declares three more CMonsterSkill subclasses with empty constructors, Start and Update, so an
 * instance is told apart only by its runtime type.
 */
using UnityEngine;

public class CMonsterSkillUnbeatAbleON : CMonsterSkill
{
    public CMonsterSkillUnbeatAbleON() { }

    public override void Start() { }
    /// <summary>
    /// Update likewise skips base.Update, so each call does nothing.
    /// </summary>
    public override void Update() { }
}

public class CMonsterSkillOnlyWeakPointDamageON : CMonsterSkill
{
    public CMonsterSkillOnlyWeakPointDamageON() { }

    public override void Start() { }
    public override void Update() { }
}

public class CMonsterSkillImpregnable : CMonsterSkill
{
    public CMonsterSkillImpregnable() { }

    public override void Start() { }
    public override void Update() { }
}
