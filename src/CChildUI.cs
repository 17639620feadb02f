/*
 * Base MonoBehaviour for child UI panels. It holds a CUI reference set through SetUI and offers
 * two overridable hooks, NetworkMessageParser and Escape. It also builds the tab bars of the
 * event, shop and collection popups and runs the purchase flows for pets, characters, skins and
 * special shop items. Each purchase runs in two steps: an EH_btn_Buy* handler creates or reuses a
 * popup prefab, fills it, and links its confirm button to a matching ...OK handler, with the shop
 * index stored as button data; the OK handler looks the price up again, checks the balance,
 * charges locally and calls BuySuccessProcess. Some paths first post a form to the account server
 * and finish in a Response* callback. Those callbacks depend on the m_Temp*, m_biTemp*,
 * m_iShopItem and m_iSlot fields written before the request.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using ScottGarland;

/// <summary>
/// Subclasses override NetworkMessageParser and Escape. Every other method here works through
/// m_CUI, so a subclass must have SetUI called on it before any builder or button handler runs.
/// </summary>
public class CChildUI : MonoBehaviour
{
    /// <summary>
    /// Set only by SetUI. No method in this class checks it for null before use.
    /// </summary>
    protected CUI m_CUI;
    /// <summary>
    /// Item index whose local count EH_btn_BuyPetOK lowered before sending the itemremove request.
    /// ResponseItemRemovePet adds m_biTempCost back to this index when the server reports a
    /// failure.
    /// </summary>
    private int m_iTempItemIndex;
    /// <summary>
    /// Secondary item index that EH_btn_BuyPetOK draws from before the main cost item: 0 for
    /// magomarble, 899991 for honorstone, 899987 for guildmedal, 0 for the other cost types.
    /// ResponseItemRemovePet restores this item on failure.
    /// </summary>
    private int m_iTempItemClientIndex;
    /// <summary>
    /// Amount taken from the secondary item in EH_btn_BuyPetOK. It is restored through int.Parse of
    /// its string form, so the restore path needs it to fit in an int.
    /// </summary>
    private BigInteger m_biTempClientCost = 0;
    /// <summary>
    /// Amount taken from the main cost item just before the itemremove request. It is restored on
    /// failure the same way as m_biTempClientCost.
    /// </summary>
    private BigInteger m_biTempCost = 0;

    /// <summary>
    /// Shop entry that ResponseItemRemovePet passes to BuySuccessProcess once the server confirms.
    /// EH_btn_BuyPetOK sets it to null before any check and assigns it only when it sends the
    /// request.
    /// </summary>
    private stShopPrice m_TempPetShopPrice;

    /// <summary>
    /// m_iShopItem and m_iSlot are saved by EH_btn_BuySpecialOK so that the ticket callbacks can
    /// call BuyAfterSpecialOK with the same shop item and slot after the asynchronous reply.
    /// </summary>
    private int m_iShopItem;
    private int m_iSlot;

    /// <summary>
    /// Returns null when the CGamePlay singleton does not exist. The callers in this class (the
    /// 20005 label in EH_btn_BuySpecial and the 410002 reward in BuyAfterSpecialOK) cast the result
    /// and use it without a null check.
    /// </summary>
    public CManager Manager(CManager.EManagerID eManagerID)
    {
        if (CSingletonMono<CGamePlay>.Instance == null) return null;

        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    /// <summary>
    /// Keys used with m_CUI.GetChildUI and AddPopupUI. Members take implicit values from their
    /// position, so inserting a member anywhere but the end renumbers every member after it.
    /// </summary>
    public enum EChildID
    {
        /// <summary>
        /// Passed to AddPopupUI for every purchase popup created dynamically in this class.
        /// </summary>
        none,
        selectMission,
        option,
        shopPackage,
        shopCash,
        shopHero,
        shopSpecial,
        shopEquip,
        shopDay,
        shopCostume,
        shopDiamond,
        shopOblivion,
        equipBox,
        buyPoint,
        buyGold,
        buyCash,
        missionMark,
        eventSpecial,
        pvpmatch,
        chaosmatch,
        formation,
        result,
        sweep,
        challengeReady,
        pvpReady,
        timeDungeon,
        mail,
        questReward,
        teamBuff,
        k_coin,
        character,
        dailyCheck,
        selectLanguage,
        selectNation,
        azit,
        teamInfo,
        goReturn,
        goDungeon,
        goDungeonDetail,
        offline,
        chargeTicket,
        pvpTicket,
        chaosTicket,
        stageRank,
        sleep,
        eventItem,
        eventLink,
        eventAccident,
        eventComeback,
        eventNewbie,
        eventBuy,
        eventWeek,
        eventWorldCup,
        eventSkin,
        eventQuest,
        eventDice,
        eventValentine,
        eventBuyDouble,
        selectServer,
        friend,
        friendChat,
        friendSummon,
        training,
        guild,
        guildInfo,
        guildRaid,
        guildRaidBoss,
        guildWar,
        guildWarReady,
        guildWarFormation,
        guildWarMember,
        guildWarTime,
        guildSkill,
        guildSkillHelp,
        guildSkillContribute,
        guildSkillSpirit,
        guildSkillReserve,
        guildSkillTime,
        guildShop,
        help,
        comic,
        selectAccount,
        pvpTime,
        guildCoop,
        guildCoopFormation,
        guildCoopTime,
        guildCoopRank,
        guildCoopTicket,
        guildCoopReward,
        eventNormal,
        eventNewbieGrowup,
        eventComebackGrowup,
        packageAds,
        eventXiaoPiece,
        eventDubhePiece,
        strategy,
        guildNewRaid,
        guildNewRaidBoss,
        guildNewRaidSaveTeam,
        guildRelic,
        guildNewRaidRank,
        guildNewRaidReward,
        guildartifactHelp,
        soundEditor,
        guildMark,
        returnreserve,
        returnreserveticket,
        collectionEmblem,
        collectionArtifact,
        eventHalloween,
        eventLoginSeven,
    };

    //* ============================================================================== *//
    //* NetworkMessageParser *//
    //* ============================================================================== *//
    #region NetworkMessageParser
    public virtual void NetworkMessageParser(ChatServer.CChatPacket.SUB sub, PKS_PACKET packet)
    {

    }
    #endregion

    //* ============================================================================== *//
    //* Escape *//
    //* ============================================================================== *//
    #region Escape
    public virtual bool Escape()
    {
        // Default hook: it returns false and has no side effects. Panels that override it supply
        // their own handling.
        return false;
    }
    #endregion

    //* ============================================================================== *//
    //* SetUI *//
    //* ============================================================================== *//
    #region SetUI
    public void SetUI(CUI ui)
    {
        // Must run before any other method of this class, because all of them dereference m_CUI.
        this.m_CUI = ui;
    }
    #endregion

    //* ============================================================================== *//
    //* CommonEventUI *//
    //* ============================================================================== *//
    #region CommonEventUI
    public void CommonEventUI(CGlobalUI.e_EventTab eEventTab)
    {
        // Suffix passed to SbString with each base widget name, so that the widgets of this event
        // popup are addressed by their suffixed names.
        string strIndex = "_total";

        // Each button is linked in two calls, first to the target script and then to a method name
        // on that script. Here the close button calls RemovePopupUI on m_CUI.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI",
            UIButtonMessage.Trigger.OnClick);

        // The daily control supplies two things: its dicTotalEvent field, whose keys drive the
        // loop, and GetTotalEventList, whose keys decide which tabs survive.
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        // Filter for the loop below. A tab that is present in the field but missing from this
        // dictionary is still wired, and then removed.
        Dictionary<CGlobalUI.e_EventTab, stTotalEvent> dicTotalEvent = pDailyControl.GetTotalEventList();

        int iCount = 0;
        // Runs once per tab key in the control's field. The widgets of each tab carry a second
        // suffix made from the tab's enum name.
        foreach (CGlobalUI.e_EventTab eTab in pDailyControl.dicTotalEvent.Keys)
        {
            // For a tab whose ToString is X, widgets are addressed with "_X" and then "_total"
            // appended to the base name.
            string strIndex2 = "_"+eTab.ToString();
            // Only the tab equal to eEventTab gets its content set and its selected highlight
            // shown; every other tab in the loop is hidden.
            m_CUI.ActiveUI(m_CUI.SbString("event_set", strIndex2, strIndex), eEventTab == eTab, false);
            m_CUI.ActiveUI(m_CUI.SbString("seleted_event_tab", strIndex2, strIndex), eEventTab == eTab, false);

            // The tab button is linked to m_CUI, and the method it calls is the name stored in
            // strFunc of that tab's entry. Which handler runs is therefore data-driven.
            m_CUI.EditButtonLinkScript(m_CUI.SbString("event_tab", strIndex2, strIndex), m_CUI,
                UIButtonMessage.Trigger.OnClick);
            // Indexes dicTotalEvent directly with the loop key, which always exists because the
            // loop enumerates that dictionary's own keys.
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("event_tab", strIndex2, strIndex), pDailyControl.dicTotalEvent[eTab].strFunc,
                UIButtonMessage.Trigger.OnClick);



            // Removal happens after the linking above. The tab's button is destroyed when
            // GetTotalEventList does not contain this tab.
            if (!dicTotalEvent.ContainsKey(eTab))
            {
                m_CUI.RemoveDynamicUI(m_CUI.SbString("event_tab", strIndex2, strIndex), true);
            }

            iCount++;
        }


        // Runs after the loop so that the scroll view and grid reflow the tabs left after
        // removals, closing any gaps.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_event_tab_panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_event_tab_grid", strIndex));
    }
    #endregion

    //* ============================================================================== *//
    //* CommonShopUI *//
    //* ============================================================================== *//
    #region CommonShopUI
    public void CommonShopUI(CGlobalUI.e_ShopTab eShopTap)
    {
        // Compared with the IsSummonFree results below.
        bool bTrue = true;

        // Every shop tab button is linked to m_CUI and calls an EH_btn_GoShop* handler there, so
        // switching tabs is handled by m_CUI rather than by this class.
        m_CUI.EditButtonLinkScript("Btt_close_shop_set", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_close_shop_set", "RemovePopupUI",
            UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_shop_tab_event", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_event", "EH_btn_GoShopPackage",
            UIButtonMessage.Trigger.OnClick);


        m_CUI.EditButtonLinkScript("Btt_shop_tab_hero", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_hero", "EH_btn_GoShopHero",
            UIButtonMessage.Trigger.OnClick);


        m_CUI.EditButtonLinkScript("Btt_shop_tab_artifact", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_artifact", "EH_btn_GoShopArtifact",
            UIButtonMessage.Trigger.OnClick);


        m_CUI.EditButtonLinkScript("Btt_shop_tab_ruby", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_ruby", "EH_btn_GoShopCash",
            UIButtonMessage.Trigger.OnClick);


        m_CUI.EditButtonLinkScript("Btt_shop_tab_special", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_special", "EH_btn_GoShopSpecial",
            UIButtonMessage.Trigger.OnClick);


        m_CUI.EditButtonLinkScript("Btt_shop_tab_equip", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_equip", "EH_btn_GoShopEquip",
            UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript("Btt_shop_tab_30day", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_30day", "EH_btn_GoShopDay",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript("Btt_shop_tab_costume", m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_shop_tab_costume", "EH_btn_GoShopCostume",
            UIButtonMessage.Trigger.OnClick);

        // Used only to decide whether the diamond button is visible.
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        // The diamond balance button opens the diamond shop through m_CUI, and it is shown only
        // when GetActiveDiamond is true.
        m_CUI.EditButtonLinkScript("Btt_diamond_num_set", m_CUI,
              UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("Btt_diamond_num_set", "EH_btn_GoShopDiamond",
            UIButtonMessage.Trigger.OnClick);

        m_CUI.ActiveUI("Btt_diamond_num_set", pShopControl.GetActiveDiamond(), false);


        // Exactly one of these seven highlights is on when eShopTap matches one of the seven tabs
        // listed. This method toggles no highlight or content set for the artifact tab.
        m_CUI.ActiveUI("seleted_tab_hero", eShopTap == CGlobalUI.e_ShopTab.hero, false);
        m_CUI.ActiveUI("seleted_tab_ruby", eShopTap == CGlobalUI.e_ShopTab.cash, false);
        m_CUI.ActiveUI("seleted_tab_special", eShopTap == CGlobalUI.e_ShopTab.special, false);
        m_CUI.ActiveUI("seleted_tab_equip", eShopTap == CGlobalUI.e_ShopTab.equip, false);
        m_CUI.ActiveUI("seleted_tab_event", eShopTap == CGlobalUI.e_ShopTab.package, false);
        m_CUI.ActiveUI("seleted_tab_30day", eShopTap == CGlobalUI.e_ShopTab.day, false);
        m_CUI.ActiveUI("seleted_tab_costume", eShopTap == CGlobalUI.e_ShopTab.costume, false);


        // Content sets follow the same tab. The package tab shows two sets (button set and S set),
        // and the equip tab also shows its own button set further down.
        m_CUI.ActiveUI("shop_hero_set", eShopTap == CGlobalUI.e_ShopTab.hero, false);
        m_CUI.ActiveUI("shop_ruby_set", eShopTap == CGlobalUI.e_ShopTab.cash, false);
        m_CUI.ActiveUI("shop_special_set", eShopTap == CGlobalUI.e_ShopTab.special, false);
        m_CUI.ActiveUI("shop_equip_set", eShopTap == CGlobalUI.e_ShopTab.equip, false);
        //Daily Package
        m_CUI.ActiveUI("shop_package_Btt_set", eShopTap == CGlobalUI.e_ShopTab.package, false);
        m_CUI.ActiveUI("shop_package_S_set", eShopTap == CGlobalUI.e_ShopTab.package, false);

        //30day Package
        m_CUI.ActiveUI("shop_package_30day_set", eShopTap == CGlobalUI.e_ShopTab.day, false);

        m_CUI.ActiveUI("shop_costume_set", eShopTap == CGlobalUI.e_ShopTab.costume, false);

        m_CUI.ActiveUI("shop_equip_Btt_set", eShopTap == CGlobalUI.e_ShopTab.equip, false);

        // Balances are shown with thousands separators from InsertComma, for example 1234567 as
        // 1,234,567.
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
     
        m_CUI.EditUILabelText("txt_diamond_image002", m_CUI.InsertComma(pUserInfo.GetDiamond().ToString()));
        m_CUI.EditUILabelText("txt_ruby_image002", m_CUI.InsertComma(pUserInfo.GetCash().ToString()));

        // "Free" badges appear on the artifact and equip tabs when IsSummonFree returns true for
        // the keys "relric" and "equip".
        m_CUI.ActiveUI("Label_tab_artifact_free", pUserInfo.IsSummonFree("relric") == bTrue, false);
        m_CUI.ActiveUI("Label_tab_equip_free", pUserInfo.IsSummonFree("equip") == bTrue, false);
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The terms label is shown only when the language option is LANG_KOR.
        m_CUI.ActiveUI("Label_terms_kor01", pOptionControl.eLang == COptionControl.E_LANG.LANG_KOR, false);
    }
    #endregion

    //* ============================================================================== *//
    //* CommonCollectionUI *//
    //* ============================================================================== *//
    #region CommonCollectionUI
    public void CommonCollectionUI(CGlobalUI.e_CollectionTab eCollectionTab)
    {
        bool bTrue = true;
        // Suffix for every widget of the collection popup.
        string strIndex = "_collection";

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_team", strIndex), m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_team", strIndex), "RemovePopupUI",
            UIButtonMessage.Trigger.OnClick);

        // The emblem and artifact tabs call their own Go handlers on m_CUI, while the skin tab
        // calls EH_btn_SelectTab. Each tab also gets its e_CollectionTab value as click data, for
        // the handler to read.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Tab_team_emblem", strIndex), m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Tab_team_emblem", strIndex), "EH_btn_GoCollectionEmblem",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Tab_team_emblem", strIndex), CGlobalUI.e_CollectionTab.emblem, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Tab_team_skin", strIndex), m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Tab_team_skin", strIndex), "EH_btn_SelectTab",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Tab_team_skin", strIndex), CGlobalUI.e_CollectionTab.skin, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Tab_team_artifact", strIndex), m_CUI,
            UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Tab_team_artifact", strIndex), "EH_btn_GoCollectionArtifact",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Tab_team_artifact", strIndex), CGlobalUI.e_CollectionTab.artifact, UIButtonMessage.Trigger.OnClick);

        // The boss tab has a highlight and a content set toggled here, but no button is linked for
        // it in this method.
        m_CUI.ActiveUI(m_CUI.SbString("Background_tab_team_info_select", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.boss, false);
        m_CUI.ActiveUI(m_CUI.SbString("Background_tab_team_emblem_select", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.emblem, false);
        m_CUI.ActiveUI(m_CUI.SbString("Background_tab_team_skin_select", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.skin, false);
        m_CUI.ActiveUI(m_CUI.SbString("Background_tab_team_artifact_select", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.artifact, false);


        m_CUI.ActiveUI(m_CUI.SbString("team_info_set", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.boss, false);
        m_CUI.ActiveUI(m_CUI.SbString("team_emblem_set", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.emblem, false);
        m_CUI.ActiveUI(m_CUI.SbString("team_skin_set", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.skin, false);
        m_CUI.ActiveUI(m_CUI.SbString("team_artifact_set", strIndex), eCollectionTab == CGlobalUI.e_CollectionTab.artifact, false);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Same free badge as in the shop tab bar, addressed with the collection suffix.
        m_CUI.ActiveUI(m_CUI.SbString("Label_tab_artifact_free", strIndex), pUserInfo.IsSummonFree("relric") == bTrue, false);
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuyPet *//
    //* ============================================================================== *//
    #region EH_btn_BuyPet
    private void EH_btn_BuyPet(object data)
    {
        // data is the clicked GameObject, and its name is the key for the data stored on it. A
        // button with no data stored ends the handler.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        // The stored data must be a stShopPrice. The tab buttons that lead here set this data.
        stShopPrice stShopPrice = (stShopPrice)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strIndex = "_pet";
        // Instantiate appends "(Clone)" to the prefab name, so this lookup finds the popup from an
        // earlier open and reuses it instead of creating a second one.
        if (m_CUI.GetUI(m_CUI.SbString("popup_buy_pet_Panel(Clone)", strIndex)) == null)
        {
            GameObject popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_pet_Panel"));
            // Attaches the popup under "Anchor" with the "_pet" suffix and registers it as a
            // popup, so RemovePopupUI can close it by its suffixed name.
            m_CUI.AddDynamicUI(popup.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(popup.name, CChildUI.EChildID.none);
        }

        // Entry 0 of lstItem is taken as the pet item, so this entry needs at least one item.
        int iItemIndex = stShopPrice.lstItem[0].iItemIndex;
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        // Two lookups: item index to item pet info, then the pet index in it to the pet info. The
        // pet info carries the cost and its type.
        stItemPetInfo stItemPetInfo = pItemControl.GetItemPetInfo(iItemIndex);

        CPetControl pPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        stPetInfo stPetInfo = pPetControl.GetPetInfo(stItemPetInfo.iPetIndex);

        // Linked to this component, not to m_CUI, because EH_btn_BuyPetOK is a private method of
        // this class. The shop index goes in data and the pet info in data2; the OK handler needs
        // both.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strIndex), "EH_btn_BuyPetOK",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strIndex), stShopPrice.iIndex, UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2(m_CUI.SbString("Btt_shop_buy_item", strIndex), stPetInfo, UIButtonMessage.Trigger.OnClick);


        // The price shown and checked is the pet's lBuycost, not a price field of the shop entry.
        long lCost = stPetInfo.lBuycost;

        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strIndex), m_CUI.InsertComma(lCost.ToString()));

        long lPriceValue = lCost;
        // Default balance for cost types that the switch does not list. biReturn is saturated into
        // a long by ReturnToLong.
        long lUserOwnPetCost = ReturnToLong(CSingleton<CClient>.Instance.pUser.pUserInfo.biReturn.ToString());
        // Each case picks the currency sprite and replaces the balance with the matching item
        // count or cash. magotear also rewrites the cost label with InsertAlphabet formatting in
        // place of commas.
        switch (stPetInfo.iBuytype)
        {
            case CPetControl.e_PetCostType.magomarble: //"Marble"
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "material_image300");
                lUserOwnPetCost = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(899993);
                break;
            case CPetControl.e_PetCostType.honorstone: //"Rage Reward"
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "material_image00");
                lUserOwnPetCost = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(899992);
                break;
            case CPetControl.e_PetCostType.guildmedal: //"Guild Medal"
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "decoration_small");
                lUserOwnPetCost = CSingleton<CClient>.Instance.pUser.pUserInfo.GetItemCount(899988);
                break;
            case CPetControl.e_PetCostType.magotear: //"Artifact"
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "material_image103");
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strIndex), m_CUI.InsertAlphabet(lCost.ToString(),0,false));
                lUserOwnPetCost = ReturnToLong(CSingleton<CClient>.Instance.pUser.pUserInfo.biReturn.ToString());
                break;
            case CPetControl.e_PetCostType.ruby: //"Ruby"
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "cash02");
                lUserOwnPetCost = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash();
                break;
        }

        // The buy button is enabled only when the balance covers the cost. For example, with a
        // cost of 500, a balance of 499 disables it and a balance of 500 enables it.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_shop_buy_item", strIndex), lUserOwnPetCost >= lPriceValue, false);


        m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strIndex), stItemPetInfo.strIcon);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stItemPetInfo.iCodeName);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // The paid package tied to this pet. Its index goes on the money button, whose click is
        // handled by EH_btn_Buy.
        stShopPrice pPackage = pShopControl.GetShopPetSet(stShopPrice);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), "EH_btn_Buy",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), pPackage.iIndex, UIButtonMessage.Trigger.OnClick);


        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);


        m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot02", strIndex), stItemPetInfo.strIcon);
        // The package name text contains the token "[value]", which is replaced by the localized
        // pet name.
        m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_name", strIndex), pLangControl.GetText(pPackage.iCodeName).Replace("[value]",pLangControl.GetText(stItemPetInfo.iCodeName)));

        // The package description starts with the pet name. The loop starts at 1, so entry 0 of
        // the package list is not listed again.
        string strItemName = pLangControl.GetText(stItemPetInfo.iCodeName);
        for (int i = 1; i < pPackage.lstItem.Count; i++)
        {
            stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(pPackage.lstItem[i].iItemIndex);
            // The eight listed item indices add only their name, with no count. The four ending in
            // 002 also add a line with texts 32201454 and 32201455 in parentheses.
            if (pPackage.lstItem[i].iItemIndex == 519001 || pPackage.lstItem[i].iItemIndex == 519002 || pPackage.lstItem[i].iItemIndex == 538001 || pPackage.lstItem[i].iItemIndex == 538002 || pPackage.lstItem[i].iItemIndex == 539001 || pPackage.lstItem[i].iItemIndex == 539002 || pPackage.lstItem[i].iItemIndex == 540001 || pPackage.lstItem[i].iItemIndex == 540002)
            {
                strItemName += "\n" + pLangControl.GetText(stEtcInfo.iCodeName);
                if (pPackage.lstItem[i].iItemIndex == 519002 || pPackage.lstItem[i].iItemIndex == 538002 || pPackage.lstItem[i].iItemIndex == 539002 || pPackage.lstItem[i].iItemIndex == 540002)
                {
                    strItemName += "\n(" + pLangControl.GetText(32201454) + ", " + pLangControl.GetText(32201455) + ")";
                }
            }
            else
            {
                // Any other item adds a line with its name and comma-formatted count, for example
                // "\nName x1,500" for a count of 1500.
                strItemName += "\n" + pLangControl.GetText(stEtcInfo.iCodeName) + " x" + m_CUI.InsertComma(pPackage.lstItem[i].iItemCount.ToString());
            }
        }
        m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_exp", strIndex), strItemName);

        string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
        // The check is case-sensitive on "ko", "kr", "KO" and "KR" as substrings. A match picks
        // the *Kor price fields; otherwise the default price fields are used.
        if (strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR"))
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price", strIndex), pPackage.strPriceCodeKor);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price_num", strIndex), pPackage.strPriceMoneyKor);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price", strIndex), pPackage.strPriceCode);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price_num", strIndex), pPackage.strPriceMoney);
        }
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuyPetOK *//
    //* ============================================================================== *//
    #region EH_btn_BuyPetOK
    protected long ReturnToLong(string strValue)
    {
        // Turns a numeric string, here a BigInteger printed with ToString, into a long by
        // saturating. A value that fits parses as is; a string that fails to parse and starts with
        // "-" becomes long.MinValue; any other failing string becomes long.MaxValue. For example,
        // a 25-digit positive value becomes long.MaxValue, so it still compares as at least any
        // long cost.
        long lValue;
        if (long.TryParse(strValue, out lValue)) return lValue;
        return strValue.StartsWith("-") ? long.MinValue : long.MaxValue;
    }

    private void EH_btn_BuyPetOK(object data)
    {
        // The handler needs both the shop index in data and the pet info in data2; both are
        // written by EH_btn_BuyPet.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        // Debounce: a press within 0.1 seconds of unscaled time after the last recorded press on
        // the same object is ignored. The current press is then recorded.
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f) return;
        m_CUI.SetUserPressedTime(((GameObject)data).name);

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        stPetInfo stPetInfo = (stPetInfo)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // The price entry is looked up again from the stored index rather than passed as an
        // object.
        stShopPrice stShopPrice = pShopControl.GetShopCash(iIndex);

        // Cleared before the index check, so a stale entry from an earlier purchase cannot reach
        // ResponseItemRemovePet.
        m_TempPetShopPrice = null;
        if (stShopPrice.iIndex == 0) return;

        string strIndex = "_pet";
        // The popup closes before the balance checks, so a failing check leaves no purchase popup
        // open.
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_pet_Panel(Clone)", strIndex), true);

        long lCost = stPetInfo.lBuycost;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Defaults, used as they are by cost types the switch does not list: balance from
        // biReturn, main item 899993, no secondary item, no item payment.
        long lUserCost = ReturnToLong(pUserInfo.biReturn.ToString());
        int iItemIndex = 899993;
        int iClientItemIndex = 0;
        bool bUseItem = false;

        // Item-based cost types (magomarble, honorstone, guildmedal) set bUseItem and name the
        // item to charge plus a secondary item to use first. magotear and ruby only set the
        // balance.
        switch (stPetInfo.iBuytype)
        {
            case CPetControl.e_PetCostType.magomarble: // marble
                lUserCost = pUserInfo.GetItemCount(899993);
                iItemIndex = 899993;
                iClientItemIndex = 0;
                bUseItem = true;
                break;

            case CPetControl.e_PetCostType.honorstone: // rage reward
                lUserCost = pUserInfo.GetItemCount(899992);
                iItemIndex = 899992;
                iClientItemIndex = 899991;
                bUseItem = true;
                break;

            case CPetControl.e_PetCostType.guildmedal: // guild medal
                lUserCost = pUserInfo.GetItemCount(899988);
                iItemIndex = 899988;
                iClientItemIndex = 899987;
                bUseItem = true;
                break;
            case CPetControl.e_PetCostType.magotear:
                lUserCost = ReturnToLong(pUserInfo.biReturn.ToString());
                break;
            case CPetControl.e_PetCostType.ruby:

                lUserCost = pUserInfo.GetCash();
                break;
        }

        // Ruby shortfalls open the need-cash popup. Other cost types return silently when the
        // balance is below the cost.
        if (stPetInfo.iBuytype == CPetControl.e_PetCostType.ruby)
        {
            if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() < lCost)
            {
                m_CUI.OpenNeedCashPopup();
                return;
            }
        }
        else
        {
            if (lUserCost < lCost) return;
        }

        m_iTempItemClientIndex = iClientItemIndex;
        // Pays from the secondary item first. lTempPay works out to the smaller of the cost and
        // the count held. For example, with cost 100 and 30 held: pay 30, remove 30, cost left 70.
        // With 150 held: pay 100, and the cost left becomes 100 - 150 = -50.
        CItem pClientItem = pUserInfo.GetItem(iClientItemIndex);
        if (pClientItem != null)
        {
            long lTempCost = pClientItem.iItemCount;
            long lTempPay = lCost;
            if (lCost - lTempCost > 0)
            {
                lTempPay = lCost - (lCost - lTempCost);
            }

            // Recorded for ResponseItemRemovePet, which adds it back if the server rejects the
            // removal.
            m_biTempClientCost = lTempPay;
            pUserInfo.RemoveItem(iClientItemIndex, (int)lTempPay);

            lCost -= (int)lTempCost;
        }

        // With item payment, a positive remaining cost is charged from the main item, while a
        // remaining cost of zero or less completes at once through BuySuccessProcess without a
        // request.
        if (bUseItem)
        {
            if (lCost > 0)
            {
                // The local count drops before the request is sent. m_biTempCost and
                // m_iTempItemIndex let the failure path restore it.
                m_biTempCost = lCost;
                m_iTempItemIndex = iItemIndex;
                CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iItemIndex, pUserInfo.GetItemCount(iItemIndex) - (int)lCost);
                // itemremove request with the user sequence, item index and remaining cost. The
                // reply arrives in ResponseItemRemovePet, which reads m_TempPetShopPrice set on
                // the next lines.
                WWWForm pWWWForm_1 = new WWWForm();
                pWWWForm_1.AddField("cmd", "itemremove");
                pWWWForm_1.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                pWWWForm_1.AddField("itemindex", iItemIndex);
                pWWWForm_1.AddField("count", lCost.ToString());
                m_TempPetShopPrice = stShopPrice;
                CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm_1.data, ResponseItemRemovePet, false, 35000, 0f));
                // Shows an empty blocking popup while the request is pending.
                // ResponseItemRemovePet closes it first thing.
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
            }
            else
            {
                m_CUI.BuySuccessProcess(stShopPrice, "EH_btn_BuyPetOK");
            }
        }
        else
        {

            // Non-item payment is charged locally with no request: magotear subtracts the cost
            // from the return balance through AddReturn with a negative amount, and ruby subtracts
            // cash and reports the buyItem and useRuby quest actions.
            if (stPetInfo.iBuytype == CPetControl.e_PetCostType.magotear)
            {
                pUserInfo.AddReturn(lCost * -1);
            }
            else if (stPetInfo.iBuytype == CPetControl.e_PetCostType.ruby)
            {
                pUserInfo.AddCash(lCost * -1);
                pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, stShopPrice.iIndex, 0, 0, 0, 0, 0, 0, false);
                pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, (int)lCost, 0, 0, 0, 0, 0, 0, 0, 0, false);
            }

            m_CUI.BuySuccessProcess(stShopPrice, "EH_btn_BuyPetOK");
        }
    }
    #endregion

    //* ============================================================================== *//
    //* ResponseItemRemovePet *//
    //* ============================================================================== *//
    #region ResponseItemRemovePet
    void ResponseItemRemovePet(string data)
    {
        // Closes the blocking popup opened before the request.
        m_CUI.EH_btn_popup_empty();
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(data);

        int iResultCode = 0;
        int iItemIndex = 0;
        int iItemCount = 0;

        // Walks every element of every top-level node and overwrites the three values each time,
        // so only the last element's values are used.
        for (int i = 0; i < jsonNode.Count; ++i)
        {
            for (int j = 0; j < jsonNode[i].Count; ++j)
            {
                iResultCode = int.Parse(jsonNode[i][j]["iResultCode"]);
                iItemIndex = int.Parse(jsonNode[i][j]["iItemIndex"]);
                iItemCount = int.Parse(jsonNode[i][j]["iItemCount"]);
            }
        }

        // Result code 1 means success: the server's count for the item replaces the local one, and
        // the purchase completes with the shop entry saved before the request.
        if (iResultCode == 1)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iItemIndex, (int)iItemCount);
            m_CUI.BuySuccessProcess(m_TempPetShopPrice, "EH_btn_BuyPetOK");
        }
        else
        {
            // On any other code, both local deductions are undone: the secondary item gets
            // m_biTempClientCost back if it still exists, and the main item gets m_biTempCost
            // back. For example, a count of 200 lowered to 130 returns to 200.
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            CItem pItem = pUserInfo.GetItem(m_iTempItemClientIndex);
            if (pItem != null) CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(m_iTempItemClientIndex, pItem.iItemCount + int.Parse(m_biTempClientCost.ToString()));

            CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(m_iTempItemIndex, (int)pUserInfo.GetItemCount(m_iTempItemIndex) + int.Parse(m_biTempCost.ToString()));
            // Saves after the restore, so the restored counts reach the save file.
            CSingleton<CFileControl>.Instance.SaveFile(false, false);

            // The character panel, if open, is refreshed so it shows the restored counts.
            CChildUI pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.character);
            if (pChildUI != null)
            {
                ((CChildCharacterUI)pChildUI).ResetDisplay();
            }

            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // Shows text 10006028 in an OK popup whose button calls RemovePopupUI.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006028), null, "RemovePopupUI", m_CUI);
        }
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuyCharacter *//
    //* ============================================================================== *//
    #region EH_btn_BuyCharacter
    private void EH_btn_BuyCharacter(object data)
    {
        // The clicked button must carry a stShopPrice as data, written by the code that built the
        // shop list.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        stShopPrice stShopPrice = (stShopPrice)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strIndex = "_item";

        // Reuses a character popup that is already open, found by its "(Clone)" name with the
        // "_item" suffix.
        if (m_CUI.GetUI(m_CUI.SbString("popup_buy_character_Panel(Clone)", strIndex)) == null)
        {
            GameObject popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_character_Panel"));
            m_CUI.AddDynamicUI(popup.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(popup.name, CChildUI.EChildID.none);
        }


        // Entry 0 of lstItem is read as the character item.
        int iItemIndex = stShopPrice.lstItem[0].iItemIndex;


        // Confirm goes to EH_btn_BuyCharacterOK on this component, with only the shop index as
        // data.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strIndex), "EH_btn_BuyCharacterOK",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strIndex), stShopPrice.iIndex, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The character is priced in iPriceCash of the shop entry. The balance is not checked
        // until the OK handler runs.
        int iPriceValue = stShopPrice.iPriceCash;

        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strIndex), m_CUI.InsertComma(iPriceValue.ToString()));

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        // Item index to character item info, then its character index to character info, which
        // supplies the role (eTankDeal) and its label text.
        stItemChaInfo stItemChaInfo = pItemControl.GetItemChaInfo(iItemIndex);

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo stCharacterInfo = pCharacterControl.GetCharacterInfo(stItemChaInfo.iCharacterIndex);

        m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strIndex), stItemChaInfo.strIcon);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stItemChaInfo.iCodeName);
        // The role icon name is built by SbString from "job_mark0" and the numeric value of
        // eTankDeal.
        m_CUI.EditUISprite(m_CUI.SbString("sprite_character_type", strIndex), m_CUI.SbString("job_mark0", (byte)stCharacterInfo.eTankDeal));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_character_type", strIndex), stCharacterInfo.iCodeTankDeal);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // The paid package tied to this character. Its index goes on the money button, handled by
        // EH_btn_Buy.
        stShopPrice pPackage = pShopControl.GetShopHunterSet(stShopPrice);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), "EH_btn_Buy",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), pPackage.iIndex, UIButtonMessage.Trigger.OnClick);

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot02", strIndex), stItemChaInfo.strIcon);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_name", strIndex), pLangControl.GetText(pPackage.iCodeName).Replace("[value]", pLangControl.GetText(stItemChaInfo.iCodeName)));
        m_CUI.EditUISprite(m_CUI.SbString("sprite_character_type02", strIndex), m_CUI.SbString("job_mark0", (byte)stCharacterInfo.eTankDeal));
        m_CUI.EditUILabelText(m_CUI.SbString("txt_character_type02", strIndex), stCharacterInfo.iCodeTankDeal);

        // The description is built the same way as the pet package list: names only for the eight
        // listed indices, name plus count for the rest.
        string strItemName = pLangControl.GetText(stItemChaInfo.iCodeName);

        for (int i = 1; i < pPackage.lstItem.Count; i++)
        {
            stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(pPackage.lstItem[i].iItemIndex);
            if (pPackage.lstItem[i].iItemIndex == 519001 || pPackage.lstItem[i].iItemIndex == 519002 || pPackage.lstItem[i].iItemIndex == 538001 || pPackage.lstItem[i].iItemIndex == 538002 || pPackage.lstItem[i].iItemIndex == 539001 || pPackage.lstItem[i].iItemIndex == 539002 || pPackage.lstItem[i].iItemIndex == 540001 || pPackage.lstItem[i].iItemIndex == 540002)
            {
                strItemName += "\n" + pLangControl.GetText(stEtcInfo.iCodeName);
                if (pPackage.lstItem[i].iItemIndex == 519002 || pPackage.lstItem[i].iItemIndex == 538002 || pPackage.lstItem[i].iItemIndex == 539002 || pPackage.lstItem[i].iItemIndex == 540002)
                {
                    strItemName += "\n(" + pLangControl.GetText(32201454) + ", " + pLangControl.GetText(32201455) + ")";
                }
            }
            else
            {
                strItemName += "\n" + pLangControl.GetText(stEtcInfo.iCodeName) + " x" + m_CUI.InsertComma(pPackage.lstItem[i].iItemCount.ToString());
            }
        }
        m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_exp", strIndex), strItemName);


        string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
        // Picks the *Kor price strings when the country string contains any of the four listed
        // substrings.
        if (strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR"))
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price", strIndex), pPackage.strPriceCodeKor);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price_num", strIndex), pPackage.strPriceMoneyKor);
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price", strIndex), pPackage.strPriceCode);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_package_limited_price_num", strIndex), pPackage.strPriceMoney);
        }

        // The shop hero panel is reached through pLangControl.pUI rather than m_CUI. If that panel
        // exists, UpdatePlayTime(true) runs after the popup is built.
        CChildUI pChildUI = pLangControl.pUI.GetChildUI(CChildUI.EChildID.shopHero);
        if(pChildUI != null)
        {
            ((CChildShopHeroUI)pChildUI).UpdatePlayTime(true);
        }
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuyCharacterOK *//
    //* ============================================================================== *//
    #region EH_btn_BuyCharacterOK
    private void EH_btn_BuyCharacterOK(object data)
    {
        // Needs the shop index as data, then applies the same 0.1 second unscaled debounce as the
        // other OK handlers.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f) return;
        m_CUI.SetUserPressedTime(((GameObject)data).name);

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // Looks the price entry up again. The handler ends when the result has index 0.
        stShopPrice stShopPrice = pShopControl.GetShopCash(iIndex);
        if (stShopPrice.iIndex == 0) return;

        string strIndex = "_item";
        // Closes the popup before the cash check, so a shortfall swaps it for the need-cash popup.
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_character_Panel(Clone)", strIndex), true);

        int iPriceValue = stShopPrice.iPriceCash;

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() < iPriceValue)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

        // Purchase on the client only: cash drops by the price, and the buyItem and useRuby quest
        // actions are reported before BuySuccessProcess.
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddCash(iPriceValue * -1);
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, stShopPrice.iIndex, 0, 0, 0, 0, 0, 0, false);
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iPriceValue, 0, 0, 0, 0, 0, 0, 0, 0, false);

        m_CUI.BuySuccessProcess(stShopPrice, "EH_btn_BuyCharacterOK");

        // Sends the Shop/BuyCharacter tracking event with the shop index, after the purchase is
        // processed.
        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyCharacter", stShopPrice.iIndex.ToString(), string.Empty, 1);
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuySkin *//
    //* ============================================================================== *//
    #region EH_btn_BuySkin
    private void EH_btn_BuySkin(object data)
    {
        // The skin popup uses the same stShopPrice click data and the same "_item" suffix as the
        // character popup.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        stShopPrice stShopPrice = (stShopPrice)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strIndex = "_item";

        // Reuses an open skin popup found by its "(Clone)" name.
        if (m_CUI.GetUI(m_CUI.SbString("popup_buy_skin_Panel(Clone)", strIndex)) == null)
        {
            GameObject popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_skin_Panel"));
            m_CUI.AddDynamicUI(popup.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(popup.name, CChildUI.EChildID.none);
        }

        // Entry 0 of lstItem is read as the skin item.
        int iItemIndex = stShopPrice.lstItem[0].iItemIndex;


        // Both buttons carry the same shop index. The cash button goes to EH_btn_BuySkinOK and the
        // money button to EH_btn_Buy, with no separate package lookup as in the pet and character
        // popups.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strIndex), "EH_btn_BuySkinOK",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strIndex), stShopPrice.iIndex, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), "EH_btn_Buy",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item_money", strIndex), stShopPrice.iIndex, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        int iPriceValue = stShopPrice.iPriceCash;

        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strIndex), m_CUI.InsertComma(iPriceValue.ToString()));

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // Skin item info gives the character and skin indices, which the character control maps to
        // the skin model.
        stSkinInfo stSkinInfo = pItemControl.GetSkinInfo(iItemIndex);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stSkinInfo.iCodeName);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name02", strIndex), stSkinInfo.iCodeName);

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        stSkin stSkin = pCharacterControl.GetSkinInfo(stSkinInfo.iCharacterIndex, stSkinInfo.iSkinIndex);

        // The model loads into each preview position that exists. The coroutines run on this
        // component, so they stop if it is disabled or destroyed.
        if (m_CUI.GetUI(m_CUI.SbString("skin_char_pos_1", strIndex)) != null)
            StartCoroutine(m_CUI.LoadCharacter(0, m_CUI.SbString("skin_char_pos_1", strIndex), stSkin.iCharacterIndex, stSkin.strModel, null));
        if (m_CUI.GetUI(m_CUI.SbString("skin_char_pos_2", strIndex)) != null)
            StartCoroutine(m_CUI.LoadCharacter(0, m_CUI.SbString("skin_char_pos_2", strIndex), stSkin.iCharacterIndex, stSkin.strModel, null));

        // A bonus item row appears when the entry has a second item; its count is shown as "+ "
        // plus the comma-formatted number.
        m_CUI.ActiveUI(m_CUI.SbString("set_plus_cash", strIndex), stShopPrice.lstItem.Count > 1);

        if (stShopPrice.lstItem.Count > 1)
        {
            stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(stShopPrice.lstItem[1].iItemIndex);
            m_CUI.EditUISprite(m_CUI.SbString("image_set_plus_cash", strIndex), stEtcInfo.strIcon);
            m_CUI.EditUILabelText(m_CUI.SbString("count_set_plus_cash", strIndex), m_CUI.SbString("+ ",
                m_CUI.InsertComma(stShopPrice.lstItem[1].iItemCount.ToString())));
        }

        // Diamond items show the diamond sprite and the iPriceKCoin amount. Other items show a
        // currency code and amount chosen by country, like the package prices.
        m_CUI.ActiveUI(m_CUI.SbString("popup_sprite_cost_buy_item_diamond_money", strIndex), stShopPrice.bDiamondItem, false);
        m_CUI.ActiveUI(m_CUI.SbString("popup_txt_cost_buy_item_price_money", strIndex), !stShopPrice.bDiamondItem, false);

        if (stShopPrice.bDiamondItem)
        {
            m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num_money", strIndex), m_CUI.InsertComma(stShopPrice.iPriceKCoin.ToString()));
        }
        else
        {
            string strCountry = CSingleton<CGlobalUI>.Instance.m_strCountry;
            if (strCountry.Contains("ko") || strCountry.Contains("kr") || strCountry.Contains("KO") || strCountry.Contains("KR"))
            {
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_price_money", strIndex), stShopPrice.strPriceCodeKor);
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num_money", strIndex), stShopPrice.strPriceMoneyKor);
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_price_money", strIndex), stShopPrice.strPriceCode);
                m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num_money", strIndex), stShopPrice.strPriceMoney);
            }
        }
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuySkinOK *//
    //* ============================================================================== *//
    #region EH_btn_BuySkinOK
    private void EH_btn_BuySkinOK(object data)
    {
        // Same guard and 0.1 second debounce as EH_btn_BuyCharacterOK.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f) return;
        m_CUI.SetUserPressedTime(((GameObject)data).name);

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // Looks up the entry by its stored index and ends when the result has index 0.
        stShopPrice stShopPrice = pShopControl.GetShopCash(iIndex);
        if (stShopPrice.iIndex == 0) return;

        string strIndex = "_item";
        // Closes the skin popup before the cash check.
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_skin_Panel(Clone)", strIndex), true);

        int iPriceValue = stShopPrice.iPriceCash;

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCash() < iPriceValue)
        {
            m_CUI.OpenNeedCashPopup();
            return;
        }

        // Charges cash locally, reports the buyItem and useRuby quest actions, completes the
        // purchase, and then sends the Shop/BuySkin tracking event.
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddCash(iPriceValue * -1);
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, stShopPrice.iIndex, 0, 0, 0, 0, 0, 0, false);
        CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iPriceValue, 0, 0, 0, 0, 0, 0, 0, 0, false);

        m_CUI.BuySuccessProcess(stShopPrice, "EH_btn_BuySkinOK");

        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuySkin", stShopPrice.iIndex.ToString(), string.Empty, 1);
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_Buy *//
    //* ============================================================================== *//
    #region EH_btn_Buy
    private void EH_btn_Buy(object data)
    {
        // Entry point for the money buttons of the pet, character and skin popups. It needs the
        // index data and uses the same debounce.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f) return;
        m_CUI.SetUserPressedTime(((GameObject)data).name);

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // Resolves the index with GetShopCash and ends when the result has index 0.
        stShopPrice stShopPrice = pShopControl.GetShopCash(iIndex);
        if (stShopPrice.iIndex == 0) return;

        string strIndex = "_item";
        string strIndex2 = "_pet";
        // Closes all three purchase popups whichever one was clicked; removing a popup that is not
        // open is requested the same way.
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_pet_Panel(Clone)", strIndex2), true);
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_character_Panel(Clone)", strIndex), true);
        m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_skin_Panel(Clone)", strIndex), true);

        // Diamond items go to m_CUI.EH_btn_Buy_Diamond and return, which skips the card effect at
        // the end.
        if (stShopPrice.bDiamondItem)
        {
            m_CUI.EH_btn_Buy_Diamond(stShopPrice);
            return;
        }
        else
        {
            CDefine.DebugLog("sShopPrice.iIndex : " + stShopPrice.iIndex);
            CDefine.DebugLog("sShopPrice.strSkuCode : " + stShopPrice.strSkuCode);

            // With bBillingThird set, payment goes through m_CUI.EH_btn_GoKCoin; otherwise the
            // billing manager is called with the shop index, SKU code and a new Guid for each
            // call.
            if (CSingleton<CGlobalUI>.Instance.bBillingThird)
            {
                m_CUI.EH_btn_GoKCoin(stShopPrice);
            }
            else
            {
                BillingManager.Instance.Purchase(stShopPrice.iIndex, stShopPrice.strSkuCode, Guid.NewGuid());
            }
        }
        // Reached only on the non-diamond path, after payment has started.
        CSingleton<CGlobalUI>.Instance.AddSelectCardEffect(m_CUI, data);
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuySpecial *//
    //* ============================================================================== *//
    #region EH_btn_BuySpecial
    private void EH_btn_BuySpecial(object data)
    {
        // Special shop buttons carry an int shop index as data and may carry a slot number as
        // data2. Without data2 the slot is -1, which later stops BuyAfterSpecialOK from reopening
        // the popup.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        int iSlot = -1;
        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
        {
            iSlot = (int)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        }

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // Special items come from GetShopItemInfo, not GetShopCash; a result with index 0 ends the
        // handler.
        stShopItem stShopItem = pShopControl.GetShopItemInfo(iIndex);
        if (stShopItem.iIndex == 0) return;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        // Shop entries 20012 and 20017 cannot be opened when btItemSell is 0. A centered system
        // message with text 30900004 is shown instead.
        if (stShopItem.iIndex == 20012 && CSingleton<CClient>.Instance.pUser.pUserInfo.btItemSell == 0)
        {
            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(30900004), 0);
            return;
        }
        if (stShopItem.iIndex == 20017 && CSingleton<CClient>.Instance.pUser.pUserInfo.btItemSell == 0)
        {
            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2, pLangControl.GetText(30900004), 0);
            return;
        }


        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The count held of the target item drives both the rising price and the level label. For
        // example, iPriceCash 100, iPriceUp 50 and 3 held give 100 + 50 * 3 = 250.
        int iDailyCount = pUserInfo.GetItemCount(stShopItem.iItemIndex);

        int iPriceValue = stShopItem.iPriceCash + (stShopItem.iPriceUp * iDailyCount);
        // Item 410001 costs 0 until key 33333 exists in dicBuyPackageOnlyOneItem;
        // BuyAfterSpecialOK adds that key on the first purchase.
        if (stShopItem.iItemIndex == 410001)
        {
            bool bBuyOnlyOneItem = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333);
            if (bBuyOnlyOneItem == false) iPriceValue = 0;
        }

        string strIndex = "_item";

        // Reuses an open item popup by its "(Clone)" name.
        if (m_CUI.GetUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strIndex)) == null)
        {
            GameObject popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_buy_item_Panel"));
            m_CUI.AddDynamicUI(popup.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(popup.name, CChildUI.EChildID.none);
        }

        // Confirm goes to EH_btn_BuySpecialOK with both the index and the slot, so the OK path can
        // reopen the popup for the same slot.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_shop_buy_item", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_shop_buy_item", strIndex), "EH_btn_BuySpecialOK",
            UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_shop_buy_item", strIndex), stShopItem.iIndex, UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData2(m_CUI.SbString("Btt_shop_buy_item", strIndex), iSlot, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The price shown is the one computed above, including the rising price and the free case
        // of 410001.
        m_CUI.EditUILabelText(m_CUI.SbString("popup_txt_cost_buy_item_num", strIndex), m_CUI.InsertComma(iPriceValue.ToString()));

        m_CUI.ActiveUI(m_CUI.SbString("txt_event_sale", strIndex), false, false);

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // The item type picks which slot sprite is visible. A group item activates none of them
        // here and picks one later by atlas lookup.
        CItem.e_Type eItemType = pItemControl.GetItemType(stShopItem.iItemIndex);
        int iItemIndex = stShopItem.iItemIndex;

        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strIndex), eItemType == CItem.e_Type.rune, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strIndex), eItemType == CItem.e_Type.material, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strIndex), eItemType == CItem.e_Type.etc, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strIndex), eItemType == CItem.e_Type.part, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strIndex), eItemType == CItem.e_Type.relic, false);
        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strIndex), eItemType == CItem.e_Type.character, false);

        // The grade sprite is shown for rune items. The base status label is shown for type None
        // or relic.
        m_CUI.ActiveUI(m_CUI.SbString("sprite_item_grade", strIndex), eItemType == CItem.e_Type.rune, false);
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_base_Status", strIndex), eItemType == CItem.e_Type.None || eItemType == CItem.e_Type.relic, false);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strIndex), m_CUI.SbString("x", stShopItem.iItemCount));
        // The level label is shown for items with a daily limit and for entry 20005.
        m_CUI.ActiveUI(m_CUI.SbString("txt_item_level", strIndex), stShopItem.btDailyLimit > 0 || stShopItem.iIndex == 20005, false);

        // Entry 20005 shows a gold amount: the stage gold for the user unit and card 1, multiplied
        // by iValue and formatted with InsertAlphabet. Other items show "Lv." and the count held
        // plus one, for example "Lv.5" when 4 are held.
        if (stShopItem.iIndex == 20005)
        {
            CCardControl pCardControl = (CCardControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

            BigInteger itemValue = pMapManager.GetStageGold(pUnitManager.GetUserUnit(), pCardControl.GetCardInfo(1)) * stShopItem.iValue;
            m_CUI.EditUILabelText(m_CUI.SbString("txt_item_level", strIndex), m_CUI.InsertAlphabet(itemValue.ToString(), 0, false));
        }
        else
        {
            m_CUI.EditUILabelText(m_CUI.SbString("txt_item_level", strIndex), m_CUI.SbString("Lv.", m_CUI.InsertComma((iDailyCount + 1).ToString())));
        }

        // Each price type sets the cost and owned-currency sprites. Only gold and cash also write
        // the owned balance label; the other types leave that label as it was.
        switch (stShopItem.ePriceType)
        {
            case e_PriceType.gold:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "image_cash");
                m_CUI.EditUISprite(m_CUI.SbString("own_image_gold", strIndex), "image_cash");
                m_CUI.EditUILabelText(m_CUI.SbString("own_txt_cost_buy_item_num", strIndex), m_CUI.InsertAlphabet(pUserInfo.biGold.ToString(),0,false));
                break;
            case e_PriceType.cash:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "cash02");
                m_CUI.EditUISprite(m_CUI.SbString("own_image_gold", strIndex), "cash02");
                m_CUI.EditUILabelText(m_CUI.SbString("own_txt_cost_buy_item_num", strIndex), m_CUI.InsertComma(pUserInfo.GetCash().ToString()));
                break;
            case e_PriceType.honer:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "stone_coin_1");
                m_CUI.EditUISprite(m_CUI.SbString("own_image_gold", strIndex), "stone_coin_1");
                break;
            case e_PriceType.winner:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "stone_coin_0");
                m_CUI.EditUISprite(m_CUI.SbString("own_image_gold", strIndex), "stone_coin_0");
                break;
            case e_PriceType.challenge:
                m_CUI.EditUISprite(m_CUI.SbString("popup_image_gold", strIndex), "stone_coin_3");
                m_CUI.EditUISprite(m_CUI.SbString("own_image_gold", strIndex), "stone_coin_3");
                break;
        }

        // Press and release on the item element are linked separately, each with the item index as
        // its own data, so EH_btn_PressItemDetail and EH_btn_ReleaseItemDetail both know the item.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strIndex), iItemIndex, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_item_element", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_item_element", strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetUIData(m_CUI.SbString("Btt_buy_item_element", strIndex), iItemIndex, UIButtonMessage.Trigger.OnRelease);

        // Each type case fills the icon, name, description, option text and rarity color from its
        // own info table. Rune and relic also write the base status text.
        switch (eItemType)
        {
            case CItem.e_Type.rune:
                stRuneInfo stRuneInfo = pItemControl.GetRuneInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strIndex), stRuneInfo.strIcon);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_item_grade", strIndex), m_CUI.SbString("rarity_", (byte)stRuneInfo.eGrade));
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stRuneInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), stRuneInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), stRuneInfo.iCodeOption);
                // The rarity color comes from GetMasteryColor with the grade as a byte; rune
                // grades are cast from eGrade.
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor((byte)stRuneInfo.eGrade));
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), m_CUI.strRuneOption(null, stRuneInfo));
                break;
            case CItem.e_Type.material:
                stMaterialInfo stMaterialInfo = pItemControl.GetMaterialInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strIndex), stMaterialInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stMaterialInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), stMaterialInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), stMaterialInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(stMaterialInfo.btGrade));
                break;
            case CItem.e_Type.etc:
                stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strIndex), stEtcInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stEtcInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), stEtcInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), stEtcInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(stEtcInfo.btGrade));
                break;
            case CItem.e_Type.part:
                stPartInfo stPartInfo = pItemControl.GetPartInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strIndex), stPartInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stPartInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), stPartInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), stPartInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(stPartInfo.btGrade));
                break;
            case CItem.e_Type.relic:
                stRelicInfo stRelicInfo = pItemControl.GetRelicInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strIndex), stRelicInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stRelicInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), stRelicInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), stRelicInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(stRelicInfo.btGrade));
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_base_Status", strIndex), m_CUI.strRelricOption(stRelicInfo));
                break;
            case CItem.e_Type.character:
                stItemChaInfo stItemChaInfo = pItemControl.GetItemChaInfo(iItemIndex);
                m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strIndex), stItemChaInfo.strIcon);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stItemChaInfo.iCodeName);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), stItemChaInfo.iCodeExplain);
                m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), stItemChaInfo.iCodeOption);
                m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(stItemChaInfo.btGrade));
                break;

            // A group item uses the first slot sprite whose atlas contains its icon, checked in
            // the order rune, material, etc, part, relic, character, and activates only that slot.
            case CItem.e_Type.group:
                {
                    stGroupInfo stGroupInfo = pItemControl.GetGroupInfo(iItemIndex);
                    m_CUI.SetColor(m_CUI.SbString("sprite_slot_rarity", strIndex), pAdvanceControl.GetMasteryColor(stGroupInfo.btGrade));
                    if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_rune_slot", strIndex), stGroupInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_rune_slot", strIndex), true, false);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_rune_slot", strIndex), stGroupInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_material_slot", strIndex), stGroupInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_material_slot", strIndex), true, false);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_material_slot", strIndex), stGroupInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_etc_slot", strIndex), stGroupInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_etc_slot", strIndex), true, false);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_etc_slot", strIndex), stGroupInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_part_slot", strIndex), stGroupInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_part_slot", strIndex), true, false);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_part_slot", strIndex), stGroupInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_relic_slot", strIndex), stGroupInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_relic_slot", strIndex), true, false);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_relic_slot", strIndex), stGroupInfo.strIcon);
                    }
                    else if (m_CUI.GetUISpriteDataAtlas(m_CUI.SbString("sprite_char_slot", strIndex), stGroupInfo.strIcon) != null)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString("sprite_char_slot", strIndex), true, false);
                        m_CUI.EditUISprite(m_CUI.SbString("sprite_char_slot", strIndex), stGroupInfo.strIcon);
                    }
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), stGroupInfo.iCodeName);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_ex", strIndex), stGroupInfo.iCodeExplain);
                    m_CUI.EditUILabelText(m_CUI.SbString("txt_item_type", strIndex), stGroupInfo.iCodeOption);
                    break;
                }
        }
    }
    #endregion

    //* ============================================================================== *//
    //* EH_btn_BuySpecialOK *//
    //* ============================================================================== *//
    #region EH_btn_BuySpecialOK
    private void EH_btn_BuySpecialOK(object data)
    {
        // Same data layout as EH_btn_BuySpecial: an int index, and an optional slot in data2 that
        // defaults to -1.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;
        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        int iSlot = -1;
        if (m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
        {
            iSlot = (int)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        }

        // Saved before any check, so the ticket callbacks can repeat the purchase with these
        // values.
        m_iShopItem = iIndex;
        m_iSlot = iSlot;

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        stShopItem stShopItem = pShopControl.GetShopItemInfo(iIndex);
        if (stShopItem.iIndex == 0) return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // A count at or above a positive daily limit ends the handler silently. For example, with
        // a limit of 3 and 3 held, nothing happens.
        int iDailyCount = pUserInfo.GetItemCount(stShopItem.iItemIndex);

        if (stShopItem.btDailyLimit > 0 && iDailyCount >= stShopItem.btDailyLimit) return;

        // Same price formula and 410001 rule as the popup, computed again from the current count.
        int iPriceValue = stShopItem.iPriceCash + (stShopItem.iPriceUp * iDailyCount);
        if (stShopItem.iItemIndex == 410001)
        {
            bool bBuyOnlyOneItem = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333);
            if (bBuyOnlyOneItem == false) iPriceValue = 0;
        }

        // The balance compared is cash. On a shortfall, the item popup closes and the need-cash
        // popup opens.
        if (pUserInfo.GetCash() < iPriceValue)
        {
            string strIndex = "_item";
            m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strIndex), true);

            m_CUI.OpenNeedCashPopup();

            return;
        }
        // Items without the bServer flag complete on the client at once. Server items 20012 and
        // 20017 post chaosticketmax or pvpticketmax and finish in their callbacks. Any other
        // server item ends here with no further step.
        if (stShopItem.bServer == false) BuyAfterSpecialOK(iIndex, iSlot);
        else if (iIndex == 20012)
        {
            WWWForm pWWWForm = new WWWForm();
            pWWWForm.AddField("cmd", "chaosticketmax");
            pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseChaosMaxTicket, false, 37000, 0f));
            // Blocking popup while the request is pending, closed by the callback.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
        }
        else if (iIndex == 20017)
        {
            Debug.Log("input arena ticket : ");
            WWWForm pWWWForm = new WWWForm();
            pWWWForm.AddField("cmd", "pvpticketmax");
            pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponsePvpMaxTicket, false, 37000, 0f));
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
        }
    }
    #endregion

    //* ============================================================================== *//
    //* ResponsePvpMaxTicket *//
    //* ============================================================================== *//
    #region ResponsePvpMaxTicket
    void ResponsePvpMaxTicket(string data)
    {
        // Closes the blocking popup, then parses the reply, keeping the values of the last element
        // as in the other callbacks.
        m_CUI.EH_btn_popup_empty();
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(data);

        int iResultCode = 0;
        int iPvpCount = 0;
        int iPvpMaxCount = 0;
        long lPvpCountDateKey = 0;
        int iItemIndex = 0;
        int iItemCount = 0;
        int iUseCash = 0;
        for (int i = 0; i < jsonNode.Count; ++i)
        {
            for (int j = 0; j < jsonNode[i].Count; ++j)
            {
                iResultCode = int.Parse(jsonNode[i][j]["iResultCode"]);
                iPvpCount = int.Parse(jsonNode[i][j]["iPvpCount"]);
                iPvpMaxCount = int.Parse(jsonNode[i][j]["iPvpMaxCount"]);
                lPvpCountDateKey = long.Parse(jsonNode[i][j]["lPvpCountDateKey"]);
                iItemIndex = int.Parse(jsonNode[i][j]["iItemIndex"]);
                iItemCount = int.Parse(jsonNode[i][j]["iItemCount"]);
                iUseCash = int.Parse(jsonNode[i][j]["iUseCash"]);
            }
        }

        // Result code 1 applies the server's state: the PvP counts and date key, the ticket item
        // count and iUseCash. Any other code shows the error text 10006028.
        if (iResultCode == 1)
        {
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            
            // A ruby quest event result is recorded when the server's cash-used total is higher
            // than the local one. This comparison must come before iUseCash is overwritten.
            if( pUserInfo.iUseCash < iUseCash )
            {
                pUserInfo.SetQuestEventResult("ruby",1);
            }

            pUserInfo.pPVPInfo.iPvpCount = iPvpCount;
            pUserInfo.pPVPInfo.iPvpMaxCount = iPvpMaxCount;
            pUserInfo.pPVPInfo.lPvpCountDateKey = lPvpCountDateKey;
            pUserInfo.SetItemCount(iItemIndex, iItemCount);
            pUserInfo.iUseCash = iUseCash;

            // Refreshes the reset-day timer, then the main UI, then completes the purchase.
            // BuyAfterSpecialOK skips the local cash and item changes because the entry is a
            // server item.
            CSingletonMono<CWebManager>.newInstance.RefreshResetDayTime();
            CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
            BuyAfterSpecialOK(m_iShopItem, m_iSlot);
        }
        else
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006028), null, "RemovePopupUI", m_CUI);
        }
    }
    #endregion

    //* ============================================================================== *//
    //* ResponseChaosMaxTicket *//
    //* ============================================================================== *//
    #region ResponseChaosMaxTicket
    void ResponseChaosMaxTicket(string data)
    {
        // Mirror of ResponsePvpMaxTicket for the chaos ticket: the same fields are written into
        // pChaosInfo instead of pPVPInfo.
        m_CUI.EH_btn_popup_empty();
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(data);

        int iResultCode = 0;
        int iPvpCount = 0;
        int iPvpMaxCount = 0;
        long lPvpCountDateKey = 0;
        int iItemIndex = 0;
        int iItemCount = 0;
        int iUseCash = 0;
        for (int i = 0; i < jsonNode.Count; ++i)
        {
            for (int j = 0; j < jsonNode[i].Count; ++j)
            {
                iResultCode = int.Parse(jsonNode[i][j]["iResultCode"]);
                iPvpCount = int.Parse(jsonNode[i][j]["iPvpCount"]);
                iPvpMaxCount = int.Parse(jsonNode[i][j]["iPvpMaxCount"]);
                lPvpCountDateKey = long.Parse(jsonNode[i][j]["lPvpCountDateKey"]);
                iItemIndex = int.Parse(jsonNode[i][j]["iItemIndex"]);
                iItemCount = int.Parse(jsonNode[i][j]["iItemCount"]);
                iUseCash = int.Parse(jsonNode[i][j]["iUseCash"]);
            }
        }

        if (iResultCode == 1)
        {
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

            // The quest event is checked before iUseCash is replaced by the server value.
            if (pUserInfo.iUseCash < iUseCash)
            {
                pUserInfo.SetQuestEventResult("ruby", 1);
            }

            pUserInfo.pChaosInfo.iPvpCount = iPvpCount;
            pUserInfo.pChaosInfo.iPvpMaxCount = iPvpMaxCount;
            pUserInfo.pChaosInfo.lPvpCountDateKey = lPvpCountDateKey;
            pUserInfo.SetItemCount(iItemIndex, iItemCount);
            pUserInfo.iUseCash = iUseCash;

            CSingletonMono<CWebManager>.newInstance.RefreshResetDayTime();

            CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
            // Completes the purchase with the slot and shop item saved by EH_btn_BuySpecialOK.
            BuyAfterSpecialOK(m_iShopItem, m_iSlot);
        }
        else
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006028), null, "RemovePopupUI", m_CUI);
        }
    }
    #endregion

    //* ============================================================================== *//
    //* BuyAfterSpecialOK *//
    //* ============================================================================== *//
    #region BuyAfterSpecialOK
    private void BuyAfterSpecialOK(int iShopItem, int iSlot)
    {
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // Looks the item up again by index and ends when the result has index 0.
        stShopItem stShopItem = pShopControl.GetShopItemInfo(iShopItem);

        if (stShopItem.iIndex == 0) return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The count is read before AddItem, so the price matches the one EH_btn_BuySpecialOK
        // computed for client-side items. For server items it uses the count the callback just
        // stored.
        int iDailyCount = pUserInfo.GetItemCount(stShopItem.iItemIndex);
        int iPriceValue = stShopItem.iPriceCash + (stShopItem.iPriceUp * iDailyCount);
        if (stShopItem.iItemIndex == 410001)
        {
            bool bBuyOnlyOneItem = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333);
            if (bBuyOnlyOneItem == false) iPriceValue = 0;
        }
        // Cash and the item are changed locally only for items without bServer. For server items,
        // the callback has already written the server's values.
        if (!stShopItem.bServer ) pUserInfo.AddCash(iPriceValue * -1);
        if (stShopItem.iItemIndex > 0)
        {
            if (!stShopItem.bServer) pUserInfo.AddItem(stShopItem.iItemIndex, stShopItem.iItemCount);

            // Items with a positive index are queued into m_CUI's gacha lists, and the gacha
            // effect is started.
            m_CUI.m_lstGachaIndex.Add(stShopItem.iItemIndex);
            m_CUI.m_lstGachaCount.Add(stShopItem.iItemCount);
            m_CUI.GachaEffectInvoke();
        }
        // Special item effects: 410003 adds one life; 410002 adds stage gold times iValue to both
        // gold and total gold; 410001 resets ad time and records the first purchase; 410007 resets
        // stat points.
        if (stShopItem.iItemIndex == 410003) pUserInfo.AddLife(1);
        else if (stShopItem.iItemIndex == 410002) //increase stage gold
        {
            CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

            BigInteger itemValue = pMapManager.GetStageGold(pUnitManager.GetUserUnit(), pCardControl.GetCardInfo(1)) * stShopItem.iValue;
            pUserInfo.AddGold(itemValue);
            pUserInfo.biTotalGold += itemValue;
        }
        else if (stShopItem.iItemIndex == 410001)
        {
            pUserInfo.InitAdTime5();
            bool bBuyOnlyOneItem = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333);
            if (bBuyOnlyOneItem == false)
            {
                DateTime nowDateTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                // The purchase time is stored as a long made of year, month, day, hour, minute and
                // second digits in that order. Its presence under key 33333 ends the free price of
                // 410001.
                long lNowTime = long.Parse(nowDateTime.ToString("yyyyMMddHHmmss"));
                if (!pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333)) pUserInfo.dicBuyPackageOnlyOneItem.Add(33333, 0);
                pUserInfo.dicBuyPackageOnlyOneItem[33333] = lNowTime;
            }

            COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            // Turns game speed on and applies it to Time.timeScale right away, then saves the
            // account and updates the ad timer display.
            pOptionControl.bGameSpeed = true;
            Time.timeScale = pOptionControl.GetGameSpeed();

            CSingleton<CFileControl>.Instance.SaveAccount();

            CSingleton<CGlobalUI>.Instance.AdTimeUpdate(m_CUI, true);
        }
        else if( stShopItem.iItemIndex == 410007)
        {
            pUserInfo.ResetStatsPoint(true);
        }
        // Reports the price as ruby used, which is 0 for a free 410001, and then saves the file.
        pUserInfo.QuestProcess(CQuestControl.e_Action.useRuby, iPriceValue, 0, 0, 0, 0, 0, 0, 0, 0, false);
        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CChildUI pChildUI = null;

        // Life purchases refresh the dungeon panel if it is open, and the special shop panel is
        // refreshed for every purchase.
        if (stShopItem.iItemIndex == 410003)
        {
            pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.goDungeon);
            if (pChildUI != null)
            {
                ((CChildGoDungeonUI)pChildUI).ResetDisplay();
            }
        }

        pChildUI = m_CUI.GetChildUI(CChildUI.EChildID.shopSpecial);
        if (pChildUI != null)
        {
            ((CChildShopSpecialUI)pChildUI).ResetDisplay();
        }

        // Recounted after AddItem. If the daily limit is now reached, the popup closes instead of
        // reopening. For example, with a limit of 5, the fifth purchase closes it.
        iDailyCount = pUserInfo.GetItemCount(stShopItem.iItemIndex);
        bool bShow = true;

        if (stShopItem.btDailyLimit > 0 && iDailyCount >= stShopItem.btDailyLimit) bShow = false;

        if (bShow && iSlot >= 0)
        {
            // With a valid slot, the popup is rebuilt for the next purchase by calling
            // EH_btn_BuySpecial with that slot's "btt_buy_special" button. That call reads the new
            // price and level from the updated count.
            EH_btn_BuySpecial(m_CUI.GetUI(m_CUI.SbString("btt_buy_special", iSlot)).gameObject);
        }
        else
        {
            string strIndex = "_item";
            m_CUI.RemovePopupUI(m_CUI.SbString("popup_buy_item_Panel(Clone)", strIndex), true);
        }

        // The tracking event and the buyItem quest action come last, after the UI has been
        // updated.
        CSingleton<CClient>.Instance.TrackEvent("Shop", "BuyItem", stShopItem.iIndex.ToString(), string.Empty, 1);

        pUserInfo.QuestProcess(CQuestControl.e_Action.buyItem, 1, 0, stShopItem.iIndex, 0, 0, 0, 0, 0, 0, false);
    }
    #endregion

    //* ============================================================================== *//
    //* AddServerItem *//
    //* ============================================================================== *//
    #region AddServerItem
    public void AddServerItem(int iItemIndex, BigInteger iItemCount)
    {
        // Only etc items whose info has bServer set are sent to the server. Any other item returns
        // at once without a request and without a local change.
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CItem.e_Type eItemType = pItemControl.GetItemType(iItemIndex);
        if (eItemType != CItem.e_Type.etc) return;

        stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(iItemIndex);
        if (!stEtcInfo.bServer) return;

        WWWForm pWWWForm = new WWWForm();
        pWWWForm.AddField("cmd", "itemadd");
        pWWWForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        pWWWForm.AddField("itemindex", iItemIndex);
        // The count is narrowed to an int with BigInteger.ToInt32 before it is sent.
        pWWWForm.AddField("count", BigInteger.ToInt32(iItemCount));
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, pWWWForm.data, ResponseItemAdd, false, 36000, 0f));
        // The local count is not changed here. ResponseItemAdd writes the server's count when the
        // reply arrives, and closes this blocking popup.
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
    }
    #endregion

    //* ============================================================================== *//
    //* ResponseItemAdd *//
    //* ============================================================================== *//
    #region ResponseItemAdd
    void ResponseItemAdd(string data)
    {
        // Closes the blocking popup and keeps the values from the last element of the parsed
        // reply.
        m_CUI.EH_btn_popup_empty();
        SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(data);

        int iResultCode = 0;
        int iItemIndex = 0;
        int iItemCount = 0;
        for (int i = 0; i < jsonNode.Count; ++i)
        {
            for (int j = 0; j < jsonNode[i].Count; ++j)
            {
                iResultCode = int.Parse(jsonNode[i][j]["iResultCode"]);
                iItemIndex = int.Parse(jsonNode[i][j]["iItemIndex"]);
                iItemCount = int.Parse(jsonNode[i][j]["iItemCount"]);
            }
        }

        // Only result code 1 changes anything, by setting the server's count. Other codes leave
        // the local count as it was and show no message.
        if (iResultCode == 1)
        {
            CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iItemIndex, (int)iItemCount);
        }
    }
    #endregion

    //* ============================================================================== *//
    //* InitScrollinvenGacha *//
    //* ============================================================================== *//
    #region InitScrollinvenGacha
    protected IEnumerator InitScrollinvenGacha(float fDelay, Dictionary<int, BigInteger> dicItem)
    {
        // Waits fDelay seconds in scaled time before building the popup, so the wait depends on
        // Time.timeScale.
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_invenGacha";
        // Reuses an open receive popup found by its "(Clone)" name with the "_invenGacha" suffix.
        if (m_CUI.GetUI(m_CUI.SbString("popup_mail_receive_panel(Clone)",strIndex)) == null)
        {
            GameObject popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_receive_panel"));
            m_CUI.AddDynamicUI(popup.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(popup.name, CChildUI.EChildID.none);
        }

        // Both the close button and the receive button only remove the popup; the items in dicItem
        // are not granted here.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_item", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_item", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // The row prefab is loaded once and instantiated for each row that does not exist yet.
        GameObject elm = (GameObject)ResourceSwitcher.Load("Prefabs/UI/receive_element");
        GameObject newColume = null;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        // Rows follow the order of pItemControl.RaritySort applied to the item indices, not the
        // order of the dictionary.
        List<int> rLst = new List<int>();
        rLst.AddRange(dicItem.Keys);
        rLst.Sort(pItemControl.RaritySort);

        for (int i = 0; i < rLst.Count; ++i)
        {
            int iItem = rLst[i];

            // Rows are named by position i, so a row left from an earlier build is reused and
            // overwritten.
            if (m_CUI.GetUI(m_CUI.SbString("receive_element(Clone)", i)) == null)
            {
                newColume = (GameObject)Instantiate(elm);
                m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("item_receive_grid", strIndex), i.ToString());
            }

            CItem.e_Type eItemType = pItemControl.GetItemType(iItem);


            m_CUI.ActiveUI(m_CUI.SbString("receive_grade", i), eItemType == CItem.e_Type.rune, false);
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", i), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", i), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", i), iItem, UIButtonMessage.Trigger.OnPress);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_receive_element", i), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_receive_element", i), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
            m_CUI.SetUIData(m_CUI.SbString("Btt_receive_element", i), iItem, UIButtonMessage.Trigger.OnRelease);


            // Day pack items carry their count, narrowed to an int, as third data on press, next
            // to the item index.
            if(CDefine.IsDayPack(iItem))
            {
                m_CUI.SetUIData3(m_CUI.SbString("Btt_receive_element", i), BigInteger.ToInt32(dicItem[iItem]), UIButtonMessage.Trigger.OnPress);
            }

            // Checks every type value below max and activates only the image whose number equals
            // the item's type. For example, type value 2 leaves only receive_image_2 visible.
            for (byte j = 0; j < (byte)CItem.e_Type.max; ++j)
            {
                m_CUI.ActiveUI(m_CUI.SbString("receive_image_",j,i), j == (byte)eItemType, false);
            }
            m_CUI.ActiveUI(m_CUI.SbString("smelt_image_set", i), false, false);

            switch (eItemType)
            {
                case CItem.e_Type.rune:
                    stRuneInfo stRuneInfo = pItemControl.GetRuneInfo(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_0", i), stRuneInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), stRuneInfo.iCodeName);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_grade",i),m_CUI.SbString("rarity_", (byte)stRuneInfo.eGrade));
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor((byte)stRuneInfo.eGrade));
                    break;
                case CItem.e_Type.material:
                    stMaterialInfo stMaterialInfo = pItemControl.GetMaterialInfo(iItem);

                    // Materials with btSmelt 0 show their plain icon. With btSmelt 1 they show the
                    // smelt set, where the stone sprite is "soulstone" plus btGroup and the equip
                    // sprite is the item icon.
                    m_CUI.ActiveUI(m_CUI.SbString("receive_image_1", i), stMaterialInfo.btSmelt == 0);
                    m_CUI.ActiveUI(m_CUI.SbString("smelt_image_set", i), stMaterialInfo.btSmelt == 1);

                    if (stMaterialInfo.btSmelt == 0)
                    {
                        m_CUI.EditUISprite(m_CUI.SbString("receive_image_1", i), stMaterialInfo.strIcon);
                    }
                    else
                    {
                        m_CUI.EditUISprite(m_CUI.SbString("smelt_image_stone_detail", i), m_CUI.SbString("soulstone", stMaterialInfo.btGroup));
                        m_CUI.EditUISprite(m_CUI.SbString("smelt_image_equip_detail", i), stMaterialInfo.strIcon);
                    }

                    CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    // The material name is two localized texts joined by a space.
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), m_CUI.SbString(pLangControl.GetText(stMaterialInfo.iCodeName)," ",pLangControl.GetText(stMaterialInfo.iCodeName2)));
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(stMaterialInfo.btGrade));
                    break;
                case CItem.e_Type.etc:
                    stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_2", i), stEtcInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), stEtcInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(stEtcInfo.btGrade));

                    // The equip parts overlay is shown and filled only when strIcon2 is not null
                    // or empty.
                    m_CUI.ActiveUI(m_CUI.SbString("receive_etc_equip_parts_set", i), !string.IsNullOrEmpty(stEtcInfo.strIcon2));
                    if (!string.IsNullOrEmpty(stEtcInfo.strIcon2))
                    {
                        m_CUI.EditUISprite(m_CUI.SbString("receive_etc_equip_parts", i), stEtcInfo.strIcon2);
                    }

                    // Day packs add a pack_mix prefab under the etc image once per row, turn on
                    // the set named from the item index and row, and scale the prefab to 0.65.
                    if(CDefine.IsDayPack(iItem))
                    {
                        if (m_CUI.GetUI(m_CUI.SbString("pack_mix(Clone)", i,strIndex)) == null)
                        {
                            GameObject popup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/pack_mix"));
                            m_CUI.AddDynamicUI(popup.transform, m_CUI.SbString("receive_image_2", i), m_CUI.SbString(i,strIndex));
                        }

                        m_CUI.ActiveUI(m_CUI.SbString("pack_set_", iItem, i, strIndex), true, true);

                        m_CUI.EditScale(m_CUI.SbString("pack_mix(Clone)", i, strIndex), 0.65f);
                    }
                    break;
                case CItem.e_Type.part:
                    stPartInfo stPartInfo = pItemControl.GetPartInfo(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_3", i), stPartInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), stPartInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(stPartInfo.btGrade));
                    break;
                case CItem.e_Type.relic:
                    stRelicInfo stRelicInfo = pItemControl.GetRelicInfo(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_4", i), stRelicInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), stRelicInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(stRelicInfo.btGrade));
                    break;
                // Pets set only icon and name, with no rarity color.
                case CItem.e_Type.pet:
                    stItemPetInfo stItemPetInfo = pItemControl.GetItemPetInfo(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_10", i), stItemPetInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), stItemPetInfo.iCodeName);
                    break;
                case CItem.e_Type.character:
                    stItemChaInfo stItemChaInfo = pItemControl.GetItemChaInfo(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", i), stItemChaInfo.strIcon);
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), stItemChaInfo.iCodeName);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor(stItemChaInfo.btGrade));
                    break;
                case CItem.e_Type.skin:
                    m_CUI.ActiveUI(m_CUI.SbString("receive_image_5", i), true);
                    stSkinInfo stSkinInfo = pItemControl.GetSkinInfo(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_5", i), stSkinInfo.strIcon);

                    // Skin 301040 shows the fixed text 31900015 instead of its own name. Skins and
                    // emblems use grade color 8.
                    if(stSkinInfo.iIndex == 301040)
                    {
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), 31900015);
                    }
                    else
                    {
                        m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), stSkinInfo.iCodeName);
                    }
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor((byte)8));
                    break;
                case CItem.e_Type.emblem:
                    m_CUI.ActiveUI(m_CUI.SbString("receive_image_6", i), true);
                    cEmblem pEmblem = pItemControl.GetEmblem(iItem);
                    m_CUI.EditUISprite(m_CUI.SbString("receive_image_6", i), pEmblem.strIcon);
                    m_CUI.SetColor(m_CUI.SbString("receive_rarity", i), pAdvanceControl.GetMasteryColor((byte)8));

                    CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    string strText = pLanguageControl.GetText(pEmblem.iCodeName);
                    // Emblem names may contain "[value1]", which is replaced by the emblem's
                    // lCount.
                    if (strText.Contains("[value1]")) strText = strText.Replace("[value1]", pEmblem.lCount.ToString());
                    m_CUI.EditUILabelText(m_CUI.SbString("receive_item_name", i), strText);
                    break;
            }
            // Count label rules: item 899994 uses InsertAlphabet formatting; day packs always show
            // "x 1"; pets show the value minus one followed by " lv", for example "2 lv" for a
            // value of 3; everything else shows "x" and the comma-formatted count.
            if (iItem == 899994)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", i), m_CUI.SbString("x", m_CUI.InsertAlphabet(dicItem[iItem].ToString(),0,false)));
            }
            else if (CDefine.IsDayPack(iItem))
            {
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", i), m_CUI.SbString("x 1"));
            }
            else if (eItemType == CItem.e_Type.pet)
            {
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", i), m_CUI.SbString((dicItem[iItem] - 1).ToString(), " lv"));
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString("receive_item_count", i),
                m_CUI.SbString("x", m_CUI.InsertComma(dicItem[iItem].ToString())));
            }
        }

        // After all rows are filled, the scroll view is kept within bounds and the grid is
        // repositioned at once.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("item_receive_panel", strIndex), 0));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("item_receive_grid", strIndex));

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        // Plays the item-get sound, then refreshes the main UI after the popup is built.
        pSoundControl.Play("fx_Get_item");


        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
    }
    #endregion
}
