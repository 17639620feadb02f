/// <summary>Where a system message shows (CSystemMessageControl updates types 0 to 8).</summary>
public enum E_SYS_MESSAGE
{
	topleft,
	topright,
	centerItem,
	centerItem_top,
	centerItem_bottom,
	dropitem,
	getItem,
	questitem,
	notification,
}
