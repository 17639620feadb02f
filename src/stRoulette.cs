/// <summary>Table row of a roulette reward.</summary>
public class stRoulette
{
	public byte btIndex;
	public int iItemIndex;
	public int iItemCount;
}
