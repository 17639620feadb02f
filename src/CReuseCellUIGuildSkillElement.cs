/*
 * Fills one guild skill card from the cGuildSkillInfo in the cell data and the local user's guild
 * state. The parameterless UpdateData reruns the fill with the stored m_CellData to refresh the
 * card in place. Level 0 shows a lock with the contribution still needed. Higher levels show level
 * and progress labels, and the user's guild grade and two boost items decide whether activation is
 * allowed. Date keys and the reset time decide whether selecting a skill is possible.
 */
using System;
using UnityEngine;

public class CReuseCellUIGuildSkillElement : UIReuseScrollViewCell
{
	public override void UpdateData()
	{
		// If m_CellData is null or not a CReuseCellData, the call returns without drawing.
		this.UpdateData(this.m_CellData);
	}

	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cReuseCellData = CellData as CReuseCellData;
		if (cReuseCellData == null)
		{
			return;
		}
		this.m_CellData = cReuseCellData;
		cGuildSkillInfo cGuildSkillInfo = (cGuildSkillInfo)cReuseCellData.data;
		CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUI = cLanguageControl.pUI;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		cGuild pGuild = pUserInfo.pGuild;
		// Without a guild or its skill state, the method returns before writing any widget, so the
		// card keeps what it showed before.
		if (pGuild == null)
		{
			return;
		}
		cGuild.cGSkill guildSkill = pGuild.pGSkill;
		if (guildSkill == null)
		{
			return;
		}
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"label_guild_skill_name",
			GetIndex()
		}), cGuildSkillInfo.iCodeName);
		// Each type has its own icon widget and all are toggled on every call, so at most one is
		// shown. Both relic types share the artifact widget and differ only in the sprite set
		// below.
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"image_guild_skill_adv",
			GetIndex()
		}), cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_normal, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"image_guild_skill_dungeon",
			GetIndex()
		}), cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_dungeon, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"image_guild_skill_hellgate_set",
			GetIndex()
		}), cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_hellgate, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"image_guild_skill_addTime",
			GetIndex()
		}), cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_buff_time, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"image_guild_skill_addVolume",
			GetIndex()
		}), cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_max_spirit, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"image_guild_skill_artifact",
			GetIndex()
		}), cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_guildreliccount || cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_guildreliceffect, false);
		if (cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_guildreliccount)
		{
			pUI.EditUISprite(pUI.SbString(new object[]
			{
				"image_guild_skill_artifact",
				GetIndex()
			}), "guild_alter", null);
		}
		if (cGuildSkillInfo.eType == cGuildSkillInfo.e_Type.skill_guildreliceffect)
		{
			pUI.EditUISprite(pUI.SbString(new object[]
			{
				"image_guild_skill_artifact",
				GetIndex()
			}), "guild_aura", null);
		}
		// A skill the guild has not learned has no entry and counts as level 0 with 0 experience.
		cGuild.cSkill guildSkill2 = guildSkill.GetGuildSkill(cGuildSkillInfo.iIndex);
		int iLevel = 0;
		int iExperience = 0;
		if (guildSkill2 != null)
		{
			iLevel = guildSkill2.iLevel;
			iExperience = guildSkill2.iExperience;
		}
		// Requirements are looked up for the next level, iLevel + 1. Skill index 6 uses
		// need_guildreliccontribute instead of need_contribute. A null result later shows " - "
		// and disables selection.
		cGuildSkillLevelInfo cGuildSkillLevelInfo = cSkillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.need_contribute, iLevel + 1);
		if (cGuildSkillInfo.iIndex == 6)
		{
			cGuildSkillLevelInfo = cSkillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.need_guildreliccontribute, iLevel + 1);
		}
		// A user not found among the guild's members is treated as normal grade.
		cFriend.e_GuildGrade e_GuildGrade = cFriend.e_GuildGrade.normal;
		cFriend friend = pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
		if (friend != null)
		{
			e_GuildGrade = friend.eGuildGrade;
		}
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"guild_skill_lock_set",
			GetIndex()
		}), iLevel == 0, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"guild_skill_image_set",
			GetIndex()
		}), iLevel > 0, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"guild_skill_active_set",
			GetIndex()
		}), iLevel > 0, false);
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"Btt_guild_skill_active",
			GetIndex()
		}), CSingletonMono<CChildGuildSkillUI>.Instance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"Btt_guild_skill_active",
			GetIndex()
		}), "EH_btn_ActiveGuildSkill", UIButtonMessage.Trigger.OnClick);
		pUI.SetUIData(pUI.SbString(new object[]
		{
			"Btt_guild_skill_active",
			GetIndex()
		}), cGuildSkillInfo, UIButtonMessage.Trigger.OnClick);
		// At level 0 the active button and line are hidden, and the lock label shows the
		// contribution still needed. For example, a requirement of 500 with 120 experience shows
		// 380.
		if (iLevel == 0)
		{
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"Btt_guild_skill_active",
				GetIndex()
			}), false, false);
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"guild_skill_active_line",
				GetIndex()
			}), false, false);
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"txt_guild_skill_lock",
				GetIndex()
			}), cLanguageControl.GetText(32100504).Replace("[value]", pUI.InsertComma((cGuildSkillLevelInfo.iValue1 - iExperience).ToString())));
		}
		else
		{
			// Both left and center labels are filled; the visibility calls at the end choose which
			// pair is shown.
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"label_guild_skill_level_left",
				GetIndex()
			}), cLanguageControl.GetText(32100506).Replace("[value]", pUI.InsertComma(iLevel.ToString())));
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"label_guild_skill_level_center",
				GetIndex()
			}), cLanguageControl.GetText(32100506).Replace("[value]", pUI.InsertComma(iLevel.ToString())));
			if (cGuildSkillLevelInfo != null)
			{
				pUI.EditUILabelText(pUI.SbString(new object[]
				{
					"label_guild_skill_contribute_left",
					GetIndex()
				}), pUI.SbString(new object[]
				{
					pUI.InsertComma(iExperience.ToString()),
					" / ",
					pUI.InsertComma(cGuildSkillLevelInfo.iValue1.ToString())
				}));
				pUI.EditUILabelText(pUI.SbString(new object[]
				{
					"label_guild_skill_contribute_center",
					GetIndex()
				}), pUI.SbString(new object[]
				{
					pUI.InsertComma(iExperience.ToString()),
					" / ",
					pUI.InsertComma(cGuildSkillLevelInfo.iValue1.ToString())
				}));
			}
			else
			{
				pUI.EditUILabelText(pUI.SbString(new object[]
				{
					"label_guild_skill_contribute_left",
					GetIndex()
				}), " - ");
				pUI.EditUILabelText(pUI.SbString(new object[]
				{
					"label_guild_skill_contribute_center",
					GetIndex()
				}), " - ");
			}
			// Two boost items are checked, with live types iIndex + 100 and iIndex + 50. Either
			// one shows the time label and the active line.
			stLiveItem boostLiveItem = pUserInfo.GetBoostLiveItem((stLiveItem.e_LiveType)(cGuildSkillInfo.iIndex + 100), false);
			stLiveItem boostLiveItem2 = pUserInfo.GetBoostLiveItem((stLiveItem.e_LiveType)(cGuildSkillInfo.iIndex + 50), false);
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"label_guild_skill_time_left",
				GetIndex()
			}), boostLiveItem != null || boostLiveItem2 != null, false);
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"guild_skill_active_line",
				GetIndex()
			}), boostLiveItem != null || boostLiveItem2 != null, false);
			// The iIndex + 100 item takes precedence for the time display. Minutes and seconds
			// come from iSecond without padding, so 125 seconds shows "2:5".
			if (boostLiveItem != null)
			{
				int iMinutes = boostLiveItem.iSecond / 60;
				int iSeconds = boostLiveItem.iSecond % 60;
				pUI.EditUILabelText(pUI.SbString(new object[]
				{
					"label_guild_skill_time_left",
					GetIndex()
				}), pUI.SbString(new object[]
				{
					iMinutes,
					":",
					iSeconds
				}));
			}
			else if (boostLiveItem2 != null)
			{
				int iMinutes = boostLiveItem2.iSecond / 60;
				int iSeconds = boostLiveItem2.iSecond % 60;
				pUI.EditUILabelText(pUI.SbString(new object[]
				{
					"label_guild_skill_time_left",
					GetIndex()
				}), pUI.SbString(new object[]
				{
					iMinutes,
					":",
					iSeconds
				}));
			}
			// In this branch iLevel is always above 0, so the button shows only for types with
			// enum value 0 or 1. Those types use the left labels; the rest use the center labels.
			bool bActivatable = iLevel > 0 && (int)cGuildSkillInfo.eType <= 1;
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"Btt_guild_skill_active",
				GetIndex()
			}), bActivatable, false);
			bool bEnabled = false;
			// Masters and sub-masters can activate while at least one of the two boosts is absent.
			// Other grades can activate only while the iIndex + 50 boost is absent.
			if (e_GuildGrade == cFriend.e_GuildGrade.master || e_GuildGrade == cFriend.e_GuildGrade.subMaster)
			{
				bEnabled = (boostLiveItem == null || boostLiveItem2 == null);
			}
			else
			{
				bEnabled = (boostLiveItem2 == null);
			}
			pUI.SetUIButtonEnabled(pUI.SbString(new object[]
			{
				"Btt_guild_skill_active",
				GetIndex()
			}), bEnabled, false);
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"label_guild_skill_level_left",
				GetIndex()
			}), bActivatable, false);
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"label_guild_skill_contribute_left",
				GetIndex()
			}), bActivatable, false);
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"label_guild_skill_level_center",
				GetIndex()
			}), !bActivatable, false);
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"label_guild_skill_contribute_center",
				GetIndex()
			}), !bActivatable, false);
		}
		// t turns negative once the reset time has passed. Selection is open when iDateKey is
		// ahead of iUserDateKey or the reset time is past; otherwise the charge text shows the
		// wait.
		TimeSpan t = guildSkill.dtResetDate - CSingletonMono<CWebManager>.newInstance.GetServerTime();
		bool bSelectable = guildSkill.iDateKey > guildSkill.iUserDateKey || t.TotalSeconds < 0.0;
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"txt_charge_guild_skill",
			GetIndex()
		}), !bSelectable, false);
		// TimeSpan.Hours and Minutes are components, not totals. A wait of 1 day 3 hours 20
		// minutes therefore shows 3 hours and 20 minutes.
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_charge_guild_skill",
			GetIndex()
		}), pUI.SbString(new object[]
		{
			t.Hours,
			cLanguageControl.GetText(10010732),
			" ",
			t.Minutes,
			cLanguageControl.GetText(10010733),
			" ",
			cLanguageControl.GetText(10011067)
		}));
		// Selecting also needs level data for iLevel + 1, so a skill with no entry for that level
		// cannot be selected.
		pUI.SetUIButtonEnabled(pUI.SbString(new object[]
		{
			"Btt_guild_skill_select",
			GetIndex()
		}), bSelectable && cGuildSkillLevelInfo != null, false);
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"Btt_guild_skill_select",
			GetIndex()
		}), CSingletonMono<CChildGuildSkillUI>.Instance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"Btt_guild_skill_select",
			GetIndex()
		}), "EH_btn_SelectGuildSkill", UIButtonMessage.Trigger.OnClick);
		pUI.SetUIData(pUI.SbString(new object[]
		{
			"Btt_guild_skill_select",
			GetIndex()
		}), cGuildSkillInfo, UIButtonMessage.Trigger.OnClick);
		// The help button is linked to pUI itself rather than the skill screen, and it receives
		// the skill info as data.
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"Btt_guild_skill_help",
			GetIndex()
		}), pUI, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"Btt_guild_skill_help",
			GetIndex()
		}), "EH_btn_GoGuildSkillGradeHelp", UIButtonMessage.Trigger.OnClick);
		pUI.SetUIData(pUI.SbString(new object[]
		{
			"Btt_guild_skill_help",
			GetIndex()
		}), cGuildSkillInfo, UIButtonMessage.Trigger.OnClick);
	}
}
