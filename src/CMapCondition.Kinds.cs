/*
 * Defines the map's clear and fail conditions. Each subclass tags m_eCondition with its kind in
 * the constructor and overrides Condition(pGameMain), which answers by reading live counters from
 * the map manager or unit manager fetched through pGameMain.Manager. The counters for kills,
 * removals, gathers, kill points and completed actions live in the map manager, and the classes
 * only compare them against thresholds fixed at construction. The time deadline and the infinity
 * round counts are the only state these classes change after construction. Several classes also
 * expose the count they test alongside its threshold.
 */
using System.Collections.Generic;
using UnityEngine;
//===================================================================================
public class CMapConSurvival : CMapCondition
{
    /// <summary>
    /// Monster index strings. Each is resolved through GetMonsterSetIndex before its kill count is
    /// read, and a null list counts as zero kills.
    /// </summary>
    List<string>  m_lstMonsterIndex;
    /// <summary>
    /// Kill limit: the condition holds while total kills stay at or below this value.
    /// </summary>
    int         m_iCount;
    //===================================================================================
    public  CMapConSurvival(  List<string> lstMonsterIndex, int iCount ) 
    {
        m_eCondition        = CMapCondition.e_Condition.survival;
        m_lstMonsterIndex   = lstMonsterIndex;
        m_iCount            = iCount;
    } 
    //=================================================================================== 
    public  override    bool    Condition( CGameMain pGameMain )
    {
        // The bound is inclusive. With m_iCount 3, totals 0 to 3 return true and 4 returns false,
        // so this holds until the limit is exceeded.
        return  KillCount( pGameMain ) <= m_iCount;   
    }
    //===================================================================================
    public  int                   KillCount( CGameMain pGameMain )
    {
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));
        int iKillCount = 0;
        // A null list sums to zero kills, which makes Condition true for any non-negative limit.
        if(null != m_lstMonsterIndex)
        {
            for( int i = 0; i < m_lstMonsterIndex.Count; ++i )
            {
                // Each entry is mapped to a monster card index and that card's kills are added.
                // Two entries resolving to the same card add its kills twice.
                int iMonsterCard = pMapManager.GetMonsterSetIndex(m_lstMonsterIndex[i], 0);
                iKillCount += pMapManager.GetKillCount(iMonsterCard);
            }
        }
        return  iKillCount;
    }
    //===================================================================================
    public  int iCount { get { return m_iCount; } }
}
//===================================================================================
public class        CMapConTime : CMapCondition
{
    /// <summary>
    /// Time limit compared against game time. It starts as the constructor value, and AddGameTime
    /// shifts it by the current game time.
    /// </summary>
    float  m_fTime;
    //===================================================================================
    public  CMapConTime(  float fTime) 
    {
        m_eCondition        = CMapCondition.e_Condition.time;
        m_fTime             = fTime;        
    } 
    //=================================================================================== 
    public  override    bool    Condition( CGameMain pGameMain )
    {
        // 시간 초과
        CSingleton<CClient>.Instance.pGameMode.bTimeOver = m_fTime < pGameMain.GameTime();
        // The comparison is strict, so at game time exactly equal to m_fTime the limit is not yet
        // over. The flag above is rewritten on every evaluation and goes back to false if the
        // deadline later moves past the clock.
        return m_fTime < pGameMain.GameTime();
    }
    //===================================================================================
    public  void                AddGameTime( CGameMain pGameMain )
    {
        // Adds the current game time on each call: 60 added at game time 15 gives 75. A second
        // call would add the clock again.
        m_fTime += pGameMain.GameTime();
    }
    //===================================================================================
    public  float   fTime { get { return m_fTime; } }
}
//=================================================================================== 
public class        CMapConPlace : CMapCondition
{
    /// <summary>
    /// Each entry is either the literal "player" or an integer card index. Any other text makes
    /// int.Parse throw inside Condition.
    /// </summary>
    List<string>   m_lstMonsterIndex;
    /// <summary>
    /// Name of a map regen point whose position and fRange define the test area.
    /// </summary>
    string          m_strRegenPoint;
    /// <summary>
    /// True waits for a listed unit to enter the area. False waits until none of them is inside.
    /// </summary>
    bool            m_bExist;
    //===================================================================================
    public  CMapConPlace( List<string> lstMonsterIndex, string strRegenPoint, bool bExist)
    {
        m_eCondition        = CMapCondition.e_Condition.place;
        m_lstMonsterIndex   = lstMonsterIndex;
        m_strRegenPoint     = strRegenPoint;
        m_bExist            = bExist;
    }
    //===================================================================================
    public  override    bool    Condition( CGameMain pGameMain )
    {
        CUnitManager    pUnitManager = (CUnitManager)(pGameMain.Manager( CManager.EManagerID.MI_UNIT_MANAGER ));
        // A fresh list is built on each call, and GetCardUnit appends into it through ref.
        List<CUnit>    pCurUnitList = new List<CUnit>();
        // A null list, no matching units, or an unknown regen point all return false in both
        // modes.
        if(null == m_lstMonsterIndex)
        {
            return false;
        }
        for( int i = 0; i < m_lstMonsterIndex.Count; ++i )
        {
            // "player" adds the user's unit. Any other entry is parsed as a card index, and
            // GetCardUnit appends that card's units.
            if(m_lstMonsterIndex[i] == "player")
            {
                pCurUnitList.Add(pUnitManager.GetUserUnit());
            }
            else
            {
                pUnitManager.GetCardUnit(int.Parse(m_lstMonsterIndex[i]), ref pCurUnitList, false);
            }
        }
        if(pCurUnitList.Count == 0)
        {
            return false;
        }
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));
        stMapRegen  stRegen = pMapManager.GetMapRegen(m_strRegenPoint, null);
        // GetMapRegen reports a missing point with a null or empty strIndex.
        if(stRegen.strIndex == null || stRegen.strIndex == string.Empty)
        {
            return false;
        }
        CUnit       pMonster = null;
        bool        bNotExitUnit = false;

        for( int i = 0; i < pCurUnitList.Count; ++i )
        {
            pMonster = pCurUnitList[i];
            // Null units and units without pMove are skipped. They never satisfy exist mode and
            // never block absent mode.
            if(null == pMonster)
            {
                continue;
            }
            if(null == pMonster.pMove)
            {
                continue;
            }
            if(true == m_bExist)
            {				
                // Square test on x and z only, with inclusive bounds, ignoring height. With the
                // point at x 10, z 5 and fRange 2, a unit at x 12, z 4 is inside.
                if( (pMonster.pMove.vPosition.x >= stRegen.v3Position.x-stRegen.fRange && pMonster.pMove.vPosition.x <= stRegen.v3Position.x+stRegen.fRange) &&
                     (pMonster.pMove.vPosition.z >= stRegen.v3Position.z-stRegen.fRange && pMonster.pMove.vPosition.z <= stRegen.v3Position.z+stRegen.fRange) )
                {
                    // Exist mode succeeds on the first unit found inside.
                    return  true;
                }
            }
            else
            {
                if( (pMonster.pMove.vPosition.x >= stRegen.v3Position.x-stRegen.fRange && pMonster.pMove.vPosition.x <= stRegen.v3Position.x+stRegen.fRange) &&
                     (pMonster.pMove.vPosition.z >= stRegen.v3Position.z-stRegen.fRange && pMonster.pMove.vPosition.z <= stRegen.v3Position.z+stRegen.fRange) )
                {
                    // Absent mode keeps scanning but remembers that some unit is still inside.
                    bNotExitUnit = true;
                }
            }		
        }
        // Reaching here in exist mode means no unit was inside. In absent mode, success requires
        // that no unit was found inside.
        if(true == m_bExist)
        {
            return  false;
        }
        else
        {
            if(false == bNotExitUnit)
            {
                return true;
            }
            return  false;
        }
    }
    //===================================================================================
    public  Vector3     GetNextPlace( CGameMain pGameMain )
    {
        // Only exist mode whose first entry is "player" yields a destination. Vector3.zero is
        // returned for every other case, including an unknown regen point.
        if(false == m_bExist)
        {
            return Vector3.zero;
        }

        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));

        if(null != m_lstMonsterIndex && m_lstMonsterIndex.Count > 0 && m_lstMonsterIndex[0] == "player")
        {
            stMapRegen  stRegen = pMapManager.GetMapRegen(m_strRegenPoint, null);
            if(stRegen.strIndex == null || stRegen.strIndex == string.Empty)
            {
                return Vector3.zero;
            }
            return stRegen.v3Position;
        }
        return Vector3.zero;
    }
}
//===================================================================================
public class        CMapConGatherItem : CMapCondition
{
    /// <summary>
    /// Item index looked up through the map manager's gather counter.
    /// </summary>
    int     m_iItemIndex;
    /// <summary>
    /// Required amount, met once the gathered count reaches it.
    /// </summary>
    int     m_iCount;
    //===================================================================================
    public  CMapConGatherItem( int iItemIndex, int iCount ) 
    {
        m_eCondition        = CMapCondition.e_Condition.gatherItem;
        m_iItemIndex        = iItemIndex;
        m_iCount            = iCount;       
    } 
    //=================================================================================== 
    public  override    bool    Condition( CGameMain pGameMain )
    {
        // The bound is inclusive: with m_iCount 5 the condition turns true at the fifth item. A
        // threshold of 0 is met whenever the gather count is non-negative.
        return  m_iCount <= GatherCount( pGameMain );   
    }
    //===================================================================================
    public  int                   GatherCount( CGameMain pGameMain )
    {
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));
        int iGatherCount = 0;
        iGatherCount += pMapManager.GetGatherCount( m_iItemIndex );
        return  iGatherCount;
    }
    //===================================================================================
    public  int iCount { get { return m_iCount; } }

}
//=================================================================================== 
public class        CMapConActionComplete : CMapCondition
{
    /// <summary>
    /// Action id whose completion flag the map manager keeps. This class only forwards the query.
    /// </summary>
    int     m_iActionIndex;

