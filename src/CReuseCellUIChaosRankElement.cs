/*
 * Fills one row of a PvP ranking list from a cPvpRank: points, nickname, rank with a suffix text,
 * country flag, emblem, class badge and up to ten character slots. Each slot button is wired so
 * that press and release call the shared CUI's rank-detail handlers with that slot's character
 * entry.
 */
using UnityEngine;


public class CReuseCellUIChaosRankElement : UIReuseScrollViewCell {
	public CReuseCellUIChaosRankElement()
	{
	}
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData data = CellData as CReuseCellData;
		if (data == null)
			return;

		m_CellData = data;

		cPvpRank cInfo = (cPvpRank)data.data;
		CCharacterControl cChaControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI cUI = cLang.pUI;
		cUI.EditUILabelText(cUI.SbString("point_chaos_ranker", GetIndex()), cUI.InsertComma(cInfo.iPoint.ToString()));
		cUI.EditUILabelText(cUI.SbString("name_chaos_ranker", GetIndex()), cInfo.strNick);

		// Ranks 1, 2 and 3 each get their own suffix text. Every other rank value uses the fourth
		// text.
		int iRankLangCode = 10011088;
		switch(cInfo.iRank)
		{
		case 1 :
			iRankLangCode = 10011088;
			break;
		case 2 :
			iRankLangCode = 10011089;
			break;
		case 3 :
			iRankLangCode = 10011090;
			break;
		default :
			iRankLangCode = 10011091;
			break;
		}

		cUI.EditUILabelText(cUI.SbString("rank_chaos_ranker", GetIndex()), cUI.SbString(cUI.InsertComma (cInfo.iRank.ToString()), cLang.GetText(iRankLangCode)));
		// A country for which CheckFlag fails falls back to the flag_00 sprite.
		if (cLang.CheckFlag(cInfo.strCountry) == true)
			cUI.EditUISprite(cUI.SbString("image_chaos_nation", GetIndex()), cUI.SbString("flag_", cInfo.strCountry));
		else
			cUI.EditUISprite(cUI.SbString("image_chaos_nation", GetIndex()), cUI.SbString("flag_00"));

		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem cEmblem = cItemControl.GetEmblem(cInfo.iEmblem);
		cUI.EditUISprite(cUI.SbString("image_chaos_emblem", GetIndex()), cEmblem.strIcon);
		// When the user's bNewArena flag is set, the badge comes from the arena rank; otherwise it
		// comes from the team grade image.
		cUI.EditUISprite(cUI.SbString("image_chaos_class", GetIndex()), CSingleton<CClient>.Instance.pUser.pUserInfo.bNewArena ? CDefine.GetArenaRank((byte)cInfo.eArenaRank) : cInfo.GetTeamGradeImage());

		// Slots are keyed 0 to 9 in dicCharacter but named 1 to 10 in the UI, so key 0 fills
		// slot1.
		for(byte i = 0; i < 10; i++)
		{
			cPvpRank.cPvpChar mObject = null;
			if(cInfo.dicCharacter.ContainsKey(i))
				mObject = cInfo.dicCharacter[i];

			// 99 stands for an empty slot. A missing key keeps it, and that slot image is hidden.
			int characterCode = 99;
			int skinCode = 0;
			if(mObject != null)
			{
				characterCode = cInfo.dicCharacter[i].iCharacter;
				skinCode = cInfo.dicCharacter[i].iSkin;
			}

			cUI.ActiveUI(cUI.SbString("slot", i + 1, "_chaos_ranker", GetIndex()), characterCode != 99);
			if(characterCode != 99)
			{
				stCharacterInfo stChaInfo = cChaControl.GetCharacterInfo(characterCode);
				// A non-zero skin code shows the skin icon instead of the base character icon.
				if(skinCode != 0)
				{
					stSkin stSkinInfo = cChaControl.GetSkinInfo(characterCode, skinCode);
					cUI.EditUISprite(cUI.SbString("slot", i + 1, "_chaos_ranker", GetIndex()), stSkinInfo.strIcon);
				}
				else
					cUI.EditUISprite(cUI.SbString("slot", i + 1, "_chaos_ranker", GetIndex()), stChaInfo.strIcon);
			}

			// Buttons are wired even for empty slots, in which case the data handed to the
			// handlers is null.
			cUI.EditButtonLinkScript(cUI.SbString("Btt_slot", i + 1, "_chaos_ranker", GetIndex()), cUI, UIButtonMessage.Trigger.OnPress);
			cUI.EditButtonLinkFunction(cUI.SbString("Btt_slot", i + 1, "_chaos_ranker", GetIndex()), "EH_btn_PressPvpRankDetail", UIButtonMessage.Trigger.OnPress);
			cUI.SetUIData(cUI.SbString("Btt_slot", i + 1, "_chaos_ranker", GetIndex()), mObject, UIButtonMessage.Trigger.OnPress);
			cUI.EditButtonLinkScript(cUI.SbString("Btt_slot", i + 1, "_chaos_ranker", GetIndex()), cUI, UIButtonMessage.Trigger.OnRelease);
			cUI.EditButtonLinkFunction(cUI.SbString("Btt_slot", i + 1, "_chaos_ranker", GetIndex()), "EH_btn_ReleasePvpRankDetail", UIButtonMessage.Trigger.OnRelease);
			cUI.SetUIData(cUI.SbString("Btt_slot", i + 1, "_chaos_ranker", GetIndex()), mObject, UIButtonMessage.Trigger.OnRelease);
		}
	}
}
