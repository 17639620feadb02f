/// <summary>Table row of an emblem (collection reward): what it counts, and the stat options it gives.</summary>
public class cEmblem
{
	public int iIndex;
	public int iOrder;
	public e_Type eType;
	public e_SubType eSubType;
	public long lCount;
	public int iSubCount;
	public int iCodeName;
	public int iCodeCaption;
	public string strIcon;
	public CItem.e_OptionType eOptionType;
	public CItem.e_OptionType eOptionType2;
	public CItem.e_OptionType eOptionType3;
	public float fValue;
	public int iCodeStats;

	public enum e_Type
	{
		none = 0,
		character,
		stage,
		dungeon_grade,
		mastery,
		tears,
		relric,
		day,
		conqueror,
		_return,
	}

	public enum e_SubType
	{
		none = 0,
	}
}
