/// <summary>One item of a drop set: the item, its chance in percent and its count range.</summary>
public class stDropSetItem
{
	public int iDropItem;
	public int iDropPercent;
	public int iDropMin;
	public int iDropMax;
}
