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
    public bool bUserBlock;
    public bool bNewAccount;
    public bool bAdmin;

    public CUser()
    {
        pUserInfo = new CUserInfo();
    }

    /// <summary>
    /// Drops the user's game data, so the next load of the account starts from a fresh record.
    /// </summary>
    public void AdminReset()
    {
        if (pUserInfo != null)
            pUserInfo.OnDestroy();
        pUserInfo = new CUserInfo();
        bNewAccount = false;
        bUserBlock = false;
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
