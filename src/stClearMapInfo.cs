/*
 * Holds one map's clear record. Each numeric value is kept in memory shifted by a constant offset
 * and exposed through a property that removes the offset.
 */
using UnityEngine;

[System.Serializable]
public class stClearMapInfo
{
    /// <summary>
    /// Each backing field starts at the offset itself, so its property reads 0 until it is set.
    /// </summary>
    int m_iMapIndex = CDefine.ANTI_CHEAT_I;
    int m_iClearCount = CDefine.ANTI_CHEAT_I;
    int m_iDayTryCount = CDefine.ANTI_CHEAT_I;
    int m_iDayResetCount = CDefine.ANTI_CHEAT_I;
    int m_iDayRewardPartCount = CDefine.ANTI_CHEAT_I;
    int m_iScore = CDefine.ANTI_CHEAT_I;
    int m_iMaxRound = CDefine.ANTI_CHEAT_I;
    long m_lClearTime = CDefine.ANTI_CHEAT_L;


    /// <summary>
    /// These public fields are stored as they are, without the offset.
    /// </summary>
    public bool bMapClear;
    public bool bSoloPlay;
    public CUserInfo.e_MapResult eMapResult;
    public System.DateTime dateTime;

    /// <summary>
    /// Setters add CDefine.ANTI_CHEAT_I and getters subtract it. For example, setting iScore to 5
    /// stores ANTI_CHEAT_I + 5, and reading it returns 5. In the default unchecked context the sum
    /// may wrap, but the subtraction undoes the wrap, so any int comes back unchanged.
    /// </summary>
    public int iMapIndex
    {
        get
        {
            return m_iMapIndex - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iMapIndex = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iClearCount
    {
        get
        {
            return m_iClearCount - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iClearCount = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iDayTryCount
    {
        get
        {
            return m_iDayTryCount - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iDayTryCount = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iDayResetCount
    {
        get
        {
            return m_iDayResetCount - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iDayResetCount = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iDayRewardPartCount
    {
        get
        {
            return m_iDayRewardPartCount - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iDayRewardPartCount = CDefine.ANTI_CHEAT_I + value;
        }
    }

    public int iScore
    {
        get
        {
            return m_iScore - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iScore = CDefine.ANTI_CHEAT_I + value;
        }
    }

    public int iMaxRound
    {
        get
        {
            return m_iMaxRound - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iMaxRound = CDefine.ANTI_CHEAT_I + value;
        }
    }

    /// <summary>
    /// Works like the int properties, but with the long offset CDefine.ANTI_CHEAT_L.
    /// </summary>
    public long lClearTime
    {
        get
        {
            return m_lClearTime - CDefine.ANTI_CHEAT_L;
        }
        set
        {
            m_lClearTime = CDefine.ANTI_CHEAT_L + value;
        }
    }
}
