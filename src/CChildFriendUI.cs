using UnityEngine;
using ChatServer;

/// <summary>
/// Friends popup: the friend list with invites received and sent, remove mode, one-to-one
/// messages and recommended players. Every action goes through the chat server.
/// </summary>
public class CChildFriendUI : CChildUI
{
	const string strIndex = "_friend";
	bool m_bRemoveMode = false;

	public void Start()
	{
		if (m_CUI.GetUI("popup_friend_Panel(Clone)" + strIndex) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_friend_Panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.friend);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_friend_remove_mode", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_friend_remove_mode", strIndex), "EH_btn_remove_mode");
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_friend_recommend", strIndex), this);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_friend_recommend", strIndex), "EH_btn_friend_recommend");
		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	public bool GetRemoveMode()
	{
		return m_bRemoveMode;
	}

	CChatClient GetChatClient()
	{
		return (CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
	}

	/// <summary>
	/// The friends with the invites received and sent (CReuseCellUIFriendElement: accept, refuse, remove,
	/// message), and the recommended players (CReuseCellUIFriendRecommendElement), one cell each.
	/// </summary>
	public void ResetDisplay()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		m_CUI.EditUILabelText(m_CUI.SbString("txt_friend_count", strIndex), m_CUI.SbString(pUserInfo.GetFriendTypeCount(cFriend.e_Type.friend)));
		FillGrid("friend_grid", "friend_element", pUserInfo.lstFriend);
		FillGrid("friend_recommend_grid", "friend_recommend_element", pUserInfo.lstRecommend);
	}

	void FillGrid(string strGrid, string strElement, System.Collections.Generic.List<cFriend> lstFriend)
	{
		strGrid = m_CUI.SbString(strGrid, strIndex);
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strGrid);
		m_CUI.UIReuseGridClearItem(strGrid, false);
		for (int i = 0; i < lstFriend.Count; i++)
		{
			m_CUI.UIReuseGridAddItem(strGrid, new CReuseCellData(i, lstFriend[i]), false);
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString(strElement, "(Clone)", i)) == null)
			{
				UIReuseScrollViewCell pCell = m_CUI.UIReuseGridGetScrollViewCell(strGrid, i);
				m_CUI.AddDynamicUI(pCell, strGrid, i.ToString());
				pCell.SetIndex(i.ToString());
			}
		}
		m_CUI.UIReuseGridUpdateAllCellData(strGrid);
	}

	void EH_btn_remove_mode(object data)
	{
		m_bRemoveMode = !m_bRemoveMode;
		ResetDisplay();
	}

	cFriend GetFriendData(object data)
	{
		return m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) as cFriend;
	}

	/// <summary>Accepts an invite received.</summary>
	void EH_btn_friend_invite_ok(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend != null)
			GetChatClient().SendC_CS_FRIEND_INVITE_OK(pFriend);
	}

	/// <summary>Refuses an invite received, or takes back one sent.</summary>
	void EH_btn_friend_invite_cancel(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend != null)
			GetChatClient().SendC_CS_FRIEND_INVITE_CANCEL(pFriend);
	}

	void EH_btn_friend_remove_ok(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend != null)
			GetChatClient().SendC_CS_FRIEND_REMOVE(pFriend);
	}

	/// <summary>Opens the one-to-one chat with the friend; its unread count is cleared.</summary>
	void EH_btn_friend_message(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend == null)
			return;
		pFriend.iNewChat = 0;
		m_CUI.EH_btn_GoFriendChat(pFriend);
	}

	/// <summary>New recommended players from the web server; the chat server then gives their online state.</summary>
	void EH_btn_friend_recommend(object data)
	{
		CSingletonMono<ChatManager>.newInstance.RequestFriendRecommend();
	}

	/// <summary>Sends a friend invite to a recommended player; it shows as sent until answered.</summary>
	void EH_btn_friend_recommend_search_ok(object data)
	{
		cFriend pFriend = GetFriendData(data);
		if (pFriend == null)
			return;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		GetChatClient().SendC_CS_FRIEND_INVITE(pFriend);
		pUserInfo.RemoveRecommend(pFriend.lUserSeq);
		pFriend.eType = cFriend.e_Type.invite;
		pUserInfo.AddFriend(pFriend);
		ResetDisplay();
	}
}
