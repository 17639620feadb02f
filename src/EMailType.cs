/// <summary>Mail kinds sent with event rewards (the byte goes to the mail request).</summary>
public class EMailType
{
	public const byte daily = 1;
	public const byte newbie = 2;
}
