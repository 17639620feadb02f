/// <summary>
/// Base of the game's plain (non-engine) components such as the file control.
/// </summary>
public class CComponent
{
}
