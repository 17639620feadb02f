/*
 * Shows the guild co-op reward popup with play, solo and guild tabs. Start creates or reuses the
 * popup and wires the close and tab buttons. ResetDisplay then draws the rows for the tab kept in
 * CGlobalUI's eGuildCoopRewardTab. A tab click writes that shared value and redraws. Because the
 * selection lives in the CGlobalUI singleton rather than in this component, a new instance starts
 * on the last chosen tab.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------------------------------------------------------------
//  길드 코옵 보상 UI 
//------------------------------------------------------------------------------
public class CChildGuildCoopRewardUI : CChildUI {

    public CChildGuildCoopRewardUI() {
    }

    private void OnDestroy() {
    }

    void Awake() {
    }

    void Start() {
        // Every widget name below ends with this suffix, the same one passed to AddDynamicUI.
        string strIdx = "_reward";

        // 초기 리스트 잡아주기.
        if (m_CUI.GetUI("popup_guild_coop_reward(Clone)" + strIdx) == null) {
            GameObject objElement = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_coop_reward"));
            m_CUI.AddDynamicUI(objElement.transform, "Anchor", strIdx);
            m_CUI.AddPopupUI(objElement.name, EChildID.guildCoopReward);
        } else {
            m_CUI.SetPopupChildID("popup_guild_coop_reward(Clone)" + strIdx, EChildID.guildCoopReward);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIdx), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIdx), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        // Each tab button stores its enum value as click data, which EH_btn_RewardTab reads back.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_coop_reward_play", strIdx), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_coop_reward_play", strIdx), "EH_btn_RewardTab", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("tab_coop_reward_play", strIdx), CGlobalUI.e_GuildCoopRewardTab.play, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_coop_reward_solo", strIdx), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_coop_reward_solo", strIdx), "EH_btn_RewardTab", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("tab_coop_reward_solo", strIdx), CGlobalUI.e_GuildCoopRewardTab.solo, UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("tab_coop_reward_guild", strIdx), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("tab_coop_reward_guild", strIdx), "EH_btn_RewardTab", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("tab_coop_reward_guild", strIdx), CGlobalUI.e_GuildCoopRewardTab.guild, UIButtonMessage.Trigger.OnClick);

        ResetDisplay();
    }

    //------------------------------------------------------------------------------
    private void ResetDisplay() {
        CItemControl cItem = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strIndex = "_reward";

        // At most one of the three selection markers is on, the one matching the stored tab.
        m_CUI.ActiveUI(m_CUI.SbString("select_coop_reward_play", strIndex), CSingleton<CGlobalUI>.Instance.eGuildCoopRewardTab == CGlobalUI.e_GuildCoopRewardTab.play);
        m_CUI.ActiveUI(m_CUI.SbString("select_coop_reward_solo", strIndex), CSingleton<CGlobalUI>.Instance.eGuildCoopRewardTab == CGlobalUI.e_GuildCoopRewardTab.solo);
        m_CUI.ActiveUI(m_CUI.SbString("select_coop_reward_guild", strIndex), CSingleton<CGlobalUI>.Instance.eGuildCoopRewardTab == CGlobalUI.e_GuildCoopRewardTab.guild);

        // The three reward columns start hidden. The row loop re-shows a column whenever any row
        // has a valid drop item in it.
        for (int i = 0; i < 3; i++) {
            m_CUI.ActiveUI(m_CUI.SbString("btt_reward_set", i + 1, strIndex), false);
        }

        // Drop sets are filtered by condition 18 and by the tab's integer value. The enum's
        // numeric values must therefore match the condition values in the drop data.
        List<stDropSet> lstDropSet = cItem.GetListDropStageAtTypeCondition(18, (int)CSingleton<CGlobalUI>.Instance.eGuildCoopRewardTab);
        // There are exactly 10 row slots. Rows past the list length are hidden, and sets beyond
        // the tenth are not shown. For example, 4 sets fill rows 1 to 4 and hide rows 5 to 10.
        for (int i = 0; i < 10; i++) {
            stDropSet pData = null;
            if (i < lstDropSet.Count)
                pData = lstDropSet[i];

            m_CUI.ActiveUI(m_CUI.SbString("txt_progress_object", i + 1, strIndex), !(pData == null));
            // Every amount label in the row is hidden first, so stale values from the previous tab
            // do not remain.
            for (int j = 0; j < 3; j++)
                m_CUI.ActiveUI(m_CUI.SbString("txt_", i + 1, "_", j + 1, strIndex), false);

            if (pData != null) {
                // 텍스트 부분 마무리
                string strCoop = cLang.GetText(pData.iNameCode);
                // Only the text between the first "(" and the first ")" is kept. For example,
                // "Stage (Wave 5)" becomes "Wave 5".
                int iStart = strCoop.IndexOf("(");
                int iEnd = strCoop.IndexOf(")");
                strCoop = strCoop.Substring(iStart + 1, iEnd - iStart - 1);

                m_CUI.EditUILabelText(m_CUI.SbString("txt_progress_object", i + 1, strIndex), strCoop);
                for (int j = 0; j < 3; j++) {
                    stDropSetItem pDrop = null;
                    if (j < pData.lstDropItemSet.Count)
                        pDrop = pData.lstDropItemSet[j];

                    // Cells without an entry, or with a non-positive item id, stay hidden.
                    if (pDrop != null && pDrop.iDropItem > 0) {
                        m_CUI.ActiveUI(m_CUI.SbString("btt_reward_set", j + 1, strIndex), true);
                        m_CUI.ActiveUI(m_CUI.SbString("txt_", i + 1, "_", j + 1, strIndex), true);
                        // An icon is only set for etc and group items; other types leave the
                        // sprite as it was.
                        CItem.e_Type eType = cItem.GetItemType(pDrop.iDropItem);
                        if (eType == CItem.e_Type.etc) {
                            stEtcInfo pInfo = cItem.GetEtcInfo(pDrop.iDropItem);
                            m_CUI.EditUISprite(m_CUI.SbString("image_reward", j + 1, strIndex), pInfo.strIcon);
                        } else if (eType == CItem.e_Type.group) {
                            stGroupInfo pInfo = cItem.GetGroupInfo(pDrop.iDropItem);
                            m_CUI.EditUISprite(m_CUI.SbString("image_reward", j + 1, strIndex), pInfo.strIcon);
                        }

                        // Press and release both go to m_CUI's item-detail handlers, and both
                        // carry the item id as data.
                        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set", j + 1, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set", j + 1, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                        m_CUI.SetUIData(m_CUI.SbString("btt_reward_set", j + 1, strIndex), pDrop.iDropItem, UIButtonMessage.Trigger.OnPress);

                        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set", j + 1, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set", j + 1, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                        m_CUI.SetUIData(m_CUI.SbString("btt_reward_set", j + 1, strIndex), pDrop.iDropItem, UIButtonMessage.Trigger.OnRelease);

                        // For these three item ids, the amount is the minimum drop followed by a
                        // language text; every other item shows the bare number.
                        if(pDrop.iDropItem == 460002 || pDrop.iDropItem == 460003 || pDrop.iDropItem == 460004) {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_", i + 1, "_", j + 1, strIndex),  pDrop.iDropMin + cLang.GetText(10010731));
                        } else {
                            m_CUI.EditUILabelText(m_CUI.SbString("txt_", i + 1, "_", j + 1, strIndex), pDrop.iDropMin.ToString());
                        }
                    }
                }
            }
        }
    }

    //------------------------------------------------------------------------------
    public override bool Escape() {
        // 창이 닫히나 ?
        return false;
    }

    //------------------------------------------------------------------------------
    void Update() {
    }

    //------------------------------------------------------------------------------
    private void EH_btn_RewardTab(object data) {
        // The data argument is the clicked tab's GameObject; its stored click data is the tab
        // enum.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CGlobalUI.e_GuildCoopRewardTab eType = (CGlobalUI.e_GuildCoopRewardTab)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        // Re-clicking the current tab returns early and does not redraw.
        if (CSingleton<CGlobalUI>.Instance.eGuildCoopRewardTab == eType)
            return;

        CSingleton<CGlobalUI>.Instance.eGuildCoopRewardTab = eType;
        ResetDisplay();
    }
}//class
