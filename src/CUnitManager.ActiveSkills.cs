/*
 * Turns a numeric digit string into a short display form with an alphabet suffix, and rolls the
 * relic-option effects that fire when a unit attacks or is hit. Each effect is a chance roll
 * against the stat times 1000. It fires only if no trigger of its type is active on the unit and
 * that unit's own proc timestamp in pPlayerInfo has passed. Creating the trigger pushes that
 * timestamp past the effect's duration plus its cooldown.
 */
using UnityEngine;

public partial class CUnitManager : CManager
{
	/// <summary>
	/// Expects a non-empty string of digits with an optional leading '-'; iFloor is the count of
	/// trailing digits treated as decimals. Large values keep two decimals and get a letter suffix,
	/// e.g. "1234" becomes "1.23" plus strListAlphabet[0], and "1234567" becomes "1.23" plus
	/// strListAlphabet[1].
	/// </summary>
	private string InsertAlphabet(string strInput, int iFloor = 0, bool bPVP = false)
	{
		if (strInput == "0")
		{
			return strInput;
		}
		// The sign is removed so the length and position maths below count only digits; every
		// return path puts it back.
		bool bNegative = strInput[0] == '-';
		if (bNegative)
		{
			strInput = strInput.Remove(0, 1);
		}
		// Up to three whole digits need no suffix and are returned as they are, so "999" stays
		// "999".
		if (strInput.Length <= 3 && iFloor == 0)
		{
			if (strInput[0] == '.')
			{
				strInput = strInput.Insert(0, "0");
			}
			if (bNegative)
			{
				strInput = strInput.Insert(0, "-");
			}
			return strInput;
		}
		// Left-pads with zeros so at least iFloor digits exist for the decimal point, e.g. "5"
		// with iFloor 2 becomes "05".
		int iPadCount = 0;
		if (strInput.Length - iFloor < 0)
		{
			iPadCount = iFloor - strInput.Length;
			for (int i = 0; i < iPadCount; i++)
			{
				strInput = strInput.Insert(0, "0");
			}
		}
		// At most three whole digits once iFloor decimals are split off: a plain decimal with no
		// suffix, e.g. "1234" with iFloor 2 gives "12.34", and "1200" gives "12.00", trimmed to
		// "12".
		if (strInput.Length >= iFloor && strInput.Length - iFloor <= 3 && iFloor != 0)
		{
			strInput = strInput.Insert(strInput.Length - iFloor, ".");
			// Only trailing zeros are removed; the loop stops at the '.' inserted above, so whole
			// digits are never cut.
			for (int j = strInput.Length - 1; j >= 0; j--)
			{
				if (strInput[j] == '0')
				{
					strInput = strInput.Substring(0, j);
					continue;
				}
				break;
			}
			if (strInput.IndexOf(".") == strInput.Length - 1)
			{
				strInput = strInput.Substring(0, strInput.Length - 1);
			}
			if (strInput[0] == '.')
			{
				strInput = strInput.Insert(0, "0");
			}
			if (bNegative)
			{
				strInput = strInput.Insert(0, "-");
			}
			return strInput;
		}
		// Number of three-digit groups above the leading whole digits. It is at least 1 here,
		// because both short cases have already returned. For "1234567" with iFloor 0, (7 - 1 - 0)
		// / 3 = 2.
		int iGroupCount = (strInput.Length - 1 - iFloor) / 3;
		// The point goes after the leading 1 to 3 whole digits. The cut then keeps the point plus
		// two digits, because the length already includes the inserted '.'. For "1234567":
		// "1.234567" is cut to length 8 - 6 + 2 = 4, giving "1.23".
		strInput = strInput.Insert(strInput.Length - iFloor - iGroupCount * 3, ".");
		strInput = strInput.Substring(0, strInput.Length - iFloor - iGroupCount * 3 + 2);
		// Trims "1.20" to "1.2", and "1.00" to "1." and then to "1" by the check after the loop.
		for (int k = strInput.Length - 1; k >= 0; k--)
		{
			if (strInput[k] == '0')
			{
				strInput = strInput.Substring(0, k);
				continue;
			}
			break;
		}
		if (strInput.IndexOf(".") == strInput.Length - 1)
		{
			strInput = strInput.Substring(0, strInput.Length - 1);
		}
		// Shifts so one group (thousands) maps to index 0 of strListAlphabet.
		if (iGroupCount > 0)
		{
			iGroupCount--;
		}
		// iPassCount counts full passes through the alphabet and iAlphabetIndex is the position within it. When
		// iPassCount is above 0, a second letter taken from strListAlphabet[iPassCount - 1] is appended before
		// the main letter.
		int iPassCount = iGroupCount / CDefine.strListAlphabet.Length;
		int iAlphabetIndex = iGroupCount % CDefine.strListAlphabet.Length;
		if (iPassCount > 0 && CDefine.strListAlphabet.Length > iPassCount - 1)
		{
			strInput = strInput.Insert(strInput.Length, CDefine.strListAlphabet[iPassCount - 1]);
		}
		// The PVP form separates the suffix with a space and upper-cases only the main letter, not
		// the pass letter added above.
		if (bPVP)
		{
			strInput = strInput.Insert(strInput.Length, " " + CDefine.strListAlphabet[iAlphabetIndex].ToUpper());
		}
		else
		{
			strInput = strInput.Insert(strInput.Length, CDefine.strListAlphabet[iAlphabetIndex]);
		}
		if (strInput[0] == '.')
		{
			strInput = strInput.Insert(0, "0");
		}
		if (bNegative)
		{
			strInput = strInput.Insert(0, "-");
		}
		return strInput;
	}