    //===================================================================================
    public  CMapConActionComplete(int iActionIndex) 
    {
        m_eCondition        = CMapCondition.e_Condition.actionComplete;
        m_iActionIndex      = iActionIndex;
    } 
    //=================================================================================== 
    public  override    bool    Condition( CGameMain pGameMain )
    {
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));
        return pMapManager.GetActionComplete(m_iActionIndex);   
    }
}
//=================================================================================== 
public class        CMapConRemove : CMapCondition
{
    /// <summary>
    /// Resolved to card indexes the same way as the survival kill list, but summed through
    /// GetRemoveCount.
    /// </summary>
    List<string> m_lstMonsterIndex;
    /// <summary>
    /// Removals required. Unlike CMapConSurvival, this is a lower bound.
    /// </summary>
    int                  m_iCount;
    //===================================================================================
    public  CMapConRemove( List<string> lstMonsterIndex, int iCount) 
    {
        m_eCondition        = CMapCondition.e_Condition.remove;
        m_lstMonsterIndex   = lstMonsterIndex;
        m_iCount            = iCount;
    } 
    //=================================================================================== 
    public  override    bool    Condition( CGameMain pGameMain )
    {
        // Example: m_iCount 4 with removal counts 1 and 3 for two entries sums to 4 and returns
        // true.
        return  m_iCount <= RemoveCount( pGameMain );   
    }
    //===================================================================================
    public  int                   RemoveCount( CGameMain pGameMain )
    {
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));
        int iRemoveCount = 0;
        if(null != m_lstMonsterIndex)
        {
            for( int i = 0; i < m_lstMonsterIndex.Count; ++i )
            {
                int iMonsterCard = pMapManager.GetMonsterSetIndex(m_lstMonsterIndex[i], 0);
                iRemoveCount += pMapManager.GetRemoveCount(iMonsterCard);
            }
        }
        return  iRemoveCount;
    }
    //===================================================================================
    public  List<string>  lstMonsterIndex { get { return m_lstMonsterIndex; } }
    public  int iCount { get { return m_iCount; } }
}
//===================================================================================
public class       CMapConPoint : CMapCondition
{
    /// <summary>
    /// Kill points required, compared against GetKillPoint(0).
    /// </summary>
    int     m_iPoint;
    //===================================================================================
    public  CMapConPoint( int iPoint ) 
    {
        m_eCondition        = CMapCondition.e_Condition.point;
        m_iPoint            = iPoint;       
    } 
    //=================================================================================== 
    public  override    bool    Condition( CGameMain pGameMain )
    {
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));
        // KillPoint below runs the same query, so the value it reports is the one compared here.
        return  m_iPoint <= pMapManager.GetKillPoint(0);   
    }
    //===================================================================================
    public  int KillPoint( CGameMain pGameMain )
    {
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));
        return pMapManager.GetKillPoint(0);
    }
    //===================================================================================
    public  int iPoint { get { return m_iPoint; } }
}
//===================================================================================
public class        CMapConInfinityDestroy : CMapCondition
{
    /// <summary>
    /// Round counts written by the map manager through ref in Condition. Both stay 0 until
    /// Condition has run once, and the getters return the values from the latest call.
    /// </summary>
    int iNowInfinityMonsterCount;
    int iMaxInfinityMonsterCount;
    List<int>       m_lstMonsterIndex;
    int             m_iCount;
    //===================================================================================
    public  CMapConInfinityDestroy() 
    {
        m_eCondition        = CMapCondition.e_Condition.infinity;
    }

    //===================================================================================
    public int GetNowInfinityMonsterCount()
    {
        return iNowInfinityMonsterCount;
    }

    //===================================================================================
    public int GetMaxInfinityMonsterCount()
    {
        return iMaxInfinityMonsterCount;
    }    

    //===================================================================================
    public  override    bool    Condition( CGameMain pGameMain )
    {
        CMapManager pMapManager = (CMapManager)(pGameMain.Manager( CManager.EManagerID.MI_MAP_MANAGER ));

        // The ref arguments let PossibleInfinityNextRound update both counters in the same call
        // that produces the result.
        return pMapManager.PossibleInfinityNextRound(ref iNowInfinityMonsterCount, ref iMaxInfinityMonsterCount);   
    }
    //===================================================================================
    public  List<int>  lstMonsterIndex { get { return m_lstMonsterIndex; } }
    public  int iCount { get { return m_iCount; } }
}
