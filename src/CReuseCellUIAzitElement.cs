/*
 * Fills one reusable list cell with a passive skill of the azit character: icon, level, effect
 * text, upgrade cost and the upgrade button. UpdateData reads the skill definition from the cell
 * data, looks up the player's azit character and its learned copy of the skill to get the current
 * level, then builds the effect text from the base value plus the increase for that level. The
 * upgrade button is wired to CChildAzitUI with the skill index, the passive kind and the cell
 * index. It is enabled only when the character's grade, the hunter rank, the level cap and the
 * Return balance all allow it.
 */
using UnityEngine;


public class CReuseCellUIAzitElement : UIReuseScrollViewCell {
	public CReuseCellUIAzitElement()
	{
	}
	public override void UpdateData(IReuseCellData CellData)
	{
		// Cell data of any other type leaves the cell untouched.
		CReuseCellData data = CellData as CReuseCellData;
		if (data == null)
			return;

		m_CellData = data;

		stSkillPassive cInfo = (stSkillPassive)data.data;
		CUserInfo UserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CSkillControl cSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo stChaInfo = cCharacterControl.GetCharacterInfo(99);
		CCharacter cAzit = UserInfo.GetCharacter(stCharacterInfo.e_Character.azit);
		CUI cUI = cLang.pUI;

		cUI.EditUISprite(cUI.SbString("active_skill", GetIndex()), cInfo.strIcon);

		cUI.EditButtonLinkScript(cUI.SbString("Btt_upgrade_skill", GetIndex()), CSingletonMono<CChildAzitUI>.Instance, UIButtonMessage.Trigger.OnClick);
		cUI.EditButtonLinkFunction(cUI.SbString("Btt_upgrade_skill", GetIndex()), "EH_btn_skillinfo_upgrade_ok", UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData(cUI.SbString("Btt_upgrade_skill", GetIndex()), cInfo.iIndex, UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData2(cUI.SbString("Btt_upgrade_skill", GetIndex()), CCharacter.cSkillInfo.e_Active.passive, UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData3(cUI.SbString("Btt_upgrade_skill", GetIndex()), GetIndex(), UIButtonMessage.Trigger.OnClick);

		cUI.EditUILabelText(cUI.SbString("txt_skill_detail_type", GetIndex()), 20001557); // 패시브 스킬

		// Without an azit character or a learned copy of this skill, level and toggle both stay 0,
		// so the row shows Lv.0 and the cost is looked up for level 0.
		byte toggle = 0;
		int SkillPower = 0;
		if(cAzit != null)
		{
			CCharacter.cSkillInfo skillInfo = cAzit.GetSkill(CCharacter.cSkillInfo.e_Active.passive, cInfo.iIndex);
			if(skillInfo != null)
			{
				SkillPower = skillInfo.iSkillPower;
				toggle = (byte)(skillInfo.btSlot - 1);
			}
		}

		cUI.EditUILabelText(cUI.SbString("txt_skill_lv", GetIndex()), cUI.SbString("Lv.", cUI.InsertComma(SkillPower.ToString())));
		cUI.EditUILabelText(cUI.SbString("txt_skill_detail_name", GetIndex()), cInfo.iCodeName);
		if(SkillPower < cInfo.btMaxLevel)
		{
			string EffectComment = cLang.GetText(cInfo.iCodeComment);
			// With level L, value1 uses the increase for L-1 and value2 the increase for L. Both
			// values are rounded to 2 decimals by ToHalfAdjust before comma formatting.
			EffectComment = EffectComment.Replace("[value1]", cUI.InsertComma(CDefine.ToHalfAdjust(cInfo.fBaseValue + (cInfo.GetIncrease(stChaInfo.eCharacter, SkillPower - 1)), 2).ToString()));
			EffectComment = EffectComment.Replace("[value2]", cUI.InsertComma(CDefine.ToHalfAdjust(cInfo.fBaseValue + (cInfo.GetIncrease(stChaInfo.eCharacter, SkillPower)), 2).ToString())); // [value1] = UI 상 수치, [value2] = 업그레이드 시 수치
			cUI.EditUILabelText(cUI.SbString("txt_skill_detail_num", GetIndex()), EffectComment);
		}
		else
		{
			// At or above the max level there is no next value, so only value1 is filled and the
			// arrow part of the text is cut out.
			string EffectComment = cLang.GetText(cInfo.iCodeComment);
			EffectComment = EffectComment.Replace("[value1]", cUI.InsertComma(CDefine.ToHalfAdjust(cInfo.fBaseValue + (cInfo.GetIncrease(stChaInfo.eCharacter, SkillPower - 1)), 2).ToString()));
			if(EffectComment.Contains("-> +[value2]%")) // value2가 있으면
			{
				// Removes as many characters as "-> +[value2]%" has, starting at the first "->".
				// Up to three doubled spaces left behind are then collapsed one space at a time.
				EffectComment = EffectComment.Remove(EffectComment.IndexOf("->"), "-> +[value2]%".Length);
				if(EffectComment.Contains("  ")) // 더블 스페이스는 하나 제거
				{
					EffectComment = EffectComment.Remove(EffectComment.IndexOf("  "), " ".Length);
					if(EffectComment.Contains("  ")) // 쓰리 스페이스 죽이기(...?)
						EffectComment = EffectComment.Remove(EffectComment.IndexOf("  "), " ".Length);
					if(EffectComment.Contains("  ")) // 쓰리 스페이스 죽이기(...?)
						EffectComment = EffectComment.Remove(EffectComment.IndexOf("  "), " ".Length);
				}
			}
			// Any "->" still left is dropped together with everything after it.
			if(EffectComment.Contains("->"))
			{
				EffectComment = EffectComment.Substring(0, EffectComment.IndexOf("->"));
			}
			cUI.EditUILabelText(cUI.SbString("txt_skill_detail_num", GetIndex()), EffectComment);
		}

		long NeedToShowReturn = cSkillControl.GetSkillCost(cInfo.strLinkCost, SkillPower);
		// True only when an azit character exists, its grade times 4 is at least toggle (slot
		// minus 1), and the hunter rank is at least 3. For example, grade 2 allows a toggle of up
		// to 8.
		bool IsEnableCharacter = cAzit == null ? false : (cAzit.btGrade * 4) >= toggle
			? UserInfo.sHunterRank >= 3
			? true
			: false
			: false;
		// Upgrading also needs a level below the cap and a Return balance, compared as BigInteger,
		// that covers the cost for the current level.
		bool IsCanUpgrade = IsEnableCharacter && (SkillPower < cInfo.btMaxLevel && UserInfo.biReturn >= (ScottGarland.BigInteger)NeedToShowReturn);

		cUI.SetUIButtonEnabled(cUI.SbString("Btt_upgrade_skill", GetIndex()), IsCanUpgrade);

		cUI.EditUILabelText(cUI.SbString("label_upgrade_skill_num", GetIndex()), cUI.InsertAlphabet(NeedToShowReturn.ToString()));
		// The cost label turns red when the balance is short, otherwise it regains its original
		// colour.
		if(UserInfo.biReturn < (ScottGarland.BigInteger)NeedToShowReturn)
			cUI.SetColor(cUI.SbString("label_upgrade_skill_num", GetIndex()), Color.red);
		else
			cUI.RevertOriginalColor(cUI.SbString("label_upgrade_skill_num", GetIndex()));

		// A skill with btMaxLevel 0 is never treated as maxed, so it keeps the upgrade button set
		// visible and the max label hidden.
		bool IsMaxLevel = cInfo.btMaxLevel > 0
			? !(SkillPower < cInfo.btMaxLevel)
			? true
			: false
			: false;

		cUI.ActiveUI(cUI.SbString("set_btt_upgrade_skill", GetIndex()), !IsMaxLevel);
		cUI.ActiveUI(cUI.SbString("txt_upgrade_skill_max", GetIndex()), IsMaxLevel);

		// Both branches set the colour, so the cell never keeps grey from an earlier UpdateData
		// call. Locked skills grey out the icon, name and effect text.
		if(!IsEnableCharacter)
		{
			cUI.SetColor(cUI.SbString("active_skill", GetIndex()), Color.gray);
			cUI.SetColor(cUI.SbString("txt_skill_detail_name", GetIndex()), Color.gray);
			cUI.SetColor(cUI.SbString("txt_skill_detail_num", GetIndex()), Color.gray);
		}
		else
		{
			cUI.RevertOriginalColor(cUI.SbString("active_skill", GetIndex()));
			cUI.RevertOriginalColor(cUI.SbString("txt_skill_detail_name", GetIndex()));
			cUI.RevertOriginalColor(cUI.SbString("txt_skill_detail_num", GetIndex()));
		}
	}
}
