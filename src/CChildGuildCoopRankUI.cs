/*
 * Builds and drives the co-op ranking popup. Start creates or reuses the panel prefab and wires
 * the close button and two tab buttons. It then highlights the saved tab and asks GuildManager to
 * load ranking data. A tab click stores the chosen ranking type in the option control, saves the
 * account, and repeats the highlight and the load. The public coroutine InitScroll fills a
 * reusable grid with the rank list and then draws the user's own row through DisplayUserRank.
 * DiplayElement fills one row, a grid row or the user row under index "-1", and branches on the
 * saved solo or guild type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------------------------------------------
//  랭킹 UI 
//------------------------------------------------------------------------------
public class CChildGuildCoopRankUI : CChildUI {

    public CChildGuildCoopRankUI() {
    }

    private void OnDestroy() {
    }

    void Awake() {
    }

    public void Start() {
        // This suffix is passed to AddDynamicUI and used in every widget lookup below, so the
        // names resolve to this popup's own widgets.
        string strIdx = "_guild_coop_rank";

        // 초기 리스트 잡아주기.
        if (m_CUI.GetUI("popup_guild_coop_rank_panel(Clone)" + strIdx) == null) {
            // The prefab is only instantiated when no registered copy exists. Otherwise the
            // existing panel is re-tagged with this child ID, so popup handling maps it back to
            // this screen.
            GameObject objElement = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_coop_rank_panel"));
            m_CUI.AddDynamicUI(objElement.transform, "Anchor", strIdx);
            m_CUI.AddPopupUI(objElement.name, EChildID.guildCoopRank);
        } else {
            m_CUI.SetPopupChildID("popup_guild_coop_rank_panel(Clone)" + strIdx, EChildID.guildCoopRank);
        }

        // Close clicks go to m_CUI's RemovePopupUI, not to this class.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIdx), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIdx), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // Each tab button name is built from the enum value's ToString. The value itself is stored
        // as click data, and EH_btn_SetTabType reads it back to know which tab was pressed.
        for (COptionControl.e_CoopRank i = (COptionControl.e_CoopRank)0; (int)i < 2; i++) {
            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_tab_", i.ToString(), "_coop", strIdx), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_tab_", i.ToString(), "_coop", strIdx), "EH_btn_SetTabType", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_tab_", i.ToString(), "_coop", strIdx), i, UIButtonMessage.Trigger.OnClick);
        }

        // The "no ranking" label starts hidden; InitScroll shows it once GuildManager reports an
        // empty list.
        m_CUI.ActiveUI(m_CUI.SbString("txt_rank_none", strIdx), false);

        // RefreshTab reads the persisted option, so the highlight matches the saved choice before
        // ranking data is requested.
        RefreshTab();
        CSingletonMono<GuildManager>.newInstance.InitCoopRank();
    }

    void Update() {
    }

    /// <summary>
    /// The data argument is the clicked button's GameObject; its name is the key for the click data
    /// set in Start.
    /// </summary>
    private void EH_btn_SetTabType(object data) {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        COptionControl.e_CoopRank eType = (COptionControl.e_CoopRank)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        COptionControl cOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // Clicking the tab that is already selected returns early, so there is no save and no
        // reload.
        if (cOption.eCoopRank == eType)
            return;

        cOption.eCoopRank = eType;
        // The new type is written into the option control and saved with the account before the
        // reload.
        CSingleton<CFileControl>.Instance.SaveAccount();

        RefreshTab();
        // The ranking is requested again for the new type; DiplayElement later branches on this
        // same option value.
        CSingletonMono<GuildManager>.newInstance.InitCoopRank();
    }

    //------------------------------------------------------------------------------
    private void RefreshTab() {
        string strIdx = "_guild_coop_rank";
        COptionControl cOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        for (COptionControl.e_CoopRank i = (COptionControl.e_CoopRank)0; (int)i <= 2; i++) {
            // Only the marker whose index equals the saved option is switched on; every other
            // marker in the loop is switched off.
            m_CUI.ActiveUI(m_CUI.SbString("seleted_tab_", i.ToString(), "_coop", strIdx), cOption.eCoopRank == i, false);
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time. If the grid widget is not present after the delay, the
    /// coroutine ends without touching anything.
    /// </summary>
    public IEnumerator InitScroll(float fDelay) {
        yield return new WaitForSeconds(fDelay);

        string strIndex = "_guild_coop_rank";
        string strUIGrid = m_CUI.SbString("select_guild_coop_rank_grid", strIndex);
        string strElement = "guild_coop_rank_element";

        // UI가 아직 없으면 return
        if (m_CUI.GetUI(strUIGrid) == null)
            yield break;

        // 데이터 갱신하기
        List<cCoopRank> lstRank = CSingletonMono<GuildManager>.newInstance.GetCoopRankList();
        // The "no ranking" label follows ExistCoopRankList, not the count of lstRank.
        m_CUI.ActiveUI(m_CUI.SbString("txt_rank_none", strIndex), !(CSingletonMono<GuildManager>.newInstance.ExistCoopRankList()), false);

        // 현재 있는 스크롤이 몇개인지 먼저 확인
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

        // 리스트 표시할 UI들 설정
        m_CUI.UIReuseGridClearItem(strUIGrid, false);
        // The grid is cleared and refilled with one CReuseCellData per entry, carrying the list
        // index and the entry. Only indices below the existing cell count whose element clone is
        // not yet registered get a pooled cell registered. For example, with 30 entries and 8
        // cells, all 30 items are added, but only indices 0 to 7 are candidates for registration.
        for (int i = 0; i < lstRank.Count; i++) {
            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, lstRank[i], null, null), false);

            if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString(strElement, "(Clone)", i)) == null) {
                UIReuseScrollViewCell objCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
                m_CUI.AddDynamicUI(objCell, strUIGrid, i.ToString());
                objCell.SetIndex(i.ToString());
            }
        }
        // All cells are refreshed once, after every item has been added.
        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);

        // The user's own row is drawn last, under the fixed index -1.
        DisplayUserRank();
    }

    //------------------------------------------------------------------------------
    public void DiplayElement(string strIndex, cCoopRank pCoopRank) {
        // strIndex is the suffix of the row's widget names: a cell index for list rows, or "-1"
        // for the user row.
        COptionControl cOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        CCharacterControl cCharacter = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        // 순위 표시
        int iLangNum = 10011088;
        // Ranks 1, 2 and 3 each select their own text code; every other rank, including 0, shares
        // one. The label is the comma-formatted rank followed by that text.
        switch(pCoopRank.iRank) {
            case 1: iLangNum = 10011088; break;
            case 2: iLangNum = 10011089; break;
            case 3: iLangNum = 10011090; break;
            default: iLangNum = 10011091; break;
        }
        // These two groups follow whether the entry has a positive user or guild sequence,
        // independent of the selected tab.
        m_CUI.ActiveUI(m_CUI.SbString("solo_set", strIndex), pCoopRank.lUserSeq > 0, false);
        m_CUI.ActiveUI(m_CUI.SbString("guild_set", strIndex), pCoopRank.lGuildSeq > 0, false);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_coop_rank", strIndex), m_CUI.SbString(m_CUI.InsertComma(pCoopRank.iRank.ToString()), cLang.GetText(iLangNum)));
        
        // 국가 표시
        if (cLang.CheckFlag(pCoopRank.strCountry)) {
            // The sprite name comes from the country code when CheckFlag accepts it; otherwise the
            // fallback "flag_00" is used.
            m_CUI.EditUISprite(m_CUI.SbString("image_coop_nation", strIndex), m_CUI.SbString("flag_", pCoopRank.strCountry));
        } else {
            m_CUI.EditUISprite(m_CUI.SbString("image_coop_nation", strIndex), "flag_00");
        }

        // The layout follows the saved ranking type, not anything in pCoopRank, so every row is
        // drawn in the selected tab's layout.
        switch(cOption.eCoopRank) {
            case COptionControl.e_CoopRank.solo:
                // 닉네임 표기
                m_CUI.EditUILabelText(m_CUI.SbString("txt_solo_coop_name", strIndex), pCoopRank.strNick);

                // 공격력 표시
                m_CUI.EditUILabelText(m_CUI.SbString("txt_solo_coop_no", strIndex), m_CUI.InsertAlphabet(pCoopRank.biDamage.ToString()));

                // 아이콘 표기
                CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
                // In the solo layout iEmblem is used as an emblem id; the guild branch prints the
                // same field after "Lv.".
                cEmblem cEmblem = cItemControl.GetEmblem((int)pCoopRank.iEmblem);
                m_CUI.EditUISprite(m_CUI.SbString("image_solo_coop_emblem", strIndex), cEmblem.strIcon);

                // 장착 캐릭터 목록 표기
                for (byte i = 0; i < 10; i++) {
                    // 99 marks an empty slot among the 10 character slots. Slots beyond the list
                    // length, or all slots when the list is null, stay hidden. For example, 3
                    // characters show slots 0 to 2 and hide 3 to 9.
                    int iCharNo = 99;
                    if (pCoopRank.lstCharacter != null && i < pCoopRank.lstCharacter.Count) {
                        iCharNo = pCoopRank.lstCharacter[(int)i];
                    }

                    m_CUI.ActiveUI(m_CUI.SbString("Btt_solo_coop_rank_element", i, strIndex), !(iCharNo == 99) );

                    if (iCharNo != 99) {
                        stCharacterInfo cInfo = cCharacter.GetCharacterInfo(iCharNo);
                        m_CUI.EditUISprite(m_CUI.SbString("char_solo_coop_image", i, strIndex), cInfo.strIcon);
                    }
                }

                // Press and release are routed to m_CUI's damage handlers; only the press trigger
                // carries the rank entry as data.
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_solo_coop_damage", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_solo_coop_damage", strIndex), "EH_btn_PressDamage", UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData(m_CUI.SbString("Btt_solo_coop_damage", strIndex), pCoopRank, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_solo_coop_damage", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_solo_coop_damage", strIndex), "EH_btn_ReleaseDamage", UIButtonMessage.Trigger.OnRelease);
                break;
            case COptionControl.e_CoopRank.guild:
                // 닉네임 표기
                m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_coop_name", strIndex), pCoopRank.strNick);

                // 공격력 표시
                m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_coop_no", strIndex), m_CUI.InsertAlphabet(pCoopRank.biDamage.ToString()));

                // 길드 레벨 표시 길드가 존재할때만.
                m_CUI.EditUILabelText(m_CUI.SbString("txt_guild_coop_level", strIndex), m_CUI.SbString("Lv.", pCoopRank.iEmblem));
                // The guild-info click link and the guild mark are only set when the entry has a
                // guild. The click data is the guild sequence, handled by GuildManager's
                // EH_btn_guild_info.
                if (pCoopRank.lGuildSeq > 0) {
                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_coop_rank_element", strIndex), CSingletonMono<GuildManager>.newInstance, UIButtonMessage.Trigger.OnClick);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_coop_rank_element", strIndex), "EH_btn_guild_info", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData(m_CUI.SbString("Btt_guild_coop_rank_element", strIndex), pCoopRank.lGuildSeq, UIButtonMessage.Trigger.OnClick);
                    //길드 엠블렘 표시
                    m_CUI.EditUISprite(m_CUI.SbString("guild_coop_mark", strIndex), m_CUI.SbString("guild_mark_", pCoopRank.strMark));
                }

                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_coop_damage", strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_coop_damage", strIndex), "EH_btn_PressDamage", UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData(m_CUI.SbString("Btt_guild_coop_damage", strIndex), pCoopRank, UIButtonMessage.Trigger.OnPress);

                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_coop_damage", strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_coop_damage", strIndex), "EH_btn_ReleaseDamage", UIButtonMessage.Trigger.OnRelease);
                break;
        }

        // 랭킹이 정해지지 않았을때
        if (strIndex == "-1") {
            // This applies to the user row only. Rank 0 shows the "not ranked" text and hides the
            // user's row clone.
            m_CUI.ActiveUI(m_CUI.SbString("txt_rank_none_user", strIndex), pCoopRank.iRank == 0);
            m_CUI.ActiveUI(m_CUI.SbString("guild_coop_rank_element(Clone)", -1), !(pCoopRank.iRank == 0));
        }
    }

    //------------------------------------------------------------------------------
    private void DisplayUserRank() {
        // 하단 유저 랭킹
        string strElement = "guild_coop_rank_element";
        string strIndex = "_guild_coop_rank";
        // DisplayUserRank returns without drawing when the parent container for the user row is
        // absent.
        if (m_CUI.GetUI(m_CUI.SbString("user_guild_coop_rank_parent", strIndex)) == null)
            return;

        GameObject objElement = (GameObject)ResourceSwitcher.Load("Prefabs/UI/" + strElement);
        GameObject objScroll = null;
        int iIndex = -1;
        // The user row is instantiated once, under the parent with suffix "-1"; later calls find
        // it registered and only redraw it.
        if (m_CUI.GetUI(m_CUI.SbString(strElement + "(Clone)", iIndex)) == null) {
            objScroll = (GameObject)GameObject.Instantiate(objElement);
            m_CUI.AddDynamicUI(objScroll.transform, m_CUI.SbString("user_guild_coop_rank_parent", strIndex), iIndex.ToString());
        }

        DiplayElement(iIndex.ToString(), CSingletonMono<GuildManager>.newInstance.GetCoopRankUser());
    }
}//class
