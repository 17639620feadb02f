/*
 * Opens the new raid reward popup. Start removes the older non-v1 popup, then creates or reuses
 * the v1 prefab and wires its buttons through m_CUI. Each of the two reward buttons runs
 * EH_btn_PressItemDetail on press, with a fixed number as data, and EH_btn_ReleaseItemDetail on
 * release. The close button calls RemovePopupUI.
 */
using UnityEngine;

public class CChildGuildNewRaidRewardUI : CChildUI
{
	private void OnDestroy()
	{

	}

	private void Awake()
	{
	}

	void Start()
	{
        string postFix = "_newraidreward";

        // Removes the non-v1 version of this popup, if present, so it does not stay alongside the
        // v1 panel.
        m_CUI.RemovePopupUI(m_CUI.SbString("demong_newraid_progress_object_set(Clone)", postFix), true);

        if (m_CUI.GetUI(m_CUI.SbString("demong_newraid_progress_object_set_v1(Clone)", postFix)) == null)
        {
            var preFab = GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_newraid_progress_object_set_v1")) as GameObject;
            m_CUI.AddDynamicUI(preFab.transform, "Anchor", postFix);
            m_CUI.AddPopupUI(preFab.name, EChildID.guildNewRaidReward);
        }
        else
            m_CUI.SetPopupChildID(m_CUI.SbString("demong_newraid_progress_object_set_v1(Clone)", postFix), EChildID.guildNewRaidReward);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set1", postFix), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set1", postFix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        // The press handler gets this number back as the button's OnPress data.
        m_CUI.SetUIData(m_CUI.SbString("btt_reward_set1", postFix), 431004, UIButtonMessage.Trigger.OnPress);

        // The same button is also wired for release, which pairs with the press handler above.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set1", postFix), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set1", postFix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);



        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set2", postFix), m_CUI, UIButtonMessage.Trigger.OnPress);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set2", postFix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
        m_CUI.SetUIData(m_CUI.SbString("btt_reward_set2", postFix), 899979, UIButtonMessage.Trigger.OnPress);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_reward_set2", postFix), m_CUI, UIButtonMessage.Trigger.OnRelease);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_reward_set2", postFix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);

        // Closing goes through m_CUI's RemovePopupUI rather than a handler in this class.
        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", postFix), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", postFix), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{

	}
}
