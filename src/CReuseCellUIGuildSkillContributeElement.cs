/*
 * Fills one row of the guild skill contribution ranking from the cContributeRank in the cell data.
 * It shows the rank with a suffix text chosen by rank, the nickname, experience, contribution
 * count, date and emblem. Numbers pass through InsertComma before display. A null rank entry
 * returns before any widget is written.
 */
using System;

public class CReuseCellUIGuildSkillContributeElement : UIReuseScrollViewCell
{
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cReuseCellData = CellData as CReuseCellData;
		if (cReuseCellData == null)
		{
			return;
		}
		this.m_CellData = cReuseCellData;
		CChildGuildSkillContributeUI.cContributeRank cContributeRank = (CChildGuildSkillContributeUI.cContributeRank)cReuseCellData.data;
		if (cContributeRank == null)
		{
			return;
		}
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUI = cLanguageControl.pUI;
		int iSuffixCode = 10011088;
		// Ranks 1, 2 and 3 each get their own suffix text. Every other rank, including 0 and
		// negatives, shares one, so ranks 4 and 25 show the same suffix.
		switch (cContributeRank.iRank)
		{
		case 1:
			iSuffixCode = 10011088;
			break;
		case 2:
			iSuffixCode = 10011089;
			break;
		case 3:
			iSuffixCode = 10011090;
			break;
		default:
			iSuffixCode = 10011091;
			break;
		}
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_guild_skill_contribute_rank",
			GetIndex()
		}), pUI.SbString(new object[]
		{
			pUI.InsertComma(cContributeRank.iRank.ToString()),
			cLanguageControl.GetText(iSuffixCode)
		}));
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_guild_skill_contribute_name",
			GetIndex()
		}), cContributeRank.strNick);
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_guild_skill_contribute_no",
			GetIndex()
		}), pUI.InsertComma(cContributeRank.iExperience.ToString()));
		// The "[value]" placeholder in the text is replaced by the GetCount() result after
		// InsertComma.
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_guild_skill_contribute_count",
			GetIndex()
		}), cLanguageControl.GetText(30080004).Replace("[value]", pUI.InsertComma(cContributeRank.GetCount().ToString())));
		// dtDate is converted from server time to client time before display. DateTime.ToString
		// then uses the current culture's default format.
		DateTime dateTime = CSingletonMono<CWebManager>.newInstance.ServerToClientTime(cContributeRank.dtDate, false);
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_guild_skill_contribute_date",
			GetIndex()
		}), dateTime.ToString());
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		cEmblem emblem = cItemControl.GetEmblem(cContributeRank.iEmblem);
		pUI.EditUISprite(pUI.SbString(new object[]
		{
			"image_guild_skill_contribute_emblem",
			GetIndex()
		}), emblem.strIcon, null);
	}
}
