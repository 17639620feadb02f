/// <summary>
/// Fills one entry of a guild recommendation list from the cGuild in the cell data: name, mark,
/// level, member count and a type label. A message button calls GuildManager's EH_btn_guild_info
/// with the guild's sequence. A cancel button, shown only when eRecommendType is join, calls
/// EH_btn_guild_join_cancel with the whole cGuild. A null guild returns before any widget is
/// written.
/// </summary>
public class CReuseCellUIGuildRecommendElement : UIReuseScrollViewCell
{
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cReuseCellData = CellData as CReuseCellData;
		if (cReuseCellData == null)
		{
			return;
		}
		this.m_CellData = cReuseCellData;
		cGuild cGuild = (cGuild)cReuseCellData.data;
		if (cGuild == null)
		{
			return;
		}
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUI = cLanguageControl.pUI;
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Empty names and the literal text "null" fall back to "guild" plus the guild sequence,
		// e.g. "guild15".
		if (string.IsNullOrEmpty(cGuild.strName) || cGuild.strName == "null")
		{
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"txt_guild_recommend_name",
				GetIndex()
			}), "guild" + cGuild.lGuildSeq);
		}
		else
		{
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"txt_guild_recommend_name",
				GetIndex()
			}), cGuild.strName);
		}
		// The mark sprite name is "guild_mark_" joined with strMarkFront.
		pUI.EditUISprite(pUI.SbString(new object[]
		{
			"guild_recommend_mark",
			GetIndex()
		}), pUI.SbString(new object[]
		{
			"guild_mark_",
			cGuild.strMarkFront
		}), null);
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_guild_recommend_level",
			GetIndex()
		}), pUI.SbString(new object[]
		{
			"Lv.",
			cGuild.iLevel
		}));
		// Shows current members over the maximum, e.g. 12 and 30 give "12/30".
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"txt_guild_recommend_num",
			GetIndex()
		}), pUI.SbString(new object[]
		{
			cGuild.GetCount(),
			"/",
			cGuild.btMaxCount
		}));
		// The join recommend type takes precedence over btType. Otherwise btType 0 picks one text
		// code and any other value picks a different one.
		if (cGuild.eRecommendType == cGuild.e_RecommendType.join)
		{
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"txt_guild_recommend_type",
				GetIndex()
			}), 32100260);
		}
		else if (cGuild.btType == 0)
		{
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"txt_guild_recommend_type",
				GetIndex()
			}), 32100252);
		}
		else
		{
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"txt_guild_recommend_type",
				GetIndex()
			}), 32100253);
		}
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"Btt_guild_recommend_message",
			GetIndex()
		}), CSingletonMono<GuildManager>.newInstance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"Btt_guild_recommend_message",
			GetIndex()
		}), "EH_btn_guild_info", UIButtonMessage.Trigger.OnClick);
		// Only the guild sequence is passed here, while the cancel button below gets the whole
		// cGuild object.
		pUI.SetUIData(pUI.SbString(new object[]
		{
			"Btt_guild_recommend_message",
			GetIndex()
		}), cGuild.lGuildSeq, UIButtonMessage.Trigger.OnClick);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"Btt_guild_recommend_cancel",
			GetIndex()
		}), cGuild.eRecommendType == cGuild.e_RecommendType.join, false);
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"Btt_guild_recommend_cancel",
			GetIndex()
		}), CSingletonMono<GuildManager>.newInstance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"Btt_guild_recommend_cancel",
			GetIndex()
		}), "EH_btn_guild_join_cancel", UIButtonMessage.Trigger.OnClick);
		pUI.SetUIData(pUI.SbString(new object[]
		{
			"Btt_guild_recommend_cancel",
			GetIndex()
		}), cGuild, UIButtonMessage.Trigger.OnClick);
	}
}
