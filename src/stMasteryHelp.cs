using ScottGarland;

/// <summary>One line of the mastery price list: a title line or a rank with its price and running total.</summary>
public class stMasteryHelp
{
	public int iIndex;
	public bool bTitle;
	public bool bSelect;
	public BigInteger biPrice = 0;
	public BigInteger biTotal = 0;
}
