/// <summary>Table row of a normal event reward.</summary>
public class stNormalEvent
{
	public byte btDaily;
	public int btType;
	public int iItemIndex;
	public int iItemCount;
}
