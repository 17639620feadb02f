/*
 * Fills one row of a guild raid ranking list from the cell data. That data holds the member
 * (cFriend), a BigInteger score in data2 and the zero-based list position in data3. UpdateData
 * writes the score, name, emblem, up to five character slot icons and the rank number. Each widget
 * name is a base name joined with GetIndex(). For the local user's own row, the name, emblem and
 * skins come from the local user info instead of the row data.
 */
using UnityEngine;

public class CReuseCellUIGuildNewRaidElement : UIReuseScrollViewCell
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
		// data2 and data3 are cast without checks, so the cell data must carry a BigInteger and a
		// boxed int alongside the cFriend.
		ScottGarland.BigInteger temp = (ScottGarland.BigInteger)cReuseCellData.data2;
		int index = (int)cReuseCellData.data3;
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUI = cLanguageControl.pUI;
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		// The score is divided by 100 with integer division before formatting, e.g. 123456 becomes
		// 1234. The mastery color is then picked from that formatted string, not from the raw
		// number.
		string strScore = pUI.InsertAlphabet((temp / new ScottGarland.BigInteger(100)).ToString(), 0, true);
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"point_guild_raid",
			GetIndex()
		}), strScore);
		pUI.SetColor(pUI.SbString(new object[]
		{
			"point_guild_raid",
			GetIndex()
		}), cAdvanceControl.GetMasteryColor(strScore), false);
		string strNick = cFriend.strNick;
		int emblemIndex = cFriend.iEmblem;
		// On the local user's own row, the current profile name and emblem replace whatever the
		// row data holds.
		if (cFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
		{
			strNick = CSingleton<CClient>.Instance.pUser.pUserInfo.strName;
			emblemIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem;
		}
		// Empty names and the literal text "null" both fall back to "player" plus the user
		// sequence, e.g. "player42".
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
		// Slots are keyed 0 to 4 in dicCharacter, while widget names use 1 to 5 (btSlot + 1).
		for (byte btSlot = 0; btSlot < 5; btSlot += 1)
		{
			cPVPChar cPVPChar = null;
			if (cFriend.pRaid.dicCharacter.ContainsKey(btSlot))
			{
				cPVPChar = cFriend.pRaid.dicCharacter[btSlot];
			}
			// 99 marks an empty slot. It stays when the slot key is absent, hides the slot widget
			// below and skips the icon lookup.
			int iCharacterIndex = 99;
			int iSkinIndex = 0;
			if (cPVPChar != null)
			{
				iCharacterIndex = cFriend.pRaid.dicCharacter[btSlot].iCharacterIndex;
				iSkinIndex = cFriend.pRaid.dicCharacter[btSlot].iSkinIndex;
			}
			CCharacter cCharacter = null;
			// For the local user, the skin comes from the owned character (GetCharacter with
			// second argument 0) instead of the raid data, but only when that character is found.
			if (cFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq && iCharacterIndex != 99)
			{
				cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex, 0);
				if (cCharacter != null)
				{
					iSkinIndex = cCharacter.iSkin;
				}
			}
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"slot",
				btSlot + 1,
				"_guild_raid",
				GetIndex()
			}), iCharacterIndex != 99, false);
			if (iCharacterIndex != 99)
			{
				stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(iCharacterIndex);
				// Skin 0 uses the base character icon; any other value uses that skin's icon.
				if (iSkinIndex != 0)
				{
					stSkin skinInfo = cCharacterControl.GetSkinInfo(iCharacterIndex, iSkinIndex);
					pUI.EditUISprite(pUI.SbString(new object[]
					{
						"slot",
						btSlot + 1,
						"_guild_raid",
						GetIndex()
					}), skinInfo.strIcon, null);
				}
				else
				{
					pUI.EditUISprite(pUI.SbString(new object[]
					{
						"slot",
						btSlot + 1,
						"_guild_raid",
						GetIndex()
					}), characterInfo.strIcon, null);
				}
			}
		}
		// data3 is zero-based, so position 0 shows rank "1".
		int iRank = index + 1;
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"guild_newraid_rank_num",
			GetIndex()
		}), iRank.ToString());
	}
}
