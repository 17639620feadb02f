/*
 * Shows a language-picker popup and applies the chosen language to the option control. Start
 * creates the flag popup once, or re-tags an existing one with the selectLanguage child id. It
 * then wires each language button to EH_btn_option_lang and stores that button's E_LANG value as
 * its click data. A click reads the stored value back by the button's name and maps it to a
 * checkbox name, which EH_btn_option_value maps back to the same E_LANG before setting it. It then
 * refreshes language labels, restarts the center stage display, saves the account and requests the
 * hot-time alarm, and finally closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class CChildSelectLanguageUI : CChildUI
{
    private static Dictionary<string, int> cdi;

	void OnDestroy( )
	{
	}

	private void Awake( )
	{
	}

	private void Start( )
	{
        // Every popup and button name below is combined with "_lang" through SbString, the same
        // suffix AddDynamicUI receives when the popup is created.
        string strIndex = "_lang";

        // On the first open the prefab is instantiated and registered as a popup. On a later open
        // the existing instance is only re-tagged with this child id, so the prefab is not created
        // a second time.
        if( m_CUI.GetUI( "demong_Flag_set(Clone)" + strIndex ) == null )
        {
            var goUI = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/UI_etc/demong_Flag_set" ) );

            m_CUI.AddDynamicUI( goUI.transform, "Anchor", strIndex );
            m_CUI.AddPopupUI( goUI.name, EChildID.selectLanguage );
        }
        else
        {
            m_CUI.SetPopupChildID( "demong_Flag_set(Clone)" + strIndex, EChildID.selectLanguage );
        }

        // Each language takes the same three calls: target this component, name EH_btn_option_lang
        // as the click handler, and store the E_LANG value that the handler reads back. Adding a
        // language needs a new triple here plus matching cases in both switches of the handlers.
        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_kor", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_kor", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_kor", strIndex ), COptionControl.E_LANG.LANG_KOR, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_jpn", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_jpn", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_jpn", strIndex ), COptionControl.E_LANG.LANG_JAP, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_eng", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_eng", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_eng", strIndex ), COptionControl.E_LANG.LANG_ENG, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_chi", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_chi", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_chi", strIndex ), COptionControl.E_LANG.LANG_CHI, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_tha", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_tha", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_tha", strIndex ), COptionControl.E_LANG.LANG_THA, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_fra", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_fra", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_fra", strIndex ), COptionControl.E_LANG.LANG_FRA, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_rus", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_rus", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_rus", strIndex ), COptionControl.E_LANG.LANG_RUS, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_ger", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_ger", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_ger", strIndex ), COptionControl.E_LANG.LANG_GER, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_inni", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_inni", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_inni", strIndex ), COptionControl.E_LANG.LANG_IND, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_tai", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_tai", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_tai", strIndex ), COptionControl.E_LANG.LANG_TAI, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_esp", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_esp", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_esp", strIndex ), COptionControl.E_LANG.LANG_ESP, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_por", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_por", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_por", strIndex ), COptionControl.E_LANG.LANG_POR, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_ita", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_ita", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_ita", strIndex ), COptionControl.E_LANG.LANG_ITA, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_vtn", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_vtn", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_vtn", strIndex ), COptionControl.E_LANG.LANG_VTN, UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_langage_arb", strIndex ), this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_langage_arb", strIndex ), "EH_btn_option_lang", UIButtonMessage.Trigger.OnClick );
        m_CUI.SetUIData( m_CUI.SbString( "Btt_langage_arb", strIndex ), COptionControl.E_LANG.LANG_ARB, UIButtonMessage.Trigger.OnClick );

        // The close button is linked to m_CUI instead of this component, so a click calls m_CUI's
        // RemovePopupUI directly and bypasses the language handler.
        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close", strIndex ), m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close", strIndex ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );
	}

    /// <summary>
    /// Returns false on every call, whatever state the popup is in.
    /// </summary>
    public override bool Escape( )
    {
        return false;
    }

	void Update( )
	{
	}

    /// <summary>
    /// Shared handler for all language buttons. The clicked button arrives as data, cast to
    /// GameObject, and its name is the key under which Start stored the E_LANG value. A button with
    /// no stored value returns here without closing the popup.
    /// </summary>
    void EH_btn_option_lang( object data )
    {
        if( m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) == null )
            return;

        // The stored object is cast straight back to E_LANG, so it must have been stored as that
        // enum type, as Start does for each button.
        var langData = (COptionControl.E_LANG)(m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ));

        // Converts the language to a checkbox name, which EH_btn_option_value converts straight
        // back, so the two switches must list the same pairs. For example, Btt_langage_jpn stores
        // LANG_JAP, which becomes "Lang_Checkbox03", which in turn sets eLang to LANG_JAP.
        switch( langData )
        {
            case COptionControl.E_LANG.LANG_KOR:
                EH_btn_option_value( "Lang_Checkbox01" );
                break;

            case COptionControl.E_LANG.LANG_ENG:
                EH_btn_option_value( "Lang_Checkbox02" );
                break;

            case COptionControl.E_LANG.LANG_JAP:
                EH_btn_option_value( "Lang_Checkbox03" );
                break;

            case COptionControl.E_LANG.LANG_CHI:
                EH_btn_option_value( "Lang_Checkbox04" );
                break;

            case COptionControl.E_LANG.LANG_THA:
                EH_btn_option_value( "Lang_Checkbox05" );
                break;

            case COptionControl.E_LANG.LANG_FRA:
                EH_btn_option_value( "Lang_Checkbox06" );
                break;

            case COptionControl.E_LANG.LANG_RUS:
                EH_btn_option_value( "Lang_Checkbox07" );
                break;

            case COptionControl.E_LANG.LANG_GER:
                EH_btn_option_value( "Lang_Checkbox08" );
                break;

            case COptionControl.E_LANG.LANG_IND:
                EH_btn_option_value( "Lang_Checkbox09" );
                break;

            case COptionControl.E_LANG.LANG_TAI:
                EH_btn_option_value( "Lang_Checkbox10" );
                break;

            case COptionControl.E_LANG.LANG_ESP:
                EH_btn_option_value( "Lang_Checkbox11" );
                break;

            case COptionControl.E_LANG.LANG_POR:
                EH_btn_option_value( "Lang_Checkbox12" );
                break;

            case COptionControl.E_LANG.LANG_ITA:
                EH_btn_option_value( "Lang_Checkbox13" );
                break;

            case COptionControl.E_LANG.LANG_VTN:
                EH_btn_option_value( "Lang_Checkbox14" );
                break;

            case COptionControl.E_LANG.LANG_ARB:
                EH_btn_option_value( "Lang_Checkbox15" );
                break;

            // A value with no case skips the option update entirely, but the popup below is still
            // closed.
            default:
                break;
        }

        // The popup is removed by its clone name plus "_lang", the same name Start looks up.
        m_CUI.RemovePopupUI( "demong_Flag_set(Clone)_lang", true );
    }

    /// <summary>
    /// Applies the language named by a checkbox string, then refreshes everything that shows
    /// language-dependent text. Only the switch depends on objectName. Every step after it runs
    /// even when the name matches no case or the language is already current.
    /// </summary>
    void EH_btn_option_value( string objectName )
    {
        // The option control is fetched from the client singleton on each call. Its eLang field
        // holds the current language, and SetLang is called after eLang has been assigned.
        var pOption = (COptionControl)(CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_OPTION_CONTROL ));

        switch( objectName )
        {
            case "Lang_Checkbox01": //한국어
                // SetLang runs only when the language actually changes; picking the current
                // language leaves eLang as it is and skips the call. Every case below follows this
                // same pattern.
                if( pOption.eLang != COptionControl.E_LANG.LANG_KOR )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_KOR;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox02": //영어
                if( pOption.eLang != COptionControl.E_LANG.LANG_ENG )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_ENG;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox03": //일본어
                if( pOption.eLang != COptionControl.E_LANG.LANG_JAP )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_JAP;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox04": //중국
                if( pOption.eLang != COptionControl.E_LANG.LANG_CHI )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_CHI;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox05": //태국
                if( pOption.eLang != COptionControl.E_LANG.LANG_THA )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_THA;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox06": //프랑스
                if( pOption.eLang != COptionControl.E_LANG.LANG_FRA )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_FRA;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox07": //러시아
                if( pOption.eLang != COptionControl.E_LANG.LANG_RUS )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_RUS;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox08": //독일
                if( pOption.eLang != COptionControl.E_LANG.LANG_GER )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_GER;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox09": //인도네시아
                if( pOption.eLang != COptionControl.E_LANG.LANG_IND )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_IND;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox10": //대만
                if( pOption.eLang != COptionControl.E_LANG.LANG_TAI )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_TAI;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox11": //스페인
                if( pOption.eLang != COptionControl.E_LANG.LANG_ESP )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_ESP;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox12": //포르투칼
                if( pOption.eLang != COptionControl.E_LANG.LANG_POR )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_POR;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox13": //이태리
                if( pOption.eLang != COptionControl.E_LANG.LANG_ITA )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_ITA;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox14": //베트남
                if( pOption.eLang != COptionControl.E_LANG.LANG_VTN )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_VTN;
                    pOption.SetLang( );
                }
                break;

            case "Lang_Checkbox15": //아랍어
                if( pOption.eLang != COptionControl.E_LANG.LANG_ARB )
                {
                    pOption.eLang = COptionControl.E_LANG.LANG_ARB;
                    pOption.SetLang( );
                }
                break;
        }

        // The title UI's labels are reset only when its singleton instance is not null.
        var ui = CSingletonMono<CTitleUI>.Instance;
        if( ui != null )
        {
            ui.ResetLanguageLabel( );
        }

        // If m_CUI has an option child registered, its language and server labels are both reset
        // after the change.
        var optionUI = (CChildOptionUI)m_CUI.GetChildUI( EChildID.option );

        if( optionUI != null )
        {
            ((CChildOptionUI)optionUI).ResetLanguageLabel( );
            ((CChildOptionUI)optionUI).ResetServerLabel( );
        }

        // The center stage display is restarted with the map manager's current stage and a zero
        // delay, but only when both the UI manager and the map manager resolve. The coroutine runs
        // on pGamePlayUI.
        var pUIManager = (CUIManager)Manager( CManager.EManagerID.MI_UI_MANAGER );
        if( pUIManager != null )
        {
            var pMapManager = (CMapManager)Manager( CManager.EManagerID.MI_MAP_MANAGER );
            if( pMapManager != null )
            {
                pUIManager.pGamePlayUI.StartCoroutine( pUIManager.SetCenterStageSet(0f, pMapManager.GetStage( ) ));
            }
        }

        // The account is saved on every call, including when no language changed.
        CSingleton<CFileControl>.Instance.SaveAccount( );

        // The hot-time alarm request also runs on every call, as the last step.
        CSingletonMono<CWebManager>.Instance.RequestHotTimeAlarm( );
    }
}
