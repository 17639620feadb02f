
/// <summary>Chat with one friend.</summary>
public class CChildFriendChatUI : CChildUI
{
	private cFriend m_pFriend = null;

	public void SetData(cFriend pFriend)
	{
		m_pFriend = pFriend;
	}

	public void Start()
	{
	}
}
