/*
 * Fills one row of a scrolling guild-war member list from a CReuseCellData whose data is a cFriend
 * and whose data2 is the cGuild. UpdateData reads the member's team power, name, emblem and up to
 * five PvP characters. It then sets each widget through a name built from a base name plus
 * GetIndex(), so every row drives its own copies of the widgets. Slot buttons are wired to press
 * and release detail handlers on the shared CUI. The row checkbox is wired to the
 * CChildGuildWarMemberUI singleton, which also decides whether the member already counts as set.
 */
using UnityEngine;
using ScottGarland;


public class CReuseCellUIGuildWarMemberElement : UIReuseScrollViewCell
{
	public CReuseCellUIGuildWarMemberElement()
	{

	}

	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cell = CellData as CReuseCellData;

		// A cell of another data type leaves the row untouched, and m_CellData is only replaced
		// once the cast succeeds.
		if(cell == null)
			return;
		
		m_CellData = cell;
		
		// A missing member, guild or guild war ends the update after m_CellData is stored, so the
		// row keeps whatever its widgets showed before.
		cFriend friend = (cFriend)cell.data;
		if(friend == null) return;
		cGuild guild = (cGuild)cell.data2; 
		if (guild == null) return;
		cGuild.cGWar gWar = guild.pGWar;
		if (gWar == null) return;
		
