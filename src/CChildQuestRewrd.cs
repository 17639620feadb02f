/*
 * Builds a quest-reward popup for the reward the quest control holds in reserve, and grants that
 * reward when its button is clicked. Start creates the popup once under "Anchor" with the
 * "reservReward" suffix. It then fills in the quest icon and text and up to three reward slots,
 * and attaches the user's progress record for the quest to the claim button. RequestQuestItem
 * reads that record back and checks it. It then calls QuestProcessReward, shows one system message
 * per reward, saves, and refreshes the mission-mark and character child UIs when present. Last, it
 * clears the reserve and removes both the popup and this child. If nothing is reserved, Start
 * tears these down at once.
 */
using System;
using UnityEngine;

public class CChildQuestRewrd : CChildUI
{
	public CChildQuestRewrd(){} // don't add any code here


	private void OnDestroy()
	{		
	}
	
	void Awake()
	{		
	}
		
	public void Start()
	{
		// The suffix is appended to every widget name so lookups hit this popup's clone; it must
		// match the suffix given to AddDynamicUI and the literal name removed at the end of
		// RequestQuestItem.
		string strPostFix = "reservReward";

		// The prefab is instantiated only when no clone with this suffix is registered, so running
		// Start again does not add a second panel.
		if (m_CUI.GetUI(m_CUI.SbString("popup_quest_reward_Panel(Clone)", strPostFix)) == null)
		{
			GameObject reward = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_quest_reward_Panel"));
			
			m_CUI.AddDynamicUI(reward.transform, "Anchor", strPostFix);
		}
		
		CAdvanceControl adv = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CQuestControl QuestCtrl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
		
		var questInfo = QuestCtrl.GetReservReward();

		// With no reserved reward, the popup is removed and this child destroyed before any widget
		// is filled in.
		if( questInfo == null )
		{
            m_CUI.RemoveDynamicUI("popup_quest_reward_Panel(Clone)" + strPostFix, true);
			m_CUI.DestroyChildUI(EChildID.questReward);
			return;
		}

		// 사운드
        CSoundControl sound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        sound.Play("fx_ui_finditem");
		
		var info = QuestCtrl.GetQuestInfo(questInfo.iIndex);
		// This progress record is what the claim button carries and what RequestQuestItem later
		// reads back as stQuestProcess.
		var progress = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(info.iIndex);

		m_CUI.EditUISprite(m_CUI.SbString("Quest_image", strPostFix), info.strIcon);
		CLanguageControl LangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		// Substitution happens only when the text holds both placeholders: [value1] becomes the
		// name of the character found through iConditionClear1, and [value2] becomes
		// iConditionCount with commas. Otherwise the text code is passed unchanged.
		if( LangCtrl.GetText(info.iCodeExplain1).Contains("[value1]") 
		&& LangCtrl.GetText(info.iCodeExplain1).Contains("[value2]") )
		{
			CCharacterControl chaControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			var chaInfo = chaControl.GetCharacterInfo(info.iConditionClear1);
			
			m_CUI.EditUILabelText(m_CUI.SbString("Quest_name", strPostFix),
			         LangCtrl.GetText(info.iCodeExplain1).Replace("[value1]",LangCtrl.GetText(chaInfo.iCodeName))
			                       .Replace("[value2]",m_CUI.InsertComma(info.iConditionCount.ToString())));
		}
		else
		{
			m_CUI.EditUILabelText(m_CUI.SbString("Quest_name", strPostFix), info.iCodeExplain1);
		}
		
		// These three calls route the claim button's OnClick to this child's RequestQuestItem with
		// progress as its data; all three must use the same trigger.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_quest_reward_get", strPostFix), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_quest_reward_get", strPostFix), "RequestQuestItem", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("Btt_quest_reward_get", strPostFix), progress, UIButtonMessage.Trigger.OnClick);

		CItemControl ItemCtrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		
		// There are three fixed slots, and a slot is shown only when the quest has a reward at
		// that position. For example, two rewards show groups 1 and 2 and hide group 3.
		for(int i = 0; i < 3; i++)
		{
			if( i < info.lstReward.Count )
			{
				m_CUI.ActiveUI( m_CUI.SbString("ItemGroup0", i+1, strPostFix), true );
				
				CItem.e_Type itemType = ItemCtrl.GetItemType(info.lstReward[i].iRewardIndex);
				
				// Each slot has twelve icon images, and only the one whose index equals the
				// numeric item type stays active.
				for(byte j = 0; j < 12; ++j)
				{
					m_CUI.ActiveUI( m_CUI.SbString("reward0", i+1, "_image_", j, strPostFix), itemType == (CItem.e_Type)j );
				}
				
				// The grade sprite is shown only for rune rewards.
				m_CUI.ActiveUI( m_CUI.SbString("reward0", i+1, "_grade", strPostFix), itemType == CItem.e_Type.rune );
				// Press and release on a reward go to the parent UI's item-detail handlers, each
				// carrying the reward index.
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward0", i+1, "_element", strPostFix), m_CUI, UIButtonMessage.Trigger.OnPress);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward0", i+1, "_element", strPostFix), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
				m_CUI.SetUIData(m_CUI.SbString("Btt_reward0", i+1, "_element", strPostFix), info.lstReward[i].iRewardIndex, UIButtonMessage.Trigger.OnPress);
				
				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_reward0", i+1, "_element", strPostFix), m_CUI, UIButtonMessage.Trigger.OnRelease);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_reward0", i+1, "_element", strPostFix), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
				m_CUI.SetUIData(m_CUI.SbString("Btt_reward0", i+1, "_element", strPostFix), info.lstReward[i].iRewardIndex, UIButtonMessage.Trigger.OnRelease);
				
				// Each handled type writes its icon to a fixed image suffix from 0 to 5 and colors
				// the rarity widget from its grade. Types without a case leave the icon and color
				// as they are.
				switch(itemType)
				{
				case CItem.e_Type.rune:
					stRuneInfo runeInfo = ItemCtrl.GetRuneInfo(info.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0",i+1,"_image_0", strPostFix), runeInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0",i+1,"_rarity", strPostFix), adv.GetMasteryColor((byte)runeInfo.eGrade));
					m_CUI.EditUISprite(m_CUI.SbString("reward0",i+1,"_grade", strPostFix), m_CUI.SbString("rarity_",(byte)runeInfo.eGrade));
					break;
				case CItem.e_Type.material:
					stMaterialInfo matInfo = ItemCtrl.GetMaterialInfo(info.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0",i+1,"_image_1", strPostFix), matInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0",i+1,"_rarity", strPostFix), adv.GetMasteryColor(matInfo.btGrade));
					break;
				case CItem.e_Type.etc:
					stEtcInfo etcInfo = ItemCtrl.GetEtcInfo(info.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0",i+1,"_image_2", strPostFix), etcInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0",i+1,"_rarity", strPostFix), adv.GetMasteryColor(etcInfo.btGrade));
					break;
				case CItem.e_Type.part:
					stPartInfo partInfo = ItemCtrl.GetPartInfo(info.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0",i+1,"_image_3", strPostFix), partInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0",i+1,"_rarity", strPostFix), adv.GetMasteryColor(partInfo.btGrade));
					break;
				case CItem.e_Type.relic:
					stRelicInfo relicInfo = ItemCtrl.GetRelicInfo(info.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0",i+1,"_image_4", strPostFix), relicInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0",i+1,"_rarity", strPostFix), adv.GetMasteryColor(relicInfo.btGrade));
					break;
				case CItem.e_Type.character:
					stItemChaInfo chaInfo = ItemCtrl.GetItemChaInfo(info.lstReward[i].iRewardIndex);
					m_CUI.EditUISprite(m_CUI.SbString("reward0",i+1,"_image_5", strPostFix), chaInfo.strIcon);
					m_CUI.SetColor(m_CUI.SbString("reward0",i+1,"_rarity", strPostFix), adv.GetMasteryColor(chaInfo.btGrade));
					break;
				}
				
				m_CUI.EditUILabelText(m_CUI.SbString("reward0",i+1,"_num", strPostFix), m_CUI.InsertComma(info.lstReward[i].iRewardCount.ToString()));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_reward_num", strPostFix), 20000503);
			}
			else
			{
				m_CUI.ActiveUI( m_CUI.SbString("ItemGroup0",(i+1), strPostFix), false );
			}
		}		
	}
		
	void Update()
	{
	}

    /// <summary>
    /// The data argument is the clicked button's GameObject, and its name is the key under which
    /// Start stored the progress record.
    /// </summary>
    void RequestQuestItem( object data )
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        stQuestProcess progress = (stQuestProcess)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

	    // Nothing is granted for index 0, an uncleared quest, or a reward already taken. These
	    // checks must pass before QuestProcessReward runs.
	    if (progress.iIndex == 0)
		    return;

	    if (!progress.bClear)
		    return;

	    if (progress.bReward)
		    return;

	    CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessReward(progress.iIndex);

	    CQuestControl QuestCtrl = ( CQuestControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
	    CItemControl ItemCtrl = ( CItemControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
	    CLanguageControl LangCtrl = ( CLanguageControl )CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
	    var info = QuestCtrl.GetQuestInfo(progress.iIndex);

	    // Each reward gets its own message: [value] becomes the count and [condition] becomes the
	    // item's name. Rewards 899994 and 899998 format the count with InsertAlphabet; all others
	    // use commas.
	    for(int i = 0; i < info.lstReward.Count; i++)
	    {
		    string temp = LangCtrl.GetText(20001322);

            if (info.lstReward[i].iRewardIndex == 899994 ||
                info.lstReward[i].iRewardIndex == 899998)
            {
                 temp = temp.Replace("[value]", m_CUI.InsertAlphabet(info.lstReward[i].iRewardCount.ToString(), 0)); 
            }
            else
            {
                temp = temp.Replace("[value]", m_CUI.InsertComma(info.lstReward[i].iRewardCount.ToString()));
            }

		    int index = info.lstReward[i].iRewardIndex;
		    // Item types with no case here leave [condition] in the message text.
		    switch(ItemCtrl.GetItemType(index))
		    {
		    case CItem.e_Type.rune: 
                {
                    stRuneInfo ori = ItemCtrl.GetRuneInfo(index );
                    temp = temp.Replace("[condition]", LangCtrl.GetText(ori.iCodeName));
                }
			    break;
		    case CItem.e_Type.material: 
                {
                    stMaterialInfo ori = ItemCtrl.GetMaterialInfo(index );
                    temp = temp.Replace("[condition]", LangCtrl.GetText(ori.iCodeName));
                }
			    break;
		    case CItem.e_Type.etc: 
                {
                    stEtcInfo ori = ItemCtrl.GetEtcInfo(index );
                    temp = temp.Replace("[condition]", LangCtrl.GetText(ori.iCodeName));
                }
			    break;
		    case CItem.e_Type.part: 
                {
                    stPartInfo ori = ItemCtrl.GetPartInfo(index );
                    temp = temp.Replace("[condition]", LangCtrl.GetText(ori.iCodeName));
                }
			    break;
		    case CItem.e_Type.relic: 
                {
                    stRelicInfo ori = ItemCtrl.GetRelicInfo(index );
                    temp = temp.Replace("[condition]", LangCtrl.GetText(ori.iCodeName));
                }
			    break;
		    case CItem.e_Type.character: 
                {
                    stItemChaInfo ori = ItemCtrl.GetItemChaInfo(index );
                    temp = temp.Replace("[condition]", LangCtrl.GetText(ori.iCodeName));
                }
			    break;
		    }

		    CSystemMessageControl messageCtrl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            messageCtrl.Add(E_SYS_MESSAGE.dropitem, 2.0f, temp, 0);
	    }

	    CSoundControl sound = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
	    sound.Play("fx_Get_item");

		// The save follows the reward grant, so the changed user info is persisted.
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		CSingleton<CFileControl>.Instance.SaveFile(false, false);

	    // Each child is refreshed only when it currently exists.
	    CChildUI popupChild = m_CUI.GetChildUI(EChildID.missionMark);

	    if (popupChild != null)
	        ((CChildMissionMarkUI)popupChild).ResetDisplay();

	    popupChild = m_CUI.GetChildUI(EChildID.character);

	    if (popupChild != null)
	        ((CChildCharacterUI)popupChild).ResetDisplay();
	
	    // The reserve is cleared, then the popup is removed by its full suffixed name and this
	    // child destroyed, matching the teardown in Start.
	    QuestCtrl.RemoveReservReward();
        m_CUI.RemoveDynamicUI("popup_quest_reward_Panel(Clone)reservReward", true);
	    m_CUI.DestroyChildUI(EChildID.questReward);
    }
}
