/// <summary>Table row of a rock-paper-scissors reward.</summary>
public class stRockPaperScissors
{
	public byte btIndex;
	public int iItemIndex;
	public int iItemCount;
}
