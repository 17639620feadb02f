/// <summary>Guild relic popup; its cells name it as the target of their buttons.</summary>
public class CChildGuildRelicUI : CChildUI
{
	public override bool Escape()
	{
		return false;
	}
}
