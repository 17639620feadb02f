/// <summary>Table row of a daily login reward.</summary>
public class stDailyLogin
{
	public byte btGroup;
	public byte btDaily;
	public int iItemIndex;
	public int iItemCount;
}
