/// <summary>
/// Holds a shared integer constant, ten thousand, under one name.
/// </summary>
public static class MAX_VALUE
{
    public const int TEN_THOUSAND = 10000;
}
