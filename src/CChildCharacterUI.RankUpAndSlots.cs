/*
 * Builds the result panels shown after a character's rank-up or mastery promotion. It also fills
 * and sorts the scrollable pet and character selection slots, handles taps on those slots, and
 * writes the pet detail panel. Rank-up opens its popup directly. Promotion first shows the
 * Rank_up_set effect and, two seconds later through Invoke, removes it and opens its own popup.
 * Both popups compare the stored m_btPrev* and m_biPrev* values against the character's current
 * grade, mastery and stats. The two slot coroutines rebuild the shared CGlobalUI.DicCharSlot list
 * under m_iCharacter, sort it with the static SortByOrder comparers and pass it to
 * ResetReposition, and slot clicks are routed by method name back to the select handlers.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ScottGarland;

public partial class CChildCharacterUI : CChildUI 
{
    #region 강화성공/승급/각성 이펙트

    /// <summary>
    /// Opens the rank-up result popup. Any Rank_up_set effect still present from
    /// EH_btn_marstery_effect is removed first, so the effect and this popup are not on screen
    /// together.
    /// </summary>
    void EH_btn_rank_up() //강화
    {
        m_CUI.RemoveDynamicUI("Rank_up_set(Clone)", true);

        // 팝업화면 띄우기 (캐릭터 강화 결과)        
        CCharacter cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter, (byte)INDEX.PART_1);

        // The key is appended to the cloned panel's name and to every widget name looked up below,
        // so these lookups reach this popup's widgets rather than same-named widgets in the
        // promotion popup, which uses "_mastery".
        string key = "_rank";
        // The panel is instantiated and registered as a popup only when no clone with this key
        // exists; on later calls the existing instance is reused and only its contents are
        // rewritten.
        if (m_CUI.GetUI("popup_star_rank_upgrade_result_Panel(Clone)" + key) == null)
        {
            GameObject goUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_star_rank_upgrade_result_Panel"));
            m_CUI.AddDynamicUI(goUI.transform, "Anchor", key);
            m_CUI.AddPopupUI(goUI.name, EChildID.none);     // 팝업 ID 등록
        }

        // 이벤트 연동
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", key), m_CUI, UIButtonMessage.Trigger.OnClick);
        // With the script link above, a click on Btt_close calls RemovePopupUI on m_CUI; the
        // confirm button below is wired the same way, so either button dismisses the popup.
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", key), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_star_rank_upgrade_result", key), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_star_rank_upgrade_result", key), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // 패널값 결정
        m_CUI.EditUISprite(m_CUI.SbString("cha01_item_image", key), cCharacter.sSkin.strIcon);
        // Both slots show the same skin icon; only the numbers, mastery marks and visibility
        // differ between them.
        m_CUI.EditUISprite(m_CUI.SbString("cha02_item_image", key), cCharacter.sSkin.strIcon);

        // The left slot shows m_btPrevGrade and the right slot the current grade, for example 4
        // and 5 after a successful upgrade.
        m_CUI.EditUILabelText(m_CUI.SbString("cha01_item_txt_rank_num", key), m_CUI.InsertComma(m_btPrevGrade.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_item_txt_rank_num", key), m_CUI.InsertComma(cCharacter.btGrade.ToString()));

        // The second slot and its text appear only when the grade actually rose: previous 4 and
        // current 5 shows both, previous 5 and current 5 hides both.
        m_CUI.ActiveUI(m_CUI.SbString("txt_time_spiritup", key), m_btPrevGrade < cCharacter.btGrade);
        m_CUI.ActiveUI(m_CUI.SbString("item_slot02", key), m_btPrevGrade < cCharacter.btGrade);

        // When the grade did not rise, only the first slot remains visible, and it is moved to
        // local position (15, 15, 15).
        if (m_btPrevGrade >= cCharacter.btGrade)
        {
            Vector3 vecSlot = Vector3.zero;
            vecSlot.x = vecSlot.y = vecSlot.z = 15f;
            m_CUI.SetLocalPosition(m_CUI.SbString("item_slot", key), vecSlot);
        }

        // Only the current mastery is shown, on the left slot; the "+N" label is active only when
        // btMasterRank is above 0, so rank 0 shows no suffix.
        CAdvanceControl cAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        m_CUI.SetColor(m_CUI.SbString("cha01_item_mastery", key), cAdvControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.ActiveUI(m_CUI.SbString("cha01_item_txt_mastery", key), cCharacter.btMasterRank > 0);
        m_CUI.SetColor(m_CUI.SbString("cha01_item_txt_mastery", key), cAdvControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.EditUILabelText(m_CUI.SbString("cha01_item_txt_mastery", key), m_CUI.SbString("+", cCharacter.btMasterRank));

        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        
        // The name comes from the skin selected by iCharacterIndex and iReservSkin, not from
        // sSkin, which supplies the icons.
        stSkin stCharacter = cCharacterControl.GetSkinInfo(cCharacter.iCharacterIndex, cCharacter.iReservSkin);

        m_CUI.EditUILabelText(m_CUI.SbString("cha01_change_name", key), stCharacter.iNameCode);
        // Equal grades select the skill-upgrade title and cha01_change_exp; a higher grade selects
        // the star-rank title and cha01_change_exp20. If the stored grade is higher than the
        // current one, neither pair is activated.
        m_CUI.ActiveUI(m_CUI.SbString("txt_skill_upgrade_result_name", key), m_btPrevGrade == cCharacter.btGrade);
        m_CUI.ActiveUI(m_CUI.SbString("cha01_change_exp", key), m_btPrevGrade == cCharacter.btGrade);
        m_CUI.ActiveUI(m_CUI.SbString("txt_star_rank_upgrade_result_name", key), m_btPrevGrade < cCharacter.btGrade);
        m_CUI.ActiveUI(m_CUI.SbString("cha01_change_exp20", key), m_btPrevGrade < cCharacter.btGrade);

        // The cha02_change_* labels get the stats stored before the upgrade and the cha02_rank_*
        // labels get the current pPlayerInfo values, both formatted by InsertAlphabet with 2 as
        // its second argument.
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_change_offenceup", key), m_CUI.InsertAlphabet(m_biPrevAttack.ToString(), 2));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_change_defenceup", key), m_CUI.InsertAlphabet(m_biPrevDeffence.ToString(), 2));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_change_HPup", key), m_CUI.InsertAlphabet(m_biPrevMaxHP.ToString(), 2));

        m_CUI.EditUILabelText(m_CUI.SbString("cha02_rank_offenceup", key), m_CUI.InsertAlphabet(cCharacter.pPlayerInfo.biDispAttack.ToString(), 2));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_rank_defenceup", key), m_CUI.InsertAlphabet(cCharacter.pPlayerInfo.biDeffence.ToString(), 2));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_rank_hpup", key), m_CUI.InsertAlphabet(cCharacter.pPlayerInfo.biMaxHP.ToString(), 2));
    }

    /// <summary>
    /// Shows the promotion effect. It spawns Rank_up_set once, fills its before and after slots
    /// from the stored m_btPrev* values and the current character, then schedules
    /// EH_btn_mastery_up.
    /// </summary>
    void EH_btn_marstery_effect() //승급효과
    {
        // The effect is added with an empty key, so its clone keeps the plain name checked here
        // and used by RemoveDynamicUI in both result handlers.
        if (m_CUI.GetUI("Rank_up_set(Clone)") == null)
        {
            GameObject goUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/Rank_up_set"));
            m_CUI.AddDynamicUI(goUI.transform, "Anchor", string.Empty);
        }

        // Both effect labels receive the same text code.
        m_CUI.EditUILabelText("txt_Rank_up", 10000186);
        m_CUI.EditUILabelText("txt_Rank_up02", 10000186);

        CCharacter cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter, (byte)INDEX.PART_1);

        // These widget names carry no key suffix, so they address the effect's widgets and not
        // those of the keyed result popups.
        m_CUI.EditUISprite("cha01_item_image", cCharacter.sSkin.strIcon);
        m_CUI.EditUISprite("cha02_item_image", cCharacter.sSkin.strIcon);

        m_CUI.EditUILabelText("cha01_item_txt_rank_num", m_CUI.InsertComma(m_btPrevGrade.ToString()));
        m_CUI.EditUILabelText("cha02_item_txt_rank_num", m_CUI.InsertComma(cCharacter.btGrade.ToString()));

        CAdvanceControl cAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        // The left side uses the mastery and master rank saved before promotion, and the right
        // side uses the current ones. For example, a previous rank of 0 hides the left "+" label,
        // while a current rank of 1 shows "+1" on the right.
        m_CUI.SetColor("cha01_item_mastery", cAdvControl.GetMasteryColor(m_btPrevMastery));
        m_CUI.ActiveUI("cha01_item_txt_mastery", m_btPrevMasterRank > 0);
        m_CUI.SetColor("cha01_item_txt_mastery", cAdvControl.GetMasteryColor(m_btPrevMastery));
        m_CUI.EditUILabelText("cha01_item_txt_mastery", m_CUI.SbString("+", m_btPrevMasterRank));

        m_CUI.SetColor("cha02_item_mastery", cAdvControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.ActiveUI("cha02_item_txt_mastery", (cCharacter.btMasterRank > 0));
        m_CUI.SetColor("cha02_item_txt_mastery", cAdvControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.EditUILabelText("cha02_item_txt_mastery", m_CUI.SbString("+", cCharacter.btMasterRank));

        // CancelInvoke first means a repeated call restarts the two-second delay instead of
        // queueing a second popup. Invoke finds EH_btn_mastery_up by its string name, so renaming
        // that method breaks the chain without a compile error.
        CancelInvoke("EH_btn_mastery_up");
        Invoke("EH_btn_mastery_up", 2);
    }

    
    /// <summary>
    /// Runs after the promotion effect delay. It removes the effect and fills the promotion popup
    /// with before and after grade, mastery colour, master rank and mastery title.
    /// </summary>
    void EH_btn_mastery_up() //승급
    {
        m_CUI.RemoveDynamicUI("Rank_up_set(Clone)", true);

        // 팝업화면 띄우기 (캐릭터 승급 결과)        
        CCharacter cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter, (byte)INDEX.PART_1);

        string key = "_mastery";  // 중복방지를 위해 사용할 문자열 키값
        if (m_CUI.GetUI("popup_mastery_upgrade_result_Panel(Clone)" + key) == null)
        {
            GameObject goUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mastery_upgrade_result_Panel"));
            m_CUI.AddDynamicUI(goUI.transform, "Anchor", key);
            m_CUI.AddPopupUI(goUI.name, EChildID.none);     // 팝업 ID 등록
        }

        // 이벤트 연동
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", key), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", key), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mastery_upgrade_result", key), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mastery_upgrade_result", key), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // 패널값 결정
        m_CUI.EditUISprite(m_CUI.SbString("cha01_item_image", key), cCharacter.sSkin.strIcon);
        m_CUI.EditUISprite(m_CUI.SbString("cha02_item_image", key), cCharacter.sSkin.strIcon);

        m_CUI.EditUILabelText(m_CUI.SbString("cha01_item_txt_rank_num", key), m_CUI.InsertComma(m_btPrevGrade.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_item_txt_rank_num", key), m_CUI.InsertComma(cCharacter.btGrade.ToString()));

        CAdvanceControl cAdvControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

        // Left slot values come from m_btPrevMastery and m_btPrevMasterRank, so these must still
        // hold the pre-promotion values when this delayed call runs.
        m_CUI.SetColor(m_CUI.SbString("cha01_item_mastery", key), cAdvControl.GetMasteryColor(m_btPrevMastery));
        m_CUI.ActiveUI(m_CUI.SbString("cha01_item_txt_mastery", key), m_btPrevMasterRank > 0);
        m_CUI.SetColor(m_CUI.SbString("cha01_item_txt_mastery", key), cAdvControl.GetMasteryColor(m_btPrevMastery));
        m_CUI.EditUILabelText(m_CUI.SbString("cha01_item_txt_mastery", key), m_CUI.SbString("+", m_btPrevMasterRank));

        // 승급 제목 - 승급 전
        stMastery stMasteryFront = cSkillControl.GetMasteryInfo(m_btPrevMastery, m_btPrevMasterRank);
        // GetMasteryInfo is keyed on both mastery and master rank, so a change in rank alone can
        // change the title text code; the title is coloured with that mastery's colour.
        m_CUI.SetColor(m_CUI.SbString("cha01_item_txt_mastery_title", key), cAdvControl.GetMasteryColor(m_btPrevMastery));
        m_CUI.EditUILabelText(m_CUI.SbString("cha01_item_txt_mastery_title", key), stMasteryFront.iCodeMastery);

        m_CUI.SetColor(m_CUI.SbString("cha02_item_mastery", key), cAdvControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.ActiveUI(m_CUI.SbString("cha02_item_txt_mastery", key), cCharacter.btMasterRank > 0);
        m_CUI.SetColor(m_CUI.SbString("cha02_item_txt_mastery", key), cAdvControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_item_txt_mastery", key), m_CUI.SbString("+", cCharacter.btMasterRank));

        // 승급 제목 - 승급 후
        stMastery stMasteryNow = cSkillControl.GetMasteryInfo(cCharacter.btMastery, cCharacter.btMasterRank);
        m_CUI.SetColor(m_CUI.SbString("cha02_item_txt_mastery_title", key), cAdvControl.GetMasteryColor(cCharacter.btMastery));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_item_txt_mastery_title", key), stMasteryNow.iCodeMastery);

        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stSkin stCharacter = cCharacterControl.GetSkinInfo(cCharacter.iCharacterIndex, cCharacter.iReservSkin);
        // Only the left name label is written, and this popup sets no stat labels, unlike the
        // rank-up popup.
        m_CUI.EditUILabelText(m_CUI.SbString("cha01_change_name", key), stCharacter.iNameCode);
    }
    #endregion

    #region 캐릭터/펫 정렬

        /// <summary>
        /// Comparer for List.Sort, where a negative result puts a first. The base order is iOrder
        /// ascending. An owned pet subtracts 10,000,000 when bSortPetPower is off, moving owned
        /// pets ahead. When bSortPetPower is on, the owned pet subtracts its level × 100 instead.
        /// </summary>
        public static int SortByOrder(stPetInfo a,stPetInfo b)
        {
            // The option and control are looked up on every comparison, so a changed sort option
            // takes effect on the next Sort.
            COptionControl optionClient = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            int nOptionA = 0;
            int nOptionB = 0;
            int nSortA = 0;
            int nSortB = 0;
            CPetControl pc = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
            // Both arguments are re-fetched from the pet table by iIndex, so only the iIndex of a
            // and b affects the result.
            stPetInfo stA = pc.GetPetInfo(a.iIndex);
            stPetInfo stB = pc.GetPetInfo(b.iIndex);
            
            CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            if(userInfo.CheckPet(stA.iIndex))
            {
                if(!optionClient.bSortPetPower)
                    nOptionA = 10000000;
                else //펫 레벨순 정렬
                {
                    CPet pet = userInfo.GetPet( stA.iIndex );
                    // Scaling by 100 means a one-level difference outweighs any iOrder difference
                    // below 100.
                    nSortA = pet.iLevel * 100;
                }
            }
            if(userInfo.CheckPet(stB.iIndex))
            {
                if(!optionClient.bSortPetPower)
                    nOptionB = 10000000;
                else
                {
                    CPet pet = userInfo.GetPet( stB.iIndex );
                    nSortB = pet.iLevel * 100;
                }
            }
            // Example with power sorting on: A is owned at level 5 with iOrder 3, and B is unowned
            // with iOrder 1. The result is (3 − 1) − 0 − (500 − 0) = −498, so A sorts first. With
            // power sorting off, the result is 2 − 10,000,000, and A still comes first.
            return ( stA.iOrder - stB.iOrder) - (nOptionA - nOptionB) - (nSortA - nSortB);
        }

        /// <summary>
        /// Uses the same scheme for characters, but the two options are independent. bSortCharHave
        /// adds the 10,000,000 ownership weight and bSortCharPower adds btSortCalcPower × 100, and
        /// both can apply at once.
        /// </summary>
        public static int SortByOrder(stCharacterInfo a, stCharacterInfo b)
        {
            COptionControl optionClient = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            int nOptionA = 0;
            int nOptionB = 0;
            int nSortA = 0;
            int nSortB = 0;
            CCharacterControl cc = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            stCharacterInfo stA = cc.GetCharacterInfo(a.iIndex);
            stCharacterInfo stB = cc.GetCharacterInfo(b.iIndex);

            CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;            
            if(userInfo.CheckCharacter(stA.iIndex))
            {
                if(optionClient.bSortCharHave) // 캐릭 보유순 정렬
                    nOptionA = 10000000;
                if(optionClient.bSortCharPower) //캐릭 세력순 정렬
                {
                    CCharacter character = userInfo.GetCharacter(stA.iIndex, (byte)INDEX.PART_1);
                    // When both options are on, the ownership weight outweighs any power
                    // difference smaller than 100,000.
                    nSortA = character.btSortCalcPower * 100;
                }
            }
            if(userInfo.CheckCharacter(stB.iIndex))
            {
                if(optionClient.bSortCharHave)
                    nOptionB = 10000000;
                if(optionClient.bSortCharPower)
                {
                    CCharacter character = userInfo.GetCharacter(stB.iIndex, (byte)INDEX.PART_1);
                    nSortB = character.btSortCalcPower * 100;
                }
            }
            return ( stA.iOrder - stB.iOrder) - (nOptionA - nOptionB) - (nSortA - nSortB);
        }
    #endregion
    #region 캐릭터 펫 슬롯 관련
    /////////////////////////////////////////////////////////////////////////////////////////////////    
    // 캐릭터 슬롯 상태서버에서 받아서 최신화 후
    //개수 만큼 슬롯을 그리기
    public IEnumerator InitScrollPetSlot(float fDelay = 0f)
    {
        // Slot building starts only after fDelay seconds have passed.
        yield return new WaitForSeconds(fDelay);
        CGlobalUI.SPET_SLOT sItem = new CGlobalUI.SPET_SLOT();
        CPetControl cPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // The slot list is keyed by m_iCharacter in both this coroutine and InitScrollCharSlot. It
        // is created on first use and cleared on later calls, so a rebuild never keeps stale
        // entries.
        if(!CSingleton<CGlobalUI>.Instance.DicCharSlot.ContainsKey( m_iCharacter ))
            CSingleton<CGlobalUI>.Instance.DicCharSlot.Add( m_iCharacter, new List<CGlobalUI.SPET_SLOT>() );
        else
        {
            CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Clear();
        }
        foreach(int iIndex in cPetControl.DicTable.Keys)
        {
            stPetInfo stPet = cPetControl.GetPetInfo(iIndex);
            GameObject goSlot = null;
            // When GetForbiddenStage returns true, only pets the user has at level above 0 get a
            // Pet_slot, and the rest are skipped. Otherwise every pet in the table gets a
            // Pet_slot_LOCK slot.
            if(NetworkLibrary.NetworkDefine.GetForbiddenStage())
            {
                CPet pet = userInfo.GetPet( iIndex );
                if ( pet == null || pet.iLevel <= 0 )
                    continue;
                goSlot = m_CUI.AddSlot("Pet_slot");
            }
            else
                goSlot = m_CUI.AddSlot("Pet_slot_LOCK");
            
            // Clicks are sent by method name to EH_btn_select_pet_slot on m_pubj, which is why
            // that private handler has no direct caller here.
            m_CUI.EditButtonLinkScript(goSlot, m_pubj, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(goSlot, "EH_btn_select_pet_slot", UIButtonMessage.Trigger.OnClick);
            // The handler casts its message argument to GameObject and the value GetUIData returns
            // for that object's name to int. It therefore relies on the slot object arriving as
            // the argument and on the pet index being what GetUIData returns.
            m_CUI.EditButtonData( goSlot, goSlot, UIButtonMessage.Trigger.OnClick);

            m_CUI.EditButtonData( goSlot, stPet.iIndex, UIButtonMessage.Trigger.OnClick);

            sItem.goSlot = goSlot;
            sItem.iIndex = iIndex;
            sItem.btSortByActive = true;
            sItem.btSortByDistance = false;
            CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Add( sItem );                        
        }
        // The comparer resolves each entry back to its table row by iIndex and delegates to the
        // pet overload of SortByOrder.
        CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Sort( delegate(CGlobalUI.SPET_SLOT a, CGlobalUI.SPET_SLOT b)
        {
           return CChildCharacterUI.SortByOrder(((CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL)).GetPetInfo(a.iIndex), ((CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL)).GetPetInfo(b.iIndex));
        } );
        // Passes the sorted list's count and the selected pet m_iPet, using the same Pet_scover
        // and Pet_button names as the character list.
        CSingleton<CGlobalUI>.Instance.ResetReposition( m_CUI, "Pet_scover", 0, CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Count, 6f, null, "Pet_button", m_iPet );
    }

    /// <summary>
    /// Ignores clicks with no data or clicks on the already selected pet. Otherwise it records the
    /// previous pet, publishes the new one to iSelectMainUIPet, swaps which pet model is active,
    /// calls swap_pet and saves the account.
    /// </summary>
    private void EH_btn_select_pet_slot(object data)
    {
        if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)   return;
        int iPet = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if(m_iPet == iPet) return;
        
        m_iPetPrev = m_iPet;
        m_iPet = iPet;
        CSingleton<CGlobalUI>.Instance.iSelectMainUIPet = m_iPet;
        

        // Each model is shown or hidden only if the pet has an entry with a visual, so a pet
        // without one is skipped. CLockPosition is resumed on both the hidden and the shown model.
        if ( m_DicPet.ContainsKey(m_iPetPrev) && m_DicPet[m_iPetPrev].pVisual != null)
        {
            m_DicPet[m_iPetPrev].pVisual.pGameObject.SetActive(false);
            CLockPosition cLockPos = (CLockPosition)m_DicPet[m_iPetPrev].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
            if (cLockPos != null)
                cLockPos.Resume();
        }
        if ( m_DicPet.ContainsKey(m_iPet) && m_DicPet[m_iPet].pVisual != null)
        {
            m_DicPet[m_iPet].pVisual.pGameObject.SetActive(true);
            CLockPosition cLockPos = (CLockPosition)m_DicPet[m_iPet].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
            if (cLockPos != null)
                cLockPos.Resume();
        }
        
        swap_pet();
        // SaveAccount runs last, when m_iPet and iSelectMainUIPet already hold the new pet.
        CSingleton<CFileControl>.Instance.SaveAccount();
    }

    // 캐릭터 슬롯 상태서버에서 받아서 최신화 후
    //개수 만큼 슬롯을 그리기
    public IEnumerator InitScrollCharSlot(float fDelay )
    {
        // Unlike the pet version, fDelay has no default value here, so callers must pass it.
        yield return new WaitForSeconds(fDelay);
        CGlobalUI.SPET_SLOT sItem = new CGlobalUI.SPET_SLOT();
        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        if(!CSingleton<CGlobalUI>.Instance.DicCharSlot.ContainsKey( m_iCharacter ))
            CSingleton<CGlobalUI>.Instance.DicCharSlot.Add( m_iCharacter, new List<CGlobalUI.SPET_SLOT>() );
        else
        {
            CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Clear();
        }
        foreach(int iIndex in cCharacterControl.DicTable.Keys)
        {
            stCharacterInfo stPet = cCharacterControl.GetCharacterInfo(iIndex);
            GameObject goSlot = null;
            
            // Uses the same filter as the pet list, except that ownership means a character record
            // on PART_1 with btGrade above 0.
            if(NetworkLibrary.NetworkDefine.GetForbiddenStage())
            {
                CCharacter pet = userInfo.GetCharacter( iIndex, (byte)INDEX.PART_1 );
                if ( pet == null || pet.btGrade <= 0 )
                    continue;

                goSlot = m_CUI.AddSlot("Pet_slot");
            }
            else
                goSlot = m_CUI.AddSlot("Pet_slot_LOCK");

            m_CUI.EditButtonLinkScript(goSlot, m_pubj, UIButtonMessage.Trigger.OnClick);
            // Clicks go by name to EH_btn_select_char_slot, and the index read back by that
            // handler is the character index.
            m_CUI.EditButtonLinkFunction(goSlot, "EH_btn_select_char_slot", UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonData( goSlot, goSlot, UIButtonMessage.Trigger.OnClick);

            m_CUI.EditButtonData( goSlot, stPet.iIndex, UIButtonMessage.Trigger.OnClick);

            sItem.goSlot = goSlot;
            sItem.iIndex = iIndex;
            sItem.btSortByActive = true;
            sItem.btSortByDistance = false;
            CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Add( sItem );                        
        }

        CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Sort( delegate(CGlobalUI.SPET_SLOT a, CGlobalUI.SPET_SLOT b)
        {
           return CChildCharacterUI.SortByOrder(((CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL)).GetCharacterInfo(a.iIndex), ((CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL)).GetCharacterInfo(b.iIndex));
        } );
        // Passes m_iCharacter as the selected entry where the pet list passes m_iPet.
        CSingleton<CGlobalUI>.Instance.ResetReposition( m_CUI, "Pet_scover", 0, CSingleton<CGlobalUI>.Instance.DicCharSlot[m_iCharacter].Count, 6f, null, "Pet_button", m_iCharacter );
    }

    /// <summary>
    /// Ignores empty data and re-selection of the current character; otherwise it switches
    /// m_iCharacter and swaps the visible unit models.
    /// </summary>
    private void EH_btn_select_char_slot(object data)
    {
        if(m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)   return;
        int iCharacter = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if(m_iCharacter == iCharacter) return;
        
        m_iCharacterPrev = m_iCharacter;
        m_iCharacter = iCharacter;
        
        
        // Both m_iCharacter and m_iCharacterPrev must be keys of m_DicUnit, since indexing a
        // Dictionary with a missing key throws, and each unit's pVisual is dereferenced unchecked.
        // The early return guarantees the two ids differ, so hiding the previous units never hides
        // the new ones.
        foreach(int iIndex in m_DicUnit[m_iCharacter].Keys)
        {
            m_DicUnit[m_iCharacter][iIndex].pVisual.pGameObject.SetActive(true);
            CLockPosition cLockPos = (CLockPosition)m_DicUnit[m_iCharacter][iIndex].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
            if (cLockPos != null)
                cLockPos.Resume();
        }
        foreach(int iIndex in m_DicUnit[m_iCharacterPrev].Keys)
        {
            m_DicUnit[m_iCharacterPrev][iIndex].pVisual.pGameObject.SetActive(false);
            CLockPosition cLockPos = (CLockPosition)m_DicUnit[m_iCharacterPrev][iIndex].pVisual.pGameObject.GetComponent(typeof(CLockPosition));
            if (cLockPos != null)
                cLockPos.Resume();
        }
        
        // The swap is requested for the weapon part.
        swap_character( CItem.e_ItemPart.weapon );
    }
    #endregion
    void common_equipment_ui()
    {
    }
    /// <summary>
    /////////////////////////////////
    //외형창 표시 관련
    /// </summary>
    ///
    private void disp_petinfo(stPetInfo sPetInfo,CPet pHavePet)
    {
        // Btt_skinoption is hidden for pets. An owned pet (pHavePet not null) shows summed option
        // values and lights aura lines up to its level. An unowned pet shows the same option names
        // at 0% with every aura line greyed.
        m_CUI.ActiveUI("Btt_skinoption", false);
        CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSkillControl cSkill = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        if(pHavePet!=null) //보유펫
        {
            int option1 = 0;
            int option2 = 0;
            int option3 = 0;
            float value1 = 0;
            float value2 = 0;
            float value3 = 0;
            string feature = "%";
            // Collects up to three distinct option codes in first-seen order and sums the preview
            // values of skills that share a code; a fourth distinct code is dropped. int.Parse
            // throws on a non-numeric lstSkill entry.
            for(int i=0;i<sPetInfo.lstSkill.Count;i++)
            {
                stSkillPassive stPassive = cSkill.GetSkillPassive(int.Parse(sPetInfo.lstSkill[i]));
                // The skill's power is read per skill position i, and the increase is taken at
                // power − 1.
                int power = pHavePet.GetGradeAllSkillPower(i);
                if(stPassive.iCodeOption > 0)
                {
                    //실제 적용되는것과 같게 하기위한 반올림처리.
                    float ValuePreview = (float)CDefine.ToHalfAdjust((stPassive.fBaseValue + stPassive.GetIncrease(stCharacterInfo.e_Character.lucy, power-1)),2);
                    // A repeated code fails each new-option test because it equals an earlier
                    // option, so it falls through to its sum branch. Codes 5, 5, 7 give option1 =
                    // 5 with both values added and option2 = 7.
                    if(option1 == 0)
                    {
                        option1 = stPassive.iCodeOption;
                        value1 = ValuePreview;	
                    }
                    else if(option2 == 0 && option1 != stPassive.iCodeOption)
                    {
                        option2 = stPassive.iCodeOption;
                        value2 = ValuePreview;	
                    }
                    else if(option3 == 0 && option1 != stPassive.iCodeOption && option2 != stPassive.iCodeOption)
                    {
                        option3 = stPassive.iCodeOption;
                        value3 = ValuePreview;	
                    }
                    else if(option1 == stPassive.iCodeOption)
                    {
                        value1 = value1 + ValuePreview;	
                    }
                    else if(option2 == stPassive.iCodeOption)
                    {
                        value2 = value2 + ValuePreview;	
                    }
                    else if(option3 == stPassive.iCodeOption)
                    {
                        value3 = value3 + ValuePreview;	
                    }
                }
            }
            
            // Rows 1 and 2 are written only when their option is set, so otherwise they keep
            // earlier text. Row 3 is always written and is then shown or hidden by option3 > 0.
            if(option1 > 0)
            {
                m_CUI.EditUILabelText("txt_pet_plays1_1" , m_CUI.SbString( cLanguageControl.GetText(option1) ));
                m_CUI.EditUILabelText("txt_pet_plays1_1_stats" , m_CUI.SbString( m_CUI.InsertComma( value1.ToString() ), feature ));
            }
            if(option2 > 0)
            {
                m_CUI.EditUILabelText("txt_pet_plays1_2" , m_CUI.SbString( cLanguageControl.GetText(option2) )  );
                m_CUI.EditUILabelText("txt_pet_plays1_2_stats" , m_CUI.SbString( m_CUI.InsertComma( value2.ToString() ), feature ) );
            }

            m_CUI.EditUILabelText("txt_pet_plays1_3" , m_CUI.SbString( cLanguageControl.GetText(option3) ) );
            m_CUI.EditUILabelText("txt_pet_plays1_3_stats" , m_CUI.SbString(m_CUI.InsertComma( value3.ToString() ), feature ) );
            m_CUI.ActiveUI("txt_pet_plays1_3" , option3 > 0);
            m_CUI.ActiveUI("txt_pet_plays1_3_stats" , option3 > 0);
                

            // The aura comment text holds [value1] and [value2] placeholders, which are filled
            // separately for each of the six lines below.
            stSkillPassive stAura = cSkill.GetSkillPassive(sPetInfo.iPassiveType);
            String sComment = cLanguageControl.GetText(stAura.iCodeComment);

            // 활성화되는 오라 별 개수. 펫 레벨 10레벨당 1개씩 상승.
            int nLegionWhisper = Mathf.FloorToInt(pHavePet.iLevel/10) + 1;
            
            float ialuraValuepre = 0;
            float ialuraValuecur = 0;


            // Line i shows the cumulative aura before and after step i. The pre value sums
            // fPassive1lv through fPassive(i−1)lv, and the cur value sums fPassive1lv through
            // fPassive(i)lv, so i = 3 gives pre = p1 + p2 and cur = p1 + p2 + p3.
            for( int i=1;i<7;i++) //오라 정리
            {
                string s = sComment;
                
                if(i== 1)   ialuraValuecur = ialuraValuecur + sPetInfo.fPassive1lv;
                if(i== 2)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive1lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive2lv;}
                if(i== 3)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive2lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive3lv;}
                if(i== 4)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive3lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive4lv;}
                if(i== 5)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive4lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive5lv;}
                if(i== 6)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive5lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive6lv;}

                s = s.Replace( "[value1]" , m_CUI.InsertComma(ialuraValuepre.ToString()));
                s = s.Replace( "[value2]" , m_CUI.InsertComma(ialuraValuecur.ToString()));

                m_CUI.EditUILabelText("txt_pet_plays2_" + i.ToString(),s);

                if(i <= nLegionWhisper)
                {
                    m_CUI.RevertOriginalColor("stars01_s2_" + i.ToString());
                    m_CUI.RevertOriginalColor("txt_pet_plays2_" + i.ToString());
                }
                else
                {
                    m_CUI.SetColor("stars01_s2_" + i.ToString(), Color.gray);
                    m_CUI.SetColor("txt_pet_plays2_" + i.ToString(), Color.gray);
                }
                
            }

        }
        else //미보유펫
        {
            // Collects option codes the same way as the owned branch but keeps no values, so every
            // shown stat reads 0%.
            int option1 = 0;
            int option2 = 0;
            int option3 = 0;
            string feature = "%";
            for(int i=0;i<sPetInfo.lstSkill.Count;i++)
            {
                stSkillPassive stPassive = cSkill.GetSkillPassive(int.Parse(sPetInfo.lstSkill[i]));
                if(stPassive.iCodeOption > 0)
                {
                    if(option1 == 0)
                    {
                        option1 = stPassive.iCodeOption;
                    }
                    else if(option2 == 0 && option1 != stPassive.iCodeOption)
                    {
                        option2 = stPassive.iCodeOption;
                    }
                    else if(option3 == 0 && option1 != stPassive.iCodeOption && option2 != stPassive.iCodeOption)
                    {
                        option3 = stPassive.iCodeOption;
                    }
                }
            }
            
            if(option1 > 0)
            {
                m_CUI.EditUILabelText("txt_pet_plays1_1" , m_CUI.SbString( cLanguageControl.GetText(option1) ));
                m_CUI.EditUILabelText("txt_pet_plays1_1_stats" , m_CUI.SbString( "0", feature ));
            }
            if(option2 > 0)
            {
                m_CUI.EditUILabelText("txt_pet_plays1_2" , m_CUI.SbString( cLanguageControl.GetText(option2) )  );
                m_CUI.EditUILabelText("txt_pet_plays1_2_stats" , m_CUI.SbString( "0", feature ) );
            }

            if(option3 > 0)
            {
                m_CUI.EditUILabelText("txt_pet_plays1_3" , m_CUI.SbString( cLanguageControl.GetText(option3) ) );
                m_CUI.EditUILabelText("txt_pet_plays1_3_stats" , m_CUI.SbString( "0" , feature ) );
            }
            // Unlike the owned branch, row 3's text is written only when option3 is set, but its
            // visibility is set the same way.
            m_CUI.ActiveUI("txt_pet_plays1_3" , option3 > 0);
            m_CUI.ActiveUI("txt_pet_plays1_3_stats" , option3 > 0);
                

            stSkillPassive stAura = cSkill.GetSkillPassive(sPetInfo.iPassiveType);

            float ialuraValuepre = 0;
            float ialuraValuecur = 0;
            String sComment = cLanguageControl.GetText(stAura.iCodeComment);
            // Builds the same cumulative text as the owned branch, but all six lines and stars are
            // greyed because no pet level applies.
            for( int i=1;i<7;i++) //오라 정리
            {
                string s = sComment;
                
                if(i== 1)   ialuraValuecur = ialuraValuecur + sPetInfo.fPassive1lv;
                if(i== 2)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive1lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive2lv;}
                if(i== 3)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive2lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive3lv;}
                if(i== 4)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive3lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive4lv;}
                if(i== 5)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive4lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive5lv;}
                if(i== 6)   {ialuraValuepre = ialuraValuepre + sPetInfo.fPassive5lv; ialuraValuecur = ialuraValuecur + sPetInfo.fPassive6lv;}

                s = s.Replace( "[value1]" , m_CUI.InsertComma(ialuraValuepre.ToString()));
                s = s.Replace( "[value2]" , m_CUI.InsertComma(ialuraValuecur.ToString()));

                m_CUI.EditUILabelText("txt_pet_plays2_" + i.ToString(),s);
                m_CUI.SetColor("stars01_s2_" + i.ToString(), Color.gray);
                m_CUI.SetColor("txt_pet_plays2_" + i.ToString(), Color.gray);
            }            
            
        }
    }
}
