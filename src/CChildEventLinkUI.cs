
/// <summary>Event link panel.</summary>
public class CChildEventLinkUI : CChildUI
{
}
