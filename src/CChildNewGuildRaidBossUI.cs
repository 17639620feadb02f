/// <summary>New guild raid boss list; its cells name it as the target of their buttons.</summary>
public class CChildNewGuildRaidBossUI : CChildUI
{
	public override bool Escape()
	{
		return false;
	}
}
