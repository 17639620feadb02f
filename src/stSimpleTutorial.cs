/// <summary>Table row of a simple (hint) tutorial; a value, so a missing row reads as iIndex 0 (CTutorialControl.GetSimpleTutorial).</summary>
public struct stSimpleTutorial
{
	public int iIndex;
	public int iCondition;
	public int iAction;
	public string strUI;
	public float fTime;
	public string strProcessButton;

	public enum e_Type
	{
		none = 0,
		ui_exp_tutorial_0,
		ui_exp_character,
		ui_exp_equip,
		ui_exp_fomation,
		ui_exp_city,
		ui_exp_dungeon,
		ui_exp_arena,
		ui_exp_quest,
		ui_exp_lvup,
		ui_exp_angry,
		ui_exp_gamespeed_time,
		ui_exp_get_center_message_die,
		ui_exp_get_center_message_alldie,
		ui_exp_get_center_message_offline,
		Btt_equip_gacha_set,
		Btt_euip_upgrade_set,
		Btt_skill_upgrade_set,
		image_skill_touch_back,
	}
}