		CCharacterControl Chacontrol = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );
		CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI uiClass = langControl.pUI;
		CAdvanceControl advControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_ADVANCE_CONTROL );
		
		// Team power is turned into its short text form first, and that same string then picks the
		// label color through GetMasteryColor.
		string strAP = uiClass.InsertAlphabet(friend.pWar.biTeamPower.ToString(), 0, true);

		uiClass.EditUILabelText(uiClass.SbString("point_guild_raid", GetIndex()), strAP);
		uiClass.SetColor(uiClass.SbString("point_guild_raid", GetIndex()), advControl.GetMasteryColor(strAP));

		string strName = friend.strNick;
		int iEmblemIndex = friend.iEmblem;
		// For the logged-in user, the name and emblem come from the local profile instead of the
		// member record.
		if(friend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
		{
			strName = CSingleton<CClient>.Instance.pUser.pUserInfo.strName;
			iEmblemIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem;
		}

		// An empty name or the literal text "null" falls back to "player" plus the user sequence,
		// so sequence 1234 shows "player1234".
		if(string.IsNullOrEmpty(strName) || strName == "null")
			uiClass.EditUILabelText(uiClass.SbString("name_guild_raid", GetIndex()), "player" + friend.lUserSeq);
		else
			uiClass.EditUILabelText(uiClass.SbString("name_guild_raid", GetIndex()), strName);

		CItemControl ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem emblem = ItemControl.GetEmblem(iEmblemIndex);

		uiClass.EditUISprite(uiClass.SbString("emblem_guild_raid", GetIndex()), emblem.strIcon);

		// Slots are keyed 0 to 4 in dicCharacter, but widget names use i+1, so key 0 drives the
		// widgets built from "slot", 1, "_guild_raid" and the row index.
		for(byte i = 0; i < 5; i++)
		{
			cPVPChar pvpChar = null;
			if(friend.pWar.dicCharacter.ContainsKey(i))
				pvpChar = friend.pWar.dicCharacter[i];

			// Here 99 marks an empty slot: it hides the slot image and skips the icon lookup.
			int charIndex = 99;
			int skinIndex = 0;

			if(pvpChar != null)
			{
				charIndex = friend.pWar.dicCharacter[i].iCharacterIndex;
				skinIndex = friend.pWar.dicCharacter[i].iSkinIndex;
			}

			CCharacter chacharacter = null;

			// For the logged-in user, the skin is taken from the owned character, and that
			// CCharacter is later handed to the slot button.
			if(friend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq && charIndex != 99)
			{
				chacharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(charIndex);

				if(chacharacter != null)
					skinIndex = chacharacter.iSkin;
			}

			uiClass.ActiveUI(uiClass.SbString("slot", i+1, "_guild_raid", GetIndex()), charIndex != 99);

			if(charIndex != 99)
			{
				stCharacterInfo charInfo = Chacontrol.GetCharacterInfo(charIndex);

				// Skin index 0 shows the base character icon, and any other value shows that
				// skin's icon.
				if(skinIndex != 0)
				{
					stSkin skinInfo = Chacontrol.GetSkinInfo(charIndex, skinIndex);
					uiClass.EditUISprite(uiClass.SbString("slot", i+1, "_guild_raid", GetIndex()), skinInfo.strIcon);
				}
				else
				{
					uiClass.EditUISprite(uiClass.SbString("slot", i+1, "_guild_raid", GetIndex()), charInfo.strIcon);
				}
			}

			// Both press and release are routed to handlers on the shared CUI.
			uiClass.EditButtonLinkScript(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), uiClass, UIButtonMessage.Trigger.OnPress);
			uiClass.EditButtonLinkFunction(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), "EH_btn_PressPvpRankDetail", UIButtonMessage.Trigger.OnPress);


			uiClass.EditButtonLinkScript(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), uiClass, UIButtonMessage.Trigger.OnRelease);
			uiClass.EditButtonLinkFunction(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), "EH_btn_ReleasePvpRankDetail", UIButtonMessage.Trigger.OnRelease);

			// At most one of data2 and data3 carries a value. It is the owned CCharacter for the
			// logged-in user's filled slots, and otherwise the PvP record, which is null for an
			// empty slot.
			if(chacharacter != null)
			{
				uiClass.SetUIData2(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), chacharacter, UIButtonMessage.Trigger.OnPress);
				uiClass.SetUIData2(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), chacharacter, UIButtonMessage.Trigger.OnRelease);
				// pvpinfo 정보는 null로.
				uiClass.SetUIData3(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), null, UIButtonMessage.Trigger.OnPress);
				uiClass.SetUIData3(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), null, UIButtonMessage.Trigger.OnRelease);
				
			}
			else
			{
				uiClass.SetUIData2(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), null, UIButtonMessage.Trigger.OnPress);
				uiClass.SetUIData2(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), null, UIButtonMessage.Trigger.OnRelease);
				uiClass.SetUIData3(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), pvpChar, UIButtonMessage.Trigger.OnPress);
				uiClass.SetUIData3(uiClass.SbString("Btt_slot", i+1, "_guild_raid", GetIndex()), pvpChar, UIButtonMessage.Trigger.OnRelease);
			}
		}

		// isSetting is false whenever the member UI singleton is not present.
		bool isSetting = (CSingletonMono<CChildGuildWarMemberUI>.Instance != null) && CSingletonMono<CChildGuildWarMemberUI>.Instance.GuildWarUserSeqExist(friend.lUserSeq);

		cGuild.cTeamGWar teamGWar = gWar.GetTeamGWar(guild.lGuildSeq, friend.lUserSeq);

		bool isJoin = teamGWar != null;

		// The join text appears only for a member who has a team entry in this war and is not
		// already set. The checkbox is shown exactly when that text is hidden.
		bool isShow = !isSetting && isJoin;

		uiClass.ActiveUI(uiClass.SbString("txt_guild_raid_join", GetIndex()), isShow);

		if(isShow)
		{
			// btTeamSlot indexes CDefine.strListAlphabetUpper to fill "[value]", so slot 0 takes
			// the list's first entry.
			uiClass.EditUILabelText(uiClass.SbString("txt_guild_raid_join", GetIndex()), langControl.GetText(32100725).Replace("[value]", CDefine.strListAlphabetUpper[teamGWar.btTeamSlot]));
		}

		// Highlights the row of the guild master.
		uiClass.ActiveUI(uiClass.SbString("select_guild_raid_back", GetIndex()), friend.eGuildGrade == cFriend.e_GuildGrade.master);
		
		uiClass.ActiveUI(uiClass.SbString("checkmark_set_guild_raid", GetIndex()), isSetting);
		uiClass.ActiveUI(uiClass.SbString("checkbox_guild_raid", GetIndex()), !isShow);
		uiClass.EditButtonLinkScript(uiClass.SbString("checkbox_guild_raid", GetIndex()), CSingletonMono<CChildGuildWarMemberUI>.Instance, UIButtonMessage.Trigger.OnClick );
		uiClass.EditButtonLinkFunction(uiClass.SbString("checkbox_guild_raid", GetIndex()), "EH_btn_CheckOtherTeam", UIButtonMessage.Trigger.OnClick );
		// The click handler receives the member through data and this row's index through data2.
		uiClass.SetUIData(uiClass.SbString("checkbox_guild_raid", GetIndex()), friend, UIButtonMessage.Trigger.OnClick );
		uiClass.SetUIData2(uiClass.SbString("checkbox_guild_raid", GetIndex()), GetIndex(), UIButtonMessage.Trigger.OnClick );
	}
}
