/*
 * Fills one dungeon zone row with its name, a continent line and a button that sends the zone
 * number to CChildGoDungeonUI.
 */
using UnityEngine;


public class CReuseCellUIDungeonElement : UIReuseScrollViewCell {
	public CReuseCellUIDungeonElement()
	{
	}
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData data = CellData as CReuseCellData;
		if (data == null)
			return;

		m_CellData = data;

		stMapInfo cInfo = (stMapInfo)data.data;

        CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUI cUI = cLang.pUI;

		cUI.EditButtonLinkScript(cUI.SbString("Btt_dungeon_element", GetIndex()), CSingletonMono<CChildGoDungeonUI>.Instance, UIButtonMessage.Trigger.OnClick);
		cUI.EditButtonLinkFunction(cUI.SbString("Btt_dungeon_element", GetIndex()), "EH_btn_GoDungeonDetail", UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData(cUI.SbString("Btt_dungeon_element", GetIndex()), cInfo.usZoneNo);

		cUI.EditUILabelText(cUI.SbString("txt_dungeon_name", GetIndex()), cInfo.iCodeName);

		// Zone 0 shows the continent text alone. Other zones append a second text after a comma.
		if(cInfo.usZoneNo == 0)
			cUI.EditUILabelText(cUI.SbString("txt_dungeon_num", GetIndex()), cInfo.iCodeContinent);
		else
			cUI.EditUILabelText(cUI.SbString("txt_dungeon_num", GetIndex()), cUI.SbString(cLang.GetText(cInfo.iCodeContinent), ", ", cLang.GetText(20000588)));

		// The highlight shows only when the detail UI exists and its current zone equals this
		// row's zone.
		cUI.ActiveUI(cUI.SbString("select_dungeon_element", GetIndex()), CSingletonMono<CChildGoDungeonDetailUI>.Instance != null && CSingletonMono<CChildGoDungeonDetailUI>.Instance.GetUsZoneNo() == cInfo.usZoneNo);
	}
}
