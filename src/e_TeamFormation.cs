// 팀 진영: general 은 미선택, 선택 가능한 진영은 1..3
public enum e_TeamFormation
{
    general,
    basic,
    battle,
    defense,
}
