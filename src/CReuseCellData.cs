/// <summary>Cell data for the reuse grids: the item's place in the list and up to three values the cell shows.</summary>
public class CReuseCellData : IReuseCellData
{
	public int Index { get; set; }
	public bool bEnable = true;
	public bool bSelect = false;
	public object data;
	public object data2;
	public object data3;

	public CReuseCellData(int iIndex, object _data, object _data2 = null, object _data3 = null)
	{
		Index = iIndex;
		data = _data;
		data2 = _data2;
		data3 = _data3;
	}
}
