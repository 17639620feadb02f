/*
 * Shows a chat conversation with one friend and sends new lines through the chat client. SetData
 * supplies the friend, and ResetDisplay draws nothing while that is null. Start creates the popup
 * only once, found by its suffixed name, wires the close and send buttons and then draws. Sending
 * appends the player's own line to the friend's history and redraws, which also marks the chat as
 * read.
 */
using UnityEngine;

/// <summary>Chat with one friend: the lines kept with the friend, and a message typed in, sent through the chat server.</summary>
public class CChildFriendChatUI : CChildUI
{
	const string strIndex = "_friendchat";
	private cFriend m_pFriend = null;

	public void SetData(cFriend pFriend)
	{
		m_pFriend = pFriend;
	}

	public void Start()
	{
		if (m_CUI.GetUI("popup_friend_chat_Panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_friend_chat_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.friendChat);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_friend_chat_send", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_friend_chat_send", strIndex), "EH_btn_send");
		ResetDisplay();
	}

	/// <summary>The friend's name and the lines, the newest last; all read now.</summary>
	public void ResetDisplay()
	{
		if (m_pFriend == null)
			return;
		// Opening or redrawing the chat counts its lines as read by zeroing the friend's unread
		// count.
		m_pFriend.iNewChat = 0;
		m_CUI.EditUILabelText(m_CUI.SbString("txt_friend_chat_name", strIndex), m_pFriend.strNick);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_friend_chat", strIndex), string.Join("\n", m_pFriend.lstChat.ToArray()));
	}

	void EH_btn_send(object data)
	{
		Component go = m_CUI.GetUI(m_CUI.SbString("input_friend_chat", strIndex));
		UIInput pInput = go == null ? null : go.GetComponent<UIInput>();
		// Sends nothing without a friend, without the input field, or with an empty message.
		if (m_pFriend == null || pInput == null || string.IsNullOrEmpty(pInput.value))
			return;
		((ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT)).SendC_CS_CHAT_MESSAGE(m_pFriend, pInput.value);
		// The sent line is added to the local history right after the send call, in the form "name
		// : message".
		m_pFriend.AddChat(CSingleton<CClient>.Instance.pUser.pUserInfo.strName + " : " + pInput.value);
		pInput.value = string.Empty;
		ResetDisplay();
	}
}
