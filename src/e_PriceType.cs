/// <summary>What a shop item is paid with.</summary>
public enum e_PriceType
{
	cash,
	gold,
	honer,
	winner,
	challenge,
}
