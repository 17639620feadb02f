/// <summary>Table row of a newbie event reward.</summary>
public class stNewbieEvent
{
	public byte btIndex;
	public int btType;
	public int iItemIndex;
	public int iItemCount;
	public byte btDataType;
	public byte btDataCount;
}
