
/// <summary>New guild raid panel.</summary>
public class CChildNewGuildRaidUI : CChildUI
{
}
