/*
 * Shows a country-flag picker popup, asks the server to change the user's country, and applies the
 * result. Start creates or re-tags the nation popup, wires its close button and starts InitScroll,
 * which lays out one button per flag in rows of eight. Clicking a flag stores its code and opens a
 * confirmation popup whose OK button calls RequestNation. That posts a form to the account URL,
 * and ResponseNation applies the reply or shows an error text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class CChildSelectNationUI : CChildUI
{
	/// <summary>
	/// The flag code chosen in EH_btn_nation. RequestNation sends it and ResponseNation commits it
	/// as the current country on success, so it must be set before OK is pressed.
	/// </summary>
	private string m_strSelectCountry;

	void OnDestroy( )
	{
	}

	private void Awake( )
	{
	}

	private void Start( )
	{
        // Names here carry "_nation", the suffix AddDynamicUI receives. An existing popup is not
        // created again; it is only re-tagged with selectNation.
        string strIndex = "_nation";

        if( m_CUI.GetUI( "demong_nation_set(Clone)" + strIndex ) == null )
        {
            var goUI = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/demong_nation_set" ) );
            m_CUI.AddDynamicUI( goUI.transform, "Anchor", strIndex );
            m_CUI.AddPopupUI( goUI.name, EChildID.selectNation );
        }
        else
        {
            m_CUI.SetPopupChildID( "demong_nation_set(Clone)" + strIndex, EChildID.selectNation );
        }

        m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_close", strIndex ), m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_close", strIndex ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

        StartCoroutine( InitScroll( 0.0f ) );
	}

	public override bool Escape( )
	{
		return false;
	}

	private void Update( )
	{
	}

	private IEnumerator InitScroll( float fDelay )
	{
        // Even a zero delay suspends the coroutine until a later frame, so the grid is filled
        // after Start has finished.
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_nation";

        if( m_CUI.GetUI( m_CUI.SbString( "select_nation_grid", strIndex ) ) == null )
            yield break;

        var go = (GameObject)ResourceSwitcher.Load( "Prefabs/demong_ui/demong_nation_element" );
        GameObject newColume = null;

        var pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );

        var lstFlag = pLangControl.GetFlag( );

        var iTotalCount = 0;
        var iRecordCount = 0;
        var iColumCount = 0;

        // Flags fill rows of eight: iRecordCount is the 1-based row and iColumCount-1 is the
        // 0-based column. For example, index 0 goes to row 1, column 0, and index 9 goes to row 2,
        // column 1.
        for( int a = 0; a < lstFlag.Count; a++ )
        {
            if( iTotalCount % 8 == 0 )
            {
                iRecordCount++;
                iColumCount = 0;

                // A row slot is instantiated only when no slot with that row number exists, so
                // reopening the popup does not create rows again.
                if( m_CUI.GetUI( m_CUI.SbString( "demong_nation_slot(Clone)", iRecordCount, strIndex ) ) == null )
                {
                    var slot = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/demong_nation_slot" ) );
                    m_CUI.AddDynamicUI( slot.transform, m_CUI.SbString( "select_nation_grid", strIndex ), m_CUI.SbString( iRecordCount, strIndex ) );
                }
            }

            iTotalCount++;
            iColumCount++;

            var strFlag = lstFlag[a];

            // Elements are keyed by flag code, not by position, and are created only once. The
            // sprite, click wiring and data below are reapplied on every run.
            if(m_CUI.GetUI( m_CUI.SbString( "demong_nation_element(Clone)", strFlag ) ) == null )
            {
                newColume = Instantiate(go) as GameObject;
                m_CUI.AddDynamicUI( newColume.transform, m_CUI.SbString("cha_slot", (iColumCount - 1), iRecordCount, strIndex), ((object)strFlag).ToString());
            }

            m_CUI.EditUISprite( m_CUI.SbString( "flag_nation", strFlag ), m_CUI.SbString( "flag_", strFlag ), null );

            m_CUI.EditButtonLinkScript( m_CUI.SbString( "demong_nation_element(Clone)", strFlag ), this, UIButtonMessage.Trigger.OnClick );
            m_CUI.EditButtonLinkFunction( m_CUI.SbString( "demong_nation_element(Clone)", strFlag ), "EH_btn_nation", UIButtonMessage.Trigger.OnClick );

            m_CUI.SetUIData( m_CUI.SbString( "demong_nation_element(Clone)", strFlag ), strFlag, UIButtonMessage.Trigger.OnClick );

            // The current country's button is disabled and its select_nation marker shown, while
            // every other flag is enabled with its marker hidden.
            m_CUI.SetUIButtonEnabled( m_CUI.SbString( "demong_nation_element(Clone)", strFlag ), CSingleton<CGlobalUI>.Instance.m_strCountry != strFlag, false );

            m_CUI.ActiveUI( m_CUI.SbString( "select_nation", strFlag ), CSingleton<CGlobalUI>.Instance.m_strCountry == strFlag, false );
        }
        
        m_CUI.StartCoroutine( m_CUI.UIScrollViewRestrictWithinBoundsForce( m_CUI.SbString( "select_nation_Panel", strIndex ) , 0.0f ) );
        m_CUI.SetUIGridRepositionNow( m_CUI.SbString( "select_nation_grid", strIndex ), true );

        yield break;
	}

	private void EH_btn_nation( object data )
	{
		// A button with no stored data, or with an empty flag code, returns without opening the
		// confirmation.
		if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
			return;

        m_strSelectCountry = (string)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) ;
        if( string.IsNullOrEmpty( m_strSelectCountry ) == true )
            return;

        string strIndex = "nationok";

        // An existing confirmation popup is reused as is, with no re-tagging; a new one is
        // registered with EChildID.none.
        if( m_CUI.GetUI( "popup_nation_ok_Panel(Clone)" + strIndex ) == null )
        {
            var goUI = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/UI/popup_nation_ok_Panel" ) );
            m_CUI.AddDynamicUI( goUI.transform, "Anchor", strIndex );
            m_CUI.AddPopupUI( goUI.name, EChildID.none );
        }

        var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

        m_CUI.EditUISprite( m_CUI.SbString( "flag_nation", strIndex ), m_CUI.SbString( "flag_", m_strSelectCountry ), null );

        m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_nation_ok", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_nation_ok", strIndex ), "RequestNation", UIButtonMessage.Trigger.OnClick );

        // OK is enabled when the user has at least 3000 cash or has never changed country. For
        // example, iCountryCount 0 with 0 cash enables it and shows the free text, while
        // iCountryCount 2 with 2999 cash disables it and shows the cash image.
        m_CUI.SetUIButtonEnabled( m_CUI.SbString("Btt_nation_ok", strIndex ), user.GetCash( ) >= 3000 || user.iCountryCount == 0, false );

        m_CUI.EditButtonLinkScript( m_CUI.SbString("Btt_nation_cancel", strIndex ), m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString("Btt_nation_cancel", strIndex ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

        m_CUI.ActiveUI( m_CUI.SbString( "popup_txt_nation_free", strIndex ), user.iCountryCount == 0, false );
        m_CUI.ActiveUI( m_CUI.SbString( "txt_nation_ok", strIndex ), user.iCountryCount == 0, false );

        m_CUI.ActiveUI( m_CUI.SbString( "nation_cash_image", strIndex ), user.iCountryCount > 0, false );
	}

    void RequestNation( )
    {
        var dic = new WWWForm();

        dic.AddField( "cmd"     , "setnation" );
		dic.AddField( "userseq" , CSingleton<CClient>.Instance.pUser.lUserSeq.ToString() );
		dic.AddField( "country" , m_strSelectCountry );
        dic.AddField( "platform", (int)CDefine.PLATFORM );
        dic.AddField( "version", ResourceSwitcher.GetCurrentVersionCode() );
        dic.AddField( "count",  CSingleton<CGlobalUI>.Instance.lLogger.ToString() );
        dic.AddField( "storetype", (int)CDefine.STORETYPE );

        // ResponseNation receives the reply text, and ERROR_RESULT_CODE_COUNTRY_CHANGE is passed
        // along with the request.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine( CSingletonMono<CWebManager>.newInstance.Send( CDefine.ACCOUNT_URL
                                                                                                           , dic.data
                                                                                                           , new System.Action<string>( ResponseNation ), false, (int)ERROR_CODE.ERROR_RESULT_CODE_COUNTRY_CHANGE ) );

        // An empty popup is shown right after sending, and ResponseNation closes it first with
        // EH_btn_popup_empty.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty( string.Empty, m_CUI );
    }

    void ResponseNation( string data )
    {
        m_CUI.EH_btn_popup_empty( );

        var iResult     = 0;
        var iUseCash    = 0;
        var iCount      = 0;

        var strJson = JSON.Parse( data );

        // Each record in each group overwrites the three values, so only the last record counts.
        // An empty reply leaves iResult at 0 and goes to the error branch.
        for ( int j = 0; j < strJson.Count; j++ )
        {
            for ( int i = 0; i < strJson[ j ].Count; i++ )
            {
                iResult = int.Parse( (string)strJson[ j ][ i ][ "iResultCode" ] );
                iUseCash = int.Parse( (string)strJson[ j ][ i ][ "iUseCash" ] );
                iCount = int.Parse( (string)strJson[ j ][ i ][ "iCountryCount" ] );
            }
        }

        if ( iResult == 1 )
        {
            CSingleton<CGlobalUI>.Instance.m_strCountry = m_strSelectCountry;

            var user = CSingleton<CClient>.Instance.pUser.pUserInfo;

            // The ruby quest event is recorded only when the reply's iUseCash exceeds the stored
            // value, so this comparison must come before the stored value is overwritten.
            if( user.iUseCash < iUseCash )
                user.SetQuestEventResult( "ruby", 1 );

            user.iUseCash = iUseCash;
            user.iCountryCount = iCount;

            var pSound = (CSoundControl)(CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL));
            pSound.Play( "fx_Get_item" );

            CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );
            CSingleton<CFileControl>.Instance.SaveFile( false, false );

            CChildUI childui = m_CUI.GetChildUI( CChildUI.EChildID.teamInfo );
            if( childui != null )
            {
                ((CChildTeamInfoUI)childui).ResetNation( );
            }

            CSingletonMono<StageRankManager>.newInstance.ClearRefreshTime();
            CSingletonMono<PvpRankManager>.newInstance.ClearRefreshTime();
            CSingletonMono<ChaosRankManager>.newInstance.ClearRefreshTime();

            // Both the confirmation and the picker popup are removed by their suffixed clone
            // names.
            m_CUI.RemovePopupUI( "popup_nation_ok_Panel(Clone)nationok", true );
            m_CUI.RemovePopupUI( "demong_nation_set(Clone)_nation", true );
        }
        else
        {
            CLanguageControl pLang = (CLanguageControl)(CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL ));
            // Any result other than 1 shows the STR_10006028 text in an OK popup whose button
            // calls RemovePopupUI. m_strSelectCountry stays set and the current country is left
            // unchanged.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( pLang.GetText( (int)STRING.STR_10006028 ), null, "RemovePopupUI", m_CUI );
        }
    }
}
