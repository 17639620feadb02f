using UnityEngine;

/// <summary>
/// Row of the new guild raid ranking: data is the member, data2 the score as a BigInteger, data3
/// the zero-based rank.
/// </summary>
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
		// The casts assume the list builder filled data, data2 and data3 with these types; any
		// other type throws here.
		cFriend cFriend = (cFriend)cReuseCellData.data;
		ScottGarland.BigInteger temp = (ScottGarland.BigInteger)cReuseCellData.data2;
		int index = (int)cReuseCellData.data3;
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUI = cLanguageControl.pUI;
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		// The score is divided by 100 with integer division before formatting, so a stored 12345
		// is shown from 123.
		string text = pUI.InsertAlphabet((temp / new ScottGarland.BigInteger(100)).ToString(), 0, true);
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"point_guild_raid",
			GetIndex()
		}), text);
		pUI.SetColor(pUI.SbString(new object[]
		{
			"point_guild_raid",
			GetIndex()
		}), cAdvanceControl.GetMasteryColor(text), false);
		string text2 = cFriend.strNick;
		int emblemIndex = cFriend.iEmblem;
		// For the local player the name and emblem come from the live user info, so a rename shows
		// without waiting for a refreshed ranking entry.
		if (cFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq)
		{
			text2 = CSingleton<CClient>.Instance.pUser.pUserInfo.strName;
			emblemIndex = CSingleton<CClient>.Instance.pUser.pUserInfo.iEmblem;
		}
		// A missing nick, or the literal text "null", falls back to "player" plus the user
		// sequence, e.g. "player1024".
		if (string.IsNullOrEmpty(text2) || text2 == "null")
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
			}), text2);
		}
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem emblem = cItemControl.GetEmblem(emblemIndex);
		pUI.EditUISprite(pUI.SbString(new object[]
		{
			"emblem_guild_raid",
			GetIndex()
		}), emblem.strIcon, null);
		// Five team slots keyed 0 to 4; a key absent from the dictionary leaves the slot empty.
		for (byte b = 0; b < 5; b += 1)
		{
			cPVPChar cPVPChar = null;
			if (cFriend.pRaid.dicCharacter.ContainsKey(b))
			{
				cPVPChar = cFriend.pRaid.dicCharacter[b];
			}
			// 99 is the "no character" marker; every later check on the slot compares against it.
			int num = 99;
			int num2 = 0;
			if (cPVPChar != null)
			{
				num = cFriend.pRaid.dicCharacter[b].iCharacterIndex;
				num2 = cFriend.pRaid.dicCharacter[b].iSkinIndex;
			}
			CCharacter cCharacter = null;
			// For the local player the skin comes from the owned character, overriding the skin
			// stored in the raid entry.
			if (cFriend.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq && num != 99)
			{
				cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(num, 0);
				if (cCharacter != null)
				{
					num2 = cCharacter.iSkin;
				}
			}
			pUI.ActiveUI(pUI.SbString(new object[]
			{
				"slot",
				(int)(b + 1),
				"_guild_raid",
				GetIndex()
			}), num != 99, false);
			if (num != 99)
			{
				stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(num);
				// Skin 0 means the default look, so the base character icon is used instead of a
				// skin icon.
				if (num2 != 0)
				{
					stSkin skinInfo = cCharacterControl.GetSkinInfo(num, num2);
					pUI.EditUISprite(pUI.SbString(new object[]
					{
						"slot",
						(int)(b + 1),
						"_guild_raid",
						GetIndex()
					}), skinInfo.strIcon, null);
				}
				else
				{
					pUI.EditUISprite(pUI.SbString(new object[]
					{
						"slot",
						(int)(b + 1),
						"_guild_raid",
						GetIndex()
					}), characterInfo.strIcon, null);
				}
			}
		}
		// Displayed rank is one-based: index 0 shows as "1".
		int num3 = index + 1;
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"guild_newraid_rank_num",
			GetIndex()
		}), num3.ToString());
	}
}
