/*
 * Keeps the player's inventory and currencies inside CUserInfo. Items live in lstItem as CItem
 * entries found by iItemIndex, while a handful of reserved indices are sent to currency adders and
 * never enter the list. AddItem(int, BigInteger) is the main entry point: it asks the item control
 * for the item's type and hands the grant to character, skin, pet, rune, potion or stacked-item
 * handling, then runs quest, tutorial or UI hooks for that type. The query methods fill and return
 * one shared m_lstTempItem buffer. Rune cores are attached to characters through each character's
 * cItemUpgrade. Several properties store numbers shifted by an anti-cheat constant, and a few
 * one-shot routines adjust mail, dice grants and quest state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ScottGarland;

public partial class CUserInfo
{
	/// <summary>
	/// Maps each map type to the last map chosen for it and when; SetLastSelectMap writes it and
	/// GetLastSelectMap and GetLastSelectCompare read it.
	/// </summary>
	public Dictionary<stMapInfo.e_Type, stLastClearMap> dicLastSelect { get { return m_dicLastSelect; } }

	#region Get
	/// <summary>
	/// Both overloads and GetEquipLevel simply forward to pMainCharacter, so they reflect only the
	/// main character's equipment.
	/// </summary>
	public CCharacter.cItemUpgrade GetItemUpgrade(CItem.e_ItemPart ePart)
	{
		return pMainCharacter.GetItemUpgrade(ePart);
	}
	public CCharacter.cItemUpgrade GetItemUpgrade(int iIndex)
	{
		return pMainCharacter.GetItemUpgrade(iIndex);
	}

	public short GetEquipLevel(int iIndex)
	{
		return pMainCharacter.GetEquipLevel(iIndex);
	}

	#endregion

	public void SetHunterRank()
	{
		// Rank rises by one per 100 stages of the best stage reached: iTotalMaxStage 1 to 100
		// gives rank 1, 101 gives 2 and 250 gives 3. Integer division truncates toward zero, so 0
		// gives (-1 / 100) + 1 = 1 as well.
		sHunterRank = (short)(((iTotalMaxStage - 1) / 100) + 1);
	}

	public void SetLastSelectMap(stMapInfo sMapInfo)
	{
		// Passes an empty date, so the entry is stamped with the current local time.
		SetLastSelectMap(sMapInfo.eType, sMapInfo.iIndex, string.Empty);
	}

	public void SetLastSelectMap(stMapInfo.e_Type eType, int iIndex, string strDate = "")
	{
		DateTime dtNow = DateTime.Now;
		// A non-empty strDate replaces the clock with a parsed date; DateTime.Parse throws
		// FormatException if the text is not a date.
		if (!string.IsNullOrEmpty(strDate))
			dtNow = DateTime.Parse(strDate);

		// Any earlier entry is dropped first so the Add below cannot throw on a duplicate key;
		// each map type keeps exactly one record.
		if (m_dicLastSelect.ContainsKey(eType))
			m_dicLastSelect.Remove(eType);

		stLastClearMap sLastClearMap = new stLastClearMap();
		sLastClearMap.iMapIndex = iIndex;
		sLastClearMap.dtDate = dtNow;
		m_dicLastSelect.Add(eType, sLastClearMap);
	}

	public int GetLastSelectMap(stMapInfo.e_Type eType)
	{
		if (m_dicLastSelect.ContainsKey(eType))
			return m_dicLastSelect[eType].iMapIndex;

		// A type that was never selected yields 0, the same value as map index 0.
		return 0;
	}

	/// <summary>
	/// Returns the map index of whichever normal or hard entry has the later date; other map types
	/// are ignored. Only a strictly later date replaces the current pick, so on equal dates the
	/// entry met first in dictionary order wins. With neither type present the result is 0.
	/// </summary>
	public int GetLastSelectCompare()
	{
		DateTime dtNow = new DateTime();
		// The first matching entry seeds the comparison, so no default date ever takes part.
		bool bFirst = false;
		int iReturnIndex = 0;
		foreach (stMapInfo.e_Type eType in m_dicLastSelect.Keys)
		{
			if (eType == stMapInfo.e_Type.normal || eType == stMapInfo.e_Type.hard)
			{
				if (!bFirst)
				{
					dtNow = m_dicLastSelect[eType].dtDate;
					iReturnIndex = m_dicLastSelect[eType].iMapIndex;
					bFirst = true;
				}
				else
				{
					int iResult = DateTime.Compare(m_dicLastSelect[eType].dtDate, dtNow);
					if (iResult > 0)
					{
						dtNow = m_dicLastSelect[eType].dtDate;
						iReturnIndex = m_dicLastSelect[eType].iMapIndex;
					}
				}
			}
		}

		return iReturnIndex;
	}

	/// <summary>
	/// Counts a stack. When the item control reports a same-item group for the index, the counts of
	/// every list entry the group accepts are summed; otherwise the first entry with the exact
	/// index is returned on its own. Index 0 and no match both give 0.
	/// </summary>
	public int GetItemCount(int iItemIndex)
	{
		if (iItemIndex == 0)
			return 0;

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// SameItem may be null, and that decides between summing across the group and returning
		// the first exact match.
		cSameItem SameItem = pItemControl.GetSameItem(iItemIndex);

		int iCount = 0;
		CItem pItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			pItem = lstItem[i];

			if (pItem == null)
				continue;

			if (SameItem != null)
			{
				if (SameItem.IsSameItem(pItem.iItemIndex))
					iCount += pItem.iItemCount;
			}
			else
			{
				if (pItem.iItemIndex == iItemIndex)
					return pItem.iItemCount;
			}
		}

		return iCount;
	}

	/// <summary>
	/// Linear scan that returns the first entry with the index and skips null slots; index 0
	/// returns null at once.
	/// </summary>
	public CItem GetItem(int iItemIndex)
	{
		if (iItemIndex == 0)
			return null;

		CItem pItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			pItem = lstItem[i];

			if (pItem == null)
				continue;

			if (pItem.iItemIndex == iItemIndex)
				return pItem;
		}
		return null;
	}

	/// <summary>
	/// Sets bEquipRune on the first matching entry only; GetItemList, GetItemEtcList and
	/// GetRuneItemList leave out entries with the flag set.
	/// </summary>
	public void EquipRune(int _iItemIndex, bool bEquip)
	{
		if (_iItemIndex == 0)
			return;
		for (int i = 0; i < lstItem.Count; i++)
		{
			if (lstItem[i].iItemIndex == _iItemIndex)
			{
				lstItem[i].bEquipRune = bEquip;
				break;
			}
		}
	}

	/// <summary>
	/// Takes from the first entry with the index only if it holds at least the requested count; a
	/// shortfall changes nothing and reports nothing. Example: a stack of 5 used by 5 reaches 0 and
	/// the entry is removed, while using 6 leaves it at 5.
	/// </summary>
	public void UseItem(int _iItemIndex, int _iItemCount)
	{
		if (_iItemIndex == 0 || _iItemCount == 0)
			return;

		bool bDelete = false;
		CItem pDeleteItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			if (lstItem[i].iItemIndex == _iItemIndex)
			{
				if (lstItem[i].iItemCount >= _iItemCount)
				{
					lstItem[i].AddItemCount(-_iItemCount);
					if (lstItem[i].iItemCount == 0)
					{
						bDelete = true;
						pDeleteItem = lstItem[i];
					}
				}

				break;
			}
		}

		if (bDelete)
		{
			// The emptied entry is removed by reference once the scan has ended.
			lstItem.Remove(pDeleteItem);
		}
	}

	/// <summary>
	/// Grants each pair through AddItem and then reports a getItem quest action with the same count
	/// and index; null or empty input does nothing.
	/// </summary>
	public void AddDicItem(Dictionary<int, int> dicItem)
	{
		if (dicItem != null && dicItem.Count > 0)
		{
			foreach (int iKey in dicItem.Keys)
			{
				int iItemIndex = AddItem(iKey, (BigInteger)dicItem[iKey]);
				QuestProcess(CQuestControl.e_Action.getItem, dicItem[iKey], 0, iKey);
			}
		}
	}

	/// <summary>
	/// Appends a new CItem with the given type and rune fields without merging into an existing
	/// stack, so repeated calls create separate entries. Rejected when the count is 0 or when both
	/// the item and info indices are 0.
	/// </summary>
	public bool AddItem(int _iItemIndex, CItem.e_Type _eItemType, int _iItemCount, int _iInfoIndex = 0, int _iRuneExp = 0, byte _btRuneLevel = 0, bool _bEuqipRune = false)
	{
		if ((_iItemIndex == 0 && _iInfoIndex == 0) || _iItemCount == 0)
			return false;

		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CItem.e_Type eType = pItemControl.GetItemType(_iItemIndex);

		lstItem.Add(new CItem(_iItemIndex, _eItemType, _iItemCount, _iInfoIndex, _iRuneExp, _btRuneLevel, _bEuqipRune));

		return true;
	}

	/// <summary>
	/// Main grant path. Returns the index of the list entry created or topped up, or 0 when the
	/// grant went to a currency, character, skin, pet or potion, or when the index or count is 0.
	/// Negative counts pass straight through, which CheckDiceBug and Check20191128 use to take
	/// items back.
	/// </summary>
	public int AddItem(int _iItemIndex, BigInteger _iItemCount)
	{
		int iItemIndex = 0;
		if (_iItemIndex == 0 || _iItemCount == 0)
			return iItemIndex;

		// 리턴
		if (_iItemIndex == 899994)
		{
			// Reserved indices bypass lstItem: each goes to its own adder and returns 0. The
			// AddReturn and AddGold grants are also added to the lifetime totals biTotalReturn and
			// biTotalGold.
			AddReturn(_iItemCount);
			biTotalReturn += _iItemCount;
			return iItemIndex;
		}
		// 생명
		else if (_iItemIndex == 899997)
		{
			// AddLife and AddDiamond take int, so the BigInteger count is narrowed with ToInt32
			// first.
			AddLife(BigInteger.ToInt32(_iItemCount));
			return iItemIndex;
		}
		// 골드
		else if (_iItemIndex == 899998)
		{
			AddGold(_iItemCount);
			biTotalGold += _iItemCount;
			return iItemIndex;
		}
		// 캐쉬
		else if (_iItemIndex == 899999)
		{
			AddCash(_iItemCount);
			return iItemIndex;
		}
		// 다이아
		else if (_iItemIndex == 899990)
		{
			AddDiamond(BigInteger.ToInt32(_iItemCount));
			return iItemIndex;
		}

		CItemControl c_ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		// The type from the item control picks the branch below; etc items are also checked for
		// the potion subtype, which gets a branch of its own.
		CItem.e_Type eType = c_ItemControl.GetItemType(_iItemIndex);

		bool bPotion = false;
		if (eType == CItem.e_Type.etc)
		{
			stEtcInfo stEtcInfo = c_ItemControl.GetEtcInfo(_iItemIndex);
			if (stEtcInfo.eSubType == stEtcInfo.e_SubType.potion)
				bPotion = true;
		}

		// A character item unlocks its character only once; later copies are ignored and never
		// create a list entry.
		if (eType == CItem.e_Type.character)
		{
			stItemChaInfo sChaInfo = c_ItemControl.GetItemChaInfo(_iItemIndex);
			if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckCharacter(sChaInfo.iCharacterIndex))
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.NewCharacter(sChaInfo.iCharacterIndex, false, 0);
			}
		}
		else if (eType == CItem.e_Type.skin)
		{
			// A skin item is resolved to a character skin through two lookups and added only if
			// not yet owned; the character panel, when it exists, is then redrawn so the new skin
			// appears.
			stSkinInfo sSkinInfo = c_ItemControl.GetSkinInfo(_iItemIndex);
			CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			stSkin sSkin = cCharacterControl.GetSkinInfo(sSkinInfo.iCharacterIndex, sSkinInfo.iSkinIndex);
			if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckHaveSkin(sSkin.iCharacterIndex, sSkin.iIndex))
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.AddSkin(sSkin.iCharacterIndex, sSkin.iIndex);

				CChildUI pChildUI = cCharacterControl.pUI.GetChildUI(CChildUI.EChildID.character);
				if (pChildUI != null)
				{
					(pChildUI as CChildCharacterUI).ResetDisplay();
				}
			}
		}
		else if (eType == CItem.e_Type.pet)
		{
			// A pet item creates the pet only once and uses the count as its level minus one:
			// count 3 sets level 2. An owned pet is left untouched.
			stItemPetInfo sPetInfo = c_ItemControl.GetItemPetInfo(_iItemIndex);
			CPetControl pPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
			stPetInfo sPet = pPetControl.GetPetInfo(sPetInfo.iPetIndex);
			if (!CSingleton<CClient>.Instance.pUser.pUserInfo.CheckPet(sPet.iIndex))
			{
				CSingleton<CClient>.Instance.pUser.pUserInfo.NewPet(sPet.iIndex);
				if (_iItemCount > (BigInteger)0)
				{
					CSingleton<CClient>.Instance.pUser.pUserInfo.SetPetLevel(sPet.iIndex, int.Parse(_iItemCount.ToString()) - 1);
				}
			}
		}
		else if (eType == CItem.e_Type.rune)
		{
			// Runes never stack: a count of 3 adds three separate entries of count 1, so each can
			// carry its own bEquipRune flag. The returned index is that of the last one added.
			for (int i = 0; i < _iItemCount; ++i)
			{
				CItem pItem = new CItem(_iItemIndex, eType, 1);
				iItemIndex = pItem.iItemIndex;
				lstItem.Add(pItem);
			}
		}
		else if (bPotion)
		{
			// Potions go to AddPotion rather than lstItem; two potion indices also take effect
			// straight away.
			AddPotion(_iItemIndex, BigInteger.ToInt32(_iItemCount));

			//배속아이템 구매시 사용처리로 변경함.
			if (_iItemIndex == 470006)
			{
				// Game speed is switched on and applied to Unity's Time.timeScale, then the
				// account is saved through CFileControl.
				COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
				pOptionControl.bGameSpeed = true;
				Time.timeScale = pOptionControl.GetGameSpeed();

				CSingleton<CFileControl>.Instance.SaveAccount();

				//쌌다패키지 15일 -> 25일
				stEtcInfo stEtc = c_ItemControl.GetEtcInfo(_iItemIndex);
				// For package keys 802 and 803 that hold a positive stamp, the stamp is pushed
				// later by the item's iEtcTime minutes. Stamps are longs in yyyyMMddHHmmss form,
				// so a stamp for 12:00 plus 90 minutes becomes 13:30 on the same day;
				// dicBuyPackageDayDate receives the same moment as a DateTime.
				bool bFound = dicBuyPackageDayItem.ContainsKey(802);
				if (bFound == true && dicBuyPackageDayItem[802] > 0)
				{
					DateTime ServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
					DateTime oldDate = ServerTime;
					// If the stamp does not parse, the empty catch leaves oldDate at server time,
					// so the extension counts from now instead.
					try
					{
						oldDate = DateTime.ParseExact(dicBuyPackageDayItem[802].ToString(), "yyyyMMddHHmmss", null);
					}
					catch { }
					oldDate = oldDate.AddMinutes(stEtc.iEtcTime);
					long endDateTime = long.Parse(oldDate.ToString("yyyyMMddHHmmss"));
					dicBuyPackageDayItem[802] = endDateTime;
					if (dicBuyPackageDayDate.ContainsKey(802) == false)
					{
						dicBuyPackageDayDate.Add(802, oldDate);
					}
					else
					{
						dicBuyPackageDayDate[802] = oldDate;
					}
				}
				// The same extension for key 803, reusing the bFound flag.
				bFound = dicBuyPackageDayItem.ContainsKey(803);
				if (bFound == true && dicBuyPackageDayItem[803] > 0)
				{
					DateTime ServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
					DateTime oldDate = ServerTime;
					try
					{
						oldDate = DateTime.ParseExact(dicBuyPackageDayItem[803].ToString(), "yyyyMMddHHmmss", null);
					}
					catch { }
					oldDate = oldDate.AddMinutes(stEtc.iEtcTime);
					long endDateTime = long.Parse(oldDate.ToString("yyyyMMddHHmmss"));
					dicBuyPackageDayItem[803] = endDateTime;
					if (dicBuyPackageDayDate.ContainsKey(803) == false)
					{
						dicBuyPackageDayDate.Add(803, oldDate);
					}
					else
					{
						dicBuyPackageDayDate[803] = oldDate;
					}
				}

				// Every mail from GetMail(true) carrying item index 410001, 440002 or 440003 has
				// its end date moved ten days later; the mail objects are edited in place, so no
				// write-back is needed.
				List<stMailInfo> lstMail = GetMail(true);
				for (int i = 0; i < lstMail.Count; ++i)
				{
					stMailInfo mailInfo = lstMail[i];
					if (mailInfo == null)
						continue;

					if (mailInfo.iItemIndex == 410001 || mailInfo.iItemIndex == 440002 || mailInfo.iItemIndex == 440003)
						mailInfo.dtEndDate = mailInfo.dtEndDate.AddDays(10);
				}
			}
			else if (_iItemIndex == 470007)
			{
				// This potion only sends a request through the web manager; nothing else changes
				// locally here.
				CSingletonMono<CWebManager>.newInstance.SendItemSuperPack();
			}
		}
		else
		{
			// Everything else stacks: the first entry with the index gets the count added. With no
			// entry, a new one is created only when the type's numeric value is below 12, so
			// higher types add nothing to the list.
			bool bFind = false;
			for (int i = 0; i < lstItem.Count; ++i)
			{
				if (lstItem[i].iItemIndex == _iItemIndex)
				{
					iItemIndex = lstItem[i].iItemIndex;
					lstItem[i].AddItemCount(BigInteger.ToInt32(_iItemCount));
					bFind = true;

					break;
				}
			}

			if (!bFind && (int)eType < 12)
			{
				CItem pItem = new CItem(_iItemIndex, eType, BigInteger.ToInt32(_iItemCount));
				iItemIndex = pItem.iItemIndex;
				lstItem.Add(pItem);
			}
		}

		// These hooks run after every path that gets this far, keyed on type. Relic gains report
		// the count to quests, recompute stat points and recheck relic emblems.
		if (eType == CItem.e_Type.relic)
		{
			QuestProcess(CQuestControl.e_Action.getRelric, BigInteger.ToInt32(_iItemCount));
			ResetStatsPoint(true, true);

			c_ItemControl.CheckEmblemList(cEmblem.e_Type.relric);
		}
		else if (eType == CItem.e_Type.material)
		{
			// Material gains advance the equipment-experience simple tutorial.
			CTutorialControl pTutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
			pTutorialControl.ProcessSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_equip);
		}
		else if (eType == CItem.e_Type.etc)
		{
			stEtcInfo stEtcInfo = c_ItemControl.GetEtcInfo(_iItemIndex);
			// Gacha-subtype etc items tell the game-play UI, when it exists, that gacha is
			// available.
			if (stEtcInfo.eSubType == stEtcInfo.e_SubType.inven_gacha)
			{
				CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
				if (pGamePlayUI != null)
					pGamePlayUI.PossibleGachaUI();
			}
		}

		return iItemIndex;
	}

	/// <summary>
	/// Sets a stack count outright. A count of 0 deletes the entry, an unknown index is created
	/// under the same below-12 type rule as AddItem, and index 0 is ignored.
	/// </summary>
	public void SetItemCount(int _iItemIndex, int _iItemCount)
	{
		if (_iItemIndex == 0)
			return;

		if (_iItemCount == 0)
		{
			DeleteItem(_iItemIndex);
			return;
		}

		bool bFind = false;

		for (int i = 0; i < lstItem.Count; ++i)
		{
			if (lstItem[i].iItemIndex == _iItemIndex)
			{
				lstItem[i].SetItemCount((int)_iItemCount);
				bFind = true;

				break;
			}
		}

		if (!bFind)
		{
			CItemControl c_ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			CItem.e_Type eType = c_ItemControl.GetItemType(_iItemIndex);
			if ((int)eType < 12)
				lstItem.Add(new CItem(_iItemIndex, c_ItemControl.GetItemType(_iItemIndex), (int)_iItemCount));
		}
	}

	/// <summary>
	/// Removes the first entry with the index; a missing index does nothing.
	/// </summary>
	public void DeleteItem(int _iItemIndex)
	{
		CItem pItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			if (pItem == null)
				continue;

			if (pItem.iItemIndex == _iItemIndex)
			{
				lstItem.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Subtracts from the first matching entry and returns true, or returns false when nothing
	/// matches. The count is not checked against the stock first, and the entry is removed only
	/// when the result is exactly 0.
	/// </summary>
	public bool RemoveItem(int _iItemIndex, int _iCount)
	{
		CItem pItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			if (pItem == null)
				continue;

			if (pItem.iItemIndex == _iItemIndex)
			{
				pItem.AddItemCount(-_iCount);

				if (pItem.iItemCount == 0)
				{
					lstItem.RemoveAt(i);
				}

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Collects unequipped entries of one type, or of every type when eType is max. The result is
	/// the shared m_lstTempItem, which the next call to this, GetItemEtcList or GetRuneItemList
	/// clears, so a caller that keeps it across such calls must copy it.
	/// </summary>
	public List<CItem> GetItemList(CItem.e_Type eType)
	{
		m_lstTempItem.Clear();

		CItem pItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			if (pItem == null)
				continue;

			if (pItem.bEquipRune == true)
				continue;

			if (eType == CItem.e_Type.max || pItem.eItemType == eType)
				m_lstTempItem.Add(pItem);
		}

		return m_lstTempItem;
	}

	/// <summary>
	/// Fills the same shared buffer with unequipped etc entries of one subtype; max matches any
	/// subtype.
	/// </summary>
	public List<CItem> GetItemEtcList(stEtcInfo.e_SubType eSubType)
	{
		m_lstTempItem.Clear();

		CItem pItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			if (pItem == null)
				continue;

			if (pItem.bEquipRune == true)
				continue;

			if (pItem.eItemType != CItem.e_Type.etc)
				continue;

			if (eSubType == stEtcInfo.e_SubType.max || pItem.sEtcInfo.eSubType == eSubType)
				m_lstTempItem.Add(pItem);
		}

		return m_lstTempItem;
	}

	/// <summary>
	/// Fills the shared buffer with unequipped rune entries for one equipment part, also leaving
	/// out runes whose count is 0.
	/// </summary>
	public List<CItem> GetRuneItemList(CItem.e_ItemPart ePart)
	{
		m_lstTempItem.Clear();

		CItem pItem = null;
		for (int i = 0; i < lstItem.Count; ++i)
		{
			pItem = lstItem[i];
			if (pItem == null)
				continue;

			if (pItem.bEquipRune == true)
				continue;

			if (pItem.iItemCount == 0)
				continue;

			if (pItem.eItemType == CItem.e_Type.rune && pItem.sRuneInfo.ePart == ePart)
				m_lstTempItem.Add(pItem);
		}

		return m_lstTempItem;
	}




	/// <summary>
	/// Returns the rune-slot item on one part of the matching character; an unknown character index
	/// gets the shared pNullEquipCore rather than null.
	/// </summary>
	public CItem GetEquipCore(int iCharacterIndex, int iSlot, CItem.e_ItemPart ePart)
	{
		CCharacter pCha = null;
		for (int i = 0; i < lstCharacter.Count; ++i)
		{
			pCha = lstCharacter[i];
			if (pCha.iCharacterIndex == iCharacterIndex)
			{
				CCharacter.cItemUpgrade pCItemUpgrade = pCha.GetItemUpgrade(ePart);

				return pCItemUpgrade.GetRuneSlotItem(iSlot);
			}
		}
		return pNullEquipCore;
	}

	/// <summary>
	/// Stores the rune's item index in the slot of the part the rune itself names; an unknown
	/// character index changes nothing.
	/// </summary>
	public void SetEquipCore(int iCharacterIndex, int iSlot, CItem pItem)
	{
		CCharacter pCha = null;
		for (int i = 0; i < lstCharacter.Count; ++i)
		{
			pCha = lstCharacter[i];
			if (pCha.iCharacterIndex == iCharacterIndex)
			{
				CCharacter.cItemUpgrade pCItemUpgrade = pCha.GetItemUpgrade(pItem.sRuneInfo.ePart);
				pCItemUpgrade.SetRuneInfo(iSlot, pItem.iItemIndex);
				break;
			}
		}
	}

	/// <summary>
	/// Clears the rune, by its item index, from the part it names on the matching character.
	/// </summary>
	public void RemoveEquipCore(int iCharacterIndex, CItem pItem)
	{
		CCharacter pCha = null;
		for (int i = 0; i < lstCharacter.Count; ++i)
		{
			pCha = lstCharacter[i];
			if (pCha.iCharacterIndex == iCharacterIndex)
			{
				CCharacter.cItemUpgrade pCItemUpgrade = pCha.GetItemUpgrade(pItem.sRuneInfo.ePart);
				pCItemUpgrade.RemoveRuneInfo(pItem.iItemIndex);
				break;
			}
		}
	}

	/// <summary>
	/// Removes every mail with title 32100801 whose end date falls on one set day, received or not,
	/// and takes back what the received ones granted by passing negated totals to AddItem. Counts
	/// are summed per item index first, so several mails for one index become a single deduction.
	/// One reserved index is skipped, 400010 is deducted from 400011, and the four listed group
	/// indices are expanded through GetGroupItem.
	/// </summary>
	public void CheckDiceBug()
	{
		//2020.01.18 version 1.23.0
		DateTime dtCheck = new DateTime(2020, 1, 18);
		Dictionary<int, BigInteger> dicMailAddItem = null;
		for (int i = 0; i < m_lstMail.Count; ++i)
		{
			stMailInfo mail = m_lstMail[i];
			if (mail.iTitle == 32100801 && mail.dtEndDate.Year == dtCheck.Year && mail.dtEndDate.Month == dtCheck.Month && mail.dtEndDate.Day == dtCheck.Day)
			{
				if (mail.bReceive)
				{
					if (dicMailAddItem == null)
					{
						dicMailAddItem = new Dictionary<int, BigInteger>();
					}

					if (!dicMailAddItem.ContainsKey(mail.iItemIndex))
					{
						dicMailAddItem.Add(mail.iItemIndex, 0);
					}

					dicMailAddItem[mail.iItemIndex] += mail.iItemCount;
				}

				m_lstMail.RemoveAt(i);
				// Stepping i back after RemoveAt keeps the mail that shifted into slot i from
				// being skipped.
				--i;
			}
		}

		// Nothing is taken back when no matching mail had been received.
		if (dicMailAddItem == null || dicMailAddItem.Count == 0)
			return;

		CItemControl c_ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		foreach (int itemIndex in dicMailAddItem.Keys)
		{
			BigInteger addCount = dicMailAddItem[itemIndex];
			switch (itemIndex)
			{
				//캐쉬
				case 899999:
					break;
				//리턴
				case 899994:
					AddItem(itemIndex, -addCount);
					break;
				//생명
				case 400010:
					AddItem(400011, -addCount);
					break;
				//스킬가루
				case 100001:
				case 110001:
				case 120001:
				case 130001:
					Dictionary<int, int> dicItem = new Dictionary<int, int>();
					// GetGroupItem splits the group total into per-item counts, and each is
					// deducted separately.
					dicItem = c_ItemControl.GetGroupItem(dicItem, itemIndex, itemIndex, addCount, true);

					foreach (int iKey in dicItem.Keys)
					{
						AddItem(iKey, -dicItem[iKey]);
					}
					break;
			}
		}
	}//function

     //2019.11.28 11월28일 다이스 있는 버전으로 업데이트 해주세요.
    public void Check20191128()
    {
        // Runs once: the flag is set before any work, so later calls return at once whichever path
        // this call takes.
        if (bCheck20191128) return;
        bCheck20191128 = true;

        long userSeq = CSingleton<CClient>.Instance.pUser.lUserSeq;

        int iCheckDice = 0;

        // Only a fixed set of user sequence values maps to a dice count; any other user keeps 0
        // and returns at the check below.
        if (userSeq == 1001222310L) {
          iCheckDice = 575;
        } else if (userSeq == 1001242768L) {
          iCheckDice = 460;
        } else if (userSeq == 1001245262L) {
          iCheckDice = 368;
        } else if (userSeq == 1001254799L) {
          iCheckDice = 460;
        } else if (userSeq == 1001292676L) {
          iCheckDice = 253;
        } else if (userSeq == 1001406970L) {
          iCheckDice = 368;
        } else if (userSeq == 1001407292L) {
          iCheckDice = 368;
        } else if (userSeq == 1001444651L) {
          iCheckDice = 368;
        } else if (userSeq == 1001487886L) {
          iCheckDice = 368;
        } else if (userSeq == 1001535334L) {
          iCheckDice = 253;
        } else if (userSeq == 1001541983L) {
          iCheckDice = 253;
        } else if (userSeq == 1001543051L) {
          iCheckDice = 253;
        } else if (userSeq == 1001543347L) {
          iCheckDice = 253;
        } else if (userSeq == 1001543698L) {
          iCheckDice = 184;
        } 

        if (iCheckDice == 0) return;

        // For one listed user the table count is replaced by mail data: received matching mails
        // add their counts, then the last received count is taken off. With received counts 40
        // then 60 the total is 100 minus 60, giving 40. The last matching mail, received or not,
        // is added back with a new end date.
        if (userSeq == 1001535334L) {
            iCheckDice = 0;

            int iMailDice = 0;
            stMailInfo mail = null;

			//2019.12.07 2019-12-08 00:00:00
            DateTime dtCheck = new DateTime(2019, 12, 8);
            Dictionary<int, BigInteger> dicMailAddItem = null;
            for (int i = 0; i < m_lstMail.Count; ++i)
            {
                stMailInfo pMail = m_lstMail[i];
                if (pMail.iTitle == 32202142 && pMail.dtEndDate.Year == dtCheck.Year && pMail.dtEndDate.Month == dtCheck.Month && pMail.dtEndDate.Day == dtCheck.Day)
                {
                    if (pMail.bReceive)
                    {
                        if (dicMailAddItem == null)
                        {
                            dicMailAddItem = new Dictionary<int, BigInteger>();
                        }

                        if (!dicMailAddItem.ContainsKey(pMail.iItemIndex))
                        {
                            dicMailAddItem.Add(pMail.iItemIndex, 0);
                        }

                        dicMailAddItem[pMail.iItemIndex] += pMail.iItemCount;

                        iCheckDice += BigInteger.ToInt32(pMail.iItemCount);
                        iMailDice = BigInteger.ToInt32(pMail.iItemCount);
                    }

                    mail = pMail;

                    // RemoveAt with --i keeps the mail that shifts into slot i from being skipped.
                    m_lstMail.RemoveAt(i);
                    --i;
                }
            }
            iCheckDice -= iMailDice;

            if (mail != null)
            {
				//2019.12.08 2019-12-09 00:00:00
                mail.dtEndDate = new DateTime(2019, 12, 9);
                m_lstMail.Add(mail);
            }

            // This user stops here when none of the matching mails had been received.
            if (dicMailAddItem == null || dicMailAddItem.Count == 0)
                return;
        }

        // A count of zero or less leaves nothing to take back.
        if (iCheckDice <= 0) return;

        CItemControl c_ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

		// Each of the iCheckDice rounds draws again from the drop set of etc item 431005 and takes
		// the drawn items back.
		stEtcInfo pNowShopInfo = c_ItemControl.GetEtcInfo(431005);
		Dictionary<int, int> dicCheck = new Dictionary<int, int>();

		//다이스 굴리기.
		for (int i = 0; i < iCheckDice; ++i)
		{
			int iRevertMax = pShopSaveInfo.GetRandomRevert(pNowShopInfo.iIndex);
			int iRandMax = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRevertMax);

			stDropSet sDropInfo = c_ItemControl.GetDropSet(pNowShopInfo.iIndex);

			// The roll is scaled onto the first drop entry's min to max range. Example: roll 1499,
			// min 10, max 20 gives (1500 × 11) / 3000 + 10 = 16500 / 3000 + 10 = 15. The clamp
			// below keeps the result at or above min.
			int iFirstDice = (iRandMax + 1) * (sDropInfo.lstDropItemSet[0].iDropMax + 1 - sDropInfo.lstDropItemSet[0].iDropMin) / 3000 + sDropInfo.lstDropItemSet[0].iDropMin;
			
			if (iFirstDice < sDropInfo.lstDropItemSet[0].iDropMin)
				iFirstDice = sDropInfo.lstDropItemSet[0].iDropMin;

			int iRand = pShopSaveInfo.GetRandom(pNowShopInfo.iIndex);
			int iItemIndex = sDropInfo.lstDropItemSet[0].iDropItem;

			Dictionary<int, int> dicItem = new Dictionary<int, int>();
			bool bGetGroupItem = true;
			dicItem = c_ItemControl.GetGroupItem(dicItem, pNowShopInfo.iIndex, iItemIndex, iFirstDice, bGetGroupItem);

			int iRevert = pShopSaveInfo.GetRandomRevert(pNowShopInfo.iIndex);

			foreach (int iKey in dicItem.Keys)
			{
				if (!dicCheck.ContainsKey(iKey))
					dicCheck.Add(iKey, 0);

				dicCheck[iKey] += dicItem[iKey];

				// Each drawn item is deducted and also tallied in dicCheck for the final clamp.
				AddItem(iKey, -dicItem[iKey]);
				
				// When a deduction drives a stack below zero, one upgrade or smelt level of the
				// matching equipment, found by the index modulo MAX_VALUE.TEN_THOUSAND, is undone
				// if above 0, and that level's material cost is added back. btSmelt 0 selects
				// upgrade: level 4 drops to 3 and the cost listed at 3 is credited.
				if (GetItemCount(iKey) < 0)
				{
					stEquipInfo pPacketEquip = c_ItemControl.GetEquipInfo(iKey % MAX_VALUE.TEN_THOUSAND);
					stMaterialInfo pPacketMaterial = c_ItemControl.GetMaterialInfo(iKey);

					CCharacter.cItemUpgrade cItemUpgrade = GetItemUpgrade(pPacketEquip.iCharacter, pPacketEquip.iIndex);
					if (cItemUpgrade != null)
					{
						if ((pPacketMaterial.btSmelt == 0 && cItemUpgrade.sLevel > 0) || (pPacketMaterial.btSmelt != 0 && cItemUpgrade.sSmeltLevel > 0))
						{
							int iAddCount = 0;
							if (pPacketMaterial.btSmelt == 0)
							{
								iAddCount = (int)c_ItemControl.GetMaterialCost(pPacketEquip.strCountUpgrade, (short)(cItemUpgrade.sLevel - 1));
								cItemUpgrade.AddUpgrade(-1);
							}
							else
							{
								iAddCount = (int)c_ItemControl.GetMaterialCost(pPacketEquip.strCountSmelt, (short)(cItemUpgrade.sSmeltLevel - 1));
								cItemUpgrade.AddSmelt(-1);
							}
							AddItem(iKey, iAddCount);
						}
					}
				}
			}
		}

		foreach (int iKey in dicCheck.Keys)
		{
			// Any tallied item still below zero after all rounds is set to 0 through SetItemCount,
			// which deletes its entry.
			if (GetItemCount(iKey) < 0)
				SetItemCount(iKey, 0);
		}
	}

	//2019.09.13 7성까지만 있던 패치에서 8성 추가..
	public void CheckQuestSigund7Star()
	{
		// Runs only for a saved file version older than the current build and no higher than 199.
		// If star-character quest 24006 is both cleared and rewarded, its record has bReward reset
		// and moves from the completed table back to the in-progress table.
		if (CSingleton<CFileControl>.Instance.iVersionCode >= ResourceSwitcher.GetCurrentVersionCode())
			return;

		//파일 체크, iVersion(190913)
		if (CSingleton<CFileControl>.Instance.iVersionCode > 199)
			return;

		if (m_dicQuestComplete.ContainsKey(CQuestControl.e_Action.starCharacter) == true &&
				m_dicQuestComplete[CQuestControl.e_Action.starCharacter].ContainsKey(24006) == true &&
				m_dicQuestComplete[CQuestControl.e_Action.starCharacter][24006].bClear == true &&
				m_dicQuestComplete[CQuestControl.e_Action.starCharacter][24006].bReward == true)
		{
			m_dicQuestComplete[CQuestControl.e_Action.starCharacter][24006].bReward = false;

			// The in-progress table is created when missing and any 24006 entry already there is
			// removed first, so the Add below cannot throw on a duplicate key.
			if (m_dicQuestProcess.ContainsKey(CQuestControl.e_Action.starCharacter) == false)
				m_dicQuestProcess.Add(CQuestControl.e_Action.starCharacter, new Dictionary<int, stQuestProcess>());

			if (m_dicQuestProcess[CQuestControl.e_Action.starCharacter].ContainsKey(24006))
				m_dicQuestProcess[CQuestControl.e_Action.starCharacter].Remove(24006);

			m_dicQuestProcess[CQuestControl.e_Action.starCharacter].Add(24006, m_dicQuestComplete[CQuestControl.e_Action.starCharacter][24006]);
			m_dicQuestComplete[CQuestControl.e_Action.starCharacter].Remove(24006);
		}
	}

	#region Property
	/// <summary>
	/// Each property below keeps its value in the m_ field shifted by CDefine.ANTI_CHEAT_I and
	/// removes the shift on read: writing 5 stores ANTI_CHEAT_I + 5 and reading gives 5. Code that
	/// touches an m_ field directly must apply the same shift. In an unchecked context an int sum
	/// that wraps past int.MaxValue is still restored by the subtraction.
	/// </summary>
	public int iLife
	{
		get { return m_iLife - CDefine.ANTI_CHEAT_I; }
		set { m_iLife = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iCheckLife
	{
		get { return m_iCheckLife - CDefine.ANTI_CHEAT_I; }
		set { m_iCheckLife = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iReturnCount
	{
		get { return m_iReturnCount - CDefine.ANTI_CHEAT_I; }
		set { m_iReturnCount = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iNowStage
	{
		get { return m_iNowStage - CDefine.ANTI_CHEAT_I; }
		set { m_iNowStage = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iNowMaxStage
	{
		get { return m_iNowMaxStage - CDefine.ANTI_CHEAT_I; }
		set { m_iNowMaxStage = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iTotalMaxStage
	{
		get { return m_iTotalMaxStage - CDefine.ANTI_CHEAT_I; }
		set { m_iTotalMaxStage = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iReceiveStageItem
	{
		get { return m_iReceiveStageItem - CDefine.ANTI_CHEAT_I; }
		set { m_iReceiveStageItem = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iEmblem
	{
		get { return m_iEmblem - CDefine.ANTI_CHEAT_I; }
		set { m_iEmblem = CDefine.ANTI_CHEAT_I + value; }
	}

	public int iPrevEmblem
	{
		get { return m_iPrevEmblem - CDefine.ANTI_CHEAT_I; }
		set { m_iPrevEmblem = CDefine.ANTI_CHEAT_I + value; }
	}

	/// <summary>
	/// BigInteger counterpart of the same scheme, shifted by CDefine.ANTI_CHEAT_BI instead.
	/// </summary>
	public BigInteger biReturn
	{
		get { return m_biReturn - CDefine.ANTI_CHEAT_BI; }
		set { m_biReturn = CDefine.ANTI_CHEAT_BI + value; }
	}

	public BigInteger biCheckReturn
	{
		get { return m_biCheckReturn - CDefine.ANTI_CHEAT_BI; }
		set { m_biCheckReturn = CDefine.ANTI_CHEAT_BI + value; }
	}

	/// <summary>
	/// Lifetime total that AddItem raises for every grant routed to AddReturn; negative grants
	/// lower it as well.
	/// </summary>
	public BigInteger biTotalReturn
	{
		get { return m_biTotalReturn - CDefine.ANTI_CHEAT_BI; }
		set { m_biTotalReturn = CDefine.ANTI_CHEAT_BI + value; }
	}

	public BigInteger biGold
	{
		get { return m_biGold - CDefine.ANTI_CHEAT_BI; }
		set { m_biGold = CDefine.ANTI_CHEAT_BI + value; }
	}

	public BigInteger biCheckGold
	{
		get { return m_biCheckGold - CDefine.ANTI_CHEAT_BI; }
		set { m_biCheckGold = CDefine.ANTI_CHEAT_BI + value; }
	}

	public BigInteger biPrevGold
	{
		get { return m_biPrevGold - CDefine.ANTI_CHEAT_BI; }
		set { m_biPrevGold = CDefine.ANTI_CHEAT_BI + value; }
	}

	/// <summary>
	/// Lifetime total that AddItem raises for every grant routed to AddGold.
	/// </summary>
	public BigInteger biTotalGold
	{
		get { return m_biTotalGold - CDefine.ANTI_CHEAT_BI; }
		set { m_biTotalGold = CDefine.ANTI_CHEAT_BI + value; }
	}

	public BigInteger biHighTeamPower
	{
		get { return m_biHighTeamPower - CDefine.ANTI_CHEAT_BI; }
		set { m_biHighTeamPower = CDefine.ANTI_CHEAT_BI + value; }
	}

	public int iReturnStageGo
	{
		get { return m_iReturnStageGo - CDefine.ANTI_CHEAT_I; }
		set { m_iReturnStageGo = CDefine.ANTI_CHEAT_I + value; }
	}

	/// <summary>
	/// AddItem narrows diamond grants to int before passing them to AddDiamond.
	/// </summary>
	public int iDiamond
	{
		get { return m_iDiamond - CDefine.ANTI_CHEAT_I; }
		set { m_iDiamond = CDefine.ANTI_CHEAT_I + value; }
	}

	public BigInteger biPrevCash
	{
		get { return m_biPrevCash - CDefine.ANTI_CHEAT_BI; }
		set { m_biPrevCash = CDefine.ANTI_CHEAT_BI + value; }
	}

	public BigInteger biCash
	{
		get { return m_biCash - CDefine.ANTI_CHEAT_BI; }
		set { m_biCash = CDefine.ANTI_CHEAT_BI + value; }
	}
	#endregion
}
