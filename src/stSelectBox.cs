/// <summary>Table row of a select-box reward.</summary>
public class stSelectBox
{
	public byte btIndex;
	public int iItemIndex;
	public int iItemCount;
}
