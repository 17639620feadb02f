/// <summary>Table row of a comeback growth event reward.</summary>
public class stComebackGrowupEvent
{
	public byte btIndex;
	public int btType;
	public int iItemIndex;
	public int iItemCount;
	public byte btDataType;
	public int btDataCount;
}
