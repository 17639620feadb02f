
/// <summary>Guild artifact help panel.</summary>
public class CChildGuildRelicHelpUI : CChildUI
{
}
