/*
 * Defines four CMonsterSkill subclasses whose constructors, Start and Update overrides all have
 * empty bodies, so each one differs from the others only by its runtime type.
 */
using UnityEngine;


public class CMonsterSkillLinkImmune : CMonsterSkill
{
    public CMonsterSkillLinkImmune()
    {
    }

    /// <summary>
    /// Overriding without calling base.Start means any base-class Start logic does not run for this
    /// skill.
    /// </summary>
    public override void Start() {
    }

    public override void Update() {
    }
}

public class CMonsterSkillKnuckbackImmune : CMonsterSkill
{
    public CMonsterSkillKnuckbackImmune()
    {
    }

    public override void Start() {
    }

    public override void Update() {
    }
}

public class CMonsterSkillOptionImmune : CMonsterSkill
{
    public CMonsterSkillOptionImmune()
    {
    }

    public override void Start() {
    }

    public override void Update() {
    }
}

public class CMonsterSkillStunOptionImmune: CMonsterSkill
{
    public CMonsterSkillStunOptionImmune()
    {
    }

    public override void Start() {
    }

    public override void Update() {
    }
}
