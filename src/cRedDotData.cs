/// <summary>Red-dot (new mark) data; the cells name its element type only through a using alias.</summary>
public class cRedDotData
{
	public class HubElementType
	{
	}
}
