/*
 * Shows a guild mark picker with ten mark buttons and a confirm button. Start asks GuildManager
 * for guild info of the checkmark type. Init creates or reuses the popup, gives each mark button
 * its index, and works out the starting selection and the first-time flag from the user's guild
 * and CGlobalUI. ResetDisplay then redraws the highlight and preview sprites and points the
 * confirm button at CChildGuildUI or CChildGuildInfoUI. Clicking a mark stores its index in
 * m_iSelectedMark and calls ResetDisplay again.
 */
using UnityEngine;

public class CChildGuildMarkUI : CChildUI
{
    /// <summary>
    /// True when the mark is set for the first time. It hides the cash cost, and ResetDisplay also
    /// uses it to choose the confirm target.
    /// </summary>
    bool m_bFirst;

    /// <summary>
    /// Index of the highlighted mark, 0 to 9. It is passed to the confirm handler as button data.
    /// </summary>
    int m_iSelectedMark;

    private void OnDestroy()
    {

    }

    private void Awake()
    {
    }

    void Start()
    {
		CSingletonMono<GuildManager>.newInstance.RequestGuildMyInfo(GuildManager.e_InfoType.checkmark);
    }

    public void Init(){
        // Every widget name lookup adds this suffix, the same one given to AddDynamicUI.
        string postFix = "_guildmark";

        // Instantiates the prefab only once. If it already exists, it is just re-registered under
        // the guildMark child ID.
        if (m_CUI.GetUI(m_CUI.SbString("popup_guild_setting_mark_Panel(Clone)", postFix)) == null)
        {
            var preGuildSettingMark = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_guild_setting_mark_Panel")) as GameObject;
            m_CUI.AddDynamicUI(preGuildSettingMark.transform, "Anchor", postFix);
            m_CUI.AddPopupUI(preGuildSettingMark.name, EChildID.guildMark);
        }
        else
            m_CUI.SetPopupChildID(m_CUI.SbString("popup_guild_setting_mark_Panel(Clone)", postFix), EChildID.guildMark);


        for (int i = 0; i < 10; i++)
        {
            // Widget names use two digits, so i = 3 gives "Btt_guild_mark_temp_set_03_guildmark".
            string size = i.ToString();
            if (i < 10)
                size = "0" + i.ToString();

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_mark_temp_set_", size, postFix), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_mark_temp_set_", size, postFix), "EH_btn_select_mark", UIButtonMessage.Trigger.OnClick);
            // Stores the index as click data, which EH_btn_select_mark reads back.
            m_CUI.SetUIData(m_CUI.SbString("Btt_guild_mark_temp_set_", size, postFix), i, UIButtonMessage.Trigger.OnClick);
        }


        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", postFix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", postFix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditUISprite(m_CUI.SbString("next_guild_mark", postFix), "guild_mark_00");

        // Reads the global first flag and then clears it, so it affects only this opening.
        m_bFirst = CSingleton<CGlobalUI>.Instance.m_bFirst;
        CSingleton<CGlobalUI>.Instance.m_bFirst = false;

        if (CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild != null)
        {
            string strMarkFront = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild.strMarkFront;
            string strMarkBack = CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild.strMarkBack;

            // The front mark is stored as a numeric string, so "07" selects index 7.
            if (string.IsNullOrEmpty(strMarkFront) == false)
                m_iSelectedMark = int.Parse(strMarkFront);

            // A guild with no back mark yet is treated as a first-time setting.
            if (string.IsNullOrEmpty(strMarkBack) == true)
                m_bFirst = true;
        }

        // If nothing was selected on a first-time setting, the mark chosen earlier in CGlobalUI is
        // shown instead.
        if (m_iSelectedMark == 0 && m_bFirst == true)
            m_iSelectedMark = CSingleton<CGlobalUI>.Instance.m_iTempMarkNum;

        ResetDisplay();

    }

    public override bool Escape()
	{
		return false;
	}

    void Update()
    {

    }

    /// <summary>
    /// Rebuilds the whole display from m_iSelectedMark and m_bFirst. It is called after Init and
    /// after every mark click.
    /// </summary>
    void ResetDisplay()
    {
        string postFix = "_guildmark";
        string size = "";

        for (int i = 0; i < 10; i++)
        {
            size = i.ToString();
            if (i < 10)
                size = "0" + i.ToString();

            // Only the highlight whose index matches the selection is active.
            m_CUI.ActiveUI(m_CUI.SbString("select_guild_temp_set_", size, postFix), m_iSelectedMark == i);
        }

        // Pads the index to match the sprite names, so 5 gives "guild_mark_05".
        size = m_iSelectedMark.ToString();
        if (m_iSelectedMark < 10)
            size = "0" + m_iSelectedMark.ToString();

        m_CUI.EditUISprite(m_CUI.SbString("next_guild_mark", postFix), m_CUI.SbString("guild_mark_", size));

        // A first-time setting with no guild yet: the preview shows the temporary mark, the cost
        // is hidden, and the confirm goes to CChildGuildUI.
        if (m_bFirst == true && CSingleton<CClient>.Instance.pUser.pUserInfo.pGuild == null)
        {
            size = CSingleton<CGlobalUI>.Instance.m_iTempMarkNum.ToString();
            if (CSingleton<CGlobalUI>.Instance.m_iTempMarkNum < 10)
                size = "0" + CSingleton<CGlobalUI>.Instance.m_iTempMarkNum.ToString();

            m_CUI.EditUISprite(m_CUI.SbString("Pre_guild_mark", postFix), m_CUI.SbString("guild_mark_", size));
            m_CUI.ActiveUI(m_CUI.SbString("popup_txt_guild_mark_cash_count", postFix), false);
            m_CUI.ActiveUI(m_CUI.SbString("guild_mark_cash_image", postFix), false);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), CSingletonMono<CChildGuildUI>.newInstance, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), "EH_btn_guildMark", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), m_iSelectedMark, UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData2(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), m_bFirst, UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            m_CUI.EditUISprite(m_CUI.SbString("Pre_guild_mark", postFix), m_CUI.SbString("guild_mark_", userInfo.pGuild.strMarkFront));
            // Confirm is enabled with at least 10000 cash or on a first-time setting, and only
            // when the pick differs from the current front mark. For example, front "05" with
            // index 5 selected gives size "05", so the button stays disabled.
            m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), (userInfo.GetCash() >= 10000 || m_bFirst == true) && userInfo.pGuild.strMarkFront != size);
            if (m_bFirst == true)
            {
                m_CUI.ActiveUI(m_CUI.SbString("popup_txt_guild_mark_cash_count", postFix), false);
                m_CUI.ActiveUI(m_CUI.SbString("guild_mark_cash_image", postFix), false);
            }
            else
                m_CUI.ActiveUI(m_CUI.SbString("popup_txt_guild_mark", postFix), false);

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), CSingletonMono<CChildGuildInfoUI>.newInstance, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), "EH_btn_guildMark", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), m_iSelectedMark, UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData2(m_CUI.SbString("Btt_guild_confirm_setting_mark", postFix), m_bFirst, UIButtonMessage.Trigger.OnClick);
        }
    }

    void EH_btn_select_mark(object data)
    {
        // Clicks on buttons without stored data are ignored.
        if (m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        m_iSelectedMark = (int)m_CUI.GetUIData((data as GameObject).name, UIButtonMessage.Trigger.OnClick);
        ResetDisplay();
    }
}
