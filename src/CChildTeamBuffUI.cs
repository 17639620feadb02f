
/// <summary>Team buff panel.</summary>
public class CChildTeamBuffUI : CChildUI
{
}
