/// <summary>Arena league, from none up to SS; the byte value travels to the server.</summary>
public enum e_ArenaRank
{
	none,
	D,
	C,
	B,
	A,
	S,
	SS,
	max,
	arena_0 = none,
}
