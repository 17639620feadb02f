using UnityEngine;

/// <summary>
/// 유저 (the player, a friend or an enemy): its seq, id and user info.
/// </summary>
public class CUser
{
    public enum e_FriendType
    {
        none = 0,
        list,
        play,
        illusion,
        division,
    }

    public long lUserSeq;
    public string strID;
    public e_FriendType eFriendType;
    public CUserInfo pUserInfo;

    public CUser()
    {
        pUserInfo = new CUserInfo();
    }

    public void OnDestroy()
    {
        if (pUserInfo != null)
        {
            pUserInfo.OnDestroy();
            pUserInfo = null;
        }
    }
}
