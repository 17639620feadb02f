/*
 * Keeps a list of CTrigger objects and drives each one by time on every update. Once a trigger's
 * fStartTime has passed, it gets Start once and then Update each frame. Once its fEndTime has
 * passed, it is removed and given OnDestroy. CreateTrigger stamps each new trigger with the
 * manager list and a running serial, which RemoveTriggerIndex and RemoveTriggerAllNotMe use to
 * single out one trigger. Otherwise triggers are found by exact runtime type, combined with iIndex
 * or sVisualIndex, for queries, removal, time shifts and position updates on paused CTriggerMove
 * triggers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 트리거 매니저
/// 각 Trigger들을 Update 시켜준다
/// </summary>
public class CTriggerManager : CManager
{
    /// <summary>
    /// Kept in creation order, because CreateTrigger appends. Lookups that stop at the first match
    /// therefore act on the oldest matching trigger.
    /// </summary>
    private List< CTrigger > m_lstTrigger;              // 트리거 리스트
    /// <summary>
    /// Running serial for iTriggerIndex. It starts at 0 and is incremented before use, so the first
    /// trigger gets 1. It is never reset, not even by ClearTrigger.
    /// </summary>
    private int m_iTriggerCount;                        // 생성한 트리거 개수

	public CTriggerManager( EManagerID eManagerID, 
                            float fUpdateTime ) 
 		:base(eManagerID, fUpdateTime)
	{
        m_lstTrigger = new List< CTrigger >();
	}

	public	override void	OnDestroy()
	{
        ClearTrigger();
        
        // The list is null from here on, so no other member may be called on this manager after
        // OnDestroy.
        m_lstTrigger = null;
	}

    /* Public Function=================================================================*/
    // 트리거 리스트 클리어
    public void ClearTrigger()
    {
        // Unlike the Remove methods, this drops triggers without calling their OnDestroy.
        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            m_lstTrigger[i] = null;
        }

        m_lstTrigger.Clear();
    }

	public	override void	Init()
	{
	}

    public override IEnumerator LoadFromFile() 
    {
        yield return null;

        CGameMain pGameMain = (CGameMain)Manager( EManagerID.MI_GAME_MAIN );
        pGameMain.AddManagerLoadComplete();
    }

    /// <summary>
    /// A trigger starts on the first frame Time.time is strictly past fStartTime and is updated
    /// that same frame. It is removed after its update on the first frame Time.time is strictly
    /// past fEndTime. For example, with start 1.0 and end 3.0, Start and Update run on the first
    /// frame after 1.0, and the first frame after 3.0 gives one last Update and then removes it.
    /// </summary>
    public override void Update()
    {
        CTrigger pTrigger = null;

        int i = 0;
        // A while loop is used because a finished trigger is removed in place, and the next one
        // shifts into index i, so i advances only when nothing was removed.
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];

            // 시작 시간이 지난 트리거
            if( pTrigger.fStartTime < Time.time )
            {
                // 트리거 시작
                if( pTrigger.bStart == false )
                {
                    // bStart makes Start run once per trigger. DelayTriggerBeforeStartDelay also
                    // reads it to pick only triggers that have not begun.
                    pTrigger.Start();
                    pTrigger.bStart = true;
                }

                // 시작한 트리거 업데이트
                pTrigger.Update();

                // 트리거 종료후
                if( pTrigger.fEndTime < Time.time )
                {
                    m_lstTrigger.Remove( pTrigger );
                    pTrigger.OnDestroy();
                    pTrigger = null;
                }
                else
                {
                    ++i;
                }
            }
            else
            {
                ++i;
            }
        }
    }

    /// <summary>
    /// The trigger is not started here. Update starts it once Time.time passes its fStartTime, so
    /// the caller sets the time window before or after adding it.
    /// </summary>
    public void CreateTrigger( CTrigger pTrigger )
    {
        ++m_iTriggerCount;

        pTrigger.lstManager = lstManager;
        pTrigger.iTriggerIndex = m_iTriggerCount;
        m_lstTrigger.Add( pTrigger );
    }

    // 인덱스와 타입으로 트리거 가져오기
    public CTrigger GetTrigger( int iIndex, Type type )
    {
        // Uses an exact GetType match, so an instance of a subclass of type is not found. Returns
        // the oldest match, or null if there is none.
        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == type && m_lstTrigger[i].iIndex == iIndex )
                return m_lstTrigger[i];
        }

        return null;
    }

    // Type을 가진 Trigger가 있니?
    public bool IsExistTrigger( Type type )
    {
        bool bResult = false;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == type )
            {
                bResult = true;
                break;
            }
        }

        return bResult;
    }

    public bool IsExistTrigger( int iIndex, Type type )
    {
        bool bResult = false;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == type && m_lstTrigger[i].iIndex == iIndex )
            {
                bResult = true;
                break;
            }
        }

        return bResult;
    }

    /// <summary>
    /// Matches sVisualIndex instead of iIndex. An int literal argument binds to the int overload,
    /// so a caller wanting this one must pass a short value.
    /// </summary>
    public bool IsExistTrigger( short sVisualIndex, Type type )
    {
        bool bResult = false;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == type && m_lstTrigger[i].sVisualIndex == sVisualIndex )
            {
                bResult = true;
                break;
            }
        }

        return bResult;
    }

    // 일시정지중인 이동이 있는지 확인
    public bool IsExistTriggerStopMove( int iIndex )
    {
        // True only if some CTriggerMove for iIndex reports IsStop. Every move trigger for that
        // index is checked in turn until one does.
        bool bResult = false;
        
        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == typeof( CTriggerMove ) && m_lstTrigger[i].iIndex == iIndex )
            {
                CTriggerMove pTrigger = (CTriggerMove)m_lstTrigger[i];
                if( pTrigger.IsStop() == true )
                {
                    bResult = true;
                    break;
                }
            }
        }

        return bResult;
    }

    public bool IsExistTriggerStopMove( short sVisualIndex )
    {
        bool bResult = false;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == typeof( CTriggerMove ) && m_lstTrigger[i].sVisualIndex == sVisualIndex )
            {
                CTriggerMove pTrigger = (CTriggerMove)m_lstTrigger[i];
                if( pTrigger.IsStop() == true )
                {
                    bResult = true;
                    break;
                }
            }
        }

        return bResult;
    }

    // 현재 가지고 있는 트리거의 종류별 개수
    public int GetTypeCount( Type type )
    {
        int iCount = 0;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == type )
                ++iCount;
        }

        return iCount;
    }

    /// <summary>
    /// Adjusts only the first paused CTriggerMove for iIndex. Move triggers for that index that are
    /// not stopped are left as they are.
    /// </summary>
    public void UpdateExistTriggerStopMove( int iIndex, Vector3 v3Position )
    {
        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == typeof( CTriggerMove ) && m_lstTrigger[i].iIndex == iIndex )
            {
                CTriggerMove pTrigger = (CTriggerMove)m_lstTrigger[i];
                if( pTrigger.IsStop() == true )
                {
                    // 위치 조정
                    pTrigger.UpdateStopPosition( v3Position );
                    break;
                }
            }
        }
    }

    // 트리거 끝나는 시간 다시 시작해주기
    public void ResetTimeTrigger( int iIndex, Type type )
    {
        // Keeps the trigger's duration and restarts its window from now. For example, start 2 and
        // end 5 reset at time 10 becomes start 10 and end 13. bStart is not cleared, so a started
        // trigger does not get Start again, and it skips Update until Time.time passes 10.
        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            if( m_lstTrigger[i].GetType() == type && m_lstTrigger[i].iIndex == iIndex )
            {
                float fTime = m_lstTrigger[i].fEndTime - m_lstTrigger[i].fStartTime;
                m_lstTrigger[i].fStartTime = Time.time;
                m_lstTrigger[i].fEndTime = Time.time + fTime;
                break;
            }
        }
    }

    // 어떤 애니메이션이 끝나면 에니메이션을 끝낸다.
    public void RunByCTriggerImmediateRotation( int iIndex, string strAnimation )
    {
        // Finishes each CTriggerImmediateRotation for iIndex whose strAnimation equals the given
        // name, whatever its start and end times. Each one is removed, given one last Update and
        // then OnDestroy. CDefine.strTemp is overwritten as a side effect.
        CTrigger pTrigger = null;

        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];

            if( pTrigger.GetType() == typeof(CTriggerImmediateRotation) )
            {
                if( ((CTriggerImmediateRotation)pTrigger).iIndex == iIndex )
                {
                    CDefine.strTemp = ((CTriggerImmediateRotation)pTrigger).strAnimation;

                    if( CDefine.strTemp == strAnimation )
                    {
                        // The trigger is removed before its final Update, and i is not advanced,
                        // because the next trigger has shifted into this slot.
                        m_lstTrigger.RemoveAt( i );
                        pTrigger.Update();
                        pTrigger.OnDestroy();
                        pTrigger = null;
                    }
                    else
                    {
                        ++i;
                    }
                }
                else
                {
                    ++i;
                }
            }
            else
            {
                ++i;
            }
        }
    }

    // Type별 다 삭제
    public void RemoveTrigger( Type type )
    {
        // Each RemoveTrigger overload removes every match, not just the first. It calls OnDestroy
        // on each trigger after taking it out of the list, whether or not the trigger has started.
        CTrigger pTrigger = null;

        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];

            if( pTrigger.GetType() == type )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }

    // iIndex만 지움
    public void RemoveTrigger( int iIndex )
    {
        CTrigger pTrigger = null;
        
        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];
            
            // Matches on iIndex alone, across every trigger type.
            if( pTrigger.iIndex == iIndex )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }

    // sVisualIndex만 지움
    public void RemoveTrigger( short sVisualIndex )
    {
        CTrigger pTrigger = null;
        
        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];
            
            // Matches on sVisualIndex alone, across every trigger type.
            if( pTrigger.sVisualIndex == sVisualIndex )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }

    // iIndex랑 타입 지우기
    public void RemoveTrigger( int iIndex, Type type )
    {
        CTrigger pTrigger = null;
        
        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];
            
            if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }

    public void RemoveTrigger( short sVisualIndex, Type type )
    {
        CTrigger pTrigger = null;
        
        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];
            
            if( pTrigger.GetType() == type && pTrigger.sVisualIndex == sVisualIndex )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }


    // iTriggerIndex만 지운다.
    public void RemoveTriggerIndex( int iTriggerIndex )
    {
        CTrigger pTrigger = null;

        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];
            
            // Each CreateTrigger call hands out a new serial, so this targets the trigger
            // registered under that number.
            if( pTrigger.iTriggerIndex == iTriggerIndex )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }

    // iTriggerIndex가 아닌 트리거 중 iIndex랑 Type이 같은 것 지우기
    public void RemoveTriggerAllNotMe( int iIndex, Type type, int iTriggerIndex )
    {
        CTrigger pTrigger = null;
        
        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];
            
            // Lets a trigger cancel the others of its own type on the same iIndex while keeping
            // itself, identified by its serial.
            if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex && pTrigger.iTriggerIndex != iTriggerIndex )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }

    public void RemoveTriggerAllNotMe( short sVisualIndex, Type type, int iTriggerIndex )
    {
        CTrigger pTrigger = null;
        
        int i = 0;
        while( i < m_lstTrigger.Count )
        {
            pTrigger = m_lstTrigger[i];
            
            if( pTrigger.GetType() == type && pTrigger.sVisualIndex == sVisualIndex && pTrigger.iTriggerIndex != iTriggerIndex )
            {
                m_lstTrigger.RemoveAt( i );
                pTrigger.OnDestroy();
                pTrigger = null;
            }
            else
            {
                ++i;
            }
        }
    }

    public void DelayTriggerBeforeStartDelay( int iIndex, Type type, float fDelayTime )
    {
        // Shifts only the first matching trigger that has not started yet. Start and end move by
        // the same amount, so its duration is kept. Null entries are skipped.
        CTrigger pTrigger = null;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            pTrigger = m_lstTrigger[i];

            if( null == pTrigger )
                continue;

            if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex && pTrigger.bStart == false )
            {
                pTrigger.fStartTime += fDelayTime;
                pTrigger.fEndTime += fDelayTime;
                break;
            }
        }
    }

    // iIndex 와 Type으로 트리거를 찾아서 시간 조정해준다.
    public void DelayTrigger( int iIndex, Type type, float fDelayTime )
    {
        // Shifts the oldest match, whether or not it has started. A started trigger is not
        // restarted, but it gets no Update until Time.time passes its new start. For example,
        // start 1 and end 4 delayed by 2 at time 2 becomes start 3 and end 6, with no updates
        // between 2 and 3.
        CTrigger pTrigger = null;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            pTrigger = m_lstTrigger[i];

            if( pTrigger.GetType() == type && pTrigger.iIndex == iIndex )
            {
                pTrigger.fStartTime += fDelayTime;
                pTrigger.fEndTime += fDelayTime;
                break;
            }
        }
    }

    // sVisualIndex 와 Type으로 트리거를 찾아서 시간 조정해준다.
    public void DelayTrigger( short sVisualIndex, Type type, float fDelayTime )
    {
        // Same shift as the iIndex overload, matching sVisualIndex instead.
        CTrigger pTrigger = null;
        
        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            pTrigger = m_lstTrigger[i];
            
            if( pTrigger.GetType() == type && pTrigger.sVisualIndex == sVisualIndex )
            {
                pTrigger.fStartTime += fDelayTime;
                pTrigger.fEndTime += fDelayTime;
                break;
            }
        }
    }

    // fDelayTime 만큼 지연시킨다
    public void DelayTriggerAll( float fDelayTime, List< Type > lstTypeCancel = null )
    {
        // Shifts the window of every trigger by fDelayTime, except those whose exact type is in
        // lstTypeCancel. A null list delays all of them, and a negative fDelayTime pulls triggers
        // earlier.
        CTrigger pTrigger = null;
        bool bDelay = false;

        for( int i = 0; i < m_lstTrigger.Count; ++i )
        {
            pTrigger = m_lstTrigger[i];
            bDelay = true;

            // 딜레이 안되는 목록이 있으면
            if( null != lstTypeCancel )
            {
                foreach( Type eType in lstTypeCancel )
                {
                    if( pTrigger.GetType() == eType )
                    {
                        bDelay = false;
                        break;
                    }
                }
            }

            if( bDelay == true )
            {
                pTrigger.fStartTime += fDelayTime;
                pTrigger.fEndTime += fDelayTime;
            }
        }
    }
}
