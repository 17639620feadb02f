/// <summary>Table row of a comeback event reward.</summary>
public class stComebackEvent
{
	public byte btDaily;
	public int btType;
	public int iItemIndex;
	public int iItemCount;
}
