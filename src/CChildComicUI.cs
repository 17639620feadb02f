/*
 * Shows the comic popup. Start creates or reuses the panel, routes the close button to
 * RemovePopupUI on m_CUI, and starts InitScroll. InitScroll loads one grid entry per comic from
 * ChatManager, restores the saved scroll height, then draws the selected comic. Tab clicks store
 * the chosen index in CGlobalUI, redraw, and save the scroll height with the account. ResetDisplay
 * picks the file for the current language, falling back to ENG, and downloads it from the patch
 * server into the title or manga sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CChildComicUI : CChildUI {

	public CChildComicUI() { }

	void OnDestroy()
	{
	}

	// Use this for initialization
	void Awake() {
	}

	// Use this for initialization
	void Start() {
		string strIndex = "_comic";

		if(m_CUI.GetUI("popup_murai_Panel(Clone)" + strIndex) == null)
		{
			GameObject goPrefab1 = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/popup_murai_Panel");
			GameObject goPrefabCell1 = (GameObject)Instantiate(goPrefab1);
			m_CUI.AddDynamicUI(goPrefabCell1.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(goPrefabCell1.name, CChildUI.EChildID.comic);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_murai_Panel(Clone)" + strIndex, CChildUI.EChildID.comic);
		}

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		StartCoroutine(InitScroll());
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
	}

	IEnumerator InitScroll(float fDelay = 0)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_comic";
		string strUIGrid = m_CUI.SbString("select_murai_tab_grid", strIndex);
		if(m_CUI.GetUI(strUIGrid) == null)
			yield break;
		
		List<cComic> lstComic = CSingletonMono<ChatManager>.newInstance.GetComicList();
		if(lstComic == null)
			yield break;
		
		// The reuse grid has only iCellCount views, so only the first comics get a view; the rest
		// are data rows that those views are recycled for.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);

		m_CUI.UIReuseGridClearItem(strUIGrid, false);
		
		for(int i=0;i<lstComic.Count;i++)
		{
			cComic pData = lstComic[i];
			// Each cell data holds its list position and the comic, which EH_btn_tab reads back as
			// button data.
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, pData, null, null), false);
			if(i < iCellCount)
			{
				if(m_CUI.GetUI(m_CUI.SbString("element_murai_tab(Clone)", i)) == null)
				{
					UIReuseScrollViewCell goCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
					m_CUI.AddDynamicUI(goCell, strUIGrid, i.ToString());
					goCell.SetIndex(i.ToString());
				}
			}
		}
		
		Vector3 v3LastPos = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_murai_tab_Panel", strIndex));
		// The Y position saved by EH_btn_tab is restored, so the list reopens where the user left
		// it.
		v3LastPos.y = CSingleton<CGlobalUI>.Instance.fselect_murai_tab_PanelY;
		m_CUI.SetUIReuseScrollViewLastPos(m_CUI.SbString("select_murai_tab_Panel", strIndex), v3LastPos);

		m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);

		ResetDisplay();
	}

	void EH_btn_tab(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name) == null)
			return;
		cComic pComic = (cComic)m_CUI.GetUIData(((GameObject)data).name);
		if(pComic == null)
		{
			return;
		}
		// Clicking the tab that is already selected does nothing.
		if(CSingleton<CGlobalUI>.Instance.iSelectComic == pComic.iIndex)
		{
			return;
		}
		
		CSingleton<CGlobalUI>.Instance.iSelectComic = pComic.iIndex;
		
		ResetDisplay();
		
		string strIndex = "_comic";
		// The scroll height is stored and saved with the account for the next InitScroll.
		CSingleton<CGlobalUI>.Instance.fselect_murai_tab_PanelY = m_CUI.GetUIReuseScrollViewLastPos(m_CUI.SbString("select_murai_tab_Panel", strIndex)).y;
		CSingleton<CFileControl>.Instance.SaveAccount();
	}

	void ResetDisplay()
	{
		//디폴트 셋팅
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// A selection above the user's iComicIndex is reset to 0.
		if(pUserInfo.iComicIndex < CSingleton<CGlobalUI>.Instance.iSelectComic)
		{
			CSingleton<CGlobalUI>.Instance.iSelectComic = 0;
		}
		cComic pComic = CSingletonMono<ChatManager>.newInstance.GetComic(CSingleton<CGlobalUI>.Instance.iSelectComic);
		if(pComic == null)
		{
			return;
		}
		string strIndex = "_comic";
		string strComic = string.Empty;
		CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		switch(pLang.GetDefaultLang())
		{
		case COptionControl.E_LANG.LANG_KOR:
			strComic = pComic.KOR;
			break;
		case COptionControl.E_LANG.LANG_JAP:
			strComic = pComic.JPN;
			break;
		case COptionControl.E_LANG.LANG_CHI:
			strComic = pComic.CHI;
			break;

		case COptionControl.E_LANG.LANG_TAI:
			strComic = pComic.TAI;
			break;

		case COptionControl.E_LANG.LANG_THA:
			strComic = pComic.THA;
			break;

		default:
			strComic = pComic.ENG;
			break;
		}
		// An empty file name for the chosen language falls back to the English one.
		if(string.IsNullOrEmpty(strComic)) {
			strComic = pComic.ENG;
		}

		// The folder passed with the URL is the directory part of the file name with forward
		// slashes, e.g. "ep1/page.png" gives "ep1".
		string strURL = CDefine.PATCH_SERVER_URL + "/comic/" + strComic;

		// 파일의 경로에서 파일명을 제거한다.
		string NonFileFolder = Path.GetDirectoryName(strComic).Replace("\\", "/");
		// Index 0 shows the title sprite, and every other index shows the manga sprite with its
		// scroll moved to Y 70.
		m_CUI.ActiveUI(m_CUI.SbString("sprite_murai_title", strIndex), pComic.iIndex == 0, false);
		m_CUI.ActiveUI(m_CUI.SbString("sprite_murai_manga", strIndex), pComic.iIndex != 0, false);
		//인덱스가 0이면 타이틀 아니면 망가
		if(pComic.iIndex == 0)
		{
			CSingletonMono<WebTextureManager>.newInstance.DownloadEditUITexture(m_CUI.SbString("sprite_murai_title", strIndex), strURL, NonFileFolder);
		}
		else
		{
			CSingletonMono<WebTextureManager>.newInstance.DownloadEditUITexture(m_CUI.SbString("sprite_murai_manga", strIndex), strURL, NonFileFolder);
			Vector3 v3Pos = m_CUI.GetUIScrollViewLastPos(m_CUI.SbString("murai_set_manga", strIndex));
			v3Pos.y = 70f;
			m_CUI.SetUIScrollViewLastPos(m_CUI.SbString("murai_set_manga", strIndex), v3Pos);
		}
		string strUIGrid = m_CUI.SbString("select_murai_tab_grid", strIndex);
		// All visible grid cells are revalidated so the tab highlight follows the new selection.
		m_CUI.UIReuseGridAllValidate(strUIGrid);
	}
}
