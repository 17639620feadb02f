
/// <summary>Help panel.</summary>
public class CChildHelpUI : CChildUI
{
}
