/*
 * Wraps the client's sound control in the manager lifecycle. Init fetches the sound control and
 * registers every AudioSource under the hierarchy's sound root with it. It also records those
 * sources' names, which OnDestroy later passes back to RemoveFile. Most play, stop and volume
 * methods drop a null or empty key and otherwise forward straight to the sound control. AddPlay is
 * different: it clones a sound control AudioSource into a pool, so one key can overlap itself, and
 * Update marks a clone free once its clip length has elapsed. Every member except LoadFromFile
 * depends on Init having run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CSoundManager : CManager
{
    /// <summary>
    /// One pooled clone made by AddPlay. bUse is true while its clip is counted as playing,
    /// fStartTime is the Time.time of its last Play, and strKey is the sound key it was cloned for,
    /// which is matched when AddPlay looks for a clone to reuse.
    /// </summary>
    public class CAddSound
    {
        public AudioSource pAudioSource;
        public float       fStartTime;
        public bool        bUse;
        public string      strKey;
    };

    /// <summary>
    /// Scene object found by name in Init. AddPlay parents each new clone under it, so it must be
    /// set whenever AddPlay has to create a clone.
    /// </summary>
    GameObject m_goAudioSource = null;
    CSoundControl m_pSoundControl = null;

    /// <summary>
    /// Names of the AudioSource children found under the sound root in Init, inactive ones
    /// included, handed back to RemoveFile on destroy.
    /// </summary>
    List<string> m_lstSoundName = new List<string>();
    /// <summary>
    /// Pool of AddPlay clones. Entries leave it only through ClearAddSound or ClearNoneAddSound;
    /// freed entries stay in it for reuse.
    /// </summary>
    List<CAddSound> m_lstAddSound = new List<CAddSound>();

    public CSoundManager( CManager.EManagerID eManagerID,
                          float fUpdateTime )
        :base(eManagerID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
        // Unregisters the names collected in Init, then ClearAddSound destroys every pooled clone,
        // whether playing or not.
        m_pSoundControl.RemoveFile( m_lstSoundName );

        ClearAddSound();

        m_lstSoundName.Clear();
        m_lstSoundName = null;
    }

    public override void Init()
    {
        m_pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SOUND_CONTROL );

        m_pSoundControl.AddFile( CSingletonMono<CHierarchy>.Instance.obSoundRoot );

        // The true argument includes inactive children, so sources disabled in the hierarchy are
        // still listed by name.
        AudioSource[] audios = CSingletonMono<CHierarchy>.Instance.obSoundRoot.GetComponentsInChildren<AudioSource>(true);
        for( int i = 0; i < audios.Length; ++i ) 
        {
            m_lstSoundName.Add( audios[i].name );
        }

        // GameObject.Find only returns active objects, so the clone parent must be active when
        // Init runs.
        m_goAudioSource = GameObject.Find( "AudioSource" );
    }

    public override IEnumerator LoadFromFile() 
    {
        // Nothing is read here. Yielding one frame and then reporting completion lets the game
        // main count this manager among the loaded ones.
        yield return null;

        CGameMain pGameMain = (CGameMain)Manager( EManagerID.MI_GAME_MAIN );
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update()
    {
        UpdateAddSound();
    }

    /// <summary>
    /// Frees pool entries whose clip has run its full length since fStartTime. For example, an
    /// entry started at 10.0 with a 2.5 s clip becomes reusable on the first update with Time.time
    /// at or past 12.5. Entries with a missing source or clip are skipped and keep their bUse
    /// value. A freed clone is neither stopped nor destroyed, only marked reusable.
    /// </summary>
    void UpdateAddSound()
    {
        CAddSound pAddSound = null;

        for( int i = 0; i < m_lstAddSound.Count; ++i )
        {
            pAddSound = m_lstAddSound[i];

            if( null == pAddSound || null == pAddSound.pAudioSource || null == pAddSound.pAudioSource.clip )
                    continue;

            if( pAddSound.bUse == true )
            {
                if( pAddSound.fStartTime + pAddSound.pAudioSource.clip.length <= Time.time )
                {
                    if( null != m_lstAddSound[i].pAudioSource && null != m_lstAddSound[i].pAudioSource.gameObject )
                    {
                        pAddSound.bUse = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the GameObject of each clone that still has a source, playing or not, then empties
    /// the pool.
    /// </summary>
    public void ClearAddSound()
    {
        for( int i = 0; i < m_lstAddSound.Count; ++i )
        {
            if( null != m_lstAddSound[i].pAudioSource && null != m_lstAddSound[i].pAudioSource.gameObject )
                Object.Destroy( m_lstAddSound[i].pAudioSource.gameObject );
        }

        m_lstAddSound.Clear();
    }

    /// <summary>
    /// Removes only free entries and destroys their GameObjects, leaving clones in use untouched.
    /// </summary>
    public void ClearNoneAddSound()
    {
        for( int i = 0; i < m_lstAddSound.Count; ++i )
        {
            if( m_lstAddSound[i].bUse == false )
            {
                if( null != m_lstAddSound[i].pAudioSource && null != m_lstAddSound[i].pAudioSource.gameObject )
                    Object.Destroy( m_lstAddSound[i].pAudioSource.gameObject );

                m_lstAddSound.RemoveAt( i );
                // Stepping i back after RemoveAt makes the loop re-check the element that shifted
                // into the removed slot, instead of skipping it.
                --i;
            }
        }
    }

    public void ClearFXSound()
    {
        m_pSoundControl.ClearFXSound();
    }

    public void Clear()
    {
        m_pSoundControl.Clear();
    }

    public void Delete( string strName )
    {
        m_pSoundControl.Delete( strName );
    }

    public bool IsPlaying( string strKey )
    {
        // A null or empty key answers false without asking the sound control.
        if( null == strKey || strKey == string.Empty )
            return false;

        return m_pSoundControl.IsPlaying( strKey );
    }

    public float GetSoundLength( string strKey )
    {
        // A null or empty key reports a length of 0 without asking the sound control.
        if( null == strKey || strKey == string.Empty )
            return 0.0f;

        return m_pSoundControl.GetSoundLength( strKey );
    }

    public void StopBcast()
    {
        m_pSoundControl.StopBcast();
    }

    public bool IsBcastPlaying()
    {
        return m_pSoundControl.IsBcastPlaying();
    }

    /// <summary>
    /// Plays a key on its own pooled clone, so repeated calls overlap instead of restarting one
    /// source. It returns without playing for an empty key, when FX sound is switched off in the
    /// options, or when the sound control has no source for the key.
    /// </summary>
    public void AddPlay( string strKey )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL );

        if ( pOptionControl.GetFXSoundOn() == false ) 
            return;
        
        AudioSource audioSource = m_pSoundControl.GetAudioSource( strKey );
        if ( null == audioSource )
            return;
        // The first free clone with the same key is reused. A new one is made only when none is
        // free, so each key's pool grows to its highest number of overlapping plays.
        CAddSound pAddSound = null;

        for( int i = 0; i < m_lstAddSound.Count; ++i )
        {
            if( m_lstAddSound[i].strKey == strKey && m_lstAddSound[i].bUse == false )
            {
                pAddSound = m_lstAddSound[i];
                break;
            }
        }

        if( null == pAddSound )
        {
            // A new clone is named after the key and kept under m_goAudioSource, so it lives until
            // one of the Clear methods destroys it.
            AudioSource pAudioSource = Object.Instantiate( audioSource );
            pAudioSource.name = strKey;
            pAudioSource.transform.parent = m_goAudioSource.transform;

            pAddSound = new CAddSound();
            pAddSound.strKey = strKey;
            pAddSound.pAudioSource = pAudioSource;

            m_lstAddSound.Add( pAddSound );
        }

        // Activates the clone and restarts it from the beginning. It then stamps the time that
        // UpdateAddSound measures the clip length from, and marks the clone busy so the next
        // AddPlay call for this key cannot take it.
        pAddSound.pAudioSource.gameObject.SetActive(true);
        pAddSound.pAudioSource.Play();
        pAddSound.fStartTime = Time.time;
        pAddSound.bUse = true;
    }

    public void Play( string strKey, bool bContinue = false )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.Play( strKey, bContinue );
    }

    /// <summary>
    /// Resolves a motion name to a sound key through GetMotionSound for the given index. A non-zero
    /// fDelay selects the delayed Play overload, and bContinue is then ignored.
    /// </summary>
    public void PlayMotionSound( int iIndex, string strMotion, bool bContinue = false, float fDelay = 0.0f )
    {
        if ( null == strMotion || strMotion == string.Empty ) 
            return;

        string strMotionKey = m_pSoundControl.GetMotionSound( iIndex, strMotion );
        if ( null == strMotionKey || strMotionKey == string.Empty )
            return;

        if ( fDelay != 0.0f ) 
        {
            m_pSoundControl.Play( strMotionKey, fDelay );
        }
        else 
        {
            m_pSoundControl.Play( strMotionKey, bContinue );
        }
    }

    /// <summary>
    /// Maps an animator state to a motion name, using one table for index 1 or 2 and another for
    /// any other index, then resolves and plays it. A state missing from the chosen table leaves
    /// the name empty. That empty name is still passed to GetMotionSound, and sound plays only if
    /// it returns a non-empty key.
    /// </summary>
    public void PlayMotionSoundAtState( int iIndex, CAnimatorController.e_State eState, bool bContinue = false )
    {
        if( eState == CAnimatorController.e_State.None )
                return;

        string strMotion = string.Empty;

        switch( iIndex )
        {
        case 1:
        case 2:
            {
                switch( eState )
                {
                    case CAnimatorController.e_State.AttackReady: strMotion = "조준"; break;
                    case CAnimatorController.e_State.AttackShoot: strMotion = "발사"; break;
                    case CAnimatorController.e_State.Attack: strMotion = "공격"; break;
                    case CAnimatorController.e_State.Walk: strMotion = "걷기"; break;
                    case CAnimatorController.e_State.Run: strMotion = "달리기"; break;
                    case CAnimatorController.e_State.Roll: strMotion = "회피"; break;
                    case CAnimatorController.e_State.Hit: strMotion = "피격"; break;
                    case CAnimatorController.e_State.Die: strMotion = "사망"; break;
                }
            }
            break;
        default:
            {
                switch( eState )
                {
                    case CAnimatorController.e_State.Attack: strMotion = "공격1"; break;
                    case CAnimatorController.e_State.Die: strMotion = "사망"; break;
                    case CAnimatorController.e_State.Hit: strMotion = "피격"; break;
                    case CAnimatorController.e_State.Walk: strMotion = "걷기"; break;

                    case CAnimatorController.e_State.mon_standing_108: strMotion = "기상"; break;
                    case CAnimatorController.e_State.mon_crying: strMotion = "소환"; break;
                    case CAnimatorController.e_State.mon_bounce_108: strMotion = "충돌"; break;
                    case CAnimatorController.e_State.mon_jump_start: strMotion = "점프시작"; break;
                    case CAnimatorController.e_State.mon_jump_end: strMotion = "점프시작"; break;
                }
            }
            break;
        }

        string strMotionKey = m_pSoundControl.GetMotionSound( iIndex, strMotion );

        if( null == strMotionKey || strMotionKey == string.Empty )
            return;

        m_pSoundControl.Play( strMotionKey, bContinue );
    }

    public void PlayBGM( string strKey )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.PlayBGM( strKey );
    }

    /// <summary>
    /// Delayed overload; PlayMotionSound uses it whenever its fDelay is non-zero.
    /// </summary>
    public void Play( string strKey, float fDelay )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.Play( strKey, fDelay );
    }

    public void Pause( string strKey )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.Pause( strKey );
    }

    public void Stop( string strKey )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.Stop( strKey );
    }

    /// <summary>
    /// Stops the key that PlayMotionSound would resolve for the same index and motion name.
    /// </summary>
    public void StopMotionSound( int iIndex, string strMotion )
    {
        if ( null == strMotion || strMotion == string.Empty )
            return;

        string strMotionKey = m_pSoundControl.GetMotionSound( iIndex, strMotion );
        if ( null == strMotionKey || strMotionKey == string.Empty )
            return;

        m_pSoundControl.Stop( strMotionKey );
    }

    public void StopLastBGM() 
    {
        m_pSoundControl.StopLastBGM();
    }

    public void StopLastFan() 
    {
        m_pSoundControl.StopLastFan();
    }

    public void PlayOneShot( string strKey )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.PlayOneShot( strKey );
    }

    public void PlayClipAtPoint( string strKey, Vector3 position )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.PlayClipAtPoint( strKey, position );
    }

    public void PlayClipAtPoint( string strKey, Vector3 position, float volume )
    {
        if ( null == strKey || strKey == string.Empty )
            return;

        m_pSoundControl.PlayClipAtPoint( strKey, position, volume );
    }

    /// <summary>
    /// Mute and volume values go straight to the sound control without any range check here.
    /// </summary>
    public void SoundMute( bool bValue )
    {
        m_pSoundControl.SoundMute( bValue );
    }

    public void BGMVolume( float fValue )
    {
        m_pSoundControl.BGMVolume( fValue );
    }

    public void FXVolume( float fValue )
    {
        m_pSoundControl.FXVolume( fValue );
    }

    public void BroadCastMute( bool bValue )
    {
        m_pSoundControl.BroadCastMute( bValue );
    }

    public void StopCheerAll()
    {
        m_pSoundControl.StopCheerAll();
    }
}
