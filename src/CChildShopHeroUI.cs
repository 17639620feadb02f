/*
 * Runs the hero tab of the shop: it lays out purchasable characters in a six-column grid, shows a
 * preview model and purchase details for the selected one, and lets that model be spun by drag,
 * axis or arrow keys. Start and ResetDisplay rebuild the grid through the InitScroll coroutine,
 * which filters the character price list by the gender and m_eSortTankDealShopHero filters and
 * then calls ShowModel for the selection. The selection, both filters and the shop tab live in the
 * CGlobalUI singleton, so they outlast this component. The sort popups and grid buttons change
 * that shared state and trigger a rebuild, and Update spins whatever unit SetUnit last stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChildShopHeroUI : CChildUI
{
    /// <summary>
    /// Unit whose visual Update rotates; it stays null until SetUnit is called, and Update does
    /// nothing to the model until then.
    /// </summary>
    private CUnit           m_pUnit;
    /// <summary>
    /// Only the x component is read; it scales drag, axis and arrow-key input into spin.
    /// </summary>
    private Vector2         speed = new Vector2(1, 1);
    /// <summary>
    /// True while the current touch began on the hero model, so horizontal mouse movement spins it.
    /// </summary>
    private bool            m_bDragCharacter = false;
    /// <summary>
    /// Start position of the last touch that was hit-tested, so the raycast runs once per new touch
    /// instead of every frame.
    /// </summary>
    private Vector2         m_v2DragCharacter = Vector2.zero;
    /// <summary>
    /// Scroll position applied whenever a filter is active, instead of scrolling to the selected
    /// row.
    /// </summary>
    private Vector3         m_v3PanelPos = new Vector3(5.0f, 2.0f, 0.0f);

    /// <summary>
    /// Spin per frame in degrees around the up axis; Update adds input to it and divides it by 1.2
    /// each frame, so the spin fades out.
    /// </summary>
    float x = 0.0f;

    /// <summary>
    /// Largest filtered list size seen so far; it never shrinks, so InitScroll can hide grid
    /// elements left over from a longer list.
    /// </summary>
    private int                 m_iMaxCount;
    /// <summary>
    /// Character price entries currently shown, sorted by character order and filtered.
    /// </summary>
    private List<stShopPrice>   m_lstShopPrice = new List<stShopPrice>();

    /// <summary>
    /// Starts at 4.5 rather than 0 so the first effect trigger in UpdatePlayTime comes about half a
    /// second after opening instead of after five seconds.
    /// </summary>
    private float               m_fUpdatePlayTime_Limited   = 4.5f;

    void OnDestroy()
    {
        // Turns off the preview visual so the model does not outlive the shop tab.
        CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
        pVisualManager.OffSetUseVisual();
    }

    void Awake()
    {
    }

    void Start()
    {
        // The shop frame prefab is built and registered only once; if a clone already exists it is
        // just re-tagged as the hero tab.
        if( null == m_CUI.GetUI( CDefine.DEMONG_SHOP_SET + "(Clone)" ) )
        {
            GameObject obj = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET ) );
            m_CUI.AddDynamicUI( obj.transform, "Anchor", string.Empty );
            m_CUI.AddPopupUI( obj.name, CChildUI.EChildID.shopHero );
            if ( false == CSingletonMono<TapjoyManager>.newInstance.ShowContent( TapjoyManager.e_TapjoyMenu.Store ) )
            {
            }

            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
            pShopControl.UpdateShopBanner( true );
        }
        else m_CUI.SetPopupChildID( CDefine.DEMONG_SHOP_SET + "(Clone)", CChildUI.EChildID.shopHero );

        // The tab must be set before CommonShopUI, which receives it.
        CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.hero;

        CSingleton<CFileControl>.Instance.SaveAccount();

        CommonShopUI( CSingleton<CGlobalUI>.Instance.eShopTab );

        // The buy button, message and info panel stay hidden until ShowModel fills them for a
        // selected hero.
        m_CUI.ActiveUI( "Btt_hero_cash01", false, false );
        m_CUI.ActiveUI( "txt_hero_message", false, false );
        m_CUI.ActiveUI( "hero_info", false, false );

        m_CUI.EditButtonLinkScript( "Btt_hero_sort", this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_hero_sort", "EH_btn_sort_gender", UIButtonMessage.Trigger.OnClick );

        m_CUI.EditButtonLinkScript( "Btt_hero_job_sort", this, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( "Btt_hero_job_sort", "EH_btn_sort_job", UIButtonMessage.Trigger.OnClick );

        // Zero delay with bInit true, so the grid scrolls to the selected hero and the model is
        // shown.
        StartCoroutine( InitScroll( 0.0f, true ) );

    }

    public override bool Escape()
    {
        return false;
    }

    void Update()
    {
        // Called every frame so the limited-package effect timer advances even while the scene is
        // paused, because it uses unscaled time.
        UpdatePlayTime();

        if( CSingleton<CInput>.Instance.IsCanScreen() )
        {
            Vector2 v2StartPosition = CSingleton<CInput>.Instance.GetStartPosition();

            // Hit-test only when a new touch start appears; the result holds for the rest of that
            // drag.
            if( m_v2DragCharacter != v2StartPosition )
            {
                RaycastHit hInfo;
                Camera cam = UICamera.currentCamera;

                Physics.Raycast( cam.ScreenPointToRay( new Vector3( v2StartPosition.x, v2StartPosition.y ) ), out hInfo );

                // If the ray hits nothing, hInfo.transform is null and dragging is off.
                m_bDragCharacter = ( hInfo.transform != null && hInfo.transform.name.Contains( "hero_model_pos" ) );
            }

            if( m_bDragCharacter )
            {
                x += Input.GetAxis( "Mouse X" ) * speed.x;
            }

            m_v2DragCharacter = v2StartPosition;

        }
        // Axis and arrow input apply whether or not the screen accepts touches.
        x += Input.GetAxis( "3rd axis" ) * speed.x;

        if( Input.GetKey( KeyCode.RightArrow ) )
        {
            x += speed.x * 0.1f;
        }
        else if( Input.GetKey( KeyCode.LeftArrow ) )
        {
            x -= speed.x * 0.1f;
        }

        // Decay step: holding the right arrow with speed.x of 1 gives x = (x + 0.1) / 1.2 each
        // frame, which settles at 0.5, a steady 0.5 degrees per frame; on release x shrinks by a
        // factor of 1.2 per frame.
        x /= 1.2f;

        // Each link is checked because the model loads asynchronously and may not exist yet.
        if( m_pUnit != null && m_pUnit.pVisual != null && null != m_pUnit.pVisual.pGameObject )
        {
            // Negative so that moving right turns the model the opposite way around Y.
            m_pUnit.pVisual.pGameObject.transform.Rotate( Vector3.up * -x );
        }
    }

    public void UpdatePlayTime( bool bForce = false )
    {
        // Accumulates unscaled seconds; bForce restarts the effect at once regardless of the
        // timer.
        m_fUpdatePlayTime_Limited += Time.unscaledDeltaTime;

        // Fires once the timer passes 5 seconds, then restarts from zero, so the tween is
        // re-enabled roughly every five seconds.
        if( 5.0f < m_fUpdatePlayTime_Limited || bForce )
        {
            m_fUpdatePlayTime_Limited = 0.0f;

            const string strTail = "_item";

            m_CUI.SetTweenerEnable( m_CUI.SbString( "sprite_package_limited_fx_down", strTail ), true, false );
        }
    }

    /// <summary>
    /// Comparison for List.Sort: ascending by the character's iOrder, where iBonus holds the
    /// character index; the control is looked up again on each comparison.
    /// </summary>
    public static int SortByOrder( stShopPrice a, stShopPrice b )
    {
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
        stCharacterInfo sCharacterInfoA     = pCharacterControl.GetCharacterInfo( a.iBonus );
        stCharacterInfo sCharacterInfoB     = pCharacterControl.GetCharacterInfo( b.iBonus );

        return ( sCharacterInfoA.iOrder - sCharacterInfoB.iOrder );
    }

    /// <summary>
    /// Reapplies the tab UI and rebuilds the grid with bInit true, which also re-shows the model
    /// and resets the scroll.
    /// </summary>
    public void ResetDisplay()
    {
        CommonShopUI( CSingleton<CGlobalUI>.Instance.eShopTab );
        StartCoroutine( InitScroll( 0.0f, true ) );
    }

    /// <summary>
    /// Rebuilds the hero grid, reusing element objects by list position. bInit true shows the model
    /// and scrolls to the selected row; from EH_btn_select it is false, so neither happens, because
    /// ShowModel was already called and the selection is nonzero.
    /// </summary>
    private IEnumerator InitScroll( float fDelay, bool bInit = false )
    {
        yield return new WaitForSeconds( fDelay );

        // Stops quietly if the grid container is not loaded yet.
        if( null == m_CUI.GetUI( "shop_hero_set_grid" ) )
        {
            yield break;
        }

        GameObject goOrigin = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong_hero_element");
        GameObject newColume = null;

        CShopControl        pShopControl        = (CShopControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );
        CCharacterControl   pCharacterControl   = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
        CAdvanceControl     pAdvanceControl     = (CAdvanceControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL );
        CUserInfo           pUserInfo           = CSingleton<CClient>.Instance.pUser.pUserInfo;

        m_lstShopPrice.Clear();
        m_lstShopPrice.AddRange( pShopControl.GetShopPriceList( stShopPrice.e_EtcType.character ) );
        // Sorting before filtering keeps the filtered list in character order.
        m_lstShopPrice.Sort( SortByOrder );

        if( CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero > stCharacterInfo.e_Gender.none ||
            CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero > stCardInfo.e_TankDeal.none   )
        {
            // Removing in place: i-- after RemoveAt makes the next pass re-read the entry that
            // slid into slot i, so no entry is skipped.
            for( int i = 0; i < m_lstShopPrice.Count; i++ )
            {
                stShopPrice sShopPrice          = m_lstShopPrice[i];
                stCharacterInfo sCharacterInfo  = pCharacterControl.GetCharacterInfo( sShopPrice.iBonus );

                // A filter value above none is active; an entry must match every active filter to
                // stay.
                if( CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero > stCharacterInfo.e_Gender.none )
                {
                    if( sCharacterInfo.eGender != CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero )
                    {
                        m_lstShopPrice.RemoveAt( i );
                        i--;
                        continue;
                    }
                }

                if( CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero > stCardInfo.e_TankDeal.none )
                {
                    if( sCharacterInfo.eTankDeal != CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero )
                    {
                        m_lstShopPrice.RemoveAt( i );
                        i--;
                        continue;
                    }
                }
            }
        }

        if( CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero == stCharacterInfo.e_Gender.none )
        {
            // With no gender filter the label shows a fixed text code; otherwise the code is a
            // base code plus the enum value minus one, so enum value 1 uses the base code itself
            // and value 2 uses the base plus 1.
            m_CUI.EditUILabelText( "txt_item_sort_hero", 10000509 );
        }
        else
        {
            m_CUI.EditUILabelText( "txt_item_sort_hero", 30020006 + ( (int)CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero - 1 ) );
        }

        if( CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero == stCardInfo.e_TankDeal.none )
        {
            m_CUI.EditUILabelText( "txt_item_sort_hero_job", 10000509 );
        }
        else
        {
            // Same base-plus-offset scheme as the gender label, with its own base code.
            m_CUI.EditUILabelText( "txt_item_sort_hero_job", 30010001 + ( (int)CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero - 1 ) );
        }

        // Grows only, so elements created for a longer earlier list are still visited below and
        // hidden.
        if( m_iMaxCount < m_lstShopPrice.Count )
        {
            m_iMaxCount = m_lstShopPrice.Count;
        }

        // Read before the loop, which may set the selection itself; a zero selection means nothing
        // was chosen, so the model must be shown.
        bool bShowModel = bInit || CSingleton<CGlobalUI>.Instance.m_iSelectShopHero == 0;

        int iTotalCount = 0;
        int iRecordCount = 0;
        int iColumCount = 0;
        int iSelectCharacterRecordIndex = 0;

        // Indices past the current list only hide their old element; shown entries fill rows of
        // six.
        for( int i = 0; i < m_iMaxCount; i++ )
        {
            // Element names end with the list position, not the shop index, so a given element
            // object shows different heroes as the filter changes.
            string strLast = i.ToString();

            stShopPrice sShopPrice = null;

            if( i < m_lstShopPrice.Count )
            {
                sShopPrice = m_lstShopPrice[i];
            }
            else
            {
                if( m_CUI.GetUI( m_CUI.SbString( "demong_hero_element(Clone)", strLast ) ) != null )
                {
                    m_CUI.ActiveUI( m_CUI.SbString( "demong_hero_element(Clone)", strLast ), false, false );
                }
                continue;
            }

            // Every sixth item starts a new record (row); iRecordCount is 1-based. Items 0 to 5 go
            // in record 1, columns 0 to 5, and item 6 starts record 2 at column 0.
            if( iTotalCount % 6 == 0 )
            {
                iRecordCount++;
                iColumCount = 0;

                // Row prefabs are created only when missing and are not hidden when the list
                // shrinks.
                if( null == m_CUI.GetUI( m_CUI.SbString( "demong_hero_cha_slot(Clone)", iRecordCount ) ) )
                {
                    GameObject obj = (GameObject)Instantiate( ResourceSwitcher.Load("Prefabs/demong_ui/demong_hero_cha_slot") );
                    m_CUI.AddDynamicUI( obj.transform, "shop_hero_set_grid", iRecordCount.ToString() );
                }
            }
            iTotalCount++;
            iColumCount++;

            int iIndex = sShopPrice.iIndex;

            if( null == m_CUI.GetUI( m_CUI.SbString( "demong_hero_element(Clone)", strLast ) ) )
            {
                newColume = UnityEngine.Object.Instantiate( goOrigin ) as GameObject;

                // Places the element in the column slot iColumCount - 1 of the current row.
                m_CUI.AddDynamicUI( newColume.transform, m_CUI.SbString( "cha_slot", iColumCount - 1, iRecordCount ), strLast );
            }
            else
            {
                m_CUI.ActiveUI( m_CUI.SbString( "demong_hero_element(Clone)", strLast ), true, false );
            }


            Component uiTransform = m_CUI.GetUIButton( m_CUI.SbString( "Btt_hero_Character", strLast ) );

            if( uiTransform != null )
            {
                UIDragScrollView uiDragScrollView =  uiTransform.GetComponent<UIDragScrollView>();

                if( uiDragScrollView != null )
                {
                    // Dragging the scroll view from a hero button is allowed only when no filter
                    // is active, matching the hidden scroll bar below.
                    uiDragScrollView.enabled = ( ( CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero == stCharacterInfo.e_Gender.none ) &&
                                                 ( CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero == stCardInfo.e_TankDeal.none ) );
                }
            }
            // With no selection, the first shown hero becomes selected; after a filter change this
            // picks the first hero that matches.
            if( CSingleton<CGlobalUI>.Instance.m_iSelectShopHero == 0 )
            {
                CSingleton<CGlobalUI>.Instance.m_iSelectShopHero = iIndex;
            }
            m_CUI.ActiveUI( m_CUI.SbString( "hero_icon_selected", strLast ), iIndex == CSingleton<CGlobalUI>.Instance.m_iSelectShopHero, false );

            if( iIndex == CSingleton<CGlobalUI>.Instance.m_iSelectShopHero )
            {
                // Zero-based row of the selected hero, used for the initial scroll position.
                iSelectCharacterRecordIndex = iRecordCount - 1;
            }
            
            m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_hero_Character", strLast ), this, UIButtonMessage.Trigger.OnClick );
            m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_hero_Character", strLast ), "EH_btn_select", UIButtonMessage.Trigger.OnClick );
            // The button carries the shop index so EH_btn_select can read it back.
            m_CUI.SetUIData( m_CUI.SbString( "Btt_hero_Character", strLast ), iIndex, UIButtonMessage.Trigger.OnClick );

            // Skin 0 gives the grid icon for the character.
            stSkin sSkinInfo = pCharacterControl.GetSkinInfo( sShopPrice.iBonus, 0 );


            m_CUI.EditUISprite( m_CUI.SbString( "hero_icon_character", strLast ), sSkinInfo.strIcon , null );

            // Heroes the user already owns are greyed out; others get their original colour back,
            // since elements are reused.
            if (pUserInfo.CheckCharacter(sShopPrice.iBonus))
            {
                m_CUI.SetColor(m_CUI.SbString("hero_icon_character", strLast), Color.gray, false);
                m_CUI.SetColor(m_CUI.SbString("hero_icon_mastery", strLast), Color.gray, false);
            }
            else
            {
                m_CUI.RevertOriginalColor(m_CUI.SbString("hero_icon_character", strLast), false);
                m_CUI.RevertOriginalColor(m_CUI.SbString("hero_icon_mastery", strLast), false);
            }
        }

        if( true == bShowModel )
        {
            ShowModel( CSingleton<CGlobalUI>.Instance.m_iSelectShopHero );
        }

        // Repositions the grid after elements were added or toggled.
        m_CUI.SetUIGridRepositionNow( "shop_hero_set_grid", true );

        if( bInit && CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero == stCharacterInfo.e_Gender.none &&
                     CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero == stCardInfo.e_TankDeal.none )
        {
            // Scrolls so the selected row is at the top, capped so the last four rows fill the
            // view. With a cell height of 100, 10 rows and the selection in row 8, y becomes 800
            // and is capped to 600.
            int iCellHeight         = (int)m_CUI.GetUIGridCellHeight( "shop_hero_set_grid" );
            Vector3 v3LastScrollPos = m_CUI.GetUIScrollViewLastPos( "shop_hero_set_panel" );

            v3LastScrollPos.y = (iSelectCharacterRecordIndex) * iCellHeight;

            int iMinimumValue = ( ( iCellHeight * iRecordCount ) - ( iCellHeight * 4 ) );

            if( v3LastScrollPos.y > iMinimumValue )
            {
                v3LastScrollPos.y = iMinimumValue;
            }

            m_CUI.SetUIScrollViewLastPos( "shop_hero_set_panel", v3LastScrollPos );
        }
        else if( CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero != stCharacterInfo.e_Gender.none ||
                 CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero != stCardInfo.e_TankDeal.none )
        {
            m_CUI.SetUIScrollViewLastPos( "shop_hero_set_panel", m_v3PanelPos );
        }

        // Started with every rebuild so the scroll view is pulled back inside its bounds after the
        // grid changed size.
        StartCoroutine( m_CUI.UIScrollViewRestrictWithinBoundsForce( "shop_hero_set_panel", 0.0f ) );

        m_CUI.ActiveUI( "select_hero_Scroll Bar", CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero == stCharacterInfo.e_Gender.none &&
                                                  CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero == stCardInfo.e_TankDeal.none, false );
    }

    /// <summary>
    /// Grid button handler: data is the clicked GameObject, and its stored data is the shop index
    /// set in InitScroll.
    /// </summary>
    private void EH_btn_select( object data )
    {
        if( null == m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) )
        {
            return;
        }

        int iIndex = (int)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );

        // Clicking the hero that is already selected does nothing.
        if( CSingleton<CGlobalUI>.Instance.m_iSelectShopHero == iIndex )
            return;

        CSingleton<CGlobalUI>.Instance.m_iSelectShopHero = iIndex;

        ShowModel( iIndex );
        // bInit is false, so this pass only moves the selection marker and does not reload the
        // model or scroll.
        StartCoroutine( InitScroll( 0.0f ) );
    }

    /// <summary>
    /// Fills the preview and info panel for shop entry iIndex: it replaces the current model with
    /// skin 0 of the entry's character and sets the gender, job, name and purchase controls.
    /// </summary>
    private void ShowModel( int iIndex )
    {
        const bool bActive = true;

        CLanguageControl    pLanguageControl    = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );
        CCharacterControl   pCharacterControl   = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
        CShopControl        pShopControl        = (CShopControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SHOP_CONTROL );

        stShopPrice sShopPrice  = pShopControl.GetShopInfo( iIndex );
        stSkin      sSkin       = pCharacterControl.GetSkinInfo( sShopPrice.iBonus, 0 );

        CVisualManager pVisualManager  = CSingleton<CVisualManager>.Instance;
        // The previous visual is switched off before the new character is loaded at
        // hero_model_pos.
        pVisualManager.OffSetUseVisual();
        
        StartCoroutine( m_CUI.LoadCharacter( 0.0f, "hero_model_pos", sSkin.iCharacterIndex, sSkin.strModel, this ) );

        m_CUI.ActiveUI( "hero_info", true, false );

        stCharacterInfo sCharacterInfo          = pCharacterControl.GetCharacterInfo( sShopPrice.iBonus );
        stCharacterInfo.e_Gender sprite_gender  = sCharacterInfo.eGender;

        // A hero with no gender uses the same mark as male.
        if( sprite_gender == stCharacterInfo.e_Gender.none || sprite_gender == stCharacterInfo.e_Gender.male )
        {
            m_CUI.EditUISprite( "image_hero_sex", "job_mark05", null );
        }
        else
        {
            m_CUI.EditUISprite( "image_hero_sex", "job_mark06", null );
        }

        // Press and release of the type button go to m_CUI handlers with the character index as
        // data, one link per trigger.
        m_CUI.EditButtonLinkScript( "Btt_char_ui_type", m_CUI, UIButtonMessage.Trigger.OnPress );
        m_CUI.EditButtonLinkFunction( "Btt_char_ui_type", "EH_btn_PressCharType", UIButtonMessage.Trigger.OnPress );
        m_CUI.SetUIData( "Btt_char_ui_type", sCharacterInfo.iIndex, UIButtonMessage.Trigger.OnPress );

        m_CUI.EditButtonLinkScript( "Btt_char_ui_type", m_CUI, UIButtonMessage.Trigger.OnRelease );
        m_CUI.EditButtonLinkFunction( "Btt_char_ui_type", "EH_btn_ReleaseCharType", UIButtonMessage.Trigger.OnRelease );
        m_CUI.SetUIData( "Btt_char_ui_type", sCharacterInfo.iIndex, UIButtonMessage.Trigger.OnRelease );

        // The job sprite name is built from the enum value, so each job value needs a matching
        // sprite name ending in that single digit.
        m_CUI.EditUISprite( "image_hero_job", "job_mark0" + (int)( sCharacterInfo.eTankDeal ), null );
        m_CUI.EditUILabelText( "txt_hero_name", sSkin.iNameCode);
        m_CUI.EditUILabelText( "txt_hero_option", sCharacterInfo.iCodeTankDeal);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        bool bCheck = pUserInfo.CheckCharacter(sCharacterInfo.iIndex);

        // Owned heroes show the message label in place of the buy button.
        if (bCheck)
        {
            m_CUI.ActiveUI("Btt_hero_cash01", false, false);
            m_CUI.ActiveUI("txt_hero_message", true, false);
            m_CUI.EditUILabelText("txt_hero_message", 10000026);
        }
        else
        {
            // The buy button appears only for entries marked sellable, and carries the whole price
            // entry for the buy handler.
            m_CUI.ActiveUI("Btt_hero_cash01", sShopPrice.bSellItem == bActive, false);
            m_CUI.EditButtonLinkScript("Btt_hero_cash01", this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction("Btt_hero_cash01", "EH_btn_BuyCharacter", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData("Btt_hero_cash01", sShopPrice, UIButtonMessage.Trigger.OnClick);

            m_CUI.EditUILabelText("txt_item_price_hero", m_CUI.InsertComma(sShopPrice.iPriceCash.ToString()));

            // Entries that are not for sale show the message label instead of the button.
            m_CUI.ActiveUI("txt_hero_message", !sShopPrice.bSellItem, false);
        }
    }

    /// <summary>
    /// After a purchase it rebuilds the grid so the new hero is greyed out, refreshes the cash
    /// label and shows a confirmation popup whose OK goes to RemovePopupUI.
    /// </summary>
    public void BuyAfterProcess( stShopPrice sShopPrice )
    {
        ResetDisplay();

        m_CUI.EditUILabelText( "txt_ruby_image002", m_CUI.InsertComma(CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash().ToString()) );

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_LANG_CONTROL );

        // For limited entries the name text contains a [value] placeholder, which is replaced with
        // the name of the first item in lstItem.
        if( sShopPrice.eEtcType == stShopPrice.e_EtcType.limited )
        {
            CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ITEM_CONTROL );
            stItemChaInfo sTiteChaInfo = pItemControl.GetItemChaInfo( sShopPrice.lstItem[0].iItemIndex );

            string strText = m_CUI.SbString( pLanguageControl.GetText( 10006043 ), "\n\n", pLanguageControl.GetText( sShopPrice.iCodeName ).Replace( "[value]", pLanguageControl.GetText( sTiteChaInfo.iCodeName ) ) );

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( strText, 0, "RemovePopupUI", m_CUI );
        }
        else
        {
            string strText = m_CUI.SbString( pLanguageControl.GetText( 10006043 ), "\n\n", pLanguageControl.GetText( sShopPrice.iCodeName ) );

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk( strText, 0, "RemovePopupUI", m_CUI );
        }

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // This button is shown only when iReturnCount is positive and the user owns more than five
        // characters.
        m_CUI.ActiveUI( "Btt_training_set", ( userInfo.iReturnCount > 0 && userInfo.GetCharacterCount() > 5  ), false );
    }

    /// <summary>
    /// Stores the unit whose visual Update spins.
    /// </summary>
    public void SetUnit( CUnit pUnit )
    {
        m_pUnit = pUnit;
    }

    /// <summary>
    /// Opens the gender filter popup once, then re-links its close button and one slot for each
    /// gender value from none to 2, three slots in all. Each slot is marked if it is the active
    /// filter and carries its enum value as data.
    /// </summary>
    private void EH_btn_sort_gender( object data )
    {
        string strLast = "gender_sort_slot";

        if( null == m_CUI.GetUI( "popup_hero_gender_sort_select_set(Clone)" + strLast ) )
        {
            GameObject obj = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/popup_hero_gender_sort_select_set" ) );
            m_CUI.AddDynamicUI( obj.transform, "Anchor", strLast );
            m_CUI.AddPopupUI( obj.name, CChildUI.EChildID.none );
        }

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close", strLast ), m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close", strLast ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

        for( stCharacterInfo.e_Gender eGenderTemp = stCharacterInfo.e_Gender.none; (int)eGenderTemp <= 2; eGenderTemp++ )
        {
            m_CUI.ActiveUI( m_CUI.SbString( "hero_gender_sort_selected", (byte)eGenderTemp, strLast ), eGenderTemp == CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero, false );

            m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_hero_gender_sort_slot", (byte)eGenderTemp, strLast ), this, UIButtonMessage.Trigger.OnClick );
            m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_hero_gender_sort_slot", (byte)eGenderTemp, strLast ), "EH_btn_select_sort_gender", UIButtonMessage.Trigger.OnClick );
            m_CUI.SetUIData( m_CUI.SbString( "Btt_hero_gender_sort_slot", (byte)eGenderTemp, strLast ), eGenderTemp, UIButtonMessage.Trigger.OnClick );
        }
    }

    /// <summary>
    /// Closes the popup and, only when the value changed, sets the filter, clears the selection to
    /// 0 and rebuilds, so the first matching hero becomes selected and shown.
    /// </summary>
    private void EH_btn_select_sort_gender( object data )
    {
        if( null == m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) )
        {
            return;
        }

        stCharacterInfo.e_Gender eGender = (stCharacterInfo.e_Gender)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );

        m_CUI.RemovePopupUI( "popup_hero_gender_sort_select_set(Clone)", true );

        if( CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero != eGender )
        {
            CSingleton<CGlobalUI>.Instance.m_eSortGenderShopHero = eGender;

            CSingleton<CGlobalUI>.Instance.m_iSelectShopHero = 0;

            ResetDisplay();
        }
    }

    /// <summary>
    /// Same as the gender popup, for the m_eSortTankDealShopHero filter with values from none up to
    /// 4, five slots in all.
    /// </summary>
    private void EH_btn_sort_job( object data )
    {
        string strLast = "job_sort_slot";

        if( null == m_CUI.GetUI( "popup_hero_job_sort_select_set(Clone)" + strLast ) )
        {
            GameObject obj = (GameObject)Instantiate( ResourceSwitcher.Load( "Prefabs/demong_ui/popup_hero_job_sort_select_set" ) );
            m_CUI.AddDynamicUI( obj.transform, "Anchor", strLast );
            m_CUI.AddPopupUI( obj.name, CChildUI.EChildID.none );
        }

        m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_close", strLast ), m_CUI, UIButtonMessage.Trigger.OnClick );
        m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_close", strLast ), "RemovePopupUI", UIButtonMessage.Trigger.OnClick );

        for( stCardInfo.e_TankDeal eTankDealTemp = stCardInfo.e_TankDeal.none; (int)eTankDealTemp < 5; eTankDealTemp++ )
        {
            m_CUI.ActiveUI( m_CUI.SbString( "hero_job_sort_selected", (byte)eTankDealTemp, strLast ), eTankDealTemp == CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero, false );

            m_CUI.EditButtonLinkScript( m_CUI.SbString( "Btt_hero_job_sort_slot", (byte)eTankDealTemp, strLast ), this, UIButtonMessage.Trigger.OnClick );
            m_CUI.EditButtonLinkFunction( m_CUI.SbString( "Btt_hero_job_sort_slot", (byte)eTankDealTemp, strLast ), "EH_btn_select_sort_job", UIButtonMessage.Trigger.OnClick );
            m_CUI.SetUIData( m_CUI.SbString( "Btt_hero_job_sort_slot", (byte)eTankDealTemp, strLast ), eTankDealTemp, UIButtonMessage.Trigger.OnClick );
        }
    }

    /// <summary>
    /// Same as the gender handler: closes the popup, and on a change sets the filter, clears the
    /// selection and rebuilds.
    /// </summary>
    private void EH_btn_select_sort_job( object data )
    {
        if( null == m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick ) )
        {
            return;
        }

        stCardInfo.e_TankDeal eTankDeal = (stCardInfo.e_TankDeal)m_CUI.GetUIData( ((GameObject)data).name, UIButtonMessage.Trigger.OnClick );

        m_CUI.RemovePopupUI( "popup_hero_job_sort_select_set(Clone)", true );

        if( CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero != eTankDeal )
        {
            CSingleton<CGlobalUI>.Instance.m_eSortTankDealShopHero = eTankDeal;

            CSingleton<CGlobalUI>.Instance.m_iSelectShopHero = 0;

            ResetDisplay();
        }
    }
}
