/*
 * Fills the skill panel for the selected pet or hunter character and carries out a skill upgrade
 * when its button is clicked. disp_petskill and disp_skill build the element_skill entries in
 * select_skill_grid for the grade in CGlobalUI.eSkillMenu, and bind each Btt_upgrade_skill button
 * to an upgrade handler. Each handler checks the cap and the cost, deducts the currency, raises
 * the pet level or the skill power, replays the level-up tween and redraws through swap_pet or
 * swap_character. An item-paid pet upgrade waits for a server "itemremove" reply; the m_iTemp and
 * m_biTemp fields carry the amounts so that ResponseItemRemove can finish the upgrade or restore
 * the items. The rank effects spawn the Rank_up_set overlay and schedule a follow-up call after
 * two seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;
using SimpleJSON;

public partial class CChildCharacterUI : CChildUI
{
    /// <summary>
    /// Draws the pet's single passive skill for the current grade, plus the star label, the fill
    /// bar and the upgrade button binding.
    /// </summary>
    void disp_petskill()
    {
        // Returns before touching any widget when the grid has not been built, so calling this
        // early does nothing.
        if( null == m_CUI.GetUI("select_skill_grid") )
        {
            return;
        }

        CPetControl cPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        stPetInfo sPetInfo = cPetControl.GetPetInfo(m_iPet);
        
        
        CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CPet cPet = cUserInfo.GetPet(m_iPet);
        // For pets the star label shows the pet level against a fixed 60; for example, level 23
        // gives "23 / 60". A missing pet shows 0.
        int iAllGradeStar = 0;
        
        if(cPet != null)
        {
            iAllGradeStar = cPet.iLevel;
        }

        int iMaxAllGradeStar = 60;
        m_CUI.EditUILabelText("txt_skill_star_count", m_CUI.SbString( iAllGradeStar," / ",iMaxAllGradeStar));

        // A menu index past select_5 is clamped back to select_5, and swap_pet takes over the
        // redraw. Returning here keeps the out-of-range grade from indexing sPetInfo.lstSkill
        // below.
        if(CSingleton<CGlobalUI>.Instance.eSkillMenu > CChildCharacterUI.e_SkillMenu.select_5)
        {
            CSingleton<CGlobalUI>.Instance.eSkillMenu = CChildCharacterUI.e_SkillMenu.select_5;
            swap_pet();
            return;
        }

        // The grade is one-based, taken from the enum's numeric value plus one. Pet lookups
        // subtract one again; for example, a menu value of 2 gives grade 3 and reads lstSkill[2].
        byte btSkillGrade = (byte)(CSingleton<CGlobalUI>.Instance.eSkillMenu + 1);

        
        int iCurrentSkillPower = 0;
        int iMaxSkillPower = 0;
        if(cPet != null)
        {
            iCurrentSkillPower = cPet.GetGradeAllSkillPower(btSkillGrade - 1);
            iMaxSkillPower = cPet.GetGradeMaxSkillPower(btSkillGrade - 1);
        }

        // The bar is filled against a fixed maximum of 10. This matches the cap of 10 in
        // EH_btn_pet_skill_upgrade_ok and the rank-effect check in PetbuyProcess.
        m_CUI.EditUISpriteFillAmount("skill_star_bar",CDefine.CalPercent(10, iCurrentSkillPower));
        string strSkillInfo = sPetInfo.lstSkill[btSkillGrade - 1];
        
        // Removes every existing entry, because a pet shows only one. Slot 0 is then recreated
        // below.
        for(int i=0,max=m_CUI.GetUIGridChildCount("select_skill_grid");i<max;i++)
        {
            m_CUI.RemoveDynamicUI(m_CUI.SbString( "element_skill(Clone)",i ), true);
        }
        
        
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        GameObject goTemp = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_skill");
        GameObject go = null;
        
        // Instantiates the entry prefab only when slot 0 is absent. The bindings that follow are
        // reapplied on every redraw either way.
        if( null == m_CUI.GetUI( m_CUI.SbString( "element_skill(Clone)",0 ) ) )
        {
            go = (GameObject)Object.Instantiate(goTemp);
            m_CUI.AddDynamicUI(go.transform, "select_skill_grid",0.ToString());
        }
        // The press and release handlers live on m_CUI and receive the skill string, the pet table
        // row and the pet object as their three data slots.
        m_CUI.EditButtonLinkScript(m_CUI.SbString( "element_skill(Clone)",0 ), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString( "element_skill(Clone)",0 ), "EH_btn_PressPetSkillDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString( "element_skill(Clone)",0 ), strSkillInfo, UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData2(m_CUI.SbString( "element_skill(Clone)",0 ), sPetInfo, UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData3(m_CUI.SbString( "element_skill(Clone)",0 ), cPet, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString( "element_skill(Clone)",0 ), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString( "element_skill(Clone)",0 ), "EH_btn_ReleasePetSkillDetail", UIButtonMessage.Trigger.OnRelease);
        m_CUI.SetPetSkillInfomation(0.ToString(), strSkillInfo, sPetInfo, cPet);

        // A pet skill entry is parsed as a numeric passive id, with no 'a' prefix handling as in
        // disp_skill. The upgrade button carries that passive's iIndex to
        // EH_btn_pet_skill_upgrade_ok.
        stSkillPassive sSkillInfo = cSkillControl.GetSkillPassive(int.Parse(strSkillInfo));
        m_CUI.EditButtonLinkScript(m_CUI.SbString( "Btt_upgrade_skill",0 ), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString( "Btt_upgrade_skill",0 ), "EH_btn_pet_skill_upgrade_ok", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString( "Btt_upgrade_skill",0 ), sSkillInfo.iIndex, UIButtonMessage.Trigger.OnClick);

        
    }

    /// <summary>
    /// Draws up to four skills of the character for the selected grade, reusing existing entries,
    /// and binds each upgrade button with the skill index, its active or passive kind and its list
    /// slot.
    /// </summary>
    void disp_skill()
    {
        if( null == m_CUI.GetUI("select_skill_grid") )
        {
            return;
        }

        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = cCharacterControl.GetCharacterInfo(m_iCharacter);
        
        
        CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CCharacter cCharacter = cUserInfo.GetCharacter(m_iCharacter, 0);
        // The star label totals grade 0 against the character's grade-0 maximum. When there is no
        // character it falls back to 0 out of 40.
        int iAllGradeStar = 0;
        
        if(cCharacter != null)
        {
            iAllGradeStar = cCharacter.GetGradeAllSkillPower(0);
        }

        int iMaxAllGradeStar = 40;
        if(cCharacter != null)
        {
            iMaxAllGradeStar = cCharacter.GetGradeMaxSkillPower(0);
        }

        m_CUI.EditUILabelText("txt_skill_star_count", m_CUI.SbString( iAllGradeStar," / ",iMaxAllGradeStar));

        // Unlike the pet path, this grade value is passed to the character unchanged, not reduced
        // by one.
        byte btSkillGrade = (byte)(CSingleton<CGlobalUI>.Instance.eSkillMenu + 1);

        
        int iCurrentSkillPower = 0;
        int iMaxSkillPower = 40;
        if(cCharacter != null)
        {
            iCurrentSkillPower = cCharacter.GetGradeAllSkillPower(btSkillGrade);
            iMaxSkillPower = cCharacter.GetGradeMaxSkillPower(btSkillGrade);
        }

        // The bar shows the selected grade's power against that grade's maximum, or against 40
        // when no character is loaded.
        m_CUI.EditUISpriteFillAmount("skill_star_bar",CDefine.CalPercent(iMaxSkillPower, iCurrentSkillPower));
        List<string> lstSkillInfo = new List<string>();
        
        // Takes a slice of four skills starting at menu value times four; for example, menu value
        // 2 covers indices 8 to 11. Indices beyond lstSkill.Count are skipped, so the last grade
        // may show fewer entries.
        for(int i= ((int)CSingleton<CGlobalUI>.Instance.eSkillMenu) * 4;i<((int)CSingleton<CGlobalUI>.Instance.eSkillMenu) * 4 + 4;i++)
        {
            if(i < sCharacterInfo.lstSkill.Count)
            {
                lstSkillInfo.Add(sCharacterInfo.lstSkill[i]);
            }
        }
        
        // Removes only the entries past the new count, so the surviving ones are rebound rather
        // than recreated. For example, with 4 shown and 2 needed, entries 2 and 3 are removed.
        for(int i=lstSkillInfo.Count,max=m_CUI.GetUIGridChildCount("select_skill_grid"); i<max; ++i )
        {
            m_CUI.RemoveDynamicUI(m_CUI.SbString( "element_skill(Clone)",i ), true);
        }
        
        
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        GameObject goTemp = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_skill");
        GameObject go = null;
        
        
        // The loop index is also the entry's name suffix and the slot used later for the
        // Levelup_skill and txt_skill_lv animations.
        for(int i = 0,max=lstSkillInfo.Count;i<max;i++)
        {
            if(null == m_CUI.GetUI( m_CUI.SbString( "element_skill(Clone)",i ) ) )
            {
                go = (GameObject)Object.Instantiate(goTemp);
                m_CUI.AddDynamicUI(go.transform, "select_skill_grid",i.ToString());
            }

            m_CUI.EditButtonLinkScript(m_CUI.SbString( "element_skill(Clone)",i ), m_CUI, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString( "element_skill(Clone)",i ), "EH_btn_PressSkillDetail", UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData(m_CUI.SbString( "element_skill(Clone)",i ), lstSkillInfo[i], UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData2(m_CUI.SbString( "element_skill(Clone)",i ), sCharacterInfo, UIButtonMessage.Trigger.OnPress);
            m_CUI.SetUIData3(m_CUI.SbString( "element_skill(Clone)",i ), cCharacter, UIButtonMessage.Trigger.OnPress);


            m_CUI.EditButtonLinkScript(m_CUI.SbString( "element_skill(Clone)",i ), m_CUI, UIButtonMessage.Trigger.OnRelease);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString( "element_skill(Clone)",i ), "EH_btn_ReleaseSkillDetail", UIButtonMessage.Trigger.OnRelease);

            m_CUI.SetSkillInfomation(i.ToString(), lstSkillInfo[i], sCharacterInfo, cCharacter);


            string szSkillInfo = lstSkillInfo[i];
            string szIndex = i.ToString();
            // A leading 'a' marks an active skill whose numeric id follows the prefix. Any other
            // entry is parsed whole as a passive id, so each entry is expected to be non-empty and
            // numeric apart from that prefix.
            if(szSkillInfo[0] == 'a')
            {
                stSkillInfo sSkillInfo = cSkillControl.GetSkillInfo(int.Parse(szSkillInfo.Substring(1, szSkillInfo.Length - 1)));

                m_CUI.EditButtonLinkScript(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), "EH_btn_skillinfo_upgrade_ok", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), sSkillInfo.iIndex, UIButtonMessage.Trigger.OnClick);
                // Data2 tells EH_btn_skillinfo_upgrade_ok which skill table to read, and Data3
                // tells it which slot to animate.
                m_CUI.SetUIData2(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), CCharacter.cSkillInfo.e_Active.active, UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData3(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), i, UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                stSkillPassive sSkillInfo = cSkillControl.GetSkillPassive(int.Parse(szSkillInfo));
                m_CUI.EditButtonLinkScript(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), this, UIButtonMessage.Trigger.OnClick);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), "EH_btn_skillinfo_upgrade_ok", UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), sSkillInfo.iIndex, UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData2(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), CCharacter.cSkillInfo.e_Active.passive, UIButtonMessage.Trigger.OnClick);
                m_CUI.SetUIData3(m_CUI.SbString( "Btt_upgrade_skill",szIndex ), i, UIButtonMessage.Trigger.OnClick);
            }
        }

        // While biReturn is positive, advances the skill-touch tutorial step. Its highlight UI is
        // shown only if a character is loaded.
        if(cUserInfo.biReturn > 0)
        {
            CTutorialControl cTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            cTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.image_skill_touch_back);

            if(cTutorialControl.CheckSimpleTutorialProcess(stSimpleTutorial.e_Type.image_skill_touch_back))
            {
                stSimpleTutorial sSimpleTutorial = cTutorialControl.GetSimpleTutorial(stSimpleTutorial.e_Type.image_skill_touch_back);
                m_CUI.ActiveUI(sSimpleTutorial.strUI, cCharacter != null);
            }
        }

        // After children are added or removed, forces the scroll view back within bounds and
        // repositions the grid so that the entries lay out again.
        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("select_skill_Panel", 0));
        m_CUI.SetUIGridRepositionNow("select_skill_grid", true);
    }

    /// <summary>
    /// Upgrades a pet's passive skill by one level after checking the per-grade cap of 10 and the
    /// price. Payment comes from the item, return or cash pool chosen by the pet's buy type. Item
    /// payments are confirmed by the server before PetbuyProcess runs.
    /// </summary>
    private void EH_btn_pet_skill_upgrade_ok(object data)
    {
        if( null == m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick))
        {
            return;
        }

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        // Clears the rollback fields so that a failed reply never restores amounts left over from
        // an earlier attempt.
        m_iTempItemIndex = 0;
        m_iTempItemClidneIndex = 0;
        m_biTempCost = 0;
        m_biTempClientCost = 0;
        CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CPet cPet = cUserInfo.GetPet( m_iPet );
        if( null == cPet )
        {
            return;
        }

        CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SKILL_CONTROL);
        CPetControl cPetControl = (CPetControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_PET_CONTROL);
        
        stPetInfo sPetInfo = cPetControl.GetPetInfo(m_iPet);


        byte btSkillGrade = (byte)(CSingleton<CGlobalUI>.Instance.eSkillMenu + 1);

        int iMaxAllGradeStar = 10;

        
        string szSkillInfo = string.Empty;
        stSkillPassive sSkillInfo = cSkillControl.GetSkillPassive( iIndex );
        szSkillInfo = sSkillInfo.strLinkCost;


        int iCurrentSkillPower = cPet.GetGradeAllSkillPower(btSkillGrade - 1);
        // At or above 10 power in this grade, the upgrade is refused with a timed centre message.
        if( iMaxAllGradeStar <= iCurrentSkillPower )
        {
            CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            cSystemMessageControl.Add( E_SYS_MESSAGE.centerItem, 2.0f, cLanguageControl.GetText(20000890));
            return;
        }

        CPetControl.e_PetCostType eCostType = sPetInfo.iBuytype;
        // Starts from the return balance, so a buy type missing from the switch is checked against
        // biReturn. Magotear reads the same value explicitly.
        long lCurrentCost = ReturnToLong(cUserInfo.biReturn.ToString());
        // The price comes from the skill's link-cost string at the current power level.
        long lItemCostLimit = cSkillControl.GetSkillCost(szSkillInfo, iCurrentSkillPower);

        switch( eCostType )
        {
        case CPetControl.e_PetCostType.guildmedal:        lCurrentCost = cUserInfo.GetItemCount(899988);            break;
        case CPetControl.e_PetCostType.honorstone:        lCurrentCost = cUserInfo.GetItemCount(899992);            break;
        case CPetControl.e_PetCostType.magomarble:        lCurrentCost = cUserInfo.GetItemCount(899993);            break;
        case CPetControl.e_PetCostType.magotear:        lCurrentCost = ReturnToLong(cUserInfo.biReturn.ToString());break;
        case CPetControl.e_PetCostType.ruby:            lCurrentCost = cUserInfo.GetCash();                        break;
        }


        // Not enough of the chosen currency ends the click silently.
        if( lCurrentCost < lItemCostLimit )
        {
            return;
        }


        bool bItemPurchase = false;

        int iItemIndex = 899993;
        int itemClientIndex = 0;
        long lResultRemoveCost = 0;

        // Item-paid types set the item to charge and a second item to spend first, and mark the
        // purchase as needing the server. Magotear and ruby leave bItemPurchase false.
        switch( eCostType )
        {
        case CPetControl.e_PetCostType.guildmedal:
            iItemIndex = 899988;
            itemClientIndex = 899987;
            bItemPurchase = true;
            break;
        case CPetControl.e_PetCostType.honorstone:
            iItemIndex = 899992;
            itemClientIndex = 899991;
            bItemPurchase = true;
            break;
        case CPetControl.e_PetCostType.magomarble:
            iItemIndex = 899993;
            itemClientIndex = 0;
            bItemPurchase = true;
            break;
        }
        
        m_iTempItemClidneIndex = itemClientIndex;
        
        // The second item is spent first, taking at most the full price. For example, a price of
        // 30 with 12 held removes 12 and leaves 18 to charge. With 50 held it removes 30 and the
        // price drops to -20, so no server call is made.
        CItem itemClient = cUserInfo.GetItem(itemClientIndex);
        if(itemClient != null)
        {
            long lItemCount = itemClient.iItemCount;
            long lItemCountLimit = lItemCostLimit;
            if (lItemCostLimit - lItemCount > 0)
            {
                lItemCountLimit = lItemCostLimit - (lItemCostLimit - lItemCount);
            }

            // Records how many were removed, so that a failed server reply can add them back.
            m_biTempClientCost = lItemCountLimit;
            cUserInfo.RemoveItem(itemClientIndex, (int)lItemCountLimit);
            lItemCostLimit -= lItemCount;
        }


        // The remaining price is deducted from the local count before the request is sent. The
        // index and amount are stored so that ResponseItemRemove can confirm or undo the
        // deduction.
        if( bItemPurchase )
        {
            if(lItemCostLimit > 0)
            {
                m_biTempCost = lItemCostLimit;
                m_iTempItemIndex = iItemIndex;
                CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iItemIndex, cUserInfo.GetItemCount(iItemIndex) - (int)lItemCostLimit);
                #region api
                WWWForm form = new WWWForm();
                form.AddField("cmd", "itemremove");
                form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                form.AddField("itemindex", iItemIndex);
                form.AddField("count", lItemCostLimit.ToString());
                
                
                     
                    // PetbuyProcess needs the skill index after the async reply, and PetbuyProcess
                    // itself clears it. The empty popup stays open until the response closes it.
                    m_iTempSkillIndex = iIndex;
                    CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseItemRemove, false, 35006, 0f));
                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
                
                #endregion
            }
            else
            {
                PetbuyProcess(iIndex, btSkillGrade);
            }
        }
        else
        {
            // Non-item types are charged locally at once: magotear from the return balance, ruby
            // from cash. Any other type deducts nothing here before the level-up.
            if(eCostType == CPetControl.e_PetCostType.magotear)
            {
                cUserInfo.AddReturn( -lItemCostLimit );
            }
            else if(eCostType == CPetControl.e_PetCostType.ruby)
            {
                cUserInfo.AddCash( -lItemCostLimit );
            }

            PetbuyProcess(iIndex, btSkillGrade);
        }

    }

    /// <summary>
    /// Handles the server reply to "itemremove". On success it applies the server's item count and
    /// completes the pet upgrade. Otherwise it adds back both local deductions, saves, redraws and
    /// shows an error popup.
    /// </summary>
    private void ResponseItemRemove(string data)
    {
        // Closes the waiting popup first, whatever the outcome.
        m_CUI.EH_btn_popup_empty();

        #region Response
        JSONNode node = JSON.Parse(data);
        int iResultCode = 0;
        int iItemIndex = 0;
        int iItemCount = 0;

        // root node 
        for(int i=0,max = node.Count; i<max; i++)
        {
            // data
            for(int j = 0,jmax=node[i].Count; j < jmax; j++)
            {
                // Every child of every root entry is visited and each overwrites the three values,
                // so the last entry wins. An empty reply leaves iResultCode at 0 and takes the
                // restore branch.
                iResultCode = int.Parse(node[i][j]["iResultCode"]);
                iItemIndex = int.Parse(node[i][j]["iItemIndex"]);
                iItemCount = int.Parse(node[i][j]["iItemCount"]);
            }
        }
        
        
        if(iResultCode == 1)
        {
            // The server count replaces the locally deducted value, keeping the client in step
            // with the server.
            CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(iItemIndex, iItemCount);
            PetbuyProcess( m_iTempSkillIndex, (byte)(CSingleton<CGlobalUI>.Instance.eSkillMenu + 1) );
        }
        else
        {
            CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            CItem itemClient = cUserInfo.GetItem(m_iTempItemClidneIndex);
            
            if(itemClient != null)
            {
                // Adds back what was taken from the second item, but only if that item is still
                // found in the inventory.
                CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(m_iTempItemClidneIndex, itemClient.iItemCount + int.Parse(m_biTempClientCost.ToString()));
            }

            CSingleton<CClient>.Instance.pUser.pUserInfo.SetItemCount(m_iTempItemIndex, cUserInfo.GetItemCount(m_iTempItemIndex) + int.Parse(m_biTempCost.ToString()));
            CSingleton<CFileControl>.Instance.SaveFile();
            swap_pet();
            CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLanguageControl.GetText(10006028),null,"RemovePopupUI", m_CUI);
        }
#endregion

    }

    /// <summary>
    /// Applies a paid pet upgrade by raising the pet level by one, then plays the slot-1 level-up
    /// tween and saves. It assumes the pet exists; callers must have already taken payment.
    /// </summary>
    private void PetbuyProcess( int iIndex, byte btSkillGrade ){

        m_iTempSkillIndex = 0;
        CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SKILL_CONTROL);
        CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CPet cPet = cUserInfo.GetPet( m_iPet );

        cPet.SetLevel(cPet.iLevel + 1);
        m_CUI.RemoveActiveUI(m_CUI.SbString( "Levelup_skill",1 ));
        // The sequence clears the active state, shows the tween, enables it and schedules the hide
        // after the tween's own duration, so that rapid clicks restart the animation.
        m_CUI.ActiveUI(m_CUI.SbString( "Levelup_skill",1 ),true, false); 
        m_CUI.SetTweenerEnable(m_CUI.SbString( "Levelup_skill",1 ), true, false);
        m_CUI.ActiveUI(m_CUI.SbString( "Levelup_skill",1 ),false, false, m_CUI.GetTweenTime(m_CUI.SbString( "Levelup_skill",1 )));
        m_CUI.AddImpactUI(m_CUI.SbString( "txt_skill_lv",1 ), 0, m_CUI.GetTweenTime(m_CUI.SbString( "Levelup_skill",1 )), true, false, false);
        stSkillPassive sltSkillInfo = cSkillControl.GetSkillPassive(iIndex);

        // Party-, team- and innerTeam-scoped passives change shared stats, so the stat points are
        // recomputed.
        if( stSkillPassive.e_Party.party == sltSkillInfo.eParty
            || stSkillPassive.e_Party.team == sltSkillInfo.eParty
            || stSkillPassive.e_Party.innerTeam == sltSkillInfo.eParty )
        {
            cUserInfo.ResetStatsPoint( true, true );
        }

        // The redraw happens before the grade total is read, so the panel already shows the new
        // level.
        swap_pet();
        int iAllGradeStar = cPet.GetGradeAllSkillPower(btSkillGrade - 1);

        // The rank effect plays only on the click where this grade reaches exactly 10 and the
        // grade is below 6; for example, going from 9 to 10 in grade 3.
        if(iAllGradeStar == 10 && btSkillGrade < 6)
        {
            EH_btn_pet_rank_effect();
        }

        
        CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        cSoundControl.Play("fx_Get_item");
        cSoundControl.Play("fx_ui_button3");
        // Returns main-UI focus to this panel and saves the profile after every pet upgrade.
        CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );
        CSingleton<CFileControl>.Instance.SaveFile();
    }

    /// <summary>
    /// Upgrades one skill of a character by one power level, paid from the return balance. When the
    /// grade total reaches 40 below grade 7, the character's grade rises and the rank effect plays.
    /// Every fourth point otherwise triggers EH_btn_rank_up.
    /// </summary>
    private void EH_btn_skillinfo_upgrade_ok(object data)
    {
        if( null == m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick))
        {
            return;
        }

        int iIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CCharacter.cSkillInfo.e_Active eActive =                     (CCharacter.cSkillInfo.e_Active)m_CUI.GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        int iSkillListIndex = (int)m_CUI.GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CUserInfo cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CCharacter cCharacter = cUserInfo.GetCharacter(m_iCharacter, 0);
        
        
        if(cCharacter == null)
        {
            return;
        }

        CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_SKILL_CONTROL);
        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfo = cCharacterControl.GetCharacterInfo(m_iCharacter);
        
        byte btMastery = 1;
        byte btMasterRank = 0;
        if(cCharacter != null)
        {
            btMastery = cCharacter.btMastery;
            btMasterRank = cCharacter.btMasterRank;
        }

       

        byte btSkillGrade = (byte)(CSingleton<CGlobalUI>.Instance.eSkillMenu + 1);

        // The per-grade cap comes from the character's mastery and mastery rank, with the grade
        // reduced to zero-based.
        stMastery sMastery = cSkillControl.GetMasteryInfo( btMastery, btMasterRank );
        int iSkillPowerLimit = sMastery.GetSkillMax((byte)(btSkillGrade - 1));

        string szSkillInfo = string.Empty;
        // The enum's zero value reads the active-skill table; any other value reads the passive
        // table. Both give the link-cost string used for the price.
        if(eActive == 0)
        {
            stSkillInfo sSkillInfo = cSkillControl.GetSkillInfo( iIndex );
            szSkillInfo = sSkillInfo.strLinkCost;
        }
        else
        {
            stSkillPassive sSkillInfo = cSkillControl.GetSkillPassive( iIndex );
            szSkillInfo = sSkillInfo.strLinkCost;
        }
            
        int iCurrentSkillPower = cCharacter.GetSkillPower( eActive, iIndex );

        if( iSkillPowerLimit <= iCurrentSkillPower )
        {
            CSystemMessageControl cSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            cSystemMessageControl.Add( E_SYS_MESSAGE.centerItem, 2.0f, cLanguageControl.GetText(20000890));
            return;
        }

        long lResultUpgradeCost = cSkillControl.GetSkillCost(szSkillInfo, iCurrentSkillPower);
        // Only the return balance pays for character skills; a shortfall ends the click silently.
        if( cUserInfo.biReturn < lResultUpgradeCost )
        {
            return;
        }

        
        // Snapshots grade, mastery and core stats before the change, so that EH_btn_rank_effect
        // can show the before and after values.
        m_btPrevGrade = cCharacter.btGrade;
        m_btPrevMastery = cCharacter.btMastery;
        m_btPrevMasterRank = cCharacter.btMasterRank;
        m_biPrevAttack = cCharacter.pPlayerInfo.biDispAttack;
        m_biPrevDeffence = cCharacter.pPlayerInfo.biDeffence;
        m_biPrevMaxHP = cCharacter.pPlayerInfo.biMaxHP;

        cCharacter.SetSkillPower( eActive, iIndex, iCurrentSkillPower + 1 );

        // The total is taken after the increment, so the threshold checks below see the new value.
        int iAllGradeStar = cCharacter.GetGradeAllSkillPower( btSkillGrade );

        if(iAllGradeStar == 40 && btSkillGrade < 7)
        {
            cCharacter.btGrade = (byte)(cCharacter.btGrade + 1);

            // The raised grade is clamped to the character table's maximum rank.
            if(sCharacterInfo.btMaxRank < cCharacter.btGrade)
            {
                cCharacter.btGrade = sCharacterInfo.btMaxRank;
            }

            cUserInfo.QuestProcess( CQuestControl.e_Action.starCharacter, cCharacter.btGrade, 0, cCharacter.iCharacterIndex, 0, 0, 0, 0, 0, 0 );

            cTrainingHunter cMastery = cUserInfo.GetTrainingHunterCharacter( cCharacter.iCharacterIndex );
            if( null != cMastery )
            {
                // Drops the cached training info for this character so that it is rebuilt for the
                // new grade.
                cMastery.pTrainingInfo = null;
            }


            CUnitManager cUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            if( null != cUnitManager )
            {
                // If the character has a live unit with a 3v3 mark, its aura sprite is updated to
                // the new grade.
                CUnit cUnit = cUnitManager.GetUnit(cCharacter.sCharacterInfo.eCharacter);
                if( null != cUnit && null != cUnit.pObject3v3MarkVisual )
                {
                    UISprite sprite = (UISprite)cUnit.pObject3v3MarkVisual.pGameObject.GetComponentInChildren (typeof(UISprite));
                    sprite.spriteName = CDefine.GetGradeAura(cUnit.pCharacter.btGrade);
                }
            }
        }


        // The price is deducted only after all early exits have passed, so a refused upgrade costs
        // nothing.
        cUserInfo.AddReturn( -lResultUpgradeCost );
        m_CUI.RemoveActiveUI(m_CUI.SbString( "Levelup_skill",iSkillListIndex ));

        m_CUI.ActiveUI(m_CUI.SbString( "Levelup_skill",iSkillListIndex ),true, false); 
        m_CUI.SetTweenerEnable(m_CUI.SbString( "Levelup_skill",iSkillListIndex ), true, false);

        m_CUI.ActiveUI(m_CUI.SbString( "Levelup_skill",iSkillListIndex ),false, false, m_CUI.GetTweenTime(m_CUI.SbString( "Levelup_skill",iSkillListIndex )));
        m_CUI.AddImpactUI(m_CUI.SbString( "txt_skill_lv",iSkillListIndex ), 0, m_CUI.GetTweenTime(m_CUI.SbString( "Levelup_skill",iSkillListIndex )), true, false, false);

        if(eActive == CCharacter.cSkillInfo.e_Active.passive)
        {
            stSkillPassive sltSkillInfo = cSkillControl.GetSkillPassive(iIndex);

            if( stSkillPassive.e_Party.party == sltSkillInfo.eParty
                || stSkillPassive.e_Party.team == sltSkillInfo.eParty
                || stSkillPassive.e_Party.innerTeam == sltSkillInfo.eParty )
            {
                cUserInfo.ResetStatsPoint( true, true );
            }
        }

        // Redraws the character view, including the skill panel, before the rank effects read the
        // new values.
        swap_character(CItem.e_ItemPart.weapon);

        // The 40 case is checked first, so a grade-up does not also fire EH_btn_rank_up. At grade
        // 7 or above, 40 fails the first test and, as a multiple of four, reaches EH_btn_rank_up.
        if(iAllGradeStar == 40 && btSkillGrade < 7)
        {
            EH_btn_rank_effect();

            CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            cItemControl.CheckEmblemList(cEmblem.e_Type.character, cEmblem.e_SubType.none);
            cUserInfo.ResetStatsPoint(true, true);
        }
        else if(iAllGradeStar % 4 == 0)
        {
            EH_btn_rank_up();
        }



        

        cUserInfo.setGrowupEventResult("hunterskillup", 1);
        

        CSoundControl cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        cSoundControl.Play("fx_Get_item");
        cSoundControl.Play("fx_ui_button3");
        CSingleton<CGlobalUI>.Instance.SetMainUI( m_CUI );

        // Saves immediately only when the grade rose; ordinary power increments are not saved
        // here.
        if(m_btPrevGrade < cCharacter.btGrade)
        {
            CSingleton<CFileControl>.Instance.SaveFile();
        }

        CSingleton<CClient>.Instance.TrackEvent("Level", "SkillUp", iIndex.ToString(), string.Empty, 1);
    }

    /// <summary>
    /// Shows the pet rank-up overlay, creating it under Anchor only once. It labels the before and
    /// after ranks as the level divided by ten and that plus one; for example, level 20 shows 2 and
    /// 3.
    /// </summary>
    void EH_btn_pet_rank_effect()
    {
        if( null == m_CUI.GetUI("Rank_up_set(Clone)") )
        {
            GameObject goTemp = (GameObject)ResourceSwitcher.Load("Prefabs/FX/Rank_up_set");
            GameObject go = (GameObject)Object.Instantiate(goTemp);
            m_CUI.AddDynamicUI(go.transform, "Anchor", string.Empty);
        }

        CPetControl cPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        CPet cPet = CSingleton<CClient>.Instance.pUser.pUserInfo.GetPet(m_iPet);
        stPetInfo sPetInfo = cPetControl.GetPetInfo(m_iPet);
        m_CUI.EditUISprite("cha01_item_image",sPetInfo.sIcon, null);
        m_CUI.EditUISprite("cha02_item_image",sPetInfo.sIcon, null);

        m_CUI.EditUILabelText("cha01_item_txt_rank_num", m_CUI.InsertComma( ((int)cPet.iLevel / 10).ToString()));
        m_CUI.EditUILabelText("cha02_item_txt_rank_num", m_CUI.InsertComma( ((int)cPet.iLevel / 10 + 1).ToString()));

        m_CUI.ActiveUI("cha01_item_txt_mastery", false);
        m_CUI.ActiveUI("cha02_item_txt_mastery", false);
        // Cancelling first makes repeated rank-ups restart the two-second timer instead of
        // stacking removals.
        CancelInvoke("EH_btn_Pet_rank_up");
        Invoke("EH_btn_Pet_rank_up", 2.0f);
    }

    /// <summary>
    /// Removes the rank-up overlay that EH_btn_pet_rank_effect created.
    /// </summary>
    void EH_btn_Pet_rank_up()
    {
        m_CUI.RemoveDynamicUI("Rank_up_set(Clone)",true);
    }


    /// <summary>
    /// Shows the character rank-up overlay with the snapshot from the upgrade handler on the left
    /// and the current grade and mastery on the right. The "+rank" mastery labels appear only when
    /// the rank is above zero. EH_btn_rank_up is then scheduled after two seconds.
    /// </summary>
    void EH_btn_rank_effect()
    {
        if( null == m_CUI.GetUI("Rank_up_set(Clone)") )
        {
            GameObject goTemp = (GameObject)ResourceSwitcher.Load("Prefabs/FX/Rank_up_set");
            GameObject go = (GameObject)Object.Instantiate(goTemp);
            m_CUI.AddDynamicUI(go.transform, "Anchor", string.Empty);
        }

        CCharacter cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter, 0);
        
        m_CUI.EditUISprite("cha01_item_image",cCharacter.sSkin.strIcon, null);
        m_CUI.EditUISprite("cha02_item_image",cCharacter.sSkin.strIcon, null);

        m_CUI.EditUILabelText("cha01_item_txt_rank_num", m_CUI.InsertComma(m_btPrevGrade.ToString()));
        m_CUI.EditUILabelText("cha02_item_txt_rank_num", m_CUI.InsertComma(cCharacter.btGrade.ToString()));

        CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        m_CUI.SetColor("cha01_item_mastery", cAdvanceControl.GetMasteryColor(m_btPrevMastery));
        m_CUI.ActiveUI("cha01_item_txt_mastery", m_btPrevMasterRank > 0);
        m_CUI.SetColor("cha01_item_txt_mastery", cAdvanceControl.GetMasteryColor(m_btPrevMastery));
        m_CUI.EditUILabelText("cha01_item_txt_mastery", m_CUI.SbString( "+",m_btPrevMasterRank));

        m_CUI.SetColor("cha02_item_mastery", cAdvanceControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.ActiveUI("cha02_item_txt_mastery", cCharacter.btMasterRank > 0);
        m_CUI.SetColor("cha02_item_txt_mastery", cAdvanceControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.EditUILabelText("cha02_item_txt_mastery", m_CUI.SbString( "+",cCharacter.btMasterRank ));

        CancelInvoke("EH_btn_rank_up");
        Invoke("EH_btn_rank_up", 2.0f);
    }
}
