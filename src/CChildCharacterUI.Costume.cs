/*
 * Drives the costume (skin) tab of the character screen and a pet selection grid. A submenu key
 * from CGlobalUI is routed to one of the tab handlers. The costume list is built from the
 * character's skin dictionary, filtered by shop availability. The selected skin for each character
 * is kept in m_dicSelectSkin, which the list highlight, the use/buy button, select_skin and
 * RestoreSkin all read or write. Previews go through swap_skin followed by swap_character, so the
 * model is refreshed after every selection change. The pet grid is a coroutine that lays pets out
 * four to a row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CChildCharacterUI : CChildUI
{
    public e_DisplayUI eDisplayUI
    {
        get
        {
            return m_eDisplayUI;
        }
    }

    /// <summary>
    /// Maps a submenu key to the handler that opens its tab, passing null as the click data. The
    /// artifact, potion, jewel and star keys and any unknown key open the status tab. The four part
    /// keys open the upgrade tab.
    /// </summary>
    void SetCharacterMenu(string strMenu)
    {
        switch (strMenu)
        {
            case "use_artifact":
                EH_btn_UI_Status(null);
                break;
            case "use_potion":
                EH_btn_UI_Status(null);
                break;
            case "use_jewel":
                EH_btn_UI_Status(null);
                break;
            case "use_star":
                EH_btn_UI_Status(null);
                break;

            case "use_skill":
                EH_btn_UI_Skill(null);
                break;
            case "use_mastery":
                EH_btn_UI_Mastery(null);
                break;
            case "use_costume":
                EH_btn_UI_Costume(null);
                break;
            case "use_part_weapon":
                EH_btn_UI_Upgrade(null);
                break;
            case "use_part_armor":
                EH_btn_UI_Upgrade(null);
                break;
            case "use_part_glove":
                EH_btn_UI_Upgrade(null);
                break;
            case "use_part_shose":
                EH_btn_UI_Upgrade(null);
                break;

            default:
                EH_btn_UI_Status(null);
                break;
        }
    }

    #region default menu

    /// <summary>
    /// Does nothing until m_bStartUI is set. After that it reopens whichever tab the global
    /// m_strGoSubMenu key names.
    /// </summary>
    public void ResetDisplay()
    {
        if (!m_bStartUI)
        {
            return;
        }

        SetCharacterMenu(CSingleton<CGlobalUI>.Instance.m_strGoSubMenu);
    }

    #endregion

    #region 의상
    /// <summary>
    /// The click data is ignored; every press rebuilds the costume list from the current
    /// character's skins.
    /// </summary>
    void EH_btn_costume(object data)
    {
        InitScrollCostume();
    }

    void InitScrollCostume()
    {
        string strScene = "";

        // Without the grid there is nowhere to place rows, so the method returns before touching
        // any state.
        if (m_CUI.GetUI(m_CUI.SbString(new object[] { "select_costume_grid", strScene })) == null)
        {
            return;
        }
        GameObject obj = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_costume");
        GameObject clone = null;
        
        CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo stInfo = characterControl.GetCharacterInfo(m_iCharacter);

        CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        // The first pass only counts the skins that will be shown. It must use exactly the same
        // filter as the second pass, or surplus clones would be left behind or needed rows
        // removed.
        int i = 0;
        var enumSkin = stInfo.dicSkin.GetEnumerator();
        while(enumSkin.MoveNext())
        {
            // A skin with iIndex above zero is listed only if it is linked to a shop entry. For
            // example, iIndex 0 with iShopSkin 0 is shown, while iIndex 3 with iShopSkin 0 is
            // skipped.
            if(stInfo.dicSkin[enumSkin.Current.Key].iIndex > 0)
            {
                if (stInfo.dicSkin[enumSkin.Current.Key].iShopSkin == 0)
                    continue;
            }

            // Any shop-linked skin also needs a price record with bActiveItem set. For example,
            // iShopSkin 12 whose record is missing or inactive is dropped from the list.
            if (stInfo.dicSkin[enumSkin.Current.Key].iShopSkin > 0)
            {
                stShopPrice tempStShopPrice = shopControl.GetShopCash(stInfo.dicSkin[enumSkin.Current.Key].iShopSkin);
                if (tempStShopPrice == null)
                    continue;
            
                if (!tempStShopPrice.bActiveItem)
                    continue;
            }

            i++;
        }
        // Rows left over from a longer earlier list are removed by index. For example, 5 existing
        // children with 3 visible skins removes clones 3 and 4.
        int iChilds = m_CUI.GetUIGridChildCount(m_CUI.SbString(new object[] { "select_costume_grid", strScene }));
        for (int j = i; j < iChilds; ++j)
        {
            m_CUI.RemoveDynamicUI(m_CUI.SbString(new object[] { "element_costume(Clone)", j }), true);
        }
        
        
        // The second pass reuses the counter as the row index, so row i always holds the i-th skin
        // that passed the filter.
        i = 0;
        enumSkin = stInfo.dicSkin.GetEnumerator();
        while (enumSkin.MoveNext())
        {
            if (stInfo.dicSkin[enumSkin.Current.Key].iIndex > 0)
            {
                if (stInfo.dicSkin[enumSkin.Current.Key].iShopSkin == 0)
                    continue;
            }

            if (stInfo.dicSkin[enumSkin.Current.Key].iShopSkin > 0)
            {
                stShopPrice tempStShopPrice = shopControl.GetShopCash(stInfo.dicSkin[enumSkin.Current.Key].iShopSkin);
                if (tempStShopPrice == null)
                    continue;

                if (!tempStShopPrice.bActiveItem)
                    continue;
            }

            // An existing row with this index is reused, and only the label, flags and button data
            // are rewritten. A new clone is added to the grid only when the row is missing.
            if (m_CUI.GetUI("element_costume(Clone)" + i) == null)
            {
                clone = (GameObject)GameObject.Instantiate(obj);

                this.m_CUI.AddDynamicUI(clone.transform, m_CUI.SbString(new object[] { "select_costume_grid", strScene }), i.ToString());
            }

            this.m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_costume_name", i }), stInfo.dicSkin[enumSkin.Current.Key].iNameCode);
            // The lock image is shown when the user does not own this skin. The highlight marks
            // the key held in m_dicSelectSkin for the current character.
            m_CUI.ActiveUI(m_CUI.SbString(new object[] { "image_costume_lock", i }), !CSingleton<CClient>.Instance.pUser.pUserInfo.CheckHaveSkin(stInfo.iIndex, enumSkin.Current.Key));
            m_CUI.ActiveUI(m_CUI.SbString(new object[] { "select_costume", i }), m_dicSelectSkin[m_iCharacter] == enumSkin.Current.Key);

            // The option text appears only for skin keys above zero, so key 0 never shows it.
            m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_costume_option", i }), enumSkin.Current.Key > 0);
            // Each row button calls select_skin, and the skin key stored as OnClick data tells
            // that handler which skin was picked.
            m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "btt_costume", i }), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "btt_costume", i }), "select_skin", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString(new object[] { "btt_costume", i }), enumSkin.Current.Key, UIButtonMessage.Trigger.OnClick);

            // When Gender2 reports that this skin uses the character's second gender, eGender2
            // decides the placeholder sprite instead of eGender.
            stCharacterInfo.e_Gender eGen = stInfo.eGender;
            if(stCharacterInfo.Gender2(stInfo.eCharacter, enumSkin.Current.Key))
            {
                eGen = stInfo.eGender2;
            }
            // An unset gender (0) falls back to the male placeholder, like male itself. Every
            // other value uses the female one.
            if(eGen == 0 ||
                eGen == stCharacterInfo.e_Gender.male)
            {
                m_CUI.EditUISprite(m_CUI.SbString(new object[] { "image_costume", i }), "skin_no_m");
            }
            else
            {
                m_CUI.EditUISprite(m_CUI.SbString(new object[] { "image_costume", i }), "skin_no_w");
            }
            ++i;
        }
        
        // Runs after the rows are filled so the button reflects the selection just highlighted.
        // The scroll bounds are then forced and the grid repositioned to fit the new row count.
        BuyButtonProcess(m_iCharacter);

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString(new object[] { "select_costume_panel", strScene }), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString(new object[] { "select_costume_grid", strScene }), true);
    }

    /// <summary>
    /// Configures the single confirm button for the selected skin of _iCharacter. It chooses
    /// between a use action, carrying the skin key as data, and a buy action, carrying the shop
    /// price record as data.
    /// </summary>
    void BuyButtonProcess(int _iCharacter)
    {
        bool bTest = true;
        
        CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo stInfo = characterControl.GetCharacterInfo(_iCharacter);
        CCharacter character = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(_iCharacter, CCharacter.e_ActiveTeam.TEAM_ONE);

        string scene = "";
        // The button is visible only when the user owns this character and the selection differs
        // from the skin already reserved. Later branches may override this.
        m_CUI.ActiveUI(m_CUI.SbString(new object[] { "Btt_costume_ok", scene}), character != null && !(character.iReservSkin == m_dicSelectSkin[_iCharacter]));
        m_CUI.ActiveUI(m_CUI.SbString(new object[] { "set_costume_period", scene}), false);

        // Key 0 takes the same use path as an owned skin, without checking ownership.
        if (m_dicSelectSkin[_iCharacter] == 0)
        {
            //기본 스킨.
            m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_costume_ok", scene}), 10000576);
            m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_costume_ok", scene}), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_costume_ok", scene}), "EH_btn_UseSkin", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_costume_ok", scene }), m_dicSelectSkin[_iCharacter], UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            bool bHave = false;
            // A key missing from the character's skin dictionary counts as not owned and falls
            // through to the buy path.
            if (stInfo.dicSkin.ContainsKey(m_dicSelectSkin[_iCharacter]))
                bHave = CSingleton<CClient>.Instance.pUser.pUserInfo.CheckHaveSkin(_iCharacter, m_dicSelectSkin[_iCharacter]);
            if (bHave)
            {
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_costume_ok", scene }), 10000576);
                m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_costume_ok", scene }), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_costume_ok", scene }), "EH_btn_UseSkin", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_costume_ok", scene }), m_dicSelectSkin[_iCharacter], UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_costume_ok", scene }), 20001615);
                
                // Buy path. If no price record exists for the skin, the button keeps its label and
                // visibility from above, but its action and data are not rewired here.
                stSkin stSkinInfo = characterControl.GetSkinInfo(_iCharacter, m_dicSelectSkin[_iCharacter]);
                
                CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

                stShopPrice tempStShopPrice = shopControl.GetShopCash(stSkinInfo.iShopSkin);
                if (tempStShopPrice != null)
                {
                    // A record that is not marked for sale hides the button even when the
                    // character is owned.
                    m_CUI.ActiveUI(m_CUI.SbString(new object[] { "Btt_costume_ok", scene}), (character != null) && (tempStShopPrice.bSellItem == bTest));
                    m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_costume_ok", scene }), this, UIButtonMessage.Trigger.OnClick);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_costume_ok", scene }), "EH_btn_BuySkin", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_costume_ok", scene }), tempStShopPrice, UIButtonMessage.Trigger.OnClick);

                    // A positive caption code switches the period panel to show only the centred
                    // caption text.
                    if (tempStShopPrice.iCodeCaption > 0)
                    {
                        m_CUI.ActiveUI(m_CUI.SbString(new object[] { "set_costume_period", scene}), true);
                        m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_costume_name", scene}), false);
                        m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_costume_period", scene}), false);
                        m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_costume_center", scene}), true);

                        m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_costume_center", scene}), tempStShopPrice.iCodeCaption);
                    }

                    // A positive start time means the item is sold only within a window, stored as
                    // a yyyyMMddHHmmss number.
                    if (tempStShopPrice.lStartTime > 0)
                    {
                        System.DateTime stStartTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                        System.DateTime stEndTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                        System.DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

                        string s1 = tempStShopPrice.lStartTime.ToString();
                        string s2 = tempStShopPrice.lEndTime.ToString();

                        {
                            // The first four characters of both bounds are replaced with the
                            // current server year. For example, 20190301000000 becomes
                            // 20240301000000 when the server year is 2024, so the window repeats
                            // every year.
                            string s3 = now.ToString("yyyyMMddHHmmss");
                            s1 = s3.Substring(0, 4) + s1.Substring(4, s1.Length - 4);
                            s2 = s3.Substring(0, 4) + s2.Substring(4, s2.Length - 4);
                        }

                        // A failed parse is swallowed. Any bound not yet parsed keeps the server
                        // time read above, so it equals now in the window check.
                        try
                        {
                            stStartTime = System.DateTime.ParseExact(s1, "yyyyMMddHHmmss", null);
                            stEndTime = System.DateTime.ParseExact(s2, "yyyyMMddHHmmss", null);
                        }
                        catch
                        { }
                        // Characters 4 to 7 are the month and day, shown as MM.DD. For example,
                        // 20240301000000 gives "03.01".
                        s1 = s1.Substring(4, 4);
                        s1 = s1.Insert(2, ".");

                        s2 = s2.Substring(4, 4);
                        s2 = s2.Insert(2, ".");
                        
                        // Inside the window, the period text replaces the centred caption shown by
                        // the caption branch.
                        if (stStartTime <= now &&
	                       now <= stEndTime)
                        {
                            m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_costume_name", scene}), true);
                            m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_costume_period", scene}), true);
                            m_CUI.ActiveUI(m_CUI.SbString(new object[] { "txt_costume_center", scene}), false);

                            m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "txt_costume_period", scene}), m_CUI.SbString(new object[] { s1,  " ~ " , s2 }));
                        }
                        // This final visibility check replaces the earlier ones. The button needs
                        // an owned character, a for-sale record and a server time within the
                        // window.
                        m_CUI.ActiveUI(m_CUI.SbString(new object[] { "Btt_costume_ok", scene}), ((character != null) && 
                                                                    (tempStShopPrice.bSellItem && stStartTime <= now &&
	                                                                now <= stEndTime)));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignores clicks whose button carries no data. Otherwise it previews the picked skin, records
    /// it as the selection and refreshes the displayed character. The selection is only written
    /// after swap_skin is called.
    /// </summary>
    void select_skin(object data)
    {        
        if (m_CUI.GetUIData(m_CUI.GetData(data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int select = (int)m_CUI.GetUIData(m_CUI.GetData(data).name, UIButtonMessage.Trigger.OnClick);

        swap_skin(m_iCharacter, select);
        m_dicSelectSkin[m_iCharacter] = select;
        swap_character(CItem.e_ItemPart.weapon);
    }

    /// <summary>
    /// Commits the skin whose key is stored on the confirm button. The character is looked up by
    /// the skin record's own character index, and nothing is written if the user does not own that
    /// character.
    /// </summary>
    void EH_btn_UseSkin(object data)
    {
        if (m_CUI.GetUIData(m_CUI.GetData(data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        int select = (int)m_CUI.GetUIData(m_CUI.GetData(data).name, UIButtonMessage.Trigger.OnClick);
        
        CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stSkin stSkinInfo = characterControl.GetSkinInfo(m_iCharacter, select);
        
        CCharacter stCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(stSkinInfo.iCharacterIndex, CCharacter.e_ActiveTeam.TEAM_ONE);
        if (stCharacter != null)
        {
            cTeamInfo teamInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.GetTeam(CCharacter.e_ActiveTeam.TEAM_ONE);
            // For a member of team one only the reserved skin changes. Otherwise the reserved skin
            // and the current skin are both set to the new index.
            if (teamInfo != null &&
                teamInfo.CheckTeam(m_iCharacter))
            {
                stCharacter.iReservSkin = stSkinInfo.iIndex;
            }
            else
                stCharacter.iReservSkin = stCharacter.iSkin = stSkinInfo.iIndex;
        }
        CSoundControl soundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        soundControl.Play("fx_ui_button3");

        // After the sound, the main UI is reassigned to this screen and the model is refreshed
        // with the committed skin.
        CSingleton<CGlobalUI>.Instance.SetMainUI(this.m_CUI);
        swap_character(CItem.e_ItemPart.weapon);
    }

    /// <summary>
    /// Resets every active character's selection to its saved reserved skin, discarding previews.
    /// m_lstCharacterInfo is sorted in place first, so the processing order follows SortByOrder.
    /// </summary>
    public void RestoreSkin()
    {
        CCharacterControl characterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        
        m_lstCharacterInfo.Sort(SortByOrder);

        CUserInfo stUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        for (int j = 0; j < m_lstCharacterInfo.Count; j++)
        {
            stCharacterInfo stCharacter = m_lstCharacterInfo[j];
            if (!stCharacter.bActive)
                continue;
            
            CCharacter tempCharacter = null;
            // Linear search for the first owned character whose index matches. Characters the user
            // does not own fall back to skin 0.
            foreach (CCharacter a in stUserInfo.lstCharacter)
            {
                if (a.iCharacterIndex == stCharacter.iIndex)
                {
                    tempCharacter = a;
                    break;
                }
            }

            if (tempCharacter != null)
            {
                m_dicSelectSkin[stCharacter.iIndex] = tempCharacter.iReservSkin;
                swap_skin(tempCharacter.iCharacterIndex, tempCharacter.iReservSkin);
            }
            else
            {
                m_dicSelectSkin[stCharacter.iIndex] = 0;
                swap_skin(stCharacter.iIndex, 0);
            }
        }
        // The model is refreshed once, after all selections have been reset.
        swap_character(CItem.e_ItemPart.weapon);
    }
    #endregion


    #region pet

    /// <summary>
    /// Coroutine that rebuilds the pet grid after waiting fDelay seconds. It returns early if the
    /// grid UI is missing when the wait ends.
    /// </summary>
    IEnumerator InitScrollPet(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        if (m_CUI.GetUI(m_CUI.SbString(new object[] { "select_cha_grid" })) == null)
        {
            yield break;
        }

        // Row slots are named from 1, and rows 1 to Count/4 + 1 are removed when present. For
        // example, 9 pets gives MaxCount 2, so rows 1, 2 and 3 are checked.
        int MaxCount = m_lstPetInfo.Count / 4;

        for (int k = 0; k <= MaxCount; k++)
        {
            if (m_CUI.GetUI(m_CUI.SbString(new object[] { "demong3_select_cha_slot(Clone)", (k + 1) })) != null)
            {
                m_CUI.RemoveDynamicUI(m_CUI.SbString(new object[] { "demong3_select_cha_slot(Clone)", (k + 1) }), true);
            }
        }

        GameObject obj = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/demong3_formation_item");
        GameObject clone = null;
        CPetControl petControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        CAdvanceControl advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        m_lstPetInfo.Sort(SortByOrder);

        CUserInfo stUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iCount = 0;
        int iLineCount = 0;
        int iLineNum = 0;
        int iSelectUILine = -1;

        for (int j = 0; j < m_lstPetInfo.Count; j++)
        {
            // Every fourth pet starts a new 1-based row, and a row slot is created only if one
            // with that number does not already exist.
            if ((iCount % 4) == 0)
            {
                iLineNum += 1;
                iLineCount = 0;

                if (m_CUI.GetUI(m_CUI.SbString(new object[] { "demong3_select_cha_slot(Clone)", iLineNum })) == null)
                {
                    GameObject temp = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong3_select_cha_slot"));
                    this.m_CUI.AddDynamicUI(temp.transform, "select_cha_grid", iLineNum.ToString());
                }
            }
            iCount++;
            iLineCount++;

            stPetInfo stPet = m_lstPetInfo[j];
            // Item clones are indexed by list position, so the sort above fixes which pet lands in
            // which cell.
            int i = j;

            if (m_iPet == stPet.iIndex)
            {
                // Records the zero-based row holding the currently selected pet.
                iSelectUILine = iLineNum - 1;
            }

            if (m_CUI.GetUI(m_CUI.SbString(new object[] { "demong3_formation_item(Clone)", i })) == null)
            {
                clone = (GameObject)GameObject.Instantiate(obj);

                // The pet goes into cell iLineCount-1 of its row. For example, j = 5 lands in row
                // 2, cell 1.
                this.m_CUI.AddDynamicUI(clone.transform, m_CUI.SbString(new object[] { "cha_slot", (iLineCount - 1), iLineNum }), i.ToString());
            }

            // The check mark needs the user to have the pet and that pet's bEquip to be set.
            this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_image_check", i }), stUserInfo.GetPet(stPet.iIndex) != null && stUserInfo.GetPet(stPet.iIndex).bEquip);

            m_CUI.EditButtonLinkScript(m_CUI.SbString(new object[] { "Btt_Character", i }), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString(new object[] { "Btt_Character", i }), "EH_btn_select_pet_slot", UIButtonMessage.Trigger.OnClick);
            // Each cell calls EH_btn_select_pet_slot with the pet's index as its OnClick data.
            m_CUI.SetUIData(m_CUI.SbString(new object[] { "Btt_Character", i }), stPet.iIndex, UIButtonMessage.Trigger.OnClick);

            this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_select", i }), stPet.iIndex == m_iPet);
            this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_image_leader", i }), false);

            if (stUserInfo.CheckPet(stPet.iIndex))
            {
                CPet tempPet = stUserInfo.GetPet(stPet.iIndex);
                this.m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "team_item_txt_lv", i }), m_CUI.SbString(new object[] { "Lv.", m_CUI.InsertComma(tempPet.iLevel.ToString()) }));
                // The star count is one per ten levels, starting at 1 and capped at 6. For
                // example, level 27 gives 3 and level 80 gives 6.
                int star = tempPet.iLevel / 10 + 1;
                if (star > 6) star = 6;
                this.m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "team_item_txt_star_num", i }), m_CUI.InsertComma(star.ToString()));

                // Colours are restored because a reused cell may have been greyed out by an
                // earlier build for a pet the user did not have.
                this.m_CUI.RevertOriginalColor(m_CUI.SbString(new object[] { "team_item_image", i }));
                this.m_CUI.RevertOriginalColor(m_CUI.SbString(new object[] { "team_item_star1", i }));

                this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_mastery", i }), false);
                this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_txt_master", i }), false);
                this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_txt_mastery", i }), false);
            }
            else
            {
                // Pets the user does not have show level 0 and one star, with their image and star
                // greyed out.
                this.m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "team_item_txt_lv", i }), m_CUI.SbString(new object[] { "Lv. 0" }));
                this.m_CUI.EditUILabelText(m_CUI.SbString(new object[] { "team_item_txt_star_num", i }), m_CUI.InsertComma(1.ToString()));

                this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_mastery", i }), false);
                this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "team_item_txt_mastery", i }), false);

                this.m_CUI.SetColor(m_CUI.SbString(new object[] { "team_item_image", i }), Color.gray);
                this.m_CUI.SetColor(m_CUI.SbString(new object[] { "team_item_star1", i }), Color.gray);
            }

            this.m_CUI.EditUISprite(m_CUI.SbString(new object[] { "team_item_image", i }), stPet.sIcon);
            this.m_CUI.ActiveUI(m_CUI.SbString(new object[] { "icon_character_trainning", i }), false);

            // Repositioning and scroll-bound clamping run after every item, so the grid is laid
            // out with each cell added.
            m_CUI.SetUIGridRepositionNow("select_cha_grid", true);
            StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_cha_Panel", 0f));
        }
    }

    #endregion

}
