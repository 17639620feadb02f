/*
 * Drives the mastery panel and the mago-reset popups of the character screen. m_iCharacter selects
 * the character, m_CUI holds every widget, and the user info singleton holds balances and owned
 * characters. disp_mastery looks up the character's current mastery row and the row at the next
 * index, fills the now and next columns, and enables the upgrade button with the same condition
 * EH_btn_mastery checks again before it changes the character locally. The mastery help popup
 * fills a reusable grid in a coroutine with per-row and running cost totals. The mago reset sends
 * a form to the account server, and only a result code of 1 in the reply removes the item, logs
 * the reset, resets mago and credits it back to biReturn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using ScottGarland;

public partial class CChildCharacterUI : CChildUI
{
	/// <summary>
	/// 캐릭터 마스터리 정보 UI 표시
	/// </summary>
	void disp_mastery()
	{
		// bInfinity is only compared with bNowSkillInfinity in bCheck. Because it is true, a
		// character at rank 5 can upgrade only when IsNowSkillMax reports true.
		bool bInfinity = true;
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(m_iCharacter);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter pCharacter = pUserInfo.GetCharacter(m_iCharacter);

		// These defaults apply when the user does not own the character, so GetCharacter returned
		// null: grade 1, mastery 1, rank 0 preview that row. A null character also keeps bCheck
		// false, so the upgrade button stays disabled.
		byte btNowGrade = 1;
		byte btNowMastery = 1;
		byte btNowMasteryRank = 0;
		bool bNowSkillInfinity = true;
		if (pCharacter != null)
		{
			btNowGrade = pCharacter.btGrade;
			btNowMastery = pCharacter.btMastery;
			btNowMasteryRank = pCharacter.btMasterRank;
			// Only at rank 5 must the current skills be at their maximum before an upgrade. Below
			// rank 5, bNowSkillInfinity stays true and never blocks.
			if (btNowMasteryRank == 5)
			{
				bNowSkillInfinity = pCharacter.IsNowSkillMax();
			}
		}
		// The help line is visible only at rank 5. Its text is filled below only when a next row
		// exists, so at the top row it keeps whatever text it already had.
		m_CUI.ActiveUI("txt_mastery_next_help", btNowMasteryRank == 5);
		// An iIndex of 0 on the returned row means no matching mastery and rank was found. The
		// panel is then left unchanged.
		stMastery sMasteryNow = pSkillControl.GetMasteryInfo(btNowMastery, btNowMasteryRank);
		if (sMasteryNow.iIndex == 0)
		{
			return;
		}
		// The next row is found by sequential index, not by mastery and rank. A result with iIndex
		// 0 marks the end of the table and drives every max-state branch below.
		stMastery sMasteryNext = pSkillControl.GetMasteryInfo(sMasteryNow.iIndex + 1);
		if (btNowMasteryRank == 5 && sMasteryNext.iIndex != 0)
		{
			// The "[value]" placeholder in the localized help text is replaced with the localized
			// name of the next row's mastery code.
			string text = pLanguageControl.GetText(32100198);
			if (text.Contains("[value]"))
			{
				text = text.Replace("[value]", pLanguageControl.GetText(sMasteryNext.iCodeMastery));
			}
			m_CUI.EditUILabelText("txt_mastery_next_help", text);
		}
		// An owned character shows its current skin icon. Otherwise the base character info icon
		// is used.
		if (pCharacter != null)
		{
			m_CUI.EditUISprite("sprite_mastery_char_slot02", pCharacter.sSkin.strIcon);
		}
		else
		{
			m_CUI.EditUISprite("sprite_mastery_char_slot02", sCharacterInfo.strIcon);
		}
		// Mastery labels, the slot sprite and the rank badge all take the color GetMasteryColor
		// gives for the current row's mastery. The rank appears as "+N", and the badge is hidden
		// at rank 0.
		m_CUI.EditUILabelText("txt_mastery_level_now_1", sMasteryNow.iCodeMastery);
		m_CUI.SetColor("txt_mastery_level_now_1", pAdvanceControl.GetMasteryColor(sMasteryNow.btMastery));
		m_CUI.SetColor("txt_mastery_stats_now_1", pAdvanceControl.GetMasteryColor(sMasteryNow.btMastery));
		m_CUI.EditUILabelText("txt_mastery_stats_now_1", m_CUI.SbString("+", sMasteryNow.btMasterRank));
		m_CUI.SetColor("sprite_char_slot_mastery", pAdvanceControl.GetMasteryColor(sMasteryNow.btMastery));
		m_CUI.ActiveUI("txt_slot_mastery_num", sMasteryNow.btMasterRank > 0);
		m_CUI.SetColor("txt_slot_mastery_num", pAdvanceControl.GetMasteryColor(sMasteryNow.btMastery));
		m_CUI.EditUILabelText("txt_slot_mastery_num", m_CUI.SbString("+", sMasteryNow.btMasterRank));

		// Upgrade gate. The character must be owned, a next row must exist, biReturn must cover
		// lPrice, grade must reach btLimitGrade, and the rank-5 skill rule must hold. For example,
		// with a balance of 500 and an lPrice of 800 the button is disabled.
		bool bCheck = pCharacter != null && sMasteryNext.iIndex != 0 && pUserInfo.biReturn >= sMasteryNext.lPrice && btNowGrade >= sMasteryNext.btLimitGrade && bNowSkillInfinity == bInfinity;
		m_CUI.EditButtonLinkScript("Btt_upgrade_mastery", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_upgrade_mastery", "EH_btn_mastery", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIButtonEnabled("Btt_upgrade_mastery", bCheck);

		// Seven detail rows are filled. Row label i (1 to 7) shows GetSkillMax(i - 1), so the
		// slots are zero-based.
		for (byte i = 1; i <= 7; ++i)
		{
			m_CUI.EditUILabelText(m_CUI.SbString("txt_mastery_detail_stats_", i), pLanguageControl.GetText(31900024).Replace("[value]", i.ToString()));
			m_CUI.EditUILabelText(m_CUI.SbString("txt_mastery_detail_now_", i), sMasteryNow.GetSkillMax((byte)((i - 1))).ToString());
		}

		// With no next row, the max label replaces the next sets, and the next detail column
		// repeats the current values in white.
		m_CUI.ActiveUI("txt_upgrade_mastery_max", sMasteryNext.iIndex == 0);
		m_CUI.ActiveUI("mastery_next_set", sMasteryNext.iIndex != 0);
		m_CUI.ActiveUI("mastery_detail_next_set", sMasteryNext.iIndex != 0);
		m_CUI.ActiveUI("label_upgrade_mastery", sMasteryNext.iIndex != 0);

		if (sMasteryNext.iIndex == 0)
		{
			for (byte i = 1; i <= 7; ++i)
			{
				m_CUI.SetColor(m_CUI.SbString("txt_mastery_detail_next_", i), Color.white);
				m_CUI.EditUILabelText(m_CUI.SbString("txt_mastery_detail_next_", i), sMasteryNow.GetSkillMax((byte)((i - 1))).ToString());
			}
		}
		else
		{
			m_CUI.EditUILabelText("txt_mastery_level_next_1", sMasteryNext.iCodeMastery);
			m_CUI.EditUILabelText("txt_mastery_stats_next_1", m_CUI.SbString("+", sMasteryNext.btMasterRank));
			m_CUI.SetColor("txt_mastery_level_next_1", pAdvanceControl.GetMasteryColor(sMasteryNext.btMastery));
			m_CUI.SetColor("txt_mastery_stats_next_1", pAdvanceControl.GetMasteryColor(sMasteryNext.btMastery));

			for (byte i = 1; i <= 7; ++i)
			{
				// Only the detail row whose number equals the next row's btLimitGrade is tinted.
				// For mastery 1 it takes GetMasteryColor(7) instead of mastery 1's own color;
				// every other row is white.
				if (i == sMasteryNext.btLimitGrade)
				{
					if (sMasteryNext.btMastery == 1)
					{
						m_CUI.SetColor(m_CUI.SbString("txt_mastery_detail_next_", i), pAdvanceControl.GetMasteryColor((byte)7));
					}
					else
					{
						m_CUI.SetColor(m_CUI.SbString("txt_mastery_detail_next_", i), pAdvanceControl.GetMasteryColor(sMasteryNext.btMastery));
					}
				}
				else
				{
					m_CUI.SetColor(m_CUI.SbString("txt_mastery_detail_next_", i), Color.white);
				}
				m_CUI.EditUILabelText(m_CUI.SbString("txt_mastery_detail_next_", i), sMasteryNext.GetSkillMax((byte)((i - 1))).ToString());
			}
		}

		// The cost turns red when biReturn is below the next price. Otherwise the label goes back
		// to its original color, so an earlier red state does not linger.
		m_CUI.EditUILabelText("popup_txt_cost_num", m_CUI.InsertAlphabet(sMasteryNext.lPrice.ToString()));
		if (pUserInfo.biReturn < sMasteryNext.lPrice)
		{
			m_CUI.SetColor("popup_txt_cost_num", Color.red);
		}
		else
		{
			m_CUI.RevertOriginalColor("popup_txt_cost_num");
		}

		// The help button opens EH_btn_mastery_help, which builds the full cost table popup.
		m_CUI.EditButtonLinkScript("Btt_mastery_help", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_mastery_help", "EH_btn_mastery_help", UIButtonMessage.Trigger.OnClick);
	}

	/// <summary>
	/// 캐릭터 마스터리 Upgrade
	/// </summary>
	/// <param name="data">Data.</param>
	void EH_btn_mastery(object data)
	{
		// The same state is derived as in disp_mastery so the click is judged against current data
		// rather than the button state set at display time.
		bool bInfinity = true;
		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(m_iCharacter);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter pCharacter = pUserInfo.GetCharacter(m_iCharacter);

		byte btNowGrade = 1;
		byte btNowMastery = 1;
		byte btNowMasteryRank = 0;
		bool bNowSkillInfinity = true;
		if (pCharacter != null)
		{
			btNowGrade = pCharacter.btGrade;
			btNowMastery = pCharacter.btMastery;
			btNowMasteryRank = pCharacter.btMasterRank;
			if (btNowMasteryRank == 5)
			{
				bNowSkillInfinity = pCharacter.IsNowSkillMax();
			}
		}

		stMastery sMasteryNow = pSkillControl.GetMasteryInfo(btNowMastery, btNowMasteryRank);
		if (sMasteryNow.iIndex == 0)
		{
			return;
		}
		stMastery sMasteryNext = pSkillControl.GetMasteryInfo(sMasteryNow.iIndex + 1);

		// This is the same gate expression as in disp_mastery. Failing any part of it makes the
		// click do nothing.
		bool bCheck = pCharacter != null && sMasteryNext.iIndex != 0 && pUserInfo.biReturn >= sMasteryNext.lPrice && btNowGrade >= sMasteryNext.btLimitGrade && bNowSkillInfinity == bInfinity;
		if (bCheck == false)
		{
			return;
		}

		// The grade, mastery and rank before the upgrade are kept in the m_btPrev fields before
		// the character is changed.
		m_btPrevGrade = pCharacter.btGrade;
		m_btPrevMastery = pCharacter.btMastery;
		m_btPrevMasterRank = pCharacter.btMasterRank;

		// The upgrade is applied on the client: the price is deducted from biReturn, and the next
		// row's mastery and rank are copied onto the character. Character stats are reset, and the
		// training info of a matching training hunter is cleared.
		pUserInfo.AddReturn(-sMasteryNext.lPrice);
		pCharacter.btMastery = sMasteryNext.btMastery;
		pCharacter.btMasterRank = sMasteryNext.btMasterRank;
		pCharacter.ResetStatsPoint(false, true, true);
		cTrainingHunter pTrainingHunter = pUserInfo.GetTrainingHunterCharacter(pCharacter.iCharacterIndex);
		if (null != pTrainingHunter) pTrainingHunter.pTrainingInfo = null;

		// A short impact animation plays on each widget whose value changes with the upgrade.
		m_CUI.AddImpactUI("sprite_mastery_char_slot02", 0, 0.5f, true, false, false);
		m_CUI.AddImpactUI("sprite_char_slot_mastery", 0, 0.5f, true, false, false);
		m_CUI.AddImpactUI("txt_slot_mastery_num", 0, 0.5f, true, false, false);
		m_CUI.AddImpactUI("txt_mastery_level_now_1", 0, 0.5f, true, false, false);
		m_CUI.AddImpactUI("txt_mastery_stats_now_1", 0, 0.5f, true, false, false);
		m_CUI.AddImpactUI("txt_mastery_level_next_1", 0, 0.5f, true, false, false);
		m_CUI.AddImpactUI("txt_mastery_stats_next_1", 0, 0.5f, true, false, false);

		// This runs only when the mastery value itself rises, for example from 2 to 3, not when
		// the new row only changes the rank. It plays the mastery effect, rechecks mastery emblems
		// and resets the user's stat points.
		if (sMasteryNow.btMastery < sMasteryNext.btMastery)
		{
			EH_btn_marstery_effect();
			CItemControl itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			itemControl.CheckEmblemList(cEmblem.e_Type.mastery, cEmblem.e_SubType.none);
			pUserInfo.ResetStatsPoint(true, true);
		}

		// Sounds play, SetMainUI refreshes the main UI, and swap_character redraws the weapon
		// part. A growup event and a tracking event with the new row index are then recorded.
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");
		pSoundControl.Play("fx_ui_button3");
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
		swap_character(CItem.e_ItemPart.weapon);
		pUserInfo.setGrowupEventResult("huntermastery", 1);
		CSingleton<CClient>.Instance.TrackEvent("Level", "Mastery", sMasteryNext.iIndex.ToString());
	}

	/// <summary>
	/// The popup is created once. Instantiate adds "(Clone)" to the name, and the lookup uses that
	/// name plus strIndex, so a second click reuses the existing panel. The grid is filled by a
	/// coroutine after a zero-second wait, on a later frame than the popup creation.
	/// </summary>
	void EH_btn_mastery_help(object data)
	{
		string strIndex = "_mastery_help";

		if (m_CUI.GetUI(m_CUI.SbString("popup_mastery_help_panel(Clone)", strIndex)) == null)
		{
			GameObject source = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mastery_help_panel"));

			m_CUI.AddDynamicUI(source.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(source.name);
		}

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		StartCoroutine(InitScrollMasteryHelp(0.0f));
	}

	IEnumerator InitScrollMasteryHelp(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_mastery_help";

		string strUIGrid = m_CUI.SbString("select_mastery_help_grid", strIndex);
		// If the grid widget cannot be found, for example because the popup was closed, the
		// coroutine stops without doing anything.
		if (m_CUI.GetUI(strUIGrid) == null)
		{
			yield break;
		}

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(m_iCharacter);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter pCharacter = pUserInfo.GetCharacter(m_iCharacter);

		byte btNowMastery = 1;
		byte btNowMasteryRank = 0;
		if (pCharacter != null)
		{
			btNowMastery = pCharacter.btMastery;
			btNowMasteryRank = pCharacter.btMasterRank;
		}

		// A character with no matching current mastery row gets no table.
		stMastery sMasteryNow = pSkillControl.GetMasteryInfo(btNowMastery, btNowMasteryRank);
		if (sMasteryNow.iIndex == 0)
		{
			yield break;
		}

		// The physical cell count is read before the grid data is cleared. It limits which rows
		// below get a dynamic UI attached.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid);

		// Data row 0 is a title entry, so mastery rows start at cell index 1.
		stMasteryHelp sMasteryHelp = new stMasteryHelp();
		sMasteryHelp.bTitle = true;
		m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(0, sMasteryHelp));

		if (0 < iCellCount && m_CUI.GetUI(m_CUI.SbString("guild_skill_reserve_element(Clone)", 0)) == null)
		{
			UIReuseScrollViewCell cell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, 0);
			m_CUI.AddDynamicUI(cell, strUIGrid, 0.ToString());
			cell.SetIndex(0.ToString());
		}

		// Row index 0 serves as the previous row for the first entry. Its iIndex decides whether
		// default start levels are used.
		stMastery sMasteryPrev = pSkillControl.GetMasteryInfo(0);
		BigInteger biPrice = 0;
		BigInteger biTotal = 0;
		int iCellIndex = 1;

		int iSelect = 0;
		// Rows follow the key order of dicMastery. Each row adds the cost of raising every
		// character skill from the previous row's max to this row's max.
		foreach (int key in pSkillControl.dicMastery.Keys)
		{
			stMastery sMastery = pSkillControl.dicMastery[key];

			for (int i = 0; i < sCharacterInfo.lstSkill.Count; ++i)
			{
				string strSkillIndex = sCharacterInfo.lstSkill[i];
				string strLinkCost = string.Empty;
				// Skill ids starting with 'a' are looked up with GetSkillInfo after the first
				// character is dropped. All other ids are parsed whole and looked up with
				// GetSkillPassive. Both give the strLinkCost table name.
				if (strSkillIndex[0] == 'a')
				{
					stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(int.Parse(strSkillIndex.Substring(1, strSkillIndex.Length - 1)));
					strLinkCost = sSkillInfo.strLinkCost;
				}
				else
				{
					stSkillPassive sSkillPassive = pSkillControl.GetSkillPassive(int.Parse(strSkillIndex));
					strLinkCost = sSkillPassive.strLinkCost;
				}

				// Without a previous row, the first two skills start at level 1 and the others at
				// 0.
				int iStart = 0;
				if (i <= 1)
				{
					iStart = 1;
				}
				//sMasteryPrev.iIndex 0인 경우는 마스터리 캐릭터가 디폴트 인 경우로서 스킬에 대하여 0을 디폴트 점수로 사용함
				if (sMasteryPrev.iIndex > 0)
				{
					// i / 4 maps skills to max slots: skills 0 to 3 use slot 0, skills 4 to 7 use
					// slot 1.
					iStart = sMasteryPrev.GetSkillMax((byte)((i / 4)));
				}

				// Levels from the start level up to, but not including, the new max are summed.
				// For example, a previous max of 10 and a new max of 13 add the costs of levels
				// 10, 11 and 12.
				for (int j = sMastery.GetSkillMax((byte)((i / 4))), k = iStart; k < j; ++k)
				{
					biPrice += pSkillControl.GetSkillCost(strLinkCost, k);
					biTotal += pSkillControl.GetSkillCost(strLinkCost, k);
				}
			}
			// biPrice is this row's own cost and is reset after each row. biTotal keeps
			// accumulating, so each row also shows the running total up to itself.
			biPrice += sMastery.lPrice;
			biTotal += sMastery.lPrice;

			sMasteryHelp = new stMasteryHelp();
			sMasteryHelp.iIndex = sMastery.iIndex;
			// The row matching the current mastery is flagged, and its cell index is kept to
			// scroll it into view.
			sMasteryHelp.bSelect = sMasteryNow.iIndex == sMastery.iIndex;
			sMasteryHelp.biPrice = biPrice;
			sMasteryHelp.biTotal = biTotal;
			if (sMasteryHelp.bSelect == true)
			{
				iSelect = iCellIndex;
			}
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(iCellIndex, sMasteryHelp));

			// Only rows inside the physical cell count get a dynamic UI attached, and only if one
			// is not already present. The reusable grid supplies the rest.
			if (iCellIndex < iCellCount && m_CUI.GetUI(m_CUI.SbString("mastery_help_element(Clone)", iCellIndex)) == null)
			{
				UIReuseScrollViewCell cell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, iCellIndex);
				m_CUI.AddDynamicUI(cell, strUIGrid, iCellIndex.ToString());
				cell.SetIndex(iCellIndex.ToString());
			}

			sMasteryPrev = sMastery;
			biPrice = 0;
			++iCellIndex;
		}

		// The scroll offset centers the selected row about four cells down, using y = h * (iSelect
		// - 4) + h / 2, clamped to the range 0 to h * (count - 3). For example, with h = 100 and
		// iSelect = 10 this gives 650, and with iSelect = 2 it gives -150, clamped to 0.
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_mastery_help_Panel", strIndex));
		float fHeight = m_CUI.UIReuseGridGetCellHeight(strUIGrid);
		v3LastPos.y = fHeight * (iSelect - 4) + fHeight * 0.5f;
		if (v3LastPos.y < 0)
		{
			v3LastPos.y = 0;
		}
		else if (v3LastPos.y > fHeight * (pSkillControl.dicMastery.Count - 3))
		{
			v3LastPos.y = fHeight * (pSkillControl.dicMastery.Count - 3);
		}
		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("select_mastery_help_Panel", strIndex), v3LastPos);

		// All cells are refreshed once at the end, so they show the newly added data.
		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);
	}

	/// <summary>
	/// Opens, or reuses, the mago reset popup for an owned character; unowned characters get
	/// nothing. It shows the owned item count, the character's total mago and the reset cost, and
	/// wires Btt_ok to EH_btn_mago_reset_ok.
	/// </summary>
	public void EH_btn_mago_reset(object data)
	{
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(m_iCharacter);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter pCharacter = pUserInfo.GetCharacter(m_iCharacter);
		if (pCharacter == null)
		{
			return;
		}

		string strIndex = "_mago_reset";

		if (m_CUI.GetUI(m_CUI.SbString("popup_mago_reset_panel(Clone)", strIndex)) == null)
		{
			GameObject source = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mago_reset_panel"));

			m_CUI.AddDynamicUI(source.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(source.name);
		}

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_oblivion_marble_add", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_oblivion_marble_add", strIndex), "EH_btn_GoShopOblivion", UIButtonMessage.Trigger.OnClick);

		int iOblivion = pUserInfo.GetItemCount(899995);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_oblivion_marble_count", strIndex), m_CUI.InsertComma(iOblivion.ToString()));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strIndex), m_CUI.SbString("x", m_CUI.InsertAlphabet(pCharacter.GetAllMago().ToString(), 0, false)));

		// The time button is hidden here, and UpdatePlayTime(true) refreshes the timer display.
		m_CUI.ActiveUI(m_CUI.SbString("Btt_time", strIndex), false);
		UpdatePlayTime(true);

		// The grade is clamped to 1 to 7 before it is used as the cost level. For example, grade 9
		// looks up level 7 in the "r1" cost table, and grade 0 looks up level 1.
		byte btGrade = pCharacter.btGrade;
		if (btGrade < 1) btGrade = 1;
		else if (btGrade >= 7) btGrade = 7;

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		int iOblivionCost = (int)pSkillControl.GetSkillCost("r1", btGrade);
		m_CUI.EditUILabelText(m_CUI.SbString("txt_ok_count", strIndex), m_CUI.InsertComma(iOblivionCost.ToString()));
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_ok", strIndex), "EH_btn_mago_reset_ok", UIButtonMessage.Trigger.OnClick);

		// The cost turns red when the owned count is below the cost. EH_btn_mago_reset_ok checks
		// the same condition again before sending.
		if (iOblivion < iOblivionCost)
		{
			m_CUI.SetColor(m_CUI.SbString("txt_ok_count", strIndex), Color.red);
		}
	}

	/// <summary>
	/// Asks the account server for a new reset time. The empty popup shown while waiting is closed
	/// first thing in ResponseMagoResetTimeOK.
	/// </summary>
	void EH_btn_mago_reset_time(object data)
	{
		WWWForm cForm = new WWWForm();
		cForm.AddField("cmd", "usermagoresettime");
		cForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());

		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, cForm.data, ResponseMagoResetTimeOK, false, 80054));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	/// <summary>
	/// The reply is a nested JSON array. Each inner entry overwrites iResult and dtTime, so the
	/// last entry wins. An empty reply leaves iResult at 0 and falls into the error branch.
	/// </summary>
	void ResponseMagoResetTimeOK(string data)
	{
		m_CUI.EH_btn_popup_empty();

		int iResult = 0;
		DateTime dtTime = default(DateTime);

		JSONNode cResult = JSON.Parse(data);
		for (int i = 0; i < cResult.Count; ++i)
		{
			for (int j = 0; j < cResult[i].Count; ++j)
			{
				iResult = int.Parse(cResult[i][j]["iResultCode"]);
				dtTime = DateTime.Parse(cResult[i][j]["dtTime"]);
			}
		}
		// 1.성공 2.dblogin2 (로그인이 어디선가 또 실행되었습니다)
		// 3.입력으로 받은 값이 비정상적일 경우
		// 4.시간 이내에 처리 못했을 경우 (클라이언트에서 접속 종양을 넣었으나 펑션 시행시간이 지났을때)
		if (iResult == 1)
		{

			// On success only the reset time is stored, and the timer display is refreshed.
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			pUserInfo.dtMagoReset = dtTime;

			UpdatePlayTime(true);
		}
		else
		{
			// Any result other than 1 shows the same generic localized error popup.
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10006028), null, "RemovePopupUI", pLanguageControl.pUI);
		}
	}

	/// <summary>
	/// Checks the item cost again against the current count. If the count is short, it opens the
	/// need-item popup instead of sending. Otherwise it posts the character's grade, mastery, rank,
	/// item counts and total mago. Nothing changes locally until ResponseMagoResetOK succeeds.
	/// </summary>
	void EH_btn_mago_reset_ok(object data)
	{
		CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(m_iCharacter);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		CCharacter pCharacter = pUserInfo.GetCharacter(m_iCharacter);
		if (pCharacter == null)
		{
			return;
		}
		int iOblivion = pUserInfo.GetItemCount(899995);

		byte btGrade = pCharacter.btGrade;
		if (btGrade < 1) btGrade = 1;
		else if (btGrade >= 7) btGrade = 7;

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
		int iOblivionCost = (int)pSkillControl.GetSkillCost("r1", btGrade);
		if (iOblivion < iOblivionCost)
		{
			m_CUI.OpenNeedOblivionPopup();
			return;
		}

		BigInteger biMago = pCharacter.GetAllMago();
		WWWForm cForm = new WWWForm();
		cForm.AddField("cmd", "usermagoreset");
		cForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		cForm.AddField("character", m_iCharacter);
		cForm.AddField("grade", pCharacter.btGrade);
		cForm.AddField("mastery", pCharacter.btMastery);
		cForm.AddField("masterrank", pCharacter.btMasterRank);
		cForm.AddField("oblivion", iOblivion);
		cForm.AddField("priceoblivion", iOblivionCost);
		// The sent remaining count is the current count minus the cost. For example, 12 owned with
		// a cost of 5 sends 7.
		cForm.AddField("afteroblivion", iOblivion - iOblivionCost);
		cForm.AddField("mago", biMago.ToString());
		cForm.AddField("version", ResourceSwitcher.GetCurrentVersionCode());

		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, cForm.data, ResponseMagoResetOK, false, 80053));
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	void ResponseMagoResetOK(string data)
	{
		// The waiting popup is closed before the reply is parsed, so it closes on failure as well.
		m_CUI.EH_btn_popup_empty();

		int iResult = 0;
		DateTime dtTime = default(DateTime);

		JSONNode cResult = JSON.Parse(data);
		for (int i = 0; i < cResult.Count; ++i)
		{
			for (int j = 0; j < cResult[i].Count; ++j)
			{
				iResult = int.Parse(cResult[i][j]["iResultCode"]);
				dtTime = DateTime.Parse(cResult[i][j]["dtTime"]);
			}
		}
		// 1.성공 2.dblogin2 (로그인이 어디선가 또 실행되었습니다)
		// 3.입력으로 받은 값이 비정상적일 경우
		// 4.시간 이내에 처리 못했을 경우 (클라이언트에서 접속 종양을 넣었으나 펑션 시행시간이 지났을때)
		if (iResult == 1)
		{
			// A character that has gone missing by the time the reply arrives stops the success
			// path before anything is changed.
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			CCharacter pCharacter = pUserInfo.GetCharacter(m_iCharacter);
			if (pCharacter == null)
				return;

			// 원래 있는 팻업 닫고
			m_CUI.RemovePopupUI("popup_mago_reset_panel(Clone)", true);

			// The count, cost and mago are recomputed from current state before any change, so the
			// log record holds the values from before the reset.
			int iOblivion = pUserInfo.GetItemCount(899995);
			byte btGrade = pCharacter.btGrade;
			if (btGrade < 1) btGrade = 1;
			else if (btGrade >= 7) btGrade = 7;

			CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
			int iOblivionCost = (int)pSkillControl.GetSkillCost("r1", btGrade);
			BigInteger biMago = pCharacter.GetAllMago();

			//로그 이벤트
			cMagoResetRecord pRecord = new cMagoResetRecord();
			// pRecord stores the values from before the reset, stamped with server time from
			// GetServerTime2.
			pRecord.iCharacterIndex = m_iCharacter;
			pRecord.btGrade = pCharacter.btGrade;
			pRecord.btMastery = pCharacter.btMastery;
			pRecord.btMasterRank = pCharacter.btMasterRank;
			pRecord.iOblivion = iOblivion;
			pRecord.iPriceOblivion = iOblivionCost;
			pRecord.iAfterOblivion = iOblivion - iOblivionCost;
			pRecord.biMago = biMago;
			pRecord.iVersion = ResourceSwitcher.GetCurrentVersionCode();
			pRecord.dtDate = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
			pUserInfo.AddMagoResetRecord(pRecord);

			// The cost is removed only after a successful server reply. The count the record used
			// was read before this removal.
			pUserInfo.RemoveItem(899995, iOblivionCost);
			
			pUserInfo.dtMagoReset = dtTime;
			
			// biMago was read before ResetMago, so the amount credited to biReturn is the mago
			// total from before the reset.
			pCharacter.ResetMago();
			pUserInfo.AddReturn(biMago);
			cTrainingHunter pTrainingHunter = pUserInfo.GetTrainingHunterCharacter(pCharacter.iCharacterIndex);
			if (null != pTrainingHunter) pTrainingHunter.pTrainingInfo = null;

			CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
			pSoundControl.Play("fx_Get_item");
			pSoundControl.Play("fx_ui_button3");
			CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
			// The local changes are saved to file after the reset is applied.
			CSingleton<CFileControl>.Instance.SaveFile();


			//마고 리셋 준비 즉 적용
			swap_character(CItem.e_ItemPart.weapon);

			// Pending gacha invokes are cleared before a new one starts with the reset mago
			// amount, 10.0f passed as its last argument.
			m_CUI.ClearGachaInvoke();
			m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0.0f, 899994, biMago, 0, 10.0f));

			// 팻업 띄워주고
			string strIndex = "_mago_reset_ok";
			// The result popup is created once and reused. Both of its buttons simply close it.
			if (m_CUI.GetUI(m_CUI.SbString("popup_mago_reset_ok_panel(Clone)", strIndex)) == null)
			{
				GameObject source = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mago_reset_ok_panel"));
				m_CUI.AddDynamicUI(source.transform, "Anchor", strIndex);
				m_CUI.AddPopupUI(source.name);
			}

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_ok", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_ok", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

			// The result popup shows the mago amount from before the reset, in the same format as
			// the reset popup.
			m_CUI.EditUILabelText(m_CUI.SbString("txt_slot_num", strIndex), m_CUI.SbString("x", m_CUI.InsertAlphabet(biMago.ToString(), 0, false)));
		}
		else
		{
			CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLanguageControl.GetText(10006028), null, "RemovePopupUI", pLanguageControl.pUI);
		}
	}
}
