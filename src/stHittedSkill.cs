// 몬스터가 맞았을 때 확률로 쓰는 스킬 (a value: the skill set holds three in an array and fills them in place)
public struct stHittedSkill
{
    public enum e_Type
    {
        normal_att,
        skill_att,
        weak_att,
    }

    public float fAttackPercent;
    public int iAttackCount;
    public int iAttackUseSkill;
}
