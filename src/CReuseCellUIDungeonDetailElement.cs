/*
 * Fills one difficulty row of a dungeon detail list: name coloured by mastery, description with
 * drop amounts, a clear marker, an entry button and, for holders of package day item 810, a sweep
 * button. Entry and sweep both go to CChildGoDungeonDetailUI with the map index.
 */
using UnityEngine;


public class CReuseCellUIDungeonDetailElement : UIReuseScrollViewCell {
	public CReuseCellUIDungeonDetailElement()
	{
	}
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData data = CellData as CReuseCellData;
		if (data == null)
			return;

		m_CellData = data;

		stMapInfo cInfo = (stMapInfo)data.data;
		// data2 carries the date used for the weekday checks.
		System.DateTime dToday = (System.DateTime)data.data2;
		CMapControl cMap = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		CAdvanceControl cAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CItemControl cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUI cUI = cLang.pUI;

		// Open when the map's zone is 0, the day is Sunday (DayOfWeek 0), or the zone number
		// equals the weekday. For example, zone 3 opens on Wednesday.
		bool bCondition = (cInfo.usZoneNo == 0 || ((ushort)dToday.DayOfWeek) == 0 || cInfo.usZoneNo == ((ushort)dToday.DayOfWeek));
		bool bIsZoneNoTrue = bCondition; // 방어형 코드
		// A required map, when set, must also be cleared before entry is allowed. The sweep button
		// uses only the weekday result kept above.
		if(bCondition && cInfo.iOpenMap != 0)
			bCondition = cMap.CheckStageClear(cInfo.iOpenMap);

		cUI.ActiveUI(cUI.SbString("clear_dungeon_detail_entrance", GetIndex()), cMap.CheckStageClear(cInfo.iIndex));
		cUI.SetUIButtonEnabled(cUI.SbString("Btt_dungeon_detail_entrance", GetIndex()), bCondition);

		cUI.EditButtonLinkScript(cUI.SbString("Btt_dungeon_detail_entrance", GetIndex()), CSingletonMono<CChildGoDungeonDetailUI>.Instance, UIButtonMessage.Trigger.OnClick);
		cUI.EditButtonLinkFunction(cUI.SbString("Btt_dungeon_detail_entrance", GetIndex()), "EH_btn_GoDungeonDetail", UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData(cUI.SbString("Btt_dungeon_detail_entrance", GetIndex()), cInfo.iIndex);

		cUI.EditUILabelText(cUI.SbString("txt_dungeon_detail_name", GetIndex()), cInfo.iCodeArea);

		string description = cLang.GetText(cInfo.iCodeExplain);
		// Only the first entry of the drop set feeds the description.
		stDropSetItem dropsetItem = cItemControl.GetDropSet(cInfo.iIndex).lstDropItemSet[0];
		// Every "1" in the description text becomes the drop amount. Equal bounds give a single
		// number, and min 2 with max 5 gives "2~5".
		if(dropsetItem.iDropMin == dropsetItem.iDropMax)
			description = description.Replace("1", dropsetItem.iDropMin.ToString());
		else
			description = description.Replace("1", cUI.SbString(dropsetItem.iDropMin, "~", dropsetItem.iDropMax));

		cUI.EditUILabelText(cUI.SbString("txt_dungeon_detail_num", GetIndex()), description);
		cUI.SetColor(cUI.SbString("txt_dungeon_detail_name", GetIndex()), cAdvanceControl.GetMasteryColor((byte)cInfo.usMapNo));

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		bool IsHaveSweeperPass = pUserInfo.dicBuyPackageDayItem.ContainsKey(810) 
								&& pUserInfo.dicBuyPackageDayItem[810] > 0;
		cUI.ActiveUI(cUI.SbString("Btt_dungeon_detail_sweep", GetIndex()), IsHaveSweeperPass);
		if(IsHaveSweeperPass)
		{
			bool bSoloPlay = false;
			bool bSoloClear = false;
			int i = 0;

			// Walks consecutive map indexes from this one while type and zone stay the same. It
			// notes whether any of them has been played solo and whether any of them is cleared,
			// and stops early once a solo play is found.
			while(!bSoloPlay)
			{
				stMapInfo cDifficultyInfo = cMap.GetMapInfo(cInfo.iIndex + i);
				if(cDifficultyInfo.eType != cInfo.eType) // eType이 다를 때
					break;
				if(cDifficultyInfo.usZoneNo != cInfo.usZoneNo) // 지역번호가 돌라졌을 때
					break;

				bool bSolo = cMap.CheckSoloPlay(cDifficultyInfo.iIndex);
				if(bSolo == true)
					bSoloPlay = bSolo;

				bool bCleared = cMap.CheckStageClear(cDifficultyInfo.iIndex);
				if(bCleared == true)
					bSoloClear = bCleared;

				++i;
			}

			// Sweep is enabled by the weekday check plus any clear in the run. It is drawn in its
			// normal colour only when a solo play was found.
			cUI.SetUIButtonEnabled(cUI.SbString("Btt_dungeon_detail_sweep", GetIndex()), (bIsZoneNoTrue && bSoloClear));

			if(bIsZoneNoTrue && bSoloPlay)
				cUI.RevertOriginalColor(cUI.SbString("Btt_dungeon_detail_sweep", GetIndex()), true);
			else
				cUI.SetColor(cUI.SbString("Btt_dungeon_detail_sweep", GetIndex()), Color.gray, true);

			cUI.EditButtonLinkScript(cUI.SbString("Btt_dungeon_detail_sweep", GetIndex()), CSingletonMono<CChildGoDungeonDetailUI>.Instance, UIButtonMessage.Trigger.OnClick);
			cUI.EditButtonLinkFunction(cUI.SbString("Btt_dungeon_detail_sweep", GetIndex()), "EH_btn_GoSweep", UIButtonMessage.Trigger.OnClick);
			cUI.SetUIData(cUI.SbString("Btt_dungeon_detail_sweep", GetIndex()), cInfo.iIndex);
		}
	}
}
