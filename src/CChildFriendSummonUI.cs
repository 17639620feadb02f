using UnityEngine;

/// <summary>Friend summon list: a friend's hunter joins the next fight, once a day per friend.</summary>
public class CChildFriendSummonUI : CChildUI
{
	public override bool Escape()
	{
		return false;
	}

	/// <summary>Summons the friend when not yet used today (GetFriendSummonUse returns 0).</summary>
	void EH_btn_friend_summon_ok(object data)
	{
		cFriend pFriend = m_CUI.GetUIData(((GameObject)data).name) as cFriend;
		if (pFriend == null)
			return;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		if (pUserInfo.GetFriendSummonUse(pFriend.lUserSeq, CSingletonMono<CWebManager>.newInstance.GetServerTime2()) != 0)
			return;
		if (pUserInfo.GetFriendSummonInfo(pFriend.lUserSeq) == null)
			return;
		pUserInfo.SetFriendSummonUse(pFriend.lUserSeq);
		CSingleton<CGlobalUI>.Instance.lHunterFriendUserSeq = pFriend.lUserSeq;
		CSingleton<CFileControl>.Instance.SaveFile(false);
		m_CUI.RemovePopupUI("popup_friend_summon_Panel(Clone)", true);
	}
}
