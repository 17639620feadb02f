/// <summary>
/// Base of the game's plain (non-engine) components such as the file control; holds the names
/// they share.
/// </summary>
public class CComponent
{
	/// <summary>
	/// Live-item kinds by name. Kinds from FIRST_TIME_USING on (the guild's buffs, which the
	/// guild info hands out afresh) are not written to the save.
	/// </summary>
	protected static class eLiveType
	{
		public const stLiveItem.e_LiveType FIRST_TIME_USING = stLiveItem.e_LiveType.guild_skill_normal;
	}
}
