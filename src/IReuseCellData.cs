/// <summary>One item of a UIReuseGrid's list: a cell shows it and is refreshed from it.</summary>
public interface IReuseCellData
{
	int Index { get; set; }
}
