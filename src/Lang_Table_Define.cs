/// <summary>
/// Names for language-table text codes that CChildEquipBoxUI uses by name. The codes of the shipped
/// language table are not in this repository, so the values below are placeholders to be set from it.
/// </summary>
public class Lang_Table_Define
{
	public enum e_Btt { Btt_item_1 }
	public enum e_CommonText { Common_text_Def_Medal }
	public enum e_ErrorCode { ERROR_10b_Buy_Fail }
	public enum e_Etc { etc_high_mileage_weapon_box }
	public enum e_Popup { Pop_equipbox_sub_item, Pop_equipbox_sub_glove }
}
