using UnityEngine;
using System.Collections.Generic;

/// <summary>Guild war member choice: the leaders pick the members of the selected war team.</summary>
public class CChildGuildWarMemberUI : CChildUI
{
	List<long> m_lstGuildWarUserSeq = new List<long>();

	public override bool Escape()
	{
		return false;
	}

	public bool GuildWarUserSeqExist(long lUserSeq)
	{
		return m_lstGuildWarUserSeq.Contains(lUserSeq);
	}

	/// <summary>Ticks or unticks a member (at most five) and sends the team to the chat server.</summary>
	void EH_btn_CheckOtherTeam(object data)
	{
		cFriend pFriend = m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) as cFriend;
		if (pFriend == null)
			return;
		if (!m_lstGuildWarUserSeq.Remove(pFriend.lUserSeq))
		{
			if (m_lstGuildWarUserSeq.Count >= 5)
				return;
			m_lstGuildWarUserSeq.Add(pFriend.lUserSeq);
		}
		long[] lstSeq = new long[5];
		for (int i = 0; i < m_lstGuildWarUserSeq.Count; i++)
			lstSeq[i] = m_lstGuildWarUserSeq[i];
		ChatServer.CChatClient pClient = (ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
		pClient.SendC_CS_GUILD_WAR_MEMBER(lstSeq[0], lstSeq[1], lstSeq[2], lstSeq[3], lstSeq[4], CSingleton<CGlobalUI>.Instance.btSelectGuildTeamSlot);
	}
}