	/// <summary>
	/// Rolls the attacker's five attack-triggered relic options in a fixed order: fever, attack up,
	/// defence up, shield, then damage over time aimed at pOther. Each roll is independent, so one
	/// attack can start several effects.
	/// </summary>
	private void AttackPerActiveSkill(CUnit pAttack, CUnit pOther)
	{
		CTriggerManager cTriggerManager = (CTriggerManager)CSingletonMono<CGamePlay>.Instance.Manager(EManagerID.MI_TRIGGER_MANAGER);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		if (pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerFever) > 0f)
		{
			// Random.Range with int arguments excludes the upper bound, so the roll is 1 to 999.
			// An option of 0.25 gives a chance of 250, which beats rolls 1 to 249. A value of 1.0
			// or more always fires.
			int iFeverChance = Mathf.RoundToInt(pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerFever) * 1000f);
			int iFeverRoll = UnityEngine.Random.Range(1, 1000);
			// A running fever trigger on this unit, or a cooldown still running, blocks the proc
			// even when the roll succeeds.
			if (iFeverChance > iFeverRoll && !cTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerFever)) && pAttack.pPlayerInfo.fAttPerFeverProc < Time.time)
			{
				// The relic index is looked up from the option type and passed into the trigger
				// along with the unit index.
				int relicOptionToIndex = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerFever);
				cTriggerManager.CreateTrigger(new CTriggerFever(Time.time, pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerFeverValue), pAttack.iIndex, relicOptionToIndex));
				// The next allowed proc is after the effect duration (the Value stat) plus the
				// cooldown. The cooldown therefore runs only after the fever ends.
				pAttack.pPlayerInfo.fAttPerFeverProc = Time.time + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerFeverValue) + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerFeverCoolTime);
			}
		}
		if (pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerAttackUp) > 0f)
		{
			int iAttackUpChance = Mathf.RoundToInt(pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerAttackUp) * 1000f);
			int iAttackUpRoll = UnityEngine.Random.Range(1, 1000);
			// Attack up and defence up both check for CTriggerBuffStatus, so an active buff of
			// either kind blocks the other from starting.
			if (iAttackUpChance > iAttackUpRoll && !cTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerBuffStatus)) && pAttack.pPlayerInfo.fAttPerAttProc < Time.time)
			{
				int relicOptionToIndex2 = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerAttackUp);
				// The buff duration is fixed at 10 seconds, and the same 10 is added to the
				// cooldown timestamp below.
				cTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pAttack.iIndex, CItem.e_BuffType.AttackUp, pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerAttackUpValue), relicOptionToIndex2));
				pAttack.pPlayerInfo.fAttPerAttProc = Time.time + 10f + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerAttackUpCoolTime);
			}
		}
		if (pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDeffenceUp) > 0f)
		{
			int iDefenceUpChance = Mathf.RoundToInt(pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDeffenceUp) * 1000f);
			int iDefenceUpRoll = UnityEngine.Random.Range(1, 1000);
			if (iDefenceUpChance > iDefenceUpRoll && !cTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerBuffStatus)) && pAttack.pPlayerInfo.fAttPerDefProc < Time.time)
			{
				int relicOptionToIndex3 = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerDeffenceUp);
				cTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pAttack.iIndex, CItem.e_BuffType.DeffenceUp, pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDeffenceUpValue), relicOptionToIndex3));
				pAttack.pPlayerInfo.fAttPerDefProc = Time.time + 10f + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDeffenceUpCoolTime);
			}
		}
		// The shield lasts attackPerShieldTime and absorbs attackPerShieldValue. Its cooldown
		// counts from the end of that time.
		if (pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerShield) > 0f)
		{
			int iShieldChance = Mathf.RoundToInt(pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerShield) * 1000f);
			int iShieldRoll = UnityEngine.Random.Range(1, 1000);
			if (iShieldChance > iShieldRoll && !cTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerShieldRelic)) && pAttack.pPlayerInfo.fAttPerShieldProc < Time.time)
			{
				int relicOptionToIndex4 = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerShield);
				cTriggerManager.CreateTrigger(new CTriggerShieldRelic(Time.time, pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerShieldTime), pAttack.iIndex, pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerShieldValue), relicOptionToIndex4));
				pAttack.pPlayerInfo.fAttPerShieldProc = Time.time + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerShieldTime) + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerShieldCoolTime);
			}
		}
		// The DoT check is last, so this early return skips only the DoT block.
		if (!(pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDotDamage) > 0f))
		{
			return;
		}
		int iDotChance = Mathf.RoundToInt(pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDotDamage) * 1000f);
		int iDotRoll = UnityEngine.Random.Range(1, 1000);
		if (iDotChance > iDotRoll && !cTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerDotDamage)) && pAttack.pPlayerInfo.fAttPerDotProc < Time.time)
		{
			int relicOptionToIndex5 = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerDotDamage);
			// The damage value is cast to int before becoming a BigInteger, so any fractional part
			// is dropped. The damage starts from the attacker's current position and is tagged as
			// DOT damage.
			cTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDotDamageTime), pAttack.iIndex, pOther.iIndex, (ScottGarland.BigInteger)(int)pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDotDamageValue), pAttack.pMove.vPosition, Color.red, 1f, bDisplayDamage: true, stMissileInfo.e_damageType.DOT, relicOptionToIndex5));
			pAttack.pPlayerInfo.fAttPerDotProc = Time.time + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDotDamageTime) + pAttack.pCharacter.GetOptionStats(CItem.e_OptionType.attackPerDotDamageCoolTime);
		}
	}

	/// <summary>
	/// Same roll, active-trigger and cooldown rules as AttackPerActiveSkill, but driven by the hit
	/// unit's hit-triggered options and its separate fHitPer timestamps. It covers fever, attack
	/// up, defence up and shield, with no damage over time.
	/// </summary>
	private void HitPerActiveSkill(CUnit pOther)
	{
		CTriggerManager cTriggerManager = (CTriggerManager)CSingletonMono<CGamePlay>.Instance.Manager(EManagerID.MI_TRIGGER_MANAGER);
		CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		if (pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerFever) > 0f)
		{
			int iFeverChance = Mathf.RoundToInt(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerFever) * 1000f);
			int iFeverRoll = UnityEngine.Random.Range(1, 1000);
			if (iFeverChance > iFeverRoll && !cTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerFever)) && pOther.pPlayerInfo.fHitPerFeverProc < Time.time)
			{
				int relicOptionToIndex = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerFever);
				cTriggerManager.CreateTrigger(new CTriggerFever(Time.time, pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerFeverValue), pOther.iIndex, relicOptionToIndex));
				pOther.pPlayerInfo.fHitPerFeverProc = Time.time + pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerFeverValue) + pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerFeverCoolTime);
			}
		}
		if (pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerAttackUp) > 0f)
		{
			int iAttackUpChance = Mathf.RoundToInt(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerAttackUp) * 1000f);
			int iAttackUpRoll = UnityEngine.Random.Range(1, 1000);
			// As on the attack side, a single running CTriggerBuffStatus on the unit blocks both
			// the attack-up and defence-up procs.
			if (iAttackUpChance > iAttackUpRoll && !cTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerBuffStatus)) && pOther.pPlayerInfo.fHitPerAttProc < Time.time)
			{
				int relicOptionToIndex2 = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerAttackUp);
				cTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pOther.iIndex, CItem.e_BuffType.AttackUp, pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerAttackUpValue), relicOptionToIndex2));
				pOther.pPlayerInfo.fHitPerAttProc = Time.time + 10f + pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerAttackUpCoolTime);
			}
		}
		if (pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerDeffenceUp) > 0f)
		{
			int iDefenceUpChance = Mathf.RoundToInt(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerDeffenceUp) * 1000f);
			int iDefenceUpRoll = UnityEngine.Random.Range(1, 1000);
			if (iDefenceUpChance > iDefenceUpRoll && !cTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerBuffStatus)) && pOther.pPlayerInfo.fHitPerDefProc < Time.time)
			{
				int relicOptionToIndex3 = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerDeffenceUp);
				cTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pOther.iIndex, CItem.e_BuffType.DeffenceUp, pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerDeffenceUpValue), relicOptionToIndex3));
				pOther.pPlayerInfo.fHitPerDefProc = Time.time + 10f + pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerDeffenceUpCoolTime);
			}
		}
		// The shield is the last effect, so returning here when the option is zero or below ends
		// the method.
		if (pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerShield) <= 0f)
		{
			return;
		}
		int iShieldChance = Mathf.RoundToInt(pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerShield) * 1000f);
		int iShieldRoll = UnityEngine.Random.Range(1, 1000);
		if (iShieldChance > iShieldRoll && !cTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerShieldRelic)) && pOther.pPlayerInfo.fHitPerShieldProc < Time.time)
		{
			int relicOptionToIndex4 = cItemControl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerShield);
			cTriggerManager.CreateTrigger(new CTriggerShieldRelic(Time.time, pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerShieldTime), pOther.iIndex, pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerShieldValue), relicOptionToIndex4));
			// The shield cooldown begins when the shield time ends: now + hitPerShieldTime +
			// hitPerShieldCoolTime.
			pOther.pPlayerInfo.fHitPerShieldProc = Time.time + pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerShieldTime) + pOther.pCharacter.GetOptionStats(CItem.e_OptionType.hitPerShieldCoolTime);
		}
	}
}
