/// <summary>Character slot numbers: PART_1 is the first (main) slot of a character.</summary>
public static class INDEX
{
	public const byte PART_1 = 0;
}
