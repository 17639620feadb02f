/*
 * Fills one row of a guild raid team list from the cFriend in the cell data: team power, name,
 * emblem, five character slots and the team choice controls. Each slot button is wired to pUI's
 * press and release handlers. It carries either the local user's owned CCharacter (data2) or the
 * row's cPVPChar (data3). The row's owner decides which controls appear. The local user's own row
 * gets the edit button that calls CChildGuildRaidUI's EH_btn_PopupMyTeamPanel. Other rows get a
 * checkbox that calls EH_btn_CheckOtherTeam with the member and this cell's index.
 */
using UnityEngine;

public class CReuseCellUIGuildRaidElement : UIReuseScrollViewCell
{
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cReuseCellData = CellData as CReuseCellData;
		if (cReuseCellData == null)
		{
			return;
		}
		this.m_CellData = cReuseCellData;
		cFriend cFriend = (cFriend)cReuseCellData.data;
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUI = cLanguageControl.pUI;
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		// Team power is formatted as-is, with no scaling, and the mastery color is picked from the
		// formatted string.
		string strTeamPower = pUI.InsertAlphabet(cFriend.pRaid.biTeamPower.ToString(), 0, true);
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"point_guild_raid",
			GetIndex()
		}), strTeamPower);
		pUI.SetColor(pUI.SbString(new object[]
		{
			"point_guild_raid",
			GetIndex()
		}), cAdvanceControl.GetMasteryColor(strTeamPower), false);
		string strNick = cFriend.strNick;
		int emblemIndex = cFriend.iEmblem;
		// On the local user's own row, the name and emblem come from the current profile instead
		// of the row data.
		if (cFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
		{
			strNick = CSingleton<CClient>.Instance.pUser.pUserInfo.strName;
			emblemIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem;
		}
		// Empty names and the literal text "null" both fall back to "player" plus the user
		// sequence, e.g. "player7".
		if (string.IsNullOrEmpty(strNick) || strNick == "null")
		{
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"name_guild_raid",
				GetIndex()
			}), "player" + cFriend.lUserSeq);
		}
		else
		{
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"name_guild_raid",
				GetIndex()
			}), strNick);
		}
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem emblem = cItemControl.GetEmblem(emblemIndex);
		pUI.EditUISprite(pUI.SbString(new object[]
		{
			"emblem_guild_raid",
			GetIndex()
		}), emblem.strIcon, null);
		for (byte btSlot = 0; btSlot < 5; btSlot += 1)
		{
			cPVPChar cPVPChar = null;
			if (cFriend.pRaid.dicCharacter.ContainsKey(btSlot))
			{
				cPVPChar = cFriend.pRaid.dicCharacter[btSlot];
			}
			// 99 marks an empty slot. It remains when key btSlot is missing from dicCharacter,
			// hides the slot widget and skips the icon lookup. The slot button below is still
			// wired.
			int iCharacterIndex = 99;
			int iSkin = 0;
			if (cPVPChar != null)
			{
				iCharacterIndex = cFriend.pRaid.dicCharacter[btSlot].iCharacterIndex;
				iSkin = cFriend.pRaid.dicCharacter[btSlot].iSkinIndex;
			}
			CCharacter cCharacter = null;
			// The owned character is looked up only on the local user's row. A non-null result
			// overrides the skin and also decides which data the slot button carries.
			if (cFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq && iCharacterIndex != 99)
			{
				cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex, 0);
				if (cCharacter != null)
				{
					iSkin = cCharacter.iSkin;
				}
			}
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"slot",
				(int)(btSlot + 1),
				"_guild_raid",
				GetIndex()
			}), iCharacterIndex != 99, false);
			if (iCharacterIndex != 99)
			{
				stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(iCharacterIndex);
				// Skin 0 uses the base character icon; any other skin uses that skin's icon.
				if (iSkin != 0)
				{
					stSkin skinInfo = cCharacterControl.GetSkinInfo(iCharacterIndex, iSkin);
					pUI.EditUISprite(pUI.SbString(new object[]
					{
						"slot",
						(int)(btSlot + 1),
						"_guild_raid",
						GetIndex()
					}), skinInfo.strIcon, null);
				}
				else
				{
					pUI.EditUISprite(pUI.SbString(new object[]
					{
						"slot",
						(int)(btSlot + 1),
						"_guild_raid",
						GetIndex()
					}), characterInfo.strIcon, null);
				}
			}
			// Press and release are separate triggers, so script, function and data are set for
			// each. Both handlers get the same slot data.
			pUI.EditButtonLinkScript(pUI.SbString(new object[]
			{
				"Btt_slot",
				(int)(btSlot + 1),
				"_guild_raid",
				GetIndex()
			}), pUI, UIButtonMessage.Trigger.OnPress);
			pUI.EditButtonLinkFunction(pUI.SbString(new object[]
			{
				"Btt_slot",
				(int)(btSlot + 1),
				"_guild_raid",
				GetIndex()
			}), "EH_btn_PressPvpRankDetail", UIButtonMessage.Trigger.OnPress);
			pUI.EditButtonLinkScript(pUI.SbString(new object[]
			{
				"Btt_slot",
				(int)(btSlot + 1),
				"_guild_raid",
				GetIndex()
			}), pUI, UIButtonMessage.Trigger.OnRelease);
			pUI.EditButtonLinkFunction(pUI.SbString(new object[]
			{
				"Btt_slot",
				(int)(btSlot + 1),
				"_guild_raid",
				GetIndex()
			}), "EH_btn_ReleasePvpRankDetail", UIButtonMessage.Trigger.OnRelease);
			// One of data2 and data3 gets the slot's character and the other is set to null, so a
			// reused cell keeps no character from a previous row. For an empty slot, cPVPChar is
			// null, so both end up null.
			if (cCharacter != null)
			{
				pUI.SetUIData2(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), cCharacter, UIButtonMessage.Trigger.OnPress);
				pUI.SetUIData2(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), cCharacter, UIButtonMessage.Trigger.OnRelease);
				pUI.SetUIData3(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), null, UIButtonMessage.Trigger.OnPress);
				pUI.SetUIData3(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), null, UIButtonMessage.Trigger.OnRelease);
			}
			else
			{
				pUI.SetUIData2(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), null, UIButtonMessage.Trigger.OnPress);
				pUI.SetUIData2(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), null, UIButtonMessage.Trigger.OnRelease);
				pUI.SetUIData3(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), cPVPChar, UIButtonMessage.Trigger.OnPress);
				pUI.SetUIData3(pUI.SbString(new object[]
				{
					"Btt_slot",
					(int)(btSlot + 1),
					"_guild_raid",
					GetIndex()
				}), cPVPChar, UIButtonMessage.Trigger.OnRelease);
			}
		}
		// The edit button appears only on the local user's own row and the checkbox below only on
		// other rows, so the two are never shown together.
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"btt_guild_raid_slot_edit",
			GetIndex()
		}), cFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq, false);
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"btt_guild_raid_slot_edit",
			GetIndex()
		}), CSingletonMono<CChildGuildRaidUI>.Instance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"btt_guild_raid_slot_edit",
			GetIndex()
		}), "EH_btn_PopupMyTeamPanel", UIButtonMessage.Trigger.OnClick);
		// The checkmark shows when GuildRaidUserSeqExist finds this member's sequence in the local
		// user info.
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"checkmark_set_guild_raid",
			GetIndex()
		}), CSingleton<CClient>.Instance.pUser.pUserInfo.GuildRaidUserSeqExist(cFriend.lUserSeq), false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"checkbox_guild_raid",
			GetIndex()
		}), cFriend.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq, false);
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"checkbox_guild_raid",
			GetIndex()
		}), CSingletonMono<CChildGuildRaidUI>.Instance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"checkbox_guild_raid",
			GetIndex()
		}), "EH_btn_CheckOtherTeam", UIButtonMessage.Trigger.OnClick);
		// The checkbox handler receives the member as data and this cell's GetIndex() as data2.
		pUI.SetUIData(pUI.SbString(new object[]
		{
			"checkbox_guild_raid",
			GetIndex()
		}), cFriend, UIButtonMessage.Trigger.OnClick);
		pUI.SetUIData2(pUI.SbString(new object[]
		{
			"checkbox_guild_raid",
			GetIndex()
		}), GetIndex(), UIButtonMessage.Trigger.OnClick);
	}
}
