/*
 * Fills one comic episode tab: its stage label, a button to CChildComicUI's EH_btn_tab carrying
 * the cComic record, and a selection marker.
 */
using UnityEngine;


public class CReuseCellUIComicElement : UIReuseScrollViewCell {
	public CReuseCellUIComicElement()
	{
	}
	/// <summary>
	/// Redraws from the stored cell data, so callers can refresh the tab after the selection or the
	/// user's progress changes.
	/// </summary>
	public override void UpdateData()
	{
		UpdateData(m_CellData);
	}

	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData data = CellData as CReuseCellData;
		if (data == null)
			return;

		m_CellData = data;

		cComic Info = (cComic)data.data;
		CLanguageControl cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CUI pUI = cLang.pUI;
		CUserInfo UserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		pUI.EditUILabelText(pUI.SbString("txt_murai_tab_btt", GetIndex()), pUI.SbString(Info.iStage));

		pUI.EditButtonLinkScript(pUI.SbString("Btt_tab_ok", GetIndex()), CSingletonMono<CChildComicUI>.Instance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString("Btt_tab_ok", GetIndex()), "EH_btn_tab", UIButtonMessage.Trigger.OnClick);
		// Episodes with an index above the user's iComicIndex stay disabled.
		pUI.SetUIButtonEnabled(pUI.SbString("Btt_tab_ok", GetIndex()), Info.iIndex <= UserInfo.iComicIndex); // 최근 플레이 편
		pUI.SetUIData(pUI.SbString("Btt_tab_ok", GetIndex()), Info);

		// The marker is shown only for the episode whose index equals the global iSelectComic.
		pUI.ActiveUI(pUI.SbString("seleted_murai_tab_btt", GetIndex()), CSingleton<CGlobalUI>.Instance.iSelectComic == Info.iIndex);
	}
}
