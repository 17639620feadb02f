/// <summary>
/// The event a tutorial row's eEvent sets off; none means no event.
/// </summary>
public enum eTutorialEvent
{
    none,
    talk,
    explain_move,
    explain_attack,
    explain_skill,
    explain_evade,
}
